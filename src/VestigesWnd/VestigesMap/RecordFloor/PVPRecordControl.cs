/*
 * Shows a list of PVP battle records and the pre-battle tip that opens from them, and hands
 * control on to the team editor, hero detail view and other windows. Open builds one row per
 * record from player data and slides the title and rows in from the left, each row's start
 * staggered by its position in the clipped panel. Leave slides them back out in reverse order and,
 * once row 0 is gone, moves on to the next window. m_NowScene records which layer is showing so
 * ChangeScene and TouchBack can route input. m_MenuLock blocks a second exit or battle request
 * while one is still pending.
 */
using UnityEngine;
using System.Collections;
using System.Linq;



public class PVPRecordControl : MonoBehaviour
{
    public enum Scene { MAIN, DETAIL, TEAM, TIP };
    public GameObject m_RecordTitle;
    public GameObject m_RecordMenu;
    public Transform m_RecordGrid;
    public UIPanel m_RecordPanel;
    
    public GameObject m_BattleTip;

    [HideInInspector]
    public PVPWndControl m_PVPWndControl;
    [HideInInspector]
    public PVPDefControl m_PVPDefControl;

    /// <summary>
    /// Seconds added to a row's start delay per row step.
    /// </summary>
    public float m_fMoveTimeDelta = 0.05f;
    /// <summary>
    /// Used as the slide duration in seconds, not as a speed.
    /// </summary>
    public float m_fMoveSpeed = 0.1f;

    public float m_PressWaitTime = 3f;


    public HeroSet[] m_AtkTeam = new HeroSet[4];
    public HeroSet[] m_DefTeam = new HeroSet[4];

    HeroDetail m_HeroDetail;
    HeroSet m_NowHeroDetail;

    Vector3 m_RecordTitleStartPos;
    TELRELIN.Network.Protocols.GameClient.GameServer.DB_PVP_DATA m_Rival;

    /// <summary>
    /// Set by Leave and Battle; cleared when the exit animation ends or in OnTimeout.
    /// </summary>
    bool m_MenuLock = false;
    public Scene m_NowScene;


    System.Collections.Generic.List<PVPRecordSet> m_RecordSets = new System.Collections.Generic.List<PVPRecordSet>();

    /// <summary>
    /// In TIP the tip is hidden before the exit animation starts; in TEAM the request goes to the
    /// team editor. DETAIL has no case, so nothing happens there.
    /// </summary>
    public void ChangeScene(string NextWnd){
        switch(m_NowScene){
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
        }
    }

    /// <summary>
    /// MAIN starts the exit with "Back", which later reopens the PVP window and destroys this
    /// object.
    /// </summary>
    public void TouchBack(){
        switch(m_NowScene){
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
        }
    }

