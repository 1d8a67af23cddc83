/*
 * Drives one battle portrait, hero or enemy, inside a BattleWnd: its sprite, HP bar, type and
 * element badges, pulsing cast glow and spinning target rings. ClickHero either opens the skill
 * description or, when the skill is ready, sends a cast order to the window's battle AI (directly
 * or after a yes/no prompt), then plays a full-screen skill cut-in and fades the glow. ClickEnemy
 * toggles this enemy as the main target and fades the rings on this and other enemies. Orders are
 * the bitwise complement of a slot index, with enemy slots numbered after hero slots. A static
 * Casting flag is raised while either cut-in runs, so other code can wait on it.
 */
using UnityEngine;
using System.Collections;
using FY.GameData;

public class AdventurerControll : MonoBehaviour
{
    /// <summary>
    /// Frame rate Idle gives the looping fight animation.
    /// </summary>
    public const int DEFAULT_FPS = 9;

    public UISprite m_Adventurer;
    public UISpriteAnimation m_Animation;
    public UISprite m_Type;
    public UISprite m_HP;
    public UISprite m_HP2;
    public UISprite m_Element;
    public UISprite m_Shadow;
    public UISprite m_Cast;
    public PuzzleSet m_Puzzle;
    public byte m_cType;
    public byte m_cElement;
    public bool m_bBoss;

    public Vector3 ScaleBase = Vector3.one;

    /// <summary>
    /// The HP bar's designed x scale, read in Awake, counts as a full bar: SetHP multiplies it by
    /// the rate and GetHP divides by it.
    /// </summary>
    private float m_fScale;
	// Use this for initialization
    void Awake()
    {
        // Captured before any SetHP call shrinks the bar, so the prefab's width is taken as 100%.
        m_fScale = m_HP.transform.localScale.x;
    }

