/*
 * Shakes the battle camera and background for nParam[0] milliseconds: x and y follow sines with
 * amplitudes nParam[1] and nParam[2] over nParam[3] and nParam[4] half-cycles, so 4 gives two full
 * swings. OnDestroy resets the camera to the origin and restores the background's position, UV
 * rect and wrap mode.
 */
using UnityEngine;

public class EffectEarthQuake : EffectBase {

    private Vector3 m_Pos;
    private TextureWrapMode m_WrapMode;

    protected override void OnStart() {
        m_Pos = m_BattleWnd.m_Background.transform.position;
        m_WrapMode = m_BattleWnd.m_Background.mainTexture.wrapMode;
        m_BattleWnd.m_Background.mainTexture.wrapMode = TextureWrapMode.Clamp;
    }

    protected override void OnUpdate(float time) {

        if (time * 1000f > m_EffectData.nParam[0]) {
            Destroy(this);
        } else {
            float x = Mathf.Sin(time * 1000 / m_EffectData.nParam[0] * Mathf.PI * m_EffectData.nParam[3]) * m_EffectData.nParam[1];
            float y = Mathf.Sin(time * 1000 / m_EffectData.nParam[0] * Mathf.PI * m_EffectData.nParam[4]) * m_EffectData.nParam[2];

            GData.m_CameraBattle.transform.position = new Vector3(x, y, 0);
            m_BattleWnd.m_Background.transform.position = m_Pos + new Vector3(x, y, 0);
            // Offsets become fractions of the visible view, 2 * orthographicSize * aspect wide and
            // 2 * orthographicSize high; the Clamp mode set on start stops the shifted UVs from
            // wrapping.
            m_BattleWnd.m_Background.uvRect = new Rect(x / GData.m_CameraBattle.camera.orthographicSize / GData.m_CameraBattle.camera.aspect / 2.0f,
                y / GData.m_CameraBattle.camera.orthographicSize / 2, 1.0f, 1.0f);
        }
    }

    void OnDestroy() {
       
        GData.m_CameraBattle.transform.position = Vector3.zero;
        m_BattleWnd.m_Background.transform.position = m_Pos;
        m_BattleWnd.m_Background.uvRect = new Rect(0, 0, 1, 1);
        m_BattleWnd.m_Background.mainTexture.wrapMode = m_WrapMode;
    }
}
