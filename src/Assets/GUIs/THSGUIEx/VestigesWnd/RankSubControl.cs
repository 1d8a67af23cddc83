/*
 * Runs the leaderboard sub-screen. Open loads the sorted entries from GData.PlayerParams.m_Ranks
 * into a grid of shared row objects, and a per-frame pass enables and repaints only the entries
 * near the clipped view. Switching the ranking type and adding a friend go out as network packets,
 * and RankChangeResponse, AddFriendResponse or OnTimeout bring the answers back. Leaving slides
 * the title and menu off screen, then returns to the parent control, opens the award screen, or
 * loads another window. m_MenuLock is set while a request or leave animation is pending and makes
 * further clicks return early until a response, timeout, dialog close or the end of the leave
 * animation clears it.
 */
using UnityEngine;
using System.Collections;
using TELRELIN.GameData;
using TELRELIN.NetworkTasks;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using System.Collections.Generic;
using System;

public class RankSubControl : MonoBehaviour
{
    /// <summary>
    /// ChangeScene and TouchBack act on this control in MAIN, forward to the award control in
    /// AWARD, and do nothing in TIP while a result dialog is open.
    /// </summary>
    public enum Scene
    {
        MAIN = 0,
        TIP,
        AWARD,
    }

    public GameObject m_RankTitle;
    public GameObject m_RankMenu;

    public Transform m_RankGrid;
       
    public UIPanel m_RankPanel;
    public UIDraggablePanel m_RankDragPanel;

    public float m_fMoveTimeDelta = 0.05f;
    public float m_fMoveSpeed = 0.1f;

    Vector3 m_RankTitleStartPos;
    Vector3 m_RankMenuStartPos;
    Vector3 m_RankPanelPos;

    List<GameObject> m_RankList = new List<GameObject>();
    
    public UILabel m_RankType;
    public RankSet m_SelfRank;

    public GameObject m_RankSelect;
    public UILabel m_NowRank;
    public UISprite m_DayBG;
    public UISprite m_WeekBG;
    public UISprite m_MonthBG;

    public GameObject m_OrderDay;
    public GameObject m_OrderWeek;
    public GameObject m_OrderMonth;

    public GameObject m_OrderBtn;

    public GameObject m_AwardList;

    [HideInInspector]
    public RankControl m_RankControl;
    [HideInInspector]
    public RankAwardControl m_RankAwardControl;

    /// <summary>
    /// Set by Leave, RankChange and SendAddFriend. Cleared by the end of TitleLeavel,
    /// RankChangeResponse, AddFriendResponse, IsCancel and OnTimeout.
    /// </summary>
    bool m_MenuLock = false;
    uint m_NowRankType = (uint)DB_RANK_DATA.RankType.RT_PLAYER_LV;
    public Scene m_NowScene = Scene.MAIN;

    void Awake()
    {
        // Kept so ResetRankPanel can return the list to its starting scroll position.
        m_RankPanelPos = m_RankPanel.transform.localPosition;
    }

