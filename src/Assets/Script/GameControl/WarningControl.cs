/*
 * Shows a full-screen warning. On enable it plays warning music when the SystemMusic preference is
 * non-zero (default 1), parks the banners 720 units off each side, and runs two coroutines in
 * parallel. PowEffect fills and then drains m_Pow. Effect slides the banners in, flashes and
 * scrolls them for m_OpenTime seconds, then restores the regular music and destroys the object.
 * PlayTouch skips straight to that ending.
 */
using UnityEngine;
using System.Collections;

public class WarningControl : MonoBehaviour
{
	#region 变量	
	public UISprite m_BigWarningBG;
	public UISprite m_BigWarningText;
	public UISprite m_Pow;
	public GameObject m_BigWarning;
	public GameObject m_UpWarning;
	public GameObject m_UpWarningText;
	public GameObject m_DownWarning;
	public GameObject m_DownWarningText;
	
	public float m_TwinkleSpeed = 80;
	public float m_WaringMoveSpeed = 1;
	/// <summary>
	/// Duration in seconds of the slide-in, not a speed.
	/// </summary>
	public float m_MoveSpeed = 1;
	public float m_PowOpenTime = 0.3f;
	public float m_OpenTime = 2;
	#endregion
	
	#region 初始化
	void OnEnable()
	{
		if(PlayerPrefs.GetInt("SystemMusic",1) != 0)
		{
			NGUITools.PlayMusic(GData.dataLoadManager.LoadAsAudioClip("Data/snd917"));
		}
		
		m_Pow.fillAmount = 0;
		m_BigWarning.transform.localPosition = new Vector3(720,0,0);
		m_UpWarning.transform.localPosition = new Vector3(-720,0,0);
		m_DownWarning.transform.localPosition = new Vector3(-720,0,0);
		StartCoroutine(PowEffect());
		StartCoroutine(Effect());
	}
	#endregion
	
	#region 动画
	/// <summary>
	/// Runs three phases of m_PowOpenTime each: fill from 0 to 1, hold, then drain from 1 to 0 with
	/// invert cleared.
	/// </summary>
	IEnumerator PowEffect()
	{
		float StartTime = Time.time;
		float Factor = 0;
		while(Time.time - StartTime < m_PowOpenTime)
		{
			Factor = (Time.time - StartTime) / m_PowOpenTime;
			m_Pow.fillAmount = Factor;
			yield return null;
		}
		m_Pow.fillAmount = 1;
		
		StartTime = Time.time;
		while(Time.time - StartTime < m_PowOpenTime)
		{	
			yield return null;
		}
		m_Pow.invert = false;

		StartTime = Time.time;
		while(Time.time - StartTime < m_PowOpenTime)
		{
			Factor = (Time.time - StartTime) / m_PowOpenTime;
			m_Pow.fillAmount = 1.0f - Factor;
			yield return null;
		}
		m_Pow.fillAmount = 0;
	}
	#endregion
	
	#region 动画
	IEnumerator Effect()
	{
		float StartTime = Time.time;
		float Factor = 0;
		while(Time.time - StartTime < m_MoveSpeed)
		{
			Factor = (Time.time - StartTime) / m_MoveSpeed;
			m_BigWarning.transform.localPosition = Vector3.Lerp(new Vector3(720,0,0),new Vector3(0,0,0),Factor);
			m_UpWarning.transform.localPosition = Vector3.Lerp(new Vector3(-720,0,0),new Vector3(0,0,0),Factor);
			m_DownWarning.transform.localPosition = Vector3.Lerp(new Vector3(-720,0,0),new Vector3(0,0,0),Factor);

			yield return null;
		}
		m_BigWarning.transform.localPosition = new Vector3(0,0,0);
		m_UpWarning.transform.localPosition = new Vector3(0,0,0);
		m_DownWarning.transform.localPosition = new Vector3(0,0,0);
		
		StartTime = Time.time;
		while(Time.time - StartTime < m_OpenTime)
		{
			// Factor is a sawtooth: with m_WaringMoveSpeed 1, the texts travel 145 units each
			// second and then snap back.
			Factor = ((Time.time - StartTime) % m_WaringMoveSpeed) / m_WaringMoveSpeed;
			// Cos takes radians here. With m_TwinkleSpeed 80 and m_OpenTime 2, the argument grows
			// from 0 to 4.5, so alpha falls to 0 near 1.57, returns to 1 near 3.14 and ends near
			// 0.21.
			m_BigWarningBG.alpha = Mathf.Abs(Mathf.Cos(180 * ((Time.time - StartTime) % m_TwinkleSpeed / m_TwinkleSpeed)));
			m_BigWarningText.alpha = Mathf.Abs(Mathf.Cos(180 * ((Time.time - StartTime) % m_TwinkleSpeed / m_TwinkleSpeed)));
			m_UpWarningText.transform.localPosition = Vector3.Lerp(new Vector3(0,0,0),new Vector3(145,0,0),Factor);
			m_DownWarningText.transform.localPosition = Vector3.Lerp(new Vector3(0,0,0),new Vector3(-145,0,0),Factor);

			yield return null;
		}
		
		if(PlayerPrefs.GetInt("SystemMusic",1) != 0)
		{
			NGUITools.PlayMusic(GData.dataLoadManager.LoadAsAudioClip("Data/mus01"));
		}
		Destroy(gameObject);
		yield break;
	}
	#endregion
	
	#region 点击
	void PlayTouch()
	{
		// Stops both animations, then ends exactly as Effect does.
		StopAllCoroutines();
		if(PlayerPrefs.GetInt("SystemMusic",1) != 0)
		{
			NGUITools.PlayMusic(GData.dataLoadManager.LoadAsAudioClip("Data/mus01"));
		}
		Destroy(gameObject);
	}
	#endregion
}
