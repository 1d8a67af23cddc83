/*
 * Spawns a particle prefab under the battle main screen, then scales and places it from the step's
 * parameters. It keeps the prefab's emitter so the overridden accessors can hand out the emitter,
 * animator and renderer. The component removes itself when the hurt condition fails, the prefab
 * cannot be loaded, the prefab has no emitter, or the particle is later gone.
 */
using UnityEngine;

// Creates the particle Data/par<nParam[0]> at a place of the battle screen (nParam[1..3], mirrored for the enemy side
// when nParam[0] >= 0); with nParam[4] != 0 only when the attack hurt someone. It lasts as long as the particle.
public class EffectWorldParticle : EffectBase {

    /// <summary>
    /// Null until OnStart succeeds; OnUpdate ends the effect once this compares equal to null, as
    /// Unity objects do after being destroyed.
    /// </summary>
    private ParticleEmitter m_Particle;

    public override ParticleEmitter GetParticleEmitter() {
        return m_Particle;
    }

    public override ParticleAnimator GetParticleAnimator() {
        if (m_Particle == null) {
            return null;
        }
        return m_Particle.GetComponent<ParticleAnimator>();
    }

    public override ParticleRenderer GetParticleRenderer() {
        if (m_Particle == null) {
            return null;
        }
        return m_Particle.GetComponent<ParticleRenderer>();
    }

    public override bool IsMirror() {
        // The sign only carries the mirror flag: OnStart loads by the absolute value, so 12 and
        // -12 load the same particle, and only 12 is mirrored.
        return m_EffectData.nParam[0] >= 0;
    }

    protected override void OnStart() {
        // Checked before loading, so no prefab is created for an attack that showed nobody hurt.
        if (m_EffectData.nParam[4] != 0 && !Hurt()) {
            Destroy(this);
            return;
        }

        // Folder and file share the four-digit padded name: 12 loads Data/par0012/par0012.
        GameObject particle = GData.dataLoadManager.LoadObject(string.Format("Data/par{0:0000}/par{0:0000}",
            Mathf.Abs(m_EffectData.nParam[0])));
        if (particle == null) {
            Destroy(this);
            return;
        }

        particle = Object.Instantiate(particle) as GameObject;
        // A mirrored particle takes ScaleBase twice, here as its scale and below as a factor on
        // its position.
        particle.transform.localScale = IsMirror() ? m_Adventure.ScaleBase : Vector3.one;
        particle.layer = LayerMask.NameToLayer("Battle");
        particle.AddComponent<ParticleScaler>();
        particle.SetActive(true);

        m_Particle = particle.GetComponent<ParticleEmitter>();
        if (m_Particle == null) {
            // Without an emitter the instance is destroyed along with the effect, so no particle
            // object is left behind.
            Object.Destroy(particle);
            Destroy(this);
            return;
        }
        ParticleRenderer pr = GetParticleRenderer();
        if (pr != null) {
            pr.maxParticleSize = 2.0f;
        }
        Vector3 pos = new Vector3(m_EffectData.nParam[1], m_EffectData.nParam[2], m_EffectData.nParam[3]);
        // Parenting comes first so the localPosition below is relative to the battle main screen.
        m_Particle.transform.parent = m_BattleWnd.m_BattleMainScreen;
        m_Particle.transform.localPosition = IsMirror() ? Vector3.Scale(pos, m_Adventure.ScaleBase) : pos;
    }

    // Whether one of the attack's defenders is shown hurt, dead or buffed by it.
    bool Hurt() {
        // Only AttackResult entries carry defenders; any other result counts as not hurt.
        BattleAI.AttackResult ar = m_Ar as BattleAI.AttackResult;
        if (ar == null) {
            return false;
        }
        foreach (int defender in ar.defenders) {
            AdventurerControll controll = m_BattleWnd.GetControllByIndex(defender);
            if (controll == null) {
                continue;
            }
            EffectBuff eb = controll.GetComponent<EffectBuff>();
            // A buff counts only when it came from this very attack result, not from some other
            // attack on the same defender.
            if (eb != null && eb.m_AttackResults.Contains(m_Ar)) {
                return true;
            }
            if (controll.GetComponent<EffectHurt>() != null || controll.GetComponent<EffectDead>() != null) {
                return true;
            }
        }
        return false;
    }

    protected override void OnUpdate(float time) {
        if (m_Particle == null) {
            Destroy(this);
        }
    }
}
