/*
 * Runs a whole battle from a seed and a list of short orders, so replaying the same orders
 * reproduces the same board, damage and drops. LoadOrder checks an order, records it in m_Orders
 * and queues phase closures. ExecuteMain runs one queued phase per call and rebuilds
 * m_ActionResules for the window, and a phase may queue the next one, as Link and Cast queue
 * Resolve. The caller must call ExecuteMain until it returns false before loading the next order,
 * because LoadOrder refuses orders while phases remain. Every random draw comes from the one
 * m_Random, so the order of draws is part of the result.
 */
using System;
using System.Collections.Generic;

using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

// The battle's rules. It replays the player's orders (rune links, casts, targets, reborn tickets)
// on a board and monsters drawn from the battle's seed, so the same orders always give the same battle.
// Order: 1..511 links the runes of that mask (board cells 0..8), 0 ends the limit, ~i casts hero i's
// skill, ~(heros + i) aims at enemy i, and a reborn ticket stands up the fallen team.
public class BattleAI
{
	public enum Winner { None, Hero, Enemy }

	/// <summary>
	/// owner indexes heroes as 0..H-1 and enemies as H plus the enemy index, throughout these
	/// results.
	/// </summary>
	public class ActionResult		{ public int owner; }
	public class AttackResult		: ActionResult { public List<int> defenders = new List<int>(); public uint effect; public _MAGICDATA_ magicdata; }
	/// <summary>
	/// delta is the signed HP change, except in GetCurrentHPResult, where it is the current HP; hit
	/// is the number of earlier hits on the same owner in this phase.
	/// </summary>
	public class HPResult			: ActionResult { public long delta; public float rate; public int hit; public bool critical; }
	public class MissResult			: ActionResult { }
	public class HurtResult			: ActionResult { }
	public class DeadResult			: ActionResult { }
	public class RebornResult		: ActionResult { }
	public class DropResult			: ActionResult { public _HERODATA_ herodata; public byte rank; }
	/// <summary>
	/// targets lists the board cells that Flop has just turned into dead runes.
	/// </summary>
	public class RuneResult			: ActionResult { public int[] runes; public int[] multiply; public List<int> targets; }
	public class ShieldResult		: ActionResult { public int[] shields; }
	public class MonsterResult		: ActionResult { public _MONSTERDATA_[] monsterDatas; public byte[] types; public byte[] elements; }
	public class LimitResult		: ActionResult { public int limit; }
	public class PuzzleResult		: ActionResult { public _MAGICDATA_ magicdata; }
	public class BonusLinkResult	: ActionResult { public uint[] BonusLinks; }
	public class BuffResult			: ActionResult
	{
		public int Atk, Def, PosAtkRound, NegAtkRound, PosDefRound, NegDefRound;
		public bool Seal, Reduce, ResistUp;
		public static readonly BuffResult Empty = new BuffResult();
	}

	// rune types: 1..3 call the heroes of that type, 4 heals, 5 joins any link, 6 is a dead rune
	const int RUNE_HEAL = 4, RUNE_ANY = 5, RUNE_DEAD = 6;
	/// <summary>
	/// LIMIT_LINKS is the number of free links that a full-board link grants; MAX_ENEMYS caps the
	/// size of each wave.
	/// </summary>
	const int LIMIT_LINKS = 5, MAX_ENEMYS = 4;
	/// <summary>
	/// A default instance whose id serves as the effect of every plain attack.
	/// </summary>
	static readonly _MAGICDATA_ g_NormalAttack = new _MAGICDATA_();

	class Unit
	{
		/// <summary>
		/// The heroes share one HP pool in m_HerosHP, so hp is only set and used for enemies.
		/// </summary>
		public long hp, maxHP, atk, def, resume;
		public byte type, element;
		/// <summary>
		/// A hero's cooldown counts down to 0, at which point it can cast, and int.MinValue marks a
		/// hero without a skill. atkRound is the m_Action value at which atkBuff ends.
		/// </summary>
		public int cooldown, baseCooldown, atkBuff, atkRound = -1;
		public bool boss, chief;
		public _MONSTERDATA_ monster;
		public _MAGICDATA_ magic, puzzleMagic;
		public int[] puzzle;
		public List<int> shields = new List<int>();
		/// <summary>
		/// atkBuff is a percentage: atk 200 with atkBuff 30 gives 200 * 130 / 100 = 260.
		/// </summary>
		public long Atk { get { return atk * (100 + atkBuff) / 100; } }
	}

	/// <summary>
	/// Results of the current step only; LoadOrder and ExecuteMain replace the list on each call.
	/// </summary>
	public List<ActionResult>	m_ActionResules		= new List<ActionResult>();
	/// <summary>
	/// Collects drops across the whole battle, unlike m_ActionResules.
	/// </summary>
	public List<DropResult>		m_Drops				= new List<DropResult>();
	public long					m_HerosHP;
	public long					m_HerosMaxHP;
	public long					m_GainMoney;
	public long					m_GainExp;
	/// <summary>
	/// One-based wave number; it passes the wave count on a win.
	/// </summary>
	public int					m_Round				= 1;

