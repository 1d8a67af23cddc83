/*
 * Fills one ranking row from a world boss entry, choosing the last or current rank and score by
 * IsLast, and shows a crown sprite only for ranks 1 to 3.
 */
using UnityEngine;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.GameData;
public class WorldBossRankSet : MonoBehaviour {
    public HeroSet             m_WBLeader;
    public UILabel             m_WBLevel;
    public UILabel             m_WBRank;
    public UILabel             m_WBScore;
    public UILabel             m_WBName;
    public UISprite            m_Crown;

    public void                SetData(DB_WORLDBOSS_DATA WorldBoss, bool IsLast) {
        uint Rank = IsLast ? WorldBoss.LastRank : WorldBoss.Rank;
        m_WBLeader.SetData(WorldBoss.Leader);
        m_WBLevel.text = WorldBoss.Level.ToString();
        m_WBRank.text = "NO." + Rank.ToString();
        m_WBScore.text = IsLast ? WorldBoss.LastScore.ToString() : WorldBoss.Score.ToString();
        m_WBName.text = WorldBoss.Name;
        
        // Each of the top three ranks gets its own crown sprite; any other rank, including 0,
        // hides the crown, so a reused row never keeps a stale one.
        if (Rank == 1) {
            m_Crown.gameObject.SetActive(true);
            m_Crown.spriteName = "0554";
        }
        else if (Rank == 2) {
            m_Crown.gameObject.SetActive(true);
            m_Crown.spriteName = "0555";
        }
        else if (Rank == 3) {
            m_Crown.gameObject.SetActive(true);
            m_Crown.spriteName = "0556";
        }
        else {
            m_Crown.gameObject.SetActive(false);
        }
    }
}
