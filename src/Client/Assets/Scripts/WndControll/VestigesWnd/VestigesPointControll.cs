/*
 * A stage-select screen for one map: it lists the map's points, or the awards of one kind when
 * m_Type is 1, and sends a point press through energy and bag checks to a mate request whose
 * answer opens the mate selection. m_NowScene routes input. Only MAIN takes taps. TIP is set while
 * a notice is up, and OnTipClose puts MAIN back. The other scenes hand ChangeScene and TouchBack
 * to the sub-window that is open. Leave and the world boss pages hide the title and menu, and Open
 * shows them again. Network answers (mate, award, boss updates) call back in to rebuild the list
 * or the boss panel.
 */
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 遺跡マップの関卡選択画面 (VES_POINT)
/// </summary>
public class VestigesPointControll : UIBase<VestigesPointControll>
{
    /// <summary>
    /// Which page takes input; TIP has no case in ChangeScene or TouchBack, so both do nothing
    /// while a notice is up.
    /// </summary>
    public enum Scene
    {
        MAIN = 0,
        TIP,
        SELECT_MATE,
        WORLDBOSS_RANK,
        WORLDBOSS_AWARD,
    }

    public GameObject m_PointTitle;
    public GameObject m_PointMenu;
    public UIGrid m_PointGrid;
    public UILabel m_PointLabel;
    public GameObject m_WorldBossAward;                         // Boss奖励 (button: WorldBossAwardOpen)

    [HideInInspector]
    public VestigesMapControll m_VestigesMapControll;
    [HideInInspector]
    public MateSelectControl m_MateSelectControl;
    [HideInInspector]
    public WorldBossSet m_WorldBossSet;                         // 世界BOSS主界面
    [HideInInspector]
    public WorldBossRankControl m_WorldBossRankControl;         // 世界BOSS排行榜
    [HideInInspector]
    public WorldBossAwardControl m_WorldBossAwardControl;       // 世界BOSS奖励展示

    /// <summary>
    /// Checked by every tap handler: SelectPoint, SaveAward and the world boss pages act only in
    /// MAIN.
    /// </summary>
    public Scene m_NowScene = Scene.MAIN;

    // ギルドボス戦のとき選択中のボス
    public DB_GUILDBOSS_DATA CurrentGuildBoss = null;
    /// <summary>
    /// The map id set when the window is created under GuildControll; its points are listed only
    /// when GuildControll's CurrentDBBossList has them.
    /// </summary>
    const uint GUILDBOSS_MAP = 6000;

    /// <summary>
    /// 1 makes RefreshClear list the awards of kind m_MapID instead of points; 1001 with map 4000
    /// shows the world boss panel.
    /// </summary>
    private uint m_Type;
    private uint m_MapID;
    /// <summary>
    /// The point pressed last, kept until the mate answer comes so Leave("Mate") can pass it on.
    /// </summary>
    private uint m_PointID;
    private List<MonoBehaviour> m_Points = new List<MonoBehaviour>();   // the points (PointSet), or on the award page the awards (AwardSet)
    private bool m_WorldBossRankIsLast;                         // the ranking asked for is the last (ended) world boss's

    /// <summary>
    /// Returns null if the prefab does not load. Under GuildControll only m_MapID is set, so m_Type
    /// stays 0 and the point list is built.
    /// </summary>
    public static VestigesPointControll Create(Transform parentTransform)
    {
        GameObject pObj = Create(parentTransform, "THSGUIEx/VestigesWnd/", "VES_POINT");
        if (pObj == null)
            return null;
        m_Self = pObj.GetComponent<VestigesPointControll>();
        pObj.SetActive(true);
        if (UIBase<GuildControll>.Self != null && parentTransform == UIBase<GuildControll>.Self.transform)
            m_Self.m_MapID = GUILDBOSS_MAP;                     // GuildBattleWnd: the guild's open bosses
        m_Self.Open();
        return m_Self;
    }

    void Awake()
    {
        // m_Self is also set here, so an instance made without Create is still found.
        m_Self = this;
    }

