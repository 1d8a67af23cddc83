/*
 * Runs the guild contribution dialog in one mode, money or points: it shows the cost and rewards
 * of the next contribution, checks that the player can afford it, and sends the request to the
 * game server. Create replaces any existing instance and calls Init. Init stores the mode, has
 * GetContributionMessage compute the cost and remaining count into m_CurrentSpend and
 * m_CurrentLeftTime, and wires the buttons. The confirm handler reads those two fields, so Init
 * must run before it. When the server answers, OnResponseGuildContribution updates guild, member
 * and player values, then calls Init again to refresh the text for the next contribution.
 */
using UnityEngine;

using TELRELIN;
using TELRELIN.GameData;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;

public class ContributionWnd : UIBase<ContributionWnd>
{
    #region Public Property
    #region Getter
    #endregion
    #region SerializeField
    public UILabel m_ContributionDetail;
    public UILabel m_ContributionLefetTime;
    public GameObject m_ConfirmContributionBtn;
    public GameObject m_CancelContributionBtn;
    public GameObject m_MaskBtn;
    public GameObject m_GuildShopBtn;
    #endregion

    public enum ContributionType
    {
        MoneyContribution = 0,
        PointContribution = 1,
    }
    #endregion

    private ContributionType m_CurrentType;
    /// <summary>
    /// Cost of the next contribution in the current mode's currency, set by GetContributionMessage
    /// and set to zero once a request is sent.
    /// </summary>
    private int m_CurrentSpend;
    /// <summary>
    /// Remaining contributions as returned by GetLeftTime, set to zero after sending so that a
    /// second confirm before the reply is stopped by the left-time check.
    /// </summary>
    private int m_CurrentLeftTime;

    #region Override

    // Use this for initialization
    private void Start()
    {
        
    }

    #endregion

    #region Public Function

    /// <summary>
    /// The left-time label repeats the GetLeftTime call that GetContributionMessage already makes,
    /// using the member's time and count fields for the selected mode.
    /// </summary>
    void Init(ContributionType type)
    {
        m_CurrentType = type;
        
        m_ContributionDetail.text = GetContributionMessage();

        if (type == ContributionType.MoneyContribution)
        {
            m_ContributionLefetTime.text = string.Format("{0}{1}", _GAMEDATA_<uint, _STRINGDATA_>.GetData(226).pString, DB_GUILD_SHOP_DATA.GetLeftTime(UIBase<GuildControll>.Self.CurrentMember.lContributionDateTime, UIBase<GuildControll>.Self.CurrentMember.cContributionTimes).ToString());
        }
        else if (type == ContributionType.PointContribution)
        {
            m_ContributionLefetTime.text = string.Format("{0}{1}", _GAMEDATA_<uint, _STRINGDATA_>.GetData(226).pString, DB_GUILD_SHOP_DATA.GetLeftTime(UIBase<GuildControll>.Self.CurrentMember.lContributionPointTime, UIBase<GuildControll>.Self.CurrentMember.cPointContributionTimes).ToString());
        }

        SetListener();
    }

    #endregion

    #region Listener

    private void SetListener()
    {
        if (m_ConfirmContributionBtn != null)
        {
            UIEventListener.Get(m_ConfirmContributionBtn).onClick = OnConfirmContributionBtnClick;
        }
        if (m_CancelContributionBtn != null)
        {
            UIEventListener.Get(m_CancelContributionBtn).onClick = OnCancelContributionBtnClick;
        }

        if (m_GuildShopBtn != null)
        {
            UIEventListener.Get(m_GuildShopBtn).onClick = OnGuildShopBtnClick;
        }
        if (m_MaskBtn != null)
        {
            // Mask clicks go to the cancel handler, which closes the dialog and restores the guild
            // menu.
            UIEventListener.Get(m_MaskBtn).onClick = OnCancelContributionBtnClick;
        }
    }

