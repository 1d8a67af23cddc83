using UnityEngine;

// Added to a particle object shown under the scaled UI root: particle sizes and speeds
// are given in world units, so they are multiplied once by the object's world scale to
// keep the effect the size of the window it plays over.
public class ParticleScaler : MonoBehaviour
{
	bool m_Scaled = false;

	void Start()
	{
		if (m_Scaled)
			return;
		m_Scaled = true;
		float scale = transform.lossyScale.x;
		if (scale <= 0f || scale == 1f)
			return;
		foreach (ParticleSystem ps in GetComponents<ParticleSystem>())
		{
			ps.startSize *= scale;
			ps.startSpeed *= scale;
		}
		foreach (ParticleEmitter pe in GetComponents<ParticleEmitter>())
		{
			pe.minSize *= scale;
			pe.maxSize *= scale;
			pe.worldVelocity *= scale;
			pe.localVelocity *= scale;
			pe.rndVelocity *= scale;
		}
	}
}
