/*
 * Shows one guild member's name, rank name, title and leader hero, and lets the viewer kick that
 * member or change their title. Create removes any earlier instance, loads the prefab and calls
 * InitializeData, which stores the member and wires the buttons. Each button handler checks the
 * viewer's own role in GuildControll.Self, then opens a yes/no prompt that is given the matching
 * request method, which posts a packet. Server replies come back through the two public
 * ServerResponse methods, which show a message and usually close the window.
 */
using System.Text;
using UnityEngine;
using TELRELIN.Network;
using TELRELIN.Network.Protocols;
using TELRELIN.Network.Protocols.GameClient;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;
using FY.GameData;

/// <summary>
/// 查看公会比自己等级低的成员
/// </summary>
public class MemberEditSimpleWnd : UIBase<MemberEditSimpleWnd>
{
    public GameObject m_EditBtn;
    public GameObject m_KickBtn;
    public GameObject m_MaskBtn;

    public UILabel m_MemberName;
    public UILabel m_MemberRank;
    public UILabel m_MemberTitle;
    public UIInput m_TitleInput;
    public HeroSet m_Hero;

    /// <summary>
    /// The member being edited. InitializeData sets it; both request methods read it, so it must be
    /// set before any button is clicked.
    /// </summary>
    DB_GUILDMEMBER_DATA m_Member;
    byte m_RequestType = (byte)EnumGuildComType.gctFormalMember;

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Only Create calls this, after checking that member is not null.
    /// </summary>
    void InitializeData(DB_GUILDMEMBER_DATA member)
    {
        m_Member = member;
        m_MemberName.text = m_Member.pName;
        m_MemberRank.text = GuildControll.GetMemberRankName(m_Member.cType);
        m_MemberTitle.text = m_Member.pTitle;
        m_Hero.SetData(m_Member.Leader);

        SetListener();
    }

    void SetListener()
    {
        if (null != m_KickBtn)
        {
            // The kick button is shown only to an advisor viewing someone else. A leader, or an
            // advisor viewing their own login ID, gets a hidden button and no click handler.
            if (GuildControll.Self.MemberType != (byte)EnumGuildUserRole.gurAdvisor ||
               m_Member.lUniqueID == GData.PlayerParams.m_lLoginID)
            {
                m_KickBtn.SetActive(false);
            }
            else
            {
                m_KickBtn.SetActive(true);
                UIEventListener.Get(m_KickBtn).onClick = OnKickBtnClick;
            }
        }
        // The edit button is always wired, and its role check happens on click.
        if (null != m_EditBtn)
        {
            UIEventListener.Get(m_EditBtn).onClick = OnEditBtnClick;
        }
        if (null != m_MaskBtn)
        {
            // Clicking the mask closes the window with no request sent.
            UIEventListener.Get(m_MaskBtn).onClick = OnCancelBtnClick;
        }
    }

    void OnCancelBtnClick(GameObject receivedActive)
    {
        GameObject.Destroy(gameObject);
    }

    void OnKickBtnClick(GameObject receivedActive)
    {
        // Leaders and advisors get a confirmation prompt (text 2991) that can send the kick
        // request. Any other role sees only the message 2989.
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

    void OnEditBtnClick(GameObject receivedActive)
    {
        // Leaders, managers and advisors may change a title. Any other role sees only the message
        // 2989.
        var rank = GuildControll.Self.MemberType;
        if (rank == (byte)EnumGuildUserRole.gurLeader ||
            rank == (byte)EnumGuildUserRole.gurManager ||
            rank == (byte)EnumGuildUserRole.gurAdvisor)
        {
            var str = GData.GetString(3009);
            CommonAskWnd.CreateCommonYesNoWnd(string.Empty, str.pString, RequestEditGuildMember, null);
        }
        else
        {
            var str = GData.GetString(2989);
            CommonAskWnd.CreateCommonAskWnd(string.Empty, str.pString);
        }
    }

    /// <summary>
    /// 请求踢人
    /// </summary>
    bool RequestKickMember()
    {
        // Only sends the packet. The outcome is handled later in ServerResponseKickMember.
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
            case (byte)EnumOptResult_Guild_KICKMEMBER.grkOK:
                {
                    // The leader name in the reply is compared with the cached guild's leader
                    // name. If they differ, texts 2995 and 3007 are joined as "2995, 3007";
                    // otherwise only 2995 is shown.
                    string str = GuildControll.Self.Guild.pLeaderNmae != receivedParam.guild.pLeaderNmae ? string.Format("{0}, {1}", GData.GetString(2995).pString, GData.GetString(3007).pString) : GData.GetString(2995).pString;

                    CommonAskWnd.CreateCommonAskWnd(string.Empty, str);
                    GameObject.Destroy(gameObject);
                    // The member list is cleared first, then rebuilt from the reply, so no stale
                    // rows remain.
                    MemberSet.CleanUpList();
                    MemberSet.Create(receivedParam.memberList);
                    // If the leader changed, the client leaves the guild view instead of storing
                    // the new guild data. Otherwise the cached guild is replaced with the reply's
                    // data.
                    if (GuildControll.Self.Guild.pLeaderNmae != receivedParam.guild.pLeaderNmae)
                        GuildControll.Self.BackFriend();
                    else
                        GuildControll.Self.Guild = receivedParam.guild;
                }
                break;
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
            // Both not-found results share text 3007 and leave the guild view, while this window
            // stays open.
            case (byte)EnumOptResult_Guild_KICKMEMBER.grkNotExistGuild:
                {
                    var str = GData.GetString(3007);
                    CommonAskWnd.CreateCommonAskWnd(string.Empty, str.pString);// 工会不存在或者没有找到工会成员,提示退回上一个界面
                    GuildControll.Self.BackFriend();
                }
                break;
            default: break;
        }
    }

