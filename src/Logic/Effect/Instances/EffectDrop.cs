/*
 * Shows a drop sprite popping out of the adventurer for one second: it fades in, arcs up and left
 * while spinning and growing, squashes after landing and fades out. OnDestroy removes it and
 * refreshes the drop counter text.
 */
using UnityEngine;

public class EffectDrop : EffectBase {

    private UISprite m_Drop;
    private Vector3 m_PosBegin;
    private Vector3 m_PosEnd;
    private Vector3 m_Scale;

    protected override void OnStart() {
        m_Drop = Instantiate(m_BattleWnd.m_CachedDrop) as UISprite;
        m_Drop.transform.parent = m_BattleWnd.m_BattleMainScreen;
        m_Drop.transform.position = m_Adventure.transform.position;
        m_Drop.alpha = 0.0f;
        m_Drop.gameObject.layer = gameObject.layer;
        m_Drop.gameObject.SetActive(true);
        m_PosBegin = m_Adventure.transform.position + new Vector3(0, 0, -200);
        m_PosEnd = m_Adventure.transform.position + new Vector3(0, 70, -200);
        m_Scale = m_Drop.transform.localScale;

        AudioClip clip = GData.dataLoadManager.LoadAsAudioClip("Data/snd909");
        if (clip != null) {
            NGUITools.PlaySound(clip);
        }
    }

    protected override void OnUpdate(float time) {
        if (time < 0.3f) {
            m_Drop.alpha = time / 0.3f;
        } else if (time > 0.8f) {
            m_Drop.alpha = 1.0f - (time - 0.8f) / 0.2f;
        } else {
            m_Drop.alpha = 1.0f;
        }

        if (time < 0.4f) {
            // Over u = time / 0.4 the arc takes sin from 45 to 180 degrees: it starts about 49
            // units above m_PosBegin, peaks at 70 when u is one third, and lands back at
            // m_PosBegin's height, 80 units left.
            m_Drop.transform.position = Vector3.Lerp(m_PosBegin, m_PosEnd, Mathf.Sin(time / 0.4f * 3 * Mathf.PI / 4 + Mathf.PI / 4))
                        + Vector3.left * (time / 0.4f * 80);
        } else if (m_Drop.pivot != UIWidget.Pivot.Bottom) {
            m_Drop.transform.position = m_PosBegin + Vector3.left * 80;
        }

        if (time >= 0.4f) {
            m_Drop.pivot = UIWidget.Pivot.Bottom;
        }

        if (time < 0.3f) {
            m_Drop.transform.localScale = m_Scale * (0.5f + time / 0.3f / 2);
        } else if (time < 0.4f) {
            m_Drop.transform.localScale = m_Scale;
        } else if (time < 0.6f) {
            // At 0.45 s the height scale is 0.6 and at 0.55 s it is 1.4, giving one
            // squash-and-stretch cycle.
            m_Drop.transform.localScale = Vector3.Scale(
                m_Scale,
                new Vector3(1, 1 - Mathf.Sin((time - 0.4f) / 0.2f * 2 * Mathf.PI) * .4f, 1));
        } else {
            m_Drop.transform.localScale = m_Scale;
        }

        if (time < 0.4f) {
            m_Drop.transform.rotation = Quaternion.Euler(0, 0, 180 + time / 0.4f * 180);
        } else {
            m_Drop.transform.rotation = Quaternion.identity;
        }

        if (time >= 1.0f) {
            Destroy(this);
        }
    }

    void OnDestroy() {
        if (m_Drop != null) {
            Object.Destroy(m_Drop.gameObject);
        }
        m_BattleWnd.m_DropCount.text = ":" + m_BattleWnd.m_BattleAI.m_Drops.Count.ToString();
    }
}
