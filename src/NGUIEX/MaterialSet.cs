/*
 * One slot of a requirement list: SetData shows the icon for an item (Type 1), a hero (Type 2) or
 * a currency cost (any other type) and returns the unique ID or amount that meets it, or 0 with
 * m_Mark shown when nothing does.
 */
using UnityEngine;
using System.Collections.Generic;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class MaterialSet : MonoBehaviour
{
    //------------------------------------------------------------
    public UISprite m_Icon;
    public GameObject m_Mark;
    public UILabel m_Num;
    [HideInInspector]
    public Click m_ClickFunc;


    private uint m_MaterialID;
    private byte m_Type;
    //------------------------------------------------------------
    public delegate void Click(uint MaterialID, byte Type);
    //------------------------------------------------------------
    public long SetData(uint MaterialID, byte Type, List<long> AddList)
    {
        m_Num.text = string.Empty;
        if (Type == 1)
        {
            TELRELIN.GameData._ITEMDATA_ ItemData = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._ITEMDATA_>.GetData(MaterialID);
            if (ItemData != null)
            {
                m_MaterialID = MaterialID;
                m_Type = Type;
                m_Icon.atlas = GData.dataLoadManager.LoadObject(ItemData.pAtlas).GetComponent<UIAtlas>();
                m_Icon.spriteName = ItemData.pSprite;
                m_Icon.MakePixelPerfect();
                foreach (DB_ITEM_DATA item in GData.PlayerParams.m_Items.Values)
                {
                    // The first fitting stack in m_Items enumeration order wins; stacks with Num 0
                    // or already in AddList are passed over.
                    if (item.ItemID == MaterialID && !AddList.Contains(item.UniqID) && item.Num > 0)
                    {
                        m_Mark.SetActive(false);
                        return item.UniqID;
                    }
                }
                m_Mark.SetActive(true);
                return 0;
            }
        }
        else if (Type == 2)
        {
            TELRELIN.GameData._HERODATA_ HeroData = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._HERODATA_>.GetData(MaterialID);
            if (HeroData != null)
            {
                m_MaterialID = MaterialID;
                m_Type = Type;
                m_Icon.atlas = GData.dataLoadManager.LoadObject(HeroData.pAtlas).GetComponent<UIAtlas>();
                m_Icon.spriteName = HeroData.pSprite;
                m_Icon.MakePixelPerfect();
                foreach (DB_HERO_DATA hero in GData.PlayerParams.m_Heros.Values)
                {
                    // Only heroes with flag 0 qualify.
                    if (hero.heroID == MaterialID
                        && hero.flag == 0 &&
                        !AddList.Contains(hero.uniqID))
                    {
                        m_Mark.SetActive(false);
                        return hero.uniqID;
                    }
                }
                m_Mark.SetActive(true);
                return 0;
            }
        }
        else
        {
            m_MaterialID = MaterialID;
            m_Type = Type;
            m_Icon.atlas = GData.dataLoadManager.LoadObject("Atlas/Atlas12").GetComponent<UIAtlas>();
            m_Icon.spriteName = "0113";
            m_Icon.MakePixelPerfect();
            int RequireMoney = TELRELIN.GameData._PRICEDATA_.GetRankUpFeeling();
            m_Num.text = RequireMoney.ToString();
            // With a fee of 500, AddList[0] of 800 hides the mark and returns 800, while 300 shows
            // the mark and returns 0.
            if (AddList[0] >= RequireMoney)
            {
                m_Mark.SetActive(false);
                return AddList[0];
            }
            else
            {
                m_Mark.SetActive(true);
                return 0;
            }
        }
        // Reached only when the item or hero table has no row for MaterialID; the slot is hidden
        // and the stored ID and type keep their old values.
        gameObject.SetActive(false);
        return 0;
    }

    void IconClick()
    {
        // Clicks are ignored until SetData has stored a nonzero ID and type, so a type-0 slot
        // never calls back.
        if (m_ClickFunc != null && m_MaterialID != 0 && m_Type != 0)
        {
            m_ClickFunc(m_MaterialID, m_Type);
        }
    }
}
