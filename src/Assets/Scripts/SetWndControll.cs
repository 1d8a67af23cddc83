/*
 * Runs the animated main settings menu: a title and a column of menu buttons slide in from the
 * left on open and slide back out before the chosen sub-window opens. Start calls Init and then
 * Open, which hides or shows buttons by server type and player data, stacks the visible ones, and
 * starts staggered slide-in coroutines. A menu choice goes through Leave: the menu items slide out
 * last to first, then TitleLeaveEffect either opens a sub-window controller (created from
 * Resources on first use) or hands the name to MainScreenControll and destroys this object. While
 * a sub-window is open, m_NowScene routes ChangeScene and TouchBack to that window's controller.
 * Account-binding flows open a URL through the native layer, read the token or identity that comes
 * back, and post lock or check packets to the server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using FY.GameData;
using TELRELIN.NetworkTasks;
using FY;
using Oblefen.Tasks;
using TELRELIN.Tasks.Base;

public class SetWndControll : MonoBehaviour
{
    /// <summary>
    /// Selects which controller ChangeScene and TouchBack forward to; TitleLeaveEffect sets it when
    /// a sub-window opens, and Open resets it to MAIN.
    /// </summary>
    public enum Scene
    {
        MAIN,//메인스크린
        SYSTEM,// 설정
        HELP,// 도움말
        HEROBOOK,
        STORY,//사건의숲 (이벤트) 

        VITEM,
        CONTINUE_CODE,
        ITEM_CHANGE,
    }

    public GameObject m_Title;
    public GameObject m_Menu;
    
    /// <summary>
    /// Stagger in seconds between menu items, multiplied by the item index. With 0.05 and four
    /// items the slide-in delays are 0, 0.05, 0.10 and 0.15.
    /// </summary>
    public float m_fMoveTimeDelta = 0.05f;
    /// <summary>
    /// Used as the duration in seconds of each slide, not as a speed: Factor = elapsed /
    /// m_fMoveSpeed runs from 0 to 1.
    /// </summary>
    public float m_fMoveSpeed = 0.3f;

    private GameObject m_TSParent;

    public List<GameObject> m_MenuList = new List<GameObject>();
    /// <summary>
    /// World position of the title before Init shifts it; every title slide is measured from this
    /// point.
    /// </summary>
    private Vector3 m_TitleStartPos;
    private bool m_bStartOpen = false;
    public MainScreenControll m_MainScreenControll;
    public HelpControl m_HelpControl;
    public VItemControll m_VItemControll;
    public SystemControll m_SystemControll;
    public AdventurerBook m_AdventurerBook;
    public ContinueCodeControl m_ContinueCodeControl;
    public StoryWndControll m_StoryWndControll;
    public ItemChangeControl m_ItemChangeControl;
    public GameObject[] m_ButtonList;

    private string m_MKID = string.Empty;

    /// <summary>
    /// Set by Leave and cleared in TitleLeaveEffect, so extra menu taps during the leave animation
    /// start no second set of coroutines.
    /// </summary>
    private bool m_MenuLock = false;
    public UISprite m_Background;
    protected Material m_BackgroundMat = null;

    /// <summary>
    /// Copies the atlas material so that setting _AlphaTex changes only this background and not the
    /// shared atlas material.
    /// </summary>
    void Awake()
    {
        if (m_Background != null)
        {
            m_BackgroundMat = new Material(m_Background.atlas.spriteMaterial);
            m_BackgroundMat.SetTexture("_AlphaTex", m_Background.atlas.texture);
            m_Background.material = m_BackgroundMat;
        }
    }

	// Use this for initialization
	void Start () 
    {
        // Init must run before Open: it records the title's start position and moves the menu down
        // 800, which Open's +800 shift then cancels.
        Init();
        Open();
        m_TSParent = transform.parent.gameObject;
        // Assigned after Open, but MenuOpenEffect reads this field only after its delay and slide
        // finish, which is later than this line.
        m_MainScreenControll = m_TSParent.GetComponent<MainScreenControll>();

        
	}
	
	// Update is called once per frame
	void Update () 
    {
        //임시 바로 오픈
        if (m_bStartOpen == false)
        {
            // Runs once. Each menu item not already at x = -750 is pushed 750 units left, so it
            // waits off to the left until its own MenuOpenEffect slides it from -750 to 0.
            m_bStartOpen = true;
            foreach (var Current in m_MenuList)
            {
                if (Current.transform.localPosition.x != -750.0f)
                {
                    Current.transform.localPosition += new Vector3(-750.0f, 0.0f, 0.0f);
                }
            }
        }
	}

    public MonthLoginControl m_MonthLoginControl;
    public Scene m_NowScene = Scene.MAIN;

    /// <summary>
    /// From MAIN the name starts the leave animation. In any other scene the open sub-window's
    /// controller gets the name and handles it itself.
    /// </summary>
    public void ChangeScene(string pNextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave(pNextWnd);
                break;
            case Scene.SYSTEM:
                m_SystemControll.ChangeScene(pNextWnd);
                break;
            case Scene.HELP:
                m_HelpControl.ChangeWnd(pNextWnd);
                break;
            case Scene.HEROBOOK:
                m_AdventurerBook.ChangeWnd(pNextWnd);
                break;
            case Scene.VITEM:
                m_VItemControll.ChangeScene(pNextWnd);
                break;
            case Scene.CONTINUE_CODE:
                m_ContinueCodeControl.ChangeScene(pNextWnd);
                break;
            case Scene.STORY:
                m_StoryWndControll.ChangeScene(pNextWnd);
                break;
            case Scene.ITEM_CHANGE:
                m_ItemChangeControl.ChangeWnd(pNextWnd);
                break;

            default:
                break;
        }
    }


    /// <summary>
    /// Title moves in world space, 750 left; the menu container moves 800 down. Both offsets are
    /// undone later by the open animations.
    /// </summary>
    private void Init()
    {
        m_TitleStartPos = m_Title.transform.position;
        m_Title.transform.position += new Vector3(-750.0f, 0.0f, 0.0f);
        m_Menu.transform.position += new Vector3(0.0f, -800.0f, 0.0f);
    }

    /// <summary>
    /// On the main menu back quits the app through MainScreenControll; otherwise the active
    /// sub-window handles back.
    /// </summary>
    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                m_MainScreenControll.AppQuit();
                break;
            case Scene.HELP:
                m_HelpControl.TouchBack();
                break;
            case Scene.VITEM:
                m_VItemControll.TouchBack();
                break;
            case Scene.SYSTEM:
                m_SystemControll.TouchBack();
                break;
            case Scene.HEROBOOK:
                m_AdventurerBook.TouchBack();
                break;
            case Scene.CONTINUE_CODE:
                m_ContinueCodeControl.TouchBack();
                break;
            case Scene.STORY:
                m_StoryWndControll.TouchBack();
                break;
            case Scene.ITEM_CHANGE:
                m_ItemChangeControl.TouchBack();
                break;
            default:
                break;
        }
    }


    public void Open()
    {
        // Button 1 shows only when a government entry whose pUrl contains "VITEMLOCK" exists and
        // its uPic is not 1; with no such entry it stays hidden.
        M2C_DB_GOVERNMENT_DATA GetGovernObject = new M2C_DB_GOVERNMENT_DATA();
        M2C_DB_GOVERNMENT_DATA GOVERN = GData.PlayerParams.m_GovernmentList.Values.ToList().Find(x => x.pUrl.Contains("VITEMLOCK"));
        m_ButtonList[1].SetActive(GOVERN != null && GOVERN.uPic != 1);

        // Buttons 8 and 9 show only for the LOCAL, JP and JP_TEST server types; buttons 10 and 11
        // are always hidden here.
        if(GData.g_ServerType == GData.SERVERTYPE.LOCAL || GData.g_ServerType == GData.SERVERTYPE.JP || GData.g_ServerType == GData.SERVERTYPE.JP_TEST)
        {
            m_ButtonList[8].SetActive(true);
            m_ButtonList[9].SetActive(true);
        }
        else
        {
            m_ButtonList[8].SetActive(false);
            m_ButtonList[9].SetActive(false);
        }

        m_ButtonList[10].SetActive(false);
        m_ButtonList[11].SetActive(false);

        //스토리버튼
        m_ButtonList[12].SetActive((GData.PlayerParams.m_uFlag & 128) == 0);

        // Counts visible buttons placed so far. Each active button goes 156 units below the
        // previous one, so if only buttons 0, 2 and 5 are active they land at y = 0, -156 and -312
        // with no gaps.
        int DeadCount = 0;
        for (int i = 0; i < m_ButtonList.Length; i++)
        {
            if (m_ButtonList[i].activeInHierarchy == false)
                continue;

            m_ButtonList[i].transform.localPosition = new Vector3(0.0f, -156.0f * DeadCount, 0.0f);
            ++DeadCount;
        }

        NGUITools.SetActive(m_Title, true);
        NGUITools.SetActive(m_Menu, true);
        // Cancels Init's or TitleLeaveEffect's 800-unit downward shift, bringing the menu
        // container back to its resting height.
        m_Menu.transform.position += new Vector3(0.0f, 800.0f, 0.0f);
        m_NowScene = Scene.MAIN;

        StartCoroutine(TitleOpenEffect());

        // Item i waits m_fMoveTimeDelta * i before sliding, so items enter top to bottom one after
        // another.
        for (int i = 0; i < m_MenuList.Count; ++i)
        {
            StartCoroutine(MenuOpenEffect(i, m_fMoveTimeDelta * i));
        }


        
        // Requests adventurer book data from the server only when the local list is still empty.
        if (GData.PlayerParams.m_HeroBookList.Count == 0)
        {
            C2M_RequestInitAdventurerBook Packet = new C2M_RequestInitAdventurerBook();
            NetworkTask.PostPacket(Packet);
        }
    }

    private void Leave(string pNextWnd)
    {
        if (m_MenuLock == true)
            return;

        m_MenuLock = true;

        // Runs in reverse order: the last item gets delay 0 and item 0 gets the longest delay, so
        // item 0 finishes last and then starts the title's exit in MenuLeaveEffect.
        for (int i = m_MenuList.Count - 1; i >= 0; --i)
        {
            StartCoroutine(MenuLeaveEffect(i, pNextWnd, m_fMoveTimeDelta * (m_MenuList.Count - 1 - i)));
        }
        
    }





    private void NewsClick()
    {
        // Goes through ChangeScene, so from the main menu this reaches Leave and, since "NewsWnd"
        // matches no case in TitleLeaveEffect, ends in MainScreenControll.LoadNextWnd.
        ChangeScene("NewsWnd");
    }

    private void Story()
    {
        Leave("Story");
    }

    private void SystemClick()
    {
        Leave("System");
    }

    private void HelpClick()
    {
        Leave("Help");
    }

    private void ItemChange()
    {
        Leave("ItemChange");
    }

    private void InviteCode()
    {
        // The window is named so InputInviteCodeOK can find it again through CommonAskWnd.Get;
        // string 1039 is passed both as the title argument and as the text the confirm check
        // compares against.
        CommonInputWnd pInput   = CommonInputWnd.CreateCommonInputWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1041).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(1039).pString, InputInviteCodeOK, null);
        pInput.name     = "InputInviteCode";
    }

    /// <summary>
    /// Returns true on every path. If the window is gone nothing is sent, and if the text still
    /// equals string 1039 a notice is shown instead of a packet.
    /// </summary>
    private bool InputInviteCodeOK()
    {
        CommonInputWnd pInput   = CommonAskWnd.Get("InputInviteCode") as CommonInputWnd;

        if(pInput == null)
            return true;

        if (pInput.m_ContentLabel.text == _GAMEDATA_<uint, _STRINGDATA_>.GetData(1039).pString)
        {
            CommonAskWnd.CreateCommonAskWnd(" ", _GAMEDATA_<uint, _STRINGDATA_>.GetData(1039).pString, null, null);
            return true;
        }

	    // The label text is sent as typed, with no trimming or local format check.
	    C2M_InputInviteCode Protocol    = new C2M_InputInviteCode
        {
            pInvite = pInput.m_ContentLabel.text
        };
        NetworkTask.PostPacket(Protocol);

        return true;

    }

    void FaceBookAccountLock()
    {
        // Only accounts whose id has neither the "fb_" nor the "gl_" prefix get the yes/no prompt;
        // IsOK runs on yes. Other accounts get message 713 with no action.
        if (GData.g_pAccount.StartsWith("fb_") == false && GData.g_pAccount.StartsWith("gl_") == false)
        {
            CommonAskWnd.CreateCommonYesNoWnd(
                _GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(715).pString, new CommonAskWnd.Func(IsOK), null);
        }
        else
        {
            CommonAskWnd.CreateCommonAskWnd(
             _GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(713).pString, null, null);
        }
    }

    void GoogleAccountLock()
    {
        // Same prefix test as FaceBookAccountLock, but confirming runs IsOK2.
        if (GData.g_pAccount.StartsWith("fb_") == false && GData.g_pAccount.StartsWith("gl_") == false)
        {
            CommonAskWnd.CreateCommonYesNoWnd(
                _GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(718).pString, new CommonAskWnd.Func(IsOK2), null);
        }
        else
        {
            CommonAskWnd.CreateCommonAskWnd(
                _GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(713).pString, null, null);
        }
    }

    void MKAccountLock()
    {
        // Passes this object's name and "OnBindMK" as the callback, and "openid.mode=id_res" as
        // the last argument; OnBindMK then receives the returned text.
        TELRELIN.Native.OpenUrl(_GAMEDATA_<uint, _STRINGDATA_>.GetData(257).pString,
            name, "OnBindMK", "openid.mode=id_res");
        
    }

    private void ContinueCode()
    {
        Leave("ContinueCode");
    }

    private bool IsOK()
    {
        // The URL comes from string 250; the callback is the OnBindFacebook coroutine, and
        // "access_token=" is the last argument, matching the key that coroutine looks for.
        TELRELIN.Native.OpenUrl(_GAMEDATA_<uint, _STRINGDATA_>.GetData(250).pString,
            name, "OnBindFacebook", "access_token=");
        return true;
    }

    private bool IsOK2()
    {
        TELRELIN.Native.OpenUrl(_GAMEDATA_<uint, _STRINGDATA_>.GetData(251).pString,
            name, "OnBindGoogle", "access_token=");
        return true;
    }

    IEnumerator OnBindFacebook(string ReceivedCode)
    {
        // The received text is parsed as query parameters; without an access_token nothing is
        // shown or sent.
        System.Collections.Hashtable table = TELRELIN.Utility.ParseQuery(ReceivedCode);
        if (table.ContainsKey("access_token") == false)
        {
            yield break;
        }

        // The loading overlay gets no practical timeout (float.MaxValue); the error branch below
        // removes it, and on success it stays up after the lock packet is posted.
        NowLoading.CreateNowLoading(float.MaxValue, null);

        WWW www = new WWW("https://graph.facebook.com/me?access_token=" + table["access_token"]);
        yield return www;

        // Unity's WWW leaves error null or empty on success, so both checks are needed to treat
        // only real failures as errors.
        if (www.error != null && www.error != string.Empty)
        {
            NowLoading.DestroyNowLoading();
            yield break;
        }

        Newtonsoft.Json.Linq.JObject jsonData = Newtonsoft.Json.Linq.JObject.Parse(www.text);
        Newtonsoft.Json.Linq.JToken outData = null;

        // The profile JSON must carry an "id" field; that id becomes the lock id.
        if (jsonData.TryGetValue("id", out outData) == false)
		{
			yield break;
		}
            
		// Lock type 1 pairs with the "fb_" prefix, the same prefix FaceBookAccountLock checks to
		// decide whether binding is offered.
		C2M_AccountLock Protocol = new C2M_AccountLock();
        Protocol.cLockType = 1;
        Protocol.pLockID = "fb_" + outData.ToString();
		NetworkTask.PostPacket(Protocol);
    }

    IEnumerator OnBindGoogle(string ReceivedCode)
    {
        // Same sequence as OnBindFacebook, but against the Google userinfo endpoint.
        System.Collections.Hashtable table = TELRELIN.Utility.ParseQuery(ReceivedCode);
        if (table.ContainsKey("access_token") == false)
        {
            yield break;
        }

        NowLoading.CreateNowLoading(float.MaxValue, null);

        WWW www = new WWW("https://www.googleapis.com/oauth2/v1/userinfo?access_token=" + table["access_token"]);
        yield return www;

        if (www.error != null && www.error != string.Empty)
        {
            NowLoading.DestroyNowLoading();
            yield break;
        }

        Newtonsoft.Json.Linq.JObject jsonData = Newtonsoft.Json.Linq.JObject.Parse(www.text);
        Newtonsoft.Json.Linq.JToken outData = null;

        if (jsonData.TryGetValue("id", out outData) == false)
        {
            yield break;
        }

        // Lock type 2 with the "gl_" prefix; OnBindMK's path later uses type 3 with "mk_".
        C2M_AccountLock Protocol = new C2M_AccountLock();
        Protocol.cLockType = 2;
        Protocol.pLockID = "gl_" + outData.ToString();
        NetworkTask.PostPacket(Protocol);
    }

    IEnumerator OnBindMK(string ReceivedCode)
    {
        Debug.Log("ReceivedCode received\n");
        // The text arrives URL-escaped and is unescaped first, so the '?' and '/' separators
        // searched for below can be found.
        string Rechange = WWW.UnEscapeURL(ReceivedCode);
        Debug.Log("Rechange done\n");

        //?앞 부분 제거
        int Index = Rechange.IndexOf('?');
        if (Index < 0)
        {
            Debug.Log("Rechange Not Find '?'\n");
            yield break;
        }

        Debug.Log("index = " + Index);

        System.Collections.Hashtable table = TELRELIN.Utility.ParseQuery(Rechange.Substring(Index + 1));
        if (table.ContainsKey("openid.identity") == false)
        {
            Debug.Log("table ContainsKey(openid.identity) false\n");
            yield break;
        }

        // The id is the last path segment of openid.identity: a value ending in "/abc/123" yields
        // "123". A value with no '/' stops here.
        Index = table["openid.identity"].ToString().LastIndexOf('/');
        if (Index < 0)
        {
            Debug.Log("Rechange Not Find '/'\n");
            yield break;
        }

        NowLoading.CreateNowLoading(float.MaxValue, null);

        // Only checks the id with the server; BindMKRepsonse handles the reply.
        C2M_MKCheck Protocol = new C2M_MKCheck();
        Protocol.MKID = table["openid.identity"].ToString().Substring(Index + 1);
        NetworkTask.PostPacket(Protocol);
    }

    public void BindMKRepsonse(M2C_MKCheck protocol)
    {
        // Stored so the confirm callbacks IsOK3 and IsOK4 can use the id after the dialog closes.
        m_MKID = protocol.MKID;
        //이미 계정이 있다
        if (protocol.IsBind == true)
        {
            // The id is already bound to an account, so confirming (IsOK4) switches this device to
            // that account instead of binding.
            CommonAskWnd.CreateCommonYesNoWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(753).pString, new CommonAskWnd.Func(IsOK4), null);
        }
        else
        {
            // The id is unbound, so confirming (IsOK3) binds it to the current account as lock
            // type 3.
            CommonAskWnd.CreateCommonYesNoWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(752).pString, new CommonAskWnd.Func(IsOK3), null);
        }
    }

    private bool IsOK3()
    {
        // With no stored id, nothing is sent.
        if (m_MKID == string.Empty)
            return true;

        C2M_AccountLock Protocol = new C2M_AccountLock();
        Protocol.cLockType = 3;
        Protocol.pLockID = "mk_" + m_MKID;
        NetworkTask.PostPacket(Protocol);
        return true;
    }

    private bool IsOK4()
    {
		// Replaces the current account with the bound one and saves it under the "Account" key in
		// PlayerPrefs.
		GData.g_pAccount = "mk_" + m_MKID;
		PlayerPrefs.SetString("Account", GData.g_pAccount);
        // Run on GData.gameMainObject rather than on this component, so the coroutine keeps going
        // even if this menu's object is destroyed during the switch.
        GData.gameMainObject.StartCoroutine(Change());
        return true;
    }


	/// <summary>
	/// Re-logs in under the new account: shows the switching screen, drops any loading overlay,
	/// releases the main task, starts login, waits until a new MainScreenControll instance exists,
	/// then runs the switching coroutine.
	/// </summary>
	IEnumerator Change()
	{
        Switching.CreateSwitching(false);

        if (NowLoading.g_Instance != null)
        {
            Destroy(NowLoading.g_Instance.gameObject);
        }

        GData.ReleaseTask(TaskType.MainTask);

		GData.gameMainObject.StartCoroutine(TitleTask.C2A_Login());

		// Polls once per frame; if login never creates a main screen, this loop never ends.
		while (MainScreenControll.g_Instance == null)
		{
			yield return null;
		}

		GData.gameMainObject.StartCoroutine(Switching.g_Instance.Co());
	}

    public void InputVItemNo()
    {
        Leave("VItem");
    }

    public void OpenHeroBook()
    {
        Leave("HeroBook");
    }

    public void MonthLogin()
    {
        // Does nothing if a month-login window is already open through this field, or if the
        // player has no MONTHLOGIN award record.
        DB_AWARD_RECORD MonthRecord = null;
        if( m_MonthLoginControl != null )
            return;

        if (GData.PlayerParams.m_AwardRecords.TryGetValue((byte)AWARDRECORD_TYPE.MONTHLOGIN, out MonthRecord) == false)
            return;

        // The prefab is parented to the main panel, not to this menu, and opened without the stamp
        // effect.
        m_MonthLoginControl = ((GameObject)Instantiate(Resources.Load("THSGUIEx/MainScreen/MonthLogin"))).GetComponent<MonthLoginControl>();
        if (m_MonthLoginControl != null)
        {
            m_MonthLoginControl.transform.parent = GData.m_MainPanel.transform;
            m_MonthLoginControl.m_MainScreenControl = m_MainScreenControll;
            m_MonthLoginControl.m_ShowStempEffect = false;
            m_MonthLoginControl.Open(MonthRecord);
        }
    }






    /// <summary>
    /// Slides the title from 750 left of its start back to it. At half of m_fMoveSpeed, Factor is
    /// 0.5 and the offset is -375. The final assignment snaps it exactly into place, since the loop
    /// usually ends short of Factor 1.
    /// </summary>
    IEnumerator TitleOpenEffect()
    {
        Vector3 TitleMoveDis = new Vector3(-750.0f, 0.0f, 0.0f);
        float startTime = Time.time;
        while (Time.time - startTime < m_fMoveSpeed)
        {
            float Factor = (Time.time - startTime) / m_fMoveSpeed;
            m_Title.transform.position = m_TitleStartPos + TitleMoveDis * (1.0f - Factor);
            yield return new WaitForEndOfFrame();
        }

        m_Title.transform.position = m_TitleStartPos;
    }

    

    IEnumerator MenuOpenEffect(int nIndex, float fDelayTime)
    {
        // Until this delay ends, the item stays where Update shifted it, at x = -750.
        yield return new WaitForSeconds(fDelayTime);
        Vector3 MoveDis = new Vector3(-750.0f, 0.0f, 0.0f);
        // Only x is animated, from -750 to 0; y and z are kept.
        Vector3 StartPos = new Vector3(0.0f, m_MenuList[nIndex].transform.localPosition.y, m_MenuList[nIndex].transform.localPosition.z);

        float startTime = Time.time;
        while (Time.time - startTime < m_fMoveSpeed)
        {
            float Factor = (Time.time - startTime) / m_fMoveSpeed;
            m_MenuList[nIndex].transform.localPosition = StartPos + MoveDis * (1.0f - Factor);
            yield return new WaitForEndOfFrame();
        }

        m_MenuList[nIndex].transform.localPosition = StartPos;

        // When the last item finishes, MainScreenControll's TransparentMark is turned off if it is
        // showing.
        if (nIndex == m_MenuList.Count - 1 && m_MainScreenControll.TransparentMark.activeSelf == true)
        {
            m_MainScreenControll.TransparentMark.SetActive(false);
        }        
    }

    IEnumerator TitleLeaveEffect(string pNextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750.0f, 0.0f, 0.0f);
        float startTime = Time.time;
        while (Time.time - startTime < m_fMoveSpeed)
        {
            float Factor = (Time.time - startTime) / m_fMoveSpeed;
            // Reverse of TitleOpenEffect: the offset grows from 0 to -750 as Factor goes from 0 to
            // 1.
            m_Title.transform.position = m_TitleStartPos + TitleMoveDis * (Factor);
            yield return new WaitForEndOfFrame();
        }
        m_Title.transform.position = m_TitleStartPos + TitleMoveDis;

        // Unlocks the menu, pushes the menu container 800 down so the next Open's +800 restores
        // it, and hides title and menu before the target opens.
        m_MenuLock = false;
        m_Menu.transform.position -= new Vector3(0.0f, 800.0f, 0.0f);
        m_Title.SetActive(false);
        m_Menu.SetActive(false);

        // Each known name sets m_NowScene, creates its controller from a Resources prefab if none
        // exists, parents it under this object, links it back, opens it, and sets
        // m_bNeedUnloadAssets on MainScreenControll.
        switch (pNextWnd)
        {
            case "VItem":
                m_NowScene = Scene.VITEM;

                if (m_VItemControll == null)
                {
                    m_VItemControll = ((GameObject)Instantiate(Resources.Load("THSGUIEx/SetWnd/04_VItem"))).GetComponent<VItemControll>();
                    m_VItemControll.gameObject.transform.parent = transform;
                    m_VItemControll.m_SetWndControll = this;
                }
                m_VItemControll.Open();
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                
                break;
            case "System":
                m_NowScene = Scene.SYSTEM;

                if (m_SystemControll == null)
                {
                    m_SystemControll = ((GameObject)Instantiate(Resources.Load("THSGUIEx/SetWnd/02_System"))).GetComponent<SystemControll>();
                    m_SystemControll.gameObject.transform.parent = transform;
                    m_SystemControll.m_SetWndControll = this;
                }
                m_SystemControll.Open();
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                break;
            case "Help":
                m_NowScene = Scene.HELP;

                if (m_HelpControl == null)
                {
                    m_HelpControl = ((GameObject)Instantiate(Resources.Load("THSGUIEx/SetWnd/03_Help"))).GetComponent<HelpControl>();
                    m_HelpControl.gameObject.transform.parent = transform;
                    m_HelpControl.m_SetWndControll = this;
                }
                m_HelpControl.Open();
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                break;
            case "HeroBook":
                // Unlike the other cases, the back-links here are set after Open, on every visit,
                // and the object is activated explicitly.
                if (m_AdventurerBook == null)
                {
                    GameObject Organize = ((GameObject)Instantiate(Resources.Load("THSGUIEx/SetWnd/AdventurerBook")));
                    Organize.transform.parent = transform;
                    m_AdventurerBook = Organize.GetComponent<AdventurerBook>();
                }

                m_NowScene = Scene.HEROBOOK;
                m_AdventurerBook.gameObject.SetActive(true);
                m_AdventurerBook.Open();
                m_AdventurerBook.m_MainScreenControll = m_MainScreenControll;
                m_AdventurerBook.m_SetWndControll = this;
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                break;
            case "ContinueCode":
                if (m_ContinueCodeControl == null)
                {
                    m_ContinueCodeControl = ((GameObject)Instantiate(Resources.Load("THSGUIEx/SetWnd/05_ContinueCode"))).GetComponent<ContinueCodeControl>();
                    m_ContinueCodeControl.transform.parent = transform;
                    m_ContinueCodeControl.m_SetWndControll = this;
                }
                m_NowScene = Scene.CONTINUE_CODE;
                m_ContinueCodeControl.Open();
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                break;
            case "Story":
                m_NowScene = Scene.STORY;

                if (m_StoryWndControll == null)
                {
                    m_StoryWndControll = ((GameObject)Instantiate(Resources.Load("THSGUIEx/VestigesWnd/VES_STORY"))).GetComponent<StoryWndControll>();
                    m_StoryWndControll.gameObject.transform.parent = gameObject.transform;
                    m_StoryWndControll.m_SetWndControll = this;
                }
                m_StoryWndControll.Open();
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                break;
            case "ItemChange":
                m_NowScene = Scene.ITEM_CHANGE;

                if (m_ItemChangeControl == null)
                {
                    m_ItemChangeControl = ((GameObject)Instantiate(Resources.Load("THSGUIEx/SetWnd/06_ItemChange"))).GetComponent<ItemChangeControl>();
                    m_ItemChangeControl.gameObject.transform.parent = gameObject.transform;
                    m_ItemChangeControl.m_SetWndControll = this;
                }
                m_ItemChangeControl.Open();
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                break;
            // Any other name is passed to MainScreenControll.LoadNextWnd and this whole menu
            // object is destroyed, so later calls must not rely on it.
            default:
                m_MainScreenControll.LoadNextWnd(pNextWnd);
                Destroy(this.gameObject);
                break;
        }

    }

    IEnumerator MenuLeaveEffect(int nIndex, string pNextWnd, float fDelayTime)
    {
        // Leaves from x = 0 to x = -750, keeping y and z.
        yield return new WaitForSeconds(fDelayTime);
        Vector3 MoveDis = new Vector3(-750.0f, 0.0f, 0.0f);
        Vector3 StartPos = new Vector3(0.0f, m_MenuList[nIndex].transform.localPosition.y, m_MenuList[nIndex].transform.localPosition.z);

        float startTime = Time.time;
        while (Time.time - startTime < m_fMoveSpeed)
        {
            float Factor = (Time.time - startTime) / m_fMoveSpeed;
            m_MenuList[nIndex].transform.localPosition = StartPos + MoveDis * (Factor);
            yield return new WaitForEndOfFrame();
        }
        
        m_MenuList[nIndex].transform.localPosition = StartPos + MoveDis;
        // Item 0 has the longest delay, so it finishes last and then starts the title exit. With
        // four items and a 0.05 stagger, the title starts 0.15 + m_fMoveSpeed seconds after Leave.
        if (nIndex == 0)
        {
            StartCoroutine(TitleLeaveEffect(pNextWnd));
        }
    }
}
