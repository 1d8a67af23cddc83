using System;
using System.Collections.Generic;
using System.Globalization;

namespace TELRELIN.GameData
{
	/// <summary>Price ids of _PRICEDATA_ that the code names.</summary>
	public enum PriceEnum : uint
	{
		FreeCoin = 1013,    // creating a guild costs Money
	}

	/// <summary>The string table (Resources/setting/string.xml).</summary>
	public class _STRINGDATA_ : _GAMEDATA_<uint, _STRINGDATA_>
	{
		public string pString = string.Empty;

		// characters that would break NGUI markup, string.Format or the server's text fields
		static readonly char[] FilterChars = { '[', ']', '{', '}', '<', '>', '\\', '|' };

		/// <summary>Takes what _GAMEDATA_.LoadData returned: true when the string table was among the tables loaded and has rows.</summary>
		public static bool Load(List<string> tables)
		{
			return tables != null && tables.Contains(typeof(_STRINGDATA_).Name) && GetMaxCount() > 0;
		}

		/// <summary>True when the text holds characters players may not type (markup, control characters, emoji).</summary>
		public static bool IsFilterWord(string text)
		{
			if (string.IsNullOrEmpty(text))
				return false;
			if (text.IndexOfAny(FilterChars) >= 0)
				return true;
			foreach (char c in text)
			{
				if (char.IsControl(c) || char.IsSurrogate(c))
					return true;
			}
			return false;
		}

		public override string ToString()
		{
			return pString;
		}
	}

	/// <summary>Banned words (names, mail, messages).</summary>
	public class _BANDATA_ : _GAMEDATA_<uint, _BANDATA_>
	{
		public string pWord = string.Empty;

		public static bool IsBanWord(string text)
		{
			if (string.IsNullOrEmpty(text))
				return false;
			foreach (_BANDATA_ ban in All)
			{
				if (ban.pWord != string.Empty && text.IndexOf(ban.pWord, StringComparison.OrdinalIgnoreCase) >= 0)
					return true;
			}
			return false;
		}
	}

	/// <summary>HP / attack / defence / recovery.  In a table cell: "nMaxHP,nATK,nDEF,nResume".</summary>
	public class _ATTRIBDATA_
	{
		public int nMaxHP;
		public int nATK;
		public int nDEF;
		public int nResume;

		public static _ATTRIBDATA_ Parse(string text)
		{
			int[] v = new int[4];
			string[] parts = text.Split(',');
			for (int i = 0; i < v.Length && i < parts.Length; i++)
				v[i] = int.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
			return new _ATTRIBDATA_ { nMaxHP = v[0], nATK = v[1], nDEF = v[2], nResume = v[3] };
		}
	}

	public class _HERODATA_ : _GAMEDATA_<uint, _HERODATA_>
	{
		public enum Element : byte
		{
			eElement_Water = 1,
			eElement_Fire = 2,
			eElement_Tree = 3,
			eElement_Dark = 4,
			eElement_Light = 5,
			eElement_Heart = 6,
		}

		/// <summary>The voice kinds of PlayerParams.GetHeroVoiceClip.</summary>
		public enum iVoice
		{
			GIFT = 1,
			LOGIN = 2,
			CWORD = 3,      // sent exploring
			PECULIARITY = 4,
			SKILL = 5,
			HURT = 6,
			ATTACK = 7,
			LEVELUP = 8,
			TALK1 = 9,
			TALK2 = 10,
			TALK3 = 11,
			TALK4 = 12,
			TALK5 = 13,
		}

