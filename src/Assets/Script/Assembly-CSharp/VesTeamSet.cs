/*
 * Fills a five-slot team panel and works out its total power cost. SetData reads four heroes from
 * the player's team slots, plus an optional mate hero, into the HeroSet views. It collects the
 * leader's and the mate's peculiarities, applies their stat bonuses and caches the label text.
 * SetPecuiliarity later pushes that cached text onto the labels and calls the reset callback.
 * GetHerosXID reads hero IDs back from the active views.
 */
using System.Collections.Generic;
using UnityEngine;
using FY;
using FY.GameData;
using System;

public class VesTeamSet : MonoBehaviour
{
	public UILabel m_Peculiarity;
	public UILabel m_PeculiarityExplain;
    public UILabel m_MatePeculiarity;
    public UILabel m_MatePeculiarityExplain;
	/// <summary>
	/// Slots 0 to 3 hold the chosen team and slot 4 holds the mate hero; m_WorldBossSkillTip uses
	/// the same indexes.
	/// </summary>
	public HeroSet[] m_Heros = new HeroSet[5];
    public bool IsWorldBoss;
    public GameObject[] m_WorldBossSkillTip = new GameObject[5];
	public Reset m_ResetFunc;
    /// <summary>
    /// Rebuilt from zero by each SetData as the sum of GetPowerCost over every shown hero,
    /// including stat bonuses.
    /// </summary>
    public int m_TotalPowerCost;
    /// <summary>
    /// Set true whenever a same-element stat bonus reaches a hero; SetData never sets it back to
    /// false.
    /// </summary>
    public bool m_bAddPower;
	string m_PeculiarityString = string.Empty;
	string m_PeculiarityExplainString = string.Empty;
    string m_MatePeculiarityString = string.Empty;
    string m_MatePeculiarityExplainString = string.Empty;

	public delegate void Reset();

	public void SetData(int TeamNumber, TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA MateHero, bool IsFriend)
	{
        m_TotalPowerCost = 0;
		m_PeculiarityString = string.Empty;
		m_PeculiarityExplainString = string.Empty;
        List<TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA> HeroDatas = new List<TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA>();
		List<_PECULIARITYDATA_> TmepPecuiliaritys = new List<_PECULIARITYDATA_>();
		for (int i = 0; i < 4; i++)
		{
			TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA TmepData = new TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA();

			// Team slots are stored four per team, so TeamNumber 2 reads m_Team[8] to m_Team[11];
			// a slot whose ID is not in the hero table is hidden.
			if (GData.PlayerParams.m_Heros.TryGetValue(GData.PlayerParams.m_Team[TeamNumber * 4 + i], out TmepData))
			{
				m_Heros[i].gameObject.SetActive(true);
				m_Heros[i].SetData(TmepData);
				// Only the peculiarity of slot 0 counts as the team's; those of slots 1 to 3 are
				// ignored.
				if (i == 0 && (TmepData.PeculiarityData != null))
				{
					m_PeculiarityString = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(490).pString, TmepData.PeculiarityData.pName);
					m_PeculiarityExplainString = TmepData.PeculiarityData.pCommon;
					TmepPecuiliaritys.Add(TmepData.PeculiarityData);
				}
				// The tip shows only in world boss mode and only for magic groups 361 or 371.
				m_WorldBossSkillTip[i].SetActive(((TmepData.MagicData != null) && (TmepData.MagicData.uGroup == 361 || TmepData.MagicData.uGroup == 371) && IsWorldBoss));
				HeroDatas.Add(TmepData);
			}
			else
			{
				m_Heros[i].gameObject.SetActive(false);
			}
		}

