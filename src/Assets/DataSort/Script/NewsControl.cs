/*
 * Runs a news window. Open records the title and menu resting positions, adds one button per
 * currently active entry, and slides both panels in from opposite sides. Touches and back
 * navigation go through Leave, which blocks repeat requests while a coroutine slides the panels
 * out, resets them, and has the main screen controller load the next window before destroying this
 * object. Init must run before either slide, because both animate around the stored positions.
 */
using UnityEngine;
using System.Collections;

public class NewsControl : MonoBehaviour
{

	public GameObject m_NewsTitle;
	public GameObject m_NewsMenu;
	public GameObject m_NewsList;

	public UIPanel m_NewsPanel;

	Vector3 m_NewsTitleStartPos;
	Vector3 m_NewsMenuStartPos;

	public enum Scene
	{
		MAIN,
	}

	public MainScreenControll m_MainScreenControll;
	public SetWndControll m_SetWndControll;
	bool m_MenuLock = false;
	
	public UISprite m_Background;
	protected Material m_BackgroundMat;
	
	public Scene m_NowScene = Scene.MAIN;
	
	public float m_fMoveTimeDelta = 0.05f;
	public float m_fMoveSpeed = 0.3f;
	
	void Awake()
	{
		if(m_Background != null)
		{
			// A copy of the atlas material keeps the alpha texture change off other sprites that
			// share the atlas.
			m_BackgroundMat = new Material(m_Background.atlas.spriteMaterial);
			m_BackgroundMat.SetTexture("_AlphaTex", m_Background.atlas.texture);
			m_Background.material = m_BackgroundMat;
		}
	}
	
	public void ChangeScene(string pNextWnd)
	{
		
		// MAIN is the only scene, so every call leaves to the requested window.
		switch(m_NowScene)
		{
		case Scene.MAIN:
			Leave(pNextWnd);
			break;
		default:
			break;
		}
	}
	
	public void TouchBack()
	{
		Leave("VestigesWnd");
	}
	
	void Init()
	{
		m_NewsTitleStartPos = m_NewsTitle.transform.position;
		m_NewsMenuStartPos = m_NewsMenu.transform.position;
	}
	
	void Resume()
	{
		// Hides the panels and snaps them back to rest, so a later Open starts from the same
		// layout.
		m_NewsTitle.SetActive(false);
		m_NewsMenu.SetActive(false);
		
		m_NewsTitle.transform.position = m_NewsTitleStartPos;
		m_NewsMenu.transform.position = m_NewsMenuStartPos;
	}

	public void Open()
	{
		m_NowScene = Scene.MAIN;
		
		Init();
		
		m_NewsTitle.SetActive(true);
		m_NewsMenu.SetActive(true);

		LoadNews();
	
		StartCoroutine(NewsOpen());
	}

	void Leave(string pNextWnd)
	{
		// The flag is only cleared at the end of NewsLeave, so touches during the slide-out are
		// ignored.
		if(m_MenuLock == true)
			return;
		
		m_MenuLock = true;
		
		StartCoroutine(NewsLeave(pNextWnd));
	}

	void LoadNews()
	{
		Object DataSetObj = Resources.Load("THSGUIEx/NewsWnd/NewsBtn");
		
		int count = 0;
		// Buttons are spaced by the number already placed, so skipped entries leave no gaps: the
		// third shown button sits at y = -1086.
		for(int i=0; i<GData.PlayerParams.m_GovernmentList.Count; ++i)
		{
			if(GData.PlayerParams.m_GovernmentList.Values[i].IsActive(GData.ServerTime) == false)
				continue;
			
			if (GData.PlayerParams.m_GovernmentList.Values[i].pUrl.Contains("SWITCH")) {
				continue;
			}

			NewsBtnSet go = ((GameObject)Instantiate(DataSetObj)).GetComponent<NewsBtnSet>();
			go.transform.parent = m_NewsList.transform;
			go.transform.localPosition = new Vector3(0, -543 * count, 0);
			
			go.m_NewsControl = this;
			
			go.SetData(GData.PlayerParams.m_GovernmentList.Values[i]);
			
			count += 1;

		}		
	}
	
