/*
 * Shows one guild member's details in a popup and routes its buttons. Create destroys any earlier
 * popup, instantiates the prefab and calls InitializeData. InitializeData fills the labels, shows
 * or hides buttons by whether the member is the logged-in player and by GuildControll's member
 * type, then binds the click handlers. Worship goes through local checks, a confirm dialog and a
 * network request; OnWorshipSuccess rebuilds the guild's member rows from the reply and re-runs
 * InitializeData on the refreshed record.
 */
using System;


using UnityEngine;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;
using TELRELIN.GameData;
/// <summary>
/// 公会成员编辑
/// </summary>
public class MemberWnd : UIBase<MemberWnd>
{
    public GameObject m_WorshipBtn;
    public GameObject m_EditBtn;
    public GameObject m_CancelBtn;
    public GameObject m_MailBtn;

    public UILabel m_MemberName;
    public UILabel m_Title;
    public UILabel m_OfficeName;
    public UILabel m_Contribution;

    public UILabel m_JoinTime;
    public UILabel m_LoginTime;

    public HeroSet m_Hero;
    /// <summary>
    /// Record the popup shows; the edit, mail and worship handlers all act on it.
    /// </summary>
    private DB_GUILDMEMBER_DATA m_Member;

    void Start()
    {
       
    }
    /// <summary>
    /// Every widget is null-checked, so the prefab may leave any of them unassigned, and join and
    /// login times are read as DateTime ticks but shown as dates only. It runs again after a
    /// worship refresh; SetListener assigns handlers with = rather than +=, so they are replaced,
    /// not stacked.
    /// </summary>
    void InitializeData(DB_GUILDMEMBER_DATA member)
    {
        m_Member = member;
        if (m_MemberName != null)
        {
            m_MemberName.text = member.pName;
        }
        if (m_Title != null)
        {
            m_Title.text = member.pTitle;

        }
        if (m_Contribution != null)
        {
            m_Contribution.text = member.lContribution.ToString();
        }
        if (m_OfficeName != null)
        {
            m_OfficeName.text = GuildControll.GetMemberRankName(member.cType);
        }
        if (m_JoinTime != null)
        {
            m_JoinTime.text = new DateTime(member.lJoinTime).ToString("yyyy/MM/dd");
        }

        if (m_LoginTime != null)
        {
            m_LoginTime.text = new DateTime(member.lLoginTime).ToString("yyyy/MM/dd");
        }
        if (m_Hero != null)
        {
            m_Hero.SetData(m_Member.Leader);
        }

        if (m_WorshipBtn != null)
        {
            m_WorshipBtn.SetActive(m_Member.lUniqueID != GData.PlayerParams.m_lLoginID);
        }
        SetListener();
    }
    private void SetListener()
    {
        if (m_CancelBtn != null)
        {
            UIEventListener.Get(m_CancelBtn).onClick = OnCancelBtnClick;
        }
        if (m_EditBtn != null)
        {
            // Member type 1 hides the edit button entirely; other types get the edit handler,
            // which itself only acts for types 2, 3 and 4.
            if (GuildControll.Self.MemberType != 1)
            {
                UIEventListener.Get(m_EditBtn).onClick = OnEditBntClick;
            }
            else
            {
                m_EditBtn.SetActive(false);
            }
        }
        if (m_MailBtn != null)
        {
            // Mail is offered only for other members, never to the logged-in player.
            if (m_Member.lUniqueID != GData.PlayerParams.m_lLoginID)
            {
                UIEventListener.Get(m_MailBtn).onClick = OnMailBtnClick;
            }
            else
            {
                m_MailBtn.SetActive(false);
            }
        }
        if (m_WorshipBtn != null)
        {
            UIEventListener.Get(m_WorshipBtn).onClick = OnWorshipBtnClick;
        }
    }

    private void OnCancelBtnClick(GameObject receivedActive)
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Opens the full editor for member type 4 and the simple editor for types 2 and 3, both under
    /// the list's m_UIEditMember node, then closes this popup. Any other type returns and leaves
    /// the popup open.
    /// </summary>
    private void OnEditBntClick(GameObject receivedActive)
    {
        if(GuildControll.Self!=null && MemberListControll.Self != null)
        {
            if(GuildControll.Self.MemberType == 4)
            {
                MemberEditWnd.Create(MemberListControll.Self.m_UIEditMember.transform, m_Member);
            }
            else if(GuildControll.Self.MemberType == 3 || GuildControll.Self.MemberType == 2)
            {
                MemberEditSimpleWnd.Create(MemberListControll.Self.m_UIEditMember.transform, m_Member);
            }
            else
            {
                return;
            }
            Destroy(m_Self.gameObject);
        }
    }

