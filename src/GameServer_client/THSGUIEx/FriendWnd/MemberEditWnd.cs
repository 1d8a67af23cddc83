/*
 * Runs a popup for editing one guild member: it shows the member's name, rank, title and hero, and
 * offers buttons to change the title, assign a role, kick the member, or close. Each action
 * handler first checks the local player's role in GuildControll.Self.MemberType, then opens a
 * yes/no dialog whose confirm callback posts a C2M packet. The matching ServerResponse method
 * reads the result code, shows a message and usually destroys the window. m_Member is set once in
 * InitializeData; m_RequestType is written by the role handlers and read by
 * RequestEditGuildCompetence. Create replaces any open instance held in the static m_Self and must
 * be used so InitializeData runs.
 */
using System.Text;
using UnityEngine;
using TELRELIN.Network;
using TELRELIN.Network.Protocols;
using TELRELIN.Network.Protocols.GameClient;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;
using FY.GameData;

public class MemberEditWnd : UIBase<MemberEditWnd>
{
    /// <summary>
    /// Button objects are wired in SetLitener, where each listener is attached only after a null
    /// check.
    /// </summary>
    public GameObject m_EditBtn;
    public GameObject m_PresidentBtn;
    public GameObject m_VicePresidentBtn;
    public GameObject m_ManagerBtn;
    public GameObject m_KickBtn;
    public GameObject m_MaskBtn;
    public GameObject m_CancelBtn;

    public UIInput m_TitleInput;
    public UILabel m_MemberName;
    public UILabel m_MemberRank;
    public UILabel m_MemberTitle;
    public UILabel m_VicePresidentBtnLabel;
    public UILabel m_ManagerBtnLabel;
    public HeroSet m_Hero;
    /// <summary>
    /// The member being edited, assigned only by InitializeData and read by every request builder.
    /// </summary>
    DB_GUILDMEMBER_DATA m_Member;
    /// <summary>
    /// Pending role command for RequestEditGuildCompetence. It defaults to formal member and is
    /// reset to that value after a title edit, or when the manager limit is hit.
    /// </summary>
    byte m_RequestType = (byte)EnumGuildComType.gctFormalMember;

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// The labels and hero come from the member argument, but both role-button labels are chosen
    /// from the list's CurrentSelect. CurrentSelect must therefore be non-null when the window
    /// opens, or these lines throw.
    /// </summary>
    void InitializeData(DB_GUILDMEMBER_DATA member)
    {
        m_Member = member;
        m_MemberName.text = m_Member.pName;
        m_MemberRank.text = GuildControll.GetMemberRankName(m_Member.cType);
        m_MemberTitle.text = m_Member.pTitle;
        m_Hero.SetData(m_Member.Leader);

        string name = GuildControll.GetMemberRankName(UIListElementBase<MemberSet>.CurrentSelect.DB_GuildMember.cType);
        // Format string 3004 gets the selected member's current rank name. It is used below as the
        // label of whichever role button matches that rank.
        string str = string.Format(GData.GetString(3004).pString, name);

        // Example: if the selected member is a manager, the manager button shows the formatted
        // 3004 text and the vice-president button keeps string 2939.
        m_ManagerBtnLabel.text = UIListElementBase<MemberSet>.CurrentSelect.DB_GuildMember.cType == (byte)EnumGuildUserRole.gurManager ?
            str : GData.GetString(2938).pString;

        m_VicePresidentBtnLabel.text = UIListElementBase<MemberSet>.CurrentSelect.DB_GuildMember.cType == (byte)EnumGuildUserRole.gurAdvisor ?
            str : GData.GetString(2939).pString;

        SetLitener();
    }

