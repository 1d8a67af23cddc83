namespace OBLEFEN.Defines
{
    /** <summary>特效的属性</summary> */
    public enum EFFECTATTRIBUTES
    {
        /// <summary>不可见</summary>
        SP_ATTRIB_INVISIBLE = 1,
        /// <summary>镜像</summary>
        SP_ATTRIB_MIRROR = 2,
        /// <summary>被冰冻</summary>
        SP_ATTRIB_FREEZE = 4,
        /// <summary>可以自由切换变更到待机画面</summary>
        SP_ATTRIB_INIDLEABLE = 8,
    }
}