	public void NewsTouch(string pUrl)
	{
		// Checks run in order on substrings, so a URL containing http opens externally even if it
		// also names a window; a URL that matches nothing does nothing.
		if(pUrl.Contains("http"))
		{
			Application.OpenURL(pUrl);
		}
		else if(pUrl.Contains("VESTIGES"))
		{
			Leave("VestigesWnd");
		}
		else if(pUrl.Contains("HERO"))
		{
			Leave("HeroWnd");
		}
		else if(pUrl.Contains("SHOP"))
		{
			Leave("ShopWnd");
		}
		else if(pUrl.Contains("DRAW") || pUrl.Contains("ACTIVE"))
		{
			Leave("DrawWnd");
		}
		else if(pUrl.Contains("FRIEND"))
		{
			Leave("FriendWnd");
		}
		else if(pUrl.Contains("SET"))
		{
			Leave("SetWnd");
		}
	}
	
	IEnumerator NewsOpen()
	{
		Vector3 NewsTitleMoveDis = new Vector3(-750, 0, 0);
		Vector3 NewsMenuMoveDis = new Vector3(750, 0, 0);
		
		float fStartTime = Time.time;
		
		while(Time.time - fStartTime < m_fMoveSpeed)
		{
			// The factor rises from 0 to 1 over m_fMoveSpeed seconds. With 0.3, at 0.15 s the menu
			// is 375 units right of rest and the title 375 units left.
			float fFactor = ((Time.time - fStartTime) / m_fMoveSpeed);
			m_NewsMenu.transform.position = m_NewsMenuStartPos + NewsMenuMoveDis * (1-fFactor);
			m_NewsTitle.transform.position = m_NewsTitleStartPos + NewsTitleMoveDis * (1-fFactor);
				
			yield return new WaitForEndOfFrame();
		}
		
		// Snaps to rest, because the last loop frame stops short of a factor of 1.
		m_NewsMenu.transform.position = m_NewsMenuStartPos;
		m_NewsTitle.transform.position = m_NewsTitleStartPos;
		
		if(m_MainScreenControll.TransparentMark.activeSelf)
			m_MainScreenControll.TransparentMark.SetActive(false);	
	}
	
	IEnumerator NewsLeave(string pNextWnd)
	{
		Vector3 NewsTitleMoveDis = new Vector3(-750, 0, 0);
		Vector3 NewsMenuMoveDis = new Vector3(750, 0, 0);
		
		float fStartTime = Time.time;
		
		while(Time.time - fStartTime < m_fMoveSpeed)
		{
			float fFactor = ((Time.time - fStartTime) / m_fMoveSpeed);
			m_NewsMenu.transform.position = m_NewsMenuStartPos + NewsMenuMoveDis * fFactor;
			m_NewsTitle.transform.position = m_NewsTitleStartPos + NewsTitleMoveDis * fFactor;
				
			yield return new WaitForEndOfFrame();
		}
		
		// Ends 750 units off to each side before Resume hides the panels and resets them.
		m_NewsMenu.transform.position = m_NewsMenuStartPos + NewsMenuMoveDis;
		m_NewsTitle.transform.position = m_NewsTitleStartPos + NewsTitleMoveDis;

		Resume();
		
		m_MenuLock = false;
		
		// The settings window's controller is tried first. If neither reference is set, nothing
		// loads and this object is kept.
		if(m_SetWndControll != null)
		{
			m_SetWndControll.m_MainScreenControll.LoadNextWnd(pNextWnd);
			Destroy(gameObject);
		}
		else if(m_MainScreenControll != null)
		{
			m_MainScreenControll.LoadNextWnd(pNextWnd);
			Destroy(gameObject);
		}
	}
}
