using System.Linq;
using TELRELIN.GameData;
using UnityEngine;

namespace Game.Tests
{
	[Collection("game")]
	public class VestigesTests
	{
		// Job 11: from the main screen, an island, a map, its first point, a mate and a team start a battle.
		[Fact]
		public void DebugBattle()
		{
			Game.LogIn();
			Game.Steps("MainScreen(Clone):VestigesOnClick", "VestigesWnd(Clone):Island", "Island(Clone)", "VestigesMap(Clone)", "Point00", "Mate(Clone)",
				"VES_SELECT_TEAM(Clone):Sally", "CommonYesNoWnd(Clone):EnterClick");
			BattleWnd wnd = MainScreenControll.g_Instance.m_BattleWnd;
			Assert.NotNull(wnd);
			for (int i = 0; i < 40 && wnd != null && wnd.m_BattleAI.GetWinnder() == BattleAI.Winner.None; i++)
			{
				Game.Until(() => wnd.m_RuneCamera.enabled);
				Assert.Null(StartScene.Step("press:" + SkillOrderSet.g_Runes[4].name));
				StartScene.Frames(200);
				var effects = (System.Collections.IList)typeof(BattleWnd).GetField("m_Effects", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).GetValue(wnd);
				System.Console.WriteLine("STATE orders=" + string.Join(",", wnd.m_BattleAI.Orders) + " hp=" + wnd.m_BattleAI.m_HerosHP + " win=" + wnd.m_BattleAI.GetWinnder() + " elim=" + SkillOrderSet.Eliminating + " chg=" + SkillOrderSet.Changing + " fly=" + SkillOrderSet.RuneFlying + " cam=" + wnd.m_RuneCamera.enabled + " bcam=" + GData.m_CameraBattle.enabled + " casting=" + AdventurerControll.Casting + " warn=" + (wnd.m_Warning != null) + " wact=" + (wnd.m_Warning != null && wnd.m_Warning.gameObject.activeInHierarchy) + " wen=" + (wnd.m_Warning != null && wnd.m_Warning.enabled) + " t=" + Time.time);
				for (Transform t = wnd.m_Warning != null ? wnd.m_Warning.transform : null; t != null; t = t.parent) System.Console.WriteLine("CHAIN " + t.name + " self=" + t.gameObject.activeSelf);
			}
			StartScene.Frames(400);
			Game.Steps("Finish", "CalculationWnd(Clone):End");
			StartScene.Frames(300);
			System.Console.WriteLine("SCREEN " + StartScene.Screen());
		}
	}
}
