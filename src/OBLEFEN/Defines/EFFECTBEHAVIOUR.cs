namespace OBLEFEN.Defines
{
    /** <summary>特效自身的动作</summary> */
    public enum EFFECTBEHAVIOUR
    {
        /** <summary>移动</summary> */
        SP_BEHAVIOUR_MOVE = 1,
        /** <summary>自转</summary> */
        SP_BEHAVIOUR_ROTATION = 2,
        /** <summary>指向</summary> */
        SP_BEHAVIOUR_FACETO = 4,
        /** <summary>在对象上显示</summary> */
        SP_BEHAVIOUR_OBJECT = 8,
        /** <summary>指定着弹点</summary> */
        SP_BEHAVIOUR_POS = 16,
        /** <summary>指定方向</summary> */
        SP_BEHAVIOUR_DIR = 32,
        /** <summary>阴影发生碰撞</summary> */
        SP_BEHAVIOUR_COLLIDESHADOW = 64,
        /** <summary>发生碰撞的标签不在撞击列表中</summary> */
        SP_BEHAVIOUR_COLLIDETAG = 128,
        /** <summary>效果自身消失</summary> */
        SP_BEHAVIOUR_DESTROYSELF = 256,
        /** <summary>基于效果自身的相对位置移动效果</summary> */
        SP_BEHAVIOUR_WITHSELF = 512,
        /** <summary>基于指定对象的位置移动效果</summary> */
        SP_BEHAVIOUR_WITHTARGET = 1024,
        /** <summary>按照摄像头进行特效的放大缩小处理</summary> */
        SP_BEHAVIOUR_SCALEBYCAMERA = 2048,
        /** <summary>即使效果自身在移动也能指向摄像头进行移动</summary> */
        SP_BEHAVIOUR_LOOKINGAT = 4096,
        /** <summary>重力</summary> */
        SP_BEHAVIOUR_GRAVITY = 8192,
        /** <summary>简谐振动</summary> */
        SP_BEHAVIOUR_SHM = 16384,
    }
}
