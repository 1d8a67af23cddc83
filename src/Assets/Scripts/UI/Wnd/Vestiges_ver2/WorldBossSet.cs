/*
 * Drives a boss summary panel for either the world boss or a guild boss, writing score, rank with
 * percentile and remaining-attempt text. It also loads the boss's fight animation from its monster
 * data. SetData reads the world boss from player params, while SetGuildBoss looks up the guild
 * boss record by the boss's unique ID and otherwise falls back to the most recently updated
 * record's last results. Button handlers forward the stored boss data to callbacks set from
 * outside, and GoAttack picks the guild or world callback by whether a GuildControll instance
 * exists.
 */
using UnityEngine;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.GameData;

public class WorldBossSet : MonoBehaviour {
    public UISprite            m_BossSD;
    public UISpriteAnimation   m_BossSDAnime;
    public UILabel             m_Score;
    public UILabel             m_Rank;
    public UILabel             m_Times;
    /// <summary>
    /// Callbacks are assigned from outside, and each handler calls one only when it is non-null.
    /// </summary>
    public delegate void       UpdateData();
    public UpdateData          m_UpdateFunc;
    public delegate void       Attakc(DB_ACTIVITY_DATA WorldBoss);
    public Attakc              m_AttackFunc;
    public delegate void       Rank(DB_ACTIVITY_DATA WorldBoss);
    public Rank                m_RankFunc;
    public delegate void       Attack (DB_GUILDBOSS_DATA guildBoss, DB_GUILDBOSS_RECORD_DATA guildBossRecord);
    public Attack              m_AttacGuildBossFunc;

    /// <summary>
    /// Stored by SetGuildBoss and SetData so GoAttack and GoRank can pass them on later;
    /// m_WorldBoss stays null until SetData runs.
    /// </summary>
    DB_GUILDBOSS_DATA          m_GuildBoss;
    DB_GUILDBOSS_RECORD_DATA   m_CurrentGuildBossRecord;
    DB_ACTIVITY_DATA           m_WorldBoss;

