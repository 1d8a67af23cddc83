/*
 * Spawns a particle prefab for an attack effect and places it relative to the adventurer this
 * component sits on. EffectBase calls OnStart once the effect's start delay has passed. OnStart
 * may first cancel the effect unless some defender of the attack shows it was hit. It then loads
 * and instantiates the prefab, collapses duplicated renderer materials, and parents the emitter
 * under the battle screen. OnUpdate afterwards removes this component once the emitter is gone.
 */
using UnityEngine;
using static BattleAI;

public class EffectAttackerParticle : EffectBase
{
    ParticleEmitter m_Particle;
    public override ParticleEmitter GetParticleEmitter()
    {
        return m_Particle;
    }
    public override ParticleAnimator GetParticleAnimator()
    {
        return m_Particle == null ? null : m_Particle.GetComponent<ParticleAnimator>();
    }
    public override ParticleRenderer GetParticleRenderer()
    {
        return m_Particle == null ? null : m_Particle.GetComponent<ParticleRenderer>();
    }
    /// <summary>
    /// A non-negative first parameter means mirrored, while the magnitude of the same value selects
    /// the prefab, so the sign carries only the mirror flag.
    /// </summary>
    public override bool IsMirror()
    {
        return m_EffectData.nParam[0] >= 0;
    }
    protected override void OnStart()
    {
        // When the fifth parameter is nonzero, the particle plays only if a defender is already
        // reacting to this same action result: its EffectBuff lists the result, or it carries an
        // EffectHurt or EffectDead component. Otherwise the component removes itself before
        // loading anything.
        if (m_EffectData.nParam[4] != 0)
        {
            AttackResult ar = m_Ar as AttackResult;
            bool bHurt = false;
            foreach (var defender in ar.defenders)
            {
                AdventurerControll controll = m_BattleWnd.GetControllByIndex(defender);
                if (controll == null) continue;
                EffectBuff buff = controll.GetComponent<EffectBuff>();
                if (buff != null && buff.m_AttackResults.Contains(m_Ar))
                {
                    bHurt = true;
                    break;
                }
                if (controll.GetComponent<EffectHurt>() != null || controll.GetComponent<EffectDead>() != null)
                {
                    bHurt = true;
                    break;
                }
            }
            if (!bHurt)
            {
                Destroy(this);
                return;
            }
        }
        // Both the folder and the file name use the zero-padded absolute value, so nParam[0] = -12
        // gives Data/par0012/par0012.
        GameObject particleEffect = GData.dataLoadManager.LoadObject("Data/par" + string.Format("{0:0000}", Mathf.Abs(m_EffectData.nParam[0])) + "/par" + string.Format("{0:0000}", Mathf.Abs(m_EffectData.nParam[0])));
       
        if (particleEffect == null)
        {
            Destroy(this);
            return;
        }
        particleEffect = (GameObject)Object.Instantiate(particleEffect);
        // Mirrored effects take the adventurer's ScaleBase so they flip with it, and unmirrored
        // ones keep unit scale.
        particleEffect.transform.localScale = IsMirror() ? m_Adventure.ScaleBase : Vector3.one;
        particleEffect.layer = LayerMask.NameToLayer("Battle");
        particleEffect.AddComponent<ParticleScaler>();
        particleEffect.SetActive(true);
        m_Particle = particleEffect.GetComponent<ParticleEmitter>();
        // Without an emitter the instantiated object would be left behind, so it is destroyed
        // together with this component.
        if (m_Particle == null)
        {
            Destroy(particleEffect);
            Destroy(this);
            return;
        }
        ParticleRenderer renderer = GetParticleRenderer();
        if (renderer != null)
        {
            renderer.maxParticleSize = 2;
            // Two or three materials with the same name are collapsed into the first one, and its
            // _Intensity is set to the original count, 2 or 3.
            if (renderer.materials.Length == 2 && renderer.materials[0].name == renderer.materials[1].name)
            {
                Destroy(renderer.materials[1]);
                renderer.materials = new Material[] { renderer.materials[0] };
                renderer.materials[0].SetFloat("_Intensity", 2);
            }
            if (renderer.materials.Length == 3 && renderer.materials[0].name == renderer.materials[1].name && renderer.materials[0].name == renderer.materials[2].name)
            {
                Destroy(renderer.materials[1]);
                Destroy(renderer.materials[2]);
                renderer.materials = new Material[] { renderer.materials[0] };

                renderer.materials[0].SetFloat("_Intensity", 3);
            }
        }

        m_Particle.transform.parent = m_BattleWnd.m_BattleMainScreen;
        // The offset in parameters 1 to 3 is multiplied component-wise by ScaleBase, so it flips
        // along with the adventurer. For example, ScaleBase (-1,1,1) with offset (2,0,0) places
        // the emitter at x minus 2 from the adventurer.
        m_Particle.transform.position = m_Adventure.transform.position + Vector3.Scale(m_Adventure.ScaleBase, new Vector3(m_EffectData.nParam[1], m_EffectData.nParam[2], m_EffectData.nParam[3]));

    }

    protected override void OnUpdate(float time)
    {
        // Once the emitter has been destroyed, Unity's null comparison reports it as null, and
        // this component removes itself.
        if (m_Particle == null)
        {
            Destroy(this);
        }
    }
}
