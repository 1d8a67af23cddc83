/*
 * Shows a scrolling list of award rows, one per world-boss data entry, and slides the title and
 * rows in and out with staggered coroutines. Open records where the title rests, loads the rows
 * and starts the slide-in. Leave slides the rows out in reverse order, and row 0 then starts the
 * title slide-out, which restores positions, clears m_MenuLock and moves to the next window. A
 * hero click opens a shared detail view, and the server reply for the rank award builds a tip
 * listing each reward and any books newly opened by new heroes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RankAwardControl: MonoBehaviour
{
    public enum Scene
    {
        MAIN,
        DETAIL,
    };
    /// <summary>
    /// Chooses what TouchBack does: MAIN leaves this window, DETAIL passes the back press to the
    /// hero detail view.
    /// </summary>
    public Scene m_NowScene;

    public GameObject m_AwardTitle;
    public GameObject m_AwardMenu;
    public Transform m_AwardGrid;
    /// <summary>
    /// Instantiated award rows in load order; index i sits at local y = -270 * i, and the slide
    /// coroutines address rows by this index.
    /// </summary>
    private List<GameObject> m_AwardList = new List<GameObject>();
    public UIPanel m_AwardPanel;
    private HeroDetail m_HeroDetail;

    public OpenPointControl m_OpenPointControl;

    public GameObject m_AwardTip;
    public UILabel m_AwardTitleLabel;
    public UILabel m_AwardContent;
    /// <summary>
    /// Book ids to announce after the award tip closes; filled by AwardGetResponse with no
    /// duplicates and cleared on each reply.
    /// </summary>
    private List<uint> m_ShowNewBooks = new List<uint>();

    [HideInInspector]
    public RankSubControl m_RankSubControl;

    /// <summary>
    /// Resting world position of the title, captured by Init; all title slides are measured from
    /// it.
    /// </summary>
    private Vector3 m_AwardTitleStartPos;

    /// <summary>
    /// Stagger step in seconds between rows starting their slide.
    /// </summary>
    public float m_fMoveTimeDelta = 0.05f;
    /// <summary>
    /// Length in seconds of each single slide.
    /// </summary>
    public float m_fMoveSpeed = 0.1f;
    /// <summary>
    /// Set while a leave animation runs so repeated ChangeScene or back presses are ignored;
    /// cleared when the title finishes leaving, by the Switch methods and by OnTimeout.
    /// </summary>
    private bool m_MenuLock;

    public void ChangeScene(string NextWnd)
    {
        // Only MAIN reacts; in DETAIL a scene change request is dropped.
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave(NextWnd);
                break;
        }
    }

    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Back();
                break;
            case Scene.DETAIL:
                m_HeroDetail.Back();
                break;
        }
    }

    void Init()
    {
        // The position must be read before the -750 shift, so Resume has to have put the title
        // back at rest first or each Open would drift further left.
        m_AwardTitleStartPos = m_AwardTitle.transform.position;
        m_AwardTitle.transform.position += new Vector3(-750, 0, 0);
        m_AwardTitle.SetActive(true);
        m_AwardMenu.SetActive(true);
    }

    void Resume()
    {
        m_AwardTitle.SetActive(false);
        m_AwardMenu.SetActive(false);
        // Resets every row to x = 0 and the title to its resting place so the next Init captures
        // the true positions.
        foreach(GameObject tmp in m_AwardList.ToArray())
        {
            tmp.transform.localPosition = new Vector3(0, tmp.transform.localPosition.y, tmp.transform.localPosition.z);
        }
        m_AwardTitle.transform.position = m_AwardTitleStartPos;
    }

    public void Open()
    {
        this.m_NowScene = Scene.MAIN;
        Init();
        LoadAward();
        // Rows are pushed off to x = -750 at once so they stay hidden until their delayed MenuOpen
        // begins.
        foreach(GameObject tmp in m_AwardList.ToArray())
        {
            tmp.transform.localPosition = new Vector3(-750, tmp.transform.localPosition.y, tmp.transform.localPosition.z);
        }
        //Slide In
        StartCoroutine(TitleOpen());

        // Rows are 270 units apart, so dividing the clip range y by -270 gives a row index; e.g. y
        // = -540 gives nBeginIndex 2 and nEndIndex 6.
        int nBeginIndex = (int)(m_AwardPanel.clipRange.y / -270);
        int nEndIndex = (int)(m_AwardPanel.clipRange.y / -270) + 4;

        float fDelayTime = 0;
        // With begin 2, end 6 and a 0.05 step, rows 0 to 2 start at once, rows 3, 4 and 5 after
        // 0.05, 0.10 and 0.15 seconds, and row 6 onward after 0.25 seconds.
        for (int i = 0; i < m_AwardList.Count; ++i)
        {
            if (i <= nBeginIndex)
            {
                fDelayTime = m_fMoveTimeDelta * 0;
            }
            else if (i >= nEndIndex)
            {
                fDelayTime = m_fMoveTimeDelta * 5;
            }
            else
            {
                fDelayTime = m_fMoveTimeDelta * (i - nBeginIndex);
            }

            StartCoroutine(MenuOpen(i, fDelayTime));
        }
    }

    void Leave(string NextWnd)
    {
        // A second call while a leave is running would start duplicate coroutines and a second
        // window change, so it returns early.
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;

        // With no rows there is no row 0 to trigger the title, so the title leaves directly.
        if(m_AwardList.Count > 0)
        {
            int nBeginIndex = (int)(m_AwardPanel.clipRange.y / -270);
            int nEndIndex = (int)(m_AwardPanel.clipRange.y / -270) + 4;

            float fDelayTime = 0;
            // Runs from the last row down; delays mirror Open. Example with 8 rows, begin 2, end
            // 6: rows 7 and 6 wait 0, rows 5 to 2 wait 1 to 4 steps, rows 1 and 0 wait 4 steps.
            for (int i = m_AwardList.Count - 1; i >= 0; --i)
            {
                if (i < nBeginIndex && m_AwardList.Count > 4)
                {
                    fDelayTime = m_fMoveTimeDelta * 4;
                }
                else if (i > nEndIndex && m_AwardList.Count > 4)
                {
                    fDelayTime = m_fMoveTimeDelta * 0;
                }
                else if (m_AwardList.Count > 4)
                {
                    fDelayTime = m_fMoveTimeDelta * (nEndIndex - i);
                }
                else
                {
                    // With four or fewer rows the window is ignored and the last row leaves first;
                    // for 3 rows the delays are 0, 1 and 2 steps for rows 2, 1 and 0.
                    fDelayTime = m_fMoveTimeDelta * (m_AwardList.Count - 1 - i);
                }

                StartCoroutine(MenuLeavel(i, NextWnd, fDelayTime));
            }
        }
        else
        {
            StartCoroutine(TitleLeavel(NextWnd));
        }       
    }

    void Back()
    {
        // "Back" is matched as a literal in TitleLeavel to return to the rank sub window instead
        // of loading a named window.
        Leave("Back");
    }

    void LoadAward()
    {
        m_AwardList.Clear();

        // Destroy is deferred to the end of the frame, so DetachChildren then removes the old rows
        // from the grid right away.
        for (int i = 0; i < m_AwardGrid.childCount; ++i)
        {
            Destroy(m_AwardGrid.GetChild(i).gameObject);
        }
        m_AwardGrid.DetachChildren();

        Object AwardObj = Resources.Load("THSGUIEx/VestigesWnd/WorldBossAward");
        int nCount = 0;
        // Walks the world-boss table by index until GetByIndex returns null; entries with an id
        // below 10001 are skipped.
        for (int index = 0; ; ++index)
        {
            if(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._WORLDBOSSDATA_>.GetByIndex(index) == null)
            {
                break;
            }
            else if(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._WORLDBOSSDATA_>.GetByIndex(index).id < 10001)
            {
                continue;
            }
            GameObject AwardTmp = Instantiate(AwardObj) as GameObject; 
            WorldBossAwardSet AwardScript = AwardTmp.GetComponent<WorldBossAwardSet>();
            AwardScript.transform.parent = m_AwardGrid;
            // nCount counts only rows actually built, so skipped entries leave no gap in the
            // 270-unit spacing.
            AwardScript.transform.localPosition = new Vector3( 0, -270 * nCount, 0);
            AwardScript.SetData(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._WORLDBOSSDATA_>.GetByIndex(index).id);
            // Every hero slot in the row opens the shared detail view on click.
            foreach (HeroSet tmp in AwardScript.m_AwardHeroSet)
            {
                tmp.m_ClickFunc = DetailOpen;
            }
            m_AwardList.Add(AwardTmp);
            ++nCount;
        }
    }

    void AwardGet()
    {
        TELRELIN.NetworkTasks.NetworkTask.PostPacket(new TELRELIN.Network.Protocols.GameClient.GameServer.C2M_GetActivityRankAward(), this);
    }

    public void AwardGetResponse(TELRELIN.Network.Protocols.GameClient.GameServer.M2C_GetActivityRankAward Protocol)
    {
        string szString = string.Empty;
        // Each reward with a positive amount adds one formatted line; only the first line has no
        // leading newline, so the tip never starts with a blank line.
        if (Protocol.Reputation > 0)
        {
            szString = string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(191).pString, Protocol.Reputation);
        }
        if (Protocol.Money > 0)
        {
            if (szString == string.Empty)
            {
                szString += string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(192).pString, Protocol.Money);
            }
            else
            {
                szString += "\n" + string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(192).pString, Protocol.Money);
            }
        }
        if (Protocol.FreePoint > 0)
        {
            if (szString == string.Empty)
            {
                szString += string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(193).pString, Protocol.FreePoint);
            }
            else
            {
                szString += "\n" + string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(193).pString, Protocol.FreePoint);
            }
        }
        if (Protocol.AP > 0)
        {
            if (szString == string.Empty)
            {
                szString += string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(194).pString, Protocol.AP);
            }
            else
            {
                szString += "\n" + string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(194).pString, Protocol.AP);
            }
        }
        if (Protocol.Exp > 0)
        {
            if (szString == string.Empty)
            {
                szString += string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(195).pString, Protocol.Exp);
            }
            else
            {
                szString += "\n" + string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(195).pString, Protocol.Exp);
            }
        }

        // Items and heroes use the same format string, filled with the item or hero name.
        foreach (TELRELIN.Network.Protocols.GameClient.GameServer.DB_ITEM_DATA tmp in Protocol.Item)
        {
            if (szString == string.Empty)
            {
                szString += string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(196).pString, tmp.ItemData.pName);
            }
            else
            {
                szString += "\n" + string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(196).pString, tmp.ItemData.pName);
            }
        }

        m_ShowNewBooks.Clear();
        foreach (TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA tmp in Protocol.Hero)
        {
            TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA Hero = tmp;
            if (szString == string.Empty)
            {
                szString += string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(196).pString, Hero.HeroData.pName);
            }
            else
            {
                szString += "\n" + string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(196).pString, Hero.HeroData.pName);
            }

            // Only a hero not yet in the book list counts as new; it is added there, and every
            // book whose uOpenHero array holds its id is queued once for the open-point display.
            if (!GData.PlayerParams.m_HeroBookList.ContainsKey(Hero.heroID))
            {
                GData.PlayerParams.m_HeroBookList.Add(Hero.heroID, TELRELIN.Network.Protocols.GameClient.GameServer.DB_HEROBOOK_DATA.CreateHeroBook(Hero.heroID));
                List<TELRELIN.GameData._VESTIGESDATA_> ltBook = GData.PlayerParams.GetBook();
                foreach (TELRELIN.GameData._VESTIGESDATA_ tmpBook in ltBook)
                {
                    if (System.Array.Exists(tmpBook.uOpenHero, x => x == Hero.heroID) && !m_ShowNewBooks.Contains(tmpBook.id))
                    {
                        m_ShowNewBooks.Add(tmpBook.id);
                    }
                }
            }
        }
        m_AwardTitleLabel.text = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(723).pString;
        m_AwardContent.text = szString;

        // The tip stays up until AwardTipClose, which then decides whether to show the queued
        // books.
        m_AwardTip.SetActive(true);
    }

    void AwardTipClose()
    {
        // With new books the tip is swapped for the open-point control holding their ids;
        // otherwise the tip just closes.
        if(m_ShowNewBooks.Count > 0)
        {
            m_AwardTip.SetActive(false);
            m_OpenPointControl.gameObject.SetActive(true);
            m_OpenPointControl.SetData(m_ShowNewBooks.ToArray());
        }
        else
        {
            m_AwardTip.SetActive(false);
        }
    }

    void OpenPointTipClose()
    {
        m_OpenPointControl.gameObject.SetActive(false);
    }

    bool IsOK()
    {
        return true;
    }

    bool SwitchToShop()
    {
        m_MenuLock = false;
        // Each Switch method clears the menu lock, then has the main screen controller open the
        // target; the three hero variants set m_NextWnd before HeroOnClick.
        Oblefen.Tasks.MainTask MainTask = (Oblefen.Tasks.MainTask)GData.GetTask(TELRELIN.Tasks.Base.TaskType.MainTask);
        MainTask.m_MainScreenControll.ShopOnClick();

        return true;
    }

    bool SwitchToHeroSell()
    {
        m_MenuLock = false;
        Oblefen.Tasks.MainTask MainTask = (Oblefen.Tasks.MainTask)GData.GetTask(TELRELIN.Tasks.Base.TaskType.MainTask);
        MainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROSELL;
        MainTask.m_MainScreenControll.HeroOnClick();

        return true;
    }

    bool SwitchToItemSell()
    {
        m_MenuLock = false;
        Oblefen.Tasks.MainTask MainTask = (Oblefen.Tasks.MainTask)GData.GetTask(TELRELIN.Tasks.Base.TaskType.MainTask);
        MainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.ITEMSELL;
        MainTask.m_MainScreenControll.HeroOnClick();

        return true;
    }

    bool SwitchToHeroCombine()
    {
        m_MenuLock = false;
        Oblefen.Tasks.MainTask MainTask = (Oblefen.Tasks.MainTask)GData.GetTask(TELRELIN.Tasks.Base.TaskType.MainTask);
        MainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROCOMBINE;
        MainTask.m_MainScreenControll.HeroOnClick();

        return true;
    }

    void DetailOpen(TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA Hero, HeroSet NowHero)
    {
        // The detail view is created once and parented here, then reused; it goes away when this
        // object is destroyed.
        if (m_HeroDetail == null)
        {
            GameObject HeroDetail = Instantiate(Resources.Load("THSGUIEx/HeroWnd/HeroDetail")) as GameObject;
            m_HeroDetail = HeroDetail.GetComponent<HeroDetail>();
            m_HeroDetail.gameObject.transform.parent = this.gameObject.transform;
        }
        m_NowScene = Scene.DETAIL;
        // The main camera is turned off while the detail view is shown and turned back on by
        // DetailClose, which the view calls through m_Close.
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

    void OnTimeout()
    {
        m_MenuLock = false;
    }

    IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        float fStartTime = Time.time;
        // Linear slide over m_fMoveSpeed seconds; the last frame ends with a factor below 1, so
        // the position is snapped to the target afterwards.
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_AwardTitle.transform.position = Vector3.Lerp(m_AwardTitleStartPos + TitleMoveDis, m_AwardTitleStartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_AwardTitle.transform.position = m_AwardTitleStartPos;
    }

    IEnumerator MenuOpen(int nIndex, float fDelayTime)
    {
        // The row slides in from x = -750 to x = 0, keeping its y and z.
        yield return new WaitForSeconds(fDelayTime);
        Vector3 MovDis = new Vector3(-750, 0, 0);
        Vector3 StartPos = new Vector3(0, m_AwardList[nIndex].transform.localPosition.y, m_AwardList[nIndex].transform.localPosition.z);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_AwardList[nIndex].transform.localPosition = Vector3.Lerp(StartPos + MovDis, StartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_AwardList[nIndex].transform.localPosition = StartPos;
    }

    IEnumerator TitleLeavel(string pNextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_AwardTitle.transform.position = Vector3.Lerp(m_AwardTitleStartPos, m_AwardTitleStartPos + TitleMoveDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_AwardTitle.transform.position = m_AwardTitleStartPos + TitleMoveDis;

        // Resume runs before the destroy so the row and title positions are reset when the window
        // goes away.
        Resume();
        m_MenuLock = false;
        switch (pNextWnd)
        {
            // "Back" reopens the rank sub window with 101 and destroys this window; any other
            // value loads that window through the main screen controller and destroys the vestiges
            // window object.
            case "Back":
                m_RankSubControl.Open(101);
                Destroy(this.gameObject);
                break;
            default:
                m_RankSubControl.m_RankControl.m_MainScreenControll.LoadNextWnd(pNextWnd);
                Destroy(m_RankSubControl.m_RankControl.m_VestigesWndControll.gameObject);
                break;
        }
    }

    IEnumerator MenuLeavel(int nIndex, string pNextWnd, float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);

        Vector3 MovDis = new Vector3(-750, 0, 0);
        Vector3 StartPos = new Vector3(0, m_AwardList[nIndex].transform.localPosition.y, m_AwardList[nIndex].transform.localPosition.z);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_AwardList[nIndex].transform.localPosition = Vector3.Lerp(StartPos, StartPos + MovDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_AwardList[nIndex].transform.localPosition = StartPos + MovDis;
        // Row 0 starts the title slide-out after it finishes; it has the longest delay only while
        // no row before the window waits longer.
        if(nIndex == 0)
        {
            StartCoroutine(TitleLeavel(pNextWnd));
        }
    }
}