	_VESTIGESDATA_				m_VestigesData;
	_POINTDATA_					m_PointData;
	M2C_CreateBattle			m_CreateBattle;
	Random						m_Random;
	Unit[]						m_Heros;
	Unit[]						m_Enemys			= new Unit[0];
	/// <summary>
	/// Four rows of three cells each, where cell = row * 3 + column. Link masks reach only cells
	/// 0..8, and row 3 (cells 9..11) refills the rows below.
	/// </summary>
	int[]						m_Runes				= new int[12];
	/// <summary>
	/// Per-cell multiplier percent, 100, 150 or 200, moving along with its rune.
	/// </summary>
	int[]						m_Multiply			= new int[12];
	uint[]						m_BonusLink			= new uint[0];
	/// <summary>
	/// Accepted orders in sequence; its Count is the position that reborn tickets refer to.
	/// </summary>
	List<short>					m_Orders			= new List<short>();
	/// <summary>
	/// Pending phases of the current order, run one per ExecuteMain call.
	/// </summary>
	Queue<System.Action>		m_Phases			= new Queue<System.Action>();
	/// <summary>
	/// Cleared at the start of each phase, so hit counts are per phase.
	/// </summary>
	Dictionary<int, int>		m_Hits				= new Dictionary<int, int>();
	/// <summary>
	/// Counts links and casts; it drives buff expiry and the uGroup 4000 action limit.
	/// </summary>
	int							m_Action;
	/// <summary>
	/// -1 means no target chosen; otherwise the value is H plus the enemy index.
	/// </summary>
	int							m_MainTarget		= -1;
	/// <summary>
	/// Free links left; while it is positive, links do not give the enemies a turn.
	/// </summary>
	int							m_Limit;
	bool						m_Win;
	bool						m_Lost;

	public short[]	Orders		{ get { return m_Orders.ToArray(); } }
	public int		Action		{ get { return m_Action; } }
	public int		MainTarget	{ get { return m_MainTarget; } }
	/// <summary>
	/// A lost PVP battle can never be reborn.
	/// </summary>
	public bool		Rebornable	{ get { return m_Lost && !IsPVP; } }
	public bool		Boss		{ get { return Array.Exists(m_Enemys, e => e.boss); } }
	bool			IsPVP		{ get { return m_VestigesData != null && m_VestigesData.id == 5000; } }
	int				H			{ get { return m_Heros.Length; } }

	/// <summary>
	/// Random draws happen in a fixed order: for each of the 12 cells a rune and then a multiplier,
	/// then the bonus link, then the first wave. Changing this order changes every seeded battle.
	/// </summary>
	public static BattleAI CreateBattle(_VESTIGESDATA_ vestiges, _POINTDATA_ point, M2C_CreateBattle battle)
	{
		BattleAI ai				= new BattleAI();
		ai.m_VestigesData		= vestiges;
		ai.m_PointData			= point;
		ai.m_CreateBattle		= battle;
		ai.m_Random				= new Random(battle.seed);

		ai.m_Heros				= new Unit[battle.heros.Length];
		for ( int i = 0 ; i < battle.heros.Length ; ++i )
		{
			DB_HERO_DATA hero	= battle.heros[i];
			// Empty slots stay null so hero indexes keep matching battle.heros; every later loop
			// skips the null entries.
			if ( hero == null || hero.HeroData == null )
				continue;
			Unit u				= ai.m_Heros[i] = new Unit();
			u.type				= hero.type;
			u.element			= hero.element;
			u.maxHP				= (long)hero.Attr.nMaxHP;
			u.atk				= (long)hero.Attr.nATK;
			u.def				= (long)hero.Attr.nDEF;
			u.resume			= (long)hero.Attr.nResume;
			u.magic				= hero.MagicData;
			// Levels 0..2 give a cooldown of 5, 3..5 give 4, 6..8 give 3, and 9 or more give 2.
			u.baseCooldown		= u.magic == null ? 0 : Math.Max(2, 5 - u.magic.cLevel / 3);
			// int.MinValue never equals 0, so Cast refuses, and Resolve only decrements positive
			// cooldowns.
			u.cooldown			= u.magic == null ? int.MinValue : u.baseCooldown;
			u.puzzle			= hero.HeroData.nPuzzle;
			u.puzzleMagic		= _GAMEDATA_<uint, _MAGICDATA_>.GetData(hero.puzzle_skill);
			ai.m_HerosMaxHP		+= u.maxHP;
		}
		// Kept at least 1 so the HP rate divisions stay defined even without any heroes.
		ai.m_HerosMaxHP			= Math.Max(1, ai.m_HerosMaxHP);
		ai.m_HerosHP			= ai.m_HerosMaxHP;

		for ( int i = 0 ; i < 12 ; ++i )
		{
			ai.m_Runes[i]		= ai.NewRune();
			ai.m_Multiply[i]	= ai.NewMultiply();
		}
		ai.m_BonusLink			= ai.NewBonusLink();
		ai.CreateWave();
		return ai;
	}

	// ---------------------------------------------------------------- orders
	public bool LoadOrder(short[] orders)
	{
		// Replays orders one by one and resolves each fully before loading the next; a refused
		// order makes the result false, but the later orders still run.
		bool result				= true;
		foreach ( short order in orders )
		{
			result				&= LoadOrder(order);
			while ( ExecuteMain() ) ;
		}
		return result;
	}

