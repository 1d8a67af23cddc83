/*
 * Plays a timed full-screen effect on the battle window while the LimitResult in m_Ar has a
 * positive limit, then removes it. OnStart raises the game time scale, swaps the hero HP bar
 * sprites, switches the battle camera to a solid clear colour and spawns one particle object. Each
 * OnUpdate measures unscaled real time from a stored start and runs either the CN or the default
 * timeline, chosen by font type. Both timelines spawn particle objects at fixed moments, cycle the
 * camera colour, fade the background and set the HP bar. Once limit is zero they restore the UI,
 * destroy the particles and destroy this component, and OnDestroy then resets time scale, camera
 * and HP bar. Pause, Resume and CancelLimit all move the shared start time that the timelines
 * count from.
 */
using UnityEngine;
using static BattleAI;

/// <summary>
/// OnStart and OnUpdate override hooks declared in EffectBase, and m_BattleWnd and m_Ar are
/// inherited from it.
/// </summary>
public class EffectLimit : EffectBase
{
    /// <summary>
    /// Real-time origin for the timeline. Resume pushes it later by the length of a pause, and
    /// CancelLimit resets it to now so the closing fade starts again from zero.
    /// </summary>
    private float m_fRealStartTime;

    /// <summary>
    /// Par204, Par206 and Par208 are looping systems under the main screen. They are created from
    /// 0.3 s and told to stop at 5 s, after which their references are cleared.
    /// </summary>
    private ParticleSystem Par204;
    private ParticleSystem Par206;
    private ParticleSystem Par208;

    /// <summary>
    /// Legacy emitters placed under the background transform. They are created from 0.3 s and, at 7
    /// s, are set to auto-destruct and dropped.
    /// </summary>
    private ParticleEmitter Par182;
    private ParticleEmitter Par183;
    private ParticleEmitter Par185;
    private ParticleEmitter Par186;
    private ParticleEmitter Par187;
    /// <summary>
    /// Created once in OnStart and destroyed only in OnDestroy, so it lasts for the whole life of
    /// the component.
    /// </summary>
    private ParticleSystem Par188;
    /// <summary>
    /// Spawned only by the default timeline, between 0.2 s and 0.5 s.
    /// </summary>
    private ParticleEmitter Par189;

    /// <summary>
    /// Random starting value from 0 to 360 for the cycling camera background colour, so each run
    /// starts at a different point in the cycle.
    /// </summary>
    private float m_BackgroundS;
    /// <summary>
    /// Zero means not paused. While it is nonzero, the default timeline leaves the HP bar where it
    /// is.
    /// </summary>
    private float m_PauseTime;

    /// <summary>
    /// When false, neither timeline takes its 7-second ending branch, so the effect keeps running
    /// until limit becomes zero some other way.
    /// </summary>
    public bool m_CanCancelLimit = true;

