/*
 * Shows a small guild window that lists how many money and point contributions remain, and sends
 * the player on from there. Create removes any earlier instance, loads the prefab under the given
 * parent, and calls Init. Init fills both labels from the current guild member's contribution time
 * and count, then wires the buttons. Each button handler destroys this window and clears the
 * shared m_Self so the next Create starts fresh. The two contribution buttons open ContributionWnd
 * in the matching mode, while cancel, mask and shop bring back the guild menu.
 */
using UnityEngine;

using TELRELIN;
using TELRELIN.GameData;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;
using System.IO;

public class ContributionCheckWnd : UIBase<ContributionCheckWnd>
{
    #region Public Property
    #region SerializeField
    public GameObject m_ContributionMoneyBtn;
    public GameObject m_ContributionPointBtn;
    public GameObject m_CancelBtn;

    public GameObject m_MaskBtn;
    public GameObject m_GuildShopBtn;

    public UILabel m_MoneyLeftLabel;
    public UILabel m_PointLeftLabel;
    #endregion

    #endregion

    #region Override

    // Use this for initialization
    private void Start()
    {

    }

    #endregion

    #region Public Function

    /// <summary>
    /// Both labels are built the same way: two string-table texts followed by the remaining count
    /// from DB_GUILD_SHOP_DATA.GetLeftTime, which is given the member's last contribution time and
    /// count for that kind. Listeners are attached only after the labels are filled.
    /// </summary>
    void Init()
    {
        
        string text = string.Empty;

        
        text = string.Format("{0}{1}{2}",
            _GAMEDATA_<uint, _STRINGDATA_>.GetData(3030).pString,
            _GAMEDATA_<uint, _STRINGDATA_>.GetData(226).pString,
            DB_GUILD_SHOP_DATA.GetLeftTime(UIBase<GuildControll>.Self.CurrentMember.lContributionDateTime, UIBase<GuildControll>.Self.CurrentMember.cContributionTimes).ToString());
        m_MoneyLeftLabel.text = text;
        
        text = string.Format("{0}{1}{2}",
            _GAMEDATA_<uint, _STRINGDATA_>.GetData(3044).pString,
            _GAMEDATA_<uint, _STRINGDATA_>.GetData(226).pString,
            DB_GUILD_SHOP_DATA.GetLeftTime(UIBase<GuildControll>.Self.CurrentMember.lContributionPointTime, UIBase<GuildControll>.Self.CurrentMember.cPointContributionTimes).ToString());
        m_PointLeftLabel.text = text;
        SetListener();
    }

    #endregion

    #region Listener

    private void SetListener()
    {
        if (m_ContributionMoneyBtn != null)
        {
            UIEventListener.Get(m_ContributionMoneyBtn).onClick = OnContributionMoneyBtnClick;
        }
        if (m_ContributionPointBtn != null)
        {
            UIEventListener.Get(m_ContributionPointBtn).onClick = OnContributionPointBtnClick;
        }

        if (m_CancelBtn != null)
        {
            UIEventListener.Get(m_CancelBtn).onClick = OnCancelBtnClick;
        }

        // The mask shares the cancel handler, so a click outside the panel closes the window and
        // restores the guild menu.
        if (m_MaskBtn != null)
        {
            UIEventListener.Get(m_MaskBtn).onClick = OnCancelBtnClick;
        }
        if (m_GuildShopBtn != null)
        {
            UIEventListener.Get(m_GuildShopBtn).onClick = OnGuildShopBtnClick;
        }
    }

    void OnContributionMoneyBtnClick(GameObject receivedActive)
    {
        // The new window is parented to the guild edit UI rather than to this window, because this
        // window is destroyed right after.
        ContributionWnd.Create(UIBase<GuildControll>.Self.m_EditGuidUI.transform,ContributionWnd.ContributionType.MoneyContribution);
        Destroy(gameObject);
        ContributionCheckWnd.m_Self = null;
        
    }

    void OnContributionPointBtnClick(GameObject receivedActive)
    {
        ContributionWnd.Create(UIBase<GuildControll>.Self.m_EditGuidUI.transform, ContributionWnd.ContributionType.PointContribution);
        Destroy(gameObject);
        ContributionCheckWnd.m_Self = null;
        
    }

    void OnCancelBtnClick(GameObject receivedActive)
    {
        Destroy(gameObject);
        ContributionCheckWnd.m_Self = null;
        UIBase<GuildControll>.Self.m_GuildMenu.SetActive(true);
    }

    void OnGuildShopBtnClick(GameObject receivedActive)
    {
        UIBase<GuildControll>.Self.RequestGuildShopList();
        UIBase<GuildControll>.Self.m_GuildMenu.SetActive(true);
        Destroy(gameObject);
        ContributionCheckWnd.m_Self = null;
    }
    #endregion
    #region Static Function

    /// <summary>
    /// Returns null when parentTransform is null or when the loaded prefab lacks this component, in
    /// which case the prefab is destroyed. Any existing instance is removed with DestroyImmediate
    /// first, so at most one of these windows exists at once.
    /// </summary>
    public static ContributionCheckWnd Create(Transform parentTransform)
    {
        if (m_Self != null)
        {
            if (m_Self.gameObject != null)
            {
                DestroyImmediate(m_Self.gameObject);
            }
            m_Self = null;
        }


        if (parentTransform == null)
            return m_Self;

        GameObject prefab = Create(parentTransform, "THSGUIEx/FriendWnd/", typeof(ContributionCheckWnd).Name);

        if (prefab != null)
        {
            m_Self = prefab.GetComponent<ContributionCheckWnd>();
            if (m_Self == null)
            {
                
                Destroy(prefab);
                
            }
            else
            {
                prefab.SetActive(true);

                m_Self.Init();
            }
        }

        return m_Self;
    }
    #endregion
}
