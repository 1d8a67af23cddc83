namespace OBLEFEN.Defines
{
    /** <summary>脚本类型</summary> */
    public enum SCRIPT_TYPE
    {
        /** <summary>蓄力脚本</summary> */
        CHARGE = 0,
        /** <summary>施法脚本</summary> */
        CAST = 1,
        /** <summary>撞击脚本</summary> */
        HIT = 2,
        /** <summary>特效脚本</summary> */
        EFFECT = 3,
        /** <summary>数组的大小</summary> */
        LENGTH = 4,
        /** <summary>脚本的销毁时期</summary> */
        DESTROY = 5,
    }
}
