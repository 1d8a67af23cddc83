/*
 * Shows a guild list panel that slides its title and rows in from the left, lets the player search
 * guilds by name, and hands off to a guild detail controller or another window when it leaves.
 * Create builds the single instance. Open records home positions and starts the slide-in.
 * LoadGuilds or LoadGuild rebuild the rows from server data. Leave slides the rows out in reverse,
 * and row 0 then starts TitleLeavel, which resets the panel and routes to the next window. Search,
 * Click and Leave share m_MenuLock to ignore repeated input until a response, a prompt answer or
 * the end of the exit animation clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;
using TELRELIN;

public class GuildListControll : UIBase<GuildListControll> {
	#region 變數

	#region Public 變數
	public GameObject m_GuildTitle;							//GuildTitle
	public GameObject m_GuildMenu;							//GuildMenu

	public UIPanel m_GuildPanel;							//官會Panel
	public UIDraggablePanel m_GuildDragPanel;				//官會DragPanel

	public GameObject m_NewGuild;							//新官會
	public UIInput m_NameInput;								//官會名稱欄

	public Transform m_ListGrid;								//官會列表位置
	public GameObject m_EditUI;								//徽章編輯接口
	public GameObject m_EditBtn;							//徽章編輯按鈕

	/// <summary>
	/// Delay step in seconds between neighbouring rows' slides; Open and Leave multiply it by 0 to
	/// 5, so with 0.05 the largest delay is 0.25.
	/// </summary>
	public float m_MoveTimeDelta = 0.05f;
	/// <summary>
	/// Duration in seconds of every slide, used as the divisor of elapsed time; at zero the loops
	/// never run and each object snaps to its end position.
	/// </summary>
	public float m_MoveSpeed = 0.1f;
	#endregion

	#region Hide 變數
	[HideInInspector]
	public FriendWndControll m_FriendWndControll;						//好友主類別
	
	[HideInInspector]
	public GuildControll m_GuildControll;							//官會控制類別
	#endregion

	#region Private 變數
	private Vector3 m_GuildTitleStartPos;							//GuildTitle起始座標
	private Vector3 m_GuildMenuStartPos;							//GuildMenu起始座標

	private DB_GUILD_DATA m_NowGuild;						//當前官會
	
	/// <summary>
	/// Set while a search, selection or exit is in progress; cleared by the search responses,
	/// IsCancel, OnTimeout and the end of TitleLeavel.
	/// </summary>
	private bool m_MenuLock;										//鎖 避免連點
	
	private DB_GUILDMEMBER_DATA m_CurrentMember;

	/// <summary>
	/// MAIN for the list itself, NGU while the new-guild panel is shown, TIP while a prompt is up;
	/// ChangeScene and TouchBack branch on it.
	/// </summary>
	public Scene m_NowScene;
	#endregion
	#endregion

	#region 方法
	#region 屬性
	public DB_GUILDMEMBER_DATA CurrentMember {
		get {
			return m_CurrentMember;
		}
		// Assigning through the property refreshes the markers on existing rows; Create writes the
		// field directly instead.
		set {
			m_CurrentMember = value;
			ResetGuildSetApply();
		}
	}
	#endregion
	#region 公共
	/// <summary>
	/// From NGU the new-guild panel is hidden first, which also puts the scene back to MAIN; in TIP
	/// the call does nothing.
	/// </summary>
	public void ChangeScene(string NextWnd) {
		switch(m_NowScene) {
			case Scene.MAIN:
				Leave(NextWnd);
				break;
			case Scene.NGU:
				NewGuildClose();
				Leave(NextWnd);
				break;
		}
	}

	/// <summary>
	/// In MAIN this leaves the list; in NGU it only closes the creation panel; in TIP it does
	/// nothing.
	/// </summary>
	public void TouchBack() {
		switch(m_NowScene) {
			case Scene.MAIN:
				Back();
				break;
			case Scene.NGU:
				NewGuildClose();
				break;
		}
	}
	#endregion

	private List<GuildSet> m_GuildList = new List<GuildSet>();

	//初始化
	private void Init() {
		// Home positions are captured before the title is pushed 750 units left, so TitleOpen and
		// TitleLeavel slide between the recorded spot and that offset.
		m_GuildTitleStartPos = m_GuildTitle.transform.position;
		m_GuildMenuStartPos = m_GuildMenu.transform.position;
		
		m_GuildTitle.transform.position += new Vector3(-750, 0, 0);
		
		m_GuildTitle.SetActive(true);
		m_GuildMenu.SetActive(true);
		m_NewGuild.SetActive(false);

		SetListener();
	}

	private void SetListener() {
		if(m_EditBtn != null)
			UIEventListener.Get(m_EditBtn).onClick = OnEditBtnClick;
	}

	//回復還原 (讓他出去)
	private void Resume() {
		m_GuildTitle.SetActive(false);
		m_GuildMenu.SetActive(false);
		
		// Positions are restored after hiding so that the next Init records the home positions
		// rather than off-screen ones.
		m_GuildTitle.transform.position = m_GuildTitleStartPos;
		m_GuildMenu.transform.position = m_GuildMenuStartPos;
	}
	
	/// <summary>
	/// 開啟
	/// </summary>
	public void Open() {
		m_NowScene = Scene.MAIN;
		Init();

		m_NameInput.defaultText = _GAMEDATA_<uint, _STRINGDATA_>.GetData (2904).pString;
		// Rows are parked at x = -750 so MenuOpen can slide them back to x = 0.
		foreach(GuildSet Guild in m_GuildList) {
			Guild.transform.localPosition = new Vector3(-750, Guild.transform.localPosition.y, Guild.transform.localPosition.z);
		}
		StartCoroutine(TitleOpen());
		
		// Rows are 165 units apart, so dividing the clip centre's y by -165 gives the first
		// visible row. For example, clipRange.y = -330 gives StartIndex 2 and EndIndex 7: rows 2
		// to 7 wait 0, 0.05 … 0.25, rows above start at once, and rows below wait 0.25.
		int StartIndex = (int)(m_GuildPanel.clipRange.y / -165);
		int EndIndex = (int)(m_GuildPanel.clipRange.y / -165) + 5;
		float DelayTime = 0;
		for(int i = 0; i < m_GuildList.Count; i++) {
			if(i < StartIndex) {
				DelayTime = m_MoveTimeDelta * 0;
			}
			else if(i > EndIndex) {
				DelayTime = m_MoveTimeDelta * 5;
			}
			else {
				DelayTime = m_MoveTimeDelta * (i - StartIndex);
			}
			
			StartCoroutine(MenuOpen(i, DelayTime));
		}
	}

	/// <summary>
	/// 離開
	/// </summary>
	/// <param name="NextWnd">下個階段</param>
	private void Leave(string NextWnd) {
		// Ignored while locked, so a second exit request cannot start a second set of slide
		// coroutines.
		if(m_MenuLock)
			return;
		m_MenuLock = true;
		
		if(m_GuildList.Count > 0) {
			int StartIndex = (int)(m_GuildPanel.clipRange.y / -165);
			int EndIndex = (int)(m_GuildPanel.clipRange.y / -165) + 5;
			float DelayTime = 0;
			// Rows leave in reverse, and visible rows are staggered so the lowest goes first. For
			// example, with 10 rows, StartIndex 0 and EndIndex 5, row 5 waits 0, row 0 waits 0.25,
			// and rows 6 to 9 go at once.
			for(int i = m_GuildList.Count - 1; i >= 0; i--) {
				if(i < StartIndex) {
					DelayTime = m_MoveTimeDelta * 5;
				}
				else if(i > EndIndex) {
					DelayTime = m_MoveTimeDelta * 0;
				}
				else {
					// With five rows or fewer the count replaces EndIndex; for example, 3 rows
					// give delays 0.1, 0.05 and 0 for rows 0, 1 and 2.
					DelayTime = m_MoveTimeDelta * (m_GuildList.Count > 5 ? EndIndex - i : m_GuildList.Count - 1 - i);
				}
				
				StartCoroutine(MenuLeavel(i, NextWnd, DelayTime));
			}
		}
		else
			StartCoroutine(TitleLeavel(NextWnd));
	}
	
	/// <summary>
	/// 返回
	/// </summary>
	public void Back() {
		Leave("Back");
	}
	
	/// <summary>
	/// 搜尋
	/// </summary>
	private void Search() {
		// An empty field, or one still showing the placeholder text, opens a prompt instead of
		// searching; IsCancel then restores MAIN and the lock.
		if((m_NameInput.text == m_NameInput.defaultText) || (m_NameInput.text == string.Empty)) {
			m_NowScene = Scene.TIP;
			CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(2956).pString, IsCancel, IsCancel);
			return;
		}
		if(m_MenuLock)
			return;
		// Stays locked until FindGuildResponse clears it.
		m_MenuLock = true;
		NetworkTask.PostPacket(new C2M_FindGuild { pName = m_NameInput.text }, this);
	}

	public void GotoGuildResponse(DB_GUILD_DATA[] guilds){
		LoadGuilds(guilds);
		m_MenuLock = false;
	}

	public void FindGuildResponse(bool isFind, DB_GUILD_DATA guild){
		if(isFind)
		{
			LoadGuild(guild);
			m_MenuLock = false;
		}
		else
		{
			m_NowScene = Scene.TIP;
			m_MenuLock = false;
			CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(2957).pString, IsCancel, IsCancel);
		}
	}

	private void LoadGuild(DB_GUILD_DATA Guild)
	{
		m_GuildList.Clear();
		// Destroy only takes effect at the end of the frame, so DetachChildren is needed to empty
		// the grid at once before the new row is parented.
		for(int i = 0; i < m_ListGrid.childCount; i++) {
			GameObject.Destroy(m_ListGrid.GetChild(i).gameObject);
		}
		m_ListGrid.DetachChildren();
		
		Object obj = Resources.Load("THSGUIEx/FriendWnd/Guild");
		GameObject GuildObj = GameObject.Instantiate(obj) as GameObject;
		GuildObj.transform.parent = m_ListGrid;
		GuildSet GuildSet = GuildObj.GetComponent<GuildSet>();
		GuildSet.m_ClickFunc = Click;
		GuildObj.transform.localPosition = new Vector3(0, 0, 0);
		GuildSet.SetData(Guild);
		m_GuildList.Add(GuildSet);

		ResetGuildSetApply ();

		// A single search result slides in right away, with no stagger.
		float DelayTime = 0;
		for(int i = 0; i < m_GuildList.Count; i++) {
			StartCoroutine(MenuOpen(i, DelayTime));
		}
	}

	/// <summary>
	/// Hides every row's m_IsApplyNow marker, then, when a member is set, shows it only on rows
	/// whose lUniqueID equals CurrentMember.lGuildID; with no member all markers stay hidden.
	/// </summary>
	void ResetGuildSetApply ()
	{
		foreach (var item in m_GuildList) {
			item.m_IsApplyNow.gameObject.SetActive(false);
			if (CurrentMember != null) {
				item.m_IsApplyNow.gameObject.SetActive(item.m_Guild.lUniqueID == CurrentMember.lGuildID);
			}
		}
	}

	/// <summary>
	/// 讀取官會
	/// </summary>
	/// <param name="Guilds">送來的官會列表</param>
	private void LoadGuilds(DB_GUILD_DATA[] Guilds) {
		m_GuildList.Clear();
		for(int i = 0; i < m_ListGrid.childCount; i++) {
			GameObject.Destroy(m_ListGrid.GetChild(i).gameObject);
		}
		m_ListGrid.DetachChildren();
		
		Object obj = Resources.Load("THSGUIEx/FriendWnd/Guild");
		for(int i = 0; i < Guilds.Length; i++) {
			GameObject GuildObj = GameObject.Instantiate(obj) as GameObject;
			GuildObj.transform.parent = m_ListGrid;
			GuildSet GuildSet = GuildObj.GetComponent<GuildSet>();
			GuildSet.m_ClickFunc = Click;
			// Rows are stacked 165 units apart, the spacing that Open and Leave divide by.
			GuildObj.transform.localPosition = new Vector3(0, -165 * i, 0);
			GuildSet.SetData(Guilds[i]);
			m_GuildList.Add(GuildSet);
		}
	
		ResetGuildSetApply ();
	}

	/// <summary>
	/// 出去
	/// </summary>
	/// <param name="Guild">當前官會名單</param>
	/// <param name="NowGuild">當前官會按鈕</param>
	private void Click(DB_GUILD_DATA Guild, GuildSet NowGuild) {		//玩家點選之後出去的效果
		if(m_MenuLock)
			return;
		m_MenuLock = true;
		
		m_NowGuild = Guild;

		// The detail controller is built and linked to this list before the exit starts, so
		// TitleLeavel can open it when the slide ends.
		m_GuildControll = GuildControll.Create(m_FriendWndControll.transform, m_CurrentMember);
		m_GuildControll.Guild = m_NowGuild;
		m_GuildControll.m_FriendWndControll = m_FriendWndControll;
		m_GuildControll.m_GuildListControll = this;
		
		// The lock must be dropped before Leave, which otherwise returns at once without leaving.
		m_MenuLock = false;		//這個階段已經沒有特效跑動
		
		Leave("GuildControll");
	}
	
	/// <summary>
	/// 取消跳動
	/// </summary>
	/// <returns></returns>
	private bool IsCancel() {
		// Serves as both answer callbacks of the prompts, restoring MAIN and releasing the lock
		// before returning true.
		m_NowScene = Scene.MAIN;
		m_MenuLock = false;
		return true;
	}
	
	/// <summary>
	/// 開啟新建立官會
	/// </summary>
	private void NewGuildOpen() {
		
		m_NowScene = Scene.NGU;
		m_NewGuild.GetComponent<GuildNewControll>().Open();
		m_NewGuild.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// 關閉新建立官會
	/// </summary>
	public void NewGuildClose() {
		m_NowScene = Scene.MAIN;
		m_NewGuild.gameObject.SetActive(false);
	}

	//鎖消除
	private void OnTimeout() { 
		m_MenuLock = false;
	}
	 

	#region Unitly 動畫
	/// <summary>
	/// Interpolates by elapsed time over m_MoveSpeed once per frame; the loop ends before the
	/// factor reaches 1, so the final position is set explicitly.
	/// </summary>
	private IEnumerator TitleOpen() {
		Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
		float fStartTime = Time.time;
		while(Time.time - fStartTime < m_MoveSpeed) {
			float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
			m_GuildTitle.transform.position = Vector3.Lerp(m_GuildTitleStartPos + TitleMoveDis, m_GuildTitleStartPos, fFactor);
			
			yield return new WaitForEndOfFrame();
		}
		
		m_GuildTitle.transform.position = m_GuildTitleStartPos;
		
		yield break;
	}
	
	private IEnumerator MenuOpen(int Index, float DelayTime) {
		yield return new WaitForSeconds(DelayTime);
		
		Vector3 MovDis = new Vector3(-750, 0, 0);
		// The target keeps the row's y and z with x = 0, and the slide starts 750 units to the
		// left of it.
		Vector3 StartPos = new Vector3(0, m_GuildList[Index].gameObject.transform.localPosition.y, m_GuildList[Index].gameObject.transform.localPosition.z);
		
		float fStartTime = Time.time;
		while(Time.time - fStartTime < m_MoveSpeed) {
			float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
			m_GuildList[Index].gameObject.transform.localPosition = Vector3.Lerp(StartPos + MovDis, StartPos, fFactor);
			
			yield return new WaitForEndOfFrame();
		}
		
		m_GuildList[Index].gameObject.transform.localPosition = StartPos;
		
		yield break;
	}
	
	
	private IEnumerator TitleLeavel(string NextWnd) {
		Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
		float fStartTime = Time.time;
		while(Time.time - fStartTime < m_MoveSpeed) {
			float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
			
			m_GuildTitle.transform.position = Vector3.Lerp(m_GuildTitleStartPos, m_GuildTitleStartPos + TitleMoveDis, fFactor);
			
			yield return new WaitForEndOfFrame();
		}
		
		m_GuildTitle.transform.position = m_GuildTitleStartPos + TitleMoveDis;
		
		Resume();		//回復main原狀
		
		m_MenuLock = false;
		
		// "GuildControll" opens the controller created in Click; "Back" reopens the friend window
		// and destroys this list; any other name is loaded by the main screen, and the whole
		// friend window is destroyed.
		switch(NextWnd)
		{
		case "GuildControll":
			m_GuildControll.Open(5);
			break;
		case "Back":
			m_FriendWndControll.Open();
			Destroy(gameObject);
			break;
		default:
			m_FriendWndControll.m_MainScreenControll.LoadNextWnd(NextWnd);
			
			Destroy(m_FriendWndControll.gameObject);
			break;
		}
		yield break;
	}
	
	private IEnumerator MenuLeavel(int Index, string NextWnd, float DelayTime) {
		yield return new WaitForSeconds(DelayTime);
		
		Vector3 MovDis = new Vector3(-750, 0, 0);
		Vector3 StartPos = new Vector3(0, m_GuildList[Index].gameObject.transform.localPosition.y, m_GuildList[Index].gameObject.transform.localPosition.z);

		float fStartTime = Time.time;
		while(Time.time - fStartTime < m_MoveSpeed) {
			float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
			
			m_GuildList[Index].gameObject.transform.localPosition = Vector3.Lerp(StartPos, StartPos + MovDis, fFactor);
			
			yield return new WaitForEndOfFrame();
		}
		
		m_GuildList[Index].gameObject.transform.localPosition = StartPos + MovDis;
		// Only row 0 starts the title exit, when its own slide ends; in Leave no other row gets a
		// longer delay, so the title follows the rows.
		if(Index == 0)
			StartCoroutine(TitleLeavel(NextWnd));
	}
	#endregion
	#endregion

	#region 靜態方法 Create

	/// <summary>
	/// Destroys any earlier instance at once so only one list exists; a null parent then returns
	/// null.
	/// </summary>
	public static GuildListControll Create(Transform parentTransform, DB_GUILDMEMBER_DATA member)
	{
		// 清空上個類別預存的 Creator
		if( m_Self != null )
		{
			if(m_Self.gameObject != null) {
				DestroyImmediate(m_Self.gameObject);
			}
			m_Self = null;
		}
		
		if( parentTransform == null )
			return m_Self;
		
		GameObject go = UIBase<GuildListControll>.Create(parentTransform, "THSGUIEx/FriendWnd/", "07_GuildList");

		if( go != null ) {
			m_Self = go.GetComponent<GuildListControll>();
			// If the prefab lacks the component, the object is destroyed and m_Self stays null.
			if(m_Self == null)
			{
				Destroy(go);
			}
			else
			{
				go.SetActive(true);
				// Written to the field rather than the property, so no marker refresh runs on the
				// still empty list.
				m_Self.m_CurrentMember = member;
			}
		}

		return m_Self;
	}

	void OnEditBtnClick(GameObject receivedActive)
	{
		GuildIconWnd.Create(m_EditUI.transform);
	}

	#endregion

	public enum Scene
	{
		MAIN,
		NGU,
		TIP,
	}
}
