/*
 * Deactivates its object once m_AutoDisableSec have passed since it was last enabled.
 */
using UnityEngine;

public class SelfDisable : MonoBehaviour {
	public float m_AutoDisableSec;
	float timer;
	
	void Start () {
	}
	
	
	void Update () {
		
		 
		if(Time.time > timer + m_AutoDisableSec)
		{
			gameObject.SetActive(false);
		}
	}
	
	void OnEnable(){
		timer = Time.time;
		
	}
}
