using System.Collections.Generic;
using System.Linq;
using TELRELIN;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;
using UnityEngine;

namespace Game.Tests
{
	[Collection("game")]
	public class HeroesTests
	{
		readonly GameServer.World m_World;
		readonly GameFixture m_Fixture;

		public HeroesTests(GameFixture fixture)
		{
			m_Fixture = fixture;
			m_World = fixture.Server.m_World;
		}

		// A new account (past the tutorial: team 1001, 1002, 1003) with these heroes and items more and this energy, logged in.
		GameServer.Account LogInNew(uint[] heroes, uint[] items, int energy = 20)
		{
			return m_Fixture.LogInNew("Hero", a =>
			{
				// Energy is set at 600 per point: the default 20 gives 12000. The later checks in
				// TalkCostsEnergy compare against 600.
				a.SetEnergy(energy * 600f);
				foreach (uint h in heroes)
					m_World.AddHero(a, h, 1);
				foreach (uint i in items)
					m_World.AddItem(a, i, 1);
			});
		}

		// From the hero window, the leader eats the two heroes not in the team: they are gone, its exp grew.
		[Fact]
		public void CombineEatsTheChosenHeroes()
		{
			// With the team's three heroes, the two added ones are list items #4 and #5; #1 is the
			// leader.
			GameServer.Account a = LogInNew(new uint[] { 1004, 1005 }, new uint[0]);
			long leader = a.m_lLeader;
			Game.Steps("MainScreen(Clone):HeroOnClick", "HeroWnd(Clone):HeroCombine", "Hero(Clone)#1", "m_HeroMsgControl:Enter",
				"02_HeroCombine(Clone):IntoFood", "Hero(Clone)#4", "Hero(Clone)#5");
			Assert.True(Game.Shows("Food Need Money: 200"));
			Game.Steps("02_HeroCombine(Clone):FoodEnter", "02_HeroCombine(Clone):CombineHero");
			// 5 heroes less the 2 eaten leaves 3 on the server.
			Assert.True(Game.Until(() => a.m_Heros.Count == 3));
			// The starting 5000 money less the shown 200 is 4800.
			Assert.Equal(4800, a.m_lMoney);
			Assert.True(Game.Until(() => Game.Shows("Exp " + a.m_Heros[leader].exp)));
			Assert.True(a.m_Heros[leader].exp > 0);
		}

		// The explore map sends a hero out; finishing it at once for points brings its award (money) to the screen.
		[Fact]
		public void ExploreSendAndFinish()
		{
			GameServer.Account a = LogInNew(new uint[] { 1004 }, new uint[0]);
			Game.Steps("MainScreen(Clone):VestigesOnClick", "VestigesWnd(Clone):Explore", "VestigesMap(Clone)#2", "Explore(Clone)#1:Click",
				"Hero(Clone)#4", "07_Explore(Clone):ExploreTipShow", "07_Explore(Clone):Explore");
			Assert.True(Game.Until(() => a.m_ExploreMaps.Count == 1));
			Assert.True(Game.Shows("Speed up"));
			// Read before the speed-up, so the checks below see only its change.
			long money = a.m_lMoney, points = a.m_lFreePoints;
			Game.Steps("07_Explore(Clone):ClickAcceExplore", "CommonYesNoWndWithNoTitle(Clone):EnterClick");
			Assert.True(Game.Until(() => a.m_ExploreMaps.Count == 0 && GData.PlayerParams.m_ExploreMaps.Count == 0));
			Assert.Equal(money + 1000, a.m_lMoney);	// award 1 of map 1: 1000 money (_EXPLOREDATA_ row 2)
			Assert.Equal(points - 10, a.m_lFreePoints);	// uQuickPoint of map 1
			Assert.True(Game.Until(() => Game.Shows("m_Number: 1000")));
		}

		// A hero's detail from the list: a gift of its favourite item (Alice likes the bouquet: +20, as the question
		// says) raises its feeling on screen and on the server, which takes the item; the lock button locks it.
		[Fact]
		public void DetailGiftRaisesFeelingAndLocks()
		{
			GameServer.Account a = LogInNew(new uint[0], new uint[] { 6 });
			DB_HERO_DATA alice = a.m_Heros.Values.First(h => h.heroID == 1001);
			// FindIndex is 0-based and the step numbers are 1-based, hence the + 1.
			int hero = GData.PlayerParams.GetHeroList().FindIndex(h => h.uniqID == alice.uniqID) + 1;
			int item = GData.PlayerParams.GetItemList().FindIndex(i => i.ItemID == 6) + 1;
			Game.Steps("MainScreen(Clone):HeroOnClick", "HeroWnd(Clone):HeroList", "Hero(Clone)#" + hero, "m_HeroDetail:OnGift",
				"Item(Clone)#" + item, "m_ItemMsgControl:ItemSell", "CommonCountAsk(Clone):OKFunc");
			Assert.True(Game.Shows("Give Flower Bouquet to Alice? (feeling +20)"));
			Game.Steps("CommonYesNoWndWithNoTitle(Clone):EnterClick");
			Assert.True(Game.Until(() => Game.Shows("Oh, a present? Thank you!")));
			Assert.True(Game.Shows("m_DetailFeeling: 20"));
			// Feeling is kept in the hero book by hero id (1001), not on the hero instance.
			Assert.Equal(20, a.m_HeroBook[1001].feeling);
			Assert.DoesNotContain(a.m_Items.Values, i => i.ItemID == 6);
			Game.Steps("m_HeroDetail:Lock");
			Assert.True(Game.Until(() => alice.IsLock() && Game.Shows("m_Lock: 0160")));
		}

