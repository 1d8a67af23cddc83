/*
 * Shows the monthly login stamp card: a grid of daily rewards for the month of the award record,
 * stamps on the days already claimed and an animated stamp on today's cell. Open stores the
 * record, Init parks the title and menu 750 units off to each side, Load builds the grid and
 * OpenEffect slides the title and menu back. When Load has prepared today's stamp and
 * m_ShowStempEffect is on, StempEffect plays it and then opens today's reward panel. Until that
 * finishes, m_MenuLock blocks Back and cell taps. Back slides everything out, restores the
 * positions, clears the main screen's reference and destroys this object.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using FY.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using UnityEngine;

/// <summary>
/// 月カードログインウィンドウ
/// </summary>
public class MonthLoginControl : MonoBehaviour 
{

	/// <summary>
	/// 場面リスト
	/// </summary>
	public enum Scene
	{
		/// <summary>
		/// MAIN is the grid, DETAIL is the reward panel opened by tapping a cell, and TIP is the
		/// same panel opened for today's stamp.
		/// </summary>
		MAIN,		//< [メイン]
		DETAIL,		//< [詳細表示]
		TIP,		//< [完全表示]
	}

	/// <summary>
	/// 月カード情報
	/// </summary>
	public GameObject m_MonthTitle;

	/// <summary>
	/// The menu part slides in from the right, paired with m_MonthTitle coming from the left.
	/// </summary>
	public GameObject m_MonthMenu;

	/// <summary>
	/// 今日の月カードスタンプ押印報酬情報
	/// </summary>
	public GameObject m_TodayAward;

	/// <summary>
	/// 今日の月カードスタンプ押印報酬情報アワードセット
	/// </summary>
	public AwardSet m_TodayAwardSet;

	/// <summary>
	/// 今日の月カードスタンプ押印報酬情報詳細レベル
	/// </summary>
	public UILabel m_TodayAwardLabel;

	/// <summary>
	/// 今日の月カードスタンプ押印報酬情報題名レベル
	/// </summary>
	public UILabel m_TodayAwardTitle;

	/// <summary>
	/// 初期位置
	/// </summary>
	private Vector3 m_MonthTitleStartPos;

	private Vector3 m_MonthMenuStartPos;

	/// <summary>
	/// 動くスピード
	/// </summary>
	public float m_MoveTimeDelta = 0.05f;

	/// <summary>
	/// Used as the duration in seconds of the slide-in and slide-out; at 0.1 each slide takes a
	/// tenth of a second.
	/// </summary>
	public float m_MoveSpeed = 0.1f;

	/// <summary>
	/// アワードトランス
	/// </summary>
	public Transform m_AwardTrans;

	/// <summary>
	/// 月カードアワードキャッシュ
	/// </summary>
	public AwardSet m_CacheAward;

	/// <summary>
	/// Stamp prefab, cloned onto claimed cells and, enlarged, onto today's cell.
	/// </summary>
	public GameObject m_CacheStemp;

	/// <summary>
	/// White line prefab, cloned once for today's stamp animation.
	/// </summary>
	public GameObject m_CacheWhiteLine;

	/// <summary>
	/// スタンプ効果の表示可否
	/// </summary>
	public bool m_ShowStempEffect = true;

	/// <summary>
	/// メインスクリーンコントロール
	/// </summary>
	public MainScreenControll m_MainScreenControl;

	/// <summary>
	/// ウィンドウ動きの可否
	/// </summary>
	private bool m_MenuLock;

	/// <summary>
	/// 月カード獲得情報
	/// </summary>
	private TELRELIN.Network.Protocols.GameClient.GameServer.DB_AWARD_RECORD m_AwardRecord;

	/// <summary>
	/// 現在の月カードスタンプ押印
	/// </summary>
	private GameObject m_NowStemp;

	/// <summary>
	/// 現在の月カード白線
	/// </summary>
	private GameObject m_NowWhiteLine;

	/// <summary>
	/// 現在の月カードアワードセット
	/// </summary>
	private AwardSet m_AwardSet;

	/// <summary>
	/// 現在の月カードデータ
	/// </summary>
	private _MONTHDATA_ m_MonthData;

	/// <summary>
	/// 現在の場面
	/// </summary>
	public Scene m_NowScene;

	public void ChangeScene(string NextWnd)
	{
		switch (m_NowScene)
		{
		case Scene.MAIN: break;
		case Scene.DETAIL: break;
		case Scene.TIP: break;
		}
	}
	
	/// <summary>
	/// Back from the grid leaves the window, from DETAIL it closes the reward panel, and in TIP it
	/// does nothing.
	/// </summary>
	public void TouchBack()
	{
		switch (m_NowScene)
		{
		case Scene.MAIN: Back(); break;
		case Scene.DETAIL: CloseTodayAward(); break;
		case Scene.TIP: break;
		}
	}

	/// <summary>
	/// 画面の初期化
	/// </summary>
	private void Init()
	{
		// Resting positions are read before the offsets below, so OpenEffect and Resume return the
		// objects to their laid-out places.
		m_MonthTitleStartPos = m_MonthTitle.transform.position;

		m_MonthMenuStartPos = m_MonthMenu.transform.position;
		
		// Parked 750 units off to each side until OpenEffect slides them in.
		m_MonthTitle.transform.position += new Vector3(-750.0f, 0.0f);

		m_MonthMenu.transform.position += new Vector3(750.0f, 0.0f);

		m_MonthTitle.SetActive(true);

		m_MonthMenu.SetActive(true);

	}

	/// <summary>
	/// 位置の回復
	/// </summary>
	private void Resume()
	{
		// Hidden first, then put back at rest, so the objects are ready for the next Init.
		m_MonthTitle.SetActive(false);

		m_MonthMenu.SetActive(false);
		
		m_MonthTitle.transform.position = m_MonthTitleStartPos;

		m_MonthMenu.transform.position = m_MonthMenuStartPos;
	}

	/// <summary>
	/// ウィンドウを開く
	/// </summary>
	/// <param name="AwardRecord">月カード獲得情報</param>
	public void Open(TELRELIN.Network.Protocols.GameClient.GameServer.DB_AWARD_RECORD AwardRecord)
	{
		// Stored first because Load reads it.
		m_AwardRecord = AwardRecord;
		
		Init();
		
		Load();

		// Locked until the slide-in and any stamp animation have finished, so back and cell taps
		// are ignored in the meantime.
		m_MenuLock = true;

		StartCoroutine(OpenEffect());
	}

	public void Load()
	{
		// With no record, no cells are built and no stamp is prepared, so OpenEffect only unlocks
		// the menu.
		if (m_AwardRecord == null) { return; }

		// UpdateTime is read as ticks, and only its month chooses the reward list.
		System.DateTime GetTime = new System.DateTime(m_AwardRecord.UpdateTime);

		List<_MONTHDATA_> MonthDataList = _MONTHDATA_.GetMonthData(GetTime.Month);

		// At most 30 cells are laid out row by row in 5 columns 136 apart, e.g. i = 7 lands at
		// (272, -136).
		for (int i = 0; i < MonthDataList.Count && i < 30; ++i)
		{
			if (MonthDataList[i] == null) { continue; }

			AwardSet MonthAward = Instantiate(m_CacheAward) as AwardSet;
			MonthAward.transform.parent = m_AwardTrans;
			MonthAward.transform.localPosition = new Vector3(136.0f * (i % 5),
			                                                 -136.0f * (i / 5),
			                                                 MonthAward.transform.localPosition.z);

			// Cells below the claimed count are flagged true, e.g. Count 3 flags i = 0, 1 and 2.
			MonthAward.SetMonthData((uint)MonthDataList[i].id, (i < m_AwardRecord.Count));

			MonthAward.m_ClickFunc = new AwardSet.Click(AwardClick);

			//既に押印済
			if ((i + 1 < m_AwardRecord.Count))
			{
				// Days before today (i + 1 < Count) get a plain stamp, e.g. i = 0 and 1 when Count
				// is 3; later days get none.
				GameObject Stemp = Instantiate(m_CacheStemp) as GameObject;
				Stemp.transform.parent = m_AwardTrans;
				Stemp.transform.localPosition = new Vector3(MonthAward.transform.localPosition.x,
				                                            MonthAward.transform.localPosition.y,
				                                            Stemp.transform.localPosition.z);
			}
			//押印必要
			else if ((i + 1 == m_AwardRecord.Count) && !m_ShowStempEffect)
			{
				// Today's cell (i + 1 == Count) gets a plain stamp when the animation is turned
				// off.
				GameObject Stemp = Instantiate(m_CacheStemp) as GameObject;
				Stemp.transform.parent = m_AwardTrans;
				Stemp.transform.localPosition = new Vector3(MonthAward.transform.localPosition.x,
				                                            MonthAward.transform.localPosition.y,
				                                            Stemp.transform.localPosition.z);
			}
			else if ((i + 1 == m_AwardRecord.Count))
			{
				// With the animation on, today's data, cell, stamp and white line are kept for
				// StempEffect.
				m_MonthData = MonthDataList[i];
				m_AwardSet = MonthAward;

				m_NowStemp = Instantiate(m_CacheStemp) as GameObject;
				m_NowStemp.transform.parent = m_AwardTrans;
				m_NowStemp.transform.localPosition = new Vector3(MonthAward.transform.localPosition.x,
				                                            MonthAward.transform.localPosition.y,
				                                            m_NowStemp.transform.localPosition.z);
				// The stamp starts at 1.5x and the line at 0.1x, which are the scales StempEffect
				// animates from; both stay hidden until it runs.
				m_NowStemp.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
				UISprite NowStempSprite = m_NowStemp.GetComponentInChildren<UISprite>();
				if (NowStempSprite != null)
				{
					NowStempSprite.spriteName = "0559";
				}
				m_NowStemp.SetActive(false);

				m_NowWhiteLine = Instantiate(m_CacheWhiteLine) as GameObject;
				m_NowWhiteLine.transform.parent = m_AwardTrans;
				m_NowWhiteLine.transform.localPosition = new Vector3(MonthAward.transform.localPosition.x,
				                                                      MonthAward.transform.localPosition.y,
				                                                      m_NowWhiteLine.transform.localPosition.z);
				m_NowWhiteLine.transform.localScale = new Vector3(0.1f, 0.1f, 1.0f);
				m_NowWhiteLine.SetActive(false);
			}
			//押印不要
			else { continue; }
		}
	}

	private void Back()
	{
		// Ignored while opening, while the stamp plays and while already leaving.
		if (m_MenuLock) { return; }

		m_MenuLock = true;

		StartCoroutine (LeaveEffect ());
	}

	/// <summary>
	/// 今日押印したアワードを開く
	/// </summary>
	public void OpenTodayAward()
	{
		// Called by StempEffect after today's stamp lands, and it relies on the m_MonthData that
		// Load set.
		m_NowScene = Scene.TIP;

		m_TodayAward.SetActive (true);

		uint TodayID = (uint)m_MonthData.id;

		m_TodayAwardSet.SetMonthData(TodayID, false);
		
		m_TodayAwardTitle.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(651).pString;

		// The first positive reward wins, in the order reputation, money, point, AP, experience,
		// first item, then first hero; e.g. Reputation 0 with Money 500 formats the money string
		// with 500.
		if (m_MonthData.Reputation > 0)
		{
			//聖浄
			m_TodayAwardLabel.text =
				string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(652).pString,
				              m_MonthData.Reputation);
		}
		else if (m_MonthData.Money > 0)
		{
			//金貨
			m_TodayAwardLabel.text =
				string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(653).pString,
				              m_MonthData.Money);
		}
		else if (m_MonthData.Point > 0)
		{
			//ルビー
			m_TodayAwardLabel.text =
				string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(654).pString,
				              m_MonthData.Point);
		}
		else if (m_MonthData.AP > 0)
		{
			//AP
			m_TodayAwardLabel.text =
				string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(655).pString,
				              m_MonthData.AP);
		}
		else if (m_MonthData.Exp > 0)
		{
			//経験値
			m_TodayAwardLabel.text =
				string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(656).pString,
				              m_MonthData.Exp);
		}
		else if (m_MonthData.Item.Length >= 1)
		{
			//ITEM
			_ITEMDATA_ ItemData = _GAMEDATA_<uint, _ITEMDATA_>.GetData(m_MonthData.Item[0]);
			// An item id that is missing from the item table sends the view back to the grid with
			// the panel hidden.
			if (ItemData != null)
			{
				m_TodayAwardLabel.text =
					string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(657).pString,
					              ItemData.pName);
			}
			else
			{
				//例外処理
				m_NowScene = Scene.MAIN;
				
				m_TodayAward.SetActive(false);
			}
		}
		else if (m_MonthData.Hero.Length >= 1 && m_MonthData.HeroRank.Length >= 1 && m_MonthData.HeroType.Length >= 1 && m_MonthData.HeroElement.Length >= 1
		                 && m_MonthData.HeroLevel.Length >= 1)
		{
			//ヒーロー
			DB_HERO_DATA HeroData = DB_HERO_DATA.CreateHero((uint)m_MonthData.Hero[0], m_MonthData.HeroRank[0], 0);
			// A hero reward needs all five hero arrays to be non-empty; the hero is built from
			// their first entries, with the experience for its level.
			HeroData.element = m_MonthData.HeroElement[0];
			HeroData.type = m_MonthData.HeroType[0];
			HeroData.level = m_MonthData.HeroLevel[0];
			HeroData.exp = _EXPDATA_.g_HeroExp.GetExp(m_MonthData.HeroLevel[0]);
			HeroData.puzzle_skill = DB_HERO_DATA.DecidePuzzleSkill(HeroData.type, HeroData.element, HeroData.HeroData);
			// The label shows rank and name; without hero table data the view falls back to the
			// grid.
			if (HeroData.HeroData != null)
			{
				m_TodayAwardLabel.text = 
					string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(658).pString,
					              HeroData.rank,
					              HeroData.HeroData.pName);
			}
			else
			{
				//例外処理
				m_NowScene = Scene.MAIN;
				
				m_TodayAward.SetActive(false);
			}
		}
		else
		{
			// No reward field is set, so the panel is not shown.
			m_NowScene = Scene.MAIN;
			
			m_TodayAward.SetActive(false);
		}
	}

	/// <summary>
	/// 今日押印したアワードを閉じる
	/// </summary>
	private void CloseTodayAward()
	{
		m_NowScene = Scene.MAIN;

		m_TodayAward.SetActive (false);
	}
	
	/// <summary>
	/// アワードをクリック
	/// </summary>
	/// <param name="AwardID">アワードID</param>
	private void AwardClick(uint AwardID)
	{
		// Taps are ignored while the menu is locked and for ids missing from the month table.
		if (m_MenuLock) { return; }

		_MONTHDATA_ MonthData = _GAMEDATA_<uint, _MONTHDATA_>.GetData(AwardID);
		if (MonthData == null) { return; }

		m_NowScene = Scene.DETAIL;
		
		m_TodayAward.SetActive (true);

		// Day number from the id: 200 is subtracted and 100 added back if the result is negative,
		// so 215 gives 15 and 107 gives 7.
		int DayIndex = (int) AwardID;
		DayIndex -= 200;
		if (DayIndex < 0) { DayIndex += 100; }

		m_TodayAwardSet.SetMonthData(MonthData.id, false);
		
		m_TodayAwardTitle.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(659).pString, DayIndex);
		
		// Same reward priority as OpenTodayAward, using a separate set of string entries.
		if (MonthData.Reputation > 0)
		{
			//聖浄
			m_TodayAwardLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(660).pString, MonthData.Reputation);
		}
		else if (MonthData.Money > 0)
		{
			//金貨
			m_TodayAwardLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(661).pString, MonthData.Money);
		}
		else if (MonthData.Point > 0)
		{
			//ルビー
			m_TodayAwardLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(662).pString, MonthData.Point);
		}
		else if (MonthData.AP > 0)
		{
			//AP
			m_TodayAwardLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(663).pString, MonthData.AP);
		}
		else if (MonthData.Exp > 0)
		{
			//経験値
			m_TodayAwardLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(664).pString, MonthData.Exp);
		}
		else if (MonthData.Item.Length >= 1)
		{
			//ITEM
			_ITEMDATA_ ItemData = _GAMEDATA_<uint, _ITEMDATA_>.GetData(MonthData.Item[0]);
			if (ItemData != null)
			{
				// Unlike the today panel, the item name is shown as it is, without a format
				// string.
				m_TodayAwardLabel.text = ItemData.pName;
			}
			else
			{
				//例外処理
				m_NowScene = Scene.MAIN;
				
				m_TodayAward.SetActive(false);
			}
		}
		else if (MonthData.Hero.Length >= 1 && MonthData.HeroRank.Length >= 1 && MonthData.HeroType.Length >= 1 && MonthData.HeroElement.Length >= 1
		                 && MonthData.HeroLevel.Length >= 1)
		{
			//ヒーロー
			DB_HERO_DATA HeroData = DB_HERO_DATA.CreateHero((uint)MonthData.Hero[0], MonthData.HeroRank[0], 0);
			HeroData.element = MonthData.HeroElement[0];
			HeroData.type = MonthData.HeroType[0];
			HeroData.level = MonthData.HeroLevel[0];
			HeroData.exp = _EXPDATA_.g_HeroExp.GetExp(MonthData.HeroLevel[0]);
			HeroData.puzzle_skill = DB_HERO_DATA.DecidePuzzleSkill(HeroData.type, HeroData.element, HeroData.HeroData);
			if (HeroData.HeroData != null)
			{
				m_TodayAwardLabel.text = 
					string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(665).pString,
					              HeroData.rank,
					              HeroData.HeroData.pName);
			}
		}
		else
		{
			m_NowScene = Scene.MAIN;
			
			m_TodayAward.SetActive(false);
		}
	}

	private void OnTimeout()
	{
		m_MenuLock = false;
	}
	
	/// <summary>
	/// オープンエフェクト
	/// </summary>
	private IEnumerator OpenEffect()
	{
		//目的位置
		Vector3 TitleMoveDis = new Vector3(-750.0f, 0.0f);
		Vector3 MenuMoveDis = new Vector3(750.0f, 0.0f);

		float fStartTime = Time.time;

		// fFactor goes from 0 to 1 over m_MoveSpeed seconds, lerping from the parked offset to
		// rest.
		while (Time.time - fStartTime < m_MoveSpeed)
		{
			//0-1まで
			float fFactor = (Time.time - fStartTime) / m_MoveSpeed;

			m_MonthTitle.transform.position = Vector3.Lerp(m_MonthTitleStartPos + TitleMoveDis, m_MonthTitleStartPos, fFactor);

			m_MonthMenu.transform.position = Vector3.Lerp(m_MonthMenuStartPos + MenuMoveDis, m_MonthMenuStartPos, fFactor);
			
			yield return new WaitForEndOfFrame();
		}
		
		// Snapped to rest because the loop ends before fFactor reaches 1.
		m_MonthTitle.transform.position = m_MonthTitleStartPos;

		m_MonthMenu.transform.position = m_MonthMenuStartPos;

		// The stamp animation plays only when Load prepared today's cell and the effect is on;
		// otherwise the menu unlocks here.
		if (m_NowWhiteLine != null
		    && m_NowStemp != null
		    && m_AwardSet != null
		    && m_MonthData != null
		    && m_ShowStempEffect)
		{
			StartCoroutine(StempEffect());
		}
		else
		{
			m_MenuLock = false;
		}
	}

	/// <summary>
	/// 退場エフェクト
	/// </summary>
	private IEnumerator LeaveEffect()
	{
		//目的位置
		Vector3 TitleMoveDis = new Vector3(-750.0f, 0.0f);
		Vector3 MenuMoveDis = new Vector3(750.0f, 0.0f);

		float fStartTime = Time.time;

		while (Time.time - fStartTime < m_MoveSpeed)
		{
			//0-1まで
			float fFactor = (Time.time - fStartTime) / m_MoveSpeed;

			m_MonthTitle.transform.position = Vector3.Lerp(m_MonthTitleStartPos, m_MonthTitleStartPos + TitleMoveDis, fFactor);

			m_MonthMenu.transform.position = Vector3.Lerp(m_MonthMenuStartPos, m_MonthMenuStartPos + MenuMoveDis, fFactor);
			
			yield return new WaitForEndOfFrame();
		}
		
		m_MonthTitle.transform.position = m_MonthTitleStartPos + TitleMoveDis;

		m_MonthMenu.transform.position = m_MonthMenuStartPos + MenuMoveDis;

		Resume();

		m_MenuLock = false;

		// Clears the main screen's reference before this object is destroyed.
		m_MainScreenControl.m_MonthLoginControl = null;

		Destroy(this.gameObject);
	}

	/// <summary>
	/// スタンプ効果
	/// </summary>
	private IEnumerator StempEffect()
	{
		//切り替え場面にスタンプ効果が重ならないように、待ち受ける
		while (Switching.g_Instance != null)
		{
			yield return null;
		}

		m_NowStemp.SetActive(true);

		m_NowWhiteLine.SetActive(true);

		//効果時間
		float StartTime = Time.time;

		// Over one second the line grows from 0.1x to 1x while the stamp shrinks from 1.5x to
		// 0.6x; at 0.5 s the stamp is 1.05x.
		while (Time.time - StartTime < 1.0f)
		{
			float Factor = (Time.time - StartTime) / 1.0f;

			m_NowWhiteLine.transform.localScale = Vector3.Lerp(new Vector3(0.1f, 0.1f, 1.0f),
			                                                   new Vector3(1.0f, 1.0f, 1.0f),
			                                                   Factor);

			m_NowStemp.transform.localScale = Vector3.Lerp(new Vector3(1.5f, 1.5f, 1.0f),
			                                               new Vector3(0.6f, 0.6f, 1.0f),
			                                               Factor);
			
			yield return null;
		}

		m_NowWhiteLine.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		m_NowStemp.transform.localScale = new Vector3(0.6f, 0.6f, 1.0f);

		// Once the stamp lands, the cell is grayed, the line removed and the stamp sprite swapped.
		m_AwardSet.SetGray();
		
		Destroy(m_NowWhiteLine);

		UISprite NowStempSprite = m_NowStemp.GetComponentInChildren<UISprite>();
		if (NowStempSprite != null)
		{
			NowStempSprite.spriteName = "0558";
		}

		// Today's reward panel opens in the TIP scene, and only after that does the menu unlock.
		OpenTodayAward();

		m_MenuLock = false;
	}
}
