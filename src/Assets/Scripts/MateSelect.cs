/*
 * Shows one friend or helper row in the party-mate list and reports a tap with the row's leader
 * hero, mate id and friend flag. SetData fills every label from a friend record, and TimeCal turns
 * the seconds since last login into a one-unit text. OnClick fires only after SetData has stored a
 * leader and a non-empty id.
 */
using UnityEngine;

public class MateSelect : MonoBehaviour 
{
	public delegate void Click(TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA Leader, string MateID, bool IsFriend);
	
	public HeroSet m_MateLeader;
	public UILabel m_MateName;
	public UILabel m_MateLevel;
	public UILabel m_MateLoginTime;
	public UILabel m_MateRelation;
	public UILabel m_FriendPoint;
	public UISprite m_MateType;
	public UILabel m_PowerCost;

	[HideInInspector]
	public Click m_ClickFunc;
	
	private string m_MateID =string.Empty ;
	private bool m_IsFriend;
	private static UIAtlas m_TypeAtlas = null;

	private TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA m_Leader;

	public void SetData(TELRELIN.Network.Protocols.GameClient.GameServer.M2C_DB_FRIEND_DATA data)
	{
		m_MateName.text = data.pFriendName;
		m_MateLevel.text = "LV." + data.cLevel.ToString();
		m_MateID = data.pFriendID;
		// A non-empty pUserID marks a friend. Friends get relation string 155 and 10 points;
		// others get string 156 and 5 points.
		m_IsFriend = (data.pUserID != string.Empty);

		if (data.Leader != null)
		{
			// Left unchanged when the record has no leader, so such a row does nothing on tap
			// unless an earlier call stored a leader.
			m_Leader = data.Leader;
			m_MateLeader.SetData(data.Leader);
		}

		m_MateRelation.text = TELRELIN.GameData._STRINGDATA_.GetData((uint)(data.pUserID != string.Empty ? 155 : 156)).pString;
		m_FriendPoint.text = (data.pUserID != string.Empty ? 10 : 5).ToString();

		if (m_TypeAtlas == null)
		{
			m_TypeAtlas = GData.dataLoadManager.LoadObject("Atlas/atlas2").GetComponent<UIAtlas>();
		}
		m_MateType.atlas = m_TypeAtlas;
		m_MateType.spriteName = TELRELIN.GameData._HERODATA_.GetHeroType(data.Type);
		m_MateType.MakePixelPerfect();

		if (data.lLoginTime != 0)
		{
			// lLoginTime is read as DateTime ticks, and zero is shown as the smallest time.
			System.TimeSpan timeSpan = GData.ServerTime - new System.DateTime(data.lLoginTime);
			m_MateLoginTime.text = string.Format(TELRELIN.GameData._STRINGDATA_.GetData(1).pString, TimeCal(timeSpan.TotalSeconds));
		}
		else
		{
			m_MateLoginTime.text = string.Format(TELRELIN.GameData._STRINGDATA_.GetData(1).pString, TimeCal(0));
		}

		if (m_PowerCost != null)
		{
			m_PowerCost.gameObject.SetActive(true);
			if (data.Leader == null)
			{
				m_PowerCost.text = string.Empty;
			}
			else
			{
				m_PowerCost.text = string.Format(TELRELIN.GameData._STRINGDATA_.GetData(268).pString, data.Leader.GetPowerCost());
			}
		}
	}

	/// <summary>
	/// Uses the largest unit the value strictly exceeds, truncated: 7200 seconds gives string 4
	/// with 2, while exactly 86400 still goes through the hour string as 24.
	/// </summary>
	private string TimeCal(double time)
	{
		if (time > 86400)
		{
			return string.Format(TELRELIN.GameData._STRINGDATA_.GetData(5).pString, ((int)(time / 86400)).ToString());
		}
		else if (time > 3600)
		{
			return string.Format(TELRELIN.GameData._STRINGDATA_.GetData(4).pString, ((int)(time / 3600)).ToString());
		}
		else if (time > 60)
		{
			return string.Format(TELRELIN.GameData._STRINGDATA_.GetData(3).pString, ((int)(time / 60)).ToString());	
		}
		else
		{
			return string.Format(TELRELIN.GameData._STRINGDATA_.GetData(2).pString, ((int)time).ToString());	
		}
	}
		
	private void OnClick()
	{
		if (m_ClickFunc != null && m_Leader != null && m_MateID != string.Empty)
		{
			m_ClickFunc.Invoke(m_Leader, m_MateID, m_IsFriend);
		}
	}
}
