/*
 * Indexes a PC model's tag array; TAGRHAND is implicitly 4, so LENGTH is 5.
 */
namespace OBLEFEN.Defines
{
    /** <summary>PC 模型 Tag 数组下标定义</summary> */
    public enum MODELTAGINDEX_PC
    {
        TAGHURT = 0,
        TAGLSHIELD = 1,
        TAGRSHIELD = 2,
        TAGLHAND = 3,
        TAGRHAND,
        LENGTH,
    }
}
