/*
 * Plays a defeated adventurer's death: on start it freezes the animation on the "hurt" sprite,
 * removes any moves, attacks, casts, jump attacks and data-carrying reborns from the object, and
 * plays a sound. For m_fSpeed seconds OnUpdate flings the body sideways and forward while it
 * rises, spins and grows. In the next 0.3 seconds it holds the end pose and spawns one
 * broken-glass sprite. After that, once no other EffectBase remains on the object, it restores the
 * transforms saved in Awake, deactivates the adventurer and destroys itself, and OnDestroy removes
 * the glass.
 */
using UnityEngine;

public class EffectDead : EffectBase {
    private UISprite m_BrokeGlass;

    private Vector3 m_Pos = Vector3.zero;
    private Vector3 m_Dir = new Vector3(40.0f, 0, 0);
    private Vector3 m_Rot = new Vector3(0, 0, -960);
    private float m_fHeight = 200;
    private float m_fSpeed = .5f;
    private float m_fScaleUp = 1.0f;

    private Vector3 m_BackupPos = Vector3.zero;
    private Vector3 m_BackupScale = Vector3.zero;
    private Quaternion m_BackupRot = Quaternion.identity;

    /// <summary>
    /// Taken before OnStart changes anything, so the final step can put the position and the
    /// animation's scale and rotation back exactly.
    /// </summary>
    void Awake() {
        m_BackupPos = transform.position;
        m_BackupScale = GetComponent<AdventurerControll>().m_Animation.transform.localScale;
        m_BackupRot = GetComponent<AdventurerControll>().m_Animation.transform.rotation;
    }

    protected override void OnStart() {
        m_Adventure.m_Animation.enabled = false;
        m_Adventure.m_Animation.GetComponent<UISprite>().spriteName = m_Adventure.m_pPrefix + "hurt";
        m_Adventure.m_Animation.GetComponent<UISprite>().MakePixelPerfect();
        
        m_Pos = transform.position;

        // Example: an adventurer at x = -100 with dirx = 250 gets m_Dir (250, 0, -100) and a -680
        // degree spin, so it travels right; at x = 100 both signs flip and it travels left.
        float dirx = TELRELIN.Utility.GetRandomFloat(0, 400);
        m_fHeight = TELRELIN.Utility.GetRandomFloat(100, 350);

        gameObject.transform.position += new Vector3(0, 0,-5);

        m_Dir = new Vector3(m_Pos.x < 0 ? dirx : -dirx, 0, -100);
        m_Rot = new Vector3(0, 0, m_Pos.x < 0 ? -680 : 680);

        EffectDefenderReborn[] reborns = GetComponents<EffectDefenderReborn>();
        foreach (EffectDefenderReborn er in reborns) {
            if (er.m_EffectData != null) {
                DestroyObject(er);
            }
        }
        EffectDefenderMove[] ems = GetComponents<EffectDefenderMove>();
        foreach (EffectDefenderMove em in ems) {
            DestroyObject(em);
        }

        EffectBase ea = GetComponent<EffectAttack>();
        if (ea != null) {
            DestroyObject(ea);
        }

        ea = GetComponent<EffectCast>();
        if (ea != null) {
            DestroyObject(ea);
        }

        ea = GetComponent<EffectJumpAttack>();
        if (ea != null) {
            DestroyObject(ea);
        }

        AudioClip clip = GData.dataLoadManager.LoadAsAudioClip("Data/snd908");
        if (clip != null) {
            NGUITools.PlaySound(clip);
        }

    }

    protected override void OnUpdate(float time) {
        if (time < m_fSpeed) {
            // Position and scale change linearly and the lift follows a quarter sine: at time 0.25
            // with m_fSpeed 0.5 the body is halfway along m_Dir, about 0.71 of m_fHeight up, and
            // scaled 1.5 times.
            transform.position = m_Pos + m_Dir * time / m_fSpeed;
            m_Adventure.m_Animation.transform.localPosition = new Vector3(0, Mathf.Sin(time / m_fSpeed * Mathf.PI * .5f) * m_fHeight, 0);
            m_Adventure.m_Animation.transform.rotation = Quaternion.Euler(m_Rot * time / m_fSpeed);
            m_Adventure.m_Animation.transform.localScale = new Vector3(
                    m_BackupScale.x * (1 + m_fScaleUp * time / m_fSpeed),
                    m_BackupScale.y * (1 + m_fScaleUp * time / m_fSpeed),
                    m_BackupScale.z);
        }

       
        // The null check makes this run on the first frame inside the 0.3-second window only;
        // rotation is not set here, so it keeps the value from the last tween frame.
        if (m_BrokeGlass == null && time >= m_fSpeed && time < m_fSpeed + .3f) {
            transform.position = m_Pos + m_Dir;
            m_Adventure.m_Animation.transform.localPosition = new Vector3(
                    0, Mathf.Sin(Mathf.PI * .5f) * m_fHeight, 0);
            m_Adventure.m_Animation.transform.localScale = new Vector3(
                    m_BackupScale.x * (1 + m_fScaleUp),
                    m_BackupScale.y * (1 + m_fScaleUp),
                    m_BackupScale.z);
            // Create broke glass
            m_BrokeGlass = Object.Instantiate(m_BattleWnd.m_CachedGlass) as UISprite;
            m_BrokeGlass.transform.parent = transform;
            m_BrokeGlass.transform.localPosition = new Vector3(m_Adventure.m_Animation.gameObject.transform.localPosition.x,
                                                                m_Adventure.m_Animation.gameObject.transform.localPosition.y,
                                                                 -1);
            m_BrokeGlass.gameObject.layer = gameObject.layer;
        }

        // Length <= 1 counts this component itself, so the reset waits until every other effect on
        // the object has ended.
        if (time >= m_fSpeed + .3f && GetComponents<EffectBase>().Length <= 1) {
            transform.position = m_BackupPos;
            m_Adventure.m_Animation.transform.rotation = m_BackupRot;
            m_Adventure.m_Animation.transform.localPosition = Vector3.zero;
            m_Adventure.m_Animation.transform.localScale = m_BackupScale;
            m_Adventure.m_Animation.enabled = true;
            m_Adventure.gameObject.SetActive(false);

            Object.Destroy(this);
        }

    }

    /// <summary>
    /// Also runs when the effect is destroyed before finishing, so the glass is removed with it.
    /// </summary>
    void OnDestroy() {
        if (m_BrokeGlass != null) {
            Object.Destroy(m_BrokeGlass.gameObject);
        }

    }

}
