/*
 * Shows the player's item bag as a horizontally paged grid of item slots and drives selling, using
 * and gifting of the item the player taps. Open (sell/use) or GiftOpen (gift to the hero shown in
 * m_HeroDetail) sets the scene and mode, positions the panels and calls Load, which builds one
 * slot object per logical position and then culls them through DragItem. Tapping a card goes
 * through ItemClick to the message panel, whose callbacks lead to count prompts, yes/no dialogs
 * and finally a posted network packet. Server replies come back through the UseItemResponse
 * overloads, which show a result dialog and rebuild the grid. m_MenuLock is shared by Leave and
 * UseItem to block repeated actions until a response, a dialog callback or the leave animation
 * clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;
using Oblefen.Tasks;

public class ItemListControl : MonoBehaviour
{
    /// <summary>
    /// Chooses what the confirm button in the item message panel does: SELL offers selling and
    /// using, GIFT offers giving to the current hero only.
    /// </summary>
    public enum Mode
    {
        SELL,
        GIFT,
    }

    /// <summary>
    /// Tracks which layer of the UI currently has focus, so ChangeScene and TouchBack know what to
    /// close; MSG means the item message panel is open, HERO means the gift list child window has
    /// taken over.
    /// </summary>
    public enum Scene
    {
        MAINMENU,
        MSG,
        GIFT,
        HERO,
    }

    public GameObject m_ItemListTitle;
    public GameObject m_ItemListMenu;
    public CommonList m_CommonList;

    public UILabel m_ItemNumber;

    public UILabel m_OKButtonLabel;

    public GameObject m_UseButton;

    public float m_fMoveTimeDelta = 0.05f;
    public float m_fMoveSpeed = 0.1f;
    /// <summary>
    /// Resting positions of the title and list, captured by Init before it pushes them off screen;
    /// the open and leave animations and Resume all measure from these.
    /// </summary>
    private Vector3 m_TitleStartPos;
    private Vector3 m_MenuStartPos;
    [HideInInspector]
    public HeroWndControl m_HeroWndControl;
    [HideInInspector]
    public HeroDetail m_HeroDetail;
    [HideInInspector]
    public HeroGiftControl m_HeroGiftControl;
    public ItemMsgControl m_ItemMsgControl;
    public Order m_Order;

    public GameObject m_background;

    /// <summary>
    /// Item cards keyed by their logical slot index from Load; only real items are stored, never
    /// empty or locked slots.
    /// </summary>
    private SortedList<int, ItemSet> m_ItemList = new SortedList<int, ItemSet>();
    /// <summary>
    /// Set while a leave animation or an item-use request is pending; Leave and most UseItem
    /// branches return early while it is true.
    /// </summary>
    private bool m_MenuLock = false;

    // 傳訊息貯存處
    private uint m_TargetItemID;
    /// <summary>
    /// Count chosen in the count prompt, kept together with m_TargetItemID until OKClick sends it.
    /// </summary>
    private int m_TargetItemCount;
    /// <summary>
    /// Item picked for a feeling-type use, handed to HeroGiftControl.Open once the leave animation
    /// reaches the "Hero" branch.
    /// </summary>
    private DB_ITEM_DATA m_Item;
    [HideInInspector]
    public MateSelectControl m_MateSelectControl;
    public Scene m_NowScene;

    public Mode m_NowMode;

    /// <summary>
    /// Leaves toward pNextWnd from whatever layer is active; in the MSG scene the message panel is
    /// closed first, and in the HERO scene the request is passed on to the gift list. The GIFT
    /// scene falls to the default branch and does nothing.
    /// </summary>
    public void ChangeScene(string pNextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAINMENU:
                Leave(pNextWnd);
                break;
            case Scene.MSG:
                ItemMsgCancel();
                Leave(pNextWnd);
                break;
            case Scene.HERO:
                m_HeroGiftControl.ChangeScene(pNextWnd);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Handles the back gesture one layer at a time: from the main grid it leaves to the hero
    /// window, from MSG it only closes the message panel, from HERO it defers to the gift list. The
    /// GIFT scene is ignored here too.
    /// </summary>
    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.MAINMENU:
                Back();
                break;
            case Scene.MSG:
                ItemMsgCancel();
                break;
            case Scene.HERO:
                m_HeroGiftControl.TouchBack();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Must run while the title and list sit at their resting positions, because it records those
    /// as the start positions before shifting the title 750 units left and the list 750 units
    /// right, ready for OpenEffect to slide them in.
    /// </summary>
    void Init()
    {
        m_TitleStartPos = m_ItemListTitle.transform.position;
        m_MenuStartPos = m_CommonList.gameObject.transform.position;
        m_ItemListTitle.transform.position += new Vector3(-750, 0, 0);
        m_CommonList.gameObject.transform.position += new Vector3(750, 0, 0);
        m_ItemListTitle.SetActive(true);
        m_CommonList.gameObject.SetActive(true);
        m_ItemListMenu.SetActive(true);
    }

    /// <summary>
    /// Undoes Init by putting both panels back at the recorded start positions and hiding them, so
    /// the next Init records the correct resting positions again.
    /// </summary>
    void Resume()
    {
        m_ItemListTitle.transform.position = m_TitleStartPos;
        m_CommonList.gameObject.transform.position = m_MenuStartPos;
        m_ItemListTitle.SetActive(false);
        m_CommonList.gameObject.SetActive(false);
        m_ItemListMenu.SetActive(false);
    }

    /// <summary>
    /// Sell/use entry point: resets the scene and mode, moves the panels off screen, builds the
    /// grid, rewinds the drag panel to its first page and then animates the panels in.
    /// </summary>
    public void Open()
    {
        m_NowScene = Scene.MAINMENU;
        m_NowMode = Mode.SELL;
        Init();
        Load();
        m_CommonList.DragPanelRecordPos = m_CommonList.PanelStartPosition;
        m_CommonList.checkPageBtn();
        StartCoroutine(OpenEffect());
    }

    /// <summary>
    /// Gift entry point: unlike Open it moves everything to the foreground camera layer and shows
    /// the background. It also skips the slide animation by subtracting the same offsets Init
    /// added, e.g. the title goes start - 750 then back to start, so it appears in place at once.
    /// </summary>
    public void GiftOpen()
    {
        m_NowScene = Scene.GIFT;
        m_NowMode = Mode.GIFT;
        Init();
        LayerToForeground();
        Load();
        m_background.SetActive(true);
        m_CommonList.DragPanelRecordPos = m_CommonList.PanelStartPosition;
        m_CommonList.checkPageBtn();
        gameObject.SetActive(true);
        m_ItemListTitle.transform.position -= new Vector3(-750, 0, 0);
        m_CommonList.gameObject.transform.position -= new Vector3(750, 0, 0);
    }

    /// <summary>
    /// In SELL mode the lock is taken and the slide-out animation decides the next window. In GIFT
    /// mode pNextWnd is ignored: the hero detail screen gets its scene back, DATA or INTRODUCTION
    /// depending on whether the introduction panel is active, and this object is destroyed at once.
    /// </summary>
    private void Leave(string pNextWnd)
    {
        if (m_MenuLock)
        {
            return;
        }

        switch (m_NowMode)
        {
            case Mode.SELL:
                m_MenuLock = true;
                StartCoroutine(LeaveEffect(pNextWnd));
                break;
            case Mode.GIFT:
                if (!m_HeroDetail.m_DetailIntroduction.activeInHierarchy)
                {
                    m_HeroDetail.m_NowScene = HeroDetail.Scene.DATA;
                }
                else
                {
                    m_HeroDetail.m_NowScene = HeroDetail.Scene.INTRODUCTION;
                }
                Destroy(gameObject);
                break;
        }
    }

    /// <summary>
    /// "Back" is the key LeaveEffect matches to reopen the hero window.
    /// </summary>
    private void Back()
    {
        Leave("Back");
    }

    /// <summary>
    /// Runs after the list has moved for the frame, so slot culling sees the drag position of the
    /// current frame, but only while the panel's CheckVisibility flag is set.
    /// </summary>
    private void LateUpdate()
    {
        if (m_CommonList.m_ListPanel.CheckVisibility)
        {
            DragItem();
        }
    }

    /// <summary>
    /// Turns on only the slots whose stored Center lies inside the panel's clip rectangle, widened
    /// by 66 units on each side. The clip rectangle is given as centre x,y and size z,w and is
    /// shifted into grid space by subtracting the grid offset. Example: clip x 0, width 840, grid x
    /// -840 gives edges 0 - 420 + 840 - 66 = 354 and 0 + 420 + 840 + 66 = 1326, so only slots
    /// centred between those x values stay active.
    /// </summary>
    void DragItem()
    {
        float nLeftEdge = m_CommonList.m_ListPanel.clipRange.x - (m_CommonList.m_ListPanel.clipRange.z / 2) - m_CommonList.m_Grid.transform.localPosition.x - 66f;
        float nRightEdge = m_CommonList.m_ListPanel.clipRange.x + (m_CommonList.m_ListPanel.clipRange.z / 2) - m_CommonList.m_Grid.transform.localPosition.x + 66f;
        float nTopEdge = m_CommonList.m_ListPanel.clipRange.y - (m_CommonList.m_ListPanel.clipRange.w / 2) - m_CommonList.m_Grid.transform.localPosition.y - 66f;
        float nButtonEdge = m_CommonList.m_ListPanel.clipRange.y + (m_CommonList.m_ListPanel.clipRange.w / 2) - m_CommonList.m_Grid.transform.localPosition.y + 66f;

        // Passing true includes slots that are currently inactive, so slots coming back into view
        // are found and can be turned on again.
        ItemSet[] ItemSetChildren = m_CommonList.m_Grid.GetComponentsInChildren<ItemSet>(true);

        foreach (ItemSet R in ItemSetChildren)
        {
            R.enabled = (R.Center.x >= nLeftEdge && R.Center.x <= nRightEdge &&
                               R.Center.y >= nTopEdge && R.Center.y <= nButtonEdge);

            // Visible slots get their data reapplied and are snapped back to their grid position.
            if (R.enabled)
            {
                R.SetData(R.m_ItemData);
                R.transform.localPosition = R.Center;
            }
        }

        m_CommonList.m_ListPanel.Refresh();
    }

    /// <summary>
    /// Rebuilds the whole grid from the player's item list: it works out the page count, creates
    /// the slot objects, removes press offsets, updates the count label and applies culling. Slots
    /// that already exist are not removed here.
    /// </summary>
    public void Load()
    {
        m_ItemList.Clear();

        List<DB_ITEM_DATA> vList = Filter(GData.PlayerParams.GetItemList());

        // Pages hold 20 slots each, sized for whichever is larger, the number of items or the bag
        // capacity. Example: 45 items with capacity 40 gives 45, and 45 / 20 + 1 = 3 pages. A
        // capacity of exactly 40 with fewer items gives 2 pages. A total of 0 still yields 1 page.
        int pageNum = (vList.Count > GData.PlayerParams.GetALLItemLimit()) ? vList.Count : GData.PlayerParams.GetALLItemLimit();
        if (pageNum % 20 == 0 && pageNum != 0)
            pageNum /= 20;
        else
            pageNum = (pageNum / 20) + 1;

        m_CommonList.LoadData(pageNum);

        UnityEngine.Object oCard = UnityEngine.Resources.Load("THSGUIEx/HeroWnd/Item");
        UnityEngine.Object oNullSlot = UnityEngine.Resources.Load("THSGUIEx/HeroWnd/ItemNullHero");
        UnityEngine.Object oNotExpand = UnityEngine.Resources.Load("THSGUIEx/HeroWnd/ItemNotExpand");

        // i walks the 24 on-screen positions of a 6-column by 4-row strip, where column is i % 6
        // and row is i / 6. The inner loop repeats that position once per 840-unit strip.
        for (int i = 0; i < 24; ++i)
        {
            ItemSet Card = null;
            ItemSet NullSlot = null;
            ItemSet NotExpand = null;

            // There is no loop condition; the loop ends at the break below once the computed slot
            // index passes the last page, since the index only grows as pageIndex grows.
            for (int pageIndex = 0; ; pageIndex++)
            {
                // Columns run on continuously across strips (global column c = pageIndex * 6 + i %
                // 6), while logical pages are 5 columns by 4 rows. The index is page * 20 + row *
                // 5 + column within page. Example: pageIndex 1, i = 5 gives c = 11 and 2 * 20 + 0
                // + 1 = 41; pageIndex 0, i = 7 gives c = 1 and 0 + 5 + 1 = 6.
                int ItemIndex = ((pageIndex * 6 + i % 6) / 5) * 20 +
                                ((i / 6) * 5) +
                                ((pageIndex * 6 + i % 6) % 5);

                if (ItemIndex >= pageNum * 20)
                {
                    break;
                }

                // Each slot is 140 units wide and 137 high, and a strip of 6 columns spans 840
                // units. Rows grow downward through negative y.
                Vector3 vPos = new Vector3(pageIndex * 840f + (i % 6) * 140f,
                                           (i / 6) * -137f,
                                           0);

                // Three kinds of slot: an item card while the index is below the item count, an
                // empty slot up to the bag capacity, and a not-expanded slot for the rest of the
                // last page.
                if (ItemIndex < vList.Count)
                {
                    // For this screen position, the first object of each kind is made from the
                    // prefab and parented to the grid. Later objects are made with Clone from the
                    // previous one, which is why only the first sets its layer and localPosition
                    // explicitly.
                    if (Card == null)
                    {
                        Card = (UnityEngine.Object.Instantiate(oCard) as GameObject).GetComponent<ItemSet>();
                        Card.transform.parent = m_CommonList.m_Grid;
                        NGUITools.SetLayer(Card.gameObject, m_CommonList.m_Grid.gameObject.layer);
                        Card.transform.localPosition = vPos;
                        Card.SetData(vList[ItemIndex]);
                    }
                    else
                    {
                        Card = Card.Clone();
                        Card.SetItemData(vList[ItemIndex]);
                    }

                    // Center is the position DragItem uses both for the visibility test and to
                    // snap the slot back into place.
                    Card.Center = vPos;
                    Card.m_FilterFunc = ItemFilter;
                    Card.m_ClickFunc = ItemClick;
                    Card.m_DragFunc = m_CommonList.Drag;
                    Card.m_ReleaseFunc = m_CommonList.Release;

                    // Indices are unique per slot, so Add never meets a duplicate key within one
                    // Load after the Clear above.
                    m_ItemList.Add(ItemIndex, Card);
                }
                else if (ItemIndex < GData.PlayerParams.GetALLItemLimit())
                {
                    if (NullSlot == null)
                    {
                        NullSlot = (UnityEngine.Object.Instantiate(oNullSlot) as GameObject).GetComponent<ItemSet>();
                        NullSlot.transform.parent = m_CommonList.m_Grid;
                        // The empty-slot prefab gets its layer set on every child transform by
                        // hand so the whole slot renders on the grid's layer.
                        NullSlot.gameObject.layer = m_CommonList.m_Grid.gameObject.layer;

                        Transform[] childs = NullSlot.GetComponentsInChildren<Transform>();
                        foreach (var child in childs)
                        {
                            child.gameObject.layer = m_CommonList.m_Grid.gameObject.layer;
                        }

                        NullSlot.transform.localPosition = vPos;
                    }
                    else
                    {
                        NullSlot = NullSlot.Clone();
                    }

                    // Empty and locked slots only forward drag and release to the list, so they
                    // scroll the grid but react to no tap.
                    NullSlot.Center = vPos;
                    NullSlot.m_DragFunc = m_CommonList.Drag;
                    NullSlot.m_ReleaseFunc = m_CommonList.Release;
                }
                else
                {
                    if (NotExpand == null)
                    {
                        NotExpand = (UnityEngine.Object.Instantiate(oNotExpand) as GameObject).GetComponent<ItemSet>();
                        NotExpand.transform.parent = m_CommonList.m_Grid;
                        NotExpand.gameObject.layer = m_CommonList.m_Grid.gameObject.layer;

                        Transform[] childs = NotExpand.GetComponentsInChildren<Transform>();
                        foreach (var child in childs)
                        {
                            child.gameObject.layer = m_CommonList.m_Grid.gameObject.layer;
                        }

                        NotExpand.transform.localPosition = vPos;
                    }
                    else
                    {
                        NotExpand = NotExpand.Clone();
                    }

                    NotExpand.Center = vPos;
                    NotExpand.m_DragFunc = m_CommonList.Drag;
                    NotExpand.m_ReleaseFunc = m_CommonList.Release;
                }
            }
        }

        // Strips every UIButtonOffset in the grid, inactive ones included, so slots don't shift
        // when pressed and DragItem's positioning holds.
        UIButtonOffset[] ButtonArray = m_CommonList.m_Grid.GetComponentsInChildren<UIButtonOffset>(true);
        for (int i = 0; i < ButtonArray.Length; ++i)
        {
            Destroy(ButtonArray[i]);
        }

        // The label shows the raw item count against capacity, taken straight from the player's
        // item list.
        m_ItemNumber.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2501).pString, GData.PlayerParams.GetItemList().Count, GData.PlayerParams.GetALLItemLimit());

        // Culls at once so only the first visible page is active before the next LateUpdate.
        DragItem();
    }

    /// <summary>
    /// Moves this window and all descendants, including inactive ones, onto the foreground camera's
    /// layer so that camera renders the whole window.
    /// </summary>
    public void LayerToForeground()
    {
        gameObject.layer = GData.m_CameraForeground.gameObject.layer;
        Transform[] ary = gameObject.GetComponentsInChildren<Transform>(true);
        foreach (var trans in ary)
        {
            trans.gameObject.layer = GData.m_CameraForeground.gameObject.layer;
        }
    }

    /// <summary>
    /// Opens the message panel for the tapped item and wires its buttons for the current mode. The
    /// scene becomes MSG so back and window changes close the panel first.
    /// </summary>
    private void ItemClick(DB_ITEM_DATA Item, ItemSet NowItem)
    {
        m_NowScene = Scene.MSG;
        m_ItemMsgControl.SetData(Item);
        m_ItemMsgControl.m_Cancel = ItemMsgCancel;

        m_ItemMsgControl.gameObject.SetActive(true);
        switch (m_NowMode)
        {
            case Mode.SELL:
                m_ItemMsgControl.m_Sell = ItemSell;
                m_ItemMsgControl.m_Use = UseItem;

                // Piece items can be used only once the player holds at least the number of pieces
                // needed. Example: needing 10 and owning 7 hides the Use button; owning 10 shows
                // it.
                if ((Item.ItemData.cType == (int)_ITEMDATA_.ITEMTYPE.ITEM_HEROPIECE || Item.ItemData.cType == (int)_ITEMDATA_.ITEMTYPE.ITEM_ITEMPIECE))
                {
                    int nNeedPieceCount = (int)Item.ItemData.GetNeedPiecesCount();
                    m_UseButton.SetActive(Item.ItemData != null && !(GData.PlayerParams.GetItemCount(Item.ItemID) < nNeedPieceCount));
                }
                else
                {
                    m_UseButton.SetActive(Item.ItemData != null && Item.ItemData.CanUse());
                }

                m_OKButtonLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2503).pString;
                break;
            case Mode.GIFT:
                m_ItemMsgControl.m_Sell = ItemGift;
                m_UseButton.SetActive(false);
                m_OKButtonLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2703).pString;
                break;
        }
    }

    /// <summary>
    /// Ignores null items and items with no quantity, then asks for a count, which goes on to
    /// ItemSellEnter, and hides the message panel behind that prompt.
    /// </summary>
    private void ItemSell(DB_ITEM_DATA item)
    {
        if (item == null || item.Num <= 0)
        {
            return;
        }

        CommonCountAsk.Create(ItemSellEnter, item);
        m_ItemMsgControl.gameObject.SetActive(false);
    }

    /// <summary>
    /// Stores the chosen item and count for OKClick and shows the sale total as price rate × 100 ×
    /// count. Example: rate 3 and count 4 show 1200.
    /// </summary>
    private void ItemSellEnter(DB_ITEM_DATA Item, int Count)
    {
        string Msg = string.Empty;
        m_TargetItemID = Item.ItemID;
        m_TargetItemCount = Count;
        int nPrice = Item.ItemData.nPriceRate * 100 * Count;
        Msg = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2505).pString, Item.ItemData.pName, nPrice);
        CommonAskWnd.CreateCommonYesNoWndWithNoTitle(Msg, OKClick, CancelClick);
    }

    /// <summary>
    /// Called for each card. In GIFT mode every item that is not a feeling item is covered by its
    /// blocker and the label text is cleared, while feeling items get no blocker but still get
    /// string 2506 as their label. It always returns true.
    /// </summary>
    private bool ItemFilter(DB_ITEM_DATA Item, ItemSet Itemset)
    {
        if (m_NowMode == Mode.GIFT)
        {
            Itemset.m_ItemBlocker.SetActive(Item.ItemData.cType != (int)_ITEMDATA_.ITEMTYPE.ITEM_FEELING);
            Itemset.m_BlockerLabel.text = Item.ItemData.cType != (int)_ITEMDATA_.ITEMTYPE.ITEM_FEELING ? string.Empty : _GAMEDATA_<uint, _STRINGDATA_>.GetData(2506).pString;
        }

        return true;
    }

    /// <summary>
    /// Gift counterpart of ItemSell. The message panel stays visible here and is hidden in
    /// ItemGiftEnter.
    /// </summary>
    private void ItemGift(DB_ITEM_DATA item)
    {
        if (item == null || item.Num <= 0)
        {
            return;
        }

        CommonCountAsk.Create(ItemGiftEnter, item);
    }

    /// <summary>
    /// Works out the feeling gain to show for the current hero. The default is 1; when the hero is
    /// in the item's favourite list, the gain at the same index is used if the two arrays line up,
    /// otherwise the first gain entry. The loop does not break, so a later match overrides an
    /// earlier one. Example: favourites {10, 20}, gains {5}, hero 20 gives 5.
    /// </summary>
    private void ItemGiftEnter(DB_ITEM_DATA Item, int Count)
    {
        m_TargetItemID = Item.ItemID;
        m_TargetItemCount = Count;
        string Msg = string.Empty;
        uint uiFeel = 1;

        uint[] FavoriteHero = Item.ItemData.GetFavoriteHero();
        uint[] AddFeeling = Item.ItemData.GetAddFeeling();
        for (int i = 0; i < FavoriteHero.Length; ++i)
        {
            if (FavoriteHero[i] == m_HeroDetail.m_HeroData.heroID)
            {
                if (AddFeeling.Length >= FavoriteHero.Length)
                {
                    uiFeel = AddFeeling[i];
                }
                else if (AddFeeling.Length > 0)
                {
                    uiFeel = AddFeeling[0];
                }
            }
        }

        Msg = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2702).pString, Item.ItemData.pName, m_HeroDetail.m_HeroData.HeroData.pName, uiFeel);
        CommonAskWnd.CreateCommonYesNoWndWithNoTitle(Msg, OKClick, CancelClick);
        m_ItemMsgControl.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sends the pending sale or gift using the item ID and count stored by the Enter methods, then
    /// returns focus to the grid scene for the mode.
    /// </summary>
    private bool OKClick()
    {
        switch (m_NowMode)
        {
            case Mode.SELL:
                NetworkTask.PostPacket(new C2M_SellItem { ItemID = m_TargetItemID, Count = m_TargetItemCount }, this);
                m_NowScene = Scene.MAINMENU;
                break;
            case Mode.GIFT:
                NetworkTask.PostPacket(new C2M_GiftToHero { hero = m_HeroDetail.m_HeroData.heroID, ItemID = m_TargetItemID, Count = m_TargetItemCount }, this);
                m_NowScene = Scene.GIFT;
                break;
        }
        return true;
    }

    /// <summary>
    /// Drops the pending action by restoring the grid scene for the mode. The stored item ID and
    /// count are left as they are.
    /// </summary>
    private bool CancelClick()
    {
        switch (m_NowMode)
        {
            case Mode.SELL:
                m_NowScene = Scene.MAINMENU;
                break;
            case Mode.GIFT:
                m_NowScene = Scene.GIFT;
                break;
        }
        return true;
    }

    /// <summary>
    /// Closes the message panel and returns focus to the grid scene that matches the mode.
    /// </summary>
    private void ItemMsgCancel()
    {
        switch (m_NowMode)
        {
            case Mode.SELL:
                m_NowScene = Scene.MAINMENU;
                break;
            case Mode.GIFT:
                m_NowScene = Scene.GIFT;
                break;
        }
        m_ItemMsgControl.gameObject.SetActive(false);
    }

    /// <summary>
    /// Acts by item type. Draw tickets hand off to the main screen's draw window, and feeling items
    /// open the gift list through Leave("Hero"). Most other types post a use request under
    /// m_MenuLock. Types that produce items or heroes first check for space and, when full, show a
    /// dialog instead, leaving the lock set until one of its callbacks clears it.
    /// </summary>
    void UseItem(DB_ITEM_DATA Item)
    {
        if (Item == null || Item.ItemData == null)
        {
            return;
        }

        C2M_UseItem tmpPak = new C2M_UseItem();

        string Msg = string.Empty;

        // The main task owns the main screen controller that every window switch below goes
        // through.
        MainTask mainTask = (MainTask)GData.GetTask(TELRELIN.Tasks.Base.TaskType.MainTask);

        switch ((_ITEMDATA_.ITEMTYPE)Item.ItemData.cType)
        {
            case _ITEMDATA_.ITEMTYPE.ITEM_POINTDRAW:
                mainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.POINT_DRAW;
                mainTask.m_MainScreenControll.DrawOnClick();
                break;
            case _ITEMDATA_.ITEMTYPE.ITEM_REPUTATIONDRAW:
                mainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.REPUTATION_DRAW;
                mainTask.m_MainScreenControll.DrawOnClick();
                break;
            case _ITEMDATA_.ITEMTYPE.ITEM_SPECIALDRAW:
                mainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.SPECAIL_DRAW;
                mainTask.m_MainScreenControll.DrawOnClick();
                break;
            case _ITEMDATA_.ITEMTYPE.ITEM_POINT:
            case _ITEMDATA_.ITEMTYPE.ITEM_ENERGY:
            case _ITEMDATA_.ITEMTYPE.ITEM_STAMINA:
            case _ITEMDATA_.ITEMTYPE.ITEM_CREDIT:
            case _ITEMDATA_.ITEMTYPE.ITEM_CRYSTAL:
            case _ITEMDATA_.ITEMTYPE.ITEM_TRESURE:
            case _ITEMDATA_.ITEMTYPE.ITEM_HEROPLACE:
            case _ITEMDATA_.ITEMTYPE.ITEM_ITEMPLACE:
            case _ITEMDATA_.ITEMTYPE.ITEM_FRIENDPLACE:
                // The lock is released only by UseItemResponse or OnTimeout, so a second tap
                // before the reply is dropped.
                if (m_MenuLock)
                {
                    return;
                }
                m_MenuLock = true;
                tmpPak.ItemUID = Item.UniqID;
                NetworkTask.PostPacket(tmpPak, this);
                break;
            case _ITEMDATA_.ITEMTYPE.ITEM_GETTASKID:
                if (m_MenuLock)
                {
                    return;
                }
                m_MenuLock = true;
                if (GData.PlayerParams.IsItemFull())
                {
                    // Shows how far the bag is over capacity, item count minus capacity, and
                    // offers the shop or selling; both callbacks release the lock.
                    Msg = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2508).pString, (GData.PlayerParams.GetItemList().Count - GData.PlayerParams.GetALLItemLimit()).ToString());
                    CommonAskWnd yc = CommonAskWnd.CreateCommonYesNoWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, Msg,
                                                    SwitchToShop, SellItem);
                    yc.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1056).pString;
                    yc.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2503).pString;
                }
                else
                {
                    tmpPak.ItemUID = Item.UniqID;
                    NetworkTask.PostPacket(tmpPak, this);
                }
                break;
            case _ITEMDATA_.ITEMTYPE.ITEM_FORHERO:
                if (m_MenuLock)
                {
                    return;
                }
                m_MenuLock = true;
                if (GData.PlayerParams.IsHeroFull())
                {
                    // When the hero roster is full, offers expanding it, selling heroes or
                    // combining heroes; each of the three callbacks releases the lock.
                    Msg = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2507).pString, (GData.PlayerParams.m_Heros.Count - GData.PlayerParams.GetALLHeroLimit()).ToString());
                    CommonAskWnd yc = CommonAskWnd.CreateCommonThreeChoiceWnd(Msg,
                                                    FenceExpandAlert, SwitchToHeroSell, SwitchToHeroCombine);
                    yc.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1056).pString;
                    yc.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2503).pString;
                    yc.m_ButtonLabel[2].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1057).pString;
                }
                else
                {
                    tmpPak.ItemUID = Item.UniqID;
                    NetworkTask.PostPacket(tmpPak, this);
                }
                break;
            case _ITEMDATA_.ITEMTYPE.ITEM_FEELING:
                // Stored before Leave so that the gift list can open on this item once the
                // slide-out animation finishes.
                m_Item = Item;
                ItemMsgCancel();
                Leave("Hero");
                break;
            case _ITEMDATA_.ITEMTYPE.ITEM_MERGE:
                break;
            case _ITEMDATA_.ITEMTYPE.ITEM_HEROPIECE:
            case _ITEMDATA_.ITEMTYPE.ITEM_ITEMPIECE:
                if (m_MenuLock)
                {
                    return;
                }
                m_MenuLock = true;
                tmpPak.ItemUID = Item.UniqID;
                NetworkTask.PostPacket(tmpPak, this);
                break;
            case _ITEMDATA_.ITEMTYPE.ITEM_TARENCAKE:
                if (m_MenuLock)
                {
                    return;
                }
                m_MenuLock = true;
                if (GData.PlayerParams.IsItemFull())
                {
                    Msg = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2508).pString, (GData.PlayerParams.GetItemList().Count - GData.PlayerParams.GetALLItemLimit()).ToString());
                    CommonAskWnd yc = CommonAskWnd.CreateCommonYesNoWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, Msg,
                                                    SwitchToShop, SellItem);
                    yc.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1056).pString;
                    yc.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2503).pString;
                }
                else
                {
                    tmpPak.ItemUID = Item.UniqID;
                    NetworkTask.PostPacket(tmpPak, this);
                }
                break;
            case _ITEMDATA_.ITEMTYPE.ITEM_CUSTOMPACKAGE:
                if (m_MenuLock)
                {
                    return;
                }
                m_MenuLock = true;
                if (GData.PlayerParams.IsItemFull())
                {
                    Msg = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2508).pString, (GData.PlayerParams.GetItemList().Count - GData.PlayerParams.GetALLItemLimit()).ToString());
                    CommonAskWnd yc = CommonAskWnd.CreateCommonYesNoWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, Msg,
                                                    SwitchToShop, SellItem);
                    yc.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1056).pString;
                    yc.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2503).pString;
                }
                else
                {
                    tmpPak.ItemUID = Item.UniqID;
                    NetworkTask.PostPacket(tmpPak, this);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Reply for uses that return a single value: it closes the message panel, releases the lock,
    /// shows a result dialog built from the item type, then reloads the grid. For hero pieces
    /// nResult is read as an item ID, and for item pieces as a hero ID. If that lookup fails the
    /// method returns early with no dialog and no reload.
    /// </summary>
    public void UseItemResponse(uint ItemID, int nResult)
    {
        ItemMsgCancel();
        m_MenuLock = false;

        string result = string.Empty;
        _ITEMDATA_ ItemData = _GAMEDATA_<uint, _ITEMDATA_>.GetData(ItemID);

        if (ItemData != null)
        {
            // 處理道具使用後的字串
            switch ((_ITEMDATA_.ITEMTYPE)ItemData.cType)
            {
                case _ITEMDATA_.ITEMTYPE.ITEM_ENERGY:
                    // The first uParam1 value is what gets shown in the formatted message; when
                    // the array is empty the dialog body stays empty.
                    if (ItemData.uParam1.Length > 0)
                        result = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(660).pString, ItemData.uParam1[0]);
                    break;
                case _ITEMDATA_.ITEMTYPE.ITEM_POINT:
                    if (ItemData.uParam1.Length > 0)
                        result = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(661).pString, ItemData.uParam1[0]);
                    break;
                case _ITEMDATA_.ITEMTYPE.ITEM_STAMINA:
                    if (ItemData.uParam1.Length > 0)
                        result = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(662).pString, ItemData.uParam1[0]);
                    break;
                case _ITEMDATA_.ITEMTYPE.ITEM_CREDIT:
                    if (ItemData.uParam1.Length > 0)
                        result = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(663).pString, ItemData.uParam1[0]);
                    break;
                case _ITEMDATA_.ITEMTYPE.ITEM_CRYSTAL:
                    if (ItemData.uParam1.Length > 0)
                        result = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(664).pString, ItemData.uParam1[0]);
                    break;
                case _ITEMDATA_.ITEMTYPE.ITEM_GETTASKID:
                    {
                        // Lists the names of the items referenced by uParam1, one per line,
                        // skipping IDs with no item data.
                        for (int i = 0; i < ItemData.uParam1.Length; ++i)
                        {
                            _ITEMDATA_ ItemTmpData = _GAMEDATA_<uint, _ITEMDATA_>.GetData(ItemData.uParam1[i]);
                            if (ItemTmpData == null)
                            {
                                continue;
                            }

                            if (result != string.Empty)
                                result += "\n";

                            result += ItemTmpData.pName;
                        }

                        break;
                    }
                case _ITEMDATA_.ITEMTYPE.ITEM_FORHERO:
                    for (int i = 0; i < ItemData.uParam1.Length; ++i)
                    {
                        _HERODATA_ heroData = _GAMEDATA_<uint, _HERODATA_>.GetData(ItemData.uParam1[i]);
                        if (heroData == null)
                        {
                            continue;
                        }

                        if (result != string.Empty)
                            result += "\n";

                        // uParam2 runs parallel to the hero list; where it has an entry for index
                        // i it is formatted together with the hero's name, otherwise only the name
                        // is shown.
                        if (ItemData.uParam2.Length > i)
                        {
                            result += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(665).pString, ItemData.uParam2[i], heroData.pName);
                        }
                        else
                        {
                            result += heroData.pName;
                        }
                    }

                    break;
                case _ITEMDATA_.ITEMTYPE.ITEM_TRESURE:
                    result = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2514).pString;
                    break;
                case _ITEMDATA_.ITEMTYPE.ITEM_HEROPLACE:
                    // Capacity items report the new total capacity, read after the player data has
                    // been updated.
                    result = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2515).pString, GData.PlayerParams.GetALLHeroLimit());
                    break;
                case _ITEMDATA_.ITEMTYPE.ITEM_ITEMPLACE:
                    result = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2516).pString, GData.PlayerParams.GetALLItemLimit());
                    break;
                case _ITEMDATA_.ITEMTYPE.ITEM_FRIENDPLACE:
                    result = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2517).pString, GData.PlayerParams.GetFriendLimit());
                    break;
                case _ITEMDATA_.ITEMTYPE.ITEM_HEROPIECE:
                    {
                        _ITEMDATA_ ItemTmpData = _GAMEDATA_<uint, _ITEMDATA_>.GetData((uint)nResult);
                        if (ItemTmpData == null)
                        {
                            return;
                        }

                        if (result != string.Empty)
                            result += "\n";

                        result += ItemTmpData.pName;
                        break;
                    }
                case _ITEMDATA_.ITEMTYPE.ITEM_ITEMPIECE:
                    {
                        _HERODATA_ heroData = _GAMEDATA_<uint, _HERODATA_>.GetData((uint)nResult);
                        if (heroData == null)
                        {
                            return;
                        }

                        if (result != string.Empty)
                            result += "\n";

                        result += heroData.pName;
                        break;
                    }
                default:
                    result = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2518).pString;
                    break;
            }
            // 重新載入背包中道具
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(723).pString, result);
        }
        else
        {
            // When the item ID is unknown, string 723 is used as both title and body.
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(723).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(723).pString);
        }

        Load();
    }

    /// <summary>
    /// Reply for uses that return items. Only the cake and custom package types list the received
    /// item names; other known types show an empty body. An unknown item ID shows no dialog. Either
    /// way, the lock is released and the grid reloaded.
    /// </summary>
    public void UseItemResponse(uint ItemID, DB_ITEM_DATA[] dbItemID)
    {
        ItemMsgCancel();
        m_MenuLock = false;

        string result = string.Empty;
        _ITEMDATA_ ItemData = _GAMEDATA_<uint, _ITEMDATA_>.GetData(ItemID);

        if (ItemData != null)
        {
            // 處理道具使用後的字串
            switch ((_ITEMDATA_.ITEMTYPE)ItemData.cType)
            {
                case _ITEMDATA_.ITEMTYPE.ITEM_TARENCAKE:
                case _ITEMDATA_.ITEMTYPE.ITEM_CUSTOMPACKAGE:
                    {
                        for (int i = 0; i < dbItemID.Length; ++i)
                        {
                            _ITEMDATA_ ItemTmpData = dbItemID[i].ItemData;
                            if (ItemTmpData == null)
                            {
                                continue;
                            }

                            if (result != string.Empty)
                                result += "\n";

                            result += ItemTmpData.pName;
                        }

                        break;
                    }
            }
            // 重新載入背包中道具
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(723).pString, result);
        }

        Load();
    }

    private List<DB_ITEM_DATA> Filter(List<DB_ITEM_DATA> Items)
    {
        return Items;
    }

    /// <summary>
    /// Releases the lock when a pending request gets no reply, so the screen does not stay blocked.
    /// </summary>
    private void OnTimeout()
    {
        m_MenuLock = false;
    }

    /// <summary>
    /// Dialog callbacks return true to the dialog that called them; each one releases the lock that
    /// UseItem took before showing the dialog.
    /// </summary>
    private bool SwitchToShop()
    {
        m_MenuLock = false;
        MainTask mainTask = (MainTask)GData.GetTask(TELRELIN.Tasks.Base.TaskType.MainTask);
        mainTask.m_MainScreenControll.ShopOnClick();

        return true;
    }

    private bool SwitchToHeroSell()
    {
        m_MenuLock = false;
        MainTask mainTask = (MainTask)GData.GetTask(TELRELIN.Tasks.Base.TaskType.MainTask);
        mainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROSELL;
        mainTask.m_MainScreenControll.HeroOnClick();

        return true;
    }

    private bool SwitchToHeroCombine()
    {
        m_MenuLock = false;

        MainTask mainTask = (MainTask)GData.GetTask(TELRELIN.Tasks.Base.TaskType.MainTask);
        mainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROCOMBINE;
        mainTask.m_MainScreenControll.HeroOnClick();

        return true;
    }

    private bool SellItem()
    {
        m_MenuLock = false;

        return true;
    }

    /// <summary>
    /// Releases the lock, then asks whether to expand the hero roster. The title shows the
    /// expansion price and the body shows 5 alongside the current hero capacity.
    /// </summary>
    private bool FenceExpandAlert()
    {
        m_MenuLock = false;
        CommonAskWnd.CreateCommonYesNoWnd(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(359).pString, _PRICEDATA_.GetFenceExpand()),
            string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(336).pString, 5, GData.PlayerParams.GetALLHeroLimit())
            , FenceExpandEnter, null);
        return true;
    }

    /// <summary>
    /// Checks in order: a roster already at its maximum is refused; owned roster-expansion items
    /// are offered first; otherwise the points plus free points must cover the price before the
    /// expansion packet is sent.
    /// </summary>
    private bool FenceExpandEnter()
    {
        int nHeroLimitPakDisCount = GData.PlayerParams.GetItemTypeCount((int)_ITEMDATA_.ITEMTYPE.ITEM_HEROPLACE);
        if (GData.PlayerParams.m_nHeroLimit >= GData.PlayerParams.GetHeroLimit())
        {
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(341).pString);
        }
        else if (nHeroLimitPakDisCount > 0)
        {
            CommonAskWnd.CreateCommonYesNoWndWithNoTitle(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2522).pString, nHeroLimitPakDisCount), HeroExpandOK, HeroExpanCancel);
        }
        else if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < _PRICEDATA_.GetFenceExpand())
        {
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(339).pString);
        }
        else
        {
            C2M_FenceExpand pak = new C2M_FenceExpand();
            NetworkTask.PostPacket(pak);
        }

        return true;
    }

    /// <summary>
    /// Uses the first roster-expansion item found among the player's items; nothing is sent if none
    /// is left.
    /// </summary>
    private bool HeroExpandOK()
    {
        DB_ITEM_DATA items = GData.PlayerParams.m_Items.Values.ToList().Find(x => x.ItemData.cType == (int)TELRELIN.GameData._ITEMDATA_.ITEMTYPE.ITEM_HEROPLACE);
        if (items != null)
            NetworkTask.PostPacket(new C2M_UseItem() { ItemUID = items.UniqID });

        return true;
    }

    /// <summary>
    /// Declining the item falls back to the paid expansion, with the same points check as
    /// FenceExpandEnter.
    /// </summary>
    private bool HeroExpanCancel()
    {
        if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < _PRICEDATA_.GetFenceExpand())
        {
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(339).pString);
        }
        else
        {
            C2M_FenceExpand pak = new C2M_FenceExpand();
            NetworkTask.PostPacket(pak);
        }

        return true;
    }

    #region 動畫

    /// <summary>
    /// Slides both panels from their off-screen offset to rest over m_fMoveSpeed seconds, lowering
    /// the offset linearly with elapsed time. Example: with 0.1 s, at 0.05 s the factor is 0.5 and
    /// the title sits 375 units left of rest. After the loop both panels are snapped to rest,
    /// because the last frame rarely lands exactly on factor 1.
    /// </summary>
    IEnumerator OpenEffect()
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        Vector3 MenuMoveDis = new Vector3(750, 0, 0);
        float fStartTime = Time.time;
        while ((Time.time - fStartTime) < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_ItemListTitle.transform.position = m_TitleStartPos + TitleMoveDis * (1 - fFactor);
            m_CommonList.gameObject.transform.position = m_MenuStartPos + MenuMoveDis * (1 - fFactor);
            yield return new WaitForEndOfFrame();
        }

        m_ItemListTitle.transform.position = m_TitleStartPos;
        m_CommonList.gameObject.transform.position = m_MenuStartPos;
        yield break;
    }

    /// <summary>
    /// Reverse of OpenEffect: the offset grows from 0 to the full 750 units, then Resume hides the
    /// panels and resets them. The lock taken in Leave is then released before the next window is
    /// chosen.
    /// </summary>
    IEnumerator LeaveEffect(string pNextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        Vector3 MenuMoveDis = new Vector3(750, 0, 0);
        float fStartTime = Time.time;
        while ((Time.time - fStartTime) < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_ItemListTitle.transform.position = m_TitleStartPos + TitleMoveDis * fFactor;
            m_CommonList.gameObject.transform.position = m_MenuStartPos + MenuMoveDis * fFactor;
            yield return new WaitForEndOfFrame();
        }

        m_ItemListTitle.transform.position = m_TitleStartPos + TitleMoveDis;
        m_CommonList.gameObject.transform.position = m_MenuStartPos + MenuMoveDis;
        Resume();

        m_MenuLock = false;
        // "Back" reopens the hero window and destroys this one. "Hero" keeps this object and opens
        // the gift list as a child, creating it on first use and passing the item stored by
        // UseItem. Any other name goes to the main screen loader, and the hero window object is
        // destroyed.
        switch (pNextWnd)
        {
            case "Back":
                m_HeroWndControl.Open();
                Destroy(gameObject);
                break;
            case "Hero":
                m_NowScene = Scene.HERO;
                if (m_HeroGiftControl == null)
                {
                    UnityEngine.Object oHeroGiftBack = Resources.Load("THSGUIEx/HeroWnd/HeroGiftList");
                    m_HeroGiftControl = (Instantiate(oHeroGiftBack) as GameObject).GetComponent<HeroGiftControl>();
                    m_HeroGiftControl.gameObject.transform.parent = transform;
                    m_HeroGiftControl.m_ItemListControl = this;
                }
                m_HeroGiftControl.Open(m_Item);
                break;
            default:
                m_HeroWndControl.m_MainScreenControll.LoadNextWnd(pNextWnd);
                Destroy(m_HeroWndControl.gameObject);
                break;
        }
        yield break;
    }
    #endregion
}
