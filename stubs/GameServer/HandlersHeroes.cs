// Game server stand-in: heroes, explore, items, shop and draw (jobs 3 to 7).
using System;
using System.Collections.Generic;
using System.Linq;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;

namespace GameServer
{
	public partial class Handlers
	{
		uint Price(uint id, string field, uint fallback)
		{
			Dictionary<string, string> row = m_World.m_Settings.Row("_PRICEDATA_", id);
			uint v = Settings.Get(row, field);
			return row == null || v == 0 ? fallback : v;
		}

		bool InTeam(Account a, long hero)
		{
			return hero != 0 && Array.IndexOf(a.m_Team, hero) >= 0;
		}

		bool Exploring(Account a, long hero)
		{
			return a.m_ExploreMaps.Values.Any(m => m.ExploreHeros != null && Array.IndexOf(m.ExploreHeros, hero) >= 0);
		}

		// ---- heroes

		void On(Session s, C2M_LockHero req)
		{
			Account a = Me(s);
			DB_HERO_DATA h;
			if (a == null || !a.m_Heros.TryGetValue(req.UniqueID, out h))
				return;
			h.SetLock(req.IsLock);
			s.Send(new M2C_LockHero() { UniqueID = req.UniqueID, IsLock = h.IsLock() });
		}

		void On(Session s, C2M_Team req)
		{
			Account a = Me(s);
			if (a == null || !a.m_Heros.ContainsKey(req.hero))
				return;
			int team = req.team;
			for (int i = 0; i < 4; i++)
				if (team * 4 + i < a.m_Team.Length && a.m_Team[team * 4 + i] == req.hero)
					a.m_Team[team * 4 + i] = 0;
			int pos = req.pos;
			if (!req.IsCancel && pos >= 1 && pos <= 4 && team * 4 + pos - 1 < a.m_Team.Length)
				a.m_Team[team * 4 + pos - 1] = req.hero;
			if (a.m_Team[0] != 0)
				a.m_lLeader = a.m_Team[0];
			s.Send(new M2C_Team() { team = (long[])a.m_Team.Clone() });
		}

		void On(Session s, C2M_Teams req)
		{
			Account a = Me(s);
			if (a == null || req.heros == null)
				return;
			int team = req.team;
			for (int i = 0; i < req.heros.Length; i++)
			{
				long hero = req.heros[i];
				int pos = req.poses != null && i < req.poses.Length ? req.poses[i] : i + 1;
				if (!a.m_Heros.ContainsKey(hero))
					continue;
				for (int j = 0; j < 4; j++)
					if (team * 4 + j < a.m_Team.Length && a.m_Team[team * 4 + j] == hero)
						a.m_Team[team * 4 + j] = 0;
				if (!req.IsCancel && pos >= 1 && pos <= 4)
					a.m_Team[team * 4 + pos - 1] = hero;
			}
			if (a.m_Team[0] != 0)
				a.m_lLeader = a.m_Team[0];
			s.Send(new M2C_Teams() { team = (long[])a.m_Team.Clone() });
		}

		void On(Session s, C2M_CombineHero req)
		{
			Account a = Me(s);
			DB_HERO_DATA eater;
			if (a == null || req.Foods == null || !a.m_Heros.TryGetValue(req.Eater, out eater))
				return;
			List<DB_HERO_DATA> foods = req.Foods.Distinct().Where(f => f != req.Eater && a.m_Heros.ContainsKey(f)).Select(f => a.m_Heros[f]).ToList();
			if (foods.Count == 0 || foods.Any(f => f.IsLock() || InTeam(a, f.uniqID) || Exploring(a, f.uniqID)))
			{
				Note(s, NOTE_REFUSED, "These heroes cannot be combined.");
				return;
			}
			long money = eater.GetNeedMoney(foods.Count);
			if (a.m_lMoney < money)
			{
				Note(s, NOTE_NOT_ENOUGH_MONEY, "Not enough money.");
				return;
			}
			a.m_lMoney -= money;
			foreach (DB_HERO_DATA f in foods)
			{
				eater.exp += f.GetCombineExp(eater.element);
				a.m_Heros.Remove(f.uniqID);
			}
			byte limit = eater.GetLevelLimit();
			while (eater.level < limit && eater.exp >= LevelExp(eater.level + 1))
				eater.level++;
			s.Send(new M2C_CombineHero() { Eater = eater, Foods = foods.Select(f => f.uniqID).ToArray(), Money = a.m_lMoney });
		}

