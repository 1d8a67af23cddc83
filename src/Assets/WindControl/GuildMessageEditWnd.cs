/*
 * Runs the pop-up for writing a new guild message, placed inside the open GuildMessageWnd. Create
 * replaces any earlier editor and refuses to build one when no message window exists. Initialize
 * needs a member and otherwise destroys the new window. Posting checks the text, checks it against
 * filter and ban words, asks for confirmation and then sends C2M_PostGuildMsg.
 * OnPostMessageResponse handles the server reply. On success it refreshes and reopens
 * GuildMessageWnd with the returned lists. On other outcomes it either closes the editor or sends
 * the user back through BackToFriend.
 */
using UnityEngine;
using System;

using FY;
using FY.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using NetworkTasks = TELRELIN.NetworkTasks.NetworkTask;

public class GuildMessageEditWnd : UIBase<GuildMessageEditWnd>
{
    public UIInput m_TitleInput;
    public UIInput m_ContextInput;
    public GameObject m_PostBtn;
    public GameObject m_CancelBtn;
    public GameObject m_MaskBtn;

    /// <summary>
    /// The author of the post. It supplies lGuildID for the request and acts as a guard in
    /// OnPostBtnClick.
    /// </summary>
    private DB_GUILDMEMBER_DATA m_CurrentMember;
	// Use this for initialization
	void Start () 
    {
	
	}

