/*
 * Animates an adventurer's HP from its current value to the rate in an HPResult, and when HP drops
 * leaves a fading dark-red copy of the HP bar behind it.
 */
using UnityEngine;

public class EffectDecayHP : EffectBase {

    private float m_HPStart = 0;
    private float m_HPEnd = 0;
    private UISprite m_DecayHP = null;


    protected override void OnStart() {
        BattleAI.HPResult hpr = m_Ar as BattleAI.HPResult;
        if (hpr == null) {
            Destroy(this);
            return;
        }

        m_HPStart = m_Adventure.GetHP();
        m_HPEnd = hpr.rate;


        if (hpr.delta < 0) {
            
            m_DecayHP = Instantiate(m_Adventure.m_HP) as UISprite;
            m_DecayHP.color = new Color(.5f, .0f, .0f);
            m_DecayHP.alpha = 1.0f;

            m_DecayHP.transform.position = m_Adventure.m_HP.transform.position + new Vector3(0, 0, 1);
            m_DecayHP.transform.parent = m_Adventure.m_HP.transform.parent;
        }
    }

    protected override void OnUpdate(float time) {
        // Duration is the HP change divided by 1.5: from 0.8 to 0.5 it lasts 0.2 s, and equal
        // values finish on the first update. The square-root curve moves fast early: at 0.05 s HP
        // is 0.65 and the copy's alpha about 0.94.
        float delta = Mathf.Abs(m_HPEnd - m_HPStart) / 1.5f;
        if (time >= delta) {
            m_Adventure.SetHP(m_HPEnd);
            Destroy(this);
        } else {
            m_Adventure.SetHP(Mathf.Lerp(m_HPStart, m_HPEnd, Mathf.Pow(time / delta, .5f)));
            if (m_DecayHP != null) {
                m_DecayHP.alpha = 1.0f - Mathf.Pow(time / delta, 2);
            }
        }

    }

    void OnDestroy() {
        if (m_DecayHP != null) {
            Object.Destroy(m_DecayHP.gameObject);
        }
    }
}
