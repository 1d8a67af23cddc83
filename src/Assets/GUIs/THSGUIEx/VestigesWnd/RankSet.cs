/*
 * Shows one leaderboard entry on a row widget: SetData writes a DB_RANK_DATA record into shared
 * labels, sprites and buttons, while SetRankData only stores the record for later. Clone adds
 * another, disabled RankSet to the same GameObject that points at the same widgets. Several
 * entries can then share one row, and whichever component is enabled paints it when SetData is
 * called again. The add-friend delegate is invoked with the stored entry's InviteID, and only
 * while this component is enabled.
 */
using UnityEngine;
using TELRELIN.GameData;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class RankSet : MonoBehaviour
{
    public delegate void AddFriend(string InviteID);

    public HeroSet m_RankLeader; /// 领袖头像
    public UILabel m_RankLevel; /// 领袖等级
    public UILabel m_Rank; /// 排名
    public UILabel m_RankMsg; /// 活跃度
    public UILabel m_RankName; /// 领袖姓名
    public UISprite m_Crown; /// 皇冠图标
    public GameObject m_AddFriendBtn; /// 加好友按钮
    public GameObject m_SelfFrame; /// 自己的边框
    public GameObject m_LVIcon; /// 等级图标

    private UIPanel m_Panel;
    /// <summary>
    /// Position of this entry in the grid's local space. The scroll logic tests it against the
    /// visible area and moves the shared row transform back to it.
    /// </summary>
    public Vector3 m_LocalCenter;
    public AddFriend m_AddFriendFunc;
    public Vector3 Center
    {
        get
        {
            return m_LocalCenter;
        }
        set
        {
            m_LocalCenter = value;
        }
    }

    public DB_RANK_DATA m_RankData;

    public RankSet Clone()
    {
        // The new component is added to this same GameObject, not a new object. Both components
        // therefore drive the same widgets, and only the record, Center and delegate set by the
        // caller tell them apart.
        RankSet new_rank = gameObject.AddComponent<RankSet>();
        new_rank.m_RankLeader = m_RankLeader;
        new_rank.m_RankLevel = m_RankLevel;
        new_rank.m_Rank = m_Rank;
        new_rank.m_RankMsg = m_RankMsg;
        new_rank.m_RankName = m_RankName;
        new_rank.m_Crown = m_Crown;
        new_rank.m_AddFriendBtn = m_AddFriendBtn;
        new_rank.m_SelfFrame = m_SelfFrame;
        new_rank.m_LVIcon = m_LVIcon;
        // Starts disabled so it neither paints nor answers add-friend until the visibility pass
        // enables it.
        new_rank.enabled = false;
        new_rank.CreatePanel();
        return new_rank;
    }

    void CreatePanel()
    {
        if(m_Panel == null)
        {
            m_Panel = UIPanel.Find(transform);
        }
    }

    void Start()
    {
        CreatePanel();
    }

    public void SetData(DB_RANK_DATA RankData)
    {
        // A null record leaves every widget and the stored record unchanged.
        if(RankData == null)
        {
            return;
        }
        m_RankData = RankData;
        m_RankLeader.SetData(RankData.Leader);
        m_RankLevel.text = RankData.Level.ToString();
        // uint.MaxValue marks an unranked entry and shows "--". Any other value shows, for
        // example, "NO.5" for rank 5.
        if(RankData.Rank == uint.MaxValue)
        {
            m_Rank.text = "--";
        }
        else
        {
            m_Rank.text = "NO." + RankData.Rank.ToString();
        }
        
        m_RankName.text = RankData.Name;
        // The item's name fills the activity text below. If no item data is found, an empty name
        // is used.
        _ITEMDATA_ item = _GAMEDATA_<uint, _ITEMDATA_>.GetData(GData.PlayerParams.m_ActivityItemID);
        switch ((DB_RANK_DATA.RankType)RankData.Type)
        {
            case DB_RANK_DATA.RankType.RT_PvP_Activity_DAY:
            case DB_RANK_DATA.RankType.RT_PvP_Activity_WEEK:
            case DB_RANK_DATA.RankType.RT_PvP_Activity_MONTH:
                m_LVIcon.SetActive(false);
                m_RankLevel.gameObject.SetActive(false);
                // The level icon and level label are hidden here, so the message label is moved to
                // x = -150 and keeps its current y and z.
                m_RankMsg.transform.localPosition = new Vector3(-150, m_RankMsg.transform.localPosition.y, m_RankMsg.transform.localPosition.z);
                m_RankMsg.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1404).pString
                                                        , item != null ? item.pName : string.Empty, RankData.Count);
                break;
            default:
                m_RankMsg.text = string.Empty;
                break;
        }
        // Ranks 1, 2 and 3 each get their own crown sprite, and every other rank hides the crown.
        if(RankData.Rank == 1)
        {
            m_Crown.gameObject.SetActive(true);            
            m_Crown.spriteName = "0554";
        }
        else if(RankData.Rank == 2)
        {
            m_Crown.gameObject.SetActive(true);      
            m_Crown.spriteName = "0555";
        }
        else if (RankData.Rank == 3)
        {
            m_Crown.gameObject.SetActive(true);
            m_Crown.spriteName = "0556";
        }
        else
        {
            m_Crown.gameObject.SetActive(false);
        }

        if(m_AddFriendBtn != null)
        {
            // Shown only for other players who are not already in the local friend list, keyed by
            // InviteID.
            m_AddFriendBtn.SetActive(RankData.InviteID != GData.PlayerParams.m_pInviteId
                                    && !GData.PlayerParams.m_Friends.ContainsKey(RankData.InviteID));
        }
        if(m_SelfFrame != null)
        {
            m_SelfFrame.SetActive(RankData.InviteID == GData.PlayerParams.m_pInviteId);
        }
        
    }

    string TimeCal(double time)
    {
        // Picks the largest unit the value exceeds and truncates it: 90000 is above 86400 and
        // yields 1, 7200 yields 2 with the 3600 string, and 45 falls through to the last branch.
        if (time > 86400)
        {
            return string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(5).pString
                                            , ((int)(time / 86400)).ToString());
        }
        else if (time > 3600)
        {
            return string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(4).pString
                                            , ((int)(time / 3600)).ToString());
        }
        else if (time > 60)
        {
            return string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(3).pString
                                            , ((int)(time / 60)).ToString());
        }
        else
        {
            return string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2).pString
                                            , ((int)(time)).ToString());
        }
    }

    /// <summary>
    /// Stores the record without touching the widgets. A later SetData call paints it once this
    /// component is enabled.
    /// </summary>
    public void SetRankData(DB_RANK_DATA RankData)
    {
        if (RankData != null)
        {
            m_RankData = RankData;
        }
    }

    void AddFriendEvent()
    {
        // Several components on one row can hold different records. The enabled check limits the
        // request to components the visibility pass has marked as in view.
        if (m_AddFriendFunc != null && m_RankData != null && enabled)
        {
            m_AddFriendFunc(m_RankData.InviteID);
        }
    }
}
