namespace TELRELIN.Tasks.Base
{
    #region 数据类型
    /// <summary>
    /// 消息传递类
    /// </summary>
    public class Message
    {
        public const int GlobalMessage_SendPacket = 1;

        /// <summary>
        /// Addresses the message by task type. TargetTaskId is left at 0 here, so a message built
        /// this way names no particular task ID.
        /// </summary>
        public Message(TaskType targetTaskType, int messageID, object param)
        {
            TargetTaskType = targetTaskType;
            TargetTaskId = 0;
            ID = messageID;
            Param = param;
        }

        /// <summary>
        /// Addresses the message to one task by ID. TargetTaskType is always set to Broadcast here,
        /// so the ID, not the type, carries the target.
        /// </summary>
        public Message(uint targetTaskId, int messageID, object param)
        {
            TargetTaskType = TaskType.Broadcast;
            TargetTaskId = targetTaskId;
            ID = messageID;
            Param = param;
        }

        /// <summary>
        /// 目标任务类型
        /// </summary>
        public TaskType TargetTaskType { get; private set; }

        /// <summary>
        /// 目标任务ID
        /// </summary>
        public uint TargetTaskId { get; private set; }

        /// <summary>
        /// 消息ID
        /// </summary>
        public int ID { get; private set; }

        /// <summary>
        /// 消息参数
        /// </summary>
        public object Param { get; private set; }
    }

    /// <summary>
    /// Base for tasks. Subclasses must implement HandleMessage; every other hook is an empty
    /// virtual, so overriding it is optional.
    /// </summary>
    public abstract class Task
    {
        /// <summary>
        /// TaskId is not set here. It keeps its default of 0 until assigned through its public
        /// setter.
        /// </summary>
        public Task(TaskType taskType, int priority)
        {
            Priority = priority;
            TaskType = taskType;
            IsReleased = false;
        }

        /// <summary>
        /// 获取任务ID
        /// </summary>
        public uint TaskId { get; set; }

        /// <summary>
        /// 获取任务类型
        /// </summary>
        public TaskType TaskType { get; private set; }

        /// <summary>
        /// 优先级别
        /// </summary>
        public int Priority { get; private set; }

        /// <summary>
        /// 传入数据
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// 淡出数据
        /// </summary>
        public object FadeData { get; set; }

        /// <summary>
        /// 是否已释放
        /// </summary>
        public bool IsReleased { get; set; }
        #endregion

        #region 接口
        /// <summary>
        /// 启动
        /// </summary>
        public virtual void Start()
        {
        }

        /// <summary>
        /// 处理逻辑
        /// </summary>
        public virtual void FixedUpdate()
        {
        }

        /// <summary>
        /// 处理逻辑
        /// </summary>
        public virtual void Update()
        {
        }

        /// <summary>
        /// 处理逻辑
        /// </summary>
        public virtual void LateUpdate()
        {
        }

        /// <summary>
        /// 添加该任务时调用
        /// </summary>
        public virtual void OnAddTask()
        {
        }

        /// <summary>
        /// 释放时做一些清理工作
        /// </summary>
        public virtual void OnRelease()
        {
        }

        /// <summary>
        /// 处理消息
        /// </summary>
        public abstract object HandleMessage(Message message);
        #endregion
    }
}
