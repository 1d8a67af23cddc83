/*
 * Plays a revive. OnStart shows the object, resets its animation pose, idles it and shrinks it to
 * zero. OnUpdate then grows it along a quarter sine to its saved scale over nParam[0] ms (0.5 s
 * when that is not positive) and removes itself.
 */
using UnityEngine;

// A dead hero or monster stands up again: shown again, it grows back from nothing to its scale.
public class EffectReborn : EffectBase {

    protected Vector3 m_Scale = Vector3.zero;
    private float m_fDuration = .5f;

    protected override void OnStart() {
        // A scale already held is kept, so the target scale is taken only the first time.
        if (m_Scale == Vector3.zero) {
            m_Scale = transform.localScale;
        }
        if (m_EffectData != null && m_EffectData.nParam[0] > 0) {
            m_fDuration = m_EffectData.nParam[0] / 1000.0f;
        }
        gameObject.SetActive(true);
        m_Adventure.m_Animation.transform.localPosition = Vector3.zero;
        m_Adventure.m_Animation.transform.rotation = Quaternion.identity;
        m_Adventure.Idle();
        transform.localScale = Vector3.zero;

        AudioClip clip = GData.dataLoadManager.LoadAsAudioClip("Data/snd904");
        if (clip != null) {
            NGUITools.PlaySound(clip);
        }
    }

    protected override void OnUpdate(float time) {
        if (time >= m_fDuration) {
            transform.localScale = m_Scale;
            Destroy(this);
        } else {
            transform.localScale = m_Scale * Mathf.Sin(time / m_fDuration * Mathf.PI * .5f);
        }
    }

    void OnDestroy() {
        // Puts the full scale back if the effect is removed before it finishes growing.
        if (m_Scale != Vector3.zero) {
            transform.localScale = m_Scale;
        }
    }
}