	public bool LoadOrder(short order)
	{
		m_ActionResules			= new List<ActionResult>();
		// Orders are refused while phases of the previous order are still queued.
		if ( m_Phases.Count > 0 )
			return false;

		if ( m_Lost )
		{
			// Tickets come in pairs of (position, order): after a loss, only the order with that
			// value at that position is accepted. For example, tickets {7, 0} accept order 0 as
			// the eighth recorded order.
			short[] tickets		= m_CreateBattle.reborn_ticket ?? new short[0];
			for ( int i = 0 ; i + 1 < tickets.Length ; i += 2 )
			{
				if ( tickets[i] != m_Orders.Count || tickets[i + 1] != order || !Rebornable )
					continue;
				m_Orders.Add(order);
				m_Phases.Enqueue(Reborn);
				return true;
			}
			return false;
		}
		// After a win every order is refused.
		if ( m_Win )
			return false;

		if ( order == 0 )
		{
			// With no free links left, order 0 is accepted but not recorded, so it leaves no trace
			// in Orders.
			if ( m_Limit <= 0 )
				return true;
			m_Limit				= 0;
			m_Orders.Add(order);
			return true;
		}

		if ( order < 0 )
		{
			// ~order maps -1 to hero 0 and -(H+1) to enemy 0.
			int index			= ~order;
			if ( index < H )
				return Cast(index, order);
			index				-= H;
			if ( index >= m_Enemys.Length || m_Enemys[index].hp <= 0 )
				return false;
			// Choosing the current target again clears it.
			m_MainTarget		= m_MainTarget == H + index ? -1 : H + index;
			m_Orders.Add(order);
			return true;
		}

		int mask				= order;
		List<int> types;
		// Every check runs before anything is recorded, so a refused link changes nothing. The
		// order is positive here, so the mask always has at least one cell.
		if ( mask > 511 || OutOfActions() || !CheckLink(mask, out types) )
			return false;

		// Read before Eliminate replaces the cells: linked multipliers of 100, 100 and 150 give a
		// power of 3.5.
		double power			= 0;
		for ( int i = 0 ; i < 9 ; ++i )
			if ( (mask & (1 << i)) != 0 )
				power			+= m_Multiply[i] / 100.0;

		m_Orders.Add(order);
		++m_Action;
		// Elimination draws the new runes now, before any random draws of the queued Link phase.
		m_ActionResules.Add(Eliminate(mask));
		// types was taken from the board before elimination, and the closure keeps it.
		m_Phases.Enqueue(() => Link(mask, types, power));
		return true;
	}

	// one step of the battle after an order; false when the battle waits for the next order
	public bool ExecuteMain()
	{
		m_ActionResules			= new List<ActionResult>();
		m_Hits.Clear();
		if ( m_Phases.Count <= 0 )
			return false;
		m_Phases.Dequeue()();
		return true;
	}

	public Winner GetWinnder()
	{
		return m_Lost ? Winner.Enemy : m_Win ? Winner.Hero : Winner.None;
	}

	// ---------------------------------------------------------------- state for the window
	public uint[] GetBonusLink()		{ return m_BonusLink; }
	/// <summary>
	/// True while a living chief is on the field, since only chiefs flop runes.
	/// </summary>
	public bool IsRuneFlop()			{ return GetTargetRune().Count > 0; }
	public List<int> GetDestRune()		{ return IsRuneFlop() ? new List<int> { RUNE_DEAD } : new List<int>(); }

	public List<int> GetTargetRune()
	{
		List<int> list			= new List<int>();
		foreach ( Unit e in m_Enemys )
			if ( e.chief && e.hp > 0 && !list.Contains(e.type) )
				list.Add(e.type);
		return list;
	}

	public int[] GetCooldown()
	{
		// Heroes come first, then enemies; an empty hero slot reads int.MinValue.
		int[] values			= new int[H + m_Enemys.Length];
		for ( int i = 0 ; i < values.Length ; ++i )
			values[i]			= i < H ? (m_Heros[i] == null ? int.MinValue : m_Heros[i].cooldown) : m_Enemys[i - H].cooldown;
		return values;
	}

	public long[] GetAtk()
	{
		long[] values			= new long[H];
		for ( int i = 0 ; i < H ; ++i )
			values[i]			= m_Heros[i] == null ? 0 : m_Heros[i].Atk;
		return values;
	}

	public RuneResult GetCurrentRuneResult()
	{
		// The arrays are cloned so that later board changes do not alter results already handed
		// out.
		return new RuneResult() { runes = (int[])m_Runes.Clone(), multiply = (int[])m_Multiply.Clone() };
	}

	public HPResult GetCurrentHPResult(int index)
	{
		if ( index < 0 || index >= H + m_Enemys.Length )
			return null;
		if ( index < H )
			return new HPResult() { owner = index, delta = m_HerosHP, rate = (float)m_HerosHP / m_HerosMaxHP };
		Unit e					= m_Enemys[index - H];
		return new HPResult() { owner = index, delta = e.hp, rate = e.maxHP > 0 ? (float)e.hp / e.maxHP : 0 };
	}

