/*
 * Fills one map-selection cell of the UI from a map data record, or from an award type, and
 * reports taps through m_ClickFunc. SetData picks the boss icon by map kind, sets the name label
 * and shows or hides the clear marker from the player's saved progress in
 * GData.PlayerParams.m_Map. For map 4000 it also calls SetActivityEx to show how long the world
 * boss activity has left. SetAwardData instead relabels the cell, restyles its background and
 * hides the parts only a map cell uses. The icon atlas is loaded once into a static field, and
 * every cell shares it.
 */
using UnityEngine;

public class MapSet : MonoBehaviour 
{
	/// <summary>
	/// Receives either a map id or an award type, depending on how the cell was filled; see
	/// OnClick.
	/// </summary>
	public delegate void Click(uint MapID);
	
	public Transform m_BG03;
	
	public UISprite m_BossIcon;
	public UISprite m_BossBG;
	public UILabel m_MapName;
	public GameObject m_Clear;
	public GameObject m_New;
	public UILabel m_ActivityText;
	public UILabel m_AwardCount;
	public BoxCollider m_Collider;
	
	[HideInInspector]
	public Click m_ClickFunc;
	
	private static UIAtlas m_HeadPhoto = null;
	
	public TELRELIN.GameData._VESTIGESDATA_ m_VesData;
	/// <summary>
	/// Zero means the cell is not an award cell, and OnClick relies on this.
	/// </summary>
	public byte m_AwardType;

	[HideInInspector]
	public bool m_ClearShow = true;

	public void SetGuildBossData()
	{
	}

