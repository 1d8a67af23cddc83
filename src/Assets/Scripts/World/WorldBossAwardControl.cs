/*
 * Builds and animates a world-boss reward list screen. Open fills the grid with one row per
 * world-boss record, then slides the title and rows in from the left with staggered delays. Leave
 * and Back slide everything out in reverse before handing control to m_VestigesPointControll.
 * m_AwardList, m_AwardTitleStartPos and m_MenuLock are shared by the open and exit coroutines, and
 * m_MenuLock blocks a second exit while one is running. Clicking a hero opens a reused HeroDetail,
 * and m_NowScene then sends back presses to it. AwardGetResponse turns a reward packet into a text
 * popup and queues newly unlocked books, which AwardTipClose passes on to m_OpenPointControl.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using TELRELIN;
using TELRELIN.Tasks.Base;
using TELRELIN.GameData;
using TELRELIN.NetworkTasks;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using Oblefen.Tasks;


public class WorldBossAwardControl : MonoBehaviour
{
	/// <summary>
	/// Decides where input goes: MAIN is the reward list and DETAIL is the hero overlay opened by
	/// DetailOpen.
	/// </summary>
	public enum Scene
	{
		MAIN,
		DETAIL,
	}


    public GameObject m_AwardTitle;
    public GameObject m_AwardMenu;

	public Transform m_AwardGrid;

	public UIPanel m_AwardPanel;

	public OpenPointControl m_OpenPointControl;
	public GameObject m_AwardTip;

	public UILabel m_AwardTitleLabel;
	public UILabel m_AwardContent;

	/// <summary>
	/// Stagger between the starts of successive row slides, in seconds; Open and Leave multiply it
	/// by a row offset.
	/// </summary>
	public float m_fMoveTimeDelta = 0.05f;
	/// <summary>
	/// Despite the name, this is the duration in seconds of every slide, because each coroutine
	/// lerps over this time span.
	/// </summary>
	public float m_fMoveSpeed = 0.1f;

	/// <summary>
	/// Takes over when the list exits: it is reopened on "Back", or else asked to switch to the
	/// named window.
	/// </summary>
	[HideInInspector]
	public VestigesPointControll m_VestigesPointControll;


	HeroDetail m_HeroDetail;

	/// <summary>
	/// On-screen title position captured by Init before the title is pushed off-screen; every title
	/// slide and Resume are relative to it.
	/// </summary>
	Vector3 m_AwardTitleStartPos;
	List<GameObject> m_AwardList = new List<GameObject>();
    /// <summary>
    /// Ids of vestiges records unlocked by heroes new to the hero book in the last reward, kept
    /// free of duplicates.
    /// </summary>
    List<uint> m_ShowNewBooks = new List<uint>();

	/// <summary>
	/// Set by Leave so repeated exit requests during the exit animation are ignored; cleared by
	/// TitleLeavel, OnTimeout and the SwitchTo methods.
	/// </summary>
	bool m_MenuLock = false;

    // -----------------------

    public Scene m_NowScene;


    //-----------------------

    public void ChangeScene(string NextWnd)
    {
        // Only the list starts an exit animation; a window change requested while the detail view
        // is open is ignored.
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave(NextWnd);
                break;
            case Scene.DETAIL:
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
            case Scene.DETAIL:
                // While the detail overlay is up, back goes to it instead of leaving the list.
                m_HeroDetail.Back();
                break;
        }
    }


    public void ChangeSceneDestory(string NextWnd)
    {
        m_VestigesPointControll.ChangeSceneDestory(NextWnd);
    }


	void Init()
	{
		// Must run before TitleOpen: it records the resting position and then shifts the title 750
		// units left so it can slide back in.
		m_AwardTitleStartPos = m_AwardTitle.transform.position;
        m_AwardTitle.transform.position += new Vector3(-750f, 0f, 0f);

		m_AwardTitle.SetActive(true);
		m_AwardMenu.SetActive(true);
	}


	void Resume()
	{
		m_AwardTitle.SetActive(false);
		m_AwardMenu.SetActive(false);

		// Rows go back to x = 0 with their y kept, so a later Open starts again from the grid
		// layout.
		foreach (GameObject obj in m_AwardList)
		{
			obj.transform.localPosition = new Vector3( 0f, obj.transform.localPosition.y, obj.transform.localPosition.z );
		}

		m_AwardTitle.transform.position = m_AwardTitleStartPos;
	}


	public void Open()
	{
        m_NowScene = Scene.MAIN;
		Init( );
		LoadAward( );

		// LoadAward placed rows at x = 0; they are pushed off-screen here, and MenuOpen slides
		// each one back to x = 0.
		foreach (GameObject obj in m_AwardList)
		{
            obj.transform.localPosition = new Vector3(-750f, obj.transform.localPosition.y, obj.transform.localPosition.z);
		}


		StartCoroutine( TitleOpen( ) );

		// Rows are 270 units apart and the clip offset goes negative as the panel scrolls, so this
		// gives the first visible row, and the end index is four rows past it. Example:
		// clipRange.y = -540 gives start 2 and end 6.
		int nStartShowIndex = (int)( m_AwardPanel.clipRange.y / -270f );
		int nEndShowIndex = (int)( m_AwardPanel.clipRange.y / -270f ) + 4;

		float fDelayTime = 0f;

		for (int i = 0; i < m_AwardList.Count; ++i)
		{
			// With a delta of 0.05, start 2 and end 6: rows 0 to 2 slide at once, rows 3 to 5 at
			// 0.05, 0.10 and 0.15, and rows 6 and up all at 0.25.
			if (i <= nStartShowIndex)
			{
				fDelayTime = m_fMoveTimeDelta * 0;
			}
			else if (i >= nEndShowIndex)
			{
				fDelayTime = m_fMoveTimeDelta * 5;
			}
			else
			{
				fDelayTime = m_fMoveTimeDelta * ( i - nStartShowIndex );
			}

			StartCoroutine( MenuOpen( i, fDelayTime ) );
		}
	}

    
	void Leave(string NextWnd)
	{
		if (m_MenuLock == true)
			return;

		m_MenuLock = true;

		// With no rows, nothing would trigger the title exit (MenuLeavel on row 0 does that), so
		// it starts directly.
		if (m_AwardList.Count > 0)
		{
			int nStartShowIndex = (int)( m_AwardPanel.clipRange.y / -270f );
			int nEndShowIndex = (int)( m_AwardPanel.clipRange.y / -270f ) + 4;

			float fDelayTime = 0f;

			// Rows leave bottom-first. Example: 8 rows, start 2, end 6, delta 0.05: rows 7 and 6
			// go at 0, rows 5 to 3 at 0.05 to 0.15, and rows 2 to 0 at 0.20. In every branch row 0
			// gets the largest delay, so its slide ends last or tied.
			for (int i = m_AwardList.Count - 1; i >= 0; --i)
			{
				if (i < nStartShowIndex && m_AwardList.Count > 4)
				{
					fDelayTime = m_fMoveTimeDelta * 4;
				}
				else if (i > nEndShowIndex && m_AwardList.Count > 4)
				{
					fDelayTime = m_fMoveTimeDelta * 0;
				}
				else if (m_AwardList.Count > 4)
				{
					fDelayTime = m_fMoveTimeDelta * ( nEndShowIndex - i );
				}
				else
				{
					fDelayTime = m_fMoveTimeDelta * ( m_AwardList.Count - 1 - i );
				}

				StartCoroutine( MenuLeavel( i, NextWnd, fDelayTime ) );
			}
		}
		else
		{
			StartCoroutine( TitleLeavel( NextWnd ) );
		}
	}


	void Back()
	{
		// "Back" is the value TitleLeavel matches to reopen m_VestigesPointControll and destroy
		// this object.
		Leave( "Back" );
	}

	


	void LoadAward()
	{
		// Destroy only takes effect later in the frame, so the index loop stays valid;
		// DetachChildren then empties the grid immediately.
		m_AwardList.Clear( );

		for (int i = 0; i < m_AwardGrid.childCount; ++i)
		{
			Destroy( m_AwardGrid.GetChild( i ).gameObject );
		}
		m_AwardGrid.DetachChildren( );


		UnityEngine.Object tAwardType = UnityEngine.Resources.Load( "THSGUIEx/VestigesWnd/WorldBossAward" );

        int nCount = 0;
		int nIndex = 0;
		// Walks the world-boss table by index until GetByIndex returns null and skips ids of 10001
		// and above. nCount, not nIndex, sets the y position, so kept rows stay contiguous: if
		// index 1 is skipped, index 2 sits at y = -270.
		while (true)
		{
            _WORLDBOSSDATA_ tData = _GAMEDATA_<uint, _WORLDBOSSDATA_>.GetByIndex( nIndex );
			if (null == tData)
				break;

            if (tData.id >= 10001)
            {
                ++nIndex;
                continue;
            }

			GameObject tObj = Instantiate( tAwardType ) as GameObject;
			WorldBossAwardSet tAwardSet = tObj.GetComponent<WorldBossAwardSet>( );
			tAwardSet.transform.parent = m_AwardGrid;
			tAwardSet.transform.localPosition = new Vector3( 0f, -270f * nCount, 0f );

            tAwardSet.SetData(tData.id);
			// Every hero slot in the row opens the detail view when clicked.
			foreach (HeroSet NowHero in tAwardSet.m_AwardHeroSet)
			{
				NowHero.m_ClickFunc = DetailOpen;
			}

			m_AwardList.Add( tObj );
			++nCount;

			++nIndex;
		}
	}


	void AwardGet()
	{
		C2M_GetWorldBossAward tC2M = new C2M_GetWorldBossAward( );

        NetworkTask.PostPacket(tC2M, this);
	}


    public void AwardGetResponse(M2C_GetWorldBossAward Protocol)
	{
		// Adds one formatted line for each positive amount, in order reputation, money, free
		// points, AP, exp, then one line per item and per hero. "\n" precedes every line but the
		// first.
		string strAwardContent = string.Empty;


		if (Protocol.Reputation > 0)
		{
            strAwardContent = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(191).pString, Protocol.Reputation);
		}
		if (Protocol.Money > 0)
		{
			if (strAwardContent == string.Empty)
			{
                strAwardContent += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(192).pString, Protocol.Money);
			}
			else
			{
                strAwardContent += "\n" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(192).pString, Protocol.Money);
			}
		}
		if (Protocol.FreePoint > 0)
		{
			if (strAwardContent == string.Empty)
			{
                strAwardContent += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(193).pString, Protocol.FreePoint);
			}
			else
			{
                strAwardContent += "\n" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(193).pString, Protocol.FreePoint);
			}
		}
		if (Protocol.AP > 0)
		{
			if (strAwardContent == string.Empty)
			{
                strAwardContent += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(194).pString, Protocol.AP);
			}
			else
			{
                strAwardContent += "\n" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(194).pString, Protocol.AP);
			}
		}
		if (Protocol.Exp > 0)
		{
			if (strAwardContent == string.Empty)
			{
                strAwardContent += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(195).pString, Protocol.Exp);
			}
			else
			{
                strAwardContent += "\n" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(195).pString, Protocol.Exp);
			}
		}
        foreach (DB_ITEM_DATA Item in Protocol.Item)
        {
            if (strAwardContent == string.Empty)
            {
                strAwardContent += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(196).pString, Item.ItemData.pName);
            }
            else
            {
                strAwardContent += "\n" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(196).pString, Item.ItemData.pName);
            }
        }

        // Cleared on each response, so only books unlocked by this reward are shown.
        m_ShowNewBooks.Clear();
        foreach (DB_HERO_DATA Hero in Protocol.Hero)
        {
            if (strAwardContent == string.Empty)
            {
                strAwardContent += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(196).pString, Hero.HeroData.pName);
            }
            else
            {
                strAwardContent += "\n" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(196).pString, Hero.HeroData.pName);
            }

            // Only heroes not yet in the hero book are added to it; for each of them, every
            // GetBook entry whose uOpenHero lists the hero is queued once.
            if (GData.PlayerParams.m_HeroBookList.ContainsKey(Hero.heroID) == false)
            {
                GData.PlayerParams.m_HeroBookList.Add(Hero.heroID, DB_HEROBOOK_DATA.CreateHeroBook(Hero.heroID));

                List<_VESTIGESDATA_> mapList = GData.PlayerParams.GetBook();
                foreach (_VESTIGESDATA_ VesOB in mapList)
                {
                    if (Array.Exists(VesOB.uOpenHero, (uint x) => { return x == Hero.heroID; }) && m_ShowNewBooks.Contains(VesOB.id) == false)
                    {
                        m_ShowNewBooks.Add(VesOB.id);
                    }
                }
            }
        }

		m_AwardTitleLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(723).pString;
		m_AwardContent.text = strAwardContent;

		m_AwardTip.SetActive( true );
	}


	void AwardTipClose()
	{
        // If books were unlocked, the reward popup is replaced by the unlock view; otherwise it is
        // just hidden.
        if (m_ShowNewBooks.Count > 0)
        {
            m_AwardTip.SetActive(false);
            m_OpenPointControl.gameObject.SetActive(true);
            m_OpenPointControl.SetData(m_ShowNewBooks.ToArray());
        }
        else
        {
            m_AwardTip.SetActive(false);
        }
	}


    void OpenPointTipClose()
    {
        m_OpenPointControl.gameObject.SetActive(false);
    }

	bool IsOK()
	{
		return true;
	}


	bool SwitchToShop()
	{
		// Each SwitchTo method releases the menu lock before handing off to the main screen; the
		// hero variants set m_NextWnd before HeroOnClick runs.
		m_MenuLock = false;

		MainTask tMainTask = (MainTask)GData.GetTask( TaskType.MainTask );
		tMainTask.m_MainScreenControll.ShopOnClick( );

		return true;
	}


    bool SwitchToHeroSell()
    {
        m_MenuLock = false;

        MainTask tMainTask = (MainTask)GData.GetTask(TaskType.MainTask);
        tMainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROSELL;
        tMainTask.m_MainScreenControll.HeroOnClick();

        return true;
    }


    bool SwitchToItemSell()
    {
        m_MenuLock = false;

        MainTask tMainTask = (MainTask)GData.GetTask(TaskType.MainTask);
        tMainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.ITEMSELL;
        tMainTask.m_MainScreenControll.HeroOnClick();

        return true;
    }


	bool SwitchToHeroCombine()
	{
		m_MenuLock = false;

		MainTask tMainTask = (MainTask)GData.GetTask( TaskType.MainTask );
		tMainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROCOMBINE;
		tMainTask.m_MainScreenControll.HeroOnClick( );

		return true;
	}


	void DetailOpen( DB_HERO_DATA Hero, HeroSet NowHero )
	{
        // Created once from the resource, parented under this object and reused on later clicks.
        if (m_HeroDetail == null)
        {
            m_HeroDetail = (Instantiate(UnityEngine.Resources.Load("THSGUIEx/HeroWnd/HeroDetail")) as GameObject).GetComponent<HeroDetail>();
            m_HeroDetail.gameObject.transform.parent = this.gameObject.transform;
        }

        m_NowScene = Scene.DETAIL;

		// The main camera stays off while the detail is shown; DetailClose, installed as m_Close,
		// turns it back on and returns to MAIN.
		GData.m_CameraMain.gameObject.SetActive(false);
		m_HeroDetail.gameObject.SetActive( true );
		m_HeroDetail.m_Close = DetailClose;
		m_HeroDetail.SetData( Hero );
		m_HeroDetail.StartTextRun( );
	}

	void DetailClose( )
	{
        m_NowScene = Scene.MAIN;
		GData.m_CameraMain.gameObject.SetActive(true);
	}



	void OnTimeout()
	{
		m_MenuLock = false;
	}


	IEnumerator TitleOpen( ) 
	{ 
		Vector3 TitleMoveDis = new Vector3( -750, 0, 0 );
		float fStartTime = Time.time;
		while ( Time.time - fStartTime < m_fMoveSpeed )
		{
			// Lerps from 750 units left of rest to rest, stepping at each frame end; the final
			// assignment snaps exactly, because the last factor is below 1.
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_AwardTitle.transform.position = Vector3.Lerp(m_AwardTitleStartPos + TitleMoveDis, m_AwardTitleStartPos, fFactor);

			yield return new WaitForEndOfFrame( );
		}

		m_AwardTitle.transform.position = m_AwardTitleStartPos;
		
		yield break; 
	}

	IEnumerator MenuOpen( int nIndex, float fDelayTime )
	{
		yield return new WaitForSeconds( fDelayTime );

		Vector3 MovDis = new Vector3( -750, 0, 0 );
		// The target x is fixed at 0 and does not follow the current x, so the row ends in the
		// grid column whatever offset Open applied.
		Vector3 StartPos = new Vector3( 0, m_AwardList[nIndex].transform.localPosition.y, m_AwardList[nIndex].transform.localPosition.z );
		float fStartTime = Time.time;
		while ( Time.time - fStartTime < m_fMoveSpeed )
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			m_AwardList[nIndex].transform.localPosition = Vector3.Lerp( StartPos + MovDis, StartPos, fFactor );

			yield return new WaitForEndOfFrame( );
		}

		m_AwardList[nIndex].transform.localPosition = StartPos;

		yield break; 
	}


	IEnumerator TitleLeavel(string pNextWnd )
	{ 
		Vector3 TitleMoveDis = new Vector3( -750, 0, 0 );
		float fStartTime = Time.time;
		while ( Time.time - fStartTime < m_fMoveSpeed )
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			m_AwardTitle.transform.position = Vector3.Lerp( m_AwardTitleStartPos, m_AwardTitleStartPos + TitleMoveDis, fFactor );

			yield return new WaitForEndOfFrame( );
		}

		// After the slide, Resume hides and resets everything and the lock is cleared before
		// control passes on; on "Back" this object is destroyed.
		m_AwardTitle.transform.position = m_AwardTitleStartPos + TitleMoveDis;

		Resume( );

		m_MenuLock = false;

		switch (pNextWnd)
		{
		case "Back":
			m_VestigesPointControll.Open( );
			Destroy( this.gameObject );
			break;
		default:
            ChangeSceneDestory(pNextWnd);
			break;
		};

		yield break;
	}


	IEnumerator MenuLeavel(int nIndex, string pNextWnd, float fDelayTime)
	{
		yield return new WaitForSeconds( fDelayTime );

		Vector3 MovDis = new Vector3( -750, 0, 0 );
		Vector3 StartPos = new Vector3( 0, m_AwardList[nIndex].transform.localPosition.y, m_AwardList[nIndex].transform.localPosition.z );
		float fStartTime = Time.time;
		while ( Time.time - fStartTime < m_fMoveSpeed )
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			m_AwardList[nIndex].transform.localPosition = Vector3.Lerp( StartPos, StartPos + MovDis, fFactor );

			yield return new WaitForEndOfFrame( );
		}

		m_AwardList[nIndex].transform.localPosition = StartPos + MovDis;

		// Only row 0 starts the title exit, relying on Leave giving it the longest delay.
		if (nIndex == 0)
		{
			StartCoroutine( TitleLeavel( pNextWnd ) );
		}

		yield break; 
	}
}
