/*
 * Drives the title screen. Added to the scheduler, it shows the title window, and HandleMessage
 * turns server replies carried in Message_Protocol into window changes, stored accounts and
 * further requests. Login, continue-code and world-entry steps run as coroutines on
 * GData.gameMainObject. Each posts a connect request to the network task, polls its ConnectStatus
 * every frame until Connected, FailedConnect or DisConnected, then posts a packet. The static
 * g_EntryWorld carries a pending world-entry reply between A2C_EntryWorld, M2C_ResponseMapLogin
 * and TitleClick.
 */
using UnityEngine;
using TELRELIN.Tasks.Base;
using System.Collections;
    
namespace Oblefen.Tasks
{
    /// <summary>
    /// タイトルシーン課題
    /// </summary>
    public class TitleTask : TELRELIN.Tasks.Base.Task
    {
        /// <summary>
        /// Message id whose Param HandleMessage casts to TELRELIN.Network.ProtocolBase.
        /// </summary>
        public const int Message_Protocol = 20000;
        
        public TitleTask( int priority ) : base( TELRELIN.Tasks.Base.TaskType.TitleTask, priority )
        {
        }

        /// <summary>
        /// Handled here as closing the create-character window; the same number is also posted to
        /// the network task with a MessageObject_ConnectServer as its parameter.
        /// </summary>
        public const int Message_ExitCreateCharacter = 20001;
        
        /// <summary>
        /// Holds the last world-entry reply until M2C_ResponseMapLogin clears it; while it is
        /// non-null and an account is set, TitleClick resumes map entry instead of logging in.
        /// </summary>
        public static TELRELIN.Network.Protocols.GameClient.GameServer.A2C_EntryWorld g_EntryWorld = null;

        CreateCharacterControll m_CreateCharacterControll = null;
        TitleControll m_TitleControll = null;
        
        public override void OnAddTask()
        {
            ShowTitle();
        }
        
        public override void OnRelease()
        {
            // Both windows are destroyed along with the task; either field may be null if that
            // window was never shown or was closed through ShowCreateCharacterWnd.
            if ( m_CreateCharacterControll != null )
            {
                GameObject.Destroy( m_CreateCharacterControll.gameObject );
            }
            
            if ( m_TitleControll != null )
            {
                GameObject.Destroy( m_TitleControll.gameObject );
            }

        }
        
