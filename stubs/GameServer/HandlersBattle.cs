// Game server stand-in: vestiges battles, PVP, ranks, world boss, achievements bonus and the adventurer book.
using System;
using System.Collections.Generic;
using System.Linq;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;

namespace GameServer
{
	public partial class Handlers
	{
		// DB_RANK_DATA.RankType: 1 player level, 2 leader's level, 3 achievements; 101/102/103 PvP activity (wins) of the day/week/month
		const uint RANK_PLAYER_LV = 1, RANK_LEADER = 2, RANK_ACHIEVE = 3, RANK_ACTIVITY_DAY = 101;
		const uint ACTIVITY_VESTIGES = 5000, ACTIVITY_ITEM = 12;		// the PvP activity: the arena, its medal

		/// <summary>The battle in progress of each account: point, mate, PVP rival.</summary>
		class Battle
		{
			public uint m_uPoint;
			public Account m_Mate;
			public Account m_Rival;
			public long m_lGuildBoss;			// the guild's boss fought (C2M_CreateBattle.lGuildBossID), 0 for none
			public int m_nSeed;
			public short m_nReborn;
			public M2C_CreateBattle m_Create;	// a copy of what the client got, to replay its orders on
		}
		readonly Dictionary<Account, Battle> m_Battles = new Dictionary<Account, Battle>();

		uint PointEnergy(uint point)
		{
			Dictionary<string, string> row = m_World.m_Settings.Row("_POINTDATA_", point);
			foreach (string f in new[] { "nAp", "uAP", "nAP", "uEnergy", "nEnergy" })
				if (row != null && row.ContainsKey(f))
					return Settings.Get(row, f);
			return 5;
		}

		DB_HERO_DATA[] Team(Account a, int team)
		{
			List<DB_HERO_DATA> list = new List<DB_HERO_DATA>();
			for (int i = 0; i < 4; i++)
			{
				int k = team * 4 + i;
				DB_HERO_DATA h;
				if (k < a.m_Team.Length && a.m_Heros.TryGetValue(a.m_Team[k], out h))
					list.Add(h);
			}
			return list.ToArray();
		}

		void On(Session s, C2M_CreateBattle req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			Battle b = new Battle() { m_uPoint = req.uPoint, m_nSeed = m_World.m_Random.Next(1, int.MaxValue) };
			List<DB_HERO_DATA> heroes;
			if (req.Rival != null && !string.IsNullOrEmpty(req.Rival.Name))
			{
				// PVP: the attack team the client chose against the rival's defence
				b.m_Rival = m_World.ByName(req.Rival.Name);
				heroes = (req.PVPAtkTeam ?? new DB_HERO_DATA[0]).Where(h => a.m_Heros.ContainsKey(h.uniqID)).Select(h => a.m_Heros[h.uniqID]).ToList();
				if (b.m_Rival == null || heroes.Count == 0)
				{
					Note(s, NOTE_NOT_FOUND, "No such rival.");
					return;
				}
			}
			else
			{
				// a world boss challenge counts against the day's limit (price row 400), as WorldBossSet shows what is left
				bool worldBoss = Settings.Get(m_World.m_Settings.Row("_POINTDATA_", req.uPoint), "uGroup") == 4000;
				if (worldBoss && new DateTime(a.m_lWorldBossTime).Date != DateTime.Today)
					a.m_uWorldBossTimes = 0;
				if (worldBoss && a.m_uWorldBossTimes >= PriceParam(400, 0, 3))
				{
					Note(s, NOTE_REFUSED, "No world boss challenges are left today.");
					return;
				}
				if (!m_World.m_Settings.Rows("_POINTDATA_").Any() || m_World.m_Settings.Row("_POINTDATA_", req.uPoint) != null)
				{
					if (!SpendEnergy(a, (int)PointEnergy(req.uPoint)))
					{
						Note(s, NOTE_NOT_ENOUGH_ENERGY, "Not enough energy.");
						return;
					}
				}
				else
				{
					Note(s, NOTE_NOT_FOUND, "No such point.");
					return;
				}
				if (worldBoss)
				{
					a.m_uWorldBossTimes++;
					a.m_lWorldBossTime = DateTime.Now.Ticks;
				}
				Guild g = MyGuild(a);
				if (g != null && g.m_Bosses.Any(x => x.lUniqeID == req.lGuildBossID))
					b.m_lGuildBoss = req.lGuildBossID;
				heroes = Team(a, Math.Max(0, req.nTeam)).ToList();
				b.m_Mate = m_World.ByInvite(req.pInvite);
				if (b.m_Mate != null && b.m_Mate != a)
					heroes.Add(Leader(b.m_Mate));
			}
			m_Battles[a] = b;
			M2C_CreateBattle cb = new M2C_CreateBattle()
			{
				point = req.uPoint,
				FriendID = b.m_Mate != null ? b.m_Mate.InviteId : string.Empty,
				param = b.m_Rival != null ? PVPParam(b.m_Rival) : string.Empty,
				heros = heroes.ToArray(),
				seed = b.m_nSeed,
				reborn_ticket = new short[0],
			};
			s.Send(cb);
			b.m_Create = new M2C_CreateBattle();
			b.m_Create.Unpack(cb.Data);
			s.Send(Resources(a));
		}

