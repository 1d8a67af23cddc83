/*
 * Runs a menu window that slides its title and menu entries in from the left on Open and out again
 * on Leave, then opens one of six sub-window controllers or hands off to MainScreenControll to
 * load another window. Sub-windows are loaded on first use from Resources under m_TargetFolder,
 * parented under this object and given a back-reference, and m_NowScene records which one is
 * showing so ChangeScene and TouchBack can forward to it. Leave starts one MenuLeavel coroutine
 * per entry, and the coroutine for index 0 starts TitleLeavel, which restores positions, clears
 * m_MenuLock and performs the switch. Setting m_NextScene before Open skips the intro animation
 * and goes straight to a sub-window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;
using TELRELIN.Network;

/**
 * @brief 灵力界面控制
 */
public class HeroWndControl : MonoBehaviour {
    /// <summary>
    /// EXPLORE has no case in ChangeScene, TouchBack or the m_NextScene switch in Open, so none of
    /// them act on it.
    /// </summary>
    public enum Scene
    {
        MAINMENU,                   ///< 主菜单
        ORGANIZE,                   ///< 整理
        COMBINE,                    ///< 合成
        RANKUP,                     ///< 升阶
        SELL,                       ///< 出售
        LIST,                       ///< 斗士列表
        ITEMLIST,                   ///< 物品列表
        EXPLORE                     ///< 探险
    }

    /// <summary>
    /// Prefix for Resources.Load paths, joined with a numbered prefab name in TitleLeavel.
    /// </summary>
    public const string m_TargetFolder = "THSGUIEx/HeroWnd/";
    public GameObject m_Title;      ///< 灵力Title
    public List<GameObject> m_MenuList = new List<GameObject>();      ///< 菜单列表
    public GameObject m_Menu;       ///< 菜单
    public UIPanel m_MenuPanel;
    /// <summary>
    /// Stagger step in seconds between menu entries; the largest delay any entry gets is five
    /// steps.
    /// </summary>
    public float m_fMoveTimeDelta = 0.05f;        ///< 移动时延
    /// <summary>
    /// Length in seconds of each slide, used as the divisor for the interpolation factor, not as a
    /// speed.
    /// </summary>
    public float m_fMoveSpeed = 0.1f;             ///< 移动速度

    public UILabel m_CombineUp;
    public GameObject m_CombineUpBG;
    public UILabel m_SellUp;
    public GameObject m_SellUpBG;

    private Vector3 m_TitleStartPos;
    [HideInInspector]
    public MainScreenControll m_MainScreenControll; ///< 灵力界面控制器回调
    [HideInInspector]
    public HeroOrganizeControl m_HeroOrganizeControl; ///< 整理控制器回调
    [HideInInspector]
    public HeroRankUpControl m_HeroRankUpControl;  ///< 升阶控制器回调
    [HideInInspector]
    public HeroCombineControl m_HeroCombineControl; ///< 合成控制器回调
    [HideInInspector]
    public HeroSellControl m_HeroSellControl;       ///< 出售控制器回调
    [HideInInspector]
    public HeroListControl m_HeroListControl;       ///< 灵力列表控制器回调
    [HideInInspector]
    public ItemListControl m_ItemListControl;       ///< 物品列表控制器回调

    /// <summary>
    /// Set by Leave and cleared only at the end of TitleLeavel, so repeated Leave calls during a
    /// slide-out are ignored.
    /// </summary>
    private bool m_MenuLock = false;                    ///< 菜单锁定标识
    public UISprite m_Background;           ///< 背景
    protected Material m_BackgroundMat;

    /// <summary>
    /// Selects which controller ChangeScene and TouchBack forward to; set to MAINMENU by Open and
    /// to a sub-window value by TitleLeavel.
    /// </summary>
    public Scene m_NowScene;                          ///< 当前场景
    /// <summary>
    /// Read by Open to jump directly into a sub-window, then reset to MAINMENU so the next Open
    /// plays the normal intro.
    /// </summary>
    public Scene m_NextScene;               ///< 下一个场景

