/*
 * Takes the emitter of the creating effect and stops its emission. It then fades each renderer
 * material's alpha linearly from its starting value to zero over nParam[0] ms, and finally
 * destroys the particle object and itself.
 */
using UnityEngine;

// Fades a created particle out over nParam[0] ms, then removes it.
public class EffectParticleFade : EffectBase {

    public EffectBase m_CreateParticle;

    private ParticleEmitter m_Particle;
    private ParticleRenderer m_Renderer;
    private Color[] m_Colors;

    protected override void OnStart() {
        m_Particle = m_CreateParticle == null ? null : m_CreateParticle.GetParticleEmitter();
        if (m_Particle == null) {
            Destroy(this);
            return;
        }
        m_Particle.emit = false;
        m_Renderer = m_CreateParticle.GetParticleRenderer();
        if (m_Renderer != null) {
            // The first colors are saved so each frame scales the starting alpha instead of
            // compounding: at 250 of 1000 ms the rate is 0.75, and an alpha of 0.8 becomes 0.6.
            m_Colors = new Color[m_Renderer.materials.Length];
            for (int i = 0; i < m_Colors.Length; ++i) {
                m_Colors[i] = m_Renderer.materials[i].color;
            }
        }
    }

    protected override void OnUpdate(float time) {
        // Ends here if the particle object was destroyed elsewhere.
        if (m_Particle == null) {
            Destroy(this);
            return;
        }
        if (time * 1000 >= m_EffectData.nParam[0]) {
            Object.Destroy(m_Particle.gameObject);
            Destroy(this);
            return;
        }
        if (m_Renderer != null) {
            float rate = 1.0f - time * 1000 / m_EffectData.nParam[0];
            for (int i = 0; i < m_Colors.Length && i < m_Renderer.materials.Length; ++i) {
                Color c = m_Colors[i];
                m_Renderer.materials[i].color = new Color(c.r, c.g, c.b, c.a * rate);
            }
        }
    }
}