		/// <summary>Reborn in battle costs crystals (price row 7).</summary>
		void On(Session s, C2M_BattleReborn req)
		{
			Account a = Me(s);
			Battle b;
			if (a == null || !m_Battles.TryGetValue(a, out b))
				return;
			if (!SpendPoints(a, Price(7, "Point", 5)))
			{
				Note(s, NOTE_NOT_ENOUGH_POINT, "Not enough crystals.");
				return;
			}
			b.m_nReborn++;
			b.m_Create.reborn_ticket = b.m_Create.reborn_ticket.Concat(new short[] { req.order_count, req.order_count }).ToArray();	// as BattleWnd adds the ticket
			s.Send(new M2C_BattleReborn() { points = Points(a), ticket = req.order_count });
		}

		/// <summary>The client's orders replayed on the battle it was given (BattleAI, as BattleWnd plays it): a win gives what the battle
		/// computed (money, exp, drops), clears the point and counts the record; a loss or a quit gives nothing (a lost PVP record; world boss damage).</summary>
		void On(Session s, C2M_BattleResult req)
		{
			Account a = Me(s);
			Battle b;
			if (a == null || !m_Battles.TryGetValue(a, out b))
				return;
			m_Battles.Remove(a);
			TELRELIN.GameData._POINTDATA_ pd = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._POINTDATA_>.GetData(b.m_uPoint);
			BattleAI ai = BattleAI.CreateBattle(pd == null ? null : TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._VESTIGESDATA_>.GetData(pd.uGroup), pd, b.m_Create);
			long damage = 0;
			foreach (short order in req.orders ?? new short[0])
			{
				ai.LoadOrder(order);
				while (ai.ExecuteMain())
					damage -= ai.m_ActionResules.OfType<BattleAI.HPResult>().Where(h => h.owner >= b.m_Create.heros.Length && h.delta < 0).Sum(h => h.delta);
			}
			if (pd != null && pd.uGroup == 4000)
			{
				a.m_uWorldBossScore += (uint)damage;
				s.Send(new M2C_UpdateWorldBoss() { WorldBoss = WorldBossData(a) });
			}
			if (b.m_lGuildBoss != 0)
				s.Send(new M2C_UpdateGuildBossRecord() { guildBossRecord = FightGuildBoss(a, b.m_lGuildBoss, damage) });
			if (ai.GetWinnder() != BattleAI.Winner.Hero)
			{
				if (b.m_Rival != null)
				{
					DB_PVP_RECORD lost = new DB_PVP_RECORD() { Rival = PVPData(b.m_Rival), AtkerID = a.InviteId, IsAtkFail = true, RecordTime = DateTime.Now.Ticks };
					a.m_PVPRecords.Insert(0, lost);
					b.m_Rival.m_PVPRecords.Insert(0, new DB_PVP_RECORD() { Rival = PVPData(a), AtkerID = a.InviteId, IsAtkFail = true, RecordTime = lost.RecordTime });
				}
				s.Send(new ProtocolBase(ProtocolID.BattleFinish));
				if (b.m_Rival != null)
					s.Send(new M2C_GetSelfPVP() { PVPData = PVPData(a) });
				return;
			}
			M2C_BattleResult r = new M2C_BattleResult() { money = (int)ai.m_GainMoney, exp = (int)ai.m_GainExp };
			if (b.m_Rival != null)
			{
				int add = 20;
				a.m_nPVPScore += add;
				b.m_Rival.m_nPVPScore = Math.Max(0, b.m_Rival.m_nPVPScore - add / 2);
				DB_PVP_RECORD rec = new DB_PVP_RECORD() { Rival = PVPData(b.m_Rival), AtkerID = a.InviteId, IsAtkFail = false, RecordTime = DateTime.Now.Ticks };
				a.m_PVPRecords.Insert(0, rec);
				b.m_Rival.m_PVPRecords.Insert(0, new DB_PVP_RECORD() { Rival = PVPData(a), AtkerID = a.InviteId, IsAtkFail = false, RecordTime = rec.RecordTime });
				r.PVPAddScore = add;
				r.money = pd != null ? pd.nMoney : 300;	// BattleAI gains nothing in PVP: the arena point's money and exp
				r.exp = pd != null ? pd.nExp : 30;
			}
			else
			{
				if (!a.m_Map.Contains(b.m_uPoint))
					a.m_Map.Add(b.m_uPoint);
				DB_POINT_RECORD pr;
				if (!a.m_PointRecords.TryGetValue(b.m_uPoint, out pr))
				{
					pr = new DB_POINT_RECORD() { point = b.m_uPoint };
					a.m_PointRecords.Add(b.m_uPoint, pr);
				}
				pr.count++;
				pr.update_time = DateTime.Now.Ticks;
				r.point_record = pr;
				// the battle's drops: the hero cards its monsters left
				List<DB_HERO_DATA> drops = ai.m_Drops.Select(d => { DB_HERO_DATA h = m_World.AddHero(a, d.herodata.id, 1); h.rank = Math.Max(h.rank, d.rank); return h; }).ToList();
				r.drop_heros = drops.Select(h => h.uniqID).ToArray();
				if (drops.Count > 0)
					s.Send(new M2C_Heros() { heros = drops.ToArray() });
				if (b.m_Mate != null && !a.m_Friends.Contains(b.m_Mate.m_uInviteID))
					r.Friend = FriendData(a, b.m_Mate);
			}
			a.m_lMoney += r.money;
			AddExp(a, r.exp);
			foreach (DB_HERO_DATA h in Team(a, 0))
				h.exp += r.exp;
			r.resources = Resources(a);
			r.map = Map(a);
			r.point = b.m_uPoint;
			r.SerialNumber = req.SerialNum ?? string.Empty;
			s.Send(r);
			if (b.m_Rival != null)
				s.Send(new M2C_GetSelfPVP() { PVPData = PVPData(a) });	// the arena window shows the new score and fights left
		}

