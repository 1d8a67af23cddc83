/*
 * Drives a friend-list screen for writing mail: it builds one row per friend, slides the title,
 * rows and a compose panel on and off screen with time-based coroutines, and hands off to other
 * windows when it leaves. Clicking a row stores that friend and swaps the list for the compose
 * panel. Sending checks the text, asks for confirmation, posts a C2M_SendMail packet and shows the
 * server's answer in a dialog. m_NowScene decides how back and scene-change requests are routed.
 * m_MenuLock rejects new input while a transition or send is in progress. Open must run first,
 * because it records the resting positions that every slide animation returns to.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FY;
using FY.GameData;
using GameData = TELRELIN.GameData;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class SendMailControl : MonoBehaviour {

    /// <summary>
    /// MAIN is the friend list, SEND the compose panel, TIP any popup dialog still awaiting an
    /// answer, and DETAIL the hero detail view; back and scene-change requests made while in TIP
    /// are ignored.
    /// </summary>
    public enum Scene
    {
        MAIN,
        SEND,
        TIP,
        DETAIL,
    }

    [HideInInspector]
    public FriendWndControll m_FriendWndControll;

    public GameObject m_SendTitle;
    public GameObject m_SendMenu;
	public Transform m_SendGrid;
    public UIPanel m_SendPanel;
    public UIDraggablePanel m_SendDragPanel;
    public UILabel m_SendTitleLabel;
    public GameObject m_Send;
    public UIInput m_SendMailTitle;
    public UIInput m_SendMailContect;


    /// <summary>
    /// Extra start delay per row when rows cascade in or out; a row's delay is a multiple of this,
    /// capped at 5 times.
    /// </summary>
    public float m_MoveTimeDelta = 0.05f;
    /// <summary>
    /// Used as the duration in seconds of every slide, so a larger value means a slower animation;
    /// at zero the loops never run and each object snaps straight to its end position.
    /// </summary>
    public float m_MoveSpeed = 0.1f;

    /// <summary>
    /// Resting positions captured by Init; the open and leave coroutines lerp between these and
    /// points 750 units to either side.
    /// </summary>
    private Vector3 m_SendTitleStartPos;
    private Vector3 m_SendStartPos;

    /// <summary>
    /// Held from the start of a transition or send until its animation ends or a dialog callback
    /// (or OnTimeout) clears it; Leave, Click and SendMail return early while it is set.
    /// </summary>
    private bool m_MenuLock;

    /// <summary>
    /// Row objects in grid order; row i sits at local y = i * -165, which the visible-range maths
    /// relies on.
    /// </summary>
    private List<GameObject> m_FriendList = new List<GameObject>();
    private M2C_DB_FRIEND_DATA m_NowFriend;

    private HeroDetail m_HeroDetail;

    public SendMailControl.Scene m_NowScene;
    /// <summary>
    /// From MAIN the rows and title slide out before NextWnd loads; from SEND only the compose
    /// panel slides out; in DETAIL or TIP the request is dropped.
    /// </summary>
    public void ChangeScene(string NextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave(NextWnd);
                break;
            case Scene.SEND:
                StartCoroutine(SendLeave(NextWnd));
                break;
            case Scene.DETAIL:
                break;
            case Scene.TIP:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// TIP is deliberately absent, so back does nothing until the open dialog is answered; in
    /// DETAIL the hero view handles back itself.
    /// </summary>
    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Back();
                break;
            case Scene.SEND:
                Back();
                break;
            case Scene.DETAIL:
                m_HeroDetail.Back();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Positions must be recorded before the offsets are applied, so the title starts 750 units
    /// left and the compose panel 750 units right of where they will come to rest.
    /// </summary>
    void Init()
    {
        m_SendTitleStartPos = m_SendTitle.transform.position;
        m_SendStartPos = m_Send.transform.position;

        m_SendTitle.transform.position += new Vector3(-750, 0, 0);
        m_Send.transform.position += new Vector3(750, 0, 0);

        m_SendTitle.SetActive(true);
        m_SendMenu.SetActive(true);

        m_Send.SetActive(false);
    }

    /// <summary>
    /// Undoes Open's layout after the title has slid away: rows go back to x = 0, the title returns
    /// to its saved position, and both are hidden.
    /// </summary>
    void Resume()
    {
        m_SendTitle.SetActive(false);
        m_SendMenu.SetActive(false);

        foreach (GameObject var in m_FriendList)
        {
            var.transform.localPosition = new Vector3(0, var.transform.localPosition.y, var.transform.localPosition.z);
        }

        m_SendTitle.transform.position = m_SendTitleStartPos;
    }

    public void Open()
    {
        // Rows are first pushed 750 units left, then MenuOpen slides each one back to x = 0.
        m_NowScene = Scene.MAIN;  

        Init();
        LoadFriend();

        m_SendTitleLabel.text = GameData._STRINGDATA_.GetData(29).pString;

        foreach (GameObject var in m_FriendList)
        {
            var.transform.localPosition = new Vector3(-750, var.transform.localPosition.y, var.transform.localPosition.z);
        }

        StartCoroutine(TitleOpen());

        // Converts the panel's clip-range y into a row index using the 165-unit row height. For
        // example, clipRange.y = -330 gives nUpLimit 2 and nDownLimit 7: rows 0–1 start at once,
        // rows 2–7 start after 0–5 steps of m_MoveTimeDelta, and later rows wait 5 steps. Only the
        // rows in view visibly cascade.
        int nUpLimit = (int)(m_SendPanel.clipRange.y / -165.0f);
        int nDownLimit = (int)(m_SendPanel.clipRange.y / -165.0f) + 5;

        float fDelayTime = 0;

        for (int i = 0; i < m_FriendList.Count; i++)
        {
            if (i < nUpLimit)
            {
                fDelayTime = m_MoveTimeDelta * 0;
            }
            else if (i > nDownLimit)
            {
                fDelayTime = m_MoveTimeDelta * (5);
            }
            else
            {
                fDelayTime = m_MoveTimeDelta * (i - nUpLimit);
            }
            StartCoroutine(MenuOpen(i, fDelayTime));
        }
    }

    /// <summary>
    /// Rows leave bottom-up, in the reverse order of Open's cascade.
    /// </summary>
    void Leave(string NextWnd)
    {
        if (m_MenuLock)
        {
            return;
        }

        m_MenuLock = true;       

        if (m_FriendList.Count > 0)
        {
            int nUpLimit = (int)(m_SendPanel.clipRange.y / -165.0f);
            int nDownLimit = (int)(m_SendPanel.clipRange.y / -165.0f) + 5;

            float fDelayTime = 0;

            
            // Row 0 receives the largest delay, so it finishes last, and MenuLeavel uses row 0's
            // completion to start the next step (SendOpen or TitleLeavel). Example with 3 friends
            // and nUpLimit 0: row 2 leaves at once, row 1 after 1 step, row 0 after 2 steps.
            for (int i = m_FriendList.Count - 1; i >= 0; i--)
            {
                if (i < nUpLimit)
                {
                    fDelayTime = m_MoveTimeDelta * (5);
                }
                else if (i > nDownLimit)
                {
                    fDelayTime = m_MoveTimeDelta * 0;
                }
                else
                {
                    fDelayTime = m_MoveTimeDelta * ((m_FriendList.Count > 5) ? (nDownLimit - i) : (m_FriendList.Count - 1 - i));
                }
                StartCoroutine(MenuLeavel(i, NextWnd, fDelayTime));
            }

        }
        else
        {
            // With no rows, nothing would trigger the row-0 continuation, so the title is slid out
            // directly.
            StartCoroutine(TitleLeavel(NextWnd));
        }
    }

    /// <summary>
    /// Empty fields, or fields still showing their placeholder text, close the compose panel
    /// without asking; anything typed triggers a discard confirmation whose answers go to
    /// LeaveEditMailOK or LeaveEditMailCacnel.
    /// </summary>
    void Back()
    {
        if (m_NowScene == Scene.SEND)
        {
            if ((m_SendMailTitle.text == m_SendMailTitle.defaultText || m_SendMailTitle.text == string.Empty) && (m_SendMailContect.text == m_SendMailContect.defaultText || m_SendMailContect.text == string.Empty))
            {
                StartCoroutine(SendLeave("Back"));
            }
            else
            {
                m_NowScene = Scene.TIP;
				CommonAskWnd.CreateCommonYesNoWnd(
				 	_GAMEDATA_<uint,_STRINGDATA_>.GetData(1018).pString, _GAMEDATA_<uint,_STRINGDATA_>.GetData(9).pString,
				 	LeaveEditMailOK,
				 	LeaveEditMailCacnel);
            }
        }
        else
        {
            // From the list, "Back" ends in TitleLeavel, which reopens the friend window and
            // destroys this object.
            Leave("Back");
        }


    }

    /// <summary>
    /// Confirmed discard: scene is set back to SEND before SendLeave("Back"), which resets it to
    /// MAIN once the slide finishes.
    /// </summary>
    private bool LeaveEditMailOK()
    {
        m_NowScene = Scene.SEND;
        StartCoroutine(SendLeave("Back"));

        return true;
    }

    private bool LeaveEditMailCacnel()
    {
        m_NowScene = Scene.SEND;

        return true;
    }

    /// <summary>
    /// Destroy is deferred until the end of the frame, so DetachChildren removes the old rows from
    /// the grid immediately and they cannot mix with the rows created below.
    /// </summary>
    void LoadFriend()
	{
        m_FriendList.Clear();

        for (int i = 0; i < m_SendGrid.childCount; i++)
        {
            Destroy(m_SendGrid.GetChild(i).gameObject);
        }
        m_SendGrid.DetachChildren();

		List<M2C_DB_FRIEND_DATA> RetFriendList = GData.PlayerParams.GetFriendList();
        Object FriendSetPrefab = Resources.Load("THSGUIEx/FriendWnd/Friend");

		for (int i = 0; i < RetFriendList.Count; i++)
        {
            GameObject FriendSetObject = Instantiate(FriendSetPrefab) as GameObject;
            FriendSet SetFriend = FriendSetObject.GetComponent<FriendSet>();

			SetFriend.gameObject.transform.parent = m_SendGrid;
			SetFriend.gameObject.transform.localPosition = new Vector3(0, i * -165, 0);

			SetFriend.SetData(RetFriendList[i]);
            // Clicking a row opens the compose panel for that friend; clicking the row's leader
            // icon opens the hero detail view.
            SetFriend.m_ClickFunc = Click;
            SetFriend.m_FriendLeader.m_ClickFunc = IconClick;
            m_FriendList.Add(SetFriend.gameObject);
		}
	}

	/// <summary>
	/// The lock is taken only while fields are reset, then released before Leave, because Leave
	/// refuses to run when the lock is already set; Leave then takes it again for the transition.
	/// </summary>
	void Click(M2C_DB_FRIEND_DATA Friend, FriendSet NowFriend)
	{
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;

        m_NowFriend = Friend;

        m_SendTitleLabel.text = Friend.pFriendName;

        m_SendMailTitle.defaultText = GameData._STRINGDATA_.GetData(7).pString;
        m_SendMailContect.defaultText = GameData._STRINGDATA_.GetData(8).pString;
        m_SendMailTitle.text = string.Empty;
        m_SendMailContect.text = string.Empty;

        m_MenuLock = false;

        Leave("Send");

	}

    /// <summary>
    /// Checks are tried in order: empty, filtered words, banned words, then a send confirmation
    /// naming m_NowFriend. The lock stays held while any of these dialogs is open. Failure dialogs
    /// call SendIsFail, which releases it.
    /// </summary>
    void SendMail()
    {
        if (m_MenuLock)
        {
            return;
        }

        m_MenuLock = true;

        if ((m_SendMailTitle.text == m_SendMailTitle.defaultText || m_SendMailTitle.text == string.Empty) && (m_SendMailContect.text == m_SendMailContect.defaultText || m_SendMailContect.text == string.Empty))
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(string.Empty, GameData._STRINGDATA_.GetData(12).pString, SendIsFail, SendIsFail);
        }
        else if (_STRINGDATA_.IsFilterWord(m_SendMailTitle.text) || _STRINGDATA_.IsFilterWord(m_SendMailContect.text))
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(string.Empty, GameData._STRINGDATA_.GetData(40).pString, SendIsFail, SendIsFail);
        }
        else if (_BANDATA_.IsBanWord(m_SendMailTitle.text) || _BANDATA_.IsBanWord(m_SendMailContect.text))
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(string.Empty, GameData._STRINGDATA_.GetData(613).pString, SendIsFail, SendIsFail);
        }
        else
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonYesNoWnd(string.Empty, string.Format(GameData._STRINGDATA_.GetData(10).pString, m_NowFriend.pFriendName), SendMailOK, SendMailCancel);
        }
    }

    /// <summary>
    /// The lock stays set after posting; it is cleared only when the response dialog is dismissed,
    /// or by OnTimeout.
    /// </summary>
    bool SendMailOK()
    {
        m_NowScene = Scene.SEND;

        NetworkTask.PostPacket(new C2M_SendMail() { ReceiverID = m_NowFriend.pFriendID, Receiver = m_NowFriend.pFriendName, Title = m_SendMailTitle.text, Content = m_SendMailContect.text }, this);
        return true;
    }

    bool SendMailCancel()
    {
        m_NowScene = Scene.SEND;
        m_MenuLock = false;
        return true;
    }


	/// <summary>
	/// Success leads to SendIsSuccess, which closes the compose panel and returns to the list;
	/// failure shows the server's message and leaves the compose panel open for editing.
	/// </summary>
	public void SendMailResponse(bool IsSuccess, string Msg)
	{
        if (IsSuccess)
        {
            m_NowScene = Scene.TIP;
			CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint,_STRINGDATA_>.GetData(1035).pString, _GAMEDATA_<uint,_STRINGDATA_>.GetData(11).pString, SendIsSuccess, SendIsSuccess);
            NGUITools.PlaySound(GData.dataLoadManager.LoadAsAudioClip("Data/snd912"));
        }
        else
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(string.Empty, Msg, SendIsFail, SendIsFail);
        }
	}

    /// <summary>
    /// The detail view is created once and reused, with this object as its parent. The main camera
    /// is turned off while the view is open and turned back on in DetailClose.
    /// </summary>
    void IconClick(DB_HERO_DATA Hero, HeroSet NowHero)
    {
        if (m_HeroDetail == null)
        {
            Object HeroDetailObject = Resources.Load("THSGUIEx/HeroWnd/HeroDetail");
            m_HeroDetail = (Instantiate(HeroDetailObject) as GameObject).GetComponent<HeroDetail>();
            m_HeroDetail.gameObject.transform.parent = this.gameObject.transform;
        }

        m_NowScene = Scene.DETAIL;
        GData.m_CameraMain.gameObject.SetActive(false);
        m_HeroDetail.gameObject.SetActive(true);

        m_HeroDetail.m_Close = DetailClose;

        m_HeroDetail.SetData(Hero);
        m_HeroDetail.StartTextRun();

    }

    private void DetailClose()
    {
        m_NowScene = Scene.MAIN;
        GData.m_CameraMain.gameObject.SetActive(true);
    }

	bool SendIsSuccess()
	{
        m_NowScene = Scene.SEND;
        StartCoroutine(SendLeave("Back"));

        return true;
	}

    bool SendIsFail()
    {
        m_NowScene = Scene.SEND;
        m_MenuLock = false;

        return true;
    }

    void OnTimeout()
	{
		m_MenuLock=false;
	}

    /// <summary>
    /// fFactor rises from 0 to just under 1 over m_MoveSpeed seconds (with m_MoveSpeed 0.1, after
    /// 0.05 s the title is halfway). The final assignment snaps the title to its exact position.
    /// </summary>
    IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);

        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            this.m_SendTitle.transform.position = Vector3.Lerp(this.m_SendTitleStartPos + TitleMoveDis, this.m_SendTitleStartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        this.m_SendTitle.transform.position = this.m_SendTitleStartPos;
    }

    IEnumerator MenuOpen(int Index, float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);

        Vector3 MovDis = new Vector3(-750.0f, 0, 0);
        // The end point is forced to x = 0, so the row comes to rest in the grid column wherever
        // it started horizontally; y and z are read after the delay.
        Vector3 StartPos = new Vector3(0, this.m_FriendList[Index].transform.localPosition.y, this.m_FriendList[Index].transform.localPosition.z);

        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            this.m_FriendList[Index].transform.localPosition = Vector3.Lerp(StartPos + MovDis, StartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        this.m_FriendList[Index].transform.localPosition = StartPos;
    }

    /// <summary>
    /// After the slide, positions are restored and the lock is released before hand-off. "Back"
    /// reopens the friend window and destroys only this object; any other value asks the main
    /// screen to load that window and destroys the entire friend window.
    /// </summary>
    IEnumerator TitleLeavel(string NextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);

        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            this.m_SendTitle.transform.position = Vector3.Lerp(this.m_SendTitleStartPos, this.m_SendTitleStartPos + TitleMoveDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        this.m_SendTitle.transform.position = this.m_SendTitleStartPos + TitleMoveDis;
        Resume();
        m_MenuLock = false;

        switch (NextWnd)
        {
            case "Back":
                m_FriendWndControll.Open(); 
                Destroy(gameObject);
                break;
            default:
                m_FriendWndControll.m_MainScreenControll.LoadNextWnd(NextWnd);
                Destroy(m_FriendWndControll.gameObject);
                break;
        }
		
    }

    IEnumerator MenuLeavel(int Index, string NextWnd,float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);

        Vector3 MovDis = new Vector3(-750.0f, 0, 0);
        Vector3 StartPos = new Vector3(0, this.m_FriendList[Index].transform.localPosition.y, this.m_FriendList[Index].transform.localPosition.z);

        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            this.m_FriendList[Index].transform.localPosition = Vector3.Lerp(StartPos, StartPos + MovDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        this.m_FriendList[Index].transform.localPosition = StartPos + MovDis;

        // Only row 0 continues the flow, and it is the last row to finish; the other rows just end
        // once they are off screen.
        if (Index == 0 && NextWnd == "Send")
        {
            m_SendMenu.SetActive(false);

            m_NowScene = Scene.SEND;
            m_Send.SetActive(true);
            StartCoroutine(SendOpen());
        }
        else if (Index == 0)
        {
            StartCoroutine(TitleLeavel(NextWnd));
        }
    }

    /// <summary>
    /// Ends the lock taken by Click's call to Leave, so the compose panel accepts input only after
    /// it has fully arrived.
    /// </summary>
    IEnumerator SendOpen()
    {
        Vector3 SendMoveDis = new Vector3(750, 0, 0);

        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            this.m_Send.transform.position = Vector3.Lerp(this.m_SendStartPos + SendMoveDis, this.m_SendStartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        this.m_Send.transform.position = this.m_SendStartPos;
        m_MenuLock = false;
    }

    /// <summary>
    /// The panel slides 750 units right and is hidden. "Back" rebuilds the list view with the same
    /// staggered MenuOpen timing as Open, leaving the title where it is. Any other target loads
    /// that window and destroys the friend window.
    /// </summary>
    IEnumerator SendLeave(string NextWnd)
    {
        Vector3 SendMoveDis = new Vector3(750, 0, 0);

        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_Send.transform.position = Vector3.Lerp(m_SendStartPos, m_SendStartPos + SendMoveDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        this.m_Send.transform.position = this.m_SendStartPos + SendMoveDis;
        m_MenuLock = false;

        m_Send.SetActive(false);

        switch (NextWnd)
        {
            case "Back":
                m_NowScene = Scene.MAIN;
                m_SendTitleLabel.text = GameData._STRINGDATA_.GetData(29).pString;
                m_SendMenu.SetActive(true);

                foreach(GameObject Obj in m_FriendList)
                {
                    Obj.transform.localPosition = new Vector3(-750, Obj.transform.localPosition.y, Obj.transform.localPosition.z);
                }

                int nUpLimit = (int)(m_SendPanel.clipRange.y / -165.0f);
                int nDownLimit = (int)(m_SendPanel.clipRange.y / -165.0f) + 5;

                float fDelayTime = 0;

                for (int i = 0; i < this.m_FriendList.Count; i++)
                {
                    if (i < nUpLimit)
                    {
                        fDelayTime = m_MoveTimeDelta * 0;
                    }
                    else if (i > nDownLimit)
                    {
                        fDelayTime = m_MoveTimeDelta * (5);
                    }
                    else
                    {
                        fDelayTime = m_MoveTimeDelta * (i - nUpLimit);
                    }
                    StartCoroutine(MenuOpen(i, fDelayTime));
                    
                }
                break;
            default:
                m_FriendWndControll.m_MainScreenControll.LoadNextWnd(NextWnd);
                Destroy(m_FriendWndControll.gameObject);
                break;
        }
    }


}
