/*
 * Shows a banner of two to four rune icons and, the first time it is filled, plays an entrance
 * sequence that ends in a screen shake. SetData destroys the icons and particle effect from any
 * earlier call. It then sizes the background pieces and clones one rune sprite per entry. On the
 * first fill it starts the Run coroutine; later fills show the banner at once. Run slides and
 * scales this transform, spawns a particle effect, and briefly shakes the battle camera and
 * background before restoring them. Running reports whether that sequence is still in progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BonusLink : MonoBehaviour
{
    ///////////////////////////////////////////////////////////////////////////
    // Monobehavior Override
    ///////////////////////////////////////////////////////////////////////////

    private void OnDestroy()
    {
        // The particle effect that Run creates lives only as long as the banner, so it is
        // destroyed with it.
        if (m_BLPar != null && m_BLPar.gameObject != null)
        {
            GameObject.Destroy(m_BLPar.gameObject);
        }
    }

    ///////////////////////////////////////////////////////////////////////////
    // Method
    ///////////////////////////////////////////////////////////////////////////
    public void SetData(uint[] BonusLinks)
    {
        // The banner content stays hidden while the layout is rebuilt; either Run or the branch's
        // else path turns it back on.
        m_BonusLink.SetActive(false);

        // The count is taken before the list is cleared. Zero means no earlier call laid out
        // runes, and that later selects the animated entrance instead of an immediate show.
        int RuneCount = m_Runes.Count;
        for (int k = 0; k < RuneCount; k++)
        {
            GameObject.Destroy(m_Runes[k].gameObject);
        }
        m_Runes.Clear();

        // This removes the effect from a previous run so that refilling the banner does not leave
        // an old effect behind.
        if (m_BLPar != null && m_BLPar.gameObject != null)
        {
            GameObject.Destroy(m_BLPar.gameObject);
        }

        // Only lengths 4, 3 and 2 have a layout. Each branch sets the widths for the background
        // and line, then places runes symmetrically around x = 0.
        if (BonusLinks.Length == 4)
        {
            base.gameObject.SetActive(true);

            // Only the x scale changes (230 for both backgrounds, 330 for the line), so the height
            // set in the scene is kept.
            m_BG01.transform.localScale = new Vector3(230.0f, m_BG01.transform.localScale.y, m_BG01.transform.localScale.z);
            m_BG02.transform.localScale = new Vector3(230.0f, m_BG02.transform.localScale.y, m_BG02.transform.localScale.z);
            m_Line.transform.localScale = new Vector3(330.0f, m_Line.transform.localScale.y, m_Line.transform.localScale.z);

            // Each rune is a clone of the template sprite, parented under this banner so it moves
            // and scales with the Run animation.
            UISprite Instance01 = (GameObject.Instantiate(m_CachedRune) as UISprite);
            Instance01.gameObject.transform.parent = transform;
            Instance01.gameObject.SetActive(true);

            // The sprite name appends the value to "rune0", so 3 gives "rune03" and 12 gives
            // "rune012".
            Instance01.spriteName = "rune0" + BonusLinks[0];
            Instance01.MakePixelPerfect();

            // The four x positions -168, -56, 56 and 168 are 112 apart and centred on 0; z of -5
            // draws the runes in front of the background.
            Instance01.gameObject.transform.localPosition = new Vector3(-168.0f, 0.0f, -5.0f);
            // This runs after MakePixelPerfect resets the sprite to its native size, so each rune
            // ends at 0.6 of that size.
            Instance01.gameObject.transform.localScale = new Vector3(Instance01.gameObject.transform.localScale.x * 0.6f, Instance01.gameObject.transform.localScale.y * 0.6f, Instance01.gameObject.transform.localScale.z);
            m_Runes.Add(Instance01);

            UISprite Instance02 = (GameObject.Instantiate(m_CachedRune) as UISprite);
            Instance02.gameObject.transform.parent = transform;
            Instance02.gameObject.SetActive(true);

            Instance02.spriteName = "rune0" + BonusLinks[1];
            Instance02.MakePixelPerfect();

            Instance02.gameObject.transform.localPosition = new Vector3(-56.0f, 0.0f, -5.0f);
            Instance02.gameObject.transform.localScale = new Vector3(Instance02.gameObject.transform.localScale.x * 0.6f, Instance02.gameObject.transform.localScale.y * 0.6f, Instance02.gameObject.transform.localScale.z);
            m_Runes.Add(Instance02);

            UISprite Instance03 = (GameObject.Instantiate(m_CachedRune) as UISprite);
            Instance03.gameObject.transform.parent = transform;
            Instance03.gameObject.SetActive(true);

            Instance03.spriteName = "rune0" + BonusLinks[2];
            Instance03.MakePixelPerfect();

            Instance03.gameObject.transform.localPosition = new Vector3(56.0f, 0.0f, -5.0f);
            Instance03.gameObject.transform.localScale = new Vector3(Instance03.gameObject.transform.localScale.x * 0.6f, Instance03.gameObject.transform.localScale.y * 0.6f, Instance03.gameObject.transform.localScale.z);
            m_Runes.Add(Instance03);

            UISprite Instance04 = (GameObject.Instantiate(m_CachedRune) as UISprite);
            Instance04.gameObject.transform.parent = transform;
            Instance04.gameObject.SetActive(true);

            Instance04.spriteName = "rune0" + BonusLinks[3];
            Instance04.MakePixelPerfect();

            Instance04.gameObject.transform.localPosition = new Vector3(168.0f, 0.0f, -5.0f);
            Instance04.gameObject.transform.localScale = new Vector3(Instance04.gameObject.transform.localScale.x * 0.6f, Instance04.gameObject.transform.localScale.y * 0.6f, Instance04.gameObject.transform.localScale.z);
            m_Runes.Add(Instance04);

            // Only the first fill plays the entrance animation. A refill shows the content in
            // place without moving the banner again.
            if (RuneCount == 0)
            {
                StartCoroutine(Run());
            }
            else
            {
                m_BonusLink.SetActive(true);
            }
        }
        else if (BonusLinks.Length == 3)
        {
            base.gameObject.SetActive(true);

            // Three runes use narrower pieces: both backgrounds get 200 and the line gets 270.
            m_BG01.transform.localScale = new Vector3(200.0f, m_BG01.transform.localScale.y, m_BG01.transform.localScale.z);
            m_BG02.transform.localScale = new Vector3(200.0f, m_BG02.transform.localScale.y, m_BG02.transform.localScale.z);
            m_Line.transform.localScale = new Vector3(270.0f, m_Line.transform.localScale.y, m_Line.transform.localScale.z);

            UISprite Instance01 = (GameObject.Instantiate(m_CachedRune) as UISprite);
            Instance01.gameObject.transform.parent = transform;
            Instance01.gameObject.SetActive(true);

            Instance01.spriteName = "rune0" + BonusLinks[0];
            Instance01.MakePixelPerfect();

            // The x positions -140, 0 and 140 are spaced 140 apart.
            Instance01.gameObject.transform.localPosition = new Vector3(-140.0f, 0.0f, -5.0f);
            Instance01.gameObject.transform.localScale = new Vector3(Instance01.gameObject.transform.localScale.x * 0.6f, Instance01.gameObject.transform.localScale.y * 0.6f, Instance01.gameObject.transform.localScale.z);
            m_Runes.Add(Instance01);

            UISprite Instance02 = (GameObject.Instantiate(m_CachedRune) as UISprite);
            Instance02.gameObject.transform.parent = transform;
            Instance02.gameObject.SetActive(true);

            Instance02.spriteName = "rune0" + BonusLinks[1];
            Instance02.MakePixelPerfect();

            Instance02.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -5.0f);
            Instance02.gameObject.transform.localScale = new Vector3(Instance02.gameObject.transform.localScale.x * 0.6f, Instance02.gameObject.transform.localScale.y * 0.6f, Instance02.gameObject.transform.localScale.z);
            m_Runes.Add(Instance02);

            UISprite Instance03 = (GameObject.Instantiate(m_CachedRune) as UISprite);
            Instance03.gameObject.transform.parent = transform;
            Instance03.gameObject.SetActive(true);

            Instance03.spriteName = "rune0" + BonusLinks[2];
            Instance03.MakePixelPerfect();

            Instance03.gameObject.transform.localPosition = new Vector3(140.0f, 0.0f, -5.0f);
            Instance03.gameObject.transform.localScale = new Vector3(Instance03.gameObject.transform.localScale.x * 0.6f, Instance03.gameObject.transform.localScale.y * 0.6f, Instance03.gameObject.transform.localScale.z);
            m_Runes.Add(Instance03);

            if (RuneCount == 0)
            {
                StartCoroutine(Run());
            }
            else
            {
                m_BonusLink.SetActive(true);
            }
        }
        else if (BonusLinks.Length == 2)
        {
            base.gameObject.SetActive(true);

            // With two runes the line (100) is narrower than the backgrounds (130).
            m_BG01.transform.localScale = new Vector3(130.0f, m_BG01.transform.localScale.y, m_BG01.transform.localScale.z);
            m_BG02.transform.localScale = new Vector3(130.0f, m_BG02.transform.localScale.y, m_BG02.transform.localScale.z);
            m_Line.transform.localScale = new Vector3(100.0f, m_Line.transform.localScale.y, m_Line.transform.localScale.z);

            UISprite Instance01 = (GameObject.Instantiate(m_CachedRune) as UISprite);
            Instance01.gameObject.transform.parent = transform;
            Instance01.gameObject.SetActive(true);

            Instance01.spriteName = "rune0" + BonusLinks[0];
            Instance01.MakePixelPerfect();

            // Two runes sit at -70 and 70.
            Instance01.gameObject.transform.localPosition = new Vector3(-70.0f, 0.0f, -5.0f);
            Instance01.gameObject.transform.localScale = new Vector3(Instance01.gameObject.transform.localScale.x * 0.6f, Instance01.gameObject.transform.localScale.y * 0.6f, Instance01.gameObject.transform.localScale.z);
            m_Runes.Add(Instance01);

            UISprite Instance02 = (GameObject.Instantiate(m_CachedRune) as UISprite);
            Instance02.gameObject.transform.parent = transform;
            Instance02.gameObject.SetActive(true);

            Instance02.spriteName = "rune0" + BonusLinks[1];
            Instance02.MakePixelPerfect();

            Instance02.gameObject.transform.localPosition = new Vector3(70.0f, 0.0f, -5.0f);
            Instance02.gameObject.transform.localScale = new Vector3(Instance02.gameObject.transform.localScale.x * 0.6f, Instance02.gameObject.transform.localScale.y * 0.6f, Instance02.gameObject.transform.localScale.z);
            m_Runes.Add(Instance02);

            if (RuneCount == 0)
            {
                StartCoroutine(Run());
            }
            else
            {
                m_BonusLink.SetActive(true);
            }
        }
        else
        {
            // Any other length, including 0 or 1, hides the whole banner. The old runes were
            // already destroyed above, so nothing stale remains.
            base.gameObject.SetActive(false);
        }
    }

    // Running -------------------------------------------------------------------
    public bool Running
    {
        get
        {
            // This is true from the start of Run until the camera shake finishes and everything
            // has been restored.
            return m_Running;
        }
    }

    // Run -------------------------------------------------------------------
    private IEnumerator Run()
    {
        m_BonusLink.SetActive(true);

        m_Running = true;

        // The banner starts 750 units to the left at 1.5 times its size.
        transform.localPosition = new Vector3(-750.0f, 40.0f, 0.0f);
        transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);

        float StartTime = Time.time;

        while ((Time.time - StartTime) < 0.2f)
        {
            // The banner slides linearly over 0.2 s; at 0.1 s, x = Lerp(-750, 0, 0.5) = -375.
            transform.localPosition = new Vector3(Mathf.Lerp(-750.0f, 0.0f, (Time.time - StartTime) / 0.2f), 40.0f, 0.0f);
            yield return null;
        }
        // The last frame usually stops short of the end value, so the final position is set
        // exactly.
        transform.localPosition = new Vector3(0.0f, 40.0f, 0.0f);

        // The banner holds centred for 0.2 s before rising.
        yield return new WaitForSeconds(0.2f);

        StartTime = Time.time;

        while ((Time.time - StartTime) < 0.2f)
        {
            // With an exponent of 1.0 the factor stays linear, going from 0 to 1 over 0.2 s.
            float Factor = Mathf.Pow((Time.time - StartTime) / 0.2f, 1.0f);

            // The banner rises from y 40 to 550 while shrinking from 1.5 to 1.0; halfway through
            // it is at y 295 with scale 1.25.
            transform.localPosition = new Vector3(0.0f, Mathf.Lerp(40.0f, 550.0f, Factor), 0.0f);
            transform.localScale = new Vector3(Mathf.Lerp(1.5f, 1.0f, Factor), Mathf.Lerp(1.5f, 1.0f, Factor), 1.0f);
            yield return null;
        }
        transform.localPosition = new Vector3(0.0f, 550.0f, 0.0f);
        transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        m_BLPar = ((GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0234/par0234"))).GetComponent<ParticleSystem>();
        m_BLPar.transform.parent = transform;
        // The effect is moved to the banner's layer so it is drawn alongside the banner.
        NGUITools.SetLayer(m_BLPar.gameObject, gameObject.layer);
        m_BLPar.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        // ParticleScaler goes on the root and on each direct child only; grandchildren do not get
        // one.
        m_BLPar.gameObject.AddComponent<ParticleScaler>();
        for (int i = 0; i < m_BLPar.transform.childCount; i++)
        {
            m_BLPar.transform.GetChild(i).gameObject.AddComponent<ParticleScaler>();
        }    

        StartTime = Time.time;
        // The background's position and texture wrap mode are saved so they can be put back once
        // the shake ends.
        m_Pos = m_BattleWnd.m_Background.transform.position;
        m_WrapMode = m_BattleWnd.m_Background.mainTexture.wrapMode;
        // Repeat wrap lets the shifted UV rectangle tile instead of smearing edge pixels.
        m_BattleWnd.m_Background.mainTexture.wrapMode = TextureWrapMode.Repeat;
        while ((Time.time - StartTime) < 0.3f)
        {
            float Factor = (Time.time - StartTime) / 0.3f;
            // The shake gives five full oscillations of ±20 in 0.3 s. At Factor 0.05, sin(0.5π) ×
            // 20 = 20.
            float PositionX = Mathf.Sin(Factor * 3.1415926f * 10.0f) * 20.0f;
            // Both terms are multiplied by zero, so the vertical shake is always 0.
            float PositionY = Mathf.Sin(Factor * 3.1415926f * 0.0f) * 0.0f;

            GData.m_CameraBattle.transform.position = new Vector3(PositionX, PositionY, 0.0f); 

            m_BattleWnd.m_Background.transform.position = m_Pos + new Vector3(PositionX, PositionY, 0.0f);
            // The UV offset converts the world shift into texture units. For example, with
            // orthographic size 5 and aspect 2, an x shift of 20 gives 20 / 5 / 2 / 2 = 1.0.
            m_BattleWnd.m_Background.uvRect = new Rect(PositionX / GData.m_CameraBattle.camera.orthographicSize / GData.m_CameraBattle.camera.aspect / 2.0f, PositionY / GData.m_CameraBattle.camera.orthographicSize / 2.0f, 1.0f, 1.0f);
            
            yield return null;
        }
        // The camera is reset to the origin, not to a saved position.
        GData.m_CameraBattle.transform.position = Vector3.zero;
        m_BattleWnd.m_Background.transform.position = m_Pos;
        m_BattleWnd.m_Background.uvRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
        m_BattleWnd.m_Background.mainTexture.wrapMode = m_WrapMode;

        // The flag is cleared only after every shaken value has been restored.
        m_Running = false;
    }

    ///////////////////////////////////////////////////////////////////////////
    // Field
    ///////////////////////////////////////////////////////////////////////////

    public GameObject m_BG01;
    public GameObject m_BG02;

    public GameObject m_Line;
    public GameObject m_BonusLink;
    public UISprite m_CachedRune;
    public BattleWnd m_BattleWnd;

    /// <summary>
    /// This is assigned by Run and destroyed by both SetData and OnDestroy.
    /// </summary>
    public ParticleSystem m_BLPar;

    /// <summary>
    /// This holds the background position saved before the shake.
    /// </summary>
    private Vector3 m_Pos;
    /// <summary>
    /// This holds the wrap mode saved before it is forced to Repeat.
    /// </summary>
    private TextureWrapMode m_WrapMode;

    /// <summary>
    /// The rune clones from the latest SetData; its count on the next call decides whether Run is
    /// played.
    /// </summary>
    private List<UISprite> m_Runes = new List<UISprite>();
    private bool m_Running;
}
