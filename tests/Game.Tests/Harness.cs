using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>The server stand-in, started once in-process, and a fresh start scene for each test.</summary>
	public sealed class GameFixture : IDisposable
	{
		public readonly GameServer.Server Server = new GameServer.Server();

		public GameFixture()
		{
			// The directory is set in the environment before the server is started, so whatever
			// reads it during start sees it; the process id keeps two runs at once apart.
			string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
			Environment.SetEnvironmentVariable("UNITY_DATA_DIR", dir);
			GameServer.Server.g_Quiet = true;
			string settings = GameServer.Server.FindSettingDir();
			// One server for every test of the "game" collection: accounts one test makes stay in
			// the world for the tests that follow.
			Server.Start(GameServer.Server.DefaultHttpPort, GameServer.Server.ConnectionPort(settings), settings);
		}

		public void Dispose()
		{
			Server.Stop();
		}

		/// <summary>
		/// TickCount / 16 changes the names from run to run; s_Next keeps calls in the same 16 ms
		/// apart. For example, a tick of 160048 gives 10003, then 10004, and % 10000 gives "Hero3",
		/// "Hero4" (no leading zeros).
		/// </summary>
		static int s_Next;

		// A new account in the server's world, past the tutorial, named prefix + a number (8 letters with a 4-letter prefix).
		public GameServer.Account NewAccount(string prefix, Action<GameServer.Account> setUp = null)
		{
			// The world is locked while the account is made and set up, as other tests lock it to
			// change it while the server runs.
			lock (Server.m_World)
			{
				GameServer.Account a = Server.m_World.CreateAccount(prefix + (Environment.TickCount / 16 + s_Next++) % 10000, 1, 1);
				a.m_uFlag |= GameServer.World.FLAG_TUTORIAL;
				// setUp runs before the account is returned or logged in, so the client already
				// sees its changes when it logs in.
				setUp?.Invoke(a);
				return a;
			}
		}

		// The same, logged in as a saved account.
		public GameServer.Account LogInNew(string prefix, Action<GameServer.Account> setUp = null)
		{
			GameServer.Account a = NewAccount(prefix, setUp);
			Game.LogIn(a.m_pAccount);
			return a;
		}
	}

	/// <summary>
	/// The name must match [Collection("game")] on each test class. xunit then makes one
	/// GameFixture for all of them and disposes it after the last test. Parallel runs are off for
	/// the assembly because the tests share the scene, PlayerPrefs and the world.
	/// </summary>
	[CollectionDefinition("game")]
	public class GameCollection : ICollectionFixture<GameFixture> { }

	public static class Game
	{
		// Clears the scene and the saved account, then starts the game as the host example does.
		public static void Start(bool clearAccount = true)
		{
			// Only roots are destroyed, since DestroyImmediate takes the children with them. The
			// null check skips objects Unity already destroyed.
			foreach (GameObject go in PlayerLoop.AllGameObjects())
				if (go != null && go.transform.parent == null)
					UnityEngine.Object.DestroyImmediate(go);
			// This clears the saved account. LogIn passes false so that the prefs it has just set
			// survive.
			if (clearAccount)
				PlayerPrefs.DeleteAll();
			StartScene.Build();
		}

		// Starts the game and waits for the title screen.
		public static void Title(bool clearAccount = true)
		{
			Start(clearAccount);
			Assert.True(Until(() => GameObject.Find("TitleWnd(Clone)") != null));
			// The window is found as soon as it exists; two more frames pass before a step is
			// played on it.
			StartScene.Frames(2);
		}

		// Plays frames until the condition holds (the network answers on its own threads).
		public static bool Until(Func<bool> condition, int frames = 600)
		{
			// The condition is checked at most frames + 1 times. It is false only after every
			// frame has been played, with one last check after the last frame.
			for (int i = 0; i < frames; i++)
			{
				if (condition())
					return true;
				StartScene.Frames(1);
			}
			return condition();
		}

		// The user's steps, played as the host example plays them.
		public static void Steps(params string[] steps)
		{
			foreach (string step in steps)
			{
				// Step returns null on success; anything else fails the test. The 60 frames after
				// each step let the screen and the server's answer catch up.
				Assert.Null(StartScene.Step(step));
				StartScene.Frames(60);
			}
		}

		// Starts the game and logs in a new account as the title and character creation windows ask.
		public static void NewAccount(string name)
		{
			Title();
			Steps("TitleWnd(Clone):AgreeOK", "TitleWnd(Clone):TitleClick", "NameInput=" + name, "CreateCharacterWnd(Clone):CheckNameRepeat",
				"CreateCharacterWnd(Clone):OnSelectTypeOK", "CreateCharacterWnd(Clone):OnSelectServantOK", "CommonYesNoWnd(Clone):EnterClick");
			Assert.True(Until(() => MainScreenControll.g_Instance != null && MainScreenControll.g_Instance.m_MainName.text == name));
		}

		// Starts the game with a saved account (as an earlier run of the game leaves it) and logs in to the main screen.
		public static void LogIn(string account = "player1")
		{
			Start();
			// The saved prefs are set after Start clears them and before the title reads them.
			PlayerPrefs.SetString("Account", account);
			PlayerPrefs.SetInt("Agree", 1);
			Title(clearAccount: false);
			Steps("TitleWnd(Clone):TitleClick");
			// NewsWnd is the window the main screen opens on after login.
			Assert.True(Until(() => MainScreenControll.g_Instance != null && GameObject.Find("NewsWnd(Clone)") != null));
		}

		public static string Text(uint id)
		{
			return TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(id).pString;
		}

		// Taps the rune on the board's centre cell, each time the board takes a touch, until the battle is over; a hero whose
		// skill is ready is tapped first and its skill confirmed (the skills break a boss's skill shields).
		public static void PlayBattle(BattleWnd wnd, Func<bool> over)
		{
			for (int i = 0; i < 60 && !over(); i++)
			{
				Assert.True(Until(() => wnd.m_RuneCamera.enabled || over()));
				AdventurerControll ready = wnd.m_Adventurers.FirstOrDefault(h => h != null && h.m_nCooldown == 0 && h.m_MagicData != null);
				// Hero skills are used only outside PVP. The YesNo window is confirmed only if the
				// skill asks.
				if (!over() && ready != null && !wnd.m_isPVP)
				{
					ready.SendMessage("ClickHero");
					if (GameObject.Find("CommonYesNoWnd(Clone)") != null)
						Steps("CommonYesNoWnd(Clone):EnterClick");
					Assert.True(Until(() => wnd.m_RuneCamera.enabled || over()));
				}
				if (!over())
					Assert.Null(StartScene.Step("press:" + SkillOrderSet.g_Runes[4].name));
				StartScene.Frames(200);
			}
			Assert.True(over());
		}

		// Plays the battle to a win, then finishes it to the result screen.
		public static void WinBattle(BattleWnd wnd)
		{
			PlayBattle(wnd, () => wnd.m_BattleAI.GetWinnder() != BattleAI.Winner.None);
			Assert.Equal(BattleAI.Winner.Hero, wnd.m_BattleAI.GetWinnder());
			// The 400 frames let the win settle before Finish is played.
			StartScene.Frames(400);
			Steps("Finish");
		}

		public static bool Shows(string text)
		{
			return StartScene.Screen().Contains(text);
		}
	}
}
