using UnityEngine;

// Drags a created particle to the attack's first defender (nParam[1..3] off its middle) in nParam[0] ms:
// fast at first, slowing down as it arrives.
public class EffectParticleDrag : EffectParticleTraceLinear {

    protected override Vector3 PathAt(float rate) {
        return Vector3.Lerp(m_From, m_To, 1.0f - (1.0f - rate) * (1.0f - rate));
    }
}