    public void ChangeScene(string NextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave(NextWnd);
                break;
            case Scene.AWARD:
                m_RankAwardControl.ChangeScene(NextWnd);
                break;
        }
    }

    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Back();
                break;
            case Scene.AWARD:
                m_RankAwardControl.TouchBack();
                break;
        }
    }

    void Init()
    {
        // The start positions must be captured before the offsets below, because TitleOpen slides
        // from start plus 750 back to these values.
        m_RankTitleStartPos = m_RankTitle.transform.position;
        m_RankMenuStartPos = m_RankMenu.transform.position;
         
        m_RankTitle.transform.position += new Vector3(-750, 0, 0);
        m_RankMenu.transform.position += new Vector3(750, 0, 0);

        m_RankTitle.SetActive(true);
        m_RankMenu.SetActive(true);
        m_SelfRank.gameObject.SetActive(true);
        // The order selector is hidden and the award list shown only for the daily activity
        // ranking.
        m_OrderBtn.SetActive(m_NowRankType != (uint)DB_RANK_DATA.RankType.RT_PvP_Activity_DAY);
        m_AwardList.SetActive(m_NowRankType == (uint)DB_RANK_DATA.RankType.RT_PvP_Activity_DAY);


        // RankChange parses these names as the requested type, so the buttons ask for the current
        // type and the next two values. From type 5, for example, they become "5", "6" and "7".
        m_OrderDay.name = m_NowRankType.ToString();
        m_OrderWeek.name = (m_NowRankType + 1).ToString();
        m_OrderMonth.name = (m_NowRankType + 2).ToString();
    }

    void Resume()
    {
        m_RankTitle.SetActive(false);
        m_RankMenu.SetActive(false);
        m_SelfRank.gameObject.SetActive(false);

        // Restoring the positions while hidden lets the next Init read true start positions
        // instead of the slid-away ones.
        m_RankTitle.transform.position = m_RankTitleStartPos;
        m_RankMenu.transform.position = m_RankMenuStartPos;
    }

    void LateUpdate()
    {
        if (m_RankPanel.CheckVisibility)
        {
            RankPanelRefresh();
        }
    }

    void RankPanelRefresh()
    {
        if (m_MenuLock)
        {
            return;
        }
        // Builds the view rectangle in grid-local space: clip center plus or minus half the clip
        // size, minus the grid offset, widened by 164 horizontally and 82.5 vertically. With
        // clipRange (0, 0, 600, 500) and the grid at the origin, y spans -332.5 to 332.5. Rows at
        // y = -165·j then enable j = 0 to 2, and j = 3 at -495 stays disabled.
        float xMin = m_RankPanel.clipRange.x - m_RankPanel.clipRange.z / 2 - m_RankGrid.transform.localPosition.x - 164;
        float xMax = m_RankPanel.clipRange.x + m_RankPanel.clipRange.z / 2 - m_RankGrid.transform.localPosition.x + 164;
        float yMin = m_RankPanel.clipRange.y - m_RankPanel.clipRange.w / 2 - m_RankGrid.transform.localPosition.y - 82.5f;
        float yMax = m_RankPanel.clipRange.y + m_RankPanel.clipRange.w / 2 - m_RankGrid.transform.localPosition.y + 82.5f;
        // Passing true also returns components on inactive children.
        RankSet[] ranks = m_RankGrid.GetComponentsInChildren<RankSet>(true);
        foreach (RankSet rank in ranks)
        {
            RankSet tmp = rank;
            tmp.enabled = rank.Center.x >= xMin && rank.Center.x <= xMax && rank.Center.y >= yMin && rank.Center.y <= yMax;
            if (rank.enabled)
            {
                // An enabled component repaints the shared row with its own record and moves the
                // row to its own Center, so the row shows whichever entry is currently in range.
                rank.SetData(rank.m_RankData);
                rank.transform.localPosition = rank.Center;
            }
        }
        m_RankPanel.Refresh();
    }

    public void Open(uint Type)
    {
        // SetOrderText and LoadRank run before Init because Init names the order buttons from
        // m_NowRankType. Init then offsets the title and menu that TitleOpen slides in.
        m_NowScene = Scene.MAIN;
        m_NowRankType = Type;
        SetOrderText();
        LoadRank();
        Init();
        StartCoroutine(TitleOpen());
    }

    void Leave(string NextWnd)
    {
        if(m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;
        // The lock stays set until TitleLeavel finishes, so repeated leave requests during the
        // animation are ignored.
        StartCoroutine(TitleLeavel(NextWnd));
    }

    void Back()
    {
        Leave("Back");
    }

    void LoadRank()
    {
        m_RankList.Clear();
        for(int i = 0; i < m_RankGrid.childCount; ++i)
        {
            // Destroy is deferred to the end of the frame. DetachChildren empties the grid at once
            // so later lookups under m_RankGrid do not see the old rows.
            Destroy(m_RankGrid.GetChild(i).gameObject);
        }
        m_RankGrid.DetachChildren();

        List<DB_RANK_DATA> Ranks = GData.PlayerParams.m_Ranks;
        // Sorts the shared player list in place by Rank ascending, so unranked entries
        // (uint.MaxValue) come last.
        Ranks.Sort(delegate(DB_RANK_DATA x, DB_RANK_DATA y)
        {
            return x.Rank.CompareTo(y.Rank);
        });
        UnityEngine.Object RanksObj = Resources.Load("THSGUIEx/VestigesWnd/Rank");
        RankSet rankSetRefer = null;
        // Entries are grouped by j % 7, and each group shares one instantiated row object. Its
        // first entry instantiates the prefab, and later entries in the group add cloned RankSet
        // components to it. With 20 entries, j = 1 creates a row and j = 8 and 15 are clones on
        // it, while j = 0 and j = 19 get rows of their own.
        for (int i = 0; i < 7; ++i)
        {
            rankSetRefer = null;
            for (int j = 0; j < Ranks.Count; ++j)
            {
                if (j % 7 != i)
                {
                    continue;
                }

                // Rows are laid out 165 units apart going down from y = 0.
                Vector3 pos = new Vector3(0, -165 * j, 0);

                // The first and last entries always get their own object and never become the
                // shared reference for their group.
                if (j == 0 || j == Ranks.Count - 1)
                {
                    GameObject rankObj = Instantiate(RanksObj) as GameObject;
                    RankSet rank = rankObj.GetComponent<RankSet>();
                    rank.transform.parent = m_RankGrid;
                    rank.transform.localPosition = pos;
                    rank.SetData(Ranks[j]);
                    rank.Center = pos;
                    rank.m_AddFriendFunc = SendAddFriend;
                    m_RankList.Add(rankObj);
                    
                }
                else if (rankSetRefer == null)
                {
                    GameObject rankObj = Instantiate(RanksObj) as GameObject;
                    rankSetRefer = rankObj.GetComponent<RankSet>();
                    rankSetRefer.transform.parent = m_RankGrid;
                    rankSetRefer.transform.localPosition = pos;
                    rankSetRefer.SetData(Ranks[j]);
                    rankSetRefer.Center = pos;
                    rankSetRefer.m_AddFriendFunc = SendAddFriend;
                    m_RankList.Add(rankObj);

                }
                else
                {
                    // Only the stored record is set here. The widgets show this entry's data only
                    // after the visibility pass enables this clone and calls SetData.
                    rankSetRefer = rankSetRefer.Clone();
                    rankSetRefer.SetRankData(Ranks[j]);
                    rankSetRefer.Center = pos;
                    rankSetRefer.m_AddFriendFunc = SendAddFriend;
                }

                // The local player's entry also fills the fixed self row outside the list.
                if (Ranks[j].InviteID == GData.PlayerParams.m_pInviteId)
                {
                    m_SelfRank.SetData(Ranks[j]);
                }
            }
        }
    }

    void OpenOrder()
    {
        m_RankSelect.SetActive(true);
    }

    void CloseOrder()
    {
        m_RankSelect.SetActive(false);
    }

    void SetOrderText()
    {
        // Each case sets the title text, the current-order text and the three order backgrounds.
        // One background gets a sprite different from the other two, and its position follows the
        // day, week or month slot of the type. The default case matches the level ranking.
        switch ((DB_RANK_DATA.RankType)m_NowRankType)
        {
            case DB_RANK_DATA.RankType.RT_PLAYER_LV:
                m_RankType.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1402).pString;
                m_NowRank.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(539).pString;
                m_DayBG.spriteName = "0063";
                m_WeekBG.spriteName = "0064";
                m_MonthBG.spriteName = "0064";
                break;
            case DB_RANK_DATA.RankType.RT_LEADER_ACHIEVE:
                m_RankType.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1402).pString;
                m_NowRank.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(540).pString;
                m_DayBG.spriteName = "0064";
                m_WeekBG.spriteName = "0063";
                m_MonthBG.spriteName = "0064";
                break;
            case DB_RANK_DATA.RankType.RT_PLAYER_ACHIEVE:
                m_RankType.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1402).pString;
                m_NowRank.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(541).pString;
                m_DayBG.spriteName = "0064";
                m_WeekBG.spriteName = "0064";
                m_MonthBG.spriteName = "0063";
                break;
            case DB_RANK_DATA.RankType.RT_PvP_Activity_DAY:
                m_RankType.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1403).pString, GData.PlayerParams.GetActivityItem());
                m_NowRank.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(539).pString;
                m_DayBG.spriteName = "0063";
                m_WeekBG.spriteName = "0064";
                m_MonthBG.spriteName = "0064";
                break;
            case DB_RANK_DATA.RankType.RT_PvP_Activity_WEEK:
                m_RankType.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1403).pString, GData.PlayerParams.GetActivityItem());
                m_NowRank.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(540).pString;
                m_DayBG.spriteName = "0064";
                m_WeekBG.spriteName = "0063";
                m_MonthBG.spriteName = "0064";
                break;
            case DB_RANK_DATA.RankType.RT_PvP_Activity_MONTH:
                m_RankType.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1403).pString, GData.PlayerParams.GetActivityItem());
                m_NowRank.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(541).pString;
                m_DayBG.spriteName = "0064";
                m_WeekBG.spriteName = "0064";
                m_MonthBG.spriteName = "0063";
                break;
            default:
                m_RankType.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1402).pString;
                m_NowRank.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(542).pString;
                m_DayBG.spriteName = "0063";
                m_WeekBG.spriteName = "0064";
                m_MonthBG.spriteName = "0064";
                break;
        }
    }

    void RankChange(GameObject obj)
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;
        // The requested type comes from the clicked button's name, which Init set, and the lock is
        // released by RankChangeResponse or OnTimeout.
        NetworkTask.PostPacket(new C2M_GetRank()
        {
            RankType = Convert.ToUInt32(obj.name)
        }, this);
    }

    public void RankChangeResponse(uint RankType)
    {
        m_NowRankType = RankType;
        CloseOrder();
        SetOrderText();
        // The scroll is reset before the reload, so the new list starts at the top instead of the
        // old scroll offset.
        ResetRankPanel();
        LoadRank();
        m_MenuLock = false;
    }

    void SendAddFriend(string InviteID)
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;
        // Wired into every row as m_AddFriendFunc by LoadRank. It sends the target's InviteID with
        // the local player's id, name, leader and level.
        NetworkTask.PostPacket(new C2M_AddFriendApply()
        {
            invitee_id = InviteID,
            invite_id = GData.PlayerParams.m_pInviteId,
            invite_name = GData.PlayerParams.m_pName,
            invite_leader = GData.PlayerParams.m_lLeader,
            invite_level = GData.PlayerParams.m_cLevel
        }, this);
    }

    public void AddFriendResponse(bool IsSuccess, string Msg)
    {
        m_MenuLock = false;
        // TIP makes ChangeScene and TouchBack do nothing until IsCancel, the dialog's callback for
        // both buttons, returns the scene to MAIN.
        m_NowScene = Scene.TIP;
        if(IsSuccess)
        {
            // A successful request gets a dialog title from string 1035, and a failed one gets an
            // empty title. Both show the server message.
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1035).pString, Msg,
                        IsCancel,
                        IsCancel);
        }
        else
        {
            CommonAskWnd.CreateCommonAskWnd(string.Empty, Msg,
                        IsCancel,
                        IsCancel);
        }        
    }

    void ResetRankPanel()
    {
        m_RankPanel.transform.localPosition = m_RankPanelPos;
        // Keeps the clip size and moves the clip center back to the origin to match the restored
        // panel position.
        m_RankPanel.clipRange = new Vector4(0, 0, m_RankPanel.clipRange.z, m_RankPanel.clipRange.w);
    }

    bool IsCancel()
    {
        m_NowScene = Scene.MAIN;
        m_MenuLock = false;
        return true;
    }

    /// <summary>
    /// 前往排名奖励
    /// </summary>
    void GoAward()
    {
        Leave("Award");
    }

    void OnTimeout()
    {
        m_MenuLock = false;
    }

    IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        Vector3 MenuMoveDis = new Vector3(750, 0, 0);
        float fStartTime = Time.time;
        // Interpolates over m_fMoveSpeed seconds. The loop ends before the factor reaches 1, so
        // the final positions are set exactly after it.
        while ((Time.time - fStartTime) < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_RankTitle.transform.position = Vector3.Lerp(m_RankTitleStartPos + TitleMoveDis
                                                        , m_RankTitleStartPos, fFactor);
            m_RankMenu.transform.position = Vector3.Lerp(m_RankMenuStartPos + MenuMoveDis
                                                        , m_RankMenuStartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_RankTitle.transform.position = m_RankTitleStartPos;
        m_RankMenu.transform.position = m_RankMenuStartPos;

        m_RankDragPanel.ResetPosition();
    }

    IEnumerator TitleLeavel(string pNextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        Vector3 MenuMoveDis = new Vector3(750, 0, 0);
        float fStartTime = Time.time;
        while ((Time.time - fStartTime) < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            // The reverse of TitleOpen: the title slides 750 to the left and the menu 750 to the
            // right.
            m_RankTitle.transform.position = Vector3.Lerp(m_RankTitleStartPos
                                                        , m_RankTitleStartPos + TitleMoveDis, fFactor);
            m_RankMenu.transform.position = Vector3.Lerp(m_RankMenuStartPos
                                                        , m_RankMenuStartPos + MenuMoveDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_RankTitle.transform.position = m_RankTitleStartPos + TitleMoveDis;
        m_RankMenu.transform.position = m_RankMenuStartPos + MenuMoveDis;

        // Resume hides the widgets and restores their start positions before the destination is
        // chosen.
        Resume();

        m_MenuLock = false;
        switch (pNextWnd)
        {
            case "Back":
                // Going back reopens the parent ranking control and then destroys this sub-screen.
                m_RankControl.Open();
                Destroy(gameObject);
                break;
            case "Award":
                m_NowScene = Scene.AWARD;
                // The award screen is created once as a child of this object and reused on later
                // visits.
                if (m_RankAwardControl == null)
                {
                    m_RankAwardControl = ((GameObject)Instantiate(Resources.Load("THSGUIEx/VestigesWnd/VES_RANK_AWARD"))).GetComponent<RankAwardControl>();
                    m_RankAwardControl.transform.parent = transform;
                    m_RankAwardControl.m_RankSubControl = this;
                }
                m_RankAwardControl.Open();
                break;
            default:
                // Any other name is passed to the main screen as the next window, and the whole
                // vestiges window object is destroyed.
                m_RankControl.m_MainScreenControll.LoadNextWnd(pNextWnd);
                Destroy(m_RankControl.m_VestigesWndControll.gameObject);
                break;
        }
        
    }
}
