/*
 * Drives a PVP team-setup window that switches between a team overview and a hero picker for one
 * team slot. `Open` or `CombineBack` show the overview with slide-in animations. `SelectHero`
 * slides it out and builds a paged hero grid, and a click there sends a `C2M_PVPTeam` packet.
 * `SelectHeroRespons` then reloads the team and slides back. `m_NowScene` routes the shared
 * `ChangeScene` and `TouchBack` entry points to the active sub-view. `m_MenuLock` blocks new
 * transitions or packets until the current one finishes. `m_TeamIDs` and `m_NowPos` together pick
 * the slot being edited.
 */
using UnityEngine;
using TELRELIN;
using TELRELIN.Network.Protocols.GameClient;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using System.Collections.Generic;
using TELRELIN.NetworkTasks;
using System.Linq;

public class PVPDefControl : MonoBehaviour
{
	public float m_fMoveTimeDelta = 0.05f;
	/// <summary>
	/// Used as the duration in seconds of every slide animation, not as a speed: each effect
	/// interpolates over this many seconds.
	/// </summary>
	public float m_fMoveSpeed = 0.1f;
	/// <summary>
	/// Handed to the team set and to each hero tile as their press wait value.
	/// </summary>
	public float m_PressWaitTime = 3.0f;

	public GameObject m_HeroOrganizeTitle;
	public CommonList m_CommonList;
	public TeamSet m_TeamSet;
	public UILabel m_TitleLabel;
	public GameObject m_SelectHero;
	public GameObject m_SelectHeroTitle;
	public CommonList m_SelectHeroCommonList;
	/// <summary>
	/// Resting positions captured by `Init` and `SelectHeroInit` before the panels are pushed
	/// off-screen; the effects slide back to these and `Resume` restores them.
	/// </summary>
	private Vector3 m_TitleStartPos;
	private Vector3 m_MenuStartPos;
	private Vector3 m_SelectHeroTitleStartPos;
	private Vector3 m_SelectHeroMenuStartPos;

	[HideInInspector]
	public PVPWndControl m_PVPWndControl;
	[HideInInspector]
	public HeroCombineControl m_HeroCombineControl;
	[HideInInspector]
	public RelationControl m_RelationControl;
	[HideInInspector]
	public PVPRivalControl m_PVPRivalControl;
	[HideInInspector]
	public PVPRecordControl m_PVPRecordControl;

	public HeroDetail m_HeroDetail;
	public Order m_Order;
    /// <summary>
    /// Set while a slide-out or a team packet is in progress so repeated taps start nothing new. It
    /// is cleared at the end of `LeaveEffect` and `SelectLeaveEffect`, and by `SelectHeroRespons`
    /// and `OnTimeout`.
    /// </summary>
    private bool m_MenuLock = false;
    /// <summary>
    /// Hero tiles keyed by their index in the filtered hero list, so `Values[t]` lines up with the
    /// same list order that `HeroUpdate` rebuilds.
    /// </summary>
    private SortedList<int, HeroSet> m_HeroList = new SortedList<int, HeroSet>();
	/// <summary>
	/// Zero-based index into `m_TeamIDs` of the slot being edited.
	/// </summary>
	private int m_NowPos = 0;
	/// <summary>
	/// Local copy of either the defence or the attack team IDs from `GData.PlayerParams.m_PVP`,
	/// chosen by `m_NowType`.
	/// </summary>
	private List<long> m_TeamIDs = new List<long>();
    private List<uint> m_Heros = new List<uint>();
	/// <summary>
	/// Tile whose detail view is open, so `DetailClose` can re-enable its event box.
	/// </summary>
	private HeroSet m_NowHeroDetail;

	/// <summary>
	/// Active sub-view; `ChangeScene` and `TouchBack` branch on it.
	/// </summary>
	public enum Scene
	{
		MAINMENU,
		SELECT,
		ORDER,
		DETAIL,
		COMBINE,
		RELATION
	}
	public Scene m_NowScene = Scene.MAINMENU;
	public enum Type
	{
		DEF,
		ATK,
		REVERSE
	}
	public Type m_NowType = Type.DEF;
	

	#region MainMenu Function
	/// <summary>
	/// MainMenu入口
	/// </summary>
	/// <param name="pNextWnd"></param>
	public void ChangeScene(string pNextWnd)
	{
		// ORDER and DETAIL have no case here, so a scene change requested in those states does
		// nothing.
		switch (m_NowScene)
		{
			case Scene.MAINMENU:
				Leave(pNextWnd);
                break;
			case Scene.SELECT:
                SelectHeroLeave(pNextWnd);
				break;
			case Scene.COMBINE:
				m_HeroCombineControl.ChangeScene(pNextWnd);
				break;
			case Scene.RELATION:
				m_RelationControl.ChangeScene(pNextWnd);
				break;
		}
	}