        public override object HandleMessage( TELRELIN.Tasks.Base.Message msg )
        {
            switch( msg.ID )
            {
            case Message_Protocol:
                {
                    TELRELIN.Network.ProtocolBase protocol = ( TELRELIN.Network.ProtocolBase )msg.Param;
                    
                    switch( (int)protocol.ID )
                    {
                    case (int)TELRELIN.Network.Protocols.GameClient.GameServer.ProtocolID.A2C_NameRepeat:
                        {
                            TELRELIN.Network.Protocols.GameClient.GameServer.A2C_NameRepeat recv = new TELRELIN.Network.Protocols.GameClient.GameServer.A2C_NameRepeat();
                            recv.Unpack( protocol.Data );
                            
                            m_CreateCharacterControll.A2C_NameRepeat( recv );
                        }
                        break;
                    
                    case (int)TELRELIN.Network.Protocols.GameClient.GameServer.ProtocolID.A2C_CreateCharacter:
                        {
                            TELRELIN.Network.Protocols.GameClient.GameServer.A2C_CreateCharacter recv = new TELRELIN.Network.Protocols.GameClient.GameServer.A2C_CreateCharacter();
                            recv.Unpack( protocol.Data );
                            
                            // An empty pAccount shows a dialog built from string entries 1017 and
                            // 612 and leaves GData.g_pAccount unchanged.
                            if ( recv.pAccount == string.Empty )
                            {
                                CommonAskWnd.CreateCommonAskWnd( TELRELIN.GameData._GAMEDATA_<uint,TELRELIN.GameData._STRINGDATA_>.GetData( 1017 ).pString, TELRELIN.GameData._GAMEDATA_<uint,TELRELIN.GameData._STRINGDATA_>.GetData( 612 ).pString, null, null );
                                return null;
                            }
                            else
                            {
                                // Accounts beginning with fb_ or gl_ are not saved to PlayerPrefs.
                                // For example, "fb_123" is set only in GData.g_pAccount, while
                                // "abc" is also stored under the key Account.
                                if( recv.pAccount.StartsWith("fb_") == false && !recv.pAccount.StartsWith("gl_") )
                                {
                                    PlayerPrefs.SetString( "Account", recv.pAccount );
                                }

                                GData.g_pAccount = recv.pAccount;
                            }
                        }
                        break;
                    
                    case (int)TELRELIN.Network.Protocols.GameClient.GameServer.ProtocolID.A2C_ResponseToContinueCode:
                        // Shows the create-character window, which in turn destroys the title
                        // window.
                        Switching.CreateSwitching();
                        ShowCreateCharacterWnd();
                        break;
                    
                    case (int)TELRELIN.Network.Protocols.GameClient.GameServer.ProtocolID.A2C_Note:
                        {
                            TELRELIN.Network.Protocols.GameClient.GameServer.A2C_Note recv = new TELRELIN.Network.Protocols.GameClient.GameServer.A2C_Note();
                            recv.Unpack( protocol.Data );
                            
                            CommonAskWnd.Func pFunc_AskMsg = null;
                            // Only note 208 gets OnProtocolVersionOK as its callback, for both
                            // buttons of the dialog.
                            if ( recv.uNoteID == 208 )
                            {
                                pFunc_AskMsg = OnProtocolVersionOK;
                            }

                            TELRELIN.GameData._STRINGDATA_ pStr = TELRELIN.GameData._GAMEDATA_<uint,TELRELIN.GameData._STRINGDATA_>.GetData( recv.uNoteID );
                            // The dialog appears when the note has string data or parameters.
                            // Without string data the format is "{0}", so only the first parameter
                            // is shown: Params ["x", "y"] gives "x".
                            if ( pStr != null || recv.Params.Length > 0 )
                            {
                                CommonAskWnd.CreateCommonAskWnd( TELRELIN.GameData._GAMEDATA_<uint,TELRELIN.GameData._STRINGDATA_>.GetData(1011).pString, string.Format( ( pStr != null ? pStr.pString : "{0}" ), recv.Params ), pFunc_AskMsg, pFunc_AskMsg );
                            }
                            
                            // Recreates the title window if ShowCreateCharacterWnd closed it.
                            if ( m_TitleControll == null )
                            {
                                ShowTitle();
                            }
                        }
                        break;
                    
                    case (int)TELRELIN.Network.Protocols.GameClient.GameServer.ProtocolID.A2C_InputContinueCode:
                        {
                            TELRELIN.Network.Protocols.GameClient.GameServer.A2C_InputContinueCode recv = new TELRELIN.Network.Protocols.GameClient.GameServer.A2C_InputContinueCode();
                            recv.Unpack( protocol.Data );
                            
                            // Runs as a coroutine because the reply handling waits for the
                            // connection over later frames.
                            GData.gameMainObject.StartCoroutine( A2C_InputContinueCode( recv ) );
                        }
                        break;
                        
                    case (int)TELRELIN.Network.Protocols.GameClient.GameServer.ProtocolID.A2C_EntryWorld :
                    {
                            // The reply's data is not unpacked here; TitleClick picks the next
                            // step from GData.g_pAccount and g_EntryWorld.
                            TitleClick();
                    }
                    break;
                default :
                    break;

                }
            }
            break;
        case Message_ExitCreateCharacter:
            // Closes the create-character window and shows the title again.
            GameObject.Destroy(m_CreateCharacterControll.transform.gameObject);
            ShowTitle();
            break;
        default :
            break;
            }
                
        return null;
        }

