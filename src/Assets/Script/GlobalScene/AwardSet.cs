/*
 * Fills a reward tile with up to two reward entries. The entries come from award, activity-award
 * or monthly tables, or from a single type and count passed in for a tip. Each table-driven fill
 * walks a fixed priority list (reputation, money, point, AP, exp, items, heroes), putting the
 * first present entry in slot 1 and the next one in slot 2. The fills also record a type string
 * and an amount per slot, which Award1Click and Award2Click later pass to m_AwardFunc, while
 * ClickEvent reports the whole award through m_ClickFunc and m_ActivityAwardFunc. When
 * GData.PlayerParams.IsGetAward returns false, SetData(uint) makes gray material copies, which are
 * kept in m_Mats and destroyed in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// Slot 1 and slot 2 each have a count label, an icon sprite, a hero view and an optional piece
/// marker; each branch that fills a slot turns on at most one of its count label and hero view.
/// </summary>
public class AwardSet : MonoBehaviour
{
	#region var define
	/// <summary>
	/// Set by both SetData variants from the record's Name; SetMonthData and SetTipData leave it as
	/// it was.
	/// </summary>
	public UILabel m_AwardName;

	public UILabel m_AwardCondition;

	/// <summary>
	/// Amount text for slot 1; the item and hero branches hide it, because they show an icon or a
	/// hero view instead.
	/// </summary>
	public UILabel m_AwardCount1;

	public UILabel m_AwardCount2;

	/// <summary>
	/// Icon for slot 1: either a currency sprite from the shared icon atlas or the item's own atlas
	/// and sprite.
	/// </summary>
	public UISprite m_AwardPic1;

	public UISprite m_AwardPic2;
		
	/// <summary>
	/// Hero view for slot 1, shown only when the slot holds a hero; its m_HeroData is what
	/// Award1Click passes to m_AwardFunc.
	/// </summary>
	public HeroSet m_AwardHeroSet1;

	public HeroSet m_AwardHeroSet2;
	
	/// <summary>
	/// These four button components are disabled together by SetData(uint) when IsGetAward returns
	/// false, so the tile no longer scales, offsets, plays a sound or sends its click message.
	/// </summary>
	public UIButtonScale m_Scale;

	public UIButtonOffset m_Offset;

	public UIButtonSound m_Sound;

	public UIButtonMessage m_Msg;

	/// <summary>
	/// Hidden when the tile is grayed or when SetLock runs; nothing in this class turns it back on.
	/// </summary>
	public GameObject m_AwardMark;
	
	/// <summary>
	/// Receives m_AwardID from ClickEvent.
	/// </summary>
	public AwardSet.Click m_ClickFunc;

	/// <summary>
	/// Receives the per-slot type string, the amount or item id, and hero data from Award1Click and
	/// Award2Click.
	/// </summary>
	public AwardSet.AwardClick m_AwardFunc;

	/// <summary>
	/// Receives m_dbActivityAwardData from ClickEvent, which is null unless
	/// SetData(DB_ACTIVITYAWARD_DATA) has run.
	/// </summary>
	public AwardSet.ActivityAwardClick m_ActivityAwardFunc;

	/// <summary>
	/// Award id from the table lookup, or the activity record's UniqID; this is the value passed to
	/// m_ClickFunc.
	/// </summary>
	private uint m_AwardID = 0u;

	/// <summary>
	/// Holds the shown amount for currency entries and the item id for item entries; hero entries
	/// don't write it.
	/// </summary>
	private uint m_Count1 = 0u;

	private uint m_Count2 = 0u;

	/// <summary>
	/// Type string of slot 1 ("reputation", "money", "point", "ap", "exp", "item" or "hero"); while
	/// it is string.Empty, Award1Click does nothing.
	/// </summary>
	private string m_Award1 = string.Empty;

	private string m_Award2 = string.Empty;
	
	/// <summary>
	/// Gray material copies made by SetData(uint); each such call appends more, and OnDestroy
	/// destroys all of them.
	/// </summary>
	private List<Material> m_Mats = new List<Material>();

	//碎片
	public UISprite m_Peice1;
	
	/// <summary>
	/// Counterpart of m_Peice1 for slot 2. Every fill method hides both markers first, and they are
	/// shown again only for items whose cType is MULTIPIECE or HeroPiece.
	/// </summary>
	public UISprite m_Peice2;

	//是否领取标签
	public UISprite m_GetMark;

	//锁
	public GameObject m_Lock;

	/// <summary>
	/// Last record passed to SetData(DB_ACTIVITYAWARD_DATA), handed back to m_ActivityAwardFunc on
	/// click.
	/// </summary>
	private DB_ACTIVITYAWARD_DATA m_dbActivityAwardData = null;
	#endregion
	
	#region public method
	/// <summary>
	/// Fills both slots from the _AWARDDATA_ row for AwardID, and grays the tile when IsGetAward
	/// returns false. An unknown AwardID returns right after the piece markers are hidden, leaving
	/// the labels, slots and m_AwardID as an earlier call set them.
	/// </summary>
	public void SetData(uint AwardID)
	{
		if (m_Peice1 != null)
			m_Peice1.gameObject.SetActive(false);

		if (m_Peice2 != null)
			m_Peice2.gameObject.SetActive(false);

		_AWARDDATA_ awardData = _GAMEDATA_<uint, _AWARDDATA_>.GetData(AwardID);

		if (awardData == null)
		{
			return;
		}

		m_AwardID = AwardID;

		// These flags track which slots are taken. Every later branch checks them, so each entry
		// lands in the first free slot and lower-priority entries are dropped once both slots are
		// full.
		bool bSetAward1 = false;

		bool bSetAward2 = false;

		m_AwardName.text = awardData.Name;

		m_AwardCondition.text = awardData.Condition;

		// Reputation comes first and can only take slot 1, because nothing has been placed yet.
		// Example: Reputation 50, Money 100 and Point 20 give slot 1 reputation 50 and slot 2
		// money 100; Point is skipped because both slots are already filled.
		if (awardData.Reputation > 0u)
		{
			bSetAward1 = true;

			m_AwardCount1.gameObject.SetActive(true);

			m_AwardCount1.text = awardData.Reputation.ToString();

			m_AwardHeroSet1.gameObject.SetActive(false);

		
			// All currency icons come from the same atlas; only the sprite name differs between
			// them.
			m_AwardPic1.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();

			m_AwardPic1.spriteName = "reputation";

			m_Award1 = "reputation";

			m_Count1 = awardData.Reputation;
		}

		if (awardData.Money > 0u && !bSetAward1)
		{
			bSetAward1 = true;

			m_AwardCount1.gameObject.SetActive(true);

			m_AwardCount1.text = awardData.Money.ToString();

			m_AwardHeroSet1.gameObject.SetActive(false);

			m_AwardPic1.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();

			m_AwardPic1.spriteName = "money";

			m_Award1 = "money";

			m_Count1 = awardData.Money;
		}
		else if (awardData.Money > 0u)
		{
			bSetAward2 = true;
			
			m_AwardCount2.gameObject.SetActive(true);
			
			m_AwardCount2.text = awardData.Money.ToString();
			
			m_AwardHeroSet2.gameObject.SetActive(false);
			
			m_AwardPic2.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic2.spriteName = "money";
			
			m_Award2 = "money";
			
			m_Count2 = awardData.Money;
		}

		// Point, AP and Exp each try slot 1 first, then slot 2 only if it is still empty.
		if (awardData.Point > 0u && !bSetAward1)
		{
			bSetAward1 = true;

			m_AwardCount1.gameObject.SetActive(true);

			m_AwardCount1.text = awardData.Point.ToString();

			m_AwardHeroSet1.gameObject.SetActive(false);

			
			m_AwardPic1.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();

			m_AwardPic1.spriteName = "point";

			m_Award1 = "point";

			m_Count1 = awardData.Point;
		}
		else if (awardData.Point > 0u && !bSetAward2)
		{
			bSetAward2 = true;
			
			m_AwardCount2.gameObject.SetActive(true);
			
			m_AwardCount2.text = awardData.Point.ToString();
			
			m_AwardHeroSet2.gameObject.SetActive(false);
			
			m_AwardPic2.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic2.spriteName = "point";
			
			m_Award2 = "point";
			
			m_Count2 = awardData.Point;
		}

		if (awardData.AP > 0u && !bSetAward1)
		{
			bSetAward1 = true;

			m_AwardCount1.gameObject.SetActive(true);

			m_AwardCount1.text = awardData.AP.ToString();

			m_AwardHeroSet1.gameObject.SetActive(false);

			
			m_AwardPic1.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();

			m_AwardPic1.spriteName = "ap";

			m_Award1 = "ap";

			m_Count1 = awardData.AP;
		}
		else if (awardData.AP > 0u && !bSetAward2)
		{
			bSetAward2 = true;
			
			m_AwardCount2.gameObject.SetActive(true);
			
			m_AwardCount2.text = awardData.AP.ToString();
			
			m_AwardHeroSet2.gameObject.SetActive(false);
			
			m_AwardPic2.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic2.spriteName = "ap";
			
			m_Award2 = "ap";
			
			m_Count2 = awardData.AP;
		}

		if (awardData.Exp > 0u && !bSetAward1)
		{
			bSetAward1 = true;

			m_AwardCount1.gameObject.SetActive(true);

			m_AwardCount1.text = awardData.Exp.ToString();

			m_AwardHeroSet1.gameObject.SetActive(false);

			
			m_AwardPic1.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();

			m_AwardPic1.spriteName = "exp";

			m_Award1 = "exp";

			m_Count1 = awardData.Exp;
		}
		else if (awardData.Exp > 0u && !bSetAward2)
		{
			bSetAward2 = true;
			
			m_AwardCount2.gameObject.SetActive(true);
			
			m_AwardCount2.text = awardData.Exp.ToString();
			
			m_AwardHeroSet2.gameObject.SetActive(false);
			
			m_AwardPic2.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic2.spriteName = "exp";
			
			m_Award2 = "exp";
			
			m_Count2 = awardData.Exp;
		}


		// When Item[0] exists and slot 1 is free, it is tried only for slot 1. If the item id has
		// no _ITEMDATA_ row, slot 1 stays empty, and the slot 2 branch below is not taken because
		// this condition was true.
		if (awardData.Item.Length >= 1 && !bSetAward1)
		{
			_ITEMDATA_ itemdata = _GAMEDATA_<uint, _ITEMDATA_>.GetData(awardData.Item[0]);

			if (itemdata != null)
			{
				bSetAward1 = true;

				m_AwardCount1.gameObject.SetActive(false);

				m_AwardHeroSet1.gameObject.SetActive(false);

				m_AwardPic1.atlas = GData.dataLoadManager.LoadObject(itemdata.pAtlas).GetComponent<UIAtlas>();

				m_AwardPic1.spriteName = itemdata.pSprite;

				// The piece marker appears only for item types MULTIPIECE or HeroPiece; other
				// items leave it hidden from the reset at the start.
				if (m_Peice1 != null)
				{
					if (itemdata.cType == (sbyte)PRESENT_TYPE.PRESENT_TYPE_MULTIPIECE || itemdata.cType == (sbyte)PRESENT_TYPE.PRESENT_TYPE_HeroPiece) {
						m_Peice1.gameObject.SetActive (true);
					}
				}

				m_Award1 = "item";
	
				// Stores the item id, not a quantity; Award1Click resolves it through _GAMEDATA_
				// again before reporting it.
				m_Count1 = awardData.Item[0];
			}
		}
		else if (awardData.Item.Length >= 1 && !bSetAward2)
		{
			_ITEMDATA_ itemdata = _GAMEDATA_<uint, _ITEMDATA_>.GetData(awardData.Item[0]);
			
			if (itemdata != null)
			{
				bSetAward2 = true;

				m_AwardCount2.gameObject.SetActive(false);
				
				m_AwardHeroSet2.gameObject.SetActive(false);
				
				m_AwardPic2.atlas = GData.dataLoadManager.LoadObject(itemdata.pAtlas).GetComponent<UIAtlas>();
				
				m_AwardPic2.spriteName = itemdata.pSprite;

				if (m_Peice2 != null) {
					if (itemdata.cType == (sbyte)PRESENT_TYPE.PRESENT_TYPE_MULTIPIECE || itemdata.cType == (sbyte)PRESENT_TYPE.PRESENT_TYPE_HeroPiece) {
						m_Peice2.gameObject.SetActive (true);
					}
				}
				
				m_Award2 = "item";
				
				m_Count2 = awardData.Item[0];
			}
		}


		// Item[1] can only ever fill slot 2. Example: with no currencies and Item {A, B} both
		// valid, slot 1 shows A and slot 2 shows B.
		if (awardData.Item.Length >= 2 && !bSetAward2)
		{
			_ITEMDATA_ itemdata = _GAMEDATA_<uint, _ITEMDATA_>.GetData(awardData.Item[1]);
			
			if (itemdata != null)
			{
				bSetAward2 = true;
				
				m_AwardCount2.gameObject.SetActive(false);
				
				m_AwardHeroSet2.gameObject.SetActive(false);
				
				m_AwardPic2.atlas = GData.dataLoadManager.LoadObject(itemdata.pAtlas).GetComponent<UIAtlas>();
				
				m_AwardPic2.spriteName = itemdata.pSprite;

				if (m_Peice2 != null) {
					if (itemdata.cType == (sbyte)PRESENT_TYPE.PRESENT_TYPE_MULTIPIECE || itemdata.cType == (sbyte)PRESENT_TYPE.PRESENT_TYPE_HeroPiece) {
						m_Peice2.gameObject.SetActive (true);
					}
				}
				
				m_Award2 = "item";
				
				m_Count2 = awardData.Item[1];
			}
		}


		// A hero entry needs all five parallel arrays to have an element at the index used; if any
		// of them is shorter, the hero at that index is skipped.
		if (awardData.Hero.Length >= 1 && awardData.HeroRank.Length >= 1 && awardData.HeroType.Length >= 1
		    && awardData.HeroElement.Length >= 1 && awardData.HeroLevel.Length >= 1 && !bSetAward1)
		{
			bSetAward1 = true;
			
			m_AwardCount1.gameObject.SetActive(false);
			
			m_AwardHeroSet1.gameObject.SetActive(true);
			
			// The hero is built from its rank, then given the row's element, type and level. Exp
			// is set to what GetExp returns for that level. The puzzle skill is derived from the
			// final type and element, so those assignments must come before DecidePuzzleSkill.
			DB_HERO_DATA heroData = DB_HERO_DATA.CreateHero(awardData.Hero[0],awardData.HeroRank[0], 0);

			heroData.element = awardData.HeroElement[0];

			heroData.type = awardData.HeroType[0];

			heroData.level = awardData.HeroLevel[0];

			heroData.exp = _EXPDATA_.g_HeroExp.GetExp(awardData.HeroLevel[0]);

            heroData.puzzle_skill = DB_HERO_DATA.DecidePuzzleSkill(heroData.type, heroData.element, heroData.HeroData);

            m_AwardHeroSet1.SetData(heroData);

			// m_Count1 is not written for heroes; Award1Click uses the hero view's m_HeroData
			// instead.
			m_Award1 = "hero";
		}
		else if (awardData.Hero.Length >= 1 && awardData.HeroRank.Length >= 1 && awardData.HeroType.Length >= 1
		         && awardData.HeroElement.Length >= 1 && awardData.HeroLevel.Length >= 1 && !bSetAward2)
		{
			bSetAward2 = true;
			
			m_AwardCount2.gameObject.SetActive(false);
			
			m_AwardHeroSet2.gameObject.SetActive(true);
			
			DB_HERO_DATA heroData = DB_HERO_DATA.CreateHero(awardData.Hero[0], awardData.HeroRank[0], 0);
			
			heroData.element = awardData.HeroElement[0];
			
			heroData.type = awardData.HeroType[0];
			
			heroData.level = awardData.HeroLevel[0];
			
			heroData.exp = _EXPDATA_.g_HeroExp.GetExp(awardData.HeroLevel[0]);

            heroData.puzzle_skill = DB_HERO_DATA.DecidePuzzleSkill(heroData.type, heroData.element, heroData.HeroData);
            
            m_AwardHeroSet2.SetData(heroData);
			
			m_Award2 = "hero";
		}

		// Hero[1] can only ever fill slot 2.
		if (awardData.Hero.Length >= 2 && awardData.HeroRank.Length >= 2 && awardData.HeroType.Length >= 2
		         && awardData.HeroElement.Length >= 2 && awardData.HeroLevel.Length >= 2 && !bSetAward2)
		{
			bSetAward2 = true;
			
			m_AwardCount2.gameObject.SetActive(false);
			
			m_AwardHeroSet2.gameObject.SetActive(true);
			
			DB_HERO_DATA heroData = DB_HERO_DATA.CreateHero(awardData.Hero[1], awardData.HeroRank[1], 0);
			
			heroData.element = awardData.HeroElement[1];
			
			heroData.type = awardData.HeroType[1];
			
			heroData.level = awardData.HeroLevel[1];
			
			heroData.exp = _EXPDATA_.g_HeroExp.GetExp(awardData.HeroLevel[1]);

            heroData.puzzle_skill = DB_HERO_DATA.DecidePuzzleSkill(heroData.type, heroData.element, heroData.HeroData);

            m_AwardHeroSet2.SetData(heroData);
			
			m_Award2 = "hero";
		}
		
		
		// A slot that is still empty has its icon, count and hero view hidden, so leftovers from
		// an earlier fill are not shown in it.
		if (!bSetAward1)
		{
			m_AwardPic1.gameObject.SetActive(false);
			
			m_AwardCount1.gameObject.SetActive(false);
			
			m_AwardHeroSet1.gameObject.SetActive(false);
		}
		
		
		if (!bSetAward2)
		{
			m_AwardPic2.gameObject.SetActive(false);
			
			m_AwardCount2.gameObject.SetActive(false);
			
			m_AwardHeroSet2.gameObject.SetActive(false);
		}
		
	
		// When IsGetAward reports false, the button components are disabled and each child sprite
		// gets its own copy of its material with the gray shader. Because the shader is set on the
		// copy, the material the sprite had before is not changed. The copies are tracked in
		// m_Mats for OnDestroy.
		if (!GData.PlayerParams.IsGetAward(AwardID, false))
		{
			m_Scale.enabled = false;
			
			m_Sound.enabled = false;
			
			m_Msg.enabled = false;
			
			m_Offset.enabled = false;
			
			foreach (UISprite uisprite in base.GetComponentsInChildren<UISprite>())
			{
				uisprite.material = new Material(uisprite.material);
				
				uisprite.material.shader = Shader.Find("TELRELIN/GuiGray");
				
				m_Mats.Add(uisprite.material);
			}
			
			m_AwardMark.SetActive(false);
		}
		
	}

	/// <summary>
	/// Follows the same slot-filling order as SetData(uint), but Item and Hero are single ids
	/// rather than arrays, and the hero's rank, element, type and level come from the record's own
	/// fields. It stores the record for ClickEvent and never grays the tile or touches m_Mats.
	/// </summary>
	public void SetData(DB_ACTIVITYAWARD_DATA ActivityAward)
	{
		bool bSetAward1 = false;
		
		bool bSetAward2 = false;

		if (m_Peice1 != null)
			m_Peice1.gameObject.SetActive(false);
		
		if (m_Peice2 != null)
			m_Peice2.gameObject.SetActive(false);

		// m_AwardID comes from UniqID here rather than from a table lookup, so there is no early
		// return; ActivityAward is dereferenced right away and must be non-null.
		m_AwardID = ActivityAward.UniqID;

		m_AwardName.text = ActivityAward.Name;

		m_AwardCondition.text = ActivityAward.Condition;

		m_dbActivityAwardData = ActivityAward;

		if (ActivityAward.Reputation > 0u)
		{
			bSetAward1 = true;
			
			m_AwardCount1.gameObject.SetActive(true);
			
			m_AwardCount1.text = ActivityAward.Reputation.ToString();
			
			m_AwardHeroSet1.gameObject.SetActive(false);
			
			m_AwardPic1.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic1.spriteName = "reputation";
			
			m_Award1 = "reputation";
			
			m_Count1 = ActivityAward.Reputation;
		}
		
		if (ActivityAward.Money > 0u && !bSetAward1)
		{
			bSetAward1 = true;
			
			m_AwardCount1.gameObject.SetActive(true);
			
			m_AwardCount1.text = ActivityAward.Money.ToString();
			
			m_AwardHeroSet1.gameObject.SetActive(false);
			
			m_AwardPic1.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic1.spriteName = "money";
			
			m_Award1 = "money";
			
			m_Count1 = ActivityAward.Money;
		}
		else if (ActivityAward.Money > 0u)
		{
			bSetAward2 = true;
			
			m_AwardCount2.gameObject.SetActive(true);
			
			m_AwardCount2.text = ActivityAward.Money.ToString();
			
			m_AwardHeroSet2.gameObject.SetActive(false);
			
			m_AwardPic2.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic2.spriteName = "money";
			
			m_Award2 = "money";
			
			m_Count2 = ActivityAward.Money;
		}
		
		if (ActivityAward.Point > 0u && !bSetAward1)
		{
			bSetAward1 = true;
			
			m_AwardCount1.gameObject.SetActive(true);
			
			m_AwardCount1.text = ActivityAward.Point.ToString();
			
			m_AwardHeroSet1.gameObject.SetActive(false);
			
			
			m_AwardPic1.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic1.spriteName = "point";
			
			m_Award1 = "point";
			
			m_Count1 = ActivityAward.Point;
		}
		else if (ActivityAward.Point > 0u && !bSetAward2)
		{
			bSetAward2 = true;
			
			m_AwardCount2.gameObject.SetActive(true);
			
			m_AwardCount2.text = ActivityAward.Point.ToString();
			
			m_AwardHeroSet2.gameObject.SetActive(false);
			
			m_AwardPic2.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic2.spriteName = "point";
			
			m_Award2 = "point";
			
			m_Count2 = ActivityAward.Point;
		}

		if (ActivityAward.AP > 0u && !bSetAward1)
		{
			bSetAward1 = true;
			
			m_AwardCount1.gameObject.SetActive(true);
			
			m_AwardCount1.text = ActivityAward.AP.ToString();
			
			m_AwardHeroSet1.gameObject.SetActive(false);
			
			
			m_AwardPic1.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic1.spriteName = "ap";
			
			m_Award1 = "ap";
			
			m_Count1 = ActivityAward.AP;
		}
		else if (ActivityAward.AP > 0u && !bSetAward2)
		{
			bSetAward2 = true;
			
			m_AwardCount2.gameObject.SetActive(true);
			
			m_AwardCount2.text = ActivityAward.AP.ToString();
			
			m_AwardHeroSet2.gameObject.SetActive(false);
			
			m_AwardPic2.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic2.spriteName = "ap";
			
			m_Award2 = "ap";
			
			m_Count2 = ActivityAward.AP;
		}

		if (ActivityAward.Exp > 0u && !bSetAward1)
		{
			bSetAward1 = true;
			
			m_AwardCount1.gameObject.SetActive(true);
			
			m_AwardCount1.text = ActivityAward.Exp.ToString();
			
			m_AwardHeroSet1.gameObject.SetActive(false);
			
			
			m_AwardPic1.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic1.spriteName = "exp";
			
			m_Award1 = "exp";
			
			m_Count1 = ActivityAward.Exp;
		}
		else if (ActivityAward.Exp > 0u && !bSetAward2)
		{
			bSetAward2 = true;
			
			m_AwardCount2.gameObject.SetActive(true);
			
			m_AwardCount2.text = ActivityAward.Exp.ToString();
			
			m_AwardHeroSet2.gameObject.SetActive(false);
			
			m_AwardPic2.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic2.spriteName = "exp";
			
			m_Award2 = "exp";
			
			m_Count2 = ActivityAward.Exp;
		}

		// The item goes to slot 1 if it is free, otherwise to slot 2 if that is free. If the item
		// id has no _ITEMDATA_ row, the chosen slot stays free and the hero check below can take
		// it.
		if (!bSetAward1)
		{
			_ITEMDATA_ itemdata = _GAMEDATA_<uint, _ITEMDATA_>.GetData(ActivityAward.Item);
			
			if (itemdata != null)
			{
				bSetAward1 = true;
				
				m_AwardCount1.gameObject.SetActive(false);
				
				m_AwardHeroSet1.gameObject.SetActive(false);
				
				m_AwardPic1.atlas = GData.dataLoadManager.LoadObject(itemdata.pAtlas).GetComponent<UIAtlas>();
				
				m_AwardPic1.spriteName = itemdata.pSprite;

				if (m_Peice1 != null)
				{
					if (itemdata.cType == (sbyte)PRESENT_TYPE.PRESENT_TYPE_MULTIPIECE || itemdata.cType == (sbyte)PRESENT_TYPE.PRESENT_TYPE_HeroPiece) {
						m_Peice1.gameObject.SetActive (true);
					}
				}
				
				m_Award1 = "item";
				
				m_Count1 = ActivityAward.Item;
			}
		}else if (!bSetAward2)
		{
			_ITEMDATA_ itemdata = _GAMEDATA_<uint, _ITEMDATA_>.GetData(ActivityAward.Item);
			
			if (itemdata != null)
			{
				bSetAward2 = true;
				
				m_AwardCount2.gameObject.SetActive(false);
				
				m_AwardHeroSet2.gameObject.SetActive(false);
				
				m_AwardPic2.atlas = GData.dataLoadManager.LoadObject(itemdata.pAtlas).GetComponent<UIAtlas>();
				
				m_AwardPic2.spriteName = itemdata.pSprite;

				if (m_Peice2 != null) {
					if (itemdata.cType == (sbyte)PRESENT_TYPE.PRESENT_TYPE_MULTIPIECE || itemdata.cType == (sbyte)PRESENT_TYPE.PRESENT_TYPE_HeroPiece) {
						m_Peice2.gameObject.SetActive (true);
					}
				}
				
				m_Award2 = "item";
				
				m_Count2 = ActivityAward.Item;
			}
		}

		// The _HERODATA_ row is only a presence check; the hero shown is built by CreateHero from
		// the id and the record's Rank. Example: Money 100 and a valid item, with no reputation,
		// give slot 1 money and slot 2 the item, so the hero is skipped.
		if (!bSetAward1)
		{
			_HERODATA_ heroData = _GAMEDATA_<uint, _HERODATA_>.GetData(ActivityAward.Hero);
			
			if (heroData != null)
			{
				bSetAward1 = true;
				
				m_AwardCount1.gameObject.SetActive(false);
				
				m_AwardHeroSet1.gameObject.SetActive(true);
				
				DB_HERO_DATA heroDBData = DB_HERO_DATA.CreateHero(ActivityAward.Hero,ActivityAward.Rank, 0);
				
				heroDBData.element = ActivityAward.Element;
				
				heroDBData.type = ActivityAward.HeroType;
				
				heroDBData.level = ActivityAward.Level;
				
				heroDBData.exp = _EXPDATA_.g_HeroExp.GetExp(ActivityAward.Level);

                heroDBData.puzzle_skill = DB_HERO_DATA.DecidePuzzleSkill(heroDBData.type, heroDBData.element, heroDBData.HeroData);

                m_AwardHeroSet1.SetData(heroDBData);
				
				m_Award1 = "hero";
			}
		}
		else if (!bSetAward2)
		{
			_HERODATA_ heroData = _GAMEDATA_<uint, _HERODATA_>.GetData(ActivityAward.Hero);
			
			if (heroData != null)
			{
				bSetAward2 = true;
				
				m_AwardCount2.gameObject.SetActive(false);
				
				m_AwardHeroSet2.gameObject.SetActive(true);
				
				DB_HERO_DATA heroDBData = DB_HERO_DATA.CreateHero(ActivityAward.Hero, ActivityAward.Rank, 0);
				
				heroDBData.element = ActivityAward.Element;
				
				heroDBData.type = ActivityAward.HeroType;
				
				heroDBData.level = ActivityAward.Level;
				
				heroDBData.exp = _EXPDATA_.g_HeroExp.GetExp(ActivityAward.Level);

                heroDBData.puzzle_skill = DB_HERO_DATA.DecidePuzzleSkill(heroDBData.type, heroDBData.element, heroDBData.HeroData);

                m_AwardHeroSet2.SetData(heroDBData);
				
				m_Award2 = "hero";
			}
		}
		

		if (!bSetAward1)
		{
			m_AwardPic1.gameObject.SetActive(false);
			
			m_AwardCount1.gameObject.SetActive(false);
			
			m_AwardHeroSet1.gameObject.SetActive(false);
		}
		
		if (!bSetAward2)
		{
			m_AwardPic2.gameObject.SetActive(false);
			
			m_AwardCount2.gameObject.SetActive(false);
			
			m_AwardHeroSet2.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Fills only slot 1 from the _MONTHDATA_ row in the same priority order, leaving slot 2
	/// untouched. It writes neither m_Award1 nor m_Count1, so Award1Click acts on whatever an
	/// earlier fill stored. It grays the tile through SetGray's vertex colors rather than the
	/// shader.
	/// </summary>
	public void SetMonthData(uint AwardID, bool IsGet)
	{
		_MONTHDATA_ MonthData = _GAMEDATA_<uint, _MONTHDATA_>.GetData(AwardID);
		
		// An unknown id returns before anything changes, including the piece markers.
		if ( MonthData == null )
		{
			return;
		}

		if (m_Peice1 != null)
			m_Peice1.gameObject.SetActive(false);
		
		if (m_Peice2 != null)
			m_Peice2.gameObject.SetActive(false);
		
		m_AwardID = AwardID;
		
		bool bSetAward1 = false;
		
		if (MonthData.Reputation > 0u)
		{
			bSetAward1 = true;
			
			m_AwardCount1.gameObject.SetActive(true);
			
			m_AwardCount1.text = MonthData.Reputation.ToString();
			
			m_AwardHeroSet1.gameObject.SetActive(false);
			
			m_AwardPic1.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic1.spriteName = "reputation";
		}
		
		if (MonthData.Money > 0u && !bSetAward1)
		{
			bSetAward1 = true;
			
			m_AwardCount1.gameObject.SetActive(true);
			
			m_AwardCount1.text = MonthData.Money.ToString();
			
			m_AwardHeroSet1.gameObject.SetActive(false);
			
			m_AwardPic1.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic1.spriteName = "money";
		}
		
		
		if (MonthData.Point > 0u && !bSetAward1)
		{
			bSetAward1 = true;
			
			m_AwardCount1.gameObject.SetActive(true);
			
			m_AwardCount1.text = MonthData.Point.ToString();
			
			m_AwardHeroSet1.gameObject.SetActive(false);
			

			m_AwardPic1.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic1.spriteName = "point";
		}

		if (MonthData.AP > 0u && !bSetAward1)
		{
			bSetAward1 = true;
			
			m_AwardCount1.gameObject.SetActive(true);
			
			m_AwardCount1.text = MonthData.AP.ToString();
			
			m_AwardHeroSet1.gameObject.SetActive(false);
			
			
			m_AwardPic1.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic1.spriteName = "ap";
		}

		if (MonthData.Exp > 0u && !bSetAward1)
		{
			bSetAward1 = true;
			
			m_AwardCount1.gameObject.SetActive(true);
			
			m_AwardCount1.text = MonthData.Exp.ToString();
			
			m_AwardHeroSet1.gameObject.SetActive(false);
			
			m_AwardPic1.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic1.spriteName = "exp";
		}

		// Only the first item and the first hero are considered, and only if nothing earlier has
		// filled slot 1.
		if (MonthData.Item.Length >= 1 && !bSetAward1)
		{
			_ITEMDATA_ itemdata = _GAMEDATA_<uint, _ITEMDATA_>.GetData(MonthData.Item[0]);
			
			if (itemdata != null)
			{
				bSetAward1 = true;
				
				m_AwardCount1.gameObject.SetActive(false);
				
				m_AwardHeroSet1.gameObject.SetActive(false);
				
				m_AwardPic1.atlas = GData.dataLoadManager.LoadObject(itemdata.pAtlas).GetComponent<UIAtlas>();
				
				m_AwardPic1.spriteName = itemdata.pSprite;

				if (m_Peice1 != null)
				{
					if (itemdata.cType == (sbyte)PRESENT_TYPE.PRESENT_TYPE_MULTIPIECE || itemdata.cType == (sbyte)PRESENT_TYPE.PRESENT_TYPE_HeroPiece) {
						m_Peice1.gameObject.SetActive (true);
					}
				}
			}
		}
		
		// The hero needs an entry in all five arrays; its exp and puzzle skill are derived the
		// same way as in SetData(uint).
		if (MonthData.Hero.Length >= 1 && MonthData.HeroRank.Length >= 1 && MonthData.HeroType.Length >= 1
		    && MonthData.HeroElement.Length >= 1 && MonthData.HeroLevel.Length >= 1 && !bSetAward1)
		{
			bSetAward1 = true;
			
			m_AwardCount1.gameObject.SetActive(false);
			
			m_AwardHeroSet1.gameObject.SetActive(true);
			
			DB_HERO_DATA heroData = DB_HERO_DATA.CreateHero(MonthData.Hero[0],MonthData.HeroRank[0], 0);
			
			heroData.element = MonthData.HeroElement[0];
			
			heroData.type = MonthData.HeroType[0];
			
			heroData.level = MonthData.HeroLevel[0];
			
			heroData.exp = _EXPDATA_.g_HeroExp.GetExp(MonthData.HeroLevel[0]);

            heroData.puzzle_skill = DB_HERO_DATA.DecidePuzzleSkill(heroData.type, heroData.element, heroData.HeroData);
            
            m_AwardHeroSet1.SetData(heroData);
		}
		
		if (!bSetAward1)
		{
			m_AwardPic1.gameObject.SetActive(false);
			
			m_AwardCount1.gameObject.SetActive(false);
			
			m_AwardHeroSet1.gameObject.SetActive(false);
		}
		
		// IsGet is supplied by the caller here instead of coming from GData.PlayerParams.
		if (IsGet)
		{
			SetGray();
		}
	}

	/// <summary>
	/// Shows one reward in slot 1 from a type string. Count is the amount for currency types and
	/// the item id for "item"; Hero is used only for "hero". An unknown type, an item id without an
	/// _ITEMDATA_ row, or a null Hero leaves slot 1 as it was, apart from the piece markers.
	/// Nothing is stored for clicks, and the name and condition labels are not set.
	/// </summary>
	public void SetTipData(string Type, uint Count, DB_HERO_DATA Hero)
	{

		if (m_Peice1 != null)
			m_Peice1.gameObject.SetActive(false);
		
		if (m_Peice2 != null)
			m_Peice2.gameObject.SetActive(false);

		if ( Type == "reputation")
		{
			m_AwardCount1.gameObject.SetActive(true);
			
			m_AwardCount1.text = Count.ToString();
			
			m_AwardHeroSet1.gameObject.SetActive(false);
			
			m_AwardPic1.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic1.spriteName = "reputation";
		}
		else if ( Type == "money")
		{
			m_AwardCount1.gameObject.SetActive(true);
			
			m_AwardCount1.text = Count.ToString();
			
			m_AwardHeroSet1.gameObject.SetActive(false);
			
			m_AwardPic1.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic1.spriteName = "money";
		}
		else if ( Type == "point")
		{
			m_AwardCount1.gameObject.SetActive(true);
			
			m_AwardCount1.text = Count.ToString();
			
			m_AwardHeroSet1.gameObject.SetActive(false);
			
			m_AwardPic1.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic1.spriteName = "point";
		}
		else if ( Type == "ap")
		{
			m_AwardCount1.gameObject.SetActive(true);
			
			m_AwardCount1.text = Count.ToString();
			
			m_AwardHeroSet1.gameObject.SetActive(false);
			
			m_AwardPic1.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic1.spriteName = "ap";
		}
		else if ( Type == "exp")
		{
			m_AwardCount1.gameObject.SetActive(true);
			
			m_AwardCount1.text = Count.ToString();
			
			m_AwardHeroSet1.gameObject.SetActive(false);
			
			m_AwardPic1.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			
			m_AwardPic1.spriteName = "exp";
		}
		else if ( Type == "item")
		{

			// Count is read as an item id here, not as an amount.
			_ITEMDATA_ itemdata = _GAMEDATA_<uint, _ITEMDATA_>.GetData(Count);
			
			if (itemdata != null)
			{
				m_AwardCount1.gameObject.SetActive(false);
				
				m_AwardHeroSet1.gameObject.SetActive(false);
				
				m_AwardPic1.atlas = GData.dataLoadManager.LoadObject(itemdata.pAtlas).GetComponent<UIAtlas>();
				
				m_AwardPic1.spriteName = itemdata.pSprite;

				if (m_Peice1 != null)
				{
					if (itemdata.cType == (sbyte)PRESENT_TYPE.PRESENT_TYPE_MULTIPIECE || itemdata.cType == (sbyte)PRESENT_TYPE.PRESENT_TYPE_HeroPiece) {
						m_Peice1.gameObject.SetActive (true);
					}
				}


			}
		}
		else if (Type == "hero")
		{
			if (Hero != null)
			{
				m_AwardCount1.gameObject.SetActive(false);
				
				m_AwardHeroSet1.gameObject.SetActive(true);
				
				m_AwardHeroSet1.SetData(Hero);
			}
		}
	}

	/// <summary>
	/// Dims slot 1's count label and icon by setting their color to mid gray with full alpha, asks
	/// the hero view to gray itself, and hides the award mark. Slot 2 is left unchanged. Each field
	/// is null-checked, so a tile missing any of them still works.
	/// </summary>
	public void SetGray()
	{
		if (m_AwardCount1 != null)
        {
            m_AwardCount1.color = new Color32(120, 120, 120, 255);
        }

        if (m_AwardPic1 != null)
        {
            m_AwardPic1.color = new Color32(120, 120, 120, 255);
        }

        if (m_AwardHeroSet1 != null)
        {
            m_AwardHeroSet1.SetGray();
        }

        if (m_AwardMark != null)
        {
            m_AwardMark.SetActive(false);
        }
	}
	#endregion
	
	#region message handler
	/// <summary>
	/// Reports the whole tile: m_ClickFunc gets m_AwardID and m_ActivityAwardFunc gets the stored
	/// activity record; if both are set, both fire.
	/// </summary>
	private void ClickEvent()
	{
		if (m_ClickFunc != null)
		{
			m_ClickFunc.Invoke(m_AwardID);
		}

		if (m_ActivityAwardFunc != null)
		{
			m_ActivityAwardFunc.Invoke(m_dbActivityAwardData);
		}
	}
	
	/// <summary>
	/// Reports slot 1's reward through m_AwardFunc. It does nothing when the slot has no type, no
	/// callback is set, or the lock is showing. m_Lock must be assigned, because it is read without
	/// a null check.
	/// </summary>
	private void Award1Click()
	{
		if (m_Award1 == string.Empty || m_AwardFunc == null)
		{
			return;
		}

		if (m_Lock.activeInHierarchy)
		{
			return;
		}
		
		// Currency types need a nonzero amount, "item" needs m_Count1 to resolve to an item row,
		// and "hero" needs an active hero view with data; otherwise the click is dropped. Only the
		// hero branch passes a hero; the others pass null.
		if ( m_Award1 == "reputation" && m_Count1 > 0u)
		{
			m_AwardFunc.Invoke(m_Award1, m_Count1, null);
		}
		else if ( m_Award1 == "money" && m_Count1 > 0u)
		{
			m_AwardFunc.Invoke(m_Award1, m_Count1, null);
		}
		else if ( m_Award1 == "point" && m_Count1 > 0u)
		{
			m_AwardFunc.Invoke(m_Award1, m_Count1, null);
		}
		else if ( m_Award1 == "ap" && m_Count1 > 0u)
		{
			m_AwardFunc.Invoke(m_Award1, m_Count1, null);
		}
		else if ( m_Award1 == "exp" && m_Count1 > 0u)
		{
			m_AwardFunc.Invoke(m_Award1, m_Count1, null);
		}
		else if ( m_Award1 == "item" && _GAMEDATA_<uint, _ITEMDATA_>.GetData(m_Count1) != null)
		{
			m_AwardFunc.Invoke(m_Award1, m_Count1, null);
		}
		else if ( m_Award1 == "hero" && m_AwardHeroSet1.gameObject.activeSelf && m_AwardHeroSet1.m_HeroData != null)
		{
			m_AwardFunc.Invoke(m_Award1, m_Count1, m_AwardHeroSet1.m_HeroData);
		}

	}
	
	/// <summary>
	/// Counterpart of Award1Click for slot 2, with the same checks applied to m_Award2 and
	/// m_Count2.
	/// </summary>
	private void Award2Click()
	{
		if (m_Award2 == string.Empty || m_AwardFunc == null)
		{
			return;
		}

		if (m_Lock.activeInHierarchy)
		{
			return;
		}
		
		if ( m_Award2 == "reputation" && m_Count2 > 0u)
		{
			m_AwardFunc.Invoke(m_Award2, m_Count2, null);
		}
		else if ( m_Award2 == "money" && m_Count2 > 0u)
		{
			m_AwardFunc.Invoke(m_Award2, m_Count2, null);
		}
		else if ( m_Award2 == "point" && m_Count2 > 0u)
		{
			m_AwardFunc.Invoke(m_Award2, m_Count2, null);
		}
		else if ( m_Award2 == "ap" && m_Count2 > 0u)
		{
			m_AwardFunc.Invoke(m_Award2, m_Count2, null);
		}
		else if ( m_Award2 == "exp" && m_Count2 > 0u)
		{
			m_AwardFunc.Invoke(m_Award2, m_Count2, null);
		}
		else if ( m_Award2 == "item" && _GAMEDATA_<uint, _ITEMDATA_>.GetData(m_Count2) != null)
		{
			m_AwardFunc.Invoke(m_Award2, m_Count2, null);
		}
		else if ( m_Award2 == "hero" && m_AwardHeroSet2.gameObject.activeSelf && m_AwardHeroSet2.m_HeroData != null)
		{
		 	m_AwardFunc.Invoke(m_Award2, m_Count2, m_AwardHeroSet2.m_HeroData);
		}
	}

	/// <summary>
	/// Materials created with new are not freed along with the GameObject, so the gray copies made
	/// by SetData(uint) are destroyed here.
	/// </summary>
	private void OnDestroy()
	{
		foreach (Material item in m_Mats)
        {
            Destroy(item);
        }
	}
	#endregion

	//设置锁状态
	public void SetLock(bool bActive)
	{
		// While the lock is active, Award1Click and Award2Click return early.
		m_Lock.SetActive(bActive);
		// Both marks are hidden whichever way the lock is set.
		m_AwardMark.SetActive(false);
		m_GetMark.gameObject.SetActive(false);
	}

	#region delegate define
	public delegate void Click(uint AwardID);

	/// <summary>
	/// Count is an amount for currency types and an item id for "item"; Hero is non-null only for
	/// "hero".
	/// </summary>
	public delegate void AwardClick(string Type, uint Count, DB_HERO_DATA Hero);

	public delegate void ActivityAwardClick(DB_ACTIVITYAWARD_DATA data);
	#endregion
}