		public string pName = string.Empty;
		public string pComment = string.Empty;
		public string pAtlas = string.Empty;        // the hero's atlas (head = pSprite + "head")
		public string pSprite = string.Empty;
		public string pIsland = string.Empty;       // island sprite shown behind the team leader
		public string pMAtlas = string.Empty;       // map background atlas / sprite
		public string pMSprite = string.Empty;
		public float fScale = 1f;                   // SD figure scale
		public byte cType;                          // default type and element of a new hero
		public byte cElement;
		public byte cMaxRank = 5;
		public int nCost;                           // team cost
		public int[] nPuzzle = new int[0];          // puzzle pieces of the hero's skill
		public uint uSkill;                         // _MAGICDATA_ id of the skill at level 1
		public uint uPeculiarity;                   // _PECULIARITYDATA_ id, 0 for none
		public uint[] uRankUpHero = new uint[0];    // heroes (hero ids) a rank up uses up
		public uint[] uRankUpItem = new uint[0];    // items (item ids) a rank up uses up
		public _ATTRIBDATA_ Attr = new _ATTRIBDATA_();     // level 1, rank 1
		public _ATTRIBDATA_ AttrGrow = new _ATTRIBDATA_(); // added per level

		public static string GetHeroType(long type)
		{
			return (type + 4).ToString("0000");
		}

		public static string GetHeroElement(long element)
		{
			return (element + 30).ToString("0000");
		}

		public static string GetHeroRankFrame(long rank)
		{
			return "frame" + rank.ToString();
		}
	}

	public class _ITEMDATA_ : _GAMEDATA_<uint, _ITEMDATA_>
	{
		public enum ITEMTYPE : byte
		{
			ITEM_MATERIAL = 0,
			ITEM_POINT = 1,
			ITEM_ENERGY = 2,
			ITEM_STAMINA = 3,
			ITEM_CREDIT = 4,
			ITEM_CRYSTAL = 5,
			ITEM_TRESURE = 6,
			ITEM_HEROPLACE = 7,
			ITEM_ITEMPLACE = 8,
			ITEM_FRIENDPLACE = 9,
			ITEM_GETTASKID = 10,
			ITEM_FORHERO = 11,
			ITEM_FEELING = 12,
			ITEM_MERGE = 13,
			ITEM_HEROPIECE = 14,
			ITEM_ITEMPIECE = 15,
			ITEM_TARENCAKE = 16,
			ITEM_CUSTOMPACKAGE = 17,
			ITEM_POINTDRAW = 18,
			ITEM_REPUTATIONDRAW = 19,
			ITEM_SPECIALDRAW = 20,
			ENERGY_RESUME = 21,
			HERO_FILED_RESUME = 22,
			ITEM_FILED_RESUME = 23,
			FRIEND_FILED_RESUME = 24,
		}

		public enum ITEM_TYPE : byte
		{
			WILDCARD = (byte)ITEMTYPE.ITEM_HEROPLACE,     // expands the hero fence
		}

		public enum GOODSTYPE : byte
		{
			INDUCT = 30,                            // lets a cleared point be fought quickly
		}

		public string pName = string.Empty;
		public string pComment = string.Empty;
		public string pAtlas = string.Empty;
		public string pSprite = string.Empty;
		public byte cType;
		public uint[] uParam1 = new uint[0];        // amounts / item ids / hero ids, by type
		public uint[] uParam2 = new uint[0];
		public int nPriceRate;                      // sells for nPriceRate * 100 money
		public int Stack = 99;                      // most of one item in one slot

		/// <summary>Whether the item list offers "use" for this item.</summary>
		public bool CanUse()
		{
			switch ((ITEMTYPE)cType)
			{
				case ITEMTYPE.ITEM_MATERIAL:
				case ITEMTYPE.ENERGY_RESUME:
				case ITEMTYPE.HERO_FILED_RESUME:
				case ITEMTYPE.ITEM_FILED_RESUME:
				case ITEMTYPE.FRIEND_FILED_RESUME:
					return false;
			}
			return cType != (byte)GOODSTYPE.INDUCT;
		}

		/// <summary>Pieces needed to merge a piece item (uParam2[0]).</summary>
		public uint GetNeedPiecesCount()
		{
			return uParam2.Length > 0 ? uParam2[0] : 1u;
		}

		/// <summary>Heroes that like this gift (uParam1 of a feeling item).</summary>
		public uint[] GetFavoriteHero()
		{
			return cType == (byte)ITEMTYPE.ITEM_FEELING ? uParam1 : new uint[0];
		}

		/// <summary>Feeling added to each favourite hero (uParam2 of a feeling item).</summary>
		public uint[] GetAddFeeling()
		{
			return cType == (byte)ITEMTYPE.ITEM_FEELING ? uParam2 : new uint[0];
		}
	}

