using UnityEngine;

public class WaitLoopAnime : MonoBehaviour {
	public	UISpriteAnimation	m_Anime;
	public	float	m_WaitTime;
	
	private	float	m_StarTime;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if(!m_Anime.enabled)
		{
			if(m_StarTime == 0)
			{
				m_Anime.Cut(m_Anime.frames,m_Anime.frames);
				m_StarTime = Time.time;
			}
			if(Time.time - m_StarTime> m_WaitTime)
			{
				m_Anime.enabled=true;
				m_StarTime	=	0;
			}
		}
	}
}