    void Awake()
    {
        if (m_Background != null)
        {
            // A new Material is built from the atlas material so that the _AlphaTex assignment
            // goes to this sprite's own material rather than the atlas's shared one.
            m_BackgroundMat = new Material(m_Background.atlas.spriteMaterial);
            m_BackgroundMat.SetTexture("_AlphaTex", m_Background.atlas.texture);
            m_Background.material = m_BackgroundMat;
        }
    }

    /// <summary>
    /// At the main menu the request slides this menu out; in any sub-window it is passed to that
    /// window's controller, which decides what to do.
    /// </summary>
    public void ChangeScene(string pNextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAINMENU:
                Leave(pNextWnd);
                break;
            case Scene.ORGANIZE:
                m_HeroOrganizeControl.ChangeScene(pNextWnd);
                break;
            case Scene.COMBINE:
                m_HeroCombineControl.ChangeScene(pNextWnd);
                break;
            case Scene.RANKUP:
                m_HeroRankUpControl.ChangeScene(pNextWnd);
                break;
            case Scene.SELL:
                m_HeroSellControl.ChangeScene(pNextWnd);
                break;
            case Scene.LIST:
                m_HeroListControl.ChangeScene(pNextWnd);
                break;
            case Scene.ITEMLIST:
                m_ItemListControl.ChangeScene(pNextWnd);
                break;
            default:
                break;
        }
    }

    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.MAINMENU:
                // Back at the top level quits the application through MainScreenControll.
                m_MainScreenControll.AppQuit();
                break;
            case Scene.ORGANIZE:
                m_HeroOrganizeControl.TouchBack();
                break;
            case Scene.COMBINE:
                m_HeroCombineControl.TouchBack();
                break;
            case Scene.RANKUP:
                m_HeroRankUpControl.TouchBack();
                break;
            case Scene.SELL:
                m_HeroSellControl.TouchBack();
                break;
            case Scene.LIST:
                m_HeroListControl.TouchBack();
                break;
            case Scene.ITEMLIST:
                m_ItemListControl.TouchBack();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Records the title's resting position before shifting it, so Init must run before Resume,
    /// TitleOpen or TitleLeavel read m_TitleStartPos.
    /// </summary>
    private void Init()
    {
        m_TitleStartPos = m_Title.transform.position;
        m_Title.transform.position += new Vector3(-750, 0, 0);

        foreach(GameObject Obj in m_MenuList)
        {
            // Only x is changed; each entry keeps its own y and z, and x is set absolutely to -750
            // rather than offset.
            Obj.transform.localPosition = new Vector3(-750, Obj.transform.localPosition.y, Obj.transform.localPosition.z);
        }

        m_Title.SetActive(true);
        m_Menu.SetActive(true);
    }

    // 恢复界面位置
    private void Resume()
    {
        // Puts everything back at rest and hides it, leaving the window ready for the next Init.
        m_Title.transform.position = m_TitleStartPos;

        foreach (GameObject Obj in m_MenuList)
        {
            Obj.transform.localPosition = new Vector3(0, Obj.transform.localPosition.y, Obj.transform.localPosition.z);
        }

        m_Title.SetActive(false);
        m_Menu.SetActive(false);
    }

    public void Open()
    {
        m_NowScene = Scene.MAINMENU;
        Init();

        // An empty activity string hides both the label and its background; any other string is
        // shown as the label text.
        string strUp = GData.PlayerParams.GetCombineActivity();
        if (strUp != string.Empty)
        {
            m_CombineUp.gameObject.SetActive(true);
            m_CombineUpBG.SetActive(true);
            m_CombineUp.text = strUp;
        }
        else
        {
            m_CombineUp.gameObject.SetActive(false);
            m_CombineUpBG.SetActive(false);
        }
        strUp = GData.PlayerParams.GetSellActivity();
        if (strUp != string.Empty)
        {
            m_SellUp.gameObject.SetActive(true);
            m_SellUpBG.SetActive(true);
            m_SellUp.text = strUp;
        }
        else
        {
            m_SellUp.gameObject.SetActive(false);
            m_SellUpBG.SetActive(false);
        }



        // Positions are restored and hidden first, because the Leave started below slides entries
        // out from x = 0.
        if (m_NextScene != Scene.MAINMENU)
        {
            Resume();
            switch (m_NextScene)
            {
                case Scene.SELL:
                    HeroSell();
                    m_NextScene = Scene.MAINMENU;
                    break;
                case Scene.COMBINE:
                    HeroCombine();
                    m_NextScene = Scene.MAINMENU;
                    break;
                case Scene.ITEMLIST:
                    // ItemList does not leave at once: it posts a refresh request, and the
                    // slide-out starts only when OnRefreshItemSuccess is called.
                    ItemList();
                    m_NextScene = Scene.MAINMENU;
                    break;
                case Scene.LIST:
                    HeroList();
                    m_NextScene = Scene.MAINMENU;
                    break;
                case Scene.ORGANIZE:
                    HeroOrganize();
                    m_NextScene = Scene.MAINMENU;
                    break;
                // RANKUP and EXPLORE reach here and only reset m_NextScene, leaving the menu shown
                // by Init but never slid in.
                default:
                    m_NextScene = Scene.MAINMENU;
                    break;
            }
        }
        else
        {
            StartCoroutine(TitleOpen());

            // The visible window is derived from the panel's clip offset divided by -156 and
            // truncated; e.g. clipRange.y = -312 gives VisableBorn 2 and VisableEnd 7.
            int VisableBorn = (int)(m_MenuPanel.clipRange.y / -156.0f);
            int VisableEnd = (int)(m_MenuPanel.clipRange.y / -156.0f) + 5;
            float DelayTimeDelta = 0;

            for (int i = 0; i < m_MenuList.Count; ++i)
            {
                if (i < VisableBorn)
                {
                    DelayTimeDelta = m_fMoveTimeDelta*0;
                }
                else if (i > VisableEnd)
                {
                    DelayTimeDelta = m_fMoveTimeDelta * 5;
                }
                else
                {
                    // Entries inside the window start one step apart from the top, e.g. with
                    // VisableBorn 2 and step 0.05, entry 4 waits 0.1 s; entries above start at
                    // once and entries below wait the full five steps.
                    DelayTimeDelta = m_fMoveTimeDelta * (i - VisableBorn);
                }
                StartCoroutine(MenuOpen(i, DelayTimeDelta));
            }

        }

    }

    /// <summary>
    /// Entries are scheduled in the reverse order of Open: with VisableBorn 2 and VisableEnd 7,
    /// entry 7 leaves immediately and entry 2 waits 5 steps.
    /// </summary>
    private void Leave(string pNextWnd)
    {
        if (m_MenuLock)
            return;
        m_MenuLock = true;

        int VisableBorn = (int)(m_MenuPanel.clipRange.y / -156.0f);
        int VisableEnd = (int)(m_MenuPanel.clipRange.y / -156.0f) + 5;
        float DelayTimeDelta = 0;

        // With an empty m_MenuList no coroutine starts, so TitleLeavel never runs and m_MenuLock
        // stays set.
        for (int i = m_MenuList.Count - 1; i >= 0; --i)
        {
            if (i < VisableBorn)
            {
                DelayTimeDelta = m_fMoveTimeDelta * 5;
            }
            else if (i > VisableEnd)
            {
                DelayTimeDelta = m_fMoveTimeDelta * 0;
            }
            else
            {
                // When VisableBorn is zero or more, entry 0 always gets the five-step delay, the
                // largest used, so it is among the last to slide out before it triggers the title.
                DelayTimeDelta = m_fMoveTimeDelta * (VisableEnd - i);
            }
            StartCoroutine(MenuLeavel(i, pNextWnd, DelayTimeDelta));
        }
    }

    private void HeroOrganize()
    {
        Leave("HeroOrganize");
    }

    private void HeroCombine()
    {
        Leave("HeroCombine");
    }
    
    private void HeroRankUp()
    {
        Leave("HeroRankUp");
    }

    private void HeroSell()
    {
        Leave("HeroSell");
    }

    private void HeroList()
    {
        Leave("HeroList");
    }

    private void ItemList()
    {
        RefreshItem();
    }

    /// <summary>
    /// 更新物品列表
    /// </summary>
    private void RefreshItem()
    {
        C2M_RefreshItemList send = new C2M_RefreshItemList();
        // The packet is posted with this component passed in, and OnRefreshItemSuccess is what
        // continues into the item list.
        NetworkTask.PostPacket(send, this);
    }

    /// <summary>
    /// 刷新物品列表成功回调
    /// </summary>
    public void OnRefreshItemSuccess()
    {
        // Goes through Leave, so it is dropped if a slide-out is already in progress.
        Leave("ItemList");
    }

    private void HeroExplore()
    {
        Leave("HeroExplore");
    }

    /// <summary>
    /// Linear slide from 750 units left of m_TitleStartPos back to it over m_fMoveSpeed seconds;
    /// the final assignment snaps exactly to rest whatever the frame timing.
    /// </summary>
    IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        float fStartTime = Time.time;
        while ((Time.time - fStartTime) < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / (m_fMoveSpeed);
            m_Title.transform.position = m_TitleStartPos + TitleMoveDis * (1.0f - fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_Title.transform.position = m_TitleStartPos;
    }

    IEnumerator MenuOpen(int nIndex, float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);
        Vector3 MovDis = new Vector3(-750, 0, 0);
        // The resting x is taken as 0, not from the entry's current position, which Init has
        // already moved to -750.
        Vector3 StartPos = new Vector3(0, m_MenuList[nIndex].transform.localPosition.y, m_MenuList[nIndex].transform.localPosition.z);
        float fStartTime = Time.time;
        while ((Time.time - fStartTime) < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / (m_fMoveSpeed);
            m_MenuList[nIndex].transform.localPosition = StartPos + MovDis * (1.0f - fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_MenuList[nIndex].transform.localPosition = StartPos;


        //处理遮罩
        if (nIndex >= m_MenuList.Count - 1 && m_MainScreenControll.TransparentMark.activeSelf)
        {
            m_MainScreenControll.TransparentMark.SetActive(false);
        }
    }

    /// <summary>
    /// Slides the title out, then resets the window and unlocks the menu before opening the target,
    /// so a sub-window starts with this menu hidden.
    /// </summary>
    IEnumerator TitleLeavel(string pNextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        float fStartTime = Time.time;
        while ((Time.time - fStartTime) < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / (m_fMoveSpeed);
            m_Title.transform.position = m_TitleStartPos + TitleMoveDis * fFactor;
            yield return new WaitForEndOfFrame();
        }
        m_Title.transform.position = m_TitleStartPos + TitleMoveDis;
        Resume();
        m_MenuLock = false;

        // Known names map to a Scene value and a sub-window prefab; any other name is passed to
        // MainScreenControll.LoadNextWnd and this window destroys itself.
        switch (pNextWnd)
        {
            case "HeroOrganize":
                m_NowScene = Scene.ORGANIZE;
                if (m_HeroOrganizeControl == null)
                {
                    // The prefab is instantiated only when no controller is held yet; later visits
                    // reuse the same instance and just call Open again.
                    m_HeroOrganizeControl = (GameObject.Instantiate(Resources.Load(m_TargetFolder + "01_HeroOrganize")) as GameObject).GetComponent<HeroOrganizeControl>();
                    m_HeroOrganizeControl.gameObject.transform.parent = this.transform;
                    // The back-reference lets the sub-window call ChangeScene, TouchBack or Open
                    // on this controller.
                    m_HeroOrganizeControl.m_HeroWndControl = this;
                }
                m_HeroOrganizeControl.Open();
                // Each sub-window entry flags MainScreenControll to unload assets.
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                m_MainScreenControll.TransparentMark.SetActive(false);
                break;
            case "HeroCombine":
                m_NowScene = Scene.COMBINE;
                if (m_HeroCombineControl == null)
                {
                    m_HeroCombineControl = (GameObject.Instantiate(Resources.Load(m_TargetFolder + "02_HeroCombine")) as GameObject).GetComponent<HeroCombineControl>();
                    m_HeroCombineControl.gameObject.transform.parent = this.transform;
                    m_HeroCombineControl.m_HeroWndControl = this;
                }
                m_HeroCombineControl.Open();
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                m_MainScreenControll.TransparentMark.SetActive(false);
                break;
            case "HeroRankUp":
                m_NowScene = Scene.RANKUP;
                if (m_HeroRankUpControl == null)
                {
                    m_HeroRankUpControl = (GameObject.Instantiate(Resources.Load(m_TargetFolder + "03_HeroRankUp")) as GameObject).GetComponent<HeroRankUpControl>();
                    m_HeroRankUpControl.gameObject.transform.parent = this.transform;
                    m_HeroRankUpControl.m_HeroWndControl = this;
                }
                m_HeroRankUpControl.Open();
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                m_MainScreenControll.TransparentMark.SetActive(false);
                break;
            case "HeroSell":
                m_NowScene = Scene.SELL;
                if (m_HeroSellControl == null)
                {
                    m_HeroSellControl = (GameObject.Instantiate(Resources.Load(m_TargetFolder + "04_HeroSell")) as GameObject).GetComponent<HeroSellControl>();
                    m_HeroSellControl.gameObject.transform.parent = this.transform;
                    m_HeroSellControl.m_HeroWndControl = this;
                }
                m_HeroSellControl.Open();
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                m_MainScreenControll.TransparentMark.SetActive(false);
                break;
            case "HeroList":
                m_NowScene = Scene.LIST;
                if (m_HeroListControl == null)
                {
                    m_HeroListControl = (GameObject.Instantiate(Resources.Load(m_TargetFolder + "05_HeroList")) as GameObject).GetComponent<HeroListControl>();
                    m_HeroListControl.gameObject.transform.parent = this.transform;
                    m_HeroListControl.m_HeroWndControl = this;
                }
                m_HeroListControl.Open();
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                m_MainScreenControll.TransparentMark.SetActive(false);
                break;
            case "ItemList":
                m_NowScene = Scene.ITEMLIST;
                if (m_ItemListControl == null)
                {
                    m_ItemListControl = (GameObject.Instantiate(Resources.Load(m_TargetFolder + "06_ItemList")) as GameObject).GetComponent<ItemListControl>();
                    m_ItemListControl.gameObject.transform.parent = this.transform;
                    m_ItemListControl.m_HeroWndControl = this;
                }
                // Unlike the other sub-windows, this case leaves the transparent mask as it is.
                m_ItemListControl.Open();
                m_MainScreenControll.m_bNeedUnloadAssets = true;
                break;
            default:
                m_MainScreenControll.LoadNextWnd(pNextWnd);
                // Destroying this object also stops its running coroutines.
                Destroy(this.gameObject);
                break;
        }
    }

    IEnumerator MenuLeavel(int nIndex, string pNextWnd, float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);
        Vector3 MovDis = new Vector3(-750, 0, 0);
        // Slides from x = 0 to -750 over m_fMoveSpeed seconds; the final assignment snaps exactly
        // to the end point.
        Vector3 StartPos = new Vector3(0, m_MenuList[nIndex].transform.localPosition.y, m_MenuList[nIndex].transform.localPosition.z);
        float fStartTime = Time.time;
        while ((Time.time - fStartTime) < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / (m_fMoveSpeed);
            m_MenuList[nIndex].transform.localPosition = StartPos + MovDis * fFactor;
            yield return new WaitForEndOfFrame();
        }
        m_MenuList[nIndex].transform.localPosition = StartPos + MovDis;

        // The index 0 coroutine starts the title slide-out, which runs the scene switch once it
        // finishes.
        if (nIndex == 0)
        {
            StartCoroutine(TitleLeavel(pNextWnd));
        }
    }
}