	public class _MONSTERDATA_ : _GAMEDATA_<uint, _MONSTERDATA_>
	{
		public string pName = string.Empty;
		public string pAtlas = string.Empty;
		public string pSprite = string.Empty;
		public byte cType;
		public byte cElement;
		public float fScale = 1f;                   // SD figure scale
		public _ATTRIBDATA_ Attr = new _ATTRIBDATA_();
		public uint[] uItem = new uint[0];          // items it drops

		static int m_Version = -1;
		static Dictionary<uint, List<uint>> m_ItemGroup;

		/// <summary>item id -> monsters that drop it.</summary>
		public static Dictionary<uint, List<uint>> g_ItemGroup
		{
			get
			{
				if (m_Version != _GAMEDATA_.Version || m_ItemGroup == null)
				{
					Dictionary<uint, List<uint>> group = new Dictionary<uint, List<uint>>();
					foreach (_MONSTERDATA_ monster in All)
					{
						foreach (uint item in monster.uItem)
						{
							List<uint> list;
							if (!group.TryGetValue(item, out list))
								group.Add(item, list = new List<uint>());
							if (!list.Contains(monster.id))
								list.Add(monster.id);
						}
					}
					m_ItemGroup = group;
					m_Version = _GAMEDATA_.Version;
				}
				return m_ItemGroup;
			}
		}
	}

	/// <summary>A map point (a stage of a vestige).</summary>
	public class _POINTDATA_ : _GAMEDATA_<uint, _POINTDATA_>
	{
		public uint uGroup;                         // the vestige (_VESTIGESDATA_ id)
		public string pName = string.Empty;
		public string pBackground = string.Empty;   // battle background texture
		public int nAp;                             // energy cost
		public int nMoney;                          // money and exp gained
		public int nExp;
		public int nDayClear;                       // clears a day, 0 = no limit
		public int nNeedGuildActivity;              // guild boss points
		public uint uOpen;                          // on the head point: last point opened
		public uint[] uMonster = new uint[0];
		public uint[] uChief = new uint[0];
		public uint[] uBoss = new uint[0];
		public int[] nRound = new int[0];           // monsters in each battle round
		public uint uBeforeDialog1;                 // dialogs by servant (1 / 2) before and after
		public uint uBeforeDialog2;
		public uint uAfterDialog1;
		public uint uAfterDialog2;

		static int m_Version = -1;
		static Dictionary<uint, List<uint>> m_MonsterIndex;

		/// <summary>monster id -> points where it appears.</summary>
		public static Dictionary<uint, List<uint>> g_MonsterIndex
		{
			get
			{
				if (m_Version != _GAMEDATA_.Version || m_MonsterIndex == null)
				{
					Dictionary<uint, List<uint>> index = new Dictionary<uint, List<uint>>();
					foreach (_POINTDATA_ point in All)
					{
						foreach (uint[] monsters in new uint[][] { point.uMonster, point.uChief, point.uBoss })
						{
							foreach (uint monster in monsters)
							{
								List<uint> list;
								if (!index.TryGetValue(monster, out list))
									index.Add(monster, list = new List<uint>());
								if (!list.Contains(point.id))
									list.Add(point.id);
							}
						}
					}
					m_MonsterIndex = index;
					m_Version = _GAMEDATA_.Version;
				}
				return m_MonsterIndex;
			}
		}

		/// <summary>The points of a vestige, in id order.</summary>
		public static List<_POINTDATA_> GetMapData(uint vestigesID)
		{
			return All.FindAll(x => x.uGroup == vestigesID);
		}
	}

	/// <summary>A vestige (map); uGroup is its island (10001, 11001, ...), the island's own row has id == uGroup.</summary>
	public class _VESTIGESDATA_ : _GAMEDATA_<uint, _VESTIGESDATA_>
	{
		public uint uGroup;
		public string pName = string.Empty;
		public string pVestigesName = string.Empty; // island name
		public string pBookName = string.Empty;     // map name
		public string pAtlas = string.Empty;
		public string pSprite = string.Empty;
		public string pBackground = string.Empty;
		public uint uOpen;
		public byte uOpenLevel;                     // player level needed
		public uint[] uOpenHero = new uint[0];      // heroes needed in the hero book