	public void TouchBack()
	{
		switch (m_NowScene)
		{
			case Scene.MAINMENU:
				Back();
                break;
			case Scene.SELECT:
                SelectHeroBack();
				break;
			case Scene.ORDER:
				m_Order.Back();
				break;
			case Scene.DETAIL:
				m_HeroDetail.Back();
				break;
			case Scene.COMBINE:
				m_HeroCombineControl.TouchBack();
				break;
			case Scene.RELATION:
				m_RelationControl.TouchBack();
				break;
		}
	}

	/// <summary>
	/// 初始化
	/// </summary>
	private void Init()
	{
		// The start positions must be read before the offset below. `Resume` puts the panels back
		// first, so repeated opens do not accumulate the 750-unit shift.
		m_TitleStartPos = m_HeroOrganizeTitle.transform.position;
		m_MenuStartPos = m_CommonList.gameObject.transform.position;

		m_HeroOrganizeTitle.transform.position += new Vector3(-750.0f, 0.0f, 0.0f);
		m_CommonList.gameObject.transform.position += new Vector3(750.0f, 0.0f, 0.0f);

		m_HeroOrganizeTitle.SetActive(true);
		m_CommonList.gameObject.SetActive(true);

		// Any type other than DEF, REVERSE included, takes the attack team IDs.
		m_TeamIDs = m_NowType == Type.DEF ? GData.PlayerParams.m_PVP.DefTeamIDs.ToList() : GData.PlayerParams.m_PVP.AtkTeamIDs.ToList();

        // Picks one of two string-table entries for the title, depending on whether this is the
        // defence team.
        m_TitleLabel.text = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData((uint)(m_NowType == Type.DEF ? 1409 : 1414)).pString;
	}
	/// <summary>
    /// 還原
	/// </summary>
	private void Resume()
	{
		m_HeroOrganizeTitle.transform.position = m_TitleStartPos;
		m_CommonList.gameObject.transform.position = m_MenuStartPos;

		m_HeroOrganizeTitle.SetActive(false);
		m_CommonList.gameObject.SetActive(false);
	}

	/// <summary>
	/// 打開隊伍
	/// </summary>
	public void Open()
	{
        // `Init` must run before `OpenEffect` because the coroutine slides from the offset
        // positions that `Init` sets back to the stored start positions.
        m_NowScene = Scene.MAINMENU;

		Init();
		SetTeam();

		StartCoroutine(OpenEffect());
	}
	/// <summary>
	/// 編隊返回
	/// </summary>
	public void CombineBack()
	{
        m_NowScene = Scene.MAINMENU;
		Init();

		// Unlike `Open`, the callbacks are not rewired here; the ones from the earlier `SetTeam`
		// call are kept.
		m_TeamSet.SetData(m_TeamIDs.ToArray());

		StartCoroutine(OpenEffect());
	}

	/// <summary>
	/// 離開隊伍
	/// </summary>
	/// <param name="pNextWnd"></param>
	private void Leave(string pNextWnd)
	{
		// Rejects the call while a transition is running; the lock is released at the end of
		// `LeaveEffect`.
		if (m_MenuLock == true)
		{
			return;
		}

		m_MenuLock = true;

		StartCoroutine(LeaveEffect(pNextWnd));
	}

	/// <summary>
	/// 回上一步
	/// </summary>
	private void Back()
	{
		Leave("Back");
	}

    /// <summary>
    /// 設定隊伍
    /// </summary>
    public void SetTeam()
    {
        // Wires the team set's press, release and relation callbacks back into this control: a
        // long press opens the hero detail via `MatePress`, and the relation callback leaves
        // toward the relation window.
        m_TeamSet.m_PVPDefControl = this;
		m_TeamSet.SetData(m_TeamIDs.ToArray());
        m_TeamSet.m_ReleaseEventFunc = m_CommonList.Release;
        m_TeamSet.m_PressFunc = MatePress;
        m_TeamSet.m_PressWait = m_PressWaitTime;
        m_TeamSet.m_RelationFunc2 = Relation;
    }
	#endregion

	#region SelectHero Function
	/// <summary>
	/// 選擇英雄
	/// </summary>
	/// <param name="Pos"></param>
	public void SelectHero(int Pos)
	{
		// Slot numbers come in 1-based; slot 1 becomes `m_NowPos` 0.
		m_NowPos = Pos - 1;
		Leave("Select");
	}

	/// <summary>
	/// 初始化
	/// </summary>
	private void SelectHeroInit()
	{
		// Same offset-then-slide scheme as `Init`, applied to the picker's title and list.
		m_SelectHeroTitleStartPos = m_SelectHeroTitle.transform.position;
		m_SelectHeroMenuStartPos = m_SelectHeroCommonList.gameObject.transform.position;
		m_SelectHeroTitle.transform.position += new Vector3(-750.0f, 0.0f, 0.0f);
		m_SelectHeroCommonList.gameObject.transform.position += new Vector3(750.0f, 0.0f, 0.0f);
        m_SelectHero.SetActive(true);
	}
	/// <summary>
	/// 還原
	/// </summary>
	private void SelectHeroResume()
	{
		m_SelectHeroTitle.transform.position = m_SelectHeroTitleStartPos;
		m_SelectHeroCommonList.gameObject.transform.position = m_SelectHeroMenuStartPos;
        m_SelectHero.SetActive(false);
	}

