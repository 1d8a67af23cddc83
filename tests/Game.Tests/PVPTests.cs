using System;
using System.Linq;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using UnityEngine;

namespace Game.Tests
{
	[Collection("game")]
	public class PVPTests
	{
		readonly GameServer.World m_World;

		public PVPTests(GameFixture fixture)
		{
			m_World = fixture.Server.m_World;
		}

		// Logs player1 in and opens the vestiges window's event map (PVP arena, world boss).
		static void EventMap()
		{
			Game.LogIn();
			Game.Steps("MainScreen(Clone):VestigesOnClick", "VestigesWnd(Clone):Activity");
			Assert.True(Game.Until(() => Game.Shows("m_MapName: Arena")));
		}


		// Clicks the map of the event map list whose vestige is `id` (MapSet's OnClick).
		static void Map(uint id)
		{
			// Vestige 5000 opens the arena and 4000 the world boss in the tests below.
			UnityEngine.Object.FindObjectsOfType<MapSet>().First(m => m.m_VesData != null && m.m_VesData.id == id).gameObject.SendMessage("OnClick");
			StartScene.Frames(60);
		}

		// The arena lists the rivals, a hero put in the defence team's 4th slot is stored, a rival's fight played
		// to a win settles the score, and the records show the won challenge.
		[Fact]
		public void ArenaListsRivalsSetsDefenceAndFights()
		{
			// the rivals are the three nearest scores: accounts that other tests made are put out of reach
			foreach (GameServer.Account other in m_World.m_Accounts.Values.Where(x => !x.m_pAccount.StartsWith("player")))
				other.m_nPVPScore = 0;
			EventMap();
			Map(5000);
			Assert.True(Game.Until(() => Game.Shows("m_NameLabel: Player1")));
			// Read before the fight; the checks below expect this + 20.
			int score = m_World.Main.m_nPVPScore;
			Game.Steps("VES_PVP(Clone):DefTeam", "PVPDefTeam:Hero4Click", "Hero(Clone)#4");
			// The Length check comes first so that index 3 exists. The client's copy must match
			// the server's.
			Assert.True(Game.Until(() => m_World.Main.m_PVPDefTeam.Length > 3 && m_World.Main.m_PVPDefTeam[3] != 0 && GData.PlayerParams.m_PVP.DefTeamIDs[3] == m_World.Main.m_PVPDefTeam[3]));

			Game.Steps("VES_PVP_DEF(Clone):Back", "wait:60", "VES_PVP(Clone):Battle");
			Assert.True(Game.Until(() => Game.Shows("m_PVPName: Friend2") && Game.Shows("m_PVPName: Asker3")));
			Game.Steps("PVP_Rival(Clone):Select", "PVP_SELECT_RIVAL(Clone):Battle");
			Assert.True(Game.Until(() => MainScreenControll.g_Instance.m_BattleWnd != null));
			BattleWnd wnd = MainScreenControll.g_Instance.m_BattleWnd;
			Game.WinBattle(wnd);
			Assert.True(Game.Until(() => Game.Shows("CalculationWnd(Clone)/m_PVPAddScore: Score +20")));
			Game.Steps("CalculationWnd(Clone):End");
			Assert.True(Game.Until(() => Game.Shows("VES_PVP(Clone)/m_SelfPVPData/m_Score: " + (score + 20))));
			Game.Steps("VES_PVP(Clone):Record");
			Assert.True(Game.Until(() => Game.Shows("PVPRecord(Clone)/m_PVPType: Won a challenge")));
			// The record window replaces the panel that showed the score.
			Assert.False(Game.Shows("m_SelfPVPData/m_Score"));
		}

		// The defence team's hero picker marks a hero already in the team with PVPDefControl's own note, and a tap on it
		// changes nothing.
		[Fact]
		public void HeroAlreadyInTheDefenceTeamIsMarkedAndNotTaken()
		{
			EventMap();
			Map(5000);
			Game.Steps("VES_PVP(Clone):DefTeam", "PVPDefTeam:Hero4Click");
			string mark = Game.Text(498);
			HeroSet inTeam = null;
			// The assignment inside the lambda keeps the hero found on the frame the condition
			// holds.
			Assert.True(Game.Until(() => (inTeam = UnityEngine.Object.FindObjectsOfType<HeroSet>().FirstOrDefault(h => h.m_MarkMsg != null && h.m_MarkMsg.text == mark)) != null));
			Assert.Contains(inTeam.m_HeroData.uniqID, m_World.Main.m_PVPDefTeam);
			// ToArray takes a copy, so a change made in place to the server's array would still
			// show.
			long[] before = m_World.Main.m_PVPDefTeam.ToArray();
			inTeam.gameObject.SendMessage("OnClick");
			StartScene.Frames(60);
			Assert.Equal(before, m_World.Main.m_PVPDefTeam);
			Assert.True(Game.Shows("m_MarkMsg: " + mark));
		}

