/*
 * Runs the main menu screen. Start picks the first view: a create-hero tutorial, the vestiges view
 * when a battle window exists, or the news view. It then posts a batch of start-up requests and
 * starts music. The top bar is filled from GData.PlayerParams: Update refreshes energy and the
 * award badge once per real second, and LoadSelfData or UpdatePlayer refresh it in full. Switching
 * views goes through CallLeave, which calls ChangeScene on every live sub-window controller, or
 * calls LoadNextWnd itself when none exists. LoadNextWnd sets m_NowWnd, wires the controller and
 * hands over any pending m_NextWnd. Server responses for battles, expansions and month login are
 * passed to whichever controller field is non-null.
 */
using UnityEngine;
using System;
using System.Text;
using FY.GameData;
using TELRELIN.Tasks.Base;
using System.Linq;
using TELRELIN.Network;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;


public partial class MainScreenControll : MonoBehaviour
{
    /// <summary>
    /// Names the top-level view held in m_NowWnd, which TouchBack and DestroyNowWnd switch on.
    /// BATTLE_AWARD has no case in either switch, so it reaches TouchBack's default (AppQuit) and
    /// destroys nothing in DestroyNowWnd.
    /// </summary>
    public enum Wnd
    {
        NEWS,
        VESTIGES,
        STORY,
        FRIEND,
        SHOP,
        SET,
        BATTLE,
        HERO,
        DRAW,
        BATTLE_AWARD,
    }

    /// <summary>
    /// A pending sub-scene request. LoadNextWnd reads it when the matching view loads, passes it on
    /// as that controller's next scene and usually resets it to NONE. While it is not NONE, the
    /// first-visit tutorials for vestiges, hero, shop and friend views are not created.
    /// </summary>
    public enum NextWnd
    {
        NONE,
        HEROSELL,
        HEROCOMBINE,
        ITEMSELL,
        REPUTATION_DRAW,
        POINT_DRAW,
        SPECAIL_DRAW,
        HEROLIST,
        VESTIGER_MAINSTORY,
        VESTIGER_ACTIVITY,
        VESTIGER_EXPLORE,
        FRIENDLIST,
        RECEIVEMAIL,
        HEROORGANIZE,
        BUYPOINT,
    }

    public UILabel m_MainName;
    public UILabel m_MainLevel;
    public UILabel m_MainCystal;
    public UILabel m_MainReputation;
    public UILabel m_MainPoint;
    public UILabel m_MainEnergy;
    public UILabel m_MainAddTime;
    public UILabel m_MainNextExp;
    public UILabel m_Marquee;
    public UISprite m_MainEnergyBar;
    public UISprite m_MainExpBar;
    public UISprite m_MainTypeIcon;
    public UISprite m_MainLeaderIcon;
    public UISprite m_MainLeaderTypeIcon;
    public UISprite m_MainLeaderElementIcon;
    public UISprite m_MainLeaderRankFrame;
    public UILabel m_MainLeaderLevel;
    public UILabel m_MainLeaderRank;
    /// <summary>
    /// Set while the quit confirmation is on screen, so repeated back presses don't stack dialogs;
    /// only IsCancle clears it.
    /// </summary>
    private bool m_IsShowTip = false;

    public GameObject TransparentMark;

    /// <summary>
    /// Set in Start when the screen opens with a battle window present; m_uBattlePoint then holds
    /// that battle's point id.
    /// </summary>
    public bool m_IsBattle = false;
    public uint m_ActivityBattleID = 0;
    public uint m_uBattlePoint = 0;

    /// <summary>
    /// Real-time stamp of the last once-per-second refresh in Update. realtimeSinceStartup ignores
    /// Time.timeScale, so the countdown keeps ticking when the game is paused.
    /// </summary>
    private float m_fRsLastUpdateTime;

    /// <summary>
    /// Last instantiated view root. LoadNextWnd overwrites it; views are destroyed through the
    /// controller fields in DestroyNowWnd.
    /// </summary>
    private GameObject m_NowWndObj;

    public FriendWndControll m_FriendWndControll;

    public VestigesWndControll m_VestigesWndControll;

    public BattleWnd m_BattleWnd;

    public ShopWndControll m_ShopWndControll;

    public SetWndControll m_SetWndControll;

    public NewsControl m_NewsControl;

    public HeroWndControl m_HeroWndControl;

    public DrawWndControl m_DrawWndControl;

    public MonthLoginControl m_MonthLoginControl;

    public bool m_IsWin;

    /// <summary>
    /// Server time at which the daily 03:00 check was last reset. Start sets it, ChangeOK moves it
    /// forward, and CheckTime compares it against today's 03:00.
    /// </summary>
    private DateTime m_ChangeTime = new DateTime();
    /// <summary>
    /// The open daily-reset dialog. While this is non-null, CheckTime creates no further dialog and
    /// goes straight to CheckMonthLogin.
    /// </summary>
    private CommonAskWnd m_ChangeTimeAsk;

    /// <summary>
    /// Static handle to the screen, assigned in Awake; if several instances awake, the last one
    /// wins.
    /// </summary>
    static public MainScreenControll g_Instance;

    /// <summary>
    /// One-shot request. The next LoadNextWnd clears it, then unloads unused resources and forces a
    /// GC.
    /// </summary>
    public bool m_bNeedUnloadAssets;

    /// <summary>
    /// Deferred full refresh. Callers set it, and the next Update runs LoadSelfData and clears it,
    /// so many requests within one frame cost one refresh.
    /// </summary>
    public bool m_NeedLoadSelfData;

    public UILabel m_NewFriend;

    public UISprite m_NewFriendIcon;

    private int m_NewsCount;

    public UILabel m_NewAward;

    public UISprite m_NewAwardIcon;

    /// <summary>
    /// Award count cached by SetNewAwardIcon. Update adds the live GetExploreEnd value to it each
    /// second, so the badge follows finished explorations without recomputing awards.
    /// </summary>
    private int m_NowAwardNumber;

    /// <summary>
    /// Full-length X scales of the exp and energy bars. Both bars are later scaled as a fraction of
    /// these: a start of 200 and energy 30/60 gives 100.
    /// </summary>
    private float m_fExpBarStartScale;
    private float m_fEnergyBarStartScale;

    public Wnd m_NowWnd;

    public NextWnd m_NextWnd;

    void Awake()
    {
        g_Instance = this;

        // Read in Awake, before any refresh resizes the bars. Reading them after a resize would
        // make every later fill relative to an already shrunk bar.
        m_fExpBarStartScale = m_MainExpBar.transform.localScale.x;
        m_fEnergyBarStartScale = m_MainEnergyBar.transform.localScale.x;

    }

