/*
 * A Unity window that lets the player make up to five exchange steps per day. It also handles a
 * full reset and a one-shot purchase of all remaining steps. The player's step count
 * (m_cGoldFinger) counts as 0 whenever m_GoldFingerTime is not today. Each click opens a yes/no
 * dialog whose confirm callback checks the player's points against the exchange data. If they
 * suffice, the callback posts a C2M_CrystalChange packet, and ShowResult later displays the
 * server's M2C_CrystalChange reply. CrystalChange stores the chosen step in m_nNowIndex for IsOK
 * to read, and the grey materials created on open are kept in m_Mats until OnDestroy frees them.
 */
using UnityEngine;
using System.Collections.Generic;
using FY.GameData;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;

public class CrystalChangeControll : MonoBehaviour {

	public UILabel[] m_ChangeLabel = new UILabel[5];
	/// <summary>
	/// Indexed by step number 1 to 5; the offset, scale, sound and message arrays below are read
	/// with the same indexes.
	/// </summary>
	public GameObject[]	m_ChangeBtn = new GameObject[6];
	public UILabel m_Content;
	public GameObject m_Critical;
	public GameObject m_Result;
	public UISprite m_CriticalSprite;
	public UIButtonOffset[] m_ButtonOffset;
	public UIButtonScale[] m_ButtonScale;
	public UIButtonSound[] m_ButtonSound;
	public UIButtonMessage[] m_ButtonMessage;
	public UILabel m_CriticalText;
	/// <summary>
	/// Step chosen by the last CrystalChange call; read when its confirm dialog calls IsOK.
	/// </summary>
	int m_nNowIndex;
	/// <summary>
	/// Per-sprite material copies made while greying buttons, destroyed in OnDestroy.
	/// </summary>
	List<Material> m_Mats = new List<Material>();

	void Start ()
	{
		Init ();
		SetCrystalChangeIndex ();
		m_Result.SetActive (false);
	}

	void Init()
	{
		for( int i = 0 ; i < _GAMEDATA_<uint,_EXCHANGEDATA_>.GetMaxCount();i++ )
		{
			// Only the first five entries are shown, matching the five labels.
			if( i > 4 )break;
			_EXCHANGEDATA_ pExchangeData = _GAMEDATA_<uint,_EXCHANGEDATA_>.GetByIndex( i );
			if( pExchangeData == null )continue;
			// nParam[0] is the step's point cost, which IsOK and IsConOK also compare against.
			m_ChangeLabel[i].text = string.Format( _GAMEDATA_<uint,_STRINGDATA_>.GetData( 662 ).pString , pExchangeData.nParam[0] );
		}
	}

	public void SetCrystalChangeIndex()
	{
		int crystalFinger = GData.PlayerParams.m_cGoldFinger;
		// A count stored on an earlier day is treated as zero, so every day starts from step 0.
		if (GData.PlayerParams.m_GoldFingerTime.Date != System.DateTime.Today.Date)
			crystalFinger = 0;

		// Each block greys and disables the button whose index is greater than crystalFinger, so a
		// count of 2 affects buttons 3, 4 and 5.
		if (crystalFinger < 5) {
			UISprite[] sprites = m_ChangeBtn [5].GetComponentsInChildren<UISprite> ();
			foreach (UISprite sprite in sprites) {
				// Copies the material before swapping its shader so that other sprites sharing the
				// original keep their look.
				sprite.material = new Material (sprite.material);
				sprite.material.shader = Shader.Find ("FY/GuiGray");
				m_Mats.Add (sprite.material);
			}
			m_ButtonOffset [5].enabled = false;
			m_ButtonScale [5].enabled = false;
			m_ButtonSound [5].enabled = false;
			m_ButtonMessage [5].enabled = false;
		}

		if (crystalFinger < 4) {
			UISprite[] sprites = m_ChangeBtn [4].GetComponentsInChildren<UISprite> ();
			foreach (UISprite sprite in sprites) {
				sprite.material = new Material (sprite.material);
				sprite.material.shader = Shader.Find ("FY/GuiGray");
				m_Mats.Add (sprite.material);
			}
			m_ButtonOffset [4].enabled = false;
			m_ButtonScale [4].enabled = false;
			m_ButtonSound [4].enabled = false;
			m_ButtonMessage [4].enabled = false;
		}

		if (crystalFinger < 3) {
			UISprite[] sprites = m_ChangeBtn [3].GetComponentsInChildren<UISprite> ();
			foreach (UISprite sprite in sprites) {
				sprite.material = new Material (sprite.material);
				sprite.material.shader = Shader.Find ("FY/GuiGray");
				m_Mats.Add (sprite.material);
			}
			m_ButtonOffset [3].enabled = false;
			m_ButtonScale [3].enabled = false;
			m_ButtonSound [3].enabled = false;
			m_ButtonMessage [3].enabled = false;
		}

		if (crystalFinger < 2) {
			UISprite[] sprites = m_ChangeBtn [2].GetComponentsInChildren<UISprite> ();
			foreach (UISprite sprite in sprites) {
				sprite.material = new Material (sprite.material);
				sprite.material.shader = Shader.Find ("FY/GuiGray");
				m_Mats.Add (sprite.material);
			}
			m_ButtonOffset [2].enabled = false;
			m_ButtonScale [2].enabled = false;
			m_ButtonSound [2].enabled = false;
			m_ButtonMessage [2].enabled = false;
		}

		if (crystalFinger < 1) {
			UISprite[] sprites = m_ChangeBtn [1].GetComponentsInChildren<UISprite> ();
			foreach (UISprite sprite in sprites) {
				sprite.material = new Material (sprite.material);
				sprite.material.shader = Shader.Find ("FY/GuiGray");
				m_Mats.Add (sprite.material);
			}
			m_ButtonOffset [1].enabled = false;
			m_ButtonScale [1].enabled = false;
			m_ButtonSound [1].enabled = false;
			m_ButtonMessage [1].enabled = false;
		}
	}

