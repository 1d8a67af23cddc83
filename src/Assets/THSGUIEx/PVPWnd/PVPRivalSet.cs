/*
 * Shows one rival row in the PVP list. SetData stores the rival, fills the leader icon from the
 * first defence hero and sets the score, name and level labels. Select passes the stored rival and
 * its defence team to m_ClickFunc.
 */
using TELRELIN.Network.Protocols.GameClient.GameServer;
using UnityEngine;

public class PVPRivalSet : MonoBehaviour
{
    public delegate void Click(DB_PVP_DATA PVP,DB_HERO_DATA[] DefTeams);

    public HeroSet m_PVPLeader = null;
    public UILabel m_PVPScore = null;
    public UILabel m_PVPName = null;
    public UILabel m_PVPLevel = null;

    private DB_PVP_DATA m_PVP = null;

    public Click m_ClickFunc = null;

    public void SetData(DB_PVP_DATA Data)
    {
        if (Data == null )
        {
            return;
        }

        m_PVP = Data;

        // The leader icon is hidden when the team is empty, or when its first entry is null or has
        // uniqID 0.
        if (Data.DefTeams.Length > 0)
        {
            if (Data.DefTeams[0] != null && Data.DefTeams[0].uniqID != 0)
            {
                m_PVPLeader.gameObject.SetActive(true);

                m_PVPLeader.SetData(Data.DefTeams[0]);
            }
            else
            {
                m_PVPLeader.gameObject.SetActive(false);
            }
        }
        else
        {
            m_PVPLeader.gameObject.SetActive(false);
        }

        

        // score
        m_PVPScore.text = Data.Score.ToString();

        // name
        m_PVPName.text = Data.Name;

        // level
        m_PVPLevel.text = Data.Level.ToString();
    }

    private void Select()
    {
        // Does nothing until both a callback and data have been set.
        if (m_ClickFunc != null && m_PVP != null)
        {
            m_ClickFunc(m_PVP, m_PVP.DefTeams);
        }
    }
}
