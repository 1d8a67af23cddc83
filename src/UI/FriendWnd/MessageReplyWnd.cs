using System;
using TELRELIN;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using UnityEngine;

public class MessageReplyWnd : UIBaseAnime<MessageReplyWnd>
{
    public HeroSet m_Hero;
    public UILabel m_MemberName;
    public UILabel m_MessageTime;
    public UILabel m_MessageTitle;

    public GameObject m_BackBtn;

    public GameObject m_PostReplyBtn;
    public UIInput m_InputReply;

    private M2C_DB_GUILDMSG_DATA m_CurrentMessage;
    private DB_GUILDMEMBER_DATA m_CurrentMember;

    public enum LeaveType
    {
        GuildMessageWnd,
        None,
    }

    public M2C_DB_GUILDMSG_DATA CurrentMessage
    {
        get { return m_CurrentMessage; }
    }

    void Start()
    {}

    private void Init()
    {
        if (m_Hero != null && m_CurrentMember != null && m_CurrentMember.Leader != null)
        {
            m_Hero.SetData(m_CurrentMember.Leader);
        }

        if (m_MemberName != null)
        {
            m_MemberName.text = m_CurrentMember.pName;
        }

        if (m_MessageTime != null)
        {
            m_MessageTime.text = new System.DateTime(m_CurrentMessage.lPostTime).ToString("yyyy-MM-dd");
        }

        if (m_MessageTime != null)
        {
            m_MessageTitle.text = m_CurrentMessage.pPostTitle;
        }

        if (m_InputReply != null)
        {
            m_InputReply.defaultText = _STRINGDATA_.GetData(3019).pString;
        }

        SetListener();
    }

    private void SetListener()
    {
        if (m_Hero != null)
        {
            UIEventListener.Get(m_Hero.gameObject).onClick = OnHeroDetailBtnClick;
        }

        if (m_BackBtn != null)
        {
            UIEventListener.Get(m_BackBtn).onClick = OnBackBtnClick;
        }

        if (m_PostReplyBtn != null)
        {
            UIEventListener.Get(m_PostReplyBtn).onClick = OnPostReplyBtnClick;
        }
    }

    public void Open()
    {
        CleanUpMenuUnit();

        foreach (var item in MessageReply.SelfList)
        {
            item.transform.localPosition = new Vector3(-750, item.transform.localPosition.y, item.transform.localPosition.z);

            m_MenuObjectList.Add(item.gameObject);
        }

        m_Self.BaseListOpen();
    }

    public void Leave(string pNextWnd)
    {
        m_MenuFunc = MenuLeave;

        BaseListLeave(pNextWnd);
    }

    private void MenuLeave(string pNextWnd)
    {
        switch (pNextWnd)
        {
            case "GuildMessageWnd":
                if (UIBaseAnime<GuildMessageWnd>.Self != null)
                {
                    UIBaseAnime<GuildMessageWnd>.Self.Open();
                }

                break;
            default:
                UIBase<GuildControll>.Self.m_FriendWndControll.Open();
                Destroy(UIBase<GuildControll>.Self.gameObject);

                break;
        }

        DestroyImmediate(m_Self.gameObject);
        m_Self = null;
    }

    public bool BackToFriend()
    {
        Leave(LeaveType.None.ToString());
        return true;
    }

    private void OnHeroDetailBtnClick(GameObject receivedActive)
    {
        if (m_CurrentMember == null)
        {
            return;
        }

        if (m_CurrentMember.Leader != null)
        {
            HeroDetail.Create(UIBaseAnime<GuildMessageWnd>.Self.m_EditUI.transform,m_CurrentMember.Leader,OnHeroDetailClose);
        }
    }

    private void OnHeroDetailClose()
    {
        GData.m_CameraMain.gameObject.SetActive(true);
        Destroy(UIBase<HeroDetail>.Self.gameObject);
    }

    private void OnBackBtnClick(GameObject receivedActive)
    {
        RequestGuildMessage();
    }