		void On(Session s, C2M_RankUpHero req)
		{
			Account a = Me(s);
			DB_HERO_DATA eater;
			if (a == null || !a.m_Heros.TryGetValue(req.Eater, out eater))
				return;
			long[] heroIds = (req.MaterialHeros ?? new long[0]).Distinct().ToArray();
			long[] itemIds = req.MaterialItems ?? new long[0];
			List<DB_HERO_DATA> heroes = heroIds.Where(i => i != req.Eater && a.m_Heros.ContainsKey(i)).Select(i => a.m_Heros[i]).ToList();
			// the materials the hero needs: each hero id once, each item id once
			List<uint> needHeroes = eater.GetRankUpHeroMaterial();
			List<uint> needItems = eater.GetRankUpItemMaterial();
			List<uint> haveHeroes = heroes.Select(h => h.heroID).ToList();
			bool ok = heroes.Count == heroIds.Length && needHeroes.All(n => haveHeroes.Remove(n));
			List<DB_ITEM_DATA> items = itemIds.Where(i => a.m_Items.ContainsKey(i)).Select(i => a.m_Items[i]).ToList();
			ok = ok && needItems.All(n => items.Any(it => it.ItemID == n && it.Num > 0));
			ok = ok && !heroes.Any(h => h.IsLock() || InTeam(a, h.uniqID) || Exploring(a, h.uniqID));
			if (!ok)
			{
				Note(s, NOTE_REFUSED, "The materials are not right.");
				return;
			}
			long money = eater.GetRankUpNeedMoney();
			if (a.m_lMoney < money)
			{
				Note(s, NOTE_NOT_ENOUGH_MONEY, "Not enough money.");
				return;
			}
			a.m_lMoney -= money;
			foreach (DB_HERO_DATA h in heroes)
				a.m_Heros.Remove(h.uniqID);
			List<DB_ITEM_DATA> used = new List<DB_ITEM_DATA>();
			foreach (uint n in needItems)
			{
				DB_ITEM_DATA it = items.First(x => x.ItemID == n && x.Num > 0);
				it.Num--;
				if (!used.Contains(it))
					used.Add(it);
			}
			foreach (DB_ITEM_DATA it in used.Where(x => x.Num <= 0))
				a.m_Items.Remove(it.UniqID);
			eater.rank++;
			s.Send(new M2C_RankUpHero() { Eater = eater, MaterialItems = used.ToArray(), MaterialHeros = heroes.Select(h => h.uniqID).ToArray(), Money = a.m_lMoney });
		}

		void On(Session s, C2M_SellHeros req)
		{
			Account a = Me(s);
			if (a == null || req.heros == null || req.heros.Length == 0)
				return;
			List<DB_HERO_DATA> heroes = req.heros.Distinct().Where(i => a.m_Heros.ContainsKey(i)).Select(i => a.m_Heros[i]).ToList();
			if (heroes.Count != req.heros.Distinct().Count() || heroes.Any(h => h.IsLock() || InTeam(a, h.uniqID) || Exploring(a, h.uniqID)))
			{
				Note(s, NOTE_REFUSED, "A locked, teamed or exploring hero cannot be sold.");
				return;
			}
			foreach (DB_HERO_DATA h in heroes)
			{
				a.m_lMoney += h.GetSellPrice();
				a.m_Heros.Remove(h.uniqID);
			}
			s.Send(new M2C_SellHeros() { Money = a.m_lMoney, heros = heroes.Select(h => h.uniqID).ToArray() });
		}

		void On(Session s, C2M_GiftToHero req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			DB_ITEM_DATA it = a.m_Items.Values.FirstOrDefault(x => x.ItemID == req.ItemID);
			DB_HEROBOOK_DATA book;
			int count = Math.Max(1, req.Count);
			if (it == null || it.Num < count || !a.m_HeroBook.TryGetValue(req.hero, out book))
			{
				Note(s, NOTE_NOT_FOUND, "No such item or hero.");
				return;
			}
			it.Num -= count;
			if (it.Num <= 0)
				a.m_Items.Remove(it.UniqID);
			book.feeling = (short)Math.Min(short.MaxValue, book.feeling + 5 * count);
			s.Send(new M2C_GiftToHero() { UpdateItems = new DB_ITEM_DATA[] { it }, hero = req.hero, newfeeling = book.feeling });
		}

