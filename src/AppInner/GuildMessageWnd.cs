/*
 * Shows a guild's message board as an animated list window, kept as a single instance in m_Self.
 * Create removes any earlier instance, loads the prefab, then fills the name-to-member map and the
 * message list. Open wires the buttons and gathers the GuildMessage rows before BaseListOpen runs.
 * Leave registers MenuLeave and starts BaseListLeave. MenuLeave opens the next window by its
 * LeaveType name, destroys this one and clears m_Self. GuildMessageEditWnd calls back into
 * UpdateAllMember, UpdateAllMessage, Open and BackToFriend.
 */
using UnityEngine;
using System.Collections.Generic;

using FY;
using FY.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class GuildMessageWnd : UIBaseAnime<GuildMessageWnd>
{
    //UI
    private UIGrid m_GridUI;
    public GameObject m_BackBtn;
    public GameObject m_PostMessageBtn;
    /// <summary>
    /// The names of these values are the strings that MenuLeave switches on, passed through
    /// ToString().
    /// </summary>
    public enum LeaveType
    {
        None = 0,
        GuildControll = 1,
        MessageReply = 2,
    }

    /// <summary>
    /// UpdateAllMessage sets the visible range to 0..19 inclusive, which is 20 rows.
    /// </summary>
    private int m_ListStart;
    private int m_ListEnd;

    //所有的公会消息
    List<M2C_DB_GUILDMSG_DATA> m_AllMessageList = new List<M2C_DB_GUILDMSG_DATA>();

    /// <summary>
    /// Guild members keyed by pName, rebuilt by UpdateAllMember and read by GetMemberByName.
    /// </summary>
    private Dictionary<string, DB_GUILDMEMBER_DATA> m_NameMemberList = new Dictionary<string, DB_GUILDMEMBER_DATA>();

    public UIGrid GridUI
    {
        get { return m_GridUI; }
    }

    private int ListStart
    {
        get { return m_ListStart; }
    }

    private int ListEnd
    {
        get { return m_ListEnd; }
    }
	// Use this for initialization
	void Start () 
    {
	
	}

    public void Open()
    {
        SetListener();

        CleanUpMenuUnit();

        // Each row's local x is set to -750 and its y and z are kept, so the row is moved only
        // sideways before it joins m_MenuObjectList.
        foreach (GuildMessage message in GuildMessage.SelfList)
        {
            message.transform.localPosition =
                new Vector3(-750f, message.transform.localPosition.y, message.transform.localPosition.z);

            m_MenuObjectList.Add(message.gameObject);
        }
        
        UIBaseAnime<GuildMessageWnd>.m_Self.BaseListOpen();
    }

    public void Leave(string pNextWnd)
    {
        // MenuLeave is registered as m_MenuFunc before BaseListLeave starts, so the routing below
        // uses this same pNextWnd.
        m_MenuFunc = MenuLeave;

        BaseListLeave(pNextWnd);
    }

    void MenuLeave(string pNextWnd)
    {
        switch (pNextWnd)
        {
            case "GuildControll":
                {
                    UIBase<GuildControll>.Self.Open(UIBase<GuildControll>.Self.MemberType);
                    break;
                }
            case "MessageReply":
                {
                    if (UIBaseAnime<MessageReplyWnd>.Self != null)
                    {
                        UIBaseAnime<MessageReplyWnd>.Self.Open();
                    }

                    break;
                }
            default:
                {
                    // The default branch covers LeaveType.None from BackToFriend. It reopens the
                    // friend window and also removes the GuildControll object.
                    UIBase<GuildControll>.Self.m_FriendWndControll.Open();
                    if (UIBase<GuildControll>.Self.gameObject != null)
                    {
                        Destroy(UIBase<GuildControll>.Self.gameObject);
                    }
                    break;
                }
        }

        DestroyImmediate(gameObject);

        // Clearing the singleton lets Create and Self callers see that no message window is open.
        UIBaseAnime<GuildMessageWnd>.m_Self = null;
    }

    void SetListener()
    {
        if (m_BackBtn != null)
        {
            UIEventListener.Get(m_BackBtn).onClick = OnBackBtnClick;
        }

        if (m_PostMessageBtn != null)
        {
            UIEventListener.Get(m_PostMessageBtn).onClick = OnPostMessageBtnClick;
        }
    }

    public void UpdateAllMember(DB_GUILDMEMBER_DATA[] memberList)
    {
        m_NameMemberList.Clear();
        // A null array throws here. A repeated pName makes Dictionary.Add throw ArgumentException,
        // which leaves the map only partly filled.
        foreach (DB_GUILDMEMBER_DATA member in memberList)
        {
            UIBaseAnime<GuildMessageWnd>.m_Self.m_NameMemberList.Add(member.pName, member);
        }
    }

    public void UpdateAllMessage(M2C_DB_GUILDMSG_DATA[] messageArray)
    {
        UIBaseAnime<GuildMessageWnd>.m_Self.m_AllMessageList.Clear();
        foreach (M2C_DB_GUILDMSG_DATA message in messageArray)
        {
            UIBaseAnime<GuildMessageWnd>.m_Self.m_AllMessageList.Add(message);
        }

        List<GuildMessage> creatList = GuildMessage.Create(messageArray);
        m_ListStart = 0;
        // The end index is inclusive, so the first page is rows 0 to 19.
        m_ListEnd = 19;

        m_GridUI = m_ListGrid.GetComponent<UIGrid>();
        if (m_GridUI != null)
        {
            m_GridUI.Reposition();
        }

        
    }

    private void OnBackBtnClick(GameObject receivedActive)
    {
       	Leave(LeaveType.GuildControll.ToString());
    }

    private void OnPostMessageBtnClick(GameObject receivedActive)
    {
        GuildMessageEditWnd.Create(UIBase<GuildControll>.Self.CurrentMember);
    }


    public DB_GUILDMEMBER_DATA GetMemberByName(string pName)
    {
        DB_GUILDMEMBER_DATA member = new DB_GUILDMEMBER_DATA();
        // When the name is absent, TryGetValue overwrites member with the type's default value, so
        // the freshly built instance is never returned.
        if(!m_NameMemberList.TryGetValue(pName,out member))
        {
            return member;
        }

        return member;
    }

    public bool BackToFriend()
    {
        Leave(LeaveType.None.ToString());
        // Returns bool so it can be passed as a CommonAskWnd.Func button callback, as
        // GuildMessageEditWnd does.
        return true;
    }

    public static GuildMessageWnd Create(Transform parentTransform, M2C_DB_GUILDMSG_DATA[] messageArray, DB_GUILDMEMBER_DATA[] memberList )
    {
        // Only one message window may exist, so an earlier one is destroyed right away before a
        // new one is built.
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
        if(parentTransform == null)
            return m_Self;

        //获取窗体路径
        //创建
        GameObject obj = Create(parentTransform, //父物体
	        "THSGUIEx/FriendWnd/",//父物体路径
            typeof(GuildMessageWnd).Name);//窗体名字

        if (obj != null)
        {
            m_Self = obj.GetComponent<GuildMessageWnd>();
            if (m_Self == null)
            {
                Destroy(obj);
            }
            else
            {
                obj.SetActive(true);

                // m_Self must be set before these calls, because both methods write through
                // m_Self. Members are loaded before messages.
                m_Self.UpdateAllMember(memberList);
                m_Self.UpdateAllMessage(messageArray);
            }
        }

        return m_Self;
    }
}
