/*
 * Tweens the hero HP bar and text from the value currently shown to m_BattleAI.m_HerosHP, reading
 * the old value back from the text. On a loss, clones of the active hero HP sprites are placed
 * behind the originals; OnUpdate darkens clones 1 and 2 from gray to black, and OnDestroy removes
 * all clones.
 */
using UnityEngine;

public class EffectDecayHeroHP : EffectBase {

    private int m_OldHP = 0;
    private UISprite m_Decay1 = null;
    private UISprite m_Decay2 = null;
    private UISprite m_Decay3 = null;

    protected override void OnStart() {
        string[] hps = m_BattleWnd.m_HeroHPText.text.Split('/');
        // Expects the text as "current/max"; int.Parse throws if the part before the slash is not
        // an integer.
        m_OldHP = int.Parse(hps[0]);
        
        if (m_BattleWnd.m_BattleAI.m_HerosHP < m_OldHP){
            if (m_BattleWnd.m_HeroHP1.gameObject.activeInHierarchy) {
                m_Decay1 = Instantiate(m_BattleWnd.m_HeroHP1) as UISprite;
                m_Decay1.transform.parent = m_BattleWnd.m_HeroHP1.transform.parent;
                m_Decay1.transform.position += Vector3.forward * 2;
            }
            if (m_BattleWnd.m_HeroHP2.gameObject.activeInHierarchy) {
                m_Decay2 = Instantiate(m_BattleWnd.m_HeroHP2) as UISprite;
                m_Decay2.transform.parent = m_BattleWnd.m_HeroHP2.transform.parent;
                m_Decay2.transform.position += Vector3.forward * 2;
            }
            if (m_BattleWnd.m_HeroHP3.gameObject.activeInHierarchy) {
                m_Decay3 = Instantiate(m_BattleWnd.m_HeroHP3) as UISprite;
                m_Decay3.transform.parent = m_BattleWnd.m_HeroHP3.transform.parent;
                m_Decay3.transform.position += Vector3.forward * 2;
            }

        }
    }

    protected override void OnUpdate(float time) {
        // Duration is 1.5 s times the change as a share of max HP: 800 to 500 of 1000 takes 0.45
        // s, and no change finishes at once.
        float delta = Mathf.Abs(
            (float)(m_BattleWnd.m_BattleAI.m_HerosHP - m_OldHP)
                / m_BattleWnd.m_BattleAI.m_HerosMaxHP) * 1.5f;
        if (time >= delta) {
            m_BattleWnd.SetHeroHPBar((long)(m_BattleWnd.m_BattleAI.m_HerosHP));
            m_BattleWnd.SetHeroHPText(m_BattleWnd.m_BattleAI.m_HerosHP);
            Destroy(this);
        } else {
         
            // The bar follows a square-root curve while the text moves in 0.1 s steps: at 0.27 s
            // the bar shows 567 and the text uses 0.2 / 0.45, showing 666.
            m_BattleWnd.SetHeroHPBar((long)(int)(Mathf.Lerp(m_OldHP, m_BattleWnd.m_BattleAI.m_HerosHP, Mathf.Pow(time / delta, .5f))));
            m_BattleWnd.SetHeroHPText((int)Mathf.Lerp(m_OldHP, m_BattleWnd.m_BattleAI.m_HerosHP, 
                (int)(time / 0.1f ) * 0.1f/ delta));

            if (m_Decay1 != null) {
                m_Decay1.color = Color.Lerp(Color.gray, Color.black, time / delta);
            }
            if (m_Decay2 != null) {
                m_Decay2.color = Color.Lerp(Color.gray, Color.black, time / delta);
            }
        }

    }

    void OnDestroy() {
        if (m_Decay1 != null) {
            Object.Destroy(m_Decay1.gameObject);
        }
        if (m_Decay2 != null) {
            Object.Destroy(m_Decay2.gameObject);
        }
        if (m_Decay3 != null) {
            Object.Destroy(m_Decay3.gameObject);
        }
    }
}