	public MonsterResult GetCurrentMonsterResult()
	{
		MonsterResult ar		= new MonsterResult();
		ar.monsterDatas			= Array.ConvertAll(m_Enemys, e => e.monster);
		ar.types				= Array.ConvertAll(m_Enemys, e => e.type);
		ar.elements				= Array.ConvertAll(m_Enemys, e => e.element);
		return ar;
	}

	public BuffResult[] GetCurrentBuffResult()
	{
		BuffResult[] ars		= new BuffResult[H];
		for ( int i = 0 ; i < H ; ++i )
			if ( m_Heros[i] != null && m_Heros[i].atkBuff != 0 )
				ars[i]			= BuffOf(i);
		return ars;
	}

	public ShieldResult[] GetCurrentShieldResult()
	{
		List<ShieldResult> ars	= new List<ShieldResult>();
		for ( int i = 0 ; i < m_Enemys.Length ; ++i )
			if ( m_Enemys[i].shields.Count > 0 && m_Enemys[i].hp > 0 )
				ars.Add(new ShieldResult() { owner = H + i, shields = m_Enemys[i].shields.ToArray() });
		return ars.ToArray();
	}

	// ---------------------------------------------------------------- runes
	int NewRune()
	{
		// Out of 100: 26 each for types 1, 2 and 3, 14 for heal and 8 for wild; dead runes are
		// never drawn.
		int r					= m_Random.Next(100);
		return r < 26 ? 1 : r < 52 ? 2 : r < 78 ? 3 : r < 92 ? RUNE_HEAL : RUNE_ANY;
	}

	int NewMultiply()
	{
		// Out of 36: 1 gives 200, 3 give 150 and 32 give 100.
		int r					= m_Random.Next(36);
		return r == 0 ? 200 : r < 4 ? 150 : 100;
	}

	uint[] NewBonusLink()
	{
		List<uint> types		= new List<uint> { 1, 2, 3, RUNE_HEAL };
		// Two to four distinct types drawn from 1..3 and heal, so a bonus link never holds a wild
		// or dead rune.
		uint[] link				= new uint[2 + m_Random.Next(3)];
		for ( int i = 0 ; i < link.Length ; ++i )
		{
			int r				= m_Random.Next(types.Count);
			link[i]				= types[r];
			types.RemoveAt(r);
		}
		return link;
	}

	// linked cells must touch (rows and columns one apart); their types, wild runes aside, are one type
	// or the first types of the bonus link
	bool CheckLink(int mask, out List<int> types)
	{
		types					= new List<int>();
		List<int> cells			= new List<int>();
		for ( int i = 0 ; i < 9 ; ++i )
		{
			if ( (mask & (1 << i)) == 0 )
				continue;
			cells.Add(i);
			if ( m_Runes[i] != RUNE_ANY && !types.Contains(m_Runes[i]) )
				types.Add(m_Runes[i]);
		}

		// A flood fill from the first cell over all eight neighbours, diagonals included: cells 0
		// and 4 touch, while cells 0 and 2 are two columns apart and do not.
		List<int> reached		= new List<int> { cells[0] };
		for ( int n = 0 ; n < reached.Count ; ++n )
			foreach ( int c in cells )
				if ( !reached.Contains(c) && Math.Abs(c / 3 - reached[n] / 3) <= 1 && Math.Abs(c % 3 - reached[n] % 3) <= 1 )
					reached.Add(c);
		if ( reached.Count != cells.Count )
			return false;

		// Dead runes count as a type, so a link of dead runes alone passes, while a dead rune
		// mixed with another type fails because no bonus link holds type 6.
		if ( types.Count <= 1 )
			return true;
		if ( types.Count > m_BonusLink.Length )
			return false;
		// Several types must equal the first types.Count entries of the bonus link, in any order.
		// For a bonus link of 2, 4, 1, the sets {4, 2} and {1, 2, 4} pass, but {2, 1} fails.
		for ( int i = 0 ; i < types.Count ; ++i )
			if ( !types.Contains((int)m_BonusLink[i]) )
				return false;
		return true;
	}

	// the linked runes go, the runes above fall into their place, new runes come in at the top
	RuneResult Eliminate(int mask)
	{
		// Works column by column from row 0 upward. A column with row 1 linked keeps rows 0, 2 and
		// 3 as its new rows 0, 1 and 2, then draws a rune and a multiplier for row 3.
		for ( int c = 0 ; c < 3 ; ++c )
		{
			List<int> runes		= new List<int>();
			List<int> mults		= new List<int>();
			for ( int row = 0 ; row < 4 ; ++row )
			{
				if ( (mask & (1 << (row * 3 + c))) != 0 )
					continue;
				runes.Add(m_Runes[row * 3 + c]);
				mults.Add(m_Multiply[row * 3 + c]);
			}
			while ( runes.Count < 4 )
			{
				runes.Add(NewRune());
				mults.Add(NewMultiply());
			}
			for ( int row = 0 ; row < 4 ; ++row )
			{
				m_Runes[row * 3 + c]	= runes[row];
				m_Multiply[row * 3 + c]	= mults[row];
			}
		}
		return GetCurrentRuneResult();
	}

