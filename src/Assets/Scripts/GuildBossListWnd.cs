/*
 * Runs the guild boss list window, which hosts GuildBossListUnit rows and shows the guild's
 * activity. Create replaces any previous instance, builds it from a prefab and calls Init to fill
 * the label and wire the back button. Open refreshes the activity, rebuilds rows through
 * GuildBossListUnit.Create, registers them as menu objects, then starts the base open. Back builds
 * GuildBattleWnd first; Leave stores MenuLeave in m_MenuFunc, and MenuLeave opens that window and
 * destroys this one.
 */
using UnityEngine;
using FY;
using FY.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;

public class GuildBossListWnd : UIBaseAnime<GuildBossListWnd>
{
    /// <summary>
    /// The grid GuildBossListUnit.Create calls Reposition on after adding rows.
    /// </summary>
    public UIGrid m_GridUI;
    public UILabel m_ActivityInGuild;
    
    public GameObject m_BackBtn;
    
    /// <summary>
    /// Names reach MenuLeave as strings via ToString, so they must match its case labels.
    /// </summary>
    public enum ListType : int
    {
        None = 0,
        GuildBattleWnd,
    }
    
    void Start()
    {
    }
    
    void Init()
    {
        m_ActivityInGuild.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(3062).pString, UIBase<GuildControll>.Self.Guild.lGuildActivity.ToString());
        SetListener();
    }
    
    void SetListener()
    {
        if (m_BackBtn != null)
        {
            UIEventListener.Get(m_BackBtn).onClick = OnBackBtnClick;
        }
    }
    
    /// <summary>
    /// Writes the guild back into GuildControll before formatting. Nothing changes if
    /// GuildControll.Self is null.
    /// </summary>
    void UpdateActvityPoint(DB_GUILD_DATA guild)
    {
        if (UIBase<GuildControll>.Self != null)
        {
            UIBase<GuildControll>.Self.Guild = guild;
            m_ActivityInGuild.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(3062).pString, UIBase<GuildControll>.Self.Guild.lGuildActivity.ToString());
        }
    }
    
    public void Open()
    {
        CleanUpMenuUnit();
        // Reads GuildControll's current guild, so a value stored by the success handler appears
        // here.
        UpdateActvityPoint(UIBase<GuildControll>.Self.Guild);

        // Rows must be registered in m_MenuObjectList before BaseListOpen runs.
        GuildBossListUnit.Create();
        foreach (GuildBossListUnit member in GuildBossListUnit.SelfList)
        {
            m_MenuObjectList.Add(member.gameObject);
            member.transform.localPosition = new Vector3(-750f, member.transform.localPosition.y, member.transform.localPosition.z);
        }
        BaseListOpen();
    }
    
    #region 界面关闭部分
    
    public void Leave(string pNextWnd)            // 界面返回功能
    {
        m_MenuFunc = MenuLeave;
        BaseListLeave(pNextWnd);
    }

    void MenuLeave(string pNextWnd)
    {
        switch (pNextWnd)
        {
            case "GuildBattleWnd":
                if (UIBaseAnime<GuildBattleWnd>.Self != null)
                    UIBaseAnime<GuildBattleWnd>.Self.Open();
                break;
            // Any other name falls back to the friend window.
            default:
                BackToFriend();
                break;
        }
        GameObject.DestroyImmediate(this.gameObject);
        m_Self = null;
    }
    
    bool BackToFriend()
    {
        UIBase<GuildControll>.Self.m_FriendWndControll.Open();
        
        // 优化删除战神坛界面
        if (UIBase<GuildControll>.Self.gameObject != null)
        {
            GameObject.Destroy(UIBase<GuildControll>.Self.gameObject);
        }
        return true;
    }
    
    #endregion
    
    void OnBackBtnClick(GameObject receivedActive)
    {
        // Built before Leave so MenuLeave finds it and can Open it.
        GuildBattleWnd.Create(UIBase<GuildControll>.Self.transform);
        Leave(GuildBossListWnd.ListType.GuildBattleWnd.ToString());
    }
    
    /// <summary>
    /// A null parent still destroys the old instance and returns null. If the component is missing,
    /// the object is destroyed and null is returned.
    /// </summary>
    public static GuildBossListWnd Create(Transform parentTransform)
    {
        if (m_Self != null)
        {
            if (m_Self.gameObject != null)
                GameObject.DestroyImmediate(m_Self.gameObject);
            m_Self = null;
        }
        if (parentTransform == null)
            return m_Self;

        GameObject impactObject = Create(parentTransform, "THSGUIEx/FriendWnd/", typeof(GuildBossListWnd).Name);
        if (impactObject != null)
        {
            m_Self = impactObject.GetComponent<GuildBossListWnd>();
            if (m_Self == null)
            {
                GameObject.Destroy(impactObject);
                return m_Self;
            }
            impactObject.SetActive(true);

            // Init reads GuildControll.Self.Guild, so GuildControll must already exist.
            m_Self.Init();
        }

        return m_Self;
    }
    
}
