/*
 * Controls the screen that lists pending friend requests. Open resets the list and slides the
 * title and rows in from 750 units to the left. Leave slides them back out, and once row 0 (or the
 * title, when the list is empty) finishes, it either returns to the friend window or asks the main
 * screen to load another window. Agree and reject each post a C2M_CheckAdd packet, and
 * CheckAddResponse rebuilds the list. m_MenuLock blocks overlapping leaves and requests until a
 * response, dialog or timeout clears it, and m_NowScene decides what ChangeScene and TouchBack are
 * allowed to do.
 */
using TELRELIN;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendCheckControl : MonoBehaviour
{
    /// <summary>
    /// MAIN is the interactive list, TIP means a CommonAskWnd dialog is up, and DETAIL means the
    /// hero detail view is shown.
    /// </summary>
    public enum Scene
    {
        MAIN,
        TIP,
        DETAIL
    }

    public GameObject m_MailTitle;
    public GameObject m_MailMenu;
    public Transform m_MailGrid;
    public UIPanel m_MailPanel;
    public UIDraggablePanel m_MailDragPanel;
    [HideInInspector]
    public FriendWndControll m_FriendWndControll;
    /// <summary>
    /// Stagger in seconds between neighbouring rows when sliding in or out; the longest delay used
    /// is five times this value.
    /// </summary>
    public float m_MoveTimeDelta = 0.05f;
    /// <summary>
    /// Despite the name, this is how long each single slide lasts, in seconds.
    /// </summary>
    public float m_MoveSpeed = 0.1f;
    /// <summary>
    /// Row objects in list order. Row i sits at local y = -165 * i, and Open/Leave rely on that
    /// spacing.
    /// </summary>
    private List<GameObject> m_Mails = new List<GameObject>();
    /// <summary>
    /// Saved on-screen position of the title. Init records it before shifting the title off-screen,
    /// so Init must run before any title coroutine.
    /// </summary>
    private Vector3 m_MailTitleStartPos;
    private Vector3 m_ReadStartPos;
    /// <summary>
    /// Set when a leave or a network request starts, and cleared by the response dialogs, by the
    /// reject reload, by TitleLeavel and by OnTimeout.
    /// </summary>
    private bool m_MenuLock;
    private HeroDetail m_HeroDetail;
    public FriendCheckControl.Scene m_NowScene;

    public void ChangeScene(string NextWnd)
    {
        // Window switches are ignored while a dialog or the hero detail is showing.
        if (m_NowScene != FriendCheckControl.Scene.MAIN)
            return;
        Leave(NextWnd);
    }

    public void TouchBack()
    {
        // In TIP nothing happens, so the dialog has to be answered first.
        switch (m_NowScene)
        {
            case FriendCheckControl.Scene.MAIN:
                Back();
                break;
            case FriendCheckControl.Scene.DETAIL:
                m_HeroDetail.Back();
                break;
        }
    }

    private void Init()
    {
        m_MailTitleStartPos = m_MailTitle.transform.position;
        // Puts the title 750 units left of its resting place, which is where TitleOpen starts its
        // slide.
        m_MailTitle.transform.position += new Vector3(-750f, 0.0f, 0.0f);
        m_MailTitle.SetActive(true);
        m_MailMenu.SetActive(true);
    }

    private void Resume()
    {
        // Undoes Init and the slide offsets, putting rows back at x = 0 and the title at its saved
        // position.
        m_MailTitle.SetActive(false);
        m_MailMenu.SetActive(false);
        foreach (GameObject mail in m_Mails)
            mail.transform.localPosition = new Vector3(0.0f, mail.transform.localPosition.y, mail.transform.localPosition.z);
        m_MailTitle.transform.position = m_MailTitleStartPos;
    }

    public void Open()
    {
        m_NowScene = FriendCheckControl.Scene.MAIN;
        Init();
        LoadMail();
        foreach (GameObject mail in m_Mails)
            mail.transform.localPosition = new Vector3(-750f, mail.transform.localPosition.y, mail.transform.localPosition.z);
        StartCoroutine(TitleOpen());
        // Turns the scroll offset into row indices using the 165-unit row pitch. With clipRange.y
        // = -330, firstVisible = 2 and lastVisible = 7.
        int firstVisible = (int)(m_MailPanel.clipRange.y / -165f);
        int lastVisible = (int)(m_MailPanel.clipRange.y / -165f) + 5;
        float DelayTime = 0.0f;
        for (int Index = 0; Index < m_Mails.Count; ++Index)
        {
            // Rows scrolled above the view slide at once, and rows below lastVisible wait 5 steps.
            // Visible rows cascade from the top: with firstVisible = 2, row 4 waits 2 *
            // m_MoveTimeDelta.
            if (Index < firstVisible)
                DelayTime = m_MoveTimeDelta * 0.0f;
            else if (Index > lastVisible)
                DelayTime = m_MoveTimeDelta * 5f;
            else
                DelayTime = m_MoveTimeDelta * (Index - firstVisible);
            StartCoroutine(MenuOpen(Index, DelayTime));
        }
    }

    private void Leave(string NextWnd)
    {
        // Stops a second Leave from starting duplicate slide-out coroutines while one is running.
        if (m_MenuLock)
            return;
        m_MenuLock = true;
        if (m_Mails.Count > 0)
        {
            int firstVisible = (int)(m_MailPanel.clipRange.y / -165f);
            int lastVisible = (int)(m_MailPanel.clipRange.y / -165f) + 5;
            float DelayTime = 0.0f;
            // Delays are reversed compared with Open, so the bottom visible rows go first. With 3
            // rows and clipRange.y = 0, rows 2, 1 and 0 wait 0, 1 and 2 steps. With more than 5
            // rows, visible rows count back from lastVisible instead.
            for (int Index = m_Mails.Count - 1; Index >= 0; --Index)
            {
                if (Index < firstVisible)
                    DelayTime = m_MoveTimeDelta * 5f;
                else if (Index > lastVisible)
                    DelayTime = m_MoveTimeDelta * 0.0f;
                else
                    DelayTime = m_MoveTimeDelta * (m_Mails.Count > 5 ? lastVisible - Index : m_Mails.Count - 1 - Index);
                // Only the coroutine for row 0 goes on to start TitleLeavel.
                StartCoroutine(MenuLeavel(Index, NextWnd, DelayTime));
            }
        }
        else
            StartCoroutine(TitleLeavel(NextWnd));
    }

    private void Back()
    {
        Leave("Back");
    }

    private void LoadMail()
    {
        m_Mails.Clear();
        // Destroy only takes effect at the end of the frame, so the children are also detached at
        // once. Without that, the old rows would still count as grid children during this frame.
        for (int index = 0; index < m_MailGrid.childCount; ++index)
            UnityEngine.Object.Destroy(m_MailGrid.GetChild(index).gameObject);
        m_MailGrid.DetachChildren();
        int row = 0;
        List<M2C_DB_CHECKFRIEND_DATA> checkFriendList = GData.PlayerParams.GetCheckFriendList();
        UnityEngine.Object original = Resources.Load("THSGUIEx/FriendWnd/InviteFriend");
        for (int index = 0; index < checkFriendList.Count; ++index)
        {
            InviteFriendSet component = (UnityEngine.Object.Instantiate(original) as GameObject).GetComponent<InviteFriendSet>();
            component.gameObject.transform.parent = m_MailGrid;
            // Rows are spaced 165 units apart, the same pitch that Open and Leave use to find the
            // visible range.
            component.gameObject.transform.localPosition = new Vector3(0.0f, -165f * row, 0.0f);
            component.SetData(checkFriendList[index]);
            // The row's buttons and hero icon call back into this controller.
            component.m_AgreeFunc = AgreeFriend;
            component.m_RejectFunc = RejectFriend;
            component.m_HeroIcon.m_ClickFunc = IconClick;
            m_Mails.Add(component.gameObject);
            ++row;
        }
    }

    private void AgreeFriend(M2C_DB_CHECKFRIEND_DATA CheckFriend)
    {
        if (CheckFriend == null)
            return;
        // When the friend limit is reached, a dialog is shown instead of a request, and the lock
        // is not taken. Both buttons go to IsCancel, which returns to MAIN.
        if (GData.PlayerParams.m_Friends.Count >= GData.PlayerParams.GetFriendLimit())
        {
            m_NowScene = FriendCheckControl.Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(23U).pString, new CommonAskWnd.Func(IsCancel), new CommonAskWnd.Func(IsCancel));
        }
        else
        {
            // The lock is checked only on the path that posts a packet.
            if (m_MenuLock)
                return;
            m_MenuLock = true;
            C2M_CheckAdd protocol = new C2M_CheckAdd();
            protocol.UserID = GData.PlayerParams.m_pInviteId;
            protocol.UserName = GData.PlayerParams.m_pName;
            protocol.FriendID = CheckFriend.InviteID;
            protocol.FriendName = CheckFriend.InviteName;
            protocol.IsAgree = true;
            // The reply arrives in CheckAddResponse. The lock stays set until that reply's dialog
            // is closed, the list is reloaded, or OnTimeout runs.
            TELRELIN.NetworkTasks.NetworkTask.PostPacket(protocol, this);
        }
    }

    private void RejectFriend(M2C_DB_CHECKFRIEND_DATA CheckFriend)
    {
        if (CheckFriend == null || m_MenuLock)
            return;
        m_MenuLock = true;
        C2M_CheckAdd protocol = new C2M_CheckAdd();
        protocol.UserID = GData.PlayerParams.m_pInviteId;
        protocol.UserName = GData.PlayerParams.m_pName;
        protocol.FriendID = CheckFriend.InviteID;
        protocol.FriendName = CheckFriend.InviteName;
        protocol.IsAgree = false;
        TELRELIN.NetworkTasks.NetworkTask.PostPacket(protocol, this);
    }

    public void CheckAddResponse(M2C_CheckAdd Protocol)
    {
        // Accepted: a dialog is shown and a sound plays. The list is reloaded and the lock
        // released only when the dialog closes through AddSuccess.
        if (Protocol.IsAdd && Protocol.IsAgree)
        {
            m_NowScene = FriendCheckControl.Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(31U).pString, new CommonAskWnd.Func(AddSuccess), new CommonAskWnd.Func(AddSuccess));
            NGUITools.PlaySound(GData.dataLoadManager.LoadAsAudioClip("Data/snd912"));
        }
        else if (Protocol.IsAdd && !Protocol.IsAgree)
        {
            // Rejected: the list is rebuilt at once and scrolled back to the top, with no dialog.
            LoadMail();
            m_MailDragPanel.ResetPosition();
            m_MenuLock = false;
            m_NowScene = FriendCheckControl.Scene.MAIN;
        }
        else
        {
            if (Protocol.IsAdd)
                return;
            // When IsAdd is false, a message dialog is shown, and closing it reloads the list like
            // a success does.
            m_NowScene = FriendCheckControl.Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(38U).pString, new CommonAskWnd.Func(AddSuccess), new CommonAskWnd.Func(AddSuccess));
        }
    }

    private void IconClick(DB_HERO_DATA Hero, HeroSet NowHero)
    {
        // HeroDetail is created once, parented under this window, and reused on later clicks.
        if (m_HeroDetail == null)
        {
            m_HeroDetail = (Instantiate(Resources.Load("THSGUIEx/HeroWnd/HeroDetail")) as GameObject).GetComponent<HeroDetail>();
            m_HeroDetail.gameObject.transform.parent = gameObject.transform;
        }
        m_NowScene = FriendCheckControl.Scene.DETAIL;
        // The main camera is switched off while the detail is open, and DetailClose switches it
        // back on.
        GData.m_CameraMain.gameObject.SetActive(false);
        m_HeroDetail.gameObject.SetActive(true);
        m_HeroDetail.m_Close = DetailClose;
        m_HeroDetail.SetData(Hero);
        m_HeroDetail.StartTextRun();
    }

    private void DetailClose()
    {
        m_NowScene = FriendCheckControl.Scene.MAIN;
        GData.m_CameraMain.gameObject.SetActive(true);
    }

    private bool IsCancel()
    {
        // Returns to the list and releases any lock, so the user can try again.
        m_NowScene = FriendCheckControl.Scene.MAIN;
        m_MenuLock = false;
        return true;
    }

    private bool AddSuccess()
    {
        LoadMail();
        m_MailDragPanel.ResetPosition();
        m_MenuLock = false;
        m_NowScene = FriendCheckControl.Scene.MAIN;
        return true;
    }

    private void OnTimeout()
    {
        // Only releases the lock and leaves m_NowScene as it is.
        m_MenuLock = false;
    }

    private IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-750f, 0.0f, 0.0f);
        float StartTime = Time.time;
        while (Time.time - StartTime < m_MoveSpeed)
        {
            // factor grows from 0 toward 1 over m_MoveSpeed seconds. The loop ends before it
            // reaches 1, so the position is snapped to the end afterwards.
            float factor = (Time.time - StartTime) / m_MoveSpeed;
            m_MailTitle.transform.position = Vector3.Lerp(m_MailTitleStartPos + TitleMoveDis, m_MailTitleStartPos, factor);
            yield return new WaitForEndOfFrame();
        }
        m_MailTitle.transform.position = m_MailTitleStartPos;
    }

    private IEnumerator MenuOpen(int Index, float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);
        Vector3 MovDis = new Vector3(-750f, 0.0f, 0.0f);
        // The target is x = 0 whatever the current x is, because Open has already moved the row to
        // -750.
        Vector3 StartPos = new Vector3(0.0f, m_Mails[Index].transform.localPosition.y, m_Mails[Index].transform.localPosition.z);
        float StartTime = Time.time;
        while (Time.time - StartTime < m_MoveSpeed)
        {
            float factor = (Time.time - StartTime) / m_MoveSpeed;
            m_Mails[Index].transform.localPosition = Vector3.Lerp(StartPos + MovDis, StartPos, factor);
            yield return new WaitForEndOfFrame();
        }
        m_Mails[Index].transform.localPosition = StartPos;
    }

    private IEnumerator TitleLeavel(string NextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750f, 0.0f, 0.0f);
        float StartTime = Time.time;
        while (Time.time - StartTime < m_MoveSpeed)
        {
            float factor = (Time.time - StartTime) / m_MoveSpeed;
            m_MailTitle.transform.position = Vector3.Lerp(m_MailTitleStartPos, m_MailTitleStartPos + TitleMoveDis, factor);
            yield return new WaitForEndOfFrame();
        }
        // Restores the layout first, then switches windows.
        m_MailTitle.transform.position = m_MailTitleStartPos + TitleMoveDis;
        Resume();
        m_MenuLock = false;
        switch (NextWnd)
        {
            // "Back" reopens the friend window and destroys only this object. Any other name is
            // passed to LoadNextWnd, and the friend window's object is destroyed.
            case "Back":
                m_FriendWndControll.Open();
                Destroy(gameObject);
                break;
            default:
                m_FriendWndControll.m_MainScreenControll.LoadNextWnd(NextWnd);
                Destroy(m_FriendWndControll.gameObject);
                break;
        }
    }

    private IEnumerator MenuLeavel(int Index, string NextWnd, float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);
        Vector3 MovDis = new Vector3(-750f, 0.0f, 0.0f);
        Vector3 StartPos = new Vector3(0.0f, m_Mails[Index].transform.localPosition.y, m_Mails[Index].transform.localPosition.z);
        float StartTime = Time.time;
        while (Time.time - StartTime < m_MoveSpeed)
        {
            float factor = (Time.time - StartTime) / m_MoveSpeed;
            m_Mails[Index].transform.localPosition = Vector3.Lerp(StartPos, StartPos + MovDis, factor);
            yield return new WaitForEndOfFrame();
        }
        m_Mails[Index].transform.localPosition = StartPos + MovDis;
        // Rows other than row 0 stop here, so TitleLeavel starts only once, after row 0 has slid
        // out.
        if (Index != 0)
            yield break;
        StartCoroutine(TitleLeavel(NextWnd));
    }
}