    void OnDestroy()
    {
        // Cleared only when it is still this one, so destroying an old window does not clear a
        // newer one.
        if (m_Self == this)
            m_Self = null;
    }

    public void Open(uint Type, uint MapID)
    {
        // Both are set before Open, because RefreshClear and WorldBossOpen read them.
        m_Type = Type;
        m_MapID = MapID;
        Open();
    }

    public void Open()
    {
        // Back to the list page: Open runs after a battle and after the map window returns, when
        // Leave or a boss page had hidden the title and menu.
        m_NowScene = Scene.MAIN;
        gameObject.SetActive(true);
        m_PointTitle.SetActive(true);
        m_PointMenu.SetActive(true);
        RefreshClear();
        WorldBossOpen();
    }

    // 関卡一覧を作り直す (このマップの関卡のうち、最遠の通過点の uOpen まで: VestigesItemTest.SetData の規則)
    public void RefreshClear()
    {
        // Old entries are destroyed first and the list is emptied at once, so the new entries
        // never mix with them and their numbering starts again at Point00.
        foreach (MonoBehaviour set in m_Points)
            Destroy(set.gameObject);
        m_Points.Clear();
        if (m_Type == 1)
        {
            // An award page uses m_MapID as the award kind, not as a map.
            LoadAwards();
            return;
        }

        _VESTIGESDATA_ map = _GAMEDATA_<uint, _VESTIGESDATA_>.GetData(m_MapID);
        // An unknown map leaves an empty list, since the old entries are already gone, and the
        // label unchanged.
        if (map == null)
            return;
        m_PointLabel.text = map.pName;
        // Walks the whole point table in index order, so the list keeps the table's order and
        // keeps only the points of this group.
        for (int i = 0; i < _GAMEDATA_<uint, _POINTDATA_>.GetMaxCount(); i++)
        {
            _POINTDATA_ point = _GAMEDATA_<uint, _POINTDATA_>.GetByIndex(i);
            if (point.uGroup != m_MapID)
                continue;
            // the furthest point cleared, under the key that PlayerParams.LoadMapData gives it (the main story's points under 1001 share 101)
            uint head;
            // E.g. point 1005 of group 1002 looks up key 1002, and point 500 looks up 101. If the
            // head found has uOpen 1007, points from 1008 are hidden. With no entry, or uOpen 0,
            // the point shows.
            if (GData.PlayerParams.m_Map.TryGetValue(point.id >= 1001 ? point.uGroup : 101, out head))
            {
                _POINTDATA_ PointHead = _GAMEDATA_<uint, _POINTDATA_>.GetData(head);
                if (PointHead != null && PointHead.uOpen != 0 && point.id > PointHead.uOpen)
                    continue;
            }
            // the guild boss map lists the bosses its guild has opened, won or not
            if (m_MapID == GUILDBOSS_MAP && (UIBase<GuildControll>.Self == null || !UIBase<GuildControll>.Self.CurrentDBBossList.ContainsKey(point.id)))
                continue;
            PointSet set = NGUITools.AddChild(m_PointGrid.gameObject, Resources.Load("THSGUIEx/VestigesWnd/VestigesPoint") as GameObject).GetComponent<PointSet>();
            set.name = string.Format("Point{0:D2}", m_Points.Count);
            set.SetData(point.id);
            // A click on the entry comes back to SelectPoint with its point id.
            set.m_ClickFunc = SelectPoint;
            m_Points.Add(set);
        }
        // Lays out the children just added.
        m_PointGrid.Reposition();
    }

    // 奖励: the awards of one kind (m_MapID: the kind that MapSet.SetAwardData hands on), each taken on its own
    void LoadAwards()
    {
        // Kind 22 takes string 1501, and any other kind takes 1501 plus the kind, e.g. kind 3
        // takes 1504.
        m_PointLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(m_MapID == 22 ? 1501u : 1501u + m_MapID).pString;
        foreach (_AWARDDATA_ award in GData.PlayerParams.GetShowAwardByFinType((byte)m_MapID))
        {
            AwardSet set = NGUITools.AddChild(m_PointGrid.gameObject, Resources.Load("THSGUIEx/VestigesWnd/Award") as GameObject).GetComponent<AwardSet>();
            set.SetData(award.id);
            // Each award is taken on its own through SaveAward with its id.
            set.m_ClickFunc = SaveAward;
            m_Points.Add(set);
        }
        m_PointGrid.Reposition();
    }

