/*
 * Builds and drives the rows of the guild boss list, one per point from _POINTDATA_.GetMapData
 * whose first boss has monster data. Create reuses the static m_SelfList, clones the prefab under
 * GuildBossListWnd's grid and calls Init on each row to set icon, tint and labels. Clicking a row
 * checks guild activity against the point's requirement, then shows a notice or a yes/no prompt.
 * Confirming posts C2M_RequestOpenGuildBoss and marks the row as m_CurrentSelect.
 * OnRequestOpenGuildBossSuccess stores the server's guild and boss list, clears the selection and
 * reopens the window.
 */
using UnityEngine;
using System.Collections.Generic;
using FY;
using FY.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;

public class GuildBossListUnit : UIListElementBase<GuildBossListUnit>
{
    public UILabel m_NeedGuildPoint;
    public UILabel m_TaskName;
    public UISprite m_Monster;
    
    /// <summary>
    /// Both data fields are set only in Init.
    /// </summary>
    private _MONSTERDATA_ m_CurrentMonsterData = null;
    public _MONSTERDATA_ CurrentMonsterData
    {
        get { return m_CurrentMonsterData; }
    }
    private _POINTDATA_ m_CurrentPointData = null;
    public _POINTDATA_ CurrentPointData
    {
        get { return m_CurrentPointData; }
    }
    /// <summary>
    /// Loaded once per row on first Init and reused if Init runs again.
    /// </summary>
    private UIAtlas m_MonsterAtlas = null;

    void Start()
    {
    }
    
    void Init(_MONSTERDATA_ monster, _POINTDATA_ pointData)
    {
        m_CurrentMonsterData = monster;
        m_CurrentPointData = pointData;

        // 绑定头像ICON
        if (m_CurrentMonsterData != null)
        {
            if (m_MonsterAtlas == null)
            {
                m_MonsterAtlas = GData.dataLoadManager.LoadObject("Data/icon1/icon1").GetComponent<UIAtlas>();
            }
            if (m_MonsterAtlas != null)
            {
                m_Monster.atlas = m_MonsterAtlas;
                m_Monster.spriteName = m_CurrentMonsterData.pSprite;
                m_Monster.MakePixelPerfect();

                // 检测灰色显示方式
                DB_GUILDBOSS_DATA guildboss = new DB_GUILDBOSS_DATA();
                // The tint shows whether the point's id is in GuildControll's CurrentDBBossList:
                // gray when absent, white when present.
                if (!UIBase<GuildControll>.Self.CurrentDBBossList.TryGetValue(m_CurrentPointData.id, out guildboss))
                { m_Monster.color = Color.gray; }                               // 灰度显示当前未开启世界BOSS
                else
                { m_Monster.color = Color.white; }
            }
        }

        if (m_CurrentPointData != null)
        {
            // The required guild activity for this point is formatted into a string-table
            // template.
            m_NeedGuildPoint.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(3060).pString, m_CurrentPointData.nNeedGuildActivity.ToString());
            m_TaskName.text = m_CurrentPointData.pName;
        }
        
        SetListener();
    }

    void SetListener()
    {
        UIEventListener.Get(gameObject).onClick = OnOpenGuildBossClick;
    }

    void OnOpenGuildBossClick(GameObject receivedActive)
    {
        // The check is strict: with activity 80 and a requirement of 100 only a notice appears and
        // nothing is sent. With both at 100 the prompt is shown.
        if (UIBase<GuildControll>.Self.Guild.lGuildActivity < m_CurrentPointData.nNeedGuildActivity)
        {
            CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(3056).pString, null, null);
            return;
        }
        
        // RequestOpenGuildBoss runs only if the player confirms.
        CommonAskWnd.CreateCommonYesNoWnd(
            string.Empty,
            string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(3061).pString, m_CurrentPointData.pName, m_CurrentPointData.nNeedGuildActivity.ToString()),
            RequestOpenGuildBoss, null);
    }
    
    bool RequestOpenGuildBoss()
    {
        C2M_RequestOpenGuildBoss pro = new C2M_RequestOpenGuildBoss();
        pro.uXml = m_CurrentPointData.id;
        NetworkTask.PostPacket(pro);
        // Remembers this row as the pending request; the success handler clears it.
        UIListElementBase<GuildBossListUnit>.m_CurrentSelect = this;
        return true;
    }
    
    public void OnRequestOpenGuildBossSuccess(M2C_RequestOpenGuildBoss receivedParam)   // 请求开启公会BOSS
    {
        CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(3057).pString, null, null);
        // The server's guild replaces the cached one, so the activity label rebuilt by Open shows
        // the new value.
        UIBase<GuildControll>.Self.Guild = receivedParam.guild;
        UIBase<GuildControll>.Self.UpdateGuildBossList(receivedParam.guildBossList);

        m_CurrentSelect = null;
        // 刷新世界BOSS列表
        UIBaseAnime<GuildBossListWnd>.Self.Open();
    }

    public static List<GuildBossListUnit> Create()
    {
        // The list is cleared rather than replaced, so existing references see the new contents.
        if (m_SelfList == null)
            m_SelfList = new List<GuildBossListUnit>();
        else
            m_SelfList.Clear();

        // The loaded prefab is only a template to clone and is destroyed once all rows exist.
        GameObject prefabObject = ElementCreate("THSGUIEx/FriendWnd/", typeof(GuildBossListUnit).Name);
        if (prefabObject != null)
        {
            List<_POINTDATA_> mapList = _POINTDATA_.GetMapData(6000u);
            foreach (var pointData in mapList)
            {
                // Only the first boss of each point is used. Points without monster data produce
                // no row.
                _MONSTERDATA_ m_CurrentMonsterData = _GAMEDATA_<uint, _MONSTERDATA_>.GetData(pointData.uBoss[0]);           // 获取当前点BOSS数据

                if (m_CurrentMonsterData != null)
                {
                    GameObject newObject = Instantiate(prefabObject) as GameObject;
                    GuildBossListUnit component = newObject.GetComponent<GuildBossListUnit>();
                    // A clone without the component is destroyed and skipped, so the list holds
                    // only usable rows.
                    if (component == null)
                    {
                        GameObject.Destroy(newObject);
                        continue;
                    }

                    m_SelfList.Add(component);
                    newObject.transform.parent = UIBaseAnime<GuildBossListWnd>.Self.m_ListGrid.transform;
                    // Every row starts at (-750, 0, 0); the grid Reposition after the loop lays
                    // them out once all are added.
                    newObject.transform.localPosition = new Vector3(-750f, 0f, 0f);
                    // Rows are named by monster id, for example "GuildBoss_42" for id 42.
                    newObject.name = string.Format("GuildBoss_{0}", m_CurrentMonsterData.id.ToString());
                    newObject.SetActive(true);
                    component.Init(m_CurrentMonsterData, pointData);
                }
            }
            UIBaseAnime<GuildBossListWnd>.Self.m_GridUI.Reposition();

            GameObject.Destroy(prefabObject);
        }
        return m_SelfList;
    }
}
