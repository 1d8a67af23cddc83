/*
 * Pulses the scale of the adventurer animation's parent toward nParam[1..3] percent of its
 * starting scale and back over nParam[0] milliseconds, behind the shared buff gate.
 */
using UnityEngine;

public class EffectDefenderScale : EffectBase {

    private Vector3 m_From;
    private Vector3 m_To;

    protected override void OnStart() {
        if (m_EffectData.nParam[4] != 0
                && GetComponent<EffectHurt>() == null
                && GetComponent<EffectDead>() == null) {
            EffectBuff eb = GetComponent<EffectBuff>();
            if (eb == null || !eb.m_AttackResults.Contains(m_Ar)) {
                Destroy(this);
                return;
            }
        }

        m_From = m_Adventure.m_Animation.transform.parent.localScale;
        Vector3 p = new Vector3(
                m_EffectData.nParam[1] / 100.0f,
                m_EffectData.nParam[2] / 100.0f,
                m_EffectData.nParam[3] / 100.0f);
        m_To = Vector3.Scale(m_From, p);
    }

    protected override void OnUpdate(float time) {
        if (time * 1000 > m_EffectData.nParam[0]) {
            m_Adventure.m_Animation.transform.parent.localScale = m_From;
            Destroy(this);
        } else {
            // The sine peaks at half the duration: with 120, 80, 100 over 400 ms the scale is 1.2
            // by 0.8 at 0.2 s, and the end snaps exactly to m_From.
            m_Adventure.m_Animation.transform.parent.localScale = Vector3.Lerp(m_From, m_To,
                Mathf.Sin(time * 1000 / m_EffectData.nParam[0] * Mathf.PI));
        }
    }
}