        public static IEnumerator A2C_EntryWorld( TELRELIN.Network.Protocols.GameClient.GameServer.A2C_EntryWorld protocol )
        {
            // A zero port ends entry at once with message 20002 to the network task. Otherwise the
            // reply is kept in g_EntryWorld first, so a failed connection below leaves it set and
            // the next TitleClick starts this coroutine again.
            if( protocol.wPort == 0 )
            {
                GData.PostMessage( TELRELIN.Tasks.Base.TaskType.NetworkTask, 20002, null );
            }
            else
            {
                g_EntryWorld = protocol;

                // ワールドからゲートへ切断
                GData.PostMessage( TELRELIN.Tasks.Base.TaskType.NetworkTask, 20005, new TELRELIN.Network.Protocols.GameClient.GameServer.CMD_Disconnect() );

                // マップに向けて、ネットワークタスクにメッセージ送信
                TELRELIN.NetworkTasks.MessageObject_ConnectServer connectionMsg = new TELRELIN.NetworkTasks.MessageObject_ConnectServer( protocol.pIP, protocol.wPort, 3f );
                // The connect request is stored in NetworkTask.m_MapConnectionMsg before it is
                // posted.
                TELRELIN.NetworkTasks.NetworkTask.m_MapConnectionMsg = connectionMsg;

                GData.PostMessage( TELRELIN.Tasks.Base.TaskType.NetworkTask, Message_ExitCreateCharacter, TELRELIN.NetworkTasks.NetworkTask.m_MapConnectionMsg );

                // ネットワークステータスの照会用
                TELRELIN.NetworkTasks.NetworkTask nettask = ( TELRELIN.NetworkTasks.NetworkTask ) GData.GetTask( TELRELIN.Tasks.Base.TaskType.NetworkTask );
                // Polls once per frame; the loop ends when the status is Connected, FailedConnect
                // or DisConnected, and any other status keeps it waiting.
                while( !( nettask.ConnectStatus == TELRELIN.NetworkTasks.ConnectStatus.Connected ) && ( ( nettask.ConnectStatus == TELRELIN.NetworkTasks.ConnectStatus.FailedConnect ) || ( nettask.ConnectStatus == TELRELIN.NetworkTasks.ConnectStatus.DisConnected ) ) == false )
                {
                    yield return null;
                }

                if( nettask.ConnectStatus == TELRELIN.NetworkTasks.ConnectStatus.FailedConnect || nettask.ConnectStatus == TELRELIN.NetworkTasks.ConnectStatus.DisConnected )
                {
                    yield break;
                }


                // Sent only once connected: the map login carries login_id, the invite id and the
                // verify value from the entry reply, plus the stored account and notify token.
                TELRELIN.NetworkTasks.NetworkTask.PostPacket( new TELRELIN.Network.Protocols.GameClient.GameServer.C2M_MapLogin()
                { login_id = protocol.login_id, account = GData.g_pAccount, invite_id = protocol.pInviteID, verify = protocol.pVerify, notify_token = GData.g_NotifyToken, } );
            }
        }
        
        public static void M2C_ResponseMapLogin( TELRELIN.Network.Protocols.GameClient.GameServer.M2C_MapLogin protocol )
        {
            if( protocol.is_succeeded )
            {
                // MainTask is added with priority 50 only if none exists, so a repeated successful
                // login does not create a second one.
                if ( GData.GetTask( TELRELIN.Tasks.Base.TaskType.MainTask ) == null )
                {
                    GData.AddTask( new MainTask( 50 ) );
                }

                // The hero list is emptied before the three requests are posted, in the order
                // C2M_Government, C2M_RequestSelfData, C2M_Achievement.
                GData.PlayerParams.m_Heros.Clear();

                TELRELIN.Network.Protocols.GameClient.GameServer.C2M_Government send = new TELRELIN.Network.Protocols.GameClient.GameServer.C2M_Government();
                TELRELIN.NetworkTasks.NetworkTask.PostPacket( send );

                TELRELIN.Network.Protocols.GameClient.GameServer.C2M_RequestSelfData send2 = new TELRELIN.Network.Protocols.GameClient.GameServer.C2M_RequestSelfData();
                TELRELIN.NetworkTasks.NetworkTask.PostPacket( send2 );

                TELRELIN.Network.Protocols.GameClient.GameServer.C2M_Achievement send3 = new TELRELIN.Network.Protocols.GameClient.GameServer.C2M_Achievement();
                TELRELIN.NetworkTasks.NetworkTask.PostPacket( send3 );
            }
            else
            {
                GData.PostMessage ( TELRELIN.Tasks.Base.TaskType.NetworkTask, 20002, null );
            }

            // Cleared on both success and failure, so TitleClick stops resuming map entry until a
            // new entry reply arrives.
            g_EntryWorld = null;
        }
        
        public void SendContinueCode( string ContinueCodeID, string ContinueCodePassword )
        {
            GData.gameMainObject.StartCoroutine( ContinueCode( ContinueCodeID, ContinueCodePassword ) );
        }
        
