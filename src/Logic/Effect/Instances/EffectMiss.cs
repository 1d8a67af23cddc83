using UnityEngine;

// The attack missed: the target steps back out of the blow and returns.
public class EffectMiss : EffectBase {

    private Vector3 m_Pos;
    private float m_fDuration = .3f;
    private float m_fDistance = 30.0f;

    protected override void OnStart() {
        m_Pos = m_Adventure.m_Animation.transform.localPosition;
    }

    protected override void OnUpdate(float time) {
        if (time >= m_fDuration) {
            m_Adventure.m_Animation.transform.localPosition = m_Pos;
            Destroy(this);
        } else {
            // backwards: heroes step left, mirrored enemies step right
            m_Adventure.m_Animation.transform.localPosition = m_Pos +
                Vector3.Scale(m_Adventure.ScaleBase, Vector3.left) * Mathf.Sin(time / m_fDuration * Mathf.PI) * m_fDistance;
        }
    }

    void OnDestroy() {
        if (m_bStarted && m_Adventure != null) {
            m_Adventure.m_Animation.transform.localPosition = m_Pos;
        }
    }
}