	/// <summary>
	/// 打開英雄選擇
	/// 先做初始化，在載入英雄，重正規劃，回到起始點，啟動特效
	/// </summary>
	private void SelectHeroOpen()
	{
		SelectHeroInit();
		LoadHero();
		// Resets the list's recorded drag position to its start so the picker opens on the first
		// page before the page buttons are rechecked.
		m_SelectHeroCommonList.DragPanelRecordPos = m_SelectHeroCommonList.PanelStartPosition;
		m_SelectHeroCommonList.checkPageBtn();
		StartCoroutine(SelectOpenEffect());
	}

	/// <summary>
	/// 重正規劃
	/// </summary>
	private void LateUpdate()
	{
		// Per-frame culling for the picker grid. A tile stays enabled only if its `Center` lies
		// inside the panel's clip rectangle, converted to grid-local space and widened by 66 units
		// on each side.
		if (m_SelectHeroCommonList.gameObject.activeInHierarchy)
		{
			if (m_SelectHeroCommonList.m_ListPanel.CheckVisibility == true)
			{
				// `clipRange` x and y give the clip centre and z and w its width and height.
				// Subtracting the grid's local position turns the bounds into grid space, so
				// dragging the grid moves the visible window over the tiles.
				float left = m_SelectHeroCommonList.m_ListPanel.clipRange.x - m_SelectHeroCommonList.m_ListPanel.clipRange.z / 2.0f - m_SelectHeroCommonList.m_Grid.transform.localPosition.x - 66.0f;
				float right = m_SelectHeroCommonList.m_ListPanel.clipRange.x + m_SelectHeroCommonList.m_ListPanel.clipRange.z / 2.0f - m_SelectHeroCommonList.m_Grid.transform.localPosition.x + 66.0f;
				float bottom = m_SelectHeroCommonList.m_ListPanel.clipRange.y - m_SelectHeroCommonList.m_ListPanel.clipRange.w / 2.0f - m_SelectHeroCommonList.m_Grid.transform.localPosition.y - 66.0f;
				float top = m_SelectHeroCommonList.m_ListPanel.clipRange.y + m_SelectHeroCommonList.m_ListPanel.clipRange.w / 2.0f - m_SelectHeroCommonList.m_Grid.transform.localPosition.y + 66.0f;

				foreach (HeroSet pHeroSet in m_SelectHeroCommonList.m_Grid.GetComponentsInChildren<HeroSet>(true))
				{
					// Tiles holding the hero of the slot being edited are left as they are.
					if (pHeroSet.m_HeroData != null && pHeroSet.m_HeroData.uniqID == m_TeamIDs[m_NowPos])
					{
						continue;
					}

					pHeroSet.enabled = (pHeroSet.Center.x >= left &&
										pHeroSet.Center.x <= right &&
										pHeroSet.Center.y >= bottom &&
										pHeroSet.Center.y <= top);
					if (pHeroSet.enabled == true)
					{
						// Tiles inside the window are refreshed with `SetData` and snapped back to
						// their layout `Center`.
						pHeroSet.SetData(pHeroSet.m_HeroData);
						pHeroSet.transform.localPosition = pHeroSet.Center;
					}
				}
				m_SelectHeroCommonList.m_ListPanel.Refresh();
			}
		}
	}

