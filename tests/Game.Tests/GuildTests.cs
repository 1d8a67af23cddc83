using System.Linq;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using UnityEngine;

namespace Game.Tests
{
	[Collection("game")]
	public class GuildTests
	{
		/// <summary>
		/// The full path keeps the steps to controls under the guild window.
		/// </summary>
		const string Guild = "GameMainObject/CameraMain/MainPanel/MainScreen(Clone)/FriendWnd(Clone)/08_Guild(Clone)";
		readonly GameServer.World m_World;
		readonly GameFixture m_Fixture;

		public GuildTests(GameFixture fixture)
		{
			m_Fixture = fixture;
			m_World = fixture.Server.m_World;
		}

		/// <summary>A new account (tutorial done, level 1) that the server puts in player1's guild as a plain member.</summary>
		GameServer.Account NewMember(string name)
		{
			GameServer.Guild g = m_World.m_Guilds[m_World.Main.m_lGuildID];
			return m_Fixture.NewAccount(name, a =>
			{
				a.m_lGuildID = g.m_lID;
				a.m_cGuildType = 1;				// a plain member
				// Membership is set on both sides, the account's guild ID and the guild's member
				// list.
				g.m_Members.Add(a.m_uInviteID);
			});
		}

		static string PathOf(Component c)
		{
			return StartScene.PathOf(c.transform);
		}

		static void OpenGuild()
		{
			Game.Steps("MainScreen(Clone):FriendOnClick", "FriendWnd(Clone):GuildList");
			// Depending on the account's guild, either the guild window or the guild list opens.
			Assert.True(Game.Until(() => GuildControll.Self != null || GuildListControll.Self != null));
		}

		// An account in no guild founds one with a name, an introduction and an icon (asked a first time, it says no),
		// and leads it.
		[Fact]
		public void FounderCreatesGuild()
		{
			Game.LogIn("player3");
			OpenGuild();
			long money = GData.PlayerParams.m_lMoney;
			// The first CreateGuild is answered with ExitClick, which must not create anything.
			// The second is confirmed.
			Game.Steps("07_GuildList(Clone):NewGuildOpen", "m_GuildName=Lunaria", "m_GuildContect=Founded today", "m_EditBtn", "GuildIconUnit(Clone)(Clone)#3", "m_ConfirmBtn",
				"NewGuild:CreateGuild", "CommonYesNoWnd(Clone):ExitClick", "NewGuild:CreateGuild", "CommonYesNoWnd(Clone):EnterClick");
			Assert.True(Game.Until(() => Game.Shows(Game.Text((uint)StringID.STRID_GUILD_CREATESUCCESS))));
			Game.Steps("CommonAskWnd(Clone):EnterClick");
			Assert.True(Game.Until(() => GuildControll.Self != null && GuildControll.Self.m_GuildName.text == "Lunaria"));
			Assert.Equal((byte)EnumGuildUserRole.gurLeader, GuildControll.Self.MemberType);
			Assert.Equal("0032", GuildControll.Self.m_Icon.spriteName);
			// Founding costs the Money of the FreeCoin price row.
			Assert.Equal(money - _GAMEDATA_<uint, _PRICEDATA_>.GetData((uint)PriceEnum.FreeCoin).Money, GData.PlayerParams.m_lMoney);
		}