    private void Initialize(DB_GUILDMEMBER_DATA member)
    {
        if (member == null)
        {
            Destroy(gameObject);
            return;
        }

        m_CurrentMember = member;

        // The placeholders come from the string table, and OnPostBtnClick compares the entered
        // text against them.
        m_TitleInput.defaultText = 
            _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)StringID.STRID_GUILD_TITLE).pString;
        m_ContextInput.defaultText =
            _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)StringID.STRID_GUILD_CONTEXT).pString;

        SetListener();
    }

    private void SetListener()
    {
        if (m_PostBtn != null)
        {
            UIEventListener.Get(m_PostBtn).onClick = OnPostBtnClick;
        }

        if (m_CancelBtn != null)
        {
            UIEventListener.Get(m_CancelBtn).onClick = OnCancelBtnClick;
        }

        if (m_MaskBtn != null)
        {
            // Tapping the mask outside the dialog closes it, just like Cancel.
            UIEventListener.Get(m_MaskBtn).onClick = OnCancelBtnClick;
        }
    }

    private void OnPostBtnClick(GameObject receivedActive)
    {
        if (m_CurrentMember == null)
        {
            return;
        }

        // A post is rejected only when both fields are empty or still show the placeholder. A
        // title alone, or content alone, is accepted.
        if (((m_TitleInput.text == m_TitleInput.defaultText || m_TitleInput.text == string.Empty) &&
            (m_ContextInput.text == m_ContextInput.defaultText || m_ContextInput.text == string.Empty)))
        {
            CommonAskWnd.CreateCommonAskWnd(string.Empty,
                _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)StringID.STRID_G_DB_SaveError).pString,
                null,
                null);
            return;
        }

        // The filter-word check and the ban-word check show the same message, so the user cannot
        // tell which one failed.
        if (_STRINGDATA_.IsFilterWord(m_TitleInput.text) || _STRINGDATA_.IsFilterWord(m_ContextInput.text))
        {
            CommonAskWnd.CreateCommonAskWnd(string.Empty,
                _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)StringID.STRID_STRING_MEG_FILTER_FALSE).pString,
                null,
                null);
            return;

        }

        if (_BANDATA_.IsBanWord(m_TitleInput.text) || _BANDATA_.IsBanWord(m_ContextInput.text))
        {
            CommonAskWnd.CreateCommonAskWnd(string.Empty,
                _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)StringID.STRID_STRING_MEG_FILTER_FALSE).pString,
                null,
                null);
            return;
        }

        // Nothing is sent until the user confirms. RequestPostMessage is passed as the Yes
        // callback.
        CommonAskWnd.CreateCommonYesNoWnd(string.Empty, 
            _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)StringID.STRID_GUILD_POSTMSG_TIP).pString,
            RequestPostMessage,
            null);
    }

    private void OnCancelBtnClick(GameObject receivedActive)
    {
        CloseSelf();
    }

    bool CloseSelf()
    {
        Destroy(gameObject);
        return true;
    }

    bool RequestPostMessage()
    {
        C2M_PostGuildMsg protocol = new C2M_PostGuildMsg();
        // A null member sends guild ID 0 instead of throwing.
        protocol.lGuildID = m_CurrentMember == null ? 0 : m_CurrentMember.lGuildID;
        //请求新写就是0
        protocol.lPostID = 0;
        protocol.pTitle = m_TitleInput.text;
        protocol.pContent = m_ContextInput.text;

        NetworkTasks.PostPacket(protocol);

        // The return value fits the dialog callback type. The result arrives later in
        // OnPostMessageResponse.
        return true;
    }

    public void OnPostMessageResponse(M2C_PostGuildMsg protocol)
    {
        switch ((PostGuildMsgResult)protocol.cResult)
        {
            case PostGuildMsgResult.Successrlt:
                {
                    CommonAskWnd.CreateCommonAskWnd(string.Empty,
                        _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)StringID.STRID_GUILD_POSTMSG_SUCCESS).pString,
                        null,
                        null);


                    GuildMessageWnd wnd = UIBaseAnime<GuildMessageWnd>.Self;
                    if (wnd != null)
                    {
                        // The reply carries fresh member and message lists. Members are loaded
                        // first, as in GuildMessageWnd.Create, and Open then rebuilds the rows.
                        wnd.UpdateAllMember(protocol.memberList);
                        wnd.UpdateAllMessage(protocol.GuildMsgAll);
                        wnd.Open();
                    }
                    Destroy(gameObject);

                    break;
                }
            case PostGuildMsgResult.HaveNoGuildrlt:
                {
                    CommonAskWnd.CreateCommonAskWnd(string.Empty,
                        _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)StringID.STRID_GUILD_NOGUILD).pString,
                        null,
                        null);
                    Destroy(gameObject);

                    break;
                }
            case PostGuildMsgResult.PowerrltFalse:
                {
                    // Both buttons call BackToFriend, so either choice leaves the message window
                    // through LeaveType.None. This reads GuildMessageWnd.Self without a null
                    // check.
                    CommonAskWnd.CreateCommonAskWnd(string.Empty,
                        _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)StringID.STRID_GUILD_POST_NOPOWER).pString,
                        (CommonAskWnd.Func)UIBaseAnime<GuildMessageWnd>.Self.BackToFriend,
                        (CommonAskWnd.Func)UIBaseAnime<GuildMessageWnd>.Self.BackToFriend);
                    break;
                }
            // Any other result code is ignored, and the editor stays open.
            default:
                break;
        }
    }

    public static GuildMessageEditWnd Create(DB_GUILDMEMBER_DATA member)
    {
        if (m_Self != null)
        {
            if (m_Self.gameObject != null)
            {
                DestroyImmediate(m_Self.gameObject);
            }

            m_Self = null;
        }
        // ---------------------------------------------------------
        // 0. 参数合法性查验
        if(UIBaseAnime<GuildMessageWnd>.Self == null)
            return m_Self;

        //获取窗体路径
        //创建
        GameObject obj = Create(UIBaseAnime<GuildMessageWnd>.Self.m_EditUI.transform, //父物体
	        "THSGUIEx/FriendWnd/",//父物体路径
	        (typeof(GuildMessageEditWnd)).Name);//窗体名字

        if (obj != null)
        {
            m_Self = obj.GetComponent<GuildMessageEditWnd>();
            if (m_Self == null)
            {
                Destroy(obj);
            }
            else
            {
                obj.SetActive(true);

                m_Self.Initialize(member);
            }
        }

        return m_Self;
    }
}
