/*
 * Plays a treasure-opening reveal for one reward and reports back through delegates when it
 * finishes. Start resets the chest, light and award visuals and then raises m_WaitStart, which the
 * Open coroutine polls before doing anything, so Open may be started first. Open swaps the chest
 * sprite and picks what to show from m_Hero, m_Item, m_Reputation and m_Money, in that priority.
 * It then pulses the light and grows the award over m_LightSpeed seconds, waits
 * m_NextWaitForSecond, and calls either ShowDetail or End. Jump stops that coroutine and applies
 * the same award choice and final layout at once.
 */
using UnityEngine;
using System.Collections;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class TreasureControl : MonoBehaviour
{
	#region 变量	
	public UISprite m_Treasure;
	public UISpriteAnimation m_TreasureAnime;
	public UISprite m_Award;
	public GameObject m_Light;
	public UISprite m_LightPic;
	public UISprite m_Frame;
	public UILabel m_Number;
	/// <summary>
	/// Optional; when assigned, a hero reward is shown through it instead of through the award
	/// sprite.
	/// </summary>
	public HeroSet m_HeroSet;
	/// <summary>
	/// Optional mark, shown only for items whose cType is 21 or 18.
	/// </summary>
	public UISprite m_ItemPieceMark;

	/// <summary>
	/// Invoked by End; if it is left null, finishing does nothing further.
	/// </summary>
	[HideInInspector]public EndEvent m_EndEventFunc;
	/// <summary>
	/// Receives the hero from ShowDetail, and End is not called in that case, so the handler takes
	/// over finishing the sequence.
	/// </summary>
	[HideInInspector]public HeroDetail m_HeroDetailFunc;
	[HideInInspector]public ItemDetail m_ItemDetailFunc;

	/// <summary>
	/// Seconds that Open waits after the light animation before it calls ShowDetail or End.
	/// </summary>
	public float m_NextWaitForSecond = 0;
	
	/// <summary>
	/// Hero reward; it is checked first and used only when its HeroData is non-null.
	/// </summary>
	[HideInInspector]public DB_HERO_DATA m_Hero = null;
	[HideInInspector]public DB_ITEM_DATA m_Item = null;
	/// <summary>
	/// Reputation and money are shown only when greater than zero and m_Number is assigned; if both
	/// are set, reputation wins.
	/// </summary>
	[HideInInspector]public int m_Reputation = 0;
	[HideInInspector]public int m_Money = 0;

	/// <summary>
	/// Set by Start, then reset by Open to mark the start of the light animation.
	/// </summary>
	private float m_StartTime = 0;
	/// <summary>
	/// Gate that Open polls every frame; only Start sets it.
	/// </summary>
	private bool m_WaitStart = false;
	
	public Type m_Type = Type.hero;
	/// <summary>
	/// Length in seconds of the light animation in Open; at 0 or less the loop is skipped and the
	/// final layout is applied straight away.
	/// </summary>
	public float m_LightSpeed = 1;
	#endregion
	
	#region 委托
	[HideInInspector]public delegate void EndEvent();
	[HideInInspector]public delegate void HeroDetail(DB_HERO_DATA Hero);
	[HideInInspector]public delegate void ItemDetail(DB_ITEM_DATA Item);
	#endregion
	
	#region 枚举
	public enum Type:byte
	{
		hero,
		item
	}
	#endregion
	
	#region 初始化
	void Start()
	{
		// Restores the closed-chest look and shrinks the light and the award to 0.1, so Open can
		// grow them from there.
		m_Treasure.atlas = GData.dataLoadManager.LoadObject("Atlas/atlas4").GetComponent<UIAtlas>();
		m_Treasure.spriteName = "0149";
		m_TreasureAnime.enabled = false;
		m_TreasureAnime.loop = false;
		m_TreasureAnime.namePrefix = "0149";
		m_Award.gameObject.SetActive(false);
		m_Light.SetActive(false);
		m_LightPic.alpha = 0.8f;
		m_Light.transform.localScale = new Vector3(0.1f,0.1f,1);
		m_Award.gameObject.transform.localScale = new Vector3(0.1f,0.1f,1);
		
		m_StartTime = Time.time;
		m_WaitStart = true;
	}
	#endregion
	
	#region 动画
	IEnumerator Open()
	{
		// Waits one frame at a time until Start has reset the visuals.
		while(!m_WaitStart)
		{
			yield return null;
		}
		
		NGUITools.PlaySound(GData.dataLoadManager.LoadAsAudioClip("Data/snd905"));
		
		m_Treasure.spriteName = "0150";
		m_Award.gameObject.SetActive(true);
		m_Light.SetActive(true);

		// Both optional overlays are hidden first, so only the matching branch below can turn one
		// back on.
		if(m_ItemPieceMark != null)
		{
			m_ItemPieceMark.gameObject.SetActive(false);
		}
		
		if(m_HeroSet != null)
		{
			m_HeroSet.gameObject.SetActive(false);
		}
		
		// Priority is hero, then item, reputation, money; with none of them the award is hidden.
		if(m_Hero != null && m_Hero.HeroData != null)
		{
			if(m_HeroSet != null)
			{
				m_HeroSet.gameObject.SetActive(true);
				m_HeroSet.SetData(m_Hero);
			}
			else
			{
				m_Award.atlas = GData.dataLoadManager.LoadObject("Data/icon1/icon1").GetComponent<UIAtlas>();
				m_Award.spriteName = m_Hero.HeroData.pSprite;
				m_Award.MakePixelPerfect();
			}
		}
		else if(m_Item != null)
		{
			m_Award.atlas = GData.dataLoadManager.LoadObject(m_Item.ItemData.pAtlas).GetComponent<UIAtlas>();
			m_Award.spriteName = m_Item.ItemData.pSprite;
			m_Award.MakePixelPerfect();

			if(m_ItemPieceMark != null)
			{
				if(m_Item.ItemData.cType == 21 || m_Item.ItemData.cType == 18)
				{
					m_ItemPieceMark.gameObject.SetActive(true);
				}
			}
		}
		else if(m_Reputation > 0 && m_Number != null)
		{
			m_Award.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			m_Award.spriteName = "reputation";
			m_Award.MakePixelPerfect();
			m_Number.gameObject.SetActive(true);
			m_Number.text = m_Reputation.ToString();
		}
		else if(m_Money > 0 && m_Number != null)
		{
			m_Award.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			m_Award.spriteName = "money";
			m_Award.MakePixelPerfect();
			m_Number.gameObject.SetActive(true);
			m_Number.text = m_Money.ToString();
		}
		else
		{
			m_Award.gameObject.SetActive(false);
		}
		
		m_Frame.spriteName = "iconlv00";
		
		m_StartTime = Time.time;
		// fFactor runs from 0 to 1, and sin(fFactor·π) peaks at the midpoint. With m_LightSpeed 1,
		// at 0.5 s sin is 1, giving light scale 1.4, alpha 0.8 and frame _5. At 0.1 s sin is about
		// 0.31, giving frame _4. The award's parent grows linearly from 0.1 to 1.
		while(Time.time - m_StartTime < m_LightSpeed)
		{
			float fFactor = (Time.time - m_StartTime) / m_LightSpeed;
			
			m_LightPic.color = Color.Lerp(new Color(1,1,1,0.4f),new Color(1,1,1,0.8f),Mathf.Sin(fFactor * Mathf.PI));
			m_Light.transform.localScale = Vector3.Lerp(new Vector3(0.1f,0.1f,1),new Vector3(1.4f,1.4f,1),Mathf.Sin(fFactor * Mathf.PI));
			m_Award.transform.parent.gameObject.transform.localScale = Vector3.Lerp(new Vector3(0.1f,0.1f,1),new Vector3(1.0f,1.0f,1),fFactor);
			
			if(Mathf.Sin(fFactor * Mathf.PI) > 0.7f)
			{
				m_Frame.spriteName = "iconlv00_5";
			}
			else if(Mathf.Sin(fFactor * Mathf.PI) > 0.3f)
			{
				m_Frame.spriteName = "iconlv00_4";
			}
			else
			{
				m_Frame.spriteName = "iconlv00";
			}
			yield return new WaitForEndOfFrame();
		}

		// Snaps to the end state, because the last pass of the loop stops short of fFactor 1.
		m_Award.transform.parent.gameObject.transform.localScale = new Vector3(1,1,1);
		m_Frame.spriteName = "iconlv00";
		m_Treasure.gameObject.SetActive(false);
		m_Light.transform.localScale = new Vector3(0.1f,0.1f,1);
		m_Light.SetActive(false);

		yield return new WaitForSeconds(m_NextWaitForSecond);

		// A hero not yet in the player's hero book is added and its detail shown; a known hero or
		// any other reward just ends.
		if(m_Hero != null && m_Hero.HeroData != null)
		{
			if(!GData.PlayerParams.m_HeroBookList.ContainsKey(m_Hero.heroID))
			{
				GData.PlayerParams.m_HeroBookList.Add(m_Hero.heroID,DB_HEROBOOK_DATA.CreateHeroBook(m_Hero.heroID));
				ShowDetail();
			}
			else
			{
				End();
			}
		}
		else
		{
			End();
		}

		yield break;
	}
	#endregion
	
	#region 方法
	void End()
	{
		if(m_EndEventFunc != null)
		{
			m_EndEventFunc();
		}
	}
	#endregion
	
	#region 点击
	/// <summary>
	/// Skips the reveal by stopping Open and showing the award in its final state at once. It does
	/// not add to the hero book and calls neither End nor ShowDetail, so no callback fires from
	/// here.
	/// </summary>
	public void Jump()
	{
		StopAllCoroutines();
		m_Award.gameObject.SetActive(true);
		
		if(m_ItemPieceMark != null)
		{
			m_ItemPieceMark.gameObject.SetActive(false);
		}
		
		if(m_HeroSet != null)
		{
			m_HeroSet.gameObject.SetActive(false);
		}
		
		if(m_Hero != null && m_Hero.HeroData != null)
		{
			if(m_HeroSet != null)
			{
				m_HeroSet.gameObject.SetActive(true);
				m_HeroSet.SetData(m_Hero);
			}
			else
			{
				m_Award.atlas = GData.dataLoadManager.LoadObject("Data/icon1/icon1").GetComponent<UIAtlas>();
				m_Award.spriteName = m_Hero.HeroData.pSprite;
				m_Award.MakePixelPerfect();
			}
		}
		else if(m_Item != null)
		{
			m_Award.atlas = GData.dataLoadManager.LoadObject(m_Item.ItemData.pAtlas).GetComponent<UIAtlas>();
			m_Award.spriteName = m_Item.ItemData.pSprite;
			m_Award.MakePixelPerfect();

			if(m_ItemPieceMark != null)
			{
				if(m_Item.ItemData.cType == 21 || m_Item.ItemData.cType == 18)
				{
					m_ItemPieceMark.gameObject.SetActive(true);
				}
			}
		}
		else if(m_Reputation > 0 && m_Number != null)
		{
			m_Award.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			m_Award.spriteName = "reputation";
			m_Award.MakePixelPerfect();
			m_Number.gameObject.SetActive(true);
			m_Number.text = m_Reputation.ToString();
		}
		else if(m_Money > 0 && m_Number != null)
		{
			m_Award.atlas = GData.dataLoadManager.LoadObject("Data/icon3/icon3").GetComponent<UIAtlas>();
			m_Award.spriteName = "money";
			m_Award.MakePixelPerfect();
			m_Number.gameObject.SetActive(true);
			m_Number.text = m_Money.ToString();
		}
		else
		{
			m_Award.gameObject.SetActive(false);
		}

		m_Award.transform.parent.gameObject.transform.localScale = new Vector3(1,1,1);
		m_Frame.spriteName = "iconlv00";
		m_Treasure.gameObject.SetActive(false);
		m_Light.transform.localScale = new Vector3(0.1f,0.1f,1);
		m_Light.SetActive(false);
	}
	#endregion

	#region 其他方法
	/// <summary>
	/// Hands the hero to m_HeroDetailFunc when it is set; otherwise it falls back to End so the
	/// sequence still finishes.
	/// </summary>
	void ShowDetail()
	{
		if(m_HeroDetailFunc != null && m_Hero != null)
		{
			m_HeroDetailFunc(m_Hero);
		}
		else
		{
			End();
		}
	}
	#endregion
}
