using TELRELIN.GameData;
using UnityEngine;

namespace Game.Tests
{
	[Collection("game")]
	public class SettingsTests
	{
		// Job 17: a switch turned off in the settings is kept (PlayerPrefs) and shown off after the game restarts.
		[Fact]
		public void MusicTurnedOffStaysOffAfterRestart()
		{
			Game.LogIn();
			Game.Steps("MainScreen(Clone):SetOnClick", "SetWnd(Clone):SystemClick", "SystemMusic");
			Assert.Equal(0, PlayerPrefs.GetInt("SystemMusic", 1));

			Game.Title(clearAccount: false);
			Game.Steps("TitleWnd(Clone):TitleClick");
			Assert.True(Game.Until(() => GameObject.Find("NewsWnd(Clone)") != null));
			Game.Steps("MainScreen(Clone):SetOnClick", "SetWnd(Clone):SystemClick");
			SystemControll system = GameObject.Find("02_System(Clone)").GetComponent<SystemControll>();
			Assert.Equal("0064", system.m_SystemOn[0].spriteName);
			Assert.Equal("0063", system.m_SystemOff[0].spriteName);
			Assert.Equal("0063", system.m_SystemOn[1].spriteName);
		}

		// Help rows pair "topic\npage" with the text after it; pages of one topic are listed under it, in row order.
		[Fact]
		public void HelpGroupsPagesUnderTopicsAndShowsTheText()
		{
			Game.LogIn();
			Game.Steps("MainScreen(Clone):SetOnClick", "SetWnd(Clone):HelpClick");
			HelpControl help = GameObject.Find("03_Help(Clone)").GetComponent<HelpControl>();
			Assert.Equal(new[] { "Heroes", "Islands" }, Titles(help.m_MainMenuTrans));
			Game.Steps("CachedHelp(Clone)");
			Assert.Equal(new[] { "Teams", "Combine" }, Titles(help.m_SubMenuTrans));
			Game.Steps("CachedSubHelp(Clone)");
			Assert.Equal(Game.Text(802), help.m_Content.text);
			Assert.True(Game.Shows(Game.Text(802)));
		}

		static string[] Titles(Transform list)
		{
			string[] titles = new string[list.childCount];
			for (int i = 0; i < titles.Length; i++)
				titles[i] = list.GetChild(i).GetComponent<HelpSet>().m_BtnTitle.text;
			return titles;
		}
	}
}
