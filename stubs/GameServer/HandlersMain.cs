// Game server stand-in: self data, resources, government, achievements and the main screen's requests, with the record builders.
using System;
using System.Collections.Generic;
using System.Linq;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;

namespace GameServer
{
	public partial class Handlers
	{
		// ---- records computed from the world

		public M2C_Resources Resources(Account a)
		{
			return new M2C_Resources()
			{
				level = a.m_cLevel,
				exp = a.m_lExp,
				money = a.m_lMoney,
				reputation = a.m_lReputation,
				extraenergy = a.m_lExtraEnergy,
				energy = a.Energy(),
				lGuildPoint = a.m_lGuildPoint,
			};
		}

		// the cleared points, the furthest first: PlayerParams.LoadMapData keeps the first point that it reads of each group
		public uint[] Map(Account a)
		{
			return a.m_Map.OrderByDescending(p => p).ToArray();
		}

		public M2C_UpdatePoint Points(Account a)
		{
			return new M2C_UpdatePoint()
			{
				lPoint = a.m_lPoints,
				lTotalPoint = a.m_lTotalPoints,
				lFreePoint = a.m_lFreePoints,
				lTotalFreePoint = a.m_lTotalFreePoints,
			};
		}

		public DB_HERO_DATA Leader(Account a)
		{
			DB_HERO_DATA h;
			if (a.m_Heros.TryGetValue(a.m_lLeader, out h))
				return h;
			return a.m_Heros.Values.FirstOrDefault() ?? new DB_HERO_DATA();
		}

		/// <summary>The friend as the account sees it.</summary>
		public M2C_DB_FRIEND_DATA FriendData(Account me, Account f)
		{
			long sent, got;
			me.m_SentEnergy.TryGetValue(f.m_uInviteID, out sent);
			me.m_GotEnergy.TryGetValue(f.m_uInviteID, out got);
			return new M2C_DB_FRIEND_DATA()
			{
				pFriendName = f.m_pName,
				pFriendID = f.InviteId,
				Leader = Leader(f),
				lUniqueID = f.m_uInviteID,
				lLoginTime = f.m_LastLogin == DateTime.MinValue ? f.m_Created.Ticks : f.m_LastLogin.Ticks,
				cLevel = f.m_cLevel,
				lUserSendTime = sent,
				lUserRecieveTime = got,
				pUserID = me.InviteId,
				pUserName = me.m_pName,
				Type = f.m_cType,
			};
		}

		public M2C_DB_CHECKFRIEND_DATA CheckFriendData(Account f)
		{
			return new M2C_DB_CHECKFRIEND_DATA()
			{
				InviteID = f.InviteId,
				InviteName = f.m_pName,
				InviteLeader = Leader(f),
				Type = f.m_cType,
				InviteLevel = f.m_cLevel,
				InviteLoginTime = f.m_LastLogin == DateTime.MinValue ? 0 : f.m_LastLogin.Ticks,
				UniqID = f.m_uInviteID,
			};
		}

		public M2C_DB_FRIEND_DATA[] Friends(Account a)
		{
			return a.m_Friends.Select(i => m_World.ByInvite(i)).Where(f => f != null).Select(f => FriendData(a, f)).ToArray();
		}

		public M2C_DB_CHECKFRIEND_DATA[] CheckFriends(Account a)
		{
			return a.m_Applicants.Select(i => m_World.ByInvite(i)).Where(f => f != null).Select(CheckFriendData).ToArray();
		}

		public M2C_DB_MAIL_DATA[] Mails(Account a)
		{
			foreach (M2C_DB_MAIL_DATA m in a.m_Mails.Values)
				MailState(a, m);
			return a.m_Mails.Values.ToArray();
		}