    void Start()
    {
        GData.ReleaseTask(TaskType.TitleTask);

        // Baseline for the throttle in Update, so the first periodic refresh comes one second
        // after Start.
        m_fRsLastUpdateTime = Time.realtimeSinceStartup;

        // Hidden at start. CallLeave shows it while a sub-window is handling a scene change.
        TransparentMark.SetActive(false);

        // A zero flag bit means the create-hero tutorial is not done. Only the tutorial window is
        // created, no view is loaded, and the requests below are still posted.
        if ((GData.PlayerParams.m_uFlag & (uint)(TutorialWnd.FlagID.TUT_CREATEHERO)) == 0) // 新手引導
        {
            TutorialWnd.CreateTutorialWnd((uint)TutorialWnd.FlagID.TUT_CREATEHERO);
        }
        else if (m_BattleWnd != null) // 有過引導則進入建築物或戰鬥畫面
        {
            // A battle window is present, so the vestiges prefab is instantiated directly rather
            // than through LoadNextWnd. That skips its first-visit tutorial, and m_NowWnd stays
            // BATTLE, so Escape is routed to m_BattleWnd.TouchBack.
            Debug.Log("m_BattleWnd");
			// 戰鬥
            m_IsBattle = true;

            // Keeps the battle's point id from the battle window's point data.
            m_uBattlePoint = m_BattleWnd.m_PointData.id;

            m_NowWndObj = GameObject.Instantiate(Resources.Load("THSGUIEx/VestigesWnd/VestigesWnd")) as GameObject;
            m_NowWndObj.transform.parent = this.transform;
            m_VestigesWndControll = m_NowWndObj.GetComponent<VestigesWndControll>();
            m_VestigesWndControll.m_MainScreenControll = this;
            m_VestigesWndControll.Open();

            m_NowWnd = Wnd.BATTLE;
        }
        else
        {
            Debug.Log("NewsWnd");
            // 建築物
            LoadNextWnd("NewsWnd");
        }

        /* 發送各種請求 */
        // 待領取獎勵
        C2M_GetAward thGetAward = new C2M_GetAward();
        // These six requests are posted on every path above, including the tutorial path. Their
        // replies are handled outside this method.
        NetworkTask thGetAwardTask = NetworkTask.PostPacket(thGetAward);

        // 信件
        C2M_GetNotifyData thGetNotify = new C2M_GetNotifyData();
        NetworkTask thGetNotifyTask = NetworkTask.PostPacket(thGetNotify);

        // 自身資料
        C2M_SelfMember thSelfMember = new C2M_SelfMember();
        NetworkTask thSelfMemberTask = NetworkTask.PostPacket(thSelfMember);

        //ROE定時活動
        C2M_GetActivity thGetActivityData = new C2M_GetActivity();
        NetworkTask thGetActivityTask = NetworkTask.PostPacket(thGetActivityData);

        C2M_PointRecord thGetPointRecordData = new C2M_PointRecord();
        NetworkTask thGetPointRecordTask = NetworkTask.PostPacket(thGetPointRecordData);

        C2M_AwardRecord thGetAwardRecordData = new C2M_AwardRecord();
        NetworkTask thGetAwardRecordTask = NetworkTask.PostPacket(thGetAwardRecordData);

        // 取得中文化文字
        if (Switching.g_Instance != null) 
            Switching.g_Instance.StartCoroutine(Switching.g_Instance.Co());

        OnMusic();

        // Starts the reset window at the current server time, so CheckTime only prompts after
        // server time crosses the next 03:00.
        m_ChangeTime = GData.ServerTime;
        CheckMonthLogin();
        GetLoginVoice();
    }

    private void GetLoginVoice()
    {
        // Plays voice slot 2 of the current leader hero, if the leader and its hero data exist and
        // the clip loads.
        DB_HERO_DATA thHero = GData.PlayerParams.GetLeader();
        if (thHero != null && thHero.HeroData != null)
        {
            AudioClip thAudio = GData.PlayerParams.GetHeroVoiceClip(thHero.HeroData.id, 2);
            if(thAudio != null) NGUITools.PlaySound(thAudio);
        }
    }

    public void OnMusic()
    {
        // A stored value of 0 turns music off; when the key is missing it defaults to 1. Otherwise
        // the first overlay that is active in the hierarchy and enabled picks its own track,
        // checked in the order calculation, dialog, battle, draw animation, so a dialog shown over
        // a battle plays the dialog's music. With no such overlay, the main screen track plays.
        if (PlayerPrefs.GetInt("SystemMusic", 1) == 0)
        {
            NGUITools.PlayMusic(null);
        }
        else if (CalculationWnd.g_Instance != null &&
            CalculationWnd.g_Instance.gameObject.activeInHierarchy &&
            CalculationWnd.g_Instance.enabled) // 戰鬥計算
        {
            CalculationWnd.g_Instance.OnMusic();
        }
        else if (DialogWnd.g_Instance != null &&
            DialogWnd.g_Instance.gameObject.activeInHierarchy &&
            DialogWnd.g_Instance.enabled) // 對話
        {
            DialogWnd.g_Instance.OnMusic();
        }
        else if (m_BattleWnd != null &&
            m_BattleWnd.gameObject.activeInHierarchy &&
            m_BattleWnd.enabled) // 戰鬥
        {
            m_BattleWnd.OnMusic();
        }
        else if (DrawAnimeControl.g_Instance != null &&
            DrawAnimeControl.g_Instance.gameObject.activeInHierarchy &&
            DrawAnimeControl.g_Instance.enabled) // 招募動畫
        {
            DrawAnimeControl.g_Instance.OnMusic();
        }
        else
        {
            NGUITools.PlayMusic(GData.dataLoadManager.LoadAsAudioClip("Data/mus08"));
        }
    }