    /// <summary>
    /// Both branches follow the same path with mode-specific data; any other type returns an empty
    /// string and leaves the cached fields unchanged.
    /// </summary>
    string GetContributionMessage()
    {
        string result = string.Empty;
        string costText = string.Empty;

        if (m_CurrentType == ContributionType.MoneyContribution)
        {
            int leftTime = DB_GUILD_SHOP_DATA.GetLeftTime(UIBase<GuildControll>.Self.CurrentMember.lContributionDateTime, UIBase<GuildControll>.Self.CurrentMember.cContributionTimes);
            // When five or more contributions remain, the next one is priced as the first;
            // otherwise it is the member's count plus one. Example: leftTime 3 and count 2 give
            // nextTime 3, so cost and returns come from tier 3.
            int nextTime = leftTime >= 5 ? 1 : (UIBase<GuildControll>.Self.CurrentMember.cContributionTimes + 1);

            m_CurrentSpend = DB_GUILD_SHOP_DATA.GetSpendMoney(nextTime);

            m_CurrentLeftTime = leftTime;
            costText = string.Format("{0}{1}", m_CurrentSpend.ToString(),  _GAMEDATA_<uint, _STRINGDATA_>.GetData(3030).pString);

            int backContribution = DB_GUILD_SHOP_DATA.GetReturnContributionByMoney(nextTime);
            int backGuildPoint = DB_GUILD_SHOP_DATA.GetReturnGuildPointByMoney(nextTime);

            // String entry 90 is used as a format string with four arguments: cost text, guild
            // name, returned contribution and returned guild points.
            result = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(90).pString,
                costText, UIBase<GuildControll>.Self.Guild.pName, backContribution.ToString(), backGuildPoint.ToString());
        }
        else if (m_CurrentType == ContributionType.PointContribution)
        {
            int leftTime = DB_GUILD_SHOP_DATA.GetLeftTime(UIBase<GuildControll>.Self.CurrentMember.lContributionPointTime, UIBase<GuildControll>.Self.CurrentMember.cPointContributionTimes);
            int nextTime = leftTime >= 5 ? 1 : (UIBase<GuildControll>.Self.CurrentMember.cPointContributionTimes + 1);

            m_CurrentSpend = DB_GUILD_SHOP_DATA.GetSpendPoint(nextTime);

            m_CurrentLeftTime = leftTime;
            costText = string.Format("{0}{1}", m_CurrentSpend.ToString(), _GAMEDATA_<uint, _STRINGDATA_>.GetData(3044).pString);

            int backContribution = DB_GUILD_SHOP_DATA.GetReturnContributionByPoint(nextTime);
            int backGuildPoint = DB_GUILD_SHOP_DATA.GetReturnGuildPointByPoint(nextTime);

            result = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(90).pString,
                costText, UIBase<GuildControll>.Self.Guild.pName, backContribution.ToString(), backGuildPoint.ToString());
        }


        return result;
    }

    /// <summary>
    /// Affordability is checked before the remaining count, so a player short of funds sees that
    /// message even when no contributions remain.
    /// </summary>
    void OnConfirmContributionBtnClick(GameObject receivedActive)
    {
        if (m_CurrentType == ContributionType.MoneyContribution)
        {
            if (GData.PlayerParams.m_lMoney < m_CurrentSpend)
            {
                CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(3047).pString);
                return;
            }
        }
        else if (m_CurrentType == ContributionType.PointContribution)
        {
            // Point cost can be covered by regular and free points together, so their sum is
            // compared with the cost.
            if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < m_CurrentSpend)
            {
                CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(3046).pString);
                return;
            }
        }

        if (m_CurrentLeftTime <= 0)
        {
            CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(3048).pString);
            return;
        }

        RequesGuildContribution();

    }


    void OnCancelContributionBtnClick(GameObject receivedActive)
    {
        Destroy(gameObject);
        ContributionWnd.m_Self = null;
        UIBase<GuildControll>.Self.m_GuildMenu.SetActive(true);
        
    }

    void OnGuildShopBtnClick(GameObject receivedActive)
    {
        UIBase<GuildControll>.Self.RequestGuildShopList();
        UIBase<GuildControll>.Self.m_GuildMenu.SetActive(true);
        Destroy(gameObject);
        ContributionWnd.m_Self = null;
    }


    #endregion


    private bool RequesGuildContribution()
    {
        C2M_GuildContribution request = new C2M_GuildContribution();
        // The packet's type code is 0 for money and 1 for points, matching the enum values.
        request.cType = m_CurrentType == ContributionType.MoneyContribution ? (byte)0 : (byte)1;
        // Clearing the cached cost and count before the reply means a repeated confirm ends at the
        // no-contributions-left message instead of posting another packet.
        m_CurrentSpend = 0;
        m_CurrentLeftTime = 0;

        NetworkTask.PostPacket(request);

        return true;
    }

    /// <summary>
    /// Only a result of 0 is acted on; any other result leaves the window and the player's values
    /// untouched. Deductions use the amounts the server reports, not m_CurrentSpend, which is
    /// already cleared.
    /// </summary>
    public void OnResponseGuildContribution(M2C_GuildContribution receivedParam)
    {
        if (receivedParam.cResult == 0x00)
        {
            CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(3049).pString);

            UIBase<GuildControll>.Self.InitGuild(receivedParam.Guild);
            UIBase<GuildControll>.Self.InitMember(receivedParam.Member);

            GData.PlayerParams.DecPoints(receivedParam.lDecPoint);
            GData.PlayerParams.m_lMoney -= receivedParam.lDecMoney;
            GData.PlayerParams.AddGuildPoint(receivedParam.lAddGuildPoint);

            UIBase<GuildControll>.Self.m_FriendWndControll.m_MainScreenControll.GetComponent<MainScreenControll>().UpdatePlayer();

            // Re-running Init recomputes cost and remaining count from the member data just set
            // and attaches the listeners again.
            Init(m_CurrentType);
        }
    }
    #region Static Function

    /// <summary>
    /// Uses the same single-instance pattern as ContributionCheckWnd.Create: any earlier window is
    /// destroyed immediately. Null is returned when parentTransform is null or the prefab has no
    /// ContributionWnd component.
    /// </summary>
    public static ContributionWnd Create(Transform parentTransform, ContributionType type)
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

        GameObject prefab = Create(parentTransform, "THSGUIEx/FriendWnd/", typeof(ContributionWnd).Name);

        if (prefab != null)
        {
            m_Self = prefab.GetComponent<ContributionWnd>();
            if (m_Self == null)
            {
                
                Destroy(prefab);
                
            }
            else
            {
                prefab.SetActive(true);

                m_Self.Init(type);
            }
        }

        return m_Self;
    }
    #endregion
}
