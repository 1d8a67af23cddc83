/*
 * Drives the main menu of the vestiges window. It animates the menu panels in and out, shows the
 * current team's hero sprites and a rotating government banner, and hands the player off to map,
 * island, award, rank or achievement sub-controllers. Open calls Init to record rest positions and
 * push the panels off-screen, then either plays OpenEffect or, when m_NextScene names a target,
 * jumps straight to it. Every exit from the menu goes through Leave and LeaveEffect, which slide
 * the panels out, create the needed sub-controller from a Resources prefab on first use and record
 * the new m_NowScene. Back presses, scene changes, mate replies and battle events are then routed
 * by m_NowScene to the sub-controller that owns the current scene.
 */
using System.Collections;
using System.Collections.Generic;
using TELRELIN;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;
using TELRELIN.Tasks;
using TELRELIN.Tasks.Base;
using Oblefen.Tasks;
using UnityEngine;

/// <summary>
/// Sub-controllers created here are parented under this object's transform, so destroying this
/// window also destroys them.
/// </summary>
public class VestigesWndControll : MonoBehaviour
{
    public GameObject m_MainObj; // Main 
    public GameObject m_MainStory; // MainStory 
    public GameObject m_Island; // Island 
    public GameObject m_Activity; // Activity 
    public GameObject m_Story;   //故事
    public GameObject m_Award;  //未觉得的遗产
    public GameObject m_Background;  //背景
    public GameObject m_NewAward;    //未觉得遗产上的new
    public GameObject m_RankBtn;  //作为节日倒计时的父节点
    public GameObject m_GovernmentBtn;
    public UISprite m_Background2;  //未觉得遗产图片
    public UILabel m_ExploreNumber;  //屯出按钮上的提示

    /// <summary>
    /// Per-window copy of the atlas material made in Awake, so setting _AlphaTex on it leaves the
    /// atlas's shared material untouched.
    /// </summary>
    protected Material m_BackgroundMat;
    /// <summary>
    /// Rest transforms of the animated panels, captured by Init before the panels are offset.
    /// OpenEffect, LeaveEffect and Resume all measure from these values, so they are only valid
    /// after Init has run.
    /// </summary>
    private Vector3 m_MainStoryStartPos;
    private Vector3 m_IslandStartPos;
    private Vector3 m_ActivityStartPos;
    private Vector3 m_StoryStartPos;
    private Vector3 m_AwardStartScale;
    private Quaternion m_AwardStartRotation;
    [HideInInspector]
    public MainScreenControll m_MainScreenControll;
    [HideInInspector]
    public VestigesIslandControl m_VestigesIslandControl;
    [HideInInspector]
    public VestigesMapControll m_VestigesMapControll;
    [HideInInspector]
    public HeroExploreControl m_HeroExploreControl;
    [HideInInspector]
    public RankControl m_RankControl;
    /// <summary>
    /// Set while a leave animation or a rank request is in flight. Leave and Rank return early
    /// while it is set, so a second tap cannot start a second transition. LeaveEffect, RankOpen and
    /// OnTimeout clear it.
    /// </summary>
    private bool m_MenuLock;
    public float m_fMoveTimeDelta = 0.05f;
    /// <summary>
    /// Used as the duration in seconds of OpenEffect, LeaveEffect and BarAnim. Each lerp factor is
    /// elapsed time divided by this value, so 0.1 gives a tenth-of-a-second slide.
    /// </summary>
    public float m_fMoveSpeed = 0.1f;
    /// <summary>
    /// Hero sprite holders. SetSDWalk fills slots 0 to 3 from the current team, and the rest of the
    /// array is not touched here.
    /// </summary>
    public GameObject[] m_SDs = new GameObject[8];
    public GameObject m_CachedSD;
    public UISprite m_BarBackground;
    public UISprite m_BarRight;
    public Transform m_HeroTransform;
    public GameObject m_BarListObj;
    public GameObject[] m_BarBtn = new GameObject[4];
    /// <summary>
    /// True when the bar list sits at x 0; BarAnim flips it after each slide.
    /// </summary>
    private bool m_bBarOpen = true;
    /// <summary>
    /// Three left and three right shutter panels, which CloseScreenEffect slides inward and
    /// OpenScreenEffect slides back out.
    /// </summary>
    public GameObject[] m_LScreen = new GameObject[3];
    public GameObject[] m_RScreen = new GameObject[3];
    /// <summary>
    /// Index into GData.PlayerParams.m_GovernmentList.Values of the banner being shown.
    /// SetGovernment hides the banner when the index is past the end.
    /// </summary>
    private int m_nNewsIndex;
    public UISprite m_NewsSprite;
    /// <summary>
    /// Hero data for the slots shown by m_SDs. SetSDWalk replaces all eight entries with fresh
    /// objects before filling slots 0 to 3, and ChangeTeamAnim reads HeroData.pSprite from them for
    /// the active slots.
    /// </summary>
    private DB_HERO_DATA[] m_dbHeroData = new DB_HERO_DATA[8];
    public GameObject m_Opera; //右下图图文秀
    public GameObject m_News; //上新闻
    public GameObject m_Bar; //中间栏
    private Vector3 m_OperaStartPos;
    private Vector3 m_NewsStartPos;
    private Vector3 m_BarStartPos;
    /// <summary>
    /// Selected team, 0 to 5. Its four hero ids are m_Team[m_nTeamNumber * 4] to
    /// m_Team[m_nTeamNumber * 4 + 3], so team 2 uses entries 8 to 11. Init reloads it from the
    /// Leader player preference.
    /// </summary>
    private int m_nTeamNumber;
    /// <summary>
    /// True while ChangeTeamAnim runs; both team-change handlers return early while it is set.
    /// </summary>
    private bool m_bChange;
    [HideInInspector]
    public MonthLoginControl m_MonthLoginControl;
    public UISprite m_OperaIsland;
    public UISprite m_OperaBackground;
    public UISprite m_Black;
    public GameObject m_LightObj;
    public UISprite m_Light;
    public GameObject m_LightPar;
    /// <summary>
    /// Particle effect created on demand during a high-rank team change and destroyed at its end.
    /// After Destroy, Unity's null comparison reports it as null, so the next change instantiates a
    /// new one.
    /// </summary>
    private ParticleSystem m_Par;
    public IabActivityControll m_IabActivityControll;


    /// <summary>
    /// Which part of the vestiges window is active; the routing methods below switch on m_NowScene
    /// to pick a sub-controller.
    /// </summary>
    public enum Scene
    {
        MAIN,
        MAINSTORY,
        ISLAND,
        ACTIVITY,
        EXPLORE,
        AWARD,
        RANK,
    }

    /// <summary>
    /// Scene the window is in. Open sets it to MAIN, and LeaveEffect sets it to the target scene
    /// when it opens that scene's controller.
    /// </summary>
    public Scene m_NowScene;
    /// <summary>
    /// Scene to jump to on the next Open instead of showing the menu. Open dispatches MAINSTORY,
    /// ACTIVITY and EXPLORE and then resets this field to MAIN.
    /// </summary>
    public Scene m_NextScene;

    /// <summary>
    /// Runs when the component loads, before any Open, so m_Background2 draws with its own material
    /// instance for its whole lifetime. The step is skipped when no sprite is assigned.
    /// </summary>
    void Awake()
    {
        if (m_Background2 != null)
        {
            m_BackgroundMat = new Material(m_Background2.atlas.spriteMaterial);
            m_BackgroundMat.SetTexture("_AlphaTex", m_Background2.atlas.texture);

            m_Background2.material = m_BackgroundMat;
        }
    }