		void On(Session s, C2M_QuickBattle req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			if (!a.m_Map.Contains(req.uPoint))
			{
				Note(s, NOTE_REFUSED, "Clear the point first.");
				return;
			}
			int times = req.cType == 1 ? 10 : 1;
			if (!SpendEnergy(a, (int)PointEnergy(req.uPoint) * times))
			{
				Note(s, NOTE_NOT_ENOUGH_ENERGY, "Not enough energy.");
				return;
			}
			uint lv = Math.Max(1u, req.uPoint % 100);
			a.m_lMoney += 100 * lv * times;
			AddExp(a, 20 * lv * times);
			s.Send(Resources(a));
		}

		/// <summary>Takes the awards of the vestiges (normal _AWARDDATA_ ids and activity awards) that are due.</summary>
		void On(Session s, C2M_FastGet req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			List<uint> taken = new List<uint>();
			M2C_FastGet r = new M2C_FastGet() { Item = new DB_ITEM_DATA[0], Hero = new DB_HERO_DATA[0], uActivityAward = new uint[0] };
			foreach (uint id in req.uNormalAward ?? new uint[0])
			{
				if (a.m_Awards.ContainsKey(id))
					continue;
				TakeAward(a, id, ref r.Money, ref r.Reputation, ref r.FreePoint, ref r.Item, ref r.Hero);
				taken.Add(id);
			}
			r.uNormalAward = taken.ToArray();
			s.Send(r);
		}

		void On(Session s, C2M_SaveAward req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			if (a.m_Awards.ContainsKey(req.uAwardID))
			{
				Note(s, NOTE_ALREADY, "The award was taken already.");
				return;
			}
			M2C_SaveAward r = new M2C_SaveAward() { Item = new DB_ITEM_DATA[0], Hero = new DB_HERO_DATA[0], cType = req.cType, uAwardID = req.uAwardID };
			TakeAward(a, req.uAwardID, ref r.Money, ref r.Reputation, ref r.FreePoint, ref r.Item, ref r.Hero);
			s.Send(r);
		}