	// ---------------------------------------------------------------- waves
	void CreateWave()
	{
		// Enemy indexes restart with each wave, so the old target would point at the wrong unit.
		m_MainTarget			= -1;
		if ( IsPVP )
		{
			DB_PVP_DATA data	= new DB_PVP_DATA();
			data.Parse(m_CreateBattle.param.Replace("#", ","));
			List<Unit> list		= new List<Unit>();
			foreach ( DB_HERO_DATA hero in data.DefTeams )
			{
				// Slots with uniqID 0 are skipped, and at most MAX_ENEMYS defenders are taken.
				if ( hero.uniqID == 0 || list.Count >= MAX_ENEMYS )
					continue;
				Unit u			= new Unit();
				// Without HeroData the unit keeps hp 0 and counts as already defeated.
				if ( hero.HeroData != null )
				{
					u.hp		= u.maxHP	= (long)hero.Attr.nMaxHP;
					u.atk		= (long)hero.Attr.nATK;
					u.def		= (long)hero.Attr.nDEF;
				}
				u.type			= hero.type;
				u.element		= hero.element;
				u.cooldown		= u.baseCooldown	= 3;
				list.Add(u);
			}
			m_Enemys			= list.ToArray();
			return;
		}

		// Each nRound entry is one wave and gives that wave's enemy count, clamped to
		// 1..MAX_ENEMYS; past the table the count is 1.
		int waves				= Math.Max(1, m_PointData.nRound.Length);
		int wave				= m_Round - 1;
		int count				= Math.Max(1, Math.Min(MAX_ENEMYS, wave < m_PointData.nRound.Length ? (int)m_PointData.nRound[wave] : 1));
		List<Unit> enemys		= new List<Unit>();
		// Bosses come only in the last wave and chiefs in the last two, then pool monsters fill up
		// to the count. With 3 waves, the second wave starts with chiefs and the third with bosses
		// and then chiefs.
		if ( wave == waves - 1 )
			foreach ( uint id in m_PointData.uBoss )
				if ( enemys.Count < count ) enemys.Add(NewMonster(id, true, false));
		if ( wave >= waves - 2 )
			foreach ( uint id in m_PointData.uChief )
				if ( enemys.Count < count ) enemys.Add(NewMonster(id, false, true));
		uint[] pool				= m_PointData.uMonster.Length > 0 ? m_PointData.uMonster :
								  m_PointData.uChief.Length > 0 ? m_PointData.uChief : m_PointData.uBoss;
		while ( enemys.Count < count && pool.Length > 0 )
			enemys.Add(NewMonster(pool[m_Random.Next(pool.Length)], false, false));
		m_Enemys				= enemys.ToArray();
	}

	Unit NewMonster(uint id, bool boss, bool chief)
	{
		Unit u					= new Unit();
		u.monster				= _GAMEDATA_<uint, _MONSTERDATA_>.GetData(id);
		u.boss					= boss;
		u.chief					= chief;
		// Bosses act every third enemy turn; the others draw a base cooldown of 1..3.
		u.baseCooldown			= boss ? 3 : 1 + m_Random.Next(3);
		u.cooldown				= u.baseCooldown;
		if ( u.monster != null )
		{
			u.type				= u.monster.cType;
			u.element			= u.monster.cElement;
			// maxHP is at least 1 so HP rates stay defined; a missing monster row leaves hp at 0.
			u.hp				= u.maxHP	= Math.Max(1, (long)u.monster.Attr.nMaxHP);
			u.atk				= (long)u.monster.Attr.nATK;
			u.def				= (long)u.monster.Attr.nDEF;
		}
		// Three shields, each of kind 1 half the time and of kinds 2 or 3 a quarter of the time
		// each. BreakShield removes the last one added first.
		if ( boss && u.monster != null )
			for ( int i = 0 ; i < 3 ; ++i )
				u.shields.Add(new int[] { 1, 1, 2, 3 }[m_Random.Next(4)]);
		return u;
	}

