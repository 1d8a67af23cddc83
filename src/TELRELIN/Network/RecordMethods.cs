// Behaviour of the records and messages, worked out from their callers; fields they carry are in Records.cs / Messages.cs.
using System;
using System.Collections.Generic;
using TELRELIN.GameData;

namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	/// <summary>A hero; also packs alone (Pack/Load) to copy it.</summary>
	public partial class DB_HERO_DATA : ProtocolBase
	{
		public uint peculiarity;	// _PECULIARITYDATA_ id

		// flag bits
		public const uint FLAG_LOCK = 1;
		public const uint FLAG_PVP = 2;
		public const uint FLAG_TUTORIALDRAW = 4;

		public _HERODATA_ HeroData { get { return _GAMEDATA_<uint, _HERODATA_>.GetData(heroID); } }
		_MAGICDATA_ m_MagicData;	// set by the tutorial's predictions; else the skill's row
		public _MAGICDATA_ MagicData { get { return m_MagicData ?? _GAMEDATA_<uint, _MAGICDATA_>.GetData(skill); } set { m_MagicData = value; } }
		public _PECULIARITYDATA_ PeculiarityData { get { return peculiarity == 0 ? null : _GAMEDATA_<uint, _PECULIARITYDATA_>.GetData(peculiarity); } }
		public _ATTRIBDATA_ Attr { get { return GetAttr(HeroData, level, rank, element); } }
		public uint Cost { get { return HeroData == null ? 0u : (uint)HeroData.nCost; } }

		/// <summary>Attributes at a level: the level 1 values plus the growth per level, +10% per rank above 1.</summary>
		public static _ATTRIBDATA_ GetAttr(_HERODATA_ data, long level, long rank, long element)
		{
			_ATTRIBDATA_ a = new _ATTRIBDATA_();
			if (data == null)
				return a;
			long l = Math.Max(0, level - 1);
			double r = 1.0 + 0.1 * Math.Max(0, rank - 1);
			a.nMaxHP = (int)((data.Attr.nMaxHP + data.AttrGrow.nMaxHP * l) * r);
			a.nATK = (int)((data.Attr.nATK + data.AttrGrow.nATK * l) * r);
			a.nDEF = (int)((data.Attr.nDEF + data.AttrGrow.nDEF * l) * r);
			a.nResume = (int)((data.Attr.nResume + data.AttrGrow.nResume * l) * r);
			return a;
		}

		public static DB_HERO_DATA CreateHero(uint heroID, long rank, long uniqID = 0)
		{
			DB_HERO_DATA hero = new DB_HERO_DATA();
			_HERODATA_ data = _GAMEDATA_<uint, _HERODATA_>.GetData(heroID);
			hero.heroID = heroID;
			hero.uniqID = uniqID;
			hero.rank = (int)rank;
			hero.level = 1;
			if (data != null)
			{
				hero.type = data.cType;
				hero.element = data.cElement;
				hero.skill = data.uSkill;
				hero.peculiarity = data.uPeculiarity;
			}
			hero.puzzle_skill = DecidePuzzleSkill(hero.type, hero.element, data);
			return hero;
		}

		/// <summary>The puzzle skill a hero of this type and element gets: its hero's first puzzle, else one per type and element.</summary>
		public static uint DecidePuzzleSkill(long type, long element, _HERODATA_ data)
		{
			if (data != null && data.nPuzzle.Length > 0)
				return (uint)data.nPuzzle[0];
			return (uint)(500 + type * 10 + element);
		}

		/// <summary>A hero from what Pack wrote.</summary>
		public static DB_HERO_DATA Load(byte[] data)
		{
			DB_HERO_DATA hero = new DB_HERO_DATA();
			hero.Unpack(data);
			return hero;
		}

		public byte GetLevelLimit() { return (byte)Math.Min(byte.MaxValue, 20 + 10 * Math.Max(1, rank)); }

		/// <summary>Team power of the hero: its HP, attack and recovery (or the buffed values given).</summary>
		public int GetPowerCost() { _ATTRIBDATA_ a = Attr; return GetPowerCost(a.nMaxHP, a.nATK, a.nResume); }
		public int GetPowerCost(int hp, int atk, int resume) { return hp / 10 + atk / 5 + resume / 3; }

		/// <summary>Exp this hero gives when eaten by a hero of `element` (+50% same element).</summary>
		public long GetCombineExp(long element)
		{
			return GetCombineExp(HeroData, level, rank, element == this.element) + exp / 2;
		}

		/// <summary>Exp a hero of this data, level and rank gives when eaten: 100 x rank x level, +50% of the same element.</summary>
		public static long GetCombineExp(_HERODATA_ data, long level, long rank, bool sameElement)
		{
			long e = 100L * Math.Max(1L, rank) * Math.Max(1L, level);
			return sameElement ? e * 3 / 2 : e;
		}

		/// <summary>Money to combine this hero with `count` heroes.</summary>
		public long GetNeedMoney(int count) { return 100L * Math.Max((byte)1, level) * count; }
		public long GetRankUpNeedMoney() { return 5000L * Math.Max(1, rank); }
		public int GetSellPrice() { return (int) 100L * Math.Max(1, rank) * Math.Max((byte)1, level); }

		/// <summary>Heroes (hero ids) needed to rank up: the hero's uRankUpHero.</summary>
		public List<uint> GetRankUpHeroMaterial() { return new List<uint>(HeroData == null ? new uint[0] : HeroData.uRankUpHero); }
		/// <summary>Items (item ids) needed to rank up: the hero's uRankUpItem.</summary>
		public List<uint> GetRankUpItemMaterial() { return new List<uint>(HeroData == null ? new uint[0] : HeroData.uRankUpItem); }

		/// <summary>Slot (1..4) of the hero in team `team` of PlayerParams.m_Team (4 slots a team), 0 if not in it.</summary>
		public int GetTeamPos(int team)
		{
			long[] t = GData.PlayerParams.m_Team;
			for (int i = 0; i < 4; i++)
				if (team * 4 + i < t.Length && t[team * 4 + i] == uniqID && uniqID != 0)
					return i + 1;
			return 0;
		}

		/// <summary>Puts the hero at slot pos (1..4) of team `team`, or takes it out with pos 0.</summary>
		public void SetTeamPos(int team, int pos)
		{
			long[] t = GData.PlayerParams.m_Team;
			int old = GetTeamPos(team);
			if (old > 0)
				t[team * 4 + old - 1] = 0;
			if (pos > 0 && team * 4 + pos - 1 < t.Length)
				t[team * 4 + pos - 1] = uniqID;
		}

		public bool IsOrganize()
		{
			long[] t = GData.PlayerParams.m_Team;
			for (int i = 0; i < t.Length; i++)
				if (t[i] == uniqID && uniqID != 0)
					return true;
			return false;
		}

		public bool IsExplore()
		{
			foreach (DB_EXPLOREMAP_DATA map in GData.PlayerParams.m_ExploreMaps.Values)
				if (map.ExploreHeros != null && Array.IndexOf(map.ExploreHeros, uniqID) >= 0)
					return true;
			return false;
		}

		public bool IsLock() { return (flag & FLAG_LOCK) != 0; }
		public void SetLock(bool value) { flag = value ? flag | FLAG_LOCK : flag & ~FLAG_LOCK; }
		public bool IsPVP() { return (flag & FLAG_PVP) != 0; }
		public void SetPVP(bool value) { flag = value ? flag | FLAG_PVP : flag & ~FLAG_PVP; }
		public bool IsTutorialDraw() { return (flag & FLAG_TUTORIALDRAW) != 0; }
	}

	public partial class DB_ITEM_DATA
	{
		public enum eTypeDef : byte
		{
			Expand = (byte)_ITEMDATA_.ITEMTYPE.ITEM_HEROPLACE,	// an item that expands a fence
		}

		public _ITEMDATA_ ItemData { get { return _GAMEDATA_<uint, _ITEMDATA_>.GetData(ItemID); } }

		public static DB_ITEM_DATA CreateItem(uint itemID, int num = 1)
		{
			return new DB_ITEM_DATA { ItemID = itemID, Num = num };
		}

		/// <summary>Item written as "itemID,num[,uniqID]" (ToString gives the same: PlayerParams.GetItemList copies items this way and keeps their unique id).</summary>
		public static DB_ITEM_DATA Load(string text)
		{
			string[] p = text.Split(',');
			DB_ITEM_DATA item = CreateItem(uint.Parse(p[0]), p.Length > 1 ? int.Parse(p[1]) : 1);
			item.UniqID = p.Length > 2 ? long.Parse(p[2]) : 0;
			return item;
		}

		public override string ToString() { return ItemID + "," + Num + "," + UniqID; }
	}

	public partial class DB_HEROBOOK_DATA
	{
		public static DB_HEROBOOK_DATA CreateHeroBook(uint hero)
		{
			return new DB_HEROBOOK_DATA { hero = hero, feeling = 0 };
		}
	}

	public partial class DB_ACTIVITY_DATA
	{
		public long StartTime;	// ticks
		public long EndTime;	// ticks
		public bool IsActive(DateTime now) { return now.Ticks >= StartTime && now.Ticks < EndTime; }
		public TimeSpan Remains(DateTime now) { return EndTime > now.Ticks ? new TimeSpan(EndTime - now.Ticks) : TimeSpan.Zero; }
	}

	public partial class DB_ACTIVITYAWARD_DATA
	{
		public enum STATUS : byte { WAIT = 0, GOT = 1 }
	}

	public partial class M2C_DB_GOVERNMENT_DATA
	{
		public bool IsActive(DateTime now) { return now.Ticks >= lStartTime && (lEndTime == 0 || now.Ticks < lEndTime); }
	}

	public partial class DB_EXPLOREMAP_DATA
	{
		public bool IsExploreEnd(DateTime now) { return now.Ticks >= EndTime; }
	}

	public partial class M2C_DB_MAIL_DATA
	{
		public byte cFlag;	// bit 1 read, bit 2 locked, bit 4 items taken
		public bool IsRead() { return (cFlag & 1) != 0; }
		public void SetRead(bool value) { cFlag = (byte)(value ? cFlag | 1 : cFlag & ~1); }
		public bool IsLock() { return (cFlag & 2) != 0; }
		public void SetLock(bool value) { cFlag = (byte)(value ? cFlag | 2 : cFlag & ~2); }
		public bool IsGetItem() { return (cFlag & 4) != 0; }
		public void SetGetItem(bool value) { cFlag = (byte)(value ? cFlag | 4 : cFlag & ~4); }
	}

	public partial class M2C_DB_FRIEND_DATA
	{
		public const long EnergyCoolTicks = TimeSpan.TicksPerDay;
		public bool bLock;
		public long ColdTime;	// ticks until which this friend cannot be taken as a mate again
		public bool IsLock() { return bLock; }
		public void SetLock(bool value) { bLock = value; }
		/// <summary>Whether energy was sent to this friend within the cool time.</summary>
		public bool IsColding(long nowTicks) { return nowTicks - lUserSendTime < EnergyCoolTicks; }
		public bool IsSendEnergy(long nowTicks) { return IsColding(nowTicks); }
		/// <summary>Seconds until energy from this friend can be received again (0 = now).</summary>
		public int IsGetEnergy(long nowTicks) { long left = lUserRecieveTime + EnergyCoolTicks - nowTicks; return left > 0 ? (int)(left / TimeSpan.TicksPerSecond) : 0; }
	}

	public partial class DB_GUILD_SHOP_DATA
	{
		/// <summary>Contributions a day, of each kind (money, points).</summary>
		public const int MAX_CONTRIBUTIONS = 5;
		/// <summary>Contributions left today to a member whose last one was at `time` (ticks), the `times`-th of that day.</summary>
		public static int GetLeftTime(long time, long times)
		{
			return new DateTime(time).Date != GData.ServerTime.Date ? MAX_CONTRIBUTIONS : (int)Math.Max(0, MAX_CONTRIBUTIONS - times);
		}
		/// <summary>The cost of the day's `times`-th contribution (from 1): it rises with each one.</summary>
		public static int GetSpendMoney(long times) { return (int)(10000L * times); }
		public static int GetSpendPoint(long times) { return (int)(10L * times); }
		public static int GetReturnGuildPointByMoney(long times) { return 10; }
		public static int GetReturnGuildPointByPoint(long times) { return 50; }
		public static int GetReturnContributionByMoney(long times) { return 10; }
		public static int GetReturnContributionByPoint(long times) { return 50; }
	}

	public partial class DB_GUILDMEMBER_DATA
	{
		public byte cContributionTimes;
		public byte cPointContributionTimes;
		public long lContributionDateTime;
		public long lContributionPointTime;
		public byte cWorshipCount;
		public long lWorshipTime;
	}

	public partial class DB_GUILD_DATA { public long lGuildActivity; }
	public partial class DB_RANK_DATA
	{
		public long LoginTime;

		/// <summary>The rankings C2M_GetRank asks for (its RankType).</summary>
		public enum RankType : uint
		{
			RT_PLAYER_LV = 1,
			RT_LEADER_ACHIEVE = 2,
			RT_PLAYER_ACHIEVE = 3,
			RT_PvP_Activity_DAY = 101,
			RT_PvP_Activity_WEEK = 102,
			RT_PvP_Activity_MONTH = 103,
		}
	}
	public partial class DB_WORLDBOSS_DATA { public long UpdateTime; public uint Times; public uint Percent; public uint LastPercent; }
	public partial class DEPOSIT_COMSUME_DATA { public byte cType; public int nPoint; public long lTime; }

	public partial class DB_PVP_DATA
	{
		public string InviteID;
		public uint Rank;
		public uint Times;
		public long UpdateTime;

		/// <summary>Reads "InviteID,Name,Level,Score,n,hero1..heron,m,hero1..herom" (defence then attack team; the battle's M2C_CreateBattle.param
		/// with '#' for ','), each hero "uniqID/heroID/type/element/rank/level" (or its uniqID alone): fills the team ids and heroes.</summary>
		public void Parse(string text)
		{
			string[] p = text.Split(',');
			int i = 0;
			InviteID = p[i++]; Name = p[i++]; Level = byte.Parse(p[i++]); Score = int.Parse(p[i++]);
			int n = int.Parse(p[i++]); DefTeamIDs = new long[n]; DefTeams = new DB_HERO_DATA[n];
			for (int k = 0; k < n; k++) DefTeamIDs[k] = (DefTeams[k] = ParseHero(p[i++])).uniqID;
			int m = i < p.Length ? int.Parse(p[i++]) : 0; AtkTeamIDs = new long[m]; AtkTeams = new DB_HERO_DATA[m];
			for (int k = 0; k < m; k++) AtkTeamIDs[k] = (AtkTeams[k] = ParseHero(p[i++])).uniqID;
		}

		static DB_HERO_DATA ParseHero(string text)
		{
			string[] h = text.Split('/');
			DB_HERO_DATA hero = new DB_HERO_DATA() { uniqID = long.Parse(h[0]) };
			if (h.Length >= 6)
			{
				hero.UniqID = hero.uniqID; hero.heroID = uint.Parse(h[1]); hero.type = byte.Parse(h[2]); hero.element = byte.Parse(h[3]);
				hero.rank = int.Parse(h[4]); hero.level = byte.Parse(h[5]);
			}
			return hero;
		}
	}

	public partial class M2C_Team
	{
		/// <summary>Index in PlayerParams.m_Team of slot `pos` (1..4) of team `team`: 4 slots a team.</summary>
		public static int IndexOf(int team, int pos) { return team * 4 + pos - 1; }
	}

	public partial class M2C_Reconnect { public long server_time; }

	public partial class M2C_BattleResult
	{
		public _POINTDATA_ PointData { get { return _GAMEDATA_<uint, _POINTDATA_>.GetData(point); } }
		public _VESTIGESDATA_ VestigesData { get { _POINTDATA_ p = PointData; return p == null ? null : _GAMEDATA_<uint, _VESTIGESDATA_>.GetData(p.uGroup); } }
	}

	public partial class C2A_NotifyToken
	{
		/// <summary>Keeps the device's push token, without the "&lt;&gt;" and spaces some devices wrap it in.</summary>
		public void Parse(string text)
		{
			token = text == null ? string.Empty : text.Replace("<", "").Replace(">", "").Replace(" ", "");
		}
	}
}
