/*
 * Runs the screen for giving an item to a hero: it lists the player's heroes on paged grid slots,
 * asks how many of the held item to give, confirms it, and sends a gift packet. Open records the
 * panel positions, builds the grid with Load and slides the panels in; LateUpdate then enables and
 * refreshes only the slots near the visible clip area. A hero click opens a count prompt and then
 * a yes/no window whose yes handler posts the packet; a long press opens the hero detail view.
 * Leave slides the panels out and then either reopens the item list or loads another window.
 * m_NowScene decides where TouchBack sends the back action, and m_MenuLock stops a second leave
 * while one is still animating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameNetwork = FY.Network;
using GameProtocol = TELRELIN.Network.Protocols;
using TRTask = TELRELIN.NetworkTasks;
using GPGameServer = TELRELIN.Network.Protocols.GameClient.GameServer;
using GameData = TELRELIN.GameData;
using NetTask = TELRELIN.NetworkTasks.NetworkTask;

public partial class HeroGiftControl : MonoBehaviour
{
    /// <summary>
    /// Which view is in front; TouchBack uses it to choose which back handler runs.
    /// </summary>
    public enum Scene : int
    {
        MAINMENU,
        DETAIL,
        ORDER
    }

    public GameObject m_HeroListTitle = null;
    public CommonList m_CommonList = null;
    public UILabel m_HeroNumber = null;

    public float m_fMoveTimeDelta = 0.05f;
    public float m_fMoveSpeed = 0.1f;

    private Vector3 m_TitleStartPos;
    private Vector3 m_MenuStartPos;

    [HideInInspector]
    public ItemListControl m_ItemListControl = null;
    public Order m_Order = null;
    public HeroDetail m_HeroDetail = null;

    private bool m_MenuLock = false;
    /// <summary>
    /// Hero slots keyed by their slot index in the grid. Load fills exactly the keys 0 to hero
    /// count minus one, so Values[i] is the slot of the i-th hero.
    /// </summary>
    private SortedList<int, HeroSet> m_HeroList = new SortedList<int, HeroSet>();
    /// <summary>
    /// Slot whose long press opened the detail view; DetailClose resets its flags.
    /// </summary>
    private HeroSet m_NowHero = null;
    public float m_PressTime = 0.5f;

    // Common Data
    private GPGameServer.DB_ITEM_DATA m_Item = null;
    private int m_Count = 0;
    private long[] m_Items = new long[0];
    private GPGameServer.DB_HERO_DATA m_Hero = null;

    /// <summary>
    /// Index into the hero's dialog lines, used by OnDialog for dialog type 1.
    /// </summary>
    public int m_Dialog = 0;
    public Scene m_NowScene = Scene.MAINMENU;

    private static Dictionary<string, int> m_FilterDic;

    /// <summary>
    /// Only the main menu scene reacts; in the detail or order scene the request is ignored.
    /// </summary>
    public void ChangeScene(string pNextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAINMENU:
                Leave(pNextWnd);
                break;
        }
    }

    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.MAINMENU:
                Back();
                break;
            case Scene.DETAIL:
                m_HeroDetail.Back();
                break;
            case Scene.ORDER:
                m_Order.Back();
                break;
        }
    }

    #region Init & Resume
    /// <summary>
    /// Stores the on-screen positions before anything moves them. OpenEffect and LeaveEffect slide
    /// relative to these stored values, so Init must run before either coroutine. The title starts
    /// 750 units to the left and the list 750 units to the right.
    /// </summary>
    private void Init()
    {
        m_TitleStartPos = m_HeroListTitle.transform.position;
        m_MenuStartPos = m_CommonList.gameObject.transform.position;

        m_HeroListTitle.transform.position = m_TitleStartPos + new Vector3(-750, 0, 0);
        m_CommonList.gameObject.transform.position = m_MenuStartPos + new Vector3(750, 0, 0);

        m_HeroListTitle.SetActive(true);
        m_CommonList.gameObject.SetActive(true);
    }
    /// <summary>
    /// Undoes Init: puts both panels back at their stored positions and hides them.
    /// </summary>
    private void Resume()
    {
        m_HeroListTitle.transform.position = m_TitleStartPos;
        m_CommonList.gameObject.transform.position = m_MenuStartPos;

        m_HeroListTitle.SetActive(false);
        m_CommonList.gameObject.SetActive(false);
    }
    #endregion

    public void Open(GPGameServer.DB_ITEM_DATA Item)
    {
        m_NowScene = Scene.MAINMENU;
        m_Item = Item;
        Init();

        // Header shows the number of owned heroes against the hero limit, using a format string
        // from the string table.
        m_HeroNumber.text = string.Format(GameData._STRINGDATA_.GetData(420).pString, GData.PlayerParams.m_Heros.Count, GData.PlayerParams.GetALLHeroLimit());
        Load();
        // Resets the list's drag position to its start, so a reopened list begins on the first
        // page.
        m_CommonList.DragPanelRecordPos = m_CommonList.PanelStartPosition;
        m_CommonList.checkPageBtn();

        StartCoroutine(OpenEffect());
    }

    private void Leave(string pNextWnd)
    {
        if (m_MenuLock)
            return;

        m_MenuLock = true;

        StartCoroutine(LeaveEffect(pNextWnd));
    }

    private void Back()
    {
        Leave("Back");
    }

    /// <summary>
    /// Works out the clip area in the grid's local space, widened by 66 units on each side. Each
    /// HeroSet is enabled only when its Center falls inside it, and only enabled slots get SetData
    /// and their position. Slots made by Clone in Load only have their Center stored, so they get a
    /// position here once they come into view.
    /// </summary>
    private void LateUpdate()
    {
        if (m_CommonList.m_ListPanel.CheckVisibility)
        {
            float xMin = m_CommonList.m_ListPanel.clipRange.x - m_CommonList.m_ListPanel.clipRange.z * 0.5f - m_CommonList.m_Grid.transform.localPosition.x - 66.0f;
            float xMax = m_CommonList.m_ListPanel.clipRange.x + m_CommonList.m_ListPanel.clipRange.z * 0.5f - m_CommonList.m_Grid.transform.localPosition.x + 66.0f;
            float yMin = m_CommonList.m_ListPanel.clipRange.y - m_CommonList.m_ListPanel.clipRange.w * 0.5f - m_CommonList.m_Grid.transform.localPosition.y - 66.0f;
            float yMax = m_CommonList.m_ListPanel.clipRange.y + m_CommonList.m_ListPanel.clipRange.w * 0.5f - m_CommonList.m_Grid.transform.localPosition.y + 66.0f;

            foreach (HeroSet hero in m_CommonList.m_Grid.GetComponentsInChildren<HeroSet>(true))
            {
                hero.enabled = (hero.Center.x >= xMin && hero.Center.x <= xMax &&
                                hero.Center.y >= yMin && hero.Center.y <= yMax);

                if (hero.enabled)
                {
                    hero.SetData(hero.m_HeroData);
                    hero.transform.localPosition = hero.Center;
                }
            }

            m_CommonList.m_ListPanel.Refresh();
        }
    }


    /// <summary>
    /// Page count is the larger of hero count and hero limit, rounded up to whole pages of 20, with
    /// at least one page. For example, 45 gives 45/20+1 = 3 pages, 40 gives 2, and 0 gives 1.
    /// </summary>
    public void Load()
    {
        m_HeroList.Clear();

        List<GPGameServer.DB_HERO_DATA> Heros = Filter(GData.PlayerParams.GetHeroList());

        int Count = Heros.Count > GData.PlayerParams.GetALLHeroLimit() ? Heros.Count : GData.PlayerParams.GetALLHeroLimit();

        if (Count % 20 != 0 || Count == 0)
            Count = Count / 20 + 1;
        else
            Count /= 20;

        m_CommonList.LoadData(Count);

        Object HeroObj = Resources.Load("THSGUIEx/HeroWnd/Hero");
        Object NullObj = Resources.Load("THSGUIEx/HeroWnd/NullHero");
        Object LockObj = Resources.Load("THSGUIEx/HeroWnd/NotExpand");

        // Each i is one of 24 cells in a band 6 columns wide and 4 rows tall, and j moves that
        // band right by 840 units. The global column c = j*6 + i%6 sits at x = c*140. It belongs
        // to page c/5, at column c%5 in that page. The slot index is page*20 + row*5 + column. For
        // example, i=7 and j=1 give c=7, page 1, column 2, index 20+5+2 = 27, at (980, -137).
        for (int i = 0; i < 24; i++)
        {
            HeroSet Hero = null;
            HeroSet Null = null;
            HeroSet Lock = null;

            for (int j = 0; ; j++)
            {
                int j_ = (((j * 6 + i % 6) / 5) * 20 + ((i / 6) * 5) + (j * 6 + i % 6) % 5);

                // The index only grows as j grows for a fixed i, so the first index past the last
                // page ends that cell's column of slots.
                if (j_ >= (Count * 20))
                    break;

                Vector3 VV = new Vector3(j * 840 + (i % 6) * 140, (i / 6) * -137);

                // Indices below the hero count get a hero, indices below the hero limit get an
                // empty slot, and the rest get a locked slot. For each kind, the first object in a
                // cell is instantiated and placed, and later ones are made with Clone from the
                // previous one of that kind.
                if (j_ < Heros.Count)
                {
                    if (Hero == null)
                    {
                        Hero = (Instantiate(HeroObj) as GameObject).GetComponent<HeroSet>();
                        Hero.transform.parent = m_CommonList.m_Grid;
                        Hero.transform.localPosition = VV;
                        Hero.SetData(Heros[j_]);
                    }
                    else
                    {
                        Hero = Hero.Clone();
                        Hero.SetHeroData(Heros[j_]); 
                    }
                    Hero.Center = VV;
                    Hero.m_ClickFunc = HeroClick;
                    Hero.m_PressFunc = PressDetail;
                    Hero.m_DragFunc = m_CommonList.Drag;
                    Hero.m_ReleaseFunc = m_CommonList.Release;
                    Hero.m_PressWaitTime = m_PressTime;

                    m_HeroList.Add(j_, Hero);
                }
                else if (j_ < GData.PlayerParams.GetALLHeroLimit())
                {
                    if (Null == null)
                    {
                        Null = (Instantiate(NullObj) as GameObject).GetComponent<HeroSet>();
                        Null.transform.parent = m_CommonList.m_Grid;
                        Null.transform.localPosition = VV;
                    }
                    else
                    {
                        Null = Null.Clone();
                    }
                    Null.Center = VV;
                    Null.m_DragFunc = m_CommonList.Drag;
                    Null.m_ReleaseFunc = m_CommonList.Release;
                }
                else
                {
                    if (Lock == null)
                    {
                        Lock = (Instantiate(LockObj) as GameObject).GetComponent<HeroSet>();
                        Lock.transform.parent = m_CommonList.m_Grid;
                        Lock.transform.localPosition = VV;
                    }
                    else
                    {
                        Lock = Lock.Clone();
                    }
                    Lock.Center = VV;
                    Lock.m_DragFunc = m_CommonList.Drag;
                    Lock.m_ReleaseFunc = m_CommonList.Release;
                }
            }
        }

        // Removes every UIButtonOffset component from the grid's children, including inactive
        // ones.
        foreach (UIButtonOffset BtnScale in m_CommonList.m_Grid.GetComponentsInChildren<UIButtonOffset>(true))
            Destroy(BtnScale);
    }

    private void HeroClick(GPGameServer.DB_HERO_DATA Hero, HeroSet NowHero)
    {
        // Does nothing when there is no item, no count left, no hero, or a leave is in progress.
        if (m_Item == null || m_Item.Num <= 0 || Hero == null || m_MenuLock)
            return;

        m_MenuLock = false;
        m_Hero = Hero;
        
        CommonCountAsk.Create(ItemGiftEnter, m_Item);

    }

    /// <summary>
    /// Callback from the count prompt. It stores the item and count that GiftOK will send later.
    /// </summary>
    private void ItemGiftEnter(GPGameServer.DB_ITEM_DATA Item, int Count)
    {
        m_Item = Item;
        m_Count = Count;

        string s = string.Empty;

        uint FuncValue = 1;

        // Favorite calc
        uint[] FavoriteData = m_Item.ItemData.GetFavoriteHero();
        uint[] FavoriteFunc = m_Item.ItemData.GetAddFeeling();

        // The feeling value per item starts at 1. When the hero is one of the item's favorites,
        // the value comes from the matching entry of the add-feeling array, or from its first
        // entry when that array is shorter. A later match overwrites an earlier one. For example,
        // favorites {5, 9} with add-feeling {3} and hero 9 give 3, and a count of 4 shows 12.
        for (int i = 0; i < FavoriteData.Length; i++)
        {
            if (FavoriteData[i] == m_Hero.heroID)
            {
                if (FavoriteFunc.Length >= FavoriteData.Length)
                    FuncValue = FavoriteFunc[i];
                else if (FavoriteFunc.Length > 0)
                    FuncValue = FavoriteFunc[0];
            }
        }

        s = (string.Format(GameData._STRINGDATA_.GetData(2702).pString, m_Item.ItemData.pName, m_Hero.HeroData.pName, FuncValue * Count));

        CommonAskWnd.CreateCommonYesNoWndWithNoTitle(s, GiftOK, GiftCancel);
    }

    private bool GiftOK()
    {
        // Sends the gift request with this object passed along with the packet. The window is
        // closed by returning true, and the menu lock is not released here.
        TRTask.NetworkTask.PostPacket(new GameProtocol.GameClient.GameServer.C2M_GiftToHero() { ItemID = m_Item.ItemID, Count = m_Count, hero = m_Hero.heroID },this);

        return true;
    }

    private bool GiftCancel()
    {
        m_MenuLock = false;
        return true;
    }

    /// <summary>
    /// Builds a single dialog entry for the gifted hero and shows it, then leaves the screen
    /// through Back. If the hero has no dialog data, an empty entry is still shown.
    /// </summary>
    public void OnDialog(byte DialogType)
    {
        GameData._DIALOGDATA_ Dialog = new GameData._DIALOGDATA_();

        GameData._FDIALOGDATA_ FDialog = GameData._FDIALOGDATA_.GetData(m_Hero.heroID);

        if (FDialog != null)
        {
            // Picture
            string LAtlas = m_Hero.HeroData.pAtlas;
            string LSprite = m_Hero.HeroData.pSprite;
            // A colour entry for this hero, element and rank replaces the default portrait atlas
            // and sprite.
            GameData._COLORDATA_ _SC = GameData._COLORDATA_.Range(m_Hero.heroID, m_Hero.element, m_Hero.rank);
            if (_SC != null)
            {
                LAtlas = _SC.pAtlas;
                LSprite = _SC.pSprite;
            }

            switch (DialogType)
            {
                case 1:
                    Dialog.pName = FDialog.pName;
                    Dialog.pText = FDialog.pDialog[m_Dialog];
                    Dialog.nPos = 3;
                    Dialog.pAtlas = LAtlas;
                    Dialog.pSprite = LSprite;
                    break;
                case 2:
                    Dialog.pName = FDialog.pName;
                    Dialog.nPos = 3;
                    Dialog.pAtlas = LAtlas;
                    Dialog.pSprite = LSprite;
                    // Picks a random line from string entries 2601 to 2699.
                    List<GameData._STRINGDATA_> StrList = GameData._STRINGDATA_.RangeData(2601, 2699);
                    int _Index = TELRELIN.Utility.GetRandomInt(0, StrList.Count - 1);
                    Dialog.pText = StrList[_Index].pString;
                    break;
                case 3:
                    Dialog.pName = FDialog.pName;
                    Dialog.nPos = 3;
                    Dialog.pAtlas = LAtlas;
                    Dialog.pSprite = LSprite;
                    Dialog.pText = FDialog.pGift;
                    break;
            }
        }

        DialogWnd.CreateDialogWnd(new List<GameData._DIALOGDATA_>(new GameData._DIALOGDATA_[] { Dialog }), false);
        Back();
    }

    #region Detail
    /// <summary>
    /// Creates the detail view on first use and parents it to this object, then reuses it. The main
    /// camera is switched off while the view is shown, and DetailClose switches it back on.
    /// </summary>
    private void PressDetail(GPGameServer.DB_HERO_DATA Hero, HeroSet NowHero)
    {
        if (m_HeroDetail == null)
        {
            m_HeroDetail = (Instantiate(Resources.Load("THSGUIEx/HeroWnd/HeroDetail")) as GameObject).GetComponent<HeroDetail>();
            m_HeroDetail.gameObject.transform.parent = gameObject.transform;
        }

        m_NowScene = Scene.DETAIL;
        m_NowHero = NowHero;
        m_HeroDetail.m_Close = DetailClose;
        GData.m_CameraMain.gameObject.SetActive(false);
        m_HeroDetail.gameObject.SetActive(true);
        m_HeroDetail.SetData(Hero);
        m_HeroDetail.StartTextRun();
    }

    private void DetailClose()
    {
        m_NowScene = Scene.MAINMENU;
        m_NowHero.m_IsDetail = false;
        if (m_NowHero.m_EventBox != null)
        {
            m_NowHero.m_EventBox.enabled = true;
        }
        GData.m_CameraMain.gameObject.SetActive(true);
    }
    #endregion

    #region Order
    /// <summary>
    /// Hooks the order panel's update and close callbacks before showing it, so that reordering
    /// refreshes the grid and closing returns to the main menu scene.
    /// </summary>
    private void OrderOpen()
    {
        m_Order.m_UpdateFunc = HeroUpdate;
        m_Order.m_CloseFunc = OrderClose;
        m_Order.SetButtonSprite();

        m_Order.gameObject.SetActive(true);

        m_NowScene = Scene.ORDER;
    }

    private void OrderClose()
    {
        m_NowScene = Scene.MAINMENU;
    }

    /// <summary>
    /// Only refreshes when the filtered list still has as many heroes as there are hero slots;
    /// otherwise nothing changes. Visible slots get SetData. Hidden slots only get SetHeroData, and
    /// LateUpdate calls SetData once they become visible.
    /// </summary>
    private void HeroUpdate()
    {
        List<GPGameServer.DB_HERO_DATA> Heros = Filter(GData.PlayerParams.GetHeroList());

        if (Heros.Count == m_HeroList.Count)
        {
            for (int i = 0; i < Heros.Count; i++)
            {
                if (m_HeroList.Values[i].enabled)
                {
                    m_HeroList.Values[i].SetData(Heros[i]);
                }
                else
                {
                    m_HeroList.Values[i].SetHeroData(Heros[i]);
                }
            }
        }
    }
    #endregion

    private List<GPGameServer.DB_HERO_DATA> Filter(List<GPGameServer.DB_HERO_DATA> Heros)
    {
        return Heros;
    }

    private void OnTimeout()
    {
        m_MenuLock = false;
    }

    #region Effect

    /// <summary>
    /// Slides both panels from their offset positions to their stored ones over m_fMoveSpeed
    /// seconds. With 0.1 seconds, after 0.05 seconds the factor is 0.5 and the title sits 375 units
    /// left of its start. The final assignment snaps the panels into place, since the loop exits
    /// before the factor reaches 1.
    /// </summary>
    private IEnumerator OpenEffect()
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        Vector3 MenuMoveDis = new Vector3(750, 0, 0);

        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;

            m_HeroListTitle.transform.position = m_TitleStartPos + TitleMoveDis * (1 - fFactor);
            m_CommonList.gameObject.transform.position = m_MenuStartPos + MenuMoveDis * (1 - fFactor);
            yield return new WaitForEndOfFrame();
        }

        m_HeroListTitle.transform.position = m_TitleStartPos;
        m_CommonList.gameObject.transform.position = m_MenuStartPos;

        yield break;
    }

    /// <summary>
    /// Reverse slide out to the offset positions. Afterwards Resume restores and hides the panels
    /// and the lock is released. "Back" reopens the item list and destroys only this object. Any
    /// other name is passed to the main screen's LoadNextWnd, and the whole hero window object is
    /// destroyed.
    /// </summary>
    private IEnumerator LeaveEffect(string pNextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        Vector3 MenuMoveDis = new Vector3(750, 0, 0);

        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;

            m_HeroListTitle.transform.position = m_TitleStartPos + TitleMoveDis * fFactor;
            m_CommonList.gameObject.transform.position = m_MenuStartPos + MenuMoveDis * fFactor;
            yield return new WaitForEndOfFrame();
        }

        m_HeroListTitle.transform.position = m_TitleStartPos + TitleMoveDis;
        m_CommonList.gameObject.transform.position = m_MenuStartPos + MenuMoveDis;

        Resume();
        m_MenuLock = false;

        switch (pNextWnd)
        {
            case "Back":
                m_ItemListControl.Open();
                Destroy(this.gameObject);
                break;
            default:
                m_ItemListControl.m_HeroWndControl.m_MainScreenControll.LoadNextWnd(pNextWnd);
                Destroy(m_ItemListControl.m_HeroWndControl.gameObject);
                break;
        }
        yield break;
    }
    #endregion
}
