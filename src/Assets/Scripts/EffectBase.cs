/*
 * Base for timed battle effects: it waits out a per-effect start delay, then calls OnStart once
 * and calls OnUpdate on each later frame with the time elapsed since the delay ended.
 */
using UnityEngine;
using FY.GameData;
using static BattleAI;

public class EffectBase : MonoBehaviour
{
    protected BattleWnd m_BattleWnd;
    protected AdventurerControll m_Adventure;
    protected float m_fStartTime;
    public bool m_bStarted;
    public _EFFECTDATA_ m_EffectData;
    public ActionResult m_Ar;
    public float m_fEnableTime = 0;
	/// <summary>
	/// Both lookups expect the effect to sit on an adventurer's object inside a BattleWnd
	/// hierarchy. Effects with no data, or with no positive delay, start here immediately.
	/// </summary>
	private void Start () 
    {
        m_BattleWnd = NGUITools.FindInParents<BattleWnd>(gameObject);
        m_Adventure = GetComponent<AdventurerControll>();
        m_fStartTime = Time.time;
        if (m_EffectData == null || m_EffectData.nStartTime <= 0)
        {
            m_bStarted = true;
            OnStart();
        }
	}
    private void Update()
    {
        // nStartTime is in milliseconds. For example, 500 keeps time negative until 0.5 s after
        // Start; OnStart runs in that frame and OnUpdate from the next one, and m_bStarted keeps
        // OnStart from running twice.
        float time = Time.time - m_fStartTime;
        if (m_EffectData != null)
        {
            time -= m_EffectData.nStartTime / 1000.0f;
        }
        if (!m_bStarted && time >= 0)
        {
            m_bStarted = true;
            OnStart();
        }
        else if (time >= 0)
        {
            OnUpdate(time);
        }
    }
    protected virtual void OnStart()
    {

    }
    protected virtual void OnUpdate(float time)
    {
    }
    public virtual ParticleEmitter GetParticleEmitter()
    {
        return null;
    }
    public virtual ParticleAnimator GetParticleAnimator()
    {
        return null;
    }
    public virtual ParticleRenderer GetParticleRenderer()
    {
        return null;
    }

    public virtual bool IsMirror()
    {
        return true;
    }
}
