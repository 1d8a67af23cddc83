/*
 * Spawns a particle prefab chosen by nParam[0] for a defender, behind the same nParam[4] buff gate
 * as the other defender effects, and exposes its emitter, animator and renderer through the
 * EffectBase overrides. The instance is parented to the battle screen at the adventurer's position
 * plus a scaled offset, and the effect removes itself once the emitter is gone.
 */
using UnityEngine;

public class EffectDefenderParticle : EffectBase {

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
        // The sign of nParam[0] selects mirroring and its magnitude the prefab: 12 loads
        // "Data/par0012/par0012" scaled by ScaleBase, while -12 loads the same prefab at unit
        // scale.
        return m_EffectData.nParam[0] >= 0;
    }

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

        GameObject particle = GData.dataLoadManager.LoadObject(string.Format("Data/par{0:0000}/par{0:0000}", 
            Mathf.Abs(m_EffectData.nParam[0])));
        if (particle == null) {
            Destroy(this);
            return;
        }

        particle = Object.Instantiate(particle) as GameObject;
        particle.transform.localScale = IsMirror() ?
            m_Adventure.ScaleBase : Vector3.one;
        particle.layer = LayerMask.NameToLayer("Battle");
        particle.AddComponent<ParticleScaler>();
        particle.SetActive(true);

        m_Particle = particle.GetComponent<ParticleEmitter>();
        if (m_Particle == null) {
            Object.Destroy(particle);
            Destroy(this);
            return;
        }
        ParticleRenderer pr = GetParticleRenderer();
        if (pr != null) {
            pr.maxParticleSize = 2.0f;
            // Two or three materials with the same name are merged into one whose _Intensity is
            // set to the number of copies, 2 here and 3 below; the extra instances are destroyed
            // first.
            if (pr.materials.Length == 2
                && pr.materials[0].name == pr.materials[1].name) {
                Object.Destroy(pr.materials[1]);
                pr.materials = new Material[] { pr.materials[0] };
                pr.materials[0].SetFloat("_Intensity", 2.0f);
            }
            if (pr.materials.Length == 3
                && pr.materials[0].name == pr.materials[1].name
                && pr.materials[0].name == pr.materials[2].name) {
                Object.Destroy(pr.materials[1]);
                Object.Destroy(pr.materials[2]);
                pr.materials = new Material[] { pr.materials[0] };
                pr.materials[0].SetFloat("_Intensity", 3.0f);
            }
        }
        m_Particle.transform.parent = m_BattleWnd.m_BattleMainScreen;
        m_Particle.transform.position = m_Adventure.transform.position +
                Vector3.Scale(new Vector3(
                    m_EffectData.nParam[1],
                    m_EffectData.nParam[2],
                    m_EffectData.nParam[3]),
                m_Adventure.ScaleBase);
    }

    protected override void OnUpdate(float time) {
        // Becomes null once the particle object is destroyed, which ends this effect.
        if (m_Particle == null) {
            Destroy(this);
        }
    }
}
