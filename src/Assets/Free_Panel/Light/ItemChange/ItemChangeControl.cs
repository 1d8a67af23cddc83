/*
 * Runs a two-level exchange menu: a main list of required items built from market data and, for
 * the chosen item, a sub list of awards that can be traded for it. List rows and titles slide in
 * and out along x through time-based coroutines. m_MenuLock blocks new input from the start of a
 * transition until its last animation clears it. m_NowScene routes the back button and window
 * changes to the panel in front. Picking an award runs GetAward's checks, and a confirmation posts
 * C2M_ItemChange. GetAwardResponse turns an M2C_ItemChange into award text, and AwardTipClose then
 * refreshes the rows and may open new-book points.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Oblefen.Tasks;
using TELRELIN.GameData;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.Tasks.Base;

public class ItemChangeControl : MonoBehaviour {
	/// <summary>
	/// The panel in front, which TouchBack and ChangeWnd switch on. TIP covers both the exchange
	/// confirmation and the award result, and neither method acts on it.
	/// </summary>
	public enum Scene {
		MAIN = 0,
		SUB,
		TIP,
		DETAIL,
		ITEM_TIP,
	}

	public GameObject m_MainTitle;
	public GameObject m_MainMenu;
	public GameObject m_SubTitle;
	public GameObject m_SubMenu;
	public UILabel m_SubTitleLabel;
	public UILabel m_ItemCount;
	public Transform m_MainMenuTrans;
	public Transform m_SubMenuTrans;
	public UIPanel m_MainPanel;
	public UIPanel m_SubPanel;

	public UILabel m_AwardTitle;
	public UILabel m_AwardContent;
	public OpenPointControl m_OpenPointControl;
	public GameObject m_AwardTip;
	public GameObject m_CachedLine;
	public GameObject m_ItemTip;
	public AwardSet m_AwardSet;
	public UILabel m_ItemTipLabel;

	public ItemChangeSet m_CacheItemChange;
	public ItemChangeAward m_ItemChangeAward;
	private List<GameObject> m_MainList = new List<GameObject>();
	private List<GameObject> m_SubList = new List<GameObject>();
	/// <summary>
	/// Book ids collected by GetAwardResponse for heroes seen for the first time. When it is not
	/// empty, AwardTipClose hands off to m_OpenPointControl instead of returning to the sub list.
	/// </summary>
	private List<uint> m_ShowNewBooks = new List<uint>();

	/// <summary>
	/// On-screen resting positions, read in Awake before the titles are pushed off screen. The
	/// slide coroutines use them as targets.
	/// </summary>
	private Vector3 m_MainTitleStartPos;
	private Vector3 m_SubTitleStartPos;
	private Vector3 m_MainPanelStartPos;
	private Vector3 m_SubPanelStartPos;
	public SetWndControll m_SetWndControll;
	private HeroDetail m_HeroDetail;

	/// <summary>
	/// Stagger between the start times of successive rows' slides, in seconds. Rows outside the
	/// staggered window use a capped multiple of it.
	/// </summary>
	public float m_fMoveDeltaTime = 0.05f;
	/// <summary>
	/// Used as the length, in seconds, of every slide animation.
	/// </summary>
	public float m_fMoveSpeed = 0.1f;
	/// <summary>
	/// Set when a transition begins and cleared by its last animation or by a popup callback. While
	/// it is set, ChangeWnd, Close, GotoSub, SubOpen and SubClose return without acting.
	/// </summary>
	private bool m_MenuLock = false;
	private uint m_NowNeedItem = 0;
	public Scene m_NowScene = Scene.MAIN;
	/// <summary>
	/// Market entry chosen in GetAward, sent by IsChangeOK once the player confirms.
	/// </summary>
	private uint MarketID;

	/// <summary>
	/// Acts only when MAIN or SUB is in front and no transition is running. The target name is
	/// carried down to the title-leave coroutine that runs after every row has slid out.
	/// </summary>
	public void ChangeWnd(string pNextWnd)
	{
		switch(m_NowScene)
		{
		case Scene.MAIN:
			if(m_MenuLock) return;
			m_MenuLock = true;
			Leave(pNextWnd);
			break;
		case Scene.SUB:
			if(m_MenuLock) return;
			m_MenuLock = true;
			SubLeave(pNextWnd);
			break;
		case Scene.TIP:
			break;
		case Scene.DETAIL:
			break;
		case Scene.ITEM_TIP:
			break;
		}
	}

	/// <summary>
	/// Back on the main list leaves to the set window, and back on the sub list returns to the main
	/// list. A TIP scene is ignored.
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
		case Scene.DETAIL:
			m_HeroDetail.Back();
			break;
		case Scene.ITEM_TIP:
			ItemTipClose();
			break;
		}
	}

	void Awake()
	{
		// Start positions must be read before the -750 shift below, or the open animations would
		// target the hidden position.
		m_MainTitleStartPos = m_MainTitle.transform.position;
		m_SubTitleStartPos = m_SubTitle.transform.position;
		m_MainPanelStartPos = m_MainPanel.gameObject.transform.position;
		m_SubPanelStartPos = m_SubPanel.gameObject.transform.position;
	
		m_MainTitle.transform.position += new Vector3(-750, 0, 0);
		m_SubTitle.transform.position += new Vector3(-750, 0, 0);

		m_MainTitle.SetActive(false);
		m_MainMenu.SetActive(false);
		m_SubTitle.SetActive(false);
		m_SubMenu.SetActive(false);

		// Posts the item-change update request as soon as the component wakes, before any Open.
		NetworkTask.PostPacket(new C2M_UpdateItemChange());
	}

	public void Open()
	{
		// Rebuilds the rows, then moves each one 750 left so MainMenuOpen can slide it to x 0.
		m_NowScene = Scene.MAIN;
		LoadMain();

		foreach(GameObject item in m_MainList)
		{
			item.transform.localPosition = new Vector3(-750, item.transform.localPosition.y, item.transform.localPosition.z);
		}

		m_MainTitle.SetActive(true);
		m_MainMenu.SetActive(true);

		// The clip y offset is divided by -130 and truncated to give the start of the staggered
		// window. LoadMain has just reset it to 0, so the window is 0..5: rows 0..5 wait 0..5
		// steps and every later row waits 5. With y -390 the window would be 3..8.
		int nIndexStart = (int)(m_MainPanel.clipRange.y / -130);
		int nIndexEnd = (int)(m_MainPanel.clipRange.y / -130) + 5;
		float delay = 0;

		StartCoroutine(MainTitleOpen());
		for(int i = 0; i < m_MainList.Count; i++)
		{
			if(i < nIndexStart) {
				delay = m_fMoveDeltaTime * 0;
			}else if(i > nIndexEnd ) {
				delay = m_fMoveDeltaTime * 5;
			}else{
				delay = m_fMoveDeltaTime * (i - nIndexStart);
			}
			
			StartCoroutine(MainMenuOpen(i, delay));
		}
	}

	void Leave(string pNextWnd)
	{
		// Rows leave in reverse stagger. With window 0..5, row 0 waits 5 steps and rows past 5 go
		// at once, so row 0 is among the last to finish, and its MainMenuLeave starts
		// MainTitleLeave. With no rows, the title leaves directly.
		if(m_MainList.Count > 0)
		{
			int nIndexStart = (int)(m_MainPanel.clipRange.y / -130);
			int nIndexEnd = (int)(m_MainPanel.clipRange.y / -130) + 5;
			float delay = 0;
		
			for(int i = m_MainList.Count - 1; i >= 0; i--)
			{
				if(i < nIndexStart) {
					delay = m_fMoveDeltaTime * 5;
				}else if(i > nIndexEnd ) {
					delay = m_fMoveDeltaTime * 0;
				}else{
					delay = m_fMoveDeltaTime * (nIndexEnd - i);
				}
				
				StartCoroutine(MainMenuLeave(i, delay, pNextWnd));
			}
		}
		else
		{
			StartCoroutine(MainTitleLeave(pNextWnd));
		}
	}

	void Close()
	{
		if(m_MenuLock) return;
		m_MenuLock = true;

		// "Back" makes MainTitleLeave reopen the set window.
		Leave("Back");
	}

	void LoadMain()
	{
		m_MainList.Clear();
		
		// Destroy only takes effect at the end of the frame. DetachChildren empties the container
		// now so old rows don't mix with the new ones.
		for(int i = 0; i < m_MainMenuTrans.childCount; i++)
		{
			Destroy(m_MainMenuTrans.GetChild(i).gameObject);
		}
		m_MainMenuTrans.DetachChildren();
		
		// Resetting position and clip range scrolls the list back to the top, which the stagger
		// window in Open relies on.
		m_MainPanel.gameObject.transform.position = m_MainPanelStartPos;
		m_MainPanel.clipRange = new Vector4(0, 0, m_MainPanel.clipRange.z, m_MainPanel.clipRange.w);

		List<uint> InfoList = _MARKETDATA_.GetNeedItemList();
		for(int i = 0; i < InfoList.Count; i++)
		{
			ItemChangeSet item = Object.Instantiate(m_CacheItemChange) as ItemChangeSet;
			item.transform.parent = m_MainMenuTrans;
			// Rows are stacked 154 units apart going down, so row 2 sits at y -308.
			item.transform.localPosition = new Vector3(0, -i*154, 0);
			item.SetData(InfoList[i]);
			item.m_ClickFun = new ItemChangeSet.Click(GotoSub);
			item.gameObject.SetActive(true);
			m_MainList.Add(item.gameObject);
		}
	}

	public void GotoSub(_ITEMDATA_ ItemData)
	{
		if(m_MenuLock || ItemData == null) return;
		m_MenuLock = true;

		m_SubTitleLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2527).pString, ItemData.pName);
		m_ItemCount.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2529).pString, GData.PlayerParams.GetItemCount(ItemData.id));
		
		// Sub rows are built and pushed off screen before the main list starts leaving.
		LoadSub(ItemData.id);
		foreach(GameObject item in m_SubList)
		{
			item.transform.localPosition = new Vector3(-750, item.transform.localPosition.y, item.transform.localPosition.z);
		}

		// Leave("Sub") ends in MainTitleLeave, which clears the lock before calling SubOpen.
		// SubOpen's own lock check therefore passes, and it takes the lock again.
		Leave("Sub");
	}

	void SubOpen()
	{
		if(m_MenuLock) return;
		m_MenuLock = true;

		m_NowScene = Scene.SUB;
		m_SubTitle.SetActive(true);
		m_SubMenu.SetActive(true);

		// Same staggering as Open, but divided by -285, with a window of 0..4 and a cap of 4
		// steps.
		int nIndexStart = (int)(m_SubPanel.clipRange.y / -285);
		int nIndexEnd = (int)(m_SubPanel.clipRange.y / -285) + 4;
		float delay = 0;

		StartCoroutine(SubTitleOpen());
		for(int i = 0; i < m_SubList.Count; i++)
		{
			if(i < nIndexStart) {
				delay = m_fMoveDeltaTime * 0;
			}else if(i > nIndexEnd ) {
				delay = m_fMoveDeltaTime * 4;
			}else{
				delay = m_fMoveDeltaTime * (i - nIndexStart);
			}
			
			StartCoroutine(SubMenuOpen(i, delay));
		}
		// With no rows, no SubMenuOpen runs to clear the lock, so it is cleared here.
		if(m_SubList.Count == 0)
		{
			m_MenuLock = false;
		}
	}

	void SubLeave(string pNextWnd)
	{
		if(m_SubList.Count > 0)
		{
			// Reverse stagger as in Leave: row 0 waits the longest, and its SubMenuLeave starts
			// SubTitleLeave. MainTitleOpen is started alongside the rows.
			int nIndexStart = (int)(m_SubPanel.clipRange.y / -285);
			int nIndexEnd = (int)(m_SubPanel.clipRange.y / -285) + 4;
			float delay = 0;

			StartCoroutine(MainTitleOpen());
			for(int i = m_SubList.Count - 1; i >= 0; i--)
			{
				if(i < nIndexStart) {
					delay = m_fMoveDeltaTime * 4;
				}else if(i > nIndexEnd ) {
					delay = m_fMoveDeltaTime * 0;
				}else{
					delay = m_fMoveDeltaTime * (nIndexEnd - i);
				}
		
				StartCoroutine(SubMenuLeave(i, delay, pNextWnd));
			}
		}
		else
		{
			StartCoroutine(SubTitleLeave(pNextWnd));
		}
	}

	void SubClose()
	{
		if(m_MenuLock) return;
		m_MenuLock = true;

		// "Back" makes SubTitleLeave call Open, rebuilding and sliding in the main list.
		SubLeave ("Back");
	}

	void LoadSub(uint ItemID)
	{
		m_SubList.Clear();

		for(int i = 0; i < m_SubMenuTrans.childCount; i++)
		{
			Destroy(m_SubMenuTrans.GetChild(i).gameObject);
		}
		m_SubMenuTrans.DetachChildren();
		
		m_SubPanel.gameObject.transform.position = m_SubPanelStartPos;
		m_SubPanel.clipRange = new Vector4(0, 0, m_SubPanel.clipRange.z, m_SubPanel.clipRange.w);
		
		List<_MARKETDATA_> InfoList = _MARKETDATA_.GetItemChangeList(ItemID);
		for(int i = 0; i < InfoList.Count; i++)
		{
			ItemChangeAward item = Object.Instantiate(m_ItemChangeAward) as ItemChangeAward;
			item.transform.parent = m_SubMenuTrans;
			// Award rows are 365 apart. A row's click exchanges through GetAward, and its detail
			// action opens ItemTipOpen.
			item.transform.localPosition = new Vector3(0, -i*365, 0);
			item.SetData(InfoList[i].id);
			item.m_ClickFun = new ItemChangeAward.Click(GetAward);
			item.m_DetailFunc = new ItemChangeAward.Detail(ItemTipOpen);
			item.gameObject.SetActive(true);
			m_SubList.Add(item.gameObject);

			// A separator goes above every row except the first, so n rows get n-1 lines: row 1's
			// at y -270 and row 2's at -635. Lines are container children and are cleared with it,
			// but they are not in m_SubList and do not animate.
			if(i != 0)
			{
				GameObject line = Object.Instantiate(m_CachedLine) as GameObject;
				line.transform.parent = m_SubMenuTrans;
				line.transform.localPosition = new Vector3(0, -270- (i-1)*365, -5);
				line.SetActive(true);
			}
		}
	}

	void GetAward(uint AwardID)
	{
		// Checks run in order and the first match wins: unknown market id, hero storage full, item
		// storage full, a ONCE or SCRIPT_ONCE award already in m_ItemChanges, then too few of the
		// needed item. Only when none applies is the confirmation shown.
		_MARKETDATA_ AwardInfo = _GAMEDATA_<uint, _MARKETDATA_>.GetData(AwardID);
		if(AwardInfo == null)
		{
			CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(2532).pString, null, null);
			return;
		}

		int ItemCount = GData.PlayerParams.GetItemCount(AwardInfo.NeedItem);

		if(GData.PlayerParams.IsHeroFull()){
			// The count shown is the hero total minus the hero limit. The three buttons lead to
			// shop, hero sell and hero combine, and each callback clears the lock.
			string sString = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2507).pString,
			                               (GData.PlayerParams.m_Heros.Count - GData.PlayerParams.GetALLHeroLimit()).ToString());
			CommonAskWnd wnd = CommonAskWnd.CreateCommonThreeChoiceWnd(sString, 
			                                                           new CommonAskWnd.Func(SwitchToShop),
			                                                           new CommonAskWnd.Func(SwitchToHeroSell),
			                                                           new CommonAskWnd.Func(SwitchToHeroCombine));
			wnd.m_ButtonLabel [0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData (1056).pString;
			wnd.m_ButtonLabel [1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData (2503).pString;
			wnd.m_ButtonLabel [2].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData (1057).pString;
		}else if(GData.PlayerParams.IsItemFull())
		{
			string sString = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2508).pString, 
			                               (GData.PlayerParams.GetItemList().Count - GData.PlayerParams.GetALLItemLimit()).ToString());
			CommonAskWnd wnd = CommonAskWnd.CreateCommonYesNoWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, 
			                                                     sString, 
			                                                     new CommonAskWnd.Func(SwitchToShop), 
			                                                     new CommonAskWnd.Func(SwitchToItemSell));
			// The exit path returns to SUB and clears the lock through IsOK.
			wnd.m_ExitFunc = new CommonAskWnd.Func(IsOK);
			wnd.m_ButtonLabel [0].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData (1056).pString;
			wnd.m_ButtonLabel [1].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData (2503).pString;
		}
		else if(AwardInfo.Type == _MARKETDATA_.AwardType.ONCE && GData.PlayerParams.m_ItemChanges.Contains(AwardInfo.id))
		{
			CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(2533).pString, null, null);
		}
		else if(AwardInfo.Type == _MARKETDATA_.AwardType.SCRIPT_ONCE && GData.PlayerParams.m_ItemChanges.Contains(AwardInfo.id))
		{
			CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(2533).pString, null, null);
		}
		else if(AwardInfo.Price > ItemCount)
		{
			// Price is compared with the owned count of NeedItem, read near the top of the method.
			CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(2530).pString, null, null);
		}
		else {
			// TIP makes TouchBack and ChangeWnd ignore input while the confirmation is open.
			// MarketID keeps the choice for IsChangeOK, and a missing item name formats as empty.
			m_NowScene = Scene.TIP;

			_ITEMDATA_ NeedItem = _GAMEDATA_<uint, _ITEMDATA_>.GetData(AwardInfo.NeedItem);
			MarketID = AwardInfo.id;
			CommonAskWnd.CreateCommonYesNoWndWithNoTitle(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2534).pString, AwardInfo.Price, NeedItem == null ? string.Empty : NeedItem.pName),
			                                   new CommonAskWnd.Func (IsChangeOK), new CommonAskWnd.Func (IsChangeCancel));
		}
	}

	bool IsChangeOK()
	{
		m_NowScene = Scene.SUB;
		// Returns to SUB and posts the exchange for the stored MarketID, passing this component
		// with the packet.
		NetworkTask.PostPacket(new C2M_ItemChange(){MarketID = MarketID}, this);
		return true;
	}

	bool IsChangeCancel()
	{
		m_NowScene = Scene.SUB;
		return true;
	}

	public void GetAwardResponse(M2C_ItemChange Protocol)
	{
		// Builds one formatted line per positive currency field, then one per item and per hero,
		// with a newline before every line but the first. For example, Money 100 and Exp 50 give
		// the 192 line, a newline, then the 195 line.
		string sAward = string.Empty;
		
		if(Protocol.Reputation > 0) {
			sAward = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(191).pString, Protocol.Reputation);
		}
		
		if(Protocol.Money > 0) {
			if(sAward == string.Empty) {
				sAward += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(192).pString, Protocol.Money);
			}
			else {
				sAward += "\n" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(192).pString, Protocol.Money);
			}
		}
		
		if(Protocol.FreePoint > 0) {
			if(sAward == string.Empty) {
				sAward += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(193).pString, Protocol.FreePoint);
			}
			else {
				sAward += "\n" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(193).pString, Protocol.FreePoint);
			}
		}
		
		if(Protocol.AP > 0) {
			if(sAward == string.Empty) {
				sAward += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(194).pString, Protocol.AP);
			}
			else {
				sAward += "\n" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(194).pString, Protocol.AP);
			}
		}
		
		if(Protocol.Exp > 0) {
			if(sAward == string.Empty) {
				sAward += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(195).pString, Protocol.Exp);
			}
			else {
				sAward += "\n" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(195).pString, Protocol.Exp);
			}
		}

		foreach(DB_ITEM_DATA item in Protocol.Item) {
			if(sAward == string.Empty) {
				sAward += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(196).pString, item.ItemData.pName);
			}
			else {
				sAward += "\n" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(196).pString, item.ItemData.pName);
			}
		}

		// Cleared on every response, so only this exchange's books are shown.
		m_ShowNewBooks.Clear();
		foreach(DB_HERO_DATA Hero in Protocol.Hero) {
			if(sAward == string.Empty) {
				sAward += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(196).pString, Hero.HeroData.pName);
			}
			else {
				sAward += "\n" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(196).pString, Hero.HeroData.pName);
			}

			// A hero missing from the book list is registered, and every book whose uOpenHero
			// contains that hero id is queued once. Heroes already in the list add nothing.
			if(!GData.PlayerParams.m_HeroBookList.ContainsKey(Hero.heroID))
			{
				GData.PlayerParams.m_HeroBookList.Add(Hero.heroID, DB_HEROBOOK_DATA.CreateHeroBook(Hero.heroID));
				
				List<_VESTIGESDATA_> BookList = GData.PlayerParams.GetBook();
				foreach(_VESTIGESDATA_ book in BookList)
				{
					if(System.Array.Exists(book.uOpenHero, x => x == Hero.heroID) && !m_ShowNewBooks.Contains(book.id))
					{
						m_ShowNewBooks.Add(book.id);
					}
				}
			}
		}

		_MARKETDATA_ CurrentMarket = _GAMEDATA_<uint, _MARKETDATA_>.GetData(Protocol.MarketID);
		if (CurrentMarket != null){
			// Rereads the owned count of the needed item so the label matches the player's count
			// after the response.
			m_ItemCount.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2529).pString, GData.PlayerParams.GetItemCount(CurrentMarket.NeedItem));
		}
		m_AwardTitle.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(723).pString;
		m_AwardContent.text = sAward;
		m_NowScene = Scene.TIP;
		m_AwardTip.SetActive(true);
	}

	void AwardTipClose()
	{
		// Rows refresh first. With queued books, the scene stays TIP and the lock is left alone
		// until OpenPointTipClose. Otherwise the sub scene and input are restored here.
		foreach (GameObject item in m_SubList) {
			ItemChangeAward award= item.GetComponent<ItemChangeAward>();
			if(award != null)
			{
				award.Refresh();
			}
		}

		if(m_ShowNewBooks.Count > 0) {
			m_AwardTip.SetActive(false);
			m_OpenPointControl.gameObject.SetActive(true);
			m_OpenPointControl.SetData(m_ShowNewBooks.ToArray());
		}
		else {
			m_NowScene = Scene.SUB;
			m_MenuLock = false;
			m_AwardTip.SetActive(false);
		}
	}

	void OpenPointTipClose()
	{
		m_NowScene = Scene.SUB;
		m_MenuLock = false;
		m_OpenPointControl.gameObject.SetActive(false);
	}

	void ItemTipOpen(string Type, uint Count, DB_HERO_DATA Hero)
	{
		// Type selects the label text. For "item", Count is the item id, and an unknown id closes
		// the tip again and returns to SUB. "hero" needs a non-null Hero. Any other type leaves
		// the tip shown with its label unchanged.
		m_NowScene = Scene.ITEM_TIP;

		m_ItemTip.SetActive(true);
		if(Type == "reputation") {
			m_ItemTipLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(660).pString, Count);
			m_AwardSet.SetTipData(Type, Count, null);
		}else if(Type == "money") {
			m_ItemTipLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(661).pString, Count);
			m_AwardSet.SetTipData(Type, Count, null);
		}else if(Type == "point") {
			m_ItemTipLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(662).pString, Count);
			m_AwardSet.SetTipData(Type, Count, null);
		}else if(Type == "ap") {
			m_ItemTipLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(663).pString, Count);
			m_AwardSet.SetTipData(Type, Count, null);
		}else if(Type == "exp") {
			m_ItemTipLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(664).pString, Count);
			m_AwardSet.SetTipData(Type, Count, null);
		}else if(Type == "item") {
			_ITEMDATA_ ItemInfo = _GAMEDATA_<uint, _ITEMDATA_>.GetData(Count);
			if(ItemInfo != null) {
				m_ItemTipLabel.text = ItemInfo.pName;
				m_AwardSet.SetTipData(Type, Count, null);
			}else{
				m_NowScene = Scene.SUB;
				m_ItemTip.SetActive(false);
			}
		}else if(Type == "hero" && Hero != null) {
			m_ItemTipLabel.text =  string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(665).pString, Hero.rank, Hero.HeroData.pName);
			m_AwardSet.SetTipData(Type, Count, Hero);
		}
	}

	void ItemTipClose()
	{
		m_NowScene = Scene.SUB;
		m_ItemTip.SetActive(false);
	}
	
	void OnTimeout()
	{
		// Only releases the lock; the scene is left as it is.
		m_MenuLock = false;
	}
	
	bool SwitchToShop()
	{
		// Each Switch helper clears the lock and hands control to the main screen controller. The
		// sell and combine helpers set m_NextWnd before calling HeroOnClick.
		m_MenuLock = false;
		
		MainTask pMainTask = (MainTask)GData.GetTask(TaskType.MainTask);
		pMainTask.m_MainScreenControll.ShopOnClick();
		return true;
	}
	
	bool SwitchToHeroSell()
	{
		m_MenuLock = false;
		
		MainTask pMainTask = (MainTask)GData.GetTask(TaskType.MainTask);
		pMainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROSELL;
		pMainTask.m_MainScreenControll.HeroOnClick();
		return true;
	}
	
	bool SwitchToItemSell()
	{
		m_MenuLock = false;
		
		MainTask pMainTask = (MainTask)GData.GetTask(TaskType.MainTask);
		pMainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.ITEMSELL;
		pMainTask.m_MainScreenControll.HeroOnClick();
		return true;
	}
	
	bool SwitchToHeroCombine()
	{
		m_MenuLock = false;
		
		MainTask pMainTask = (MainTask)GData.GetTask(TaskType.MainTask);
		pMainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROCOMBINE;
		pMainTask.m_MainScreenControll.HeroOnClick();
		return true;
	}

	bool IsOK()
	{
		m_NowScene = Scene.SUB;
		m_MenuLock = false;
		return true;
	}

	IEnumerator MainTitleOpen()
	{
		// Linear slide from 370 left of the resting position to it over m_fMoveSpeed seconds, so
		// halfway through the title is 185 left. The loop exits before the factor reaches 1, so
		// the position is snapped afterwards.
		Vector3 MoveDis = new Vector3(-370, 0, 0);
		float fStartTime = Time.time;

		while(Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			
			m_MainTitle.transform.position = m_MainTitleStartPos + MoveDis * (1 - fFactor);
			yield return new WaitForEndOfFrame();
		}
		
		m_MainTitle.transform.position = m_MainTitleStartPos;
		yield break;
	}

	IEnumerator MainMenuOpen(int nIndex, float fDelayTime)
	{
		// After its delay, a row slides from x -750 to x 0, keeping y and z. Only the last row
		// clears the lock; the stagger in Open gives it the largest delay.
		yield return new WaitForSeconds(fDelayTime);
		
		Vector3 MoveDis = new Vector3(-750, 0, 0);
		Vector3 StartPos = new Vector3(0, m_MainList[nIndex].transform.localPosition.y, m_MainList[nIndex].transform.localPosition.z);
		float fStartTime = Time.time;
		
		while(Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			
			m_MainList[nIndex].transform.localPosition = StartPos + MoveDis * (1 - fFactor);
			yield return new WaitForEndOfFrame();
		}
		m_MainList[nIndex].transform.localPosition = StartPos;

		if(nIndex == (m_MainList.Count - 1))
		{
			m_MenuLock = false;
		}
		yield break;
	}

	IEnumerator MainTitleLeave(string pNextWnd)
	{
		// Runs once row 0 has left, or directly when there are no rows. The lock is cleared before
		// dispatching: "Sub" opens the sub list, "Back" reopens the set window, and any other name
		// loads that window through the main screen and destroys the set window object.
		Vector3 MoveDis = new Vector3(-750, 0, 0);
		float fStartTime = Time.time;
		
		while(Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			
			m_MainTitle.transform.position = m_MainTitleStartPos + MoveDis * fFactor;
			yield return new WaitForEndOfFrame();
		}
		m_MainTitle.transform.position = m_MainTitleStartPos + MoveDis;
		
		m_MenuLock = false;
		m_MainTitle.SetActive(false);
		m_MainMenu.SetActive(false);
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
		yield break;
	}

	IEnumerator MainMenuLeave(int nIndex, float fDelayTime, string pNextWnd)
	{
		// Slides a row from x 0 to x -750. When row 0 finishes, it starts the title leave.
		yield return new WaitForSeconds(fDelayTime);
		
		Vector3 MoveDis = new Vector3(-750, 0, 0);
		Vector3 StartPos = new Vector3(0, m_MainList[nIndex].transform.localPosition.y, m_MainList[nIndex].transform.localPosition.z);
		float fStartTime = Time.time;
		
		while(Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			
			m_MainList[nIndex].transform.localPosition = StartPos + MoveDis * fFactor;
			yield return new WaitForEndOfFrame();
		}
		m_MainList[nIndex].transform.localPosition = StartPos + MoveDis;

		if(nIndex == 0)
		{
			StartCoroutine(MainTitleLeave(pNextWnd));
		}
		yield break;
	}

	IEnumerator SubTitleOpen()
	{
		// Unlike MainTitleOpen, slides in from the full 750 to the resting position.
		Vector3 MoveDis = new Vector3(-750, 0, 0);
		float fStartTime = Time.time;
		
		while(Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			
			m_SubTitle.transform.position = m_SubTitleStartPos + MoveDis * (1 - fFactor);
			yield return new WaitForEndOfFrame();
		}
		m_SubTitle.transform.position = m_SubTitleStartPos;
		yield break;
	}

	IEnumerator SubMenuOpen(int nIndex, float fDelayTime)
	{
		// Same slide as MainMenuOpen; the last sub row clears the lock.
		yield return new WaitForSeconds(fDelayTime);
		
		Vector3 MoveDis = new Vector3(-750, 0, 0);
		Vector3 StartPos = new Vector3(0, m_SubList[nIndex].transform.localPosition.y, m_SubList[nIndex].transform.localPosition.z);
		float fStartTime = Time.time;
		
		while(Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			
			m_SubList[nIndex].transform.localPosition = StartPos + MoveDis * (1- fFactor);
			yield return new WaitForEndOfFrame();
		}
		m_SubList[nIndex].transform.localPosition = StartPos;

		if(nIndex == (m_SubList.Count-1))
		{
			m_MenuLock = false;
		}
		yield break;
	}
	
	IEnumerator SubTitleLeave(string pNextWnd)
	{
		// "Back" calls Open to rebuild the main list. Any other name loads that window and
		// destroys the set window object.
		Vector3 MoveDis = new Vector3(-750, 0, 0);
		float fStartTime = Time.time;
		
		while(Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			
			m_SubTitle.transform.position = m_SubTitleStartPos + MoveDis * fFactor;
			yield return new WaitForEndOfFrame();
		}
		m_SubTitle.transform.position = m_SubTitleStartPos + MoveDis;
		
		m_MenuLock = false;
		m_SubTitle.SetActive(false);
		m_SubMenu.SetActive(false);
		switch(pNextWnd)
		{
		case "Back":
			Open();
			break;
		default:
			m_SetWndControll.m_MainScreenControll.LoadNextWnd(pNextWnd);
			Destroy(m_SetWndControll.gameObject);
			break;
		}
		yield break;
	}
	
	IEnumerator SubMenuLeave(int nIndex, float fDelayTime, string pNextWnd)
	{
		// Row 0 finishing starts SubTitleLeave.
		yield return new WaitForSeconds(fDelayTime);
		
		Vector3 MoveDis = new Vector3(-750, 0, 0);
		Vector3 StartPos = new Vector3(0, m_SubList[nIndex].transform.localPosition.y, m_SubList[nIndex].transform.localPosition.z);
		float fStartTime = Time.time;
		
		while(Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
			
			m_SubList[nIndex].transform.localPosition = StartPos + MoveDis * fFactor;
			yield return new WaitForEndOfFrame();
		}
		m_SubList[nIndex].transform.localPosition = StartPos + MoveDis;
		
		if(nIndex == 0)
		{
			StartCoroutine(SubTitleLeave(pNextWnd));
		}
		yield break;
	}
}
