/*
 * GData is a static, global access point for the game. It holds the task scheduler, the data and
 * patcher objects, and the UI cameras. Most of its properties read from or write to
 * gameMainObject, so that object must be assigned before they are used. HttpServerURL turns the
 * current patch type into a patch base address. The task methods pass each call straight to
 * taskScheduler, so it must be set before any task is added or messaged.
 */
using UnityEngine;
using TELRELIN.Tasks;
using TELRELIN.Tasks.Base;
using TELRELIN.Network;
using FY.GameData;
using TELRELIN.Data;
using Oblefen.Tasks;


using TELRELIN.Network.Protocols.GameClient.GameServer;

static public partial class GData
{
    /// <summary>
    /// The values start at 1 and then count up by one, so CN_TEST is 7 and CN_BILI is 8. CN_UO is
    /// set to 9, the value it would get anyway, and CN_IOS is 10.
    /// </summary>
    public enum SERVERTYPE : byte
    {
        LOCAL = 0x0001,
        FY,
        TW_TEST,
        TW,
        JP_TEST,
        JP,
        CN_TEST, //0x0007
        CN_BILI,
        CN_UO = 9,
        CN_IOS
    }

    /// <summary>
    /// BILI is 1 and SJ follows it as 2.
    /// </summary>
    public enum CN_SERVER_CHANNEL : byte
    {
        BILI =0x0001,
        SJ,
    }

    /// <summary>
    /// NONE is 0 and has no address in HttpServerURL, so it yields an empty string.
    /// </summary>
    public enum PatchType : int
    {
        NONE,
        FY_ANDROID,
        FY_IPHONE,
        TW_TEST_ANDROID,
        TW_TEST_IPHONE,
        TW_ANDROID,
        TW_IPHONE,
        TW_IPHONE2,
        JP_TEST_ANDROID,
        JP_TEST_IPHONE,
        CN_TEST_ANDROID,
        CN_TEST_IPHONE,
        CN_ANDROID,
        CN_IPHONE,
        CN_IPHONE2,
        CN_COMBINE1_ANDROID,
        CN_COMBINE1_IPHONE,
        CN_COMBINE2_ANDROID,
        CN_COMBINE2_IPHONE
    }
    public enum FontType : int
    {
        TW,
        JP,
        CN,
    }

    /// <summary>
    /// Every task and message wrapper below calls this directly, so a call made before it is
    /// assigned throws NullReferenceException.
    /// </summary>
    public static TaskScheduler taskScheduler;
    /// <summary>
    /// It is the backing store for the server, patch, font, account and feature-flag properties,
    /// which all dereference it.
    /// </summary>
    public static GameMainObject gameMainObject;
    static public DataLoadManager dataLoadManager;

    static public PatcherMainObject m_PatcherMainObject;

    // UI表示用のカメラがほしくてカメラ作っちゃったよ
    static public UIPanel m_MainPanel = null;
    static public Camera m_CameraClear = null;
    static public UICamera m_CameraBackground = null;
    static public UICamera m_CameraMain = null;
    static public UICamera m_CameraList = null;
    static public UICamera m_CameraBattle = null;
    static public UICamera m_CameraForeground = null;
    static public UICamera m_CameraTalk = null;
    static public UICamera m_CameraPopup = null;

    /// <summary>
    /// One instance is created when the class initializes and is shared by every user of GData.
    /// </summary>
    static public C2A_NotifyToken g_NotifyToken = new C2A_NotifyToken();
    static public PlayerParams PlayerParams { get;set;}

    /// <summary>
    /// It is hard-wired to false, so any code guarded by it never runs.
    /// </summary>
    static public bool IsSelfDebugMode { get { return false; } }

