/*
 * Shows one explore time option from price data and passes its ID to m_ClickFunc on Click.
 */
using UnityEngine;
using TELRELIN;
using TELRELIN.GameData;

public class TimeSet : MonoBehaviour
{
    public UILabel m_Time;

    private uint m_ExploreTimeID = 0;

    public delegate void ClickFunc(uint ExploreTimeID);
    public ClickFunc m_ClickFunc;
    
    public void SetData(uint ExploreTimeID)
    {
        _PRICEDATA_ data = _GAMEDATA_<uint, _PRICEDATA_>.GetData(ExploreTimeID);
        if (data != null)
        {
            // The ID is set only when price data exists, so an unknown ID leaves the prior ID and
            // label.
            m_ExploreTimeID = ExploreTimeID;
            this.m_Time.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(471).pString, data.nParam[0]);
        }
    }

    public void Click()
    {
        // Zero means SetData never found valid data, so the click is ignored.
        if (m_ClickFunc != null && m_ExploreTimeID != 0)
        {
            m_ClickFunc(m_ExploreTimeID);
        }
    }
}
