/*
 * Plays a one-shot explosion effect each time the object is enabled. It runs the boom and both
 * cloud tweens, waits until any one of them stops, then plays the light tween if one is set
 * (otherwise waits 0.1 s). It then hides the boom and clouds, starts the optional colour tween,
 * calls the first callback, waits for the colour tween, calls the second callback, and disables
 * itself. OnDisable re-activates and resets the parts so the next enable replays from the start.
 */
using UnityEngine;
using System.Collections;

public class BoomEffect : MonoBehaviour 
{
	/// <summary>
	/// Signature for the two callbacks: the first fires when the boom parts are hidden, the second
	/// after the colour tween ends.
	/// </summary>
	public delegate void BoomEvent();

	public TweenScale	m_BOOM;

	public TweenPosition	m_CloundRight;
	public TweenPosition	m_CloundLeft;
	public GameObject		m_CloundUp;

	public TweenScale m_Light;

	public TweenColor m_LightColor;

	public BoomEvent m_BoomEventFunc;
	public BoomEvent m_BoomEventFunc2;

	void OnEnable () 
	{
		m_BOOM.enabled = true;
		m_CloundRight.enabled = true;
		m_CloundLeft.enabled = true;
		StartCoroutine(OpenLight());
	}

	IEnumerator OpenLight()
	{
		// The loop ends as soon as any one of the three tweens is no longer enabled, not when all
		// of them are.
		while(m_BOOM.enabled && m_CloundRight.enabled && m_CloundLeft.enabled)
		{
			yield return null;
		}
		if(m_Light != null)
		{
			m_Light.gameObject.SetActive(true);
			m_Light.enabled = true;
			while(m_Light.enabled)
			{
				yield return null;
			}
		}
		else
		{
			yield return new WaitForSeconds(0.1f);
		}
		m_CloundUp.SetActive(false);
		m_CloundRight.gameObject.SetActive(false);
		m_CloundLeft.gameObject.SetActive(false);
		m_BOOM.gameObject.SetActive(false);
		if(m_LightColor != null)
		{
			m_LightColor.enabled = true;
		}
		if(m_BoomEventFunc != null)
		{
			m_BoomEventFunc();
		}
		if(m_LightColor != null)
		{
			while(m_LightColor.enabled)
			{
				yield return null;
			}
		}
		if(m_BoomEventFunc2 != null)
		{
			m_BoomEventFunc2();
		}
		// Disabling here triggers OnDisable, which restores the children for the next run.
		gameObject.SetActive(false);
		yield break;
	}

	void OnDisable()
	{
		m_CloundUp.SetActive(true);
		m_CloundRight.gameObject.SetActive(true);
		m_CloundLeft.gameObject.SetActive(true);
		m_BOOM.gameObject.SetActive(true);
		m_BOOM.Reset();
		m_CloundRight.Reset();
		m_CloundLeft.Reset();
		// Both must be set before the light parts are reset, because the light object is only
		// hidden again in that case.
		if(m_Light != null && m_LightColor != null)
		{
			m_Light.Reset();
			m_LightColor.Reset();
			m_Light.gameObject.SetActive(false);
		}
	}
}
