/*
 * Connection states with implicit values from 0 (IDLE) to 4 (DisConnected).
 */
namespace TELRELIN.NetworkTasks
{
	public enum ConnectStatus
	{
		IDLE,
		Connecting,
		Connected,
		FailedConnect,
		DisConnected
	}
}
