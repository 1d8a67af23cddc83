/*
 * Shows one guild in a list row: its name, a level computed from guild experience, its member
 * count, its leader and a numbered emblem sprite. When the row is clicked, OnClick passes the
 * guild and the row to whatever m_ClickFunc the owner has assigned.
 */
using UnityEngine;
using FY;
using FY.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;


public class GuildSet : MonoBehaviour {
	
	public UILabel m_GuildName;
	public UILabel m_GuildLevel;
	public UILabel m_GuildNum;
	public UILabel m_GuildLeader;
	public UISprite m_GuildPic;
	public UILabel m_IsApplyNow;
    
    public delegate void Click(DB_GUILD_DATA Guild,GuildSet NowGuild);
    public Click m_ClickFunc;

    public DB_GUILD_DATA m_Guild;
	[HideInInspector]
	public long GuildID;
	
	/// <summary>
	/// Static, so the atlas is loaded by the first SetData call and then shared by every row.
	/// </summary>
	private static UIAtlas m_TypeAtlas = null;
	
	public void SetData(DB_GUILD_DATA Guild)
	{
        if (Guild == null)
			return;
        m_Guild = Guild;
		m_GuildName.text = Guild.pName;
        m_GuildLevel.text = string.Format("Lv{0}", _EXPDATA_.g_GuildExp.FindLevel(Guild.lExp).ToString());
		m_GuildNum.text = _GAMEDATA_<uint,_STRINGDATA_>.GetData((uint)StringID.STRID_GUILD_PEOPLE).pString + Guild.uMemberNumber.ToString();
        m_GuildLeader.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)StringID.STRID_GUILD_LEADER).pString + Guild.pLeaderNmae.ToString();
        GuildID = Guild.lUniqueID;
        if (m_GuildPic != null && Guild.uPic > 0)
        {
            // The sprite name is the picture number padded to four digits, for example uPic 7
            // becomes "0007". A value of 0 keeps the existing sprite.
            m_GuildPic.spriteName = Guild.uPic.ToString("D4");
        }
		
		if(m_TypeAtlas == null)
		{
			m_TypeAtlas = GData.dataLoadManager.LoadObject("Atlas/atlas2").GetComponent<UIAtlas>();
		}
		
	}
	
	private void OnClick()
    {
        // Does nothing until SetData has stored a guild and a handler has been set.
        if (m_ClickFunc != null && m_Guild != null)
        {
            m_ClickFunc(m_Guild, this);
        }

    }
	
	
}
