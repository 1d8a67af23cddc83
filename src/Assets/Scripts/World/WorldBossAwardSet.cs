/*
 * Fills one reward row from a world-boss record. It sets a caption from the rank or percent band,
 * then fills up to AWARD_COUNT slots in fixed order: reputation, money, point, AP, exp, items,
 * heroes. nDataIndex always points at the next free slot, and m_AwardCount, m_AwardPic and
 * m_AwardHeroSet are indexed in parallel by slot. Amount slots show an icon plus a number, item
 * slots show the item sprite with an "xN" count, hero slots are handed to HeroSet, and slots left
 * unused are hidden.
 */
using UnityEngine;
using TELRELIN;
using TELRELIN.Tasks.Base;
using TELRELIN.GameData;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class WorldBossAwardSet : MonoBehaviour
{
    /// <summary>
    /// Slots per row; each of the three arrays needs at least this many entries.
    /// </summary>
    public const int AWARD_COUNT = 4;

	public UILabel m_AwardName;

	public UILabel[] m_AwardCount = new UILabel[AWARD_COUNT];
	public UISprite[] m_AwardPic = new UISprite[AWARD_COUNT];
	public HeroSet[] m_AwardHeroSet = new HeroSet[AWARD_COUNT];


	public void SetData( uint AwardID )
	{
        TELRELIN.GameData._WORLDBOSSDATA_ WorldBossData = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._WORLDBOSSDATA_>.GetData(AwardID);
        if (WorldBossData == null)
        {
            return;
        }

        // All four bounds zero picks a fixed caption, equal nonzero ranks a single rank, and
        // ascending nonzero ranks a range (RankUp 4, RankDown 10 formats 4 and 10). Anything else
        // falls to the percent caption when both percents are non-negative.
        if (WorldBossData.PercentUP == 0 && WorldBossData.PercentDown == 0 && WorldBossData.RankUp == 0 && WorldBossData.RankDown == 0)
        {
            m_AwardName.text = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(1426).pString;
        }
        else if (WorldBossData.RankUp != 0 && WorldBossData.RankDown != 0 && WorldBossData.RankUp == WorldBossData.RankDown)
        {
            m_AwardName.text = string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(379).pString, WorldBossData.RankUp);
        }
        else if (WorldBossData.RankUp != 0 && WorldBossData.RankDown != 0 && WorldBossData.RankUp < WorldBossData.RankDown)
        {
            m_AwardName.text = string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(380).pString, WorldBossData.RankUp, WorldBossData.RankDown);
        }
        else if (WorldBossData.PercentUP >= 0 && WorldBossData.PercentDown >= 0)
        {
            m_AwardName.text = string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(381).pString, WorldBossData.PercentUP/1000, WorldBossData.PercentDown/1000);
        }
        
        int nDataIndex = 0;

		// Each amount branch claims the next slot only while one is free, shows the number, hides
		// the hero widget and sets an icon from the shared atlas.
		if ((WorldBossData.Reputation > 0) && (nDataIndex < AWARD_COUNT))
		{
			m_AwardCount[nDataIndex].gameObject.SetActive( true );
			m_AwardCount[nDataIndex].text = WorldBossData.Reputation.ToString( );
			m_AwardHeroSet[nDataIndex].gameObject.SetActive( false );

			m_AwardPic[nDataIndex].atlas = GData.dataLoadManager.LoadObject( "Data/icon3/icon3" ).GetComponent<UIAtlas>( );
			m_AwardPic[nDataIndex].spriteName = "reputation";

			++nDataIndex;
		}

		if ((WorldBossData.Money > 0) && (nDataIndex < AWARD_COUNT))
		{
			m_AwardCount[nDataIndex].gameObject.SetActive( true );
			m_AwardCount[nDataIndex].text = WorldBossData.Money.ToString( );
			m_AwardHeroSet[nDataIndex].gameObject.SetActive( false );

			m_AwardPic[nDataIndex].atlas = GData.dataLoadManager.LoadObject( "Data/icon3/icon3" ).GetComponent<UIAtlas>( );
			m_AwardPic[nDataIndex].spriteName = "money";

			++nDataIndex;
		}

		if ((WorldBossData.Point > 0) && (nDataIndex < AWARD_COUNT))
		{
			m_AwardCount[nDataIndex].gameObject.SetActive( true );
			m_AwardCount[nDataIndex].text = WorldBossData.Point.ToString( );
			m_AwardHeroSet[nDataIndex].gameObject.SetActive( false );

			m_AwardPic[nDataIndex].atlas = GData.dataLoadManager.LoadObject( "Data/icon3/icon3" ).GetComponent<UIAtlas>( );
			m_AwardPic[nDataIndex].spriteName = "point";

			++nDataIndex;
		}

		if ((WorldBossData.AP > 0) && (nDataIndex < AWARD_COUNT))
		{
			m_AwardCount[nDataIndex].gameObject.SetActive( true );
			m_AwardCount[nDataIndex].text = WorldBossData.AP.ToString( );
			m_AwardHeroSet[nDataIndex].gameObject.SetActive( false );

			m_AwardPic[nDataIndex].atlas = GData.dataLoadManager.LoadObject( "Data/icon3/icon3" ).GetComponent<UIAtlas>( );
			m_AwardPic[nDataIndex].spriteName = "ap";

			++nDataIndex;
		}

		if ((WorldBossData.Exp > 0) && (nDataIndex < AWARD_COUNT))
		{
			m_AwardCount[nDataIndex].gameObject.SetActive( true );
			m_AwardCount[nDataIndex].text = WorldBossData.Exp.ToString( );
			m_AwardHeroSet[nDataIndex].gameObject.SetActive( false );

			m_AwardPic[nDataIndex].atlas = GData.dataLoadManager.LoadObject( "Data/icon3/icon3" ).GetComponent<UIAtlas>( );
			m_AwardPic[nDataIndex].spriteName = "exp";

			++nDataIndex;
		}

		if (nDataIndex < AWARD_COUNT)
		{
			uint nCountItem = 1;
			// Items are grouped by runs of equal adjacent ids. The first of a run takes a slot
			// with its count hidden, and the previous slot gets "xN" when a new run starts or the
			// list ends on a repeat. Example [7,7,9]: slot A gets 7, i = 2 labels A "x2", and slot
			// B gets 9 with no count. An item with no table entry takes no slot.
			for (int i = 0; i < WorldBossData.Item.Length && nDataIndex < AWARD_COUNT; ++i)
			{
				if (i > 0 && WorldBossData.Item[i] == WorldBossData.Item[i - 1])
				{
					++nCountItem;

					if (i == WorldBossData.Item.Length - 1)
					{
						if (nDataIndex - 1 < m_AwardCount.Length && nDataIndex - 1 >= 0)
						{
							m_AwardCount[nDataIndex - 1].gameObject.SetActive( true );
							m_AwardCount[nDataIndex - 1].text = "x" + nCountItem.ToString( );
						}
					}
				}
				else
				{
					if (0 == i)
					{
						nCountItem = 1;

						_ITEMDATA_ ItemData = _GAMEDATA_<uint, _ITEMDATA_>.GetData( WorldBossData.Item[i] );
						if (null != ItemData)
						{
							m_AwardCount[nDataIndex].gameObject.SetActive( false );
							m_AwardHeroSet[nDataIndex].gameObject.SetActive( false );

							m_AwardPic[nDataIndex].atlas = GData.dataLoadManager.LoadObject( ItemData.pAtlas ).GetComponent<UIAtlas>( );
							m_AwardPic[nDataIndex].spriteName = ItemData.pSprite;

							++nDataIndex;
						}
					}
					else
					{
						if (nDataIndex - 1 < m_AwardCount.Length && nDataIndex - 1 >= 0)
						{
							m_AwardCount[nDataIndex - 1].gameObject.SetActive( true );
							m_AwardCount[nDataIndex - 1].text = "x" + nCountItem.ToString();
						}
						nCountItem = 1;

						_ITEMDATA_ ItemData = _GAMEDATA_<uint, _ITEMDATA_>.GetData( WorldBossData.Item[i] );
						if (null != ItemData)
						{
							m_AwardCount[nDataIndex].gameObject.SetActive( false );
							m_AwardHeroSet[nDataIndex].gameObject.SetActive( false );

							m_AwardPic[nDataIndex].atlas = GData.dataLoadManager.LoadObject( ItemData.pAtlas ).GetComponent<UIAtlas>( );
							m_AwardPic[nDataIndex].spriteName = ItemData.pSprite;

							++nDataIndex;
						}
					}
				}
			}
		}

		if (nDataIndex < AWARD_COUNT)
		{
			// Each hero takes one slot. Element, type and level are applied only where those
			// arrays are long enough, and the puzzle skill is decided after type and element are
			// set.
			for (int i = 0; i < WorldBossData.Hero.Length && nDataIndex < AWARD_COUNT; ++i, ++nDataIndex)
			{
				m_AwardCount[nDataIndex].gameObject.SetActive( false );
				m_AwardHeroSet[nDataIndex].gameObject.SetActive( true );

                DB_HERO_DATA Hero = DB_HERO_DATA.CreateHero(WorldBossData.Hero[i], WorldBossData.HeroRank[i], 0);

                if (i < WorldBossData.HeroElement.Length)
                {
                    Hero.element = WorldBossData.HeroElement[i];
                }

                if (i < WorldBossData.HeroType.Length)
                {
                    Hero.type = WorldBossData.HeroType[i];
                }

                if (i < WorldBossData.HeroLevel.Length)
                {
                    Hero.level = WorldBossData.HeroLevel[i];
                }

                if (i < WorldBossData.HeroLevel.Length)
                {
                    Hero.exp = TELRELIN.GameData._EXPDATA_.g_HeroExp.GetExp(WorldBossData.HeroLevel[i]);
                }

                Hero.puzzle_skill = DB_HERO_DATA.DecidePuzzleSkill(Hero.type, Hero.element, Hero.HeroData);

				m_AwardHeroSet[nDataIndex].SetData( Hero );
			}
		}

		// Remaining slots are fully hidden, icon included, so widgets left over from an earlier
		// SetData call do not show.
		for (int i = nDataIndex; i < AWARD_COUNT; ++i)
		{
			m_AwardPic[i].gameObject.SetActive( false );
			m_AwardCount[i].gameObject.SetActive( false );
			m_AwardHeroSet[i].gameObject.SetActive( false );
		}
	}
}
