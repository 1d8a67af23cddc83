using System;
using System.Linq;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using UnityEngine;

namespace Game.Tests
{
	[Collection("game")]
	public class EventsTests
	{
		readonly GameServer.World m_World;

		public EventsTests(GameFixture fixture)
		{
			// The world is the fixture's, so anything a test changes in it stays for the later
			// tests in the collection.
			m_World = fixture.Server.m_World;
		}

		// Logs player1 in and opens the achievements (the events map's "The Region of Boundless", vestige 99999).
		static void Achievements()
		{
			Game.LogIn();
			Game.Steps("MainScreen(Clone):VestigesOnClick", "VestigesWnd(Clone):Activity");
			Assert.True(Game.Until(() => UnityEngine.Object.FindObjectsOfType<MapSet>().Any(m => m.m_VesData != null && m.m_VesData.id == 99999)));
			// The click is sent the way NGUI sends it, through SendMessage.
			UnityEngine.Object.FindObjectsOfType<MapSet>().First(m => m.m_VesData != null && m.m_VesData.id == 99999).gameObject.SendMessage("OnClick");
			Assert.True(Game.Until(() => GameObject.Find("VES_ACHIEVEMENT(Clone)") != null));
			StartScene.Frames(30);
		}

		// player1's achievements: types 1..n done today (each at its target), the others none.
		void DoneToday(int n)
		{
			GameServer.Account me = m_World.Main;
			me.m_Achievements.Clear();
			// Math.Max(1, ...) makes an achievement with a target of 0 still count as done once.
			// The stamp is now, so it counts for today.
			for (uint t = 1; t <= n; t++)
				me.m_Achievements.Add(t, new DB_ACHIEVEMENT_DATA() { uAchievementID = t, nFincnt1 = Math.Max(1, _PRICEDATA_.GetAchievementTarget(t)), lUpdateTime = DateTime.Now.Ticks });
			// No bonus bits are set, so every bonus level can still be taken.
			me.m_cAchievementGet = 0;
		}

		// The first bonus (250 points: achievements 1-5 done today) is given as an item; asked again it is refused.
		[Fact]
		public void AchievementBonusIsTakenThenRefused()
		{
			DoneToday(5);
			int items = m_World.Main.m_Items.Count;
			Achievements();
			Assert.True(Game.Shows("m_PointInfo 4: Achievement 5: 500 / 500"));
			Game.Steps("VES_ACHIEVEMENT(Clone):CheckCanGetAchievementBonus1");
			Assert.True(Game.Until(() => Game.Shows("m_ContentLabel: " + Game.Text(723))));
			Assert.Equal(items + 1, m_World.Main.m_Items.Count);
			// The newest item key on the server must also be in the client's list, which shows the
			// reply reached the client.
			Assert.True(GData.PlayerParams.m_Items.ContainsKey(m_World.Main.m_Items.Keys.Max()));

			// The same bonus is asked for a second time. It is refused with text 529, and the item
			// count stays as it was.
			Game.Steps("CommonAskWnd(Clone):EnterClick", "VES_ACHIEVEMENT(Clone):CheckCanGetAchievementBonus1");
			Assert.True(Game.Until(() => Game.Shows("m_ContentLabel: " + Game.Text(529))));
			Assert.Equal(items + 1, m_World.Main.m_Items.Count);
		}

		// Bonus levels by points: 300 points (1-5) do not reach level 2 (500), so nothing is asked; with 6 and 7 done
		// (500 points) level 2 is given. An achievement done yesterday counts for nothing and shows 0.
		[Fact]
		public void BonusLevelNeedsItsPoints()
		{
			DoneToday(5);
			Achievements();
			Game.Steps("VES_ACHIEVEMENT(Clone):CheckCanGetAchievementBonus2");
			Assert.Null(GameObject.Find("CommonAskWnd(Clone)"));
			Assert.Equal(0, m_World.Main.m_cAchievementGet);

			DoneToday(7);
			// Achievement 6 is stamped yesterday, so only 5 plus 7 count toward the points.
			m_World.Main.m_Achievements[6].lUpdateTime = DateTime.Now.AddDays(-1).Ticks;
			Achievements();
			Assert.True(Game.Shows("Achievement 6: 0 / " + _PRICEDATA_.GetAchievementTarget(6)));
			Game.Steps("VES_ACHIEVEMENT(Clone):CheckCanGetAchievementBonus2");
			Assert.Null(GameObject.Find("CommonAskWnd(Clone)"));

			m_World.Main.m_Achievements[6].lUpdateTime = DateTime.Now.Ticks;
			Achievements();
			Game.Steps("VES_ACHIEVEMENT(Clone):CheckCanGetAchievementBonus2");
			Assert.True(Game.Until(() => Game.Shows("m_ContentLabel: " + Game.Text(723))));
			// Each bonus level n sets bit n, so level 2 is 4.
			Assert.Equal(1 << 2, m_World.Main.m_cAchievementGet);
		}