    /// <summary>
    /// The object is destroyed even when no PVP window is set.
    /// </summary>
    public void BattleStart()
    {
        if (m_PVPWndControl != null)
        {
            m_PVPWndControl.Open();
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Stores the title's resting position first, then parks the title 750 units to the left so
    /// that TitleOpen can slide it back.
    /// </summary>
    void Init()
    {
        m_RecordTitleStartPos = m_RecordTitle.transform.position;
        m_RecordTitle.transform.position+=new Vector3(-750f,0,0);
        
        m_RecordTitle.SetActive(true);
        m_RecordMenu.SetActive(true);
    }

    /// <summary>
    /// Hides the title and menu and puts the rows and title back at their resting x, undoing what
    /// the slide-out moved.
    /// </summary>
    void Resume(){
        m_RecordTitle.SetActive(false);
        m_RecordMenu.SetActive(false);

        foreach(PVPRecordSet RecordSet in m_RecordSets){
            RecordSet.gameObject.transform.localPosition = new Vector3(0,RecordSet.gameObject.transform.localPosition.y,
                                                                        RecordSet.gameObject.transform.localPosition.z);
        }
        m_RecordTitle.transform.position = m_RecordTitleStartPos;
    }
    #region 排版動畫

    public void Open(){
        m_NowScene = Scene.MAIN;
        Init();
        LoadRecord();

        // Rows start 750 units left of x = 0, where MenuOpen later brings them.
        foreach(PVPRecordSet RecordSet in m_RecordSets){
            RecordSet.gameObject.transform.localPosition = new Vector3(-750,RecordSet.gameObject.transform.localPosition.y,
                                                                        RecordSet.gameObject.transform.localPosition.z);
        }

        StartCoroutine(TitleOpen());
        // Rows sit 165 units apart going down, so clipRange.y / -165 gives the first visible row.
        // For example, clipRange.y = -330 gives StartIndex 2 and EndIndex 7.
        int StartIndex = (int)(m_RecordPanel.clipRange.y/-165);
        int EndIndex = (int)(m_RecordPanel.clipRange.y/-165) +5;
        float fTimeDelta = 0;
        // Rows up to StartIndex start at once and rows from EndIndex on wait five steps. Rows in
        // between wait (i - StartIndex) steps, so with a step of 0.05 row 4 starts after 0.1 s.
        for(int i=0;i<m_RecordSets.Count;i++){
            if(i <= StartIndex){
                fTimeDelta = m_fMoveTimeDelta * 0;
            }else if(i >= EndIndex){
                fTimeDelta = m_fMoveTimeDelta * (EndIndex-StartIndex);
            }else{
                fTimeDelta = m_fMoveTimeDelta * (i-StartIndex);
            }
            StartCoroutine(MenuOpen(i,fTimeDelta));
        }
    }

    IEnumerator TitleOpen(){
        Vector3 TitleMoveDis = new Vector3(-750,0,0);
        float fStartTime = Time.time;
        // The loop ends before the factor reaches 1, so the line after it snaps the title to its
        // exact end position.
        while((Time.time - fStartTime)<m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime)/m_fMoveSpeed;
            m_RecordTitle.transform.position = Vector3.Lerp(m_RecordTitleStartPos + TitleMoveDis,m_RecordTitleStartPos,fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_RecordTitle.transform.position = m_RecordTitleStartPos;
    }

    IEnumerator MenuOpen(int nIndex,float fDelayTime){
        yield return new WaitForSeconds(fDelayTime);
        Vector3 MovDis = new Vector3(-750,0,0);
        // The end position uses x = 0 and keeps the row's current y and z.
        Vector3 StartPos = new Vector3(0,m_RecordSets[nIndex].gameObject.transform.localPosition.y,
                                        m_RecordSets[nIndex].gameObject.transform.localPosition.z);
        float fStartTime = Time.time;
        while((Time.time - fStartTime)<m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime)/m_fMoveSpeed;
            m_RecordSets[nIndex].gameObject.transform.localPosition = Vector3.Lerp(StartPos + MovDis,StartPos,fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_RecordSets[nIndex].gameObject.transform.localPosition = StartPos;
    }

    void Leave(string NextWnd){
        // Extra calls made while an exit or battle request is pending are dropped.
        if(m_MenuLock){
            return;
        }
        m_MenuLock = true;
        if(m_RecordSets.Count > 0)
        {
            int StartIndex = (int)(m_RecordPanel.clipRange.y/-165);
            int EndIndex = (int)(m_RecordPanel.clipRange.y/-165) +5;
            float fTimeDelta = 0;
            // Rows leave from the last to the first, and only row 0 starts TitleLeavel when it
            // finishes, so the title goes last.
            for(int i=m_RecordSets.Count-1;i>=0;i--)
            {
                // Row 0 gets the largest delay when StartIndex is 0 or more. That is five steps
                // when there are more than five rows, and Count - 1 steps otherwise.
                if(i < StartIndex && m_RecordSets.Count > 5){
                    fTimeDelta = m_fMoveTimeDelta * 5;
                }else if(i > EndIndex && m_RecordSets.Count > 5){
                    fTimeDelta = m_fMoveTimeDelta * 0;
                }else if(m_RecordSets.Count > 5){
                    fTimeDelta = m_fMoveTimeDelta * (EndIndex-i);
                }else{
                    // With five rows or fewer, row i waits Count - 1 - i steps. For three rows the
                    // delays are 0, 1 and 2 steps for rows 2, 1 and 0.
                    fTimeDelta = m_fMoveTimeDelta * (m_RecordSets.Count-1-i);
                }
                StartCoroutine(MenuLeavel(i,NextWnd,fTimeDelta));
            }
        }else{
            // With no rows the title leaves at once, because no MenuLeavel call would trigger it.
            StartCoroutine(TitleLeavel(NextWnd));
        }
    }

    IEnumerator TitleLeavel(string pNextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750,0,0);
        float fStartTime = Time.time;
        while((Time.time - fStartTime)<m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime)/m_fMoveSpeed;
            m_RecordTitle.transform.position = Vector3.Lerp(m_RecordTitleStartPos,m_RecordTitleStartPos + TitleMoveDis,fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_RecordTitle.transform.position = m_RecordTitleStartPos+TitleMoveDis;
        // Resets the layout before switching windows and releases the lock.
        Resume();
        m_MenuLock = false;
        switch(pNextWnd)
        {
            case "Back":
                // "Back" returns to the PVP window. Any other name goes to the vestiges window's
                // scene change.
                m_PVPWndControl.Open();
                Destroy(gameObject);
                break;
            default:
                m_PVPWndControl.m_VestigesMapControll.m_VestigesWndControll.ChangeSceneDestory(pNextWnd);
                break;
        }
    }

    IEnumerator MenuLeavel(int nIndex,string pNextWnd,float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);
        Vector3 MovDis = new Vector3(-750,0,0);
        Vector3 StartPos = new Vector3(0,m_RecordSets[nIndex].gameObject.transform.localPosition.y,
                                        m_RecordSets[nIndex].gameObject.transform.localPosition.z);
        float fStartTime = Time.time;
        while((Time.time - fStartTime)<m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime)/m_fMoveSpeed;
            m_RecordSets[nIndex].gameObject.transform.localPosition = Vector3.Lerp(StartPos,StartPos + MovDis,fFactor);
            yield return new WaitForEndOfFrame();
        }
        // The row is snapped to its exact off-screen position, since the loop stops just short of
        // it.
        m_RecordSets[nIndex].gameObject.transform.localPosition = StartPos + MovDis;
        if(nIndex==0){
            StartCoroutine(TitleLeavel(pNextWnd));
        }
    }


    #endregion

    void Back()
    {
        Leave("Back");
    }

    // 戰報
    void LoadRecord()
    {
        m_RecordSets.Clear();
        for (int i=0;i<m_RecordGrid.childCount;i++){
            // Destroy takes effect only at the end of the frame. DetachChildren removes the old
            // rows from the grid right away, so they are not counted with the new ones.
            Destroy(m_RecordGrid.GetChild(i).gameObject);
        }
        m_RecordGrid.DetachChildren();

        Object list_ = Resources.Load("THSGUIEx/VestigesWnd/PVPRecord");
        System.Collections.Generic.List<TELRELIN.Network.Protocols.GameClient.GameServer.DB_PVP_RECORD> Records = GData.PlayerParams.m_PVPRecords;
        for (int i = 0; i < Records.Count; i++)
        {
            GameObject item_ = Instantiate(list_) as GameObject;
            var record = item_.GetComponent<PVPRecordSet>();
            record.transform.parent = m_RecordGrid;                    
            // The 165 spacing must match the divisor used in Open and Leave.
            record.transform.localPosition = new Vector3(0,-165 * i,0);
            record.SetData(Records[i]);
            // Clicking a row opens the battle tip for that record's rival.
            record.m_ClickFunc = BattleTipOpen;
            m_RecordSets.Add(record);
        }
    }
    void BattleTipOpen(TELRELIN.Network.Protocols.GameClient.GameServer.DB_PVP_DATA Rival ,TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA[] DefTeams)
    {
        m_NowScene = Scene.TIP;
        m_BattleTip.SetActive(true);
        SetAtkTeam();
        m_Rival = Rival;
        // Each slot shows a defender only if DefTeams has an entry at that index with a nonzero
        // uniqID; all other slots are hidden.
        for (int i = 0; i < m_DefTeam.Length; i++)
        {
            if (i < DefTeams.Length )
            {
                if(DefTeams[i].uniqID != 0)
                {
                    m_DefTeam[i].gameObject.SetActive(true);
                    m_DefTeam[i].SetData(DefTeams[i]);
                    // Defenders get only the long-press detail view. Attackers also get a click,
                    // which opens team editing.
                    m_DefTeam[i].m_PressFunc = HeroPress;
                    m_DefTeam[i].m_PressWaitTime = m_PressWaitTime;
                }else{
                    m_DefTeam[i].gameObject.SetActive(false);
                }
            }else {
                m_DefTeam[i].gameObject.SetActive(false);
            }
        }
    }
    public void SetAtkTeam()
    {
        // Slots are filled from the player's current PVP attack team.
        TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA[] AtkTeam = GData.PlayerParams.m_PVP.AtkTeams.ToArray();
        for (int i = 0; i < m_AtkTeam.Length; i++)
        {
            if (i < AtkTeam.Length)
            {
                if(AtkTeam[i].uniqID != 0)
                {
                    m_AtkTeam[i].gameObject.SetActive(true);
                    m_AtkTeam[i].SetData(AtkTeam[i]);
                    m_AtkTeam[i].m_PressFunc = HeroPress;
                    m_AtkTeam[i].m_PressWaitTime = m_PressWaitTime;
                    m_AtkTeam[i].m_ClickFunc = HeroClick;
                }else{
                    m_AtkTeam[i].gameObject.SetActive(false);
                }
            }else {
                m_AtkTeam[i].gameObject.SetActive(false);
            }
        }
    }
    public void TipClose()
    {
        m_NowScene = Scene.MAIN;
        m_BattleTip.SetActive(false);
    }
    void Battle()
    {
        // Needs a rival from an opened tip and no pending request. The lock stays set until
        // OnTimeout or another reset.
        if (m_MenuLock || m_Rival==null)
        {
            return;
        }
        m_MenuLock = true;

        TELRELIN.NetworkTasks.NetworkTask.PostPacket(new TELRELIN.Network.Protocols.GameClient.GameServer.C2M_CreateBattle()
        {
            uPoint = 5000,
            pInvite = string.Empty,
            PVPAtkTeam = GData.PlayerParams.m_PVP.AtkTeams.ToArray<TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA>(),
            Rival = m_Rival
        
        }, this);

    }

    void HeroClick(TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA HeroData, HeroSet Heroset)
    {
        Organize();
    }
    void Organize()
    {
        m_NowScene = Scene.TEAM;
        // Hides the record view while the team editor is showing. The editor is created once as a
        // sibling and gets a back reference to this object.
        gameObject.SetActive(false);
        if (m_PVPDefControl == null)
        {
            m_PVPDefControl = ((GameObject)Instantiate(Resources.Load("THSGUIEx/VestigesWnd/VES_PVP_DEF"))).GetComponent<PVPDefControl>();
            m_PVPDefControl.transform.parent = transform.parent;
            m_PVPDefControl.m_PVPRecordControl = this;
        }
        m_PVPDefControl.m_NowType = PVPDefControl.Type.ATK;
        m_PVPDefControl.Open();
    }

    void HeroPress(TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA Hero, HeroSet NowHero)
    {
        m_NowScene = Scene.DETAIL;
        m_NowHeroDetail = NowHero;

        // Hides the main camera while the hero detail view is open; DetailClose turns it back on.
        GData.m_CameraMain.gameObject.SetActive(false);
        if (m_HeroDetail == null)
        {
            // The detail view is created once as a child and reused after that.
            m_HeroDetail = ((GameObject)Instantiate(Resources.Load("THSGUIEx/HeroWnd/HeroDetail"))).GetComponent<HeroDetail>();
            m_HeroDetail.gameObject.transform.parent = gameObject.transform;
        }
        
        m_HeroDetail.gameObject.SetActive(true);
        m_HeroDetail.m_Close = DetailClose;
        m_HeroDetail.SetData(Hero);
        m_HeroDetail.StartTextRun();
    }
    void DetailClose()
    {
        // Presses come only from tip slots, so closing the detail view returns to TIP.
        m_NowScene = Scene.TIP;
        GData.m_CameraMain.gameObject.SetActive(true);
        // Clears the flag on the HeroSet that was pressed to open this view.
        m_NowHeroDetail.m_IsDetail = false;
    }

    void OnTimeout()
    {
        // Releases the lock so Leave or Battle can run again.
        m_MenuLock = false;
    }
}
