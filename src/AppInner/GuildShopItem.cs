/*
 * Builds the guild shop rows and handles buying from them. Create instantiates a template once per
 * DB_GUILD_SHOP_DATA entry, parents each copy under GuildShopWnd's grid, calls Init, repositions
 * the grid and then destroys the template. Clicking a row compares the player's guild points with
 * the price. It either shows a shortage tip, or asks for confirmation and records the row in
 * m_CurrentSelect. Confirming sends C2M_BuyGuildShop, and OnBuyGuildShopSuccess later deducts the
 * price, refreshes the shop's point display and clears m_CurrentSelect.
 */
using UnityEngine;
using FY;
using FY.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using System.Collections.Generic;

public class GuildShopItem : UIListElementBase<GuildShopItem> {
	
	public UILabel m_ItemPrice;
	
	public UILabel m_ItemName;
	
	public UISprite m_ItemPic;
	
	private DB_GUILD_SHOP_DATA m_CurrentGuildShopData;
	
	/// <summary>
	/// Loaded on the first Init that finds item data and kept for this row only. Later Inits on the
	/// same row reuse it even if the item's pAtlas differs.
	/// </summary>
	private UIAtlas m_ItemAtlas;
	private UIAtlas m_HeroAtlas;
	// Use this for initialization
	void Start () 
    {
	
	}

    void Init(DB_GUILD_SHOP_DATA guildShop)
    {
		m_CurrentGuildShopData = guildShop;
        // The string-table entry acts as a format template, and the price fills its {0} slot.
        m_ItemPrice.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)StringID.STRID_GUILD_POINT).pString, guildShop.uNeedGuildPoint.ToString());
        m_ItemName.text = guildShop.pName;
		
		_ITEMDATA_ ItemData = _GAMEDATA_<uint, _ITEMDATA_>.GetData(guildShop.uItemID);
		
		// If the item ID has no data, the icon is left as it is, but the listener is still
		// attached.
		if(ItemData != null)
		{
			if(m_ItemAtlas == null)
			{
				m_ItemAtlas = GData.dataLoadManager.LoadObject(ItemData.pAtlas).GetComponent<UIAtlas>();
			}

			if(m_ItemAtlas != null)
			{
				m_ItemPic.atlas = m_ItemAtlas;
		        m_ItemPic.spriteName = ItemData.pSprite;
				m_ItemPic.MakePixelPerfect();
			}
		}

        SetListener();
    }

    void SetListener()
    {
        UIEventListener.Get(gameObject).onClick = OnGuildShopItemBtnClick;

    }

    void OnGuildShopItemBtnClick(GameObject receivedActive)
    {
        // When the player lacks points, only a notice is shown and m_CurrentSelect is left
        // unchanged.
        if (GData.PlayerParams.GetGuildPoint() < m_CurrentGuildShopData.uNeedGuildPoint)
        {
            CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)StringID.STRID_G_TIP_GUILDPOINT_IS_NOT_ENOUGH).pString, null, null);
            return;
        }

        CommonAskWnd.CreateCommonYesNoWnd(string.Empty,
            string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)StringID.STRID_G_TIP_EXCHANGE).pString,
                                                 m_CurrentGuildShopData.uNeedGuildPoint.ToString(), m_CurrentGuildShopData.pName),
                                                 RequestBuyGuildShopItem, null);
        // Set after the dialog is created, so a Yes choice can be traced back to this row.
        m_CurrentSelect = this;
    }

    bool RequestBuyGuildShopItem()
    {
        C2M_BuyGuildShop request = new C2M_BuyGuildShop();
        request.lGuildShopID = m_CurrentGuildShopData.lUID;
        TELRELIN.NetworkTasks.NetworkTask.PostPacket(request);

        // Returning true fits the CommonAskWnd callback type. The purchase only takes effect in
        // OnBuyGuildShopSuccess.
        return true;
    }

    public void OnBuyGuildShopSuccess(M2C_BuyGuildShop receivedParam)
    {
        // The price comes from the server reply, not from the cached row data, and is deducted
        // locally by adding its negative.
        GData.PlayerParams.AddGuildPoint(-receivedParam.guildShopData.uNeedGuildPoint);
        UIBaseAnime<GuildShopWnd>.Self.UpdateGuildPoint();
        CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)StringID.STRID_G_SHOP_BUY_SUCCESS).pString, null, null);
        m_CurrentSelect = null;
    }

    public static List<GuildShopItem> Create(DB_GUILD_SHOP_DATA[] guildShoptList)
    {
        // The list is cleared, then replaced by a new one, so earlier rows are no longer
        // referenced here.
        if (m_SelfList != null)
        {
            m_SelfList.Clear();
        }

        m_SelfList = new List<GuildShopItem>();

        GameObject sourceResource = ElementCreate("THSGUIEx/FriendWnd/", typeof(GuildShopItem).Name);

        foreach (DB_GUILD_SHOP_DATA guildShopData in guildShoptList)
        {
            GameObject obj = Instantiate(sourceResource) as GameObject;

            if (obj != null)
            {
                GuildShopItem guildShopItem = obj.GetComponent<GuildShopItem>();
                if (guildShopItem == null)
                {
                    Destroy(obj);
                }
                else
                {
                    m_SelfList.Add(guildShopItem);
					
					// GuildShopWnd must already be open, because its grid becomes the parent of
					// each row.
					guildShopItem.transform.parent = UIBaseAnime<GuildShopWnd>.Self.m_ListGrid.transform;
					guildShopItem.transform.localPosition = Vector3.zero;
                    obj.name = string.Format("GuildShop_{0}", guildShopData.lUID.ToString());

                    obj.SetActive(true);

                    guildShopItem.Init(guildShopData);
                }
            }
        }

        if (UIBaseAnime<GuildShopWnd>.Self.GridUI != null)
        {
            UIBaseAnime<GuildShopWnd>.Self.GridUI.Reposition();
        }

        // The template is needed only for cloning, so it is destroyed once every row exists.
        Destroy(sourceResource);


        return m_SelfList;
    }
}
