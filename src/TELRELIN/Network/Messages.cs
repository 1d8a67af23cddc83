// Generated from the callers: every request (C2M_/C2A_/CMD_) and reply (M2C_/A2C_) message; fields in wire order.
using System;
using System.Collections.Generic;

namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public partial class A2C_CreateCharacter : ProtocolBase
	{
		/// <summary>
		/// Sent back from the account side with only the account string. C2A_CreateCharacter
		/// carries a field of the same name and type, pAccount, beside the name, type and servant
		/// bytes.
		/// </summary>
		public A2C_CreateCharacter() : base(ProtocolID.A2C_CreateCharacter) { }
		public string pAccount;
	}

	public partial class A2C_EntryWorld : ProtocolBase
	{
		/// <summary>
		/// Brings a second server's address as pIP plus wPort, together with login_id, pInviteID
		/// and pVerify. C2M_MapLogin has fields of the same three kinds (login_id, invite_id,
		/// verify), so one reply holds everything that request needs except the account and the
		/// notify token.
		/// </summary>
		public A2C_EntryWorld() : base(ProtocolID.A2C_EntryWorld) { }
		public long server_time;
		/// <summary>
		/// A ushort holds 0 to 65535, which is exactly the range of a port number, so no port value
		/// can overflow here.
		/// </summary>
		public ushort wPort;
		public string pIP;
		public long login_id;
		public string pInviteID;
		public string pVerify;
	}

	public partial class A2C_InputContinueCode : ProtocolBase
	{
		/// <summary>
		/// Returns the Account and ContinueID pair. C2A_CheckContinueCode sends back a pair with
		/// the same two names and types, in the same order.
		/// </summary>
		public A2C_InputContinueCode() : base(ProtocolID.A2C_InputContinueCode) { }
		public string Account;
		public string ContinueID;
	}

	public partial class A2C_NameRepeat : ProtocolBase
	{
		public A2C_NameRepeat() : base(ProtocolID.A2C_NameRepeat) { }
		public bool bIsRepeat;
	}

	public partial class A2C_Note : ProtocolBase
	{
		/// <summary>
		/// Has the same first two fields as M2C_Note, uNoteID and then Params. M2C_Note adds
		/// bShowTitle after them, so code that reads both kinds can share the ID and parameter
		/// handling.
		/// </summary>
		public A2C_Note() : base(ProtocolID.A2C_Note) { }
		public uint uNoteID;
		/// <summary>
		/// An array field that is never assigned stays null, so a reader should treat a null Params
		/// the same as an empty one.
		/// </summary>
		public string[] Params;
	}

	public partial class C2A_CheckContinueCode : ProtocolBase
	{
		public C2A_CheckContinueCode() : base(ProtocolID.C2A_CheckContinueCode) { }
		public string Account;
		public string ContinueID;
	}

	public partial class C2A_CreateCharacter : ProtocolBase
	{
		/// <summary>
		/// cType and cServant are single bytes, so only 0 to 255 fit. M2C_SelfData returns cType
		/// and cServant as bytes of the same width, which lets a value chosen here come back
		/// unchanged.
		/// </summary>
		public C2A_CreateCharacter() : base(ProtocolID.C2A_CreateCharacter) { }
		public string pName;
		public byte cType;
		public byte cServant;
		public string pAccount;
		/// <summary>
		/// A uint of the same name as C2A_Login.uVersion; both account requests carry the client's
		/// version number in this field.
		/// </summary>
		public uint uVersion;
	}

	public partial class C2A_InputContinueCode : ProtocolBase
	{
		public C2A_InputContinueCode() : base(ProtocolID.C2A_InputContinueCode) { }
		public string ContinueID;
		public string Password;
	}

	public partial class C2A_Login : ProtocolBase
	{
		public C2A_Login() : base(ProtocolID.C2A_Login) { }
		public string pAccount;
		public uint uVersion;
	}

	public partial class C2A_NameRepeat : ProtocolBase
	{
		public C2A_NameRepeat() : base(ProtocolID.C2A_NameRepeat) { }
		public string pName;
	}

	public partial class C2A_NotifyToken : ProtocolBase
	{
		/// <summary>
		/// Used in two ways: as a message of its own under its own ID, and whole, as the
		/// notify_token field inside C2M_MapLogin.
		/// </summary>
		public C2A_NotifyToken() : base(ProtocolID.C2A_NotifyToken) { }
		public string token;
	}

	public partial class C2M_AccountLock : ProtocolBase
	{
		/// <summary>
		/// Request and reply are both built with ProtocolID.AccountLock. The reply,
		/// M2C_AccountLock, repeats cLockType and swaps the pLockID string for a pResult string.
		/// </summary>
		public C2M_AccountLock() : base(ProtocolID.AccountLock) { }
		public byte cLockType;
		public string pLockID;
	}

	public partial class C2M_Achievement : ProtocolBase
	{
		/// <summary>
		/// Has no fields, so the ID alone is the request. It is built with ProtocolID.Achievements,
		/// the same ID as M2C_Achievements, which returns the DB_ACHIEVEMENT_DATA array.
		/// </summary>
		public C2M_Achievement() : base(ProtocolID.Achievements) { }
	}

	public partial class C2M_AddExplore : ProtocolBase
	{
		public C2M_AddExplore() : base(ProtocolID.AddExplore) { }
		public uint ExploreMapID;
	}

	public partial class C2M_AddFriendApply : ProtocolBase
	{
		/// <summary>
		/// Carries the invitee's ID together with the inviter's ID, name, leader (a long) and
		/// level. invite_level is a byte, so levels above 255 cannot be sent in it.
		/// </summary>
		public C2M_AddFriendApply() : base(ProtocolID.AddFriendApply) { }
		public string invitee_id;
		public string invite_id;
		public string invite_name;
		public long invite_leader;
		public byte invite_level;
	}

	public partial class C2M_AdoptGuildApply : ProtocolBase
	{
		public C2M_AdoptGuildApply() : base(ProtocolID.AdoptGuildApply) { }
		public long lMemberID;
	}

	public partial class C2M_AwardRecord : ProtocolBase
	{
		public C2M_AwardRecord() : base(ProtocolID.AwardRecord) { }
	}

	public partial class C2M_BattleReborn : ProtocolBase
	{
		/// <summary>
		/// order_count is a short (-32768 to 32767). The reply, M2C_BattleReborn, returns an
		/// embedded M2C_UpdatePoint together with a short ticket.
		/// </summary>
		public C2M_BattleReborn() : base(ProtocolID.BattleReborn) { }
		public short order_count;
	}

	public partial class C2M_BattleResult : ProtocolBase
	{
		/// <summary>
		/// orders is a short array whose length is the order count. SerialNum and SerialPW go with
		/// it, and the reply M2C_BattleResult carries a SerialNumber string back.
		/// </summary>
		public C2M_BattleResult() : base(ProtocolID.BattleResult) { }
		public short[] orders;
		public string SerialNum;
		public string SerialPW;
	}

	public partial class C2M_BuyGuildShop : ProtocolBase
	{
		public C2M_BuyGuildShop() : base(ProtocolID.BuyGuildShop) { }
		public long lGuildShopID;
	}

	public partial class C2M_BuyItemShop : ProtocolBase
	{
		public C2M_BuyItemShop() : base(ProtocolID.BuyItemShop) { }
		public long ItemShopUID;
	}

	public partial class C2M_CheckAdd : ProtocolBase
	{
		/// <summary>
		/// IsAgree is repeated in M2C_CheckAdd, which adds IsAdd and the friend's
		/// M2C_DB_FRIEND_DATA.
		/// </summary>
		public C2M_CheckAdd() : base(ProtocolID.CheckAdd) { }
		public string UserID;
		public string UserName;
		public string FriendID;
		public string FriendName;
		public bool IsAgree;
	}

	public partial class C2M_CheckIfPurchaseFinishedForCN : ProtocolBase
	{
		/// <summary>
		/// Names the purchase by tradeNo under the player's lLoginID. The reply comes under the
		/// same ID and carries a points block, a pDeposited string array and lVipTime.
		/// </summary>
		public C2M_CheckIfPurchaseFinishedForCN() : base(ProtocolID.CheckIfPurchaseFinishedForCN) { }
		public long lLoginID;
		public string tradeNo;
	}

	public partial class C2M_CombineHero : ProtocolBase
	{
		/// <summary>
		/// Both Eater and Foods are long IDs. The reply returns Eater as a full DB_HERO_DATA, hands
		/// Foods back as IDs only, and adds Money.
		/// </summary>
		public C2M_CombineHero() : base(ProtocolID.CombineHero) { }
		public long Eater;
		public long[] Foods;
	}

	public partial class C2M_CreateBattle : ProtocolBase
	{
		/// <summary>
		/// One request shape serves several kinds of battle: point, invite, PVP attack team with
		/// rival, team index and guild boss. A field left unset stays at its default, which is 0
		/// for the numbers and null for the string and the array.
		/// </summary>
		public C2M_CreateBattle() : base(ProtocolID.CreateBattle) { }
		public uint uPoint;
		public string pInvite;
		public DB_HERO_DATA[] PVPAtkTeam;
		public DB_PVP_DATA Rival;
		public int nTeam;
		public long lGuildBossID;
	}

	public partial class C2M_CreateGuild : ProtocolBase
	{
		public C2M_CreateGuild() : base(ProtocolID.CreateGuild) { }
		public string pGuildName;
		public string pGuildIntroduction;
		public uint uGuildPic;
	}

	public partial class C2M_CrystalChange : ProtocolBase
	{
		/// <summary>
		/// Both fields are ints here, but the reply's nNewIndex is a byte, so an index above 255
		/// cannot come back in the same form it was sent.
		/// </summary>
		public C2M_CrystalChange() : base(ProtocolID.CrystalChange) { }
		public int nIndex;
		public int nConTimes;
	}

	public partial class C2M_DelFriend : ProtocolBase
	{
		public C2M_DelFriend() : base(ProtocolID.DelFriend) { }
		public string pUserID;
		public string pFriendID;
	}

	public partial class C2M_DelMail : ProtocolBase
	{
		public C2M_DelMail() : base(ProtocolID.DelMail) { }
		public long UniqID;
	}

	public partial class C2M_DeleteGuildMsg : ProtocolBase
	{
		public C2M_DeleteGuildMsg() : base(ProtocolID.DeleteGuildMsg) { }
		public long lGuildID;
		public long lUniqID;
	}

	public partial class C2M_DeletePostGuildMsg : ProtocolBase
	{
		public C2M_DeletePostGuildMsg() : base(ProtocolID.DeletePostGuildMsg) { }
		public long lPostID;
		public long lUniqID;
	}

	public partial class C2M_DismissGuild : ProtocolBase
	{
		public C2M_DismissGuild() : base(ProtocolID.DismissGuild) { }
		public long lGuildID;
	}

	public partial class C2M_DrawCard : ProtocolBase
	{
		/// <summary>
		/// DrawType is an int, and M2C_DrawCard repeats it, so a reply shows which kind of draw it
		/// answers. The reply also carries the drawn heroes and items.
		/// </summary>
		public C2M_DrawCard() : base(ProtocolID.DrawCard) { }
		public int DrawType;
		public bool IsUseItem;
	}

	public partial class C2M_EditGuild : ProtocolBase
	{
		public C2M_EditGuild() : base(ProtocolID.EditGuild) { }
		public DB_GUILD_DATA Guild;
	}

	public partial class C2M_EditGuildCompetence : ProtocolBase
	{
		public C2M_EditGuildCompetence() : base(ProtocolID.EditGuildCompetence) { }
		/// <summary>
		/// A byte selector goes with a long target ID; the reply, M2C_EditGuildCometence, returns
		/// the guild and the full member list.
		/// </summary>
		public byte cType;
		public long lTargetID;
	}

	public partial class C2M_EditGuildMember : ProtocolBase
	{
		public C2M_EditGuildMember() : base(ProtocolID.EditGuildMember) { }
		public DB_GUILDMEMBER_DATA member;
	}

	public partial class C2M_EnergyResume : ProtocolBase
	{
		public C2M_EnergyResume() : base(ProtocolID.EnergyResume) { }
	}

	public partial class C2M_FastGet : ProtocolBase
	{
		/// <summary>
		/// Sends two uint arrays of award IDs. M2C_FastGet returns arrays with the same two names
		/// and types beside the reward totals, so a reply can be matched to the awards that were
		/// asked for.
		/// </summary>
		public C2M_FastGet() : base(ProtocolID.FastGet) { }
		public uint[] uNormalAward;
		public uint[] uActivityAward;
	}

	public partial class C2M_FenceExpand : ProtocolBase
	{
		public C2M_FenceExpand() : base(ProtocolID.FenceExpand) { }
	}

	public partial class C2M_FindGuild : ProtocolBase
	{
		public C2M_FindGuild() : base(ProtocolID.FindGuild) { }
		public string pName;
	}

	public partial class C2M_FinishTutorial : ProtocolBase
	{
		/// <summary>
		/// The same pInvite string field appears in C2M_InputInviteCode and C2M_CreateBattle.
		/// </summary>
		public C2M_FinishTutorial() : base(ProtocolID.FinishTutorial) { }
		public string pInvite;
	}

	public partial class C2M_FriendExpand : ProtocolBase
	{
		public C2M_FriendExpand() : base(ProtocolID.FriendExpand) { }
	}

	public partial class C2M_FriendIDSearch : ProtocolBase
	{
		public C2M_FriendIDSearch() : base(ProtocolID.FriendIDSearch) { }
		public string pInviteId;
	}

	public partial class C2M_GetAchievementBonus : ProtocolBase
	{
		public C2M_GetAchievementBonus() : base(ProtocolID.GetAchievementBonus) { }
		public int nIndex;
	}

	public partial class C2M_GetActivity : ProtocolBase
	{
		public C2M_GetActivity() : base(ProtocolID.GetActivity) { }
	}

	public partial class C2M_GetActivityRankData : ProtocolBase
	{
		public C2M_GetActivityRankData() : base(ProtocolID.GetActivityRankData) { }
	}

	public partial class C2M_GetApply : ProtocolBase
	{
		public C2M_GetApply() : base(ProtocolID.GetApply) { }
		public long lGuildID;
	}

	public partial class C2M_GetAward : ProtocolBase
	{
		public C2M_GetAward() : base(ProtocolID.GetAward) { }
	}

	public partial class C2M_GetCheckFriend : ProtocolBase
	{
		public C2M_GetCheckFriend() : base(ProtocolID.GetCheckFriend) { }
	}

	public partial class C2M_GetExploreResult : ProtocolBase
	{
		public C2M_GetExploreResult() : base(ProtocolID.GetExploreResult) { }
		public uint ExploreMapID;
	}

	public partial class C2M_GetExploreTreasure : ProtocolBase
	{
		/// <summary>
		/// TreasureGetTime is a long sent with the map ID; the reply M2C_GetExploreTreasure carries
		/// a single int Award where M2C_GetExploreResult carries an int array.
		/// </summary>
		public C2M_GetExploreTreasure() : base(ProtocolID.GetExploreTreasure) { }
		public uint ExploreMapID;
		public long TreasureGetTime;
	}

	public partial class C2M_GetFriend : ProtocolBase
	{
		public C2M_GetFriend() : base(ProtocolID.GetFriend) { }
	}

	public partial class C2M_GetGuildMsg : ProtocolBase
	{
		public C2M_GetGuildMsg() : base(ProtocolID.GetGuildMsg) { }
		public long lGuildID;
	}

	public partial class C2M_GetGuildShop : ProtocolBase
	{
		public C2M_GetGuildShop() : base(ProtocolID.GetGuildShop) { }
	}

	public partial class C2M_GetItemShop : ProtocolBase
	{
		public C2M_GetItemShop() : base(ProtocolID.GetItemShop) { }
	}

	public partial class C2M_GetMailItem : ProtocolBase
	{
		public C2M_GetMailItem() : base(ProtocolID.GetMailItem) { }
		public long lMailID;
	}

	public partial class C2M_GetMember : ProtocolBase
	{
		public C2M_GetMember() : base(ProtocolID.GetMember) { }
		/// <summary>
		/// bGetAll comes before lGuildID on the wire. The reply M2C_GetMember has two arrays of the
		/// same element type, applyList and MemberList.
		/// </summary>
		public bool bGetAll;
		public long lGuildID;
	}

	public partial class C2M_GetNotifyData : ProtocolBase
	{
		public C2M_GetNotifyData() : base(ProtocolID.GetNotifyData) { }
	}

	public partial class C2M_GetPostGuildMsg : ProtocolBase
	{
		public C2M_GetPostGuildMsg() : base(ProtocolID.GetPostGuildMsg) { }
		public long lPostID;
	}

	public partial class C2M_GetRank : ProtocolBase
	{
		/// <summary>
		/// RankType is a uint and M2C_GetRank repeats it beside Ranks, so a reply can be told apart
		/// from others of the same ID.
		/// </summary>
		public C2M_GetRank() : base(ProtocolID.GetRank) { }
		public uint RankType;
	}

	public partial class C2M_GetRivals : ProtocolBase
	{
		public C2M_GetRivals() : base(ProtocolID.GetRivals) { }
	}

	public partial class C2M_GetSelfPVP : ProtocolBase
	{
		public C2M_GetSelfPVP() : base(ProtocolID.GetSelfPVP) { }
	}

	public partial class C2M_GetVItemForCardNo : ProtocolBase
	{
		public C2M_GetVItemForCardNo() : base(ProtocolID.GetVItemForCardNo) { }
		public string pCardno;
	}

	public partial class C2M_GetWorldBossAward : ProtocolBase
	{
		public C2M_GetWorldBossAward() : base(ProtocolID.GetWorldBossAward) { }
	}

	public partial class C2M_GiftToHero : ProtocolBase
	{
		/// <summary>
		/// Here hero is a uint, as in C2M_TalkToHero, while hero IDs elsewhere, such as
		/// C2M_LockHero.UniqueID and C2M_HeroExplore.Heros, are longs. The reply repeats the uint
		/// hero and returns newfeeling and the updated items.
		/// </summary>
		public C2M_GiftToHero() : base(ProtocolID.GiftToHero) { }
		public uint hero;
		public uint ItemID;
		/// <summary>
		/// Count is a signed int, the same as C2M_SellItem.Count.
		/// </summary>
		public int Count;
	}

	public partial class C2M_Government : ProtocolBase
	{
		public C2M_Government() : base(ProtocolID.Government) { }
	}

	public partial class C2M_GuildApply : ProtocolBase
	{
		public C2M_GuildApply() : base(ProtocolID.GuildApply) { }
		public long lGuildID;
	}

	public partial class C2M_GuildContribution : ProtocolBase
	{
		public C2M_GuildContribution() : base(ProtocolID.GuildContribution) { }
		public byte cType;
	}

	public partial class C2M_HeroExplore : ProtocolBase
	{
		/// <summary>
		/// Heros is an array of long hero IDs; M2C_HeroExplore returns the heroes as full
		/// DB_HERO_DATA together with the map.
		/// </summary>
		public C2M_HeroExplore() : base(ProtocolID.HeroExplore) { }
		public uint ExploreMapID;
		public long[] Heros;
	}

	public partial class C2M_InAppBilling : ProtocolBase
	{
		/// <summary>
		/// Two string arrays go in this order; M2C_InAppBilling answers with pToken and pDeposited
		/// arrays and lVipTime.
		/// </summary>
		public C2M_InAppBilling() : base(ProtocolID.InAppBilling) { }
		public string[] pJson;
		public string[] pSignature;
	}

	public partial class C2M_InputInviteCode : ProtocolBase
	{
		public C2M_InputInviteCode() : base(ProtocolID.InputInviteCode) { }
		public string pInvite;
	}

	public partial class C2M_IsGuildMember : ProtocolBase
	{
		public C2M_IsGuildMember() : base(ProtocolID.IsGuildMember) { }
		public long login_id;
	}

	public partial class C2M_ItemChange : ProtocolBase
	{
		public C2M_ItemChange() : base(ProtocolID.ItemChange) { }
		public uint MarketID;
	}

	public partial class C2M_ItemExpand : ProtocolBase
	{
		public C2M_ItemExpand() : base(ProtocolID.ItemExpand) { }
	}

	public partial class C2M_KickMember : ProtocolBase
	{
		public C2M_KickMember() : base(ProtocolID.KickMember) { }
		public long lMemberID;
	}

	public partial class C2M_LeaveGuild : ProtocolBase
	{
		public C2M_LeaveGuild() : base(ProtocolID.LeaveGuild) { }
	}

	public partial class C2M_LockFriend : ProtocolBase
	{
		public C2M_LockFriend() : base(ProtocolID.LockFriend) { }
		public string FriendID;
		public bool IsLock;
	}

	public partial class C2M_LockHero : ProtocolBase
	{
		public C2M_LockHero() : base(ProtocolID.LockHero) { }
		public long UniqueID;
		public bool IsLock;
	}

	public partial class C2M_LockMail : ProtocolBase
	{
		public C2M_LockMail() : base(ProtocolID.LockMail) { }
		public long UniqID;
		public bool IsLock;
	}

	public partial class C2M_MKCheck : ProtocolBase
	{
		public C2M_MKCheck() : base(ProtocolID.MKCheck) { }
		public string MKID;
	}

	public partial class C2M_MONTHLOGIN : ProtocolBase
	{
		public C2M_MONTHLOGIN() : base(ProtocolID.MONTHLOGIN) { }
	}

	public partial class C2M_MapLogin : ProtocolBase
	{
		/// <summary>
		/// Carries the login_id, invite_id and verify of the kinds A2C_EntryWorld brings, plus the
		/// account. The nested notify_token is a whole C2A_NotifyToken object, not a string.
		/// </summary>
		public C2M_MapLogin() : base(ProtocolID.C2M_MapLogin) { }
		public long login_id;
		public string account;
		public string invite_id;
		public string verify;
		public C2A_NotifyToken notify_token;
	}

	public partial class C2M_ModifyFlag : ProtocolBase
	{
		/// <summary>
		/// add and del are bit masks over M2G_Login.EnumFlag, which names bits 0 to 7. For example,
		/// add = eFLAG_TUTORIAL_2 | eFLAG_TUTORIAL_4 = 2 | 8 = 10, and del = 0. Bits 8 to 31 have
		/// no names.
		/// </summary>
		public C2M_ModifyFlag() : base(ProtocolID.ModifyFlag) { }
		public uint add;
		public uint del;
	}

	public partial class C2M_NothingToDo : ProtocolBase
	{
		public C2M_NothingToDo() : base(ProtocolID.NothingToDo) { }
	}

	public partial class C2M_PVPAward : ProtocolBase
	{
		public C2M_PVPAward() : base(ProtocolID.PVPAward) { }
	}

	public partial class C2M_PVPFinish : ProtocolBase
	{
		/// <summary>
		/// Request and reply both hold a DB_PVP_DATA named PVP; the reply, built with
		/// ProtocolID.M2C_PVPFinish, adds a uint flag.
		/// </summary>
		public C2M_PVPFinish() : base(ProtocolID.C2M_PVPFinish) { }
		public DB_PVP_DATA PVP;
	}

	public partial class C2M_PVPRecord : ProtocolBase
	{
		public C2M_PVPRecord() : base(ProtocolID.PVPRecord) { }
	}

	public partial class C2M_PVPTeam : ProtocolBase
	{
		/// <summary>
		/// Places one hero by long UID at an int Pos. IsDef and IsCancel are two separate booleans,
		/// and the reply M2C_PVPTeam returns the player's whole DB_PVP_DATA rather than a single
		/// slot.
		/// </summary>
		public C2M_PVPTeam() : base(ProtocolID.PVPTeam) { }
		public long HeroUID;
		public int Pos;
		public bool IsDef;
		public bool IsCancel;
	}

	public partial class C2M_PlayerMail : ProtocolBase
	{
		public C2M_PlayerMail() : base(ProtocolID.PlayerMail) { }
	}

	public partial class C2M_PointRecord : ProtocolBase
	{
		public C2M_PointRecord() : base(ProtocolID.PointRecord) { }
	}

	public partial class C2M_PostGuildMsg : ProtocolBase
	{
		public C2M_PostGuildMsg() : base(ProtocolID.PostGuildMsg) { }
		public long lGuildID;
		public long lPostID;
		public string pTitle;
		public string pContent;
	}

	public partial class C2M_ProduceContinueCode : ProtocolBase
	{
		public C2M_ProduceContinueCode() : base(ProtocolID.ProduceContinueCode) { }
		public string Password;
	}

	public partial class C2M_QuickBattle : ProtocolBase
	{
		/// <summary>
		/// uPoint is the same uint field that C2M_CreateBattle sends first; here it is followed by
		/// uActivityID and a byte cType.
		/// </summary>
		public C2M_QuickBattle() : base(ProtocolID.QuickBattle) { }
		public uint uPoint;
		public uint uActivityID;
		public byte cType;
	}

	public partial class C2M_RankUpHero : ProtocolBase
	{
		/// <summary>
		/// Eater and both material lists are long IDs. In the reply M2C_RankUpHero, MaterialItems
		/// come back as full DB_ITEM_DATA, MaterialHeros stay long IDs, and Money is added.
		/// </summary>
		public C2M_RankUpHero() : base(ProtocolID.RankUpHero) { }
		public long Eater;
		public long[] MaterialItems;
		public long[] MaterialHeros;
	}

	public partial class C2M_ReadMail : ProtocolBase
	{
		public C2M_ReadMail() : base(ProtocolID.ReadMail) { }
		public long UniqID;
	}

	public partial class C2M_ReciveEnergy : ProtocolBase
	{
		/// <summary>
		/// The single form names one receiver and one sender. C2M_ReciveEnergys names only the
		/// receiver, and its reply returns a string array of senders.
		/// </summary>
		public C2M_ReciveEnergy() : base(ProtocolID.ReciveEnergy) { }
		public string pReciverID;
		public string pSenderID;
	}

	public partial class C2M_ReciveEnergys : ProtocolBase
	{
		public C2M_ReciveEnergys() : base(ProtocolID.ReciveEnergys) { }
		public string pReciverID;
	}

	public partial class C2M_Reconnect : ProtocolBase
	{
		/// <summary>
		/// Sends login_id with a uint patch_type. The reply, M2C_Reconnect, carries everything that
		/// M2C_ReloadBase holds plus its own fields.
		/// </summary>
		public C2M_Reconnect() : base(ProtocolID.C2M_Reconnect) { }
		public long login_id;
		public uint patch_type;
	}

	public partial class C2M_RefreshItemList : ProtocolBase
	{
		public C2M_RefreshItemList() : base(ProtocolID.RefreshItemList) { }
	}

	public partial class C2M_RejectGuildApply : ProtocolBase
	{
		public C2M_RejectGuildApply() : base(ProtocolID.RejectGuildApply) { }
		public long lMemberID;
	}

	public partial class C2M_RequestGuildBossList : ProtocolBase
	{
		public C2M_RequestGuildBossList() : base(ProtocolID.RequestGuildBossList) { }
		public long lGUID;
	}

	public partial class C2M_RequestInitAdventurerBook : ProtocolBase
	{
		/// <summary>
		/// Has no fields and is built with ProtocolID.AdventurerBook, the same ID as
		/// M2C_UpdateAdventurerBook, which returns a DB_HEROBOOK_DATA array.
		/// </summary>
		public C2M_RequestInitAdventurerBook() : base(ProtocolID.AdventurerBook) { }
	}

	public partial class C2M_RequestMate : ProtocolBase
	{
		public C2M_RequestMate() : base(ProtocolID.RequestMate) { }
	}

	public partial class C2M_RequestOpenGuildBoss : ProtocolBase
	{
		public C2M_RequestOpenGuildBoss() : base(ProtocolID.RequestOpenGuildBoss) { }
		public uint uXml;
	}

	public partial class C2M_RequestSelfData : ProtocolBase
	{
		/// <summary>
		/// Has no fields and is built with ProtocolID.SelfData, the ID M2C_SelfData also uses.
		/// </summary>
		public C2M_RequestSelfData() : base(ProtocolID.SelfData) { }
	}

	public partial class C2M_SaveAward : ProtocolBase
	{
		public C2M_SaveAward() : base(ProtocolID.SaveAward) { }
		public uint uAwardID;
		public byte cType;
	}

	public partial class C2M_SelfMember : ProtocolBase
	{
		public C2M_SelfMember() : base(ProtocolID.SelfMember) { }
	}

	public partial class C2M_SellHeros : ProtocolBase
	{
		/// <summary>
		/// Built with ProtocolID.SendEnergysRealtime, the same ID as M2C_SellHeros. The ID passed
		/// to ProtocolBase, not the class name, is what the two share.
		/// </summary>
		public C2M_SellHeros() : base(ProtocolID.SendEnergysRealtime) { }
		public long[] heros;
	}

	public partial class C2M_SellItem : ProtocolBase
	{
		public C2M_SellItem() : base(ProtocolID.SellItem) { }
		public uint ItemID;
		public int Count;
	}

	public partial class C2M_SendEnergy : ProtocolBase
	{
		public C2M_SendEnergy() : base(ProtocolID.SendEnergy) { }
		public string pSenderID;
		public string pReciverID;
	}

	public partial class C2M_SendEnergys : ProtocolBase
	{
		public C2M_SendEnergys() : base(ProtocolID.SendEnergys) { }
		public string pSenderID;
	}

	public partial class C2M_SendGuildMemberMail : ProtocolBase
	{
		public C2M_SendGuildMemberMail() : base(ProtocolID.SendGuildMemberMail) { }
		public long lMemberID;
		public string Receiver;
		public string Title;
		public string Content;
	}

	public partial class C2M_SendMail : ProtocolBase
	{
		public C2M_SendMail() : base(ProtocolID.SendMail) { }
		public string ReceiverID;
		public string Receiver;
		public string Title;
		public string Content;
	}

	public partial class C2M_TalkToHero : ProtocolBase
	{
		public C2M_TalkToHero() : base(ProtocolID.TalkToHero) { }
		public uint hero;
	}

	public partial class C2M_Team : ProtocolBase
	{
		/// <summary>
		/// Sets one hero's team and pos, each a byte. C2M_Teams sends the heroes and positions as
		/// two separate arrays, and nothing here ties their lengths together. Both replies return a
		/// long array called team.
		/// </summary>
		public C2M_Team() : base(ProtocolID.Team) { }
		public long hero;
		public byte team;
		public byte pos;
		public bool IsCancel;
	}

	public partial class C2M_Teams : ProtocolBase
	{
		public C2M_Teams() : base(ProtocolID.Teams) { }
		public long[] heros;
		public byte team;
		public byte[] poses;
		public bool IsCancel;
	}

	public partial class C2M_TutorialDraw : ProtocolBase
	{
		public C2M_TutorialDraw() : base(ProtocolID.TutorialDraw) { }
	}

	public partial class C2M_UpdateFriendNumber : ProtocolBase
	{
		/// <summary>
		/// The ID is spelled UPdateFriendNumber, and M2C_UPdateFriendNumber is built with the same
		/// ID and carries the same long lFriendNumber.
		/// </summary>
		public C2M_UpdateFriendNumber() : base(ProtocolID.UPdateFriendNumber) { }
		public long lFriendNumber;
	}

	public partial class C2M_UpdateItemChange : ProtocolBase
	{
		public C2M_UpdateItemChange() : base(ProtocolID.UpdateItemChange) { }
	}

	public partial class C2M_UseItem : ProtocolBase
	{
		public C2M_UseItem() : base(ProtocolID.UseItem) { }
		public long ItemUID;
	}

	public partial class C2M_WorshipMember : ProtocolBase
	{
		public C2M_WorshipMember() : base(ProtocolID.WorshipMember) { }
		public long lMemberID;
	}

	public partial class CMD_Disconnect : ProtocolBase
	{
		/// <summary>
		/// Has no fields; CMD_ is the third request prefix beside C2M_ and C2A_.
		/// </summary>
		public CMD_Disconnect() : base(ProtocolID.CMD_Disconnect) { }
	}

	public partial class M2C_AccountLock : ProtocolBase
	{
		public M2C_AccountLock() : base(ProtocolID.AccountLock) { }
		public byte cLockType;
		public string pResult;
	}

	public partial class M2C_Achievements : ProtocolBase
	{
		/// <summary>
		/// Carries the full achievement list; M2C_UpdateAchievement, under another ID, carries a
		/// single DB_ACHIEVEMENT_DATA.
		/// </summary>
		public M2C_Achievements() : base(ProtocolID.Achievements) { }
		public DB_ACHIEVEMENT_DATA[] achievements;
	}

	public partial class M2C_AddFriendApply : ProtocolBase
	{
		public M2C_AddFriendApply() : base(ProtocolID.AddFriendApply) { }
		public bool IsSucced;
		public string pMsg;
	}

	public partial class M2C_AdoptGuildApply : ProtocolBase
	{
		public M2C_AdoptGuildApply() : base(ProtocolID.AdoptGuildApply) { }
		public DB_GUILDMEMBER_DATA[] memberList;
		public byte cResult;
		public DB_GUILD_DATA guild;
	}

	public partial class M2C_AwardReocrd : ProtocolBase
	{
		public M2C_AwardReocrd() : base(ProtocolID.AwardRecord) { }
		public DB_AWARD_RECORD[] AwardRecords;
	}

	public partial class M2C_BattleReborn : ProtocolBase
	{
		public M2C_BattleReborn() : base(ProtocolID.BattleReborn) { }
		/// <summary>
		/// points is a whole M2C_UpdatePoint object nested inside this message, not a count.
		/// </summary>
		public M2C_UpdatePoint points;
		public short ticket;
	}

	public partial class M2C_BattleResult : ProtocolBase
	{
		/// <summary>
		/// exp and money are ints here, while M2C_Resources holds exp and money as longs.
		/// drop_heros and drop_items hold long IDs only. point_record is a single DB_POINT_RECORD,
		/// whereas M2C_FinishTutorial carries an array of them.
		/// </summary>
		public M2C_BattleResult() : base(ProtocolID.BattleResult) { }
		public M2C_Resources resources;
		public uint[] map;
		public int exp;
		public string SerialNumber;
		public int PVPAddScore;
		public long[] drop_heros;
		public M2C_DB_FRIEND_DATA Friend;
		public int money;
		public uint point;
		public DB_POINT_RECORD point_record;
		public long[] drop_items;
		public uint[] uPec;
	}

	public partial class M2C_BuyGuildShop : ProtocolBase
	{
		public M2C_BuyGuildShop() : base(ProtocolID.BuyGuildShop) { }
		public DB_GUILD_SHOP_DATA guildShopData;
		public DB_ITEM_DATA[] itemList;
		public DB_HERO_DATA[] heroList;
	}

	public partial class M2C_BuyItemShop : ProtocolBase
	{
		/// <summary>
		/// Nests both an M2C_Resources and an M2C_UpdatePoint, so one purchase reply can refresh
		/// resources and points together with the new items, heroes and the shop entry.
		/// </summary>
		public M2C_BuyItemShop() : base(ProtocolID.BuyItemShop) { }
		public M2C_Resources Resource;
		public M2C_UpdatePoint Points;
		public DB_ITEM_DATA[] Items;
		public DB_HERO_DATA[] Heros;
		public DB_SHOP_DATA ShopData;
	}

	public partial class M2C_CheckAdd : ProtocolBase
	{
		public M2C_CheckAdd() : base(ProtocolID.CheckAdd) { }
		public M2C_DB_FRIEND_DATA Friend;
		public bool IsAgree;
		public bool IsAdd;
	}

	public partial class M2C_CheckIfPurchaseFinishedForCN : ProtocolBase
	{
		/// <summary>
		/// pointData nests an M2C_UpdatePoint. lVipTime is a long, the same type as
		/// M2C_SelfData.lVipTime and M2C_InAppBilling.lVipTime.
		/// </summary>
		public M2C_CheckIfPurchaseFinishedForCN() : base(ProtocolID.CheckIfPurchaseFinishedForCN) { }
		public M2C_UpdatePoint pointData;
		public string[] pDeposited;
		public long lVipTime;
	}

	public partial class M2C_CombineHero : ProtocolBase
	{
		public M2C_CombineHero() : base(ProtocolID.CombineHero) { }
		public DB_HERO_DATA Eater;
		public long[] Foods;
		public long Money;
	}

	public partial class M2C_CreateBattle : ProtocolBase
	{
		/// <summary>
		/// Three subclasses reuse this shape, so the initializers below matter for objects built
		/// locally. Fields left without an initializer start at 0 (point, seed) or null (heros).
		/// </summary>
		public M2C_CreateBattle() : base(ProtocolID.CreateBattle) { }
		public uint point;
		/// <summary>
		/// Starts as an empty string rather than null, so code can read FriendID and param without
		/// a null check even on an object that was only constructed.
		/// </summary>
		public string FriendID = string.Empty;
		public string param = string.Empty;
		public DB_HERO_DATA[] heros;
		public int seed;
		/// <summary>
		/// Starts as a zero-length array, so reborn_ticket.Length is 0 rather than a null
		/// dereference on an object that was never filled.
		/// </summary>
		public short[] reborn_ticket = new short[0];
	}

	public partial class M2C_CreateGuild : ProtocolBase
	{
		public M2C_CreateGuild() : base(ProtocolID.CreateGuild) { }
		public byte cResult;
		public DB_GUILD_DATA Guild;
	}

	/// <summary>A battle the tutorial builds itself (never sent).</summary>
	public partial class M2C_CreateTutorialBattle : M2C_CreateBattle
	{
	}

	/// <summary>A battle the tutorial builds itself (never sent).</summary>
	public partial class M2C_CreateTutorialBattle2 : M2C_CreateBattle
	{
	}

	/// <summary>A battle the tutorial builds itself (never sent).</summary>
	public partial class M2C_CreateTutorialBattle3 : M2C_CreateBattle
	{
	}

	public partial class M2C_CrystalChange : ProtocolBase
	{
		/// <summary>
		/// Nests both points and resources, and adds a byte nNewIndex, a long lUpdateTime, a
		/// message string, an int nScale and a long lGetMoney.
		/// </summary>
		public M2C_CrystalChange() : base(ProtocolID.CrystalChange) { }
		public M2C_UpdatePoint Points;
		public M2C_Resources Resources;
		public byte nNewIndex;
		public long lUpdateTime;
		public string pMessage;
		public int nScale;
		public long lGetMoney;
	}

	public partial class M2C_DelFriend : ProtocolBase
	{
		public M2C_DelFriend() : base(ProtocolID.DelFriend) { }
		public string pFriendID;
	}

	public partial class M2C_DelMail : ProtocolBase
	{
		public M2C_DelMail() : base(ProtocolID.DelMail) { }
		public long UniqID;
	}

	public partial class M2C_DeleteGuildMsg : ProtocolBase
	{
		public M2C_DeleteGuildMsg() : base(ProtocolID.DeleteGuildMsg) { }
		public byte cResult;
		public DB_GUILDMEMBER_DATA[] memberList;
		public M2C_DB_GUILDMSG_DATA[] GuildMsgAll;
	}

	public partial class M2C_DeletePostGuildMsg : ProtocolBase
	{
		public M2C_DeletePostGuildMsg() : base(ProtocolID.DeletePostGuildMsg) { }
		public byte cResult;
		public M2C_DB_GUILDMSG_DATA[] GuildMsgAll;
	}

	public partial class M2C_DepositedIAB : ProtocolBase
	{
		/// <summary>
		/// products is a string array; its name is the only link to the pDeposited arrays of the
		/// billing replies.
		/// </summary>
		public M2C_DepositedIAB() : base(ProtocolID.DepositedIAB) { }
		public string[] products;
	}

	public partial class M2C_DismissGuild : ProtocolBase
	{
		public M2C_DismissGuild() : base(ProtocolID.DismissGuild) { }
		public uint uDismissGuildCase;
	}

	public partial class M2C_DrawCard : ProtocolBase
	{
		public M2C_DrawCard() : base(ProtocolID.DrawCard) { }
		public DB_HERO_DATA[] heros;
		public DB_ITEM_DATA[] DrawItems;
		public int DrawType;
	}

	public partial class M2C_EditGuild : ProtocolBase
	{
		public M2C_EditGuild() : base(ProtocolID.EditGuild) { }
		public byte cResult;
	}

	public partial class M2C_EditGuildCometence : ProtocolBase
	{
		public M2C_EditGuildCometence() : base(ProtocolID.EditGuildCompetence) { }
		public byte cResult;
		public DB_GUILD_DATA guild;
		public DB_GUILDMEMBER_DATA[] memberList;
	}

	public partial class M2C_EditGuildMember : ProtocolBase
	{
		public M2C_EditGuildMember() : base(ProtocolID.EditGuildMember) { }
		public byte cResult;
		public DB_GUILDMEMBER_DATA member;
	}

	public partial class M2C_EnergyResume : ProtocolBase
	{
		/// <summary>
		/// Nests an M2C_Resources first, then an M2C_UpdatePoint, the reverse of the order used in
		/// M2C_CrystalChange.
		/// </summary>
		public M2C_EnergyResume() : base(ProtocolID.EnergyResume) { }
		public M2C_Resources resources;
		public M2C_UpdatePoint points;
	}

	public partial class M2C_ExploreAcce : ProtocolBase
	{
		public M2C_ExploreAcce() : base(ProtocolID.ExploreAcce) { }
		public M2C_SelfData PlayerData;
		public M2C_DB_ADVENTURER_DATA adventurerData;
	}

	public partial class M2C_ExploreCancel : ProtocolBase
	{
		public M2C_ExploreCancel() : base(ProtocolID.ExploreCancel) { }
		public M2C_DB_ADVENTURER_DATA adventurerData;
	}

	public partial class M2C_FastGet : ProtocolBase
	{
		/// <summary>
		/// Money is an int while Reputation, FreePoint, Exp and AP are longs. The same seven-field
		/// reward shape (Money, Reputation, FreePoint, Exp, AP, Item, Hero) appears in
		/// M2C_GetActivityRankAward, M2C_GetMailItem, M2C_GetWorldBossAward, M2C_ItemChange,
		/// M2C_PVPAward and M2C_SaveAward.
		/// </summary>
		public M2C_FastGet() : base(ProtocolID.FastGet) { }
		public int Money;
		public long Reputation;
		public long FreePoint;
		public long Exp;
		public long AP;
		public DB_ITEM_DATA[] Item;
		public DB_HERO_DATA[] Hero;
		public uint[] uNormalAward;
		public uint[] uActivityAward;
	}

	public partial class M2C_FenceExpand : ProtocolBase
	{
		/// <summary>
		/// Has the same two fields as M2C_FriendExpand and M2C_ItemExpand: a long lPoint and an int
		/// nLimitAdd.
		/// </summary>
		public M2C_FenceExpand() : base(ProtocolID.FenceExpand) { }
		public long lPoint;
		public int nLimitAdd;
	}

	public partial class M2C_FindGuild : ProtocolBase
	{
		public M2C_FindGuild() : base(ProtocolID.FindGuild) { }
		public bool bIsFind;
		public DB_GUILD_DATA Guild;
	}

	public partial class M2C_FinishTutorial : ProtocolBase
	{
		public M2C_FinishTutorial() : base(ProtocolID.FinishTutorial) { }
		public DB_HERO_DATA[] heros;
		public M2C_Resources resources;
		public uint[] map;
		public DB_POINT_RECORD[] point_record;
		public DB_HEROBOOK_DATA[] herobooks;
	}

	public partial class M2C_FriendExpand : ProtocolBase
	{
		public M2C_FriendExpand() : base(ProtocolID.FriendExpand) { }
		public long lPoint;
		public int nLimitAdd;
	}

	public partial class M2C_FriendIDSearch : ProtocolBase
	{
		public M2C_FriendIDSearch() : base(ProtocolID.FriendIDSearch) { }
		public string name;
		public string invite_id;
		public DB_HERO_DATA Leader;
		public long login_time;
		public byte level;
	}

	public partial class M2C_GetAchievementBonus : ProtocolBase
	{
		public M2C_GetAchievementBonus() : base(ProtocolID.GetAchievementBonus) { }
		public DB_ITEM_DATA[] item;
		public bool bIsSuccess;
		public int nIndex;
	}

	public partial class M2C_GetActivity : ProtocolBase
	{
		public M2C_GetActivity() : base(ProtocolID.GetActivity) { }
		public DB_ACTIVITY_DATA[] activityData;
	}

	public partial class M2C_GetActivityRankAward : ProtocolBase
	{
		/// <summary>
		/// Holds the shared reward shape with nothing else around it.
		/// </summary>
		public M2C_GetActivityRankAward() : base(ProtocolID.GetActivityRankAward) { }
		public int Money;
		public long Reputation;
		public long FreePoint;
		public long Exp;
		public long AP;
		public DB_ITEM_DATA[] Item;
		public DB_HERO_DATA[] Hero;
	}

	public partial class M2C_GetActivityRankData : ProtocolBase
	{
		public M2C_GetActivityRankData() : base(ProtocolID.GetActivityRankData) { }
		public uint VestigesID;
		public uint ItemID;
	}

	public partial class M2C_GetApply : ProtocolBase
	{
		public M2C_GetApply() : base(ProtocolID.GetApply) { }
		public DB_GUILDMEMBER_DATA[] Applys;
	}

	public partial class M2C_GetAward : ProtocolBase
	{
		public M2C_GetAward() : base(ProtocolID.GetAward) { }
		public M2C_DB_AWARD_DATA[] Award;
		public DB_ACTIVITYAWARD_DATA[] ActivityAward;
		public uint uInviteNumber;
		public DEPOSIT_COMSUME_DATA[] DecPointLog;
	}

	public partial class M2C_GetCheckFriend : ProtocolBase
	{
		public M2C_GetCheckFriend() : base(ProtocolID.GetCheckFriend) { }
		public M2C_DB_CHECKFRIEND_DATA[] CheckFriends;
	}

	public partial class M2C_GetExploreResult : ProtocolBase
	{
		/// <summary>
		/// Money here is a long, not the int used by the shared reward shape. NewHeros and Heros
		/// are both DB_HERO_DATA arrays, and Awards is an int array.
		/// </summary>
		public M2C_GetExploreResult() : base(ProtocolID.GetExploreResult) { }
		public long Reputation;
		public long Money;
		public DB_HERO_DATA[] NewHeros;
		public DB_ITEM_DATA[] NewItems;
		public DB_HERO_DATA[] Heros;
		public uint ExploreMapID;
		public int[] Awards;
	}

	public partial class M2C_GetExploreTreasure : ProtocolBase
	{
		public M2C_GetExploreTreasure() : base(ProtocolID.GetExploreTreasure) { }
		public long Reputation;
		public long Money;
		public DB_HERO_DATA[] NewHeros;
		public DB_ITEM_DATA[] NewItems;
		public DB_EXPLOREMAP_DATA ExploreMap;
		public int Award;
	}

	public partial class M2C_GetFriend : ProtocolBase
	{
		public M2C_GetFriend() : base(ProtocolID.GetFriend) { }
		public M2C_DB_FRIEND_DATA[] FriendList;
	}

	public partial class M2C_GetGuildMsg : ProtocolBase
	{
		public M2C_GetGuildMsg() : base(ProtocolID.GetGuildMsg) { }
		public byte cResult;
		public M2C_DB_GUILDMSG_DATA[] GuildMsgs;
		public DB_GUILDMEMBER_DATA[] memberList;
	}

	public partial class M2C_GetGuildShop : ProtocolBase
	{
		public M2C_GetGuildShop() : base(ProtocolID.GetGuildShop) { }
		public DB_GUILD_SHOP_DATA[] guildShopList;
		public long lNextTime;
	}

	public partial class M2C_GetItemShop : ProtocolBase
	{
		public M2C_GetItemShop() : base(ProtocolID.GetItemShop) { }
		public DB_SHOP_DATA[] ItemShops;
		public long NextTime;
	}

	public partial class M2C_GetMailItem : ProtocolBase
	{
		/// <summary>
		/// Holds the shared reward shape followed by lMailID, the long that C2M_GetMailItem sent.
		/// </summary>
		public M2C_GetMailItem() : base(ProtocolID.GetMailItem) { }
		public int Money;
		public long Reputation;
		public long FreePoint;
		public long Exp;
		public long AP;
		public DB_ITEM_DATA[] Item;
		public DB_HERO_DATA[] Hero;
		public long lMailID;
	}

	public partial class M2C_GetMember : ProtocolBase
	{
		public M2C_GetMember() : base(ProtocolID.GetMember) { }
		public DB_GUILDMEMBER_DATA[] applyList;
		public DB_GUILDMEMBER_DATA[] MemberList;
	}

	public partial class M2C_GetNotifyData : ProtocolBase
	{
		public M2C_GetNotifyData() : base(ProtocolID.GetNotifyData) { }
		public uint[] uTimeDiffMinute;
	}

	public partial class M2C_GetPostGuildMsg : ProtocolBase
	{
		public M2C_GetPostGuildMsg() : base(ProtocolID.GetPostGuildMsg) { }
		public M2C_DB_GUILDMSG_DATA[] GuildMsgAll;
	}

	public partial class M2C_GetRank : ProtocolBase
	{
		public M2C_GetRank() : base(ProtocolID.GetRank) { }
		public DB_RANK_DATA[] Ranks;
		public uint RankType;
	}

	public partial class M2C_GetRivals : ProtocolBase
	{
		public M2C_GetRivals() : base(ProtocolID.GetRivals) { }
		public DB_PVP_DATA Self;
		public DB_PVP_DATA[] Rivals;
	}

	public partial class M2C_GetSelfPVP : ProtocolBase
	{
		public M2C_GetSelfPVP() : base(ProtocolID.GetSelfPVP) { }
		public DB_PVP_DATA PVPData;
	}

	public partial class M2C_GetStory : ProtocolBase
	{
		public M2C_GetStory() : base(ProtocolID.GetStory) { }
		public uint[] Story;
	}

	public partial class M2C_GetVItemForCardNo : ProtocolBase
	{
		/// <summary>
		/// Close to the shared reward shape, but its fields are named Point and EXP, and it holds a
		/// single DB_HERO_DATA instead of an array.
		/// </summary>
		public M2C_GetVItemForCardNo() : base(ProtocolID.GetVItemForCardNo) { }
		public int Money;
		public long Reputation;
		public long Point;
		public long EXP;
		public long AP;
		public DB_HERO_DATA Hero;
		public DB_ITEM_DATA[] Items;
	}

	public partial class M2C_GetWorldBossAward : ProtocolBase
	{
		/// <summary>
		/// Puts the DB_WORLDBOSS_DATA before the shared reward fields.
		/// </summary>
		public M2C_GetWorldBossAward() : base(ProtocolID.GetWorldBossAward) { }
		public DB_WORLDBOSS_DATA WorldBoss;
		public int Money;
		public long Reputation;
		public long FreePoint;
		public long Exp;
		public long AP;
		public DB_ITEM_DATA[] Item;
		public DB_HERO_DATA[] Hero;
	}

	public partial class M2C_GetWorldBossRank : ProtocolBase
	{
		public M2C_GetWorldBossRank() : base(ProtocolID.GetWorldBossRank) { }
		public DB_WORLDBOSS_DATA[] WorldBosses;
	}

	public partial class M2C_GettAdventurerBookBonus : ProtocolBase
	{
		public M2C_GettAdventurerBookBonus() : base(ProtocolID.GettAdventurerBookBonus) { }
		public DB_HEROBOOK_DATA dbBookData;
		public DB_ACTIVITYAWARD_DATA bonusData;
	}

	public partial class M2C_GiftToHero : ProtocolBase
	{
		public M2C_GiftToHero() : base(ProtocolID.GiftToHero) { }
		public DB_ITEM_DATA[] UpdateItems;
		public uint hero;
		public int newfeeling;
	}

	public partial class M2C_Government : ProtocolBase
	{
		public M2C_Government() : base(ProtocolID.Government) { }
		public M2C_DB_GOVERNMENT_DATA[] governmentlist;
	}

	public partial class M2C_GuildApply : ProtocolBase
	{
		public M2C_GuildApply() : base(ProtocolID.GuildApply) { }
		public byte cResult;
		public DB_GUILDMEMBER_DATA member;
	}

	public partial class M2C_GuildContribution : ProtocolBase
	{
		public M2C_GuildContribution() : base(ProtocolID.GuildContribution) { }
		public byte cResult;
		public DB_GUILD_DATA Guild;
		public DB_GUILDMEMBER_DATA Member;
		public long lDecPoint;
		public long lDecMoney;
		public long lAddGuildPoint;
	}

	public partial class M2C_HeroExplore : ProtocolBase
	{
		public M2C_HeroExplore() : base(ProtocolID.HeroExplore) { }
		public DB_EXPLOREMAP_DATA ExploreMap;
		public DB_HERO_DATA[] Heros;
	}

	public partial class M2C_Heros : ProtocolBase
	{
		public M2C_Heros() : base(ProtocolID.Heros) { }
		public DB_HERO_DATA[] heros;
	}

	public partial class M2C_InAppBilling : ProtocolBase
	{
		public M2C_InAppBilling() : base(ProtocolID.InAppBilling) { }
		public string[] pToken;
		public string[] pDeposited;
		public long lVipTime;
	}

	public partial class M2C_IsGuildMember : ProtocolBase
	{
		/// <summary>
		/// Returns one member record and a guild list in the same reply.
		/// </summary>
		public M2C_IsGuildMember() : base(ProtocolID.IsGuildMember) { }
		public DB_GUILDMEMBER_DATA Member;
		public DB_GUILD_DATA[] guildList;
	}

	public partial class M2C_ItemChange : ProtocolBase
	{
		/// <summary>
		/// Repeats MarketID from C2M_ItemChange, names the DelItem, and then carries the shared
		/// reward shape.
		/// </summary>
		public M2C_ItemChange() : base(ProtocolID.ItemChange) { }
		public uint MarketID;
		public DB_ITEM_DATA DelItem;
		public int Money;
		public long Reputation;
		public long FreePoint;
		public long Exp;
		public long AP;
		public DB_ITEM_DATA[] Item;
		public DB_HERO_DATA[] Hero;
	}

	public partial class M2C_ItemExpand : ProtocolBase
	{
		public M2C_ItemExpand() : base(ProtocolID.ItemExpand) { }
		public long lPoint;
		public int nLimitAdd;
	}

	public partial class M2C_Items : ProtocolBase
	{
		public M2C_Items() : base(ProtocolID.Items) { }
		public DB_ITEM_DATA[] items;
	}

	public partial class M2C_KickMember : ProtocolBase
	{
		public M2C_KickMember() : base(ProtocolID.KickMember) { }
		public byte cResult;
		public DB_GUILD_DATA guild;
		public DB_GUILDMEMBER_DATA[] memberList;
	}

	public partial class M2C_LeaveGuild : ProtocolBase
	{
		public M2C_LeaveGuild() : base(ProtocolID.LeaveGuild) { }
		public byte cResult;
	}

	public partial class M2C_LockFriend : ProtocolBase
	{
		public M2C_LockFriend() : base(ProtocolID.LockFriend) { }
		public string FriendID;
		public bool IsLock;
	}

	public partial class M2C_LockHero : ProtocolBase
	{
		public M2C_LockHero() : base(ProtocolID.LockHero) { }
		public long UniqueID;
		public bool IsLock;
	}

	public partial class M2C_LockMail : ProtocolBase
	{
		public M2C_LockMail() : base(ProtocolID.LockMail) { }
		public long UniqID;
		public bool IsLock;
	}

	public partial class M2C_MKCheck : ProtocolBase
	{
		public M2C_MKCheck() : base(ProtocolID.MKCheck) { }
		public string MKID;
		public bool IsBind;
	}

	public partial class M2C_MONTHLOGIN : ProtocolBase
	{
		/// <summary>
		/// Nests both resources and points beside the award record. The boolean is spelled
		/// bHaveNewAeard.
		/// </summary>
		public M2C_MONTHLOGIN() : base(ProtocolID.MONTHLOGIN) { }
		public DB_AWARD_RECORD AwardRecord;
		public M2C_Resources Resources;
		public M2C_UpdatePoint Points;
		public bool bHaveNewAeard;
	}

	public partial class M2C_MapLogin : ProtocolBase
	{
		public M2C_MapLogin() : base(ProtocolID.M2C_MapLogin) { }
		public bool is_succeeded;
	}

	public partial class M2C_ModifyFlag : ProtocolBase
	{
		/// <summary>
		/// flag is a uint of the same width as the add and del masks in C2M_ModifyFlag.
		/// </summary>
		public M2C_ModifyFlag() : base(ProtocolID.ModifyFlag) { }
		public uint flag;
	}

	public partial class M2C_Note : ProtocolBase
	{
		/// <summary>
		/// Has the same fields as A2C_Note in the same order, plus bShowTitle after them.
		/// </summary>
		public M2C_Note() : base(ProtocolID.Note) { }
		public uint uNoteID;
		public string[] Params;
		public bool bShowTitle;
	}

	public partial class M2C_PVPAward : ProtocolBase
	{
		/// <summary>
		/// Puts the player's DB_PVP_DATA Self before the shared reward fields.
		/// </summary>
		public M2C_PVPAward() : base(ProtocolID.PVPAward) { }
		public DB_PVP_DATA Self;
		public int Money;
		public long Reputation;
		public long FreePoint;
		public long Exp;
		public long AP;
		public DB_ITEM_DATA[] Item;
		public DB_HERO_DATA[] Hero;
	}

	public partial class M2C_PVPFinish : ProtocolBase
	{
		public M2C_PVPFinish() : base(ProtocolID.M2C_PVPFinish) { }
		public DB_PVP_DATA PVP;
		public uint flag;
	}

	public partial class M2C_PVPRecord : ProtocolBase
	{
		public M2C_PVPRecord() : base(ProtocolID.PVPRecord) { }
		public DB_PVP_RECORD[] Records;
	}

	public partial class M2C_PVPTeam : ProtocolBase
	{
		public M2C_PVPTeam() : base(ProtocolID.PVPTeam) { }
		public DB_PVP_DATA Self;
	}

	public partial class M2C_PlayerMail : ProtocolBase
	{
		public M2C_PlayerMail() : base(ProtocolID.PlayerMail) { }
		public M2C_DB_MAIL_DATA[] playerMailDBData;
	}

	public partial class M2C_PointRecord : ProtocolBase
	{
		public M2C_PointRecord() : base(ProtocolID.PointRecord) { }
		public DB_POINT_RECORD[] point_records;
	}

	public partial class M2C_PostGuildMsg : ProtocolBase
	{
		public M2C_PostGuildMsg() : base(ProtocolID.PostGuildMsg) { }
		public byte cResult;
		public M2C_DB_GUILDMSG_DATA[] GuildMsgAll;
		public DB_GUILDMEMBER_DATA[] memberList;
	}

	public partial class M2C_ProduceContinueCode : ProtocolBase
	{
		public M2C_ProduceContinueCode() : base(ProtocolID.ProduceContinueCode) { }
		public long DeadLine;
	}

	public partial class M2C_RankUpHero : ProtocolBase
	{
		public M2C_RankUpHero() : base(ProtocolID.RankUpHero) { }
		public DB_HERO_DATA Eater;
		public DB_ITEM_DATA[] MaterialItems;
		public long[] MaterialHeros;
		public long Money;
	}

	public partial class M2C_ReadMail : ProtocolBase
	{
		public M2C_ReadMail() : base(ProtocolID.ReadMail) { }
		public long UniqID;
	}

	public partial class M2C_ReciveEnergy : ProtocolBase
	{
		public M2C_ReciveEnergy() : base(ProtocolID.ReciveEnergy) { }
		public string pSenderID;
		public M2C_Resources NewData;
	}

	public partial class M2C_ReciveEnergys : ProtocolBase
	{
		public M2C_ReciveEnergys() : base(ProtocolID.ReciveEnergys) { }
		public string[] pSenderID;
		public M2C_Resources NewData;
	}

	public partial class M2C_Reconnect : M2C_ReloadBase
	{
		/// <summary>
		/// Derives from M2C_ReloadBase, so it also carries the five new_* arrays. It adds
		/// setting_md5, a single ulong crc and a success boolean.
		/// </summary>
		public M2C_Reconnect() : base(ProtocolID.M2C_Reconnect) { }
		public string setting_md5;
		public ulong crc;
		public bool success;
	}

	public partial class M2C_RefreshItemList : ProtocolBase
	{
		public M2C_RefreshItemList() : base(ProtocolID.RefreshItemList) { }
		public DB_ITEM_DATA[] itemList;
	}

	public partial class M2C_RejectGuildApply : ProtocolBase
	{
		public M2C_RejectGuildApply() : base(ProtocolID.RejectGuildApply) { }
		public DB_GUILDMEMBER_DATA[] waitApplyList;
		public byte cResult;
		public DB_GUILD_DATA guild;
	}

	public partial class M2C_Reload : M2C_ReloadBase
	{
		/// <summary>
		/// Also derives from M2C_ReloadBase. Where M2C_Reconnect has one crc, this holds separate
		/// android_crc and iphone_crc values of type ulong.
		/// </summary>
		public M2C_Reload() : base(ProtocolID.M2C_Reload) { }
		public string setting_md5;
		public ulong android_crc;
		public ulong iphone_crc;
	}

	/// <summary>What M2C_Reconnect and M2C_Reload both bring: news since the last login.</summary>
	public partial class M2C_ReloadBase : ProtocolBase
	{
		/// <summary>
		/// The public parameterless constructor passes no ID on, so it relies on ProtocolBase's own
		/// parameterless constructor to supply one.
		/// </summary>
		public M2C_ReloadBase() { }
		/// <summary>
		/// Only the two subclasses call this protected constructor, each passing its own ID.
		/// </summary>
		protected M2C_ReloadBase(ProtocolID id) : base(id) { }
		public M2C_DB_FRIEND_DATA[] new_friends;
		public M2C_DB_CHECKFRIEND_DATA[] new_check_friends;
		public M2C_DB_MAIL_DATA[] new_mails;
		public M2C_DB_GOVERNMENT_DATA[] new_governments;
		public DB_ACTIVITY_DATA[] new_activities;
	}

	public partial class M2C_RequestFriendInfo : ProtocolBase
	{
		public M2C_RequestFriendInfo() : base(ProtocolID.RequestFriendInfo) { }
	}

	public partial class M2C_RequestGuildBossList : ProtocolBase
	{
		public M2C_RequestGuildBossList() : base(ProtocolID.RequestGuildBossList) { }
		public DB_GUILDBOSS_DATA[] guildBossList;
	}

	public partial class M2C_RequestMate : ProtocolBase
	{
		public M2C_RequestMate() : base(ProtocolID.RequestMate) { }
		public DB_RANK_DATA[] Mates;
		public M2C_DB_FRIEND_DATA[] Friends;
		public string[] DelFriends;
	}

	public partial class M2C_RequestMember : ProtocolBase
	{
		public M2C_RequestMember() : base(ProtocolID.RequestMember) { }
		public M2C_DB_ADVENTURER_DATA[] adventurers;
	}

	public partial class M2C_RequestOpenGuildBoss : ProtocolBase
	{
		public M2C_RequestOpenGuildBoss() : base(ProtocolID.RequestOpenGuildBoss) { }
		public DB_GUILD_DATA guild;
		public DB_GUILDBOSS_DATA[] guildBossList;
	}

	public partial class M2C_Resources : ProtocolBase
	{
		/// <summary>
		/// Has an ID of its own but is mostly nested, for example in M2C_BattleResult,
		/// M2C_BuyItemShop, M2C_EnergyResume, M2C_SelfData and M2C_UseItem. level is a byte (0 to
		/// 255), energy is a float, and the other amounts are longs.
		/// </summary>
		public M2C_Resources() : base(ProtocolID.Resources) { }
		public byte level;
		public long exp;
		public long money;
		public long reputation;
		public long extraenergy;
		public float energy;
		public long lGuildPoint;
	}

	public partial class M2C_SaveAward : ProtocolBase
	{
		public M2C_SaveAward() : base(ProtocolID.SaveAward) { }
		public int Money;
		public long Reputation;
		public long FreePoint;
		public long Exp;
		public long AP;
		public DB_ITEM_DATA[] Item;
		public DB_HERO_DATA[] Hero;
		public byte cType;
		public uint uAwardID;
	}

	public partial class M2C_SaveStory : ProtocolBase
	{
		public M2C_SaveStory() : base(ProtocolID.SaveStory) { }
		public uint uStoryID;
	}

	public partial class M2C_SelfData : ProtocolBase
	{
		/// <summary>
		/// The largest reply. It combines account fields, limits, a nested M2C_Resources and many
		/// lists, with the fields in the order listed.
		/// </summary>
		public M2C_SelfData() : base(ProtocolID.SelfData) { }
		public long login_id;
		public string pName;
		public long lPoints;
		public long lFreePoints;
		public long lTotalPoints;
		public long lTotalFreePoints;
		public byte cType;
		/// <summary>
		/// A bit set over M2G_Login.EnumFlag. For example, uFlag = 7 means eFLAG_TUTORIAL_1,
		/// eFLAG_TUTORIAL_2 and eFLAG_TUTORIAL_3 are set (1 + 2 + 4), and the other tutorial bits
		/// are clear.
		/// </summary>
		public uint uFlag;
		public byte cServant;
		/// <summary>
		/// HeroLimit, ItemLimit and FriendLimitEx are ints; M2C_UseItem returns three ints with the
		/// same names.
		/// </summary>
		public int HeroLimit;
		public int ItemLimit;
		public int FriendLimitEx;
		public string pMessage;
		public long lgovernment;
		public string pInviteId;
		public long lFriendNumber;
		public long lLeader;
		public uint InviteNumber;
		public bool IsInvite;
		public long lLoginToday;
		public long lVipTime;
		public uint uBuyEnergyTimes;
		public long lBuyEnergyTimesDate;
		public DB_WORLDBOSS_DATA WorldBoss;
		public byte cAchievementGet;
		public long AchievementTime;
		public byte cGoldFinger;
		public long lGoldFingerTime;
		public M2C_Resources ResourcesData;
		public uint[] Map;
		public M2C_DB_FRIEND_DATA[] FriendList;
		public M2C_DB_CHECKFRIEND_DATA[] CheckCFriendList;
		public DB_GUILDMEMBER_DATA[] ApplayGuildList;
		public M2C_ACTIVITYLOG_DATA[] ActivityLogData;
		public DB_HEROBOOK_DATA[] HeroBook;
		public M2C_DB_MAIL_DATA[] MailData;
		public DB_EXPLOREMAP_DATA[] ExploreMaps;
		public DB_GUILDBOSS_RECORD_DATA[] m_GuildBossRecordList;
	}

	public partial class M2C_SellHeros : ProtocolBase
	{
		/// <summary>
		/// Built with ProtocolID.SendEnergysRealtime, the same ID as C2M_SellHeros. It returns
		/// Money as a long and the sold heroes as long IDs.
		/// </summary>
		public M2C_SellHeros() : base(ProtocolID.SendEnergysRealtime) { }
		public long Money;
		public long[] heros;
	}

	public partial class M2C_SellItem : ProtocolBase
	{
		public M2C_SellItem() : base(ProtocolID.SellItem) { }
		public DB_ITEM_DATA[] UpdateItems;
	}

	public partial class M2C_SendEnergy : ProtocolBase
	{
		public M2C_SendEnergy() : base(ProtocolID.SendEnergy) { }
		public string pReciverID;
	}

	public partial class M2C_SendEnergys : ProtocolBase
	{
		public M2C_SendEnergys() : base(ProtocolID.SendEnergys) { }
		public string[] pReciverID;
	}

	public partial class M2C_SendMail : ProtocolBase
	{
		public M2C_SendMail() : base(ProtocolID.SendMail) { }
		public bool IsSuccess;
		public string Msg;
	}

	public partial class M2C_TalkToHero : ProtocolBase
	{
		public M2C_TalkToHero() : base(ProtocolID.TalkToHero) { }
		public uint hero;
		public int newfeeling;
		public int Dialog;
	}

	public partial class M2C_Team : ProtocolBase
	{
		public M2C_Team() : base(ProtocolID.Team) { }
		public long[] team;
	}

	public partial class M2C_Teams : ProtocolBase
	{
		public M2C_Teams() : base(ProtocolID.Teams) { }
		public long[] team;
	}

	public partial class M2C_UPdateFriendNumber : ProtocolBase
	{
		public M2C_UPdateFriendNumber() : base(ProtocolID.UPdateFriendNumber) { }
		public long lFriendNumber;
	}

	public partial class M2C_UpdateAchievement : ProtocolBase
	{
		public M2C_UpdateAchievement() : base(ProtocolID.UpdateAchievement) { }
		public DB_ACHIEVEMENT_DATA achievement;
	}

	public partial class M2C_UpdateAdventurerBook : ProtocolBase
	{
		public M2C_UpdateAdventurerBook() : base(ProtocolID.AdventurerBook) { }
		public DB_HEROBOOK_DATA[] dbBookData;
	}

	public partial class M2C_UpdateGuildBossRecord : ProtocolBase
	{
		public M2C_UpdateGuildBossRecord() : base(ProtocolID.UpdateGuildBossRecord) { }
		public DB_GUILDBOSS_RECORD_DATA guildBossRecord;
	}

	public partial class M2C_UpdateItemChange : ProtocolBase
	{
		public M2C_UpdateItemChange() : base(ProtocolID.UpdateItemChange) { }
		public uint[] ItemChanges;
	}

	public partial class M2C_UpdateMessage : ProtocolBase
	{
		public M2C_UpdateMessage() : base(ProtocolID.UpdateMessage) { }
		public string pMessage;
	}

	public partial class M2C_UpdatePoint : ProtocolBase
	{
		/// <summary>
		/// Answers C2M_RequestPoint, which is built with the same ProtocolID.UpdatePoint. It is
		/// also nested in M2C_BattleReborn, M2C_BuyItemShop, M2C_CheckIfPurchaseFinishedForCN,
		/// M2C_CrystalChange, M2C_EnergyResume, M2C_MONTHLOGIN, M2C_UseItem and
		/// M2C_WorldBossResume.
		/// </summary>
		public M2C_UpdatePoint() : base(ProtocolID.UpdatePoint) { }
		public long lPoint;
		public long lTotalPoint;
		public long lFreePoint;
		public long lTotalFreePoint;
	}

	public partial class M2C_UpdateWorldBoss : ProtocolBase
	{
		public M2C_UpdateWorldBoss() : base(ProtocolID.UpdateWorldBoss) { }
		public DB_WORLDBOSS_DATA WorldBoss;
	}

	public partial class M2C_UseItem : ProtocolBase
	{
		/// <summary>
		/// Repeats the ItemUID that was sent, then nests resources and points, then gives the three
		/// limits and the items and heroes gained, with an int nResult last.
		/// </summary>
		public M2C_UseItem() : base(ProtocolID.UseItem) { }
		public long ItemUID;
		public M2C_Resources Resource;
		public M2C_UpdatePoint Point;
		public int HeroLimit;
		public int ItemLimit;
		public int FriendLimitEx;
		public DB_ITEM_DATA[] GetItems;
		public DB_HERO_DATA[] GetHeros;
		public int nResult;
	}

	public partial class M2C_WorldBossResume : ProtocolBase
	{
		/// <summary>
		/// Nests the points as a field named UpdatePoint, the same as its type name.
		/// </summary>
		public M2C_WorldBossResume() : base(ProtocolID.WorldBossResume) { }
		public DB_WORLDBOSS_DATA WorldBoss;
		public M2C_UpdatePoint UpdatePoint;
	}

	public partial class M2C_WorshipMember : ProtocolBase
	{
		/// <summary>
		/// Returns the guild, its member list and an item list in one reply.
		/// </summary>
		public M2C_WorshipMember() : base(ProtocolID.WorshipMember) { }
		public DB_ITEM_DATA[] itemList;
		public DB_GUILD_DATA guild;
		public DB_GUILDMEMBER_DATA[] memberList;
	}
}