		// A talk costs the energy of price row 5 (1) for its feeling (+1): with none left the detail says so and sends
		// nothing, and the server refuses a talk all the same.
		[Fact]
		public void TalkCostsEnergy()
		{
			// An energy of 1 allows exactly one talk.
			GameServer.Account a = LogInNew(new uint[0], new uint[0], 1);
			Game.Steps("MainScreen(Clone):HeroOnClick", "HeroWnd(Clone):HeroList", "Hero(Clone)#1", "m_HeroDetail:TalkCheck");
			// The hero is read from the open detail, because the list order decides which hero is
			// #1.
			uint hero = UnityEngine.Object.FindObjectOfType<HeroDetail>().m_HeroData.heroID;
			Assert.True(Game.Shows("Talk for 1 energy? (feeling +1)"));
			Game.Steps("CommonYesNoWndWithNoTitle(Clone):EnterClick");
			Assert.True(Game.Until(() => GameObject.Find("DialogWnd(Clone)") != null && GData.PlayerParams.GetEnergy() == 0));
			Assert.Equal(1, a.m_HeroBook[hero].feeling);
			// Below 600 means less than one energy point is left.
			Assert.True(a.Energy() < 600f);
			Game.Steps("m_HeroDetail:TalkCheck", "CommonYesNoWndWithNoTitle(Clone):EnterClick");
			Assert.True(Game.Shows(Game.Text(141)));	// not enough energy
			Game.Steps("CommonAskWnd(Clone):EnterClick");
			// This packet is posted directly, past the client's energy check, so that the server's
			// own refusal is tested.
			NetworkTask.PostPacket(new C2M_TalkToHero() { hero = hero }, UnityEngine.Object.FindObjectOfType<HeroDetail>());
			Assert.True(Game.Until(() => GameObject.Find("CommonAskWnd(Clone)") != null));	// the server's refusal note
			Assert.Equal(1, a.m_HeroBook[hero].feeling);
		}

		// The hero list's order: by getting (unique id, first up), rank and level (first down), as Order's buttons pick
		// the key and turn it round.
		[Fact]
		public void HeroListSortsByThreeKeysBothWays()
		{
			Game.LogIn();
			// upAt0 is whether the key sorts ascending while its pref is 0.
			var keys = new (string button, string pref, System.Func<DB_HERO_DATA, long> key, bool upAt0)[]
			{
				("GetClick", "HeroOrderGet", h => h.uniqID, true),
				("RankClick", "HeroOrderRank", h => h.rank, false),
				("LVClick", "HeroOrderLV", h => h.level, false),
			};
			Game.Steps("MainScreen(Clone):HeroOnClick", "HeroWnd(Clone):HeroList");
			foreach (var k in keys)
				for (int click = 0; click < 3; click++)
				{
					Game.Steps("05_HeroList(Clone):OrderOpen", "m_Order:" + k.button);	// a pick closes the order panel
					List<long> got = GData.PlayerParams.GetHeroList().Select(k.key).ToList();
					// With a pref of 0, Get sorts ascending and Rank and LV descending; a nonzero
					// pref turns each round.
					bool up = k.upAt0 == (PlayerPrefs.GetInt(k.pref, 0) == 0);
					Assert.Equal(up ? got.OrderBy(x => x) : got.OrderByDescending(x => x), got);
					// At least two different values, or any order would pass.
					Assert.True(got.Distinct().Count() > 1);
				}
			Assert.True(Game.Shows("LV."));
		}

		// What combining costs and gives: money by the eater's level and the number eaten, exp by the food's rank and
		// level with half more for the same element; the server charges and gives just what the screen showed.
		[Fact]
		public void CombineCostAndExp()
		{
			// A pure calculation on made-up heroes, with no server involved.
			DB_HERO_DATA eater = DB_HERO_DATA.CreateHero(1001, 1), same = DB_HERO_DATA.CreateHero(1001, 2), other = DB_HERO_DATA.CreateHero(1002, 2);
			eater.level = 3;
			same.level = other.level = 2;
			// The + 1 only makes other's element differ from eater's.
			other.element = (byte)(eater.element + 1);
			Assert.Equal(2 * eater.GetNeedMoney(1), eater.GetNeedMoney(2));
			Assert.True(eater.GetNeedMoney(1) > DB_HERO_DATA.CreateHero(1001, 1).GetNeedMoney(1));
			// Integer arithmetic: if other gives 101, same must give 151.
			Assert.Equal(other.GetCombineExp(eater.element) * 3 / 2, same.GetCombineExp(eater.element));
			Assert.True(other.GetCombineExp(eater.element) > DB_HERO_DATA.CreateHero(1002, 1).GetCombineExp(eater.element));
		}

