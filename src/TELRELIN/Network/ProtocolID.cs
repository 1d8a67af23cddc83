// Generated from the callers: message IDs and the classes that carry them.
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	/// <summary>
	/// Message IDs (written as int32 first in every message). A request C2M_X and its reply M2C_X share the ID X;
	/// one-way messages have an ID named after their class (A2C_*, C2A_*, M2C_MapLogin...). The comment names the classes;
	/// ProtocolBase.Create(id) gives the request class, ProtocolBase.CreateReply(id) the reply class.
	/// </summary>
	public enum ProtocolID
	{
		None = 0,
		A2C_CreateAccount,
		A2C_CreateCharacter,	// A2C_CreateCharacter
		A2C_EntryWorld,	// A2C_EntryWorld
		A2C_InputContinueCode,	// A2C_InputContinueCode
		A2C_Login,
		A2C_Maintenance,
		A2C_NameRepeat,	// A2C_NameRepeat
		A2C_Note,	// A2C_Note
		A2C_ResponseContinueCode,
		A2C_ResponseVerifyToken,
		A2C_ServerList,
		C2A_CheckContinueCode,	// C2A_CheckContinueCode
		C2A_CreateCharacter,	// C2A_CreateCharacter
		C2A_InputContinueCode,	// C2A_InputContinueCode
		C2A_Login,	// C2A_Login
		C2A_NameRepeat,	// C2A_NameRepeat
		C2A_NotifyToken,	// C2A_NotifyToken
		C2M_MapLogin,	// C2M_MapLogin
		C2M_PVPFinish,	// C2M_PVPFinish
		C2M_Reconnect,	// C2M_Reconnect
		M2C_MapLogin,	// M2C_MapLogin
		M2C_PVPFinish,	// M2C_PVPFinish
		M2C_Reconnect,	// M2C_Reconnect
		M2C_Reload,	// M2C_Reload
		CMD_Disconnect,	// CMD_Disconnect
		AccountLock,	// C2M_AccountLock, M2C_AccountLock
		AchievementChange,
		Achievements,	// C2M_Achievement, M2C_Achievements
		AddExplore,	// C2M_AddExplore
		AddFriendApply,	// C2M_AddFriendApply, M2C_AddFriendApply
		AdoptGuildApply,	// C2M_AdoptGuildApply, M2C_AdoptGuildApply
		AdventurerBook,	// C2M_RequestInitAdventurerBook, M2C_UpdateAdventurerBook
		AwardRecord,	// C2M_AwardRecord, M2C_AwardReocrd
		BattleFinish,
		BattleGetAdventurer,
		BattleReborn,	// C2M_BattleReborn, M2C_BattleReborn
		BattleResult,	// C2M_BattleResult, M2C_BattleResult
		BuyGuildShop,	// C2M_BuyGuildShop, M2C_BuyGuildShop
		BuyItemShop,	// C2M_BuyItemShop, M2C_BuyItemShop
		CheckAdd,	// C2M_CheckAdd, M2C_CheckAdd
		CheckIfPurchaseFinishedForCN,	// C2M_CheckIfPurchaseFinishedForCN, M2C_CheckIfPurchaseFinishedForCN
		CombineHero,	// C2M_CombineHero, M2C_CombineHero
		CreateBattle,	// C2M_CreateBattle, M2C_CreateBattle
		CreateGuild,	// C2M_CreateGuild, M2C_CreateGuild
		CrystalChange,	// C2M_CrystalChange, M2C_CrystalChange
		DelFriend,	// C2M_DelFriend, M2C_DelFriend
		DelMail,	// C2M_DelMail, M2C_DelMail
		DeleteGuildMsg,	// C2M_DeleteGuildMsg, M2C_DeleteGuildMsg
		DeletePostGuildMsg,	// C2M_DeletePostGuildMsg, M2C_DeletePostGuildMsg
		DepositedIAB,	// M2C_DepositedIAB
		DismissGuild,	// C2M_DismissGuild, M2C_DismissGuild
		DrawCard,	// C2M_DrawCard, M2C_DrawCard
		EditGuild,	// C2M_EditGuild, M2C_EditGuild
		EditGuildCompetence,	// C2M_EditGuildCompetence, M2C_EditGuildCometence
		EditGuildMember,	// C2M_EditGuildMember, M2C_EditGuildMember
		EnergyResume,	// C2M_EnergyResume, M2C_EnergyResume
		ExploreAcce,	// M2C_ExploreAcce
		ExploreCancel,	// M2C_ExploreCancel
		ExploreResume,
		FastGet,	// C2M_FastGet, M2C_FastGet
		FenceExpand,	// C2M_FenceExpand, M2C_FenceExpand
		FindGuild,	// C2M_FindGuild, M2C_FindGuild
		FinishTutorial,	// C2M_FinishTutorial, M2C_FinishTutorial
		FriendExpand,	// C2M_FriendExpand, M2C_FriendExpand
		FriendIDSearch,	// C2M_FriendIDSearch, M2C_FriendIDSearch
		GetAchievementBonus,	// C2M_GetAchievementBonus, M2C_GetAchievementBonus
		GetActivity,	// C2M_GetActivity, M2C_GetActivity
		GetActivityRankAward,	// M2C_GetActivityRankAward
		GetActivityRankData,	// C2M_GetActivityRankData, M2C_GetActivityRankData
		GetApply,	// C2M_GetApply, M2C_GetApply
		GetAward,	// C2M_GetAward, M2C_GetAward
		GetCheckFriend,	// C2M_GetCheckFriend, M2C_GetCheckFriend
		GetExploreResult,	// C2M_GetExploreResult, M2C_GetExploreResult
		GetExploreTreasure,	// C2M_GetExploreTreasure, M2C_GetExploreTreasure
		GetFriend,	// C2M_GetFriend, M2C_GetFriend
		GetGuildMsg,	// C2M_GetGuildMsg, M2C_GetGuildMsg
		GetGuildShop,	// C2M_GetGuildShop, M2C_GetGuildShop
		GetItemShop,	// C2M_GetItemShop, M2C_GetItemShop
		GetMailItem,	// C2M_GetMailItem, M2C_GetMailItem
		GetMember,	// C2M_GetMember, M2C_GetMember
		GetNotifyData,	// C2M_GetNotifyData, M2C_GetNotifyData
		GetPostGuildMsg,	// C2M_GetPostGuildMsg, M2C_GetPostGuildMsg
		GetRank,	// C2M_GetRank, M2C_GetRank
		GetRivals,	// C2M_GetRivals, M2C_GetRivals
		GetSelfPVP,	// C2M_GetSelfPVP, M2C_GetSelfPVP
		GetStory,	// M2C_GetStory
		GetVItemForCardNo,	// C2M_GetVItemForCardNo, M2C_GetVItemForCardNo
		GetWorldBossAward,	// C2M_GetWorldBossAward, M2C_GetWorldBossAward
		GetWorldBossRank,	// M2C_GetWorldBossRank
		GettAdventurerBookBonus,	// M2C_GettAdventurerBookBonus
		GiftToHero,	// C2M_GiftToHero, M2C_GiftToHero
		Government,	// C2M_Government, M2C_Government
		GuildApply,	// C2M_GuildApply, M2C_GuildApply
		GuildApplyCheck,
		GuildContribution,	// C2M_GuildContribution, M2C_GuildContribution
		GuildDelete,
		GuildLevelUp,
		HeroExplore,	// C2M_HeroExplore, M2C_HeroExplore
		Heros,	// M2C_Heros
		InAppBilling,	// C2M_InAppBilling, M2C_InAppBilling
		InputInviteCode,	// C2M_InputInviteCode
		IsGuildMember,	// C2M_IsGuildMember, M2C_IsGuildMember
		ItemChange,	// C2M_ItemChange, M2C_ItemChange
		ItemExpand,	// C2M_ItemExpand, M2C_ItemExpand
		Items,	// M2C_Items
		KickMember,	// C2M_KickMember, M2C_KickMember
		LeaveGuild,	// C2M_LeaveGuild, M2C_LeaveGuild
		LockFriend,	// C2M_LockFriend, M2C_LockFriend
		LockHero,	// C2M_LockHero, M2C_LockHero
		LockMail,	// C2M_LockMail, M2C_LockMail
		MKCheck,	// C2M_MKCheck, M2C_MKCheck
		MONTHLOGIN,	// C2M_MONTHLOGIN, M2C_MONTHLOGIN
		MasterChange,
		MemberEditTitle,
		MemberTypeSet,
		ModifyFlag,	// C2M_ModifyFlag, M2C_ModifyFlag
		Note,	// M2C_Note
		NothingToDo,	// C2M_NothingToDo
		PVPAward,	// C2M_PVPAward, M2C_PVPAward
		PVPRecord,	// C2M_PVPRecord, M2C_PVPRecord
		PVPTeam,	// C2M_PVPTeam, M2C_PVPTeam
		PeculiarityChange,
		PlayerMail,	// C2M_PlayerMail, M2C_PlayerMail
		PointRecord,	// C2M_PointRecord, M2C_PointRecord
		PostGuildMsg,	// C2M_PostGuildMsg, M2C_PostGuildMsg
		ProduceContinueCode,	// C2M_ProduceContinueCode, M2C_ProduceContinueCode
		QuickBattle,	// C2M_QuickBattle
		RankUpHero,	// C2M_RankUpHero, M2C_RankUpHero
		ReadMail,	// C2M_ReadMail, M2C_ReadMail
		ReciveEnergy,	// C2M_ReciveEnergy, M2C_ReciveEnergy
		ReciveEnergys,	// C2M_ReciveEnergys, M2C_ReciveEnergys
		RefreshItemList,	// C2M_RefreshItemList, M2C_RefreshItemList
		RejectGuildApply,	// C2M_RejectGuildApply, M2C_RejectGuildApply
		RequestFriendInfo,	// M2C_RequestFriendInfo
		RequestGuildBossList,	// C2M_RequestGuildBossList, M2C_RequestGuildBossList
		RequestMate,	// C2M_RequestMate, M2C_RequestMate
		RequestMember,	// M2C_RequestMember
		RequestOpenGuildBoss,	// C2M_RequestOpenGuildBoss, M2C_RequestOpenGuildBoss
		Resources,	// M2C_Resources
		SaveAward,	// C2M_SaveAward, M2C_SaveAward
		SaveStory,	// M2C_SaveStory
		SelfData,	// C2M_RequestSelfData, M2C_SelfData
		SelfMember,	// C2M_SelfMember
		SellItem,	// C2M_SellItem, M2C_SellItem
		SendEnergy,	// C2M_SendEnergy, M2C_SendEnergy
		SendEnergys,	// C2M_SendEnergys, M2C_SendEnergys
		SendEnergysRealtime,	// C2M_SellHeros, M2C_SellHeros
		SendGuildMemberMail,	// C2M_SendGuildMemberMail
		SendMail,	// C2M_SendMail, M2C_SendMail
		SkillCombine,
		SkillDelet,
		TalkToHero,	// C2M_TalkToHero, M2C_TalkToHero
		Team,	// C2M_Team, M2C_Team
		Teams,	// C2M_Teams, M2C_Teams
		TutorialDraw,	// C2M_TutorialDraw
		UPdateFriendNumber,	// C2M_UpdateFriendNumber, M2C_UPdateFriendNumber
		UpdateAchievement,	// M2C_UpdateAchievement
		UpdateGuildBossRecord,	// M2C_UpdateGuildBossRecord
		UpdateItemChange,	// C2M_UpdateItemChange, M2C_UpdateItemChange
		UpdateMessage,	// M2C_UpdateMessage
		UpdatePoint,	// M2C_UpdatePoint
		UpdateWorldBoss,	// M2C_UpdateWorldBoss
		UseItem,	// C2M_UseItem, M2C_UseItem
		WorldBossResume,	// M2C_WorldBossResume
		WorshipMember,	// C2M_WorshipMember, M2C_WorshipMember
		A2C_ResponseToContinueCode = A2C_ResponseContinueCode,	// TitleTask's name for it
	}

	public enum AWARDRECORD_TYPE : byte
	{
		MONTHLOGIN = 14,	// the month login award record (DB_AWARD_RECORD.AwardType), as SetWndControll looks it up
	}
}
