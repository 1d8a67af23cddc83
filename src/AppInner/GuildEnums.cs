// Guild role, command and result codes: the byte values that the guild messages carry in cType / cResult.
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	/// <summary>DB_GUILDMEMBER_DATA.cType: a member's rank (GuildControll.GetMemberRankName names 1..4; 0 waits for adoption, 5 is in no guild).</summary>
	public enum EnumGuildUserRole : byte
	{
		gurManager = 2,		// 管理员
		gurAdvisor = 3,		// 副会长
		gurLeader = 4,		// 会长
	}

	/// <summary>C2M_EditGuildCompetence.cType: the rank the leader gives a member (same values as EnumGuildUserRole).</summary>
	public enum EnumGuildComType : byte
	{
		gctFormalMember = 1,
		gctManager = 2,
		gctAdvisor = 3,
		gctPresident = 4,
	}

	/// <summary>M2C_EditGuildMember / M2C_EditGuildCometence.cResult.</summary>
	public enum EnumGuildResult : byte
	{
		grOK = 0,
		grRefuse = 1,
		grNotExist = 2,
		grNotExistRole = 3,
		grNoAccess = 4,
		grInvalidTitle = 5,
	}

	/// <summary>M2C_KickMember.cResult.</summary>
	public enum EnumOptResult_Guild_KICKMEMBER : byte
	{
		grkOK = 0,
		grkRefuse = 1,
		grkNoAccess = 2,
		grkNotExist = 3,
		grkNotExistGuild = 4,
	}

	/// <summary>M2C_CreateGuild.cResult.</summary>
	public enum CreateGuildResult : byte
	{
		CreateResult_Success = 0,
		CreateResult_NeedGuildLv = 1,
		CreateResult_NeenMoreMoney = 2,
	}

	/// <summary>M2C_PostGuildMsg.cResult.</summary>
	public enum PostGuildMsgResult : byte
	{
		Successrlt = 0,
		HaveNoGuildrlt = 1,
		PowerrltFalse = 2,
	}
}
