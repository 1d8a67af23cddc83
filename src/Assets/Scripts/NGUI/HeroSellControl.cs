/*
 * Runs a hero-selling screen. Load lays the player's heroes out in a paged grid and the player
 * picks up to eight of them. CalData shows their total price, and after a confirmation panel
 * SellHero sends their IDs to the server. Open builds the grid and slides the title and list in.
 * Every click goes through HeroClick, which keeps m_SelectHeros and each cell's selection number
 * in step before the labels and confirm button are refreshed. m_NowScene decides how back and
 * scene-change requests are handled. m_MenuLock blocks a second leave or sell until the animation
 * ends, the sell response arrives or OnTimeout clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TELRELIN;
using TELRELIN.GameData;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;
using UnityEngine;

public class HeroSellControl : MonoBehaviour
{
	/// <summary>
	/// Eight is also the length of m_SellHeros and the selection cap checked in HeroClick.
	/// </summary>
	private const int MAX_SELL_LIMIT = 8;
	public GameObject m_Title;
	public GameObject m_Msg;
	public CommonList m_CommonList;
	public Order m_Order;
	public UILabel m_GetMoney;
	public UILabel m_SelectNumber;
	public UILabel m_TotalHeroNumbers;
	public UISprite m_EnterSprite;
	public BoxCollider m_EnterBoxCollider;
	public float m_MoveTimeDelta = 0.05f;
	/// <summary>
	/// Used as the duration in seconds of OpenEffect and LeaveEffect, and as the divisor of their
	/// progress factor.
	/// </summary>
	public float m_MoveSpeed = 0.1f;
	/// <summary>
	/// Resting positions captured by Init; both slide animations and Resume measure from them.
	/// </summary>
	private Vector3 m_TitleStartPos;
	private Vector3 m_MenuStartPos;

	[HideInInspector]
	public HeroWndControl m_HeroWndControl;

	private Material m_GrayMat;
	public HeroSellControl.Scene m_NowScene;
	/// <summary>
	/// Set while a leave animation or sell request is in flight, so repeated taps start nothing
	/// new.
	/// </summary>
	private bool m_MenuLock;
	public GameObject m_SellTip;
	/// <summary>
	/// Slots of the confirmation panel, filled in selection order by SellTipShow.
	/// </summary>
	public HeroSet[] m_SellHeros = new HeroSet[8];
	public Transform m_BG01;
	public Transform m_BG02;
	public Transform m_BG03;
	public Transform m_BG04;
	public Transform m_DynamicData;
	public GameObject m_HeroRow1;
	public GameObject m_HeroRow2;
	public UILabel m_TipMsg;
	/// <summary>
	/// Holds only real hero cells, keyed by their flat grid index; empty and locked-slot cells are
	/// not stored here.
	/// </summary>
	private SortedList<int, HeroSet> m_Heros = new SortedList<int, HeroSet>();
	/// <summary>
	/// Kept in selection order: a hero at position p shows selection number p + 1 on its cell.
	/// </summary>
	private List<DB_HERO_DATA> m_SelectHeros = new List<DB_HERO_DATA>();

	/// <summary>
	/// Only the MAIN scene leaves; requests arriving while a tip or the order panel is open are
	/// ignored.
	/// </summary>
	public void ChangeScene(string NextWnd)
	{
		switch (this.m_NowScene)
		{
		case HeroSellControl.Scene.MAIN:
			this.Leave(NextWnd);
			break;
		case HeroSellControl.Scene.SELL_TIP:
		case HeroSellControl.Scene.TIP:
		case HeroSellControl.Scene.ORDER:
		default:
			break;
		}
	}

	/// <summary>
	/// MAIN leaves with "Back", ORDER hands the back press to the order panel, and the tip scenes
	/// swallow it.
	/// </summary>
	public void TouchBack()
	{
		switch (this.m_NowScene)
		{
		case HeroSellControl.Scene.MAIN:
			this.Back();
			break;
		case HeroSellControl.Scene.SELL_TIP:
			break;
		case HeroSellControl.Scene.TIP:
		default:
			return;
		case HeroSellControl.Scene.ORDER:
			this.m_Order.Back();
			break;
		}
	}

	/// <summary>
	/// Must run before OpenEffect, because it records the resting positions first and then pushes
	/// title and list 750 units off to each side to slide in from.
	/// </summary>
	private void Init()
	{
		this.m_TitleStartPos = this.m_Title.transform.position;
		this.m_MenuStartPos = this.m_CommonList.gameObject.transform.position;
		this.m_Title.transform.position += new Vector3(-750f, 0f, 0f);
		this.m_CommonList.gameObject.transform.position += new Vector3(750f, 0f, 0f);
		this.m_Title.SetActive(true);
		this.m_CommonList.gameObject.SetActive(true);
		this.m_Msg.SetActive(true);
	}

	/// <summary>
	/// Puts both objects back at rest and hides them, so the next Init records the same start
	/// positions.
	/// </summary>
	private void Resume()
	{
		this.m_Title.transform.position = this.m_TitleStartPos;
		this.m_CommonList.gameObject.transform.position = this.m_MenuStartPos;
		this.m_Title.SetActive(false);
		this.m_CommonList.gameObject.SetActive(false);
		this.m_Msg.SetActive(false);
	}

	/// <summary>
	/// Load must come before CalData and SetEnterSprite, which read the selection and totals it
	/// leaves behind.
	/// </summary>
	public void Open()
	{
		this.m_NowScene = HeroSellControl.Scene.MAIN;
		this.Init();
		this.Load();
		this.CalData();
		this.SetEnterSprite();
		this.m_CommonList.DragPanelRecordPos = this.m_CommonList.PanelStartPosition;
		this.m_CommonList.checkPageBtn();
		base.StartCoroutine(this.OpenEffect());
	}

	private void Leave(string NextWnd)
	{
		if (this.m_MenuLock)
		{
			return;
		}
		this.m_MenuLock = true;
		base.StartCoroutine(this.LeaveEffect(NextWnd));
	}

	private void Back()
	{
		this.Leave("Back");
	}

	/// <summary>
	/// Bounds are the panel's clip rectangle turned into grid-local space and widened by 66 units.
	/// Example: clip x 0, width 840, grid x -840 gives MinX 354 and MaxX 1326. Cells outside are
	/// disabled, and visible ones get their data and selection state again.
	/// </summary>
	private void DragMainHero()
	{
		float MinX = this.m_CommonList.m_ListPanel.clipRange.x - this.m_CommonList.m_ListPanel.clipRange.z / 2f - this.m_CommonList.m_Grid.transform.localPosition.x - 66f;
		float MaxX = this.m_CommonList.m_ListPanel.clipRange.x + this.m_CommonList.m_ListPanel.clipRange.z / 2f - this.m_CommonList.m_Grid.transform.localPosition.x + 66f;
		float MinY = this.m_CommonList.m_ListPanel.clipRange.y - this.m_CommonList.m_ListPanel.clipRange.w / 2f - this.m_CommonList.m_Grid.transform.localPosition.y - 66f;
		float MaxY = this.m_CommonList.m_ListPanel.clipRange.y + this.m_CommonList.m_ListPanel.clipRange.w / 2f - this.m_CommonList.m_Grid.transform.localPosition.y + 66f;
		foreach (HeroSet heroSet in this.m_CommonList.m_Grid.GetComponentsInChildren<HeroSet>(true))
		{
			heroSet.enabled = heroSet.Center.x >= MinX && heroSet.Center.x <= MaxX && heroSet.Center.y >= MinY && heroSet.Center.y <= MaxY;
			if (heroSet.enabled)
			{
				heroSet.SetData(heroSet.m_HeroData);
				heroSet.transform.localPosition = heroSet.Center;
				heroSet.SetSelect();
			}
		}
		this.m_CommonList.m_ListPanel.Refresh();
	}

	/// <summary>
	/// Runs after the list has moved this frame, so the visible-cell culling follows dragging.
	/// </summary>
	private void LateUpdate()
	{
		if (this.m_CommonList.gameObject.activeInHierarchy && this.m_CommonList.m_ListPanel.CheckVisibility)
		{
			this.DragMainHero();
		}
	}

	/// <summary>
	/// Rebuilds the grid from scratch. Heroes that are organized, exploring, locked or in PVP come
	/// first, followed by free ones.
	/// </summary>
	public void Load()
	{
		this.m_Heros.Clear();
		List<DB_HERO_DATA> HeroList = new List<DB_HERO_DATA>();
		List<DB_HERO_DATA> FilterList = this.Filter(GData.PlayerParams.GetHeroList());
		List<DB_HERO_DATA> FreeList = new List<DB_HERO_DATA>();
		foreach (DB_HERO_DATA dbHeroData in FilterList)
		{
			if (dbHeroData.IsOrganize() || dbHeroData.IsExplore() || dbHeroData.IsLock() || dbHeroData.IsPVP())
			{
				HeroList.Add(dbHeroData);
			}
			else
			{
				FreeList.Add(dbHeroData);
			}
		}
		HeroList.AddRange(FreeList);
		// Page count rounds max(count, limit) up to whole pages of 20. Example: limit 50 with 43
		// heroes gives 50, then 3 pages. An empty total still gives 1 page.
		int Pages = (HeroList.Count <= GData.PlayerParams.GetALLHeroLimit()) ? GData.PlayerParams.GetALLHeroLimit() : HeroList.Count;
		if (Pages % 20 != 0 || Pages == 0)
		{
			Pages = Pages / 20 + 1;
		}
		else
		{
			Pages /= 20;
		}
		this.m_CommonList.LoadData(Pages);
		UnityEngine.Object HeroObj = Resources.Load("THSGUIEx/HeroWnd/Hero");
		UnityEngine.Object NullHeroObj = Resources.Load("THSGUIEx/HeroWnd/NullHero");
		UnityEngine.Object NotExpandObj = Resources.Load("THSGUIEx/HeroWnd/NotExpand");
		// The j values cover the 4 rows by 6 columns of one 840-wide screen, and k steps one
		// screen to the right. Column c = k*6 + j%6 runs across the whole strip, and Index numbers
		// each block of five columns as 20 slots row by row. Example: j 7, k 1 gives c 7, Index 20
		// + 5 + 2 = 27, centered at (980, -137).
		for (int j = 0; j < 24; j++)
		{
			HeroSet NewHero = null;
			HeroSet NewNullHero = null;
			HeroSet NewNotExpand = null;
			int k = 0;
			for (;;)
			{
				int Index = (k * 6 + j % 6) / 5 * 20 + j / 6 * 5 + (k * 6 + j % 6) % 5;
				// Index only grows with k for a fixed j, so the first index past the last page
				// ends that column run.
				if (Index >= Pages * 20)
				{
					break;
				}
				Vector3 center = new Vector3((float)(k * 840 + j % 6 * 140), (float)(j / 6 * -137), 0f);
				// Slots below the hero count get a clickable hero cell. Slots below the hero limit
				// get an empty cell, and the rest get a not-expanded cell; only the first kind is
				// clickable and stored in m_Heros.
				if (Index < HeroList.Count)
				{
					// The first cell for each j comes from the prefab; later ones in the same run
					// are cloned from the previous cell.
					if (NewHero == null)
					{
						NewHero = (UnityEngine.Object.Instantiate(HeroObj) as GameObject).GetComponent<HeroSet>();
						NewHero.transform.parent = this.m_CommonList.m_Grid;
						NewHero.transform.localPosition = center;
						NewHero.m_FilterFunc = new HeroSet.Filter(this.HeroSetFilter);
						NewHero.SetData(HeroList[Index]);
					}
					else
					{
						NewHero = NewHero.Clone();
						NewHero.m_FilterFunc = new HeroSet.Filter(this.HeroSetFilter);
						NewHero.SetHeroData(HeroList[Index]);
					}
					NewHero.Center = center;
					NewHero.m_ClickFunc = new HeroSet.Click(this.HeroClick);
					NewHero.m_DragFunc = new HeroSet.Drag(this.m_CommonList.Drag);
					NewHero.m_ReleaseFunc = new HeroSet.Release(this.m_CommonList.Release);
					this.m_Heros.Add(Index, NewHero);
				}
				else if (Index < GData.PlayerParams.GetALLHeroLimit())
				{
					if (NewNullHero == null)
					{
						NewNullHero = (UnityEngine.Object.Instantiate(NullHeroObj) as GameObject).GetComponent<HeroSet>();
						NewNullHero.transform.parent = this.m_CommonList.m_Grid;
						NewNullHero.transform.localPosition = center;
					}
					else
					{
						NewNullHero = NewNullHero.Clone();
					}
					NewNullHero.Center = center;
					NewNullHero.m_DragFunc = new HeroSet.Drag(this.m_CommonList.Drag);
					NewNullHero.m_ReleaseFunc = new HeroSet.Release(this.m_CommonList.Release);
				}
				else
				{
					if (NewNotExpand == null)
					{
						NewNotExpand = (UnityEngine.Object.Instantiate(NotExpandObj) as GameObject).GetComponent<HeroSet>();
						NewNotExpand.transform.parent = this.m_CommonList.m_Grid;
						NewNotExpand.transform.localPosition = center;
					}
					else
					{
						NewNotExpand = NewNotExpand.Clone();
					}
					NewNotExpand.Center = center;
					NewNotExpand.m_DragFunc = new HeroSet.Drag(this.m_CommonList.Drag);
					NewNotExpand.m_ReleaseFunc = new HeroSet.Release(this.m_CommonList.Release);
				}
				k++;
			}
		}
		// Strips the press-offset component from every cell, inactive ones included.
		foreach (UIButtonOffset uibuttonOffset in this.m_CommonList.m_Grid.GetComponentsInChildren<UIButtonOffset>(true))
		{
			UnityEngine.Object.Destroy(uibuttonOffset);
		}
		// Fills in the cells inside the visible area right away, without waiting for the next
		// LateUpdate.
		this.DragMainHero();
	}

	/// <summary>
	/// Busy heroes return true with a status text. The checks run in the order organize, lock,
	/// explore, PVP, and organize and PVP show the same text. Other heroes return false, and their
	/// mark text is cleared only when they are unselected.
	/// </summary>
	private bool HeroSetFilter(DB_HERO_DATA HeroData, HeroSet Hero)
	{
		if (HeroData.IsOrganize())
		{
			Hero.m_MarkMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(498u).pString;
			return true;
		}
		if (HeroData.IsLock())
		{
			Hero.m_MarkMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(449u).pString;
			return true;
		}
		if (HeroData.IsExplore())
		{
			Hero.m_MarkMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(479u).pString;
			return true;
		}
		if (HeroData.IsPVP())
		{
			Hero.m_MarkMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(498u).pString;
			return true;
		}
		if (Hero.m_SelectNumber > 0)
		{
			return false;
		}
		Hero.m_MarkMsg.text = string.Empty;
		return false;
	}

	/// <summary>
	/// Clicking a selected hero removes it at m_SelectNumber - 1 and shifts higher numbers down.
	/// Example: A 1, B 2, C 3; clicking B leaves A 1, C 2. Clicking an unselected hero adds it only
	/// while fewer than eight are chosen. Every cell then gets the new count against the cap.
	/// </summary>
	private void HeroClick(DB_HERO_DATA Hero, HeroSet NowHero)
	{
		if (NowHero.m_SelectNumber > 0)
		{
			int selectNumber = NowHero.m_SelectNumber;
			this.m_SelectHeros.RemoveAt(NowHero.m_SelectNumber - 1);
			NowHero.SetSelect(false, 0);
			foreach (HeroSet heroSet in this.m_Heros.Values)
			{
				if (heroSet.m_SelectNumber > selectNumber)
				{
					heroSet.SetSelect(true, heroSet.m_SelectNumber - 1);
				}
			}
		}
		else if (this.m_SelectHeros.Count < 8)
		{
			this.m_SelectHeros.Add(Hero);
			NowHero.SetSelect(true, this.m_SelectHeros.Count);
		}
		foreach (HeroSet heroSet in this.m_Heros.Values)
		{
			heroSet.SetMark(this.m_SelectHeros.Count, 8);
		}
		this.CalData();
		this.SetEnterSprite();
	}

	/// <summary>
	/// The total-heroes label counts all owned heroes against the hero limit, not just the cells in
	/// the grid.
	/// </summary>
	private void CalData()
	{
		int Money = 0;
		foreach (DB_HERO_DATA dbHeroData in this.m_SelectHeros)
		{
			Money += dbHeroData.GetSellPrice();
		}
		this.m_GetMoney.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(456u).pString, Money);
		this.m_SelectNumber.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(457u).pString, this.m_SelectHeros.Count);
		this.m_TotalHeroNumbers.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(437u).pString, string.Format("{0}/{1}", GData.PlayerParams.m_Heros.Count, GData.PlayerParams.GetALLHeroLimit()));
	}

	/// <summary>
	/// The gray copy is made once from the sprite's material and reused, then destroyed in
	/// OnDestroy; an empty selection also disables the button's collider.
	/// </summary>
	private void SetEnterSprite()
	{
		if (this.m_SelectHeros.Count > 0)
		{
			this.m_EnterBoxCollider.enabled = true;
			this.m_EnterSprite.material = this.m_EnterSprite.atlas.spriteMaterial;
			return;
		}
		if (this.m_GrayMat == null)
		{
			this.m_GrayMat = new Material(this.m_EnterSprite.material);
			this.m_GrayMat.shader = Shader.Find("TELRELIN/GuiGray");
		}
		this.m_EnterBoxCollider.enabled = false;
		this.m_EnterSprite.material = this.m_GrayMat;
	}

	/// <summary>
	/// Does nothing with no selection. More than four heroes turns on the second row and uses the
	/// taller background and content sizes, and the price is summed again from the selected heroes.
	/// </summary>
	private void SellTipShow()
	{
		if (this.m_SelectHeros.Count > 0)
		{
			this.m_NowScene = HeroSellControl.Scene.SELL_TIP;
			this.m_SellTip.SetActive(true);
			this.m_HeroRow1.SetActive(true);
			this.m_HeroRow2.SetActive(this.m_SelectHeros.Count > 4);
			this.m_BG01.localScale = new Vector3(this.m_BG01.localScale.x, (this.m_SelectHeros.Count <= 4) ? 600f : 740f, this.m_BG01.localScale.z);
			this.m_BG02.localScale = new Vector3(this.m_BG02.localScale.x, (this.m_SelectHeros.Count <= 4) ? 600f : 740f, this.m_BG02.localScale.z);
			this.m_BG03.localScale = new Vector3(this.m_BG03.localScale.x, (this.m_SelectHeros.Count <= 4) ? 420f : 560f, this.m_BG03.localScale.z);
			this.m_BG04.localScale = new Vector3(this.m_BG04.localScale.x, (this.m_SelectHeros.Count <= 4) ? 420f : 560f, this.m_BG04.localScale.z);
			this.m_DynamicData.localPosition = new Vector3(this.m_DynamicData.localPosition.x, (this.m_SelectHeros.Count <= 4) ? 40f : 180f, this.m_DynamicData.localPosition.z);
			int Money = 0;
			for (int i = 0; i < this.m_SellHeros.Length; i++)
			{
				this.m_SellHeros[i].gameObject.SetActive(i < this.m_SelectHeros.Count);
				if (i < this.m_SelectHeros.Count)
				{
					this.m_SellHeros[i].SetData(this.m_SelectHeros[i]);
					Money += this.m_SelectHeros[i].GetSellPrice();
				}
			}
			this.m_TipMsg.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(458u).pString, Money);
		}
	}

	private void SellTipClose()
	{
		this.m_SellTip.SetActive(false);
		this.m_NowScene = HeroSellControl.Scene.MAIN;
	}

	/// <summary>
	/// Sends the selected IDs in selection order. The lock stays set until SellHeroResponse or
	/// OnTimeout releases it.
	/// </summary>
	private void SellHero()
	{
		if (this.m_MenuLock)
		{
			return;
		}
		this.m_MenuLock = true;
		C2M_SellHeros c2M_SellHeros = new C2M_SellHeros();
		c2M_SellHeros.heros = new long[this.m_SelectHeros.Count];
		for (int i = 0; i < this.m_SelectHeros.Count; i++)
		{
			c2M_SellHeros.heros[i] = this.m_SelectHeros[i].uniqID;
		}
		NetworkTask.PostPacket(c2M_SellHeros, this);
	}

	/// <summary>
	/// Drops the selection and rebuilds the grid, since sold heroes leave the player's list.
	/// </summary>
	public void SellHeroResponse()
	{
		this.m_SellTip.SetActive(false);
		this.m_SelectHeros.Clear();
		this.Load();
		this.CalData();
		this.SetEnterSprite();
		this.m_NowScene = HeroSellControl.Scene.MAIN;
		this.m_MenuLock = false;
	}

	/// <summary>
	/// Unselects every stored cell and refreshes marks against an empty selection.
	/// </summary>
	private void Clear()
	{
		this.m_SelectHeros.Clear();
		foreach (HeroSet heroSet in this.m_Heros.Values)
		{
			heroSet.SetSelect(false, 0);
			heroSet.SetMark(this.m_SelectHeros.Count, 8);
		}
		this.CalData();
		this.SetEnterSprite();
	}

	/// <summary>
	/// The callbacks let the order panel refresh the grid through HeroUpdate and return the scene
	/// to MAIN through OrderClose.
	/// </summary>
	private void OrderOpen()
	{
		this.m_Order.m_UpdateFunc = new Order.Update(this.HeroUpdate);
		this.m_Order.m_CloseFunc = new Order.Close(this.OrderClose);
		this.m_Order.SetButtonSprite();
		this.m_Order.gameObject.SetActive(true);
		this.m_NowScene = HeroSellControl.Scene.ORDER;
	}

	private void OrderClose()
	{
		this.m_NowScene = HeroSellControl.Scene.MAIN;
	}

	/// <summary>
	/// Re-sorts the heroes in place without rebuilding cells. Unlike Load, PVP heroes are not moved
	/// to the front. It acts only when the count matches m_Heros, whose keys are then 0 to count-1.
	/// Enabled cells get a full SetData and culled ones only their data. Selection numbers are
	/// restored by matching uniqID, so a selection survives reordering.
	/// </summary>
	private void HeroUpdate()
	{
		List<DB_HERO_DATA> HeroList = new List<DB_HERO_DATA>();
		List<DB_HERO_DATA> FilterList = this.Filter(GData.PlayerParams.GetHeroList());
		List<DB_HERO_DATA> FreeList = new List<DB_HERO_DATA>();
		foreach (DB_HERO_DATA dbHeroData in FilterList)
		{
			if (dbHeroData.IsOrganize() || dbHeroData.IsExplore() || dbHeroData.IsLock())
			{
				HeroList.Add(dbHeroData);
			}
			else
			{
				FreeList.Add(dbHeroData);
			}
		}
		HeroList.AddRange(FreeList);
		if (HeroList.Count == this.m_Heros.Count)
		{
			for (int i = 0; i < HeroList.Count; i++)
			{
				if (this.m_Heros[i].enabled)
				{
					this.m_Heros[i].SetData(HeroList[i]);
				}
				else
				{
					this.m_Heros[i].SetHeroData(HeroList[i]);
				}
				int SelectIndex = this.m_SelectHeros.FindIndex((DB_HERO_DATA x) => x.uniqID == HeroList[i].uniqID);
				if (SelectIndex >= 0)
				{
					this.m_Heros[i].SetSelect(true, SelectIndex + 1);
					this.m_Heros[i].SetMark(this.m_SelectHeros.Count, 8);
				}
				else
				{
					this.m_Heros[i].SetSelect(false, 0);
					this.m_Heros[i].SetMark(this.m_SelectHeros.Count, 8);
				}
			}
		}
	}

	/// <summary>
	/// Returns the given list unchanged.
	/// </summary>
	private List<DB_HERO_DATA> Filter(List<DB_HERO_DATA> Heros)
	{
		return Heros;
	}

	private void OnDestroy()
	{
		if (this.m_GrayMat != null)
		{
			UnityEngine.Object.Destroy(this.m_GrayMat);
		}
	}

	/// <summary>
	/// Releases the lock when no sell response arrives, so the screen becomes usable again.
	/// </summary>
	private void OnTimeout()
	{
		this.m_MenuLock = false;
	}

	/// <summary>
	/// The factor rises from 0 to 1, so the offset shrinks from 750 to zero. Example: with
	/// m_MoveSpeed 0.1, at 0.05 s the title sits 375 units left of rest. The final assignment snaps
	/// both objects exactly to rest.
	/// </summary>
	private IEnumerator OpenEffect()
	{
		Vector3 TitleMoveDis = new Vector3(-750f, 0f, 0f);
		Vector3 MenuMoveDis = new Vector3(750f, 0f, 0f);
		float StartTime = Time.time;
		while (Time.time - StartTime < this.m_MoveSpeed)
		{
			float Factor = (Time.time - StartTime) / this.m_MoveSpeed;
			this.m_Title.transform.position = this.m_TitleStartPos + TitleMoveDis * (1f - Factor);
			this.m_CommonList.gameObject.transform.position = this.m_MenuStartPos + MenuMoveDis * (1f - Factor);
			yield return new WaitForEndOfFrame();
		}
		this.m_Title.transform.position = this.m_TitleStartPos;
		this.m_CommonList.gameObject.transform.position = this.m_MenuStartPos;
		yield break;
	}

	/// <summary>
	/// Slides both objects out, then hides them and unlocks. "Back" reopens the hero window and
	/// destroys this screen. Any other name is loaded through the main screen, and the hero window
	/// object is destroyed.
	/// </summary>
	private IEnumerator LeaveEffect(string pNextWnd)
	{
		Vector3 TitleMoveDis = new Vector3(-750f, 0f, 0f);
		Vector3 MenuMoveDis = new Vector3(750f, 0f, 0f);
		float StartTime = Time.time;
		while (Time.time - StartTime < this.m_MoveSpeed)
		{
			float Factor = (Time.time - StartTime) / this.m_MoveSpeed;
			this.m_Title.transform.position = this.m_TitleStartPos + TitleMoveDis * Factor;
			this.m_CommonList.gameObject.transform.position = this.m_MenuStartPos + MenuMoveDis * Factor;
			yield return new WaitForEndOfFrame();
		}
		this.m_Title.transform.position = this.m_TitleStartPos + TitleMoveDis;
		this.m_CommonList.gameObject.transform.position = this.m_MenuStartPos + MenuMoveDis;
		this.Resume();
		this.m_MenuLock = false;
		string text = pNextWnd;
		if (text == "Back")
		{
			this.m_HeroWndControl.Open();
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			this.m_HeroWndControl.m_MainScreenControll.LoadNextWnd(pNextWnd);
			UnityEngine.Object.Destroy(this.m_HeroWndControl.gameObject);
		}
		yield break;
	}

	public enum Scene
	{
		MAIN,
		SELL_TIP,
		TIP,
		ORDER
	}
}
