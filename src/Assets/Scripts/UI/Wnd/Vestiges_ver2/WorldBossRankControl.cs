/*
 * Shows a world boss ranking list that slides in from the left and slides out again before handing
 * control back. Open sorts the player's world boss rank entries by current or last score and
 * builds one row prefab per entry under the grid, 165 units apart. It then staggers per-row
 * slide-in coroutines so the rows near the panel's visible band arrive one after another. Leave
 * runs the reverse: rows slide out, the title slides out after row 0 finishes, and Resume restores
 * the resting layout. The window then either reopens the point view and destroys itself or
 * forwards the next window name, while m_MenuLock blocks a second leave until that chain ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.GameData;

public class WorldBossRankControl : MonoBehaviour {
    /// <summary>
    /// Delay step in seconds between consecutive rows' slide animations.
    /// </summary>
    public float m_fMoveTimeDelta = 0.05f;
    /// <summary>
    /// This is the duration in seconds of each slide, used as the lerp period, not a speed.
    /// </summary>
    public float m_fMoveSpeed = 0.1f;
    public GameObject m_RankTitle;
    public GameObject m_RankMenu;
    public Transform m_RankGrid;
    public UIPanel m_RankPanel;

    [HideInInspector]
    public VestigesPointControll m_VestigesPointControll;

    Vector3 m_RankTitleStartPos;
    /// <summary>
    /// Set when a leave starts and cleared by TitleLeavel, so repeated back or scene-change touches
    /// during the exit animation are ignored.
    /// </summary>
    bool m_MenuLock = false;
    /// <summary>
    /// Selects the LastScore and LastRank fields instead of Score and Rank for sorting, ranking and
    /// display.
    /// </summary>
    bool m_IsLast = false;

    /// <summary>
    /// Row instances in rank order; row i sits at local y = i * -165.
    /// </summary>
    List<GameObject> m_RankList = new List<GameObject>();

    public enum Scene{
        MAIN
    }
    public Scene m_NowScene;
    /// <summary>
    /// Only MAIN exists, so any scene change runs the leave animation.
    /// </summary>
    public void ChangeScene(string NextWnd) {
        switch (m_NowScene) {
            case Scene.MAIN :
                Leave(NextWnd);
                break;
        }
    }
    public void TouchBack() {
        switch (m_NowScene) {
            case Scene.MAIN :
                Back();
                break;
        }
    }

    /// <summary>
    /// Forwards to the point control, which handles moving to the named window.
    /// </summary>
    public void ChangeSceneDestory(string NextWnd) {
        m_VestigesPointControll.ChangeSceneDestory(NextWnd);
    }

    /// <summary>
    /// Records the title's resting position, then moves it 750 units left so TitleOpen can slide it
    /// back; it must run before TitleOpen, which lerps toward the stored position.
    /// </summary>
    void Init() {
        m_RankTitleStartPos = m_RankTitle.transform.position;
        m_RankTitle.transform.position += new Vector3(-750f, 0f, 0f);

        m_RankTitle.SetActive(true);
        m_RankMenu.SetActive(true);
    }
    /// <summary>
    /// Returns everything to its resting state after the exit: title and menu hidden, rows at x 0,
    /// title at the stored position.
    /// </summary>
    void Resume() {
        m_RankTitle.SetActive(false);
        m_RankMenu.SetActive(false);
        foreach (var v in m_RankList) {
            v.transform.localPosition = new Vector3(0f, v.transform.localPosition.y, v.transform.localPosition.z);
        }
        m_RankTitle.transform.position = m_RankTitleStartPos;
    }

    /// <summary>
    /// LoadRank runs first so the rows exist before they are pushed 750 units left.
    /// </summary>
    public void Open(bool IsLast) {
        m_NowScene = Scene.MAIN;
        m_IsLast = IsLast;
        LoadRank();
        Init();

        foreach (var v in m_RankList) {
            v.transform.localPosition = new Vector3(-750f, v.transform.localPosition.y, v.transform.localPosition.z);
        }

        StartCoroutine(TitleOpen());

        // Dividing the panel clip centre's y by the -165 row spacing gives the first visible row
        // index; for example, a clip y of -330 gives start 2 and end 7.
        int nIndexStart = (int)(m_RankPanel.clipRange.y / -165f);
        int nIndexEnd = (int)(m_RankPanel.clipRange.y / -165f) + 5;

        float fTimeDelta = 0;
        // With start 2 and a delta of 0.05, rows 0 to 2 move at once, rows 3 to 6 wait 0.05 to 0.2
        // s, and rows 7 onward all wait 0.25 s, so only the visible band staggers.
        for (int i = 0; i < m_RankList.Count; ++i) {
            if (i <= nIndexStart) {
                fTimeDelta = m_fMoveTimeDelta * 0;
            }
            else if (i >= nIndexEnd) {
                fTimeDelta = m_fMoveTimeDelta * 5;
            }
            else {
                fTimeDelta = m_fMoveTimeDelta * (i - nIndexStart);
            }
            StartCoroutine(MenuOpen(i, fTimeDelta));
        }
    }

    void Leave(string NextWnd) {
        if (m_MenuLock)
            return;
        m_MenuLock = true;

        // With no rows there is nothing to wait for, so the title leaves immediately.
        if (m_RankList.Count > 0) {
            int nIndexStart = (int)(m_RankPanel.clipRange.y / -165f);
            int nIndexEnd = (int)(m_RankPanel.clipRange.y / -165f) + 5;

            float fTimeDelta = 0;
            // Walks from the last row so lower rows leave first. With more than five rows, rows
            // above start wait the longest (5 steps), rows past end go at once, and the rest wait
            // (end - i) steps. With five or fewer rows, row i waits (Count - 1 - i) steps, so row
            // 0 leaves last.
            for (int i = m_RankList.Count - 1; i >= 0; --i) {
                if (i < nIndexStart && m_RankList.Count > 5) {
                    fTimeDelta = m_fMoveTimeDelta * 5;
                }
                else if (i > nIndexEnd && m_RankList.Count > 5) {
                    fTimeDelta = m_fMoveTimeDelta * 0;
                }
                else if (m_RankList.Count > 5) {
                    fTimeDelta = m_fMoveTimeDelta * (nIndexEnd - i);
                }
                else {
                    fTimeDelta = m_fMoveTimeDelta * (m_RankList.Count - 1 - i);
                }
                // Only row 0's completion starts the title exit.
                StartCoroutine(MenuLeavel(i, NextWnd, fTimeDelta));
            }
        }
        else {
            StartCoroutine(TitleLeavel(NextWnd));
        }
    }

    void Back() {
        Leave("Back");
    }

    void LoadRank() {
        // Destroy takes effect later, so DetachChildren empties the grid right away before the new
        // rows are added.
        m_RankList.Clear();
        for (int i = 0; i < m_RankGrid.childCount; ++i) {
            Destroy(m_RankGrid.GetChild(i).gameObject);
        }

        m_RankGrid.DetachChildren();
        // Sorts the shared list from player params in place, highest score first.
        List<DB_WORLDBOSS_DATA> Ranks = GData.PlayerParams.m_WorldBossRanks;
        if (m_IsLast) {
            Ranks.Sort((DB_WORLDBOSS_DATA x, DB_WORLDBOSS_DATA y) => {
                return y.LastScore.CompareTo(x.LastScore);
            } );
        }
        else {
            Ranks.Sort((DB_WORLDBOSS_DATA x, DB_WORLDBOSS_DATA y) => {
                return y.Score.CompareTo(x.Score);
            } );
        }

        Object Load = Resources.Load("THSGUIEx/VestigesWnd/WorldBossRank");
        for (int i = 0; i < Ranks.Count; ++ i) {
            GameObject WorldBoss = Instantiate(Load) as GameObject;
            WorldBossRankSet Set = WorldBoss.GetComponent<WorldBossRankSet>();
            Set.transform.parent = m_RankGrid;
            // This row spacing of 165 is the same value Open and Leave divide the clip offset by.
            Set.transform.localPosition = new Vector3(0, i * -165, 0);
            if (m_IsLast) {
                // Equal scores reuse the previous entry's rank, so scores 900, 900, 700 get ranks
                // 1, 1, 3. The computed rank is written back into the shared entry before SetData
                // reads it.
                Ranks[i].LastRank = (i > 0 && Ranks[i].LastScore == Ranks[i - 1].LastScore) ? Ranks[i - 1].LastRank : (uint)(i + 1);
            }
            else {
                Ranks[i].Rank = (i > 0 && Ranks[i].Score == Ranks[i - 1].Score) ? Ranks[i - 1].Rank : (uint)(i + 1);
            }
            Set.SetData(Ranks[i], m_IsLast);
            m_RankList.Add(WorldBoss);
        }
    }

    /// <summary>
    /// Lerps the title from 750 units left of its resting spot back to it over m_fMoveSpeed
    /// seconds, then snaps to the exact end in case the last frame stopped short.
    /// </summary>
    IEnumerator TitleOpen() {
        Vector3 TitleMoveDis = new Vector3(-750f, 0f, 0f);
        float fStartTime = Time.time;
        while ((Time.time - fStartTime) < m_fMoveSpeed) {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_RankTitle.transform.position = Vector3.Lerp(m_RankTitleStartPos + TitleMoveDis, m_RankTitleStartPos, fFactor);

            yield return new WaitForEndOfFrame();
        }
        m_RankTitle.transform.position = m_RankTitleStartPos;
    }

    /// <summary>
    /// Waits the staggered delay, then slides the row from x -750 to x 0, keeping its y and z.
    /// </summary>
    IEnumerator MenuOpen(int nIndex, float fDelayTime) {
        yield return new WaitForSeconds(fDelayTime);
        Vector3 MovDis = new Vector3(-750f, 0f, 0f);
        Vector3 StartPos = new Vector3(0, m_RankList[nIndex].transform.localPosition.y, m_RankList[nIndex].transform.localPosition.z);
        float fStartTime = Time.time;
        while ((Time.time - fStartTime) < m_fMoveSpeed) {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_RankList[nIndex].transform.localPosition = Vector3.Lerp(StartPos + MovDis, StartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_RankList[nIndex].transform.localPosition = StartPos;
    }

    /// <summary>
    /// Final step of every exit. After Resume and unlocking, "Back" reopens the point view and
    /// destroys this window; any other name is passed on through ChangeSceneDestory.
    /// </summary>
    IEnumerator TitleLeavel(string pNextWnd) {
        Vector3 TitleMoveDis = new Vector3(-750f, 0f, 0f);
        float fStartTime = Time.time;
        while ((Time.time - fStartTime) < m_fMoveSpeed) {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_RankTitle.transform.position = Vector3.Lerp(m_RankTitleStartPos, m_RankTitleStartPos + TitleMoveDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_RankTitle.transform.position = m_RankTitleStartPos + TitleMoveDis;

        Resume();
        m_MenuLock = false;

        switch(pNextWnd) {
            case "Back" :
                m_VestigesPointControll.Open();
                Destroy(gameObject);
                break;

            default :
                ChangeSceneDestory(pNextWnd);
                break;
        }
    }

    /// <summary>
    /// Mirror of MenuOpen, moving from x 0 to -750; row 0 finishing triggers TitleLeavel.
    /// </summary>
    IEnumerator MenuLeavel(int nIndex, string pNextWnd, float fDelayTime) {
        yield return new WaitForSeconds(fDelayTime);
        Vector3 MovDis = new Vector3(-750f, 0f, 0f);
        Vector3 StartPos = new Vector3(0, m_RankList[nIndex].transform.localPosition.y, m_RankList[nIndex].transform.localPosition.z);
        float fStartTime = Time.time;
        while ((Time.time - fStartTime) < m_fMoveSpeed) {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_RankList[nIndex].transform.localPosition = Vector3.Lerp(StartPos, StartPos + MovDis, fFactor);

            yield return new WaitForEndOfFrame();
        }
        m_RankList[nIndex].transform.localPosition = StartPos + MovDis;
        if (nIndex == 0) {
            StartCoroutine(TitleLeavel(pNextWnd));
        }
    }
}
