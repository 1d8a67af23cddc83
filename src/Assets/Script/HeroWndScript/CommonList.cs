/*
 * Drives a paged, horizontally scrolling list, where page n sits with the list panel at local x =
 * -n * m_ListSpacing. LoadData must run first: it sets the page count, builds a row of page dots
 * with a highlighted marker, hooks this object's Drag and Release into the HeroSet, and jumps to
 * the current page. Drag, Release, the arrow handlers and PageBtnClick all animate through the
 * ListDrageEffect coroutine. That coroutine moves the panel and its clip offset together, updates
 * m_nNowPage, refreshes the arrows and reports the new page through m_DragEventFunc.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CommonList : MonoBehaviour
{
	public GameObject m_LeftPageBtn, m_RightPageBtn;
	public GameObject m_Page;
	public UIPanel m_ListPanel;
	public Transform m_Grid;
	/// <summary>
	/// m_fMoveSpeed is used as the animation's duration in seconds, not as a speed;
	/// m_fDragSensitivity is the per-event |delta.x| above which a drag counts as a flick to the
	/// next page.
	/// </summary>
	public float m_fMoveSpeed = 0.1f, m_fDragSensitivity = 10;
	public Vector3 PanelStartPosition = new Vector3(0, 0, 0);
	/// <summary>
	/// m_ListSpacing is the width of one page in panel units; m_PageBtnSpacing is the horizontal
	/// gap between page dots.
	/// </summary>
	public float m_ListSpacing = 700, m_PageBtnSpacing = 30;

	/// <summary>
	/// m_IsMoving blocks overlapping animations. m_IsPageBtn tells the coroutine that the marker
	/// and m_nNowPage were already set by PageBtnClick.
	/// </summary>
	private bool m_IsMoving, m_IsPageBtn;
	[HideInInspector]
	public int m_nNowPage;
	[HideInInspector]
	public Vector3 DragPanelRecordPos = new Vector3(0, 0, 0);
	[HideInInspector]
	public DragEvent m_DragEventFunc;
	public HeroSet m_DragList;
	List<PagePoint> m_PageBtnList = new List<PagePoint>();
	GameObject m_PageMainBtn;

	int MAX_PAGES;
	[HideInInspector]
	public delegate void DragEvent(int NowPage);

	public void LoadData(int Pages)
	{
		MAX_PAGES = Pages;
		//Clear
		m_PageBtnList.Clear();
		for (int i = 0; i < m_Grid.childCount; i++)
		{
			// Destroy is deferred to the end of the frame, so DetachChildren is needed to make
			// childCount zero before new children are added.
			Destroy(m_Grid.GetChild(i).gameObject);
		}
		m_Grid.DetachChildren();
		if (m_Page != null)
		{
			for (int i = 0; i < m_Page.transform.childCount; i++)
			{
				Destroy(m_Page.transform.GetChild(i).gameObject);
			}
			m_Page.transform.DetachChildren();

			m_Page.transform.localPosition = new Vector3(0, 0, -1);

			GameObject TempGameObject = null;
			
			//Load Page_Main
			m_PageMainBtn = Instantiate(Resources.Load("THSGUIEx/HeroWnd/PagePointOn")) as GameObject;
			m_PageMainBtn.transform.parent = m_Page.transform;
			m_PageMainBtn.gameObject.layer = m_Page.layer;
			// Every descendant is moved to m_Page's layer so the instantiated prefab renders with
			// the page row's camera.
			foreach (Transform trans in m_PageMainBtn.gameObject.GetComponentsInChildren<Transform>(true))
			{
				trans.gameObject.layer = m_Page.layer;
			}
			m_PageMainBtn.transform.localPosition = new Vector3(0, 0, -2);

			//Load Page Btn
			UnityEngine.Object MyPageBtn = Resources.Load("THSGUIEx/HeroWnd/PagePoint");
			PagePoint MyPoint = null;
			for (int i = 0; i < Pages; i++)
			{
				TempGameObject = Instantiate(MyPageBtn) as GameObject;
				TempGameObject.transform.parent = m_Page.transform;
				TempGameObject.gameObject.layer = m_Page.layer;
				foreach (Transform trans in TempGameObject.gameObject.GetComponentsInChildren<Transform>(true))
				{
					trans.gameObject.layer = m_Page.layer;
				}
				TempGameObject.transform.localPosition = new Vector3(m_PageBtnSpacing * i, 0, -1);

				//initial point
				MyPoint = TempGameObject.GetComponent<PagePoint>();
				MyPoint.m_nPage = i;
				MyPoint.m_Click = PageBtnClick;
				m_PageBtnList.Add(MyPoint);
			}
			// Shifts the row left by half its span to center it. For example, 5 pages with spacing
			// 30 give dots at 0 to 120, and the row moves by -60.
			m_Page.transform.position += new Vector3(-(m_PageBtnSpacing / 2) * (m_PageBtnList.Count - 1), 0, 0);
		}

		//set Drag Acction
		m_DragList.m_DragFunc = Drag;
		m_DragList.m_ReleaseFunc = Release;

		//Now Page
		if (m_nNowPage > (MAX_PAGES - 1))
		{
			m_nNowPage = (MAX_PAGES - 1);
		}
		SetPage(m_nNowPage);
		checkPageBtn();
	}

	public void Drag(Vector2 Delta)
	{
		//Auto Go
		if (Mathf.Abs(m_ListPanel.gameObject.transform.localPosition.x - (m_nNowPage * -m_ListSpacing)) > (m_ListSpacing * 0.5f) || Mathf.Abs(Delta.x) > m_fDragSensitivity)
		{
			if (Mathf.Abs(Delta.x) > m_fDragSensitivity)
			{
				//Move Drag Input
				if (Delta.x < -m_fDragSensitivity && m_nNowPage < (MAX_PAGES - 1))
				{
					StartCoroutine(ListDrageEffect(new Vector3((m_nNowPage + 1) * -m_ListSpacing, 0, 0), 1));
				}
				if (Delta.x > m_fDragSensitivity && m_nNowPage > 0)
				{
					StartCoroutine(ListDrageEffect(new Vector3((m_nNowPage - 1) * -m_ListSpacing, 0, 0), -1));
				}
			}
			else
			{
				//Move Drag 1/2
				if (m_ListPanel.gameObject.transform.localPosition.x <= ((m_nNowPage * -m_ListSpacing) - (m_ListSpacing * 0.5f)) && m_nNowPage < (MAX_PAGES - 1))
				{
					StartCoroutine(ListDrageEffect(new Vector3((m_nNowPage + 1) * -m_ListSpacing, 0, 0), 1));
				}
				if (m_ListPanel.gameObject.transform.localPosition.x >= ((m_nNowPage * -m_ListSpacing) + (m_ListSpacing * 0.5f)) && m_nNowPage > 0)
				{
					StartCoroutine(ListDrageEffect(new Vector3((m_nNowPage - 1) * -m_ListSpacing, 0, 0), -1));
				}
			}
		}
		else
		{
			//Just Back
			if (m_ListPanel.gameObject.transform.localPosition != DragPanelRecordPos)
			{
				// Recomputes the page from the panel's x. With spacing 700, x = -1000 gives (-1000
				// - 350) / -700 = 1.93, which truncates to 1.
				m_nNowPage = (int)((m_ListPanel.gameObject.transform.localPosition.x - (m_ListSpacing * 0.5f)) / (-m_ListSpacing));
				if (m_PageMainBtn != null)
				{
					m_PageMainBtn.transform.localPosition = new Vector3(m_nNowPage * m_PageBtnSpacing, 0, -5);
				}
				DragPanelRecordPos = m_ListPanel.gameObject.transform.localPosition;
				checkPageBtn();
			}
		}
	}

	public void Release()
	{
        float NowPos = m_ListPanel.gameObject.transform.localPosition.x;
		// The panel snaps only when it rests between page positions; an exact multiple of the
		// spacing is left as is.
		if (NowPos % (-m_ListSpacing) != 0)
		{
			// Distances to the nearer-to-zero page (found by truncation) and to the next page. For
			// x = -900 and spacing 700, they are 200 to -700 and 500 to -1400, so the panel snaps
			// to -700.
			float LeftPos = Mathf.Abs((int)(NowPos / (-m_ListSpacing)) * (-m_ListSpacing) - NowPos);
			float RightPos = Mathf.Abs(((int)(NowPos / (-m_ListSpacing)) + 1) * (-m_ListSpacing) - NowPos);
			if (LeftPos <= RightPos)
			{
				// The second argument is the page difference, which the coroutine adds to
				// m_nNowPage.
				StartCoroutine(ListDrageEffect(new Vector3((int)(NowPos / (-m_ListSpacing)) * (-m_ListSpacing), 0, 0), ((int)(NowPos / (-m_ListSpacing)) - m_nNowPage)));
			}
			else
			{
				StartCoroutine(ListDrageEffect(new Vector3(((int)(NowPos / (-m_ListSpacing)) + 1) * (-m_ListSpacing), 0, 0), ((int)(NowPos / (-m_ListSpacing)) + 1 - m_nNowPage)));
			}
		}
	}

	void LeftPageClick()
	{
		if (m_nNowPage > 0)
		{
			PageBtnClick(m_nNowPage - 1);
		}
	}
	void RightPageClick()
	{
		if (m_nNowPage < (MAX_PAGES - 1))
		{
			PageBtnClick(m_nNowPage + 1);
		}
	}

	public void PageBtnClick(int nPage)
	{
		if (nPage >= 0 && nPage <= MAX_PAGES)
		{
			// Here the marker and the page index are set right away, so the coroutine only
			// animates the panel.
			m_IsPageBtn = true;
			if (m_PageMainBtn != null)
			{
				m_PageMainBtn.transform.localPosition = new Vector3(nPage * m_PageBtnSpacing, 0, -5);
			}
			StartCoroutine(ListDrageEffect(new Vector3((int)(nPage * -m_ListSpacing), 0, 0), (nPage - m_nNowPage)));
			m_nNowPage = nPage;
			checkPageBtn();
		}
	}
	public void SetPage(int Page)
	{
		if (Page >= 0 && Page <= MAX_PAGES)
		{
			m_ListPanel.gameObject.transform.localPosition = new Vector3((int)(Page * -m_ListSpacing), m_ListPanel.gameObject.transform.localPosition.y, m_ListPanel.gameObject.transform.localPosition.z);
			// The clip offset is set to the negative of the panel's x so the visible window stays
			// fixed on screen while the content moves.
			m_ListPanel.clipRange = new Vector4(-m_ListPanel.gameObject.transform.localPosition.x, m_ListPanel.clipRange.y, m_ListPanel.clipRange.z, m_ListPanel.clipRange.w);

			if (m_PageMainBtn != null)
			{
				m_PageMainBtn.transform.localPosition = new Vector3(Page * m_PageBtnSpacing, m_PageMainBtn.transform.localPosition.y, m_PageMainBtn.transform.localPosition.z);
			}
			m_nNowPage = Page;
		}
	}
	public void checkPageBtn()
	{
		// Hides the left arrow on the first page and the right arrow on the last page.
		if (m_nNowPage <= 0)
		{
			m_LeftPageBtn.SetActive(false);
		}
		else
		{
			m_LeftPageBtn.SetActive(true);
		}
		if (m_nNowPage >= (MAX_PAGES - 1))
		{
			m_RightPageBtn.SetActive(false);
		}
		else
		{
			m_RightPageBtn.SetActive(true);
		}
	}

	public void ResetPosition()
	{
		m_nNowPage = 0;
		m_ListPanel.gameObject.transform.localPosition = PanelStartPosition;
		// Zeroes the clip offset so it matches the panel at the start position; the clip size is
		// kept.
		m_ListPanel.clipRange = new Vector4(0, 0, m_ListPanel.clipRange.z, m_ListPanel.clipRange.w);
		DragPanelRecordPos = PanelStartPosition;
		checkPageBtn();
	}
	IEnumerator ListDrageEffect(Vector3 GoToPosition, int MovePage)
	{
		// A call made while an animation is running does nothing, so the first move wins.
		if (m_IsMoving == false)
		{
			m_IsMoving = true;
			Vector3 MovDis = new Vector3(GoToPosition.x - m_ListPanel.gameObject.transform.localPosition.x, 0, 0);

			Vector3 BtnMovDis = new Vector3(MovePage * m_PageBtnSpacing, 0, 0);

			Vector3 StartPos = m_ListPanel.gameObject.transform.localPosition;
			Vector3 BtnStartPos = (m_PageMainBtn != null) ? (m_PageMainBtn.transform.localPosition) : (new Vector3(0, 0, 0));
			// Button scale effects on the list items are turned off during the slide and turned
			// back on afterwards.
			UIButtonScale[] scales = m_Grid.GetComponentsInChildren<UIButtonScale>();
			foreach (UIButtonScale scale in scales)
			{
				scale.enabled = false;
			}
			float fStartTime = Time.time;
			// Linear interpolation over m_fMoveSpeed seconds, once per frame; fFactor runs from 0
			// toward 1.
			while (Time.time - fStartTime < m_fMoveSpeed)
			{
				float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
				m_ListPanel.gameObject.transform.localPosition = StartPos + MovDis * fFactor;
				m_ListPanel.clipRange = new Vector4(-m_ListPanel.gameObject.transform.localPosition.x, m_ListPanel.clipRange.y, m_ListPanel.clipRange.z, m_ListPanel.clipRange.w);
				if (!m_IsPageBtn)
				{
					if (m_PageMainBtn != null)
					{
						m_PageMainBtn.transform.localPosition = BtnStartPos + BtnMovDis * fFactor;
					}
				}
				yield return new WaitForEndOfFrame();
			}
			// Snaps to the exact target, because the loop ends before fFactor reaches 1.
			m_ListPanel.gameObject.transform.localPosition = StartPos + MovDis;
			m_ListPanel.clipRange = new Vector4(-m_ListPanel.gameObject.transform.localPosition.x, m_ListPanel.clipRange.y, m_ListPanel.clipRange.z, m_ListPanel.clipRange.w);
			foreach (UIButtonScale scale in scales)
			{
				scale.enabled = true;
			}
			if (!m_IsPageBtn)
			{
				if (m_PageMainBtn != null)
				{
					m_PageMainBtn.transform.localPosition = BtnStartPos + BtnMovDis;
				}
				// m_nNowPage changes only after the animation, by the page difference passed in.
				m_nNowPage += MovePage;
			}
			checkPageBtn();
			if (m_DragEventFunc != null)
			{
				m_DragEventFunc(m_nNowPage);
			}
			m_IsPageBtn = false;
			m_IsMoving = false;
		}
	}
}