	/// <summary>
	/// Builds the picker grid. It orders the heroes, works out how many 20-tile pages are needed,
	/// then creates one tile per index: a cancel tile, a hero, an empty slot below the hero limit,
	/// or a not-expanded slot.
	/// </summary>
	private void LoadHero()
	{
        m_HeroList.Clear();
		m_SelectHeroCommonList.ResetPosition();

		//重新排列
		List<DB_HERO_DATA> AvaliableHeroes = new List<DB_HERO_DATA>();
		List<DB_HERO_DATA> HeroList = GData.PlayerParams.GetHeroList();

		List<DB_HERO_DATA> ExploreList = new List<DB_HERO_DATA>();
		foreach (DB_HERO_DATA pHero in HeroList)
		{
			// Heroes already in the team or reporting `IsExplore` go first, and the rest are
			// appended after them in their original order.
			if (m_TeamIDs.Contains(pHero.uniqID) == true || pHero.IsExplore())
			{
				AvaliableHeroes.Add(pHero);
			}
			else
			{
				ExploreList.Add(pHero);
			}
		}
		AvaliableHeroes.AddRange(ExploreList);

		List<DB_HERO_DATA> _AvaliableHeroes = new List<DB_HERO_DATA>();
		foreach (DB_HERO_DATA pHero in AvaliableHeroes)
		{
			// The hero already in the edited slot is left out of the pickable list.
			if (pHero.uniqID != m_TeamIDs[m_NowPos])
			{
				_AvaliableHeroes.Add(pHero);
			}
		}

		// When the slot holds a hero and is not slot 0, index 0 becomes a cancel tile. Every hero
		// then shifts one index later, because index i shows hero i-1.
		int iPadding = (m_TeamIDs[m_NowPos] != 0 && m_NowPos != 0) ? -1 : 0;
		// The tile count is the larger of the hero count and the hero limit, plus one for a cancel
		// tile, rounded up to pages of 20. For example, 45 heroes with limit 40 gives 3 pages, and
		// 40 with a cancel tile gives 41, which is also 3. A count of 0 still gives one page.
		int iPage = (_AvaliableHeroes.Count > GData.PlayerParams.GetALLHeroLimit()) ? _AvaliableHeroes.Count : GData.PlayerParams.GetALLHeroLimit();
        iPage += (iPadding == -1) ? 1 : 0;
		if ((iPage % 20 != 0) || (iPage == 0))
		{
			iPage = (iPage / 20) + 1;
		}
		else
		{
			iPage /= 20;
		}
		m_SelectHeroCommonList.LoadData(iPage);

		Object pOriginalHero = Resources.Load("THSGUIEx/HeroWnd/Hero");
		Object pNullHero = Resources.Load("THSGUIEx/HeroWnd/NullHero");
		Object pNotExpand = Resources.Load("THSGUIEx/HeroWnd/NotExpand");

		// k is the slot on a visible page of 6 columns by 4 rows, and t is the page. Each slot is
		// filled on every page until its index reaches `iPage * 20`.
		for (int k = 0; k < 24; k++)
		{
			HeroSet pHeroSet = null;
			HeroSet pNullSet = null;
			HeroSet pNotExpandSet = null;

			for (int t = 0; ; t++)
			{
				// Maps the global column c = t*6 + k%6 and the row k/6 onto data blocks of 5
				// columns by 4 rows (20 items). For example, k=5, t=0 gives 20; k=6, t=0 gives 5;
				// and k=0, t=1 gives 21.
				int _iIndex = (t * 6 + k % 6) / 5 * 20 + k / 6 * 5 + (t * 6 + k % 6) % 5;

                if (_iIndex >= iPage * 20)
                {
                    break;
                }

				// Tiles are 140 units apart horizontally and 137 down, and each visible page is
				// 840 units (6 tiles) wide.
				Vector3 _Pos = new Vector3((float)t * 840.0f + (float)(k % 6) * 140.0f, (float)(k / 6) * -137.0f, 0.0f);

				// The cancel tile shows the hero currently in the slot. `pHeroSet` is then cleared
				// so the next hero tile for this k is instantiated fresh rather than cloned from
				// it.
				if (iPadding == -1 && _iIndex == 0)
				{
					DB_HERO_DATA pNowHeroData = null;
					pHeroSet = (Instantiate(Resources.Load("THSGUIEx/HeroWnd/Cancel")) as GameObject).GetComponent<HeroSet>();
					pHeroSet.transform.parent = m_SelectHeroCommonList.m_Grid;
					pHeroSet.transform.localPosition = _Pos;
					pHeroSet.m_ClickFunc = CancelHeroClick;
					pHeroSet.m_DragFunc = m_SelectHeroCommonList.Drag;
					pHeroSet.m_ReleaseFunc = m_SelectHeroCommonList.Release;
					if (GData.PlayerParams.m_Heros.TryGetValue(m_TeamIDs[m_NowPos], out pNowHeroData))
					{
						pHeroSet.SetHeroData(pNowHeroData);
					}
					pHeroSet = null;
				}
				else if ((_iIndex + iPadding) < _AvaliableHeroes.Count &&
						 (_iIndex + iPadding) >= 0)
				{
					// Only the first tile of each kind for a given k is instantiated from the
					// prefab; later pages get it through `Clone` on the previous tile of that
					// kind.
					if (pHeroSet == null)
					{
						pHeroSet = (Instantiate(pOriginalHero)as GameObject).GetComponent<HeroSet>();
						pHeroSet.transform.parent = m_SelectHeroCommonList.m_Grid;
						pHeroSet.transform.localPosition = _Pos;
						pHeroSet.m_FilterFunc = Filter;
						pHeroSet.SetData(_AvaliableHeroes[_iIndex + iPadding]);
                    }
					else
					{
						pHeroSet = pHeroSet.Clone();
						pHeroSet.m_FilterFunc = Filter;
						pHeroSet.SetHeroData(_AvaliableHeroes[_iIndex + iPadding]);
					}
					// `Center` stores the layout position that `LateUpdate` culls against and
					// snaps tiles back to.
					pHeroSet.Center = _Pos;
                    pHeroSet.m_ClickFunc = HeroClick;
					pHeroSet.m_PressFunc = HeroPress;
					pHeroSet.m_DragFunc = m_SelectHeroCommonList.Drag;
					pHeroSet.m_ReleaseFunc = m_SelectHeroCommonList.Release;
					pHeroSet.m_PressWaitTime = m_PressWaitTime;
                    // Keyed by hero index, so it also sorts in `_AvaliableHeroes` order.
                    m_HeroList.Add(_iIndex + iPadding, pHeroSet);
				}
				else if ((_iIndex + iPadding) < GData.PlayerParams.GetALLHeroLimit() &&
						 (_iIndex + iPadding) >= 0)
				{
					if (pNullSet == null)
					{
						pNullSet = (Instantiate(pNullHero) as GameObject).GetComponent<HeroSet>();
						pNullSet.transform.parent = m_SelectHeroCommonList.m_Grid;
						pNullSet.transform.localPosition = _Pos;
                    }
					else
					{
						pNullSet = pNullSet.Clone();
					}
					pNullSet.Center = _Pos;
					pNullSet.m_DragFunc = m_SelectHeroCommonList.Drag;
					pNullSet.m_ReleaseFunc = m_SelectHeroCommonList.Release;
				}
				else
				{
					if (pNotExpandSet == null)
					{
						pNotExpandSet = (Instantiate(pNotExpand) as GameObject).GetComponent<HeroSet>();
						pNotExpandSet.transform.parent = m_SelectHeroCommonList.m_Grid;
						pNotExpandSet.transform.localPosition = _Pos;
					}
					else
					{
						pNotExpandSet = pNotExpandSet.Clone();
					}
					pNotExpandSet.Center = _Pos;
					pNotExpandSet.m_DragFunc = m_SelectHeroCommonList.Drag;
					pNotExpandSet.m_ReleaseFunc = m_SelectHeroCommonList.Release;
				}
			}
		}
		//移除所有的按鈕
		foreach (UIButtonOffset pButtonOffset in m_SelectHeroCommonList.m_Grid.GetComponentsInChildren<UIButtonOffset>(true))
		{
			Destroy(pButtonOffset);
		}
	}

