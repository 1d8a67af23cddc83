using System;
using System.Linq;
using TELRELIN;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using UnityEngine;

namespace Game.Tests
{
	// Items (use, sell, exchange), the shop (expansion with points, paid points) and the draw.
	[Collection("game")]
	public class ShopTests
	{
		readonly GameFixture m_Fixture;

		public ShopTests(GameFixture fixture)
		{
			m_Fixture = fixture;
		}

		// A new account (50 points, no energy, `refills` energy refills bought today) asks the shop for a refill and says yes.
		GameServer.Account RefillEnergy(uint refills)
		{
			// The count is dated now so that it counts as today's. Energy 0 makes a refill
			// possible at all.
			GameServer.Account me = m_Fixture.LogInNew("Enrg", a => { a.SetEnergy(0); a.m_uBuyEnergyTimes = refills; a.m_lBuyEnergyDate = DateTime.Now.Ticks; });
			Game.Steps("MainScreen(Clone):ShopOnClick", "ShopWnd(Clone):OpenEnergyResume");
			// The price asked depends on today's count, so GetEnergyResume(refills) is the price
			// of the next refill.
			Assert.True(Game.Shows("m_TitleLabel: " + string.Format(Game.Text(359), _PRICEDATA_.GetEnergyResume(refills))));
			Game.Steps("CommonYesNoWnd(Clone):EnterClick");
			return me;
		}

		// Each energy refill takes the points that the shop asked (price row 6 for the day's count), counts it, and fills
		// the energy: the second refill of the day, then (the energy spent again) the third in the same session.
		[Fact]
		public void EnergyRefillTakesThePriceItAsked()
		{
			GameServer.Account me = RefillEnergy(1);
			// Until is used because the refill is only applied once the server answers.
			Assert.True(Game.Until(() => Game.Shows("m_ContentLabel: " + Game.Text(342))));
			Assert.Equal(GData.PlayerParams.GetEnergyLimit(), GData.PlayerParams.GetEnergy());
			// Energy is emptied on both the server account and the client, so both sides allow the
			// next refill.
			me.SetEnergy(0);
			GData.PlayerParams.AddEnergy(-GData.PlayerParams.GetEnergy());
			Game.Steps("CommonAskWnd(Clone):EnterClick", "ShopWnd(Clone):OpenEnergyResume");
			Assert.True(Game.Shows("m_TitleLabel: " + string.Format(Game.Text(359), _PRICEDATA_.GetEnergyResume(2))));
			Game.Steps("CommonYesNoWnd(Clone):EnterClick");
			Assert.True(Game.Until(() => Game.Shows("m_ContentLabel: " + Game.Text(342))));
			// Each refill takes its own day's price. For example, prices of 5 and 10 would leave
			// 50 - 5 - 10 = 35.
			Assert.Equal(50 - _PRICEDATA_.GetEnergyResume(1) - _PRICEDATA_.GetEnergyResume(2), GData.PlayerParams.GetFreePoint());
			// The count started at 1, and the two refills bring it to 3.
			Assert.Equal(3u, me.m_uBuyEnergyTimes);
		}

		// Past the day's refills (PlayerParams.GetEnergyResumeTimesLimit) the refill is refused and takes nothing.
		[Fact]
		public void EnergyRefillPastTheDaysLimitIsRefused()
		{
			// Starting at the limit makes the very next refill the one past it.
			GameServer.Account me = RefillEnergy(GameServer.Handlers.ENERGY_RESUME_LIMIT);
			Assert.True(Game.Until(() => Game.Shows("m_ContentLabel: " + string.Format(Game.Text(GameServer.Handlers.NOTE_REFUSED), "The day's energy refills are used up."))));
			// The server account still has its 50 points, so nothing was taken.
			Assert.Equal(50, me.m_lFreePoints);
			Assert.Equal(0, GData.PlayerParams.GetEnergy());
		}

		/// <summary>
		/// This is re-read after every change, because using or selling can change which item comes
		/// first.
		/// </summary>
		static DB_ITEM_DATA FirstItem()
		{
			return GData.PlayerParams.GetItemList()[0];
		}

