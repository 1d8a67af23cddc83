/*
 * Scrolls m_Message from m_StartPos to m_EndPos in m_fMoveSpeed seconds, then jumps back and
 * repeats. Example: with a speed of 10, at 15 seconds x is -337.5.
 */
using UnityEngine;

public class Marquee : MonoBehaviour
{
  public GameObject m_Message;

  public Vector3 m_StartPos = new Vector3( 375.0f, 0.0f, -1.0f );
  public Vector3 m_EndPos = new Vector3( -1050.0f, 0.0f, -1.0f );

  public float m_fMoveSpeed = 10f;

  private float m_fStartTime = 0f;

  void Start()
  {
      m_fStartTime = Time.time;
  }

  void Update()
  {
      m_Message.transform.localPosition = Vector3.Lerp(m_StartPos, m_EndPos, (((Time.time - m_fStartTime) % m_fMoveSpeed) / m_fMoveSpeed));
  }
}
