/*
 * Shows a message listing opened points. SetData looks up each id in the vestiges table and joins
 * the book names it finds with newlines, skipping ids that have no entry. It puts the names into
 * format string 182 and refreshes the background. SetString does the same with the text it is
 * given and format string 199.
 */
using UnityEngine;
using TELRELIN.Network.Protocols.GameClient;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using Protocols = FY.Network.Protocols;
using FY.GameData;

public class OpenPointControl : MonoBehaviour
{
    public GameObject m_OpenPointBG;
    public ChangeBackground m_ChangeBackground;
    public UILabel m_OpenPointLabel;

    public void SetData(uint[] Vestiges)
    {
        int i = 0;
        string showNames = string.Empty;
        foreach (uint vestage in Vestiges)
        {
            _VESTIGESDATA_ data = _GAMEDATA_<uint, _VESTIGESDATA_>.GetData(vestage);
            if (data != null)
            {
                showNames += data.pBookName + "\n";
                ++i;
            }
        }

        m_OpenPointLabel.text = string.Format(_GAMEDATA_<uint , _STRINGDATA_>.GetData(182).pString , showNames);

        m_ChangeBackground.SetBackground();
    }

    public void SetString(string Show)
    {
        Show += "\n";
        m_OpenPointLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(199).pString, Show);
        m_ChangeBackground.SetBackground();
    }
}