	public void ClickGoldFinger1()
	{
		CrystalChange (1);
	}

	public void ClickGoldFinger2()
	{
		CrystalChange(2);
	}

	public void ClickGoldFinger3()
	{
		CrystalChange(3);
	}

	public void ClickGoldFinger4()
	{
		CrystalChange(4);
	}

	public void ClickGoldFinger5()
	{
		CrystalChange(5);
	}

	public void ClickResetBtn()
	{
		//初期化
		string resetText = string.Format( _GAMEDATA_<uint,_STRINGDATA_>.GetData( 276 ).pString , _PRICEDATA_.GetGoldFingerResetPoint() );
		// On confirm, IsResetOK checks the points and sends the reset request.
		CommonAskWnd.CreateCommonYesNoWnd( string.Empty , resetText , IsResetOK , null );
	}

	public void ClickConGoldFinger()
	{
		//現在のクリスタル位置を確認
		int crystalFinger = GData.PlayerParams.m_cGoldFinger;
		if (GData.PlayerParams.m_GoldFingerTime.Date != System.DateTime.Today.Date)
			crystalFinger = 0;

		// All five steps already done today, so there is nothing left to buy.
		if (crystalFinger == 5)
		{
			//コンプリートしていたら注意する
			CommonAskWnd.CreateCommonAskWnd (_GAMEDATA_<uint,_STRINGDATA_>.GetData( 1011 ).pString , _GAMEDATA_<uint,_STRINGDATA_>.GetData( 282 ).pString, null, null);
			return;
		}

		_EXCHANGEDATA_ pExchangeData = null;
		int needPoint = 0;
		int getMagicStone = 0;
		int getCount = 0;
		// Totals cost, reward and count for steps crystalFinger+1 to 5; with a count of 3 this
		// sums steps 4 and 5, giving getCount 2.
		for (int i = 0; i < 5; i++)
		{
			if( i < crystalFinger )continue;
			pExchangeData = _GAMEDATA_<uint,_EXCHANGEDATA_>.GetData((uint)( i + 1 ));
			if( pExchangeData == null )continue;
			needPoint += pExchangeData.nParam[0];
			getMagicStone += pExchangeData.nParam[1];
			getCount++;
		}

		string conGoldText = string.Format( _GAMEDATA_<uint,_STRINGDATA_>.GetData( 280 ).pString , getCount , needPoint , getMagicStone );
		CommonAskWnd.CreateCommonYesNoWnd( string.Empty , conGoldText , IsConOK , null );
	}