    /// <summary>
    /// Listener wiring depends on m_Member, so it runs at the end of InitializeData, after m_Member
    /// is assigned.
    /// </summary>
    void SetLitener()
    {
        // Cancel starts hidden. It is shown only for a leader target, whose role and kick buttons
        // are hidden instead, so the window still has a visible way to close.
        m_CancelBtn.SetActive(false);
        if (m_Member.cType == (byte)EnumGuildUserRole.gurLeader)
        {
            m_PresidentBtn.SetActive(false);
            m_VicePresidentBtn.SetActive(false);
            m_ManagerBtn.SetActive(false);
            m_KickBtn.SetActive(false);

            m_CancelBtn.SetActive(true);
        }
        if (null != m_EditBtn)
        {
            UIEventListener.Get(m_EditBtn).onClick = OnEditBtnClick;
        }
        if (null != m_CancelBtn)
        {
            UIEventListener.Get(m_CancelBtn).onClick = OnCancelBtnClick;
        }
        // Role and kick handlers are attached only when the target is not the leader, matching the
        // buttons hidden above.
        if (m_Member.cType != (byte)EnumGuildUserRole.gurLeader)
        {
            if (null != m_PresidentBtn)
            {
                UIEventListener.Get(m_PresidentBtn).onClick = OnPresidentBtnClick;
            }
            if (null != m_VicePresidentBtn)
            {
                UIEventListener.Get(m_VicePresidentBtn).onClick = OnVicePresidentBtnClick;
            }
            if (null != m_ManagerBtn)
            {
                UIEventListener.Get(m_ManagerBtn).onClick = OnManagerBtnClick;
            }
            if (null != m_KickBtn)
            {
                UIEventListener.Get(m_KickBtn).onClick = OnKickBtnClick;
            }
        }
        // Clicking the mask behind the popup closes it through the same handler as Cancel.
        if (null != m_MaskBtn)
        {
            UIEventListener.Get(m_MaskBtn).onClick = OnCancelBtnClick;
        }
    }

    void OnCancelBtnClick(GameObject receivedActive)
    {
        // Closing destroys the whole window object. Create later sees the destroyed object when it
        // checks m_Self.
        GameObject.Destroy(gameObject);
    }

    void OnEditBtnClick(GameObject receivedActive)
    {
        // Only a leader, manager or advisor may edit a title. Any other role gets message 2989,
        // the same one used for no-access server results.
        var rank = GuildControll.Self.MemberType;
        if (rank == (byte)EnumGuildUserRole.gurLeader ||
            rank == (byte)EnumGuildUserRole.gurManager ||
            rank == (byte)EnumGuildUserRole.gurAdvisor)
        {
            var str = GData.GetString(3009);
            // RequestEditGuildMember runs only if the player confirms. The null argument means
            // declining does nothing.
            CommonAskWnd.CreateCommonYesNoWnd(string.Empty, str.pString, RequestEditGuildMember, null);
        }
        else
        {
            var str = GData.GetString(2989);
            CommonAskWnd.CreateCommonAskWnd(string.Empty, str.pString);
        }
    }

    void OnPresidentBtnClick(GameObject receivedActive)// 设定为会长
    {
        if (GuildControll.Self.MemberType == (byte)EnumGuildUserRole.gurLeader)
        {
            // A leader cannot make a member leader when that member already holds the leader role;
            // message 3011 is shown instead.
            if (UIListElementBase<MemberSet>.CurrentSelect.DB_GuildMember.cType == (byte)EnumGuildUserRole.gurLeader)
            {
                var str1 = GData.GetString(3011);
                CommonAskWnd.CreateCommonAskWnd(string.Empty, str1.pString);
                return;
            }
            // Stored before the dialog opens because the confirm callback has no parameters and
            // reads the command from this field. Declining leaves the value set until a later
            // handler overwrites it.
            m_RequestType = (byte)EnumGuildComType.gctPresident;

            string rankName = GuildControll.GetMemberRankName(m_RequestType);
            var str = GData.GetString(3002);
            // The same rank name fills both placeholders of format string 3002.
            string content = string.Format(str.pString, rankName, rankName);

            CommonAskWnd.CreateCommonYesNoWnd(string.Empty, content, RequestEditGuildCompetence, null);
        }
        else
        {
            var str = GData.GetString(2989);
            CommonAskWnd.CreateCommonAskWnd(string.Empty, str.pString);
        }
    }

    void OnVicePresidentBtnClick(GameObject receivedActive)// 设定为副会长
    {
        // Only a leader may assign the advisor role.
        if (GuildControll.Self.MemberType == (byte)EnumGuildUserRole.gurLeader)
        {
            m_RequestType = (byte)EnumGuildComType.gctAdvisor;

            string rankName = GuildControll.GetMemberRankName(m_RequestType);
            var str = GData.GetString(3002);
            string content = str.pString;
            content = string.Format(content, rankName, rankName);

            CommonAskWnd.CreateCommonYesNoWnd(string.Empty, content, RequestEditGuildCompetence, null);
        }
        else
        {
            var str = GData.GetString(2989);
            CommonAskWnd.CreateCommonAskWnd(string.Empty, str.pString);
        }
    }

