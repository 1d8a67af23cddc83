/*
 * Shakes an adventurer's animation and shadow sideways for 0.3 s after playing hero voice clip 6.
 * It then holds them at their Awake positions with the animation disabled until no
 * EffectDefenderScale, Move or Reborn remains, before re-enabling the animation and removing
 * itself.
 */
using UnityEngine;

public class EffectHurt : EffectBase {

    protected Vector3 m_Pos;
    protected Vector3 m_ShadowPos;

    void Awake() {
        m_Adventure = GetComponent<AdventurerControll>();
        m_Pos = m_Adventure.m_Animation.transform.position;
        m_ShadowPos = m_Adventure.m_Shadow.transform.position;
    }

    protected override void OnStart() {
        m_Adventure.m_Animation.enabled = false;

        AudioClip clip = null;

        clip = GData.PlayerParams.GetHeroVoiceClip(m_Adventure.m_pPrefix, 6);
        if (clip != null) {
            NGUITools.PlaySound(clip);
        }
    }

    protected override void OnUpdate(float time) {
        if (time < 0.3f) {
            // sin(u * 3π) gives one and a half swings of up to 10 units, scaled by ScaleBase so
            // the direction follows it.
            Vector3 offset = Vector3.Scale(m_Adventure.ScaleBase, Vector3.right * Mathf.Sin(time / .3f * Mathf.PI * 3) * 10);
            m_Adventure.m_Animation.transform.position = m_Pos + offset;
            m_Adventure.m_Shadow.transform.position = m_ShadowPos + offset;
        } else {
            m_Adventure.m_Animation.transform.position = m_Pos;
            m_Adventure.m_Shadow.transform.position = m_ShadowPos;
            // Returning keeps the effect alive, so the next update checks again.
            if (GetComponent<EffectDefenderScale>() != null) {
                return;
            }
            if (GetComponent<EffectDefenderMove>() != null) {
                return;
            }
            if (GetComponent<EffectDefenderReborn>() != null) {
                return;
            }

            m_Adventure.m_Animation.enabled = true;
            Destroy(this);
        }
    }
}
