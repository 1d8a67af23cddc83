/*
 * Runs the battle screen: M2C_CreateBattle takes the server's battle setup, dresses the hero and
 * enemy slots, builds a BattleAI, replays any order list saved for the same seed, and draws the
 * resulting monsters, runes, buffs, shields, HP and attack values. Start needs m_PointData already
 * set, because it reads the background path from it. OnStart then runs one BattleAI step at a
 * time, turns each ActionResult into timed effect components on the fighters, and waits until they
 * have enabled and finished before refreshing the labels. All steps share the m_Effects list, the
 * static SkillOrderSet rune state and the hero/enemy index split given by
 * m_CreateBattle.heros.Length. When the battle ends, YouWin or YouLose plays, and the result or
 * reborn packets are posted from dialog callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using TELRELIN;
using FY.GameData;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class BattleWnd : MonoBehaviour
{
	public MainScreenControll	m_MainScreen;

	public UICamera				m_RuneCamera;
	public UITexture			m_Background;
	public Transform			m_BattleMainScreen;
	public UILabel				m_DropCount;
	public UILabel				m_GainMoney;
	public Transform			m_Pop;
	public UISprite				m_LinkTip;

	public GameObject			m_BattleTip1;
	public GameObject			m_BattleTip2;
	public AdventurerControll[]	m_Adventurers;
	public AdventurerControll[]	m_Enemys;
	public UISprite				m_HeroHP1;
	public UISprite				m_HeroHP2;
	public UISprite				m_HeroHP3;
	public UISprite				m_HeroHPBackground;
	/// <summary>
	/// Full-length scales of the two HP bar pieces, captured in Awake. SetHeroHPBar always scales
	/// from these, so they must be read before any bar has been shrunk.
	/// </summary>
	protected Vector3			m_HeroHPScale1				= Vector3.one;
	protected Vector3			m_HeroHPScale2				= Vector3.one;
	public UILabel				m_HeroHPText;
	public UISprite				m_CachedGlass;
	public UILabel				m_CachedHP;
	public UISprite				m_CachedLine;
	public UISprite				m_CachedPoint;
	public UISprite				m_CachedShine;
	public UISprite				m_CachedMult;
	public UISprite				m_CachedMult2;
	public UISprite				m_CachedDrop;
	public UISprite				m_CachedAtkIcon;
	public UISprite				m_CachedDefIcon;
	public UISprite				m_CachedUpArrow;
	public UISprite				m_CachedDownArrow;
	public UILabel				m_CachedBuffLabel;
	public Transform			m_RuneFlop;
	public UISprite				m_FlopIcon;
	public UISprite				m_ChangeArrow;
	public UISprite				m_SkillBackground;
	public UISprite				m_SkillBlin;
	public UISprite				m_SkillHead0;
	public UISprite				m_SkillHead1;
	public UISprite				m_SkillMotion;
	protected Material          m_SkillMotionMaterial;
	public UILabel				m_SkillName;
	/// <summary>
	/// Start gives each of these the shared m_SkillMotionMaterial and colours it black.
	/// </summary>
	public UISprite[]			m_PuzzleBGs					= new UISprite[12];
	public UISprite				m_PuzzleHead;
	public UISprite				m_PuzzleCutIn1;
	public UISprite				m_PuzzleCutIn2;
	public UILabel				m_PuzzleName;

	public UILabel				m_HeroComment;
	public UISprite				m_HeroCommentType;
	public UISprite				m_HeroCommentElement;
	public UISprite[]			m_HeroCommentBase			= new UISprite[4];

	public UILabel				m_PuzzleTitle;
	public PuzzleSet			m_PuzzleSet;

	public BuyPointControll		m_BuyPoint;

	public GameObject			m_BackgroundHP;
	public GameObject			m_BackgroundTrans;
	public BonusLink			m_BonusLink;

	public GameObject[]			m_LScreen					= new GameObject[3];
	public GameObject[]			m_RScreen					= new GameObject[3];

	/// <summary>
	/// Effects created for the current BattleAI step. OnStart clears it at the start of each step,
	/// EnableEffects switches entries on when their time comes, and HasEffect polls it until the
	/// non-buff entries are gone.
	/// </summary>
	List<EffectBase>			m_Effects					= new List<EffectBase>();

	/// <summary>
	/// Set by M2C_CreateBattle; Start reads pBackground from it, and the round labels use
	/// nRound.Length as the round count.
	/// </summary>
	[HideInInspector]
	public _POINTDATA_			m_PointData;
	[HideInInspector]
	public _VESTIGESDATA_		m_VestigesData;
		
	public BattleAI				m_BattleAI;

	public UILabel				m_WorldBossTime;
	public GameObject			m_WorldBossTimeBG;

	public bool bIsScreenOpen = false;

	public UILabel				m_StageRound;

	/// <summary>
	/// Set in M2C_CreateBattle from the vestiges id, and picks which branch of InitMonster builds
	/// the enemies.
	/// </summary>
	public bool					m_isPVP						= false;	// PVP

	public WarningControl       m_Warning;
	
	/// <summary>
	/// Setup response kept for the whole battle. heros.Length splits fighter indices into heroes
	/// and enemies, seed keys the saved order list, and reborn_ticket grows with every accepted
	/// reborn.
	/// </summary>
	public M2C_CreateBattle		m_CreateBattle;

	/// <summary>
	/// Shield bar background and up to five shield icons, cloned from the cached templates and
	/// parented to the shield owner by UpdateShield, which also destroys them.
	/// </summary>
	UISprite					m_ShieldBG;
	UISprite[]					m_Shields					= new UISprite[5];
	public UISprite				m_CachedShieldBG;
	public UISprite				m_CachedShield;
	/// <summary>
	/// Previous shield list, stored in reverse order. CreateShieldResult compares it with the new
	/// list to find the shield that vanished.
	/// </summary>
	List<int>					m_ShieldTemps				= new List<int>();

	CommonAskWnd				m_AskWnd;
	
	public GameObject			m_FinishCollider;
	public UIButtonMessage		m_FinishMsg;
	public UISprite				m_FinishBackground;
	public UISprite				m_LoseBackground;
	public UISprite[]			m_Lose;
	public UISprite[]			m_LoseChip;
	public UISprite[]			m_Win;
	public UISprite[]			m_WinBlin;
	public UISprite				m_WinForeground;
	public UITexture			m_LoseGray;
	bool						IsWin;

	public GameObject			m_Menu;
	public GameObject			m_System;
	public UILabel				m_MenuVestigesName;
	public UILabel				m_MenuPointName;
	public UILabel				m_MenuRound;
	public UILabel				m_MenuMoney;
	public UILabel				m_MenuExp;
	public UISprite[]			m_MenuDrop					= new UISprite[10];
	public GameObject			m_MenuExit;

	/// <summary>
	/// Paired toggle buttons. The same index in both arrays is one setting, whose PlayerPrefs key
	/// OpenSystem writes into both GameObject names.
	/// </summary>
	public UISprite[]			m_SystemOn					= new UISprite[6];
	public UISprite[]			m_SystemOff					= new UISprite[6];

	/// <summary>
	/// Sent as SerialNum and SerialPW in the battle result packet.
	/// </summary>
	string m_ActiveSerialNumber = string.Empty;
	string m_ActiveSerialPW = string.Empty;

	void Awake()
	{
		// Read here, before the first SetHeroHPBar call, so the stored scales are the unscaled bar
		// lengths.
		m_HeroHPScale1				= m_HeroHP1.transform.localScale;
		m_HeroHPScale2				= m_HeroHP2.transform.localScale;

		// Publishes the popup panel through a static so SkillOrderSet code can parent popups to
		// it.
		SkillOrderSet.g_PopPanel	= m_Pop;
	}

	IEnumerator Start()
	{
		// The rune camera takes the foreground camera's viewport rect, so the rune board lines up
		// with the rest of the UI.
		m_RuneCamera.camera.aspect		= 0.3f;
		m_RuneCamera.camera.rect		= GData.m_CameraForeground.camera.rect;

		m_MainScreen = transform.parent.GetComponent<MainScreenControll>();
		// The background prefab path comes from m_PointData, so M2C_CreateBattle must have run
		// before this first frame of Start.
		m_Background = (UnityEngine.Object.Instantiate(GData.dataLoadManager.LoadObject(m_PointData.pBackground)) as GameObject).GetComponent<UITexture>();
		m_Background.transform.parent = m_BattleMainScreen.transform;
		m_Background.transform.localPosition = new Vector3(0, 238, 200);
		// A per-window copy of the atlas material, with the atlas's main texture fed in as the
		// alpha texture. OnDestroy destroys this copy; the atlas material itself is not touched.
		m_SkillMotionMaterial					= new Material(m_SkillMotion.atlas.spriteMaterial);
		m_SkillMotionMaterial.SetTexture("_AlphaTex", m_SkillMotion.atlas.spriteMaterial.GetTexture("_MainTex"));
		m_SkillMotion.material					= m_SkillMotionMaterial;
		foreach ( UISprite sp in m_PuzzleBGs )
		{
			sp.material							= m_SkillMotionMaterial;
			sp.color							= new Color(0,0,0);
		}

		// The other cameras are switched off one frame after this window starts, and OnDisable
		// switches them back on.
		yield return null;
		GData.m_CameraBackground.gameObject.SetActive(false);
		GData.m_CameraMain.gameObject.SetActive(false);
		GData.m_CameraList.gameObject.SetActive(false);

		OnBattleTip();

		if ( m_BonusLink != null )
		{
			// The bonus link is filled only after any Switching or DialogWnd instance has gone,
			// polling once per frame.
			while ( Switching.g_Instance != null || DialogWnd.g_Instance != null )
				yield return null;

			m_BonusLink.SetData(m_BattleAI.GetBonusLink());
		}
	}

	void OnDisable()
	{
		// Undoes the camera changes made in Start and OnStart, whether the battle ended or the
		// window was just closed.
		GData.m_CameraBackground.gameObject.SetActive(true);
		GData.m_CameraMain.gameObject.SetActive(true);
		GData.m_CameraList.gameObject.SetActive(true);

		GData.m_CameraBattle.enabled	= true;
		GData.m_CameraForeground.enabled	= true;

		// Destroyed only when it is set; nothing shown in this class assigns it.
		if ( m_AskWnd != null )
			Destroy(m_AskWnd.gameObject);

		// Returns to the non-battle track, but only when the clip loads.
		AudioClip temp = GData.dataLoadManager.LoadAsAudioClip("Data/mus016");

		if (null != temp)
		{
			NGUITools.PlayMusic(temp);
		}
	}

	void OnDestroy()
	{
		// Releases the material copy made in Start, the grayscale filter that may be left on the
		// talk camera, and the reborn dialog, found by its name "AskBattleReborn".
		if ( m_SkillMotionMaterial != null )
			Destroy(m_SkillMotionMaterial);

		Grayscale gs = GData.m_CameraTalk.GetComponent<Grayscale>();
		if (gs != null) Destroy(gs);

		CommonAskWnd wnd = CommonAskWnd.Get("AskBattleReborn");
		if (wnd != null) Destroy(wnd.gameObject);

		SkillOrderSet.OnBattleWndDestroy();
	}

	/// <summary>
	/// The public entry point allows the boss warning; internal calls after the battle or after a
	/// settings change pass false.
	/// </summary>
	public void OnMusic()
	{
		OnMusic(true);
	}

	protected void	OnMusic(bool play_boss_sound)
	{
		// Track choice, checked in this order: music setting off stops music; a hero win or an
		// enemy win each pick their own clip; otherwise a boss battle and a normal battle each
		// have their own clip.
		BattleAI.Winner winner = m_BattleAI.GetWinnder();

		if (PlayerPrefs.GetInt("SystemMusic", 1) == 0)
		{
			NGUITools.PlayMusic(null);
		}
		else if (winner == BattleAI.Winner.Hero)
		{
			NGUITools.PlayMusic(GData.dataLoadManager.LoadAsAudioClip("Data/mus10"));
		}
		else if (winner == BattleAI.Winner.Enemy)
		{
			NGUITools.PlayMusic(GData.dataLoadManager.LoadAsAudioClip("Data/mus06"));
		}
		else if (m_BattleAI.Boss)
		{
			NGUITools.PlayMusic(GData.dataLoadManager.LoadAsAudioClip("Data/mus01"));
		}
		else
		{
			NGUITools.PlayMusic(GData.dataLoadManager.LoadAsAudioClip("Data/mus09"));
	    }

		// The warning prefab is created only while the battle is undecided, in a boss battle, and
		// when no warning instance is already held. Keeping it in m_Warning stops repeated boss
		// waves from stacking warnings.
		if (play_boss_sound && winner == BattleAI.Winner.None && m_BattleAI.Boss && m_Warning == null)
		{
			m_Warning			= (UnityEngine.Object.Instantiate(Resources.Load("THSGUIEx/BattleWnd/07_Warning")) as GameObject).GetComponent<WarningControl>();
			m_Warning.transform.parent = transform;
			m_Warning.gameObject.SetActive(true);
		}
	}

	public void	M2C_CreateBattle(_POINTDATA_ pointData, M2C_CreateBattle response)
	{		
		m_CreateBattle			= response;

		m_PointData				= pointData;
		// The vestiges record is looked up from the point's group id.
		m_VestigesData			= (m_PointData == null) ? null : _GAMEDATA_<uint, _VESTIGESDATA_>.GetData(m_PointData.uGroup);

		// Slot i of m_Adventurers shows response.heros[i]. Null entries, or entries with no
		// HeroData, leave the slot hidden.
		for ( int i = 0 ; i < response.heros.Length ; ++i )
		{
			if ( response.heros[i] == null || response.heros[i].HeroData == null )
			{
				m_Adventurers[i].gameObject.SetActive(false);
				continue;
			}

			m_Adventurers[i].gameObject.SetActive(false);

			string atlas_path		= response.heros[i].HeroData.pAtlas;
			string sprite_path		= response.heros[i].HeroData.pSprite;

			// A colour variant matching heroID, element and rank replaces the hero's default atlas
			// and sprite prefix.
			_COLORDATA_ colordata	= _COLORDATA_.Range(response.heros[i].heroID, response.heros[i].element, response.heros[i].rank);

			if ( colordata != null )
			{
				atlas_path			= colordata.pAtlas;
				sprite_path			= colordata.pSprite;
			}

			GameObject atlas_data = GData.dataLoadManager.LoadObject(atlas_path);
			// A missing atlas is stored as null instead of leaving the previous hero's atlas on
			// the sprite.
			if (atlas_data == null)
			{
				m_Adventurers[i].m_Animation.GetComponent<UISprite>().atlas = null;
			}
			else
			{
				m_Adventurers[i].m_Animation.GetComponent<UISprite>().atlas = atlas_data.GetComponent<UIAtlas>();
			}
			
			m_Adventurers[i].name				= response.heros[i].HeroData.pName;
			m_Adventurers[i].gameObject.SetActive(true);
			m_Adventurers[i].m_pPrefix			= sprite_path;

			m_Adventurers[i].m_cType			= response.heros[i].type;
			m_Adventurers[i].m_cElement			= response.heros[i].element;

			
			// Icon sprite names are offsets of the type formatted to four digits; for example type
			// 2 gives "0006" for the type icon and "0052" for the cast icon.
			m_Adventurers[i].m_Type.spriteName	= (response.heros[i].type + 4).ToString("0000");
			m_Adventurers[i].m_Cast.spriteName	= (response.heros[i].type + 50).ToString("0000");

			// Ranks 4 and up get an aura particle. Rank is capped at 6 and effect = 490 + (rank -
			// 3) + element * 10; for example rank 5 with element 2 gives 512 and the path
			// "Data/par0512/par0512". Each child ParticleSystem gets a ParticleScaler.
			if ( response.heros[i].rank >= 4 )
			{
				byte rank						= response.heros[i].rank >= 6 ? (byte)6 : (byte)response.heros[i].rank;
				int effect						= 490 + (rank - 3) + response.heros[i].element * 10;
				GameObject obj					= GData.dataLoadManager.LoadObject("Data/par" + effect.ToString("0000") + "/par" + effect.ToString("0000"));
				if ( obj != null )
				{
					obj							= UnityEngine.Object.Instantiate(obj) as GameObject;
					obj.transform.parent		= m_Adventurers[i].transform;
					NGUITools.SetLayer(obj, m_Adventurers[i].gameObject.layer);
					obj.transform.localPosition	= Vector3.zero;
					foreach ( ParticleSystem ps in obj.GetComponentsInChildren<ParticleSystem>() )
						ps.gameObject.AddComponent<ParticleScaler>();
				}
			}

			if ( m_Adventurers[i].m_Puzzle != null )
			{
				m_Adventurers[i].m_PuzzleID = response.heros[i].puzzle_skill;
				m_Adventurers[i].m_Puzzle.SetData(response.heros[i].HeroData.nPuzzle, response.heros[i].type, true);
				// The puzzle panel follows the "SystemPuzzle" setting, which defaults to on when
				// unset.
				bool _Enable = (PlayerPrefs.GetInt("SystemPuzzle", 1) != 0);
				m_Adventurers[i].m_Puzzle.gameObject.SetActive(_Enable);
			}

			// Element 0 has no icon; other elements use element + 30, so element 3 shows "0033".
			if ( response.heros[i].element > 0 )
			{
				m_Adventurers[i].m_Element.spriteName	= (response.heros[i].element + 30).ToString("0000");
			}
			else
			{
				m_Adventurers[i].m_Element.spriteName	= string.Empty;
			}
			m_Adventurers[i].m_Element.MakePixelPerfect();

			m_Adventurers[i].m_Animation.transform.parent.localScale = 
				new Vector3(response.heros[i].HeroData.fScale, response.heros[i].HeroData.fScale, 1);
			
			m_Adventurers[i].Idle();

			m_Adventurers[i].m_MagicData = response.heros[i].MagicData;
		}

		// Slots beyond the response's hero count stay hidden.
		for ( int i = response.heros.Length ; i < m_Adventurers.Length ; ++i )
		{
			m_Adventurers[i].gameObject.SetActive(false);
		}

		m_isPVP						= m_VestigesData.id == 5000; // PVP

		// The AI is built first and saved orders are replayed into it, so every Init call below
		// draws the restored state, not the fresh one.
		m_BattleAI					= BattleAI.CreateBattle(m_VestigesData, m_PointData, m_CreateBattle);
		LoadOrder();

		InitMonster(m_BattleAI.GetCurrentMonsterResult());
		InitRune(m_BattleAI.GetCurrentRuneResult());
		InitBuff(m_BattleAI.GetCurrentBuffResult());
		InitShield(m_BattleAI.GetCurrentShieldResult());

		SetHeroHPText(m_BattleAI.m_HerosHP);
		SetHeroHPBar(m_BattleAI.m_HerosHP);
		SetAtk();
		SetRuneFlop();

		m_GainMoney.text			= ":" + m_BattleAI.m_GainMoney.ToString();

		BattleAI.Winner winner		= m_BattleAI.GetWinnder();
		// In group 4000 the battle ends as a loss once Action reaches the allowed count, even
		// while the AI reports no winner.
		if ( pointData.uGroup == 4000 && m_BattleAI.Action >= _PRICEDATA_.GetWorldBossTimes() )
		{
			StartCoroutine(YouLose());
		}
		else if ( winner == BattleAI.Winner.Enemy )
		{
			StartCoroutine(YouLose());
		}
		else if ( winner == BattleAI.Winner.Hero )
		{
			StartCoroutine(YouWin());
		}

		if ( pointData.uGroup == 4000 ) // World Boss
		{
			m_WorldBossTime.gameObject.SetActive(true);
			m_WorldBossTimeBG.SetActive(true);
			// Remaining attempts are clamped at zero; for example 5 allowed with Action 7 shows 0.
			int	   Delta = _PRICEDATA_.GetWorldBossTimes() - m_BattleAI.Action;
			if(Delta < 0) {
				Delta = 0;
			}
			m_WorldBossTime.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(395).pString, Delta);
		}
		else
		{
			m_WorldBossTime.gameObject.SetActive(false);
			m_WorldBossTimeBG.SetActive(false);
		}

		// The round shown is capped at the round count, so m_Round 4 with 3 rounds shows "Battle
		// 3/3".
		m_StageRound.text = string.Format("Battle {0}/{1}",
		                                  m_BattleAI.m_Round > m_PointData.nRound.Length ? m_PointData.nRound.Length : m_BattleAI.m_Round,
		                                  m_PointData.nRound.Length
		                                  );

		StartCoroutine(StartScreenEffect());
	}

	void	InitRune(BattleAI.RuneResult ar)
	{
		// Copies the AI's rune types and multipliers into the static rune slots; the result arrays
		// must be at least as long as g_Runes.
		for ( int i = 0 ; i < SkillOrderSet.g_Runes.Length ; ++i )
		{
			SkillOrderSet.g_Runes[i].Type	= ar.runes[i];
			SkillOrderSet.g_Runes[i].SetMult2(ar.multiply[i]);
		}
	}

	void	InitMonster(BattleAI.MonsterResult ar)
	{
		// In PVP the defending team comes from the setup string, with '#' replaced by ',' before
		// parsing. Defenders with uniqID 0 are dropped, so list holds only real entries, in order.
		if ( m_isPVP )
		{
			DB_PVP_DATA data				= new DB_PVP_DATA();
			data.Parse(m_CreateBattle.param.Replace("#", ","));

			List<DB_HERO_DATA> list			= new List<DB_HERO_DATA>();
			for ( int i = 0 ; i < data.DefTeams.Length ; ++i )
			{
				if ( data.DefTeams[i].uniqID == 0 )
					continue;
				list.Add(data.DefTeams[i]);
			};

			for ( int i = 0 ; i < m_Enemys.Length ; ++i )
			{
				if ( i < list.Count )
				{
					if ( list[i].HeroData == null )
					{
						m_Enemys[i].gameObject.SetActive(false);
						continue;
					}
				
					switch ( i )
					{
						// Fixed spots for the first four enemy slots; any further slots keep their
						// scene positions.
						case 0: m_Enemys[i].transform.localPosition = new Vector3(125, 55, 0); break;
						case 1: m_Enemys[i].transform.localPosition = new Vector3(105, -135, -12); break;
						case 2: m_Enemys[i].transform.localPosition = new Vector3(260, 150, 6); break;
						case 3: m_Enemys[i].transform.localPosition = new Vector3(240, -40, -6); break;
					}
				
					_HERODATA_ hero				= list[i].HeroData;
					GameObject atlas_data = GData.dataLoadManager.LoadObject(hero.pAtlas);
					if (atlas_data == null)
					{
						m_Enemys[i].m_Animation.GetComponent<UISprite>().atlas = null;
					}
					else
					{
						m_Enemys[i].m_Animation.GetComponent<UISprite>().atlas = atlas_data.GetComponent<UIAtlas>();
					}

					// Enemy HP lives after the heroes in the AI's index space; with 3 heroes,
					// enemy slot 1 reads HP index 4.
					BattleAI.HPResult hp_result = m_BattleAI.GetCurrentHPResult(m_CreateBattle.heros.Length + i);
					if ( hp_result != null )
						m_Enemys[i].SetHP(hp_result.rate);

					m_Enemys[i].name			= hero.pName;
					// An enemy is shown only when its HP result exists and its delta is positive.
					m_Enemys[i].gameObject.SetActive(hp_result != null && hp_result.delta > 0);
					m_Enemys[i].m_pPrefix		= hero.pSprite;
					m_Enemys[i].m_cType			= list[i].type;
					m_Enemys[i].m_cElement		= list[i].element;

					m_Enemys[i].m_Type.spriteName	= (list[i].type + 4).ToString("0000");
					if (list[i].element > 0)
					{
						m_Enemys[i].m_Element.spriteName		= (list[i].element + 30).ToString("0000");
					}
					else
					{
						m_Enemys[i].m_Element.spriteName		= string.Empty;
					}
					m_Enemys[i].m_Element.MakePixelPerfect();

					if ( list[i].rank >= 4 )
					{
						byte rank						= list[i].rank >= 6 ? (byte)6 : (byte)list[i].rank;
						int effect						= 490 + (rank - 3) + list[i].element * 10;
						GameObject obj					= GData.dataLoadManager.LoadObject("Data/par" + effect.ToString("0000") + "/par" + effect.ToString("0000"));
						if ( obj != null )
						{
							obj							= UnityEngine.Object.Instantiate(obj) as GameObject;
							obj.transform.parent		= m_Enemys[i].transform;
							NGUITools.SetLayer(obj, m_Enemys[i].gameObject.layer);
							obj.transform.localPosition	= Vector3.zero;
							foreach ( ParticleSystem ps in obj.GetComponentsInChildren<ParticleSystem>() )
								ps.gameObject.AddComponent<ParticleScaler>();
						}
					}
					
					m_Enemys[i].m_Animation.transform.parent.localScale = 
						new Vector3(hero.fScale, hero.fScale, 1);
					
					m_Enemys[i].Idle();
				}
				else
				{
					m_Enemys[i].gameObject.SetActive(false);
				}
			}

			for ( int i = list.Count ; i < m_Enemys.Length ; ++i )
			{
				m_Enemys[i].gameObject.SetActive(false);
			}

			SetCooldown();
		}
		else
		{
			// The loop stops at the shorter of the two arrays. types and elements are read with
			// the same index as monsterDatas.
			for ( int i = 0 ; i < m_Enemys.Length && i < ar.monsterDatas.Length ; ++i )
			{
				if ( ar.monsterDatas[i] == null )
				{
					m_Enemys[i].gameObject.SetActive(false);
					continue;
				}

				GameObject atlas_data = GData.dataLoadManager.LoadObject(ar.monsterDatas[i].pAtlas);
				if (atlas_data == null)
				{
					m_Enemys[i].m_Animation.GetComponent<UISprite>().atlas = null;
				}
				else
				{
					m_Enemys[i].m_Animation.GetComponent<UISprite>().atlas = atlas_data.GetComponent<UIAtlas>();
				}

				BattleAI.HPResult hp_result = m_BattleAI.GetCurrentHPResult(m_CreateBattle.heros.Length + i);
				if ( hp_result != null )
					m_Enemys[i].SetHP(hp_result.rate);

				m_Enemys[i].name			= ar.monsterDatas[i].pName;
				// Same visibility rule as the PVP branch: no HP result, or a delta of zero or
				// less, hides the enemy.
				m_Enemys[i].gameObject.SetActive(hp_result != null && hp_result.delta > 0);
				m_Enemys[i].m_pPrefix		= ar.monsterDatas[i].pSprite;
				m_Enemys[i].m_cType			= ar.types[i];
				m_Enemys[i].m_cElement		= ar.elements[i];

				m_Enemys[i].m_Type.spriteName	= (ar.types[i] + 4).ToString("0000");
				if (ar.elements[i] > 0)
				{
					m_Enemys[i].m_Element.spriteName		= (ar.elements[i] + 30).ToString("0000");
				}
				else
				{
					m_Enemys[i].m_Element.spriteName		= string.Empty;
				}
				m_Enemys[i].m_Element.MakePixelPerfect();

				m_Enemys[i].m_Animation.transform.parent.localScale = 
						new Vector3(ar.monsterDatas[i].fScale, ar.monsterDatas[i].fScale, 1);
					
				m_Enemys[i].Idle();
			}

			for ( int i = ar.monsterDatas.Length ; i < m_Enemys.Length ; ++i )
			{
				m_Enemys[i].gameObject.SetActive(false);
			}

			SetCooldown();
		}
	}

	void	SetCooldown()
	{
		// The cooldown array holds heroes first, then enemies; with 3 heroes and 6 values, enemy
		// slots 0 to 2 take value[3] to value[5].
		int[] value				= m_BattleAI.GetCooldown();
		for ( int i = 0 ; i < m_CreateBattle.heros.Length ; ++i )
			m_Adventurers[i].m_nCooldown	= value[i];

		for ( int i = 0 ; i < m_CreateBattle.heros.Length && i < value.Length ; ++i )
		{
			// A hero at cooldown 0 gets the EnableCast coroutine and any other value gets
			// DisableCast; both run on this window.
			if ( value[i] == 0 )
			{
				StartCoroutine(m_Adventurers[i].EnableCast());
			}
			else
			{
				StartCoroutine(m_Adventurers[i].DisableCast());
			}
		}

		for ( int i = m_CreateBattle.heros.Length ; i < value.Length ; ++i )
		{
			m_Enemys[i - m_CreateBattle.heros.Length].m_nCooldown			= value[i];
			m_Enemys[i - m_CreateBattle.heros.Length].m_Cooldown.text		= value[i].ToString();
			// Enemy cooldown sprite and label flicker once the value is 1 or less.
			m_Enemys[i - m_CreateBattle.heros.Length].m_CDSprite.SetFlicker(value[i] <= 1);
			m_Enemys[i - m_CreateBattle.heros.Length].m_CDLabel.SetFlicker(value[i] <= 1);
		}
	}

	public void				SetAtk()
	{
		long[] values		= m_BattleAI.GetAtk();
		// Attack values are written only to hero slots that have a value.
		for ( int i = 0 ; i < m_CreateBattle.heros.Length && i < values.Length ; ++i )
			m_Adventurers[i].m_Atk.text = values[i].ToString();
	}
	
	// Flop
	void					SetRuneFlop()
	{
		// Destroy is deferred to the end of the frame, so childCount stays fixed while this loop
		// runs. DetachChildren then takes the dying icons off m_RuneFlop at once.
		for ( int i = 0 ; i < m_RuneFlop.childCount ; ++i )
			Destroy(m_RuneFlop.GetChild(i).gameObject);
		m_RuneFlop.DetachChildren();

		if ( !m_BattleAI.IsRuneFlop() )
			return;

		// Icons go 50 units apart: source runes, an arrow, then destination runes. With sources
		// {1,2} and destination {3}, icons sit at 0 and 50, the arrow at 100 and the destination
		// at 150. Each sprite name is "0" + (527 + value), so value 2 gives "0529".
		int count					= 0;
		List<int> list				= m_BattleAI.GetTargetRune();
		List<int> dest				= m_BattleAI.GetDestRune();
		// Nothing is drawn unless both lists are non-empty.
		if ( list.Count > 0 && dest.Count > 0 )
		{	
			foreach ( int value in list )
			{
				UISprite pop		= UnityEngine.Object.Instantiate(m_FlopIcon) as UISprite;
				pop.gameObject.transform.parent			= m_RuneFlop;
				pop.gameObject.transform.localPosition	= new Vector3(50 * count, 0, 0);
				pop.spriteName			= "0" + ((int)527 + value).ToString();
				pop.MakePixelPerfect();
				++count;
			}
		
			UISprite chage				= UnityEngine.Object.Instantiate(m_ChangeArrow) as UISprite;
			chage.gameObject.transform.parent		= m_RuneFlop;
			chage.gameObject.transform.localPosition= new Vector3(50 * count, 0, 0);
			++count;
		
			foreach ( int value in dest )
			{
				UISprite pop		= UnityEngine.Object.Instantiate(m_FlopIcon) as UISprite;
				pop.gameObject.transform.parent			= m_RuneFlop;
				pop.gameObject.transform.localPosition	= new Vector3(50 * count, 0, 0);
				pop.spriteName			= "0" + ((int)527 + value).ToString();
				pop.MakePixelPerfect();
				++count;
			}
		}
	}

	void					InitBuff(BattleAI.BuffResult[] ars)
	{
		for ( int i = 0 ; i < ars.Length ; ++i )
		{
			if ( ars[i] == null )
				continue;
			
			AdventurerControll ac		= GetControllByIndex(ars[i].owner);
			if ( ac == null )
				continue;
					
			// Each fighter keeps one EffectBuff, which is reused.
			EffectBuff effect			= ac.gameObject.GetComponent<EffectBuff>();
			if ( effect == null )
			{
				effect					= ac.gameObject.AddComponent<EffectBuff>();
			}
				
			effect.m_Ar					= ars[i];
			// Switching it off and on makes Unity run the disable and enable callbacks again, even
			// when the component was already enabled.
			effect.enabled = false;
			effect.enabled = true;
		}
	}

	void					InitShield(BattleAI.ShieldResult[] ars)
	{
		for ( int i = 0 ; i < ars.Length ; ++i )
		{
			if ( ars[i] == null )
				continue;

			// Wait 0 is passed. On the first call m_ShieldTemps is empty, so the display is built
			// at once through UpdateShield.
			CreateShieldResult(ars[i], 0);
		}
	}

	public void				SetHeroHPText(long hp)
	{
		m_HeroHPText.text						= hp + "/" + m_BattleAI.m_HerosMaxHP.ToString();
	}

	public void				SetHeroHPBar(long hp)
	{	
		// Float division, so a zero max HP gives infinity or NaN rather than an exception.
		SetHeroHPBar((float)hp / (float)m_BattleAI.m_HerosMaxHP);
	}

	public void				SetHeroHPBar(float rate)
	{	
		// Two bar styles. With sprite "0010_2" the bar is built from three pieces. Above 0.2,
		// piece 1 is full and piece 2 is scaled by rate. From 0.1 to 0.2, only piece 1 shows,
		// scaled by rate / 0.2, so 0.15 gives 0.75. Below 0.1, piece 1 is held at half length and
		// piece 3 is moved right by scale.x * rate / 0.4, so 0.05 with scale.x 200 gives 25 units.
		if ( m_HeroHP2.spriteName == "0010_2" )
		{
			m_HeroHP2.type				= UISprite.Type.Sliced;

			m_HeroHP2.transform.localPosition	= new Vector3(-141, -121, -4);
			if ( rate > 0.2f )
			{
				m_HeroHP1.transform.localScale	= m_HeroHPScale1;

				m_HeroHP2.gameObject.SetActive(true);
				m_HeroHP2.transform.localScale	= Vector3.Scale(m_HeroHPScale2, new Vector3(rate, 1, 1));

				m_HeroHP3.gameObject.SetActive(false);
			}
			else if ( rate >= 0.1f )
			{
				m_HeroHP1.transform.localScale	= Vector3.Scale(m_HeroHPScale1, new Vector3(rate / 0.2f, 1, 1));

				m_HeroHP2.gameObject.SetActive(false);
				m_HeroHP3.gameObject.SetActive(false);
			}
			else
			{
				m_HeroHP1.transform.localScale	= Vector3.Scale(m_HeroHPScale1, new Vector3(0.5f, 1, 1));

				m_HeroHP2.gameObject.SetActive(false);
				m_HeroHP3.transform.position	= m_HeroHP1.transform.position + Vector3.back + Vector3.right * m_HeroHPScale1.x * rate / 0.4f;
				m_HeroHP3.gameObject.SetActive(true);
			}
		}
		else
		{
			// Any other sprite uses a horizontal filled sprite whose fill amount is the rate,
			// placed and stretched to double height.
			m_HeroHP2.transform.localPosition	= new Vector3(-151, -116, -4);
			m_HeroHP2.transform.localScale			= Vector3.Scale(m_HeroHPScale2, new Vector3(1, 2, 1));

			m_HeroHP2.type				= UISprite.Type.Filled;
			m_HeroHP2.fillDirection		= UISprite.FillDirection.Horizontal;
			m_HeroHP2.fillAmount		= rate;
		}
	}

	public void				OpenHeroComment(string name, int element, int type, string skill, int cooldown, int[] Puzzle, string PuzzleComment)
	{
		foreach ( UISprite sp in m_HeroCommentBase )
			sp.gameObject.SetActive(true);

		// Element and type names are string-table lookups offset by the value minus one, so
		// element 1 reads entry 641 and type 1 reads entry 631.
		string comment			= string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(231).pString, 
									new object[]{name,
												 _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)(641 + element - 1)).pString,
												 _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)(631 + type - 1)).pString,
												 skill}) + "\n";

		// A positive cooldown adds a label and the number. int.MinValue and -int.MaxValue are
		// marker values that each add a fixed string, and 0 or any other negative value adds
		// nothing.
		if ( cooldown > 0 )
		{
			comment				= comment + 
									_GAMEDATA_<uint, _STRINGDATA_>.GetData(247).pString + cooldown.ToString();
		}
		else if ( cooldown == int.MinValue )
		{
			comment				+= _GAMEDATA_<uint, _STRINGDATA_>.GetData(246).pString;
		}
		else if ( cooldown == -int.MaxValue )
		{
			comment				+= _GAMEDATA_<uint, _STRINGDATA_>.GetData(253).pString;
		}
		
		m_HeroComment.text		= comment;
		// Type and element badges use offsets 36 and 30, so type 2 shows "0038".
		m_HeroCommentType.spriteName		= (36 + type).ToString("0000");
		m_HeroCommentType.MakePixelPerfect();
		m_HeroCommentElement.spriteName		= (30 + element).ToString("0000");
		m_HeroCommentElement.MakePixelPerfect();
	
		m_HeroComment.gameObject.SetActive(true);
		m_HeroCommentType.gameObject.SetActive(true);
		m_HeroCommentElement.gameObject.SetActive(true);
		
		m_PuzzleTitle.text		= string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(139).pString, PuzzleComment);
		m_PuzzleTitle.gameObject.SetActive(true);
		m_PuzzleSet.gameObject.SetActive(true);

		// The puzzle grid is filled from the passed array using the hero's type.
		m_PuzzleSet.SetData(Puzzle, (byte)type, false);
		m_PuzzleSet.SetType(type);
	}

	void					CloseHeroComment()
	{
		foreach ( UISprite sp in m_HeroCommentBase )
			sp.gameObject.SetActive(false);
		
		m_HeroComment.gameObject.SetActive(false);
		m_HeroCommentType.gameObject.SetActive(false);
		m_HeroCommentElement.gameObject.SetActive(false);
		
		m_PuzzleTitle.gameObject.SetActive(false);
		m_PuzzleSet.gameObject.SetActive(false);
	}
	bool					EnableEffects()
	{
		// Switches on each disabled effect whose enable time has passed. It returns true only when
		// every non-null entry is enabled, so OnStart keeps polling until the last delayed effect
		// starts.
		bool result				= true;

		foreach ( EffectBase effect in m_Effects )
		{
			// Destroyed components compare equal to null in Unity and are skipped.
			if ( effect == null )
				continue;
			
			if ( !effect.enabled && Time.time >= effect.m_fEnableTime )
			{
				effect.enabled	= true;
			}
			
			if ( !effect.enabled )
				result			= false;
		}

		return result;
	}

	public bool				HasEffect()
	{
		// An effect counts until its component is destroyed, because Unity's == null is true for
		// destroyed components. Buffs are ignored, since they stay attached between steps.
		foreach ( EffectBase effect in m_Effects )
		{
			if ( effect != null && (effect is EffectBuff) == false )
				return true;
		}
		
		return false;
	}

	public AdventurerControll	GetControllByIndex(int index)
	{
		// Index space is heroes first, then enemies; with 3 heroes, index 4 maps to m_Enemys[1].
		// An index past both arrays throws.
		return index < m_CreateBattle.heros.Length ? m_Adventurers[index] :
												 m_Enemys[index - m_CreateBattle.heros.Length];
	}

	float					CreateAttackResult(BattleAI.AttackResult ar, float wait2)
	{
		// With effects turned off in the settings, an attack adds no visuals and does not push the
		// timeline forward.
		if( PlayerPrefs.GetInt("SystemEffect", 1) == 0 ) { return wait2; }
		AdventurerControll ac		= GetControllByIndex(ar.owner);
		if ( ac == null )
		{
			// A missing owner still advances the timeline by the default 0.4 seconds.
			return wait2 + 0.4f;
		}
		
		_EFFECTDATA_ createParticleData= null;
		_EFFECTDATA_ dvpar			 = null;

		// Marks where this attack's new effects begin in m_Effects. After each data row, every
		// entry from here onward gets that row's data, the attack and the start time.
		int count					= m_Effects.Count;
		// Rows are processed in the order Range returns them. The particle modifier cases attach
		// to particles made by the most recent Create*Particle row of this same attack, found
		// through m_EffectData and m_Ar.
		foreach ( _EFFECTDATA_ data in _EFFECTDATA_.Range(ar.effect) )
		{
			switch ( data.cType )
			{
				case _EFFECTDATA_.Type.JumpAttack:			m_Effects.Add(ac.gameObject.AddComponent<EffectJumpAttack>()); break;
				case _EFFECTDATA_.Type.Attack:				m_Effects.Add(ac.gameObject.AddComponent<EffectAttack>()); break;
				case _EFFECTDATA_.Type.Cast:				m_Effects.Add(ac.gameObject.AddComponent<EffectCast>()); break;
				case _EFFECTDATA_.Type.AttackerBlurColor:	m_Effects.Add(ac.gameObject.AddComponent<EffectAttackerBlur>()); break;
				case _EFFECTDATA_.Type.DefenderColor:
				{
					foreach ( int defender in ar.defenders )
					{
						if ( GetControllByIndex(defender) != null )
							m_Effects.Add(GetControllByIndex(defender).gameObject.AddComponent<EffectDefenderScale>());
					}
				}
				break;
				case _EFFECTDATA_.Type.DefenderMove:
				{
					foreach ( int defender in ar.defenders )
					{
						if ( GetControllByIndex(defender) != null )
							m_Effects.Add(GetControllByIndex(defender).gameObject.AddComponent<EffectDefenderMove>());
					}
				}
				break;
				case _EFFECTDATA_.Type.DefenderReborn:
				{
					foreach ( int defender in ar.defenders )
					{
						if ( GetControllByIndex(defender) != null )
							m_Effects.Add(GetControllByIndex(defender).gameObject.AddComponent<EffectDefenderReborn>());
					}
					break;
				}
				case _EFFECTDATA_.Type.DefenderEffect:
				{
					// Only recorded here; its start time decides the wait returned to OnStart.
					dvpar			= data;
					break;
				}
				case _EFFECTDATA_.Type.CreateAttackParticle:
				{
					createParticleData		= data;
					m_Effects.Add(ac.gameObject.AddComponent<EffectAttackerParticle>());
					break;
				}
				case _EFFECTDATA_.Type.CreateDefendParticle:
				{
					createParticleData		= data;
					foreach ( int defender in ar.defenders )
					{
						if ( GetControllByIndex(defender) != null ) 
							m_Effects.Add(GetControllByIndex(defender).gameObject.AddComponent<EffectDefenderParticle>());
					}
					break;
				}
				case _EFFECTDATA_.Type.CreateWorldParticle:
				{
					createParticleData		= data;
					m_Effects.Add(ac.gameObject.AddComponent<EffectWorldParticle>());
					break;
				}
				case _EFFECTDATA_.Type.RemoveParticle:
				{
					foreach ( EffectBase effect in m_Effects.FindAll(r => r.m_EffectData == createParticleData && r.m_Ar == ar) )
					{
						EffectParticleRemove er = effect.gameObject.AddComponent<EffectParticleRemove>();
						er.m_CreateParticle		= effect;
						m_Effects.Add(er);
					}
					break;
				}
				case _EFFECTDATA_.Type.FadeOut:
				{
					foreach ( EffectBase effect in m_Effects.FindAll(r => r.m_EffectData == createParticleData && r.m_Ar == ar) )
					{
						EffectParticleFade ef = effect.gameObject.AddComponent<EffectParticleFade>();
						ef.m_CreateParticle		= effect;
						m_Effects.Add(ef);
					}
					break;
				}
				case _EFFECTDATA_.Type.Scale:
				{
					foreach ( EffectBase effect in m_Effects.FindAll(r => r.m_EffectData == createParticleData && r.m_Ar == ar) )
					{
						EffectParticleScale es = effect.gameObject.AddComponent<EffectParticleScale>();
						es.m_CreateParticle		= effect;
						m_Effects.Add(es);
					}
					break;
				}
				case _EFFECTDATA_.Type.MoveDirection:
				{
					foreach ( EffectBase effect in m_Effects.FindAll(r => r.m_EffectData == createParticleData && r.m_Ar == ar) )
					{
						EffectParticleMoveDir em = effect.gameObject.AddComponent<EffectParticleMoveDir>();
						em.m_CreateParticle		= effect;
						m_Effects.Add(em);
					}
					break;
				}
				case _EFFECTDATA_.Type.TraceTarget:
				{
					foreach ( EffectBase effect in m_Effects.FindAll(r => r.m_EffectData == createParticleData && r.m_Ar == ar) )
					{
						EffectParticleTraceLinear et = effect.gameObject.AddComponent<EffectParticleTraceLinear>();
						et.m_CreateParticle		= effect;
						m_Effects.Add(et);
					}
					// Numbers the new trace effects 0, 1, 2 in order; count still marks the first
					// entry added for this row.
					for ( int i = 0 ; count + i < m_Effects.Count ; ++i )
					{
						(m_Effects[count + i] as EffectParticleTraceLinear).m_Index = i;
					}
					break;
				}
				case _EFFECTDATA_.Type.TraceParabola:
				{
					foreach ( EffectBase effect in m_Effects.FindAll(r => r.m_EffectData == createParticleData && r.m_Ar == ar) )
					{
						EffectParticleParabola ep = effect.gameObject.AddComponent<EffectParticleParabola>();
						ep.m_CreateParticle		= effect;
						m_Effects.Add(ep);
					}
					break;
				}
				case _EFFECTDATA_.Type.TraceDrag:
				{
					foreach ( EffectBase effect in m_Effects.FindAll(r => r.m_EffectData == createParticleData && r.m_Ar == ar) )
					{
						EffectParticleDrag ed = effect.gameObject.AddComponent<EffectParticleDrag>();
						ed.m_CreateParticle		= effect;
						m_Effects.Add(ed);
					}
					break;
				}
				case _EFFECTDATA_.Type.ParticleRotate:
				{
					foreach ( EffectBase effect in m_Effects.FindAll(r => r.m_EffectData == createParticleData && r.m_Ar == ar) )
					{
						EffectParticleRotate er	= effect.gameObject.AddComponent<EffectParticleRotate>();
						er.m_CreateParticle		= effect;
						m_Effects.Add(er);
					}
					break;
				}
				case _EFFECTDATA_.Type.Sound:
				{
					m_Effects.Add(ac.gameObject.AddComponent<EffectSound>());
					break;
				}
				case _EFFECTDATA_.Type.EarthQuake:
				{
					m_Effects.Add(ac.gameObject.AddComponent<EffectEarthQuake>());
					break;
				}
				default: break;
			}

			for ( ; count < m_Effects.Count ; ++count )
			{
				m_Effects[count].m_EffectData		= data;
				m_Effects[count].m_Ar				= ar;
				// An effect starts enabled only when there is no delay; otherwise EnableEffects
				// switches it on when its time comes.
				m_Effects[count].enabled			= (wait2 <= 0) ? true : false;
				m_Effects[count].m_fEnableTime		= Time.time + wait2;
			}
		}

		// The result is the delay for everything that follows this attack: wait2 plus the
		// DefenderEffect start time in milliseconds, so 0.2 and 600 give 0.8. Without that row the
		// delay is wait2 + 0.4.
		if ( dvpar != null )
		{
			return wait2 + dvpar.nStartTime / 1000.0f;
		}
		
		return wait2 + 0.4f;
	}

	void					CreateMissResult(BattleAI.MissResult ar, float wait)
	{
		AdventurerControll ac		= GetControllByIndex(ar.owner);
		if ( ac == null )
		{
			return;
		}
		
		// jump hp
		EffectBase eb				= ac.gameObject.AddComponent<EffectJumpHP>();
		// Every miss adds its own jump-number effect, starting after the wait.
		eb.m_Ar						= ar;
		eb.enabled					= false;
		eb.m_fEnableTime			= Time.time + wait;
		m_Effects.Add(eb);

		// miss
		EffectMiss effect			= ac.gameObject.GetComponent<EffectMiss>();
		if ( effect == null )
		{
			effect					= ac.gameObject.AddComponent<EffectMiss>();
			effect.enabled			= false;
			effect.m_fEnableTime	= Time.time + wait;
			m_Effects.Add(effect);
		}
		
		effect.m_Ar = ar;
	}
	
	void					CreateHPResult(BattleAI.HPResult ar, float wait)
	{
		AdventurerControll ac		= GetControllByIndex(ar.owner);
		if ( ac == null )
		{
			return;
		}

		// jump hp
		EffectBase effect			= ac.gameObject.AddComponent<EffectJumpHP>();
		effect.m_Ar					= ar;
		effect.enabled				= false;
		effect.m_fEnableTime		= Time.time + wait;
		m_Effects.Add(effect);
		
		// decay hp
		if ( ar.owner < m_CreateBattle.heros.Length )
		{
			EffectDecayHeroHP heros_hp = m_Adventurers[0].gameObject.GetComponent<EffectDecayHeroHP>();
			if ( heros_hp == null )
			{
				heros_hp				= m_Adventurers[0].gameObject.AddComponent<EffectDecayHeroHP>();
				heros_hp.enabled		= false;
				heros_hp.m_fEnableTime	= Time.time + wait;
				m_Effects.Add(heros_hp);
			}
			heros_hp.m_Ar = ar;
		}
		else
		{
			EffectDecayHP decayhp	= ac.gameObject.GetComponent<EffectDecayHP>();
			if ( decayhp == null )
			{
				decayhp					= ac.gameObject.AddComponent<EffectDecayHP>();
				decayhp.enabled			= false;
				decayhp.m_fEnableTime	= Time.time + wait;
				m_Effects.Add(decayhp);
			}
			
			decayhp.m_Ar = ar;
		}
	}
	
	void					CreateHurtResult(BattleAI.HurtResult ar, float wait)
	{
		AdventurerControll ac		= GetControllByIndex(ar.owner);
		if ( ac == null )
		{
			return;
		}
		
		// While a hurt effect exists on the fighter, later hurts are dropped.
		if ( ac.gameObject.GetComponent<EffectHurt>() != null )
			return;

		EffectBase eb				= ac.gameObject.AddComponent<EffectHurt>();
		eb.m_Ar						= ar;
		eb.enabled					= false;
		eb.m_fEnableTime			= Time.time + wait;
		m_Effects.Add(eb);
	}
	
	void					CreateDeadResult(BattleAI.DeadResult ar, float wait)
	{
		AdventurerControll ac		= GetControllByIndex(ar.owner);
		if ( ac == null )
		{
			return;
		}

		// A repeat death pushes the existing effect's start later, never earlier; for example a
		// start at 5.0, with now 4.0 and wait 1.5, becomes 5.5.
		EffectBase eb				= ac.gameObject.GetComponent<EffectDead>();
		if ( eb != null )
		{
			eb.m_fEnableTime		= Mathf.Max(eb.m_fEnableTime, Time.time + wait);
			return;
		}
		
		eb							= ac.gameObject.AddComponent<EffectDead>();
		eb.m_Ar						= ar;
		eb.enabled					= false;
		eb.m_fEnableTime			= Time.time + wait;
		m_Effects.Add(eb);

		// The buff display is set to the empty result and enabled.
		EffectBuff buff				= ac.gameObject.GetComponent<EffectBuff>();
		if ( buff != null )
		{
			buff.m_Ar				= BattleAI.BuffResult.Empty;
			buff.enabled			= true;
		}
	}

	void					CreateRebornResult(BattleAI.RebornResult ar, float wait)
	{
		AdventurerControll ac		= GetControllByIndex(ar.owner);
		if( ac == null )
		{
			return;
		}
		// Only one reborn effect at a time per fighter.
		if(ac.gameObject.GetComponent<EffectReborn>() != null)
		{
			return;
		}
		// The fighter is activated before its reborn effect is scheduled.
		ac.gameObject.SetActive(true);
		EffectBase eb				= ac.gameObject.AddComponent<EffectReborn>();
		eb.m_Ar						= ar;
		eb.enabled					= false;
		eb.m_fEnableTime			= Time.time + wait;
		m_Effects.Add(eb);

	}

	void					CreateBuffResult(BattleAI.BuffResult ar, BattleAI.AttackResult attackresult, float wait)
	{
		AdventurerControll ac		= GetControllByIndex(ar.owner);
		if ( ac == null )
		{
			return;
		}

		// One buff component per fighter is reused. Each buff in the step adds its triggering
		// attack to m_AttackResults, which OnStart clears at the start of every step. The same
		// component can be listed in m_Effects more than once.
		EffectBuff effect			= ac.gameObject.GetComponent<EffectBuff>();
		if ( effect == null )
		{
			effect					= ac.gameObject.AddComponent<EffectBuff>();
		}
		effect.m_Ar					= ar;
		effect.m_AttackResults.Add(attackresult);
		effect.enabled				= false;
		effect.m_fEnableTime		= Time.time + wait;
		m_Effects.Add(effect);
	}
	
	void					CreateDropResult(BattleAI.DropResult ar, float wait)
	{
		AdventurerControll ac		= GetControllByIndex(ar.owner);
		if ( ac == null )
		{
			return;
		}
		
		EffectBase eb				= ac.gameObject.GetComponent<EffectDrop>();
		if ( eb != null )
		{
			eb.m_fEnableTime		= Mathf.Max(eb.m_fEnableTime, Time.time + wait);
			return;
		}
		
		eb							= ac.gameObject.AddComponent<EffectDrop>();
		eb.m_Ar						= ar;
		eb.enabled					= false;
		eb.m_fEnableTime			= Time.time + wait;
		m_Effects.Add(eb);
	}
	
	void					CreateMonsterResult(BattleAI.MonsterResult ar)
	{
		// A new wave rebuilds the enemy slots, then gives every visible enemy an effect that
		// starts at once.
		InitMonster(ar);
		
		for ( int i = 0 ; i < m_Enemys.Length ; ++i )
		{
			if ( !m_Enemys[i].gameObject.activeInHierarchy )
				continue;
				
			EffectBase eb			= m_Enemys[i].gameObject.AddComponent<EffectMonster>();
			eb.m_Ar					= ar;
			m_Effects.Add(eb);
		}

		// Boss waves switch tracks, and may show the boss warning.
		if ( m_BattleAI.Boss )
			OnMusic();

		// Link runes are reset only when SkillOrderSet is not pressing.
		if ( !SkillOrderSet.m_Pressing )
		{
			SkillOrderSet.ResetLinkRune();
		}
	}

	void					CreateRuneResult(BattleAI.RuneResult ar, float wait)
	{
		StartCoroutine(SkillOrderSet.ChangeRune(ar, wait));
	}

	void					CreateLimitResult(BattleAI.LimitResult ar)
	{
		// The limit effect lives on m_Adventurers[0]. It is created only for a positive limit and
		// cancelled when the limit drops to zero or below; either way it receives the latest
		// result.
		EffectLimit effect			= m_Adventurers[0].GetComponent<EffectLimit>();
		if ( ar.limit > 0 && effect == null )
		{
			effect					= m_Adventurers[0].gameObject.AddComponent<EffectLimit>();
		}

		if ( effect != null )
		{
			effect.m_Ar				= ar;
		}
		
		if ( ar.limit <= 0 && effect != null )
		{
			effect.CancelLimit();
		}
	}

	void					CreateShieldResult(BattleAI.ShieldResult ar, float wait)
	{
		AdventurerControll ac		= GetControllByIndex(ar.owner);
		if ( ac == null )
		{
			return;
		}
		
		// init is true when shields were shown before. Each new shield value removes one matching
		// entry from the old list, and whatever is left first is the shield that vanished, passed
		// on as the effect type. For example the old list [2,1] (stored reversed) and new shields
		// [1] leave [2], so the type is 2.
		bool init					= m_ShieldTemps.Count > 0;
		int effect					= 0;
		
		for ( int i = 0 ; i < ar.shields.Length ; ++i )
		{
			if ( m_ShieldTemps.Contains(ar.shields[i]) )
				m_ShieldTemps.Remove(ar.shields[i]);
		}
		
		if ( m_ShieldTemps.Count > 0 )
			effect					= m_ShieldTemps[0];
		
		m_ShieldTemps.Clear();
		// The new list is stored reversed for the next comparison.
		for ( int i = ar.shields.Length - 1 ; i >= 0 ; --i )
		{
			m_ShieldTemps.Add(ar.shields[i]);
		}
		
		// With earlier shields the change is animated by a delayed EffectShield. Otherwise the
		// icons are drawn at once.
		if ( init )
		{
			EffectShield eb			= ac.gameObject.AddComponent<EffectShield>();
			eb.m_Ar					= ar;
			eb.enabled				= false;
			eb.m_fEnableTime		= Time.time + wait;
			eb.m_EffectType			= effect;
			m_Effects.Add(eb);
		}
		else
		{
			UpdateShield(ar);
		}
	}
	
	public void				UpdateShield(BattleAI.ShieldResult ar)
	{
		AdventurerControll ac		= GetControllByIndex(ar.owner);
		if ( ac == null )
		{
			return;
		}

		// No shields clears the comparison list and destroys the background and all icons.
		if ( ar.shields.Length <= 0 )
		{
			m_ShieldTemps.Clear();

			if ( m_ShieldBG != null )
			{
				Destroy(m_ShieldBG.gameObject);
				m_ShieldBG			= null;
			}

			for ( int i = 0 ; i < m_Shields.Length ; ++i )
			{
				if ( m_Shields[i] != null )
				{
					Destroy(m_Shields[i].gameObject);
					m_Shields[i]	= null;
				}
			}
		}
		else
		{
			// The background is created once and parented to the owner at that time.
			if ( m_ShieldBG == null )
			{
				m_ShieldBG										= UnityEngine.Object.Instantiate(m_CachedShieldBG) as UISprite;
				m_ShieldBG.gameObject.transform.parent			= ac.gameObject.transform;
				m_ShieldBG.gameObject.transform.localPosition	= new Vector3(0, 35, -5);
				m_ShieldBG.gameObject.transform.localScale		= new Vector3(180, 40, 1);
			}

			int count = 0;
			// Walks from the highest slot down, so the last shield is leftmost. With 3 shields,
			// slot 2 sits at x -70, slot 1 at -35 and slot 0 at 0. At most m_Shields.Length
			// shields are drawn.
			for ( int i = m_Shields.Length - 1 ; i >= 0 ; --i )
			{
				if ( i < ar.shields.Length )
				{
					if ( m_Shields[i] == null )
					{
						m_Shields[i]									= UnityEngine.Object.Instantiate(m_CachedShield) as UISprite;
						m_Shields[i].gameObject.transform.parent		= ac.gameObject.transform;
					}

					// Shield value 1 and value 2 each have their own icon; every other value
					// shares a third.
					if ( ar.shields[i] == 1 )
					{ // Common
						m_Shields[i].spriteName							= "0536";
					}
					else if ( ar.shields[i] == 2 )
					{ // Damage
						m_Shields[i].spriteName							= "0537";
					}
					else
					{ // Life
						m_Shields[i].spriteName							= "0538";
					}
					m_Shields[i].gameObject.transform.localPosition		= new Vector3(-70 + 35 * count, 35, -10);
					m_Shields[i].gameObject.transform.localScale		= new Vector3(30, 30, 1);

					++count;
				}
				else if ( m_Shields[i] != null )
				{
					Destroy(m_Shields[i].gameObject);
					m_Shields[i]	= null;
				}
			}
		}
	}

	void					CreatePuzzleResult(BattleAI.PuzzleResult ar)
	{
		AdventurerControll ac		= GetControllByIndex(ar.owner);
		if ( ac == null )
		{
			return;
		}

		// The puzzle effect starts enabled, with no delay.
		EffectPuzzle effect			= ac.gameObject.AddComponent<EffectPuzzle>();
		effect.m_Ar					= ar;
		m_Effects.Add(effect);
	}

	void					CreateBonusLinkResult(BattleAI.BonusLinkResult ar)
	{
		m_BonusLink.SetData(ar.BonusLinks);
	}

	public void				SetEliminate(bool all)
	{
		AudioClip clip;
		// Two clips, one for the whole-board case and one for the partial case; if the clip does
		// not load, no sound plays.
		if (all)
			clip = GData.dataLoadManager.LoadAsAudioClip("Data/snd915");
		else
			clip = GData.dataLoadManager.LoadAsAudioClip("Data/snd914");

		if (clip != null)
		{
			NGUITools.PlaySound(clip);
		}
	}
	
	public IEnumerator CancelLimit()
	{
		// Polls the AI once per frame until LoadOrder(0) reports success, then stores the order
		// list.
		while ( !m_BattleAI.LoadOrder(0) )
			yield return null;

		SaveOrder();
	}

	public void				SaveOrder()
	{
		// The seed is stored with the orders, so LoadOrder replays them only into a battle with
		// the same seed.
		PlayerPrefs.SetInt("BattleSeed", m_CreateBattle.seed);
		PlayerPrefs.SetString("BattleOrder", ProtocolBase.ArrayToString(m_BattleAI.Orders));
	}

	protected bool			LoadOrder()
	{
		// A different seed, an empty string or a parse failure returns false and replays nothing;
		// the caller in M2C_CreateBattle ignores the result.
		if ( PlayerPrefs.GetInt("BattleSeed", 0) != m_CreateBattle.seed )
			return false;

		string orders			= PlayerPrefs.GetString("BattleOrder", string.Empty);
		short[] value			= null;
		if ( orders == string.Empty || !ProtocolBase.ParseArray(ref orders, ref value) )
			return false;
		
		// Replays the saved orders, then calls LoadOrder(0) as CancelLimit does.
		m_BattleAI.LoadOrder(value);
		m_BattleAI.LoadOrder(0);
			
		return true;
	}

	// Warning
	public void WarningDestory()
	{
		// Calls OnStart by name on this GameObject's components.
		SendMessage("OnStart");
	}

	public IEnumerator OnStart()
	{
		// The battle camera and the rune camera are off while a step plays. The rune camera comes
		// back during effect waits only when no elimination or rune change is running.
		GData.m_CameraBattle.enabled = false;
		m_RuneCamera.enabled			= false;

		// No step starts while runes are still being eliminated or flying.
		while ( SkillOrderSet.Eliminating || SkillOrderSet.RuneFlying )
		{
			yield return null;
		}

		if ( m_LinkTip.gameObject.activeSelf )
		{
			m_LinkTip.gameObject.SetActive(false);
		}

		// StartScreenEffect
		if(!bIsScreenOpen)
		{
			StartCoroutine(StartScreenEffect());
		}

		// Each pass plays one AI step: build its effects, wait until all have started, then wait
		// until every non-buff effect is gone.
		while ( m_BattleAI.ExecuteMain() )
		{
			m_Effects.Clear();
			foreach ( EffectBuff bf in m_BattleMainScreen.GetComponentsInChildren<EffectBuff>() )
			{
				bf.m_AttackResults.Clear();
			}

			// wait2 is the start time of the next attack and grows by 0.2 after each attack that
			// is not cast together. wait is the delay that attack returns, and it applies to every
			// later non-attack result. For example: attack A at 0 with a 300 ms DefenderEffect
			// gives wait 0.3 for its hits, then attack B starts at 0.2.
			float wait					= 0.0f;
			float wait2					= 0.0f;

			int count					= 0;
			BattleAI.AttackResult attackresult	= null;
			foreach ( BattleAI.ActionResult ar in m_BattleAI.m_ActionResules )
			{
				if ( ar is BattleAI.AttackResult ) ++count;

				if ( ar is BattleAI.AttackResult )
				{
					wait            = CreateAttackResult(attackresult = ar as BattleAI.AttackResult, wait2);
				}
				else if ( ar is BattleAI.MissResult )
				{
					CreateMissResult(ar as BattleAI.MissResult, wait);
				}
				else if ( ar is BattleAI.HPResult )
				{
					CreateHPResult(ar as BattleAI.HPResult, wait);
				}
				else if ( ar is BattleAI.HurtResult )
				{
					CreateHurtResult(ar as BattleAI.HurtResult, wait);
				}
				else if ( ar is BattleAI.DeadResult )
				{
					CreateDeadResult(ar as BattleAI.DeadResult, wait);
				}
				else if ( ar is BattleAI.RebornResult)
				{
					CreateRebornResult(ar as BattleAI.RebornResult, wait);
				}
				else if ( ar is BattleAI.BuffResult )
				{
					CreateBuffResult(ar as BattleAI.BuffResult, attackresult, wait);
				}
				else if ( ar is BattleAI.DropResult )
				{
					CreateDropResult(ar as BattleAI.DropResult, wait);
				}
				else if ( ar is BattleAI.MonsterResult )
				{
					CreateMonsterResult(ar as BattleAI.MonsterResult);
				}
				else if ( ar is BattleAI.RuneResult )
				{
					CreateRuneResult(ar as BattleAI.RuneResult, wait);
				}
				else if ( ar is BattleAI.LimitResult )
				{
					CreateLimitResult(ar as BattleAI.LimitResult);
				}
				else if ( ar is BattleAI.ShieldResult )
				{
					CreateShieldResult(ar as BattleAI.ShieldResult, wait);
				}
				else if ( ar is BattleAI.PuzzleResult )
				{
					CreatePuzzleResult(ar as BattleAI.PuzzleResult);
				}
				else if ( ar is BattleAI.BonusLinkResult )
				{
					CreateBonusLinkResult(ar as BattleAI.BonusLinkResult);
				}

				// The increment comes after the attack is created, so the first attack of a step
				// starts at once.
				if ( ar is BattleAI.AttackResult && !(ar as BattleAI.AttackResult).magicdata.CastTogether())
					wait2					+= 0.2f;
			}

			while ( !EnableEffects() )
			{
				if ( !m_RuneCamera.enabled && !SkillOrderSet.Eliminating && !SkillOrderSet.Changing )
						m_RuneCamera.enabled = true;
				yield return null;
			}

			// Any effect still disabled here is forced on.
			foreach ( EffectBase effect in m_Effects )
			{
				if ( effect == null ) continue;
				if ( effect.enabled == false )
					effect.enabled = true;
			}
			
			while ( HasEffect() )
			{
				if ( !m_RuneCamera.enabled && !SkillOrderSet.Eliminating && !SkillOrderSet.Changing )
						m_RuneCamera.enabled = true;
				yield return null;
			}

			SetRuneFlop();

			if ( m_WorldBossTime.gameObject.activeSelf )
			{
				int	   Delta = _PRICEDATA_.GetWorldBossTimes() - m_BattleAI.Action;
				if(Delta < 0) {
					Delta = 0;
				}
				m_WorldBossTime.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(395).pString, Delta);
			}			

			m_StageRound.text = string.Format("Battle {0}/{1}",
			                                  m_BattleAI.m_Round > m_PointData.nRound.Length ? m_PointData.nRound.Length : m_BattleAI.m_Round,
			                                  m_PointData.nRound.Length
			                                  );


		} // End of while
		
		// A leftover limit effect keeps the game at 1.5 times speed after the step loop.
		if ( GetComponentInChildren<EffectLimit>() != null )
			Time.timeScale			= 1.5f;
		else
			Time.timeScale			= 1.0f;

		BattleAI.Winner winner		= m_BattleAI.GetWinnder();
		
		// Same attempt rule as in M2C_CreateBattle, checked again after the steps have run.
		if ( m_PointData.uGroup == 4000 && m_BattleAI.Action >= _PRICEDATA_.GetWorldBossTimes() )
		{
			StartCoroutine(YouLose());
			OnMusic(false);
		}
		else
		if ( winner == BattleAI.Winner.None )
		{
			// Battle goes on: buffs come back on, cooldowns and attack values refresh, and input
			// cameras are re-enabled.
			foreach ( EffectBuff effect in m_BattleMainScreen.GetComponentsInChildren<EffectBuff>() )
			{
				effect.enabled = true;
			}
		
			SetCooldown();
			SetAtk();

			GData.m_CameraBattle.enabled = true;
			m_RuneCamera.enabled = true;
		}
		else if ( winner == BattleAI.Winner.Enemy )
		{
			SkillOrderSet.ResetLinkRune();
			m_RuneCamera.enabled = false;
			StartCoroutine(YouLose());
			OnMusic(false);
		}
		else if ( winner == BattleAI.Winner.Hero )
		{
			SkillOrderSet.ResetLinkRune();
			m_RuneCamera.enabled = false;
			StartCoroutine(YouWin());
			OnMusic(false);
		}
	} // End of Coroutine
	
	/// <summary>
	/// Whole seconds since 1970 UTC; Convert.ToInt32 rounds the double to the nearest integer.
	/// </summary>
	int getUnixTimeStamp(){ 
		int unixTime =  System.Convert.ToInt32 ( System.DateTime.UtcNow.Subtract( new System.DateTime(1970, 1, 1)).TotalSeconds );
		return unixTime;
	}
	
	IEnumerator GetActiveCode ()
	{
		SendBattleFinish();
		yield break;
	}
	bool SendBattleFinish ()
	{	
		// Used as a dialog callback. While a NowLoading instance exists no packet is posted. The
		// return value is true when no reborn dialog named "AskBattleReborn" is open.
		if (NowLoading.g_Instance != null) return CommonAskWnd.Get("AskBattleReborn") == null;

		 
		 TELRELIN.NetworkTasks.NetworkTask.PostPacket (
			(ProtocolBase)new C2M_BattleResult () {
				orders = m_BattleAI.Orders,
				SerialNum= m_ActiveSerialNumber,
				SerialPW= m_ActiveSerialPW
			}
			, this);
		return CommonAskWnd.Get("AskBattleReborn") == null;
	}

	IEnumerator YouLose()
	{
		while ( DialogWnd.g_Instance != null )
		{
			yield return null;
		}

		// Positions are captured so the slide-in can be offset from them and restored.
		Vector3[] pos			= new Vector3[m_Lose.Length];
		for ( int i = 0 ; i < pos.Length ; ++i )
		{
			pos[i]				= m_Lose[i].transform.localPosition;
		}
		
		m_FinishCollider.SetActive(true);
		m_FinishCollider.collider.enabled			= true;
		// The finish collider blocks touches, but its button message stays off for a loss.
		m_FinishCollider.GetComponent<UIButtonMessage>().enabled	= false;
		
		m_FinishBackground.gameObject.SetActive(true);
		m_LoseBackground.gameObject.SetActive(true);
		m_Lose[0].transform.parent.gameObject.SetActive(true);

		float time				= Time.time;
		// Each lose sprite slides in from 1024 units right over 0.4 seconds, eased by a cosine and
		// started 0.1 seconds after the previous one. For example sprite 2 at 0.4 seconds is 0.2
		// seconds into its move, so cos(pi/4) places it about 724 units right.
		while ( Time.time - time < 0.8f )
		{
			for ( int i = 0 ; i < pos.Length ; ++i )
			{
				if ( Time.time - time - i * 0.1f < 0.4f )
				{
					m_Lose[i].transform.localPosition	=
									pos[i] + Vector3.right * Mathf.Cos((Time.time - time - i * 0.1f) / 0.4f * Mathf.PI / 2f) * 1024f;
				}
				else
				{
					m_Lose[i].transform.localPosition	= pos[i];
				}
			}
			
			if ( Time.time - time < 0.4f )
			{
				m_LoseBackground.alpha	= (Time.time - time) / 0.4f;
			}
			else
			{
				m_LoseBackground.alpha	= 1.0f;
			}
			
			yield return null;
		}
		m_LoseBackground.alpha	= 1.0f;
		
		for ( int i = 0 ; i < pos.Length ; ++i )
		{
			m_Lose[i].transform.localPosition	= pos[i];
		}

		yield return new WaitForSeconds(0.2f);

		time					= Time.time;
		// The parent turns to the negated Euler angles over 0.1 seconds; srcrot is restored at the
		// end.
		Quaternion srcrot		= m_Lose[0].transform.parent.rotation;
		Quaternion dstrot		= Quaternion.Euler(-m_Lose[0].transform.parent.rotation.eulerAngles);
		while ( Time.time - time < 0.1f )
		{
			m_Lose[0].transform.parent.rotation	= Quaternion.Slerp(srcrot, dstrot, (Time.time - time) / 0.1f);
			yield return null;
		}
		m_Lose[0].transform.parent.rotation		= dstrot;

		yield return new WaitForSeconds(0.2f);

		pos						= new Vector3[m_LoseChip.Length];
		for ( int i = 0 ; i < pos.Length ; ++i )
		{
			pos[i]				= m_LoseChip[i].transform.localPosition;
		}

		m_LoseChip[0].transform.parent.gameObject.SetActive(true);

		CommonAskWnd ask		= null;
		
		// Groups 4000, 5000 and 6000 each get their own message, with SendBattleFinish on both
		// buttons. Other groups get a reborn offer only when the AI allows it; otherwise ask stays
		// null and the chip loop ends after one frame.
		if ( m_PointData.uGroup == 4000 ) // World Boss
		{
			ask = CommonAskWnd.CreateCommonAskWnd(string.Empty, 
			                                      _GAMEDATA_<uint, _STRINGDATA_>.GetData(383).pString, 
			                                      SendBattleFinish,
			                                      SendBattleFinish);
		}
		else if ( m_PointData.uGroup == 5000 )
		{
			ask = CommonAskWnd.CreateCommonAskWnd(string.Empty, 
			                                      _GAMEDATA_<uint, _STRINGDATA_>.GetData(1419).pString, 
			                                      SendBattleFinish,
			                                      SendBattleFinish);
		}
		else if ( m_PointData.uGroup == 6000 )
		{
			ask = CommonAskWnd.CreateCommonAskWnd(string.Empty, 
			                                      _GAMEDATA_<uint, _STRINGDATA_>.GetData(368).pString, 
			                                      SendBattleFinish,
			                                      SendBattleFinish);
		}
		else if ( m_BattleAI.Rebornable )
		{ 
			ask = CommonAskWnd.CreateCommonYesNoWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(368).pString,
			                                        string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(369).pString, _PRICEDATA_.GetReborn()),
			                                        OnReborn,
			                                        SendBattleFinish);
			// The dialog's black mark collider is disabled, and the dialog is named so OnDestroy,
			// SendBattleFinish and OpenBuyPoint can find it.
			ask.m_BlackMark.collider.enabled		= false;
			ask.name				= "AskBattleReborn";
		}

		bool closed				= false;
		while ( !closed )
		{
			for ( int i = 0 ; i < m_LoseChip.Length ; ++i )
			{
				m_LoseChip[i].gameObject.SetActive(true);
			}

			// Sprites and positions are shuffled separately, so chips land at each other's spots
			// each cycle.
			for ( int i = 0 ; i < m_LoseChip.Length ; ++i )
			{
				int r			= Utility.GetRandomInt(m_LoseChip.Length);
				UISprite tmp	= m_LoseChip[r];
				m_LoseChip[r] = m_LoseChip[i];
				m_LoseChip[i] = tmp;
				
				r				= Utility.GetRandomInt(m_LoseChip.Length);
				Vector3 tmp2	= pos[r];
				pos[r]			= pos[i];
				pos[i]			= tmp2;
			}
			
			time				= Time.time;
			// Chips drop up to 1024 units down over 0.5 seconds, each 0.1 seconds after the
			// previous one, then hide.
			while ( Time.time - time < 0.7f )
			{
				for ( int i = 0 ; i < m_LoseChip.Length ; ++i )
				{
					if ( Time.time - time - i * 0.1f < 0.0f )
					{
						m_LoseChip[i].transform.localPosition	= pos[i];
					}
					else if ( Time.time - time - i * 0.1f < 0.5 )
					{
						m_LoseChip[i].transform.localPosition	= 
							pos[i] + Vector3.up * (Mathf.Cos((Time.time - time - i * 0.1f) / 0.5f * Mathf.PI / 2.0f) - 1.0f) * 1024.0f;
					}
					else
					{
						m_LoseChip[i].gameObject.SetActive(false);
					}
				}
				yield return null;

				// The loop ends as soon as the dialog has been destroyed, since Unity's == null is
				// then true.
				if ( ask == null ) { closed = true; break; }
			}

			if ( closed ) break;
			
			for ( int i = 0 ; i < m_LoseChip.Length ; ++i )
			{
				m_LoseChip[i].gameObject.SetActive(false);
			}
			
			// The pause between chip cycles is random, from 3 to 6 seconds.
			float rr			= Utility.GetRandomFloat(3, 6);
			time				= Time.time;
			while ( Time.time - time < rr )
			{
				yield return null;
				if ( ask == null ) { closed = true; break; }
			}
		} 

		// Restores chip spots, hides the lose panel and undoes the rotation.
		for ( int i = 0 ; i < m_LoseChip.Length ; ++i )
		{
			m_LoseChip[i].transform.localPosition	= pos[i];
			m_LoseChip[i].gameObject.SetActive(false);
		}
		
		m_FinishCollider.SetActive(false);
		m_FinishBackground.gameObject.SetActive(false);
		m_LoseBackground.gameObject.SetActive(false);
		
		m_Lose[0].transform.parent.rotation = srcrot;
		m_Lose[0].transform.parent.gameObject.SetActive(false);
	}

	bool OnReborn()
	{
		// Asks for a reborn, sending how many orders have been played so far.
		TELRELIN.NetworkTasks.NetworkTask.PostPacket(new C2M_BattleReborn() { order_count = (short)m_BattleAI.Orders.Length});
		return false;
	}

	public void M2C_BattleReborn(M2C_BattleReborn protocol)
	{
		// Ticket 0 opens the point shop and leaves the reborn dialog for a retry.
		if( protocol.ticket == 0 )
		{
			StartCoroutine(OpenBuyPoint());
			return;
		}

		CommonAskWnd.Clear();

		AudioClip temp = GData.dataLoadManager.LoadAsAudioClip("Data/snd904");
		
		if (null != temp)
		{
			NGUITools.PlaySound(temp);
		}

		// Each accepted reborn appends the pair (orders played, ticket); for example an empty list
		// with 12 orders and ticket 7 becomes [12, 7].
		List<short> rbl			= new List<short>(m_CreateBattle.reborn_ticket);
		rbl.Add((short)m_BattleAI.Orders.Length);
		rbl.Add(protocol.ticket);
		m_CreateBattle.reborn_ticket = rbl.ToArray();
		
		if(GData.m_CameraTalk.GetComponent<Grayscale>())
			Destroy(GData.m_CameraTalk.GetComponent<Grayscale>());
		
		// The AI resumes from the ticket, a fresh OnStart loop begins, and the new state is saved
		// right away.
		m_BattleAI.LoadOrder(protocol.ticket);
		StartCoroutine(OnStart());
		
		SaveOrder();
		
		// Inactive heroes are switched on and given a reborn effect.
		for ( int i = 0 ; i < m_Adventurers.Length && i < m_CreateBattle.heros.Length ; ++i )
		{
			if(m_Adventurers[i].gameObject.activeInHierarchy)
				continue;

			m_Adventurers[i].gameObject.SetActive(true);
			m_Effects.Add(m_Adventurers[i].gameObject.AddComponent<EffectReborn>());

		}

		OnMusic(false);
	}

	IEnumerator OpenBuyPoint()
	{
		// Clones the shop template next to the original, waits one frame before opening it, and
		// hides the reborn dialog while the clone is active.
		BuyPointControll buypoint	= Instantiate(m_BuyPoint) as BuyPointControll;
		buypoint.transform.parent	= m_BuyPoint.transform.parent;
		buypoint.gameObject.SetActive(true);
		
		yield return null;
		
		buypoint.Open();
		
		CommonAskWnd ask			= CommonAskWnd.Get("AskBattleReborn");
		if ( ask != null ) ask.gameObject.SetActive(false);
		
		while ( buypoint.gameObject.activeInHierarchy )
			yield return null;
		
		Destroy(buypoint.gameObject);

		if ( ask != null ) ask.gameObject.SetActive(true);
	}
	
	IEnumerator YouWin()
	{
		while ( DialogWnd.g_Instance != null )
		{
			yield return null;
		}

		IsWin					= true;

		Vector3[] pos			= new Vector3[m_Win.Length];
		for ( int i = 0 ; i < pos.Length ; ++i )
		{
			pos[i]				= m_Win[i].transform.localPosition;
		}

		m_FinishCollider.SetActive(true);
		m_FinishCollider.collider.enabled = false;
		m_FinishBackground.gameObject.SetActive(true);
		m_Win[0].transform.parent.gameObject.SetActive(true);
		
		float time				= Time.time;
		// Win sprites slide in over 0.4 seconds, with sprite i eased by cos raised to 1/(i+1), so
		// later sprites trail behind. Halfway, sprite 0 is about 724 units out and sprite 1 about
		// 841.
		while ( Time.time - time < 0.4f )
		{
			for ( int i = 0 ; i < pos.Length ; ++i )
			{
				m_Win[i].transform.localPosition	= pos[i] + 
					Vector3.right * Mathf.Pow(Mathf.Cos((Time.time - time) / 0.4f * Mathf.PI / 2.0f), 1.0f / (i + 1)) * 1024.0f;
			}

			yield return null;
		}

		time					= Time.time;
		while ( Time.time - time < 0.3f )
		{
			// For 0.2 seconds sprites shake by up to 30 units times their index. Over 0.3 seconds
			// they squash in width toward 0.3 and stretch in height toward 1.8, peaking at 0.15
			// seconds.
			float t1			= Mathf.Cos((Time.time - time) / 0.2f * Mathf.PI + Mathf.PI / 2.0f);
			float t2			= Mathf.Sin((Time.time - time) / 0.3f * Mathf.PI);
			for ( int i = 0 ; i < pos.Length ; ++i )
			{
				if ( Time.time - time < 0.2f )
				{
					m_Win[i].transform.localPosition = pos[i] + Vector3.right * t1 * 30.0f * (float)i;
				}
				else
				{
					m_Win[i].transform.localPosition = pos[i];
				}
				
				// MakePixelPerfect resets the scale each frame, so the squash is applied to the
				// base size instead of compounding.
				m_Win[i].MakePixelPerfect();
				m_Win[i].transform.localScale	= new Vector3(m_Win[i].transform.localScale.x * Mathf.Lerp(1, 0.3f, t2),
															  m_Win[i].transform.localScale.y * Mathf.Lerp(1, 1.8f, t2), 1);
			}

			yield return null;
		}

		for ( int i = 0 ; i < pos.Length ; ++i )
		{
			m_Win[i].transform.localPosition = pos[i];
			m_Win[i].MakePixelPerfect();
		}

		// st firework
		GameObject firework		= new GameObject();
		firework.transform.parent	= m_FinishCollider.transform.parent;
		firework.layer			= m_FinishCollider.gameObject.layer;

		ParticleEmitter par		= (UnityEngine.Object.Instantiate(GData.dataLoadManager.LoadObject("Data/par0076/par0076")) as GameObject).GetComponent<ParticleEmitter>();
		par.gameObject.AddComponent<ParticleScaler>();
		par.transform.parent		= m_FinishCollider.transform.parent;
		par.gameObject.layer		= m_FinishCollider.gameObject.layer;
		par.transform.position		= m_WinForeground.transform.position;

		par						= (UnityEngine.Object.Instantiate(GData.dataLoadManager.LoadObject("Data/par0077/par0077")) as GameObject).GetComponent<ParticleEmitter>();
		par.gameObject.AddComponent<ParticleScaler>();
		par.transform.parent	= m_FinishCollider.transform.parent;
		par.gameObject.layer		= m_FinishCollider.gameObject.layer;

		ParticleSystem par2		= (UnityEngine.Object.Instantiate(GData.dataLoadManager.LoadObject("Data/par0231/par0231")) as GameObject).GetComponent<ParticleSystem>();
		par2.gameObject.AddComponent<ParticleScaler>();
		for ( int i = 0 ; i < par2.transform.childCount ; ++i )
		{
			par2.transform.GetChild(i).gameObject.layer		= m_FinishCollider.gameObject.layer;
			par2.transform.GetChild(i).gameObject.AddComponent<ParticleScaler>();
		}
		par2.transform.parent	= firework.transform;
		par2.gameObject.layer	= m_FinishCollider.gameObject.layer;
		firework.transform.position		= new Vector3(Utility.GetRandomFloat(-260, 260), -1200, -200);
		// end firework
		
		yield return new WaitForSeconds(0.2f);

		time					= Time.time;
		m_WinForeground.gameObject.SetActive(true);
		while ( Time.time - time < 0.4f )
		{
			// The foreground flashes from alpha 0 up to 1 and back over 0.4 seconds. Only after
			// that do the collider and button accept the tap that leaves.
			m_WinForeground.alpha	= Mathf.Sin((Time.time - time ) / 0.4f * Mathf.PI);
			yield return null;
		}
		m_WinForeground.gameObject.SetActive(false);
		
		m_FinishCollider.collider.enabled			= true;
		m_FinishCollider.GetComponent<UIButtonMessage>().enabled	= true;
		
		m_WinBlin[0].transform.parent.gameObject.SetActive(true);

		// st firework2
		GameObject firework2					= new GameObject();
		firework2.transform.parent				= m_FinishCollider.transform.parent;
		firework2.layer				= m_FinishCollider.gameObject.layer;

		ParticleSystem par3			= null;
		time							= Time.time;
		float time2						= Time.time;
		// Runs until the coroutine is stopped. A second firework joins after 2.8 seconds, and
		// three blink sprites light one after another for 0.1 seconds each in a 2-second cycle,
		// starting with index 2.
		while ( true )
		{
			if ( Time.time - time2 > 1.0f )
			{
				firework.transform.position		= new Vector3(Utility.GetRandomFloat(-260, 260), -1200, -200);
				firework2.transform.position	= new Vector3(Utility.GetRandomFloat(-260, 260), -1200, -200);
				time2						= Time.time;
			}

			if ( Time.time - time > 2.8f && par3 == null )
			{
				par3		= (UnityEngine.Object.Instantiate(GData.dataLoadManager.LoadObject("Data/par0231/par0231")) as GameObject).GetComponent<ParticleSystem>();
				par3.gameObject.AddComponent<ParticleScaler>();
				for ( int i = 0 ; i < par2.transform.childCount ; ++i )
				{
					par3.transform.GetChild(i).gameObject.layer		= m_FinishCollider.gameObject.layer;
					par3.transform.GetChild(i).gameObject.AddComponent<ParticleScaler>();
				}
				par3.transform.parent		= firework2.transform;
				par3.gameObject.layer		= m_FinishCollider.gameObject.layer;
				par3.transform.localPosition= new Vector3(0,0,0);
			}
			float t1				= ((Time.time - time) % 2f);
			m_WinBlin[0].gameObject.SetActive(t1 >= 0.2f && t1 < 0.3f);
			m_WinBlin[1].gameObject.SetActive(t1 >= 0.1f && t1 < 0.2f);
			m_WinBlin[2].gameObject.SetActive(t1 >= 0.0f && t1 < 0.1f);
			
			yield return null;				
		}
	}

	IEnumerator StartScreenEffect()
	{
		while ( DialogWnd.g_Instance != null )
		{
			yield return null;
		}

		// Waits 0.8 seconds after any dialog closes before the panels move.
		yield return new WaitForSeconds(0.8f);
		// The three left panels start at -145, -265 and -385 and move by -380, -260 and -140, so
		// each ends near -525. The right side is the mirror image. The first panel on each side
		// swaps its sprite after 0.1 seconds.
		Vector3 StartPos1 = new Vector3(- 145f, m_LScreen[0].transform.localPosition.y, m_LScreen[0].transform.localPosition.z);
		Vector3 StartPos2 = new Vector3(- 265f, m_LScreen[1].transform.localPosition.y, m_LScreen[1].transform.localPosition.z);
		Vector3 StartPos3 = new Vector3(- 385f, m_LScreen[2].transform.localPosition.y, m_LScreen[2].transform.localPosition.z);

		Vector3 MovDisL1  = new Vector3(- 380f, 0f, 0f);
		Vector3 MovDisL2  = new Vector3(- 260f, 0f, 0f);
		Vector3 MovDisL3  = new Vector3(- 140f, 0f, 0f);

		Vector3 StartPos4 = new Vector3(145, m_RScreen[0].transform.localPosition.y, m_RScreen[0].transform.localPosition.z);
		Vector3 StartPos5 = new Vector3(265, m_RScreen[1].transform.localPosition.y, m_RScreen[1].transform.localPosition.z);
		Vector3 StartPos6 = new Vector3(385, m_RScreen[2].transform.localPosition.y, m_RScreen[2].transform.localPosition.z);

		Vector3 MovDisR1  = new Vector3(380f, 0f, 0f);
		Vector3 MovDisR2  = new Vector3(260f, 0f, 0f);
		Vector3 MovDisR3  = new Vector3(140f, 0f, 0f);
		
		float	fStartTime = Time.time;
		while (Time.time - fStartTime < 0.7f)
		{
			float dTime = Time.time - fStartTime;
			if (dTime > 0.1f)
			{
				m_LScreen[0].GetComponent<UISprite>().spriteName = "0001";
				m_RScreen[0].GetComponent<UISprite>().spriteName = "0001";
			}
			float fFactor = dTime / 0.7f;
		
			m_LScreen[0].transform.localPosition = Vector3.Lerp(StartPos1, StartPos1 + MovDisL1, fFactor);
			m_LScreen[1].transform.localPosition = Vector3.Lerp(StartPos2, StartPos2 + MovDisL2, fFactor);
			m_LScreen[2].transform.localPosition = Vector3.Lerp(StartPos3, StartPos3 + MovDisL3, fFactor);
		
			m_RScreen[0].transform.localPosition = Vector3.Lerp(StartPos4, StartPos4 + MovDisR1, fFactor);
			m_RScreen[1].transform.localPosition = Vector3.Lerp(StartPos5, StartPos5 + MovDisR2, fFactor);
			m_RScreen[2].transform.localPosition = Vector3.Lerp(StartPos6, StartPos6 + MovDisR3, fFactor);

			yield return new WaitForEndOfFrame(); 
		}
		// OnStart checks this flag so the opening effect does not run again.
		bIsScreenOpen = true;

	}

	void OpenMenu()
	{
		m_Menu.transform.parent.gameObject.SetActive(true);
		m_Menu.gameObject.SetActive(true);
		m_System.gameObject.SetActive(false);

		m_MenuVestigesName.text = m_VestigesData.pBookName;
		m_MenuPointName.text	= m_PointData.pName;
		// Unlike the stage label, the round here is not capped at the round count.
		m_MenuRound.text		= string.Format("Battle {0}/{1}", m_BattleAI.m_Round, m_PointData.nRound.Length);
		m_MenuMoney.text		= m_BattleAI.m_GainMoney.ToString();
		m_MenuExp.text			= m_BattleAI.m_GainExp.ToString();

		for ( int i = 0 ; i < m_MenuDrop.Length ; ++i )
		{
			// Shows one drop slot for each drop gained, up to the number of slots.
			m_MenuDrop[i].gameObject.SetActive(m_BattleAI.m_Drops.Count > i);
		}
	}

	void OpenSystem()
	{
		m_Menu.transform.parent.gameObject.SetActive(true);
		m_Menu.gameObject.SetActive(false);
		m_System.gameObject.SetActive(true);

		string key;
		bool b;
		
		// Each toggle pair is renamed to its PlayerPrefs key so OnSystemOn and OnSystemOff can
		// write go.name. Unset keys read as on. The pressed state shows "0063", and the button for
		// the current state loses its collider, so only the other button responds.
		key = m_SystemOff[0].name = 
		m_SystemOn[0].name = "SystemMusic";
		b						= PlayerPrefs.GetInt(key, 1) != 0;
		m_SystemOn[0].spriteName = b ? "0063" : "0064";
		m_SystemOff[0].spriteName = b ? "0064" : "0063";
		m_SystemOn[0].collider.enabled = !b;
		m_SystemOff[0].collider.enabled = b;
		
		key = m_SystemOff[1].name = 
		m_SystemOn[1].name = "SystemSound";
		b						= PlayerPrefs.GetInt(key, 1) != 0;
		m_SystemOn[1].spriteName = b ? "0063" : "0064";
		m_SystemOff[1].spriteName = b ? "0064" : "0063";
		m_SystemOn[1].collider.enabled = !b;
		m_SystemOff[1].collider.enabled = b;
		
		key = m_SystemOff[2].name = 
		m_SystemOn[2].name = "SystemElement";
		b						= PlayerPrefs.GetInt(key, 1) != 0;
		m_SystemOn[2].spriteName = b ? "0063" : "0064";
		m_SystemOff[2].spriteName = b ? "0064" : "0063";
		m_SystemOn[2].collider.enabled = !b;
		m_SystemOff[2].collider.enabled = b;
		
		key = m_SystemOff[3].name = 
		m_SystemOn[3].name = "SystemType";
		b						= PlayerPrefs.GetInt(key, 1) != 0;
		m_SystemOn[3].spriteName = b ? "0063" : "0064";
		m_SystemOff[3].spriteName = b ? "0064" : "0063";
		m_SystemOn[3].collider.enabled = !b;
		m_SystemOff[3].collider.enabled = b;
		
		key = m_SystemOff[4].name = 
		m_SystemOn[4].name = "SystemEffect";
		b						= PlayerPrefs.GetInt(key, 1) != 0;
		m_SystemOn[4].spriteName = b ? "0063" : "0064";
		m_SystemOff[4].spriteName = b ? "0064" : "0063";
		m_SystemOn[4].collider.enabled = !b;
		m_SystemOff[4].collider.enabled = b;
		
		key = m_SystemOff[5].name = 
		m_SystemOn[5].name = "SystemCast";
		b						= PlayerPrefs.GetInt(key, 1) != 0;
		m_SystemOn[5].spriteName = b ? "0063" : "0064";
		m_SystemOff[5].spriteName = b ? "0064" : "0063";
		m_SystemOn[5].collider.enabled = !b;
		m_SystemOff[5].collider.enabled = b;
		
		key = m_SystemOff[6].name = 
		m_SystemOn[6].name = "SystemPuzzle";
		b						= PlayerPrefs.GetInt(key, 1) != 0;
		m_SystemOn[6].spriteName = b ? "0063" : "0064";
		m_SystemOff[6].spriteName = b ? "0064" : "0063";
		m_SystemOn[6].collider.enabled = !b;
		m_SystemOff[6].collider.enabled = b;
		
		key = m_SystemOff[7].name = 
		m_SystemOn[7].name = "SystemBattleTip";
		b						= PlayerPrefs.GetInt(key, 1) != 0;
		m_SystemOn[7].spriteName = b ? "0063" : "0064";
		m_SystemOff[7].spriteName = b ? "0064" : "0063";
		m_SystemOn[7].collider.enabled = !b;
		m_SystemOff[7].collider.enabled = b;
	}

	// battle setting
	void	OnSystemOn(GameObject go)
	{
		int i;
		// Finds the tapped button's index by searching the array; a GameObject that is not in the
		// array does nothing.
		for ( i = 0 ; i < m_SystemOn.Length && m_SystemOn[i].gameObject != go ; ++i );

		if ( i >= m_SystemOn.Length )
			return;

		// Only stores the setting and flips the buttons. Applying the setting is left to the
		// OnSystem* handlers.
		PlayerPrefs.SetInt(go.name, 1);
		m_SystemOn[i].collider.enabled		= false;
		m_SystemOn[i].spriteName			= "0063";

		m_SystemOff[i].collider.enabled		= true;
		m_SystemOff[i].spriteName			= "0064";
	}

	void	OnSystemOff(GameObject go)
	{
		int i;
		for ( i = 0 ; i < m_SystemOff.Length && m_SystemOff[i].gameObject != go ; ++i );

		if ( i >= m_SystemOff.Length )
			return;

		PlayerPrefs.SetInt(go.name, 0);
		m_SystemOff[i].collider.enabled		= false;
		m_SystemOff[i].spriteName			= "0063";

		m_SystemOn[i].collider.enabled		= true;
		m_SystemOn[i].spriteName			= "0064";
	}
	
	// sound
	void	OnSystemMusic()
	{
		// Reapplies the track for the current music setting, without the boss warning.
		OnMusic(false);
	}

	void	OnSystemElement()
	{
		bool enable						= PlayerPrefs.GetInt("SystemElement", 1) != 0;
		for ( int i = 0 ; i < m_Adventurers.Length ; ++i )
		{
			if ( m_Adventurers[i] != null )
			{
				// Element icons show only when the setting is on and the fighter has an element
				// above 0.
				m_Adventurers[i].m_Element.gameObject.SetActive(enable && m_Adventurers[i].m_cElement > 0);
			}
		}
		for ( int i = 0 ; i < m_Enemys.Length ; ++i )
		{
			if ( m_Enemys[i] != null )
			{
				m_Enemys[i].m_Element.gameObject.SetActive(enable && m_Enemys[i].m_cElement > 0);
			}
		}
	}

	void	OnSystemType()
	{
		bool enable						= PlayerPrefs.GetInt("SystemType", 1) != 0;
		for ( int i = 0 ; i < m_Adventurers.Length ; ++i )
		{
			if ( m_Adventurers[i] != null )
			{
				m_Adventurers[i].m_Type.gameObject.SetActive(enable);
			}
		}
		for ( int i = 0 ; i < m_Enemys.Length ; ++i )
		{
			if ( m_Enemys[i] != null )
			{
				m_Enemys[i].m_Type.gameObject.SetActive(enable);
			}
		}
	}
	
	void	OnSystemPuzzle()
	{
		bool enable						= PlayerPrefs.GetInt("SystemPuzzle", 1) != 0;
		for ( int i = 0 ; i < m_Adventurers.Length ; ++i )
		{
			if ( m_Adventurers[i] != null )
			{
				if(m_Adventurers[i].m_Puzzle != null)
					m_Adventurers[i].m_Puzzle.gameObject.SetActive(enable);
			}
		}
	}
	
	void	OnBattleTip()
	{
		// Both tip objects follow the "SystemBattleTip" setting, which defaults to on.
		bool enable				= PlayerPrefs.GetInt("SystemBattleTip", 1) != 0;
		m_BattleTip1.SetActive(enable);
		m_BattleTip2.SetActive(enable);
	}

	public void				TouchBack()
	{
		// Back from the settings panel returns to the menu; back from the menu closes the whole
		// panel root.
		if(m_System.gameObject.activeInHierarchy)
		{
			OpenMenu();
		}
		else if(m_Menu.gameObject.activeInHierarchy)
		{
			m_Menu.transform.parent.gameObject.SetActive(false);
		}
	}

	void QuitBattle()
	{
		// Confirming posts the battle result through SendBattleFinish; the second callback is
		// null.
		CommonAskWnd.CreateCommonYesNoWndWithNoTitle(_GAMEDATA_<uint, _STRINGDATA_>.GetData(202).pString,
		                                             SendBattleFinish,
		                                             null );
	}
}