    void OnManagerBtnClick(GameObject receivedActive)// 设定为管理员
    {
        if (GuildControll.Self.MemberType == (byte)EnumGuildUserRole.gurLeader)
        {
            m_RequestType = (byte)EnumGuildComType.gctManager;

            // Counts the current managers to enforce a limit of three. Example: with two managers
            // and a non-manager selected, Length 2 < 3 asks for confirmation; with three, the
            // request is refused.
            DB_GUILDMEMBER_DATA[] manager = MemberSet.GetMemberByType(m_RequestType);
            string rankName = GuildControll.GetMemberRankName(m_RequestType);
            string content = string.Empty;
            if (manager.Length > 0)
            {
                // Re-selecting someone who is already a manager skips the limit check. The prompt
                // is built as name plus rank name inside format 3004, with a question mark
                // appended.
                if (UIListElementBase<MemberSet>.CurrentSelect.DB_GuildMember.cType == (byte)EnumGuildUserRole.gurManager)
                {
                    content = string.Format("{0}{1}", UIListElementBase<MemberSet>.CurrentSelect.DB_GuildMember.pName, rankName);
                    var st = GData.GetString(3004);
                    content = string.Format(st.pString, content);
                    content = string.Format("{0}?", content);
                }
                else if (manager.Length < 3)
                {
                    var st = GData.GetString(2999);
                    content = string.Format("{0}?", st.pString);
                }
                else
                {
                    var st = GData.GetString(3012);
                    CommonAskWnd.CreateCommonAskWnd(string.Empty, st.pString);
                    // Rejected without a dialog, so the pending command is reset here to avoid
                    // leaving gctManager behind.
                    m_RequestType = (byte)EnumGuildComType.gctFormalMember;
                    return;
                }
            }
            else
            {
                // With no managers yet, the plain confirmation 2999 is used.
                var st = GData.GetString(2999);
                content = string.Format("{0}?", st.pString);
            }

            CommonAskWnd.CreateCommonYesNoWnd(string.Empty, content, RequestEditGuildCompetence, null);
        }
        else
        {
            var str = GData.GetString(2989);
            CommonAskWnd.CreateCommonAskWnd(string.Empty, str.pString);
        }
    }

    void OnKickBtnClick(GameObject receivedActive)
    {
        // Kicking is allowed for a leader or advisor; managers and other roles get message 2989.
        if (GuildControll.Self.MemberType == (byte)EnumGuildUserRole.gurLeader ||
           GuildControll.Self.MemberType == (byte)EnumGuildUserRole.gurAdvisor)
        {
            var str = GData.GetString(2991);
            CommonAskWnd.CreateCommonYesNoWnd(string.Empty, str.pString, RequestKickMember, null);
        }
        else
        {
            var str = GData.GetString(2989);
            CommonAskWnd.CreateCommonAskWnd(string.Empty, str.pString);
        }
    }

    /// <summary>
    /// 请求修改工会职位信息
    /// </summary>
    bool RequestEditGuildMember()
    {
        C2M_EditGuildMember task = new C2M_EditGuildMember();
        // The packet carries the member record with pTitle replaced by the input text as it reads
        // when the player confirms.
        task.member = m_Member;
        task.member.pTitle = m_TitleInput.text;
        NetworkTask.PostPacket(task);
        // Returning true tells the dialog the confirm action was handled. The pending role command
        // is cleared so a later role request starts from the default.
        m_RequestType = (byte)EnumGuildComType.gctFormalMember;
        return true;
    }

