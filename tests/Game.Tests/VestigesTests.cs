using TELRELIN.GameData;
using UnityEngine;

namespace Game.Tests
{
	[Collection("game")]
	public class VestigesTests
	{
		readonly GameFixture m_Fixture;

		public VestigesTests(GameFixture fixture)
		{
			m_Fixture = fixture;
		}

		// A new account opens the vestiges' award page and takes what is due there (FastGet).
		GameServer.Account TakeAwards()
		{
			GameServer.Account me = m_Fixture.LogInNew("Awrd");
			Game.Steps("MainScreen(Clone):VestigesOnClick", "VestigesWnd(Clone):Award");
			Assert.True(Game.Until(() => Game.Shows("VestigesMap(Clone)/m_MapName: " + Game.Text(1511))));
			Game.Steps("VES_AWARD(Clone):FastGet");
			Assert.True(Game.Until(() => Game.Shows("m_AwardTip/m_AwardContent: ")));
			return me;
		}

		// The award page lists each kind of award with what can be taken (the adventurer book's treasure, award 7);
		// FastGet takes it through the server, the tip shows the hero it gave, and the kind has nothing left.
		[Fact]
		public void AwardPageListsWhatIsDueAndTakesIt()
		{
			GameServer.Account me = TakeAwards();
			Assert.True(Game.Shows(string.Format(Game.Text(196), "Sela")));
			Assert.True(me.m_Awards.ContainsKey(7));
			Assert.Contains(me.m_Heros.Values, h => h.heroID == 1007);
			Assert.Contains(GData.PlayerParams.m_Heros.Values, h => h.heroID == 1007);
			Game.Steps("VES_AWARD(Clone):AwardTipClose");
			Assert.Equal(0, GData.PlayerParams.GetAwardCountByFinType((byte)_AWARDDATA_.AwardFinType.BOOK));
		}

		// OpenPointControl: the hero from the award opens the vestige that needs it (Hidden Grove), its panel names it, and
		// Green Island then lists that map.
		[Fact]
		public void HeroFromAnAwardOpensItsMap()
		{
			TakeAwards();
			Game.Steps("VES_AWARD(Clone):AwardTipClose");
			Assert.True(Game.Shows("m_OpenPointControl/m_OpenPointLabel: " + string.Format(Game.Text(182), "Hidden Grove\n").Replace("\n", "\\n")));
			Game.Steps("VES_AWARD(Clone):OpenPointTipClose", "VES_AWARD(Clone):Back", "VestigesWnd(Clone):Island", "Island(Clone)");
			Assert.True(Game.Until(() => Game.Shows("VestigesMap(Clone)/m_MapName: Hidden Grove")));
		}

		// The story page from the settings: its story entry opens the story map (the chapter of the tutorial's point reached),
		// which goes back to the story menu, and back again to the settings.
		[Fact]
		public void StoryPageOpensTheStoryMapAndGoesBack()
		{
			m_Fixture.LogInNew("Stry", a => a.m_Map.Add(100));
			Game.Steps("MainScreen(Clone):SetOnClick", "SetWnd(Clone):Story", "VES_STORY(Clone):Story");
			Assert.True(Game.Until(() => Game.Shows("VES_MAP(Clone)/m_MapMenu/m_MapGrid/VestigesMap(Clone)/m_MapName: First Battle")));
			Game.Steps("VES_MAP(Clone):Back");
			Assert.True(Game.Until(() => Game.Shows("VES_STORY(Clone)/Menu/Story/Label: Story")));
			Game.Steps("VES_STORY(Clone):Back");
			Assert.True(Game.Until(() => Game.Shows("SetWnd(Clone)/Menu/Story/Label: Story") && GameObject.Find("VES_STORY(Clone)") == null));
		}

		const uint POINT = 10004; // Green Island, Old Ruins, Broken Gate: the first point of the first map

		// From the main screen: vestiges, the first island, its first map and point, the first mate, the team's sally
		// (and the yes to the power warning); waits for the battle window.
		static BattleWnd EnterBattle()
		{
			Game.LogIn();
			Game.Steps("MainScreen(Clone):VestigesOnClick", "VestigesWnd(Clone):Island", "Island(Clone)", "VestigesMap(Clone)", "Point00", "Mate(Clone)",
				"VES_SELECT_TEAM(Clone):Sally", "CommonYesNoWnd(Clone):EnterClick");
			Assert.True(Game.Until(() => MainScreenControll.g_Instance.m_BattleWnd != null));
			return MainScreenControll.g_Instance.m_BattleWnd;
		}

