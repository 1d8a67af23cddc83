/*
 * Holds the client's copy of one player's state and derives game-facing views from it. Server
 * payloads arrive through the Load*, Set*, Add* and Get* methods. Each of these either replaces a
 * keyed collection or upserts into one. LoadSelfData is the bulk entry point: it copies the scalar
 * fields and then calls the other loaders. Query methods compute results on demand from that
 * state: energy from a regeneration time origin plus an overflow pool, award claimability from
 * m_Awards and m_AwardRecords, sorted friend and hero lists driven by PlayerPrefs sort keys,
 * expanded item stacks and unlocked books. m_GetAwards must be rebuilt by CalAward before the
 * award-count methods read it.
 */
using TELRELIN.GameData;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace TELRELIN.Data
{
public partial class PlayerParams
	{
		public uint m_uFlag;
		public string m_pMessage = string.Empty;
        public bool m_IsInvite;
		public float m_GlobalTime = UnityEngine.Time.realtimeSinceStartup;
		/// <summary>
		/// Keyed by hero unique ID. The leader (GetLeader), PVP teams (SetPVP), explore teams and
		/// RANK award checks all resolve hero IDs through this list.
		/// </summary>
		public SortedList<long, DB_HERO_DATA> m_Heros = new SortedList<long, DB_HERO_DATA>();
		public byte m_cType;
		/// <summary>
		/// Fixed at 24 slots when the object is constructed; nothing here resizes it.
		/// </summary>
		public long[] m_Team = new long[24];
		public long m_lGuildID;
		public long m_lLoginID;
		/// <summary>
		/// Keyed by pFriendID. Because it is a SortedList, enumeration follows key order, and that
		/// is the order friends take before any sort is applied.
		/// </summary>
		public SortedList<string, M2C_DB_FRIEND_DATA> m_Friends = new SortedList<string, M2C_DB_FRIEND_DATA>();
		/// <summary>
		/// Maps a vestige key to the first cleared point ID recorded for it by LoadMapData.
		/// MyCardIsOpen, GetStoryIsland and the MAP award check read it.
		/// </summary>
		public SortedList<uint, uint> m_Map = new SortedList<uint, uint>();
		/// <summary>
		/// Filled only by SetStanger, which keeps at most five entries keyed by the mate's
		/// InviteID.
		/// </summary>
		public Dictionary<string, M2C_DB_FRIEND_DATA> m_Stranger = new Dictionary<string, M2C_DB_FRIEND_DATA>();
        /// <summary>
        /// Leader heroes of the strangers in m_Stranger, keyed by the hero's uniqID; SetStanger
        /// clears and refills it together with m_Stranger.
        /// </summary>
        public Dictionary<long, DB_HERO_DATA> m_FriendHeros = new Dictionary<long, DB_HERO_DATA>();
        public Dictionary<long, DB_HERO_DATA> m_StrangerHeros = new Dictionary<long, DB_HERO_DATA>();
        public List<string> m_BattleFriendCold = new List<string>();
		public SortedList<uint, DB_HEROBOOK_DATA> m_HeroBookList = new SortedList<uint, DB_HEROBOOK_DATA>();
		public SortedList<long, M2C_DB_MAIL_DATA> m_Mails = new SortedList<long, M2C_DB_MAIL_DATA>();
		public SortedList<long, DB_ITEM_DATA> m_Items = new SortedList<long, DB_ITEM_DATA>();
		public long m_lLeader;
		/// <summary>
		/// Finished awards keyed by award ID. Their lFinishTime ticks decide whether a daily award
		/// or a prerequisite was completed on the current day.
		/// </summary>
		public SortedList<uint, M2C_DB_AWARD_DATA> m_Awards = new SortedList<uint, M2C_DB_AWARD_DATA>();
		/// <summary>
		/// Per-type progress counters keyed by a type byte. IncAwardCount bumps them and
		/// GetAwardCount reads them, with an optional daily reset.
		/// </summary>
		public SortedList<byte, DB_AWARD_RECORD> m_AwardRecords = new SortedList<byte, DB_AWARD_RECORD>();
        public SortedList<uint, DB_EXPLOREMAP_DATA> m_ExploreMaps = new SortedList<uint, DB_EXPLOREMAP_DATA>();
		public List<DB_ACTIVITYAWARD_DATA> m_ActivityAwardList = new List<DB_ACTIVITYAWARD_DATA>();
		/// <summary>
		/// Rebuilt from the award table by CalAward. GetAllAwardCount, GetAwardCountByFinType and
		/// GetShowAwardByFinType read it as-is, so it is stale until CalAward runs again.
		/// </summary>
		public List<_AWARDDATA_> m_GetAwards = new List<_AWARDDATA_>();
        public List<DB_WORLDBOSS_DATA> m_WorldBossRanks = new List<DB_WORLDBOSS_DATA>();
		public List<DB_RANK_DATA> m_Ranks = new List<DB_RANK_DATA>();
		public long m_lExp;
		/// <summary>
		/// Lower and upper experience thresholds of the current level. Only SetLevel assigns them,
		/// so branches of AddExp that change m_cLevel directly leave them as they were.
		/// </summary>
		public long m_lExpLowerBoundary;
		public long m_lExpHigherBoundary;
		public long m_lgovernment;
		/// <summary>
		/// Baseline friend unique ID. Friends whose lUniqueID exceeds it are counted by
		/// GetNewFriendNumber, and it is the floor for GetFriendMaxID.
		/// </summary>
		public long m_lFriendNumber = 0;
		public byte m_cServant = 0;
		public List<uint> m_ItemChanges = new List<uint>();
		public List<DB_SHOP_DATA> m_ItemShops = new List<DB_SHOP_DATA>();
		public DateTime m_NextTime = new DateTime();
		public HashSet<string> m_DepositedIAB = new HashSet<string>();
		public List<DB_ACHIEVEMENT_DATA> m_Achievement = new List<DB_ACHIEVEMENT_DATA>();
		public byte m_cAchievementGet;
		public List<DEPOSIT_COMSUME_DATA> m_DesComList = new List<DEPOSIT_COMSUME_DATA>();
		public List<DB_ACTIVITY_DATA> m_Activities = new List<DB_ACTIVITY_DATA>();
        /// <summary>
        /// Keyed by point ID. LoadPointRecords replaces it and UpdatePointRecords upserts into it.
        /// IsLastPoint treats a present key as a point that already has a record.
        /// </summary>
        public SortedList<uint, DB_POINT_RECORD> m_PointRecords = new SortedList<uint, DB_POINT_RECORD>();
		public byte m_cGoldFinger;
		public string m_pName = string.Empty;
		public byte m_cLevel = 1;
        /// <summary>
        /// Base capacity received from the server. GetALLHeroLimit adds a level-based bonus to it
        /// and caps the result at GetHeroLimit.
        /// </summary>
        public int m_nHeroLimit;
        public int m_nItemLimit;
        public string m_pInviteId = string.Empty;
        public int m_nFriendLimitEx;
        public uint m_InviteNumber;
        public DB_WORLDBOSS_DATA m_WorldBoss = new DB_WORLDBOSS_DATA();
        public long m_WorldBossUpdateTime;
        public uint m_ActivityVestigesID;
        public uint m_ActivityItemID;
        public DB_PVP_DATA m_PVP = new DB_PVP_DATA();
        public List<DB_PVP_DATA> m_PVPRivals = new List<DB_PVP_DATA>();
        public List<DB_PVP_RECORD> m_PVPRecords = new List<DB_PVP_RECORD>();
        /// <summary>
        /// Reference start of the day for LIMITTIME awards. IsGetAward moves it to the current
        /// server date when it falls on an earlier day.
        /// </summary>
        public DateTime m_LoginToday = DateTime.MinValue;
        /// <summary>
        /// The VIP award check compares the local clock against this value: VIP counts as active
        /// while DateTime.Now is earlier.
        /// </summary>
        public DateTime m_VipTime = DateTime.MinValue;
        public SortedList<long, DB_GUILDBOSS_RECORD_DATA> m_GuildBossRecordList = new SortedList<long, DB_GUILDBOSS_RECORD_DATA>();
		public long m_GuildBossRecordUpdateTime;
        public uint m_uBuyEnergyTimes;
        public long m_lBuyEnergyDate;
        public byte m_cGoExploreTimes;
        public long m_lGoExploreDate;
        public uint m_uBuyExploreTimes;
        public long m_lBuyExploreDate;
        public SortedList<long, M2C_DB_GOVERNMENT_DATA> m_GovernmentList = new SortedList<long, M2C_DB_GOVERNMENT_DATA>();
        /// <summary>
        /// Keyed by InviteID. AddCheckFriendList rewrites each stored InviteLoginTime from an
        /// absolute tick value to ticks elapsed before server time, unless it is 0.
        /// </summary>
        public Dictionary<string, M2C_DB_CHECKFRIEND_DATA> m_CheckFriendList = new Dictionary<string, M2C_DB_CHECKFRIEND_DATA>();
        public Dictionary<long, DB_GUILDMEMBER_DATA> m_ApplyGuildList = new Dictionary<long, DB_GUILDMEMBER_DATA>();
        public Dictionary<long, M2C_DB_ADVENTURER_DATA> m_AdventurerList = new Dictionary<long, M2C_DB_ADVENTURER_DATA>();
        public Dictionary<long, M2C_DB_ADVENTURER_DATA> m_FriendAdventurerList = new Dictionary<long, M2C_DB_ADVENTURER_DATA>();
        public Dictionary<long, M2C_DB_ADVENTURER_DATA> m_StrangerAdventurerList = new Dictionary<long, M2C_DB_ADVENTURER_DATA>();
        public Dictionary<long, M2C_DB_ADVENTURER_DATA> m_MemberAdventurerList = new Dictionary<long, M2C_DB_ADVENTURER_DATA>();
        /// <summary>
        /// LoadStory pre-creates one list for each of StoryType values 1 to 3. Story IDs of any
        /// other type have no list to join and are dropped.
        /// </summary>
        public SortedList<_GAMEDATA_.StoryType, List<uint>> m_StoryList = new SortedList<_GAMEDATA_.StoryType, List<uint>>();
        /// <summary>
        /// Keyed by nActivityID * 65535 + nBattleID, cast to uint. A duplicate key keeps the
        /// highest cScore seen.
        /// </summary>
        public SortedDictionary<uint, M2C_ACTIVITYLOG_DATA> m_ActivityLogList = new SortedDictionary<uint, M2C_ACTIVITYLOG_DATA>();
        /// <summary>
        /// These balances are private, so callers change them through the Set*, Add* and Dec*
        /// methods, which hold the rules on sign and totals.
        /// </summary>
        private long m_lGuildPoint;
        private long m_lPoints;
        private long m_lFreePoints;
        private long m_lTotalPoints;
        private long m_lTotalFreePoints;
        public long m_lMoney;
        private long m_lReputation;
        /// <summary>
        /// Energy above the regeneration cap. It is added on top of the regenerated amount by
        /// GetEnergy and is drawn first when energy is spent.
        /// </summary>
        private long m_ExtraEnergy;
		/// <summary>
		/// Time origin, in realtimeSinceStartup seconds, from which regenerated energy is computed:
		/// each 600 seconds after it counts as one point. Moving it earlier adds energy and moving
		/// it later removes energy.
		/// </summary>
		private float m_fEnergy = UnityEngine.Time.realtimeSinceStartup;
        public DateTime m_AchievementTime = DateTime.MinValue;
        public DateTime m_GoldFingerTime = DateTime.MinValue;

        /// <summary>
        /// Sort keys for the friend and hero lists. The int values are what PlayerPrefs keys such
        /// as "FriendOrder" and "HeroOrder" store, and 1 (GET) is the default read back when
        /// nothing is saved.
        /// </summary>
        public enum OrderType
        {
			GET = 1,
            RANK = 2,
            LV = 3,
            HP = 4,
            ATK = 5,
            RESUME = 6,
            TYPE = 7,
            ELEMENT = 8,
            COST = 9,
            SKILL = 10
        }

        /// <summary>
        /// Converts the elapsed time between origin f and time into units at factory units per
        /// hour, then clamps the result to 0..limit. Example with factory 6: f = 100 and time =
        /// 1900 give 1800 s * 6 / 3600 = 3. A value above limit returns limit, and a time before f
        /// returns 0.
        /// </summary>
        private long GetResource(float f, int factory, long limit, float time)
		{
			long add = (long)((time - f) * factory / 3600);
			if (add > limit)
				add = limit;
			else if (add < 0)
				add = 0;
			return add;
		}
		
		/// <summary>
		/// Returns a new time origin that represents the current amount plus add, at factory units
		/// per hour. If regeneration is already over limit, the origin is first pulled forward to
		/// exactly limit units before now, so that surplus regeneration is discarded. Each added
		/// unit then moves the origin 3600 / factory seconds earlier, or later for a negative add.
		/// The result is truncated to whole seconds by the long cast.
		/// </summary>
		private long AddResource(float f, long add, int factory, long limit)
		{
			long v = (long)((UnityEngine.Time.realtimeSinceStartup - f) * factory / 3600);
			if (v > limit)
				f = UnityEngine.Time.realtimeSinceStartup - limit * 3600f / factory;
			return (long)(f + (-add * 3600f) / factory);
		}
		
		/// <summary>
		/// Returns the seconds until the next regenerated energy point, or 0 once regeneration has
		/// reached the cap. Example: 2,000 s since m_fEnergy gives 2000 % 600 = 200 and 600 - 200 =
		/// 400 seconds left. Extra energy is not considered here.
		/// </summary>
		public long GetResumeTime()
		{
			long time = GetResource(m_fEnergy, 6, GetEnergyLimit(), UnityEngine.Time.realtimeSinceStartup);
			long restTime = (long)((600) - (UnityEngine.Time.realtimeSinceStartup - m_fEnergy) % 600);
			if (time >= GetEnergyLimit())
				restTime = 0;
			return restTime;
		}
		
		/// <summary>
		/// Regenerated energy, capped at the level's limit, plus the uncapped m_ExtraEnergy. Total
		/// energy can therefore exceed GetEnergyLimit.
		/// </summary>
		public long GetEnergy()
		{
			return GetResource(m_fEnergy, 6, GetEnergyLimit(), UnityEngine.Time.realtimeSinceStartup) + m_ExtraEnergy;
		}

		/// <summary>
		/// Energy cap, read from the level-indexed energy table for m_cLevel. A level change alters
		/// the cap immediately because every energy method calls this method afresh.
		/// </summary>
		public int GetEnergyLimit()
		{
            return (int)_EXPDATA_.g_EnergyLimit.GetExp(m_cLevel);
		}

        /// <summary>
        /// Applies an energy change across the regeneration origin and the overflow pool. A gain
        /// fills the remaining headroom below the cap and spills the rest into m_ExtraEnergy: limit
        /// 50, current 45 and +10 give 5 to the origin and 5 to extra. A loss drains m_ExtraEnergy
        /// first and charges only the shortfall to the origin: extra 3 and -5 give extra 0 and -2
        /// to the origin, so the origin moves 1,200 s later.
        /// </summary>
        public void AddEnergy(long lAdd)
        {
            long add = lAdd;
            // Raw regenerated amount without the cap. If it already exceeds the limit, rest is
            // negative and the whole gain goes to m_ExtraEnergy.
            long energy = (long)((UnityEngine.Time.realtimeSinceStartup - m_fEnergy) * 6 / 3600);
            long limit = GetEnergyLimit();
            if (lAdd > 0 && limit - energy < lAdd)
            {
                long rest = limit - energy;
                if (rest > 0)
                {
                    add = rest;
                    m_ExtraEnergy += lAdd - rest;
                }
                else
                {
                    add = 0;
                    m_ExtraEnergy += lAdd;
                }
            }
            // A zero change leaves add at 0. A gain that fits under the cap keeps add = lAdd and
            // goes entirely to the origin.
            if (lAdd < 0)
            {
                m_ExtraEnergy += lAdd;
                if (m_ExtraEnergy < 0)
                {
                    add = m_ExtraEnergy;
                    m_ExtraEnergy = 0;
                }
                else
                {
                    add = 0;
                }
            }
            // AddResource also clamps an over-cap origin before applying add, so regeneration
            // beyond the cap is discarded at this point.
            m_fEnergy = AddResource(m_fEnergy, add, 6, GetEnergyLimit());
        }

        /// <summary>
        /// Fills energy to the cap by adding a full cap's worth to the origin; GetResource then
        /// clamps the excess. Example: cap 50 and 10 regenerated move the origin 30,000 s earlier,
        /// for a raw value of 60 that reads as 50. m_ExtraEnergy is untouched.
        /// </summary>
        public void APAllResume()
        {
            m_fEnergy = AddResource(m_fEnergy, GetEnergyLimit(), 6, GetEnergyLimit());
        }

        public void SetPoints(long lPoints)
        {
            m_lPoints = lPoints;
        }

        public long GetPoint()
        {
            return m_lPoints;
        }

        /// <summary>
        /// Only positive amounts count. The running total m_lTotalPoints grows with the balance, so
        /// spending through DecPoints never lowers the total.
        /// </summary>
        public void AddPoints(long lPoints)
        {
            if (lPoints > 0)
            {
                m_lPoints += lPoints;
                m_lTotalPoints += lPoints;
            }
        }

        public void SetTotalPoints(long lTotalPoints)
        {
            m_lTotalPoints = lTotalPoints;
        }

        public long GetTotalPoints()
        {
            return m_lTotalPoints;
        }

        public void SetFreePoints(long lPoints)
        {
            m_lFreePoints = lPoints;
        }

        public long GetFreePoint()
        {
            return m_lFreePoints;
        }

        /// <summary>
        /// Same rule as AddPoints for the free balance: non-positive amounts are ignored, and the
        /// free total grows alongside the balance.
        /// </summary>
        public void AddFreePoints(long lPoints)
        {
            if (lPoints > 0)
            {
                m_lFreePoints += lPoints;
                m_lTotalFreePoints += lPoints;
            }
        }

        public long GetTotalFreePoints()
        {
            return m_lTotalFreePoints;
        }

        public void SetTotalFreePoints(long lTotalFreePoints)
        {
            m_lTotalFreePoints = lTotalFreePoints;
        }

        /// <summary>
        /// Spends from m_lPoints first and covers any shortfall from m_lFreePoints. Example: points
        /// 5, free 10, spend 8 gives points -3, then free 7 and points 0. A non-positive amount, or
        /// one above the combined balance, changes nothing and reports nothing.
        /// </summary>
        public void DecPoints(long lPoints)
        {
            if (lPoints > 0 && lPoints <= m_lPoints + m_lFreePoints)
            {
                m_lPoints -= lPoints;
                if (m_lPoints < 0)
                {
                    m_lFreePoints += m_lPoints;
                    m_lPoints = 0;
                }
            }
        }

        public void SetReputation(long lReputation)
        {
            m_lReputation = lReputation;
        }

        /// <summary>
        /// Unlike AddPoints, this accepts negative values and does no clamping, so reputation can
        /// go below zero.
        /// </summary>
        public void AddReputation(long lReputation)
        {
            m_lReputation += lReputation;
        }

        public long GetReputation()
        {
            return m_lReputation;
        }

        /// <summary>
        /// The parameter has the same name as the field, so this. is what makes the assignment
        /// reach the field rather than the parameter.
        /// </summary>
        public void SetGuildPoint(long m_lGuildPoint)
        {
            this.m_lGuildPoint = m_lGuildPoint;
        }

        public void AddGuildPoint(long lGuildPoint)
        {
            m_lGuildPoint += lGuildPoint;
        }

        public long GetGuildPoint()
        {
            return m_lGuildPoint;
        }

        /// <summary>
        /// Sets the level and caches its experience band from the player experience table. The
        /// lower bound is the threshold of cLevel and the upper bound is that of cLevel + 1.
        /// </summary>
        public void SetLevel(byte cLevel)
        {
            m_cLevel = cLevel;
            m_lExpLowerBoundary = _EXPDATA_.g_PlayerExp.GetExp(cLevel);
            m_lExpHigherBoundary = _EXPDATA_.g_PlayerExp.GetExp((byte)(cLevel + 1));
        }

        /// <summary>
        /// Adds experience, which may be negative, and moves the level to match. Checks run in this
        /// order: below zero, at or above the table maximum, any loss, a gain of two or more
        /// levels, then a gain of exactly one level. A level gain refills energy after m_cLevel
        /// changes, so the refill uses the new level's cap.
        /// </summary>
        public void AddExp(long lExp)
        {
            m_lExp += lExp;
            if (m_lExp < 0)
            {
                // A total below zero resets the player to level 1 with no experience.
                m_lExp = 0;
                m_cLevel = 1;
            }
            else if (m_lExp >= _EXPDATA_.g_PlayerExp.GetMaxExp())
            {
                // Experience is clamped to the table maximum, and the level jumps to the maximum
                // level.
                m_lExp = _EXPDATA_.g_PlayerExp.GetMaxExp();
                m_cLevel = _EXPDATA_.g_PlayerExp.GetMaxLevel();
            }
            else if (lExp < 0)
            {
                // On a loss the level is looked up from the remaining experience. No energy refill
                // or boundary update happens on this branch.
                m_cLevel = _EXPDATA_.g_PlayerExp.FindLevel(m_lExp);
            }
            else if (m_lExp >= _EXPDATA_.g_PlayerExp.GetExp((byte)(m_cLevel + 2)))
            {
                // A gain past two or more thresholds resolves the level with FindLevel. Example:
                // level 5 with thresholds 1000 for level 6 and 1500 for level 7, and 900 + 700 =
                // 1600, lands here.
                m_cLevel = _EXPDATA_.g_PlayerExp.FindLevel(m_lExp);
                APAllResume();
                SetLevel(m_cLevel);
            }
            else if (m_lExp >= _EXPDATA_.g_PlayerExp.GetExp((byte)(m_cLevel + 1)))
            {
                // A gain past exactly one threshold steps one level. Example: with the same
                // thresholds, 900 + 200 = 1100 reaches 1000 but not 1500, so level 6.
                m_cLevel++;
                APAllResume();
                SetLevel(m_cLevel);
            }
        }

        public void SetExp(long lExp)
        {
            m_lExp = lExp;
        }

        /// <summary>
        /// Reads the first integer parameter of price-table entry 301. GetALLHeroLimit uses it as
        /// the hard cap.
        /// </summary>
        public int GetHeroLimit()
        {
            return _GAMEDATA_<uint, _PRICEDATA_>.GetData(301).nParam[0];
        }

        public int GetMaxItemLimit()
        {
            return _GAMEDATA_<uint, _PRICEDATA_>.GetData(302).nParam[0];
        }

        public int GetMaxFriendLimitEx()
        {
            return _GAMEDATA_<uint, _PRICEDATA_>.GetData(303).nParam[0];
        }

        /// <summary>
        /// A fixed value that does not depend on player state.
        /// </summary>
        public int GetEnergyResumeTimesLimit()
        {
            return 100;
        }

        /// <summary>
        /// Empties the map first, so entries missing from data disappear, and then reuses the
        /// upsert logic of AddCheckFriendList.
        /// </summary>
        public void LoadCheckFriendList(M2C_DB_CHECKFRIEND_DATA[] data)
        {
            m_CheckFriendList.Clear();
            AddCheckFriendList(data);
        }

        /// <summary>
        /// Replaces the guild application list wholesale. A repeated lUniqueID within applyList
        /// makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public void ReloadGuildApplyList(DB_GUILDMEMBER_DATA[] applyList)
        {
            m_ApplyGuildList.Clear();
            foreach (DB_GUILDMEMBER_DATA member in applyList)
            {
                m_ApplyGuildList.Add(member.lUniqueID, member);
            }
        }

        /// <summary>
        /// Upserts each entry by InviteID; Remove on a missing key does nothing. The incoming array
        /// elements are modified in place, because their login time is converted to elapsed ticks.
        /// </summary>
        public void AddCheckFriendList(M2C_DB_CHECKFRIEND_DATA[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i].InviteLoginTime != 0)
                {
                    // Turns an absolute tick stamp into the ticks elapsed before the current
                    // server time. A value of 0 is kept as 0.
                    data[i].InviteLoginTime = GData.ServerTime.Ticks - data[i].InviteLoginTime;
                }

                m_CheckFriendList.Remove(data[i].InviteID);
                m_CheckFriendList.Add(data[i].InviteID, data[i]);
            }
        }

        /// <summary>
        /// Name of the book for the current activity vestige, or an empty string when
        /// m_ActivityVestigesID has no table entry.
        /// </summary>
        public string GetActivityName()
        {
            _VESTIGESDATA_ data = _VESTIGESDATA_.GetData(m_ActivityVestigesID);
            if (data == null)
            {
                return string.Empty;
            }
            return data.pBookName;
        }

        /// <summary>
        /// Display name of the current activity item, or an empty string when m_ActivityItemID is
        /// not in the item table.
        /// </summary>
        public string GetActivityItem()
        {
            _ITEMDATA_ data = _ITEMDATA_.GetData(m_ActivityItemID);
            if (data == null)
            {
                return string.Empty;
            }
            return data.pName;
        }

        /// <summary>
        /// Friend capacity: the level-indexed base from the friend table plus the extra slots from
        /// m_nFriendLimitEx.
        /// </summary>
        public long GetFriendLimit()
        {
            return _EXPDATA_.g_FriendLimit.GetExp(m_cLevel) + m_nFriendLimitEx;
        }

        /// <summary>
        /// Replaces m_Friends wholesale. A repeated pFriendID in the array makes SortedList.Add
        /// throw ArgumentException.
        /// </summary>
        public void LoadFriend(M2C_DB_FRIEND_DATA[] Friends)
        {
            m_Friends.Clear();
            for (int i = 0; i < Friends.Length; i++)
            {
                m_Friends.Add(Friends[i].pFriendID, Friends[i]);
            }
        }

		/// <summary>
		/// Copies every scalar from the self-data message and then runs each sub-loader. All of
		/// them except LoadActivityLogData clear their collection first, so a second call replaces
		/// rather than merges. Activity logs merge into the existing entries.
		/// </summary>
		public void LoadSelfData(M2C_SelfData data)
		{
			m_lLoginID = data.login_id;
			m_pName = data.pName;
			m_lPoints = data.lPoints;
			m_lFreePoints = data.lFreePoints;
			m_lTotalPoints = data.lTotalPoints;
			m_lTotalFreePoints = data.lTotalFreePoints;
			m_cType = data.cType;
			m_uFlag = data.uFlag;
			m_cServant = data.cServant;
            m_nHeroLimit = data.HeroLimit;
            m_nItemLimit = data.ItemLimit;
            m_nFriendLimitEx = data.FriendLimitEx;
			m_pMessage = data.pMessage;
			m_lgovernment = data.lgovernment;
			m_pInviteId = data.pInviteId;
			m_lFriendNumber = data.lFriendNumber;
			m_lLeader = data.lLeader;
            m_InviteNumber = data.InviteNumber;
            m_IsInvite = data.IsInvite;
            // The message carries DateTime tick counts, so each of these becomes a DateTime
            // through the ticks constructor. A value of 0 yields DateTime.MinValue.
            m_LoginToday = new DateTime(data.lLoginToday);
            m_VipTime = new DateTime(data.lVipTime);
            m_uBuyEnergyTimes = data.uBuyEnergyTimes;
            m_lBuyEnergyDate = data.lBuyEnergyTimesDate;
            m_WorldBoss = data.WorldBoss;
			m_cAchievementGet = data.cAchievementGet;
			m_AchievementTime = new System.DateTime(data.AchievementTime);
			m_cGoldFinger = data.cGoldFinger;
			m_GoldFingerTime = new System.DateTime(data.lGoldFingerTime);

			// LoadResources runs SetLevel, so the level and experience band are in place before
			// anything later reads m_cLevel.
			LoadResources(data.ResourcesData);
			LoadMapData(data.Map);
			LoadFriend(data.FriendList);
			LoadCheckFriendList(data.CheckCFriendList);
			ReloadGuildApplyList(data.ApplayGuildList);
			LoadActivityLogData(data.ActivityLogData);
			LoadHeroBook(data.HeroBook);
			LoadMail(data.MailData);
			LoadExploreMaps(data.ExploreMaps);
			LoadGuildBossRecordList(data.m_GuildBossRecordList);
		}
		
		/// <summary>
		/// Loads level, currency and energy. The level goes through SetLevel so the experience band
		/// is recomputed. Energy arrives as seconds of regeneration already elapsed, and m_fEnergy
		/// is set that many seconds before now. Example: 1,800 elapsed seconds reads back as 3
		/// points.
		/// </summary>
		public void LoadResources(M2C_Resources resources)
		{
			SetLevel(resources.level);
			m_lExp = resources.exp;
			m_lMoney = resources.money;
			m_lReputation = resources.reputation;
			m_ExtraEnergy = resources.extraenergy;
			m_fEnergy = UnityEngine.Time.realtimeSinceStartup - resources.energy;
			m_lGuildPoint = resources.lGuildPoint;
		}
		 
		/// <summary>
		/// Builds a resource message from the current state. energy is written as the seconds
		/// elapsed since m_fEnergy, which mirrors what LoadResources expects. Only level, exp,
		/// money, reputation, energy and lGuildPoint are set.
		/// </summary>
		public M2C_Resources GetResources()
		{
			M2C_Resources resources = new M2C_Resources();
			resources.level = m_cLevel;
			resources.exp = m_lExp;
			resources.money = m_lMoney;
			resources.reputation = m_lReputation;
			resources.energy = UnityEngine.Time.realtimeSinceStartup - m_fEnergy;
			resources.lGuildPoint = m_lGuildPoint;
			return resources;
		}
		
		/// <summary>
		/// Overwrites all four point counters directly. This bypasses the positive-only rule of
		/// AddPoints and AddFreePoints.
		/// </summary>
		public void LoadPoints(M2C_UpdatePoint protocol)
		{
			SetPoints(protocol.lPoint);
			SetTotalPoints(protocol.lTotalPoint);
			SetFreePoints(protocol.lFreePoint);
			SetTotalFreePoints(protocol.lTotalFreePoint);
		}

        #region IslandMap

        /// <summary>
        /// Replaces the explore maps. When an ExploreID repeats, the first occurrence is kept and
        /// later ones are skipped silently.
        /// </summary>
        public void LoadExploreMaps(DB_EXPLOREMAP_DATA[] Maps)
        {
            m_ExploreMaps.Clear();
            for (int i = 0; i < Maps.Length; i++)
            {
                if (!m_ExploreMaps.ContainsKey(Maps[i].ExploreID))
                {
                    m_ExploreMaps.Add(Maps[i].ExploreID, Maps[i]);
                }
            }
        }

