using OBLEFEN;

namespace OBLEFEN.Defines
{
    /** <summary>系统宏定义</summary> */
    public static class SYSTEMDEF
    {
        /// <summary>男性角色资源文件存放路径</summary>
        public const string RESOURCES_BOY = "boy";
        /// <summary>女性角色资源文件存放路径</summary>
        public const string RESOURCES_GIRL = "girl";
        /// <summary>面部表情资源文件存放路径</summary>
        public const string RESOURCES_FACE = "face";
        /// <summary>战斗背景资源文件存放路径</summary>
        public const string RESOURCES_BATTLE_BACKGROUND = "background/battle";
        /// <summary>地图路线资源文件存放路径</summary>
        public const string RESOURCES_MAP_PATH = "mappath";
        /// <summary>城市资源文件存放路径</summary>
        public const string RESOURCES_CITY = "city";
        /// <summary>怪物资源文件存放路径</summary>
        public const string RESOURCES_MONSTER = "monster";
        /// <summary>NPC 资源文件存放路径</summary>
        public const string RESOURCES_NPC = "npc";
        /// <summary>模型资源文件存放路径</summary>
        public const string RESOURCES_OUTLOOK = "outlook";
        /// <summary>技能资源文件存放路径</summary>
        public const string RESOURCES_SKILL = "skill";
        /// <summary>系统商店资源文件存放路径</summary>
        public const string RESOURCES_SYSTEM = "system";
        /// <summary>动画资源文件存放路径</summary>
        public const string RESOURCES_ANIMATION = "Anim";
        /// <summary>会话背景资源文件存放路径</summary>
        public const string RESOURCES_TALK_BACKGROUND = "background/talk";
        
        /** <summary>男性模型资源ID起始值</summary> */
        public const uint STARTID_BOY = 10000u;
        /** <summary>女性模型资源ID起始值</summary> */
        public const uint STARTID_GIRL = 20000u;
        /** <summary>面部表情资源ID起始值</summary> */
        public const uint STARTID_FACE = 30000u;
        /** <summary>战斗背景资源ID起始值</summary> */
        public const uint STARTID_BATTLE_BACKGROUND = 34000u;
        /** <summary>地图路线资源ID起始值</summary> */
        public const uint STARTID_MAP_PATH = 35000u;
        /** <summary>城市资源比ID起始值</summary> */
        public const uint STARTID_CITY = 36000u;
        /** <summary>怪物模型资源ID起始值</summary> */
        public const uint STARTID_MONSTER = 40001u;
        /** <summary>NPC模型资源ID起始值</summary> */
        public const uint STARTID_NPC = 50001u;
        /** <summary>模型资源ID起始值</summary> */
        public const uint STARTID_OUTLOOK = 600001u;
        /** <summary>技能比资源ID起始值</summary> */
        public const uint STARTID_SKILL = 700001u;
        /** <summary>系统商店资源比ID起始值</summary> */
        public const uint STARTID_SYSTEM = 80001u;
        /** <summary>会话背景资源ID起始值</summary> */
        public const uint STARTID_TALK_BACKGROUND = 90000u;
        
        /** <summary>默认移动速度</summary> */
        public const int SPEED = 24;
        /** <summary>默认资源文件存放加载路径</summary> */
        public const string RESOURCES_PATH = "Data/model/";
        /** <summary>效果对象可作为撞击对象使用的特殊标签</summary> */
        public const string EFFECT_OBJTAG = "EFFECTOBJ";
        /** <summary>蓄力脚本</summary> */
        public const string SCRIPT_CHARGE = "SkillShell";
        /** <summary>施法脚本</summary> */
        public const string SCRIPT_CAST = "SkillShell";
        /** <summary>撞击脚本</summary> */
        public const string SCRIPT_HIT = "SkillShell";
        /** <summary>特效脚本</summary> */
        public const string SCRIPT_EFFECT = "EffectShell";
    }
}
