/*
 * Drives the PVP rival list screen. Open builds one row per rival from
 * GData.PlayerParams.m_PVPRivals, then slides the title and the rows in from the left, each row
 * with its own delay. Clicking a row opens a battle tip showing the player's attack team and that
 * rival's defence team. From the tip, Battle posts a create-battle request, a long press opens a
 * hero detail view, and a click on an attack hero opens the team editor. m_NowScene records which
 * layer is showing, and ChangeScene and TouchBack branch on it. Leaving slides the rows out and
 * then the title, and m_MenuLock blocks a second Leave or Battle until TitleLeavel or OnTimeout
 * clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;
using UnityEngine;

public class PVPRivalControl : MonoBehaviour
{
    /// <summary>
    /// Which layer is on top; DetailClose returns DETAIL to TIP, and TipClose returns TIP to MAIN.
    /// </summary>
    public enum Scene
    {
        MAIN,
        DETAIL,
        TEAM,
        TIP
    }

    public GameObject m_RivalTitle = null;
    public GameObject m_RivalMenu = null;
    public Transform m_RivalGrid = null;
    public UIPanel m_RivalPanel = null;
    public GameObject m_BattleTip = null;
    /// <summary>
    /// Four slots each for the attack and defence teams; a slot with no hero is hidden rather than
    /// removed.
    /// </summary>
    public HeroSet[] m_AtkTeam = new HeroSet[4];
    public HeroSet[] m_DefTeam = new HeroSet[4];

    [HideInInspector]
    public PVPWndControl m_PVPWndControl = null;
    [HideInInspector]
    public PVPDefControl m_PVPDefControl = null;

    /// <summary>
    /// Stagger in seconds between the starts of consecutive row slides; Open and Leave multiply it
    /// by 0 to 5.
    /// </summary>
    public float m_fMoveTimeDelta = 0.05f;
    /// <summary>
    /// Length in seconds of every title or row slide; elapsed time divided by it gives the lerp
    /// factor from 0 to 1.
    /// </summary>
    public float m_fMoveSpeed = 0.1f;
    public float m_PressWaitTime = 3.0f;

    private HeroDetail m_HeroDetail = null;
    private HeroSet m_NowHeroDetail = null;
    /// <summary>
    /// On-screen title position captured by Init; slides move relative to it, and Resume restores
    /// it so the next Init captures the same point.
    /// </summary>
    private Vector3 m_RivalTitleStartPos;
    /// <summary>
    /// Rival picked in the battle tip; Battle sends nothing while it is null.
    /// </summary>
    private DB_PVP_DATA m_Rival = null;

    private List<PVPRivalSet> m_RivalSets = new List<PVPRivalSet>();

    /// <summary>
    /// Set by Leave and Battle to ignore repeated input while an exit animation or battle request
    /// is running; cleared at the end of TitleLeavel and by OnTimeout.
    /// </summary>
    private bool m_MenuLock = false;

    public Scene m_NowScene = Scene.MAIN;

    #region IEnumerator

    /// <summary>
    /// Slides the title from 750 units left of its start back to the start, then snaps it exactly
    /// there, because the factor on the last frame stays below 1.
    /// </summary>
    IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-750.0f, 0, 0);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_RivalTitle.transform.position = Vector3.Lerp(m_RivalTitleStartPos + TitleMoveDis, m_RivalTitleStartPos, fFactor);

            yield return new WaitForEndOfFrame();
        }
        m_RivalTitle.transform.position = m_RivalTitleStartPos;
        yield break;
    }

    /// <summary>
    /// Waits fDelayTime, then slides row nIndex from local x = -750 to x = 0, keeping its y and z.
    /// Open has already parked the row at -750, so the row does not sit on screen during the delay.
    /// </summary>
    IEnumerator MenuOpen(int nIndex, float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);

        Vector3 MovDis = new Vector3(-750.0f, 0, 0);
        Vector3 StartPos = new Vector3(0, m_RivalSets[nIndex].gameObject.transform.localPosition.y, m_RivalSets[nIndex].gameObject.transform.localPosition.z);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_RivalSets[nIndex].gameObject.transform.localPosition = Vector3.Lerp(StartPos + MovDis, StartPos, fFactor);

            yield return new WaitForEndOfFrame();
        }
        m_RivalSets[nIndex].gameObject.transform.localPosition = StartPos;
        yield break;
    }

    /// <summary>
    /// Slides the title off to the left, then Resume hides and resets everything and the lock is
    /// released. "Back" then reopens the PVP window and destroys this object; any other name goes
    /// to the vestiges window's scene change.
    /// </summary>
    IEnumerator TitleLeavel(string pNextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750.0f, 0, 0);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_RivalTitle.transform.position = Vector3.Lerp(m_RivalTitleStartPos, m_RivalTitleStartPos + TitleMoveDis, fFactor);

            yield return new WaitForEndOfFrame();
        }
        m_RivalTitle.transform.position = m_RivalTitleStartPos + TitleMoveDis;

        Resume();
        m_MenuLock = false;

        switch (pNextWnd)
        {
            case "Back":
                m_PVPWndControl.Open();
                Destroy(gameObject);
                break;

            default:
                m_PVPWndControl.m_VestigesMapControll.m_VestigesWndControll.ChangeSceneDestory(pNextWnd);
                break;
        }

        yield break;
    }

    /// <summary>
    /// Mirror of MenuOpen that slides row nIndex out to x = -750. Leave never gives row 0 a shorter
    /// delay than any other row, so row 0 finishing means every row is out, and the title exit
    /// starts then.
    /// </summary>
    IEnumerator MenuLeavel(int nIndex, string pNextWnd, float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);

        Vector3 MovDis = new Vector3(-750.0f, 0, 0);
        Vector3 StartPos = new Vector3(0, m_RivalSets[nIndex].gameObject.transform.localPosition.y, m_RivalSets[nIndex].gameObject.transform.localPosition.z);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_RivalSets[nIndex].gameObject.transform.localPosition = Vector3.Lerp(StartPos, StartPos + MovDis, fFactor);

            yield return new WaitForEndOfFrame();
        }
        m_RivalSets[nIndex].gameObject.transform.localPosition = StartPos + MovDis;

        if (nIndex == 0)
        {
            StartCoroutine(TitleLeavel(pNextWnd));
        }
    }

    #endregion IEnumerator

    #region Private Method

    private void Init()
    {
        // The title is parked 750 units left so TitleOpen can slide it in.
        m_RivalTitleStartPos = m_RivalTitle.transform.position;
        m_RivalTitle.transform.position += new Vector3(-750.0f, 0, 0);
        m_RivalTitle.SetActive(true);
        m_RivalMenu.SetActive(true);
    }

    /// <summary>
    /// Hides the title and menu and puts rows and title back at their rest positions, so a later
    /// Open starts from the same layout.
    /// </summary>
    private void Resume()
    {
        m_RivalTitle.SetActive(false);
        m_RivalMenu.SetActive(false);

        foreach (PVPRivalSet RivalSet in m_RivalSets)
        {
            RivalSet.gameObject.transform.localPosition = new Vector3(0, RivalSet.gameObject.transform.localPosition.y, RivalSet.gameObject.transform.localPosition.z);
        }

        m_RivalTitle.transform.position = m_RivalTitleStartPos;
    }

    private void Leave(string NextWnd)
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;

        if (m_RivalSets.Count > 0)
        {
            // Rows are 165 units apart and the panel's clip offset goes negative as the list
            // scrolls, so this gives the first visible row, and the last is five rows later; e.g.
            // clipRange.y = -330 gives rows 2 to 7.
            int iShowIndexBegin = (int)(m_RivalPanel.clipRange.y / -165.0f);
            int iShowIndexEnd = (int)(m_RivalPanel.clipRange.y / -165.0f) + 5;

            float fTimeDelta = 0.0f;
            // Walking up from the bottom: rows below the visible range leave at once, visible rows
            // wait (end - i) steps so lower ones go first, and rows above wait 5 steps. With 5 or
            // fewer rows the delay is Count - 1 - i; e.g. 3 rows give delays of 0, 1 and 2 steps
            // for rows 2, 1 and 0.
            for (int i = m_RivalSets.Count - 1; i >= 0; --i)
            {
                if (i < iShowIndexBegin && m_RivalSets.Count > 5)
                {
                    fTimeDelta = m_fMoveTimeDelta * 5;
                }
                else if (i > iShowIndexEnd && m_RivalSets.Count > 5)
                {
                    fTimeDelta = m_fMoveTimeDelta * 0;
                }
                else if (m_RivalSets.Count > 5)
                {
                    fTimeDelta = m_fMoveTimeDelta * (iShowIndexEnd - i);
                }
                else
                {
                    fTimeDelta = m_fMoveTimeDelta * (m_RivalSets.Count - 1 - i);
                }

                StartCoroutine(MenuLeavel(i, NextWnd, fTimeDelta));
            }
        }
        else
        {
            // With no rows there is nothing to wait for, so the title leaves at once.
            StartCoroutine(TitleLeavel(NextWnd));
        }
    }

    private void Back()
    {
        Leave("Back");
    }

    private void LoadRival()
    {
        m_RivalSets.Clear();
        // Destroy only takes effect after the current frame, so the loop can still index every
        // child. DetachChildren then empties the grid at once, so the new rows are not mixed with
        // the dying ones.
        for (int iIdx = 0; iIdx < m_RivalGrid.childCount; iIdx++)
        {
            Destroy(m_RivalGrid.GetChild(iIdx).gameObject);
        }
        m_RivalGrid.DetachChildren();

        UnityEngine.Object RivalPrefab = Resources.Load("THSGUIEx/VestigesWnd/PVP_Rival");
        List<DB_PVP_DATA> RivalsData = GData.PlayerParams.m_PVPRivals;

        for (int index = 0; index < RivalsData.Count; ++index)
        {
            GameObject RivalObj = GameObject.Instantiate(RivalPrefab) as GameObject;
            PVPRivalSet RivalSet = RivalObj.GetComponent<PVPRivalSet>();

            RivalSet.transform.parent = m_RivalGrid;
            // The 165-unit pitch here must match the one Open and Leave use to find the visible
            // rows.
            RivalSet.transform.localPosition = new Vector3(0, -165.0f * index, 0);

            RivalSet.SetData(RivalsData[index]);
            // Clicking a row calls BattleTipOpen with its rival and that rival's defence team.
            RivalSet.m_ClickFunc = BattleTipOpen;

            m_RivalSets.Add(RivalSet);
        }
    }

    /// <summary>
    /// Shows the battle tip for one rival. Defence slots get only the long-press detail callback,
    /// while the attack slots filled by SetAtkTeam also take a click that opens the team editor.
    /// </summary>
    private void BattleTipOpen(DB_PVP_DATA Rival, DB_HERO_DATA[] DefTeams)
    {
        m_NowScene = Scene.TIP;

        m_BattleTip.SetActive(true);

        SetAtkTeam();

        m_Rival = Rival;

        for (int i = 0; i < m_DefTeam.Length; i++)
        {
            // Slots past the end of the team, or holding uniqID 0, are treated as empty and
            // hidden.
            if (i < DefTeams.Length)
            {
                if (DefTeams[i].uniqID != 0)
                {
                    m_DefTeam[i].gameObject.SetActive(true);

                    m_DefTeam[i].SetData(DefTeams[i]);
                    m_DefTeam[i].m_PressFunc = HeroPress;
                    m_DefTeam[i].m_PressWaitTime = m_PressWaitTime;
                }
                else
                {
                    m_DefTeam[i].gameObject.SetActive(false);
                }
            }
            else
            {
                m_DefTeam[i].gameObject.SetActive(false);
            }
        }
    }

    public void SetAtkTeam()
    {
        // Reads the current attack team each time, so calling this again after team editing
        // refreshes the slots.
        DB_HERO_DATA[] HeroDatas = GData.PlayerParams.m_PVP.AtkTeams.ToArray();

        for (int i = 0; i < m_AtkTeam.Length; i++)
        {
            if (i < HeroDatas.Length)
            {
                if (HeroDatas[i].uniqID != 0)
                {
                    m_AtkTeam[i].gameObject.SetActive(true);

                    m_AtkTeam[i].SetData(HeroDatas[i]);
                    m_AtkTeam[i].m_PressFunc = HeroPress;
                    m_AtkTeam[i].m_PressWaitTime = m_PressWaitTime;
                    m_AtkTeam[i].m_ClickFunc = HeroClick;
                }
                else
                {
                    m_AtkTeam[i].gameObject.SetActive(false);
                }
            }
            else
            {
                m_AtkTeam[i].gameObject.SetActive(false);
            }
        }
    }

    public void TipClose()
    {
        m_NowScene = Scene.MAIN;

        m_BattleTip.SetActive(false);
    }

    private void Battle()
    {
        if (m_MenuLock)
        {
            return;
        }

        if (m_Rival == null)
        {
            return;
        }

        // The lock stays set while the request is in flight; OnTimeout clears it, and BattleStart
        // removes this object.
        m_MenuLock = true;

        var task = new C2M_CreateBattle()
        {
            uPoint = 5000,
            pInvite = String.Empty,
            PVPAtkTeam = GData.PlayerParams.m_PVP.AtkTeams.ToArray(),
            Rival = m_Rival
        };

        NetworkTask.PostPacket(task, this);
    }

    private void HeroClick(DB_HERO_DATA HeroData, HeroSet Heroset)
    {
        Organize();
    }

    private void Organize()
    {
        m_NowScene = Scene.TEAM;

        // The rival screen is hidden while the editor runs. The editor is created once as a
        // sibling under the same parent and keeps a back reference to this control.
        gameObject.SetActive(false);

        if (m_PVPDefControl == null)
        {
            UnityEngine.Object PVPDefPrefab = Resources.Load("THSGUIEx/VestigesWnd/VES_PVP_DEF");
            GameObject PVPDefObj = GameObject.Instantiate(PVPDefPrefab) as GameObject;
            m_PVPDefControl = PVPDefObj.GetComponent<PVPDefControl>();

            m_PVPDefControl.transform.parent = transform.parent;
            m_PVPDefControl.m_PVPRivalControl = this;
        }

        m_PVPDefControl.m_NowType = PVPDefControl.Type.ATK;
        m_PVPDefControl.Open();
    }

    private void HeroPress(DB_HERO_DATA Hero, HeroSet NowHero)
    {
        m_NowScene = Scene.DETAIL;

        m_NowHeroDetail = NowHero;

        // The main camera stays off while the detail view is up; DetailClose turns it back on.
        GData.m_CameraMain.gameObject.SetActive(false);

        // The detail view is built once as a child and reused; its close callback is reassigned on
        // every press.
        if (m_HeroDetail == null)
        {
            UnityEngine.Object DetailPrefab = Resources.Load("THSGUIEx/HeroWnd/HeroDetail");
            m_HeroDetail = (GameObject.Instantiate(DetailPrefab) as GameObject).GetComponent<HeroDetail>();
            m_HeroDetail.gameObject.transform.parent = gameObject.transform;
        }

        m_HeroDetail.gameObject.SetActive(true);
        m_HeroDetail.m_Close = DetailClose;
        m_HeroDetail.SetData(Hero);
        m_HeroDetail.StartTextRun();
    }

    private void DetailClose()
    {
        // Returns to the battle tip, where the team slots that call HeroPress live, and clears
        // m_IsDetail on the slot that was pressed.
        m_NowScene = Scene.TIP;

        GData.m_CameraMain.gameObject.SetActive(true);

        m_NowHeroDetail.m_IsDetail = false;
    }

    private void OnTimeout()
    {
        m_MenuLock = false;
    }

    #endregion Private Method

    #region Public Method

    /// <summary>
    /// DETAIL falls to default, so a scene change is ignored while the hero detail is open; TEAM
    /// hands the request to the team editor.
    /// </summary>
    public void ChangeScene(string NextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave(NextWnd);
                break;

            case Scene.TIP:
                TipClose();
                Leave(NextWnd);
                break;

            case Scene.TEAM:
                m_PVPDefControl.ChangeScene(NextWnd);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// On the main list, back starts the exit animation with "Back"; in every other layer it closes
    /// only the top layer.
    /// </summary>
    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Back();
                break;

            case Scene.TIP:
                TipClose();
                break;

            case Scene.DETAIL:
                m_HeroDetail.Back();
                break;

            case Scene.TEAM:
                m_PVPDefControl.TouchBack();
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Returns to the PVP window, when one is set, and discards this screen.
    /// </summary>
    public void BattleStart()
    {
        if (m_PVPWndControl != null)
        {
            m_PVPWndControl.Open();
        }

        Destroy(gameObject);
    }

    public void Open()
    {
        m_NowScene = Scene.MAIN;

        Init();
        LoadRival();

        foreach (PVPRivalSet RivalSet in m_RivalSets)
        {
            RivalSet.gameObject.transform.localPosition = new Vector3(-750.0f, RivalSet.gameObject.transform.localPosition.y, RivalSet.gameObject.transform.localPosition.z);
        }

        StartCoroutine(TitleOpen());

        // Opening reverses Leave's order: rows at or above the first visible row start at once,
        // visible rows below it wait one step more per row, and rows from the last visible row on
        // wait 5 steps. For example, with clipRange.y = 0, row 3 waits 3 × 0.05 = 0.15 s by
        // default.
        int iShowIndexBegin = (int)(m_RivalPanel.clipRange.y / -165.0f);
        int iShowIndexEnd = (int)(m_RivalPanel.clipRange.y / -165.0f) + 5;

        float fTimeDelta = 0.0f;
        for (int i = 0; i < m_RivalSets.Count; ++i)
        {
            if (i <= iShowIndexBegin)
            {
                fTimeDelta = m_fMoveTimeDelta * 0;
            }
            else if (i >= iShowIndexEnd)
            {
                fTimeDelta = m_fMoveTimeDelta * 5;
            }
            else
            {
                fTimeDelta = m_fMoveTimeDelta * (i - iShowIndexBegin);
            }

            StartCoroutine(MenuOpen(i, fTimeDelta));
        }
    }
    #endregion Public Method

}
