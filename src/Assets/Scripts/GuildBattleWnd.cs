/*
 * Runs the guild battle menu, a single animated window listing GuildBattleUnit entries and linking
 * to the guild boss list. Create replaces any previous instance, builds it from a prefab under the
 * given parent and wires its buttons. Open rebuilds the unit rows and starts the list open. Leave
 * stores MenuLeave in m_MenuFunc before BaseListLeave runs; MenuLeave then opens the window named
 * by the string, destroys this one and clears m_Self.
 */
using UnityEngine;

public class GuildBattleWnd : UIBaseAnime<GuildBattleWnd>
{
    public GameObject m_BackBtn;
    public GameObject m_AddBossBtn;
    
    /// <summary>
    /// Members are turned into strings with ToString and matched against the case labels in
    /// MenuLeave, so renaming a member breaks the match.
    /// </summary>
    public enum ListType : int
    {
        None = 0,
        GuildControl,
        GuildOpenBattle,
        GuildWorldBattle,
        GuildBossListWnd,
    }

    void Start() { }

    void Init()
    {
        SetListener();
    }
    
    public void Open()
    {
        // Rows are rebuilt on every Open, and only then is the open animation started.
        ResetMenuUnit();
        BaseListOpen();
    }
    
    void ResetMenuUnit()
    {
        CleanUpMenuUnit();

        GuildBattleUnit.Create();
        foreach (GuildBattleUnit member in GuildBattleUnit.SelfList)
        {
            this.m_MenuObjectList.Add(member.gameObject);
            // Only x is reset to -750; y and z keep the unit's own layout values.
            member.transform.localPosition = new Vector3(-750f, member.transform.localPosition.y, member.transform.localPosition.z);
        }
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
            case "GuildOpenBattle":
                VestigesPointControll.Create(UIBase<GuildControll>.Self.transform);                                     // 重建足迹灯选择界面
              break;
            case "GuildWorldBattle":
                break;
            case "GuildControl":
                // Reopens GuildControll with the MemberType it already holds.
                UIBase<GuildControll>.Self.Open(UIBase<GuildControll>.Self.MemberType);
                break;
            case "GuildBossListWnd":
                // Checked because the boss list window is created only by OnAddBossBtnClick,
                // before Leave.
                if (UIBaseAnime<GuildBossListWnd>.Self != null)
                    UIBaseAnime<GuildBossListWnd>.Self.Open();
                break;
            // Any other name, including an unknown one, returns to the friend window.
            default:
                BackToFriend();
                break;
        }
        GameObject.DestroyImmediate(this.gameObject);
        // Cleared so the next Create finds no stale instance.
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
    
    void SetListener()
    {
        if (m_BackBtn != null)
        {
            UIEventListener.Get(m_BackBtn).onClick = OnBackBtnClick;
        }
        if (m_AddBossBtn != null)
        {
            UIEventListener.Get(m_AddBossBtn).onClick = OnAddBossBtnClick;
        }
    }
    
    void OnBackBtnClick(GameObject receivedActive)
    {
        Leave(GuildBattleWnd.ListType.GuildControl.ToString());
    }
    
    void OnAddBossBtnClick(GameObject receivedActive)
    {
        // The boss list window is built first so it already exists when MenuLeave asks it to Open.
        GuildBossListWnd.Create(UIBase<GuildControll>.Self.transform);
        Leave(GuildBattleWnd.ListType.GuildBossListWnd.ToString());
    }
    
    /// <summary>
    /// A null parent still destroys the old instance and returns null. If the prefab lacks this
    /// component, the object is destroyed and null is returned.
    /// </summary>
    public static GuildBattleWnd Create(Transform parentTransform)
    {
        if (m_Self != null)
        {
            if (m_Self.gameObject != null)
                GameObject.DestroyImmediate(m_Self.gameObject);
            m_Self = null;
        }
        if (parentTransform == null)
            return m_Self;

        GameObject impactObject = Create(parentTransform, "THSGUIEx/FriendWnd/", typeof(GuildBattleWnd).Name);
        if (impactObject != null)
        {
            m_Self = impactObject.GetComponent<GuildBattleWnd>();
            if (m_Self == null)
            {
                GameObject.Destroy(impactObject);
                return m_Self;
            }
            impactObject.SetActive(true);

            m_Self.SetListener();
        }

        return m_Self;
    }
    
}