		if (MateHero != null)
		{
			m_Heros[4].gameObject.SetActive(true);
			m_Heros[4].SetData(MateHero);
			// The mate's peculiarity is applied only when IsFriend; otherwise string 167 is shown
			// as the explanation and no bonus is added.
			if (MateHero.PeculiarityData != null && IsFriend)
			{
		        m_MatePeculiarityString = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(173).pString, MateHero.PeculiarityData.pName);
		        m_MatePeculiarityExplainString = MateHero.PeculiarityData.pCommon;
				TmepPecuiliaritys.Add(MateHero.PeculiarityData);
			}
	        else
	        {
	            m_MatePeculiarityString = string.Empty;
	            m_MatePeculiarityExplainString = _GAMEDATA_<uint, _STRINGDATA_>.GetData(167).pString;
	        }
            m_WorldBossSkillTip[4].SetActive((MateHero.MagicData != null) && (MateHero.MagicData.uGroup == 361 || MateHero.MagicData.uGroup == 371) && IsWorldBoss);
			HeroDatas.Add(MateHero);
		}
		else
		{
			m_Heros[4].gameObject.SetActive(false);  
			m_MatePeculiarityString = string.Empty;
			m_MatePeculiarityExplainString = string.Empty;
		}
		// Rules are checked in order, and a failed condition only blocks the rules after it;
		// bonuses already added by earlier rules stay.
		bool IsTakeEffect = true;// 判断生效状态
		int[] HPPlus = new int[HeroDatas.Count];//额外加成的数据
		int[] ATKPlus = new int[HeroDatas.Count];
		int[] ResumePlus = new int[HeroDatas.Count];
		for (int s = 0; s < HeroDatas.Count; ++s)
		{
			HPPlus[s] = 0;
			ATKPlus[s] = 0;
			ResumePlus[s] = 0;
		}
		foreach (var Peculiaritys in TmepPecuiliaritys)
		{
			IsTakeEffect = true;
			// Row j of nParam holds the three parameters for rule j.
			for (int j = 0; j < Peculiaritys.cRule.Length; j++)
			{
				if (!IsTakeEffect)
					continue;
				switch (Peculiaritys.cRule[j])
				{
					case _PECULIARITYDATA_.Rule.STATS_PLUS_SAMEELEMENT:
						for (int i = 0; i < HeroDatas.Count; ++i)
						{
							if (Peculiaritys.cType != _PECULIARITYDATA_.Type.None && Peculiaritys.cType != HeroDatas[i].type)
								continue;
							if (Peculiaritys.cElement != _PECULIARITYDATA_.Element.None && Peculiaritys.cElement != HeroDatas[i].element)
								continue;
							// Parameters are percentages of the base stat, with 100 meaning no
							// change: 120 on a max HP of 1000 adds 1000*20/100 = 200, and 80 takes
							// 200 away. A value of 0 skips that stat, and the integer division
							// truncates.
							if (Peculiaritys.nParam[j, 0] > 0)
                            {
								HPPlus[i] += ((int)HeroDatas[i].Attr.nMaxHP) * (Peculiaritys.nParam[j, 0] - 100)/100;
                            }
							if (Peculiaritys.nParam[j, 1] > 0)
                            {
								ATKPlus[i] += ((int)HeroDatas[i].Attr.nATK) * ( Peculiaritys.nParam[j, 1] - 100) / 100;
                            }
							if (Peculiaritys.nParam[j, 2] > 0)
                            {
								ResumePlus[i] += ((int)HeroDatas[i].Attr.nResume) * (Peculiaritys.nParam[j, 2] - 100) / 100;
                            }
                            m_bAddPower = true;
						}
						break;

					case _PECULIARITYDATA_.Rule.ALL_TOGETHER_ELEMENT:
						// Builds the set of distinct elements in the team; each nonzero parameter
						// must be present, so parameters {1,3,0} need elements 1 and 3 somewhere
						// in the team.
						HashSet<int> TmpHash2 = new HashSet<int>();
						for (int i = 0; i < HeroDatas.Count; ++i)
						{
							if (HeroDatas[i] == null)
								continue;
							TmpHash2.Add((int)HeroDatas[i].element);
						}
						if (Peculiaritys.nParam[j, 0] != 0 && 
							(!TmpHash2.Contains(Peculiaritys.nParam[j, 0])))
						{
							IsTakeEffect = false;
						}
						if (Peculiaritys.nParam[j, 1] != 0 &&
							(!TmpHash2.Contains(Peculiaritys.nParam[j, 1])))
						{
							IsTakeEffect = false;
						}
						if (Peculiaritys.nParam[j, 2] != 0 &&
							(!TmpHash2.Contains(Peculiaritys.nParam[j, 2])))
						{
							IsTakeEffect = false;
						}
						break;
					case _PECULIARITYDATA_.Rule.ALL_TOGETHER_TYPE:
						// Same check as the element rule, but against hero types.
						HashSet<int> TmpHash = new HashSet<int>();
						for (int i = 0; i < HeroDatas.Count; ++i)
						{
							if (HeroDatas[i] == null)
								continue;
							TmpHash.Add((int)HeroDatas[i].type);
						}
						if (Peculiaritys.nParam[j, 0] != 0 &&
							(!TmpHash.Contains(Peculiaritys.nParam[j, 0])))
						{
							IsTakeEffect = false;
						}
						if (Peculiaritys.nParam[j, 1] != 0 &&
							(!TmpHash.Contains(Peculiaritys.nParam[j, 1])))
						{
							IsTakeEffect = false;
						}
						if (Peculiaritys.nParam[j, 2] != 0 &&
							(!TmpHash.Contains(Peculiaritys.nParam[j, 2])))
						{
							IsTakeEffect = false;
						}
						break;
					// An unknown rule counts as an unmet condition and blocks every later rule of
					// this peculiarity.
					default:
						IsTakeEffect = false;
						break;
				}
			}
		}
		// The bonus arrays share index order with HeroDatas, so index i always refers to the same
		// hero.
		for (int i = 0; i < HeroDatas.Count; ++i)
		{
			m_TotalPowerCost += HeroDatas[i].GetPowerCost((int)HeroDatas[i].Attr.nMaxHP + HPPlus[i], (int)HeroDatas[i].Attr.nATK + ATKPlus[i], (int)HeroDatas[i].Attr.nResume + ResumePlus[i]);
		}
	}

	public void SetPecuiliarity()
    {
		if (m_Peculiarity != null)
			m_Peculiarity.text = m_PeculiarityString;
		if (m_PeculiarityExplain != null)
			m_PeculiarityExplain.text = m_PeculiarityExplainString;
        if (m_MatePeculiarity != null)
            m_MatePeculiarity.text = m_MatePeculiarityString;
        if (m_MatePeculiarityExplain != null)
            m_MatePeculiarityExplain.text = m_MatePeculiarityExplainString;
		// The callback runs only after all four labels have been updated.
		if (m_ResetFunc != null)
			m_ResetFunc();
	}

	public List<uint> GetHerosXID()
    {
		List<uint> HeroXIDs = new List<uint>();
		foreach (var hero in m_Heros)
		{
			// Hidden slots and slots with no hero data are skipped.
			if (hero != null && hero.gameObject.activeSelf && hero.m_HeroData != null)
			{
				// The check uses uniqID, but heroID is what gets returned; heroes whose uniqID is
				// not in the player's hero table are left out.
				if (GData.PlayerParams.m_Heros.ContainsKey(hero.m_HeroData.uniqID))
					HeroXIDs.Add(hero.m_HeroData.heroID);
			}
		}
		return HeroXIDs;
	}
}
