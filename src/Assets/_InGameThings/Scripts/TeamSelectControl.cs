/*
 * Runs the team selection screen shown before a battle at a map point. Open stores the chosen mate
 * and point and builds six team pages in a paged list with Load. It restores the page last used as
 * leader from PlayerPrefs, then shows that team's power cost next to an enemy estimate from
 * CalculatePointPowerCost. Sally checks the current page, warning when its first hero slot is
 * empty or its power falls below the estimate, and otherwise posts a battle request. m_MenuLock
 * guards Leave and Sally; IsOK, GoBattle, OnTimeout and the end of LeaveEffect clear it. Page
 * drags, hero clicks and Reset keep the shared trait labels, their scrolling and the detail view
 * in step with the selected team.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class TeamSelectControl : MonoBehaviour
{
	/// <summary>
	/// MAIN handles leave and back, DETAIL sends back to the hero detail view, and TIP ignores
	/// back.
	/// </summary>
	public enum Scene
	{
		MAIN,
		TIP,
		DETAIL,
	}

	public GameObject m_TeamTitle;
	public CommonList m_TeamMenu;
	public UILabel m_MapName;
	public UILabel m_PointName;
	public UILabel m_TeamPeculiarity;
	public UILabel m_TeamPeculiarityExplain;
	public UILabel m_TeamMatePeculiarity;
	public UILabel m_TeamMatePeculiarityExplain;
	public GameObject m_RelationObj;
	public UILabel m_RelationLabel;
	public UISprite m_RelationBG;

	public GameObject m_WorldBossTip;

	private Vector3 m_TeamTitleStartPos;
	private Vector3 m_TeamMenuStartPos;
	/// <summary>
	/// Set in Open before any scrolling starts; Reset and TextRunEffect move the trait labels back
	/// to these positions.
	/// </summary>
	private Vector3 m_MainPecStartPos;
	private Vector3 m_MatePecStartPos;

	[HideInInspector]
	public MateSelectControl m_MateSelectControl;
	
	/// <summary>
	/// Shared by Leave and Sally, so an exit and a battle request cannot both be in progress.
	/// </summary>
	private bool m_MenuLock = false;
	private string m_MateID = string.Empty;
	public DB_HERO_DATA m_MateHero;
	private bool m_IsFriend = false;
	/// <summary>
	/// One VesTeamSet per page; the list index equals the page number.
	/// </summary>
	private List<VesTeamSet> m_TeamList = new List<VesTeamSet>();
	
	private uint m_PointID;
	private HeroDetail m_HeroDetail;
	private _POINTDATA_ m_PointData;
	public UILabel m_PowerCost;
	public UILabel m_EnemyPowerCost;

    public TeamSelectControl.Scene m_NowScene;

	public float m_fMoveTimeDelta = 0.05f;
    public float m_fMoveSpeed = 0.1f;
	public float m_MarqueeSpeed = 0.5f;

	public void ChangeScene(string pNextWnd)
	{
		switch (m_NowScene)
		{
			case Scene.MAIN:
				Leave(pNextWnd);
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
			case Scene.DETAIL:
				m_HeroDetail.Back();
				break;
			case Scene.TIP:
				break;
		}
	}

	/// <summary>
	/// m_Team stores four slots per team, so page p's first slot is index p*4 (page 2 uses index
	/// 8). A filled slot becomes the leader, and the page is saved under the key Open reads back.
	/// </summary>
	public void BattleStart()
	{
		if (GData.PlayerParams.m_Team[m_TeamMenu.m_nNowPage * 4] != 0)//出战英雄不为空
		{
			GData.PlayerParams.m_lLeader = GData.PlayerParams.m_Team[m_TeamMenu.m_nNowPage * 4];
			PlayerPrefs.SetInt("Leader", m_TeamMenu.m_nNowPage);
		}


		Destroy(gameObject);
	}
	
	/// <summary>
	/// m_MateSelectControl is hidden from the inspector, so the creator must assign it.
	/// </summary>
	public void ChangeSceneDestory(string NextWnd)
	{
		m_MateSelectControl.ChangeSceneDestory(NextWnd);
	}
	
	
	/// <summary>
	/// The title starts 750 units left and the list 750 units right, so OpenEffect slides them in
	/// from opposite sides.
	/// </summary>
	private void Init()
	{
		m_TeamTitleStartPos = m_TeamTitle.transform.position;		
		m_TeamMenuStartPos = m_TeamMenu.gameObject.transform.position;
		
		m_TeamTitle.transform.position += new Vector3(-750f, 0f, 0f);
		m_TeamMenu.gameObject.transform.position += new Vector3(750f, 0f, 0f);
		
		m_TeamTitle.SetActive(true);
		m_TeamMenu.gameObject.SetActive(true);
	}
	
	private void Resume()
	{
		m_TeamTitle.transform.position = m_TeamTitleStartPos;
		m_TeamMenu.gameObject.transform.position = m_TeamMenuStartPos;
		
		m_TeamTitle.SetActive(false);
		m_TeamMenu.gameObject.SetActive(false);
	}
	
	public void Open(DB_HERO_DATA MateHero, string MateID, bool IsFrined, uint MapID, uint PointID)
	{
		m_NowScene = Scene.MAIN;
		m_MateHero = MateHero;
		m_MateID = MateID;
		m_IsFriend = IsFrined;
		m_PointID = PointID;

		_VESTIGESDATA_ data = _GAMEDATA_<uint, _VESTIGESDATA_>.GetData(MapID);
		if (data != null)
		{
			m_MapName.text = data.pBookName;
		}
		
		m_PointData = _GAMEDATA_<uint, _POINTDATA_>.GetData(PointID);
		if (m_PointData != null)
		{
			m_PointName.text = m_PointData.pName;
		}
		
		// Recorded before Load and before any marquee runs, while the labels are still at rest.
		m_MainPecStartPos = m_TeamPeculiarityExplain.gameObject.transform.localPosition;
		m_MatePecStartPos = m_TeamMatePeculiarityExplain.gameObject.transform.localPosition;
		
		Init();
		Load();
		
		
		
		// Uses the same group test that Load applies to each team's IsWorldBoss.
		m_WorldBossTip.SetActive(m_PointData != null && m_PointData.uGroup == 4000);
		
		// Defaults to page 0 when nothing has been saved.
		int team = PlayerPrefs.GetInt("Leader", 0);
		m_TeamMenu.SetPage(team);
		m_TeamMenu.checkPageBtn();
		if (m_TeamList.Count > team)
		{
			m_TeamList[team].SetPecuiliarity();
		}

		StartCoroutine(OpenEffect());
		// Teams flagged m_bAddPower show their cost wrapped in an NGUI colour tag; string entry
		// 268 formats the team cost and 269 the enemy estimate.
		if (m_TeamList[team].m_bAddPower)
		{
			m_PowerCost.text = "[ff7d00]" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(268).pString, m_TeamList[team].m_TotalPowerCost) + "[-]";
		}
		else
		{
			m_PowerCost.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(268).pString, m_TeamList[team].m_TotalPowerCost);
		}
		m_EnemyPowerCost.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(269).pString, CalculatePointPowerCost());
	}

	/// <summary>
	/// Each monster costs (MaxHP/10 + ATK/5 + DEF/3), truncated to int, times 10; for example,
	/// 1000, 100 and 30 give 130 × 10 = 1300. The boss and chief loops each keep the cost of the
	/// last entry found. Regular monsters are averaged over those found: 1300 and 700 give 1000,
	/// and a boss of 2000 makes 3000. A missing point returns 0, and unknown monster IDs are
	/// skipped without counting toward the average.
	/// </summary>
	private int CalculatePointPowerCost()
	{
		if (m_PointData == null)
		{
			return 0;
		}
		int pointCost = 0;
		int monsterCost = 0;
		int totalMonsterCost = 0;
		_MONSTERDATA_ monster = null;

		int bossCost = 0;
		for (int  i = 0 ; i < m_PointData.uBoss.Length ; ++i)
		{
			monster = null;
			monster = _GAMEDATA_<uint,_MONSTERDATA_>.GetData(m_PointData.uBoss[i]);
			if (monster == null)
			{
				continue;
			}

			bossCost = (int)(monster.Attr.nMaxHP / 10 + monster.Attr.nATK / 5 + monster.Attr.nDEF / 3) * 10;
		}

		int chiefCost = 0;
		for (int  i = 0 ; i < m_PointData.uChief.Length ; ++i)
		{
			monster = null;
			monster = _GAMEDATA_<uint,_MONSTERDATA_>.GetData(m_PointData.uChief[i]);
			if (monster == null)
			{
				continue;
			}
			
			chiefCost = (int)(monster.Attr.nMaxHP / 10 + monster.Attr.nATK / 5 + monster.Attr.nDEF / 3) * 10;
		}

		
		for (int  i = 0 ; i < m_PointData.uMonster.Length ; ++i)
		{
			monster = null;
			monster = _GAMEDATA_<uint,_MONSTERDATA_>.GetData(m_PointData.uMonster[i]);
			if (monster == null)
			{
				continue;
			}
			
			monsterCost = (int)(monster.Attr.nMaxHP / 10 + monster.Attr.nATK / 5 + monster.Attr.nDEF / 3) * 10;
			
			totalMonsterCost += monsterCost;
			
			pointCost++;
		}
		
		if (pointCost > 0)
		{
			totalMonsterCost = totalMonsterCost / pointCost;
		}
		
		totalMonsterCost = totalMonsterCost + bossCost + chiefCost;
		return totalMonsterCost;	
	}
	
	private void Leave(string pNextWnd)
	{
		if(m_MenuLock)
			return;
		
		m_MenuLock = true;
		
		StartCoroutine(LeaveEffect(pNextWnd));
	}
		
	private void Back()
	{
		Leave("Back");
	}

	/// <summary>
	/// Team i is placed at x = 720*i in the grid. All teams write to the same four trait labels,
	/// and hero drag and release go to the list so that dragging a hero turns the page.
	/// </summary>
	public void Load()
	{	
		m_TeamList.Clear();
		m_TeamMenu.LoadData(6);
		m_TeamMenu.m_DragEventFunc = DragEvent;
		
		Object TeamSet = Resources.Load("THSGUIEx/VestigesWnd/VesTeam");
		for (int i = 0; i < 6; i++)
		{
			VesTeamSet newTeam;
            newTeam = (Instantiate(TeamSet) as GameObject).GetComponent<VesTeamSet>();

			newTeam.gameObject.transform.parent = m_TeamMenu.m_Grid;
			newTeam.transform.localPosition = new Vector3(720 * i, 0, 0);
			
			newTeam.IsWorldBoss = m_PointData != null && m_PointData.uGroup == 4000;
			newTeam.SetData(i, m_MateHero, m_IsFriend);
			newTeam.m_Peculiarity = m_TeamPeculiarity;
			newTeam.m_PeculiarityExplain = m_TeamPeculiarityExplain;
			newTeam.m_MatePeculiarity = m_TeamMatePeculiarity;
			newTeam.m_MatePeculiarityExplain = m_TeamMatePeculiarityExplain;
			newTeam.m_ResetFunc = Reset;
			foreach (HeroSet hero in newTeam.m_Heros)
			{
				hero.m_DragFunc = m_TeamMenu.Drag;
				hero.m_ReleaseFunc = m_TeamMenu.Release;
				hero.m_ClickFunc = DetailOpen;
			}

			m_TeamList.Add(newTeam);
		}
	}
	
	/// <summary>
	/// Called with the new page after a drag; the enemy estimate depends only on the point, so it
	/// is left as it is.
	/// </summary>
	private void DragEvent(int NowTeam)
	{
		m_TeamList[NowTeam].SetPecuiliarity();
		if (m_TeamList[NowTeam].m_bAddPower)
		{
			m_PowerCost.text = "[ff7d00]" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(268).pString, m_TeamList[NowTeam].m_TotalPowerCost) + "[-]";
		}
		else
		{
			m_PowerCost.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(268).pString, m_TeamList[NowTeam].m_TotalPowerCost);
		}
	}
	
	/// <summary>
	/// The lock is set first. An empty first slot shows a notice whose buttons both call IsOK. A
	/// team below the estimate gets a yes/no box that calls GoBattle on yes. Otherwise the request
	/// is sent at once, and the lock stays set. If the point data is missing, the lock is released
	/// immediately.
	/// </summary>
	private void Sally()
	{
		if(m_MenuLock)
			return;

		m_MenuLock = true;
		
		_POINTDATA_ data = _GAMEDATA_<uint, _POINTDATA_>.GetData(m_PointID);
		if (data != null)
		{
			if (GData.PlayerParams.m_Team[m_TeamMenu.m_nNowPage * 4] == 0)
			{
				CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, 
				                                _GAMEDATA_<uint, _STRINGDATA_>.GetData(423).pString, 
				                                IsOK, 
				                                IsOK);
			}
			else if (m_TeamList[m_TeamMenu.m_nNowPage].m_TotalPowerCost < CalculatePointPowerCost())
			{
				CommonAskWnd.CreateCommonYesNoWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, 
				                                  _GAMEDATA_<uint, _STRINGDATA_>.GetData(274).pString, 
				                                  GoBattle,
				                                  IsOK);			
			}
			else
			{
				C2M_CreateBattle packet = new C2M_CreateBattle();
				packet.nTeam = m_TeamMenu.m_nNowPage;
				packet.pInvite = m_MateID;
				packet.uPoint = m_PointID;
				
				// A guild boss ID is attached only when a point controller with a current guild
				// boss exists.
				if (VestigesPointControll.Self != null && VestigesPointControll.Self.CurrentGuildBoss != null)
				{
					packet.lGuildBossID = VestigesPointControll.Self.CurrentGuildBoss.lUniqeID;
				}

				TELRELIN.NetworkTasks.NetworkTask.PostPacket(packet, this);
			}
		}
		else
		{
			m_MenuLock = false;
		}
	}

	/// <summary>
	/// Sends the same request as Sally's direct path after the player confirms.
	/// </summary>
	private bool GoBattle()
	{
		m_MenuLock = false;
		
		C2M_CreateBattle packet = new C2M_CreateBattle();
		packet.nTeam = m_TeamMenu.m_nNowPage;
		packet.pInvite = m_MateID;
		packet.uPoint = m_PointID;

		if (VestigesPointControll.Self != null && VestigesPointControll.Self.CurrentGuildBoss != null)
		{
			packet.lGuildBossID = VestigesPointControll.Self.CurrentGuildBoss.lUniqeID;
		}

		TELRELIN.NetworkTasks.NetworkTask.PostPacket(packet, this);
		return true;
	}
	
	/// <summary>
	/// Created on first use as a child of this window; the main camera stays hidden until
	/// DetailClose turns it back on.
	/// </summary>
	private void DetailOpen(DB_HERO_DATA Hero, HeroSet NowHero)
	{
		if(m_HeroDetail == null)
		{
			m_HeroDetail = ((GameObject)Instantiate(Resources.Load("THSGUIEx/HeroWnd/HeroDetail"))).GetComponent<HeroDetail>();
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

	private bool IsOK()
	{
		m_MenuLock = false;
		return true;
	}

	/// <summary>
	/// Each trait found adds "-name-" and its formatted text, with entries separated by a newline.
	/// The background Y scale is 65 for up to one entry plus 55 for each further one, so three
	/// entries give 175.
	/// </summary>
	private void RelationOpen()
	{
		m_RelationObj.SetActive(true);
		List<uint> HeroList = m_TeamList[m_TeamMenu.m_nNowPage].GetHerosXID();
		List<_RELATIONDATA_> RelationList = _RELATIONDATA_.GetOpenRelation(HeroList);
		
		string MsgLog = string.Empty;
		int nMsgCount = 0;
		foreach (_RELATIONDATA_ data in RelationList)
		{
			if (data == null)
				continue;
			 _PECULIARITYDATA_ pclyData = (_PECULIARITYDATA_)_GAMEDATA_<uint, _PECULIARITYDATA_>.GetData(data.id);
			 if (pclyData == null)
			 {
			 	continue;
			 }
			
			MsgLog += (nMsgCount == 0 ? string.Empty : "\n") + "-" + pclyData.pName + "-\n";
			MsgLog += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1203).pString, pclyData.pCommon);
			nMsgCount++;
		}
		m_RelationLabel.text = nMsgCount == 0 ? _GAMEDATA_<uint, _STRINGDATA_>.GetData(1202).pString : MsgLog;
		m_RelationBG.transform.localScale = new Vector3(m_RelationBG.transform.localScale.x, nMsgCount < 1 ? 65 : 65 + (nMsgCount - 1) * 55 ,m_RelationBG.transform.localScale.z);
	}

	private void RelationClose()
	{
		m_RelationObj.SetActive(false);
	}

	private void OnTimeout()
	{
		m_MenuLock = false;
	}

	/// <summary>
	/// StopAllCoroutines also ends any running marquee before the labels return to rest; only text
	/// longer than 42 units scrolls again.
	/// </summary>
	private void Reset()
	{
		StopAllCoroutines();
		m_TeamPeculiarityExplain.gameObject.transform.localPosition = m_MainPecStartPos;
		if (GetTextLength(m_TeamPeculiarityExplain.text) > 42)
		{
			StartCoroutine(TextRunEffect(m_TeamPeculiarityExplain, m_MainPecStartPos));
		}

		m_TeamMatePeculiarityExplain.gameObject.transform.localPosition = m_MatePecStartPos;
		if (GetTextLength(m_TeamMatePeculiarityExplain.text) > 42)
		{
			StartCoroutine(TextRunEffect(m_TeamMatePeculiarityExplain, m_MatePecStartPos));
		}
	}
	
	/// <summary>
	/// Characters above code 127 count as 2 and others as 1, so "ab" followed by one CJK character
	/// counts 4.
	/// </summary>
	private int GetTextLength(string Text)
	{
		char[] Length = Text.ToCharArray();
		
		int nCount = 0;
		foreach (char temp in Length)
		{
			if((int)temp > 127)
			{
				nCount += 2;
				continue;
			}
			nCount++;
		}

		return nCount;
	}
	
	//移动效果
	private IEnumerator OpenEffect()
	{
		// The title moves in from the left and the list from the right, both over m_fMoveSpeed
		// seconds.
		Vector3 TitleMoveDis = new Vector3(-750f, 0f, 0f);
		Vector3 MenuMoveDis = new Vector3(750f, 0f, 0f);

		float fStartTime = Time.time;
		while (Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			m_TeamTitle.transform.position = m_TeamTitleStartPos + TitleMoveDis * (1 - fFactor);
			m_TeamMenu.gameObject.transform.position = m_TeamMenuStartPos + MenuMoveDis * (1 - fFactor);

			yield return new WaitForEndOfFrame();
		}
		m_TeamTitle.transform.position = m_TeamTitleStartPos;
		m_TeamMenu.gameObject.transform.position = m_TeamMenuStartPos;
	}
	
	/// <summary>
	/// "Back" reopens the mate selection and destroys this window; any other name goes to the mate
	/// selection's ChangeSceneDestory.
	/// </summary>
	private IEnumerator LeaveEffect(string pNextWnd)
	{
		Vector3 TitleMoveDis = new Vector3(-750f, 0f, 0f);
		Vector3 MenuMoveDis = new Vector3(750f, 0f, 0f);

		float fStartTime = Time.time;
		while (Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			m_TeamTitle.transform.position = m_TeamTitleStartPos + TitleMoveDis * fFactor;
			m_TeamMenu.gameObject.transform.position = m_TeamMenuStartPos + MenuMoveDis * fFactor;
			yield return new WaitForEndOfFrame();
		}
		m_TeamTitle.transform.position = m_TeamTitleStartPos + TitleMoveDis;
		m_TeamMenu.gameObject.transform.position = m_TeamMenuStartPos + MenuMoveDis;
		
		Resume();
		m_MenuLock = false;
		switch(pNextWnd)
		{
			case "Back":
				m_MateSelectControl.Open();
				Destroy(gameObject);
				break;
				
			default:
				ChangeSceneDestory(pNextWnd);
				break;
		}
	}
	
	/// <summary>
	/// Loops while the window is active and the text is over 42 units. Each round it waits 3 s,
	/// then scrolls left by m_MarqueeSpeed per frame up to (length − 42) × scaleX × 0.5; length 50
	/// at scale 20 gives 80 units, about 160 frames at 0.5. It then holds for 3 s, glides from x =
	/// 330 to x = −240 over 1 s, and resets to the start.
	/// </summary>
	private IEnumerator TextRunEffect(UILabel Text, Vector3 StartPos)
	{
		while (gameObject.activeSelf && GetTextLength(Text.text) > 42)
		{
			float StartTime = Time.time;
			while (Time.time - StartTime < 3 && gameObject.activeSelf)
			{
				yield return null;
			}
			
			int StringLength = GetTextLength(Text.text);
			float AddDistance = (StringLength - 42) * Text.transform.localScale.x * 0.5f;
			float StartDistance = m_MarqueeSpeed;
			while (StartDistance < AddDistance && gameObject.activeSelf)
			{
				Text.gameObject.transform.localPosition = StartPos - new Vector3(StartDistance, 0f, 0f);
				StartDistance += m_MarqueeSpeed;
				if (StartDistance > AddDistance)
				{
					StartDistance = AddDistance;
				}
				yield return null;
			}
			Text.gameObject.transform.localPosition = StartPos - new Vector3(AddDistance, 0f, 0f);
			StartTime = Time.time;
			while (Time.time - StartTime < 3 && gameObject.activeSelf)
			{
				yield return null;
			}
			Text.gameObject.transform.localPosition = new Vector3(330f, Text.gameObject.transform.localPosition.y, Text.gameObject.transform.localPosition.z);
			StartTime = Time.time;
			while (Time.time - StartTime < 1 && gameObject.activeSelf)
			{
				Text.gameObject.transform.localPosition = Vector3.Lerp(new Vector3(330f, Text.gameObject.transform.localPosition.y, Text.gameObject.transform.localPosition.z), 
																		new Vector3(-240f, Text.gameObject.transform.localPosition.y, Text.gameObject.transform.localPosition.z), 
																			(Time.time - StartTime) / 1f);
				yield return null;
			}
			Text.gameObject.transform.localPosition = StartPos;
		}
		Text.gameObject.transform.localPosition = StartPos;
	}
}
