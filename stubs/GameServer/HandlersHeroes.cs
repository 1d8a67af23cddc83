// Game server stand-in: heroes, explore, items, shop and draw.
using System;
using System.Collections.Generic;
using System.Linq;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using ITEMTYPE = TELRELIN.GameData._ITEMDATA_.ITEMTYPE;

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
			int[] curve = Settings.GetArray(m_World.m_Settings.Row("_EXPDATA_", 2), "lExp");   // the heroes' curve (_EXPDATA_.g_HeroExp)
			while (eater.level < limit && eater.level < curve.Length && eater.exp >= curve[eater.level])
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
			ok = ok && !heroes.Any(h => h.IsLock() || InTeam(a, h.uniqID) || Exploring(a, h.uniqID)) && eater.HeroData != null && eater.rank < eater.HeroData.cMaxRank;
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
			// only a feeling item is a gift: uParam2[i] feeling each for its favourite hero uParam1[i] (uParam2[0] if
			// fewer), 1 for any other hero, as the gift question shows
			Dictionary<string, string> row = m_World.m_Settings.Row("_ITEMDATA_", it.ItemID);
			if (Settings.Get(row, "cType") != (uint)ITEMTYPE.ITEM_FEELING)
			{
				Note(s, NOTE_REFUSED, "Only a gift item can be given to a hero.");
				return;
			}
			int[] fav = Settings.GetArray(row, "uParam1"), add = Settings.GetArray(row, "uParam2");
			int i = Array.IndexOf(fav, (int)req.hero), each = i < 0 || add.Length == 0 ? 1 : add[add.Length >= fav.Length ? i : 0];
			it.Num -= count;
			if (it.Num <= 0)
				a.m_Items.Remove(it.UniqID);
			book.feeling = (short)Math.Min(short.MaxValue, book.feeling + each * count);
			s.Send(new M2C_GiftToHero() { UpdateItems = new DB_ITEM_DATA[] { it }, hero = req.hero, newfeeling = book.feeling });
		}

		void On(Session s, C2M_TalkToHero req)
		{
			Account a = Me(s);
			DB_HEROBOOK_DATA book;
			if (a == null || !a.m_HeroBook.TryGetValue(req.hero, out book))
				return;
			// a talk costs nParam[0] energy and adds nParam[1] feeling (_PRICEDATA_ row 5, as HeroDetail asks)
			int[] p = Settings.GetArray(m_World.m_Settings.Row("_PRICEDATA_", 5), "nParam");
			if (!SpendEnergy(a, p.Length > 0 ? p[0] : 0))
			{
				Note(s, NOTE_NOT_ENOUGH_ENERGY, "Not enough energy.");
				return;
			}
			book.feeling = (short)Math.Min(short.MaxValue, book.feeling + (p.Length > 1 ? p[1] : 0));
			// the hero says its talk lines (_FDIALOGDATA_ pDialog) in turn as its feeling grows
			Dictionary<string, string> row = m_World.m_Settings.Row("_FDIALOGDATA_", req.hero);
			string lines;
			int count = row != null && row.TryGetValue("pDialog", out lines) ? lines.Split('|').Length : 1;
			s.Send(Resources(a));
			s.Send(new M2C_TalkToHero() { hero = req.hero, newfeeling = book.feeling, Dialog = book.feeling % count });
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
			// ExploreTime hours, 10% off for each hero after the first (at most 50%), as the explore tip shows
			long seconds = Math.Max(1u, Settings.Get(row, "ExploreTime")) * 3600L;
			seconds -= seconds * (req.Heros.Length >= 5 ? 50 : (req.Heros.Length - 1) * 10) / 100;
			DB_EXPLOREMAP_DATA map = new DB_EXPLOREMAP_DATA()
			{
				ExploreID = req.ExploreMapID,
				EndTime = DateTime.Now.AddSeconds(seconds).Ticks,
				ExploreHeros = (long[])req.Heros.Clone(),
				Treasures = new DB_EXPLORETREASURE_DATA[0],
			};
			a.m_ExploreMaps.Add(map.ExploreID, map);
			s.Send(new M2C_HeroExplore() { ExploreMap = map, Heros = req.Heros.Select(h => a.m_Heros[h]).ToArray() });
		}

		/// <summary>Finishes an exploration at once for points: the result comes straight away.</summary>
		void On(Session s, C2M_AddExplore req)
		{
			Account a = Me(s);
			DB_EXPLOREMAP_DATA map;
			if (a == null || !a.m_ExploreMaps.TryGetValue(req.ExploreMapID, out map))
				return;
			// uQuickPoint less 10 for each hour gone, as the explore window asks
			Dictionary<string, string> row = m_World.m_Settings.Row("_EXPLOREMAPDATA_", req.ExploreMapID);
			long cost = Settings.Get(row, "uQuickPoint") - (Settings.Get(row, "ExploreTime") - new TimeSpan(map.EndTime - DateTime.Now.Ticks).Hours - 1) * 10L;
			if (!SpendPoints(a, Math.Max(0, cost)))
			{
				Note(s, NOTE_NOT_ENOUGH_POINT, "Not enough points.");
				return;
			}
			map.EndTime = DateTime.Now.Ticks;
			s.Send(Points(a));
			s.Send(ExploreResult(a, map));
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
			s.Send(ExploreResult(a, map));
		}

		/// <summary>Ends an exploration: one award a hour of the map (at most 5), award indices taken in turn from the map's id.</summary>
		M2C_GetExploreResult ExploreResult(Account a, DB_EXPLOREMAP_DATA map)
		{
			a.m_ExploreMaps.Remove(map.ExploreID);
			int hours = (int)Math.Min(5u, Math.Max(1u, Settings.Get(m_World.m_Settings.Row("_EXPLOREMAPDATA_", map.ExploreID), "ExploreTime")));
			int kinds = Math.Max(1, Settings.GetArray(m_World.m_Settings.Row("_EXPLOREDATA_", 1), "nProbs").Length);
			List<DB_ITEM_DATA> items = new List<DB_ITEM_DATA>();
			List<DB_HERO_DATA> heroes = new List<DB_HERO_DATA>();
			int[] awards = Enumerable.Range(0, hours).Select(k => (int)((map.ExploreID + k) % kinds)).ToArray();
			foreach (int award in awards)
				GiveExploreAward(a, award, items, heroes);
			return new M2C_GetExploreResult()
			{
				Reputation = a.m_lReputation,
				Money = a.m_lMoney,
				NewHeros = heroes.ToArray(),
				NewItems = items.ToArray(),
				Heros = map.ExploreHeros.Where(h => a.m_Heros.ContainsKey(h)).Select(h => a.m_Heros[h]).ToArray(),
				ExploreMapID = map.ExploreID,
				Awards = awards,
			};
		}

		/// <summary>Gives award `award` of _EXPLOREDATA_ (a row a kind: 1 reputation, 2 money, 3 item id, 4 hero id with 5 its rank;
		/// nProbs[award] the amount or id), the first kind that has it, as the explore window shows it.</summary>
		void GiveExploreAward(Account a, int award, List<DB_ITEM_DATA> items, List<DB_HERO_DATA> heroes)
		{
			Func<uint, int> col = kind =>
			{
				int[] p = Settings.GetArray(m_World.m_Settings.Row("_EXPLOREDATA_", kind), "nProbs");
				return award < p.Length ? p[award] : 0;
			};
			if (col(1) != 0)
				a.m_lReputation += col(1);
			else if (col(2) != 0)
				a.m_lMoney += col(2);
			else if (col(3) != 0)
				items.Add(m_World.AddItem(a, (uint)col(3), 1));
			else if (col(4) != 0)
			{
				DB_HERO_DATA h = m_World.AddHero(a, (uint)col(4), 1);
				h.rank = Math.Max(1, col(5));
				heroes.Add(h);
			}
		}

		void On(Session s, C2M_GetExploreTreasure req)
		{
			Account a = Me(s);
			DB_EXPLOREMAP_DATA map;
			if (a == null || !a.m_ExploreMaps.TryGetValue(req.ExploreMapID, out map))
				return;
			List<DB_EXPLORETREASURE_DATA> t = (map.Treasures ?? new DB_EXPLORETREASURE_DATA[0]).ToList();
			if (t.Any(x => x.GetTime == req.TreasureGetTime))
				return;	// taken already
			t.Add(new DB_EXPLORETREASURE_DATA() { NotifyID = m_World.NewUniq(), GetTime = req.TreasureGetTime, EndTime = map.EndTime });
			map.Treasures = t.ToArray();
			// a treasure is one award of the explore table, in turn by the treasures taken
			int award = (int)((map.ExploreID + t.Count) % Math.Max(1, Settings.GetArray(m_World.m_Settings.Row("_EXPLOREDATA_", 1), "nProbs").Length));
			List<DB_ITEM_DATA> items = new List<DB_ITEM_DATA>();
			List<DB_HERO_DATA> heroes = new List<DB_HERO_DATA>();
			GiveExploreAward(a, award, items, heroes);
			s.Send(new M2C_GetExploreTreasure() { Reputation = a.m_lReputation, Money = a.m_lMoney, NewHeros = heroes.ToArray(), NewItems = items.ToArray(), ExploreMap = map, Award = award });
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
			// what an item does is in its _ITEMDATA_ row: cType (ITEMTYPE) and the amounts or ids of uParam1
			Dictionary<string, string> row = m_World.m_Settings.Row("_ITEMDATA_", it.ItemID);
			uint type = Settings.Get(row, "cType");
			int[] param = Settings.GetArray(row, "uParam1");
			int amount = param.Length > 0 ? param[0] : 5;
			List<DB_ITEM_DATA> got = new List<DB_ITEM_DATA>() { it };
			List<DB_HERO_DATA> heroes = new List<DB_HERO_DATA>();
			switch ((ITEMTYPE)type)
			{
				case ITEMTYPE.ITEM_POINT: a.Gain(0, 0, amount); break;
				case ITEMTYPE.ITEM_ENERGY: a.SetEnergy(Math.Min(a.Energy(), EnergyLimit(a) * 600f) + amount * 600f); break;
				case ITEMTYPE.ITEM_CREDIT: a.m_lReputation += amount; break;
				case ITEMTYPE.ITEM_CRYSTAL: a.m_lMoney += amount; break;
				case ITEMTYPE.ITEM_HEROPLACE: a.m_nHeroLimit += amount; break;
				case ITEMTYPE.ITEM_ITEMPLACE: a.m_nItemLimit += amount; break;
				case ITEMTYPE.ITEM_FRIENDPLACE: a.m_nFriendLimitEx += amount; break;
				case ITEMTYPE.ITEM_TRESURE: a.m_lMoney += 1000; break;
				case ITEMTYPE.ITEM_GETTASKID: got.AddRange(param.Select(id => m_World.AddItem(a, (uint)id, 1))); break;
				case ITEMTYPE.ITEM_FORHERO: heroes.AddRange(param.Select(id => m_World.AddHero(a, (uint)id, 1))); break;
				default:
					Note(s, NOTE_REFUSED, "This item cannot be used.");
					return;
			}
			it.Num--;
			if (it.Num <= 0)
				a.m_Items.Remove(it.UniqID);
			s.Send(new M2C_UseItem()
			{
				ItemUID = req.ItemUID,
				Resource = Resources(a),
				Point = Points(a),
				HeroLimit = a.m_nHeroLimit,
				ItemLimit = a.m_nItemLimit,
				FriendLimitEx = a.m_nFriendLimitEx,
				GetItems = got.ToArray(),
				GetHeros = heroes.ToArray(),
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
			// an item sells for nPriceRate * 100 money each (as ItemListControl shows)
			a.m_lMoney += Settings.Get(m_World.m_Settings.Row("_ITEMDATA_", it.ItemID), "nPriceRate") * 100L * count;
			it.Num -= count;
			if (it.Num <= 0)
				a.m_Items.Remove(it.UniqID);
			s.Send(new M2C_SellItem() { UpdateItems = new DB_ITEM_DATA[] { it } });
			s.Send(Resources(a));
		}

		/// <summary>Exchanges done, "invite id:market id": what C2M_UpdateItemChange reports and the *_ONCE rows refuse twice.</summary>
		readonly HashSet<string> m_Exchanged = new HashSet<string>();

		void On(Session s, C2M_ItemChange req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			// a _MARKETDATA_ row: give Price of NeedItem, get the _REWARDDATA_ rows of Rewards
			Dictionary<string, string> row = m_World.m_Settings.Row("_MARKETDATA_", req.MarketID);
			uint needItem = Settings.Get(row, "NeedItem");
			int price = (int)Settings.Get(row, "Price");
			string type;
			bool once = row != null && row.TryGetValue("Type", out type) && type.EndsWith("ONCE");
			string key = a.InviteId + ":" + req.MarketID;
			DB_ITEM_DATA it = a.m_Items.Values.FirstOrDefault(x => x.ItemID == needItem && x.Num >= price);
			if (row == null || it == null || once && m_Exchanged.Contains(key))
			{
				Note(s, NOTE_NOT_FOUND, "Nothing to exchange.");
				return;
			}
			it.Num -= price;
			if (it.Num <= 0)
				a.m_Items.Remove(it.UniqID);
			m_Exchanged.Add(key);
			M2C_ItemChange reply = new M2C_ItemChange() { MarketID = req.MarketID, DelItem = it };
			List<DB_ITEM_DATA> items = new List<DB_ITEM_DATA>();
			List<DB_HERO_DATA> heroes = new List<DB_HERO_DATA>();
			foreach (int id in Settings.GetArray(row, "Rewards"))
			{
				Dictionary<string, string> r = m_World.m_Settings.Row("_REWARDDATA_", (uint)id);
				reply.Money += (int)Settings.Get(r, "Money");
				reply.Reputation += Settings.Get(r, "Reputation");
				reply.FreePoint += Settings.Get(r, "Point");
				reply.AP += Settings.Get(r, "AP");
				reply.Exp += Settings.Get(r, "Exp");
				if (Settings.Get(r, "Item") != 0)
				{
					// a new stack: the client adds the items it does not hold yet
					DB_ITEM_DATA n = new DB_ITEM_DATA() { ItemID = Settings.Get(r, "Item"), Num = 1, UniqID = m_World.NewUniq() };
					a.m_Items.Add(n.UniqID, n);
					items.Add(n);
				}
				if (Settings.Get(r, "Hero") != 0)
				{
					DB_HERO_DATA h = m_World.AddHero(a, Settings.Get(r, "Hero"), (byte)Math.Max(1u, Settings.Get(r, "HeroLevel")));
					h.rank = (int)Math.Max((uint)h.rank, Settings.Get(r, "HeroRank"));
					heroes.Add(h);
				}
			}
			a.Gain(reply.Money, reply.Reputation, reply.FreePoint);
			AddExp(a, reply.Exp);
			a.SetEnergy(Math.Min(a.Energy(), EnergyLimit(a) * 600f) + reply.AP * 600f);
			reply.Item = items.ToArray();
			reply.Hero = heroes.ToArray();
			s.Send(reply);
		}

		void On(Session s, C2M_UpdateItemChange req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			string prefix = a.InviteId + ":";
			s.Send(new M2C_UpdateItemChange() { ItemChanges = m_Exchanged.Where(k => k.StartsWith(prefix)).Select(k => uint.Parse(k.Substring(prefix.Length))).ToArray() });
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

		/// <summary>nParam[index] of a _PRICEDATA_ row (the last one repeats), or the fallback.</summary>
		int PriceParam(uint id, int index, int fallback)
		{
			int[] p = Settings.GetArray(m_World.m_Settings.Row("_PRICEDATA_", id), "nParam");
			return p.Length == 0 ? fallback : p[Math.Min(index, p.Length - 1)];
		}

		/// <summary>Bag (0) or friend list (1) room bought with crystals: price rows 8 / 9, up to the limits of rows 302 / 303.</summary>
		void Expand(Session s, int what)
		{
			Account a = Me(s);
			if (a == null)
				return;
			long cost = PriceParam(what == 0 ? 8u : 9u, 0, 5);
			int add = 5;
			if ((what == 0 ? a.m_nItemLimit : a.m_nFriendLimitEx) >= PriceParam(what == 0 ? 302u : 303u, 0, int.MaxValue))
			{
				Note(s, NOTE_REFUSED, "The room is at its limit.");
				return;
			}
			if (!SpendPoints(a, cost))
			{
				Note(s, NOTE_NOT_ENOUGH_POINT, "Not enough crystals.");
				return;
			}
			// lPoint: the crystals spent (the client takes them off its own count)
			if (what == 0)
			{
				a.m_nItemLimit += add;
				s.Send(new M2C_ItemExpand() { lPoint = cost, nLimitAdd = add });
			}
			else
			{
				a.m_nFriendLimitEx += add;
				s.Send(new M2C_FriendExpand() { lPoint = cost, nLimitAdd = add });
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

		/// <summary>The crystal change's own luck (its scale), so that changes do not shift what the world's random gives elsewhere.</summary>
		readonly Random m_ChangeLuck = new Random(5);

		/// <summary>Crystal change: exchange row i (nParam[0] crystals for nParam[1] money times a scale of x1.0-x3.0) is the day's
		/// i-th change, done in order; nConTimes does that many from the next one; nIndex 6 starts the day's changes over for price row 14.</summary>
		void On(Session s, C2M_CrystalChange req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			int done = a.m_GoldFingerTime.Date == DateTime.Today ? a.m_cGoldFinger : 0;
			long cost = 0, money = 0;
			int times = req.nIndex == 6 ? 0 : Math.Max(1, req.nConTimes);
			if (req.nIndex == 6)
				cost = PriceParam(14, 0, 10);
			else if ((req.nConTimes > 0 ? done + 1 : req.nIndex) != done + 1 || done + times > 5)
			{
				Note(s, NOTE_ALREADY, "That change was done today.");
				return;
			}
			for (int i = done + 1; i <= done + times; i++)
			{
				int[] p = Settings.GetArray(m_World.m_Settings.Row("_EXCHANGEDATA_", (uint)i), "nParam");
				if (p.Length < 2)
				{
					Note(s, NOTE_NOT_FOUND, "No such change.");
					return;
				}
				cost += p[0];
				money += p[1];
			}
			if (!SpendPoints(a, cost))
			{
				Note(s, NOTE_NOT_ENOUGH_POINT, "Not enough crystals.");
				return;
			}
			int scale = times == 0 ? 0 : 10 + m_ChangeLuck.Next(21);
			long get = money * scale / 10;
			a.m_lMoney += get;
			a.m_cGoldFinger = (byte)(done + times);
			a.m_GoldFingerTime = DateTime.Now;
			s.Send(new M2C_CrystalChange() { Points = Points(a), Resources = Resources(a), nNewIndex = a.m_cGoldFinger, lUpdateTime = a.m_GoldFingerTime.Ticks, pMessage = string.Empty, nScale = scale, lGetMoney = get });
		}

		/// <summary>Card numbers the stand-in knows: each gives its money and item once to an account.</summary>
		static readonly Dictionary<string, (int money, uint item)> s_CardNumbers = new Dictionary<string, (int, uint)>() { { "CARD-0001", (10000, 1u) }, { "CARD-0002", (20000, 11u) } };
		readonly HashSet<string> m_UsedCards = new HashSet<string>();

		void On(Session s, C2M_GetVItemForCardNo req)
		{
			Account a = Me(s);
			if (a == null)
				return;
			string no = (req.pCardno ?? string.Empty).Trim().ToUpperInvariant();
			(int money, uint item) card;
			if (!s_CardNumbers.TryGetValue(no, out card))
			{
				Note(s, NOTE_NOT_FOUND, "Unknown card number.");
				return;
			}
			if (!m_UsedCards.Add(a.InviteId + no))
			{
				Note(s, NOTE_ALREADY, "This card number was used.");
				return;
			}
			a.m_lMoney += card.money;
			DB_ITEM_DATA got = m_World.AddItem(a, card.item, 1);
			s.Send(new M2C_GetVItemForCardNo() { Money = card.money, Hero = new DB_HERO_DATA(), Items = new DB_ITEM_DATA[] { got } });
			// the reply's handler does not add items: the bag is refreshed with the new one
			s.Send(new M2C_RefreshItemList() { itemList = new DB_ITEM_DATA[] { got } });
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

		/// <summary>The draw's own luck, so that draws do not shift what the world's random gives elsewhere.</summary>
		readonly Random m_DrawRandom = new Random(11);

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
				drawn.Add(m_World.AddHero(a, ids[m_DrawRandom.Next(ids.Count)], 1));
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
			// the first tutorial and the new home's end (its invite code step waits for eFLAG_TUTORIAL_2; a refused code keeps it open)
			if (!string.IsNullOrEmpty(req.pInvite) && !TakeInviteCode(s, a, req.pInvite))
				return;
			a.m_uFlag |= World.FLAG_TUTORIAL | (uint)M2G_Login.EnumFlag.eFLAG_TUTORIAL_2;
			List<uint> points = m_World.PointIds();
			if (points.Count > 0 && !a.m_Map.Contains(points[0]))
				a.m_Map.Add(points[0]);
			s.Send(new M2C_FinishTutorial() { heros = a.m_Heros.Values.ToArray(), resources = Resources(a), map = Map(a), point_record = a.m_PointRecords.Values.ToArray(), herobooks = a.m_HeroBook.Values.ToArray() });
			s.Send(new M2C_ModifyFlag() { flag = a.m_uFlag });
		}
	}
}
