/*
 * Redraws the shield row from the ShieldResult as soon as it starts. With an m_EffectType other
 * than 0 it also clones the cached shield sprite under this object as a burst. The burst doubles
 * in size and fades out over 0.4 s, and is destroyed with the effect.
 */
using UnityEngine;

// The shields changed: the used shield (m_EffectType 1 common, 2 damage, else life) bursts and the row is redrawn.
public class EffectShield : EffectBase {

    public int m_EffectType = 0;

    private UISprite m_Burst;
    private Vector3 m_Scale;
    private float m_fDuration = .4f;

    protected override void OnStart() {
        BattleAI.ShieldResult sr = m_Ar as BattleAI.ShieldResult;
        if (sr == null) {
            Destroy(this);
            return;
        }
        // The row is updated before the type check, so type 0 still redraws it, just without a
        // burst.
        m_BattleWnd.UpdateShield(sr);

        if (m_EffectType == 0) {
            Destroy(this);
            return;
        }
        m_Burst = Object.Instantiate(m_BattleWnd.m_CachedShield) as UISprite;
        m_Burst.transform.parent = transform;
        m_Burst.spriteName = m_EffectType == 1 ? "0536" : m_EffectType == 2 ? "0537" : "0538";
        m_Burst.transform.localPosition = new Vector3(-70, 35, -12);
        m_Burst.transform.localScale = m_Scale = new Vector3(30, 30, 1);
        m_Burst.gameObject.layer = gameObject.layer;
        m_Burst.gameObject.SetActive(true);
    }

    protected override void OnUpdate(float time) {
        if (time >= m_fDuration) {
            Destroy(this);
        } else {
            // At 0.2 s the burst is 1.5 times its 30-unit size, that is 45, at alpha 0.5.
            m_Burst.transform.localScale = m_Scale * (1.0f + time / m_fDuration);
            m_Burst.alpha = 1.0f - time / m_fDuration;
        }
    }

    void OnDestroy() {
        if (m_Burst != null) {
            Object.Destroy(m_Burst.gameObject);
        }
    }
}