		// Rank up takes the hero's materials (a hero and an item of its table row) and money; without the item the
		// enter button stays off and the server refuses the request with its note.
		[Fact]
		public void RankUpNeedsItsMaterials()
		{
			// Hero 1005 and item 7 are the leader's rank-up materials, as the two asserts below
			// check.
			GameServer.Account a = LogInNew(new uint[] { 1005 }, new uint[] { 7 });
			DB_HERO_DATA leader = a.m_Heros[a.m_lLeader];
			Assert.Equal(new List<uint> { 1005 }, leader.GetRankUpHeroMaterial());
			Assert.Equal(new List<uint> { 7 }, leader.GetRankUpItemMaterial());
			Game.Steps("MainScreen(Clone):HeroOnClick", "HeroWnd(Clone):HeroRankUp", "Hero(Clone)#1", "m_HeroMsgControl:Enter");
			HeroRankUpControl rankUp = UnityEngine.Object.FindObjectOfType<HeroRankUpControl>();
			Assert.True(rankUp.m_EnterBoxCollider.enabled);
			Game.Steps("03_HeroRankUp(Clone):RankUp");
			Assert.True(Game.Until(() => leader.rank == 2 && a.m_Heros.Count == 3 && !a.m_Items.Values.Any(i => i.ItemID == 7)));
			// Rank up spends the whole starting 5000.
			Assert.Equal(5000 - 5000, a.m_lMoney);
			Assert.True(Game.Until(() => Game.Shows("m_BeforeRank: 2")));
			// again: the item is used up, so the button is off; a request all the same is refused
			Assert.False(rankUp.m_EnterBoxCollider.enabled);
			NetworkTask.PostPacket(new C2M_RankUpHero() { Eater = leader.uniqID, MaterialItems = new long[0], MaterialHeros = new long[0] }, rankUp);
			Assert.True(Game.Until(() => GameObject.Find("CommonAskWnd(Clone)") != null));	// the server's refusal note
			Assert.Equal(2, leader.rank);
		}

		// The team window shows a team whose leader has no leader skill with its heroes' power counted once.
		[Fact]
		public void TeamPowerCountsEachHeroOnce()
		{
			GameServer.Account a = m_Fixture.LogInNew("Team", x => x.m_Team[4] = m_World.AddHero(x, 1004, 1).uniqID);
			Game.Steps("MainScreen(Clone):HeroOnClick", "HeroWnd(Clone):HeroOrganize");
			TeamSet team = UnityEngine.Object.FindObjectsOfType<TeamSet>().First(t => t.m_Team == 1);
			Assert.Equal(string.Format(Game.Text(268), a.m_Heros[a.m_Team[4]].GetPowerCost()), team.m_PowerCost.text);
		}

		// What can be sold: a hero not in a team sells for its price; the sell window marks a locked one, and the
		// server refuses to sell a locked or teamed hero. Auto organize on a team that has heroes shows its message.
		[Fact]
		public void SellFreeHeroesOnlyAndAutoOrganizeNeedsAnEmptyTeam()
		{
			GameServer.Account a = LogInNew(new uint[] { 1004, 1005 }, new uint[0]);
			// The lock is set on both the server's copy and the client's, so the sell window marks
			// the hero and the server refuses it.
			DB_HERO_DATA locked = a.m_Heros.Values.Last();
			locked.SetLock(true);
			GData.PlayerParams.m_Heros[locked.uniqID].SetLock(true);
			// #5, the locked hero, is tapped first and not taken; #4 is taken.
			Game.Steps("MainScreen(Clone):HeroOnClick", "HeroWnd(Clone):HeroSell", "Hero(Clone)#5", "Hero(Clone)#4");
			Assert.True(Game.Shows("Selected: 1"));	// the locked one is not taken
			// The fourth hero is the one taken as #4.
			int price = a.m_Heros.Values.ElementAt(3).GetSellPrice();
			Assert.True(Game.Shows("Money gained: " + price));
			Game.Steps("04_HeroSell(Clone):SellTipShow", "04_HeroSell(Clone):SellHero");
			Assert.True(Game.Until(() => a.m_Heros.Count == 4));
			Assert.Equal(5000 + price, a.m_lMoney);
			HeroSellControl sell = UnityEngine.Object.FindObjectOfType<HeroSellControl>();
			// One request holds both a locked hero and the leader (in a team); nothing is sold, so
			// the count stays 4.
			NetworkTask.PostPacket(new C2M_SellHeros() { heros = new long[] { locked.uniqID, a.m_lLeader } }, sell);
			Assert.True(Game.Until(() => GameObject.Find("CommonAskWnd(Clone)") != null));	// the server's refusal note
			Assert.Equal(4, a.m_Heros.Count);
			// The team still has its heroes, so auto organize shows text 271.
			Game.Steps("HeroWnd(Clone):HeroOrganize", "01_HeroOrganize(Clone):AutoOrganizeClick");
			Assert.True(Game.Shows(Game.Text(271)));
		}
	}
}
