/*
 * Holds one treasure's get time and, on Click, passes it to the callback only when both are set.
 */
using UnityEngine;
using System;

public class ExploreTeasureSet : MonoBehaviour
{
    public TreasureFunc m_TreasureFunc;
    Int64 m_TreasureGetTime = 0;

    public void SetData(Int64 TreasureGetTime)
    {
        m_TreasureGetTime = TreasureGetTime;
    }

    void Click()
    {
        if (m_TreasureGetTime != 0 && m_TreasureFunc != null)
        {
            m_TreasureFunc(m_TreasureGetTime);
        }
    }

    public delegate void TreasureFunc(Int64 TreasureGetTime);
}