	bool IsResetOK()
	{
		// Paid and free points together must cover the reset price.
		if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < _PRICEDATA_.GetGoldFingerResetPoint())
		{
			CommonAskWnd.CreateCommonAskWnd (_GAMEDATA_<uint,_STRINGDATA_>.GetData( 1011 ).pString , _GAMEDATA_<uint,_STRINGDATA_>.GetData( 339 ).pString, null, null);
		} else {
			// Index 6 is the request value the reset sends, beyond the five step indexes.
			NetworkTask.PostPacket ( new C2M_CrystalChange ( ){nIndex = 6});

		}
		// Returns true on both paths.
		return true;
	}



	public void CrystalChange(int nIndex)
	{
		//現在のクリスタル位置を確認
		int crystalFinger = GData.PlayerParams.m_cGoldFinger;
		// The already-done check applies only when the stored date is today; otherwise any step
		// can be picked.
		if (GData.PlayerParams.m_GoldFingerTime.Date == System.DateTime.Today.Date)
		{
			if (nIndex <= crystalFinger)return;
		}

		// Stored before the data lookup, so it keeps this value even if the lookup fails.
		m_nNowIndex = nIndex;

		_EXCHANGEDATA_	pExchangeData = _GAMEDATA_<uint,_EXCHANGEDATA_>.GetData( (uint)nIndex );
		if( pExchangeData == null )return;

		string needText = string.Format( _GAMEDATA_<uint,_STRINGDATA_>.GetData( 397 ).pString , pExchangeData.nParam[0] , pExchangeData.nParam[1] );
		CommonAskWnd.CreateCommonYesNoWnd( string.Empty , needText , IsOK, null );
	}

	bool IsOK()
	{
		_EXCHANGEDATA_	pExchangeData = _GAMEDATA_<uint,_EXCHANGEDATA_>.GetData( (uint)m_nNowIndex );
		if( pExchangeData == null )return true;
		// Paid and free points are combined before comparing against the step cost.
		long count = GData.PlayerParams.GetPoint () + GData.PlayerParams.GetFreePoint ();
		if( count < pExchangeData.nParam[0] )
		{
			CommonAskWnd.CreateCommonAskWnd( _GAMEDATA_<uint,_STRINGDATA_>.GetData( 1011 ).pString , _GAMEDATA_<uint,_STRINGDATA_>.GetData( 339 ).pString , null , null );
		}
		else
		{
			NetworkTask.PostPacket ( new C2M_CrystalChange ( ){nIndex = m_nNowIndex});
		}

		return true;
	}

	bool IsConOK()
	{
		//現在のクリスタル位置を確認
		int crystalFinger = GData.PlayerParams.m_cGoldFinger;
		if (GData.PlayerParams.m_GoldFingerTime.Date != System.DateTime.Today.Date)
			crystalFinger = 0;

		_EXCHANGEDATA_ pExchangeData = null;
		int needPoint = 0;
		int getMagicStone = 0;
		int getCount = 0;
		for (int i = 0; i < 5; i++)
		{
			if (i < crystalFinger)continue;
			pExchangeData = _GAMEDATA_<uint,_EXCHANGEDATA_>.GetData((uint)(i + 1));
			if (pExchangeData == null)continue;
			needPoint += pExchangeData.nParam[0];
			getMagicStone += pExchangeData.nParam[1];
			getCount++;
		}
		if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < needPoint)
		{
			CommonAskWnd.CreateCommonAskWnd ( _GAMEDATA_<uint,_STRINGDATA_>.GetData( 1011 ).pString , _GAMEDATA_<uint,_STRINGDATA_>.GetData( 339 ).pString, null, null);
		}
		else
		{
			// Starts from index 1 and passes the number of steps to take in nConTimes.
			NetworkTask.PostPacket ( new C2M_CrystalChange ( ){nIndex = 1 , nConTimes = getCount});
		}
		return true;
	}

	bool IsCancel()
	{
		return true;
	}

	void BlackMarkClick()
	{
		Destroy (this.gameObject);
	}

	public void EnterClick()
	{
		Destroy (this.gameObject);
	}

	void OnDestroy()
	{
		// Frees the material copies made in SetCrystalChangeIndex.
		foreach (Material mat in m_Mats)
			Destroy (mat);
	}

	public void ShowResult(M2C_CrystalChange procotal)
	{
		m_Result.SetActive (true);
		m_Critical.SetActive (false);
		m_CriticalText.text = string.Empty;
		// A server message takes the place of the normal result text and is shown higher up in the
		// window.
		if( procotal.pMessage != string.Empty )
		{
			m_Content.transform.localPosition = new Vector3 (0, 127, 0);
			m_Content.text = procotal.pMessage;
		}
		else
		{
			m_Content.transform.localPosition = new Vector3 (0, 49, 0);
			// A new index of 0 shows a fixed string and no multiplier.
			if (procotal.nNewIndex == 0)
			{
				m_Content.text = _GAMEDATA_<uint,_STRINGDATA_>.GetData( 277 ).pString;
			}
			else
			{
				// Scales 25 to 30 each pick a sprite; any higher value hides the critical object
				// again.
				if (procotal.nScale >= 25)
				{
					m_Critical.SetActive (true);
					switch (procotal.nScale)
					{
					case 25:
						m_CriticalSprite.spriteName = "0307";
						break;
					case 26:
						m_CriticalSprite.spriteName = "0308";
						break;
					case 27:
						m_CriticalSprite.spriteName = "0309";
						break;
					case 28:
						m_CriticalSprite.spriteName = "0310";
						break;
					case 29:
						m_CriticalSprite.spriteName = "0311";
						break;
					case 30:
						m_CriticalSprite.spriteName = "0312";
						break;
					default:
						m_Critical.SetActive (false);
						break;
					}
				}
				else
				{
					// Writes the scale as tenths, so 15 becomes "x1.5" (15 / 10 = 1, 15 % 10 = 5).
					m_CriticalText.text = "x" + procotal.nScale / 10 + "." + procotal.nScale % 10;
				}

				m_Content.text = string.Format( _GAMEDATA_<uint,_STRINGDATA_>.GetData( 653 ).pString , procotal.lGetMoney );
			}
		}
	}
}