		// A bonus taken yesterday may be taken again today: the day's bits start again.
		[Fact]
		public void AchievementBonusTakenYesterdayIsGivenAgain()
		{
			DoneToday(5);
			// Bonus 1's bit is set with yesterday's time. Taken again today, the time moves to
			// today.
			m_World.Main.m_cAchievementGet = 1 << 1;
			m_World.Main.m_lAchievementTime = DateTime.Now.AddDays(-1).Ticks;
			Achievements();
			Game.Steps("VES_ACHIEVEMENT(Clone):CheckCanGetAchievementBonus1");
			Assert.True(Game.Until(() => Game.Shows("m_ContentLabel: " + Game.Text(723))));
			Assert.Equal(DateTime.Today, new DateTime(m_World.Main.m_lAchievementTime).Date);
		}

		GameServer.Account Player2()
		{
			return m_World.m_Accounts.Values.First(a => a.m_pAccount == "player2");
		}

		// Player2 (every tutorial done) logs in: the month card opens with today's stamp and its award, the money
		// is added once; the next login the same day gives nothing and opens no card.
		[Fact]
		public void MonthLoginAwardsOnceADay()
		{
			GameServer.Account p2 = Player2();
			// The month login record is removed, so this login counts as the first.
			p2.m_AwardRecords.Remove((byte)AWARDRECORD_TYPE.MONTHLOGIN);
			long money = p2.m_lMoney;
			// Row 0 is the month's first award, which the first login gives.
			uint award = _MONTHDATA_.GetMonthData(DateTime.Now.Month)[0].Money;
			Game.LogIn("player2");
			Assert.True(Game.Until(() => Game.Shows("m_TodayAwardLabel: " + string.Format(Game.Text(653), award))));
			Assert.Equal(money + award, p2.m_lMoney);
			// The award must reach both the server's account and the client's copy.
			Assert.Equal(money + award, GData.PlayerParams.m_lMoney);

			Game.LogIn("player2");
			// 120 frames give any month card the time to open before the check.
			StartScene.Frames(120);
			Assert.Null(GameObject.Find("MonthLogin(Clone)"));
			Assert.Equal(money + award, p2.m_lMoney);
			Assert.Equal(1, p2.m_AwardRecords[(byte)AWARDRECORD_TYPE.MONTHLOGIN].Count);
		}

		// The settings' month login entry opens the month card that the login showed (its award record, 14).
		[Fact]
		public void MonthLoginPageOpensFromTheSettings()
		{
			Player2().m_AwardRecords.Remove((byte)AWARDRECORD_TYPE.MONTHLOGIN);
			Game.LogIn("player2");
			Assert.True(Game.Until(() => GameObject.Find("MonthLogin(Clone)") != null));
			Game.Steps("MonthLogin(Clone):CloseTodayAward", "MonthLogin(Clone):Back", "MainScreen(Clone):SetOnClick");
			Assert.Null(GameObject.Find("MonthLogin(Clone)"));
			Game.Steps("SetWnd(Clone):MonthLogin");
			Assert.NotNull(GameObject.Find("MonthLogin(Clone)"));
		}

		// A month login of yesterday (same month) gives the next day's award: the second row of the month's card.
		[Fact]
		public void MonthLoginNextDayGivesTheNextAward()
		{
			// On the 1st, yesterday falls in another month, so the record would not lead to row 1.
			if (DateTime.Today.Day == 1)
				return;	// yesterday was another month: the card starts again
			GameServer.Account p2 = Player2();
			p2.m_AwardRecords.Remove((byte)AWARDRECORD_TYPE.MONTHLOGIN);
			// A Count of 1 stamped yesterday makes this login the second, so it gives row 1 and
			// the Count becomes 2.
			p2.m_AwardRecords.Add((byte)AWARDRECORD_TYPE.MONTHLOGIN, new DB_AWARD_RECORD() { AwardType = (byte)AWARDRECORD_TYPE.MONTHLOGIN, Count = 1, UpdateTime = DateTime.Now.AddDays(-1).Ticks });
			long points = p2.m_lFreePoints;
			uint award = _MONTHDATA_.GetMonthData(DateTime.Now.Month)[1].Point;
			Game.LogIn("player2");
			Assert.True(Game.Until(() => Game.Shows("m_TodayAwardLabel: " + string.Format(Game.Text(654), award))));
			Assert.Equal(points + award, p2.m_lFreePoints);
			Assert.Equal(2, p2.m_AwardRecords[(byte)AWARDRECORD_TYPE.MONTHLOGIN].Count);
		}

