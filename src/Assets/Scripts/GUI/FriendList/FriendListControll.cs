/*
 * Runs the friend list screen. Open builds one row per friend from player data, then slides the
 * title and rows in from the left using staggered coroutines. Leave slides them back out, then
 * either reopens the friend window or asks the main screen to load a named window. m_NowScene
 * records which sub-panel is in front, so ChangeScene and TouchBack close the right one first. Row
 * clicks open the message panel and wire its callbacks to methods here, which post packets; the
 * matching public Response methods refresh rows and clear m_MenuLock, the flag that makes most
 * actions return early while an animation or request is pending.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using FY.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.Tasks.Base;
using TELRELIN.NetworkTasks;
public class FriendListControll : MonoBehaviour
{
    #region 场景物件
    /// <summary>
    /// Which sub-panel is in front. ChangeScene does nothing for DETAIL and TIP, so the screen
    /// cannot be left while those are open.
    /// </summary>
    public enum Scene
    {
        MAIN,
        MSG,
        DETAIL,
        TIP,
        ORDER
    };
    public GameObject m_ListTitle = null;
    public GameObject m_ListMenu = null;
    public GameObject m_ListOrder = null;
    public Transform m_ListGrid = null;
    /// <summary>
    /// Delay in seconds added per row position, so rows start their slides one after another.
    /// </summary>
    public float m_MoveTimeDelta = 0.05f;
    /// <summary>
    /// Used as the duration in seconds of every slide, not as a speed: each coroutine computes
    /// fFactor = elapsed / m_MoveSpeed.
    /// </summary>
    public float m_MoveSpeed = 0.1f;
    public UIPanel m_ListPanel = null;
    public UIDraggablePanel m_ListDragPanel = null;
    public Order m_Order = null;
    public UILabel m_FriendNumber = null;
    [HideInInspector]
    public FriendWndControll m_FriendWndControll = null;
    public FriendMessageControll m_FriendMessageControll = null;
    public HeroDetail m_HeroDetail = null;
    /// <summary>
    /// Title position captured in Init before the -750 offset; TitleOpen lerps back to it,
    /// TitleLeavel lerps away from it and Resume restores it.
    /// </summary>
    private Vector3 m_ListTitleStartPos = Vector3.zero;
    /// <summary>
    /// Set while a leave animation or a network request is pending. It is cleared by a response, by
    /// DelectCancel, by OnTimeout or at the end of TitleLeavel.
    /// </summary>
    private bool m_MenuLock = false;
    private List<FriendSet> m_FriendList = new List<FriendSet>();
    /// <summary>
    /// Holds the id chosen in FriendDelect until DelectEnter runs, because the confirm callback
    /// takes no arguments.
    /// </summary>
    private string m_DelectFriendID = string.Empty;
    /// <summary>
    /// The row whose click opened the message panel; FriendLockResponse refreshes this row.
    /// </summary>
    private FriendSet m_NowFriend = null;
    [HideInInspector]
    public MainScreenControll m_MainScreenControll;
    public Scene m_NowScene = Scene.MAIN;
    #endregion
    /// <summary>
    /// Closes the open sub-panel when needed, then starts the leave animation toward NextWnd.
    /// </summary>
    public void ChangeScene(string NextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave(NextWnd);
                break;
            case Scene.MSG:
                FriendMsgClose();
                Leave(NextWnd);
                break;
            case Scene.ORDER:
                m_Order.Back();
                Leave(NextWnd);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Back input closes the sub-panel in front; only from MAIN does it leave the whole screen.
    /// </summary>
    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Back();
                break;
            case Scene.MSG:
                FriendMsgClose();
                break;
            case Scene.DETAIL:
                m_HeroDetail.Back();
                break;
            case Scene.ORDER:
                m_Order.Back();
                break;
            default:
                break;
        }
    }
    #region 场景初始化
    private void Init()
    {
        // Captures the resting position before shifting the title 750 units left, so TitleOpen can
        // slide it back in from off screen.
        m_ListTitleStartPos = m_ListTitle.transform.position;
        m_ListTitle.transform.position += new Vector3(-750.0f, 0.0f, 0.0f);
        m_ListTitle.SetActive(true);
        m_ListMenu.SetActive(true);
        m_ListOrder.SetActive(true);
        m_FriendNumber.transform.parent.gameObject.SetActive(true);
        // Fills a string-table format with the current friend count and the friend limit.
        m_FriendNumber.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(36).pString, GData.PlayerParams.m_Friends.Count,
            GData.PlayerParams.GetFriendLimit());
    }

    /// <summary>
    /// Hides the list chrome and puts rows and title back at their resting x. The next Open
    /// therefore starts from the normal layout before applying its own offsets.
    /// </summary>
    private void Resume()
    {
        m_ListTitle.SetActive(false);
        m_ListMenu.SetActive(false);
        m_ListOrder.SetActive(false);
        m_FriendNumber.transform.parent.gameObject.SetActive(false);
        foreach (FriendSet _FriendSet in m_FriendList)
        {
            _FriendSet.gameObject.transform.localPosition = new Vector3(
                0.0f,
                _FriendSet.gameObject.transform.localPosition.y,
                _FriendSet.gameObject.transform.localPosition.z);
        }
        m_ListTitle.transform.position = m_ListTitleStartPos;
    }
    #endregion
    #region 场景物件进出
    public void Open()
    {
        m_NowScene = Scene.MAIN;
        Init();
        LoadFriend();
        foreach (FriendSet _FriendSet in m_FriendList)
        {
            // Parks each row 750 units left; MenuOpen slides it back to x = 0.
            _FriendSet.gameObject.transform.localPosition = new Vector3(-750.0f, 
                _FriendSet.gameObject.transform.localPosition.y,
                _FriendSet.gameObject.transform.localPosition.z);
        }

        StartCoroutine(TitleOpen());

        #region 显示5个
        // Rows are 165 units apart, so this gives the index of the first row in view. For example,
        // clipRange.y = -330 gives MinDisplay 2 and MaxDisplay 7. Rows 0–1 start at once, rows 2–6
        // wait 0–4 steps, and row 7 onward waits 5 steps.
        int MinDisplay = (int)(m_ListPanel.clipRange.y / -(165.0f));
        int MaxDisplay = (int)(m_ListPanel.clipRange.y / -(165.0f)) + 5;
        float DelayTime = 0.0f;
        for (int i = 0; i < m_FriendList.Count; ++i)
        {
            if (i < MinDisplay)
                DelayTime = m_MoveTimeDelta * 0;
            else if (i > MaxDisplay)
                DelayTime = m_MoveTimeDelta * 5;
            else
                DelayTime = m_MoveTimeDelta * (i - MinDisplay);
            // Each row runs its own coroutine, so the slides overlap according to their delays.
            StartCoroutine(MenuOpen(i, DelayTime));
        }
        #endregion
    }

    private void Leave(string NextWnd)
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;

        // With no rows, no MenuLeavel would ever reach index 0 to start the title, so the title is
        // started directly.
        if (m_FriendList.Count > 0)
        {
            #region 顯示5個
            int MinDisplay = (int)(m_ListPanel.clipRange.y / -(165.0f));
            int MaxDisplay = (int)(m_ListPanel.clipRange.y / -(165.0f)) + 5;
            float DelayTime = 0.0f;
            // Delays are mirrored from Open so rows leave bottom-up. With 5 or fewer rows the
            // delay is (Count-1-i) steps; for 3 rows, row 2 waits 0, row 1 waits 1 step and row 0
            // waits 2. When row 0 finishes, MenuLeavel starts TitleLeavel.
            for (int i = m_FriendList.Count - 1; i >= 0; --i)
            {
                if ((i < MinDisplay) && (m_FriendList.Count > 5))
                    DelayTime = m_MoveTimeDelta * 5;
                else if ((i > MaxDisplay) && (m_FriendList.Count > 5))
                    DelayTime = m_MoveTimeDelta * 0;
                else if (m_FriendList.Count > 5)
                    DelayTime = m_MoveTimeDelta * (MaxDisplay - i);
                else
                    DelayTime = m_MoveTimeDelta * (m_FriendList.Count - 1 - i);
                StartCoroutine(MenuLeavel(i, NextWnd, DelayTime));
            }
            #endregion
        }
        else
        {
            StartCoroutine(TitleLeavel(NextWnd));
        }
    }

    private void Back()
    {
        // "Back" is the sentinel that TitleLeavel checks to reopen the friend window instead of
        // loading a named window.
        Leave("Back");
    }
    #endregion
    #region 好友列表LOAD
    private void LoadFriend()
    {
        // Destroy only takes effect at the end of the frame, so DetachChildren also unparents the
        // old rows at once, leaving the grid empty for the new rows.
        m_FriendList.Clear();
        for (int i = 0; i < m_ListGrid.childCount; ++i)
        {
            Destroy(m_ListGrid.GetChild(i).gameObject);
        }
        m_ListGrid.DetachChildren();

        // Tracks the largest friend unique id, starting from the stored value, so the server is
        // updated only when a larger id appears.
        long MaxFriendID = GData.PlayerParams.m_lFriendNumber;
        List<M2C_DB_FRIEND_DATA> _DataList = GData.PlayerParams.GetFriendList();
        UnityEngine.Object _Object = Resources.Load("THSGUIEx/FriendWnd/Friend");
        for (int i = 0; i < _DataList.Count; ++i)
        {
            FriendSet _FriendSet = (Instantiate(_Object) as GameObject).GetComponent<FriendSet>();
            _FriendSet.gameObject.transform.parent = m_ListGrid;
            // Row i sits at y = -165*i, so row 3 is at -495. Open and Leave rely on this spacing
            // for their visible-row math.
            _FriendSet.gameObject.transform.localPosition = new Vector3(0.0f, -165.0f * i, 0.0f);
            _FriendSet.SetData(_DataList[i]);
            _FriendSet.m_ClickFunc = Click;
            _FriendSet.m_FriendLeader.m_ClickFunc = LeaderIconClick;
            m_FriendList.Add(_FriendSet);

            if (MaxFriendID < _DataList[i].lUniqueID)
                MaxFriendID = _DataList[i].lUniqueID;
        }

        // Posts the update only when some friend's id exceeded the stored number.
        if (MaxFriendID > GData.PlayerParams.m_lFriendNumber)
        {
            C2M_UpdateFriendNumber _Sender = new C2M_UpdateFriendNumber();
            _Sender.lFriendNumber = MaxFriendID;
            GData.PostMessage(TaskType.NetworkTask, 20006, (System.Object)_Sender);
        }
    }

    #region 好友列表物件事件
    /// <summary>
    /// A null friend is ignored. The lock is set and cleared within this call, so it only stops the
    /// panel from opening while another action holds the lock.
    /// </summary>
    private void Click(M2C_DB_FRIEND_DATA Friend, FriendSet NowFriend)
    {
        if (Friend != null)
        {
            if(m_MenuLock)
            {
                return;
            }
            m_MenuLock = true;
            m_NowScene = Scene.MSG;
            m_NowFriend = NowFriend;
            m_FriendMessageControll.SetData(Friend);
            m_FriendMessageControll.gameObject.SetActive(true);
            // Callbacks are reassigned on every open, so the panel always reports back to this
            // list.
            m_FriendMessageControll.m_Close = FriendMsgClose;
            m_FriendMessageControll.m_Detail = FriendLeaderDetailOpen;
            m_FriendMessageControll.m_FriendDelect = FriendDelect;
            m_FriendMessageControll.m_Lock = FriendLock;
            m_FriendMessageControll.m_SendEnergy = SendEnergy;
            m_FriendMessageControll.m_ReciveEnergy = ReciveEnergy;
            m_MenuLock = false;
        }
    }
    #endregion
    #region Msg
    /// <summary>
    /// 关闭好友讯息窗
    /// </summary>
    private void FriendMsgClose()
    {
        m_NowScene = Scene.MAIN;
        m_FriendMessageControll.gameObject.SetActive(false);
    }
    /// <summary>
    /// 代表 删除好友
    /// </summary>
    private void FriendDelect(M2C_DB_FRIEND_DATA Friend)
    {
        // The lock stays set through the confirmation dialog; DelectCancel or FriendDelectResponse
        // releases it.
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;
        m_NowScene = Scene.TIP;
        m_DelectFriendID = Friend.pFriendID;

        CommonAskWnd.CreateCommonYesNoWndWithNoTitle(_GAMEDATA_<uint, _STRINGDATA_>.GetData(21).pString,
            DelectEnter, DelectCancel);
    }

    /// <summary>
    /// Returns to the message panel and releases the lock taken in FriendDelect.
    /// </summary>
    private bool DelectCancel()
    {
        m_NowScene = Scene.MSG;
        m_MenuLock = false;
        return true;
    }

    /// <summary>
    /// Leaves the lock set; FriendDelectResponse releases it once the server answers.
    /// </summary>
    private bool DelectEnter()
    {
        C2M_DelFriend _Packet = new C2M_DelFriend();
        _Packet.pUserID = GData.PlayerParams.m_pInviteId;
        _Packet.pFriendID = m_DelectFriendID;
        NetworkTask.PostPacket(_Packet, this);
        return true;
    }

    /// <summary>
    /// Rebuilds every row because one was removed, snaps the scroll position back and refreshes the
    /// count label.
    /// </summary>
    public void FriendDelectResponse()
    {
        m_NowScene = Scene.MAIN;
        m_MenuLock = false;
        m_FriendMessageControll.gameObject.SetActive(false);
        LoadFriend();
        m_ListDragPanel.ResetPosition();
        m_FriendNumber.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(36).pString, GData.PlayerParams.m_Friends.Count,
            GData.PlayerParams.GetFriendLimit());
    }
    #endregion
    #region Detail
    /// <summary>
    /// Adapts the leader-icon click signature; only the hero data is used.
    /// </summary>
    private void LeaderIconClick(DB_HERO_DATA Hero, HeroSet NowHero)
    {
        FriendLeaderDetailOpen(Hero);
    }

    /// <summary>
    /// Hides the main camera and the message panel while the hero detail is shown.
    /// </summary>
    private void FriendLeaderDetailOpen(DB_HERO_DATA Hero)
    {
        //==============UI轉換==============//
        m_NowScene = Scene.DETAIL;
        m_HeroDetail.gameObject.SetActive(true);
        //==============設定資料==============//
        m_HeroDetail.SetData(Hero);
        m_HeroDetail.StartTextRun();
        m_HeroDetail.m_Close = FriendLeaderDetailClose;
        GData.m_CameraMain.gameObject.SetActive(false);
        m_FriendMessageControll.gameObject.SetActive(false);
    }

    /// <summary>
    /// Goes back to MAIN rather than MSG, because opening the detail hid the message panel.
    /// </summary>
    private void FriendLeaderDetailClose()
    {
        m_NowScene = Scene.MAIN;
        GData.m_CameraMain.gameObject.SetActive(true);
    }

    #endregion
    #region Lock
    /// <summary>
    /// The lock is held until FriendLockResponse arrives.
    /// </summary>
    private void FriendLock(M2C_DB_FRIEND_DATA Friend, bool IsLock)
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;
        C2M_LockFriend _Packet = new C2M_LockFriend();
        _Packet.FriendID = Friend.pFriendID;
        _Packet.IsLock = IsLock;
        NetworkTask.PostPacket(_Packet, this);
    }

    /// <summary>
    /// Reads the updated record from PlayerParams.m_Friends by id. If the id is not found, the
    /// panel and row keep their old data and the lock is still cleared.
    /// </summary>
    public void FriendLockResponse(string FriendID)
    {
        M2C_DB_FRIEND_DATA FriendData = new M2C_DB_FRIEND_DATA();
        if (GData.PlayerParams.m_Friends.TryGetValue(FriendID, out FriendData))
        {
            m_FriendMessageControll.SetData(FriendData);
            m_NowFriend.SetData(FriendData);
        }
        m_MenuLock = false;
    }

    #endregion
    #region APSend
    /// <summary>
    /// Sends energy from the player to one friend; the lock is held until SendEnergyResponse.
    /// </summary>
    private void SendEnergy(string FriendID)
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;
        C2M_SendEnergy _Packet = new C2M_SendEnergy();
        _Packet.pSenderID = GData.PlayerParams.m_pInviteId;
        _Packet.pReciverID = FriendID;
        NetworkTask.PostPacket(_Packet, this);
    }

    /// <summary>
    /// Updates the panel and the matching row found by friend id; if no row matches, only the panel
    /// changes.
    /// </summary>
    public void SendEnergyResponse(M2C_DB_FRIEND_DATA Friend)
    {
        m_FriendMessageControll.SetData(Friend);
        FriendSet _FriendSet = m_FriendList.Find(x => x.m_Friend.pFriendID == Friend.pFriendID);
        if (_FriendSet != null)
        {
            _FriendSet.SetData(Friend);
        }
        m_MenuLock = false;
    }

    /// <summary>
    /// Bulk send with only the sender id. The lock is released by APSendResponse.
    /// </summary>
    private void APSend()
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;
        C2M_SendEnergys _Packet = new C2M_SendEnergys();
        _Packet.pSenderID = GData.PlayerParams.m_pInviteId;
        NetworkTask.PostPacket(_Packet, this);
    }

    /// <summary>
    /// Re-reads every row's record from m_Friends, then shows a string-table hint.
    /// </summary>
    public void APSendResponse()
    {
        foreach (FriendSet _FriendSet in m_FriendList)
        {
            M2C_DB_FRIEND_DATA FriendData = null;
            if (GData.PlayerParams.m_Friends.TryGetValue(_FriendSet.m_Friend.pFriendID, out FriendData))
            {
                _FriendSet.SetData(FriendData);
            }
        }
        string HintString = _GAMEDATA_<uint, _STRINGDATA_>.GetData(551).pString;
        CommonAskWnd.CreateCommonAskWnd(string.Empty, HintString);
        m_MenuLock = false;
    }
    #endregion
    #region APReceive
    /// <summary>
    /// The player is the receiver and the chosen friend is the sender.
    /// </summary>
    private void ReciveEnergy(string FriendID)
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = false;
        C2M_ReciveEnergy _Packet = new C2M_ReciveEnergy();
        _Packet.pReciverID = GData.PlayerParams.m_pInviteId;
        _Packet.pSenderID = FriendID;
        NetworkTask.PostPacket(_Packet, this);
    }

    /// <summary>
    /// Same refresh as SendEnergyResponse: the panel, plus the row matched by friend id.
    /// </summary>
    public void ReciveEnergyResponse(M2C_DB_FRIEND_DATA Friend)
    {
        m_FriendMessageControll.SetData(Friend);
        FriendSet _FriendSet = m_FriendList.Find(x => x.m_Friend.pFriendID == Friend.pFriendID);
        if (_FriendSet != null)
        {
            _FriendSet.SetData(Friend);
        }
        m_MenuLock = false;
    }

    /// <summary>
    /// Bulk receive with only the receiver id; APReciveResponse refreshes the rows.
    /// </summary>
    private void APRecive()
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = false;
        C2M_ReciveEnergys _Packet = new C2M_ReciveEnergys();
        _Packet.pReciverID = GData.PlayerParams.m_pInviteId;
        NetworkTask.PostPacket(_Packet, this);
    }

    /// <summary>
    /// Refreshes each row from m_Friends; rows whose id is missing keep their old data.
    /// </summary>
    public void APReciveResponse()
    {
        foreach(FriendSet _FriendSet in m_FriendList)
        {
            M2C_DB_FRIEND_DATA FriendData = null;
            if (GData.PlayerParams.m_Friends.TryGetValue(_FriendSet.m_Friend.pFriendID, out FriendData))
            {
                _FriendSet.SetData(FriendData);
            }
        }
        string HintString = _GAMEDATA_<uint, _STRINGDATA_>.GetData(550).pString;
        CommonAskWnd.CreateCommonAskWnd(string.Empty, HintString);
        m_MenuLock = false;
    }
    #endregion
    #region Order
    /// <summary>
    /// 代表 開啟排序
    /// </summary>
    private void OrderOpen()
    {
        // Hooks the sort panel's update and close callbacks before showing it.
        m_NowScene = Scene.ORDER;
        m_Order.m_UpdateFunc = FriendUpdate;
        m_Order.m_CloseFunc = OrderClose;
        m_Order.SetButtonSprite();
        m_Order.gameObject.SetActive(true);
    }

    private void OrderClose()
    {
        m_NowScene = Scene.MAIN;
    }

    /// <summary>
    /// Reapplies the list returned by GetFriendList to the existing rows in order, index by index,
    /// without rebuilding them. If the counts differ, nothing is updated.
    /// </summary>
    private void FriendUpdate()
    {
        List<M2C_DB_FRIEND_DATA> DataList = GData.PlayerParams.GetFriendList();
        if (DataList.Count == m_FriendList.Count)
        {
            for (int i = 0; i < DataList.Count; ++i)
            {
                m_FriendList[i].SetData(DataList[i]);
            }
        }
    }
    #endregion
    #endregion
    #region Tip
    /// <summary>
    /// Only clears the lock; the scene and the open panels are left as they are.
    /// </summary>
    private void OnTimeout()
    {
        m_MenuLock = false;
    }
    #endregion
    #region 場景動畫
    /// <summary>
    /// Lerps the title from 750 units left to its start over m_MoveSpeed seconds. The final
    /// assignment snaps it exactly, because the loop exits before the factor reaches 1.
    /// </summary>
    IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-750.0f, 0.0f, 0.0f);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_ListTitle.transform.position = Vector3.Lerp(
                m_ListTitleStartPos + TitleMoveDis,
                m_ListTitleStartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_ListTitle.transform.position = m_ListTitleStartPos;
        yield break;
    }

    IEnumerator MenuOpen(int Index, float DelayTime)
    {
        // Waits the stagger delay computed in Open before moving.
        yield return new WaitForSeconds(DelayTime);

        Vector3 MovDis = new Vector3(-750.0f, 0.0f, 0.0f);
        // The target is x = 0, whatever x the row has now.
        Vector3 StartPos = new Vector3(0,
            m_FriendList[Index].gameObject.transform.localPosition.y,
            m_FriendList[Index].gameObject.transform.localPosition.z);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_FriendList[Index].gameObject.transform.localPosition = Vector3.Lerp(
                StartPos + MovDis, StartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_FriendList[Index].gameObject.transform.localPosition = StartPos;
        // Runs at the end of every row's slide, so it never runs when the list is empty.
        m_MainScreenControll.TransparentMark.SetActive(false);
        yield break;
    }

    /// <summary>
    /// Slides the title out, restores the layout and releases the lock, then hands off to the next
    /// window.
    /// </summary>
    IEnumerator TitleLeavel(string NextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750.0f, 0.0f, 0.0f);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_ListTitle.transform.position = Vector3.Lerp(
                m_ListTitleStartPos,
                m_ListTitleStartPos + TitleMoveDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_ListTitle.transform.position = m_ListTitleStartPos + TitleMoveDis;
        Resume();
        m_MenuLock = false;
        switch (NextWnd)
        {
            // "Back" reopens the friend window and destroys only this list. Any other name asks
            // the main screen to load it and destroys the whole friend window.
            case "Back":
                {
                    m_FriendWndControll.Open();
                    Destroy(gameObject);
                }
                break;
            default:
                {
                    m_FriendWndControll.m_MainScreenControll.LoadNextWnd(NextWnd);
                    Destroy(m_FriendWndControll.gameObject);
                }
                break;
        }
        yield break;
    }

    /// <summary>
    /// Slides one row 750 units left after its delay.
    /// </summary>
    IEnumerator MenuLeavel(int Index, string NextWnd, float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);

        Vector3 MovDis = new Vector3(-750.0f, 0.0f, 0.0f);
        Vector3 StartPos = new Vector3(0,
            m_FriendList[Index].gameObject.transform.localPosition.y,
            m_FriendList[Index].gameObject.transform.localPosition.z);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_FriendList[Index].gameObject.transform.localPosition = Vector3.Lerp(
                StartPos,
                StartPos + MovDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_FriendList[Index].gameObject.transform.localPosition = StartPos + MovDis;
        // Row 0 finishing starts the title animation, which ends the leave sequence.
        if (Index == 0)
            StartCoroutine(TitleLeavel(NextWnd));
        yield break;
    }
    #endregion
}
