using UnityEngine;

// A new wave of monsters comes in: each one slides in from beyond the right edge to its place.
public class EffectMonster : EffectBase {

    private Vector3 m_Pos;
    private Vector3 m_From;
    private float m_fDuration = .5f;

    void Awake() {
        m_Pos = transform.localPosition;
        m_From = m_Pos + Vector3.right * 600.0f;
        transform.localPosition = m_From;
    }

    protected override void OnStart() {
        m_Adventure.Idle();
    }

    protected override void OnUpdate(float time) {
        if (time >= m_fDuration) {
            transform.localPosition = m_Pos;
            Destroy(this);
        } else {
            transform.localPosition = Vector3.Lerp(m_From, m_Pos, Mathf.Sin(time / m_fDuration * Mathf.PI * .5f));
        }
    }

    void OnDestroy() {
        transform.localPosition = m_Pos;
    }
}
