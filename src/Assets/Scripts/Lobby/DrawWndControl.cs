/*
 * Runs the draw menu in the lobby. Open slides the title and each menu entry in from 750 units to
 * the left, each entry delayed by its index. Leave slides them out in reverse until the entry at
 * index 0 starts TitleLeavel. TitleLeavel restores the layout, clears m_MenuLock and then either
 * opens a DrawPageControl page in one of four modes or asks MainScreenControll to load another
 * window and destroys this one. m_NowScene routes ChangeScene and TouchBack to this menu or to the
 * open draw page, and a non-empty m_NextWnd makes Open jump straight into a draw mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FY;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class DrawWndControl : MonoBehaviour
{
    public enum Scene
    {
        MAIN,
        DRAW,
    }

    public GameObject m_Title;
    public GameObject m_Menu;
    public UIPanel m_MenuPanel;
    public UISprite m_SPIcon;
    /// <summary>
    /// Menu entries in display order. Open indexes entries 1 and 3 directly, so the list needs at
    /// least four entries.
    /// </summary>
    public List<GameObject> m_MenuList = new List<GameObject>();

    private Vector3 m_TitleStartPos;

    [HideInInspector]
    public MainScreenControll m_MainScreenControll;
    [HideInInspector]
    public DrawPageControl m_DrawPageControl;


    public float m_MoveTimeDelta = 0.05f;
    public float m_MoveSpeed = 0.1f;
    
    private bool m_MenuLock;

    /// <summary>
    /// Set before Open to skip the menu. It is cleared when one of the draw names is acted on, so
    /// the following Open shows the menu again.
    /// </summary>
    public string m_NextWnd = string.Empty;

    public UISprite m_Background;
    protected Material m_BackgroundMat;
    public Scene m_NowScene;

    /// <summary>
    /// Gives the background its own copy of the atlas material with _AlphaTex set to the atlas
    /// texture, so changes to this copy leave the atlas material as it is.
    /// </summary>
    void Awake()
    {
        if (m_Background != null)
        {
            m_BackgroundMat = new Material(m_Background.atlas.spriteMaterial);
            m_BackgroundMat.SetTexture("_AlphaTex", m_Background.atlas.texture);
            m_Background.material = m_BackgroundMat;
        }
    }

    public void ChangeScene(string NextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave(NextWnd);
                break;
            case Scene.DRAW:
                m_DrawPageControl.ChangeScene(NextWnd);
                break;
        }
    }

    /// <summary>
    /// In MAIN the back key quits the app through MainScreenControll; in DRAW the draw page handles
    /// it.
    /// </summary>
    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                m_MainScreenControll.AppQuit();
                break;
            case Scene.DRAW:
                m_DrawPageControl.TouchBack();
                break;
        }
    }

    /// <summary>
    /// Saves the title's world position, then moves the title 750 units left in world space and
    /// every entry to local x -750, so the open coroutines can slide them back.
    /// </summary>
    void Init()
    {
        m_TitleStartPos = m_Title.transform.position;
        m_Title.transform.position = m_Title.transform.position + new Vector3(-750, 0, 0);
        foreach (GameObject Menu in m_MenuList)
        {
            Menu.transform.localPosition = new Vector3(-750, Menu.transform.localPosition.y, Menu.transform.localPosition.z);
        }
        m_Title.SetActive(true);
        m_Menu.SetActive(true);
    }
    
    void Resume()
    {
        m_Title.transform.position = m_TitleStartPos;

        foreach (GameObject Menu in m_MenuList)
        {
            Menu.transform.localPosition = new Vector3(0, Menu.transform.localPosition.y, Menu.transform.localPosition.z);
        }
        
        m_Title.SetActive(false);
        m_Menu.SetActive(false);
    }
    
    public void Open()
    {
        m_NowScene = Scene.MAIN;
		Init();
		// Entry 3 is only shown when activity draw data exists, and then its icon is taken from
		// the government atlas.
		List<M2C_DB_GOVERNMENT_DATA> vData = GData.PlayerParams.GetActivityDrawMsg();
		if (vData.Count <= 0)
		{
			m_MenuList[3].gameObject.SetActive(false);
		}
        else
			{
				m_MenuList[3].gameObject.SetActive(true);
                m_SPIcon.atlas = GData.dataLoadManager.LoadObject("Data/government/government").GetComponent<UIAtlas>();
				m_SPIcon.spriteName = "SP";
        }

        // Entry 1 only appears with the CN font type.
        if (GData.g_FontType == GData.FontType.CN)
        {
            m_MenuList[1].gameObject.SetActive(true);
        }
        else
        {
            m_MenuList[1].gameObject.SetActive(false);
        }
        
		// A pending draw name hides the menu with Resume and starts Leave at once, so TitleLeavel
		// opens the matching page. REPUTATION_DRAW gives mode 1, POINT_DRAW mode 2 and
		// SPECAIL_DRAW mode 3.
		if (m_NextWnd != string.Empty)
		{
			switch (m_NextWnd)
			{
				case "REPUTATION_DRAW":
				{
					Resume();
					m_NextWnd = string.Empty;
					FreeDraw();
					break;
				}
				case "POINT_DRAW":
				{
					Resume();
					m_NextWnd = string.Empty;
					PointDraw();
					break;
				}
				case "SPECAIL_DRAW":
				{
					// A special draw request without activity data falls back to the normal
					// slide-in and leaves m_NextWnd set.
					if (vData.Count > 0)
					{
						Resume();
						m_NextWnd = string.Empty;
						SpecialDraw();
					}
					else
					{
				        StartCoroutine(TitleOpen());
				        for (int i = 0; i < m_MenuList.Count; i++)
				        {
				            StartCoroutine(MenuOpen(i, m_MoveTimeDelta * i));
				        }
					}
					break;
				}
				default:
				{
			        StartCoroutine(TitleOpen());
			        for (int i = 0; i < m_MenuList.Count; i++)
			        {
			            StartCoroutine(MenuOpen(i, m_MoveTimeDelta * i));
			        }
					break;
				}
			}
		}
		else
		{
	        StartCoroutine(TitleOpen());
	        for (int i = 0; i < m_MenuList.Count; i++)
	        {
	            StartCoroutine(MenuOpen(i, m_MoveTimeDelta * i));
	        }
		}
    }

    /// <summary>
    /// Entries are launched from last to first with delay (Count - 1 - i) * m_MoveTimeDelta. With 5
    /// entries, entry 4 starts at once and entry 0 after 0.2 s, so entry 0 finishes last and starts
    /// the title.
    /// </summary>
    void Leave(string pNextWnd)
    {
        if (m_MenuLock)
            return;
        m_MenuLock = true;

        for (int i = m_MenuList.Count - 1; i >= 0; i--)
        {
            StartCoroutine(MenuLeavel(i, pNextWnd, m_MoveTimeDelta * ((m_MenuList.Count - 1) - i)));
        }
    }

    void FreeDraw()
    {
        Leave("FreeDraw");
    }
    
    void PointDraw()
    {
        Leave("PointDraw");
    }
    
    void SpecialDraw()
    {
        Leave("SpecialDraw");
    }

    void MoneyDraw()
    {
        Leave("MoneyDraw");
    }

    IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            // The title is offset by the remaining fraction of the 750-unit move, so at half of
            // m_MoveSpeed it is 375 units left of its start; after the loop it is snapped to the
            // start.
            m_Title.transform.position = m_TitleStartPos + TitleMoveDis * (1 - fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_Title.transform.position = m_TitleStartPos;
        yield break;
    }

    IEnumerator MenuOpen(int Index, float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);

        Vector3 MovDis = new Vector3(-750, 0, 0);
        Vector3 StartPos = new Vector3(0, m_MenuList[Index].transform.localPosition.y, m_MenuList[Index].transform.localPosition.z);
        float fStartTime = Time.time;
        
        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_MenuList[Index].transform.localPosition = StartPos + MovDis * (1 - fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_MenuList[Index].transform.localPosition = StartPos;
        // Once the last entry has arrived, the main screen's TransparentMark is hidden.
        if (Index >= m_MenuList.Count - 1 && m_MainScreenControll.TransparentMark.activeSelf)
        {
            m_MainScreenControll.TransparentMark.SetActive(false);
        }
    }

    IEnumerator TitleLeavel(string NextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_Title.transform.position = m_TitleStartPos + TitleMoveDis * fFactor;
            yield return new WaitForEndOfFrame();
        }
        m_Title.transform.position = m_TitleStartPos + TitleMoveDis;

        // Resume runs before the switch, so the menu is reset whether the next step opens a page
        // or destroys this object.
        Resume();
        m_MenuLock = false;
        // Each of the four draw names creates the draw page on first use, parents it here, links
        // it back and opens it in mode 1, 2, 3 or 4. Each also flags the main screen to unload
        // assets, and PointDraw additionally hides TransparentMark. Any other name loads that
        // window and destroys this menu.
        switch (NextWnd)
        {
            case "FreeDraw":
                {
                    m_NowScene = Scene.DRAW;
                    if (m_DrawPageControl == null)
                    {
                        m_DrawPageControl = (Object.Instantiate(Resources.Load("THSGUIEx/DrawWnd/02_DrawPage")) as GameObject).GetComponent<DrawPageControl>();
                        m_DrawPageControl.transform.parent = transform;
                        m_DrawPageControl.m_DrawWndControl = this;
                    }

                    m_DrawPageControl.Open(1);
                    m_MainScreenControll.m_bNeedUnloadAssets = true;
                }
                break;
            case "PointDraw":
                {
                    m_NowScene = Scene.DRAW;
                    if (m_DrawPageControl == null)
                    {
                        m_DrawPageControl = (Object.Instantiate(Resources.Load("THSGUIEx/DrawWnd/02_DrawPage")) as GameObject).GetComponent<DrawPageControl>();
                        m_DrawPageControl.transform.parent = transform;
                        m_DrawPageControl.m_DrawWndControl = this;
                    }

                    m_DrawPageControl.Open(2);
                    m_MainScreenControll.m_bNeedUnloadAssets = true;
                    m_MainScreenControll.TransparentMark.SetActive(false);
                }
                break;
            case "SpecialDraw":
                {
                    m_NowScene = Scene.DRAW;
                    if (m_DrawPageControl == null)
                    {
                        m_DrawPageControl = (Object.Instantiate(Resources.Load("THSGUIEx/DrawWnd/02_DrawPage")) as GameObject).GetComponent<DrawPageControl>();
                        m_DrawPageControl.transform.parent = transform;
                        m_DrawPageControl.m_DrawWndControl = this;
                    }

                    m_DrawPageControl.Open(3);
                    m_MainScreenControll.m_bNeedUnloadAssets = true;
                }
                break;
            case "MoneyDraw":
                {
                    m_NowScene = Scene.DRAW;
                    if (m_DrawPageControl == null)
                    {
                        m_DrawPageControl = (Object.Instantiate(Resources.Load("THSGUIEx/DrawWnd/02_DrawPage")) as GameObject).GetComponent<DrawPageControl>();
                        m_DrawPageControl.transform.parent = transform;
                        m_DrawPageControl.m_DrawWndControl = this;
                    }

                    m_DrawPageControl.Open(4);
                    m_MainScreenControll.m_bNeedUnloadAssets = true;
                }
                break;
            default:
                {
                    m_MainScreenControll.LoadNextWnd(NextWnd);
                    Object.Destroy(gameObject);
                    break;
                }
        }
    }

    IEnumerator MenuLeavel(int Index, string NextWnd, float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);

        Vector3 MovDis = new Vector3(-750, 0, 0);
        Vector3 StartPos = new Vector3(0, m_MenuList[Index].transform.localPosition.y, m_MenuList[Index].transform.localPosition.z);
        float fStartTime = Time.time;
        
        while (Time.time - fStartTime < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_MenuList[Index].transform.localPosition = StartPos + MovDis * fFactor;
            yield return new WaitForEndOfFrame();
        }
        m_MenuList[Index].transform.localPosition = StartPos + MovDis;
        
        if (Index == 0) //Title
        {
            StartCoroutine(TitleLeavel(NextWnd));
        }
    }
}
