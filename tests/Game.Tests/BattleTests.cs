using System.IO;
using System.Xml;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

namespace Game.Tests
{
	[Collection("game")]
	public class BattleTests
	{
		static BattleAI NewBattle(uint point, int seed)
		{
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
			return BattleAI.CreateBattle(_GAMEDATA_<uint, _VESTIGESDATA_>.GetData(pointData.uGroup), pointData, battle);
		}

		// Links single runes as BattleWnd's board does (one order, then ExecuteMain until it waits) until someone wins.
		static BattleAI.Winner Play(BattleAI ai, ref long enemyDamage)
		{
			for (int n = 0; n < 400 && ai.GetWinnder() == BattleAI.Winner.None; n++)
			{
				bool loaded = false;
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

		// Job 12: a battle from M2C_CreateBattle plays to a winner; the heroes' links damage the enemies,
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
			replay.LoadOrder(ai.Orders);
			Assert.Equal(winner, replay.GetWinnder());
			Assert.Equal(ai.m_HerosHP, replay.m_HerosHP);
		}
	}
}
