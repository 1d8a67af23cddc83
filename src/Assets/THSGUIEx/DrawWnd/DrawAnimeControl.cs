/*
 * Presents the result of drawing one or more heroes. SetData fills the SD sprites, icon slots and
 * swipeable detail pages, and records book entries that became new. CallBOOM plays the fairy
 * attack, or for a rare result the Majo sequence first, and then activates the BoomEffect. The
 * BoomEffect's callbacks call ShowResult and then either IconShow (several heroes) or DetailShow
 * (one hero). m_NowScene gates input: CallBOOM only runs from WAIT_TOUCH, and TouchBack only
 * closes in DETAIL. Back or destruction hands control back to the draw page and main screen music.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TELRELIN.GameData;

public class DrawAnimeControl : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; the most recently awakened instance wins.
	/// </summary>
	public static DrawAnimeControl g_Instance;

	public enum Scene
	{
		WAIT_TOUCH,
		SHOWING,
		DETAIL,
		OPENTIP,
	}

	public GameObject	m_Arrow;
	public GameObject	m_MagicLight;

	public BoomEffect	m_BOOMObj;
	public BoomEffect	m_MajoBOOMObj;

	public GameObject	m_OneDrawSD;

	public GameObject	m_TenDrawSD;

	public GameObject	m_Detail;

	public UIPanel		m_TenDrawIcons;
	public UIDraggablePanel	m_DetailPanel;

	public UISprite		m_Fairy;
	public UISpriteAnimation m_FairyAnime;
	public TweenPosition	m_FairyMove;
	public TweenRotation		m_FairyRotation;

	public UISprite		m_Majo;
	public UISpriteAnimation m_MajoAnime;
	public TweenPosition	m_MajoMove;

	public TweenScale	m_SDShow;
	public UISprite		m_OneDrawSDs;

	/// <summary>
	/// Only the first ten heroes get an SD sprite, while the icon set array holds eleven slots.
	/// </summary>
	public UISprite[]	m_TenDrawSDs = new UISprite[10];

	public TweenPosition[] m_TenDrawIconsMove = new TweenPosition[10];
	public TweenScale	m_11DrawIconsMove;

	public HeroSet[]	m_TenDrawIconsSet = new HeroSet[11];

	public TweenPosition m_DetailTitle;
	public TweenPosition m_DetailMenu;
	public CommonList m_DetailList;

	[HideInInspector]
	public DrawPageControl m_DrawPageControl;
	public OpenPointControl m_OpenPointControl;

	public UILabel		m_HeroName;

	public BoxCollider	m_IconShow;
	/// <summary>
	/// Keyed by the draw index n, which is also the page index passed to CheckNewData by the list
	/// drag callback.
	/// </summary>
	private SortedList<int , HeroDetail> m_Details = new SortedList<int , HeroDetail>();

	/// <summary>
	/// IDs of book entries that exist after this draw's heroes were registered but did not exist
	/// before.
	/// </summary>
	private List<uint> m_ShowNewBooks = new List<uint>();

	private int m_HeroNumber;
	private bool m_IsRare;

	public Scene m_NowScene;
	
	private void Awake()
	{
		g_Instance = this;
	}
	
	public void TouchBack()
	{
		switch(m_NowScene)
		{
		case Scene.WAIT_TOUCH:
			break;
		case Scene.SHOWING:
			break;
		case Scene.DETAIL:
			Back();
			break;
		case Scene.OPENTIP:
			break;
		}
	}

	/// <summary>
	/// Several heroes fill the ten-slot layout, one hero fills the single layout, and an empty list
	/// or a lone hero without HeroData closes the window via Back.
	/// </summary>
	public void SetData(List<TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA> Heros)
	{
		Object prefab = Resources.Load("THSGUIEx/DrawWnd/HeroDetail");
		int n = 0;
		m_DetailList.m_DragEventFunc = CheckNewData;
		if(Heros.Count > 1)
		{
			m_HeroNumber = Heros.Count;
			m_DetailList.LoadData(Heros.Count);
			// Snapshot taken before any hero is added to the book list, so the Except below yields
			// only the entries this draw unlocked.
			List<_VESTIGESDATA_> bookBeforeInfo = GData.PlayerParams.GetBook();
			foreach(TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA Hero in Heros)
			{
				// Skipped heroes do not advance n, so pages, icons and m_Details keys stay
				// contiguous.
				if(Hero.HeroData == null)
					continue;
				if(Hero.rank >= 4)
				{
					m_IsRare = true;
				}
				string changeAtlas = Hero.HeroData.pAtlas;
				string changeSprite = Hero.HeroData.pSprite;
				// A colour variant, when Range finds one, replaces the base atlas and sprite.
				_COLORDATA_ colorData = _COLORDATA_.Range(Hero.heroID , Hero.element , Hero.rank);
				if(colorData != null)
				{
					changeAtlas = colorData.pAtlas;
					changeSprite = colorData.pSprite;
				}
				if(n < m_TenDrawSDs.Length)
				{
					m_TenDrawSDs[n].atlas = GData.dataLoadManager.LoadObject(changeAtlas).GetComponent<UIAtlas>();
					m_TenDrawSDs[n].spriteName = changeSprite + "fight01";
					m_TenDrawSDs[n].MakePixelPerfect();
					// A scale of 0 keeps the prefab's own scale.
					if(Hero.HeroData.fScale != 0)
					{
						m_TenDrawSDs[n].gameObject.transform.parent.localScale = new Vector3(Hero.HeroData.fScale , Hero.HeroData.fScale , 1);
					}
				}
				// The eleventh icon slot is hidden by default and shown only when an eleventh hero
				// exists.
				if(n >= 10)
				{
					m_TenDrawIconsSet[n].gameObject.SetActive(true);
				}
				m_TenDrawIconsSet[n].m_OpenEffect = false;
				m_TenDrawIconsSet[n].SetData(Hero);
				
				
				
				HeroDetail HeroDetailObj = (GameObject.Instantiate(prefab) as GameObject).GetComponent<HeroDetail>();
				HeroDetailObj.transform.parent = m_DetailList.m_Grid;
				// Pages sit 720 units apart on the grid, e.g. n = 3 is placed at x = 2160.
				HeroDetailObj.transform.localPosition = new Vector3(720 * n , 0 , 0);
				HeroDetailObj.SetData(Hero);
				m_Details.Add(n , HeroDetailObj);
				
				if(!GData.PlayerParams.m_HeroBookList.ContainsKey(Hero.heroID))
				{
					GData.PlayerParams.m_HeroBookList.Add(Hero.heroID , TELRELIN.Network.Protocols.GameClient.GameServer.DB_HEROBOOK_DATA.CreateHeroBook(Hero.heroID));
				}
				
				if(n == 0)
				{
					m_HeroName.text = Hero.HeroData.pName;
				}
				n++;
			}
			List<_VESTIGESDATA_> bookInfo = GData.PlayerParams.GetBook();
			// LINQ Except also drops duplicates, so each new entry is added at most once per call.
			var changes = bookInfo.Except(bookBeforeInfo);
			foreach(_VESTIGESDATA_ changeID in changes)
			{
				m_ShowNewBooks.Add(changeID.id);
			}
		}
		else if(Heros.Count >= 1 && Heros[0].HeroData != null)
		{
			// With one page there is nothing to swipe.
			m_DetailPanel.enabled = false;
			m_HeroNumber = 1;
			m_DetailList.LoadData(1);
			if(Heros[0].rank >= 4)
			{
				m_IsRare = true;
			}
			string changeAtlas = Heros[0].HeroData.pAtlas;
			string changeSprite = Heros[0].HeroData.pSprite;
			_COLORDATA_ colorData = _COLORDATA_.Range(Heros[0].heroID , Heros[0].element , Heros[0].rank);
			if(colorData != null)
			{
				changeAtlas = colorData.pAtlas;
				changeSprite = colorData.pSprite;
			}
			m_OneDrawSDs.atlas = GData.dataLoadManager.LoadObject(changeAtlas).GetComponent<UIAtlas>();
			m_OneDrawSDs.spriteName = changeSprite + "fight01";
			m_OneDrawSDs.MakePixelPerfect();
			if(Heros[0].HeroData.fScale != 0)
			{
				m_OneDrawSDs.gameObject.transform.parent.localScale = new Vector3(Heros[0].HeroData.fScale , Heros[0].HeroData.fScale , 1);
			}

			HeroDetail HeroDetailObj = (GameObject.Instantiate(prefab) as GameObject).GetComponent<HeroDetail>();
			HeroDetailObj.transform.parent = m_DetailList.m_Grid;
			HeroDetailObj.transform.localPosition = new Vector3(0 , 0 , 0);
			HeroDetailObj.SetData(Heros[0]);
			m_Details.Add(0 , HeroDetailObj);
			// The book snapshot is only needed when this hero is new to the book list.
			if(!GData.PlayerParams.m_HeroBookList.ContainsKey(Heros[0].heroID))
			{
				List<_VESTIGESDATA_> bookInfo = GData.PlayerParams.GetBook();
				GData.PlayerParams.m_HeroBookList.Add(Heros[0].heroID , TELRELIN.Network.Protocols.GameClient.GameServer.DB_HEROBOOK_DATA.CreateHeroBook(Heros[0].heroID));
				var changes = GData.PlayerParams.GetBook().Except(bookInfo);
				foreach(_VESTIGESDATA_ changeID in changes)
				{
					m_ShowNewBooks.Add(changeID.id);
				}
			}
			m_HeroName.text = Heros[0].HeroData.pName;
		}
		else
		{
			Back();
		}
	}

	/// <summary>
	/// The state change to SHOWING makes later calls do nothing. Callbacks are wired before the
	/// boom object is activated, because activating it starts BoomEffect's sequence.
	/// </summary>
	IEnumerator CallBOOM()
	{
		if(m_NowScene == Scene.WAIT_TOUCH)
		{
			m_BOOMObj.m_BoomEventFunc = ShowResult;
			if(m_HeroNumber > 1)
			{
				m_BOOMObj.m_BoomEventFunc2 = IconShow;
			}
			else
			{
				m_BOOMObj.m_BoomEventFunc2 = DetailShow;
			}
			m_NowScene = Scene.SHOWING;
			
			// Rare path: Majo slides in, then the fairy moves off. The Majo boom calls MajoBoom,
			// which later activates the main boom.
			if(m_IsRare)
			{
				
				AudioClip asSe = GData.dataLoadManager.LoadAsAudioClip("Data/snd928");
				if(asSe != null)
				{
					NGUITools.PlaySound(asSe);
				}
				
				m_Majo.transform.parent.gameObject.SetActive(true);
				m_FairyAnime.enabled = false;
				m_FairyAnime.loop = false;
				m_FairyAnime.namePrefix = "1012SPatk01";
				m_MajoMove.enabled = true;
				while(m_MajoMove.enabled)
				{
					yield return null;
				}
				asSe = GData.dataLoadManager.LoadAsAudioClip("Data/snd929");
				if(asSe != null)
				{
					NGUITools.PlaySound(asSe);
				}
				m_FairyMove.enabled = true;
				m_FairyRotation.enabled = true;
				m_FairyAnime.namePrefix = "1012SPatk04";
				m_MajoAnime.namePrefix = "1013SPfight";
				m_MajoAnime.enabled = true;
				m_MajoBOOMObj.m_BoomEventFunc = MajoBoom;
				m_MajoBOOMObj.gameObject.SetActive(true);
			}
			else
			{
				// Disabling before changing the prefix lets the animation start again from the new
				// frame set once re-enabled.
				m_FairyAnime.enabled = false;
				m_FairyAnime.loop = false;
				m_FairyAnime.namePrefix = "1012SPatk";
				m_FairyAnime.enabled = true;
				// Waits until the animation moves past its first two frames before the sound and
				// explosion.
				while(m_Fairy.spriteName == "1012SPatk01" ||
				      m_Fairy.spriteName == "1012SPatk02")
				{
					yield return null;
				}
				AudioClip asSe = GData.dataLoadManager.LoadAsAudioClip("Data/snd004");
				if(asSe != null)
				{
					NGUITools.PlaySound(asSe);
				}
				m_Arrow.SetActive(false);
				m_MagicLight.SetActive(false);
				m_BOOMObj.gameObject.SetActive(true);
			}
		}
	}

	public void MajoBoom()
	{
		StartCoroutine(MajoBoomEvent());
	}

	/// <summary>
	/// Switches Majo's local rotation between two values every 0.5 s (1.5 s in all). It then plays
	/// the attack frames, waiting like the fairy path, before hiding the fairy and activating the
	/// main boom.
	/// </summary>
	public IEnumerator MajoBoomEvent()
	{
		m_Majo.gameObject.transform.localRotation = new Quaternion(0 , 0 , 0 , 0);
		yield return new WaitForSeconds(0.5f);
		m_Majo.gameObject.transform.localRotation = new Quaternion(0 , 180 , 0 , 0);
		yield return new WaitForSeconds(0.5f);
		m_Majo.gameObject.transform.localRotation = new Quaternion(0 , 0 , 0 , 0);
		yield return new WaitForSeconds(0.5f);
		m_MajoAnime.enabled = false;
		m_MajoAnime.loop = false;
		m_MajoAnime.namePrefix = "1013SPatk";
		m_MajoAnime.enabled = true;
		while(m_Majo.spriteName == "1013SPatk01" ||
		      m_Majo.spriteName == "1013SPatk02")
		{
			yield return null;
		}
		AudioClip asSe = GData.dataLoadManager.LoadAsAudioClip("Data/snd004");
		if(asSe != null)
		{
			NGUITools.PlaySound(asSe);
		}
		m_Arrow.SetActive(false);
		m_MagicLight.SetActive(false);
		m_Fairy.transform.parent.gameObject.SetActive(false);
		m_BOOMObj.gameObject.SetActive(true);
	}

	public void ShowResult()
	{
		StartCoroutine(Result());
	}

	/// <summary>
	/// After the entry tween, plays a 0.05 s pulse from 1.6 to 1.65 and back. The last leg is not
	/// awaited here, but DetailShowEffect waits for it.
	/// </summary>
	public IEnumerator Result()
	{
		if(m_HeroNumber > 1)
		{
			m_TenDrawSD.SetActive(true);
		}
		else
		{
			m_OneDrawSD.SetActive(true);
		}
		m_SDShow.enabled = true;
		while(m_SDShow.enabled)
		{
			yield return null;
		}
		// The duration stays set for the return leg as well.
		m_SDShow.duration = 0.05f;
		m_SDShow.from = new Vector3(1.6f , 1.6f , 1);
		m_SDShow.to = new Vector3(1.65f , 1.65f , 1);
		// Reset rewinds the tween so that enabling it plays from the new 'from' value.
		m_SDShow.Reset();
		m_SDShow.enabled = true;
		while(m_SDShow.enabled)
		{
			yield return null;
		}
		m_SDShow.from = new Vector3(1.65f , 1.65f , 1);
		m_SDShow.to = new Vector3(1.6f , 1.6f , 1);
		m_SDShow.Reset();
		m_SDShow.enabled = true;
	}

	void IconShow()
	{
		// The collider stays off until all icons have arrived, so touches are ignored during the
		// animation.
		m_IconShow.enabled = false;
		StartCoroutine(IconShowEffect());
	}

	IEnumerator IconShowEffect()
	{
		m_TenDrawIcons.gameObject.SetActive(true);
		foreach(TweenPosition Icon in m_TenDrawIconsMove)
		{
			Icon.enabled = true;
		}
		// Only elements 4 and 9 are polled as markers for the whole set.
		while(m_TenDrawIconsMove[4].enabled || m_TenDrawIconsMove[9].enabled)
		{
			yield return null;
		}
		// The eleventh icon is moved to x = 0 before its scale tween plays.
		if(m_TenDrawIconsSet[10] != null && m_TenDrawIconsSet[10].gameObject.activeSelf)
		{
			m_TenDrawIconsSet[10].transform.localPosition = new Vector3(0 , m_TenDrawIconsSet[10].transform.localPosition.y , m_TenDrawIconsSet[10].transform.localPosition.z);
			m_11DrawIconsMove.enabled = true;
			while(m_11DrawIconsMove.enabled)
			{
				yield return null;
			}
		}
		m_IconShow.enabled = true;
		yield break;
	}

	void IconClose()
	{
		m_IconShow.enabled = false;
		StartCoroutine(IconCloseEffect());
	}

	IEnumerator IconCloseEffect()
	{
		float StartTime = Time.time;
		while(Time.time - StartTime < 0.3f)
		{
			// Linear fade over 0.3 s; for example, after 0.15 s alpha is 0.5.
			m_TenDrawIcons.alpha = Mathf.Lerp(1f , 0f , (Time.time - StartTime) / 0.3f);
			yield return new WaitForEndOfFrame(); 
		}
		m_TenDrawIcons.alpha = 0f;
		m_TenDrawIcons.gameObject.SetActive(false);
		DetailShow();
		yield break;
	}

	void DetailShow()
	{
		StartCoroutine(DetailShowEffect());
	}

	/// <summary>
	/// Waits for the SD pulse to finish, then opens the detail view and starts each page's text. If
	/// new book entries exist, it shows the open-point tip, and after the menu tween sets DETAIL
	/// and shows page 0's name.
	/// </summary>
	IEnumerator DetailShowEffect()
	{
		while(m_SDShow.enabled)
		{
			yield return null;
		}
		m_Detail.SetActive(true);
		foreach(HeroDetail Herodetail in m_Details.Values)
		{
			Herodetail.StartTextRun();
		}
		m_DetailList.checkPageBtn();
		m_DetailTitle.enabled = true;
		m_DetailMenu.enabled = true;
		if(m_ShowNewBooks.Count > 0)
		{
			m_NowScene = Scene.OPENTIP;
			m_OpenPointControl.SetData(m_ShowNewBooks.ToArray());
			m_OpenPointControl.gameObject.SetActive(true);
		}
		while(m_DetailMenu.enabled)
		{
			yield return null;
		}
		m_NowScene = Scene.DETAIL;
		CheckNewData(0);
	}

	/// <summary>
	/// Hands control back to the draw page if one is set, then destroys this object, which runs
	/// OnDestroy.
	/// </summary>
	public void Back()
	{
		if(m_DrawPageControl != null)
		{
			m_DrawPageControl.DrawEnd();
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// NowDetail must be a key in m_Details; an unknown page index throws.
	/// </summary>
	void CheckNewData(int NowDetail)
	{
		m_HeroName.text = m_Details[NowDetail].m_HeroData.HeroData.pName;
		m_Details[NowDetail].CheckRare();
	}

	/// <summary>
	/// Dismisses the tip, returns to DETAIL and refreshes the first page.
	/// </summary>
	void OpenPointClose()
	{
		m_NowScene = Scene.DETAIL;
		if(m_OpenPointControl != null)
		{
			m_OpenPointControl.gameObject.SetActive(false);
		}
		CheckNewData(0);
	}

	public void OnMusic()
	{
		NGUITools.PlayMusic(GData.dataLoadManager.LoadAsAudioClip("Data/mus03"));
	}

	/// <summary>
	/// Restores the main screen music and releases assets this window loaded.
	/// </summary>
	void OnDestroy()
	{
		//Music
		MainScreenControll.g_Instance.OnMusic();
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
}