    /// <summary>
    /// DESKTOP用
    /// GameMainObjectに入っている変数を参照する.
    /// </summary>
    static public SERVERTYPE g_ServerType { get { return gameMainObject.g_ServerType; } }
    /// <summary>
    /// The time is stored as an offset from app startup. For example, setting 12:00:00 at 100 s
    /// since startup stores 11:58:20, and reading at 130 s gives 12:00:30, so the server clock
    /// advances with local real time.
    /// </summary>
    static public System.DateTime ServerTime
    {
        get { return gameMainObject.g_ServerTime.AddSeconds((float)Time.realtimeSinceStartup); }
        set { gameMainObject.g_ServerTime = value.AddSeconds(-Time.realtimeSinceStartup); }
    }
    static public PatchType g_PatchType { get { return gameMainObject.g_PatchType; } }
    static public FontType g_FontType { get { return gameMainObject.g_FontType; } }
    /// <summary>
    /// It checks g_PatchType against each member in turn and returns the first match. Callers
    /// should expect an empty string when no branch matches.
    /// </summary>
    static public string HttpServerURL
    {
        get
        {
			if( g_PatchType == PatchType.FY_ANDROID) return "http://203.0.113.11/fts/Android/";
            if (g_PatchType == PatchType.FY_IPHONE) return "http://203.0.113.11/fts/iPhone/";
            if (g_PatchType == PatchType.TW_TEST_ANDROID) return "http://203.0.113.12/fts/Android/";
            if (g_PatchType == PatchType.TW_TEST_IPHONE) return "http://203.0.113.12/fts/iPhone/";
            if (g_PatchType == PatchType.TW_ANDROID) return "http://203.0.113.13/fts2/Android/";
            if (g_PatchType == PatchType.TW_IPHONE) return "http://203.0.113.13/fts2/iPhone/";
            if (g_PatchType == PatchType.TW_IPHONE2) return "http://203.0.113.13/fts/iPhone2/";
            if (g_PatchType == PatchType.JP_TEST_ANDROID) return "http://203.0.113.14:30055/fts/Android/";
            if (g_PatchType == PatchType.JP_TEST_IPHONE) return "http://203.0.113.14:30055/fts/iPhone/";
            if (g_PatchType == PatchType.CN_TEST_ANDROID) return "http://patch.example/fts/patch/Android_test/";
            if (g_PatchType == PatchType.CN_TEST_IPHONE) return "http://patch.example/fts/patch/iPhone_test/";
            if (g_PatchType == PatchType.CN_ANDROID) return "http://patch.example/fts/patch/Android/";
            if (g_PatchType == PatchType.CN_IPHONE) return "http://patch.example/fts/patch/iPhone/";
            if (g_PatchType == PatchType.CN_IPHONE2) return "http://patch.example/fts/patch/iPhone2/";
            if (g_PatchType == PatchType.CN_COMBINE1_ANDROID) return "http://patch.example/fts/patch/Android_combine1/";
            if (g_PatchType == PatchType.CN_COMBINE1_IPHONE) return "http://patch.example/fts/patch/iPhone_combine1/";
            if (g_PatchType == PatchType.CN_COMBINE2_ANDROID) return "http://patch.example/fts/patch/Android_combine2/";
            if (g_PatchType == PatchType.CN_COMBINE2_IPHONE) return "http://patch.example/fts/patch/iPhone_combine2/";
            // This is reached for PatchType.NONE or for any value outside the listed members.
            return string.Empty;
        }
    }

    /// <summary>
    /// アカウント依存のデータ.
    /// </summary>
    static public string g_pAccount
    {
        get { return gameMainObject.m_Account; }
        // The old value must be compared before it is overwritten. Assigning the same account
        // again keeps TitleTask.g_EntryWorld.
        set
        {
            if (gameMainObject.m_Account != value)
            {
                // 再ログインが必要になったので空にする
                TitleTask.g_EntryWorld = null;
            }

            gameMainObject.m_Account = value;
        }
    }
    /// <summary>
    /// These flags are read-only and read live from gameMainObject on every access, so they reflect
    /// its current values.
    /// </summary>
    static public bool g_bGooglePlay { get { return gameMainObject.m_bGooglePlay; } }
    static public bool g_bMyCard { get { return gameMainObject.m_bMyCard; } }
    static public bool g_bWorldBoss { get { return gameMainObject.m_bWorldBoss; } }
    static public bool g_bMonthLogin { get { return gameMainObject.m_bMonthLogin; } }
    static public bool g_bExploreAcce { get { return gameMainObject.m_bExploreAcce; } }
    static public bool g_bFBShare { get { return gameMainObject.m_bFBShare; } }
    static public bool g_bMelmelin { get { return gameMainObject.m_bMelmelin; } }
    static public bool g_bPVP { get { return gameMainObject.m_bPVP; } }

