/*
 * Drives one NGUI item slot: SetData picks a sprite atlas by the item's type, shows its photo,
 * count and piece mark, and lets an optional filter adjust the slot. Touch events (OnClick,
 * OnDrag, OnPress, OnRelease) are passed on to delegates set by the owner. A press held for
 * m_PressWaitTime seconds fires m_PressFunc and sets m_IsDetail, which makes the following release
 * skip m_ReleaseFunc. The item and hero atlases are static, so they are loaded once and shared by
 * every ItemSet.
 */
using UnityEngine;
using System.Collections;

public class ItemSet : MonoBehaviour
{
    //------------------------------------------------------------
    [HideInInspector]
    public Click m_ClickFunc;
    public UISprite m_ItemPhoto;
    public UILabel m_Count;
    public UIButtonOffset m_BtnOffset;
    public UIButtonScale m_BtnScale;
    public UIButtonSound m_BtnSound;
    public GameObject m_ItemBlocker;
    public UILabel m_BlockerLabel;
    public UISprite m_ItemPieceMark;

    [HideInInspector]
    public Drag m_DragFunc;
    [HideInInspector]
    public Release m_ReleaseFunc;
    [HideInInspector]
    public Press m_PressFunc;
    [HideInInspector]
    public Filter m_FilterFunc;
    [HideInInspector]
    public bool m_IsDetail;
    [HideInInspector]
    public float m_PressWaitTime = 3f;

    public TELRELIN.Network.Protocols.GameClient.GameServer.DB_ITEM_DATA m_ItemData;
    /// <summary>
    /// Static, so these atlases are shared by all instances; m_PieceAtlas is instead reloaded for
    /// every piece item.
    /// </summary>
    static UIAtlas m_ItemAtlas = null;
    static UIAtlas m_HeroAtlas = null;
    static UIAtlas m_PieceAtlas = null;
    //------------------------------------------------------------
    //入場開關
    public bool m_OpenEffect;
    public float m_FlickerSpeed = 5;
    //滿魂通知出現的間隔比例
    public float m_MarkMsgFlickerSpacing = 3;
    public Vector3 m_LocalCenter;
    //------------------------------------------------------------
    public delegate void Click(TELRELIN.Network.Protocols.GameClient.GameServer.DB_ITEM_DATA Hero, ItemSet NowItem);
    public delegate void Drag(Vector2 Delta);
    public delegate void Release();
    public delegate void Press(TELRELIN.Network.Protocols.GameClient.GameServer.DB_ITEM_DATA Item, ItemSet NowItem);
    public delegate bool Filter(TELRELIN.Network.Protocols.GameClient.GameServer.DB_ITEM_DATA Item, ItemSet Itemset);

    //------------------------------------------------------------
    public Vector3 Center
    {
        set
        {
            m_LocalCenter = value;
        }
        get
        {
            return m_LocalCenter;
        }
    }
    /// <summary>
    /// Adds a second ItemSet to the same GameObject that shares this one's widgets, delegates and
    /// item data; m_ReleaseFunc and m_LocalCenter are not copied.
    /// </summary>
    public ItemSet Clone()
    {
        ItemSet item = gameObject.AddComponent<ItemSet>();
        item.m_ItemPhoto = m_ItemPhoto;
        item.m_Count = m_Count;
        item.m_ItemBlocker = m_ItemBlocker;
        item.m_BtnOffset = m_BtnOffset;
        item.m_BtnScale = m_BtnScale;
        item.m_BtnSound = m_BtnSound;
        item.m_BlockerLabel = m_BlockerLabel;

        item.m_ClickFunc = m_ClickFunc;
        item.m_DragFunc = m_DragFunc;
        item.m_PressFunc = m_PressFunc;
        item.m_PressWaitTime = m_PressWaitTime;
        item.m_FilterFunc = m_FilterFunc;
        item.m_IsDetail = m_IsDetail;
        item.m_ItemData = m_ItemData;
        item.m_OpenEffect = m_OpenEffect;
        item.m_FlickerSpeed = m_FlickerSpeed;
        item.m_MarkMsgFlickerSpacing = m_MarkMsgFlickerSpacing;
        item.m_ItemPieceMark = m_ItemPieceMark;
        // OnClick and OnPress check enabled, so the copy ignores touches until it is enabled.
        item.enabled = false;
        return item;
    }

