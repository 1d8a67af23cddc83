/*
 * Builds and animates a vertical list of map rows for one map category (m_Type) and group, and
 * hands control to whichever child screen the player picks. Open(Type, Group) chooses a builder
 * (activity list, award list, explore list or filtered group list) that fills m_MapList, then
 * Open() slides the title and rows in with staggered coroutines. A row click records m_NowMapID
 * and calls Leave, which slides rows out; when row 0 finishes, TitleLeavel resets the layout,
 * clears m_MenuLock and opens the chosen child, or reopens the owning window and destroys this
 * object. m_NowScene routes back, scene-change and battle calls to the active child.
 */
using TELRELIN.GameData;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;
using System;
using UnityEngine;

using Oblefen.Tasks;
using TELRELIN.Tasks.Base;
using System.Linq;
using System.Collections.Generic;

public class VestigesMapControll : MonoBehaviour
{
    public GameObject m_MapTitle;
    public GameObject m_MapMenu;
    /// <summary>
    /// Captured by Init before the title is pushed 750 units left; TitleOpen and TitleLeavel lerp
    /// relative to it, and Resume puts the title back here.
    /// </summary>
    private Vector3 m_MapTitleStartPos;

    public Transform m_MapGrid;
    public UILabel m_MapLabel;
    /// <summary>
    /// While true, Leave returns at once. It is set by Leave, by a PVP row click and by the empty
    /// fast-get notice, and cleared when TitleLeavel finishes or when any popup or timeout handler
    /// runs.
    /// </summary>
    private bool m_MenuLock;

    /// <summary>
    /// Category passed to Open. It selects the list builder, whether clear markers show, whether
    /// rows get activity tags, and which owning window reopens on Back. The switches handle 1, 10,
    /// 11, 101, 1001, 7001 and 10001.
    /// </summary>
    private uint m_Type;
    /// <summary>
    /// Set by Click and passed to the point and explore screens; ResetNowMapID sets it back to 0.
    /// </summary>
    private uint m_NowMapID;
    private uint m_Group;

    /// <summary>
    /// Created only for category 10001 and parented under m_MapMenu.
    /// </summary>
    private UITexture m_Background;

    /// <summary>
    /// Names the child screen that currently has control. ChangeScene, TouchBack and the battle
    /// callbacks switch on it.
    /// </summary>
    public VestigesMapControll.Scene m_NowScene;
    /// <summary>
    /// When set to anything but MAIN before Open(), Open skips the slide-in, resets the layout and,
    /// for ACHIEVEMENT only, leaves straight to that screen. It is reset to MAIN afterwards.
    /// </summary>
    public VestigesMapControll.Scene m_NextScene;

    public GameObject m_AwardTip;
    public UILabel m_AwardTitle;
    public UILabel m_AwardContent;

    public UIPanel m_MapPanel;

    public OpenPointControl m_OpenPointControl;

    #region 物件

    [HideInInspector]
    public VestigesWndControll m_VestigesWndControll;

    [HideInInspector]
    public VestigesIslandControl m_VestigesIslandControl;

    [HideInInspector]
    public VestigesPointControll m_VestigesPointControll;

    [HideInInspector]
    public StoryWndControll m_StoryWndControll;

    [HideInInspector]
    public PVPWndControl m_PVPWndControl;

    [HideInInspector]
    public AchievementWndControl m_AchievementWndControl;

    [HideInInspector]
    public HeroExploreControl m_HeroExploreControl;
    #endregion

    /// <summary>
    /// Multiplied by a row's offset from the visible top to stagger the slides, e.g. the third row
    /// below the top waits 0.05 * 3 = 0.15 s.
    /// </summary>
    public float m_fMoveTimeDelta = 0.05f;      // 每個動作間隔
    /// <summary>
    /// Every slide coroutine uses this as the duration, in seconds, of its Lerp from 0 to 1.
    /// </summary>
    public float m_fMoveSpeed = 0.1f;           // 每個動作長度

    /// <summary>
    /// Row objects in display order: index 0 sits at local y 0 and each later index 165 lower.
    /// LoadMap and LoadAward rebuild it, and the slide coroutines index into it.
    /// </summary>
    private List<GameObject> m_MapList = new List<GameObject>();
    /// <summary>
    /// Vestige ids unlocked by heroes that FastGetResponse adds to the hero book; AwardTipClose
    /// shows them.
    /// </summary>
    private List<uint> m_ShowNewBooks = new List<uint>();

    #region  FUNCTION

