// Generated from the callers: the records the messages carry (fields in wire order).
using System;
using System.Collections.Generic;

namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	public partial class DB_ACHIEVEMENT_DATA
	{
		public uint uAchievementID;
		public long lUpdateTime;
		public int nFincnt1;
	}

	public partial class DB_ACTIVITYAWARD_DATA
	{
		public bool bLock;
		public int Param;
		public long StartTime;
		public long ExpireTime;
		public uint UniqID;
		public int Type;
		public uint id;
		public string Name;
		public string Condition;
		public uint Reputation;
		public uint Money;
		public uint Point;
		public uint AP;
		public uint Exp;
		public uint Item;
		public uint Hero;
		public int Rank;
		public byte Element;
		public byte HeroType;
		public byte Level;
	}

	public partial class DB_ACTIVITY_DATA
	{
		public int type;
		public uint target;
		public uint VestigesDrop;
		public uint VestigesExp;
		public uint VestigesMoney;
		public uint VestigesDecAP;
		public uint param0;
		public uint param1;
		public int param2;
	}

	public partial class DB_AWARD_RECORD
	{
		public byte AwardType;
		public long UpdateTime;
		public int Count;
	}

	public partial class DB_EXPLOREMAP_DATA
	{
		/// <summary>
		/// Ticks; IsExploreEnd reports the exploration over once the current time's ticks reach
		/// this value, so 0 reads as already ended.
		/// </summary>
		public long EndTime;
		public uint ExploreID;
		/// <summary>
		/// Hero uniqIDs, not hero ids; IsExplore searches each map's array for a hero's uniqID and
		/// skips a null array.
		/// </summary>
		public long[] ExploreHeros;
		public DB_EXPLORETREASURE_DATA[] Treasures;
	}

	public partial class DB_GUILDBOSS_DATA
	{
		public uint uXmlID;
		public long lUniqeID;
	}

	public partial class DB_GUILDBOSS_RECORD_DATA
	{
		public long UpdateTime;
		public uint Times;
		public int Score;
		public int Rank;
		public uint Percent;
		public long LastScore;
		public uint LastRank;
		public int LastPercent;
		public long lGuildBossID;
		public long lUniqeID;
	}

	public partial class DB_GUILDMEMBER_DATA
	{
		public string pName;
		public DB_HERO_DATA Leader;
		public long lUniqueID;
		public byte cLevel;
		public string pTitle;
		public long lContribution;
		public byte cType;
		public long lJoinTime;
		public long lLoginTime;
		public long lGuildID;
	}

	public partial class DB_GUILD_DATA
	{
		public string pName;
		public long lExp;
		public uint uMemberNumber;
		public string pLeaderNmae;
		public long lUniqueID;
		public uint uPic;
		public uint uContribution;
		public string pIntroduction;
	}

	public partial class DB_GUILD_SHOP_DATA
	{
		public uint uNeedGuildPoint;
		public string pName;
		public long lUID;
		public uint uItemID;
	}

	public partial class DB_HEROBOOK_DATA
	{
		/// <summary>
		/// CreateHeroBook starts it at 0.
		/// </summary>
		public short feeling;
		public uint hero;
	}

	public partial class DB_HERO_DATA
	{
		/// <summary>
		/// Key of the _HERODATA_ row; when no row is found Attr is all zero, Cost is 0 and the
		/// rank-up material lists are empty.
		/// </summary>
		public uint heroID;
		/// <summary>
		/// Bit set of FLAG_LOCK (1), FLAG_PVP (2) and FLAG_TUTORIALDRAW (4); SetLock and SetPVP
		/// each change only their own bit.
		/// </summary>
		public uint flag;
		/// <summary>
		/// Stored in PlayerParams.m_Team slots and exploration lists; GetTeamPos and IsOrganize
		/// never match a zero id.
		/// </summary>
		public long uniqID;
		/// <summary>
		/// ParseHero copies uniqID here only when the hero text carries all six fields; otherwise
		/// it stays 0.
		/// </summary>
		public long UniqID;
		public byte type;
		public byte element;
		/// <summary>
		/// Each rank above 1 adds 10% to the attributes and 10 to the level limit; e.g. rank 2,
		/// level 10, base ATK 100 growing 5 a level gives (100 + 5 x 9) x 1.1 = 159 after
		/// truncation, with a limit of 40.
		/// </summary>
		public int rank;
		/// <summary>
		/// Growth counts from level 1, so level 0 and 1 both give the base values.
		/// </summary>
		public byte level;
		/// <summary>
		/// Half of it is added to the exp the hero gives when combined into another.
		/// </summary>
		public long exp;
		/// <summary>
		/// Chosen by DecidePuzzleSkill: the hero data's first nPuzzle entry, else 500 + type x 10 +
		/// element, e.g. type 2, element 3 gives 523.
		/// </summary>
		public uint puzzle_skill;
		/// <summary>
		/// MagicData reads this row unless a tutorial prediction has set m_MagicData.
		/// </summary>
		public uint skill;
	}

	public partial class DB_ITEM_DATA
	{
		/// <summary>
		/// Round-trips through ToString and Load as "ItemID,Num,UniqID"; Load defaults Num to 1 and
		/// UniqID to 0 when they are missing.
		/// </summary>
		public int Num;
		public uint ItemID;
		public long UniqID;
	}

	public partial class DB_POINT_RECORD
	{
		public long update_time;
		public int count;
		public uint point;
	}

	public partial class DB_PVP_DATA
	{
		/// <summary>
		/// Parse fills DefTeams and DefTeamIDs together, so index k of both is the same hero; hero
		/// text with fewer than six parts yields only its uniqID.
		/// </summary>
		public DB_HERO_DATA[] DefTeams;
		public string Name;
		public byte Level;
		public int Score;
		public long[] DefTeamIDs;
		/// <summary>
		/// Left with length 0 when the text ends after the defence team.
		/// </summary>
		public DB_HERO_DATA[] AtkTeams;
		public long[] AtkTeamIDs;
	}

	public partial class DB_PVP_RECORD
	{
		public DB_PVP_DATA Rival;
		public string AtkerID;
		public bool IsAtkFail;
		public long RecordTime;
	}

	public partial class DB_RANK_DATA
	{
		public int Rank;
		public string InviteID;
		public DB_HERO_DATA Leader;
		public byte Level;
		public string Name;
		public int Type;
		public int Count;
	}

	public partial class DB_SHOP_DATA
	{
		public int SellCount;
		public uint NeedPoint;
		public uint NeedMoney;
		public uint NeedReputation;
		public long UID;
		public string Name;
		public DB_ITEM_DATA GetItem;
		public DB_HERO_DATA GetHero;
	}

	public partial class DB_WORLDBOSS_DATA
	{
		public uint LastScore;
		public uint Score;
		public uint LastRank;
		public uint Rank;
		public DB_HERO_DATA Leader;
		public int Level;
		public string Name;
	}

	public partial class M2C_ACTIVITYLOG_DATA
	{
		public int nActivityID;
		public int nBattleID;
		public byte cScore;
	}

	public partial class M2C_DB_ADVENTURER_DATA
	{
		public long lUniqueID;
	}

	public partial class M2C_DB_AWARD_DATA
	{
		public uint uAwardID;
		public long lFinishTime;
	}

	public partial class M2C_DB_CHECKFRIEND_DATA
	{
		public string InviteID;
		public string InviteName;
		public DB_HERO_DATA InviteLeader;
		public int Type;
		public byte InviteLevel;
		public long InviteLoginTime;
		public long UniqID;
	}

	public partial class M2C_DB_FRIEND_DATA
	{
		public string pFriendName;
		public string pFriendID;
		public DB_HERO_DATA Leader;
		public long lUniqueID;
		public long lLoginTime;
		public byte cLevel;
		/// <summary>
		/// Ticks; while less than a day (EnergyCoolTicks) has passed since this, IsColding and
		/// IsSendEnergy return true.
		/// </summary>
		public long lUserSendTime;
		/// <summary>
		/// Ticks; IsGetEnergy returns the whole seconds until one day after it, e.g. 3 hours ago
		/// leaves 75600.
		/// </summary>
		public long lUserRecieveTime;
		public string pUserID;
		public int Type;
		public string pUserName;
	}

	public partial class M2C_DB_GOVERNMENT_DATA
	{
		public string content;
		public uint uPic;
		public string pUrl;
		public long id;
		public long lStartTime;
		/// <summary>
		/// Ticks; 0 means no end, so IsActive then checks only lStartTime.
		/// </summary>
		public long lEndTime;
	}

	public partial class M2C_DB_GUILDMSG_DATA
	{
		public long lPostTime;
		public string pPostTitle;
		public long lGuildID;
		public long lPostID;
		public long lUniqueID;
		public string pPostName;
		public string pPostContent;
	}

	public partial class M2C_DB_MAIL_DATA
	{
		public string SenderID;
		public DB_HERO_DATA Leader;
		public string Title;
		public string Sender;
		public byte SenderType;
		public long SendTime;
		public string Content;
		public string pGet1;
		public string pGet2;
		public long UniqID;
	}

	public partial class DEPOSIT_COMSUME_DATA
	{
	}

	public partial class DB_EXPLORETREASURE_DATA
	{
		public long NotifyID;
		public long GetTime;
		public long EndTime;
	}
}
