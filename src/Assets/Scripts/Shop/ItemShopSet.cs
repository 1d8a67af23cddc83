/*
 * Shows one shop record as a clickable row. SetData fills the name, the price with its coin icon,
 * the stock label and the portrait. BuyItem passes the row and its record to the callback that the
 * owning screen set. Item and hero atlases are loaded once and kept in static fields, which every
 * row shares.
 */
using UnityEngine;
using TELRELIN.GameData;
using TELRELIN.Network;
using TELRELIN.Network.Protocols;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class ItemShopSet : MonoBehaviour {

    public UISprite m_ItemPhoto;

    public UILabel m_ItemName;

    public UILabel m_ItemCount;

    public UILabel m_NeedPrice;

    public UISprite m_CoinType;

    DB_SHOP_DATA m_ItemShop;

    public delegate void Click(ItemShopSet Select, DB_SHOP_DATA data);

    public Click m_ClickFunc;

    public void SetData(DB_SHOP_DATA data)
    {
        // A null record leaves the row showing its previous data.
        if (data == null)
            return;

        m_ItemShop = data;
        m_ItemName.text = m_ItemShop.Name;

        // The price shows the first nonzero cost in the order points, money, reputation; with none
        // above zero, it shows the reputation value.
        if (m_ItemShop.NeedPoint > 0)
        {
            m_CoinType.spriteName = "0040";
            m_CoinType.MakePixelPerfect();
            m_NeedPrice.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1428).pString, m_ItemShop.NeedPoint);
        }
        else if (m_ItemShop.NeedMoney > 0)
        {
            m_CoinType.spriteName = "0041";
            m_CoinType.MakePixelPerfect();
            m_NeedPrice.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1428).pString, m_ItemShop.NeedMoney);
        }
        else
        {
            m_CoinType.spriteName = "0042";
            m_CoinType.MakePixelPerfect();
            m_NeedPrice.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1428).pString, m_ItemShop.NeedReputation);
        }

        // Any stock of zero or below shows a fixed string instead of a count.
        m_ItemCount.text = m_ItemShop.SellCount > 0 ? string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1429).pString, m_ItemShop.SellCount) : _GAMEDATA_<uint, _STRINGDATA_>.GetData(1430).pString;

        if (m_ItemShop.GetItem != null)
        {
            m_ItemPhoto.gameObject.SetActive(true);
            m_ItemName.gameObject.SetActive(true);
            m_ItemCount.gameObject.SetActive(true);

            // Whichever item atlas loads first is reused for every later item row, whatever that
            // row's pAtlas is.
            if (m_ItemAtlas == null)
            {
                m_ItemAtlas = GData.dataLoadManager.LoadObject(m_ItemShop.GetItem.ItemData.pAtlas).GetComponent<UIAtlas>();
            }

            m_ItemPhoto.atlas = m_ItemAtlas;
            m_ItemPhoto.spriteName = m_ItemShop.GetItem.ItemData.pSprite;
            m_ItemPhoto.MakePixelPerfect();
        }
        else if (m_ItemShop.GetHero != null)
        {
            m_ItemPhoto.gameObject.SetActive(true);
            m_ItemName.gameObject.SetActive(true);
            m_ItemCount.gameObject.SetActive(true);
            if (m_HeroAtlas == null)
            {
                m_HeroAtlas = GData.dataLoadManager.LoadObject("Data/icon1/icon1").GetComponent<UIAtlas>();
            }

            m_ItemPhoto.atlas = m_HeroAtlas;
            m_ItemPhoto.spriteName = m_ItemShop.GetHero.HeroData.pSprite;
            m_ItemPhoto.MakePixelPerfect();
        }
        else
        {
            m_ItemPhoto.gameObject.SetActive(false);
            m_ItemName.gameObject.SetActive(false);
            m_ItemCount.gameObject.SetActive(false);

        }
    }

    /// <summary>
    /// Does nothing until SetData has stored a record and a click callback is set.
    /// </summary>
    void BuyItem()
    {
        if (m_ItemShop == null)
            return;

        if (m_ClickFunc != null)
            m_ClickFunc(this, m_ItemShop);
    }

    static UIAtlas m_ItemAtlas = null;

    static UIAtlas m_HeroAtlas;
}
