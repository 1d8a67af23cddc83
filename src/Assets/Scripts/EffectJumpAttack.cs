/*
 * Plays a jump attack for this adventurer. OnStart prepares the attack sprite animation, picks the
 * target controller from the attack result, and stores the start position, landing position and
 * attack duration. OnUpdate then steps through time windows: an arcing jump to the target, the
 * attack animation, a 150 ms arcing jump back, and finally a reset to idle and self-destruction.
 */
using UnityEngine;
using static BattleAI;

public class EffectJumpAttack: EffectBase
{
    float m_lastTime;
    float m_attackTime;
    /// <summary>
    /// Staying at Vector3.zero means no target was found, and OnUpdate ends the effect at once.
    /// </summary>
    private Vector3 m_Target = Vector3.zero;
    private Vector3 m_Pos = Vector3.zero; 

    protected override void OnStart ()
    {
        m_Adventure.m_Animation.namePrefix = m_Adventure.m_pPrefix + "atk";
        // nParam[1] is the frame rate, defaulting to 9 when it is zero.
        m_Adventure.m_Animation.framesPerSecond = m_EffectData.nParam[1] == 0 ? 9 : m_EffectData.nParam[1];
        m_Adventure.m_Animation.loop = false;
        // Left disabled with the first atk frame shown, so the animation starts only when the jump
        // lands.
        m_Adventure.m_Animation.enabled = false;
        m_Adventure.m_Animation.GetComponent<UISprite>().spriteName = m_Adventure.m_pPrefix + "atk01";
        m_Adventure.m_Animation.GetComponent<UISprite>().MakePixelPerfect();
		AttackResult ar = m_Ar as AttackResult;
        AdventurerControll ac = null;
        if(ar == null)
        {
            ac = null;
        }
        else
        {
            if(ar.defenders.Count <= 0)
            {
                ac = null;
            }
            else if(ar.defenders.Count ==1)
            {
                ac = m_BattleWnd.GetControllByIndex(ar.defenders[0]);
            }
            else if(ar.owner < m_BattleWnd.m_CreateBattle.heros.Length)
            {
                ac = m_BattleWnd.m_Enemys[1];
            }
            else
            {
                ac = m_BattleWnd.m_Adventurers[1];
            }
        }

        if(ac != null)
        {
            // Lands nParam[4] away from the target on the attacker's side, raised by nParam[5] and
            // shifted by nParam[6] in z; e.g. attacker x = -3 and target x = 2 give sign -1, so x
            // = 2 - nParam[4].
            m_Target = ac.transform.position + new Vector3(Mathf.Sign( transform.position.x - ac.transform.position.x) * m_EffectData.nParam[4], (float)m_EffectData.nParam[5], (float)m_EffectData.nParam[6]);
        }
        m_Pos = transform.position;

        // The attack lasts the longer of nParam[0] ms and one play of the animation; e.g. 9 frames
        // at 9 fps with nParam[0] = 600 gives max(0.6, 1) = 1 second.
        m_attackTime = Mathf.Max(m_EffectData.nParam[0]/1000f, ((float)m_Adventure.m_Animation.frames )/ (float)m_Adventure.m_Animation.framesPerSecond) ;

        AudioClip acj = null;
        acj = GData.PlayerParams.GetHeroVoiceClip(m_Adventure.m_pPrefix, 7);
        if (acj != null) NGUITools.PlaySound(acj);
    }

    protected override void OnUpdate (float time)
    {
        if(m_Target == Vector3.zero)
        {
            transform.position = m_Pos;
            m_Adventure.Idle();
            Destroy(this);
            return ;
        }
        

        if(time < m_EffectData.nParam[2]/1000f)// jump to Target
        {
            transform.position = Vector3.Lerp(m_Pos, m_Target, time * 1000 / m_EffectData.nParam[2]);
            // Vertical arc of height nParam[3], peaking halfway through the nParam[2] ms jump.
            float shake = Mathf.Sin( time * 1000 / m_EffectData.nParam[2] * Mathf.PI) * m_EffectData.nParam[3];
            m_Adventure.m_Animation.transform.localPosition = new Vector3(m_Adventure.m_Animation.transform.localPosition.x ,shake , m_Adventure.m_Animation.transform.localPosition.z);
        }
        else if(m_lastTime < m_EffectData.nParam[2]/1000f && time < m_EffectData.nParam[2]/1000f + m_attackTime)//attack anim 
        {
            m_Adventure.m_Animation.enabled = true;
            m_Adventure.m_Animation.transform.localPosition = new Vector3(m_Adventure.m_Animation.transform.localPosition.x ,0 , m_Adventure.m_Animation.transform.localPosition.z);
        }
        else if(time < m_EffectData.nParam[2]/1000f + m_attackTime)//attack wait
        {

        }
        else if(time < m_EffectData.nParam[2]/1000f + m_attackTime + 0.15f)//jump back to start
        {
            m_Adventure.m_Animation.enabled = false;
            m_Adventure.m_Animation.GetComponent<UISprite>().spriteName = m_Adventure.m_pPrefix + "fight01";
            m_Adventure.m_Animation.GetComponent<UISprite>().MakePixelPerfect();
            transform.position = Vector3.Lerp(m_Target, m_Pos, (time  * 1000 - m_EffectData.nParam[2] - m_attackTime * 1000)/150);
            // Same arc shape over the fixed 150 ms return, with a height of 150.
            float shake  = Mathf.Sin((time  * 1000 - m_EffectData.nParam[2] - m_attackTime * 1000)/150 * Mathf.PI) * 150;
            m_Adventure.m_Animation.transform.localPosition = new Vector3(m_Adventure.m_Animation.transform.localPosition.x ,shake , m_Adventure.m_Animation.transform.localPosition.z);
        }
        else
        {
            transform.position = m_Pos ;
            m_Adventure.m_Animation.transform.localPosition = new Vector3(m_Adventure.m_Animation.transform.localPosition.x ,0 , m_Adventure.m_Animation.transform.localPosition.z);
            m_Adventure.Idle();
            Destroy(this);
        }
        m_lastTime = time;
    }
}