    void Update()
    {
        if (m_NeedLoadSelfData)
        {
            // Runs the deferred full refresh requested through m_NeedLoadSelfData, then clears the
            // flag so it runs once.
            LoadSelfData();
            m_NeedLoadSelfData = false;
        }

        // Label and bar updates are throttled to at most once per real second rather than every
        // frame.
        if (Time.realtimeSinceStartup - m_fRsLastUpdateTime >= 1.0f)
        {
            // The resume time is split as value/60 and value%60 and shown zero-padded, so 135
            // gives "02:15".
            int nhour = (int)(GData.PlayerParams.GetResumeTime() / 60);
            int nmin = (int)(GData.PlayerParams.GetResumeTime() % 60);
            m_MainEnergy.text = GData.PlayerParams.GetEnergy().ToString() + "/" + GData.PlayerParams.GetEnergyLimit().ToString();
            float fScale = (float)GData.PlayerParams.GetEnergy() / (float)GData.PlayerParams.GetEnergyLimit();
            // Clamped so an energy count above the limit never stretches the bar past its starting
            // width: 75/60 shows a full bar, 30/60 a half bar.
            if (fScale > 1.0f) fScale = 1.0f;
            m_MainEnergyBar.transform.localScale = new Vector3(m_fEnergyBarStartScale * fScale, m_MainEnergyBar.transform.localScale.y, m_MainEnergyBar.transform.localScale.z);

            m_MainAddTime.text =
                String.Format("{0:00}", nhour) + ":" +
                String.Format("{0:00}", nmin);

            // Badge total is the cached award count plus finished explorations; for example 2
            // awards and 1 exploration show "3". The badge and icon are hidden at 0.
            int num = m_NowAwardNumber + GData.PlayerParams.GetExploreEnd();
            if (num > 0)
            {
                m_NewAward.text = num.ToString();
                m_NewAward.gameObject.SetActive(true);
                m_NewAwardIcon.gameObject.SetActive(true);
            }
            else
            {
                m_NewAward.gameObject.SetActive(false);
                m_NewAwardIcon.gameObject.SetActive(false);
            }

            m_fRsLastUpdateTime = Time.realtimeSinceStartup;
        }
        // Back or Escape is ignored while a loading screen instance exists. An open month-login
        // panel takes it first; otherwise, before the new-home tutorial flag is set it asks to
        // quit, and after that it goes to the current view's TouchBack.
        if (Input.GetKeyDown(KeyCode.Escape) && NowLoading.g_Instance == null)
        {
			if (m_MonthLoginControl != null)
			{
				m_MonthLoginControl.TouchBack();
			}
			else
			{
				if ((GData.PlayerParams.m_uFlag & (uint)TutorialWnd.FlagID.TUT_NEWHOME) == 0) 
				{	
					AppQuit();
				}
				else
				{ 
					TouchBack();
				}
			}
        }
	}

    public void AppQuit()
    {
		// On this server type, exit is handed to the SDK's ExitGame call and no confirmation is
		// shown here.
		if (GData.g_ServerType == GData.SERVERTYPE.CN_UO)
		{
			BSGameSdk.ExitGame();
		}
        else if (!m_IsShowTip)
        {
            m_IsShowTip = true;

            // Yes/no dialog built from string table entries 1011 and 1023; yes runs IsQuit, no
            // runs IsCancle.
            CommonAskWnd.CreateCommonYesNoWnd(
                   _GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString,
               _GAMEDATA_<uint, _STRINGDATA_>.GetData(1023).pString,
                IsQuit, IsCancle);

        }
    }
    
    private bool IsQuit()
    {
        Application.Quit();
        return true;
    }
    private bool IsCancle()
    {
        // Clears the guard so a later back press can show the quit dialog again.
        m_IsShowTip = false;
        return true;
    }

    private void TouchBack()
    {
        // Sends the back action to the controller of the current view; if that controller field is
        // null, nothing happens. Views with no case here, such as BATTLE_AWARD, ask to quit
        // instead.
        switch (m_NowWnd)
        {
            case Wnd.VESTIGES:
                if (m_VestigesWndControll != null)
                {
                    m_VestigesWndControll.TouchBack();
                }
                break;

            case Wnd.HERO:
                if (m_HeroWndControl != null)
                {
                    m_HeroWndControl.TouchBack();
                }
                break;
            case Wnd.FRIEND:
                if (m_FriendWndControll != null)
                {
                    m_FriendWndControll.TouchBack();
                }
                break;

            case Wnd.SHOP:
                if (m_ShopWndControll != null)
                {
                    m_ShopWndControll.TouchBack();
                }
                break;

            case Wnd.SET:
                if (m_SetWndControll != null)
                {
                    m_SetWndControll.TouchBack();
                }
                break;

            case Wnd.BATTLE:
                if (m_BattleWnd != null)
                {
                    m_BattleWnd.TouchBack();
                }
                break;

            case Wnd.NEWS:
                if (m_NewsControl != null)
                {
                    m_NewsControl.TouchBack();
                }
                break;
            case Wnd.DRAW:
                if (m_DrawWndControl != null)
                {
                    m_DrawWndControl.TouchBack();
                }
                break;

            default:
                AppQuit();
                break;
        }
    }

    // Button event

    public void VestigesOnClick()
    {
        // A tap does nothing only when the vestiges view is already on its main scene. From one of
        // its sub-scenes the same button leads back through CallLeave, and then the daily-reset
        // check runs.
        if (m_NowWnd == Wnd.VESTIGES && m_VestigesWndControll != null && m_VestigesWndControll.m_NowScene == VestigesWndControll.Scene.MAIN) return;
        CallLeave("VestigesWnd");

        CheckTime();
    }

    public void HeroOnClick()
    {
        // Same rule as the vestiges button: ignored only when the hero view is already on its main
        // menu.
        if (m_NowWnd == Wnd.HERO && m_HeroWndControl != null && m_HeroWndControl.m_NowScene == HeroWndControl.Scene.MAINMENU) return;

        CallLeave("HeroWnd");

        CheckTime();
    }
    public void ShopOnClick()
    {
        // Ignored only when the shop is already on its main menu; otherwise the switch and the
        // reset check run.
        if (m_NowWnd == Wnd.SHOP && m_ShopWndControll != null && m_ShopWndControll.m_NowSence == ShopWndControll.Scene.MAINMENU) return;
        CallLeave("ShopWnd");

        CheckTime();
    }

    public void DrawOnClick()
    {
        // Same result as the other buttons with the condition inverted, with one difference: when
        // m_NowWnd is DRAW but the draw controller is null, this button does nothing, while the
        // others go on to CallLeave.
        if (m_NowWnd != Wnd.DRAW || (m_DrawWndControl != null && m_DrawWndControl.m_NowScene != DrawWndControl.Scene.MAIN))
        {
            CallLeave("DrawWnd");

            CheckTime();
        }
    }

    public void FriendOnClick()
    {
        if (m_NowWnd == Wnd.FRIEND && m_FriendWndControll != null && m_FriendWndControll.m_NowScene == FriendWndControll.Scene.MAIN) return;
        CallLeave("FriendWnd");

        CheckTime();
    }

    private void SetOnClick()
    {
        // Same rule for the settings view on its main scene.
        if (m_NowWnd == Wnd.SET && m_SetWndControll != null && m_SetWndControll.m_NowScene == SetWndControll.Scene.MAIN) return;
        CallLeave("SetWnd");

        CheckTime();
    }

    private void CheckTime()
    {
        // Prompts once per daily reset: the last recorded time is before today's 03:00 server time
        // and now is at or past it. Last check 02:50 and now 03:05 on the same day gives a prompt;
        // last check yesterday at 10:00 and now 01:00 gives none, because today's 03:00 is still
        // ahead.
        if (m_ChangeTimeAsk == null && m_ChangeTime.Ticks < (GData.ServerTime.Date.AddHours((double)3)).Ticks && GData.ServerTime.Ticks >= (GData.ServerTime.Date.AddHours((double)3)).Ticks)
        {
            // Both buttons run ChangeOK, so any answer moves the reset time forward.
            m_ChangeTimeAsk = CommonAskWnd.CreateCommonAskWnd(
                string.Empty,
                _GAMEDATA_<uint, _STRINGDATA_>.GetData(1060).pString,
                ChangeOK,
                ChangeOK);
        }
        else
        {
            CheckMonthLogin();
        }
    }

