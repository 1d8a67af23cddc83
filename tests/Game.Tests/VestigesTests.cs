using TELRELIN.GameData;
using UnityEngine;

namespace Game.Tests
{
	[Collection("game")]
	public class VestigesTests
	{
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

		// Job 11: island, map, point, mate and team start the point's battle: the battle window shows its board and first round,
		// and the team select is gone.
		[Fact]
		public void IslandMapPointMateAndTeamStartABattle()
		{
			EnterBattle();
			Assert.True(Game.Until(() => Game.Shows("BattleWnd(Clone)/Runes/Rune04: rune") && Game.Shows("BattleWnd(Clone)/m_StageRound: Battle 1/")));
			Assert.Null(GameObject.Find("VES_SELECT_TEAM(Clone)"));
		}

		// Job 12: taps on the rune board (the rune on the centre cell) play the battle to a win; the result screen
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
	}
}