		/// <summary>Records an award as taken and gives what its row holds: money, reputation, points, an item, a hero card
		/// (which may open a vestige: uOpenHero), added to the reply's.</summary>
		void TakeAward(Account a, uint id, ref int money, ref long reputation, ref long points, ref DB_ITEM_DATA[] items, ref DB_HERO_DATA[] heros)
		{
			a.m_Awards.Add(id, new M2C_DB_AWARD_DATA() { uAwardID = id, lFinishTime = DateTime.Now.Ticks });
			Dictionary<string, string> row = m_World.m_Settings.Row("_AWARDDATA_", id);
			GiveRow(a, row, ref money, ref reputation, ref points);
			if (Settings.Get(row, "Item") != 0)
				items = items.Append(m_World.AddItem(a, Settings.Get(row, "Item"), 1)).ToArray();
			if (Settings.Get(row, "Hero") != 0)
				heros = heros.Append(m_World.AddHero(a, Settings.Get(row, "Hero"), (byte)Math.Max(1u, Settings.Get(row, "HeroLevel")))).ToArray();
		}

		// ---- PVP

		public DB_PVP_DATA PVPData(Account x)
		{
			// 4 slots a team (uniqID 0: an empty slot), as TeamSet shows them; the attack team is team 1
			Func<long[], DB_HERO_DATA[]> slots = ids => Enumerable.Range(0, 4).Select(k => k < ids.Length && x.m_Heros.ContainsKey(ids[k]) ? x.m_Heros[ids[k]] : new DB_HERO_DATA()).ToArray();
			DB_HERO_DATA[] def = slots(x.m_PVPDefTeam), atk = slots(x.m_Team.Take(4).ToArray());
			List<DB_PVP_RECORD> today = x.m_PVPRecords.Where(r => r.AtkerID == x.InviteId && new DateTime(r.RecordTime).Date == DateTime.Today).ToList();
			return new DB_PVP_DATA() { Name = x.m_pName, Level = x.m_cLevel, Score = x.m_nPVPScore, DefTeams = def, DefTeamIDs = def.Select(h => h.uniqID).ToArray(), AtkTeams = atk, AtkTeamIDs = atk.Select(h => h.uniqID).ToArray(),
				InviteID = x.InviteId, Rank = (uint)m_World.m_Accounts.Values.Count(o => o.m_nPVPScore > x.m_nPVPScore) + 1, Times = (uint)today.Count, UpdateTime = today.Count > 0 ? today[0].RecordTime : DateTime.Now.Ticks };
		}

		/// <summary>The rival of a PVP battle as M2C_CreateBattle.param (read by DB_PVP_DATA.Parse): "InviteID#Name#Level#Score#n#hero..#m#hero..",
		/// each hero "uniqID/heroID/type/element/rank/level".</summary>
		string PVPParam(Account x)
		{
			DB_PVP_DATA d = PVPData(x);
			Func<DB_HERO_DATA[], string> team = t => string.Concat(t.Select(h => "#" + h.uniqID + "/" + h.heroID + "/" + h.type + "/" + h.element + "/" + h.rank + "/" + h.level));
			return d.InviteID + "#" + d.Name.Replace("#", " ") + "#" + d.Level + "#" + d.Score + "#" + d.DefTeams.Length + team(d.DefTeams) + "#" + d.AtkTeams.Length + team(d.AtkTeams);
		}

		void On(Session s, C2M_GetSelfPVP req)
		{
			Account a = Me(s);
			if (a != null)
				s.Send(new M2C_GetSelfPVP() { PVPData = PVPData(a) });
		}

		void On(Session s, C2M_GetRivals req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			s.Send(new M2C_GetRivals() { Self = PVPData(a), Rivals = m_World.Others(a).OrderBy(x => Math.Abs(x.m_nPVPScore - a.m_nPVPScore)).Take(3).Select(PVPData).ToArray() });
		}