    private bool ChangeOK()
    {
        // Moving m_ChangeTime past today's 03:00 stops the prompt from coming back until the next
        // crossing. The month-login check that CheckTime skipped runs afterwards.
        m_ChangeTime = GData.ServerTime;
        C2M_NothingToDo B = new C2M_NothingToDo();
        NetworkTask Task = NetworkTask.PostPacket(B);
        CheckMonthLogin();
        return true;
    }

    /// <summary>
    /// The string parameter has the same name as the NextWnd enum, so in this method NextWnd means
    /// the prefab name. Every non-null controller gets ChangeScene, not only the current one, and
    /// the overlay is shown. The battle window is not in this list. Only when no controller exists
    /// does this method load the view itself.
    /// </summary>
    public void CallLeave(string NextWnd)
    {
        bool bScene = false;
        if (m_VestigesWndControll != null)
        {
            m_VestigesWndControll.ChangeScene(NextWnd);
            TransparentMark.SetActive(true);

            bScene = true;
        }

        if (m_HeroWndControl != null)
        {
            m_HeroWndControl.ChangeScene(NextWnd);
            TransparentMark.SetActive(true);

            bScene = true;
        }

        if (m_ShopWndControll != null)
        {
            m_ShopWndControll.ChangeScene(NextWnd);
            TransparentMark.SetActive(true);

            bScene = true;
        }

        if (m_DrawWndControl != null)
        {
            m_DrawWndControl.ChangeScene(NextWnd);
            TransparentMark.SetActive(true);

            bScene = true;
        }

        if (m_FriendWndControll != null)
        {
            m_FriendWndControll.ChangeScene(NextWnd);
            TransparentMark.SetActive(true);

            bScene = true;
        }

        if (m_SetWndControll != null)
        {
            m_SetWndControll.ChangeScene(NextWnd);
            TransparentMark.SetActive(true);

            bScene = true;
        }

        if (m_NewsControl != null)
        {
            m_NewsControl.ChangeScene(NextWnd);
            TransparentMark.SetActive(true);

            bScene = true;
        }
        if (!bScene)
        {
            LoadNextWnd(NextWnd);
        }
    }

