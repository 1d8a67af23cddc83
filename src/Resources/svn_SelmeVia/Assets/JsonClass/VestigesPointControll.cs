using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 遺跡マップの関卡選択画面 (VES_POINT)
/// </summary>
public class VestigesPointControll : UIBase<VestigesPointControll>
{
    public enum Scene
    {
        MAIN = 0,
        TIP,
        SELECT_MATE,
    }

    public GameObject m_PointTitle;
    public GameObject m_PointMenu;
    public UIGrid m_PointGrid;
    public UILabel m_PointLabel;

    [HideInInspector]
    public VestigesMapControll m_VestigesMapControll;
    [HideInInspector]
    public MateSelectControl m_MateSelectControl;

    public Scene m_NowScene = Scene.MAIN;

    // ギルドボス戦のとき選択中のボス
    public DB_GUILDBOSS_DATA CurrentGuildBoss = null;

    private uint m_Type;
    private uint m_MapID;
    private uint m_PointID;
    private List<PointSet> m_Points = new List<PointSet>();

    public static VestigesPointControll Create(Transform parentTransform)
    {
        GameObject pObj = Create(parentTransform, "THSGUIEx/VestigesWnd/", "VES_POINT");
        if (pObj == null)
            return null;
        m_Self = pObj.GetComponent<VestigesPointControll>();
        pObj.SetActive(true);
        m_Self.Open();
        return m_Self;
    }

    void Awake()
    {
        m_Self = this;
    }

    void OnDestroy()
    {
        if (m_Self == this)
            m_Self = null;
    }

    public void Open(uint Type, uint MapID)
    {
        m_Type = Type;
        m_MapID = MapID;
        Open();
    }

    public void Open()
    {
        m_NowScene = Scene.MAIN;
        gameObject.SetActive(true);
        m_PointTitle.SetActive(true);
        m_PointMenu.SetActive(true);
        RefreshClear();
    }

    // 関卡一覧を作り直す (このマップの関卡のうち、進度まで)
    public void RefreshClear()
    {
        foreach (PointSet set in m_Points)
            Destroy(set.gameObject);
        m_Points.Clear();

        _VESTIGESDATA_ map = _GAMEDATA_<uint, _VESTIGESDATA_>.GetData(m_MapID);
        if (map == null)
            return;
        m_PointLabel.text = map.pName;
        uint progress = GData.PlayerParams.m_Map.ContainsKey(m_MapID) ? GData.PlayerParams.m_Map[m_MapID] : 0;
        for (int i = 0; i < _GAMEDATA_<uint, _POINTDATA_>.GetMaxCount(); i++)
        {
            _POINTDATA_ point = _GAMEDATA_<uint, _POINTDATA_>.GetByIndex(i);
            if (point.uGroup != m_MapID || (progress != 0 && point.id > progress))
                continue;
            PointSet set = NGUITools.AddChild(m_PointGrid.gameObject, Resources.Load("THSGUIEx/VestigesWnd/VestigesPoint") as GameObject).GetComponent<PointSet>();
            set.name = string.Format("Point{0:D2}", m_Points.Count);
            set.SetData(point.id);
            set.m_ClickFunc = SelectPoint;
            m_Points.Add(set);
        }
        m_PointGrid.Reposition();
    }

    // 関卡を押した：助っ人を要求
    void SelectPoint(uint PointID)
    {
        if (m_NowScene != Scene.MAIN)
            return;
        _POINTDATA_ point = _GAMEDATA_<uint, _POINTDATA_>.GetData(PointID);
        if (point == null)
            return;
        if (point.nAp > GData.PlayerParams.GetEnergy())
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(141).pString, OnTipClose, OnTipClose);
            return;
        }
        m_PointID = PointID;
        TELRELIN.NetworkTasks.NetworkTask.PostPacket(new C2M_RequestMate(), this);
    }

    bool OnTipClose()
    {
        m_NowScene = Scene.MAIN;
        return true;
    }

    public void ChangeScene(string NextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave(NextWnd);
                break;
            case Scene.SELECT_MATE:
                m_MateSelectControl.ChangeScene(NextWnd);
                break;
        }
    }

    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave("Back");
                break;
            case Scene.SELECT_MATE:
                m_MateSelectControl.TouchBack();
                break;
        }
    }

    void Leave(string NextWnd)
    {
        m_PointTitle.SetActive(false);
        m_PointMenu.SetActive(false);
        switch (NextWnd)
        {
            case "Mate":
                m_NowScene = Scene.SELECT_MATE;
                if (m_MateSelectControl == null)
                {
                    m_MateSelectControl = (Instantiate(Resources.Load("THSGUIEx/VestigesWnd/VES_SELECT_MATE")) as GameObject).GetComponent<MateSelectControl>();
                    m_MateSelectControl.transform.parent = transform.parent;
                    m_MateSelectControl.m_VestigesPointControll = this;
                }
                m_MateSelectControl.Open(m_MapID, m_PointID);
                break;
            case "Back":
                if (m_VestigesMapControll != null)
                {
                    m_VestigesMapControll.m_NowScene = VestigesMapControll.Scene.MAIN;
                    m_VestigesMapControll.Open();
                }
                Destroy(gameObject);
                break;
            default:
                ChangeSceneDestory(NextWnd);
                break;
        }
    }

    public void ChangeSceneDestory(string NextWnd)
    {
        if (m_VestigesMapControll != null)
            m_VestigesMapControll.ChangeSceneDestory(NextWnd);
        Destroy(gameObject);
    }

    public void BattleStart()
    {
        if (m_MateSelectControl != null)
            m_MateSelectControl.BattleStart();
        m_MateSelectControl = null;
        gameObject.SetActive(false);
    }

    public void BattleOver(M2C_BattleResult Protocol)
    {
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
        GData.PlayerParams.SetStanger(Protocol);
        Leave("Mate");
    }

    public void SaveAwardRespose(M2C_SaveAward Protocol)
    {
        RefreshClear();
    }

    public void UpdateGuildBossRecordResponse()
    {
        RefreshClear();
    }

    public void UpdateDataResponse()
    {
        RefreshClear();
    }
}
