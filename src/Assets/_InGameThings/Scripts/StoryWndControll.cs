/*
 * Runs a menu window whose title and menu entries slide in from the left when it opens and slide
 * back out before it moves on to another window chosen by name. m_NowScene decides whether
 * ChangeScene and TouchBack are handled here or passed to the map or island controller this window
 * creates. Leave sets m_MenuLock and starts the exit slides from the last entry to the first. When
 * entry 0 finishes, TitleLeavel slides the title out, restores the layout and unlocks. It then
 * opens the story map or island view, reopens m_SetWndControll on "Back", or hands any other name
 * to the main screen. Open must run first, because Init records the title position that every
 * slide is measured from.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class StoryWndControll : MonoBehaviour
{
    /// <summary>
    /// Selects which view currently receives ChangeScene and TouchBack.
    /// </summary>
    public enum Scene
	{
		MAIN,				//主场景
		STORY,				//剧情
		ISLAND_STORY,		//空岛剧情
	}

	public GameObject m_Title;
    public GameObject m_Menu;
    public UIPanel m_MenuPanel;

	public UISprite m_Maid;
	public UISprite m_Shitsuji;
	public UISprite m_MaidBG;
	public UISprite m_ShitsujiBG;

    /// <summary>
    /// Set in Init before the title is moved off-screen; every title slide is an offset from this
    /// point.
    /// </summary>
    private Vector3 m_TitleStartPos;
    [HideInInspector]
    public SetWndControll m_SetWndControll;
    [HideInInspector]
    public VestigesIslandControl m_VestigesIslandControl;
    [HideInInspector]
    public VestigesMapControll m_VestigesMapControll;

    /// <summary>
    /// Set by Leave and cleared only at the end of TitleLeavel, so presses during the exit
    /// animation are ignored.
    /// </summary>
    private bool m_MenuLock = false;
	public	Scene	m_NowScene;

    public List<GameObject> m_MenuList = new List<GameObject>();

    /// <summary>
    /// Start stagger per menu entry in seconds: on open, entry i waits i times this value.
    /// </summary>
    public float m_fMoveTimeDelta = 0.05f;
    /// <summary>
    /// Duration in seconds of each slide, not a speed; fFactor runs from 0 to 1 over this time.
    /// </summary>
    public float m_fMoveSpeed = 0.1f;

	/// <summary>
	/// Outside MAIN the matching sub-controller must already exist, and TitleLeavel is what creates
	/// it.
	/// </summary>
	public void ChangeScene(string NextWnd)
	{
		switch (m_NowScene)
		{
			case Scene.MAIN:
				Leave(NextWnd);
				break;
			case Scene.STORY:
				m_VestigesMapControll.ChangeScene(NextWnd);
				break;
			case Scene.ISLAND_STORY:
				m_VestigesIslandControl.ChangeScene(NextWnd);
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
           case Scene.STORY:
			    m_VestigesMapControll.TouchBack();
                break;
            case Scene.ISLAND_STORY:
                m_VestigesIslandControl.TouchBack();
                break;
        }
	}
	
	/// <summary>
	/// m_SetWndControll is hidden from the inspector, so whoever creates this window must assign it
	/// before this runs.
	/// </summary>
	public void ChangeSceneDestory(string NextWnd)
	{
		m_SetWndControll.m_MainScreenControll.LoadNextWnd(NextWnd);
        Destroy(m_SetWndControll.gameObject);
	}
    
    /// <summary>
    /// Moves the title 750 units left and puts each entry at local x = -750, so the open slides can
    /// bring them back to x = 0.
    /// </summary>
    private void Init()
    {
        m_TitleStartPos = m_Title.transform.position;
        m_Title.transform.position += new Vector3(-750f, 0f, 0f);
        foreach (GameObject a in m_MenuList)
        {
            a.transform.localPosition = new Vector3(-750f, a.transform.localPosition.y, a.transform.localPosition.z);
        }

        m_Title.SetActive(true);
        m_Menu.SetActive(true);
		
		m_Maid.atlas = GData.dataLoadManager.LoadObject("Data/icon1/icon1").GetComponent<UIAtlas>();	
		m_Maid.spriteName = "1019";	
		m_Maid.MakePixelPerfect();
		m_MaidBG.atlas = m_Maid.atlas;
		m_MaidBG.spriteName = "iconlv06";	
		m_MaidBG.MakePixelPerfect();
		
		m_Shitsuji.atlas = GData.dataLoadManager.LoadObject("Data/icon1/icon1").GetComponent<UIAtlas>();	
		m_Shitsuji.spriteName = "1018";	
		m_Shitsuji.MakePixelPerfect();
		m_ShitsujiBG.atlas = m_Shitsuji.atlas;
		m_ShitsujiBG.spriteName = "iconlv06";	
		m_ShitsujiBG.MakePixelPerfect();		
    }

    /// <summary>
    /// Puts the title and entries back at their resting positions while hidden, so the next Init
    /// offsets them from the right place.
    /// </summary>
    private void Resume()
    {
        m_Title.transform.position = m_TitleStartPos;
        foreach (GameObject a in m_MenuList)
        {
            a.transform.localPosition = new Vector3(0f, a.transform.localPosition.y, a.transform.localPosition.z);
        }

        m_Title.SetActive(false);
        m_Menu.SetActive(false);
    }

    /// <summary>
    /// With the defaults, entry 3 starts after 0.15 s and arrives at 0.25 s.
    /// </summary>
    public void Open()
    {
		m_NowScene = Scene.MAIN;    
        Init();
        StartCoroutine(TitleOpen());
        
        for (int i = 0; i < m_MenuList.Count; i++)
        {
            StartCoroutine(MenuOpen(i, m_fMoveTimeDelta*i));
        }
    }

    public void Leave(string NextWnd)
    {
        if (m_MenuLock)
            return;
            
        m_MenuLock = true;

        // Delays run in reverse, so the last entry starts at once and entry 0 starts last; only
        // entry 0 triggers the title exit.
        for (int i = m_MenuList.Count - 1; i >= 0; i--)
        {
            StartCoroutine(MenuLeavel(i, NextWnd, m_fMoveTimeDelta * ((m_MenuList.Count - 1) - i)));          
		}        
    }
    
    private void Back()
    {
        Leave("Back");
    }

	void Story()
	{
        Leave("Story");       
	}
	
	void IslandStory()
	{
        Leave("IslandStory");       
	}
    
    /// <summary>
    /// At half the duration, fFactor is 0.5 and the title sits 375 units left of its start; the
    /// final line snaps it home, because the loop can end before fFactor reaches 1.
    /// </summary>
    private IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-750f, 0f, 0f);
                  
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_Title.transform.position = m_TitleStartPos + TitleMoveDis * (1 - fFactor);           

            yield return new WaitForEndOfFrame();
        }
        m_Title.transform.position = m_TitleStartPos;
    }

    private IEnumerator MenuOpen(int nIndex, float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);
        
        Vector3 MovDis = new Vector3(-750f, 0f, 0f);
        // The resting x is always 0, whatever x the entry has now.
        Vector3 StartPos = new Vector3(0f, m_MenuList[nIndex].transform.localPosition.y, m_MenuList[nIndex].transform.localPosition.z);

        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			m_MenuList[nIndex].transform.localPosition = StartPos + MovDis * (1 - fFactor);    
            yield return new WaitForEndOfFrame();
        }
		m_MenuList[nIndex].transform.localPosition = StartPos;
    }

    /// <summary>
    /// Runs once, started by entry 0, so the scene switch happens after every entry has left.
    /// </summary>
    private IEnumerator TitleLeavel(string NextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750f, 0f, 0f);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_Title.transform.position = m_TitleStartPos + TitleMoveDis * fFactor;

            yield return new WaitForEndOfFrame();
        }
        m_Title.transform.position = m_TitleStartPos + TitleMoveDis;

        Resume();
        m_MenuLock = false;
		switch (NextWnd)
		{
			case "Story":
				m_NowScene = Scene.STORY;
				if (m_VestigesMapControll == null)
				{
					// Created on first use and kept for later visits; it becomes a sibling of this
					// window and gets a back-reference so it can route back here.
					m_VestigesMapControll = (Instantiate(Resources.Load("THSGUIEx/VestigesWnd/VES_MAP")) as GameObject).GetComponent<VestigesMapControll>();
					m_VestigesMapControll.gameObject.transform.parent = this.transform.parent;
					m_VestigesMapControll.m_StoryWndControll = this;
				}
				
				m_VestigesMapControll.Open(10, 101);			
				break;
				
				case "IslandStory":
					m_NowScene = Scene.ISLAND_STORY;
					if (m_VestigesIslandControl == null)
					{
						m_VestigesIslandControl = (Instantiate(Resources.Load("THSGUIEx/VestigesWnd/VES_ISLAND")) as GameObject).GetComponent<VestigesIslandControl>();
						m_VestigesIslandControl.gameObject.transform.parent = this.transform.parent;
						m_VestigesIslandControl.m_StoryWndControll = this;
					}
					
					m_VestigesIslandControl.Open(11);			
					break;
					
					// Reopens the settings window and destroys this one.
					case "Back":
						m_SetWndControll.Open();
						Destroy(gameObject);
						break;

						// Any other name goes to the main screen, and the settings window object
						// is destroyed.
						default:
					ChangeSceneDestory(NextWnd);
					break;
				}
				
	}

	private IEnumerator MenuLeavel(int nIndex, string NextWnd, float fDelayTime)
	{
		yield return new WaitForSeconds(fDelayTime);
		Vector3 MovDis = new Vector3(-750f, 0f, 0f);
		Vector3 StartPos = new Vector3(0f, m_MenuList[nIndex].transform.localPosition.y, m_MenuList[nIndex].transform.localPosition.z);
		  
		float fStartTime = Time.time;
		while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			m_MenuList[nIndex].transform.localPosition = StartPos + MovDis * fFactor;

            yield return new WaitForEndOfFrame();
        }
        m_MenuList[nIndex].transform.localPosition = StartPos + MovDis;

        // Entry 0 has the longest delay, so it is the last to finish.
        if (nIndex == 0)
        {
			StartCoroutine(TitleLeavel(NextWnd));
        }
    }
}