		void On(Session s, C2M_TalkToHero req)
		{
			Account a = Me(s);
			DB_HEROBOOK_DATA book;
			if (a == null || !a.m_HeroBook.TryGetValue(req.hero, out book))
				return;
			book.feeling = (short)Math.Min(short.MaxValue, book.feeling + 1);
			s.Send(new M2C_TalkToHero() { hero = req.hero, newfeeling = book.feeling, Dialog = 1 });
		}

		// ---- explore

		void On(Session s, C2M_HeroExplore req)
		{
			Account a = Me(s);
			if (a == null || req.Heros == null || req.Heros.Length == 0)
				return;
			if (a.m_ExploreMaps.ContainsKey(req.ExploreMapID) || req.Heros.Any(h => !a.m_Heros.ContainsKey(h) || Exploring(a, h)))
			{
				Note(s, NOTE_REFUSED, "These heroes cannot explore now.");
				return;
			}
			Dictionary<string, string> row = m_World.m_Settings.Row("_EXPLOREMAPDATA_", req.ExploreMapID);
			uint minutes = Settings.Get(row, "uTime");
			if (minutes == 0)
				minutes = 60;
			DB_EXPLOREMAP_DATA map = new DB_EXPLOREMAP_DATA()
			{
				ExploreID = req.ExploreMapID,
				EndTime = DateTime.Now.AddMinutes(minutes).Ticks,
				ExploreHeros = (long[])req.Heros.Clone(),
				Treasures = new DB_EXPLORETREASURE_DATA[0],
			};
			a.m_ExploreMaps.Add(map.ExploreID, map);
			s.Send(new M2C_HeroExplore() { ExploreMap = map, Heros = req.Heros.Select(h => a.m_Heros[h]).ToArray() });
		}

		/// <summary>Speeds an exploration up to its end for crystals.</summary>
		void On(Session s, C2M_AddExplore req)
		{
			Account a = Me(s);
			DB_EXPLOREMAP_DATA map;
			if (a == null || !a.m_ExploreMaps.TryGetValue(req.ExploreMapID, out map))
				return;
			long cost = Price(5, "Point", 5);
			if (!SpendPoints(a, cost))
			{
				Note(s, NOTE_NOT_ENOUGH_POINT, "Not enough crystals.");
				return;
			}
			map.EndTime = DateTime.Now.Ticks;
			s.Send(new M2C_HeroExplore() { ExploreMap = map, Heros = map.ExploreHeros.Where(h => a.m_Heros.ContainsKey(h)).Select(h => a.m_Heros[h]).ToArray() });
			s.Send(Points(a));
		}

		void On(Session s, C2M_GetExploreResult req)
		{
			Account a = Me(s);
			DB_EXPLOREMAP_DATA map;
			if (a == null || !a.m_ExploreMaps.TryGetValue(req.ExploreMapID, out map))
				return;
			if (map.EndTime > DateTime.Now.Ticks)
			{
				Note(s, NOTE_REFUSED, "The exploration is not over yet.");
				return;
			}
			a.m_ExploreMaps.Remove(map.ExploreID);
			List<DB_HERO_DATA> heroes = map.ExploreHeros.Where(h => a.m_Heros.ContainsKey(h)).Select(h => a.m_Heros[h]).ToList();
			long money = 200L * heroes.Count, reputation = 10L * heroes.Count;
			foreach (DB_HERO_DATA h in heroes)
				h.exp += 50;
			a.m_lMoney += money;
			a.m_lReputation += reputation;
			List<DB_ITEM_DATA> newItems = new List<DB_ITEM_DATA>();
			List<uint> items = m_World.ItemIds();
			if (items.Count > 0)
				newItems.Add(m_World.AddItem(a, items[(int)(map.ExploreID % items.Count)], 1));
			s.Send(new M2C_GetExploreResult()
			{
				Reputation = a.m_lReputation,
				Money = a.m_lMoney,
				NewHeros = new DB_HERO_DATA[0],
				NewItems = newItems.ToArray(),
				Heros = heroes.ToArray(),
				ExploreMapID = map.ExploreID,
				Awards = new int[] { (int)money, (int)reputation },
			});
		}

