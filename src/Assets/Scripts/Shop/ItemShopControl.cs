/*
 * Runs an item shop screen: it builds one row per shop record held in player data, slides the
 * title and rows in from the left on open, and slides them back out before going to another
 * window. Open must run before the leave paths, because it stores the title's start position and
 * builds m_ItemShops, which the animation coroutines index into. Clicking a row runs local checks,
 * asks for confirmation and posts a buy packet; BuyItemResponse then updates player data and the
 * row. m_MenuLock blocks a second leave or purchase while one is still running, and m_NowScene
 * routes back and scene-change input.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TELRELIN.GameData;
using TELRELIN.Network;
using TELRELIN.Network.Protocols;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class ItemShopControl : MonoBehaviour
{
    public enum Scene
    {
        MAIN,
        TIP,

    }

    public GameObject m_ShopTitle;

    public GameObject m_ShopMenu;

    public UILabel m_ShopUpdateTime;

    public Transform m_ShopGrid;

    public UIPanel m_ShopPanel;

    public ShopWndControll m_ShopWndControll;

    public float m_fMoveTimeDelta = 0.05f;
    public float m_fMoveSpeed = 0.1f;

    /// <summary>
    /// Resting world position of the title, saved by Init so the slide coroutines and Resume can
    /// return it exactly.
    /// </summary>
    Vector3 m_ShopTitleStartPos;

    /// <summary>
    /// Set when a leave or purchase starts; cleared by TitleLeavel, IsCancel, BuyItemResponse and
    /// OnTimeout.
    /// </summary>
    bool m_MenuLock;

    List<ItemShopSet> m_ItemShops = new List<ItemShopSet>();

    ItemShopSet m_NowSelect;

    public Scene m_NowScene = Scene.MAIN;

    public float m_PressWaitTime = 3;

    /// <summary>
    /// UID of the record awaiting confirmation; IsOK sends this value, so it must be set before the
    /// yes/no window opens.
    /// </summary>
    long ItemShopUID;

    static Dictionary<string, int> FunctionPressRec;

    /// <summary>
    /// Acts only in MAIN; while a tip window has set TIP, the request is ignored.
    /// </summary>
    public void ChangeScene(string NextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave(NextWnd);
                break;

        }
    }

    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Back();
                break;

        }
    }

    /// <summary>
    /// Saves the title's resting position, then moves it 750 units left so that TitleOpen can slide
    /// it back in.
    /// </summary>
    void Init()
    {
        m_ShopTitleStartPos = m_ShopTitle.transform.position;
        m_ShopTitle.transform.position += new Vector3(-750.0f, 0, 0);

        m_ShopTitle.SetActive(true);
        m_ShopMenu.SetActive(true);

        // A zero-tick time hides the update label instead of printing a date.
        if (GData.PlayerParams.m_NextTime.Ticks > 0)
            m_ShopUpdateTime.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1439).pString, GData.PlayerParams.m_NextTime.ToString("yyyy/MM/dd HH:mm"));
        else
            m_ShopUpdateTime.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the screen and puts the title and every row back at their resting x, so the next Open
    /// starts from a known layout.
    /// </summary>
    void Resume()
    {
        m_ShopTitle.SetActive(false);

        m_ShopMenu.SetActive(false);

        foreach (ItemShopSet iSet in m_ItemShops)
        {
            iSet.gameObject.transform.localPosition = new Vector3(0, iSet.gameObject.transform.localPosition.y, iSet.gameObject.transform.localPosition.z);
        }

        m_ShopTitle.transform.position = m_ShopTitleStartPos;
    }

    public void Open()
    {
        m_NowScene = Scene.MAIN;

        Init();

        LoadItemShop();

        foreach (ItemShopSet iSet in m_ItemShops)
        {
            iSet.gameObject.transform.localPosition = new Vector3(-750.0f, iSet.gameObject.transform.localPosition.y, iSet.gameObject.transform.localPosition.z);
        }

        StartCoroutine(TitleOpen());

        // Rows are 165 units tall, so this works out the first visible row from the panel's clip
        // offset; e.g. clipRange.y = -330 gives MinIndex 2 and MaxIndex 7.
        int MinIndex = (int)(m_ShopPanel.clipRange.y / -165.0f);
        int MaxIndex = (int)(m_ShopPanel.clipRange.y / -165.0f) + 5;
        float fDelay = 0;

        for (int i = 0; i < m_ItemShops.Count; ++i)
        {
            // Staggers the rows so the visible ones slide in one after another. With MinIndex 2,
            // MaxIndex 7 and the 0.05 default: rows 0–2 start at once, row 4 after 0.1 s, and row
            // 7 and later after 0.25 s.
            if (i <= MinIndex)
                fDelay = m_fMoveTimeDelta * 0;
            else if (i >= MaxIndex)
                fDelay = m_fMoveTimeDelta * 5;
            else
                fDelay = m_fMoveTimeDelta * (i - MinIndex);

            StartCoroutine(MenuOpen(i, fDelay));
        }
    }

    void Leave( string NextWnd)
    {
        if (m_MenuLock) return;
        m_MenuLock = true;

        if (m_ItemShops.Count > 0)
        {

            int MinIndex = (int)(m_ShopPanel.clipRange.y / -165.0f);
            int MaxIndex = (int)(m_ShopPanel.clipRange.y / -165.0f) + 5;
            float fDelay = 0;

            // Rows leave from the bottom up. With five rows or fewer, row i waits (Count-1-i)
            // deltas, so with 3 rows row 2 goes at 0, row 1 at one delta and row 0 at two. With
            // more than five, rows below MinIndex wait five deltas, rows past MaxIndex leave at
            // once, and the rest wait (MaxIndex-i) deltas.
            for (int i = m_ItemShops.Count - 1; i >= 0; --i)
            {
                if (i < MinIndex && m_ItemShops.Count > 5)
                    fDelay = m_fMoveTimeDelta * 5;
                else if (i > MaxIndex && m_ItemShops.Count > 5)
                    fDelay = m_fMoveTimeDelta * 0;
                else if (m_ItemShops.Count > 5)
                    fDelay = m_fMoveTimeDelta * (MaxIndex - i);
                else
                    fDelay = m_fMoveTimeDelta * (m_ItemShops.Count - 1 - i);

                StartCoroutine(MenuLeavel(i, NextWnd, fDelay));
            }
        }
        else
        {
            // With no rows, no MenuLeavel reaches index 0 to start the title, so the title slides
            // out directly.
            StartCoroutine(TitleLeavel(NextWnd));
        }

    }

    void Back()
    {
        Leave("Back");
    }

    void LoadItemShop()
    {
        // Destroy only takes effect at the end of the frame, so DetachChildren is needed to empty
        // the grid right away before the new rows are parented.
        m_ItemShops.Clear();

        for (int i = 0; i < m_ShopGrid.childCount; ++i)
        {
            Destroy(m_ShopGrid.GetChild(i).gameObject);
        }
        m_ShopGrid.DetachChildren();

        Object pObj = Resources.Load("THSGUIEx/ShopWnd/ItemShopObj");

        List<DB_SHOP_DATA> ItemShops = GData.PlayerParams.m_ItemShops;

        for (int index = 0; index < ItemShops.Count; ++index)
        {
            GameObject pShow = Instantiate(pObj) as GameObject;

            ItemShopSet pItemSet = pShow.GetComponent<ItemShopSet>();

            pItemSet.transform.parent = m_ShopGrid;
            // Each row sits 165 units below the one before, matching the divisor that Open and
            // Leave use.
            pItemSet.transform.localPosition = new Vector3(0, -165.0f * index, 0);

            pItemSet.SetData(ItemShops[index]);

            pItemSet.m_ClickFunc = new ItemShopSet.Click(ItemShopClick);

            m_ItemShops.Add(pItemSet);

        }
    }

    /// <summary>
    /// The stock and cost checks run before the lock test, so a tip can still appear during a
    /// running leave or purchase. Each tip sets TIP, and both of its buttons return the scene to
    /// MAIN.
    /// </summary>
    void ItemShopClick(ItemShopSet Select, DB_SHOP_DATA data)
    {
        m_NowSelect = Select;

        if (data.SellCount <= 0)
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(1435).pString, delegate()
            {
                m_NowScene = Scene.MAIN;
                return true;
            }, delegate()
            {
                m_NowScene = Scene.MAIN;
                return true;
            });

            return;
        }

        // Paid and free points are added as long values before the comparison; e.g. 60 + 30
        // against a cost of 100 shows the shortage tip.
        if (data.NeedPoint > 0 && ((long)GData.PlayerParams.GetPoint() + (long)GData.PlayerParams.GetFreePoint() < (long)data.NeedPoint))
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(339).pString, delegate()
            {
                m_NowScene = Scene.MAIN;
                return true;
            }, delegate()
            {
                m_NowScene = Scene.MAIN;
                return true;
            });

            return;
        }

        if (data.NeedMoney > 0 && GData.PlayerParams.m_lMoney < (long)data.NeedMoney)
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(451).pString, delegate()
            {
                m_NowScene = Scene.MAIN;
                return true;
            }, delegate()
            {
                m_NowScene = Scene.MAIN;
                return true;
            });

            return;
        }

        if (data.NeedReputation > 0 && GData.PlayerParams.GetReputation() < (long)data.NeedReputation)
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(340).pString, delegate()
            {
                m_NowScene = Scene.MAIN;
                return true;
            }, delegate()
            {
                m_NowScene = Scene.MAIN;
                return true;
            });

            return;
        }

        if (m_MenuLock) return;
        m_MenuLock = true;

        // The else-if chain places only the first nonzero cost in the prompt, checked in the order
        // points, money, reputation.
        string NeedInfo = string.Empty;

        if (data.NeedPoint > 0)
        {
            NeedInfo += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1432).pString, data.NeedPoint);
        }
        else if (data.NeedMoney > 0)
        {
            NeedInfo += (NeedInfo == string.Empty) ? string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1433).pString, data.NeedMoney) : "," + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1433).pString, data.NeedMoney);
        }
        else if (data.NeedReputation > 0)
        {
            NeedInfo += (NeedInfo == string.Empty) ? string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1438).pString, data.NeedReputation) : "," + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1438).pString, data.NeedReputation);
        }

        ItemShopUID = data.UID;

        CommonAskWnd.CreateCommonYesNoWndWithNoTitle(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1431).pString, NeedInfo, data.Name), IsOK, IsCancel);

    }

    /// <summary>
    /// Keeps m_MenuLock set after sending; the lock is released by BuyItemResponse or OnTimeout.
    /// </summary>
    bool IsOK()
    {
        C2M_BuyItemShop pPacket = new C2M_BuyItemShop();
        pPacket.ItemShopUID = ItemShopUID;

        ProtocolBase sendP = pPacket;

        NetworkTask.PostPacket(sendP,this);
        return true;
    }
    bool IsCancel()
    {
        m_MenuLock = false;
        return true;
    }

    /// <summary>
    /// Replaces the stored record by removing it and appending the new one, so after the next
    /// LoadItemShop that item is listed last. If the UID is not found, the list stays as it was,
    /// but the selected row is still refreshed.
    /// </summary>
    public void BuyItemResponse(DB_SHOP_DATA data)
    {
        int nIndex = GData.PlayerParams.m_ItemShops.FindIndex(x => x.UID == data.UID);
        if (nIndex >= 0)
        {
            GData.PlayerParams.m_ItemShops.RemoveAt(nIndex);
            GData.PlayerParams.m_ItemShops.Add(data);
        }
        m_NowSelect.SetData(data);
        m_MenuLock = false;
        CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(337).pString, null, null);
    }

    void OnTimeout()
    {
        m_MenuLock = false;
    }

    /// <summary>
    /// m_fMoveSpeed is the slide's length in seconds; the final assignment snaps the title into
    /// place, even when the loop never runs.
    /// </summary>
    IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-750.0f, 0, 0);

        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;

            m_ShopTitle.transform.position = Vector3.Lerp(m_ShopTitleStartPos + TitleMoveDis, m_ShopTitleStartPos, fFactor);

            yield return new WaitForEndOfFrame();
        }

        m_ShopTitle.transform.position = m_ShopTitleStartPos;

        yield break;
    }

    IEnumerator MenuOpen( int nIndex, float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);

        Vector3 MovDis = new Vector3(-750.0f, 0, 0);
        // The slide target always uses x = 0, whatever x the row has at the moment.
        Vector3 StartPos = new Vector3(0, m_ItemShops[nIndex].gameObject.transform.localPosition.y, m_ItemShops[nIndex].gameObject.transform.localPosition.z);
        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;

            m_ItemShops[nIndex].gameObject.transform.localPosition = Vector3.Lerp(StartPos + MovDis, StartPos, fFactor);

            yield return new WaitForEndOfFrame();
        }

        m_ItemShops[nIndex].gameObject.transform.localPosition = StartPos;
        yield break;
    }

    /// <summary>
    /// "Back" reopens the parent shop window and destroys only this screen. Any other name asks the
    /// main screen to load that window and destroys the whole shop window. Resume and the unlock
    /// run before either destroy.
    /// </summary>
    IEnumerator TitleLeavel(string pNextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750.0f, 0, 0);

        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;

            m_ShopTitle.transform.position = Vector3.Lerp(m_ShopTitleStartPos, m_ShopTitleStartPos + TitleMoveDis, fFactor);

            yield return new WaitForEndOfFrame();
        }
        m_ShopTitle.transform.position = m_ShopTitleStartPos + TitleMoveDis;

        Resume();

        m_MenuLock = false;

        switch (pNextWnd)
        {
            case "Back":
                {
                    m_ShopWndControll.m_bStartOpen = false;
                    m_ShopWndControll.StartOpen();
                    Destroy(gameObject);
                    break;
                }
            default:
                {
                    m_ShopWndControll.m_MainScreenControll.LoadNextWnd(pNextWnd);
                    Destroy(m_ShopWndControll.gameObject);
                    break;
                }
        }



        yield break;
    }

    IEnumerator MenuLeavel(int nIndex, string pNextWnd, float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);

        Vector3 MovDis = new Vector3(-750.0f, 0, 0);
        Vector3 StartPos = new Vector3(0, m_ItemShops[nIndex].gameObject.transform.localPosition.y, m_ItemShops[nIndex].gameObject.transform.localPosition.z);

        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;

            m_ItemShops[nIndex].gameObject.transform.localPosition = Vector3.Lerp(StartPos, StartPos + MovDis, fFactor);

            yield return new WaitForEndOfFrame();
        }

        m_ItemShops[nIndex].gameObject.transform.localPosition = StartPos + MovDis;

        // Row 0 has the longest delay and is the last to start leaving, so its finish starts the
        // title's exit.
        if (nIndex == 0)
            StartCoroutine(TitleLeavel(pNextWnd));
    }
}