		public DB_GUILDMEMBER_DATA MemberData(Account a, long guildID)
		{
			return new DB_GUILDMEMBER_DATA()
			{
				pName = a.m_pName,
				Leader = Leader(a),
				lUniqueID = a.m_uInviteID,
				cLevel = a.m_cLevel,
				pTitle = a.m_pGuildTitle,
				lContribution = a.m_lContribution,
				cType = a.m_lGuildID == guildID ? a.m_cGuildType : (byte)0,
				lJoinTime = a.m_lGuildJoinTime,
				lLoginTime = a.m_LastLogin == DateTime.MinValue ? a.m_Created.Ticks : a.m_LastLogin.Ticks,
				lGuildID = guildID,
				cWorshipCount = a.m_cWorshipCount,
				lWorshipTime = a.m_lWorshipTime,
			};
		}

		public DB_GUILD_DATA GuildData(Guild g)
		{
			if (g == null)
				return new DB_GUILD_DATA();
			Account master = g.m_Members.Select(i => m_World.ByInvite(i)).FirstOrDefault(x => x != null && x.m_cGuildType == 4);
			return new DB_GUILD_DATA()
			{
				pName = g.m_pName,
				lExp = g.m_lExp,
				uMemberNumber = (uint)g.m_Members.Count,
				pLeaderNmae = master != null ? master.m_pName : string.Empty,
				lUniqueID = g.m_lID,
				uPic = g.m_uPic,
				uContribution = g.m_uContribution,
				pIntroduction = g.m_pIntroduction,
				lGuildActivity = g.m_lActivity,
			};
		}

		/// <summary>Applications to the guild the account helps lead (leader, advisor or manager: cType 4, 3, 2).</summary>
		public DB_GUILDMEMBER_DATA[] GuildApplies(Account a)
		{
			Guild g;
			if (a.m_lGuildID == 0 || a.m_cGuildType < 2 || a.m_cGuildType > 4 || !m_World.m_Guilds.TryGetValue(a.m_lGuildID, out g))
				return new DB_GUILDMEMBER_DATA[0];
			return g.m_Applicants.Select(i => m_World.ByInvite(i)).Where(x => x != null).Select(x => MemberData(x, g.m_lID)).ToArray();
		}

		public M2C_SelfData SelfData(Account a)
		{
			DB_AWARD_RECORD month;
			a.m_AwardRecords.TryGetValue((byte)AWARDRECORD_TYPE.MONTHLOGIN, out month);
			return new M2C_SelfData()
			{
				login_id = a.m_lLoginID,
				pName = a.m_pName,
				lPoints = a.m_lPoints,
				lFreePoints = a.m_lFreePoints,
				lTotalPoints = a.m_lTotalPoints,
				lTotalFreePoints = a.m_lTotalFreePoints,
				cType = a.m_cType,
				uFlag = a.m_uFlag,
				cServant = a.m_cServant,
				HeroLimit = a.m_nHeroLimit,
				ItemLimit = a.m_nItemLimit,
				FriendLimitEx = a.m_nFriendLimitEx,
				pMessage = a.m_pMessage,
				lgovernment = m_World.m_Governments.Count == 0 ? 0 : m_World.m_Governments.Max(g => g.id),
				pInviteId = a.InviteId,
				lFriendNumber = a.m_lFriendNumber,
				lLeader = a.m_lLeader,
				InviteNumber = m_World.InviteNumber(a),
				IsInvite = a.m_uInvitedBy != 0,
				lLoginToday = month != null ? month.UpdateTime : 0,
				lVipTime = 0,
				uBuyEnergyTimes = new DateTime(a.m_lBuyEnergyDate).Date == DateTime.Today ? a.m_uBuyEnergyTimes : 0,
				lBuyEnergyTimesDate = a.m_lBuyEnergyDate,
				WorldBoss = WorldBossData(a),
				cAchievementGet = a.m_cAchievementGet,
				AchievementTime = a.m_lAchievementTime,
				cGoldFinger = a.m_cGoldFinger,
				lGoldFingerTime = a.m_GoldFingerTime.Ticks,
				ResourcesData = Resources(a),
				Map = Map(a),
				FriendList = Friends(a),
				CheckCFriendList = CheckFriends(a),
				ApplayGuildList = GuildApplies(a),
				ActivityLogData = new M2C_ACTIVITYLOG_DATA[0],
				HeroBook = a.m_HeroBook.Values.ToArray(),
				MailData = Mails(a),
				ExploreMaps = a.m_ExploreMaps.Values.ToArray(),
				m_GuildBossRecordList = a.m_GuildBossRecords.Values.ToArray(),
			};
		}

