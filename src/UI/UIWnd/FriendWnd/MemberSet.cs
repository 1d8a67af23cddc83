/*
 * Builds and manages the guild member rows shown in the member list grid. Create clones a row
 * template once per member and parents each row under MemberListControll.Self.m_ListGrid. It fills
 * each row through InitializeData and UpdateData, attaches click handlers, and records the row in
 * the shared m_SelfList. Clicking a row sets m_CurrentSelect and opens MemberWnd or HeroDetail
 * under m_UIEditMember. CleanUpList and CleanUpAllSet destroy the rows, and GetMemberByType reads
 * member data back from m_SelfList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.GameData;

/// <summary>
/// 公会 成员信息
/// </summary>
public class MemberSet : UIListElementBase<MemberSet>
{


    public GameObject m_UIApply;
    
    public GameObject m_MemberBtn;

    public UILabel m_MemberName;

    public UILabel m_MemberLevel;

    public UILabel m_MemberTitle;

    public UILabel m_MemberRank;

    public UILabel m_MemberContribute;

    public HeroSet m_HeroSet;

    /// <summary>
    /// Member data for this row, set by UpdateData and read by the click handlers and
    /// GetMemberByType.
    /// </summary>
    private DB_GUILDMEMBER_DATA m_DB_GuildMember;
    public DB_GUILDMEMBER_DATA DB_GuildMember
    {
        get { return m_DB_GuildMember; }
    }

    private UIGrid m_ListGrid;

    void Start()
    {
 
    }

	/// <summary>
	/// Null data destroys the row instead of filling it, and no listeners are attached.
	/// </summary>
	void InitializeData(DB_GUILDMEMBER_DATA dbGuldMember)
	{
		if(dbGuldMember == null)
		{
			Destroy(gameObject);
			return;
		}
		UpdateData(dbGuldMember);
		SetListener();
	}

    /// <summary>
    /// Each label is written only if it is assigned; for example, cLevel 12 shows "Lv.12", and
    /// contribution 350 shows string entry 2912 followed by ":350".
    /// </summary>
    public void UpdateData(DB_GUILDMEMBER_DATA db_GuildMember)
    {
        m_DB_GuildMember = db_GuildMember;

        gameObject.SetActive(true);

        if (m_MemberName != null)
        {
            m_MemberName.text = m_DB_GuildMember.pName;
        }
        if (m_MemberTitle != null)
        {
            m_MemberTitle.text = m_DB_GuildMember.pTitle;
        }

        if (m_MemberLevel != null)
        {
            m_MemberLevel.text = string.Format("Lv.{0}", m_DB_GuildMember.cLevel.ToString());
        }
        //显示对应的头像
        if (m_DB_GuildMember.Leader != null)
        {
            m_HeroSet.SetData(m_DB_GuildMember.Leader);
        }

        if (m_MemberRank != null)
        {
            m_MemberRank.text = GuildControll.GetMemberRankName(m_DB_GuildMember.cType);
        }
        if (m_MemberContribute != null)
        {
            m_MemberContribute.text = string.Format("{0}:{1}", _GAMEDATA_<UInt32, _STRINGDATA_>.GetData(2912).pString, m_DB_GuildMember.lContribution.ToString());
        }
    }

    private void SetListener()
    {
        if (m_MemberBtn != null)
        {
            // Assigning onClick replaces any handler already set on the button instead of adding
            // another.
            UIEventListener.Get(m_MemberBtn).onClick = OnMemberUnitClick;
        }
        if (m_HeroSet != null)
        {
            UIEventListener.Get(m_HeroSet.gameObject).onClick = OnHeroDetailBtnClick;
        }
    }

    private void OnMemberUnitClick(GameObject receivedActive)
    {
        // Records this row as the current selection before the edit window opens for its data.
        m_CurrentSelect = this;
        MemberWnd.Create(MemberListControll.Self.m_UIEditMember.transform, m_DB_GuildMember);
    }

    private void OnHeroDetailBtnClick(GameObject receivedActive)
    {
        m_CurrentSelect = this;
        // OnHeroDetailClose is passed as the close callback so the selection and window are
        // cleared afterwards.
        HeroDetail.Create(MemberListControll.Self.m_UIEditMember.transform, m_DB_GuildMember.Leader, OnHeroDetailClose);
    }

    /// <summary>
    /// Closing the hero detail turns the main camera back on, clears the selection and destroys the
    /// detail window.
    /// </summary>
    private void OnHeroDetailClose()
    {
        GData.m_CameraMain.gameObject.SetActive(true);
        m_CurrentSelect = null;
        Destroy(HeroDetail.Self.gameObject);
    }

	/// <summary>
	/// Uses Destroy, so the rows disappear at the end of the frame rather than before the
	/// Reposition call below.
	/// </summary>
	public void CleanUpAllSet()
	{
		foreach(var applyer in m_SelfList)
		{
			Destroy(applyer.gameObject);
		}
		m_SelfList.Clear();
		m_CurrentSelect = null;
		MemberListControll.Self.m_ListGrid.Reposition();
	}

    /// <summary>
    /// 静态
    /// </summary>
    /// <param name="memberList"></param>
    /// <returns></returns>

    public static List<MemberSet> Create(DB_GUILDMEMBER_DATA[] memberList)
    {
		// The list is replaced on every call, so rows made by an earlier Create are no longer
		// reached through m_SelfList.
		m_SelfList = new List<MemberSet>();
        // A missing list controller or an empty array returns the fresh empty list without
        // creating any rows.
        if(MemberListControll.Self == null || memberList.Length <= 0)
        {
            return m_SelfList;
        }

        // The template is loaded once, cloned for each member, and destroyed after the loop.
        GameObject ElementModel = ElementCreate("THSGUIEx/FriendWnd/", "Member");

        // The counter moves only for clones that have a MemberSet, so the names run MemberSet_1,
        // MemberSet_2 and so on without gaps.
        int count = 1;
        foreach (var member in memberList)
        {
            GameObject ElementObj = Instantiate(ElementModel) as GameObject;
            if (ElementObj != null)
            {
                MemberSet MemberSetModel = ElementObj.GetComponent<MemberSet>();
                if (MemberSetModel == null)
                {
                    Destroy(ElementObj);
                    continue;
                }

				m_SelfList.Add(MemberSetModel);

                MemberSetModel.gameObject.transform.parent = MemberListControll.Self.m_ListGrid.gameObject.transform;
                MemberSetModel.gameObject.transform.localPosition = Vector3.zero;
                MemberSetModel.name = string.Format("MemberSet_{0}", count.ToString());
                MemberSetModel.InitializeData(member);

                ++count;
            }
        }

        // The controller and grid are refreshed once, after all rows are parented, and not once
        // per row.
        MemberListControll.Self.ResetMemberList();
        MemberListControll.Self.m_ListGrid.Reposition();
        if (ElementModel != null)
        {
            Destroy(ElementModel);
        }
		return m_SelfList;
    }

    /// <summary>
    /// 清理列表
    /// </summary>
    public static void CleanUpList()
    {
        foreach (var element in m_SelfList)
        {
            // DestroyImmediate removes the rows at once, so the Reposition below lays out the grid
            // without them.
            DestroyImmediate(element.gameObject);
        }
        m_SelfList.Clear();
        m_CurrentSelect = null;
        MemberListControll.Self.m_ListGrid.Reposition();
    }

    /// <summary>
    /// Returns the data of every listed row whose cType matches, or an empty array if none match.
    /// </summary>
    public static DB_GUILDMEMBER_DATA[] GetMemberByType(byte cType)
    {
        List<DB_GUILDMEMBER_DATA> tempMemberList = new List<DB_GUILDMEMBER_DATA>();
        foreach(var member in m_SelfList)
        {
            if(member.DB_GuildMember.cType == cType)
            {
                tempMemberList.Add(member.DB_GuildMember);
            }
        }
        return tempMemberList.ToArray();
    }
}
