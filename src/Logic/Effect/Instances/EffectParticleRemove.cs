using UnityEngine;

// Ends a created particle: it stops emitting, and once its last particles are gone (or nParam[0] ms passed) it is removed.
public class EffectParticleRemove : EffectBase {

    public EffectBase m_CreateParticle;

    private ParticleEmitter m_Particle;

    protected override void OnStart() {
        m_Particle = m_CreateParticle == null ? null : m_CreateParticle.GetParticleEmitter();
        if (m_Particle == null) {
            Destroy(this);
            return;
        }
        m_Particle.emit = false;
    }

    protected override void OnUpdate(float time) {
        if (m_Particle == null) {
            Destroy(this);
        } else if (m_Particle.particleCount <= 0 || time * 1000 >= m_EffectData.nParam[0]) {
            Object.Destroy(m_Particle.gameObject);
            Destroy(this);
        }
    }
}
