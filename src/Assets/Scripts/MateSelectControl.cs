/*
 * Runs the mate-selection screen that sits between a vestiges point screen and team selection.
 * Open(MapID, PointID) rebuilds one MateSelect row for each entry of GData.PlayerParams.GetMate()
 * and slides the title and rows in with staggered coroutines. Choosing a row slides everything
 * out, then opens or creates a TeamSelectControl with the chosen leader, mate and map point.
 * m_NowScene records which sub-view handles back and scene-change requests, and m_MenuLock blocks
 * a second leave until the title has finished sliding out. Going back reopens whichever owner
 * controller is set and destroys this object.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using FY.GameData;
using System.Collections;

public class MateSelectControl : MonoBehaviour 
{
	/// <summary>
	/// Selects which view receives TouchBack and ChangeScene: IconClick sets DETAIL, OrderOpen sets
	/// ORDER and the team-select transition sets SELECT_TEAM.
	/// </summary>
	public enum Scene
	{
		MAIN,
		ORDER,
		DETAIL,
		SELECT_TEAM,
	}
	
	public GameObject m_MateTitle;
	public GameObject m_MateMenu;
	public GameObject m_MateOrder;
	public Order m_Order;
	public Transform m_MateGrid;
	public UIPanel m_MatePanel;

	[HideInInspector]
	public VestigesPointControll m_VestigesPointControll;
	[HideInInspector]
	public TeamSelectControl m_TeamSelectControl;
	[HideInInspector]
	public VestigesItemTest m_VestigesItemTestControll;
	
	private Vector3 m_MateTitleStartPos;
	private bool m_MenuLock;
	private uint m_MapID;
	private uint m_PointID;
	/// <summary>
	/// Keyed by row index from 0 in GetMate() order, so the index lookups in the coroutines and in
	/// MateUpdate match the grid rows.
	/// </summary>
	private SortedList<int, MateSelect> m_MateList = new SortedList<int, MateSelect>();
	private string m_MateID = string.Empty;
	private TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA m_MateHero;
	private bool m_IsFriend;

	/// <summary>
	/// Seconds between successive rows starting their slide; m_fMoveSpeed is how many seconds each
	/// slide lasts.
	/// </summary>
	public float m_fMoveTimeDelta = 0.05f;
	public float m_fMoveSpeed = 0.1f;

	private HeroDetail m_HeroDetail;
	public Scene m_NowScene;
	
	/// <summary>
	/// Only MAIN and SELECT_TEAM react; ORDER and DETAIL ignore the request.
	/// </summary>
	public void ChangeScene(string NextWnd)
	{
		switch (m_NowScene)
		{
		case Scene.MAIN:
			Leave(NextWnd);
			break;
		case Scene.ORDER:
			break;
		case Scene.SELECT_TEAM:
			m_TeamSelectControl.ChangeScene(NextWnd);
			break;
		case Scene.DETAIL:
			break;
		default:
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
		case Scene.ORDER:
			m_Order.Back();
			break;
		case Scene.SELECT_TEAM:
			m_TeamSelectControl.TouchBack();
			break;
		case Scene.DETAIL:
			m_HeroDetail.Back();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Forwards to team selection when it exists, then removes this screen.
	/// </summary>
	public void BattleStart()
	{
		if (m_TeamSelectControl != null)
		{
			m_TeamSelectControl.BattleStart();
		}
		Destroy(gameObject);
	}
	
	public void ChangeSceneDestory(string NextWnd)
	{
		m_VestigesPointControll.ChangeSceneDestory(NextWnd);
	}
	
	private void Init()
	{
		// Stores the resting position, then shifts the title 750 units left so TitleOpen can slide
		// it back in.
		m_MateTitleStartPos = m_MateTitle.transform.position;

		m_MateTitle.transform.position += new Vector3(-750, 0, 0);
		
		m_MateTitle.SetActive(true);
		m_MateMenu.SetActive(true);
		m_MateOrder.SetActive(true);
	}
	
	private void Resume()
	{
		// Hides the panels and puts the rows and title back at their resting x, so a later Open
		// starts from a known layout.
		m_MateTitle.SetActive(false);
		m_MateMenu.SetActive(false);
		m_MateOrder.SetActive(false);

		foreach(MateSelect Mate in m_MateList.Values)
		{
			Mate.gameObject.transform.localPosition  = 
				new Vector3(
				            0,
				            Mate.gameObject.transform.localPosition.y,
				            Mate.gameObject.transform.localPosition.z
				            );
		}
		m_MateTitle.transform.position = m_MateTitleStartPos;
	}
	
	public void Open(uint MapID, uint PointID)
	{
		m_MapID = MapID;
		m_PointID = PointID;
		
		LoadMate();
		
		Open();
	}
	
	public void Open()
	{
		m_NowScene = Scene.MAIN;
		
		Init();

		foreach(MateSelect Mate in m_MateList.Values)
		{
			Mate.gameObject.transform.localPosition  = 
				new Vector3(
				            -750,
				            Mate.gameObject.transform.localPosition.y,
				            Mate.gameObject.transform.localPosition.z
				            );
		}

		StartCoroutine(TitleOpen());

		// Rows are 165 units apart, so the clip offset divided by -165 gives the first visible
		// row, and up to five rows after it get rising delays. For example, clipRange.y of -330
		// gives StartIndex 2: rows 0 to 2 start at once, row 4 waits two steps and rows from 7 on
		// wait five.
		int StartIndex = (int)(m_MatePanel.clipRange.y / -165);
		int EndIndex = (int)(m_MatePanel.clipRange.y / -165) + 5;
		
		float MoveDis = 0.0f;

		for(int Index=0; Index<m_MateList.Count; Index++)
		{
			if (Index <= StartIndex)
			{
				MoveDis = m_fMoveTimeDelta * 0;
			}
			else if (Index >= EndIndex)
			{
				MoveDis = m_fMoveTimeDelta * 5;
			}
			else
			{
				MoveDis = m_fMoveTimeDelta * (Index - StartIndex);
			}

			StartCoroutine(MenuOpen(Index, MoveDis));
		}
	}
	
	private void Leave(string NextWnd)
	{
		// Set here and cleared only at the end of TitleLeavel, so taps during the slide-out are
		// ignored.
		if (m_MenuLock) return;
		
		m_MenuLock = true;

		if (m_MateList.Count > 0)
		{
			int StartIndex = (int)(m_MatePanel.clipRange.y / -165);
			int EndIndex = (int)(m_MatePanel.clipRange.y / -165) + 5;

			float MoveDis = 0.0f;

			// Rows leave in reverse order. With more than five rows, rows above the view wait five
			// steps, rows below it leave at once and visible rows wait EndIndex minus their index.
			// With five or fewer rows, the last row leaves at once and row 0 waits Count minus 1
			// steps.
			for(int Index=m_MateList.Count-1; Index>=0; Index--)
			{
				if (Index < StartIndex && m_MateList.Count > 5)
				{
					MoveDis = m_fMoveTimeDelta * 5;
				}
				else if (Index > EndIndex && m_MateList.Count > 5)
				{
					MoveDis = m_fMoveTimeDelta * 0;
				}
				else if (m_MateList.Count > 5)
				{
					MoveDis = m_fMoveTimeDelta * (EndIndex - Index);
				}
				else
				{
					MoveDis = m_fMoveTimeDelta * (m_MateList.Count - 1 - Index);
				}
				
				StartCoroutine(MenuLeavel(Index, NextWnd, MoveDis));
			}
		}
		else
		{
			// With no rows there is no row 0 to start the title slide, so it starts directly here.
			StartCoroutine(TitleLeavel(NextWnd));
		}
	}
	
	private void Back()
	{
		Leave("Back");
	}
	
	private void LoadMate()
	{
		// Destroy takes effect only at the end of the frame, so DetachChildren empties the grid at
		// once before new rows are added.
		m_MateList.Clear();
		for (int Index = 0; Index < m_MateGrid.childCount; Index++)
		{
			Destroy(m_MateGrid.GetChild(Index).gameObject);
		}
		m_MateGrid.DetachChildren();
		UnityEngine.Object res = Resources.Load("THSGUIEx/VestigesWnd/Mate");
		List<TELRELIN.Network.Protocols.GameClient.GameServer.M2C_DB_FRIEND_DATA> MateList = GData.PlayerParams.GetMate();
		for (int Index = 0; Index < MateList.Count; Index++)
		{
			GameObject btn = Instantiate(res) as GameObject;
			MateSelect PartyMate = btn.GetComponent<MateSelect>();
			PartyMate.transform.parent = m_MateGrid;
			// Each row sits 165 units below the previous one; the index math in Open and Leave
			// assumes this spacing.
			PartyMate.transform.localPosition = new Vector3(0, (-165) * Index, 0);
			PartyMate.SetData(MateList[Index]);
			// Row taps go to Click, and hero icon taps go to IconClick.
			PartyMate.m_ClickFunc = Click;
			PartyMate.m_MateLeader.m_ClickFunc = IconClick;

			m_MateList.Add(Index, PartyMate);
		}
	}
	
	private void Click(TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA Leader, string MateID, bool IsFriend)
	{
		m_MateHero = Leader;
		m_MateID = MateID;
		m_IsFriend = IsFriend;
		Leave("TeamSelect");
	}

	private void IconClick(TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA Hero, HeroSet NowHero)
	{
		// The detail view is created on first use, kept as a child and reused afterwards. The main
		// camera is hidden while the view shows and restored in DetailClose.
		if (m_HeroDetail == null)
		{
			GameObject btn = Instantiate(Resources.Load("THSGUIEx/HeroWnd/HeroDetail")) as GameObject;
			m_HeroDetail = btn.GetComponent<HeroDetail>();
			
			m_HeroDetail.gameObject.transform.parent = gameObject.transform;
		}
		
		m_NowScene = Scene.DETAIL;

		GData.m_CameraMain.gameObject.SetActive(false);
		m_HeroDetail.gameObject.SetActive(true);
		m_HeroDetail.m_Close = DetailClose;
		m_HeroDetail.SetData(Hero);
		m_HeroDetail.StartTextRun();
	}

	private void DetailClose()
	{
		m_NowScene = Scene.MAIN;
		GData.m_CameraMain.gameObject.SetActive(true);
	}
	
	private void OrderOpen()
	{
		m_Order.m_UpdateFunc = MateUpdate;
		m_Order.m_CloseFunc = OrderClose;

		m_Order.SetButtonSprite();
		
		m_Order.gameObject.SetActive(true);

		m_NowScene = Scene.ORDER;
	}
	
	private void OrderClose()
	{
		m_NowScene = Scene.MAIN;
	}

	private void MateUpdate()
	{
		List<TELRELIN.Network.Protocols.GameClient.GameServer.M2C_DB_FRIEND_DATA> MateList = GData.PlayerParams.GetMate();
		// Rows are refreshed in place only when the count is unchanged; if the count differs, the
		// list stays as it is.
		if (MateList.Count == m_MateList.Count)
		{
			for (int Index = 0; Index < MateList.Count; Index++)
			{
				m_MateList[Index].SetData(MateList[Index]);
			}
		}
	}
	
	#region ICO
	IEnumerator TitleOpen()
	{
		Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
		
		float fStartTime = Time.time;
		// Interpolates over m_fMoveSpeed seconds. The position is set exactly after the loop
		// because the factor on the last frame stays below 1.
		while (Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			
			m_MateTitle.transform.position = Vector3.Lerp(m_MateTitleStartPos + TitleMoveDis, m_MateTitleStartPos, fFactor);
			
			yield return new WaitForEndOfFrame();
		}
		
		m_MateTitle.transform.position = m_MateTitleStartPos;
		
		yield break;
	}

	IEnumerator MenuOpen(int nIndex, float fDelayTime)
	{
		yield return new WaitForSeconds(fDelayTime);

		Vector3 MovDis = new Vector3(-750, 0, 0);
		// The target x is 0 whatever the row's current x, matching the layout Resume restores.
		Vector3 StartPos = new Vector3(0, m_MateList[nIndex].gameObject.transform.localPosition.y, m_MateList[nIndex].gameObject.transform.localPosition.z);
		
		float fStartTime = Time.time;
		while (Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			
			m_MateList[nIndex].gameObject.transform.localPosition = Vector3.Lerp(StartPos + MovDis, StartPos, fFactor);
			
			yield return new WaitForEndOfFrame();
		}
		
		m_MateList[nIndex].gameObject.transform.localPosition = StartPos;

		yield break;
	}

	IEnumerator TitleLeavel(string pNextWnd)
	{
		Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
		
		float fStartTime = Time.time;
		while (Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			
			m_MateTitle.transform.position = Vector3.Lerp(m_MateTitleStartPos, m_MateTitleStartPos + TitleMoveDis, fFactor);
			
			yield return new WaitForEndOfFrame();
		}
		
		m_MateTitle.transform.position = m_MateTitleStartPos + TitleMoveDis;
		
		// Resume and the unlock happen before the next view opens, and each branch decides what
		// happens to this object. Back destroys it; TeamSelect keeps it so the team screen can
		// call back through m_MateSelectControl; any other name goes to ChangeSceneDestory.
		Resume();
		m_MenuLock = false;
		switch (pNextWnd)
		{
		case "Back":
			if(m_VestigesPointControll != null)
			{
				m_VestigesPointControll.Open();
			}
			else if(m_VestigesItemTestControll != null)
			{
				m_VestigesItemTestControll.Open();
			}
			
			Destroy(gameObject);
			break;
		case "TeamSelect":
			m_NowScene = Scene.SELECT_TEAM;
			if(m_TeamSelectControl == null)
			{
				GameObject TeamSelect = Instantiate(Resources.Load("THSGUIEx/VestigesWnd/VES_SELECT_TEAM")) as GameObject;
				m_TeamSelectControl = TeamSelect.GetComponent<TeamSelectControl>();
				m_TeamSelectControl.transform.parent = transform.parent;
				m_TeamSelectControl.m_MateSelectControl = this;
			}
			// The team screen is placed at z -70 each time, whether it was just created or reused.
			m_TeamSelectControl.transform.localPosition = new Vector3(0, 0, -70);
			m_TeamSelectControl.Open(m_MateHero, m_MateID, m_IsFriend, m_MapID, m_PointID);
			break;
		default:
			ChangeSceneDestory(pNextWnd);
			break;
		}

		yield break;
	}
	
	IEnumerator MenuLeavel(int nIndex, string pNextWnd, float fDelayTime)
	{
		yield return new WaitForSeconds(fDelayTime);
		
		Vector3 MovDis = new Vector3(-750, 0, 0);
		Vector3 StartPos = new Vector3(0, m_MateList[nIndex].gameObject.transform.localPosition.y, m_MateList[nIndex].gameObject.transform.localPosition.z);
		float fStartTime = Time.time;
		while (Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;

			m_MateList[nIndex].gameObject.transform.localPosition = Vector3.Lerp(StartPos, StartPos + MovDis, fFactor);

			yield return new WaitForEndOfFrame();
		}

		m_MateList[nIndex].gameObject.transform.localPosition = StartPos + MovDis;

		// Leave gives row 0 the longest delay, so it finishes with or after the other rows before
		// the title slide and the follow-up navigation start.
		if(nIndex == 0)
		{
			StartCoroutine(TitleLeavel(pNextWnd));
		}
	}
	#endregion
}