    public void DestroyNowWnd()
    {
        // Destroys only the current view's root. Unity finishes the destroy at the end of the
        // frame; after that the field compares equal to null under Unity's overloaded ==, so the
        // null checks in CallLeave and the handlers skip it.
        switch (m_NowWnd)
        {
            case Wnd.VESTIGES:
                if (m_VestigesWndControll != null)
                {
                    GameObject.Destroy(m_VestigesWndControll.gameObject);
                }
                break;
            case Wnd.FRIEND:
                if (m_FriendWndControll != null)
                {
                    GameObject.Destroy(m_FriendWndControll.gameObject);
                }
                break;
            case Wnd.SHOP:
                if (m_ShopWndControll != null)
                {
                    GameObject.Destroy(m_ShopWndControll.gameObject);
                }
                break;
            case Wnd.SET:
                if (m_SetWndControll != null)
                {
                    GameObject.Destroy(m_SetWndControll.gameObject);
                }
                break;
            case Wnd.NEWS:
                if (m_NewsControl != null)
                {
                    GameObject.Destroy(m_NewsControl.gameObject);
                }
                break;
            case Wnd.HERO:
                if (m_HeroWndControl != null)
                {
                    GameObject.Destroy(m_HeroWndControl.gameObject);
                }
                break;
            case Wnd.DRAW:
                if (m_DrawWndControl != null)
                {
                    GameObject.Destroy(m_DrawWndControl.gameObject);
                }
                break;

            default:
                break;
        }

        // Runs for every view, including BATTLE and the default case where nothing was destroyed.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public void LoadNextWnd(string WndName)
    {
        // Prefabs follow the path THSGUIEx/<name>/<name>, so "ShopWnd" loads
        // "THSGUIEx/ShopWnd/ShopWnd". The name must match a prefab under Resources, since
        // Resources.Load returns null for a missing path. The instance is parented under this
        // screen.
        m_NowWndObj = GameObject.Instantiate(Resources.Load("THSGUIEx/" + WndName + "/" + WndName)) as GameObject;
        m_NowWndObj.transform.parent = this.transform;

        switch (WndName)
        {
            case "VestigesWnd":
                // First-visit tutorial: it needs the new-home flag set, the vestige flag unset and
                // no pending sub-scene, so a direct jump to a sub-scene skips it.
                if ((GData.PlayerParams.m_uFlag & (uint)(TutorialWnd.FlagID.TUT_NEWHOME)) != 0 &&
                    (GData.PlayerParams.m_uFlag & (uint)(TutorialWnd.FlagID.TUT_NEWVESTIGE)) == 0 &&
                    m_NextWnd == NextWnd.NONE)
                {
                    TutorialWnd.CreateTutorialWnd((uint)TutorialWnd.FlagID.TUT_NEWVESTIGE);
                }

                m_NowWnd = Wnd.VESTIGES;
                {
                    m_VestigesWndControll = m_NowWndObj.GetComponent<VestigesWndControll>();
                    m_VestigesWndControll.m_MainScreenControll = this;

                    if (m_NextWnd != NextWnd.NONE)
                    {
                        // This switch has no default, so a pending value that is not one of the
                        // three vestige requests stays in m_NextWnd, unlike the other views, which
                        // reset it.
                        switch (m_NextWnd)
                        {
                            case NextWnd.VESTIGER_MAINSTORY:
                                m_VestigesWndControll.m_NextScene = VestigesWndControll.Scene.MAINSTORY;
                                m_NextWnd = NextWnd.NONE;
                                break;
                            case NextWnd.VESTIGER_ACTIVITY:
                                m_VestigesWndControll.m_NextScene = VestigesWndControll.Scene.ACTIVITY;
                                m_NextWnd = NextWnd.NONE;
                                break;
                            case NextWnd.VESTIGER_EXPLORE:
                                m_VestigesWndControll.m_NextScene = VestigesWndControll.Scene.EXPLORE;
                                m_NextWnd = NextWnd.NONE;
                                break;
                        }
                    }

                    // m_NextScene is assigned before Open, so Open already sees the requested
                    // sub-scene.
                    m_VestigesWndControll.Open();
                }
                break;

            case "HeroWnd":
                if ((GData.PlayerParams.m_uFlag & (uint)(TutorialWnd.FlagID.TUT_NEWHOME)) != 0 &&
                    (GData.PlayerParams.m_uFlag & (uint)(TutorialWnd.FlagID.TUT_NEWHERO)) == 0 &&
                    m_NextWnd == NextWnd.NONE)
                {
                    TutorialWnd.CreateTutorialWnd((uint)TutorialWnd.FlagID.TUT_NEWHERO);
                }
                m_NowWnd = Wnd.HERO;
                {
                    m_HeroWndControl = m_NowWndObj.GetComponent<HeroWndControl>();
                    m_HeroWndControl.m_MainScreenControll = this;
                    if (m_NextWnd != NextWnd.NONE)
                    {
                        switch (m_NextWnd)
                        {
                            case NextWnd.HEROSELL:
                                m_HeroWndControl.m_NextScene = HeroWndControl.Scene.SELL;
                                m_NextWnd = NextWnd.NONE;
                                break;
                            case NextWnd.HEROCOMBINE:
                                m_HeroWndControl.m_NextScene = HeroWndControl.Scene.COMBINE;
                                m_NextWnd = NextWnd.NONE;
                                break;
                            case NextWnd.ITEMSELL:
                                m_HeroWndControl.m_NextScene = HeroWndControl.Scene.ITEMLIST;
                                m_NextWnd = NextWnd.NONE;
                                break;
                            case NextWnd.HEROLIST:
                                m_HeroWndControl.m_NextScene = HeroWndControl.Scene.LIST;
                                m_NextWnd = NextWnd.NONE;
                                break;

                            case NextWnd.HEROORGANIZE:
                                m_HeroWndControl.m_NextScene = HeroWndControl.Scene.ORGANIZE;
                                m_NextWnd = NextWnd.NONE;
                                break;

                            // Requests that belong to other views are dropped here rather than
                            // carried over.
                            default:
                                m_NextWnd = NextWnd.NONE;
                                break;
                        }
                    }

                    m_HeroWndControl.Open();
                }
                break;

            case "ShopWnd":
                // 引導
                {
                    // A stored 0, which is also the default when the key is missing, lets the
                    // second MyCard tutorial below fire.
                    int cMyCardTutorial = PlayerPrefs.GetInt("MyCardTutorial", 0);

                    if ((GData.PlayerParams.m_uFlag & (uint)(TutorialWnd.FlagID.TUT_NEWHOME)) != 0 &&
                        (GData.PlayerParams.m_uFlag & (uint)(TutorialWnd.FlagID.TUT_NEWSTORE)) == 0 &&
                        m_NextWnd == NextWnd.NONE)
                    {
						// The first store visit picks one of three tutorials: MyCard enabled, open
						// and Google Play gives NEWMYCARD; MyCard without Google Play gives
						// NEWACTIVITY; anything else gives NEWSTORE.
						if (GData.g_bMyCard && GData.PlayerParams.MyCardIsOpen() && GData.g_bGooglePlay)
						{
							TutorialWnd.CreateTutorialWnd((uint)TutorialWnd.FlagID.TUT_NEWMYCARD);
						}
						else if (GData.g_bMyCard && !GData.g_bGooglePlay)
						{
							TutorialWnd.CreateTutorialWnd((uint)TutorialWnd.FlagID.TUT_NEWACTIVITY);
						}
						else
						{
							TutorialWnd.CreateTutorialWnd((uint)TutorialWnd.FlagID.TUT_NEWSTORE);
						}
                    }
                    else if (GData.g_bMyCard && GData.PlayerParams.MyCardIsOpen() && cMyCardTutorial == 0)
                    {
                        TutorialWnd.CreateTutorialWnd((uint)TutorialWnd.FlagID.TUT_NEWMYCARD2);
                    }
                }
                m_NowWnd = Wnd.SHOP;
                {
                    m_ShopWndControll = m_NowWndObj.GetComponent<ShopWndControll>();
                    if (m_NextWnd != NextWnd.NONE)
                    {
                        switch (m_NextWnd)
                        {
                            // BUYPOINT is the only request the shop maps; any other pending value
                            // is cleared.
                            case NextWnd.BUYPOINT:
                                m_ShopWndControll.m_NextScene = ShopWndControll.Scene.BUYPOINT;
                                m_NextWnd = NextWnd.NONE;
                                break;
                            default:
                                m_NextWnd = NextWnd.NONE;
                                break;
                        }
                    }

                    m_ShopWndControll.Open();
                }
                break;

            case "DrawWnd":
                m_NowWnd = Wnd.DRAW;
                {
                    m_DrawWndControl = m_NowWndObj.GetComponent<DrawWndControl>();
                    m_DrawWndControl.m_MainScreenControll = this;
                    if (m_NextWnd != NextWnd.NONE)
                    {
                        switch (m_NextWnd)
                        {
                            case NextWnd.REPUTATION_DRAW:
                                // The draw view takes its request as a string that repeats the
                                // enum member's name.
                                m_DrawWndControl.m_NextWnd = "REPUTATION_DRAW";
                                m_NextWnd = NextWnd.NONE;
                                break;
                            case NextWnd.POINT_DRAW:
                                m_DrawWndControl.m_NextWnd = "POINT_DRAW";
                                m_NextWnd = NextWnd.NONE;
                                break;
                            case NextWnd.SPECAIL_DRAW:
                                m_DrawWndControl.m_NextWnd = "SPECAIL_DRAW";
                                m_NextWnd = NextWnd.NONE;
                                break;
                            default:
                                m_NextWnd = NextWnd.NONE;
                                break;
                        }
                    }

                    m_DrawWndControl.Open();
                }
                break;

            case "FriendWnd":
                if ((GData.PlayerParams.m_uFlag & (uint)(TutorialWnd.FlagID.TUT_NEWHOME)) != 0 &&
                    (GData.PlayerParams.m_uFlag & (uint)(TutorialWnd.FlagID.TUT_NEWFRIEND)) == 0 &&
                    m_NextWnd == NextWnd.NONE)
                {
                    TutorialWnd.CreateTutorialWnd((uint)TutorialWnd.FlagID.TUT_NEWFRIEND);
                }
                m_NowWnd = Wnd.FRIEND;
                {
                    m_FriendWndControll = m_NowWndObj.GetComponent<FriendWndControll>();
                    m_FriendWndControll.m_MainScreenControll = this;
                    if (m_NextWnd != NextWnd.NONE)
                    {
                        switch (m_NextWnd)
                        {
                            case NextWnd.FRIENDLIST:
                                m_FriendWndControll.m_NextScene = FriendWndControll.Scene.LIST;

                                m_NextWnd = NextWnd.NONE;
                                break;
                            case NextWnd.RECEIVEMAIL:
                                m_FriendWndControll.m_NextScene = FriendWndControll.Scene.RECEIVE;

                                m_NextWnd = NextWnd.NONE;
                                break;
                            default:
                                m_NextWnd = NextWnd.NONE;
                                break;
                        }
                    }

                    m_FriendWndControll.Open();
                }
                break;

            case "SetWnd":
                // 引導
                {
                    // This tutorial check ignores m_NextWnd. It finds the first government entry
                    // whose pUrl contains "VITEMLOCK". If that entry exists with uPic other than
                    // 1, the settings tutorial is shown; if it is missing or uPic is 1, the lock
                    // tutorial is shown.
                    if ((GData.PlayerParams.m_uFlag & (uint)(TutorialWnd.FlagID.TUT_NEWHOME)) != 0 &&
                        (GData.PlayerParams.m_uFlag & (uint)(TutorialWnd.FlagID.TUT_NEWSETTING)) == 0)
                    {
                        M2C_DB_GOVERNMENT_DATA lstData = GData.PlayerParams.m_GovernmentList.Values.ToList().
                            Find(x => x.pUrl.Contains("VITEMLOCK"));
                        if (lstData != null && lstData.uPic != 1)
                        {
                            TutorialWnd.CreateTutorialWnd((uint)TutorialWnd.FlagID.TUT_NEWSETTING);
                        }
                        else // 收鎖引導
                        {
                            TutorialWnd.CreateTutorialWnd((uint)TutorialWnd.FlagID.TUT_NEWLOCK);
                        }
                    }
                }

                m_NowWnd = Wnd.SET;
                {
                    m_SetWndControll = m_NowWndObj.GetComponent<SetWndControll>();
                }
                break;

            case "BattleWnd":
                m_NowWnd = Wnd.BATTLE;
                {
                    // Only records the battle controller and sets m_NowWnd; no back-reference or
                    // Open call is made for it here.
                    m_BattleWnd = m_NowWndObj.GetComponent<BattleWnd>();
                }
                break;

            case "NewsWnd":

                m_NowWnd = Wnd.NEWS;
                {
                    // News is the only view opened with no pending-request handling.
                    m_NewsControl = m_NowWndObj.GetComponent<NewsControl>();
                    m_NewsControl.m_MainScreenControll = this;
                    m_NewsControl.Open();
                    break;
                }
            default:
                break;
        }

        if (m_bNeedUnloadAssets)
        {
            // The flag is cleared before unloading, so one request triggers exactly one unload and
            // collection.
            m_bNeedUnloadAssets = false;

            // 卸載資源
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }

    public void LoadSelfData()
    {
        m_MainName.text = GData.PlayerParams.m_pName;
        m_MainLevel.text = GData.PlayerParams.m_cLevel.ToString();
        // Shown points are the paid and free amounts added together.
        m_MainPoint.text = (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint()).ToString();
        m_MainEnergy.text = GData.PlayerParams.GetEnergy().ToString() + "/" + GData.PlayerParams.GetEnergyLimit().ToString();
        m_MainCystal.text = GData.PlayerParams.m_lMoney.ToString();
        m_MainReputation.text = GData.PlayerParams.GetReputation().ToString();
        // Experience still needed: with exp 450 and upper bound 600 the label reads "NEXT 150".
        m_MainNextExp.text = "NEXT " + (GData.PlayerParams.m_lExpHigherBoundary - GData.PlayerParams.m_lExp).ToString();

        m_MainTypeIcon.atlas = GData.dataLoadManager.LoadObject("Atlas/atlas2").GetComponent<UIAtlas>();
        // The player's type byte is turned into a sprite name from atlas2.
        m_MainTypeIcon.spriteName = _HERODATA_.GetHeroType(GData.PlayerParams.m_cType);
        m_MainTypeIcon.MakePixelPerfect();

        // Marquee text comes from the first government entry whose pUrl contains "MARQUEE", in
        // dictionary order; with no match the label is blanked.
        M2C_DB_GOVERNMENT_DATA lstData = GData.PlayerParams.m_GovernmentList.Values.ToList().
            Find(x => x.pUrl.Contains("MARQUEE"));
        if (lstData != null)
        {
            m_Marquee.text = lstData.content;
        }
        else
        {
            m_Marquee.text = String.Empty;
        }

        float tCurrentMultiple = 0;

        // 經驗
        {
            // Progress within the current level band, clamped to 0..1. With lower 400, upper 600
            // and exp 450, the fraction is 50/200 = 0.25, so the bar is a quarter of its start
            // width.
            tCurrentMultiple = (float)(GData.PlayerParams.m_lExp - GData.PlayerParams.m_lExpLowerBoundary) /
                (float)(GData.PlayerParams.m_lExpHigherBoundary - GData.PlayerParams.m_lExpLowerBoundary);
            if (tCurrentMultiple > 1.0f)
                tCurrentMultiple = 1.0f;
            else if (tCurrentMultiple < 0)
                tCurrentMultiple = 0;
            m_MainExpBar.transform.localScale =
                    new Vector3(m_fExpBarStartScale * tCurrentMultiple, m_MainExpBar.transform.localScale.y, m_MainExpBar.transform.localScale.z);
        }
        // 體力
        {
            // Same energy fraction and clamp as the periodic refresh in Update.
            tCurrentMultiple = (float)GData.PlayerParams.GetEnergy() / (float)GData.PlayerParams.GetEnergyLimit();
            if (tCurrentMultiple > 1.0f) tCurrentMultiple = 1.0f;
            m_MainEnergyBar.transform.localScale =
                new Vector3(m_fEnergyBarStartScale * tCurrentMultiple, m_MainEnergyBar.transform.localScale.y, m_MainEnergyBar.transform.localScale.z);
        }

        m_MainCystal.text = GData.PlayerParams.m_lMoney.ToString();

        // Runs last because it copies m_MainTypeIcon's atlas, which this method assigned above.
        SetLeaderIcon();
    }

    public void SetLeaderIcon()
    {
        long pLeader = GData.PlayerParams.m_lLeader;
        DB_HERO_DATA hero = new DB_HERO_DATA();

        // The leader id is looked up in the hero dictionary. If it is missing or has no hero data,
        // only the portrait is hidden; the other leader sprites and labels keep their earlier
        // values.
        if (GData.PlayerParams.m_Heros.TryGetValue(pLeader, out hero))
        {
            if (hero.HeroData != null)
            {
                // Shows "LV MAX" once the level reaches the hero's level limit, otherwise "LV."
                // and the number, for example "LV.37".
                m_MainLeaderLevel.text = hero.level >= hero.GetLevelLimit() ? "LV MAX" : "LV." + hero.level.ToString();
                m_MainLeaderRank.text = hero.rank.ToString();
                m_MainLeaderIcon.gameObject.SetActive(true);

                m_MainLeaderIcon.atlas = GData.dataLoadManager.LoadObject("Data/icon1/icon1").GetComponent<UIAtlas>();
                m_MainLeaderIcon.spriteName = hero.HeroData.pSprite;
                m_MainLeaderIcon.MakePixelPerfect();

                // Reuses the atlas on the main type icon, and the rank frame below reuses the
                // icon1 atlas loaded for the portrait, so each of those is loaded once here.
                m_MainLeaderTypeIcon.atlas = m_MainTypeIcon.atlas;
                m_MainLeaderTypeIcon.spriteName = _HERODATA_.GetHeroType(hero.type);
                m_MainLeaderTypeIcon.MakePixelPerfect();

                m_MainLeaderElementIcon.atlas = GData.dataLoadManager.LoadObject("Atlas/atlas2").GetComponent<UIAtlas>();
                m_MainLeaderElementIcon.spriteName = _HERODATA_.GetHeroElement(hero.element);
                m_MainLeaderElementIcon.MakePixelPerfect();

                m_MainLeaderRankFrame.atlas = m_MainLeaderIcon.atlas;
                m_MainLeaderRankFrame.spriteName = _HERODATA_.GetHeroRankFrame(hero.rank);
                m_MainLeaderRankFrame.MakePixelPerfect();
            }
            else
            {
                m_MainLeaderIcon.gameObject.SetActive(false);
            }
        }
        else
        {
            m_MainLeaderIcon.gameObject.SetActive(false);
        }
    }

    public void UpdatePlayer()
    {
        // A lighter refresh than LoadSelfData: the name, the type icon and the leader sprites are
        // left as they are.
        m_MainLevel.text = GData.PlayerParams.m_cLevel.ToString();
        m_MainPoint.text = (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint()).ToString();
        m_MainEnergy.text = GData.PlayerParams.GetEnergy().ToString() + "/" + GData.PlayerParams.GetEnergyLimit().ToString();
        m_MainCystal.text = GData.PlayerParams.m_lMoney.ToString();
        m_MainReputation.text = GData.PlayerParams.GetReputation().ToString();
        m_MainNextExp.text = "NEXT " + (GData.PlayerParams.m_lExpHigherBoundary - GData.PlayerParams.m_lExp).ToString();
        M2C_DB_GOVERNMENT_DATA lstData = GData.PlayerParams.m_GovernmentList.Values.ToList().
                    Find(x => x.pUrl.Contains("MARQUEE"));
        if (lstData != null)
        {
            m_Marquee.text = lstData.content;
        }
        else
        {
            m_Marquee.text = String.Empty;
        }

        float tCurrentMultiple = 0;

        // 經驗
        {
            tCurrentMultiple = (float)(GData.PlayerParams.m_lExp - GData.PlayerParams.m_lExpLowerBoundary) /
                (float)(GData.PlayerParams.m_lExpHigherBoundary - GData.PlayerParams.m_lExpLowerBoundary);
            // Unlike LoadSelfData, the exp fraction here is clamped only at 1, not at 0.
            if (tCurrentMultiple > 1.0f)
                tCurrentMultiple = 1.0f;
            m_MainExpBar.transform.localScale =
                    new Vector3(m_fExpBarStartScale * tCurrentMultiple, m_MainExpBar.transform.localScale.y, m_MainExpBar.transform.localScale.z);
        }

        //體力
        {
            tCurrentMultiple = (float)GData.PlayerParams.GetEnergy() / (float)GData.PlayerParams.GetEnergyLimit();
            if (tCurrentMultiple > 1.0f) tCurrentMultiple = 1.0f;
            m_MainEnergyBar.transform.localScale =
                new Vector3(m_fEnergyBarStartScale * tCurrentMultiple, m_MainEnergyBar.transform.localScale.y, m_MainEnergyBar.transform.localScale.z);
        }
    }

    public void SetNewsIcon()
    {
        // Badge count adds pending friend checks, guild applications, friends whose lUniqueID is
        // above m_lFriendNumber, and unread mails; 2 + 1 + 3 + 4 shows "10". The badge is hidden
        // at 0.
        m_NewsCount = GData.PlayerParams.m_CheckFriendList.Count;
        m_NewsCount += GData.PlayerParams.m_ApplyGuildList.Count;

        foreach (M2C_DB_FRIEND_DATA friend in GData.PlayerParams.m_Friends.Values)
        {
            if (friend.lUniqueID > GData.PlayerParams.m_lFriendNumber)
            {
                m_NewsCount++;
            }
        }

        foreach (M2C_DB_MAIL_DATA mail in GData.PlayerParams.m_Mails.Values)
        {
            if (!mail.IsRead())
            {
                m_NewsCount++;
            }
        }

        if (m_NewsCount > 0)
        {
            m_NewFriend.text = m_NewsCount.ToString();
            m_NewFriend.gameObject.SetActive(true);
            m_NewFriendIcon.gameObject.SetActive(true);
        }
        else
        {
            m_NewFriend.gameObject.SetActive(false);
            m_NewFriendIcon.gameObject.SetActive(false);
        }
    }

    public void SetNewAwardIcon()
    {
        // CalAward recomputes the awards before the count is read and cached for the
        // once-per-second update.
        GData.PlayerParams.CalAward();
        m_NowAwardNumber = GData.PlayerParams.GetAllAwardCount();
        int num = m_NowAwardNumber + GData.PlayerParams.GetExploreEnd();
        // The text is written even when the badge is about to be hidden at 0.
        m_NewAward.text = num.ToString();

        bool bActive = num > 0 ? true : false;

        m_NewAward.gameObject.SetActive(bActive);
        m_NewAwardIcon.gameObject.SetActive(bActive);

        // 更新獎勵
        if (m_VestigesWndControll != null) m_VestigesWndControll.UpdateAwards();
    }

    public void EnergyResumeResponse()
    {
        // Each listener is notified only if it is currently loaded; the achievement window is
        // reached through the vestiges view's map.
        if (m_ShopWndControll != null) m_ShopWndControll.OpenEnergyResumeSuccess();

        if (m_VestigesWndControll != null && m_VestigesWndControll.m_VestigesMapControll != null && 
            m_VestigesWndControll.m_VestigesMapControll.m_AchievementWndControl != null)
            m_VestigesWndControll.m_VestigesMapControll.m_AchievementWndControl.SetAchievementData();

    }

    public void FenceExpandResponse(M2C_FenceExpand data)
    {
        // 聲音
        AudioClip thAudio = GData.dataLoadManager.LoadAsAudioClip("Data/snd904");
        if (thAudio != null) NGUITools.PlaySound(thAudio);

        // Points are deducted and the hero limit raised before the message is built, so the
        // formatted total from GetALLHeroLimit already includes nLimitAdd. Only the point label is
        // refreshed.
        GData.PlayerParams.DecPoints(data.lPoint);
        GData.PlayerParams.m_nHeroLimit += data.nLimitAdd;
        m_MainPoint.text = (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint()).ToString();

        CommonAskWnd.CreateCommonAskWnd(
            _GAMEDATA_<uint, _STRINGDATA_>.GetData(1035).pString,
            string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(343).pString, data.nLimitAdd, GData.PlayerParams.GetALLHeroLimit()),
            null, null);
    }

    public void ItemExpandResponse(M2C_ItemExpand data)
    {
        if (m_ShopWndControll != null)
        {
            m_ShopWndControll.OpenItemExpandSuccess(data);
        }
    }

    public void FriendExpandResponse(M2C_FriendExpand data)
    {
        if (m_ShopWndControll != null)
        {
            m_ShopWndControll.OpenFriendExpandSuccess(data);
        }
    }

    public void BattleStart()
    {
        // Only the first live owner is notified: vestiges view, then hero view, then the guild
        // boss point control. Only the vestiges path refreshes the award badge. In the hero view,
        // a non-null item list is tried alone, even if its inner chain is null, and the rank-up
        // panel is not tried.
        if (m_VestigesWndControll != null)
        {
            m_VestigesWndControll.BattleStart();

            SetNewAwardIcon();
        }
        else if (m_HeroWndControl != null)
        {
            if (m_HeroWndControl.m_ItemListControl != null)
            {
                if (m_HeroWndControl.m_ItemListControl.m_ItemMsgControl != null &&
                    m_HeroWndControl.m_ItemListControl.m_ItemMsgControl.m_VestigesItemTest != null)
                {
                    m_HeroWndControl.m_ItemListControl.m_ItemMsgControl.m_VestigesItemTest.BattleStart();
                }
            }
            else
            {
                if (m_HeroWndControl.m_HeroRankUpControl != null &&
                    m_HeroWndControl.m_HeroRankUpControl.m_VestigesItemTest != null)
                {
                    m_HeroWndControl.m_HeroRankUpControl.m_VestigesItemTest.BattleStart();
                }
            }
        }
        else if (UIBase<VestigesPointControll>.Self != null)   // the guild battle's boss points
        {
            UIBase<VestigesPointControll>.Self.BattleStart();
        }
    }

    public void BattleOver(M2C_BattleResult Protocol)
    {
        // The result goes to the vestiges view if present, otherwise to the guild boss point
        // control; the hero view is not told.
        if (m_VestigesWndControll != null)
        {
            m_VestigesWndControll.BattleOver(Protocol);
        }
        else if (UIBase<VestigesPointControll>.Self != null)
        {
            UIBase<VestigesPointControll>.Self.BattleOver(Protocol);
        }
    }

    public void CalculationOver(uint PointID, DB_POINT_RECORD PointRecord)
    {
        // 對話
        _POINTDATA_ pPoint = _GAMEDATA_<uint, _POINTDATA_>.GetData(PointID);
        // The after-battle dialog depends on m_cServant: 1 uses uAfterDialog1, 2 uses
        // uAfterDialog2, and an id of 0 means no dialog. Any other value shows nothing.
        if (GData.PlayerParams.m_cServant == 1 && pPoint != null && pPoint.uAfterDialog1 != 0)
        {
            DialogWnd.CreateDialogWnd(pPoint.uAfterDialog1, true);
        }
        if (GData.PlayerParams.m_cServant == 2 && pPoint != null && pPoint.uAfterDialog2 != 0)
        {
            DialogWnd.CreateDialogWnd(pPoint.uAfterDialog2, true);
        }

        if (m_VestigesWndControll != null)
        {
            // m_NowWnd is set from whichever controllers exist; if both exist, the hero check
            // below runs later and leaves HERO.
            m_NowWnd = Wnd.VESTIGES;
            m_VestigesWndControll.CalculationOver(PointID);
        }

        if (m_HeroWndControl != null)
        {
            m_NowWnd = Wnd.HERO;
        }

        // The point record is stored after the vestiges view's CalculationOver but before the
        // refreshes below, so RefreshClear and ReloadPointList read the new record.
        if (PointRecord != null)
        {
            GData.PlayerParams.UpdatePointRecords(PointRecord);
        }

        if (m_VestigesWndControll != null)
        {
            // The point control is looked for on the vestiges map first, then on the island's map.
            if (m_VestigesWndControll.m_VestigesMapControll != null && m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll != null)
            {
                m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll.RefreshClear();
            }
            else if (m_VestigesWndControll.m_VestigesIslandControl != null && m_VestigesWndControll.m_VestigesIslandControl.m_VestigesMapControll != null && m_VestigesWndControll.m_VestigesIslandControl.m_VestigesMapControll.m_VestigesPointControll != null)
            {
                m_VestigesWndControll.m_VestigesIslandControl.m_VestigesMapControll.m_VestigesPointControll.RefreshClear();
            }
        }

        if (m_HeroWndControl != null)
        {
            if (m_HeroWndControl.m_ItemListControl != null && m_HeroWndControl.m_ItemListControl.m_ItemMsgControl != null && m_HeroWndControl.m_ItemListControl.m_ItemMsgControl.m_VestigesItemTest != null)
            {
                m_HeroWndControl.m_ItemListControl.m_ItemMsgControl.m_VestigesItemTest.ReloadPointList();
            }
            if (m_HeroWndControl.m_HeroRankUpControl != null && m_HeroWndControl.m_HeroRankUpControl.m_VestigesItemTest != null)
            {
                m_HeroWndControl.m_HeroRankUpControl.m_VestigesItemTest.ReloadPointList();
            }
        }

        // 更新獎勵
        SetNewAwardIcon();
    }

    private void CheckMonthLogin()
    {
        // Nothing is requested unless month login is enabled and the new-home tutorial is done,
        // and there is no battle window and no open panel.
        if (!GData.g_bMonthLogin || (GData.PlayerParams.m_uFlag & (uint)(TutorialWnd.FlagID.TUT_NEWHOME)) == 0 || m_BattleWnd != null ||
            m_MonthLoginControl != null)
            return;

        string strLogin = PlayerPrefs.GetString("MonthLogin", "000");
        // Per-day key: invite id followed by a four-digit year and two-digit month and day of
        // server time. If the stored "MonthLogin" value differs, a month-login request is posted.
        string strDay = GData.PlayerParams.m_pInviteId +
            GData.ServerTime.Year.ToString("0000") +
            GData.ServerTime.Month.ToString("00") +
            GData.ServerTime.Day.ToString("00");
        if(strLogin != strDay)
        {
            C2M_MONTHLOGIN thLogin = new C2M_MONTHLOGIN();
            NetworkTask thLoginTask = NetworkTask.PostPacket(thLogin);   
        }
    }

    public void MonthLogin(DB_AWARD_RECORD AwardRecord)
    {
        // Only one panel at a time. While it exists, Escape goes to its TouchBack and
        // CheckMonthLogin does nothing.
        if (m_MonthLoginControl != null)
        {
            return;
        }

        m_MonthLoginControl = (GameObject.Instantiate(Resources.Load("THSGUIEx/MainScreen/MonthLogin")) as GameObject).GetComponent<MonthLoginControl>();

        if (m_MonthLoginControl != null)
        {
            DateTime thUpdate = new DateTime(AwardRecord.UpdateTime);
            // Parented under the shared main panel rather than this screen, then opened with the
            // award record from the server.
            m_MonthLoginControl.transform.parent = GData.m_MainPanel.transform;
            m_MonthLoginControl.m_MainScreenControl = this;
            m_MonthLoginControl.Open(AwardRecord);
        }
    }
}