		public static uint MaxID
		{
			get { return GetMaxCount() > 0 ? GetByIndex(GetMaxCount() - 1).id : 0u; }
		}

		public static uint MaxGroup
		{
			get
			{
				uint max = 0;
				foreach (_VESTIGESDATA_ data in All)
					max = Math.Max(max, data.uGroup);
				return max;
			}
		}

		/// <summary>The vestiges of one island (group), in id order.</summary>
		public static List<_VESTIGESDATA_> GetDegressDataList(uint group)
		{
			return All.FindAll(x => x.uGroup == group);
		}
	}

	/// <summary>Prices and limits; most rows use nParam, draws use Point / Reputation / Money.</summary>
	public class _PRICEDATA_ : _GAMEDATA_<uint, _PRICEDATA_>
	{
		public int Point;
		public int Reputation;
		public long Money;
		public int[] nParam = new int[0];

		// rows the helpers read
		const uint ENERGY_RESUME = 6;       // nParam: points for the 1st, 2nd, ... energy refill (last repeats)
		const uint FENCE_EXPAND = 7;        // nParam[0]: points to expand hero / item / friend room
		const uint ITEM_EXPAND = 8;
		const uint FRIEND_EXPAND = 9;
		const uint REBORN = 10;             // points to revive in battle
		const uint QUICK_BATTLE = 13;
		const uint GOLDFINGER_RESET = 14;
		const uint RANKUP_FEELING = 15;     // nParam[0]: money to rank up with feeling, nParam[1]: rank that uses feeling
		const uint PVP_TIMES = 401;
		const uint WORLDBOSS_TIMES = 402;   // actions in one world boss battle
		const uint ACHIEVEMENT = 500;       // nParam[i - 1]: target of achievement step i

		static int Param(uint id, int index)
		{
			_PRICEDATA_ data = GetData(id);
			if (data == null || data.nParam.Length == 0)
				return 0;
			return data.nParam[Math.Min(index, data.nParam.Length - 1)];
		}

		/// <summary>Points for the next energy refill after `times` refills today.</summary>
		public static int GetEnergyResume(uint times)
		{
			return Param(ENERGY_RESUME, (int)Math.Min(times, int.MaxValue));
		}

		public static int GetFenceExpand() { return Param(FENCE_EXPAND, 0); }
		public static int GetItemExpand() { return Param(ITEM_EXPAND, 0); }
		public static int GetFriendExpand() { return Param(FRIEND_EXPAND, 0); }
		public static int GetReborn() { return Param(REBORN, 0); }
		public static int GetQuickBattlePoint() { return Param(QUICK_BATTLE, 0); }
		public static int GetGoldFingerResetPoint() { return Param(GOLDFINGER_RESET, 0); }
		public static int GetRankUpFeeling() { return Param(RANKUP_FEELING, 0); }
		public static int GetUseFeelingToRankUpNum() { return Param(RANKUP_FEELING, 1); }
		public static int GetPVPTimes() { return Param(PVP_TIMES, 0); }
		public static int GetWorldBossTimes() { return Param(WORLDBOSS_TIMES, 0); }

		/// <summary>Target of achievement step `step` (1-based).</summary>
		public static int GetAchievementTarget(uint step)
		{
			return step == 0 ? 0 : Param(ACHIEVEMENT, (int)step - 1);
		}

		/// <summary>Energy a talk with a hero costs (nParam[0] of row 5).</summary>
		public int GetCostAP() { return nParam.Length > 0 ? nParam[0] : 0; }

		/// <summary>Feeling a talk with a hero adds (nParam[1] of row 5).</summary>
		public int GetFeelingIncrease() { return nParam.Length > 1 ? nParam[1] : 0; }
	}

	/// <summary>A relation: a set of heroes that together open the peculiarity of the same id.</summary>
	public class _RELATIONDATA_ : _GAMEDATA_<uint, _RELATIONDATA_>
	{
		public uint[] Heros = new uint[0];

