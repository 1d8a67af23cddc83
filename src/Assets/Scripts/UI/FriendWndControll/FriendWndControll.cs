/*
 * Runs a friend and guild hub screen: a title and a column of menu buttons that slide in, and
 * sub-screens for the friend list, ID search, received mail, sent mail, friend checks and guilds.
 * Sub-screens are built from prefabs on first use and kept as children. m_NowScene tracks the
 * active screen, and ChangeScene and TouchBack forward to that screen's controller; on the main
 * menu they start the exit animation or quit the app. Leaving runs staggered MenuLeavel
 * coroutines. The one for index 0 chains TitleLeavel, which hides the menu, clears m_MenuLock, and
 * either opens the chosen sub-screen or passes the name to MainScreenControll and destroys this
 * window. The guild screen is chosen later, in IsGuildMember.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using TELRELIN.GameData;

using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;

public class FriendWndControll : MonoBehaviour
{
    /// <summary>
    /// Resources folder prefix for the sub-screen prefabs that TitleLeavel instantiates.
    /// </summary>
    public const string m_FolderName = "THSGUIEx/FriendWnd/";
    public GameObject m_Title;
    public GameObject m_Menu;
    /// <summary>
    /// A button's index sets its stagger delay. When MenuOpen finishes on the last index, it hides
    /// the transparent mask. When MenuLeavel finishes on index 0, it starts the title exit.
    /// </summary>
    public List<GameObject> m_MenuList = new List<GameObject>();

    public UIPanel m_MenuPanel;

    /// <summary>
    /// Delay step in seconds between successive buttons; m_MoveSpeed is the length of each slide in
    /// seconds.
    /// </summary>
    public float m_MoveTimeDelta = 0.05f;
    public float m_MoveSpeed = 0.1f;
    /// <summary>
    /// Resting world position of the title, captured in Init and restored by Resume and the
    /// animations.
    /// </summary>
    private Vector3 m_TitleStartPos;

    [HideInInspector]
    public MainScreenControll m_MainScreenControll = null;
    /// <summary>
    /// Each sub-screen controller is created on demand, in TitleLeavel or IsGuildMember.
    /// ChangeScene and TouchBack call the one for m_NowScene without a null check.
    /// </summary>
    [HideInInspector]
    public FriendListControll m_FriendListControll = null;
    [HideInInspector]
    public IDSearchControll m_IDSearchControll = null;
    [HideInInspector]
    public ReceiveMailControll m_ReceiveMailControll = null;
	[HideInInspector]
    public SendMailControl m_SendMailControl = null;
    [HideInInspector]
    public FriendCheckControl m_FriendCheckControl = null;
    [HideInInspector]
    public GuildListControll m_GuildListControll = null;
    [HideInInspector]
    public GuildControll m_GuildControll = null;


    public UISprite m_Background;
    protected Material m_BackgroundMat;

    /// <summary>
    /// m_NextScene can be set before Open to skip the menu animation; Open acts on LIST and RECEIVE
    /// and resets it to MAIN afterwards.
    /// </summary>
    public Scene m_NowScene = Scene.MAIN;
    public Scene m_NextScene = Scene.MAIN;
    
    /// <summary>
    /// Set by Leave so a second exit cannot start while one is running; cleared in TitleLeavel and
    /// OnTimeout.
    /// </summary>
    bool m_MenuLock = false;

    public UILabel m_NewFriendCount;
    public UILabel m_NewMailCount;
    public UILabel m_NewCheckFriend;
    public UILabel m_NewGuildCheckApply;

    public enum Scene
    {
        MAIN,
        GUILD,
        LIST,
        SEARCH,
        RECEIVE,
        SEND,
        CHECK,
    }

    void Awake()
    {
        // The atlas material is copied first, so setting _AlphaTex here affects only this
        // background and not other sprites that share the atlas material.
        if (m_Background != null)
        {
            m_BackgroundMat = new Material(m_Background.atlas.spriteMaterial);
            m_BackgroundMat.SetTexture("_AlphaTex", m_Background.atlas.texture);
            m_Background.material = m_BackgroundMat;
        }
    }

    public void ChangeScene(string NextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave(NextWnd);
                break;
            // An existing guild screen takes priority over the guild list.
            case Scene.GUILD:
                if(m_GuildControll == null)
                    m_GuildListControll.ChangeScene(NextWnd);
                else
                    m_GuildControll.ChangeScene(NextWnd);
                break;
            case Scene.LIST:
                m_FriendListControll.ChangeScene(NextWnd);
                break;
            case Scene.SEARCH:
                m_IDSearchControll.ChangeScene(NextWnd);
                break;
            case Scene.RECEIVE:
                m_ReceiveMailControll.ChangeScene(NextWnd);
                break;
            case Scene.SEND:
                m_SendMailControl.ChangeScene(NextWnd);
                break;
            case Scene.CHECK:
                m_FriendCheckControl.ChangeScene(NextWnd);
                break;
        }
    }

    public void TouchBack()
    {
        switch (m_NowScene)
        {
            // Back on the main menu quits the app through the main screen controller.
            case Scene.MAIN:
                m_MainScreenControll.AppQuit();
                break;
            case Scene.GUILD:
                if(m_GuildControll == null)
                    m_GuildListControll.TouchBack();
                else
                    m_GuildControll.TouchBack();
                break;
            case Scene.LIST:
                m_FriendListControll.TouchBack();
                break;
            case Scene.SEARCH:
                m_IDSearchControll.TouchBack();
                break;
            case Scene.RECEIVE:
                m_ReceiveMailControll.TouchBack();
                break;
            case Scene.SEND:
                m_SendMailControl.TouchBack();
                break;
            case Scene.CHECK:
                m_FriendCheckControl.TouchBack();
                break;
        }
    }

    /// <summary>
    /// Moves the title and every button 750 units left of their resting x and then shows them, so
    /// that TitleOpen and MenuOpen can slide them back in. The title moves in world space; the
    /// buttons move in local space.
    /// </summary>
    private void Init()
    {
        m_TitleStartPos = m_Title.transform.position;
        m_Title.transform.position += new Vector3(-750, 0, 0);
        foreach (GameObject m_Gameobj in m_MenuList)
        {
            m_Gameobj.transform.localPosition = new Vector3(-750, m_Gameobj.transform.localPosition.y, m_Gameobj.transform.localPosition.z);
        }

        m_Title.SetActive(true);
        m_Menu.SetActive(true);
    }
    /// <summary>
    /// Updates four badges. Each badge's parent object is hidden when its count is zero, and the
    /// count text is set only when it is above zero.
    /// </summary>
    public void SetNewsIcon()
    {
        int newcount = 0;
        foreach (M2C_DB_FRIEND_DATA friend in GData.PlayerParams.m_Friends.Values)
        {
            if (friend.lUniqueID > GData.PlayerParams.m_lFriendNumber)
                newcount++;
        }
        if (newcount > 0)
        {
            m_NewFriendCount.text = newcount.ToString();
            m_NewFriendCount.transform.parent.gameObject.SetActive(true);
        }
        else
            m_NewFriendCount.transform.parent.gameObject.SetActive(false);
        
        newcount = 0;
        foreach (M2C_DB_MAIL_DATA mail in GData.PlayerParams.m_Mails.Values)
        {
            if (!mail.IsRead())
            {
                newcount++;
            }
        }
        if (newcount > 0)
        {
            m_NewMailCount.text = newcount.ToString();
            m_NewMailCount.transform.parent.gameObject.SetActive(true);
        }
        else
            m_NewMailCount.transform.parent.gameObject.SetActive(false);

        newcount = GData.PlayerParams.m_CheckFriendList.Count;
        if (newcount > 0)
        {
            m_NewCheckFriend.text = newcount.ToString();
            m_NewCheckFriend.transform.parent.gameObject.SetActive(true);
        }
        else
            m_NewCheckFriend.transform.parent.gameObject.SetActive(false);

        newcount = GData.PlayerParams.m_ApplyGuildList.Count;
        m_NewGuildCheckApply.transform.parent.gameObject.SetActive(newcount > 0);
        if (newcount > 0)
        {
            m_NewGuildCheckApply.text = newcount.ToString();
        }
    }

    /// <summary>
    /// Puts the title and buttons back at their resting positions but hides them; this is used when
    /// jumping straight to a sub-screen and at the end of the exit animation.
    /// </summary>
    private void Resume()
    {
        m_Title.transform.position = m_TitleStartPos;
        foreach (GameObject m_Gameobj in m_MenuList)
        {
            m_Gameobj.transform.localPosition = new Vector3(0, m_Gameobj.transform.localPosition.y, m_Gameobj.transform.localPosition.z);
        }

        m_Title.SetActive(false);
        m_Menu.SetActive(false);
    }

    /// <summary>
    /// Posts the friend, check-friend and mail requests, then builds the badges from the current
    /// PlayerParams.
    /// </summary>
    public void Open()
    {
        C2M_GetFriend Protocol = new C2M_GetFriend();

        NetworkTask.PostPacket(Protocol);
        C2M_GetCheckFriend Protocol2 = new C2M_GetCheckFriend();

        NetworkTask.PostPacket(Protocol2);

        C2M_PlayerMail Protocol3 = new C2M_PlayerMail();
        NetworkTask.PostPacket(Protocol3);

        // Reset before anything else, so that back and scene changes route to the main menu until
        // a sub-screen opens.
        m_NowScene = Scene.MAIN;
        Init();

        SetNewsIcon();

        if (m_NextScene != Scene.MAIN)
        {
            Resume();
            switch (m_NextScene)
            {
                case Scene.LIST:
                    FriendList();
                    // Reset so the next Open plays the normal menu animation.
                    m_NextScene = Scene.MAIN;
                    break;
                case Scene.RECEIVE:
                    ReceiveMail();
                    m_NextScene = Scene.MAIN;
                    break;
            }
        }
        else
        {

            StartCoroutine(TitleOpen());

            // Top and Bottom span a window of six indices computed from the panel's clip offset;
            // for example, clipRange.y = -312 gives Top 2 and Bottom 7. Buttons above Top get no
            // delay, buttons below Bottom get 5 steps, and those between get i - Top steps. With a
            // 0.05 step, index 4 starts after 0.1 s.
            int Top = (int)(m_MenuPanel.clipRange.y /-156);

            int Bottom = (int)(m_MenuPanel.clipRange.y /-156) + 5;

            float Delta = 0;
            for (int i = 0; i < m_MenuList.Count; i++)
            {
                if (i < Top)
                {
                    Delta = m_MoveTimeDelta * 0;
                }
                else if (i > Bottom)
                {
                    Delta = m_MoveTimeDelta * 5;
                }
                else
                    Delta = m_MoveTimeDelta * (i - Top);

                StartCoroutine(MenuOpen(i, Delta));
            }
        }
    }

    /// <summary>
    /// Delays mirror Open in reverse. With more than five buttons, those inside the window get
    /// Bottom - i steps, those above Top get 5, and those below Bottom get 0. With five or fewer,
    /// button i gets count-1-i steps; for 4 buttons, index 3 starts at once and index 0 after 0.15
    /// s. In every case no button starts later than index 0, whose finish triggers the title exit.
    /// </summary>
    private void Leave(string pNextWnd)
    {
        if (m_MenuLock)
            return;
        m_MenuLock = true;

        int Top = (int)(m_MenuPanel.clipRange.y/-156);

        int Bottom = (int)(m_MenuPanel.clipRange.y/-156) + 5;

        float Delta = 0;

        for (int i = m_MenuList.Count - 1; i >= 0; i--)
        {
            if (i < Top && m_MenuList.Count > 5)
            {
                Delta = m_MoveTimeDelta * 5;
            }
            else if (i > Bottom && m_MenuList.Count > 5)
            {
                Delta = m_MoveTimeDelta * 0;
            }
            else if (m_MenuList.Count > 5)
            {
                Delta = m_MoveTimeDelta * (Bottom - i);
            }
            else
                Delta = m_MoveTimeDelta * (m_MenuList.Count - 1 - i);

            StartCoroutine(MenuLeavel(i, pNextWnd, Delta));

        }
    }

    /// <summary>
    /// Each wrapper passes the tag that the switch in TitleLeavel matches to open a sub-screen.
    /// </summary>
    public void GuildList()
    {
        Leave("GuildList");
    }

    private void FriendList()
    {
        Leave("FriendList");
    }

    private void IDSearch()
    {
        Leave("IDSearch");
    }

    private void ReceiveMail()
    {
        Leave("ReceiveMail");
    }

    private void SendMail()
    {
        Leave("SendMail");
    }

    private void CheckFriend()
    {
        Leave("CheckFriend");
    }

    /// <summary>
    /// Sends a request to receive energy, using the player's invite ID; it returns early while the
    /// menu lock is set.
    /// </summary>
    public void GetAllAP()
    {
        if (m_MenuLock)
            return;
        m_MenuLock = false;
        C2M_ReciveEnergys Protocol = new C2M_ReciveEnergys();
        Protocol.pReciverID = GData.PlayerParams.m_pInviteId;
        NetworkTask.PostPacket(Protocol, this);
    }

    /// <summary>
    /// Clears the menu lock so the menu accepts input again.
    /// </summary>
    private void OnTimeout()
    {
        m_MenuLock = false;
    }
    /// <summary>
    /// Moves linearly from 750 units left back to rest over m_MoveSpeed seconds. The final
    /// assignment snaps the title to rest, because the last frame inside the loop has a factor
    /// below 1.
    /// </summary>
    private IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);

        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_Title.transform.position = m_TitleStartPos + TitleMoveDis * (1.0f - fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_Title.transform.position = m_TitleStartPos;
    }

    /// <summary>
    /// After its delay, slides one button from x = -750 to x = 0, keeping y and z. The last index
    /// never gets a smaller delay than any other, so it is the one that hides the transparent mask.
    /// </summary>
    private IEnumerator MenuOpen(int Index, float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);

        Vector3 MovDis = new Vector3(-750, 0, 0);
        Vector3 StartPos = new Vector3(0, m_MenuList[Index].transform.localPosition.y, m_MenuList[Index].transform.localPosition.z);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_MenuList[Index].transform.localPosition = StartPos + MovDis * (1.0f - fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_MenuList[Index].transform.localPosition = StartPos;

        if (Index >= m_MenuList.Count - 1)
        {
            if (m_MainScreenControll.TransparentMark.activeSelf)
            {
                m_MainScreenControll.TransparentMark.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Slides the title 750 units left, then restores and hides everything through Resume, unlocks
    /// the menu, and routes NextWnd.
    /// </summary>
    private IEnumerator TitleLeavel(string NextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);

        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_Title.transform.position = m_TitleStartPos + TitleMoveDis * (fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_Title.transform.position = m_TitleStartPos + TitleMoveDis;
        Resume();
        m_MenuLock = false;

        switch (NextWnd)
        {
            case "GuildList":
                m_NowScene = Scene.GUILD;
                // Membership is requested only when no guild list exists yet; IsGuildMember builds
                // the guild screen when the reply arrives.
                if(m_GuildListControll == null)
                {
                    C2M_IsGuildMember Guildmemberst = new C2M_IsGuildMember();
                    Guildmemberst.login_id = GData.PlayerParams.m_lLoginID;
                    NetworkTask.PostPacket(Guildmemberst,this);
                }
                break;
            case "FriendList":
                m_NowScene = Scene.LIST;
                if (m_FriendListControll == null)
                {
                    // On the first visit, instantiates the prefab under this window and wires
                    // back-references; later visits reuse it and only call Open. Each sub-screen
                    // case also sets m_bNeedUnloadAssets.
                    m_FriendListControll = (Instantiate(Resources.Load(m_FolderName + "02_FriendList")) as GameObject).GetComponent<FriendListControll>();
                    m_FriendListControll.gameObject.transform.parent = transform;
                    m_FriendListControll.m_FriendWndControll = this;
                    m_FriendListControll.m_MainScreenControll = m_MainScreenControll;
                }
                m_FriendListControll.Open();
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                break;
            case "IDSearch":
                m_NowScene = Scene.SEARCH;
                if (m_IDSearchControll == null)
                {
                    m_IDSearchControll = (Instantiate(Resources.Load(m_FolderName + "03_IDSearch")) as GameObject).GetComponent<IDSearchControll>();
                    m_IDSearchControll.gameObject.transform.parent = transform;
                    m_IDSearchControll.m_FriendWndControll = this;
                }
                m_IDSearchControll.Open();
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                break;
            case "ReceiveMail":
                m_NowScene = Scene.RECEIVE;
                if (m_ReceiveMailControll == null)
                {
                    m_ReceiveMailControll = (Instantiate(Resources.Load(m_FolderName + "04_ReceiveMail")) as GameObject).GetComponent<ReceiveMailControll>();
                    m_ReceiveMailControll.gameObject.transform.parent = transform;
                    m_ReceiveMailControll.m_FriendWndControll = this;
                }
                m_ReceiveMailControll.Open();
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                break;
            case "SendMail":
                m_NowScene = Scene.SEND;
                if(m_SendMailControl == null)
                {
                    m_SendMailControl = (Instantiate(Resources.Load(m_FolderName + "05_SendMail")) as GameObject).GetComponent<SendMailControl>();
                    m_SendMailControl.gameObject.transform.parent = transform;
                    m_SendMailControl.m_FriendWndControll = this;
                }
                m_SendMailControl.Open();
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                break;
            case "CheckFriend":
                m_NowScene = Scene.CHECK;
                if (m_FriendCheckControl == null)
                {
                    m_FriendCheckControl = (Instantiate(Resources.Load(m_FolderName + "06_FriendCheck")) as GameObject).GetComponent<FriendCheckControl>();
                    m_FriendCheckControl.gameObject.transform.parent = transform;
                    m_FriendCheckControl.m_FriendWndControll = this;
                }
                m_FriendCheckControl.Open();
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                break;
            // Any unmatched name is passed to the main screen controller, and this window is
            // destroyed.
            default:
                m_MainScreenControll.LoadNextWnd(NextWnd);
                Destroy(gameObject);
                break;
        }
    }
    /// <summary>
    /// Mirror of MenuOpen, sliding a button from x = 0 to x = -750. Only index 0 starts
    /// TitleLeavel, so NextWnd is routed once per exit.
    /// </summary>
    private IEnumerator MenuLeavel(int Index, string NextWnd, float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);

        Vector3 MovDis = new Vector3(-750, 0, 0);
        Vector3 StartPos = new Vector3(0, m_MenuList[Index].transform.localPosition.y, m_MenuList[Index].transform.localPosition.z);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_MenuList[Index].transform.localPosition = StartPos + MovDis * fFactor;
            yield return new WaitForEndOfFrame();
        }
        m_MenuList[Index].transform.localPosition = StartPos + MovDis;

        if (Index == 0)
            StartCoroutine(TitleLeavel(NextWnd));
    }

    /// <summary>
    /// A cType other than 5 and 0 builds the guild screen and initialises it with guildList[0], so
    /// at least one element is needed. Otherwise, the guild list is built, and GotoGuildResponse
    /// runs only when there is more than one guild.
    /// </summary>
    public void IsGuildMember(DB_GUILDMEMBER_DATA Member,DB_GUILD_DATA[] guildList)
    {
        if (Member.cType != 5 && Member.cType != 0)
        {
            m_GuildControll = GuildControll.Create(transform, Member);
            if (m_GuildControll != null)
            {
                m_GuildControll.m_FriendWndControll = this;
                m_GuildControll.Open(Member.cType);
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                m_GuildControll.InitGuild(guildList[0]);
            }
        }
        else
        {
            m_GuildListControll = GuildListControll.Create(transform, Member);
            if (m_GuildListControll != null)
            {
                m_GuildListControll.m_FriendWndControll = this;
                m_GuildListControll.Open();
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                if(guildList.Length > 1)
                {
                    m_GuildListControll.GotoGuildResponse(guildList);
                }
            }
        }
    }
}