		// The hero window's item list uses the first item, then sells one, at nPriceRate * 100 money.
		[Fact]
		public void ItemIsUsedAndSold()
		{
			Game.LogIn();
			Game.Steps("MainScreen(Clone):HeroOnClick", "HeroWnd(Clone):ItemList");
			DB_ITEM_DATA item = FirstItem();
			int count = GData.PlayerParams.GetItemCount(item.ItemID);
			Game.Steps("Item(Clone)", "m_ItemMsgControl:UseItem");
			Assert.True(Game.Until(() => Game.Shows(Game.Text(723))));
			Assert.Equal(count - 1, GData.PlayerParams.GetItemCount(item.ItemID));

			long money = GData.PlayerParams.m_lMoney;
			// The first item is taken again, since the used one may have run out and left the
			// list.
			uint id = FirstItem().ItemID;
			int left = GData.PlayerParams.GetItemCount(id);
			Game.Steps("CommonAskWnd(Clone):EnterClick", "Item(Clone)", "m_ItemMsgControl:ItemSell");
			// The asserts below expect exactly one item to be sold.
			Game.Steps("CommonCountAsk(Clone):AddNumber", "CommonCountAsk(Clone):OKFunc");
			// The offer is nPriceRate * 100. For example, nPriceRate 3 offers 300 money.
			Assert.True(Game.Shows(string.Format(Game.Text(2505), FirstItem().ItemData.pName, FirstItem().ItemData.nPriceRate * 100)));
			Game.Steps("CommonYesNoWndWithNoTitle(Clone):EnterClick");
			Assert.True(Game.Until(() => GData.PlayerParams.m_lMoney == money + FirstItem().ItemData.nPriceRate * 100));
			Assert.Equal(left - 1, GData.PlayerParams.GetItemCount(id));
		}

		// The settings' item exchange gives the first market row's reward for its price in medals.
		[Fact]
		public void ItemIsExchanged()
		{
			Game.LogIn();
			// The first market row that asks for the first needed item is the one the exchange
			// page shows first.
			_MARKETDATA_ market = _MARKETDATA_.GetItemChangeList(_MARKETDATA_.GetNeedItemList()[0])[0];
			int medals = GData.PlayerParams.GetItemCount(market.NeedItem);
			long money = GData.PlayerParams.m_lMoney;
			Game.Steps("MainScreen(Clone):SetOnClick", "SetWnd(Clone):ItemChange", "m_CacheItemChange(Clone)", "m_ItemChangeAward(Clone):AwardClick");
			Game.Steps("CommonYesNoWndWithNoTitle(Clone):EnterClick");
			Assert.True(Game.Until(() => Game.Shows(Game.Text(723))));
			Assert.Equal(medals - market.Price, GData.PlayerParams.GetItemCount(market.NeedItem));
			// Money grows by the Money of the row's first reward.
			Assert.Equal(money + _GAMEDATA_<uint, _REWARDDATA_>.GetData(market.Rewards[0]).Money, GData.PlayerParams.m_lMoney);
		}

		// The shop adds 5 bag places for the points of price row 8, taken from what the main screen shows.
		[Fact]
		public void BagIsExpandedWithPoints()
		{
			Game.LogIn();
			// The main screen shows paid and free points together, and the price may come out of
			// either.
			long points = GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint();
			int limit = GData.PlayerParams.m_nItemLimit;
			Game.Steps("MainScreen(Clone):ShopOnClick", "ShopWnd(Clone):OpenItemExpand", "CommonYesNoWnd(Clone):EnterClick");
			Assert.True(Game.Until(() => GData.PlayerParams.m_nItemLimit == limit + 5));
			long left = points - _PRICEDATA_.GetItemExpand();
			// The shown sum must drop by exactly price row 8's expansion price.
			Assert.True(Game.Until(() => MainScreenControll.g_Instance.m_MainPoint.text == left.ToString()));
			Assert.True(Game.Shows(string.Format(Game.Text(364), 5, GData.PlayerParams.GetALLItemLimit())));
		}

		// Buying points through the store stand-in: unpaid, so nothing is sent and the button still shows its price.
		[Fact]
		public void PaidPointsAreNotGranted()
		{
			Game.LogIn();
			long points = GData.PlayerParams.GetPoint();
			Game.Steps("MainScreen(Clone):ShopOnClick", "ShopWnd(Clone):OpenBuyPoint");
			Assert.True(Game.Shows(Game.Text(3025)));

			Game.Steps("CommonAskWnd(Clone):EnterClick");
			// The test waits for the buy button after this call before pressing it.
			MainScreenControll.g_Instance.CallLeave("BuyPoint");
			Assert.True(Game.Until(() => GameObject.Find("BuyPointBtn(Clone)") != null));
			Game.Steps("BuyPointBtn(Clone)");
			_IABDATA_ iab = GameObject.Find("BuyPointBtn(Clone)").GetComponent<BuyPointBtn>().m_IabData;
			Assert.True(Game.Shows(string.Format(Game.Text(311), iab.nPrice)));
			// Paid points are unchanged after pressing the button.
			Assert.Equal(points, GData.PlayerParams.GetPoint());
		}