		// The leader edits the guild, posts and deletes a message, contributes money and buys from the guild shop.
		[Fact]
		public void LeaderEditsPostsContributesAndBuys()
		{
			Game.LogIn();
			OpenGuild();
			Assert.Equal((byte)EnumGuildUserRole.gurLeader, GuildControll.Self.MemberType);
			Game.Steps("08_Guild(Clone):EditGuildOpen", Guild + "/GuildEditWnd/m_Introduction=Edited by the leader", Guild + "/GuildEditWnd/m_ConfirmBtn", "CommonYesNoWnd(Clone):EnterClick");
			Assert.True(Game.Until(() => Game.Shows(Game.Text(2970))));
			Game.Steps("CommonAskWnd(Clone):EnterClick");
			Assert.Equal("Edited by the leader", GuildControll.Self.m_Introduction.text);

			Game.Steps(Guild + "/m_GuildMessageBtn", "m_PostMessageBtn", "m_TitleInput=Meeting", "m_ContextInput=At noon", "m_PostBtn", "CommonYesNoWnd(Clone):EnterClick", "CommonAskWnd(Clone):EnterClick");
			// The new message is expected at index 0, and that is the one deleted below.
			Assert.Equal("Meeting", GuildMessage.SelfList[0].m_MessageTitle.text);
			int count = GuildMessage.SelfList.Count;
			Game.Steps(Guild + "/GuildMessageWnd(Clone)/ListGrid/GuildMessage_0/m_DeleteBtn", "CommonYesNoWnd(Clone):EnterClick");
			Assert.True(Game.Until(() => Game.Shows(Game.Text(3017))));
			Assert.Equal(count - 1, GuildMessage.SelfList.Count);

			long money = GData.PlayerParams.m_lMoney, point = GData.PlayerParams.GetGuildPoint();
			Game.Steps("CommonAskWnd(Clone):EnterClick", Guild + "/GuildMessageWnd(Clone)/m_BackBtn", Guild + "/m_ContributionBtn", "m_ContributionMoneyBtn", "m_ConfirmContributionBtn");
			Assert.True(Game.Until(() => Game.Shows(Game.Text(3049))));
			Assert.Equal(money - DB_GUILD_SHOP_DATA.GetSpendMoney(GuildControll.Self.CurrentMember.cContributionTimes), GData.PlayerParams.m_lMoney);
			Assert.Equal(point + DB_GUILD_SHOP_DATA.GetReturnGuildPointByMoney(0), GData.PlayerParams.GetGuildPoint());

			point = GData.PlayerParams.GetGuildPoint();
			Game.Steps("CommonAskWnd(Clone):EnterClick", "m_GuildShopBtn");
			Game.Steps(GuildShopItem.SelfList[0].name, "CommonYesNoWnd(Clone):EnterClick");
			Assert.True(Game.Until(() => Game.Shows(Game.Text((uint)StringID.STRID_G_SHOP_BUY_SUCCESS))));
			Assert.True(GData.PlayerParams.GetGuildPoint() < point);
		}

		// An account in no guild applies to one; its leader adopts the application and sees the new member.
		[Fact]
		public void ApplicantIsAdoptedByLeader()
		{
			Game.LogIn("player4");
			OpenGuild();
			Game.Steps("Guild(Clone)#1", "08_Guild(Clone):JoinGuild", "CommonYesNoWnd(Clone):EnterClick");
			Assert.True(Game.Until(() => Game.Shows(Game.Text(2978))));

			Game.LogIn();
			OpenGuild();
			Game.Steps("08_Guild(Clone):ApplyListOpen");
			Assert.True(Game.Until(() => ApplySet.SelfList.Exists(a => a.m_MemberName.text == "Joiner4")));
			Game.Steps(PathOf(ApplySet.SelfList.Find(a => a.m_MemberName.text == "Joiner4").m_BtnApply.transform), "CommonYesNoWnd(Clone):EnterClick");
			Assert.True(Game.Until(() => Game.Shows(Game.Text(2982))));
			Game.Steps("CommonAskWnd(Clone):EnterClick", "ApplyList(Clone):MemberListOpen");
			Assert.True(Game.Until(() => MemberSet.SelfList.Exists(m => m.m_MemberName.text == "Joiner4")));
		}