    //改变场景调用的方法
    public void ChangeScene(string NextWnd)
    {
        // In MAIN, the menu itself plays its slide-out through Leave. Every other scene forwards
        // the request to the sub-controller that owns it, and EXPLORE goes to the map controller
        // just like the map scenes.
        switch (m_NowScene)
        {
            case Scene.MAIN:
                {
                    Leave(NextWnd);
                }
                break;

            case Scene.MAINSTORY:
            case Scene.ACTIVITY:
            case Scene.AWARD:
                m_VestigesMapControll.ChangeScene(NextWnd);
                break;

            case Scene.ISLAND:
                m_VestigesIslandControl.ChangeScene(NextWnd);
                break;

            case Scene.EXPLORE:
                m_VestigesMapControll.ChangeScene(NextWnd);
                break;

            case Scene.RANK:
                m_RankControl.ChangeScene(NextWnd);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Back-button handling. On the main menu it calls AppQuit on the main screen, and elsewhere
    /// the owning sub-controller decides. EXPLORE goes to m_HeroExploreControl here, whereas
    /// ChangeScene sends it to the map controller.
    /// </summary>
    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                {
                    m_MainScreenControll.AppQuit();
                }
                break;

            case Scene.MAINSTORY:
            case Scene.ACTIVITY:
            case Scene.AWARD:
                m_VestigesMapControll.TouchBack();
                break;

            case Scene.ISLAND:
                m_VestigesIslandControl.TouchBack();
                break;

            case Scene.EXPLORE:
                m_HeroExploreControl.TouchBack();
                break;

            case Scene.RANK:
                m_RankControl.TouchBack();
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Forwards a mate-request reply to the point controller of the active map. For ISLAND, the
    /// island controller's own map controller is used rather than m_VestigesMapControll. MAIN and
    /// all other scenes drop the reply.
    /// </summary>
    public void RequestMateResponse(M2C_RequestMate Protocol)
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                break;

            case Scene.MAINSTORY:
            case Scene.ACTIVITY:
                m_VestigesMapControll.m_VestigesPointControll.RequesetMateResponse(Protocol);
                break;

            case Scene.ISLAND:
                m_VestigesIslandControl.m_VestigesMapControll.m_VestigesPointControll.RequesetMateResponse(Protocol);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Battle start is only routed for the map and island scenes. The null checks cover a
    /// controller that LeaveEffect has not created yet.
    /// </summary>
    public void BattleStart()
    {
        switch (m_NowScene)
        {
            case Scene.ISLAND:
                if (m_VestigesIslandControl != null)
                {
                    m_VestigesIslandControl.BattleStart();
                }
                break;

            case Scene.MAINSTORY:
            case Scene.ACTIVITY:
                if (m_VestigesMapControll != null)
                {
                    m_VestigesMapControll.BattleStart();
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Same routing as BattleStart. The server's battle result goes to the map controller for
    /// MAINSTORY and ACTIVITY, or to the island controller for ISLAND; other scenes ignore it.
    /// </summary>
    public void BattleOver(M2C_BattleResult Protocol)
    {
        switch (m_NowScene)
        {
            case Scene.MAINSTORY:
            case Scene.ACTIVITY:
                if (m_VestigesMapControll != null)
                {
                    m_VestigesMapControll.BattleOver(Protocol);
                }
                break;

            case Scene.ISLAND:
                if (m_VestigesIslandControl != null)
                {
                    m_VestigesIslandControl.BattleOver(Protocol);
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Routes a finished calculation for the given point ID using the same scene rules as
    /// BattleOver.
    /// </summary>
    public void CalculationOver(uint PointID)
    {
        switch (m_NowScene)
        {
            case Scene.MAINSTORY:
            case Scene.ACTIVITY:
                if (m_VestigesMapControll != null)
                {
                    m_VestigesMapControll.CalculationOver(PointID);
                }
                break;

            case Scene.ISLAND:
                if (m_VestigesIslandControl != null)
                {
                    m_VestigesIslandControl.CalculationOver(PointID);
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Asks the main screen to load the named window, then destroys this window. Unity destroys the
    /// object at the end of the frame, and the child sub-controllers go with it.
    /// </summary>
    public void ChangeSceneDestory(string NextWnd)
    {
        m_MainScreenControll.LoadNextWnd(NextWnd);
        Destroy(gameObject);
    }

    /// <summary>
    /// Records each panel's rest transform, then moves the panels to their hidden offsets. Main
    /// story goes up-left, island up-right, activity down-left and story down-right, 360 each way;
    /// opera moves up 700, news down 360 and bar left 360; the award shrinks by 0.9 and turns -90
    /// degrees. OpenEffect slides from exactly these offsets back to rest. If the panels are not at
    /// rest when this runs, the recorded rest positions include the offset.
    /// </summary>
    private void Init()
    {
        m_MainStoryStartPos = m_MainStory.transform.localPosition;
        m_IslandStartPos = m_Island.transform.localPosition;
        m_ActivityStartPos = m_Activity.transform.localPosition;
        m_StoryStartPos = m_Story.transform.localPosition;
        m_AwardStartScale = m_Award.transform.localScale;
        m_AwardStartRotation = m_Award.transform.localRotation;

        m_MainStory.transform.localPosition = m_MainStory.transform.localPosition + new Vector3(-360, 360, 0);
        m_Island.transform.localPosition = m_Island.transform.localPosition + new Vector3(360, 360, 0);
        m_Activity.transform.localPosition = m_Activity.transform.localPosition + new Vector3(-360, -360, 0);
        m_Story.transform.localPosition = m_Story.transform.localPosition + new Vector3(360, -360, 0);
        m_Award.transform.localScale = m_Award.transform.localScale + new Vector3(-0.9f, -0.9f, 0);
        m_Award.transform.localRotation = Quaternion.Euler(0, 0, -90);

        m_MainObj.SetActive(true);
        m_Background.SetActive(false);

        m_Opera.SetActive(true);
        m_News.SetActive(true);
        m_Bar.SetActive(true);
        m_OperaStartPos = m_Opera.transform.localPosition;
        m_NewsStartPos = m_News.transform.localPosition;
        m_BarStartPos = m_Bar.transform.localPosition;
        m_Opera.transform.localPosition = m_Opera.transform.localPosition + new Vector3(0, 700, 0);
        m_News.transform.localPosition = m_News.transform.localPosition + new Vector3(0, -360, 0);
        m_Bar.transform.localPosition = m_Bar.transform.localPosition + new Vector3(-360, 0, 0);

        // Restores the last chosen team, or 0 when the preference was never saved. SetSDWalk reads
        // this value to pick the four heroes.
        m_nTeamNumber = PlayerPrefs.GetInt("Leader", 0);

        // Hides the dimming overlay that ChangeTeamAnim shows for high-rank leaders.
        m_Black.gameObject.SetActive(false);
    }

    /// <summary>
    /// Puts every panel back at its recorded rest transform and hides the menu content, leaving the
    /// window ready for the next Init. LeaveEffect calls it after the slide-out, and Open calls it
    /// before redirecting to m_NextScene.
    /// </summary>
    private void Resume()
    {
        m_MainObj.SetActive(false);
        m_MainStory.transform.localPosition = m_MainStoryStartPos;
        m_Island.transform.localPosition = m_IslandStartPos;
        m_Activity.transform.localPosition = m_ActivityStartPos;
        m_Story.transform.localPosition = m_StoryStartPos;
        m_Award.transform.localScale = m_AwardStartScale;
        m_Award.transform.localRotation = m_AwardStartRotation;
        m_Opera.transform.localPosition = m_OperaStartPos;
        m_News.transform.localPosition = m_NewsStartPos;
        m_Bar.transform.localPosition = m_BarStartPos;

        m_Opera.SetActive(false);
        m_News.SetActive(false);
        m_Bar.SetActive(false);
    }

    //打开可视化窗口
    public void Open()
    {
        // The scene is reset before Init, so the routing methods treat the window as the menu
        // while it animates in.
        m_NowScene = Scene.MAIN;
        Init();

        // Picks a banner and builds the team display before the panels move, so both are already
        // filled when they appear.
        GovernmentRandom();
        SetSDWalk();

        // The marker is hidden first because UpdateAwards only ever switches it on, so it ends up
        // reflecting the current award count.
        m_NewAward.SetActive(false);
        UpdateAwards();
        // A pending m_NextScene skips the intro. Resume hides the menu, and the matching click
        // method starts LeaveEffect straight to that scene. Those methods go through Leave, so
        // nothing happens if m_MenuLock is still set. m_NextScene is then cleared so the following
        // Open shows the menu normally.
        if (m_NextScene != Scene.MAIN)
        {
            Resume();
            switch (m_NextScene)
            {
                case Scene.MAINSTORY:
                    MainStory();
                    break;
                case Scene.ACTIVITY:
                    Activity();
                    break;
                case Scene.EXPLORE:
                    Explore();
                    break;
                default:
                    break;
            }
            m_NextScene = Scene.MAIN;
        }
        else
        {
            // Normal path: the panels slide in from the offsets set by Init, and OpenEffect then
            // checks for a pending battle return.
            StartCoroutine(OpenEffect());
        }
    }

    /// <summary>
    /// Shows the banner at m_nNewsIndex. An index past the end gives no data and hides the sprite,
    /// as does an entry whose pUrl contains SWITCH. Otherwise the government atlas is loaded and
    /// the sprite named after uPic is used. When the atlas lacks that sprite it falls back to the
    /// sprite named 1; for example, uPic 12 with no sprite 12 shows sprite 1.
    /// </summary>
    public void SetGovernment()
    {
        M2C_DB_GOVERNMENT_DATA Data = m_nNewsIndex < GData.PlayerParams.m_GovernmentList.Count ? GData.PlayerParams.m_GovernmentList.Values[m_nNewsIndex] : null;
        if (Data == null || Data.pUrl.Contains("SWITCH"))
        {
            m_NewsSprite.gameObject.SetActive(false);
        }
        else
        {
            m_NewsSprite.gameObject.SetActive(true);
            m_NewsSprite.atlas = GData.dataLoadManager.LoadObject("Data/government/government").GetComponent<UIAtlas>();
            if (m_NewsSprite.atlas.GetSprite(Data.uPic.ToString()) != null)
            {
                m_NewsSprite.spriteName = Data.uPic.ToString();
            }
            else
            {
                m_NewsSprite.spriteName = "1";
            }
        }
    }
	 
	
    //离开场景的方法
    private void Leave(string NextWnd)
    {
        // Leave is the single entry into LeaveEffect; the lock stops repeated taps from stacking
        // several slide-outs and scene loads.
        if (m_MenuLock)
            return;
        m_MenuLock = true;

        StartCoroutine(LeaveEffect(NextWnd));
    }


    //点击主线
    private void MainStory()
    {
        // The string passed to Leave must match a case in LeaveEffect. Any unmatched name is
        // treated as a window for the main screen to load, and this window is destroyed.
        Leave("MainStory");
    }

    private void Island()
    {
        // The island sub-controller is created from its own prefab in LeaveEffect, separate from
        // the map controller.
        Leave("Island");
    }

    //点击活动按钮
    private void Activity()
    {
        Leave("Activity");
    }

    //屯出
    public void Explore()
    {
        // Public so other code can jump to exploring; Open also calls it when m_NextScene is
        // EXPLORE.
        Leave("Explore");


    }

    //未觉得的遗产
    private void Award()
    {
        // 支付活动打开时，关闭其他功能
        if (this.m_IabActivityControll != null && this.m_IabActivityControll.gameObject.activeInHierarchy)
        {
            // Returns without taking the menu lock, so the other buttons stay usable while the
            // purchase activity is shown.
            return;
        }

        Leave("Award");
    }

    /// <summary>
    /// Rank needs server data first. The lock is taken and a request is sent, and the window does
    /// not move until RankOpen runs. Until then every Leave call is refused.
    /// </summary>
    private void Rank()
    {
        if (m_MenuLock == true)
            return;
        m_MenuLock = true;

        C2M_GetActivityRankData C2MProtocol = new C2M_GetActivityRankData();
        NetworkTask.PostPacket(C2MProtocol, this);//异步


    }
    /// <summary>
    /// Clears the lock taken by Rank before calling Leave, which would otherwise return immediately
    /// because the lock is still set.
    /// </summary>
    public void RankOpen()
    {
        m_MenuLock = false;
        Leave("Rank");
    }

    /// <summary>
    /// Releases the lock taken by Rank, so the menu becomes usable again when no rank data arrives.
    /// </summary>
    private void OnTimeout()
    {
        m_MenuLock = false;
    }

    /// <summary>
    /// When the main screen reports a battle, reopens the scene that owns the battle point, chosen
    /// by the point's group. Groups of 10001 and up go to the island, 1001 to 10000 to activity,
    /// and 101 to 1000 to the main story; for example, group 1500 opens Activity. Lower groups or
    /// unknown points leave the menu showing.
    /// </summary>
    private void CheckBattle()
    {
        if (m_MainScreenControll.m_IsBattle)
        {
            _POINTDATA_ Data = _GAMEDATA_<uint, _POINTDATA_>.GetData(m_MainScreenControll.m_uBattlePoint);
            if (Data != null)
            {
                if (Data.uGroup >= 10001)
                {
                    Leave("Island");
                }
                else if (Data.uGroup >= 1001)
                {
                    Leave("Activity");
                }
                else if (Data.uGroup >= 101)
                {
                    Leave("MainStory");
                }
            }
        }
    }

    //魔神行走动作
    private void SetSDWalk()
    {
        // Data is overwritten by TryGetValue, so its initial object is never read.
        DB_HERO_DATA Data = new DB_HERO_DATA();
        // All eight entries are reset, so no hero from the previous team survives in slots the new
        // team leaves empty.
        for (int i = 0; i < m_dbHeroData.Length; i++)
        {
            m_dbHeroData[i] = new DB_HERO_DATA();
        }
        // Team slot i comes from m_Team[m_nTeamNumber * 4 + i], so with team 1, slot 3 reads entry
        // 7. A hero id not found in m_Heros hides that slot's sprite.
        for (int i = 0; i < 4; i++)
        {
            if (GData.PlayerParams.m_Heros.TryGetValue(GData.PlayerParams.m_Team[m_nTeamNumber * 4 + i], out Data))
            {
                m_dbHeroData[i] = Data;
                m_SDs[i].gameObject.SetActive(true);
                m_SDs[i].transform.parent = m_HeroTransform;
                // Rest row x is -190 + 132 * i, giving -190, -58, 74 and 206 for the four slots.
                // ChangeTeamAnim returns heroes to these same points.
                m_SDs[i].transform.localPosition = new Vector3(-190 + 132 * i, -300, -20);

                string sAtlas = Data.HeroData.pAtlas;
                string pSprite = Data.HeroData.pSprite;
                // A matching colour entry for this hero, element and rank replaces the default
                // atlas and sprite prefix.
                _COLORDATA_ ColorData = _COLORDATA_.Range(Data.heroID, Data.element, Data.rank);

                if(ColorData != null)
				{
					sAtlas = ColorData.pAtlas;
					pSprite = ColorData.pSprite;
				}

				UISprite unit = m_SDs[i].GetComponentInChildren<UISprite>();
				UISpriteAnimation spriteAnimation = m_SDs[i].GetComponentInChildren<UISpriteAnimation>();

                unit.atlas = GData.dataLoadManager.LoadObject(sAtlas).GetComponent<UIAtlas>();
                // The animation plays frames whose names start with the prefix plus fight;
                // ChangeTeamAnim switches this to wk while heroes walk.
                spriteAnimation.namePrefix = pSprite + "fight";
                spriteAnimation.enabled = true;
            }
            else
            {
                m_SDs[i].gameObject.SetActive(false);
            }
        }
        // The opera panel's island and background art follow the hero in slot 0.
        if (m_dbHeroData[0] != null && m_dbHeroData[0].HeroData != null)
        {
            m_OperaIsland.spriteName = m_dbHeroData[0].HeroData.pIsland;
            m_OperaBackground.atlas = GData.dataLoadManager.LoadObject(m_dbHeroData[0].HeroData.pMAtlas).GetComponent<UIAtlas>();
            m_OperaBackground.spriteName = m_dbHeroData[0].HeroData.pMSprite;
        }
    }

    /// <summary>
    /// Refreshes the badges that depend on player state. The new-award marker is only switched on
    /// here, and Open hides it beforehand. When the award scene is open, its controller refreshes
    /// too. The explore badge shows the count from GetExploreEnd, and its parent is hidden when the
    /// count is 0 or less.
    /// </summary>
    public void UpdateAwards()
    {
        if (GData.PlayerParams.GetAllAwardCount() > 0)
        {
            m_NewAward.SetActive(true);
        }

        if ((m_NowScene == Scene.AWARD) && (m_VestigesMapControll != null))
        {
            m_VestigesMapControll.UpdateAwards();
        }
        int Number = GData.PlayerParams.GetExploreEnd();

        if (Number > 0)
        {
            m_ExploreNumber.text = Number.ToString();
            m_ExploreNumber.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            m_ExploreNumber.transform.parent.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// NewsWnd matches no case in LeaveEffect, so the menu slides out, the main screen loads that
    /// window and this one is destroyed.
    /// </summary>
    private void NewsClick()
    {
        ChangeScene("NewsWnd");
    }

    /// <summary>
    /// Each call slides the bar the other way, based on m_bBarOpen at the moment the coroutine
    /// starts.
    /// </summary>
    private void BarClick()
    {
        StartCoroutine("BarAnim");
    }

    /// <summary>
    /// Steps back to the previous banner that is active at server time and has no SWITCH in pUrl,
    /// wrapping from index 0 to the last entry. With 5 entries and index 0, the first candidate is
    /// 4. At most 20 candidates are checked, and an empty list or no match leaves the index
    /// unchanged before SetGovernment redraws.
    /// </summary>
    private void GovernmentLeft()
    {
        int i = 0;
        int j = 0;

        i = m_nNewsIndex - 1;
        for (; ; )
        {
            j++;
            if (j > 20 || GData.PlayerParams.m_GovernmentList.Count == 0)
                break;
            if (i < 0)
            {
                i = GData.PlayerParams.m_GovernmentList.Count - 1;
            }
            if (GData.PlayerParams.m_GovernmentList.Values[i].IsActive(GData.ServerTime) == true && GData.PlayerParams.m_GovernmentList.Values[i].pUrl.Contains("SWITCH") == false)
            {
                m_nNewsIndex = i;
                break;
            }
            i--;
        }

        SetGovernment();
    }

    /// <summary>
    /// Mirror of GovernmentLeft going forward, wrapping past the last entry to 0. With 5 entries
    /// and index 4, the first candidate is 0.
    /// </summary>
    private void GovernmentRight()
    {
        int i = 0;
        int j = 0;

        i = m_nNewsIndex + 1;
        for (; ; )
        {
            j++;
            if (j > 20 || GData.PlayerParams.m_GovernmentList.Count == 0)
                break;
            if (i >= GData.PlayerParams.m_GovernmentList.Count)
            {
                i = 0;
            }
            if (GData.PlayerParams.m_GovernmentList.Values[i].IsActive(GData.ServerTime) == true && GData.PlayerParams.m_GovernmentList.Values[i].pUrl.Contains("SWITCH") == false)
            {
                m_nNewsIndex = i;
                break;
            }
            i++;
        }

        SetGovernment();
    }

    /// <summary>
    /// Starts at a random index and scans forward with the same rules and 20-candidate limit as
    /// GovernmentRight, but tests the start index itself first. Without a match, the random start
    /// index stays selected.
    /// </summary>
    private void GovernmentRandom()
    {
        int i = 0;
        int j = 0;

        m_nNewsIndex = Utility.GetRandomInt(0, GData.PlayerParams.m_GovernmentList.Count - 1);

        j = 0;
        i = m_nNewsIndex;
        for (; ; )
        {
            j++;
            if (j > 20 || GData.PlayerParams.m_GovernmentList.Count == 0)
                break;
            if (i >= GData.PlayerParams.m_GovernmentList.Count)
            {
                i = 0;
            }
            if (GData.PlayerParams.m_GovernmentList.Values[i].IsActive(GData.ServerTime) == true && GData.PlayerParams.m_GovernmentList.Values[i].pUrl.Contains("SWITCH") == false)
            {
                m_nNewsIndex = i;
                break;
            }
            i++;
        }

        SetGovernment();
    }

    //点击登陆奖励按钮
    private void MonthLoginClick()
    {
        // Only one month-login window is created at a time. The click is also ignored when the
        // player has no month-login award record, whose data is passed to the new window's Open.
        DB_AWARD_RECORD Data = null;
        if (m_MonthLoginControl != null) return;
        if (!GData.PlayerParams.m_AwardRecords.TryGetValue((byte)_AWARDDATA_.TYPE.MONTH_LOGIN, out Data)) return;
        m_MonthLoginControl = ((GameObject)GameObject.Instantiate((GameObject)Resources.Load("THSGUIEx/MainScreen/MonthLogin"))).GetComponent<MonthLoginControl>();
        if (m_MonthLoginControl != null)
        {
            // Parented under the main panel, not under this window, and given the main screen
            // reference.
            m_MonthLoginControl.transform.parent = GData.m_MainPanel.transform;
            m_MonthLoginControl.m_MainScreenControl = m_MainScreenControll;
            m_MonthLoginControl.m_ShowStempEffect = false;
            m_MonthLoginControl.Open(Data);
        }
    }

    //点击成就按钮

    private void AchievementClick()
    {
        Leave("Achievement");
    }

    private void IabClick()
    {
        // Shows a common prompt with string 3025 from the string table and no callbacks.
        CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(3025).pString, null, null);
    }

    private void MailClick()
    {
        // Goes through the MainTask's main screen controller rather than m_MainScreenControll,
        // setting RECEIVEMAIL as the next window before the friend handler runs.
        MainTask Temp_MainTask = (MainTask)GData.GetTask(TaskType.MainTask);
        Temp_MainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.RECEIVEMAIL;
        Temp_MainTask.m_MainScreenControll.FriendOnClick();
    }

    /// <summary>
    /// Ignored while a team change is animating. Searches backwards for a team whose first slot
    /// holds a known hero, wrapping from 0 to 5, so from team 0 it tries 5, then 4, and so on. Only
    /// slot 0 of each team is checked before ChangeTeamAnim plays the swap.
    /// </summary>
    private void ChangeTeamLeft()
    {
        if (m_bChange)
            return;

        int i = 0;

        i = m_nTeamNumber - 1;
        for (; ; )
        {
            if (i < 0)
            {
                i = 5;
            }
            bool bTeamHasHero = false;
            DB_HERO_DATA Hero = new DB_HERO_DATA();
            if (GData.PlayerParams.m_Heros.TryGetValue(GData.PlayerParams.m_Team[i * 4], out Hero))
            {
                bTeamHasHero = true;
            }
            if (bTeamHasHero == true)
            {
                m_nTeamNumber = i;
                break;
            }
            i--;
        }
        StartCoroutine("ChangeTeamAnim");
    }

    /// <summary>
    /// Mirror of ChangeTeamLeft going forward, wrapping from 5 to 0, so from team 5 the first
    /// candidate is 0.
    /// </summary>
    private void ChangeTeamRight()
    {
        if (m_bChange)
            return;

        int i = 0;

        i = m_nTeamNumber + 1;
        for (; ; )
        {
            if (i >= 6)
            {
                i = 0;
            }
            bool bTeamHasHero = false;
            DB_HERO_DATA Hero = new DB_HERO_DATA();
            if (GData.PlayerParams.m_Heros.TryGetValue(GData.PlayerParams.m_Team[i * 4], out Hero))
            {
                bTeamHasHero = true;
            }
            if (bTeamHasHero == true)
            {
                m_nTeamNumber = i;
                break;
            }
            i++;
        }
        StartCoroutine("ChangeTeamAnim");
    }


    /// <summary>
    /// Tapping a hero opens hero organisation through the MainTask's main screen, with HEROORGANIZE
    /// set as the next window.
    /// </summary>
    private void SDClick()
    {
        MainTask Temp_MainTask = (MainTask)GData.GetTask(TaskType.MainTask);
        Temp_MainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROORGANIZE;
        Temp_MainTask.m_MainScreenControll.HeroOnClick();
    }

    /// <summary>
    /// Plays the team swap. The old heroes walk off for 2 seconds while the shutters close,
    /// SetSDWalk loads the new team, an optional light sequence runs for a leader of rank 4 or
    /// more, the new heroes walk in, and the shutters open. m_bChange is held for the whole run.
    /// </summary>
    private IEnumerator ChangeTeamAnim()
    {
        m_bChange = true;

        bool bIsLight = false;
        int i = 0;
        float fStartTime = Time.time;

        // Heroes start from the rest row and switch to walking frames. Hidden slots are skipped,
        // since their hero data may be empty.
        for (i = 0; i < 4; i++)
        {
            m_SDs[i].transform.localPosition = new Vector3(-190 + 132 * i, -300, -20);
            if (m_SDs[i].activeInHierarchy)
            {
                UISpriteAnimation spriteAnimTmp = m_SDs[i].GetComponentInChildren<UISpriteAnimation>();
                spriteAnimTmp.namePrefix = m_dbHeroData[i].HeroData.pSprite + "wk";
            }
        }
        // The shutters close in parallel with the walk-off.
        StartCoroutine("CloseScreenEffect");
        while ((Time.time - fStartTime) < 2.0f)
        {
            float fFactor = (Time.time - fStartTime) / 2.0f;
            for (i = 0; i < 4; i++)
            {
                // Over 2 seconds, x goes from -190 + 132 * i to -890 + 132 * i, moving each hero
                // 700 units left; after one second, slot 0 is at x -540. The y goes from 100 - 182
                // * i to 1000 - 182 * i before Utility.Clamp with 250 and 500 and the 550
                // subtraction below.
                m_SDs[i].transform.localPosition = Vector3.Lerp(new Vector3(-190 + 132 * i, 100 - 182 * i, -20), new Vector3(-890 + 132 * i, 1000 - 182 * i, -20), fFactor);
                m_SDs[i].transform.localPosition = new Vector3(m_SDs[i].transform.localPosition.x, Utility.Clamp(m_SDs[i].transform.localPosition.y, 250, 500) - 550, m_SDs[i].transform.localPosition.z);
            }
            yield return new WaitForEndOfFrame();
        }
        // Swaps in the new team while the shutters are closed. SetSDWalk sets the fight prefix,
        // which the loop below overrides with wk for walking.
        SetSDWalk();
        // The light sequence only plays when slot 0 is shown and its hero's rank is 4 or higher.
        if (m_dbHeroData[0] != null
            && m_SDs[0].gameObject.activeInHierarchy
            && m_dbHeroData[0].rank >= 4)
        {
            bIsLight = true;
        }
        for (i = 0; i < 4; i++)
        {
            // New heroes wait off to the right at x 610 + 132 * i before walking in.
            m_SDs[i].transform.localPosition = new Vector3(610 + 132 * i, -300, -20);
            if (m_SDs[i].activeInHierarchy)
            {
                UISpriteAnimation spriteAnimTmp = m_SDs[i].GetComponentInChildren<UISpriteAnimation>();
                spriteAnimTmp.namePrefix = m_dbHeroData[i].HeroData.pSprite + "wk";
            }
        }
        if (bIsLight)
        {
            m_Black.gameObject.SetActive(true);
            fStartTime = Time.time;
            while ((Time.time - fStartTime) < 0.5f)
            {
                float fFactor = (Time.time - fStartTime) / 0.5f;
                // Alpha follows the factor but stops at 0.5, which it reaches 0.25 seconds in. The
                // light object drops from y 525 to 200 over the same 0.5 seconds.
                m_Black.alpha = ((fFactor * 2 / 2 > 0.5f) ? 0.5f : fFactor * 2 / 2);
                m_LightObj.transform.localPosition = Vector3.Lerp(new Vector3(-248, 525, -10), new Vector3(-248, 200, -10), fFactor);
                yield return new WaitForEndOfFrame();
            }
            m_LightObj.transform.localPosition = new Vector3(-248, 200, -10);
            // fStartTime is not reset, so this waits out the remaining 0.3 seconds of a 0.8 second
            // total.
            while ((Time.time - fStartTime) < 0.8f)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        fStartTime = Time.time;
        while ((Time.time - fStartTime) < 3.5f)
        {
            // The factor divides by 2.8 inside a 3.5 second loop. Lerp clamps it at 1, so heroes
            // arrive at 2.8 seconds and stand still for the last 0.7. They travel from x 560 + 132
            // * i to -190 + 132 * i, the rest row's x.
            float fFactor = (Time.time - fStartTime) / 2.8f;
            for (i = 0; i < 4; i++)
            {
                m_SDs[i].transform.localPosition = Vector3.Lerp(new Vector3(560 + 132 * i, 1100 - 182 * (3 - i), -20), new Vector3(-190 + 132 * i, 0 - 182 * (3 - i), -20), fFactor);
                m_SDs[i].transform.localPosition = new Vector3(m_SDs[i].transform.localPosition.x, Utility.Clamp(m_SDs[i].transform.localPosition.y, 250, 500) - 550, m_SDs[i].transform.localPosition.z);
            }
            if ((Time.time - fStartTime) > 0 && bIsLight)
            {
                float fFactor2 = (Time.time - fStartTime) / 3.5f;
                // Creates the particle once per swap, on the first frame of this loop, under
                // m_LightPar and on its layer.
                if (m_Par == null)
                {
                    m_Par = ((GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0235/par0235"))).GetComponent<ParticleSystem>();
                    m_Par.transform.parent = m_LightPar.transform;
                    m_Par.gameObject.layer = m_LightPar.layer;
                    m_Par.transform.localPosition = new Vector3(-10, 0, 0);
                }
            }
            // After 1.15 seconds, the particle drifts from (-10, 0) to (-45, -20) and the light
            // turns to -30 degrees over the next 2 seconds, finishing at 3.15 seconds.
            if ((Time.time - fStartTime) > 1.15f && bIsLight)
            {
                float fFactor2 = (Time.time - fStartTime - 1.15f) / 2.0f;
                m_Par.transform.localPosition = Vector3.Lerp(new Vector3(-10, 0, 0), new Vector3(-45, -20, 0), fFactor2);
                m_Light.transform.localRotation = Quaternion.Lerp(Quaternion.Euler(0, 0, 00), Quaternion.Euler(0, 0, -30), fFactor2);
            }
            yield return new WaitForEndOfFrame();
        }
        // The shutters open while the heroes snap to the rest row and return to their fight
        // frames.
        StartCoroutine("OpenScreenEffect");
        for (i = 0; i < 4; i++)
        {
            m_SDs[i].transform.localPosition = new Vector3(-190 + 132 * i, -300, -20);
            if (m_SDs[i].activeInHierarchy)
            {
                UISpriteAnimation spriteAnimTmp = m_SDs[i].GetComponentInChildren<UISpriteAnimation>();
                spriteAnimTmp.namePrefix = m_dbHeroData[i].HeroData.pSprite + "fight";
            }
        }
        // Undoes the light sequence over 0.8 seconds. The particle is removed, the light object
        // rises back to y 525 and the overlay fades from 0.5 to 0. The light's rotation is then
        // reset for the next swap.
        if (bIsLight)
        {
            fStartTime = Time.time;
            if (m_Par != null)
            {
                Destroy(m_Par.gameObject);
            }
            while ((Time.time - fStartTime) < 0.8f)
            {
                float fFactor = (Time.time - fStartTime) / 0.8f;
                m_LightObj.transform.localPosition = Vector3.Lerp(new Vector3(-248, 200, -10), new Vector3(-248, 525, -10), fFactor);
                m_Black.alpha = 0.5f - fFactor / 2;
                yield return new WaitForEndOfFrame();
            }
            m_LightObj.transform.localPosition = new Vector3(-248, 525, -10);
            m_Black.gameObject.SetActive(false);
            m_Light.transform.localRotation = Quaternion.Euler(0, 0, 0);
        }
        // Only now can the team be changed again.
        m_bChange = false;
    }

    /// <summary>
    /// Slides the bar list between x 0 and -570 over m_fMoveSpeed seconds, starting from the exact
    /// end point of the current state. It then flips m_bBarOpen and swaps the background sprite to
    /// match the new state.
    /// </summary>
    private IEnumerator BarAnim()
    {
        float fStartTime = Time.time;
        if (m_bBarOpen)
        {
            m_BarListObj.transform.localPosition = new Vector3(0, 0, 0);
            while ((Time.time - fStartTime) < m_fMoveSpeed)
            {
                float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
                m_BarListObj.transform.localPosition = Vector3.Lerp(new Vector3(0, 0, 0), new Vector3(-570, 0, 0), fFactor);
                yield return new WaitForEndOfFrame();
            }
            m_BarListObj.transform.localPosition = new Vector3(-570, 0, 0);
            m_bBarOpen = false;
            m_BarBackground.spriteName = "0702";
        }
        else
        {
            m_BarListObj.transform.localPosition = new Vector3(-570, 0, 0);
            while ((Time.time - fStartTime) < m_fMoveSpeed)
            {
                float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
                m_BarListObj.transform.localPosition = Vector3.Lerp(new Vector3(-570, 0, 0), new Vector3(0, 0, 0), fFactor);
                yield return new WaitForEndOfFrame();
            }
            m_BarListObj.transform.localPosition = new Vector3(0, 0, 0);
            m_bBarOpen = true;
            m_BarBackground.spriteName = "0703";
        }
    }

    /// <summary>
    /// Waits until no DialogWnd instance exists. Then, over 0.7 seconds, it slides the three left
    /// shutters outward from x -145, -265 and -385 by 380, 260 and 140, so all reach x -525, and
    /// mirrors this on the right to x 525. The first panel on each side uses one sprite while
    /// moving and another at rest.
    /// </summary>
    private IEnumerator OpenScreenEffect()
    {
        while (DialogWnd.g_Instance != null)
        {
            yield return null;
        }
        Vector3 StartPos1 = new Vector3(-145, m_LScreen[0].transform.localPosition.y, m_LScreen[0].transform.localPosition.z);
        Vector3 StartPos2 = new Vector3(-265, m_LScreen[1].transform.localPosition.y, m_LScreen[1].transform.localPosition.z);
        Vector3 StartPos3 = new Vector3(-385, m_LScreen[2].transform.localPosition.y, m_LScreen[2].transform.localPosition.z);
        Vector3 MovDisL1 = new Vector3(-380, 0, 0);
        Vector3 MovDisL2 = new Vector3(-260, 0, 0);
        Vector3 MovDisL3 = new Vector3(-140, 0, 0);
        Vector3 StartPos4 = new Vector3(145, m_RScreen[0].transform.localPosition.y, m_RScreen[0].transform.localPosition.z);
        Vector3 StartPos5 = new Vector3(265, m_RScreen[1].transform.localPosition.y, m_RScreen[1].transform.localPosition.z);
        Vector3 StartPos6 = new Vector3(385, m_RScreen[2].transform.localPosition.y, m_RScreen[2].transform.localPosition.z);
        Vector3 MovDisR1 = new Vector3(380, 0, 0);
        Vector3 MovDisR2 = new Vector3(260, 0, 0);
        Vector3 MovDisR3 = new Vector3(140, 0, 0);
        m_LScreen[0].GetComponent<UISprite>().spriteName = "0001";
        m_RScreen[0].GetComponent<UISprite>().spriteName = "0001";
        float fStartTime = Time.time;
        while ((Time.time - fStartTime) < 0.7f)
        {
            float dTime = Time.time - fStartTime;
            float fFactor = dTime / 0.7f;
            m_LScreen[0].transform.localPosition = Vector3.Lerp(StartPos1, StartPos1 + MovDisL1, fFactor);
            m_LScreen[1].transform.localPosition = Vector3.Lerp(StartPos2, StartPos2 + MovDisL2, fFactor);
            m_LScreen[2].transform.localPosition = Vector3.Lerp(StartPos3, StartPos3 + MovDisL3, fFactor);
            m_RScreen[0].transform.localPosition = Vector3.Lerp(StartPos4, StartPos4 + MovDisR1, fFactor);
            m_RScreen[1].transform.localPosition = Vector3.Lerp(StartPos5, StartPos5 + MovDisR2, fFactor);
            m_RScreen[2].transform.localPosition = Vector3.Lerp(StartPos6, StartPos6 + MovDisR3, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_LScreen[0].transform.localPosition = new Vector3(-525, m_LScreen[0].transform.localPosition.y, m_LScreen[0].transform.localPosition.z);
        m_LScreen[1].transform.localPosition = new Vector3(-525, m_LScreen[0].transform.localPosition.y, m_LScreen[0].transform.localPosition.z);
        m_LScreen[2].transform.localPosition = new Vector3(-525, m_LScreen[0].transform.localPosition.y, m_LScreen[0].transform.localPosition.z);
        m_RScreen[0].transform.localPosition = new Vector3(525, m_RScreen[0].transform.localPosition.y, m_RScreen[0].transform.localPosition.z);
        m_RScreen[1].transform.localPosition = new Vector3(525, m_RScreen[1].transform.localPosition.y, m_RScreen[1].transform.localPosition.z);
        m_RScreen[2].transform.localPosition = new Vector3(525, m_RScreen[2].transform.localPosition.y, m_RScreen[2].transform.localPosition.z);
        m_LScreen[0].GetComponent<UISprite>().spriteName = "0002";
        m_RScreen[0].GetComponent<UISprite>().spriteName = "0002";
    }

    /// <summary>
    /// Reverse of OpenScreenEffect. Once no dialog remains, the shutters start at x -525 and 525
    /// and move inward by 380, 260 and 140 over 0.7 seconds, ending at ±145, ±265 and ±385.
    /// </summary>
    private IEnumerator CloseScreenEffect()
    {
        while (DialogWnd.g_Instance != null)
        {
            yield return null;
        }
        Vector3 StartPos1 = new Vector3(-525, m_LScreen[0].transform.localPosition.y, m_LScreen[0].transform.localPosition.z);
        Vector3 StartPos2 = new Vector3(-525, m_LScreen[1].transform.localPosition.y, m_LScreen[1].transform.localPosition.z);
        Vector3 StartPos3 = new Vector3(-525, m_LScreen[2].transform.localPosition.y, m_LScreen[2].transform.localPosition.z);
        Vector3 MovDisL1 = new Vector3(380, 0, 0);
        Vector3 MovDisL2 = new Vector3(260, 0, 0);
        Vector3 MovDisL3 = new Vector3(140, 0, 0);
        Vector3 StartPos4 = new Vector3(525, m_RScreen[0].transform.localPosition.y, m_RScreen[0].transform.localPosition.z);
        Vector3 StartPos5 = new Vector3(525, m_RScreen[1].transform.localPosition.y, m_RScreen[1].transform.localPosition.z);
        Vector3 StartPos6 = new Vector3(525, m_RScreen[2].transform.localPosition.y, m_RScreen[2].transform.localPosition.z);
        Vector3 MovDisR1 = new Vector3(-380, 0, 0);
        Vector3 MovDisR2 = new Vector3(-260, 0, 0);
        Vector3 MovDisR3 = new Vector3(-140, 0, 0);
        m_LScreen[0].GetComponent<UISprite>().spriteName = "0003";
        m_RScreen[0].GetComponent<UISprite>().spriteName = "0003";
        float fStartTime = Time.time;
        while ((Time.time - fStartTime) < 0.7f)
        {
            float dTime = Time.time - fStartTime;
            float fFactor = dTime / 0.7f;
            m_LScreen[0].transform.localPosition = Vector3.Lerp(StartPos1, StartPos1 + MovDisL1, fFactor);
            m_LScreen[1].transform.localPosition = Vector3.Lerp(StartPos2, StartPos2 + MovDisL2, fFactor);
            m_LScreen[2].transform.localPosition = Vector3.Lerp(StartPos3, StartPos3 + MovDisL3, fFactor);
            m_RScreen[0].transform.localPosition = Vector3.Lerp(StartPos4, StartPos4 + MovDisR1, fFactor);
            m_RScreen[1].transform.localPosition = Vector3.Lerp(StartPos5, StartPos5 + MovDisR2, fFactor);
            m_RScreen[2].transform.localPosition = Vector3.Lerp(StartPos6, StartPos6 + MovDisR3, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_LScreen[0].transform.localPosition = new Vector3(-145, m_LScreen[0].transform.localPosition.y, m_LScreen[0].transform.localPosition.z);
        m_LScreen[1].transform.localPosition = new Vector3(-265, m_LScreen[0].transform.localPosition.y, m_LScreen[0].transform.localPosition.z);
        m_LScreen[2].transform.localPosition = new Vector3(-385, m_LScreen[0].transform.localPosition.y, m_LScreen[0].transform.localPosition.z);
        m_RScreen[0].transform.localPosition = new Vector3(145, m_RScreen[0].transform.localPosition.y, m_RScreen[0].transform.localPosition.z);
        m_RScreen[1].transform.localPosition = new Vector3(265, m_RScreen[1].transform.localPosition.y, m_RScreen[1].transform.localPosition.z);
        m_RScreen[2].transform.localPosition = new Vector3(385, m_RScreen[2].transform.localPosition.y, m_RScreen[2].transform.localPosition.z);
        m_LScreen[0].GetComponent<UISprite>().spriteName = "0002";
        m_RScreen[0].GetComponent<UISprite>().spriteName = "0002";
    }

    /// <summary>
    /// Intro animation started by Open. It moves every panel from the offsets Init applied back to
    /// its rest transform over m_fMoveSpeed seconds, then snaps them there because the loop ends
    /// before the factor reaches 1. The award then pulses twice, growing toward scale 1.05 over
    /// 0.15 seconds and snapping back each time. Finally the transparent mark is hidden, the
    /// explore badge is refreshed, and CheckBattle may leave straight for the battle's scene.
    /// </summary>
    private IEnumerator OpenEffect()
    {
        float fStartTime = Time.time;
        while ((Time.time - fStartTime) < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_MainStory.transform.localPosition = Vector3.Lerp(m_MainStoryStartPos + new Vector3(-360, 360, 0), m_MainStoryStartPos, fFactor);
            m_Island.transform.localPosition = Vector3.Lerp(m_IslandStartPos + new Vector3(360, 360, 0), m_IslandStartPos, fFactor);
            m_Activity.transform.localPosition = Vector3.Lerp(m_ActivityStartPos + new Vector3(-360, -360, 0), m_ActivityStartPos, fFactor);
            m_Story.transform.localPosition = Vector3.Lerp(m_StoryStartPos + new Vector3(360, -360, 0), m_StoryStartPos, fFactor);
            m_Award.transform.localScale = Vector3.Lerp(m_AwardStartScale + new Vector3(-0.9f, -0.9f, 0), m_AwardStartScale, fFactor);
            m_Award.transform.localRotation = Quaternion.Lerp(Quaternion.Euler(0, 0, -90), m_AwardStartRotation, fFactor);
            m_Opera.transform.localPosition = Vector3.Lerp(m_OperaStartPos + new Vector3(0, 700, 0), m_OperaStartPos, fFactor);
            m_News.transform.localPosition = Vector3.Lerp(m_NewsStartPos + new Vector3(0, -360, 0), m_NewsStartPos, fFactor);
            m_Bar.transform.localPosition = Vector3.Lerp(m_BarStartPos + new Vector3(-360, 0, 0), m_BarStartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_MainStory.transform.localPosition = m_MainStoryStartPos;
        m_Island.transform.localPosition = m_IslandStartPos;
        m_Activity.transform.localPosition = m_ActivityStartPos;
        m_Story.transform.localPosition = m_StoryStartPos;
        m_Award.transform.localScale = m_AwardStartScale;
        m_Award.transform.localRotation = m_AwardStartRotation;
        m_Opera.transform.localPosition = m_OperaStartPos;
        m_News.transform.localPosition = m_NewsStartPos;
        m_Bar.transform.localPosition = m_BarStartPos;

        for (int i = 0; i < 2; i++)
        {
            fStartTime = Time.time;
            while ((Time.time - fStartTime) < 0.15f)
            {
                float fFactor = (Time.time - fStartTime) / 0.15f;
                m_Award.transform.localScale = Vector3.Lerp(m_AwardStartScale, new Vector3(1.05f, 1.05f, 0), fFactor);
                yield return new WaitForEndOfFrame();
            }
            m_Award.transform.localScale = m_AwardStartScale;
        }
        // Hidden only after the intro has finished.
        m_MainScreenControll.TransparentMark.SetActive(false);
        int Number = GData.PlayerParams.GetExploreEnd();

        if (Number > 0)
        {
            m_ExploreNumber.text = Number.ToString();
            m_ExploreNumber.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            m_ExploreNumber.transform.parent.gameObject.SetActive(false);
        }

        CheckBattle();
    }

    /// <summary>
    /// Shows the new-award marker and grows its parent from scale 0.1 by 0.1 on each of 10 frames,
    /// ending at 1.1. The z scale is copied from the marker itself, not from the parent.
    /// </summary>
    private IEnumerator ShowNew()
    {
        m_NewAward.transform.parent.transform.localScale = new Vector3(0.1f, 0.1f, m_NewAward.transform.localScale.z);
        m_NewAward.SetActive(true);
        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForEndOfFrame();
            m_NewAward.transform.parent.transform.localScale = m_NewAward.transform.parent.transform.localScale + new Vector3(0.1f, 0.1f, 0);
        }
    }

    /// <summary>
    /// Slide-out counterpart of OpenEffect, followed by the scene switch. After the panels reach
    /// their offsets, Resume hides the menu and restores rest transforms, and the lock is released
    /// before the target opens.
    /// </summary>
    private IEnumerator LeaveEffect(string NextWnd)
    {
        float fStartTime = Time.time;
        while ((Time.time - fStartTime) < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_MainStory.transform.localPosition = Vector3.Lerp(m_MainStoryStartPos, m_MainStoryStartPos + new Vector3(-360, 360, 0), fFactor);
            m_Island.transform.localPosition = Vector3.Lerp(m_IslandStartPos, m_IslandStartPos + new Vector3(360, 360, 0), fFactor);
            m_Activity.transform.localPosition = Vector3.Lerp(m_ActivityStartPos, m_ActivityStartPos + new Vector3(-360, -360, 0), fFactor);
            m_Story.transform.localPosition = Vector3.Lerp(m_StoryStartPos, m_StoryStartPos + new Vector3(360, -360, 0), fFactor);
            m_Award.transform.localScale = Vector3.Lerp(m_AwardStartScale, m_AwardStartScale + new Vector3(-0.9f, -0.9f, 0), fFactor);
            m_Award.transform.localRotation = Quaternion.Lerp(Quaternion.Euler(0, 0, -90), m_AwardStartRotation, fFactor);
            m_Opera.transform.localPosition = Vector3.Lerp(m_OperaStartPos, m_OperaStartPos + new Vector3(0, 700, 0), fFactor);
            m_News.transform.localPosition = Vector3.Lerp(m_NewsStartPos, m_NewsStartPos + new Vector3(0, -360, 0), fFactor);
            m_Bar.transform.localPosition = Vector3.Lerp(m_BarStartPos, m_BarStartPos + new Vector3(-360, 0, 0), fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_MainStory.transform.localPosition = m_MainStoryStartPos + new Vector3(-360, 360, 0);
        m_Island.transform.localPosition = m_IslandStartPos + new Vector3(360, 360, 0);
        m_Activity.transform.localPosition = m_ActivityStartPos + new Vector3(-360, -360, 0);
        m_Story.transform.localPosition = m_StoryStartPos + new Vector3(360, -360, 0);
        m_Award.transform.localScale = m_AwardStartScale + new Vector3(-0.9f, -0.9f, 0);
        m_Award.transform.localRotation = Quaternion.Euler(0, 0, -90);
        m_Opera.transform.localPosition = m_OperaStartPos + new Vector3(0, 700, 0);
        m_News.transform.localPosition = m_NewsStartPos + new Vector3(0, -360, 0);
        m_Bar.transform.localPosition = m_BarStartPos + new Vector3(-360, 0, 0);

        Resume();
        
        m_MenuLock = false;
        // Each known target creates its controller from a Resources prefab on first use, parents
        // it under this window, gives it a back reference, shows the background and opens it.
        // m_bNeedUnloadAssets is set on the main screen each time.
        switch (NextWnd)
        {
            case "MainStory":
                m_NowScene = Scene.MAINSTORY;
                if (m_VestigesMapControll == null)
                {
                    m_VestigesMapControll = ((GameObject)GameObject.Instantiate((GameObject)Resources.Load("THSGUIEx/VestigesWnd/VES_MAP"))).GetComponent<VestigesMapControll>();
                    m_VestigesMapControll.gameObject.transform.parent = gameObject.transform;
                    m_VestigesMapControll.m_VestigesWndControll = this;
                }
                m_Background.SetActive(true);
                // Activity, Explore and Award open the map controller the same way, passing 1001,
                // 7001 and 1 instead of 101.
                m_VestigesMapControll.Open(101, 101);
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                m_MainScreenControll.TransparentMark.SetActive(false);
                break;

            case "Island":
                m_NowScene = Scene.ISLAND;
                if (m_VestigesIslandControl == null)
                {
                    m_VestigesIslandControl = ((GameObject)GameObject.Instantiate((GameObject)Resources.Load("THSGUIEx/VestigesWnd/VES_ISLAND"))).GetComponent<VestigesIslandControl>();
                    m_VestigesIslandControl.gameObject.transform.parent = gameObject.transform;
                    m_VestigesIslandControl.m_VestigesWndControll = this;
                }
                m_Background.SetActive(true);
                // The island controller's Open takes a single value, and the transparent mark is
                // left unchanged here, unlike the map cases.
                m_VestigesIslandControl.Open(10001);
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                break;

            case "Activity":
                m_NowScene = Scene.ACTIVITY;
                if (m_VestigesMapControll == null)
                {
                    m_VestigesMapControll = ((GameObject)GameObject.Instantiate((GameObject)Resources.Load("THSGUIEx/VestigesWnd/VES_MAP"))).GetComponent<VestigesMapControll>();
                    m_VestigesMapControll.gameObject.transform.parent = gameObject.transform;
                    m_VestigesMapControll.m_VestigesWndControll = this;
                }
                m_Background.SetActive(true);
                m_VestigesMapControll.Open(1001, 1001);
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                m_MainScreenControll.TransparentMark.SetActive(false);
                break;

            case "Explore":
                m_NowScene = Scene.EXPLORE;
                if (m_VestigesMapControll == null)
                {
                    m_VestigesMapControll = ((GameObject)GameObject.Instantiate((GameObject)Resources.Load("THSGUIEx/VestigesWnd/VES_MAP"))).GetComponent<VestigesMapControll>();
                    m_VestigesMapControll.gameObject.transform.parent = gameObject.transform;
                    m_VestigesMapControll.m_VestigesWndControll = this;
                }
                m_Background.SetActive(true);
                m_VestigesMapControll.Open(7001, 7001);
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                m_MainScreenControll.TransparentMark.SetActive(false);
                break;

            case "Award":
                m_NowScene = Scene.AWARD;
                if (m_VestigesMapControll == null)
                {
                    // Shares the m_VestigesMapControll field with the map cases, so the VES_AWARD
                    // prefab is only loaded when that field is still null.
                    m_VestigesMapControll = ((GameObject)GameObject.Instantiate((GameObject)Resources.Load("THSGUIEx/VestigesWnd/VES_AWARD"))).GetComponent<VestigesMapControll>();
                    m_VestigesMapControll.gameObject.transform.parent = gameObject.transform;
                    m_VestigesMapControll.m_VestigesWndControll = this;
                }
                m_Background.SetActive(true);
                m_VestigesMapControll.Open(1, 1);
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                break;

            case "Rank":
                {
                    // The rank controller is also given the main screen reference, which the map
                    // controllers do not receive here.
                    m_NowScene = Scene.RANK;
                    if(m_RankControl==null)
                    {
                        m_RankControl=((GameObject)GameObject.Instantiate((GameObject)Resources.Load("THSGUIEx/VestigesWnd/VES_RANK"))).GetComponent<RankControl>();
                        m_RankControl.transform.parent=this.gameObject.transform;
                        m_RankControl.m_VestigesWndControll=this;
                        m_RankControl.m_MainScreenControll=m_MainScreenControll;
                    }
                    m_Background.SetActive(true);
                    m_RankControl.Open();
                    m_MainScreenControll.m_bNeedUnloadAssets=true;
                }
                break;
            case "Achievement":
                // Achievement runs in the ACTIVITY scene on the map controller. Its m_NextScene is
                // set to ACHIEVEMENT before Open, which is called with 1001 as for Activity.
                m_NowScene = Scene.ACTIVITY;
                if (m_VestigesMapControll == null)
                {
                    m_VestigesMapControll = ((GameObject)GameObject.Instantiate((GameObject)Resources.Load("THSGUIEx/VestigesWnd/VES_MAP"))).GetComponent<VestigesMapControll>();
                    m_VestigesMapControll.gameObject.transform.parent = gameObject.transform;
                    m_VestigesMapControll.m_VestigesWndControll = this;
                }
                m_Background.SetActive(true);
                m_VestigesMapControll.m_NextScene = VestigesMapControll.Scene.ACHIEVEMENT;
                m_VestigesMapControll.Open(1001, 1001);
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                m_MainScreenControll.TransparentMark.SetActive(false);
                break;
            default:
                // Any other name leaves the vestiges window entirely: the main screen loads that
                // window and this object is destroyed, as in ChangeSceneDestory.
                m_MainScreenControll.LoadNextWnd(NextWnd);
                Destroy(gameObject);
                break;
        }
    }
}
