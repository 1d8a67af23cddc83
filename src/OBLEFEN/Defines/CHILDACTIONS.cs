namespace OBLEFEN.Defines
{
    /** <summary>子效果的动作种类（下面的动作可能会组合执行）</summary> */
    public enum CHILDACTIONS
    {
        /** <summary>移动子效果</summary> */
        SP_CHILD_MOVE = 1,
        /** <summary>销毁子效果</summary> */
        SP_CHILD_DESTROY = 2,
        /** <summary>执行其他操作</summary> */
        SP_CHILD_ACTION = 4,
        /** <summary>旋转子效果</summary> */
        SP_CHILD_ROTATE = 8,
        /** <summary>缩放子效果</summary> */
        SP_CHILD_SCALE = 16,
    }
}