	// ---------------------------------------------------------------- steps
	void Link(int mask, List<int> types, double power)
	{
		// A bonus needs every bonus-link type in the link, not only a prefix of them, and it
		// doubles power.
		bool bonus				= types.Count > 1 && types.Count == m_BonusLink.Length;
		// Heal and dead runes call no heroes, so a dead-only link attacks with nobody; a link of
		// only wild runes calls all three types.
		List<int> callers		= types.FindAll(t => t >= 1 && t <= 3);
		if ( types.Count == 0 )
			callers				= new List<int> { 1, 2, 3 };
		if ( bonus )
			power				*= 2;

		for ( int i = 0 ; i < H ; ++i )
		{
			Unit hero			= m_Heros[i];
			if ( hero == null || !callers.Contains(hero.type) )
				continue;
			// The puzzle fires when every puzzle cell of the hero is linked, and it hits all
			// living enemies at double power.
			bool puzzle			= hero.puzzleMagic != null && hero.puzzle != null && hero.puzzle.Length > 0 &&
								  Array.TrueForAll(hero.puzzle, p => (mask & (1 << p)) != 0);
			if ( puzzle )
			{
				m_ActionResules.Add(new PuzzleResult() { owner = i, magicdata = hero.puzzleMagic });
				// Targets are taken anew for each hero, so later heroes skip enemies that earlier
				// heroes killed.
				Attack(i, hero, AliveEnemys(), power * 2, hero.puzzleMagic, true);
			}
			else
			{
				Attack(i, hero, Target(), power, g_NormalAttack, false);
			}
		}

		// A heal restores the team's total resume times power, and it breaks kind-3 shields on
		// every enemy.
		if ( types.Contains(RUNE_HEAL) )
		{
			long heal			= 0;
			foreach ( Unit hero in m_Heros )
				if ( hero != null ) heal += hero.resume;
			Heal((long)(heal * power));
			for ( int i = 0 ; i < m_Enemys.Length ; ++i )
				BreakShield(i, 3);
		}

		if ( bonus )
		{
			m_BonusLink			= NewBonusLink();
			m_ActionResules.Add(new BonusLinkResult() { BonusLinks = m_BonusLink });
		}

		// Free links count down. A link of all nine cells (mask 511) without a dead rune grants
		// LIMIT_LINKS free links instead.
		bool free				= m_Limit > 0;
		if ( free )
			m_ActionResules.Add(new LimitResult() { limit = --m_Limit });
		else if ( mask == 511 && !types.Contains(RUNE_DEAD) )
			m_ActionResules.Add(new LimitResult() { limit = m_Limit = LIMIT_LINKS });

		// No other order can run before this phase, so m_Limit stays unchanged. Free links and the
		// full-board link that grants them skip the enemy turn.
		m_Phases.Enqueue(() => Resolve(!free && m_Limit <= 0));
	}

	bool Cast(int index, short order)
	{
		Unit hero				= m_Heros[index];
		// Only a cooldown of exactly 0 allows a cast.
		if ( hero == null || hero.magic == null || hero.cooldown != 0 || OutOfActions() )
			return false;
		if ( m_PointData.uGroup == 4000 && (hero.magic.uGroup == 361 || hero.magic.uGroup == 371) )
			return false;

		m_Orders.Add(order);
		++m_Action;
		// The cooldown restarts when the order is taken, before the phase runs.
		hero.cooldown			= hero.baseCooldown;
		m_Phases.Enqueue(() =>
		{
			// Type 1 hits one target at 3 + level/2, and type 2 hits every living enemy at 1.5 +
			// level/4; for level 4 that is 5 and 2.5. Other types heal and give every hero +30%
			// attack.
			double level		= hero.magic.cLevel;
			if ( hero.type == 1 )
			{
				Attack(index, hero, Target(), 3 + level / 2, hero.magic, true);
			}
			else if ( hero.type == 2 )
			{
				Attack(index, hero, AliveEnemys(), 1.5 + level / 4, hero.magic, true);
			}
			else
			{
				m_ActionResules.Add(new AttackResult() { owner = index, effect = hero.magic.id, magicdata = hero.magic });
				Heal((long)(hero.resume * (3 + level / 2)));
				for ( int i = 0 ; i < H ; ++i )
				{
					if ( m_Heros[i] == null ) continue;
					m_Heros[i].atkBuff	= 30;
					// Resolve clears the buff on the first enemy turn where m_Action has reached
					// this value.
					m_Heros[i].atkRound	= m_Action + 3;
					m_ActionResules.Add(BuffOf(i));
				}
			}
			// A cast never gives the enemies a turn; Resolve only checks whether the wave is
			// cleared.
			m_Phases.Enqueue(() => Resolve(false));
		});
		return true;
	}

