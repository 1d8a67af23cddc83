/*
 * Slides the defender from where it is to a scaled offset from the position saved in Awake over
 * nParam[0] milliseconds, then puts it back at that saved position once no other move is left.
 */
using UnityEngine;

public class EffectDefenderMove : EffectBase {

    private Vector3 m_BackupPos;
    private Vector3 m_From;
    private Vector3 m_To;

    void Awake() {
        m_BackupPos = transform.position;
    }

    protected override void OnStart() {
        // When nParam[4] is set and the object has neither EffectHurt nor EffectDead, the effect
        // only applies to attack results listed by the object's EffectBuff.
        if (m_EffectData.nParam[4] != 0
                && GetComponent<EffectHurt>() == null
                && GetComponent<EffectDead>() == null) {
            EffectBuff eb = GetComponent<EffectBuff>();
            if (eb == null || !eb.m_AttackResults.Contains(m_Ar)) {
                Destroy(this);
                return;
            }
        }

        m_From = transform.position;
        m_To = m_BackupPos + Vector3.Scale(new Vector3(
                m_EffectData.nParam[1],
                m_EffectData.nParam[2],
                m_EffectData.nParam[3]),
            m_Adventure.ScaleBase);
        // Destroy the other EffectDefenderMove which are already started
        EffectDefenderMove[] ems = GetComponents<EffectDefenderMove>();
        // Only the newest move drives the position; older started ones are removed so they cannot
        // pull it elsewhere.
        foreach (EffectDefenderMove em in ems) {
            if (em != this && em.m_bStarted) {
                Destroy(em);
            }
        }

      

    }

    protected override void OnUpdate(float time) {
        if (time * 1000 < m_EffectData.nParam[0]) {
            // Example: with nParam[0] = 200, at 0.1 s the defender is halfway from m_From to m_To.
            transform.position = Vector3.Lerp(m_From, m_To, time * 1000 / m_EffectData.nParam[0]);
        } else {
            transform.position = m_To;
        }

        if (time * 1000 >= m_EffectData.nParam[0]) {
            // If it is the only EffectDefenderMove, restore the position
            EffectDefenderMove[] ems = GetComponents<EffectDefenderMove>();
            if (ems.Length == 1 && ems[0] == this) {
                transform.position = m_BackupPos;
            }

            if (ems.Length == 1 && ems[0] == this 
                && GetComponent<EffectDefenderReborn>() != null) {

                transform.localScale = Vector3.zero;
            }

            Destroy(this);
        }
    }
}
