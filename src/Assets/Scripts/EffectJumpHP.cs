/*
 * Shows a floating number or Miss for an attack result: OnStart clones the cached HP label and
 * sets its text, size, color and a per-hit start offset, OnUpdate moves and fades it for half a
 * second, and OnDestroy removes the label.
 */
using UnityEngine;
using static BattleAI;

public class EffectJumpHP: EffectBase
{
    UILabel m_Text;
    Vector3 m_JumpStart = new Vector3(0, 100, -500);
    Vector3 m_JumpEnd = new Vector3(0, 180, -500);
    protected override void OnStart ()
    {
        
        m_Text = (UILabel)Instantiate(m_BattleWnd.m_CachedHP);
        m_Text.transform.parent = transform;
        m_Text.transform.localPosition = m_JumpStart;
        m_Text.gameObject.SetActive(true);
        if(m_Ar is MissResult)
        {
            m_Text.text = "Miss";
        }
        else if(m_Ar is HPResult)
        {
            m_Text.text = (m_Ar as HPResult).delta.ToString();
        }
        else
        {
            Destroy(this);
        }

        HPResult hr = m_Ar as HPResult;
        if(hr != null && hr.critical)
        {
            // Critical results are drawn 1.5 times larger in x and y.
            m_Text.transform.localScale = Vector3.Scale(m_Text.transform.localScale, new Vector3(1.5f,1.5f,1.0f));
        }


        // Green for a positive delta, red for a negative one, white for zero or Miss.
        if(hr == null || hr.delta == 0)
            m_Text.color = Color.white;
        else if(hr.delta > 0)
            m_Text.color =TELRELIN.Utility.NewColor(82,254,84,255);
        else
            m_Text.color =TELRELIN.Utility.NewColor(255,56,63,255);
        if(m_Ar is HPResult)
        {
            // Adds 0.2 to m_fStartTime for each hit index.
            m_fStartTime += (m_Ar as HPResult).hit * 0.2f ;
        }
        m_Text.alpha = 0;
    }

    protected override void OnUpdate (float time)
    {
        // Rises along a sine arc that would peak at 0.4 s; at 0.5 s it is still about 92% of the
        // way up.
        m_Text.transform.localPosition = Vector3.Lerp(m_JumpStart, m_JumpEnd, Mathf.Sin(time/0.8f * Mathf.PI));

        // Fades from 1 to 0 over 0.5 s; at 0.25 s alpha is 0.5^0.4, about 0.76.
        m_Text.alpha = Mathf.Pow( 1f - time / 0.5f , 0.4f);

        if(time >= 0.5f)
        {
            Destroy(this);
        }
    }

    void OnDestroy()
    {
        if(m_Text != null)
        {
            Destroy(m_Text.gameObject);
        }
    }
}