    protected override void OnStart()
    {
        // Speeds up scaled game time. OnUpdate measures real time instead, so the effect timeline
        // itself still runs at wall-clock speed. OnDestroy puts the scale back to 1.
        Time.timeScale = 1.5f;

        // Must be set before the first OnUpdate, because every timeline moment is measured from
        // this value.
        m_fRealStartTime = Time.realtimeSinceStartup;

        m_BattleWnd.m_HeroHPText.gameObject.SetActive(false);
        m_BattleWnd.m_HeroHP2.gameObject.SetActive(true);

        m_BattleWnd.m_HeroHP2.spriteName = "0017";
        m_BattleWnd.m_HeroHPBackground.spriteName = "0016";

        // A solid-colour clear makes the camera backgroundColor, which both timelines change every
        // frame, visible behind the scene. OnDestroy switches back to clearing depth only.
        GData.m_CameraBattle.camera.clearFlags = CameraClearFlags.Color;

        // For example, a value of 300 with 1 s elapsed gives (300 + 70) % 360 = 10 as the colour
        // value in the timelines.
        m_BackgroundS = UnityEngine.Random.Range(0f, 360f);

        // Parented and layered like the finish collider's sibling objects, so it renders with that
        // part of the UI.
        Par188 = (GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0188/par0188")) as GameObject).GetComponent<ParticleSystem>();
        Par188.transform.parent = m_BattleWnd.m_FinishCollider.transform.parent;
        Par188.transform.position = new Vector3(0, -400, -1);
        Par188.gameObject.layer = m_BattleWnd.m_FinishCollider.gameObject.layer;
        Par188.gameObject.AddComponent<ParticleScaler>();
    }

    /// <summary>
    /// Stores the moment of pausing. Resume uses it to exclude the paused interval from elapsed
    /// time.
    /// </summary>
    public void Pause()
    {
        m_PauseTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Shifts the start forward by the paused span. For example, paused at 10.0 and resumed at
    /// 12.5, the start moves 2.5 s later, so elapsed time continues as if no time had passed.
    /// Clearing m_PauseTime lets the default timeline update the HP bar again.
    /// </summary>
    public void Resume()
    {
        m_fRealStartTime += Time.realtimeSinceStartup - m_PauseTime;
        m_PauseTime = 0;
    }
    
    /// <summary>
    /// Setting limit to zero sends the next OnUpdate into the closing branch of either timeline.
    /// Resetting the start time makes that branch's 0.3 s background fade-in and its final
    /// Destroy(this) count from now.
    /// </summary>
    public void CancelLimit()
    {
        (m_Ar as LimitResult).limit = 0;
        m_fRealStartTime = Time.realtimeSinceStartup;

        m_BattleWnd.m_HeroHP1.spriteName = "0010";
        m_BattleWnd.m_HeroHP2.spriteName = "0010_2";
        m_BattleWnd.m_HeroHPBackground.spriteName = "0009";

        // Reactivated here because the running timeline deactivates it after 0.3 s, and the
        // closing branch only sets its alpha.
        m_BattleWnd.m_Background.gameObject.SetActive(true);
    }

    /// <summary>
    /// Runs as the Unity message when the component is destroyed, including through Destroy(this)
    /// at the end of either timeline. It undoes what OnStart changed: time scale, HP text and
    /// camera clear flags. It also sets the HP bar from the battle AI's current hero HP.
    /// </summary>
    protected void OnDestroy()
    {
        Time.timeScale = 1f;

        m_BattleWnd.SetHeroHPBar(m_BattleWnd.m_BattleAI.m_HerosHP);
        m_BattleWnd.m_HeroHPText.gameObject.SetActive(true);

        GData.m_CameraBattle.camera.clearFlags = CameraClearFlags.Depth;

        // Par188 is the only particle object this method removes. The others are destroyed or left
        // to auto-destruct by the timelines.
        if (Par188 != null)
        {
            GameObject.Destroy(Par188.gameObject);
        }
    }

    /// <summary>
    /// The time passed in is ignored and replaced by unscaled real time since m_fRealStartTime.
    /// This keeps the timeline independent of the 1.5 time scale and lets Pause, Resume and
    /// CancelLimit shift it.
    /// </summary>
    protected override void OnUpdate(float time)
    {
        time = Time.realtimeSinceStartup - m_fRealStartTime;

        if (GData.g_FontType == GData.FontType.CN)
        {
            // Wraps elapsed time into a 0 to 0.8 s window. For example, 2.1 s elapsed arrives as
            // 2.1 - 2 × 0.8 = 0.5.
            OnEffectLimitCN(time % 0.8f);
        }
        else
        {
            OnEffectLimitDefault(time);
        }
    }

    private void OnEffectLimitDefault(float time)
    {
        // Positive limit means the effect is running. Zero, set by CancelLimit, selects the
        // closing branch below.
        if ((m_Ar as LimitResult).limit > 0)
        {
            // The null check together with the 0.2 to 0.5 s window creates Par189 at most once
            // during that window.
            if (time >= 0.2f && Par189 == null && time < 0.5f)
            {
                Par189 = ((GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0189/par0189"))).GetComponent<ParticleEmitter>();
                Par189.transform.parent = m_BattleWnd.m_BackgroundTrans.transform;
                Par189.gameObject.layer = GData.m_CameraTalk.gameObject.layer;
                Par189.transform.localPosition = new Vector3(0f, 0f, -10f);
                Par189.gameObject.AddComponent<ParticleScaler>();
                Par189.gameObject.SetActive(true);
            }

            if (m_BattleWnd.m_BackgroundHP.activeSelf)
            {
                m_BattleWnd.m_BackgroundHP.SetActive(false);
            }

            // The time < 5 bound stops a respawn after the 5-second block below clears the
            // reference.
            if (time >= 0.3f && Par204 == null && time < 5f)
            {
                Par204 = ((GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0204/par0204"))).GetComponent<ParticleSystem>();
                Par204.transform.parent = m_BattleWnd.m_BattleMainScreen;
                Par204.gameObject.layer = m_BattleWnd.m_BattleMainScreen.gameObject.layer;

                // Given the system so that it can handle the object after emission and looping are
                // turned off at 5 s. After that, this class no longer holds a reference to it.
                ParticalAutoDestruct pad = Par204.gameObject.AddComponent<ParticalAutoDestruct>();
                pad.Partical = Par204;

                Par204.transform.localPosition = new Vector3(-450f, 90f, 160f);
                Par204.gameObject.SetActive(true);

                Par204.loop = true;
                Par204.enableEmission = true;
            }

            if (time >= 0.3f && Par206 == null && time < 5f)
            {
                Par206 = ((GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0206/par0206"))).GetComponent<ParticleSystem>();
                Par206.transform.parent = m_BattleWnd.m_BattleMainScreen;
                Par206.gameObject.layer = m_BattleWnd.m_BattleMainScreen.gameObject.layer;

                ParticalAutoDestruct pad = Par206.gameObject.AddComponent<ParticalAutoDestruct>();
                pad.Partical = Par206;

                Par206.transform.localPosition = new Vector3(-450f, 90f, 160f);
                Par206.gameObject.SetActive(true);

                Par206.loop = true;
                Par206.enableEmission = true;
            }

            if (time >= 0.3f && Par208 == null && time < 5f)
            {
                Par208 = ((GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0208/par0208"))).GetComponent<ParticleSystem>();
                Par208.transform.parent = m_BattleWnd.m_BattleMainScreen;
                Par208.gameObject.layer = m_BattleWnd.m_BattleMainScreen.gameObject.layer;

                ParticalAutoDestruct pad = Par208.gameObject.AddComponent<ParticalAutoDestruct>();
                pad.Partical = Par208;

                Par208.transform.localPosition = new Vector3(-450f, 90f, 160f);
                Par208.gameObject.SetActive(true);

                Par208.loop = true;
                Par208.enableEmission = true;
            }

            // These emitters have no upper time bound. They stay non-null until the 7-second
            // block, and that block also sets limit to zero, so the next frame goes to the closing
            // branch instead of respawning them.
            if (time >= 0.3f && Par182 == null)
            {
                Par182 = ((GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0182/par0182"))).GetComponent<ParticleEmitter>();
                Par182.transform.parent = m_BattleWnd.m_BackgroundTrans.transform;
                Par182.gameObject.layer = m_BattleWnd.m_BackgroundTrans.layer;
                Par182.transform.localPosition = new Vector3(42f, -120f, -10f);
                Par182.gameObject.AddComponent<ParticleScaler>();
                Par182.gameObject.SetActive(true);
            }
            if (time >= 0.3f && Par183 == null)
            {
                Par183 = ((GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0183/par0183"))).GetComponent<ParticleEmitter>();
                Par183.transform.parent = m_BattleWnd.m_BackgroundTrans.transform;
                Par183.gameObject.layer = m_BattleWnd.m_BackgroundTrans.layer;
                Par183.transform.localPosition = new Vector3(42f, -120f, -10f);
                Par183.gameObject.AddComponent<ParticleScaler>();
                Par183.gameObject.SetActive(true);
            }
            if (time >= 0.3f && Par185 == null)
            {
                Par185 = ((GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0185/par0185"))).GetComponent<ParticleEmitter>();
                Par185.transform.parent = m_BattleWnd.m_BackgroundTrans.transform;
                Par185.gameObject.layer = m_BattleWnd.m_BackgroundTrans.layer;
                Par185.transform.localPosition = new Vector3(47f, -130f, -10f);
                Par185.gameObject.AddComponent<ParticleScaler>();
                Par185.gameObject.SetActive(true);
            }
            if (time >= 0.3f && Par186 == null)
            {
                Par186 = ((GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0186/par0186"))).GetComponent<ParticleEmitter>();
                Par186.transform.parent = m_BattleWnd.m_BackgroundTrans.transform;
                Par186.gameObject.layer = m_BattleWnd.m_BackgroundTrans.layer;
                Par186.transform.localPosition = new Vector3(-195, -115, -6);
                Par186.gameObject.AddComponent<ParticleScaler>();
                Par186.gameObject.SetActive(true);
            }
            if (time >= 0.3f && Par187 == null)
            {
                Par187 = ((GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0187/par0187"))).GetComponent<ParticleEmitter>();
                Par187.transform.parent = m_BattleWnd.m_BackgroundTrans.transform;
                Par187.gameObject.layer = m_BattleWnd.m_BackgroundTrans.layer;
                Par187.transform.localPosition = new Vector3(-195, -115, -5);
                Par187.gameObject.AddComponent<ParticleScaler>();
                Par187.gameObject.SetActive(true);
            }

            // Par189 is not cleared here, so this repeats every frame after 0.5 s. Auto-destruct
            // on its animator lets the object remove itself once emission stops and its particles
            // are gone.
            if (time > 0.5f && Par189 != null)
            {
                ParticleAnimator pa = Par189.gameObject.GetComponent<ParticleAnimator>();
                pa.autodestruct = true;
                Par189.emit = false;
            }
            
            // Stopping emission and looping lets the remaining particles finish. Clearing the
            // reference hands the object over to its ParticalAutoDestruct.
            if (time >= 5f && Par204 != null)
            {
                Par204.enableEmission = false;
                Par204.loop = false;
                Par204 = null;
            }
            if (time >= 5f && Par206 != null)
            {
                Par206.enableEmission = false;
                Par206.loop = false;
                Par206 = null;
            }
            if (time >= 5f && Par208 != null)
            {
                Par208.enableEmission = false;
                Par208.loop = false;
                Par208 = null;
            }

            // Fades the background out over 0.3 s. For example, at 0.15 s alpha is 1 - 0.15 / 0.3
            // = 0.5, and after 0.3 s the object is deactivated.
            if (time < 0.3f)
            {
                m_BattleWnd.m_Background.alpha = 1f - time / 0.3f;
            }
            else
            {
                m_BattleWnd.m_Background.gameObject.SetActive(false);
            }

            // The first argument advances 70 per second and wraps at 360, completing a cycle about
            // every 5.1 s. The other three arguments are fixed.
            GData.m_CameraBattle.camera.backgroundColor = TELRELIN.Utility.NewColor((m_BackgroundS + time * 70f) % 360f, 1f, 0.7f, 1f);

            // While paused, the bar is not updated.
            if (m_PauseTime <= 0f)
            {
                // Drains linearly over 7 s. For example, at 3.5 s the bar is set to 1 - 3.5 / 7 =
                // 0.5. From 7 s on it stays at 0.
                if (time < 7f)
                {
                    m_BattleWnd.SetHeroHPBar(1f - time / 7f);
                }
                else
                {
                    m_BattleWnd.SetHeroHPBar(0f);
                }
            }

            // Ends the effect after 7 s of real time. It starts the battle window's own
            // CancelLimit coroutine, then calls this class's CancelLimit, which zeroes limit and
            // resets the clock. The emitters are then left to auto-destruct and their references
            // cleared.
            if (m_CanCancelLimit && time >= 7f)
            {
                m_BattleWnd.StartCoroutine(m_BattleWnd.CancelLimit());
                CancelLimit();

                if (Par182 != null)
                {
                    ParticleAnimator pa = Par182.gameObject.GetComponent<ParticleAnimator>();
                    pa.autodestruct = true;
                    Par182.emit = false;
                    Par182 = null;
                }
                if (Par183 != null)
                {
                    ParticleAnimator pa = Par183.gameObject.GetComponent<ParticleAnimator>();
                    pa.autodestruct = true;
                    Par183.emit = false;
                    Par183 = null;
                }
                if (Par185 != null)
                {
                    ParticleAnimator pa = Par185.gameObject.GetComponent<ParticleAnimator>();
                    pa.autodestruct = true;
                    Par185.emit = false;
                    Par185 = null;
                }
                if (Par186 != null)
                {
                    ParticleAnimator pa = Par186.gameObject.GetComponent<ParticleAnimator>();
                    pa.autodestruct = true;
                    Par186.emit = false;
                    Par186 = null;
                }
                if (Par187 != null)
                {
                    ParticleAnimator pa = Par187.gameObject.GetComponent<ParticleAnimator>();
                    pa.autodestruct = true;
                    Par187.emit = false;
                    Par187 = null;
                }
            }
        }
        else
        {
            // Closing branch: fades the background back in over 0.3 s from the reset clock. For
            // example, at 0.1 s alpha is 0.1 / 0.3 ≈ 0.33.
            if (time < 0.3f)
            {
                m_BattleWnd.m_Background.alpha = time / 0.3f;
            }
            else
            {
                m_BattleWnd.m_Background.alpha = 1;
            }

            if (!m_BattleWnd.m_BackgroundHP.activeSelf)
            {
                m_BattleWnd.m_BackgroundHP.SetActive(true);
            }

            // Reapplied every frame of the closing branch, matching the sprites set in
            // CancelLimit.
            m_BattleWnd.m_HeroHP1.spriteName = "0010";
            m_BattleWnd.m_HeroHP2.spriteName = "0010_2";
            m_BattleWnd.m_HeroHPBackground.spriteName = "0009";

            // Any particle object still referenced is destroyed at once instead of fading. Ones
            // already handed off at 5 s or 7 s have null references and are skipped.
            if (Par204 != null)
            {
                Destroy(Par204.gameObject);
                Par204 = null;
            }
            if (Par206 != null)
            {
                Destroy(Par206.gameObject);
                Par206 = null;
            }
            if (Par208 != null)
            {
                Destroy(Par208.gameObject);
                Par208 = null;
            }
            if (Par182 != null)
            {
                Destroy(Par182.gameObject);
                Par182 = null;
            }
            if (Par183 != null)
            {
                Destroy(Par183.gameObject);
                Par183 = null;
            }
            if (Par185 != null)
            {
                Destroy(Par185.gameObject);
                Par185 = null;
            }
            if (Par186 != null)
            {
                Destroy(Par186.gameObject);
                Par186 = null;
            }
            if (Par187 != null)
            {
                Destroy(Par187.gameObject);
                Par187 = null;
            }
            if (Par189 != null)
            {
                Destroy(Par189.gameObject);
                Par189 = null;
            }

            // Destroying the component after the 0.3 s fade triggers OnDestroy, which restores
            // time scale, camera and HP display.
            if (time >= 0.3f)
            {
                Destroy(this);
            }
        }
    }

    /// <summary>
    /// Follows the same steps as the default timeline, with three differences. Par189 is not
    /// spawned, the HP bar follows limit rather than elapsed time, and m_PauseTime is not
    /// consulted. Its time argument is the elapsed time wrapped to 0.8 s by OnUpdate.
    /// </summary>
    private void OnEffectLimitCN(float time)
    {
        if ((m_Ar as LimitResult).limit > 0)
        {
            if (m_BattleWnd.m_BackgroundHP.activeSelf)
            {
                m_BattleWnd.m_BackgroundHP.SetActive(false);
            }

            if (time >= 0.3f && Par204 == null && time < 5f)
            {
                Par204 = ((GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0204/par0204"))).GetComponent<ParticleSystem>();
                Par204.transform.parent = m_BattleWnd.m_BattleMainScreen;
                Par204.gameObject.layer = m_BattleWnd.m_BattleMainScreen.gameObject.layer;

                ParticalAutoDestruct pad = Par204.gameObject.AddComponent<ParticalAutoDestruct>();
                pad.Partical = Par204;

                Par204.transform.localPosition = new Vector3(-450f, 90f, 160f);
                Par204.gameObject.SetActive(true);

                Par204.loop = true;
                Par204.enableEmission = true;
            }

            if (time >= 0.3f && Par206 == null && time < 5f)
            {
                Par206 = ((GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0206/par0206"))).GetComponent<ParticleSystem>();
                Par206.transform.parent = m_BattleWnd.m_BattleMainScreen;
                Par206.gameObject.layer = m_BattleWnd.m_BattleMainScreen.gameObject.layer;

                ParticalAutoDestruct pad = Par206.gameObject.AddComponent<ParticalAutoDestruct>();
                pad.Partical = Par206;

                Par206.transform.localPosition = new Vector3(-450f, 90f, 160f);
                Par206.gameObject.SetActive(true);

                Par206.loop = true;
                Par206.enableEmission = true;
            }

            if (time >= 0.3f && Par208 == null && time < 5f)
            {
                Par208 = ((GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0208/par0208"))).GetComponent<ParticleSystem>();
                Par208.transform.parent = m_BattleWnd.m_BattleMainScreen;
                Par208.gameObject.layer = m_BattleWnd.m_BattleMainScreen.gameObject.layer;

                ParticalAutoDestruct pad = Par208.gameObject.AddComponent<ParticalAutoDestruct>();
                pad.Partical = Par208;

                Par208.transform.localPosition = new Vector3(-450f, 90f, 160f);
                Par208.gameObject.SetActive(true);

                Par208.loop = true;
                Par208.enableEmission = true;
            }
            
            if (time >= 0.3f && Par182 == null)
            {
                Par182 = ((GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0182/par0182"))).GetComponent<ParticleEmitter>();
                Par182.transform.parent = m_BattleWnd.m_BackgroundTrans.transform;
                Par182.gameObject.layer = m_BattleWnd.m_BackgroundTrans.layer;
                Par182.transform.localPosition = new Vector3(42f, -120f, -10f);
                Par182.gameObject.AddComponent<ParticleScaler>();
                Par182.gameObject.SetActive(true);
            }
            if (time >= 0.3f && Par183 == null)
            {
                Par183 = ((GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0183/par0183"))).GetComponent<ParticleEmitter>();
                Par183.transform.parent = m_BattleWnd.m_BackgroundTrans.transform;
                Par183.gameObject.layer = m_BattleWnd.m_BackgroundTrans.layer;
                Par183.transform.localPosition = new Vector3(42f, -120f, -10f);
                Par183.gameObject.AddComponent<ParticleScaler>();
                Par183.gameObject.SetActive(true);
            }
            if (time >= 0.3f && Par185 == null)
            {
                Par185 = ((GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0185/par0185"))).GetComponent<ParticleEmitter>();
                Par185.transform.parent = m_BattleWnd.m_BackgroundTrans.transform;
                Par185.gameObject.layer = m_BattleWnd.m_BackgroundTrans.layer;
                Par185.transform.localPosition = new Vector3(47f, -130f, -10f);
                Par185.gameObject.AddComponent<ParticleScaler>();
                Par185.gameObject.SetActive(true);
            }
            if (time >= 0.3f && Par186 == null)
            {
                Par186 = ((GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0186/par0186"))).GetComponent<ParticleEmitter>();
                Par186.transform.parent = m_BattleWnd.m_BackgroundTrans.transform;
                Par186.gameObject.layer = m_BattleWnd.m_BackgroundTrans.layer;
                Par186.transform.localPosition = new Vector3(-195, -115, -6);
                Par186.gameObject.AddComponent<ParticleScaler>();
                Par186.gameObject.SetActive(true);
            }
            if (time >= 0.3f && Par187 == null)
            {
                Par187 = ((GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0187/par0187"))).GetComponent<ParticleEmitter>();
                Par187.transform.parent = m_BattleWnd.m_BackgroundTrans.transform;
                Par187.gameObject.layer = m_BattleWnd.m_BackgroundTrans.layer;
                Par187.transform.localPosition = new Vector3(-195, -115, -5);
                Par187.gameObject.AddComponent<ParticleScaler>();
                Par187.gameObject.SetActive(true);
            }
            
            if (time >= 5f && Par204 != null)
            {
                Par204.enableEmission = false;
                Par204.loop = false;
                Par204 = null;
            }
            if (time >= 5f && Par206 != null)
            {
                Par206.enableEmission = false;
                Par206.loop = false;
                Par206 = null;
            }
            if (time >= 5f && Par208 != null)
            {
                Par208.enableEmission = false;
                Par208.loop = false;
                Par208 = null;
            }

            if (time < 0.3f)
            {
                m_BattleWnd.m_Background.alpha = 1f - time / 0.3f;
            }
            else
            {
                m_BattleWnd.m_Background.gameObject.SetActive(false);
            }

            GData.m_CameraBattle.camera.backgroundColor = TELRELIN.Utility.NewColor((m_BackgroundS + time * 70f) % 360f, 1f, 0.7f, 1f);


            // Maps limit onto the bar in fifths, capped at full. For example, limit 3 gives 0.6,
            // and limit 8 gives 8 / 5 = 1.6, which is clamped to 1.
            float value = (m_Ar as LimitResult).limit / 5f;
            
            if (value > 1f)
            {
                value = 1;
            }
            
            m_BattleWnd.SetHeroHPBar(value);

            // Unlike the default path, this does not call CancelLimit or start the battle window
            // coroutine. It only lets the emitters auto-destruct and drops their references.
            if (m_CanCancelLimit && time >= 7f)
            {
                if (Par182 != null)
                {
                    ParticleAnimator pa = Par182.gameObject.GetComponent<ParticleAnimator>();
                    pa.autodestruct = true;
                    Par182.emit = false;
                    Par182 = null;
                }
                if (Par183 != null)
                {
                    ParticleAnimator pa = Par183.gameObject.GetComponent<ParticleAnimator>();
                    pa.autodestruct = true;
                    Par183.emit = false;
                    Par183 = null;
                }
                if (Par185 != null)
                {
                    ParticleAnimator pa = Par185.gameObject.GetComponent<ParticleAnimator>();
                    pa.autodestruct = true;
                    Par185.emit = false;
                    Par185 = null;
                }
                if (Par186 != null)
                {
                    ParticleAnimator pa = Par186.gameObject.GetComponent<ParticleAnimator>();
                    pa.autodestruct = true;
                    Par186.emit = false;
                    Par186 = null;
                }
                if (Par187 != null)
                {
                    ParticleAnimator pa = Par187.gameObject.GetComponent<ParticleAnimator>();
                    pa.autodestruct = true;
                    Par187.emit = false;
                    Par187 = null;
                }
            }
        }
        else
        {
            // Closing branch for the CN timeline. It restores the background, HP sprites and
            // BackgroundHP the same way as the default path.
            if (time < 0.3f)
            {
                m_BattleWnd.m_Background.alpha = time / 0.3f;
            }
            else
            {
                m_BattleWnd.m_Background.alpha = 1f;
            }

            if (!m_BattleWnd.m_BackgroundHP.activeSelf)
            {
                m_BattleWnd.m_BackgroundHP.SetActive(true);
            }

            m_BattleWnd.m_HeroHP1.spriteName = "0010";
            m_BattleWnd.m_HeroHP2.spriteName = "0010_2";
            m_BattleWnd.m_HeroHPBackground.spriteName = "0009";

            // Every particle reference still held is destroyed immediately and cleared, so none is
            // destroyed twice if this branch runs again next frame.
            if (Par204 != null)
            {
                Destroy(Par204.gameObject);
                Par204 = null;
            }
            if (Par206 != null)
            {
                Destroy(Par206.gameObject);
                Par206 = null;
            }
            if (Par208 != null)
            {
                Destroy(Par208.gameObject);
                Par208 = null;
            }
            if (Par182 != null)
            {
                Destroy(Par182.gameObject);
                Par182 = null;
            }
            if (Par183 != null)
            {
                Destroy(Par183.gameObject);
                Par183 = null;
            }
            if (Par185 != null)
            {
                Destroy(Par185.gameObject);
                Par185 = null;
            }
            if (Par186 != null)
            {
                Destroy(Par186.gameObject);
                Par186 = null;
            }
            if (Par187 != null)
            {
                Destroy(Par187.gameObject);
                Par187 = null;
            }
            if (Par189 != null)
            {
                Destroy(Par189.gameObject);
                Par189 = null;
            }

            // The component removes itself only once the wrapped time reaches 0.3 s, which in turn
            // runs OnDestroy.
            if (time >= 0.3f)
            {
                Destroy(this);
            }
        }
    }
}
