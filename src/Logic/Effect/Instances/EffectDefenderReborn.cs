/*
 * Runs EffectReborn's start for a defender behind the same nParam[4] buff gate as the other
 * defender effects, after saving the starting scale into m_Scale in Awake and removing every
 * EffectDefenderMove so none can move it or zero its scale.
 */
using UnityEngine;

public class EffectDefenderReborn : EffectReborn {

    void Awake() {
        m_Scale = transform.localScale;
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
        EffectDefenderMove[] ems = GetComponents<EffectDefenderMove>();
        foreach (EffectDefenderMove em in ems) {
            Destroy(em);
        }

        // Force execute func of its parent class
        base.OnStart();
    }
}
