using UnityEngine;

// Throws a created particle in an arc nParam[4] high to the attack's first defender (nParam[1..3] off its middle),
// in nParam[0] ms.
public class EffectParticleParabola : EffectParticleTraceLinear {

    protected override Vector3 PathAt(float rate) {
        return Vector3.Lerp(m_From, m_To, rate) + Vector3.up * Mathf.Sin(rate * Mathf.PI) * m_EffectData.nParam[4];
    }
}
