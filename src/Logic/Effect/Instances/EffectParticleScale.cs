/*
 * Stores the particle's local scale and takes as target that scale times nParam[1..3] divided by
 * 100. It interpolates linearly toward the target over nParam[0] ms and snaps to it at the end.
 */
using UnityEngine;

// Scales a created particle to nParam[1..3] percent of its size over nParam[0] ms.
public class EffectParticleScale : EffectBase {

    public EffectBase m_CreateParticle;

    private ParticleEmitter m_Particle;
    private Vector3 m_From;
    private Vector3 m_To;

    protected override void OnStart() {
        m_Particle = m_CreateParticle == null ? null : m_CreateParticle.GetParticleEmitter();
        if (m_Particle == null) {
            Destroy(this);
            return;
        }
        m_From = m_Particle.transform.localScale;
        // Example: a scale of (2, 2, 1) with params 150, 150, 100 ends at (3, 3, 1); a param of 0
        // collapses that axis to nothing.
        m_To = Vector3.Scale(m_From, new Vector3(
                m_EffectData.nParam[1] / 100.0f,
                m_EffectData.nParam[2] / 100.0f,
                m_EffectData.nParam[3] / 100.0f));
    }

    protected override void OnUpdate(float time) {
        if (m_Particle == null) {
            Destroy(this);
        } else if (time * 1000 >= m_EffectData.nParam[0]) {
            m_Particle.transform.localScale = m_To;
            Destroy(this);
        } else {
            m_Particle.transform.localScale = Vector3.Lerp(m_From, m_To, time * 1000 / m_EffectData.nParam[0]);
        }
    }
}
