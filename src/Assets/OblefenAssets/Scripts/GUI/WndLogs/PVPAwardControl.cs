/*
 * Builds the PVP award list, animates it in and out, and shows what a claim returned. Open sets
 * the scene to MAIN and loads one PVPAwardSet row per award table entry under m_AwardGrid. It then
 * slides the title and each row in from 750 units to the left, with delays based on how far the
 * panel is scrolled. Leave plays this in reverse: rows slide out, and the row at index 0 starts
 * the title exit, which restores layout, clears m_MenuLock and either reopens the PVP window or
 * hands the target window to the map control. Clicking a hero on a row opens a HeroDetail and
 * switches to DETAIL, so back input goes to that window instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Oblefen.Tasks;

using FY;

using TELRELIN.Tasks;
using TELRELIN.Tasks.Base;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using FY.GameData;
using TELRELIN.NetworkTasks;

public class PVPAwardControl : MonoBehaviour
{
    /// <summary>
    /// Chooses which view handles input: MAIN for the award list, DETAIL while a hero detail window
    /// opened from a row is showing.
    /// </summary>
    public enum Scene
    {
        MAIN,
        DETAIL
    }

    public GameObject m_AwardTitle;
    public GameObject m_AwardMenu;
    public Transform m_AwardGrid;
    public UIPanel m_AwardPanel;
    public OpenPointControl m_OpenPointControl;
    public GameObject m_AwardTip;
    public UILabel m_AwardTitleLabel;
    public UILabel m_AwardContent;

    /// <summary>
    /// Row objects in award table order; row i sits at local y = -270 * i, which the
    /// scroll-to-index math in Open and Leave depends on.
    /// </summary>
    private List<GameObject> m_AwardList = new List<GameObject>();
    /// <summary>
    /// Vestige ids collected by the last claim response, handed to OpenPointControl when the reward
    /// tip is closed.
    /// </summary>
    private List<uint> m_ShowNewBooks = new List<uint>();
    /// <summary>
    /// Created on the first hero click and reused after that; TouchBack in DETAIL relies on
    /// DetailOpen having already set it.
    /// </summary>
    private HeroDetail m_HeroDetail;
    
    [HideInInspector]
    public PVPWndControl m_PVPWndControl;

    /// <summary>
    /// Delay in seconds between the starts of neighbouring rows' slides.
    /// </summary>
    public float m_fMoveTimeDelta = 0.05f;
    /// <summary>
    /// Length in seconds of every title and row slide; the coroutines divide elapsed time by it to
    /// get the lerp factor.
    /// </summary>
    public float m_fMoveSpeed = 0.1f;

    /// <summary>
    /// Resting title position recorded by Init before the title is pushed off-screen; all title
    /// slides and Resume work relative to it.
    /// </summary>
    private Vector3 m_AwardTitleStartPos;
    /// <summary>
    /// Set while an exit animation or a claim request is in progress, so a second Leave or AwardGet
    /// call returns early.
    /// </summary>
    private bool m_MenuLock;
    public Scene m_NowScene;

    /// <summary>
    /// Only the MAIN scene starts an exit; in DETAIL the request is dropped.
    /// </summary>
    public void ChangeScene(string NextWnd)
    {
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

    /// <summary>
    /// Records the title's position first and only then shifts it 750 left, so TitleOpen can slide
    /// it back to where it started.
    /// </summary>
    void Init()
    {
        m_AwardTitleStartPos = m_AwardTitle.transform.position;
        m_AwardTitle.transform.position += new Vector3(-750, 0, 0);
        m_AwardTitle.SetActive(true);
        m_AwardMenu.SetActive(true);
    }

    /// <summary>
    /// Undoes Init after the exit: hides both objects and puts rows back at x 0 and the title at
    /// its recorded position, so the next Open starts from the resting layout.
    /// </summary>
    void Resume()
    {
        m_AwardTitle.SetActive(false);
        m_AwardMenu.SetActive(false);

        foreach (GameObject pObj in m_AwardList)
        {
            pObj.transform.localPosition = new Vector3(0, pObj.transform.localPosition.y, pObj.transform.localPosition.z);
        }
        m_AwardTitle.transform.position = m_AwardTitleStartPos;
    }

    public void Open()
    {
        m_NowScene = Scene.MAIN;
        Init();
        LoadAward();

        foreach (GameObject pObj in m_AwardList)
        {
            pObj.transform.localPosition = new Vector3(-750, pObj.transform.localPosition.y, pObj.transform.localPosition.z);
        }

        StartCoroutine(TitleOpen());

        // Dividing the panel's vertical clip offset by the -270 row height gives the index of the
        // top visible row; nBottom is four rows further down. Example: clipRange.y = -540 gives
        // nPos 2 and nBottom 6.
        int nPos = (int)(m_AwardPanel.clipRange.y / -270f);
        int nBottom = (int)(m_AwardPanel.clipRange.y / -270f) + 4;
        float fDelta = 0.0f;
        // Rows at or above nPos start at once, rows from nBottom on wait five steps, and rows in
        // between cascade; with nPos 2 and a 0.05 step, row 4 waits 0.1 s.
        for(int i=0; i<m_AwardList.Count; i++)
        {
            if (i <= nPos)
            {
                fDelta = m_fMoveTimeDelta * 0;
            }
            else if (i >= nBottom)
            {
                fDelta = m_fMoveTimeDelta * 5;
            }
            else
            {
                fDelta = m_fMoveTimeDelta * (i - nPos);
            }
            StartCoroutine(MenuOpen(i, fDelta));
        }
    }

    void Leave(string NextWnd)
    {
        if (m_MenuLock) return;
        m_MenuLock = true;

        if (m_AwardList.Count > 0)
        {
            int nPos = (int)(m_AwardPanel.clipRange.y / -270f);
            int nBottom = (int)(m_AwardPanel.clipRange.y / -270f) + 4;
            float fDelta = 0.0f;
            // Rows are started from last to first. With four rows or fewer, the delay counts up
            // from the bottom row; for example, with three rows, row 2 waits 0, row 1 waits 0.05
            // and row 0 waits 0.1.
            for (int i = m_AwardList.Count - 1; i >= 0; i--)
            {
                if (i < nPos && m_AwardList.Count > 4)
                {
                    fDelta = m_fMoveTimeDelta * 4;
                }
                else if (i > nBottom && m_AwardList.Count > 4)
                {
                    fDelta = m_fMoveTimeDelta * 0;
                }
                else if (m_AwardList.Count > 4)
                {
                    fDelta = m_fMoveTimeDelta * (nBottom - i);
                }
                else
                {
                    fDelta = m_fMoveTimeDelta * (m_AwardList.Count - 1 - i);
                }

                // Only the row at index 0 starts TitleLeavel when it finishes, so the window
                // switch is tied to that row's slide.
                StartCoroutine(MenuLeavel(i, NextWnd, fDelta));
            }
        }
        else
        {
            // With no rows there is nothing to wait for, so the title exit runs directly.
            StartCoroutine(TitleLeavel(NextWnd));
        }
    }

    private void Back()
    {
        // "Back" is the token TitleLeavel checks to reopen the PVP window and destroy this object.
        Leave("Back");
    }

    private void LoadAward()
    {
        //清空数据
        m_AwardList.Clear();

        // Destroy only takes effect at the end of the frame, so the children are also detached to
        // empty the grid before the new rows are added.
        for (int i = 0; i < m_AwardGrid.childCount; i++)
        {
            GameObject.Destroy(m_AwardGrid.GetChild(i).gameObject);
        }
        m_AwardGrid.DetachChildren();

        Object AwardObj = Resources.Load("THSGUIEx/VestigesWnd/PVPAward");
        int nIndex = 0;

        // Walks the award table by index until GetByIndex returns null, stacking each new row 270
        // units below the previous one.
        for (int i = 0; ; i++)
        {
            _PVPAWARDDATA_ pAwardData = _GAMEDATA_<uint, _PVPAWARDDATA_>.GetByIndex(i);
            if (pAwardData == null) break;

            PVPAwardSet pAwardSet = (GameObject.Instantiate(AwardObj) as GameObject).GetComponent<PVPAwardSet>();
            pAwardSet.transform.parent = m_AwardGrid;
            pAwardSet.transform.localPosition = new Vector3(0, -270f * nIndex, 0);
            pAwardSet.SetData(pAwardData.id);
            // Every hero slot on the row opens the detail view when it is clicked.
            foreach (HeroSet pHero in pAwardSet.m_AwardHeroSet)
            {
                pHero.m_ClickFunc = DetailOpen;
            }

            m_AwardList.Add(pAwardSet.gameObject);
            nIndex++;
        }
    }

    private void AwardGet()
    {
        if (m_MenuLock) return;
        m_MenuLock = true;

        // m_MenuLock stays set until AwardGetResponse or OnTimeout clears it.
        C2M_PVPAward Protocol = new C2M_PVPAward();
        NetworkTask.PostPacket(Protocol, this);
        return;
    }

    /// <summary>
    /// Builds one line for each nonzero reward and adds "\n" only when text already exists.
    /// Example: Reputation 0, Money 500 and Exp 20 give a money line followed by an exp line.
    /// </summary>
    public void AwardGetResponse(M2C_PVPAward Protocol)
    {
        m_MenuLock = false;

        string strContent = string.Empty;
        if (Protocol.Reputation > 0)
        {
            strContent = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(191).pString, Protocol.Reputation);
        }
        if (Protocol.Money > 0)
        {
            if (strContent == string.Empty)
            {
                strContent += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(192).pString, Protocol.Money);
            }
            else
            {
                strContent += "\n" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(192).pString, Protocol.Money);
            }
        }
        if (Protocol.FreePoint > 0)
        {
            if (strContent == string.Empty)
            {
                strContent += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(193).pString, Protocol.FreePoint);
            }
            else
            {
                strContent += "\n" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(193).pString, Protocol.FreePoint);
            }            
        }
        if (Protocol.AP > 0)
        {
            if (strContent == string.Empty)
            {
                strContent += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(194).pString, Protocol.AP);
            }
            else
            {
                strContent += "\n" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(194).pString, Protocol.AP);
            }
        }
        if (Protocol.Exp > 0)
        {
            if (strContent == string.Empty)
            {
                strContent += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(195).pString, Protocol.Exp);
            }
            else
            {
                strContent += "\n" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(195).pString, Protocol.Exp);
            }
        }
        // Items and heroes use the same format entry, filled in with the name.
        foreach (DB_ITEM_DATA pItem in Protocol.Item)
        {
            if (strContent == string.Empty)
            {
                strContent += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(196).pString, pItem.ItemData.pName);
            }
            else
            {
                strContent += "\n" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(196).pString, pItem.ItemData.pName);
            }            
        }

        // Cleared for each response, so the open-point tip only lists vestiges unlocked by this
        // claim.
        m_ShowNewBooks.Clear();
        foreach (DB_HERO_DATA Hero in Protocol.Hero)
        {
            if (strContent == string.Empty)
            {
                strContent += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(196).pString, Hero.HeroData.pName);
            }
            else
            {
                strContent += "\n" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(196).pString, Hero.HeroData.pName);
            }

            //攻略
            if (!GData.PlayerParams.m_HeroBookList.ContainsKey(Hero.heroID))
            {
                // Only a hero not yet in m_HeroBookList gets a book entry. Each vestige from
                // GetBook whose uOpenHero contains that hero is then queued once.
                GData.PlayerParams.m_HeroBookList.Add(Hero.heroID, DB_HEROBOOK_DATA.CreateHeroBook(Hero.heroID));
                List<_VESTIGESDATA_> BookList = GData.PlayerParams.GetBook();
                foreach (_VESTIGESDATA_ pVestige in BookList)
                {
                    if (System.Array.Exists(pVestige.uOpenHero, x => { return x == Hero.heroID; }) && !m_ShowNewBooks.Contains(pVestige.id))
                    {
                        m_ShowNewBooks.Add(pVestige.id);
                    }
                }
            }
        }

        m_AwardTitleLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(723).pString;
        m_AwardContent.text = strContent;
        m_AwardTip.SetActive(true);
    }

    /// <summary>
    /// Closing the reward tip chains into the open-point tip only when this claim queued at least
    /// one vestige.
    /// </summary>
    void AwardTipClose()
    {
        if (m_ShowNewBooks.Count > 0)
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

    private bool IsOK()
    {
        return true;
    }

    private bool SwitchToShop()
    {
        m_MenuLock = false;
        MainTask pMainTask = (MainTask)(object)GData.GetTask(TaskType.MainTask);
        pMainTask.m_MainScreenControll.ShopOnClick();

        return true;
    }

    private bool SwitchToHeroSell()
    {
        m_MenuLock = false;
        MainTask pMainTask = (MainTask)(object)GData.GetTask(TaskType.MainTask);
        pMainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROSELL;
        pMainTask.m_MainScreenControll.HeroOnClick();

        return true;
    }

    private bool SwitchToItemSell()
    {
        m_MenuLock = false;
        MainTask pMainTask = (MainTask)(object)GData.GetTask(TaskType.MainTask);
        pMainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.ITEMSELL;
        pMainTask.m_MainScreenControll.HeroOnClick();

        return true;
    }

    private bool SwitchToHeroCombine()
    {
        m_MenuLock = false;
        MainTask pMainTask = (MainTask)(object)GData.GetTask(TaskType.MainTask);
        pMainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROCOMBINE;
        pMainTask.m_MainScreenControll.HeroOnClick();

        return true;
    }

    /// <summary>
    /// The detail window is parented under this object, so it is destroyed along with it.
    /// </summary>
    private void DetailOpen(DB_HERO_DATA Hero, HeroSet NowHero)
    {
        if (m_HeroDetail == null)
        {
            m_HeroDetail = (GameObject.Instantiate(Resources.Load("THSGUIEx/HeroWnd/HeroDetail")) as GameObject).GetComponent<HeroDetail>();
            m_HeroDetail.gameObject.transform.parent = this.gameObject.transform;
        }

        m_NowScene = Scene.DETAIL;
        // The main camera stays off while the detail window is showing; DetailClose, passed in as
        // m_Close, turns it back on and returns to MAIN.
        GData.m_CameraMain.gameObject.SetActive(false);
        m_HeroDetail.gameObject.SetActive(true);
        m_HeroDetail.m_Close = this.DetailClose;
        m_HeroDetail.SetData(Hero);
        m_HeroDetail.StartTextRun();
    }

    private void DetailClose()
    {
        m_NowScene = Scene.MAIN;
        GData.m_CameraMain.gameObject.SetActive(true);
    }

    private void OnTimeout()
    {
        m_MenuLock = false;
    }

    /// <summary>
    /// A linear slide over m_fMoveSpeed seconds. The last frame in the loop stops short of factor
    /// 1, so the title is snapped to its exact resting spot afterwards.
    /// </summary>
    IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-750f, 0f, 0f);
        float fStartTime = Time.time;
        while(Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_AwardTitle.transform.position = Vector3.Lerp(m_AwardTitleStartPos + TitleMoveDis, m_AwardTitleStartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }

        m_AwardTitle.transform.position = m_AwardTitleStartPos;
        yield break;
    }

    IEnumerator MenuOpen(int nIndex, float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);
        Vector3 MovDis = new Vector3(-750f, 0f, 0f);
        // The target x is fixed at 0 rather than read from the row, because Open has already moved
        // every row to -750.
        Vector3 StartPos = new Vector3(0f, m_AwardList[nIndex].transform.localPosition.y, m_AwardList[nIndex].transform.localPosition.z);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_AwardList[nIndex].transform.localPosition = Vector3.Lerp(StartPos + MovDis, StartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }

        m_AwardList[nIndex].transform.localPosition = StartPos;
        yield break;
    }

    IEnumerator TitleLeavel(string pNextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750f, 0f, 0f);
        float fStartTime = Time.time;
        while(Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_AwardTitle.transform.position = Vector3.Lerp(m_AwardTitleStartPos, m_AwardTitleStartPos + TitleMoveDis, fFactor);
            yield return new WaitForEndOfFrame();
        }

        m_AwardTitle.transform.position = m_AwardTitleStartPos + TitleMoveDis;
        // Resume runs only after the slide is finished, so positions are reset while the objects
        // are hidden.
        Resume();

        m_MenuLock = false;

        //场景切换
        switch (pNextWnd)
        {
            case "Back":
                m_PVPWndControl.Open();
                GameObject.Destroy(this.gameObject);
                break;
            default:
                m_PVPWndControl.m_VestigesMapControll.ChangeSceneDestory(pNextWnd);
                break;
        }

        yield break;
    }

    /// <summary>
    /// Slides one row from x 0 to -750 after its delay; only the row at index 0 starts the title
    /// exit.
    /// </summary>
    IEnumerator MenuLeavel(int nIndex, string pNextWnd, float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);
        Vector3 MovDis = new Vector3(-750f, 0f, 0f);
        Vector3 StartPos = new Vector3(0f, m_AwardList[nIndex].transform.localPosition.y, m_AwardList[nIndex].transform.localPosition.z);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_AwardList[nIndex].transform.localPosition = Vector3.Lerp(StartPos, StartPos + MovDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_AwardList[nIndex].transform.localPosition = StartPos + MovDis;

        if (nIndex == 0)
        {
            StartCoroutine(TitleLeavel(pNextWnd));
        }
    }
}