		// Island, map, point, mate and team start the point's battle: the battle window shows its board and first round,
		// and the team select is gone.
		[Fact]
		public void IslandMapPointMateAndTeamStartABattle()
		{
			EnterBattle();
			Assert.True(Game.Until(() => Game.Shows("BattleWnd(Clone)/Runes/Rune04: rune") && Game.Shows("BattleWnd(Clone)/m_StageRound: Battle 1/")));
			Assert.Null(GameObject.Find("VES_SELECT_TEAM(Clone)"));
		}

		// Taps on the rune board (the rune on the centre cell) play the battle to a win; the result screen
		// shows the point's money, and back on the map the point is cleared.
		[Fact]
		public void BattlePlaysToTheResultAndClearsThePoint()
		{
			BattleWnd wnd = EnterBattle();
			Game.WinBattle(wnd);
			Assert.True(Game.Until(() => Game.Shows("CalculationWnd(Clone)/m_PointName: Broken Gate")));
			Game.Steps("CalculationWnd(Clone):End");
			Assert.True(Game.Until(() => Game.Shows("Point00/Clear: clear")));
			Assert.True(GData.PlayerParams.m_Map[_GAMEDATA_<uint, _POINTDATA_>.GetData(POINT).uGroup] >= POINT);
			Assert.True(Game.Shows("Point01/m_PointName: Golem Hall"));
		}

		// A lost battle asks to revive the team. Giving up ends on the map's points, which the point list keeps under the
		// battle (not the map rows); at the next loss a revive (5 points) closes the lose screen and the battle goes on. The
		// team is one level-1 hero and the mate, which Tower Floor 2's Ruin Golem beats.
		[Fact]
		public void LostBattleGivesUpToThePointsOrRevives()
		{
			GameServer.Account me = m_Fixture.LogInNew("Lost", a => { a.m_Map.AddRange(new uint[] { 100, 1011 }); a.m_Team[1] = a.m_Team[2] = 0; });
			Game.Steps("MainScreen(Clone):VestigesOnClick", "VestigesWnd(Clone):MainStory", "VestigesMap(Clone)");
			BattleWnd Lose()
			{
				Game.Steps("Point01", "Mate(Clone)", "VES_SELECT_TEAM(Clone):Sally", "CommonYesNoWnd(Clone):EnterClick");
				Assert.True(Game.Until(() => MainScreenControll.g_Instance.m_BattleWnd != null));
				BattleWnd battle = MainScreenControll.g_Instance.m_BattleWnd;
				Game.PlayBattle(battle, () => GameObject.Find("AskBattleReborn") != null);
				return battle;
			}

			Lose();
			Game.Steps("AskBattleReborn:ExitClick");
			Assert.True(Game.Until(() => MainScreenControll.g_Instance.m_BattleWnd == null));
			Assert.True(Game.Shows("VES_POINT(Clone)/PointMenu/Grid/Point01/m_PointName: Tower Floor 2"));
			Assert.False(Game.Shows("VestigesMap(Clone)/m_MapName"));

			BattleWnd wnd = Lose();
			long points = me.m_lFreePoints;
			Game.Steps("AskBattleReborn:EnterClick");
			Assert.True(Game.Until(() => wnd.m_BattleAI.m_HerosHP == wnd.m_BattleAI.m_HerosMaxHP && !wnd.m_FinishCollider.activeSelf && wnd.m_RuneCamera.enabled));
			Assert.Equal(points - 5, me.m_lFreePoints);
		}

		// The main story's points show up to the uOpen of the furthest point cleared (the server lists it first of its group):
		// with the tutorial's point and Tower Floor 1 cleared, in that order, the Trial Tower lists Floors 1 and 2, not 3.
		[Fact]
		public void MainStoryListsPointsUpToTheFurthestPointsOpen()
		{
			m_Fixture.LogInNew("Twr", a => a.m_Map.AddRange(new uint[] { 100, 1011 }));
			Game.Steps("MainScreen(Clone):VestigesOnClick", "VestigesWnd(Clone):MainStory", "VestigesMap(Clone)");
			Assert.True(Game.Until(() => Game.Shows("Point01/m_PointName: Tower Floor 2")));
			Assert.True(Game.Shows("Point00/Clear: clear"));
			Assert.False(Game.Shows("Tower Floor 3"));
		}