		public static bool IsOpenRelation(_RELATIONDATA_ data, List<uint> heros)
		{
			if (data == null || heros == null || data.Heros.Length == 0)
				return false;
			foreach (uint hero in data.Heros)
			{
				if (!heros.Contains(hero))
					return false;
			}
			return true;
		}

		public static List<_RELATIONDATA_> GetOpenRelation(List<uint> heros)
		{
			return All.FindAll(x => IsOpenRelation(x, heros));
		}
	}

	public class _PECULIARITYDATA_ : _GAMEDATA_<uint, _PECULIARITYDATA_>
	{
		public enum Rule : byte
		{
			None = 0,
			eRule_DetermineSoul = 1,        // members of cType / cElement get nParam[i,0..2] percent HP / ATK / recovery
			STATS_PLUS_SAMEELEMENT = 1,
			eRule_ParamElement = 2,         // only when the team holds every element in nParam[i,0..2]
			ALL_TOGETHER_ELEMENT = 2,
			eRule_ParamType = 3,            // only when the team holds every type in nParam[i,0..2]
			ALL_TOGETHER_TYPE = 3,
		}

		/// <summary>cType value meaning any type.</summary>
		public static class Type { public const byte None = 0; }
		/// <summary>cElement value meaning any element.</summary>
		public static class Element { public const byte None = 0; }

		public string pName = string.Empty;
		public string pCommon = string.Empty;       // description
		public byte cType;
		public byte cElement;
		public Rule[] cRule = new Rule[0];
		public int[,] nParam = new int[0, 3];
	}

	public class _MAGICDATA_ : _GAMEDATA_<uint, _MAGICDATA_>
	{
		public uint uGroup;                         // the skill; rows of a group are its levels
		public byte cLevel;
		public string pName = string.Empty;
		public string pComment = string.Empty;
		public bool bTogether;                      // cast with the attack itself (no pause after it)

		/// <summary>Whether the skill is cast together with the attack, so the battle does not pause after it.</summary>
		public bool CastTogether()
		{
			return bTogether;
		}

		public static _MAGICDATA_ GetMagicGroupLevel(uint group, byte level)
		{
			return All.Find(x => x.uGroup == group && x.cLevel == level);
		}
	}

	/// <summary>Rewards given at once (what an exchange gives).</summary>
	public class _REWARDDATA_ : _GAMEDATA_<uint, _REWARDDATA_>
	{
		public uint Reputation;
		public uint Money;
		public uint Point;
		public uint AP;
		public uint Exp;
		public uint Item;
		public uint Hero;
		public byte HeroRank;
		public byte HeroType;
		public byte HeroElement;
		public byte HeroLevel;
	}

	/// <summary>What an award row gives: the award, month login, PVP and world boss tables.</summary>
	public abstract class _AWARDROW_<T> : _GAMEDATA_<uint, T> where T : _AWARDROW_<T>, new()
	{
		public uint Reputation;
		public uint Money;
		public uint Point;
		public uint AP;
		public uint Exp;
		public uint[] Item = new uint[0];
		public uint[] Hero = new uint[0];
		public byte[] HeroRank = new byte[0];
		public byte[] HeroType = new byte[0];
		public byte[] HeroElement = new byte[0];
		public byte[] HeroLevel = new byte[0];
	}

	/// <summary>Achievements and login / invite / event awards.</summary>
	public class _AWARDDATA_ : _AWARDROW_<_AWARDDATA_>
	{
		public enum AwardType : byte
		{
			ONCE = 1,
			EVERYDAY = 2,
		}

		/// <summary>How the award is earned; LOGIN and INVITE are also award record types.</summary>
		public enum AwardFinType : byte
		{
			LOGIN = 1,
			INVITE = 2,
			RECRUIT = 3,
			DEPOSIT = 4,
			RESUME = 5,
			WORLDBOSS = 6,
			SKILLMON = 7,
			PVP = 8,
			LEVEL = 9,
			BOOK = 10,
			MAP = 11,
			FRIEND = 12,
			SHOP = 13,
			IAP = 14,
			ENHANCE = 15,
			RANK = 16,
			ONLINE = 17,
			LIMITTIME = 18,
			VIP = 19,
			ACTIVE = 20,
			NEWSERVER = 21,
			DiaryAward = 22,
		}

