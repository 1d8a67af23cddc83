using System.IO;
using System.Xml;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

namespace Game.Tests
{
	/// <summary>
	/// Tests in one xUnit collection never run in parallel, so they can share the loaded game data
	/// and the fixture's world.
	/// </summary>
	[Collection("game")]
	public class BattleTests
	{
		static BattleAI NewBattle(uint point, int seed)
		{
			// The tables must be loaded from setting.xml before any GetData call below.
			using (XmlTextReader reader = new XmlTextReader(Path.Combine(GameServer.Server.FindSettingDir(), "setting.xml")))
				_GAMEDATA_.LoadData(reader);
			_POINTDATA_ pointData = _GAMEDATA_<uint, _POINTDATA_>.GetData(point);
			M2C_CreateBattle battle = new M2C_CreateBattle()
			{
				point = point,
				seed = seed,
				reborn_ticket = new short[0],
				heros = new DB_HERO_DATA[]
				{
					new DB_HERO_DATA() { heroID = 1001, uniqID = 1, type = 1, element = 1, rank = 3, level = 20 },
					new DB_HERO_DATA() { heroID = 1002, uniqID = 2, type = 2, element = 2, rank = 3, level = 20 },
					new DB_HERO_DATA() { heroID = 1003, uniqID = 3, type = 3, element = 3, rank = 3, level = 20 },
				},
			};
			// The vestige is looked up by the point's uGroup, so the point and its group must both
			// be in the settings.
			return BattleAI.CreateBattle(_GAMEDATA_<uint, _VESTIGESDATA_>.GetData(pointData.uGroup), pointData, battle);
		}

		// Links single runes as BattleWnd's board does (one order, then ExecuteMain until it waits) until someone wins.
		static BattleAI.Winner Play(BattleAI ai, ref long enemyDamage)
		{
			// A battle is capped at 400 orders, so one that never ends fails the winner assertion
			// instead of hanging.
			for (int n = 0; n < 400 && ai.GetWinnder() == BattleAI.Winner.None; n++)
			{
				bool loaded = false;
				// Single cells are tried as the masks 1, 2, 4 and so on up to 256, and the first
				// one LoadOrder accepts is used. If none is accepted, the test fails.
				for (int cell = 0; cell < 9 && !loaded; cell++)
					loaded = ai.LoadOrder((short)(1 << cell));
				Assert.True(loaded);
				while (ai.ExecuteMain())
					foreach (BattleAI.ActionResult ar in ai.m_ActionResules)
						if (ar is BattleAI.HPResult hp && hp.owner >= 3 && hp.delta < 0)
							enemyDamage -= hp.delta;
			}
			return ai.GetWinnder();
		}

		// A battle from M2C_CreateBattle plays to a winner; the heroes' links damage the enemies,
		// and the same seed and orders give the same battle.
		[Fact]
		public void BattlePlaysToAWinnerAndReplaysTheSame()
		{
			long damage = 0;
			BattleAI ai = NewBattle(10001, 1234);
			Assert.True(ai.m_HerosMaxHP > 0 && ai.m_HerosHP == ai.m_HerosMaxHP);
			BattleAI.Winner winner = Play(ai, ref damage);
			Assert.NotEqual(BattleAI.Winner.None, winner);
			Assert.True(damage > 0);

			BattleAI replay = NewBattle(10001, 1234);
			// The replay gets the whole order list at once. With the same seed it must end with
			// the same winner and the same hero HP.
			replay.LoadOrder(ai.Orders);
			Assert.Equal(winner, replay.GetWinnder());
			Assert.Equal(ai.m_HerosHP, replay.m_HerosHP);
		}

		// Drops: a killed monster leaves the hero of its own id (Tower Floor 3: the Exp Slimes 3000 and the boss Big Exp Slime
		// 4000 are heroes too, the Slime 1 is none), so every won battle's drop is one of its monsters, and the boss always drops.
		// The heroes (with their skills, as the server sends them) cast when ready, as a hero card pressed in BattleWnd, else link
		// a rune: a boss's shields need both.
		[Fact]
		public void KilledMonstersDropTheirOwnHeroesAndTheBossAlways()
		{
			using (XmlTextReader reader = new XmlTextReader(Path.Combine(GameServer.Server.FindSettingDir(), "setting.xml")))
				_GAMEDATA_.LoadData(reader);
			_POINTDATA_ point = _GAMEDATA_<uint, _POINTDATA_>.GetData(1013);
			for (int seed = 1; seed <= 5; seed++)
			{
				DB_HERO_DATA[] heros = new uint[] { 1001, 1002, 1003 }.Select(id => _GAMEDATA_<uint, _HERODATA_>.GetData(id)).Select(h => new DB_HERO_DATA()
					{ heroID = h.id, uniqID = h.id, type = h.cType, element = h.cElement, rank = 3, level = 20, skill = h.uSkill }).ToArray();
				BattleAI ai = BattleAI.CreateBattle(_GAMEDATA_<uint, _VESTIGESDATA_>.GetData(point.uGroup), point,
					new M2C_CreateBattle() { point = point.id, seed = seed, reborn_ticket = new short[0], heros = heros });
				for (int n = 0; n < 400 && ai.GetWinnder() == BattleAI.Winner.None; n++)
				{
					bool loaded = false;
					for (int i = 0; i < 3 && !loaded; i++)
						loaded = ai.LoadOrder((short)~i);
					for (int cell = 0; cell < 9 && !loaded; cell++)
						loaded = ai.LoadOrder((short)(1 << cell));
					Assert.True(loaded);
					while (ai.ExecuteMain()) { }
				}
				Assert.Equal(BattleAI.Winner.Hero, ai.GetWinnder());
				Assert.All(ai.m_Drops, d => Assert.Contains(d.herodata.id, point.uMonster.Concat(point.uBoss)));
				// Exactly one drop may be the boss 4000 at rank 3, in each of the five seeds.
				Assert.Single(ai.m_Drops, d => d.herodata.id == 4000 && d.rank == 3);
			}
		}
	}
}