    /// <summary>
    /// In MAIN the list animates out itself; other scenes forward the request to their controller,
    /// and TIP is ignored.
    /// </summary>
    public void ChangeScene(string NextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave(NextWnd);
                break;
            case Scene.POINT:
                m_VestigesPointControll.ChangeScene(NextWnd);
                break;
            case Scene.PVP:
                m_PVPWndControl.ChangeScene(NextWnd);
                break;
            case Scene.ACHIEVEMENT:
                m_AchievementWndControl.ChangeScene(NextWnd);
                break;
            case Scene.EXPLORE:
                m_HeroExploreControl.ChangeScene(NextWnd);
                break;
        }
    }

    //動畫關閉中玩家點返回按鈕
    public void TouchBack()
    {
        // MAIN starts the "Back" leave, which reopens the owning window; TIP has no case, so taps
        // during a popup do nothing.
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Back();
                break;
            case Scene.POINT:
                m_VestigesPointControll.TouchBack();
                break;
            case Scene.PVP:
                m_PVPWndControl.TouchBack();
                break;
            case Scene.ACHIEVEMENT:
                m_AchievementWndControl.TouchBack();
                break;
            case Scene.EXPLORE:
                m_HeroExploreControl.TouchBack();
                break;
        }
    }

    //戰鬥開始
    public void BattleStart()
    {
        // Only the point and PVP screens react, and each is null-checked because they are created
        // on first entry.
        switch (m_NowScene)
        {
            case Scene.POINT:
                if (m_VestigesPointControll != null)
                {
                    m_VestigesPointControll.BattleStart();
                }
                break;
            case Scene.PVP:
                if (m_PVPWndControl != null)
                {
                    m_PVPWndControl.BattleStart();
                }
                break;
        }
    }

    //戰鬥結束
    public void BattleOver(M2C_BattleResult Protocol)
    {
        // The row list is rebuilt before the point screen handles the result, using the activity
        // builder for 1001 and UpdateMap otherwise.
        switch (m_NowScene)
        {
            case Scene.POINT:
                if (m_Type == 1001)
                {
                    UpdateActivityMap();
                }
                else
                {
                    UpdateMap();
                }

                if (m_VestigesPointControll != null)
                {
                    m_VestigesPointControll.BattleOver(Protocol);
                }

                break;
        }
    }

    //計算完畢
    public void CalculationOver(uint PointID)
    {
        // Same refresh as BattleOver, after which the point screen checks first-clear state for
        // PointID.
        switch (m_NowScene)
        {
            case Scene.POINT:
                if (m_Type == 1001)
                {
                    UpdateActivityMap();
                }
                else
                {
                    UpdateMap();
                }

                if (m_VestigesPointControll != null)
                {
                    m_VestigesPointControll.FirstOverCheck(PointID);
                }
                break;
        }
    }

    public void ChangeSceneDestory(string NextWnd)
    {
        // Tears down through the window that owns this category. Types not listed fall through
        // without doing anything.
        switch (m_Type)
        {
            case 10:    // GD剧情
                m_StoryWndControll.ChangeSceneDestory(NextWnd);
                break;
            case 10001: // 海岛冒险
                m_VestigesIslandControl.ChangeSceneDestory(NextWnd);
                break;
            case 11:    // 失踪岛
                m_VestigesIslandControl.ChangeSceneDestory(NextWnd);
                break;
            case 101:   // 探索
            case 1:     // 奖励
            case 1001:  // 特殊
            case 7001:  // 探险
                m_VestigesWndControll.ChangeSceneDestory(NextWnd);
                break;
        }
    }

    private void Init()
    {
        // The start position must be read before the offset, or TitleOpen would slide toward the
        // shifted spot.
        m_MapTitleStartPos = m_MapTitle.transform.position;
        m_MapTitle.transform.position += new Vector3(-750f, 0, 0);

        m_MapTitle.SetActive(true);
        m_MapMenu.SetActive(true);
    }

    private void Resume()
    {
        // Undoes the slide state: hides title and menu, snaps every row back to x = 0 and restores
        // the title position.
        m_MapTitle.SetActive(false);
        m_MapMenu.SetActive(false);

        foreach (GameObject ves in m_MapList)
        {
            ves.transform.localPosition = new Vector3(0, ves.transform.localPosition.y, ves.transform.localPosition.z);
        }

        m_MapTitle.transform.position = m_MapTitleStartPos;
    }

    /// <summary>
    /// Type 1 builds award rows, 7001 the explore list, 1001 the activity list; every other type
    /// goes through UpdateMap. Open() then runs the entry animation.
    /// </summary>
    public void Open(uint Type, uint Group)
    {
        m_Type = Type;
        m_Group = Group;

        if (m_Type == 1001)
        {
            UpdateActivityMap();
        }
        else if (m_Type == 1)
        {
            LoadAward();
        }
        else if (m_Type == 7001)
        {
            LoadExplore();
        }
        else
        {
            UpdateMap();
        }

        Open();
    }

    public void Open()
    {
        m_NowScene = Scene.MAIN;
        Init();

        // Skip-ahead path used when a return target was queued in m_NextScene.
        if (m_NextScene != Scene.MAIN)
        {
            Resume();
            switch (m_NextScene)
            {
                case Scene.ACHIEVEMENT:
                    Leave("Achievement");
                    break;
            }

            m_NextScene = Scene.MAIN;
        }
        else
        {
            // Rows start 750 units left so MenuOpen can slide them to x = 0. For award rows (type
            // 1), counts are refreshed first.
            foreach (GameObject ves in m_MapList)
            {
                ves.transform.localPosition = new Vector3(-750f, ves.transform.localPosition.y, ves.transform.localPosition.z);

                if (m_Type == 1)
                {
                    MapSet ms = ves.GetComponent<MapSet>();
                    if (ms != null)
                    {
                        ms.UpdateAwardCount();
                    }
                }
            }

            StartCoroutine(TitleOpen());

            // Min is the index of the first row in view, from the panel clip's y divided by the
            // -165 row pitch, and Max is five rows further. With clipRange.y = -330, Min = 2 and
            // Max = 7. Rows 0 to 2 start at once, rows 3 to 6 wait 0.05 to 0.2 s, and rows 7 and
            // up wait 0.25 s.
            int Min = (int)(m_MapPanel.clipRange.y / -165f);
            int Max = (int)(m_MapPanel.clipRange.y / -165f) + 5;
            float fDTime = 0f;

            for (int i = 0; i < m_MapList.Count; ++i)
            {
                if (i <= Min)
                {
                    fDTime = m_fMoveTimeDelta * 0f;    // 在起始點以上全部立即移動
                }
                else if (i >= Max)
                {
                    fDTime = m_fMoveTimeDelta * 5f;    // 在終止點以下全部晚五格移動
                }
                else
                {
                    fDTime = m_fMoveTimeDelta * (i - Min);
                }

                StartCoroutine(MenuOpen(i, fDTime));
            }
        }
    }

    //探险
    public void LoadExplore()
    {
        // VesData[0] supplies the label, so the group must contain at least one entry.
        List<_VESTIGESDATA_> VesData = _VESTIGESDATA_.GetDegressDataList(m_Group);
        List<_VESTIGESDATA_> Maps = new List<_VESTIGESDATA_>();

        m_MapLabel.text = VesData[0].pVestigesName;

        foreach (_VESTIGESDATA_ ves in VesData)
        {
            Maps.Add(ves);
        }

        LoadMap(Maps);

        // May switch straight into the explore screen when the player already has explore maps.
        CheckExploreHero();
    }

    /// <summary>
    /// If the player has any explore maps, the scene becomes EXPLORE and the explore screen opens
    /// with m_NowMapID. On first use it is created under this object and given both controllers.
    /// </summary>
    private void CheckExploreHero()
    {
        if (GData.PlayerParams.m_ExploreMaps.Count > 0)
        {
            m_NowScene = Scene.EXPLORE;
            if (m_HeroExploreControl == null)
            {
                m_HeroExploreControl = (Instantiate(Resources.Load("THSGUIEx/HeroWnd/07_Explore")) as GameObject).GetComponent<HeroExploreControl>();
                m_HeroExploreControl.gameObject.transform.parent = transform;
                m_HeroExploreControl.m_VestigesMapControll = this;
                m_HeroExploreControl.m_VestigesWndControll = m_VestigesWndControll;
            }
            m_HeroExploreControl.Open(m_NowMapID);
        }
    }

    /// <summary>
    /// Does nothing when the group has no entries. Otherwise each category filters the group into
    /// Maps and LoadMap rebuilds the rows; categories with no case pass an empty list, which clears
    /// the grid.
    /// </summary>
    public void UpdateMap()
    {
        List<_VESTIGESDATA_> VesData = _VESTIGESDATA_.GetDegressDataList(m_Group);

        if (VesData.Count > 0)
        {
            List<_VESTIGESDATA_> Maps = new List<_VESTIGESDATA_>();

            switch (m_Type)
            {
                case 10001:         // 海岛冒险
                    m_MapLabel.text = VesData[0].pVestigesName;
                    m_Background = (Instantiate(GData.dataLoadManager.LoadObject(VesData[0].pBackground) as GameObject) as GameObject).GetComponent<UITexture>();
                    m_Background.transform.parent = m_MapMenu.transform;
                    m_Background.gameObject.layer = m_MapMenu.layer;
                    m_Background.transform.localPosition = new Vector3(0, 0, 0);

                    // Island adventure shows only entries whose book the player has obtained.
                    foreach (_VESTIGESDATA_ ves in VesData)
                    {
                        if (GData.PlayerParams.IsGetBook(ves.id))
                        {
                            Maps.Add(ves);
                        }
                    }

                    break;
                case 101:           // 探索奖励
                    m_MapLabel.text = VesData[0].pVestigesName;
                    if (!GData.PlayerParams.m_Map.ContainsKey(101)) // 尚未到过最终据点
                    {
                        Maps.Add(VesData[0]);
                    }
                    else
                    {
                        // After point 101 has been reached, entries with an id above that point's
                        // uOpen are dropped, unless uOpen is 0, in which case all entries are
                        // kept. With uOpen = 3, ids 1 to 3 are kept.
                        foreach (_VESTIGESDATA_ ves in VesData)
                        {
                            _POINTDATA_ point = _POINTDATA_.GetData(GData.PlayerParams.m_Map[101]);

                            if (point.uOpen != uint.MinValue)
                            {
                                if (ves.id > point.uOpen)
                                {
                                    continue;
                                }
                            }

                            Maps.Add(ves);
                        }
                    }

                    break;
                // Story entries are listed only once point 101 exists, keeping ids up to that
                // point's uGroup.
                case 10:            // GD剧情
                    m_MapLabel.text = _STRINGDATA_.GetData(169).pString;

                    if (GData.PlayerParams.m_Map.ContainsKey(101))
                    {
                        _POINTDATA_ point = _POINTDATA_.GetData(GData.PlayerParams.m_Map[101]);

                        if (point != null)
                        {
                            foreach (_VESTIGESDATA_ story in VesData)
                            {
                                if (story.id <= point.uGroup)
                                {
                                    Maps.Add(story);
                                }
                            }

                            // The story window is looked up by its instantiated object name, so it
                            // must already exist in the scene.
                            m_StoryWndControll = GameObject.Find("VES_STORY(Clone)").GetComponent<StoryWndControll>();

                            // An entry counted back from the end of the group by
                            // MAGIC_NUM.VEST_LAST_LATEST is compared with the recorded point. On a
                            // match, and once the named activity has ended, the story window's end
                            // flag and thanks button are turned on.
                            if (VesData[VesData.Count - MAGIC_NUM.VEST_LAST_LATEST].uOpen == GData.PlayerParams.m_Map[101] && GData.PlayerParams.IsActivityEnd("2102"))
                            {
                                m_StoryWndControll.m_DataEnd = true;
                                m_StoryWndControll._NaginaThanksButton.gameObject.SetActive(true);
                                m_StoryWndControll._NaginaThanksButton.gameObject.active = true;
                                m_StoryWndControll._NaginaThanksButton.isEnabled = true;
                            }
                            
                        }
                    }

                    break;
                // Only entries the player has a map record for are listed.
                case 11:            // 失踪岛
                    m_MapLabel.text = VesData[0].pVestigesName;
                    foreach (_VESTIGESDATA_ ves in VesData)
                    {
                        if (GData.PlayerParams.m_Map.ContainsKey(ves.id))
                        {
                            Maps.Add(ves);

                        }
                    }

                    break;
            }

            LoadMap(Maps);
        }
    }

    /// <summary>
    /// Builds the special-event list: the achievement entry always, then one entry per live event
    /// target, the world-boss entry while a boss exists and the PVP entry while PVP is enabled.
    /// </summary>
    private void UpdateActivityMap()
    {
        m_MapLabel.text = _VESTIGESDATA_.GetData(1001).pVestigesName;

        // The ID comparer keeps keys ordered by vestige id, so rows come out in id order whatever
        // order the activities arrive in. Each value holds the activity that tags the row, or
        // null.
        SortedList<_VESTIGESDATA_, DB_ACTIVITY_DATA> MapList = new SortedList<_VESTIGESDATA_, DB_ACTIVITY_DATA>(new _GAMEDATA_<_VESTIGESDATA_>.IDComparer());
        MapList.Add(_VESTIGESDATA_.GetData(99999), null);  //加入The Region of Boundless成就聯盟
        foreach (DB_ACTIVITY_DATA act in GData.PlayerParams.m_Activities)
        {
            // Only type-1 activities active at server time are considered.
            if (act.type != 1 || !act.IsActive(GData.ServerTime))
            {
                continue;
            }

            if (act.target < 1001 || act.target >= 10001)  //如果target不在據點ID1001~10000則跳過
            {
                continue;
            }

            _VESTIGESDATA_ VesData = _VESTIGESDATA_.GetData(act.target);

            // The ContainsKey guard keeps the first activity found for each target, because
            // SortedList.Add throws on a duplicate key.
            if (VesData != null && !MapList.ContainsKey(VesData))
            {
                MapList.Add(VesData, act);
            }
        }

        if (GData.PlayerParams.GetWorldBoss() != null)
        {
            MapList.Add(_VESTIGESDATA_.GetData(4000), null);
        }

        if (GData.g_bPVP)
        {
            MapList.Add(_VESTIGESDATA_.GetData(5000), null);
        }

        LoadMap(MapList.Keys.ToList());

        // Rows whose value is null (achievement, boss, PVP) stay untagged; the others receive
        // their activity. LoadMap skips its own tagging for 1001, so this is the only tagging
        // these rows get.
        foreach (GameObject Map in m_MapList)
        {
            MapSet ms = Map.GetComponent<MapSet>();
            if (MapList[ms.m_VesData] != null)
            {
                ms.SetActivityEx(MapList[ms.m_VesData]);
            }
        }
    }

    /// <summary>
    /// Slides rows out, bottom row first in index order. Row 0 finishing starts TitleLeavel, which
    /// performs the actual scene switch.
    /// </summary>
    private void Leave(string NextWnd)
    {
        if (m_MenuLock)
        {
            return;
        }

        m_MenuLock = true;

        if (m_MapList.Count > 0)
        {
            // With 10 rows and clipRange.y = -330 (Min 2, Max 7): rows 8 and 9 leave at once, rows
            // 7 down to 2 wait 0 to 0.25 s, and rows 0 and 1 wait 0.25 s. With 5 or fewer rows the
            // wait is just the distance from the last row, e.g. 4 rows wait 0.15, 0.1, 0.05 and 0
            // s.
            int Min = (int)(m_MapPanel.clipRange.y / -165f);
            int Max = (int)(m_MapPanel.clipRange.y / -165f) + 5;
            float fDTime = 0f;

            for (int i = m_MapList.Count - 1; i >= 0; i--)
            {
                if (i < Min && m_MapList.Count > 5)
                {
                    fDTime = m_fMoveTimeDelta * 5f;    // 在起始點以上全部晚五格移動
                }
                else if (i > Max && m_MapList.Count > 5)
                {
                    fDTime = m_fMoveTimeDelta * 0f;    // 在終止點以下全部立即移動
                }
                else if (m_MapList.Count > 5)
                {
                    fDTime = m_fMoveTimeDelta * (Max - i);
                }
                else
                {
                    fDTime = m_fMoveTimeDelta * (m_MapList.Count - 1 - i);
                }

                StartCoroutine(MenuLeavel(i, NextWnd, fDTime));
            }
        }
        else
        {
            StartCoroutine(TitleLeavel(NextWnd));
        }
    }

    private void Back()
    {
        Leave("Back");
    }

    /// <summary>
    /// Rebuilds the grid from Maps in reverse. With entries A, B, C, C goes to y 0 and becomes
    /// m_MapList[0], B sits at -165 and A at -330.
    /// </summary>
    private void LoadMap(List<_VESTIGESDATA_> Maps)
    {
        m_MapList.Clear();

        for (int i = 0; i < m_MapGrid.childCount; ++i)
        {
            Destroy(m_MapGrid.GetChild(i).gameObject);
        }

        // Destroy only takes effect at the end of the frame, so the old rows are detached now to
        // keep them out of the grid while the new rows are added.
        m_MapGrid.DetachChildren();

        UnityEngine.Object mapType = Resources.Load("THSGUIEx/VestigesWnd/VestigesMap");

        for (int i = Maps.Count - 1; i >= 0; --i)
        {
            GameObject GO = Instantiate(mapType) as GameObject;
            MapSet ms = GO.GetComponent<MapSet>();
            ms.transform.parent = m_MapGrid;
            ms.transform.localPosition = new Vector3(0, -165f * (Maps.Count - 1 - i), 0);
            // Clear markers are hidden for the story and missing-island categories.
            ms.m_ClearShow = !(m_Type == 10 || m_Type == 11);
            ms.SetData(Maps[i]);
            ms.m_ClickFunc = new MapSet.Click(Click);

            m_MapList.Add(GO);

            // The row takes the first type-1 activity for its id that SetActivity accepts.
            // Categories 1001, 10 and 11 are skipped here.
            if (m_Type != 1001 && m_Type != 10 && m_Type != 11)
            {
                foreach (DB_ACTIVITY_DATA act in GData.PlayerParams.m_Activities)
                {
                    if (act.type == 1 && act.target == Maps[i].id && ms.SetActivity(act))
                    {
                        break;
                    }
                }
            }

        }
    }

    /// <summary>
    /// Builds one row per finish type. Type 22 comes first if it has awards, then types 1 to 20
    /// that have awards, then the remaining ones up to 20, and 22 last if it was not already added.
    /// If 22 and 5 have awards, the order is 22, 5, 1, 2, 3, 4, 6, ..., 20. Unlike LoadMap, rows
    /// keep list order top-down.
    /// </summary>
    private void LoadAward()
    {
        m_MapLabel.text = _STRINGDATA_.GetData(505).pString;

        m_MapList.Clear();

        for (int i = 0; i < m_MapGrid.childCount; i++)
        {
            Destroy(m_MapGrid.GetChild(i).gameObject);
        }

        m_MapGrid.DetachChildren();

        List<byte> FinshTypes = new List<byte>();

        if (GData.PlayerParams.GetAwardCountByFinType(22) > 0)   //奖励是否有高级据点的奖励
        {
            FinshTypes.Add(22);
        }

        for (byte i = 1; i < 21; i++)
        {
            if (GData.PlayerParams.GetAwardCountByFinType(i) > 0)
            {
                FinshTypes.Add(i);
            }
        }

        for (byte i = 1; i < 21; i++)
        {
            if (!FinshTypes.Contains(i))
            {
                FinshTypes.Add(i);
            }
        }

        if (!FinshTypes.Contains(22)) //先加探索据点等成就，最后加高级据点
        {
            FinshTypes.Add(22);
        }

        UnityEngine.Object mapType = Resources.Load("THSGUIEx/VestigesWnd/VestigesMap");

        for (int i = 0; i < FinshTypes.Count; i++)
        {
            GameObject GO = Instantiate(mapType) as GameObject;
            MapSet ms = GO.GetComponent<MapSet>();
            ms.transform.parent = m_MapGrid;
            ms.transform.localPosition = new Vector3(0, -165f * i, 0);
            ms.SetAwardData(FinshTypes[i]);
            ms.m_ClickFunc = new MapSet.Click(Click);
            m_MapList.Add(GO);

            // Finish type 18 gets a DiaryGift component bound to the row's activity text.
            if (FinshTypes[i] == 18)
            {
                DiaryGift getDiaryChangeText = GO.AddComponent<DiaryGift>();
                getDiaryChangeText.m_Text = ms.m_ActivityText;
            }
        }
    }

    /// <summary>
    /// Row callback. The id is stored first, because the point and explore screens read m_NowMapID
    /// when TitleLeavel opens them.
    /// </summary>
    private void Click(uint MapID)
    {
        m_NowMapID = MapID;

        _VESTIGESDATA_ Map = _VESTIGESDATA_.GetData(MapID);

        // The PVP row locks the menu and asks the server for PVP data instead of leaving. GoToPVP
        // or OnTimeout later clears the lock.
        if (MapID == 5000)
        {
            if (m_MenuLock)
            {
                return;
            }

            m_MenuLock = true;

            C2M_GetSelfPVP Protocol = new C2M_GetSelfPVP();
            NetworkTask.PostPacket(Protocol, this);
        }
        else if (MapID == 99999) //The Region of Boundless
        {
            // The lock is cleared first so Leave is not refused by a pending lock.
            m_MenuLock = false;
            Leave("Achievement");
        }
        else if (Map != null && Map.uGroup == 7001)
        {
            m_MenuLock = false;
            Leave("Explore");
        }
        else
        {
            // Ordinary points respect the lock, so a click during an animation is ignored.
            Leave("Point");
        }
    }

    /// <summary>
    /// Clears the lock set by the PVP row click; otherwise Leave would return without moving.
    /// </summary>
    public void GoToPVP()
    {
        m_MenuLock = false;
        Leave("PVP");
    }

    public void ResetNowMapID()
    {
        m_NowMapID = 0;
    }

    #region Fast Task

    /// <summary>
    /// Checks run in order: full hero storage, full item storage, awards to claim, and otherwise a
    /// notice. The storage messages show how far the count is over the limit.
    /// </summary>
    private void FastGet()
    {
        if (GData.PlayerParams.IsHeroFull())    //英雄满
        {
            string strMsg = string.Format(_STRINGDATA_.GetData(2507).pString, (GData.PlayerParams.m_Heros.Count - GData.PlayerParams.GetALLHeroLimit()).ToString());
            // The three buttons lead to fence expansion, hero selling and hero combining.
            CommonAskWnd FenceWadAlert = CommonAskWnd.CreateCommonThreeChoiceWnd(strMsg, FenceExpandAlert, SwitchToHeroSell, SwitchToHeroCombine);
            FenceWadAlert.m_ButtonLabel[0].text = _STRINGDATA_.GetData(1056).pString;
            FenceWadAlert.m_ButtonLabel[1].text = _STRINGDATA_.GetData(2503).pString;
            FenceWadAlert.m_ButtonLabel[2].text = _STRINGDATA_.GetData(1057).pString;
        }
        else if (GData.PlayerParams.IsItemFull())
        {
            string strMsg = string.Format(_STRINGDATA_.GetData(2508).pString, (GData.PlayerParams.GetItemList().Count - GData.PlayerParams.GetALLItemLimit()).ToString());
            CommonAskWnd BagWadAlert = CommonAskWnd.CreateCommonYesNoWnd(_STRINGDATA_.GetData(1011).pString, strMsg, SwitchToShop, SwitchToItemSell);
            BagWadAlert.m_ExitFunc = IsOK;
            BagWadAlert.m_ButtonLabel[0].text = _STRINGDATA_.GetData(1056).pString;
            BagWadAlert.m_ButtonLabel[1].text = _STRINGDATA_.GetData(2503).pString;
        }
        else if (GData.PlayerParams.FastGetAward().Count + GData.PlayerParams.m_ActivityAwardList.Count > 0)
        {
            C2M_FastGet Protocol = new C2M_FastGet();
            Protocol.uNormalAward = GData.PlayerParams.FastGetAward().ToArray();
            Protocol.uActivityAward = GData.PlayerParams.FastGetActivityAward().ToArray();
            NetworkTask.PostPacket(Protocol, this);
        }
        else
        {
            if (m_MenuLock)
            {
                return;
            }

            // With nothing to claim, the lock and TIP scene stay in force until the notice calls
            // IsOK.
            m_MenuLock = true;
            m_NowScene = Scene.TIP;
            CommonAskWnd alert = CommonAskWnd.CreateCommonAskWnd(string.Empty, _STRINGDATA_.GetData(530).pString, IsOK, IsOK);
        }
    }

    /// <summary>
    /// Shared close handler that returns the screen to MAIN and releases the lock.
    /// </summary>
    private bool IsOK()
    {
        m_NowScene = Scene.MAIN;
        m_MenuLock = false;
        return true;
    }

    private bool SwitchToShop()
    {
        m_MenuLock = false;
        MainTask main = (MainTask)GData.GetTask(TaskType.MainTask);
        main.m_MainScreenControll.ShopOnClick();
        return true;
    }

    /// <summary>
    /// The target page is set on the main screen before HeroOnClick is called, so the hero window
    /// opens on selling.
    /// </summary>
    private bool SwitchToHeroSell()
    {
        m_MenuLock = false;
        MainTask main = (MainTask)GData.GetTask(TaskType.MainTask);
        main.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROSELL;
        main.m_MainScreenControll.HeroOnClick();
        return true;
    }

    private bool SwitchToItemSell()
    {
        m_MenuLock = false;
        MainTask main = (MainTask)GData.GetTask(TaskType.MainTask);
        main.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.ITEMSELL;
        main.m_MainScreenControll.HeroOnClick();
        return true;
    }

    private bool SwitchToHeroCombine()
    {
        m_MenuLock = false;
        MainTask main = (MainTask)GData.GetTask(TaskType.MainTask);
        main.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROCOMBINE;
        main.m_MainScreenControll.HeroOnClick();
        return true;
    }

    //FastGetResponse
    public void FastGetResponse(M2C_FastGet Protocol)
    {
        string strget = string.Empty;

        if (Protocol.Reputation > 0)
        {
            strget = string.Format(_STRINGDATA_.GetData(191).pString, Protocol.Reputation);
        }

        if (Protocol.Money > 0)
        {
            if (strget == string.Empty)
            {
                strget += string.Format(_STRINGDATA_.GetData(192).pString, Protocol.Money);
            }
            else
            {
                strget += "\n" + string.Format(_STRINGDATA_.GetData(192).pString, Protocol.Money);
            }
        }

        if (Protocol.FreePoint > 0)
        {
            if (strget == string.Empty)
            {
                strget += string.Format(_STRINGDATA_.GetData(193).pString, Protocol.FreePoint);
            }
            else
            {
                strget += "\n" + string.Format(_STRINGDATA_.GetData(193).pString, Protocol.FreePoint);
            }
        }

        if (Protocol.AP > 0)
        {
            if (strget == string.Empty)
            {
                strget += string.Format(_STRINGDATA_.GetData(194).pString, Protocol.AP);
            }
            else
            {
                strget += "\n" + string.Format(_STRINGDATA_.GetData(194).pString, Protocol.AP);
            }
        }

        if (Protocol.Exp > 0)
        {
            if (strget == string.Empty)
            {
                strget += string.Format(_STRINGDATA_.GetData(195).pString, Protocol.Exp);
            }
            else
            {
                strget += "\n" + string.Format(_STRINGDATA_.GetData(195).pString, Protocol.Exp);
            }
        }

        foreach (DB_ITEM_DATA Item in Protocol.Item)
        {
            if (strget == string.Empty)
            {
                strget += string.Format(_STRINGDATA_.GetData(196).pString, Item.ItemData.pName);
            }
            else
            {
                strget += "\n" + string.Format(_STRINGDATA_.GetData(196).pString, Item.ItemData.pName);
            }
        }

        m_ShowNewBooks.Clear();
        foreach (DB_HERO_DATA Hero in Protocol.Hero)
        {
            if (strget == string.Empty)
            {
                strget += string.Format(_STRINGDATA_.GetData(196).pString, Hero.HeroData.pName);
            }
            else
            {
                strget += "\n" + string.Format(_STRINGDATA_.GetData(196).pString, Hero.HeroData.pName);
            }

            // A hero new to the book list gets a book entry, then every book whose uOpenHero
            // contains that hero is queued once in m_ShowNewBooks.
            if (!GData.PlayerParams.m_HeroBookList.ContainsKey(Hero.heroID))
            {
                GData.PlayerParams.m_HeroBookList.Add(Hero.heroID, DB_HEROBOOK_DATA.CreateHeroBook(Hero.heroID));
                List<_VESTIGESDATA_> Books = GData.PlayerParams.GetBook();

                foreach (_VESTIGESDATA_ ves in Books)
                {
                    if (Array.Exists(ves.uOpenHero, x => x == Hero.heroID) && !m_ShowNewBooks.Contains(ves.id))
                    {
                        m_ShowNewBooks.Add(ves.id);
                    }
                }
            }
        }

        m_AwardTitle.text = _STRINGDATA_.GetData(723).pString;
        m_AwardContent.text = strget;

        // Scene and lock stay in the tip state; AwardTipClose or OpenPointTipClose releases them.
        m_NowScene = Scene.TIP;
        m_AwardTip.SetActive(true);
    }

    /// <summary>
    /// Reloads award rows because claims changed the counts. If books were unlocked, control passes
    /// to the open-point panel and TIP plus the lock remain until OpenPointTipClose.
    /// </summary>
    private void AwardTipClose()
    {
        // Relaod Award Data
        LoadAward();

        // 確認開啟新據點
        if (m_ShowNewBooks.Count > 0)
        {
            m_AwardTip.SetActive(false);
            m_OpenPointControl.gameObject.SetActive(true);
            m_OpenPointControl.SetData(m_ShowNewBooks.ToArray());
        }
        else
        {
            m_NowScene = Scene.MAIN;
            m_MenuLock = false;
            m_AwardTip.SetActive(false);
        }
    }

    private void OpenPointTipClose()
    {
        m_NowScene = Scene.MAIN;
        m_MenuLock = false;
        m_OpenPointControl.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns to MAIN and releases the lock.
    /// </summary>
    private void OnTimeout()
    {
        m_NowScene = Scene.MAIN;
        m_MenuLock = false;
    }
    #endregion
    #endregion

    /// <summary>
    /// Runs once the last row has slid in. If the main screen reports a battle in progress, the
    /// battle point's group is clicked to re-enter it; only categories 10001 and 101 do this.
    /// </summary>
    private void CheckBattle()
    {
        switch (m_Type)
        {
            case 10001 /* 海岛冒险 */:
                if (m_VestigesIslandControl.m_VestigesWndControll.m_MainScreenControll.m_IsBattle)
                {
                    _POINTDATA_ BattlePoint = _POINTDATA_.GetData(m_VestigesIslandControl.m_VestigesWndControll.m_MainScreenControll.m_uBattlePoint);
                    if (BattlePoint != null)
                    {
                        Click(BattlePoint.uGroup);
                    }
                }
                break;
            case 1001 /* 活动奖励 */:
                break;
            case 101 /* 探索奖励 */:
                if (m_VestigesWndControll.m_MainScreenControll.m_IsBattle)
                {
                    _POINTDATA_ BattlePoint = _POINTDATA_.GetData(m_VestigesWndControll.m_MainScreenControll.m_uBattlePoint);
                    if (BattlePoint != null)
                    {
                        Click(BattlePoint.uGroup);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Award rows are rebuilt whatever the category; the point screen is refreshed only for award
    /// category 1.
    /// </summary>
    public void UpdateAwards()
    {
        LoadAward();

        if (m_Type == 1 && m_VestigesPointControll != null)
        {
            m_VestigesPointControll.UpdateAwards();
        }
    }

    /// <summary>
    /// Releases the lock, then asks to confirm the fence expansion at its listed price; confirming
    /// runs FenceExpandEnter.
    /// </summary>
    private bool FenceExpandAlert()
    {
        m_MenuLock = false;
        CommonAskWnd FenceWadAlert = CommonAskWnd.CreateCommonYesNoWnd(string.Format(_STRINGDATA_.GetData(359).pString, _PRICEDATA_.GetFenceExpand()),
            string.Format(_STRINGDATA_.GetData(336).pString, 5, GData.PlayerParams.GetALLHeroLimit()), FenceExpandEnter, null);
        return true;
    }

    //Enter精靈柵欄 first
    private bool FenceExpandEnter()
    {
        int HeroLimit = GData.PlayerParams.GetItemTypeCount((int)_ITEMDATA_.ITEM_TYPE.WILDCARD);

        if (GData.PlayerParams.m_nHeroLimit >= GData.PlayerParams.GetHeroLimit())
        {
            CommonAskWnd BagWadAlert = CommonAskWnd.CreateCommonAskWnd(_STRINGDATA_.GetData(1011).pString, _STRINGDATA_.GetData(341).pString, null, null);
        }
        else if (HeroLimit > 0)
        {
            CommonAskWnd.CreateCommonYesNoWndWithNoTitle(string.Format(_STRINGDATA_.GetData(2522).pString, HeroLimit), HeroExpandOK, HeroExpanCancel);
        }
        else
        {
            if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < _PRICEDATA_.GetFenceExpand())
            {
                CommonAskWnd.CreateCommonAskWnd(_STRINGDATA_.GetData(1011).pString, _STRINGDATA_.GetData(339).pString, null, null);
            }
            else
            {
                C2M_FenceExpand Protocol = new C2M_FenceExpand();
                NetworkTask.PostPacket(Protocol);
            }
        }

        return true;
    }

    private bool HeroExpandOK()
    {
        // Uses the first wildcard item found; if none is left, nothing is sent.
        DB_ITEM_DATA ExpandItemData = GData.PlayerParams.m_Items.Values.ToList().Find(x => (x.ItemData.cType == (int)_ITEMDATA_.ITEM_TYPE.WILDCARD));

        if (ExpandItemData != null)
        {
            C2M_UseItem Packet = new C2M_UseItem();
            Packet.ItemUID = ExpandItemData.UniqID;

            NetworkTask.PostPacket(Packet);
        }

        return true;
    }

    private bool HeroExpanCancel()
    {
        // Paying path, with the same points plus free points check as FenceExpandEnter.
        if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < _PRICEDATA_.GetFenceExpand())
        {
            CommonAskWnd.CreateCommonAskWnd(_STRINGDATA_.GetData(1011).pString, _STRINGDATA_.GetData(339).pString, null, null);
        }
        else
        {
            C2M_FenceExpand Protocol = new C2M_FenceExpand();
            NetworkTask.PostPacket(Protocol);
        }

        return true;
    }

    #region Animation

    /// <summary>
    /// Lerps the title from 750 units left of its start to the start over m_fMoveSpeed seconds,
    /// then snaps it, since the last frame's factor stays below 1. With 0.1 s, at 0.05 s the title
    /// is 375 units left.
    /// </summary>
    private System.Collections.IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-750f, 0, 0);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;

            m_MapTitle.transform.position = Vector3.Lerp(m_MapTitleStartPos + TitleMoveDis, m_MapTitleStartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }

        m_MapTitle.transform.position = m_MapTitleStartPos;
        yield break;
    }

    private System.Collections.IEnumerator MenuOpen(int nIndex, float fDelayTime)
    {
        // The stagger delay from Open runs before this row starts moving.
        yield return new WaitForSeconds(fDelayTime);

        Vector3 MovDis = new Vector3(-750f, 0, 0);
        Vector3 StartPos = new Vector3(0, m_MapList[nIndex].transform.localPosition.y, m_MapList[nIndex].transform.localPosition.z);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;

            m_MapList[nIndex].transform.localPosition = Vector3.Lerp(StartPos + MovDis, StartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }

        m_MapList[nIndex].transform.localPosition = StartPos;

        // The last index triggers CheckBattle, once per opening.
        if (nIndex == (m_MapList.Count - 1))
        {
            CheckBattle();
        }

        yield break;
    }

    /// <summary>
    /// After the title slides out, the layout is reset and the lock released before dispatch.
    /// Point, PVP and achievement screens are created under this object's parent on first use, and
    /// the explore screen under this object.
    /// </summary>
    private System.Collections.IEnumerator TitleLeavel(string pNextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750f, 0, 0);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;

            m_MapTitle.transform.position = Vector3.Lerp(m_MapTitleStartPos, m_MapTitleStartPos + TitleMoveDis, fFactor);
            yield return new WaitForEndOfFrame();
        }

        m_MapTitle.transform.position = m_MapTitleStartPos + TitleMoveDis;
        Resume();
        m_MenuLock = false;

        switch (pNextWnd)
        {
            case "Point":
                m_NowScene = Scene.POINT;

                if (m_VestigesPointControll == null)
                {
                    m_VestigesPointControll = (Instantiate(Resources.Load("THSGUIEx/VestigesWnd/VES_POINT")) as GameObject).GetComponent<VestigesPointControll>();
                    m_VestigesPointControll.gameObject.transform.parent = transform.parent;
                    m_VestigesPointControll.m_VestigesMapControll = this;
                }
                m_VestigesPointControll.Open(m_Type, m_NowMapID);
                break;
            case "PVP":
                m_NowScene = Scene.PVP;
                if (m_PVPWndControl == null)
                {
                    m_PVPWndControl = (Instantiate(Resources.Load("THSGUIEx/VestigesWnd/VES_PVP")) as GameObject).GetComponent<PVPWndControl>();
                    m_PVPWndControl.gameObject.transform.parent = transform.parent;
                    m_PVPWndControl.m_VestigesMapControll = this;
                }
                m_PVPWndControl.Open();
                break;
            case "Achievement":
                m_NowScene = Scene.ACHIEVEMENT;
                if (m_AchievementWndControl == null)
                {
                    m_AchievementWndControl = (Instantiate(Resources.Load("THSGUIEx/VestigesWnd/VES_ACHIEVEMENT")) as GameObject).GetComponent<AchievementWndControl>();
                    m_AchievementWndControl.gameObject.transform.parent = transform.parent;
                    m_AchievementWndControl.m_VestigesMapControll = this;
                }
                m_AchievementWndControl.Open();
                break;
            case "Explore":
                m_NowScene = Scene.EXPLORE;
                if (m_HeroExploreControl == null)
                {
                    m_HeroExploreControl = (Instantiate(Resources.Load("THSGUIEx/HeroWnd/07_Explore")) as GameObject).GetComponent<HeroExploreControl>();
                    m_HeroExploreControl.gameObject.transform.parent = transform;
                    m_HeroExploreControl.m_VestigesMapControll = this;
                    m_HeroExploreControl.m_VestigesWndControll = m_VestigesWndControll;
                }
                m_HeroExploreControl.Open(m_NowMapID);
                break;
            // Back reopens the window that owns this category and destroys this list; unlisted
            // categories leave the list in place.
            case "Back":
                switch (m_Type)
                {
                    case 10001: /* 海岛冒险 */
                        m_VestigesIslandControl.Open();
                        Destroy(gameObject);
                        break;
                    case 101: /* 探索奖励 */
                    case 1: /* 奖励 */
                    case 1001:/* 特殊 */
                    case 7001:/* 探险 */
                        m_VestigesWndControll.Open();
                        Destroy(gameObject);
                        break;
                    case 10: /* GD剧情 */
                        m_StoryWndControll.Open();
                        Destroy(gameObject);
                        break;
                    case 11:    // 失踪岛
                        m_VestigesIslandControl.Open();
                        Destroy(gameObject);
                        break;
                }
                break;
            // Any other target is handed to the owning window, which destroys this object.
            default:
                ChangeSceneDestory(pNextWnd);   // 場景交換，物件自身刪除
                break;
        }

        yield break;
    }

    /// <summary>
    /// Mirror of MenuOpen moving 750 units left. Row 0, which Leave schedules with the longest or
    /// equal delay, starts the title exit.
    /// </summary>
    private System.Collections.IEnumerator MenuLeavel(int nIndex, string pNextWnd, float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);

        Vector3 MovDis = new Vector3(-750f, 0, 0);
        Vector3 StartPos = new Vector3(0, m_MapList[nIndex].transform.localPosition.y, m_MapList[nIndex].transform.localPosition.z);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;

            m_MapList[nIndex].transform.localPosition = Vector3.Lerp(StartPos, StartPos + MovDis, fFactor);
            yield return new WaitForEndOfFrame();
        }

        m_MapList[nIndex].transform.localPosition = StartPos + MovDis;

        if (nIndex == 0)
        {
            StartCoroutine(TitleLeavel(pNextWnd));
        }
    }

    #endregion

    #region Property

    /// <summary>
    /// TIP marks a popup in progress. No routing switch handles it, so back and scene-change
    /// requests are ignored while it is set.
    /// </summary>
    public enum Scene
    {
        MAIN = 0,
        POINT,
        TIP,
        PVP,
        ACHIEVEMENT,
        EXPLORE
    };
    #endregion
}