		// The leader lists the guild bosses from the guild battle window, opens one for the guild's activity,
		// and enters its battle from the battle window's guild boss map.
		[Fact]
		public void LeaderOpensGuildBossAndEntersItsBattle()
		{
			Game.LogIn();
			OpenGuild();
			Game.Steps("08_Guild(Clone):RequestGuildBossList", "m_AddBossBtn");
			Assert.True(Game.Until(() => GuildBossListUnit.SelfList.Count == 2));
			long activity = GuildControll.Self.Guild.lGuildActivity;
			// Point 6002 must not be open yet. Since the world is shared, opening it again in a
			// later run of this world would break this precondition.
			Assert.False(GuildControll.Self.CurrentDBBossList.ContainsKey(6002));
			// GuildBoss_6 opens point 6002, which is checked right after.
			Game.Steps("GuildBoss_6", "CommonYesNoWnd(Clone):EnterClick");
			Assert.True(Game.Until(() => Game.Shows(Game.Text(3057))));
			Assert.True(GuildControll.Self.CurrentDBBossList.ContainsKey(6002));
			// Opening a boss costs the guild the point's nNeedGuildActivity.
			Assert.Equal(activity - _GAMEDATA_<uint, _POINTDATA_>.GetData(6002).nNeedGuildActivity, GuildControll.Self.Guild.lGuildActivity);
			Assert.True(Game.Shows("m_ActivityInGuild: " + string.Format(Game.Text(3062), GuildControll.Self.Guild.lGuildActivity)));

			Game.Steps("CommonAskWnd(Clone):EnterClick", Guild + "/GuildBossListWnd(Clone)/m_BackBtn", "Battle_Guild");
			Assert.True(Game.Until(() => Game.Shows("VES_POINT(Clone)/PointMenu/Grid/Point01/m_PointName: Dragon Raid")));
			Game.Steps("Point01", "Mate(Clone)", "VES_SELECT_TEAM(Clone):Sally", "CommonYesNoWnd(Clone):EnterClick");
			Assert.True(Game.Until(() => MainScreenControll.g_Instance.m_BattleWnd != null));
			// The battle must be for the boss instance that was just opened.
			Assert.Equal(GuildControll.Self.CurrentDBBossList[6002].lUniqeID, VestigesPointControll.Self.CurrentGuildBoss.lUniqeID);
		}

		// The guild boss fight, won, ends back on the guild's boss points: the battle's start closed the mate and team
		// selection, and the server's record of the boss (the damage, one fight today) shows on the boss panel.
		[Fact]
		public void GuildBossFightEndsOnTheBossPointsWithItsRecord()
		{
			GameServer.Account me = m_World.Main;
			long boss = m_World.m_Guilds[me.m_lGuildID].m_Bosses.First(b => b.uXmlID == 6001).lUniqeID;
			// The record is removed so that Times counts this fight as 1.
			me.m_GuildBossRecords.Remove(boss);
			me.SetEnergy(600f * 29);
			// Team entries missing from m_Heros are skipped.
			foreach (long hero in me.m_Team.Take(4).Where(me.m_Heros.ContainsKey))
				me.m_Heros[hero].level = 30;	// a team that wins against the golem, whatever other tests did to it
			Game.LogIn();
			OpenGuild();
			Game.Steps("08_Guild(Clone):RequestGuildBossList", "Battle_Guild", "Point00", "Mate(Clone)", "VES_SELECT_TEAM(Clone):Sally", "CommonYesNoWnd(Clone):EnterClick");
			Assert.True(Game.Until(() => MainScreenControll.g_Instance.m_BattleWnd != null));
			Assert.Null(GameObject.Find("VES_SELECT_TEAM(Clone)"));
			Game.WinBattle(MainScreenControll.g_Instance.m_BattleWnd);
			Assert.True(Game.Until(() => GameObject.Find("CalculationWnd(Clone)") != null));
			Game.Steps("CalculationWnd(Clone):End");
			Assert.True(Game.Until(() => Game.Shows("VES_POINT(Clone)/PointMenu/Grid/Point00/m_PointName: Golem Raid")));
			DB_GUILDBOSS_RECORD_DATA record = me.m_GuildBossRecords[boss];
			Assert.True(record.Score > 0);
			Assert.Equal(1u, record.Times);
			Assert.True(Game.Shows("VES_POINT(Clone)/PointMenu/WorldBoss(Clone)/m_Score: " + record.Score));
			Assert.Null(GameObject.Find("VES_SELECT_MATE(Clone)"));
		}

