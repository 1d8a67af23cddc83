/*
 * Plays a one-shot attack animation on the adventurer, removes attack and cast effects already
 * running on the same object, and plays a hero voice clip. Once the animation has stopped and the
 * minimum duration has passed, it returns the adventurer to idle and removes itself.
 */
using UnityEngine;

public class EffectAttack : EffectBase
{
    protected override void OnStart()
    {
        m_Adventure.m_Animation.namePrefix = m_Adventure.m_pPrefix + "atk";
        m_Adventure.m_Animation.loop = false;
        // A zero frame rate falls back to 9 frames per second.
        m_Adventure.m_Animation.framesPerSecond = m_EffectData.nParam[1] == 0 ? 9 : m_EffectData.nParam[1];
        m_Adventure.m_Animation.enabled = true;
        // Parameters 2 and 3 are 1-based start and end frames, where 0 means the clip's edge. For
        // example, 3 and 0 give Cut(2, frames-1).
        if (m_EffectData.nParam[2] > 0 || m_EffectData.nParam[3] > 0)
            m_Adventure.m_Animation.Cut(m_EffectData.nParam[2] > 0 ? m_EffectData.nParam[2] - 1 : 0,
                                       m_EffectData.nParam[3] > 0
                                           ? m_EffectData.nParam[3] - 1
                                           : m_Adventure.m_Animation.frames - 1);
        // Effects that started earlier on this object are destroyed, so only this newest attack
        // drives the animation.
        EffectAttack[] Attacks = GetComponents<EffectAttack>();
        foreach (EffectAttack Attack in Attacks)
            if (Attack != this && Attack.m_bStarted)
                Destroy(Attack);
        EffectCast[] Casts = GetComponents<EffectCast>();
        foreach (EffectCast Cast in Casts)
            if (Cast != this && Cast.m_bStarted)
                Destroy(Cast);
        var clip = default(AudioClip);
        clip = GData.PlayerParams.GetHeroVoiceClip(m_Adventure.m_pPrefix, 7);
        if (clip != null)
            NGUITools.PlaySound(clip);
    }

    protected override void OnUpdate(float time)
    {
        if (!m_Adventure.m_Animation.enabled)
        {
            // Parameter 0 is a minimum duration in milliseconds, so idle waits until it has passed
            // even if the animation has already stopped.
            if ((time*1000) < m_EffectData.nParam[0])
                return;
            m_Adventure.Idle();
            Destroy(this);
        }
    }
}
