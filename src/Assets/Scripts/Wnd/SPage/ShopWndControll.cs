/*
 * Runs a shop menu screen. It slides the title and menu buttons in and out with coroutines, routes
 * back-button and scene-change requests according to the active sub-screen, and runs the purchase
 * flows for energy refill and for hero, item and friend capacity expansion. m_NowSence records
 * which sub-screen owns input, and m_MenuLock blocks overlapping menu actions: a leave animation
 * or item-shop request sets it, and a finished leave, a closed panel, a timeout or a shop response
 * clears it. Each purchase flow confirms with the player and then offers an owned item, reports a
 * reached limit or missing points, or posts a server packet. Results return through
 * UseItemResponse and the public Success methods, which update player limits and the point label.
 * Open must run first, because it wires the MainScreenControll and BuyPoint references and starts
 * the opening animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TELRELIN;
using GameData = TELRELIN.GameData;
using TELRELIN.Network;
using TELRELIN.NetworkTasks;
using UnityEngine;
using GameClient = TELRELIN.Network.Protocols.GameClient;
using GameServer = TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// MonoBehaviour placed under the main screen object; Open reads MainScreenControll from this
/// object's parent, so that parent must carry one.
/// </summary>
public class ShopWndControll : MonoBehaviour {

    public GameObject m_TitleObj;
    public GameObject m_MenuObj;
    public GameObject m_ScrollObj;
    public GameObject m_EnergyResumeMark;
    public GameObject m_EnergyResume;
    public GameObject m_EnergyResumeTip;
    public GameObject m_EnergyResumeSuccess;
    public GameObject m_FenceExpandMark;
    public GameObject m_FenceExpand;
    public GameObject m_FenceExpandTip;
    public GameObject m_FenceExpandSuccess;
    public GameObject m_RateUp;
    public UILabel m_FenceNumber;
    public UILabel m_ReputationDraw;
    public UILabel m_PointDraw;
    public UILabel m_EnergyResumeMsg;
    public UILabel m_FenceExpandMsg;
    public UILabel m_AdventurerLimitMsg;
    /// <summary>
    /// Parent object cached by Open and used only to fetch MainScreenControll.
    /// </summary>
    private GameObject m_TSParent;
    /// <summary>
    /// Resting world position of the title, captured in Init before the title is pushed 370 units
    /// left; TitleOpen and TitleLeave interpolate relative to it.
    /// </summary>
    private Vector3 m_TitleStartPos;
    /// <summary>
    /// Stagger in seconds between menu buttons: button i starts its slide i times this value after
    /// opening, so 0.05 gives 0, 0.05, 0.10 and so on.
    /// </summary>
    public float m_fMoveTimeDelta = 0.05f;
    /// <summary>
    /// Used as the duration in seconds of every slide: the factor elapsed / m_fMoveSpeed runs from
    /// 0 to 1 over this time.
    /// </summary>
    public float m_fMoveSpeed = 0.1f;
    /// <summary>
    /// False until the first Update, which then offsets the menu buttons once and sets it.
    /// </summary>
    public bool m_bStartOpen = false;
    public MainScreenControll m_MainScreenControll;
    public BuyPointControll m_BuyPointControll;
    public ItemShopControl m_ItemShopControl;
    public List<GameObject> m_MenuList = new List<GameObject>();
    public CrystalChangeControll m_CrystalChangeControll;
    public string m_pNextStep = string.Empty;
    /// <summary>
    /// Set while a leave animation or item-shop request is in flight; EndLeave and ItemShop return
    /// at once while it is true.
    /// </summary>
    private bool m_MenuLock = false;
    public UISprite m_Background;
    /// <summary>
    /// Per-instance copy of the atlas material made in Awake.
    /// </summary>
    protected Material m_BackgroundMat;
    /// <summary>
    /// Sub-screen that currently owns input; ChangeScene and TouchBack switch on it.
    /// </summary>
    public Scene m_NowSence;
    /// <summary>
    /// Read once, when the last menu button finishes sliding in: BUYPOINT then opens the buy-point
    /// prompt, and the field is reset to MAINMENU either way.
    /// </summary>
    public Scene m_NextScene;
    public enum Scene {
        MAINMENU,
        BUYPOINT,
        ENERGYRESUME,
        FENCEEXPAND,
        ITEMSHOP,
        TIP,
        CRYSTALCHANGE,
    }

    void Awake()
    {
        // Copies the atlas material before setting _AlphaTex on it, so the change applies only to
        // this background and not to the material shared by the atlas.
        if (m_Background != null) {
            m_BackgroundMat = new Material(m_Background.atlas.spriteMaterial);
            m_BackgroundMat.SetTexture("_AlphaTex", m_Background.atlas.texture);
            m_Background.material = m_BackgroundMat;
        }
    }

    void Update()
    {
        // Runs once on the first frame: each button whose x is not exactly -670 is moved 670 units
        // left of where it is, so a button laid out at x 0 ends at -670, the point MenuOpen slides
        // from.
        if (!m_bStartOpen) {
            m_bStartOpen = true;
            foreach (GameObject ItemObj in m_MenuList) {
                if (ItemObj.transform.localPosition.x != -670.0f) {
                    ItemObj.transform.localPosition += new Vector3(-670.0f, 0.0f, 0.0f);
                }
            }
        }
    }

    public void Open()
    {
        // Button 0 shows only when g_bGooglePlay is set; button 1 needs g_bMyCard plus either
        // MyCardIsOpen or no Google Play, so with both flags set and MyCard closed only button 0
        // shows.
        m_MenuList[0].SetActive(GData.g_bGooglePlay);
        m_MenuList[1].SetActive(GData.g_bMyCard && (GData.PlayerParams.MyCardIsOpen() || !GData.g_bGooglePlay));
        // Init must come before StartOpen, because the TitleOpen coroutine runs its first step
        // immediately and animates relative to the position Init captures.
        Init();
        StartOpen();
        m_TSParent = transform.parent.gameObject;
        // The MenuOpen coroutines read m_MainScreenControll only after yielding at least once, so
        // assigning it after StartOpen still reaches them in time.
        m_MainScreenControll = m_TSParent.GetComponent<MainScreenControll>();
        m_BuyPointControll.m_MainScreenControll = m_MainScreenControll;
    }

    /// <summary>
    /// From the main menu this starts the leave animation toward pNextWnd, and from buy point or
    /// item shop it delegates to those controllers. The fence and energy panels are closed first,
    /// which clears m_MenuLock and restores MAINMENU so EndLeave does not return early.
    /// CRYSTALCHANGE does nothing.
    /// </summary>
    public void ChangeScene(string pNextWnd)
    {
        switch (m_NowSence) {
            case Scene.MAINMENU: {
                    EndLeave(pNextWnd);
                }
                break;
            case Scene.BUYPOINT: {
                    m_BuyPointControll.ChangeSence(pNextWnd);
                }
                break;
            case Scene.FENCEEXPAND: {
                    CloseFenceExpand();
                    EndLeave(pNextWnd);
                }
                break;
            case Scene.ENERGYRESUME: {
                    CloseEnergyResume();
                    EndLeave(pNextWnd);
                }
                break;
            case Scene.ITEMSHOP: {
                    m_ItemShopControl.ChangeScene(pNextWnd);
                }
                break;
            case Scene.CRYSTALCHANGE: {
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// On the main menu, back quits the app through MainScreenControll; the buy-point and item-shop
    /// screens handle back themselves, and the two panels close back to the main menu.
    /// </summary>
    public void TouchBack()
    {
        switch (m_NowSence) {
            case Scene.MAINMENU: {
                    m_MainScreenControll.AppQuit();
                }
                break;
            case Scene.BUYPOINT: {
                    m_BuyPointControll.TouchBack();
                }
                break;
            case Scene.FENCEEXPAND: {
                    CloseFenceExpand();
                }
                break;
            case Scene.ENERGYRESUME: {
                    CloseEnergyResume();
                }
                break;
            case Scene.ITEMSHOP: {
                    m_ItemShopControl.TouchBack();
                }
                break;
            case Scene.CRYSTALCHANGE: {
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Records the title's resting world position and pushes the title 370 units left so TitleOpen
    /// can slide it back; also hides every energy and fence panel.
    /// </summary>
    void Init()
    {
        m_TitleStartPos = m_TitleObj.transform.position;
        m_TitleObj.transform.position += new Vector3(-370.0f, 0.0f, 0.0f);
        m_EnergyResumeMark.SetActive(false);
        m_EnergyResume.SetActive(false);
        m_EnergyResumeTip.SetActive(false);
        m_EnergyResumeSuccess.SetActive(false);
        m_FenceExpandMark.SetActive(false);
        m_FenceExpand.SetActive(false);
        m_FenceExpandTip.SetActive(false);
        m_FenceExpandSuccess.SetActive(false);
    }

    /// <summary>
    /// Shows the title, menu and scroll roots, marks the main menu as current, and starts the title
    /// slide plus one staggered slide per button.
    /// </summary>
    public void StartOpen()
    {
        m_TitleObj.SetActive(true);
        m_MenuObj.SetActive(true);
        m_ScrollObj.SetActive(true);
        m_NowSence = Scene.MAINMENU;
        m_RateUp.SetActive(true);
        StartCoroutine(TitleOpen());
        // Button i waits m_fMoveTimeDelta * i, so four buttons at the default delta start at 0,
        // 0.05, 0.10 and 0.15 seconds.
        for (int i = 0; i < m_MenuList.Count; ++i) {
            StartCoroutine(MenuOpen(i, m_fMoveTimeDelta * i));
        }
    }

    /// <summary>
    /// Snaps the title to its resting position and every button to x 0 without animating, then
    /// hides the title and menu roots.
    /// </summary>
    void Resume()
    {
        m_TitleObj.transform.position = m_TitleStartPos;
        foreach (GameObject ItemObj in m_MenuList) {
            ItemObj.transform.localPosition = new Vector3(0.0f, ItemObj.transform.localPosition.y, ItemObj.transform.localPosition.z);
        }
        m_TitleObj.SetActive(false);
        m_MenuObj.SetActive(false);
    }

    /// <summary>
    /// Does nothing while locked; otherwise takes the lock, which TitleLeave releases when the
    /// whole leave sequence ends.
    /// </summary>
    void EndLeave(string pNextWnd)
    {
        if (m_MenuLock) {
            return;
        }
        m_MenuLock = true;
        // Button i is delayed by m_fMoveTimeDelta * (Count - 1 - i), so the last button leaves
        // first and button 0 last; with four buttons, button 3 starts at 0 and button 0 at 0.15.
        // Button 0 then starts TitleLeave, which switches screens after the whole menu is gone.
        for (int i = (m_MenuList.Count - 1); i >= 0; --i) {
            StartCoroutine(MenuLeave(i, pNextWnd, m_fMoveTimeDelta * (m_MenuList.Count - 1 - i)));
        }
    }

    /// <summary>
    /// Shows a message box with an empty title, the text of string entry 3025 and no callbacks.
    /// </summary>
    void OpenBuyPoint()
    {
        CommonAskWnd.CreateCommonAskWnd(
            string.Empty,
            GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(3025).pString,
            null, null);
    }

    /// <summary>
    /// The first call loads and instantiates the CrystalChange prefab as a sibling of this window,
    /// offset -50 on z. Later calls reactivate the existing instance and call SetCrystalChangeIndex
    /// on it.
    /// </summary>
    void OpenCrystalChange()
    {
        if (m_CrystalChangeControll == null) {
            m_CrystalChangeControll = (Instantiate(Resources.Load("THSGUIEx/ShopWnd/CrystalChange")) as GameObject).GetComponent<CrystalChangeControll>();
            m_CrystalChangeControll.transform.parent = transform.parent;
            m_CrystalChangeControll.transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f);
        } else {
            m_CrystalChangeControll.gameObject.SetActive(true);
            m_CrystalChangeControll.SetCrystalChangeIndex();
        }
    }

    /// <summary>
    /// Yes/no dialog: the title formats string 359 with the refill price for the current
    /// m_uBuyEnergyTimes, and the body formats string 333 with the refill-times limit. Yes runs
    /// EneryResumeEnter.
    /// </summary>
    void OpenEnergyResume()
    {
        string msg = string.Empty;
        msg = string.Format(GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(333).pString,
                            GData.PlayerParams.GetEnergyResumeTimesLimit());
        CommonAskWnd.CreateCommonYesNoWnd(
            string.Format(GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(359).pString, GameData._PRICEDATA_.GetEnergyResume(GData.PlayerParams.m_uBuyEnergyTimes)),
            msg,
            EneryResumeEnter, null);
    }

    /// <summary>
    /// Checks in order: energy already at or above its limit gives a message, so no item or points
    /// are spent. Owned items counted by GetItemTypeCount(14) bring a use-item prompt (AllAPOK or
    /// AllAPCancel). Otherwise the player either lacks points or the refill packet is sent. Returns
    /// true on every path.
    /// </summary>
    bool EneryResumeEnter()
    {
        int nItemNum = GData.PlayerParams.GetItemTypeCount(14);
        if (GData.PlayerParams.GetEnergy() >= GData.PlayerParams.GetEnergyLimit()) {
            CommonAskWnd.CreateCommonAskWnd(
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(1011).pString,
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(335).pString,
                null, null);
        } else if (nItemNum > 0) {
            CommonAskWnd.CreateCommonYesNoWndWithNoTitle(
                string.Format(GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(2525).pString, nItemNum),
                new CommonAskWnd.Func(AllAPOK), new CommonAskWnd.Func(AllAPCancel));
        } else if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < GameData._PRICEDATA_.GetEnergyResume(GData.PlayerParams.m_uBuyEnergyTimes)) {
            // Reached only with no item owned and paid plus free points below the price; with a
            // price of 5, 3 paid and 1 free gives 4, so this message shows.
            CommonAskWnd.CreateCommonAskWnd(
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(1011).pString,
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(339).pString,
                null, null);
        } else {
            // Only sends the request; the local energy and point values are not touched here.
            GameClient.GameServer.C2M_EnergyResume pPacket = new GameClient.GameServer.C2M_EnergyResume();
            NetworkTask.PostPacket(pPacket);
        }
        return true;
    }

    bool AllAPOK()
    {
        // Takes the first item in a list copy of m_Items whose type is ENERGY_RESUME and posts a
        // use request with its UID; if none matches, nothing is sent.
        GameServer.DB_ITEM_DATA item = GData.PlayerParams.m_Items.Values.ToList().Find(x => x.ItemData.cType == (byte)GameData._ITEMDATA_.ITEMTYPE.ENERGY_RESUME);
        if (item != null) {
            NetworkTask.PostPacket(
                new GameClient.GameServer.C2M_UseItem()
                {
                    ItemUID = item.UniqID,
                });
        }
        return true;
    }

    /// <summary>
    /// Declining the item falls back to paying with points, using the same price check as
    /// EneryResumeEnter.
    /// </summary>
    bool AllAPCancel()
    {
        if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < GameData._PRICEDATA_.GetEnergyResume(GData.PlayerParams.m_uBuyEnergyTimes)) {
            CommonAskWnd.CreateCommonAskWnd(
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(1011).pString,
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(339).pString,
                null, null);
        } else {
            GameClient.GameServer.C2M_EnergyResume pPacket = new GameClient.GameServer.C2M_EnergyResume();
            NetworkTask.PostPacket(pPacket);
        }
        return true;
    }

    /// <summary>
    /// Returns to the main-menu state, releases the lock and hides the energy mark and panel.
    /// </summary>
    void CloseEnergyResume()
    {
        m_NowSence = Scene.MAINMENU;
        m_MenuLock = false;
        m_EnergyResumeMark.SetActive(false);
        m_EnergyResume.SetActive(false);
    }

    /// <summary>
    /// Hides the tip, then runs the normal energy close.
    /// </summary>
    void CloseEneryResumeTip()
    {
        m_EnergyResumeTip.SetActive(false);
        CloseEnergyResume();
    }

    /// <summary>
    /// Plays the success sound when it loads, then shows the success dialog; unlike the capacity
    /// success methods, it changes no player values.
    /// </summary>
    public void OpenEnergyResumeSuccess()
    {
        AudioClip clip = GData.dataLoadManager.LoadAsAudioClip("Data/snd904");
        if (clip != null) {
            NGUITools.PlaySound(clip);
        }
        CommonAskWnd.CreateCommonAskWnd(
            GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(1035).pString,
            GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(342).pString,
            null, null);
    }

    /// <summary>
    /// Hides the success panel, then runs the normal energy close.
    /// </summary>
    void CloseEnergyResumeSuccess()
    {
        m_EnergyResumeSuccess.SetActive(false);
        CloseEnergyResume();
    }

    /// <summary>
    /// Yes/no dialog priced by GetFenceExpand; the body formats string 336 with the constant 5 and
    /// GetALLHeroLimit. Yes runs FenceExpandEnter.
    /// </summary>
    void OpenFenceExpand()
    {
        CommonAskWnd.CreateCommonYesNoWnd(
            string.Format(GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(359).pString, GameData._PRICEDATA_.GetFenceExpand()),
            string.Format(GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(336).pString, 5, GData.PlayerParams.GetALLHeroLimit()),
            FenceExpandEnter, null);
    }

    /// <summary>
    /// Same order as the energy flow: cap reached (m_nHeroLimit at or above GetHeroLimit), then an
    /// owned item counted by GetItemTypeCount(15), then too few points, then a C2M_FenceExpand
    /// request.
    /// </summary>
    bool FenceExpandEnter()
    {
        int nItemNum = GData.PlayerParams.GetItemTypeCount(15);
        if (GData.PlayerParams.m_nHeroLimit >= GData.PlayerParams.GetHeroLimit()) {
            CommonAskWnd.CreateCommonAskWnd(
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(1011).pString,
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(341).pString,
                null, null);
        } else if (nItemNum > 0) {
            CommonAskWnd.CreateCommonYesNoWndWithNoTitle(
                string.Format(GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(2522).pString, nItemNum),
                new CommonAskWnd.Func(HeroExpandOK), new CommonAskWnd.Func(HeroExpanCancel));
        } else if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < GameData._PRICEDATA_.GetFenceExpand()) {
            CommonAskWnd.CreateCommonAskWnd(
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(1011).pString,
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(339).pString,
                null, null);
        } else {
            GameClient.GameServer.C2M_FenceExpand pPacket = new GameClient.GameServer.C2M_FenceExpand();
            NetworkTask.PostPacket(pPacket);
        }
        return true;
    }

    /// <summary>
    /// Uses the first owned HERO_FILED_RESUME item, if there is one.
    /// </summary>
    bool HeroExpandOK()
    {
        GameServer.DB_ITEM_DATA item = GData.PlayerParams.m_Items.Values.ToList().Find(x => x.ItemData.cType == (byte)GameData._ITEMDATA_.ITEMTYPE.HERO_FILED_RESUME);
        if (item != null) {
            NetworkTask.PostPacket(
                new GameClient.GameServer.C2M_UseItem()
                {
                    ItemUID = item.UniqID,
                });
        }
        return true;
    }

    /// <summary>
    /// Pay-with-points fallback for the hero capacity expansion.
    /// </summary>
    bool HeroExpanCancel()
    {
        if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < GameData._PRICEDATA_.GetFenceExpand()) {
            CommonAskWnd.CreateCommonAskWnd(
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(1011).pString,
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(339).pString,
                null, null);
        } else {
            GameClient.GameServer.C2M_FenceExpand pPacket = new GameClient.GameServer.C2M_FenceExpand();
            NetworkTask.PostPacket(pPacket);
        }
        return true;
    }

    /// <summary>
    /// Yes/no dialog priced by GetItemExpand; the body formats string 363 with 5 and
    /// GetALLItemLimit. Yes runs ItemExpandEnter.
    /// </summary>
    void OpenItemExpand()
    {
        CommonAskWnd.CreateCommonYesNoWnd(
            string.Format(GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(359).pString, GameData._PRICEDATA_.GetItemExpand()),
            string.Format(GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(363).pString, 5, GData.PlayerParams.GetALLItemLimit()),
            ItemExpandEnter, null);
    }

    /// <summary>
    /// Same order for item capacity: m_nItemLimit against GetMaxItemLimit, then items counted by
    /// GetItemTypeCount(16), then points, then C2M_ItemExpand.
    /// </summary>
    bool ItemExpandEnter()
    {
        int nItemNum = GData.PlayerParams.GetItemTypeCount(16);
        if (GData.PlayerParams.m_nItemLimit >= GData.PlayerParams.GetMaxItemLimit()) {
            CommonAskWnd.CreateCommonAskWnd(
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(1011).pString,
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(362).pString,
                null, null);
        } else if (nItemNum > 0) {
            CommonAskWnd.CreateCommonYesNoWndWithNoTitle(
                string.Format(GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(2523).pString, nItemNum),
                new CommonAskWnd.Func(ItemExpandOK), new CommonAskWnd.Func(ItemExpanCancel));
        } else if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < GameData._PRICEDATA_.GetItemExpand()) {
            CommonAskWnd.CreateCommonAskWnd(
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(1011).pString,
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(339).pString,
                null, null);
        } else {
            GameClient.GameServer.C2M_ItemExpand pPacket = new GameClient.GameServer.C2M_ItemExpand();
            NetworkTask.PostPacket(pPacket);
        }
        return true;
    }

    /// <summary>
    /// Uses the first owned ITEM_FILED_RESUME item, if there is one.
    /// </summary>
    bool ItemExpandOK()
    {
        GameServer.DB_ITEM_DATA item = GData.PlayerParams.m_Items.Values.ToList().Find(x => x.ItemData.cType == (byte)GameData._ITEMDATA_.ITEMTYPE.ITEM_FILED_RESUME);
        if (item != null) {
            NetworkTask.PostPacket(
                new GameClient.GameServer.C2M_UseItem()
                {
                    ItemUID = item.UniqID,
                });
        }
        return true;
    }

    /// <summary>
    /// Pay-with-points fallback for the item capacity expansion.
    /// </summary>
    bool ItemExpanCancel()
    {
        if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < GameData._PRICEDATA_.GetItemExpand()) {
            CommonAskWnd.CreateCommonAskWnd(
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(1011).pString,
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(339).pString,
                null, null);
        } else {
            GameClient.GameServer.C2M_ItemExpand pPacket = new GameClient.GameServer.C2M_ItemExpand();
            NetworkTask.PostPacket(pPacket);
        }
        return true;
    }

    /// <summary>
    /// Yes/no dialog priced by GetFriendExpand; the body formats string 366 with 5 and
    /// GetFriendLimit. Yes runs FriendExpandEnter.
    /// </summary>
    void OpenFriendExpand()
    {
        CommonAskWnd.CreateCommonYesNoWnd(
            string.Format(GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(359).pString, GameData._PRICEDATA_.GetFriendExpand()),
            string.Format(GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(366).pString, 5, GData.PlayerParams.GetFriendLimit()),
            FriendExpandEnter, null);
    }

    /// <summary>
    /// Same order for friend capacity: m_nFriendLimitEx against GetMaxFriendLimitEx, then items
    /// counted by GetItemTypeCount(17), then points, then C2M_FriendExpand.
    /// </summary>
    bool FriendExpandEnter()
    {
        int nItemNum = GData.PlayerParams.GetItemTypeCount(17);
        if (GData.PlayerParams.m_nFriendLimitEx >= GData.PlayerParams.GetMaxFriendLimitEx()) {
            CommonAskWnd.CreateCommonAskWnd(
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(1011).pString,
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(365).pString,
                null, null);
        } else if (nItemNum > 0) {
            CommonAskWnd.CreateCommonYesNoWndWithNoTitle(
                string.Format(GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(2524).pString, nItemNum),
                new CommonAskWnd.Func(FriendExpandOK), new CommonAskWnd.Func(FriendExpanCancel));
        } else if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < GameData._PRICEDATA_.GetFriendExpand()) {
            CommonAskWnd.CreateCommonAskWnd(
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(1011).pString,
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(339).pString,
                null, null);
        } else {
            GameClient.GameServer.C2M_FriendExpand pPacket = new GameClient.GameServer.C2M_FriendExpand();
            NetworkTask.PostPacket(pPacket);
        }
        return true;
    }

    /// <summary>
    /// Uses the first owned FRIEND_FILED_RESUME item, if there is one.
    /// </summary>
    bool FriendExpandOK()
    {
        GameServer.DB_ITEM_DATA item = GData.PlayerParams.m_Items.Values.ToList().Find(x => x.ItemData.cType == (byte)GameData._ITEMDATA_.ITEMTYPE.FRIEND_FILED_RESUME);
        if (item != null) {
            NetworkTask.PostPacket(
                new GameClient.GameServer.C2M_UseItem()
                {
                    ItemUID = item.UniqID,
                });
        }
        return true;
    }

    /// <summary>
    /// Pay-with-points fallback for the friend capacity expansion.
    /// </summary>
    bool FriendExpanCancel()
    {
        if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < GameData._PRICEDATA_.GetFriendExpand()) {
            CommonAskWnd.CreateCommonAskWnd(
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(1011).pString,
                GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(339).pString,
                null, null);
        } else {
            GameClient.GameServer.C2M_FriendExpand pPacket = new GameClient.GameServer.C2M_FriendExpand();
            NetworkTask.PostPacket(pPacket);
        }
        return true;
    }

    /// <summary>
    /// Clears m_MenuLock after fDelayTime seconds.
    /// </summary>
    IEnumerator UnLock(float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);
        m_MenuLock = false;
    }

    /// <summary>
    /// Returns to the main-menu state, releases the lock and hides the fence mark and panel.
    /// </summary>
    void CloseFenceExpand()
    {
        m_NowSence = Scene.MAINMENU;
        m_MenuLock = false;
        m_FenceExpandMark.SetActive(false);
        m_FenceExpand.SetActive(false);
    }

    /// <summary>
    /// Hides the tip, then runs the normal fence close.
    /// </summary>
    void CloseFenceExpandTip()
    {
        m_FenceExpandTip.SetActive(false);
        CloseFenceExpand();
    }

    /// <summary>
    /// Looks up the item definition; an unknown ID does nothing. An energy item shows the success
    /// dialog. A capacity item builds a local copy of the matching server expand response and sends
    /// it through the same success path as a paid expansion.
    /// </summary>
    public void UseItemResponse(uint ItemID)
    {
        GameData._ITEMDATA_ data = GameData._GAMEDATA_<uint, GameData._ITEMDATA_>.GetData(ItemID);
        if (data != null) {
            switch ((GameData._ITEMDATA_.ITEMTYPE)data.cType) {
                case GameData._ITEMDATA_.ITEMTYPE.ENERGY_RESUME: {
                        OpenEnergyResumeSuccess();
                    }
                    break;
                case GameData._ITEMDATA_.ITEMTYPE.HERO_FILED_RESUME: {
                        GameClient.GameServer.M2C_FenceExpand pResp = new GameClient.GameServer.M2C_FenceExpand();
                        // A point cost of zero lets the shared success method run its DecPoints
                        // step without charging for an item-based expansion.
                        pResp.lPoint = 0;
                        // The capacity added comes from the first uParam1 entry, or 5 when uParam1
                        // is empty; uParam1 {10} adds 10.
                        if (data.uParam1.Length > 0) {
                            pResp.nLimitAdd = (int)data.uParam1[0];
                        } else {
                            pResp.nLimitAdd = 5;
                        }
                        OpenFenceExpandSuccess(pResp);
                    }
                    break;
                case GameData._ITEMDATA_.ITEMTYPE.ITEM_FILED_RESUME: {
                        GameClient.GameServer.M2C_ItemExpand pResp = new GameClient.GameServer.M2C_ItemExpand();
                        pResp.lPoint = 0;
                        if (data.uParam1.Length > 0) {
                            pResp.nLimitAdd = (int)data.uParam1[0];
                        } else {
                            pResp.nLimitAdd = 5;
                        }
                        OpenItemExpandSuccess(pResp);
                    }
                    break;
                case GameData._ITEMDATA_.ITEMTYPE.FRIEND_FILED_RESUME: {
                        GameClient.GameServer.M2C_FriendExpand pResp = new GameClient.GameServer.M2C_FriendExpand();
                        pResp.lPoint = 0;
                        if (data.uParam1.Length > 0) {
                            pResp.nLimitAdd = (int)data.uParam1[0];
                        } else {
                            pResp.nLimitAdd = 5;
                        }
                        OpenFriendExpandSuccess(pResp);
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Plays the sound, deducts data.lPoint, adds nLimitAdd to m_nHeroLimit, then shows the amount
    /// added and the new total from GetALLHeroLimit.
    /// </summary>
    public void OpenFenceExpandSuccess(GameClient.GameServer.M2C_FenceExpand data)
    {
        AudioClip clip = GData.dataLoadManager.LoadAsAudioClip("Data/snd904");
        if (clip != null) {
            NGUITools.PlaySound(clip);
        }
        GData.PlayerParams.DecPoints(data.lPoint);
        GData.PlayerParams.m_nHeroLimit += data.nLimitAdd;
        // Refreshed after DecPoints, so the label shows the balance after the purchase as paid
        // plus free points.
        m_MainScreenControll.m_MainPoint.text = (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint()).ToString();
        CommonAskWnd.CreateCommonAskWnd(
            GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(1035).pString,
            string.Format(GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(343).pString, data.nLimitAdd, GData.PlayerParams.GetALLHeroLimit()),
            null, null);
    }

    /// <summary>
    /// Same steps as the fence success, applied to m_nItemLimit and reported with GetALLItemLimit.
    /// </summary>
    public void OpenItemExpandSuccess(GameClient.GameServer.M2C_ItemExpand data)
    {
        AudioClip clip = GData.dataLoadManager.LoadAsAudioClip("Data/snd904");
        if (clip != null) {
            NGUITools.PlaySound(clip);
        }
        GData.PlayerParams.DecPoints(data.lPoint);
        GData.PlayerParams.m_nItemLimit += data.nLimitAdd;
        m_MainScreenControll.m_MainPoint.text = (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint()).ToString();
        CommonAskWnd.CreateCommonAskWnd(
            GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(1035).pString,
            string.Format(GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(364).pString, data.nLimitAdd, GData.PlayerParams.GetALLItemLimit()),
            null, null);
    }

    /// <summary>
    /// Same steps as the fence success, applied to m_nFriendLimitEx and reported with
    /// GetFriendLimit.
    /// </summary>
    public void OpenFriendExpandSuccess(GameClient.GameServer.M2C_FriendExpand data)
    {
        AudioClip clip = GData.dataLoadManager.LoadAsAudioClip("Data/snd904");
        if (clip != null) {
            NGUITools.PlaySound(clip);
        }
        GData.PlayerParams.DecPoints(data.lPoint);
        GData.PlayerParams.m_nFriendLimitEx += data.nLimitAdd;
        m_MainScreenControll.m_MainPoint.text = (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint()).ToString();
        CommonAskWnd.CreateCommonAskWnd(
            GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(1035).pString,
            string.Format(GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(367).pString, data.nLimitAdd, GData.PlayerParams.GetFriendLimit()),
            null, null);
    }

    /// <summary>
    /// Hides the fence success panel, releases the lock and returns to the main-menu state.
    /// </summary>
    void CloseFenceExpandSuccess()
    {
        m_FenceExpandSuccess.SetActive(false);
        m_MenuLock = false;
        m_NowSence = Scene.MAINMENU;
    }

    /// <summary>
    /// Linear slide from 370 units left of rest back to rest over m_fMoveSpeed seconds, one step
    /// per frame; at 0.05 s of a 0.1 s slide the factor is 0.5, so the title sits 185 units left.
    /// </summary>
    IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-370.0f, 0.0f, 0.0f);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed) {
            float fFactor =(Time.time - fStartTime) / m_fMoveSpeed;
            m_TitleObj.transform.position = m_TitleStartPos + TitleMoveDis * (1.0f - fFactor);
            yield return new WaitForEndOfFrame();
        }
        // The loop exits before the factor reaches 1, so this snap puts the title exactly at rest.
        m_TitleObj.transform.position = m_TitleStartPos;
    }

    /// <summary>
    /// After its delay, slides the button from x -670 to x 0 with y and z kept, then snaps it to x
    /// 0.
    /// </summary>
    IEnumerator MenuOpen(int nIndex, float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);
        Vector3 MovDis = new Vector3(-670.0f, 0.0f, 0.0f);
        Vector3 StartPos = new Vector3(0.0f,
                                       m_MenuList[nIndex].transform.localPosition.y, m_MenuList[nIndex].transform.localPosition.z);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed) {
            float fFactor =(Time.time - fStartTime) / m_fMoveSpeed;
            m_MenuList[nIndex].transform.localPosition = StartPos + MovDis * (1.0f - fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_MenuList[nIndex].transform.localPosition = StartPos;
        // With equal durations the last button, having the largest delay, finishes last. It hides
        // MainScreenControll's TransparentMark and runs any pending m_NextScene action, but only
        // if that mark is active.
        if (nIndex == (m_MenuList.Count - 1) && m_MainScreenControll.TransparentMark.activeSelf) {
            m_MainScreenControll.TransparentMark.SetActive(false);
            switch (m_NextScene) {
                case Scene.BUYPOINT: {
                        OpenBuyPoint();
                        m_NextScene = Scene.MAINMENU;
                    }
                    break;
                default:
                    m_NextScene = Scene.MAINMENU;
                    break;
            }
        }
    }

    /// <summary>
    /// Reverse of TitleOpen: slides the title to 370 left of rest, hides the title, menu and scroll
    /// roots, and releases the lock before choosing the next screen.
    /// </summary>
    IEnumerator TitleLeave(string pNextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-370.0f, 0.0f, 0.0f);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed) {
            float fFactor =(Time.time - fStartTime) / m_fMoveSpeed;
            m_TitleObj.transform.position = m_TitleStartPos + TitleMoveDis * (fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_TitleObj.transform.position = m_TitleStartPos + TitleMoveDis;
        m_TitleObj.SetActive(false);
        m_MenuObj.SetActive(false);
        m_ScrollObj.SetActive(false);
        m_MenuLock = false;
        // BuyPoint and ItemShop open their controllers, creating the item shop from its prefab on
        // first use, parented here and linked back. CrystalChange only records the state. Any
        // other name goes to MainScreenControll.LoadNextWnd and this window is destroyed.
        switch (pNextWnd) {
            case "BuyPoint": {
                    m_NowSence = Scene.BUYPOINT;
                    m_BuyPointControll.Open();
                    m_MainScreenControll.m_bNeedUnloadAssets = true;
                    break;
                }
            case "ItemShop": {
                    if (m_ItemShopControl == null) {
                        m_ItemShopControl = (Instantiate(Resources.Load("THSGUIEx/ShopWnd/ItemShop")) as GameObject).GetComponent<ItemShopControl>();
                        m_ItemShopControl.transform.parent = transform;
                        m_ItemShopControl.m_ShopWndControll = this;
                    }
                    m_NowSence = Scene.ITEMSHOP;
                    m_ItemShopControl.Open();
                    m_MainScreenControll.m_bNeedUnloadAssets = true;
                    break;
                }
            case "CrystalChange": {
                    m_NowSence = Scene.CRYSTALCHANGE;
                    m_MainScreenControll.m_bNeedUnloadAssets = true;
                    break;
                }
            default: {
                    m_MainScreenControll.LoadNextWnd(pNextWnd);
                    // Unity performs the Destroy after the current frame's update, so this switch
                    // finishes before the window and its coroutines go away.
                    Destroy(this.gameObject);
                    break;
                }

        }
    }

    /// <summary>
    /// Turns the button's collider off before the delay, so it cannot be tapped during the stagger
    /// or slide, then slides it from x 0 to -670.
    /// </summary>
    IEnumerator MenuLeave(int nIndex, string pNextWnd, float fDelayTime)
    {
        if (m_MenuList[nIndex].collider != null) {
            m_MenuList[nIndex].collider.enabled = false;
        }
        yield return new WaitForSeconds(fDelayTime);
        Vector3 MovDis = new Vector3(-670.0f, 0.0f, 0.0f);
        Vector3 StartPos = new Vector3(0, m_MenuList[nIndex].transform.localPosition.y, m_MenuList[nIndex].transform.localPosition.z);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed) {
            float fFactor =(Time.time - fStartTime) / m_fMoveSpeed;
            m_MenuList[nIndex].transform.localPosition = StartPos + MovDis * fFactor;
            yield return new WaitForEndOfFrame();
        }
        m_MenuList[nIndex].transform.localPosition = StartPos + MovDis;
        // Button 0 leaves last, so the title and screen switch start only after every other button
        // has gone.
        if (nIndex == 0) {
            StartCoroutine(TitleLeave(pNextWnd));
        }
        // Turns the collider back on, so the button responds when the menu slides in again.
        if (m_MenuList[nIndex].collider != null) {
            m_MenuList[nIndex].collider.enabled = true;
        }
    }

    /// <summary>
    /// Fades an AudioSource on gameMainObject linearly from 0.7 to 0 over one second; at 0.5 s the
    /// volume is 0.7 - 0.35 = 0.35. A source already at volume 0 is left alone.
    /// </summary>
    IEnumerator EggSoundSmall()
    {
        float DecSound = -0.7f;
        float StartSound = 0.7f;
        AudioSource Source;
        // Adds components when gameMainObject has no AudioSource, so the lookups below always find
        // one.
        if (GData.gameMainObject.GetComponents<AudioSource>().Length <= 0) {
            Source = GData.gameMainObject.gameObject.AddComponent<AudioSource>();
            Source = GData.gameMainObject.gameObject.AddComponent<AudioSource>();
        }
        // The second AudioSource is used when at least two exist, otherwise the first.
        if (GData.gameMainObject.GetComponents<AudioSource>().Length < 2) {
            Source = GData.gameMainObject.gameObject.GetComponent<AudioSource>();
        } else {
            Source = GData.gameMainObject.gameObject.GetComponents<AudioSource>()[1];
        }
        if (Source.volume != 0) {
            float fStartTime = Time.time;
            while (Time.time - fStartTime < 1.0f) {
                float fFactor =(Time.time - fStartTime) / 1.0f;
                Source.volume = StartSound + DecSound * fFactor;
                yield return new WaitForEndOfFrame();
            }
            Source.volume = 0;
        }
    }

    /// <summary>
    /// Acts only for accounts starting with "1758_": the first five characters are removed and the
    /// rest goes to native billing with the connection's pMyCard value and the login ID as a
    /// string.
    /// </summary>
    void MyCardInAppBilling()
    {
        if (GData.g_pAccount.StartsWith("1758_")) {
            string pAccount = GData.g_pAccount.Remove(0, 5);
            Debug.Log(pAccount);
            Native.MyCardInAppBilling(pAccount, TitleControll.m_ConnectionData.pMyCard, GData.PlayerParams.m_lLoginID.ToString());
        }
    }

    /// <summary>
    /// On resume (pause false), posts message 20003 to the network task and requests the point
    /// balance for this login, with this component as the packet's handler.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause == false) {
            GData.PostMessage(TELRELIN.Tasks.Base.TaskType.NetworkTask, 20003);
            NetworkTask.PostPacket(
                new GameClient.GameServer.C2M_RequestPoint() { lLoginID = GData.PlayerParams.m_lLoginID },
                this);
        }
    }

    /// <summary>
    /// Releases the menu lock, including the one ItemShop takes before its request.
    /// </summary>
    void OnTimeout()
    {
        m_MenuLock = false;
    }

    /// <summary>
    /// Takes the lock so repeated taps send only one shop request; ItemShopResponse releases it and
    /// starts the leave to the item shop.
    /// </summary>
    void ItemShop()
    {
        if (m_MenuLock) {
            return;
        }
        m_MenuLock = true;
        GameClient.GameServer.C2M_GetItemShop pPacket = new GameClient.GameServer.C2M_GetItemShop();
        NetworkTask.PostPacket(pPacket, this);
    }

    public void ItemShopResponse()
    {
        // The lock must be cleared first, because EndLeave returns at once while it is set;
        // EndLeave then takes it again for the leave animation.
        m_MenuLock = false;
        EndLeave("ItemShop");
    }

}
