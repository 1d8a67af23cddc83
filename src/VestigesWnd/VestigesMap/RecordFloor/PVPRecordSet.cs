/*
 * Fills one record row from a PVP record: the rival's leading defender, name and level, a result
 * label, and how long ago the battle happened. The result label is chosen from four strings by
 * whether the local player was the attacker and whether the attack failed. The elapsed time is
 * shown in days, hours, minutes or seconds. A click is passed on through m_ClickFunc, but only for
 * records that meet the conditions in Select.
 */
using UnityEngine;
using System;

public class PVPRecordSet : MonoBehaviour
{
    public HeroSet m_PVPLeader;
    public UILabel m_PVPType;
    public UILabel m_PVPTimes;
    public UILabel m_PVPName;
    public UILabel m_PVPLevel;

    private TELRELIN.Network.Protocols.GameClient.GameServer.DB_PVP_RECORD m_PVPRecord;
    public delegate void Click(TELRELIN.Network.Protocols.GameClient.GameServer.DB_PVP_DATA PVP, TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA[] DefTeams);
    /// <summary>
    /// Set by the record list to open the battle tip with the rival and the rival's defenders.
    /// </summary>
    public Click m_ClickFunc;

    public void SetData(TELRELIN.Network.Protocols.GameClient.GameServer.DB_PVP_RECORD Data)
    {
        // A null record leaves the row unchanged and keeps any earlier data.
        if (Data == null)
        {
            return;
        }
        m_PVPRecord = Data;

        TELRELIN.Network.Protocols.GameClient.GameServer.DB_PVP_DATA cplayer = m_PVPRecord.Rival;

        // The leader icon shows the first defender only if it exists and has a nonzero uniqID.
        if (cplayer.DefTeams.Length > 0 )
        {
            if (cplayer.DefTeams[0] != null && cplayer.DefTeams[0].uniqID != 0)
            {
                m_PVPLeader.gameObject.SetActive(true);
                m_PVPLeader.SetData(cplayer.DefTeams[0]);
            }else{
                m_PVPLeader.gameObject.SetActive(false);
            }
        }
        else
        {
            m_PVPLeader.gameObject.SetActive(false);
        }

        m_PVPName.text = cplayer.Name;
        m_PVPLevel.text = cplayer.Level.ToString();

        // Matching AtkerID against the player's own id tells whether the player made this attack.
        if (m_PVPRecord.AtkerID == GData.PlayerParams.m_pInviteId)
        {
            if (m_PVPRecord.IsAtkFail)
            {
                m_PVPType.text = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(1424).pString; //失敗挑戰
            }
            else
            {
                m_PVPType.text = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(1423).pString; //勝利挑戰
            }
            
        }
        else
        {
            if (m_PVPRecord.IsAtkFail)
            {
                m_PVPType.text = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(1421).pString; // 失敗敵人挑戰
            }
            else
            {
                m_PVPType.text = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(1422).pString; // 勝利敵人挑戰
            }
        }

        // RecordTime is read as ticks, and the elapsed time is measured against server time.
        DateTime LogTime = new DateTime(m_PVPRecord.RecordTime);
        TimeSpan ts = GData.ServerTime - LogTime;
        m_PVPTimes.text = TimeCal((ts.TotalSeconds));
    }


    string TimeCal(double time)
    {
        // Each threshold is strictly greater than its bound, and values are cut down, not rounded.
        // So 90000 s shows 1 day, exactly 3600 s shows 60 minutes, and 7199 s shows 1 hour.
        if(time>86400)
        {
            return string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(5).pString, ((int)(time / 86400.0)).ToString());
        }
        else if(time.CompareTo(3600) > 0)
        {
            return string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(4).pString, ((int)(time / 3600.0)).ToString());
        }
        else if(time.CompareTo(60) > 0)
        {
            return string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(3).pString, ((int)(time / 60.0)).ToString());

        }
        else
        {
            return string.Format(TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(2).pString, ((int)time).ToString());
        }
    }
    void Select()
    {
        // Only records where someone else attacked and the attack did not fail can be clicked.
        if( m_ClickFunc != null && m_PVPRecord != null && m_PVPRecord.Rival != null &&
            m_PVPRecord.AtkerID != GData.PlayerParams.m_pInviteId && !m_PVPRecord.IsAtkFail)
        {
            m_ClickFunc(m_PVPRecord.Rival, m_PVPRecord.Rival.DefTeams);
        }
    }
}