	/// <summary>
	/// Leave
	/// </summary>
	private void SelectHeroLeave(string pNextWnd)
	{
		// Same lock guard as `Leave`, released at the end of `SelectLeaveEffect`.
		if (m_MenuLock == true)
		{
			return;
		}

		m_MenuLock = true;

		StartCoroutine(SelectLeaveEffect(pNextWnd));
	}

	/// <summary>
	/// 回上一步
	/// </summary>
	private void SelectHeroBack()
	{
		SelectHeroLeave("Back");
	}

    /// <summary>
    /// 英雄单击
    /// </summary>
    /// <param name="Hero"></param>
    private void HeroClick(DB_HERO_DATA Hero, HeroSet NowHero)
    {
        // The lock stays set after the packet is posted until `SelectHeroRespons` or `OnTimeout`
        // clears it, so no second assignment can be sent meanwhile.
        if (m_MenuLock == true)
        {
            return;
        }

        m_MenuLock = true;
		//傳送
		C2M_PVPTeam pTeamPacket = new C2M_PVPTeam();
		pTeamPacket.HeroUID = Hero.uniqID;
		// `Pos` is the zero-based slot index.
		pTeamPacket.Pos = m_NowPos;
		pTeamPacket.IsDef = (m_NowType == Type.DEF);
		pTeamPacket.IsCancel = false;
        NetworkTask.PostPacket(pTeamPacket, this);
    }

	/// <summary>
	/// 卸下英雄
	/// </summary>
	/// <param name="Hero"></param>
	/// <param name="NowHero"></param>
    private void CancelHeroClick(DB_HERO_DATA Hero, HeroSet NowHero)
	{
        // Sends nothing when the team list is empty or when the given hero is the first team
        // member.
        if (m_TeamIDs.Count > 0 && Hero.uniqID != m_TeamIDs[0])
		{
			if (m_MenuLock == true)
			{
				return;
			}

			m_MenuLock = true;
			//傳送
			C2M_PVPTeam pTeamPacket = new C2M_PVPTeam();
			// A removal request carries hero ID 0 with `IsCancel` set.
			pTeamPacket.HeroUID = 0;
			pTeamPacket.Pos = m_NowPos;
			pTeamPacket.IsDef = (m_NowType == Type.DEF);
			pTeamPacket.IsCancel = true;
			NetworkTask.PostPacket(pTeamPacket, this);
		}
	}

	/// <summary>
	/// 重讀資料
	/// </summary>
	public void SelectHeroRespons()
	{
		// Clears the lock, copies the refreshed team IDs back from player data, redraws the team
		// set, then slides the picker out with "Back" to return to the overview.
		m_MenuLock = false;

		m_TeamIDs = m_NowType == Type.DEF ? GData.PlayerParams.m_PVP.DefTeamIDs.ToList() : GData.PlayerParams.m_PVP.AtkTeamIDs.ToList();
		m_TeamSet.SetData(m_TeamIDs.ToArray());

		SelectHeroBack();
	}