		/// <summary>Award record types (DB_AWARD_RECORD.AwardType) that are not fin types.</summary>
		public enum TYPE : byte
		{
			MONTH_LOGIN = 14,
		}

		public string Name = string.Empty;
		public string Condition = string.Empty;
		public AwardType Type = AwardType.ONCE;
		public AwardFinType FinType;
		public int Finval;                          // target value
		public int Finterm;                         // second condition (rank, hour, minutes)
		public uint Before;                         // award that must be taken first
	}

	/// <summary>Month login awards: one row a day of cMonth.</summary>
	public class _MONTHDATA_ : _AWARDROW_<_MONTHDATA_>
	{
		public byte cMonth;

		public static List<_MONTHDATA_> GetMonthData(int month)
		{
			return All.FindAll(x => x.cMonth == month);
		}
	}

	/// <summary>PVP season awards by rank (RankUp..RankDown) or score (ScoreUP..ScoreDown).</summary>
	public class _PVPAWARDDATA_ : _AWARDROW_<_PVPAWARDDATA_>
	{
		public uint RankUp;
		public uint RankDown;
		public uint ScoreUP;
		public uint ScoreDown;
	}

	/// <summary>World boss awards by rank or by damage percent (thousandths); ids from 10001 are the guild boss's.</summary>
	public class _WORLDBOSSDATA_ : _AWARDROW_<_WORLDBOSSDATA_>
	{
		public uint RankUp;
		public uint RankDown;
		public uint PercentUP;
		public uint PercentDown;
	}

	/// <summary>Lines of a dialog (uGroup = dialog id).</summary>
	public class _DIALOGDATA_ : _GAMEDATA_<uint, _DIALOGDATA_>
	{
		public uint uGroup;
		public string pTitle = string.Empty;
		public string pBackground = string.Empty;
		public string pName = string.Empty;         // "user" = the player's name
		public string pText = string.Empty;
		public string pAtlas = string.Empty;
		public string pSprite = string.Empty;
		public int nPos;                            // 1 left, 2 right, 3 right (hero talk)

		public static List<_DIALOGDATA_> Range(uint dialog)
		{
			return All.FindAll(x => x.uGroup == dialog);
		}
	}

	/// <summary>A hero's talk and voices (id = hero id).</summary>
	public class _FDIALOGDATA_ : _GAMEDATA_<uint, _FDIALOGDATA_>
	{
		public string pName = string.Empty;
		public string[] pDialog = new string[0];
		public string pGift = string.Empty;
		public string[] pVoice = new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
		public string pVoice_Gift = string.Empty;
		public string pLogin_Voice = string.Empty;
		public string pExplore_Voice = string.Empty;
		public string pPecu_Voice = string.Empty;
		public string pSkill_Voice = string.Empty;
		public string pHurt_Voice = string.Empty;
		public string pAttack_Voice = string.Empty;
		public string pLevelup_Voice = string.Empty;
	}

	/// <summary>Steps of a battle effect (uGroup = effect id).</summary>
	public class _EFFECTDATA_ : _GAMEDATA_<uint, _EFFECTDATA_>
	{
		public enum Type : byte
		{
			Attack = 1,
			JumpAttack = 2,
			Cast = 3,
			AttackerBlurColor = 4,
			DefenderColor = 5,
			DefenderMove = 6,
			DefenderReborn = 7,
			DefenderEffect = 8,
			CreateAttackParticle = 9,
			CreateDefendParticle = 10,
			CreateWorldParticle = 11,
			RemoveParticle = 12,
			ParticleRotate = 13,
			MoveDirection = 14,
			TraceTarget = 15,
			TraceParabola = 16,
			TraceDrag = 17,
			Scale = 18,
			FadeOut = 19,
			EarthQuake = 20,
			Sound = 21,
		}

		public uint uGroup;
		public Type cType;
		public int nStartTime;                      // ms after the action starts
		public int[] nParam = new int[8];

