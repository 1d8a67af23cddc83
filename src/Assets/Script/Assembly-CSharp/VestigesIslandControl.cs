/*
 * Drives a UI screen that lists islands of one kind, slides its title and menu in and out, and
 * hands off to a map view, a parent window or a scene change. Open(uint) stores the kind, fills
 * the menu from player data and runs the slide-in. Island clicks and back presses go through
 * Leave, which locks input, runs the slide-out and then acts on a target name. While the map is
 * showing, scene changes and back presses go to the map controller, as do battle events when it
 * exists. The kind value picks which parent window gets back and scene-destroy calls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using FY;
using FY.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class VestigesIslandControl : MonoBehaviour
{
    /// <summary>
    /// Tells whether this screen or the map controller currently handles input; ChangeScene,
    /// TouchBack, BattleOver and CalculationOver branch on it.
    /// </summary>
    public enum Scene
    {
        MAIN = 0,
        MAP = 1,
    }

    public GameObject m_IslandTitle;
    public GameObject m_NoIslandTip;
    public CommonList m_IslandMenu;
    public UILabel m_IslandLabel;
    public float m_fMoveTimeDelta = 0.05f;
    /// <summary>
    /// Acts as the slide duration in seconds, since both tweens divide elapsed time by it: with
    /// 0.1, a frame 0.05 s in puts the panels halfway.
    /// </summary>
    public float m_fMoveSpeed = 0.1f;

    /// <summary>
    /// Rest positions captured by Init; both tweens and Resume measure from these.
    /// </summary>
    private Vector3 m_IslandTitleStartPos;
    private Vector3 m_IslandMenuStartPos;
    [HideInInspector]
    public VestigesWndControll m_VestigesWndControll;
    [HideInInspector]
    public VestigesMapControll m_VestigesMapControll;
    [HideInInspector]
    public StoryWndControll m_StoryWndControll;
    /// <summary>
    /// Blocks a second Leave while a slide-out runs; LeaveEffect clears it before dispatching.
    /// </summary>
    private bool m_MenuLock = false;
    /// <summary>
    /// Island chosen by Click or CheckBattle, passed to the map when it opens.
    /// </summary>
    private uint m_NowIsland = 0;
    public Scene m_NowScene;
    /// <summary>
    /// 10001 pairs with GetIsland and the vestiges window, 11 with GetStoryIsland and the story
    /// window; any other value loads nothing, and Back and ChangeSceneDestory then do nothing.
    /// </summary>
    private uint m_Type;

    void Init()
    {
        // Resume puts the panels back at rest before hiding them, so this capture stays correct
        // when Init runs again on a later Open; the panels are then pushed 750 units out so the
        // slide-in starts off-screen.
        m_IslandTitleStartPos = m_IslandTitle.transform.position;
        m_IslandMenuStartPos = m_IslandMenu.gameObject.transform.position;
        m_IslandTitle.transform.position += new Vector3(-750, 0, 0);
        m_IslandMenu.gameObject.transform.position += new Vector3(750, 0, 0);
        m_IslandTitle.SetActive(true);
        m_IslandMenu.gameObject.SetActive(true);
    }

    void Resume()
    {
        m_IslandTitle.transform.position = m_IslandTitleStartPos;
        m_IslandMenu.gameObject.transform.position = m_IslandMenuStartPos;
        m_IslandTitle.SetActive(false);
        m_IslandMenu.gameObject.SetActive(false);
    }

    public void Open(uint Type)
    {
        m_Type = Type;
        // Fills the grid first so Open's empty-list check sees the new children.
        UpdateIsland();
        Open();
    }

    public void Open()
    {
        m_NowScene = Scene.MAIN;
        Init();
        // Shows the empty tip when the grid holds no islands.
        this.m_NoIslandTip.SetActive((m_IslandMenu.m_Grid.transform.childCount <= 0));
        this.m_IslandMenu.checkPageBtn();
        StartCoroutine(OpenEffect());
    }

    public void UpdateIsland()
    {
        // An unknown kind leaves this empty, so the label is untouched and nothing loads.
        List<_VESTIGESDATA_> Islands = new List<_VESTIGESDATA_>();
        switch (m_Type)
        {
            case 10001:
                m_IslandLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(174).pString;
                Islands = GData.PlayerParams.GetIsland();
                break;
            case 11:
                m_IslandLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(170).pString;
                Islands = GData.PlayerParams.GetStoryIsland();
                break;
        }
        if (Islands.Count > 0)
            LoadIsland(Islands);
    }

    void Leave(string NextWnd)
    {
        if (m_MenuLock)
            return;
        m_MenuLock = true;
        StartCoroutine(LeaveEffect(NextWnd));
    }

    void Back()
    {
        Leave("Back");
    }

    void LoadIsland(List<_VESTIGESDATA_> Islands)
    {
        // Each island is spawned 720 units apart along x (index 2 sits at 1440), and its drag
        // callbacks go to the menu so the pages scroll together.
        m_IslandMenu.LoadData(Islands.Count);
        UnityEngine.Object TmpIslandObj = Resources.Load("THSGUIEx/VestigesWnd/Island");
        for (int i = 0; i < Islands.Count; ++i)
        {
            IslandSet TmpIsland = (Instantiate(TmpIslandObj) as GameObject).GetComponent<IslandSet>();
            TmpIsland.gameObject.transform.parent = m_IslandMenu.m_Grid;
            TmpIsland.transform.localPosition = new Vector3(720 * i, 0, 0);
            TmpIsland.m_DragObj.m_DragFunc = m_IslandMenu.Drag;
            TmpIsland.m_DragObj.m_ReleaseFunc = m_IslandMenu.Release;
            TmpIsland.m_ClickFunc = Click;
            TmpIsland.SetData(Islands[i].uGroup);
        }
    }

    void Click(uint IslandID)
    {
        m_NowIsland = IslandID;
        Leave("Map");
    }

    void CheckBattle()
    {
        // Only kind 10001 checks battle state: point, then island, then a Click that opens the map
        // on that island. Missing table entries return silently.
        switch (m_Type)
        {
            case 10001:
                if (m_VestigesWndControll.m_MainScreenControll.m_IsBattle)
                {
                    _POINTDATA_ TmpPoint = _GAMEDATA_<uint, _POINTDATA_>.GetData(m_VestigesWndControll.m_MainScreenControll.m_uBattlePoint);
                    if (TmpPoint == null)
                        return;
                    _VESTIGESDATA_ TmpIsland = _GAMEDATA_<uint, _VESTIGESDATA_>.GetData(TmpPoint.uGroup);
                    if (TmpIsland == null)
                        return;
                    Click(TmpIsland.uGroup);
                }
                break;
        }
    }

    void OnTimeout()
    {
        // Releases the lock without waiting for a slide-out to finish.
        m_MenuLock = false;
    }

    IEnumerator OpenEffect()
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        Vector3 MenuMoveDis = new Vector3(750, 0, 0);
        float fStartTime = Time.time;
        // The factor stays below 1 inside the loop, so the lines after it snap the panels exactly
        // to rest.
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_IslandTitle.transform.position = Vector3.Lerp(m_IslandTitleStartPos + TitleMoveDis, m_IslandTitleStartPos, fFactor);
            m_IslandMenu.gameObject.transform.position = Vector3.Lerp(m_IslandMenuStartPos + MenuMoveDis, m_IslandMenuStartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_IslandTitle.transform.position = m_IslandTitleStartPos;
        m_IslandMenu.gameObject.transform.position = m_IslandMenuStartPos;

        //【$判断战斗状态】
        CheckBattle();
    }

    IEnumerator LeaveEffect(string pNextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        Vector3 MenuMoveDis = new Vector3(750, 0, 0);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_IslandTitle.transform.position = Vector3.Lerp(m_IslandTitleStartPos, m_IslandTitleStartPos + TitleMoveDis, fFactor);
            m_IslandMenu.gameObject.transform.position = Vector3.Lerp(m_IslandMenuStartPos, m_IslandMenuStartPos + MenuMoveDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        // Snaps fully off-screen, then Resume restores rest positions and hides both panels for
        // the next Open.
        m_IslandTitle.transform.position = m_IslandTitleStartPos + TitleMoveDis;
        m_IslandMenu.gameObject.transform.position = m_IslandMenuStartPos + MenuMoveDis;
        Resume();
        m_MenuLock = false;
        switch (pNextWnd)
        {
            case "Back":
                switch (m_Type)
                {
                    case 10001:
                        m_VestigesWndControll.Open();
                        Destroy(gameObject);
                        break;
                    case 11:
                        m_StoryWndControll.Open();
                        Destroy(gameObject);
                        break;
                }
                break;
            case "Map":
                m_NowScene = Scene.MAP;
                // The map controller is built once, placed beside this screen under the same
                // parent, and reused on later visits.
                if (m_VestigesMapControll == null)
                {
                    m_VestigesMapControll = (Instantiate(Resources.Load("THSGUIEx/VestigesWnd/VES_MAP")) as GameObject).GetComponent<VestigesMapControll>();
                    m_VestigesMapControll.gameObject.transform.parent = transform.parent;
                    m_VestigesMapControll.m_VestigesIslandControl = this;
                }
                m_VestigesMapControll.Open(m_Type, m_NowIsland);
                break;
            // Any other target name goes to the parent window for the kind.
            default:
                ChangeSceneDestory(pNextWnd);
                break;
        }
    }

    public void ChangeScene(string pNextWnd)
    {
        // In MAP the call goes to the map controller, which must already exist because only the
        // Map branch of LeaveEffect sets this scene.
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave(pNextWnd);
                break;
            case Scene.MAP:
                m_VestigesMapControll.ChangeScene(pNextWnd);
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
            case Scene.MAP:
                m_VestigesMapControll.TouchBack();
                break;
        }
    }

    public void BattleStart()
    {
        // Unlike BattleOver and CalculationOver, this forwards whenever a map controller exists,
        // whatever the current scene.
        if (m_VestigesMapControll != null)
            m_VestigesMapControll.BattleStart();
    }

    public void BattleOver(M2C_BattleResult Protocol)
    {
        switch (m_NowScene)
        {
            case Scene.MAP:
                if (m_VestigesMapControll != null)
                    m_VestigesMapControll.BattleOver(Protocol);
                break;
        }
    }

    public void CalculationOver(uint PointID)
    {
        switch (m_NowScene)
        {
            case Scene.MAP:
                if (m_VestigesMapControll != null)
                    m_VestigesMapControll.CalculationOver(PointID);
                break;
        }
    }

    public void ChangeSceneDestory(string NextWnd)
    {
        // Kinds other than 10001 and 11 drop the request.
        switch (m_Type)
        {
            case 10001:
                m_VestigesWndControll.ChangeSceneDestory(NextWnd);
                break;
            case 11:
                m_StoryWndControll.ChangeSceneDestory(NextWnd);
                break;
        }
    }
}