		void On(Session s, C2M_GetExploreTreasure req)
		{
			Account a = Me(s);
			DB_EXPLOREMAP_DATA map;
			if (a == null || !a.m_ExploreMaps.TryGetValue(req.ExploreMapID, out map))
				return;
			a.m_lMoney += 100;
			List<DB_EXPLORETREASURE_DATA> t = (map.Treasures ?? new DB_EXPLORETREASURE_DATA[0]).ToList();
			t.Add(new DB_EXPLORETREASURE_DATA() { NotifyID = m_World.NewUniq(), GetTime = req.TreasureGetTime, EndTime = map.EndTime });
			map.Treasures = t.ToArray();
			s.Send(new M2C_GetExploreTreasure() { Reputation = a.m_lReputation, Money = a.m_lMoney, NewHeros = new DB_HERO_DATA[0], NewItems = new DB_ITEM_DATA[0], ExploreMap = map, Award = 100 });
		}

		// ---- items

		void On(Session s, C2M_UseItem req)
		{
			Account a = Me(s);
			DB_ITEM_DATA it;
			if (a == null || !a.m_Items.TryGetValue(req.ItemUID, out it) || it.Num <= 0)
			{
				Note(s, NOTE_NOT_FOUND, "No such item.");
				return;
			}
			// what an item does is in its _ITEMDATA_ row: energy (uAP), money, crystals, bag or fence room
			Dictionary<string, string> row = m_World.m_Settings.Row("_ITEMDATA_", it.ItemID);
			uint ap = Settings.Get(row, "uAP"), money = Settings.Get(row, "uMoney"), point = Settings.Get(row, "uPoint");
			uint heroRoom = Settings.Get(row, "uHeroLimit"), itemRoom = Settings.Get(row, "uItemLimit"), friendRoom = Settings.Get(row, "uFriendLimit");
			if (ap + money + point + heroRoom + itemRoom + friendRoom == 0)
				ap = 10;
			it.Num--;
			if (it.Num <= 0)
				a.m_Items.Remove(it.UniqID);
			a.SetEnergy(Math.Min(a.Energy(), EnergyLimit(a) * 600f) + ap * 600f);
			a.m_lMoney += money;
			a.m_lFreePoints += point;
			a.m_lTotalFreePoints += point;
			a.m_nHeroLimit += (int)heroRoom;
			a.m_nItemLimit += (int)itemRoom;
			a.m_nFriendLimitEx += (int)friendRoom;
			s.Send(new M2C_UseItem()
			{
				ItemUID = req.ItemUID,
				Resource = Resources(a),
				Point = Points(a),
				HeroLimit = a.m_nHeroLimit,
				ItemLimit = a.m_nItemLimit,
				FriendLimitEx = a.m_nFriendLimitEx,
				GetItems = new DB_ITEM_DATA[] { it },
				GetHeros = new DB_HERO_DATA[0],
				nResult = 0,
			});
		}

		void On(Session s, C2M_SellItem req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			DB_ITEM_DATA it = a.m_Items.Values.FirstOrDefault(x => x.ItemID == req.ItemID);
			int count = Math.Max(1, req.Count);
			if (it == null || it.Num < count)
			{
				Note(s, NOTE_NOT_FOUND, "Not that many of the item.");
				return;
			}
			uint price = Settings.Get(m_World.m_Settings.Row("_ITEMDATA_", it.ItemID), "uSellPrice");
			a.m_lMoney += (price == 0 ? 100 : price) * count;
			it.Num -= count;
			if (it.Num <= 0)
				a.m_Items.Remove(it.UniqID);
			s.Send(new M2C_SellItem() { UpdateItems = new DB_ITEM_DATA[] { it } });
			s.Send(Resources(a));
		}

		void On(Session s, C2M_ItemChange req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			// a _MARKETDATA_ row: give nNeed of uNeedItem, get uMoney / uItem
			Dictionary<string, string> row = m_World.m_Settings.Row("_MARKETDATA_", req.MarketID);
			uint needItem = Settings.Get(row, "uNeedItem");
			int need = (int)Math.Max(1u, Settings.Get(row, "nNeed"));
			DB_ITEM_DATA it = a.m_Items.Values.FirstOrDefault(x => (needItem == 0 || x.ItemID == needItem) && x.Num >= need);
			if (row == null || it == null)
			{
				Note(s, NOTE_NOT_FOUND, "Nothing to exchange.");
				return;
			}
			it.Num -= need;
			if (it.Num <= 0)
				a.m_Items.Remove(it.UniqID);
			int money = (int)Settings.Get(row, "uMoney");
			uint getItem = Settings.Get(row, "uItem");
			a.m_lMoney += money;
			List<DB_ITEM_DATA> got = new List<DB_ITEM_DATA>();
			if (getItem != 0)
			{
				DB_ITEM_DATA n = new DB_ITEM_DATA() { ItemID = getItem, Num = 1, UniqID = m_World.NewUniq() };
				a.m_Items.Add(n.UniqID, n);
				got.Add(n);
			}
			s.Send(new M2C_ItemChange() { MarketID = req.MarketID, DelItem = it, Money = money, Item = got.ToArray(), Hero = new DB_HERO_DATA[0] });
		}