    /// <summary>
    /// The backing fields are plain statics. The ID defaults to 0 and the name to null, while the
    /// access key starts as an empty string.
    /// </summary>
    static int _bsgameUserID;
    static public int g_bsgameUserID
    {
        get
        {
            return GData._bsgameUserID;
        }
        set { GData._bsgameUserID = value; }
    }

    static string _bsgameUserName;

    static public string g_bsgameUserName
    {
        get
        {
            return GData._bsgameUserName;
        }
        set { GData._bsgameUserName = value; }
    }

    static string _bsgameAccessKey = string.Empty;

    static public string g_bsgameAccessKey
    {
        get
        {
            return GData._bsgameAccessKey;
        }
        set { GData._bsgameAccessKey = value; }
    } 

    
    //////////////////////////////////////////////////////////////////////////////////////////
    static public uint AddTask(Task task)
    {
        // It returns the scheduler's id for the task. That id can be passed to the uint overloads
        // of ReleaseTask, SendMessage and PostMessage.
        return taskScheduler.AddTask(task);
    }

    /// <summary>
    /// The three overloads release by task type, by task instance or by id returned from AddTask.
    /// </summary>
    static public void ReleaseTask(TaskType taskType)
    {
        taskScheduler.ReleaseTask(taskType);
    }

    static public void ReleaseTask(Task task)
    {
        taskScheduler.ReleaseTask(task);
    }

    static public void ReleaseTask(uint taskId)
    {
        taskScheduler.ReleaseTask(taskId);
    }

    static public void ReleaseAllTask()
    {
        taskScheduler.ReleaseAllTask();
    }

    /// <summary>
    /// The SendMessage overloads return nothing, while the PostMessage overloads pass back whatever
    /// object the scheduler returns.
    /// </summary>
    static public void SendMessage(TaskType targetTaskType, int messageID, object param)
    {
        taskScheduler.SendMessage(targetTaskType, messageID, param);
    }

    static public void SendMessage(uint targetTaskId, int messageID, object param)
    {
        taskScheduler.SendMessage(targetTaskId, messageID, param);
    }

    static public object PostMessage(TaskType targetTaskType, int messageID, object param)
    {
        return taskScheduler.PostMessage(targetTaskType, messageID, param);
    }

    static public object PostMessage(uint targetTaskId, int messageID, object param)
    {
        return taskScheduler.PostMessage(targetTaskId, messageID, param);
    }

    static public object PostMessage(Message msg)
    {
        return taskScheduler.PostMessage(msg);
    }

    /// <summary>
    /// It only reports whether a task of that type can be found. GetTask returns the task itself.
    /// </summary>
    static public bool TryGetTask(TaskType taskType)
    {
        return taskScheduler.TryGetTask(taskType);
    }

    static public Task GetTask(TaskType taskType)
    {
        return taskScheduler.GetTask(taskType);
    }

    // 常用向けに短くしてみる.
    static public void PostMessageForFieldTask(int messageID, object param)
    {
        // This is a shortcut whose target is fixed to TaskType.FieldTask.
        taskScheduler.PostMessage(TaskType.FieldTask, messageID, param);
    }

    static public void SendMessageForFieldTask(int messageID, object param)
    {
        taskScheduler.SendMessage(TaskType.FieldTask, messageID, param);
    }

    // 文字列テーブル
    static public _STRINGDATA_ GetData(uint id)
    {
        // It looks up the string table entry for the id through the generic _GAMEDATA_ store,
        // keyed by uint.
        return _GAMEDATA_<uint, _STRINGDATA_>.GetData(id);
    }

}