    /// <summary>
    /// 请求服务器回应响应修改工会职位信息
    /// </summary>
    public void ServerResponseEditGuildMember(M2C_EditGuildMember receivedParam)
    {
        // On success the row in the member list is refreshed in place rather than rebuilt, because
        // only this member changed.
        switch (receivedParam.cResult)
        {
            case (byte)EnumGuildResult.grOK:
                {
                    var str = GData.GetString(3010);
                    CommonAskWnd.CreateCommonAskWnd(string.Empty, str.pString);
                    if (UIListElementBase<MemberSet>.CurrentSelect != null)
                        UIListElementBase<MemberSet>.CurrentSelect.UpdateData(receivedParam.member);
                    GameObject.Destroy(gameObject);
                }
                break;
            // Member or role not found keeps the window open and offers BackFriend as the message
            // callback to leave the guild view.
            case (byte)EnumGuildResult.grNotExist:
            case (byte)EnumGuildResult.grNotExistRole:
                {
                    var str = GData.GetString(3007);
                    CommonAskWnd.CreateCommonAskWnd(string.Empty, str.pString, GuildControll.Self.BackFriend);
                }
                break;
            case (byte)EnumGuildResult.grRefuse:
                {
                    var str = GData.GetString(3000);
                    CommonAskWnd.CreateCommonAskWnd(string.Empty, str.pString);
                    GameObject.Destroy(gameObject);
                }
                break;
            case (byte)EnumGuildResult.grNoAccess:
                {
                    var str = GData.GetString(2989);
                    CommonAskWnd.CreateCommonAskWnd(string.Empty, str.pString);
                    GameObject.Destroy(gameObject);
                }
                break;
            case (byte)EnumGuildResult.grInvalidTitle:
                {
                    var str = GData.GetString(3012);
                    CommonAskWnd.CreateCommonAskWnd(string.Empty, str.pString);
                    GameObject.Destroy(gameObject);
                }
                break;
            default: break;
        }
    }

    /// <summary>
    /// 请求工会权限调整
    /// </summary>
    bool RequestEditGuildCompetence()
    {
        // The role change is identified by the stored command in m_RequestType and the target's
        // lUniqueID; m_RequestType is not reset here.
        C2M_EditGuildCompetence task = new C2M_EditGuildCompetence();
        task.cType = m_RequestType;
        task.lTargetID = m_Member.lUniqueID;
        NetworkTask.PostPacket(task);
        return true;
    }

    /// <summary>
    /// 响应服务器对工会权限调整的反馈
    /// </summary>
    public void ServerResponseEditGuildCompetence(M2C_EditGuildCometence receivedParam)
    {
        switch (receivedParam.cResult)
        {
            case (byte)EnumGuildResult.grNotExistRole:
            case (byte)EnumGuildResult.grNoAccess:
                {
                    // Unlike the success branch, this path guards against GuildControll.Self being
                    // null before using it.
                    if (GuildControll.Self != null)
                    {
                        var str = GData.GetString(3007);
                        CommonAskWnd.CreateCommonAskWnd(string.Empty, str.pString, GuildControll.Self.BackFriend);
                    }
                }
                break;
            case (byte)EnumGuildResult.grOK:
                {
                    // If the returned guild names a different leader, the success text 3010 is
                    // joined with 3007. Example: after a leader hands over leadership, the names
                    // differ and the player is sent back.
                    string str = GuildControll.Self.Guild.pLeaderNmae != receivedParam.guild.pLeaderNmae ? string.Format("{0}, {1}", GData.GetString(3010).pString, GData.GetString(3007).pString) : GData.GetString(3010).pString;

                    CommonAskWnd.CreateCommonAskWnd(string.Empty, str);
                    GameObject.Destroy(gameObject);
                    // The whole member list is rebuilt from the server's memberList, since a role
                    // change can move several members' ranks.
                    MemberSet.CleanUpList();
                    MemberSet.Create(receivedParam.memberList);
                    // The leader comparison must use the cached guild before it is overwritten on
                    // the else branch. The cached guild is replaced only when the local player
                    // stays in the same leader context.
                    if (GuildControll.Self.Guild.pLeaderNmae != receivedParam.guild.pLeaderNmae)
                        GuildControll.Self.BackFriend();
                    else
                        GuildControll.Self.Guild = receivedParam.guild;
                }
                break;
            case (byte)EnumGuildResult.grRefuse:
                {
                    var str = GData.GetString(3000);
                    CommonAskWnd.CreateCommonAskWnd(string.Empty, str.pString);
                    GameObject.Destroy(gameObject);
                }
                break;
            // Here grNotExist shows the no-access text 2989, while in the title response it leads
            // back to the friend view.
            case (byte)EnumGuildResult.grNotExist:
                {
                    var str = GData.GetString(2989);
                    CommonAskWnd.CreateCommonAskWnd(string.Empty, str.pString);
                    GameObject.Destroy(gameObject);
                }
                break;
            case (byte)EnumGuildResult.grInvalidTitle:
                {
                    var str = GData.GetString(3012);
                    CommonAskWnd.CreateCommonAskWnd(string.Empty, str.pString);
                    GameObject.Destroy(gameObject);
                }
                break;
            default: break;
        }
    }

