/*
 * Records the particle's world position and an offset from nParam[1..3]. It then moves the
 * particle linearly in world space to the end over nParam[0] ms, snapping to the end when the time
 * runs out.
 */
using UnityEngine;

// Moves a created particle by nParam[1..3] (mirrored on the enemy side) over nParam[0] ms.
public class EffectParticleMoveDir : EffectBase {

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
        Vector3 dir = new Vector3(m_EffectData.nParam[1], m_EffectData.nParam[2], m_EffectData.nParam[3]);
        // For a mirrored particle the offset is multiplied per axis by the adventurer's ScaleBase,
        // so a ScaleBase x of -1 turns an offset of (50, 0, 0) into (-50, 0, 0).
        if (m_CreateParticle.IsMirror()) {
            dir = Vector3.Scale(dir, m_Adventure.ScaleBase);
        }
        m_From = m_Particle.transform.position;
        m_To = m_From + dir;
    }

    protected override void OnUpdate(float time) {
        if (m_Particle == null) {
            Destroy(this);
        } else if (time * 1000 >= m_EffectData.nParam[0]) {
            m_Particle.transform.position = m_To;
            Destroy(this);
        } else {
            m_Particle.transform.position = Vector3.Lerp(m_From, m_To, time * 1000 / m_EffectData.nParam[0]);
        }
    }
}
