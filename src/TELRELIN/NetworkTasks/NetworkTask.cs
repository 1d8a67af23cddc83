/*
 * Runs the client's TCP link to the server as a task: outgoing packets arrive as task messages,
 * and incoming bytes become protocols that are handed to the main task or the title task. A send
 * goes through PostPacket, HandleMessage and GlobalMessage_SendPacket. That path either writes to
 * the open endpoint or queues the packet in m_Protocols and posts a reconnect to the address in
 * m_MapConnectionMsg. The reconnect message builds a fresh TcpEndPoint and makes LateUpdate pump
 * it; OnReconnect sends C2M_Reconnect, and an M2C_Reconnect or M2C_MapLogin reply flushes the
 * queue. Received buffers pass through RecvBinary into DeliveryPacket, which also closes the
 * loading screen for most replies, and a checksum mismatch in a reconnect or reload reply restarts
 * patching and login through Repatch.
 */
using Oblefen.Tasks;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TELRELIN.Tasks.Base;
using TELRELIN.Debug.Loggers;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;

namespace TELRELIN.NetworkTasks
{
	/// <summary>
	/// Built on the task base with TaskType.NetworkTask; its work starts from messages handled in
	/// HandleMessage and from the endpoint events it subscribes to, and it pumps the endpoint only
	/// after a reconnect message has set OnCycle.
	/// </summary>
	public class NetworkTask : Task 
	{
		/// <summary>
		/// The reconnect message sets Connecting when it starts a connect; OnConnect or a
		/// successful M2C_Reconnect sets Connected, a failed connect sets FailedConnect and
		/// OnDisconnect sets DisConnected. GlobalMessage_SendPacket sends directly only while it is
		/// Connected.
		/// </summary>
		public ConnectStatus ConnectStatus { get; private set; }
		/// <summary>
		/// Address, port and timeout of the server connection to hold; GlobalMessage_SendPacket
		/// compares the endpoint's remote address and port to it. While it is null, packets passed
		/// to that method are neither sent nor queued. It is static, so every NetworkTask instance
		/// sees the same value.
		/// </summary>
		public static MessageObject_ConnectServer m_MapConnectionMsg = null;
        /// <summary>
        /// Packets waiting for a connection. They are added when a send cannot go out, replayed in
        /// order and cleared after a successful M2C_Reconnect or M2C_MapLogin, and cleared without
        /// sending by Repatch and by the reconnect-timeout message.
        /// </summary>
        List<ProtocolBase> m_Protocols = new List<ProtocolBase>();

		/// <summary>
		/// The current endpoint. It starts null, and the reconnect and reset messages replace it
		/// with a new instance, so handlers attached to an old instance stay on that old instance.
		/// </summary>
		private TcpEndPoint net;

		/// <summary>
		/// Task-local message IDs handled in HandleMessage alongside the shared
		/// MessageID.MessageHandle_SendPacket; Reconnect carries a MessageObject_ConnectServer as
		/// its parameter, and the send variants carry a ProtocolBase.
		/// </summary>
		public const int MessageHandle_Reconnect = 20001;
		public const int MessageHandle_ResetConnect = 20002;
		public const int MessageHandle_Disconnect = 20003;
        public const int MessageHandle_ReconnectTimeout = 20004;
		public const int MessageHandle_SendPacketAccount = 20005;
		public const int MessageHandle_SendPacketBackground = 20006;
		/// <summary>
		/// Per-frame hook run from LateUpdate; it stays null, so nothing is pumped, until a
		/// reconnect message assigns NormalUpdate.
		/// </summary>
		private delegate void delegateOnCycle();
		private delegateOnCycle OnCycle;

		/// <summary>
		/// No endpoint exists yet and the status starts at IDLE; the first reconnect message
		/// creates the connection.
		/// </summary>
		public NetworkTask(int priority)
			: base(TaskType.NetworkTask, priority)
		{ 
			OnCycle = null;
			ConnectStatus = ConnectStatus.IDLE;
		}

		/// <summary>
		/// Runs the hook on each call; once the hook is set, this is where net.Think runs.
		/// </summary>
		public override void LateUpdate()
		{
			if (OnCycle != null)
				OnCycle();
		}

        /// <summary>
        /// Default Connected handler, attached to each endpoint that the reconnect and reset
        /// messages create. It only records the outcome, so queued packets wait for an M2C_MapLogin
        /// or M2C_Reconnect reply before they are sent.
        /// </summary>
        public void OnConnect(object sender, ConnectedEventArgs e)
        {
            UnityLogger.Instance.Notice("OnConnect:" + e.result);
			
			// SUCCESS maps to Connected, and every other result maps to FailedConnect.
			switch(e.result){
			case ConnectedResult.SUCCESS:		//接続に成功
				ConnectStatus = ConnectStatus.Connected;
				break;
			default:							//接続に失敗
				ConnectStatus = ConnectStatus.FailedConnect;
				break;
			}
        }

