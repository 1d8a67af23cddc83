/*
 * Pulses the scale of up to two objects, each starting from the scale it had in Start. Objects
 * that are null or inactive are skipped. The blend factor is the sine of 180 times the phase,
 * where the phase runs 0 to 1 over each m_fSpeed-second cycle.
 */
using UnityEngine;

public class IconAnime : MonoBehaviour
{
    public GameObject m_Obj1;               //搖晃1
    public GameObject m_Obj2;               //搖晃2
    public float m_fSpeed = 23f;            //搖晃的速度
    public float m_fAddScale = 1.2f;        //要增加的比例

    private float m_fStartTime;
    private Vector3 StartScale1;            //起始缩放
    private Vector3 StartScale2;            //起始缩放

    void Start()
    {
        //计算起始缩放比例
        m_fStartTime = Time.time;

        if (m_Obj1 != null)
        {
            StartScale1 = m_Obj1.transform.localScale;
        }

        if (m_Obj2 != null)
        {
            StartScale2 = m_Obj2.transform.localScale;
        }
    }

    void Update()
    {

        //搖晃
        if (m_Obj1 != null && m_Obj1.activeSelf)
        {
            // Vector3.Lerp clamps t to 0..1, so a negative sine holds the start scale, and a sine
            // of 1 gives the start scale times m_fAddScale (1.2 by default).
            m_Obj1.transform.localScale = (Vector3.Lerp(StartScale1, StartScale1 * m_fAddScale, Mathf.Sin(180f * (((Time.time - m_fStartTime) % m_fSpeed) / m_fSpeed))));
        }

        if (m_Obj2 != null && m_Obj2.activeSelf)
        {
            m_Obj2.transform.localScale = (Vector3.Lerp(StartScale2, StartScale2 * m_fAddScale, Mathf.Sin(180f * (((Time.time - m_fStartTime) % m_fSpeed) / m_fSpeed))));
        }
    }
}
