/*
 * Slides a window's title, menu and list rows in and out with coroutines. BaseOpen and
 * BaseListOpen call InitializeData first, because the rest positions it captures are the end
 * points of every slide. A slide runs for m_MoveSpeed seconds and moves the object between its
 * rest position and a point 750 units to the side. BaseLeave and BaseListLeave set m_MenuLock,
 * play the exit, then hide and reset the objects in BaseResume and pass the next window name to
 * m_MenuFunc. List rows start after staggered delays worked out from the panel's scroll offset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBaseAnime<T> : MonoBehaviour
	{
	
	////////////////////////////////////////////////////////////////////
	///
	///
	///
	/// UIBase特效列
	///
	///
	///
	////////////////////////////////////////////////////////////////////
	
	// self獨立於各UI，以便在Inspector上看不到，間接讓別人不會有影響
	protected static T m_Self;
	public static T Self
	{
		get { return m_Self; }
	}
	
	public GameObject m_TitleObj;
	public GameObject m_MenuObj;
	public GameObject m_ListGrid;
	public GameObject m_EditUI;
	
	public UIPanel          m_WndPanel;
	public UIDraggablePanel m_WndDragPanel;
	
	
	
	// 佈局用
	protected Vector3 m_TitleStartPos = Vector3.zero;
	/// <summary>
	/// Rest positions captured in InitializeData; open slides end here and leave slides start here.
	/// </summary>
	protected Vector3 m_MenuStartPos  = Vector3.zero;
	
	
	/// <summary>
	/// Set to true before a leave animation starts, so further leave calls are ignored while it is
	/// true.
	/// </summary>
	protected bool   m_MenuLock = false;
	/// <summary>
	/// Receives the next window name when a leave finishes, so it must be assigned before BaseLeave
	/// or a named BaseListLeave.
	/// </summary>
	protected System.Action<string> m_MenuFunc;
	
	/// <summary>
	/// 標題及Menu初始化
	/// </summary>
	protected void InitializeData()
	{
		if(m_TitleObj != null)
		{
			// The rest position is read before the title is moved off to (-750,0,0), where it
			// waits until the open coroutine places it.
			m_TitleStartPos = m_TitleObj.transform.localPosition;
			
			m_TitleObj.transform.localPosition = m_UIStartPos;
			m_TitleObj.SetActive(true);
		}
		
		if(m_MenuObj != null)
		{
			m_MenuStartPos  = m_MenuObj.transform.localPosition;
			
			// The menu is not moved here; BaseOpenEffect positions it on its first frame.
			m_MenuObj.SetActive(true);
		}
		
	}
	
	/// <summary>
	/// Rows animated by index in the list effects; element 0 is the one whose finished close starts
	/// the title close.
	/// </summary>
	protected List<GameObject> m_MenuObjectList = new List<GameObject>();  
	
	protected void CleanUpMenuUnit()
	{
		foreach(GameObject obj in m_MenuObjectList)
		{
			// DestroyImmediate removes each row during this call, and the list is then cleared so
			// later animations get no destroyed rows.
			DestroyImmediate(obj);
		}
		
		m_MenuObjectList.Clear();
	}
	
	// 標題移動時間差
	public float m_MoveTimeDelta = 0.05f;
	
	// Menu移動速度
	public float m_MoveSpeed = 0.1f;
	
	
	// 基礎出現
	protected void BaseOpen()
	{
		InitializeData();
		StartCoroutine(BaseOpenEffect());
	}
	
	private Vector3 m_UIStartPos = new Vector3(-750, 0, 0);
	private Vector3 m_UIEndPos   = new Vector3(750, 0, 0);
	
	// 讓標題Menu為出現效果
	private IEnumerator BaseOpenEffect()
	{
		Vector3 TitleMoveDis = m_UIStartPos;
		Vector3 MenuMoveDis  = m_UIStartPos;
		
		
		float fStartTime = Time.time;
		// With m_MoveSpeed 0.1, after 0.05 s fFactor is 0.5 and the title is at rest plus
		// (-375,0,0); the line after the loop snaps it to rest, since the last frame's factor
		// stays below 1.
		while(Time.time - fStartTime < m_MoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
			
			m_TitleObj.transform.localPosition = Vector3.Lerp(m_TitleStartPos + TitleMoveDis, m_TitleStartPos, fFactor);
			m_MenuObj.transform.localPosition  = Vector3.Lerp(m_MenuStartPos + MenuMoveDis, m_MenuStartPos, fFactor);
			
			yield return new WaitForEndOfFrame();
		}
		
		m_TitleObj.transform.localPosition = m_TitleStartPos;
		m_MenuObj.transform.localPosition  = m_MenuStartPos;
		
		
	}
	
	
	protected void BaseLeave(string pMenuName)
	{
		if(m_MenuLock == true)
			return;
		
		m_MenuLock = true;
		StartCoroutine(BaseLeaveEffect(pMenuName));
	}
	
	private IEnumerator BaseLeaveEffect(string pMenuName)
	{
		// On leave the title exits to the left and the menu to the right.
		Vector3 TitleMoveDis = m_UIStartPos;
		Vector3 MenuMoveDis  = m_UIEndPos;
		
		
		float fStartTime = Time.time;
		while(Time.time - fStartTime < m_MoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
			
			m_TitleObj.transform.localPosition = Vector3.Lerp(m_TitleStartPos, m_TitleStartPos + TitleMoveDis, fFactor);
			m_MenuObj.transform.localPosition  = Vector3.Lerp(m_MenuStartPos, m_MenuStartPos + MenuMoveDis, fFactor);
			
			yield return new WaitForEndOfFrame();
		}
		
		m_TitleObj.transform.localPosition = m_TitleStartPos + TitleMoveDis;
		m_MenuObj.transform.localPosition  = m_MenuStartPos + MenuMoveDis;
		
	
		// Objects are hidden and returned to rest before the handoff, so a later open starts from
		// the right positions.
		BaseResume();
		m_MenuFunc(pMenuName);
		
		yield break;
	}
	
	// 回復
	private void BaseResume()
	{
		if(m_TitleObj != null)
		{
			m_TitleObj.SetActive(false);
			m_TitleObj.transform.localPosition = m_TitleStartPos;
		}
		
		if(m_MenuObj != null)
		{
			m_MenuObj.SetActive(false);
			m_MenuObj.transform.localPosition = m_MenuStartPos;
		}
		
	}
	
	
	//----------------------------------------------------
	// Base列表Open
	//----------------------------------------------------
	/// <summary>
	/// 開啟表列視窗
	/// </summary>
	protected void BaseListOpen()
	{
		InitializeData();
		// An empty name marks opening: BaseTitleEffect then skips BaseResume and m_MenuFunc.
		StartCoroutine(BaseTitleEffect(string.Empty));
		
		if(m_WndPanel != null && m_WndDragPanel != null)
		{
			// 畫面上可看到物件數
			int indentTop    = (int)(m_WndPanel.clipRange.y / -165.0f);
			int indentBottom = (int)(m_WndPanel.clipRange.y / -165.0f) + 5;
			
			float fDelTime = 0.0f;
			for(int i = 0; i < m_MenuObjectList.Count; i++)
			{
				// Rows above the view start at once, rows below wait five steps, and visible rows
				// wait (i - indentTop) steps, so with indentTop 2 row 4 waits 0.1 s.
				if(i < indentTop)
				{
					fDelTime = m_MoveTimeDelta * 0.0f;
				}
				else if(i > indentBottom)
				{
					fDelTime = m_MoveTimeDelta * 5.0f;
				}
				else
				{
					fDelTime = m_MoveTimeDelta * (float)((float)i-(float)indentTop);
				}

				StartCoroutine(BaseMenuEffect(i, fDelTime, string.Empty));
			}
		}
		
	}
	
	// 總效果
	private IEnumerator BaseTitleEffect(string pNextWnd)
	{
		Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
		
		float fStartTime = Time.time;
		while(Time.time - fStartTime < m_MoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
			
			m_TitleObj.transform.localPosition = Vector3.Lerp(m_TitleStartPos + TitleMoveDis, m_TitleStartPos, fFactor);
			
			yield return new WaitForEndOfFrame();
		}
		
		m_TitleObj.transform.localPosition = m_TitleStartPos;
		
		if(string.IsNullOrEmpty(pNextWnd) == false)
		{
			BaseResume();
			m_MenuFunc(pNextWnd);
		}
		
	}
	
	// 依各Element個別時間差效果
	private IEnumerator BaseMenuEffect(int Index, float DelayTime, string pNextWnd)
	{
		yield return new WaitForSeconds(DelayTime);
		
		Vector3 MovDis = new Vector3(-750, 0, 0);
		// The row slides to x 0 at its current y and z, whatever x it had before.
		Vector3 StartPos = new Vector3(0, m_MenuObjectList[Index].transform.localPosition.y, m_MenuObjectList[Index].transform.localPosition.z);
		
		// MenuHide只有在最後使用，因此沒有篩選在此
		bool bOpen = string.IsNullOrEmpty(pNextWnd);
		
		float fStartTime = Time.time;
		while(Time.time - fStartTime < m_MoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
			
			m_MenuObjectList[Index].transform.localPosition = (bOpen == true) ? Vector3.Lerp(StartPos + MovDis, StartPos, fFactor):
																				Vector3.Lerp(StartPos, StartPos + MovDis, fFactor);
			yield return new WaitForEndOfFrame();
		}
		
		m_MenuObjectList[Index].transform.localPosition = (bOpen == true) ? StartPos: StartPos + MovDis;
		
		// 最後關閉才啟動
		if((bOpen == false) && (Index == 0))
		{
			StartCoroutine(BaseTitleEffect(pNextWnd));
		}
	}
	
	
	//----------------------------------------------------
	// Base列表Leave
	//----------------------------------------------------
	/// <summary>
	/// 關閉表列視窗
	/// </summary>
	/// <param name='pNextWnd'>
	/// key : 下個視窗
	/// </param>
	protected void BaseListLeave(string pNextWnd)
	{
		if(m_MenuLock == true)
			return;
		
		m_MenuLock = true;
		if(m_MenuObjectList.Count > 0)
		{
			// 畫面上可看到物件數
			int indentTop    = (int)(m_WndPanel.clipRange.y / -165.0f);
			int indentBottom = (int)(m_WndPanel.clipRange.y / -165.0f) + 5;   // 5為定值，該物件 長度*5
			
			float fDelTime = 0.0f;
			// Closing reverses the stagger: rows below the view go at once, rows above wait five
			// steps, and visible rows wait (indentBottom - i) steps, or (Count-1-i) with five or
			// fewer rows, so lower rows leave first; with 3 rows, row 0 waits 0.1 s.
			for(int i = m_MenuObjectList.Count - 1; i >= 0; i--)
			{
				if(i < indentTop)
				{
					fDelTime = m_MoveTimeDelta * 5.0f;
				}
				else if(i > indentBottom)
				{
					fDelTime = m_MoveTimeDelta * 0.0f;
				}
				else
				{
					fDelTime = m_MoveTimeDelta * ((m_MenuObjectList.Count>5) ?
													((float)((float)indentBottom - (float)i)) :
													((float)((float)(m_MenuObjectList.Count-1) - (float)i)) );
				}
				
				StartCoroutine(BaseMenuEffect(i, fDelTime, pNextWnd));
			}
		}
		else
		{
			// With no rows only the title slides out, and then the handoff follows.
			StartCoroutine(BaseTitleEffect(pNextWnd));
		}
		
	}

	
	////////////////////////////////////////////////////////////////////
	///創立
	////////////////////////////////////////////////////////////////////
	/// <summary>
	/// 建立視窗
	/// </summary>
	public static GameObject Create(Transform parentTransform, string pFolderName, string pUIName)
	{
		// Unlike UIBase.Create, this returns null without a parent and leaves the new object
		// active.
		if(parentTransform == null)
			return null;
		
		GameObject UIObject = Instantiate(Resources.Load(string.Format("{0}{1}", pFolderName, pUIName))) as GameObject;
		
		if(UIObject != null)
		{
			UIObject.transform.parent        = parentTransform;
			UIObject.transform.localPosition = Vector3.zero;
		}
		
		return UIObject;
	}
	
}
