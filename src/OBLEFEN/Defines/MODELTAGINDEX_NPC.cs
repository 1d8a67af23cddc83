/*
 * Indexes an NPC model's tag array, with the hurt tag at 0 followed by five point tags; LENGTH, 6,
 * sizes the array.
 */
namespace OBLEFEN.Defines
{
    /** <summary>NPC 模型 Tag 数组下标定义</summary> */
    public enum MODELTAGINDEX_NPC
    {
        TAGHURT = 0,
        TAGPOINT01 = 1,
        TAGPOINT02 = 2,
        TAGPOINT03 = 3,
        TAGPOINT04 = 4,
        TAGPOINT05 = 5,
        /** <summary>标签组大小</summary> */
        LENGTH = 6,
    }
}