		void On(Session s, C2M_UpdateItemChange req)
		{
			s.Send(new M2C_UpdateItemChange() { ItemChanges = new uint[0] });
		}

		void On(Session s, C2M_RefreshItemList req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			s.Send(new M2C_RefreshItemList() { itemList = a.m_Items.Values.ToArray() });
		}

		void On(Session s, C2M_ItemExpand req)
		{
			Expand(s, 0);
		}

		void On(Session s, C2M_FriendExpand req)
		{
			Expand(s, 1);
		}

		/// <summary>Bag (0) or friend list (1) room bought with crystals (price rows 302 / 303).</summary>
		void Expand(Session s, int what)
		{
			Account a = Me(s);
			if (a == null)
				return;
			long cost = Price(what == 0 ? 302u : 303u, "Point", 10);
			int add = 5;
			if (!SpendPoints(a, cost))
			{
				Note(s, NOTE_NOT_ENOUGH_POINT, "Not enough crystals.");
				return;
			}
			if (what == 0)
			{
				a.m_nItemLimit += add;
				s.Send(new M2C_ItemExpand() { lPoint = a.m_lPoints + a.m_lFreePoints, nLimitAdd = add });
			}
			else
			{
				a.m_nFriendLimitEx += add;
				s.Send(new M2C_FriendExpand() { lPoint = a.m_lPoints + a.m_lFreePoints, nLimitAdd = add });
			}
			s.Send(Points(a));
		}

		// ---- shop

		void On(Session s, C2M_GetItemShop req)
		{
			s.Send(new M2C_GetItemShop() { ItemShops = m_World.m_ItemShop.ToArray(), NextTime = DateTime.Today.AddDays(1).Ticks });
		}

		void On(Session s, C2M_BuyItemShop req)
		{
			Account a = Me(s);
			DB_SHOP_DATA shop = m_World.m_ItemShop.FirstOrDefault(x => x.UID == req.ItemShopUID);
			if (a == null || shop == null || shop.SellCount <= 0)
			{
				Note(s, NOTE_NOT_FOUND, "Sold out.");
				return;
			}
			if (a.m_lMoney < shop.NeedMoney || a.m_lReputation < shop.NeedReputation || a.m_lPoints + a.m_lFreePoints < shop.NeedPoint)
			{
				Note(s, shop.NeedPoint > 0 ? NOTE_NOT_ENOUGH_POINT : NOTE_NOT_ENOUGH_MONEY, "Not enough to buy it.");
				return;
			}
			a.m_lMoney -= shop.NeedMoney;
			a.m_lReputation -= shop.NeedReputation;
			SpendPoints(a, shop.NeedPoint);
			shop.SellCount--;
			List<DB_ITEM_DATA> items = new List<DB_ITEM_DATA>();
			List<DB_HERO_DATA> heroes = new List<DB_HERO_DATA>();
			if (shop.GetItem != null && shop.GetItem.ItemID != 0)
				items.Add(m_World.AddItem(a, shop.GetItem.ItemID, Math.Max(1, shop.GetItem.Num)));
			if (shop.GetHero != null && shop.GetHero.heroID != 0)
				heroes.Add(m_World.AddHero(a, shop.GetHero.heroID, 1));
			s.Send(new M2C_BuyItemShop() { Resource = Resources(a), Points = Points(a), Items = items.ToArray(), Heros = heroes.ToArray(), ShopData = shop });
		}

		void On(Session s, C2M_CrystalChange req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			int times = Math.Max(1, req.nConTimes);
			long cost = Price(6, "Point", 5) * times;
			if (!SpendPoints(a, cost))
			{
				Note(s, NOTE_NOT_ENOUGH_POINT, "Not enough crystals.");
				return;
			}
			long get = 1000L * a.m_cLevel * times;
			a.m_lMoney += get;
			s.Send(new M2C_CrystalChange() { Points = Points(a), Resources = Resources(a), nNewIndex = (byte)req.nIndex, lUpdateTime = DateTime.Now.Ticks, pMessage = string.Empty, nScale = 1, lGetMoney = get });
		}