    public void                SetData() {
        m_WorldBoss = GData.PlayerParams.GetWorldBoss();
        // An absent or inactive event shows the player's stored last results and zero remaining
        // attempts.
        if (m_WorldBoss == null || (m_WorldBoss != null && !m_WorldBoss.IsActive(GData.ServerTime))) {
            m_BossSD.gameObject.SetActive(false);
            m_Score.text = GData.PlayerParams.m_WorldBoss.LastScore.ToString();
            // A rank of 0 or less shows "--"; otherwise, for example, rank 12 with 5 percent shows
            // "12(5%)".
            m_Rank.text = GData.PlayerParams.m_WorldBoss.LastRank <= 0 ? "--" : 
                          GData.PlayerParams.m_WorldBoss.LastRank + "(" + 
                          GData.PlayerParams.m_WorldBoss.LastPercent.ToString() + "%)";
            m_Times.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(377).pString, 0, _GAMEDATA_<uint, _PRICEDATA_>.GetData(400).nParam[0]);
        }
        else if (m_WorldBoss != null && m_WorldBoss.IsActive(GData.ServerTime)) {
            // The boss portrait comes from the first boss listed on the event's target point; with
            // no listed boss or invalid monster data, the portrait is hidden.
            _POINTDATA_ Point = _GAMEDATA_<uint, _POINTDATA_>.GetData(m_WorldBoss.target);
            _MONSTERDATA_ pMonster = null;
            if (Point.uBoss.Length > 0) {
                pMonster = _GAMEDATA_<uint, _MONSTERDATA_>.GetData(Point.uBoss[0]);
            }
            if (pMonster != null && pMonster.Valid) {
                m_BossSD.atlas = GData.dataLoadManager.LoadObject(pMonster.pAtlas).GetComponent<UIAtlas>();
                m_BossSDAnime.namePrefix = pMonster.pSprite + "fight";
            }
            else {
                m_BossSD.gameObject.SetActive(false);
            }
            
            // UpdateTime holds ticks, and used attempts count only if they fall on the server's
            // current calendar day, so the count resets daily. With a limit of 3 and 1 use today
            // the format gets 2 and 3; if the last use was yesterday, it gets 3 and 3.
            System.DateTime UpdateTime = new System.DateTime(GData.PlayerParams.m_WorldBoss.UpdateTime);
            uint Times = UpdateTime.Date == GData.ServerTime.Date ? GData.PlayerParams.m_WorldBoss.Times : 0;

            m_Score.text = GData.PlayerParams.m_WorldBoss.Score.ToString();
            m_Rank.text = GData.PlayerParams.m_WorldBoss.Rank <= 0 ? "--" : 
                          GData.PlayerParams.m_WorldBoss.Rank + "(" + 
                          GData.PlayerParams.m_WorldBoss.Percent.ToString() + "%)";
            m_Times.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(377).pString, 
                                         _GAMEDATA_<uint, _PRICEDATA_>.GetData(400).nParam[0] - Times, 
                                         _GAMEDATA_<uint, _PRICEDATA_>.GetData(400).nParam[0]);
        }
    }
    
    /// <summary>
    /// Clears the stored record first so a boss without its own record passes null to the attack
    /// callback.
    /// </summary>
    public void                SetGuildBoss(DB_GUILDBOSS_DATA guildBoss) {
        m_GuildBoss = guildBoss;
        m_CurrentGuildBossRecord = null;

        _POINTDATA_ point = guildBoss != null ? _GAMEDATA_<uint, _POINTDATA_>.GetData(guildBoss.uXmlID) : null;
        
        // With no guild boss, placeholder score, rank and zero remaining attempts are shown and
        // nothing else is loaded.
        if (guildBoss == null) {
            m_BossSD.gameObject.SetActive(false);
            m_Score.text = "0";
            m_Rank.text = string.Format("--{0}({1})", "0", "0");
            m_Times.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(377).pString, 0, _GAMEDATA_<uint, _PRICEDATA_>.GetData(400).nParam[0]);

            return;
        }

        // With no record for this boss, the code shows the last results of the record with the
        // newest UpdateTime. Records with UpdateTime 0 or lower are skipped, and an empty list
        // leaves score 0 and rank "--".
        if (!GData.PlayerParams.m_GuildBossRecordList.TryGetValue(m_GuildBoss.lUniqeID, out m_CurrentGuildBossRecord)) {
            m_BossSD.gameObject.SetActive(true);
            long LastTime = 0;
            long LastScore = 0;
            uint LastRank = 0;
            int LastPercent = 0;

            foreach (DB_GUILDBOSS_RECORD_DATA guildBossRecord in GData.PlayerParams.m_GuildBossRecordList.Values) {
                if (guildBossRecord.UpdateTime > LastTime) {
                    LastTime = guildBossRecord.UpdateTime;
                    LastScore = guildBossRecord.LastScore;
                    LastRank = guildBossRecord.LastRank;
                    LastPercent = guildBossRecord.LastPercent;
                }
            }

            if (point != null) {
                _MONSTERDATA_ pCurrentBoss = _GAMEDATA_<uint, _MONSTERDATA_>.GetData(point.uBoss[0]);

                if(null != pCurrentBoss) {
                    m_BossSD.atlas = GData.dataLoadManager.LoadObject(pCurrentBoss.pAtlas).GetComponent<UIAtlas>();
                    m_BossSDAnime.namePrefix = pCurrentBoss.pSprite + "fight";
                }
                else {
                    m_BossSD.gameObject.SetActive(false);
                }
            }

            m_Score.text = LastScore.ToString();
            m_Rank.text = LastRank <= 0 ? "--" : LastRank.ToString() + "(" + LastPercent.ToString() + "%)";
            m_Times.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(377).pString, 0, _GAMEDATA_<uint, _PRICEDATA_>.GetData(400).nParam[0]);

        }
        else {
            // Labels are refreshed only when the point data is found; the attempt count uses the
            // same same-day rule as SetData.
            if (point != null) {
                _MONSTERDATA_ pCurrentBoss = _GAMEDATA_<uint, _MONSTERDATA_>.GetData(point.uBoss[0]);
                if (null != pCurrentBoss) {
                    m_BossSD.atlas = GData.dataLoadManager.LoadObject(pCurrentBoss.pAtlas).GetComponent<UIAtlas>();
                    m_BossSDAnime.namePrefix = pCurrentBoss.pSprite + "fight";
                    m_BossSD.gameObject.SetActive(true);
                }
                else {
                    m_BossSD.gameObject.SetActive(false);
                }

                System.DateTime UpdateTime = new System.DateTime(m_CurrentGuildBossRecord.UpdateTime);
                uint Times = UpdateTime.Date == GData.ServerTime.Date ? m_CurrentGuildBossRecord.Times : 0;
                
                m_Score.text = m_CurrentGuildBossRecord.Score.ToString();
                m_Rank.text = m_CurrentGuildBossRecord.Rank <= 0 ? "--" : m_CurrentGuildBossRecord.Rank  + "(" + m_CurrentGuildBossRecord.Percent.ToString() + "%)" ;
                m_Times.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(377).pString, _GAMEDATA_<uint, _PRICEDATA_>.GetData(400).nParam[0] - Times, _GAMEDATA_<uint, _PRICEDATA_>.GetData(400).nParam[0]);
            }
        }
    }
    
    void                       Refresh() {
        if (m_UpdateFunc != null) {
            m_UpdateFunc();
        }
    }
    void                       GoRank() {
        if (m_RankFunc != null) {
            m_RankFunc(m_WorldBoss);
        }
    }
    public void                GoAttack() {
        // Inside the guild UI the guild boss and its record are sent; otherwise the world boss
        // stored by SetData is sent.
        if (UIBase<GuildControll>.Self != null) {
            if (m_AttacGuildBossFunc != null) {
                m_AttacGuildBossFunc(m_GuildBoss, m_CurrentGuildBossRecord);
            }
        }
        else {
            if (m_AttackFunc != null) {
                m_AttackFunc(m_WorldBoss);
            }
        }
    }
}
