/*
 * Fills a four-slot team panel from the player's hero records and turns touches on its slots into
 * selection, long-press, drag and relation callbacks. Either SetData overload looks up each slot's
 * hero in GData.PlayerParams.m_Heros and shows or hides the slot. It then writes the cost total
 * against the cost limit, the summed max HP and resume, the attack summed per element, and the
 * first slot's leader skill. The leader skill's rules are walked in order to work out a team power
 * that may include per-hero stat boosts, and the power label is tinted when a boost applied. The
 * click, press, release and drag handlers share m_IsDetail and m_DetailLock with a long-press
 * coroutine, so a press held for m_PressWait seconds puts the panel into a detail state that none
 * of these handlers clear.
 */
using System.Collections.Generic;
using System.Linq;
using TELRELIN;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using UnityEngine;

/// <summary>
/// Slot arrays are indexed 0 to 3 and both SetData overloads loop a fixed four times, so m_Heros,
/// m_HerosBG and m_HeroCosts each need four assigned elements.
/// </summary>
public class TeamSet : MonoBehaviour
{
    public UILabel m_TeamNumber;    //队伍第几队
    public UILabel m_TotalCost;    //人员总费
	public UILabel m_HP;           //队伍总体力
	public UILabel m_Resume;       //队伍总回复力
	public UILabel m_ATK01;        //水队伍人员攻击力
	public UILabel m_ATK02;        //火队伍人员攻击力
	public UILabel m_ATK03;        //木队伍人员攻击力
	public UILabel m_ATK04;        //暗队伍人员攻击力
	public UILabel m_ATK05;        //光队伍人员攻击力
	public UILabel m_ATK06;        //心队伍人员攻击力
	public UILabel m_SkillName;    //队长技名字
	public UILabel m_SkillExplain;   //队长技说明
	public UILabel m_HPTitle;      //体力文字
	public UILabel m_ResumeTitle;  //回复力文字
	public UILabel m_ATKTitle01;   //水攻击文字
	public UILabel m_ATKTitle02;   //火攻击文字
	public UILabel m_ATKTitle03;   //木攻击文字
	public UILabel m_ATKTitle04;   //暗攻击文字
	public UILabel m_ATKTitle05;   //光攻击文字
	public UILabel m_ATKTitle06;   //心攻击文字
    /// <summary>
    /// Per-slot cost labels. A slot with no record, or with no HeroData, shows a cost of 0 and is
    /// not hidden here.
    /// </summary>
    public UILabel[] m_HeroCosts = new UILabel[4];

    /// <summary>
    /// Foreground slot views that SetData fills and shows or hides. Slot 0 is the leader, and its
    /// PeculiarityData drives the leader skill.
    /// </summary>
    public HeroSet[] m_Heros = new HeroSet[4];
    /// <summary>
    /// Background slot views. SetData points each one's m_DragFunc at OnDrag, and a long press
    /// disables the matching one's m_EventBox.
    /// </summary>
    public HeroSet[] m_HerosBG = new HeroSet[4];

    /// <summary>
    /// Recomputed from zero on each SetData call and written into m_PowerCost.
    /// </summary>
    public int m_nNowPower;     //当前队伍消耗战斗力
    public UILabel m_PowerCost;

    /// <summary>
    /// Hero ids from the last SetData(long[]) call. It starts empty, so RelationClick hands
    /// m_RelationFunc2 an empty list until that overload runs.
    /// </summary>
    private List<long> m_TeamIDs = new List<long>();

    /// <summary>
    /// Zero-based team index set by SetData(int). RelationClick and the click handlers pass it on.
    /// </summary>
    public int m_Team;
    /// <summary>
    /// Sum of Cost over the slots whose record has HeroData, shown against
    /// GData.PlayerParams.CostLimit().
    /// </summary>
    public uint m_NowCost;
    public HeroOrganizeControl m_HeroOrganizeControl;
    public PVPDefControl m_PVPDefControl;       //防御布置控制

    #region 编组和挑战前教练室的拖拽函数
    /// <summary>
    /// Callbacks the owning screen assigns. Each one is checked for null before use, so an
    /// unassigned callback just turns off that reaction.
    /// </summary>
    public delegate void ReleaseEvent();
    public ReleaseEvent m_ReleaseEventFunc;
    /// <summary>
    /// Called when a long press completes, with the slot's hero data and this panel.
    /// </summary>
    public delegate void Press(DB_HERO_DATA Hero, TeamSet NowTeam);
    public Press m_PressFunc;
    public delegate void Drag(Vector2 Delta);
    public Drag m_DragFunc;
    /// <summary>
    /// Receives the heroID values of the team's slots that have a record. m_RelationFunc reads them
    /// through m_Team and m_RelationFunc2 through m_TeamIDs.
    /// </summary>
    public delegate void Relation(List<uint> Heros);
    public Relation m_RelationFunc;
    public Relation m_RelationFunc2;
	#endregion