    /// <summary>
    /// 请求修改工会职位信息
    /// </summary>
    bool RequestEditGuildMember()
    {
        C2M_EditGuildMember task = new C2M_EditGuildMember();
        // DB_GUILDMEMBER_DATA is compared with null in Create, so it is a reference type. Writing
        // the title therefore also changes m_Member before the server has answered.
        task.member = m_Member;
        task.member.pTitle = m_TitleInput.text;
        NetworkTask.PostPacket(task);
        m_RequestType = (byte)EnumGuildComType.gctFormalMember;
        return true;
    }

    /// <summary>
    /// 请求服务器回应响应修改工会职位信息
    /// </summary>
    public void ServerResponseEditGuildMember(M2C_EditGuildMember receivedParam)
    {
        switch (receivedParam.cResult)
        {
            case (byte)EnumGuildResult.grOK:
                {
                    var str = GData.GetString(3010);
                    CommonAskWnd.CreateCommonAskWnd(string.Empty, str.pString);
                    // Updates the selected row in place with the member data the server returned.
                    // The null check skips this when no row is selected.
                    if (UIListElementBase<MemberSet>.CurrentSelect != null)
                        UIListElementBase<MemberSet>.CurrentSelect.UpdateData(receivedParam.member);
                    GameObject.Destroy(gameObject);
                }
                break;
            case (byte)EnumGuildResult.grNotExist:
            case (byte)EnumGuildResult.grNotExistRole:
                {
                    var str = GData.GetString(3007);
                    // BackFriend is passed as the message's callback instead of being called here,
                    // and the window is not destroyed in this case.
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
    /// Returns the new window, or null when an argument is null or the prefab has no
    /// MemberEditSimpleWnd component. Any existing instance is always removed first, so
    /// Create(null, null) simply closes the current window.
    /// </summary>
    public static MemberEditSimpleWnd Create(Transform parentTransform, DB_GUILDMEMBER_DATA member)
    {
        if (UIBase<MemberEditSimpleWnd>.m_Self != null)
        {
            if (UIBase<MemberEditSimpleWnd>.m_Self.gameObject != null)
            {
                // DestroyImmediate removes the old window at once, before the new one is built
                // below.
                GameObject.DestroyImmediate(UIBase<MemberEditSimpleWnd>.m_Self.gameObject);
            }
            UIBase<MemberEditSimpleWnd>.m_Self = null;
        }

        if (member == null || parentTransform == null)
            return UIBase<MemberEditSimpleWnd>.m_Self;

        // Loads the prefab named after this class from the THSGUIEx/FriendWnd/ folder.
        GameObject go = UIBase<MemberEditSimpleWnd>.Create(parentTransform,
        "THSGUIEx/FriendWnd/",
        typeof(MemberEditSimpleWnd).Name);
        if (go != null)
        {

            UIBase<MemberEditSimpleWnd>.m_Self = go.GetComponent<MemberEditSimpleWnd>();
            if (UIBase<MemberEditSimpleWnd>.m_Self == null)
            {
                // With no component, m_Self stays null, so the caller gets null.
                GameObject.Destroy(go);
            }
            else
            {
                // The object is activated before InitializeData fills the labels and wires the
                // buttons.
                go.SetActive(true);
                UIBase<MemberEditSimpleWnd>.m_Self.InitializeData(member);
            }
        }
        return UIBase<MemberEditSimpleWnd>.m_Self;
    }
}
