/*
 * Runs the team-organizing screen of a hero window. It covers six team pages, a grid for picking a
 * hero for one team slot, and hand-offs to detail, order, combine and relation views. m_NowScene
 * records which view is showing, so ChangeScene and TouchBack send each request to the handler for
 * that view. Opening or leaving a view starts a coroutine that slides the title left and the list
 * right by 750 units. m_MenuLock blocks a second leave or pick until that slide ends, a server
 * response arrives, or a timeout. Picks go to the server as C2M_Team or C2M_Teams packets; the
 * response methods refresh the team page, may change the leader, and return to the team view.
 */
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroOrganizeControl : MonoBehaviour
{
    #region Variable
    /// <summary>
    /// Views this controller can be in; the value in m_NowScene decides where ChangeScene and
    /// TouchBack send their calls.
    /// </summary>
    public enum Scene
    {
        MAINMENU,
        SELECT,
        ORDER,
        DETAIL,
        COMBINE,
        RELATION
    }

    //編隊
    public float m_fMoveTimeDelta = 0.05f;		//每次動畫之間的時間
    /// <summary>
    /// Length of each slide animation in seconds, measured with Time.time; a hero at half of it
    /// (0.05 s by default) is halfway through its 750-unit move.
    /// </summary>
    public float m_fMoveSpeed = 0.1f;           //動畫速度
    /// <summary>
    /// Long-press delay handed to every TeamSet and HeroSet the controller creates.
    /// </summary>
    public float m_PressWaitTime = 3.0f;        //長按等待時間
    /// <summary>
    /// One TeamSet per team page, indexed by team number 0 to 5 and filled by Load.
    /// </summary>
    private TeamSet[] m_Teams = new TeamSet[6]; //編隊位置管理

    public GameObject m_HeroOrganizeTitle;      //編隊左上角文字
    public CommonList m_CommonList;             //編隊選單的捲軸
    private Vector3 m_TitleStartPos;            //標題初始位置
    private Vector3 m_MenuStartPos;             //選單初始位置

    //選擇英雄
    public GameObject m_SelectHero;                 //英雄捲軸
    public GameObject m_SelectHeroTitle;            //標題文字
    /// <summary>
    /// Hero entries of the select grid keyed by hero list index, so Values comes back in FilterList
    /// order for HeroUpdate.
    /// </summary>
    private SortedList<int, HeroSet> m_HeroList = new SortedList<int, HeroSet>();   //放英雄的表
    public CommonList m_SelectHeroCommonList;       //英雄捲軸
    private Vector3 m_SelectHeroTitleStartPos;      //標題初始位置
    private Vector3 m_SelectHeroMenuStartPos;       //選單初始位置

    [HideInInspector]
    public HeroWndControl m_HeroWndControl;
    [HideInInspector]
    public HeroCombineControl m_HeroCombineControl;     //下一步
    [HideInInspector]
    public RelationControl m_RelationControl;           //關係
    public HeroDetail m_HeroDetail;     //詳細指針
    public Order m_Order;               //英雄星數

    /// <summary>
    /// Set when a leave animation or server request starts. It is cleared at the end of LeaveEffect
    /// and SelectLeaveEffect, by both response methods and by OnTimeout.
    /// </summary>
    private bool m_MenuLock;                        //移動鎖定
    private int m_NowTeam;                          //點擊編隊選擇要選哪隊
    private int m_NowPos;                           //點擊編隊選擇要選哪位置
    private HeroSet m_NowHeroDetail;                //要刷新詳細指針時用
    private TeamSet m_NowTeamDetail;                //要刷新詳細指針時用
    private List<uint> m_Heros = new List<uint>();  //關係用
    public GameObject m_AutoOrganizeBtn;            //自動編隊
    /// <summary>
    /// Must be kept current by every view switch; TouchBack and ChangeScene do nothing useful if it
    /// is stale.
    /// </summary>
    public Scene m_NowScene;                        //所處場景

    #endregion

    #region UIAction
    public void ChangeScene(string pNextWnd)
    {
        // ORDER and DETAIL have no case here, so a scene change asked for while those views are
        // open does nothing.
        switch (m_NowScene)
        {
            case Scene.MAINMENU:
                Leave(pNextWnd);
                break;
            case Scene.SELECT:
                SelectHeroLeave(pNextWnd);
                break;
            case Scene.COMBINE:
                m_HeroCombineControl.ChangeScene(pNextWnd);
                break;
            case Scene.RELATION:
                m_RelationControl.ChangeScene(pNextWnd);
                break;
        }
    }
    
    public void TouchBack()
    {
        // Routes the back action to the view that is showing; ORDER and DETAIL close through their
        // own Back methods.
        switch (m_NowScene)
        {
            case Scene.MAINMENU:
                Back();
                break;
            case Scene.SELECT:
                SelectHeroBack();
                break;
            case Scene.ORDER:
                m_Order.Back();
                break;
            case Scene.DETAIL:
                m_HeroDetail.Back();
                break;
            case Scene.COMBINE:
                m_HeroCombineControl.TouchBack();
                break;
            case Scene.RELATION:
                m_RelationControl.TouchBack();
                break;
        }
    }
    #endregion

    #region Function
    //初始化UI，隱藏後移動到適當位置
    private void Init()
    {
        // Start positions are recorded before the offset is applied, so Init must run only while
        // the title and list sit at their resting place. Resume puts them back there before the
        // next Init.
        m_TitleStartPos = m_HeroOrganizeTitle.transform.position;
        m_MenuStartPos = m_CommonList.gameObject.transform.position;
        // Places the title 750 units left and the list 750 units right, which is where OpenEffect
        // starts its slide in from.
        m_HeroOrganizeTitle.transform.position += new Vector3(-750.0f, 0.0f, 0.0f);
        m_CommonList.gameObject.transform.position += new Vector3(750.0f, 0.0f, 0.0f);
        m_HeroOrganizeTitle.SetActive(true);
        m_CommonList.gameObject.SetActive(true);
    }

    //恢復UI初始位置
    private void Resume()
    {
        // Undoes Init so that a later Init records the real resting positions again and not the
        // shifted ones.
        m_HeroOrganizeTitle.transform.position = m_TitleStartPos;
        m_CommonList.gameObject.transform.position = m_MenuStartPos;
        m_HeroOrganizeTitle.SetActive(false);
        m_CommonList.gameObject.SetActive(false);
    }

    //初始化視窗並操作
    public void Open()
    {
        // Order matters: Init records positions before Load fills the list, and OpenEffect needs
        // both the recorded positions and the offset.
        m_NowScene = Scene.MAINMENU;
        Init();
        Load();
        //讓拖曳位置讀取到正確的位置避免bug
        m_CommonList.DragPanelRecordPos = m_CommonList.PanelStartPosition;
        m_CommonList.checkPageBtn();
        StartCoroutine(OpenEffect());
    }

    //控制下一個編隊出現
    public void CombineBack()
    {
        // Re-enters the team view after the combine window. Only the team last opened for detail
        // is refreshed, through m_NowTeamDetail, which MatePress set.
        m_NowScene = Scene.MAINMENU;
        Init();
        // Rebuilds that team page from its own team number so that any change made by combining
        // shows up.
        m_NowTeamDetail.SetData(m_NowTeamDetail.m_Team);
        StartCoroutine(OpenEffect());
    }

    //繼續操作下一個視窗
    private void Leave(string pNextWnd)
    {
        // Ignores the request while another slide or server request is running, so two LeaveEffect
        // coroutines never run at once.
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;
        StartCoroutine(LeaveEffect(pNextWnd));
    }

    //回到主選單
    private void Back()
    {
        Leave("Back");
    }

    //依狀況讀取資料
    public void Load()
    {
        // Sets six pages in the list and then builds one TeamSet per page. Each page is 720 units
        // apart in local x, so team i sits at x = 720 * i.
        m_CommonList.LoadData(6);
        Object TeamInfo = Resources.Load("THSGUIEx/HeroWnd/Team");

        //生成
        for (int i = 0; i < 6; i++)
        {
            GameObject TeamObject = null;
            // Each TeamSet gets this controller's press and relation handlers and the list's drag
            // and release, so presses and drags on a team go through the shared list.
            TeamObject = Instantiate(TeamInfo) as GameObject;
            TeamSet m_TeamSet = TeamObject.GetComponent<TeamSet>();
            TeamObject.transform.parent = m_CommonList.m_Grid;
            m_TeamSet.m_HeroOrganizeControl = this;
            m_TeamSet.SetData(i);
            m_TeamSet.m_ReleaseEventFunc = m_CommonList.Release;
            m_TeamSet.m_PressFunc = MatePress;
            m_TeamSet.m_PressWait = m_PressWaitTime;
            m_TeamSet.m_DragFunc = m_CommonList.Drag;
            m_TeamSet.m_RelationFunc = Relation;
            // Example: team 3 sits at x = 2160, the fourth page of the list.
            TeamObject.transform.localPosition = new Vector3(720 * i, 0, 0);
            m_Teams[i] = m_TeamSet;
        }
    }

    //選擇英雄
    public void SelectHero(int Team, int Pos)
    {
        // Remembers which team and slot were tapped; LoadHero, Filter, LateUpdate and the packets
        // all read these two values.
        m_NowTeam = Team;
        m_NowPos = Pos;
        Leave("Select");
    }

    //初始化
    private void SelectHeroInit()
    {
        // Same pattern as Init but for the select grid: it records resting positions, then offsets
        // the title left and the list right by 750.
        m_SelectHeroTitleStartPos = m_SelectHeroTitle.transform.position;
        m_SelectHeroMenuStartPos = m_SelectHeroCommonList.gameObject.transform.position;
        m_SelectHeroTitle.transform.position += new Vector3(-750.0f, 0.0f, 0.0f);
        m_SelectHeroCommonList.gameObject.transform.position += new Vector3(750.0f, 0.0f, 0.0f);
        m_SelectHero.SetActive(true);
    }

    //回復
    private void SelectHeroResume()
    {
        m_SelectHeroTitle.transform.position = m_SelectHeroTitleStartPos;
        m_SelectHeroCommonList.gameObject.transform.position = m_SelectHeroMenuStartPos;
        m_SelectHero.SetActive(false);
    }

    //選擇英雄OPEN
    private void SelectHeroOpen()
    {
        // Called only from LeaveEffect after the team view has slid out, so the two views never
        // animate at the same time.
        m_NowScene = Scene.SELECT;
        SelectHeroInit();
        LoadHero();
        //讓拖曳位置讀取到正確的位置避免bug
        m_SelectHeroCommonList.DragPanelRecordPos = m_SelectHeroCommonList.PanelStartPosition;
        m_SelectHeroCommonList.checkPageBtn();
        StartCoroutine(SelectOpenEffect());
    }

    //更新該更新的UI
    private void LateUpdate()
    {
        // Each frame, entries of the select grid are enabled only inside the panel's clip area,
        // padded by 66 on every side, shifted into grid space.
        if (m_SelectHeroCommonList.gameObject.activeInHierarchy && m_SelectHeroCommonList.m_ListPanel.CheckVisibility)
        {
            // clipRange x and y are the centre and z and w the size. Example: centre x 0, width
            // 800, grid x -840 gives nMinX = 0 - 400 + 840 - 66 = 374 and nMaxX = 1306.
            float nMinX = m_SelectHeroCommonList.m_ListPanel.clipRange.x - m_SelectHeroCommonList.m_ListPanel.clipRange.z / 2.0f - m_SelectHeroCommonList.m_Grid.transform.localPosition.x - 66f;
            float nMaxX = m_SelectHeroCommonList.m_ListPanel.clipRange.x + m_SelectHeroCommonList.m_ListPanel.clipRange.z / 2.0f - m_SelectHeroCommonList.m_Grid.transform.localPosition.x + 66f;
            float nMinY = m_SelectHeroCommonList.m_ListPanel.clipRange.y - m_SelectHeroCommonList.m_ListPanel.clipRange.w / 2.0f - m_SelectHeroCommonList.m_Grid.transform.localPosition.y - 66f;
            float nMaxY = m_SelectHeroCommonList.m_ListPanel.clipRange.y + m_SelectHeroCommonList.m_ListPanel.clipRange.w / 2.0f - m_SelectHeroCommonList.m_Grid.transform.localPosition.y + 66f;

            // The true argument also returns inactive children, so entries that scrolled out
            // earlier are found again.
            HeroSet[] m_Heroes = m_SelectHeroCommonList.m_Grid.GetComponentsInChildren<HeroSet>(true);

            foreach (HeroSet hero in m_Heroes)
            {
                // The hero now sitting in the chosen slot is skipped and keeps whatever state it
                // had.
                if (hero.m_HeroData != null && hero.m_HeroData.uniqID == GData.PlayerParams.m_Team[M2C_Team.IndexOf(m_NowTeam, m_NowPos)])
                {
                    continue;
                }
                // Entries outside the range are disabled; entries inside are refilled with SetData
                // and snapped back to their Center position.
                hero.enabled = hero.Center.x >= nMinX && hero.Center.x <= nMaxX && hero.Center.y >= nMinY && hero.Center.y <= nMaxY;
                if (hero.enabled)
                {
                    hero.SetData(hero.m_HeroData);
                    hero.transform.localPosition = hero.Center;
                }
            }
            // Refreshes the panel once after every entry has been toggled.
            m_SelectHeroCommonList.m_ListPanel.Refresh();
        }
    }

    //讀取英雄
    private void LoadHero()
    {
        // Rebuilds the select grid from nothing: it clears the index map, resets scrolling, then
        // orders the heroes.
        m_HeroList.Clear();
        m_SelectHeroCommonList.ResetPosition();
        List<DB_HERO_DATA> AssistHeroList = new List<DB_HERO_DATA>();              //隊伍內英雄列表
        // Heroes already in this team or exploring come first, and all others keep their relative
        // order after them.
        List<DB_HERO_DATA> AllHero = GData.PlayerParams.GetHeroList();             //自己所有英雄
        List<DB_HERO_DATA> NotInTeamHeroList = new List<DB_HERO_DATA>();           //不在隊伍內的英雄表
        //先把隊伍內的放在上面
        foreach (DB_HERO_DATA Data in AllHero)
        {
            // GetTeamPos above 0 means the hero has a position in m_NowTeam.
            if (Data.GetTeamPos(m_NowTeam) > 0 || Data.IsExplore())//在編隊內或者探索過的放上去，然後非編隊的放後面
            {
                AssistHeroList.Add(Data);
            }
            else
            {  
                NotInTeamHeroList.Add(Data);
            }
        }
        // The combined list is then filtered so the hero already in the chosen slot is left out,
        // which keeps the remaining order intact.
        AssistHeroList.AddRange(NotInTeamHeroList);

        List<DB_HERO_DATA> FilterList = new List<DB_HERO_DATA>();          //篩選後的表，把自己過濾掉不然職業到時候順序會亂掉
        //把傳大家都知道的登場資料迭代過來過濾掉自己
        foreach (DB_HERO_DATA Data in AssistHeroList)//我不應該出現在英雄出場裡面
        {
            // When the slot is empty, m_Team holds 0 there and no hero is dropped.
            if (Data.uniqID != GData.PlayerParams.m_Team[M2C_Team.IndexOf(m_NowTeam, m_NowPos)])//英雄非自己
            {
                FilterList.Add(Data);
            }
        }        

        //這個偏移量是等一下沒人的時候用的，要把原本有人的位置的英雄推開
        int Offset = ((M2C_Team.IndexOf(m_NowTeam, m_NowPos) < GData.PlayerParams.m_Team.Length) &&
                    (GData.PlayerParams.m_Team[M2C_Team.IndexOf(m_NowTeam, m_NowPos)] != 0) &&
                    (GData.PlayerParams.m_lLeader != GData.PlayerParams.m_Team[M2C_Team.IndexOf(m_NowTeam, m_NowPos)])) ? -1 : 0;
        
        //選擇欄的格子數
        int n = ((FilterList.Count > GData.PlayerParams.GetALLHeroLimit()) ? FilterList.Count : GData.PlayerParams.GetALLHeroLimit()) + (Offset == -1 ? 1 : 0);
        //把列數換算成祝介面需要存在的格子數
        if (n % 20 != 0 || n == 0)
        {
            // Before this, n counts grid cells: the larger of FilterList.Count and the roster
            // limit, plus one for a cancel cell when Offset is -1. Offset is -1 only when the slot
            // holds a hero who is not the leader. This branch turns the cell count into 4x5 pages
            // of 20, rounding up. Example: 30 heroes, limit 50, Offset -1 gives 51 cells and 51 /
            // 20 + 1 = 3 pages; 0 cells still gives 1 page.
            n = n / (4 * 5) + 1;
        }
        else
        {
            // An exact multiple of 20 needs no extra page, for example 40 cells gives 2.
            n = n / (4 * 5);
        }

        //格子數設好了拉
        m_SelectHeroCommonList.LoadData(n);

        //需要掛上去的東西的載入
        GameObject HeroInfo = Resources.Load("THSGUIEx/HeroWnd/Hero") as GameObject;
        // Three placeholder prefabs: filled hero cells, empty cells up to the roster limit, and
        // cells past the limit.
        GameObject NullHero = Resources.Load("THSGUIEx/HeroWnd/NullHero") as GameObject;
        GameObject NotExpandHero = Resources.Load("THSGUIEx/HeroWnd/NotExpand") as GameObject;

        // i walks 24 cells of a four-row, six-column band (row i / 6, column i % 6), and a walks
        // over bands. The global column g = a * 6 + i % 6 maps to the index (g / 5) * 20 + (i / 6)
        // * 5 + g % 5, which gives pages of 4 rows by 5 columns. The loop for one i stops once
        // that index reaches n * 20.
        for (int i = 0; i < 24; i++)
        {
            // Per i, the first cell of each kind is instantiated and later cells of that kind are
            // made by calling Clone on the previous one.
            HeroSet hero = null;
            HeroSet nullhero = null;
            HeroSet notExpandHero = null;
            //多格子的情況下的判斷方式，可以看到最後不到 4格的部分是有問題的，但是因為我理想格式設定是 4X5
            //而且一個格子200X200 有 4X5設定的話就佔掉 800X1000 的空間 在手機中是綽綽有餘
            //得已接受計算方式比較爛的部分
            for (int a = 0; (((a * 6 + i % 6) / 5 * 20 + i / 6 * 5 + ((a * 6 + i % 6) % 5))) < (n * (4 * 5)); a++)
            {                                                   //確認好是否可以進入迴圈的條件                     //這邊是位置計算
                // x is the global column times 140, so cells run on as one strip across pages.
                // Example: i = 7, a = 1 gives g = 7, x = 980, y = -137, index 20 + 5 + 2 = 27.
                Vector3 vec = new Vector3(a * 840 + ((i % 6) * 140), i / 6 * -137, 0); //設好位置，這個位置不管是什麼內容都會設
                // Index 0 becomes the cancel button when the slot holds a removable hero. Every
                // other index k then shows FilterList[k - 1].
                if (Offset == -1 && (((a * 6 + i % 6) / 5 * 20 + i / 6 * 5 + ((a * 6 + i % 6) % 5)) == 0))//都是計算公式跟上面一樣
                {
                    DB_HERO_DATA Data = null;
                    // The cancel cell shows the hero now in the slot, so CancelHeroClick receives
                    // that hero's data and uniqID.
                    hero = (Instantiate(Resources.Load("THSGUIEx/HeroWnd/Cancel")) as GameObject).GetComponent<HeroSet>();//放取消編組的按鈕來解除編隊
                    hero.transform.parent = m_SelectHeroCommonList.m_Grid;//設置父子關係
                    hero.transform.localPosition = vec;//設位置
                    hero.m_ClickFunc = CancelHeroClick;//設點擊事件
                    hero.m_DragFunc = m_SelectHeroCommonList.Drag;//拖曳事件
                    hero.m_ReleaseFunc = m_SelectHeroCommonList.Release;//放開事件
                    if (GData.PlayerParams.m_Heros.TryGetValue(GData.PlayerParams.m_Team[M2C_Team.IndexOf(m_NowTeam, m_NowPos)], out Data))//設置資料到UI上面
                    {
                        hero.SetHeroData(Data);
                    }
                    // Clearing hero here makes the next hero cell for this i instantiate from
                    // HeroInfo instead of cloning the cancel button.
                    hero = null;//這邊設為null的用意是因為我建一個HeroSet來用
                }
                else if (((a * 6 + i % 6) / 5 * 20 + i / 6 * 5 + ((a * 6 + i % 6) % 5)) + Offset < FilterList.Count && ((a * 6 + i % 6) / 5 * 20 + i / 6 * 5 + ((a * 6 + i % 6) % 5)) + Offset >= 0)//英雄比較多或剛剛好等於格子數，全放滿
                {
                    // The index after Offset must be valid in FilterList; with Offset -1, index 1
                    // shows FilterList[0].
                    if (hero == null)//如果沒有在東西的話
                    {
                        // A new instance is positioned here; clones get their position only
                        // through Center, which LateUpdate applies when the cell comes into view.
                        hero = (Instantiate(HeroInfo) as GameObject).GetComponent<HeroSet>();//設置UI上的內容
                        hero.transform.parent = m_SelectHeroCommonList.m_Grid;
                        hero.transform.localPosition = vec;
                        hero.m_FilterFunc = Filter;//設置篩選方式
                        // SetData is used on the fresh instance and SetHeroData on clones.
                        // HeroUpdate makes the same choice, based on whether the entry is enabled.
                        hero.SetData(FilterList[((a * 6 + i % 6) / 5 * 20 + i / 6 * 5 + ((a * 6 + i % 6) % 5)) + Offset]);//設置資料
                    }
                    else
                    {
                        hero = hero.Clone();//克隆hero
                        hero.m_FilterFunc = Filter;//設置篩選方式
                        hero.SetHeroData(FilterList[((a * 6 + i % 6) / 5 * 20 + i / 6 * 5 + ((a * 6 + i % 6) % 5)) + Offset]);//設置資料
                    }
                    hero.Center = vec;//設置中心位置
                    hero.m_ClickFunc = HeroClick;//設置點擊事件
                    hero.m_PressFunc = HeroPress;//設置長按事件
                    hero.m_DragFunc = m_SelectHeroCommonList.Drag;//設置拖曳事件
                    hero.m_ReleaseFunc = m_SelectHeroCommonList.Release;//設置放開事件
                    hero.m_PressWaitTime = m_PressWaitTime;//設置長按時間
                    // The key is the FilterList index, so keys run from 0 with or without the
                    // cancel cell.
                    m_HeroList.Add(((a * 6 + i % 6) / 5 * 20 + i / 6 * 5 + ((a * 6 + i % 6) % 5)) + Offset, hero);
                }
                else if (((a * 6 + i % 6) / 5 * 20 + i / 6 * 5 + ((a * 6 + i % 6) % 5)) + Offset < GData.PlayerParams.GetALLHeroLimit() && ((a * 6 + i % 6) / 5 * 20 + i / 6 * 5 + ((a * 6 + i % 6) % 5)) + Offset >= 0)//如果會員上限大於英雄總數，用NULLHERO填滿
                {//一樣的判斷
                    // Cells below the roster limit but past the last hero get the empty-hero
                    // placeholder and only drag and release handlers, so they can scroll the list
                    // but not be picked.
                    if (nullhero == null)
                    {//依下列順序
                        nullhero = (Instantiate(NullHero) as GameObject).GetComponent<HeroSet>();
                        nullhero.transform.parent = m_SelectHeroCommonList.m_Grid;
                        nullhero.transform.localPosition = vec;
                    }
                    else
                    {
                        nullhero = nullhero.Clone();
                    }
                    nullhero.Center = vec;
                    nullhero.m_DragFunc = m_SelectHeroCommonList.Drag;
                    nullhero.m_ReleaseFunc = m_SelectHeroCommonList.Release;
                }
                else
                {
                    // Cells at or past the roster limit get the NotExpand placeholder, which also
                    // has only drag and release handlers.
                    if (notExpandHero == null)
                    {
                        notExpandHero = (Instantiate(NotExpandHero) as GameObject).GetComponent<HeroSet>();
                        notExpandHero.transform.parent = m_SelectHeroCommonList.m_Grid;
                        notExpandHero.transform.localPosition = vec;
                    }
                    else
                    {
                        notExpandHero = nullhero.Clone();
                    }
                    notExpandHero.Center = vec;
                    notExpandHero.m_DragFunc = m_SelectHeroCommonList.Drag;
                    notExpandHero.m_ReleaseFunc = m_SelectHeroCommonList.Release;
                }
            }
        }
        //put滿以後遍歷所有打上去的button，其實場景內在捲動時就會有button，相信那時的效能開銷更大
        //但是這邊遍歷只有hero找到的話會把button刪掉
        UIButtonOffset[] BtnOffsets = m_SelectHeroCommonList.m_Grid.GetComponentsInChildren<UIButtonOffset>(true);
        // Removes every UIButtonOffset component under the grid, including those inside inactive
        // children, once all cells exist.
        foreach (UIButtonOffset BtnOffset in BtnOffsets)
        {//這邊是有效能出問題的潛在可能性，因為最後的數量是用參數換算出來的。當然 button 跟 grid都可以子類別化此處便可移除。但其實也沒差，如果沒有多層級繼承的話。因為有 Static Batching 所以對於效能應沒有太大影響
            Destroy(BtnOffset);
        }
    }

    //關閉選擇視窗
    private void SelectHeroLeave(string pNextWnd)
    {
        // Same guard as Leave, for the select view.
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;
        StartCoroutine(SelectLeaveEffect(pNextWnd));
    }

    //回到主視窗
    private void SelectHeroBack()
    {
        // Returns to the team view through SelectLeaveEffect's "Back" case.
        SelectHeroLeave("Back");
    }

    //選擇的英雄被點到
    private void HeroClick(DB_HERO_DATA Hero, HeroSet NowHero)
    {
        // Locks until SelectHeroRespons or OnTimeout clears it, so a double tap posts only one
        // assignment.
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;
        // Asks the server to place this hero in slot m_NowPos of team m_NowTeam. Team and position
        // are cast to byte, which keeps them in 0 to 255.
        C2M_Team Data = new C2M_Team();
        Data.hero = Hero.uniqID;
        Data.team = (byte)m_NowTeam;
        Data.pos = (byte)m_NowPos;
        Data.IsCancel = false;
        NetworkTask.PostPacket(Data, this);
    }

    //取消編組被點到
    private void CancelHeroClick(DB_HERO_DATA Hero, HeroSet NowHero)
    {
        // The leader cannot be removed; a tap on the cancel cell for the leader is ignored without
        // taking the lock.
        if (Hero.uniqID != GData.PlayerParams.m_lLeader)//等於隊長的話不准點
        {
            if (m_MenuLock)
            {
                return;
            }
            m_MenuLock = true;
            C2M_Team Data = new C2M_Team();
            Data.hero = Hero.uniqID;
            Data.team = (byte)m_NowTeam;
            Data.pos = (byte)m_NowPos;
            Data.IsCancel = true;
            NetworkTask.PostPacket(Data, this);
        }
    }
    
    //內容正確後的回復
    public void SelectHeroRespons()
    {
        // Clears the lock first, then redraws only the team that was edited.
        m_MenuLock = false;
        m_Teams[m_NowTeam].SetData(m_NowTeam);//更新哪一個編隊又被選到
        // Position 1 of a team holds its leader. If that slot is filled and differs from the
        // current leader, the team index goes into PlayerPrefs under "Leader" and the leader id is
        // replaced.
        if (GData.PlayerParams.m_Team[M2C_Team.IndexOf(m_NowTeam, 1)] != 0 && GData.PlayerParams.m_lLeader != GData.PlayerParams.m_Team[M2C_Team.IndexOf(m_NowTeam, 1)])
        {   //當選擇到的編隊不為空時，隊長設定不等於1號位置時
            PlayerPrefs.SetInt("Leader", m_NowTeam);//重新設定編隊
            GData.PlayerParams.m_lLeader = GData.PlayerParams.m_Team[M2C_Team.IndexOf(m_NowTeam, 1)];
            m_HeroWndControl.m_MainScreenControll.SetLeaderIcon();
        }
        // The slide back to the team view runs last, after the lock is cleared, so SelectHeroLeave
        // is not rejected.
        SelectHeroBack();//回到編隊介面
    }

    //英雄長按
    private void HeroPress(DB_HERO_DATA Hero, HeroSet NowHero)
    {
        // Opens the detail view over the select grid and turns off the main camera while it is
        // shown.
        m_NowScene = Scene.DETAIL;
        m_NowHeroDetail = NowHero;
        // DetailClose turns the camera back on, so the two must stay paired.
        GData.m_CameraMain.gameObject.SetActive(false);
        m_HeroDetail.gameObject.SetActive(true);  //依顯示順序框框或指針終於要出來啦
        //更新
        m_HeroDetail.m_Close = DetailClose;
        m_HeroDetail.SetData(Hero);
        m_HeroDetail.StartTextRun();
    }

    //長按關閉指針
    private void DetailClose()
    {
        // Restores the SELECT scene and turns back on the event box of the pressed entry, if it
        // has one, so it responds to touch again.
        m_NowScene = Scene.SELECT;
        GData.m_CameraMain.gameObject.SetActive(true);
        m_NowHeroDetail.m_IsDetail = false;
        if (m_NowHeroDetail.m_EventBox != null)
        {
            m_NowHeroDetail.m_EventBox.enabled = true;
        }
    }

    //編隊長按
    private void MatePress(DB_HERO_DATA Hero, TeamSet NowTeam)
    {
        // Same as HeroPress but from a team page; it also gives the detail view a combine callback
        // that leads to Combine.
        m_NowScene = Scene.DETAIL;
        m_NowTeamDetail = NowTeam;
        GData.m_CameraMain.gameObject.SetActive(false);
        m_HeroDetail.gameObject.SetActive(true);
        //更新
        m_HeroDetail.m_Close = MateDetailClose;
        m_HeroDetail.SetData(Hero);
        m_HeroDetail.m_CombineHeroFunc = Combine;
        m_HeroDetail.StartTextRun();
    }

    //編隊的詳細指針關閉
    private void MateDetailClose()
    {
        // Releases the team's detail state and turns back on the event box of every hero
        // background on that team.
        m_NowScene = Scene.MAINMENU;
        GData.m_CameraMain.gameObject.SetActive(true);
        m_NowTeamDetail.m_IsDetail = false;
        m_NowTeamDetail.m_DetailLock = false;
        foreach (HeroSet hero in m_NowTeamDetail.m_HerosBG)
        {
            hero.m_EventBox.enabled = true;
        }
    }

    //編隊詳細按下合成，開啟合成視窗
    private void Combine(DB_HERO_DATA Hero)
    {
        // Closes the detail view first, then hides this whole object while the combine window is
        // open.
        m_HeroDetail.Back();
        m_NowScene = Scene.COMBINE;
        gameObject.SetActive(false);
        // The combine window is created once and then reused; it is parented next to this object,
        // not under it, so it stays visible after SetActive(false).
        if (m_HeroCombineControl == null)
        {
            m_HeroCombineControl = (Instantiate(Resources.Load("THSGUIEx/HeroWnd/02_HeroCombine")) as GameObject).GetComponent<HeroCombineControl>();
            m_HeroCombineControl.gameObject.transform.parent = transform.parent;
            m_HeroCombineControl.m_HeroOrganizeControl = this;
        }
        // CombineBack is how control returns to this view afterwards.
        m_HeroCombineControl.OrganizeOpen(Hero);
    }

    //英雄星數
    private void OrderOpen()
    {
        // Hooks the order panel so its updates refresh the grid through HeroUpdate, and its close
        // returns the scene to SELECT.
        m_Order.m_UpdateFunc = HeroUpdate;
        m_Order.m_CloseFunc = OrderClose;
        m_Order.SetButtonSprite();
        m_Order.gameObject.SetActive(true);
        m_NowScene = Scene.ORDER;
    }

    //英雄星數關閉
    private void OrderClose()
    {
        // Only the scene flag changes here; the order panel handles its own hiding.
        m_NowScene = Scene.SELECT;
    }

    //重新整理UI
    private void HeroUpdate()
    {
        //以下重整東西和上面一樣，資料不知道什麼時候會過來
        List<DB_HERO_DATA> AssistHeroList = new List<DB_HERO_DATA>();
        // Rebuilds the same ordered, filtered list as LoadHero so that indexes match the keys in
        // m_HeroList.
        List<DB_HERO_DATA> AllHero = GData.PlayerParams.GetHeroList();
        List<DB_HERO_DATA> NotInTeamHeroList = new List<DB_HERO_DATA>();
        foreach (DB_HERO_DATA Data in AllHero)
        {
            if (Data.GetTeamPos(m_NowTeam) > 0 || Data.IsExplore())
            {
                AssistHeroList.Add(Data);
            }
            else
            {
                NotInTeamHeroList.Add(Data);
            }
        }
        AssistHeroList.AddRange(NotInTeamHeroList);
        //重新遍歷一次隊伍內的英雄
        List<DB_HERO_DATA> FilterList = new List<DB_HERO_DATA>();
        foreach (DB_HERO_DATA Data in AssistHeroList)
        {
            if (Data.uniqID != GData.PlayerParams.m_Team[M2C_Team.IndexOf(m_NowTeam, m_NowPos)])
            {
                FilterList.Add(Data);
            }
        }

        // The refresh is skipped when the counts differ, because index i would no longer match the
        // same cell.
        if (FilterList.Count == m_HeroList.Count)//當顯示在選擇隊伍內英雄的列表數量等於登記在選擇隊伍內英雄數量
        {
            for (int i = 0; i < FilterList.Count; i++)//刷新資料
            {
                // Visible entries are redrawn fully with SetData; hidden ones only get their data
                // stored with SetHeroData, and LateUpdate redraws them when they scroll in.
                if (m_HeroList.Values[i].enabled)
                {
                    m_HeroList.Values[i].SetData(FilterList[i]);
                }
                else
                {
                    m_HeroList.Values[i].SetHeroData(FilterList[i]);
                }
            }
        }
    }

    //英雄如果不能進來的被篩選
    private bool Filter(DB_HERO_DATA HeroData, HeroSet Hero)
    {
        // Returns true with a message set on the entry when the hero cannot go into the chosen
        // slot. The checks run in order: already in this team, over the cost limit, then
        // exploring.
        uint Cost = m_Teams[m_NowTeam].m_NowCost;
        DB_HERO_DATA Data = null;
        if (GData.PlayerParams.m_Heros.TryGetValue(GData.PlayerParams.m_Team[M2C_Team.IndexOf(m_NowTeam, m_NowPos)], out Data))
        {
            // The hero being replaced no longer counts toward the cost. Example: team cost 20,
            // slot hero cost 5, candidate cost 12 and limit 25 give 12 + 15 = 27, which is over
            // the limit, so the candidate is marked.
            Cost -= Data.Cost;
        }
        if (HeroData.GetTeamPos(m_NowTeam) != 0)
        {
            Hero.m_MarkMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(498).pString;
            return true;
        }
        if (HeroData.Cost + Cost > GData.PlayerParams.CostLimit())
        {
            Hero.m_MarkMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(499).pString;
            return true;
        }
        if (HeroData.IsExplore())
        {
            Hero.m_MarkMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(479).pString;
            return true;
        }
        // Clears the text so that an entry reused for another hero does not keep an old mark.
        Hero.m_MarkMsg.text = string.Empty;
        return false;
    }

    //關係，選擇隊伍內的英雄關係
    private void Relation(List<uint> Heros)
    {
        // Stores the team's hero ids for LeaveEffect, which hands them to the relation window once
        // the slide finishes.
        m_Heros = Heros;
        Leave("Relation");
    }

    //封包timeout就解鎖
    private void OnTimeout()
    {
        // Frees the lock so the player can retry after a request gets no response.
        m_MenuLock = false;
    }

    //自動編隊按鈕被點到
    public void AutoOrganizeClick()
    {
        // Works on the team page currently showing in the list.
        int Team = m_CommonList.m_nNowPage;
        int Power = m_Teams[Team].m_nNowPower;
        // Runs only when the team's power is zero; otherwise it shows a message box and sends
        // nothing.
        if (Power != 0)
        {
            CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(271).pString, null, null);
            return;
        }
        // Builds up to four members from heroes that are neither organized nor exploring, taken in
        // the order GetHeroPowerList returns them.
        C2M_Teams Data = new C2M_Teams();
        //新版自動編隊不刪掉隊員
        List<DB_HERO_DATA> PowerList = GData.PlayerParams.GetHeroPowerList();
        List<DB_HERO_DATA> IruleList = new List<DB_HERO_DATA>();
        List<DB_HERO_DATA> OrganizeList = new List<DB_HERO_DATA>();
        foreach (DB_HERO_DATA Hero in PowerList)
        {
            if (Hero.IsOrganize() || Hero.IsExplore())
            {
                continue;
            }
            IruleList.Add(Hero);
        }

        // A hero whose cost would exceed the level's limit is skipped and the next one is tried.
        // Example: limit 30 and costs 12, 10, 15, 8 take 12, 10 and 8, for a total of 30.
        uint Cost = 0;
        foreach (DB_HERO_DATA Hero in IruleList)
        {
            if (OrganizeList.Count >= 4)
            {
                break;
            }
            if (Hero.Cost + Cost > _EXPDATA_.g_CostLimit.GetExp(GData.PlayerParams.m_cLevel))
            {
                continue;
            }
            Cost += Hero.Cost;
            OrganizeList.Add(Hero);
        }
        // Chosen heroes fill positions 1, 2, 3, 4 in the order picked, so the first one lands in
        // the leader position.
        int Pos = 1;
        List<long> HerosList = new List<long>();
        List<byte> PosList = new List<byte>();
        foreach (DB_HERO_DATA Hero in OrganizeList)
        {
            HerosList.Add(Hero.uniqID);
            PosList.Add((byte)Pos);
            Pos++;
        }
        Data.heros = HerosList.ToArray();
        Data.team = (byte)Team;
        Data.poses = PosList.ToArray();
        Data.IsCancel = false;
        // Unlike the single pick, this does not set m_MenuLock; SelectAutoHeroRespons handles the
        // reply.
        NetworkTask.PostPacket(Data, this);
    }

    //接到確定訊息後
    public void SelectAutoHeroRespons()
    {
        // Uses the page showing now, so the page should not change between the request and this
        // response.
        int Team = m_CommonList.m_nNowPage;
        m_MenuLock = false;
        m_Teams[Team].SetData(Team);
        // Same leader rule as SelectHeroRespons, applied to the auto-filled team.
        if ((GData.PlayerParams.m_Team[M2C_Team.IndexOf(Team, 1)] != 0) && (GData.PlayerParams.m_lLeader != GData.PlayerParams.m_Team[M2C_Team.IndexOf(Team, 1)]))
        {
            PlayerPrefs.SetInt("Leader", Team);
            GData.PlayerParams.m_lLeader = GData.PlayerParams.m_Team[M2C_Team.IndexOf(Team, 1)];
            m_HeroWndControl.m_MainScreenControll.SetLeaderIcon();
        }
        // Slides the select view out only if it is open; from the team view nothing else moves.
        if (m_NowScene == Scene.SELECT)
        {
            SelectHeroBack();
        }
    }

    #endregion

    #region Effect
    //编队滑出畫面
    IEnumerator OpenEffect()
    {
        // Slide-in: the offset shrinks from the full 750 to 0 as fFactor goes from 0 to 1.
        // Example: halfway through, the title sits 375 left of its start.
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        Vector3 MenuMoveDis = new Vector3(750, 0, 0);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_HeroOrganizeTitle.transform.position = m_TitleStartPos + TitleMoveDis * (1 - fFactor);
            m_CommonList.gameObject.transform.position = m_MenuStartPos + MenuMoveDis * (1 - fFactor);
            yield return new WaitForEndOfFrame();
        }

        // The loop can end short of fFactor 1, so the end positions are set exactly here.
        m_HeroOrganizeTitle.transform.position = m_TitleStartPos;
        m_CommonList.gameObject.transform.position = m_MenuStartPos;
        yield break;
    }

    //编队画面被搞走
    IEnumerator LeaveEffect(string pNextWnd)
    {
        // Slide-out, the reverse of OpenEffect: the offset grows from 0 to 750.
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        Vector3 MenuMoveDis = new Vector3(750, 0, 0);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_HeroOrganizeTitle.transform.position = m_TitleStartPos + TitleMoveDis * (fFactor);
            m_CommonList.gameObject.transform.position = m_MenuStartPos + MenuMoveDis * (fFactor);
            yield return new WaitForEndOfFrame();
        }

        // Snaps to the fully off-screen position before Resume moves the objects back and hides
        // them.
        m_HeroOrganizeTitle.transform.position = m_TitleStartPos + TitleMoveDis;
        m_CommonList.gameObject.transform.position = m_MenuStartPos + MenuMoveDis;

        Resume();

        // The lock is cleared before dispatch so the next view can start its own leave.
        m_MenuLock = false;
        switch (pNextWnd)
        {
            // Returns to the hero window and destroys this controller's object.
            case "Back":
                m_HeroWndControl.Open();
                Destroy(this.gameObject);
                break;
            case "Select":
                SelectHeroOpen();
                break;
            // The relation window is created once as a child of this object and opened with the
            // ids stored by Relation.
            case "Relation":
                m_NowScene = Scene.RELATION;
                if (m_RelationControl == null)
                {
                    m_RelationControl = (Instantiate(Resources.Load("THSGUIEx/HeroWnd/RelationWnd")) as GameObject).GetComponent<RelationControl>();
                    m_RelationControl.transform.parent = transform;
                    m_RelationControl.m_HeroOrganizeControl = this;
                }
                m_RelationControl.Open(m_Heros);
                break;
            // Any other name is passed to LoadNextWnd, and the whole hero window object is
            // destroyed.
            default:
                m_HeroWndControl.m_MainScreenControll.LoadNextWnd(pNextWnd);
                Destroy(m_HeroWndControl.gameObject);
                break;
        }
        yield break;
    }

    //选择畫面演出
    IEnumerator SelectOpenEffect()
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        Vector3 MenuMoveDis = new Vector3(750, 0, 0);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            //设置时间差来演出
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            // Same slide-in as OpenEffect, applied to the select title and grid.
            m_SelectHeroTitle.transform.position = m_SelectHeroTitleStartPos + TitleMoveDis * (1 - fFactor);
            m_SelectHeroCommonList.gameObject.transform.position = m_SelectHeroMenuStartPos + MenuMoveDis * (1 - fFactor);
            yield return new WaitForEndOfFrame();
        }

        m_SelectHeroTitle.transform.position = m_SelectHeroTitleStartPos;
        m_SelectHeroCommonList.gameObject.transform.position = m_SelectHeroMenuStartPos;
        yield break;
    }

    //选择畫面被搞走
    IEnumerator SelectLeaveEffect(string pNextWnd)
    {
        // Slide-out of the select view, mirroring LeaveEffect.
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        Vector3 MenuMoveDis = new Vector3(750, 0, 0);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            //設置時間差來做UI動畫
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_SelectHeroTitle.transform.position = m_SelectHeroTitleStartPos + TitleMoveDis * (fFactor);
            m_SelectHeroCommonList.gameObject.transform.position = m_SelectHeroMenuStartPos + MenuMoveDis * (fFactor);
            yield return new WaitForEndOfFrame();
        }

        m_SelectHeroTitle.transform.position = m_SelectHeroTitleStartPos + TitleMoveDis;
        m_SelectHeroCommonList.gameObject.transform.position = m_SelectHeroMenuStartPos + MenuMoveDis;

        // Puts the select objects back at rest and hides them, so SelectHeroInit records correct
        // positions next time.
        SelectHeroResume();

        m_MenuLock = false;
        switch (pNextWnd)
        {
            // Back re-runs Init and OpenEffect on the team view without reloading the team pages.
            case "Back":
                m_NowScene = Scene.MAINMENU;
                Init();
                StartCoroutine(OpenEffect());
                break;
            // Any other name leaves the hero window entirely, as in LeaveEffect.
            default:
                m_HeroWndControl.m_MainScreenControll.LoadNextWnd(pNextWnd);
                Destroy(m_HeroWndControl.gameObject);
                break;
        }
        yield break;
    }
    #endregion
}