	/// <summary>
	/// 英雄按下
	/// </summary>
	/// <param name="Hero"></param>
    private void HeroPress(DB_HERO_DATA Hero, HeroSet NowHero)
	{
        // Switches to DETAIL and hides the main camera while the detail view is up; `DetailClose`
        // reverses both and re-enables the tile's event box.
        m_NowScene = Scene.DETAIL;
        m_NowHeroDetail = NowHero;
		GData.m_CameraMain.gameObject.SetActive(false);
		m_HeroDetail.gameObject.SetActive(true);
		m_HeroDetail.m_Close = DetailClose;
        m_HeroDetail.SetData(Hero);
		m_HeroDetail.StartTextRun();
	}
	/// <summary>
	/// 關閉視窗
	/// </summary>
    private void DetailClose()
    {
        m_NowScene = Scene.SELECT;
        GData.m_CameraMain.gameObject.SetActive(true);
        m_NowHeroDetail.m_IsDetail = false;

        if (m_NowHeroDetail.m_EventBox != null)
        {
            m_NowHeroDetail.m_EventBox.enabled = true;
        }
    }
    /// <summary>
    /// Detail opened from a team member rather than from the picker; unlike `HeroPress` it also
    /// wires `Combine`, and it returns to MAINMENU on close.
    /// </summary>
    private void MatePress(DB_HERO_DATA Hero, TeamSet NowTeam)
    {
        m_NowScene = Scene.DETAIL;
        GData.m_CameraMain.gameObject.SetActive(false);
        m_HeroDetail.gameObject.SetActive(true);
        m_HeroDetail.m_Close = MateDetailClose;
        m_HeroDetail.SetData(Hero);
        m_HeroDetail.m_CombineHeroFunc = Combine;
        m_HeroDetail.StartTextRun();
    }
    private void MateDetailClose()
    {
        m_NowScene = Scene.MAINMENU;
        GData.m_CameraMain.gameObject.SetActive(true);
        m_TeamSet.m_IsDetail = false;
		m_TeamSet.m_DetailLock = false;
        // Re-enables the event box of every tile in the team set's `m_HerosBG`.
        foreach (HeroSet pHero in m_TeamSet.m_HerosBG)
        {
            pHero.m_EventBox.enabled = true;
        }
    }
    private void Combine(DB_HERO_DATA Hero)
    {
        // Closes the detail view and hides this window. The combine window is created once as a
        // sibling of this object and reused afterwards, and it receives this control.
        m_HeroDetail.Back();
		m_NowScene = Scene.COMBINE;
        gameObject.SetActive(false);
        if (m_HeroCombineControl == null)
        {
            m_HeroCombineControl = (Instantiate(Resources.Load("THSGUIEx/HeroWnd/02_HeroCombine")) as GameObject).GetComponent<HeroCombineControl>();
            m_HeroCombineControl.gameObject.transform.parent = transform.parent;
            m_HeroCombineControl.m_PVPDefControl = this;
        }
        m_HeroCombineControl.OrganizeOpen(Hero);
    }
    
	/// <summary>
    /// 打開排列組別
	/// </summary>
    private void OrderOpen()
    {
		// The order panel calls `HeroUpdate` to re-sort tiles in place and `OrderClose` to return
		// to SELECT.
		m_Order.m_UpdateFunc = HeroUpdate;
		m_Order.m_CloseFunc = OrderClose;
        m_Order.SetButtonSprite();
        m_Order.gameObject.SetActive(true);
        m_NowScene = Scene.ORDER;
    }
	/// <summary>
    /// 關閉排列組別
	/// </summary>
    private void OrderClose()
    {
		m_NowScene = Scene.SELECT;
    }

	/// <summary>
	/// 更新英雄
	/// </summary>
    private void HeroUpdate()
    {
        //重新排列
        List<DB_HERO_DATA> AvaliableHeroes = new List<DB_HERO_DATA>();
        List<DB_HERO_DATA> HeroList = GData.PlayerParams.GetHeroList();

        List<DB_HERO_DATA> ExploreList = new List<DB_HERO_DATA>();
        foreach (DB_HERO_DATA pHero in HeroList)
        {
            if (m_TeamIDs.Contains(pHero.uniqID) == true || pHero.IsExplore())
            {
                AvaliableHeroes.Add(pHero);
            }
            else
            {
                ExploreList.Add(pHero);
            }
        }
        AvaliableHeroes.AddRange(ExploreList);

        List<DB_HERO_DATA> _AvaliableHeroes = new List<DB_HERO_DATA>();
        foreach (DB_HERO_DATA pHero in AvaliableHeroes)
        {
            if (pHero.uniqID != m_TeamIDs[m_NowPos])
            {
                _AvaliableHeroes.Add(pHero);
            }
        }

        if (_AvaliableHeroes.Count == m_HeroList.Count)
        {
            for (int t = 0; t < _AvaliableHeroes.Count; t++)
            {
                // Tiles currently culled by `LateUpdate` only get `SetHeroData`; enabled ones get
                // the full `SetData`.
                if (m_HeroList.Values[t].enabled == true)
                {
                    m_HeroList.Values[t].SetData(_AvaliableHeroes[t]);
                }
                else
                {
                    m_HeroList.Values[t].SetHeroData(_AvaliableHeroes[t]);
                }
            }
        }
    }