		// A reputation draw adds the drawn hero and the draw animation shows its name.
		[Fact]
		public void DrawShowsTheNewHero()
		{
			Game.LogIn();
			int heroes = GData.PlayerParams.m_Heros.Count;
			long reputation = GData.PlayerParams.GetReputation();
			Game.Steps("MainScreen(Clone):DrawOnClick", "DrawWnd(Clone):FreeDraw", "02_DrawPage(Clone):OneDraw");
			Assert.True(Game.Until(() => GData.PlayerParams.m_Heros.Count == heroes + 1));
			// The new hero is taken to be the one with the highest uniqID.
			DB_HERO_DATA hero = GData.PlayerParams.m_Heros.Values.OrderBy(h => h.uniqID).Last();
			Assert.True(Game.Until(() => Game.Shows(hero.HeroData.pName)));
			// One draw costs price row 1's Reputation.
			Assert.Equal(reputation - _GAMEDATA_<uint, _PRICEDATA_>.GetData(1).Reputation, GData.PlayerParams.GetReputation());
		}

		// The day's first crystal change takes exchange row 1's points and gives its money times the server's scale (x1.0-x3.0).
		[Fact]
		public void CrystalChangeGivesMoneyForPoints()
		{
			Game.LogIn();
			int[] row = _GAMEDATA_<uint, _EXCHANGEDATA_>.GetData(1).nParam;
			long points = GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint();
			long money = GData.PlayerParams.m_lMoney;
			Game.Steps("MainScreen(Clone):ShopOnClick", "ShopWnd(Clone):OpenCrystalChange", "CrystalChange(Clone):ClickGoldFinger1", "CommonYesNoWnd(Clone):EnterClick");
			// m_cGoldFinger counts the day's changes, so 1 marks the first one as done.
			Assert.True(Game.Until(() => GData.PlayerParams.m_cGoldFinger == 1));
			long got = GData.PlayerParams.m_lMoney - money;
			// The server scale falls between x1 and x3. For example, row[1] = 1000 gives 1000 to
			// 3000 money.
			Assert.InRange(got, row[1], row[1] * 3);
			// row[0] points leave paid and free points combined.
			Assert.Equal(points - row[0], GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint());
			Assert.True(Game.Shows(string.Format(Game.Text(653), got)));
		}

		// A known card number gives its money and item once, a second time it is refused, an unknown one is refused.
		[Fact]
		public void CardNumberGivesOnce()
		{
			Game.LogIn();
			long money = GData.PlayerParams.m_lMoney;
			// Item 11 is counted because the card gives one of it.
			int tickets = GData.PlayerParams.GetItemCount(11);
			Game.Steps("MainScreen(Clone):SetOnClick", "SetWnd(Clone):InputVItemNo", "m_Input=CARD-0002", "04_VItem(Clone):OnInputVItemNo");
			// 20000 is card CARD-0002's money, shown in the note and added to the total.
			Assert.True(Game.Until(() => Game.Shows(string.Format(Game.Text(192), 20000))));
			Assert.Equal(money + 20000, GData.PlayerParams.m_lMoney);
			Assert.Equal(tickets + 1, GData.PlayerParams.GetItemCount(11));

			// The same number is sent again without changing the input.
			Game.Steps("04_VItem(Clone):GetItemClose", "04_VItem(Clone):OnInputVItemNo");
			Assert.True(Game.Until(() => Game.Shows(Game.Text(225))));
			Game.Steps("m_Input=CARD-9999", "04_VItem(Clone):OnInputVItemNo");
			Assert.True(Game.Until(() => Game.Shows(Game.Text(223))));
			// Neither refusal changed the money.
			Assert.Equal(money + 20000, GData.PlayerParams.m_lMoney);
		}

		// The screens' own checks on an account with no reputation and no medals (player3): the draw shows its message and no hero comes,
		// the exchange shows its message.
		[Fact]
		public void DrawAndExchangeWithoutEnoughAreRefused()
		{
			Game.LogIn("player3");
			int heroes = GData.PlayerParams.m_Heros.Count;
			Game.Steps("MainScreen(Clone):DrawOnClick", "DrawWnd(Clone):FreeDraw", "02_DrawPage(Clone):OneDraw");
			Assert.True(Game.Shows(Game.Text(340)));
			// Waiting gives a late server reply time to add a hero, which the next line would
			// catch.
			Game.Steps("wait:30");
			Assert.Equal(heroes, GData.PlayerParams.m_Heros.Count);

			// The draw's message is closed first, so the settings can be reached.
			Game.Steps("CommonAskWnd(Clone):EnterClick", "MainScreen(Clone):SetOnClick", "SetWnd(Clone):ItemChange", "m_CacheItemChange(Clone)", "m_ItemChangeAward(Clone):AwardClick");
			Assert.True(Game.Shows(Game.Text(2530)));
		}
	}
}