		// A new account plays the tutorial from its first battle to the invite code; an empty code is refused
		// with the window's message, the code is skipped, and the tutorial flags are set.
		[Fact]
		public void NewAccountPlaysTheTutorialThrough()
		{
			// The suffix is 0 to 99999, taken from the clock, so that reruns make new names.
			string name = "Tut" + (DateTime.Now.Ticks % 100000);
			Game.NewAccount(name);
			Assert.True(Game.Until(() => GameObject.Find("TutorialWnd(Clone)") != null));
			Game.Steps("TutorialWnd(Clone)", "DialogWnd(Clone):NextDialog", "DialogWnd(Clone):NextDialog");
			// the battle's runes while it takes touches, then the tutorial's pages, until the invite code is asked
			for (int i = 0; i < 100 && GameObject.Find("InputInviteCode") == null; i++)
				StartScene.Frames(StartScene.Step("press:Rune0" + i % 8) == null || StartScene.Step("TutorialWnd(Clone)") == null ? 40 : 10);
			Assert.True(Game.Until(() => GameObject.Find("InputInviteCode") != null));
			Game.Steps("InputInviteCode:EnterClick");
			Assert.True(Game.Shows("m_ContentLabel: " + Game.Text(1039)));
			Game.Steps("CommonAskWnd(Clone):EnterClick", "InputInviteCode:BlackMarkClick", "CommonYesNoWndWithNoTitle(Clone):EnterClick");
			GameServer.Account me = m_World.m_Accounts.Values.First(a => a.m_pName == name);
			Assert.True(Game.Until(() => (GData.PlayerParams.m_uFlag & (uint)TutorialWnd.FlagID.TUT_NEWHOME) != 0));
			// The low two flag bits must be exactly create hero and new home.
			Assert.Equal((uint)(TutorialWnd.FlagID.TUT_CREATEHERO | TutorialWnd.FlagID.TUT_NEWHOME), me.m_uFlag & 3u);
			Assert.True(Game.Until(() => GameObject.Find("TutorialWnd(Clone)") == null));
		}

		// Player4's adventurer book is not made yet, so the set window asks for it: the heroes met are registered with
		// the book's bonus (10 points a hero) and show their cards, the others a question mark; made again, no bonus is given.
		[Fact]
		public void AdventurerBookShowsTheHeroesMetAndGivesItsBonusOnce()
		{
			GameServer.Account p4 = m_World.m_Accounts.Values.First(a => a.m_pAccount == "player4");
			p4.m_HeroBook.Clear();
			p4.m_HeroBookBonus.Clear();
			long points = p4.m_lFreePoints;
			// Hero IDs are made distinct, so several copies of one hero earn the 10 points only
			// once.
			List<uint> met = p4.m_Heros.Values.Select(h => h.heroID).Distinct().ToList();
			Game.LogIn("player4");
			Game.Steps("MainScreen(Clone):SetOnClick");
			Assert.True(Game.Until(() => Game.Shows("m_ContentLabel: " + Game.Text(519) + "\\n\\n" + string.Format(Game.Text(522), 10 * met.Count))));
			Assert.Equal(points + 10 * met.Count, p4.m_lFreePoints);
			Game.Steps("CommonAskWnd(Clone):EnterClick", "SetWnd(Clone):OpenHeroBook");
			List<AdventurerBookToken> cards = UnityEngine.Object.FindObjectsOfType<AdventurerBookToken>().Where(t => t.gameObject.activeInHierarchy).ToList();
			Assert.Equal(_GAMEDATA_<uint, _HERODATA_>.GetMaxCount(), cards.Count);
			// A card's question mark is active exactly when no met hero has that card's sprite.
			Assert.All(cards, c => Assert.Equal(!met.Any(h => _GAMEDATA_<uint, _HERODATA_>.GetData(h).pSprite == c.m_ADSetHeadPhoto.spriteName), c.m_Question.gameObject.activeSelf));

			// Only the book is cleared and the bonus records stay, so making the book again must
			// give no points.
			p4.m_HeroBook.Clear();
			Game.LogIn("player4");
			Game.Steps("MainScreen(Clone):SetOnClick");
			Assert.True(Game.Until(() => GData.PlayerParams.m_HeroBookList.Count == met.Count));
			StartScene.Frames(30);
			Assert.Null(GameObject.Find("CommonAskWnd(Clone)"));
			Assert.Equal(points + 10 * met.Count, p4.m_lFreePoints);
		}
	}
}
