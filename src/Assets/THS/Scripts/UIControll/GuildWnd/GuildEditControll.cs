/*
 * Drives the guild edit panel. It shows the guild's name, introduction and icon, checks the typed
 * text against filter and ban word lists, and posts edit or dismiss packets to the server. Button
 * handlers are wired once in Awake through SetListener. Open must be called each time the panel is
 * shown, so the icon and introduction are reloaded from the GuildControll singleton. m_NowScene is
 * TIP while an edit or leave popup is open and returns to GUILD when it is answered. m_MenuLock
 * blocks repeated confirms until a result popup or OnTimeout clears it.
 */
using UnityEngine;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using GameData = TELRELIN.GameData;
using NetworkTasks = TELRELIN.NetworkTasks;

public class GuildEditControll : MonoBehaviour
{
    public UILabel m_GuildName;
    public UIInput m_Introduction;
    public UISprite m_GuildPic;
    public GameObject m_IconBtn;
    public GameObject m_ConfirmBtn;
    public GameObject m_CancelBtn;
    public GameObject m_DismissBtn;
    public GameObject m_UIEdit;
    public GuildControll m_GuildControll;
    [HideInInspector]
    public FriendWndControll m_FriendWndControll;

    /// <summary>
    /// Backing value for the chosen icon number. It is sent as uPic in the edit packet, so set it
    /// through CurrentGuildPic to keep the sprite matching.
    /// </summary>
    private uint m_CurrentGuildPic;
    public uint CurrentGuildPic
    {
        get { return m_CurrentGuildPic; }
        set
        {
            m_CurrentGuildPic = value;
            // Sprite names are the number zero-padded to at least four digits, so a value of 34
            // selects sprite "0034".
            m_GuildPic.spriteName = m_CurrentGuildPic.ToString("D4");
        }
    }
    /// <summary>
    /// Set when a confirm starts. Only EditGuildCancel, EditSuccess, EditGuildFall and OnTimeout
    /// clear it.
    /// </summary>
    private bool m_MenuLock;

    void Awake()
    {
        // The name is display-only here. It is checked for filtered words and shown in the confirm
        // text, but EditGuildOK does not write it into the packet.
        m_GuildName.text = m_GuildControll.m_GuildName.text;
        m_Introduction.defaultText = GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(3024).pString;

        SetListener();
    }

    public enum Scene
    {
        GUILD,
        TIP
    }
    public Scene m_NowScene;