		// ---- after the map login: government, self data, achievements

		void On(Session s, C2M_RequestSelfData req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			s.Send(SelfData(a));
			s.Send(new M2C_Heros() { heros = a.m_Heros.Values.ToArray() });
			s.Send(new M2C_Items() { items = a.m_Items.Values.ToArray() });
			s.Send(new M2C_Team() { team = (long[])a.m_Team.Clone() });
			s.Send(Resources(a));
			s.Send(new M2C_GetStory() { Story = a.m_Stories.ToArray() });
		}

		void On(Session s, C2M_Government req)
		{
			long now = m_World.Now;
			s.Send(new M2C_Government() { governmentlist = m_World.m_Governments.Where(g => g.lStartTime <= now && g.lEndTime >= now).ToArray() });
		}

		void On(Session s, C2M_Achievement req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			s.Send(new M2C_Achievements() { achievements = a.m_Achievements.Values.ToArray() });
		}

		void On(Session s, C2M_GetAward req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			s.Send(new M2C_GetAward()
			{
				Award = a.m_Awards.Values.ToArray(),
				ActivityAward = new DB_ACTIVITYAWARD_DATA[0],
				uInviteNumber = m_World.InviteNumber(a),
				DecPointLog = new DEPOSIT_COMSUME_DATA[0],
			});
		}

		void On(Session s, C2M_GetNotifyData req)
		{
			s.Send(new M2C_GetNotifyData());
		}

		void On(Session s, C2M_SelfMember req)
		{
		}

		void On(Session s, C2M_NothingToDo req)
		{
		}

		void On(Session s, C2M_GetActivity req)
		{
			s.Send(new M2C_GetActivity() { activityData = m_World.m_Activities.ToArray() });
		}

		void On(Session s, C2M_PointRecord req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			s.Send(new M2C_PointRecord() { point_records = a.m_PointRecords.Values.ToArray() });
		}

		void On(Session s, C2M_AwardRecord req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			s.Send(new M2C_AwardReocrd() { AwardRecords = a.m_AwardRecords.Values.ToArray() });
		}

		void On(Session s, C2M_ModifyFlag req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			a.m_uFlag = (a.m_uFlag | req.add) & ~req.del;
			s.Send(new M2C_ModifyFlag() { flag = a.m_uFlag });
		}

		void On(Session s, C2M_UpdateFriendNumber req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			a.m_lFriendNumber = req.lFriendNumber;
			s.Send(new M2C_UPdateFriendNumber() { lFriendNumber = a.m_lFriendNumber });
		}

		void On(Session s, C2M_EnergyResume req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			// the price of this refill of the day (price row 6, as the shop asks it), up to the day's limit (PlayerParams.GetEnergyResumeTimesLimit)
			if (new DateTime(a.m_lBuyEnergyDate).Date != DateTime.Today)
				a.m_uBuyEnergyTimes = 0;
			if (a.m_uBuyEnergyTimes >= ENERGY_RESUME_LIMIT)
			{
				Note(s, NOTE_REFUSED, "The day's energy refills are used up.");
				return;
			}
			if (!SpendPoints(a, TELRELIN.GameData._PRICEDATA_.GetEnergyResume(a.m_uBuyEnergyTimes)))
			{
				Note(s, NOTE_NOT_ENOUGH_POINT, "Not enough crystals.");
				return;
			}
			a.m_uBuyEnergyTimes++;
			a.m_lBuyEnergyDate = DateTime.Now.Ticks;
			a.SetEnergy(Math.Max(a.Energy(), 0) + EnergyLimit(a) * 600f);
			s.Send(new M2C_EnergyResume() { resources = Resources(a), points = Points(a) });
			s.Send(SelfData(a));	// the day's refill count, which the client reads only from M2C_SelfData (PlayerParams.m_uBuyEnergyTimes)
		}