		void On(Session s, C2M_PVPTeam req)
		{
			Account a = Me(s);
			if (a == null || (!req.IsCancel && !a.m_Heros.ContainsKey(req.HeroUID)))
				return;
			// the hero goes to slot Pos (0..3), leaving the slot it held; IsCancel empties slot Pos; the first slot is never emptied
			long[] team = (req.IsDef ? a.m_PVPDefTeam : a.m_Team.Take(4).ToArray()).Concat(new long[4]).Take(4).ToArray();
			int pos = Math.Max(0, Math.Min(3, req.Pos));
			if (req.IsCancel && pos > 0)
				team[pos] = 0;
			else if (!req.IsCancel)
			{
				int old = Array.IndexOf(team, req.HeroUID);
				if (old >= 0)
					team[old] = team[pos];
				team[pos] = req.HeroUID;
			}
			if (req.IsDef)
				a.m_PVPDefTeam = team;
			else
				Array.Copy(team, a.m_Team, 4);
			s.Send(new M2C_PVPTeam() { Self = PVPData(a) });
		}

		void On(Session s, C2M_PVPRecord req)
		{
			Account a = Me(s);
			if (a != null)
				s.Send(new M2C_PVPRecord() { Records = a.m_PVPRecords.Take(20).ToArray() });
		}

		void On(Session s, C2M_PVPFinish req)
		{
			Account a = Me(s);
			if (a != null)
				s.Send(new M2C_PVPFinish() { PVP = PVPData(a), flag = a.m_uFlag });
		}

		/// <summary>The PVP award for the score reached: once a day.</summary>
		void On(Session s, C2M_PVPAward req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			uint key = (uint)(DateTime.Today.Ticks / TimeSpan.TicksPerDay) | 0x80000000u;	// apart from the activity rank award's day
			if (a.m_TakenRankAwards.Contains(key))
			{
				Note(s, NOTE_ALREADY, "The award was taken already.");
				return;
			}
			a.m_TakenRankAwards.Add(key);
			// each row of the award list (PVPAwardControl) that the place (RankUp..RankDown) or the score (ScoreDown..ScoreUP) reaches
			DB_PVP_DATA me = PVPData(a);
			M2C_PVPAward m = new M2C_PVPAward() { Self = me, Item = new DB_ITEM_DATA[0], Hero = new DB_HERO_DATA[0] };
			foreach (Dictionary<string, string> row in m_World.m_Settings.Rows("_PVPAWARDDATA_").Where(r => Settings.Get(r, "RankUp") != 0
				? Settings.Get(r, "RankUp") <= me.Rank && me.Rank <= Settings.Get(r, "RankDown") : Settings.Get(r, "ScoreDown") <= me.Score && me.Score <= Settings.Get(r, "ScoreUP")))
				GiveRow(a, row, ref m.Money, ref m.Reputation, ref m.FreePoint);
			s.Send(m);
		}

		// ---- ranks

		/// <summary>What a ranking counts: level, leader's level, achievements, or PvP wins in the day/week/month (activity ranks).</summary>
		int Count(Account x, uint type)
		{
			if (type >= RANK_ACTIVITY_DAY && type <= RANK_ACTIVITY_DAY + 2)
			{
				DateTime from = type == RANK_ACTIVITY_DAY ? DateTime.Today : DateTime.Today.AddDays(type == RANK_ACTIVITY_DAY + 1 ? -6 : -29);
				return x.m_PVPRecords.Count(r => r.AtkerID == x.InviteId && !r.IsAtkFail && r.RecordTime >= from.Ticks);
			}
			DB_HERO_DATA leader = Leader(x);
			return type == RANK_LEADER ? (leader != null ? leader.level : 0) : type == RANK_ACHIEVE ? x.m_Achievements.Count : x.m_cLevel;
		}

		/// <summary>The ranking of a type, best first; equal counts share a place. Activity ranks list only those who count.</summary>
		List<DB_RANK_DATA> Ranking(uint type)
		{
			List<Account> all = m_World.m_Accounts.Values.Where(x => type < RANK_ACTIVITY_DAY || Count(x, type) > 0).OrderByDescending(x => Count(x, type)).ThenBy(x => x.m_uInviteID).ToList();
			return all.Select(x => RankData(x, all.Count(o => Count(o, type) > Count(x, type)) + 1, (int)type, Count(x, type))).ToList();
		}

		void On(Session s, C2M_GetRank req)
		{
			s.Send(new M2C_GetRank() { Ranks = Ranking(req.RankType).ToArray(), RankType = req.RankType });
		}

