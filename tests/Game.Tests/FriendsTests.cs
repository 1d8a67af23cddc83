/*
 * Drives the client's friend and mail windows against the in-process server and checks both sides:
 * what the screen shows, and the accounts in the server's world. Each test logs in (often to a new
 * account whose server state a setUp callback seeds before login), plays UI steps, and waits with
 * Game.Until because replies arrive on network threads. All tests share the collection fixture's
 * one server, so changes to player1's friends, applicants and mails stay for later tests.
 */
using System.Linq;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using UnityEngine;

namespace Game.Tests
{
	[Collection("game")]
	public class FriendsTests
	{
		readonly GameServer.World m_World;
		readonly GameFixture m_Fixture;

		public FriendsTests(GameFixture fixture)
		{
			m_Fixture = fixture;
			m_World = fixture.Server.m_World;
		}

		// Clicks the row (a component of type T) that the condition picks, as NGUI sends the click to it.
		static void Press<T>(System.Func<T, bool> pick, string handler) where T : Component
		{
			T row = null;
			// The lambda stores the found row, so it is set once Until succeeds; if no row matches
			// within 600 frames, the assert fails before SendMessage could meet a null row.
			Assert.True(Game.Until(() => (row = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(pick)) != null));
			row.gameObject.SendMessage(handler);
			// The 60 frames give the click's request and the window's refresh time to run before
			// the caller checks anything.
			StartScene.Frames(60);
		}

		static void OpenFriendWnd(string menu)
		{
			Game.Steps("MainScreen(Clone):FriendOnClick", "FriendWnd(Clone):" + menu);
		}

		// A new player finds player1 by ID and applies; player1 accepts the request, then deletes the friend.
		[Fact]
		public void FindApplyAcceptAndDeleteFriend()
		{
			GameServer.Account me = m_Fixture.LogInNew("Finn");
			string name = me.m_pName;
			OpenFriendWnd("IDSearch");
			// The search input gets player1's invite ID; after the last step, the request must
			// show in the message and in player1's applicant list on the server.
			Game.Steps("m_IDInput=" + m_World.Main.InviteId, "03_IDSearch(Clone):Search", "FriendMessage:Delect");
			Assert.True(Game.Until(() => Game.Shows("Friend request sent.")));
			Assert.Contains(me.m_uInviteID, m_World.Main.m_Applicants);

			// Logging in again as player1 switches the client to the receiving side, while the
			// server keeps the request.
			Game.LogIn();
			OpenFriendWnd("CheckFriend");
			Press<InviteFriendSet>(x => x.m_CheckFriendName.text == name, "Agree");
			Assert.True(Game.Until(() => Game.Shows(Game.Text(31))));
			Assert.Contains(m_World.Main.m_uInviteID, me.m_Friends);

			Game.Steps("CommonAskWnd(Clone):EnterClick", "06_FriendCheck(Clone):Back", "wait:30", "FriendWnd(Clone):FriendList");
			Press<FriendSet>(x => x.m_Friend != null && x.m_Friend.pFriendName == name, "OnClick");
			Game.Steps("FriendMessage:Delect", "CommonYesNoWndWithNoTitle(Clone):EnterClick");
			// The client's friend map is awaited first, since the delete reply is asynchronous;
			// after that, neither server account may list the other.
			Assert.True(Game.Until(() => !GData.PlayerParams.m_Friends.ContainsKey(me.InviteId)));
			Assert.DoesNotContain(me.m_uInviteID, m_World.Main.m_Friends);
			Assert.DoesNotContain(m_World.Main.m_uInviteID, me.m_Friends);
		}