    void Start()
    {
        // Found by walking up the hierarchy, so this component must sit below a BattleWnd; clicks
        // and cut-ins all dereference it.
        m_BattleWnd = NGUITools.FindInParents<BattleWnd>(gameObject);
        // The element badge needs both the SystemElement preference (default 1) to be nonzero and
        // a nonzero element; m_cElement 0 hides it whatever the setting.
        m_Element.gameObject.SetActive(PlayerPrefs.GetInt("SystemElement", 1) != 0 && m_cElement > 0);
        m_Type.gameObject.SetActive(PlayerPrefs.GetInt("SystemType", 1) != 0 ? true : false);
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Runs only while the cast glow is at least partly visible, that is between the start of
        // EnableCast and the end of DisableCast.
        if (m_Cast != null && m_Cast.alpha > 0.0f)
        {
            // Switching to Simple lets MakePixelPerfect reset the sprite to its native size, then
            // Sliced comes back; the sine term adds up to ±10 units of height over that base, with
            // a 0.3 s period.
            m_Cast.type = UISprite.Type.Simple;
            m_Cast.MakePixelPerfect();
            m_Cast.type = UISprite.Type.Sliced;
            m_Cast.transform.localScale += Vector3.up * Mathf.Sin(Time.time / 0.15f * Mathf.PI) * 10.0f;

            if (m_Adventurer != null)
            {
                // A grey level between 200/255 ≈ 0.78 and 1.0; |sin(t/2·π)| repeats every 2 s, so
                // at t = 1 s the tint is 1.0 and at t = 2 s it is about 0.78.
                float hsv = Mathf.Lerp(200.0f, 255.0f, Mathf.Abs(Mathf.Sin(Time.time / 2.0f * Mathf.PI))) / 255.0f;
                    m_Adventurer.color = new Color(hsv, hsv, hsv);
            }
        }
        if (m_TargetInner != null && m_TargetInner.gameObject.activeInHierarchy)
        {
            // Inner ring turns 60° per second one way and the outer ring the opposite way.
            m_TargetInner.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Time.time * 60.0f);
        }
        if (m_TargetOuter != null && m_TargetOuter.gameObject.activeInHierarchy)
        {
            m_TargetOuter.transform.rotation = Quaternion.Euler(0.0f, 0.0f, -Time.time * 60.0f);
        }
	}

    /// <summary>
    /// Each enable starts the rings hidden at alpha 0, so the next FocusTarget fades in from
    /// nothing.
    /// </summary>
    void OnEnable()
    {
        if (m_TargetInner != null)
        {
            m_TargetInner.alpha = 0.0f;
            m_TargetInner.gameObject.SetActive(false);
        }
        if (m_TargetOuter != null)
        {
            m_TargetOuter.alpha = 0.0f;
            m_TargetOuter.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fades the glow up over at most 0.5 s, scaled by the distance left: from alpha 0.4 the cost
    /// is 0.3 s.
    /// </summary>
    public IEnumerator EnableCast()
    {
        float cost = (1.0f - m_Cast.alpha) * 0.5f;
        float t = Time.time;
        while (Time.time - t < cost)
        {
            // At elapsed time e the alpha is 1 − (cost − e)/0.5, which equals the starting alpha
            // at e = 0 and reaches 1 at e = cost.
            m_Cast.alpha = 1.0f - (cost - Time.time + t) / 0.5f;
            yield return null;
        }
        // Snaps to exactly 1, since the last frame of the loop stops short of it.
        m_Cast.alpha = 1.0f;
    }

    public IEnumerator DisableCast()
    {
        // Mirror of EnableCast: from alpha 1 it takes 0.5 s, from 0.2 only 0.1 s.
        float cost = m_Cast.alpha * 0.5f;
        float t = Time.time;
        while (Time.time - t < cost)
        {
            m_Cast.alpha = (cost - Time.time + t) / 0.5f;
            yield return null;
        }
        m_Cast.alpha = 0.0f;
        // Restores the plain white tint that Update pulses while the glow is visible.
        m_Adventurer.color = new Color(1.0f, 1.0f, 1.0f);
    }

    public string m_pPrefix = string.Empty;
    public UILabel m_Cooldown;
    public UILabel m_Atk;
    public UISprite m_TargetInner;
    public UISprite m_TargetOuter;
    public CDFlicker m_CDSprite;
    public CDFlicker m_CDLabel;

    protected BattleWnd m_BattleWnd;

    public int m_nCooldown;
    public _MAGICDATA_ m_MagicData;
    public uint m_PuzzleID;
    /// <summary>
    /// m_MagicData is the hero's skill; m_PuzzleID looks up a second record whose comment is passed
    /// along with the puzzle pieces. Nothing happens in PVP or when the hero has no skill.
    /// </summary>
    void ClickHero()
    {
        // Looked up before the early return; when it is null an empty comment is passed instead.
        _MAGICDATA_ sData = _GAMEDATA_<uint, _MAGICDATA_>.GetData(m_PuzzleID);
        if (m_MagicData == null || m_BattleWnd.m_isPVP)
        {
            return;
        }
        // A nonzero cooldown, or the listed point group combined with either listed skill group,
        // only opens the description window and queues nothing.
        if (m_nCooldown != 0 || 
            (m_BattleWnd.m_PointData.uGroup == 4000
            && (m_MagicData.uGroup == 361 || m_MagicData.uGroup == 371)))
        {
            m_BattleWnd.OpenHeroComment(name, m_cElement, m_cType, m_MagicData.pName, m_nCooldown, m_Puzzle.m_Puzzles.ToArray(), sData != null ? sData.pComment : string.Empty);
        }
        else
        {
            // SystemCast 0 casts at once; the default 1 asks first, with OnCast as the yes
            // callback and no callback for no.
            if (PlayerPrefs.GetInt("SystemCast", 1) == 0)
            {
                OnCast();
            }
            else
            {
                CommonAskWnd ask = CommonAskWnd.CreatePuzzleYesNo("[FF0000]" + m_MagicData.pName + "[-]",
                    m_MagicData.pComment + "\n" +
                    _GAMEDATA_<uint, _STRINGDATA_>.GetData(241).pString,
                    m_cType, m_Puzzle.m_Puzzles.ToArray(),
                    sData != null ? sData.pComment : string.Empty,
                    OnCast,
                    null);
                // Lifts the prompt 200 units above where it was created.
                ask.gameObject.transform.localPosition += new Vector3(0.0f, 200.0f, 0.0f);
            }
        }
    }

    /// <summary>
    /// Enemy i uses the combined index heroes.Length + i, then its complement: with 4 heroes, enemy
    /// 1 gives ~5 = −6. Hero casts give −1 to −4, so target and cast orders cannot overlap.
    /// </summary>
    short OrderTarget(int i)
    {
        return (short)(~(m_BattleWnd.m_CreateBattle.heros.Length + i));
    }

    void ClickEnemy()
    {
        // Finds this enemy's slot by reference; an enemy missing from the list does nothing.
        int i = 0;
        for (; i < m_BattleWnd.m_Enemys.Length; ++i)
        {
            if (m_BattleWnd.m_Enemys[i] == this)
            {
                break;
            }
        }
        if (i >= m_BattleWnd.m_Enemys.Length)
        {
            return;
        }
        // MainTarget uses the same combined index. A click on another enemy targets this one; a
        // click on the current target sends the order for enemy slot 0 and fades this enemy's
        // rings.
        if (m_BattleWnd.m_BattleAI.MainTarget != m_BattleWnd.m_CreateBattle.heros.Length + i)
        {
            m_BattleWnd.m_BattleAI.LoadOrder(OrderTarget(i));
            StartCoroutine(FocusTarget(m_BattleWnd.m_CreateBattle.heros.Length + i));
        }
        else
        {
            m_BattleWnd.m_BattleAI.LoadOrder(OrderTarget(0));
            StartCoroutine(UnfocusTarget(m_BattleWnd.m_CreateBattle.heros.Length + i));
        }
        // Then fades the rings of every other enemy whose inner ring is still active, reusing i as
        // that enemy's own slot.
        i = 0;
        for (; i < m_BattleWnd.m_Enemys.Length; ++i)
        {
            if (m_BattleWnd.m_Enemys[i] != this && m_BattleWnd.m_Enemys[i].m_TargetInner.gameObject.activeInHierarchy)
            {
                m_BattleWnd.m_Enemys[i].StartCoroutine(m_BattleWnd.m_Enemys[i].UnfocusTarget(m_BattleWnd.m_CreateBattle.heros.Length + i));
            }
        }
    }

    /// <summary>
    /// Resumes from the current alpha by backdating the start: at alpha 0.5 the start moves back
    /// 0.15 s, so 0.15 s remain. It stops early if MainTarget changes, leaving the rings partly
    /// visible for UnfocusTarget to continue.
    /// </summary>
    IEnumerator FocusTarget(int target)
    {
        m_TargetInner.gameObject.SetActive(true);
        m_TargetOuter.gameObject.SetActive(true);
        float time = Time.time - 0.3f * m_TargetInner.alpha;
        while (Time.time - time < 0.3f && m_BattleWnd.m_BattleAI.MainTarget == target)
        {
            m_TargetInner.alpha = (Time.time - time) / 0.3f;
            m_TargetOuter.alpha = (Time.time - time) / 0.3f;
            yield return null;
        }
    }

    IEnumerator UnfocusTarget(int target)
    {
        // Backdated by 1 − alpha, so a fade-out that starts half visible takes 0.15 s.
        float time = Time.time - 0.3f * (1.0f - m_TargetInner.alpha);
        while (Time.time - time < 0.3f && m_BattleWnd.m_BattleAI.MainTarget != target)
        {
            m_TargetInner.alpha = 1.0f - (Time.time - time) / 0.3f; ;
            m_TargetOuter.alpha = 1.0f - (Time.time - time) / 0.3f; ;
            yield return null;
        }
        // Rings are deactivated only if this enemy is still not the target, so a re-focus during
        // the fade keeps them active.
        if (m_BattleWnd.m_BattleAI.MainTarget != target)
        {
            m_TargetInner.gameObject.SetActive(false);
            m_TargetOuter.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hero i becomes ~i = −i − 1: hero 0 gives −1, hero 2 gives −3.
    /// </summary>
    short OrderCast(int i)
    {
        return (short)(~i);
    }

    /// <summary>
    /// Returns true on every path, including when the hero is not found or the AI rejects the
    /// order.
    /// </summary>
    bool OnCast()
    {
        int i = 0;
        for (; i < m_BattleWnd.m_Adventurers.Length; ++i)
        {
            if (m_BattleWnd.m_Adventurers[i] == this)
            {
                break;
            }
        }
        if (i >= m_BattleWnd.m_Adventurers.Length)
        {
            return true;
        }
        // A rejected order ends here with no save, cut-in or glow fade.
        if (!m_BattleWnd.m_BattleAI.LoadOrder(OrderCast(i)))
        {
            return true;
        }
        m_BattleWnd.SaveOrder();
        // Both coroutines run on the window, so their lifetime follows the BattleWnd rather than
        // this portrait.
        m_BattleWnd.StartCoroutine(SkillCutin());
        m_BattleWnd.StartCoroutine(DisableCast());
        return true;
    }

    /// <summary>
    /// rate is the remaining HP fraction; 1 restores the width captured in Awake.
    /// </summary>
    public void SetHP(float rate)
    {
        m_HP.transform.localScale = new Vector3(rate * m_fScale, m_HP.transform.localScale.y, m_HP.transform.localScale.z);
        // The second sprite shows only at 15% or less. Its x is the bar's position plus
        // rate·m_fScale minus Lerp(0, 9, rate/0.15): rate 0.075 with scale 100 gives +7.5 − 4.5 =
        // +3.
        if(m_HP2 != null && rate > 0.15f)
        {
            m_HP2.gameObject.SetActive(false);
        }
        else if (m_HP2 != null)
        {
            m_HP2.gameObject.SetActive(true);
            m_HP2.transform.position = new Vector3(m_HP.transform.position.x + rate * m_fScale - Mathf.Lerp(0, 9, rate / 0.15f), m_HP2.transform.position.y, m_HP2.transform.position.z);
        }
    }

    public float GetHP()
    {
        // Inverse of SetHP; returns the rate last set.
        return m_HP.transform.localScale.x / m_fScale;
    }

    public void Idle()
    {
        // Frames named by the hero prefix plus "fight", looped at DEFAULT_FPS.
        m_Animation.namePrefix = m_pPrefix + "fight";
        m_Animation.loop = true;
        m_Animation.framesPerSecond = DEFAULT_FPS;
        m_Animation.enabled = true;
    }

    /// <summary>
    /// Static, so shared by every instance: true from the start of a cut-in until it clears the
    /// flag.
    /// </summary>
    public static bool Casting
    {
        get
        {
            return m_Casting;
        }
    }
    private static bool m_Casting = false;
    /// <summary>
    /// Disables the battle and rune cameras and greys the runes. If SystemEffect is on it plays a
    /// 0.1 s slide-in, holds 0.2 s, stops the particles, waits 0.2 s and plays a 0.2 s slide-out.
    /// Afterwards it restarts the window's OnStart and waits before whitening the runes.
    /// </summary>
    protected IEnumerator SkillCutin()
    {
        m_Casting = true;
        GData.m_CameraBattle.enabled = false;
        m_BattleWnd.m_RuneCamera.enabled = false;
        for(int i = 0; i < SkillOrderSet.g_Runes.Length; ++i)
        {
            SkillOrderSet.g_Runes[i].m_Icon.color = Color.gray;
        }

        if (PlayerPrefs.GetInt("SystemEffect", 1) != 0)
        {
            AudioClip clip = GData.dataLoadManager.LoadAsAudioClip("Data/snd907");
            if (clip != null)
            {
                NGUITools.PlaySound(clip);
            }

            AudioClip voice = null;
            voice = GData.PlayerParams.GetHeroVoiceClip(m_pPrefix, 4);
            if (clip != null)
            {
                NGUITools.PlaySound(voice);
            }
            
            // Original transforms are kept so each animated phase can snap back to them.
            Vector3 motionScale = m_BattleWnd.m_SkillMotion.transform.localScale;
            Vector3 headPos0 = m_BattleWnd.m_SkillHead0.transform.localPosition;
            Vector3 headPos1 = m_BattleWnd.m_SkillHead1.transform.localPosition;
            Vector3 backgroundScale = m_BattleWnd.m_SkillBackground.transform.localScale;
            Vector3 namePos = m_BattleWnd.m_SkillName.transform.localPosition;

            // Both head sprites use this hero's atlas and the prefix plus "head".
            m_BattleWnd.m_SkillHead0.atlas = m_Animation.GetComponent<UISprite>().atlas;
            m_BattleWnd.m_SkillHead0.spriteName = m_pPrefix + "head";
            m_BattleWnd.m_SkillHead0.MakePixelPerfect();
            m_BattleWnd.m_SkillHead1.atlas = m_Animation.GetComponent<UISprite>().atlas;
            m_BattleWnd.m_SkillHead1.spriteName = m_pPrefix + "head";
            m_BattleWnd.m_SkillHead1.MakePixelPerfect();
            m_BattleWnd.m_SkillName.text = m_MagicData.pName;

            m_BattleWnd.m_SkillMotion.gameObject.SetActive(true);
            m_BattleWnd.m_SkillHead0.gameObject.SetActive(true);
            m_BattleWnd.m_SkillHead1.gameObject.SetActive(true);
            m_BattleWnd.m_SkillBackground.gameObject.SetActive(true);
            m_BattleWnd.m_SkillName.gameObject.SetActive(true);

            // The particle object goes on the cut-in's layer and parent, 40 units along −z.
            ParticleEmitter par = (Instantiate(GData.dataLoadManager.LoadObject("Data/par0027/par0027")) as GameObject).GetComponent<ParticleEmitter>();
            par.gameObject.layer = m_BattleWnd.m_SkillMotion.gameObject.layer;
            par.transform.parent = m_BattleWnd.m_SkillMotion.transform.parent;
            par.transform.localPosition = Vector3.back * 40.0f;

            float t = Time.time;
            while (Time.time - t < 0.1f)
            {
                // Over 0.1 s the motion shrinks from 2× to 1×, the heads slide in from 1280 units
                // left, the background grows from zero height and the name slides in from 1024
                // units right.
                m_BattleWnd.m_SkillMotion.transform.localScale = motionScale * Mathf.Lerp(2.0f, 1.0f, (Time.time - t) / 0.1f);
                m_BattleWnd.m_SkillHead0.transform.localPosition = headPos0 + Vector3.left * Mathf.Lerp(1280.0f, 0.0f, (Time.time - t) / 0.1f);
                m_BattleWnd.m_SkillHead1.transform.localPosition = headPos1 + Vector3.left * Mathf.Lerp(1280.0f, 0.0f, (Time.time - t) / 0.1f);
                m_BattleWnd.m_SkillBackground.transform.localScale = Vector3.Scale(backgroundScale, new Vector3(1.0f, (Time.time - t) / 0.1f, 1.0f));
                m_BattleWnd.m_SkillName.transform.localPosition = namePos + Vector3.right * Mathf.Lerp(1024.0f, 0.0f, (Time.time - t) / 0.1f);
                yield return null;
            }

            // Snaps to the stored values, since the loop ends just short of t = 1.
            m_BattleWnd.m_SkillMotion.transform.localScale = motionScale;
            m_BattleWnd.m_SkillHead0.transform.localPosition = headPos0;
            m_BattleWnd.m_SkillHead1.transform.localPosition = headPos1;
            m_BattleWnd.m_SkillBackground.transform.localScale = backgroundScale;
            m_BattleWnd.m_SkillName.transform.localPosition = namePos;

            yield return new WaitForSeconds(0.2f);

            // Emission stops and autodestruct lets the emitter remove itself once its particles
            // are gone.
            par.emit = false;
            par.GetComponent<ParticleAnimator>().autodestruct = true;

            yield return new WaitForSeconds(0.2f);

            t = Time.time;
            while (Time.time - t < 0.2f)
            {
                // The exit starts the motion at 2× and grows it to 4×, pushes the heads 1280 units
                // right, collapses the background and moves the name 1024 units right.
                m_BattleWnd.m_SkillMotion.transform.localScale = motionScale * Mathf.Lerp(2.0f, 4.0f, (Time.time - t) / 0.2f);
                m_BattleWnd.m_SkillHead0.transform.localPosition = headPos0 + Vector3.right * 1280.0f * (Time.time - t) / 0.2f;
                m_BattleWnd.m_SkillHead1.transform.localPosition = headPos1 + Vector3.right * 1280.0f * (Time.time - t) / 0.2f;
                m_BattleWnd.m_SkillBackground.transform.localScale = Vector3.Scale(backgroundScale, new Vector3(1.0f, 1.0f - (Time.time - t) / 0.2f, 1.0f));
                m_BattleWnd.m_SkillName.transform.localPosition = namePos + Vector3.right * 1024.0f * (Time.time - t) / 0.2f;
                yield return null;
            }

            m_BattleWnd.m_SkillMotion.transform.localScale = motionScale;
            m_BattleWnd.m_SkillHead0.transform.localPosition = headPos0;
            m_BattleWnd.m_SkillHead1.transform.localPosition = headPos1;
            m_BattleWnd.m_SkillBackground.transform.localScale = backgroundScale;
            m_BattleWnd.m_SkillName.transform.localPosition = namePos;

            m_BattleWnd.m_SkillMotion.gameObject.SetActive(false);
            m_BattleWnd.m_SkillHead0.gameObject.SetActive(false);
            m_BattleWnd.m_SkillHead1.gameObject.SetActive(false);
            m_BattleWnd.m_SkillBackground.gameObject.SetActive(false);
            m_BattleWnd.m_SkillName.gameObject.SetActive(false);
        }

        // Cleared before the wait loop, which tests Casting itself and would otherwise spin on its
        // own flag.
        m_Casting = false;
        m_BattleWnd.StartCoroutine(m_BattleWnd.OnStart());
        // Waits for rune animations, any other cast, warnings and effects to finish, and for the
        // battle camera, disabled above and not re-enabled in this method, to be enabled again.
        while (SkillOrderSet.Eliminating || SkillOrderSet.Changing || SkillOrderSet.RuneFlying || Casting || MainScreenControll.g_Instance.m_BattleWnd.m_Warning != null || GData.m_CameraBattle.enabled == false || MainScreenControll.g_Instance.m_BattleWnd.HasEffect())
        {
            yield return null;
        }

        for (int i = 0; i < SkillOrderSet.g_Runes.Length; ++i)
        {
            SkillOrderSet.g_Runes[i].m_Icon.color = Color.white;
        }
    }

    /// <summary>
    /// Same structure as SkillCutin for the given skill, using voice 5 and fades instead of
    /// scaling, and ending by clearing Casting only.
    /// </summary>
    public IEnumerator PuzzleCutin(_MAGICDATA_ magicdata)
    {
        m_Casting = true;
        GData.m_CameraBattle.enabled = false;
        m_BattleWnd.m_RuneCamera.enabled = false;
        for (int i = 0; i < SkillOrderSet.g_Runes.Length; ++i)
        {
            SkillOrderSet.g_Runes[i].m_Icon.color = Color.gray;
        }

        if (PlayerPrefs.GetInt("SystemEffect", 1) != 0)
        {
            AudioClip clip = GData.dataLoadManager.LoadAsAudioClip("Data/snd907");
            if (clip != null)
            {
                NGUITools.PlaySound(clip);
            }

            AudioClip voice = null;
            voice = GData.PlayerParams.GetHeroVoiceClip(m_pPrefix, 5);
            if (clip != null)
            {
                NGUITools.PlaySound(voice);
            }

            Vector3 headPos = m_BattleWnd.m_PuzzleHead.transform.localPosition;

            m_BattleWnd.m_PuzzleHead.atlas = m_Animation.GetComponent<UISprite>().atlas;
            m_BattleWnd.m_PuzzleHead.spriteName = m_pPrefix + "head";
            m_BattleWnd.m_PuzzleHead.MakePixelPerfect();
            m_BattleWnd.m_PuzzleName.text = magicdata.pName;

            // Alphas start at 0 before activation so no frame shows them fully opaque.
            m_BattleWnd.m_PuzzleName.alpha = 0.0f;
            m_BattleWnd.m_PuzzleCutIn1.alpha = 0.0f;
            m_BattleWnd.m_PuzzleCutIn2.alpha = 0.0f;

            m_BattleWnd.m_PuzzleHead.gameObject.SetActive(true);
            m_BattleWnd.m_PuzzleName.gameObject.SetActive(true);
            m_BattleWnd.m_PuzzleCutIn1.gameObject.SetActive(true);
            m_BattleWnd.m_PuzzleCutIn2.gameObject.SetActive(true);
            foreach (var PuzzleBG in m_BattleWnd.m_PuzzleBGs)
            {
                // Backgrounds are parked at x = −1700 and slide to 0 over 0.2 s, then on to 1700
                // on exit.
                PuzzleBG.gameObject.transform.localPosition = new Vector3(-1700.0f, PuzzleBG.gameObject.transform.localPosition.y, PuzzleBG.gameObject.transform.localPosition.z);
                PuzzleBG.gameObject.SetActive(true);
            }

            ParticleEmitter par = (Instantiate(GData.dataLoadManager.LoadObject("Data/par0027/par0027")) as GameObject).GetComponent<ParticleEmitter>();
            par.gameObject.layer = m_BattleWnd.m_PuzzleCutIn1.gameObject.layer;
            par.transform.parent = m_BattleWnd.m_PuzzleCutIn1.transform.parent;
            par.transform.localPosition = Vector3.back * 40.0f;

            float t = Time.time;
            while (Time.time - t < 0.2f)
            {
                // The head slides in from 1280 units right, the opposite side from the skill
                // cut-in.
                m_BattleWnd.m_PuzzleHead.transform.localPosition = headPos + Vector3.right * Mathf.Lerp(1280.0f, 0.0f, (Time.time - t) / 0.2f);
                m_BattleWnd.m_PuzzleName.alpha = Mathf.Lerp(0.0f, 1.0f, (Time.time - t) / 0.2f);
                m_BattleWnd.m_PuzzleCutIn1.alpha = Mathf.Lerp(0.0f, 1.0f, (Time.time - t) / 0.2f);
                m_BattleWnd.m_PuzzleCutIn2.alpha = Mathf.Lerp(0.0f, 1.0f, (Time.time - t) / 0.2f);
                foreach (var PuzzleBG in m_BattleWnd.m_PuzzleBGs)
                {
                    PuzzleBG.gameObject.transform.localPosition = new Vector3(Mathf.Lerp(-1700.0f, 0.0f, (Time.time - t) / 0.2f), PuzzleBG.gameObject.transform.localPosition.y, PuzzleBG.gameObject.transform.localPosition.z);
                }
                yield return null;
            }

            m_BattleWnd.m_PuzzleHead.transform.localPosition = headPos;
            m_BattleWnd.m_PuzzleName.alpha = 1.0f;
            m_BattleWnd.m_PuzzleCutIn1.alpha = 1.0f;
            m_BattleWnd.m_PuzzleCutIn2.alpha = 1.0f;
            foreach (var PuzzleBG in m_BattleWnd.m_PuzzleBGs)
            {
                PuzzleBG.gameObject.transform.localPosition = new Vector3(0.0f, PuzzleBG.gameObject.transform.localPosition.y, PuzzleBG.gameObject.transform.localPosition.z);
            }

            yield return new WaitForSeconds(0.2f);

            par.emit = false;
            par.GetComponent<ParticleAnimator>().autodestruct = true;

            yield return new WaitForSeconds(0.2f);

            t = Time.time;
            while (Time.time - t < 0.2f)
            {
                m_BattleWnd.m_PuzzleHead.transform.localPosition = headPos + Vector3.left * 1280.0f * (Time.time - t) / 0.2f;
                m_BattleWnd.m_PuzzleName.alpha = Mathf.Lerp(1.0f, 0.0f, (Time.time - t) / 0.2f);
                m_BattleWnd.m_PuzzleCutIn1.alpha = Mathf.Lerp(1.0f, 0.0f, (Time.time - t) / 0.2f);
                m_BattleWnd.m_PuzzleCutIn2.alpha = Mathf.Lerp(1.0f, 0.0f, (Time.time - t) / 0.2f);
                foreach (var PuzzleBG in m_BattleWnd.m_PuzzleBGs)
                {
                    PuzzleBG.gameObject.transform.localPosition = new Vector3(Mathf.Lerp(0.0f, 1700.0f, (Time.time - t) / 0.2f), PuzzleBG.gameObject.transform.localPosition.y, PuzzleBG.gameObject.transform.localPosition.z);
                }
                yield return null;
            }

            foreach (var PuzzleBG in m_BattleWnd.m_PuzzleBGs)
            {
                PuzzleBG.gameObject.transform.localPosition = new Vector3(1700.0f, PuzzleBG.gameObject.transform.localPosition.y, PuzzleBG.gameObject.transform.localPosition.z);
            }
            m_BattleWnd.m_PuzzleHead.gameObject.SetActive(false);
            m_BattleWnd.m_PuzzleName.gameObject.SetActive(false);
            m_BattleWnd.m_PuzzleCutIn1.gameObject.SetActive(false);
            m_BattleWnd.m_PuzzleCutIn2.gameObject.SetActive(false);
            foreach (var PuzzleBG in m_BattleWnd.m_PuzzleBGs)
            {
                PuzzleBG.gameObject.SetActive(false);
            }
            // After hiding, the head position and alphas go back to rest values; the next run sets
            // the alphas to 0 again before showing.
            m_BattleWnd.m_PuzzleHead.transform.localPosition = headPos;
            m_BattleWnd.m_PuzzleName.alpha = 1.0f;
            m_BattleWnd.m_PuzzleCutIn1.alpha = 1.0f;
            m_BattleWnd.m_PuzzleCutIn2.alpha = 1.0f;
        }

        m_Casting = false;
    }
}