		/// <summary>Energy points the account's level allows (the client caps by its own table).</summary>
		public int EnergyLimit(Account a)
		{
			return 20 + a.m_cLevel;
		}

		/// <summary>Takes crystals, free ones first. False (and nothing taken) when there are too few.</summary>
		public bool SpendPoints(Account a, long n)
		{
			if (a.m_lFreePoints + a.m_lPoints < n)
				return false;
			long free = Math.Min(a.m_lFreePoints, n);
			a.m_lFreePoints -= free;
			a.m_lPoints -= n - free;
			return true;
		}

		/// <summary>Takes energy points (600 seconds each) after capping what was saved at the limit.</summary>
		public bool SpendEnergy(Account a, int n)
		{
			float now = Math.Min(a.Energy(), EnergyLimit(a) * 600f);
			if (now + a.m_lExtraEnergy * 600f < n * 600f)
				return false;
			long extra = Math.Min(a.m_lExtraEnergy, n);
			a.m_lExtraEnergy -= extra;
			a.SetEnergy(now - (n - extra) * 600f);
			return true;
		}

		/// <summary>Adds experience and raises the level every 100 * level points.</summary>
		public void AddExp(Account a, long exp)
		{
			a.m_lExp += exp;
			while (a.m_cLevel < 99 && a.m_lExp >= LevelExp(a.m_cLevel + 1))
				a.m_cLevel++;
		}

		public static long LevelExp(int level)
		{
			return 50L * level * (level - 1);
		}

		void On(Session s, C2M_FenceExpand req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			// price row 7, up to the limit of row 301, as the shop shows; lPoint: the crystals spent (the client takes them off)
			long cost = PriceParam(7, 0, 5);
			const int add = 5;
			if (a.m_nHeroLimit >= PriceParam(301, 0, int.MaxValue))
			{
				Note(s, NOTE_REFUSED, "The room is at its limit.");
				return;
			}
			if (!SpendPoints(a, cost))
			{
				Note(s, NOTE_NOT_ENOUGH_POINT, "Not enough crystals.");
				return;
			}
			a.m_nHeroLimit += add;
			s.Send(new M2C_FenceExpand() { lPoint = cost, nLimitAdd = add });
			s.Send(Points(a));
		}

		void On(Session s, C2M_MONTHLOGIN req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			DB_AWARD_RECORD rec;
			if (!a.m_AwardRecords.TryGetValue((byte)AWARDRECORD_TYPE.MONTHLOGIN, out rec))
			{
				rec = new DB_AWARD_RECORD() { AwardType = (byte)AWARDRECORD_TYPE.MONTHLOGIN, Count = 0, UpdateTime = 0 };
				a.m_AwardRecords.Add(rec.AwardType, rec);
			}
			DateTime last = new DateTime(rec.UpdateTime);
			DateTime now = DateTime.Now;
			bool newAward = rec.UpdateTime == 0 || last.Date != now.Date;
			if (newAward)
			{
				if (rec.UpdateTime == 0 || last.Year != now.Year || last.Month != now.Month)
					rec.Count = 0;
				rec.Count++;
				rec.UpdateTime = now.Ticks;
				MonthAward(a, rec.Count);
			}
			s.Send(new M2C_MONTHLOGIN() { AwardRecord = rec, Resources = Resources(a), Points = Points(a), bHaveNewAeard = newAward });
		}

		/// <summary>The day's month login award: the `day`-th _MONTHDATA_ row of this month (as MonthLoginControl stamps it).</summary>
		void MonthAward(Account a, int day)
		{
			List<TELRELIN.GameData._MONTHDATA_> rows = TELRELIN.GameData._MONTHDATA_.GetMonthData(DateTime.Now.Month);
			TELRELIN.GameData._MONTHDATA_ row = day >= 1 && day <= rows.Count ? rows[day - 1] : null;
			if (row == null)
				return;
			a.Gain(row.Money, row.Reputation, row.Point);
			a.m_lExtraEnergy += row.AP;
			a.m_lExp += row.Exp;
			foreach (uint item in row.Item)
				m_World.AddItem(a, item, 1);
		}
	}
}
