/*
 * Drives the PVP main menu: Open fills the player's PVP labels and slides the title and menu rows
 * in from the left with staggered coroutines, and Leave slides them out again. Once the exit
 * animation finishes, TitleLeavel hides the menu and either returns to the map window or opens a
 * child window. Child windows are created from prefabs the first time they are needed and reused
 * afterwards. m_NowScene records which window has focus, so ChangeScene, TouchBack and BattleStart
 * are forwarded to the matching child. m_MenuLock blocks new leave actions or requests until the
 * current one completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PVPWndControl : MonoBehaviour
{
    /// <summary>
    /// ChangeScene and TouchBack switch on this value. TIP and RANK have no case there and fall to
    /// default, so those calls do nothing in these scenes.
    /// </summary>
    public enum Scene
    {
        MAIN,
        TIP,
        BATTLE,
        DEFTEAM,
        RANK,
        RECORD,
        AWARD,
    }
    public GameObject m_PVPTitle;
    public GameObject m_PVPMenu;
    public GameObject m_SelfPVPData;
    public Transform m_PVPGrid;
    public UIPanel m_PVPPanel;
    //---------------------------------------
    [HideInInspector]
    public VestigesMapControll m_VestigesMapControll;
    [HideInInspector]
    public PVPRivalControl m_PVPRivalControl; // "THSGUIEx/VestigesWnd/PVP_SELECT_RIVAL".
    [HideInInspector]
    public PVPDefControl m_PVPDefControl;   // "THSGUIEx/VestigesWnd/VES_PVP_DEF".
    [HideInInspector]
    public PVPAwardControl m_PVPAwardControl; // "THSGUIEx/VestigesWnd/PVP_AWARD"
    [HideInInspector]
    public PVPRecordControl m_PVPRecordControl; // "THSGUIEx/VestigesWnd/PVP_RECORD"

    /// <summary>
    /// The title's resting world position, captured by Init. Every title slide runs between this
    /// point and a point 750 units to its left.
    /// </summary>
    private Vector3 m_PVPTitleStartPos;
    public UILabel m_LVLabel;
    public UILabel m_NameLabel;
    public UILabel m_Rank;
    public UILabel m_Score;
    public UILabel m_BattleTimes;
    public UISprite[] m_Stars = new UISprite[5];
    /// <summary>
    /// Set while a leave animation or server request is in progress. Leave, Battle and Record
    /// return at once while it is set. TitleLeavel, BattleResponse, RecordResponse and OnTimeout
    /// clear it.
    /// </summary>
    private bool m_MenuLock;
    //---------------------------------------
    public float m_fMoveTimeDelta = 0.05f; // x位移的间隔时间.
    /// <summary>
    /// Duration in seconds of one slide, used as the divisor of the Lerp factor. m_fMoveTimeDelta
    /// is the stagger step between rows, so with the defaults a row starts at most 5 * 0.05 = 0.25
    /// s late.
    /// </summary>
    public float m_fMoveSpeed = 0.1f;       // 每个位移 所需要的时间. 
    //---------------------------------------
    public Scene m_NowScene = Scene.MAIN;
    // 战斗菜单列表.
    public List<GameObject> m_Menus = new List<GameObject>();
 

    /// <summary>
    /// In MAIN this window runs its own exit animation. In the child scenes the request goes to the
    /// child, which must already exist because TitleLeavel creates it when it switches the scene.
    /// </summary>
    public void ChangeScene( string NextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:  Leave(NextWnd); break;
            case Scene.BATTLE: m_PVPRivalControl.ChangeScene(NextWnd); break;
            case Scene.DEFTEAM: m_PVPDefControl.ChangeScene(NextWnd); break;
            case Scene.AWARD: m_PVPAwardControl.ChangeScene(NextWnd); break;
            case Scene.RECORD: m_PVPRecordControl.ChangeScene(NextWnd); break;
            default: break;
        }
    }

    /// <summary>
    /// In MAIN, back leaves with "Back", which returns to the map. In a child scene the child
    /// handles it.
    /// </summary>
    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.MAIN: Back(); break;
            case Scene.BATTLE: m_PVPRivalControl.TouchBack() ; break;
            case Scene.DEFTEAM: m_PVPDefControl.TouchBack(); break;
            case Scene.AWARD: m_PVPAwardControl.TouchBack(); break;
            case Scene.RECORD: m_PVPRecordControl.TouchBack(); break;
            default: break;
        }
    }

    /// <summary>
    /// Only the rival-selection child can start a battle. In any other scene the call is ignored.
    /// </summary>
    public void BattleStart()
    {
        switch (m_NowScene)
        {
            case Scene.BATTLE: if (m_PVPRivalControl != null) m_PVPRivalControl.BattleStart(); break;
        }
    }
    /// <summary>
    /// The start position must be read before the shift. Resume puts the title back at this
    /// position on exit, so the next Open reads the true resting position again.
    /// </summary>
    private void Init()
    {
        m_PVPTitleStartPos = m_PVPTitle.transform.position;
        // 设置位移.
        m_PVPTitle.transform.position += new Vector3(-750, 0, 0);

        m_PVPTitle.SetActive(true);
        m_PVPMenu.SetActive(true);
        m_SelfPVPData.SetActive(true);
       

    }
    /// <summary>
    /// Hides the menu and undoes the slide offsets (rows to x = 0, title to its start), so the
    /// layout is clean for the next Init and Open.
    /// </summary>
    private void Resume()
    {
        m_PVPTitle.SetActive(false);
        m_PVPMenu.SetActive(false);
        m_SelfPVPData.SetActive(false);
        // 恢复初始位置
        foreach (GameObject go in m_Menus)
        {
            go.transform.localPosition = new Vector3(0, go.transform.localPosition.y, go.transform.localPosition.z);
        }
        m_PVPTitle.transform.position = m_PVPTitleStartPos;
    }
    /// <summary>
    /// Rows are placed at x = -750 first so they do not show at their final spot for a frame before
    /// their coroutines begin.
    /// </summary>
    public void Open()
    {
        m_NowScene = Scene.MAIN;
        Init();
        SetPVPData();

        // 先设置位置, 再启动协成 播放加载菜单.
        foreach (GameObject go in m_Menus)
        {
            go.transform.localPosition = new Vector3(-750, go.transform.localPosition.y, go.transform.localPosition.z);
        }

        StartCoroutine(TitleOpen());//标题播发动画.
        // 计算当前界面显示第一个item 和 最后一个item,
        // 根据item 优化动画播放顺序: item多的时候 增加延迟动画播放的列表长度.
        int firstShowItemIndex = (int)(m_PVPPanel.clipRange.y / -165);//第一个显示的item索引.
        int lastShowItemIndex = (int)(m_PVPPanel.clipRange.y / -165) + 5;
        float nDelayTime = 0.0f;
        for (int i = 0; i < m_Menus.Count; i++)
        {
            if (i <= firstShowItemIndex)
            {
                nDelayTime = m_fMoveTimeDelta * 0;
            }
            else if (i >= lastShowItemIndex)
            {
                nDelayTime = m_fMoveTimeDelta * 5;
            }
            else
            {
                nDelayTime = m_fMoveTimeDelta * (i - firstShowItemIndex);
            }

            StartCoroutine(MenuOpen(i, nDelayTime));//菜单开始播放动画.
        }
    }
    /// <summary>
    /// Reads the cached PVP state in GData.PlayerParams and writes it to the labels. It is called
    /// from Open, so the data must already be loaded.
    /// </summary>
    public void SetPVPData()
    {
        m_LVLabel.text = GData.PlayerParams.m_PVP.Level.ToString();
        m_NameLabel.text = GData.PlayerParams.m_PVP.Name.ToString();
        m_Score.text = GData.PlayerParams.m_PVP.Score.ToString();
        // A zero update time, rank 0 or uint.MaxValue shows as "--" rather than a number.
        m_Rank.text = (GData.PlayerParams.m_PVP.UpdateTime == 0 ||
                       GData.PlayerParams.m_PVP.Rank == 0 ||
                       GData.PlayerParams.m_PVP.Rank == uint.MaxValue) ? "--" : GData.PlayerParams.m_PVP.Rank.ToString();

        // 刷新星星数量的计算方法.
        for (int i = 0; i < m_Stars.Length; i++)
        {
            // Star i is lit once the score reaches 1000 + 500*i, so the thresholds are 1000, 1500,
            // 2000, 2500 and 3000. Example: a score of 1800 lights the first two stars.
            if (GData.PlayerParams.m_PVP.Score >= (1000 + (i * 500)))
            {
                m_Stars[i].spriteName = "0039";
            }
            else
            {
                m_Stars[i].spriteName = "0530";
            }

            m_Stars[i].MakePixelPerfect();
        }

        // 设置挑战次数.
        int nBattleTimes = 0;                                               // 可攻打次数.
        int nCompleteTimes = TELRELIN.GameData._PRICEDATA_.GetPVPTimes();    // 最大挑战次数.
        // UpdateTime is read as DateTime ticks. If it falls on a different calendar day than the
        // server time, the used count is treated as 0, so the counter resets daily.
        DateTime UpdateTime = new DateTime(GData.PlayerParams.m_PVP.UpdateTime);
        if (GData.ServerTime.Date != UpdateTime.Date)
        {
            nBattleTimes = 0;
        }
        else
        {
            nBattleTimes = (int)GData.PlayerParams.m_PVP.Times;                // 已进攻的次数.
        }
        // Shows remaining / maximum and clamps remaining at 0. Example: a maximum of 5 with 2 used
        // shows "3/5". With 7 used it shows "0/5".
        m_BattleTimes.text = ((nCompleteTimes - nBattleTimes) < 0 ? "0" : (nCompleteTimes - nBattleTimes).ToString()) + "/" + nCompleteTimes.ToString();

    }
    /// <summary>
    /// Sets the lock, then starts one exit coroutine per row. The title exit, and the switch to
    /// NextWnd, run only when row 0 finishes. With no rows, the title exit runs directly.
    /// </summary>
    private void Leave(string NextWnd)
    {
        if (m_MenuLock)
        {
            return;
        }
        
        m_MenuLock = true;
        if (m_Menus.Count > 0)  // 菜单播放离开动画.
        {

            // 计算当前界面显示第一个item 和 最后一个item,
            // 根据item 优化动画播放顺序: item多的时候 增加延迟动画播放的列表长度.
            int firstShowItemIndex = (int)(m_PVPPanel.clipRange.y / -165);//第一个显示的item索引.
            int lastShowItemIndex = (int)(m_PVPPanel.clipRange.y / -165) + 5;//最后一个显示的item索引.
            float nDelayTime = 0.0f;
            // Rows leave in the reverse of the open order. With more than 5 rows and first = 2,
            // last = 7: rows above 7 wait 0 s, row 5 waits (7-5)*0.05 = 0.1 s, and rows 0–1 wait
            // 0.25 s. With 4 rows, row 3 waits 0 s and row 0 waits 0.15 s.
            for (int i = m_Menus.Count - 1; i >= 0; i--)
            {
                if (i < firstShowItemIndex && m_Menus.Count > 5)
                {
                    nDelayTime = m_fMoveTimeDelta * 5;
                }
                else if (i > lastShowItemIndex && m_Menus.Count > 5)
                {
                    nDelayTime = m_fMoveTimeDelta * 0;
                }
                else if (m_Menus.Count > 5)
                {
                    nDelayTime = m_fMoveTimeDelta * (lastShowItemIndex - i);
                }
                else
                {
                    nDelayTime = m_fMoveTimeDelta * (m_Menus.Count - 1 - i);
                }

                StartCoroutine(MenuLeavel(i, NextWnd, nDelayTime));
            }
        }
        else        // 标题播放离开动画
        {
            StartCoroutine(TitleLeavel(NextWnd));
        }
    }

    private void Back()
    {
        Leave("Back");
    }

    /// <summary>
    /// Locks the menu and posts a rivals request. Leaving happens only later, in BattleResponse.
    /// </summary>
    private void Battle()
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;

        TELRELIN.Network.Protocols.GameClient.GameServer.C2M_GetRivals pPacket = new TELRELIN.Network.Protocols.GameClient.GameServer.C2M_GetRivals();
        TELRELIN.NetworkTasks.NetworkTask.PostPacket(pPacket, this);

    }

    /// <summary>
    /// The lock must be cleared before calling Leave, because Leave returns immediately while the
    /// lock is set.
    /// </summary>
    public void BattleResponse()
    {
        m_MenuLock = false;
        Leave("Battle");
    }
    private void DefTeam()
    {
        Leave("DefTeam");
    }

    /// <summary>
    /// Same request-then-respond pattern as Battle. RecordResponse clears the lock and leaves with
    /// "Record".
    /// </summary>
    public void Record()
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;

        TELRELIN.Network.Protocols.GameClient.GameServer.C2M_PVPRecord pPacket = new TELRELIN.Network.Protocols.GameClient.GameServer.C2M_PVPRecord();
        TELRELIN.NetworkTasks.NetworkTask.PostPacket(pPacket, this);

    }

    public void RecordResponse()
    {
        m_MenuLock = false;
        Leave("Record");
    }

    private void Award()
    {
        Leave("Award");
    }
    //==============================================================================================
    ////// 协成开始
    //==============================================================================================
    private void OnTimeout()
    {
        m_MenuLock = false;
    }
    /// <summary>
    /// Lerp factor example: with m_fMoveSpeed 0.1, a frame 0.05 s in places the title halfway
    /// between start-750 and start.
    /// </summary>
    private IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_PVPTitle.transform.position = Vector3.Lerp((m_PVPTitleStartPos + TitleMoveDis), m_PVPTitleStartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        // The loop stops before the factor reaches 1, so the final position is set explicitly.
        m_PVPTitle.transform.position = m_PVPTitleStartPos;
    }
    /// <summary>
    /// Waits its stagger delay, then slides row nIndex from x = -750 to x = 0, keeping its own y
    /// and z.
    /// </summary>
    private IEnumerator MenuOpen(int nIndex, float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);

        Vector3 MovDis = new Vector3(-750, 0, 0);
        Vector3 StartPos = new Vector3(0, m_Menus[nIndex].transform.localPosition.y, m_Menus[nIndex].transform.localPosition.z);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_Menus[nIndex].transform.localPosition = Vector3.Lerp((StartPos + MovDis), StartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_Menus[nIndex].transform.localPosition = StartPos;
    }
    /// <summary>
    /// Slides the title out to the left, hides everything through Resume, and releases the lock,
    /// then opens the next window named by pNextWnd.
    /// </summary>
    private IEnumerator TitleLeavel(string pNextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_PVPTitle.transform.position = Vector3.Lerp(m_PVPTitleStartPos, (m_PVPTitleStartPos + TitleMoveDis), fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_PVPTitle.transform.position = m_PVPTitleStartPos + TitleMoveDis;
        Resume();

        m_MenuLock = false;

        switch (pNextWnd)
        {
            // Reopens the map window and destroys this window's GameObject.
            case "Back":
                m_VestigesMapControll.Open();
                Destroy(gameObject);
                break;
            case "Battle":
                {
                    m_NowScene = Scene.BATTLE;
                    // The child is created from its prefab once, parented here, and given a
                    // back-reference. Later visits reuse the same instance.
                    if (m_PVPRivalControl == null)
                    {
                        GameObject obj = (GameObject)Instantiate(Resources.Load("THSGUIEx/VestigesWnd/PVP_SELECT_RIVAL"));
                        m_PVPRivalControl = obj.GetComponent<PVPRivalControl>();
                        m_PVPRivalControl.transform.parent = transform;
                        m_PVPRivalControl.m_PVPWndControl = this;
                    }
                    m_PVPRivalControl.Open();
                }
                break;
            case "DefTeam":
                {
                    m_NowScene = Scene.DEFTEAM;
                    if (m_PVPDefControl == null)
                    {
                        GameObject obj = (GameObject)Instantiate(Resources.Load("THSGUIEx/VestigesWnd/VES_PVP_DEF"));
                        m_PVPDefControl = obj.GetComponent<PVPDefControl>();
                        m_PVPDefControl.transform.parent = transform;
                        m_PVPDefControl.m_PVPWndControl = this;
                    }
                    m_PVPDefControl.m_NowType = PVPDefControl.Type.DEF;
                    m_PVPDefControl.Open();
                }
                break;

            case "Record":
                {
                    m_NowScene = Scene.RECORD;
                    if (m_PVPRecordControl == null)
                    {
                        GameObject obj = (GameObject)Instantiate(Resources.Load("THSGUIEx/VestigesWnd/PVP_RECORD"));
                        m_PVPRecordControl = obj.GetComponent<PVPRecordControl>();
                        m_PVPRecordControl.transform.parent = transform;
                        m_PVPRecordControl.m_PVPWndControl = this;
                    }
                    m_PVPRecordControl.Open();
                }
                break;

            case "Award":
                {
                    m_NowScene = Scene.AWARD;
                    if (m_PVPAwardControl == null)
                    {
                        GameObject obj = (GameObject)Instantiate(Resources.Load("THSGUIEx/VestigesWnd/PVP_AWARD"));
                        m_PVPAwardControl = obj.GetComponent<PVPAwardControl>();
                        m_PVPAwardControl.transform.parent = transform;
                        m_PVPAwardControl.m_PVPWndControl = this;
                    }
                    m_PVPAwardControl.Open();
                }
                break;

            // Any other name is passed on to the vestiges window controller.
            default:
                m_VestigesMapControll.m_VestigesWndControll.ChangeSceneDestory(pNextWnd);
                break;
        }
    }

    /// <summary>
    /// Mirrors MenuOpen: after its delay, row nIndex slides from x = 0 to x = -750 and stays there.
    /// </summary>
    private IEnumerator MenuLeavel(int nIndex, string pNextWnd, float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);

        Vector3 MovDis = new Vector3(-750, 0, 0);
        Vector3 StartPos = new Vector3(0, m_Menus[nIndex].transform.localPosition.y, m_Menus[nIndex].transform.localPosition.z);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_Menus[nIndex].transform.localPosition = Vector3.Lerp(StartPos, (StartPos + MovDis), fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_Menus[nIndex].transform.localPosition = StartPos + MovDis;

        // Only row 0 triggers the title exit, so the scene switch runs exactly once, after row 0
        // has finished.
        if (nIndex == 0)
        {
            StartCoroutine(TitleLeavel(pNextWnd));
        }
    }
}
