/*
 * Drives a mail inbox panel with sliding transitions between a list of mails, a reading panel and
 * a reply panel, plus modal tips and a hero detail popup. Open rebuilds the rows from the player's
 * stored mail and slides the title and rows in. Clicking a row fills the reading panel, slides the
 * rows out and then slides the reading panel in; from there the user can reply, lock, delete or
 * claim attached rewards. Every slide is a time-based coroutine that lerps a panel 750 units
 * sideways over m_MoveSpeed seconds. m_MenuLock blocks new input while a slide or server request
 * is pending, and m_NowScene tells ChangeScene and TouchBack which exit animation to run.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.Tasks.Base;
using TELRELIN.GameData;

/// <summary>
/// Its inspector references and m_FriendWndControll must be set before Open runs, because MenuOpen
/// and every path that leaves the panel dereference m_FriendWndControll.m_MainScreenControll.
/// </summary>
public class ReceiveMailControll : MonoBehaviour
{
    /// <summary>
    /// TIP marks that a modal ask window is up and DETAIL that the hero detail popup is shown;
    /// ChangeScene ignores both, and TouchBack ignores TIP, so navigation waits until the dialog is
    /// closed.
    /// </summary>
    public enum Scene { MAIN, READ, SEND, TIP, DETAIL };

    public GameObject m_MailTitle;
    public GameObject m_MailMenu;
    public Transform m_MailGrid;
    public UIPanel m_MailPanel;
    public UIDraggablePanel m_MailDragPanel;
    public UILabel m_MailTitleLabel;
    public GameObject m_Read;
    public GameObject m_MailDelect;
    public GameObject m_MailLock;
    public GameObject m_ReturnMail;
    public UILabel m_ReadTitle;
    public UILabel m_ReadContect;
    public UILabel m_MailLockLabel;
    public GameObject m_Send;
    public UIInput m_SendTitle;
    public UIInput m_SendContect;
    [HideInInspector]
    public FriendWndControll m_FriendWndControll;

    /// <summary>
    /// Resting on-screen positions captured by Init; each open coroutine lerps toward them and each
    /// leave coroutine lerps away from them by 750 units.
    /// </summary>
    private Vector3 m_MailTitleStartPos;
    private Vector3 m_ReadStartPos;
    private Vector3 m_SendStartPos;
    /// <summary>
    /// Gap in seconds between the staggered row slides; with 0.05 the sixth visible row starts
    /// 0.25s after the first.
    /// </summary>
    public float m_MoveTimeDelta = 0.05f;
    /// <summary>
    /// Despite the name, this is the duration of one slide in seconds, so a larger value makes
    /// every transition slower.
    /// </summary>
    public float m_MoveSpeed = 0.1f;
    /// <summary>
    /// Row objects in display order; row i sits at local y = -165 * i, which the clip-range
    /// arithmetic in Open, Leave and ReadLeave depends on.
    /// </summary>
    private List<GameObject> m_Mails = new List<GameObject>();
    /// <summary>
    /// Set while a slide or request is in flight and cleared when the slide finishes, a response
    /// arrives or a dialog callback runs; guarded entry points return early while it is set.
    /// </summary>
    private bool m_MenuLock = false;
    /// <summary>
    /// The row the user last clicked; reply, lock, delete and claim all act on its mail. It is null
    /// until the first MailClick.
    /// </summary>
    private MailSet m_NowMail;
    /// <summary>
    /// Created on the first hero icon click and then reused; it is parented under this object.
    /// </summary>
    private HeroDetail m_HeroDetail;
    public Scene m_NowScene = Scene.MAIN;

    //Mail Item Icon
    public UISprite[] m_AwardBackground = new UISprite[2];
    public UILabel[] m_AwardCount = new UILabel[2];
    public UISprite[] m_AwardPic = new UISprite[2];
    public HeroSet[] m_AwardHeroSet = new HeroSet[2];

    /// <summary>
    /// Leaves the current view toward another window. MAIN slides the rows out through Leave; READ
    /// and SEND slide their panel out, and the coroutine's default branch then loads NextWnd. TIP
    /// and DETAIL drop the request.
    /// </summary>
    public void ChangeScene(string NextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                {
                    Leave(NextWnd);
                    break;
                }
            case Scene.READ:
                {
                    StartCoroutine(ReadLeave(NextWnd));
                    break;
                }
            case Scene.SEND:
                {
                    StartCoroutine(SendLeave(NextWnd));
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Back-button handler. The list, reading and reply views share Back, DETAIL forwards the press
    /// to the popup, and TIP swallows it so a pending dialog has to be answered first.
    /// </summary>
    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
            case Scene.READ:
            case Scene.SEND:
                {
                    Back();
                    break;
                }
            case Scene.DETAIL:
                {
                    m_HeroDetail.Back();
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Must run before the first open slide, because TitleOpen, ReadOpen and SendOpen lerp from the
    /// start position plus their offset. The title and reply panel are pushed 750 units left and
    /// the reading panel 750 units right, matching the offsets those coroutines use.
    /// </summary>
    private void Init()
    {
        m_MailTitleStartPos = m_MailTitle.transform.position;
        m_ReadStartPos = m_Read.transform.position;
        m_SendStartPos = m_Send.transform.position;

        m_MailTitle.transform.position += new Vector3(-750f, 0f, 0f);
        m_Read.transform.position += new Vector3(750f, 0f, 0f);
        m_Send.transform.position += new Vector3(-750f, 0f, 0f);

        m_MailTitle.SetActive(true);
        m_MailMenu.SetActive(true);
        m_Read.SetActive(false);
        m_Send.SetActive(false);
    }

    /// <summary>
    /// Updates every row whose mail has the protocol's UniqID with the server's copy. The search
    /// includes inactive children, so rows are found even while the list is hidden behind the
    /// reading panel.
    /// </summary>
    public void M2C_ReadMail(M2C_ReadMail protocol, M2C_DB_MAIL_DATA mail)
    {
        MailSet[] mails = GetComponentsInChildren<MailSet>(true);
        foreach (MailSet Mail in mails)
        {
            if (Mail.m_Mail.UniqID == protocol.UniqID)
            {
                Mail.SetData(mail);
            }
        }

    }

    /// <summary>
    /// Puts the title back at its resting position and the rows back at x = 0 after they have slid
    /// out. This lets the next Init capture correct resting positions instead of the off-screen
    /// ones.
    /// </summary>
    private void Resume()
    {
        m_MailTitle.SetActive(false);
        m_MailMenu.SetActive(false);
        foreach (GameObject Obj in m_Mails)
        {
            Obj.transform.localPosition = new Vector3(0f, Obj.transform.localPosition.y, Obj.transform.localPosition.z);
        }

        m_MailTitle.transform.position = m_MailTitleStartPos;
    }

    /// <summary>
    /// Resets the scene, rebuilds the rows, moves every row 750 units left, then starts the title
    /// slide and one staggered slide per row, all running at once.
    /// </summary>
    public void Open()
    {
        m_NowScene = Scene.MAIN;
        Init();
        LoadMail();
        m_MailTitleLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(28).pString;
        foreach (GameObject Obj in m_Mails)
        {
            Obj.transform.localPosition = new Vector3(-750f, Obj.transform.localPosition.y, Obj.transform.localPosition.z);    
        }
        StartCoroutine(TitleOpen());

        // Rows scrolled past the top of the clip area. For example, with clipRange.y = -330,
        // nUpLimit is 2 and nDownLimit is 7: rows 0 and 1 start at once, rows 2 to 7 wait (i - 2)
        // * m_MoveTimeDelta, and later rows wait 5 * m_MoveTimeDelta.
        int nUpLimit = (int)(m_MailPanel.clipRange.y / -165f);
        int nDownLimit = (int)(m_MailPanel.clipRange.y / -165f) + 5;
        float fDelayTime = 0f;
        for (int i = 0; i < m_Mails.Count; ++i)
        {
            if (i < nUpLimit)
            {
                fDelayTime = m_MoveTimeDelta * 0f;
            }
            else if (i > nDownLimit)
            {
                fDelayTime = m_MoveTimeDelta * 5f;
            }
            else
            {
                fDelayTime = m_MoveTimeDelta * (i - nUpLimit);
            }
            StartCoroutine(MenuOpen(i, fDelayTime));
        }
    }

    /// <summary>
    /// Slides the rows out in reverse stagger: rows below the visible window go first, visible rows
    /// go from the bottom up, and rows above the window go last. Row 0 always gets the largest
    /// delay (for example, 3 mails at the top give delays 2, 1 and 0 steps for rows 0, 1 and 2).
    /// Its MenuLeavel therefore starts the next step once the others are out.
    /// </summary>
    private void Leave(string NextWnd)
    {
        // The lock set here stays set through the whole slide; TitleLeavel or ReadOpen clears it.
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;

        if (m_Mails.Count > 0)
        {
            int nUpLimit = (int)(m_MailPanel.clipRange.y / -165f);
            int nDownLimit = (int)(m_MailPanel.clipRange.y / -165f) + 5;
            float fDelayTime = 0f;
            for (int i = m_Mails.Count - 1; i >= 0; --i)
            {
                if (i < nUpLimit)
                {
                    fDelayTime = m_MoveTimeDelta * 5f;
                }
                else if (i > nDownLimit)
                {
                    fDelayTime = m_MoveTimeDelta * 0f;
                }
                else
                {
                    // With more than 5 rows, a visible row waits in proportion to its distance
                    // above the bottom visible row. With fewer rows, it waits in proportion to its
                    // distance from the last row.
                    fDelayTime = m_MoveTimeDelta * (m_Mails.Count > 5 ? nDownLimit - i : m_Mails.Count - 1 - i);
                }
                StartCoroutine(MenuLeavel(i, NextWnd, fDelayTime));
            }
        }
        else
        {
            // With no rows, no MenuLeavel for index 0 will run, so the title slides out directly.
            StartCoroutine(TitleLeavel(NextWnd));
        }
    }

    /// <summary>
    /// In READ it slides the reading panel out to the list. In SEND it leaves at once only if the
    /// draft is untouched, and otherwise asks before discarding it. In MAIN it slides the whole
    /// panel out back to the friend window.
    /// </summary>
    private void Back()
    {
        if (m_NowScene == Scene.READ)
        {
            if (m_MenuLock)
            {
                return;
            }
            m_MenuLock = true;

            StartCoroutine(ReadLeave("Back"));
        }
        else if(m_NowScene == Scene.SEND)
        {
            if (m_MenuLock)
            {
                return;
            }
            m_MenuLock = true;

            // A field counts as untouched when it is empty or still equals its default text.
            // Because ReadLeave sets the reply title's default text to the original title, an
            // unchanged title passes this check.
            if (m_SendTitle.text == m_SendTitle.defaultText || m_SendTitle.text == string.Empty)
            {
                if (m_SendContect.text == m_SendContect.defaultText || m_SendContect.text == string.Empty)
                {
                    StartCoroutine(SendLeave("Back"));
                    return;
                }
            }

            // The answer callbacks restore SEND. OK keeps the lock and slides out, while Cancel
            // unlocks and stays in the editor.
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonYesNoWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1018).pString,
                _GAMEDATA_<uint, _STRINGDATA_>.GetData(9).pString,
                new CommonAskWnd.Func(LeaveEditMailOK),
                new CommonAskWnd.Func(LeaveEditMailCacnel));
        }
        else
        {
            Leave("Back");
        }
    }

    /// <summary>
    /// Keeps m_MenuLock set; SendLeave clears it and returns to the reading panel.
    /// </summary>
    private bool LeaveEditMailOK()
    {
        m_NowScene = Scene.SEND;
        StartCoroutine(SendLeave("Back"));
        return true;
    }

    /// <summary>
    /// Returns to the editor and releases the lock that Back took.
    /// </summary>
    private bool LeaveEditMailCacnel()
    {
        m_NowScene = Scene.SEND;
        m_MenuLock = false;
        return true;
    }

    /// <summary>
    /// Rebuilds every row from the player's stored mail list. Destroy only takes effect later in
    /// the frame, so DetachChildren empties the grid immediately and the new rows are never mixed
    /// with the doomed ones.
    /// </summary>
    private void LoadMail()
    {
        m_Mails.Clear();
        for (int i = 0; i < m_MailGrid.childCount; ++i)
        {
            Destroy(m_MailGrid.GetChild(i).gameObject);
        }
        m_MailGrid.DetachChildren();

        int nCount = 0;

        List<M2C_DB_MAIL_DATA> Mails = GData.PlayerParams.GetMail();
        UnityEngine.Object obj = Resources.Load("THSGUIEx/FriendWnd/Mail");
        for (int i = 0; i < Mails.Count; ++i)
        {
            MailSet Mail = (Instantiate(obj) as GameObject).GetComponent<MailSet>();
            Mail.gameObject.transform.parent = m_MailGrid;
            Mail.gameObject.transform.localPosition = new Vector3(0f, -165f * nCount, 0f);
            Mail.SetData(Mails[i]);
            // Row clicks open the mail through MailClick, and clicks on a row's hero icon open the
            // detail popup through IconClick.
            Mail.m_ClickFunc = MailClick;
            Mail.m_HeroIcon.m_ClickFunc = IconClick;

            m_Mails.Add(Mail.gameObject);
            ++nCount;
        }
    }

    /// <summary>
    /// fFactor rises from 0 toward 1 over m_MoveSpeed seconds; with 0.1s the title is 375 units
    /// left of rest after 0.05s. The final assignment snaps it exactly into place, because the last
    /// frame inside the loop stops short of 1.
    /// </summary>
    private IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-750f, 0f, 0f);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / (m_MoveSpeed);
            m_MailTitle.transform.position = Vector3.Lerp(m_MailTitleStartPos + TitleMoveDis, m_MailTitleStartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_MailTitle.transform.position = m_MailTitleStartPos;
    }

    /// <summary>
    /// The row's target is x = 0 at its own y, whatever its x is now, so the row always lands in
    /// the list column. TransparentMark is turned off as each row finishes.
    /// </summary>
    private IEnumerator MenuOpen(int Index, float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);

        Vector3 MovDis = new Vector3(-750f, 0f, 0f);
        Vector3 StartPos = new Vector3(0f, m_Mails[Index].transform.localPosition.y, m_Mails[Index].transform.localPosition.z);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / (m_MoveSpeed);
            m_Mails[Index].transform.localPosition = Vector3.Lerp(StartPos + MovDis, StartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_Mails[Index].transform.localPosition = StartPos;

        m_FriendWndControll.m_MainScreenControll.TransparentMark.SetActive(false);
    }

    /// <summary>
    /// Final step of leaving the list. Resume restores positions and the lock is released before
    /// switching away. "Back" reopens the friend window and destroys this panel; any other name
    /// loads that window and destroys the friend window object.
    /// </summary>
    private IEnumerator TitleLeavel(string NextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750f, 0f, 0f);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / (m_MoveSpeed);
            m_MailTitle.transform.position = Vector3.Lerp(m_MailTitleStartPos, m_MailTitleStartPos + TitleMoveDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_MailTitle.transform.position = m_MailTitleStartPos + TitleMoveDis;

        Resume();
        m_MenuLock = false;
        switch (NextWnd)
        {
            case "Back":
                {
                    m_FriendWndControll.Open();
                    Destroy(gameObject);
                    break;
                }
            default:
                {
                    m_FriendWndControll.m_MainScreenControll.LoadNextWnd(NextWnd);
                    Destroy(m_FriendWndControll.gameObject);
                    break;
                }
        }
    }

    /// <summary>
    /// Each row slides 750 units left after its delay. Only the row 0 coroutine, which Leave
    /// schedules last, continues the transition: "Read" opens the reading panel and any other name
    /// slides the title out.
    /// </summary>
    private IEnumerator MenuLeavel(int Index, string NextWnd, float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);

        Vector3 MovDis = new Vector3(-750f, 0f, 0f);
        Vector3 StartPos = new Vector3(0f, m_Mails[Index].transform.localPosition.y, m_Mails[Index].transform.localPosition.z);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / (m_MoveSpeed);
            m_Mails[Index].transform.localPosition = Vector3.Lerp(StartPos, StartPos + MovDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_Mails[Index].transform.localPosition = StartPos + MovDis;

        if (Index == 0 && NextWnd == "Read")
        {
            // The list and its menu are hidden before the reading panel is shown and slid in from
            // the right.
            m_MailMenu.SetActive(false);
            m_NowScene = Scene.READ;
            m_Read.SetActive(true);
            StartCoroutine(ReadOpen());
        }
        else if (Index == 0)
        {
            StartCoroutine(TitleLeavel(NextWnd));
        }
    }

    /// <summary>
    /// Slides the reading panel in from the right and unlocks input. If the mail has not been read
    /// yet, it posts a read request carrying the mail's UniqID.
    /// </summary>
    private IEnumerator ReadOpen()
    {
        Vector3 ReadMoveDis = new Vector3(750f, 0f, 0f);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / (m_MoveSpeed);
            m_Read.transform.position = Vector3.Lerp(m_ReadStartPos + ReadMoveDis, m_ReadStartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_Read.transform.position = m_ReadStartPos;

        m_MenuLock = false;

        if (!m_NowMail.m_Mail.IsRead())
        {
            C2M_ReadMail send = new C2M_ReadMail();
            send.UniqID = m_NowMail.m_Mail.UniqID;
            GData.PostMessage(TaskType.NetworkTask, 20006, send);
        }
    }

    /// <summary>
    /// Slides the reading panel back out to the right and then branches. "Back" restores the list
    /// with the staggered entry, "Return" opens the reply editor, and any other name loads that
    /// window and destroys the friend window.
    /// </summary>
    private IEnumerator ReadLeave(string NextWnd)
    {
        Vector3 ReadMoveDis = new Vector3(750f, 0f, 0f);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / (m_MoveSpeed);
            m_Read.transform.position = Vector3.Lerp(m_ReadStartPos, m_ReadStartPos + ReadMoveDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_Read.transform.position = m_ReadStartPos + ReadMoveDis;

        // The lock is released here, before any branch starts its next slide.
        m_MenuLock = false;
        m_Read.SetActive(false);
        switch (NextWnd)
        {
            case "Back":
                {
                    m_NowScene = Scene.MAIN;
                    // Restores the list heading, which MailClick replaced with the sender's name.
                    m_MailTitleLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(28).pString;
                    m_MailMenu.SetActive(true);
                    foreach (GameObject Obj in m_Mails)
                    {
                        Obj.transform.localPosition = new Vector3(-750f, Obj.transform.localPosition.y, Obj.transform.localPosition.z);
                    }

                    int nUpLimit = (int)(m_MailPanel.clipRange.y / -165f);
                    int nDownLimit = (int)(m_MailPanel.clipRange.y / -165f) + 5;
                    float fDelayTime = 0f;
                    for (int i = 0; i < m_Mails.Count; ++i)
                    {
                        if (i < nUpLimit)
                        {
                            fDelayTime = m_MoveTimeDelta * 0f;
                        }
                        else if (i > nDownLimit)
                        {
                            // Rows below the visible window wait the longest step, capped at 5
                            // steps or Count - 1 steps, whichever applies.
                            fDelayTime = m_MoveTimeDelta * (m_Mails.Count > 5 ? 5f : m_Mails.Count - 1);
                        }
                        else
                        {
                            fDelayTime = m_MoveTimeDelta * (i - nUpLimit);
                        }
                        StartCoroutine(MenuOpen(i, fDelayTime));
                    }

                    break;
                }
            // Prefills the reply editor. The title defaults to, and starts as, the original title,
            // and the body starts empty with a table string as its hint.
            case "Return":
                {
                    m_NowScene = Scene.SEND;
                    m_Send.SetActive(true);
                    m_SendTitle.defaultText = m_NowMail.m_Mail.Title;
                    m_SendContect.defaultText = _GAMEDATA_<uint, _STRINGDATA_>.GetData(8).pString;
                    m_SendTitle.text = m_NowMail.m_Mail.Title;
                    m_SendContect.text = string.Empty;
                    StartCoroutine(SendOpen());
                    break;
                }
            default:
                {
                    m_FriendWndControll.m_MainScreenControll.LoadNextWnd(NextWnd);
                    Destroy(m_FriendWndControll.gameObject);
                    break;
                }
        }
    }

    /// <summary>
    /// Slides the reply editor in from the left and unlocks input once it is in place.
    /// </summary>
    private IEnumerator SendOpen()
    {
        Vector3 SendMoveDis = new Vector3(-750f, 0f, 0f);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / (m_MoveSpeed);
            m_Send.transform.position = Vector3.Lerp(m_SendStartPos + SendMoveDis, m_SendStartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_Send.transform.position = m_SendStartPos;

        m_MenuLock = false;
    }

    /// <summary>
    /// Slides the editor out to the left. "Back" returns to the reading panel, where ReadOpen runs
    /// again; any other name leaves for that window.
    /// </summary>
    private IEnumerator SendLeave(string NextWnd)
    {
        Vector3 SendMoveDis = new Vector3(-750f, 0f, 0f);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / (m_MoveSpeed);
            m_Send.transform.position = Vector3.Lerp(m_SendStartPos, m_SendStartPos + SendMoveDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_Send.transform.position = m_SendStartPos + SendMoveDis;

        m_MenuLock = false;
        m_Send.SetActive(false);

        switch (NextWnd)
        {
            case "Back":
                {
                    m_NowScene = Scene.READ;
                    m_Read.SetActive(true);
                    StartCoroutine(ReadOpen());
                    break;
                }
            default:
                {
                    m_FriendWndControll.m_MainScreenControll.LoadNextWnd(NextWnd);
                    Destroy(m_FriendWndControll.gameObject);
                    break;
                }
        }
    }

    /// <summary>
    /// The friend-limit check comes before the lock check. When the list is full, a tip is shown
    /// whose callbacks both return to MAIN and unlock. Otherwise it locks and posts an accept
    /// carrying both players' IDs and names; the lock stays set until CheckAddResponse's dialogs,
    /// its reject branch or OnTimeout release it.
    /// </summary>
    private void AgreeFriend(M2C_DB_CHECKFRIEND_DATA CheckFriend)
    {
        if (CheckFriend != null)
        {
            if (GData.PlayerParams.m_Friends.Count >= GData.PlayerParams.GetFriendLimit())
            {
                m_NowScene = Scene.TIP;
                CommonAskWnd.CreateCommonAskWnd(string.Empty,
                    _GAMEDATA_<uint, _STRINGDATA_>.GetData(23).pString,
                    new CommonAskWnd.Func(IsCancel),
                    new CommonAskWnd.Func(IsCancel));
                return;
            }

            if (m_MenuLock)
            {
                return;
            }
            m_MenuLock = true;

            C2M_CheckAdd Add = new C2M_CheckAdd();
            Add.UserID = GData.PlayerParams.m_pInviteId;
            Add.UserName = GData.PlayerParams.m_pName;
            Add.FriendID = CheckFriend.InviteID;
            Add.FriendName = CheckFriend.InviteName;
            Add.IsAgree = true;
            TELRELIN.NetworkTasks.NetworkTask.PostPacket(Add, this);
        }
    }

    /// <summary>
    /// Same request with IsAgree false; no limit check is needed because rejecting adds no friend.
    /// </summary>
    private void RejectFriend(M2C_DB_CHECKFRIEND_DATA CheckFriend)
    {
        if (CheckFriend != null)
        {
            if (m_MenuLock)
            {
                return;
            }
            m_MenuLock = true;

            C2M_CheckAdd Add = new C2M_CheckAdd();
            Add.UserID = GData.PlayerParams.m_pInviteId;
            Add.UserName = GData.PlayerParams.m_pName;
            Add.FriendID = CheckFriend.InviteID;
            Add.FriendName = CheckFriend.InviteName;
            Add.IsAgree = false;
            TELRELIN.NetworkTasks.NetworkTask.PostPacket(Add, this);
        }
    }

    /// <summary>
    /// An accepted add shows a success tip and plays a sound, and a rejected one reloads the list
    /// immediately. A failed add shows a failure tip. Both tips close through AddSuccess, so the
    /// list is rebuilt and scrolled back to the top in every branch.
    /// </summary>
    public void CheckAddResponse(M2C_CheckAdd Protocol)
    {
        if (Protocol.IsAdd && Protocol.IsAgree)
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(string.Empty,
                _GAMEDATA_<uint, _STRINGDATA_>.GetData(31).pString,
                new CommonAskWnd.Func(AddSuccess),
                new CommonAskWnd.Func(AddSuccess));
            NGUITools.PlaySound(GData.dataLoadManager.LoadAsAudioClip("Data/snd912"));
        }
        else if (Protocol.IsAdd && !Protocol.IsAgree)
        {
            LoadMail();
            m_MailDragPanel.ResetPosition();
            m_MenuLock = false;
            m_NowScene = Scene.MAIN;
        }
        else if (!Protocol.IsAdd)
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(string.Empty,
                _GAMEDATA_<uint, _STRINGDATA_>.GetData(38).pString,
                new CommonAskWnd.Func(AddSuccess),
                new CommonAskWnd.Func(AddSuccess));
        }
    }

    /// <summary>
    /// Fills the reading panel from the clicked mail; the reply button appears only when the mail
    /// has a SenderID. Mails with unclaimed attachments show the award slots and the lock button
    /// with fixed layout positions. Mails that are claimed, or that have no attachments, hide both
    /// slots.
    /// </summary>
    public void MailClick(M2C_DB_MAIL_DATA Mail, MailSet NowMail)
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;

        m_NowMail = NowMail;

        m_MailTitleLabel.text = Mail.Sender;
        m_ReadTitle.text = Mail.Title;
        m_ReadContect.text = Mail.Content;
        m_ReturnMail.SetActive(Mail.SenderID != string.Empty);

        if (Mail.IsGetItem() || (Mail.pGet1 == string.Empty && Mail.pGet2 == string.Empty))
        {
            CloseMailItem(0);
            CloseMailItem(1);

            m_MailLock.SetActive(false);
        }
        else
        {
            setMailGetItem(Mail.pGet1, 0);
            setMailGetItem(Mail.pGet2, 1);

            m_MailDelect.SetActive(true);
            m_MailLock.SetActive(true);
            m_MailLock.transform.localPosition = new Vector3(0f, 0f, 0f);
            m_ReturnMail.transform.localPosition = new Vector3(190f, 0f, 0f);
            m_MailLockLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1301).pString;
        }

        // Releases the lock taken above so Leave's own guard passes; Leave takes it again for the
        // slide.
        m_MenuLock = false;
        Leave("Read");
    }

    /// <summary>
    /// Turns off the main camera while the popup is shown; DetailClose, given to the popup as its
    /// close callback, turns it back on and returns to MAIN.
    /// </summary>
    private void IconClick(DB_HERO_DATA Hero, HeroSet NowHero)
    {
        if (m_HeroDetail == null)
        {
            m_HeroDetail = (UnityEngine.Object.Instantiate(Resources.Load("THSGUIEx/HeroWnd/HeroDetail")) as GameObject).GetComponent<HeroDetail>();
            m_HeroDetail.gameObject.transform.parent = gameObject.transform;
        }
        m_NowScene = Scene.DETAIL;
        GData.m_CameraMain.gameObject.SetActive(false);
        m_HeroDetail.gameObject.SetActive(true);
        m_HeroDetail.m_Close = DetailClose;
        m_HeroDetail.SetData(Hero);
        m_HeroDetail.StartTextRun();
    }

    private void DetailClose()
    {
        m_NowScene = Scene.MAIN;
        GData.m_CameraMain.gameObject.SetActive(true);
    }

    /// <summary>
    /// Closes the friend-limit tip: returns to the list and releases the lock.
    /// </summary>
    private bool IsCancel()
    {
        m_NowScene = Scene.MAIN;
        m_MenuLock = false;
        return true;
    }

    /// <summary>
    /// Rebuilds the rows after a friend request was processed, scrolls the drag panel back to the
    /// top and unlocks.
    /// </summary>
    private bool AddSuccess()
    {
        LoadMail();
        m_MailDragPanel.ResetPosition();
        m_MenuLock = false;
        m_NowScene = Scene.MAIN;
        return true;
    }

    /// <summary>
    /// Requests the opposite of the mail's current lock state; the lock stays set until
    /// LockMailResponse or OnTimeout.
    /// </summary>
    private void LockMail()
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;

        C2M_LockMail Protocol = new C2M_LockMail();
        Protocol.UniqID = m_NowMail.m_Mail.UniqID;
        Protocol.IsLock = !m_NowMail.m_Mail.IsLock();
        TELRELIN.NetworkTasks.NetworkTask.PostPacket(Protocol, this);
    }

    /// <summary>
    /// Stores the updated mail on the current row and redraws the reading panel from it. The award
    /// slots and the lock button are hidden here whatever the new state is.
    /// </summary>
    public void LockMailResponse(M2C_DB_MAIL_DATA Mail)
    {
        m_NowMail.SetData(Mail);

        m_MailTitleLabel.text = Mail.Sender;
        m_ReadTitle.text = Mail.Title;
        m_ReadContect.text = Mail.Content;
        m_ReturnMail.SetActive(Mail.SenderID != string.Empty);

        CloseMailItem(0);
        CloseMailItem(1);

        m_MailDelect.SetActive(true);
        m_MailLock.SetActive(false);
        m_MailLock.transform.localPosition = new Vector3(0f, 0f, 0f);
        m_ReturnMail.transform.localPosition = new Vector3(190f, 0f, 0f);
        m_MailLockLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1301).pString;

        m_MenuLock = false;
    }

    /// <summary>
    /// Asks for confirmation before deleting. DelIsOK keeps the lock until DelMailResponse, and
    /// DelIsCancel releases it.
    /// </summary>
    private void DelMail()
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;

        m_NowScene = Scene.TIP;
        CommonAskWnd.CreateCommonYesNoWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString,
            _GAMEDATA_<uint, _STRINGDATA_>.GetData(37).pString,
            new CommonAskWnd.Func(DelIsOK),
            new CommonAskWnd.Func(DelIsCancel));
    }

    /// <summary>
    /// Restores READ so that the Back call in DelMailResponse takes the reading-panel path.
    /// </summary>
    private bool DelIsOK()
    {
        m_NowScene = Scene.READ;

        C2M_DelMail Protocol = new C2M_DelMail();
        Protocol.UniqID = m_NowMail.m_Mail.UniqID;
        TELRELIN.NetworkTasks.NetworkTask.PostPacket(Protocol, this);
        return true;
    }

    private bool DelIsCancel()
    {
        m_NowScene = Scene.READ;
        m_MenuLock = false;
        return true;
    }

    /// <summary>
    /// Rebuilds the list first, then unlocks so Back's guard passes. Back in READ slides the
    /// reading panel out and the fresh rows in.
    /// </summary>
    public void DelMailResponse()
    {
        LoadMail();
        m_MenuLock = false;
        Back();
    }

    /// <summary>
    /// Leaves the reading panel with "Return", which ReadLeave turns into opening the reply editor.
    /// </summary>
    private void ReturnMail()
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;
        StartCoroutine(ReadLeave("Return"));
    }

    /// <summary>
    /// Checks run in order: an empty title with untouched content shows tip 12, then filter words,
    /// then banned words in either field show tip 40. Only then does it ask to confirm sending to
    /// the original sender. Every tip closes through SendIsFail, which unlocks.
    /// </summary>
    private void SendMail()
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;

        // Only an empty title counts here; a title still equal to its default text passes.
        if (m_SendTitle.text == string.Empty)
        {
            if (m_SendContect.text == m_SendContect.defaultText || m_SendContect.text == string.Empty)
            {
                m_NowScene = Scene.TIP;
                CommonAskWnd.CreateCommonAskWnd(string.Empty,
                    _GAMEDATA_<uint, _STRINGDATA_>.GetData(12).pString,
                    new CommonAskWnd.Func(SendIsFail),
                    new CommonAskWnd.Func(SendIsFail));
                return;
            }
        }
        if (_STRINGDATA_.IsFilterWord(m_SendTitle.text) ||
            _STRINGDATA_.IsFilterWord(m_SendContect.text))
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(string.Empty,
                _GAMEDATA_<uint, _STRINGDATA_>.GetData(40).pString,
                new CommonAskWnd.Func(SendIsFail),
                new CommonAskWnd.Func(SendIsFail));
        }
        else if (_BANDATA_.IsBanWord(m_SendTitle.text) ||
                 _BANDATA_.IsBanWord(m_SendContect.text))
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(string.Empty,
                _GAMEDATA_<uint, _STRINGDATA_>.GetData(40).pString,
                new CommonAskWnd.Func(SendIsFail),
                new CommonAskWnd.Func(SendIsFail));
        }
        else
        {
            m_NowScene = Scene.TIP;
            // The confirmation text is the table string formatted with the original sender's name.
            CommonAskWnd.CreateCommonYesNoWnd(string.Empty,
                string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(10).pString, m_NowMail.m_Mail.Sender),
                new CommonAskWnd.Func(SendMailOK),
                new CommonAskWnd.Func(SendMailCancel));
        }
    }

    /// <summary>
    /// Addresses the reply to the original mail's SenderID and Sender. The lock stays set until
    /// SendMailResponse's dialog or OnTimeout releases it.
    /// </summary>
    private bool SendMailOK()
    {
        m_NowScene = Scene.SEND;

        C2M_SendMail Mail = new C2M_SendMail();
        Mail.ReceiverID = m_NowMail.m_Mail.SenderID;
        Mail.Receiver = m_NowMail.m_Mail.Sender;
        Mail.Title = m_SendTitle.text;
        Mail.Content = m_SendContect.text;
        TELRELIN.NetworkTasks.NetworkTask.PostPacket(Mail, this);
        
        return true;
    }

    private bool SendMailCancel()
    {
        m_NowScene = Scene.SEND;
        m_MenuLock = false;
        return true;
    }

    /// <summary>
    /// Success shows a tip and a sound, then SendIsSuccess slides the editor out back to the
    /// reading panel. Failure shows the server's own message, and SendIsFail keeps the editor open
    /// and unlocks.
    /// </summary>
    public void SendMailResponse(bool IsSuccess, string Msg)
    {
        if (IsSuccess)
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1035).pString,
                _GAMEDATA_<uint, _STRINGDATA_>.GetData(11).pString,
                new CommonAskWnd.Func(SendIsSuccess),
                new CommonAskWnd.Func(SendIsSuccess));
            NGUITools.PlaySound(GData.dataLoadManager.LoadAsAudioClip("Data/snd912"));
        }
        else
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(string.Empty,
                Msg,
                new CommonAskWnd.Func(SendIsFail),
                new CommonAskWnd.Func(SendIsFail));
        }
    }

    private bool SendIsSuccess()
    {
        m_NowScene = Scene.SEND;
        StartCoroutine(SendLeave("Back"));
        return true;
    }

    private bool SendIsFail()
    {
        m_NowScene = Scene.SEND;
        m_MenuLock = false;
        return true;
    }

    /// <summary>
    /// Releases the lock without changing the scene, leaving the current view usable.
    /// </summary>
    private void OnTimeout()
    {
        m_MenuLock = false;
    }

    /// <summary>
    /// Decodes one comma-separated attachment into an award slot; the first field picks the kind.
    /// Kind 1 is item id and count, for example "1,1001,3". Kind 2 is hero id, star, race, element
    /// and level, for example "2,10,3,1,2,15". Kinds 3 to 7 are a bare count with a fixed icon. A
    /// parse failure or an unknown kind hides the slot.
    /// </summary>
    public void setMailGetItem(string pGet, int nIndex)
    {
        string[] szGets = pGet.Split(new char[] { ',' });
        // The background is shown first, and each rejection path hides it again through
        // CloseMailItem.
        m_AwardBackground[nIndex].gameObject.SetActive(true);
        if (szGets.Length < 2)  // 类别，id，数量
        {
            CloseMailItem(nIndex);
        }
        else
        {
            // 类别
            int nType = 0;
            if (!int.TryParse(szGets[0], out nType))
            {
                CloseMailItem(nIndex);
                return;
            }
            // 数据 id
            uint uItemID = 0;
            // 数量
            int nNums = 0;
            switch (nType)
            {
                case 1:
                {
                    // 数据 ID
                    if (!uint.TryParse(szGets[1], out uItemID))
                    {
                        CloseMailItem(nIndex);
                        return;
                    }
                
                    _ITEMDATA_ pItem = _GAMEDATA_<uint, _ITEMDATA_>.GetData(uItemID);
                    // 数量
                    nNums = 0;
                    if (int.TryParse(szGets[2], out nNums))
                    {
                        if (pItem == null || nNums <= 0)
                        {
                            CloseMailItem(nIndex);
                            return;
                        }
                    }
                    m_AwardCount[nIndex].gameObject.SetActive(true);
                    // The label shows the third field's raw text rather than the parsed nNums.
                    m_AwardCount[nIndex].text = szGets[2];
                    m_AwardHeroSet[nIndex].gameObject.SetActive(false);
                    m_AwardPic[nIndex].gameObject.SetActive(true);   
                    m_AwardPic[nIndex].atlas = GData.dataLoadManager.LoadObject(pItem.pAtlas).GetComponent<UIAtlas>();
                    m_AwardPic[nIndex].spriteName = pItem.pSprite;
                    break;
                }
                case 2:
                {
                    if (szGets.Length < 6)
                    {
                        CloseMailItem(nIndex);
                        return;
                    }
                    
                    // 英雄 ID
                    uItemID = 0;
                    if (!uint.TryParse(szGets[1], out uItemID))
                    {
                        CloseMailItem(nIndex);
                        return;
                    }
                
                    int nHeroStar = 0;
                    // 英雄种族
                    int nHeroType = 0;
                    // 英雄属性
                    int nHeroElement = 0;
                    // 英雄等级
                    int nHeroLevel = 0;

                    if (!int.TryParse(szGets[2], out nHeroStar))
                    {
                        CloseMailItem(nIndex);
                        return;
                    }
                    if (!int.TryParse(szGets[3], out nHeroType))
                    {
                        CloseMailItem(nIndex);
                        return;
                    }
                    if (!int.TryParse(szGets[4], out nHeroElement))
                    {
                        CloseMailItem(nIndex);
                        return;
                    }
                    if (!int.TryParse(szGets[5], out nHeroLevel))
                    {
                        CloseMailItem(nIndex);
                        return;
                    }
                    m_AwardCount[nIndex].gameObject.SetActive(false);
                    m_AwardHeroSet[nIndex].gameObject.SetActive(true);
                    // The byte casts keep only the low 8 bits, so a star or level of 300 would
                    // become 44.
                    DB_HERO_DATA pHero = DB_HERO_DATA.CreateHero(uItemID, (byte)nHeroStar, 0);
                    if (pHero == null)
                    {
                        CloseMailItem(nIndex);
                        return;
                    }
                    pHero.element = (byte)nHeroElement;
                    pHero.type = (byte)nHeroType;
                    pHero.level = (byte)nHeroLevel;
                    // Experience is taken from the table for the given level, and the puzzle skill
                    // is derived from the overridden race and element, so both must be set after
                    // those fields.
                    pHero.exp = _EXPDATA_.g_HeroExp.GetExp((byte)nHeroLevel);
                    pHero.puzzle_skill = DB_HERO_DATA.DecidePuzzleSkill(pHero.type, pHero.element, pHero.HeroData);
                    m_AwardHeroSet[nIndex].SetData(pHero);

                    m_AwardPic[nIndex].gameObject.SetActive(true);
                    
                    break;
                }
                case 3:
                {
                    // 数量
                    nNums = 0;
                    if (!int.TryParse(szGets[1], out nNums))
                    {
                        CloseMailItem(nIndex);
                        return;
                    }
                    m_AwardCount[nIndex].gameObject.SetActive(true);
                    m_AwardCount[nIndex].text = nNums.ToString();
                    m_AwardHeroSet[nIndex].gameObject.SetActive(false);
                    m_AwardPic[nIndex].gameObject.SetActive(true);
                    // Kinds 3 to 7 share this atlas and differ only in sprite name. The count is
                    // reformatted from the parsed integer, so "5,007" displays "7".
                    m_AwardPic[nIndex].atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
                    m_AwardPic[nIndex].spriteName = "reputation";
                    break;
                }
                case 4:
                {
                    // 数量
                    nNums = 0;
                    if (!int.TryParse(szGets[1], out nNums))
                    {
                        CloseMailItem(nIndex);
                        return;
                    }
                    m_AwardCount[nIndex].gameObject.SetActive(true);
                    m_AwardCount[nIndex].text = nNums.ToString();
                    m_AwardHeroSet[nIndex].gameObject.SetActive(false);
                    m_AwardPic[nIndex].gameObject.SetActive(true);
                    m_AwardPic[nIndex].atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
                    m_AwardPic[nIndex].spriteName = "money";
                    break;
                }
                case 5:
                {
                    // 数量
                    nNums = 0;
                    if (!int.TryParse(szGets[1], out nNums))
                    {
                        CloseMailItem(nIndex);
                        return;
                    }
                    m_AwardCount[nIndex].gameObject.SetActive(true);
                    m_AwardCount[nIndex].text = nNums.ToString();
                    m_AwardHeroSet[nIndex].gameObject.SetActive(false);
                    m_AwardPic[nIndex].gameObject.SetActive(true);
                    m_AwardPic[nIndex].atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
                    m_AwardPic[nIndex].spriteName = "point";
                    break;   
                }  
                case 6:
                {
                    // 数量
                    nNums = 0;
                    if (!int.TryParse(szGets[1], out nNums))
                    {
                        CloseMailItem(nIndex);
                        return;
                    }
                    m_AwardCount[nIndex].gameObject.SetActive(true);
                    m_AwardCount[nIndex].text = nNums.ToString();
                    m_AwardHeroSet[nIndex].gameObject.SetActive(false);
                    m_AwardPic[nIndex].gameObject.SetActive(true);
                    m_AwardPic[nIndex].atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
                    m_AwardPic[nIndex].spriteName = "ap";
                    break;      
                }
                case 7:
                {
                    // 数量
                    nNums = 0;
                    if (!int.TryParse(szGets[1], out nNums))
                    {
                        CloseMailItem(nIndex);
                        return;
                    }
                    m_AwardCount[nIndex].gameObject.SetActive(true);
                    m_AwardCount[nIndex].text = nNums.ToString();
                    m_AwardHeroSet[nIndex].gameObject.SetActive(false);
                    m_AwardPic[nIndex].gameObject.SetActive(true);
                    m_AwardPic[nIndex].atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
                    m_AwardPic[nIndex].spriteName = "exp";
                    break;   
                }    
                default:
                {
                    CloseMailItem(nIndex);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Hides every part of the slot and clears its count label so stale text does not remain.
    /// </summary>
    public void CloseMailItem(int nIndex)
    {
        m_AwardBackground[nIndex].gameObject.SetActive(false);
        m_AwardCount[nIndex].text = string.Empty;
        m_AwardPic[nIndex].gameObject.SetActive(false);
        m_AwardHeroSet[nIndex].gameObject.SetActive(false);
    }

    /// <summary>
    /// Requests the attachments of the mail open in the reading panel. It returns early when no
    /// mail has been opened or neither attachment field is set, and it changes neither m_MenuLock
    /// nor the scene.
    /// </summary>
    public void GetMailItem()
    {
        if (m_NowMail == null)
        {
            return;
        }

        if (m_NowMail.m_Mail.pGet1 == string.Empty && m_NowMail.m_Mail.pGet2 == string.Empty)
        {
            return;
        }

        C2M_GetMailItem Protocol = new C2M_GetMailItem();
        Protocol.lMailID = m_NowMail.m_Mail.UniqID;
        TELRELIN.NetworkTasks.NetworkTask.PostPacket(Protocol, this);
    }
}