		void On(Session s, C2M_GetActivityRankData req)
		{
			s.Send(new M2C_GetActivityRankData() { VestigesID = ACTIVITY_VESTIGES, ItemID = ACTIVITY_ITEM });
		}

		/// <summary>The activity rank award: the _WORLDBOSSDATA_ row (ids from 10001, as RankAwardControl lists them) whose places hold
		/// the account's place in today's PvP activity ranking; once a day.</summary>
		void On(Session s, C2M_GetActivityRankAward req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			uint key = (uint)(DateTime.Today.Ticks / TimeSpan.TicksPerDay);
			DB_RANK_DATA mine = Ranking(RANK_ACTIVITY_DAY).FirstOrDefault(r => r.InviteID == a.InviteId);
			Dictionary<string, string> row = mine == null ? null : m_World.m_Settings.Rows("_WORLDBOSSDATA_").FirstOrDefault(r => Settings.Get(r, "id") >= 10001
				&& Settings.Get(r, "RankUp") <= mine.Rank && mine.Rank <= Settings.Get(r, "RankDown"));
			if (row == null)
			{
				Note(s, NOTE_NOT_FOUND, "No rank award: win in the arena today to get a place.");
				return;
			}
			if (!a.m_TakenRankAwards.Add(key))
			{
				Note(s, NOTE_ALREADY, "The award was taken already.");
				return;
			}
			M2C_GetActivityRankAward r = new M2C_GetActivityRankAward() { Item = new DB_ITEM_DATA[0], Hero = new DB_HERO_DATA[0] };
			GiveRow(a, row, ref r.Money, ref r.Reputation, ref r.FreePoint);
			s.Send(r);
		}

		/// <summary>Gives the account what an award row holds in money, reputation and points (Money, Reputation, Point),
		/// and adds it to the reply's totals.</summary>
		static void GiveRow(Account a, Dictionary<string, string> row, ref int money, ref long reputation, ref long points)
		{
			int m = (int)Settings.Get(row, "Money");
			long r = Settings.Get(row, "Reputation"), p = Settings.Get(row, "Point");
			a.Gain(m, r, p);
			money += m;
			reputation += r;
			points += p;
		}

		// ---- world boss

		public DB_WORLDBOSS_DATA WorldBossData(Account a)
		{
			int rank = m_World.m_Accounts.Values.Count(x => x.m_uWorldBossScore > a.m_uWorldBossScore) + 1;
			uint percent = (uint)(rank * 100 / Math.Max(rank, m_World.m_Accounts.Values.Count(x => x.m_uWorldBossScore > 0)));	// the place's top percent among those who hit it
			return new DB_WORLDBOSS_DATA() { Score = a.m_uWorldBossScore, Rank = a.m_uWorldBossScore == 0 ? 0u : (uint)rank, LastScore = a.m_uWorldBossScore, LastRank = (uint)rank, Leader = Leader(a), Level = a.m_cLevel, Name = a.m_pName,
				Percent = percent, LastPercent = percent, Times = a.m_uWorldBossTimes, UpdateTime = a.m_lWorldBossTime };
		}

		void On(Session s, C2M_GetWorldBossAward req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			if (a.m_bWorldBossAwardTaken || a.m_uWorldBossScore == 0)
			{
				Note(s, NOTE_ALREADY, "No world boss award to take.");
				return;
			}
			a.m_bWorldBossAwardTaken = true;
			DB_WORLDBOSS_DATA wb = WorldBossData(a);
			// the award list's row (_WORLDBOSSDATA_ ids below 10001, as WorldBossAwardControl lists them) that holds the place, by rank or by percent (x1000)
			long percent = wb.Percent * 1000L;
			Dictionary<string, string> row = m_World.m_Settings.Rows("_WORLDBOSSDATA_").Where(r => Settings.Get(r, "id") < 10001).FirstOrDefault(r => Settings.Get(r, "RankUp") != 0
				? Settings.Get(r, "RankUp") <= wb.Rank && wb.Rank <= Settings.Get(r, "RankDown") : Settings.Get(r, "PercentUP") <= percent && percent <= Settings.Get(r, "PercentDown"));
			M2C_GetWorldBossAward m = new M2C_GetWorldBossAward() { WorldBoss = wb, Item = new DB_ITEM_DATA[0], Hero = new DB_HERO_DATA[0] };
			if (row != null)
			{
				GiveRow(a, row, ref m.Money, ref m.Reputation, ref m.FreePoint);
				if (Settings.Get(row, "Item") != 0)
					m.Item = new DB_ITEM_DATA[] { m_World.AddItem(a, Settings.Get(row, "Item"), 1) };
			}
			s.Send(m);
		}