		/// <summary>
		/// Connected handler used once GlobalMessage_SendPacket or the background-send message asks
		/// for a reconnect. On success it leaves the status at Connecting and sends C2M_Reconnect;
		/// the M2C_Reconnect reply then sets Connected and flushes the queue. On failure it marks
		/// FailedConnect and restarts the title task's login coroutine.
		/// </summary>
		public void OnReconnect(object sender, ConnectedEventArgs e)
		{
			switch(e.result){
			case ConnectedResult.SUCCESS:		//接続に成功
			{
				C2M_Reconnect protocol = new C2M_Reconnect();
				protocol.login_id = GData.PlayerParams.m_lLoginID;
				// patch_type groups the patch types by platform: NONE during the tutorial or when
				// no patch type is set, 1 for any of the Android types listed, 2 for any of the
				// iPhone types listed, and NONE for any other value. For example, CN_IPHONE2
				// outside the tutorial gives 2.
				if(TutorialWnd.g_Instance != null || GData.g_PatchType == GData.PatchType.NONE) {
					protocol.patch_type = (uint)GData.PatchType.NONE;
				} else if (GData.g_PatchType == GData.PatchType.FY_ANDROID ||
				           GData.g_PatchType == GData.PatchType.TW_TEST_ANDROID ||
				           GData.g_PatchType == GData.PatchType.TW_ANDROID ||
				           GData.g_PatchType == GData.PatchType.JP_TEST_ANDROID ||
				           GData.g_PatchType == GData.PatchType.CN_TEST_ANDROID ||
				           GData.g_PatchType == GData.PatchType.CN_ANDROID ||
				           GData.g_PatchType == GData.PatchType.CN_COMBINE1_ANDROID ||
				           GData.g_PatchType == GData.PatchType.CN_COMBINE2_ANDROID) {
					protocol.patch_type = 1;
				} else if (GData.g_PatchType == GData.PatchType.FY_IPHONE ||
				           GData.g_PatchType == GData.PatchType.TW_TEST_IPHONE ||
				           GData.g_PatchType == GData.PatchType.TW_IPHONE ||
				           GData.g_PatchType == GData.PatchType.TW_IPHONE2 ||
				           GData.g_PatchType == GData.PatchType.JP_TEST_IPHONE ||
				           GData.g_PatchType == GData.PatchType.CN_TEST_IPHONE ||
				           GData.g_PatchType == GData.PatchType.CN_IPHONE ||
				           GData.g_PatchType == GData.PatchType.CN_IPHONE2 ||
				           GData.g_PatchType == GData.PatchType.CN_COMBINE1_IPHONE ||
				           GData.g_PatchType == GData.PatchType.CN_COMBINE2_IPHONE) {
					protocol.patch_type = 2;
				} else {
					protocol.patch_type = (uint)GData.PatchType.NONE;
				}
				// The fields are packed into the protocol's data before it is written to the
				// endpoint held in net.
				protocol.Pack();
				net.SendProtocol(protocol);
				break;
			}
			default:							//接続に失敗
			{
				ConnectStatus = ConnectStatus.FailedConnect;
				// Falls back to a full login from the title flow; packets already queued stay in
				// m_Protocols.
				GData.gameMainObject.StartCoroutine(TitleTask.C2A_Login());
				break;
			}
			}
        }

        /// <summary>
        /// Coroutine that tears down the running game, runs the patcher again and then logs in
        /// again. In order, it drops queued packets, shows the switching screen, removes the
        /// loading screen and releases the main task. It then replaces any patcher object with a
        /// new instance from the resource path and waits a frame at a time until that instance
        /// reports m_UpdateSucess. Finally it starts the login coroutine and waits for the main
        /// screen to exist before hiding the patcher.
        /// </summary>
        private IEnumerator Repatch()
        {
            // Queued packets are dropped here so that none of them is sent after the new login.
            m_Protocols.Clear();
            Switching.CreateSwitching();
            if (NowLoading.g_Instance != null)
            {
                GameObject.Destroy(NowLoading.g_Instance.gameObject);
            }
            // メインタスクを解放する
	        GData.ReleaseTask(TaskType.MainTask);
			
	        if (GData.m_PatcherMainObject != null)
	            GameObject.Destroy(GData.m_PatcherMainObject.gameObject);

			// The new instance's PatcherMainObject is stored globally, so later CRC checks in
			// M2C_Reconnect and M2C_Reload compare against this instance's m_uTotalCRC.
			GData.m_PatcherMainObject =
				(GameObject.Instantiate(GData.dataLoadManager.LoadObject("THSGUIEx/TitleWnd/PatchMainObject")) as GameObject).GetComponent<PatcherMainObject>();
			GData.m_PatcherMainObject.gameObject.SetActive(true);
            
			// ロード終了を待つ
	        while (!GData.m_PatcherMainObject.m_UpdateSucess)
	            yield return null;
            // Login starts only after the patcher reports success.
            GData.gameMainObject.StartCoroutine(TitleTask.C2A_Login());

            // Polls once per frame; the patcher stays active until a main screen instance exists.
            while (MainScreenControll.g_Instance == null)
	            yield return null;
            GData.m_PatcherMainObject.gameObject.SetActive(false);
        }

        /// <summary>
        /// Handles the server's answer to C2M_Reconnect. The settings reload whenever the MD5
        /// differs, whatever else the reply says. After that only one branch runs: a non-zero CRC
        /// that differs from the patcher's total starts Repatch; otherwise a failed reply restarts
        /// login; otherwise, and only while this task is still Connecting, the reconnect completes.
        /// </summary>
        private void M2C_Reconnect(ProtocolBase protocol, MainTask main)
        {
            M2C_Reconnect recv = new M2C_Reconnect();
			recv.Unpack(protocol.Data);
			if(GameData._GAMEDATA_.MD5 != recv.setting_md5){
				GData.gameMainObject.LoadSettingAsync();
			}
            // A CRC of 0 or a missing patcher object skips the check. For example, a patcher total
            // of 500 and a reply CRC of 500 fall through to the success checks, while a reply CRC
            // of 501 starts Repatch.
            if(GData.m_PatcherMainObject != null && recv.crc != 0 && GData.m_PatcherMainObject.m_uTotalCRC != recv.crc)
            {
                GData.gameMainObject.StartCoroutine(Repatch());
            }
            else if(!recv.success)
            {
                // A failed reconnect falls back to a full login, and the queue is left unchanged.
                GData.gameMainObject.StartCoroutine(TitleTask.C2A_Login());
            }
            else if (ConnectStatus == ConnectStatus.Connecting)
            {
                // Connected is set before the queue is flushed, so any later
                // GlobalMessage_SendPacket call sends straight out instead of queueing again.
                ConnectStatus = NetworkTasks.ConnectStatus.Connected;
                // Replays the queued packets in the order they were added.
                foreach(var data in m_Protocols)
                    net.SendProtocol(data);
                // When anything was replayed, the loading screen's limit is raised to 10 seconds
                // to wait for those replies.
                if (NowLoading.g_Instance != null &&  m_Protocols.Count > 0)
                {
                    NowLoading.g_Instance.SetMaxTime(10f);
                }
                m_Protocols.Clear();
				// DateTime(long) reads server_time as ticks of 100 nanoseconds from the start of
				// DateTime's range, so a value of 10,000,000 is one second after that start.
				DateTime serverTime = new DateTime((recv as M2C_Reconnect).server_time); // DateTimeに変換
				GData.ServerTime = serverTime;
				// The main task is looked up again instead of using the main parameter; when none
				// exists, the reload step is skipped.
				MainTask task = (MainTask)GData.GetTask(TaskType.MainTask);
				if( task != null ) {
					task.M2C_ReloadBase( recv );
				}

            }
        }

