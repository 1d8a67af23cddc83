/*
 * Leaves fading sprite copies of the adventurer along its path while it moves. Copies are spawned
 * at a fixed rate during an emit window, each fades out over its own lifetime, and all of them are
 * destroyed with the component.
 */
using System.Collections.Generic;
using TELRELIN;
using UnityEngine;

public class EffectAttackerBlur : EffectBase
{
    private List<UISprite> m_Blurs = new List<UISprite>();
    private Vector3 m_Pos;

    protected override void OnStart()
    {
        m_Pos = m_Adventure.m_Animation.transform.position;
    }

    protected override void OnUpdate(float time)
    {
        if (time*1000 <= m_EffectData.nParam[0])
        {
            // Tops the trail up to time times rate (parameter 1, copies per second). For example,
            // at 0.5 s and rate 20 the target is 10, minus copies already made.
            int count = (int) (time*m_EffectData.nParam[1]) - m_Blurs.Count;
            for (int i = 0; i < count; ++i)
            {
                UISprite Ptr =
                    (UISprite)
                    Instantiate(m_Adventure.m_Animation.GetComponent<UISprite>());
                Ptr.alpha = Utility.NewColor((uint) m_EffectData.nParam[2]).a;
                Ptr.color = Utility.NewColor((uint) (0xFF000000 | m_EffectData.nParam[2]));
                Ptr.transform.parent = m_BattleWnd.m_BattleMainScreen;
                Ptr.transform.localScale = Vector3.Scale(m_Adventure.m_Animation.transform.localScale,
                                                        m_Adventure.m_Animation.transform.parent.localScale);
                // New copies are spread between last frame's position and the current one, and
                // pushed back along z so they sit behind the sprite.
                Ptr.transform.position = m_Adventure.m_Animation.transform.position +
                                         (m_Pos - m_Adventure.m_Animation.transform.position)*i/count +
                                         Vector3.forward*2;
                m_Blurs.Add(Ptr);
            }
            m_Pos = m_Adventure.m_Animation.transform.position;
        }
        // Parameter 4 is a fade-curve exponent given in percent, and a non-positive value means a
        // linear fade.
        float power = m_EffectData.nParam[4]/100.0f;
        if (power <= 0)
            power = 1;
        for (int i = 0; i < m_Blurs.Count; ++i)
        {
            // Copy i is treated as born at (i+1)/rate seconds, so _time is its age.
            float _time = time - (float) (i + 1)/m_EffectData.nParam[1];
            if (_time*1000 >= m_EffectData.nParam[3])
            {
                m_Blurs[i].gameObject.SetActive(false);
            }
            else
            {
                // Alpha falls from the configured alpha to 0 over the lifetime in parameter 3, in
                // milliseconds.
                m_Blurs[i].alpha = Mathf.Lerp(0, Utility.NewColor((uint) m_EffectData.nParam[2]).a,
                                              Mathf.Pow(1 - _time*1000/m_EffectData.nParam[3], power));
            }
        }
        // The effect ends once the emit window plus one copy lifetime has passed.
        if (time*1000 >= (m_EffectData.nParam[0] + m_EffectData.nParam[3]))
            Destroy(this);
    }

    /// <summary>
    /// Copies are parented to the battle screen rather than this object, so they are destroyed
    /// explicitly here.
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < m_Blurs.Count; ++i)
            Destroy(m_Blurs[i].gameObject);
    }
}
