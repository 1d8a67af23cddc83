/*
 * Drives the logged-in client through its main screen and checks the windows it shows and its
 * state: the buttons switching windows, the quit question being turned down, and the news icon's
 * count. Each test acts through the Game helpers and finds windows by their instantiated "(Clone)"
 * names. The current window comes from the static MainScreenControll instance. The third test
 * edits the server world's account directly and then logs in again from the title, so that the
 * client reloads the changed account.
 */
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// Shares the game fixture with the other classes of this xUnit collection, which run one after
	/// another rather than in parallel.
	/// </summary>
	[Collection("game")]
	public class MainScreenTests
	{
		readonly GameServer.World m_World;

		public MainScreenTests(GameFixture fixture)
		{
			m_World = fixture.Server.m_World;
		}

		static bool Open(string wnd)
		{
			return Game.Until(() => GameObject.Find(wnd + "(Clone)") != null);
		}

		// Each main-screen button replaces the open window with its own; the news button brings the news back.
		[Fact]
		public void MainScreenButtonsSwitchWindowsAndNewsComesBack()
		{
			Game.LogIn();
			MainScreenControll main = MainScreenControll.g_Instance;
			// News is the window expected open right after logging in, so the first button's
			// window must replace it.
			string last = "NewsWnd";
			foreach (var (button, wnd, now) in new[] {
				("Vestiges", "VestigesWnd", MainScreenControll.Wnd.VESTIGES), ("Hero", "HeroWnd", MainScreenControll.Wnd.HERO),
				("Shop", "ShopWnd", MainScreenControll.Wnd.SHOP), ("Draw", "DrawWnd", MainScreenControll.Wnd.DRAW),
				("Friend", "FriendWnd", MainScreenControll.Wnd.FRIEND), ("Set", "SetWnd", MainScreenControll.Wnd.SET) })
			{
				Game.Steps("MainScreen(Clone):" + button + "OnClick");
				Assert.True(Open(wnd), wnd);
				Assert.Equal(now, main.m_NowWnd);
				// The previous window must be gone, so windows are swapped, not stacked.
				Assert.Null(GameObject.Find(last + "(Clone)"));
				last = wnd;
			}
			// SetWnd is the last window the loop opened, so the news button is clicked there.
			Game.Steps("SetWnd(Clone):NewsClick");
			Assert.True(Open("NewsWnd"));
			Assert.Equal(MainScreenControll.Wnd.NEWS, main.m_NowWnd);
			Assert.Null(GameObject.Find("SetWnd(Clone)"));
			Assert.True(Game.Shows("Welcome to the game server stand-in."));
		}

		// Quitting asks first; answering no keeps the game and the question can be asked again.
		[Fact]
		public void QuitAskAnsweredNoAsksAgain()
		{
			Game.LogIn();
			Game.Steps("MainScreen(Clone):AppQuit");
			Assert.True(Game.Shows(Game.Text(1023)));
			Game.Steps("CommonYesNoWnd(Clone):ExitClick");
			Assert.Null(GameObject.Find("CommonYesNoWnd(Clone)"));
			Game.Steps("MainScreen(Clone):AppQuit");
			Assert.NotNull(GameObject.Find("CommonYesNoWnd(Clone)"));
		}

		// The news icon counts unread mail and friend requests (read mail does not count).
		[Fact]
		public void NewsIconCountsUnreadMailAndRequests()
		{
			Game.NewAccount("Newsy");
			Assert.False(MainScreenControll.g_Instance.m_NewFriend.gameObject.activeSelf);
			string account = PlayerPrefs.GetString("Account");
			// Holds the world's lock while editing, since the server side works on the same
			// object.
			lock (m_World)
			{
				GameServer.Account me = m_World.m_Accounts[account];
				me.m_Applicants.Add(m_World.Main.m_uInviteID);
				M2C_DB_MAIL_DATA read = m_World.NewMail(me, null, "Old", "Read already.");
				// Marked read, this mail stays out of the count: one friend request plus two
				// unread mails gives the "3" checked below.
				me.m_ReadMails.Add(read.UniqID);
				m_World.NewMail(me, null, "New", "Not read yet.");
				m_World.NewMail(me, null, "Newer", "Not read either.");
			}
			// Keeps the saved account, so the title login loads the same account with its new mail
			// and request.
			Game.Title(clearAccount: false);
			Game.Steps("TitleWnd(Clone):TitleClick");
			// The instance is checked for null first because logging in again rebuilds the main
			// screen.
			Assert.True(Game.Until(() => MainScreenControll.g_Instance != null && MainScreenControll.g_Instance.m_NewFriend.gameObject.activeSelf));
			Assert.Equal("3", MainScreenControll.g_Instance.m_NewFriend.text);
			Assert.True(MainScreenControll.g_Instance.m_NewFriendIcon.gameObject.activeSelf);
		}
	}
}
