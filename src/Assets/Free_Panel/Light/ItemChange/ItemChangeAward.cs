/*
 * Renders one market exchange entry as a UI row. SetData looks up the market record by id and
 * shows its title, its price text and a status tip, and shows or hides a stamp object. It then
 * fills up to four reward slots, each with a count and icon, an item icon, or a hero display.
 * SetData stores the id that Refresh and every click handler read again later, so it must run
 * first. AwardClick passes that id to m_ClickFun, and Award1Click to Award4Click each pass details
 * of the reward at a fixed index to m_DetailFunc.
 */
using UnityEngine;
using FY.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class ItemChangeAward : MonoBehaviour
{
	/// <summary>
	/// Slot count: SetData loops over exactly this many slots, so each of the three slot arrays
	/// must hold at least this many entries or indexing throws.
	/// </summary>
	public const int AWARD_COUNT = 4;

	/// <summary>
	/// Whole-entry callback; it receives the market id stored by the last successful SetData.
	/// </summary>
	public delegate void Click(uint AwardID);

	/// <summary>
	/// Per-slot callback: Type is one of "reputation", "money", "point", "ap", "exp", "item" or
	/// "hero"; Count holds the amount, the item id, or 0 for a hero; Hero is non-null only when
	/// Type is "hero".
	/// </summary>
	public delegate void Detail(string Type, uint Count, DB_HERO_DATA Hero);

	public UILabel m_AwardTitle;
	public UILabel m_AwardName;
	public UILabel m_Tip;
	public GameObject m_Stemp;
	public UILabel[] m_AwardCount = new UILabel[AWARD_COUNT];
	public UISprite[] m_AwardPic = new UISprite[AWARD_COUNT];
	public HeroSet[] m_AwardHeroSet = new HeroSet[AWARD_COUNT];

	/// <summary>
	/// Both callbacks may stay null, and every handler checks before invoking them.
	/// </summary>
	public Click m_ClickFun = null;
	public Detail m_DetailFunc = null;

	/// <summary>
	/// Id from the last SetData whose record was found; it is 0 until then.
	/// </summary>
	uint m_MarketID = 0;

	public void SetData(uint MarketID)
	{
		_MARKETDATA_ d = _GAMEDATA_<uint, _MARKETDATA_>.GetData(MarketID);
		// Returning here leaves m_MarketID and all widgets untouched, so an unknown id keeps the
		// previous entry on screen.
		if(d == null)
			return;

		m_MarketID = MarketID;
		// The owned amount of d.NeedItem is compared with d.Price below; for example, with Price
		// 10 and 7 owned, the red shortfall tip is shown.
		int Count = GData.PlayerParams.GetItemCount(d.NeedItem);
		m_AwardTitle.text = d.Title;
		// String 2528 is a format string, and the price is put into its placeholder.
		m_AwardName.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2528).pString, d.Price);
        // The stamp is hidden first so it shows only when an EVERYTIME branch below turns it on.
        m_Stemp.SetActive(false);
        
        // ONCE types never show the stamp. EVERYTIME types check m_ItemChanges before the
        // shortfall test, so a listed id gets the stamp and an empty tip even when the player
        // cannot afford it. RECHARGE types show string 2535 when affordable instead of an empty
        // tip.
        if(d.Type == _MARKETDATA_.AwardType.AWARD_ONCE)
		{
			// The [FF0000]...[-] wrapper is NGUI color markup that turns the enclosed text red.
			if(Count < d.Price)
				m_Tip.text = "[FF0000]" + _GAMEDATA_<uint, _STRINGDATA_>.GetData(2530).pString + "[-]";
			else
				m_Tip.text = string.Empty;
		}
		else if(d.Type == _MARKETDATA_.AwardType.AWARD_EVERYTIME)
		{
            if (GData.PlayerParams.m_ItemChanges.Contains(d.id))
            {
                m_Tip.text = string.Empty;
                m_Stemp.SetActive(true);
            }
			else if(Count < d.Price)
				m_Tip.text = "[FF0000]" + _GAMEDATA_<uint, _STRINGDATA_>.GetData(2530).pString + "[-]";
             else
				m_Tip.text = string.Empty;
		}
		else if(d.Type == _MARKETDATA_.AwardType.RECHARGE_ONCE)
		{
			if(Count < d.Price)
				m_Tip.text = "[FF0000]" + _GAMEDATA_<uint, _STRINGDATA_>.GetData(2530).pString + "[-]";
			else
				m_Tip.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2535).pString;
		}
		else if(d.Type == _MARKETDATA_.AwardType.RECHARGE_EVERYTIME)
		{
            if (GData.PlayerParams.m_ItemChanges.Contains(d.id))
            {
                m_Tip.text = string.Empty;
                m_Stemp.SetActive(true);
            }
            else if (Count < d.Price)
                m_Tip.text = "[FF0000]" + _GAMEDATA_<uint, _STRINGDATA_>.GetData(2530).pString + "[-]";
			else
				m_Tip.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2535).pString;
		}
		else
			m_Tip.text = string.Empty;

		// Each slot is either filled or has its picture, count and hero widgets hidden, so slots
		// from an earlier entry do not linger.
		for( int i = 0; i < AWARD_COUNT; ++i )
		{
			// Slots past the reward list are hidden; with two rewards, slots 2 and 3 are hidden.
			if( i < d.Rewards.Length )
			{
				_REWARDDATA_ r = _GAMEDATA_<uint, _REWARDDATA_>.GetData(d.Rewards[i]);
				if( r != null )
				{
					// The first positive field wins, in the order reputation, money, point, AP,
					// exp, then item and hero; a reward with both money and exp shows only money.
					if( r.Reputation > 0 )
					{
						m_AwardCount[i].gameObject.SetActive(true);
						m_AwardCount[i].text = r.Reputation.ToString();
						m_AwardHeroSet[i].gameObject.SetActive(false);
						// Currency icons come from one shared atlas, and the sprite name picks the
						// currency.
						m_AwardPic[i].atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
						m_AwardPic[i].spriteName = "reputation";
					}
					else if( r.Money > 0)
					{
						m_AwardCount[i].gameObject.SetActive(true);
						m_AwardCount[i].text = r.Money.ToString();
						m_AwardHeroSet[i].gameObject.SetActive(false);
						m_AwardPic[i].atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
						m_AwardPic[i].spriteName = "money";
					}
					else if( r.Point > 0 )
					{
						m_AwardCount[i].gameObject.SetActive(true);
						m_AwardCount[i].text = r.Point.ToString();
						m_AwardHeroSet[i].gameObject.SetActive(false);
						m_AwardPic[i].atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
						m_AwardPic[i].spriteName = "point";
					}
                    else if (r.AP > 0)
                    {
                        m_AwardCount[i].gameObject.SetActive(true);
                        m_AwardCount[i].text = r.AP.ToString();
                        m_AwardHeroSet[i].gameObject.SetActive(false);
                        m_AwardPic[i].atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
                        m_AwardPic[i].spriteName = "ap";
                    }
                    else if (r.Exp > 0)
                    {
                        m_AwardCount[i].gameObject.SetActive(true);
                        m_AwardCount[i].text = r.Exp.ToString();
                        m_AwardHeroSet[i].gameObject.SetActive(false);
                        m_AwardPic[i].atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
                        m_AwardPic[i].spriteName = "exp";
                    }
					else if( r.Item != 0 )
					{
						_ITEMDATA_ ItemData = _GAMEDATA_<uint, _ITEMDATA_>.GetData(r.Item);
						if(ItemData != null)
						{
							// Items show only their icon from their own atlas and sprite, with no
							// count label.
							m_AwardCount[i].gameObject.SetActive(false);
							m_AwardHeroSet[i].gameObject.SetActive(false);
							m_AwardPic[i].atlas = GData.dataLoadManager.LoadObject(ItemData.pAtlas).GetComponent<UIAtlas>();
							m_AwardPic[i].spriteName = ItemData.pSprite;
						}
						else
						{
							// A reward row that points to a missing item hides the whole slot.
							m_AwardPic[i].gameObject.SetActive(false);
							m_AwardCount[i].gameObject.SetActive(false);
							m_AwardHeroSet[i].gameObject.SetActive(false);
						}
					}
					else
                    if (r.Hero != 0)
                    {
                        // The hero is built from the reward's hero id and rank and is then
                        // adjusted by the optional overrides below.
                        DB_HERO_DATA HeroData = DB_HERO_DATA.CreateHero(r.Hero, r.HeroRank);
                        if (HeroData != null && HeroData.HeroData != null)
                        {
                            m_AwardCount[i].gameObject.SetActive(false);
                            m_AwardHeroSet[i].gameObject.SetActive(true);

                            // A zero override field means keep the value CreateHero produced.
                            if (r.HeroElement != 0)
                            {
                                //1.根据配表设置英雄属性
                                HeroData.element = r.HeroElement;
                            }
                            if (r.HeroType != 0)
                            {
                                //1.根据配表设置英雄类型
                                HeroData.type = r.HeroType;
                            }
                            if (r.HeroLevel != 0)
                            {
                                //1.根据配表设置英雄等级和经验
                                HeroData.level = r.HeroLevel;
                                // Exp is set from the experience table for that level, so level
                                // and exp stay consistent.
                                HeroData.exp = _EXPDATA_.g_HeroExp.GetExp(r.HeroLevel);
                            }

                            // The puzzle skill is computed after the overrides because it takes
                            // the final type and element.
                            HeroData.puzzle_skill = DB_HERO_DATA.DecidePuzzleSkill(HeroData.type, HeroData.element, HeroData.HeroData);
                            m_AwardHeroSet[i].SetData(HeroData);
                        }
						else
						{
							m_AwardPic[i].gameObject.SetActive(false);
							m_AwardCount[i].gameObject.SetActive(false);
							m_AwardHeroSet[i].gameObject.SetActive(false);
						}
                    }
					else
					{
						m_AwardPic[i].gameObject.SetActive(false);
						m_AwardCount[i].gameObject.SetActive(false);
						m_AwardHeroSet[i].gameObject.SetActive(false);
					}
				}
				else
				{
					m_AwardPic[i].gameObject.SetActive(false);
					m_AwardCount[i].gameObject.SetActive(false);
					m_AwardHeroSet[i].gameObject.SetActive(false);
				}
			}
			else
			{
				m_AwardPic[i].gameObject.SetActive(false);
				m_AwardCount[i].gameObject.SetActive(false);
				m_AwardHeroSet[i].gameObject.SetActive(false);
			}

		}
	}

	/// <summary>
	/// Rebuilds the row from the stored id, picking up changed player item counts or claimed
	/// entries.
	/// </summary>
	public void Refresh()
	{
		SetData(m_MarketID);
	}

	/// <summary>
	/// Looks up the record again so the callback fires only while the stored id still resolves.
	/// </summary>
	void AwardClick()
	{
		_MARKETDATA_ d = _GAMEDATA_<uint, _MARKETDATA_>.GetData(m_MarketID);
		if( m_ClickFun != null && d != null)
		{
			m_ClickFun(m_MarketID);
		}
	}

	/// <summary>
	/// Resolves reward 0 with the same priority order as SetData and reports it to m_DetailFunc; it
	/// does nothing if the record, the reward or the callback is missing.
	/// </summary>
	void Award1Click()
	{
		_MARKETDATA_ d = _GAMEDATA_<uint, _MARKETDATA_>.GetData(m_MarketID);
		if(d != null && d.Rewards.Length > 0)
		{
			_REWARDDATA_ r = _GAMEDATA_<uint, _REWARDDATA_>.GetData(d.Rewards[0]);
			if(r != null && m_DetailFunc != null)
			{
				if( r.Reputation > 0 )
				{
					m_DetailFunc("reputation",r.Reputation,null);
				}
				else if( r.Money > 0)
				{
					m_DetailFunc("money",r.Money,null);
				}
				else if( r.Point > 0 )
				{
					m_DetailFunc("point",r.Point,null);
				}
                else if (r.AP > 0)
                {
                    m_DetailFunc("ap", r.AP, null);
                }
                else if (r.Exp > 0)
                {
                    m_DetailFunc("exp", r.Exp, null);
                }
                else if (r.Item != 0)
				{
					_ITEMDATA_ ItemData = _GAMEDATA_<uint, _ITEMDATA_>.GetData(r.Item);
					// The item id, not an amount, is passed as Count.
					if(ItemData != null)
					{
						m_DetailFunc("item",r.Item,null);
					}
				}
                else if (r.Hero != 0 && r.HeroRank != 0)
				{
					DB_HERO_DATA HeroData = DB_HERO_DATA.CreateHero(r.Hero, r.HeroRank);
					if(HeroData != null)
					{
						m_DetailFunc("hero",0,HeroData);
					}
				}
			}
		}
	}

	/// <summary>
	/// Same as Award1Click for reward index 1; the length check makes sure the index exists.
	/// </summary>
	void Award2Click()
	{
		_MARKETDATA_ d = _GAMEDATA_<uint, _MARKETDATA_>.GetData(m_MarketID);
		if(d != null && d.Rewards.Length > 1)
		{
			_REWARDDATA_ r = _GAMEDATA_<uint, _REWARDDATA_>.GetData(d.Rewards[1]);
			if(r != null && m_DetailFunc != null)
			{
				if( r.Reputation > 0 )
				{
					m_DetailFunc("reputation",r.Reputation,null);
				}
				else if( r.Money > 0)
				{
					m_DetailFunc("money",r.Money,null);
				}
				else if( r.Point > 0 )
				{
					m_DetailFunc("point",r.Point,null);
				}
                else if (r.AP > 0)
                {
                    m_DetailFunc("ap", r.AP, null);
                }
                else if (r.Exp > 0)
                {
                    m_DetailFunc("exp", r.Exp, null);
                }
                else if (r.Item != 0)
				{
					_ITEMDATA_ ItemData = _GAMEDATA_<uint, _ITEMDATA_>.GetData(r.Item);
					if(ItemData != null)
					{
						m_DetailFunc("item",r.Item,null);
					}
				}
                else if (r.Hero != 0 && r.HeroRank != 0)
				{
					DB_HERO_DATA HeroData = DB_HERO_DATA.CreateHero(r.Hero, r.HeroRank);
					if(HeroData != null)
					{
						m_DetailFunc("hero",0,HeroData);
					}
				}
			}
		}
	}

	/// <summary>
	/// Same as Award1Click for reward index 2; it needs at least three rewards.
	/// </summary>
	void Award3Click()
	{
		_MARKETDATA_ d = _GAMEDATA_<uint, _MARKETDATA_>.GetData(m_MarketID);
		if(d != null && d.Rewards.Length > 2)
		{
			_REWARDDATA_ r = _GAMEDATA_<uint, _REWARDDATA_>.GetData(d.Rewards[2]);
			if(r != null && m_DetailFunc != null)
			{
				if( r.Reputation > 0 )
				{
					m_DetailFunc("reputation",r.Reputation,null);
				}
				else if( r.Money > 0)
				{
					m_DetailFunc("money",r.Money,null);
				}
				else if( r.Point > 0 )
				{
					m_DetailFunc("point",r.Point,null);
				}
                else if (r.AP > 0)
                {
                    m_DetailFunc("ap", r.AP, null);
                }
                else if (r.Exp > 0)
                {
                    m_DetailFunc("exp", r.Exp, null);
                }
                else if (r.Item != 0)
				{
					_ITEMDATA_ ItemData = _GAMEDATA_<uint, _ITEMDATA_>.GetData(r.Item);
					if(ItemData != null)
					{
						m_DetailFunc("item",r.Item,null);
					}
				}
                else if (r.Hero != 0 && r.HeroRank != 0)
				{
					DB_HERO_DATA HeroData = DB_HERO_DATA.CreateHero(r.Hero, r.HeroRank);
					if(HeroData != null)
					{
						m_DetailFunc("hero",0,HeroData);
					}
				}
			}
		}
	}

	/// <summary>
	/// Same as Award1Click for reward index 3, the last slot; it needs at least four rewards.
	/// </summary>
	void Award4Click()
	{
		_MARKETDATA_ d = _GAMEDATA_<uint, _MARKETDATA_>.GetData(m_MarketID);
		if(d != null && d.Rewards.Length > 3)
		{
			_REWARDDATA_ r = _GAMEDATA_<uint, _REWARDDATA_>.GetData(d.Rewards[3]);
			if(r != null && m_DetailFunc != null)
			{
				if( r.Reputation > 0 )
				{
					m_DetailFunc("reputation",r.Reputation,null);
				}
				else if( r.Money > 0)
				{
					m_DetailFunc("money",r.Money,null);
				}
				else if( r.Point > 0 )
				{
					m_DetailFunc("point",r.Point,null);
				}
                else if (r.AP > 0)
                {
                    m_DetailFunc("ap", r.AP, null);
                }
                else if (r.Exp > 0)
                {
                    m_DetailFunc("exp", r.Exp, null);
                }
                else if (r.Item != 0)
				{
					_ITEMDATA_ ItemData = _GAMEDATA_<uint, _ITEMDATA_>.GetData(r.Item);
					if(ItemData != null)
					{
						m_DetailFunc("item",r.Item,null);
					}
				}
                else if (r.Hero != 0 && r.HeroRank != 0)
				{
					DB_HERO_DATA HeroData = DB_HERO_DATA.CreateHero(r.Hero, r.HeroRank);
					if(HeroData != null)
					{
						m_DetailFunc("hero",0,HeroData);
					}
				}
			}
		}
	}
}