	public void SetData(TELRELIN.GameData._VESTIGESDATA_ Vestiges)
	{
		// Stored before validation, so a null or invalid record still replaces the previous one
		// while every widget keeps its old state.
		m_VesData = Vestiges;

		if(Vestiges == null || !Vestiges.Valid)
		{
			return;
		}

		// Stays null for maps 5000 and 99999 and for group 7001. It also stays null for map 4000
		// when there is no activity or no valid target, and a null value later hides the clear
		// marker.
		TELRELIN.GameData._POINTDATA_ pPoint = null;

		if (m_HeadPhoto == null)
		{
            m_HeadPhoto = GData.dataLoadManager.LoadObject("Data/icon1/icon1").GetComponent<UIAtlas>();
		}

		if (Vestiges.id == 4000) // 精英地圖
		{
			// Map 4000 takes its boss from the current world boss activity: the activity's target
			// point gives the boss, and the first uBoss entry supplies the sprite.
			TELRELIN.Network.Protocols.GameClient.GameServer.DB_ACTIVITY_DATA activitydata = GData.PlayerParams.GetWorldBoss();
			if (activitydata != null)
			{
				SetActivityEx(activitydata);
	
				pPoint = TELRELIN.GameData._POINTDATA_.GetData(activitydata.target);
				if(pPoint != null && pPoint.Valid)
				{
					TELRELIN.GameData._MONSTERDATA_ PointBoss = null;
					if(pPoint.uBoss.Length > 0)
					{
						PointBoss = TELRELIN.GameData._MONSTERDATA_.GetData(pPoint.uBoss[0]);
					}
					
					if(PointBoss != null && PointBoss.Valid)
					{
						m_BossIcon.atlas = m_HeadPhoto;
						m_BossIcon.spriteName = PointBoss.pSprite;
						m_BossIcon.MakePixelPerfect();
					}
					else
					{
						m_BossIcon.gameObject.SetActive(false);
					}
				}
				else
				{
					m_BossIcon.gameObject.SetActive(false);
				}
			}
			else
			{
				m_BossIcon.gameObject.SetActive(false);
			}
		}
		else if (Vestiges.id == 5000) // 活動地圖
		{
			m_BossIcon.atlas = m_HeadPhoto;
			m_BossIcon.spriteName = "1020";
			m_BossIcon.MakePixelPerfect();	
		}
        else if (Vestiges.id == 99999) // 公會聯盟地圖
        {
            m_BossIcon.atlas = m_HeadPhoto;
            m_BossIcon.spriteName = "1037";
            m_BossIcon.MakePixelPerfect();
        }
		else if(Vestiges.uGroup == 7001) // 徽章碎片
		{
			// Group 7001 names its own atlas and sprite in the map record, and that atlas is
			// loaded on every call rather than cached.
			m_BossIcon.atlas = GData.dataLoadManager.LoadObject(Vestiges.pAtlas).GetComponent<UIAtlas>();
			m_BossIcon.spriteName = Vestiges.pSprite;
			m_BossIcon.MakePixelPerfect();
		}
		else
		{
			//設定icon，一定要做到最後一個點才有boss
			System.Collections.Generic.List<TELRELIN.GameData._POINTDATA_> PointList = new System.Collections.Generic.List<TELRELIN.GameData._POINTDATA_>();
			// An empty point list returns early, so the name label and clear marker below keep
			// their previous state; otherwise the last point becomes pPoint.
			PointList = TELRELIN.GameData._POINTDATA_.GetMapData(m_VesData.id);

			if(PointList.Count <= 0)
			{
				return;
			}
			pPoint = PointList[PointList.Count - 1];

			TELRELIN.GameData._MONSTERDATA_ PointBoss = null;
			if(pPoint.uBoss.Length > 0 && pPoint.Valid)
			{
				PointBoss = TELRELIN.GameData._MONSTERDATA_.GetData(pPoint.uBoss[0]);
			}
			
			if(PointBoss != null && PointBoss.Valid)
			{
				m_BossIcon.atlas = m_HeadPhoto;
				m_BossIcon.spriteName = PointBoss.pSprite;
				m_BossIcon.MakePixelPerfect();
			}
			else
			{
				m_BossIcon.gameObject.SetActive(false);
			}
		}

        // If this widget is absent, the background keeps whatever sprite it already had.
        if (m_BossBG != null && m_HeadPhoto != null)
        {
            m_BossBG.atlas = m_HeadPhoto;
            m_BossBG.spriteName = "iconlv06";
        }

		//設定文字label
		m_MapName.text = Vestiges.pBookName;

		//如果層數為最後一點且剛好在通過狀態，則顯示clear
		if (m_ClearShow 
			|| Vestiges.id != 4000 // 精英地圖
			|| Vestiges.id != 5000
		)
		{
			if(pPoint != null)
			{
                // Progress rule by group: from 10001 the cell is clear only when the saved point
                // for this map equals pPoint exactly, and 1001 to 10000 never shows clear. Below
                // 1001, every map is compared with the saved point under key 101 and is clear once
                // that id reaches pPoint.id; for example, saved 1050 with pPoint 1040 shows clear.
                if (Vestiges.uGroup >= 10001)
                {
                    if (GData.PlayerParams.m_Map.ContainsKey(m_VesData.id))
                    {
                        m_Clear.SetActive(GData.PlayerParams.m_Map[m_VesData.id] == pPoint.id);
                    }
                    else
                    {
                        m_Clear.SetActive(false);
                    }
                }
                else if (Vestiges.uGroup >= 1001)
                {
                    m_Clear.SetActive(false);
                }
                else
                {
                    if (GData.PlayerParams.m_Map.ContainsKey(101))
                    {
                        TELRELIN.GameData._POINTDATA_ NowPoint = TELRELIN.GameData._POINTDATA_.GetData(GData.PlayerParams.m_Map[101]);
                        m_Clear.SetActive(NowPoint.id >= pPoint.id);
                    }
                    else
                    {
                        m_Clear.SetActive(false);
                    }
                }
			}
			else
			{
				m_Clear.SetActive(false);
			}
		}
		else
		{
			m_Clear.SetActive(false);
		}
	}
	