		// The world boss map shows the boss panel (score, place) and its ranking, best score first.
		[Fact]
		public void WorldBossShowsItsRanking()
		{
			EventMap();
			Map(4000);
			Assert.True(Game.Until(() => Game.Shows("WorldBoss(Clone)/m_Score: " + m_World.Main.m_uWorldBossScore)));
			Game.Steps("WorldBoss(Clone):GoRank");
			Assert.True(Game.Until(() => Game.Shows("m_WBName: Friend2")));
			string screen = StartScene.Screen();
			Assert.True(screen.IndexOf("m_WBName: Friend2") < screen.IndexOf("m_WBName: Player1"));
		}

		// The world boss fight, tapped until it is over (the heroes fall or its actions run out), ends on BattleWnd's
		// world boss note; its orders go to the server, which adds the damage that the client showed to the score and counts
		// one challenge, and the boss panel (under the battle, as the point list) shows both.
		[Fact]
		public void WorldBossFightAddsItsDamageAndUsesAChallenge()
		{
			GameServer.Account me = m_World.Main;
			// Challenges are reset and energy is set to 29 points, so the fight can start.
			me.m_uWorldBossTimes = 0;
			me.SetEnergy(600f * 29);
			uint score = me.m_uWorldBossScore;
			EventMap();
			Map(4000);
			Game.Steps("Point00", "Mate(Clone)", "VES_SELECT_TEAM(Clone):Sally", "CommonYesNoWnd(Clone):EnterClick");
			Assert.True(Game.Until(() => MainScreenControll.g_Instance.m_BattleWnd != null));
			BattleWnd wnd = MainScreenControll.g_Instance.m_BattleWnd;
			int boss = wnd.m_CreateBattle.heros.Length;
			// The damage is the HP before less the HP after: for example, 5000 - 3800 = 1200 is
			// added to the score.
			long hp = wnd.m_BattleAI.GetCurrentHPResult(boss).delta;
			Game.PlayBattle(wnd, () => Game.Shows("m_ContentLabel: " + Game.Text(383)));
			Assert.True(wnd.m_BattleAI.Action > 1);
			hp -= wnd.m_BattleAI.GetCurrentHPResult(boss).delta;
			Game.Steps("CommonAskWnd(Clone):EnterClick");
			Assert.True(Game.Until(() => MainScreenControll.g_Instance.m_BattleWnd == null));
			Assert.Equal(score + hp, me.m_uWorldBossScore);
			// Text 377 is filled with 2 and 3 once one challenge has been used from 0.
			Assert.True(Game.Until(() => Game.Shows("WorldBoss(Clone)/m_Times: " + string.Format(Game.Text(377), 2, 3))));
			Assert.True(Game.Shows("WorldBoss(Clone)/m_Score: " + me.m_uWorldBossScore));
		}

		// The arena award pays each row of its list that the place and the score reach (rank 1: 30 points or ranks
		// 2-10: 10 points; score 500-1000: 2000 money), once a day.
		[Fact]
		public void ArenaAwardPaysTheRowsOfThePlaceAndScore()
		{
			GameServer.Account me = m_World.Main;
			// 1000 is inside the 500-1000 row.
			me.m_nPVPScore = 1000;
			// Only the taken marks with the top bit set are dropped, so the first AwardGet below
			// is expected to pay.
			me.m_TakenRankAwards.RemoveWhere(k => (k & 0x80000000u) != 0);
			// Place = the number of accounts strictly above + 1; ties do not push it down. Two
			// accounts above gives rank 3 and 10 points.
			int rank = m_World.m_Accounts.Values.Count(x => x.m_nPVPScore > 1000) + 1;
			EventMap();
			Map(5000);
			Game.Steps("VES_PVP(Clone):Award");
			Assert.True(Game.Until(() => Game.Shows("m_AwardName: Score 500 - 1000")));
			long money = GData.PlayerParams.m_lMoney, points = GData.PlayerParams.GetFreePoint();
			Game.Steps("PVP_AWARD(Clone):AwardGet");
			Assert.True(Game.Until(() => GData.PlayerParams.m_lMoney == money + 2000));
			Assert.Equal(points + (rank == 1 ? 30 : 10), GData.PlayerParams.GetFreePoint());
			Game.Steps("PVP_AWARD(Clone):AwardGet");
			Assert.True(Game.Until(() => Game.Shows("m_ContentLabel: " + Game.Text(GameServer.Handlers.NOTE_ALREADY))));
			Assert.Equal(money + 2000, me.m_lMoney);
		}

