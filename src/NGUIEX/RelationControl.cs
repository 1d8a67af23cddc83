/*
 * Relation list window: Open rebuilds one Relation row per relation table entry for the given hero
 * IDs, then slides the title and rows in from 750 units left with staggered delays. Leave slides
 * rows out in reverse, row 0 then starts the title slide-out, and when that ends the window
 * resets, unlocks, and either reopens whichever of m_HeroOrganizeControl or m_PVPDefControl is set
 * or has the main screen load the next window. m_MenuLock blocks a second Leave meanwhile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RelationControl : MonoBehaviour
{
    //------------------------------------------------------------
    public GameObject m_RelationTitle;
    public GameObject m_RelationMenu;
    public Transform m_RelationGrid;
    public UIPanel m_RelationPanel;
    /// <summary>
    /// m_MoveTimeDelta is the delay step between rows; m_MoveSpeed is the length in seconds of each
    /// slide.
    /// </summary>
    public float m_MoveTimeDelta = 0.05f;
    public float m_MoveSpeed = 0.1f;
    [HideInInspector]
    public HeroOrganizeControl m_HeroOrganizeControl;
    [HideInInspector]
    public PVPDefControl m_PVPDefControl;
    private List<GameObject> m_Relations = new List<GameObject>();
    private List<uint> m_Heros = new List<uint>();
    private Vector3 m_RelationTitleStartPos;

    private bool m_MenuLock;
    /// <summary>
    /// With MAIN as the only member, ChangeScene and TouchBack route to Leave.
    /// </summary>
    public enum Scene
    {
        MAIN,
    }
    public Scene m_NowScene;
    //------------------------------------------------------------
    public void ChangeScene(string NextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave(NextWnd);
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
        }
    }

    void Init()
    {
        // The start position is saved before the title is pushed left, so TitleOpen and Resume can
        // return it there.
        m_RelationTitleStartPos = m_RelationTitle.transform.position;
        m_RelationTitle.transform.position += new Vector3(-750,0,0);
        m_RelationTitle.SetActive(true);
        m_RelationMenu.SetActive(true);
    }

    void Resume()
    {
        m_RelationTitle.SetActive(false);
        m_RelationMenu.SetActive(false);
        foreach (GameObject relation in m_Relations)
        {
            // Rows go back to x 0 with y and z kept, ready for the next Open to push them out
            // again.
            relation.transform.localPosition = new Vector3(0, relation.transform.localPosition.y, relation.transform.localPosition.z);
        }
        m_RelationTitle.transform.position = m_RelationTitleStartPos;
    }

    public void Open(List<uint> Heros)
    {
        m_NowScene = Scene.MAIN;
        m_Heros = Heros;
        Init();
        Load();
        foreach (GameObject relation in m_Relations)
        {
            relation.transform.localPosition = new Vector3(-750, relation.transform.localPosition.y, relation.transform.localPosition.z);
        }
        StartCoroutine(TitleOpen());
        // clipRange.y divided by -165 gives the first row index treated as visible; -330 gives 2,
        // and EndIndex 7.
        int BeginIndex = (int)((m_RelationPanel.clipRange.y) / -165);
        int EndIndex = (int)((m_RelationPanel.clipRange.y) / -165) + 5;
        float DelayTime = 0;
        for (int i = 0; i < m_Relations.Count; i++)
        {
            // Rows above that range start at once, rows past it wait 5 steps, rows inside wait one
            // step per place; with m_MoveTimeDelta 0.05 and BeginIndex 2, row 4 waits 0.1 seconds.
            if (i < BeginIndex)
                DelayTime = m_MoveTimeDelta * (0);
            else if (i > EndIndex)
                DelayTime = m_MoveTimeDelta * (5);
            else
                DelayTime = m_MoveTimeDelta * ((i) - BeginIndex);
            StartCoroutine(MenuOpen(i, DelayTime));
        }
    }

    void Leave(string NextWnd)
    {
        // The lock is cleared only in TitleLeavel, after the title has slid out.
        if (m_MenuLock)
            return;
        m_MenuLock = true;
        if (m_Relations.Count > 0)
        {
            int BeginIndex = (int)((m_RelationPanel.clipRange.y) / -165);
            int EndIndex = (int)((m_RelationPanel.clipRange.y) / -165) + 5;
            float DelayTime = 0;
            for (int i = m_Relations.Count - 1; i >= 0; i--)
            {
                // Reversed from Open: rows past EndIndex go first, rows above BeginIndex last;
                // with 3 rows and BeginIndex 0, row 2 has no delay and row 0 waits two steps.
                if (i < BeginIndex)
                    DelayTime = m_MoveTimeDelta * (5);
                else if (i > EndIndex)
                    DelayTime = m_MoveTimeDelta * (0);
                else
                    DelayTime = m_MoveTimeDelta * (m_Relations.Count > 5 ? EndIndex - i : (m_Relations.Count - 1) - i);
                StartCoroutine(MenuLeavel(i, NextWnd, DelayTime));
            }
        }
        else
        {
            StartCoroutine(TitleLeavel(NextWnd));
        }
    }

    void Back()
    {
        Leave("Back");
    }

    void Load()
    {
        m_Relations.Clear();
        for (int i = 0; i < m_RelationGrid.childCount; i++)
        {
            // Destroy only takes effect at the end of the frame, so DetachChildren empties the
            // grid now and new rows are not mixed with dying ones.
            Destroy(m_RelationGrid.GetChild(i).gameObject);
        }
        m_RelationGrid.DetachChildren();
        Object Relation = Resources.Load("THSGUIEx/HeroWnd/Relation");
        // Rows are made for table indices 0, 1, 2 and on until GetByIndex returns null, each 370
        // units below the last.
        for (int i = 0; ; i++)
        {
            TELRELIN.GameData._RELATIONDATA_ data = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._RELATIONDATA_>.GetByIndex(i);
            if (data == null)
                break;
            RelationSet newrelation = (Instantiate(Relation) as GameObject).GetComponent<RelationSet>();
            newrelation.transform.parent = m_RelationGrid;
            newrelation.transform.localPosition = new Vector3(0, -370 * i, 0);
            newrelation.SetData(data.id, m_Heros.ToArray());
            m_Relations.Add(newrelation.gameObject);
        }
    }
    IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_MoveSpeed)
        {
            // fFactor stays below 1 inside the loop, so the final position is set after it; a zero
            // m_MoveSpeed skips the loop and jumps there.
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;

            m_RelationTitle.transform.position = Vector3.Lerp(m_RelationTitleStartPos + TitleMoveDis, m_RelationTitleStartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_RelationTitle.transform.position = m_RelationTitleStartPos;
    }
    IEnumerator MenuOpen(int Index, float DelayTime)
    {
        // Each row waits its own delay, keeps its y and z, and slides from x -750 to 0.
        yield return new WaitForSeconds(DelayTime);
        Vector3 MovDis = new Vector3(-750, 0, 0);
        Vector3 StartPos = new Vector3(0, m_Relations[Index].transform.localPosition.y, m_Relations[Index].transform.localPosition.z);
        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_Relations[Index].transform.localPosition = Vector3.Lerp(StartPos + MovDis, StartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_Relations[Index].transform.localPosition = StartPos;
    }
    IEnumerator TitleLeavel(string NextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_RelationTitle.transform.position = Vector3.Lerp(m_RelationTitleStartPos, m_RelationTitleStartPos + TitleMoveDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_RelationTitle.transform.position = m_RelationTitleStartPos + TitleMoveDis;
        Resume();
        m_MenuLock = false;

        // "Back" reopens the previous control, preferring m_HeroOrganizeControl, and destroys only
        // this window; any other name goes to the main screen's LoadNextWnd and the owning
        // m_HeroWndControl or m_VestigesWndControll object is destroyed.
        switch (NextWnd)
        {
            case "Back":
                if (m_HeroOrganizeControl != null)
                    m_HeroOrganizeControl.Open();
                else if (m_PVPDefControl != null)
                    m_PVPDefControl.Open();
                Destroy(gameObject);
                break;
            default:
                if (m_HeroOrganizeControl != null)
                {
                    m_HeroOrganizeControl.m_HeroWndControl.m_MainScreenControll.LoadNextWnd(NextWnd);
                    Destroy(m_HeroOrganizeControl.m_HeroWndControl.gameObject);
                }
                else if (m_PVPDefControl != null)
                {
                    m_PVPDefControl.m_PVPWndControl.m_VestigesMapControll.m_VestigesWndControll.m_MainScreenControll.LoadNextWnd(NextWnd);
                    Destroy(m_PVPDefControl.m_PVPWndControl.m_VestigesMapControll.m_VestigesWndControll.gameObject);
                }
                break;
        }
    }
    IEnumerator MenuLeavel(int Index, string NextWnd,float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);
        Vector3 MovDis = new Vector3(-750, 0, 0);
        Vector3 StartPos = new Vector3(0, m_Relations[Index].transform.localPosition.y, m_Relations[Index].transform.localPosition.z);
        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_Relations[Index].transform.localPosition = Vector3.Lerp(StartPos, StartPos + MovDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_Relations[Index].transform.localPosition = StartPos + MovDis;
        // Only row 0 starts the title slide-out, so the reset and window switch wait on that row
        // rather than on every row.
        if(Index == 0)
            StartCoroutine(TitleLeavel(NextWnd));
    }
}
