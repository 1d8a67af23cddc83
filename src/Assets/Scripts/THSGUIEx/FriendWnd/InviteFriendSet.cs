/*
 * Shows one pending friend request row and reports the user's choice. SetData stores the request
 * and fills the icon, type sprite, name and level. Agree and Reject pass the stored request to the
 * callback the owner assigned. They do nothing if no request is stored or the callback is null.
 */
using UnityEngine;
using TELRELIN.GameData;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;


public class InviteFriendSet : MonoBehaviour {
	[HideInInspector]
	public delegate void AgreeEvent(M2C_DB_CHECKFRIEND_DATA CheckFriend);
	[HideInInspector]
	public delegate void RejectEvent(M2C_DB_CHECKFRIEND_DATA CheckFriend);
	
	public HeroSet		m_HeroIcon;
	public UILabel		m_CheckFriendName;
	public UILabel		m_CheckFriendLevel;
	public UISprite		m_CheckFriendType;
	private M2C_DB_CHECKFRIEND_DATA m_CheckFriend;
	
	[HideInInspector]
	public AgreeEvent m_AgreeFunc;
	[HideInInspector]
	public RejectEvent m_RejectFunc;
	
	/// <summary>
	/// Shared by all rows and loaded on the first SetData that finds it null.
	/// </summary>
	private static UIAtlas m_TypeAtlas = null;
	public void SetData(M2C_DB_CHECKFRIEND_DATA CheckFriend)
	{
		// A null request leaves the row and its stored data unchanged.
		if(CheckFriend != null)
		{
			m_CheckFriend = CheckFriend;
			if (CheckFriend.InviteLeader != null)
			{
				m_HeroIcon.SetData(CheckFriend.InviteLeader);
			}
			else
			{
				// Once hidden, the icon is not shown again by a later SetData call.
				m_HeroIcon.gameObject.SetActive(false);
			}
			if (m_TypeAtlas == null)
			{
				m_TypeAtlas = GData.dataLoadManager.LoadObject("Atlas/atlas2").GetComponent<UIAtlas>();
			}
			m_CheckFriendType.atlas = m_TypeAtlas;
			m_CheckFriendType.spriteName = _HERODATA_.GetHeroType(CheckFriend.Type);
			m_CheckFriendType.MakePixelPerfect();
			m_CheckFriendName.text = CheckFriend.InviteName;
			m_CheckFriendLevel.text = "LV." + CheckFriend.InviteLevel.ToString();
		}
	}
	
	private void Agree()
	{
		if (m_AgreeFunc != null && m_CheckFriend != null)
		{
			m_AgreeFunc(m_CheckFriend);
		}
	}
	
	private void Reject()
	{
		if (m_RejectFunc != null && m_CheckFriend != null)
		{
			m_RejectFunc(m_CheckFriend);
		}
	}
}