    /// <summary>
    /// Returns true and sets a mark message on the tile when the hero is already in the stored
    /// team, would push the cost over the limit, or reports `IsExplore`, checked in that order.
    /// Otherwise it returns false with an empty message.
    /// </summary>
    private bool Filter(DB_HERO_DATA HeroData, HeroSet Hero)
    {
		// The cost of the hero being replaced is removed first. For example, a team cost of 30
		// whose slot hero costs 8 leaves 22, so a 12-cost hero needs a limit of at least 34.
		uint _Cost = m_TeamSet.m_NowCost;
		DB_HERO_DATA pNowHeroData = null;
		if (GData.PlayerParams.m_Heros.TryGetValue(m_TeamIDs[m_NowPos], out pNowHeroData))
		{
			_Cost -= pNowHeroData.Cost;
		}
        // Checks the team stored in player data rather than the local `m_TeamIDs` copy.
        List<long> TeamIDs = (m_NowType == Type.DEF ? GData.PlayerParams.m_PVP.DefTeamIDs : GData.PlayerParams.m_PVP.AtkTeamIDs).ToList();
        if (TeamIDs.Contains(HeroData.uniqID))
        {
            Hero.m_MarkMsg.text = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(498u).pString;
            return true;
        }
        else if ((HeroData.Cost + _Cost) > GData.PlayerParams.CostLimit())
        {
            Hero.m_MarkMsg.text = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(499u).pString;
            return true;
        }
        else if (HeroData.IsExplore() == true)
        {
            Hero.m_MarkMsg.text = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(479u).pString;
            return true;
        }
        else
        {
            Hero.m_MarkMsg.text = string.Empty;
            return false;
        }
    }

	/// <summary>
	/// 打開關係書
	/// </summary>
	/// <param name="Heros"></param>
	private void Relation(List<uint> Heros)
	{
        // The hero list is kept until the slide-out ends, when `LeaveEffect` passes it to the
        // relation window.
        m_Heros = Heros;
        Leave("Relation");
	}

	private void OnTimeout()
	{
		m_MenuLock = false;
	}

	#endregion

	#region Effect
	/// <summary>
	/// Slides the title in from the left and the list in from the right over `m_fMoveSpeed`
	/// seconds. For example, with 0.1 s at 0.05 s the factor is 0.5, so the title sits 375 units
	/// left of its start.
	/// </summary>
	private System.Collections.IEnumerator OpenEffect()
	{
		Vector3 TitleMoveDis = new Vector3(-750.0f, 0.0f, 0.0f);
		Vector3 MenuMoveDis = new Vector3(750.0f, 0.0f, 0.0f);
		float fStartTime = Time.time;
		while (Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			m_HeroOrganizeTitle.transform.position = m_TitleStartPos + TitleMoveDis * (1.0f - fFactor);
			m_CommonList.gameObject.transform.position = m_MenuStartPos + MenuMoveDis * (1.0f - fFactor);
			yield return new WaitForEndOfFrame();
		}
		// Snaps to the exact resting positions, since the last frame's factor is below 1.
		m_HeroOrganizeTitle.transform.position = m_TitleStartPos;
		m_CommonList.gameObject.transform.position = m_MenuStartPos;
	}

