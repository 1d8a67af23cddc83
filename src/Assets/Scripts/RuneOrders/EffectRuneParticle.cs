using UnityEngine;

// The rune particle that flies from the rune board (m_StartPos) to the adventurer it
// powers (m_EndPos), in its parent's local space; it switches itself off on arrival,
// which tells SkillOrderSet.RunePartical to play the hit particle there.
public class EffectRuneParticle : MonoBehaviour
{
	public Vector3 m_StartPos;
	public Vector3 m_EndPos;
	public float m_FlyTime = 0.5f;

	float m_StartTime;

	void Start()
	{
		m_StartTime = Time.time;
		transform.localPosition = m_StartPos;
	}

	void Update()
	{
		float rate = m_FlyTime > 0f ? (Time.time - m_StartTime) / m_FlyTime : 1f;
		if (rate >= 1f)
		{
			transform.localPosition = m_EndPos;
			enabled = false;
			return;
		}
		transform.localPosition = Vector3.Lerp(m_StartPos, m_EndPos, rate);
	}
}