#endregion L

        #region Guild

        /// <summary>
        /// Replaces the guild boss records keyed by lGuildBossID. A repeated ID makes
        /// SortedList.Add throw ArgumentException.
        /// </summary>
        public void LoadGuildBossRecordList(DB_GUILDBOSS_RECORD_DATA[] guildBossList)
        {
            m_GuildBossRecordList.Clear();
            foreach (var guildBoss in guildBossList)
            {
                m_GuildBossRecordList.Add(guildBoss.lGuildBossID, guildBoss);
            }
        }

        #endregion Guild

        #region Map
        /// <summary>
        /// 设置已通过的地图
        /// </summary>
        /// <param name="map"></param>
        public void LoadMapData(uint[] map)
        {
	        // Rebuilds m_Map, one point per vestige key. Points with no point data, or whose group
	        // has no vestige entry or a vestige uGroup of 0, are skipped. The first point seen for
	        // a key wins. Example: map [5, 1203, 1205] with 1203 and 1205 sharing a group stores
	        // 101→5 and group→1203.
	        m_Map.Clear();
			foreach (uint uPointID in map)
			{
                _POINTDATA_ pointdata = _POINTDATA_.GetData(uPointID);
                if (pointdata == null)
                    continue;
                _VESTIGESDATA_ data = _GAMEDATA_<uint, _VESTIGESDATA_>.GetData(pointdata.uGroup);
                if (data == null || data.uGroup <= 0)
                    continue;
                uint vestigeId = 0;
                // Point IDs of 1001 and above are both keyed by their group. Only IDs below 1001
                // differ: they all share key 101.
                if (pointdata.id >= 10001)
                {
                    vestigeId = pointdata.uGroup;
                }
                else
                {
                    if (pointdata.id >= 1001)
                    {
                        vestigeId = pointdata.uGroup;
                    }
                    else{
                        vestigeId = 101;
                    }
                }
                // Later points for a key already taken are ignored, so the order of the incoming
                // array decides which point is stored.
                if (m_Map.ContainsKey(vestigeId))
                    continue;

                m_Map.Add(vestigeId, uPointID);
			}
        }

        #endregion Map

        /// <summary>
        /// Cost cap, read from the level-indexed cost table for m_cLevel.
        /// </summary>
        public uint CostLimit()
        {
            return (uint)_EXPDATA_.g_CostLimit.GetExp(m_cLevel);
        }

        /// <summary>
        /// Replaces the government entries keyed by id. SortedList keeps them in ascending id
        /// order, which decides which entry Find returns first in the switch lookups below.
        /// </summary>
        public void LoadGovernment(M2C_DB_GOVERNMENT_DATA[] GovernmentData)
        {
            m_GovernmentList.Clear();
            for (int i = 0; i < GovernmentData.Length; i++)
            {
                m_GovernmentList.Add(GovernmentData[i].id, GovernmentData[i]);
            }
        }

		/// <summary>
		/// Replaces the activity list. The order of the array decides which active entry Find
		/// returns first in the Get*Activity methods.
		/// </summary>
		public void LoadActivity(DB_ACTIVITY_DATA[] activities)
		{
			m_Activities.Clear();
			m_Activities.AddRange(activities);
		}

        public void LoadPointRecords(DB_POINT_RECORD[] point_records)
        {
            m_PointRecords.Clear();
            foreach (DB_POINT_RECORD point_record in point_records)
            {
                m_PointRecords.Add(point_record.point, point_record);
            }
        }

        /// <summary>
        /// Upsert by point ID: an existing record is removed and the new one is added in its place.
        /// </summary>
        public void UpdatePointRecords(DB_POINT_RECORD point_records)
        {
            if (m_PointRecords.ContainsKey(point_records.point))
            {
                m_PointRecords.Remove(point_records.point);
                m_PointRecords.Add(point_records.point, point_records);
            }
            else
            {
                m_PointRecords.Add(point_records.point, point_records);
            }
        }

        /// <summary>
        /// Adds a friend only when the ID is new. An existing entry is kept unchanged, unlike
        /// RequestMate, which overwrites.
        /// </summary>
        public void AddFriend(M2C_DB_FRIEND_DATA FriendData)
        {
            if (!m_Friends.ContainsKey(FriendData.pFriendID))
            {
                m_Friends.Add(FriendData.pFriendID, FriendData);
            }
        }

        /// <summary>
        /// Rebuilds the story lists. Story IDs missing from the story table, or with a type outside
        /// 1 to 3, are dropped. Within each type, IDs keep the order of protocol.Story.
        /// </summary>
        public void LoadStory(M2C_GetStory protocol)
        {
            m_StoryList.Clear();
            for (byte i = 1; i < 4; i++)
            {
                List<uint> List = new List<uint>();
                m_StoryList.Add((_GAMEDATA_.StoryType)i, List);
            }

            for (int i = 0; i < protocol.Story.Length; i++)
            {
                _STORYDATA_ data = _GAMEDATA_<uint, _STORYDATA_>.GetData(protocol.Story[i]);
                if (data != null)
                {
                    if (m_StoryList.ContainsKey(data.cType))
                    {
                        m_StoryList[data.cType].Add(protocol.Story[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces m_Awards with the finished awards keyed by uAwardID. A repeated ID makes
        /// SortedList.Add throw ArgumentException.
        /// </summary>
        public void GetAward(M2C_DB_AWARD_DATA[] data)
        {
            m_Awards.Clear();
            for (int i = 0; i < data.Length; i++)
            {
                m_Awards.Add(data[i].uAwardID, data[i]);
            }
        }

        /// <summary>
        /// Merges activity logs without clearing the map first. A new key stores the incoming
        /// object itself. An existing key keeps its stored object and raises its cScore to the
        /// larger of the two.
        /// </summary>
        public void LoadActivityLogData(M2C_ACTIVITYLOG_DATA[] dbData)
        {
            M2C_ACTIVITYLOG_DATA activityData = null;
            int uniqueId = 0;

            foreach (M2C_ACTIVITYLOG_DATA singleDbData in dbData)
            {
                // Example: activity 2 and battle 5 give 2 * 65535 + 5 = 131075.
                uniqueId = singleDbData.nActivityID * 65535 + singleDbData.nBattleID;

                if (!m_ActivityLogList.TryGetValue((uint)uniqueId, out activityData))
                {
                    m_ActivityLogList.Add((uint)uniqueId, singleDbData);
                }
                else
                {
                    if (singleDbData.cScore > activityData.cScore)
                    {
                        activityData.cScore = singleDbData.cScore;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the activity award list, keeping the array's order.
        /// </summary>
        public void GetActivityAward(DB_ACTIVITYAWARD_DATA[] data)
        {
            m_ActivityAwardList.Clear();
            for (int i = 0; i < data.Length; i++)
            {
                m_ActivityAwardList.Add(data[i]);
            }
        }

        /// <summary>
        /// Replaces the deposit and consume list, keeping the array's order.
        /// </summary>
        public void GetDesAndCom(DEPOSIT_COMSUME_DATA[] data)
        {
            m_DesComList.Clear();
            for (int i = 0; i < data.Length; i++)
            {
                m_DesComList.Add(data[i]);
            }
        }

        /// <summary>
        /// Rebuilds the strangers from at most the first five mates. Each mate becomes a friend
        /// record with empty user fields, stored by InviteID, and its leader hero is stored by
        /// uniqID. A repeated InviteID or leader uniqID within those five makes Dictionary.Add
        /// throw ArgumentException.
        /// </summary>
        public void SetStanger(M2C_RequestMate Protocol)
        {
            int nEnd = Protocol.Mates.Length > 5 ? 5 : Protocol.Mates.Length;
            m_Stranger.Clear();
            m_StrangerHeros.Clear();
            for (int i = 0; i < nEnd; i++)
            {
                M2C_DB_FRIEND_DATA pData = new M2C_DB_FRIEND_DATA();
                pData.pUserID = string.Empty;
                pData.pUserName = string.Empty;
                pData.Type = Protocol.Mates[i].Type;
                pData.pFriendName = Protocol.Mates[i].Name;
                pData.pFriendID = Protocol.Mates[i].InviteID;
                pData.cLevel = Protocol.Mates[i].Level;
                pData.Leader = Protocol.Mates[i].Leader;
                pData.lLoginTime = Protocol.Mates[i].LoginTime;
                m_StrangerHeros.Add(pData.Leader.uniqID, pData.Leader);
                m_Stranger.Add(pData.pFriendID, pData);
            }
        }

        /// <summary>
        /// Candidate list: friends not in cooldown at the current server time, followed by the
        /// current strangers, then sorted. The sort field comes from PlayerPrefs "FriendOrder"
        /// (default GET). The direction comes from that field's own key: 0, the default, is
        /// descending except for TYPE and ELEMENT, which ascend. An unknown order value leaves the
        /// list in insertion order.
        /// </summary>
        public List<M2C_DB_FRIEND_DATA> GetMate()
        {
            List<M2C_DB_FRIEND_DATA> DataList = new List<M2C_DB_FRIEND_DATA>();
            foreach (M2C_DB_FRIEND_DATA databas in m_Friends.Values)
            {
                // IsColding receives server ticks, so a friend's cooldown is judged on server time
                // rather than on the local clock.
                if (!databas.IsColding(GData.ServerTime.Ticks))
                {
                    DataList.Add(databas);
                }
            }
            foreach (M2C_DB_FRIEND_DATA data in m_Stranger.Values)
            {
                DataList.Add(data);
            }
            OrderType order = (OrderType)PlayerPrefs.GetInt("FriendOrder", 1);
            int i = 0;
            switch (order)
            {
            case OrderType.GET:
                {
                    i = PlayerPrefs.GetInt("FriendOrderGet", 0);
                    if (i == 0)
                    {
                        DataList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                        {
                            return -x.lLoginTime.CompareTo(y.lLoginTime);
                        });
                    }
                    else
                    {
                        DataList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                        {
                            return x.lLoginTime.CompareTo(y.lLoginTime);
                        });
                    }
                    break;
                }
            case OrderType.RANK:
                {
                    i = PlayerPrefs.GetInt("FriendOrderRank", 0);
                    if (i == 0)
                    {
                        DataList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                        {
                            return -x.Leader.rank.CompareTo(y.Leader.rank);
                        });
                    }
                    else
                    {
                        DataList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                        {
                            return x.Leader.rank.CompareTo(y.Leader.rank);
                        });
                    }
                    break;
                }
            case OrderType.LV:
                {
                    i = PlayerPrefs.GetInt("FriendOrderLV", 0);
                    if (i == 0)
                    {
                        DataList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                        {
                            return -x.Leader.level.CompareTo(y.Leader.level);
                        });
                    }
                    else
                    {
                        DataList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                        {
                            return x.Leader.level.CompareTo(y.Leader.level);
                        });
                    }
                    break;
                }
            case OrderType.HP:
                {
                    i = PlayerPrefs.GetInt("FriendOrderHP", 0);
                    if (i == 0)
                    {
                        DataList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                        {
                            return -x.Leader.Attr.nMaxHP.CompareTo(y.Leader.Attr.nMaxHP);
                        });
                    }
                    else
                    {
                        DataList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                        {
                            return x.Leader.Attr.nMaxHP.CompareTo(y.Leader.Attr.nMaxHP);
                        });
                    }
                    break;
                }
            case OrderType.ATK:
                {
                    i = PlayerPrefs.GetInt("FriendOrderATK", 0);
                    if (i == 0)
                    {
                        DataList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                        {
                            return -x.Leader.Attr.nATK.CompareTo(y.Leader.Attr.nATK);
                        });
                    }
                    else
                    {
                        DataList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                        {
                            return x.Leader.Attr.nATK.CompareTo(y.Leader.Attr.nATK);
                        });
                    }
                    break;
                }
            case OrderType.RESUME:
                {
                    i = PlayerPrefs.GetInt("FriendOrderResume", 0);
                    if (i == 0)
                    {
                        DataList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                        {
                            return -x.Leader.Attr.nResume.CompareTo(y.Leader.Attr.nResume);
                        });
                    }
                    else
                    {
                        DataList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                        {
                            return x.Leader.Attr.nResume.CompareTo(y.Leader.Attr.nResume);
                        });
                    }
                    break;
                }
            // For TYPE and ELEMENT the default flag 0 sorts ascending, the reverse of the other
            // fields.
            case OrderType.TYPE:
                {
                    i = PlayerPrefs.GetInt("FriendOrderType", 0);
                    if (i == 0)
                    {
                        DataList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                        {
                            return x.Leader.type.CompareTo(y.Leader.type);
                        });
                    }
                    else
                    {
                        DataList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                        {
                            return -x.Leader.type.CompareTo(y.Leader.type);
                        });
                    }
                    break;
                }
            case OrderType.ELEMENT:
                {
                    i = PlayerPrefs.GetInt("FriendOrderElement", 0);
                    if (i == 0)
                    {
                        DataList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                        {
                            return x.Leader.element.CompareTo(y.Leader.element);
                        });
                    }
                    else
                    {
                        DataList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                        {
                            return -x.Leader.element.CompareTo(y.Leader.element);
                        });
                    }
                    break;
                }
            case OrderType.COST:
                {
                    i = PlayerPrefs.GetInt("FriendOrderCost", 0);
                    if (i == 0)
                    {
                        DataList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                        {
                            return -x.Leader.Cost.CompareTo(y.Leader.Cost);
                        });
                    }
                    else
                    {
                        DataList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                        {
                            return x.Leader.Cost.CompareTo(y.Leader.Cost);
                        });
                    }
                    break;
                }
            case OrderType.SKILL:
                {
                    i = PlayerPrefs.GetInt("FriendOrderSkill", 0);
                    if (i == 0)
                    {
                        DataList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                        {
                            return -x.Leader.skill.CompareTo(y.Leader.skill);
                        });
                    }
                    else
                    {
                        DataList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                        {
                            return x.Leader.skill.CompareTo(y.Leader.skill);
                        });
                    }
                    break;
                }
            }

            return DataList;
        }

        /// <summary>
        /// Applies a friend delta: each listed friend is upserted by pFriendID, and then each ID in
        /// DelFriends is removed if present. Upserts run before removals, so an ID present in both
        /// lists ends up removed.
        /// </summary>
        public void RequestMate(M2C_RequestMate Protocol)
        {
            foreach (M2C_DB_FRIEND_DATA FriendData in Protocol.Friends)
            {
                if (m_Friends.ContainsKey(FriendData.pFriendID))
                {
                    m_Friends.Remove(FriendData.pFriendID);
                }
                m_Friends.Add(FriendData.pFriendID, FriendData);
            }
            foreach (String friendId in Protocol.DelFriends)
            {
                if (m_Friends.ContainsKey(friendId))
                {
                    m_Friends.Remove(friendId);
                }
            }
        }

        /// <summary>
        /// Replaces the hero book keyed by hero ID. IsGetBook tests hero ownership against these
        /// keys.
        /// </summary>
        public void LoadHeroBook(DB_HEROBOOK_DATA[] data)
        {
            m_HeroBookList.Clear();
            for (int i = 0; i < data.Length; i++)
            {
                m_HeroBookList.Add(data[i].hero, data[i]);
            }
        }

        /// <summary>
        /// Collects the distinct vestige groups at or above 10001 reached through the cleared
        /// points in m_Map. Results follow m_Map's key order, and StoryIslandID suppresses repeats.
        /// </summary>
        public List<_VESTIGESDATA_> GetStoryIsland()
        {
            List<_VESTIGESDATA_> IslandData = new List<_VESTIGESDATA_>();
            List<uint> StoryIslandID = new List<uint>();
            foreach (uint key in m_Map.Values)
            {
                _POINTDATA_ PointData = _POINTDATA_.GetData(key);
                if (PointData != null)
                {
                    _VESTIGESDATA_ VestigesData = _VESTIGESDATA_.GetData(PointData.uGroup);
                    if (VestigesData != null)
                    {
                        if (VestigesData.uGroup >= 10001 && !StoryIslandID.Contains(VestigesData.uGroup))
                        {
                            IslandData.Add(VestigesData);
                            StoryIslandID.Add(VestigesData.uGroup);
                        }
                    }
                }
            }
            return IslandData;
        }

        /// <summary>
        /// Scans every vestige ID from 10001 up to MaxID and keeps those that exist and are
        /// unlocked per IsGetBook. Results come out in ascending ID order.
        /// </summary>
        public List<_VESTIGESDATA_> GetBook()
        {
            List<_VESTIGESDATA_> BookData = new List<_VESTIGESDATA_>();
            for (uint i = 10001; i <= _VESTIGESDATA_.MaxID; i++)
            {
                _VESTIGESDATA_ VestiggesData = _VESTIGESDATA_.GetData(i);
                if (VestiggesData != null && IsGetBook(i))
                {
                    BookData.Add(VestiggesData);
                }
            }
            return BookData;
        }

        /// <summary>
        /// Walks island IDs in steps of 1000 (10001, 11001, 12001, and so on) up to MaxGroup. An
        /// island is kept when it exists and at least one of its books is unlocked.
        /// </summary>
        public List<_VESTIGESDATA_> GetIsland()
        {
            List<_VESTIGESDATA_> BookData = new List<_VESTIGESDATA_>();
            for (uint i = 10001; i <= _VESTIGESDATA_.MaxGroup; i = i + 1000)
            {
                _VESTIGESDATA_ VestiggesData = _VESTIGESDATA_.GetData(i);
                if (VestiggesData != null && IsGetIsland(i))
                {
                    BookData.Add(VestiggesData);
                }
            }
            return BookData;
        }

        /// <summary>
        /// True as soon as any vestige returned by GetDegressDataList for the island passes
        /// IsGetBook. An empty list gives false.
        /// </summary>
        private bool IsGetIsland(uint IslandID)
        {
            List<_VESTIGESDATA_> BookData = _VESTIGESDATA_.GetDegressDataList(IslandID);

            if (BookData.Count > 0)
            {
                foreach (_VESTIGESDATA_ data in BookData)
                {
                    if (IsGetBook(data.id))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        
        /// <summary>
        /// A book is unlocked when it exists, the player's level reaches uOpenLevel, and every hero
        /// in uOpenHero has a hero book entry. With an empty uOpenHero, only the level check
        /// applies.
        /// </summary>
        public bool IsGetBook(uint BookID)
        {
            _VESTIGESDATA_ BookData = _VESTIGESDATA_.GetData(BookID);
            if (BookData == null)
            {
                return false;
            }

            if (m_cLevel < BookData.uOpenLevel)
            {
                return false;
            }

            foreach (uint Data in BookData.uOpenHero)
            {
                if (!m_HeroBookList.ContainsKey(Data))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Clears and then reuses AddMail's upsert, so the mailbox ends up holding exactly the
        /// given mails.
        /// </summary>
        public void LoadMail(M2C_DB_MAIL_DATA[] Mails)
        {
            m_Mails.Clear();
            AddMail(Mails);
        }

        public void AddMail(M2C_DB_MAIL_DATA[] Mails)
        {
            foreach (M2C_DB_MAIL_DATA Mail in Mails)
            {
                // Remove before Add turns this into an upsert by UniqID, so a resent mail replaces
                // the stored one instead of throwing on a duplicate key.
                m_Mails.Remove(Mail.UniqID);
                m_Mails.Add(Mail.UniqID, Mail);
            }
        }

        /// <summary>
        /// Returns a copy of the mails, newest first by SendTime.
        /// </summary>
        public List<M2C_DB_MAIL_DATA> GetMail()
        {
            List<M2C_DB_MAIL_DATA> MailList = m_Mails.Values.ToList<M2C_DB_MAIL_DATA>();
            MailList.Sort(delegate(M2C_DB_MAIL_DATA x, M2C_DB_MAIL_DATA y)
            {
                return -x.SendTime.CompareTo(y.SendTime);
            });
            return MailList;
        }

        /// <summary>
        /// Entries whose pUrl is exactly "DRAW" and that are active at server time. Matching is
        /// exact here, unlike the Contains lookups used by the switch methods.
        /// </summary>
        public List<M2C_DB_GOVERNMENT_DATA> GetDrawMsg()
        {
            List<M2C_DB_GOVERNMENT_DATA> MsgList = new List<M2C_DB_GOVERNMENT_DATA>();
            foreach (M2C_DB_GOVERNMENT_DATA GovernmentData in m_GovernmentList.Values)
            {
                if (GovernmentData.pUrl == "DRAW" && GovernmentData.IsActive(GData.ServerTime))
                {
                    MsgList.Add(GovernmentData);
                }
            }
            return MsgList;
        }

        /// <summary>
        /// Same filter as GetDrawMsg, with the exact pUrl "ACTIVE".
        /// </summary>
        public List<M2C_DB_GOVERNMENT_DATA> GetActivityDrawMsg()
        {
            List<M2C_DB_GOVERNMENT_DATA> MsgList = new List<M2C_DB_GOVERNMENT_DATA>();
            foreach (M2C_DB_GOVERNMENT_DATA GovernmentData in m_GovernmentList.Values)
            {
                if (GovernmentData.pUrl == "ACTIVE" && GovernmentData.IsActive(GData.ServerTime))
                {
                    MsgList.Add(GovernmentData);
                }
            }
            return MsgList;
        }

        /// <summary>
        /// Uses the lowest-id government entry whose pUrl contains "SPECIALDRAW" and returns its
        /// uPic, or 3 when there is no such entry.
        /// </summary>
        public uint GetSpecialDrawSwitch()
        {
            M2C_DB_GOVERNMENT_DATA DrawData = m_GovernmentList.Values.ToList().Find(x => x.pUrl.Contains("SPECIALDRAW"));
            if (DrawData == null)
            {
                return 3;
            }
            return DrawData.uPic;
        }

        /// <summary>
        /// True only when a government entry whose pUrl contains "FBSHARE" exists and its uPic is
        /// 2.
        /// </summary>
        public bool FBShareIsOpen()
        {
            M2C_DB_GOVERNMENT_DATA ShareData = m_GovernmentList.Values.ToList().Find(x => x.pUrl.Contains("FBSHARE"));
            return ShareData != null && ShareData.uPic == 2;
        }

        /// <summary>
        /// Returns the hero whose ID is m_lLeader, or null when that hero is not in m_Heros.
        /// </summary>
        public DB_HERO_DATA GetLeader()
        {
            if (m_Heros.ContainsKey(m_lLeader))
            {
                return m_Heros[m_lLeader];
            }
            return null;
        }

        /// <summary>
        /// Increments the counter for AwardType and stamps it with server ticks. A new counter
        /// starts at 1. For a daily counter (IsEveryDay) whose last stamp falls on a different date
        /// than the local DateTime.Today, the count restarts at 1 instead of incrementing. Returns
        /// the stored record, so callers can read the new count.
        /// </summary>
        public DB_AWARD_RECORD IncAwardCount(byte AwardType, bool IsEveryDay)
        {
            DB_AWARD_RECORD record;
            if (!m_AwardRecords.TryGetValue(AwardType, out record))
            {
                record = new DB_AWARD_RECORD();
                record.AwardType = AwardType;
                record.Count = 1;
                m_AwardRecords.Add(AwardType, record);
            }
            else
            {
                if (new DateTime(record.UpdateTime).Date != DateTime.Today && IsEveryDay)
                {
                    record.Count = 1;
                }
                else
                {
                    record.Count++;
                }
            }
            record.UpdateTime = GData.ServerTime.Ticks;
            return record;
        }

        /// <summary>
        /// Current count for AwardType. It is 0 when no record exists, or when IsEveryDay is set
        /// and the record was last stamped on a different local date.
        /// </summary>
        public int GetAwardCount(byte AwardType, bool IsEveryDay)
        {
            DB_AWARD_RECORD Record;
            if (!m_AwardRecords.TryGetValue(AwardType, out Record))
            {
                return 0;
            }

            if (new DateTime(Record.UpdateTime).Date != DateTime.Today && IsEveryDay)
            {
                return 0;
            }

            return Record.Count;
        }

        /// <summary>
        /// Rebuilds m_GetAwards by walking the award table by index until GetByIndex returns null.
        /// INVITE awards are shown when their target equals today's invite count or that count + 1.
        /// EVERYDAY awards are shown when their prerequisite is absent or finished today. ONCE
        /// awards are shown when they were never finished and their prerequisite is absent or ever
        /// finished. In every case an award already finished today is excluded.
        /// </summary>
        public void CalAward()
        {
            m_GetAwards.Clear();
            for (int i = 0; ; i++)
            {
                _AWARDDATA_ data = _AWARDDATA_.GetByIndex(i);
                if (data == null)
                {
                    break;
                }
                if (data.FinType == _AWARDDATA_.AwardFinType.INVITE)
                {
                    int times = GetAwardCount((byte)_AWARDDATA_.AwardFinType.INVITE, true);
                    // Example: with 2 invites today, awards with Finval 2 and 3 are shown, and one
                    // with Finval 4 is not.
                    if (data.Finval == times)
                    {
                        if (!m_Awards.ContainsKey(data.id) ||
                            (m_Awards.ContainsKey(data.id) && new DateTime(m_Awards[data.id].lFinishTime).Date != DateTime.Today.Date))
                        {
                            m_GetAwards.Add(data);
                        }
                    }
                    else if (data.Finval == times + 1)
                    {
                        if (!m_Awards.ContainsKey(data.id) ||
                            (m_Awards.ContainsKey(data.id) && new DateTime(m_Awards[data.id].lFinishTime).Date != DateTime.Today.Date))
                        {
                            m_GetAwards.Add(data);
                        }
                    }
                    continue;
                }

                // An EVERYDAY award with a non-zero Before is shown only when that prerequisite's
                // finish date is today.
                if (data.Type == _AWARDDATA_.AwardType.EVERYDAY)
                {
                    if (data.Before == 0 || (m_Awards.ContainsKey(data.Before) &&
                        new DateTime(m_Awards[data.Before].lFinishTime).Date == DateTime.Today.Date))
                    {
                        if (!m_Awards.ContainsKey(data.id) ||
                            (m_Awards.ContainsKey(data.id) && new DateTime(m_Awards[data.id].lFinishTime).Date != DateTime.Today.Date))
                        {
                            m_GetAwards.Add(data);
                        }
                    }
                    continue;
                }

                // Any Type other than EVERYDAY or ONCE, outside the INVITE branch, is never shown.
                if (data.Type == _AWARDDATA_.AwardType.ONCE &&
                    !m_Awards.ContainsKey(data.id) &&
                    (data.Before == 0 || m_Awards.ContainsKey(data.Before)))
                {
                    m_GetAwards.Add(data);
                }
            }
        }

        /// <summary>
        /// IDs of every table award that IsGetAward reports as claimable in fast mode. Fast mode
        /// skips the prerequisite checks.
        /// </summary>
        public List<uint> FastGetAward()
        {
            List<uint> AwardList = new List<uint>();
            for (int i = 0; ; i++)
            {
                _AWARDDATA_ data = _AWARDDATA_.GetByIndex(i);
                if (data == null)
                {
                    break;
                }

                if (IsGetAward(data.id, true))
                {
                    AwardList.Add(data.id);
                }
            }
            return AwardList;
        }

        /// <summary>
        /// Returns the UniqID of every activity award, locked or not, in list order.
        /// </summary>
        public List<uint> FastGetActivityAward()
        {
            List<uint> AwardList = new List<uint>();
            foreach (DB_ACTIVITYAWARD_DATA Data in m_ActivityAwardList)
            {
                AwardList.Add(Data.UniqID);
            }
            return AwardList;
        }

        /// <summary>
        /// Badge count: unlocked activity awards plus the awards in m_GetAwards that are currently
        /// claimable with the prerequisite checks on. CalAward must have run for the second part to
        /// be current.
        /// </summary>
        public int GetAllAwardCount()
        {
            List<DB_ACTIVITYAWARD_DATA> ActivityAwardList = new List<DB_ACTIVITYAWARD_DATA>();
            foreach (DB_ACTIVITYAWARD_DATA Data in m_ActivityAwardList)
            {
                if (Data.bLock)
                {
                    continue;
                }
                ActivityAwardList.Add(Data);
            }
            int Count = ActivityAwardList.Count;
            foreach (_AWARDDATA_ Data in m_GetAwards)
            {
                if (IsGetAward(Data.id, false))
                {
                    Count++;
                }
            }
            return Count;
        }

        /// <summary>
        /// For the ACTIVE type, counts unlocked activity awards. Any other type counts the
        /// m_GetAwards entries of that type that are currently claimable with the prerequisite
        /// checks.
        /// </summary>
        public int GetAwardCountByFinType(byte FinType)
        {
            if (FinType == (byte)_AWARDDATA_.AwardFinType.ACTIVE)
            {
                List<DB_ACTIVITYAWARD_DATA> ActivityAwardList = new List<DB_ACTIVITYAWARD_DATA>();
                foreach (DB_ACTIVITYAWARD_DATA Data in m_ActivityAwardList)
                {
                    if (Data.bLock)
                    {
                        continue;
                    }
                    ActivityAwardList.Add(Data);
                }
                return ActivityAwardList.Count;
            }

            return m_GetAwards.FindAll(x => {
                return (int)x.FinType == FinType && IsGetAward(x.id, false);
            }).Count;
        }

        /// <summary>
        /// Every m_GetAwards entry of the given type, whether or not it is claimable.
        /// </summary>
        public List<_AWARDDATA_> GetShowAwardByFinType(byte FinType)
        {
            return m_GetAwards.FindAll(x => {
                return (int)x.FinType == FinType;
            });
        }

        /// <summary>
        /// Decides whether an award can be claimed now. The early checks are shared: the award must
        /// exist, a ONCE award must not be finished, it must not be finished on the current server
        /// date, and without IsFast its prerequisite must be finished. Each FinType then compares a
        /// counter or a piece of state against Finval, and sometimes Finterm. An unhandled FinType
        /// returns false.
        /// </summary>
        public bool IsGetAward(uint AwardID, bool IsFast)
        {
            _AWARDDATA_ AwardData = _AWARDDATA_.GetData(AwardID);
            if (AwardData == null)
            {
                return false;
            }

            if (AwardData.Type == _AWARDDATA_.AwardType.ONCE && m_Awards.ContainsKey(AwardID))
            {
                return false;
            }

            // Compares against the server date, whereas the daily counters and the daily
            // prerequisite checks further down compare against the local date.
            if (m_Awards.ContainsKey(AwardID) &&
                new DateTime(m_Awards[AwardID].lFinishTime).Date == GData.ServerTime.Date)
            {
                return false;
            }

            //非快速领取时判断前置任务是否完成
            if (!IsFast && AwardData.Before != 0 && !m_Awards.ContainsKey(AwardData.Before))
            {
                return false;
            }

            // Counter type codes are paired: the EVERYDAY branches read a daily counter and the
            // ONCE branches read a separate cumulative counter. For RESUME those are 4 and 3.
            int times = 0;
            switch (AwardData.FinType)
            {
                // LOGIN and NEWSERVER share the LOGIN counter, read without a daily reset, so both
                // test the total login count.
                case _AWARDDATA_.AwardFinType.LOGIN:
                case _AWARDDATA_.AwardFinType.NEWSERVER:
                    {
                        if (GetAwardCount((byte)_AWARDDATA_.AwardFinType.LOGIN, false) >= AwardData.Finval)
                        {
                            return true;
                        }
                        return false;
                    }
                // Exact match on the raw INVITE record count, which is not reset daily here.
                // Example: Finval 3 is claimable only while the count is exactly 3.
                case _AWARDDATA_.AwardFinType.INVITE:
                    {
                        DB_AWARD_RECORD record = new DB_AWARD_RECORD();
                        if (m_AwardRecords.TryGetValue((byte)_AWARDDATA_.AwardFinType.INVITE, out record) && record.Count == AwardData.Finval)
                        {
                            return true;
                        }
                        return false;
                    }
                // A positive Finval is a threshold on m_InviteNumber. A Finval of 0 or below
                // instead returns whether the player was invited.
                case _AWARDDATA_.AwardFinType.RECRUIT:
                    {
                        if (AwardData.Finval > 0)
                        {
                            if (m_InviteNumber >= AwardData.Finval)
                                return true;
                            return false;
                        }
                        else
                            return m_IsInvite;
                    }
                // Compares the lifetime total of m_lTotalPoints, not the spendable balance.
                case _AWARDDATA_.AwardFinType.DEPOSIT:
                    {
                        if (m_lTotalPoints >= AwardData.Finval)
                        {
                            return true;
                        }
                        return false;
                    }
                case _AWARDDATA_.AwardFinType.RESUME:
                    {
                        if (AwardData.Type == _AWARDDATA_.AwardType.EVERYDAY)
                        {
                            // m_Awards[Before] cannot throw here: without IsFast, the shared check
                            // above has already returned false when Before is missing, and with
                            // IsFast the && stops evaluation first.
                            if (!IsFast && AwardData.Before != 0 &&
                               new DateTime(m_Awards[AwardData.Before].lFinishTime).Date != DateTime.Today.Date)
                            {
                                return false;
                            }

                            times = GetAwardCount(4, true);

                            if (times >= AwardData.Finval)
                            {
                                return true;
                            }
                            return false;
                        }
                        else if (AwardData.Type == _AWARDDATA_.AwardType.ONCE)
                        {
                            times = GetAwardCount(3, false);
                            if (times >= AwardData.Finval)
                            {
                                return true;
                            }
                            return false;
                        }
                        return false;
                    }
                // Same pattern as RESUME, with the daily counter code 6 and the cumulative code 5.
                case _AWARDDATA_.AwardFinType.WORLDBOSS:
                    {
                        if (AwardData.Type == _AWARDDATA_.AwardType.EVERYDAY)
                        {
                            if (!IsFast && AwardData.Before != 0 &&
                               new DateTime(m_Awards[AwardData.Before].lFinishTime).Date != DateTime.Today.Date)
                            {
                                return false;
                            }

                            times = GetAwardCount(6, true);

                            if (times >= AwardData.Finval)
                            {
                                return true;
                            }
                            return false;
                        }
                        else if (AwardData.Type == _AWARDDATA_.AwardType.ONCE)
                        {
                            times = GetAwardCount(5, false);
                            if (times >= AwardData.Finval)
                            {
                                return true;
                            }
                            return false;
                        }
                        return false;
                    }
                // Same pattern as RESUME, with counter codes 8 (daily) and 7 (cumulative).
                case _AWARDDATA_.AwardFinType.SKILLMON:
                    {
                        if (AwardData.Type == _AWARDDATA_.AwardType.EVERYDAY)
                        {
                            if (!IsFast && AwardData.Before != 0 &&
                               new DateTime(m_Awards[AwardData.Before].lFinishTime).Date != DateTime.Today.Date)
                            {
                                return false;
                            }

                            times = GetAwardCount(8, true);

                            if (times >= AwardData.Finval)
                            {
                                return true;
                            }
                            return false;
                        }
                        else if (AwardData.Type == _AWARDDATA_.AwardType.ONCE)
                        {
                            times = GetAwardCount(7, false);
                            if (times >= AwardData.Finval)
                            {
                                return true;
                            }
                            return false;
                        }
                        return false;
                    }
                // Same pattern as RESUME, with counter codes 10 (daily) and 9 (cumulative).
                case _AWARDDATA_.AwardFinType.PVP:
                    {
                        if (AwardData.Type == _AWARDDATA_.AwardType.EVERYDAY)
                        {
                            if (!IsFast && AwardData.Before != 0 &&
                               new DateTime(m_Awards[AwardData.Before].lFinishTime).Date != DateTime.Today.Date)
                            {
                                return false;
                            }

                            times = GetAwardCount(10, true);

                            if (times >= AwardData.Finval)
                            {
                                return true;
                            }
                            return false;
                        }
                        else if (AwardData.Type == _AWARDDATA_.AwardType.ONCE)
                        {
                            times = GetAwardCount(9, false);
                            if (times >= AwardData.Finval)
                            {
                                return true;
                            }
                            return false;
                        }
                        return false;
                    }
                // Claimable once m_cLevel reaches Finval.
                case _AWARDDATA_.AwardFinType.LEVEL:
                    if (m_cLevel >= AwardData.Finval)
                    {
                        return true;
                    }
                    return false;
                // Finval holds a vestige book ID here, and the result is whether that book is
                // unlocked.
                case _AWARDDATA_.AwardFinType.BOOK:
                    {
                        return IsGetBook((uint)AwardData.Finval);
                    }
                case _AWARDDATA_.AwardFinType.MAP:
                    {
                        if (AwardData.Type == _AWARDDATA_.AwardType.EVERYDAY)
                        {
                            if (!IsFast && AwardData.Before != 0 &&
                               new DateTime(m_Awards[AwardData.Before].lFinishTime).Date != DateTime.Today.Date)
                            {
                                return false;
                            }

                            // Finval is a point ID. It must exist and be Valid. Then m_Map, keyed
                            // by the point's group, must hold exactly that point.
                            _POINTDATA_ pointData = _POINTDATA_.GetData((uint)AwardData.Finval);
                            if (pointData == null || !pointData.Valid)
                            {
                                return false;
                            }

                            _VESTIGESDATA_ vestiggesData = _VESTIGESDATA_.GetData(pointData.uGroup);

                            if (m_Map.ContainsKey(pointData.uGroup) &&
                                m_Map[pointData.uGroup] == (uint)AwardData.Finval)
                            {
                                return true;
                            }
                            return false;
                        }
                        else if (AwardData.Type == _AWARDDATA_.AwardType.ONCE)
                        {
                            _POINTDATA_ pointData = _POINTDATA_.GetData((uint)AwardData.Finval);
                            if (pointData == null || !pointData.Valid)
                            {
                                return false;
                            }

                            if (m_Map.ContainsKey(pointData.uGroup) &&
                                m_Map[pointData.uGroup] == (uint)AwardData.Finval)
                            {
                                return true;
                            }
                            return false;
                        }
                        return false;
                    }
                // Claimable once the friend count reaches Finval.
                case _AWARDDATA_.AwardFinType.FRIEND:
                    if (m_Friends.Count >= AwardData.Finval)
                    {
                        return true;
                    }
                    return false;
                // SHOP, IAP and ENHANCE each compare a cumulative counter (11, 12 and 13
                // respectively) against Finval.
                case _AWARDDATA_.AwardFinType.SHOP:
                    {
                        times = GetAwardCount(11, false);
                        if (times >= AwardData.Finval)
                        {
                            return true;
                        }
                        return false;
                    }
                case _AWARDDATA_.AwardFinType.IAP:
                    {
                        times = GetAwardCount(12, false);
                        if (times >= AwardData.Finval)
                        {
                            return true;
                        }
                        return false;
                    }
                case _AWARDDATA_.AwardFinType.ENHANCE:
                    {
                        times = GetAwardCount(13, false);
                        if (times >= AwardData.Finval)
                        {
                            return true;
                        }
                        return false;
                    }
                // Counts owned heroes whose rank equals Finterm and compares that count with
                // Finval. Example: Finterm 5 and Finval 3 need three heroes of rank 5.
                case _AWARDDATA_.AwardFinType.RANK:
                    foreach (DB_HERO_DATA Data in m_Heros.Values)
                    {
                        if (Data.rank == (byte)AwardData.Finterm)
                        {
                            times++;
                        }
                    }
                    if (times >= AwardData.Finval)
                    {
                        return true;
                    }
                    return false;
                // Only EVERYDAY awards of this type can be claimed, during the local hours from
                // Finterm up to but excluding Finval. Example: 12 and 14 cover 12:00 to 13:59.
                case _AWARDDATA_.AwardFinType.ONLINE:
                    {
                        if (AwardData.Type == _AWARDDATA_.AwardType.EVERYDAY)
                        {
                            if (!IsFast && AwardData.Before != 0 &&
                               new DateTime(m_Awards[AwardData.Before].lFinishTime).Date != DateTime.Today.Date)
                            {
                                return false;
                            }

                            return DateTime.Now.Hour >= AwardData.Finterm && DateTime.Now.Hour < AwardData.Finval;
                        }
                        return false;
                    }
                // Claimable once Finterm minutes have passed since a start time. The start is the
                // start of the server day when there is no prerequisite. Otherwise it is the
                // prerequisite's finish time, and that prerequisite must have finished on the
                // current server date. Example: Finterm 30 and a prerequisite finished at 10:00
                // give claimable from 10:30.
                case _AWARDDATA_.AwardFinType.LIMITTIME:
                    {
                        M2C_DB_AWARD_DATA awardData = null;
                        if (AwardData.Before != 0 && !m_Awards.TryGetValue(AwardData.Before, out awardData))
                        {
                            return false;
                        }
                        
                        if (AwardData.Before != 0)
                        {
                            if (new DateTime(awardData.lFinishTime).Date != GData.ServerTime.Date)
                            {
                                return false;
                            }
                        }

                        // A side effect of this check: a stale m_LoginToday is moved to the
                        // current server date, so a new day counts from midnight server time.
                        if (m_LoginToday.Date != GData.ServerTime.Date)
                        {
                            m_LoginToday = GData.ServerTime.Date;
                        }

                        DateTime fromTime;
                        if (AwardData.Before == 0)
                        {
                            fromTime = m_LoginToday;
                        }
                        else
                        {
                            fromTime = new DateTime(awardData.lFinishTime);
                        }
                        return AwardData.Finterm <= (GData.ServerTime - fromTime).TotalMinutes;
                    }
                // Compares the local clock, not server time, against the VIP expiry.
                case _AWARDDATA_.AwardFinType.VIP:
                    return DateTime.Now < m_VipTime;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True only when the hero count exceeds the limit, so a count equal to the limit is not
        /// full.
        /// </summary>
        public bool IsHeroFull()
        {
            return m_Heros.Count > GetALLHeroLimit();
        }

        /// <summary>
        /// Counts displayed stacks from GetItemList rather than entries in m_Items, so one large
        /// item can fill several slots.
        /// </summary>
        public bool IsItemFull()
        {
            return GetItemList().Count > GetALLItemLimit();
        }

        /// <summary>
        /// Hero capacity: the base m_nHeroLimit plus the level bonus from the hero limit table,
        /// capped at GetHeroLimit. Example: base 50, bonus 20 and cap 100 give 70.
        /// </summary>
        public int GetALLHeroLimit()
        {
            int HeroAdd = (int)_EXPDATA_.g_HeroLimitAdd.GetExp(m_cLevel);
            int HeroAll = m_nHeroLimit + HeroAdd;
            if (HeroAll > GetHeroLimit())
            {
                HeroAll = GetHeroLimit();
            }

            return HeroAll;
        }

        /// <summary>
        /// Item capacity, computed the same way as GetALLHeroLimit: base plus level bonus, capped
        /// at GetMaxItemLimit.
        /// </summary>
        public int GetALLItemLimit()
        {
            int ItemAdd = (int)_EXPDATA_.g_ItemLimitAdd.GetExp(m_cLevel);
            int ItemAll = m_nItemLimit + ItemAdd;
            if (ItemAll > GetMaxItemLimit())
            {
                ItemAll = GetMaxItemLimit();
            }

            return ItemAll;
        }

        /// <summary>
        /// Returns a copy of the pending invites, sorted by UniqID in descending order.
        /// </summary>
        public List<M2C_DB_CHECKFRIEND_DATA> GetCheckFriendList()
        {
            List<M2C_DB_CHECKFRIEND_DATA> CheckFriendList = m_CheckFriendList.Values.ToList<M2C_DB_CHECKFRIEND_DATA>();            
            CheckFriendList.Sort(delegate(M2C_DB_CHECKFRIEND_DATA x, M2C_DB_CHECKFRIEND_DATA y)
            {
                return y.UniqID.CompareTo(x.UniqID);
            });
            return CheckFriendList;
        }

        /// <summary>
        /// Uses the saved "FriendOrder" value, which defaults to GET.
        /// </summary>
        public List<M2C_DB_FRIEND_DATA> GetFriendList()
        {
            return GetFriendList((OrderType)(PlayerPrefs.GetInt("FriendOrder", (int)OrderType.GET)));
        }

        /// <summary>
        /// Sorts a copy of the friends by the given field. The direction comes from that field's
        /// PlayerPrefs key: 0, the default, is descending except for TYPE and ELEMENT, which
        /// ascend. A value outside the enum leaves SortedList key order. Strangers are not
        /// included, unlike GetMate.
        /// </summary>
        public List<M2C_DB_FRIEND_DATA> GetFriendList(OrderType order)
        {         
            List<M2C_DB_FRIEND_DATA> FriendList = m_Friends.Values.ToList<M2C_DB_FRIEND_DATA>();
            int i = 0;
            switch (order)
            {
                case OrderType.GET:
                    {
                        i = PlayerPrefs.GetInt("FriendOrderGet", 0);
                        if (i == 0)
                        {
                            FriendList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                            {
                               return -x.lLoginTime.CompareTo(y.lLoginTime);
                            });
                        }
                        else
                        {
                            FriendList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                            {
                               return x.lLoginTime.CompareTo(y.lLoginTime);
                            });
                        }
                        break;
                    }
                case OrderType.RANK:
                    {
                        i = PlayerPrefs.GetInt("FriendOrderRank", 0);
                        if (i == 0)
                        {
                            FriendList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                            {
                               return -x.Leader.rank.CompareTo(y.Leader.rank);
                            });
                        }
                        else
                        {
                            FriendList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                            {
                               return x.Leader.rank.CompareTo(y.Leader.rank);
                            });
                        }
                        break;
                    }
                case OrderType.LV:
                    {
                        i = PlayerPrefs.GetInt("FriendOrderLV", 0);
                        if (i == 0)
                        {
                            FriendList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                            {
                               return -x.Leader.level.CompareTo(y.Leader.level);
                            });
                        }
                        else
                        {
                            FriendList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                            {
                               return x.Leader.level.CompareTo(y.Leader.level);
                            });
                        }
                        break;
                    }
                case OrderType.HP:
                    {
                        i = PlayerPrefs.GetInt("FriendOrderHP", 0);
                        if (i == 0)
                        {
                            FriendList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                            {
                               return -x.Leader.Attr.nMaxHP.CompareTo(y.Leader.Attr.nMaxHP);
                            });
                        }
                        else
                        {
                            FriendList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                            {
                               return x.Leader.Attr.nMaxHP.CompareTo(y.Leader.Attr.nMaxHP);
                            });
                        }
                        break;
                    }
                case OrderType.ATK:
                    {
                        i = PlayerPrefs.GetInt("FriendOrderATK", 0);
                        if (i == 0)
                        {
                            FriendList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                            {
                               return -x.Leader.Attr.nATK.CompareTo(y.Leader.Attr.nATK);
                            });
                        }
                        else
                        {
                            FriendList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                            {
                               return x.Leader.Attr.nATK.CompareTo(y.Leader.Attr.nATK);
                            });
                        }
                        break;
                    }
                case OrderType.RESUME:
                    {
                        i = PlayerPrefs.GetInt("FriendOrderResume", 0);
                        if (i == 0)
                        {
                            FriendList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                            {
                               return -x.Leader.Attr.nResume.CompareTo(y.Leader.Attr.nResume);
                            });
                        }
                        else
                        {
                            FriendList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                            {
                               return x.Leader.Attr.nResume.CompareTo(y.Leader.Attr.nResume);
                            });
                        }
                        break;
                    }
                case OrderType.TYPE:
                    {
                        i = PlayerPrefs.GetInt("FriendOrderType", 0);
                        if (i == 0)
                        {
                            FriendList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                            {
                               return x.Leader.type.CompareTo(y.Leader.type);
                            });
                        }
                        else
                        {
                            FriendList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                            {
                               return -x.Leader.type.CompareTo(y.Leader.type);
                            });
                        }
                        break;
                    }
                case OrderType.ELEMENT:
                    {
                        i = PlayerPrefs.GetInt("FriendOrderElement", 0);
                        if (i == 0)
                        {
                            FriendList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                            {
                               return x.Leader.element.CompareTo(y.Leader.element);
                            });
                        }
                        else
                        {
                            FriendList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                            {
                               return -x.Leader.element.CompareTo(y.Leader.element);
                            });
                        }
                        break;
                    }
                case OrderType.COST:
                    {
                        i = PlayerPrefs.GetInt("FriendOrderCost", 0);
                        if (i == 0)
                        {
                            FriendList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                            {
                               return -x.Leader.Cost.CompareTo(y.Leader.Cost);
                            });
                        }
                        else
                        {
                            FriendList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                            {
                               return x.Leader.Cost.CompareTo(y.Leader.Cost);
                            });
                        }
                        break;
                    }
                case OrderType.SKILL:
                    {
                        i = PlayerPrefs.GetInt("FriendOrderSkill", 0);
                        if (i == 0)
                        {
                            FriendList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                            {
                               return -x.Leader.skill.CompareTo(y.Leader.skill);
                            });
                        }
                        else
                        {
                            FriendList.Sort(delegate(M2C_DB_FRIEND_DATA x, M2C_DB_FRIEND_DATA y)
                            {
                               return x.Leader.skill.CompareTo(y.Leader.skill);
                            });
                        }
                        break;
                    }
            }
            return FriendList;
        }

        /// <summary>
        /// Uses the saved "HeroOrder" value, which defaults to GET, and returns the sorted list as
        /// a new list.
        /// </summary>
        public List<DB_HERO_DATA> GetHeroList()
        {
            DB_HERO_DATA[] DataList = GetHeroList((OrderType)(PlayerPrefs.GetInt("HeroOrder", (int)OrderType.GET))).ToArray();

            return DataList.ToList<DB_HERO_DATA>();
        }

        /// <summary>
        /// Returns a copy of the heroes, highest GetPowerCost first.
        /// </summary>
        public List<DB_HERO_DATA> GetHeroPowerList()
        {
            List<DB_HERO_DATA> DataList = m_Heros.Values.ToList<DB_HERO_DATA>();
            DataList.Sort(delegate(DB_HERO_DATA x, DB_HERO_DATA y)
            {
                return y.GetPowerCost().CompareTo(x.GetPowerCost());
            });

            return DataList;
        }

        /// <summary>
        /// Sorts a copy of the heroes by the given field, with the direction from that field's
        /// PlayerPrefs key. For GET, the default flag 0 sorts by ascending uniqID. For TYPE and
        /// ELEMENT, 0 sorts ascending, and for the other fields 0 sorts descending.
        /// </summary>
        public List<DB_HERO_DATA> GetHeroList(OrderType order)
        {
            List<DB_HERO_DATA> HeroList = m_Heros.Values.ToList<DB_HERO_DATA>();
            int i = 0;
            switch (order)
            {
                case OrderType.GET:
                    {
                        i = PlayerPrefs.GetInt("HeroOrderGet", 0);
                        if (i == 0)
                        {
                            HeroList.Sort(delegate(DB_HERO_DATA x, DB_HERO_DATA y)
                            {
                                return x.uniqID.CompareTo(y.uniqID);
                            });
                        }
                        else
                        {
                            HeroList.Sort(delegate(DB_HERO_DATA x, DB_HERO_DATA y)
                            {
                                return y.uniqID.CompareTo(x.uniqID);
                            });
                        }
                        break;
                    }
                case OrderType.RANK:
                    {
                        i = PlayerPrefs.GetInt("HeroOrderRank", 0);
                        if (i == 0)
                        {
                            HeroList.Sort(delegate(DB_HERO_DATA x, DB_HERO_DATA y)
                            {
                                return -x.rank.CompareTo(y.rank);
                            });
                        }
                        else
                        {
                            HeroList.Sort(delegate(DB_HERO_DATA x, DB_HERO_DATA y)
                            {
                                return x.rank.CompareTo(y.rank);
                            });
                        }
                        break;
                    }
                case OrderType.LV:
                    {
                        i = PlayerPrefs.GetInt("HeroOrderLV", 0);
                        if (i == 0)
                        {
                            HeroList.Sort(delegate(DB_HERO_DATA x, DB_HERO_DATA y)
                            {
                                return -x.level.CompareTo(y.level);
                            });
                        }
                        else
                        {
                            HeroList.Sort(delegate(DB_HERO_DATA x, DB_HERO_DATA y)
                            {
                                return x.level.CompareTo(y.level);
                            });
                        }
                        break;
                    }
                case OrderType.HP:
                    {
                        i = PlayerPrefs.GetInt("HeroOrderHP", 0);
                        if (i == 0)
                        {
                            HeroList.Sort(delegate(DB_HERO_DATA x, DB_HERO_DATA y)
                            {
                                return -x.Attr.nMaxHP.CompareTo(y.Attr.nMaxHP);
                            });
                        }
                        else
                        {
                            HeroList.Sort(delegate(DB_HERO_DATA x, DB_HERO_DATA y)
                            {
                                return x.Attr.nMaxHP.CompareTo(y.Attr.nMaxHP);
                            });
                        }
                        break;
                    }
                case OrderType.ATK:
                    {
                        i = PlayerPrefs.GetInt("HeroOrderATK", 0);
                        if (i == 0)
                        {
                            HeroList.Sort(delegate(DB_HERO_DATA x, DB_HERO_DATA y)
                            {
                                return -x.Attr.nATK.CompareTo(y.Attr.nATK);
                            });
                        }
                        else
                        {
                            HeroList.Sort(delegate(DB_HERO_DATA x, DB_HERO_DATA y)
                            {
                                return x.Attr.nATK.CompareTo(y.Attr.nATK);
                            });
                        }
                        break;
                    }
                case OrderType.RESUME:
                    {
                        i = PlayerPrefs.GetInt("HeroOrderResume", 0);
                        if (i == 0)
                        {
                            HeroList.Sort(delegate(DB_HERO_DATA x, DB_HERO_DATA y)
                            {
                                return -x.Attr.nResume.CompareTo(y.Attr.nResume);
                            });
                        }
                        else
                        {
                            HeroList.Sort(delegate(DB_HERO_DATA x, DB_HERO_DATA y)
                            {
                                return x.Attr.nResume.CompareTo(y.Attr.nResume);
                            });
                        }
                        break;
                    }
                case OrderType.TYPE:
                    {
                        i = PlayerPrefs.GetInt("HeroOrderType", 0);
                        if (i == 0)
                        {
                            HeroList.Sort(delegate(DB_HERO_DATA x, DB_HERO_DATA y)
                            {
                                return x.type.CompareTo(y.type);
                            });
                        }
                        else
                        {
                            HeroList.Sort(delegate(DB_HERO_DATA x, DB_HERO_DATA y)
                            {
                                return -x.type.CompareTo(y.type);
                            });
                        }
                        break;
                    }
                case OrderType.ELEMENT:
                    {
                        i = PlayerPrefs.GetInt("HeroOrderElement", 0);
                        if (i == 0)
                        {
                            HeroList.Sort(delegate(DB_HERO_DATA x, DB_HERO_DATA y)
                            {
                                return x.element.CompareTo(y.element);
                            });
                        }
                        else
                        {
                            HeroList.Sort(delegate(DB_HERO_DATA x, DB_HERO_DATA y)
                            {
                                return -x.element.CompareTo(y.element);
                            });
                        }
                        break;
                    }
                case OrderType.COST:
                    {
                        i = PlayerPrefs.GetInt("HeroOrderCost", 0);
                        if (i == 0)
                        {
                            HeroList.Sort(delegate(DB_HERO_DATA x, DB_HERO_DATA y)
                            {
                                return -x.Cost.CompareTo(y.Cost);
                            });
                        }
                        else
                        {
                            HeroList.Sort(delegate(DB_HERO_DATA x, DB_HERO_DATA y)
                            {
                                return x.Cost.CompareTo(y.Cost);
                            });
                        }
                        break;
                    }
                case OrderType.SKILL:
                    {
                        i = PlayerPrefs.GetInt("HeroOrderSkill", 0);
                        if (i == 0)
                        {
                            HeroList.Sort(delegate(DB_HERO_DATA x, DB_HERO_DATA y)
                            {
                                return -x.skill.CompareTo(y.skill);
                            });
                        }
                        else
                        {
                            HeroList.Sort(delegate(DB_HERO_DATA x, DB_HERO_DATA y)
                            {
                                return x.skill.CompareTo(y.skill);
                            });
                        }
                        break;
                    }
            }
            return HeroList;
        }

        /// <summary>
        /// Resolves hero IDs to owned heroes in input order. IDs not found in m_Heros are skipped,
        /// so the result can be shorter than the input.
        /// </summary>
        public List<DB_HERO_DATA> GetExploreHeros(long[] Heros)
        {
            List<DB_HERO_DATA> data = new List<DB_HERO_DATA>();
            foreach(long id in Heros)
            {
                if (m_Heros.ContainsKey(id))
                {
                    data.Add(m_Heros[id]);
                }
            }

            return data;
        }

        /// <summary>
        /// Counts explore maps whose IsExploreEnd is true at the current server time.
        /// </summary>
        public int GetExploreEnd()
        {
            return m_ExploreMaps.Values.ToList().FindAll(x => x.IsExploreEnd(GData.ServerTime)).Count;
        }

        /// <summary>
        /// Splits each item into display stacks of at most ItemData.Stack, in ascending ItemID
        /// order. Each stack is a separate copy made by round-tripping through ToString and Load.
        /// Entries with no count or no item data are skipped. Stack must be positive for the
        /// division.
        /// </summary>
        public List<DB_ITEM_DATA> GetItemList()
        {
            List<DB_ITEM_DATA> Items = m_Items.Values.ToList<DB_ITEM_DATA>();
            Items.Sort(delegate(DB_ITEM_DATA x, DB_ITEM_DATA y)
            {
                return x.ItemID.CompareTo(y.ItemID);
            });

            List<DB_ITEM_DATA> returnItems = new List<DB_ITEM_DATA>();
            foreach (DB_ITEM_DATA pItem in Items)
            {
                if (pItem.Num <= 0)
                    continue;

                if (pItem.ItemData == null)
                {
                    continue;
                }

                // One full stack per whole multiple of Stack. Example: Num 25 and Stack 10 give
                // two stacks of 10.
                for (int i = 0; i < pItem.Num / pItem.ItemData.Stack; i++)
                {
                    returnItems.Add(DB_ITEM_DATA.Load(pItem.ToString()));
                    returnItems[returnItems.Count - 1].Num = pItem.ItemData.Stack;
                }

                // The remainder becomes one last partial stack: 25 % 10 gives a stack of 5.
                if (pItem.Num % pItem.ItemData.Stack > 0)
                {
                    returnItems.Add(DB_ITEM_DATA.Load(pItem.ToString()));
                    returnItems[returnItems.Count - 1].Num = pItem.Num % pItem.ItemData.Stack;
                }
            }

            return returnItems;
        }

        /// <summary>
        /// Returns the count of the first m_Items entry with the given ItemID, not a sum across
        /// entries, and 0 when there is none or its count is not positive.
        /// </summary>
        public int GetItemCount(uint ItemID)
        {
            DB_ITEM_DATA Data = m_Items.Values.ToList().Find(x => x.ItemID == ItemID);
            if (Data != null && Data.Num > 0)
            {
                return Data.Num;
            }
            return 0;
        }

        /// <summary>
        /// Sums Num across every item whose table cType matches the given type.
        /// </summary>
        public int GetItemTypeCount(byte type)
        {
            int count = 0;
            foreach (DB_ITEM_DATA Data in m_Items.Values)
            {
                if (Data.ItemData.cType == type)
                {
                    count = count + Data.Num;
                }
            }
            return count;
        }

        /// <summary>
        /// True when PointID is the last point in the map's point list and has no point record yet.
        /// Vestige 4000 and maps with no points always return false.
        /// </summary>
        public bool IsLastPoint(uint VestigesID, uint PointID)
        {
            if( VestigesID == 4000)
                return false;
            List<_POINTDATA_> pointList = _POINTDATA_.GetMapData(VestigesID);
            if(pointList.Count<=0)
                return false;
            if (pointList[pointList.Count - 1].id == PointID && !m_PointRecords.ContainsKey(PointID))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The largest friend unique ID, never lower than the m_lFriendNumber baseline.
        /// </summary>
        public long GetFriendMaxID()
        {
            long MaxID = m_lFriendNumber;
            foreach (M2C_DB_FRIEND_DATA pData in m_Friends.Values)
            {
                if (pData.lUniqueID > MaxID)
                {
                    MaxID = pData.lUniqueID;
                }
            }
            return MaxID;
        }

        /// <summary>
        /// The largest government id, or 0 when the list is empty.
        /// </summary>
        public long GetGovernmentMaxID()
        {
            long MaxID = 0;
            foreach (M2C_DB_GOVERNMENT_DATA pData in m_GovernmentList.Values)
            {
                if (pData.id > MaxID)
                {
                    MaxID = pData.id;
                }
            }
            return MaxID;
        }

        /// <summary>
        /// Number of friends whose unique ID is above the m_lFriendNumber baseline.
        /// </summary>
        public int GetNewFriendNumber()
        {
            int Count = 0;
            foreach (M2C_DB_FRIEND_DATA pData in m_Friends.Values)
            {
                if (pData.lUniqueID > m_lFriendNumber )
                {
                    Count ++;
                }
            }
            return Count;
        }

        /// <summary>
        /// Label for the sort setting saved under the given PlayerPrefs key, which defaults to GET.
        /// GET has a separate string for the friend list. SKILL and unknown values return an empty
        /// string.
        /// </summary>
        public string OrderString(string Order)
        {
            int OrderNum = PlayerPrefs.GetInt(Order, 1);
            switch ((OrderType)OrderNum)
            {
                case OrderType.GET:
                    if (Order == "FriendOrder")
                        return _STRINGDATA_.GetData(1034).pString;
                    else
                        return _STRINGDATA_.GetData(1024).pString;
                case OrderType.RANK:
                    return _STRINGDATA_.GetData(1025).pString;
                case OrderType.LV:
                    return _STRINGDATA_.GetData(1026).pString;
                case OrderType.ATK:
                    return _STRINGDATA_.GetData(1027).pString;
                case OrderType.HP:
                    return _STRINGDATA_.GetData(1028).pString;
                case OrderType.RESUME:
                    return _STRINGDATA_.GetData(1029).pString;
                case OrderType.TYPE:
                    return _STRINGDATA_.GetData(1030).pString;
                case OrderType.ELEMENT:
                    return _STRINGDATA_.GetData(1031).pString;
                case OrderType.COST:
                    return _STRINGDATA_.GetData(1032).pString;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Describes the first active activity of type 3. Its params are percentages, and each one
        /// above 100 adds a formatted multiplier, joined by single spaces. Example: param0 150
        /// formats 1.5 into string 531. Returns an empty string when no such activity is active.
        /// </summary>
        public string GetCombineActivity()
        {
            DB_ACTIVITY_DATA Activities = m_Activities.Find(x => x.type == 3 && x.IsActive(GData.ServerTime));
            if (Activities != null)
            {
                string returnStr = string.Empty;
                if (Activities.param0 > 100)
                {
                    returnStr += string.Format(_STRINGDATA_.GetData(531).pString, Activities.param0 / 100f);
                }
                if (Activities.param1 > 100)
                {
                    returnStr += returnStr != string.Empty ? " " + string.Format(_STRINGDATA_.GetData(532).pString, Activities.param1 / 100f) : string.Format(_STRINGDATA_.GetData(532).pString, Activities.param1 / 100f);
                }
                if (Activities.param2 > 100)
                {
                    returnStr += returnStr != string.Empty ? " " + string.Format(_STRINGDATA_.GetData(533).pString, Activities.param2 / 100f) : string.Format(_STRINGDATA_.GetData(533).pString, Activities.param2 / 100f);
                }
                return returnStr;
            }
            return string.Empty;
        }

        /// <summary>
        /// Rate from the first active type-3 activity: param2 when it is above 100, otherwise 100.
        /// With no active activity, the result is 100.
        /// </summary>
        public int GetSkillUpActivity()
        {
            int eff = 100;
            DB_ACTIVITY_DATA Activities = m_Activities.Find(x => x.type == 3 && x.IsActive(GData.ServerTime));
            if (Activities != null)
            {
                if (Activities.param2 > 100)
                {
                    eff = Activities.param2;
                }
                return eff;
            }
            return 100;
        }

        /// <summary>
        /// String 781 while an activity of type 8 is active, otherwise an empty string.
        /// </summary>
        public string GetSellActivity()
        {
            DB_ACTIVITY_DATA Activities = m_Activities.Find(x => x.type == 8 && x.IsActive(GData.ServerTime));
            if (Activities != null)
            {
                return _STRINGDATA_.GetData(781).pString;
            }
            return string.Empty;
        }

        /// <summary>
        /// The first activity of type 4 that is active at server time, or null.
        /// </summary>
        public DB_ACTIVITY_DATA GetWorldBoss()
        {
            foreach (DB_ACTIVITY_DATA Activity in m_Activities)
            {
                if (Activity.type == 4 && Activity.IsActive(GData.ServerTime))
                {
                    return Activity;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the world boss rank list, keeping the array's order.
        /// </summary>
        public void SetWorldBossRank(DB_WORLDBOSS_DATA[] WorldBossRanks)
        {
            m_WorldBossRanks.Clear();
            foreach (DB_WORLDBOSS_DATA Data in WorldBossRanks)
            {
                m_WorldBossRanks.Add(Data);
            }
        }

        /// <summary>
        /// Inserts a comma every three characters, counting from the right. Example: "1234567"
        /// becomes "1,234,567". Each character is counted, so any sign or decimal part is grouped
        /// too.
        /// </summary>
        public string AddStringPoint(string data)
        {
            char[] charArray = data.ToCharArray();
            string add = string.Empty;
            int num = 0;
            for (int i = charArray.Length - 1; i >= 0; i--)
            {
                // num is the number of characters already placed to the right. When it is a
                // non-zero multiple of 3, a comma separates the current character from them.
                if (num != 0 && num % 3 == 0)
                {
                    add = charArray[i].ToString() + "," + add;
                }
                else
                {
                    add = charArray[i].ToString() + add;
                }
                num++;
            }
            return add;
        }

        /// <summary>
        /// True when the point stored under vestige key 101 in m_Map is 110 or higher. False when
        /// that key is absent.
        /// </summary>
        public bool MyCardIsOpen()
        {
            if (!m_Map.ContainsKey(101))
            {
                return false;
            }

            return m_Map[101] >= 110;
        }

        /// <summary>
        /// Resolves the PVP team ID arrays into hero objects, replacing both team arrays with new
        /// ones of matching length. An ID missing from m_Heros gets a new blank DB_HERO_DATA, so no
        /// slot is null. m_Heros and the team IDs must be loaded first.
        /// </summary>
        public void SetPVP()
        {
            m_PVP.DefTeams = new DB_HERO_DATA[m_PVP.DefTeamIDs.Length];
            m_PVP.AtkTeams = new DB_HERO_DATA[m_PVP.AtkTeamIDs.Length];
            for (int i = 0; i < m_PVP.DefTeamIDs.Length; i++)
            {
                // TryGetValue writes into the array slot directly and leaves default there on
                // failure, which the blank hero then replaces.
                if (!m_Heros.TryGetValue(m_PVP.DefTeamIDs[i], out m_PVP.DefTeams[i]))
                {
                    m_PVP.DefTeams[i] = new DB_HERO_DATA();
                }
            }
            for (int i = 0; i < m_PVP.AtkTeamIDs.Length; i++)
            {
                if (!m_Heros.TryGetValue(m_PVP.AtkTeamIDs[i], out m_PVP.AtkTeams[i]))
                {
                    m_PVP.AtkTeams[i] = new DB_HERO_DATA();
                }
            }
        }

        /// <summary>
        /// Linear search for the first achievement with the given ID. Returns null when none
        /// matches or the list is null.
        /// </summary>
        public DB_ACHIEVEMENT_DATA FindAchievement(uint uType)
        {
            DB_ACHIEVEMENT_DATA achievement = null;

            if (m_Achievement == null)
                return achievement;
           
            foreach (DB_ACHIEVEMENT_DATA pData in m_Achievement)
            {
                if (pData.uAchievementID == uType)
                {
                    achievement = pData;
                    break;
                }
            }
            return achievement;
        }

        /// <summary>
        /// Replaces an achievement with the same ID, or appends a new one. A replaced entry moves
        /// to the end of the list, because it is removed and then added.
        /// </summary>
        public void UpdateAchievement(DB_ACHIEVEMENT_DATA achievement)
        {
            DB_ACHIEVEMENT_DATA recordAchievement = null;
            if (m_Achievement != null)
            {
                foreach (DB_ACHIEVEMENT_DATA pData in m_Achievement)
                {
                    if (pData.uAchievementID == achievement.uAchievementID)
                    {
                        recordAchievement = pData;
                        break;
                    }
                }
            }

            if (recordAchievement != null)
            {
                m_Achievement.Remove(recordAchievement);
                m_Achievement.Add(achievement);
            }
            else
            {
                m_Achievement.Add(achievement);
            }
        }

        /// <summary>
        /// First item in m_Items key order whose table type is INDUCT, or null.
        /// </summary>
        public DB_ITEM_DATA FindQuickBattleItem()
        {
            DB_ITEM_DATA pItem = null;
            foreach (DB_ITEM_DATA it in m_Items.Values)
            {
                if (it.ItemData.cType == (byte)_ITEMDATA_.GOODSTYPE.INDUCT)
                {
                    pItem = it;
                    break;
                }
            }

            return pItem;
        }

        #region Voice
        /// <summary>
        /// True when the lowest-id government entry whose pUrl contains "HEROVOICE" has a uPic of 1
        /// or more.
        /// </summary>
        public bool GetHeroVoiceSwitch()
        {
            M2C_DB_GOVERNMENT_DATA VoiceData = m_GovernmentList.Values.ToList().Find(x => x.pUrl.Contains("HEROVOICE"));
            if (VoiceData != null && VoiceData.uPic >= 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parses pPrefix as a hero ID and delegates to the other overload. A prefix that is not an
        /// unsigned integer returns null.
        /// </summary>
        public AudioClip GetHeroVoiceClip(string pPrefix, int nType)
        {
            uint uHeroID = 0;
            if (!uint.TryParse(pPrefix, out uHeroID))
            {
                return null;
            }
            return GetHeroVoiceClip(uHeroID, nType);
        }

        /// <summary>
        /// Returns null when hero voices are switched off, when the hero has no dialog entry, or
        /// when the chosen voice name is empty. nType picks the field: 1 to 8 are the named voice
        /// fields and 9 to 13 are pVoice[0] to pVoice[4]. Otherwise the clip is loaded from a
        /// per-hero resource folder.
        /// </summary>
        public AudioClip GetHeroVoiceClip(uint uHeroID, int nType)
        {
            AudioClip clip = null;

            if (!GetHeroVoiceSwitch())
            {
                return clip;
            }

            _FDIALOGDATA_ HeroVoice = _FDIALOGDATA_.GetData(uHeroID);
            if (HeroVoice == null)
            {
                return clip;
            }

            string ResName = string.Empty;
            switch (nType)
            {
                case 1:
                    if (HeroVoice.pVoice_Gift == string.Empty)
                        return clip;
                    ResName = "Data/hvoice" + HeroVoice.id + "/" + HeroVoice.pVoice_Gift;
                    break;
                case 2:
                    if (HeroVoice.pLogin_Voice == string.Empty)
                        return clip;
                    ResName = "Data/hvoice" + HeroVoice.id + "/" + HeroVoice.pLogin_Voice;
                    break;
                case 3:
                    if (HeroVoice.pExplore_Voice == string.Empty)
                        return clip;
                    ResName = "Data/hvoice" + HeroVoice.id + "/" + HeroVoice.pExplore_Voice;
                    break;
                case 4:
                    if (HeroVoice.pPecu_Voice == string.Empty)
                        return clip;
                    ResName = "Data/hvoice" + HeroVoice.id + "/" + HeroVoice.pPecu_Voice;
                    break;
                case 5:
                    if (HeroVoice.pSkill_Voice == string.Empty)
                        return clip;
                    ResName = "Data/hvoice" + HeroVoice.id + "/" + HeroVoice.pSkill_Voice;
                    break;
                case 6:
                    if (HeroVoice.pHurt_Voice == string.Empty)
                        return clip;
                    ResName = "Data/hvoice" + HeroVoice.id + "/" + HeroVoice.pHurt_Voice;
                    break;
                case 7:
                    if (HeroVoice.pAttack_Voice == string.Empty)
                        return clip;
                    ResName = "Data/hvoice" + HeroVoice.id + "/" + HeroVoice.pAttack_Voice;
                    break;
                case 8:
                    if (HeroVoice.pLevelup_Voice == string.Empty)
                        return clip;
                    ResName = "Data/voice" + HeroVoice.id + "/" + HeroVoice.pLevelup_Voice;
                    break;
                case 9:
                    if (HeroVoice.pVoice[0] == string.Empty)
                        return clip;
                    ResName = "Data/hvoice" + HeroVoice.id + "/" + HeroVoice.pVoice[0];
                    break;
                case 10:
                    if (HeroVoice.pVoice[1] == string.Empty)
                        return clip;
                    ResName = "Data/hvoice" + HeroVoice.id + "/" + HeroVoice.pVoice[1];
                    break;                
                case 11:
                    if (HeroVoice.pVoice[2] == string.Empty)
                        return clip;
                    ResName = "Data/hvoice" + HeroVoice.id + "/" + HeroVoice.pVoice[2];
                    break;
                case 12:
                    if (HeroVoice.pVoice[3] == string.Empty)
                        return clip;
                    ResName = "Data/voice" + HeroVoice.id + "/" + HeroVoice.pVoice[3];
                    break;
                case 13:
                    if (HeroVoice.pVoice[4] == string.Empty)
                        return clip;
                    ResName = "Data/hvoice" + HeroVoice.id + "/" + HeroVoice.pVoice[4];
                    break;
            }

            // The data load manager performs the actual load from the built path. Its result is
            // returned as is.
            clip = GData.dataLoadManager.LoadAsAudioClip(ResName);

            return clip;
        }
        #endregion Voice
    }
}
