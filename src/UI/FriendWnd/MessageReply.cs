using System;
using System.IO;
using System.Collections.Generic;
using TELRELIN;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using UnityEngine;

public class MessageReply : UIListElementBase<MessageReply>
{
    public UILabel m_PostName;
    public UILabel m_PostContext;
    public UILabel m_PostTime;
    public UILabel m_MessageID;
    public GameObject m_DeleteBtn;

    private M2C_DB_GUILDMSG_DATA m_CurrentMessage;

    void Start()
    { }

    private void Init(M2C_DB_GUILDMSG_DATA message)
    {
        m_CurrentMessage = message;

        if (m_CurrentMessage == null)
        {
            Destroy(gameObject);
            return;
        }

        if (m_CurrentMessage.lPostID != m_CurrentMessage.lUniqueID)
        {
            if (m_PostName != null)
            {
                m_PostName.text = string.Format("{0}{1}",m_CurrentMessage.pPostName,_STRINGDATA_.GetData(3021).pString);
            }

            if(m_DeleteBtn != null)
            {
                m_DeleteBtn.SetActive(IsCompetenceMember());
            }
        }
        else
        {
            if (m_PostName != null)
            {
                m_PostName.text = m_CurrentMessage.pPostTitle;
            }

            if (m_DeleteBtn != null)
            {
                m_DeleteBtn.SetActive(false);
            }

        }

        if (m_PostTime != null)
        {
            m_PostTime.text = new System.DateTime(m_CurrentMessage.lPostTime).ToString("yyyy-MM-dd");
        }

        if (m_PostContext != null)
        {
            m_PostContext.text = m_CurrentMessage.pPostContent;
        }

        if (m_DeleteBtn != null)
        {
            UIEventListener.Get(m_DeleteBtn).onClick = OnDeleteBtnClick;
        }

        SetListener();
    }

    private bool IsCompetenceMember()
    {
        return UIBase<GuildControll>.Self.CurrentMember.cType == 4 || UIBase<GuildControll>.Self.CurrentMember.cType == 3;
    }

    private void SetListener()
    {

        if (m_DeleteBtn != null)
        {
            UIEventListener.Get(m_DeleteBtn).onClick = OnDeleteBtnClick;
        }
    }

    private void OnDeleteBtnClick(GameObject receivedActive)
    {
        m_CurrentSelect = this;
        CommonAskWnd.CreateCommonYesNoWnd(string.Empty,_STRINGDATA_.GetData(1223).pString,RequestDeletePostReply);
    }

    private bool RequestDeletePostReply()
    {
        TELRELIN.NetworkTasks.NetworkTask.PostPacket(new C2M_DeletePostGuildMsg() { lPostID = m_CurrentMessage.lPostID,lUniqID = m_CurrentMessage.lUniqueID});

        return true;
    }

    public void OnResponseDeleteReplySuccess(M2C_DeletePostGuildMsg protocol)
    {
        switch (protocol.cResult)
        {
            case 0:
                CommonAskWnd.CreateCommonAskWnd(string.Empty,_STRINGDATA_.GetData(3018).pString);
                MessageReply.Create(protocol.GuildMsgAll);
                UIBaseAnime<MessageReplyWnd>.Self.Open();
                break;
            case 1:
                CommonAskWnd.CreateCommonAskWnd(string.Empty, _STRINGDATA_.GetData(3000).pString);
                break;
            default:
                break;
        }
    }

    public static List<MessageReply> Create(M2C_DB_GUILDMSG_DATA[] messageReplyArray)
    {
        m_SelfList = new List<MessageReply>();

        if (messageReplyArray.Length <= 0 || UIBaseAnime<MessageReplyWnd>.Self == null)
        {
            return m_SelfList;
        }

        GameObject objElementSrc = ElementCreate("CalraRio/FriendWnd/", typeof(MessageReply).Name);

        if (objElementSrc != null)
        {
            int i = 1;

            foreach (var message in messageReplyArray)
            {
                if (message.lUniqueID != message.lPostID)
                {
                    continue;
                }

                GameObject objElement = Instantiate(objElementSrc) as GameObject;

                if (objElement != null)
                {
                    MessageReply wnd = objElement.GetComponent<MessageReply>();

                    if (wnd == null)
                    {
                        Destroy(objElement);
                    }
                    else
                    {
                        if (i >= 100)
                        {
                            continue;
                        }

                        m_SelfList.Add(wnd);

                        wnd.transform.parent = UIBaseAnime<MessageReplyWnd>.Self.m_ListGrid.transform;
                        wnd.transform.localPosition = Vector3.zero;

                        wnd.gameObject.name = string.Format("Reply_{0}", "0");

                        wnd.m_MessageID.text = string.Format("#{0}",i.ToString());

                        wnd.Init(message);

                        objElement.SetActive(true);
                    }
                }
            }

            foreach (var message in messageReplyArray)
            {
                if (message.lUniqueID == message.lPostID)
                {
                    continue;
                }

                GameObject objElement = Instantiate(objElementSrc) as GameObject;

                if (objElement != null)
                {
                    MessageReply wnd = objElement.GetComponent<MessageReply>();

                    if (wnd == null)
                    {
                        Destroy(objElement);
                    }
                    else
                    {
                        if (i >= 100)
                        {
                            continue;
                        }

                        m_SelfList.Add(wnd);

                        wnd.transform.parent = UIBaseAnime<MessageReplyWnd>.Self.m_ListGrid.transform;
                        wnd.transform.localPosition = new Vector3(0, -250* i, 0);

                        wnd.gameObject.name = string.Format("Relpy_{0}", i.ToString());
                        wnd.m_MessageID.text = string.Format("#{0}", i.ToString());

                        i++;
                        wnd.Init(message);

                        objElement.SetActive(true);
                    }
                }
            }

            Destroy(objElementSrc);
        }

        return m_SelfList;
    }
}
