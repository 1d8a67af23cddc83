/*
 * Plays the adventurer's cast animation, or its attack animation when no cast frames exist, and
 * removes other started EffectAttack or EffectCast components. Once playback ends and nParam[0]
 * has elapsed, it returns the adventurer to idle and removes itself.
 */
using UnityEngine;

public class EffectCast : EffectBase
{
	public EffectCast() : base()
	{
	}

	protected override void OnStart()
	{		
		m_Adventure.m_Animation.namePrefix = m_Adventure.m_pPrefix + "cast";
		
		if(m_Adventure.m_Animation.frames <= 0)
		{
			m_Adventure.m_Animation.namePrefix = m_Adventure.m_pPrefix + "atk";
		}
		
		m_Adventure.m_Animation.loop = false;
		m_Adventure.m_Animation.framesPerSecond = m_EffectData.nParam[1]==0? 9 : m_EffectData.nParam[1];  // 시전 속도
		m_Adventure.m_Animation.enabled = true;
		
		// param 2,3 >> 각 0 초과일 때만 동작
		if(m_EffectData.nParam[2]>0 || m_EffectData.nParam[3]>0)
		{
			// nParam[2] and nParam[3] are 1-based first and last frames, and 0 means the clip
			// edge; e.g. 3 and 0 give Cut(2, frames - 1).
			m_Adventure.m_Animation.Cut((m_EffectData.nParam[2]>0)? m_EffectData.nParam[2]-1 :0, 
			(m_EffectData.nParam[3]>0)? m_EffectData.nParam[3]-1 : m_Adventure.m_Animation.frames-1);
		}
		
		// m_EffectAttack, m_EffectCast  여러개 붙지 않도록 삭제시킴
		EffectAttack[] effectAttacks = GetComponents<EffectAttack>();
		foreach(EffectAttack effectAttack in effectAttacks)
		{	
			if(effectAttack == this) 					continue;	
			if(effectAttack.m_bStarted == false) 		continue;
			
			Destroy(effectAttack);
		}				
		
		EffectCast[] effectCasts = GetComponents<EffectCast>();
		foreach(EffectCast effectCast in effectCasts)
		{
			if(effectCast == this) 					continue;	
			if(effectCast.m_bStarted == false) 		continue;
			
			Destroy(effectCast);
		}
	}
	
	protected override void OnUpdate(float time)
	{
		if(m_Adventure.m_Animation.frames > 0 && m_Adventure.m_Animation.enabled == true)
		{	
			return;
		}
		// nParam[0] is compared with time * 1000; e.g. 500 waits until time reaches 0.5.
		if (time*1000 < m_EffectData.nParam[0])
		{
			return;
		}
		
		m_Adventure.Idle();
		Destroy(this);
	}
}
