/*
 * Drives a guild-creation form with name and introduction inputs and a picture, posts a
 * C2M_CreateGuild packet, and handles the server's reply in CreatGuildResponse. Each step that
 * needs the user's input goes through a CommonAskWnd dialog whose callbacks put m_NowScene back
 * from TIP to GUILD. m_MenuLock is set when creation starts and is cleared only by
 * CreateGuildCancel, CreateGuildFall, CreateSuccess or OnTimeout. While it is set, CreateGuild
 * returns at once, so a second request cannot be started.
 */
using UnityEngine;
using FY;
using FY.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class GuildNewControll : MonoBehaviour {
	
	public UIInput m_GuildName;
	public UIInput m_GuildContect;
	public UISprite m_GuildPic;
	long GuildID;
	
	[HideInInspector]
	public FriendWndControll m_FriendWndControll;
	[HideInInspector]
	public GuildControll m_GuildControll;
	
	private bool m_MenuLock;
	
	
	private uint m_CurrentGuildPic;
    /// <summary>
    /// Setting this also updates m_GuildPic, which must be assigned. The sprite name is the number
    /// zero-padded to four digits, so 7 becomes "0007".
    /// </summary>
    public uint CurrentGuildPic
    {
        get { return m_CurrentGuildPic; }
        set
        {
            m_CurrentGuildPic = value;
            m_GuildPic.spriteName = m_CurrentGuildPic.ToString("D4");
        }
    }
	
	public enum Scene
	{
		GUILD = 0,		//主场景
		TIP,			//弹窗口
	}
	
	public Scene m_NowScene;
	
	
	public void ChangeScene(string NextWnd)
	{
		switch(m_NowScene)
		{
			case Scene.GUILD:
				
				break;
			case Scene.TIP:
				
				break;
		}
	}
	
	public void TouchBack()
	{
		switch(m_NowScene)
		{
			case Scene.GUILD:
				
				break;
			case Scene.TIP:
		
				
				break;
		}
	}
	
	public void Open()
	{
		m_NowScene = Scene.GUILD;
		m_GuildName.defaultText = _GAMEDATA_<uint,_STRINGDATA_>.GetData((uint)StringID.STRID_GUILD_NAME).pString;
		// The value 30 fills the first placeholder of the localized tip text.
		string ContectName = string.Format(_GAMEDATA_<uint,_STRINGDATA_>.GetData((uint)StringID.STRID_GUILD_CONTECT_TIP).pString,30);
		// The input hint is two localized strings joined by one space.
		m_GuildContect.defaultText = string.Format("{0} {1}",_GAMEDATA_<uint,_STRINGDATA_>.GetData((uint)StringID.STRID_ACHIENT_SUBTEXT).pString,ContectName);
	}
	
	private void Leave(string NextWnd)
	{
		if(m_MenuLock)
		{
			return;
		}
		
		m_MenuLock = true;
	}

    private void Back()
    {
        if (m_NowScene == Scene.GUILD)
        {
			// The form counts as untouched only when both fields are empty or still show their
			// placeholder. In that case it closes without asking.
			if((m_GuildName.text == m_GuildName.defaultText || 
				m_GuildName.text == string.Empty) && 
					(m_GuildContect.text == m_GuildContect.defaultText ||
					m_GuildContect.text == string.Empty))
			{
                transform.parent.GetComponent<GuildListControll>().NewGuildClose();
			}
			else
			{
		        // There are unsaved edits, so the user is asked before they are thrown away.
		        m_NowScene = Scene.TIP;
                CommonAskWnd.CreateCommonYesNoWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)StringID.StrId_noticeyes).pString,
			        _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)StringID.STRID_GUILD_BACKTIP).pString, 
                    (CommonAskWnd.Func)this.LeaveEditMailOK, (CommonAskWnd.Func)this.LeaveEditMailCacnel);
			}
        }
        else
        {
            // A dialog is already showing, so the form closes directly.
            transform.parent.GetComponent<GuildListControll>().NewGuildClose();
        }
    }

    /// <summary>
    /// The "yes" answer of the discard prompt throws the edits away and closes the form.
    /// </summary>
    private bool LeaveEditMailOK()
    {
        m_NowScene = Scene.GUILD;
        transform.parent.GetComponent<GuildListControll>().NewGuildClose();
        return true;
    }

    private bool LeaveEditMailCacnel()
    {
        m_NowScene = Scene.GUILD;
        return true;
    }

	private void CreateGuild()
	{
		if(m_MenuLock)
		{
			return;
		}
		
		// The lock is set before validation. Every rejection below therefore uses CreateGuildFall
		// for both buttons, which clears the lock again.
		m_MenuLock = true;
		
		// Unlike Back, this rejects the input if either field is empty or still holds its
		// placeholder.
		if(m_GuildName.text == m_GuildName.defaultText || m_GuildName.text == string.Empty
			|| m_GuildContect.text == m_GuildContect.defaultText || m_GuildContect.text == string.Empty)
		{
			m_NowScene = Scene.TIP;
			
			CommonAskWnd.CreateCommonAskWnd(string.Empty,
				_GAMEDATA_<uint,_STRINGDATA_>.GetData((uint)StringID.STRID_GUILD_TIP).pString,
				(CommonAskWnd.Func)this.CreateGuildFall,(CommonAskWnd.Func)this.CreateGuildFall);
			
			return;
		}
		
		// The filter-word check runs before the ban-word check. Each failure shows its own
		// message.
		if(_STRINGDATA_.IsFilterWord(m_GuildName.text) 
			|| _STRINGDATA_.IsFilterWord(m_GuildContect.text) )
		{
			m_NowScene = Scene.TIP;
			
			CommonAskWnd.CreateCommonAskWnd(string.Empty,
				_GAMEDATA_<uint,_STRINGDATA_>.GetData((uint)StringID.STRID_STRING_MEG_FILTER_FALSE).pString,
				(CommonAskWnd.Func)this.CreateGuildFall,(CommonAskWnd.Func)this.CreateGuildFall);
			return;
		}
		
		if(_BANDATA_.IsBanWord(m_GuildName.text) 
			|| _BANDATA_.IsBanWord(m_GuildContect.text) )
		{
			m_NowScene = Scene.TIP;
			
			CommonAskWnd.CreateCommonAskWnd(string.Empty,
				_GAMEDATA_<uint,_STRINGDATA_>.GetData((uint)StringID.STRID_G_TIP_INPUT_ERRORCHAR).pString,
				(CommonAskWnd.Func)this.CreateGuildFall,(CommonAskWnd.Func)this.CreateGuildFall);
			return;
		}
		
		m_NowScene = Scene.TIP;
		
		// The confirmation text puts the entered guild name into the localized template.
		CommonAskWnd.CreateCommonYesNoWnd(string.Empty,
			string.Format(_GAMEDATA_<uint,_STRINGDATA_>.GetData((uint)StringID.STRID_GUILD_CREATETIP).pString,m_GuildName.text),
			(CommonAskWnd.Func)this.CreateGuildOK,(CommonAskWnd.Func)this.CreateGuildCancel);
	}
	
	/// <summary>
	/// The lock stays set after the packet is posted. It is released by the reply's dialog or by
	/// OnTimeout.
	/// </summary>
	private bool CreateGuildOK()
	{
		m_NowScene = Scene.GUILD;
		C2M_CreateGuild createProtocol = new C2M_CreateGuild();
		createProtocol.pGuildName = m_GuildName.text;
		createProtocol.pGuildIntroduction =  m_GuildContect.text;
		createProtocol.uGuildPic = CurrentGuildPic;
		TELRELIN.NetworkTasks.NetworkTask.PostPacket(createProtocol, this);
		return true;
	}
	private bool CreateGuildCancel()
	{
		m_NowScene = Scene.GUILD;
		m_MenuLock = false;
		return true;
	}
	
	public void CreatGuildResponse(byte cResult, DB_GUILD_DATA Guild)
	{
		// The message is looked up before branching. A result code not handled in
		// GetCreateGuildResponseMessage gives an empty message.
		string message = GetCreateGuildResponseMessage(cResult);
		//成功创立
		if(cResult == (byte)CreateGuildResult.CreateResult_Success)
		{
			GuildID = Guild.lUniqueID;
			m_NowScene = Scene.TIP;
			CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint,_STRINGDATA_>.GetData((uint)StringID.StrId_GuildConfirmNotice).pString,
				message,(CommonAskWnd.Func)this.CreateSuccess,(CommonAskWnd.Func)this.CreateSuccess);
			
			// 消费
			//货币数量
			long Money = _GAMEDATA_<uint,_PRICEDATA_>.GetData((uint)PriceEnum.FreeCoin).Money;
			
			GData.PlayerParams.m_lMoney -= Money;
			
			//刷新主场景
			transform.parent.parent.parent.GetComponent<MainScreenControll>().UpdatePlayer();
			//播放音效
			NGUITools.PlaySound(GData.dataLoadManager.LoadAsAudioClip("Data/snd912"));
		}
		else
		{
			m_NowScene = Scene.TIP;
			CommonAskWnd.CreateCommonAskWnd(string.Empty,
				message,(CommonAskWnd.Func)this.CreateGuildFall,(CommonAskWnd.Func)this.CreateGuildFall);
		}
	}
	
	private bool CreateSuccess()
    {
        // This destroys the parent panel that contains this form. Unity defers Destroy until the
        // end of the frame, so the transform.parent lookups below still resolve.
        Destroy(transform.parent.gameObject);
        m_NowScene = Scene.GUILD;
        m_MenuLock = false;
        // After the panel is removed, the friend window is asked to show its guild list.
        transform.parent.parent.GetComponent<FriendWndControll>().GuildList();

        return true;
    }
	
	private bool CreateGuildFall()
	{
		m_NowScene = Scene.GUILD;
		m_MenuLock = false;
		return true;	
	}
	
	/// <summary>
	/// Releasing the lock here lets the user try again when no reply arrives.
	/// </summary>
	void OnTimeout()
	{
		m_MenuLock = false;
	}
	
	/// <summary>
	/// Three result codes map to localized texts, and any other code maps to an empty string.
	/// </summary>
	private string GetCreateGuildResponseMessage(byte cResult)
	{
		switch(cResult)
		{
			case (byte)CreateGuildResult.CreateResult_Success:
					return _GAMEDATA_<uint,_STRINGDATA_>.GetData((uint)StringID.STRID_GUILD_CREATESUCCESS).pString;
			case (byte)CreateGuildResult.CreateResult_NeedGuildLv:
					return _GAMEDATA_<uint,_STRINGDATA_>.GetData((uint)StringID.STRID_GUILD_CREATEEROR01).pString;
			case (byte)CreateGuildResult.CreateResult_NeenMoreMoney:
					return _GAMEDATA_<uint,_STRINGDATA_>.GetData((uint)StringID.STRID_GUILD_CREATEEROR02).pString;
			default:
					return string.Empty;
		}
	}
	
}
