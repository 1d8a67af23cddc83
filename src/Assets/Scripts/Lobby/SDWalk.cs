/*
 * Animates a small sprite character. Each SetAction call randomly picks either a walk to a random
 * point inside the limit box or an attack animation, and the coroutine it starts calls SetAction
 * again after fixed pauses, forming an endless loop. When m_OnlyWalk is set, the character instead
 * walks back and forth between x 500 and -500. Enabling, SetData and ClickAnim all restart the
 * loop; disabling or destroying stops it.
 */
using UnityEngine;
using System.Collections;
using FY;

public class SDWalk : MonoBehaviour
{
    private enum Action
    {
        WALK = 0,
        ATK,
        COUNT,
    }

    public UISprite m_SD;
    public UISpriteAnimation m_SDAnime;
    public TweenPosition m_SDMove;
    public float m_RightLimit;
    public float m_LeftLimit;
    public float m_UpLimit;
    public float m_DownLimit;
    public float m_BaseZ;

    public float m_MoveSpeed = 10f;

    private bool m_IsStart = false;

    string m_Sprite = string.Empty;
    bool m_IsWalk = true;

    private bool m_OnlyWalk = false;

    void OnEnable()
    {
        m_IsStart = true;
        m_SDMove.enabled = false;
        SetAction();
    }

    void OnDisable()
    {
        m_IsStart = false;
        m_SDMove.enabled = false;
        StopAllCoroutines();
    }

    public void SetData(string Atlas, string Sprite, bool IsWalk)
    {
        // Empty atlas or sprite names leave everything unchanged. The sprite name is the prefix
        // for the fight, wk and atk frame sets.
        if (Atlas == string.Empty || Sprite == string.Empty)
            return;

        m_Sprite = Sprite;
        m_IsWalk = IsWalk;

        m_SD.atlas = GData.dataLoadManager.LoadObject(Atlas).GetComponent<UIAtlas>();
        m_SDAnime.namePrefix = Sprite + "fight";
        m_SDAnime.enabled = true;

        // Restarts the action loop only when it is already running, so the new sprite takes effect
        // immediately.
        if (m_IsStart && gameObject.activeSelf)
        {
            StopAllCoroutines();
            m_SDMove.enabled = false;
            SetAction();
        }
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    private Action m_NowAction = Action.WALK;

    void SetAction()
    {
        if (m_OnlyWalk)
        {
            m_SD.gameObject.transform.localRotation = new Quaternion(0, 0, 0, 0);
            m_SDMove.from = new Vector3(500, -0.5f, 0.0f);
            m_SDMove.to = new Vector3(-500, -0.5f, 0.0f);
            m_SDMove.duration = 3;
            StartCoroutine(WalkAnimeGo());
        }
        else
        {
            // The random value is reduced modulo 2 to choose between WALK (0) and ATK (1).
            m_NowAction = (Action)(TELRELIN.Utility.GetRandomInt(100) % 2);

            switch (m_NowAction)
            {
                case Action.ATK:
                    {
                        m_SDAnime.namePrefix = m_Sprite + "atk";
                        StartCoroutine(AtkAnime());
                        break;
                    }
                case Action.WALK:
                    {
                        if (m_IsWalk)
                        {
                            Vector3 from = gameObject.transform.localPosition;

                            float randX = Random.Range(m_LeftLimit, m_RightLimit);

                            float randY = Random.Range(m_DownLimit, m_UpLimit);

                            // Depth follows height: z = randY - m_UpLimit + m_BaseZ. Example: with
                            // an up limit of 100 and randY -20, z is m_BaseZ - 120, so lower
                            // points get a smaller z.
                            float depth = randY - m_UpLimit;

                            Vector3 to = new Vector3(randX, randY, depth + m_BaseZ);

                            // One of two rotations is chosen depending on whether the target lies
                            // to the right of the current position.
                            m_SD.gameObject.transform.localRotation = new Quaternion(0, from.x < to.x ? 180 : 0, 0, 0);
                            m_SDMove.from = from;
                            m_SDMove.to = to;
                            // The duration keeps the speed constant: a 200-unit walk with
                            // m_MoveSpeed 10 takes 20 s.
                            m_SDMove.duration = Vector3.Distance(from, to) / m_MoveSpeed;
                            StartCoroutine(WalkAnime());
                        }
                        else
                        {
                            StartCoroutine(WaitAnime());
                        }
                        break;
                    }
            }
        }
    }

    public void ClickAnim()
    {
        m_SDMove.enabled = false;
        StopAllCoroutines();
        SetAction();
    }

    IEnumerator WalkAnime()
    {
        m_SDMove.Reset();
        m_SDAnime.namePrefix = m_Sprite + "wk";
        m_SDMove.enabled = true;
        // Waits until the tween component is disabled, then idles with the fight frames for 3 s
        // before choosing the next action.
        while (m_SDMove.enabled)
        {
            yield return null;
        }

        m_SDAnime.namePrefix = m_Sprite + "fight";
        yield return new WaitForSeconds(3);

        SetAction();
    }

    IEnumerator WalkAnimeGo()
    {
        m_SD.gameObject.transform.localRotation = new Quaternion(0, 0, 0, 0);
        m_SDMove.from = new Vector3(500, -100.0f, 0.0f);
        m_SDMove.to = new Vector3(-500, -100.0f, 0.0f);
        m_SDMove.duration = 3;
        m_SDMove.Reset();
        m_SDAnime.namePrefix = m_Sprite + "wk";
        m_SDMove.enabled = true;
        while (m_SDMove.enabled)
        {
            yield return null;
        }
        // WalkAnimeGo and WalkAnimeBack start each other, so the back-and-forth continues until
        // the coroutines are stopped.
        StartCoroutine(WalkAnimeBack());
    }

    IEnumerator WalkAnimeBack()
    {
        m_SD.gameObject.transform.localRotation = new Quaternion(0, 180, 0, 0);
        m_SDMove.from = new Vector3(-500, -100.0f, 0.0f);
        m_SDMove.to = new Vector3(500, -100.0f, 0.0f);
        m_SDMove.duration = 3;
        m_SDMove.Reset();
        m_SDAnime.namePrefix = m_Sprite + "wk";
        m_SDMove.enabled = true;
        while (m_SDMove.enabled)
        {
            yield return null;
        }
        StartCoroutine(WalkAnimeGo());
    }

    /// <summary>
    /// The attack frames set by SetAction play for 3 s, then the fight frames for 3 s, and then the
    /// next action is chosen.
    /// </summary>
    IEnumerator AtkAnime()
    {
        yield return new WaitForSeconds(3);
        m_SDAnime.namePrefix = m_Sprite + "fight";
        yield return new WaitForSeconds(3);
        SetAction();
    }

    IEnumerator WaitAnime()
    {
        yield return new WaitForSeconds(3);
        SetAction();
    }
}
