/*
 * Runs a three-stage hero combining screen: a paged grid for choosing the hero to power up, a
 * combine panel that previews stats, cost and experience, and a second grid for choosing up to ten
 * food heroes. Stages swap through paired open and leave coroutines that slide a title and a list
 * in from, and out to, 750 units left and right. Leave takes m_MenuLock; each leave coroutine
 * clears it, then opens the next stage or hands pNextWnd to a parent window. m_NowScene records
 * which stage or overlay is up and drives TouchBack, Leave and the choice of detail-close handler.
 * The target is m_NowSelectHero, the confirmed foods are m_CombineHeros and the in-progress pick
 * is m_SelectFoodHeros, which FoodEnter copies over. CombineHero posts a C2M_CombineHero packet;
 * CombineHeroResponse then plays effects and starts ExpRunEffect, which counts the real gain up,
 * adopts the returned hero and releases the lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TELRELIN;
using TELRELIN.GameData;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;
using UnityEngine;

/// <summary>
/// One component hosts all three stages and their overlays on the same GameObject, so stage
/// switches reuse this instance and its collections; only the exits to a parent window or another
/// window destroy it.
/// </summary>
public class HeroCombineControl : MonoBehaviour
{
    /// <summary>
    /// Caps the food pick at ten, sizes m_CombineHeroSets and is passed to SetMark. SetData and
    /// CalData also add this same value, 10, to the skill-up ratio for each food hero that shares
    /// the target's skill group.
    /// </summary>
    private const int MAX_FOOD_LIMIT = 10;
    
    /// <summary>
    /// Parent window this screen was opened from. Which of the three parent fields is non-null
    /// decides where Back and the other exits in the leave coroutines send control and which main
    /// screen gets the award-icon and player refresh.
    /// </summary>
    [HideInInspector]
    public HeroWndControl m_HeroWndControl;
    
    [HideInInspector]
    public HeroOrganizeControl m_HeroOrganizeControl;
    
    [HideInInspector]
    public PVPDefControl m_PVPDefControl;
    
    /// <summary>
    /// Current stage or overlay. TouchBack, Leave and PressDetail branch on it, so every open and
    /// close handler sets it to the stage left showing; a wrong value makes the back key or Leave
    /// do nothing.
    /// </summary>
    public HeroCombineControl.Scene m_NowScene;
    /// <summary>
    /// Set by Leave and CombineHero so repeated taps are dropped while a transition or combine
    /// runs. It is cleared at the end of each leave coroutine, at the end of ExpRunEffect, by
    /// IsCancel, by OnTimeout, and at once by Leave for scenes it has no effect for.
    /// </summary>
    private bool m_MenuLock;
    /// <summary>
    /// Main-grid cells that hold real heroes, keyed by slot index. Heroes fill slots 0 to Count-1,
    /// so Values[i] is the cell for the i-th hero of the list, which HeroUpdate relies on.
    /// </summary>
    private SortedList<int, HeroSet> m_MainHeros;
    public HeroDetail m_HeroDetail;
    /// <summary>
    /// Grid cell whose long press opened the detail view; the three detail-close handlers clear its
    /// m_IsDetail and re-enable its m_EventBox when the view closes.
    /// </summary>
    public HeroSet m_NowHeroDetail;
    public GameObject m_MainHeroTitle;
    public GameObject m_MainHeroMsg;
    public CommonList m_MainHeroCommonList;
    public HeroMsgControl m_HeroMsgControl;
    public Order m_MainHeroOrder;
    /// <summary>
    /// Resting position of the main-grid title, saved by Init before it pushes the title off
    /// screen; the slide coroutines and Resume move to it or offset from it.
    /// </summary>
    private Vector3 m_MainHeroTitleStartPos;
    private Vector3 m_MainHeroMenuStartPos;
    public GameObject m_CombineTitle;
    public GameObject m_CombineMenu;
    public UISprite m_EnterSprite;
    public BoxCollider m_EnterBoxCollider;
    private Vector3 m_CombineTitleStartPos;
    private Vector3 m_CombineMenuStartPos;
    /// <summary>
    /// Ten fixed slots on the combine panel. SetData shows one per entry of m_CombineHeros, in
    /// order, and hides the rest, so the array length must be at least MAX_FOOD_LIMIT.
    /// </summary>
    public HeroSet[] m_CombineHeroSets;
    /// <summary>
    /// Main-grid cell last clicked; after a combine ExpRunEffect writes the returned hero into it,
    /// if it is set, so the grid shows the new level without a rebuild.
    /// </summary>
    public HeroSet m_NowHeroSet;
    /// <summary>
    /// Hero being powered up. HeroClick, IntoCombine and OrganizeOpen set it, ExpRunEffect replaces
    /// it with the returned hero, and FoodLoad, FoodHeroUpdate and FoodHeroSetFilter compare
    /// against its uniqID.
    /// </summary>
    public DB_HERO_DATA m_NowSelectHero;
    /// <summary>
    /// Food heroes confirmed for the next combine, in pick order. FoodEnter fills it, SetData sums
    /// its experience and cost, CombineHero sends its ids, and ExpRunEffect clears it.
    /// </summary>
    private List<DB_HERO_DATA> m_CombineHeros;
    /// <summary>
    /// Experience still missing to the target's next level, or 0 at the level cap; Update only
    /// blinks the level-up preview while this is positive.
    /// </summary>
    private long m_NextExp;
    /// <summary>
    /// Preview experience that SetData sums from the food heroes. CombineHeroResponse compares it
    /// with the real gain to pick a result effect and then overwrites it with that gain, which
    /// ExpRunEffect counts up to.
    /// </summary>
    public long m_GetExp;
    /// <summary>
    /// Cost of the current combine from GetNeedMoney; CombineHero compares it with the player's
    /// money.
    /// </summary>
    private long m_NeedMoney;
    /// <summary>
    /// 1 while ExpRunEffect plays. JumpExpRun sets it to 2, and every wait loop and the count-up
    /// test for 1, so the rest of the sequence collapses at once.
    /// </summary>
    private int m_Step;
    /// <summary>
    /// True from CombineHeroResponse until ExpRunEffect ends, which keeps Update from blinking the
    /// preview over the labels the count-up is writing.
    /// </summary>
    public bool m_ExpRunning;
    /// <summary>
    /// Enabled only while ExpRunEffect counts experience up and disabled again when the count-up
    /// ends.
    /// </summary>
    public BoxCollider m_JumpExpRun;
    /// <summary>
    /// Set by CombineHeroResponse and cleared when the combine panel is entered from the main grid.
    /// On Back from combine, true makes CombineLeaveEffect rebuild the grid through Open instead of
    /// reusing it through OpenNoLoad.
    /// </summary>
    private bool m_IsUpdate;
    public UILabel m_HP;
    public UILabel m_ATK;
    public UILabel m_WIS;
    public UILabel m_LV;
    public UILabel m_SkillLV;
    public UILabel m_Rank;
    public UILabel m_NowExpLabel;
    public UILabel m_NextExpLabel;
    public UILabel m_GetExpLabel;
    public UILabel m_NeedMoneyLabel;
    public UISprite m_Type;
    public UISprite m_Element;
    public UISprite m_HeroSD;
    public UISpriteAnimation m_HeroSDAnime;
    public UISprite m_ExpBar;
    /// <summary>
    /// Rank effect under the portrait. SetData destroys any old instance before it may load a new
    /// one, so at most one is alive.
    /// </summary>
    public GameObject m_Par;
    public UILabel m_SkillUpProb;
    public GameObject m_CombineTip;
    public TweenScale m_SDScale;
    public GameObject m_Text;
    public GameObject m_Background;
    public UISprite m_SD;
    public UISpriteAnimation m_SDAnime;
    /// <summary>
    /// Result effects created by CombineHeroResponse; each is destroyed before it is created again,
    /// and ClearPartical destroys all of them before the count-up.
    /// </summary>
    private GameObject m_Success;
    private GameObject m_SkillUp;
    private ParticleEmitter m_Bulin;
    private GameObject m_MagicCircle;
    private ParticleSystem m_MagicLight;
    private ParticleEmitter m_BigSuccess;
    private ParticleEmitter m_SuperSuccess;
    public GameObject m_FoodHeroTitle;
    public GameObject m_FoodHeroMsg;
    public CommonList m_FoodHeroCommonList;
    public Order m_FoodHeroOrder;
    public UILabel m_FoodNeedMoney;
    public UILabel m_FoodGetExp;
    public UILabel m_TotalHeroNumbers;
    /// <summary>
    /// Food-grid cells that hold real heroes, keyed by slot index in the same way as m_MainHeros.
    /// </summary>
    private SortedList<int, HeroSet> m_FoodHeros;
    public UILabel m_FoodSkillProb;
    /// <summary>
    /// In-progress food pick in order. A cell's selection number is its position here plus one, and
    /// FoodHeroClick removes entries by that number, so the order must stay in step with the
    /// numbers on the cells.
    /// </summary>
    private List<DB_HERO_DATA> m_SelectFoodHeros;
    private Vector3 m_FoodHeroTitleStartPos;
    private Vector3 m_FoodHeroMenuStartPos;
    /// <summary>
    /// Gray copy of the enter button's material, made once by SetEnterSprite; it is created at
    /// runtime, so OnDestroy releases it.
    /// </summary>
    private Material m_GrayMat;
    public float m_MoveTimeDelta = 0.05f;
    
    /// <summary>
    /// Used as the duration in seconds of every slide-in and slide-out; factor in those coroutines
    /// is elapsed time divided by this value.
    /// </summary>
    public float m_MoveSpeed = 0.1f;
    
    /// <summary>
    /// Handed to each clickable HeroSet as its long-press delay.
    /// </summary>
    public float m_PressWaitTime = 1.5f;
    
    /// <summary>
    /// Allocates every collection up front, so later methods can clear, add to and index them
    /// without null checks; the slot array gets MAX_FOOD_LIMIT entries.
    /// </summary>
    public HeroCombineControl()
    {
        this.m_MainHeros = new SortedList<int, HeroSet>();
        this.m_CombineHeroSets = new HeroSet[MAX_FOOD_LIMIT];
        this.m_CombineHeros = new List<DB_HERO_DATA>();
        this.m_FoodHeros = new SortedList<int, HeroSet>();
        this.m_SelectFoodHeros = new List<DB_HERO_DATA>();
    }
    
    /// <summary>
    /// Acts only from the three main stages. While a message box, sort panel, detail view or ask
    /// window is up, the request is ignored.
    /// </summary>
    public void ChangeScene(string pNextWnd)
    {
        switch (this.m_NowScene)
        {
            case HeroCombineControl.Scene.MAINHERO:
            case HeroCombineControl.Scene.COMBINE:
            case HeroCombineControl.Scene.FOODHERO:
                this.Leave(pNextWnd);
                break;
        }
    }
    
    /// <summary>
    /// Backs out one level: main stages leave with "Back", overlays close through their own Back or
    /// close handler, and TIP has no case, so the back key does nothing while the ask window is up.
    /// </summary>
    public void TouchBack()
    {
        switch (this.m_NowScene)
        {
            case HeroCombineControl.Scene.MAINHERO:
                this.Back();
                break;
            case HeroCombineControl.Scene.MAINHERO_MSG:
                this.HeroMsgClose();
                break;
            case HeroCombineControl.Scene.MAINHERO_ORDER:
                this.m_MainHeroOrder.Back();
                break;
            case HeroCombineControl.Scene.COMBINE:
                this.Back();
                break;
            case HeroCombineControl.Scene.FOODHERO:
                this.Back();
                break;
            case HeroCombineControl.Scene.FOODHERO_ORDER:
                this.m_FoodHeroOrder.Back();
                break;
            case HeroCombineControl.Scene.DETAIL:
                this.m_HeroDetail.Back();
                break;
        }
    }
    
    /// <summary>
    /// Takes m_MenuLock and starts the leave coroutine for the current stage. A call while locked
    /// is dropped; for any other scene the lock is released at once, so it never stays set without
    /// a coroutine to clear it.
    /// </summary>
    private void Leave(string pNextWnd)
    {
        if (!this.m_MenuLock)
        {
            this.m_MenuLock = true;
            switch (this.m_NowScene)
            {
                case HeroCombineControl.Scene.MAINHERO:
                    base.StartCoroutine(this.LeaveEffect(pNextWnd));
                    break;
                case HeroCombineControl.Scene.COMBINE:
                    base.StartCoroutine(this.CombineLeaveEffect(pNextWnd));
                    break;
                case HeroCombineControl.Scene.FOODHERO:
                    base.StartCoroutine(this.FoodLeaveEffect(pNextWnd));
                    break;
                case HeroCombineControl.Scene.FOODHERO_ORDER:
                default:
                    this.m_MenuLock = false;
                    break;
            }
        }
    }
    
    private void Back()
    {
        // "Back" is a routing key that each leave coroutine checks first; any name it does not
        // know is treated as another window to load.
        this.Leave("Back");
    }
    
    /// <summary>
    /// Only the gray material is created at runtime here, so only it is destroyed with the
    /// component.
    /// </summary>
    private void OnDestroy()
    {
        if (this.m_GrayMat != null)
        {
            UnityEngine.Object.Destroy(this.m_GrayMat);
        }
    }
    
    /// <summary>
    /// Only releases the menu lock, which lets Leave and CombineHero run again if no coroutine or
    /// response cleared it.
    /// </summary>
    private void OnTimeout()
    {
        this.m_MenuLock = false;
    }
    
    /// <summary>
    /// Picks the close handler from the current stage before m_NowScene is overwritten with DETAIL;
    /// in the other order none of the cases would match. The main camera is hidden while the detail
    /// view shows.
    /// </summary>
    private void PressDetail(DB_HERO_DATA Hero, HeroSet NowHero)
    {
        switch (this.m_NowScene)
        {
            case HeroCombineControl.Scene.MAINHERO:
                this.m_HeroDetail.m_Close = new HeroDetail.CloseEvent(this.PressDetailClose);
                break;
            case HeroCombineControl.Scene.COMBINE:
                this.m_HeroDetail.m_Close = new HeroDetail.CloseEvent(this.CombineDetailClose);
                break;
            case HeroCombineControl.Scene.FOODHERO:
                this.m_HeroDetail.m_Close = new HeroDetail.CloseEvent(this.FoodDetailClose);
                break;
        }
        this.m_NowScene = HeroCombineControl.Scene.DETAIL;
        this.m_NowHeroDetail = NowHero;
        GData.m_CameraMain.gameObject.SetActive(false);
        this.m_HeroDetail.gameObject.SetActive(true);
        this.m_HeroDetail.SetData(Hero);
        this.m_HeroDetail.StartTextRun();
    }
    
    /// <summary>
    /// Culls the main grid: the panel's clip range (x, y centre, z, w size) is shifted by the
    /// grid's local offset and padded by 66 on each side, and cells whose Center falls inside are
    /// enabled and refreshed while the rest are disabled. Example: clip x 0, width 840, grid x -840
    /// gives 354 to 1326 on x, so only cells whose Center.x lies in that span stay live.
    /// </summary>
    private void DragMainHero()
    {
        float singleXL = (this.m_MainHeroCommonList.m_ListPanel.clipRange.x - (this.m_MainHeroCommonList.m_ListPanel.clipRange.z / 2f)) - this.m_MainHeroCommonList.m_Grid.transform.localPosition.x - 66f;
        float singleXH = (this.m_MainHeroCommonList.m_ListPanel.clipRange.x + (this.m_MainHeroCommonList.m_ListPanel.clipRange.z / 2f)) - this.m_MainHeroCommonList.m_Grid.transform.localPosition.x + 66f;
        float singleYL = (this.m_MainHeroCommonList.m_ListPanel.clipRange.y - (this.m_MainHeroCommonList.m_ListPanel.clipRange.w / 2f)) - this.m_MainHeroCommonList.m_Grid.transform.localPosition.y - 66f;
        float singleYH = (this.m_MainHeroCommonList.m_ListPanel.clipRange.y + (this.m_MainHeroCommonList.m_ListPanel.clipRange.w / 2f)) - this.m_MainHeroCommonList.m_Grid.transform.localPosition.y + 66f;
        HeroSet[] sets = this.m_MainHeroCommonList.m_Grid.GetComponentsInChildren<HeroSet>(true);
        foreach (HeroSet set in sets)
        {
            set.enabled = (((set.Center.x >= singleXL) && (set.Center.x <= singleXH)) && (set.Center.y >= singleYL)) && (set.Center.y <= singleYH);
            if (set.enabled)
            {
                set.SetData(set.m_HeroData);
                // Moving each visible cell to Center is what places cloned cells, since Load never
                // sets their position itself.
                set.transform.localPosition = set.Center;
            }
        }
        this.m_MainHeroCommonList.m_ListPanel.Refresh();
    }
    
    /// <summary>
    /// Same culling as DragMainHero for the food grid; SetSelect is also called so visible cells
    /// redraw their pick state after being re-enabled.
    /// </summary>
    private void DragFoodHero()
    {
        float singleXL = (this.m_FoodHeroCommonList.m_ListPanel.clipRange.x - (this.m_FoodHeroCommonList.m_ListPanel.clipRange.z / 2f)) - this.m_FoodHeroCommonList.m_Grid.transform.localPosition.x - 66f;
        float singleXH = (this.m_FoodHeroCommonList.m_ListPanel.clipRange.x + (this.m_FoodHeroCommonList.m_ListPanel.clipRange.z / 2f)) - this.m_FoodHeroCommonList.m_Grid.transform.localPosition.x + 66f;
        float singleYL = (this.m_FoodHeroCommonList.m_ListPanel.clipRange.y - (this.m_FoodHeroCommonList.m_ListPanel.clipRange.w / 2f)) - this.m_FoodHeroCommonList.m_Grid.transform.localPosition.y - 66f;
        float singleYH = (this.m_FoodHeroCommonList.m_ListPanel.clipRange.y + (this.m_FoodHeroCommonList.m_ListPanel.clipRange.w / 2f)) - this.m_FoodHeroCommonList.m_Grid.transform.localPosition.y + 66f;
        HeroSet[] sets = this.m_FoodHeroCommonList.m_Grid.GetComponentsInChildren<HeroSet>(true);
        foreach (HeroSet set in sets)
        {
            set.enabled = (((set.Center.x >= singleXL) && (set.Center.x <= singleXH)) && (set.Center.y >= singleYL)) && (set.Center.y <= singleYH);
            if (set.enabled)
            {
                set.SetData(set.m_HeroData);
                set.transform.localPosition = set.Center;
                set.SetSelect();
            }
        }
        this.m_FoodHeroCommonList.m_ListPanel.Refresh();
    }
    
    /// <summary>
    /// Re-culls each frame while a grid is active and its panel reports CheckVisibility, so only
    /// cells near the viewport stay enabled during scrolling.
    /// </summary>
    private void LateUpdate()
    {
        if (this.m_MainHeroCommonList.gameObject.activeInHierarchy && this.m_MainHeroCommonList.m_ListPanel.CheckVisibility)
        {
            this.DragMainHero();
        }
        if (this.m_FoodHeroCommonList.gameObject.activeInHierarchy && this.m_FoodHeroCommonList.m_ListPanel.CheckVisibility)
        {
            this.DragFoodHero();
        }
    }
    
    /// <summary>
    /// Saves resting positions, then pushes the title 750 left and the list 750 right, so
    /// OpenEffect can slide them in. It must run before OpenEffect, which reads the saved
    /// positions, and before the next Resume.
    /// </summary>
    private void Init()
    {
        this.m_MainHeroTitleStartPos = this.m_MainHeroTitle.transform.position;
        this.m_MainHeroMenuStartPos = this.m_MainHeroCommonList.gameObject.transform.position;
        this.m_MainHeroTitle.transform.position = this.m_MainHeroTitle.transform.position + new Vector3(-750f, 0f, 0f);
        this.m_MainHeroCommonList.gameObject.transform.position = this.m_MainHeroCommonList.gameObject.transform.position + new Vector3(750f, 0f, 0f);
        this.m_MainHeroTitle.SetActive(true);
        this.m_MainHeroCommonList.gameObject.SetActive(true);
        this.m_MainHeroMsg.SetActive(true);
    }
    
    /// <summary>
    /// Puts the main-grid widgets back at rest and hides them, so the next Init saves the true
    /// resting positions rather than off-screen ones.
    /// </summary>
    private void Resume()
    {
        this.m_MainHeroTitle.transform.position = this.m_MainHeroTitleStartPos;
        this.m_MainHeroCommonList.gameObject.transform.position = this.m_MainHeroMenuStartPos;
        this.m_MainHeroTitle.SetActive(false);
        this.m_MainHeroCommonList.gameObject.SetActive(false);
        this.m_MainHeroMsg.SetActive(false);
    }
    
    /// <summary>
    /// Full entry to the main grid: sets the stage, rebuilds every cell from the hero list, resets
    /// the list to its start position and page buttons, then slides in.
    /// </summary>
    public void Open()
    {
        this.m_NowScene = HeroCombineControl.Scene.MAINHERO;
        this.Init();
        this.Load();
        this.m_MainHeroCommonList.DragPanelRecordPos = this.m_MainHeroCommonList.PanelStartPosition;
        this.m_MainHeroCommonList.checkPageBtn();
        base.StartCoroutine(this.OpenEffect());
    }
    
    /// <summary>
    /// Re-enters the main grid without rebuilding it; enabled cells get SetData again so marks from
    /// HeroSetFilter follow the current m_CombineHeros.
    /// </summary>
    private void OpenNoLoad()
    {
        this.m_NowScene = HeroCombineControl.Scene.MAINHERO;
        this.Init();
        foreach (HeroSet set in this.m_MainHeros.Values)
        {
            if (set.enabled)
            {
                set.SetData(set.m_HeroData);
            }
        }
        base.StartCoroutine(this.OpenEffect());
    }
    
    public void Load()
    {
        this.m_MainHeros.Clear();
        List<DB_HERO_DATA> Heros = this.Filter(GData.PlayerParams.GetHeroList());
        // Pages hold 20 cells. The count is the larger of the hero count and the hero limit,
        // rounded up, and never less than one. Example: limit 45 with 30 heroes gives 45 and so 3
        // pages; exactly 40 gives 2; 0 gives 1.
        int singleTotalPages = (Heros.Count > GData.PlayerParams.GetALLHeroLimit()) ? Heros.Count : GData.PlayerParams.GetALLHeroLimit();
        if (((singleTotalPages % 20) == 0) && (singleTotalPages != 0))
        {
            singleTotalPages /= 20;
        }
        else
        {
            singleTotalPages = (singleTotalPages / 20) + 1;
        }
        this.m_MainHeroCommonList.LoadData(singleTotalPages);
        UnityEngine.Object heroPrefab = Resources.Load("THSGUIEx/HeroWnd/Hero");
        UnityEngine.Object nullPrefab = Resources.Load("THSGUIEx/HeroWnd/NullHero");
        UnityEngine.Object notExpandPrefab = Resources.Load("THSGUIEx/HeroWnd/NotExpand");
        // Layout: i picks one of 24 spots in a block six wide and four high (column i % 6, row i /
        // 6), and j repeats the block every 840 units, so global column c = j*6 + i%6 sits at x =
        // 140c and row r at y = -137r. Slots are numbered page by page, five columns by four rows:
        // index = (c/5)*20 + r*5 + c%5. Example: i 7, j 1 gives c 7, r 1 and index 20 + 5 + 2 = 27
        // at (980, -137).
        for (int i = 0; i < 24; i++)
        {
            HeroSet hero = null;
            HeroSet nullHero = null;
            HeroSet notExpandHero = null;
            int j = 0;
            while (true)
            {
                int nowHeroCount = ((j * 6) + (i % 6)) / 5 * 20 + i / 6 * 5 + ((j * 6) + (i % 6)) % 5;
                // For a fixed i the index only grows as j grows, so the first index past the last
                // page ends that spot's walk.
                if (nowHeroCount >= (singleTotalPages * 20))
                {
                    break;
                }
                Vector3 pos = new Vector3(j * 840f + i % 6 * 140f, i / 6 * -137f, 0f);
                // Slots below the hero count hold heroes, slots below the hero limit hold empty
                // placeholders, and every slot past the limit holds a not-expanded placeholder.
                if (nowHeroCount < Heros.Count)
                {
                    // For each i only the first cell of a kind is instantiated, parented and
                    // placed; later cells of that kind are cloned from the previous one and get
                    // only SetHeroData, with DragMainHero calling SetData for those in view.
                    if (hero == null)
                    {
                        hero = (Instantiate(heroPrefab) as GameObject).GetComponent<HeroSet>();
                        hero.transform.parent = this.m_MainHeroCommonList.m_Grid;
                        hero.transform.localPosition = pos;
                        hero.m_FilterFunc = new HeroSet.Filter(this.HeroSetFilter);
                        hero.SetData(Heros[nowHeroCount]);
                    }
                    else
                    {
                        hero = hero.Clone();
                        hero.m_FilterFunc = new HeroSet.Filter(this.HeroSetFilter);
                        hero.SetHeroData(Heros[nowHeroCount]);
                    }
                    hero.Center = pos;
                    hero.m_ClickFunc = new HeroSet.Click(this.HeroClick);
                    hero.m_PressFunc = new HeroSet.Press(this.PressDetail);
                    hero.m_DragFunc = new HeroSet.Drag(this.m_MainHeroCommonList.Drag);
                    hero.m_ReleaseFunc = new HeroSet.Release(this.m_MainHeroCommonList.Release);
                    hero.m_PressWaitTime = this.m_PressWaitTime;
                    // Only hero cells are tracked; both placeholder kinds just forward drag and
                    // release to the list.
                    this.m_MainHeros.Add(nowHeroCount, hero);
                }
                else if (nowHeroCount < GData.PlayerParams.GetALLHeroLimit())
                {
                    if (nullHero == null)
                    {
                        nullHero = (Instantiate(nullPrefab) as GameObject).GetComponent<HeroSet>();
                        nullHero.transform.parent = this.m_MainHeroCommonList.m_Grid;
                        nullHero.transform.localPosition = pos;
                    }
                    else
                    {
                        nullHero = nullHero.Clone();
                    }
                    nullHero.Center = pos;
                    nullHero.m_DragFunc = new HeroSet.Drag(this.m_MainHeroCommonList.Drag);
                    nullHero.m_ReleaseFunc = new HeroSet.Release(this.m_MainHeroCommonList.Release);
                }
                else
                {
                    if (notExpandHero == null)
                    {
                        notExpandHero = (Instantiate(notExpandPrefab) as GameObject).GetComponent<HeroSet>();
                        notExpandHero.transform.parent = this.m_MainHeroCommonList.m_Grid;
                        notExpandHero.transform.localPosition = pos;
                    }
                    else
                    {
                        notExpandHero = notExpandHero.Clone();
                    }
                    notExpandHero.Center = pos;
                    notExpandHero.m_DragFunc = new HeroSet.Drag(this.m_MainHeroCommonList.Drag);
                    notExpandHero.m_ReleaseFunc = new HeroSet.Release(this.m_MainHeroCommonList.Release);
                }
                j++;
            }
        }
        // Removes the UIButtonOffset components that came with the prefabs from every cell under
        // the grid.
        UIButtonOffset[] btns = this.m_MainHeroCommonList.m_Grid.GetComponentsInChildren<UIButtonOffset>(true);
        foreach (UIButtonOffset btn in btns)
        {
            UnityEngine.Object.Destroy(btn);
        }
        // Culls once right after building, so only cells in view start enabled before LateUpdate
        // takes over.
        this.DragMainHero();
    }
    
    /// <summary>
    /// Opens the message box for a clicked hero and records it as target and m_NowHeroSet; the
    /// box's enter goes to IntoCombine, close to HeroMsgClose and detail to DetailOpen.
    /// </summary>
    private void HeroClick(DB_HERO_DATA Hero, HeroSet NowHero)
    {
        this.m_NowScene = HeroCombineControl.Scene.MAINHERO_MSG;
        this.m_NowSelectHero = Hero;
        this.m_NowHeroSet = NowHero;
        this.m_HeroMsgControl.SetData(Hero);
        this.m_HeroMsgControl.m_Eneter = new HeroMsgControl.MsgEnter(this.IntoCombine);
        this.m_HeroMsgControl.m_Close = new HeroMsgControl.MsgClose(this.HeroMsgClose);
        this.m_HeroMsgControl.m_Detail = new HeroMsgControl.MsgDetail(this.DetailOpen);
        this.m_HeroMsgControl.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Gives heroes already in m_CombineHeros the mark text of string 467 and returns true for
    /// them; every other hero gets an empty mark and false. Matching is by uniqID.
    /// </summary>
    private bool HeroSetFilter(DB_HERO_DATA HeroData, HeroSet Hero)
    {
        int singleIndex = this.m_CombineHeros.FindIndex(delegate(DB_HERO_DATA x)
            {
                return (x.uniqID == HeroData.uniqID);
            });
        if (singleIndex >= 0)
        {
            Hero.m_MarkMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(467).pString;
            return true;
        }
        Hero.m_MarkMsg.text = string.Empty;
        return false;
    }
    
    /// <summary>
    /// Hides the message box and returns the stage to MAINHERO, which Leave accepts.
    /// </summary>
    private void HeroMsgClose()
    {
        this.m_NowScene = HeroCombineControl.Scene.MAINHERO;
        this.m_HeroMsgControl.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Detail view opened from the message box; its close handler returns to MAINHERO_MSG because
    /// the box stays open underneath.
    /// </summary>
    private void DetailOpen(DB_HERO_DATA Hero)
    {
        this.m_NowScene = HeroCombineControl.Scene.DETAIL;
        GData.m_CameraMain.gameObject.SetActive(false);
        this.m_HeroDetail.gameObject.SetActive(true);
        this.m_HeroDetail.m_Close = new HeroDetail.CloseEvent(this.DetailClose);
        this.m_HeroDetail.SetData(Hero);
        this.m_HeroDetail.StartTextRun();
    }
    
    /// <summary>
    /// Only restores the main camera and the scene; the message box was never hidden, so nothing
    /// else needs restoring.
    /// </summary>
    private void DetailClose()
    {
        this.m_NowScene = HeroCombineControl.Scene.MAINHERO_MSG;
        GData.m_CameraMain.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Return from a long press on a main-grid cell: clears that cell's detail flag, re-enables its
    /// event box when it has one, and shows the main camera again.
    /// </summary>
    private void PressDetailClose()
    {
        this.m_NowScene = HeroCombineControl.Scene.MAINHERO;
        this.m_NowHeroDetail.m_IsDetail = false;
        if (this.m_NowHeroDetail.m_EventBox != null)
        {
            this.m_NowHeroDetail.m_EventBox.enabled = true;
        }
        GData.m_CameraMain.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Closes the message box first so m_NowScene is MAINHERO; Leave would reject MAINHERO_MSG.
    /// LeaveEffect then opens the combine panel.
    /// </summary>
    private void IntoCombine(DB_HERO_DATA Hero)
    {
        this.m_NowSelectHero = Hero;
        this.HeroMsgClose();
        this.Leave("Combine");
    }
    
    /// <summary>
    /// Sort panel for the main grid; its update calls HeroUpdate and its close calls OrderClose.
    /// </summary>
    private void OrderOpen()
    {
        this.m_MainHeroOrder.m_UpdateFunc = new Order.Update(this.HeroUpdate);
        this.m_MainHeroOrder.m_CloseFunc = new Order.Close(this.OrderClose);
        this.m_MainHeroOrder.SetButtonSprite();
        this.m_MainHeroOrder.gameObject.SetActive(true);
        this.m_NowScene = HeroCombineControl.Scene.MAINHERO_ORDER;
    }
    
    private void OrderClose()
    {
        this.m_NowScene = HeroCombineControl.Scene.MAINHERO;
    }
    
    /// <summary>
    /// Writes the hero list into the existing cells in order, only when its length equals the
    /// tracked cell count; enabled cells get SetData and disabled ones SetHeroData. If the count
    /// differs, no cell changes.
    /// </summary>
    private void HeroUpdate()
    {
        List<DB_HERO_DATA> Heros = this.Filter(GData.PlayerParams.GetHeroList());
        if (Heros.Count == this.m_MainHeros.Count)
        {
            for (int i = 0; i < Heros.Count; i++)
            {
                if (this.m_MainHeros.Values[i].enabled)
                {
                    this.m_MainHeros.Values[i].SetData(Heros[i]);
                }
                else
                {
                    this.m_MainHeros.Values[i].SetHeroData(Heros[i]);
                }
            }
        }
    }
    
    /// <summary>
    /// Returns the list it receives unchanged; Load, HeroUpdate, FoodLoad and FoodHeroUpdate all
    /// pass through it.
    /// </summary>
    private List<DB_HERO_DATA> Filter(List<DB_HERO_DATA> Heros)
    {
        return Heros;
    }
    
    /// <summary>
    /// Slides the title and list from their off-screen offsets back to rest over m_MoveSpeed
    /// seconds. With 0.1 s, at 0.05 s factor is 0.5 and the title is 375 left of rest. The loop
    /// stops before factor reaches 1, so the last lines snap both widgets to rest.
    /// </summary>
    private IEnumerator OpenEffect()
    {
        Vector3 titleMove = new Vector3(-750f, 0f, 0f);
        Vector3 menuMove = new Vector3(750f, 0f, 0f);
        float startTime = Time.time;
        while ((Time.time - startTime) < this.m_MoveSpeed)
        {
            float factor = (Time.time - startTime) / this.m_MoveSpeed;
            this.m_MainHeroTitle.transform.position = this.m_MainHeroTitleStartPos + (titleMove * (1f - factor));
            this.m_MainHeroCommonList.gameObject.transform.position = this.m_MainHeroMenuStartPos + (menuMove * (1f - factor));
            yield return new WaitForEndOfFrame();
        }
        this.m_MainHeroTitle.transform.position = this.m_MainHeroTitleStartPos;
        this.m_MainHeroCommonList.gameObject.transform.position = this.m_MainHeroMenuStartPos;
    }
    
    /// <summary>
    /// Mirror of OpenEffect that moves out to the full offsets, then calls Resume, releases the
    /// lock and routes by pNextWnd.
    /// </summary>
    private IEnumerator LeaveEffect(string pNextWnd)
    {
        Vector3 titleMove = new Vector3(-750f, 0f, 0f);
        Vector3 menuMove = new Vector3(750f, 0f, 0f);
        float startTime = Time.time;
        while ((Time.time - startTime) < this.m_MoveSpeed)
        {
            float factor = (Time.time - startTime) / this.m_MoveSpeed;
            this.m_MainHeroTitle.transform.position = this.m_MainHeroTitleStartPos + (titleMove * factor);
            this.m_MainHeroCommonList.gameObject.transform.position = this.m_MainHeroMenuStartPos + (menuMove * factor);
            yield return new WaitForEndOfFrame();
        }
        this.m_MainHeroTitle.transform.position = this.m_MainHeroTitleStartPos + titleMove;
        this.m_MainHeroCommonList.gameObject.transform.position = this.m_MainHeroMenuStartPos + menuMove;
        this.Resume();
        this.m_MenuLock = false;
        // "Back" reopens the hero window and destroys this object; "Combine" clears m_IsUpdate and
        // opens the combine panel on this object; any other name goes to LoadNextWnd and the hero
        // window's object is destroyed.
        switch (pNextWnd)
        {
            case "Back":
                this.m_HeroWndControl.Open();
                UnityEngine.Object.Destroy(base.gameObject);
                break;
            case "Combine":
                this.m_IsUpdate = false;
                this.CombineOpen();
                break;
            default:
                this.m_HeroWndControl.m_MainScreenControll.LoadNextWnd(pNextWnd);
                UnityEngine.Object.Destroy(this.m_HeroWndControl.gameObject);
                break;
        }
    }
    
    /// <summary>
    /// Same off-screen offsets as Init for the combine widgets; also wires the ten slots so a click
    /// opens food selection and a long press opens the detail view.
    /// </summary>
    private void CombineInit()
    {
        this.m_CombineTitleStartPos = this.m_CombineTitle.transform.position;
        this.m_CombineMenuStartPos = this.m_CombineMenu.transform.position;
        this.m_CombineTitle.transform.position = this.m_CombineTitle.transform.position + new Vector3(-750f, 0f, 0f);
        this.m_CombineMenu.transform.position = this.m_CombineMenu.transform.position + new Vector3(750f, 0f, 0f);
        this.m_CombineTitle.SetActive(true);
        this.m_CombineMenu.SetActive(true);
        HeroSet[] sets = this.m_CombineHeroSets;
        for (int i = 0; i < sets.Length; i++)
        {
            HeroSet set = sets[i];
            set.m_ClickFunc = new HeroSet.Click(this.CombineHeroClick);
            set.m_PressFunc = new HeroSet.Press(this.PressDetail);
            set.m_PressWaitTime = this.m_PressWaitTime;
        }
    }
    
    /// <summary>
    /// Restores the combine widgets to rest and hides them, keeping the next CombineInit's saved
    /// positions correct.
    /// </summary>
    private void CombineResume()
    {
        this.m_CombineTitle.transform.position = this.m_CombineTitleStartPos;
        this.m_CombineMenu.transform.position = this.m_CombineMenuStartPos;
        this.m_CombineTitle.SetActive(false);
        this.m_CombineMenu.SetActive(false);
    }
    
    /// <summary>
    /// Entry that skips the main grid: Init then Resume record the main grid's resting positions
    /// but leave it hidden, so a later Open or OpenNoLoad slides it from the right place.
    /// </summary>
    public void OrganizeOpen(DB_HERO_DATA Hero)
    {
        this.Init();
        this.Resume();
        this.m_NowSelectHero = Hero;
        this.CombineOpen();
    }
    
    /// <summary>
    /// Sets the stage first, then wires slots, fills the panel from m_NowSelectHero and
    /// m_CombineHeros and slides in.
    /// </summary>
    public void CombineOpen()
    {
        this.m_NowScene = HeroCombineControl.Scene.COMBINE;
        this.CombineInit();
        this.SetData();
        base.StartCoroutine(this.CombineOpenEffect());
    }
    
    /// <summary>
    /// Blinks the stat labels while the preview reaches at least the next level, no count-up is
    /// running, and the hero is below the level cap.
    /// </summary>
    private void Update()
    {
        if (((this.m_GetExp > 0) && (this.m_GetExp >= this.m_NextExp)) && (this.m_ExpRunning == false) && (this.m_NextExp > 0))
        {
            // Phase is ((now - m_GlobalTime) mod 2) × π, so sine is positive for the first second
            // of each two-second cycle and negative for the second, and alpha follows its absolute
            // value. Example: at 0.5 s the labels show current stats in white at full alpha; at
            // 1.5 s they show previewed stats in green at full alpha.
            if (Mathf.Sin((((Time.realtimeSinceStartup - GData.PlayerParams.m_GlobalTime) % 2f) / 1f) * 3.1415927f) > 0f)
            {
                this.m_HP.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin((((Time.realtimeSinceStartup - GData.PlayerParams.m_GlobalTime) % 2f) / 1f) * 3.1415927f)));
                this.m_ATK.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin((((Time.realtimeSinceStartup - GData.PlayerParams.m_GlobalTime) % 2f) / 1f) * 3.1415927f)));
                this.m_WIS.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin((((Time.realtimeSinceStartup - GData.PlayerParams.m_GlobalTime) % 2f) / 1f) * 3.1415927f)));
                this.m_LV.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin((((Time.realtimeSinceStartup - GData.PlayerParams.m_GlobalTime) % 2f) / 1f) * 3.1415927f)));
                this.m_HP.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(440).pString, this.m_NowSelectHero.Attr.nMaxHP);
                this.m_ATK.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(441).pString, this.m_NowSelectHero.Attr.nATK);
                this.m_WIS.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(442).pString, this.m_NowSelectHero.Attr.nResume);
                this.m_LV.text = "LV." + this.m_NowSelectHero.level.ToString();
            }
            else
            {
                // Level reached by current plus preview experience. At or above the cap it shows
                // "LV MAX" and computes attributes at the cap; otherwise it uses the found level.
                byte NowLevel = _EXPDATA_.g_HeroExp.FindLevel(this.m_NowSelectHero.exp + this.m_GetExp);
                byte NextLevel = NowLevel;
                if (NowLevel >= this.m_NowSelectHero.GetLevelLimit())
                {
                    this.m_LV.text = "LV MAX";
                    NextLevel = this.m_NowSelectHero.GetLevelLimit();
                }
                else
                {
                    this.m_LV.text = "LV." + NowLevel.ToString();
                }
                this.m_HP.color = new Color(0f, 1f, 0f, Mathf.Abs(Mathf.Sin((((Time.realtimeSinceStartup - GData.PlayerParams.m_GlobalTime) % 2f) / 1f) * 3.1415927f)));
                this.m_ATK.color = new Color(0f, 1f, 0f, Mathf.Abs(Mathf.Sin((((Time.realtimeSinceStartup - GData.PlayerParams.m_GlobalTime) % 2f) / 1f) * 3.1415927f)));
                this.m_WIS.color = new Color(0f, 1f, 0f, Mathf.Abs(Mathf.Sin((((Time.realtimeSinceStartup - GData.PlayerParams.m_GlobalTime) % 2f) / 1f) * 3.1415927f)));
                this.m_LV.color = new Color(0f, 1f, 0f, Mathf.Abs(Mathf.Sin((((Time.realtimeSinceStartup - GData.PlayerParams.m_GlobalTime) % 2f) / 1f) * 3.1415927f)));
                this.m_HP.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(440).pString, DB_HERO_DATA.GetAttr(this.m_NowSelectHero.HeroData, NextLevel, this.m_NowSelectHero.rank, this.m_NowSelectHero.element).nMaxHP);
                this.m_ATK.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(441).pString, DB_HERO_DATA.GetAttr(this.m_NowSelectHero.HeroData, NextLevel, this.m_NowSelectHero.rank, this.m_NowSelectHero.element).nATK);
                this.m_WIS.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(442).pString, DB_HERO_DATA.GetAttr(this.m_NowSelectHero.HeroData, NextLevel, this.m_NowSelectHero.rank, this.m_NowSelectHero.element).nResume);
            }
        }
    }
    
    /// <summary>
    /// Everything that reads the target's data runs only when it and its HeroData exist; the slot
    /// loop and skill text below run either way.
    /// </summary>
    private void SetData()
    {
        if ((this.m_NowSelectHero != null) && (this.m_NowSelectHero.HeroData != null))
        {
            this.m_HP.color = new Color(1f, 1f, 1f, 1f);
            this.m_ATK.color = new Color(1f, 1f, 1f, 1f);
            this.m_WIS.color = new Color(1f, 1f, 1f, 1f);
            this.m_LV.color = new Color(1f, 1f, 1f, 1f);
            this.m_HP.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(440).pString, this.m_NowSelectHero.Attr.nMaxHP);
            this.m_ATK.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(441).pString, this.m_NowSelectHero.Attr.nATK);
            this.m_WIS.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(442).pString, this.m_NowSelectHero.Attr.nResume);
            this.m_SkillLV.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(487).pString + "LV." + this.m_NowSelectHero.MagicData.cLevel.ToString();
            this.m_Rank.text = this.m_NowSelectHero.rank.ToString();
            this.m_Type.atlas = GData.dataLoadManager.LoadObject("Atlas/atlas2").GetComponent<UIAtlas>();
            this.m_Type.spriteName = _HERODATA_.GetHeroType(this.m_NowSelectHero.type);
            this.m_Type.MakePixelPerfect();
            this.m_Element.atlas = GData.dataLoadManager.LoadObject("Atlas/atlas2").GetComponent<UIAtlas>();
            this.m_Element.spriteName = _HERODATA_.GetHeroElement(this.m_NowSelectHero.element);
            this.m_Element.MakePixelPerfect();
            string atlas = this.m_NowSelectHero.HeroData.pAtlas;
            string sprite = this.m_NowSelectHero.HeroData.pSprite;
            // A colour variant found for this hero, element and rank replaces the base atlas and
            // sprite name.
            _COLORDATA_ colorData = _COLORDATA_.Range(this.m_NowSelectHero.heroID, this.m_NowSelectHero.element, this.m_NowSelectHero.rank);
            if (colorData != null)
            {
                atlas = colorData.pAtlas;
                sprite = colorData.pSprite;
            }
            this.m_HeroSD.atlas = GData.dataLoadManager.LoadObject(atlas).GetComponent<UIAtlas>();
            this.m_HeroSDAnime.namePrefix = sprite + "fight";
            // A zero fScale leaves the portrait parent's scale as it was.
            if (this.m_NowSelectHero.HeroData.fScale != 0f)
            {
                this.m_HeroSD.gameObject.transform.parent.localScale = new Vector3(this.m_NowSelectHero.HeroData.fScale, this.m_NowSelectHero.HeroData.fScale, 1f);
            }
            if (this.m_Par != null)
            {
                UnityEngine.Object.Destroy(this.m_Par);
            }
            // Rank effect for rank 4 and up: id = 490 + (clamp(rank, 0, 6) - 3) + element × 10,
            // padded to four digits. Example: rank 5, element 2 gives 490 + 2 + 20 = 512 and loads
            // Data/par0512/par0512; ranks above 6 share rank 6's id.
            if (this.m_NowSelectHero.rank >= 4)
            {
                int singleParID = 490 + ((Mathf.Clamp(this.m_NowSelectHero.rank, 0, 6)) - 3) + (this.m_NowSelectHero.element * 10);
                this.m_Par = GData.dataLoadManager.LoadObject("Data/par" + singleParID.ToString("0000") + "/par" + singleParID.ToString("0000"));
                if (this.m_Par != null)
                {
                    this.m_Par = UnityEngine.Object.Instantiate(this.m_Par) as GameObject;
                    this.m_Par.transform.parent = this.m_HeroSD.transform.parent;
                    NGUITools.SetLayer(this.m_Par, this.m_HeroSD.transform.parent.gameObject.layer);
                    this.m_Par.transform.localPosition = Vector3.zero;
                    ParticleSystem[] syses = this.m_Par.GetComponentsInChildren<ParticleSystem>();
                    foreach (ParticleSystem sys in syses)
                    {
                        sys.gameObject.AddComponent<ParticleScaler>();
                    }
                }
            }
            // Below the cap m_NextExp is the next level's threshold minus current experience, and
            // the bar shows progress within the level. Example: thresholds 100 and 160 with 130
            // experience give m_NextExp 30 and a bar of 30/60 = 0.5.
            if (this.m_NowSelectHero.level < this.m_NowSelectHero.GetLevelLimit())
            {
                this.m_LV.text = "LV." + this.m_NowSelectHero.level.ToString();
                this.m_NowExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(443).pString, this.m_NowSelectHero.exp);
                this.m_NextExp = _EXPDATA_.g_HeroExp.GetExp((byte)(this.m_NowSelectHero.level + 1)) - this.m_NowSelectHero.exp;
                long singleNextExp = _EXPDATA_.g_HeroExp.GetExp((byte)(this.m_NowSelectHero.level + 1)) - _EXPDATA_.g_HeroExp.GetExp(this.m_NowSelectHero.level);
                long singleHasExp = this.m_NowSelectHero.exp - _EXPDATA_.g_HeroExp.GetExp(this.m_NowSelectHero.level);
                this.m_ExpBar.fillAmount = (float)singleHasExp / (float)singleNextExp;
            }
            else
            {
                // At the cap the bar empties and m_NextExp becomes 0, which also keeps Update from
                // blinking.
                this.m_LV.text = "LV MAX";
                this.m_NowExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(443).pString, _EXPDATA_.g_HeroExp.GetExp(this.m_NowSelectHero.GetLevelLimit()));
                this.m_NextExp = 0L;
                this.m_ExpBar.fillAmount = 0f;
            }
            this.m_NextExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(444).pString, this.m_NextExp);
            // Cost depends only on the number of confirmed food heroes.
            this.m_NeedMoney = this.m_NowSelectHero.GetNeedMoney(this.m_CombineHeros.Count);
            this.m_NeedMoneyLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(448).pString, this.m_NeedMoney);
        }
        // Preview: each shown slot adds its hero's combine experience for the target's element,
        // and each food hero in the target's skill group adds 10 to the skill ratio.
        this.m_GetExp = 0L;
        int SkillRatio = 0;
        for (int i = 0; i < this.m_CombineHeroSets.Length; i++)
        {
            if (i >= this.m_CombineHeros.Count)
            {
                this.m_CombineHeroSets[i].gameObject.SetActive(false);
            }
            else
            {
                this.m_CombineHeroSets[i].gameObject.SetActive(true);
                this.m_CombineHeroSets[i].SetData(this.m_CombineHeros[i]);
                this.m_GetExp += this.m_CombineHeros[i].GetCombineExp(this.m_NowSelectHero.element);
                if (((this.m_NowSelectHero != null) && (this.m_NowSelectHero.HeroData != null)) && (this.m_NowSelectHero.MagicData.uGroup == this.m_CombineHeros[i].MagicData.uGroup))
                {
                    SkillRatio += MAX_FOOD_LIMIT;
                }
            }
        }
        // Scaled by skill-up activity as a percentage with integer division. Example: 3 matching
        // heroes give 30, and an activity of 150 makes it 45.
        SkillRatio = ((SkillRatio * GData.PlayerParams.GetSkillUpActivity()) / 100);
        this.m_GetExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(445).pString, this.m_GetExp);
        if (SkillRatio > 0)
        {
            // NGUI colour tags tint a non-zero chance orange; zero is shown untinted.
            this.m_SkillUpProb.text = "[ff7d00]" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(278).pString, SkillRatio) + "[-]";
        }
        else
        {
            this.m_SkillUpProb.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(278).pString, SkillRatio);
        }
        this.SetEnterSprite();
    }
    
    /// <summary>
    /// With food heroes chosen the enter button uses its atlas material and takes input. With none
    /// it gets the gray-shader copy, made once and reused, and its collider is turned off.
    /// </summary>
    private void SetEnterSprite()
    {
        if (this.m_CombineHeros.Count > 0)
        {
            this.m_EnterBoxCollider.enabled = true;
            this.m_EnterSprite.material = this.m_EnterSprite.atlas.spriteMaterial;
        }
        else
        {
            if (this.m_GrayMat == null)
            {
                this.m_GrayMat = new Material(this.m_EnterSprite.material);
                this.m_GrayMat.shader = Shader.Find("TELRELIN/GuiGray");
            }
            this.m_EnterBoxCollider.enabled = false;
            this.m_EnterSprite.material = this.m_GrayMat;
        }
    }
    
    private void CombineHeroClick(DB_HERO_DATA Hero, HeroSet NowHero)
    {
        // Any slot click goes to food selection, whatever hero the slot shows.
        this.IntoFood();
    }
    
    private void IntoFood()
    {
        this.Leave("Food");
    }
    
    /// <summary>
    /// Return from a long press on a combine slot; restores COMBINE, the slot's event box and the
    /// main camera.
    /// </summary>
    private void CombineDetailClose()
    {
        this.m_NowScene = HeroCombineControl.Scene.COMBINE;
        this.m_NowHeroDetail.m_IsDetail = false;
        if (this.m_NowHeroDetail.m_EventBox != null)
        {
            this.m_NowHeroDetail.m_EventBox.enabled = true;
        }
        GData.m_CameraMain.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Used for both buttons of the not-enough-money window: releases the lock and returns to
    /// COMBINE. It always returns true.
    /// </summary>
    private bool IsCancel()
    {
        this.m_MenuLock = false;
        this.m_NowScene = HeroCombineControl.Scene.COMBINE;
        return true;
    }
    
    /// <summary>
    /// Does nothing without food heroes or while locked. The money check passes when money covers
    /// m_NeedMoney or when bit 0 of m_uFlag is clear. After posting, the lock stays set until
    /// ExpRunEffect finishes or OnTimeout runs.
    /// </summary>
    private void CombineHero()
    {
        if (this.m_CombineHeros.Count > 0)
        {
            if (this.m_MenuLock)
            {
                return;
            }
            this.m_MenuLock = true;
            if ((GData.PlayerParams.m_lMoney >= this.m_NeedMoney) || ((GData.PlayerParams.m_uFlag & 1) == 0))
            {
                // Eater is the target's uniqID and Foods the food uniqIDs in pick order.
                C2M_CombineHero netPacket = new C2M_CombineHero();
                netPacket.Eater = this.m_NowSelectHero.uniqID;
                netPacket.Foods = new long[this.m_CombineHeros.Count];
                for (int i = 0; i < this.m_CombineHeros.Count; i++)
                {
                    netPacket.Foods[i] = this.m_CombineHeros[i].uniqID;
                }
                NetworkTask.PostPacket(netPacket, this);
            }
            else
            {
                // TIP makes TouchBack ignore the back key while the ask window is up; IsCancel
                // later releases the lock.
                this.m_NowScene = HeroCombineControl.Scene.TIP;
                CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(451).pString,
                    new CommonAskWnd.Func(this.IsCancel), new CommonAskWnd.Func(this.IsCancel));
            }
        }
    }
    
    /// <summary>
    /// Receives the hero after combining. Award record 12 is counted up, or created with count 1,
    /// and the award icon refreshed on whichever parent is set. Labels are reset to the old values,
    /// and the real gain is the returned experience minus the old experience.
    /// </summary>
    public void CombineHeroResponse(DB_HERO_DATA Hero)
    {
        this.m_IsUpdate = true;
        DB_AWARD_RECORD record = new DB_AWARD_RECORD();
        // TryGetValue overwrites the record allocated just above, found or not.
        if (GData.PlayerParams.m_AwardRecords.TryGetValue(12, out record))
        {
            record.Count++;
            record.UpdateTime = GData.ServerTime.Ticks;
        }
        else
        {
            record = new DB_AWARD_RECORD();
            record.AwardType = 12;
            record.Count = 1;
            record.UpdateTime = GData.ServerTime.Ticks;
            GData.PlayerParams.m_AwardRecords[12] = record;
        }
        if (this.m_HeroWndControl != null)
        {
            this.m_HeroWndControl.m_MainScreenControll.SetNewAwardIcon();
        }
        if (this.m_HeroOrganizeControl != null)
        {
            this.m_HeroOrganizeControl.m_HeroWndControl.m_MainScreenControll.SetNewAwardIcon();
        }
        // Set before the labels are reset so Update stops blinking over them.
        this.m_ExpRunning = true;
        this.m_HP.color = new Color(1f, 1f, 1f, 1f);
        this.m_ATK.color = new Color(1f, 1f, 1f, 1f);
        this.m_WIS.color = new Color(1f, 1f, 1f, 1f);
        this.m_LV.color = new Color(1f, 1f, 1f, 1f);
        this.m_HP.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(440).pString, this.m_NowSelectHero.Attr.nMaxHP);
        this.m_ATK.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(441).pString, this.m_NowSelectHero.Attr.nATK);
        this.m_WIS.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(442).pString, this.m_NowSelectHero.Attr.nResume);
        this.m_LV.text = "LV." + this.m_NowSelectHero.level.ToString();
        long singleGetExp = Hero.exp - this.m_NowSelectHero.exp;
        
        // The portrait tween starts small; ClearPartical later resets its from and to values.
        this.m_SDScale.gameObject.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
        if (Hero.HeroData != null)
        {
            if (Hero.HeroData.fScale == 1f)
            {
                this.m_SD.gameObject.transform.parent.localScale = new Vector3(1.3f, 1.3f, 1f);
            }
            m_SD.atlas = GData.dataLoadManager.LoadObject(Hero.HeroData.pAtlas).GetComponent<UIAtlas>();
            this.m_SDAnime.namePrefix = Hero.HeroData.pSprite + "fight";
        }
        // Each effect is destroyed before it is made again, so repeated combines do not pile up
        // instances.
        if (this.m_Bulin != null)
        {
            UnityEngine.Object.Destroy(this.m_Bulin.gameObject);
            this.m_Bulin = null;
        }
        this.m_Bulin = ((GameObject)Instantiate(GData.dataLoadManager.LoadObject("Data/par0076/par0076"))).GetComponent<ParticleEmitter>();
        this.m_Bulin.gameObject.SetActive(true);
        this.m_Bulin.gameObject.AddComponent<ParticleScaler>();
        this.m_Bulin.transform.parent = this.m_Text.transform;
        this.m_Bulin.gameObject.layer = this.m_Text.layer;
        this.m_Bulin.transform.localPosition = new Vector3(0f, 140f, -20f);
        if (this.m_SkillUp != null)
        {
            UnityEngine.Object.Destroy(this.m_SkillUp.gameObject);
            this.m_SkillUp = null;
        }
        // Skill-up effect only when the returned skill value differs from the old one.
        if (Hero.skill != this.m_NowSelectHero.skill)
        {
            this.m_SkillUp = (GameObject)Instantiate(GData.dataLoadManager.LoadObject("Data/par0166/par0166"));
            this.m_SkillUp.SetActive(true);
            this.m_SkillUp.transform.parent = this.m_Text.transform;
            this.m_SkillUp.layer = this.m_Text.layer;
            this.m_SkillUp.transform.localPosition = new Vector3(0f, 0f, -15f);
        }
        if (this.m_MagicCircle != null)
        {
            UnityEngine.Object.Destroy(this.m_MagicCircle);
            this.m_MagicCircle = null;
        }
        this.m_MagicCircle = (GameObject)Instantiate(GData.dataLoadManager.LoadObject("Data/par0172/par0172"));
        this.m_MagicCircle.SetActive(true);
        this.m_MagicCircle.transform.parent = this.m_Background.transform;
        this.m_MagicCircle.gameObject.layer = this.m_Background.layer;
        this.m_MagicCircle.transform.localPosition = new Vector3(this.m_SDScale.gameObject.transform.localPosition.x, this.m_SDScale.gameObject.transform.localPosition.y - 200f, 200f);
        if (this.m_MagicLight != null)
        {
            UnityEngine.Object.Destroy(this.m_MagicLight.gameObject);
            this.m_MagicLight = null;
        }
        this.m_MagicLight = ((GameObject)Instantiate(GData.dataLoadManager.LoadObject("Data/par0173/par0173"))).GetComponent<ParticleSystem>();
        this.m_MagicLight.gameObject.SetActive(true);
        this.m_MagicLight.transform.parent = this.m_Background.transform;
        this.m_MagicLight.gameObject.layer = this.m_Background.layer;
        this.m_MagicLight.transform.localPosition = new Vector3(this.m_SDScale.gameObject.transform.localPosition.x, this.m_SDScale.gameObject.transform.localPosition.y + 100f, -100f);
        // Result tier from the real gain against the preview in m_GetExp: at least twice shows the
        // top success effect and both burst emitters, at least 1.5 times the middle one with one
        // emitter, otherwise the base effect. Example: a preview of 1000 gives the top tier at
        // 2000, the middle at 1500 to 1999 and base below. A preview of 0 puts any gain of 0 or
        // more in the top tier.
        if (singleGetExp >= (long)(this.m_GetExp * 2f))
        {
            if (this.m_Success != null)
            {
                UnityEngine.Object.Destroy(this.m_Success);
                this.m_Success = null;
            }
            this.m_Success = (GameObject)Instantiate(GData.dataLoadManager.LoadObject("Data/par0169/par0169"));
            this.m_Success.SetActive(true);
            this.m_Success.transform.parent = this.m_Text.transform;
            this.m_Success.layer = this.m_Text.layer;
            this.m_Success.transform.localPosition = new Vector3(0f, 150f, -15f);
            if (this.m_SuperSuccess != null)
            {
                UnityEngine.Object.Destroy(this.m_SuperSuccess.gameObject);
                this.m_SuperSuccess = null;
            }
            this.m_SuperSuccess = ((GameObject)Instantiate(GData.dataLoadManager.LoadObject("Data/par0170/par0170"))).GetComponent<ParticleEmitter>();
            this.m_SuperSuccess.gameObject.SetActive(true);
            this.m_SuperSuccess.gameObject.AddComponent<ParticleScaler>();
            this.m_SuperSuccess.transform.parent = this.m_Text.transform;
            this.m_SuperSuccess.gameObject.layer = this.m_Text.layer;
            this.m_SuperSuccess.transform.localPosition = new Vector3(0f, this.m_SDScale.gameObject.transform.localPosition.y, -80f);
            if (this.m_BigSuccess != null)
            {
                UnityEngine.Object.Destroy(this.m_BigSuccess.gameObject);
                this.m_BigSuccess = null;
            }
            this.m_BigSuccess = ((GameObject)Instantiate(GData.dataLoadManager.LoadObject("Data/par0171/par0171"))).GetComponent<ParticleEmitter>();
            this.m_BigSuccess.gameObject.SetActive(true);
            this.m_BigSuccess.gameObject.AddComponent<ParticleScaler>();
            this.m_BigSuccess.transform.parent = this.m_Text.transform;
            this.m_BigSuccess.gameObject.layer = this.m_Text.layer;
            this.m_BigSuccess.transform.localPosition = new Vector3(0f, this.m_SDScale.gameObject.transform.localPosition.y, -70f);
        }
        else if (singleGetExp >= (long)(this.m_GetExp * 1.5f))
        {
            if (this.m_Success != null)
            {
                UnityEngine.Object.Destroy(this.m_Success);
                this.m_Success = null;
            }
            this.m_Success = (GameObject)Instantiate(GData.dataLoadManager.LoadObject("Data/par0168/par0168"));
            this.m_Success.SetActive(true);
            this.m_Success.transform.parent = this.m_Text.transform;
            this.m_Success.layer = this.m_Text.layer;
            this.m_Success.transform.localPosition = new Vector3(20f, 150f, -15f);
            if (this.m_BigSuccess != null)
            {
                UnityEngine.Object.Destroy(this.m_BigSuccess.gameObject);
                this.m_BigSuccess = null;
            }
            this.m_BigSuccess = ((GameObject)Instantiate(GData.dataLoadManager.LoadObject("Data/par0171/par0171"))).GetComponent<ParticleEmitter>();
            this.m_BigSuccess.gameObject.SetActive(true);
            this.m_BigSuccess.gameObject.AddComponent<ParticleScaler>();
            this.m_BigSuccess.transform.parent = this.m_Text.transform;
            this.m_BigSuccess.gameObject.layer = this.m_Text.layer;
            this.m_BigSuccess.transform.localPosition = new Vector3(0f, this.m_SDScale.gameObject.transform.localPosition.y, -70f);
        }
        else
        {
            if (this.m_Success != null)
            {
                UnityEngine.Object.Destroy(this.m_Success);
                this.m_Success = null;
            }
            this.m_Success = (GameObject)Instantiate(GData.dataLoadManager.LoadObject("Data/par0167/par0167"));
            this.m_Success.SetActive(true);
            this.m_Success.transform.parent = this.m_Text.transform;
            this.m_Success.layer = this.m_Text.layer;
            this.m_Success.transform.localPosition = new Vector3(60f, 150f, -15f);
        }
        // From here m_GetExp holds the real gain that ExpRunEffect counts up to.
        this.m_GetExp = singleGetExp;
        this.m_GetExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(445).pString, this.m_GetExp);
        base.StartCoroutine(this.ExpRunEffect(Hero));
    }
    
    /// <summary>
    /// Hides the effect text and the portrait tween, resets the tween to grow from 0.1 to 1, and
    /// destroys every effect from CombineHeroResponse; m_Par is left alone.
    /// </summary>
    private void ClearPartical()
    {
        this.m_Text.SetActive(false);
        this.m_SDScale.enabled = false;
        this.m_SDScale.from = new Vector3(0.1f, 0.1f, 1f);
        this.m_SDScale.to = new Vector3(1f, 1f, 1f);
        this.m_SDScale.gameObject.SetActive(false);
        if (this.m_Bulin != null)
        {
            UnityEngine.Object.Destroy(this.m_Bulin.gameObject);
            this.m_Bulin = null;
        }
        if (this.m_SkillUp != null)
        {
            UnityEngine.Object.Destroy(this.m_SkillUp);
            this.m_SkillUp = null;
        }
        if (this.m_Success != null)
        {
            UnityEngine.Object.Destroy(this.m_Success);
            this.m_Success = null;
        }
        if (this.m_MagicCircle != null)
        {
            UnityEngine.Object.Destroy(this.m_MagicCircle);
            this.m_MagicCircle = null;
        }
        if (this.m_MagicLight != null)
        {
            UnityEngine.Object.Destroy(this.m_MagicLight.gameObject);
            this.m_MagicLight = null;
        }
        if (this.m_BigSuccess != null)
        {
            UnityEngine.Object.Destroy(this.m_BigSuccess.gameObject);
            this.m_BigSuccess = null;
        }
        if (this.m_SuperSuccess != null)
        {
            UnityEngine.Object.Destroy(this.m_SuperSuccess.gameObject);
            this.m_SuperSuccess = null;
        }
    }
    
    /// <summary>
    /// ExpRunEffect tests m_Step for 1 in every wait and in the count-up, so 2 ends them at once;
    /// the closing SetData then shows the final values.
    /// </summary>
    private void JumpExpRun()
    {
        this.m_Step = 2;
    }
    
    /// <summary>
    /// Same slide-in as OpenEffect for the combine title and menu.
    /// </summary>
    private IEnumerator CombineOpenEffect()
    {
        Vector3 titleMove = new Vector3(-750f, 0f, 0f);
        Vector3 menuMove = new Vector3(750f, 0f, 0f);
        float startTime = Time.time;
        while ((Time.time - startTime) < this.m_MoveSpeed)
        {
            float factor = (Time.time - startTime) / this.m_MoveSpeed;
            this.m_CombineTitle.transform.position = this.m_CombineTitleStartPos + (titleMove * (1f - factor));
            this.m_CombineMenu.transform.position = this.m_CombineMenuStartPos + (menuMove * (1f - factor));
            yield return new WaitForEndOfFrame();
        }
        this.m_CombineTitle.transform.position = this.m_CombineTitleStartPos;
        this.m_CombineMenu.transform.position = this.m_CombineMenuStartPos;
    }
    
    /// <summary>
    /// Same slide-out as LeaveEffect for the combine widgets, then CombineResume, unlock and
    /// routing.
    /// </summary>
    private IEnumerator CombineLeaveEffect(string pNextWnd)
    {
        Vector3 titleMove = new Vector3(-750f, 0f, 0f);
        Vector3 menuMove = new Vector3(750f, 0f, 0f);
        float startTime = Time.time;
        while ((Time.time - startTime) < this.m_MoveSpeed)
        {
            float factor = (Time.time - startTime) / this.m_MoveSpeed;
            this.m_CombineTitle.transform.position = this.m_CombineTitleStartPos + (titleMove * factor);
            this.m_CombineMenu.transform.position = this.m_CombineMenuStartPos + (menuMove * factor);
            yield return new WaitForEndOfFrame();
        }
        this.m_CombineTitle.transform.position = this.m_CombineTitleStartPos + titleMove;
        this.m_CombineMenu.transform.position = this.m_CombineMenuStartPos + menuMove;
        this.CombineResume();
        this.m_MenuLock = false;
        switch (pNextWnd)
        {
            // Back returns to the caller: the organize window when only it is set, the PVP defence
            // window when only it is set, otherwise the main grid, rebuilt when a combine happened
            // (m_IsUpdate) and reused otherwise.
            case "Back":
                if ((this.m_HeroOrganizeControl != null) && (this.m_HeroWndControl == null))
                {
                    this.m_HeroOrganizeControl.gameObject.SetActive(true);
                    this.m_HeroOrganizeControl.Open();
                    UnityEngine.Object.Destroy(base.gameObject);
                }
                else if ((this.m_PVPDefControl != null) && (this.m_HeroOrganizeControl == null) && (this.m_HeroWndControl == null))
                {
                    this.m_PVPDefControl.gameObject.SetActive(true);
                    this.m_PVPDefControl.Open();
                    UnityEngine.Object.Destroy(base.gameObject);
                }
                else if (this.m_IsUpdate)
                {
                    this.Open();
                }
                else
                {
                    this.OpenNoLoad();
                }
                break;
            // "Food" opens the food grid on this object.
            case "Food":
                this.FoodOpen();
                break;
            // Any other name is passed to LoadNextWnd through whichever parent window is set, and
            // that window is destroyed.
            default:
                if (this.m_HeroWndControl != null)
                {
                    this.m_HeroWndControl.m_MainScreenControll.LoadNextWnd(pNextWnd);
                    UnityEngine.Object.Destroy(this.m_HeroWndControl.gameObject);
                }
                if (this.m_HeroOrganizeControl != null)
                {
                    this.m_HeroOrganizeControl.m_HeroWndControl.m_MainScreenControll.LoadNextWnd(pNextWnd);
                    UnityEngine.Object.Destroy(this.m_HeroOrganizeControl.m_HeroWndControl.gameObject);
                }
                break;
        }
    }
    
    /// <summary>
    /// Result sequence: two-second intro, a burst and a squash-and-stretch of the portrait, a
    /// landing sound, a two-second hold, then counting experience up. Each wait checks m_Step, so
    /// JumpExpRun shortens every remaining stage.
    /// </summary>
    private IEnumerator ExpRunEffect(DB_HERO_DATA Hero)
    {
        this.m_Step = 1;
        this.m_CombineTip.SetActive(true);
        if (this.m_Step == 1)
        {
            AudioClip startClip = GData.dataLoadManager.LoadAsAudioClip("Data/snd927");
            if (startClip != null)
            {
                NGUITools.PlaySound(startClip);
            }
        }
        float startTime = Time.time;
        while (((Time.time - startTime) < 2f) && (this.m_Step == 1))
        {
            yield return null;
        }
        // The burst effect and its sound appear only when not skipped; autodestruct lets the burst
        // remove itself.
        if (this.m_Step == 1)
        {
            AudioClip burstClip = GData.dataLoadManager.LoadAsAudioClip("Data/snd004");
            if (burstClip != null)
            {
                NGUITools.PlaySound(burstClip);
            }
            ParticleEmitter burst = ((GameObject)Instantiate(GData.dataLoadManager.LoadObject("Data/par0174/par0174"))).GetComponent<ParticleEmitter>();
            ParticleAnimator burstAnimator = burst.gameObject.GetComponent<ParticleAnimator>();
            burstAnimator.autodestruct = true;
            burst.gameObject.AddComponent<ParticleScaler>();
            burst.transform.parent = this.m_Background.transform;
            burst.gameObject.layer = this.m_Background.layer;
            burst.transform.localPosition = new Vector3(this.m_SDScale.gameObject.transform.localPosition.x, this.m_SDScale.gameObject.transform.localPosition.y + 20f, -90f);
        }
        this.m_Text.SetActive(true);
        this.m_SDScale.gameObject.SetActive(true);
        this.m_SDScale.enabled = true;
        // Six 0.05 s lerps on the portrait scale: (1,1) to (0.85,1.25) to (1.4,0.85) to (1,1) to
        // (0.95,1.15) to (1.15,0.95) to (1,1). Each is snapped to its end value, so a skip still
        // leaves the portrait at scale 1.
        float stepTime = 0.05f;
        startTime = Time.time;
        while (((Time.time - startTime) < stepTime) && (this.m_Step == 1))
        {
            this.m_SDScale.gameObject.transform.localScale = Vector3.Lerp(new Vector3(1f, 1f, 1f), new Vector3(0.85f, 1.25f, 1f), (Time.time - startTime) / stepTime);
            yield return null;
        }
        this.m_SDScale.gameObject.transform.localScale = new Vector3(0.85f, 1.25f, 1f);
        startTime = Time.time;
        while (((Time.time - startTime) < stepTime) && (this.m_Step == 1))
        {
            this.m_SDScale.gameObject.transform.localScale = Vector3.Lerp(new Vector3(0.85f, 1.25f, 1f), new Vector3(1.4f, 0.85f, 1f), (Time.time - startTime) / stepTime);
            yield return null;
        }
        this.m_SDScale.gameObject.transform.localScale = new Vector3(1.4f, 0.85f, 1f);
        startTime = Time.time;
        while (((Time.time - startTime) < stepTime) && (this.m_Step == 1))
        {
            this.m_SDScale.gameObject.transform.localScale = Vector3.Lerp(new Vector3(1.4f, 0.85f, 1f), new Vector3(1f, 1f, 1f), (Time.time - startTime) / stepTime);
            yield return null;
        }
        this.m_SDScale.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        startTime = Time.time;
        while (((Time.time - startTime) < stepTime) && (this.m_Step == 1))
        {
            this.m_SDScale.gameObject.transform.localScale = Vector3.Lerp(new Vector3(1f, 1f, 1f), new Vector3(0.95f, 1.15f, 1f), (Time.time - startTime) / stepTime);
            yield return null;
        }
        this.m_SDScale.gameObject.transform.localScale = new Vector3(0.95f, 1.15f, 1f);
        startTime = Time.time;
        while (((Time.time - startTime) < stepTime) && (this.m_Step == 1))
        {
            this.m_SDScale.gameObject.transform.localScale = Vector3.Lerp(new Vector3(0.95f, 1.15f, 1f), new Vector3(1.15f, 0.95f, 1f), (Time.time - startTime) / stepTime);
            yield return null;
        }
        this.m_SDScale.gameObject.transform.localScale = new Vector3(1.15f, 0.95f, 1f);
        startTime = Time.time;
        while (((Time.time - startTime) < stepTime) && (this.m_Step == 1))
        {
            this.m_SDScale.gameObject.transform.localScale = Vector3.Lerp(new Vector3(1.15f, 0.95f, 1f), new Vector3(1f, 1f, 1f), (Time.time - startTime) / stepTime);
            yield return null;
        }
        this.m_SDScale.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        if (this.m_Step == 1)
        {
            AudioClip landClip = GData.dataLoadManager.LoadAsAudioClip("Data/snd028");
            if (landClip != null)
            {
                NGUITools.PlaySound(landClip);
            }
        }
        startTime = Time.time;
        while (((Time.time - startTime) < 2f) && (this.m_Step == 1))
        {
            yield return null;
        }
        // Effects are cleared before the count-up; from here the level and stat labels follow the
        // running total.
        this.ClearPartical();
        this.m_CombineTip.SetActive(false);
        long nextLevelExp = 0L;
        long nowLevelExp = 0L;
        long nowExp = 0L;
        long runExp = 0L;
        long baseExp = this.m_NowSelectHero.exp;
        byte nowLevel = this.m_NowSelectHero.level;
        _EXPDATA_ expData = _EXPDATA_.g_HeroExp;
        this.m_JumpExpRun.enabled = true;
        // Starting the clock 0.2 s back plays the tick sound on the first frame; later ticks are
        // at least 0.1 s apart.
        startTime = Time.time - 0.2f;
        bool voicePlayed = false;
        while ((runExp < this.m_GetExp) && (this.m_Step == 1))
        {
            AudioClip jumpClip = GData.dataLoadManager.LoadAsAudioClip("THSGUIEx/Sound/NumberJump");
            if (((Time.time - startTime) > 0.1f) && (jumpClip != null))
            {
                NGUITools.PlaySound(jumpClip);
                startTime = Time.time;
            }
            // Adds 20 experience per frame and clamps to the total. Example: a gain of 130 goes
            // 20, 40 … 120 and then 130, taking seven frames.
            if ((runExp + 20L) < this.m_GetExp)
            {
                runExp += 20L;
            }
            else
            {
                this.m_Step = 1;
                runExp = this.m_GetExp;
            }
            nowExp = baseExp + runExp;
            nowLevelExp = expData.GetExp(nowLevel);
            nextLevelExp = expData.GetExp((byte)(nowLevel + 1));
            // At most one level per frame. On crossing the threshold the level steps up, labels
            // and bar use the new thresholds, attributes are recalculated, and the hero voice
            // plays at the first level-up only.
            if (nowExp >= nextLevelExp)
            {
                nowLevel = (byte)(nowLevel + 1);
                nowLevelExp = expData.GetExp(nowLevel);
                nextLevelExp = expData.GetExp((byte)(nowLevel + 1));
                this.m_NowExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(443).pString, nowExp);
                this.m_NextExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(444).pString, nextLevelExp - nowExp);
                this.m_GetExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(445).pString, this.m_GetExp - runExp);
                this.m_ExpBar.fillAmount = (float)(nowExp - nowLevelExp) / (float)(nextLevelExp - nowLevelExp);
                _ATTRIBDATA_ attr = DB_HERO_DATA.GetAttr(this.m_NowSelectHero.HeroData, nowLevel, this.m_NowSelectHero.rank, this.m_NowSelectHero.element);
                if (nowLevel >= this.m_NowSelectHero.GetLevelLimit())
                {
                    this.m_LV.text = "LV MAX";
                }
                else
                {
                    this.m_LV.text = "LV." + nowLevel.ToString();
                }
                this.m_HP.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(440).pString, attr.nMaxHP);
                this.m_ATK.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(441).pString, attr.nATK);
                this.m_WIS.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(442).pString, attr.nResume);
                if (!voicePlayed)
                {
                    AudioClip voiceClip = GData.PlayerParams.GetHeroVoiceClip(((_GAMEDATA_<_HERODATA_>)this.m_NowSelectHero.HeroData).id, 1);
                    if (voiceClip != null)
                    {
                        NGUITools.PlaySound(voiceClip);
                    }
                    voicePlayed = true;
                }
            }
            else
            {
                // No level-up this frame: only the experience labels and the bar move.
                this.m_NowExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(443).pString, nowExp);
                this.m_NextExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(444).pString, nextLevelExp - nowExp);
                this.m_GetExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(445).pString, this.m_GetExp - runExp);
                this.m_ExpBar.fillAmount = (float)(nowExp - nowLevelExp) / (float)(nextLevelExp - nowLevelExp);
            }
            yield return new WaitForEndOfFrame();
        }
        // Clears the food list, takes the returned hero as target and refreshes its grid cell;
        // SetData then resets the preview to 0 and grays the enter button. The parents refresh the
        // player, and the flags and lock are released last.
        this.m_JumpExpRun.enabled = false;
        this.m_CombineHeros.Clear();
        this.m_NowSelectHero = Hero;
        if (this.m_NowHeroSet != null)
        {
            this.m_NowHeroSet.SetData(Hero);
        }
        this.SetData();
        if (this.m_HeroWndControl != null)
        {
            this.m_HeroWndControl.m_MainScreenControll.UpdatePlayer();
        }
        if (this.m_HeroOrganizeControl != null)
        {
            this.m_HeroOrganizeControl.m_HeroWndControl.m_MainScreenControll.UpdatePlayer();
        }
        this.m_ExpRunning = false;
        this.m_MenuLock = false;
    }
    
    /// <summary>
    /// Same off-screen offsets as Init for the food-grid widgets.
    /// </summary>
    private void FoodInit()
    {
        this.m_FoodHeroTitleStartPos = this.m_FoodHeroTitle.transform.position;
        this.m_FoodHeroMenuStartPos = this.m_FoodHeroCommonList.gameObject.transform.position;
        this.m_FoodHeroTitle.transform.position = this.m_FoodHeroTitle.transform.position + new Vector3(-750f, 0f, 0f);
        this.m_FoodHeroCommonList.gameObject.transform.position = this.m_FoodHeroCommonList.gameObject.transform.position + new Vector3(750f, 0f, 0f);
        this.m_FoodHeroTitle.SetActive(true);
        this.m_FoodHeroCommonList.gameObject.SetActive(true);
        this.m_FoodHeroMsg.SetActive(true);
    }
    
    /// <summary>
    /// Restores the food-grid widgets to rest and hides them.
    /// </summary>
    private void FoodResume()
    {
        this.m_FoodHeroTitle.transform.position = this.m_FoodHeroTitleStartPos;
        this.m_FoodHeroCommonList.gameObject.transform.position = this.m_FoodHeroMenuStartPos;
        this.m_FoodHeroTitle.SetActive(false);
        this.m_FoodHeroCommonList.gameObject.SetActive(false);
        this.m_FoodHeroMsg.SetActive(false);
    }
    
    /// <summary>
    /// CalData runs after FoodLoad because FoodLoad rebuilds m_SelectFoodHeros from m_CombineHeros.
    /// </summary>
    public void FoodOpen()
    {
        this.m_NowScene = HeroCombineControl.Scene.FOODHERO;
        this.FoodInit();
        this.FoodLoad();
        this.m_FoodHeroCommonList.DragPanelRecordPos = this.m_FoodHeroCommonList.PanelStartPosition;
        this.m_FoodHeroCommonList.checkPageBtn();
        this.CalData();
        base.StartCoroutine(this.FoodOpenEffect());
    }
    
    /// <summary>
    /// Heroes for which IsOrganize, IsExplore or IsLock is true, and the target itself, come first;
    /// the rest follow, each group in list order. Paging and cell layout then match Load.
    /// </summary>
    public void FoodLoad()
    {
        this.m_FoodHeros.Clear();
        this.m_SelectFoodHeros.Clear();
        List<DB_HERO_DATA> Heros = new List<DB_HERO_DATA>();
        List<DB_HERO_DATA> singleFilterLockHero = Filter(GData.PlayerParams.GetHeroList());
        List<DB_HERO_DATA> singleFilterUnLockHero = new List<DB_HERO_DATA>();
        foreach (DB_HERO_DATA data in singleFilterLockHero)
        {
            if ((((data.IsOrganize() || data.IsExplore()) || (data.uniqID == this.m_NowSelectHero.uniqID)) || data.IsLock()))
            {
                Heros.Add(data);
            }
            else
            {
                singleFilterUnLockHero.Add(data);
            }
        }
        Heros.AddRange(singleFilterUnLockHero);
        int singleTotalPages = (Heros.Count > GData.PlayerParams.GetALLHeroLimit()) ? Heros.Count : GData.PlayerParams.GetALLHeroLimit();
        if (((singleTotalPages % 20) == 0) && (singleTotalPages != 0))
        {
            singleTotalPages /= 20;
        }
        else
        {
            singleTotalPages = (singleTotalPages / 20) + 1;
        }
        this.m_FoodHeroCommonList.LoadData(singleTotalPages);
        UnityEngine.Object heroPrefab = Resources.Load("THSGUIEx/HeroWnd/Hero");
        UnityEngine.Object nullPrefab = Resources.Load("THSGUIEx/HeroWnd/NullHero");
        UnityEngine.Object notExpandPrefab = Resources.Load("THSGUIEx/HeroWnd/NotExpand");
        SortedList<int, DB_HERO_DATA> selectHeros = new SortedList<int, DB_HERO_DATA>();
        for (int i = 0; i < 24; i++)
        {
            HeroSet hero = null;
            HeroSet nullHero = null;
            HeroSet notExpandHero = null;
            int j = 0;
            while (true)
            {
                int nowHeroCount = ((j * 6) + (i % 6)) / 5 * 20 + i / 6 * 5 + ((j * 6) + (i % 6)) % 5;
                if (nowHeroCount >= (singleTotalPages * 20))
                {
                    break;
                }
                Vector3 pos = new Vector3(j * 840f + i % 6 * 140f, i / 6 * -137f, 0f);
                if (nowHeroCount < Heros.Count)
                {
                    if (hero == null)
                    {
                        hero = (Instantiate(heroPrefab) as GameObject).GetComponent<HeroSet>();
                        hero.transform.parent = this.m_FoodHeroCommonList.m_Grid;
                        hero.transform.localPosition = pos;
                        hero.m_FilterFunc = new HeroSet.Filter(this.FoodHeroSetFilter);
                        hero.SetData(Heros[nowHeroCount]);
                    }
                    else
                    {
                        hero = hero.Clone();
                        hero.m_FilterFunc = new HeroSet.Filter(this.FoodHeroSetFilter);
                        hero.SetHeroData(Heros[nowHeroCount]);
                    }
                    hero.Center = pos;
                    hero.m_ClickFunc = new HeroSet.Click(this.FoodHeroClick);
                    hero.m_PressFunc = new HeroSet.Press(this.PressDetail);
                    hero.m_DragFunc = new HeroSet.Drag(this.m_FoodHeroCommonList.Drag);
                    hero.m_ReleaseFunc = new HeroSet.Release(this.m_FoodHeroCommonList.Release);
                    hero.m_PressWaitTime = this.m_PressWaitTime;
                    // Cells for heroes already in m_CombineHeros show selection number index + 1
                    // and are collected by that index, so m_SelectFoodHeros is rebuilt in the
                    // confirmed order.
                    int singleIndex = this.m_CombineHeros.FindIndex(delegate(DB_HERO_DATA x)
                        {
                            return (x.uniqID == Heros[nowHeroCount].uniqID);
                        });
                    if (singleIndex >= 0)
                    {
                        hero.SetSelect(true, singleIndex + 1);
                        selectHeros.Add(singleIndex, Heros[nowHeroCount]);
                    }
                    // When the confirmed list is already full, every hero cell gets the full mark.
                    if (this.m_CombineHeros.Count >= MAX_FOOD_LIMIT)
                    {
                        hero.SetMark(this.m_CombineHeros.Count, MAX_FOOD_LIMIT);
                    }
                    this.m_FoodHeros.Add(nowHeroCount, hero);
                }
                else if (nowHeroCount < GData.PlayerParams.GetALLHeroLimit())
                {
                    if (nullHero == null)
                    {
                        nullHero = (Instantiate(nullPrefab) as GameObject).GetComponent<HeroSet>();
                        nullHero.transform.parent = this.m_FoodHeroCommonList.m_Grid;
                        nullHero.transform.localPosition = pos;
                    }
                    else
                    {
                        nullHero = nullHero.Clone();
                    }
                    nullHero.Center = pos;
                    nullHero.m_DragFunc = new HeroSet.Drag(this.m_FoodHeroCommonList.Drag);
                    nullHero.m_ReleaseFunc = new HeroSet.Release(this.m_FoodHeroCommonList.Release);
                }
                else
                {
                    if (notExpandHero == null)
                    {
                        notExpandHero = (Instantiate(notExpandPrefab) as GameObject).GetComponent<HeroSet>();
                        notExpandHero.transform.parent = this.m_FoodHeroCommonList.m_Grid;
                        notExpandHero.transform.localPosition = pos;
                    }
                    else
                    {
                        notExpandHero = notExpandHero.Clone();
                    }
                    notExpandHero.Center = pos;
                    notExpandHero.m_DragFunc = new HeroSet.Drag(this.m_FoodHeroCommonList.Drag);
                    notExpandHero.m_ReleaseFunc = new HeroSet.Release(this.m_FoodHeroCommonList.Release);
                }
                j++;
            }
        }
        UIButtonOffset[] btns = this.m_FoodHeroCommonList.m_Grid.GetComponentsInChildren<UIButtonOffset>(true);
        foreach (UIButtonOffset btn in btns)
        {
            UnityEngine.Object.Destroy(btn);
        }
        // SortedList keys are the confirmed indexes, so Values come back in pick order.
        foreach (DB_HERO_DATA data3 in selectHeros.Values)
        {
            this.m_SelectFoodHeros.Add(data3);
        }
        this.DragFoodHero();
    }
    
    /// <summary>
    /// Checks in order: IsOrganize (498), IsLock (449), IsExplore (479), then the target itself
    /// (467), each returning true with that mark. A selected cell returns false and keeps its mark;
    /// an unselected one gets an empty mark and returns true only when ten are already picked.
    /// </summary>
    private bool FoodHeroSetFilter(DB_HERO_DATA HeroData, HeroSet Hero)
    {
        if (HeroData.IsOrganize())
        {
            Hero.m_MarkMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(498).pString;
            return true;
        }
        if (HeroData.IsLock())
        {
            Hero.m_MarkMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(449).pString;
            return true;
        }
        if (HeroData.IsExplore())
        {
            Hero.m_MarkMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(479).pString;
            return true;
        }
        if (HeroData.uniqID == this.m_NowSelectHero.uniqID)
        {
            Hero.m_MarkMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(467).pString;
            return true;
        }
        else
        {
            if (Hero.m_SelectNumber > 0)
            {
                return false;
            }
            Hero.m_MarkMsg.text = string.Empty;
            return this.m_SelectFoodHeros.Count >= MAX_FOOD_LIMIT;
        }
    }
    
    /// <summary>
    /// Clicking a selected cell removes it at its number minus one and shifts higher numbers down;
    /// with picks 1 to 4, removing 2 turns 3 and 4 into 2 and 3. An unselected cell is appended
    /// with the next number while fewer than ten are picked; at ten the click only refreshes. Every
    /// cell's mark and the totals then refresh.
    /// </summary>
    private void FoodHeroClick(DB_HERO_DATA Hero, HeroSet NowHero)
    {
        if (NowHero.m_SelectNumber > 0)
        {
            int singleSelectNumber = NowHero.m_SelectNumber;
            this.m_SelectFoodHeros.RemoveAt(NowHero.m_SelectNumber - 1);
            NowHero.SetSelect(false, 0);
            foreach (HeroSet set2 in this.m_FoodHeros.Values)
            {
                if (set2.m_SelectNumber > singleSelectNumber)
                {
                    set2.SetSelect(true, set2.m_SelectNumber - 1);
                }
            }
        }
        else if (this.m_SelectFoodHeros.Count < MAX_FOOD_LIMIT)
        {
            int count = this.m_SelectFoodHeros.Count + 1;
            this.m_SelectFoodHeros.Add(Hero);
            NowHero.SetSelect(true, count);
        }
        foreach (HeroSet set in this.m_FoodHeros.Values)
        {
            set.SetMark(this.m_SelectFoodHeros.Count, MAX_FOOD_LIMIT);
        }
        this.CalData();
    }
    
    /// <summary>
    /// Totals for the in-progress pick, using the same cost, experience and skill formulas as
    /// SetData; the hero count shown is owned heroes over the hero limit.
    /// </summary>
    private void CalData()
    {
        this.m_TotalHeroNumbers.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(437).pString, string.Format("{0}/{1}", GData.PlayerParams.m_Heros.Count, GData.PlayerParams.GetALLHeroLimit()));
        long singleNeedMoney = this.m_NowSelectHero.GetNeedMoney(this.m_SelectFoodHeros.Count);
        long singleGetExp = 0;
        int SkillRatio = 0;
        foreach (DB_HERO_DATA data in this.m_SelectFoodHeros)
        {
            singleGetExp += data.GetCombineExp(this.m_NowSelectHero.element);
            if (((this.m_NowSelectHero != null) && (this.m_NowSelectHero.HeroData != null)) && (this.m_NowSelectHero.MagicData.uGroup == data.MagicData.uGroup))
            {
                SkillRatio += MAX_FOOD_LIMIT;
            }
        }
        SkillRatio = ((SkillRatio * GData.PlayerParams.GetSkillUpActivity()) / 100);
        this.m_FoodNeedMoney.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(435).pString, singleNeedMoney);
        this.m_FoodGetExp.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(436).pString, singleGetExp);
        this.m_FoodSkillProb.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(278).pString, SkillRatio);
    }
    
    /// <summary>
    /// Copies the pick into m_CombineHeros, replacing the previous list, and leaves to the combine
    /// panel, whose CombineOpen recomputes the preview.
    /// </summary>
    private void FoodEnter()
    {
        this.m_CombineHeros.Clear();
        foreach (DB_HERO_DATA data in this.m_SelectFoodHeros)
        {
            this.m_CombineHeros.Add(data);
        }
        this.Leave("Combine");
    }
    
    /// <summary>
    /// Drops every pick, clears each cell's number and mark, and recomputes totals to zero foods.
    /// </summary>
    private void Clear()
    {
        this.m_SelectFoodHeros.Clear();
        foreach (HeroSet set in this.m_FoodHeros.Values)
        {
            set.SetSelect(false, 0);
            set.SetMark(this.m_SelectFoodHeros.Count, MAX_FOOD_LIMIT);
        }
        this.CalData();
    }
    
    /// <summary>
    /// Sort panel for the food grid; its update calls FoodHeroUpdate and its close returns to
    /// FOODHERO.
    /// </summary>
    private void FoodOrderOpen()
    {
        this.m_FoodHeroOrder.m_UpdateFunc = new Order.Update(this.FoodHeroUpdate);
        this.m_FoodHeroOrder.m_CloseFunc = new Order.Close(this.FoodOrderClose);
        this.m_FoodHeroOrder.SetButtonSprite();
        this.m_FoodHeroOrder.gameObject.SetActive(true);
        this.m_NowScene = HeroCombineControl.Scene.FOODHERO_ORDER;
    }
    
    private void FoodOrderClose()
    {
        this.m_NowScene = HeroCombineControl.Scene.FOODHERO;
    }
    
    /// <summary>
    /// Rebuilds FoodLoad's ordering and, when the count matches, reapplies data and pick numbers.
    /// m_FoodHeros[i] looks up key i; hero slots are 0 to Count-1, so it is the same cell as
    /// Values[i].
    /// </summary>
    private void FoodHeroUpdate()
    {
        List<DB_HERO_DATA> Heros = new List<DB_HERO_DATA>();
        List<DB_HERO_DATA> singleFilterLockHero = Filter(GData.PlayerParams.GetHeroList());
        List<DB_HERO_DATA> singleFilterUnLockHero = new List<DB_HERO_DATA>();
        foreach (DB_HERO_DATA data in singleFilterLockHero)
        {
            if ((((data.IsOrganize() || data.IsExplore()) || (data.uniqID == this.m_NowSelectHero.uniqID)) || data.IsLock()))
            {
                Heros.Add(data);
            }
            else
            {
                singleFilterUnLockHero.Add(data);
            }
        }
        Heros.AddRange(singleFilterUnLockHero);
        if (Heros.Count == this.m_FoodHeros.Count)
        {
            for (int i = 0; i < Heros.Count; i++)
            {
                if (this.m_FoodHeros.Values[i].enabled)
                {
                    this.m_FoodHeros.Values[i].SetData(Heros[i]);
                }
                else
                {
                    this.m_FoodHeros.Values[i].SetHeroData(Heros[i]);
                }
                int singleIndex = this.m_SelectFoodHeros.FindIndex(delegate(DB_HERO_DATA x)
                    {
                        return (x.uniqID == Heros[i].uniqID);
                    });
                if (singleIndex >= 0)
                {
                    this.m_FoodHeros[i].SetSelect(true, singleIndex + 1);
                    this.m_FoodHeros[i].SetMark(this.m_SelectFoodHeros.Count, MAX_FOOD_LIMIT);
                }
                else
                {
                    this.m_FoodHeros[i].SetSelect(false, 0);
                    this.m_FoodHeros[i].SetMark(this.m_SelectFoodHeros.Count, MAX_FOOD_LIMIT);
                }
            }
        }
    }
    
    /// <summary>
    /// Builds a new list without the target, matched by uniqID; the input list is not changed.
    /// </summary>
    private List<DB_HERO_DATA> FoodFilter(List<DB_HERO_DATA> Heros)
    {
        List<DB_HERO_DATA> singleHeros = new List<DB_HERO_DATA>();
        foreach (DB_HERO_DATA data in Heros)
        {
            if (data.uniqID != this.m_NowSelectHero.uniqID)
            {
                singleHeros.Add(data);
            }
        }
        return singleHeros;
    }
    
    /// <summary>
    /// Return from a long press on a food-grid cell; restores FOODHERO, the cell's event box and
    /// the main camera.
    /// </summary>
    private void FoodDetailClose()
    {
        this.m_NowScene = HeroCombineControl.Scene.FOODHERO;
        this.m_NowHeroDetail.m_IsDetail = false;
        if (this.m_NowHeroDetail.m_EventBox != null)
        {
            this.m_NowHeroDetail.m_EventBox.enabled = true;
        }
        GData.m_CameraMain.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Same slide-in as OpenEffect for the food-grid widgets.
    /// </summary>
    private IEnumerator FoodOpenEffect()
    {
        Vector3 titleMove = new Vector3(-750f, 0f, 0f);
        Vector3 menuMove = new Vector3(750f, 0f, 0f);
        float startTime = Time.time;
        while ((Time.time - startTime) < this.m_MoveSpeed)
        {
            float factor = (Time.time - startTime) / this.m_MoveSpeed;
            this.m_FoodHeroTitle.transform.position = this.m_FoodHeroTitleStartPos + (titleMove * (1f - factor));
            this.m_FoodHeroCommonList.gameObject.transform.position = this.m_FoodHeroMenuStartPos + (menuMove * (1f - factor));
            yield return new WaitForEndOfFrame();
        }
        this.m_FoodHeroTitle.transform.position = this.m_FoodHeroTitleStartPos;
        this.m_FoodHeroCommonList.gameObject.transform.position = this.m_FoodHeroMenuStartPos;
    }
    
    /// <summary>
    /// Same slide-out for the food grid. Back and Combine both reopen the combine panel; only
    /// FoodEnter copies the pick, so Back keeps the previous m_CombineHeros.
    /// </summary>
    private IEnumerator FoodLeaveEffect(string pNextWnd)
    {
        Vector3 titleMove = new Vector3(-750f, 0f, 0f);
        Vector3 menuMove = new Vector3(750f, 0f, 0f);
        float startTime = Time.time;
        while ((Time.time - startTime) < this.m_MoveSpeed)
        {
            float factor = (Time.time - startTime) / this.m_MoveSpeed;
            this.m_FoodHeroTitle.transform.position = this.m_FoodHeroTitleStartPos + (titleMove * factor);
            this.m_FoodHeroCommonList.gameObject.transform.position = this.m_FoodHeroMenuStartPos + (menuMove * factor);
            yield return new WaitForEndOfFrame();
        }
        this.m_FoodHeroTitle.transform.position = this.m_FoodHeroTitleStartPos + titleMove;
        this.m_FoodHeroCommonList.gameObject.transform.position = this.m_FoodHeroMenuStartPos + menuMove;
        this.FoodResume();
        this.m_MenuLock = false;
        switch (pNextWnd)
        {
            case "Back":
                this.CombineOpen();
                break;
            case "Combine":
                this.CombineOpen();
                break;
            default:
                if (this.m_HeroWndControl != null)
                {
                    this.m_HeroWndControl.m_MainScreenControll.LoadNextWnd(pNextWnd);
                    UnityEngine.Object.Destroy(this.m_HeroWndControl.gameObject);
                }
                if (this.m_HeroOrganizeControl != null)
                {
                    this.m_HeroOrganizeControl.m_HeroWndControl.m_MainScreenControll.LoadNextWnd(pNextWnd);
                    UnityEngine.Object.Destroy(this.m_HeroOrganizeControl.m_HeroWndControl.gameObject);
                }
                break;
        }
    }
    
    /// <summary>
    /// Stages and overlays tracked in m_NowScene; TIP covers the not-enough-money window opened by
    /// CombineHero.
    /// </summary>
    public enum Scene
    {
        MAINHERO = 0,
        MAINHERO_MSG = 1,
        MAINHERO_ORDER = 2,
        COMBINE = 3,
        FOODHERO = 4,
        FOODHERO_ORDER = 5,
        DETAIL = 6,
        TIP = 7,
    }
}
