/*
 * Shows one item's name, comment and icon in a message panel and forwards sell, cancel and use
 * actions to delegates set by the owner. SetData stores the item in Item, which the action methods
 * and FindItemIsWhere read, so until it accepts an item they see null or the previous one.
 * FindItemIsWhere goes from the item to the groups that drop it, then to the maps holding those
 * groups, checks whether the player can reach one of them, and either shows the text-2537 message
 * or swaps this panel for a map window.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemMsgControl : MonoBehaviour
{
    public UILabel m_MsgName;
    public UILabel m_MsgComment;
    public UISprite m_MsgIcon;
    public UISprite m_ItemPieceMark;
    public MsgSell m_Sell;
    public MsgCancel m_Cancel;
    public MsgUse m_Use;

    /// <summary>
    /// Static, so every ItemMsgControl shares them; once m_ItemAtlas or m_HeroAtlas is loaded,
    /// later items reuse it whatever their own pAtlas names.
    /// </summary>
    static UIAtlas m_ItemAtlas = null;
    static UIAtlas m_HeroAtlas = null;
    static UIAtlas m_PieceAtlas = null;

    [HideInInspector]
    public TELRELIN.Network.Protocols.GameClient.GameServer.DB_ITEM_DATA Item;

    public ItemListControl m_ItemListControl;
    public VestigesItemTest m_VestigesItemTest;

    //------------------------------------------------------------
    public delegate void MsgSell(TELRELIN.Network.Protocols.GameClient.GameServer.DB_ITEM_DATA Data);
    public delegate void MsgCancel();
    public delegate void MsgUse(TELRELIN.Network.Protocols.GameClient.GameServer.DB_ITEM_DATA Data);
    //------------------------------------------------------------

    public void SetData(TELRELIN.Network.Protocols.GameClient.GameServer.DB_ITEM_DATA Data)
    {
        // An item without table data is ignored entirely, leaving Item and every widget as they
        // were.
        if (Data.ItemData == null)
            return;

        Item = Data;

        // The piece mark is hidden first and turned back on only for cType 18 and 21, so reusing
        // the panel cannot leave it showing for another item.
        if (m_ItemPieceMark != null)
            m_ItemPieceMark.gameObject.SetActive(false);

        UIAtlas NowAtlas = null;
        // Atlas choice by cType: 9 uses the cached m_HeroAtlas, 18 and 21 load pAtlas on every
        // call into m_PieceAtlas, and any other value uses the cached m_ItemAtlas.
        if (Data.ItemData.cType == 9)
        {
            if (m_HeroAtlas == null)
                m_HeroAtlas = GData.dataLoadManager.LoadObject(Item.ItemData.pAtlas).GetComponent<UIAtlas>();
            NowAtlas = m_HeroAtlas;
        }
        else if (Data.ItemData.cType == 18)
        {
            if (m_ItemPieceMark != null)
                m_ItemPieceMark.gameObject.SetActive(true);

            m_PieceAtlas = GData.dataLoadManager.LoadObject(Item.ItemData.pAtlas).GetComponent<UIAtlas>();
            NowAtlas = m_PieceAtlas;
        }
        else if (Data.ItemData.cType == 21)
        {
            if (m_ItemPieceMark != null)
                m_ItemPieceMark.gameObject.SetActive(true);

            m_PieceAtlas = GData.dataLoadManager.LoadObject(Item.ItemData.pAtlas).GetComponent<UIAtlas>();
            NowAtlas = m_PieceAtlas;
        }
        else
        {
            if (m_ItemAtlas == null)
                m_ItemAtlas = GData.dataLoadManager.LoadObject(Item.ItemData.pAtlas).GetComponent<UIAtlas>();
            NowAtlas = m_ItemAtlas;
        }
        m_MsgName.text = Data.ItemData.pName;
        m_MsgComment.text = Data.ItemData.pComment;
        m_MsgIcon.atlas = NowAtlas;
        m_MsgIcon.spriteName = Item.ItemData.pSprite;
        m_MsgIcon.MakePixelPerfect();
    }

    /// <summary>
    /// Takes no arguments and passes the current Item, which is null if SetData never accepted one.
    /// </summary>
    void ItemSell()
    {
        if (m_Sell != null)
            m_Sell(Item);
    }

    void Cancel()
    {
        if (m_Cancel != null)
            m_Cancel();
    }

    void UseItem()
    {
        if (m_Use != null)
            m_Use(Item);
    }

    public void FindItemIsWhere()
    {
        if (Item == null)
            return;
        List<uint> maplist = new List<uint>();
        // 尋找掉落地圖
        List<uint> ItemGroups;
        // No group entry for this item ID means no known drop source, so the message window is
        // shown instead of a map list.
        if (!TELRELIN.GameData._MONSTERDATA_.g_ItemGroup.TryGetValue(Item.ItemID, out ItemGroups))
        {
            CommonAskWnd.CreateCommonAskWnd("", TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(2537).pString, null, null);
            return;
        }
        foreach (uint ItemGroup in ItemGroups)
        {
            List<uint> PointMaps;
            // Groups with no map entry are skipped; if all are skipped, maplist stays empty and
            // the check below shows the same message.
            if (!TELRELIN.GameData._POINTDATA_.g_MonsterIndex.TryGetValue(ItemGroup, out PointMaps))
                continue;
            foreach (uint MapID in PointMaps)
            {
                if (!maplist.Contains(MapID))
                    maplist.Add(MapID);
            }
        }
        if (maplist.Count == 0)
        {
            CommonAskWnd.CreateCommonAskWnd("", TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(2537).pString, null, null);
            return;
        }
        // 比對開放進度
        {
            int num = 0;
            // The loop stops at the first map that passes its check, so num ends as 0 or 1; maps
            // lacking point or vestiges data are skipped.
            foreach (uint MapID in maplist)
            {
                TELRELIN.GameData._POINTDATA_ pointdata = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._POINTDATA_>.GetData(MapID);
                if (pointdata == null)
                    continue;
                TELRELIN.GameData._VESTIGESDATA_ vestigesdata = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._VESTIGESDATA_>.GetData(pointdata.uGroup);
                if (vestigesdata == null)
                    continue;
                // vestigesdata.id picks the rule: 101 to 1000 gives 101, 1001 to 10000 gives 1001,
                // 10001 and up gives 11, so id 1500 gives 1001. Ids below 101 keep 0, match no
                // case and count as reachable at once.
                uint nowvestiges = 0;
                if (vestigesdata.id >= 101 && vestigesdata.id <= 1000)
                    nowvestiges = 101;
                else if (vestigesdata.id >= 1001 && vestigesdata.id <= 10000)
                    nowvestiges = 1001;
                else if (vestigesdata.id >= 10001)
                    nowvestiges = 11;
                // A continue inside this switch moves on to the next map of the outer loop, while
                // break leaves only the switch and reaches num++.
                switch (nowvestiges)
                {
                    case 101:
                        TELRELIN.GameData._POINTDATA_ chalpointdata = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._POINTDATA_>.GetData(GData.PlayerParams.m_Map[101]);
                        // The map fails when the player's point at m_Map[101] has a nonzero uOpen
                        // lower than this point's id; a uOpen of 0 lets every point through.
                        if (chalpointdata.uOpen != 0 && pointdata.id > chalpointdata.uOpen)
                            continue;
                        break;
                    case 1001:
                        bool match = false;
                        // Only type 1 activities active at the server time with a target from 1001
                        // to 10000 are checked; the one whose target equals this vestiges id must
                        // also have its uGroup in m_Map and pass the same uOpen test.
                        foreach (TELRELIN.Network.Protocols.GameClient.GameServer.DB_ACTIVITY_DATA activity in GData.PlayerParams.m_Activities)
                        {
                            // 活動判斷
                            if (activity.type != 1)
                                continue;
                            if (!activity.IsActive(GData.ServerTime))
                                continue;
                            if (activity.target < 1001 || activity.target >= 10001)
                                continue;
                            TELRELIN.GameData._VESTIGESDATA_ data = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._VESTIGESDATA_>.GetData(activity.target);
                            if (data == null)
                                continue;
                            if (data.id == vestigesdata.id)
                            {
                                if (!GData.PlayerParams.m_Map.ContainsKey(data.uGroup))
                                    continue;
                                // 開放進度
                                TELRELIN.GameData._POINTDATA_ pvppointdata = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._POINTDATA_>.GetData(GData.PlayerParams.m_Map[data.uGroup]);
                                if (pvppointdata != null && pvppointdata.uOpen != 0 && pointdata.id > pvppointdata.uOpen)
                                    continue;
                                match = true;
                            }
                        }
                        if (!match)
                            continue;
                        break;
                    case 11:
                        // For ids of 10001 and up, the map passes only when m_Map holds that
                        // vestiges id as a key.
                        if (!GData.PlayerParams.m_Map.ContainsKey(vestigesdata.id))
                            continue;
                        break;
                }
                num++;
                break;
            }
            if (num == 0)
            {
                CommonAskWnd.CreateCommonAskWnd("", TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(2537).pString, null, null);
                return;
            }
        }
        // The new window gets the whole maplist, including maps that failed the check, sits under
        // the same parent at local z -50, and this panel is hidden rather than destroyed.
        GameObject newobj = (GameObject)Instantiate(Resources.Load("THSGUIEx/VestigesWnd/VES_ITEMTEST"));
        newobj.transform.parent = transform.parent;
        newobj.transform.localPosition = new Vector3(0, 0, -50);
        VestigesItemTest newitem = newobj.GetComponent<VestigesItemTest>();
        newitem.SetData(maplist.ToArray());
        newitem.Open();
        m_VestigesItemTest = newitem;
        gameObject.SetActive(false);
    }
}