		public static List<_EFFECTDATA_> Range(uint effect)
		{
			return All.FindAll(x => x.uGroup == effect);
		}
	}

	/// <summary>Crystal change: nParam[0] points give nParam[1] magic stones.</summary>
	public class _EXCHANGEDATA_ : _GAMEDATA_<uint, _EXCHANGEDATA_>
	{
		public int[] nParam = new int[0];
	}

	/// <summary>Paid point products, keyed by store SKU.</summary>
	public class _IABDATA_ : _GAMEDATA_<string, _IABDATA_>
	{
		public enum Type : byte
		{
			Diamond = 0,        // points
			Dollar = 1,         // monthly card / VIP days
		}

		public string pSku = string.Empty;
		public string pName = string.Empty;
		public Type type;
		public int nPrice;
		public int nPoint;
		public int nFreePoint;
		public int nFirstFreePoint;                 // bonus on the first purchase
		public int nVIP;                            // VIP days
		public int nIcon;

		protected internal override string Key { get { return pSku; } }
	}

	public class _TUTORIALDATA_ : _GAMEDATA_<uint, _TUTORIALDATA_>
	{
		public enum Type : byte
		{
			NORMAL_SUMMARY = 1,
			NORMAL_DIALOG = 2,
			NORMAL_DELAY = 3,
			NORMAL_RANDOM_CLICK = 4,
			NORMAL_ASSIGN_CLICK = 5,
			NORMAL_ASSIGN_DRAG = 6,
		}

		public uint uGroup;                         // the tutorial (TutorialWnd.FlagID)
		public Type cType;
		public string[] pParams = new string[] { string.Empty, string.Empty, string.Empty };
		public string pPostMsg = string.Empty;      // message sent when the step ends

		public static List<_TUTORIALDATA_> Range(uint tutorial)
		{
			return All.FindAll(x => x.uGroup == tutorial);
		}
	}

	/// <summary>Level curves: lExp[level - 1] is the value at that level.  The rows are the curves.</summary>
	public class _EXPDATA_ : _GAMEDATA_<uint, _EXPDATA_>
	{
		public long[] lExp = new long[0];

		public static _EXPDATA_ g_PlayerExp { get { return Curve(1); } }
		public static _EXPDATA_ g_HeroExp { get { return Curve(2); } }
		public static _EXPDATA_ g_GuildExp { get { return Curve(3); } }
		public static _EXPDATA_ g_CostLimit { get { return Curve(4); } }
		public static _EXPDATA_ g_EnergyLimit { get { return Curve(5); } }
		public static _EXPDATA_ g_FriendLimit { get { return Curve(6); } }
		public static _EXPDATA_ g_HeroLimitAdd { get { return Curve(7); } }
		public static _EXPDATA_ g_ItemLimitAdd { get { return Curve(8); } }

		static _EXPDATA_ Curve(uint id)
		{
			return GetData(id) ?? new _EXPDATA_ { id = id };
		}

		/// <summary>Total exp to reach the level (or the curve's value at it); past the end, the last value.</summary>
		public long GetExp(byte level)
		{
			if (level == 0 || lExp.Length == 0)
				return 0;
			return lExp[Math.Min(level, lExp.Length) - 1];
		}

		/// <summary>The level that total exp gives.</summary>
		public byte FindLevel(long exp)
		{
			byte level = 1;
			for (int i = 1; i < lExp.Length && i < byte.MaxValue; i++)
			{
				if (exp < lExp[i])
					break;
				level = (byte)(i + 1);
			}
			return level;
		}

		/// <summary>How far (0..1) exp is from this level to the next.</summary>
		public float GetExpRate(byte level, long exp)
		{
			long from = GetExp(level);
			long to = GetExp((byte)Math.Min(level + 1, byte.MaxValue));
			if (to <= from)
				return 1f;
			return Math.Max(0f, Math.Min(1f, (float)(exp - from) / (to - from)));
		}

		public long GetMaxExp()
		{
			return lExp.Length > 0 ? lExp[lExp.Length - 1] : 0;
		}

		public byte GetMaxLevel()
		{
			return (byte)Math.Min(Math.Max(lExp.Length, 1), byte.MaxValue);
		}
	}