		// A mail with an attachment is read (the news count drops), its money taken, and answered.
		[Fact]
		public void ReadTakeAndAnswerMail()
		{
			M2C_DB_MAIL_DATA mail = null;
			// setUp runs under the fixture's lock before login, so the mail and its 700-money
			// attachment exist when the client first logs in; mail is kept for its UniqID.
			GameServer.Account me = m_Fixture.LogInNew("Mia", a =>
			{
				mail = m_World.NewMail(a, m_World.Main, "Gift", "Some money for you.");
				a.m_Attachments[mail.UniqID] = new GameServer.MailAttachment() { m_lMoney = 700 };
				mail.pGet1 = "700";
			});
			long money = me.m_lMoney;
			// Counting player1's mails first lets the reply be checked as exactly one new mail,
			// taken as the last value.
			int answers = m_World.Main.m_Mails.Count;

			Game.Steps("MainScreen(Clone):FriendOnClick");
			Assert.True(Game.Until(() => Game.Shows("ReceiveMail/New/Count: 1")));
			Game.Steps("FriendWnd(Clone):ReceiveMail", "Mail(Clone)");
			Assert.True(Game.Until(() => Game.Shows("Some money for you.") && me.m_ReadMails.Contains(mail.UniqID)));
			Game.Steps("04_ReceiveMail(Clone):GetMailItem");
			// With 5000 before, client and server must both read 5700.
			Assert.True(Game.Until(() => GData.PlayerParams.m_lMoney == money + 700));
			Assert.Equal(money + 700, me.m_lMoney);

			Game.Steps("04_ReceiveMail(Clone):ReturnMail", "m_SendContect=Thank you!", "04_ReceiveMail(Clone):SendMail", "CommonYesNoWnd(Clone):EnterClick");
			Assert.True(Game.Until(() => Game.Shows(Game.Text(11))));
			M2C_DB_MAIL_DATA answer = m_World.Main.m_Mails.Values.Last();
			Assert.Equal(answers + 1, m_World.Main.m_Mails.Count);
			// The reply keeps the original title, and its sender is the new account.
			Assert.Equal(("Gift", "Thank you!", me.InviteId), (answer.Title, answer.Content, answer.SenderID));
			Game.Steps("CommonAskWnd(Clone):EnterClick", "04_ReceiveMail(Clone):Back", "04_ReceiveMail(Clone):Back");
			Assert.False(Game.Shows("ReceiveMail/New/Count"));
		}

		// IDSearchControll's refusals: the untouched input, one's own ID, a friend's ID, and an ID nobody has.
		[Fact]
		public void SearchRefusesEmptyOwnFriendAndUnknownIDs()
		{
			Game.LogIn();
			OpenFriendWnd("IDSearch");
			string friend = GData.PlayerParams.m_Friends.Keys.First();
			foreach ((string id, uint text) in new[] { ("", 22u), (m_World.Main.InviteId, 20u), (friend, 19u), ("999999999", 39u), ("", 39u) })
			{
				// Pairs give the input and the expected refusal's string ID. The first "" types
				// nothing, leaving the untouched input (22); the last "" is typed after
				// "999999999", clearing the field, and expects 39 as well.
				if (id.Length > 0 || text == 39)
					Game.Steps("m_IDInput=" + id);
				Game.Steps("03_IDSearch(Clone):Search");
				Assert.True(Game.Until(() => Game.Shows("m_ContentLabel: " + Game.Text(text))), id + " -> " + Game.Text(text));
				Game.Steps("CommonAskWnd(Clone):EnterClick");
			}
			Assert.False(Game.Shows("FriendMessage/m_FriendName"));
		}

		// FriendCheckControl: refusing drops the request without a friendship; a full friend list refuses to accept.
		[Fact]
		public void RefuseRequestAndFullListRefusesAccept()
		{
			GameServer.Account me = m_Fixture.LogInNew("Rex");
			// Both requests are added after login; the check window must show them when it opens.
			GameServer.Account a = m_Fixture.NewAccount("Ask"), b = m_Fixture.NewAccount("Ask");
			me.m_Applicants.Add(a.m_uInviteID);
			me.m_Applicants.Add(b.m_uInviteID);

			OpenFriendWnd("CheckFriend");
			Press<InviteFriendSet>(x => x.m_CheckFriendName.text == a.m_pName, "Reject");
			Assert.True(Game.Until(() => !me.m_Applicants.Contains(a.m_uInviteID)));
			Assert.Empty(me.m_Friends);
			Assert.True(Game.Until(() => !Game.Shows(a.m_pName) && Game.Shows(b.m_pName)));

			// The client's extra limit becomes minus its current limit, so the friend list counts
			// as full.
			GData.PlayerParams.m_nFriendLimitEx = -(int)GData.PlayerParams.GetFriendLimit();
			Press<InviteFriendSet>(x => x.m_CheckFriendName.text == b.m_pName, "Agree");
			// No Until here: the refusal must be on screen at once, and the request must stay on
			// the server.
			Assert.True(Game.Shows(Game.Text(23)));
			Assert.Contains(b.m_uInviteID, me.m_Applicants);
			Assert.Empty(me.m_Friends);
		}

		// SendMailControl refuses a mail with neither title nor text and sends nothing.
		[Fact]
		public void EmptyMailIsNotSent()
		{
			Game.LogIn();
			// Summing every other account's mails catches a send to anyone.
			int mails = m_World.Others(m_World.Main).Sum(x => x.m_Mails.Count);
			OpenFriendWnd("SendMail");
			Game.Steps("Friend(Clone)", "05_SendMail(Clone):SendMail");
			Assert.True(Game.Shows(Game.Text(12)));
			Game.Steps("CommonAskWnd(Clone):EnterClick");
			Assert.Equal(mails, m_World.Others(m_World.Main).Sum(x => x.m_Mails.Count));
		}
	}
}
