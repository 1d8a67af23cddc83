/*
 * Builds the guild shop window and keeps at most one instance in m_Self. Create destroys any
 * previous instance and instantiates the prefab under the given parent. It then creates the shop
 * item rows from the server's shop list and passes the server's next time to Init. Open places
 * each item row at x = -750, collects the rows and starts the list opening. Leave installs
 * MenuLeave and starts the list leaving; MenuLeave opens the guild control window or the friend
 * window, then destroys this window and clears m_Self.
 */
using UnityEngine;
using System;
using TELRELIN.Network;
using TELRELIN.GameData;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class GuildShopWnd : UIBaseAnime<GuildShopWnd>
{
	public GameObject	m_BackBtn;
	public UILabel		m_CurrentGuildPoint;
	private UIGrid 		m_GridUI;
	
	/// <summary>
	/// MenuLeave matches these names as strings after ToString, so renaming a member changes which
	/// branch runs: GuildControll gets its own case and None falls to the default.
	/// </summary>
	public enum	LeaveType : int
	{
		GuildControll,
		None,
	}
	private long		m_CurrentNextTime;
	public UIGrid GridUI
	{
		get{
			return m_GridUI;
		}
	}
	void Start()
	{
	}
	void	Init(long lNextTime)
	{
		m_CurrentNextTime = lNextTime;
		UpdateGuildPoint();
		SetListener();
	}

	public void	UpdateGuildPoint()
	{

		// String table entry 3033 is the format string, with the player's guild points as its
		// first argument.
		m_CurrentGuildPoint.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(3033).pString, GData.PlayerParams.GetGuildPoint().ToString() );
	}
	
	void	SetListener()
	{
		if( m_BackBtn!=null)
		{
			// Plain assignment replaces any click handler already on the button, so repeated Init
			// calls do not stack handlers.
			UIEventListener.Get( m_BackBtn ).onClick	  = OnBackBtnClick;
		}
	}
	
	public void	Open()
	{
		CleanUpMenuUnit();
		foreach ( GuildShopItem anElement in UIListElementBase<GuildShopItem>.SelfList )
		{		
			// Each row keeps its y and z and starts at local x -750 before it is handed to
			// BaseListOpen through m_MenuObjectList.
			anElement.gameObject.transform.localPosition = new Vector3(-750, anElement.transform.localPosition.y, anElement.transform.localPosition.z);
			m_MenuObjectList.Add(anElement.gameObject);
			
		}		
		
		BaseListOpen();
	}
	public void	Leave(string pNestWnd)
	{
		m_MenuFunc	=	new Action<string>(MenuLeave);
		BaseListLeave( pNestWnd );
		
	}	
	private void	MenuLeave( string pNextWnd  )
	{
		switch(pNextWnd)
		{
		case "GuildControll":
			
			UIBase<GuildControll>.Self.Open(UIBase<GuildControll>.Self.MemberType);
			break;
		default:
			// Any other name, including "None" from BackToFriend, opens the friend window held by
			// guild control and destroys guild control as well.
			UIBase<GuildControll>.Self.m_FriendWndControll.Open();
			GameObject.Destroy( UIBase<GuildControll>.Self.gameObject );
			break;			
		}
		
		
		
		
		
		// m_Self is cleared after the immediate destroy so the next Create starts from an empty
		// slot.
		GameObject.DestroyImmediate( m_Self.gameObject );
		m_Self	=	null;
	}
	
	bool	BackToFriend()
	{
		Leave( LeaveType.None.ToString() );
		
		return	true;
	}
	
	void	OnBackBtnClick(GameObject receivedActive)
	{
		Leave( LeaveType.GuildControll.ToString() );
	}	
	public static	GuildShopWnd		Create(Transform parentTransform, M2C_GetGuildShop received)
	{
		// A window that is already open is destroyed at once, before a replacement is built.
		if(m_Self != null)
		{
			if(m_Self.gameObject != null)
			{
				GameObject.DestroyImmediate(m_Self.gameObject);
			}
			
			m_Self = null;
		}
		
		// A null parent yields null, because m_Self was cleared above.
		if(parentTransform == null)
		{
			return m_Self;
		}
		
		GameObject resultObject = Create(
			parentTransform
			, "THSGUIEx/FriendWnd/"
			, typeof(GuildShopWnd).Name
			);
		
		if(resultObject != null)
		{
			m_Self = resultObject.GetComponent<GuildShopWnd>();
			if(m_Self == null)
			{
				GameObject.Destroy(resultObject);
			}
			else
			{
				resultObject.SetActive(true);
				// The grid is assigned first, then the item rows are created, then Init runs; this
				// order is kept here.
				m_Self.m_GridUI = m_Self.m_ListGrid.GetComponent<UIGrid>();
				GuildShopItem.Create(received.guildShopList);
				m_Self.Init(received.lNextTime);
			}
		}
		
		return m_Self;
	}
}