    void SaveAward(uint AwardID)
    {
        // Ignored while a notice or sub-window is up.
        if (m_NowScene != Scene.MAIN)
            return;
        C2M_SaveAward Protocol = new C2M_SaveAward();
        Protocol.uAwardID = AwardID;
        // Sends the award id with the WAIT status; the answer's gains are shown by
        // SaveAwardRespose.
        Protocol.cType = (byte)DB_ACTIVITYAWARD_DATA.STATUS.WAIT;
        TELRELIN.NetworkTasks.NetworkTask.PostPacket(Protocol, this);
    }

    // 関卡を押した：助っ人を要求
    void SelectPoint(uint PointID)
    {
        // Taps during a notice or a sub-window do nothing, so only one request or notice is out at
        // a time.
        if (m_NowScene != Scene.MAIN)
            return;
        _POINTDATA_ point = _GAMEDATA_<uint, _POINTDATA_>.GetData(PointID);
        if (point == null)
            return;
        // 体力不足: offer to refill it with points when they suffice, else just say so
        if (point.nAp < GData.PlayerParams.GetEnergyLimit() && point.nAp > GData.PlayerParams.GetEnergy() && GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() >= _PRICEDATA_.GetEnergyResume(GData.PlayerParams.m_uBuyEnergyTimes))
        {
            // E.g. energy 5 of a limit of 50 and a point needing 10: since 10 < 50 and 10 > 5, a
            // refill can help. If the points plus free points cover the price for the current buy
            // count, string 334 asks yes or no, and yes goes to EnergyResume.
            m_NowScene = Scene.TIP;
            string Tip = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(334).pString, _PRICEDATA_.GetEnergyResume(GData.PlayerParams.m_uBuyEnergyTimes), GData.PlayerParams.GetEnergyResumeTimesLimit());
            CommonAskWnd.CreateCommonYesNoWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, Tip, EnergyResume, OnTipClose);
            return;
        }
        // Short of energy, but a refill cannot reach the cost (the cost is at or above the limit)
        // or the points do not cover it: a plain notice (string 141), and both buttons just close
        // it.
        if (point.nAp > GData.PlayerParams.GetEnergy())
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(141).pString, OnTipClose, OnTipClose);
            return;
        }
        // 背包已满: the battle's drops would not fit
        if (GData.PlayerParams.IsHeroFull())
        {
            m_NowScene = Scene.TIP;
            // The number shown is the hero count minus the limit, e.g. 105 heroes with a limit of
            // 100 shows "5".
            string Tip = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2507).pString, (GData.PlayerParams.m_Heros.Count - GData.PlayerParams.GetALLHeroLimit()).ToString());
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, Tip, OnTipClose, OnTipClose);
            return;
        }
        if (GData.PlayerParams.IsItemFull())
        {
            m_NowScene = Scene.TIP;
            // The same for items, with string 2508 and the item count over its limit.
            string Tip = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2508).pString, (GData.PlayerParams.GetItemList().Count - GData.PlayerParams.GetALLItemLimit()).ToString());
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, Tip, OnTipClose, OnTipClose);
            return;
        }
        // Stored before the request, because RequesetMateResponse calls Leave("Mate"), which
        // passes it on.
        m_PointID = PointID;
        // Reset on every press, so a world boss or a plain point does not keep the last guild
        // boss; on the guild map TryGetValue fills it, or leaves null if the point has no boss.
        CurrentGuildBoss = null;
        if (m_MapID == GUILDBOSS_MAP && UIBase<GuildControll>.Self != null)
            UIBase<GuildControll>.Self.CurrentDBBossList.TryGetValue(PointID, out CurrentGuildBoss);
        // Answered in RequesetMateResponse.
        TELRELIN.NetworkTasks.NetworkTask.PostPacket(new C2M_RequestMate(), this);
    }

    /// <summary>
    /// Shared by both buttons of every notice here: it lets the list take taps again.
    /// </summary>
    bool OnTipClose()
    {
        m_NowScene = Scene.MAIN;
        return true;
    }

    // 体力兑换请求 (answered by M2C_UpdatePoint / the player's energy)
    bool EnergyResume()
    {
        // The point is not pressed again for the player; once the energy is back, they tap it
        // again.
        m_NowScene = Scene.MAIN;
        TELRELIN.NetworkTasks.NetworkTask.PostPacket(new C2M_EnergyResume(), this);
        return true;
    }

    public void ChangeScene(string NextWnd)
    {
        // Passes the request to the open sub-window, or leaves when the list itself is shown.
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave(NextWnd);
                break;
            case Scene.SELECT_MATE:
                m_MateSelectControl.ChangeScene(NextWnd);
                break;
            case Scene.WORLDBOSS_RANK:
                m_WorldBossRankControl.ChangeScene(NextWnd);
                break;
            case Scene.WORLDBOSS_AWARD:
                m_WorldBossAwardControl.ChangeScene(NextWnd);
                break;
        }
    }

    public void TouchBack()
    {
        // The back key follows the same routing, with "Back" for the list page.
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave("Back");
                break;
            case Scene.SELECT_MATE:
                m_MateSelectControl.TouchBack();
                break;
            case Scene.WORLDBOSS_RANK:
                m_WorldBossRankControl.TouchBack();
                break;
            case Scene.WORLDBOSS_AWARD:
                m_WorldBossAwardControl.TouchBack();
                break;
        }
    }

    void Leave(string NextWnd)
    {
        // Hidden for each target: the mate page covers the list, and the other targets destroy
        // this window.
        m_PointTitle.SetActive(false);
        m_PointMenu.SetActive(false);
        switch (NextWnd)
        {
            case "Mate":
                m_NowScene = Scene.SELECT_MATE;
                // The mate window is made once under the same parent and reused; BattleStart drops
                // it, so the next one is new.
                if (m_MateSelectControl == null)
                {
                    m_MateSelectControl = (Instantiate(Resources.Load("THSGUIEx/VestigesWnd/VES_SELECT_MATE")) as GameObject).GetComponent<MateSelectControl>();
                    m_MateSelectControl.transform.parent = transform.parent;
                    m_MateSelectControl.m_VestigesPointControll = this;
                }
                m_MateSelectControl.Open(m_MapID, m_PointID);
                break;
            case "Back":
                // With a map window the player goes back to its MAIN page. Opened from the guild,
                // the boss list is asked for again, then this window is destroyed.
                if (m_VestigesMapControll != null)
                {
                    m_VestigesMapControll.m_NowScene = VestigesMapControll.Scene.MAIN;
                    m_VestigesMapControll.Open();
                }
                else if (m_MapID == GUILDBOSS_MAP && UIBase<GuildControll>.Self != null)
                    UIBase<GuildControll>.Self.RequestGuildBossList();  // back to GuildBattleWnd
                Destroy(gameObject);
                break;
            default:
                // Any other target leaves both this window and its map window.
                ChangeSceneDestory(NextWnd);
                break;
        }
    }

    public void ChangeSceneDestory(string NextWnd)
    {
        // The map window changes scene too, so it is not left behind this destroyed window.
        if (m_VestigesMapControll != null)
            m_VestigesMapControll.ChangeSceneDestory(NextWnd);
        Destroy(gameObject);
    }

    public void BattleStart()
    {
        // The mate window hears of the battle first, then the reference is dropped.
        if (m_MateSelectControl != null)
            m_MateSelectControl.BattleStart();
        m_MateSelectControl = null;
        Open();                                                 // under the battle, as VestigesItemTest.BattleStart: there when it ends, won or not
    }

    public void BattleOver(M2C_BattleResult Protocol)
    {
        // Open rebuilds the list, so points reached in the battle show.
        Open();
    }

    public void FirstOverCheck(uint PointID)
    {
        RefreshClear();
    }

    public void UpdateAwards()
    {
        RefreshClear();
    }

    public void RequesetMateResponse(M2C_RequestMate Protocol)
    {
        // The helper candidates from the answer are stored before the mate page opens and reads
        // them.
        GData.PlayerParams.SetStanger(Protocol);
        Leave("Mate");
    }

    // what the award gave, as IabActivityControll tells it (MainTask has already dropped it, and its SetNewAwardIcon has
    // rebuilt the list and the counts through VestigesMapControll.UpdateAwards)
    public void SaveAwardRespose(M2C_SaveAward Protocol)
    {
        // One line per gain above zero (strings 191-195); each item and hero gives a line with its
        // name through string 196.
        List<string> Tip = new List<string>();
        if (Protocol.Reputation > 0)
            Tip.Add(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(191).pString, Protocol.Reputation));
        if (Protocol.Money > 0)
            Tip.Add(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(192).pString, Protocol.Money));
        if (Protocol.FreePoint > 0)
            Tip.Add(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(193).pString, Protocol.FreePoint));
        if (Protocol.AP > 0)
            Tip.Add(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(194).pString, Protocol.AP));
        if (Protocol.Exp > 0)
            Tip.Add(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(195).pString, Protocol.Exp));
        Tip.AddRange(Protocol.Item.Select(x => string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(196).pString, x.ItemData.pName)));
        Tip.AddRange(Protocol.Hero.Select(x => string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(196).pString, x.HeroData.pName)));
        // Each hero id not yet in m_HeroBookList gets one book entry, so a hero given twice is
        // added once.
        foreach (DB_HERO_DATA Hero in Protocol.Hero)
        {
            if (!GData.PlayerParams.m_HeroBookList.ContainsKey(Hero.heroID))
                GData.PlayerParams.m_HeroBookList.Add(Hero.heroID, DB_HEROBOOK_DATA.CreateHeroBook(Hero.heroID));
        }
        // TIP until the notice closes; with no gains, the text is empty.
        m_NowScene = Scene.TIP;
        CommonAskWnd.CreateCommonAskWnd(string.Empty, string.Join("\n", Tip), OnTipClose, OnTipClose);
    }

    public void UpdateGuildBossRecordResponse()
    {
        // Rebuilds the list from the new guild boss records and refreshes the boss panel.
        RefreshClear();
        WorldBossOpen();
    }

    // M2C_UpdateWorldBoss: the boss panel shows the new score and challenges
    public void UpdateDataResponse()
    {
        RefreshClear();
        WorldBossOpen();
    }

    // 世界BOSS: on the world boss map (activity map 4000) the boss panel and its award button show; on the guild boss map
    // the same panel shows the player's record of the boss chosen last (or of the first open one)
    void WorldBossOpen()
    {
        // World boss only with m_Type 1001 on map 4000; guild boss only while GuildControll
        // exists. The award button needs a running world boss.
        bool IsWorldBossMap = m_Type == 1001 && m_MapID == 4000;
        bool IsGuildBossMap = m_MapID == GUILDBOSS_MAP && UIBase<GuildControll>.Self != null;
        if (m_WorldBossAward != null)
            m_WorldBossAward.SetActive(IsWorldBossMap && GData.PlayerParams.GetWorldBoss() != null);
        if (!IsWorldBossMap && !IsGuildBossMap)
        {
            if (m_WorldBossSet != null)
                m_WorldBossSet.gameObject.SetActive(false);
            return;
        }
        // Made once, under m_PointMenu, so it hides and shows with the menu; its four callbacks
        // are set only then.
        if (m_WorldBossSet == null)
        {
            m_WorldBossSet = NGUITools.AddChild(m_PointMenu, Resources.Load("THSGUIEx/VestigesWnd/WorldBoss") as GameObject).GetComponent<WorldBossSet>();
            m_WorldBossSet.m_UpdateFunc = WorldBossUpdate;
            m_WorldBossSet.m_AttackFunc = WorldBossAttack;
            m_WorldBossSet.m_RankFunc = WorldBossRankOpen;
            m_WorldBossSet.m_AttacGuildBossFunc = GuildBossAttack;
        }
        m_WorldBossSet.gameObject.SetActive(true);
        if (IsGuildBossMap)
            m_WorldBossSet.SetGuildBoss(CurrentGuildBoss ?? UIBase<GuildControll>.Self.CurrentDBBossList.Values.FirstOrDefault());
        else
            m_WorldBossSet.SetData();
    }

    void WorldBossUpdate()
    {
        WorldBossOpen();
    }

    // 挑战公会BOSS: the boss's point, through the mate selection like any point
    void GuildBossAttack(DB_GUILDBOSS_DATA guildBoss, DB_GUILDBOSS_RECORD_DATA guildBossRecord)
    {
        // The boss's uXmlID is the point id, so the same checks and mate request apply.
        if (guildBoss != null)
            SelectPoint(guildBoss.uXmlID);
    }

    // 挑战世界BOSS: its point, through the mate selection like any point
    void WorldBossAttack(DB_ACTIVITY_DATA WorldBoss)
    {
        if (WorldBoss == null)
            return;
        // The activity's target is the boss's point id.
        SelectPoint(WorldBoss.target);
    }

    // 排行榜: asks for the ranking, opened by WorldBossRank when it comes
    void WorldBossRankOpen(DB_ACTIVITY_DATA WorldBoss)
    {
        if (m_NowScene != Scene.MAIN)
            return;
        // A null boss means the ranking of the last ended boss; the flag waits here until
        // WorldBossRank opens the page.
        m_WorldBossRankIsLast = WorldBoss == null;
        TELRELIN.NetworkTasks.NetworkTask.PostPacket(new C2M_GetWorldBossRank());
    }

    public void WorldBossRank()
    {
        // If a notice or page opened before the ranking came back, the answer is dropped.
        if (m_NowScene != Scene.MAIN)
            return;
        m_NowScene = Scene.WORLDBOSS_RANK;
        m_PointTitle.SetActive(false);
        m_PointMenu.SetActive(false);
        if (m_WorldBossRankControl == null)
        {
            m_WorldBossRankControl = (Instantiate(Resources.Load("THSGUIEx/VestigesWnd/VES_WORLDBOSS_RANK")) as GameObject).GetComponent<WorldBossRankControl>();
            m_WorldBossRankControl.transform.parent = transform.parent;
            m_WorldBossRankControl.m_VestigesPointControll = this;
        }
        // The rank window is made once and reopened with the flag set by WorldBossRankOpen.
        m_WorldBossRankControl.Open(m_WorldBossRankIsLast);
    }

    // 奖励一览 (m_WorldBossAward pressed)
    public void WorldBossAwardOpen()
    {
        // Only from the list page; the award window is made once and reused like the rank window.
        if (m_NowScene != Scene.MAIN)
            return;
        m_NowScene = Scene.WORLDBOSS_AWARD;
        m_PointTitle.SetActive(false);
        m_PointMenu.SetActive(false);
        if (m_WorldBossAwardControl == null)
        {
            m_WorldBossAwardControl = (Instantiate(Resources.Load("THSGUIEx/VestigesWnd/VES_WORLDBOSS_AWARD")) as GameObject).GetComponent<WorldBossAwardControl>();
            m_WorldBossAwardControl.transform.parent = transform.parent;
            m_WorldBossAwardControl.m_VestigesPointControll = this;
        }
        m_WorldBossAwardControl.Open();
    }

    public void WorldBossResumeResponse()
    {
        // Refreshes the panel's data only if the panel has been made; the list is not rebuilt.
        if (m_WorldBossSet != null)
            m_WorldBossSet.SetData();
    }
}