        IEnumerator ContinueCode( string ContinueCodeID, string ContinueCodePassword )
        {
            NowLoading.CreateNowLoading( 5f, GData.gameMainObject );
            // Only in maintenance state, and only with GData.m_PatcherMainObject present, is the
            // loading screen's timeout text replaced with string entry 252.
            if ( GData.m_PatcherMainObject != null && TitleControll.m_ConnectionData.state == TELRELIN.GameData._CONNECTION_.State.Maintenance )
            {
                NowLoading.g_Instance.m_TimeoutMsg = TELRELIN.GameData._GAMEDATA_<uint,TELRELIN.GameData._STRINGDATA_>.GetData(252).pString;
            }
            
            // Connects to the IP and port held in TitleControll.m_ConnectionData before the code
            // is sent.
            GData.PostMessage( TELRELIN.Tasks.Base.TaskType.NetworkTask, Message_ExitCreateCharacter, new TELRELIN.NetworkTasks.MessageObject_ConnectServer( TitleControll.m_ConnectionData.pIP, TitleControll.m_ConnectionData.wPort, 3f ) );

            TELRELIN.NetworkTasks.NetworkTask nettask = ( TELRELIN.NetworkTasks.NetworkTask ) GData.GetTask( TELRELIN.Tasks.Base.TaskType.NetworkTask );
            while( !( nettask.ConnectStatus == TELRELIN.NetworkTasks.ConnectStatus.Connected ) && ( ( nettask.ConnectStatus == TELRELIN.NetworkTasks.ConnectStatus.FailedConnect ) || ( nettask.ConnectStatus == TELRELIN.NetworkTasks.ConnectStatus.DisConnected ) ) == false )
            {
                yield return null;
            }
            
            // Built and sent once polling ends, whichever status ended it.
            TELRELIN.Network.Protocols.GameClient.GameServer.C2A_InputContinueCode send = new TELRELIN.Network.Protocols.GameClient.GameServer.C2A_InputContinueCode();
            send.ContinueID = ContinueCodeID;
            // The password field gets TELRELIN.Utility.MD5 over the password's Encoding.Default
            // bytes rather than the raw text; those bytes depend on the platform's default
            // encoding.
            send.Password = TELRELIN.Utility.MD5( System.Text.Encoding.Default.GetBytes( ContinueCodePassword ) );
            
            GData.PostMessage( TELRELIN.Tasks.Base.TaskType.NetworkTask, 20005, send );
        }
        
        IEnumerator A2C_InputContinueCode( TELRELIN.Network.Protocols.GameClient.GameServer.A2C_InputContinueCode protocol )
        {
            // A null or empty account ends the coroutine with nothing done.
            if ( !string.IsNullOrEmpty( protocol.Account ) )
            {
                GData.g_pAccount = protocol.Account;
                // Unlike A2C_CreateCharacter, this path saves the account to PlayerPrefs whatever
                // its prefix.
                PlayerPrefs.SetString( "Account", protocol.Account );

                NowLoading.CreateNowLoading( 5f, GData.gameMainObject );
                if ( GData.m_PatcherMainObject != null && TitleControll.m_ConnectionData.state == TELRELIN.GameData._CONNECTION_.State.Maintenance )
                {
                    NowLoading.g_Instance.m_TimeoutMsg = TELRELIN.GameData._GAMEDATA_<uint,TELRELIN.GameData._STRINGDATA_>.GetData(252).pString;
                }
                
                GData.PostMessage( TELRELIN.Tasks.Base.TaskType.NetworkTask, Message_ExitCreateCharacter, new TELRELIN.NetworkTasks.MessageObject_ConnectServer( TitleControll.m_ConnectionData.pIP, TitleControll.m_ConnectionData.wPort, 3f ) );

                TELRELIN.NetworkTasks.NetworkTask nettask = ( TELRELIN.NetworkTasks.NetworkTask ) GData.GetTask( TELRELIN.Tasks.Base.TaskType.NetworkTask );
                while( !( nettask.ConnectStatus == TELRELIN.NetworkTasks.ConnectStatus.Connected ) && ( ( nettask.ConnectStatus == TELRELIN.NetworkTasks.ConnectStatus.FailedConnect ) || ( nettask.ConnectStatus == TELRELIN.NetworkTasks.ConnectStatus.DisConnected ) ) == false )
                {
                    yield return null;
                }
                
                TELRELIN.Network.Protocols.GameClient.GameServer.C2A_CheckContinueCode send = new TELRELIN.Network.Protocols.GameClient.GameServer.C2A_CheckContinueCode();
                send.Account = protocol.Account;
                // Once connected, sends the account and continue id from the reply back.
                send.ContinueID = protocol.ContinueID;
                
                GData.PostMessage( TELRELIN.Tasks.Base.TaskType.NetworkTask, 20005, send );
            }

        }