    #region 长按功能
    /// <summary>
    /// Set once a long press has fired. While it is true, clicks, release and drag are ignored.
    /// </summary>
    [HideInInspector]
    public bool m_IsDetail = false;         //是否是详细面板
    /// <summary>
    /// Set when a press coroutine starts timing, which keeps a second press from starting another
    /// timer.
    /// </summary>
    [HideInInspector]
    public bool m_DetailLock = false;       //长按锁死
    /// <summary>
    /// Hold time in seconds, measured with Time.realtimeSinceStartup so that a changed
    /// Time.timeScale does not stretch it.
    /// </summary>
    [HideInInspector]
    public float m_PressWait = 0.5f;
    #endregion

    #region 编组和教练室的基础逻辑
    /// <summary>
    /// Builds the panel for stored team Team. Slot i reads its hero id from
    /// GData.PlayerParams.m_Team[M2C_Team.IndexOf(Team, i + 1)], so IndexOf gets one-based slots.
    /// In this overload the leader skill only produces stat bonuses, and power is computed once at
    /// the end from base stats plus those bonuses.
    /// </summary>
    public void SetData(int Team)
    {
       m_Team = Team;
       // Fills string 493 with the one-based team number and the constant 6; team 0 shows as 1.
       this.m_TeamNumber.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(493).pString,
            Team + 1, 6);

        long nTotalMaxHp = 0;
        long nTotalResumeAttr = 0;
        long nTotalAttackWater = 0;
        long nTotalAttackFire = 0;
        long nTotalAttackTree = 0;
        long nTotalAttackDark = 0;
        long nTotalAttackLight = 0;
        long nTotalAttackHeart = 0;
        // Totals are reset first, so calling SetData again for another team does not add onto the
        // previous team's figures.
        m_NowCost = 0;
        m_nNowPower = 0;