    bool RequestKickMember()
    {
        // Only the target's unique ID is sent; the confirmation has already passed the role check
        // in OnKickBtnClick.
        C2M_KickMember task = new C2M_KickMember() { lMemberID = m_Member.lUniqueID };
        NetworkTask.PostPacket(task);
        return true;
    }

    /// <summary>
    /// 响应踢人服务器回应
    /// </summary>
    public void ServerResponseKickMember(M2C_KickMember receivedParam)
    {
        switch (receivedParam.cResult)
        {
            // Success handling mirrors the role-change response: it builds the message from 2995,
            // closes the window, rebuilds the list, then either returns to the friend view or
            // stores the new guild.
            case (byte)EnumOptResult_Guild_KICKMEMBER.grkOK:
                {
                    string str = GuildControll.Self.Guild.pLeaderNmae != receivedParam.guild.pLeaderNmae ? string.Format("{0}, {1}", GData.GetString(2995).pString, GData.GetString(3007).pString) : GData.GetString(2995).pString;

                    CommonAskWnd.CreateCommonAskWnd(string.Empty, str);
                    GameObject.Destroy(gameObject);
                    MemberSet.CleanUpList();
                    MemberSet.Create(receivedParam.memberList);
                    if (GuildControll.Self.Guild.pLeaderNmae != receivedParam.guild.pLeaderNmae)
                        GuildControll.Self.BackFriend();
                    else
                        GuildControll.Self.Guild = receivedParam.guild;
                }
                break;
            // No-access and refuse only show a message. The window stays open, unlike the other
            // two responses.
            case (byte)EnumOptResult_Guild_KICKMEMBER.grkNoAccess:
                {
                    var str = GData.GetString(2989);
                    CommonAskWnd.CreateCommonAskWnd(string.Empty, str.pString);
                }
                break;
            case (byte)EnumOptResult_Guild_KICKMEMBER.grkRefuse:
                {
                    var str = GData.GetString(3000);
                    CommonAskWnd.CreateCommonAskWnd(string.Empty, str.pString);
                }
                break;
            case (byte)EnumOptResult_Guild_KICKMEMBER.grkNotExist:
            case (byte)EnumOptResult_Guild_KICKMEMBER.grkNotExistGuild:
                {
                    var str = GData.GetString(3007);
                    CommonAskWnd.CreateCommonAskWnd(string.Empty, str.pString);// 工会不存在或者没有找到工会成员,提示返回上一个画面
                    // BackFriend runs at once here, not as the message callback used in the other
                    // responses.
                    GuildControll.Self.BackFriend();
                }
                break;
            default: break;
        }
    }

    /// <summary>
    /// Opens the window under parentTrandform for the given member and returns it. It returns null
    /// when an argument is null, the prefab fails to load or the prefab lacks this component.
    /// </summary>
    public static MemberEditWnd Create(Transform parentTrandform, DB_GUILDMEMBER_DATA member)
    {
        if (UIBase<MemberEditWnd>.m_Self != null)
        {
            if (UIBase<MemberEditWnd>.m_Self.gameObject != null)
            {
                // DestroyImmediate removes the old window before the new one is built, so two
                // instances never coexist in the same frame.
                GameObject.DestroyImmediate(UIBase<MemberEditWnd>.m_Self.gameObject);
            }
            UIBase<MemberEditWnd>.m_Self = null;
        }

        // m_Self was just cleared, so this early return yields null.
        if (parentTrandform == null || member == null)
            return UIBase<MemberEditWnd>.m_Self;

        // The prefab is loaded from the "THSGUIEx/FriendWnd/" folder using the class name as the
        // asset name.
        GameObject go = UIBase<MemberEditWnd>.Create(parentTrandform,
        "THSGUIEx/FriendWnd/",
        typeof(MemberEditWnd).Name);
        if (go != null)
        {

            UIBase<MemberEditWnd>.m_Self = go.GetComponent<MemberEditWnd>();
            if (UIBase<MemberEditWnd>.m_Self == null)
            {
                // A loaded object without this component is discarded, and m_Self stays null.
                GameObject.Destroy(go);
            }
            else
            {
                go.SetActive(true);
                // Activation precedes InitializeData, so the labels and listeners are set on a
                // live object before it is returned.
                UIBase<MemberEditWnd>.m_Self.InitializeData(member);
            }
        }
        return UIBase<MemberEditWnd>.m_Self;
    }

}
