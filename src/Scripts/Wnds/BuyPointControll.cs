/*
 * Builds one shop button per game-data entry of dollar type, slides the title and buttons in and
 * out with staggered coroutines, and runs the point-purchase flow. Purchase results that the
 * native layer reports come back to onQueryInventoryFinished as text, are kept in the static
 * m_Iabs list, and are all sent to the server; each token the server returns in M2C_InAppBilling
 * removes its record. While a product has a record in m_Iabs, its button shows a different price
 * label, and tapping it re-sends the stored records instead of starting a new purchase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TELRELIN;
using FY.GameData;
using Newtonsoft.Json.Linq;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class BuyPointControll : MonoBehaviour {
	/// <summary>
	/// One purchase as the native layer reported it: the raw JSON and its signature, which are sent
	/// to the server, plus productId and purchaseToken read out of that JSON for matching against
	/// buttons and server replies.
	/// </summary>
	private class InAppBilling {
		public string pJson;
		public string pSignature;
		public string pProduct;
		public string pToken;
	};

	public GameObject m_Title;
	public	GameObject	m_Menu;
	Vector3		m_TitleStartPos;
	Vector3		m_MenuStartPos;
	bool		m_MenuLock;
	public	MainScreenControll	m_MainScreenControll;
	public	ShopWndControll	m_ShowWndControll;
	public GameObject m_Grid;
	public List<GameObject>	m_MenuList = new List<GameObject>();

	/// <summary>
	/// Every slide takes this many seconds, and each button starts m_fMoveTimeDelta seconds after
	/// its neighbour.
	/// </summary>
	float	m_fMoveSpeed		= 0.1f;
	float	m_fMoveTimeDelta	= 0.05f;

	/// <summary>
	/// Static, so pending records outlive this window and are still there when the shop is opened
	/// again.
	/// </summary>
	static List<InAppBilling> m_Iabs = new List<InAppBilling>();

	//リストで作る
	void Start()
	{
		// Reads entries by index until the first null and skips every type other than Dollar, so
		// each button's position is its count among the kept entries: the third kept entry sits at
		// y = 2 * -158 = -316.
		for (int i = 0; ; i++) {
			_IABDATA_ Data = _GAMEDATA_<string, _IABDATA_>.GetByIndex (i);
			if (Data == null) break;
			if (Data.type != _IABDATA_.Type.Dollar) continue;

			BuyPointBtn btn = ((GameObject)Instantiate (GData.dataLoadManager.LoadObject ("THSGUIEx/ShopWnd/BuyPointBtn"))).GetComponent<BuyPointBtn> ();

			btn.m_IabData = Data;

			btn.transform.parent = m_Grid.transform;
			btn.transform.localPosition = new Vector3 (0, m_MenuList.Count * -158, -1);

			btn.gameObject.SetActive (true);
			btn.gameObject.layer = this.gameObject.layer;
			for (int j = 0; j < btn.m_Icons.Length; j++)
				btn.m_Icons [j].gameObject.SetActive (j < Data.nIcon);


			UIWidget[] widgets = btn.GetComponentsInChildren<UIWidget> ();
			foreach (UIWidget widget in widgets) widget.gameObject.layer = this.gameObject.layer;


			//メニューのオブジェクトを保存
			m_MenuList.Add (btn.gameObject);

			UIButtonMessage btnMsg = btn.gameObject.AddComponent<UIButtonMessage> ();

			btnMsg.target = this.gameObject;
			btnMsg.functionName = "OnBuyPoint";

			// On these server types a tap goes to OnBuyPointCN, which pays through the SDK call,
			// instead of OnBuyPoint.
			if (GData.g_ServerType == GData.SERVERTYPE.CN_TEST || GData.g_ServerType == GData.SERVERTYPE.CN_BILI 
				|| GData.g_ServerType == GData.SERVERTYPE.CN_UO	|| GData.g_ServerType == GData.SERVERTYPE.CN_IOS)
				btnMsg.functionName = "OnBuyPointCN";
		}


		UpdatePurchaseState ();
		UpdateDeposited ();


		// Title
		m_TitleStartPos		= m_Title.transform.localPosition;
		// Title and buttons are parked off screen here so that the first Open slides them in from
		// the same offsets its effects use.
		m_Title.transform.localPosition	+= new Vector3(-370f,0f);
		m_Title.SetActive(false);

		m_Menu.SetActive(false);

		foreach(GameObject	obj in m_MenuList)
			obj.transform.localPosition += new Vector3( -740,0,0);
	}
	/// <summary>
	/// Items leave in reverse order. With three items, index 2 starts at once, index 1 after 0.05 s
	/// and index 0 after 0.1 s. Index 0 finishes last and starts the title exit, which loads
	/// pNextWnd and destroys the parent object.
	/// </summary>
	public void	ChangeSence( string pNextWnd )
	{
		//----------------------------
		// メニューの演出
		for( int i = m_MenuList.Count - 1;i >= 0;i-- )
		{
			StartCoroutine( MenuLeaveEffect( i , pNextWnd, m_fMoveTimeDelta * ( m_MenuList.Count - 1 - i ) ) );
		}
	}
	public	void	TouchBack()
	{
		if (m_ShowWndControll != null)
			m_MainScreenControll.SendMessage ("ShopOnClick");
		else
			Leave ();
	}
	public	void	Open()
	{
		m_Title.SetActive(true);
		m_Menu.SetActive(true);


		//----------------------------
		// Title,Menu演出Start

		StartCoroutine( TitleOpenEffect() );
		for( int i = 0;i < m_MenuList.Count;i++ )
		{
			StartCoroutine( MenuOpenEffect( m_MenuList[i] , (m_fMoveTimeDelta*i) ));
		}

		// The inventory query answers asynchronously by calling onQueryInventoryFinished by name
		// on this object.
		if (GData.g_ServerType == GData.SERVERTYPE.FY || GData.g_ServerType == GData.SERVERTYPE.TW_TEST || GData.g_ServerType == GData.SERVERTYPE.TW)
			Native.RequestProduct (this.name, "onQueryInventoryFinished");
	}

	/// <summary>
	/// Sends every pending record, not only the one tapped, as two parallel arrays of JSON and
	/// signature.
	/// </summary>
	C2M_InAppBilling GetSendInAppBilling()
	{
		C2M_InAppBilling send = new C2M_InAppBilling ();
		send.pJson = new string[m_Iabs.Count];
		send.pSignature = new string[m_Iabs.Count];
		for (int i = 0; i < m_Iabs.Count; i++) {
			send.pJson [i] = m_Iabs [i].pJson;
			send.pSignature [i] = m_Iabs [i].pSignature;
		}
		return send;
	}

	void onQueryInventoryFinished(string p)
	{
		// Expects JSON and signature to alternate. "a;b;c;d" gives two records, (a,b) and (c,d).
		// With fewer than two entries nothing is stored or sent.
		string[]	pResult = p.Split( new string[]{";"}, System.StringSplitOptions.RemoveEmptyEntries );

		if( pResult.Length < 2 ) return;
		for (int i = 0; i < pResult.Length; i += 2) {
			InAppBilling iab = new InAppBilling ();
			iab.pJson = pResult [i];
			iab.pSignature = pResult [i + 1];
			JObject obj = JObject.Parse (pResult [i]);
			JToken value = null;
			if (obj.TryGetValue ("productId", out value)) iab.pProduct = value.ToString ();
			if (obj.TryGetValue ("purchaseToken", out value)) iab.pToken = value.ToString ();

			m_Iabs.Add (iab);
		}

		NetworkTask.PostPacket (GetSendInAppBilling (), this);
	}

	void OnTimeout()
	{
		UpdatePurchaseState ();
	}

	public void	M2C_InAppBilling(M2C_InAppBilling protocol)
	{
        // Each returned token removes at most one record, the first whose purchaseToken matches.
        // Tokens with no match are ignored.
        foreach (string token in protocol.pToken)
        {
            int _index = m_Iabs.FindIndex(iab => iab.pToken == token);
            if (_index >= 0 && _index < m_Iabs.Count) m_Iabs.RemoveAt(_index);
        }

		UpdatePurchaseState ();
		UpdateDeposited ();
	}

	void UpdatePurchaseState()
	{
		for (int i = 0; i < m_MenuList.Count; i++) {
			BuyPointBtn buyPoint = m_MenuList [i].GetComponent<BuyPointBtn> ();
			// A button counts as pending while any stored record has its SKU as productId. Pending
			// buttons show string entry 312; the rest show entry 311 formatted with the price.
			InAppBilling iab = m_Iabs.Find(x => x.pProduct == buyPoint.m_IabData.pSku);
			if (iab == null) {
				buyPoint.m_Cashs.text = string.Format (_GAMEDATA_<uint, _STRINGDATA_>.GetData (311).pString, buyPoint.m_IabData.nPrice);
			} else {
				buyPoint.m_Cashs.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData (312).pString;
			}
		}
	}

	public	void	UpdateDeposited()
	{
		for (int i = 0; i < m_MenuList.Count; i++) {
			BuyPointBtn buyPoint = m_MenuList [i].GetComponent<BuyPointBtn> ();
			if (buyPoint.m_IabData.nVIP > 0) {
				//月１専用のボタンの表示方法
				UpdateVIPBtn (buyPoint);
			} else if (buyPoint.m_IabData.nFirstFreePoint > 0 && !GData.PlayerParams.m_DepositedIAB.Contains (buyPoint.m_IabData.pSku)) {
				buyPoint.m_Points.text = buyPoint.m_IabData.pName + string.Format( _GAMEDATA_<uint, _STRINGDATA_>.GetData (321).pString, buyPoint.m_IabData.nFirstFreePoint);
			} else {
				buyPoint.m_Points.text = buyPoint.m_IabData.pName;
			}
		}
	}

	void	UpdateVIPBtn( BuyPointBtn buyPoint )
	{
		int nDays;
		// Remaining days are rounded up, so 2.1 days left shows 3, and an expired or equal time
		// gives 0.
		if (GData.ServerTime < GData.PlayerParams.m_VipTime)
			nDays = (int)System.Math.Ceiling((GData.PlayerParams.m_VipTime - GData.ServerTime).TotalDays);
		else
			nDays = 0;


		if (nDays > 0) {
			buyPoint.m_Points.text= buyPoint.m_IabData.pName + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(265).pString, nDays);
		} else {
			buyPoint.m_Points.text= buyPoint.m_IabData.pName;
		}

		//ボタンのtouchの制御
		buyPoint.GetComponent<UIButtonScale> ().enabled = nDays <= 5;
		buyPoint.GetComponent<UIButtonOffset> ().enabled = nDays <= 5;
		buyPoint.GetComponent<UIButtonSound> ().enabled = nDays <= 5;
		buyPoint.GetComponent<UIButtonMessage> ().enabled = nDays <= 5;
	}

	public		void	Leave()
	{
		// m_MenuLock stops a second Leave from starting overlapping exits. TitleLeaveEffect clears
		// it when the exit finishes.
		if( m_MenuLock )
			return;

		m_MenuLock = true;

		for( int i = m_MenuList.Count - 1;i >= 0;i-- )
		{
			StartCoroutine( MenuLeaveEffect( i , string.Empty, m_fMoveTimeDelta * ( m_MenuList.Count - 1 - i ) ) );
		}
	}

	void OnBuyPoint(GameObject go)
	{
		BuyPointBtn buyPoint = go.GetComponent<BuyPointBtn> ();
		if (buyPoint == null || buyPoint.m_IabData == null)
			return;

		//保存されたものから指定したものをFind。
		InAppBilling iab = m_Iabs.Find(x => x.pProduct == buyPoint.m_IabData.pSku);
		// With no pending record for this SKU, a new purchase is started; its result comes back
		// through onQueryInventoryFinished. Otherwise the stored records are sent to the server
		// again.
		if (iab == null) {
			Native.AskToBuy (buyPoint.m_IabData.pSku, this.name, "onQueryInventoryFinished");
		} else
		{
			NetworkTask.PostPacket (GetSendInAppBilling (), this);
		}
	}

	void OnBuyPointCN(GameObject go)
	{
		BuyPointBtn buyPoint = go.GetComponent<BuyPointBtn> ();
		if (buyPoint == null || buyPoint.m_IabData == null)
			return;


		// The overlay is given an unbounded duration and no target object.
		NowLoading.CreateNowLoading (float.MaxValue, null);

		// The check packet is sent before the SDK payment call, with an empty trade number.
		NetworkTask.PostPacket (new C2M_CheckIfPurchaseFinishedForCN () {
			lLoginID = GData.PlayerParams.m_lLoginID,
			tradeNo = string.Empty
		}, this);

		long time = Utility.BigTime ();
		BSGameSdk.pay (GData.g_bsgameUserID, //パラメーター userID は、ログインで取得した`accountUID`の値です。
		               GData.g_bsgameUserName,
		               GData.PlayerParams.m_pName,
		               "0",//serverID
		               buyPoint.m_IabData.nPrice * 10,
		               buyPoint.m_IabData.nPoint, 
		               time.ToString( ),//cpOrderID
		               buyPoint.m_IabData.pSku,//sku
		               buyPoint.m_IabData.pName,
		               TitleControll.m_ConnectionData.id.ToString()
		);
	}

	IEnumerator UnLock(float fDelayTime)
	{
		yield return new WaitForSeconds( fDelayTime );

		m_MenuLock = false;
	}

	IEnumerator	TitleOpenEffect()
	{
		Vector3 MovDis = new Vector3( -370f,0f );

		float fStartTime = Time.time;
		while( (Time.time - fStartTime) < m_fMoveSpeed )
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;

			m_Title.transform.localPosition = m_TitleStartPos + MovDis * (1 - fFactor);

			yield return new WaitForEndOfFrame();
		}

		m_Title.transform.localPosition = m_TitleStartPos;
	}

	/// <summary>
	/// The offset component is switched off during the slide and afterwards set back to its earlier
	/// state. That keeps a disable made by UpdateVIPBtn instead of forcing it on.
	/// </summary>
	IEnumerator	MenuOpenEffect( GameObject Obj , float fDelayTime )
	{
		UIButtonOffset	offset		= Obj.GetComponent<UIButtonOffset>();
		bool			offset_enable = true;
		if( offset != null )
		{
			offset_enable = offset.enabled;
			offset.enabled = false;
		}

		yield return new WaitForSeconds( fDelayTime );

		Vector3 MovDis = new Vector3( -740f,0f );

		// x is forced to 0, so the item always slides from -740 to 0 whatever its current x is.
		Vector3	StartPos = new Vector3( 0f , Obj.transform.localPosition.y , Obj.transform.localPosition.z );

		float fStartTime = Time.time;
		while( (Time.time - fStartTime) < m_fMoveSpeed )
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;

			Obj.transform.localPosition = StartPos + MovDis * (1 - fFactor);

			yield return new WaitForEndOfFrame();
		}

		Obj.transform.localPosition = StartPos;

		if( offset != null )
		{
			offset.enabled = offset_enable;
		}
	}

	IEnumerator	TitleLeaveEffect( string pNextWnd )
	{
		Vector3 MovDis = new Vector3( -370f,0f );

		float fStartTime = Time.time;
		while( (Time.time - fStartTime) < m_fMoveSpeed )
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;

			m_Title.transform.localPosition = m_TitleStartPos + MovDis * fFactor;

			yield return new WaitForEndOfFrame();
		}

		m_Title.transform.localPosition = m_TitleStartPos + MovDis;

		m_MenuLock = false;

		m_Title.SetActive(false);
		m_Menu.SetActive(false);

		// An empty pNextWnd comes from Leave. It reopens the shop window if one is set, or else
		// only hides this object.
		if( pNextWnd == string.Empty )
		{
			if (m_ShowWndControll != null)
				m_ShowWndControll.StartOpen ();
			else
				gameObject.SetActive (false);
		}
		else
		{
			m_MainScreenControll.LoadNextWnd( pNextWnd );
			Destroy( transform.parent.gameObject );
		}

		yield break;
	}

	IEnumerator	MenuLeaveEffect( int nIndex , string pNextWnd , float fDelayTime )
	{
		// The collider is off while the item moves, so a tap during the exit cannot fire its
		// button message.
		if( m_MenuList[nIndex].collider != null )
		{
			m_MenuList[nIndex].collider.enabled = false;
		}

		yield return new WaitForSeconds( fDelayTime );

		Vector3 MovDis = new Vector3( -740f,0f );

		Vector3	StartPos = new Vector3( 0f , m_MenuList[nIndex].transform.localPosition.y , m_MenuList[nIndex].transform.localPosition.z );

		float fStartTime = Time.time;
		while( (Time.time - fStartTime) < m_fMoveSpeed )
		{
			float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;

			m_MenuList[nIndex].transform.localPosition = StartPos + MovDis * fFactor;

			yield return new WaitForEndOfFrame();
		}

		// Ending at x = -740 puts the item back where Start parked it, so a later Open can slide
		// it in again.
		m_MenuList[nIndex].transform.localPosition = StartPos + MovDis;

		// 一番始まりの表示での演出の時はタイトル演出も再生
		if( nIndex == 0 )
		{
			StartCoroutine( TitleLeaveEffect( pNextWnd ) );
		}

		if( m_MenuList[nIndex].collider != null )
		{
			m_MenuList[nIndex].collider.enabled = true;
		}
	}

	public void WaitForPurchaseFinishedForCN()
	{
		//10秒間応答を待つ
		NowLoading.CreateNowLoading (10.0f, this);
		// Sends the same check packet as OnBuyPointCN. Here the overlay is bound to this object
		// instead of having no target.
		NetworkTask.PostPacket (new C2M_CheckIfPurchaseFinishedForCN () {
			lLoginID = GData.PlayerParams.m_lLoginID,
			tradeNo = string.Empty
		}, this);
	}
}