    private void OnPostReplyBtnClick(GameObject receivedActive)
    {
        if (m_CurrentMember == null)
        {
            return;
        }

        if (m_InputReply.text == m_InputReply.defaultText || m_InputReply.text == string.Empty)
        {
            CommonAskWnd.CreateCommonAskWnd(string.Empty, _STRINGDATA_.GetData(12).pString);
        }
        else if (_STRINGDATA_.IsFilterWord(m_InputReply.text) || _STRINGDATA_.IsFilterWord(m_InputReply.text))
        {
            CommonAskWnd.CreateCommonAskWnd(string.Empty, _STRINGDATA_.GetData(40).pString);
        }
        else if (_BANDATA_.IsBanWord(m_InputReply.text) || _BANDATA_.IsBanWord(m_InputReply.text))
        {
            CommonAskWnd.CreateCommonAskWnd(string.Empty, _STRINGDATA_.GetData(40).pString);
        }
        else if (MessageReply.SelfList.Count >= 100)
        {
            CommonAskWnd.CreateCommonAskWnd(string.Empty, _STRINGDATA_.GetData(3028).pString);
        }
        else
        {
            CommonAskWnd.CreateCommonYesNoWnd(string.Empty, _STRINGDATA_.GetData(3022).pString, PostReplyMessage);
        }
    }

    private bool RequestGuildMessage()
    {
        TELRELIN.NetworkTasks.NetworkTask.PostPacket(new C2M_GetGuildMsg() { lGuildID = m_CurrentMessage.lGuildID });
        return true;
    }

    public void OnRequestGuildMessageSuccess(M2C_GetGuildMsg receivedParam)
    {
        switch (receivedParam.cResult)
        {
            case 0:
                GuildMessageWnd.Create(UIBase<GuildControll>.Self.transform, receivedParam.GuildMsgs,receivedParam.memberList);
                Leave(LeaveType.GuildMessageWnd.ToString());
                break;
            default:
                Leave(LeaveType.None.ToString());
                break;
        }
    }

    private bool PostReplyMessage()
    {
        TELRELIN.NetworkTasks.NetworkTask.PostPacket(new C2M_PostGuildMsg()
        {
            lGuildID = m_CurrentMessage.lGuildID,
            lPostID = m_CurrentMessage.lPostID,
            pTitle = string.Empty,
            pContent = m_InputReply.text,

        });

        return true;
    }

    public void OnPostReplySuccess(M2C_PostGuildMsg protocol)
    {
        switch (protocol.cResult)
        {
            case 0:
                CommonAskWnd.CreateCommonAskWnd(string.Empty,_STRINGDATA_.GetData(3014).pString);
                MessageReply.Create(protocol.GuildMsgAll);
                Open();
                break;
            case 2:
                CommonAskWnd.CreateCommonAskWnd(string.Empty,_STRINGDATA_.GetData(3015).pString,BackToFriend,BackToFriend);
                break;
            case 1:
                CommonAskWnd.CreateCommonAskWnd(string.Empty,_STRINGDATA_.GetData(3013).pString);
                break;
            default:
                break;
        }
    }

    public static MessageReplyWnd Create(Transform parentTransform,M2C_DB_GUILDMSG_DATA[] messageArray,DB_GUILDMEMBER_DATA member)
    {
        if (m_Self != null)
        {
            if (m_Self.gameObject != null)
            {
                UnityEngine.Object.DestroyImmediate(m_Self.gameObject);
            }

            m_Self = null;
        }

        if (parentTransform == null)
        {
            return m_Self;
        }

        GameObject go = Create(parentTransform, "CalraRio/FriendWnd/", typeof(MessageReplyWnd).Name);

        if (go != null)
        {
            m_Self = go.GetComponent<MessageReplyWnd>();

            if (m_Self == null)
            {
                Destroy(go);
            }
            else
            {
                m_Self.m_CurrentMember = member;

                foreach (var message in messageArray)
                {
                    if (message.lUniqueID == message.lPostID)
                    {
                        m_Self.m_CurrentMessage = message;
                    }
                }

                MessageReply.Create(messageArray);

                go.SetActive(true);

                m_Self.Init();
            }
        }

        return m_Self;
    }
}
