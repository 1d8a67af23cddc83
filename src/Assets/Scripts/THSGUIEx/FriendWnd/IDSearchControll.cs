/*
 * Runs the search-friend-by-ID panel. Open resets the scene to MAIN, shows the player's own name
 * and ID, and puts string 33 in the input as both hint and text. It then slides the title and menu
 * in from opposite sides. Search either shows a tip dialog or posts a search packet, and
 * SearchResponse and AddFriendResponse handle the server replies. m_MenuLock blocks overlapping
 * leaves and requests until a reply, a dialog close, a timeout or a finished leave clears it.
 * m_NowScene decides whether ChangeScene and TouchBack do anything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TELRELIN.GameData;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class IDSearchControll : MonoBehaviour {
	public GameObject		m_IDSearchTitle;
	public GameObject		m_IDSearchMenu;
	public UIInput			m_IDInput;

	public UILabel			m_PlayerName;
	public UILabel			m_PlayerID;

    [HideInInspector]
    public FriendWndControll m_FriendWndControll;
    public FriendMessageControll m_FriendMessageControll;
	
	public float			m_MoveTimeDelta	= 0.05f;
	/// <summary>
	/// Used as the slide duration in seconds: with 0.1, each slide lasts about 0.1 s of Time.time.
	/// </summary>
	public float			m_MoveSpeed		= 0.1f;

	private Vector3			m_IDSearchTitleStartPos;
	private Vector3			m_IDSearchMenuStartPos;

	private bool			m_MenuLock		= false;

	public enum Scene
	{
		MAIN,
		MSG,
		TIP,
	}
	public Scene			m_NowScene;
    /// <summary>
    /// Leaving is allowed only in MAIN and MSG; while a TIP dialog is up the request is ignored.
    /// </summary>
    public void ChangeScene(string NextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave(NextWnd);
                break;
            case Scene.MSG:
                Leave(NextWnd);
                break;
            case Scene.TIP:
                break;
            default:
                break;
        }
    }
	/// <summary>
	/// Back works only from MAIN, so it does nothing while the message panel or a dialog is
	/// showing.
	/// </summary>
	public void TouchBack()
	{
		switch (m_NowScene)
		{
		case Scene.MAIN:
			Back();
			break;
		case Scene.MSG:
			break;
		case Scene.TIP:
			break;
		default:
			break;
		}
	}
	private void Init()
	{
		// The resting positions are recorded before the ±750 x offset is applied, so OpenEffect
		// can slide the panels back to them.
		m_IDSearchTitleStartPos = m_IDSearchTitle.transform.position;
		m_IDSearchMenuStartPos = m_IDSearchMenu.transform.position;
		
		m_IDSearchTitle.transform.position += new Vector3(-750f, 0f);
		m_IDSearchMenu.transform.position += new Vector3(750f, 0f);
		
		m_IDSearchTitle.SetActive(true);
		m_IDSearchMenu.SetActive(true);
	}
	
	private void Resume()
	{
		m_IDSearchTitle.SetActive(false);
		m_IDSearchMenu.SetActive(false);
		
		// Positions are restored so the next Init records the resting positions again, not the
		// offset ones.
		m_IDSearchTitle.transform.position = m_IDSearchTitleStartPos;
		m_IDSearchMenu.transform.position = m_IDSearchMenuStartPos;
	}

	public void Open()
	{
		m_NowScene = Scene.MAIN;

		Init();
		m_PlayerName.text = GData.PlayerParams.m_pName;
		m_PlayerID.text = "ID:" + GData.PlayerParams.AddStringPoint(GData.PlayerParams.m_pInviteId);
		m_IDInput.defaultText = _GAMEDATA_<uint, _STRINGDATA_>.GetData(33).pString;
		// Because text equals defaultText, Search treats untouched input as empty.
		m_IDInput.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(33).pString;
		
		StartCoroutine(OpenEffect());
	}

	private void Leave(string NextWnd)
	{
		// A second Leave while a slide-out is running is dropped.
		if (m_MenuLock)
			return;
		m_MenuLock = true;

		StartCoroutine(LeaveEffect(NextWnd));
	}

	private void Back()
	{
		Leave("Back");
	}

	private void Search()
	{
		// The checks run in this order: untouched hint (string 22), the player's own ID (20), an
		// existing friend key (19), and otherwise a request is sent. Each tip sets TIP, and
		// IsCancel returns the panel to MAIN.
		if (m_IDInput.text == m_IDInput.defaultText)
		{
			m_NowScene = Scene.TIP;
			CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(22).pString
				, IsCancel, IsCancel);
		}
		else if (m_IDInput.text == GData.PlayerParams.m_pInviteId)
		{
			m_NowScene = Scene.TIP;
			CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(20).pString
				, IsCancel, IsCancel);
		}
		else if (GData.PlayerParams.m_Friends.ContainsKey(m_IDInput.text))
		{
			m_NowScene = Scene.TIP;
			CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(19).pString
				, IsCancel, IsCancel);
		}
		else {
			// The lock stays held until SearchResponse succeeds, a result dialog's IsCancel runs,
			// or OnTimeout fires.
			if (m_MenuLock)
				return;
			m_MenuLock = true;
			NetworkTask.PostPacket(	new C2M_FriendIDSearch(){
				pInviteId = m_IDInput.text,
			}, this);
		}
	}
	
	public void SearchResponse( M2C_DB_FRIEND_DATA Friend )
	{
		// A non-empty pFriendID means a player was found. An empty one shows string 39, and the
		// lock stays held until that dialog's IsCancel clears it.
		if (Friend.pFriendID != string.Empty)
		{
			m_MenuLock = false;
			m_NowScene = Scene.MSG;
			m_FriendMessageControll.gameObject.SetActive(true);
			m_FriendMessageControll.SetData(Friend);
			// The message panel's m_FriendDelect callback sends the friend request, and its close
			// callback only hides the panel.
			m_FriendMessageControll.m_FriendDelect = AddFriend;
			m_FriendMessageControll.m_Close = CancelAddFriend;
		}
		else
		{
			m_NowScene = Scene.TIP;
			CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(39).pString
				, IsCancel, IsCancel);	
		}
	}

	private void AddFriend(M2C_DB_FRIEND_DATA Friend)
	{
		if (m_MenuLock)
			return;
		m_MenuLock = true;
		// The request carries the target's ID together with the player's own invite ID, name,
		// leader and level.
		NetworkTask.PostPacket(new C2M_AddFriendApply()
		{
			invitee_id = Friend.pFriendID,
			invite_id = GData.PlayerParams.m_pInviteId,
			invite_name = GData.PlayerParams.m_pName,
			invite_leader = GData.PlayerParams.m_lLeader,
			invite_level = GData.PlayerParams.m_cLevel,
		}, this);
	}

	public void AddFriendResponse( bool IsSuccess, string Msg )
	{
		// The lock is cleared and the panel hidden whatever the outcome. Success titles the dialog
		// with string 1035, failure leaves the title empty, and both show the server's message.
		m_MenuLock = false;
		m_FriendMessageControll.gameObject.SetActive(false);
		
		if (IsSuccess)
		{
			m_NowScene = Scene.TIP;
			CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1035).pString, Msg
			                                , IsCancel
			                                , IsCancel);
		}
		else
		{
			m_NowScene = Scene.TIP;
			CommonAskWnd.CreateCommonAskWnd(string.Empty, Msg
			                                , IsCancel
			                                , IsCancel);
		}
	}

	/// <summary>
	/// The lock is not touched here, because SearchResponse already released it when the panel
	/// opened.
	/// </summary>
	private void CancelAddFriend()
	{
		m_NowScene = Scene.MAIN;
		m_FriendMessageControll.gameObject.SetActive(false);
	}

	private bool IsCancel()
	{
		m_NowScene = Scene.MAIN;
		m_MenuLock = false;
		return true;
	}
	
	/// <summary>
	/// Only the lock is released; the scene stays as it was.
	/// </summary>
	private void OnTimeout()
	{
		m_MenuLock = false;
	}

	private IEnumerator OpenEffect()
	{
		Vector3 TitleMoveDis = new UnityEngine.Vector3(-750, 0, 0);
		Vector3 MenuMoveDis = new UnityEngine.Vector3(750, 0, 0);
		
		var fStartTime = Time.time;		
		while (Time.time - fStartTime < m_MoveSpeed)
		{
			// fFactor is elapsed time over duration: 0.05 s into 0.1 gives 0.5, the halfway point.
			// The loop stops before reaching 1, so the final positions are set after it.
			var fFactor = (Time.time - fStartTime) / m_MoveSpeed;
			
			m_IDSearchTitle.transform.position = Vector3.Lerp(m_IDSearchTitleStartPos + TitleMoveDis, m_IDSearchTitleStartPos, fFactor);
			m_IDSearchMenu.transform.position = Vector3.Lerp(m_IDSearchMenuStartPos + MenuMoveDis, m_IDSearchMenuStartPos, fFactor);
			yield return new WaitForEndOfFrame();
		}
		
		m_IDSearchTitle.transform.position = m_IDSearchTitleStartPos;
		m_IDSearchMenu.transform.position = m_IDSearchMenuStartPos;
	}
	
	private IEnumerator LeaveEffect(string NextWnd)
	{
		Vector3 TitleMoveDis = new UnityEngine.Vector3(-750, 0, 0);
		Vector3 MenuMoveDis = new UnityEngine.Vector3(750, 0, 0);
		
		var fStartTime = Time.time;
		while (Time.time - fStartTime < m_MoveSpeed)
		{
			var fFactor = (Time.time - fStartTime) / m_MoveSpeed;
			
			// Lerp runs the opposite way from OpenEffect, from the resting position out to the
			// offset.
			m_IDSearchTitle.transform.position = Vector3.Lerp(m_IDSearchTitleStartPos, m_IDSearchTitleStartPos + TitleMoveDis, fFactor);
			m_IDSearchMenu.transform.position = Vector3.Lerp(m_IDSearchMenuStartPos, m_IDSearchMenuStartPos + MenuMoveDis, fFactor);
			yield return new WaitForEndOfFrame();
		}
		
		m_IDSearchTitle.transform.position = m_IDSearchTitleStartPos + TitleMoveDis;
		m_IDSearchMenu.transform.position = m_IDSearchMenuStartPos + MenuMoveDis;
		
		// Both panels are hidden and moved back before the lock is cleared and the destination is
		// chosen.
		Resume();

		m_MenuLock = false;
		switch (NextWnd)
		{
		// "Back" reopens the friend window and destroys only this panel. Any other name asks the
		// main screen to load that window and destroys the whole friend window object.
		case "Back":
			m_FriendWndControll.Open();
			Destroy(gameObject);
			break;
		default:
			m_FriendWndControll.m_MainScreenControll.LoadNextWnd(NextWnd);
			Destroy(m_FriendWndControll.gameObject);
			break;
		}		
	}
}
