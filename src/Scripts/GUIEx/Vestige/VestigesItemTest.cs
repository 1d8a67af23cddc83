/*
 * Builds, filters and animates a vertical list of map points for one vestige screen, and gates
 * entry into battle from it. SetData drops points the player cannot see yet, LoadPoint creates one
 * PointSet row per remaining point, and Open slides the title and rows in from the left with
 * staggered coroutines. A row click checks energy and hero and item capacity, then sends a mate
 * request; the reply calls Leave, which slides the rows and then the title out before TitleLeavel
 * opens the mate-selection panel. m_MenuLock blocks repeat clicks while a request or exit
 * animation is pending, and m_NowScene decides what the back button does.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TELRELIN.GameData;
using TELRELIN.Network;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols;
using TELRELIN.Network.Protocols.GameClient;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class VestigesItemTest : MonoBehaviour 
{
	/// <summary>
	/// Which view is in front. TouchBack dispatches on it, and BattleStart acts only in
	/// SELECT_MATE.
	/// </summary>
	public enum Scene
	{
		MAIN,
		SELECT_MATE,
		DETAIL,
	}

	public GameObject m_PointTitle;													//标题
	public GameObject m_PointMenu;													//菜单

	public Transform m_PointGrid;													//菜单Grid
	public UILabel m_PointLabel;
	public UIPanel m_PointPanel;													//拖拽管理
	public OpenPointControl m_OpenPointControl;										//新地图开启提示

	public GameObject m_WorldBossAward;												//Boss奖励

	public GameObject m_AwardDetail;												//礼包详细面板
	public UILabel m_AwardDetailCommont;											//礼包详细评论
	public AwardSet m_AwardDetailSet;												//礼包详细信息
	
	[HideInInspector]
	public VestigesMapControll m_VestigesMapControll;
	[HideInInspector]
	public MateSelectControl m_MateSelectControl;									//伙伴选择界面
	[HideInInspector]
	public WorldBossSet m_WorldBossSet;												//世界BOSS主界面
	[HideInInspector]
	public WorldBossRankControl m_WorldBossRankControl;								//世界BOSS排行榜
	[HideInInspector]
	public WorldBossAwardControl m_WorldBossAwardControl;							//世界BOSS奖励展示

	private Vector3 m_PointTitleStartPos; 								    		//点图标题初始位置
	private List<GameObject> m_PointList = new List<GameObject>();					//点图列表

	public Scene m_NowScene;
	private bool m_MenuLock;
	/// <summary>
	/// Read by Open, LoadPoint, Click and QuickClick. When it is 10 or 11, LoadPoint hides each
	/// row's AP and stage widgets.
	/// </summary>
	private uint m_Type;
	/// <summary>
	/// Vestige id of the last clicked point. It is passed to MateSelectControl.Open and compared
	/// against 4000 when Open decides whether to show the world boss award.
	/// </summary>
	private uint m_MapID;
	/// <summary>
	/// Point id chosen by the last Click or QuickClick. It goes into quick battle packets and to
	/// the mate panel.
	/// </summary>
	private uint m_NowPointID;
	/// <summary>
	/// When non-empty, TipOK opens m_OpenPointControl with these ids and leaves the menu locked
	/// until OpePointClose.
	/// </summary>
	private List<uint> m_ShowNewBooks = new List<uint>();

	private FirstOverPoint m_FirstOverPoint;

	private bool m_IsLast;

	private UITexture m_Background;
	private HeroDetail m_HeroDetail;

	/// <summary>
	/// The unfiltered id array last given to SetData.
	/// </summary>
	private uint[] m_PointAry;

	//内部参数
	public float m_fMoveTimeDelta = 0.05f;											//出现的间隔时间
	/// <summary>
	/// Used as a duration in seconds, because each slide's factor is elapsed time divided by this
	/// value. At 0.1, a row finishes moving 0.1 s after its delay.
	/// </summary>
	public float m_fMoveSpeed = 0.1f;													//出现的速度

	//点击返回按钮
	public void TouchBack () 
	{
		// In MAIN the whole window is destroyed. In the other scenes the front panel handles back
		// itself.
		switch (m_NowScene)
		{
			case Scene.MAIN:
				Back();				
				break;
			case Scene.SELECT_MATE:
				m_MateSelectControl.TouchBack();
				break;
			case Scene.DETAIL:
				m_HeroDetail.Back();
				break;
		}
	}

	//开始战斗
	public void BattleStart()
	{
		switch (m_NowScene)
		{
			// Open runs first so the list is reset to MAIN and slides back in before the mate
			// panel starts the battle.
			case Scene.SELECT_MATE:
				Open();
				if (m_MateSelectControl != null)
				{
					m_MateSelectControl.BattleStart();
				}
				break;
		}
	}
	
	//整体初始化
	void Init()
	{
		// The start position must be captured before the 750-unit offset is applied, because
		// TitleOpen lerps back to it.
		m_PointTitleStartPos = m_PointTitle.transform.position;
		m_PointTitle.transform.position += new Vector3(-750, 0, 0);
		m_PointTitle.SetActive(true);
		m_PointMenu.SetActive(true);
	}
	
	//复位状态
	void Resume()
	{
		m_PointTitle.SetActive(false);
		m_PointMenu.SetActive(false);

		// Rows return to x 0 with their y kept, undoing the -750 offset used by the exit slide.
		foreach (GameObject point in m_PointList)
		{
			point.transform.localPosition = new Vector3(0, point.transform.localPosition.y, point.transform.localPosition.z);
		}
		m_PointTitle.transform.position = m_PointTitleStartPos;
	}

	//打开界面
	public void Open()
	{
		m_NowScene = Scene.MAIN;
		Init();
		foreach (GameObject point in m_PointList)
		{
			point.transform.localPosition = new Vector3(-750, point.transform.localPosition.y, point.transform.localPosition.z);
		}
		if (m_WorldBossAward != null)
		{
			// The boss award button is shown only for type 1001 on map 4000, and only while
			// GetWorldBoss returns a value.
			m_WorldBossAward.SetActive(m_Type == 1001 && m_MapID == 4000 && GData.PlayerParams.GetWorldBoss() != null);
		}
		StartCoroutine(TitleOpen());
		// 165 is the row spacing used by LoadPoint, so min is the index of the top visible row and
		// max is five rows below it. For example, clipRange.y = -330 gives min 2 and max 7. Rows
		// 0–2 then start at once, rows 3–6 wait 1–4 steps of m_fMoveTimeDelta, and rows 7 and up
		// wait 5 steps.
		int min = (int)(m_PointPanel.clipRange.y / (-165));
		int max = ((int)(m_PointPanel.clipRange.y / (-165)) + 5);
		float fTime = 0f;
		for (int i = 0; i < m_PointList.Count; i++)
		{
			if (i <= min)
			{
				fTime = m_fMoveTimeDelta * 0;
			}
			else if (i >= max)
			{
				fTime = m_fMoveTimeDelta * 5;
			}
			else
			{
				fTime = m_fMoveTimeDelta * (i - min);
			}
			StartCoroutine(MenuOpen(i, fTime));
		}
	}

	//获取数据
	public void SetData(uint[] nPointAry)
	{
		// Keeps only points whose point and vestige records exist and pass the per-type visibility
		// rule, then rebuilds the rows from them in input order.
		List<_POINTDATA_> ShowPointAry = new List<_POINTDATA_>();
		m_PointAry = nPointAry;
		foreach (uint PointId in nPointAry)
		{
			_POINTDATA_ Point = _GAMEDATA_<uint, _POINTDATA_>.GetData(PointId);	
			if (Point == null)
			{
				continue;
			}
			_VESTIGESDATA_ Vestige = _GAMEDATA_<uint, _VESTIGESDATA_>.GetData(Point.uGroup);
			if (Vestige == null)
			{
				continue;
			}
			// Same id ranges as GetPointType. A vestige id below 101 leaves type 0, which matches
			// no case, so that point is kept unconditionally.
			uint uPointType = 0;
			if (Vestige.id >= 101 && Vestige.id <= 1000)
			{
				uPointType = 101;
			}
			else if (Vestige.id >= 1001 && Vestige.id <= 10000)
			{
				uPointType = 1001;
			}
			else if (Vestige.id >= 10001)
			{
				uPointType = 11;
			}

			switch (uPointType)
			{
				case 101:                    
					//开启的章节只显示，开启的点图
					_POINTDATA_ PointHead = _GAMEDATA_<uint, _POINTDATA_>.GetData(GData.PlayerParams.m_Map[101]);
					if (PointHead.uOpen != 0)
					{
						if (Point.id > PointHead.uOpen)
						{
							continue;
						}
					}
					break;
				case 1001:
					bool bShow = false;
					// An activity point is shown only if some active limited-time thieves activity
					// targets this same vestige. That vestige's group must also be in m_Map, and
					// the point must not exceed that group's uOpen.
					foreach (TELRELIN.Network.Protocols.GameClient.GameServer.DB_ACTIVITY_DATA activity in GData.PlayerParams.m_Activities)
					{
						if (activity.type != (uint)ACTIVITY_TYPE.ACTIVITY_TYPE_LIMITED_TIME_THIEVES || !activity.IsActive (GData.ServerTime))
						{
							continue;	
						}
						if (activity.target < 1001 || activity.target >= 10001)
						{
							continue;
						}
						_VESTIGESDATA_ activityVestige = _GAMEDATA_<uint, _VESTIGESDATA_>.GetData(activity.target);
						if (activityVestige != null && activityVestige.id == Vestige.id)
						{
							if (!GData.PlayerParams.m_Map.ContainsKey(activityVestige.uGroup))
							{
								continue;
							}

							//章节未开启是不显示活动点
							_POINTDATA_ ActivityPointHead = _GAMEDATA_<uint, _POINTDATA_>.GetData(GData.PlayerParams.m_Map[activityVestige.uGroup]);                            
							if (ActivityPointHead != null && ActivityPointHead.uOpen != 0)
							{
								if (Point.id > ActivityPointHead.uOpen)
								{
									continue;
								}
							}

							bShow = true;
						}
						else
						{
							continue;
						}
					}
					if (!bShow)
					{
						continue;
					}                    
					break;
				case 11:
					// A point of this type appears only once m_Map has an entry for its vestige
					// id.
					if (!GData.PlayerParams.m_Map.ContainsKey(Vestige.id))
					{
						continue;
					}
					break;
			}

			ShowPointAry.Add (Point);
		}
		LoadPoint (ShowPointAry);
	}

	void Leave(string NextWnd)
	{
		// Repeat calls are ignored while a request or exit animation is running.
		if (m_MenuLock)
		{
			return;
		}
		m_MenuLock = true;

		if (m_PointList.Count > 0)
		{
			// This mirrors Open in reverse so the rows leave from the bottom of the visible window
			// upward. With 10 rows, min 2 and max 7: rows 7–9 leave at once, rows 3–6 wait (7 − i)
			// steps, row 2 waits 5 steps, and rows 0–1 wait 5 steps. With 3 rows, the delays are
			// 0, 1 and 2 steps for rows 2, 1 and 0.
			int min = (int)(m_PointPanel.clipRange.y / (-165));
			int max = ((int)(m_PointPanel.clipRange.y / (-165)) + 5);
			float fTime = 0f;
			for (int i = m_PointList.Count - 1; i >= 0; i--)
			{
				if (i < min && m_PointList.Count > 5)
				{
					fTime = m_fMoveTimeDelta * 5;
				}
				else if (i > max && m_PointList.Count > 5)
				{
					fTime = m_fMoveTimeDelta * 0;
				}
				else if (m_PointList.Count > 5)
				{
					fTime = m_fMoveTimeDelta * (max - i);
				}
				else
				{
					fTime = m_fMoveTimeDelta * (m_PointList.Count - 1 - i);
				}
				StartCoroutine(MenuLeavel(i, NextWnd, fTime));
			}	
		}
		else
		{
			// With no rows, no MenuLeavel on index 0 will ever start the title exit, so it is
			// started here directly.
			StartCoroutine(TitleLeavel(NextWnd));
		}
	}

	//返回
	void Back()
	{
		// Destroying the window's GameObject also stops the coroutines this component started.
		Object.Destroy(gameObject);
	}

	//加载章节页
	void LoadPoint(List<_POINTDATA_> Points)
	{
		//清空
		m_PointList.Clear();
		// Destroy only takes effect at the end of the frame. DetachChildren therefore empties the
		// grid at once, so the new rows do not share it with the old ones.
		for (int i = 0; i < m_PointGrid.childCount; i++)
		{
			Destroy(m_PointGrid.GetChild(i).gameObject);
		}
		m_PointGrid.DetachChildren();

		//生成章节页
		Object obj = Resources.Load("THSGUIEx/VestigesWnd/VestigesPoint");

		// The loop walks backward, so the last input point sits at y 0 and becomes m_PointList[0].
		// For 3 points, i=2 goes to y 0, i=1 to −165, and i=0 to −330. A skipped entry still
		// leaves its 165-unit gap, because y is computed from i.
		for (int i = Points.Count - 1; i >= 0; i--)
		{
			_VESTIGESDATA_ Vestiges = _GAMEDATA_<uint, _VESTIGESDATA_>.GetData(Points[i].uGroup);
			if (Vestiges == null)
			{
				continue;
			}

			GameObject pointObj = Instantiate(obj) as GameObject;
			PointSet point = pointObj.GetComponent<PointSet>();
			point.transform.parent = m_PointGrid;
			point.transform.localPosition = new Vector3(0, -165 * (Points.Count - 1 - i), 0);
			point.m_ClearShow=true;
			// Only chapter-type rows also receive the vestige's book name.
			if (GetPointType(Points[i].id) == 101)
			{
				point.SetData(Points[i].id, Vestiges.pBookName);
			}
			else
			{
				point.SetData(Points[i].id);
			}
			// Both row callbacks route back into this component, which owns the lock and the
			// network requests.
			point.m_ClickFunc = Click;
			point.m_QuickClickFunc = QuickClick;
			m_PointList.Add(pointObj);

			if (m_Type == 10 || m_Type == 11)
			{
				point.m_AP.gameObject.SetActive(false);
				point.m_Stage.gameObject.SetActive(false);
			}
		}
	}

    public void ReloadPointList()
    {
        // Asks each row to refresh its clear display. RefreshClear does the same but skips rows
        // without a PointSet.
        foreach (GameObject pointObj in m_PointList)
        {
            PointSet point = pointObj.GetComponent<PointSet>();
            point.RefreshClear();
        }
    }

	//体力兑换请求
	bool EnegyResume()
	{
		m_MenuLock = false;
		
		C2M_EnergyResume Protocol = new C2M_EnergyResume();
		NetworkTask.PostPacket (Protocol, this);
		
		return true;
	}	

	//获取点的类型
	public uint GetPointType(uint uPoint)
	{
		// Returns 0 when the point or its vestige record is missing, or when the vestige id is
		// below 101. Otherwise it returns 101, 1001 or 11 by id range.
		_POINTDATA_ Point = _GAMEDATA_<uint, _POINTDATA_>.GetData(uPoint);
		if (Point == null)
		{
			return 0;
		}
		
		_VESTIGESDATA_ Vestige = _GAMEDATA_<uint, _VESTIGESDATA_>.GetData(Point.uGroup);
		if (Vestige == null)
		{
			return 0;
		}
		
		uint type = 0;
		if (Vestige.id >= 101 && Vestige.id <= 1000)
		{
			type = 101;
		}
		else if (Vestige.id >= 1001 && Vestige.id <= 10000)
		{
			type = 1001;
		}
		else if (Vestige.id >= 10001)
		{
			type = 11;
		}
		return type;
	}

	#region 回调事件

	//打点章节页
	void Click(uint PointID)
	{
		_POINTDATA_ Point = _GAMEDATA_<uint, _POINTDATA_>.GetData(PointID);
		if (Point == null && m_Type != 1)
		{
			return;
		}
		
		_VESTIGESDATA_ Vestige = _GAMEDATA_<uint, _VESTIGESDATA_>.GetData(Point.uGroup);
		if (Vestige == null)
		{
			return;
		}

		uint type = GetPointType(PointID);
		
		switch (type)
		{
			case 11:
			//章节
			case 101:
			//章节
			case 10:
			//活动
			case 1001://世界boss
			//活动
			{
				if (m_MenuLock)
				{
                    return;
				}
				
				// The lock is taken before any check. Each early return below opens a dialog whose
				// callbacks (IsOK, EnegyResume and the SwitchTo methods) clear it again. On
				// success it stays set until RequesetMateResponse or OnTimeout.
				m_MenuLock = true;
				
				//判断体力是否足够
				if (Point.nAp < GData.PlayerParams.GetEnergyLimit() && Point.nAp > GData.PlayerParams.GetEnergy() && GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() >= _PRICEDATA_.GetEnergyResume(GData.PlayerParams.m_uBuyEnergyTimes))
				{
					string Tip = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(334).pString, _PRICEDATA_.GetEnergyResume(GData.PlayerParams.m_uBuyEnergyTimes), GData.PlayerParams.GetEnergyResumeTimesLimit());
					CommonAskWnd.CreateCommonYesNoWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, Tip, EnegyResume, IsOK);
					return;
				}
				if (Point.nAp > GData.PlayerParams.GetEnergy())
				{
					CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(141).pString, IsOK, IsOK);
					return;
				}
 
				//检查背包数据
				if (GData.PlayerParams.IsHeroFull())
				{
					// The shown number is the owned hero count minus the total hero limit.
					string Tip = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2507).pString, (GData.PlayerParams.m_Heros.Count - GData.PlayerParams.GetALLHeroLimit()).ToString());
					CommonAskWnd Ask = CommonAskWnd.CreateCommonThreeChoiceWnd(Tip, SwitchToShop, SwitchToHeroSell, SwitchToHeroCombine);
					Ask.m_ExitFunc = IsOK;
					Ask.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1056).pString;
					Ask.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2503).pString;
					Ask.m_ButtonLabel[2].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1057).pString;
					return;
				}
				if (GData.PlayerParams.IsItemFull())
				{
					string Tip = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2508).pString, (GData.PlayerParams.GetItemList().Count - GData.PlayerParams.GetALLItemLimit()).ToString());
					CommonAskWnd Ask = CommonAskWnd.CreateCommonYesNoWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, Tip, SwitchToShop, SwitchToItemSell);
					Ask.m_ExitFunc = IsOK;
					Ask.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1056).pString;
					Ask.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2503).pString;
					return;
				}
 
				//开始转伙伴
				m_NowPointID = PointID;
				m_MapID = Vestige.id;
				C2M_RequestMate Protocol = new C2M_RequestMate();
				NetworkTask.PostPacket (Protocol, this);
			}
				break;
		}
	}

    void QuickClick(uint PointID)
    {
        _POINTDATA_ Point = _GAMEDATA_<uint, _POINTDATA_>.GetData(PointID);
        if (Point == null && m_Type != 1)
        {
            return;
        }

        _VESTIGESDATA_ Vestige = _GAMEDATA_<uint, _VESTIGESDATA_>.GetData(Point.uGroup);
        if (Vestige == null)
        {
            return;
        }

        // The ids are stored before any check, so IsGoQuickBattle and IsGoQuickBattlePoint send
        // this point.
        m_NowPointID = PointID;
        m_MapID = Vestige.id;

		//查看扫荡符数量
		int count = GData.PlayerParams.GetItemTypeCount (22);
		if (count < 1)
		{
			string Tip = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(285).pString, _PRICEDATA_.GetQuickBattlePoint());
			CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, Tip, IsGoQuickBattlePoint, null);
			return;
		}

		DB_ITEM_DATA item = GData.PlayerParams.FindQuickBattleItem ();
		if (item == null)
		{
			return;
		}

        uint type = GetPointType(PointID);

        // Activity points of type 1001 are not listed, so they do nothing here.
        switch (type)
        {
            case 101:
            //章节
            case 11:
            //章节
            case 10:
            {
                // Unlike Click, this path only reads the lock and never sets it.
                if (m_MenuLock)
                {
                    return;
                }

                //判断体力是否足够
                if (Point.nAp < GData.PlayerParams.GetEnergyLimit() && Point.nAp > GData.PlayerParams.GetEnergy() && GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() >= _PRICEDATA_.GetEnergyResume(GData.PlayerParams.m_uBuyEnergyTimes))
                {
                    string Tip = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(334).pString, _PRICEDATA_.GetEnergyResume(GData.PlayerParams.m_uBuyEnergyTimes), GData.PlayerParams.GetEnergyResumeTimesLimit());
                    CommonAskWnd.CreateCommonYesNoWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, Tip, EnegyResume, IsOK);
                    return;
                }
                if (Point.nAp > GData.PlayerParams.GetEnergy())
                {
                    CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(141).pString, IsOK, IsOK);
                    return;
                }

                //检查背包数据
				if (GData.PlayerParams.IsHeroFull())
				{
					string Tip = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2507).pString, (GData.PlayerParams.m_Heros.Count - GData.PlayerParams.GetALLHeroLimit()).ToString());
					CommonAskWnd Ask = CommonAskWnd.CreateCommonThreeChoiceWnd(Tip, SwitchToShop, SwitchToHeroSell, SwitchToHeroCombine);
					Ask.m_ExitFunc = IsOK;
					Ask.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1056).pString;
					Ask.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2503).pString;
					Ask.m_ButtonLabel[2].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1057).pString;
					return;
				}
				if (GData.PlayerParams.IsItemFull())
				{
					string Tip = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2508).pString, (GData.PlayerParams.GetItemList().Count - GData.PlayerParams.GetALLItemLimit()).ToString());
					CommonAskWnd Ask = CommonAskWnd.CreateCommonYesNoWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, Tip, SwitchToShop, SwitchToItemSell);
					Ask.m_ExitFunc = IsOK;
					Ask.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1056).pString;
					Ask.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2503).pString;
					return;
				}

				// Final confirmation names the item and how many are held. "Yes" sends a quick
				// battle with cType 0.
				string tip = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2539).pString, item.ItemData.pName, count);
				CommonAskWnd.CreateCommonYesNoWnd(string.Empty, tip, IsGoQuickBattle, null);

                break;
            }
        }
    }

	/// <summary>
	/// cType 0 is the item-based quick battle. cType 1, sent by IsGoQuickBattlePoint, is the paid
	/// one.
	/// </summary>
	bool IsGoQuickBattle()
	{
		C2M_QuickBattle Protocol = new C2M_QuickBattle();
		Protocol.uPoint = m_NowPointID;
		Protocol.uActivityID = 0;
		Protocol.cType = 0;
		NetworkTask.PostPacket (Protocol, this);

		return true;
	}

    bool IsGoQuickBattlePoint()
    {
        // When paid plus free points fall short of the quick battle price, only a notice is shown
        // and no packet is sent.
        if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < _PRICEDATA_.GetQuickBattlePoint())
        {
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(339).pString, null, null);
            return true;
        }
        C2M_QuickBattle Protocol = new C2M_QuickBattle();
		Protocol.uPoint = m_NowPointID;
        Protocol.uActivityID = 0;
        Protocol.cType = 1;
        NetworkTask.PostPacket (Protocol, this);

        return true;
    }

	public void RequesetMateResponse(M2C_RequestMate Protocol)
	{
		// Leave returns immediately while locked, so the lock must be cleared first. Leave then
		// sets it again for the exit animation.
		m_MenuLock = false;
		GData.PlayerParams.SetStanger(Protocol);
		Leave("MateSelect");	
	}

	public void RefreshClear()
	{
		foreach (GameObject pointObj in m_PointList)
		{
			PointSet point = pointObj.GetComponent<PointSet>();
			if (point != null)
			{
				point.RefreshClear();
			}
		}
	}

	//确认回调
	bool IsOK()
	{
		m_NowScene = Scene.MAIN;
		m_MenuLock = false;
		return true;
	}

	bool TipOK()
	{
		// The menu stays locked while the new-map panel is shown. OpePointClose unlocks it.
		if (m_ShowNewBooks.Count > 0)
		{
			m_OpenPointControl.gameObject.SetActive(true);
			m_OpenPointControl.SetData(m_ShowNewBooks.ToArray());
		}
		else
		{
			m_NowScene = Scene.MAIN;
			m_MenuLock = false;
		}

		return true;
	}

	//开启地图关闭TIP
	void OpePointClose()
	{
		m_OpenPointControl.gameObject.SetActive(false);
		m_NowScene = Scene.MAIN;
		m_MenuLock = false;

		// Asks the main screen, reached through the map controller, to update its new-award icon
		// once the new-map panel closes.
		m_VestigesMapControll.m_VestigesWndControll.m_MainScreenControll.SetNewAwardIcon();
	}

	void RefreshPoint()
	{
	}

	bool SwitchToShop()
	{
		// Each dialog route unlocks the list first, then drives the main screen found on the main
		// task.
		m_MenuLock = false;
		Oblefen.Tasks.MainTask pTask = (Oblefen.Tasks.MainTask)(GData.GetTask(TELRELIN.Tasks.Base.TaskType.MainTask));
        pTask.m_MainScreenControll.ShopOnClick();
		return true;
	}

	bool SwitchToHeroSell()
	{
		m_MenuLock = false;
		Oblefen.Tasks.MainTask pTask = (Oblefen.Tasks.MainTask)(GData.GetTask(TELRELIN.Tasks.Base.TaskType.MainTask));
        // m_NextWnd is set before HeroOnClick so the hero screen opens on the wanted view.
        // SwitchToItemSell and SwitchToHeroCombine use the same pattern.
        pTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROSELL;
        pTask.m_MainScreenControll.HeroOnClick();
		return true;
	}

	bool SwitchToItemSell()
	{
		m_MenuLock = false;
		Oblefen.Tasks.MainTask pTask = (Oblefen.Tasks.MainTask)(GData.GetTask(TELRELIN.Tasks.Base.TaskType.MainTask));
        pTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.ITEMSELL;
        pTask.m_MainScreenControll.HeroOnClick();
		return true;
	}

	bool SwitchToHeroCombine()
	{
		m_MenuLock = false;
		Oblefen.Tasks.MainTask pTask = (Oblefen.Tasks.MainTask)(GData.GetTask(TELRELIN.Tasks.Base.TaskType.MainTask));
        pTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROCOMBINE;
        pTask.m_MainScreenControll.HeroOnClick();
		return true;
	}

	void OnTimeout()
	{
		// Only clears the menu lock, so the rows accept clicks again.
		m_MenuLock = false;
	}

	#endregion


	#region 动画

	/// <summary>
	/// Picks the label text by reward kind and passes the same values to m_AwardDetailSet. For
	/// "item", Count is used as the item id. A missing item, a null hero or an unknown kind closes
	/// the panel and returns to MAIN.
	/// </summary>
	void DetailOpen(string Type, uint Count, DB_HERO_DATA Hero)
	{
		m_NowScene = Scene.DETAIL;
		m_AwardDetail.SetActive(true);
		if (Type == "reputation")
		{
			m_AwardDetailCommont.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(660).pString, Count);
			m_AwardDetailSet.SetTipData(Type, Count, Hero);
		}
		else if (Type == "money")
		{
			m_AwardDetailCommont.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(661).pString, Count);
			m_AwardDetailSet.SetTipData(Type, Count, Hero);
		}
		else if (Type == "point")
		{
			m_AwardDetailCommont.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(662).pString, Count);
			m_AwardDetailSet.SetTipData(Type, Count, Hero);
		}
		else if (Type == "ap")
		{
			m_AwardDetailCommont.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(663).pString, Count);
			m_AwardDetailSet.SetTipData(Type, Count, Hero);
		}
		else if (Type == "exp")
		{
			m_AwardDetailCommont.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(664).pString, Count);
			m_AwardDetailSet.SetTipData(Type, Count, Hero);
		}
		else if (Type == "item")
		{
			_ITEMDATA_ Item = _GAMEDATA_<uint, _ITEMDATA_>.GetData(Count);
			if (Item != null)
			{
				m_AwardDetailCommont.text = Item.pName;
				m_AwardDetailSet.SetTipData(Type, Count, Hero);
			}
			else
			{
				m_NowScene = Scene.MAIN;				 
				m_AwardDetail.SetActive(false);
			}
			
		}
		else if (Type == "hero" && Hero != null)
		{
			m_AwardDetailCommont.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(665).pString, Hero.rank, Hero.HeroData.pName);
			m_AwardDetailSet.SetTipData(Type, Count, Hero);
		}
		else
		{
			m_NowScene = Scene.MAIN;
			m_AwardDetail.SetActive(false);
		}
	}

	void DetailClose()
	{
		m_NowScene = Scene.MAIN;	  
		m_AwardDetail.SetActive(false);
	}

	#endregion


	#region 协程动画

	IEnumerator TitleOpen()
	{
		Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
		
		float fStartTime = Time.time;
		// The loop ends before the factor reaches 1, so the final assignment snaps the title
		// exactly to its start position. At 0.1 s and 60 fps this takes about six frames.
		while(Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			m_PointTitle.transform.position = Vector3.Lerp(m_PointTitleStartPos + TitleMoveDis, m_PointTitleStartPos, fFactor);
			yield return new WaitForEndOfFrame();
		}

		m_PointTitle.transform.position = m_PointTitleStartPos;
	}

	IEnumerator MenuOpen(int nIndex, float fDelayTime)
	{
		yield return new WaitForSeconds(fDelayTime);
				
		Vector3 MovDis = new Vector3(-750, 0, 0);
		// y and z are read after the delay, and x is forced to 0, so the row ends at the grid
		// column whatever x it had.
		Vector3 StartPos = new Vector3(0, m_PointList[nIndex].transform.localPosition.y, m_PointList[nIndex].transform.localPosition.z);

		float fStartTime = Time.time;
		while(Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			m_PointList[nIndex].transform.localPosition = Vector3.Lerp(StartPos + MovDis, StartPos, fFactor);
			yield return new WaitForEndOfFrame();
		}
		
		m_PointList[nIndex].transform.localPosition = StartPos;
	}

	IEnumerator TitleLeavel(string pNextWnd)
	{
		Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
		
		float fStartTime = Time.time;
		while(Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			m_PointTitle.transform.position = Vector3.Lerp(m_PointTitleStartPos, m_PointTitleStartPos + TitleMoveDis, fFactor);
			yield return new WaitForEndOfFrame();
		}
		
		// Resume then hides the title and menu and resets all positions. The lock is cleared only
		// after the exit animation finishes.
		m_PointTitle.transform.position = m_PointTitleStartPos + TitleMoveDis;
		Resume();
		m_MenuLock = false;
	
		switch (pNextWnd)
		{
		    case "MateSelect":
			m_NowScene = Scene.SELECT_MATE;
			// The mate panel is created once, under the same parent as this window, and reused on
			// later visits. Its back-reference lets it call into this component.
			if (m_MateSelectControl == null)
			{
				m_MateSelectControl = (Object.Instantiate(Resources.Load("THSGUIEx/VestigesWnd/VES_SELECT_MATE")) as GameObject).GetComponent<MateSelectControl>();
				m_MateSelectControl.gameObject.transform.parent = transform.parent;
				m_MateSelectControl.m_VestigesItemTestControll = this;
			}
			m_MateSelectControl.transform.localPosition = new Vector3(0, 0, -60);
			m_MateSelectControl.Open(m_MapID, m_NowPointID);
			break;
		}
	}

	IEnumerator MenuLeavel(int nIndex, string pNextWnd, float fDelayTime)
	{
		yield return new WaitForSeconds(fDelayTime);

		Vector3 MovDis = new Vector3(-750, 0, 0);
		Vector3 StartPos = new Vector3(0, m_PointList[nIndex].transform.localPosition.y, m_PointList[nIndex].transform.localPosition.z);

		float fStartTime = Time.time;
		while(Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			m_PointList[nIndex].transform.localPosition = Vector3.Lerp(StartPos, StartPos + MovDis, fFactor);
			yield return new WaitForEndOfFrame();
		}

		m_PointList[nIndex].transform.localPosition = StartPos + MovDis;

		// The title exit and the next window are triggered only after row 0 finishes its slide.
		if (nIndex == 0)
		{
			StartCoroutine(TitleLeavel(pNextWnd));
		}
	}

	#endregion

}
