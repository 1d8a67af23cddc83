using TELRELIN.GameData;
using UnityEngine;

namespace Game.Tests
{
	[Collection("game")]
	public class SettingsTests
	{
		readonly GameFixture m_Fixture;

		public SettingsTests(GameFixture fixture)
		{
			m_Fixture = fixture;
		}

		// Types an invite code in the settings' invite code page and sends it.
		static void InviteCode(string code)
		{
			// The steps must run in this order, since each one presses or fills something the step
			// before it opened. "Input=" types the code before Enter sends it.
			Game.Steps("MainScreen(Clone):SetOnClick", "SetWnd(Clone):InviteCode", "Input=" + code, "InputInviteCode:EnterClick");
		}

		// Another player's invite code is taken with its crystals, shown on the main screen; a second code is refused.
		[Fact]
		public void InviteCodeIsTakenOnce()
		{
			GameServer.Account me = m_Fixture.LogInNew("Invt");
			// This is read after logging in, so the award is checked as a change rather than as a
			// total.
			long points = GData.PlayerParams.GetFreePoint();
			InviteCode("100000002");
			// The note has the award amount formatted into it, so this also checks how many
			// crystals were given.
			Assert.True(Game.Shows("m_ContentLabel: " + string.Format(Game.Text(GameServer.Handlers.NOTE_INVITE_TAKEN), GameServer.Handlers.INVITE_AWARD)));
			Assert.Equal(points + GameServer.Handlers.INVITE_AWARD, GData.PlayerParams.GetFreePoint());
			// The inviter is stored by its m_uInviteID, which is looked up here from its code.
			Assert.Equal(m_Fixture.Server.m_World.ByInvite("100000002").m_uInviteID, me.m_uInvitedBy);
			Game.Steps("CommonAskWnd(Clone):EnterClick");
			InviteCode("100000003");
			Assert.True(Game.Shows("m_ContentLabel: " + Game.Text(GameServer.Handlers.NOTE_ALREADY)));
			// Points are still exactly one award above the start, so the second code gave nothing.
			Assert.Equal(points + GameServer.Handlers.INVITE_AWARD, GData.PlayerParams.GetFreePoint());
		}

		// One's own invite code and a code that nobody has are refused with their notes, and give nothing.
		[Fact]
		public void OwnOrUnknownInviteCodeIsRefused()
		{
			GameServer.Account me = m_Fixture.LogInNew("Invt");
			InviteCode(me.InviteId);
			Assert.True(Game.Shows("m_ContentLabel: " + string.Format(Game.Text(GameServer.Handlers.NOTE_REFUSED), "That is your own invite code.")));
			Game.Steps("CommonAskWnd(Clone):EnterClick");
			InviteCode("999999999");
			Assert.True(Game.Shows("m_ContentLabel: " + Game.Text(GameServer.Handlers.NOTE_NOT_FOUND)));
			// 0 means neither refused code stored an inviter.
			Assert.Equal(0u, me.m_uInvitedBy);
		}

		// A switch turned off in the settings is kept (PlayerPrefs) and shown off after the game restarts.
		[Fact]
		public void MusicTurnedOffStaysOffAfterRestart()
		{
			Game.LogIn();
			Game.Steps("MainScreen(Clone):SetOnClick", "SetWnd(Clone):SystemClick", "SystemMusic");
			// The default 1 reads a missing key as on, so 0 proves that the off was saved.
			Assert.Equal(0, PlayerPrefs.GetInt("SystemMusic", 1));

			// clearAccount false keeps the saved account, so the title click logs straight in.
			Game.Title(clearAccount: false);
			Game.Steps("TitleWnd(Clone):TitleClick");
			Assert.True(Game.Until(() => GameObject.Find("NewsWnd(Clone)") != null));
			Game.Steps("MainScreen(Clone):SetOnClick", "SetWnd(Clone):SystemClick");
			SystemControll system = GameObject.Find("02_System(Clone)").GetComponent<SystemControll>();
			// Switch 1 was left on and its on button shows 0063. Switch 0's on button shows 0064
			// and its off button 0063, so the off state came back.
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

		/// <summary>
		/// Returns the button titles of the list's children in child order. An empty list gives an
		/// empty array.
		/// </summary>
		static string[] Titles(Transform list)
		{
			string[] titles = new string[list.childCount];
			for (int i = 0; i < titles.Length; i++)
				titles[i] = list.GetChild(i).GetComponent<HelpSet>().m_BtnTitle.text;
			return titles;
		}
	}
}
