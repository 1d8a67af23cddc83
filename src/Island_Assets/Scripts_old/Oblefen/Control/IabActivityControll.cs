/*
 * A Unity window lists activity award rows of one category, animates them in and out, and handles
 * claiming or topping up for each award. `Open` stores the title position, builds rows from
 * `GData.PlayerParams.m_ActivityAwardList` for the current `m_Type`, and starts the slide-in
 * coroutines. Tab clicks, `Reload` and network responses all go through `Leave`. `Leave` locks the
 * menu and slides every row out with staggered delays. When row 0 finishes, it rebuilds the list
 * for the new category, or starts the title's exit. Claim and progress checks sum the player's
 * `m_DesComList` points by rules chosen from `m_Type`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Oblefen;
using FY.GameData;
using Newtonsoft.Json;

/// <summary>
/// The component must be opened through `Open`, because `Init` records `m_AwardTitleStartPos`,
/// which the title and `Resume` later restore to.
/// </summary>
public class IabActivityControll
    : MonoBehaviour {

    public enum Scene {
        MAIN,
    }

    /// <summary>
    /// Scene references are assigned in the inspector; `m_AwardGrid` is the parent that
    /// `LoadIabActivity` empties and refills with award rows.
    /// </summary>
    public GameObject m_AwardTitle;
    public GameObject m_AwardMenu;
    public Transform m_AwardGrid;
    public UILabel m_AwardLabel;
    public UIPanel m_AwardPanel;
    public OpenPointControl m_OpenPointControl;
    public GameObject m_WorldBossAward;
    public GameObject m_AwardDetail;
    public UILabel m_AwardDetailCommont;
    public AwardSet m_AwardDetailSet;

    /// <summary>
    /// Captured once in `Init` before the title is pushed off-screen; every title slide
    /// interpolates relative to it.
    /// </summary>
    private Vector3 m_AwardTitleStartPos;
    /// <summary>
    /// Set by `Leave` and cleared when an exit animation ends or a callback returns, so a second
    /// tab click during an exit is ignored.
    /// </summary>
    private bool m_MenuLock;
    /// <summary>
    /// The award category shown: 3 ("DayPoint"), 2 ("TotalPoint") or 4 ("TotalCost"), as set by
    /// `Leave` and `MenuLeavel`. It picks the rows, the highlighted tab and the point-summing rule.
    /// </summary>
    private uint m_Type;

    // Map Mark Res
    private uint m_MapID;
    private uint m_NowPointID;

    private bool m_IsLast;

    private UITexture m_Background;

    // Hero Detail
    private HeroDetail m_HeroDetail;
    private uint[] m_PointAry;

    public UILabel m_Label;
    public MainScreenControll m_MainScreenControll;

    /// <summary>
    /// Stagger step in seconds between rows; with 0.05, a row three places below the first visible
    /// row starts 0.15 s later.
    /// </summary>
    public float m_fMoveTimeDelta = 0.05f;
    /// <summary>
    /// Used as the duration in seconds of each slide, not as a speed: the title and rows cover
    /// their 750-unit move in this time.
    /// </summary>
    public float m_fMoveSpeed = 0.1f;

    public Scene m_NowScene;
    /// <summary>
    /// Rows in the order they were created, so index i sits at local y = -165 * i; the animations
    /// address rows by this index.
    /// </summary>
    private List<GameObject> m_PointList = new List<GameObject>();

    /// <summary>
    /// Category tabs; `LoadIabActivity` enlarges index 0 for type 3, 1 for type 2 and 2 for type 4.
    /// </summary>
    public GameObject[] m_TitalBtn = new GameObject[4];
    
    /// <summary>
    /// The only scene value is `MAIN`, so going back always destroys the window.
    /// </summary>
    public void TouchBack() {
        switch (m_NowScene) {
            case Scene.MAIN: Back(); break;
        }
    }

    /// <summary>
    /// Pushes the title 750 units left of its stored start so `TitleOpen` can slide it back, and
    /// resets the category to type 3.
    /// </summary>
    void Init() {

        m_AwardTitleStartPos = m_AwardTitle.transform.position;
        m_AwardTitle.transform.position += new Vector3(-750, 0, 0);
        m_AwardTitle.SetActive(true);
        m_AwardMenu.SetActive(true);
        m_Type = 3;
    }

    /// <summary>
    /// Returns the view to its resting state: title and menu hidden, rows at x = 0, and the title
    /// back at its start. The animations call it before reactivating or closing.
    /// </summary>
    void Resume() {
        m_AwardTitle.SetActive(false);
        m_AwardMenu.SetActive(false);

        foreach (GameObject country in m_PointList) {
            country.transform.localPosition = new Vector3(0, country.transform.localPosition.y, country.transform.localPosition.z);
        }
        
        m_AwardTitle.transform.position = m_AwardTitleStartPos;
    }


    /// <summary>
    /// Rows are built at x = 0 and then moved to x = -750, so every `MenuOpen` coroutine slides its
    /// row from off-screen into place.
    /// </summary>
    public void Open() { 

        m_NowScene = Scene.MAIN;
        Init();
        LoadIabActivity();        

        foreach( GameObject country in m_PointList ) {
            country.transform.localPosition = new Vector3(-750, country.transform.localPosition.y, country.transform.localPosition.z);
        }
        StartCoroutine(TitleOpen());
        OpenMenu();
    }

    /// <summary>
    /// Gives each row a start delay based on where it sits relative to the scroll position. Rows
    /// above the view start at once, rows in view cascade, and rows below wait five steps.
    /// </summary>
    public void OpenMenu()
    {
        // Rows are 165 units apart, so this is the number of rows scrolled past the top. For
        // example, a clip y of -330 gives nUpIndex 2 and nDownIndex 7.
        int nUpIndex = (int)(m_AwardPanel.clipRange.y / -165.0f);
        int nDownIndex = (int)(m_AwardPanel.clipRange.y / -165.0f) + 5;
        float fDelayTime = 0.0f;

        for (int i = 0; i < m_PointList.Count; ++i)
        {
            // Continuing the example with a 0.05 step: rows 0-2 wait 0 s, rows 3-6 wait 0.05-0.2
            // s, and rows 7 and later wait 0.25 s.
            if (i <= nUpIndex)
            {
                fDelayTime = m_fMoveTimeDelta * 0;
            }
            else if (i >= nDownIndex)
            {
                fDelayTime = m_fMoveTimeDelta * 5;
            }
            else
            {
                fDelayTime = m_fMoveTimeDelta * (i - nUpIndex);
            }
            StartCoroutine(MenuOpen(i, fDelayTime));
        }
    }

    /// <summary>
    /// Rebuilds the row list from scratch for `m_Type`, so any rows or coroutine indices from
    /// before the call no longer refer to the new rows.
    /// </summary>
    public void LoadIabActivity()
    {
        for (int i = 0; i < m_TitalBtn.Length; ++i)
        {
            m_TitalBtn[i].transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        }

        // For any `m_Type` other than 3, 2 or 4, every tab stays at the 0.9 scale.
        switch (m_Type)
        {
            case 3:
                m_TitalBtn[0].transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
                break;
            case 2:
                m_TitalBtn[1].transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
                break;
            case 4:
                m_TitalBtn[2].transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
                break;
        }

        var awardDataList = GData.PlayerParams.m_ActivityAwardList;

        m_PointList.Clear();
        for (int i = 0; i < m_AwardGrid.childCount; ++i)
        {
            Destroy(m_AwardGrid.GetChild(i).gameObject);
        }
        // `Destroy` takes effect only at the end of the frame, so detaching removes the old rows
        // from the grid's child list immediately.
        m_AwardGrid.DetachChildren();

        int nPointCount = 0;
        var prefab = Resources.Load("THSGUIEx/VestigesWnd/Award");

        for (int i = 0; i < GData.PlayerParams.m_ActivityAwardList.Count; i++)
        {
            // Only awards whose `Type` equals the current category become rows; `nPointCount`
            // counts only those, which keeps the rows packed with no gaps.
            if (GData.PlayerParams.m_ActivityAwardList[i].Type != m_Type) { continue; }

            GameObject countryObj = Instantiate(prefab) as GameObject;
            AwardSet countrySc = countryObj.GetComponent<AwardSet>();
            countrySc.transform.parent = m_AwardGrid;
            // The 165-unit spacing here must match the divisor used in `OpenMenu` and `Leave` to
            // turn the clip offset into a row index.
            countrySc.transform.localPosition = new Vector3(0, -165.0f * nPointCount, 0);
            countrySc.SetData(GData.PlayerParams.m_ActivityAwardList[i]);
            // Clicking a row routes its award data back to `ClickAward`.
            countrySc.m_ActivityAwardFunc = ClickAward;

            m_PointList.Add(countryObj);

            countrySc.SetLock(GData.PlayerParams.m_ActivityAwardList[i].bLock);

            // The get mark is shown only on unlocked awards, the ones `ClickAward` tries to claim.
            countrySc.m_GetMark.gameObject.SetActive(!GData.PlayerParams.m_ActivityAwardList[i].bLock);
            
            // The info label follows the first matching award. If none match, the label keeps its
            // earlier text.
            if (nPointCount == 0)
            {
                setInfoLabel(GData.PlayerParams.m_ActivityAwardList[i]);
            }

            nPointCount++;
        }
        
    }

    /// <summary>
    /// An unlocked award is claimed, but only when the player's summed points reach `data.Param`;
    /// otherwise the click does nothing. A locked award instead updates the label and starts a
    /// diamond purchase for the missing points.
    /// </summary>
    public void ClickAward(TELRELIN.Network.Protocols.GameClient.GameServer.DB_ACTIVITYAWARD_DATA data)
    {
        if (!data.bLock)
        {
            int nTypeSum = 0;

            switch (m_Type)
            {
                case 3:
                    // Type 3 counts only `cType` 1 records whose `lTime`, read as `DateTime`
                    // ticks, falls on today's local date.
                    foreach (var cell in GData.PlayerParams.m_DesComList)
                    {
                        if (cell.cType == 1)
                        {
                            var time = new DateTime(cell.lTime);
                            
                            if (time.Date == DateTime.Today)
                            {
                                nTypeSum += cell.nPoint;
                            }
                        }
                    }

                    // A shortfall returns with no message and no request; for example, 80 points
                    // against a Param of 100 sends nothing.
                    if (nTypeSum < data.Param)
                    {
                        return;
                    }
                    break;
                case 2:
                    // Type 2 counts `cType` 1 records inside the award's [StartTime, ExpireTime]
                    // window, with both ends included.
                    foreach (var cell in GData.PlayerParams.m_DesComList)
                    {
                        if (cell.cType == 1)
                        {
                            if (cell.lTime >= data.StartTime && cell.lTime <= data.ExpireTime)
                            {
                                nTypeSum += cell.nPoint;
                            }
                        }
                    }

                    if (nTypeSum < data.Param)
                    {
                        return;
                    }
                    break;
                case 4:
                    // Type 4 uses the same inclusive window but counts `cType` 2 records.
                    foreach (var cell in GData.PlayerParams.m_DesComList)
                    {
                        if (cell.cType == 2)
                        {
                            if (cell.lTime >= data.StartTime && cell.lTime <= data.ExpireTime)
                            {
                                nTypeSum += cell.nPoint;
                            }
                        }
                    }

                    if (nTypeSum < data.Param)
                    {
                        return;
                    }
                    break;
            }

            // For an `m_Type` other than 3, 2 or 4, no threshold is checked and this request is
            // always sent. The server's `M2C_SaveAward` reply arrives in `SaveAwardRespose`.
            TELRELIN.Network.Protocols.GameClient.GameServer.C2M_SaveAward Protocol = new TELRELIN.Network.Protocols.GameClient.GameServer.C2M_SaveAward();
            Protocol.uAwardID = data.UniqID;
            Protocol.cType = 1;
            TELRELIN.NetworkTasks.NetworkTask.PostPacket(Protocol, this);
        }
        else
        {
            setInfoLabel(data);
            BuyPoint(data);
        }

        return;
    }

    /// <summary>
    /// Sums points with the same per-type rules as `ClickAward`, then picks the first diamond
    /// product whose points plus free points exceed the shortfall.
    /// </summary>
    public void BuyPoint(TELRELIN.Network.Protocols.GameClient.GameServer.DB_ACTIVITYAWARD_DATA data)
    {
        int nTypeSum = 0;
        int nBuyPoint = 0;

        switch (m_Type)
        {
            case 3:
                foreach (var cell in GData.PlayerParams.m_DesComList)
                {
                    if (cell.cType == 1)
                    {
                        var time = new DateTime(cell.lTime);
                        if (time.Date == DateTime.Today)
                        {
                            nTypeSum += cell.nPoint;
                        }
                    }
                }
                break;
            case 2:
                foreach (var cell in GData.PlayerParams.m_DesComList)
                {
                    if (cell.cType == 1)
                    {
                        if (cell.lTime >= data.StartTime && cell.lTime <= data.ExpireTime)
                        {
                            nTypeSum += cell.nPoint;
                        }
                    }
                }
                break;
            case 4:
                foreach (var cell in GData.PlayerParams.m_DesComList)
                {
                    if (cell.cType == 2)
                    {
                        if (cell.lTime >= data.StartTime && cell.lTime <= data.ExpireTime)
                        {
                            nTypeSum += cell.nPoint;
                        }
                    }
                }
                break;
        }

        // For example, a Param of 500 with 380 points counted gives 120 to buy. A shortfall of
        // zero still goes on to the product search.
        nBuyPoint = (int)(data.Param - nTypeSum);

        if (nBuyPoint < 0) {
            return;
        }

        // Scans product data by index until `GetByIndex` returns null. Non-diamond products are
        // skipped before the size check, so they are never chosen.
        var iter = 0;
        do {
            _IABDATA_ pIabData = _GAMEDATA_<string, _IABDATA_>.GetByIndex(iter);
            if (pIabData == null) {
                break;
            }
            if (pIabData.type != _IABDATA_.Type.Diamond) {
                ++iter; 
                continue;
            }

            // For example, with diamond products of 60+0 and 300+30 points and a shortfall of 120,
            // 60 is not more than 120 and 330 is, so the second product is picked. The last index
            // is accepted even when it is too small.
            if (pIabData.nPoint + pIabData.nFreePoint > nBuyPoint || 
                iter == _GAMEDATA_<string, _IABDATA_>.GetMaxCount() - 1) {
                // Only the listed server types start a purchase; for every other type, the chosen
                // product is dropped and the method returns.
                if (GData.g_ServerType == GData.SERVERTYPE.CN_TEST || GData.g_ServerType == GData.SERVERTYPE.CN_BILI || GData.g_ServerType == GData.SERVERTYPE.CN_UO || GData.g_ServerType == GData.SERVERTYPE.CN_IOS) {
                    OnBuyPointCN(pIabData);
                }
                break;
            }

            ++iter;
        } while (true);
    }

    /// <summary>
    /// Shows a loading overlay, tells the server to check for a finished purchase for this login,
    /// then opens the platform SDK's payment with the chosen product.
    /// </summary>
    void OnBuyPointCN(_IABDATA_ iabdata) {
        NowLoading.CreateNowLoading(float.MaxValue, null);

        var checkNetData = new global::TELRELIN.Network.Protocols.GameClient.GameServer.C2M_CheckIfPurchaseFinishedForCN();
        checkNetData.lLoginID = GData.PlayerParams.m_lLoginID;
        checkNetData.tradeNo = string.Empty;
        TELRELIN.NetworkTasks.NetworkTask.PostPacket(checkNetData, this);

        var lBigTime = TELRELIN.Utility.BigTime();

        // The SDK receives the product price multiplied by 10, its point amount, its SKU and name,
        // and a `BigTime` timestamp as a string.
        BSGameSdk.pay(GData.g_bsgameUserID, GData.g_bsgameUserName, GData.PlayerParams.m_pName, "0",
            iabdata.nPrice * 10, iabdata.nPoint, lBigTime.ToString(), iabdata.pSku, iabdata.pName, TitleControll.m_ConnectionData.id.ToString());
    }
    
    /// <summary>
    /// Writes the category name, the award's date window and the player's summed points into
    /// `m_Label`, using string table entry 559 as the format.
    /// </summary>
    public void setInfoLabel( TELRELIN.Network.Protocols.GameClient.GameServer.DB_ACTIVITYAWARD_DATA data)
    {
        if (data == null)
        {
            m_Label.text = string.Empty;
            return;
        }

        // Only award types 4, 2 and 3 produce text. The category name and summing rule below come
        // from `m_Type`, not from `data.Type`.
        if (data.Type != 4 && data.Type != 2 && data.Type != 3)
        {
            m_Label.text = string.Empty;
            return;
        }

        string pType = string.Empty;
        int nPoint = 0;

        switch (m_Type)
        {
            case 3:
                pType = _GAMEDATA_<uint, _STRINGDATA_>.GetData(554).pString;
                foreach (var cell in GData.PlayerParams.m_DesComList)
                {
                    if (cell.cType == 1)
                    {
                        var time = new DateTime(cell.lTime);
                        if (time.Date == DateTime.Today)
                        {
                            nPoint += cell.nPoint;
                        }
                    }
                }
                break;
            case 2:
                pType = _GAMEDATA_<uint, _STRINGDATA_>.GetData(555).pString;
                foreach (var cell in GData.PlayerParams.m_DesComList)
                {
                    if (cell.cType == 1)
                    {
                        if (cell.lTime >= data.StartTime && cell.lTime <= data.ExpireTime)
                        {
                            nPoint += cell.nPoint;
                        }
                    }
                }
                break;
            case 4:
                pType = _GAMEDATA_<uint, _STRINGDATA_>.GetData(556).pString;
                foreach (var cell in GData.PlayerParams.m_DesComList)
                {
                    if (cell.cType == 2)
                    {
                        if (cell.lTime >= data.StartTime && cell.lTime <= data.ExpireTime)
                        {
                            nPoint += cell.nPoint;
                        }
                    }
                }
                break;
        }

        // `StartTime` and `ExpireTime` are read as ticks and rendered year first, then month/day;
        // the two are joined with "~" for the window.
        String cTimeForward = new DateTime(data.StartTime).ToString("yyyy MM/dd");
        String cTimeEnd = new DateTime(data.ExpireTime).ToString("yyyy MM/dd");
        String Protocol = System.String.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(559).pString, pType, cTimeForward + "~" + cTimeEnd, nPoint);

        m_Label.text = Protocol;
    }
    
    public void Reload()
    {
        Leave("Reload");
    }

    /// <summary>
    /// Slides all rows out and then switches view according to `NextWnd`. "DayPoint", "TotalPoint"
    /// and "TotalCost" switch category, "Reload" rebuilds the same category, and any other name
    /// closes the view.
    /// </summary>
    void Leave(string NextWnd)
    {
        // A call while an exit is running is dropped; the lock is released when row 0's exit,
        // `TitleLeavel` or a callback finishes.
        if (m_MenuLock == true)
        {
            return;
        }
        m_MenuLock = true;

        if (m_PointList.Count > 0)
        {
            int nUpIndex = (int)(m_AwardPanel.clipRange.y / -165.0f);
            int nDownIndex = (int)(m_AwardPanel.clipRange.y / -165.0f) + 5;
            float fDelayTime = 0.0f;

            // Rows leave bottom first, the reverse of `OpenMenu`. Row 0 always gets the largest
            // delay, so its `MenuLeavel`, which rebuilds the list, runs among the last.
            for (int i = m_PointList.Count - 1; i >= 0; --i)
            {
                // With more than five rows, those above the view wait five steps, those below
                // leave at once, and those in view wait (nDownIndex - i) steps.
                if (i < nUpIndex && m_PointList.Count > 5)
                {
                    fDelayTime = m_fMoveTimeDelta * 5;
                }
                else if (i > nDownIndex && m_PointList.Count > 5)
                {
                    fDelayTime = m_fMoveTimeDelta * 0;
                }
                else if (m_PointList.Count > 5)
                {
                    fDelayTime = m_fMoveTimeDelta * (nDownIndex - i);
                }
                else
                {
                    // With five rows or fewer, the delay counts up from the bottom; for example,
                    // with three rows and a 0.05 step, the delays are 0, 0.05 and 0.1 s for rows
                    // 2, 1 and 0.
                    fDelayTime = m_fMoveTimeDelta * (m_PointList.Count - 1 - i);
                }

                StartCoroutine(MenuLeavel(i, NextWnd, fDelayTime));
            }
        }
        else
        {
            // With no rows there is nothing to animate, so the category switch or rebuild happens
            // immediately.
            switch (NextWnd)
            {
                case "DayPoint": m_Type = 3; break;
                case "TotalPoint": m_Type = 2; break;
                case "TotalCost": m_Type = 4; break;
                case "Reload": break;
                // An unknown name such as "MateSelect" destroys the window here and leaves the
                // lock set.
                default: Back(); return;
            }

            // `Resume` hides the title and menu, so they are reactivated before rebuilding.
            Resume();

            m_AwardTitle.SetActive(true);
            m_AwardMenu.SetActive(true);
            LoadIabActivity();

            OpenMenu();

            m_MenuLock = false;
        }
    }
    
    /// <summary>
    /// Removes the whole window object, ending its coroutines with it.
    /// </summary>
    void Back()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Looks up a `PointSet` on every row without a null check, unlike `RefreshClear` below.
    /// </summary>
    public void ReloadPointList() {
        foreach (GameObject country in m_PointList) {
            PointSet countrySc = country.GetComponent<PointSet>();
            countrySc.RefreshClear();
        }
    }

    // Protocol
    bool EnegyResume()
    {
        // Releases the menu lock before asking the server to restore energy.
        m_MenuLock = false;

        TELRELIN.Network.Protocols.GameClient.GameServer.C2M_EnergyResume Protocol = new TELRELIN.Network.Protocols.GameClient.GameServer.C2M_EnergyResume();
        TELRELIN.NetworkTasks.NetworkTask.PostPacket(Protocol, this);
        return true;
    }

    /// <summary>
    /// Stores the server's mate data, then exits through `Leave` with a name that matches no
    /// category. This closes the window when there are no rows, and slides the title out when there
    /// are.
    /// </summary>
    public void RequesetMateResponse(TELRELIN.Network.Protocols.GameClient.GameServer.M2C_RequestMate Protocol)
    {
        m_MenuLock = false;
        GData.PlayerParams.SetStanger(Protocol);
        Leave("MateSelect");
    }

    /// <summary>
    /// Skips rows that have no `PointSet` component.
    /// </summary>
    public void RefreshClear()
    {
        foreach (GameObject country in m_PointList) {
            PointSet countrySc = country.GetComponent<PointSet>();
            if( countrySc != null )
            {
                countrySc.RefreshClear();
            }
        }   
    }

    bool IsOK()
    {
        m_NowScene = Scene.MAIN;
        m_MenuLock = false;
        return true;
    }
    
    void OpePointClose()
    {
        m_OpenPointControl.gameObject.SetActive(false);
        m_NowScene = Scene.MAIN;
        m_MenuLock = false;
    }

    void RefreshPoint()
    {

    }

    /// <summary>
    /// Each switch releases the lock, finds the main task, sets the next main-screen window where
    /// needed, and triggers the main screen's click handler.
    /// </summary>
    bool SwitchToShop()
    {
        m_MenuLock = false;
        Oblefen.Tasks.MainTask task = (Oblefen.Tasks.MainTask)GData.GetTask(TELRELIN.Tasks.Base.TaskType.MainTask);
        task.m_MainScreenControll.ShopOnClick();
        return true;
    }

    bool SwitchToHeroSell()
    {
        m_MenuLock = false;

        Oblefen.Tasks.MainTask task = (Oblefen.Tasks.MainTask)GData.GetTask(TELRELIN.Tasks.Base.TaskType.MainTask);
        task.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROSELL;
        task.m_MainScreenControll.HeroOnClick();
        return true;
    }

    bool SwitchToItemSell()
    {
        m_MenuLock = false;

        Oblefen.Tasks.MainTask task = (Oblefen.Tasks.MainTask)GData.GetTask(TELRELIN.Tasks.Base.TaskType.MainTask);
        task.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.ITEMSELL;
        task.m_MainScreenControll.HeroOnClick();

        return true;
    }

    bool SwitchToHeroCombine()
    {
        m_MenuLock = false;

        Oblefen.Tasks.MainTask task = (Oblefen.Tasks.MainTask)GData.GetTask(TELRELIN.Tasks.Base.TaskType.MainTask);
        task.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROCOMBINE;
        task.m_MainScreenControll.HeroOnClick();

        return true;
    }

    /// <summary>
    /// Releases the lock so that a request that never gets answered does not leave the menu frozen.
    /// </summary>
    void OnTimeout()
    {
        m_MenuLock = false;
    }

    void DetailClose()
    {
        m_NowScene = Scene.MAIN;
        m_AwardDetail.SetActive(false);
    }
    
    /// <summary>
    /// Tab handlers: each one maps to its category through the names that `Leave` and `MenuLeavel`
    /// recognise.
    /// </summary>
    void ClickDayPoint()
    {
        Leave("DayPoint");
    }

    void ClickTotalPoint()
    {
        Leave("TotalPoint");
    }

    void ClickTotalCost()
    {
        Leave("TotalCost");
    }

    /// <summary>
    /// Opens the main screen's shop on its buy-point page and then destroys this window.
    /// </summary>
    void ClickIab()
    {
        Oblefen.Tasks.MainTask task = (Oblefen.Tasks.MainTask)GData.GetTask(TELRELIN.Tasks.Base.TaskType.MainTask);
        task.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.BUYPOINT;
        task.m_MainScreenControll.ShopOnClick();
        Back();
    }

    /// <summary>
    /// Rebuilds the list so the claimed award shows its new state, then shows one dialog listing
    /// every reward greater than zero, one per line.
    /// </summary>
    public void SaveAwardRespose(TELRELIN.Network.Protocols.GameClient.GameServer.M2C_SaveAward Protocol)
    {
        Reload();

        string pTip = string.Empty;

        if (Protocol.Reputation > 0)
        {
            pTip = String.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(191).pString, Protocol.Reputation);
        }

        if (Protocol.Money > 0)
        {
            // A newline goes in only when earlier text exists, so the dialog never starts with an
            // empty line.
            if (pTip == string.Empty)
            {
                pTip += String.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(192).pString, Protocol.Money);
            }
            else
            {
                pTip += "\n" + String.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(192).pString, Protocol.Money);
            }
        }

        if (Protocol.FreePoint > 0)
        {
            if (pTip == string.Empty)
            {
                pTip += String.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(193).pString, Protocol.FreePoint);
            }
            else
            {
                pTip += "\n" + String.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(193).pString, Protocol.FreePoint);
            }
        }

        if (Protocol.AP > 0)
        {
            if (pTip == string.Empty)
            {
                pTip += String.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(194).pString, Protocol.AP);
            }
            else
            {
                pTip += "\n" + String.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(194).pString, Protocol.AP);
            }
        }

        if (Protocol.Exp > 0)
        {
            if (pTip == string.Empty)
            {
                pTip += String.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(195).pString, Protocol.Exp);
            }
            else
            {
                pTip += "\n" + String.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(195).pString, Protocol.Exp);
            }
        }

        foreach (var cell in Protocol.Item)
        {
            if (pTip == string.Empty)
            {
                pTip += String.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(196).pString, cell.ItemData.pName);
            }
            else
            {
                pTip += "\n" + String.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(196).pString, cell.ItemData.pName);
            }
        }

        // Hero rewards use the same format entry as item rewards. They also add any hero missing
        // from `m_HeroBookList`, so the book stays complete.
        foreach (var cell in Protocol.Hero)
        {
            if (pTip == string.Empty)
            {
                pTip += String.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(196).pString, cell.HeroData.pName);
            }
            else
            {
                pTip += "\n" + String.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(196).pString, cell.HeroData.pName);
            }

            if (!GData.PlayerParams.m_HeroBookList.ContainsKey(cell.heroID))
            {
                GData.PlayerParams.m_HeroBookList.Add(cell.heroID, TELRELIN.Network.Protocols.GameClient.GameServer.DB_HEROBOOK_DATA.CreateHeroBook(cell.heroID));
                List<_VESTIGESDATA_> VestigesList = GData.PlayerParams.GetBook();
            }
        }
        
        // Both dialog buttons call `TipOK`, which releases the menu lock.
        CommonAskWnd.CreateCommonAskWnd(string.Empty, pTip, TipOK, TipOK);

        return;
    }

    bool TipOK()
    {
        m_MenuLock = false;
        return true;
    }

    /// <summary>
    /// Moves the title from 750 units left back to its start over `m_fMoveSpeed` seconds; for
    /// example, with 0.1 s, it is 375 units left at 0.05 s.
    /// </summary>
    IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        float fStartTime = Time.time;

        while( Time.time - fStartTime < m_fMoveSpeed )
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_AwardTitle.transform.position = Vector3.Lerp( m_AwardTitleStartPos + TitleMoveDis, m_AwardTitleStartPos, fFactor );
            yield return new WaitForEndOfFrame();
        }
        
        // Snapping at the end makes sure the title lands exactly at its start, because the last
        // frame's factor is below 1.
        m_AwardTitle.transform.position = m_AwardTitleStartPos;
    }

    /// <summary>
    /// Waits `fDelayTime`, then slides one row from x = -750 to x = 0, keeping its current y and z.
    /// </summary>
    IEnumerator MenuOpen( int nIndex, float fDelayTime )
    {
        yield return new WaitForSeconds(fDelayTime);

        Vector3 MovDis = new Vector3(-750, 0, 0);
        Vector3 StartPos = new Vector3(0, m_PointList[nIndex].transform.localPosition.y, m_PointList[nIndex].transform.localPosition.z);

        float fStartTime = Time.time;

        while( Time.time - fStartTime < m_fMoveSpeed )
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_PointList[nIndex].transform.localPosition = Vector3.Lerp( StartPos + MovDis, StartPos, fFactor );
            yield return new WaitForEndOfFrame();
        }

        m_PointList[nIndex].transform.localPosition = StartPos;
    }

    /// <summary>
    /// Slides the title 750 units left, then calls `Resume`, which hides it and puts it back at its
    /// start. It also releases the lock, ending a `Leave` that matched no category.
    /// </summary>
    IEnumerator TitleLeavel(string pNextWnd)
    {

        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_fMoveSpeed )
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_AwardTitle.transform.position = Vector3.Lerp(m_AwardTitleStartPos, m_AwardTitleStartPos + TitleMoveDis, fFactor);
            yield return new WaitForEndOfFrame();
        }

        m_AwardTitle.transform.position = m_AwardTitleStartPos + TitleMoveDis;
        Resume(); 
        m_MenuLock = false;
    }

    /// <summary>
    /// Slides one row from x = 0 to x = -750 after its delay; only row 0 then carries out the view
    /// switch that `Leave` asked for.
    /// </summary>
    IEnumerator MenuLeavel(int nIndex, string pNextWnd, float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);

        Vector3 MovDis = new Vector3(-750, 0, 0);
        Vector3 StartPos = new Vector3(0, m_PointList[nIndex].transform.localPosition.y, m_PointList[nIndex].transform.localPosition.z);

        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_PointList[nIndex].transform.localPosition = Vector3.Lerp(StartPos, StartPos + MovDis, fFactor);
            yield return new WaitForEndOfFrame();
        }

        m_PointList[nIndex].transform.localPosition = StartPos + MovDis;

        switch (pNextWnd)
        {

            case "DayPoint":
                {
                    // Row 0 rebuilds for type 3. `LoadIabActivity` destroys every row, so this
                    // must run after the other rows have left, which the delays in `Leave`
                    // arrange.
                    if (nIndex == 0)
                    {
                        Resume();

                        m_AwardTitle.SetActive(true);
                        m_AwardMenu.SetActive(true);
                        m_Type = 3;
                        LoadIabActivity();

                        OpenMenu();

                        m_MenuLock = false;
                    }
                    yield break;
                }
            case "TotalPoint":
                {
                    if (nIndex == 0)
                    {
                        Resume();

                        m_AwardTitle.SetActive(true);
                        m_AwardMenu.SetActive(true);
                        m_Type = 2;
                        LoadIabActivity();

                        OpenMenu();

                        m_MenuLock = false;
                    }

                    yield break;
                }
            case "TotalCost":
                {
                    if (nIndex == 0)
                    {
                        Resume();

                        m_AwardTitle.SetActive(true);
                        m_AwardMenu.SetActive(true);
                        m_Type = 4;
                        LoadIabActivity();

                        OpenMenu();

                        m_MenuLock = false;
                    }
                    yield break;
                }
            case "Reload":
                {
                    if (nIndex == 0)
                    {

                        Resume();

                        m_AwardTitle.SetActive(true);
                        m_AwardMenu.SetActive(true);
                        LoadIabActivity();

                        OpenMenu();

                        m_MenuLock = false;
                    }
                    yield break;
                }
            // For names that match no category, row 0 hands off to `TitleLeavel`, which unlocks
            // the menu once the title has left.
            default:
                {
                    if (nIndex == 0)
                    {
                        StartCoroutine(TitleLeavel(pNextWnd));
                    }
                }
                break;

        }
    }


}
