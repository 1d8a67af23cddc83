/*
 * Runs a single-instance window for writing mail to a guild member. Create destroys any previous
 * instance, instantiates the prefab, stores the member, sets the input hints and activates the
 * window. The send button checks the input and then shows either an error dialog or a yes/no
 * confirmation. Choosing yes posts the mail through RequestSendMail, and
 * OnSendGuildMemberMailSuccess shows the result. Error dialogs, the "no" choice, the result dialog
 * and a mask click all destroy the window through CloseSelf.
 */
using UnityEngine;
using TELRELIN.Network;
using TELRELIN.GameData;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class MailEditWnd : UIBase<MailEditWnd>
{
	public UIInput		m_InputTitle;
	public UIInput		m_InputDetail;
	public GameObject	m_SendMailBtn;
	public GameObject   m_MaskBtn;
	private DB_GUILDMEMBER_DATA m_DBMember;
	
	public DB_GUILDMEMBER_DATA DBMember
	{
		get{
			return m_DBMember;
		}
	}

	void Start()
	{
	}
	
	void	InitializeData(DB_GUILDMEMBER_DATA member)
	{
		m_DBMember = member;
		m_InputTitle.defaultText = _GAMEDATA_<uint, _STRINGDATA_>.GetData(7).pString;
		m_InputDetail.defaultText = _GAMEDATA_<uint, _STRINGDATA_>.GetData(8).pString;
		SetListener();
	}
	
	void	SetListener()
	{
		// Plain assignment replaces any earlier click handlers on these buttons.
		UIEventListener.Get( m_SendMailBtn ).onClick	  = OnSendMailBtnClick;
		UIEventListener.Get( m_MaskBtn ).onClick = OnMaskBtnClick;
	}
	
	void	OnSendMailBtnClick(GameObject receivedActive)
	{		
		// A title that is empty or still shows its hint counts as blank. Only a blank title
		// together with a blank body is rejected as empty; any other combination moves on to the
		// filter-word and ban-word checks and then to confirmation.
		if (m_InputTitle.text == m_InputTitle.defaultText || m_InputTitle.text == string.Empty)
		{
			if (m_InputDetail.text == m_InputDetail.defaultText || m_InputDetail.text == string.Empty)
			{
				// Both buttons of this dialog destroy the whole window, discarding anything typed.
				CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(12).pString, CloseSelf, CloseSelf);
			}
			else if (_STRINGDATA_.IsFilterWord(m_InputTitle.text) || _STRINGDATA_.IsFilterWord(m_InputDetail.text))
			{
				CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(40).pString, CloseSelf, CloseSelf);
			}
            else if (_BANDATA_.IsBanWord(m_InputTitle.text) || _BANDATA_.IsBanWord(m_InputDetail.text))
			{
				CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(40).pString, CloseSelf, CloseSelf);
			}
			else
			{
				// String 10 is formatted with the member's name for the confirmation. "Yes" sends
				// the mail, and "no" closes the window.
				CommonAskWnd.CreateCommonYesNoWnd(string.Empty, string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(10).pString, m_DBMember.pName), RequestSendMail, CloseSelf);
			}
		}
		else if (_STRINGDATA_.IsFilterWord(m_InputTitle.text) || _STRINGDATA_.IsFilterWord(m_InputDetail.text))
		{
			CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(40).pString, CloseSelf, CloseSelf);
		}
        else if (_BANDATA_.IsBanWord(m_InputTitle.text) || _BANDATA_.IsBanWord(m_InputDetail.text))
		{
			CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(40).pString, CloseSelf, CloseSelf);
		}
		else
		{
			CommonAskWnd.CreateCommonYesNoWnd(string.Empty, string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(10).pString, m_DBMember.pName), RequestSendMail, CloseSelf);
		}
	}
	
	/// <summary>
	/// Returns true so it can serve as a dialog callback. Unity performs the destroy at the end of
	/// the frame.
	/// </summary>
	bool CloseSelf()
	{
		Destroy(gameObject);
		return true;
	}
	
	void	OnMaskBtnClick(GameObject receivedActive)
	{
		CloseSelf();
	}
	
	bool	RequestSendMail()
	{
		NetworkTask.PostPacket(	new C2M_SendGuildMemberMail(){
									lMemberID = m_DBMember.lUniqueID,
									Receiver = m_DBMember.pName,
									Title = m_InputTitle.text,
									Content = m_InputDetail.text,
								}, this );
		return true;
	}
	
	public void OnSendGuildMemberMailSuccess(bool bSuccess, string Msg)
	{
		if(bSuccess)
		{
			// On success, string 1035 titles the dialog, string 11 is its message and a sound
			// plays. Either button then closes the window.
			CommonAskWnd.CreateCommonAskWnd( _GAMEDATA_<uint, _STRINGDATA_>.GetData(1035).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(11).pString, CloseSelf, CloseSelf );
			NGUITools.PlaySound(GData.dataLoadManager.LoadAsAudioClip("Data/snd912"));
		}
		else
		{
			CommonAskWnd.CreateCommonAskWnd( string.Empty, Msg, CloseSelf, CloseSelf );
		}
	}
	
	public static	MailEditWnd		Create(Transform parentTransform, DB_GUILDMEMBER_DATA member)
	{
		// As with the other windows, a window already open is destroyed at once before the new one
		// is built.
		if(m_Self != null)
		{
			if(m_Self.gameObject != null)
			{
				GameObject.DestroyImmediate(m_Self.gameObject);
			}
			
			m_Self = null;
		}
		
		if(parentTransform == null)
		{
			return m_Self;
		}
		
		GameObject resultObject = Create(
			parentTransform
			, "THSGUIEx/FriendWnd/"
			, typeof(MailEditWnd).Name
			);
		
		if(resultObject != null)
		{
			m_Self = resultObject.GetComponent<MailEditWnd>();
			if(m_Self == null)
			{
				GameObject.Destroy(resultObject);
			}
			else
			{
				// The member data and hints are set before the object is activated.
				m_Self.InitializeData(member);
				resultObject.SetActive(true);
			}
		}

		return m_Self;
	}
}