        /// <summary>
        /// Handles M2C_Reload. It reloads the settings when the MD5 changes. Outside the tutorial
        /// and when a patch type is set, it compares the patcher's total CRC with the reply's CRC
        /// for the device's platform and starts Repatch on a mismatch. Finally the main task, if
        /// present, applies the reload data.
        /// </summary>
        private void M2C_Reload(ProtocolBase protocol, MainTask main)
        {
            M2C_Reload recv = new M2C_Reload();
			recv.Unpack(protocol.Data);
			if(GameData._GAMEDATA_.MD5 != recv.setting_md5){
				GData.gameMainObject.LoadSettingAsync();
			}

			if(TutorialWnd.g_Instance != null || GData.g_PatchType == GData.PatchType.NONE) {
				// TUTORIAL
			} else {
		        // 端末毎にチェック
				if (GData.m_PatcherMainObject.m_uTotalCRC != recv.android_crc)
		        {
					// An Android patch type reacts only to android_crc. For example, with a total
					// of 500, android_crc 501 and iphone_crc 500, CN_ANDROID starts Repatch, while
					// CN_IPHONE starts nothing.
					if (GData.g_PatchType == GData.PatchType.FY_ANDROID ||
				    	GData.g_PatchType == GData.PatchType.TW_TEST_ANDROID ||
				    	GData.g_PatchType == GData.PatchType.TW_ANDROID ||
				    	GData.g_PatchType == GData.PatchType.JP_TEST_ANDROID ||
				    	GData.g_PatchType == GData.PatchType.CN_TEST_ANDROID ||
				    	GData.g_PatchType == GData.PatchType.CN_ANDROID ||
				    	GData.g_PatchType == GData.PatchType.CN_COMBINE1_ANDROID ||
				    	GData.g_PatchType == GData.PatchType.CN_COMBINE2_ANDROID) {
		            	GData.gameMainObject.StartCoroutine(Repatch());
					}
		        }
		        // iPhone patch types check iphone_crc the same way; no patch type appears in both
		        // lists, so at most one Repatch starts in this block.
		        if (GData.m_PatcherMainObject.m_uTotalCRC != recv.iphone_crc)
		        {
					if (GData.g_PatchType == GData.PatchType.FY_IPHONE ||
					    GData.g_PatchType == GData.PatchType.TW_TEST_IPHONE ||
					    GData.g_PatchType == GData.PatchType.TW_IPHONE ||
					    GData.g_PatchType == GData.PatchType.TW_IPHONE2 ||
					    GData.g_PatchType == GData.PatchType.JP_TEST_IPHONE ||
					    GData.g_PatchType == GData.PatchType.CN_TEST_IPHONE ||
					    GData.g_PatchType == GData.PatchType.CN_IPHONE ||
					    GData.g_PatchType == GData.PatchType.CN_IPHONE2 ||
					    GData.g_PatchType == GData.PatchType.CN_COMBINE1_IPHONE || 
					    GData.g_PatchType == GData.PatchType.CN_COMBINE2_IPHONE) {
						GData.gameMainObject.StartCoroutine(Repatch());
					}
		        }
			}

            // This runs whether or not a Repatch coroutine was started above, because starting the
            // coroutine does not end the method.
            if (main != null)
                main.M2C_ReloadBase(recv);
        }

        // 切断されたイベント
        public void OnDisconnect(object sender, DisconnectedEventArgs e)
        {
            // Only logs and records DisConnected; the endpoint and the queue are kept, so the next
            // send sees a status other than Connected and queues the packet and reconnects.
            UnityLogger.Instance.Notice("disconnected from server");
            ConnectStatus = ConnectStatus.DisConnected;
        }

        // バイナリを受信した時のイベント
        public void OnRecvBinary(object sender, BinaryReceivedEventArgs e)
        {
            // Forwards the event's bytes to RecvBinary, which other code can also call directly
            // with a received buffer.
            RecvBinary(e.binary);
        }

		/// <summary>
		/// The ID comes from UnpackProtocolID on the buffer, and Data is set to the whole buffer as
		/// received; each handler passes that buffer to its own Unpack.
		/// </summary>
		public void RecvBinary(byte[] binary){
			ProtocolBase protocol = new ProtocolBase();
			protocol.ID = ProtocolBase.UnpackProtocolID(binary);
			protocol.Data = binary;
			DeliveryPacket(ref protocol);
		}

        // 例外が発生した時のイベント
        public void OnException(object sender, ExceptionEventArgs e)
        {
            // Exceptions are only logged; the status, the endpoint and the queue stay as they are.
            UnityLogger.Instance.Notice("network task: error");
        }

