namespace OBLEFEN.Defines
{
    /// <summary>PREFEBS 定义</summary>
    public enum PREFEBS
    {
        /// <summary>女性角色倾向总览 </summary>
        GIRL = 0,
        /// <summary>男性角色倾向总览</summary>
        BOY = 1,
        /// <summary> 面部</summary>
        FACE = 2,
        /// <summary> 交谈时的背景</summary>
        TALK_BACKGROUND = 3,
        /// <summary> 战斗时的场景背景</summary>
        BATTLE_BACKGROUND = 4,
        /// <summary> 地图路线</summary>
        MAP_PATH = 5,
        /// <summary> 城市</summary>
        CITY = 6,
        /// <summary> 怪物</summary>
        MONSTER = 7,
        /// <summary> NPC</summary>
        NPC = 8,
        /// <summary> 模型</summary>
        OUTLOOK = 9,
        /// <summary> 技能</summary>
        SKILL = 10,
        /// <summary> 系统商店的物品</summary>
        SYSTEM = 11,
        /// <summary> 动画</summary>
        ANIMATION = 12,
        /// <summary>构件总量：13个</summary>
        LENGTH = 13,
    }
}
