/*
 * Builds the rows of a guild message board and handles their buttons. Create instantiates one row
 * per message under GuildMessageWnd's grid, and each row fills its labels and hero portrait and
 * wires its buttons. The reply and delete buttons post requests and record the row in
 * m_CurrentSelect; the matching response handlers clear it and either refresh GuildMessageWnd or
 * open MessageReplyWnd. Rows read the viewer's rank from GuildControll.Self and look up authors
 * through GuildMessageWnd.Self.
 */
using UnityEngine;
using System.Collections.Generic;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;
using TELRELIN.GameData;

public class GuildMessage : UIListElementBase<GuildMessage> {
	#region 變數

	#region Public 變數
	public HeroSet m_Hero;					//英雄頭像
	public UILabel m_MemberName;			//成員名字
	public UILabel m_MessageTitle;			//留言標題
	public UILabel m_MessageDate;			//留言日期
	public UISprite m_NewPic;				//新訊息圖示
	public GameObject m_MessageBtn;			//留言回覆按鈕
	public GameObject m_DeleteBtn;			//刪除按鈕
	#endregion
	#region Private 變數
	M2C_DB_GUILDMSG_DATA m_DB_GuildMessage;
	DB_GUILDMEMBER_DATA m_CurrentMember;
	#endregion

	#endregion
	#region 方法
	void Start() {

	}

	void InitializeData(M2C_DB_GUILDMSG_DATA message)
	{
		m_DB_GuildMessage = message;

		if(m_Hero != null) {
			// The author is matched by the post's name; with no match the portrait is left unset,
			// and SetListener wires no hero click.
			m_CurrentMember = GuildMessageWnd.Self.GetMemberByName(message.pPostName);

			// 當熱沒有 Leader就不設置英雄
			if(m_CurrentMember != null && m_CurrentMember.Leader != null) {
				m_Hero.SetData(m_CurrentMember.Leader);
			}
		}

		if(m_MemberName != null) {
			m_MemberName.text = m_DB_GuildMessage.pPostName;
		}

		if(m_MessageTitle != null) {
			m_MessageTitle.text = m_DB_GuildMessage.pPostTitle;
		}

		if(m_MessageDate != null) {
			// lPostTime is read as DateTime ticks, in 100-nanosecond units counted from year 1,
			// and shown as a date only.
			m_MessageDate.text = new System.DateTime(m_DB_GuildMessage.lPostTime).ToString("yyyy-MM-dd");
		}

		if(m_DeleteBtn != null) {
			// Visibility depends on the viewer's rank taken from GuildControll.Self, not on the
			// post's author.
			m_DeleteBtn.SetActive(IsCompetenceMember());
		}

		SetListener();
	}

	bool IsCompetenceMember() {
		if(GuildControll.Self.CurrentMember.cType == 4 || GuildControll.Self.CurrentMember.cType == 3)		//團長及副團長可以刪除
			return true;
		return false;
	}

	/// <summary>
	/// Destroys every row at once, then resets the shared list and the selection.
	/// </summary>
	void CleanUpAllSet () {
		foreach (var set in m_SelfList) {
			DestroyImmediate(set.gameObject);
		}
		m_SelfList.Clear();
		m_CurrentSelect = null;
	}

	void SetListener() {
		if(m_Hero != null && m_CurrentMember != null)
			UIEventListener.Get(m_Hero.gameObject).onClick = OnHeroDetailBtnClick;
		if(m_MessageBtn != null)
			UIEventListener.Get(m_MessageBtn).onClick = OnMessageBtnClick;
		if(m_DeleteBtn != null)
			UIEventListener.Get(m_DeleteBtn).onClick = OnDeleteBtnClick;
	}

	//英雄詳細訊息
	void OnHeroDetailBtnClick(GameObject receivedActive)
	{
		if(m_CurrentMember == null)
			return;
		if(m_CurrentMember.Leader != null)
		{
			m_CurrentSelect = this;
			HeroDetail.Create(GuildMessageWnd.Self.m_EditUI.transform, m_CurrentMember.Leader, OnHeroDetailClose);
		}
	}
	//英雄詳細訊息退出
	void OnHeroDetailClose()
	{
		GData.m_CameraMain.gameObject.SetActive(true);
		m_CurrentSelect = null;
		Destroy(HeroDetail.Self.gameObject);
	}