        void ShowTitle()
        {
            GameObject pPrefab = GameObject.Instantiate(Resources.Load("THSGUIEx/TitleWnd/TitleWnd")) as GameObject;

            // Without GData.m_MainPanel the instance stays unparented and m_TitleControll is not
            // set.
            if (GData.m_MainPanel != null && pPrefab != null)
            {
                pPrefab.transform.parent = GData.m_MainPanel.transform;
                m_TitleControll = pPrefab.GetComponent< TitleControll >();
                m_TitleControll.m_TitleTask = this;
            }
        }
        
        public static bool OnProtocolVersionOK()
        {
            // An empty executable URL makes the callback do nothing; otherwise it opens the URL
            // and kills the current process. Both paths return true.
            if ( TELRELIN.Native.GetExecutableURL() == string.Empty )
            {
                return true;
            }

            Application.OpenURL( TELRELIN.Native.GetExecutableURL() );
            System.Diagnostics.Process.GetCurrentProcess().Kill();
            return true;
        }

        void ShowCreateCharacterWnd()
        {
            if ( m_TitleControll != null )
            {
                // The title window is destroyed and its field cleared, so a later A2C_Note
                // recreates it through ShowTitle.
                GameObject.Destroy( m_TitleControll.gameObject );
                m_TitleControll = null;
            }

            GameObject pPrefab = GameObject.Instantiate(Resources.Load ("THSGUIEx/CreateCharacterWnd/CreateCharacterWnd") as GameObject) as GameObject;

            if ( GData.m_MainPanel != null && pPrefab != null )
            {
                pPrefab.transform.parent = GData.m_MainPanel.transform;
                m_CreateCharacterControll = pPrefab.GetComponent< CreateCharacterControll >();
            }
        }

        public static IEnumerator C2A_Login()
        {
            // Reuses an existing loading screen and resets its time to 5f rather than creating a
            // second one; a new one is created with null as its object argument.
            if (NowLoading.g_Instance == null)
            {
                NowLoading.CreateNowLoading(5f, null);
            }
            else
            {
                NowLoading.g_Instance.SetMaxTime(5f);
            }

            if( GData.m_PatcherMainObject != null && TitleControll.m_ConnectionData.state == TELRELIN.GameData._CONNECTION_.State.Maintenance )
            {
                NowLoading.g_Instance.m_TimeoutMsg = TELRELIN.GameData._GAMEDATA_<uint,TELRELIN.GameData._STRINGDATA_>.GetData(252).pString;
            }

            GData.PostMessage( TELRELIN.Tasks.Base.TaskType.NetworkTask, Message_ExitCreateCharacter, new TELRELIN.NetworkTasks.MessageObject_ConnectServer( TitleControll.m_ConnectionData.pIP, TitleControll.m_ConnectionData.wPort, 3f ) );

            TELRELIN.NetworkTasks.NetworkTask nettask = (TELRELIN.NetworkTasks.NetworkTask)GData.GetTask(TELRELIN.Tasks.Base.TaskType.NetworkTask);

            while (!(nettask.ConnectStatus == TELRELIN.NetworkTasks.ConnectStatus.Connected) && ((nettask.ConnectStatus == TELRELIN.NetworkTasks.ConnectStatus.FailedConnect) || (nettask.ConnectStatus == TELRELIN.NetworkTasks.ConnectStatus.DisConnected)) == false)
            {
                yield return null;
            }

            // On FailedConnect or DisConnected no login is sent.
            if (nettask.ConnectStatus == TELRELIN.NetworkTasks.ConnectStatus.FailedConnect || nettask.ConnectStatus == TELRELIN.NetworkTasks.ConnectStatus.DisConnected)
            {
                yield break;
            }

            TELRELIN.Network.Protocols.GameClient.GameServer.C2A_Login send = new TELRELIN.Network.Protocols.GameClient.GameServer.C2A_Login();
            send.pAccount = GData.g_pAccount;
            // uVersion is a fixed number compiled into the client.
            send.uVersion = 301652490;

            GData.PostMessage(TELRELIN.Tasks.Base.TaskType.NetworkTask, 20005, send);
        }
        
        public void TitleClick()
        {
            // The checks run in order: an empty account opens character creation, a pending entry
            // reply resumes map entry, and otherwise a login starts.
            if ( GData.g_pAccount == string.Empty )
            {
                Switching.CreateSwitching();
                ShowCreateCharacterWnd();
            }
            else if ( g_EntryWorld != null )
            {
                GData.gameMainObject.StartCoroutine( A2C_EntryWorld( g_EntryWorld ) );
            }
            else
            {
                GData.gameMainObject.StartCoroutine( C2A_Login() );
            }
        }
    }
}