	/// <summary>
	/// Slides both panels out, hides them with `Resume`, releases the lock, then acts on
	/// `pNextWnd`: "Back", "Select", "Relation", or any other name, which is handed to the main
	/// screen's `LoadNextWnd`.
	/// </summary>
	private System.Collections.IEnumerator LeaveEffect(string pNextWnd)
	{
		Vector3 TitleMoveDis = new Vector3(-750.0f, 0.0f, 0.0f);
		Vector3 MenuMoveDis = new Vector3(750.0f, 0.0f, 0.0f);
		float fStartTime = Time.time;
		while (Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			m_HeroOrganizeTitle.transform.position = m_TitleStartPos + TitleMoveDis * fFactor;
			m_CommonList.gameObject.transform.position = m_MenuStartPos + MenuMoveDis * fFactor;
			yield return new WaitForEndOfFrame();
		}
		m_HeroOrganizeTitle.transform.position = m_TitleStartPos + TitleMoveDis;
		m_CommonList.gameObject.transform.position = m_MenuStartPos + MenuMoveDis;
		Resume();
		m_MenuLock = false;

		switch (pNextWnd)
		{
			case "Back":
				switch (m_NowType)
				{
					case Type.DEF:
						//打開打防守英雄視窗
						m_PVPWndControl.Open();

						//關閉選英雄主視窗
						DestroyObject(gameObject);
						break;
					case Type.ATK:
						// For the attack team, the rival window is shown again in its TIP scene
						// and its attack team is refreshed.
						m_PVPRivalControl.gameObject.SetActive(true);
						m_PVPRivalControl.m_NowScene = PVPRivalControl.Scene.TIP;
						m_PVPRivalControl.SetAtkTeam();
						break;
					case Type.REVERSE:
						break;
				}
				break;
			case "Select":
				SelectHeroOpen();
				break;
			case "Relation":
                // The relation window is created once as a child of this object and reused on
                // later visits.
                m_NowScene = Scene.RELATION;
				if (m_RelationControl == null)
				{
					m_RelationControl = (Instantiate(Resources.Load("THSGUIEx/HeroWnd/RelationWnd")) as GameObject).GetComponent<RelationControl>();
					m_RelationControl.transform.parent = transform;
					m_RelationControl.m_PVPDefControl = this;
				}
				m_RelationControl.Open(m_Heros);
				break;
			default:
				if (m_NowType == Type.DEF)
				{
					// An unknown name loads that window through the main screen and destroys the
					// current window object. For non-DEF types, the path starts from the rival
					// control's PVP window.
					m_PVPWndControl.m_VestigesMapControll.m_VestigesWndControll.m_MainScreenControll.LoadNextWnd(pNextWnd);
					DestroyObject(m_PVPWndControl.m_VestigesMapControll.m_VestigesWndControll.gameObject);
				}
				else
				{
					m_PVPRivalControl.m_PVPWndControl.m_VestigesMapControll.m_VestigesWndControll.m_MainScreenControll.LoadNextWnd(pNextWnd);
					DestroyObject(m_PVPRivalControl.m_PVPWndControl.m_VestigesMapControll.m_VestigesWndControll.gameObject);
				}
				break;
		}
	}

    private System.Collections.IEnumerator SelectOpenEffect()
    {
        Vector3 TitleMoveDis = new Vector3(-750.0f, 0.0f, 0.0f);
        Vector3 MenuMoveDis = new Vector3(750.0f, 0.0f, 0.0f);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_SelectHeroTitle.transform.position = m_SelectHeroTitleStartPos + TitleMoveDis * (1.0f - fFactor);
            m_SelectHeroCommonList.gameObject.transform.position = m_SelectHeroMenuStartPos + MenuMoveDis * (1.0f - fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_SelectHeroTitle.transform.position = m_SelectHeroTitleStartPos;
        m_SelectHeroCommonList.gameObject.transform.position = m_SelectHeroMenuStartPos;
        // SELECT is set only after the slide-in finishes, so `ChangeScene` and `TouchBack` still
        // route to MAINMENU handling during the animation.
        m_NowScene = Scene.SELECT;
    }

    private System.Collections.IEnumerator SelectLeaveEffect(string pNextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750.0f, 0.0f, 0.0f);
        Vector3 MenuMoveDis = new Vector3(750.0f, 0.0f, 0.0f);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_SelectHeroTitle.transform.position = m_SelectHeroTitleStartPos + TitleMoveDis * fFactor;
            m_SelectHeroCommonList.gameObject.transform.position = m_SelectHeroMenuStartPos + MenuMoveDis * fFactor;
            yield return new WaitForEndOfFrame();
        }
        m_SelectHeroTitle.transform.position = m_SelectHeroTitleStartPos + TitleMoveDis;
        m_SelectHeroCommonList.gameObject.transform.position = m_SelectHeroMenuStartPos + MenuMoveDis;
        // The picker is hidden and its panels restored before the overview is re-initialised and
        // slid back in on "Back".
        SelectHeroResume();
		m_MenuLock = false;

        switch (pNextWnd)
        {
			case "Back":
				//隊伍主視窗打開
				m_NowScene = Scene.MAINMENU;
				Init();
				StartCoroutine(OpenEffect());
				break;
			default:
				if (m_NowType == Type.DEF)
				{
					m_PVPWndControl.m_VestigesMapControll.m_VestigesWndControll.m_MainScreenControll.LoadNextWnd(pNextWnd);
					DestroyObject(m_PVPWndControl.m_VestigesMapControll.m_VestigesWndControll.gameObject);
				}
				else
				{
					m_PVPRivalControl.m_PVPWndControl.m_VestigesMapControll.m_VestigesWndControll.m_MainScreenControll.LoadNextWnd(pNextWnd);
					DestroyObject(m_PVPRivalControl.m_PVPWndControl.m_VestigesMapControll.m_VestigesWndControll.gameObject);
				}
				break;
        }
    }
	#endregion
}