	/// <summary>Item exchanges: Price of NeedItem for the Rewards (_REWARDDATA_ ids).</summary>
	public class _MARKETDATA_ : _GAMEDATA_<uint, _MARKETDATA_>
	{
		public enum AwardType : byte
		{
			AWARD_ONCE = 1,
			AWARD_EVERYTIME = 2,
			RECHARGE_ONCE = 3,
			RECHARGE_EVERYTIME = 4,
			ONCE = 5,
			SCRIPT_ONCE = 6,
			ITEM = 7,
			HERO = 8,
		}

		public AwardType Type = AwardType.AWARD_EVERYTIME;
		public string Title = string.Empty;
		public uint NeedItem;
		public int Price;
		public uint[] Rewards = new uint[0];

		/// <summary>The items that can be exchanged, in order of first use.</summary>
		public static List<uint> GetNeedItemList()
		{
			List<uint> list = new List<uint>();
			foreach (_MARKETDATA_ data in All)
			{
				if (data.Valid && !list.Contains(data.NeedItem))
					list.Add(data.NeedItem);
			}
			return list;
		}

		public static List<_MARKETDATA_> GetItemChangeList(uint itemID)
		{
			return All.FindAll(x => x.Valid && x.NeedItem == itemID);
		}
	}

	/// <summary>Hero art by colour: the row whose hero, element and rank match (0 = any).</summary>
	public class _COLORDATA_ : _GAMEDATA_<uint, _COLORDATA_>
	{
		public uint uHero;
		public byte cElement;
		public byte cRankMin;
		public byte cRankMax;
		public string pAtlas = string.Empty;
		public string pSprite = string.Empty;

		public static _COLORDATA_ Range(long heroID, long element, long rank)
		{
			return All.Find(x => x.uHero == heroID && (x.cElement == 0 || x.cElement == element)
				&& (x.cRankMin == 0 || rank >= x.cRankMin) && (x.cRankMax == 0 || rank <= x.cRankMax));
		}
	}

	/// <summary>Explore awards, stored by column: nProbs[award index] of each kind (0 = not this kind).</summary>
	public class _EXPLOREDATA_ : _GAMEDATA_<uint, _EXPLOREDATA_>
	{
		public int[] nProbs = new int[0];

		public static _EXPLOREDATA_ g_Reputation { get { return Column(1); } }
		public static _EXPLOREDATA_ g_Money { get { return Column(2); } }
		public static _EXPLOREDATA_ g_Item { get { return Column(3); } }
		public static _EXPLOREDATA_ g_Hero { get { return Column(4); } }
		public static _EXPLOREDATA_ g_Rank { get { return Column(5); } }

		static _EXPLOREDATA_ Column(uint id)
		{
			return GetData(id) ?? new _EXPLOREDATA_ { id = id };
		}
	}

	public class _EXPLOREMAPDATA_ : _GAMEDATA_<uint, _EXPLOREMAPDATA_>
	{
		public uint uGroup;                         // vestige whose background it shows
		public string Name = string.Empty;
		public string pIsland = string.Empty;
		public string pSprite = string.Empty;
		public byte Level;                          // player level needed
		public byte[] Element = new byte[0];        // elements that help
		public int ExploreTime;                     // hours
		public uint uQuickPoint;                    // points to finish at once
	}

	public class _STORYDATA_ : _GAMEDATA_<uint, _STORYDATA_>
	{
		public _GAMEDATA_.StoryType cType = _GAMEDATA_.StoryType.MAIN;
		public uint uCrystal;                       // rewards for reading it: money, reputation, free points
		public uint uReputation;
		public uint uPoint;
	}

	/// <summary>A game server the title screen lists.</summary>
	public class _CONNECTION_ : _GAMEDATA_<uint, _CONNECTION_>
	{
		public enum State : byte
		{
			Normal = 0,
			Maintenance = 1,
			PATCHING = 2,
		}

		public string pName = string.Empty;
		public string pIP = string.Empty;
		public ushort wPort;
		public State state;
		public string pMyCard = string.Empty;       // MyCard service id of this server
	}
}
