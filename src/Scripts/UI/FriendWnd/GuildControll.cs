/*
 * Runs a guild panel. It fills labels from a guild record, shows buttons according to a rank byte,
 * and slides a title bar and a menu in and out with coroutines. Server requests are posted here
 * and their responses come back to the public handlers, which show string-table messages or open
 * child windows. Every route away from the panel goes through Leave, which plays LeaveEffect and
 * then acts on the target name given. Open must run before either animation, because Init records
 * the start positions that OpenEffect, LeaveEffect and Resume move to and from. m_MenuLock stops a
 * second Leave from starting while one is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using FY.GameData;
using TELRELIN.NetworkTasks;
using UnityEngine;

public class GuildControll : UIBase<GuildControll>
{
    public enum Scene
    {
        MAIN = 0,   //公会主界面
        FUNTION,    //工会功能
        TIP     //提示
    }


    public GameObject m_GuildTitle;
    public GameObject m_GuildMenu;
    public GameObject m_ApplyBtn;
    public GameObject m_GuildMemberBtn;
    public GameObject m_EditBtn;
    public GameObject m_LeaveBtn;
    public GameObject m_GuildEditWnd;
    public GameObject m_GuildMessageBtn;
    public GameObject m_GuildBattleBtn;
    public GameObject m_ContributionBtn;
    public GameObject m_EditGuidUI;

    public UISprite m_Icon;
    public UILabel m_GuildName;
    public UILabel m_LeaderName;
    public UILabel m_MenberNum;
    public UILabel m_GuildLV;
    public UILabel m_Contribute;
    public UILabel m_Introduction;
    public UILabel m_ApplyListCount;

    DB_GUILD_DATA m_Guild;       //自己的工会信息
    /// <summary>
    /// Assigning null is ignored, so the stored guild is kept; any other value goes through
    /// InitGuild, which refreshes the labels and stores it.
    /// </summary>
    public DB_GUILD_DATA Guild
    {
        get
        {
            return m_Guild;
        }
        set
        {
            if (value != null)
            {
                InitGuild(value);
            }
        }
    }

    [HideInInspector]
    public FriendWndControll m_FriendWndControll;   //友人窗口控制脚本
    [HideInInspector]
    public GuildListControll m_GuildListControll;   //公会窗口脚本
    [HideInInspector]
    public byte MemberType;
    [HideInInspector]
    public MemberListControll m_MemberListControll;
    [HideInInspector]
    public ApplyListControll m_ApplyListControll;

    DB_GUILDMEMBER_DATA m_CurrentMember;
    /// <summary>
    /// Filled only by UpdateGuildBossList and keyed by each boss's uXmlID.
    /// </summary>
    private Dictionary<uint, DB_GUILDBOSS_DATA> m_CurrentDBBossList = new Dictionary<uint, DB_GUILDBOSS_DATA>();
    public Dictionary<uint, DB_GUILDBOSS_DATA> CurrentDBBossList { get { return m_CurrentDBBossList; } }

    public DB_GUILDMEMBER_DATA CurrentMember { get { return m_CurrentMember; } }

    /// <summary>
    /// Positions recorded by Init before the panels are pushed off screen; both slide animations
    /// and Resume treat them as the on-screen rest positions.
    /// </summary>
    Vector3 m_GuildTitleStartPos;
    Vector3 m_GuildMenuStartPos;

    public float m_MoveTimeDelta = 0.05f;
    /// <summary>
    /// Used as the slide duration in seconds by OpenEffect and LeaveEffect, so 0.1 gives a slide of
    /// about a tenth of a second.
    /// </summary>
    public float m_MoveSpeed = 0.1f;

    /// <summary>
    /// Set by Leave and cleared once LeaveEffect finishes, or by IsCancel, JoinAdd, OnTimeout and
    /// SearchResponse. While it is set, any further Leave call returns without doing anything.
    /// </summary>
    bool m_MenuLock = false;

    /// <summary>
    /// Decides how ChangeScene and TouchBack react. It is set to MAIN by Open and the close
    /// methods, FUNTION by the sub-window openers and TIP by SearchResponse.
    /// </summary>
    public Scene m_NowScene;
  
    public void ChangeScene(string NextWnd)
    {
        // MAIN and FUNTION both leave toward NextWnd. TIP ignores the request until IsCancel sets
        // the scene back to MAIN.
        switch (m_NowScene)
        {
            case Scene.MAIN:    //点击右边菜单栏按钮
                Leave(NextWnd);
                break;
            case Scene.FUNTION:
                Leave(NextWnd);
                break;
            case Scene.TIP:
                break;
        }
    }

    public void TouchBack()     //点击背景返回上一级
    {
        // In FUNTION this only resets the scene to MAIN and leaves every window as it is.
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Back();
                break;
            case Scene.FUNTION:
                MemberListClose();
                break;
            case Scene.TIP:
                break;
        }
    }

    /// <summary>
    /// Each panel is pushed 750 units off screen, the title to the left and the menu to the right,
    /// so that OpenEffect can slide it back to the recorded position.
    /// </summary>
    void Init()
    {
        m_GuildTitleStartPos = m_GuildTitle.transform.position;
        m_GuildMenuStartPos = m_GuildMenu.transform.position;

        m_GuildTitle.transform.position += new Vector3(-750.0f, 0.0f, 0.0f);
        m_GuildMenu.transform.position += new Vector3(750.0f, 0.0f, 0.0f);

        m_GuildTitle.SetActive(true);
        m_GuildMenu.SetActive(true);

        // Rank 4 hides the leave button and rank 5 shows only the apply button. Other unknown
        // values fall to default and leave all four buttons in their current state.
        switch (MemberType)
        {
            case 0:
                m_GuildMemberBtn.SetActive(false);
                m_ApplyBtn.SetActive(false);
                m_EditBtn.SetActive(false);
                m_LeaveBtn.SetActive(true);
                break;
            case 1:
            case 2:     //成员
                m_GuildMemberBtn.SetActive(true);
                m_ApplyBtn.SetActive(false);
                m_EditBtn.SetActive(false);
                m_LeaveBtn.SetActive(true);
                break;
            case 3:
                m_GuildMemberBtn.SetActive(true);
                m_ApplyBtn.SetActive(false);
                m_EditBtn.SetActive(true);
                m_LeaveBtn.SetActive(true);
                break;
            case 4:     //会长
                m_GuildMemberBtn.SetActive(true);
                m_ApplyBtn.SetActive(false);
                m_EditBtn.SetActive(true);
                m_LeaveBtn.SetActive(false);
                break;
            case 5:
                m_GuildMemberBtn.SetActive(false);
                m_ApplyBtn.SetActive(true);
                m_EditBtn.SetActive(false);
                m_LeaveBtn.SetActive(false);
                break;
            default:
                break;

        }

        // Handlers are assigned with "=" and not added, so calling Init again on each Open
        // replaces them and never stacks them.
        SetListener();

    }

    private void SetListener()
    {

        if (m_LeaveBtn != null)
        {
            UIEventListener.Get(m_LeaveBtn).onClick = OnLeaveGuildClick;
        }
        if (m_GuildMessageBtn != null)
        {
            UIEventListener.Get(m_GuildMessageBtn).onClick = OnGuildMessageWndBtnClick;
        }
        if (m_GuildBattleBtn != null)
        {
			UIEventListener.Get(m_GuildBattleBtn).onClick = OnGuildBattleBtnClick;
        }
        if (m_ContributionBtn != null)
        {
            UIEventListener.Get(m_ContributionBtn).onClick = OnContributionBtnClick;
        }


    }

    void Resume()
    {
        m_GuildTitle.SetActive(false);
        m_GuildMenu.SetActive(false);

        m_GuildTitle.transform.position = m_GuildTitleStartPos;
        m_GuildMenu.transform.position = m_GuildMenuStartPos;
    }

    public void InitGuild(DB_GUILD_DATA guild)
    {
        // Adding string.Empty turns each value into text, and a null name shows as an empty label.
        m_GuildName.text = guild.pName + string.Empty;
        m_LeaderName.text = guild.pLeaderNmae + string.Empty;
        m_MenberNum.text = guild.uMemberNumber + string.Empty;
        // The level is looked up from the guild's accumulated experience and not read directly
        // from the record.
        m_GuildLV.text = string.Format("Lv.{0}", _EXPDATA_.g_GuildExp.FindLevel(guild.lExp));
        m_Contribute.text = guild.uContribution + string.Empty;
        m_Introduction.text = guild.pIntroduction + string.Empty;

        // The sprite name is the picture number padded to four digits, so 7 becomes "0007". A
        // value of 0 leaves the current sprite unchanged.
        if (m_Icon != null && guild.uPic > 0)
        {
            m_Icon.spriteName = guild.uPic.ToString("D4");
        }
        m_Guild = guild;

        // Also refreshes the pending-application badge whenever the guild changes.
        SetNewIcon();
    }

    public void InitMember(DB_GUILDMEMBER_DATA member)
    {
        m_CurrentMember = member;

    }

    /// <summary>
    /// Rank and scene must be set before Init, because Init picks the visible buttons from
    /// MemberType.
    /// </summary>
    public void Open(byte Type)
    {
        m_NowScene = Scene.MAIN;
        MemberType = Type;

        Init();

        StartCoroutine(OpenEffect());
    }

    public void Leave(string NextWnd)
    {
        // A Leave that is already animating wins, and later requests are dropped rather than
        // queued.
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;
        StartCoroutine(LeaveEffect(NextWnd));
    }

    void Back()
    {
        if (MemberType == (byte)5)
        {
            Leave("GuildList");
        }
        else
        {
            // For rank 0 the first Leave sets m_MenuLock, so the Leave("Back") that follows
            // returns at once and the route taken is BackFriendWnd.
            if (MemberType == 0)
            {
                Leave("BackFriendWnd");
            }
            Leave("Back");
        }
    }

    /// <summary>
    /// Returns bool so it can serve as a CommonAskWnd button callback.
    /// </summary>
    public bool BackFriend()
    {
        Leave("BackFriendWnd");
        return true;
    }

    public void JoinGuild()
    {
        // Confirmation dialog. Only the yes button leads to RequestJoinGuild.
        CommonAskWnd.CreateCommonYesNoWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(3027).pString, this.RequestJoinGuild, null);
    }

    /// <summary>
    /// Uses the guild currently shown, so Guild must have been set before this runs.
    /// </summary>
    private bool RequestJoinGuild()
    {
        C2M_GuildApply GameProtocol = new C2M_GuildApply
        {
            lGuildID = Guild.lUniqueID
        };
        NetworkTask.PostPacket(GameProtocol, this);
        return true;
    }

    public void JoinGuildResponse(M2C_GuildApply protocol)
    {
        string str = string.Empty;
        // Each known result code picks a message from the string table. Only code 0 also hands the
        // returned member record to the guild list. An unknown code leaves str empty, so no dialog
        // appears.
        switch (protocol.cResult)
        {
            case 1:
                str = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2981).pString;
                break;

            case 2:
                str = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2980).pString;
                break;

            case 3:
                str = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2979).pString;
                break;

            case 0:
                str = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2978).pString;
                GuildListControll.Self.CurrentMember = protocol.member;
                break;
            case 4:
                str = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2986).pString;
                break;
            default:
                break;
        }
        if (!str.Equals(string.Empty))
        {
            // Closing the dialog runs IsCancel, which sets the scene back to MAIN and clears the
            // menu lock.
            CommonAskWnd.CreateCommonAskWnd(string.Empty, str, new CommonAskWnd.Func(this.IsCancel), (CommonAskWnd.Func)null);
        }
    }

    private bool RequestLeaveGuild()
    {
        C2M_LeaveGuild GameProtocol = new C2M_LeaveGuild();
        NetworkTask.PostPacket(GameProtocol);
        return true;
    }

    public void OnServerResponseLeaveGuild(M2C_LeaveGuild receivedParam)
    {

        string message = string.Empty;
        // An unknown code leaves the message empty, but the dialog is shown anyway.
        switch (receivedParam.cResult)
        {
            case 0:
                message = _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)2996).pString;
                break;
            case 1:
                message = _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)3000).pString;
                break;
            case 2:
                message = _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)2993).pString;
                break;
            case 3:
                message = _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)2994).pString;
                break;
            default:
                break;
        }
        // Both buttons run BackFriend for every result code, so the panel always returns to the
        // friend window after a leave reply.
        CommonAskWnd.CreateCommonAskWnd(string.Empty, message, new CommonAskWnd.Func(this.BackFriend), new CommonAskWnd.Func(this.BackFriend));
    }

    void EditGuildOpen()
    {
        m_NowScene = Scene.FUNTION;
        m_GuildEditWnd.SetActive(true);

        GuildEditControll controll;
        controll = m_GuildEditWnd.GetComponent<GuildEditControll>();
        if (controll != null)
        {
            controll.Open();
        }
        // The menu is hidden through the static Self instance and not through this object
        // directly.
        UIBase<GuildControll>.Self.m_GuildMenu.SetActive(false);
    }

    public void EditGuildClose()
    {
        m_NowScene = Scene.MAIN;
        m_GuildEditWnd.SetActive(false);

        UIBase<GuildControll>.Self.m_GuildMenu.SetActive(true);
    }

    #region 成员界面
    public void MemberListOpen()
    {
        m_NowScene = Scene.FUNTION;

        // When an application list already exists it is told to Change, and no member list is
        // built. Otherwise the panel slides out and LeaveEffect creates the member list.
        if (m_ApplyListControll != null)
        {
            m_ApplyListControll.Change();
        }
        else
        {
            Leave("MemberListControll");
        }
    }

    public void MemberListClose()
    {
        m_NowScene = Scene.MAIN;
    }

    public void ApplyListOpen()
    {
        m_NowScene = Scene.FUNTION;

        // Mirror of MemberListOpen: an existing member list is told to Change, otherwise
        // LeaveEffect builds the application list.
        if (m_MemberListControll != null)
        {
            m_MemberListControll.Change();
        }
        else
        {
            Leave("ApplyListControll");
        }
    }

    public void ApplyListClose()
    {
        m_NowScene = Scene.MAIN;
    }

    public void SearchResponse(M2C_DB_FRIEND_DATA Friend)
    {
        // A null ID is not equal to string.Empty, so it also takes this branch and only clears the
        // lock.
        if (Friend.pFriendID != string.Empty)
        {
            m_MenuLock = false;
        }
        else
        {
            // Entering TIP makes ChangeScene and TouchBack ignore input until the dialog's
            // IsCancel callback restores MAIN.
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)39).pString, new CommonAskWnd.Func(this.IsCancel), new CommonAskWnd.Func(this.IsCancel));
        }
    }

    bool JoinAdd()
    {
        // The lock is cleared before Open, and the panel is reopened as rank 0.
        m_MenuLock = false;
        Open(0);
        return true;
    }

    bool IsCancel()
    {
        m_NowScene = Scene.MAIN;
        m_MenuLock = false;
        return true;
    }

    void OnTimeout()
    {
        m_MenuLock = false;
    }
    #endregion 成员界面

    #region Corotineu
    IEnumerator OpenEffect()
    {
        Vector3 TitleMoveDis = new Vector3(-750f, 0.0f, 0.0f);
        Vector3 MenuMoveDis = new Vector3(750f, 0.0f, 0.0f);

        float fStartTime = Time.time;
        // Interpolates from off screen back to the rest position. With a duration of 0.1, a frame
        // at 0.05 s gives factor 0.5, which puts the title 375 units left of its rest spot.
        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_GuildTitle.transform.position = Vector3.Lerp(m_GuildTitleStartPos + TitleMoveDis, m_GuildTitleStartPos, fFactor);
            m_GuildMenu.transform.position = Vector3.Lerp(m_GuildMenuStartPos + MenuMoveDis, m_GuildMenuStartPos, fFactor);

            yield return new WaitForEndOfFrame();
        }
        // The loop stops before the factor reaches 1, so the final positions are set exactly here.
        m_GuildTitle.transform.position = m_GuildTitleStartPos;
        m_GuildMenu.transform.position = m_GuildMenuStartPos;
    }

    IEnumerator LeaveEffect(string NextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750f, 0.0f, 0.0f);
        Vector3 MenuMoveDis = new Vector3(750f, 0.0f, 0.0f);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            // Same timing as OpenEffect but in reverse, moving from the rest positions to 750
            // units off screen.
            m_GuildTitle.transform.position = Vector3.Lerp(m_GuildTitleStartPos, m_GuildTitleStartPos + TitleMoveDis, fFactor);
            m_GuildMenu.transform.position = Vector3.Lerp(m_GuildMenuStartPos, m_GuildMenuStartPos + MenuMoveDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_GuildTitle.transform.position = m_GuildTitleStartPos + TitleMoveDis;
        m_GuildMenu.transform.position = m_GuildMenuStartPos + MenuMoveDis;

        // Resume hides both panels and puts them back at their rest positions, so the next Open
        // records correct start positions. The lock is then released before the target window is
        // handled.
        Resume();
        m_MenuLock = false;

        switch (NextWnd)
        {
            // Creates the application list under this panel and links it back to this controller
            // and the friend window. Its title and menu start hidden, then the applications for
            // the current guild are requested.
            case "ApplyListControll":
                m_ApplyListControll = ApplyListControll.Create(this.transform);
                if (m_ApplyListControll != null)
                {
                    m_ApplyListControll.m_FriendWndControll = this.m_FriendWndControll;
                    m_ApplyListControll.m_GuildControll = this;
                    m_ApplyListControll.m_ApplyListTitle.SetActive(false);
                    m_ApplyListControll.m_ApplyListMenu.SetActive(false);
                    m_ApplyListControll.gameObject.SetActive(true);

                    //Protocol
                    C2M_GetApply GameProtocol = new C2M_GetApply
                    {
                        lGuildID = Guild.lUniqueID
                    };
                    NetworkTask.PostPacket(GameProtocol, this);
                }
                break;
            case "MemberListControll":
                m_MemberListControll = MemberListControll.Create(this.transform);
                if (m_MemberListControll != null)
                {
                    m_MemberListControll.m_FriendWndControll = this.m_FriendWndControll;
                    m_MemberListControll.m_GuildControll = this;
                    m_MemberListControll.m_MemberListTitle.SetActive(false);
                    m_MemberListControll.m_MemberListMenu.SetActive(false);
                    m_MemberListControll.gameObject.SetActive(true);

                    //Protocol
                    C2M_GetMember GameProtocol = new C2M_GetMember
                    {
                        bGetAll = Guild.pLeaderNmae.Equals(GData.PlayerParams.m_pName),
                        lGuildID = Guild.lUniqueID
                    };
                    NetworkTask.PostPacket(GameProtocol, this);
                }
                break;
            case "BackFriendWnd":
                m_FriendWndControll.Open();
                // If there is no guild list, this panel is destroyed. Otherwise the guild list
                // object is destroyed instead.
                if (m_GuildListControll == null)
                {
                    Destroy(this.gameObject);
                }
                else
                {
                    Destroy(m_GuildListControll.gameObject);
                }
                break;
            case "GuildList":
                m_GuildListControll.Open();
                Destroy(this.gameObject);
                break;
            case "GuildMessage":
                if (GuildMessageWnd.Self != null)
                {
                    GuildMessageWnd.Self.Open();
                }
                break;
            case "GuildShop":
                if (GuildShopWnd.Self != null)
                {
                    GuildShopWnd.Self.Open();
                }
                break;
            case "GuildBattle":
                if (GuildBattleWnd.Self != null)
                {
                    GuildBattleWnd.Self.Open();
                }
                break;
            case "Back":
                m_FriendWndControll.Open();
                Destroy(this.gameObject);
                break;
            default:
                // Any name not listed here is passed to the main screen to load, and the whole
                // friend window is destroyed.
                m_FriendWndControll.m_MainScreenControll.LoadNextWnd(NextWnd);
                Destroy(m_FriendWndControll.gameObject);
                break;
        }
    }
    #endregion Corotineu

    void OnGuildMessageWndBtnClick(GameObject receivedActive)
    {
        RequestGuildMessage();
    }

    void OnLeaveGuildClick(GameObject receivedActive)
    {
        CommonAskWnd.CreateCommonYesNoWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)2992).pString, RequestLeaveGuild, null);

    }

    void OnGuildBattleBtnClick(GameObject receivedActive)
    {
        CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(3025).pString, null, null);
    }

    void OnContributionBtnClick(GameObject receivedActive)
    {
        // The contribution window is placed under m_EditGuidUI, and the guild menu is hidden while
        // it is shown.
        ContributionCheckWnd.Create(m_EditGuidUI.transform);
        m_GuildMenu.SetActive(false);
    }

    private void RequestGuildMessage()
    {
        C2M_GetGuildMsg GameProtocol = new C2M_GetGuildMsg
        {
            lGuildID = Guild.lUniqueID
        };
        NetworkTask.PostPacket(GameProtocol);
    }

    public void OnServerResponseGuildMessage(M2C_GetGuildMsg receivedParam)
    {
        // A non-zero result leaves via "Back" to the friend window. Zero creates the message
        // window first, so that LeaveEffect's "GuildMessage" case finds GuildMessageWnd.Self and
        // opens it.
        byte error_code = receivedParam.cResult;
        if (error_code != 0)
        {
            Leave("Back");
        }
        else
        {
            GuildMessageWnd.Create(this.transform, receivedParam.GuildMsgs, receivedParam.memberList);
            Leave("GuildMessage");
        }
    }

    public bool RequestGuildShopList()
    {
        C2M_GetGuildShop GameProtocol = new C2M_GetGuildShop();
        NetworkTask.PostPacket(GameProtocol, this);
        return true;
    }

    /// <summary>
    /// 点击申请公会商店的响应
    /// </summary>
    public void OnGetGuidShopSuccess(M2C_GetGuildShop receivedParam)
    {
        // The shop window is created before Leave, so the "GuildShop" case in LeaveEffect can open
        // it once the slide ends.
        GuildShopWnd.Create(this.transform, receivedParam);
        Leave("GuildShop");
    }

    public void RequestGuildBossList()
    {
        // The guild ID is read through the static Self instance.
        NetworkTask.PostPacket(new C2M_RequestGuildBossList { lGUID = GuildControll.Self.Guild.lUniqueID });
    }

    public void OnRequestGuildBossListSuccess(M2C_RequestGuildBossList protocol)
    {
        // The boss dictionary is filled before the slide starts, so it is already populated when
        // LeaveEffect opens the battle window.
        GuildBattleWnd.Create(this.transform);
        UpdateGuildBossList(protocol.guildBossList);
        Leave("GuildBattle");
    }

    public void UpdateGuildBossList(DB_GUILDBOSS_DATA[] guildBossList)
    {
        // The dictionary is rebuilt from scratch on each call. Dictionary.Add throws if two bosses
        // share a uXmlID.
        m_CurrentDBBossList.Clear();
        foreach (DB_GUILDBOSS_DATA bossData in guildBossList)
        {
            m_CurrentDBBossList.Add(bossData.uXmlID, bossData);
        }
    }



    public void SetNewIcon()
    {
        int count = GData.PlayerParams.m_ApplyGuildList.Count;
        // The count label's parent works as a badge and is hidden when there are no applications.
        // With 3 pending, the badge shows "3". With 0, the text is left as it was.
        m_ApplyListCount.transform.parent.gameObject.SetActive(count > 0);
        if (count > 0)
            this.m_ApplyListCount.text = count.ToString();
    }

    #region Static Member.

    public static GuildControll Create(Transform parentTransform, DB_GUILDMEMBER_DATA member)
    {
        // Any existing instance is destroyed immediately and forgotten before a new one is made.
        if (GuildControll.m_Self != null)
        {
            if (GuildControll.m_Self.gameObject != null)
            {
                DestroyImmediate(GuildControll.m_Self.gameObject);
            }
            GuildControll.m_Self = null;
        }

        // m_Self was just cleared, so a null parent returns null.
        if (parentTransform == null)
        {
            return GuildControll.m_Self;
        }
        GameObject retObj = GuildControll.Create(parentTransform, "THSGUIEx/FriendWnd/", "08_Guild");
        if (retObj != null)
        {
            GuildControll.m_Self = retObj.GetComponent<GuildControll>();
            // If the created object lacks this component, it is destroyed and null is returned.
            if (GuildControll.m_Self == null)
            {
                Destroy(retObj);
            }
            else
            {
                // The member is stored before activation, so it is already set when the object
                // becomes active.
                GuildControll.m_Self.m_CurrentMember = member;
            
                retObj.SetActive(true);
            }
        }

        return GuildControll.m_Self;
    }

    public static string GetMemberRankName(byte cType)
    {
        // Ranks 4 down to 1 map to string-table names. Any other value, including 0 and 5, gives
        // an empty string.
        switch (cType)
        {
            case 4:
                return _GAMEDATA_<uint, _STRINGDATA_>.GetData(2971).pString;
            case 3:
                return _GAMEDATA_<uint, _STRINGDATA_>.GetData(2972).pString;
            case 2:
                return _GAMEDATA_<uint, _STRINGDATA_>.GetData(2973).pString;
            case 1:
                return _GAMEDATA_<uint, _STRINGDATA_>.GetData(2974).pString;
            default:
                return string.Empty;
        }
    }
    #endregion
}