    private void OnMailBtnClick(GameObject receivedActive)
    {
        MailEditWnd.Create(MemberListControll.Self.m_UIEditMember.transform, m_Member);
        Destroy(gameObject);
    }

    private void OnWorshipBtnClick(GameObject receivedActive)
    {
        // Midnight of the server's current date, as ticks. The limit of 3 only blocks when the
        // last worship time is later than this, so a count left from an earlier day does not
        // block; e.g. a worship at 09:00 today blocks once the count is 3.
        DateTime nowtime = new DateTime(GData.ServerTime.Year, GData.ServerTime.Month, GData.ServerTime.Day, 0, 0, 0);
        if (GuildControll.Self.CurrentMember.cWorshipCount >= 3 && GuildControll.Self.CurrentMember.lWorshipTime > nowtime.Ticks)
        {
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<UInt32, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<UInt32, _STRINGDATA_>.GetData(3066).pString, null, null);
            return;
        }
        //对方等级大于我等级
        if (GuildControll.Self.CurrentMember.cLevel >= m_Member.cLevel)
        {
            // Reached when the viewer's level is equal to or above the target's, so worship only
            // proceeds toward a strictly higher-level member.
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<UInt32, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<UInt32, _STRINGDATA_>.GetData(3065).pString, null, null);
            return;
        }
        //判断道具是否可以使用
        if (GData.PlayerParams.IsItemFull())
        {
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<UInt32, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<UInt32, _STRINGDATA_>.GetData(3073).pString, null, null);
            return;
        }
        //检测香火条件
        _PRICEDATA_ Price = _GAMEDATA_<UInt32, _PRICEDATA_>.GetData((UInt32)1012);
        // The price entry's first parameter is the item ID whose name goes into the confirm text;
        // RequestWorship runs only from the confirm dialog's yes path.
        _ITEMDATA_ Item = _GAMEDATA_<UInt32, _ITEMDATA_>.GetData((UInt32)Price.nParam[0]);
        CommonAskWnd.CreateCommonYesNoWnd(string.Empty, string.Format(_GAMEDATA_<UInt32, _STRINGDATA_>.GetData(3068).pString, Item.pName), RequestWorship, null);
    }

    /// <summary>
    /// Posts the worship request for this member, with GuildControll.Self as the receiver of the
    /// reply.
    /// </summary>
    private bool RequestWorship()
    {
        //运送香火
        C2M_WorshipMember uRequestWorship = new C2M_WorshipMember()
        {
            lMemberID = m_Member.lUniqueID,
        };
        NetworkTask.PostPacket(uRequestWorship, GuildControll.Self);
        return true;
    }

    //-- 请求成功

    public void OnWorshipSuccess(M2C_WorshipMember receivedParam)
    {
        //弹出确认对话框
        _PRICEDATA_ Price = _GAMEDATA_<UInt32, _PRICEDATA_>.GetData((UInt32)1012);
        _ITEMDATA_ Item = _GAMEDATA_<UInt32, _ITEMDATA_>.GetData((UInt32)Price.nParam[0]);
        CommonAskWnd.CreateCommonAskWnd(string.Empty, string.Format(_GAMEDATA_<UInt32, _STRINGDATA_>.GetData(3069).pString, Item.pName, "1"), null, null);


        //刷新公会
        GuildControll.Self.Guild = receivedParam.guild;
        // Rebuilds MemberSet's rows from the reply before refreshing this popup, which finds its
        // own record again by unique ID.
        MemberSet.CleanUpList();
        MemberSet.Create(receivedParam.memberList);

        foreach(var member in MemberSet.SelfList)
        {
            if(member.DB_GuildMember.lUniqueID == m_Member.lUniqueID)
            {
                InitializeData(member.DB_GuildMember);
            }
        }
    }

    public static MemberWnd Create(Transform parentTransform, DB_GUILDMEMBER_DATA member)
    {
        if (m_Self != null)
        {
            if (m_Self.gameObject != null)
            {
                DestroyImmediate(m_Self.gameObject);
            }
            m_Self = null;
        }

        // After clearing the old instance, returns null when there is no parent or no member to
        // show.
        if (parentTransform == null || member == null)
        {
            return m_Self;
        }

        GameObject uiObj = Create(parentTransform, "THSGUIEx/FriendWnd/", typeof(MemberWnd).Name);
        if (uiObj != null)
        {
            m_Self = uiObj.GetComponent<MemberWnd>();
            if (m_Self == null)
            {
                Destroy(uiObj);
            }
            else
            {
                // The prefab is activated here, and InitializeData then fills it and binds its
                // buttons.
                uiObj.SetActive(true);
            }
            m_Self.InitializeData(member);
        }

        return m_Self;
    }
}
