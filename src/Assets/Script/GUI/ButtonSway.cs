/*
 * Sways m_Button sinusoidally along its local X or Y axis around the local position it had at
 * Start, only while it is active.
 */
using UnityEngine;

public class ButtonSway : MonoBehaviour
{
	#region 变量
	public Direction direction;
	public GameObject m_Button;
	public bool m_bInverse = false;
	public float m_fSwaySpeed = 10;
	/// <summary>
	/// Peak offset in local units from the start position.
	/// </summary>
	public float m_fSwayRange = 25;
	private float m_fAngle = 0;
	private float m_fStartTime = 0;
	private Vector3 m_StartPos;
	#endregion
	
	#region 枚举类型
	public enum Direction
	{
		Horizontal,
		Vertical
	}
	#endregion
	
	#region 初始化
	// Use this for initialization
	void Start()
	{
		m_fStartTime = Time.time;
		m_StartPos = m_Button.transform.localPosition;
	}
	#endregion
	
	#region 更新
	// Update is called once per frame
	void Update()
	{
		if(m_Button.activeSelf && m_Button.activeInHierarchy)
		{
		// Elapsed time is wrapped into one period of m_fSwaySpeed seconds and mapped to 0–360
		// degrees; with period 10, 2.5 s gives 90, so the offset peaks at 25.
		m_fAngle = 360 * ((Time.time - m_fStartTime) % m_fSwaySpeed / m_fSwaySpeed);
		
		if(direction == Direction.Horizontal)
		m_Button.transform.localPosition = m_StartPos + new Vector3(m_fSwayRange * Mathf.Sin(m_fAngle/180 * Mathf.PI),0,0);
		if(direction == Direction.Vertical)
		m_Button.transform.localPosition = m_StartPos +  new Vector3(0,m_fSwayRange * Mathf.Sin(m_fAngle/180 * Mathf.PI),0);
		}
	}
	#endregion
}
