/*
 * Stretches a set of background transforms to fit a multi-line label and pushes a companion object
 * down by the same amount. SetBackground first restores the start height and position, so repeated
 * calls do not accumulate.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChangeBackground : MonoBehaviour
{
	#region 变量
	public UILabel m_Text;
	public List<Transform> m_Background = new List<Transform>();
	public GameObject m_OtherBGObj = null;
	
	public float m_StartBGSizeY = 0;
	public float m_StartObjY = 0;
	#endregion
	
	#region 方法
	public void SetBackground()
	{
		foreach(Transform each in m_Background)
		{
			each.localScale = new Vector3(each.localScale.x,m_StartBGSizeY,each.localScale.z);
		}
		
		m_OtherBGObj.transform.localPosition = new Vector3(m_OtherBGObj.transform.localPosition.x,m_StartObjY,m_OtherBGObj.transform.localPosition.z);
		
		Vector3 LabelSize = m_Text.transform.localScale;
		Vector3 TextSize = (Vector3)m_Text.relativeSize;
		
		// A single-line label or an empty list keeps the reset size.
		if(TextSize.y <= 1 || m_Background.Count <= 0)
		return;
		
		float BGGap = LabelSize.y * 2.0f + m_Text.m_Gap.y * 3.0f;
		// Example: label scale y 20, gap y 4 and relativeSize y 5 give BGGap 52 and NewY
		// 100-52-20-4 = 24.
		float NewY = TextSize.y * LabelSize.y - BGGap - LabelSize.y - m_Text.m_Gap.y;
		
		foreach(Transform each in m_Background)
		{
			each.localScale += new Vector3(0,NewY,0);
		}
		m_OtherBGObj.transform.localPosition -= new Vector3(0,NewY,0);
	}
	#endregion
}