    public void SetData(TELRELIN.Network.Protocols.GameClient.GameServer.DB_ITEM_DATA Item)
    {
        // A null item, or one without a definition, leaves the stored data and the display as they
        // were.
        if (Item == null || Item.ItemData == null)
            return;

        m_ItemData = Item;

        // Hidden first so that only types 18 and 21 show the mark.
        if (m_ItemPieceMark != null)
            m_ItemPieceMark.gameObject.SetActive(false);

        UIAtlas NowAtlas = null;
        if (m_ItemData.ItemData.cType == 9)
        {
            // Cached after the first hero item, so later hero items reuse this atlas whatever
            // their own pAtlas says.
            if (m_HeroAtlas == null)
                m_HeroAtlas = GData.dataLoadManager.LoadObject(Item.ItemData.pAtlas).GetComponent<UIAtlas>();
            NowAtlas = m_HeroAtlas;
        }
        else if (m_ItemData.ItemData.cType == 18)
        {
            if (m_ItemPieceMark != null)
                m_ItemPieceMark.gameObject.SetActive(true);

            m_PieceAtlas = GData.dataLoadManager.LoadObject(Item.ItemData.pAtlas).GetComponent<UIAtlas>();
            NowAtlas = m_PieceAtlas;
        }
        else if (m_ItemData.ItemData.cType == 21)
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

        // The filter's result is ignored, and any atlas or sprite it sets on m_ItemPhoto is
        // overwritten by the lines below.
        if (m_FilterFunc != null)
            m_FilterFunc(m_ItemData, this);

        m_ItemPhoto.atlas = NowAtlas;
        m_ItemPhoto.spriteName = Item.ItemData.pSprite;
        m_ItemPhoto.MakePixelPerfect();
        if (m_Count != null)
        {
            // Num 1 hides the label; Num 3 shows "3".
            m_Count.gameObject.SetActive(Item.Num > 1);
            m_Count.text = Item.Num.ToString();
        }
    }


    public void SetItemData(TELRELIN.Network.Protocols.GameClient.GameServer.DB_ITEM_DATA Item)
    {
        if (Item != null && Item.ItemData != null)
        {
            m_ItemData = Item;
        }
    }

    void OnDrag(Vector2 Delta)
    {
        if (m_DragFunc != null)
        {
            m_DragFunc(Delta);
        }
    }

    void OnClick()
    {
        // While the blocker is shown, clicks are dropped before any other check.
        if (m_ItemBlocker != null && m_ItemBlocker.activeInHierarchy)
            return;
        if (m_ClickFunc != null && m_ItemData != null && enabled)
        {
            m_ClickFunc(m_ItemData, this);
            // Ends a pending OnPress wait so the click does not also fire the long-press handler.
            StopAllCoroutines();
        }
    }
    void OnRelease()
    {
        if (m_ReleaseFunc != null && !m_IsDetail)
        {
            m_ReleaseFunc();
        }
        // A release always cancels the pending press wait and clears m_IsDetail for the next
        // press.
        StopAllCoroutines();
        m_IsDetail = false;

    }
    IEnumerator OnPress(bool IsPress)
    {
        if (m_PressFunc != null && IsPress && enabled)
        {
            float StartTime = Time.realtimeSinceStartup;

            // Counts real time, so a changed time scale does not stretch the wait; a press with
            // IsPress false does nothing.
            while (Time.realtimeSinceStartup - StartTime < m_PressWaitTime)
            {
                yield return null;
            }
            // Set before the call so that the release ending this long press skips m_ReleaseFunc.
            m_IsDetail = true;
            m_PressFunc(m_ItemData, this);
        }
        yield break;
    }
}
