/*
 * Builds and runs the rows of a guild join-request list. Create makes one row per member entry
 * from a template object, places it under the ApplyListControll grid, and calls InitializeData,
 * which fills the labels and attaches click handlers according to GuildControll's MemberType. The
 * accept and reject buttons recheck that member type, then open a yes/no window whose callback
 * posts an adopt or reject packet. The matching server-response handlers clear the static
 * m_CurrentSelect and usually rebuild the whole list from the array in the reply.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.GameData;
using TELRELIN.NetworkTasks;

public class ApplySet : UIListElementBase<ApplySet>
{
    
    public HeroSet m_MemberLeader;
    public UILabel m_MemberName;
    public UILabel m_MemberLevel;
    public UILabel m_MemberTittle;
    public GameObject m_BtnApply;
    public GameObject m_BtnDelete;


    /// <summary>
    /// Set by InitializeData; its lUniqueID goes into the adopt and reject packets, and its pName
    /// fills the confirmation text.
    /// </summary>
    DB_GUILDMEMBER_DATA m_Member;
    #region Override Functions

    #endregion

    #region Public Function

    public void InitializeData(DB_GUILDMEMBER_DATA Member)
    {
        // A null entry destroys this row and returns before m_Member is set, so the row is never
        // activated.
        if (Member == null)
        {
            Destroy(this.gameObject);
            return;
        }
        m_Member = Member;

        // The leader portrait is filled only when Leader is present, but SetListener still
        // attaches its click handler.
        if (Member.Leader != null)
            m_MemberLeader.SetData(Member.Leader);

        m_MemberName.text = Member.pName;
        m_MemberLevel.text = "LV." + Member.cLevel.ToString();
        m_MemberTittle.text = Member.pTitle;

        SetListener();
        // The row is activated last, after its labels and listeners are set.
        gameObject.SetActive(true);
    }
    #endregion

    #region Listener

    private void SetListener()
    {

        // Member types 2, 3 and 4 get working buttons, the same set that CheckCometence accepts;
        // every other type has both buttons hidden.
        if (UIBase<GuildControll>.Self.MemberType == 2 
            || UIBase<GuildControll>.Self.MemberType == 3
            || UIBase<GuildControll>.Self.MemberType == 4
            )
        {
            if (m_BtnApply != null)
            {
                UIEventListener.Get(m_BtnApply).onClick = OnBtnApplyClick;
            }

            if (m_BtnDelete != null)
            {
                UIEventListener.Get(m_BtnDelete).onClick = OnBtnDeleteClick;
            }
        }
        else
        {
            m_BtnApply.SetActive(false);
            m_BtnDelete.SetActive(false);
        }


        // The portrait handler is attached whatever the member type.
        if (m_MemberLeader != null)
        {
            UIEventListener.Get(m_MemberLeader.gameObject).onClick = OnHeroDetailBtnClick;
        }
    }

    void OnBtnApplyClick(GameObject receivedActive)
    {
        // MemberType is read again at click time, so a type that changed after the row was built
        // is still caught; without permission, text 2989 is shown and nothing is sent.
        if (!CheckCometence())
        {
            CommonAskWnd.CreateCommonAskWnd(string.Empty, TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(2989).pString);
            return;
        }
        
        // Marks this row as the one whose request is pending; the response handlers clear it.
        m_CurrentSelect = this;
        
        // The applicant's name is put into text 2990, and RequestApply is given to the yes/no
        // window as its callback, so the packet is posted only from there.
        CommonAskWnd.CreateCommonYesNoWnd(string.Empty, string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(2990).pString, m_Member.pName), RequestApply);

    }

    void OnBtnDeleteClick(GameObject receivedActive)
    {
        if (!CheckCometence())
        {
            CommonAskWnd.CreateCommonAskWnd(string.Empty, TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(2989).pString);
            return;
        }

        m_CurrentSelect = this;
        CommonAskWnd.CreateCommonYesNoWnd(string.Empty, string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(3005).pString, m_Member.pName), RequestReject);

    }

    void OnHeroDetailBtnClick(GameObject receivedActive)
    {
        m_CurrentSelect = this;

        // Opens the applicant's leader details under m_UIEditApply and passes
        // ReturnHeroDetailBtnClick as the close callback.
        HeroDetail.Create(UIBase<ApplyListControll>.Self.m_UIEditApply.transform, this.m_Member.Leader, ReturnHeroDetailBtnClick);
    }

    private void ReturnHeroDetailBtnClick()
    {
        // Undoes the detail view: turns the main camera back on, clears the selection and destroys
        // the HeroDetail object.
        GData.m_CameraMain.gameObject.SetActive(true);
        ApplySet.m_CurrentSelect = null;
        Destroy(UIBase<HeroDetail>.Self.gameObject);
    }

    private bool RequestApply()
    {
        // Always returns true after posting; the result comes back through OnServerAdoptResponse.
        C2M_AdoptGuildApply request = new C2M_AdoptGuildApply();
        request.lMemberID = this.m_Member.lUniqueID;
        NetworkTask.PostPacket(request);

        return true;
    }

    private bool RequestReject()
    {
        C2M_RejectGuildApply request = new C2M_RejectGuildApply();
        request.lMemberID = this.m_Member.lUniqueID;
        NetworkTask.PostPacket(request);

        return true;
    }
    
    public void OnServerAdoptResponse(M2C_AdoptGuildApply receivedParam)
    {
        m_CurrentSelect = null;
        switch (receivedParam.cResult)
        {
            case (byte)0x00:
                
                    // When the reply's leader name differs from the stored guild's, text 3007 is
                    // added after a comma, giving "text2982, text3007"; otherwise only text 2982
                    // is shown.
                    string message =  UIBase<GuildControll>.Self.Guild.pLeaderNmae != receivedParam.guild.pLeaderNmae ? 
                        string.Format("{0}, {1}", _GAMEDATA_<uint, _STRINGDATA_>.GetData(2982).pString,_GAMEDATA_<uint, _STRINGDATA_>.GetData(3007).pString)
                        : TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(2982).pString;
                    CommonAskWnd.CreateCommonAskWnd(string.Empty, message);
                    // Every row, this one included, is destroyed, and the list is rebuilt from the
                    // reply's memberList.
                    CleanUpAllSet();

                    Create(receivedParam.memberList);
                    // A changed leader name calls BackFriend and keeps the old Guild object;
                    // otherwise Guild is replaced with the reply's guild.
                    if (UIBase<GuildControll>.Self.Guild.pLeaderNmae != receivedParam.guild.pLeaderNmae)
                    {
                        UIBase<GuildControll>.Self.BackFriend();
                    }
                    else
                    {
                        UIBase<GuildControll>.Self.Guild = receivedParam.guild;
                    }
                break;
            case (byte)0x03:

                // BackFriend is passed as the message window's callback instead of being called
                // here.
                CommonAskWnd.CreateCommonAskWnd(string.Empty, TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(3000).pString, UIBase<GuildControll>.Self.BackFriend);
                break;
            case (byte)0x02:
                CommonAskWnd.CreateCommonAskWnd(string.Empty, TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(2984).pString);
                break;
            case (byte)0x01:
                CommonAskWnd.CreateCommonAskWnd(string.Empty, TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(2985).pString);
                // Only this row is removed from the list and destroyed, and the grid closes the
                // gap.
                m_SelfList.Remove(this);
                Destroy(this.gameObject);
                UIBase<ApplyListControll>.Self.m_ListGrid.Reposition();
                break;
            // Other result codes show nothing, but m_CurrentSelect has already been cleared.
            default:
                break;
            
        }
    }

    public void OnServerRejectResponse(M2C_RejectGuildApply receivedParam)
    {
        m_CurrentSelect = null;
        switch (receivedParam.cResult)
        {
            case (byte)0x00:
                // Same pattern as the adopt reply, built on text 3006 and rebuilt from
                // waitApplyList.
                string message = UIBase<GuildControll>.Self.Guild.pLeaderNmae != receivedParam.guild.pLeaderNmae ?
                        string.Format("{0}, {1}", _GAMEDATA_<uint, _STRINGDATA_>.GetData(3006).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(3007).pString)
                        : TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(3006).pString;

                CommonAskWnd.CreateCommonAskWnd(string.Empty, message);
                CleanUpAllSet();
                Create(receivedParam.waitApplyList);
                if (UIBase<GuildControll>.Self.Guild.pLeaderNmae != receivedParam.guild.pLeaderNmae)
                {
                    UIBase<GuildControll>.Self.BackFriend();
                }
                else
                {
                    UIBase<GuildControll>.Self.Guild = receivedParam.guild;
                }
                break;
            // Result 1 here acts like result 3 of the adopt reply.
            case (byte)0x01:
                CommonAskWnd.CreateCommonAskWnd(string.Empty, TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(3000).pString, UIBase<GuildControll>.Self.BackFriend);
                break;
           
            default:
                break;

        }
    }
    /// <summary>
    /// Returns false when no GuildControll instance exists.
    /// </summary>
    private bool CheckCometence()
    {
        if (UIBase<GuildControll>.Self != null)
        {
            return UIBase<GuildControll>.Self.MemberType == 4
            || UIBase<GuildControll>.Self.MemberType == 3
            || UIBase<GuildControll>.Self.MemberType == 2;
        }
        return false;
        
    }


    private void CleanUpAllSet()
    {
        foreach (ApplySet Element in m_SelfList)
        {
            // DestroyImmediate removes the rows at once, so the Reposition below does not lay out
            // rows that are about to go.
            DestroyImmediate(Element.gameObject);
        }
        m_SelfList.Clear();
        ApplySet.m_CurrentSelect = null;
        UIBase<ApplyListControll>.Self.m_ListGrid.Reposition();
    }

    #endregion

    #region Static Function

    /// <summary>
    /// Replaces m_SelfList with a new list without destroying rows from an earlier list. It returns
    /// an empty list when the array is empty or no ApplyListControll exists.
    /// </summary>
    public static List<ApplySet> Create(DB_GUILDMEMBER_DATA[] waitForGuildJoinList)
    {
        m_SelfList = new List<ApplySet>();

        if (waitForGuildJoinList.Length <= 0 || UIBase<ApplyListControll>.Self == null)
            return m_SelfList;

        // The returned object is used as the template for Instantiate and is destroyed after the
        // loop.
        GameObject prefab = ElementCreate("THSGUIEx/FriendWnd/", "Apply");

        if (prefab != null)
        {
            // Index grows only for rows that have an ApplySet, so names stay consecutive (Apply_1,
            // Apply_2, …) even when an instance is skipped.
            int Index = 1;
            foreach (DB_GUILDMEMBER_DATA MemberData in waitForGuildJoinList)
            {
                GameObject newElement = Instantiate(prefab) as GameObject;
                if (newElement != null)
                {
                    ApplySet newSet = newElement.GetComponent<ApplySet>();
                    if (newSet == null)
                    {
                        // An instance without an ApplySet component is discarded.
                        Destroy(newElement);
                        continue;
                    }

                    // The row is added before InitializeData, so it is already in the list when
                    // that method runs.
                    m_SelfList.Add(newSet);

                    newSet.gameObject.transform.parent = UIBase<ApplyListControll>.Self.m_ListGrid.gameObject.transform;
                    // Position is zeroed because the grid's Reposition sets the final layout.
                    newSet.gameObject.transform.localPosition = Vector3.zero;

                    newSet.gameObject.name = string.Format("Apply_{0}", Index.ToString());

                    newSet.InitializeData(MemberData);

                    Index++;
                }
            }
            Destroy(prefab);
        }


        UIBase<ApplyListControll>.Self.m_ListGrid.Reposition();
        // Besides the immediate layout, repositionNow asks the grid to lay out again.
        UIBase<ApplyListControll>.Self.m_ListGrid.repositionNow = true;

        return m_SelfList;
        
    }

    #endregion
}