		/// <summary>Card numbers the stand-in knows: each gives its award once.</summary>
		static readonly Dictionary<string, int> s_CardNumbers = new Dictionary<string, int>() { { "CARD-0001", 10000 }, { "CARD-0002", 20000 } };
		readonly HashSet<string> m_UsedCards = new HashSet<string>();

		void On(Session s, C2M_GetVItemForCardNo req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			string no = (req.pCardno ?? string.Empty).Trim().ToUpperInvariant();
			int money;
			if (!s_CardNumbers.TryGetValue(no, out money) || m_UsedCards.Contains(a.InviteId + no))
			{
				Note(s, NOTE_NOT_FOUND, "Unknown card number.");
				return;
			}
			m_UsedCards.Add(a.InviteId + no);
			a.m_lMoney += money;
			s.Send(new M2C_GetVItemForCardNo() { Money = money, Hero = new DB_HERO_DATA(), Items = new DB_ITEM_DATA[0] });
		}

		/// <summary>Real-money purchases are not handled here: nothing is paid, nothing granted.</summary>
		void On(Session s, C2M_InAppBilling req)
		{
			Note(s, NOTE_REFUSED, "The purchase was not paid.");
		}

		void On(Session s, C2M_CheckIfPurchaseFinishedForCN req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			s.Send(new M2C_CheckIfPurchaseFinishedForCN() { pointData = Points(a), pDeposited = new string[0], lVipTime = 0 });
		}

		// ---- draw

		void On(Session s, C2M_DrawCard req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			// 2/3: reputation draw once/ten times (price rows 1/2), 4/5 and the rest: crystal draw once/ten times (rows 3/4)
			bool ten = req.DrawType == 3 || req.DrawType == 5 || req.DrawType == 8 || req.DrawType == 11;
			bool reputation = req.DrawType == 2 || req.DrawType == 3;
			int count = ten ? 10 : 1;
			if (a.m_Heros.Count + count > a.m_nHeroLimit)
			{
				Note(s, NOTE_FULL, "The hero fence is full.");
				return;
			}
			if (!req.IsUseItem)
			{
				if (reputation)
				{
					long cost = Price(ten ? 2u : 1u, "Reputation", ten ? 90u : 10u);
					if (a.m_lReputation < cost)
					{
						Note(s, NOTE_NOT_ENOUGH_MONEY, "Not enough reputation.");
						return;
					}
					a.m_lReputation -= cost;
				}
				else if (!SpendPoints(a, Price(ten ? 4u : 3u, "Point", ten ? 270u : 30u)))
				{
					Note(s, NOTE_NOT_ENOUGH_POINT, "Not enough crystals.");
					return;
				}
			}
			List<uint> ids = m_World.HeroIds();
			List<DB_HERO_DATA> drawn = new List<DB_HERO_DATA>();
			for (int i = 0; i < count; i++)
				drawn.Add(m_World.AddHero(a, ids[m_World.m_Random.Next(ids.Count)], 1));
			s.Send(new M2C_DrawCard() { heros = drawn.ToArray(), DrawItems = new DB_ITEM_DATA[0], DrawType = req.DrawType });
		}

		void On(Session s, C2M_TutorialDraw req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			List<uint> ids = m_World.HeroIds();
			DB_HERO_DATA h = m_World.AddHero(a, ids[ids.Count - 1], 1);
			h.flag |= DB_HERO_DATA.FLAG_TUTORIALDRAW;
			s.Send(new M2C_DrawCard() { heros = new DB_HERO_DATA[] { h }, DrawItems = new DB_ITEM_DATA[0], DrawType = 4 });
		}

		void On(Session s, C2M_FinishTutorial req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			a.m_uFlag |= World.FLAG_TUTORIAL;
			List<uint> points = m_World.PointIds();
			if (points.Count > 0 && !a.m_Map.Contains(points[0]))
				a.m_Map.Add(points[0]);
			s.Send(new M2C_FinishTutorial() { heros = a.m_Heros.Values.ToArray(), resources = Resources(a), map = a.m_Map.ToArray(), point_record = a.m_PointRecords.Values.ToArray(), herobooks = a.m_HeroBook.Values.ToArray() });
		}
	}
}
