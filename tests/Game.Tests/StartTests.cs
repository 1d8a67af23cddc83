using TELRELIN.GameData;
using UnityEngine;

namespace Game.Tests
{
	[Collection("game")]
	public class StartTests
	{
		// The settings load from the server stand-in and the title lists its servers.
		[Fact]
		public void StartLoadsSettingsAndShowsTheServerList()
		{
			Game.Title();
			// The MD5 only differs from this text once the settings have loaded.
			Assert.NotEqual("Unknown Version.", _GAMEDATA_.MD5);
			Assert.Equal("Local Test Server", TitleControll.m_ConnectionData.pName);
			Assert.True(Game.Shows("Local Test Server"));
		}

		// A new account creates its character, logs in on the map server and opens the main screen;
		// the next start with the saved account goes straight there.
		[Fact]
		public void NewAccountCreatesCharacterAndLogsIn()
		{
			Game.NewAccount("Tess");
			string account = PlayerPrefs.GetString("Account", string.Empty);
			// The created account is saved in PlayerPrefs, which lets the next start log in
			// without asking.
			Assert.NotEqual(string.Empty, account);
			Assert.Equal("Tess", GData.PlayerParams.m_pName);

			// The saved account is kept this time.
			Game.Title(clearAccount: false);
			Game.Steps("TitleWnd(Clone):TitleClick");
			// Once the main screen exists, the test waits for it to show the name.
			Assert.True(Game.Until(() => MainScreenControll.g_Instance != null && MainScreenControll.g_Instance.m_MainName.text == "Tess"));
			Assert.Equal(account, GData.g_pAccount);
		}

		// CreateCharacterControll's own checks refuse an empty name; a taken one gets the server's A2C_NameRepeat.
		[Fact]
		public void BadNamesAreRefused()
		{
			Game.Title();
			// No name has been typed, so this hits the client's empty-name check.
			Game.Steps("TitleWnd(Clone):AgreeOK", "TitleWnd(Clone):TitleClick", "CreateCharacterWnd(Clone):CheckNameRepeat");
			Assert.True(Game.Shows(Game.Text(607)));

			Game.Steps("CommonAskWnd(Clone):EnterClick", "NameInput=Player1", "CreateCharacterWnd(Clone):CheckNameRepeat");
			// Player1 is already taken, so the answer comes from the server and needs Until.
			Assert.True(Game.Until(() => Game.Shows(Game.Text(608))));
			// The name page stays open after a refusal.
			Assert.True(GameObject.Find("PageName").activeSelf);
		}
	}
}
