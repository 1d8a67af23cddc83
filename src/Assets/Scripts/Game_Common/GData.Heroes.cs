using TELRELIN.Tasks.Base;

static public partial class GData
{
    /// <summary>A message that carries no parameter (ShopWndControll's disconnect on resume).</summary>
    static public object PostMessage(TaskType targetTaskType, int messageID)
    {
        return PostMessage(targetTaskType, messageID, null);
    }
}
