/*
 * Shows one exploration map entry: its name, background, element icons, remaining time and
 * collectible treasures. It forwards clicks to callbacks set by the owner. SetData looks up the
 * map by ID and picks one of three states: being explored, available but idle, or locked by player
 * level. Update then refreshes the countdown every second and checks for new treasures every
 * minute, but only while an active exploration record is held. Greyed sprites get private material
 * copies; these are tracked so Delete and OnDestroy can free them, and the original materials are
 * restored when the entry is rebuilt.
 */
using UnityEngine;
using FY.GameData;
using System;
using System.Collections.Generic;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class ExploreSet : MonoBehaviour
{
	public Transform m_BackgroundTransform, m_HeroTransform; 
	public UILabel m_MapName, m_MapTime;
	public UISprite m_CachedElement;
	public ExploreTeasureSet m_CachedTreasure;

	public ClickFunc m_ClickFunc, m_AddExploreFunc;
	public TreasureFunc m_TreasureFunc;
	public HeroExploreControl m_HeroExploreControl;

	/// <summary>
	/// Map level and ID from the last valid SetData. Click and AddExplore stay inactive while these
	/// are zero.
	/// </summary>
	int m_Level;
	uint m_ExploreID = 0;
	/// <summary>
	/// The player's active exploration record, or null when the map is idle or locked. Update,
	/// SetEndTime and DropTreasure all depend on it.
	/// </summary>
	DB_EXPLOREMAP_DATA m_ExploreMap = null;

	/// <summary>
	/// m_StartTime paces the one-second countdown refresh; m_StartTime2 paces the sixty-second
	/// treasure check.
	/// </summary>
	float m_StartTime = 0;
	float m_StartTime2 = 0;
	List<UnityEngine.Material> m_Mats = new List<Material>();
	Dictionary<UISprite, UnityEngine.Material> m_OrigMats = new Dictionary<UISprite, Material>();
	List<UnityEngine.GameObject> m_Elements = new List<GameObject>();
	/// <summary>
	/// NotifyIDs of treasures already spawned, so repeated checks do not spawn a treasure twice.
	/// </summary>
	List<Int64> m_Treasures = new List<Int64>();

	public UISprite m_Background;

	SDWalk[] m_SDs = new SDWalk[5];

	void Update()
	{
		if (Time.time - m_StartTime > 1.0f && m_ExploreMap != null)
		{
			SetEndTime();
			m_StartTime = Time.time;
		}
		if (Time.time - m_StartTime2 > 60.0f && m_ExploreMap != null)
		{
			DropTreasure();
			m_StartTime2 = Time.time;
		}
	}

	public void SetData(uint ExploreID)
	{
		m_StartTime = Time.time;
		m_StartTime2 = Time.time;
		// Cleared before the ID check, so an invalid ID also stops the Update timers.
		m_ExploreMap = null;
		m_Treasures.Clear();
		_EXPLOREMAPDATA_ ExploreMap = _GAMEDATA_<UInt32, _EXPLOREMAPDATA_>.GetData(ExploreID);
		if (ExploreMap == null || !ExploreMap.Valid) ///非法ID
		{
			return;
		}

		m_ExploreID = ExploreID;
		m_Level = ExploreMap.Level;
		// Removes the previous entry's treasures, icons and grey materials before building new
		// ones.
		Delete();
		m_Background.spriteName = ExploreMap.pSprite;
		m_MapName.text = ExploreMap.Name;
		m_ExploreMap = new DB_EXPLOREMAP_DATA();

		if (ExploreMap.Level <= GData.PlayerParams.m_cLevel)//可探索	
		{
			// On a miss, TryGetValue sets m_ExploreMap to null, replacing the instance created
			// above.
			if (GData.PlayerParams.m_ExploreMaps.TryGetValue(ExploreID, out m_ExploreMap))//探索中
			{
				SetEndTime();//显示结束时间
				List<DB_HERO_DATA> Heros = GData.PlayerParams.GetExploreHeros(m_ExploreMap.ExploreHeros);
				for (byte i = 0; i < ExploreMap.Element.Length; i++)
				{
					UISprite Type = UnityEngine.Object.Instantiate(m_CachedElement) as UISprite;
					Type.transform.parent = m_BackgroundTransform;
					Type.transform.localPosition = new Vector3(50 * i - 325, 125, -105);//-325~325
					// The sprite name is built from the element value; for example, element 2
					// gives "0032".
					Type.spriteName = "00" + (30 + ExploreMap.Element[i]).ToString();
					Type.MakePixelPerfect();
					Type.gameObject.SetActive(true);
					m_Elements.Add(Type.gameObject);
					// An element icon stays in colour only when one of the heroes sent on the
					// exploration has that element.
					int id = Heros.FindIndex(x => x.element == ExploreMap.Element[i]);
					if (id < 0)//未携带此英雄
					{
						// The material is copied first so the grey shader does not change the
						// shared material that other sprites use.
						Type.material = new UnityEngine.Material(Type.material);
						Type.material.shader = UnityEngine.Shader.Find("FY/GuiGray");
						m_Mats.Add(Type.material);
					}
				}
				DropTreasure();
			}
			else//未探索
			{
				for (byte i = 0; i < ExploreMap.Element.Length; i++)
				{
					UISprite Type = UnityEngine.Object.Instantiate(m_CachedElement) as UISprite;
					Type.transform.parent = m_BackgroundTransform;
					Type.transform.localPosition = new Vector3(50 * i - 325, 125, -105);//-325~325
					Type.spriteName = "00" + (30 + ExploreMap.Element[i]).ToString();
					Type.MakePixelPerfect();
					Type.gameObject.SetActive(true);
					m_Elements.Add(Type.gameObject);
					Type.material = new UnityEngine.Material(Type.material);
					Type.material.shader = UnityEngine.Shader.Find("FY/GuiGray");
					m_Mats.Add(Type.material);
				}
				// The formatted map duration replaces the countdown, since an idle map has no end
				// time.
				m_MapTime.text = string.Format(_GAMEDATA_<UInt32, _STRINGDATA_>.GetData(471).pString, ExploreMap.ExploreTime);
			}
		}
		else//不可探索
		{
			for (byte i = 0; i < ExploreMap.Element.Length; i++)
			{
				UISprite Type = UnityEngine.Object.Instantiate(m_CachedElement) as UISprite;
				Type.transform.parent = m_BackgroundTransform;
				Type.transform.localPosition = new Vector3(50 * i - 325, 125, -105);//-325~325
				Type.spriteName = "00" + (30 + ExploreMap.Element[i]).ToString();
				Type.MakePixelPerfect();
				Type.gameObject.SetActive(true);
				m_Elements.Add(Type.gameObject);
			}
			// A locked map keeps no exploration record, so Update never refreshes or spawns
			// anything for it.
			m_ExploreMap = null;
			UISprite[] UIs = GetComponentsInChildren<UISprite>();
			foreach (UISprite ui in UIs)
			{
				// The first original material is saved so Delete can put it back; later calls
				// reuse the entry already saved.
				if (!m_OrigMats.ContainsKey(ui)) m_OrigMats[ui] = ui.material;
				ui.material = new UnityEngine.Material(ui.material);
				ui.material.shader = UnityEngine.Shader.Find("FY/GuiGray");
				m_Mats.Add(ui.material);
			}
			if (!m_OrigMats.ContainsKey(m_Background)) m_OrigMats[m_Background] = m_Background.material;
			m_Background.material = new UnityEngine.Material(m_Background.material);
			m_Background.material.shader = UnityEngine.Shader.Find("FY/GuiGray");
			m_Mats.Add(m_Background.material);
			m_MapTime.text = "LV." + ExploreMap.Level.ToString();
		}
	}

	void SetEndTime()
	{
		if (m_ExploreMap != null)
		{
			if (m_ExploreMap.IsExploreEnd(GData.ServerTime))//探索结束
			{
				m_MapName.text = _GAMEDATA_<UInt32, _STRINGDATA_>.GetData(473).pString;
				m_MapTime.text = "00:00";
			}
			else//探索时间
			{
				// EndTime is in ticks. Over a minute, the text shows hours and minutes with days
				// folded into hours, so 1 day, 2 h and 5 min reads "26:05". Otherwise it shows
				// seconds, such as "42s".
				TimeSpan Offset = new DateTime(m_ExploreMap.EndTime) - GData.ServerTime;
				if (Offset.TotalSeconds > 60)
				{
					m_MapTime.text = (Offset.Days * 24 + Offset.Hours).ToString("D2") + ":" + Offset.Minutes.ToString("D2");
				}
				else
				{
					m_MapTime.text = Offset.Seconds.ToString() + "s";
				}
			}
		}
		else
		{
			m_MapTime.text = "00:00";
		}
	}

	void Click()
	{
		if (m_ClickFunc != null && m_ExploreID != 0 && m_Level > 0 && GData.PlayerParams.m_cLevel >= m_Level)
		{
			m_ClickFunc(this, m_ExploreID, m_ExploreMap);
		}
	}

	void AddExplore()
	{
		// Works like Click, but also requires the global GData.g_bExploreAcce flag.
		if (GData.g_bExploreAcce && m_AddExploreFunc != null && m_ExploreID != 0 && m_Level > 0 && GData.PlayerParams.m_cLevel >= m_Level)
		{
			m_AddExploreFunc(this, m_ExploreID, m_ExploreMap);
		}
	}

	void Delete()
	{
		// Treasures are parented under m_HeroTransform, so this removes them.
		for (int i = 0; i < m_HeroTransform.childCount; i++)		// 释放父层数据
		{
			UnityEngine.Object.Destroy(m_HeroTransform.GetChild(i).gameObject);
		}
		m_HeroTransform.DetachChildren();			// 解除父子依赖关系
		foreach (KeyValuePair<UISprite, UnityEngine.Material> it in m_OrigMats)
		{
			if (it.Key != null) it.Key.material = it.Value;
		}
		m_OrigMats.Clear();
		foreach (UnityEngine.Material itMat in m_Mats)                      //Material泄漏
		{
			UnityEngine.Object.Destroy(itMat);
		}
		foreach (UnityEngine.GameObject itGameObject in m_Elements)
		{
			UnityEngine.Object.Destroy(itGameObject);
		}
	}

	void DropTreasure()
	{
		foreach (var treasure in m_ExploreMap.Treasures)
		{
			// A treasure is shown only when the server time is at or after its GetTime and before
			// its EndTime.
			if (GData.ServerTime.Ticks >= treasure.GetTime && GData.ServerTime.Ticks < treasure.EndTime)///未过期
			{
				if (!m_Treasures.Contains(treasure.NotifyID))
				{
					ExploreTeasureSet Treasure = UnityEngine.Object.Instantiate(m_CachedTreasure) as ExploreTeasureSet;
					Treasure.transform.parent = m_HeroTransform;
					float posx = UnityEngine.Random.Range(0.0f, 500.0f);
					float posy = UnityEngine.Random.Range(0.0f, 90.0f);
					// Z follows the random height: y from 0 to 90 maps to z from -90 to 0.
					float posz = posy - 90;
					Treasure.transform.localPosition = new Vector3(posx, posy, posz);
					// The treasure reports its GetTime back through TreasureClick, which adds this
					// entry's map ID.
					Treasure.SetData(treasure.GetTime);
					Treasure.m_TreasureFunc = TreasureClick;
					Treasure.gameObject.SetActive(true);
					m_Elements.Add(Treasure.gameObject);
					m_Treasures.Add(treasure.NotifyID);
				}
			}
		}
	}

	void OnDestroy()
	{
		foreach (UnityEngine.Material itMat in m_Mats)                      //Material泄漏
		{
			UnityEngine.Object.Destroy(itMat);
		}
	}

	void TreasureClick(Int64 TreasureGetTime)
	{
		if (m_TreasureFunc != null)
		{
			m_TreasureFunc(this, m_ExploreID, TreasureGetTime);
		}
	}

	public delegate void ClickFunc(ExploreSet NowExplore, uint ExploreID, DB_EXPLOREMAP_DATA ExploreData);
    public delegate void TreasureFunc(ExploreSet NowExplore, uint ExploreID, Int64 TreasureGetTime);
}
