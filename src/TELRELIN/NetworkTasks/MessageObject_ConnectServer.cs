/*
 * Carries the IP address, port and timeout for a server connection, all set by one constructor.
 */
using UnityEngine;

namespace TELRELIN.NetworkTasks
{
    public class MessageObject_ConnectServer
    {
        public string ipaddress;
        public ushort port;
        public float  timeout;
		
		/// <summary>
		/// The fields are public, so they can still change after construction.
		/// </summary>
		public MessageObject_ConnectServer(string ip, ushort port, float timeout)
		{
			this.ipaddress = ip;
			this.port = port;
			this.timeout = timeout;
		}
    }
}