		// The world boss award is the award list's row for the place (rank 1: 50 points, ranks 2-10: 20 points), taken once.
		[Fact]
		public void WorldBossAwardOfThePlaceIsTakenOnce()
		{
			GameServer.Account me = m_World.Main;
			me.m_bWorldBossAwardTaken = false;
			int rank = m_World.m_Accounts.Values.Count(x => x.m_uWorldBossScore > me.m_uWorldBossScore) + 1;
			EventMap();
			Map(4000);
			Game.Steps("VES_POINT(Clone):WorldBossAwardOpen");
			Assert.True(Game.Until(() => Game.Shows("m_AwardName: Rank 2 - 10")));
			long before = GData.PlayerParams.GetFreePoint();
			Game.Steps("VES_WORLDBOSS_AWARD(Clone):AwardGet");
			Assert.True(Game.Until(() => GData.PlayerParams.GetFreePoint() == before + (rank == 1 ? 50 : 20)));
			Game.Steps("VES_WORLDBOSS_AWARD(Clone):AwardTipClose", "VES_WORLDBOSS_AWARD(Clone):AwardGet");
			Assert.True(Game.Until(() => Game.Shows("m_ContentLabel: " + Game.Text(GameServer.Handlers.NOTE_ALREADY))));
			Assert.Equal(before + (rank == 1 ? 50 : 20), GData.PlayerParams.GetFreePoint());
		}

		// Rankings: with no arena win today the award is refused ("not found" note); after a win the award
		// of the place's row (rank 1: 1000 reputation) is shown and added, once.
		[Fact]
		public void RankAwardNeedsAPlaceAndIsTakenOnce()
		{
			GameServer.Account me = m_World.Main;
			// Drops today's records where this account attacked, so there is no arena win today.
			me.m_PVPRecords.RemoveAll(r => r.AtkerID == me.InviteId && new DateTime(r.RecordTime).Date == DateTime.Today);
			me.m_TakenRankAwards.Clear();
			Game.LogIn();
			Game.Steps("MainScreen(Clone):VestigesOnClick", "VestigesWnd(Clone):Rank", "VES_RANK(Clone):ActivityRank", "VES_SUB_RANK(Clone):GoAward");
			Assert.True(Game.Until(() => Game.Shows("m_AwardName: Rank 1")));
			Game.Steps("VES_RANK_AWARD(Clone):AwardGet");
			Assert.True(Game.Until(() => Game.Shows("m_ContentLabel: " + Game.Text(GameServer.Handlers.NOTE_NOT_FOUND))));
			Game.Steps("CommonAskWnd(Clone):EnterClick");

			// Adds a win for today at the front of the records.
			me.m_PVPRecords.Insert(0, new DB_PVP_RECORD() { AtkerID = me.InviteId, RecordTime = DateTime.Now.Ticks, Rival = new DB_PVP_DATA() { Name = "Friend2" } });
			long before = GData.PlayerParams.GetReputation();
			Game.Steps("VES_RANK_AWARD(Clone):AwardGet");
			Assert.True(Game.Until(() => GData.PlayerParams.GetReputation() == before + 1000));
			Game.Steps("VES_RANK_AWARD(Clone):AwardGet");
			Assert.True(Game.Until(() => Game.Shows("m_ContentLabel: " + Game.Text(GameServer.Handlers.NOTE_ALREADY))));
			Assert.Equal(before + 1000, GData.PlayerParams.GetReputation());
		}

		// PVPWndControl's own rules: a star for each 500 points from 1000, fights left = the day's limit less today's fights
		// (yesterday's do not count), and "--" for no place yet.
		[Fact]
		public void ArenaStarsAndFightsLeft()
		{
			EventMap();
			Map(5000);
			PVPWndControl wnd = null;
			Assert.True(Game.Until(() => (wnd = UnityEngine.Object.FindObjectOfType<PVPWndControl>()) != null));
			int limit = TELRELIN.GameData._PRICEDATA_.GetPVPTimes();
			// Times 2 with today's UpdateTime counts as 2 fights today, leaving limit - 2.
			GData.PlayerParams.m_PVP = new DB_PVP_DATA() { Name = "X", Score = 1600, Rank = 3, Times = 2, UpdateTime = GData.ServerTime.Ticks };
			wnd.SetPVPData();
			// At 1600 the first sprite shows twice and the other three times. At 999 the other
			// sprite comes first.
			Assert.Equal(new[] { "0039", "0039", "0530", "0530", "0530" }, wnd.m_Stars.Select(s => s.spriteName).ToArray());
			Assert.Equal((limit - 2) + "/" + limit, wnd.m_BattleTimes.text);
			Assert.Equal("3", wnd.m_Rank.text);
			// An UpdateTime of yesterday drops its fights, so the full limit is left.
			GData.PlayerParams.m_PVP = new DB_PVP_DATA() { Name = "X", Score = 999, Rank = 3, Times = 2, UpdateTime = GData.ServerTime.AddDays(-1).Ticks };
			wnd.SetPVPData();
			Assert.Equal("0530", wnd.m_Stars[0].spriteName);
			Assert.Equal(limit + "/" + limit, wnd.m_BattleTimes.text);
			// With UpdateTime 0 the rank shows "--" even though Rank is still 3.
			GData.PlayerParams.m_PVP.UpdateTime = 0;
			wnd.SetPVPData();
			Assert.Equal("--", wnd.m_Rank.text);
		}
	}
}