        /// <summary>
        /// Assigned to OnCycle by the reconnect message, so the endpoint's Think runs once per
        /// LateUpdate from then on.
        /// </summary>
        void NormalUpdate()
        {
            net.Think();
        }

		/// <summary>
		/// MessageIDが1のとき呼ばれる
		/// </summary>
		/// <param name="protocol"></param>
		void GlobalMessage_SendPacket(ProtocolBase protocol)
		{
            // Decides whether to send now or to queue and reconnect; flg true means queue. With no
            // map connection message, the packet is neither sent nor queued. It is queued when
            // there is no endpoint, when the endpoint's remote address or port differs from the
            // map connection message, when the status is not Connected, or when SendProtocol
            // returns FATAL or BUFFER_OVERFLOW. Any other send result counts as sent.
            bool flg = false;
            NetworkError res = NetworkError.DISCONNECTED;
            if (m_MapConnectionMsg == null)
            {
                flg = false;
            }
            else if (net == null)
            {
                flg = true;
            }
            else if (net.m_RemoteConnectingIP != m_MapConnectionMsg.ipaddress ||
                net.m_RemoteConnectingPort != m_MapConnectionMsg.port)
            {
                flg = true;
            }
            else if (ConnectStatus != NetworkTasks.ConnectStatus.Connected)
            {
                flg = true;
            }
            else
            {
                if ((res = net.SendProtocol(protocol)) == NetworkError.FATAL)
                {
                    flg = true;
                }
                else if (res == NetworkError.BUFFER_OVERFLOW)
                {
                    flg = true;
                }
                else
                {
                    flg = false;
                }
            }
            if (flg)
            {
                m_Protocols.Add(protocol);
            }

            // A reconnect is posted only when there is a map connection message to connect to.
            // After posting, the Connected handler of the endpoint in net is switched from
            // OnConnect to OnReconnect, so a successful connect sends C2M_Reconnect instead of
            // only updating the status.
            if(flg && m_MapConnectionMsg != null)
            {
                GData.PostMessage(TaskType.NetworkTask, MessageHandle_Reconnect, m_MapConnectionMsg);
                net.Connected -= OnConnect;
                net.Connected += OnReconnect;
            }
		    // Each call, including one that sent directly, opens a loading screen with a 5 second
		    // limit; DeliveryPacket closes it when most replies arrive.
		    NowLoading.CreateNowLoading(5f);
		}

		/// <summary>
		/// Dispatches task messages; IDs not listed are ignored, and null is returned in every
		/// case.
		/// </summary>
		public override object HandleMessage(Message msg)
		{
		    switch(msg.ID)
		    {
                // The shared send message posted by PostPacket; its parameter must be a
                // ProtocolBase.
                case (int)MessageID.MessageHandle_SendPacket:
                    GlobalMessage_SendPacket((ProtocolBase)msg.Param);
		        break;

                // Posts a reconnect, then attaches OnReconnect and a handler that sends the
                // payload asynchronously on connect, both to the endpoint in net after the post.
                // The packet is never placed in m_Protocols.
                case MessageHandle_SendPacketBackground:
			        GData.PostMessage(TaskType.NetworkTask, MessageHandle_Reconnect, m_MapConnectionMsg);
			        net.Connected += OnReconnect;
			        net.Connected += (sender, e) =>
			        {
			            net.SendProtocolAsync((ProtocolBase)msg.Param);
			        };
				
		        break;
			// Writes the packet on the current endpoint directly, without the status check, queue
			// and loading screen that the normal send path uses.
			case MessageHandle_SendPacketAccount:
			        net.SendProtocol((ProtocolBase)msg.Param);
				
				break;
			// Replaces the endpoint. Any existing endpoint is closed and given one Think call
			// before the new one is created and subscribed. The parameter must be a
			// MessageObject_ConnectServer whose timeout is in seconds.
			case MessageHandle_Reconnect: 

				if(net != null) {
                    net.CloseConnect();
                    net.Think();
				}
				
				// The new endpoint gets OnConnect as its Connected handler; callers that want the
				// reconnect flow switch it to OnReconnect after posting this message.
				net = new TcpEndPoint();
				net.Connected += OnConnect;
				net.BinaryReceived += OnRecvBinary;
				net.Excepted += OnException;
				net.Disconnected += OnDisconnect;

                MessageObject_ConnectServer param = (MessageObject_ConnectServer)msg.Param;
				ConnectStatus = ConnectStatus.Connecting;
				// The timeout is converted from seconds to whole milliseconds by truncation, so 5
				// becomes 5000 and 2.0005 becomes 2000.
				net.StartConnect(param.ipaddress, param.port, (int)(param.timeout * 1000f));

                // From here on, LateUpdate pumps the endpoint on every call.
                OnCycle = NormalUpdate;
				// The loading screen gets half a second beyond the connect timeout, for example
				// 5.5 seconds for a 5 second timeout.
				if(NowLoading.g_Instance != null)
				{
					NowLoading.g_Instance.SetMaxTime(param.timeout + 0.5f);
				}
				break;
			// Swaps in a fresh endpoint with the default handlers, without starting a connect,
			// changing the status or setting the per-frame hook.
			case MessageHandle_ResetConnect:

                net.CloseConnect();
                net.Think();

				net = new TcpEndPoint();
				net.Connected += OnConnect;
				net.BinaryReceived += OnRecvBinary;
				net.Excepted += OnException;
				net.Disconnected += OnDisconnect;
				break;

			// Closes the current endpoint and calls Think once; net keeps the closed instance, and
			// the status is not changed here.
			case MessageHandle_Disconnect:
				
                net.CloseConnect();
                net.Think();
                break;

			// Drops the queued packets without sending them; nothing else about the connection
			// changes.
			case MessageHandle_ReconnectTimeout:

                if (msg != null)
                {
                    m_Protocols.Clear();
                }
                break;
			}
			return null;
		}
		
