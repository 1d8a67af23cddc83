using TELRELIN.Network;

/// <summary>
/// Message ids posted to the tasks with GData.PostMessage.
/// </summary>
public enum ETask_Tag
{
	TASK_TAG_MODIFYFLAG = MessageID.MessageHandle_SendPacket,	// NetworkTask: send the C2M_ModifyFlag in Param
}