		// An award kind opens its awards (AwardSet rows); pressing one takes it through C2M_SaveAward: the server gives
		// what its row says, the tip tells it, the list and the kind's count drop it, and back shows the kinds again.
		[Fact]
		public void AwardKindListsItsAwardsAndTakesOne()
		{
			GameServer.Account me = m_Fixture.LogInNew("Kind", a => a.m_cLevel = 10);
			Game.Steps("MainScreen(Clone):VestigesOnClick", "VestigesWnd(Clone):Award");
			Assert.True(Game.Until(() => UnityEngine.Object.FindObjectsOfType<MapSet>().Length > 0));
			UnityEngine.Object.FindObjectsOfType<MapSet>().First(m => m.m_AwardType == (byte)_AWARDDATA_.AwardFinType.LEVEL).SendMessage("OnClick");
			Assert.True(Game.Until(() => Game.Shows("VES_POINT(Clone)/PointMenu/Grid/Award(Clone)/m_AwardName: Level 5")));
			Game.Steps("Award(Clone)");
			Assert.True(Game.Until(() => Game.Shows("CommonAskWnd(Clone)/m_ContentLabel: " + string.Format(Game.Text(196), "Energy Potion"))));
			Assert.True(me.m_Awards.ContainsKey(3));
			Assert.False(Game.Shows("Award(Clone)"));
			Assert.Equal(0, GData.PlayerParams.GetAwardCountByFinType((byte)_AWARDDATA_.AwardFinType.LEVEL));
			Game.Steps("CommonAskWnd(Clone):EnterClick", "VES_POINT(Clone):TouchBack");
			Assert.True(Game.Until(() => GameObject.Find("VES_POINT(Clone)") == null && Game.Shows("VES_AWARD(Clone)/m_MapLabel: " + Game.Text(505))));
		}

		// The server replays the result's orders on the battle it created: a battle quit with no orders (not won) closes the
		// battle without a result screen, and logging in again shows no money and no clear were stored.
		[Fact]
		public void AbandonedBattleGivesNoMoneyAndNoClear()
		{
			BattleWnd wnd = EnterBattle();
			uint group = _GAMEDATA_<uint, _POINTDATA_>.GetData(POINT).uGroup, cleared;
			GData.PlayerParams.m_Map.TryGetValue(group, out cleared);
			long money = GData.PlayerParams.m_lMoney;
			TELRELIN.NetworkTasks.NetworkTask.PostPacket(new TELRELIN.Network.Protocols.GameClient.GameServer.C2M_BattleResult() { orders = new short[0], SerialNum = "", SerialPW = "" }, wnd);
			Assert.True(Game.Until(() => MainScreenControll.g_Instance.m_BattleWnd == null));
			Assert.Null(GameObject.Find("CalculationWnd(Clone)"));
			Game.LogIn();
			uint after;
			GData.PlayerParams.m_Map.TryGetValue(group, out after);
			Assert.Equal(cleared, after);
			Assert.Equal(money, GData.PlayerParams.m_lMoney);
		}

		// TeamSelectControl refuses a sally with a team that has no heroes, with its own message.
		[Fact]
		public void EmptyTeamIsRefused()
		{
			Game.LogIn();
			int empty = 1;
			while (empty < 6 && GData.PlayerParams.m_Team[empty * 4] != 0)
				empty++;
			Assert.True(empty < 6);
			Game.Steps("MainScreen(Clone):VestigesOnClick", "VestigesWnd(Clone):Island", "Island(Clone)", "VestigesMap(Clone)", "Point00", "Mate(Clone)");
			for (int i = 0; i < empty; i++)
				Game.Steps("m_TeamMenu:RightPageClick");
			Game.Steps("VES_SELECT_TEAM(Clone):Sally");
			Assert.True(Game.Shows(_GAMEDATA_<uint, _STRINGDATA_>.GetData(423).pString));
			Assert.Null(MainScreenControll.g_Instance.m_BattleWnd);
		}

		// With no announcement running the window still opens (its buttons move in and take touches), its news picture hidden.
		[Fact]
		public void OpensWithNoAnnouncement()
		{
			GameServer.World world = m_Fixture.Server.m_World;
			var news = new List<TELRELIN.Network.Protocols.GameClient.GameServer.M2C_DB_GOVERNMENT_DATA>();
			lock (world)
			{
				news.AddRange(world.m_Governments);
				world.m_Governments.Clear();
			}
			try
			{
				m_Fixture.LogInNew("News");
				Game.Steps("MainScreen(Clone):VestigesOnClick");
				VestigesWndControll wnd = GameObject.Find("VestigesWnd(Clone)").GetComponent<VestigesWndControll>();
				Assert.True(Game.Until(() => !MainScreenControll.g_Instance.TransparentMark.activeSelf));
				Assert.False(wnd.m_NewsSprite.gameObject.activeSelf);
			}
			finally
			{
				lock (world)
					world.m_Governments.AddRange(news);
			}
		}
	}
}
