/*
 * Drives the hero rank-up window in two stages, a paged card list and a rank-up panel, and tracks
 * which overlay is in front with m_NowScene. Open builds the card grid in Load and slides the list
 * in. Tapping a card opens a message box, and entering from it goes through Leave to RankUpOpen,
 * where SetData fills before/after stats and the material slots. RankUp posts the rank-up request.
 * RankUpResponse plays RankUpEffect, which ends by refilling SetData and rebuilding the list with
 * Load. The shared flag m_MenuLock blocks a second transition or request until the running one's
 * coroutine or cancel path clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;
using TELRELIN.GameData;

public class HeroRankUpControl : MonoBehaviour
{
	[HideInInspector]
	public HeroWndControl m_HeroWndControl ;
	/// <summary>
	/// Set by Leave and RankUp to stop overlapping slide transitions or duplicate requests; cleared
	/// at the end of LeaveEffect, RankUpLeaveEffect and RankUpEffect, by IsCancel and by OnTimeout.
	/// </summary>
	bool m_MenuLock = false ;
	HeroDetail m_HeroDetail ;
	/// <summary>
	/// Card whose long-press opened the detail overlay, so PressDetailClose can reset its detail
	/// flag and event box.
	/// </summary>
	HeroSet m_NowHeroDetail ;
	
	public GameObject m_Title ;
	public GameObject m_Msg ;
	public CommonList m_CommonList ;
	public HeroMsgControl m_HeroMsgControl ;
	public Order m_Order ;
	/// <summary>
	/// Resting positions captured by Init before the widgets are pushed off screen; the slide
	/// coroutines animate relative to them.
	/// </summary>
	Vector3 m_TitleStartPos ;
	Vector3 m_MenuStartPos ;
	
	public GameObject m_RankUpTitle ;
	public GameObject m_RankUpMenu ;
	public GameObject m_Detail ;
	public UISprite m_EnterSprite ;
	public UISprite m_DetailIcon ;
	public BoxCollider m_EnterBoxCollider ;
	public BoxCollider m_JumpBoxCollider ;
	public UILabel m_NeedMoneyLabel ;
	public UILabel m_DetailName ;
	public UILabel m_DetailExplain ;
	Vector3 m_RankUpTitleStartPos ;
	Vector3 m_RankUpMenuStartPos ;
	/// <summary>
	/// Hero shown in the rank-up panel; set by HeroClick or IntoRankUp, and replaced with the
	/// server's updated hero when RankUpEffect finishes.
	/// </summary>
	DB_HERO_DATA m_NowSelectHero ;
	/// <summary>
	/// Cost shown in the rank-up panel; RankUp compares it with the player's money before posting.
	/// It is 0 when the hero is already at max rank.
	/// </summary>
	long m_NeedMoney ;
	const int MAX_FOOD_LIMIT = 10;
	
	public UILabel m_BeforeHP;
	public UILabel m_BeforeATK;
	public UILabel m_BeforeWIS ;
	public UILabel m_BeforeLV ;
	public UILabel m_BeforeSkillLV;
	public UILabel m_BeforeRank ;
	public UISprite m_BeforeType;
	public UISprite m_BeforeElement;
	public UISprite m_BeforeHeroSD;
	public UISpriteAnimation m_BeforeHeroSDAnime;
	public GameObject m_BeforePar ;
	public GameObject m_After ;
	public UILabel m_AfterHP;
	public UILabel m_AfterATK;
	public UILabel m_AfterWIS ;
	public UILabel m_AfterLV ;
	public UILabel m_AfterSkillLV;
	public UILabel m_AfterRank;
	public UISprite m_AfterType;
	public UISprite m_AfterElement;
	public UISprite m_AfterHeroSD;
	public UISpriteAnimation m_AfterHeroSDAnime;
	public GameObject m_AfterPar ;
	/// <summary>
	/// Gray-shader copy of the enter button's material, made on first need by SetEnterSprite and
	/// destroyed in OnDestroy.
	/// </summary>
	Material m_GrayMat ;

	public float m_MoveTimeDelta = 0.05f ;
	/// <summary>
	/// Used as the slide duration in seconds, not as a speed: the slide coroutines divide elapsed
	/// time by it.
	/// </summary>
	public float m_MoveSpeed = 0.1f ;
	public float m_PressWaitTime = 0.5f ;
	
	//材料
	public MaterialSet[] m_Materials = new MaterialSet[5];
	//要搜尋的道具
	_ITEMDATA_ m_DetailItem;
	/// <summary>
	/// Item-location window opened by FindItemIsWhere; only the latest one is kept here.
	/// </summary>
	public VestigesItemTest m_VestigesItemTest;

	#region Control

	/// <summary>
	/// Which layer currently owns input; TouchBack and ChangeScene dispatch on it, and DETAIL
	/// covers both the hero detail overlay and the material detail panel.
	/// </summary>
	public enum Scene
	{
		MAIN = 0 ,
		MSG = 1 ,
		ORDER = 2 ,
		RANKUP = 3 ,
		DETAIL = 4 ,
		TIP = 5 ,
	}

	public Scene m_NowScene ;

	/// <summary>
	/// Requests to switch to another window are honoured only from MAIN or RANKUP; while a message
	/// box, order panel, detail or tip is up, the request is ignored.
	/// </summary>
	public void ChangeScene( string pNextWnd )
	{
		switch ( m_NowScene )
		{
		case Scene.MAIN :
		case Scene.RANKUP :
			Leave( pNextWnd ) ;
			break ;
		case Scene.MSG :
		case Scene.ORDER :
		case Scene.DETAIL :
		case Scene.TIP :
			break ;
		}
	}

	/// <summary>
	/// Back key handler: each scene closes its own top layer, so one press unwinds one level.
	/// </summary>
	public void TouchBack()
	{
		switch ( m_NowScene )
		{
		case Scene.MAIN :
		case Scene.RANKUP :
			Back() ;
			break ;
		case Scene.MSG :
			HeroMsgClose() ;
			break ;
		case Scene.ORDER :
			m_Order.Back() ;
			break ;
		// DETAIL is shared. If the hero detail overlay is visible, it handles back itself;
		// otherwise the material detail panel of the rank-up stage is closed.
		case Scene.DETAIL :
			if ( ( m_HeroDetail != null ) && m_HeroDetail.gameObject.activeSelf )
			{
				m_HeroDetail.Back() ;
			}
			else
			{
				DetailClose() ;
			}
			break ;
		case Scene.TIP :
			break;
		}
	}

	/// <summary>
	/// 離開這個視窗
	/// </summary>
	void Leave( string pNextWnd )
	{
		// Ignore repeated requests while a slide-out is already running.
		if ( m_MenuLock )
		{
			return ;
		}
		
		m_MenuLock = true ;

		switch ( m_NowScene )
		{
		case Scene.MAIN :
			StartCoroutine( LeaveEffect( pNextWnd ) ) ;
			break ;
		case Scene.RANKUP :
			StartCoroutine( RankUpLeaveEffect( pNextWnd ) ) ;
			break ;
		// Scenes with no slide-out release the lock at once, so a later request is not blocked
		// forever.
		case Scene.DETAIL :
		case Scene.TIP :
		default :
			m_MenuLock = false ;
			break ;
		}
	}

	/// <summary>
	/// 返回主畫面
	/// </summary>
	void Back()
	{
		Leave( "Back" ) ;
	}

	/// <summary>
	/// The gray material is created with new Material and is not an asset, so it is destroyed here
	/// along with the window.
	/// </summary>
	void OnDestroy()
	{
		if ( m_GrayMat != null )
		{
			GameObject.Destroy( m_GrayMat ) ;
		}
	}

	/// <summary>
	/// Debug用
	/// </summary>
	void OnTimeout()
	{
		m_MenuLock = false ;
	}

	/// <summary>
	/// 按下卡片的細項
	/// </summary>
	void PressDetail( DB_HERO_DATA Hero , HeroSet NowHero )
	{
		// The detail prefab is instantiated once and reused for later presses, both here and in
		// DetailOpen.
		if ( m_HeroDetail == null )
		{
			m_HeroDetail = ( Instantiate( Resources.Load( "THSGUIEx/HeroWnd/HeroDetail" ) ) as GameObject ).GetComponent<HeroDetail>() ;
			m_HeroDetail.gameObject.transform.parent = gameObject.transform ;
		}
		
		m_NowScene = Scene.DETAIL ;
		
		m_NowHeroDetail = NowHero ;	
		m_HeroDetail.m_Close = new HeroDetail.CloseEvent( PressDetailClose ) ;
		// The main camera is hidden while the full-screen detail is up; PressDetailClose turns it
		// back on.
		GData.m_CameraMain.gameObject.SetActive( false ) ;
		m_HeroDetail.gameObject.SetActive( true ) ;
		m_HeroDetail.SetData( Hero ) ;
		m_HeroDetail.StartTextRun() ;
	}

	/// <summary>
	/// 主頁卡片的設定與錯誤修正
	/// </summary>
	void DragMainHero()
	{
		// The visible area is the list panel's clip rectangle (centre ± half size), shifted into
		// grid-local space by subtracting the grid offset, then padded by 1.5 × 44 = 66 units on
		// every side so cards just off screen are ready before they scroll in.
		float MinX = m_CommonList.m_ListPanel.clipRange.x - m_CommonList.m_ListPanel.clipRange.z/2 - m_CommonList.m_Grid.transform.localPosition.x - 1.5f * 44.0f ;
		float MaxX = m_CommonList.m_ListPanel.clipRange.x + m_CommonList.m_ListPanel.clipRange.z/2 - m_CommonList.m_Grid.transform.localPosition.x + 1.5f * 44.0f ;
		float MinY = m_CommonList.m_ListPanel.clipRange.y - m_CommonList.m_ListPanel.clipRange.w/2 - m_CommonList.m_Grid.transform.localPosition.y - 1.5f * 44.0f ;
		float MaxY = m_CommonList.m_ListPanel.clipRange.y + m_CommonList.m_ListPanel.clipRange.w/2 - m_CommonList.m_Grid.transform.localPosition.y  + 1.5f * 44.0f ;
		// Passing true includes inactive children, so every card, including empty and locked
		// slots, is tested.
		foreach ( HeroSet Hero in m_CommonList.m_Grid.GetComponentsInChildren<HeroSet>( true ) )
		{
			// Only cards inside the padded area stay enabled; the rest are left disabled, and
			// HeroUpdate and OpenNoLoad skip their full refresh.
			Hero.enabled = ( Hero.Center.x >= MinX ) && ( Hero.Center.x <= MaxX ) && ( Hero.Center.y >= MinY ) && ( Hero.Center.y <= MaxY ) ;
			if ( Hero.enabled )
			{
				// Visible cards are refreshed and snapped back to their layout Center, undoing any
				// drift from dragging.
				Hero.SetData( Hero.m_HeroData ) ;
				Hero.transform.localPosition = Hero.Center;
			}
		}
		
		m_CommonList.m_ListPanel.Refresh() ;
	}

	/// <summary>
	/// Records the current positions as the rest positions, then pushes the title 750 units left
	/// and the list 750 right so OpenEffect can slide them in. Resume must have restored the
	/// positions first, or the off-screen spot would be recorded as the rest position.
	/// </summary>
	void Init()
	{
		m_TitleStartPos = m_Title.transform.position ;
		m_MenuStartPos = m_CommonList.gameObject.transform.position ;
		m_Title.transform.position += new Vector3(- 750.0f, 0.0f, 0.0f) ;
		m_CommonList.gameObject.transform.position += new Vector3(750.0f, 0.0f, 0.0f) ;
		m_Title.SetActive( true ) ;
		m_CommonList.gameObject.SetActive( true ) ;
		m_Msg.SetActive( true ) ;
	}

	/// <summary>
	/// Puts the widgets back at their rest positions and hides them, so the next Init captures the
	/// right start points.
	/// </summary>
	void Resume()
	{
		m_Title.transform.position = m_TitleStartPos ;
		m_CommonList.gameObject.transform.position = m_MenuStartPos ;
		m_Title.SetActive( false ) ;
		m_CommonList.gameObject.SetActive( false ) ;
		m_Msg.SetActive( false ) ;
	}

	/// <summary>
	/// 打開該畫面
	/// </summary>
	public void Open()
	{
		// The scene is set before Init and Load so input during the slide-in is routed to the main
		// list.
		m_NowScene = Scene.MAIN ;
		Init() ;
		Load() ;
		//列表重置
		
		m_CommonList.DragPanelRecordPos = m_CommonList.PanelStartPosition;
		// The list's drag position is reset to its start before the page buttons are refreshed.
		m_CommonList.checkPageBtn();

		StartCoroutine( OpenEffect() ) ;
	}

	/// <summary>
	/// 打開該畫面(無刷新)
	/// </summary>
	void OpenNoLoad()
	{
		m_NowScene = Scene.MAIN ;
		Init() ;
		// Reopens without rebuilding: only cards currently enabled are refreshed from their
		// existing data.
		foreach ( HeroSet Hero in m_Heros.Values )
		{
			if ( Hero.enabled )
			{
				Hero.SetData( Hero.m_HeroData ) ;
			}
		}
		
		StartCoroutine( OpenEffect() ) ;
	}

	/// <summary>
	/// Runs after the frame's movement so visibility culling in DragMainHero uses the latest panel
	/// scroll.
	/// </summary>
	void LateUpdate()
	{
		if ( m_CommonList.gameObject.activeInHierarchy )
		{
			if ( m_CommonList.m_ListPanel.CheckVisibility )
			{
				DragMainHero() ;
			}
		}
	}

	#endregion

	#region MainFunction

	//卡片的設定
	SortedList<int, HeroSet> m_Heros = new SortedList<int, HeroSet>();
	/// <summary>
	/// Rebuilds the whole card grid from the player's hero list. m_Heros ends up keyed by data
	/// index and holds only real hero cards, not empty or locked slots.
	/// </summary>
	public void Load()
	{
		// Only the dictionary is cleared here.
		m_Heros.Clear();
		List<DB_HERO_DATA> Heros = Filter( GData.PlayerParams.GetHeroList() ) ;
		
		// The page count covers whichever is larger, owned heroes or the hero capacity, so locked
		// slots show past the capacity.
		int Page = Heros.Count > GData.PlayerParams.GetALLHeroLimit() ? Heros.Count : GData.PlayerParams.GetALLHeroLimit();
		// Rounds up to whole 20-card pages, with a minimum of one: 45 → 3 pages, 40 → 2, 0 → 1.
		Page = ( ( ( Page % 20 ) == 0 ) && ( Page != 0 ) ) ? ( Page / 20 ) : ( ( Page / 20 ) + 1 ) ;
		m_CommonList.LoadData( ( int )Page ) ;//20個一頁
		
		// The three prefabs are a filled card, an empty slot within capacity, and a slot beyond
		// capacity.
		Object Hero = Resources.Load( "THSGUIEx/HeroWnd/Hero" ) ;
		Object NullHero = Resources.Load( "THSGUIEx/HeroWnd/NullHero" ) ;
		Object NotExpand = Resources.Load( "THSGUIEx/HeroWnd/NotExpand" ) ;
		// Cards are laid out 4 rows by 6 screen columns per strip step; Index steps the strip 840
		// units (6 × 140) to the right.
		for ( int y = 0 ; y < 4 ; ++ y )
		{
			for ( int x = 0 ; x < 6 ; ++ x )
			{
				// Per cell position, the first card of each kind is instantiated and later ones
				// come from Clone on the previous one.
				HeroSet NewHero = null;
				HeroSet NewNullHero = null;
				HeroSet NewNotExpand = null;
					
				// No exit test in the header: the loop stops when the data index passes the last
				// page.
				for ( int Index = 0 ; ; ++Index )
				{
					// With global column c = Index*6 + x, the data index is (c/5)*20 + y*5 + c%5,
					// so each group of five columns is one 20-card page filled row by row.
					// Example: Index 1, x 2, y 0 gives c 8 and i2 = 20 + 0 + 3 = 23.
					int i2=(Index*6+(x%6))/5*20+y*5+((Index*6 + x%6)%5);
					// i2 grows with Index for a fixed cell, so the first index past the last page
					// ends this cell's column of cards.
					if ( i2 >= Page * 20 )
					{
						break ;
					}
					
					// The x position equals c × 140, so columns are evenly spaced across page
					// boundaries (c 8 sits at 1120).
					Vector3 HeroPos = new Vector3( Index * 840.0f + x * 140.0f, y * -137.0f , 0.0f ) ;

					// The first Heros.Count indices get real cards, indices up to the capacity get
					// empty slots, and the rest get locked slots.
					if ( i2 < Heros.Count )
					{
						if ( NewHero == null )
						{
							NewHero = ( Instantiate( Hero ) as GameObject ).GetComponent<HeroSet>();
							NewHero.transform.parent = m_CommonList.m_Grid ;
							NewHero.transform.localPosition = HeroPos;
							
							NewHero.m_FilterFunc = new HeroSet.Filter( HeroSetFilter ) ;
							NewHero.m_ClickFilterFunc = new HeroSet.ClickFilter( HeroSetClickFilter ) ;
							NewHero.SetData( Heros[ i2 ] ) ;
						}
						else
						{
							// Clones keep the first card's setup; the filter delegates are set
							// again, and only the hero data is applied, not a full SetData.
							NewHero = NewHero.Clone();
							NewHero.m_FilterFunc = new HeroSet.Filter( HeroSetFilter ) ;
							NewHero.m_ClickFilterFunc = new HeroSet.ClickFilter( HeroSetClickFilter ) ;
							NewHero.SetHeroData( Heros[ i2 ] ) ;
						}

						NewHero.Center = HeroPos;
						NewHero.m_ClickFunc = new HeroSet.Click( HeroClick ) ;
						NewHero.m_PressFunc = new HeroSet.Press( PressDetail ) ;
						NewHero.m_DragFunc = new HeroSet.Drag( m_CommonList.Drag ) ;
						NewHero.m_ReleaseFunc = new HeroSet.Release( m_CommonList.Release ) ;
						NewHero.m_PressWaitTime = m_PressWaitTime ;
						// Keyed by data index, so it matches Heros order when HeroUpdate walks it.
						m_Heros.Add( i2, NewHero ) ;
					}
					else if ( i2 < GData.PlayerParams.GetALLHeroLimit() )
					{
						// Empty and locked slots only forward drag and release to the list, so
						// they scroll but cannot be tapped.
						if ( NewNullHero == null )
						{
							NewNullHero = ( Instantiate( NullHero ) as GameObject ).GetComponent<HeroSet>();
							NewNullHero.transform.parent = m_CommonList.m_Grid ;
							NewNullHero.transform.localPosition = HeroPos;
						}
						else
						{
							NewNullHero = NewNullHero.Clone();
						}

						NewNullHero.Center = HeroPos;
						NewNullHero.m_DragFunc = new HeroSet.Drag( m_CommonList.Drag ) ;
						NewNullHero.m_ReleaseFunc = new HeroSet.Release( m_CommonList.Release ) ;
					}
					else
					{
						if ( NewNotExpand == null )
						{
							NewNotExpand = ( Instantiate( NotExpand ) as GameObject ).GetComponent<HeroSet>();
							NewNotExpand.transform.parent = m_CommonList.m_Grid ;
							NewNotExpand.transform.localPosition = HeroPos;
						}
						else
						{
							NewNotExpand = NewNotExpand.Clone();
						}

						NewNotExpand.Center = HeroPos;
						NewNotExpand.m_DragFunc = new HeroSet.Drag( m_CommonList.Drag ) ;
						NewNotExpand.m_ReleaseFunc = new HeroSet.Release( m_CommonList.Release ) ;
					}
				}
			}
		}
		
		// The button offset components are removed from every card in the grid, hidden ones
		// included.
		foreach ( UIButtonOffset UIBO in m_CommonList.m_Grid.GetComponentsInChildren<UIButtonOffset>( true ) )
		{
			Destroy( UIBO ) ;
		}

		// Enables and positions the cards that start inside the visible area.
		DragMainHero();
	}

	/// <summary>
	/// 設置卡片要進入EnterSprite的
	/// </summary>
	bool HeroSetFilter( DB_HERO_DATA HeroData , HeroSet Hero )
	{
		// A card for a hero at or above its max rank gets a mark string from the string table and
		// returns true; otherwise its mark is cleared.
		if ( HeroData.rank >= HeroData.HeroData.cMaxRank )
		{
			Hero.m_MarkMsg.text = _GAMEDATA_< uint , _STRINGDATA_ >.GetData(465).pString;
			return true ;
		}
		else
		{
			Hero.m_MarkMsg.text = string.Empty ;
			return false ;
		}

	}

	/// <summary>
	/// Returns true when any required item or hero material is not owned. Each owned item (with Num
	/// &gt; 0) or hero removes one matching entry from its requirement list. A requirement listed
	/// twice therefore needs two separate owned entries.
	/// </summary>
	bool HeroSetClickFilter( DB_HERO_DATA HeroData , HeroSet NowHero )
	{
		List<uint> ItemMaterial = HeroData.GetRankUpItemMaterial();
		List<uint> HeroMaterial = HeroData.GetRankUpHeroMaterial();
		foreach ( DB_ITEM_DATA Item in GData.PlayerParams.m_Items.Values )
		{
			// Stops early once every required item has been matched.
			if ( ItemMaterial.Count == 0 )
			{
				break ;
			}
			
			if ( ItemMaterial.Contains( Item.ItemID ) && ( Item.Num > 0 ) )
			{
				ItemMaterial.Remove( Item.ItemID ) ;
			}
		}
		
		foreach ( DB_HERO_DATA Hero in GData.PlayerParams.m_Heros.Values )
		{
			if ( HeroMaterial.Count == 0 )
			{
				break ;
			}
			
			if ( HeroMaterial.Contains( Hero.heroID ) )
			{
				HeroMaterial.Remove( Hero.heroID ) ;
			}
		}
		
		if ( ( ItemMaterial.Count > 0 ) || ( HeroMaterial.Count > 0 ) )
		{
			return true ;	
		}
		else
		{
			return false ;	
		}
	}

	/// <summary>
	/// 英雄被按下
	/// </summary>
	void HeroClick( DB_HERO_DATA Hero , HeroSet NowHero )
	{
		// Opens the hero message box; its enter, close and detail buttons call back into
		// IntoRankUp, HeroMsgClose and DetailOpen.
		m_NowScene = Scene.MSG ;
		
		m_NowSelectHero = Hero ;
		m_HeroMsgControl.SetData( Hero ) ;
		m_HeroMsgControl.m_Eneter = new HeroMsgControl.MsgEnter( IntoRankUp ) ;
		m_HeroMsgControl.m_Close = new HeroMsgControl.MsgClose( HeroMsgClose ) ;
		m_HeroMsgControl.m_Detail = new HeroMsgControl.MsgDetail( DetailOpen ) ;
		m_HeroMsgControl.gameObject.SetActive( true ) ;
	}

	/// <summary>
	/// Returns input to the main list.
	/// </summary>
	void HeroMsgClose()
	{
		m_NowScene = Scene.MAIN ;
		m_HeroMsgControl.gameObject.SetActive( false ) ;
	}

	/// <summary>
	/// Detail opened from the message box; its close callback returns to MSG rather than MAIN.
	/// </summary>
	void DetailOpen( DB_HERO_DATA Hero )
	{
		if ( m_HeroDetail == null )
		{
			m_HeroDetail = ( Instantiate( Resources.Load( "THSGUIEx/HeroWnd/HeroDetail" ) ) as GameObject ).GetComponent<HeroDetail>() ;
			m_HeroDetail.gameObject.transform.parent = gameObject.transform ;
		}
		
		m_NowScene = Scene.DETAIL ;
		
		GData.m_CameraMain.gameObject.SetActive( false ) ;
		m_HeroDetail.gameObject.SetActive( true ) ;
		m_HeroDetail.m_Close = new HeroDetail.CloseEvent( MSGDetailClose );
		m_HeroDetail.SetData( Hero ) ;
		m_HeroDetail.StartTextRun() ;
	}

	/// <summary>
	/// Only the camera and the scene are restored here; the message box stays open beneath.
	/// </summary>
	void MSGDetailClose()
	{
		m_NowScene = Scene.MSG ;
		GData.m_CameraMain.gameObject.SetActive( true ) ;
	}
	
	/// <summary>
	/// Undoes PressDetail: clears the card's detail flag and re-enables its event box when it has
	/// one, so the card reacts to touches again.
	/// </summary>
	void PressDetailClose()
	{
		m_NowScene = Scene.MAIN ;
		m_NowHeroDetail.m_IsDetail = false ;
		if (m_NowHeroDetail.m_EventBox!=null)
			m_NowHeroDetail.m_EventBox.enabled = true ;
		GData.m_CameraMain.gameObject.SetActive( true ) ;
	}
	
	void IntoRankUp( DB_HERO_DATA Hero )
	{
		m_NowSelectHero = Hero ;
		// Closing the message box first sets the scene back to MAIN, so Leave takes the slide-out
		// branch that ends in RankUpOpen.
		HeroMsgClose() ;
		
		Leave( "RankUp" );
	}

	/// <summary>
	/// Wires the order panel's update and close callbacks before showing it.
	/// </summary>
	void OrderOpen()
	{
		m_Order.m_UpdateFunc = new Order.Update( HeroUpdate ) ;
		m_Order.m_CloseFunc = new Order.Close( OrderClose ) ;
		m_Order.SetButtonSprite() ;
		m_Order.gameObject.SetActive( true ) ;
		m_NowScene = Scene.ORDER ;
	}

	void OrderClose()
	{
		m_NowScene = Scene.MAIN ;
	}
	
	/// <summary>
	/// Called by the order panel to refresh cards. Cards are updated only when the filtered list
	/// and the card dictionary have the same size. Visible cards get a full SetData; hidden ones
	/// get only their data, to be refreshed by DragMainHero when they scroll in.
	/// </summary>
	void HeroUpdate()
	{
		List<DB_HERO_DATA> Heros = Filter( GData.PlayerParams.GetHeroList() ) ;
		if ( Heros.Count == m_Heros.Count )
		{
			for ( int i = 0 ; i < Heros.Count ; ++i )
			{
				if ( m_Heros[ i ].enabled )
				{
					m_Heros[ i ].SetData( Heros[ i ] ) ;
				}
				else
				{
					m_Heros[ i ].SetHeroData( Heros[ i ] ) ;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the list unchanged; Load and HeroUpdate both go through it, so they see the same
	/// order.
	/// </summary>
	List<DB_HERO_DATA> Filter( List<DB_HERO_DATA> Heros )
	{
		return Heros ;
	}
		

	/// <summary>
	/// Slides title and list from their Init offsets back to rest. Factor runs 0→1 over
	/// m_MoveSpeed; with 0.1 s, at 0.05 s the title is 375 units left of rest.
	/// </summary>
	IEnumerator OpenEffect()
	{
		Vector3 TitleMoveDis = new Vector3(- 750.0f, 0.0f, 0.0f) ;
		Vector3 MenuMoveDis = new Vector3(750.0f, 0.0f, 0.0f) ;
		float StartTime = Time.time ;
		for ( ; Time.time - StartTime < m_MoveSpeed ; )
		{
			float Factor = ( Time.time - StartTime ) / m_MoveSpeed ;
			m_Title.transform.position = m_TitleStartPos + TitleMoveDis * ( 1.0f - Factor ) ;
			m_CommonList.gameObject.transform.position = m_MenuStartPos + MenuMoveDis * ( 1.0f - Factor ) ;
			yield return new WaitForEndOfFrame() ;	
		}
		
		// Snaps to exact rest positions, since the last frame usually stops short of Factor 1.
		m_Title.transform.position = m_TitleStartPos ;
		m_CommonList.gameObject.transform.position = m_MenuStartPos ;
		yield break ;
	}

	/// <summary>
	/// Reverse of OpenEffect: moves the widgets out by the full 750 units, then acts on pNextWnd.
	/// </summary>
	IEnumerator LeaveEffect( string pNextWnd )
	{
		Vector3 TitleMoveDis = new Vector3(- 750.0f, 0.0f, 0.0f) ;
		Vector3 MenuMoveDis = new Vector3(750.0f, 0.0f, 0.0f) ;
		float StartTime = Time.time ;
		for ( ; Time.time - StartTime < m_MoveSpeed ; )
		{
			float Factor = ( Time.time - StartTime ) / m_MoveSpeed ;
			m_Title.transform.position = m_TitleStartPos + TitleMoveDis * Factor ;
			m_CommonList.gameObject.transform.position = m_MenuStartPos + MenuMoveDis * Factor ;
			yield return new WaitForEndOfFrame() ;	
		}
		
		m_Title.transform.position = m_TitleStartPos + TitleMoveDis ;
		m_CommonList.gameObject.transform.position = m_MenuStartPos + MenuMoveDis ;
		// Resume puts the widgets back at rest while hidden, ready for the next Init.
		Resume() ;
		
		// Unlocked before the next window is opened.
		m_MenuLock = false ;
		
		switch ( pNextWnd )
		{
		// Back reopens the parent hero window and destroys only this rank-up object.
		case "Back" :
			m_HeroWndControl.Open() ;
			Destroy( gameObject ) ;
			break ;
		case "RankUp" :
			RankUpOpen() ;
			break ;
		// Any other name is handed to the main screen to load, and the whole hero window is
		// destroyed.
		default :
		{
			m_HeroWndControl.m_MainScreenControll.LoadNextWnd( pNextWnd ) ;
			Destroy( m_HeroWndControl.gameObject ) ;

			break ;
		}
		}
	}

	#endregion

	#region 升階

	/// <summary>
	/// Same slide setup as Init, applied to the rank-up title and menu. It also routes every
	/// material slot's click to DetailShow.
	/// </summary>
	void RankUpInit()
	{
		m_RankUpTitleStartPos = m_RankUpTitle.transform.position ;
		m_RankUpMenuStartPos = m_RankUpMenu.transform.position ;
		m_RankUpTitle.transform.position += new Vector3(- 750.0f, 0.0f, 0.0f) ;
		m_RankUpMenu.transform.position += new Vector3(750.0f, 0.0f, 0.0f) ;
		
		m_RankUpTitle.SetActive( true ) ;
		m_RankUpMenu.SetActive( true ) ;
		foreach ( MaterialSet Material in m_Materials )
		{
			Material.m_ClickFunc = new MaterialSet.Click( DetailShow ) ;
		}
	}

	/// <summary>
	/// Restores the rank-up widgets to rest and hides them, so the next RankUpInit records correct
	/// positions.
	/// </summary>
	void RankUpResume()
	{
		m_RankUpTitle.transform.position = m_RankUpTitleStartPos ;
		m_RankUpMenu.transform.position = m_RankUpMenuStartPos ;
		m_RankUpTitle.SetActive( false ) ;
		m_RankUpMenu.SetActive( false ) ;
	}
	
	/// <summary>
	/// 打開升級畫面
	/// </summary>
	public void RankUpOpen()
	{
		// Scene, layout and data are set before the slide-in starts.
		m_NowScene = Scene.RANKUP ;
		RankUpInit() ;
		SetData() ;
		
		StartCoroutine( RankUpOpenEffect() ) ;
	}
	
	/// <summary>
	/// Fills the before/after comparison for m_NowSelectHero, chooses the material slots and cost,
	/// then updates the enter button. The material ids collected here are what RankUp sends.
	/// </summary>
	void SetData()
	{
		if ( ( m_NowSelectHero != null ) && ( m_NowSelectHero.HeroData != null ) )
		{
			m_BeforeHP.text = string.Format( _GAMEDATA_< uint , _STRINGDATA_ >.GetData(440).pString , m_NowSelectHero.Attr.nMaxHP ) ;
			m_BeforeATK.text = string.Format( _GAMEDATA_< uint , _STRINGDATA_ >.GetData(441).pString , m_NowSelectHero.Attr.nATK ) ;
			m_BeforeWIS.text = string.Format( _GAMEDATA_< uint , _STRINGDATA_ >.GetData(442).pString , m_NowSelectHero.Attr.nResume ) ;
			m_BeforeSkillLV.text = _GAMEDATA_< uint , _STRINGDATA_ >.GetData(487).pString + "LV." + m_NowSelectHero.MagicData.cLevel.ToString() ;
			m_BeforeRank.text = m_NowSelectHero.rank.ToString() ;
			// Shows "LV MAX" once the level reaches the hero's level limit.
			m_BeforeLV.text = ( m_NowSelectHero.level < m_NowSelectHero.GetLevelLimit() ) ? ( "LV." + m_NowSelectHero.level.ToString() ) : "LV MAX" ;

			m_BeforeType.atlas = ( GData.dataLoadManager.LoadObject( "Atlas/atlas2" ) as GameObject ).GetComponent<UIAtlas>() ;
			m_BeforeType.spriteName = _HERODATA_.GetHeroType( m_NowSelectHero.type );
			m_BeforeType.MakePixelPerfect() ;

			m_BeforeElement.atlas = ( GData.dataLoadManager.LoadObject( "Atlas/atlas2" ) as GameObject ).GetComponent<UIAtlas>() ;
			m_BeforeElement.spriteName = _HERODATA_.GetHeroElement( m_NowSelectHero.element ) ;
			m_BeforeElement.MakePixelPerfect() ;
		
			string HeroAtlas1 = m_NowSelectHero.HeroData.pAtlas ;
			string HeroSprite1 = m_NowSelectHero.HeroData.pSprite ;
			// A colour variant for this hero, element and rank, when one exists, replaces the
			// default atlas and sprite.
			_COLORDATA_ HeroColor1 = _COLORDATA_.Range( m_NowSelectHero.heroID, ( uint )m_NowSelectHero.element , m_NowSelectHero.rank );
			if ( HeroColor1 != null )
			{
				HeroAtlas1 = HeroColor1.pAtlas ;
				HeroSprite1 = HeroColor1.pSprite ;
			}

			m_BeforeHeroSD.atlas = ( GData.dataLoadManager.LoadObject( HeroAtlas1 ) as GameObject ).GetComponent<UIAtlas>() ;
			m_BeforeHeroSDAnime.namePrefix = HeroSprite1 + "fight" ;
			// A scale of 0 leaves the portrait parent's current scale unchanged.
			if ( m_NowSelectHero.HeroData.fScale != 0.0f )
			{
				m_BeforeHeroSD.gameObject.transform.parent.localScale = new Vector3( m_NowSelectHero.HeroData.fScale , m_NowSelectHero.HeroData.fScale , 1.0f ) ;
			}
			// The previous aura instance is destroyed before a new one is loaded, so repeated
			// calls do not stack effects.
			if ( m_BeforePar != null )
			{
				Destroy( m_BeforePar ) ;
			}
			// The before aura appears only above rank 4.
			if ( m_NowSelectHero.rank > 4 )
			{
				// The rank is capped at 6 for the effect id; for example rank 8 with element 0
				// gives 490 + 3 = 493.
				int ParLv = ( m_NowSelectHero.rank > 6 ) ? 6 : m_NowSelectHero.rank ;
				// For rank 5 and element 2 the id is 490 + 2 + 20 = 512, loaded as
				// "Data/par0512/par0512"; ToString("0000") pads the id to four digits.
				int ParID = 490 + ( ParLv - 3 ) + (int)m_NowSelectHero.element * MAX_FOOD_LIMIT;
				m_BeforePar = GData.dataLoadManager.LoadObject( "Data/par" + ParID.ToString("0000") + "/par" + ParID.ToString("0000")) ;
				if (m_BeforePar != null)
				{
					m_BeforePar = Instantiate(m_BeforePar) as GameObject;
					m_BeforePar.transform.parent = m_BeforeHeroSD.transform.parent;
					NGUITools.SetLayer( m_BeforePar , m_BeforeHeroSD.transform.parent.gameObject.layer );
					m_BeforePar.transform.localPosition = Vector3.zero ;

					foreach ( ParticleSystem par in m_BeforePar.GetComponentsInChildren<ParticleSystem>() )
					{
						par.gameObject.AddComponent<ParticleScaler>() ;
					}
				}
			}
		}
		
		// The after column and materials are shown only while the hero can still rank up; at max
		// rank the else branch hides them and zeroes the cost.
		if ( m_NowSelectHero.rank < m_NowSelectHero.HeroData.cMaxRank )
		{
			m_After.SetActive( true ) ;
				
			if ( m_NowSelectHero != null && m_NowSelectHero.HeroData != null)
			{
				// After stats come from GetAttr with rank + 1 at the current level and element,
				// wrapped in NGUI colour tags so the new value shows green.
				m_AfterHP.text = string.Format( _GAMEDATA_< uint , _STRINGDATA_ >.GetData(440).pString , "[00FF00]" + DB_HERO_DATA.GetAttr( m_NowSelectHero.HeroData , ( int )m_NowSelectHero.level , ( byte )( m_NowSelectHero.rank + 1 ) /*升級進位後的階級*/ , m_NowSelectHero.element ).nMaxHP + "[-]" ) ;
				m_AfterATK.text = string.Format( _GAMEDATA_< uint , _STRINGDATA_ >.GetData(441).pString , "[00FF00]" + DB_HERO_DATA.GetAttr( m_NowSelectHero.HeroData , ( int )m_NowSelectHero.level , ( byte )( m_NowSelectHero.rank + 1 ) /*升級進位後的階級*/ , m_NowSelectHero.element ).nATK + "[-]" ) ;
				m_AfterWIS.text = string.Format( _GAMEDATA_< uint , _STRINGDATA_ >.GetData(442).pString , "[00FF00]" + DB_HERO_DATA.GetAttr( m_NowSelectHero.HeroData , ( int )m_NowSelectHero.level , ( byte )( m_NowSelectHero.rank + 1 ) /*升級進位後的階級*/ , m_NowSelectHero.element ).nResume + "[-]" ) ;
				m_AfterSkillLV.text = _GAMEDATA_< uint , _STRINGDATA_ >.GetData(487).pString + "LV." + m_NowSelectHero.MagicData.cLevel.ToString() ;
				m_AfterRank.text = ( m_NowSelectHero.rank + 1 ).ToString() ;
				m_AfterLV.text = "LV." + m_NowSelectHero.level.ToString() ;

				m_AfterType.atlas = ( GData.dataLoadManager.LoadObject( "Atlas/atlas2" ) as GameObject ).GetComponent<UIAtlas>() ;
				m_AfterType.spriteName = _HERODATA_.GetHeroType( m_NowSelectHero.type );
				m_AfterType.MakePixelPerfect() ;

				m_AfterElement.atlas = ( GData.dataLoadManager.LoadObject( "Atlas/atlas2" ) as GameObject ).GetComponent<UIAtlas>() ;
				m_AfterElement.spriteName = _HERODATA_.GetHeroElement( m_NowSelectHero.element );
				m_AfterElement.MakePixelPerfect() ;
			
				string HeroAtlas2 = m_NowSelectHero.HeroData.pAtlas ;
				string HeroSprite2 = m_NowSelectHero.HeroData.pSprite ;
				// The colour variant lookup uses the next rank, so the after portrait can differ
				// from the before one.
				_COLORDATA_ HeroColor2 = _COLORDATA_.Range( m_NowSelectHero.heroID, ( uint )m_NowSelectHero.element , (byte)(m_NowSelectHero.rank+1) );
				if ( HeroColor2 != null )
				{
					HeroAtlas2 = HeroColor2.pAtlas ;
					HeroSprite2 = HeroColor2.pSprite ;
				}

				m_AfterHeroSD.atlas = ( GData.dataLoadManager.LoadObject( HeroAtlas2 ) as GameObject ).GetComponent<UIAtlas>() ;
				m_AfterHeroSDAnime.namePrefix = HeroSprite2 + "fight" ;
				if ( m_NowSelectHero.HeroData.fScale != 0.0f )
				{
					m_AfterHeroSD.gameObject.transform.parent.localScale = new Vector3( m_NowSelectHero.HeroData.fScale , m_NowSelectHero.HeroData.fScale , 1.0f ) ;
				}
				if ( m_AfterPar != null )
				{
					Destroy( m_AfterPar ) ;
				}
				// The after aura starts at a next rank of 4, one below the before threshold. With
				// next rank 4 and element 1 the id is 490 + 1 + 10 = 501.
				if ( ( m_NowSelectHero.rank + 1 ) >= 4 )
				{
					int ParLv = ( m_NowSelectHero.rank + 1 > 6 ) ? 6 : ( m_NowSelectHero.rank + 1 ) ;
					int ParID = 490 + ( ( m_NowSelectHero.rank + 1 ) - 3 ) + (int)m_NowSelectHero.element*MAX_FOOD_LIMIT;
					m_AfterPar = GData.dataLoadManager.LoadObject( "Data/par" + ParID.ToString("0000") + "/par" + ParID.ToString("0000")) ;
					if (m_AfterPar != null)
					{
						m_AfterPar = Instantiate(m_AfterPar) as GameObject;
						m_AfterPar.transform.parent = m_AfterHeroSD.transform.parent ;
						NGUITools.SetLayer( m_AfterPar , m_AfterHeroSD.transform.parent.gameObject.layer );
						m_AfterPar.transform.localPosition = Vector3.zero ;
						
						foreach ( ParticleSystem par in m_AfterPar.GetComponentsInChildren<ParticleSystem>() )
						{
							par.gameObject.AddComponent<ParticleScaler>() ;
						}
					}
				}
				
				// The cost is read from the hero and shown through a format string.
				m_NeedMoney = m_NowSelectHero.GetRankUpNeedMoney() ;
				m_NeedMoneyLabel.text = string.Format( _GAMEDATA_<uint , _STRINGDATA_>.GetData(448).pString, m_NeedMoney) ;
			
			}
						
			// At the rank equal to GetUseFeelingToRankUpNum the materials are replaced by a single
			// feeling requirement (else branch).
			if ( m_NowSelectHero.rank != _PRICEDATA_.GetUseFeelingToRankUpNum() )
			{
				int i = 0 ;
				List<uint> Items = m_NowSelectHero.GetRankUpItemMaterial() ;
				// Both lists are rebuilt from scratch, so nothing from an earlier hero is sent.
				m_MaterialItems.Clear() ;
				m_MaterialHeros.Clear() ;
				// i counts slots used and j walks the item list. Items fill slots from 0, and item
				// entries past the last slot are dropped.
				for ( int j = 0 ; ( j < Items.Count ) && ( i < m_Materials.Length ) ; ++i , ++j )
				{
					m_Materials[ i ].gameObject.SetActive( true ) ;
					// Type 1 marks an item slot. The slot gets the ids chosen so far, and a
					// returned 0 adds nothing to the request.
					long ItemID = m_Materials[i].SetData( Items[ j ] , 1 , m_MaterialItems ) ;
					if ( ItemID != 0 )
					{
						m_MaterialItems.Add( ItemID ) ;
					}
				}
			
				// 5 is the slot count, the same as m_Materials.Length. Hero materials (type 2)
				// continue in the slots after the items.
				if ( i < 5 )
				{
					List<uint> Heros = m_NowSelectHero.GetRankUpHeroMaterial() ;
					for ( int j = 0 ; ( j < Heros.Count ) && ( i < m_Materials.Length ) ; ++i , ++j )
					{
						m_Materials[ i ].gameObject.SetActive( true ) ;
						long HeroID = m_Materials[ i ].SetData( Heros[ j ] , 2 , m_MaterialHeros ) ;
						if ( HeroID != 0 ) //設定這個已經算進去
						{
							m_MaterialHeros.Add( HeroID ) ;
						}
						
					}
				}
				
				// Unused slots are hidden. With 2 items and 1 hero, slots 0–2 are shown and slots
				// 3 and 4 are hidden. The shown slots always form a prefix starting at 0, which
				// RankUpEffect relies on.
				if ( i < 5 )
				{
					for ( int j = i ; j < m_Materials.Length ; ++j )
					{
						m_Materials[ j ].gameObject.SetActive( false ) ;
					}
				}
			}
			else
			{
				// Feeling stage: one type 3 slot, with the hero's feeling value from the hero book
				// put in m_MaterialHeros.
				int i = 0 ;
				m_MaterialItems.Clear() ;
				m_MaterialHeros.Clear() ;
				// If the hero has no book entry, a log line is written and a default entry is
				// used, so a value is still added.
				DB_HEROBOOK_DATA heroData = new DB_HEROBOOK_DATA() ;
				if( GData.PlayerParams.m_HeroBookList.TryGetValue( m_NowSelectHero.heroID , out heroData ) == false )
				{
					Debug.Log( "herobook error" );
					heroData = new DB_HEROBOOK_DATA() ;
				}
				m_MaterialHeros.Add( heroData.feeling ) ;
				m_Materials[ i ].gameObject.SetActive( true ) ;
				m_Materials[ i ].SetData( 0 , 3 , m_MaterialHeros ) ;
				++i;
				
				if ( i < 5 )
				{
					for ( int j = i ; j < m_Materials.Length ; ++j )
					{
						m_Materials[ j ].gameObject.SetActive( false ) ;
					}
				}
			}
			
			
		}
		else
		{
			// Max rank: nothing to pay and nothing to show in the after column or the material
			// slots.
			m_NeedMoney = 0 ;
			m_NeedMoneyLabel.text = string.Format( _GAMEDATA_<uint , _STRINGDATA_>.GetData(448).pString, m_NeedMoney) ;
			m_After.SetActive( false ) ;
			foreach ( MaterialSet go in m_Materials )
			{
				go.gameObject.SetActive( false ) ;
			}
		}
		
		// Run in every case, so the enter button matches the state just built.
		SetEnterSprite() ;
	}
	
	/// <summary>
	/// Enables the enter button only when no visible material slot shows its mark and the hero is
	/// below max rank; otherwise the button is grayed and its collider disabled.
	/// </summary>
	void SetEnterSprite()
	{
		bool IsEnter = true ;
		foreach ( MaterialSet Material in m_Materials )
		{
			if ( Material.gameObject.activeSelf && Material.m_Mark.activeSelf )
			{
				IsEnter = false ;
			}
		}
		
		// On the enabled path, the sprite goes back to its atlas material, undoing an earlier
		// gray.
		if ( IsEnter && ( m_NowSelectHero.rank < m_NowSelectHero.HeroData.cMaxRank ) )
		{
			m_EnterBoxCollider.enabled = true ;
			m_EnterSprite.material = m_EnterSprite.atlas.spriteMaterial ;
		}
		else
		{
			// The gray copy is made once from the current material and then reused.
			if ( m_GrayMat == null )
			{
				m_GrayMat = new Material( m_EnterSprite.material ) ;
				m_GrayMat.shader = Shader.Find( "TELRELIN/GuiGray" ) ;
			}
			m_EnterBoxCollider.enabled = false ;
			m_EnterSprite.material = m_GrayMat ;
		}
	}
	/// <summary>
	/// Finds where the detailed material item drops: item → monster points → dungeon ids. If at
	/// least one dungeon is reachable for the player, the item-location window opens; otherwise a
	/// message is shown.
	/// </summary>
	public void FindItemIsWhere()
	{
        // m_DetailItem is set only for item materials in DetailShow, so hero materials end here.
        if (m_DetailItem == null)
        {
            return ;
		}
		List<uint> FindIDList = new List<uint>();//dungeon id
		
		List<uint> PointList;
		// An item with no point group has no known source, and nothing is shown.
		if (!_MONSTERDATA_.g_ItemGroup.TryGetValue(m_DetailItem.id, out PointList))
            return ;
        foreach (uint pointID in PointList)
        {
			List<uint> DunList;
			if ( !_POINTDATA_.g_MonsterIndex.TryGetValue(pointID, out DunList)) 
				continue;
            foreach (uint ds in DunList)
            {
                if (FindIDList.Contains(ds) == false)
                    FindIDList.Add(ds);//塞入順序要與副本遍歷相同
			}
		}
		
		// The message uses string table entry 2537, the same one shown when every dungeon is
		// filtered out.
		if ( FindIDList.Count == 0 )
		{
			CommonAskWnd.CreateCommonAskWnd( string.Empty , _GAMEDATA_< uint , _STRINGDATA_ >.GetData(2537).pString,null,null );
			return ;
        
        }
        else
        {
			// index counts reachable dungeons. It only decides whether the window opens; the full
			// FindIDList is still passed to it.
			int index=0;
			foreach( uint dID in FindIDList )
			{
				_POINTDATA_ pointData = _GAMEDATA_ < uint , _POINTDATA_ >.GetData(dID);
				if(pointData == null)
					continue;
				
				_VESTIGESDATA_ vestigesData = _GAMEDATA_ < uint , _VESTIGESDATA_ >.GetData(pointData.uGroup);
				if(vestigesData == null)
					continue;
				// Vestige ids are grouped by range: 101–1000 → 101, 1001–10000 → 1001, 10001 and
				// up → 11. Ids under 101 stay 0, match no case, and are counted.
				uint vestigesGroup = 0;
				if(vestigesData.id>= 101 && vestigesData.id <=1000)
					vestigesGroup = 101;
				else if (vestigesData.id>= 1001 && vestigesData.id <=10000)
					vestigesGroup = 1001;
				else if (vestigesData.id>= 10001)
					vestigesGroup = 11;
				
				switch(vestigesGroup)
				{
				// Skips points past the player's progress in the first dungeon map; a uOpen of 0
				// means no limit applies.
				case 101:// 遺跡遍歷，存在尚未未開的關卡
					_POINTDATA_ cMapData = _GAMEDATA_ < uint , _POINTDATA_ >.GetData(GData.PlayerParams.m_Map[(uint)MAP.DUNGEON_FIRST]);
					if( cMapData.uOpen!= 0 && pointData.id>cMapData.uOpen)
						continue;	
					break;
				// Counted only if some active VESTIGE_PICK activity with a target in 1001–10000
				// names this vestige, and the player has a map entry for its group whose progress
				// reaches this point.
				case 1001:
					bool found1001 = false;
					
					// The continue statements inside this loop move to the next activity; the
					// check after it skips the dungeon.
					foreach( DB_ACTIVITY_DATA activityData in GData.PlayerParams.m_Activities )
					{
						if( activityData.type != (byte)ACTIVITY.VESTIGE_PICK || !activityData.IsActive( GData.ServerTime ) )
							continue;
						
						if( activityData.target<1001 || activityData.target>=10001 )
							continue;
						
						_VESTIGESDATA_ aVestigesData = _GAMEDATA_ < uint , _VESTIGESDATA_ >.GetData(activityData.target);
						if( aVestigesData != null && aVestigesData.id == vestigesData.id )
						{
							if(!GData.PlayerParams.m_Map.ContainsKey( aVestigesData.uGroup))
								continue;
							
							_POINTDATA_ aMapData = _GAMEDATA_ < uint , _POINTDATA_ >.GetData(GData.PlayerParams.m_Map[aVestigesData.uGroup]);
							if( aMapData != null && aMapData.uOpen!=0 && pointData.id>aMapData.uOpen )
								continue;
							
							found1001 = true;
						}else{
							continue;
						}
					}
					
					if( !found1001 )
						continue;
					
					break;
				// Counted only if the player has a map entry keyed by the vestige id.
				case 11:
					if(!GData.PlayerParams.m_Map.ContainsKey( vestigesData.id))
						continue;
					
					break;
				}
				index++;
			}
			
			if( index == 0 ){
				//洗掉了所有的關卡
				CommonAskWnd.CreateCommonAskWnd( string.Empty , _GAMEDATA_< uint , _STRINGDATA_ >.GetData(2537).pString,null,null );
				return ;
			}

			// The location window is created as a sibling of this window and placed at z -50 to
			// sit in front.
			GameObject TmpVestigesItemTest = (GameObject)Instantiate(Resources.Load("THSGUIEx/VestigesWnd/VES_ITEMTEST"));
			TmpVestigesItemTest.transform.parent = this.transform.parent;
			TmpVestigesItemTest.transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f);
			
			VestigesItemTest conV = null;
			conV = TmpVestigesItemTest.GetComponent<VestigesItemTest>();
			conV.SetData( FindIDList.ToArray());
			conV.Open();
			m_VestigesItemTest = conV;
			
			// The material detail panel is closed after the location window opens, and the scene
			// returns to RANKUP.
			DetailClose();
			
			
        }
	}
	
	/// <summary>
	/// Shows a material's icon, name and description. Type 1 reads item data; any other type reads
	/// hero data by the same id.
	/// </summary>
	void DetailShow( uint MaterialID , byte Type )
	{
		// Cleared first so FindItemIsWhere cannot act on a previous item when a hero is shown.
		m_DetailItem = null;
		if ( Type == 1 )
		{
			_ITEMDATA_ Item = _GAMEDATA_ < uint , _ITEMDATA_ >.GetData( MaterialID ) ;
			m_DetailIcon.atlas = ( GData.dataLoadManager.LoadObject( Item.pAtlas ) as GameObject ).GetComponent<UIAtlas>() ;
			m_DetailIcon.spriteName = Item.pSprite ;
			m_DetailIcon.MakePixelPerfect() ;
			m_DetailName.text = Item.pName ;
			m_DetailExplain.text = Item.pComment ;
			m_DetailItem = Item;
		}
		else
		{
			_HERODATA_ Hero = _GAMEDATA_ < uint , _HERODATA_ >.GetData( MaterialID ) ;
			m_DetailIcon.atlas = ( GData.dataLoadManager.LoadObject( Hero.pAtlas ) as GameObject ).GetComponent<UIAtlas>() ;
			m_DetailIcon.spriteName = Hero.pSprite ;
			m_DetailIcon.MakePixelPerfect() ;
			m_DetailName.text = Hero.pName ;
			m_DetailExplain.text = Hero.pComment ;
		}
		
		// Uses the shared DETAIL scene; TouchBack closes this panel through DetailClose because
		// the hero detail overlay is not active.
		m_NowScene = Scene.DETAIL ;
		m_Detail.SetActive( true ) ;
	}
	
	void DetailClose()
	{
		m_Detail.SetActive( false ) ;
		m_NowScene = Scene.RANKUP ;
	}

	/// <summary>
	/// Sends the rank-up request when the player can pay. The lock stays set until RankUpEffect
	/// finishes, or until IsCancel runs on the shortage message.
	/// </summary>
	void RankUp()
	{		
		if ( m_MenuLock )
		{
			return ;
		}
		
		m_MenuLock = true ;
		if ( GData.PlayerParams.m_lMoney >= m_NeedMoney )
		{
			C2M_RankUpHero RankUp = new C2M_RankUpHero() ;
			RankUp.Eater = m_NowSelectHero.uniqID ;
			RankUp.MaterialItems = m_MaterialItems.ToArray() ;
			RankUp.MaterialHeros = m_MaterialHeros.ToArray() ;
			// The packet carries the hero's unique id and the material ids collected by SetData.
			NetworkTask.PostPacket( RankUp , this ) ;
		}
		else
		{
			// Not enough money: a message from entry 451 is shown with IsCancel on both buttons,
			// so either button unlocks and returns to RANKUP.
			m_NowScene = Scene.TIP ;
			CommonAskWnd.CreateCommonAskWnd( string.Empty , _GAMEDATA_<uint , _STRINGDATA_>.GetData( 451 ).pString, new CommonAskWnd.Func( IsCancel ), new CommonAskWnd.Func( IsCancel ) ) ;
		}
	}

	/// <summary>
	/// Material ids for the request, rebuilt by SetData. In the feeling stage m_MaterialHeros holds
	/// the feeling value instead of hero ids.
	/// </summary>
	List<long> m_MaterialHeros = new List<long>();
	List<long> m_MaterialItems = new List<long>();
	
	/// <summary>
	/// Handles the server's reply. It bumps the Count of the RECRUIT record found, or fills a new
	/// record, stamps it with server ticks, sets the new-award icon, then plays the effect with the
	/// updated hero.
	/// </summary>
	public void RankUpResponse( DB_HERO_DATA Hero )
	{
		DB_AWARD_RECORD Record = new DB_AWARD_RECORD() ;
		if( GData.PlayerParams.m_AwardRecords.TryGetValue( ( byte )ACTIVITY.RECRUIT , out Record ) )
		{
			++Record.Count ;
			Record.UpdateTime = GData.ServerTime.Ticks ;
		}
		else
		{
			Record = new DB_AWARD_RECORD();
			Record.AwardType = ( byte )ACTIVITY.RECRUIT ;
			Record.Count = 1 ;
			Record.UpdateTime = GData.ServerTime.Ticks ;
		}
		
		m_HeroWndControl.m_MainScreenControll.SetNewAwardIcon() ;
		StartCoroutine( RankUpEffect( Hero ) ) ;
	}

	/// <summary>
	/// Answer for both buttons of the money message; returns true to the ask window.
	/// </summary>
	bool IsCancel()
	{
		m_NowScene = Scene.RANKUP ;
		m_MenuLock = false ;
		
		return true;
	}

	/// <summary>
	/// Same slide-in as OpenEffect for the rank-up title and menu.
	/// </summary>
	IEnumerator RankUpOpenEffect()
	{
		Vector3 TitleMoveDis = new Vector3(- 750.0f, 0.0f, 0.0f) ;
		Vector3 MenuMoveDis = new Vector3(750.0f, 0.0f, 0.0f) ;
		float StartTime = Time.time ;
		for ( ; Time.time - StartTime < m_MoveSpeed ; )
		{
			float Factor = ( Time.time - StartTime ) / m_MoveSpeed ;
			m_RankUpTitle.transform.position = m_RankUpTitleStartPos + TitleMoveDis * ( 1.0f - Factor ) ;
			m_RankUpMenu.transform.position = m_RankUpMenuStartPos + MenuMoveDis * ( 1.0f - Factor ) ;
			yield return new WaitForEndOfFrame() ;	
		}
		
		m_RankUpTitle.transform.position = m_RankUpTitleStartPos ;
		m_RankUpMenu.transform.position = m_RankUpMenuStartPos ;
		yield break ;
	}

	/// <summary>
	/// Slides the rank-up widgets out. Back returns to the card list through Open, which reloads
	/// it; other names load that window and destroy the hero window.
	/// </summary>
	IEnumerator RankUpLeaveEffect( string pNextWnd )
	{
		Vector3 TitleMoveDis = new Vector3(- 750.0f, 0.0f, 0.0f) ;
		Vector3 MenuMoveDis = new Vector3(750.0f, 0.0f, 0.0f) ;
		float StartTime = Time.time ;
		for ( ; Time.time - StartTime < m_MoveSpeed ; )
		{
			float fFactor = ( Time.time - StartTime ) / m_MoveSpeed ;
			m_RankUpTitle.transform.position = m_RankUpTitleStartPos + TitleMoveDis * fFactor ;
			m_RankUpMenu.transform.position = m_RankUpMenuStartPos + MenuMoveDis * fFactor ;
			yield return new WaitForEndOfFrame() ;	
		}
		
		m_RankUpTitle.transform.position = m_RankUpTitleStartPos + TitleMoveDis ;
		m_RankUpMenu.transform.position = m_RankUpMenuStartPos + MenuMoveDis ;
		RankUpResume() ;
		
		// Unlocked before Open or the next window runs, since Open starts its own transition.
		m_MenuLock = false ;
		
		switch ( pNextWnd )
		{
		case "Back" :
			Open() ;
			break ;
		default :
			m_HeroWndControl.m_MainScreenControll.LoadNextWnd( pNextWnd ) ;
			Destroy( m_HeroWndControl.gameObject ) ;

			break ;
		}
	}
	
	/// <summary>
	/// 1 while RankUpEffect plays normally; JumpStep sets 2 to skip the remaining stages.
	/// </summary>
	int m_Step = 0 ;
	/// <summary>
	/// Handler for the skip collider, which is enabled only while the effect runs.
	/// </summary>
	void JumpStep()
	{
		m_Step = 2 ;
	}

	/// <summary>
	/// Plays the rank-up animation in timed stages, each checking m_Step so a skip falls straight
	/// through. Particles gather from the material slots, a burst plays on the before portrait, a
	/// trail travels to the after portrait, and then a finish plays there. At the end, the panel
	/// and list are rebuilt with the new hero and the lock is released.
	/// </summary>
	IEnumerator RankUpEffect( DB_HERO_DATA Hero )
	{
		m_Step = 1 ;
		// The collider is enabled so a tap can call JumpStep during the effect.
		m_JumpBoxCollider.enabled = true ;
		List<ParticleEmitter> Particles = new List<ParticleEmitter>() ;
		foreach ( MaterialSet Materialset in m_Materials )
		{
			if ( Materialset.gameObject.activeSelf )
			{
				// One particle per visible slot. Because visible slots are a prefix from 0,
				// Particles[i] belongs to m_Materials[i] in the lerp below.
				ParticleEmitter particle = ( Instantiate( GData.dataLoadManager.LoadObject( "Data/par0175/par0175" ) ) as GameObject ).GetComponent<ParticleEmitter>();
				particle.gameObject.AddComponent<ParticleScaler>();
				particle.gameObject.transform.parent = Materialset.gameObject.transform.parent;
				particle.gameObject.layer = Materialset.gameObject.transform.parent.gameObject.layer;
				particle.gameObject.transform.position = new Vector3( Materialset.gameObject.transform.position.x , Materialset.gameObject.transform.position.y , -50.0f );
				Particles.Add( particle ) ;
			}			
		}
		
		float StartTime = Time.time ;
		float MoveTime = 0.2f ;
		// 0.2 s pause; a skip exits early.
		while ( ( Time.time - StartTime < MoveTime ) && ( m_Step == 1 ) )
		{
			yield return null;
		}
		
		if ( m_Step == 1 )
		{
			AudioClip clip = GData.dataLoadManager.LoadAsAudioClip( "Data/snd017" ) ;
			if ( clip != null )
			{
				NGUITools.PlaySound( clip ) ;
			}
		}
		
		StartTime = Time.time ;
		MoveTime = 0.3f ;
		while ( ( Time.time - StartTime < MoveTime ) && ( m_Step == 1 ) )
		{
			for ( int i = 0 ; i < Particles.Count ; ++i )
			{
				// Over 0.3 s each particle moves from its slot to the before portrait at z -50;
				// the lerp factor runs 0→1 with elapsed time.
				Particles[ i ].gameObject.transform.position = Vector3.Lerp( new Vector3( m_Materials[ i ].gameObject.transform.position.x , m_Materials[ i ].gameObject.transform.position.y , -50.0f) , new Vector3( m_BeforeHeroSD.gameObject.transform.position.x , m_BeforeHeroSD.gameObject.transform.position.y , -50.0f ) , ( Time.time - StartTime ) / MoveTime ) ;
			}
			yield return null;
		}
		
		// Emission stops and autodestruct lets the particles clear themselves; this runs whether
		// skipped or not.
		foreach ( ParticleEmitter particle in Particles )
		{
			ParticleAnimator parAnime = particle.gameObject.GetComponent<ParticleAnimator>();
			parAnime.autodestruct = true ;
			particle.emit = false ;
		}
		Particles.Clear() ;
		
		GameObject par1 = null ;
		if ( m_Step == 1 )
		{
			AudioClip clip = GData.dataLoadManager.LoadAsAudioClip( "Data/snd021" ) ;
			if ( clip != null )
			{
				NGUITools.PlaySound( clip ) ;
			}
			par1 = Instantiate( GData.dataLoadManager.LoadObject( "Data/par0177/par0177" ) ) as GameObject ;
			par1.SetActive( true );
			// Children get autodestruct, so the wait below ends once they have all gone.
			for ( int i = 0 ; i < par1.transform.childCount ; ++i )
			{
				ParticleAnimator SubPar = par1.transform.GetChild( i ).gameObject.GetComponent<ParticleAnimator>();
				SubPar.autodestruct = true ;
				par1.transform.GetChild( i ).gameObject.AddComponent<ParticleScaler>();
			}
			par1.transform.parent = m_BeforeHeroSD.gameObject.transform.parent ;
			par1.layer = m_BeforeHeroSD.gameObject.transform.parent.gameObject.layer ;
			par1.transform.position = m_BeforeHeroSD.gameObject.transform.position + new Vector3( 0.0f , 50.0f , -50.0f ) ;
		}

		// Waits until every child of the burst has destroyed itself, or until a skip.
		while ( ( m_Step == 1 ) && ( par1 != null ) && ( par1.transform.childCount > 0 ) )
		{
			yield return null ;
		}
		
		if ( par1 != null )
		{
			Destroy( par1 ) ; 
		}
		
		// A second trail goes from the before portrait to the after portrait over 0.3 s, both 50
		// units above the portrait.
		ParticleEmitter par2 = null ;
		if ( m_Step == 1 )
		{
			par2 = ( Instantiate( GData.dataLoadManager.LoadObject( "Data/par0175/par0175" ) ) as GameObject ).GetComponent<ParticleEmitter>();
			par2.gameObject.AddComponent<ParticleScaler>();
			par2.gameObject.transform.parent = m_BeforeHeroSD.gameObject.transform.parent;
			par2.gameObject.layer = m_BeforeHeroSD.gameObject.transform.parent.gameObject.layer;
			par2.gameObject.transform.position = new Vector3( m_BeforeHeroSD.gameObject.transform.position.x , m_BeforeHeroSD.gameObject.transform.position.y + 50.0f , -50.0f );
		}
		
		if ( m_Step == 1 )
		{
			AudioClip clip = GData.dataLoadManager.LoadAsAudioClip( "Data/snd031" ) ;
			if ( clip != null )
			{
				NGUITools.PlaySound( clip ) ;
			}
		}
		
		StartTime = Time.time ;
		MoveTime = 0.3f ;
		// The loop body uses par2, which is created only while m_Step is 1, the same condition
		// this loop tests.
		while ( ( Time.time - StartTime < MoveTime ) && ( m_Step == 1 ) )
		{
			par2.gameObject.transform.position = Vector3.Lerp( new Vector3( m_BeforeHeroSD.gameObject.transform.position.x , m_BeforeHeroSD.gameObject.transform.position.y + 50.0f , -50.0f ) , new Vector3( m_AfterHeroSD.gameObject.transform.position.x , m_AfterHeroSD.gameObject.transform.position.y + 50.0f , -50.0f ) , ( Time.time - StartTime ) / MoveTime ) ;
			yield return null ;
		}
		
		if ( par2 != null )
		{
			ParticleAnimator parAnime2 = par2.gameObject.GetComponent<ParticleAnimator>();
			parAnime2.autodestruct = true ;
			par2.emit = false ;
		}
	
		// On skip the trail is destroyed at once instead of fading out.
		if ( ( par2 != null ) && ( m_Step != 1 ) )
		{
			Destroy( par2.gameObject ) ;
			par2 = null ;
		}
		
		if ( m_Step == 1 )
		{
			AudioClip clip = GData.dataLoadManager.LoadAsAudioClip( "Data/snd028" ) ;
			if ( clip != null )
			{
				NGUITools.PlaySound( clip ) ;
			}
		}
		
		ParticleEmitter par3 = null ;
		if ( m_Step == 1 )
		{
			par3 = ( Instantiate( GData.dataLoadManager.LoadObject( "Data/par0170/par0170" ) ) as GameObject ).GetComponent<ParticleEmitter>();
			par3.gameObject.AddComponent<ParticleScaler>();
			par3.gameObject.transform.parent = m_AfterHeroSD.gameObject.transform.parent;
			par3.gameObject.layer = m_AfterHeroSD.gameObject.transform.parent.gameObject.layer;
			par3.gameObject.transform.position = m_AfterHeroSD.gameObject.transform.position + new Vector3( 0.0f , 0.0f , -50.0f);
		}
		
		ParticleEmitter par4 = null ;
		if ( m_Step == 1 )
		{
			par4 = ( Instantiate( GData.dataLoadManager.LoadObject( "Data/par0171/par0171" ) ) as GameObject ).GetComponent<ParticleEmitter>();
			par4.gameObject.AddComponent<ParticleScaler>();
			par4.gameObject.transform.parent = m_AfterHeroSD.gameObject.transform.parent;
			par4.gameObject.layer = m_AfterHeroSD.gameObject.transform.parent.gameObject.layer;
			par4.gameObject.transform.position = m_AfterHeroSD.gameObject.transform.position + new Vector3( 0.0f , 0.0f , -50.0f);
		}
		
		// The finish effects play for 1 s on the after portrait; then they fade with autodestruct,
		// or are destroyed at once after a skip.
		StartTime = Time.time ;
		MoveTime = 1.0f ;
		while ( ( Time.time - StartTime < MoveTime ) && ( m_Step == 1 ) )
		{
			yield return null ;
		}
		
		if ( ( par3 != null ) && ( m_Step == 1 ) )
		{
			ParticleAnimator parAnime3 = par3.gameObject.GetComponent<ParticleAnimator>();
			parAnime3.autodestruct = true ;
			par3.emit = false ;
		}
		
		// When skipped, the finish effects are destroyed at once rather than left to fade.
		if ( ( par3 != null ) && ( m_Step != 1 ) )
		{
			Destroy( par3.gameObject ) ;
			par3 = null ;
		}
		
		if ( ( par4 != null ) && ( m_Step == 1 ) )
		{
			ParticleAnimator parAnime4 = par4.gameObject.GetComponent<ParticleAnimator>();
			parAnime4.autodestruct = true ;
			par4.emit = false ;
		}
		
		if ( ( par4 != null ) && ( m_Step != 1 ) )
		{
			Destroy( par4.gameObject ) ;
			par4 = null ;
		}
		
		// The skip collider is turned off before rebuilding, so JumpStep cannot change m_Step
		// afterwards.
		m_JumpBoxCollider.enabled= false ;
		m_NowSelectHero = Hero ;
		// The panel is refilled for the server's new hero, and the list is rebuilt with Load; the
		// lock is released only after that.
		SetData() ;
		Load() ;
		m_MenuLock = false ;
		yield break ;
	}

	#endregion
}
