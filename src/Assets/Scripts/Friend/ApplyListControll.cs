/*
 * Runs the animated list of guild applicants. LoadApply builds one ApplySet row per
 * DB_GUILDMEMBER_DATA entry and calls Open, which slides the title and the rows in from 750 units
 * to the left with staggered delays. Back and Change go through Leave, which slides the rows out
 * in reverse order. The row at index 0 then starts TitleLeavel, which slides the title out,
 * restores the layout, clears the menu lock and either hands control to GuildControll or loads
 * another window through FriendWndControll. m_NowScene decides how ChangeScene and TouchBack
 * react, and m_MenuLock stops a second Leave from starting while one is running.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using TELRELIN.Network.Protocols.GameClient.GameServer;


public class ApplyListControll : UIBase<ApplyListControll>
{
    #region Field
    public GameObject m_ApplyListTitle;
    public GameObject m_ApplyListMenu;
    public UIGrid m_ListGrid;
    public UIPanel m_ApplyListPanel;
    public UIDraggablePanel m_ApplyListDragPanel;
    public GameObject m_UIEditApply;
    #endregion

    #region Enum
    public enum Scene
    {
        MAIN,
        FUNTION,
        TIP,
        DETAIL,
    }
    #endregion

    #region External_reference
    [HideInInspector]
    public GuildControll m_GuildControll;
    [HideInInspector]
    public FriendWndControll m_FriendWndControll;
    #endregion

    #region Field
    /// <summary>
    /// Rows built by LoadApply. The open and leave coroutines index into this list, so replacing it
    /// while they run can leave their indexes pointing past the end.
    /// </summary>
    private List<ApplySet> m_ApplyList = new List<ApplySet>();
    /// <summary>
    /// World positions saved by Init before anything moves. The title coroutines slide relative to
    /// the saved title position, and Resume puts the title back there.
    /// </summary>
    private Vector3 m_ApplyListTitleStartPos;
    private Vector3 m_ApplyListStartPos;
    public float m_MoveTimeDelta = 0.05f;
    public float m_MoveSpeed = 0.1f;
    /// <summary>
    /// Set by Leave and cleared by TitleLeavel, MemberListIsFail or OnTimeout; while it is set,
    /// further Leave calls return at once.
    /// </summary>
    private bool m_MenuLock;
    
    DB_GUILDMEMBER_DATA m_NowMember;
    private HeroDetail m_HeroDetail;
    public Scene m_NowScene = Scene.MAIN;
    #endregion
    #region System_Method

    /// <summary>
    /// Only the MAIN scene reacts, by starting the leave animation toward NextWnd; the other scenes
    /// ignore the request.
    /// </summary>
    public void ChangeScene(string NextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave(NextWnd);
                break;
            case Scene.FUNTION:
                break;
            case Scene.TIP:
                break;
            case Scene.DETAIL:
                break;
        }
    }

    /// <summary>
    /// MAIN and FUNTION both start the leave animation with "Back". DETAIL forwards to the open
    /// HeroDetail so it can close itself, and TIP does nothing.
    /// </summary>
    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Back();
                break;
            case Scene.FUNTION:
                Back();
                break;
            case Scene.DETAIL:
                m_HeroDetail.Back();
                break;
        }
    }

    /// <summary>
    /// Must run before the open coroutines: it records the start positions they animate back to,
    /// parks the title at local x -750 and activates both objects so the slide-in is visible.
    /// </summary>
    void Init()
    {
        m_ApplyListTitleStartPos = m_ApplyListTitle.transform.position;
        m_ApplyListStartPos = m_ApplyListMenu.transform.position;

        m_ApplyListTitle.transform.localPosition = new Vector3(-750, 0, 0);

        m_ApplyListTitle.SetActive(true);
        m_ApplyListMenu.SetActive(true);
    }

    /// <summary>
    /// Undoes Init after leaving. The title goes back to its saved position, every row goes back to
    /// local x 0 with its y and z kept, and both objects are hidden so the next Open starts from
    /// the same layout.
    /// </summary>
    void Resume()
    {
        m_ApplyListTitle.transform.position = m_ApplyListTitleStartPos;

        for (int i = 0; i < m_ApplyList.Count; i++)
        {
            m_ApplyList[i].transform.localPosition = new Vector3(0, m_ApplyList[i].transform.localPosition.y, m_ApplyList[i].transform.localPosition.z);
        }
        m_ApplyListTitle.SetActive(false);
        m_ApplyListMenu.SetActive(false);
    }
    #endregion

    #region Mono_Methods

    #endregion

    #region Methods
    /// <summary>
    /// A null parent only returns the current instance. Otherwise any existing instance is
    /// destroyed immediately and the ApplyList prefab is created under the parent; if the prefab
    /// lacks this component it is destroyed and null is returned.
    /// </summary>
    public static ApplyListControll Create(Transform parentTransform)
    {
        if (parentTransform == null)
        {
            return m_Self;
        }

        if (m_Self != null)
        {
            if (m_Self.gameObject != null)
            {
                DestroyImmediate(m_Self.gameObject);
            }
            m_Self = null;
        }

        GameObject gameObject = Create(parentTransform, "THSGUIEx/FriendWnd/", "ApplyList");
        if (gameObject != null)
        {
            m_Self = gameObject.GetComponent<ApplyListControll>();
            if (m_Self == null)
            {
                GameObject.Destroy(gameObject);
            }
        }
        return m_Self;
    }
    
    public void Open()
    {
        m_NowScene = Scene.MAIN;
        Init();
        StartCoroutine(TitleOpen());

        // Rows get staggered delays from the panel clip offset divided by -165. Example with
        // clipRange.y = -330 and m_MoveTimeDelta 0.05: firstToOpen is 2 and firstToClose is 7.
        // Rows 0 and 1 start at once, rows 2 to 7 step up by 0.05 s (row 4 waits 0.1 s), and rows
        // after 7 all wait 0.25 s.
        int firstToOpen = (int)(m_ApplyListPanel.clipRange.y / -165);
        int firstToClose = (int)(m_ApplyListPanel.clipRange.y / -165) + 5;
        float delay = 0;
        for (int i = 0; i < m_ApplyList.Count; i++)
        {
            if (i < firstToOpen)
            {
                delay = m_MoveTimeDelta * 0;
            }
            else if (i > firstToClose)
            {
                delay = m_MoveTimeDelta * 5;
            }
            else
            {
                delay = m_MoveTimeDelta * (i - firstToOpen);
            }
            StartCoroutine(MenuOpen(i, delay));
        }
    }

    void Leave(string NextWnd)
    {
        if (m_MenuLock)
            return;
        m_MenuLock = true;

        // With no rows the title leaves directly, because otherwise only the index-0 row would
        // start TitleLeavel.
        if (m_ApplyList.Count > 0)
        {
            int firstToOpen = (int)(m_ApplyListPanel.clipRange.y / -165);
            int firstToClose = (int)(m_ApplyListPanel.clipRange.y / -165) + 5;
            float delay = 0;
            // Rows are launched from last to first, with the outer delays mirrored from Open: rows
            // before firstToOpen wait 0.25 s and rows past firstToClose go at once.
            for (int i = m_ApplyList.Count - 1; i >= 0; i--)
            {
                if (i < firstToOpen)
                {
                    delay = m_MoveTimeDelta * (5);
                }
                else if (i > firstToClose)
                {
                    delay = m_MoveTimeDelta * (0);
                }
                else
                {
                    // Inside the range the delay counts down toward the top. Example: 3 rows and
                    // clipRange.y = 0 take the short-list branch, giving row 2 a delay of 0, row 1
                    // 0.05 s and row 0 0.1 s, so row 0 finishes last and triggers the title.
                    delay = m_MoveTimeDelta * ((m_ApplyList.Count > 5) ? (firstToClose - i) : ((m_ApplyList.Count - 1) - i));
                }
                StartCoroutine(MenuLeavel(i, NextWnd, delay));
            }
        }
        else
        {
            StartCoroutine(TitleLeavel(NextWnd));
        }
    }

    public void Back()
    {
        Leave("Back");
    }

    public void Change()
    {
        Leave("Change");
    }

    public void MemberListOpen()
    {
        m_GuildControll.MemberListOpen();
    }

    /// <summary>
    /// Replaces the current rows with new ones and replays the opening animation.
    /// </summary>
    public void LoadApply(DB_GUILDMEMBER_DATA[] Applys)
    {
        m_ApplyList = ApplySet.Create(Applys);
        Open();
    }

    /// <summary>
    /// The HeroDetail prefab is instantiated once and then reused. While it is shown the main
    /// camera is off, and DetailClose, set as its close callback, turns the camera back on.
    /// </summary>
    private void IconClick(DB_HERO_DATA Hero, HeroSet NowHero)
    {
        if (m_HeroDetail == null)
        {
            m_HeroDetail = (Instantiate(Resources.Load("THSGUIEx/HeroWnd/HeroDetail")) as GameObject).GetComponent<HeroDetail>();
            m_HeroDetail.gameObject.transform.parent = gameObject.transform;
        }
        m_NowScene = Scene.DETAIL;
        GData.m_CameraMain.gameObject.SetActive(false);
        m_HeroDetail.gameObject.SetActive(true);
        m_HeroDetail.m_Close = DetailClose;
        m_HeroDetail.SetData(Hero);
        m_HeroDetail.StartTextRun();
    }

    void DetailClose()
    {
        m_NowScene = Scene.MAIN;
        GData.m_CameraMain.gameObject.SetActive(true);
    }

    private bool MemberListIsSuccess()
    {
        m_NowScene = Scene.FUNTION;
        return true;
    }

    /// <summary>
    /// Also releases the menu lock so Leave can run again.
    /// </summary>
    private bool MemberListIsFail()
    {
        m_NowScene = Scene.FUNTION;
        m_MenuLock = false;
        return true;
    }

    void OnTimeout()
    {
        m_MenuLock = false;
    }
    #endregion

    #region CoroutineMethod
    IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_MoveSpeed)
        {
            // The factor is elapsed time over m_MoveSpeed, so with 0.1 s the title sits 375 units
            // left of its start after 0.05 s. The last frame inside the loop is below 1, so the
            // position is set exactly after the loop.
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_ApplyListTitle.transform.position = Vector3.Lerp(m_ApplyListTitleStartPos + TitleMoveDis, m_ApplyListTitleStartPos, fFactor);

            yield return new WaitForEndOfFrame();
        }
        m_ApplyListTitle.transform.position = m_ApplyListTitleStartPos;
    }

    IEnumerator MenuOpen(int Index, float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);

        Vector3 MovDis = new Vector3(-750, 0, 0);
        Vector3 StartPos = new Vector3(0, m_ApplyList[Index].transform.localPosition.y, m_ApplyList[Index].transform.localPosition.z);
        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_ApplyList[Index].transform.localPosition = Vector3.Lerp(StartPos + MovDis, StartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_ApplyList[Index].transform.localPosition = StartPos;
    }

    IEnumerator TitleLeavel(string NextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_ApplyListTitle.transform.position = Vector3.Lerp(m_ApplyListTitleStartPos, m_ApplyListTitleStartPos + TitleMoveDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_ApplyListTitle.transform.position = m_ApplyListTitleStartPos + TitleMoveDis;

        Resume();
        m_MenuLock = false;

        // "Change" asks the guild window to leave toward MemberListControll and destroys this
        // list. "Back" reopens the guild window with its current member type. Any other name loads
        // that window through the main screen and destroys the whole friend window.
        switch (NextWnd)
        {
            case "Change":
                {
                    if (GuildControll.Self != null)
                    {
                        GuildControll.Self.Leave("MemberListControll");
                    }

                    DestroyImmediate(gameObject);
                    break;
                }
            case "Back":
                {
                    m_GuildControll.Open(m_GuildControll.MemberType);
                    DestroyImmediate(gameObject);
                    break;
                }
            default:
                {
                    m_FriendWndControll.m_MainScreenControll.LoadNextWnd(NextWnd);
                    DestroyImmediate(m_FriendWndControll.gameObject);
                    break;
                }
        }
    }

    IEnumerator MenuLeavel(int Index, string NextWnd, float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);

        Vector3 MovDis = new Vector3(-750, 0, 0);
        Vector3 StartPos = new Vector3(0, m_ApplyList[Index].transform.localPosition.y, m_ApplyList[Index].transform.localPosition.z);
        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_ApplyList[Index].transform.localPosition = Vector3.Lerp(StartPos, StartPos + MovDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_ApplyList[Index].transform.localPosition = StartPos + MovDis;

        // Whichever row has index 0 starts the title animation once its own slide ends, so the
        // title leaves after that row rather than after all rows.
        if (Index == 0) //Title
        {
            StartCoroutine(TitleLeavel(NextWnd));
        }
    }
    #endregion
    #region Event_Handler
    #endregion
}