	/// <summary>
	/// Rates are percentages where 100 is normal, and any rate above 100 counts as boosted. The set
	/// of boosted rates among drop, exp and money picks one of the strings 183 to 189, formatted
	/// with each rate divided by 100, so 150 shows as 1.5. A null or inactive activity clears the
	/// text and returns false.
	/// </summary>
	public bool SetActivity(TELRELIN.Network.Protocols.GameClient.GameServer.DB_ACTIVITY_DATA activitydata)
	{
		if(activitydata == null || !activitydata.IsActive(GData.ServerTime))
		{
			m_ActivityText.text = string.Empty;
			return false;
		}
		
		
		TELRELIN.GameData._STRINGDATA_ pString;
		if (activitydata.VestigesDrop > 100 && activitydata.VestigesExp > 100 && activitydata.VestigesMoney > 100)
		{
			pString = TELRELIN.GameData._STRINGDATA_.GetData(183);
		}
		else if (activitydata.VestigesDrop > 100 && activitydata.VestigesExp > 100)
		{
			pString = TELRELIN.GameData._STRINGDATA_.GetData(184);
		}
		else if (activitydata.VestigesDrop > 100 && activitydata.VestigesMoney > 100)
		{
			pString = TELRELIN.GameData._STRINGDATA_.GetData(185);
		}
		else if (activitydata.VestigesExp > 100 && activitydata.VestigesMoney > 100)
		{
			pString = TELRELIN.GameData._STRINGDATA_.GetData(186);
		}
		else if (activitydata.VestigesDrop > 100)
		{
			pString = TELRELIN.GameData._STRINGDATA_.GetData(187);
		}
		else if (activitydata.VestigesExp > 100)
		{
			pString = TELRELIN.GameData._STRINGDATA_.GetData(188);
		}
		else if (activitydata.VestigesMoney > 100)
		{
			pString = TELRELIN.GameData._STRINGDATA_.GetData(189);
		}
		else
		{
			pString = null;
		}
		
		if (pString == null)
		{
			m_ActivityText.text = string.Empty;
		}
		else
		{
			m_ActivityText.text = string.Format(pString.pString, activitydata.VestigesDrop / 100.0f, activitydata.VestigesExp / 100.0f, activitydata.VestigesMoney / 100.0f);
		}
		
		// An AP cost below 100 appends string 258, and the return value then depends on this
		// lookup rather than on the boost string.
		if (activitydata.VestigesDecAP < 100)
		{
			pString = TELRELIN.GameData._STRINGDATA_.GetData(258);
			if (pString != null)
			{
				m_ActivityText.text += pString.pString;
			}
		}
		
		if (pString == null)
		{
			return false;
		}
		
		return true;
	}
	
	public void SetActivityEx(TELRELIN.Network.Protocols.GameClient.GameServer.DB_ACTIVITY_DATA activitydata)
	{
		// One day or more left shows nothing. From one hour, string 205 gets hours and minutes, so
		// 1:25 left gives 1 and 25; below that, string 206 gets minutes only, so 40 seconds left
		// shows 0.
		System.TimeSpan timeSpan = activitydata.Remains(GData.ServerTime);
		if (timeSpan.Days >= 1)
		{
			m_ActivityText.text = string.Empty;
		}
		else if (timeSpan.Hours >= 1)
		{
			m_ActivityText.text = string.Format(
				TELRELIN.GameData._STRINGDATA_.GetData(205).pString,
				timeSpan.Hours, timeSpan.Minutes);
		}
		else
		{
			m_ActivityText.text = string.Format(
				TELRELIN.GameData._STRINGDATA_.GetData(206).pString,
				timeSpan.Minutes);
		}
	}

	public void SetAwardData(byte AwardType)
	{
		m_AwardType = AwardType;

		// Name string ids start at 1501 for type 0, and type 22 reuses that same entry; other
		// types are offset, so type 3 reads 1504.
		if (AwardType == 22)
		{
			m_MapName.text = TELRELIN.GameData._STRINGDATA_.GetData(1501).pString;
		}
		else
		{
			m_MapName.text = TELRELIN.GameData._STRINGDATA_.GetData(1501u + AwardType).pString;
		}

		UpdateAwardCount();
		
		// Centers the name, widens the background to 610 and hides the boss icon group, clear
		// marker and activity text, turning the map cell into a plain award row.
		m_MapName.gameObject.transform.localPosition = 
			new Vector3(
			            0,
			            m_MapName.gameObject.transform.localPosition.y,
			            m_MapName.gameObject.transform.localPosition.z
			            );

		m_BG03.localPosition = new Vector3(0, m_BG03.localPosition.y, m_BG03.localPosition.z);
		m_BG03.localScale = new Vector3(610, m_BG03.localScale.y, m_BG03.localScale.z);

		m_BossIcon.gameObject.transform.parent.gameObject.SetActive(false);
		m_Clear.SetActive(false);
		m_ActivityText.gameObject.SetActive(false);
	}
	
	public void UpdateAwardCount()
	{
		// The count badge's parent and the New marker are shown only when the player has a
		// positive count for this type.
		int count = GData.PlayerParams.GetAwardCountByFinType(m_AwardType);
		m_AwardCount.text = count.ToString();
		m_AwardCount.transform.parent.gameObject.SetActive(count > 0);
		m_New.SetActive(count > 0);
	}
	
	/// <summary>
	/// Called by NGUI on a tap. A cell holding both map data and a nonzero award type invokes the
	/// callback twice, first with the map id.
	/// </summary>
	private void OnClick()
	{
		if (m_ClickFunc != null && m_VesData != null)
		{
			m_ClickFunc.Invoke(m_VesData.id);
		}
		
		if (m_ClickFunc != null && m_AwardType != 0)
		{
			m_ClickFunc.Invoke(m_AwardType);
		}
	}

}
