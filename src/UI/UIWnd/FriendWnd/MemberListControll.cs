/*
 * Drives the guild member list panel. LoadMember builds one MemberSet row per member record, reads
 * the pending application count and calls Open. Open parks the title and rows off to the left,
 * then slides them in with coroutines staggered by each row's place in the visible window. Leave
 * plays the reverse, sliding rows out; when row 0 finishes, TitleLeavel slides the title out,
 * restores positions through Resume, clears m_MenuLock and picks the next window from the NextWnd
 * string. m_NowScene routes back-button presses and window changes, and the hero detail view sets
 * it to DETAIL until its close callback runs.
 */
using TELRELIN.Network.Protocols.GameClient.GameServer;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MemberListControll : UIBase<MemberListControll>
{
    public GameObject m_MemberListTitle;
    public GameObject m_MemberListMenu;
    //申请数量
    public GameObject m_ApplyCount;
    public UILabel m_ApplyCountLabel;

    public UIGrid m_ListGrid;
    public UIPanel m_MemberListPanel;
    public UIDraggablePanel m_MemberListDragPanel;

    public GameObject m_UIEditMember;


    //Member UI打开时间隔
    public float m_MoveTimeDelta   = 0.05f;
    /// <summary>
    /// This is the duration in seconds of each slide, used as the divisor that turns elapsed time
    /// into a 0 to 1 lerp factor.
    /// </summary>
    public float m_MoveSpeed       = 0.1f;

    /// <summary>
    /// World position of the title captured in Init; the title coroutines lerp to or from it with a
    /// 750-unit x offset, and Resume puts the title back here.
    /// </summary>
    private  Vector3 m_MemberListTitleStartPos;
    private  Vector3 m_MemberListStartPos;
    [HideInInspector]
    public GuildControll m_GuildControll;
    [HideInInspector]
    public FriendWndControll m_FriendWndControll;

    /// <summary>
    /// MenuOpen and MenuLeavel look rows up by the index they were started with, so the list must
    /// keep those indices valid until the slides finish.
    /// </summary>
    private List<MemberSet> m_MemberSetList = new List<MemberSet>();

    private DB_GUILDMEMBER_DATA m_NowMember;
    
    private HeroDetail m_HeroDetail;

    /// <summary>
    /// Copied from the player's pending guild application list in LoadMember and shown by Init,
    /// which hides the badge when it is zero.
    /// </summary>
    private int m_CurrentApplyCount;

    public enum Scene
    {
        MAIN,
        FUNTION,
        TIP,
        DETAIL
    }
    public Scene m_NowScene;

    /// <summary>
    /// Only the MAIN scene reacts, by starting the leave animation toward NextWnd; the other scenes
    /// ignore the request.
    /// </summary>
    public void ChangeScene(string NextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave(NextWnd);
                break;

            case Scene.FUNTION:
                break;

            case Scene.TIP:

                break;

            case Scene.DETAIL:
              
                break;
        }
    }

    /// <summary>
    /// MAIN and FUNTION both leave with "Back", DETAIL hands the press to the open hero detail
    /// view, and TIP falls to default and does nothing.
    /// </summary>
    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Back();
                break;

            case Scene.FUNTION:
                Back();
                break;

            case Scene.DETAIL:
                m_HeroDetail.Back();         
                break;

            default:
                break;

        }
    }
    /// <summary>
    /// Must run before the open animations: it records the title's resting position, which
    /// TitleOpen and TitleLeavel lerp against, before moving the title off to the left. It also
    /// pushes every row to x = -750, so MenuOpen starts from the hidden spot.
    /// </summary>
    private void Init()
    {
        m_MemberListTitleStartPos = m_MemberListTitle.transform.position;
        m_MemberListStartPos      = m_MemberListMenu.transform.position;
        m_MemberListTitle.transform.localPosition = new Vector3(-750, 0, 0);
        m_MemberListTitle.SetActive(true);
        m_MemberListMenu.SetActive (true);

        m_ApplyCount.SetActive(m_CurrentApplyCount > 0);
        m_ApplyCountLabel.text = m_CurrentApplyCount.ToString();

        ResetMemberSetListPosition();
    }

    private void ResetMemberSetListPosition()
    {
        foreach(var member in m_MemberSetList)
        {
            // Only x changes, so each row keeps the y and z the grid gave it.
            member.transform.localPosition = new Vector3(-750, member.transform.localPosition.y, member.transform.localPosition.z);
        }
    }

    /// <summary>
    /// Undoes the open state after a leave: the panel is hidden, rows return to x = 0 and the title
    /// to its captured position, so a later Open starts from the layout Init expects.
    /// </summary>
    private void Resume()
    {
        m_MemberListTitle.SetActive(false);
        m_MemberListMenu.SetActive (false);
        foreach (var member in m_MemberSetList)
        {
            member.transform.localPosition = new Vector3(0, member.transform.localPosition.y, member.transform.localPosition.z);
        }
        m_MemberListTitle.transform.position = m_MemberListTitleStartPos;
    }

    public void LoadMember(DB_GUILDMEMBER_DATA[] memberList)
    {
        // Replaces the row list with fresh rows; the apply count is read before Open because Init
        // displays it.
        m_MemberSetList = MemberSet.Create(memberList);
        m_CurrentApplyCount = GData.PlayerParams.m_ApplyGuildList.Count;
        Open ();
    }

	private void Open()
	{
		m_NowScene = Scene.MAIN;
        Init();
        StartCoroutine(TitleOpen());

        // Turns the panel's clip offset into the first row index of the cascade, truncating toward
        // zero; e.g. clipRange.y = -330 gives FirstIndex 2 and FinalIndex 7.
        int FirstIndex = (int)(m_MemberListPanel.clipRange.y / -165);
		int FinalIndex = (int)(m_MemberListPanel.clipRange.y / -165) + 5;

        float nDelayTime = 0;
        // Rows inside the window enter in a cascade, rows before it start at once and rows after
        // it wait five steps. With the values above and the default 0.05 s step, row 4 waits 0.1 s
        // and row 9 waits 0.25 s.
        for (int i = 0; i < m_MemberSetList.Count; i++)
        {
            if (i < FirstIndex)
            {
                nDelayTime = m_MoveTimeDelta * 0;
                
            }
            else if (i > FinalIndex)
            {
                nDelayTime = m_MoveTimeDelta * 5;
            }
            else
            {
                nDelayTime = m_MoveTimeDelta * (i - FirstIndex);
            }

            StartCoroutine(MenuOpen(i, nDelayTime));
        }
	}

    /// <summary>
    /// Set by Leave so that any further leave request is ignored while the exit runs; TitleLeavel,
    /// MemberListIsFail and OnTimeout clear it.
    /// </summary>
    bool m_MenuLock = false;
	private void Leave(string NextWnd)
	{
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;

        // With no rows there is no row 0 to chain TitleLeavel, so the title exit is started
        // directly.
        if (m_MemberSetList.Count > 0)
        {
            int FirstIndex = (int)(m_MemberListPanel.clipRange.y / -165);
            int FinalIndex = (int)(m_MemberListPanel.clipRange.y / -165) + 5;

            float nDelayTime = 0;

            // Mirror of Open: rows after the window leave first, visible ones cascade upward and
            // rows before it wait five steps. E.g. 10 rows with FirstIndex 2 and FinalIndex 7: row
            // 7 waits 0, row 4 waits 0.15 s and row 2 waits 0.25 s. With only 3 rows the delay is
            // (2 - i) steps, so row 0 goes last.
            for (int i = m_MemberSetList.Count - 1; i >= 0; i--)
            {
                if (i < FirstIndex)
                {
                    nDelayTime = m_MoveTimeDelta * 5;
                }
                else if (i > FinalIndex)
                {
                    nDelayTime = m_MoveTimeDelta * 0;
                }
                else
                {
                    nDelayTime = m_MoveTimeDelta * (m_MemberSetList.Count > 5 ? FinalIndex - i : m_MemberSetList.Count - 1 - i);
                }

                StartCoroutine(MenuLeavel(i, NextWnd, nDelayTime));
            }
        }
        else
        {
            StartCoroutine(TitleLeavel(NextWnd));
        }
	}


    public void Back()
    {
        Leave("Back");
    }

	public void Change()
	{
        Leave("Change");
	}

    public void ApplyListOpen()
    {
        m_GuildControll.ApplyListOpen();
    }

    /// <summary>
    /// Builds the hero detail view on the first click and reuses it afterwards. While it is shown
    /// the main camera is off and the scene is DETAIL; DetailClose, set as its close callback,
    /// restores both.
    /// </summary>
    void IconClick(DB_HERO_DATA Hero, HeroSet NowHero)
    {
        if (m_HeroDetail == null)
        {
            m_HeroDetail = (Instantiate(Resources.Load("THSGUIEx/HeroWnd/HeroDetail")) as GameObject).GetComponent<HeroDetail>();
            m_HeroDetail.gameObject.transform.parent = gameObject.transform;						
        }
        m_NowScene = Scene.DETAIL;
        GData.m_CameraMain.gameObject.SetActive(false);
        m_HeroDetail.gameObject.SetActive(true);
        m_HeroDetail.m_Close = DetailClose;
        m_HeroDetail.SetData(Hero);
        m_HeroDetail.StartTextRun();
    }

    void DetailClose()
    {
        m_NowScene = Scene.MAIN;
        GData.m_CameraMain.gameObject.SetActive(true);
    }
    //申请成功
    bool MemberListIsSuccess()
    {
        // Both results move to FUNTION, so TouchBack still calls Back; only the failure path also
        // releases m_MenuLock.
        m_NowScene = Scene.FUNTION;
        return true;
    }
    //申请失败
    bool MemberListIsFail()
    {
        m_NowScene = Scene.FUNTION;
        m_MenuLock = false;
        return true;
    }

    /// <summary>
    /// Releases the leave lock without touching the scene, so Leave can run again.
    /// </summary>
    void OnTimeout()
    {
        m_MenuLock = false;
    }
    //最顶层的UI的动画
    IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);

        // Time-based lerp from 750 units left of the resting spot back to it; the loop exits
        // before the factor reaches 1, so the final line snaps the title exactly into place.
        float startTime = Time.time;
        while (Time.time - startTime < m_MoveSpeed)
        {
            float factor = (Time.time - startTime) / m_MoveSpeed;
            m_MemberListTitle.transform.position = Vector3.Lerp(m_MemberListTitleStartPos + TitleMoveDis, m_MemberListTitleStartPos, factor);
            yield return new WaitForEndOfFrame();
        }
        m_MemberListTitle.transform.position = m_MemberListTitleStartPos;
    }

    /// <summary>
    /// Menu动画
    /// </summary>
    /// <param name="DelayTime"></param>
    /// <returns></returns>
    IEnumerator MenuOpen(int Index, float DelayTime)
    {
        // The row's resting spot is x = 0 in local space, read after the delay so the grid's
        // current y and z are kept.
        yield return new WaitForSeconds(DelayTime);
        Vector3 MovDis = new Vector3(-750, 0, 0);
        Vector3 StartPos = new Vector3(0, m_MemberSetList[Index].transform.localPosition.y, m_MemberSetList[Index].transform.localPosition.z);
        float startTime = Time.time;

        while (Time.time - startTime < m_MoveSpeed)
        {
            float factor = (Time.time - startTime) / m_MoveSpeed;
            m_MemberSetList[Index].transform.localPosition = Vector3.Lerp(StartPos + MovDis, StartPos, factor);
            yield return new WaitForEndOfFrame();
        }
        m_MemberSetList[Index].transform.localPosition = StartPos;
    }



    IEnumerator TitleLeavel(string NextWnd)
    {
        //导航栏
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        float startTime = Time.time;

        while (Time.time - startTime < m_MoveSpeed)
        {
            float factor = (Time.time - startTime) / m_MoveSpeed;
            m_MemberListTitle.transform.position = Vector3.Lerp(m_MemberListTitleStartPos, m_MemberListTitleStartPos + TitleMoveDis, factor);

            yield return new WaitForEndOfFrame();
        }
        m_MemberListTitle.transform.position = m_MemberListTitleStartPos + TitleMoveDis;

        // Restores the layout and unlocks before switching. "Change" asks the guild controller to
        // leave toward the apply list, and "Back" reopens the guild view with its current member
        // type. Any other name goes to the main screen, and the whole friend window is destroyed.
        Resume();
        m_MenuLock = false;
		switch(NextWnd)
		{
		case "Change":
			if(GuildControll.Self != null)
			{
				GuildControll.Self.Leave("ApplyListControll");
			}
			DestroyImmediate(gameObject);
			break;
			
		case "Back":
			m_GuildControll.Open(m_GuildControll.MemberType);
			DestroyImmediate(gameObject);
			break;

		default:
			
			m_FriendWndControll.m_MainScreenControll.LoadNextWnd(NextWnd);
			DestroyImmediate(m_FriendWndControll.gameObject);
			
			break;
		}
    }

    /// <summary>
    /// Refills the same list object in place from MemberSet.SelfList, so later animations index the
    /// rows currently listed there.
    /// </summary>
    public void ResetMemberList()
    {
        m_MemberSetList.Clear();
        foreach(var member in MemberSet.SelfList)
        {
            m_MemberSetList.Add(member);
        }
    }
    IEnumerator MenuLeavel(int Index, string NextWnd, float DelayTime)
	{
       
        yield return new WaitForSeconds(DelayTime);
        Vector3 MovDis = new Vector3(-750, 0, 0);
        Vector3 StartPos = new Vector3(0, m_MemberSetList[Index].transform.localPosition.y, m_MemberSetList[Index].transform.localPosition.z);
        float startTime = Time.time;

        while (Time.time - startTime < m_MoveSpeed)
        {
            float factor = (Time.time - startTime) / m_MoveSpeed;
            m_MemberSetList[Index].gameObject.transform.localPosition = Vector3.Lerp(StartPos, StartPos + MovDis, factor);
            yield return new WaitForEndOfFrame();
        }
        m_MemberSetList[Index].transform.localPosition = StartPos + MovDis;
		// Leave gives row 0 the largest delay it hands out, so its finish chains the title exit
		// and the window switch.
		if(Index == 0)
		{
            StartCoroutine(TitleLeavel(NextWnd));
		}
        

	}
    /// <summary>
    /// Keeps one live instance: any earlier one is destroyed first, and a null parent just returns
    /// null. A prefab without this component is discarded and null returned.
    /// </summary>
    public static MemberListControll Create(Transform parentTransform)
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
        {
            return m_Self;
        }


        GameObject uiObj = Create(parentTransform, "THSGUIEx/FriendWnd/", "MemberList");
        if (uiObj != null)
        {
            m_Self = uiObj.GetComponent<MemberListControll>();

            if (m_Self == null)
            {
                Destroy(uiObj);
            }
        }
        return m_Self;
    }
}
