/*
 * Receives decoded game-server replies for the main game screen and applies them to shared player
 * state and to whichever windows are open. Most public M2C_ methods follow one pattern: build the
 * matching message object, Unpack protocol.Data into it, write the results into
 * GData.PlayerParams, then walk down the m_MainScreenControll window tree, checking each link for
 * null, and call the response method of the window that is present. The task builds the main
 * screen when it is added but keeps it hidden until the player's own data arrives in M2C_SelfData,
 * and destroys it on release. A LateUpdate hook polls the network task's connection state each
 * frame until that task is gone. The SendNote helpers turn string-table entries into log lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;

using TELRELIN.Tasks.Base;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using FY.GameData;
using TELRELIN.NetworkTasks;

namespace Oblefen.Tasks {
    /// <summary>
    /// Holds only two pieces of state of its own, the screen controller and the late-update
    /// delegate; everything the handlers change lives in GData.PlayerParams, in static window
    /// references or in the windows hanging off the screen controller.
    /// </summary>
    public class MainTask : Task
    {
        public const int Message_Protocol = 23000;
        /// <summary>
        /// Controller of the instantiated main screen prefab, assigned by ShowMainScreen. Many
        /// handlers dereference it without a null check, so they rely on ShowMainScreen having
        /// succeeded before their message arrives.
        /// </summary>
        public MainScreenControll m_MainScreenControll = null;
       
        /// <summary>
        /// Per-frame callback run from LateUpdate. OnAddTask points it at the connection poll, and
        /// the poll sets it back to null once the network task is gone; after that LateUpdate does
        /// nothing until OnAddTask runs again.
        /// </summary>
        private delegateMethod m_lateUpdateHandler = null;       
        /// <summary>
        /// Passes the fixed MainTask type and the caller's priority to the base Task.
        /// </summary>
        public MainTask( int priority ) : base( TaskType.MainTask, priority) { }

        /// <summary>
        /// Wires the connection poll, then builds the main screen and deactivates its GameObject at
        /// once, so the screen exists for early handlers but stays hidden until M2C_SelfData sets
        /// it active again.
        /// </summary>
        public override void OnAddTask() {
            m_lateUpdateHandler = new delegateMethod(D_ConnectIDLEUpDate);
            Switching.CreateSwitching(false);
            ShowMainScreen();
            m_MainScreenControll.gameObject.SetActive(false);
        }

        /// <summary>
        /// Destroys the main screen GameObject and with it every child window that handlers reach
        /// through m_MainScreenControll. Unity defers the actual destruction to the end of the
        /// frame, and the field itself is not set back to null here.
        /// </summary>
        public override void OnRelease()
        {
            if(m_MainScreenControll != null)
            {
                UnityEngine.Object.Destroy(m_MainScreenControll.gameObject);
            }
        }

        /// <summary>
        /// Runs after Unity's Update pass each frame; the null check is what lets
        /// D_ConnectIDLEUpDate switch itself off.
        /// </summary>
        public override void LateUpdate()
        {
            if (m_lateUpdateHandler != null)
            {
                m_lateUpdateHandler();
            }
        }

        /// <summary>
        /// Looks up the network task through GData on every call. When no network task is
        /// registered, the handler removes itself so the lookup stops for good.
        /// </summary>
        void D_ConnectIDLEUpDate()
        {
            NetworkTask _task = (NetworkTask)GData.GetTask(TaskType.NetworkTask);

            if( _task == null ) {
                m_lateUpdateHandler = null;
                return;
            }

            switch(_task.ConnectStatus)    {
                case ConnectStatus.IDLE:
                    break;

                case ConnectStatus.Connecting:
                    break;
                case ConnectStatus.Connected:
                    break;
                case ConnectStatus.FailedConnect:
                    break;
                case ConnectStatus.DisConnected:
                    break;
            }
        }

        /// <summary>
        /// Returns null for every Message; the work of this task happens in the protocol handlers
        /// instead.
        /// </summary>
        public override object HandleMessage(Message msg)
        {
            return null;
        }
        #region Server
        /// <summary>
        /// Loads the player's own data into PlayerParams, builds the screen if none exists, flags
        /// it to reload its self data, refreshes the news icon and finally activates it. This is
        /// the point where the screen hidden in OnAddTask becomes visible.
        /// </summary>
        public void M2C_SelfData(ProtocolBase protocol)
        {
            M2C_SelfData recvparam = new M2C_SelfData();
            recvparam.Unpack(protocol.Data);
            GData.PlayerParams.LoadSelfData(recvparam);         
            // The screen is built here only when no controller was assigned before.
            if (m_MainScreenControll == null)
            {
                ShowMainScreen();
            }            

            m_MainScreenControll.m_NeedLoadSelfData = true;
            m_MainScreenControll.SetNewsIcon();
            m_MainScreenControll.gameObject.SetActive(true);

            // Only for the four listed server types, the connected zone's id and name and the
            // player's login id, name and level are passed to notifyZone; every other server type
            // skips the call.
            if (GData.g_ServerType == GData.SERVERTYPE.CN_TEST ||
                GData.g_ServerType == GData.SERVERTYPE.CN_BILI ||
                GData.g_ServerType == GData.SERVERTYPE.CN_UO ||
                GData.g_ServerType == GData.SERVERTYPE.CN_IOS)
            {
                BSGameSdk.notifyZone(TitleControll.m_ConnectionData.id.ToString(), TitleControll.m_ConnectionData.pName, GData.PlayerParams.m_lLoginID.ToString(), GData.PlayerParams.m_pName, GData.PlayerParams.m_cLevel);
            }
        }
        public void M2C_RequestFriendInfo(ProtocolBase protocol)
        {
            M2C_RequestFriendInfo recvparam = new M2C_RequestFriendInfo();
            recvparam.Unpack(protocol.Data);
        }
        /// <summary>
        /// Hands the mail block to LoadMail; no window is refreshed by this handler.
        /// </summary>
        public void M2C_PlayerMail(ProtocolBase protocol)
        {
            M2C_PlayerMail recvparam = new M2C_PlayerMail();
            recvparam.Unpack(protocol.Data);
            GData.PlayerParams.LoadMail(recvparam.playerMailDBData);
        }
        /// <summary>
        /// Marks a mail as read only when its id is already known locally. The news icons are
        /// refreshed either way, but the open receive-mail panel is notified only when the mail was
        /// found, because the call needs the local record.
        /// </summary>
        public void M2C_ReadMail(ProtocolBase protocol)
        {
            M2C_ReadMail recvparam = new M2C_ReadMail();
            recvparam.Unpack(protocol.Data);
            // Starts as null so the later check can tell a miss from a hit.
            M2C_DB_MAIL_DATA _data = null;
            if (GData.PlayerParams.m_Mails.TryGetValue(recvparam.UniqID, out _data))
            {
                _data.SetRead(true);
            }
            // The screen controller is checked before each use, so this handler also runs while no
            // screen exists.
            if(m_MainScreenControll != null)
            {
                m_MainScreenControll.SetNewsIcon();
            }

            if (m_MainScreenControll != null && m_MainScreenControll.m_FriendWndControll != null)
            {
                m_MainScreenControll.m_FriendWndControll.SetNewsIcon();
            }
            if(_data != null && m_MainScreenControll != null && m_MainScreenControll.m_FriendWndControll != null && m_MainScreenControll.m_FriendWndControll.m_ReceiveMailControll != null)
            {
                m_MainScreenControll.m_FriendWndControll.m_ReceiveMailControll.M2C_ReadMail(recvparam, _data);
            }
        }
        /// <summary>
        /// Loads the resource block and flags the screen for a reload. m_MainScreenControll is
        /// dereferenced without a check, so this message is expected only after the screen exists.
        /// </summary>
        public void M2C_Resources(ProtocolBase protocol)
        {
            M2C_Resources recvparam = new M2C_Resources();
            recvparam.Unpack(protocol.Data);

            GData.PlayerParams.LoadResources(recvparam);
            m_MainScreenControll.m_NeedLoadSelfData = true;
        }

        /// <summary>
        /// Shows a server notice in a confirm window. The text is string entry uNoteID formatted
        /// with Params; when that entry is not in the table, the format falls back to "{0}" so the
        /// first parameter is shown as given. With neither an entry nor any parameter there is
        /// nothing to show, and the method returns before any window is made.
        /// </summary>
        public void M2C_Note(ProtocolBase protocol)
        {
            M2C_Note recvparam = new M2C_Note();
            recvparam.Unpack(protocol.Data);

            _STRINGDATA_ sdata = _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)recvparam.uNoteID);
            if (sdata == null && recvparam.Params.Length <= 0)
            { 
                return; 
            }

            // bShowTitle chooses between string entry 1011 and a single space as the heading; the
            // body text is built the same way in both branches.
            if (recvparam.bShowTitle == true)
            {
                CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString,
                                                            string.Format(sdata != null ? sdata.pString : "{0}", recvparam.Params),
                                                            IsCancel,
                                                            IsCancel);
            }
            else
            {
                CommonAskWnd.CreateCommonAskWnd(" ", string.Format(sdata != null ? sdata.pString : "{0}", recvparam.Params),
                                                            IsCancel,
                                                            IsCancel);
            }

            // Note id 1036 additionally makes the screen call CallLeave("SetWnd"), after the
            // notice window has been created, whichever heading was used.
            if (recvparam.uNoteID == 1036)
            {
                if (m_MainScreenControll != null)
                {
                    m_MainScreenControll.CallLeave("SetWnd");
                }
            }
        }

        /// <summary>
        /// Returns true for any press; passed as both button callbacks of the notice windows here
        /// and in M2C_GettAdventurerBookBonus.
        /// </summary>
        private bool IsCancel()
        {
            return true;
        }
        
        /// <summary>
        /// Replaces heroes in two passes: every id in the message is removed first, then every hero
        /// is added. Each listed hero replaces any older copy, while heroes not in the message stay
        /// untouched. The screen is only flagged for reload, and only if it exists.
        /// </summary>
        public void M2C_Heros(ProtocolBase protocol)
        { 
             M2C_Heros recvparam = new M2C_Heros();
             recvparam.Unpack(protocol.Data);

            foreach (TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA hero in recvparam.heros)
            {
                GData.PlayerParams.m_Heros.Remove(hero.uniqID);
            }

            foreach (TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA hero in recvparam.heros)
            {
                GData.PlayerParams.m_Heros.Add(hero.uniqID, hero);
            }

            if (m_MainScreenControll != null)
            {
                m_MainScreenControll.m_NeedLoadSelfData = true;
            }
        }
        
        /// <summary>
        /// Same two-pass replace as M2C_Heros, keyed by each item's UniqID.
        /// </summary>
        public void M2C_Items(ProtocolBase protocol)
        { 
             M2C_Items recvparam = new M2C_Items();
             recvparam.Unpack(protocol.Data);

            foreach (TELRELIN.Network.Protocols.GameClient.GameServer.DB_ITEM_DATA item in recvparam.items)
            {
                GData.PlayerParams.m_Items.Remove(item.UniqID);
            }

            foreach (TELRELIN.Network.Protocols.GameClient.GameServer.DB_ITEM_DATA item in recvparam.items)
            {
                GData.PlayerParams.m_Items.Add(item.UniqID, item);
            }

            if (m_MainScreenControll != null)
            {
                m_MainScreenControll.m_NeedLoadSelfData = true;
            }
        }
        /// <summary>
        /// Appends every product id from the message to m_DepositedIAB, then asks the buy-point
        /// panel to redraw its deposited state when the shop window and that panel are both open.
        /// </summary>
        public void M2C_DepositedIAB(ProtocolBase protocol)
        { 
             M2C_DepositedIAB recvparam = new M2C_DepositedIAB();
             recvparam.Unpack(protocol.Data);

            foreach (string product in recvparam.products)
            {
                GData.PlayerParams.m_DepositedIAB.Add(product);
            }

            if (m_MainScreenControll != null && m_MainScreenControll.m_ShopWndControll != null && m_MainScreenControll.m_ShopWndControll.m_BuyPointControll != null)
            {
                m_MainScreenControll.m_ShopWndControll.m_BuyPointControll.UpdateDeposited(); 
            }
        }
        
        /// <summary>
        /// Decodes the raw message and hands it to the typed overload, which holds all the logic;
        /// that overload can also be called with a message that is already decoded.
        /// </summary>
        public void M2C_CreateBattle(ProtocolBase protocol)
        { 
             M2C_CreateBattle recvparam = new M2C_CreateBattle();
             recvparam.Unpack(protocol.Data);
             M2C_CreateBattle(recvparam); 
        }

        /// <summary>
        /// Starts a battle. It does nothing if a battle window already exists or if the point id
        /// has no _POINTDATA_ entry, so a repeated message cannot open a second battle window.
        /// Otherwise it frees unused assets, starts the screen transition, gives the friend used in
        /// the battle a one-hour cool-down, shows a pre-battle dialog for servant 1 or 2 when the
        /// point defines one, and then builds, fills and activates the battle window.
        /// </summary>
        public void M2C_CreateBattle(M2C_CreateBattle protocol)
        {
            if (m_MainScreenControll.m_BattleWnd != null)
                return;

            _POINTDATA_ pdata = _GAMEDATA_<uint, _POINTDATA_>.GetData(protocol.point);
            if (pdata == null)
                return;

            // The flag is cleared together with the explicit unload and garbage collection that
            // follow, both of which run before LoadNextWnd builds the battle window.
            m_MainScreenControll.m_bNeedUnloadAssets = false;
            Resources.UnloadUnusedAssets();
            System.GC.Collect();

            Switching.CreateSwitching();

            if (GData.PlayerParams.m_Friends.ContainsKey( protocol.FriendID ))
            {
                // ColdTime holds ticks: server time plus one hour, e.g. a server time of 10:00
                // gives the ticks of 11:00. Only friends already in m_Friends are updated; any
                // other FriendID is ignored.
                GData.PlayerParams.m_Friends[protocol.FriendID].ColdTime = GData.ServerTime.AddHours(1).Ticks;
            }

            // m_cServant selects the dialog: 1 uses uBeforeDialog1, 2 uses uBeforeDialog2, any
            // other value shows none, and a dialog id of 0 also shows none.
            if (GData.PlayerParams.m_cServant == 1 && pdata.uBeforeDialog1 > 0)
            {
                DialogWnd.CreateDialogWnd(pdata.uBeforeDialog1, true);
            }

            if (GData.PlayerParams.m_cServant == 2 && pdata.uBeforeDialog2 > 0)
            {
                DialogWnd.CreateDialogWnd(pdata.uBeforeDialog2, true);
            }

            // The battle flag and point are set before LoadNextWnd, and m_BattleWnd is
            // dereferenced right after LoadNextWnd and BattleStart, so those two calls have to
            // leave it assigned.
            m_MainScreenControll.m_IsBattle = true;
            m_MainScreenControll.m_uBattlePoint = protocol.point;
            m_MainScreenControll.LoadNextWnd("BattleWnd");
            m_MainScreenControll.BattleStart();
            m_MainScreenControll.m_BattleWnd.M2C_CreateBattle(pdata, protocol);
            m_MainScreenControll.m_BattleWnd.gameObject.SetActive(true);
            m_MainScreenControll.OnMusic();
        } 
        /// <summary>
        /// Decodes the raw bytes and forwards to the typed overload below.
        /// </summary>
        public void M2C_BattleResult(ProtocolBase protocol)
        { 
             M2C_BattleResult recvparam = new M2C_BattleResult();
             recvparam.Unpack(protocol.Data);

             M2C_BattleResult(recvparam);           
        }

        /// <summary>
        /// Ends a battle with rewards. The resource and map blocks are each optional and skipped
        /// when null. The screen then processes the result and refreshes the player and award
        /// icons, the battle window is destroyed if present, and the result window is opened with
        /// the decoded message.
        /// </summary>
        public void M2C_BattleResult(TELRELIN.Network.Protocols.GameClient.GameServer.M2C_BattleResult recvparam)        
        {
            Switching.CreateSwitching();

            if (recvparam.resources != null)
            {
                GData.PlayerParams.LoadResources(recvparam.resources);
            }
           
            if (recvparam.map != null)
            {
                GData.PlayerParams.LoadMapData(recvparam.map);
            }

            m_MainScreenControll.BattleOver(recvparam);
            m_MainScreenControll.UpdatePlayer();
            m_MainScreenControll.SetNewAwardIcon();

            // The battle flag is cleared only when a battle window existed; after this block
            // m_NowWnd is set to BATTLE_AWARD on every path.
            if (m_MainScreenControll.m_BattleWnd != null)
            {
                UnityEngine.Object.Destroy(m_MainScreenControll.m_BattleWnd.gameObject);

                if (m_MainScreenControll.m_VestigesWndControll != null)
                {
                    m_MainScreenControll.m_NowWnd = MainScreenControll.Wnd.VESTIGES;                    
                }

                m_MainScreenControll.m_IsBattle = false;
            }

            m_MainScreenControll.m_NowWnd = MainScreenControll.Wnd.BATTLE_AWARD;
            CalculationWnd.CreateCalculationWnd(recvparam, m_MainScreenControll);

            m_MainScreenControll.OnMusic ();
        } 

        /// <summary>
        /// Ends a battle without opening the result window: the Grayscale effect is removed from
        /// the talk camera if present, the transition starts, and when a battle window exists it is
        /// destroyed, the battle flag is cleared and unused assets and memory are freed. Music is
        /// restarted in every case.
        /// </summary>
        public void M2C_BattleFinish(ProtocolBase protocol)
        { 
             bool isGray;
             isGray = false;
             // GetComponent returns null when the camera has no Grayscale component, so the
             // removal runs only when the effect is on.
             if (GData.m_CameraTalk.GetComponent<Grayscale>() != null)
             {
                 isGray = true;
                 GameObject.Destroy(GData.m_CameraTalk.GetComponent<Grayscale>());   
             }

             Switching.CreateSwitching();

             if (m_MainScreenControll.m_BattleWnd != null)
             {
                 UnityEngine.Object.Destroy(m_MainScreenControll.m_BattleWnd.gameObject);

                 if (m_MainScreenControll.m_VestigesWndControll != null)
                 {
                     m_MainScreenControll.m_NowWnd = MainScreenControll.Wnd.VESTIGES;                     
                 }

                 m_MainScreenControll.m_IsBattle = false;

                 m_MainScreenControll.m_bNeedUnloadAssets = false;
                 Resources.UnloadUnusedAssets();
                 System.GC.Collect();                 
             }

             m_MainScreenControll.OnMusic ();
        } 
        
        /// <summary>
        /// Overwrites the whole flag word with the server's value instead of merging bits.
        /// </summary>
        public void M2C_ModifyFlag(ProtocolBase protocol)
        { 
             M2C_ModifyFlag recvparam = new M2C_ModifyFlag();
             recvparam.Unpack(protocol.Data);
            
            GData.PlayerParams.m_uFlag = recvparam.flag;
        } 
        
        /// <summary>
        /// Loads the point block and refreshes the player bar; the screen controller is used
        /// without a null check.
        /// </summary>
        public void M2C_UpdatePoint(ProtocolBase protocol)
        { 
             M2C_UpdatePoint recvparam = new M2C_UpdatePoint();
             recvparam.Unpack(protocol.Data);
             GData.PlayerParams.LoadPoints(recvparam);

             m_MainScreenControll.UpdatePlayer();
        } 
        
        /// <summary>
        /// Passes the government list to LoadGovernment; nothing else is touched.
        /// </summary>
        public void M2C_Government(ProtocolBase protocol)
        { 
             M2C_Government recvparam = new M2C_Government();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.LoadGovernment(recvparam.governmentlist);
        } 
        
        /// <summary>
        /// Applies an incremental refresh that arrives already decoded. New friends are dropped
        /// from the pending-check list before being added, so an accepted request does not also
        /// stay pending. Governments and activities are loaded only when the delta carries at least
        /// one entry. The UI is reached through the static MainScreenControll.g_Instance instead of
        /// the field.
        /// </summary>
        public void M2C_ReloadBase(TELRELIN.Network.Protocols.GameClient.GameServer.M2C_ReloadBase protocol)
        { 
            foreach (M2C_DB_FRIEND_DATA data in protocol.new_friends)
            {
                GData.PlayerParams.m_CheckFriendList.Remove( data.pFriendID );
                GData.PlayerParams.AddFriend(data);
            }

            GData.PlayerParams.AddCheckFriendList(protocol.new_check_friends);
            GData.PlayerParams.AddMail(protocol.new_mails);
            if (protocol.new_governments.Length > 0)
            {
                GData.PlayerParams.LoadGovernment(protocol.new_governments);
            }

            if (protocol.new_activities.Length > 0)
            {
                GData.PlayerParams.LoadActivity(protocol.new_activities);
            }

            if (MainScreenControll.g_Instance != null)
            {
                MainScreenControll.g_Instance.SetNewsIcon();

                // Takes the first government whose pUrl contains "MARQUEE" in the enumeration
                // order of m_GovernmentList; Find returns null when nothing matches, which clears
                // the marquee text below.
                M2C_DB_GOVERNMENT_DATA marquee = GData.PlayerParams.m_GovernmentList.Values.ToList().Find(x => x.pUrl.Contains("MARQUEE"));

                if (marquee != null)
                {
                    MainScreenControll.g_Instance.m_Marquee.text = marquee.content;
                }
                else
                {
                    MainScreenControll.g_Instance.m_Marquee.text = string.Empty;
                }

                if (MainScreenControll.g_Instance.m_FriendWndControll != null)
                {
                    MainScreenControll.g_Instance.m_FriendWndControll.SetNewsIcon();
                }
            }             
        } 
        
        /// <summary>
        /// Copies the search result fields into a new friend record that is not stored in m_Friends
        /// and exists only to be handed to the ID search panel; when that panel is closed the reply
        /// is dropped.
        /// </summary>
        public void M2C_FriendIDSearch(ProtocolBase protocol)
        { 
            M2C_FriendIDSearch recvparam = new M2C_FriendIDSearch();
            recvparam.Unpack(protocol.Data);

            if (m_MainScreenControll.m_FriendWndControll != null 
                && m_MainScreenControll.m_FriendWndControll.m_IDSearchControll != null)
            {
                M2C_DB_FRIEND_DATA _data = new M2C_DB_FRIEND_DATA();
                _data.pFriendName    = recvparam.name;
                _data.pFriendID      = recvparam.invite_id;
                _data.Leader         = recvparam.Leader;
                _data.lLoginTime     = recvparam.login_time;
                _data.cLevel         = recvparam.level;
                m_MainScreenControll.m_FriendWndControll.m_IDSearchControll.SearchResponse(_data);                
            }
        } 
        
        /// <summary>
        /// Routes the add-friend result to one panel only: the ID search panel when open, otherwise
        /// the rank sub-panel of the vestiges window. With neither open, the result is dropped.
        /// </summary>
        public void M2C_AddFriendApply(ProtocolBase protocol)
        { 
            M2C_AddFriendApply recvparam = new M2C_AddFriendApply();
            recvparam.Unpack(protocol.Data);

             if (m_MainScreenControll.m_FriendWndControll != null 
                && m_MainScreenControll.m_FriendWndControll.m_IDSearchControll != null)
            {                
                m_MainScreenControll.m_FriendWndControll.m_IDSearchControll.AddFriendResponse(recvparam.IsSucced, recvparam.pMsg);
            }
             else if(m_MainScreenControll.m_VestigesWndControll != null 
                && m_MainScreenControll.m_VestigesWndControll.m_RankControl != null 
                && m_MainScreenControll.m_VestigesWndControll.m_RankControl.m_RankSubControl != null)
             {
                 m_MainScreenControll.m_VestigesWndControll.m_RankControl.m_RankSubControl.AddFriendResponse(recvparam.IsSucced, recvparam.pMsg);
             }
        } 
        
        /// <summary>
        /// Reloads the pending friend requests, then refreshes the news icons on the screen and in
        /// the friend window so their badges follow the new list.
        /// </summary>
        public void M2C_GetCheckFriend(ProtocolBase protocol)
        { 
             M2C_GetCheckFriend recvparam = new M2C_GetCheckFriend();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.LoadCheckFriendList(recvparam.CheckFriends);

             if (m_MainScreenControll != null)
             {
                 m_MainScreenControll.SetNewsIcon();
             }

             if (m_MainScreenControll != null && m_MainScreenControll.m_FriendWndControll != null)
             {
                 m_MainScreenControll.m_FriendWndControll.SetNewsIcon();
             }
        } 
         /// <summary>
         /// Resolves one pending request. The entry is always removed from m_CheckFriendList, and
         /// the friend is added only when both IsAgree and IsAdd are true, so a refusal just clears
         /// it. The check panel, when open, is told after the state change, and the icons are
         /// refreshed last.
         /// </summary>
         public void M2C_CheckAdd(ProtocolBase protocol)
         { 
             M2C_CheckAdd recvparam = new M2C_CheckAdd();
             recvparam.Unpack(protocol.Data);                          

            if (GData.PlayerParams.m_CheckFriendList.ContainsKey(recvparam.Friend.pFriendID))
             {
                 GData.PlayerParams.m_CheckFriendList.Remove(recvparam.Friend.pFriendID);
             }

             if (recvparam.IsAgree && recvparam.IsAdd)
             {
                  GData.PlayerParams.AddFriend(recvparam.Friend);
             }

             if (m_MainScreenControll.m_FriendWndControll != null 
                && m_MainScreenControll.m_FriendWndControll.m_FriendCheckControl != null)
             {                 
                m_MainScreenControll.m_FriendWndControll.m_FriendCheckControl.CheckAddResponse(recvparam);
             }
             
             if (m_MainScreenControll != null)
             {
                 m_MainScreenControll.SetNewsIcon();
             }

             if (m_MainScreenControll != null && m_MainScreenControll.m_FriendWndControll != null)
             {
                 m_MainScreenControll.m_FriendWndControll.SetNewsIcon();
             }
         } 
         /// <summary>
         /// Reloads the whole friend list through LoadFriend; no window is refreshed here.
         /// </summary>
         public void M2C_GetFriend(ProtocolBase protocol)
         { 
             M2C_GetFriend recvparam = new M2C_GetFriend();
            recvparam.Unpack(protocol.Data);

            GData.PlayerParams.LoadFriend(recvparam.FriendList);
         }
        /// <summary>
        /// Removes the friend when the id is known. The friend list panel, when open, is notified
        /// even if the id was not present.
        /// </summary>
        public void M2C_DelFriend(ProtocolBase protocol)
        { 
             M2C_DelFriend recvparam = new M2C_DelFriend();
             recvparam.Unpack(protocol.Data);

             if (GData.PlayerParams.m_Friends.ContainsKey(recvparam.pFriendID))
             {
                 GData.PlayerParams.m_Friends.Remove(recvparam.pFriendID);
             }

             if (m_MainScreenControll.m_FriendWndControll != null 
                && m_MainScreenControll.m_FriendWndControll.m_FriendListControll != null)
             {
                 m_MainScreenControll.m_FriendWndControll.m_FriendListControll.FriendDelectResponse();
             }
        }

        /// <summary>
        /// Replaces drawn heroes and items one entry at a time with Remove then Add, so a later
        /// entry with the same id replaces an earlier one. The draw page gets the message plus a
        /// flag that is true when at least one item was drawn, e.g. DrawItems of length 0 gives
        /// false and length 2 gives true.
        /// </summary>
        public void M2C_DrawCard(ProtocolBase protocol)
        { 
             M2C_DrawCard recvparam = new M2C_DrawCard();
             recvparam.Unpack(protocol.Data);

            foreach (DB_HERO_DATA data in recvparam.heros)
            {
                GData.PlayerParams.m_Heros.Remove(data.uniqID);
                GData.PlayerParams.m_Heros.Add(data.uniqID, data);
            }

            foreach (DB_ITEM_DATA data in recvparam.DrawItems)
            {
                GData.PlayerParams.m_Items.Remove(data.UniqID);
                GData.PlayerParams.m_Items.Add(data.UniqID, data);
            }

            if (m_MainScreenControll.m_DrawWndControl != null && m_MainScreenControll.m_DrawWndControl.m_DrawPageControl != null)
            {                
                m_MainScreenControll.m_DrawWndControl.m_DrawPageControl.DrawCardResponse(recvparam, recvparam.DrawItems.Length > 0);
            }

            m_MainScreenControll.OnMusic ();
        }

        /// <summary>
        /// Loads both resources and points before refreshing the bar, then lets the screen run its
        /// own energy-resume response.
        /// </summary>
        public void M2C_EnergyResume(ProtocolBase protocol)
        {
            M2C_EnergyResume recvparam = new M2C_EnergyResume();
            recvparam.Unpack(protocol.Data);

            GData.PlayerParams.LoadResources(recvparam.resources);
            GData.PlayerParams.LoadPoints(recvparam.points);
            m_MainScreenControll.UpdatePlayer();
            m_MainScreenControll.EnergyResumeResponse();

        }
         /// <summary>
         /// Loads the point block and refreshes the bar, then passes the message to the battle
         /// window only while it is still open.
         /// </summary>
         public void M2C_BattleReborn(ProtocolBase protocol)
         { 
             M2C_BattleReborn recvparam = new M2C_BattleReborn();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.LoadPoints(recvparam.points);
             m_MainScreenControll.UpdatePlayer();

            if (m_MainScreenControll.m_BattleWnd != null)
            {
                m_MainScreenControll.m_BattleWnd.M2C_BattleReborn(recvparam);
            }
        } 
        
        /// <summary>
        /// Passes the expansion result straight to the screen; no PlayerParams field is written
        /// here.
        /// </summary>
        public void M2C_FenceExpand(ProtocolBase protocol)
        { 
            M2C_FenceExpand recvparam = new M2C_FenceExpand();
            recvparam.Unpack(protocol.Data);

            m_MainScreenControll.FenceExpandResponse(recvparam);
        } 
        
        /// <summary>
        /// Same pattern as M2C_FenceExpand: the screen handles the item expansion result on its
        /// own.
        /// </summary>
        public void M2C_ItemExpand(ProtocolBase protocol)
        { 
            M2C_ItemExpand recvparam = new M2C_ItemExpand();
            recvparam.Unpack(protocol.Data);

            m_MainScreenControll.ItemExpandResponse(recvparam);
        }
        /// <summary>
        /// Same pattern as M2C_FenceExpand: the screen handles the friend expansion result on its
        /// own.
        /// </summary>
        public void M2C_FriendExpand(ProtocolBase protocol)
        {
            M2C_FriendExpand recvparam = new M2C_FriendExpand();
            recvparam.Unpack(protocol.Data);

            m_MainScreenControll.FriendExpandResponse(recvparam);
        } 
        
        /// <summary>
        /// Stores the mate result, then picks one target. If the guild window is open, only its
        /// vestiges point panel is told, when that exists. Otherwise the vestiges window gets it;
        /// otherwise, inside the hero window, the item message test panel is used when the item
        /// list exists, or else the rank-up panel's test panel.
        /// </summary>
        public void M2C_RequestMate(ProtocolBase protocol)
        { 
            M2C_RequestMate recvparam = new M2C_RequestMate();
            recvparam.Unpack(protocol.Data);

            GData.PlayerParams.RequestMate(recvparam);

            if (UIBase<GuildControll>.Self != null)
            {
                if (UIBase<VestigesPointControll>.Self != null)
                {
                    UIBase<VestigesPointControll>.Self.RequesetMateResponse(recvparam);
                }
            }
            else if (m_MainScreenControll.m_VestigesWndControll != null)
            {
                m_MainScreenControll.m_VestigesWndControll.RequestMateResponse( recvparam );
            }
            else if (m_MainScreenControll.m_HeroWndControl != null)
            {
                // Tested through the type's implicit bool conversion rather than a null
                // comparison; for a UnityEngine.Object this is false both when null and when
                // destroyed.
                if (m_MainScreenControll.m_HeroWndControl.m_ItemListControl)
                {
                    if(m_MainScreenControll.m_HeroWndControl.m_ItemListControl.m_ItemMsgControl.m_VestigesItemTest != null )
                    {
                        m_MainScreenControll.m_HeroWndControl.m_ItemListControl.m_ItemMsgControl.m_VestigesItemTest.RequesetMateResponse(recvparam);
                    }
                }
                else if (m_MainScreenControll.m_HeroWndControl.m_HeroRankUpControl != null)
                {
                    m_MainScreenControll.m_HeroWndControl.m_HeroRankUpControl.m_VestigesItemTest.RequesetMateResponse(recvparam);
                }                    
            }
        } 
        
        /// <summary>
        /// Replaces the member adventurer map: it is cleared first and then filled keyed by
        /// lUniqueID, so adventurers absent from the reply disappear.
        /// </summary>
        public void M2C_RequestMember(ProtocolBase protocol)
        { 
             M2C_RequestMember recvparam = new M2C_RequestMember();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_MemberAdventurerList.Clear();

             foreach (TELRELIN.Network.Protocols.GameClient.GameServer.M2C_DB_ADVENTURER_DATA _data in recvparam.adventurers)
             {
                 GData.PlayerParams.m_MemberAdventurerList.Add(_data.lUniqueID, _data);
             }
        } 

        public void M2C_BattleGetAdventurer(ProtocolBase protocol)
        {

        }      
        
        /// <summary>
        /// Money is set to the server's total, not changed by a delta. The player bar is refreshed
        /// before the sold heroes are removed, the sell panel is told after removal, and the sound
        /// loaded from Data/snd906 plays last.
        /// </summary>
        public void M2C_SellHeros(ProtocolBase protocol)
        { 
             M2C_SellHeros recvparam = new M2C_SellHeros();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_lMoney = recvparam.Money;

             m_MainScreenControll.UpdatePlayer();

             foreach (long hero in recvparam.heros)
             {
                 GData.PlayerParams.m_Heros.Remove(hero);   
             }

             if (m_MainScreenControll.m_HeroWndControl != null && m_MainScreenControll.m_HeroWndControl.m_HeroSellControl != null)
             {
                 m_MainScreenControll.m_HeroWndControl.m_HeroSellControl.SellHeroResponse();
             }

             NGUITools.PlaySound(GData.dataLoadManager.LoadAsAudioClip("Data/snd906"));
        } 
        
        /// <summary>
        /// Updates the feeling stored in a hero book entry and, when the hero detail view is open,
        /// shows the new value and plays the talk dialog carried in the message. Heroes with no
        /// book entry change nothing and open no dialog.
        /// </summary>
        public void M2C_TalkToHero(ProtocolBase protocol)
        { 
             M2C_TalkToHero recvparam = new M2C_TalkToHero();
             recvparam.Unpack(protocol.Data);

             DB_HEROBOOK_DATA bookdata = new DB_HEROBOOK_DATA();
             if (GData.PlayerParams.m_HeroBookList.TryGetValue(recvparam.hero, out bookdata))
             {
                 bookdata.feeling = (short)recvparam.newfeeling;

                 if (m_MainScreenControll.m_HeroWndControl != null && m_MainScreenControll.m_HeroWndControl.m_HeroListControl.m_HeroDetail != null)
                {
                    m_MainScreenControll.m_HeroWndControl.m_HeroListControl.m_HeroDetail.m_DetailFeeling.text = recvparam.newfeeling.ToString();
                    m_MainScreenControll.m_HeroWndControl.m_HeroListControl.m_HeroDetail.m_Dialog = recvparam.Dialog;
                    m_MainScreenControll.m_HeroWndControl.m_HeroListControl.m_HeroDetail.OnDialog((int)HeroDetail.DialogType.TALK);
                }
             }
        } 
        
       /// <summary>
       /// Applies a gift. The changed items are written back, the detail item list is reloaded and
       /// raised if open, then the hero's feeling is updated and a SUCCESS or GIFT dialog is
       /// chosen. The dialog goes to the hero detail view when it is open, otherwise to the item
       /// list's gift panel.
       /// </summary>
       public void M2C_GiftToHero(ProtocolBase protocol)
        { 
             M2C_GiftToHero recvparam = new M2C_GiftToHero();
             recvparam.Unpack(protocol.Data);

            foreach (DB_ITEM_DATA item in recvparam.UpdateItems)
            {
                GData.PlayerParams.m_Items.Remove(item.UniqID);
                GData.PlayerParams.m_Items.Add(item.UniqID, item);
            }

            if (m_MainScreenControll.m_HeroWndControl != null 
                && m_MainScreenControll.m_HeroWndControl.m_HeroListControl != null 
                && m_MainScreenControll.m_HeroWndControl.m_HeroListControl.m_HeroDetail != null
                && m_MainScreenControll.m_HeroWndControl.m_HeroListControl.m_HeroDetail.m_ItemListControl != null)
            {
                m_MainScreenControll.m_HeroWndControl.m_HeroListControl.m_HeroDetail.m_ItemListControl.Load();
                m_MainScreenControll.m_HeroWndControl.m_HeroListControl.m_HeroDetail.m_ItemListControl.LayerToForeground();
            }

            DB_HEROBOOK_DATA bookdata = new DB_HEROBOOK_DATA();
            if (GData.PlayerParams.m_HeroBookList.TryGetValue(recvparam.hero, out bookdata))
            {
                bool addsuccess = false;

                // The difference is taken before feeling is overwritten. As an unsigned value it
                // is above 1 for a gain of 2 or more, e.g. 10 to 13 gives 3 and SUCCESS, while 10
                // to 11 gives 1 and GIFT; a drop such as 10 to 9 gives -1, which as uint is
                // 4294967295 and also counts as SUCCESS.
                if ((uint)((int)recvparam.newfeeling - bookdata.feeling) > 1)
                {
                    addsuccess = true;
                }

                bookdata.feeling = (short)recvparam.newfeeling;

                if (m_MainScreenControll.m_HeroWndControl != null 
                    && m_MainScreenControll.m_HeroWndControl.m_HeroListControl != null 
                    && m_MainScreenControll.m_HeroWndControl.m_HeroListControl.m_HeroDetail != null)
                {
                    m_MainScreenControll.m_HeroWndControl.m_HeroListControl.m_HeroDetail.m_DetailFeeling.text = recvparam.newfeeling.ToString();

                    if (addsuccess)
                    {
                        m_MainScreenControll.m_HeroWndControl.m_HeroListControl.m_HeroDetail.OnDialog((int)HeroDetail.DialogType.SUCCESS);
                    }
                    else
                    {
                        m_MainScreenControll.m_HeroWndControl.m_HeroListControl.m_HeroDetail.OnDialog((int)HeroDetail.DialogType.GIFT);
                    }                    
                }

                else if (m_MainScreenControll.m_HeroWndControl != null 
                    && m_MainScreenControll.m_HeroWndControl.m_ItemListControl != null 
                    && m_MainScreenControll.m_HeroWndControl.m_ItemListControl.m_HeroGiftControl != null)
                {
                    if (addsuccess)
                    {
                        m_MainScreenControll.m_HeroWndControl.m_ItemListControl.m_HeroGiftControl.OnDialog((int)HeroGiftControl.DialogType.SUCCESS);
                    }
                    else
                    {
                        m_MainScreenControll.m_HeroWndControl.m_ItemListControl.m_HeroGiftControl.OnDialog((int)HeroGiftControl.DialogType.GIFT);
                    }
                }
            }
        } 
        
        /// <summary>
        /// Writes back every item the server reports as changed rather than deleting the sold one,
        /// then reloads the item list if it is open.
        /// </summary>
        public void M2C_SellItem(ProtocolBase protocol)
        { 
             M2C_SellItem recvparam = new M2C_SellItem();
             recvparam.Unpack(protocol.Data);

             foreach (DB_ITEM_DATA item in recvparam.UpdateItems)
            {
                GData.PlayerParams.m_Items.Remove(item.UniqID);
                GData.PlayerParams.m_Items.Add(item.UniqID, item);
            }

             if (m_MainScreenControll.m_HeroWndControl != null && m_MainScreenControll.m_HeroWndControl.m_ItemListControl != null)
             {
                 m_MainScreenControll.m_HeroWndControl.m_ItemListControl.Load();
             }
        } 
        
        /// <summary>
        /// Decodes then forwards to the typed overload, which callers may also use with an already
        /// decoded message.
        /// </summary>
        public void M2C_CombineHero(ProtocolBase protocol)
        { 
             M2C_CombineHero recvparam = new M2C_CombineHero();
             recvparam.Unpack(protocol.Data);

             M2C_CombineHero(recvparam);  
        }

        /// <summary>
        /// Applies a merge. The eating hero's record is replaced only if it is already held and is
        /// never inserted; consumed heroes are removed and money becomes the server total. The
        /// leader icon is refreshed when the eater is the current leader. All three combine panels
        /// that may exist are notified independently, not only the first one found.
        /// </summary>
        public void M2C_CombineHero(TELRELIN.Network.Protocols.GameClient.GameServer.M2C_CombineHero recvparam)
        {
           
            if (GData.PlayerParams.m_Heros.ContainsKey(recvparam.Eater.uniqID))
            {
                GData.PlayerParams.m_Heros[recvparam.Eater.uniqID] = recvparam.Eater;
            }

            if (recvparam.Eater.uniqID == GData.PlayerParams.m_lLeader)
            {
                m_MainScreenControll.SetLeaderIcon();
            }

            foreach (long hero in recvparam.Foods)
            {
                if (GData.PlayerParams.m_Heros.ContainsKey(hero))
                {
                    GData.PlayerParams.m_Heros.Remove(hero);
                }
            }
            GData.PlayerParams.m_lMoney = recvparam.Money;

            if (m_MainScreenControll.m_HeroWndControl != null && m_MainScreenControll.m_HeroWndControl.m_HeroCombineControl != null)
            {
                m_MainScreenControll.m_HeroWndControl.m_HeroCombineControl.CombineHeroResponse(recvparam.Eater);
            }

            if (m_MainScreenControll.m_HeroWndControl != null 
                && m_MainScreenControll.m_HeroWndControl.m_HeroOrganizeControl != null
                && m_MainScreenControll.m_HeroWndControl.m_HeroOrganizeControl.m_HeroCombineControl != null)
            {
                m_MainScreenControll.m_HeroWndControl.m_HeroOrganizeControl.m_HeroCombineControl.CombineHeroResponse(recvparam.Eater);
            }

            if (m_MainScreenControll.m_VestigesWndControll != null
                && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll != null
                && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPDefControl != null
                && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPDefControl.m_HeroCombineControl != null)
            {
                m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPDefControl.m_HeroCombineControl.CombineHeroResponse(recvparam.Eater);
            }
        }
        
        public void M2C_PeculiarityChange(ProtocolBase protocol)
        {
        } 
        
       /// <summary>
       /// Unlike M2C_CombineHero, the upgraded hero is inserted even when it was not held. Material
       /// items are written back rather than removed, material heroes are removed, money becomes
       /// the server total, and then the bar, leader icon and rank-up panel are refreshed.
       /// </summary>
       public void M2C_RankUpHero(ProtocolBase protocol)
        { 
             M2C_RankUpHero recvparam = new M2C_RankUpHero();
             recvparam.Unpack(protocol.Data);

            if (GData.PlayerParams.m_Heros.ContainsKey(recvparam.Eater.uniqID))
            {
                GData.PlayerParams.m_Heros.Remove(recvparam.Eater.uniqID);
            }
            GData.PlayerParams.m_Heros.Add(recvparam.Eater.uniqID, recvparam.Eater);

            foreach (DB_ITEM_DATA item in recvparam.MaterialItems)
            {
                GData.PlayerParams.m_Items.Remove(item.UniqID);
                GData.PlayerParams.m_Items.Add(item.UniqID, item);
            }

            foreach (long hero in recvparam.MaterialHeros)
            {
                if (GData.PlayerParams.m_Heros.ContainsKey(hero))
                {
                    GData.PlayerParams.m_Heros.Remove(hero);
                }
            }

            GData.PlayerParams.m_lMoney = recvparam.Money;
            m_MainScreenControll.UpdatePlayer();

            if (recvparam.Eater.uniqID == GData.PlayerParams.m_lLeader)
            {
                m_MainScreenControll.SetLeaderIcon();
            }

            if (m_MainScreenControll.m_HeroWndControl != null && m_MainScreenControll.m_HeroWndControl.m_HeroRankUpControl != null)
            {
                m_MainScreenControll.m_HeroWndControl.m_HeroRankUpControl.RankUpResponse(recvparam.Eater);                
            }
        } 
        
        public void M2C_SkillCombine(ProtocolBase protocol)
        {
        } 
        
        public void M2C_SkillDelet(ProtocolBase protocol)
        {
        } 
        
       /// <summary>
       /// Passes the whole message to LoadStory.
       /// </summary>
       public void M2C_GetStory(ProtocolBase protocol)
        { 
             M2C_GetStory recvparam = new M2C_GetStory();
             recvparam.Unpack(protocol.Data);
             GData.PlayerParams.LoadStory(recvparam);
        } 
        
        /// <summary>
        /// Grants a story's rewards. An unknown story id returns before any change. The id is
        /// appended to the list for the story's cType only when such a list already exists, but
        /// crystal, reputation and free points from the story data are granted either way.
        /// </summary>
        public void M2C_SaveStory(ProtocolBase protocol)
        { 
            M2C_SaveStory recvparam = new M2C_SaveStory();
            recvparam.Unpack(protocol.Data);

            _STORYDATA_ story = _GAMEDATA_<uint, _STORYDATA_>.GetData(recvparam.uStoryID);
            if (story == null)
            {
                return;
            }

            if (GData.PlayerParams.m_StoryList.ContainsKey(story.cType))
            {
                GData.PlayerParams.m_StoryList[story.cType].Add(recvparam.uStoryID);
            }

            // The amount comes from the client's own story table entry, uCrystal, not from the
            // server message.
            GData.PlayerParams.m_lMoney += story.uCrystal;
            GData.PlayerParams.AddReputation(story.uReputation);
            GData.PlayerParams.AddFreePoints(story.uPoint);
        } 
        
        /// <summary>
        /// Replaces the current team and, if the organize panel is open, tells it a manual
        /// selection finished.
        /// </summary>
        public void M2C_Team(ProtocolBase protocol)
        { 
             M2C_Team recvparam = new M2C_Team();
             recvparam.Unpack(protocol.Data);

            GData.PlayerParams.m_Team = recvparam.team;

            if (m_MainScreenControll.m_HeroWndControl != null && m_MainScreenControll.m_HeroWndControl.m_HeroOrganizeControl != null)
            {
                m_MainScreenControll.m_HeroWndControl.m_HeroOrganizeControl.SelectHeroRespons();
            }
        } 
        
        /// <summary>
        /// Same state change as M2C_Team; only the panel callback differs, reporting an automatic
        /// selection.
        /// </summary>
        public void M2C_Teams(ProtocolBase protocol)
        { 
             M2C_Teams recvparam = new M2C_Teams();
             recvparam.Unpack(protocol.Data);

            GData.PlayerParams.m_Team = recvparam.team;

            if (m_MainScreenControll.m_HeroWndControl != null && m_MainScreenControll.m_HeroWndControl.m_HeroOrganizeControl != null)
            {
                m_MainScreenControll.m_HeroWndControl.m_HeroOrganizeControl.SelectAutoHeroRespons();
            }
        } 
        
        /// <summary>
        /// Stores the friend count and refreshes the news icons through the static
        /// MainScreenControll.g_Instance rather than the field.
        /// </summary>
        public void M2C_UPdateFriendNumber(ProtocolBase protocol)
        { 
            M2C_UPdateFriendNumber recvparam = new M2C_UPdateFriendNumber();
            recvparam.Unpack(protocol.Data);

            GData.PlayerParams.m_lFriendNumber = recvparam.lFriendNumber;
            if (MainScreenControll.g_Instance != null)
            {
                MainScreenControll.g_Instance.SetNewsIcon();
            }

            if (MainScreenControll.g_Instance != null && MainScreenControll.g_Instance.m_FriendWndControll != null)
            {
                MainScreenControll.g_Instance.m_FriendWndControll.SetNewsIcon();
            }
        } 
        
         /// <summary>
         /// Loads the award list, the activity award list, the invite count and the point log in
         /// one step, then refreshes the new-award icon.
         /// </summary>
         public void M2C_GetAward(ProtocolBase protocol)
         { 
             M2C_GetAward recvparam = new M2C_GetAward();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.GetAward(recvparam.Award);
             GData.PlayerParams.GetActivityAward(recvparam.ActivityAward);
             GData.PlayerParams.m_InviteNumber = recvparam.uInviteNumber;
             GData.PlayerParams.GetDesAndCom(recvparam.DecPointLog);
             m_MainScreenControll.SetNewAwardIcon();
         } 
         
        /// <summary>
        /// Claims one award. The money, reputation, free point, experience and energy deltas are
        /// added, and items and heroes are added only when their ids are not yet held. A cType of
        /// WAIT treats uAwardID as a normal award: it is removed from m_GetAwards and its finish
        /// time is stamped with the current server time, creating the record if needed. Any other
        /// cType removes uAwardID from m_ActivityAwardList.
        /// </summary>
        public void M2C_SaveAward(ProtocolBase protocol)
         { 
            M2C_SaveAward recvparam = new M2C_SaveAward();
            recvparam.Unpack(protocol.Data);

            GData.PlayerParams.m_lMoney += recvparam.Money;
            GData.PlayerParams.AddReputation(recvparam.Reputation);
            GData.PlayerParams.AddFreePoints(recvparam.FreePoint);
            GData.PlayerParams.AddExp(recvparam.Exp);            
            GData.PlayerParams.AddEnergy(recvparam.AP);

            foreach (DB_ITEM_DATA item in recvparam.Item)
            {
                // Adding only unknown ids means an item already held keeps its local copy and is
                // not overwritten by the reward entry.
                if (!GData.PlayerParams.m_Items.ContainsKey(item.UniqID))
                {
                    GData.PlayerParams.m_Items.Add(item.UniqID, item);
                }
            }

            foreach (DB_HERO_DATA hero in recvparam.Hero)
            {
                if (!GData.PlayerParams.m_Heros.ContainsKey(hero.uniqID))
                {
                    GData.PlayerParams.m_Heros.Add(hero.uniqID, hero);
                }
            }

            if (recvparam.cType == (byte)DB_ACTIVITYAWARD_DATA.STATUS.WAIT)
            {
                int idx;
                // Each entry is cast to _GAMEDATA_<_AWARDDATA_> to read its id; FindIndex returns
                // -1 when nothing matches, and only the first match is removed.
                idx = GData.PlayerParams.m_GetAwards.FindIndex(x => ((_GAMEDATA_<_AWARDDATA_>)x).id == recvparam.uAwardID);
                if (idx >= 0)
                {
                    GData.PlayerParams.m_GetAwards.RemoveAt(idx);
                }

                if (GData.PlayerParams.m_Awards.ContainsKey(recvparam.uAwardID))
                {
                    // An existing record only gets its finish time updated; a new record is
                    // created with just the id and the same timestamp.
                    GData.PlayerParams.m_Awards[recvparam.uAwardID].lFinishTime = GData.ServerTime.Ticks;
                }
                else
                {
                    M2C_DB_AWARD_DATA _data = new M2C_DB_AWARD_DATA();
                    _data.uAwardID = recvparam.uAwardID;
                    _data.lFinishTime = GData.ServerTime.Ticks;
                    GData.PlayerParams.m_Awards.Add(recvparam.uAwardID, _data);
                }
            }
            else
            {
                int idx;
                // Activity awards are matched on UniqID, and again only the first match is
                // removed.
                idx = GData.PlayerParams.m_ActivityAwardList.FindIndex(x => x.UniqID == recvparam.uAwardID);
                if (idx >= 0)
                {
                    GData.PlayerParams.m_ActivityAwardList.RemoveAt(idx);
                }
            }

             m_MainScreenControll.UpdatePlayer();
             m_MainScreenControll.SetNewAwardIcon();

            // The vestiges point panel takes precedence over the IAB activity panel; when neither
            // is reachable, the three Debug.Log lines report which link of the first chain was
            // absent.
            if (m_MainScreenControll.m_VestigesWndControll != null 
                && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll != null
                && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll != null)
            {
                m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll.SaveAwardRespose(recvparam);
            }
            else if (m_MainScreenControll.m_VestigesWndControll != null && m_MainScreenControll.m_VestigesWndControll.m_IabActivityControll != null)
            {
                m_MainScreenControll.m_VestigesWndControll.m_IabActivityControll.SaveAwardRespose(recvparam);
            }
            else
            {
                Debug.Log("(m_MainScreenControll.m_VestigesWndControll != null) = " + (m_MainScreenControll.m_VestigesWndControll != null));
                Debug.Log("(m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll != nul) = " + (m_MainScreenControll.m_VestigesWndControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll != null));
                Debug.Log("(m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll != null) = " + (m_MainScreenControll.m_VestigesWndControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll != null));
            }
         } 
         
        /// <summary>
        /// Passes the activity block to LoadActivity.
        /// </summary>
        public void M2C_GetActivity(ProtocolBase protocol)
         { 
             M2C_GetActivity recvparam = new M2C_GetActivity();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.LoadActivity(recvparam.activityData);
         }
         
        /// <summary>
        /// Passes the point records to LoadPointRecords.
        /// </summary>
        public void M2C_PointRecord(ProtocolBase protocol)
         { 
             M2C_PointRecord recvparam = new M2C_PointRecord();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.LoadPointRecords(recvparam.point_records);
         }
         
        /// <summary>
        /// Sets the lock flag on a held hero and passes the updated record to the hero list;
        /// unknown ids change nothing and notify no panel.
        /// </summary>
        public void M2C_LockHero(ProtocolBase protocol)
         { 
             M2C_LockHero recvparam = new M2C_LockHero();
             recvparam.Unpack(protocol.Data);

             if (GData.PlayerParams.m_Heros.ContainsKey(recvparam.UniqueID))
             {
                 GData.PlayerParams.m_Heros[recvparam.UniqueID].SetLock(recvparam.IsLock);

                 if (m_MainScreenControll.m_HeroWndControl != null 
                    && m_MainScreenControll.m_HeroWndControl.m_HeroListControl != null)
                 {
                     m_MainScreenControll.m_HeroWndControl.m_HeroListControl.HeroLockResponse(GData.PlayerParams.m_Heros[recvparam.UniqueID]);
                 }
             }
         } 
 
         /// <summary>
         /// Finishes a purchase. pToken goes to TELRELIN.Native.AskToConfirm first, every deposited
         /// product is recorded and the VIP end is set from lVipTime. The message then goes to any
         /// BuyPointControll found under the main screen, and that panel is closed with Leave when
         /// it has no m_ShowWndControll.
         /// </summary>
         public void M2C_InAppBilling(ProtocolBase protocol)
         { 
             M2C_InAppBilling recvparam = new M2C_InAppBilling();
             recvparam.Unpack(protocol.Data);


             TELRELIN.Native.AskToConfirm(recvparam.pToken);

            foreach (string product in recvparam.pDeposited)
            {
                GData.PlayerParams.m_DepositedIAB.Add(product);
            }

            // new DateTime(long) reads the value as ticks counted from DateTime.MinValue, so
            // lVipTime has to be a tick count, not a Unix timestamp.
            GData.PlayerParams.m_VipTime = new System.DateTime( recvparam.lVipTime );
            // GetComponentInChildren searches the whole screen hierarchy, so the panel is found
            // wherever it sits under the screen, or null when there is none.
            BuyPointControll _temp = m_MainScreenControll.GetComponentInChildren<BuyPointControll>();
            if (_temp != null)
            {
                _temp.M2C_InAppBilling(recvparam);
            }

            if(_temp != null && _temp.m_ShowWndControll == null)
            {
                _temp.Leave();
            }
         }
 
        public void M2C_UpdateMessage(ProtocolBase protocol)
         { 
             M2C_UpdateMessage recvparam = new M2C_UpdateMessage();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_pMessage = recvparam.pMessage;
         }
 
         /// <summary>
         /// Stores pResult as the global account. For cLockType 3 it is also written to PlayerPrefs
         /// under Account, so it persists across launches. String entry 754 is then shown with no
         /// callbacks.
         /// </summary>
         public void M2C_AccountLock(ProtocolBase protocol)
         { 
             M2C_AccountLock recvparam = new M2C_AccountLock();
             recvparam.Unpack(protocol.Data);
             if (recvparam.cLockType == 3)
             {
                 PlayerPrefs.SetString("Account", recvparam.pResult);
             }
             GData.g_pAccount = recvparam.pResult;

             CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(754).pString, null, null);
         }
 
         /// <summary>
         /// Applies the rewards carried by the message: the resource deltas first, then the single
         /// hero. A hero uniqID of 0 counts as no hero, and a hero already held is not replaced.
         /// </summary>
         public void M2C_GetVItemForCardNo(ProtocolBase protocol)
         { 
             M2C_GetVItemForCardNo recvparam = new M2C_GetVItemForCardNo();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_lMoney += recvparam.Money;
             GData.PlayerParams.AddReputation(recvparam.Reputation);
             GData.PlayerParams.AddFreePoints(recvparam.Point);
             GData.PlayerParams.AddExp(recvparam.EXP);
             GData.PlayerParams.AddEnergy(recvparam.AP);
             
             if (recvparam.Hero.uniqID != 0 && !GData.PlayerParams.m_Heros.ContainsKey(recvparam.Hero.uniqID))
             {
                 GData.PlayerParams.m_Heros.Add(recvparam.Hero.uniqID, recvparam.Hero);
             }
             m_MainScreenControll.UpdatePlayer();

             // The set window's VItem panel is told only when both windows are open.
             if (m_MainScreenControll.m_SetWndControll != null && m_MainScreenControll.m_SetWndControll.m_VItemControll != null)
             {
                 m_MainScreenControll.m_SetWndControll.m_VItemControll.GetVItemResponse(recvparam);
             }
         }

        /// <summary>
        /// Runs only while the Notify preference is ON; a key never written counts as ON because of
        /// the default argument.
        /// </summary>
        public void M2C_GetNotifyData(ProtocolBase protocol)
         { 
             M2C_GetNotifyData recvparam = new M2C_GetNotifyData();
             recvparam.Unpack(protocol.Data);

             if (PlayerPrefs.GetString("Notify", "ON") == "ON")
             {
                 int nDayBefore = 0;
                 int nHoursBefore = 0;
                 string message = string.Empty;
                 string dayMessage = string.Empty;
                 string nextDayMessage = string.Empty;
                 string laterMessage = string.Empty;

                 // The two leading entries of uTimeDiffMinute are read only when there are at
                 // least two, e.g. a one-entry array leaves both counts at 0 and skips the four
                 // string lookups.
                 if (recvparam.uTimeDiffMinute.Length >= 2)
                 {
                     nDayBefore = (int)recvparam.uTimeDiffMinute[0];
                     nHoursBefore = (int)recvparam.uTimeDiffMinute[1];
                     message = _GAMEDATA_<uint, _STRINGDATA_>.GetData(213).pString;
                     dayMessage = _GAMEDATA_<uint, _STRINGDATA_>.GetData(215).pString;
                     nextDayMessage = _GAMEDATA_<uint, _STRINGDATA_>.GetData(214).pString;
                     laterMessage = _GAMEDATA_<uint, _STRINGDATA_>.GetData(216).pString;
                 }
             }
         }
        /// <summary>
        /// Replaces each book entry keyed by its hero, with Remove before Add so a new hero is
        /// inserted and a known one overwritten.
        /// </summary>
        public void M2C_UpdateAdventurerBook(ProtocolBase protocol)
         { 
             M2C_UpdateAdventurerBook recvparam = new M2C_UpdateAdventurerBook();
             recvparam.Unpack(protocol.Data);

            foreach (DB_HEROBOOK_DATA book in recvparam.dbBookData)
            {
                GData.PlayerParams.m_HeroBookList.Remove(book.hero);
                GData.PlayerParams.m_HeroBookList.Add(book.hero, book);
            }
         }
         
        /// <summary>
        /// Replaces the hero's book entry, adds the bonus free points and flags the screen to
        /// reload. It then shows a message joining string entry 519, a blank line, and entry 522
        /// formatted with the point count.
        /// </summary>
        public void M2C_GettAdventurerBookBonus(ProtocolBase protocol)
         { 
             M2C_GettAdventurerBookBonus recvparam = new M2C_GettAdventurerBookBonus();
             recvparam.Unpack(protocol.Data);

            GData.PlayerParams.m_HeroBookList.Remove(recvparam.dbBookData.hero);
            GData.PlayerParams.m_HeroBookList.Add(recvparam.dbBookData.hero, recvparam.dbBookData);

            GData.PlayerParams.AddFreePoints(recvparam.bonusData.Point);

            m_MainScreenControll.m_NeedLoadSelfData = true;

            string pmsg;
            // For example, with entry 522 reading "{0} points" and a bonus of 30, the second part
            // becomes "30 points".
            pmsg = _GAMEDATA_<uint, _STRINGDATA_>.GetData(519).pString + "\n\n" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(522).pString, recvparam.bonusData.Point);
            CommonAskWnd.CreateCommonAskWnd(string.Empty,
                                                            pmsg,
                                                            IsCancel,
                                                            IsCancel);
         }
         public void M2C_SelfMember(ProtocolBase protocol)
         { 
         }
        /// <summary>
        /// Passes the membership result and guild list to the friend window, only while the screen
        /// and that window exist.
        /// </summary>
        public void M2C_IsGuildMember(ProtocolBase protocol)
         { 
             M2C_IsGuildMember recvparam = new M2C_IsGuildMember();
             recvparam.Unpack(protocol.Data);

             if (m_MainScreenControll != null && m_MainScreenControll.m_FriendWndControll != null)
             {
                 m_MainScreenControll.m_FriendWndControll.IsGuildMember(recvparam.Member, recvparam.guildList);
             }
         }
        /// <summary>
        /// Fetches GuildEditControll from the edit window with GetComponent on each reply and
        /// forwards the result code.
        /// </summary>
        public void M2C_EditGuild(ProtocolBase protocol)
         { 
             M2C_EditGuild recvparam = new M2C_EditGuild();
             recvparam.Unpack(protocol.Data);
             if (m_MainScreenControll.m_FriendWndControll != null && m_MainScreenControll.m_FriendWndControll.m_GuildControll != null)
             {
                 m_MainScreenControll.m_FriendWndControll.m_GuildControll
                     .m_GuildEditWnd.GetComponent<GuildEditControll>()
                     .EditGuildResponse(recvparam.cResult);
             }
         }
        /// <summary>
        /// Passes the search outcome and guild to the guild list panel, only when the friend window
        /// and that panel are open.
        /// </summary>
        public void M2C_FindGuild(ProtocolBase protocol)
         { 
             M2C_FindGuild recvparam = new M2C_FindGuild();
             recvparam.Unpack(protocol.Data);
             if (m_MainScreenControll.m_FriendWndControll != null && m_MainScreenControll.m_FriendWndControll.m_GuildListControll != null)
             {
                 m_MainScreenControll.m_FriendWndControll.m_GuildListControll.FindGuildResponse(recvparam.bIsFind, recvparam.Guild);
             }
         }
         /// <summary>
         /// The creation result goes to the GuildNewControll component on the list panel's
         /// m_NewGuild object.
         /// </summary>
         public void M2C_CreateGuild(ProtocolBase protocol)
         { 
             M2C_CreateGuild recvparam = new M2C_CreateGuild();
             recvparam.Unpack(protocol.Data);

              if (m_MainScreenControll.m_FriendWndControll != null && m_MainScreenControll.m_FriendWndControll.m_GuildListControll != null)
            {
                m_MainScreenControll.m_FriendWndControll.m_GuildListControll
                    .m_NewGuild.GetComponent<GuildNewControll>()
                    .CreatGuildResponse(recvparam.cResult, recvparam.Guild);
            }
         }

        public void M2C_GuildContribution(ProtocolBase protocol)
         {
            // 公会捐献回调
             M2C_GuildContribution recvparam = new M2C_GuildContribution();
             recvparam.Unpack(protocol.Data);
             // The reply is dropped when ContributionWnd.Self is null.
             if (ContributionWnd.Self != null)
             {
                 ContributionWnd.Self.OnResponseGuildContribution(recvparam);
             }
         }

        /// <summary>
        /// Forwards the join result to the guild panel under the friend window's guild list, only
        /// when every link of that chain exists.
        /// </summary>
        public void M2C_GuildApply(ProtocolBase protocol)
         { 
             M2C_GuildApply recvparam = new M2C_GuildApply();
             recvparam.Unpack(protocol.Data);

             if (m_MainScreenControll.m_FriendWndControll != null
                 && m_MainScreenControll.m_FriendWndControll.m_GuildListControll != null
                 && m_MainScreenControll.m_FriendWndControll.m_GuildListControll.m_GuildControll != null)
             {
                 m_MainScreenControll.m_FriendWndControll.m_GuildListControll.m_GuildControll.JoinGuildResponse(recvparam);
             }
         }

         /// <summary>
         /// Reloads the guild apply list from waitApplyList and refreshes the news icons on the
         /// screen, the friend window and the guild window. The selected apply row, if any, then
         /// gets the rejection.
         /// </summary>
         public void M2C_RejectGuildApply(ProtocolBase protocol)
         {
             M2C_RejectGuildApply recvparam = new M2C_RejectGuildApply();
             recvparam.Unpack(protocol.Data);
             // 更新入会申请列表
             GData.PlayerParams.ReloadGuildApplyList(recvparam.waitApplyList);
             if (m_MainScreenControll != null)
             {
                 m_MainScreenControll.SetNewsIcon();
             }
             if (m_MainScreenControll.m_FriendWndControll != null)
             {
                 m_MainScreenControll.m_FriendWndControll.SetNewsIcon();
             }
             if (UIBase<GuildControll>.Self != null)
             {
                 UIBase<GuildControll>.Self.SetNewIcon();
             }

             if (UIListElementBase<ApplySet>.CurrentSelect != null)
             {
                 UIListElementBase<ApplySet>.CurrentSelect.OnServerRejectResponse(recvparam);
             }
         }

         /// <summary>
         /// Same refresh sequence as M2C_RejectGuildApply, but the apply list is reloaded from
         /// memberList and the selected row gets the adopt response.
         /// </summary>
         public void M2C_AdoptGuildApply(ProtocolBase protocol)
         {
             M2C_AdoptGuildApply recvparam = new M2C_AdoptGuildApply();
             recvparam.Unpack(protocol.Data);
             // 更新入会申请列表
             GData.PlayerParams.ReloadGuildApplyList(recvparam.memberList);
             if (m_MainScreenControll != null)
             {
                 m_MainScreenControll.SetNewsIcon();
             }
             if (m_MainScreenControll.m_FriendWndControll != null)
             {
                 m_MainScreenControll.m_FriendWndControll.SetNewsIcon();
             }
             if (UIBase<GuildControll>.Self != null)
             {
                 UIBase<GuildControll>.Self.SetNewIcon();
             }

             if (UIListElementBase<ApplySet>.CurrentSelect != null)
             {
                 UIListElementBase<ApplySet>.CurrentSelect.OnServerAdoptResponse(recvparam);
             }
         }

         /// <summary>
         /// The full member edit window takes precedence over the simple one; only one of them
         /// receives the reply.
         /// </summary>
         public void M2C_KickMember(ProtocolBase protocol)
         { 
             M2C_KickMember recvparam = new M2C_KickMember();
             recvparam.Unpack(protocol.Data);
             if (UIBase<MemberEditWnd>.Self != null)
             {
                 UIBase<MemberEditWnd>.Self.ServerResponseKickMember(recvparam);
             }
             else if (UIBase<MemberEditSimpleWnd>.Self != null)
             {
                 UIBase<MemberEditSimpleWnd>.Self.ServerResponseKickMember(recvparam);
             }
         }

         /// <summary>
         /// Only the open guild window handles leaving; no PlayerParams field is written here.
         /// </summary>
         public void M2C_LeaveGuild(ProtocolBase protocol)
         {
             M2C_LeaveGuild recvparam = new M2C_LeaveGuild();
             recvparam.Unpack(protocol.Data);

             if (UIBase<GuildControll>.Self != null)
             {
                 UIBase<GuildControll>.Self.OnServerResponseLeaveGuild(recvparam);
             }
         }

         /// <summary>
         /// Only the full member edit window handles this reply; the simple one is not considered.
         /// </summary>
         public void M2C_EditGuildCompetence(ProtocolBase protocol)
         { 
             M2C_EditGuildCometence recvparam = new M2C_EditGuildCometence();
             recvparam.Unpack(protocol.Data);

             // 编辑公会权限界面回应
             if (UIBase<MemberEditWnd>.Self != null)
             {
                 UIBase<MemberEditWnd>.Self.ServerResponseEditGuildCompetence(recvparam);
             }
         }
         /// <summary>
         /// As with kicking, the full edit window wins over the simple one.
         /// </summary>
         public void M2C_EditGuildMember(ProtocolBase protocol)
         { 
             M2C_EditGuildMember recvparam = new M2C_EditGuildMember();
             recvparam.Unpack(protocol.Data);
             // 编辑公会成员信息界面回应
             if (UIBase<MemberEditWnd>.Self != null)
             {
                 UIBase<MemberEditWnd>.Self.ServerResponseEditGuildMember(recvparam);
             }
             else if (UIBase<MemberEditSimpleWnd>.Self != null)
             {
                 UIBase<MemberEditSimpleWnd>.Self.ServerResponseEditGuildMember(recvparam);
             }
         }
         /// <summary>
         /// Everything, including the apply-list reload and the icon refresh, is skipped unless the
         /// member list window is open; when it is, the members are loaded last.
         /// </summary>
         public void M2C_GetMember(ProtocolBase protocol)
         { 
             M2C_GetMember recvparam = new M2C_GetMember();
             recvparam.Unpack(protocol.Data);

             if (UIBase<MemberListControll>.Self != null)
             {
                 // 更新入会申请列表
                 GData.PlayerParams.ReloadGuildApplyList(recvparam.applyList);
                 if (m_MainScreenControll != null)
                 { 
                     m_MainScreenControll.SetNewsIcon();
                 }
                 if (m_MainScreenControll.m_FriendWndControll != null)
                 {
                     m_MainScreenControll.m_FriendWndControll.SetNewsIcon();
                 }
                 if (UIBase<GuildControll>.Self != null)
                 {
                     UIBase<GuildControll>.Self.SetNewIcon();
                 }
                 UIBase<MemberListControll>.Self.LoadMember(recvparam.MemberList);
             }
         }
         /// <summary>
         /// The apply list is handed to the open apply list window only.
         /// </summary>
         public void M2C_GetApply(ProtocolBase protocol)
         { 
             M2C_GetApply recvparam = new M2C_GetApply();
             recvparam.Unpack(protocol.Data);

             if (UIBase<ApplyListControll>.Self != null)
             {
                 UIBase<ApplyListControll>.Self.LoadApply(recvparam.Applys);
             }
         }
         /// <summary>
         /// GuildEditControll is reached only when the edit window object exists; the dismiss case
         /// code is passed through unchanged.
         /// </summary>
         public void M2C_DismissGuild(ProtocolBase protocol)
         {
             M2C_DismissGuild recvparam = new M2C_DismissGuild();
             recvparam.Unpack(protocol.Data);
             // 解散公会成功回应
             if (m_MainScreenControll.m_FriendWndControll != null 
                && m_MainScreenControll.m_FriendWndControll.m_GuildControll != null
                && m_MainScreenControll.m_FriendWndControll.m_GuildControll.m_GuildEditWnd != null)
             {
                 m_MainScreenControll.m_FriendWndControll.m_GuildControll
                    .m_GuildEditWnd.GetComponent<GuildEditControll>()
                    .DismissGuildResponse(recvparam.uDismissGuildCase);
             }
         }

         public void M2C_MemberTypeSet(ProtocolBase protocol)
         { 
         }
         
         public void M2C_MemberEditTitle(ProtocolBase protocol)
         { 
         } 
        
         /// <summary>
         /// The reply window takes priority over the guild window; only one of them gets the
         /// message list.
         /// </summary>
         public void M2C_GetGuildMsg( ProtocolBase protocol )
         {
             M2C_GetGuildMsg recvparam = new M2C_GetGuildMsg();
             recvparam.Unpack( protocol.Data );
             if( MessageReplyWnd.Self != null )
             {
                 MessageReplyWnd.Self.OnRequestGuildMessageSuccess( recvparam );
             }
             else if( UIBase<GuildControll>.Self != null )
             {
                 UIBase<GuildControll>.Self.OnServerResponseGuildMessage( recvparam );
             }
         }

         /// <summary>
         /// The reply goes to the currently selected guild message row, if one is set.
         /// </summary>
         public void M2C_GetPostGuildMsg( ProtocolBase protocol )
         {
             M2C_GetPostGuildMsg recvparam = new M2C_GetPostGuildMsg();
             recvparam.Unpack( protocol.Data );

             if( UIListElementBase<GuildMessage>.CurrentSelect != null )
             {
                 UIListElementBase<GuildMessage>.CurrentSelect.OnGetPostReplyMessageSuccess( recvparam );
             }
         }

         /// <summary>
         /// The reply window takes priority over the message edit window.
         /// </summary>
         public void M2C_PostGuildMsg( ProtocolBase protocol )
         {
             M2C_PostGuildMsg recvparam = new M2C_PostGuildMsg();
             recvparam.Unpack( protocol.Data );
             if( MessageReplyWnd.Self != null )
             {
                 MessageReplyWnd.Self.OnPostReplySuccess( recvparam );
             }
             else if( GuildMessageEditWnd.Self != null )
             {
                 GuildMessageEditWnd.Self.OnPostMessageResponse( recvparam );
             }
         }

         /// <summary>
         /// The deletion result goes to the currently selected guild message row, if any.
         /// </summary>
         public void M2C_DeleteGuildMsg( ProtocolBase protocol )
         {
             M2C_DeleteGuildMsg recvparam = new M2C_DeleteGuildMsg();
             recvparam.Unpack( protocol.Data );

             if( UIListElementBase<GuildMessage>.CurrentSelect != null )
             {
                 UIListElementBase<GuildMessage>.CurrentSelect.OnDeleteGuildMessageSuccess( recvparam );
             }
         }

         /// <summary>
         /// The deletion result goes to the currently selected reply row, if any.
         /// </summary>
         public void M2C_DeletePostGuildMsg( ProtocolBase protocol )
         {
             M2C_DeletePostGuildMsg recvparam = new M2C_DeletePostGuildMsg();
             recvparam.Unpack( protocol.Data );

             if( UIListElementBase<MessageReply>.CurrentSelect != null )
             {
                 UIListElementBase<MessageReply>.CurrentSelect.OnResponseDeleteReplySuccess( recvparam );
             }
         }
        public void M2C_GuildApplyCheck(ProtocolBase protocol)
         { 
         }
         
        public void M2C_GuildDelete(ProtocolBase protocol)
         { 
         }
         
        public void M2C_GuildLevelUp(ProtocolBase protocol)
         { 
         }

         #region 公会BOSS
         // 请求获取公会BOSS信息回调
         public void M2C_RequestGuildBossList(ProtocolBase protocol)
         {
             // Decodes the boss list and hands it to GuildControll.Self only when that reference
             // is set.
             M2C_RequestGuildBossList _recv = new M2C_RequestGuildBossList();
             _recv.Unpack(protocol.Data);
            GuildControll control = GuildControll.Self;
            if (control != null)
            {
                control.OnRequestGuildBossListSuccess(_recv);
            }
         }

         // 公会BOSS开启回调
         public void M2C_RequestOpenGuildBoss(ProtocolBase protocol)
         {
             // The result goes to the currently selected boss list unit, if one is set.
             M2C_RequestOpenGuildBoss _recv = new M2C_RequestOpenGuildBoss();
             _recv.Unpack(protocol.Data);
            GuildBossListUnit _unit = GuildBossListUnit.CurrentSelect;
            if (_unit != null)
            {
                _unit.OnRequestOpenGuildBossSuccess(_recv);
            }
         }
         #endregion
        
        public void M2C_MasterChange(ProtocolBase protocol)
         { 
         }
         /// <summary>
         /// Reloads the full player data carried inside the message, flags the screen for reload,
         /// and replaces the returned adventurer keyed by lUniqueID.
         /// </summary>
         public void M2C_ExploreAcce(ProtocolBase protocol)
         { 
             M2C_ExploreAcce recvparam = new M2C_ExploreAcce();
             recvparam.Unpack(protocol.Data);

            GData.PlayerParams.LoadSelfData(recvparam.PlayerData);

            m_MainScreenControll.m_NeedLoadSelfData = true;

            if (GData.PlayerParams.m_AdventurerList.ContainsKey(recvparam.adventurerData.lUniqueID))
            {
                GData.PlayerParams.m_AdventurerList.Remove(recvparam.adventurerData.lUniqueID);
            }
            GData.PlayerParams.m_AdventurerList.Add(recvparam.adventurerData.lUniqueID, recvparam.adventurerData);
         }
         /// <summary>
         /// Same adventurer replacement as M2C_ExploreAcce, without touching player data or the
         /// screen.
         /// </summary>
         public void M2C_ExploreCancel(ProtocolBase protocol)
         { 
             M2C_ExploreCancel recvparam = new M2C_ExploreCancel();
             recvparam.Unpack(protocol.Data);

            if (GData.PlayerParams.m_AdventurerList.ContainsKey(recvparam.adventurerData.lUniqueID))
            {
                GData.PlayerParams.m_AdventurerList.Remove(recvparam.adventurerData.lUniqueID);
            }
            GData.PlayerParams.m_AdventurerList.Add(recvparam.adventurerData.lUniqueID, recvparam.adventurerData);
         }
         public void M2C_ExploreResume(ProtocolBase protocol)
         { 
         }
         
        /// <summary>
        /// Sets the lock flag on a known friend; the list panel is told about the id whether or not
        /// the friend was found.
        /// </summary>
        public void M2C_LockFriend(ProtocolBase protocol)
         { 
             M2C_LockFriend recvparam = new M2C_LockFriend();
             recvparam.Unpack(protocol.Data);

             if (GData.PlayerParams.m_Friends.ContainsKey(recvparam.FriendID))
             {
                 GData.PlayerParams.m_Friends[recvparam.FriendID].SetLock(recvparam.IsLock);
             }

             if (m_MainScreenControll.m_FriendWndControll != null
                 && m_MainScreenControll.m_FriendWndControll.m_FriendListControll != null)
             {
                 m_MainScreenControll.m_FriendWndControll.m_FriendListControll.FriendLockResponse(recvparam.FriendID);
             }
         }
         
        /// <summary>
        /// Sets the lock flag on a known mail and passes the updated record to the receive panel;
        /// unknown ids change nothing.
        /// </summary>
        public void M2C_LockMail(ProtocolBase protocol)
         { 
             M2C_LockMail recvparam = new M2C_LockMail();
             recvparam.Unpack(protocol.Data);

             M2C_DB_MAIL_DATA _data = new M2C_DB_MAIL_DATA();
             if (GData.PlayerParams.m_Mails.TryGetValue(recvparam.UniqID, out _data))
             {
                 _data.SetLock(recvparam.IsLock);

                 if (m_MainScreenControll.m_FriendWndControll != null
                     && m_MainScreenControll.m_FriendWndControll.m_ReceiveMailControll != null)
                 {
                     m_MainScreenControll.m_FriendWndControll.m_ReceiveMailControll.LockMailResponse(_data);
                 }
             }
        } 
        
         /// <summary>
         /// Removes the mail and notifies the receive panel only when the id was known.
         /// </summary>
         public void M2C_DelMail(ProtocolBase protocol)
         { 
             M2C_DelMail recvparam = new M2C_DelMail();
             recvparam.Unpack(protocol.Data);

             if (GData.PlayerParams.m_Mails.ContainsKey(recvparam.UniqID))
             {
                 GData.PlayerParams.m_Mails.Remove(recvparam.UniqID);

                 if (m_MainScreenControll.m_FriendWndControll != null
                     && m_MainScreenControll.m_FriendWndControll.m_ReceiveMailControll != null)
                 {
                     m_MainScreenControll.m_FriendWndControll.m_ReceiveMailControll.DelMailResponse();
                 }
             }
         }
         
         /// <summary>
         /// Three possible senders are tried in order: the send-mail panel, the receive-mail panel,
         /// then the guild mail edit window; only the first one present gets the result.
         /// </summary>
         public void M2C_SendMail(ProtocolBase protocol)
         { 
             M2C_SendMail recvparam = new M2C_SendMail();
             recvparam.Unpack(protocol.Data);

             if (m_MainScreenControll.m_FriendWndControll != null 
                 && m_MainScreenControll.m_FriendWndControll.m_SendMailControl != null)
             { 
                 m_MainScreenControll.m_FriendWndControll.m_SendMailControl.SendMailResponse(recvparam.IsSuccess, recvparam.Msg);
             }
             else if (m_MainScreenControll.m_FriendWndControll != null
                 && m_MainScreenControll.m_FriendWndControll.m_ReceiveMailControll != null)
             {
                 m_MainScreenControll.m_FriendWndControll.m_ReceiveMailControll.SendMailResponse(recvparam.IsSuccess, recvparam.Msg);
             }
            else if (MailEditWnd.Self != null)
            {
                MailEditWnd.Self.OnSendGuildMemberMailSuccess(recvparam.IsSuccess, recvparam.Msg);
            }
        }

         /// <summary>
         /// Rebuilds m_AwardRecords from scratch keyed by AwardType, so record types absent from
         /// the reply are dropped.
         /// </summary>
         public void M2C_AwardRecord(ProtocolBase protocol)
         { 
             M2C_AwardReocrd recvparam = new M2C_AwardReocrd();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_AwardRecords.Clear();

             foreach (DB_AWARD_RECORD record in recvparam.AwardRecords)
             {
                 GData.PlayerParams.m_AwardRecords.Add(record.AwardType, record);
             }

             m_MainScreenControll.SetNewAwardIcon();
        }

         #region moba add
         /// <summary>
         /// Replaces the given heroes, sets bit 0 of m_uFlag, and loads resources, map, point
         /// records and hero book before refreshing the player bar.
         /// </summary>
         public void M2C_FinishTutorial(ProtocolBase protocol)
         {
             M2C_FinishTutorial recvparam = new M2C_FinishTutorial();
             recvparam.Unpack(protocol.Data);

             foreach (DB_HERO_DATA hero in recvparam.heros)
             {
                 GData.PlayerParams.m_Heros.Remove(hero.uniqID);
                 GData.PlayerParams.m_Heros.Add(hero.uniqID, hero);
             }

             // The OR keeps every other bit, e.g. a flag of 6 becomes 7 and a flag of 7 stays 7.
             GData.PlayerParams.m_uFlag |= 0x00000001U;

             GData.PlayerParams.LoadResources(recvparam.resources);
             GData.PlayerParams.LoadMapData(recvparam.map);
             GData.PlayerParams.LoadPointRecords(recvparam.point_record);
             GData.PlayerParams.LoadHeroBook(recvparam.herobooks);
             m_MainScreenControll.UpdatePlayer();
         }

         /// <summary>
         /// Replaces the explore map keyed by ExploreID and the heroes taking part, then passes the
         /// map to the explore panel inside the vestiges map.
         /// </summary>
         public void M2C_HeroExplore(ProtocolBase protocol)
         {
             M2C_HeroExplore recvparam = new M2C_HeroExplore();
             recvparam.Unpack(protocol.Data);

             if (GData.PlayerParams.m_ExploreMaps.ContainsKey(recvparam.ExploreMap.ExploreID))
             {
                 GData.PlayerParams.m_ExploreMaps.Remove(recvparam.ExploreMap.ExploreID);
             }
             GData.PlayerParams.m_ExploreMaps.Add(recvparam.ExploreMap.ExploreID, recvparam.ExploreMap);

             foreach (DB_HERO_DATA hero in recvparam.Heros)
             {
                 if (GData.PlayerParams.m_Heros.ContainsKey(hero.uniqID))
                 {
                     GData.PlayerParams.m_Heros.Remove(hero.uniqID);
                 }
                 GData.PlayerParams.m_Heros.Add(hero.uniqID, hero);
             }

             if (m_MainScreenControll.m_VestigesWndControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_HeroExploreControl != null)
             {
                 m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_HeroExploreControl.ExploreResponse(recvparam.ExploreMap);
             }
         }

         /// <summary>
         /// Settles an exploration. Reputation and money are set to the server's totals, new heroes
         /// and items are added only if not held, the heroes taking part are replaced, and the
         /// explore map entry is removed. The award list goes to both explore panels that may be
         /// open, the one on the vestiges window and the one on its map.
         /// </summary>
         public void M2C_GetExploreResult(ProtocolBase protocol)
         {
             M2C_GetExploreResult recvparam = new M2C_GetExploreResult();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.SetReputation(recvparam.Reputation);
             GData.PlayerParams.m_lMoney = recvparam.Money;

             foreach (DB_HERO_DATA hero in recvparam.NewHeros)
             {
                 if (!GData.PlayerParams.m_Heros.ContainsKey(hero.uniqID))
                 {
                     GData.PlayerParams.m_Heros.Add(hero.uniqID, hero);
                 }
             }
             foreach (DB_ITEM_DATA item in recvparam.NewItems)
             {
                 if (!GData.PlayerParams.m_Items.ContainsKey(item.UniqID))
                 {
                     GData.PlayerParams.m_Items.Add(item.UniqID, item);
                 }
             }
             foreach (DB_HERO_DATA hero in recvparam.Heros)
             {
                 if (GData.PlayerParams.m_Heros.ContainsKey(hero.uniqID))
                 {
                     GData.PlayerParams.m_Heros.Remove(hero.uniqID);
                 }
                 GData.PlayerParams.m_Heros.Add(hero.uniqID, hero);
             }
             m_MainScreenControll.UpdatePlayer();
             m_MainScreenControll.SetNewAwardIcon();

             if (GData.PlayerParams.m_ExploreMaps.ContainsKey(recvparam.ExploreMapID))
             {
                 GData.PlayerParams.m_ExploreMaps.Remove(recvparam.ExploreMapID);
             }

             if (m_MainScreenControll.m_VestigesWndControll != null && m_MainScreenControll.m_VestigesWndControll.m_HeroExploreControl != null)
             {
                 m_MainScreenControll.m_VestigesWndControll.m_HeroExploreControl.GetExploreResult(recvparam.Awards);
             }

             if (m_MainScreenControll.m_VestigesWndControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_HeroExploreControl != null)
             {
                 m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_HeroExploreControl.GetExploreResult(recvparam.Awards);
             }
         }

         /// <summary>
         /// Like M2C_GetExploreResult, but the explore map is replaced instead of removed, and the
         /// single Award is wrapped in a one-element array because GetExploreResult takes an array.
         /// </summary>
         public void M2C_GetExploreTreasure(ProtocolBase protocol)
         {
             M2C_GetExploreTreasure recvparam = new M2C_GetExploreTreasure();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.SetReputation(recvparam.Reputation);
             GData.PlayerParams.m_lMoney = recvparam.Money;

             foreach (DB_HERO_DATA hero in recvparam.NewHeros)
             {
                 if (!GData.PlayerParams.m_Heros.ContainsKey(hero.uniqID))
                 {
                     GData.PlayerParams.m_Heros.Add(hero.uniqID, hero);
                 }
             }
             foreach (DB_ITEM_DATA item in recvparam.NewItems)
             {
                 if (!GData.PlayerParams.m_Items.ContainsKey(item.UniqID))
                 {
                     GData.PlayerParams.m_Items.Add(item.UniqID, item);
                 }
             }
             m_MainScreenControll.UpdatePlayer();
             m_MainScreenControll.SetNewAwardIcon();

             if (GData.PlayerParams.m_ExploreMaps.ContainsKey(recvparam.ExploreMap.ExploreID))
             {
                 GData.PlayerParams.m_ExploreMaps.Remove(recvparam.ExploreMap.ExploreID);
             }
             GData.PlayerParams.m_ExploreMaps.Add(recvparam.ExploreMap.ExploreID, recvparam.ExploreMap);

             if (m_MainScreenControll.m_VestigesWndControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_HeroExploreControl != null)
             {
                 m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_HeroExploreControl.GetExploreResult(new int[]{recvparam.Award});
             }
         }

         /// <summary>
         /// Claims several awards at once. After the shared reward deltas, each id in uNormalAward
         /// is handled like the WAIT branch of M2C_SaveAward: removed from m_GetAwards, finish time
         /// stamped, record created when absent. Each id in uActivityAward is removed from
         /// m_ActivityAwardList, and the map panel gets the whole message.
         /// </summary>
         public void M2C_FastGet(ProtocolBase protocol)
         {
             M2C_FastGet recvparam = new M2C_FastGet();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_lMoney += recvparam.Money;
             GData.PlayerParams.AddReputation(recvparam.Reputation);
             GData.PlayerParams.AddFreePoints(recvparam.FreePoint);
             GData.PlayerParams.AddExp(recvparam.Exp);            
             GData.PlayerParams.AddEnergy(recvparam.AP);

             foreach (DB_ITEM_DATA item in recvparam.Item)
             {
                 if (!GData.PlayerParams.m_Items.ContainsKey(item.UniqID))
                 {
                     GData.PlayerParams.m_Items.Add(item.UniqID, item);
                 }
             }

             foreach (DB_HERO_DATA hero in recvparam.Hero)
             {
                 if (!GData.PlayerParams.m_Heros.ContainsKey(hero.uniqID))
                 {
                     GData.PlayerParams.m_Heros.Add(hero.uniqID, hero);
                 }
             }

             foreach (uint AwardID in recvparam.uNormalAward)
             {
                int idx;
                idx = GData.PlayerParams.m_GetAwards.FindIndex(x => ((_GAMEDATA_<_AWARDDATA_>)x).id == AwardID );
                if (idx >= 0)
                {
                    GData.PlayerParams.m_GetAwards.RemoveAt(idx);
                }



                if (GData.PlayerParams.m_Awards.ContainsKey(AwardID))
                {
                    GData.PlayerParams.m_Awards[AwardID].lFinishTime = GData.ServerTime.Ticks;
                }
                else
                {
                    M2C_DB_AWARD_DATA _data = new M2C_DB_AWARD_DATA();
                    _data.uAwardID = AwardID;
                    _data.lFinishTime = GData.ServerTime.Ticks;
                    GData.PlayerParams.m_Awards.Add(AwardID, _data);
                }
             }

            foreach (uint AwardID in recvparam.uActivityAward)
            {
                int idx;
                idx = GData.PlayerParams.m_ActivityAwardList.FindIndex(x => x.UniqID == AwardID);
                if (idx >= 0)
                {
                    GData.PlayerParams.m_ActivityAwardList.RemoveAt(idx);
                }
            }

             m_MainScreenControll.UpdatePlayer();
             m_MainScreenControll.SetNewAwardIcon();

             if (m_MainScreenControll.m_VestigesWndControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll != null)
             {
                m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.FastGetResponse(recvparam);
             }
         }

         /// <summary>
         /// Replaces a guild boss record keyed by lUniqeID; the point panel is told only when both
         /// the guild window and the vestiges point panel are open.
         /// </summary>
         public void M2C_UpdateGuildBossRecord(ProtocolBase protocol)
         {
             M2C_UpdateGuildBossRecord recvparam = new M2C_UpdateGuildBossRecord();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_GuildBossRecordList.Remove(recvparam.guildBossRecord.lUniqeID);
             GData.PlayerParams.m_GuildBossRecordList.Add(recvparam.guildBossRecord.lUniqeID, recvparam.guildBossRecord);

             if (UIBase<GuildControll>.Self != null && UIBase<VestigesPointControll>.Self != null)
             {
                 UIBase<VestigesPointControll>.Self.UpdateGuildBossRecordResponse();
             }
         }

         /// <summary>
         /// Replaces the world boss state and asks the point panel to redraw when the vestiges
         /// chain down to it exists.
         /// </summary>
         public void M2C_UpdateWorldBoss(ProtocolBase protocol)
         {
             M2C_UpdateWorldBoss recvparam = new M2C_UpdateWorldBoss();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_WorldBoss = recvparam.WorldBoss;

             if (m_MainScreenControll.m_VestigesWndControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll != null)
             {
                m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll.UpdateDataResponse();
             }
         }

         /// <summary>
         /// Decodes the same message type as M2C_UpdateGuildBossRecord and applies the same
         /// replacement, but notifies the point panel without requiring the guild window.
         /// </summary>
         public void M2C_UpdateGuildBoss(ProtocolBase protocol)
         {
             M2C_UpdateGuildBossRecord recvparam = new M2C_UpdateGuildBossRecord();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_GuildBossRecordList.Remove(recvparam.guildBossRecord.lUniqeID);
             GData.PlayerParams.m_GuildBossRecordList.Add(recvparam.guildBossRecord.lUniqeID, recvparam.guildBossRecord);

             if (UIBase<VestigesPointControll>.Self != null)
             {
                 UIBase<VestigesPointControll>.Self.UpdateGuildBossRecordResponse();
             }
         }

         /// <summary>
         /// Stores the rank list through SetWorldBossRank before the point panel redraws its rank
         /// view.
         /// </summary>
         public void M2C_GetWorldBossRank(ProtocolBase protocol)
         {
             M2C_GetWorldBossRank recvparam = new M2C_GetWorldBossRank();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.SetWorldBossRank(recvparam.WorldBosses);

             if (m_MainScreenControll.m_VestigesWndControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll != null)
             {
                m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll.WorldBossRank();
             }
         }

         /// <summary>
         /// Replaces the world boss state, applies the reward deltas and adds only unheld items and
         /// heroes, then tells the award panel if the full chain down to it exists.
         /// </summary>
         public void M2C_GetWorldBossAward(ProtocolBase protocol)
         {
             M2C_GetWorldBossAward recvparam = new M2C_GetWorldBossAward();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_WorldBoss = recvparam.WorldBoss;

             GData.PlayerParams.m_lMoney += recvparam.Money;
             GData.PlayerParams.AddReputation(recvparam.Reputation);
             GData.PlayerParams.AddFreePoints(recvparam.FreePoint);
             GData.PlayerParams.AddExp(recvparam.Exp);
             GData.PlayerParams.AddEnergy(recvparam.AP);

             foreach (DB_ITEM_DATA item in recvparam.Item)
             {
                 if (!GData.PlayerParams.m_Items.ContainsKey(item.UniqID))
                 {
                     GData.PlayerParams.m_Items.Add(item.UniqID, item);
                 }
             }

             foreach (DB_HERO_DATA hero in recvparam.Hero)
             {
                 if (!GData.PlayerParams.m_Heros.ContainsKey(hero.uniqID))
                 {
                     GData.PlayerParams.m_Heros.Add(hero.uniqID, hero);
                 }
             }

             m_MainScreenControll.UpdatePlayer();
             m_MainScreenControll.SetNewAwardIcon();

             if (m_MainScreenControll.m_VestigesWndControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll.m_WorldBossAwardControl != null)
             {
                m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll.m_WorldBossAwardControl.AwardGetResponse(recvparam);
             }
         }

         /// <summary>
         /// Forwards only the deadline to the continue-code panel; nothing is stored here.
         /// </summary>
         public void M2C_ProduceContinueCode(ProtocolBase protocol)
         {
             M2C_ProduceContinueCode recvparam = new M2C_ProduceContinueCode();
             recvparam.Unpack(protocol.Data);

             if (m_MainScreenControll.m_SetWndControll != null && m_MainScreenControll.m_SetWndControll.m_ContinueCodeControl != null)
             {
                 m_MainScreenControll.m_SetWndControll.m_ContinueCodeControl.ProduceResponse(recvparam.DeadLine);
             }
         }

         /// <summary>
         /// The set window receives the whole result and no state is written here.
         /// </summary>
         public void M2C_MKCheck(ProtocolBase protocol)
         {
             M2C_MKCheck recvparam = new M2C_MKCheck();
             recvparam.Unpack(protocol.Data);

             if (m_MainScreenControll.m_SetWndControll != null)
             {
                 m_MainScreenControll.m_SetWndControll.BindMKRepsonse(recvparam);
             }
         }

         /// <summary>
         /// Stamps the device clock's DateTime.Now ticks, not server time, as the last send time
         /// for the receiving friend. Only a known friend is stamped, and only then is the list
         /// panel told.
         /// </summary>
         public void M2C_SendEnergy(ProtocolBase protocol)
         {
             M2C_SendEnergy recvparam = new M2C_SendEnergy();
             recvparam.Unpack(protocol.Data);

             M2C_DB_FRIEND_DATA _data = null;
             if (GData.PlayerParams.m_Friends.TryGetValue(recvparam.pReciverID, out _data))
             {
                 _data.lUserSendTime = System.DateTime.Now.Ticks;
             }

             if (_data != null && m_MainScreenControll.m_FriendWndControll != null && m_MainScreenControll.m_FriendWndControll.m_FriendListControll != null)
             {
                m_MainScreenControll.m_FriendWndControll.m_FriendListControll.SendEnergyResponse(_data);
             }
         }

         /// <summary>
         /// Batch form of M2C_SendEnergy: every known receiver gets the same kind of timestamp, and
         /// the list panel is told even when none of the ids was known.
         /// </summary>
         public void M2C_SendEnergys(ProtocolBase protocol)
         {
             M2C_SendEnergys recvparam = new M2C_SendEnergys();
             recvparam.Unpack(protocol.Data);

             foreach (string pid in recvparam.pReciverID)
             {
                 M2C_DB_FRIEND_DATA _data = null;
                 if (GData.PlayerParams.m_Friends.TryGetValue(pid, out _data))
                 {
                     _data.lUserSendTime = System.DateTime.Now.Ticks;
                 }
             }

             

             if (m_MainScreenControll.m_FriendWndControll != null && m_MainScreenControll.m_FriendWndControll.m_FriendListControll != null)
             {
                 m_MainScreenControll.m_FriendWndControll.m_FriendListControll.APSendResponse();
             }
         }

         /// <summary>
         /// Stamps the receive time for a known sender, tells the list panel, then loads the
         /// resources in NewData and refreshes the bar.
         /// </summary>
         public void M2C_ReciveEnergy(ProtocolBase protocol)
         {
             M2C_ReciveEnergy recvparam = new M2C_ReciveEnergy();
             recvparam.Unpack(protocol.Data);

             M2C_DB_FRIEND_DATA _data = null;
             if (GData.PlayerParams.m_Friends.TryGetValue(recvparam.pSenderID, out _data))
             {
                 _data.lUserRecieveTime = System.DateTime.Now.Ticks;
             }

             if (_data != null && m_MainScreenControll.m_FriendWndControll != null && m_MainScreenControll.m_FriendWndControll.m_FriendListControll != null)
             {
                m_MainScreenControll.m_FriendWndControll.m_FriendListControll.ReciveEnergyResponse(_data);
             }

            GData.PlayerParams.LoadResources(recvparam.NewData);
            m_MainScreenControll.UpdatePlayer();
         }

         /// <summary>
         /// Batch form of M2C_ReciveEnergy; the list panel is notified before the new resources are
         /// loaded.
         /// </summary>
         public void M2C_ReciveEnergys(ProtocolBase protocol)
         {
             M2C_ReciveEnergys recvparam = new M2C_ReciveEnergys();
             recvparam.Unpack(protocol.Data);

             foreach (string pid in recvparam.pSenderID)
             {
                 M2C_DB_FRIEND_DATA _data = null;
                 if (GData.PlayerParams.m_Friends.TryGetValue(pid, out _data))
                 {
                     _data.lUserRecieveTime = System.DateTime.Now.Ticks;
                 }
             }

             if (m_MainScreenControll.m_FriendWndControll != null && m_MainScreenControll.m_FriendWndControll.m_FriendListControll != null)
             {
                 m_MainScreenControll.m_FriendWndControll.m_FriendListControll.APReciveResponse();
             }

             GData.PlayerParams.LoadResources(recvparam.NewData);
             m_MainScreenControll.UpdatePlayer();
         }

         /// <summary>
         /// Ignored entirely while a battle window or the month-login panel exists, so no state
         /// changes then. Otherwise it replaces the MONTHLOGIN award record, loads resources and
         /// points, writes a PlayerPrefs marker and, when bHaveNewAeard is set, opens the
         /// month-login display.
         /// </summary>
         public void M2C_MONTHLOGIN(ProtocolBase protocol)
         {
             M2C_MONTHLOGIN recvparam = new M2C_MONTHLOGIN();
             recvparam.Unpack(protocol.Data);

             if (m_MainScreenControll.m_BattleWnd != null ||
                 m_MainScreenControll.m_MonthLoginControl != null)
             {
                 return;
             }

             // Remove before Add turns the insert into a replacement of any earlier month-login
             // record.
             if (GData.PlayerParams.m_AwardRecords.ContainsKey((byte)TELRELIN.Network.Protocols.GameClient.GameServer.AWARDRECORD_TYPE.MONTHLOGIN))
             {
                 GData.PlayerParams.m_AwardRecords.Remove((byte)TELRELIN.Network.Protocols.GameClient.GameServer.AWARDRECORD_TYPE.MONTHLOGIN);
             }
             GData.PlayerParams.m_AwardRecords.Add((byte)TELRELIN.Network.Protocols.GameClient.GameServer.AWARDRECORD_TYPE.MONTHLOGIN, recvparam.AwardRecord);

             GData.PlayerParams.LoadResources(recvparam.Resources);
             GData.PlayerParams.LoadPoints(recvparam.Points);
             m_MainScreenControll.UpdatePlayer();

             System.DateTime _now = new System.DateTime(recvparam.AwardRecord.UpdateTime);
             // The marker is m_pInviteId followed by the record's UpdateTime as a four-digit year,
             // two-digit month and two-digit day, e.g. month 3 and day 7 become 03 and 07. It is
             // built from the server record's time, not from the device clock.
             UnityEngine.PlayerPrefs.SetString("MonthLogin", GData.PlayerParams.m_pInviteId + _now.Year.ToString("0000")
                                                + _now.Month.ToString("00")
                                                + _now.Day.ToString("00"));

             if (recvparam.bHaveNewAeard)
             {
                 m_MainScreenControll.MonthLogin(recvparam.AwardRecord);
             }
         }

         /// <summary>
         /// Clears and refills the rank list, then tells the rank sub-panel when it exists,
         /// otherwise the rank panel itself.
         /// </summary>
         public void M2C_GetRank(ProtocolBase protocol)
         {
             M2C_GetRank recvparam = new M2C_GetRank();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_Ranks.Clear();
             foreach (DB_RANK_DATA _data in recvparam.Ranks)
             {
                 GData.PlayerParams.m_Ranks.Add(_data);
             }
              
            if (m_MainScreenControll.m_VestigesWndControll != null && m_MainScreenControll.m_VestigesWndControll.m_RankControl != null)
            {
                if (m_MainScreenControll.m_VestigesWndControll.m_RankControl.m_RankSubControl != null)
                {
                    m_MainScreenControll.m_VestigesWndControll.m_RankControl.m_RankSubControl.RankChangeResponse(recvparam.RankType);
                }

                else
                {
                     m_MainScreenControll.m_VestigesWndControll.m_RankControl.GetRankResponse(recvparam.RankType);
                }
            }
         }

         /// <summary>
         /// Applies an item use. The used item's ItemID is read before any returned items overwrite
         /// entries, and stays 0 when the uid is not held. Hero, item and friend limits are set to
         /// the server values.
         /// </summary>
         public void M2C_UseItem(ProtocolBase protocol)
         {
             M2C_UseItem recvparam = new M2C_UseItem();
             recvparam.Unpack(protocol.Data);

             uint itemId = 0;
             if (GData.PlayerParams.m_Items.ContainsKey(recvparam.ItemUID))
             {
                 itemId = GData.PlayerParams.m_Items[recvparam.ItemUID].ItemID;
             }

             GData.PlayerParams.LoadResources(recvparam.Resource);
             GData.PlayerParams.LoadPoints(recvparam.Point);

             GData.PlayerParams.m_nHeroLimit = recvparam.HeroLimit;
             GData.PlayerParams.m_nItemLimit = recvparam.ItemLimit;
             GData.PlayerParams.m_nFriendLimitEx = recvparam.FriendLimitEx;
             foreach (DB_ITEM_DATA item in recvparam.GetItems)
             {
                 GData.PlayerParams.m_Items.Remove(item.UniqID);
                 GData.PlayerParams.m_Items.Add(item.UniqID, item);
             }

             foreach (DB_HERO_DATA hero in recvparam.GetHeros)
             {
                 GData.PlayerParams.m_Heros.Remove(hero.uniqID);
                 GData.PlayerParams.m_Heros.Add(hero.uniqID, hero);
             }

             // The hero window's item list takes precedence; the shop only receives the item id,
             // without nResult.
             if (m_MainScreenControll.m_HeroWndControl != null && m_MainScreenControll.m_HeroWndControl.m_ItemListControl != null)
             {
                 m_MainScreenControll.m_HeroWndControl.m_ItemListControl.UseItemResponse(itemId, recvparam.nResult);
             }
             else if (m_MainScreenControll.m_ShopWndControll != null)
             {
                 m_MainScreenControll.m_ShopWndControll.UseItemResponse(itemId);
             }
             m_MainScreenControll.UpdatePlayer();
         }

         /// <summary>
         /// Stores the vestiges and item ids and asks the vestiges window, if open, to open its
         /// rank view.
         /// </summary>
         public void M2C_GetActivityRankData(ProtocolBase protocol)
         {
             M2C_GetActivityRankData recvparam = new M2C_GetActivityRankData();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_ActivityVestigesID = recvparam.VestigesID;
             GData.PlayerParams.m_ActivityItemID = recvparam.ItemID;

            if (m_MainScreenControll.m_VestigesWndControll != null)
            {
                m_MainScreenControll.m_VestigesWndControll.RankOpen();
            }
         }

         /// <summary>
         /// Records the market id in m_ItemChanges once when that market entry's type is ITEM or
         /// HERO; other types and unknown market ids are not recorded. The entry sent as DelItem is
         /// written back under its id, the reward deltas are applied, and new items and heroes are
         /// added only when not held.
         /// </summary>
         public void M2C_ItemChange(ProtocolBase protocol)
         {
            // 道具兑取回调
             M2C_ItemChange recvparam = new M2C_ItemChange();
             recvparam.Unpack(protocol.Data);
            
            // 新的道具兑换添加更新消息
             _MARKETDATA_ _data = _GAMEDATA_<uint, _MARKETDATA_>.GetData(recvparam.MarketID);
             if (_data != null)
             {
                 if(((_MARKETDATA_.AwardType)_data.Type == _MARKETDATA_.AwardType.ITEM)
                     ||((_MARKETDATA_.AwardType)_data.Type == _MARKETDATA_.AwardType.HERO)
                     )
                 {
                     if(!GData.PlayerParams.m_ItemChanges.Contains(_data.id))
                     {
                         GData.PlayerParams.m_ItemChanges.Add(_data.id);
                     }
                 }
             }

             GData.PlayerParams.m_Items.Remove(recvparam.DelItem.UniqID);
             GData.PlayerParams.m_Items.Add(recvparam.DelItem.UniqID, recvparam.DelItem);

             GData.PlayerParams.m_lMoney += recvparam.Money;
             GData.PlayerParams.AddReputation(recvparam.Reputation);
             GData.PlayerParams.AddFreePoints(recvparam.FreePoint);
             GData.PlayerParams.AddExp(recvparam.Exp);            
             GData.PlayerParams.AddEnergy(recvparam.AP);

             foreach (DB_ITEM_DATA item in recvparam.Item)
             {
                 if (!GData.PlayerParams.m_Items.ContainsKey(item.UniqID))
                 {
                     GData.PlayerParams.m_Items.Add(item.UniqID, item);
                 }
             }

             foreach (DB_HERO_DATA hero in recvparam.Hero)
             {
                 if (!GData.PlayerParams.m_Heros.ContainsKey(hero.uniqID))
                 {
                     GData.PlayerParams.m_Heros.Add(hero.uniqID, hero);
                 }
             }

             m_MainScreenControll.UpdatePlayer();
             m_MainScreenControll.SetNewAwardIcon();

             if (m_MainScreenControll.m_SetWndControll != null && m_MainScreenControll.m_SetWndControll.m_ItemChangeControl != null)
             {
                m_MainScreenControll.m_SetWndControll.m_ItemChangeControl.GetAwardResponse(recvparam);
             }
         }

         /// <summary>
         /// Clears then refills m_ItemChanges, skipping repeats, so ids 4, 4, 9 leave two entries.
         /// </summary>
         public void M2C_UpdateItemChange(ProtocolBase protocol)
         {
             M2C_UpdateItemChange recvparam = new M2C_UpdateItemChange();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_ItemChanges.Clear();
             foreach (uint id in recvparam.ItemChanges)
             {
                 if (!GData.PlayerParams.m_ItemChanges.Contains(id))
                 {
                     GData.PlayerParams.m_ItemChanges.Add(id);
                 }
             }
         }

         /// <summary>
         /// Replaces the world boss state, loads points and refreshes the bar before the point
         /// panel's resume response.
         /// </summary>
         public void M2C_WorldBossResume(ProtocolBase protocol)
         {
             M2C_WorldBossResume recvparam = new M2C_WorldBossResume();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_WorldBoss = recvparam.WorldBoss;
             GData.PlayerParams.LoadPoints(recvparam.UpdatePoint);
             m_MainScreenControll.UpdatePlayer();


             if (m_MainScreenControll.m_VestigesWndControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll != null)
             {
                 m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll.WorldBossResumeResponse();
             }
         }

         /// <summary>
         /// Same reward application as the other award handlers; the rank award panel is told only
         /// when the whole chain under the vestiges window exists.
         /// </summary>
         public void M2C_GetActivityRankAward(ProtocolBase protocol)
         {
             M2C_GetActivityRankAward recvparam = new M2C_GetActivityRankAward();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_lMoney += recvparam.Money;
             GData.PlayerParams.AddReputation(recvparam.Reputation);
             GData.PlayerParams.AddFreePoints(recvparam.FreePoint);
             GData.PlayerParams.AddExp(recvparam.Exp);
             GData.PlayerParams.AddEnergy(recvparam.AP);

             foreach (DB_ITEM_DATA item in recvparam.Item)
             {
                 if (!GData.PlayerParams.m_Items.ContainsKey(item.UniqID))
                 {
                     GData.PlayerParams.m_Items.Add(item.UniqID, item);
                 }
             }

             foreach (DB_HERO_DATA hero in recvparam.Hero)
             {
                 if (!GData.PlayerParams.m_Heros.ContainsKey(hero.uniqID))
                 {
                     GData.PlayerParams.m_Heros.Add(hero.uniqID, hero);
                 }
             }

             m_MainScreenControll.UpdatePlayer();
             m_MainScreenControll.SetNewAwardIcon();

             if (m_MainScreenControll.m_VestigesWndControll != null && 
                 m_MainScreenControll.m_VestigesWndControll.m_RankControl != null && 
                 m_MainScreenControll.m_VestigesWndControll.m_RankControl.m_RankSubControl != null && 
                 m_MainScreenControll.m_VestigesWndControll.m_RankControl.m_RankSubControl.m_RankAwardControl != null)
             {
                 m_MainScreenControll.m_VestigesWndControll.m_RankControl.m_RankSubControl.m_RankAwardControl.AwardGetResponse(recvparam);
             }
         }

         /// <summary>
         /// Stores the PVP record and calls SetPVP. When the vestiges map is open, it moves to the
         /// PVP scene if another scene is showing, or otherwise refreshes the PVP window's data.
         /// </summary>
         public void M2C_GetSelfPVP(ProtocolBase protocol)
         {
             M2C_GetSelfPVP recvparam = new M2C_GetSelfPVP();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_PVP = recvparam.PVPData;
             GData.PlayerParams.SetPVP();

             if (m_MainScreenControll.m_VestigesWndControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll != null)
             {
                 if (m_MainScreenControll.m_VestigesWndControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_NowScene != VestigesMapControll.Scene.PVP)
                 {
                     m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.GoToPVP();
                 }
                 else if (m_MainScreenControll.m_VestigesWndControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll != null && m_MainScreenControll.m_VestigesWndControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl != null)
                 {
                     m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.SetPVPData();
                 }
             }
         }

         /// <summary>
         /// Stores the player's own PVP record, rebuilds the rival list from scratch and tells the
         /// PVP window.
         /// </summary>
         public void M2C_GetRivals(ProtocolBase protocol)
         {
             M2C_GetRivals recvparam = new M2C_GetRivals();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_PVP = recvparam.Self;
             GData.PlayerParams.SetPVP();

             GData.PlayerParams.m_PVPRivals.Clear();
             foreach (DB_PVP_DATA pvp in recvparam.Rivals)
             {
                 GData.PlayerParams.m_PVPRivals.Add(pvp);
             }

             if (m_MainScreenControll.m_VestigesWndControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl != null)
             {
                 m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.BattleResponse();
             }
         }

         /// <summary>
         /// Stores the PVP record, then looks for the defence panel in three places: directly under
         /// the PVP window, under the rival panel, then under the record panel. Only the first one
         /// found is told.
         /// </summary>
         public void M2C_PVPTeam(ProtocolBase protocol)
         {
             M2C_PVPTeam recvparam = new M2C_PVPTeam();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_PVP = recvparam.Self;
             GData.PlayerParams.SetPVP();

             if (m_MainScreenControll.m_VestigesWndControll != null 
                 && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll != null
                 && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl != null
                 && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPDefControl != null)
             {
                 m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPDefControl.SelectHeroRespons();
             }
             else if (m_MainScreenControll.m_VestigesWndControll != null
                 && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll != null
                 && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl != null
                 && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPRivalControl != null 
                 && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPRivalControl.m_PVPDefControl != null)
             {
                 m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPRivalControl.m_PVPDefControl.SelectHeroRespons();
             }
             else if (m_MainScreenControll.m_VestigesWndControll != null
                 && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll != null
                 && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl != null
                 && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPRecordControl != null 
                 && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPRecordControl.m_PVPDefControl != null)
             {
                 m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPRecordControl.m_PVPDefControl.SelectHeroRespons();
             }
         }

         /// <summary>
         /// Stores the player's PVP record, applies the reward deltas and adds only unheld items
         /// and heroes before telling the PVP award panel.
         /// </summary>
         public void M2C_PVPAward(ProtocolBase protocol)
         {
             M2C_PVPAward recvparam = new M2C_PVPAward();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_PVP = recvparam.Self;

             GData.PlayerParams.m_lMoney += recvparam.Money;
             GData.PlayerParams.AddReputation(recvparam.Reputation);
             GData.PlayerParams.AddFreePoints(recvparam.FreePoint);
             GData.PlayerParams.AddExp(recvparam.Exp);
             GData.PlayerParams.AddEnergy(recvparam.AP);

             foreach (DB_ITEM_DATA item in recvparam.Item)
             {
                 if (!GData.PlayerParams.m_Items.ContainsKey(item.UniqID))
                 {
                     GData.PlayerParams.m_Items.Add(item.UniqID, item);
                 }
             }

             foreach (DB_HERO_DATA hero in recvparam.Hero)
             {
                 if (!GData.PlayerParams.m_Heros.ContainsKey(hero.uniqID))
                 {
                     GData.PlayerParams.m_Heros.Add(hero.uniqID, hero);
                 }
             }

             m_MainScreenControll.UpdatePlayer();
             m_MainScreenControll.SetNewAwardIcon();

             if (m_MainScreenControll.m_VestigesWndControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl != null && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPAwardControl != null)
             {
                 m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPAwardControl.AwardGetResponse(recvparam);
             }
         }

         /// <summary>
         /// Stores the PVP record and overwrites the whole flag word with the server's value.
         /// </summary>
         public void M2C_PVPFinish(ProtocolBase protocol)
         {
             M2C_PVPFinish recvparam = new M2C_PVPFinish();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_PVP = recvparam.PVP;
             GData.PlayerParams.SetPVP();

             GData.PlayerParams.m_uFlag = recvparam.flag;
         }

         /// <summary>
         /// Rebuilds the PVP record list from scratch before the PVP window redraws it.
         /// </summary>
         public void M2C_PVPRecord(ProtocolBase protocol)
         {
             M2C_PVPRecord recvparam = new M2C_PVPRecord();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_PVPRecords.Clear();
             foreach (DB_PVP_RECORD record in recvparam.Records)
             {
                 GData.PlayerParams.m_PVPRecords.Add(record);
             }

             if (m_MainScreenControll.m_VestigesWndControll != null 
                 && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll != null 
                 && m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl != null)
             {
                 m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.RecordResponse();
             }
         }

         /// <summary>
         /// The shop data goes only to the guild window when it is open.
         /// </summary>
         public void M2C_GetGuildShop(ProtocolBase protocol)
         {
            // 请求公会商店信息回调
             M2C_GetGuildShop _recv = new M2C_GetGuildShop();
             _recv.Unpack(protocol.Data);
             if (UIBase<GuildControll>.Self != null)
             {
                 UIBase<GuildControll>.Self.OnGetGuidShopSuccess(_recv);
             }
         }

         /// <summary>
         /// Writes back every returned item and hero, refreshes the bar and award icon, then tells
         /// the selected shop row, if any.
         /// </summary>
         public void M2C_BuyGuildShop(ProtocolBase protocol)
         {
            // 购买公会商店物品回调
             M2C_BuyGuildShop _recv = new M2C_BuyGuildShop();
             _recv.Unpack(protocol.Data);

             foreach (DB_ITEM_DATA item in _recv.itemList)
             {
                 GData.PlayerParams.m_Items.Remove(item.UniqID);
                 GData.PlayerParams.m_Items.Add(item.UniqID, item);
             }


             foreach (DB_HERO_DATA hero in _recv.heroList)
             {
                 GData.PlayerParams.m_Heros.Remove(hero.uniqID);
                 GData.PlayerParams.m_Heros.Add(hero.uniqID, hero);
             }

             m_MainScreenControll.UpdatePlayer();
             m_MainScreenControll.SetNewAwardIcon();

            GuildShopItem item_back = GuildShopItem.CurrentSelect;

            if (item_back != null)
            {
                item_back.OnBuyGuildShopSuccess(_recv);
            }
         }

         /// <summary>
         /// Writes back the returned items, refreshes the bar and award icon, then tells the member
         /// window when it is open.
         /// </summary>
         public void M2C_WorshipMember(ProtocolBase protocol)
         {
             M2C_WorshipMember _recv = new M2C_WorshipMember();
             _recv.Unpack(protocol.Data);

             foreach (DB_ITEM_DATA item in _recv.itemList)
             {
                 GData.PlayerParams.m_Items.Remove(item.UniqID);
                 GData.PlayerParams.m_Items.Add(item.UniqID, item);
             }

             m_MainScreenControll.UpdatePlayer();
             m_MainScreenControll.SetNewAwardIcon();

            if (MemberWnd.Self != null)
            {
                MemberWnd.Self.OnWorshipSuccess(_recv);
            }
         }

         /// <summary>
         /// Writes back the returned items; with no hero window open, a debug line is logged
         /// instead of a refresh.
         /// </summary>
         public void M2C_RefreshItemList(ProtocolBase protocol)
         {
             M2C_RefreshItemList _recv = new M2C_RefreshItemList();
             _recv.Unpack(protocol.Data);

             foreach (DB_ITEM_DATA item in _recv.itemList)
             {
                 GData.PlayerParams.m_Items.Remove(item.UniqID);
                 GData.PlayerParams.m_Items.Add(item.UniqID, item);
             }

             m_MainScreenControll.UpdatePlayer();
             m_MainScreenControll.SetNewAwardIcon();
            if (m_MainScreenControll.m_HeroWndControl != null)
            {
                m_MainScreenControll.m_HeroWndControl.OnRefreshItemSuccess();
            }
            else
            {
                Debug.Log("DEV01: Get null");
            }
         }

         /// <summary>
         /// Replaces the shop list with a new List built from the received array and stores
         /// NextTime, a tick count, as m_NextTime.
         /// </summary>
         public void M2C_GetItemShop(ProtocolBase protocol)
         {
            // 获取道具商店数据回调
             M2C_GetItemShop _recv = new M2C_GetItemShop();
             _recv.Unpack(protocol.Data);

             GData.PlayerParams.m_ItemShops.Clear();
             GData.PlayerParams.m_ItemShops = _recv.ItemShops.ToList();
             GData.PlayerParams.m_NextTime = new DateTime(_recv.NextTime);

            if (m_MainScreenControll.m_ShopWndControll != null)
            {
                m_MainScreenControll.m_ShopWndControll.ItemShopResponse();
            }
         }
         
         /// <summary>
         /// Loads resources and points, writes back items and heroes, and passes only the shop
         /// entry to the item shop panel.
         /// </summary>
         public void M2C_BuyItemShop(ProtocolBase protocol)
         {
            // 购买道具商店物品回调
             M2C_BuyItemShop _recv = new M2C_BuyItemShop();
             _recv.Unpack(protocol.Data);
             
             GData.PlayerParams.LoadResources(_recv.Resource);
             GData.PlayerParams.LoadPoints(_recv.Points);

             foreach (DB_ITEM_DATA item in _recv.Items)
             {
                 GData.PlayerParams.m_Items.Remove(item.UniqID);
                 GData.PlayerParams.m_Items.Add(item.UniqID, item);
             }

             foreach (DB_HERO_DATA hero in _recv.Heros)
             {
                 GData.PlayerParams.m_Heros.Remove(hero.uniqID);
                 GData.PlayerParams.m_Heros.Add(hero.uniqID, hero);
             }

             m_MainScreenControll.UpdatePlayer();
             m_MainScreenControll.SetNewAwardIcon();

            if (m_MainScreenControll.m_ShopWndControll != null && m_MainScreenControll.m_ShopWndControll.m_ItemShopControl != null)
            {
                m_MainScreenControll.m_ShopWndControll.m_ItemShopControl.BuyItemResponse(_recv.ShopData);
            }
         }
         #endregion
         /// <summary>
         /// Loads points and resources and stores the new index and its update time in ticks. The
         /// byte cast keeps only the low 8 bits of nNewIndex, e.g. 3 stays 3 and 258 becomes 2.
         /// </summary>
         public void M2C_CrystalChange(ProtocolBase protocol)
         {
             M2C_CrystalChange recvparam = new M2C_CrystalChange();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.LoadPoints(recvparam.Points);
             GData.PlayerParams.LoadResources(recvparam.Resources);
             GData.PlayerParams.m_cGoldFinger = (byte)recvparam.nNewIndex;
             GData.PlayerParams.m_GoldFingerTime = new System.DateTime( recvparam.lUpdateTime );
             m_MainScreenControll.m_NeedLoadSelfData = true;
            if (m_MainScreenControll.m_ShopWndControll != null && m_MainScreenControll.m_ShopWndControll.m_CrystalChangeControll != null)
            {
                m_MainScreenControll.m_ShopWndControll.m_CrystalChangeControll.ShowResult(recvparam);
            }
         }

         /// <summary>
         /// Records points, deposited products and the VIP end in ticks, refreshes the bar and the
         /// buy panel, and closes the loading overlay last.
         /// </summary>
         public void M2C_CheckIfPurchaseFinishedForCN(ProtocolBase protocol)
         {
             M2C_CheckIfPurchaseFinishedForCN recvparam = new M2C_CheckIfPurchaseFinishedForCN();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.LoadPoints(recvparam.pointData);

             foreach (string product in recvparam.pDeposited)
             {
                 GData.PlayerParams.m_DepositedIAB.Add(product);
             }

             GData.PlayerParams.m_VipTime = new System.DateTime(recvparam.lVipTime);
             m_MainScreenControll.UpdatePlayer();
            m_MainScreenControll.m_ShopWndControll.m_BuyPointControll.UpdateDeposited();
             NowLoading.DestroyNowLoading();
         }

         /// <summary>
         /// Applies the mail's rewards, adds only unheld items and heroes, then marks the mail's
         /// items as taken. The receive panel is refreshed through LockMailResponse, and string
         /// entry 723 is shown only when the mail id was found.
         /// </summary>
         public void M2C_GetMailItem(ProtocolBase protocol)
         {
             M2C_GetMailItem recvparam = new M2C_GetMailItem();
             recvparam.Unpack(protocol.Data);

             GData.PlayerParams.m_lMoney += recvparam.Money;
             GData.PlayerParams.AddReputation(recvparam.Reputation);
             GData.PlayerParams.AddFreePoints(recvparam.FreePoint);
             GData.PlayerParams.AddExp(recvparam.Exp);
             GData.PlayerParams.AddEnergy(recvparam.AP);

             foreach (DB_ITEM_DATA item in recvparam.Item)
             {
                 if (!GData.PlayerParams.m_Items.ContainsKey(item.UniqID))
                 {
                     GData.PlayerParams.m_Items.Add(item.UniqID, item);
                 }
             }

             foreach (DB_HERO_DATA hero in recvparam.Hero)
             {
                 if (!GData.PlayerParams.m_Heros.ContainsKey(hero.uniqID))
                 {
                     GData.PlayerParams.m_Heros.Add(hero.uniqID, hero);
                 }
             }

             m_MainScreenControll.UpdatePlayer();

             M2C_DB_MAIL_DATA _data = new M2C_DB_MAIL_DATA();
             if (GData.PlayerParams.m_Mails.TryGetValue(recvparam.lMailID, out _data))
             {
                 _data.SetGetItem(true);

                 if (m_MainScreenControll.m_FriendWndControll != null
                     && m_MainScreenControll.m_FriendWndControll.m_ReceiveMailControll != null)
                 {
                     m_MainScreenControll.m_FriendWndControll.m_ReceiveMailControll.LockMailResponse(_data);
                 }


                 CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(723).pString, null, null);
             }
         }

         /// <summary>
         /// Passes the single achievement to UpdateAchievement.
         /// </summary>
         public void M2C_UpdateAchievement(ProtocolBase protocol)
         {
             M2C_UpdateAchievement recvparam = new M2C_UpdateAchievement();
             recvparam.Unpack(protocol.Data);
             
             GData.PlayerParams.UpdateAchievement(recvparam.achievement);
         }

         /// <summary>
         /// Applies each achievement in order through UpdateAchievement.
         /// </summary>
         public void M2C_Achievements(ProtocolBase protocol)
         {
             M2C_Achievements recvparam = new M2C_Achievements();
             recvparam.Unpack(protocol.Data);

             foreach (DB_ACHIEVEMENT_DATA _data in recvparam.achievements)
             {
                GData.PlayerParams.UpdateAchievement(_data);
             }
         }

         /// <summary>
         /// Adds only unheld bonus items, then passes the result to the achievement panel under the
         /// vestiges map.
         /// </summary>
         public void M2C_GetAchievementBonus(ProtocolBase protocol)
         {
             M2C_GetAchievementBonus recvparam = new M2C_GetAchievementBonus();
             recvparam.Unpack(protocol.Data);

             foreach (DB_ITEM_DATA _data in recvparam.item)
             {
                 if (!GData.PlayerParams.m_Items.ContainsKey(_data.UniqID))
                 {
                     GData.PlayerParams.m_Items.Add(_data.UniqID, _data);
                 }
             }

             if (m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_AchievementWndControl != null)
             {
                 m_MainScreenControll.m_VestigesWndControll.m_VestigesMapControll.m_AchievementWndControl.GetBonusResult(recvparam);
             }
         }
        #endregion
        #region <工具>
        /// <summary>
        /// Instantiates the prefab loaded from THSGUIEx/MainScreen/MainScreen and parents it under
        /// GData.m_MainPanel. If the panel is null or the instance is not a GameObject, the as-cast
        /// gives null, nothing is parented and m_MainScreenControll keeps its previous value.
        /// </summary>
        public void ShowMainScreen()
        {
            GameObject pMainScreen = UnityEngine.Object.Instantiate(GData.dataLoadManager.LoadObject("THSGUIEx/MainScreen/MainScreen")) as GameObject;
            if (GData.m_MainPanel != null && pMainScreen != null)
            {
                // Assigning transform.parent keeps the world position; the controller is taken
                // from the root of the new instance.
                pMainScreen.transform.parent = GData.m_MainPanel.transform;
                m_MainScreenControll = pMainScreen.GetComponent<MainScreenControll>();
            }
        }



        /// <summary>
        /// Formats with an empty argument array, so the entry's text is used unchanged.
        /// </summary>
        public void SendNote( uint uStringID )
        {
            SendNote(uStringID, new object[0]);
        }

        /// <summary>
        /// Looks up string entry uStringID and returns without a log line when it is not in the
        /// table. With null or empty objs the text is used as is, so braces in it are never parsed;
        /// otherwise it goes through string.Format, e.g. "{0} gold" with 5 gives "5 gold".
        /// </summary>
        public void SendNote( uint uStringID, object[] objs )
        {
            _STRINGDATA_ stringData = _GAMEDATA_<uint, _STRINGDATA_>.GetData(uStringID);
            if( stringData == null )
            {
                return;
            }
            string pMsg = string.Empty;
            if( objs == null || objs.Length <= 0 )
            {
                pMsg = stringData.pString;
            }
            else
            {
                pMsg = string.Format(stringData.pString, objs);
            }
            SendNote(pMsg);
        }

        /// <summary>
        /// Final step of every SendNote overload: it only writes the message to the Unity log,
        /// after a "System msg : " prefix.
        /// </summary>
        public void SendNote( string pMsg )
        {
            Debug.Log("System msg : " + pMsg); 
        }
        #endregion
    } 
}
