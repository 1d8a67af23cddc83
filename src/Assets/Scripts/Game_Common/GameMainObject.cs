/*
 * Starts the game from a single scene component and then hands each frame to the shared task
 * scheduler. Awake publishes the inspector cameras and panel to GData, fits the UI cameras to a
 * 9:16 viewport, loads the built-in string table, starts loading remote settings and picks the
 * first StartState. Update then runs a small state machine: StartPatch waits for the patcher,
 * FirstSetup waits for remote data and builds the scheduler with its network and title tasks, and
 * WayToGo forwards the frame callbacks to that scheduler. GData holds the state that every step
 * reads and writes.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using FY;
using TELRELIN.Network;
using TELRELIN.NetworkTasks;
using TELRELIN.Data;
using TELRELIN.Tasks;
using TELRELIN.Tasks.Base;
using FY.GameData;
using TELRELIN.Debug;

using Oblefen.Tasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class GameMainObject : MonoBehaviour
{
    /// <summary>
    /// Update switches on this value; ErrorOccured and WayToGo both fall into its default branch,
    /// while LateUpdate and FixedUpdate act only in WayToGo.
    /// </summary>
    enum StartState
    {
        StartPatch,  
        FirstSetup,  
        WayToGo,     
        ErrorOccured,
    }
    /// <summary>
    /// Awake overwrites this start value: an empty GData.HttpServerURL goes straight to FirstSetup,
    /// otherwise patching runs first.
    /// </summary>
    StartState m_StartState = StartState.StartPatch;

    public UIPanel m_MainPanel = null;
    public Camera m_CameraClear = null;
    public UICamera m_CameraBackground = null;
    public UICamera m_CameraMain = null;
    public UICamera m_CameraList = null;
    public UICamera m_CameraBattle = null;
    public UICamera m_CameraForeground = null;
    public UICamera m_CameraTalk = null;
    public UICamera m_CameraPopup = null;

    // ビルドターゲット
    public GData.SERVERTYPE g_ServerType = GData.SERVERTYPE.LOCAL;
    
    public GData.PatchType g_PatchType = GData.PatchType.NONE;
    public GData.FontType g_FontType = GData.FontType.TW;
    public string m_Account = string.Empty;
    public bool m_bWorldBoss = true;
    public bool m_bMonthLogin = true;
    public bool m_bExploreAcce = true;
    public bool m_bGooglePlay = true;
    public bool m_bMyCard = true;
    public bool m_bFBShare = true;
    public bool m_bMelmelin = true;
    public bool m_bPVP = true;

    // デバッグ用
    public bool m_bFramePerSecond = false;
    /// <summary>
    /// Enabled in Awake only for TW or TW_TEST builds, and only when m_bMelmelin is true and this
    /// reference is set.
    /// </summary>
    public MyCard_SDK_Plugin m_MyCardSDK;
    private float m_fLastShowFPS = 0;
    private int m_nShowFPS = 0;
    /// <summary>
    /// m_nFrameCount counts frames since m_fLastShowFPS; after each window of at least one
    /// real-time second, its total moves to m_nShowFPS.
    /// </summary>
    private int m_nFrameCount = 0;    // FPS計測用.

    public System.DateTime g_ServerTime;   // サーバー時間の基礎

    /// <summary>
    /// Every camera field except m_CameraClear is dereferenced here without a null check, so all of
    /// them must be assigned in the scene.
    /// </summary>
    private void Awake()
    {
        TELRELIN.Utility.Initialize();

        Application.runInBackground = true;

        // 初期化
        GData.gameMainObject = this;
        Input.multiTouchEnabled = false;

        // ui表示用カメラ作ってみる
        {
            GData.m_MainPanel = this.m_MainPanel;
            GData.m_CameraClear = this.m_CameraClear;
            GData.m_CameraBackground = this.m_CameraBackground;
            GData.m_CameraMain = this.m_CameraMain;
            GData.m_CameraList = this.m_CameraList;
            GData.m_CameraBattle = this.m_CameraBattle;
            GData.m_CameraForeground = this.m_CameraForeground;
            GData.m_CameraTalk = this.m_CameraTalk;
            GData.m_CameraPopup = this.m_CameraPopup;           

            // INTL 
            float fNormalAspectRatio = 0.5625f;
            // 0.5625 is 9 divided by 16, width over height; m_CameraClear keeps its own aspect and
            // rect.
            m_CameraBackground.camera.aspect = fNormalAspectRatio;
            m_CameraMain.camera.aspect = fNormalAspectRatio;
            m_CameraList.camera.aspect = fNormalAspectRatio;
            m_CameraBattle.camera.aspect = fNormalAspectRatio;
            m_CameraForeground.camera.aspect = fNormalAspectRatio;
            m_CameraTalk.camera.aspect = fNormalAspectRatio;
            m_CameraPopup.camera.aspect = fNormalAspectRatio;

            // 特殊スクリーン対応.
            if (Screen.width > Screen.height * fNormalAspectRatio)
            {
                // Screen wider than 9:16: the value is the viewport width fraction, centred
                // horizontally. For 1920x1080, 1080*0.5625=607.5 and 607.5/1920≈0.316, so x≈0.342
                // and the view fills the full height.
                float fScaleHeight = Screen.height * fNormalAspectRatio / Screen.width;
                m_CameraBackground.camera.rect = new Rect(0.5f - fScaleHeight / 2, 0, fScaleHeight, 1.0f);
                m_CameraMain.camera.rect = new Rect(0.5f - fScaleHeight / 2, 0, fScaleHeight, 1.0f);
                m_CameraList.camera.rect = new Rect(0.5f - fScaleHeight / 2, 0, fScaleHeight, 1.0f);
                m_CameraBattle.camera.rect = new Rect(0.5f - fScaleHeight / 2, 0, fScaleHeight, 1.0f);
                m_CameraForeground.camera.rect = new Rect(0.5f - fScaleHeight / 2, 0, fScaleHeight, 1.0f);
                m_CameraTalk.camera.rect = new Rect(0.5f - fScaleHeight / 2, 0, fScaleHeight, 1.0f);
                m_CameraPopup.camera.rect = new Rect(0.5f - fScaleHeight / 2, 0, fScaleHeight, 1.0f);
            }
            else
            {
                // Screen exactly 9:16 or taller: the value is the viewport height fraction,
                // centred vertically. For 1080x2400, 1080/0.5625=1920 and 1920/2400=0.8, so y=0.1
                // and height is 0.8; an exact 9:16 screen gives 1.0 and fills it.
                float fScaleWidth = Screen.width / fNormalAspectRatio / Screen.height;
                m_CameraBackground.camera.rect = new Rect(0, 0.5f - fScaleWidth / 2, 1.0f, fScaleWidth);
                m_CameraMain.camera.rect = new Rect(0, 0.5f - fScaleWidth / 2, 1.0f, fScaleWidth);
                m_CameraList.camera.rect = new Rect(0, 0.5f - fScaleWidth / 2, 1.0f, fScaleWidth);
                m_CameraBattle.camera.rect = new Rect(0, 0.5f - fScaleWidth / 2, 1.0f, fScaleWidth);
                m_CameraForeground.camera.rect = new Rect(0, 0.5f - fScaleWidth / 2, 1.0f, fScaleWidth);
                m_CameraTalk.camera.rect = new Rect(0, 0.5f - fScaleWidth / 2, 1.0f, fScaleWidth);
                m_CameraPopup.camera.rect = new Rect(0, 0.5f - fScaleWidth / 2, 1.0f, fScaleWidth);
            }		
        }

        // Read from the same GameObject; Start, CheckIsPatched and FirstSetup all load assets
        // through it.
        GData.dataLoadManager = GetComponent<DataLoadManager>();

        {
            // 実際のファイルからデータ作成.
            _STRINGDATA_.Load(_GAMEDATA_.LoadData(new XmlTextReader(new StringReader( (Resources.Load("setting/string", typeof(TextAsset)) as TextAsset).text))));

        }       

        // 外部設定ロード準備
        LoadSettingAsync();

        if (GData.HttpServerURL == string.Empty)
        {
            m_StartState = StartState.FirstSetup; // タイトル画面への最初のセットアップ
        }
        else
        {
            m_StartState = StartState.StartPatch; // パッチチェック画面へいくぞ
        }

        m_Account = PlayerPrefs.GetString("Account", string.Empty);

        if (g_ServerType == GData.SERVERTYPE.FY)
        {
            StartCoroutine(TELRELIN.Native.GetNotifyTokenCo(this, "OnNotifyToken"));
        }
        else if (g_ServerType == GData.SERVERTYPE.TW_TEST || g_ServerType == GData.SERVERTYPE.TW)
        {
            StartCoroutine(TELRELIN.Native.GetNotifyTokenCo(this, "OnNotifyToken"));

            //MyCard 脫機初始化(不等國際版啟動就初始化沒網路的話會卡啟動!遊戲不會啟動無法取得StringData文字!!)
            if ((m_bMelmelin && m_MyCardSDK != null))
            {
                Debug.Log("Free MyCard init");
                m_MyCardSDK.enabled = true;

            }
        }
        else if (g_ServerType == GData.SERVERTYPE.CN_TEST || g_ServerType == GData.SERVERTYPE.CN_BILI || g_ServerType == GData.SERVERTYPE.CN_UO || g_ServerType == GData.SERVERTYPE.CN_IOS)
        {

            // Every CN server type initialises BSGameSdk with the same fixed arguments.
            BSGameSdk.init(false, "0", "0", "0", "00");
        }

    }
    //server type的string讀取檔案
    public void LoadSettingAsync()
    {
        string PatchURL = string.Empty;

        // Chooses the settings URL from GData.g_ServerType, not from this component's g_ServerType
        // field; any type not listed, TW included, uses the loopback default.
        if (GData.g_ServerType == GData.SERVERTYPE.LOCAL)
        {
            PatchURL = "http://192.168.0.74:5357/fts_setting/";
        }
        else if (GData.g_ServerType == GData.SERVERTYPE.FY)
        {
            PatchURL = "http://192.168.0.74:5357/fts_setting/";
        }
        else if (GData.g_ServerType == GData.SERVERTYPE.CN_TEST)
        {
            PatchURL = "http://203.0.113.10:5358/fts_setting/";
        }
        else if (GData.g_ServerType == GData.SERVERTYPE.CN_BILI )
        {
            PatchURL = "http://203.0.113.10:5359/fts_setting/";
        }
        else if (GData.g_ServerType == GData.SERVERTYPE.CN_UO )
        {
            PatchURL = "http://203.0.113.10:5360/fts_setting/";
        }
        else if (GData.g_ServerType == GData.SERVERTYPE.CN_IOS)
        {
            PatchURL = "http://203.0.113.10:5361/fts_setting/";
        }
        else
        {
            PatchURL = "http://127.0.0.1:5357/fts_setting/";
        }

        // Loads into the temporary cache path without waiting; FirstSetup polls _GAMEDATA_.MD5
        // until it is no longer empty.
        _GAMEDATA_.LoadDataFromURLAsync(PatchURL, Application.temporaryCachePath);
    }
    //SDK登入
    void OnNotifyToken(string token)
    {
        GData.g_NotifyToken = new C2A_NotifyToken();
        GData.g_NotifyToken.Parse(token);

        Debug.Log("token = " + token);
        Debug.Log("GData.g_NotifyToken.token = " + GData.g_NotifyToken.token);

    }

    void Start()
    {
        // SystemMusic defaults to 1, so music plays unless 0 was saved.
        if (PlayerPrefs.GetInt("SystemMusic", 1) != 0)
        {
            NGUITools.PlayMusic(GData.dataLoadManager.LoadAsAudioClip("Data/mus05"));
        }
    }

    void Update()
    {
        switch (this.m_StartState)
        {
            case StartState.StartPatch:
                {
                    CheckIsPatched();
                }
                break;

            case StartState.FirstSetup:
                {
                    FirstSetup();
                }
                break;

            default:
                {
                    // The scheduler is created only in FirstSetup, so ErrorOccured can reach this
                    // branch while it is still null.
                    if (GData.taskScheduler != null)
                    {
                        GData.taskScheduler.Update();
                    }
                }
                break;
        }
    }
    //FPS計算
    void LateUpdate()
    {
        // Before WayToGo, the scheduler is not ticked here and the FPS counter does not advance.
        if (m_StartState != StartState.WayToGo)
            return;
        if (GData.taskScheduler != null)
        {
            GData.taskScheduler.LateUpdate();
        }
        m_nFrameCount++;
        // Example: if 58 frames were counted when the gap reaches 1.0 s, 58 is shown; the window
        // may run slightly past one second.
        if (Time.realtimeSinceStartup - m_fLastShowFPS >= 1.0f)
        {
            m_fLastShowFPS = Time.realtimeSinceStartup;
            m_nShowFPS = m_nFrameCount;
            m_nFrameCount = 0;
        }
    }
    //GUI顯示FPS
    void OnGUI()
    {
        // Draws the last completed count in red at the top-left; the number only changes once the
        // state is WayToGo.
        if (m_bFramePerSecond)
        {
            GUI.color = Color.red;
            GUI.BeginGroup(new Rect(0, 0, 100, 20));
            GUILayout.Label("FPS: " + m_nShowFPS);
            GUI.EndGroup();
        }
    }

    void FixedUpdate()
    {
        if (m_StartState != StartState.WayToGo)
            return;
        if (GData.taskScheduler != null)
        {
            GData.taskScheduler.FixedUpdate();
        }
    }

    void CheckIsPatched()
    {
        // Created once from a loaded prefab and kept in GData, so later frames only poll it.
        if (GData.m_PatcherMainObject == null)
        {
            // 最初パッチオブジェクト作成
            GData.m_PatcherMainObject = ((GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("THSGUIEx/TitleWnd/PatchMainObject"))).GetComponent<PatcherMainObject>();
            GData.m_PatcherMainObject.gameObject.SetActive(true);
        }

        if (GData.m_PatcherMainObject.m_UpdateSucess)
        {
            m_StartState = StartState.FirstSetup;
        }
    }

    void FirstSetup()
    {
        // サーバーから文字列受信完了待ち
        if (_GAMEDATA_.MD5 == string.Empty)
        {
            // An empty MD5 means the remote load started in Awake has not finished.
            return;
        }
        
        // The error dialog's text is string entry 208; while that entry is missing, the dialog
        // can't be built, so keep waiting.
        if (_GAMEDATA_.MD5 == "Unknown Version." && _GAMEDATA_<uint, _STRINGDATA_>.GetData(208) == null)
        {
            // サーバーから文字列まだとれないのでタイトル画面まで行けない
            return;
        }

        if (_GAMEDATA_.MD5 == "Unknown Version.")
        {
            // Setting ErrorOccured first stops FirstSetup from running again and opening a second
            // dialog; both dialog buttons call TitleTask.OnProtocolVersionOK.
            m_StartState = StartState.ErrorOccured;

            CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(208).pString, TitleTask.OnProtocolVersionOK, TitleTask.OnProtocolVersionOK);
            return;
        }

        // m_bMelmelin selects which string entry is passed to FaceBookInterface.Init as its app
        // id.
        if (m_bMelmelin == false)
        {
            FaceBookInterface.Init(_GAMEDATA_<uint, _STRINGDATA_>.GetData(675).pString);
        }
        else
        {
            FaceBookInterface.Init(_GAMEDATA_<uint, _STRINGDATA_>.GetData(676).pString);
        }

        // SNS登録処理（FBはタスク化しない）
        SocialInterface.Init();

        // タスクシステムセットアップ.
        GData.taskScheduler = new TaskScheduler(this);

        // 最初にタスクシステムにアクセスしてはいけない
        GData.taskScheduler.Awake();

        // プレイヤーパラメータできあがったーーーーーーー
        GData.PlayerParams = new PlayerParams();

        // Order here: the scheduler is created, then its Awake runs, then PlayerParams is created,
        // then Start runs; tasks are added only after Start, NetworkTask before TitleTask, both
        // with the argument 50.
        GData.taskScheduler.Start();

        // 最初にNetworkTaskぶちこんじゃいます.
        GData.AddTask(new NetworkTask(50));

        // 次にタイトルタスクいれちゃあいます.
        GData.AddTask(new TitleTask(50));

        // The patcher is null when Awake went straight to FirstSetup, hence the check.
        if( GData.m_PatcherMainObject != null )
            GData.m_PatcherMainObject.gameObject.SetActive(false);

        // From now on FirstSetup is never called again, and LateUpdate and FixedUpdate forward to
        // the scheduler.
        m_StartState = StartState.WayToGo;

        // 聞きたくないかもしれないけど BGM. main menu.
        {
            AudioClip tmpClip = GData.dataLoadManager.LoadAsAudioClip("Data/mus016");

            if ( tmpClip != null )
            {
                AudioSource tmpSound = NGUITools.PlayMusic(tmpClip);

                // BGMusic defaults to ON; any other saved value keeps the clip playing at volume
                // 0.
                if (PlayerPrefs.GetString("BGMusic", "ON") == "ON")
                    tmpSound.volume = 0.7f;
                else
                    tmpSound.volume = 0;
            }
        }
    }
}