		// A member leaves the guild; the leader's member list no longer has them, and the leader kicks another member out.
		[Fact]
		public void MemberLeavesAndLeaderKicksAnother()
		{
			GameServer.Account leaver = NewMember("Leaver"), kicked = NewMember("Kicked");
			Game.LogIn(leaver.m_pAccount);
			OpenGuild();
			Game.Steps(Guild + "/m_LeaveBtn", "CommonYesNoWnd(Clone):EnterClick");
			Assert.True(Game.Until(() => Game.Shows(Game.Text(2996))));

			Game.LogIn();
			OpenGuild();
			Game.Steps("08_Guild(Clone):MemberListOpen");
			// Waiting for the kicked member means the list has loaded, so the leaver's absence is
			// meaningful.
			Assert.True(Game.Until(() => MemberSet.SelfList.Exists(m => m.m_MemberName.text == kicked.m_pName)));
			Assert.DoesNotContain(MemberSet.SelfList, m => m.m_MemberName.text == leaver.m_pName);
			Game.Steps(PathOf(MemberSet.SelfList.Find(m => m.m_MemberName.text == kicked.m_pName).m_MemberBtn.transform));
			Game.Steps(PathOf(MemberWnd.Self.m_EditBtn.transform));
			Game.Steps(PathOf(MemberEditWnd.Self.m_KickBtn.transform), "CommonYesNoWnd(Clone):EnterClick");
			Assert.True(Game.Until(() => Game.Shows(Game.Text(2995))));
			Assert.DoesNotContain(MemberSet.SelfList, m => m.m_MemberName.text == kicked.m_pName);
		}

		// Worship: a member worships a higher-level one and gets the incense item each time, three times a day; the fourth is refused.
		[Fact]
		public void WorshipGivesTheItemThreeTimesADay()
		{
			GameServer.Account me = NewMember("Pious");
			// nParam[0] of price row 1012 is the item ID whose name the worship message shows.
			uint item = (uint)_GAMEDATA_<uint, _PRICEDATA_>.GetData(1012).nParam[0];
			Game.LogIn(me.m_pAccount);
			OpenGuild();
			Game.Steps("08_Guild(Clone):MemberListOpen");
			Assert.True(Game.Until(() => MemberSet.SelfList.Exists(m => m.m_MemberName.text == "Player1")));
			Game.Steps(PathOf(MemberSet.SelfList.Find(m => m.m_MemberName.text == "Player1").m_MemberBtn.transform));
			for (int i = 1; i <= 4; i++)
			{
				Game.Steps(PathOf(MemberWnd.Self.m_WorshipBtn.transform), "CommonYesNoWnd(Clone):EnterClick");
				Assert.True(Game.Until(() => GameObject.Find("CommonAskWnd(Clone)") != null));
				// The first three worships show the item message and the fourth does not.
				Assert.Equal(i <= 3, Game.Shows(string.Format(Game.Text(3069), _GAMEDATA_<uint, _ITEMDATA_>.GetData(item).pName, "1")));
				Game.Steps("CommonAskWnd(Clone):EnterClick");
			}
			// Stacks are summed, so the three items count however they are split.
			Assert.Equal(3, GData.PlayerParams.m_Items.Values.Where(x => x.ItemID == item).Sum(x => x.Num));
		}

