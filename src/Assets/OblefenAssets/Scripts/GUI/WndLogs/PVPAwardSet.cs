/*
 * Fills one award row from a PVP award table entry. It sets a label for the rank or score range,
 * then fills up to AWARD_COUNT slots in a fixed order: reputation, money, point, AP, exp, then
 * items, then heroes. Currency slots show an icon and a count, item slots show only an icon, and
 * hero slots show a HeroSet; slots left over are hidden.
 */
using UnityEngine;
using FY.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class PVPAwardSet : MonoBehaviour {
    /// <summary>
    /// SetData indexes slots 0 to 3 of all three arrays, so all four elements of each array must be
    /// assigned.
    /// </summary>
    public const int AWARD_COUNT = 4;
    public UILabel m_AwardName;
    public UILabel[] m_AwardCount = new UILabel[AWARD_COUNT];
    public UISprite [] m_AwardPic = new UISprite[AWARD_COUNT];
    public HeroSet [] m_AwardHeroSet = new HeroSet[AWARD_COUNT];

    public void SetData(uint AwardID)
    {
        _PVPAWARDDATA_ pAwardData = _GAMEDATA_<uint, _PVPAWARDDATA_>.GetData(AwardID);
        // An unknown id leaves the row exactly as it was.
        if (pAwardData == null) return;

        // Rank fields win over score fields. Equal nonzero ranks (3 and 3) use the single-rank
        // format, and RankUp 1 with RankDown 10 uses the range format. If no branch matches, the
        // label keeps its previous text.
        if (pAwardData.RankUp != 0 && pAwardData.RankDown != 0 && pAwardData.RankUp == pAwardData.RankDown)
        {
            m_AwardName.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(379).pString, pAwardData.RankUp);
        }
        else if (pAwardData.RankUp != 0 && pAwardData.RankDown != 0 && pAwardData.RankUp < pAwardData.RankDown)
        {
            m_AwardName.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(380).pString, pAwardData.RankUp, pAwardData.RankDown);
        }
        else if (pAwardData.ScoreUP == 0 && pAwardData.ScoreDown > 0)
        {
            m_AwardName.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1416).pString, pAwardData.ScoreDown);
        }
        else if (pAwardData.ScoreUP > 0 && pAwardData.ScoreDown == 0)
        {
            m_AwardName.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1417).pString, pAwardData.ScoreUP);
        }
        else if (pAwardData.ScoreUP > 0 && pAwardData.ScoreDown > 0)
        {
            m_AwardName.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1418).pString, pAwardData.ScoreDown, pAwardData.ScoreUP);
        }

        // nAwardCount is the next free slot, and every branch checks it, so rewards beyond four
        // are dropped. Example: if all five currency values are nonzero, reputation, money, point
        // and AP fill the slots and exp is not shown.
        int nAwardCount = 0;
        // All pictures are switched back on because the trailing loop may have hidden some of them
        // on an earlier call.
        for (int i = 0; i < AWARD_COUNT; i++)
            m_AwardPic[i].gameObject.SetActive(true);
        if (pAwardData.Reputation > 0 && nAwardCount < AWARD_COUNT)
        {
            m_AwardCount[nAwardCount].gameObject.SetActive(true);
            m_AwardCount[nAwardCount].text = pAwardData.Reputation.ToString();
            m_AwardHeroSet[nAwardCount].gameObject.SetActive(false);
            m_AwardPic[nAwardCount].atlas = (GData.dataLoadManager.LoadObject("Data/icon3/icon3")).GetComponent<UIAtlas>();
            m_AwardPic[nAwardCount].spriteName = "reputation";
            nAwardCount++;
        }
        if (pAwardData.Money > 0 && nAwardCount < AWARD_COUNT)
        {
            m_AwardCount[nAwardCount].gameObject.SetActive(true);
            m_AwardCount[nAwardCount].text = pAwardData.Money.ToString();
            m_AwardHeroSet[nAwardCount].gameObject.SetActive(false);
            m_AwardPic[nAwardCount].atlas = (GData.dataLoadManager.LoadObject("Data/icon3/icon3")).GetComponent<UIAtlas>();
            m_AwardPic[nAwardCount].spriteName = "money";
            nAwardCount++;
        }
        if (pAwardData.Point > 0 && nAwardCount < AWARD_COUNT)
        {
            m_AwardCount[nAwardCount].gameObject.SetActive(true);
            m_AwardCount[nAwardCount].text = pAwardData.Point.ToString();
            m_AwardHeroSet[nAwardCount].gameObject.SetActive(false);
            m_AwardPic[nAwardCount].atlas = (GData.dataLoadManager.LoadObject("Data/icon3/icon3")).GetComponent<UIAtlas>();
            m_AwardPic[nAwardCount].spriteName = "point";
            nAwardCount++;
        }
        if (pAwardData.AP > 0 && nAwardCount < AWARD_COUNT)
        {
            m_AwardCount[nAwardCount].gameObject.SetActive(true);
            m_AwardCount[nAwardCount].text = pAwardData.AP.ToString();
            m_AwardHeroSet[nAwardCount].gameObject.SetActive(false);
            m_AwardPic[nAwardCount].atlas = (GData.dataLoadManager.LoadObject("Data/icon3/icon3")).GetComponent<UIAtlas>();
            m_AwardPic[nAwardCount].spriteName = "ap";
            nAwardCount++;
        }
        if (pAwardData.Exp > 0 && nAwardCount < AWARD_COUNT)
        {
            m_AwardCount[nAwardCount].gameObject.SetActive(true);
            m_AwardCount[nAwardCount].text = pAwardData.Exp.ToString();
            m_AwardHeroSet[nAwardCount].gameObject.SetActive(false);
            m_AwardPic[nAwardCount].atlas = (GData.dataLoadManager.LoadObject("Data/icon3/icon3")).GetComponent<UIAtlas>();
            m_AwardPic[nAwardCount].spriteName = "exp";
            nAwardCount++;
        }
        if (nAwardCount < AWARD_COUNT)
        {
            // Item ids missing from the item table are skipped without using up a slot.
            for (int i = 0; i < pAwardData.Item.Length && nAwardCount < AWARD_COUNT; i++)
            {
                _ITEMDATA_ pItem = _GAMEDATA_<uint, _ITEMDATA_>.GetData(pAwardData.Item[i]);
                if (pItem != null)
                {
                    m_AwardCount[nAwardCount].gameObject.SetActive(false);
                    m_AwardHeroSet[nAwardCount].gameObject.SetActive(false);
                    m_AwardPic[nAwardCount].atlas = (GData.dataLoadManager.LoadObject(pItem.pAtlas)).GetComponent<UIAtlas>();
                    m_AwardPic[nAwardCount].spriteName = pItem.pSprite;
                    nAwardCount++;
                }
            }
        }

        if (nAwardCount < AWARD_COUNT)
        {
            // HeroRank, HeroElement, HeroType and HeroLevel are read at the same index as Hero, so
            // they must be at least as long. A display hero is built with the exp for its listed
            // level.
            for (int i = 0; i < pAwardData.Hero.Length && nAwardCount < AWARD_COUNT; nAwardCount++, i++)
            {
                m_AwardCount[nAwardCount].gameObject.SetActive(false);
                m_AwardHeroSet[nAwardCount].gameObject.SetActive(true);
                DB_HERO_DATA Hero = DB_HERO_DATA.CreateHero(pAwardData.Hero[i], pAwardData.HeroRank[i], 0L);
                Hero.element = pAwardData.HeroElement[i];
                Hero.type = pAwardData.HeroType[i];
                Hero.level = pAwardData.HeroLevel[i];
                Hero.exp = _EXPDATA_.g_HeroExp.GetExp(pAwardData.HeroLevel[i]);
                Hero.puzzle_skill = DB_HERO_DATA.DecidePuzzleSkill(Hero.type, Hero.element, Hero.HeroData);
                m_AwardHeroSet[nAwardCount].SetData(Hero);
            }
        }

        // Hides every slot from nAwardCount onward, so a row with two rewards shows only slots 0
        // and 1.
        for(int i=nAwardCount; i<AWARD_COUNT; i++)
        {
            m_AwardPic[i].gameObject.SetActive(false);
            m_AwardCount[i].gameObject.SetActive(false);
            m_AwardHeroSet[i].gameObject.SetActive(false);
        }
    }	
}
