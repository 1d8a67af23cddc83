/*
 * Names string table ids so the code can use them in place of raw numbers. There are two uint
 * enums whose values are written out and run in separate consecutive blocks: StringID from 3101 to
 * 3126 and eTextCode from 3201 to 3223, so no number appears in both.
 */
namespace TELRELIN.GameData
{
	/// <summary>String table ids the guild and achievement windows name.</summary>
	public enum StringID : uint
	{
		/// <summary>
		/// Every member carries its own explicit value, so reordering or inserting members leaves
		/// the others' numbers unchanged. A new id must not reuse a number already taken.
		/// </summary>
		STRID_GUILD_TITLE = 3101,
		STRID_GUILD_NAME = 3102,
		STRID_GUILD_LEADER = 3103,
		STRID_GUILD_PEOPLE = 3104,
		STRID_GUILD_POINT = 3105,
		STRID_GUILD_CONTEXT = 3106,
		STRID_GUILD_CONTECT_TIP = 3107,
		STRID_GUILD_TIP = 3108,
		STRID_GUILD_BACKTIP = 3109,
		STRID_GUILD_NOGUILD = 3110,
		STRID_GUILD_CREATETIP = 3111,
		STRID_GUILD_CREATESUCCESS = 3112,
		STRID_GUILD_CREATEEROR01 = 3113,
		STRID_GUILD_CREATEEROR02 = 3114,
		STRID_GUILD_POSTMSG_TIP = 3115,
		STRID_GUILD_POSTMSG_SUCCESS = 3116,
		STRID_GUILD_POST_NOPOWER = 3117,
		STRID_G_DB_SaveError = 3118,
		STRID_G_SHOP_BUY_SUCCESS = 3119,
		STRID_G_TIP_EXCHANGE = 3120,
		STRID_G_TIP_GUILDPOINT_IS_NOT_ENOUGH = 3121,
		STRID_G_TIP_INPUT_ERRORCHAR = 3122,
		STRID_STRING_MEG_FILTER_FALSE = 3123,
		StrId_GuildConfirmNotice = 3124,
		StrId_noticeyes = 3125,
		STRID_ACHIENT_SUBTEXT = 3126,
	}

	/// <summary>String table ids the explore window names.</summary>
	public enum eTextCode : uint
	{
		/// <summary>
		/// The values here start at 3201, which keeps this block apart from StringID's 3101 to
		/// 3126.
		/// </summary>
		Alert = 3201,
		Yes = 3202,
		Sell = 3203,
		HeroFull = 3204,
		ItemFull = 3205,
		PFull = 3206,
		ExpandMax = 3207,
		Shop_Expand = 3208,
		StoreHeroLimit_N = 3209,
		ToIncrease5001Reputation = 3210,
		Check3009ExpandItem = 3211,
		ItemCountNotEnough = 3212,
		CanFinishByConsumePoint = 3213,
		CanUnlockedAfterThisRole_Level = 3214,
		AlreadyUp_N_MaxExploreCount_M = 3215,
		WillWorkXHour_Sub_Pop_Msg_discount = 3216,
		Exploring = 3217,
		PublicReputation_N = 3218,
		Coins_N = 3219,
		Get1001_Rank_Hero_Obj = 3220,
		_N_H = 3221,
		_N_H_M_M = 3222,
		_N_M = 3223,
	}
}
