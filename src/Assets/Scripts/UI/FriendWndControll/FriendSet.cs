/*
 * Fills one row of a friend list from a friend record: leader hero, name, level, hero-type icon,
 * time since last login, lock and new markers, energy send and receive status, and power cost.
 * SetData is the entry point and stores the record in m_Friend, so that a later OnClick can hand
 * that record and this row to m_ClickFunc. The hero-type atlas is loaded once and shared by every
 * row through a static field. Each optional widget is updated only when it is assigned.
 */
using System;
using UnityEngine;
using TELRELIN.Network.Protocols.GameClient.GameServer;
public class FriendSet : MonoBehaviour
{
	
    public HeroSet m_FriendLeader;
    public UILabel m_FriendName;
    public UILabel m_FriendLevel;
    public UILabel m_FriendLoginTime;
    public UISprite m_FriendType;
    public GameObject m_FriendLock;
    public UISprite m_New;
    public UILabel m_SendMsg;
    public UILabel m_ReciveMsg;

    /// <summary>
    /// Record from the last SetData call; OnClick does nothing while it is null.
    /// </summary>
    public M2C_DB_FRIEND_DATA m_Friend;
    [HideInInspector]
    public Click m_ClickFunc = null;
    public UILabel m_PowerCost;

    /// <summary>
    /// Static, so the first SetData on any row loads the atlas and every later row reuses it.
    /// </summary>
    private static UIAtlas m_TypeAtlas = null;

    /// <summary>
    /// A null record returns at once and leaves the row and m_Friend unchanged. The leader is
    /// applied only when present, so a reused row keeps its earlier leader display.
    /// </summary>
    public void SetData(M2C_DB_FRIEND_DATA Friend)
    {
		if(Friend == null)
			return;
        m_Friend = Friend;
        
        if(Friend.Leader != null)
            m_FriendLeader.SetData(Friend.Leader);
		
		m_FriendName.text = Friend.pFriendName;
		m_FriendLevel.text = "LV." + Friend.cLevel.ToString();
		
		if (m_TypeAtlas == null)
            m_TypeAtlas = GData.dataLoadManager.LoadObject("Atlas/atlas2").GetComponent<UIAtlas>();
        m_FriendType.atlas = m_TypeAtlas;
        m_FriendType.spriteName = TELRELIN.GameData._HERODATA_.GetHeroType(Friend.Type);
        m_FriendType.MakePixelPerfect();
		
		// lLoginTime is read as DateTime ticks. Zero shows TimeCal(0), which is the seconds format
		// with 0.
		if(Friend.lLoginTime != 0)
		{
			// The elapsed time goes to TimeCal in seconds; for example, a login two hours ago
			// gives 7200 s, which takes the hours branch and shows 2.
			System.TimeSpan Diff = GData.ServerTime - new DateTime(Friend.lLoginTime);
			m_FriendLoginTime.text = string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData((uint)6).pString,TimeCal(Diff.TotalSeconds));
		}
		else
		{
			m_FriendLoginTime.text = string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData((uint)6).pString,TimeCal(0));
		}
        
		
		if(m_FriendLock != null)
		{
			if(Friend.IsLock())
			{
				m_FriendLock.SetActive(true);
			}
			else
			{
				m_FriendLock.SetActive(false);
			}
		}
		
        if (m_New != null)
        {
            // A friend counts as new when its unique ID is above m_lFriendNumber; SetNewsIcon in
            // FriendWndControll counts new friends with the same test.
            m_New.gameObject.SetActive((Friend.lUniqueID > GData.PlayerParams.m_lFriendNumber));
        }

        if(m_SendMsg != null)
        {
            m_SendMsg.text = Friend.IsSendEnergy(GData.ServerTime.Ticks)?TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData((uint)544).pString:TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData((uint)542).pString;
        }

        if (m_ReciveMsg != null)
        {
            // The sign of the result picks the text: positive and negative each select a different
            // string, and zero clears the label.
            int LimitReciveTime = Friend.IsGetEnergy(GData.ServerTime.Ticks);
            if (LimitReciveTime > 0)
                m_ReciveMsg.text = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData((uint)543).pString;
            else if (LimitReciveTime < 0)
                m_ReciveMsg.text = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData((uint)545).pString;
            else
                m_ReciveMsg.text = string.Empty;
        }
        if (m_PowerCost != null)
        {
            // Reactivated on every call; the label is blank when there is no leader.
            m_PowerCost.gameObject.SetActive(true);
            if (Friend.Leader == null)
                m_PowerCost.text = string.Empty;
            else
                m_PowerCost.text = string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData((uint)268).pString, Friend.Leader.GetPowerCost());
        }
    }

	/// <summary>
	/// Picks the largest unit whose threshold is strictly exceeded and truncates. 90000 gives 1 in
	/// the day format, exactly 86400 gives 24 in the hour format, and 60 stays in the seconds
	/// format. Negative input also falls through to seconds.
	/// </summary>
	private string TimeCal(double time)
	{
        if (time > 86400)
            return string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData((uint)5).pString,((int)(time/86400)).ToString());
        if (time > 3600)
            return string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData((uint)4).pString,((int)(time/3600)).ToString());
        if (time > 60)
            return string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData((uint)3).pString,((int)(time/60)).ToString());
		return string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData((uint)2).pString,((int)time).ToString());
	}
	
    public delegate void Click(M2C_DB_FRIEND_DATA Friend, FriendSet NowFriend);

    /// <summary>
    /// Forwards the click only when both a callback and a record are set.
    /// </summary>
    private void OnClick()
    {
        if (m_ClickFunc != null && m_Friend != null)
        {
            m_ClickFunc.Invoke(m_Friend, this);
        }
    }
}
