using UnityEngine;

// Flies a created particle straight to a defender of the attack (the m_Index-th, the last one if fewer),
// aimed at nParam[1..3] off its middle, in nParam[0] ms.
public class EffectParticleTraceLinear : EffectBase {

    public EffectBase m_CreateParticle;
    public int m_Index = 0;

    private ParticleEmitter m_Particle;
    protected Vector3 m_From;
    protected Vector3 m_To;

    protected override void OnStart() {
        m_Particle = m_CreateParticle == null ? null : m_CreateParticle.GetParticleEmitter();
        BattleAI.AttackResult ar = m_Ar as BattleAI.AttackResult;
        if (m_Particle == null || ar == null || ar.defenders.Count <= 0) {
            Destroy(this);
            return;
        }
        AdventurerControll target = m_BattleWnd.GetControllByIndex(ar.defenders[Mathf.Min(m_Index, ar.defenders.Count - 1)]);
        if (target == null) {
            Destroy(this);
            return;
        }
        m_From = m_Particle.transform.position;
        m_To = target.transform.position + Vector3.Scale(new Vector3(
                m_EffectData.nParam[1],
                m_EffectData.nParam[2],
                m_EffectData.nParam[3]),
            target.ScaleBase);
    }

    protected override void OnUpdate(float time) {
        if (m_Particle == null) {
            Destroy(this);
        } else if (time * 1000 >= m_EffectData.nParam[0]) {
            m_Particle.transform.position = m_To;
            Destroy(this);
        } else {
            m_Particle.transform.position = PathAt(time * 1000 / m_EffectData.nParam[0]);
        }
    }

    // Where the particle is at `rate` (0..1) of the way.
    protected virtual Vector3 PathAt(float rate) {
        return Vector3.Lerp(m_From, m_To, rate);
    }
}