	//留言回覆
	void OnMessageBtnClick(GameObject receivedActive)
	{
		// Marks this row as the one waiting on the server; the response handlers clear it.
		m_CurrentSelect = this;
		RequestPostReplyMessage();
	}

	//刪除
	void OnDeleteBtnClick(GameObject receivedActive)
	{
		m_CurrentSelect = this;
		// Only confirming the prompt posts the delete request; declining has no callback.
		CommonAskWnd.CreateCommonYesNoWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(1224).pString, RequestDeleteGuildMessage, null);
	}

	bool RequestDeleteGuildMessage()
	{
		NetworkTask.PostPacket(new C2M_DeleteGuildMsg { lGuildID = m_DB_GuildMessage.lGuildID, lUniqID = m_DB_GuildMessage.lUniqueID});
		return true;
	}

	public void OnDeleteGuildMessageSuccess(M2C_DeleteGuildMsg protocol)
	{
		m_CurrentSelect = null;
		// Result 0 shows the success text, replaces the member list only when the server sent
		// members, reloads all messages and reopens the board; 1 shows the failure text; any other
		// value only clears the selection.
		switch(protocol.cResult)
		{
		case 0:
			// 成功
			CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(3017).pString, null, null);
			if(protocol.memberList.Length>0)
				GuildMessageWnd.Self.UpdateAllMember(protocol.memberList);
			GuildMessageWnd.Self.UpdateAllMessage(protocol.GuildMsgAll);
			GuildMessageWnd.Self.Open();
			break;
		case 1:
			// 失敗
			CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(3000).pString, null, null);
			break;
		}
	}

	// 要求目前官會留言所有訊息，根據發言者的 PostID
	bool RequestPostReplyMessage()
	{
		NetworkTask.PostPacket(new C2M_GetPostGuildMsg{ lPostID = m_DB_GuildMessage.lPostID });
		return true;
	}

	public void OnGetPostReplyMessageSuccess(M2C_GetPostGuildMsg protocol)
	{
		MessageReplyWnd.Create(GuildControll.Self.transform, protocol.GuildMsgAll, m_CurrentMember);
		// The message window leaves only when the reply window was actually created.
		if(MessageReplyWnd.Self != null)
			GuildMessageWnd.Self.Leave(GuildMessageWnd.LeaveType.MessageReply.ToString());
		m_CurrentSelect = null;
	}
	#endregion
	
	#region 靜態方法 Create
	public static List<GuildMessage> Create(M2C_DB_GUILDMSG_DATA[] guildMessageArray) {
		// The shared row list is replaced on every call, so an empty array or a missing board
		// returns a fresh empty list.
		UIListElementBase<GuildMessage>.m_SelfList = new List<GuildMessage>();
		
		if(guildMessageArray.Length <= 0 || GuildMessageWnd.Self == null)
			return m_SelfList;
		
		GameObject obj = ElementCreate("THSGUIEx/FriendWnd/", typeof(GuildMessage).Name);
		
		if(obj != null) {
			int i = 0;
			foreach(M2C_DB_GUILDMSG_DATA data in guildMessageArray) {
				GameObject newObj = GameObject.Instantiate(obj) as GameObject;
				
				if(newObj != null) {
					GuildMessage set = newObj.GetComponent<GuildMessage>();
					if(set == null) {
						GameObject.Destroy(newObj);
						continue;
					}
					// Only the first 20 instances with a GuildMessage component are placed, 160
					// units apart; for example, the third sits at y = -320.
					if(i < 20) {
						m_SelfList.Add(set);
						newObj.transform.parent = GuildMessageWnd.Self.m_ListGrid.transform;
						newObj.transform.localPosition = new Vector3(0, -160 * i, 0);
						newObj.name = string.Format("GuildMessage_{0}", i.ToString());
						newObj.SetActive(true);
						
						set.InitializeData(data);
						i++;
					}
					else {
						i++;
					}
				}
			}
			// The loaded template is destroyed once all copies exist.
			Destroy(obj);
		}
		
		return m_SelfList;
	}
	#endregion
}
