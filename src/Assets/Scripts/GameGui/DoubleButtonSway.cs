/*
 * Sways two buttons about their start positions along one axis, in opposite phase. Each frame,
 * Update turns the elapsed time into an angle that cycles 0 to 360 over m_fSwaySpeed seconds, so a
 * larger value means a slower sway. Button 1 is offset by range times sin(angle), and button 2 by
 * sin(360 - angle), which is the negative of button 1's offset.
 */
using UnityEngine;

public class DoubleButtonSway : MonoBehaviour
{
  public GameObject m_Button1;
  public GameObject m_Button2;


  public enum Direction
  {
    Horizontal = 0,
    Vertical
  };
  public Direction direction;

  public float m_fSwaySpeed = 10.0f;   //搖擺速度
  public float m_fSwayRange = 25.0f;   //搖擺範圍
  float m_fStartTime = 0.0f;
  float m_fAngle = 0.0f;

  Vector3 m_Btn1StartPos;
  Vector3 m_Btn2StartPos;

  void Start()
  {
    m_Btn1StartPos = m_Button1.transform.localPosition;
    m_Btn2StartPos = m_Button2.transform.localPosition;

    m_fStartTime = Time.time;
  }

  void Update()
  {
    // Example: with a speed of 10 and 2.5 seconds elapsed, the angle is 90, which puts button 1 at
    // +25 and button 2 at -25 with the default range.
    m_fAngle = 360 * ((Time.time - m_fStartTime) % m_fSwaySpeed / m_fSwaySpeed);

    if (direction == Direction.Horizontal)
    {
      //左右搖擺
      m_Button1.transform.localPosition = m_Btn1StartPos + new Vector3(m_fSwayRange * Mathf.Sin(m_fAngle / 180f * Mathf.PI) , 0 , 0);
      m_Button2.transform.localPosition = m_Btn2StartPos + new Vector3(m_fSwayRange * Mathf.Sin((360-m_fAngle) / 180f * Mathf.PI) , 0 , 0);

    }

    if (direction == Direction.Vertical)
    {
      //上下搖擺
      m_Button1.transform.localPosition = m_Btn1StartPos + new Vector3(0 , m_fSwayRange * Mathf.Sin(m_fAngle / 180f * Mathf.PI) , 0);
      m_Button2.transform.localPosition = m_Btn2StartPos + new Vector3(0 , m_fSwayRange * Mathf.Sin((360 - m_fAngle) / 180f * Mathf.PI) , 0);
    }
  }
}
