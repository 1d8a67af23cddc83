// Game server stand-in: the in-memory world (accounts, heroes, items, friends, mail, guild, map, PVP, ranks) built at start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using TELRELIN.Network.Protocols.GameClient.GameServer;

namespace GameServer
{
	/// <summary>The rows of setting.xml as text (table name -> rows of attribute -> value), for the ids the world uses.</summary>
	public class Settings
	{
		public readonly Dictionary<string, List<Dictionary<string, string>>> m_Tables = new Dictionary<string, List<Dictionary<string, string>>>();
		public byte[] m_Bytes = new byte[0];
		public string m_MD5 = string.Empty;

		public Settings(string dir) : this(dir, true)
		{
		}

		public Settings(string dir, bool loadTables)
		{
			string file = dir == null ? null : Path.Combine(dir, "setting.xml");
			if (file == null || !File.Exists(file))
				return;
			m_Bytes = File.ReadAllBytes(file);
			m_MD5 = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(m_Bytes)).ToLowerInvariant();
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(new MemoryStream(m_Bytes));
				foreach (XmlNode table in doc.DocumentElement.SelectNodes("table"))
				{
					string name = table.Attributes["name"] != null ? table.Attributes["name"].Value : string.Empty;
					List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
					foreach (XmlNode row in table.SelectNodes("row"))
					{
						Dictionary<string, string> r = new Dictionary<string, string>();
						foreach (XmlAttribute a in row.Attributes)
							r[a.Name] = a.Value;
						rows.Add(r);
					}
					m_Tables[name] = rows;
				}
			}
			catch (Exception e)
			{
				Server.Log("setting.xml unreadable: " + e.Message);
			}
			// the game's own tables too, so the records' rules (prices, costs) read the same rows as the client
			if (!loadTables)
				return;
			try
			{
				TELRELIN.GameData._GAMEDATA_.LoadData(new XmlTextReader(new MemoryStream(m_Bytes)));
			}
			catch (Exception e)
			{
				Server.Log("setting.xml not loaded into the tables: " + e.Message);
			}
		}

		public List<Dictionary<string, string>> Rows(string table)
		{
			List<Dictionary<string, string>> rows;
			return m_Tables.TryGetValue(table, out rows) ? rows : new List<Dictionary<string, string>>();
		}

		public Dictionary<string, string> Row(string table, uint id)
		{
			return Rows(table).FirstOrDefault(r => Get(r, "id") == id);
		}

		public List<uint> Ids(string table)
		{
			return Rows(table).Select(r => Get(r, "id")).Where(i => i != 0).ToList();
		}

		public static uint Get(Dictionary<string, string> row, string field)
		{
			string v;
			uint n;
			if (row == null || !row.TryGetValue(field, out v))
				return 0;
			string first = v.Split(',', ';')[0].Trim();
			return uint.TryParse(first, out n) ? n : 0;
		}

		public static int[] GetArray(Dictionary<string, string> row, string field)
		{
			string v;
			if (row == null || !row.TryGetValue(field, out v) || v.Length == 0)
				return new int[0];
			return v.Split(',', ';').Select(x => { int n; return int.TryParse(x.Trim(), out n) ? n : 0; }).ToArray();
		}
	}

	/// <summary>One player: what the self data, resources and every list reply are computed from.</summary>
	public class Account
	{
		public string m_pAccount;
		public string m_pName;
		public uint m_uInviteID;
		public string InviteId { get { return m_uInviteID.ToString(); } }
		public uint m_uInvitedBy;				// the invite code entered (once), 0 for none
		public long m_lLoginID;
		public string m_pVerify = string.Empty;
		public byte m_cType = 1;
		public byte m_cServant = 1;
		public uint m_uFlag;					// bit 0: tutorial finished
		public byte m_cLevel = 1;
		public long m_lExp;
		public long m_lMoney;
		public long m_lReputation;
		public long m_lGuildPoint;
		public long m_lPoints;					// bought crystals
		public long m_lFreePoints;				// free crystals
		public long m_lTotalPoints;
		public long m_lTotalFreePoints;
		public float m_fEnergySeconds;			// energy as the client counts it: 600 seconds a point
		public DateTime m_EnergyAt = DateTime.Now;
		public long m_lExtraEnergy;
		public uint m_uBuyEnergyTimes;			// energy refills bought on the day of m_lBuyEnergyDate
		public long m_lBuyEnergyDate;
		public int m_nHeroLimit = 60;
		public int m_nItemLimit = 60;
		public int m_nFriendLimitEx;
		public byte m_cGoldFinger;				// crystal changes done on the day of m_GoldFingerTime
		public DateTime m_GoldFingerTime = DateTime.MinValue;
		public string m_pMessage = string.Empty;
		public long m_lFriendNumber;
		public DateTime m_LastLogin = DateTime.MinValue;
		public DateTime m_Created = DateTime.Now;

		public SortedList<long, DB_HERO_DATA> m_Heros = new SortedList<long, DB_HERO_DATA>();
		public SortedList<long, DB_ITEM_DATA> m_Items = new SortedList<long, DB_ITEM_DATA>();
		public HashSet<long> m_LockedHeros = new HashSet<long>();
		public long[] m_Team = new long[24];
		public long m_lLeader;

		public List<uint> m_Friends = new List<uint>();				// invite ids
		public HashSet<uint> m_LockedFriends = new HashSet<uint>();
		public Dictionary<uint, long> m_SentEnergy = new Dictionary<uint, long>();		// friend -> ticks
		public Dictionary<uint, long> m_GotEnergy = new Dictionary<uint, long>();		// friend (sender) -> ticks taken
		public Dictionary<uint, long> m_PendingEnergy = new Dictionary<uint, long>();	// sender -> ticks sent to me
		public List<uint> m_Applicants = new List<uint>();			// friend requests to me (invite ids)

		public SortedList<long, M2C_DB_MAIL_DATA> m_Mails = new SortedList<long, M2C_DB_MAIL_DATA>();
		public HashSet<long> m_ReadMails = new HashSet<long>();
		public HashSet<long> m_LockedMails = new HashSet<long>();
		public HashSet<long> m_TakenMails = new HashSet<long>();
		public Dictionary<long, MailAttachment> m_Attachments = new Dictionary<long, MailAttachment>();

		public long m_lGuildID;
		public byte m_cGuildType;				// EnumGuildUserRole: 4 leader, 3 advisor, 2 manager, 1 member
		public string m_pGuildTitle = string.Empty;
		public long m_lContribution;
		public long m_lGuildJoinTime;
		public List<long> m_GuildApplies = new List<long>();	// guilds applied to
		public byte m_cWorshipCount;			// worships given on the day of m_lWorshipTime
		public long m_lWorshipTime;

		public List<uint> m_Map = new List<uint>();				// cleared points
		public SortedList<uint, DB_POINT_RECORD> m_PointRecords = new SortedList<uint, DB_POINT_RECORD>();
		public List<uint> m_Stories = new List<uint>();
		public SortedList<uint, DB_ACHIEVEMENT_DATA> m_Achievements = new SortedList<uint, DB_ACHIEVEMENT_DATA>();
		public byte m_cAchievementGet;			// bonus levels taken on the day of m_lAchievementTime: bit 1 << level
		public long m_lAchievementTime;
		public SortedList<byte, DB_AWARD_RECORD> m_AwardRecords = new SortedList<byte, DB_AWARD_RECORD>();
		public SortedList<uint, M2C_DB_AWARD_DATA> m_Awards = new SortedList<uint, M2C_DB_AWARD_DATA>();
		public SortedList<uint, DB_HEROBOOK_DATA> m_HeroBook = new SortedList<uint, DB_HEROBOOK_DATA>();
		public HashSet<uint> m_HeroBookBonus = new HashSet<uint>();
		public SortedList<uint, DB_EXPLOREMAP_DATA> m_ExploreMaps = new SortedList<uint, DB_EXPLOREMAP_DATA>();

		public long[] m_PVPDefTeam = new long[0];
		public int m_nPVPScore = 1000;
		public List<DB_PVP_RECORD> m_PVPRecords = new List<DB_PVP_RECORD>();
		public HashSet<uint> m_TakenRankAwards = new HashSet<uint>();
		public uint m_uWorldBossScore;
		public bool m_bWorldBossAwardTaken;
		public Dictionary<long, DB_GUILDBOSS_RECORD_DATA> m_GuildBossRecords = new Dictionary<long, DB_GUILDBOSS_RECORD_DATA>();	// guild boss -> my fights
		public uint m_uWorldBossTimes;			// world boss challenges on the day of m_lWorldBossTime
		public long m_lWorldBossTime;

		public string m_pContinueID = string.Empty;
		public string m_pContinuePassword = string.Empty;
		public long m_lContinueDeadLine;

		public long m_lBattlePoint;				// the point of the battle in progress
		public uint m_uBattlePoint;
		public long m_lBattleID;

		/// <summary>Money, reputation and free points given to the account.</summary>
		public void Gain(long money, long reputation, long freePoints)
		{
			m_lMoney += money;
			m_lReputation += reputation;
			m_lFreePoints += freePoints;
			m_lTotalFreePoints += freePoints;
		}

		public float Energy()
		{
			return m_fEnergySeconds + (float)(DateTime.Now - m_EnergyAt).TotalSeconds;
		}

		public void SetEnergy(float seconds)
		{
			m_fEnergySeconds = seconds;
			m_EnergyAt = DateTime.Now;
		}
	}

	public class MailAttachment
	{
		public long m_lMoney;
		public long m_lFreePoint;
		public uint m_uItemID;
		public int m_nItemNum;
		public uint m_uHeroID;
	}

	public class Guild
	{
		public long m_lID;
		public string m_pName;
		public uint m_uPic;
		public string m_pIntroduction = string.Empty;
		public long m_lExp;
		public uint m_uContribution;
		public long m_lActivity;								// guild activity: contributions raise it, opening a guild boss spends it
		public List<uint> m_Members = new List<uint>();			// invite ids, master first
		public List<uint> m_Applicants = new List<uint>();
		public List<M2C_DB_GUILDMSG_DATA> m_Messages = new List<M2C_DB_GUILDMSG_DATA>();
		public List<DB_GUILDBOSS_DATA> m_Bosses = new List<DB_GUILDBOSS_DATA>();
	}

	/// <summary>Everything the stand-in knows, built at start: the main account "player1" and its friends.</summary>
	public class World
	{
		public const uint CLIENT_VERSION = 301652490;
		public const uint FLAG_TUTORIAL = 0x00000001U;

		public Settings m_Settings;
		public int m_nPort;
		public readonly Dictionary<string, Account> m_Accounts = new Dictionary<string, Account>();
		public readonly Dictionary<long, Guild> m_Guilds = new Dictionary<long, Guild>();
		public readonly List<M2C_DB_GOVERNMENT_DATA> m_Governments = new List<M2C_DB_GOVERNMENT_DATA>();
		public readonly List<DB_ACTIVITY_DATA> m_Activities = new List<DB_ACTIVITY_DATA>();	// running events (type 4: the world boss, target its point)
		public readonly List<DB_SHOP_DATA> m_ItemShop = new List<DB_SHOP_DATA>();
		public readonly List<DB_GUILD_SHOP_DATA> m_GuildShop = new List<DB_GUILD_SHOP_DATA>();
		public readonly Random m_Random = new Random(7);
		long m_lNextUniq = 1000;
		uint m_uNextInvite = 100000001;
		long m_lNextLogin = 1;
		int m_nNextAccount = 1;

		public Account Main;

		public World(string settingDir)
		{
			m_Settings = new Settings(settingDir);
			Build();
		}

		public long NewUniq() { return ++m_lNextUniq; }
		public long NewLoginID() { return m_lNextLogin++ * 7919 + DateTime.Now.Ticks % 7919; }
		public long Now { get { return DateTime.Now.Ticks; } }

		public Account ByAccount(string account)
		{
			Account a;
			return account != null && m_Accounts.TryGetValue(account, out a) ? a : null;
		}

		public Account ByInvite(uint invite)
		{
			return m_Accounts.Values.FirstOrDefault(a => a.m_uInviteID == invite);
		}

		/// <summary>How many players entered the account's invite code.</summary>
		public uint InviteNumber(Account a)
		{
			return (uint)m_Accounts.Values.Count(x => x.m_uInvitedBy == a.m_uInviteID);
		}

		public Account ByInvite(string invite)
		{
			uint n;
			if (invite == null)
				return null;
			string digits = new string(invite.Where(char.IsDigit).ToArray());
			return uint.TryParse(digits, out n) ? ByInvite(n) : null;
		}

		public Account ByName(string name)
		{
			return m_Accounts.Values.FirstOrDefault(a => a.m_pName == name);
		}

		public Account ByLogin(long login)
		{
			return m_Accounts.Values.FirstOrDefault(a => a.m_lLoginID == login && login != 0);
		}

		// ---- ids from the setting tables (with fallbacks while they ship no rows)
		public List<uint> HeroIds()
		{
			List<uint> ids = m_Settings.Ids("_HERODATA_");
			return ids.Count > 0 ? ids : new List<uint> { 1, 2, 3, 4, 5, 6 };
		}

		public List<uint> ItemIds()
		{
			List<uint> ids = m_Settings.Ids("_ITEMDATA_");
			return ids.Count > 0 ? ids : new List<uint> { 1, 2, 3 };
		}

		public List<uint> PointIds()
		{
			List<uint> ids = m_Settings.Ids("_POINTDATA_");
			ids.Sort();
			return ids;
		}

		public DB_HERO_DATA NewHero(uint heroID, byte level)
		{
			Dictionary<string, string> row = m_Settings.Row("_HERODATA_", heroID);
			DB_HERO_DATA h = new DB_HERO_DATA();
			h.heroID = heroID;
			h.uniqID = NewUniq();
			h.UniqID = h.uniqID;
			h.level = level;
			h.exp = 0;
			h.type = (byte)Math.Max(1u, Settings.Get(row, "cType"));
			h.element = (byte)Math.Max(1u, Settings.Get(row, "cElement"));
			h.rank = (int)Math.Max(1u, Settings.Get(row, "cRank"));
			h.skill = Settings.Get(row, "uSkill");
			h.puzzle_skill = Settings.Get(row, "uPuzzleSkill");
			return h;
		}

		public DB_HERO_DATA AddHero(Account a, uint heroID, byte level)
		{
			DB_HERO_DATA h = NewHero(heroID, level);
			a.m_Heros.Add(h.uniqID, h);
			if (!a.m_HeroBook.ContainsKey(heroID))
				a.m_HeroBook.Add(heroID, new DB_HEROBOOK_DATA() { hero = heroID, feeling = 0 });
			return h;
		}

		/// <summary>Adds num of the item: to the stack of that item when there is one, else a new stack. Returns the stack.</summary>
		public DB_ITEM_DATA AddItem(Account a, uint itemID, int num)
		{
			DB_ITEM_DATA it = a.m_Items.Values.FirstOrDefault(x => x.ItemID == itemID);
			if (it == null)
			{
				it = new DB_ITEM_DATA() { ItemID = itemID, UniqID = NewUniq(), Num = 0 };
				a.m_Items.Add(it.UniqID, it);
			}
			it.Num += num;
			return it;
		}

		/// <summary>A new account with the starting heroes of its type (1..3), its team and a little of everything.</summary>
		public Account CreateAccount(string name, byte cType, byte cServant)
		{
			Account a = new Account();
			a.m_pAccount = "acc" + (m_nNextAccount++).ToString("0000") + "_" + (DateTime.Now.Ticks % 100000).ToString("00000");
			a.m_pName = name;
			a.m_uInviteID = m_uNextInvite++;
			a.m_cType = cType;
			a.m_cServant = cServant;
			a.m_lMoney = 5000;
			a.m_lFreePoints = 50;
			a.m_lTotalFreePoints = 50;
			a.SetEnergy(20 * 600f);
			List<uint> heroes = HeroIds();
			int first = Math.Max(0, (cType - 1) % Math.Max(1, heroes.Count));
			for (int i = 0; i < 3 && i < heroes.Count; i++)
			{
				DB_HERO_DATA h = AddHero(a, heroes[(first + i) % heroes.Count], 1);
				a.m_Team[i] = h.uniqID;
			}
			a.m_lLeader = a.m_Team[0];
			m_Accounts.Add(a.m_pAccount, a);
			return a;
		}

		public List<Account> Others(Account a)
		{
			return m_Accounts.Values.Where(x => x != a).ToList();
		}

		void Build()
		{
			// the main account: logs in as "player1" (continue code ID its invite id, password "pass1")
			Account main = CreateAccount("Player1", 1, 1);
			m_Accounts.Remove(main.m_pAccount);
			main.m_pAccount = "player1";
			m_Accounts.Add(main.m_pAccount, main);
			main.m_uFlag = FLAG_TUTORIAL;
			main.m_cLevel = 10;
			main.m_lExp = 1200;
			main.m_lMoney = 50000;
			main.m_lReputation = 300;
			main.m_lGuildPoint = 200;
			main.m_lPoints = 20;
			main.m_lTotalPoints = 20;
			main.m_lFreePoints = 300;
			main.m_lTotalFreePoints = 300;
			main.SetEnergy(30 * 600f);
			main.m_pMessage = "Hello from Player1";
			List<uint> heroes = HeroIds();
			for (int i = 0; i < heroes.Count && main.m_Heros.Count < 8; i++)
				AddHero(main, heroes[i], (byte)(1 + i % 5)).rank = 1 + i % 3;
			foreach (uint item in ItemIds().Take(4))
				AddItem(main, item, 3);
			foreach (uint need in m_Settings.Rows("_MARKETDATA_").Select(r => Settings.Get(r, "NeedItem")).Where(x => x != 0).Distinct())
				AddItem(main, need, 10);	// what the item exchange takes
			foreach (uint need in m_Settings.Rows("_HERODATA_").SelectMany(r => Settings.GetArray(r, "uRankUpItem")).Distinct())
				AddItem(main, need, 3);	// what the heroes' rank ups take
			foreach (uint gift in ItemIds().Where(i => Settings.Get(m_Settings.Row("_ITEMDATA_", i), "cType") == 12))
				AddItem(main, gift, 3);	// gifts for the heroes (ITEM_FEELING)
			main.m_pContinueID = main.InviteId;
			main.m_pContinuePassword = TELRELIN.Utility.MD5(System.Text.Encoding.Default.GetBytes("pass1"));
			main.m_lContinueDeadLine = DateTime.Now.AddDays(30).Ticks;
			List<uint> points = PointIds();
			if (points.Count > 0)
			{
				main.m_Map.Add(points[0]);
				main.m_PointRecords.Add(points[0], new DB_POINT_RECORD() { point = points[0], count = 1, update_time = DateTime.Now.AddDays(-1).Ticks });
			}
			List<uint> achievements = m_Settings.Ids("_ACHIEVEMENTDATA_");
			if (achievements.Count == 0)
				achievements = new List<uint> { 1, 2, 3, 4, 5 };
			foreach (uint ach in achievements.Take(5))	// done today: 300 achievement points
				main.m_Achievements.Add(ach, new DB_ACHIEVEMENT_DATA() { uAchievementID = ach, nFincnt1 = Math.Max(1, TELRELIN.GameData._PRICEDATA_.GetAchievementTarget(ach)), lUpdateTime = DateTime.Now.Ticks });
			Main = main;

			// a friend, one who asks to be a friend, and one who applies to the guild
			Account friend = CreateAccount("Friend2", 2, 2);
			friend.m_pAccount = Rename(friend, "player2");
			friend.m_uFlag = 0x7F;	// every tutorial done (eFLAG_TUTORIAL_1..7): the month login opens for it
			friend.m_cLevel = 8;
			Account applicant = CreateAccount("Asker3", 3, 1);
			applicant.m_pAccount = Rename(applicant, "player3");
			applicant.m_uFlag = FLAG_TUTORIAL;
			applicant.m_cLevel = 5;
			applicant.m_lMoney = 30000;		// enough to found a guild (_PRICEDATA_ 1013)
			applicant.m_lGuildPoint = 60;
			// one in no guild who may apply to one; continue codes: the invite id with "pass2", "pass3", "pass4"
			Account founder = CreateAccount("Joiner4", 2, 1);
			founder.m_pAccount = Rename(founder, "player4");
			founder.m_uFlag = FLAG_TUTORIAL;
			founder.m_cLevel = 6;
			founder.m_nPVPScore = 700;
			founder.m_HeroBook.Clear();	// its adventurer book is not made yet: the set window asks for it (C2M_RequestInitAdventurerBook)
			foreach (Account x in new[] { friend, applicant, founder })
			{
				x.m_pContinueID = x.InviteId;
				x.m_pContinuePassword = TELRELIN.Utility.MD5(System.Text.Encoding.Default.GetBytes(x == friend ? "pass2" : x == applicant ? "pass3" : "pass4"));
				x.m_lContinueDeadLine = DateTime.Now.AddDays(30).Ticks;
			}
			main.m_Friends.Add(friend.m_uInviteID);
			friend.m_Friends.Add(main.m_uInviteID);
			main.m_Applicants.Add(applicant.m_uInviteID);
			main.m_PendingEnergy[friend.m_uInviteID] = DateTime.Now.AddHours(-1).Ticks;

			// mail: one from the friend with an attachment, one from the game
			M2C_DB_MAIL_DATA m1 = NewMail(main, friend, "Welcome", "A gift for you, take it from the mail.");
			main.m_Attachments[m1.UniqID] = new MailAttachment() { m_lMoney = 1000, m_lFreePoint = 10, m_uItemID = ItemIds()[0], m_nItemNum = 1 };
			m1.pGet1 = "1000";
			NewMail(main, friend, "Hello", "See you in the vestiges.");

			// the guild: main is its master, friend a member, applicant asks to join
			Guild g = new Guild() { m_lID = NewUniq(), m_pName = "Oblefen", m_uPic = 1, m_pIntroduction = "The first guild.", m_lExp = 100 };
			g.m_Members.Add(main.m_uInviteID);
			g.m_Members.Add(friend.m_uInviteID);
			g.m_Applicants.Add(applicant.m_uInviteID);
			main.m_lGuildID = g.m_lID; main.m_cGuildType = 4; main.m_lGuildJoinTime = DateTime.Now.AddDays(-3).Ticks;
			friend.m_lGuildID = g.m_lID; friend.m_cGuildType = 1; friend.m_lGuildJoinTime = DateTime.Now.AddDays(-2).Ticks;
			applicant.m_GuildApplies.Add(g.m_lID);
			g.m_Messages.Add(new M2C_DB_GUILDMSG_DATA() { lUniqueID = NewUniq(), lGuildID = g.m_lID, lPostID = 0, pPostName = main.m_pName, pPostTitle = "Welcome", pPostContent = "Welcome to the guild.", lPostTime = DateTime.Now.AddHours(-5).Ticks });
			g.m_Bosses.Add(new DB_GUILDBOSS_DATA() { uXmlID = 6001, lUniqeID = NewUniq() });	// the guild boss map's first point, open
			g.m_lActivity = 40;
			m_Guilds.Add(g.m_lID, g);
			Guild g2 = new Guild() { m_lID = NewUniq(), m_pName = "Selmevia", m_uPic = 2, m_pIntroduction = "Open to all.", m_lExp = 20 };
			m_Guilds.Add(g2.m_lID, g2);

			// PVP: the others defend with their teams
			foreach (Account x in m_Accounts.Values)
				x.m_PVPDefTeam = x.m_Team.Where(t => t != 0).ToArray();
			friend.m_nPVPScore = 1100;
			applicant.m_nPVPScore = 950;
			main.m_uWorldBossScore = 1500;
			friend.m_uWorldBossScore = 2200;
			applicant.m_uWorldBossScore = 800;

			// the world boss event: its point (the world boss map's first point), running this week
			uint boss = m_Settings.Rows("_POINTDATA_").Where(r => r.ContainsKey("uGroup") && r["uGroup"] == "4000").Select(r => uint.Parse(r["id"])).FirstOrDefault();
			if (boss != 0)
				m_Activities.Add(new DB_ACTIVITY_DATA() { type = 4, target = boss, StartTime = DateTime.Now.AddDays(-1).Ticks, EndTime = DateTime.Now.AddDays(6).Ticks });

			// news
			m_Governments.Add(new M2C_DB_GOVERNMENT_DATA() { id = 1, content = "Welcome to the game server stand-in.", pUrl = "NEWS", uPic = 1, lStartTime = DateTime.Now.AddDays(-1).Ticks, lEndTime = DateTime.Now.AddDays(30).Ticks });
			m_Governments.Add(new M2C_DB_GOVERNMENT_DATA() { id = 2, content = "Maintenance is not planned.", pUrl = "MARQUEE", uPic = 0, lStartTime = DateTime.Now.AddDays(-1).Ticks, lEndTime = DateTime.Now.AddDays(30).Ticks });

			// shops
			List<uint> items = ItemIds();
			for (int i = 0; i < 3 && i < items.Count; i++)
				m_ItemShop.Add(new DB_SHOP_DATA() { UID = NewUniq(), Name = "Shop item " + (i + 1), NeedMoney = (uint)(500 * (i + 1)), NeedPoint = 0, NeedReputation = 0, SellCount = 10, GetItem = new DB_ITEM_DATA() { ItemID = items[i], Num = 1 } });
			// a row for points (not a hero: replies give every null record an empty one, and ItemShopSet shows GetItem when it is there)
			if (items.Count > 3)
				m_ItemShop.Add(new DB_SHOP_DATA() { UID = NewUniq(), Name = "Shop item 4", NeedMoney = 0, NeedPoint = 30, NeedReputation = 0, SellCount = 1, GetItem = new DB_ITEM_DATA() { ItemID = items[3], Num = 1 } });
			for (int i = 0; i < 2 && i < items.Count; i++)
				m_GuildShop.Add(new DB_GUILD_SHOP_DATA() { lUID = NewUniq(), uItemID = items[i], pName = "Guild item " + (i + 1), uNeedGuildPoint = (uint)(50 * (i + 1)) });
		}

		string Rename(Account a, string account)
		{
			m_Accounts.Remove(a.m_pAccount);
			m_Accounts.Add(account, a);
			return account;
		}

		public M2C_DB_MAIL_DATA NewMail(Account to, Account from, string title, string content)
		{
			M2C_DB_MAIL_DATA m = new M2C_DB_MAIL_DATA();
			m.UniqID = NewUniq();
			m.Title = title;
			m.Content = content;
			m.SendTime = DateTime.Now.Ticks;
			if (from != null)
			{
				m.Sender = from.m_pName;
				m.SenderID = from.InviteId;
				m.SenderType = 1;
				from.m_Heros.TryGetValue(from.m_lLeader, out m.Leader);
			}
			else
			{
				m.Sender = "GM";
				m.SenderType = 0;
			}
			to.m_Mails.Add(m.UniqID, m);
			return m;
		}
	}
}