		/// <summary>
		/// Sends a packet without a loading-screen target.
		/// </summary>
		public static NetworkTask PostPacket(ProtocolBase protocolBase)
		{
			return PostPacket(protocolBase, null);
		}
		
		/// <summary>
		/// Posts the packet to this task's send message through GData.PostMessage. When a target is
		/// given and a loading screen exists, that target becomes the loading screen's target,
		/// which DeliveryPacket sends OnTimeout to when a Note reply arrives. The result of
		/// PostMessage is returned with an as cast, so it is null whenever that result is not a
		/// NetworkTask.
		/// </summary>
		public static NetworkTask PostPacket(ProtocolBase protocolBase, MonoBehaviour target)
		{
			object ret = GData.PostMessage(TaskType.NetworkTask, (int)MessageID.MessageHandle_SendPacket, protocolBase);
			if (target != null)
			{
                if (NowLoading.g_Instance != null)
                {
					NowLoading.g_Instance.m_Target = target;
                }
			}
			return ret as NetworkTask;
		}

		//! プロトコル受信時のハンドラ
		private void DeliveryPacket(ref ProtocolBase protocolBase)
		{
	        // 通信終了
			if(protocolBase.ID != ProtocolID.SelfData &&
			   protocolBase.ID != ProtocolID.M2C_MapLogin &&
			   protocolBase.ID != ProtocolID.M2C_Reconnect &&
			   protocolBase.ID != ProtocolID.M2C_Reload &&
			   protocolBase.ID != ProtocolID.A2C_EntryWorld &&
			   protocolBase.ID != ProtocolID.CheckIfPurchaseFinishedForCN)
			{
				// タイムアウト演出があるならリセット
				if(protocolBase.ID == ProtocolID.Note &&
					NowLoading.g_Instance != null &&
					NowLoading.g_Instance.m_Target != null)
				{
					// 同一オブジェクトに"OnTimeout"というCallbackが必要
					NowLoading.g_Instance.m_Target.SendMessage("OnTimeout");
				}

				// Every reply except SelfData, M2C_MapLogin, M2C_Reconnect, M2C_Reload,
				// A2C_EntryWorld and CheckIfPurchaseFinishedForCN closes the loading screen, so a
				// wait for login, reconnect, reload or entry stays covered. Only a Note reply
				// notifies the loading screen's target first.
				NowLoading.DestroyNowLoading();
			}
			
            // The main task is fetched once per packet; most cases below forward the packet to an
            // M2C_ handler on it and drop the packet when no main task exists.
            MainTask main = (MainTask)GData.GetTask(TaskType.MainTask);
			switch(protocolBase.ID)
			{
			case ProtocolID.FriendIDSearch:
                if (main != null)
                    main.M2C_FriendIDSearch(protocolBase);
				break;
			case ProtocolID.DrawCard:
                if (main != null)
                    main.M2C_DrawCard(protocolBase);
				break;
			case ProtocolID.ItemExpand:
                if (main != null)
                    main.M2C_ItemExpand(protocolBase);
				break;
			case ProtocolID.FriendExpand:
                if (main != null)
                    main.M2C_FriendExpand(protocolBase);
				break;
			case ProtocolID.AddFriendApply:
				if (main != null)
					main.M2C_AddFriendApply(protocolBase);
				break;
			case ProtocolID.CheckAdd:
				if (main != null)
					main.M2C_CheckAdd(protocolBase);
				break;
			case ProtocolID.DelFriend:
				if (main != null)
					main.M2C_DelFriend(protocolBase);
				break;
			case ProtocolID.SendEnergy:
				if (main != null)
					main.M2C_SendEnergy(protocolBase);
				break;
			case ProtocolID.ReciveEnergy:
				if (main != null)
					main.M2C_ReciveEnergy(protocolBase);
				break;
			case ProtocolID.LockHero:
				if (main != null)
					main.M2C_LockHero(protocolBase);
				break;
			case ProtocolID.SkillCombine:
				if (main != null)
					main.M2C_SkillCombine(protocolBase);
				break;
			case ProtocolID.SkillDelet:
				if (main != null)
					main.M2C_SkillDelet(protocolBase);
				break;
			case ProtocolID.RequestFriendInfo:
				if (main != null)
					main.M2C_RequestFriendInfo(protocolBase);
				break;
			case ProtocolID.UPdateFriendNumber:
				if (main != null)
					main.M2C_UPdateFriendNumber(protocolBase);
				break;
			case ProtocolID.Team:
				if (main != null)
					main.M2C_Team(protocolBase);
				break;
            case ProtocolID.TalkToHero:
                if (main != null)
                    main.M2C_TalkToHero(protocolBase);
                break;
            case ProtocolID.GetStory:
                if (main != null)
                    main.M2C_GetStory(protocolBase);
                break;
            case ProtocolID.GetAward:
                if (main != null)
                    main.M2C_GetAward(protocolBase);
                break;
            case ProtocolID.SaveAward:
                if (main != null)
                    main.M2C_SaveAward(protocolBase);
                break;
            case ProtocolID.EnergyResume:
                if (main != null)
                    main.M2C_EnergyResume(protocolBase);
                break;
            case ProtocolID.FenceExpand:
                if (main != null)
                    main.M2C_FenceExpand(protocolBase);
                break;
            case ProtocolID.GetActivity:
                if (main != null)
                    main.M2C_GetActivity(protocolBase);
                break;
            case ProtocolID.InAppBilling:
                if (main != null)
                    main.M2C_InAppBilling(protocolBase);
                break;
            case ProtocolID.UpdateMessage:
                if (main != null)
                    main.M2C_UpdateMessage(protocolBase);
                break;
            case ProtocolID.AccountLock:
                if (main != null)
                    main.M2C_AccountLock(protocolBase);
                break;
            case ProtocolID.GetNotifyData:
                if (main != null)
                    main.M2C_GetNotifyData(protocolBase);
                break;
            case ProtocolID.GettAdventurerBookBonus:
                if (main != null)
                    main.M2C_GettAdventurerBookBonus(protocolBase);
                break;
			case ProtocolID.SelfMember:
                if (main != null)
                    main.M2C_SelfMember(protocolBase);
				break;
			case ProtocolID.CreateGuild:
                if (main != null)
                    main.M2C_CreateGuild(protocolBase);
				break;
			case ProtocolID.DismissGuild:
                if (main != null)
                    main.M2C_DismissGuild(protocolBase);
				break;
			case ProtocolID.GuildContribution:
                if (main != null)
                    main.M2C_GuildContribution(protocolBase);
				break;
			case ProtocolID.GuildApply:
                if (main != null)
                    main.M2C_GuildApply(protocolBase);
				break;
			case ProtocolID.RejectGuildApply:
                if (main != null)
                    main.M2C_RejectGuildApply(protocolBase);
				break;
			case ProtocolID.AdoptGuildApply:
                if (main != null)
                    main.M2C_AdoptGuildApply(protocolBase);
				break;
			case ProtocolID.LeaveGuild:
                if (main != null)
                    main.M2C_LeaveGuild(protocolBase);
				break;
			case ProtocolID.MemberTypeSet:
                if (main != null)
                    main.M2C_MemberTypeSet(protocolBase);
				break;
			case ProtocolID.MemberEditTitle:
                if (main != null)
                    main.M2C_MemberEditTitle(protocolBase);
				break;
			case ProtocolID.GetGuildMsg:
                if (main != null)
                    main.M2C_GetGuildMsg(protocolBase);
				break;
			case ProtocolID.GetPostGuildMsg:
                if (main != null)
                    main.M2C_GetPostGuildMsg(protocolBase);
				break;
			case ProtocolID.DeleteGuildMsg:
                if (main != null)
                    main.M2C_DeleteGuildMsg(protocolBase);
				break;
			case ProtocolID.RequestOpenGuildBoss:
                if (main != null)
                    main.M2C_RequestOpenGuildBoss(protocolBase);
				break;
			case ProtocolID.GuildLevelUp:
                if (main != null)
                    main.M2C_GuildLevelUp(protocolBase);
				break;
            case ProtocolID.MasterChange:
                if (main != null)
                    main.M2C_MasterChange(protocolBase);
                break;
            case ProtocolID.ExploreAcce:
                if (main != null)
                    main.M2C_ExploreAcce(protocolBase);
                break;
            case ProtocolID.ExploreCancel:
                if (main != null)
                    main.M2C_ExploreCancel(protocolBase);
                break;
            case ProtocolID.LockFriend:
                if (main != null)
                    main.M2C_LockFriend(protocolBase);
                break;
            case ProtocolID.DelMail:
                if (main != null)
                    main.M2C_DelMail(protocolBase);
                break;
            case ProtocolID.CombineHero:
                if (main != null)
                    main.M2C_CombineHero(protocolBase);
                break;
            case ProtocolID.RankUpHero:
                if (main != null)
                    main.M2C_RankUpHero(protocolBase);
                break;
            case ProtocolID.AwardRecord:
                if (main != null)
                    main.M2C_AwardRecord(protocolBase);
                break;
            case ProtocolID.FinishTutorial:
                if (main != null)
                    main.M2C_FinishTutorial(protocolBase);
                break;
            case ProtocolID.HeroExplore:
                if (main != null)
                    main.M2C_HeroExplore(protocolBase);
                break;
            case ProtocolID.GetExploreResult:
                if (main != null)
                    main.M2C_GetExploreResult(protocolBase);
                break;
			case ProtocolID.FastGet:
				if (main != null)
					main.M2C_FastGet(protocolBase);
				break;
            case ProtocolID.GetWorldBossRank:
                if (main != null)
                    main.M2C_GetWorldBossRank(protocolBase);
                break;
            case ProtocolID.UpdateWorldBoss:
                if (main != null)
                    main.M2C_UpdateWorldBoss(protocolBase);
                break;
            case ProtocolID.Note:
                if (main != null)
                    main.M2C_Note(protocolBase);
                break;
            case ProtocolID.Heros:
                if (main != null)
                    main.M2C_Heros(protocolBase);
                break;
            case ProtocolID.UpdateGuildBossRecord:
                if (main != null)
                    main.M2C_UpdateGuildBossRecord(protocolBase);
                break;
            case ProtocolID.CreateBattle:
                if (main != null)
                    main.M2C_CreateBattle(protocolBase);
                break;
            case ProtocolID.BattleResult:
                if (main != null)
                    main.M2C_BattleResult(protocolBase);
                break;
            case ProtocolID.BattleFinish:
                if (main != null)
                    main.M2C_BattleFinish(protocolBase);
                break;
            case ProtocolID.ProduceContinueCode:
                if (main != null)
                    main.M2C_ProduceContinueCode(protocolBase);
                break;
            case ProtocolID.SendEnergys:
                if (main != null)
                    main.M2C_SendEnergys(protocolBase);
                break;
            case ProtocolID.ReciveEnergys:
                if (main != null)
                    main.M2C_ReciveEnergys(protocolBase);
                break;
            case ProtocolID.Government:
                if (main != null)
                    main.M2C_Government(protocolBase);
                break;
            case ProtocolID.MONTHLOGIN:
                if (main != null)
                    main.M2C_MONTHLOGIN(protocolBase);
                break;
            case ProtocolID.GetRank:
                if (main != null)
                    main.M2C_GetRank(protocolBase);
                break;
            case ProtocolID.UpdateItemChange:
                if (main != null)
                    main.M2C_UpdateItemChange(protocolBase);
                break;
            case ProtocolID.SelfData:
                if (main != null)
                    main.M2C_SelfData(protocolBase);
                break;
            case ProtocolID.WorldBossResume:
                if (main != null)
                    main.M2C_WorldBossResume(protocolBase);
                break;
            case ProtocolID.DepositedIAB:
                if (main != null)
                    main.M2C_DepositedIAB(protocolBase);
                break;
            case ProtocolID.GetSelfPVP:
                if (main != null)
                    main.M2C_GetSelfPVP(protocolBase);
                break;
            case ProtocolID.GetRivals:
                if (main != null)
                    main.M2C_GetRivals(protocolBase);
                break;
            case ProtocolID.PVPTeam:
                if (main != null)
                    main.M2C_PVPTeam(protocolBase);
                break;
            case ProtocolID.PVPAward:
                if (main != null)
                    main.M2C_PVPAward(protocolBase);
                break;
            case ProtocolID.PVPRecord:
                if (main != null)
                    main.M2C_PVPRecord(protocolBase);
                break;
            case ProtocolID.RequestMate:
                if (main != null)
                    main.M2C_RequestMate(protocolBase);
                break;
            case ProtocolID.GetGuildShop:
                if (main != null)
                    main.M2C_GetGuildShop(protocolBase);
                break;
            case ProtocolID.WorshipMember:
                if (main != null)
                    main.M2C_WorshipMember(protocolBase);
                break;
            case ProtocolID.RefreshItemList:
                if (main != null)
                    main.M2C_RefreshItemList(protocolBase);
                break;
            case ProtocolID.GetItemShop:
                if (main != null)
                    main.M2C_GetItemShop(protocolBase);
                break;
            case ProtocolID.BuyItemShop:
                if (main != null)
                    main.M2C_BuyItemShop(protocolBase);
                break;
            case ProtocolID.SendMail:
                if (main != null)
                    main.M2C_SendMail(protocolBase);
                break;
            case ProtocolID.GetMember:
                if (main != null)
                    main.M2C_GetMember(protocolBase);
                break;
            case ProtocolID.PlayerMail:
                if (main != null)
                    main.M2C_PlayerMail(protocolBase);
                break;
            case ProtocolID.GuildApplyCheck:
                if (main != null)
                    main.M2C_GuildApplyCheck(protocolBase);
                break;
            case ProtocolID.GetMailItem:
                if (main != null)
                    main.M2C_GetMailItem(protocolBase);
                break;
            case ProtocolID.SendEnergysRealtime:
                if (main != null)
                    main.M2C_SellHeros(protocolBase);
                break;
            case ProtocolID.GetVItemForCardNo:
                if (main != null)
                    main.M2C_GetVItemForCardNo(protocolBase);
                break;
            case ProtocolID.ReadMail:
                if (main != null)
                    main.M2C_ReadMail(protocolBase);
                break;
            case ProtocolID.UpdatePoint:
                if (main != null)
                    main.M2C_UpdatePoint(protocolBase);
                break;
            case ProtocolID.AdventurerBook:
                if (main != null)
                    main.M2C_UpdateAdventurerBook(protocolBase);
                break;
            case ProtocolID.GiftToHero:
                if (main != null)
                    main.M2C_GiftToHero(protocolBase);
                break;
            case ProtocolID.EditGuildMember:
                if (main != null)
                    main.M2C_EditGuildMember(protocolBase);
                break;
            case ProtocolID.EditGuildCompetence:
                if (main != null)
                    main.M2C_EditGuildCompetence(protocolBase);
                break;
            // AchievementChange is listed but not handled, which keeps it out of the unknown-ID
            // log.
            case ProtocolID.AchievementChange:
                break;
			// Entering the world sets the global server time from the reply's ticks and continues
			// in the title task's coroutine; this case does not use the main task.
			case ProtocolID.A2C_EntryWorld:
				{
					A2C_EntryWorld recv = new A2C_EntryWorld();
					recv.Unpack(protocolBase.Data);
					DateTime serverTime = new DateTime(recv.server_time); // DateTimeに変換
					GData.ServerTime = serverTime;

					GData.gameMainObject.StartCoroutine(TitleTask.A2C_EntryWorld(recv));
				}
				break;
			case ProtocolID.CrystalChange:
				if (main != null)
					main.M2C_CrystalChange(protocolBase);
				break;
			case ProtocolID.Achievements:
				if (main != null)
					main.M2C_Achievements(protocolBase);
				break;
			case ProtocolID.UpdateAchievement:
				if (main != null)
					main.M2C_UpdateAchievement(protocolBase);
				break;
			case ProtocolID.GetAchievementBonus:
				if (main != null)
					main.M2C_GetAchievementBonus(protocolBase);
				break;
			case ProtocolID.ModifyFlag:
				if (main != null)
					main.M2C_ModifyFlag(protocolBase);
				break;
			case ProtocolID.GetCheckFriend:
				if (main != null)
					main.M2C_GetCheckFriend(protocolBase);
				break;
			case ProtocolID.RequestGuildBossList:
				if (main != null)
					main.M2C_RequestGuildBossList(protocolBase);
				break;
			case ProtocolID.M2C_PVPFinish:
				if (main != null)
					main.M2C_PVPFinish(protocolBase);
				break;
			case ProtocolID.UseItem:
				if (main != null)
					main.M2C_UseItem(protocolBase);
				break;
			case ProtocolID.SaveStory:
				if (main != null)
					main.M2C_SaveStory(protocolBase);
				break;
			case ProtocolID.PointRecord:
				if (main != null)
					main.M2C_PointRecord(protocolBase);
				break;
			case ProtocolID.GetExploreTreasure:
				if (main != null)
					main.M2C_GetExploreTreasure(protocolBase);
				break;
			case ProtocolID.SellItem:
				if (main != null)
					main.M2C_SellItem(protocolBase);
				break;
			case ProtocolID.BattleGetAdventurer:
				if (main != null)
					main.M2C_BattleGetAdventurer(protocolBase);
				break;
			case ProtocolID.GetFriend:
				if (main != null)
					main.M2C_GetFriend(protocolBase);
				break;
			case ProtocolID.GuildDelete:
				if (main != null)
					main.M2C_GuildDelete(protocolBase);
				break;
			case ProtocolID.GetActivityRankAward:
				if (main != null)
					main.M2C_GetActivityRankAward(protocolBase);
				break;
			case ProtocolID.ItemChange:
				if (main != null)
					main.M2C_ItemChange(protocolBase);
				break;
			case ProtocolID.GetWorldBossAward:
				if (main != null)
					main.M2C_GetWorldBossAward(protocolBase);
				break;
			case ProtocolID.KickMember:
				if (main != null)
					main.M2C_KickMember(protocolBase);
				break;
			case ProtocolID.PeculiarityChange:
				if (main != null)
					main.M2C_PeculiarityChange(protocolBase);
				break;
			case ProtocolID.LockMail:
				if (main != null)
					main.M2C_LockMail(protocolBase);
				break;
			case ProtocolID.ExploreResume:
				if (main != null)
					main.M2C_ExploreResume(protocolBase);
				break;
			case ProtocolID.Teams:
				if (main != null)
					main.M2C_Teams(protocolBase);
				break;
			case ProtocolID.PostGuildMsg:
				if (main != null)
					main.M2C_PostGuildMsg(protocolBase);
				break;
			case ProtocolID.MKCheck:
				if (main != null)
					main.M2C_MKCheck(protocolBase);
				break;
			case ProtocolID.BuyGuildShop:
				if (main != null)
					main.M2C_BuyGuildShop(protocolBase);
				break;
			case ProtocolID.Items:
				if (main != null)
					main.M2C_Items(protocolBase);
				break;
			case ProtocolID.GetApply:
				if (main != null)
					main.M2C_GetApply(protocolBase);
				break;
			case ProtocolID.DeletePostGuildMsg:
				if (main != null)
					main.M2C_DeletePostGuildMsg(protocolBase);
				break;
			case ProtocolID.Resources:
				if (main != null)
					main.M2C_Resources(protocolBase);
				break;
			case ProtocolID.GetActivityRankData:
				if (main != null)
					main.M2C_GetActivityRankData(protocolBase);
				break;
			case ProtocolID.FindGuild:
				if (main != null)
					main.M2C_FindGuild(protocolBase);
				break;
			case ProtocolID.RequestMember:
				if (main != null)
					main.M2C_RequestMember(protocolBase);
				break;
			case ProtocolID.BattleReborn:
				if (main != null)
					main.M2C_BattleReborn(protocolBase);
				break;
			case ProtocolID.EditGuild:
				if (main != null)
					main.M2C_EditGuild(protocolBase);
				break;
			case ProtocolID.IsGuildMember:
				if (main != null)
					main.M2C_IsGuildMember(protocolBase);
				break;
			case ProtocolID.CheckIfPurchaseFinishedForCN:
				if (main != null)
					main.M2C_CheckIfPurchaseFinishedForCN(protocolBase);
				break;
			// Account-server replies go to the title task as a message with ID 20000 that carries
			// the protocol unparsed.
			case ProtocolID.A2C_ResponseVerifyToken:
			case ProtocolID.A2C_Login:
			case ProtocolID.A2C_CreateAccount:
			case ProtocolID.A2C_ResponseContinueCode:
			case ProtocolID.A2C_ServerList:
			case ProtocolID.A2C_Maintenance:
			case ProtocolID.A2C_NameRepeat:
			case ProtocolID.A2C_CreateCharacter:
			case ProtocolID.A2C_Note:
			case ProtocolID.A2C_InputContinueCode:
				GData.PostMessage(TaskType.TitleTask, 20000, protocolBase);
				break;
			// A successful map login replays and clears the queue, as M2C_Reconnect does, but
			// leaves the status unchanged; the title task receives the reply whether or not the
			// login succeeded.
			case ProtocolID.M2C_MapLogin:
                {
                    M2C_MapLogin param = new M2C_MapLogin();
                    param.Unpack(protocolBase.Data);
                    if (param.is_succeeded)
                    {
                        // protocolを撒く
                        foreach (var p in m_Protocols)
                            net.SendProtocol(p);
                        if (NowLoading.g_Instance != null && m_Protocols.Count > 0)
                        {
                            NowLoading.g_Instance.SetMaxTime(10f);
                        }
                        //protocolの初期化
                        m_Protocols.Clear();
                    }

				    TitleTask.M2C_ResponseMapLogin(param);
				}
				break;
			// Reconnect and reload replies go to this class's own handlers, together with the main
			// task fetched above, which may be null.
			case ProtocolID.M2C_Reconnect:
				{
					M2C_Reconnect(protocolBase, main);
				} break;
			case ProtocolID.M2C_Reload:
				{
                    M2C_Reload(protocolBase, main);
				}
				break;
				
			// Unknown IDs are logged and return early; the loading screen may already have been
			// closed above.
			default:
                UnityLogger.Instance.Notice("Unknouwn Protocol ID=" + protocolBase.ID);
				return;
			}
		}
	}
}