		// Creating a guild: an empty name (or introduction) is refused with GuildNewControll's own message, and nothing is sent.
		[Fact]
		public void CreatingWithoutNameIsRefused()
		{
			// The suffix is 0 to 9999, taken from the clock, so reruns make a new account in no
			// guild.
			Game.NewAccount("Nameless" + System.Environment.TickCount % 10000);
			OpenGuild();
			long money = GData.PlayerParams.m_lMoney;
			// Only the introduction is typed, and the name stays empty.
			Game.Steps("07_GuildList(Clone):NewGuildOpen", "m_GuildContect=No name given", "NewGuild:CreateGuild");
			Assert.True(Game.Shows(Game.Text((uint)StringID.STRID_GUILD_TIP)));
			// No confirm window, no guild window and no money spent: the request never left the
			// client.
			Assert.Null(GameObject.Find("CommonYesNoWnd(Clone)"));
			Assert.Null(GameObject.Find("08_Guild(Clone)"));
			Assert.Equal(money, GData.PlayerParams.m_lMoney);
		}

		// Competence: the leader makes a member manager, and the same again takes it back; a plain member may not set it.
		[Fact]
		public void LeaderSetsAndTakesBackManager()
		{
			Game.LogIn();
			OpenGuild();
			// The same manager button is pressed twice. The first pass expects rank text 2973 and
			// the second 2974.
			foreach (string rank in new[] { Game.Text(2973), Game.Text(2974) })
			{
				Game.Steps("08_Guild(Clone):MemberListOpen");
				Assert.True(Game.Until(() => MemberSet.SelfList.Exists(m => m.m_MemberName.text == "Friend2")));
				Game.Steps(PathOf(MemberSet.SelfList.Find(m => m.m_MemberName.text == "Friend2").m_MemberBtn.transform));
				Game.Steps(PathOf(MemberWnd.Self.m_EditBtn.transform));
				Game.Steps(PathOf(MemberEditWnd.Self.m_ManagerBtn.transform), "CommonYesNoWnd(Clone):EnterClick");
				Assert.True(Game.Until(() => MemberSet.SelfList.Exists(m => m.m_MemberName.text == "Friend2" && m.m_MemberRank.text == rank)));
				Game.Steps("CommonAskWnd(Clone):EnterClick", "MemberList(Clone):Back");
				// The menu must be back before the next pass opens the member list again.
				Assert.True(Game.Until(() => GuildControll.Self.m_GuildMenu.activeSelf));
			}

			Game.LogIn("player2");
			OpenGuild();
			Game.Steps("08_Guild(Clone):MemberListOpen");
			Assert.True(Game.Until(() => MemberSet.SelfList.Exists(m => m.m_MemberName.text == "Player1")));
			Game.Steps(PathOf(MemberSet.SelfList.Find(m => m.m_MemberName.text == "Player1").m_MemberBtn.transform));
			// Player2 is not the leader, so the member window hides the edit button.
			Assert.False(MemberWnd.Self.m_EditBtn.activeSelf);
		}

		// Contribution: five a day of each kind, counted again from a new day; each costs more than the one before.
		[Fact]
		public void ContributionsAreCountedByDayAndCostMore()
		{
			Game.LogIn();
			long today = GData.ServerTime.Ticks, yesterday = GData.ServerTime.AddDays(-1).Ticks;
			// Counts stamped yesterday are ignored, which leaves all 5. Today, 2 used leaves 3 and
			// 5 used leaves 0.
			Assert.Equal(5, DB_GUILD_SHOP_DATA.GetLeftTime(yesterday, 5));
			Assert.Equal(3, DB_GUILD_SHOP_DATA.GetLeftTime(today, 2));
			Assert.Equal(0, DB_GUILD_SHOP_DATA.GetLeftTime(today, 5));
			Assert.True(DB_GUILD_SHOP_DATA.GetSpendMoney(2) > DB_GUILD_SHOP_DATA.GetSpendMoney(1));
			Assert.True(DB_GUILD_SHOP_DATA.GetSpendPoint(2) > DB_GUILD_SHOP_DATA.GetSpendPoint(1));
		}
	}
}
