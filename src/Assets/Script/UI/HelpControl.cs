/*
 * Drives a three-level help browser: a category list, a topic list, and a page of text. All three
 * are built in Awake from string table entries 801 to 1000. Screens change by sliding their rows
 * out in a staggered order. When row 0 finishes leaving, it starts the title exit, which
 * deactivates the screen and then opens the next screen or hands control back to m_SetWndControll.
 * m_MenuLock is shared by every entry point and drops input while a transition runs, and
 * m_NowScene records which screen ChangeWnd and TouchBack act on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FY.GameData;

public class HelpControl : MonoBehaviour
{
	public GameObject m_MainTitle;
	public GameObject m_MainMenu;
	public GameObject m_SubTitle;
	public GameObject m_SubMenu;
	public GameObject m_ContentTitle;
	public GameObject m_ContentMenu;
	
	public UILabel m_MainTitleLabel;	
	public UILabel m_SubTitleLabel;		
	public UILabel m_ContentTitleLabel;
	public UILabel m_Content;
	
	public Transform m_MainMenuTrans;
	public Transform m_SubMenuTrans;
	
	public UIPanel m_MainPanel;	
	public UIPanel m_SubPanel;	
	public UIDraggablePanel m_ContentPanel;	
	
	public HelpSet m_CachedHelp;
	public HelpSet m_CachedSubHelp;
	
	public float m_fMoveDeltaTime = 0.05f;	// 各個按鈕開始時間間隔
	public float m_fMoveSpeed = 0.1f;		// 完成時間
	
	/// <summary>
	/// World positions captured in Awake before the titles and page are pushed off screen; every
	/// slide animation offsets from these.
	/// </summary>
	private Vector3 m_MainTitleStartPos;
	private Vector3 m_SubTitleStartPos;

	private Vector3 m_MainPanelStartPos;
	private Vector3 m_SubPanelStartPos;	
	
	private Vector3 m_ContentTitleStartPos;
	private Vector3 m_ContentMenuStartPos;
	
	public SetWndControll m_SetWndControll = null;
	
	private List<GameObject> m_MainList = new List<GameObject>();
	private List<GameObject> m_SubList = new List<GameObject> ();
	
	/// <summary>
	/// Set by each transition entry point and cleared only by the coroutine that finishes that
	/// transition, so a second tap mid-animation is dropped.
	/// </summary>
	private bool m_MenuLock;
	
	public Scene m_NowScene;
	
	public enum Scene{
		MAIN = 0,
		SUB,
		CONTENT
	}
	
	/// <summary>
	/// Category title mapped to topic titles mapped to page text, filled once in Awake.
	/// </summary>
	protected Dictionary<string, Dictionary<string, string> > HelpList = new Dictionary<string, Dictionary<string, string> >();
	
	/// <summary>
	/// Starts leaving whichever screen is showing toward pNextWnd. Any name the leave coroutines do
	/// not handle themselves ends in LoadNextWnd, followed by destruction of the m_SetWndControll
	/// object.
	/// </summary>
	public void ChangeWnd(string pNextWnd)
	{	
		switch(m_NowScene)
		{
		case Scene.MAIN:
			if (m_MenuLock)
				return;
			m_MenuLock = true;
			Leave(pNextWnd);			
			break;	
		case Scene.SUB:
			if (m_MenuLock)
				return;
			m_MenuLock = true;
			SubLeave(pNextWnd);
			break;	
		case Scene.CONTENT:
			if (m_MenuLock)
				return;
			m_MenuLock = true;
			StartCoroutine(ContentLeave(pNextWnd));
			break;				
		default:
			break;
		}
	}
	
	/// <summary>
	/// Back button: the category list returns to m_SetWndControll, the topic list returns to
	/// categories, and the page returns to the topic list.
	/// </summary>
	public void TouchBack()
	{		
		switch(m_NowScene)
		{
		case Scene.MAIN:
			Close();			
			break;	
		case Scene.SUB:
			SubClose();
			break;	
		case Scene.CONTENT:
			ContentClose();
			break;				
		default:
			break;
		}
	}
	
	void Awake()
	{
		m_MainTitleStartPos = m_MainTitle.transform.position;
		m_SubTitleStartPos = m_SubTitle.transform.position;
		m_ContentTitleStartPos = m_ContentTitle.transform.position;
		m_ContentMenuStartPos = m_ContentMenu.transform.position;
		
		m_MainPanelStartPos = m_MainPanel.gameObject.transform.position;
		m_SubPanelStartPos = m_SubPanel.gameObject.transform.position;
		
		// Park the titles 750 units left and the page body 750 right so the first open slides them
		// in.
		m_MainTitle.transform.position += new Vector3(-750, 0, 0);
		m_SubTitle.transform.position += new Vector3(-750, 0, 0);
		m_ContentTitle.transform.position += new Vector3(-750, 0, 0);
		m_ContentMenu.transform.position += new Vector3(750, 0, 0);
		
		m_MainTitle.SetActive(false);
		m_MainMenu.SetActive(false);
		m_SubTitle.SetActive(false);
		m_SubMenu.SetActive(false);
		m_ContentTitle.SetActive(false);
		m_ContentMenu.SetActive(false);
		
		string bigTitle = string.Empty;
		string smallTitle = string.Empty;
		
		// Odd ids hold "category\ntopic" headers, split on a literal backslash-n pair rather than
		// a newline; each even entry that follows is the body for that header. For example, an odd
		// entry "A\nB" followed by an even entry "text" gives HelpList["A"]["B"] = "text".
		foreach (var v in TELRELIN.GameData._GAMEDATA_<uint, _STRINGDATA_>.RangeData(801, 1000))
		{
			if (v.id %2 != 0)
			{
                var split = v.pString.Split(new string[] { "\\n" }, System.StringSplitOptions.RemoveEmptyEntries);
				if (split.Length >= 2)
				{
					bigTitle = split[0];
					smallTitle = split[1];
					
					if(HelpList.ContainsKey(bigTitle))
					{
						if(!HelpList[bigTitle].ContainsKey(smallTitle))
						{
							HelpList[bigTitle].Add(smallTitle, string.Empty);
						}
						else
						{
							// A topic already present under this category clears bigTitle, so the
							// next even entry fails the check below and the first body is kept.
							bigTitle = string.Empty;
						}
					}
					else
					{
						Dictionary<string, string> smallData = new Dictionary<string, string>(); 
						smallData.Add(smallTitle, string.Empty);
						HelpList.Add(bigTitle, smallData);
					}
				}	
			}
			else
			{
				// A body is accepted only right after a header that produced a fresh entry. Both
				// titles are then cleared, so a second even entry in a row is ignored.
				if (bigTitle != string.Empty && smallTitle != string.Empty && HelpList.ContainsKey(bigTitle) && HelpList[bigTitle].ContainsKey(smallTitle))
				{
					HelpList[bigTitle][smallTitle] = v.pString;
				}
				
				bigTitle = string.Empty;
				smallTitle = string.Empty;
			}	
		}
	}
	
	public void Open()
	{
		if (m_MenuLock)
			return;
		m_MenuLock = true;		
		m_NowScene = Scene.MAIN;
		
		m_MainTitleLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(702).pString;
		LoadMain();
		
		foreach (GameObject obj in m_MainList)
		{
			// Rows start at x = -750 so MainMenuOpen, which animates toward x = 0, slides them in
			// from the left.
			obj.transform.localPosition = new Vector3(-750, obj.transform.localPosition.y, obj.transform.localPosition.z);
		}
		
		m_MainTitle.SetActive(true);
		m_MainMenu.SetActive(true);
		
		// Turns the panel's scroll offset into the first visible row index, at 130 units per row,
		// and treats six rows as visible. After LoadMain resets clipRange, these are 0 and 5. With
		// m_fMoveDeltaTime 0.05 and nShowIndex 0, row 3 waits 0.15 s, and every row past index 5
		// waits 0.25 s.
		int nShowIndex = (int)(m_MainPanel.clipRange.y/-130);
		int nMaxIndex = (int)(m_MainPanel.clipRange.y/-130) + 5;
		float fDelay = 0;
		
		StartCoroutine(MainTitleOpen());
			
		for (int i = 0; i < m_MainList.Count; ++i)
		{
			if (i < nShowIndex)
			{
				fDelay = m_fMoveDeltaTime*0;
			}
			else if (i > nMaxIndex)
			{
				fDelay = m_fMoveDeltaTime*5;
			}
			else
			{
				fDelay = m_fMoveDeltaTime*(i-nShowIndex);
			}
			
			// The last row's coroutine clears m_MenuLock, so with no rows the lock stays set.
			StartCoroutine(MainMenuOpen(i, fDelay));
		}
	}
	
	/// <summary>
	/// Mirror of Open's stagger, iterating from the bottom: the bottom visible row leaves at once
	/// and the top visible row waits longest (with nMaxIndex 5, row 0 waits 5 * m_fMoveDeltaTime).
	/// Row 0 finishing starts MainTitleLeave, which performs the screen switch, so the caller must
	/// already hold m_MenuLock.
	/// </summary>
	private void Leave(string pNextWnd)
	{		
		int nShowIndex = (int)(m_MainPanel.clipRange.y/-130);
		int nMaxIndex = (int)(m_MainPanel.clipRange.y/-130) + 5;
		float fDelay = 0;
		for (int i = m_MainList.Count -1; i >= 0; --i)
		{
			if (i < nShowIndex)
			{
				fDelay = m_fMoveDeltaTime*5;
			}
			else if (i > nMaxIndex)
			{
				fDelay = m_fMoveDeltaTime*0;
			}
			else
			{
				fDelay = m_fMoveDeltaTime*(nMaxIndex-i);
			}
			StartCoroutine(MainMenuLeave(i, fDelay, pNextWnd));
		}
	}
	
	/// <summary>
	/// Leaves through MainTitleLeave's "Back" branch, which reopens m_SetWndControll.
	/// </summary>
	private void Close()
	{	
		if (m_MenuLock)
			return;
		m_MenuLock = true;
		Leave("Back");
	}
	
	/// <summary>
	/// Rebuilds the category rows from the HelpList keys.
	/// </summary>
	private void LoadMain()
	{
		m_MainList.Clear();
		
		for (int i = 0; i < m_MainMenuTrans.childCount; ++i)
		{
			// Destroy is deferred to the end of the frame, so childCount stays stable during this
			// loop. DetachChildren then unparents the doomed rows at once so they are not mixed
			// with the new ones.
			Destroy(m_MainMenuTrans.GetChild(i).gameObject);
		}
		m_MainMenuTrans.DetachChildren();
		
		m_MainPanel.gameObject.transform.position = m_MainPanelStartPos;
		// Zeroing the clip offset while keeping its size scrolls back to the top, which makes
		// Open's stagger start at row 0.
		m_MainPanel.clipRange = new Vector4(0, 0, m_MainPanel.clipRange.z, m_MainPanel.clipRange.w);
		
		string[] arrBigTitle = GetBigTitle();
		
		for (int i = 0; i < arrBigTitle.Length; ++i)
		{
			HelpSet buf = Instantiate(m_CachedHelp) as HelpSet;
			buf.transform.parent = m_MainMenuTrans;
			// Rows are 154 units apart starting at y = 300: row 0 sits at 300 and row 2 at -8.
			buf.transform.localPosition = new Vector3(0, 300 - i * 154, 0);
			buf.m_BtnTitle.text = arrBigTitle[i];
			buf.gameObject.SetActive(true);
			m_MainList.Add(buf.gameObject);
		}
	}
	
	private string[] GetBigTitle()
	{
		return HelpList.Keys.ToArray();
	}
	
	private string[] GetSmallTitle(string pBigTitle)
	{
		if(HelpList.ContainsKey(pBigTitle))
		{
			return HelpList[pBigTitle].Keys.ToArray();
		}
		
		return new string[0];
	}
	
	private string GetHelpContent(string pBigTitle, string pSmallTitle)
	{
		if(HelpList.ContainsKey(pBigTitle) && HelpList[pBigTitle].ContainsKey(pSmallTitle))
		{
			return HelpList[pBigTitle][pSmallTitle];
		}
		
		return string.Empty;		
	}
	
	/// <summary>
	/// Fills the topic list now, while the category rows leave, so SubOpen can animate it once
	/// MainTitleLeave calls it.
	/// </summary>
	public void GotoSub(string pBigTitle)
	{	
		if (m_MenuLock)
			return;
		m_MenuLock = true;
		
		m_SubTitleLabel.text = pBigTitle;
		LoadSub(pBigTitle);
		
		foreach (GameObject obj in m_SubList)
		{
			obj.transform.localPosition = new Vector3(-750, obj.transform.localPosition.y, obj.transform.localPosition.z);
		}
		
		Leave("Sub");
	}	
		
	/// <summary>
	/// Entered from MainTitleLeave after it clears the lock, or from ContentLeave on back; it uses
	/// the same stagger as Open.
	/// </summary>
	private void SubOpen(){
		
		if (m_MenuLock)
			return;
		m_MenuLock = true;		
		m_NowScene = Scene.SUB;
		
		m_SubTitle.SetActive(true);
		m_SubMenu.SetActive(true);
		
		int nShowIndex = (int)(m_SubPanel.clipRange.y/-130);
		int nMaxIndex = (int)(m_SubPanel.clipRange.y/-130) + 5;
		
		float fDelay = 0;
		
		StartCoroutine(SubTitleOpen());
			
		for (int i = 0; i < m_SubList.Count; ++i)
		{
			if (i < nShowIndex)
			{
				fDelay = m_fMoveDeltaTime*0;
			}
			else if (i > nMaxIndex)
			{
				fDelay = m_fMoveDeltaTime*5;
			}
			else
			{
				fDelay = m_fMoveDeltaTime*(i - nShowIndex);
			}
			
			StartCoroutine(SubMenuOpen(i, fDelay));
		}
	}
	
	/// <summary>
	/// Same reverse stagger as Leave; row 0 finishing starts SubTitleLeave.
	/// </summary>
	private void SubLeave(string pNextWnd)
	{		
		int nShowIndex = (int)(m_SubPanel.clipRange.y/-130);
		int nMaxIndex = (int)(m_SubPanel.clipRange.y/-130) + 5;
		
		float fDelay = 0;
		StartCoroutine(MainTitleOpen());
		for (int i = m_SubList.Count -1; i >= 0; --i)
		{
			if (i < nShowIndex)
			{
				fDelay = m_fMoveDeltaTime*5;
			}
			else if (i > nMaxIndex)
			{
				fDelay = m_fMoveDeltaTime*0;
			}
			else
			{
				fDelay = m_fMoveDeltaTime*(nMaxIndex - i);
			}
			
			StartCoroutine(SubMenuLeave(i, fDelay, pNextWnd));
		}
	}
	
	private void SubClose()
	{	
		if (m_MenuLock)
			return;
		m_MenuLock = true;
		SubLeave("Back");
	}
	
	/// <summary>
	/// Same rebuild as LoadMain, for the topics under pBigTitle; an unknown category yields an
	/// empty list.
	/// </summary>
	private void LoadSub(string pBigTitle)
	{		
		m_SubList.Clear();		
		for (int i = 0; i < m_SubMenuTrans.childCount; ++i)
		{
			Destroy(m_SubMenuTrans.GetChild(i).gameObject);
		}
		m_SubMenuTrans.DetachChildren();
		
		m_SubPanel.gameObject.transform.position = m_SubPanelStartPos;
		m_SubPanel.clipRange = new Vector4(0, 0, m_SubPanel.clipRange.z, m_SubPanel.clipRange.w);
		
		string[] arrBigTitle = GetSmallTitle(pBigTitle);
		
		for (int i = 0; i < arrBigTitle.Length; ++i)
		{
			HelpSet buf = Instantiate(m_CachedSubHelp) as HelpSet;
			buf.transform.parent = m_SubMenuTrans;
			buf.transform.localPosition = new Vector3(0, 300 - i * 154, 0);
			buf.m_BtnTitle.text = arrBigTitle[i];
			buf.gameObject.SetActive(true);
			m_SubList.Add(buf.gameObject);
		}
	}
	
	/// <summary>
	/// Looks up the body using the topic-list title, which GotoSub set to the category, as the
	/// first key.
	/// </summary>
	public void GotoContent(string SmallTilte){
		
		if (m_MenuLock)
			return;
		m_MenuLock = true;
		
		m_ContentTitleLabel.text = SmallTilte;
		m_Content.text = GetHelpContent(m_SubTitleLabel.text, m_ContentTitleLabel.text);
		
		SubLeave("Content");
	}	
		
	/// <summary>
	/// Unlike the lists, the page has no per-row stagger; ContentOpenEffect alone clears the lock.
	/// </summary>
	private void ContentOpen(){
		if (m_MenuLock)
			return;
		m_MenuLock = true;
		
		m_NowScene = Scene.CONTENT;
		m_ContentTitle.SetActive(true);
		m_ContentMenu.SetActive(true);
		
		StartCoroutine(ContentOpenEffect());
	}
		
	private void ContentClose()
	{		
		if (m_MenuLock)
			return;
		m_MenuLock = true;
		
		// Scrolls the page back to the top before it slides out.
		m_ContentPanel.SetDragAmount(0, 0, true); 
				
		StartCoroutine(ContentLeave("Back"));
	}
	
	/// <summary>
	/// Slides from 370 units left of the start position to the start position as fFactor runs from
	/// 0 toward 1 over m_fMoveSpeed seconds. For example, with m_fMoveSpeed 0.1, after 0.05 s the
	/// title is 185 units left of its start.
	/// </summary>
	private IEnumerator MainTitleOpen()
	{		
		Vector3 MoveDis = new Vector3(-370, 0 , 0);
		
		float fStartTime = Time.time;
		
		while (Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime)/m_fMoveSpeed;
			
			m_MainTitle.transform.position = m_MainTitleStartPos + (MoveDis * (1.0f - fFactor));
			
			yield return new WaitForEndOfFrame();
		}
		
		// The loop exits before fFactor reaches 1, so the final position is set exactly.
		m_MainTitle.transform.position = m_MainTitleStartPos;
	}
	
	private IEnumerator MainMenuOpen(int nIndex, float fDelayTime)
	{		
		yield return new WaitForSeconds(fDelayTime);
		
		Vector3 MoveDis = new Vector3(-750, 0, 0);
		// The target keeps y and z and uses x = 0, so the offset shrinks from -750 to 0.
		Vector3 StartPos = new Vector3(0, m_MainList[nIndex].transform.localPosition.y, m_MainList[nIndex].transform.localPosition.z);
		float fStartTime = Time.time;
		
		while (Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime)/m_fMoveSpeed;
			
			m_MainList[nIndex].transform.localPosition = StartPos + (MoveDis * (1.0f - fFactor));
			
			yield return new WaitForEndOfFrame();
		}
		
		m_MainList[nIndex].transform.localPosition = StartPos;
		
		// Only the highest-index row clears the lock, because Open gives it the longest delay or
		// one equal to the longest.
		if (nIndex == m_MainList.Count - 1)
		{
			m_MenuLock = false;
		}	
	}
	
	private IEnumerator MainTitleLeave(string pNextWnd)
	{		
		Vector3 MoveDis = new Vector3(-750, 0 , 0);
		
		float fStartTime = Time.time;
		
		while (Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime)/m_fMoveSpeed;
			
			m_MainTitle.transform.position = m_MainTitleStartPos + (MoveDis * fFactor);
			
			yield return new WaitForEndOfFrame();
		}
		
		m_MainTitle.transform.position = m_MainTitleStartPos + MoveDis;
		// Cleared before the switch because SubOpen and Open return at once while locked.
		m_MenuLock = false;
		
		m_MainTitle.SetActive(false);
		m_MainMenu.SetActive(false);
		
		// "Sub" opens the topic list and "Back" reopens m_SetWndControll. Anything else is a
		// window name passed to LoadNextWnd, after which the m_SetWndControll object is destroyed.
		switch(pNextWnd)
		{
		case "Sub":
			SubOpen();
			break;
		case "Back":
			m_SetWndControll.Open();
			break;
		default:
			m_SetWndControll.m_MainScreenControll.LoadNextWnd(pNextWnd);
			Destroy(m_SetWndControll.gameObject);
			break;
		}
	}
	
	private IEnumerator MainMenuLeave(int nIndex, float fDelayTime, string pNextWnd)
	{		
		yield return new WaitForSeconds(fDelayTime);
		
		Vector3 MoveDis = new Vector3(-750, 0, 0);
		// x is reset to 0 so the row ends exactly 750 units left of its column.
		Vector3 StartPos = new Vector3(0, m_MainList[nIndex].transform.localPosition.y, m_MainList[nIndex].transform.localPosition.z);
		float fStartTime = Time.time;
		
		while (Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime)/m_fMoveSpeed;
			
			m_MainList[nIndex].transform.localPosition = StartPos + (MoveDis * fFactor);
			
			yield return new WaitForEndOfFrame();
		}
		
		m_MainList[nIndex].transform.localPosition = StartPos + MoveDis;
		
		// Row 0 has the longest delay in Leave's stagger, so the title exit and the screen switch
		// begin after the rows are gone.
		if (nIndex == 0)
		{
			StartCoroutine(MainTitleLeave(pNextWnd));
		}
	}
		
	/// <summary>
	/// Unlike MainTitleOpen, the topic title slides the full 750 units.
	/// </summary>
	private IEnumerator SubTitleOpen()
	{		
		Vector3 MoveDis = new Vector3(-750, 0 , 0);
		
		float fStartTime = Time.time;
		
		while (Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime)/m_fMoveSpeed;
			
			m_SubTitle.transform.position = m_SubTitleStartPos + (MoveDis * (1.0f - fFactor));
			
			yield return new WaitForEndOfFrame();
		}
		
		m_SubTitle.transform.position = m_SubTitleStartPos;
	}
	
	private IEnumerator SubMenuOpen(int nIndex, float fDelayTime)
	{		
		yield return new WaitForSeconds(fDelayTime);
		
		Vector3 MoveDis = new Vector3(-750, 0, 0);
		Vector3 StartPos = new Vector3(0, m_SubList[nIndex].transform.localPosition.y, m_SubList[nIndex].transform.localPosition.z);
		float fStartTime = Time.time;
		
		while (Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime)/m_fMoveSpeed;
			
			m_SubList[nIndex].transform.localPosition = StartPos + (MoveDis * (1.0f - fFactor));
			
			yield return new WaitForEndOfFrame();		
		}
		
		m_SubList[nIndex].transform.localPosition = StartPos;
		
		// As in MainMenuOpen, the last-starting row releases the lock.
		if (nIndex == m_SubList.Count - 1)
		{
			m_MenuLock = false;
		}
	}
	
	private IEnumerator SubTitleLeave(string pNextWnd)
	{		
		Vector3 MoveDis = new Vector3(-750, 0 , 0);
		
		float fStartTime = Time.time;
		
		while (Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime)/m_fMoveSpeed;
			
			m_SubTitle.transform.position = m_SubTitleStartPos + (MoveDis * fFactor);
			
			yield return new WaitForEndOfFrame();
		}
		
		m_SubTitle.transform.position = m_SubTitleStartPos + MoveDis;
		// Cleared before ContentOpen or Open, both of which check the lock.
		m_MenuLock = false;
		
		m_SubTitle.SetActive(false);
		m_SubMenu.SetActive(false);
		
		// "Content" shows the page; "Back" reopens the category list, which Open rebuilds from
		// HelpList.
		switch(pNextWnd)
		{
		case "Content":
			ContentOpen();
			break;
		case "Back":
			Open();
			break;
		default:
			m_SetWndControll.m_MainScreenControll.LoadNextWnd(pNextWnd);
			Destroy(m_SetWndControll.gameObject);
			break;
		}		
	}
	
	private IEnumerator SubMenuLeave(int nIndex, float fDelayTime, string pNextWnd)
	{		
		yield return new WaitForSeconds(fDelayTime);
		
		Vector3 MoveDis = new Vector3(-750, 0, 0);
		Vector3 StartPos = new Vector3(0, m_SubList[nIndex].transform.localPosition.y, m_SubList[nIndex].transform.localPosition.z);
		float fStartTime = Time.time;
		
		while (Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime)/m_fMoveSpeed;
			
			m_SubList[nIndex].transform.localPosition = StartPos + (MoveDis * fFactor);
			
			yield return new WaitForEndOfFrame();
		}
		
		m_SubList[nIndex].transform.localPosition = StartPos + MoveDis;
		
		if (nIndex == 0)
		{
			StartCoroutine(SubTitleLeave(pNextWnd));
		}
	}
	
	/// <summary>
	/// The title comes from the left and the body from the right at the same pace.
	/// </summary>
	private IEnumerator ContentOpenEffect()
	{		
		Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
		Vector3 MenuMoveDis = new Vector3(750, 0, 0);
		float fStartTime = Time.time;
		
		while (Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime)/m_fMoveSpeed;
			
			m_ContentTitle.transform.position = m_ContentTitleStartPos + (TitleMoveDis * (1.0f - fFactor));
			m_ContentMenu.transform.position = m_ContentMenuStartPos + (MenuMoveDis * (1.0f - fFactor));
			
			yield return new WaitForEndOfFrame();
		}
		
		m_ContentTitle.transform.position = m_ContentTitleStartPos;
		m_ContentMenu.transform.position = m_ContentMenuStartPos;
		
		m_MenuLock = false;
	}
	
	
	/// <summary>
	/// Both parts move back off screen to where Awake placed them. "Back" returns to the topic list
	/// without rebuilding it, so its rows keep the x = -750 left by SubMenuLeave and slide back in.
	/// </summary>
	private IEnumerator ContentLeave(string pNextWnd)
	{		
		Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
		Vector3 MenuMoveDis = new Vector3(750, 0, 0);
		
		float fStartTime = Time.time;
		
		while (Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime)/m_fMoveSpeed;
			
			m_ContentTitle.transform.position = m_ContentTitleStartPos + (TitleMoveDis * fFactor);
			m_ContentMenu.transform.position = m_ContentMenuStartPos + (MenuMoveDis * fFactor);
		
			yield return new WaitForEndOfFrame();
		}
		
		m_ContentTitle.transform.position = m_ContentTitleStartPos + TitleMoveDis;
		m_ContentMenu.transform.position = m_ContentMenuStartPos + MenuMoveDis;
		m_MenuLock = false;
		
		m_ContentTitle.SetActive(false);
		m_ContentMenu.SetActive(false);
		
		switch(pNextWnd)
		{
		case "Back":
			SubOpen();
			break;
		default:
			m_SetWndControll.m_MainScreenControll.LoadNextWnd(pNextWnd);
			Destroy(m_SetWndControll.gameObject);
			break;
		}			
	}
}
