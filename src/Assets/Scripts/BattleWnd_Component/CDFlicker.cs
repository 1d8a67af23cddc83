/*
 * While flickering is on, a sprite and a label are recoloured each frame by a sine that rises and
 * falls once per second of real time; turning it off sets a fixed colour.
 */
using UnityEngine;

public class CDFlicker : MonoBehaviour
{
    public bool m_IsFlicker;
    public UISprite m_Sprite;
    public UILabel m_Label;

    float m_StartTime;

    // Update is called once per frame
    void Update()
    {
        if (m_IsFlicker)
        {
            if (m_Sprite != null)
            {
                // The second argument follows sin(fraction × π), going from 0 up to 1 at half a
                // second and back to 0 at one second.
                m_Sprite.color = TELRELIN.Utility.NewColor(0.0f, Mathf.Sin(((Time.realtimeSinceStartup - m_StartTime) % 1.0f) * 3.1415926f), 1.0f, 1.0f);
            }
            if (m_Label != null)
            {
                m_Label.color = TELRELIN.Utility.NewColor(0.0f, Mathf.Sin(((Time.realtimeSinceStartup - m_StartTime) % 1.0f) * 3.1415926f), 1.0f, 1.0f);
            }
        }
    }

    public void SetFlicker(bool IsFlicker)
    {
        m_IsFlicker = IsFlicker;
        // The clock is reset so each flicker begins at zero.
        m_StartTime = Time.realtimeSinceStartup;
        if (!IsFlicker)
        {
            if (m_Sprite != null)
            {
                m_Sprite.color = TELRELIN.Utility.NewColor(0.0f, 0.0f, 1.0f, 1.0f);
            }
            if (m_Label != null)
            {
                m_Label.color = TELRELIN.Utility.NewColor(0.0f, 0.0f, 1.0f, 1.0f);
            }
        }
    }
}