    public void ChangeScene(string NextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.GUILD:

                break;
            case Scene.TIP:

                break;
        }
    }

    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.GUILD:
                break;
            case Scene.TIP:

                break;
        }
    }

    public void Open()
    {
        m_NowScene = Scene.GUILD;

        // A zero uPic leaves CurrentGuildPic at its previous value, which is 0 on first open. That
        // value is what EditGuildOK then sends.
        if (m_GuildPic != null && UIBase<GuildControll>.Self.Guild.uPic > 0)
        {
            CurrentGuildPic = UIBase<GuildControll>.Self.Guild.uPic;
        }
        // Replaces the default text set in Awake. Back, EditGuildOK and EditGuildResponse treat
        // text equal to this value as "nothing entered".
        m_Introduction.defaultText = GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(56).pString;
        m_Introduction.text = UIBase<GuildControll>.Self.Guild.pIntroduction;
    }

    void Leave(string NextWnd)
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;
    }

    void Back(GameObject receivedActive)
    {
        if (m_NowScene == Scene.GUILD)
        {
            // An untouched or empty introduction closes straight away; any other text asks before
            // discarding it.
            if (m_Introduction.text == m_Introduction.defaultText || m_Introduction.text == string.Empty)
            {
                m_GuildControll.EditGuildClose();
            }
            else
            {
                m_NowScene = Scene.TIP;
                CommonAskWnd.CreateCommonYesNoWnd(
                    GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(1018).pString,
                    GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(2961).pString,
                    LeaveEditGuildOK,
                    LeaveEditGuildCacnel);
            }
        }
        else
        {
            // Reached when a popup is already up. It closes through the parent GuildListControll,
            // so it needs that component on the parent.
            transform.parent.GetComponent<GuildListControll>().NewGuildClose();
        }

    }

    bool LeaveEditGuildOK()
    {
        m_NowScene = Scene.GUILD;
        m_GuildControll.EditGuildClose();
        return true;
    }
    bool LeaveEditGuildCacnel()
    {
        m_NowScene = Scene.GUILD;
        return true;
    }

    void SetListener()
    {
        if(m_ConfirmBtn != null)
        {
            UIEventListener.Get(m_ConfirmBtn).onClick = EditGuild;
        }
        if(m_CancelBtn != null)
        {
            UIEventListener.Get(m_CancelBtn).onClick = Back;
        }
        if (m_DismissBtn != null)
        {
            // The role is read only once, when listeners are wired in Awake, so a role change is
            // not picked up afterwards.
            if (UIBase<GuildControll>.Self.MemberType == (byte)EnumGuildUserRole.gurLeader)
            {
                UIEventListener.Get(m_DismissBtn).onClick = DismissGuild;
            }
            else
            {
                m_DismissBtn.SetActive(false);
            }
        }
        if(m_IconBtn != null)
        {
            UIEventListener.Get(m_IconBtn).onClick = OnIconBtnClick;
        }
    }

    void OnIconBtnClick(GameObject receivedActive)
    {
        GuildIconWnd.Create(m_UIEdit.transform);
    }

    void DismissGuild(GameObject receivedActive)
    {
        CommonAskWnd.CreateCommonAskWnd(
                    string.Empty,
                    GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(2964).pString,
                    DismissGuildConfirm,
                    EditSuccess);
    }

    bool DismissGuildConfirm()
    {
        C2M_DismissGuild l_DismissGuild = new C2M_DismissGuild();
        l_DismissGuild.lGuildID = m_GuildControll.Guild.lUniqueID;
        NetworkTasks.NetworkTask.PostPacket(l_DismissGuild, this);

        return true;
    }

    public void DismissGuildResponse(uint uMessageID)
    {
        // Only this message ID produces a popup, and both of its buttons return to the friend
        // window. Other IDs are ignored.
        if (uMessageID == 2962)
        {
            CommonAskWnd.CreateCommonAskWnd(
                    string.Empty,
                    GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(uMessageID).pString,
                    m_GuildControll.BackFriend,
                    m_GuildControll.BackFriend);
        }
    }

    void EditGuild(GameObject receivedActive)
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;

        // The filter list is checked before the ban list, and the first match decides the message.
        // Both failure popups release m_MenuLock through EditGuildFall.
        if (GameData._STRINGDATA_.IsFilterWord(m_GuildName.text) || GameData._STRINGDATA_.IsFilterWord(m_Introduction.text))
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(
               string.Empty,
               GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(40).pString,
               EditGuildFall,
               EditGuildFall);
        }
        else if (GameData._BANDATA_.IsBanWord(m_GuildName.text) || GameData._BANDATA_.IsBanWord(m_Introduction.text))
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(
               string.Empty,
               GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(613).pString,
               EditGuildFall,
               EditGuildFall);
        }
        else
        {
            m_NowScene = Scene.TIP;
            // The current guild name is formatted into the confirmation text.
            CommonAskWnd.CreateCommonYesNoWnd(
                string.Empty,
                string.Format(GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(2960).pString, m_GuildName.text),
                EditGuildOK,
                EditGuildCancel);
        }
    }

    /// <summary>
    /// Leaves m_MenuLock set while the packet is in flight. It is released by the popup from
    /// EditGuildResponse or by OnTimeout.
    /// </summary>
    bool EditGuildOK()
    {
        m_NowScene = Scene.GUILD;

        DB_GUILD_DATA l_Guild = m_GuildControll.Guild;
        C2M_EditGuild l_EditGuild = new C2M_EditGuild();
        // Keeps the stored introduction when the input is empty or still shows the default text.
        // Otherwise the typed text replaces it.
        l_Guild.pIntroduction = (m_Introduction.text == m_Introduction.defaultText || string.IsNullOrEmpty(m_Introduction.text)) ?
            l_Guild.pIntroduction : m_Introduction.text;
        // The icon is always sent, even when it was not changed.
        l_Guild.uPic = m_CurrentGuildPic;
        l_EditGuild.Guild = l_Guild;
        NetworkTasks.NetworkTask.PostPacket(l_EditGuild, this);

        return true;
    }

    bool EditGuildCancel()
    {
        m_NowScene = Scene.GUILD;
        m_MenuLock = false;
        return true;
    }

    public void EditGuildResponse(byte cResult)
    {
        string l_EditGuildMessage = GetEditGuildMessage(cResult);
        // A result of 0 is success. Any other code shows its message and lets the user keep
        // editing.
        if (cResult == 0)
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(
               GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(1035).pString,
               l_EditGuildMessage,
               EditSuccess,
               EditSuccess);

            // Updates the main guild panel's label and icon directly with the same
            // keep-if-unchanged rule, without re-reading from the server.
            m_GuildControll.m_Introduction.text = (m_Introduction.defaultText == m_Introduction.text || string.IsNullOrEmpty(m_Introduction.text)) ?
                m_GuildControll.Guild.pIntroduction : m_Introduction.text;

            m_GuildControll.m_Icon.spriteName = CurrentGuildPic.ToString("D4");

            NGUITools.PlaySound(GData.dataLoadManager.LoadAsAudioClip("Data/snd912"));
        }
        else
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(
                string.Empty,
                l_EditGuildMessage,
                EditGuildFall,
                EditGuildFall);
        }
    }

    bool EditSuccess()
    {
        m_GuildControll.EditGuildClose();
        m_NowScene = Scene.GUILD;
        m_MenuLock = false;
        return true;
    }
    bool EditGuildFall()
    {
        m_NowScene = Scene.GUILD;
        m_MenuLock = false;
        return true;
    }

    void OnTimeout()
    {
        // Releases the lock so the user can confirm again when no response arrives.
        m_MenuLock = false;
    }

    string GetEditGuildMessage(byte cResult)
    {
        // Maps result codes 0–3 to message strings. Any other code yields an empty message in the
        // popup.
        switch (cResult)
        {
            case 0:
                return GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(2970).pString;
            case 2:
                return GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(2968).pString;
            case 1:
                return GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(2966).pString;
            case 3:
                return GameData._GAMEDATA_<uint, GameData._STRINGDATA_>.GetData(2969).pString;
        }
        return string.Empty;
    }
}