	// after the heroes: the next wave comes, the battle is won, or the monsters take their turn
	void Resolve(bool enemyTurn)
	{
		// This is checked first, so clearing a wave also skips the enemy turn.
		if ( Array.TrueForAll(m_Enemys, e => e.hp <= 0) )
		{
			int waves			= IsPVP ? 1 : Math.Max(1, m_PointData.nRound.Length);
			if ( !IsPVP )
			{
				// Differences of cumulative floors add up exactly to the total: 100 money over 3
				// waves pays 33, 33 and 34.
				m_GainMoney		+= (long)m_PointData.nMoney * m_Round / waves - (long)m_PointData.nMoney * (m_Round - 1) / waves;
				m_GainExp		+= (long)m_PointData.nExp * m_Round / waves - (long)m_PointData.nExp * (m_Round - 1) / waves;
			}
			++m_Round;
			if ( m_Round > waves )
			{
				m_Win			= true;
				// Free links left over are dropped on a win.
				if ( m_Limit > 0 )
					m_ActionResules.Add(new LimitResult() { limit = m_Limit = 0 });
				return;
			}
			CreateWave();
			m_ActionResules.Add(GetCurrentMonsterResult());
			m_ActionResules.AddRange(GetCurrentShieldResult());
			return;
		}
		if ( !enemyTurn )
			return;

		for ( int i = 0 ; i < H ; ++i )
		{
			Unit hero			= m_Heros[i];
			if ( hero == null ) continue;
			// Hero cooldowns and buff expiry tick only on enemy turns, so casts and free links do
			// not advance them.
			if ( hero.cooldown > 0 ) --hero.cooldown;
			if ( hero.atkBuff != 0 && m_Action >= hero.atkRound )
			{
				hero.atkBuff	= 0;
				m_ActionResules.Add(new BuffResult() { owner = i });
			}
		}

		List<int> heros			= new List<int>();
		for ( int i = 0 ; i < H ; ++i )
			if ( m_Heros[i] != null ) heros.Add(i);

		// No hero left means no enemy acts.
		for ( int i = 0 ; i < m_Enemys.Length && heros.Count > 0 ; ++i )
		{
			Unit e				= m_Enemys[i];
			// Only living enemies count down; each attacks on reaching 0, so a base of 3 attacks
			// every third enemy turn.
			if ( e.hp <= 0 || --e.cooldown > 0 )
				continue;
			e.cooldown			= e.baseCooldown;
			// Draws happen in order: target, then a 1 in 20 miss, then a 1 in 10 critical only
			// when there is no miss.
			int target			= heros[m_Random.Next(heros.Count)];
			m_ActionResules.Add(new AttackResult() { owner = H + i, defenders = new List<int> { target }, effect = g_NormalAttack.id, magicdata = g_NormalAttack });
			if ( m_Random.Next(20) == 0 )
			{
				m_ActionResules.Add(new MissResult() { owner = target });
			}
			else
			{
				long def		= 0;
				// Defence is the integer average over all present heroes, not the defence of the
				// target.
				foreach ( int h in heros ) def += m_Heros[h].def;
				bool critical	= m_Random.Next(10) == 0;
				// The element factor uses the target's element.
				long damage		= Damage(e.atk, def / heros.Count, 1, Element(e.element, m_Heros[target].element), critical);
				m_HerosHP		= Math.Max(0, m_HerosHP - damage);
				m_ActionResules.Add(new HPResult() { owner = target, delta = -damage, rate = (float)m_HerosHP / m_HerosMaxHP, hit = Hit(target), critical = critical });
				m_ActionResules.Add(new HurtResult() { owner = target });
			}
			// A chief flops its type after attacking, even on a miss.
			if ( e.chief )
				Flop(e.type);
		}

		// The shared pool at 0 fells the whole team, and every present hero gets a DeadResult.
		if ( m_HerosHP <= 0 )
		{
			m_Lost				= true;
			foreach ( int h in heros )
				m_ActionResules.Add(new DeadResult() { owner = h });
		}
	}

	/// <summary>
	/// Refills the shared pool without queuing Resolve; cooldowns and buffs stay as they were.
	/// </summary>
	void Reborn()
	{
		m_Lost					= false;
		m_HerosHP				= m_HerosMaxHP;
		for ( int i = 0 ; i < H ; ++i )
			if ( m_Heros[i] != null )
				m_ActionResules.Add(new RebornResult() { owner = i });
		int first				= Array.FindIndex(m_Heros, h => h != null);
		if ( first >= 0 )
			m_ActionResules.Add(new HPResult() { owner = first, delta = m_HerosMaxHP, rate = 1, hit = Hit(first) });
	}

	// a chief turns the board's runes of its type into dead runes
	void Flop(int type)
	{
		// Covers all 12 cells, including row 3, which cannot be linked.
		List<int> targets		= new List<int>();
		for ( int i = 0 ; i < 12 ; ++i )
		{
			if ( m_Runes[i] != type ) continue;
			m_Runes[i]			= RUNE_DEAD;
			targets.Add(i);
		}
		if ( targets.Count <= 0 )
			return;
		RuneResult ar			= GetCurrentRuneResult();
		ar.targets				= targets;
		m_ActionResules.Add(ar);
	}

	// ---------------------------------------------------------------- damage
	List<int> AliveEnemys()
	{
		List<int> list			= new List<int>();
		for ( int i = 0 ; i < m_Enemys.Length ; ++i )
			if ( m_Enemys[i].hp > 0 ) list.Add(i);
		return list;
	}

	List<int> Target()
	{
		// The chosen target is used while it is alive; otherwise the lowest-index living enemy is
		// used, or nobody.
		if ( m_MainTarget >= H && m_MainTarget - H < m_Enemys.Length && m_Enemys[m_MainTarget - H].hp > 0 )
			return new List<int> { m_MainTarget - H };
		List<int> alive			= AliveEnemys();
		return alive.Count > 0 ? new List<int> { alive[0] } : alive;
	}

