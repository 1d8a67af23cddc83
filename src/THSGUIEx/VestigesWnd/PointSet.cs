/*
 * Sets up one map-point button from the game-data tables. It shows the boss icon, name, AP, stage
 * count, clear and quick-battle markers, the daily clear limit and an estimated power. When no
 * clears are left for the day, it disables the button components and swaps every child sprite onto
 * a copied material with the shader named "FY/GuiGray". OnDestroy later destroys those copied
 * materials. Clicks are passed to the assigned delegates with the stored point id. The icon atlas
 * is static, so it is loaded once and shared by every instance.
 */
using UnityEngine;
using System.Collections.Generic;
using FY.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class PointSet : MonoBehaviour
{
	public UISprite m_BossIcon;
    public UISprite m_BossBG;
	public UILabel  m_PointName;
	public UILabel 	m_AP;
	public UILabel	m_Stage;
    public GameObject m_Clear;
    public UILabel m_Limit;
    public UIButtonOffset m_ButtonOffset;
    public UIButtonScale m_ButtonScale;
    public UIButtonSound m_ButtonSound;
    public UIButtonMessage m_ButtonMessage;
    [HideInInspector]
    public bool m_ClearShow = true;
    [HideInInspector]
    public delegate void Click(uint PointID);
    [HideInInspector]
    public Click m_ClickFunc;

    [HideInInspector]
    public delegate void QuickClick(uint PointID);
    [HideInInspector]
    public QuickClick m_QuickClickFunc;

    public UILabel m_PowerCost;
    public GameObject m_QuickBattle;
    /// <summary>
    /// Set by either SetData overload. RefreshClear and the click handlers depend on it being set
    /// first.
    /// </summary>
    private uint m_PointID;
    /// <summary>
    /// Shared by all instances and loaded on the first point that has a boss.
    /// </summary>
    static UIAtlas m_HeadPhoto = null;
    /// <summary>
    /// Materials copied during graying. They are kept here so OnDestroy can destroy them.
    /// </summary>
    private List<Material> m_Mats = new List<Material>();

    /// <summary>
    /// m_ButtonMessage is disabled when no daily clears remain, so quick battle is ignored in that
    /// state.
    /// </summary>
    public void ClickQuickBattle()
    {
        if (m_ButtonMessage.enabled)
        {
            if (m_QuickClickFunc != null)
            {
                m_QuickClickFunc(m_PointID);
            }
        }
    }

	/// <summary>
	/// If the point id is unknown, it returns after hiding the quick-battle button and storing the
	/// id, and every label keeps its previous text.
	/// </summary>
	public void SetData(uint PointID)
	{
		m_QuickBattle.SetActive (false);
        m_PointID = PointID;
		_POINTDATA_ pointdata = _GAMEDATA_< uint, _POINTDATA_ >.GetData (PointID);
		if (pointdata == null) 
		{
			return;
		}
        _MONSTERDATA_ bossdata = null;
        // Only the first boss provides the icon. With no boss, or missing boss data, the icon
        // object is hidden.
        if (pointdata.uBoss.Length > 0)
        {
            bossdata = _GAMEDATA_<uint, _MONSTERDATA_>.GetData(pointdata.uBoss[0]);
        }
		if (bossdata != null) 
		{
            if (m_HeadPhoto == null)
            {
                m_HeadPhoto = GData.dataLoadManager.LoadObject("Data/icon1/icon1").GetComponent<UIAtlas>();
            }
            m_BossIcon.atlas = m_HeadPhoto;
			m_BossIcon.spriteName = bossdata.pSprite;
            m_BossIcon.MakePixelPerfect();
		}
		else 
		{
			m_BossIcon.gameObject.SetActive(false);
        }
        m_PointName.text = pointdata.pName;
        m_AP.text = "AP:" + pointdata.nAp.ToString();
        m_Stage.text = "STAGE:" + pointdata.nRound.Length;
        // The atlas is static, so the background can be set even on a point with no boss, as long
        // as some earlier point loaded the atlas.
        if (m_BossBG != null && m_HeadPhoto != null)
        {
            m_BossBG.atlas = m_HeadPhoto;
            m_BossBG.spriteName = "iconlv06";
        }

        RefreshClear();
        // The limit label shows only for points with a positive daily clear count. nPass is
        // int.MaxValue when there is no limit, so the gray-out below never triggers for such
        // points.
        m_Limit.gameObject.SetActive(pointdata.nDayClear > 0);
        int nPass = 0;
        if (pointdata.nDayClear <= 0)
        {
            nPass = System.Int32.MaxValue;
        }
        else
        {
            DB_POINT_RECORD pRocord = new DB_POINT_RECORD();
            if (!GData.PlayerParams.m_PointRecords.TryGetValue(pointdata.id, out pRocord))
            {
                m_Limit.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(190).pString, pointdata.nDayClear);
                nPass = pointdata.nDayClear;
            }
            else
            {
                System.DateTime updateTime = new System.DateTime(pRocord.update_time);
                if (updateTime.Date != GData.ServerTime.Date)
                {
                    m_Limit.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(190).pString, pointdata.nDayClear);
                    nPass = pointdata.nDayClear;
                }
                else
                {
                    nPass = Mathf.Max(0, pointdata.nDayClear - pRocord.count);
                    m_Limit.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(190).pString, nPass);
                }
            }
        }

        // With no clears left, the press, scale, sound and message components are turned off, so
        // the button no longer reacts.
        if (nPass <= 0)
        {
            m_ButtonOffset.enabled = false;
            m_ButtonScale.enabled = false;
            m_ButtonSound.enabled = false;
            m_ButtonMessage.enabled = false;
            UISprite[] SpriteChilds = GetComponentsInChildren<UISprite>();
            foreach (UISprite pSprite in SpriteChilds)
            {
                // Each sprite gets its own copy of the material, so changing the shader does not
                // affect other widgets that share the original material.
                pSprite.material = new Material(pSprite.material);
                pSprite.material.shader = Shader.Find("FY/GuiGray");
                m_Mats.Add(pSprite.material);
            }
        }
        
       
        
        int nCount = 0;
        int nPower = 0;
        int nSumPower = 0;
        

        _MONSTERDATA_ pMonsterData = null;
        
        if (m_PowerCost != null)
        {
            int nBossPower = 0;
            for(int j = 0; j < pointdata.uBoss.Length; j++)
            {
                pMonsterData = null;
                pMonsterData = _GAMEDATA_<uint, _MONSTERDATA_>.GetData(pointdata.uBoss[j]);
                if(pMonsterData == null)
                {
                    continue;
                }
                // Power of one monster is (MaxHP/10 + ATK/5 + DEF/3) * 10. Example: HP 1000, ATK
                // 100, DEF 30 gives (100 + 20 + 10) * 10 = 1300.
                nBossPower += (int)(pMonsterData.Attr.nMaxHP / 10 + pMonsterData.Attr.nATK / 5 + pMonsterData.Attr.nDEF / 3) * 10;
            }

            // Bosses and chiefs are each averaged over the full list length. An id with no data
            // adds nothing but still counts in the divisor, while regular monsters below are
            // averaged only over those found.
            nBossPower = pointdata.uBoss.Length > 0 ? nBossPower / pointdata.uBoss.Length : 0;
            int nChiefPower = 0;

            for(int j = 0; j < pointdata.uChief.Length; j++)
            {
                pMonsterData = null;
                pMonsterData = _GAMEDATA_<uint, _MONSTERDATA_>.GetData(pointdata.uChief[j]);
                if(pMonsterData == null)
                {
                    continue;
                }
                nChiefPower += (int)(pMonsterData.Attr.nMaxHP / 10 + pMonsterData.Attr.nATK / 5 + pMonsterData.Attr.nDEF / 3) * 10;
            }

            nChiefPower = pointdata.uChief.Length > 0 ? nChiefPower / pointdata.uChief.Length : 0;

            for(int m = 0; m < pointdata.uMonster.Length; m++)
            {
                pMonsterData = null;
                pMonsterData = _GAMEDATA_<uint, _MONSTERDATA_>.GetData(pointdata.uMonster[m]);
                if(pMonsterData == null)
                {
                    continue;
                }
                nPower = (int)(pMonsterData.Attr.nMaxHP / 10 + pMonsterData.Attr.nATK / 5 + pMonsterData.Attr.nDEF / 3) * 10;
                nSumPower += nPower;
                nCount++;
            }

            nSumPower = nCount > 0 ? nSumPower / nCount : 0;
            // The result is the sum of three averages. Example: bosses 1300 and 1700 average 1500,
            // there are no chiefs, and monsters 400 and 600 average 500, giving 2000.
            nSumPower = nSumPower + nBossPower + nChiefPower;

            m_PowerCost.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(269).pString,nSumPower);
        }
	}

    /// <summary>
    /// Same as the other overload, except the name is prefixed with pTitleString. Power is one
    /// average over every found boss, chief and monster together, and the daily limit is applied
    /// only through RefreshClear.
    /// </summary>
    public void SetData(uint PointID, string pTitleString)
    {
        m_QuickBattle.SetActive(false);
        m_PointID = PointID;
        _POINTDATA_ pointdata = _GAMEDATA_<uint, _POINTDATA_>.GetData(PointID);
        if (pointdata == null)
        {
            return;
        }
        _MONSTERDATA_ bossdata = null;
        if (pointdata.uBoss.Length > 0)
        {
            bossdata = _GAMEDATA_<uint, _MONSTERDATA_>.GetData(pointdata.uBoss[0]);
        }
        if (bossdata != null)
        {
            if (m_HeadPhoto == null)
            {
                m_HeadPhoto = GData.dataLoadManager.LoadObject("Data/icon1/icon1").GetComponent<UIAtlas>();
            }
            m_BossIcon.atlas = m_HeadPhoto;
            m_BossIcon.spriteName = bossdata.pSprite;
            m_BossIcon.MakePixelPerfect();
        }
        else
        {
            m_BossIcon.gameObject.SetActive(false);
        }
        m_PointName.text = pTitleString + " " + pointdata.pName;
        m_AP.text = "AP:" + pointdata.nAp.ToString();
        m_Stage.text = "STAGE:" + pointdata.nRound.Length;
        if (m_BossBG != null && m_HeadPhoto != null)
        {
            m_BossBG.atlas = m_HeadPhoto;
            m_BossBG.spriteName = "iconlv06";
        }

        RefreshClear();

        int nCount = 0;
        int nPower = 0;
        int nSumPower = 0;


        _MONSTERDATA_ pMonsterData = null;

        if (m_PowerCost != null)
        {
            for (int j = 0; j < pointdata.uBoss.Length; j++)
            {
                pMonsterData = null;
                pMonsterData = _GAMEDATA_<uint, _MONSTERDATA_>.GetData(pointdata.uBoss[j]);
                if (pMonsterData == null)
                {
                    continue;
                }
                nPower = (int)(pMonsterData.Attr.nMaxHP / 10 + pMonsterData.Attr.nATK / 5 + pMonsterData.Attr.nDEF / 3) * 10;
                nSumPower += nPower;
                nCount++;
            }

            for (int j = 0; j < pointdata.uChief.Length; j++)
            {
                pMonsterData = null;
                pMonsterData = _GAMEDATA_<uint, _MONSTERDATA_>.GetData(pointdata.uChief[j]);
                if (pMonsterData == null)
                {
                    continue;
                }
                nPower = (int)(pMonsterData.Attr.nMaxHP / 10 + pMonsterData.Attr.nATK / 5 + pMonsterData.Attr.nDEF / 3) * 10;
                nSumPower += nPower;
                nCount++;
            }

            for (int m = 0; m < pointdata.uMonster.Length; m++)
            {
                pMonsterData = null;
                pMonsterData = _GAMEDATA_<uint, _MONSTERDATA_>.GetData(pointdata.uMonster[m]);
                if (pMonsterData == null)
                {
                    continue;
                }
                nPower = (int)(pMonsterData.Attr.nMaxHP / 10 + pMonsterData.Attr.nATK / 5 + pMonsterData.Attr.nDEF / 3) * 10;
                nSumPower += nPower;
                nCount++;
            }

            // Example: a boss of 1300 plus monsters of 400 and 600 gives (1300 + 400 + 600) / 3 =
            // 766 after integer division.
            nSumPower = nCount > 0 ? nSumPower / nCount : 0;

            m_PowerCost.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(269).pString, nSumPower);
        }
    }

    /// <summary>
    /// Frees the material copies made during graying. The atlas is static and is not released here.
    /// </summary>
    void OnDestroy()
    {
        foreach(Material pMat in m_Mats)
        {
            Destroy(pMat);
        }
    }

	/// <summary>
	/// Passes the stored point id to the click delegate if one is assigned. It does not check
	/// whether the button components are enabled.
	/// </summary>
	void OnClick()
	{
        if (m_ClickFunc != null)
        {
            m_ClickFunc(m_PointID);
        }
	}

    /// <summary>
    /// Recomputes the clear and quick-battle state and the daily limit for m_PointID. It does
    /// nothing if the point is unknown.
    /// </summary>
    public void RefreshClear()
    {
        _POINTDATA_ pData = _GAMEDATA_<uint, _POINTDATA_>.GetData(m_PointID);

        if(pData == null)
        {
            return;
        }

        if (m_ClearShow)
        {
            // For groups 10001 and above, m_Map stores a point id for the group. This point counts
            // as cleared once that id is at least this point's id.
            if (pData.uGroup >= 10001)
            {
                if (GData.PlayerParams.m_Map.ContainsKey(pData.uGroup))
                {
                    uint pID = GData.PlayerParams.m_Map[pData.uGroup];
                    m_Clear.SetActive(pID >= pData.id);
                    m_QuickBattle.SetActive(pID >= pData.id);
                }
                else
                {
                    m_Clear.SetActive(false);
                    m_QuickBattle.SetActive(false);
                }
            }
            else if (pData.uGroup >= 1001)
            {
                DB_POINT_RECORD pRecord = new DB_POINT_RECORD();
                if (GData.PlayerParams.m_PointRecords.TryGetValue(pData.id, out pRecord))
                {
                    m_Clear.SetActive(true);
                }
                else
                {
                    m_Clear.SetActive(false);
                }
                 
                             
            }
            else
            {
                // Lower groups compare against the point stored in m_Map under key 101.
                if (GData.PlayerParams.m_Map.ContainsKey(101))
                {
                    uint pID = GData.PlayerParams.m_Map[101];
                    _POINTDATA_ pData2 = _GAMEDATA_<uint, _POINTDATA_>.GetData(pID);
                    m_Clear.SetActive(pData2.id >= pData.id);
                    m_QuickBattle.SetActive(pData2.id >= pData.id);
                }
                else
                {
                    m_Clear.SetActive(false);
                    m_QuickBattle.SetActive(false);
                }
            }
        }
        else
        {
            m_Clear.SetActive(false);
            m_QuickBattle.SetActive(false);
        }

        


        m_Limit.gameObject.SetActive(pData.nDayClear > 0);
        int nPass = 0;
        // No positive daily count means unlimited. With no record, or a record from an earlier
        // server day, the full count is available.
        if (pData.nDayClear <= 0)
        {
            nPass = System.Int32.MaxValue;
        }
        else
        {
            DB_POINT_RECORD pRocord = new DB_POINT_RECORD();
            if (!GData.PlayerParams.m_PointRecords.TryGetValue(pData.id, out pRocord))
            {
                m_Limit.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(190).pString, pData.nDayClear);
                nPass = pData.nDayClear;
            }
            else
            {
                System.DateTime updateTime = new System.DateTime(pRocord.update_time);
                if (updateTime.Date != GData.ServerTime.Date)
                {
                    m_Limit.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(190).pString, pData.nDayClear);
                    nPass = pData.nDayClear;
                }
                else
                {
                    // Example: a daily count of 3 with 1 clear today leaves 2. With 4 clears today
                    // it clamps to 0, and the button is grayed below.
                    nPass = Mathf.Max(0, pData.nDayClear - pRocord.count);
                    m_Limit.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(190).pString, nPass);
                }
            }
        }

        if (nPass <= 0)
        {
            m_ButtonOffset.enabled = false;
            m_ButtonScale.enabled = false;
            m_ButtonSound.enabled = false;
            m_ButtonMessage.enabled = false;

            UISprite[] SpriteChilds = GetComponentsInChildren<UISprite>();
            foreach (UISprite pSprite in SpriteChilds)
            {
                pSprite.material = new Material(pSprite.material);
                pSprite.material.shader = Shader.Find("FY/GuiGray");
                m_Mats.Add(pSprite.material);
            }
        }
    }
}
