/*
 * Runs one draw page. Open fills the labels for one of four page types (1 to 4), slides the title
 * and menu into place, and, for types 2 and 3, may start a rotating strip of pictures built from
 * player data. The one-draw and ten-draw handlers check three things in order before posting a
 * C2M_DrawCard request: whether the hero roster is full, whether the player owns draw items, and
 * whether the player can pay. Choices made in the dialogs come back through the Use and DontUse
 * callbacks. DrawCardResponse applies local cost and record updates, then passes the drawn heroes
 * to a DrawAnimeControl that is created on first use, and hides this page until DrawEnd shows it
 * again. m_MenuLock and m_NowScene are shared by these paths to ignore repeated input while a
 * slide or request is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.Network;
using TELRELIN.Tasks.Base;
using TELRELIN.NetworkTasks;
using TELRELIN.GameData;
using Oblefen.Tasks;

public class DrawPageControl : MonoBehaviour
{
	/// <summary>
	/// Only MAIN is handled by ChangeScene and TouchBack. While the scene is DRAW (set when a draw
	/// result arrives) or TIP (set when a can't-afford dialog is shown), those two entry points do
	/// nothing.
	/// </summary>
	public enum Scene
	{
		MAIN,
		DRAW,
		TIP,
	}

	public GameObject m_PageTitle;					//Main Control obj
	public GameObject m_PageMenu;					//Main Control obj
	public GameObject m_PageMsg;					//Main Control obj
	public UILabel m_PageTitleLabel;
	public UILabel m_PageMenuTitle;
	public UILabel m_PageMenuMsg;
	public UILabel m_PageMenuTimes;
	public GameObject m_DrawGov;					//Gov obj
	public UISprite m_GovPic1;
	public UISprite m_GovPic2;
	public GameObject m_OneDrawBtn;
	public GameObject m_TenDrawBtn;
	/// <summary>
	/// Not read by any code in this class.
	/// </summary>
	public float m_MoveTimeDelta = 0.05f;
	/// <summary>
	/// Despite its name, this is a duration in seconds. OpenEffect and LeaveEffect run their slides
	/// until this much time has passed, so the default 0.1 gives a 0.1 second slide.
	/// </summary>
	public float m_MoveSpeed = 0.1f;
	/// <summary>
	/// Duration in seconds of one picture slide in PicMov. With the default 0.3, each slide takes
	/// 0.3 seconds of Time.time.
	/// </summary>
	public float m_GovMoveSpeed = 0.3f;
	/// <summary>
	/// Must be assigned by whoever creates this page before Open runs. OpenEffect, LeaveEffect and
	/// DrawCardResponse all reach the main screen through it.
	/// </summary>
	[HideInInspector]
	public DrawWndControl m_DrawWndControl;
	/// <summary>
	/// Left null until the first successful draw response. DrawCardResponse then instantiates it
	/// from a resource and links it back to this page.
	/// </summary>
	[HideInInspector]
	public DrawAnimeControl m_DrawAnimeControl;

	/// <summary>
	/// Resting positions captured by Init. The slides animate to and from these points, and Resume
	/// puts the objects back on them.
	/// </summary>
	private Vector3 m_PageTitleStartPos;
	private Vector3 m_PageMenuStartPos;
	/// <summary>
	/// Set when a slide-out or draw request starts, so that taps arriving in the meantime return
	/// early. It is cleared by the response, by timeout, by dialog cancel, by the hero-screen
	/// switches and by LeaveEffect.
	/// </summary>
	private bool m_MenuLock = false;

	/// <summary>
	/// Page type (1 to 4) chosen by Open. It selects the labels, the cost check and the DrawType
	/// sent by every draw handler.
	/// </summary>
	private int m_NowDraw = 1;
	/// <summary>
	/// Pictures shown in the rotating strip. Open replaces this list with the player's draw or
	/// activity list for page types 2 and 3.
	/// </summary>
	private List<M2C_DB_GOVERNMENT_DATA> m_Govs = new List<M2C_DB_GOVERNMENT_DATA>();
	/// <summary>
	/// Index into m_Govs of the picture currently shown. PicMov wraps it at both ends.
	/// </summary>
	private int m_NowGov = 0;
	/// <summary>
	/// Tells which of the two sprites sits in the centre: 1 means m_GovPic1, 2 means m_GovPic2.
	/// PicMov flips it after each slide.
	/// </summary>
	private int m_NowPic = 1;
	/// <summary>
	/// Time of the last completed slide. PostGov advances the strip on its own once 3 seconds have
	/// passed since this time.
	/// </summary>
	private float m_StartTime;
	/// <summary>
	/// True while a PicMov slide is running. OnDrag and PostGov check it so that only one slide
	/// runs at a time.
	/// </summary>
	private bool m_Moving;

	public Scene m_NowScene = Scene.MAIN;

	/// <summary>
	/// Routes a request to switch windows. It acts only in the MAIN scene, so taps during the draw
	/// animation or a tip dialog are ignored.
	/// </summary>
	public void ChangeScene(string NextWnd)
	{
		switch (m_NowScene)
		{
			case Scene.MAIN:
				Leave(NextWnd);
				break;
		}
	}

	/// <summary>
	/// The back action follows the same rule as ChangeScene: it is ignored unless the scene is
	/// MAIN.
	/// </summary>
	public void TouchBack()
	{
		switch (m_NowScene)
		{
			case Scene.MAIN:
				Back();
				break;
		}
	}

	/// <summary>
	/// Saves the resting positions first, then moves the title 750 units left and the menu 750
	/// units right. OpenEffect can then slide both back in. Running this a second time without
	/// Resume would save the shifted positions as the resting ones.
	/// </summary>
	private void Init()
	{
		m_PageTitleStartPos = m_PageTitle.transform.position;
		m_PageMenuStartPos = m_PageMenu.transform.position;

		m_PageTitle.transform.position += new Vector3(-750, 0, 0);
		m_PageMenu.transform.position += new Vector3(750, 0, 0);

		m_PageTitle.SetActive(true);
		m_PageMenu.SetActive(true);
	}

	/// <summary>
	/// Reverses Init: it hides both panels and snaps them back to their saved resting positions.
	/// LeaveEffect calls it once the slide-out finishes.
	/// </summary>
	private void Resume()
	{
		m_PageTitle.SetActive(false);
		m_PageMenu.SetActive(false);
		m_PageTitle.transform.position = m_PageTitleStartPos;
		m_PageMenu.transform.position = m_PageMenuStartPos;
	}

	/// <summary>
	/// Resets the scene to MAIN, records the page type and runs Init before filling any labels,
	/// because the OpenEffect started in each case slides from the positions Init saved. A Type
	/// outside 1 to 4 runs Init but starts no slide-in.
	/// </summary>
	public void Open(int Type)
	{
		m_NowScene = Scene.MAIN;
		m_NowDraw = Type;
		Init();

		switch (m_NowDraw)
		{
			//魔法棒
			case 2:
				// Labels come from string table entries. The count label divides the player's
				// points plus free points by price entry 3 and truncates the result. For example,
				// 250 + 50 points at a price of 100 shows 3. The price entry must be non-zero for
				// this division.
				m_PageTitleLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(314).pString;
				m_PageMenuTitle.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(316).pString;
				m_PageMenuMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(318).pString;
				m_PageMenuTimes.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(319).pString, (int)((GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint()) / _GAMEDATA_<uint, _PRICEDATA_>.GetData(3).Point));
				// The list is cleared and then replaced by the one GetDrawMsg returns. The message
				// panel moves down to y -145 when there are pictures to show, and sits at -60 when
				// there are none.
				m_Govs.Clear();
				m_Govs = GData.PlayerParams.GetDrawMsg();
				m_PageMsg.transform.localPosition = new Vector3(0, (m_Govs.Count > 0) ? -145 : -60, 0);
				m_DrawGov.SetActive(m_Govs.Count > 0);
				// The strip is set up only when there is at least one picture. Automatic rotation
				// starts only with two or more, because one picture has nothing to rotate to.
				if (m_Govs.Count > 0)
				{
					PicInit();
				}
				if (m_Govs.Count > 1)
				{
					StartCoroutine(PostGov());
				}

				StartCoroutine(OpenEffect());
				break;

			//星儿
			case 1:
				m_PageTitleLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(313).pString;
				m_PageMenuTitle.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(315).pString;
				m_PageMenuMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(317).pString;
				// For this page type, the count comes from reputation divided by price entry 1's
				// Reputation. There is no picture strip, so the message panel stays at -60.
				m_PageMenuTimes.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(319).pString, (int)(GData.PlayerParams.GetReputation() / _GAMEDATA_<uint, _PRICEDATA_>.GetData(1).Reputation));
				m_PageMsg.transform.localPosition = new Vector3(0, -60, 0);
				m_DrawGov.SetActive(false);
				StartCoroutine(OpenEffect());
				break;

			case 3:
				m_PageTitleLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(330).pString;
				m_PageMenuTitle.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(316).pString;
				m_PageMenuMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(331).pString;
				// Shares the point price (entry 3) with page type 2 but reads the activity draw
				// list instead of the regular one.
				m_PageMenuTimes.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(319).pString, (int)((GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint()) / _GAMEDATA_<uint, _PRICEDATA_>.GetData(3).Point));
				m_Govs.Clear();
				m_Govs = GData.PlayerParams.GetActivityDrawMsg();
				m_PageMsg.transform.localPosition = new Vector3(0, (m_Govs.Count > 0) ? -145 : -60, 0);
				m_DrawGov.SetActive(m_Govs.Count > 0);
				if (m_Govs.Count > 0)
				{
					PicInit();
				}
				if (m_Govs.Count > 1)
				{
					StartCoroutine(PostGov());
				}
				//init btn
				uint specialswitch = GData.PlayerParams.GetSpecialDrawSwitch();
				// The special switch decides which buttons are shown. A value of 1 shows only the
				// one-draw button, centred at x 0. A value of 2 shows only the ten-draw button,
				// centred. Any other value shows both, at x -130 and x 130.
				if (specialswitch == 1)
				{
					m_OneDrawBtn.SetActive(true);
					m_TenDrawBtn.SetActive(false);
					m_OneDrawBtn.transform.localPosition = new Vector3(0, -175, 0);
				}
				else if (specialswitch == 2)
				{
					m_OneDrawBtn.SetActive(false);
					m_TenDrawBtn.SetActive(true);
					m_TenDrawBtn.transform.localPosition = new Vector3(0, -175, 0);
				}
				else
				{
					m_OneDrawBtn.SetActive(true);
					m_TenDrawBtn.SetActive(true);
					m_OneDrawBtn.transform.localPosition = new Vector3(-130, -175, 0);
					m_TenDrawBtn.transform.localPosition = new Vector3(130, -175, 0);
				}

				StartCoroutine(OpenEffect());
				break;

			//煽动
			case 4:
				m_PageTitleLabel.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(300).pString;
				m_PageMenuTitle.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(298).pString;
				m_PageMenuMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(299).pString;
				// The count here is m_lMoney divided by the first parameter of price entry 804.
				m_PageMenuTimes.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(319).pString, (int)(GData.PlayerParams.m_lMoney / _GAMEDATA_<uint, _PRICEDATA_>.GetData(804).nParam[0]));
				m_PageMsg.transform.localPosition = new Vector3(0, -60, 0);
				m_DrawGov.SetActive(false);
				StartCoroutine(OpenEffect());
				break;
		}
	}

	/// <summary>
	/// Drops the call if a slide-out or request is already pending. Otherwise it locks input and
	/// starts the slide-out, which finishes the window switch.
	/// </summary>
	private void Leave(string NextWnd)
	{
		if (m_MenuLock)
			return;
		m_MenuLock = true;
		StartCoroutine(LeaveEffect(NextWnd));
	}

	/// <summary>
	/// "Back" is the value LeaveEffect checks for to reopen the draw window instead of loading
	/// another one.
	/// </summary>
	private void Back()
	{
		Leave("Back");
	}

	/// <summary>
	/// Sets the lock before any check. Each branch then ends in one of these: the full-roster
	/// three-choice dialog, the use-item prompt, the can't-afford tip, or a posted draw request. A
	/// page type other than 1 to 4 reaches the default case, which releases the lock.
	/// </summary>
	private void OneDraw()
	{
		if (m_MenuLock)
			return;
		m_MenuLock = true;

		// The item type checked depends on the page type: 11 for type 2, 10 for type 1, and 12 for
		// type 3. Type 4 keeps ItemCount at 0, so its use-item branch is never taken.
		int ItemCount = 0;
		switch (m_NowDraw)
		{
			//魔法棒
			case 2:
				ItemCount = GData.PlayerParams.GetItemTypeCount(11);
				// A full roster is checked before anything else. The dialog text is formatted with
				// the hero count minus the total limit. Its three buttons lead to the pen-expand
				// prompt, the hero sell screen and the hero combine screen.
				if (GData.PlayerParams.IsHeroFull())
				{
					string txt = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2507).pString, (GData.PlayerParams.m_Heros.Count - GData.PlayerParams.GetALLHeroLimit()).ToString());
					CommonAskWnd yesno = CommonAskWnd.CreateCommonThreeChoiceWnd(txt, FenceExpandAlert, SwitchToHeroSell, SwitchToHeroCombine);
					yesno.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1056).pString;
					yesno.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2503).pString;
					yesno.m_ButtonLabel[2].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1057).pString;
				}
				else if (ItemCount > 0)
				{
					CommonAskWnd.CreateCommonYesNoWndWithNoTitle(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2513).pString, ItemCount), UseDrawItem, DontUseDrawItem, _GAMEDATA_<uint, _STRINGDATA_>.GetData(2509).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(1405).pString);
				}
				else if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < _GAMEDATA_<uint, _PRICEDATA_>.GetData(3).Point && (GData.PlayerParams.m_uFlag & 0x1) != 0)
				{
					m_NowScene = Scene.TIP;
					CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(339).pString, IsCancel, IsCancel);
				}
				else
				{
					// A paid single draw on page type 2 sends DrawType 4. DrawCardResponse uses
					// the same number to decide which records and price to update.
					C2M_DrawCard Send = new C2M_DrawCard();
					Send.DrawType = 4;
					NetworkTask.PostPacket(Send, this);

					// Right after the request is posted, unused assets are released and a full
					// garbage collection is forced.
					Resources.UnloadUnusedAssets();
					System.GC.Collect();
				}
				break;

			//詺杯
			case 1:
				ItemCount = GData.PlayerParams.GetItemTypeCount(10);
				if (GData.PlayerParams.IsHeroFull())
				{
					string txt = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2507).pString, (GData.PlayerParams.m_Heros.Count - GData.PlayerParams.GetALLHeroLimit()).ToString());
					CommonAskWnd yesno = CommonAskWnd.CreateCommonThreeChoiceWnd(txt, FenceExpandAlert, SwitchToHeroSell, SwitchToHeroCombine);
					yesno.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1056).pString;
					yesno.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2503).pString;
					yesno.m_ButtonLabel[2].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1057).pString;
				}
				else if (ItemCount > 0)
				{
					CommonAskWnd.CreateCommonYesNoWndWithNoTitle(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2513).pString, ItemCount), UseDrawItem, DontUseDrawItem, _GAMEDATA_<uint, _STRINGDATA_>.GetData(2509).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(1405).pString);
				}
				else if (GData.PlayerParams.GetReputation() < _GAMEDATA_<uint, _PRICEDATA_>.GetData(1).Reputation && (GData.PlayerParams.m_uFlag & 0x1) != 0)
				{
					m_NowScene = Scene.TIP;
					CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(340).pString, IsCancel, IsCancel);
				}
				else
				{
					C2M_DrawCard Send = new C2M_DrawCard();
					Send.DrawType = 2;
					NetworkTask.PostPacket(Send, this);

					Resources.UnloadUnusedAssets();
					System.GC.Collect();
				}
				break;
			case 3:
				ItemCount = GData.PlayerParams.GetItemTypeCount(12);
				if (GData.PlayerParams.IsHeroFull())
				{
					string txt = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2507).pString, (GData.PlayerParams.m_Heros.Count - GData.PlayerParams.GetALLHeroLimit()).ToString());
					CommonAskWnd yesno = CommonAskWnd.CreateCommonThreeChoiceWnd(txt, FenceExpandAlert, SwitchToHeroSell, SwitchToHeroCombine);
					yesno.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1056).pString;
					yesno.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2503).pString;
					yesno.m_ButtonLabel[2].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1057).pString;
				}
				else if (ItemCount > 0)
				{
					CommonAskWnd.CreateCommonYesNoWndWithNoTitle(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2513).pString, ItemCount), UseDrawItem, DontUseDrawItem, _GAMEDATA_<uint, _STRINGDATA_>.GetData(2509).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(1405).pString);
				}
				else if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < _GAMEDATA_<uint, _PRICEDATA_>.GetData(3).Point && (GData.PlayerParams.m_uFlag & 0x1) != 0)
				{
					m_NowScene = Scene.TIP;
					CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(339).pString, IsCancel, IsCancel);
				}
				else
				{
					C2M_DrawCard Send = new C2M_DrawCard();
					Send.DrawType = 7;
					NetworkTask.PostPacket(Send, this);

					Resources.UnloadUnusedAssets();
					System.GC.Collect();
				}

				break;
			//煽动
			case 4:
				ItemCount = 0;
				if (GData.PlayerParams.IsHeroFull())
				{
					string txt = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2507).pString, (GData.PlayerParams.m_Heros.Count - GData.PlayerParams.GetALLHeroLimit()).ToString());
					CommonAskWnd yesno = CommonAskWnd.CreateCommonThreeChoiceWnd(txt, FenceExpandAlert, SwitchToHeroSell, SwitchToHeroCombine);
					yesno.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1056).pString;
					yesno.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2503).pString;
					yesno.m_ButtonLabel[2].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1057).pString;
				}
				else if (ItemCount > 0)
				{
					CommonAskWnd.CreateCommonYesNoWndWithNoTitle(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2513).pString, ItemCount), UseDrawItem, DontUseDrawItem, _GAMEDATA_<uint, _STRINGDATA_>.GetData(2509).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(1405).pString);
				}
				else if (GData.PlayerParams.m_lMoney < _GAMEDATA_<uint, _PRICEDATA_>.GetData(804).nParam[0] && (GData.PlayerParams.m_uFlag & 0x1) != 0)
				{
					m_NowScene = Scene.TIP;
					CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(451).pString, IsCancel, IsCancel);
				}
				else
				{
					C2M_DrawCard Send = new C2M_DrawCard();
					Send.DrawType = 10;
					NetworkTask.PostPacket(Send, this);

					Resources.UnloadUnusedAssets();
					System.GC.Collect();
				}
				break;
			default:
				m_MenuLock = false;
				break;
		}
	}

	/// <summary>
	/// Callback for the first button of the use-item prompt. It sends the same DrawType as the paid
	/// path for the current page type, with IsUseItem set, so that DrawCardResponse skips the local
	/// deduction. It returns true for every page type and posts nothing for any other type.
	/// </summary>
	private bool UseDrawItem()
	{
		C2M_DrawCard Send = new C2M_DrawCard();
		switch (m_NowDraw)
		{
			//魔法棒
			case 2:
				Send.DrawType = 4;
				Send.IsUseItem = true;
				NetworkTask.PostPacket(Send, this);

				Resources.UnloadUnusedAssets();
				System.GC.Collect();
				break;

			//詺杯
			case 1:
				Send.DrawType = 2;
				Send.IsUseItem = true;
				NetworkTask.PostPacket(Send, this);

				Resources.UnloadUnusedAssets();
				System.GC.Collect();
				break;
			case 3:
				Send.DrawType = 7;
				Send.IsUseItem = true;
				NetworkTask.PostPacket(Send, this);

				Resources.UnloadUnusedAssets();
				System.GC.Collect();
				break;
			case 4:
				Send.DrawType = 10;
				Send.IsUseItem = true;
				NetworkTask.PostPacket(Send, this);

				Resources.UnloadUnusedAssets();
				System.GC.Collect();
				break;
		}
		return true;
	}

	/// <summary>
	/// Callback for the second button of the use-item prompt. It repeats the affordability check
	/// and then either shows the tip or sends the paid request for the current page type.
	/// </summary>
	private bool DontUseDrawItem()
	{
		switch (m_NowDraw)
		{
			//魔法棒
			case 2:
				if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < _GAMEDATA_<uint, _PRICEDATA_>.GetData(3).Point && (GData.PlayerParams.m_uFlag & 0x1) != 0)
				{
					m_NowScene = Scene.TIP;
					CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(339).pString, IsCancel, IsCancel);
				}
				else
				{
					C2M_DrawCard Send = new C2M_DrawCard();
					Send.DrawType = 4;
					NetworkTask.PostPacket(Send, this);

					Resources.UnloadUnusedAssets();
					System.GC.Collect();
				}
				break;

			//詺杯
			case 1:
				if (GData.PlayerParams.GetReputation() < _GAMEDATA_<uint, _PRICEDATA_>.GetData(1).Reputation && (GData.PlayerParams.m_uFlag & 0x1) != 0)
				{
					m_NowScene = Scene.TIP;
					CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(340).pString, IsCancel, IsCancel);
				}
				else
				{
					C2M_DrawCard Send = new C2M_DrawCard();
					Send.DrawType = 2;
					NetworkTask.PostPacket(Send, this);

					Resources.UnloadUnusedAssets();
					System.GC.Collect();
				}
				break;
			case 3:
				if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < _GAMEDATA_<uint, _PRICEDATA_>.GetData(3).Point && (GData.PlayerParams.m_uFlag & 0x1) != 0)
				{
					m_NowScene = Scene.TIP;
					CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(339).pString, IsCancel, IsCancel);
				}
				else
				{
					C2M_DrawCard Send = new C2M_DrawCard();
					Send.DrawType = 7;
					NetworkTask.PostPacket(Send, this);

					Resources.UnloadUnusedAssets();
					System.GC.Collect();
				}
				break;
			case 4:     //煽动
				if (GData.PlayerParams.GetReputation() < _GAMEDATA_<uint, _PRICEDATA_>.GetData(804).nParam[0] && (GData.PlayerParams.m_uFlag & 0x1) != 0)
				{
					m_NowScene = Scene.TIP;
					CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(451).pString, IsCancel, IsCancel);
				}
				else
				{
					C2M_DrawCard Send = new C2M_DrawCard();
					Send.DrawType = 2;
					NetworkTask.PostPacket(Send, this);

					Resources.UnloadUnusedAssets();
					System.GC.Collect();
				}
				break;
		}
		return true;
	}

	/// <summary>
	/// The ten-draw counterpart of OneDraw. It uses price entries 4 and 2 and price entry 805 in
	/// place of 3, 1 and 804, and sends DrawTypes 5, 3, 8 and 11. The use-item prompt appears only
	/// with 10 or more items, so 9 items go straight to the paid check. Unlike OneDraw, this method
	/// does not touch m_MenuLock.
	/// </summary>
	private void TenDraw()
	{
		int ItemCount = 0;
		switch (m_NowDraw)
		{
			//魔法棒
			case 2:
				ItemCount = GData.PlayerParams.GetItemTypeCount(11);
				if (GData.PlayerParams.IsHeroFull())
				{
					string txt = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2507).pString, (GData.PlayerParams.m_Heros.Count - GData.PlayerParams.GetALLHeroLimit()).ToString());
					CommonAskWnd yesno = CommonAskWnd.CreateCommonThreeChoiceWnd(txt, FenceExpandAlert, SwitchToHeroSell, SwitchToHeroCombine);
					yesno.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1056).pString;
					yesno.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2503).pString;
					yesno.m_ButtonLabel[2].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1057).pString;
				}
				else if (ItemCount >= 10)
				{
					// The button labels use different string entries from the single-draw prompt.
					// The yes and no buttons call the ten-draw Use and DontUse callbacks.
					CommonAskWnd.CreateCommonYesNoWndWithNoTitle(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2513).pString, ItemCount), UseTenDrawItem, DontUseTenDrawItem, _GAMEDATA_<uint, _STRINGDATA_>.GetData(1018).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(1054).pString);
				}
				else if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < _GAMEDATA_<uint, _PRICEDATA_>.GetData(4).Point && (GData.PlayerParams.m_uFlag & 0x1) != 0)
				{
					m_NowScene = Scene.TIP;
					CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(339).pString, IsCancel, IsCancel);
				}
				else
				{
					C2M_DrawCard Send = new C2M_DrawCard();
					Send.DrawType = 5;
					NetworkTask.PostPacket(Send, this);

					Resources.UnloadUnusedAssets();
					System.GC.Collect();
				}
				break;

			//詺杯
			case 1:
				ItemCount = GData.PlayerParams.GetItemTypeCount(10);
				if (GData.PlayerParams.IsHeroFull())
				{
					string txt = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2507).pString, (GData.PlayerParams.m_Heros.Count - GData.PlayerParams.GetALLHeroLimit()).ToString());
					CommonAskWnd yesno = CommonAskWnd.CreateCommonThreeChoiceWnd(txt, FenceExpandAlert, SwitchToHeroSell, SwitchToHeroCombine);
					yesno.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1056).pString;
					yesno.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2503).pString;
					yesno.m_ButtonLabel[2].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1057).pString;
				}
				else if (ItemCount >= 10)
				{
					CommonAskWnd.CreateCommonYesNoWndWithNoTitle(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2513).pString, ItemCount), UseTenDrawItem, DontUseTenDrawItem, _GAMEDATA_<uint, _STRINGDATA_>.GetData(1018).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(1054).pString);
				}
				else if (GData.PlayerParams.GetReputation() < _GAMEDATA_<uint, _PRICEDATA_>.GetData(2).Reputation && (GData.PlayerParams.m_uFlag & 0x1) != 0)
				{
					m_NowScene = Scene.TIP;
					CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(340).pString, IsCancel, IsCancel);
				}
				else
				{
					C2M_DrawCard Send = new C2M_DrawCard();
					Send.DrawType = 3;
					NetworkTask.PostPacket(Send, this);

					Resources.UnloadUnusedAssets();
					System.GC.Collect();
				}
				break;
			case 3:
				ItemCount = GData.PlayerParams.GetItemTypeCount(12);
				if (GData.PlayerParams.IsHeroFull())
				{
					string txt = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2507).pString, (GData.PlayerParams.m_Heros.Count - GData.PlayerParams.GetALLHeroLimit()).ToString());
					CommonAskWnd yesno = CommonAskWnd.CreateCommonThreeChoiceWnd(txt, FenceExpandAlert, SwitchToHeroSell, SwitchToHeroCombine);
					yesno.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1056).pString;
					yesno.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2503).pString;
					yesno.m_ButtonLabel[2].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1057).pString;
				}
				else if (ItemCount >= 10)
				{
					CommonAskWnd.CreateCommonYesNoWndWithNoTitle(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2513).pString, ItemCount), UseTenDrawItem, DontUseTenDrawItem, _GAMEDATA_<uint, _STRINGDATA_>.GetData(1018).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(1054).pString);
				}
				else if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < _GAMEDATA_<uint, _PRICEDATA_>.GetData(4).Point && (GData.PlayerParams.m_uFlag & 0x1) != 0)
				{
					m_NowScene = Scene.TIP;
					CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(339).pString, IsCancel, IsCancel);
				}
				else
				{
					C2M_DrawCard Send = new C2M_DrawCard();
					Send.DrawType = 8;
					NetworkTask.PostPacket(Send, this);

					Resources.UnloadUnusedAssets();
					System.GC.Collect();
				}
				break;
			case 4:		//煽动
				ItemCount = 0;
				if (GData.PlayerParams.IsHeroFull())
				{
					string txt = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2507).pString, (GData.PlayerParams.m_Heros.Count - GData.PlayerParams.GetALLHeroLimit()).ToString());
					CommonAskWnd yesno = CommonAskWnd.CreateCommonThreeChoiceWnd(txt, FenceExpandAlert, SwitchToHeroSell, SwitchToHeroCombine);
					yesno.m_ButtonLabel[0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1056).pString;
					yesno.m_ButtonLabel[1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(2503).pString;
					yesno.m_ButtonLabel[2].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1057).pString;
				}
				else if (ItemCount >= 10)
				{
					CommonAskWnd.CreateCommonYesNoWndWithNoTitle(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2513).pString, ItemCount), UseTenDrawItem, DontUseTenDrawItem, _GAMEDATA_<uint, _STRINGDATA_>.GetData(1018).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(1054).pString);
				}
				else if (GData.PlayerParams.m_lMoney < _GAMEDATA_<uint, _PRICEDATA_>.GetData(805).nParam[0] && (GData.PlayerParams.m_uFlag & 0x1) != 0)
				{
					m_NowScene = Scene.TIP;
					CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(451).pString, IsCancel, IsCancel);
				}
				else
				{
					C2M_DrawCard Send = new C2M_DrawCard();
					Send.DrawType = 11;
					NetworkTask.PostPacket(Send, this);

					Resources.UnloadUnusedAssets();
					System.GC.Collect();
				}
				break;
		}
	}

	/// <summary>
	/// Sends the ten-draw DrawType for the current page type with IsUseItem set. No assets are
	/// unloaded here.
	/// </summary>
	private bool UseTenDrawItem()
	{
		C2M_DrawCard Send = new C2M_DrawCard();
		switch (m_NowDraw)
		{
			//魔法棒
			case 2:
				Send.DrawType = 5;
				Send.IsUseItem = true;
				NetworkTask.PostPacket(Send, this);
				break;

			//詺杯
			case 1:
				Send.DrawType = 3;
				Send.IsUseItem = true;
				NetworkTask.PostPacket(Send, this);
				break;
			case 3:
				Send.DrawType = 8;
				Send.IsUseItem = true;
				NetworkTask.PostPacket(Send, this);
				break;
			case 4:		//煽动
				Send.DrawType = 11;
				Send.IsUseItem = true;
				NetworkTask.PostPacket(Send, this);
				break;
		}
		return true;
	}

	/// <summary>
	/// Repeats the paid ten-draw check. The tip branch sets the scene to TIP, and IsCancel later
	/// restores MAIN.
	/// </summary>
	private bool DontUseTenDrawItem()
	{
		switch (m_NowDraw)
		{
			//魔法棒
			case 2:
				if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < _GAMEDATA_<uint, _PRICEDATA_>.GetData(4).Point && (GData.PlayerParams.m_uFlag & 0x1) != 0)
				{
					m_NowScene = Scene.TIP;
					CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(339).pString, IsCancel, IsCancel);
				}
				else
				{
					C2M_DrawCard Send = new C2M_DrawCard();
					Send.DrawType = 5;
					NetworkTask.PostPacket(Send, this);
				}
				break;

			//詺杯
			case 1:
				if (GData.PlayerParams.GetReputation() < _GAMEDATA_<uint, _PRICEDATA_>.GetData(2).Reputation && (GData.PlayerParams.m_uFlag & 0x1) != 0)
				{
					m_NowScene = Scene.TIP;
					CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(340).pString, IsCancel, IsCancel);
				}
				else
				{
					C2M_DrawCard Send = new C2M_DrawCard();
					Send.DrawType = 3;
					NetworkTask.PostPacket(Send, this);

					Resources.UnloadUnusedAssets();
					System.GC.Collect();
				}
				break;
			case 3:
				if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < _GAMEDATA_<uint, _PRICEDATA_>.GetData(4).Point && (GData.PlayerParams.m_uFlag & 0x1) != 0)
				{
					m_NowScene = Scene.TIP;
					CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(339).pString, IsCancel, IsCancel);
				}
				else
				{
					C2M_DrawCard Send = new C2M_DrawCard();
					Send.DrawType = 8;
					NetworkTask.PostPacket(Send, this);

					Resources.UnloadUnusedAssets();
					System.GC.Collect();
				}
				break;
			case 4:		//煽动
				if (GData.PlayerParams.m_lMoney < _GAMEDATA_<uint, _PRICEDATA_>.GetData(805).nParam[0] && (GData.PlayerParams.m_uFlag & 0x1) != 0)
				{
					m_NowScene = Scene.TIP;
					CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(451).pString, IsCancel, IsCancel);
				}
				else
				{
					C2M_DrawCard Send = new C2M_DrawCard();
					Send.DrawType = 11;
					NetworkTask.PostPacket(Send, this);

					Resources.UnloadUnusedAssets();
					System.GC.Collect();
				}
				break;
		}
		return true;
	}

	/// <summary>
	/// Clears the lock before handing control to the main screen's shop. The control reached
	/// through GData.GetTask is expected to be a MainTask.
	/// </summary>
	private bool SwitchToShop()
	{
		m_MenuLock = false;
		MainTask task = (MainTask)GData.GetTask(TaskType.MainTask);
		task.m_MainScreenControll.ShopOnClick();
		return true;
	}

	/// <summary>
	/// Sets the main screen's next window to the hero sell view before opening the hero screen. The
	/// lock is released first so this page can respond to input again when the player returns.
	/// </summary>
	private bool SwitchToHeroSell()
	{
		m_MenuLock = false;
		MainTask task = (MainTask)GData.GetTask(TaskType.MainTask);
		task.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROSELL;
		task.m_MainScreenControll.HeroOnClick();
		return true;
	}

	/// <summary>
	/// Same as SwitchToHeroSell, but the next window is the hero combine view.
	/// </summary>
	private bool SwitchToHeroCombine()
	{
		m_MenuLock = false;
		MainTask task = (MainTask)GData.GetTask(TaskType.MainTask);
		task.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROCOMBINE;
		task.m_MainScreenControll.HeroOnClick();
		return true;
	}

	/// <summary>
	/// Copies the hero array into a list. An empty result changes nothing, leaving both the lock
	/// and the scene as they were. Local records and currency are updated only when bit 0 of
	/// m_uFlag is set, and the cost is skipped when IsUseDrawItem is true. A DrawType with no
	/// matching case returns before the player panel refreshes or the animation starts.
	/// </summary>
	public void DrawCardResponse(M2C_DrawCard Protocol, bool IsUseDrawItem)
	{
		List<DB_HERO_DATA> HeroData = new List<DB_HERO_DATA>(Protocol.heros);

		if (HeroData.Count > 0)
		{
			long cost = 0;

			DB_AWARD_RECORD awardRecord = new DB_AWARD_RECORD();
			DB_AWARD_RECORD awardRecord1 = new DB_AWARD_RECORD();

			// Each draw type updates a pair of records. Types 4 and 7 update records 8 and 7.
			// Types 5 and 8 update records 10 and 9. Type 2 updates records 4 and 3, and type 3
			// updates records 6 and 5. Types 10 and 11 only deduct money.
			switch (Protocol.DrawType)
			{
				//魔法棒
				case 4:
					if ((GData.PlayerParams.m_uFlag & 0x1) != 0)
					{
						if (GData.PlayerParams.m_AwardRecords.TryGetValue(8, out awardRecord))
						{
							// The first record of the pair counts draws per server day. For
							// example, with a count of 5 last updated today, the count becomes 6.
							// If it was last updated yesterday, the count resets to 1. Either way,
							// UpdateTime becomes the current server ticks.
							if (new DateTime(awardRecord.UpdateTime).Date == GData.ServerTime.Date)
							{
								awardRecord.Count += 1;
							}
							else
							{
								awardRecord.Count = 1;
							}
							awardRecord.UpdateTime = GData.ServerTime.Ticks;
						}
						else
						{
							awardRecord = new DB_AWARD_RECORD();
							awardRecord.AwardType = 8;
							awardRecord.Count = 1;
							awardRecord.UpdateTime = GData.ServerTime.Ticks;
							GData.PlayerParams.m_AwardRecords.Add(awardRecord.AwardType, awardRecord);
						}

						// The second record of the pair increments without any date check. Only
						// new records get an UpdateTime.
						if (GData.PlayerParams.m_AwardRecords.TryGetValue(7, out awardRecord1))
						{
							awardRecord1.Count += 1;
						}
						else
						{
							awardRecord1 = new DB_AWARD_RECORD();
							awardRecord1.AwardType = 7;
							awardRecord1.Count = 1;
							awardRecord1.UpdateTime = GData.ServerTime.Ticks;
							GData.PlayerParams.m_AwardRecords.Add(awardRecord1.AwardType, awardRecord1);
						}



						// Points are deducted by the single-draw price (entry 3) unless a draw
						// item paid for this draw.
						cost = _GAMEDATA_<uint, _PRICEDATA_>.GetData(3).Point;
						if (!IsUseDrawItem)
							GData.PlayerParams.DecPoints(cost);

						m_DrawWndControl.m_MainScreenControll.SetNewAwardIcon();
					}
					break;

				//姬杯
				case 5:
					if ((GData.PlayerParams.m_uFlag & 0x1) != 0)
					{
						if (GData.PlayerParams.m_AwardRecords.TryGetValue(10, out awardRecord))
						{
							if (new DateTime(awardRecord.UpdateTime).Date == GData.ServerTime.Date)
							{
								awardRecord.Count += 1;
							}
							else
							{
								awardRecord.Count = 1;
							}
							awardRecord.UpdateTime = GData.ServerTime.Ticks;
						}
						else
						{
							awardRecord = new DB_AWARD_RECORD();
							awardRecord.AwardType = 10;
							awardRecord.Count = 1;
							awardRecord.UpdateTime = GData.ServerTime.Ticks;
							GData.PlayerParams.m_AwardRecords.Add(awardRecord.AwardType, awardRecord);
						}

						if (GData.PlayerParams.m_AwardRecords.TryGetValue(9, out awardRecord1))
						{
							awardRecord1.Count += 1;
						}
						else
						{
							awardRecord1 = new DB_AWARD_RECORD();
							awardRecord1.AwardType = 9;
							awardRecord1.Count = 1;
							awardRecord1.UpdateTime = GData.ServerTime.Ticks;
							GData.PlayerParams.m_AwardRecords.Add(awardRecord1.AwardType, awardRecord1);
						}

						cost = _GAMEDATA_<uint, _PRICEDATA_>.GetData(4).Point;
						if (!IsUseDrawItem)
							GData.PlayerParams.DecPoints(cost);

						m_DrawWndControl.m_MainScreenControll.SetNewAwardIcon();
					}
					break;

				//詺杯
				case 2:
					if ((GData.PlayerParams.m_uFlag & 0x1) != 0)
					{
						if (GData.PlayerParams.m_AwardRecords.TryGetValue(4, out awardRecord))
						{
							if (new DateTime(awardRecord.UpdateTime).Date == GData.ServerTime.Date)
							{
								awardRecord.Count += 1;
							}
							else
							{
								awardRecord.Count = 1;
							}
							awardRecord.UpdateTime = GData.ServerTime.Ticks;
						}
						else
						{
							awardRecord = new DB_AWARD_RECORD();
							awardRecord.AwardType = 4;
							awardRecord.Count = 1;
							awardRecord.UpdateTime = GData.ServerTime.Ticks;
							GData.PlayerParams.m_AwardRecords.Add(awardRecord.AwardType, awardRecord);
						}

						if (GData.PlayerParams.m_AwardRecords.TryGetValue(3, out awardRecord1))
						{
							awardRecord1.Count += 1;
						}
						else
						{
							awardRecord1 = new DB_AWARD_RECORD();
							awardRecord1.AwardType = 3;
							awardRecord1.Count = 1;
							awardRecord1.UpdateTime = GData.ServerTime.Ticks;
							GData.PlayerParams.m_AwardRecords.Add(awardRecord1.AwardType, awardRecord1);
						}

						// Reputation has no separate deduct call shown here, so the cost is
						// removed by adding its negative.
						cost = _GAMEDATA_<uint, _PRICEDATA_>.GetData(1).Reputation;
						if (!IsUseDrawItem)
							GData.PlayerParams.AddReputation(-cost);

						m_DrawWndControl.m_MainScreenControll.SetNewAwardIcon();
					}
					break;

				//星儿
				case 3:
					if ((GData.PlayerParams.m_uFlag & 0x1) != 0)
					{
						if (GData.PlayerParams.m_AwardRecords.TryGetValue(6, out awardRecord))
						{
							if (new DateTime(awardRecord.UpdateTime).Date == GData.ServerTime.Date)
							{
								awardRecord.Count += 1;
							}
							else
							{
								awardRecord.Count = 1;
							}
							awardRecord.UpdateTime = GData.ServerTime.Ticks;
						}
						else
						{
							awardRecord = new DB_AWARD_RECORD();
							awardRecord.AwardType = 6;
							awardRecord.Count = 1;
							awardRecord.UpdateTime = GData.ServerTime.Ticks;
							GData.PlayerParams.m_AwardRecords.Add(awardRecord.AwardType, awardRecord);
						}

						if (GData.PlayerParams.m_AwardRecords.TryGetValue(5, out awardRecord1))
						{
							awardRecord1.Count += 1;
						}
						else
						{
							awardRecord1 = new DB_AWARD_RECORD();
							awardRecord1.AwardType = 5;
							awardRecord1.Count = 1;
							awardRecord1.UpdateTime = GData.ServerTime.Ticks;
							GData.PlayerParams.m_AwardRecords.Add(awardRecord1.AwardType, awardRecord1);
						}

						cost = _GAMEDATA_<uint, _PRICEDATA_>.GetData(2).Reputation;
						if (!IsUseDrawItem)
							GData.PlayerParams.AddReputation(-cost);

						m_DrawWndControl.m_MainScreenControll.SetNewAwardIcon();
					}
					break;
				case 7:
					if ((GData.PlayerParams.m_uFlag & 0x1) != 0)
					{
						if (GData.PlayerParams.m_AwardRecords.TryGetValue(8, out awardRecord))
						{
							if (new DateTime(awardRecord.UpdateTime).Date == GData.ServerTime.Date)
							{
								awardRecord.Count += 1;
							}
							else
							{
								awardRecord.Count = 1;
							}
							awardRecord.UpdateTime = GData.ServerTime.Ticks;
						}
						else
						{
							awardRecord = new DB_AWARD_RECORD();
							awardRecord.AwardType = 8;
							awardRecord.Count = 1;
							awardRecord.UpdateTime = GData.ServerTime.Ticks;
							GData.PlayerParams.m_AwardRecords.Add(awardRecord.AwardType, awardRecord);
						}

						if (GData.PlayerParams.m_AwardRecords.TryGetValue(7, out awardRecord1))
						{
							awardRecord1.Count += 1;
						}
						else
						{
							awardRecord1 = new DB_AWARD_RECORD();
							awardRecord1.AwardType = 7;
							awardRecord1.Count = 1;
							awardRecord1.UpdateTime = GData.ServerTime.Ticks;
							GData.PlayerParams.m_AwardRecords.Add(awardRecord1.AwardType, awardRecord1);
						}
						cost = _GAMEDATA_<uint, _PRICEDATA_>.GetData(11).Point;
						if (!IsUseDrawItem)
							GData.PlayerParams.DecPoints(cost);

						m_DrawWndControl.m_MainScreenControll.SetNewAwardIcon();
					}
					break;
				case 8:
					if ((GData.PlayerParams.m_uFlag & 0x1) != 0)
					{
						if (GData.PlayerParams.m_AwardRecords.TryGetValue(10, out awardRecord))
						{
							if (new DateTime(awardRecord.UpdateTime).Date == GData.ServerTime.Date)
							{
								awardRecord.Count += 1;
							}
							else
							{
								awardRecord.Count = 1;
							}
							awardRecord.UpdateTime = GData.ServerTime.Ticks;
						}
						else
						{
							awardRecord = new DB_AWARD_RECORD();
							awardRecord.AwardType = 10;
							awardRecord.Count = 1;
							awardRecord.UpdateTime = GData.ServerTime.Ticks;
							GData.PlayerParams.m_AwardRecords.Add(awardRecord.AwardType, awardRecord);
						}

						if (GData.PlayerParams.m_AwardRecords.TryGetValue(9, out awardRecord1))
						{
							awardRecord1.Count += 1;
						}
						else
						{
							awardRecord1 = new DB_AWARD_RECORD();
							awardRecord1.AwardType = 9;
							awardRecord1.Count = 1;
							awardRecord1.UpdateTime = GData.ServerTime.Ticks;
							GData.PlayerParams.m_AwardRecords.Add(awardRecord1.AwardType, awardRecord1);
						}

						cost = _GAMEDATA_<uint, _PRICEDATA_>.GetData(12).Point;
						if (!IsUseDrawItem)
							GData.PlayerParams.DecPoints(cost);

						m_DrawWndControl.m_MainScreenControll.SetNewAwardIcon();
					}
					break;
				case 10:		//煽动
					if ((GData.PlayerParams.m_uFlag & 0x1) != 0)
					{
						// Money is deducted directly from m_lMoney by the first parameter of price
						// entry 804, or 805 for DrawType 11.
						cost = _GAMEDATA_<uint, _PRICEDATA_>.GetData(804).nParam[0];
						if (!IsUseDrawItem)
							GData.PlayerParams.m_lMoney -= cost;

						m_DrawWndControl.m_MainScreenControll.SetNewAwardIcon();
					}
					break;
				case 11:
					if ((GData.PlayerParams.m_uFlag & 0x1) != 0)
					{
						cost = _GAMEDATA_<uint, _PRICEDATA_>.GetData(805).nParam[0];
						if (!IsUseDrawItem)
							GData.PlayerParams.m_lMoney -= cost;

						m_DrawWndControl.m_MainScreenControll.SetNewAwardIcon();
					}
					break;

				default:
					return;
			}

			// Runs only after one of the known draw types has been handled. It refreshes the
			// player display, releases the lock and enters the DRAW scene, so that ChangeScene and
			// TouchBack are ignored during the animation.
			m_DrawWndControl.m_MainScreenControll.UpdatePlayer();
			m_MenuLock = false;
			m_NowScene = DrawPageControl.Scene.DRAW;
			if (m_DrawAnimeControl == null)
			{
				// The animation prefab is created from its resource path on first use, placed
				// under this page's parent, and given a back reference so that it can call
				// DrawEnd. Later draws reuse the same instance.
				m_DrawAnimeControl = (Instantiate((Resources.Load("THSGUIEx/DrawWnd/03_DrawAnime")) as GameObject).GetComponent<DrawAnimeControl>());
				m_DrawAnimeControl.transform.parent = transform.parent;
				m_DrawAnimeControl.m_DrawPageControl = this;
			}
			m_DrawAnimeControl.SetData(HeroData);

			// The page hides itself while the animation plays. DrawEnd reactivates it.
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Called when the draw animation ends. It returns to MAIN, shows the page again and recomputes
	/// the count label from the updated balance, using the same formula as Open for each page type.
	/// </summary>
	public void DrawEnd()
	{
		m_NowScene = Scene.MAIN;
		gameObject.SetActive(true);

		switch (m_NowDraw)
		{
			//魔法棒
			case 2:
				m_PageMenuTimes.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(319).pString, (int)((GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint()) / _GAMEDATA_<uint, _PRICEDATA_>.GetData(3).Point));
				break;

			//詺杯
			case 1:
				m_PageMenuTimes.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(319).pString, (int)(GData.PlayerParams.GetReputation() / _GAMEDATA_<uint, _PRICEDATA_>.GetData(1).Reputation));
				break;
			case 3:
				m_PageMenuTimes.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(319).pString, (int)((GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint()) / _GAMEDATA_<uint, _PRICEDATA_>.GetData(3).Point));
				break;
			case 4:		//煽动
				m_PageMenuTimes.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(319).pString, (int)(GData.PlayerParams.m_lMoney / _GAMEDATA_<uint, _PRICEDATA_>.GetData(804).nParam[0]));
				break;
		}
	}

	/// <summary>
	/// Shared callback for both buttons of the can't-afford tip. It restores MAIN and unlocks the
	/// menu, so another draw can start.
	/// </summary>
	private bool IsCancel()
	{
		m_NowScene = Scene.MAIN;
		m_MenuLock = false;
		return true;
	}

	/// <summary>
	/// Releases the lock so the buttons respond again after a request times out.
	/// </summary>
	void OnTimeout()
	{
		m_MenuLock = false;
	}

	/// <summary>
	/// Moves both panels from their offset positions to their resting ones by linear interpolation
	/// over m_MoveSpeed seconds. For example, at 0.05 s of a 0.1 s slide the factor is 0.5, so the
	/// title sits 375 units left of rest. It snaps to the exact positions at the end, because the
	/// last frame's factor is below 1, and then hides the main screen's TransparentMark.
	/// </summary>
	IEnumerator OpenEffect()
	{
		Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
		Vector3 MenuMoveDis = new Vector3(750, 0, 0);
		float fStartTime = Time.time;

		while (Time.time - fStartTime < m_MoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_MoveSpeed;

			m_PageTitle.transform.position = Vector3.Lerp(m_PageTitleStartPos + TitleMoveDis, m_PageTitleStartPos, fFactor);
			m_PageMenu.transform.position = Vector3.Lerp(m_PageMenuStartPos + MenuMoveDis, m_PageMenuStartPos, fFactor);

			yield return new WaitForEndOfFrame();
		}

		m_PageTitle.transform.position = m_PageTitleStartPos;
		m_PageMenu.transform.position = m_PageMenuStartPos;
		m_DrawWndControl.m_MainScreenControll.TransparentMark.SetActive(false);
		yield break;
	}

	/// <summary>
	/// The mirror of OpenEffect: the panels slide out over m_MoveSpeed seconds and snap to the
	/// offset positions.
	/// </summary>
	IEnumerator LeaveEffect(string NextWnd)
	{
		Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
		Vector3 MenuMoveDis = new Vector3(750, 0, 0);
		float fStartTime = Time.time;

		while (Time.time - fStartTime < m_MoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_MoveSpeed;

			m_PageTitle.transform.position = Vector3.Lerp(m_PageTitleStartPos, m_PageTitleStartPos + TitleMoveDis, fFactor);
			m_PageMenu.transform.position = Vector3.Lerp(m_PageMenuStartPos, m_PageMenuStartPos + MenuMoveDis, fFactor);

			yield return new WaitForEndOfFrame();
		}

		m_PageTitle.transform.position = m_PageTitleStartPos + TitleMoveDis;
		m_PageMenu.transform.position = m_PageMenuStartPos + MenuMoveDis;

		// Resume runs and the lock is released before the switch. The switch destroys either this
		// page or the whole draw window.
		Resume();
		m_MenuLock = false;

		// "Back" reopens the draw window and destroys only this page. Any other name asks the main
		// screen to load that window and destroys the draw window object, which may also own this
		// page.
		switch (NextWnd)
		{
			case "Back":
				m_DrawWndControl.Open();
				Destroy(gameObject);
				break;
			default:
				m_DrawWndControl.m_MainScreenControll.LoadNextWnd(NextWnd);
				Destroy(m_DrawWndControl.gameObject);
				break;
		}
		yield break;
	}

	/// <summary>
	/// Stops the slide and picture coroutines so they don't keep touching objects after this page
	/// is destroyed.
	/// </summary>
	void OnDestroy()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// Ignored while a slide is running or when fewer than two pictures exist. A horizontal drag of
	/// more than 20 units starts a slide. A rightward drag (positive x) calls PicMov(false), which
	/// steps back one picture. A leftward drag steps forward. A drag of exactly 20 or less does
	/// nothing.
	/// </summary>
	void OnDrag(Vector2 Delta)
	{
		if (m_Moving || m_Govs.Count < 2)
			return;

		if (Delta.x > 20)
		{
			m_Moving = true;
			StartCoroutine(PicMov(false));
		}
		else if (Delta.x < -20)
		{
			m_Moving = true;
			StartCoroutine(PicMov(true));
		}
	}

	/// <summary>
	/// Starts the strip on the first picture. m_GovPic1 is centred at x 0 and m_GovPic2 waits at x
	/// 690. z -2 is kept on every position. If the atlas fails to load, the first sprite keeps its
	/// previous image.
	/// </summary>
	void PicInit()
	{
		m_NowPic = 1;
		m_NowGov = 0;
		m_GovPic1.transform.localPosition = new Vector3(0, 0, -2);
		m_GovPic2.transform.localPosition = new Vector3(690, 0, -2);
		GameObject atlas = GData.dataLoadManager.LoadObject("Data/government/government");
		if (atlas != null)
		{
			m_GovPic1.atlas = atlas.GetComponent<UIAtlas>();
			m_GovPic1.spriteName = m_Govs[m_NowGov].uPic.ToString();
		}
	}

	/// <summary>
	/// Shown from the first button of the full-roster dialog. It formats the expand price and the
	/// current total hero limit into a yes/no prompt whose yes button calls FenceExpandEnter. The
	/// no button has no callback.
	/// </summary>
	private bool FenceExpandAlert()
	{
		CommonAskWnd.CreateCommonYesNoWnd(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(359).pString, _PRICEDATA_.GetFenceExpand())
			, string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(336).pString, 5, GData.PlayerParams.GetALLHeroLimit()), FenceExpandEnter, null);
		return true;
	}

	/// <summary>
	/// Releases the lock, then checks in order. If the limit has reached its maximum, it shows a
	/// message. If expand items of type 15 are owned, it offers to use one. If points are short, it
	/// shows the tip. Otherwise it posts C2M_FenceExpand.
	/// </summary>
	private bool FenceExpandEnter()
	{
		m_MenuLock = false;

		int ItemCount = GData.PlayerParams.GetItemTypeCount(15);
		if (GData.PlayerParams.m_nHeroLimit >= GData.PlayerParams.GetHeroLimit())
		{
			CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(341).pString, null, null);
		}
		else if (ItemCount > 0)
		{
			CommonAskWnd.CreateCommonYesNoWndWithNoTitle(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2522).pString, ItemCount), HeroExpandOK, HeroExpanCancel);
		}
		else if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < _PRICEDATA_.GetFenceExpand())
		{
			CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(339).pString, null, null);
		}
		else
		{
			C2M_FenceExpand send = new C2M_FenceExpand();
			NetworkTask.PostPacket(send);
		}

		return true;
	}

	/// <summary>
	/// Uses the first owned item whose type is HERO_FILED_RESUME. If none is found, nothing is
	/// posted and the prompt still closes.
	/// </summary>
	private bool HeroExpandOK()
	{
		DB_ITEM_DATA item = GData.PlayerParams.m_Items.Values.ToList<DB_ITEM_DATA>().Find(x => x.ItemData.cType == (byte)_ITEMDATA_.ITEMTYPE.HERO_FILED_RESUME);
		if (item != null)
		{
			NetworkTask.PostPacket(new C2M_UseItem { ItemUID = item.UniqID });
		}
		return true;
	}

	/// <summary>
	/// The paid expand path when the player declines to use an item. It repeats the point check
	/// against the expand price.
	/// </summary>
	private bool HeroExpanCancel()
	{
		if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < _PRICEDATA_.GetFenceExpand())
		{
			CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(339).pString, null, null);
		}
		else
		{
			C2M_FenceExpand send = new C2M_FenceExpand();
			NetworkTask.PostPacket(send);
		}

		return true;
	}

	/// <summary>
	/// Releases the lock at once, waits fDelayTime seconds, and then runs the same checks as
	/// FenceExpandEnter on the player state at that moment.
	/// </summary>
	IEnumerator AlertAgain(float fDelayTime)
	{
		m_MenuLock = false;

		Debug.Log("AlertAgain");

		yield return new WaitForSeconds(fDelayTime);

		int ItemCount = GData.PlayerParams.GetItemTypeCount(15);
		if (GData.PlayerParams.m_nHeroLimit >= GData.PlayerParams.GetHeroLimit())
		{
			CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(341).pString, null, null);
		}
		else if (ItemCount > 0)
		{
			CommonAskWnd.CreateCommonYesNoWndWithNoTitle(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2522).pString, ItemCount), HeroExpandOK, HeroExpanCancel);
		}
		else if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < _PRICEDATA_.GetFenceExpand())
		{
			CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(339).pString, null, null);
		}
		else
		{
			C2M_FenceExpand send = new C2M_FenceExpand();
			NetworkTask.PostPacket(send);
		}

		yield break;
	}

	/// <summary>
	/// Polls once per frame while the strip objects still exist. Once 3 seconds have passed since
	/// m_StartTime and no slide is running, it starts a forward slide. PicMov resets m_StartTime at
	/// its end, so each picture rests about 3 seconds after its slide completes.
	/// </summary>
	IEnumerator PostGov()
	{
		m_StartTime = Time.time;

		while (m_DrawGov != null && m_GovPic1 != null && m_GovPic2)
		{
			if (Time.time - m_StartTime > 3.0f && !m_Moving)
			{
				m_Moving = true;
				StartCoroutine(PicMov(true));
			}
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Two sprites take turns. The off-screen one is placed on the incoming side (x 690 for a
	/// forward slide, x -690 for a backward one) and gets the next picture. Both then slide 690
	/// units over m_GovMoveSpeed seconds, snap to their end positions, and swap roles through
	/// m_NowPic.
	/// </summary>
	IEnumerator PicMov(bool Left)
	{
		if (m_NowPic == 1)	//m_Pic1 moving now;
		{
			if (Left)	//move left
			{
				m_GovPic2.transform.localPosition = new Vector3(690, 0, -2);

				// The index wraps at the end of the list. For example, with 3 pictures, index 2
				// advances to 0. The backward branch wraps 0 to 2.
				m_NowGov++;
				if (m_NowGov >= m_Govs.Count)
				{
					m_NowGov = 0;
				}
				GameObject atlas = GData.dataLoadManager.LoadObject("Data/government/government");
				if (atlas != null)
				{
					m_GovPic2.atlas = atlas.GetComponent<UIAtlas>();
					m_GovPic2.spriteName = m_Govs[m_NowGov].uPic.ToString();
					// The sprite is resized to its image's native size after each change. PicInit
					// does not do this for the first picture.
					m_GovPic2.MakePixelPerfect();
				}

				float StartTime = Time.time;

				while (Time.time - StartTime < m_GovMoveSpeed)
				{
					float Factor = (Time.time - StartTime) / m_GovMoveSpeed;
					m_GovPic1.transform.localPosition = Vector3.Lerp(new Vector3(0, 0, -2), new Vector3(-690, 0, -2), Factor);
					m_GovPic2.transform.localPosition = Vector3.Lerp(new Vector3(690, 0, -2), new Vector3(0, 0, -2), Factor);
					yield return null;
				}

				m_GovPic1.transform.localPosition = new Vector3(-690, 0, -2);
				m_GovPic2.transform.localPosition = new Vector3(0, 0, -2);
			}
			else
			{
				m_GovPic2.transform.localPosition = new Vector3(-690, 0, -2);

				m_NowGov--;
				if (m_NowGov < 0)
				{
					m_NowGov = m_Govs.Count - 1;
				}
				GameObject atlas = GData.dataLoadManager.LoadObject("Data/government/government");
				if (atlas != null && m_GovPic1 != null)
				{
					m_GovPic2.atlas = atlas.GetComponent<UIAtlas>();
					m_GovPic2.spriteName = m_Govs[m_NowGov].uPic.ToString();
					m_GovPic2.MakePixelPerfect();
				}

				float StartTime = Time.time;

				while (Time.time - StartTime < m_GovMoveSpeed)
				{
					float Factor = (Time.time - StartTime) / m_GovMoveSpeed;
					m_GovPic1.transform.localPosition = Vector3.Lerp(new Vector3(0, 0, -2), new Vector3(690, 0, -2), Factor);
					m_GovPic2.transform.localPosition = Vector3.Lerp(new Vector3(-690, 0, -2), new Vector3(0, 0, -2), Factor);
					yield return null;
				}

				m_GovPic1.transform.localPosition = new Vector3(690, 0, -2);
				m_GovPic2.transform.localPosition = new Vector3(0, 0, -2);
			}
			// The incoming sprite m_GovPic2 is now the centred one, so the next slide starts from
			// the other branch.
			m_NowPic = 2;
		}
		else	//m_Pic2 moving now;
		{
			if (Left)	//move left
			{
				m_GovPic1.transform.localPosition = new Vector3(690, 0, -2);

				m_NowGov++;
				if (m_NowGov >= m_Govs.Count)
				{
					m_NowGov = 0;
				}
				GameObject atlas = GData.dataLoadManager.LoadObject("Data/government/government");
				if (atlas != null)
				{
					m_GovPic1.atlas = atlas.GetComponent<UIAtlas>();
					m_GovPic1.spriteName = m_Govs[m_NowGov].uPic.ToString();
					m_GovPic1.MakePixelPerfect();
				}

				float StartTime = Time.time;

				while (Time.time - StartTime < m_GovMoveSpeed)
				{
					float Factor = (Time.time - StartTime) / m_GovMoveSpeed;
					m_GovPic2.transform.localPosition = Vector3.Lerp(new Vector3(0, 0, -2), new Vector3(-690, 0, -2), Factor);
					m_GovPic1.transform.localPosition = Vector3.Lerp(new Vector3(690, 0, -2), new Vector3(0, 0, -2), Factor);
					yield return null;
				}

				m_GovPic2.transform.localPosition = new Vector3(-690, 0, -2);
				m_GovPic1.transform.localPosition = new Vector3(0, 0, -2);
			}
			else
			{
				m_GovPic1.transform.localPosition = new Vector3(-690, 0, -2);

				m_NowGov--;
				if (m_NowGov < 0)
				{
					m_NowGov = m_Govs.Count - 1;
				}
				GameObject atlas = GData.dataLoadManager.LoadObject("Data/government/government");
				if (atlas != null && m_GovPic1 != null)
				{
					m_GovPic1.atlas = atlas.GetComponent<UIAtlas>();
					m_GovPic1.spriteName = m_Govs[m_NowGov].uPic.ToString();
					m_GovPic1.MakePixelPerfect();
				}

				float StartTime = Time.time;

				while (Time.time - StartTime < m_GovMoveSpeed)
				{
					float Factor = (Time.time - StartTime) / m_GovMoveSpeed;
					m_GovPic2.transform.localPosition = Vector3.Lerp(new Vector3(0, 0, -2), new Vector3(690, 0, -2), Factor);
					m_GovPic1.transform.localPosition = Vector3.Lerp(new Vector3(-690, 0, -2), new Vector3(0, 0, -2), Factor);
					yield return null;
				}

				m_GovPic2.transform.localPosition = new Vector3(690, 0, -2);
				m_GovPic1.transform.localPosition = new Vector3(0, 0, -2);
			}
			m_NowPic = 1;
		}
		// Resetting the timer and clearing m_Moving lets OnDrag and PostGov start the next slide.
		// It also makes the 3 second auto-advance count from now.
		m_StartTime = Time.time;
		m_Moving = false;
		yield break;
	}
}
