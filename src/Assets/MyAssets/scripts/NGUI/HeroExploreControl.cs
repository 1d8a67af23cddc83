/*
 * Runs the exploration window for one map group. It has four parts: a list of explore maps that
 * slides in, a hero picker whose choice is posted to the server, the award-chest playback when
 * results come back, and a countdown screen while an exploration runs. The active screen is kept
 * in m_NowScene, and m_MenuLock guards it. A user action sets the lock before it starts an
 * animation, dialog or network post, and a coroutine end, dialog callback or server-response
 * handler clears it. Open builds and animates the list in. Leave animates the current screen out,
 * and its coroutines choose the next screen from the pNextWnd string. For the running exploration,
 * only the first entry of the player's explore-map list is ever read.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TELRELIN.GameData;
using Oblefen.Tasks;
using TELRELIN.Tasks;
using TELRELIN.Tasks.Base;
using TELRELIN.Network;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// Both controller references are hidden from the Inspector, so they must be assigned from code
/// before Leave or any leave coroutine reaches them.
/// </summary>
public class HeroExploreControl  : MonoBehaviour {
	
	/// <summary>
	/// ChangeScene, TouchBack, Leave and PressDetail read this state to decide what an input does.
	/// TIP and ORDER mark an open dialog or sort panel, and TouchBack ignores both.
	/// </summary>
	public enum Scene
	{
		MAIN, //主選單
		HERO, //武將
		HERO_MSG, //武將訊息
		ORDER, //排序
		DETAIL, //武將詳細資料
		TIP, //飄出tip訊息
	}
	[HideInInspector]
	public VestigesWndControll m_VestigesWndControll;
	[HideInInspector]
	public VestigesMapControll m_VestigesMapControll;
	/// <summary>
	/// Stagger step, in seconds, between list rows sliding in or out. Open and Leave multiply it by
	/// a row's distance from the edge of the visible range.
	/// </summary>
	public float m_MoveTimeDelta = 0.05f;
	/// <summary>
	/// Every slide coroutine uses this as its duration in seconds: progress is elapsed time divided
	/// by this value, so it must be above zero.
	/// </summary>
	public float m_MoveSpeed = 0.1f;
    /// <summary>
    /// LoadHero copies this into the m_PressWaitTime of every hero cell.
    /// </summary>
    public float m_PressWaitTime = 1.5f;

    /// <summary>
    /// The counter text and SetMark use this cap. HeroClick's own check also stops at one selected
    /// hero, and m_ExploreHeros has one slot, so all three must change together.
    /// </summary>
    public const int MAX_EXPLORE_NUMBER = 1; ///< 最多探險角色數量 

    /// <summary>
    /// Set before an animation, dialog or network post starts and cleared when it ends. Every
    /// action that checks it returns early while it is set, so a second tap cannot start a second
    /// transition.
    /// </summary>
    private bool m_MenuLock = false;///< 操作鎖定

    public HeroDetail m_HeroDetail;///< 武將詳細資料(NGUI)
    public HeroSet m_NowHeroDetail;///< 目前武將按鈕

    public OpenPointControl m_OpenPointControl;///< 開啟探險點選單

    public GameObject m_CachedSD;///< 腳色SD快取
    public GameObject m_MainTitle;///< 主選項選單標題
    public GameObject m_MainMenu;///< 主選項選單
    public GameObject m_AwardShow;///< 抽獎撥放
    public Transform m_MainGrid;///< 可探險清單
    public UIPanel m_MenuPanel;///< 可探險清單區域
    /// <summary>
    /// GetExploreResult parents the i-th award chest to m_Awards[i], so a result can hold at most
    /// as many awards as this array has slots.
    /// </summary>
    public Transform[] m_Awards = new Transform[16];///< 獎勵出現位置
    /// <summary>
    /// Enabled while chests are opening. It is switched off when the last chest has opened, when
    /// Jump runs or when AwardShowEnd clears the playback.
    /// </summary>
    public BoxCollider m_JumpCollider;///< 碰到後獎勵會彈跳
    
    private Vector3 m_MainTitleStartPos;///< 主選項選單標題起始位置
    private ExploreSet m_NowExplore;///< 目前探險地圖
    private uint m_ExploreID = 0;///< 目前探險地圖編號
    /// <summary>
    /// Index of the next chest in m_Treasures to open. Each finished chest advances it by one
    /// through TreasureEndEvent.
    /// </summary>
    private int m_TreasureCount = 0;///< 目前獎勵項數
    private List<GameObject> m_MenuList = new List<GameObject>();///< 可探險列表
    private List<TreasureControl> m_Treasures = new List<TreasureControl>();///< 獎勵清單
    /// <summary>
    /// Vestige group ids to show after the award playback. They are gathered when an awarded hero
    /// is new to the hero book, and each id is added only once.
    /// </summary>
    private List<uint> m_ShowNewBooks = new List<uint>();///< 要顯示的新書(以捕獲新武將)
    /// <summary>
    /// The map group given to Open. Load keeps only maps whose uGroup equals it, and
    /// HeroLeaveEffect reopens the same group.
    /// </summary>
    private uint m_NowGroup;///< 目前顯示地圖群組
    
    public GameObject m_HeroTitle;///< 武角選單標題
    public GameObject m_HeroMsg;///< 武角訊息選單

    public UILabel m_SelectNumber;///< 武角已選數量
    /// <summary>
    /// Has one slot, which matches the single hero HeroClick allows. ExploreTipShow fills slots
    /// from m_SelectHeros and hides the rest.
    /// </summary>
    public HeroSet[] m_ExploreHeros = new HeroSet[1];///< 要探險的武將
    public CommonList m_HeroCommonList;///< 武角(NGUI)清單
    /// <summary>
    /// Hero cells keyed by their grid index from LoadHero. That index is also the position in the
    /// ordered hero list, so HeroUpdate can look a cell up by list position.
    /// </summary>
    private SortedList<int, HeroSet> m_Heros = new SortedList<int, HeroSet>();///< 武角清單
    /// <summary>
    /// Selected heroes in pick order. A selected cell's m_SelectNumber is its position here plus
    /// one.
    /// </summary>
    private List<DB_HERO_DATA> m_SelectHeros = new List<DB_HERO_DATA>();///< 已選武角
    private UnityEngine.Vector3 m_HeroTitleStartPos;///< 武角選單標題起始位置
    private UnityEngine.Vector3 m_HeroMenuStartPos;///< 武角選單起始位置

    public GameObject m_ExploreMsg;///< 探險訊息
    public UILabel m_ExploreLabel;///< 探險所需時間
    public UILabel m_ExploreMapName;///< 探險地圖名稱
    public Order m_HeroOrder;///< 排序(NGUI)

    public GameObject m_AwardDetail;///< 獎勵細節(NGUI)
    public UILabel m_AWardDetailCommont;///< 獎勵名稱(NGUI)
    public AwardSet m_AwardDetailSet;///< 獎勵圖示(NGUI)

    public UISprite m_EnterSprite;///< 確認鈕
    public BoxCollider m_EnterBoxCollider;///< 確認鈕碰撞箱
    /// <summary>
    /// A gray copy of the enter button's material. SetEnterSprite builds it the first time it is
    /// needed and reuses it afterwards.
    /// </summary>
    private Material m_GrayMat;///< Gray Material

    public Scene m_NowScene = Scene.MAIN;///< 目前場景之狀態

    public GameObject m_ExploreGoing;///< 探險OG畫面
    public UILabel m_TimeText;///< 時間文字
    public UILabel m_AcceText;///< 立即完成文字	
    public UISprite m_BackgroundMap;///< 背景地圖
    private SDWalk m_SDs;///< 腳色角色
    public Transform m_HeroTransform;///< 主角容器
    /// <summary>
    /// Update refreshes the countdown once more than one second has passed since this time.
    /// </summary>
    private float m_StartTime = 0;///< Update用，計時
    public UITexture m_Texture;///< 背景貼圖
    public Transform m_BackgroundTransform;///< 背景容器

    /// <summary>
    /// 改變場景
    /// </summary>
    /// <param name="pNextWnd">下個場景名稱</param>
    public void ChangeScene(string pNextWnd)
    {
        // Only the main list, the hero picker and the hero-message state hand off to Leave. In
        // HERO_MSG, Leave only releases the lock, and every other state ignores the request.
        switch(m_NowScene)
        {
        case Scene.MAIN:
        case Scene.HERO:
            Leave( pNextWnd );
            break;
        case Scene.HERO_MSG:
            Leave( pNextWnd );
            break;
        }
    }
    /// <summary>
    /// 點擊上一頁
    /// </summary>
    public void TouchBack()
    {
        // From the main list or the hero picker, back animates out through Leave("Back"). In
        // DETAIL the detail panel handles its own back, and HERO_MSG, ORDER and TIP ignore the
        // press.
        switch(m_NowScene)
        {
        case Scene.MAIN:
        case Scene.HERO:
            Back();
            break;
        case Scene.HERO_MSG:
            break;
        case Scene.DETAIL:
            m_HeroDetail.Back();
            break;
        }
    }
    /// <summary>
    /// 離開場景
    /// </summary>
    /// <param name="pNextWnd">下個場景名稱</param>
    private void Leave(string pNextWnd)
    {
        // A running transition still holds the lock, so a second call returns here without
        // starting another animation.
        if(m_MenuLock)
        {
            return;//不可操作
        }
        m_MenuLock = true;//關閉操作
        switch(m_NowScene)
        {
        case Scene.MAIN:
            // The clip centre's y, divided by -392 and truncated, gives the first row in view;
            // five rows from MinClip to MaxClip count as visible. Example: clipRange.y of -784
            // gives MinClip 2 and MaxClip 6.
            int MinClip = (int)(m_MenuPanel.clipRange.y / -392);//可見範圍最小值
            int MaxClip = (int)(m_MenuPanel.clipRange.y/ -392) + 4;//可見範圍最大值
            float DelayTime = 0;//延遲時間
            // Rows with an index above MaxClip leave at once. Visible rows are staggered so the
            // lowest visible index leaves last, and rows before MinClip wait longest. With MinClip
            // 2, MaxClip 6 and a 0.05 step: row 6 waits 0, row 2 waits 0.2, and rows 0 and 1 wait
            // 0.05 times the smaller of 4 and the row count.
            for (int i = m_MenuList.Count - 1; i >= 0; i--)//由範圍左邊開始
            {
                if (i < MinClip)//小於最小範圍
                {
                    DelayTime = m_MoveTimeDelta * ( m_MenuList.Count > 4? 4 : m_MenuList.Count );//直接使用最大值延遲
                }
                else if (i > MaxClip)//大於最大範圍
                {
                    DelayTime = m_MoveTimeDelta * 0;//直接使用第一欄位延遲
                }
                else//有在可見範圍內
                {
                    DelayTime = m_MoveTimeDelta * ( MaxClip - i );//與範圍最大值取差值作為延遲
                }
                // The coroutine for row 0, which gets the longest delay here, starts
                // TitleLeaveEffect when it finishes. That coroutine resets the layout, releases
                // the lock and opens pNextWnd, so the hand-off needs the list to hold at least one
                // row.
                StartCoroutine( MenuLeaveEffect(i, pNextWnd, DelayTime ));//啟動退場效果協成
            }
            // While the running-exploration screen is shown, the map controller is told to go back
            // and this object is destroyed right away. Destroying it also stops the row coroutines
            // just started.
            if(m_ExploreGoing.activeInHierarchy)
            {
                m_VestigesMapControll.TouchBack();//啟動主場景OG

                Destroy(this.gameObject);
            }
            break;
        case Scene.HERO:
            // The hero picker slides out in one coroutine. HeroLeaveEffect then releases the lock
            // and routes on pNextWnd.
            StartCoroutine( HeroLeaveEffect(pNextWnd) );//啟動退場效果協成
            break;
        case Scene.HERO_MSG:
            // No animation runs in these states, so nothing else would clear the lock taken above;
            // it is released here instead.
            m_MenuLock = false;
            break;
        default:
            m_MenuLock = false;
            break;
        }
    }
    /// <summary>
    /// 回上一頁
    /// </summary>
    private void Back()
    {
        // "Back" is a route that both TitleLeaveEffect and HeroLeaveEffect handle.
        Leave("Back");
    }
    /// <summary>
    /// 鎖定解除
    /// </summary>
    private void OnTimeout()
    {
        m_MenuLock = false;
    }
    /// <summary>
    /// 按穩開啟武將詳細
    /// </summary>
    /// <param name="Hero">武將</param>
    /// <param name="NowHero">選到武將物件</param>
    private void PressDetail(DB_HERO_DATA Hero,HeroSet NowHero)
    {
        // The detail panel is created from Resources on the first long press and parented to this
        // object. Later presses reuse it.
        if(m_HeroDetail == null)//無細節物件
        {
            m_HeroDetail = (Instantiate(Resources.Load("THSGUIEx/HeroWnd/HeroDetail")) as GameObject).GetComponent<HeroDetail>();
			m_HeroDetail.gameObject.transform.parent = gameObject.transform;
        }
        // The close callback is chosen from the current scene before m_NowScene is overwritten
        // with DETAIL below, so closing returns to the list or picker the press came from. In any
        // other scene the earlier callback stays.
        switch(m_NowScene)
        {
        case Scene.MAIN:
            m_HeroDetail.m_Close = new HeroDetail.CloseEvent( DetailClose );
            break;
        case Scene.HERO:
            m_HeroDetail.m_Close = new HeroDetail.CloseEvent( HeroDetailClose );
            break;
        }

        m_NowScene = Scene.DETAIL;
        m_NowHeroDetail = NowHero;
        // The main camera is hidden while the detail panel shows. DetailClose and HeroDetailClose
        // switch it back on.
        GData.m_CameraMain.gameObject.SetActive(false);
        m_HeroDetail.gameObject.SetActive(true);//開啟明細
        m_HeroDetail.SetData(Hero);//設定資料
        m_HeroDetail.StartTextRun();//啟動文字跑馬燈
    }
    /// <summary>
    /// 讀秒
    /// </summary>
    void Update()
    {
        // Refreshes the countdown at most about once per second, and only while the
        // running-exploration screen is active.
        if(Time.time - m_StartTime > 1 && m_ExploreGoing.activeInHierarchy)
        {
            SetEndTime();
            m_StartTime = Time.time;
        }
    }
    /// <summary>
    /// 設定時間到秒數
    /// </summary>
    private void SetEndTime()
	{
        // The running exploration is always the first entry of the player's explore-map list.
        if(m_ExploreGoing.activeInHierarchy && GData.PlayerParams.m_ExploreMaps.Count>0)
        {
            DB_EXPLOREMAP_DATA Explore = GData.PlayerParams.m_ExploreMaps.Values[0];
            if(Explore == null)
                return;
            // Once the run has ended, the action label shows string 1301 and the timer shows zero.
            // Otherwise the label shows string 1303 and the remaining time.
            if(Explore.IsExploreEnd(GData.ServerTime))
            {
                m_AcceText.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1301).pString;
			    m_TimeText.text = "00:00";
            }
            else
            {
                m_AcceText.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1303).pString;
                // EndTime is read as a tick count. Above 60 seconds the label shows total hours,
                // including whole days, and minutes: 1 day 2 h 5 min gives "26:05". At 60 seconds
                // or less only the seconds part is shown, such as "45s".
                TimeSpan RemainingTime = new DateTime(Explore.EndTime) - GData.ServerTime;
			    if (RemainingTime.TotalSeconds > 60)
			    {
				    m_TimeText.text = (RemainingTime.Days*24+RemainingTime.Hours).ToString("D2") + ":" + RemainingTime.Minutes.ToString("D2");
			    }
			    else
			    {
				    m_TimeText.text = RemainingTime.Seconds.ToString() + "s";
			    }
            }
		}
	}
    /// <summary>
    /// 初始化主選單
    /// </summary>
    private void Init()
    {
        // Stores the title's resting position and then shifts the title 750 units left so
        // TitleOpenEffect can slide it back. This must run before that coroutine, which moves the
        // title toward the stored position.
        m_MainTitleStartPos = m_MainTitle.transform.position;//取得起始位置
        m_MainTitle.transform.position += new Vector3(-750, 0, 0);//偏移
        m_MainTitle.SetActive(true);
        m_MainMenu.SetActive(true);
    }
    /// <summary>
    /// 復原主選單標題位置
    /// </summary>
    private void Resume()
    {
        // Undoes Init and the row offsets after the leave animation. The menu is hidden, the title
        // goes back to its resting place and each row's x returns to 0, so the next Open starts
        // from the same layout.
        m_MainTitle.SetActive(false);
        m_MainMenu.SetActive(false);
        m_MainTitle.transform.position = m_MainTitleStartPos;
         
         foreach(GameObject obj in m_MenuList)
         {
             obj.transform.localPosition = new Vector3(0,obj.transform.localPosition.y,obj.transform.localPosition.z);
         }
    }
    /// <summary>
    /// 打開選單
    /// </summary>
    /// <param name="MapID">遺跡編號</param>
    public void Open(uint MapID)
    {
        // m_NowGroup decides which maps Load lists, and it is reused when the hero picker returns
        // to this list.
        m_NowGroup = MapID;//設定地圖
        m_NowScene = Scene.MAIN;
        Init();//初始化
        // The running-exploration screen is hidden first. It is shown again below only if the
        // player has an exploration whose table data resolves.
        m_ExploreGoing.SetActive(false);
        Load();//載入資料

        // Every row starts 750 units left of its slot, and MenuOpenEffect slides it back to x = 0.
        foreach(GameObject obj in m_MenuList)
        {
            obj.transform.localPosition = new Vector3(-750,obj.transform.localPosition.y,obj.transform.localPosition.z);
        }

        StartCoroutine( TitleOpenEffect() );//啟動開啟效果

        // Uses the same row-based visible range as Leave. Rows before it slide in at once, visible
        // rows are staggered by their distance from MinClip, and rows past MaxClip wait longest.
        // With MinClip 0, six rows and a 0.05 step, rows 0 to 4 wait 0 to 0.2 and row 5 waits 0.05
        // times 4.
        int MinClip = (int)(m_MenuPanel.clipRange.y / -392);//可見範圍最小值
        int MaxClip = (int)(m_MenuPanel.clipRange.y/ -392) + 4;//可見範圍最大值
       

        float DelayTime = 0;//延遲時間
        for (int i = 0; i < m_MenuList.Count; i++)//由範圍左邊開始
        {
            if (i < MinClip)//小於最小範圍
            {
                DelayTime = m_MoveTimeDelta * ( 0 );//直接使用第0欄位延遲
            }
            else if (i > MaxClip)//大於最大範圍
            {
                DelayTime = m_MoveTimeDelta * ( m_MenuList.Count > 4? 4 : m_MenuList.Count - 1 );//直接使用最大值延遲

            }
            else//有在可見範圍內
            {
                DelayTime = m_MoveTimeDelta * ( i - MinClip );//與範圍最小值取差值作為延遲
            }
            StartCoroutine( MenuOpenEffect(i ,DelayTime ));//啟動開啟效果
        }
        // When an exploration is stored, this builds the island sprite, the background and a
        // walking character for it. Any table entry that fails to resolve returns early and leaves
        // that screen hidden.
        if(GData.PlayerParams.m_ExploreMaps.Count>0)
        {
            DB_EXPLOREMAP_DATA Explore = GData.PlayerParams.m_ExploreMaps.Values[0];
            if(Explore == null)
                return;
            _EXPLOREMAPDATA_ p_Explore = _GAMEDATA_<uint, _EXPLOREMAPDATA_>.GetData(Explore.ExploreID);
            if(p_Explore == null)
                return;
            _VESTIGESDATA_ p_VestiegeData = _GAMEDATA_<uint, _VESTIGESDATA_>.GetData(p_Explore.uGroup);
            if(p_VestiegeData == null)
                return;
            m_ExploreGoing.SetActive(true);
            m_BackgroundMap.spriteName = p_Explore.pIsland;
            // Each Open that reaches this point instantiates a new background texture object under
            // m_BackgroundTransform.
            m_Texture = (Instantiate(GData.dataLoadManager.LoadObject(p_VestiegeData.pBackground)) as GameObject).GetComponent<UITexture>();
			m_Texture.transform.parent = m_BackgroundTransform;
            m_Texture.gameObject.layer = m_BackgroundTransform.gameObject.layer;
			m_Texture.transform.localPosition = new Vector3(0,-5,-1);
            // The first hero of the exploration drives the walking sprite, so GetExploreHeros must
            // return at least one hero. When a colour entry exists for the hero's ID, element and
            // rank, its atlas and sprite names replace the hero's own.
            List<DB_HERO_DATA> SelectHeros = GData.PlayerParams.GetExploreHeros(Explore.ExploreHeros);
            m_SDs = (Instantiate(m_CachedSD) as GameObject).GetComponent<SDWalk>();
            m_SDs.gameObject.SetActive(true);
            m_SDs.transform.parent = m_HeroTransform;
            m_SDs.transform.localPosition = new Vector3(0,-100,0);
            string p_GropSprite = SelectHeros[0].HeroData.pAtlas;
            string p_Sprite = SelectHeros[0].HeroData.pSprite;
            _COLORDATA_ p_ColorData = _COLORDATA_.Range( SelectHeros[0].heroID, SelectHeros[0].element, SelectHeros[0].rank);
            if(p_ColorData!=null)
            {
                p_GropSprite = p_ColorData.pAtlas;
                p_Sprite = p_ColorData.pSprite;
            }
            m_SDs.SetData(p_GropSprite, p_Sprite, SelectHeros[0].heroID!=1109);
        }
    }
    /// <summary>
    /// 讀取貼圖與文字
    /// </summary>
    public void Load()
    {
        // Old rows are destroyed and then detached. Destroy only takes effect later in the frame,
        // so detaching empties the grid now and keeps the new rows apart from the dying ones.
        m_MenuList.Clear();//清除物件
        for(int i=0;i < m_MainGrid.childCount;i++)
        {
            Destroy(m_MainGrid.GetChild(i).gameObject);
        }
        m_MainGrid.DetachChildren();

        int Count = 0;//目前資料數量
        _EXPLOREMAPDATA_ p_ExploreData;//探險地圖資料
        // Walks the explore-map table by index until GetByIndex returns null, keeping maps of the
        // current group. Kept rows are placed 272 units apart, so the third kept map sits at y =
        // -544.
        for(int i = 0; ; i++)
        {
            p_ExploreData = _GAMEDATA_<uint, _EXPLOREMAPDATA_>.GetByIndex(i);
            if(p_ExploreData == null)
            {
                break;
            }
            if(p_ExploreData.uGroup != m_NowGroup)
            {
                continue;
            }
            ExploreSet NewExploreSet = (Instantiate(Resources.Load("THSGUIEx/HeroWnd/Explore")) as GameObject).GetComponent<ExploreSet>();//生成探險格
            NewExploreSet.gameObject.transform.parent = m_MainGrid;//設定父物件
            NewExploreSet.gameObject.transform.localPosition = new Vector3(0, -272 * Count, 0);
            NewExploreSet.m_HeroExploreControl = this;
            NewExploreSet.SetData(p_ExploreData.id);
            // Row callbacks: a tap goes to ExploreClick, the chest button to TreasureClick and the
            // add button to AddExploreClick.
            NewExploreSet.m_ClickFunc = new ExploreSet.ClickFunc(ExploreClick);
            NewExploreSet.m_TreasureFunc = new ExploreSet.TreasureFunc(TreasureClick);
            NewExploreSet.m_AddExploreFunc = new ExploreSet.ClickFunc(AddExploreClick);
            m_MenuList.Add(NewExploreSet.gameObject);
            Count++;
        }
    }
    /// <summary>
    /// 探險按鍵按下
    /// </summary>
    /// <param name="NowExplore">按下之探險</param>
    /// <param name="ExploreID">探險id</param>
    /// <param name="ExploreData">探險資料</param>
    private void ExploreClick(ExploreSet NowExplore, uint ExploreID, DB_EXPLOREMAP_DATA ExploreData)
    {
        // The row and map id are stored before any check, so later dialogs and AddOK act on this
        // map.
        m_NowExplore = NowExplore;
        m_ExploreID = ExploreID;
        _EXPLOREMAPDATA_ p_ExploreMap = _GAMEDATA_<uint, _EXPLOREMAPDATA_>.GetData(ExploreID);
        // A valid map above the player's level only shows a notice. Either button calls IsOK,
        // which resets the scene and releases the lock.
        if(p_ExploreMap!=null && p_ExploreMap.Valid && p_ExploreMap.Level>GData.PlayerParams.m_cLevel)//等級不夠開放
        {
            if(m_MenuLock)
            {
                return;
            }
            m_MenuLock = true;
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Alert ).pString, 
                string.Format( _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.CanUnlockedAfterThisRole_Level ).pString , p_ExploreMap.Level), new CommonAskWnd.Func(IsOK), new CommonAskWnd.Func(IsOK));
            return;
        }
        // A map with no stored run opens the hero picker through the main list's leave animation,
        // on the "Hero" route. A run still in progress matches neither branch, so nothing happens.
        if(ExploreData==null)//沒有探險資料
        {
            Leave("Hero");
        }
        else if(ExploreData.IsExploreEnd(GData.ServerTime))//探險結束
        {
            if(m_MenuLock)
            {
                return;
            }
            m_MenuLock = true;
            // Results are requested only when both hero storage and item storage have room.
            // Otherwise a dialog offers expansion, selling or combining, and its callbacks release
            // the lock. The number shown is the current count minus the limit.
            if(GData.PlayerParams.IsHeroFull())//武將欄位已滿
			{
				string l_AlertText = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.HeroFull ).pString, (GData.PlayerParams.m_Heros.Count - GData.PlayerParams.GetALLHeroLimit()).ToString()  );
				CommonAskWnd l_CommonAskWnd = CommonAskWnd.CreateCommonThreeChoiceWnd(l_AlertText,
					new CommonAskWnd.Func(FenceExpandAlert), new CommonAskWnd.Func(SwitchToHeroSell), new CommonAskWnd.Func(SwitchToHeroCombine));
                l_CommonAskWnd.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Shop_Expand ).pString;
                l_CommonAskWnd.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Yes ).pString;
                l_CommonAskWnd.m_ButtonLabel[2].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Sell ).pString;
			}
			else if(GData.PlayerParams.IsItemFull())//物品欄位已滿
			{
				string l_AlertText = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.ItemFull ).pString,
                    (GData.PlayerParams.GetItemList().Count - GData.PlayerParams.GetALLItemLimit()).ToString()  );
				CommonAskWnd l_CommonAskWnd = CommonAskWnd.CreateCommonYesNoWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Alert ).pString,
				l_AlertText, new CommonAskWnd.Func(SwitchToShop), new CommonAskWnd.Func(SwitchToItemSell));
                l_CommonAskWnd.m_ExitFunc = new CommonAskWnd.Func(IsOK);
                l_CommonAskWnd.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Shop_Expand ).pString;
                l_CommonAskWnd.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Yes ).pString;
			}
            else
            {
                // The lock stays set through the server reply and the award playback. AwardShowEnd
                // or OpenPointClose releases it later.
                C2M_GetExploreResult p_C2M_GetExploreResult = new C2M_GetExploreResult();//探險結束
		        p_C2M_GetExploreResult.ExploreMapID = ExploreID;
		        NetworkTask.PostPacket(p_C2M_GetExploreResult,this);
            }
        }
    }
    
    /// <summary>
    /// 增加撥放探險按鍵按下
    /// </summary>
    /// <param name="NowExplore">按下之探險</param>
    /// <param name="ExploreID">探險id</param>
    /// <param name="ExploreData">探險資料</param>
    private void AddExploreClick(ExploreSet NowExplore, uint ExploreID, DB_EXPLOREMAP_DATA ExploreData)
    {
    }
    /// <summary>
    /// 使用道具完成探險
    /// </summary>
    /// <returns></returns>
    private bool AddOK()//立即探險
    {
        // Posts a finish-now request for m_ExploreID, which ClickAcceExplore sets before it shows
        // the confirm dialog. The scene and lock are not changed here.
        C2M_AddExplore p_C2M_AddExplore = new C2M_AddExplore();
        p_C2M_AddExplore.ExploreMapID = m_ExploreID;
        NetworkTask.PostPacket(p_C2M_AddExplore, this);
        return true;
    }
    /// <summary>
    /// 取消使用道具完成探險
    /// </summary>
    /// <returns></returns>
    private bool AddCancel()//取消探險
    {
        // Returns from the TIP state that ClickAcceExplore entered, and releases the lock in case
        // an earlier action holds it.
        m_NowScene = Scene.MAIN;
        m_MenuLock = false;
        return true;
    }
    /// <summary>
    /// 寶箱按鍵按下
    /// </summary>
    /// <param name="NowExplore">按下之探險</param>
    /// <param name="ExploreID">探險id</param>
    /// <param name="TreasureGetTime">寶箱取得時間</param>
    private void TreasureClick(ExploreSet NowExplore, uint ExploreID, long TreasureGetTime)
    {
        // The map and row are recorded before the lock check, as in ExploreClick.
        m_NowExplore = NowExplore;
        m_ExploreID = ExploreID;

        if(m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;
        // Applies the same hero-storage and item-storage checks as ExploreClick. Each dialog
        // returns here with the lock held until one of its callbacks clears it.
        if(GData.PlayerParams.IsHeroFull())//武將欄位已滿
		{
			string l_AlertText = string.Format( _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.HeroFull ).pString, (GData.PlayerParams.m_Heros.Count - GData.PlayerParams.GetALLHeroLimit()).ToString() );
			CommonAskWnd l_CommonAskWnd = CommonAskWnd.CreateCommonThreeChoiceWnd(l_AlertText,
					new CommonAskWnd.Func(FenceExpandAlert), new CommonAskWnd.Func(SwitchToHeroSell), new CommonAskWnd.Func(SwitchToHeroCombine));
            l_CommonAskWnd.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Shop_Expand ).pString;
            l_CommonAskWnd.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Yes ).pString;
            l_CommonAskWnd.m_ButtonLabel[2].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Sell ).pString;
			return;
		}
		if(GData.PlayerParams.IsItemFull())//物品欄位已滿
		{
			string l_AlertText = string.Format( _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.ItemFull ).pString, (GData.PlayerParams.GetItemList().Count - GData.PlayerParams.GetALLItemLimit()).ToString()  );
			CommonAskWnd l_CommonAskWnd = CommonAskWnd.CreateCommonYesNoWnd( _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Alert ).pString,
			l_AlertText, new CommonAskWnd.Func(SwitchToShop), new CommonAskWnd.Func(SwitchToItemSell));
            l_CommonAskWnd.m_ExitFunc = new CommonAskWnd.Func(IsOK);
            l_CommonAskWnd.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Shop_Expand ).pString;
            l_CommonAskWnd.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Yes ).pString;
			return;
		}
        C2M_GetExploreTreasure p_C2M_GetExploreTreasure = new C2M_GetExploreTreasure();
        p_C2M_GetExploreTreasure.ExploreMapID = ExploreID;
        // The time passed in by the row's treasure callback is sent back unchanged, together with
        // the map id.
        p_C2M_GetExploreTreasure.TreasureGetTime = TreasureGetTime;
        NetworkTask.PostPacket(p_C2M_GetExploreTreasure,this);
    }
    /// <summary>
    /// 開啟擴充欄位提示
    /// </summary>
    /// <returns></returns>
	private bool FenceExpandAlert()
	{
        // The lock is released before the follow-up dialog, because none of that dialog's
        // callbacks touch it. The title shows the expansion price, and the body gets the number 5
        // and the current hero limit.
        m_MenuLock = false;
		CommonAskWnd.CreateCommonYesNoWnd( string.Format( _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.ToIncrease5001Reputation ).pString ,_PRICEDATA_.GetFenceExpand()),
                                         string.Format( _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.StoreHeroLimit_N ).pString , 5, GData.PlayerParams.GetALLHeroLimit()),
				                         new CommonAskWnd.Func( FenceExpandEnter) , null);
		return true;
	}
	/// <summary>
    /// 進入擴充欄位
    /// </summary>
    /// <returns></returns>
	private bool FenceExpandEnter()
	{
		// Checks run in a fixed order. An already-maxed limit wins even when expansion items are
		// held. Next, held expansion items are offered. Then points plus free points are compared
		// with the price. Only after all three is the paid expansion request posted.
		int l_Count = GData.PlayerParams.GetItemTypeCount(  (int)DB_ITEM_DATA.eTypeDef.Expand );
		if(GData.PlayerParams.m_nHeroLimit >= GData.PlayerParams.GetHeroLimit())//已經最大擴充
		{
			CommonAskWnd.CreateCommonAskWnd( _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Alert ).pString ,  _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.ExpandMax ).pString , null, null);
        }
        else if( l_Count > 0)//有擴充欄道具
        {
            CommonAskWnd.CreateCommonYesNoWndWithNoTitle( string.Format( _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Check3009ExpandItem ).pString , l_Count), new CommonAskWnd.Func(HeroExpandOK), new CommonAskWnd.Func(HeroExpanCancel));
        }
        else if(GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < _PRICEDATA_.GetFenceExpand())//點數不夠
        {
            CommonAskWnd.CreateCommonAskWnd( _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Alert ).pString ,  _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.ItemCountNotEnough ).pString, null, null);
            
        }
		else//擴充欄位
		{
			C2M_FenceExpand l_C2M_FenceExpand = new C2M_FenceExpand();
			NetworkTask.PostPacket(l_C2M_FenceExpand);	
		}
		return true;
	}
	/// <summary>
    /// 使用擴充欄道具
    /// </summary>
    /// <returns></returns>
	private bool HeroExpandOK()
	{
		// Uses the first held item of the Expand type found in the item dictionary. If none is
		// left, nothing is sent.
		DB_ITEM_DATA p_ItemData = GData.PlayerParams.m_Items.Values.ToList().Find(x => x.ItemData.cType == (int)DB_ITEM_DATA.eTypeDef.Expand);
		if(p_ItemData!=null)
        {
			C2M_UseItem l_C2M_UseItem = new C2M_UseItem();
			l_C2M_UseItem.ItemUID = p_ItemData.UniqID;
			NetworkTask.PostPacket(l_C2M_UseItem);
		}  
        return true;
	}
	/// <summary>
    /// 付費擴充欄位
    /// </summary>
    /// <returns></returns>
	private bool HeroExpanCancel()
    {
        // The "no" button of the expansion-item prompt still buys the expansion with points, after
        // the same point check as FenceExpandEnter.
        if(GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < _PRICEDATA_.GetFenceExpand())//點數不夠
        {
            CommonAskWnd.CreateCommonAskWnd( _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Alert ).pString ,  _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.ItemCountNotEnough ).pString, null, null);
        }
        else
        {
		    C2M_FenceExpand l_C2M_FenceExpand = new C2M_FenceExpand();
		    NetworkTask.PostPacket(l_C2M_FenceExpand);	
        }
        return true;
	}
    /// <summary>
    /// 切換到商城
    /// </summary>
    /// <returns></returns>
    private bool SwitchToShop()
    {
        // Releases the lock and hands over to the main screen's shop. This window is not closed
        // here.
        m_MenuLock = false;
        MainTask p_MainTask = (MainTask)GData.GetTask(TaskType.MainTask);
        p_MainTask.m_MainScreenControll.ShopOnClick();
        return true;
    }
    /// <summary>
    /// 切換到武將販賣
    /// </summary>
    /// <returns></returns>
    private bool SwitchToHeroSell()
    {
        // Sets where the hero screen should land, then opens it through HeroOnClick.
        // SwitchToItemSell and SwitchToHeroCombine differ only in the m_NextWnd value.
        m_MenuLock = false;
        MainTask p_MainTask = (MainTask)GData.GetTask(TaskType.MainTask);
        p_MainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROSELL;
        p_MainTask.m_MainScreenControll.HeroOnClick();
        return true;
    }
    /// <summary>
    /// 切換到物品販賣
    /// </summary>
    /// <returns></returns>
    private bool SwitchToItemSell()
    {
        m_MenuLock = false;
        MainTask p_MainTask = (MainTask)GData.GetTask(TaskType.MainTask);
        p_MainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.ITEMSELL;
        p_MainTask.m_MainScreenControll.HeroOnClick();
        return true;
    }
    /// <summary>
    /// 切換到武將合成
    /// </summary>
    /// <returns></returns>
    private bool SwitchToHeroCombine()
    {
        m_MenuLock = false;
        MainTask p_MainTask = (MainTask)GData.GetTask(TaskType.MainTask);
        p_MainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROCOMBINE;
        p_MainTask.m_MainScreenControll.HeroOnClick();
        return true;
    }
    /// <summary>
    /// 收到伺服器探險結果
    /// </summary>
    /// <param name="Awards">產出獎勵</param>
    public void GetExploreResult(int[] Awards)
    {
        // Resets the playback state before the new awards are added. m_Treasures itself is only
        // emptied by AwardShowEnd.
        m_AwardShow.SetActive(true);//開啟抽獎撥放
        m_TreasureCount = 0;//項數設為0
        m_ShowNewBooks.Clear();
        m_JumpCollider.enabled = true;///設定彈跳功能開啟
        // m_GetAwards keeps the table indices in award order so OpenDetail can map a slot's name
        // back to its award.
        m_GetAwards.Clear();
        for(int i = 0; i < Awards.Length; i++)
        {
            m_GetAwards.Add(Awards[i]);
            TreasureControl NewTreasure = (Instantiate(Resources.Load("THSGUIEx/HeroWnd/Treasure")) as GameObject).GetComponent<TreasureControl>();//生成寶箱
            NewTreasure.gameObject.transform.parent = m_Awards[i];//設父物件
            NewTreasure.gameObject.transform.localPosition = new Vector3(0, 0, -10);
            // Each award index is looked up in four tables in a fixed order, and the first nonzero
            // value decides the kind: reputation, then money, then item id, then hero id, with the
            // hero's rank taken from g_Rank at the same index.
            if(_EXPLOREDATA_.g_Reputation.nProbs[Awards[i]] != 0)//獎勵是人氣
            {
                NewTreasure.m_Reputation = _EXPLOREDATA_.g_Reputation.nProbs[Awards[i]];//設定
            }
            else if(_EXPLOREDATA_.g_Money.nProbs[Awards[i]] != 0)//獎勵是金幣
            {
                NewTreasure.m_Money = _EXPLOREDATA_.g_Money.nProbs[Awards[i]];//設定
            }
            else if(_EXPLOREDATA_.g_Item.nProbs[Awards[i]] != 0)//獎勵是物品
            {
                NewTreasure.m_Item = DB_ITEM_DATA.CreateItem((uint)_EXPLOREDATA_.g_Item.nProbs[Awards[i]]);//設定
            }
            else if(_EXPLOREDATA_.g_Hero.nProbs[Awards[i]] != 0)//獎勵是武將
            {
                uint HeroID = (uint)_EXPLOREDATA_.g_Hero.nProbs[Awards[i]];
                NewTreasure.m_Hero = DB_HERO_DATA.CreateHero(HeroID, (byte)_EXPLOREDATA_.g_Rank.nProbs[Awards[i]]);//設定
                // A hero not yet in the book list is added to it. Each vestige group whose
                // uOpenHero holds that hero is queued once for the unlock panel shown after the
                // playback.
                if(!GData.PlayerParams.m_HeroBookList.ContainsKey(HeroID))//不存在榜單
                {
                    GData.PlayerParams.m_HeroBookList.Add(HeroID,DB_HEROBOOK_DATA.CreateHeroBook(HeroID));//加入榜單
                    List<_VESTIGESDATA_> p_Vestiges = GData.PlayerParams.GetBook();//取得遺跡資料
                    foreach(_VESTIGESDATA_ p_VestigesData in p_Vestiges)
                    {
                        if (Array.Exists(p_VestigesData.uOpenHero, x => x ==  HeroID) && !m_ShowNewBooks.Contains(p_VestigesData.id))//是否有此武將且遺跡群不存在紀錄 
                        {
                            m_ShowNewBooks.Add(p_VestigesData.id);//添加遺跡群
                        }
                    }
                }
            }
            // Every chest reports its end through TreasureEndEvent, which opens the next chest, so
            // the chests open one after another in award order.
            NewTreasure.m_EndEventFunc = new TreasureControl.EndEvent(TreasureEndEvent);//設定撥放結束委派
            m_Treasures.Add(NewTreasure);//儲存到清單
        }
        // Starts the chain by opening the first chest. If the result is empty, this call switches
        // the jump collider off at once.
        TreasureEndEvent();//呼叫一次撥放結束
    }
    /// <summary>
    /// 獎勵撥放結束
    /// </summary>
    private void TreasureEndEvent()
    {
        // Opens the chest at m_TreasureCount and advances the count. Once every chest has opened,
        // the jump collider is switched off instead.
        if(m_TreasureCount < m_Treasures.Count)//目前項數小於清單數量
        {
            m_Treasures[m_TreasureCount].SendMessage("Open");//播放
            m_TreasureCount++;//項數增加
        }
        else
        {
            m_JumpCollider.enabled = false;//彈跳關閉
        }
    }
    /// <summary>
    /// Award table indices from the last result, in slot order, read by OpenDetail.
    /// </summary>
    List<int> m_GetAwards = new List<int>();
    private void OpenDetail(GameObject obj)
    {
        // The clicked object's name must be a decimal slot index. A non-numeric name makes
        // Convert.ToInt32 throw, and an index past the stored awards returns without showing
        // anything.
        int iSelect = Convert.ToInt32(obj.name);
        if (iSelect >= m_GetAwards.Count)
            return;
        int l_AwardCount = m_GetAwards[iSelect];
        m_AwardDetail.SetActive(true);
        // Uses the same table order as GetExploreResult, so the text matches the chest's kind. If
        // no table has a nonzero value, the panel is hidden.
        if( _EXPLOREDATA_.g_Reputation.nProbs[l_AwardCount] != 0)
        {    
            m_AWardDetailCommont.text = string.Format( _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.PublicReputation_N ).pString ,  _EXPLOREDATA_.g_Reputation.nProbs[l_AwardCount]);
            m_AwardDetailSet.SetTipData("reputation",(uint)_EXPLOREDATA_.g_Reputation.nProbs[l_AwardCount], null);
        }
        else if(_EXPLOREDATA_.g_Money.nProbs[l_AwardCount] != 0)
        {
            m_AWardDetailCommont.text = string.Format( _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Coins_N ).pString ,  _EXPLOREDATA_.g_Money.nProbs[l_AwardCount]);
            m_AwardDetailSet.SetTipData("money" ,(uint)_EXPLOREDATA_.g_Money.nProbs[l_AwardCount], null);
        }
        else if(_EXPLOREDATA_.g_Item.nProbs[l_AwardCount] != 0)
        {
            _ITEMDATA_ p_ItemData = _GAMEDATA_<uint, _ITEMDATA_>.GetData((uint)_EXPLOREDATA_.g_Item.nProbs[l_AwardCount]);
            if(p_ItemData!=null)
            {
                m_AWardDetailCommont.text = p_ItemData.pName;
                m_AwardDetailSet.SetTipData("item" ,(uint)_EXPLOREDATA_.g_Item.nProbs[l_AwardCount], null);
            }
        }
        else if(_EXPLOREDATA_.g_Hero.nProbs[l_AwardCount] != 0)
        {
            uint HeroID = (uint)_EXPLOREDATA_.g_Hero.nProbs[l_AwardCount];
            // A temporary hero is built here only to read its rank and name for the label and tip.
            DB_HERO_DATA p_HeroData = DB_HERO_DATA.CreateHero( HeroID, (byte)_EXPLOREDATA_.g_Rank.nProbs[l_AwardCount],0);
            if(p_HeroData!=null)
            {
                m_AWardDetailCommont.text = string.Format( _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Get1001_Rank_Hero_Obj ).pString ,  p_HeroData.rank, p_HeroData.HeroData.pName);
                m_AwardDetailSet.SetTipData("hero" , 0, p_HeroData);
            }
        }else
        {
            m_AwardDetail.SetActive(false);
        }
    }
    /// <summary>
    /// 關閉獎勵細節
    /// </summary>
    void CloseDetail()
    {
        m_AwardDetail.SetActive(false);
    }
    /// <summary>
    /// 彈跳功能啟動
    /// </summary>
    private void Jump()
    {
        // Switches the collider off first so the jump runs once, then tells every chest to jump.
        m_JumpCollider.enabled = false;
        foreach(TreasureControl Treasure in m_Treasures)
        {
            Treasure.Jump();
        }
    }
    /// <summary>
    /// 抽獎撥放結束
    /// </summary>
    private void AwardShowEnd()
    {
        // Destroys every chest and resets the playback state so the next result starts from an
        // empty list.
        foreach(TreasureControl Treasure in m_Treasures)
        {
            Destroy(Treasure.gameObject);//刪除獎勵物件
        }
        m_Treasures.Clear();//清空獎勵清單
        m_TreasureCount = 0;//項數設0
        m_JumpCollider.enabled = false;//關閉彈跳功能
        m_AwardShow.SetActive(false);//關閉抽獎撥放

        // When new vestige groups were found, the unlock panel opens and the lock stays held, so
        // the Leave call below returns at once and the list stays until OpenPointClose. Otherwise
        // the lock is released and the list slides out on the "Back" route.
        if (m_ShowNewBooks.Count > 0)//有捕獲新武將
        {
            m_OpenPointControl.gameObject.SetActive(true);//開啟探險點選單
            m_OpenPointControl.SetData(m_ShowNewBooks.ToArray());//設定遺跡群
        }
        else
        {
            m_NowScene = Scene.MAIN;
            m_MenuLock = false;
        }
        Leave("Back");
    }
    /// <summary>
    /// 關閉探險點選單
    /// </summary>
    private void OpenPointClose()
    {
        // Also asks the main screen to refresh its new-award icon after the unlock panel closes.
        m_NowScene = Scene.MAIN;
        m_OpenPointControl.gameObject.SetActive(false);//關閉探險點選單
        m_MenuLock = false;
        m_VestigesWndControll.m_MainScreenControll.SetNewAwardIcon();
    }
    /// <summary>
    /// 關閉武將詳細
    /// </summary>
    private void DetailClose()
    {
        // Returns to the main list, re-enables the pressed cell's collider if it has one and shows
        // the main camera again.
        m_NowScene = Scene.MAIN;
        m_NowHeroDetail.m_IsDetail = false;//關閉武將詳細
        if(m_NowHeroDetail.m_EventBox != null)
        {
            m_NowHeroDetail.m_EventBox.enabled = true;//啟用碰撞
        }
        GData.m_CameraMain.gameObject.SetActive(true);
    }
    /// <summary>
    /// 錯誤或是關閉視窗
    /// </summary>
    /// <returns></returns>
    private bool IsOK()
    {
        // Shared dialog callback that returns to the main list and releases the lock.
        m_NowScene = Scene.MAIN;
        m_MenuLock = false;
        return true;
    }
    /// <summary>
    /// 標題場景開啟效果
    /// </summary>
    /// <returns></returns>
    private IEnumerator TitleOpenEffect()
    {
        // A linear slide over m_MoveSpeed seconds: halfway through, the title is 375 units left of
        // its resting place. The final assignment snaps it exactly home, because the last frame's
        // progress is always below 1.
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);//移動距離
        float StartTime = Time.time;//起始時間
        while(Time.time - StartTime < m_MoveSpeed )
        {
            float Factor = ( Time.time - StartTime )/ m_MoveSpeed;//百分比
            m_MainTitle.transform.position = m_MainTitleStartPos + TitleMoveDis * (1 - Factor);
            yield return new WaitForEndOfFrame();
        }
        m_MainTitle.transform.position = m_MainTitleStartPos;
    }
    /// <summary>
    /// 可探險場景開啟效果
    /// </summary>
    /// <param name="nIndex">要開啟的探險場景編號</param>
    /// <param name="fDelayTime">延遲時間</param>
    /// <returns></returns>
    private IEnumerator MenuOpenEffect(int nIndex,float fDelayTime)
    {
        // The target x is always 0, so the row's current x is ignored and only its y and z are
        // kept.
        yield return new WaitForSeconds(fDelayTime);//延遲
        Vector3 MovDis = new Vector3(-750, 0, 0);//移動距離
        Vector3 StartPos = new Vector3(0,m_MenuList[nIndex].transform.localPosition.y, m_MenuList[nIndex].transform.localPosition.z );
        float fStartTime = Time.time;//起始時間
        while(Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = ( Time.time - fStartTime )/ m_MoveSpeed;//百分比
            m_MenuList[nIndex].transform.localPosition = StartPos + MovDis * (1 - fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_MenuList[nIndex].transform.localPosition = StartPos;
    }
    /// <summary>
    /// 標題退場效果
    /// </summary>
    /// <param name="pNextWnd">下個場景</param>
    /// <returns></returns>
    private IEnumerator TitleLeaveEffect(string pNextWnd)
    {
        // Mirrors TitleOpenEffect: the title moves from its resting place to 750 units left over
        // m_MoveSpeed seconds.
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);//移動距離
        float StartTime = Time.time;//起始時間
        while(Time.time - StartTime < m_MoveSpeed)
        {
            float Factor = ( Time.time - StartTime )/ m_MoveSpeed;//百分比
            m_MainTitle.transform.position = m_MainTitleStartPos + TitleMoveDis * Factor;
            yield return new WaitForEndOfFrame();
        }
        m_MainTitle.transform.position = m_MainTitleStartPos + TitleMoveDis;
        // The layout is reset before the lock is released and the route is taken, so whatever
        // opens next starts from the resting layout.
        Resume();//探險場景復原
        m_MenuLock = false;
        // "Back" reopens the map controller and destroys this window. "Hero" opens the hero picker
        // on this same object. Any other name loads that window through the main screen and
        // destroys the whole vestiges window.
        switch(pNextWnd)
        {
        case "Back":
            m_VestigesMapControll.Open();//啟動主場景OG
            Destroy(this.gameObject);
            break;
        case "Hero":
            HeroOpen();//啟動武將OG
            break;
        default:
            m_VestigesWndControll.m_MainScreenControll.LoadNextWnd(pNextWnd);//啟動下個場景
            Destroy(m_VestigesWndControll.gameObject);
            break;
        }
    }
    /// <summary>
    /// 可探險場景退場效果
    /// </summary>
    /// <param name="nIndex">要退場的探險場景編號</param>
    /// <param name="pNextWnd">下個場景</param>
    /// <param name="fDelayTime">延遲時間</param>
    /// <returns></returns>
    private IEnumerator MenuLeaveEffect(int nIndex, string pNextWnd, float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);//延遲
        Vector3 MovDis = new Vector3(-750, 0, 0);//移動距離
        // Rows always leave from x = 0 toward x = -750, whatever x they had when the delay ended.
        Vector3 StartPos = new Vector3(0, m_MenuList[nIndex].transform.localPosition.y, m_MenuList[nIndex].transform.localPosition.z);
        float fStartTime = Time.time;//起始時間
        while(Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = ( Time.time - fStartTime )/ m_MoveSpeed;//百分比
            m_MenuList[nIndex].transform.localPosition = StartPos + MovDis * fFactor;
            yield return new WaitForEndOfFrame();
        }
        m_MenuList[nIndex].transform.localPosition = StartPos + MovDis;
        // Only row 0's coroutine continues to the title exit. Leave gives row 0 the longest delay,
        // so the other rows are already moving or gone by then.
        if(nIndex == 0)
        {
            StartCoroutine( TitleLeaveEffect(pNextWnd) );//啟動標題退場效果
        }
    }

//HeroWnd
    /// <summary>
    /// 初始化武將場景
    /// </summary>
    private void HeroInit()
    {
        // Stores the resting positions, then pushes the title 750 units left and the list 750
        // units right so HeroOpenEffect can slide them in from opposite sides.
        m_HeroTitleStartPos = m_HeroTitle.transform.position;//取得起始位置
        m_HeroMenuStartPos = m_HeroCommonList.gameObject.transform.position;//取得起始位置
        m_HeroTitle.transform.position += new Vector3(-750, 0, 0);//偏移
        m_HeroCommonList.gameObject.transform.position += new Vector3(750, 0, 0);//偏移
        m_HeroTitle.SetActive(true);
        m_HeroCommonList.gameObject.SetActive(true);
        m_HeroMsg.SetActive(true);
    }
    /// <summary>
    /// 復原武將場景
    /// </summary>
    private void HeroResume()
    {
        m_HeroTitle.transform.position = m_HeroTitleStartPos;
        m_HeroCommonList.gameObject.transform.position = m_HeroMenuStartPos;
        m_HeroTitle.SetActive(false);
        m_HeroCommonList.gameObject.SetActive(false);
        m_HeroMsg.SetActive(false);
    }
    /// <summary>
    /// 武將選單開啟
    /// </summary>
    public void HeroOpen()
    {
        // The scene is set and the layout offset before the cells are built. The counter and enter
        // button then reflect the current selection, and the slide-in starts last.
        m_NowScene = Scene.HERO;
        HeroInit();//初始化武將選單
        LoadHero();//載入武將選單
        CalData();//計算資料
        SetEnterSprite();//設定確定鈕貼圖
        // The list's scroll record is reset to its start position before the page buttons are
        // checked.
        m_HeroCommonList.DragPanelRecordPos = m_HeroCommonList.PanelStartPosition;
        m_HeroCommonList.checkPageBtn();//檢查是否有上下頁
        StartCoroutine( HeroOpenEffect() );//啟動武將開啟效果
    }
    /// <summary>
    /// 拖曳武將
    /// </summary>
    private void DragHero()
    {
        // Builds the clip rectangle in grid-local coordinates, widened by 66 units on each side.
        // The clip centre and half size come from clipRange, and the grid's offset is subtracted.
        // Example: centre (0,0), size 840 by 548 and the grid at the origin give x from -486 to
        // 486 and y from -340 to 340.
        float MinX = m_HeroCommonList.m_ListPanel.clipRange.x - m_HeroCommonList.m_ListPanel.clipRange.z / 2 - m_HeroCommonList.m_Grid.transform.localPosition.x - 66;//可見範圍小值
        float MaxX = m_HeroCommonList.m_ListPanel.clipRange.x + m_HeroCommonList.m_ListPanel.clipRange.z / 2 - m_HeroCommonList.m_Grid.transform.localPosition.x + 66;//可見範圍大值
        float MinY = m_HeroCommonList.m_ListPanel.clipRange.y - m_HeroCommonList.m_ListPanel.clipRange.w / 2 - m_HeroCommonList.m_Grid.transform.localPosition.y - 66;
        float MaxY = m_HeroCommonList.m_ListPanel.clipRange.y + m_HeroCommonList.m_ListPanel.clipRange.w / 2 - m_HeroCommonList.m_Grid.transform.localPosition.y + 66;
        // Inactive children are included. Cells whose Center falls inside the window are enabled,
        // redrawn, placed at Center and given their selection look; all others are disabled. This
        // also places cloned cells, whose position LoadHero never sets.
        foreach(HeroSet obj in m_HeroCommonList.m_Grid.GetComponentsInChildren<HeroSet>(true))//檢查武將物件是否在顯示範圍 包含未啟動的
        {
            obj.enabled = obj.Center.x >= MinX && obj.Center.x <= MaxX && obj.Center.y >= MinY && obj.Center.y <= MaxY;//套用所需數值
            if(obj.enabled)//有啟用
            {
                obj.SetData( obj.m_HeroData);
                obj.transform.localPosition = obj.Center;
                obj.SetSelect();
            }
        }
        // Refreshes the panel after enabling or disabling cells.
        m_HeroCommonList.m_ListPanel.Refresh();//刷新
    }
    /// <summary>
    /// 延遲拖曳
    /// </summary>
    private void LateUpdate()
    {
        // Re-runs the visibility pass every frame while the list is active and its panel reports
        // CheckVisibility, so cells switch on and off as the list is dragged.
        if(m_HeroCommonList.gameObject.activeInHierarchy && m_HeroCommonList.m_ListPanel.CheckVisibility)//啟動了且有被看見
         {
             DragHero();//拖曳武角
         }
    }
    /// <summary>
    /// 讀取武將資料
    /// </summary>
    public void LoadHero()
    {
        // Heroes that are organised or exploring come first and all others follow, each group in
        // GetHeroList order. HeroUpdate builds the same order, so the two must stay in step.
        m_Heros.Clear();
        List<DB_HERO_DATA> OrderHeros = new List<DB_HERO_DATA>();
        List<DB_HERO_DATA> HeroList = Filter(GData.PlayerParams.GetHeroList());//過濾武將
        List<DB_HERO_DATA> NotOrderHeros = new List<DB_HERO_DATA>();
        foreach(DB_HERO_DATA HeroData in HeroList)//區別先與未設定武將
        {
            if(HeroData.IsOrganize()||HeroData.IsExplore())
            {
                OrderHeros.Add(HeroData);
            }
            else
            {
                NotOrderHeros.Add(HeroData);
            }
        }
        OrderHeros.AddRange(NotOrderHeros);//加入未設定武將
        // Takes the larger of hero count and storage limit, then turns it into pages of 20. A
        // count that is not a multiple of 20, or is zero, gets one page past the quotient: 45
        // gives 3 pages, 40 gives 2 and 0 gives 1. From here on TotalCount holds pages, not
        // heroes.
        int TotalCount = OrderHeros.Count > GData.PlayerParams.GetALLHeroLimit() ? OrderHeros.Count:GData.PlayerParams.GetALLHeroLimit();
		if((TotalCount % 20)!=0 || TotalCount == 0)//餘數不為0 or 剛好整除
		{
			TotalCount = (TotalCount / 20 )+1;//加一個空白清單
		}
        else
		{
			TotalCount = TotalCount / 20;//不新增清單
		}
        m_HeroCommonList.LoadData(TotalCount);//讀取資料
        UnityEngine.Object HeroCache = Resources.Load("THSGUIEx/HeroWnd/Hero");//武將快取物件
        UnityEngine.Object NullHeroCache = Resources.Load("THSGUIEx/HeroWnd/NullHero");//空白武將快取物件
        UnityEngine.Object NotExpandCache = Resources.Load("THSGUIEx/HeroWnd/NotExpand");//空白武將快取物件
        // Each page is 6 columns by 4 rows, 840 units wide with cells 140 by 137 apart. For cell i
        // on page j, the global column 6j + i%6 is grouped in fives, and each group of five
        // columns by four rows holds 20 consecutive indices. Example: i=5, j=0 gives Index 20;
        // i=6, j=0 gives Index 5; i=1, j=1 gives Index 22.
        for (int i = 0; i < 24; i++)//iPad版一頁為24格
        {
            HeroSet HeroCache1 = null;//清空武將快取物件
            HeroSet NullHeroCache1 = null;//清空空白武將快取物件
            HeroSet NotExpandCache1 = null;//清空空白武將快取物件
            for (int j = 0;j < TotalCount;j++)
            {
                int OrderIndex = j *6+ i%6 ;
                int Index = OrderIndex / 5 * 20 + i / 6 * 5 + OrderIndex % 5;//取得最正確之index
                // Past the last page's final index, the rest of this column across later pages is
                // skipped.
                if(Index >= TotalCount * 20 )//超過清單數量
                    break;
                Vector3 Pos = new  Vector3(j *  840 + i % 6 * 140, i/6 * -137, 0);//取得欄位位置
                // An index within the hero list gets a hero cell. An index within the storage
                // limit gets an empty cell. Anything beyond gets a locked cell.
                if(Index < OrderHeros.Count)//資料數量大於目前參照目標 生成武將
                {
                    // Per position, the first cell of each kind is instantiated and positioned.
                    // Later ones are cloned from the previous cell of that kind, and their
                    // position is set later from Center by DragHero.
                    if(HeroCache1 == null)//無快取武將物件
                    {
                       HeroCache1 = (Instantiate(HeroCache) as GameObject).GetComponent<HeroSet>();//生成武將按鍵
                       HeroCache1.transform.parent = m_HeroCommonList.m_Grid;//設定父物件
                       HeroCache1.transform.localPosition = Pos;//設定位置
                       HeroCache1.m_FilterFunc = new HeroSet.Filter(HeroSetFilter);
                       HeroCache1.SetData(OrderHeros[Index]);
                    }
                    else//有快取武將物件
                    {
                        HeroCache1 = HeroCache1.Clone();//複製武將
                        HeroCache1.m_FilterFunc = new HeroSet.Filter(HeroSetFilter);
                        HeroCache1.SetHeroData(OrderHeros[Index]);
                    }
                    HeroCache1.Center = Pos;//設定武將 中心位置
                    HeroCache1.m_ClickFunc = new HeroSet.Click(HeroClick);
                    HeroCache1.m_PressFunc = new HeroSet.Press(PressDetail);
                    HeroCache1.m_PressWaitTime = m_PressWaitTime;
                    HeroCache1.m_DragFunc = new HeroSet.Drag(m_HeroCommonList.Drag);
                    HeroCache1.m_ReleaseFunc = new HeroSet.Release(m_HeroCommonList.Release);
                    // The key is the list index, which HeroUpdate relies on when it looks cells up
                    // by position.
                    m_Heros.Add(Index, HeroCache1);//加入武將清單
                }
                else if(Index < GData.PlayerParams.GetALLHeroLimit())//超過目前擁有武將數量 且小於武將空間
                {
                    if(NullHeroCache1 == null)//無快取
                    {
                        NullHeroCache1 = (Instantiate(NullHeroCache) as GameObject).GetComponent<HeroSet>();
                        NullHeroCache1.transform.parent = m_HeroCommonList.m_Grid;
                        NullHeroCache1.transform.localPosition = Pos;
                    }
                    else//有快取
                    {
                        NullHeroCache1 = NullHeroCache1.Clone();
                    }
                    NullHeroCache1.Center = Pos;
                    NullHeroCache1.m_DragFunc = new HeroSet.Drag(m_HeroCommonList.Drag);
                    NullHeroCache1.m_ReleaseFunc = new HeroSet.Release(m_HeroCommonList.Release);
                }
                else//超過總格數
                {
                    if(NotExpandCache1 == null)//無快取
                    {
                        NotExpandCache1 = (Instantiate(NotExpandCache) as GameObject).GetComponent<HeroSet>();
                        NotExpandCache1.transform.parent = m_HeroCommonList.m_Grid;
                        NotExpandCache1.transform.localPosition = Pos;
                    }
                    else//有快取
                    {
                        NotExpandCache1 = NotExpandCache1.Clone();
                    }
                    NotExpandCache1.Center = Pos;
                    NotExpandCache1.m_DragFunc = new HeroSet.Drag(m_HeroCommonList.Drag);
                    NotExpandCache1.m_ReleaseFunc = new HeroSet.Release(m_HeroCommonList.Release);
                }
            }
        }
        // Removes every UIButtonOffset component under the grid once the cells are built.
        foreach(UIButtonOffset j in m_HeroCommonList.m_Grid.GetComponentsInChildren<UIButtonOffset>(true))
        {
            Destroy(j);//刪除物件
        }
        // Runs one visibility pass at once so the first frame already shows placed, drawn cells.
        DragHero();//拖曳武角
    }
    /// <summary>
    /// 點選武將
    /// </summary>
    /// <param name="Hero">武將</param>
    /// <param name="NowHero">選到武將物件</param>
    private void HeroClick(DB_HERO_DATA Hero,HeroSet NowHero)
    {
        // Deselecting removes the hero at its number minus one and shifts later numbers down.
        // Example: with heroes numbered 1, 2 and 3, removing number 2 renumbers 3 to 2.
        if(NowHero.m_SelectNumber>0)//在選取清單內
        {
            int Number = NowHero.m_SelectNumber;//取得撥放號碼
            m_SelectHeros.RemoveAt(NowHero.m_SelectNumber - 1);//刪除武將清單
            NowHero.SetSelect(false, 0);//保留武角顯示
            foreach(HeroSet HeroObj in m_Heros.Values)//檢查所有武角
            {
                if(HeroObj.m_SelectNumber>Number)//比目前號碼還大
                {
                    HeroObj.SetSelect(true,HeroObj.m_SelectNumber - 1);//遞補
                }
            }
        }
        else//沒選到
        {
            // A new hero is accepted only while none is selected, so selecting a second hero does
            // nothing until the first is cleared.
            if(m_SelectHeros.Count < 1)//未選上限
            {
                int SelectNumber = m_SelectHeros.Count + 1;
                m_SelectHeros.Add(Hero);//資料加入已選取
                NowHero.SetSelect(true, SelectNumber);
            }
        }
        // Every cell's mark is refreshed against the new count and the cap.
        foreach(HeroSet HeroObj in m_Heros.Values)//檢查所有武角
        {
            HeroObj.SetMark(m_SelectHeros.Count, MAX_EXPLORE_NUMBER);
        }
        CalData();//計算already/maxexplore
        SetEnterSprite();//設定確認鈕貼圖
    }
    /// <summary>
    /// 設定已選數量 最大數量
    /// </summary>
    private void CalData()
    {
        m_SelectNumber.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.AlreadyUp_N_MaxExploreCount_M ).pString, m_SelectHeros.Count, MAX_EXPLORE_NUMBER);
    }
    /// <summary>
    /// 設定確認鈕
    /// </summary>
    private void SetEnterSprite()
    {
        // With a selection, the enter button uses its atlas material and accepts taps. With none,
        // it turns gray and its collider is disabled, so Explore cannot be started empty from the
        // button.
        if(m_SelectHeros.Count>0)//有選取武角
        {
            m_EnterBoxCollider.enabled = true;
            m_EnterSprite.material = m_EnterSprite.atlas.spriteMaterial;//原貼圖
        }   
        else//無選取武角
        {
            if(m_GrayMat==null)//材質未生成
            {
                // The gray material copies the button's current material and swaps in the
                // TELRELIN/GuiGray shader found by name.
                m_GrayMat = new Material(m_EnterSprite.material);
                m_GrayMat.shader = Shader.Find("TELRELIN/GuiGray");
            }
            
            m_EnterBoxCollider.enabled = false;
            m_EnterSprite.material = m_GrayMat;
        }
    }
    /// <summary>
    /// 武將資料過濾
    /// </summary>
    /// <param name="HeroData">武將資料</param>
    /// <param name="Hero">武將物件</param>
    /// <returns></returns>
    private bool HeroSetFilter(DB_HERO_DATA HeroData, HeroSet Hero)
    {
        // Organised is checked before exploring, so a hero that is both shows the PFull text.
        // Returns true for either state. A selected hero keeps its current mark text, and any
        // other hero has its mark cleared.
        if(HeroData.IsOrganize())//武將是否已編製
        {
            Hero.m_MarkMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.PFull ).pString;//依陣>滿的
            return true;
        }
        if(HeroData.IsExplore())//武將是否在探險中
        {
            Hero.m_MarkMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Exploring ).pString;//探險中
            return true;
        }
        if(Hero.m_SelectNumber > 0)//武將是否在已選中
        {
            return false;//直接顯示
        }
        Hero.m_MarkMsg.text = string.Empty;//顯示空白
        return false;//直接顯示
    }
    /// <summary>
    /// 武將詳細關閉
    /// </summary>
    private void HeroDetailClose()
    {
        // Returns to the hero picker rather than the main list, and re-enables the pressed cell's
        // collider and the main camera.
        m_NowScene = Scene.HERO;
        m_NowHeroDetail.m_IsDetail = false;//關閉武將詳細
        if(m_NowHeroDetail.m_EventBox != null)
        {
            m_NowHeroDetail.m_EventBox.enabled = true;//啟動碰撞
        }
        GData.m_CameraMain.gameObject.SetActive(true);
    }
    /// <summary>
    /// 探險訊息介面開啟
    /// </summary>
    private void ExploreTipShow()
    {
        // The message panel opens before the map check, so a missing or invalid map returns with
        // the panel shown but not refilled.
        m_NowScene = Scene.HERO_MSG;
        m_ExploreMsg.SetActive(true);//開啟探險訊息
        _EXPLOREMAPDATA_ ExploreMap = _GAMEDATA_<uint, _EXPLOREMAPDATA_>.GetData(m_ExploreID);//取得探險地圖資料
        if(ExploreMap == null || !ExploreMap.Valid)//檢查
            return;
        // The time discount rises 10 points per extra hero and is fixed at 50 from five heroes.
        // Example: a 3-hour map with 3 heroes gives 10800 s minus 20% = 8640 s, shown as 2 h 24
        // min. A count of 0 would give -10 and lengthen the time by 10%.
        long DiscountRate =  m_SelectHeros.Count >= 5 ? 50 : (m_SelectHeros.Count - 1) * 10;//取得折扣率
        long TotalTime = ExploreMap.ExploreTime * 3600;//原本的探險時間
        long DiscountTime = TotalTime * DiscountRate / 100;//折扣時間
        TotalTime = TotalTime - DiscountTime;//扣除折扣時間
        m_ExploreLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.WillWorkXHour_Sub_Pop_Msg_discount ).pString, CalTime(TotalTime));//設定時間
        m_ExploreMapName.text = ExploreMap.Name;//設定探險地圖名稱
        for(int i = 0; i < m_ExploreHeros.Length; i++)//設定參加武將
        {
            if(i < m_SelectHeros.Count)
            {
                m_ExploreHeros[i].gameObject.SetActive(true);//開啟武角顯示
                m_ExploreHeros[i].SetData(m_SelectHeros[i]);//設定武名
            }
            else
            {
                m_ExploreHeros[i].gameObject.SetActive(false);//關閉武角顯示
            }
        }
    }
    /// <summary>
    /// 計算探險時間
    /// </summary>
    /// <param name="TotalTime">探條總時間</param>
    /// <returns></returns>
    private string CalTime(long TotalTime)
    {
        string Str = string.Empty;
        // At an hour or more, hours and minutes are shown, or hours alone on an exact hour: 8640 s
        // gives 2 h 24 min and 7200 s gives 2 h. Below an hour only whole minutes are shown, so 90
        // s gives 1.
        if(TotalTime >= 3600 && TotalTime % 3600 != 0)
        {
            Str = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode._N_H_M_M ).pString, TotalTime / 3600 , (TotalTime % 3600)/60  );
        }
        else if(TotalTime >= 3600 && TotalTime % 3600 == 0)
        {
            Str = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode._N_H ).pString, TotalTime / 3600 );
        }
        else
        {
            Str = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode._N_M ).pString, TotalTime / 60 );
        }
        return Str;
    }
    /// <summary>
    /// 探險資訊介面關閉
    /// </summary>
    private void ExploreTipClose()
    {
        // Returns to the picker state, which is also the state Leave needs for the hero slide-out
        // in ExploreResponse.
        m_NowScene = Scene.HERO;
        m_ExploreMsg.SetActive(false);//關閉探險訊息
    }
    /// <summary>
    ///  開始探險
    /// </summary>
    private void Explore()//hero探險
    {
        if(m_MenuLock)
        {
            return;
        }
        // The lock stays set until ExploreResponse releases it. The request carries the unique id
        // of each selected hero in pick order.
        m_MenuLock = true;
        C2M_HeroExplore p_C2M_HeroExplore = new C2M_HeroExplore();
        p_C2M_HeroExplore.ExploreMapID = m_ExploreID;
        p_C2M_HeroExplore.Heros = new long[m_SelectHeros.Count];
        for(int i = 0; i < m_SelectHeros.Count; i++)
        {
            p_C2M_HeroExplore.Heros[i] = m_SelectHeros[i].uniqID;
        }
        NetworkTask.PostPacket(p_C2M_HeroExplore,this);
    }
    /// <summary>
    /// 收到探險反應
    /// </summary>
    /// <param name="ExploreMap">探險地圖資訊</param>
    public void ExploreResponse(DB_EXPLOREMAP_DATA ExploreMap)
    {
        // The lock from Explore is released first, because Leave returns at once while it is held.
        m_MenuLock = false;
        // ExploreTipClose sets the scene back to HERO, so Leave takes the hero slide-out branch.
        // On the "Back2" route that slide-out clears the selection and moves to the map's explore
        // view.
        ExploreTipClose();
        Leave("Back2");
        // The selection is still filled here, because the "Back2" route clears it only after the
        // slide-out animation. m_SelectHeros must hold at least one hero at this point.
        if(m_SelectHeros[0] != null && m_SelectHeros[0].HeroData != null)
        {
            AudioClip p_HeroClip = null;
            p_HeroClip = GData.PlayerParams.GetHeroVoiceClip( m_SelectHeros[0].HeroData.id, (int)_HERODATA_.iVoice.CWORD);
            if(p_HeroClip != null)
            {
                NGUITools.PlaySound(p_HeroClip);
            }
        }
        
    }
    /// <summary>
    /// 清除碰撞狀態 取消探險
    /// </summary>
    private void Clear()
    {
        // Empties the selection, unselects and re-marks every cell, and updates the counter and
        // the enter button to match.
        m_SelectHeros.Clear();
        foreach(HeroSet HeroObj in m_Heros.Values)//檢查所有武角
        {
            HeroObj.SetSelect(false,0);//取消選取
            HeroObj.SetMark(m_SelectHeros.Count, MAX_EXPLORE_NUMBER);//設定資料
        }
        CalData();//計算武將數量
        SetEnterSprite();//設定確定鈕
    }
    /// <summary>
    /// 武將排序視窗開啟
    /// </summary>
    private void OrderOpen()
    {
        // Registers the update and close callbacks before showing the sort panel. The scene
        // becomes ORDER, so TouchBack ignores back presses until OrderClose resets it.
        m_HeroOrder.m_UpdateFunc = new Order.Update(HeroUpdate);
        m_HeroOrder.m_CloseFunc = new Order.Close(OrderClose);
        m_HeroOrder.SetButtonSprite();
        m_HeroOrder.gameObject.SetActive(true);
        m_NowScene = Scene.ORDER;
    }
    /// <summary>
    /// 武將排序視窗關閉
    /// </summary>
    private void OrderClose()
    { 
        m_NowScene = Scene.HERO;
    }
    /// <summary>
    /// 武將資料更新
    /// </summary>
    private void HeroUpdate()
    {
        // Rebuilds the same order as LoadHero: organised or exploring heroes first, then the rest.
        List<DB_HERO_DATA> OrderHeros = new List<DB_HERO_DATA>();
        List<DB_HERO_DATA> HeroList = Filter(GData.PlayerParams.GetHeroList());////過濾武將
        List<DB_HERO_DATA> NotOrderHeros = new List<DB_HERO_DATA>();
        foreach(DB_HERO_DATA HeroData in HeroList)//區別已編與未編武將
        {
            if(HeroData.IsOrganize()||HeroData.IsExplore())
            {
                OrderHeros.Add(HeroData);
            }
            else
            {
                NotOrderHeros.Add(HeroData);
            }
        }
        OrderHeros.AddRange(NotOrderHeros);//加入未編武將
        // Cells are refreshed only when the hero count still matches the number of hero cells.
        // Enabled cells are redrawn, and disabled ones only take the new data, since DragHero
        // redraws them when they come into view.
        if(OrderHeros.Count == m_Heros.Count)//數量相同進行資料更新
        {
            for( int i = 0; i < OrderHeros.Count ; i++)
            {
                if(m_Heros[i].enabled)
                {
                    m_Heros[i].SetData(OrderHeros[i]);
                }
                else
                {
                    m_Heros[i].SetHeroData(OrderHeros[i]);
                }
            }
        }
    }
    /// <summary>
    /// 過濾武將
    /// </summary>
    /// <param name="Heros">要過濾武將</param>
    /// <returns></returns>
    private List<DB_HERO_DATA> Filter(List<DB_HERO_DATA> Heros)
    {      
        // Returns the list it is given unchanged, so the only ordering is the grouping done by the
        // callers.
        return Heros;
    }
    /// <summary>
    /// Black Mark被點到
    /// </summary>
    public void BlackMarkClick()
    {
        // Only an ended run counts. With no stored exploration, or one still running, the walking
        // character plays its click animation instead.
        bool b_IsExploreEnd = false;
        DB_EXPLOREMAP_DATA p_Explore = null;
        if(GData.PlayerParams.m_ExploreMaps.Count>0)
        {
            p_Explore = GData.PlayerParams.m_ExploreMaps.Values[0];
            if(p_Explore == null)
                return;
            if(p_Explore.IsExploreEnd(GData.ServerTime))
            {
                b_IsExploreEnd = true;
            }
        }
        // An ended run goes through the same storage checks and result request as ExploreClick,
        // using the stored run's map id.
        if (b_IsExploreEnd)
        {
            if(m_MenuLock)
            {
                return;
            }
            m_MenuLock = true;
            if(GData.PlayerParams.IsHeroFull())//武將欄位已滿
            {
                string l_AlertText = string.Format( _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.HeroFull ).pString, (GData.PlayerParams.m_Heros.Count - GData.PlayerParams.GetALLHeroLimit()).ToString()  );
                CommonAskWnd l_CommonAskWnd = CommonAskWnd.CreateCommonThreeChoiceWnd(l_AlertText,
                    new CommonAskWnd.Func(FenceExpandAlert), new CommonAskWnd.Func(SwitchToHeroSell), new CommonAskWnd.Func(SwitchToHeroCombine));
                l_CommonAskWnd.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Shop_Expand ).pString;
                l_CommonAskWnd.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Yes ).pString;
                l_CommonAskWnd.m_ButtonLabel[2].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Sell ).pString;
            }
			else if(GData.PlayerParams.IsItemFull())//物品欄位已滿
			{
				string l_AlertText = string.Format( _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.ItemFull ).pString, (GData.PlayerParams.GetItemList().Count - GData.PlayerParams.GetALLItemLimit()).ToString()  );
				CommonAskWnd l_CommonAskWnd = CommonAskWnd.CreateCommonYesNoWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Alert ).pString,
				l_AlertText, new CommonAskWnd.Func(SwitchToShop), new CommonAskWnd.Func(SwitchToItemSell));
                l_CommonAskWnd.m_ExitFunc = new CommonAskWnd.Func(IsOK);
                l_CommonAskWnd.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Shop_Expand ).pString;
                l_CommonAskWnd.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Yes ).pString;
			}
            else
            {
                C2M_GetExploreResult p_C2M_GetExploreResult = new C2M_GetExploreResult();
		        p_C2M_GetExploreResult.ExploreMapID = p_Explore.ExploreID;
		        NetworkTask.PostPacket(p_C2M_GetExploreResult,this);
            }
        }
        else
        {
            m_SDs.ClickAnim();
        }
    }
    /// <summary>
    /// 加速探險
    /// </summary>
    public void ClickAcceExplore()
    {
        DB_EXPLOREMAP_DATA p_Explore = null;
        if(GData.PlayerParams.m_ExploreMaps.Count>0)
        {
            p_Explore = GData.PlayerParams.m_ExploreMaps.Values[0];
            if(p_Explore == null)
                return;
            // m_ExploreID is set from the stored run so AddOK posts for this map.
            m_ExploreID = p_Explore.ExploreID;
            if(p_Explore.IsExploreEnd(GData.ServerTime))//探險結束
            {
                if(m_MenuLock)
                {
                    return;
                }
                m_MenuLock = true;
                if(GData.PlayerParams.IsHeroFull())//武將欄位已滿
                {
                    string l_AlertText = string.Format( _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.HeroFull ).pString, (GData.PlayerParams.m_Heros.Count - GData.PlayerParams.GetALLHeroLimit()).ToString()  );
                    CommonAskWnd l_CommonAskWnd = CommonAskWnd.CreateCommonThreeChoiceWnd(l_AlertText,
                        new CommonAskWnd.Func(FenceExpandAlert), new CommonAskWnd.Func(SwitchToHeroSell), new CommonAskWnd.Func(SwitchToHeroCombine));
                    l_CommonAskWnd.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Shop_Expand ).pString;
                    l_CommonAskWnd.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Yes ).pString;
                    l_CommonAskWnd.m_ButtonLabel[2].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Sell ).pString;
                }
			    else if(GData.PlayerParams.IsItemFull())//物品欄位已滿
			    {
				    string l_AlertText = string.Format( _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.ItemFull ).pString,
                        (GData.PlayerParams.GetItemList().Count - GData.PlayerParams.GetALLItemLimit()).ToString()  );
				    CommonAskWnd l_CommonAskWnd = CommonAskWnd.CreateCommonYesNoWnd( _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Alert ).pString,
					    l_AlertText, new CommonAskWnd.Func(SwitchToShop), new CommonAskWnd.Func(SwitchToItemSell));
                    l_CommonAskWnd.m_ExitFunc = new CommonAskWnd.Func(IsOK);
                    l_CommonAskWnd.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Shop_Expand ).pString;
                    l_CommonAskWnd.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.Yes ).pString;
                }
                else
                {
                    C2M_GetExploreResult p_C2M_GetExploreResult = new C2M_GetExploreResult();
		            p_C2M_GetExploreResult.ExploreMapID = p_Explore.ExploreID;
		            NetworkTask.PostPacket(p_C2M_GetExploreResult,this);
                }
                return;
            }
            _EXPLOREMAPDATA_ p_ExploreMap = _GAMEDATA_<uint, _EXPLOREMAPDATA_>.GetData(p_Explore.ExploreID);
            if(p_ExploreMap==null)//資料檢查
            {
                return;
            }
            long DiscountHour = 0;
            TimeSpan RemainingTime = new DateTime(p_Explore.EndTime) - GData.ServerTime;
            // Hours.Hours is only the hour part of the remaining time, without days. Each full
            // hour already passed, minus one, takes 10 points off uQuickPoint. Example: an 8-hour
            // map with 5 h 30 min left gives (8 - 5 - 1) × 10 = 20 off, so a uQuickPoint of 100
            // costs 80.
            DiscountHour = (p_ExploreMap.ExploreTime - RemainingTime.Hours - 1 )* 10 ;
            long ExploreHour = p_ExploreMap.uQuickPoint - DiscountHour;
            // When points plus free points cannot cover the cost, a notice returns through
            // AddCancel. Otherwise a confirm dialog leads to AddOK or AddCancel. Neither path
            // takes the lock.
            if(ExploreHour > GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint())//計算點數是否足夠
            {
                m_NowScene = Scene.TIP;
			    CommonAskWnd.CreateCommonAskWnd(string.Empty,  _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.ItemCountNotEnough ).pString, new CommonAskWnd.Func(AddCancel), new CommonAskWnd.Func(AddCancel));
                return;
            }
            m_NowScene = Scene.TIP;
		    CommonAskWnd.CreateCommonYesNoWndWithNoTitle(string.Format( _GAMEDATA_<uint, _STRINGDATA_>.GetData( (uint)eTextCode.CanFinishByConsumePoint ).pString, ExploreHour),
            new CommonAskWnd.Func(AddOK), new CommonAskWnd.Func(AddCancel));
        }
    }
    /// <summary>
    /// 武將後景開啟效果
    /// </summary>
    /// <returns></returns>
    private IEnumerator HeroOpenEffect()
    {
        // Slides the title in from 750 units left and the list in from 750 units right over
        // m_MoveSpeed seconds, then snaps both to their stored positions.
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);//移動距離
        Vector3 MenuMoveDis = new Vector3(750, 0, 0);//移動距離
        float StartTime = Time.time;//起始時間
        while(Time.time - StartTime < m_MoveSpeed )
        {
            float Factor = ( Time.time - StartTime )/ m_MoveSpeed;//百分比
            m_HeroTitle.transform.position = m_HeroTitleStartPos + TitleMoveDis * (1 - Factor);
            m_HeroCommonList.gameObject.transform.position = m_HeroMenuStartPos + MenuMoveDis * (1 - Factor);
            yield return new WaitForEndOfFrame();
        }
        m_HeroTitle.transform.position = m_HeroTitleStartPos;
        m_HeroCommonList.gameObject.transform.position = m_HeroMenuStartPos;
    }
    /// <summary>
    /// 武將後景關閉效果
    /// </summary>
    /// <param name="pNextWnd">下個場景</param>
    /// <returns></returns>
    private IEnumerator HeroLeaveEffect(string pNextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);//移動距離
        Vector3 MenuMoveDis = new Vector3(750, 0, 0);//移動距離
        float StartTime = Time.time;//起始時間
        while(Time.time - StartTime < m_MoveSpeed)
        {
            float Factor = ( Time.time - StartTime )/ m_MoveSpeed;//百分比
            m_HeroTitle.transform.position = m_HeroTitleStartPos + TitleMoveDis * Factor;
            m_HeroCommonList.gameObject.transform.position = m_HeroMenuStartPos + MenuMoveDis * Factor;
            yield return new WaitForEndOfFrame();
        }
        m_HeroTitle.transform.position = m_HeroTitleStartPos + TitleMoveDis;
        m_HeroCommonList.gameObject.transform.position = m_HeroMenuStartPos + MenuMoveDis;
        // Both parts are put back and hidden before the lock is released and the route is taken.
        HeroResume();//遺跡群復原
        m_MenuLock = false;
        // "Back" clears the selection and reopens this group's list. "Explore" reopens the list
        // but keeps the selection. Any other name loads that window through the main screen and
        // destroys the whole vestiges window.
        switch(pNextWnd)
        {
        case "Back":
            Clear();//清除碰撞狀態
            Open(m_NowGroup);//啟動主場景OG
            break;
        case "Explore":
            Open(m_NowGroup);//啟動主場景OG
            break;
        // Destroy takes effect after this frame's code, so the calls that follow still run. The
        // map controller's current map id is reset because the flow goes straight to the explore
        // view.
        case "Back2":
            Clear();//清除碰撞狀態
            Destroy(this.gameObject);//目的直接跳探險地圖
            m_VestigesMapControll.ResetNowMapID();//因為目描直實跳探險地圖, MapID需要重設
            m_VestigesWndControll.Explore();
            break;
        default:
            m_VestigesWndControll.m_MainScreenControll.LoadNextWnd(pNextWnd);//啟動下個場景
            Destroy(m_VestigesWndControll.gameObject);
            break;
        }
    }
}
