/*
 * Drives a rank menu screen that slides a title and a column of menu entries in from the left and
 * back out again, using staggered coroutines. Open runs Init, which adds or removes an
 * activity-rank entry depending on whether the player has activity data, then starts one slide-in
 * coroutine per entry. Leaving reverses the slide; when entry 0 finishes, the title slides out,
 * Resume resets and hides everything, and the target string picks what follows. While in RANK_SUB,
 * input is forwarded to the sub control. m_MenuLock blocks a second leave or rank request until a
 * response, a timeout or the title exit clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RankControl: MonoBehaviour
{
    public enum Scene
    {
        MAIN,
        RANK_SUB,
    };
    /// <summary>
    /// Chooses whether ChangeScene and TouchBack act here or forward to m_RankSubControl; Open sets
    /// MAIN and the "SubRank" exit sets RANK_SUB.
    /// </summary>
    public Scene m_NowScene;
    public GameObject m_Title;
    public GameObject m_Menu;
    public GameObject m_ActivityRankObj;
    public List<GameObject> m_MenuList = new List<GameObject>();
    public UIPanel m_MenuPanel;
    public UILabel m_ActivityRankName;

    /// <summary>
    /// World position of the title, captured in Init before the title is shifted off-screen; it is
    /// the slide-in target and the slide-out origin.
    /// </summary>
    private Vector3 m_TitleStartPos;

    [HideInInspector]
    public MainScreenControll m_MainScreenControll;
    [HideInInspector]
    public RankSubControl m_RankSubControl;
    [HideInInspector]
    public VestigesWndControll m_VestigesWndControll;

    /// <summary>
    /// Stagger step in seconds between entries starting to move; with 0.05, six entries in the
    /// visible window start at 0, 0.05 and so on up to 0.25.
    /// </summary>
    public float m_fMoveTimeDelta = 0.05f;
    /// <summary>
    /// Used as each slide's duration in seconds, since the factor is elapsed time divided by this
    /// value.
    /// </summary>
    public float m_fMoveSpeed = 0.1f;
    private bool m_MenuLock;
    /// <summary>
    /// Last rank type received in GetRankResponse, handed to the sub control when it opens.
    /// </summary>
    private uint m_RankType = 1;

    public void ChangeScene(string pNextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave(pNextWnd);
                break;
            case Scene.RANK_SUB:
                m_RankSubControl.ChangeScene(pNextWnd);
                break;
        }
    }

    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Back();
                break;
            case Scene.RANK_SUB:
                m_RankSubControl.TouchBack();
                break;
        }
    }

    void Init()
    {
        // Captured before the -750 offset so the title's resting place is still known.
        m_TitleStartPos = m_Title.transform.position;
        m_Title.transform.position += new Vector3(-750, 0, 0);

        string activityName = GData.PlayerParams.GetActivityName();
        string rewardItem = GData.PlayerParams.GetActivityItem();
        if (activityName != string.Empty && rewardItem != string.Empty)
        {
            // The Contains check stops a repeated Init from adding the entry twice; the entry goes
            // one 165-unit slot below the last entry, so with two entries it lands at y = -330.
            if (!m_MenuList.Contains(m_ActivityRankObj))
            {
                m_ActivityRankObj.SetActive(true);
                m_ActivityRankObj.transform.localPosition = new Vector3(0, m_MenuList.Count * -165, m_ActivityRankObj.transform.localPosition.z);
                m_MenuList.Add(m_ActivityRankObj);
            }
            // String 1403 is used as a format with the reward item filling its placeholder.
            m_ActivityRankName.text = string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(1403).pString, rewardItem);
        }
        else
        {
            if (m_MenuList.Contains(m_ActivityRankObj))
            {
                m_MenuList.Remove(m_ActivityRankObj);
            }
            m_ActivityRankObj.SetActive(false);
        }

        // Parks every entry off-screen so entries still waiting on their delay are hidden;
        // MenuOpen itself always slides from x = -750 to 0.
        foreach (GameObject tmp in m_MenuList)
        {
            tmp.transform.localPosition = new Vector3(-750, tmp.transform.localPosition.y, tmp.transform.localPosition.z);
        }
        m_Title.SetActive(true);
        m_Menu.SetActive(true);
    }

    /// <summary>
    /// Puts the title and entries back at their resting x before hiding them, so the next Init
    /// starts from known positions.
    /// </summary>
    void Resume()
    {
        m_Title.transform.position = m_TitleStartPos;
        foreach (GameObject tmp in m_MenuList)
        {
            tmp.transform.localPosition = new Vector3(0, tmp.transform.localPosition.y, tmp.transform.localPosition.z);
        }
        m_Title.SetActive(false);
        m_Menu.SetActive(false);
    }

    public void Open()
    {
        this.m_NowScene = Scene.MAIN;
        Init();

        //Slide In
        StartCoroutine(TitleOpen());

        // First entry visible in the clipped panel at 156 units per row; clipRange.y = -312 gives
        // begin 2 and end 7.
        int nBeginIndex = (int)(m_MenuPanel.clipRange.y / -156);
        int nEndIndex = (int)(m_MenuPanel.clipRange.y / -156) + 5;

        float fDelayTime = 0;
        // Entries above the window start at once, entries below wait five steps, and those inside
        // wait by their offset, so i = 4 with begin 2 waits 0.1 s.
        for (int i = 0; i < m_MenuList.Count; ++i)
        {
            if (i < nBeginIndex)
            {
                fDelayTime = m_fMoveTimeDelta * 0;
            }
            else if (i > nEndIndex)
            {
                fDelayTime = m_fMoveTimeDelta * 5;
            }
            else
            {
                fDelayTime = m_fMoveTimeDelta * (i - nBeginIndex);
            }

            StartCoroutine(MenuOpen(i, fDelayTime));
        }
    }

    void Leave(string pNextWnd)
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;

        int nBeginIndex = (int)(m_MenuPanel.clipRange.y / -156);
        int nEndIndex = (int)(m_MenuPanel.clipRange.y / -156) + 5;

        float fDelayTime = 0;
        // Runs bottom-up: entry nEndIndex leaves first, nBeginIndex waits five steps, and entries
        // above the window also wait five, so entry 0, which triggers the title exit, is among the
        // last to move.
        for (int i = m_MenuList.Count - 1; i >= 0; --i)
        {
            if (i < nBeginIndex)
            {
                fDelayTime = m_fMoveTimeDelta * 5;
            }
            else if (i > nEndIndex)
            {
                fDelayTime = m_fMoveTimeDelta * 0;
            }
            else
            {
                fDelayTime = m_fMoveTimeDelta * (nEndIndex - i);
            }

            StartCoroutine(MenuLeavel(i, pNextWnd, fDelayTime));
        }
    }

    void Back()
    {
        Leave("Back");
    }

    /// <summary>
    /// Posts a rank request of type 1 and keeps the menu locked until GetRankResponse or OnTimeout
    /// clears it; ActivityRank does the same with type 101.
    /// </summary>
    void LevelRank()
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;

        TELRELIN.NetworkTasks.NetworkTask.PostPacket(new TELRELIN.Network.Protocols.GameClient.GameServer.C2M_GetRank()
        {
            RankType = 1
        }, this);
    }

    void ActivityRank()
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;

        TELRELIN.NetworkTasks.NetworkTask.PostPacket(new TELRELIN.Network.Protocols.GameClient.GameServer.C2M_GetRank()
        {
            RankType = 101
        }, this);
    }

    public void GetRankResponse(uint RankType)
    {
        m_RankType = RankType;
        // The lock is released only so Leave can take it again for the exit slide; the stored type
        // is used once the title has left.
        m_MenuLock = false;
        Leave("SubRank");
    }
    void OnTimeout()
    {
        m_MenuLock = false;
    }

    IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            // Factor runs from 0 to 1, moving the title from 750 units left of its start back to
            // the start.
            m_Title.transform.position = m_TitleStartPos + TitleMoveDis * (1 - fFactor);
            yield return new WaitForEndOfFrame();
        }
        // Snaps to the exact end, since the last frame's factor stays below 1.
        m_Title.transform.position = m_TitleStartPos;
    }

    IEnumerator MenuOpen(int nIndex, float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);
        Vector3 MovDis = new Vector3(-750, 0, 0);
        Vector3 StartPos = new Vector3(0, m_MenuList[nIndex].transform.localPosition.y, m_MenuList[nIndex].transform.localPosition.z);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_MenuList[nIndex].transform.localPosition = StartPos + MovDis * (1 - fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_MenuList[nIndex].transform.localPosition = StartPos;
        // Only the last entry's coroutine hides the main screen's TransparentMark once its slide
        // is done.
        if (nIndex >= m_MenuList.Count - 1 && m_MainScreenControll.TransparentMark.activeSelf)
        {
            m_MainScreenControll.TransparentMark.SetActive(false);
        }
    }

    IEnumerator TitleLeavel(string pNextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_Title.transform.position = m_TitleStartPos + TitleMoveDis * fFactor;
            yield return new WaitForEndOfFrame();
        }
        m_Title.transform.position = m_TitleStartPos + TitleMoveDis;

        // Resets and hides the menu before branching, so a reopened menu starts clean.
        Resume();
        m_MenuLock = false;
        switch (pNextWnd)
        {
            case "SubRank":
                m_NowScene = Scene.RANK_SUB;
                // The sub window is loaded once, parented under this object and given a back
                // reference; later visits reuse it.
                if (m_RankSubControl == null)
                {
                    m_RankSubControl = (Instantiate(Resources.Load("THSGUIEx/VestigesWnd/VES_SUB_RANK")) as GameObject).GetComponent<RankSubControl>();
                    m_RankSubControl.transform.parent = transform;
                    m_RankSubControl.m_RankControl = this;
                }
                m_RankSubControl.Open(m_RankType);
                break;
            case "Back":
                m_VestigesWndControll.Open();
                Destroy(this.gameObject);
                break;
            default:
                m_MainScreenControll.LoadNextWnd(pNextWnd);
                Destroy(this.gameObject);
                break;
        }
    }

    IEnumerator MenuLeavel(int nIndex, string pNextWnd, float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);

        Vector3 MovDis = new Vector3(-750, 0, 0);
        Vector3 StartPos = new Vector3(0, m_MenuList[nIndex].transform.localPosition.y, m_MenuList[nIndex].transform.localPosition.z);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_MenuList[nIndex].transform.localPosition = StartPos + MovDis * fFactor;
            yield return new WaitForEndOfFrame();
        }
        m_MenuList[nIndex].transform.localPosition = StartPos + MovDis;
        // Only entry 0 starts the title exit, so the scene switch waits for that entry's slide.
        if (nIndex == 0)
        {
            StartCoroutine(TitleLeavel(pNextWnd));
        }
    }
}