        DB_HERO_DATA heroDB = null;
        for (int i = 0; i < 4; ++i)
        {
            // If no hero is stored under that id, the slot is hidden and shows cost 0.
            if (GData.PlayerParams.m_Heros.TryGetValue(GData.PlayerParams.m_Team[M2C_Team.IndexOf(Team, i + 1)], out heroDB))
            {
                m_Heros[i].gameObject.SetActive(true);

                m_Heros[i].SetData(heroDB);

                // A record without HeroData still shows its slot but adds nothing to cost, HP,
                // resume or attack.
                if (heroDB.HeroData != null)
                {
                    this.m_HeroCosts[i].gameObject.SetActive(true);
                    this.m_HeroCosts[i].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1032).pString + ":" + heroDB.Cost.ToString();

                    nTotalMaxHp += heroDB.Attr.nMaxHP;
                    nTotalResumeAttr += heroDB.Attr.nResume;
                    m_NowCost += heroDB.Cost;

                    // Heart and any element value not listed here both land in the heart attack
                    // total.
                    switch (heroDB.element)
                    {
                        case (int)_HERODATA_.Element.eElement_Water:
                            nTotalAttackWater += heroDB.Attr.nATK;
                            break;
                        case (int)_HERODATA_.Element.eElement_Fire:
                           nTotalAttackFire += heroDB.Attr.nATK;
                            break;
                        case (int)_HERODATA_.Element.eElement_Tree:
                            nTotalAttackTree += heroDB.Attr.nATK;
                            break;
                        case (int)_HERODATA_.Element.eElement_Dark:
                            nTotalAttackDark += heroDB.Attr.nATK;
                            break;
                        case (int)_HERODATA_.Element.eElement_Light:
                            nTotalAttackLight += heroDB.Attr.nATK;
                            break;
                        case (int)_HERODATA_.Element.eElement_Heart:
                        default:
                            nTotalAttackHeart += heroDB.Attr.nATK;
                            break;
                    }
                }
                else
                {
                    this.m_HeroCosts[i].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1032).pString + ":" + 0.ToString();
                }
            }
            else
            {
                this.m_HeroCosts[i].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1032).pString + ":" + 0.ToString();
                m_Heros[i].gameObject.SetActive(false);
            }
        }
        // Cost is shown against the limit from PlayerParams; nothing here stops the total from
        // going over it.
        m_TotalCost.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(495).pString, m_NowCost, GData.PlayerParams.CostLimit());
        m_HPTitle.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(484).pString + ":";
        m_ResumeTitle.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(486).pString + ":";
        // All six attack titles use the same string 485; the element is told apart only by which
        // label holds it.
        m_ATKTitle01.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(485).pString + ":";
        m_ATKTitle02.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(485).pString + ":";
        m_ATKTitle03.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(485).pString + ":";
        m_ATKTitle04.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(485).pString + ":";
        m_ATKTitle05.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(485).pString + ":";
        m_ATKTitle06.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(485).pString + ":";
        m_HP.text = nTotalMaxHp.ToString();
        m_Resume.text = nTotalResumeAttr.ToString();
        m_ATK01.text = nTotalAttackWater.ToString();              //“水”人员攻击力总和
        m_ATK02.text = nTotalAttackFire.ToString();               //“火”人员攻击力总和
        m_ATK03.text = nTotalAttackTree.ToString();               //“木”人员攻击力总和
        m_ATK04.text = nTotalAttackDark.ToString();               //“暗”人员攻击力总和
        m_ATK05.text = nTotalAttackLight.ToString();              //“光”人员攻击力总和
        m_ATK06.text = nTotalAttackHeart.ToString();              //“心”人员攻击力总和

        // Per-slot bonuses indexed like m_Heros. Entries stay 0 for slots no rule touches, so
        // adding them below leaves those slots at base stats.
        int[] nPowerPlus = new int[m_Heros.Length];         //所有人的战斗力加成
        int[] nAtkPlus = new int[m_Heros.Length];         //所有人的攻击力加成
        int[] nResumePlus = new int[m_Heros.Length];          //所有人的回复力加成

        bool isChange = false;              //战斗力是否改变
        #region 隊長技部分
        // The leader skill applies only when slot 0 is shown and its hero has PeculiarityData;
        // otherwise both skill labels are hidden.
        if (m_Heros[0].gameObject.activeSelf && m_Heros[0].m_HeroData.PeculiarityData != null)          //增加队长技
        {
            this.m_SkillName.gameObject.SetActive(true);
            this.m_SkillExplain.gameObject.SetActive(true);
            this.m_SkillName.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(490).pString, m_Heros[0].m_HeroData.PeculiarityData.pName);
            this.m_SkillExplain.text = m_Heros[0].m_HeroData.PeculiarityData.pCommon;

            int nPowerChange = 0;
            int BuffHP = 0;
            int BuffWater = 0;
            int BuffResume = 0;

            // c turns false at the first failed condition rule or unknown rule, and later rules
            // are then skipped. Bonuses written by earlier rules stay, so a condition only gates
            // the rules listed after it.
            bool c = true;
            var pcy = m_Heros[0].m_HeroData.PeculiarityData;
            // Rules run in cRule order, and rule i reads its three parameters from row i of
            // nParam.
            for (int i = 0; i < pcy.cRule.Length; ++i)
            {
                if (!c)                         //一个英雄开启失败，其他的都失败
                    continue;

                switch (pcy.cRule[i])
                {
                    case _PECULIARITYDATA_.Rule.eRule_DetermineSoul:                  //队伍成员 提升数值
                        {
                            // Scans every slot with hero data. A cType or cElement of 0 means no
                            // filter; otherwise the hero must match it to get the bonus.
                            for (int j = 0; j < m_Heros.Length; ++j)
                            {
                                nPowerChange = 0;
                                if (m_Heros[j].m_HeroData != null)
                                {
                                    nPowerChange = m_Heros[j].m_HeroData.GetPowerCost();
                                    if (pcy.cType != 0 && pcy.cType != m_Heros[j].m_HeroData.type)
                                        continue;

                                    if (pcy.cElement != 0 && pcy.cElement != m_Heros[j].m_HeroData.element)
                                        continue;

                                    BuffHP = (int)m_Heros[j].m_HeroData.Attr.nMaxHP;
                                    BuffWater = (int)m_Heros[j].m_HeroData.Attr.nATK;
                                    BuffResume = (int)m_Heros[j].m_HeroData.Attr.nResume;

                                    // Each parameter is a percentage of the base stat, and only
                                    // positive values count. The stored bonus is the part above
                                    // 100%: with nParam 150 and max HP 1000, nPowerPlus gets 1000
                                    // * 50 / 100 = 500. Division truncates, and values below 100
                                    // give a negative bonus.
                                    if (pcy.nParam[i, 0] > 0)     //HP加成
                                    {
                                        // Assigned rather than added, so when two stat rules match
                                        // the same slot the later rule's value replaces the
                                        // earlier one.
                                        nPowerPlus[j] = BuffHP * (pcy.nParam[i, 0] - 100) / 100;
                                    }
                                    if (pcy.nParam[i, 1] > 0)     //攻击加成
                                    {
                                        nAtkPlus[j] = BuffWater * (pcy.nParam[i, 1] - 100) / 100;
                                    }
                                    if (pcy.nParam[i, 2] > 0)     //回复加成
                                    {
                                        nResumePlus[j] = BuffResume * (pcy.nParam[i, 2] - 100) / 100;
                                    }
                                    // Marks that at least one hero matched, which later tints the
                                    // power label.
                                    isChange = true;
                                }
                            }
                            break;
                        }
                    // Condition rule: every non-zero parameter must equal the element of some
                    // slot's hero. For example, params 1, 0, 0 pass when any hero has element 1,
                    // and params 1, 2, 0 fail unless elements 1 and 2 are both present.
                    case _PECULIARITYDATA_.Rule.eRule_ParamElement:
                        // Built fresh for each rule from every slot whose m_HeroData is set.
                        // Duplicates collapse, so two heroes of one element count once.
                        HashSet<int> ph = new HashSet<int>();
                        for (int j = 0; j < m_Heros.Length; ++j)
                        {
                            if (m_Heros[j].m_HeroData != null)
                            {
                                ph.Add((int)m_Heros[j].m_HeroData.element);
                            }
                        }

                        // A zero parameter sets no requirement. A missing value clears c, and
                        // continue ends this rule just as break would.
                        if (pcy.nParam[i, 0] != 0 &&
                             !ph.Contains(pcy.nParam[i, 0]))
                        {
                            c = false;
                            continue;
                        }

                        if (pcy.nParam[i, 1] != 0 &&
                             !ph.Contains(pcy.nParam[i, 1]))
                        {
                            c = false;
                            continue;
                        }

                        if (pcy.nParam[i, 2] != 0 &&
                             !ph.Contains(pcy.nParam[i, 2]))
                        {
                            c = false;
                            continue;
                        }
                        break;
                    // Same check as the element rule, but against each hero's type.
                    case _PECULIARITYDATA_.Rule.eRule_ParamType:

                        HashSet<int> pht = new HashSet<int>();
                        for (int j = 0; j < m_Heros.Length; ++j)
                        {
                            if (m_Heros[j].m_HeroData != null)
                            {
                                pht.Add((int)m_Heros[j].m_HeroData.type);
                            }
                        }

                        if (pcy.nParam[i, 0] != 0 &&
                             !pht.Contains(pcy.nParam[i, 0]))
                        {
                            c = false;
                            continue;
                        }

                        if (pcy.nParam[i, 1] != 0 &&
                             !pht.Contains(pcy.nParam[i, 1]))
                        {
                            c = false;
                            continue;
                        }

                        if (pcy.nParam[i, 2] != 0 &&
                             !pht.Contains(pcy.nParam[i, 2]))
                        {
                            c = false;
                            continue;
                        }
                        break;
                    // Any other rule code counts as failed and stops every later rule.
                    default:
                        c = false;
                        break;
                }
            }
        }
        else
        {
            // No usable leader skill: both skill labels are hidden and no bonus array is filled.
            this.m_SkillName.gameObject.SetActive(false);
            this.m_SkillExplain.gameObject.SetActive(false);       //不增加队长技

            for (int i = 0; i < m_Heros.Length; ++i)      //战斗力
            {
                if (m_Heros[i].gameObject.activeInHierarchy)
                {
                    if (m_Heros[i].m_HeroData != null)
                        m_nNowPower += m_Heros[i].m_HeroData.GetPowerCost();
                }
            }
            m_PowerCost.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(268).pString, m_nNowPower);
        }
        #endregion

        //战斗力
        m_nNowPower = 0;
        // Every shown slot is priced with GetPowerCost on its base HP, attack and resume, each
        // raised by its bonus. For example, HP 1000 with a 500 bonus is priced as 1500.
        for (int i = 0; i < m_Heros.Length; ++i)
        {
            if (m_Heros[i].gameObject.activeSelf)
            {
                m_nNowPower += m_Heros[i].m_HeroData.GetPowerCost((int)m_Heros[i].m_HeroData.Attr.nMaxHP + nPowerPlus[i],
                    (int)m_Heros[i].m_HeroData.Attr.nATK + nAtkPlus[i],
                    (int)m_Heros[i].m_HeroData.Attr.nResume + nResumePlus[i]);
            }
        }
        // When a stat rule matched, the text is wrapped in an NGUI colour tag closed by [-], so a
        // boosted total stands out.
        if (isChange)
        {
            m_PowerCost.text = "[ff7d00]" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(268).pString, m_nNowPower) + "[-]";
        }
        else
        {
            m_PowerCost.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(268).pString, m_nNowPower);
        }

        // Plain assignment replaces any drag handler the background slot had, so its drags reach
        // this panel's OnDrag and, from there, m_DragFunc.
        foreach (HeroSet hero in m_HerosBG)
        {
            hero.m_DragFunc = OnDrag;
        }
    }

    /// <summary>
    /// Builds the panel from explicit hero ids instead of a stored team; TeamIDs needs at least
    /// four entries, since indexes 0 to 3 are read. Unlike SetData(int), power is summed while the
    /// stat rule runs, and matched heroes are priced on whole scaled stats rather than base plus a
    /// bonus.
    /// </summary>
    public void SetData(long[] TeamIDs)
    {
        // Kept as a list for RelationClick's m_RelationFunc2; m_Team is left unchanged.
        m_TeamIDs = TeamIDs.ToList();

        long nTotalMaxHp = 0;
        long nTotalResumeAttr = 0;
        long nTotalAttackWater = 0;
        long nTotalAttackFire = 0;
        long nTotalAttackTree = 0;
        long nTotalAttackDark = 0;
        long nTotalAttackLight = 0;
        long nTotalAttackHeart = 0;
        m_NowCost = 0;
        m_nNowPower = 0;
        // Records whether a stat rule has already added every slot's power, so the base-power sum
        // after the rule loop is skipped.
        bool bPowerAdded = false;
        DB_HERO_DATA heroDB = null;
        for (int i = 0; i < 4; ++i)
        {
            // An id not found in m_Heros hides the slot, the same as in SetData(int).
            if (GData.PlayerParams.m_Heros.TryGetValue(TeamIDs[i], out heroDB))
            {
                m_Heros[i].gameObject.SetActive(true);

                m_Heros[i].SetData(heroDB);

                if (heroDB.HeroData != null)
                {
                    this.m_HeroCosts[i].gameObject.SetActive(true);
                    this.m_HeroCosts[i].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1032).pString + ":" + heroDB.Cost.ToString();

                    nTotalMaxHp += heroDB.Attr.nMaxHP;
                    nTotalResumeAttr += heroDB.Attr.nResume;
                    m_NowCost += heroDB.Cost;

                    switch (heroDB.element)
                    {
                        case (int)_HERODATA_.Element.eElement_Water:
                            nTotalAttackWater += heroDB.Attr.nATK;
                            break;
                        case (int)_HERODATA_.Element.eElement_Fire:
                            nTotalAttackFire += heroDB.Attr.nATK;
                            break;
                        case (int)_HERODATA_.Element.eElement_Tree:
                            nTotalAttackTree += heroDB.Attr.nATK;
                            break;
                        case (int)_HERODATA_.Element.eElement_Dark:
                            nTotalAttackDark += heroDB.Attr.nATK;
                            break;
                        case (int)_HERODATA_.Element.eElement_Light:
                            nTotalAttackLight += heroDB.Attr.nATK;
                            break;
                        case (int)_HERODATA_.Element.eElement_Heart:
                        default:
                            nTotalAttackHeart += heroDB.Attr.nATK;
                            break;
                    }
                }
                else
                {
                    this.m_HeroCosts[i].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1032).pString + ":" + 0.ToString();
                }
            }
            else
            {
                this.m_HeroCosts[i].text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(1032).pString + ":" + 0.ToString();
                m_Heros[i].gameObject.SetActive(false);
            }
        }

		m_TotalCost.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(495).pString,m_NowCost,GData.PlayerParams.CostLimit());
		m_HPTitle.text =  _GAMEDATA_<uint, _STRINGDATA_>.GetData(484).pString + ":";
        m_ResumeTitle.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(486).pString + ":";
        m_ATKTitle01.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(485).pString + ":";
        m_ATKTitle02.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(485).pString + ":";
        m_ATKTitle03.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(485).pString + ":";
        m_ATKTitle04.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(485).pString + ":";
        m_ATKTitle05.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(485).pString + ":";
        m_ATKTitle06.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(485).pString + ":";
        m_HP.text = nTotalMaxHp.ToString();
		m_Resume.text = nTotalResumeAttr.ToString();
		m_ATK01.text = nTotalAttackWater.ToString (); 			//“水”人员攻击力总和
		m_ATK02.text = nTotalAttackFire.ToString(); 			//“火”人员攻击力总和
		m_ATK03.text = nTotalAttackTree.ToString(); 			//“木”人员攻击力总和
		m_ATK04.text = nTotalAttackDark.ToString();			    //“暗”人员攻击力总和
		m_ATK05.text = nTotalAttackLight.ToString(); 			//“光”人员攻击力总和
		m_ATK06.text = nTotalAttackHeart.ToString(); 			//“心”人员攻击力总和

        bool isChange = false;              //战斗力是否改变
        #region 隊長技部分
        // Same leader conditions as the other overload: slot 0 must be shown and its record must
        // carry PeculiarityData.
        if (m_Heros[0].gameObject.activeSelf && m_Heros[0].m_HeroData.PeculiarityData != null)          //增加队长技
        {
            this.m_SkillName.gameObject.SetActive(true);
            this.m_SkillExplain.gameObject.SetActive(true);
            this.m_SkillName.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(490).pString, m_Heros[0].m_HeroData.PeculiarityData.pName);
            this.m_SkillExplain.text = m_Heros[0].m_HeroData.PeculiarityData.pCommon;

            int nPowerChange = 0;
            int BuffHP = 0;
            int BuffWater = 0;
            int BuffResume = 0;

            bool c = true;
            var pcy = m_Heros[0].m_HeroData.PeculiarityData;
            for (int i = 0; i < pcy.cRule.Length; ++i)
            {
                if (!c)                         //一个英雄开启失败，其他的都失败
                    continue;

                switch (pcy.cRule[i])
                {
                    // Adds each slot's power straight into m_nNowPower. Heroes the filters reject
                    // add their base GetPowerCost, matched heroes add the cost of their scaled
                    // stats, and slots without hero data add 0.
                    case _PECULIARITYDATA_.Rule.eRule_DetermineSoul:                  //队伍成员 提升数值
                        {
                            for (int j = 0; j < m_Heros.Length; ++j)
                            {
                                nPowerChange = 0;
                                if (m_Heros[j].m_HeroData != null)
                                {

                                    nPowerChange = m_Heros[j].m_HeroData.GetPowerCost();
                                    if (pcy.cType != 0 && pcy.cType != m_Heros[j].m_HeroData.type)
                                        { m_nNowPower += nPowerChange; continue; }

                                    if (pcy.cElement != 0 && pcy.cElement != m_Heros[j].m_HeroData.element)
                                        { m_nNowPower += nPowerChange; continue; }

                                    BuffHP = (int)m_Heros[j].m_HeroData.Attr.nMaxHP;
                                    BuffWater = (int)m_Heros[j].m_HeroData.Attr.nATK;
                                    BuffResume = (int)m_Heros[j].m_HeroData.Attr.nResume;

                                    // Here the parameter scales the whole stat, not just the part
                                    // above 100. Max HP 1000 with parameter 150 becomes 1000 * 150
                                    // / 100 = 1500, and attack 333 with 150 becomes 49950 / 100 =
                                    // 499 after truncation. A zero or negative parameter leaves
                                    // the stat at base.
                                    if (pcy.nParam[i, 0] > 0)     //HP加成
                                    {
                                        BuffHP = BuffHP * pcy.nParam[i, 0] / 100;
                                    }
                                    if (pcy.nParam[i, 1] > 0)     //攻击加成
                                    {
                                        BuffWater = BuffWater * pcy.nParam[i, 1] / 100;
                                    }
                                    if (pcy.nParam[i, 2] > 0)     //回复加成
                                    {
                                        BuffResume = BuffResume * pcy.nParam[i, 2] / 100;
                                    }

                                    // Priced from the scaled stats, replacing the base cost taken
                                    // before the filters.
                                    nPowerChange = m_Heros[j].m_HeroData.GetPowerCost(BuffHP, BuffWater, BuffResume);
                                    isChange = true;
                                }

                                m_nNowPower += nPowerChange;
                            }
                            bPowerAdded = true;
                            break;
                        }
                    case _PECULIARITYDATA_.Rule.eRule_ParamElement:
                        HashSet<int> ph = new HashSet<int>();
                        for (int j = 0; j < m_Heros.Length; ++j)
                        {
                            if (m_Heros[j].m_HeroData != null)
                            {
                                ph.Add((int)m_Heros[j].m_HeroData.element);
                            }
                        }

                        if (pcy.nParam[i, 0] != 0 &&
                             !ph.Contains(pcy.nParam[i, 0]))
                        {
                            c = false;
                            continue;
                        }

                        if (pcy.nParam[i, 1] != 0 &&
                             !ph.Contains(pcy.nParam[i, 1]))
                        {
                            c = false;
                            continue;
                        }

                        if (pcy.nParam[i, 2] != 0 &&
                             !ph.Contains(pcy.nParam[i, 2]))
                        {
                            c = false;
                            continue;
                        }
                        break;
                    case _PECULIARITYDATA_.Rule.eRule_ParamType:

                        HashSet<int> pht = new HashSet<int>();
                        for (int j = 0; j < m_Heros.Length; ++j)
                        {
                            if (m_Heros[j].m_HeroData != null)
                            {
                                pht.Add((int)m_Heros[j].m_HeroData.type);
                            }
                        }

                        if (pcy.nParam[i, 0] != 0 &&
                             !pht.Contains(pcy.nParam[i, 0]))
                        {
                            c = false;
                            continue;
                        }

                        if (pcy.nParam[i, 1] != 0 &&
                             !pht.Contains(pcy.nParam[i, 1]))
                        {
                            c = false;
                            continue;
                        }

                        if (pcy.nParam[i, 2] != 0 &&
                             !pht.Contains(pcy.nParam[i, 2]))
                        {
                            c = false;
                            continue;
                        }
                        break;
                    default:
                        c = false;
                        break;
                }
            }
            // Reached when no stat rule ran, for example when a condition rule failed first or the
            // skill has only condition rules. Shown slots with data are then summed at base power.
            if (!bPowerAdded)
            {
                for (int j = 0; j < m_Heros.Length; ++j)
                {
                    if (m_Heros[j].gameObject.activeSelf && m_Heros[j].m_HeroData != null)
                        m_nNowPower += m_Heros[j].m_HeroData.GetPowerCost();
                }
            }
            // Tinted only when some hero actually got scaled stats; a skill whose conditions
            // passed but matched no hero keeps plain text.
            if (isChange)
            {
                m_PowerCost.text = "[ff7d00]" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(268).pString, m_nNowPower) + "[-]";
            }
            else
            {
                m_PowerCost.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(268).pString, m_nNowPower);
            }

        }
        else
        {

            this.m_SkillName.gameObject.SetActive(false);
            this.m_SkillExplain.gameObject.SetActive(false);       //不增加队长技
            
            // Without a leader skill, power is the plain sum of GetPowerCost over shown slots that
            // have hero data.
            for (int i = 0; i < m_Heros.Length; ++i)      //战斗力
            {
                if (m_Heros[i].gameObject.activeSelf && m_Heros[i].m_HeroData != null)
                    m_nNowPower += m_Heros[i].m_HeroData.GetPowerCost();
            }

            m_PowerCost.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(268).pString, m_nNowPower);

        }

        #endregion

        foreach (HeroSet hero in m_HerosBG)
        {
            hero.m_DragFunc = OnDrag;
        }
    }
    #endregion

    #region 功能函数
    /// <summary>
    /// A tap on slot 1 selects it in whichever controller is assigned, passing the one-based slot;
    /// if both controllers are set, both are called. A tap after a long press has fired is ignored,
    /// because m_IsDetail is still true.
    /// </summary>
    private void Hero1Click()
    {
        if (m_HeroOrganizeControl != null && !m_IsDetail)
        {
            // Stops a pending long-press coroutine so a quick tap does not also open the detail
            // view.
            StopAllCoroutines();
            m_HeroOrganizeControl.SelectHero(m_Team, 1);
            // m_IsDetail is already false here; clearing m_DetailLock lets the next press start
            // timing again.
            m_IsDetail = false;
            m_DetailLock = false;
        }

        if (m_PVPDefControl != null && !m_IsDetail)
        {
            StopAllCoroutines();
            m_PVPDefControl.SelectHero(1);
            m_IsDetail = false;
            m_DetailLock = false;
        }
    }
    /// <summary>
    /// Same as Hero1Click, for slot 2.
    /// </summary>
    private void Hero2Click()
    {
        if (m_HeroOrganizeControl != null && !m_IsDetail)
        {
            StopAllCoroutines();
            m_HeroOrganizeControl.SelectHero(m_Team, 2);
            m_IsDetail = false;
            m_DetailLock = false;
        }

        if (m_PVPDefControl != null && !m_IsDetail)
        {
            StopAllCoroutines();
            m_PVPDefControl.SelectHero(2);
            m_IsDetail = false;
            m_DetailLock = false;
        }
    }
    /// <summary>
    /// Same as Hero1Click, for slot 3.
    /// </summary>
    private void Hero3Click()
    {
        if (m_HeroOrganizeControl != null && !m_IsDetail)
        {
            StopAllCoroutines();
            m_HeroOrganizeControl.SelectHero(m_Team, 3);
            m_IsDetail = false;
            m_DetailLock = false;
        }

        if (m_PVPDefControl != null && !m_IsDetail)
        {
            StopAllCoroutines();
            m_PVPDefControl.SelectHero(3);
            m_IsDetail = false;
            m_DetailLock = false;
        }
    }
    /// <summary>
    /// Same as Hero1Click, for slot 4.
    /// </summary>
    private void Hero4Click()
    {
        if (m_HeroOrganizeControl != null && !m_IsDetail)
        {
            StopAllCoroutines();
            m_HeroOrganizeControl.SelectHero(m_Team, 4);
            m_IsDetail = false;
            m_DetailLock = false;
        }

        if (m_PVPDefControl != null && !m_IsDetail)
        {
            StopAllCoroutines();
            m_PVPDefControl.SelectHero(4);
            m_IsDetail = false;
            m_DetailLock = false;
        }
    }

    /// <summary>
    /// Long-press timer for slot 1, run as a coroutine. It acts only if m_PressFunc is set, no
    /// press is already timing, a controller is assigned and the slot is shown. It then waits
    /// m_PressWait seconds of real time a frame at a time, enters detail mode and calls
    /// m_PressFunc. With 0.5, the callback runs on the first frame at least half a second after the
    /// start, unless StopAllCoroutines cancels it first.
    /// </summary>
    private System.Collections.IEnumerator Hero1Press()
    {
        if (m_PressFunc != null && !m_DetailLock)
        {
            if ((m_HeroOrganizeControl != null || m_PVPDefControl != null) && m_Heros[0].gameObject.activeSelf)
            {
                // Taken before waiting, so a repeated press on any slot is refused while this one
                // is timing.
                m_DetailLock = true;
                float StartTime = Time.realtimeSinceStartup;
                while (Time.realtimeSinceStartup - StartTime < m_PressWait)
                {
                    yield return null;
                }
                m_IsDetail = true;
                // Disables the background slot's event box once the detail view opens, so that
                // slot stops taking input.
                m_HerosBG[0].m_EventBox.enabled = false;
                m_PressFunc(m_Heros[0].m_HeroData, this);
            }
        }
    }
    /// <summary>
    /// Same as Hero1Press, for slot 2, using m_Heros[1] and m_HerosBG[1].
    /// </summary>
    private System.Collections.IEnumerator Hero2Press()
    {
        if (m_PressFunc != null && !m_DetailLock)
        {
            if ((m_HeroOrganizeControl != null || m_PVPDefControl != null) && m_Heros[1].gameObject.activeSelf)
            {
                m_DetailLock = true;
                float StartTime = Time.realtimeSinceStartup;
                while (Time.realtimeSinceStartup - StartTime < m_PressWait)
                {
                    yield return null;
                }
                m_IsDetail = true;
                m_HerosBG[1].m_EventBox.enabled = false;
                m_PressFunc(m_Heros[1].m_HeroData, this);
            }
        }
    }
    /// <summary>
    /// Same as Hero1Press, for slot 3, using m_Heros[2] and m_HerosBG[2].
    /// </summary>
    private System.Collections.IEnumerator Hero3Press()
    {
        if (m_PressFunc != null && !m_DetailLock)
        {
            if ((m_HeroOrganizeControl != null || m_PVPDefControl != null) && m_Heros[2].gameObject.activeSelf)
            {
                m_DetailLock = true;
                float StartTime = Time.realtimeSinceStartup;
                while (Time.realtimeSinceStartup - StartTime < m_PressWait)
                {
                    yield return null;
                }
                m_IsDetail = true;
                m_HerosBG[2].m_EventBox.enabled = false;
                m_PressFunc(m_Heros[2].m_HeroData, this);
            }
        }
    }
    /// <summary>
    /// Same as Hero1Press, for slot 4, using m_Heros[3] and m_HerosBG[3].
    /// </summary>
    private System.Collections.IEnumerator Hero4Press()
    {
        if (m_PressFunc != null && !m_DetailLock)
        {
            if ((m_HeroOrganizeControl != null || m_PVPDefControl != null) && m_Heros[3].gameObject.activeSelf)
            {
                m_DetailLock = true;
                float StartTime = Time.realtimeSinceStartup;
                while (Time.realtimeSinceStartup - StartTime < m_PressWait)
                {
                    yield return null;
                }
                m_IsDetail = true;
                m_HerosBG[3].m_EventBox.enabled = false;
                m_PressFunc(m_Heros[3].m_HeroData, this);
            }
        }
    }

    /// <summary>
    /// Ends a press that has not turned into a detail view: it calls m_ReleaseEventFunc, cancels
    /// the timer and clears both flags. If m_ReleaseEventFunc is null, none of this runs and a
    /// pending long-press timer keeps going.
    /// </summary>
    private void OnRelease()
    {
        if (m_ReleaseEventFunc != null && !m_IsDetail)
        {
            m_ReleaseEventFunc();

            // Cancels any running press coroutine, so the detail view cannot open after the finger
            // lifts.
            StopAllCoroutines();

            m_IsDetail = false;
            m_DetailLock = false;
        }
    }
    /// <summary>
    /// Forwards drag deltas from the background slots while not in detail mode. When a press
    /// callback is set, a drag also cancels the long-press timer, so dragging before the hold time
    /// ends does not open details.
    /// </summary>
    private void OnDrag(Vector2 Delta)
    {
        if (m_DragFunc != null && !m_IsDetail)
            m_DragFunc(Delta);

        if (m_PressFunc != null && !m_IsDetail)
        {
            StopAllCoroutines();

            m_IsDetail = false;
            m_DetailLock = false;
        }
    }

    /// <summary>
    /// Collects the heroID of each slot that has a stored record and passes the lists on. Slots
    /// with no record are skipped, so a list may hold fewer than four ids.
    /// </summary>
    private void RelationClick()
    {
        if (m_RelationFunc != null)
        {
            // Reads the stored team through m_Team, the index set by SetData(int).
            List<uint> Heros = new List<uint>();
            DB_HERO_DATA HeroDB = null;
            for (int i = 0; i < 4; ++i)
            {
                if (GData.PlayerParams.m_Heros.TryGetValue(GData.PlayerParams.m_Team[M2C_Team.IndexOf(m_Team, i + 1)], out HeroDB))
                {
                    Heros.Add(HeroDB.heroID);
                }
            }
            m_RelationFunc(Heros);
        }
        if (m_RelationFunc2 != null)
        {
            // Reads the ids from the last SetData(long[]) call; if both callbacks are set, both
            // fire.
            List<uint> Heros = new List<uint>();
            DB_HERO_DATA HeroDB = null;
            for (int i = 0; i < m_TeamIDs.Count; ++i)
            {
                if (GData.PlayerParams.m_Heros.TryGetValue(m_TeamIDs[i], out HeroDB))
                {
                    Heros.Add(HeroDB.heroID);
                }
            }
            m_RelationFunc2(Heros);
        }

    }
    #endregion
}
