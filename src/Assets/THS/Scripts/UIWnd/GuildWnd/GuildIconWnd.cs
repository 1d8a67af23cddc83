/*
 * Builds a single-instance icon picker held in m_Self. Create tears down any open picker before
 * loading the prefab as a child of the given transform, then calls Init. Init checks for the
 * GuildControll singleton first, then GuildListControll, and binds to the edit or the new-guild
 * controller. Confirm copies the selected GuildIconUnit's icon into that controller, and both
 * confirm and cancel destroy the window and clear m_Self.
 */
using UnityEngine;

public class GuildIconWnd : UIBase<GuildIconWnd>
{
    public GameObject m_UIIconList;
    public GameObject m_ConfirmBtn;
    public GameObject m_CancelBtn;
    public GameObject m_MaskBtn;

    GuildEditControll m_GuildEditControllWnd;
    GuildNewControll m_GuildNewControlWnd;

    void Start()
    {
    }

    void Init()
    {
        // Edit mode pre-selects the guild's current icon, using the same four-digit name that
        // CurrentGuildPic produces.
        if (UIBase<GuildControll>.Self != null)
        {
            uint[] l_ui = { 30, 31, 32, 33, 34, 35 };
            GuildIconUnit.Create(l_ui, UIBase<GuildControll>.Self.Guild.uPic.ToString("D4"));
            m_GuildEditControllWnd =
                UIBase<GuildControll>.Self.m_GuildEditWnd.GetComponent<GuildEditControll>();
        }
        else if (UIBase<GuildListControll>.Self != null)
        {
            uint[] l_ui = { 30, 31, 32, 33, 34, 35 };
            // A new guild has no icon yet, so "0034" is pre-selected.
            GuildIconUnit.Create(l_ui, "0034");
            m_GuildNewControlWnd =
                UIBase<GuildListControll>.Self.m_NewGuild.GetComponent<GuildNewControll>();
        }

        SetListener();
    }

    void SetListener()
    {
        if (m_ConfirmBtn != null)
        {
            UIEventListener.Get(m_ConfirmBtn).onClick = OnConfirmBtnClick;
        }
        if (m_CancelBtn != null)
        {
            UIEventListener.Get(m_CancelBtn).onClick = OnCancleBtnClick;
        }
        if (m_MaskBtn != null)
        {
            UIEventListener.Get(m_MaskBtn).onClick = OnCancleBtnClick;
        }
    }

    void OnConfirmBtnClick(GameObject receivedActive)
    {
        // With no unit selected the picker just closes, and the target keeps its icon.
        if (GuildIconUnit.CurrentSelect != null)
        {
            if (m_GuildEditControllWnd != null)
            {
                m_GuildEditControllWnd.CurrentGuildPic = 
                    GuildIconUnit.CurrentSelect.CurrentGuildPic;
            }
            if (m_GuildNewControlWnd != null)
            {
                m_GuildNewControlWnd.CurrentGuildPic =
                    GuildIconUnit.CurrentSelect.CurrentGuildPic;
            }
        }

        // m_Self is cleared before Destroy so that Create does not later try to destroy this dying
        // object again.
        m_Self = null;
        Destroy(this.gameObject);
    }

    void OnCancleBtnClick(GameObject receivedActive)
    {
        m_Self = null;
        Destroy(this.gameObject);
    }

    public static GuildIconWnd Create(Transform parentTransform)
    {
        if (m_Self != null)
        {
            if (m_Self.gameObject != null)
            {
                // DestroyImmediate removes the old picker in the same frame, before the new one is
                // added.
                DestroyImmediate(m_Self.gameObject);
            }
            m_Self = null;
        }

        if (parentTransform == null)
        {
            // Returns null here, because the old instance was already cleared above.
            return m_Self;
        }

        GameObject l_NewObj = UIBase<GuildIconWnd>.Create(parentTransform,
            "THSGUIEx/FriendWnd/", typeof(GuildIconWnd).Name);

        if (l_NewObj != null)
        {
            m_Self = l_NewObj.GetComponent<GuildIconWnd>();
            if (m_Self == null)
            {
                // A prefab without this component is discarded, and m_Self stays null.
                Destroy(l_NewObj);
                return m_Self;
            }

            l_NewObj.SetActive(true);
            m_Self.Init();
        }

        return m_Self;
    }
}
