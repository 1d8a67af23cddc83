/*
 * Keeps the particle's starting rotation and applies a growing Euler turn on top of it, a linear
 * share of nParam[1..3] degrees by elapsed time. The full turn is set once nParam[0] ms pass.
 */
using UnityEngine;

// Turns a created particle by nParam[1..3] degrees over nParam[0] ms (the z turn mirrored on the enemy side).
public class EffectParticleRotate : EffectBase {

    public EffectBase m_CreateParticle;

    private ParticleEmitter m_Particle;
    private Quaternion m_From;
    private Vector3 m_Angle;

    protected override void OnStart() {
        m_Particle = m_CreateParticle == null ? null : m_CreateParticle.GetParticleEmitter();
        if (m_Particle == null) {
            Destroy(this);
            return;
        }
        m_From = m_Particle.transform.rotation;
        m_Angle = new Vector3(m_EffectData.nParam[1], m_EffectData.nParam[2], m_EffectData.nParam[3]);
        // Only z flips on the mirrored side: a ScaleBase x of -1 makes a 90 degree z turn into
        // -90, while x and y keep their sign.
        if (m_CreateParticle.IsMirror()) {
            m_Angle.z *= Mathf.Sign(m_Adventure.ScaleBase.x);
        }
    }

    protected override void OnUpdate(float time) {
        if (m_Particle == null) {
            Destroy(this);
        } else if (time * 1000 >= m_EffectData.nParam[0]) {
            m_Particle.transform.rotation = m_From * Quaternion.Euler(m_Angle);
            Destroy(this);
        } else {
            m_Particle.transform.rotation = m_From * Quaternion.Euler(m_Angle * time * 1000 / m_EffectData.nParam[0]);
        }
    }
}