		/// <summary>The world boss ranking: those who hit it, best score first.</summary>
		void On(Session s, C2M_GetWorldBossRank req)
		{
			s.Send(new M2C_GetWorldBossRank() { WorldBosses = m_World.m_Accounts.Values.Where(x => x.m_uWorldBossScore > 0).OrderByDescending(x => x.m_uWorldBossScore).Select(WorldBossData).ToArray() });
		}

		// ---- achievements bonus and adventurer book

		/// <summary>Achievement points of today's achievements 1-10 (as AchievementWndControl adds them): the first counts
		/// once done today, the others when their target is reached; 50 each for 1-4, 100 for 5-7, 150 for 8-9, 200 for 10.</summary>
		public static int AchievementPoints(Account a)
		{
			int points = 0;
			foreach (DB_ACHIEVEMENT_DATA d in a.m_Achievements.Values)
			{
				uint type = d.uAchievementID;
				if (type < 1 || type > 10 || new DateTime(d.lUpdateTime).Date != DateTime.Today || (type > 1 && d.nFincnt1 < TELRELIN.GameData._PRICEDATA_.GetAchievementTarget(type)))
					continue;
				points += type <= 4 ? 50 : type <= 7 ? 100 : type <= 9 ? 150 : 200;
			}
			return points;
		}

		/// <summary>The bonus of level nIndex (1-4, reached at 250, 500, 750, 1000 achievement points): once a day each.</summary>
		void On(Session s, C2M_GetAchievementBonus req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			if (new DateTime(a.m_lAchievementTime).Date != DateTime.Today)
				a.m_cAchievementGet = 0;
			byte bit = (byte)(req.nIndex >= 1 && req.nIndex <= 4 ? 1 << req.nIndex : 0);
			bool ok = bit != 0 && (a.m_cAchievementGet & bit) == 0 && AchievementPoints(a) >= 250 * req.nIndex;
			List<DB_ITEM_DATA> items = new List<DB_ITEM_DATA>();
			if (ok)
			{
				a.m_cAchievementGet |= bit;
				a.m_lAchievementTime = m_World.Now;
				List<uint> ids = m_World.ItemIds();
				DB_ITEM_DATA it = new DB_ITEM_DATA() { ItemID = ids[0], Num = req.nIndex, UniqID = m_World.NewUniq() };
				a.m_Items.Add(it.UniqID, it);
				items.Add(it);
			}
			s.Send(new M2C_GetAchievementBonus() { item = items.ToArray(), bIsSuccess = ok, nIndex = req.nIndex });
		}

		void On(Session s, C2M_RequestInitAdventurerBook req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			// the book: every hero met; its bonus: 10 free crystals for each hero it registers for the first time, once
			List<DB_HEROBOOK_DATA> added = new List<DB_HEROBOOK_DATA>();
			foreach (DB_HERO_DATA h in a.m_Heros.Values)
				if (!a.m_HeroBook.ContainsKey(h.heroID))
				{
					a.m_HeroBook.Add(h.heroID, new DB_HEROBOOK_DATA() { hero = h.heroID });
					if (a.m_HeroBookBonus.Add(h.heroID))
						added.Add(a.m_HeroBook[h.heroID]);
				}
			s.Send(new M2C_UpdateAdventurerBook() { dbBookData = a.m_HeroBook.Values.ToArray() });
			if (added.Count == 0)
				return;
			a.Gain(0, 0, 10 * added.Count);
			s.Send(new M2C_GettAdventurerBookBonus() { dbBookData = added[0], bonusData = new DB_ACTIVITYAWARD_DATA() { Point = (uint)(10 * added.Count), Name = "Adventurer book" } });
		}

		void On(Session s, C2M_MKCheck req)
		{
			s.Send(new M2C_MKCheck() { MKID = req.MKID ?? string.Empty, IsBind = false });
		}

		void On(Session s, C2M_AccountLock req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			s.Send(new M2C_AccountLock() { cLockType = req.cLockType, pResult = a.m_pAccount });
		}
	}
}