	void Attack(int owner, Unit hero, List<int> targets, double power, _MAGICDATA_ magic, bool skill)
	{
		if ( targets.Count <= 0 )
			return;
		// One AttackResult collects every defender as the loop reaches it.
		AttackResult ar			= new AttackResult() { owner = owner, effect = magic.id, magicdata = magic };
		m_ActionResules.Add(ar);
		foreach ( int i in targets )
		{
			Unit e				= m_Enemys[i];
			ar.defenders.Add(H + i);
			if ( e.shields.Count > 0 )
			{
				// A shielded target takes no damage. Any attack breaks a kind-1 top shield, and a
				// skill also breaks kind 2; otherwise the attack misses. No critical is drawn
				// here, which shifts the later draws.
				if ( !BreakShield(i, 1) && !(skill && BreakShield(i, 2)) )
					m_ActionResules.Add(new MissResult() { owner = H + i });
				continue;
			}
			bool critical		= m_Random.Next(10) == 0;
			// Capped at the remaining hp so the delta shows the HP actually lost.
			long damage			= Math.Min(e.hp, Damage(hero.Atk, e.def, power, Element(hero.element, e.element), critical));
			e.hp				-= damage;
			m_ActionResules.Add(new HPResult() { owner = H + i, delta = -damage, rate = (float)e.hp / e.maxHP, hit = Hit(H + i), critical = critical });
			if ( e.hp > 0 )
			{
				m_ActionResules.Add(new HurtResult() { owner = H + i });
				continue;
			}
			m_ActionResules.Add(new DeadResult() { owner = H + i });
			// The main target is dropped when it dies, so Target falls back to the first living
			// enemy.
			if ( m_MainTarget == H + i )
				m_MainTarget	= -1;
			Drop(i);
		}
	}

	// the top shield of enemy i breaks when it is of the given kind (1 any attack, 2 a skill, 3 a heal)
	bool BreakShield(int i, int kind)
	{
		Unit e					= m_Enemys[i];
		// Only the last shield in the list is compared, and dead enemies keep their shields.
		if ( e.hp <= 0 || e.shields.Count <= 0 || e.shields[e.shields.Count - 1] != kind )
			return false;
		e.shields.RemoveAt(e.shields.Count - 1);
		m_ActionResules.Add(new ShieldResult() { owner = H + i, shields = e.shields.ToArray() });
		return true;
	}

	void Heal(long heal)
	{
		int first				= Array.FindIndex(m_Heros, h => h != null);
		// The heal is capped at the missing HP, so the reported delta is the amount actually
		// healed and may be 0.
		heal					= Math.Min(heal, m_HerosMaxHP - m_HerosHP);
		m_HerosHP				+= heal;
		if ( first >= 0 )
			m_ActionResules.Add(new HPResult() { owner = first, delta = heal, rate = (float)m_HerosHP / m_HerosMaxHP, hit = Hit(first) });
	}

	// a killed monster leaves the hero card of its own id: always a boss, half the chiefs, one in five others
	void Drop(int i)
	{
		Unit e					= m_Enemys[i];
		if ( e.monster == null || IsPVP )
			return;
		// The drop roll happens only for non-PVP monsters with data, so it takes a random draw
		// only then.
		int chance				= e.boss ? 100 : e.chief ? 50 : 20;
		if ( m_Random.Next(100) >= chance )
			return;
		// No hero row with the monster's id means no drop.
		_HERODATA_ hero			= _GAMEDATA_<uint, _HERODATA_>.GetData(e.monster.id);
		if ( hero == null )
			return;
		DropResult ar			= new DropResult() { owner = H + i, herodata = hero, rank = (byte)(e.boss ? 3 : e.chief ? 2 : 1) };
		m_Drops.Add(ar);
		m_ActionResules.Add(ar);
	}

	static long Damage(long atk, long def, double power, double element, bool critical)
	{
		// Atk 100 against def 40 gives 100 - 20 = 80; at power 2, element 1.5 and a critical, that
		// is 80 * 2 * 1.5 * 1.5 = 360, and at least 1 either way.
		return Math.Max(1, (long)(Math.Max(1, atk - def / 2) * power * element * (critical ? 1.5 : 1)));
	}

	// water beats fire, fire beats wood, wood beats water; dark and light beat each other
	static double Element(byte attacker, byte defender)
	{
		// Pairs not listed below get a neutral factor of 1.
		byte water				= (byte)_HERODATA_.Element.eElement_Water;
		byte fire				= (byte)_HERODATA_.Element.eElement_Fire;
		byte tree				= (byte)_HERODATA_.Element.eElement_Tree;
		byte dark				= (byte)_HERODATA_.Element.eElement_Dark;
		byte light				= (byte)_HERODATA_.Element.eElement_Light;
		if ( (attacker == water && defender == fire) || (attacker == fire && defender == tree) || (attacker == tree && defender == water) ||
			 (attacker == dark && defender == light) || (attacker == light && defender == dark) )
			return 1.5;
		if ( (attacker == fire && defender == water) || (attacker == tree && defender == fire) || (attacker == water && defender == tree) )
			return 0.75;
		return 1;
	}

	BuffResult BuffOf(int i)
	{
		// atkRound goes out as PosAtkRound; the other buff fields stay 0.
		return new BuffResult() { owner = i, Atk = m_Heros[i].atkBuff, PosAtkRound = m_Heros[i].atkRound };
	}

	int Hit(int owner)
	{
		// Returns the count before this hit, so an owner's first hit in a phase is 0.
		int hit;
		m_Hits.TryGetValue(owner, out hit);
		m_Hits[owner]			= hit + 1;
		return hit;
	}

	bool OutOfActions()
	{
		// Only points of uGroup 4000 cap the number of links and casts, at GetWorldBossTimes.
		return m_PointData != null && m_PointData.uGroup == 4000 && m_Action >= _PRICEDATA_.GetWorldBossTimes();
	}
}
