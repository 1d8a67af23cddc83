/*
 * Plays a one-off reward reveal. Start launches a coroutine that waits until DialogWnd.g_Instance
 * is null, then drops the big sprite in and squashes and stretches it through three timed scale
 * lerps. It then swaps the sprite, plays a sound and a particle burst, grows m_NewAward upward
 * with a second effect, and only then enables m_BtnMsg. Back invokes m_BackFunc if one is
 * assigned.
 */
using UnityEngine;

public class FirstOverPoint : MonoBehaviour
{
	public UISprite m_BigTreasure;
	public GameObject m_NewAward;
	public UIButtonMessage m_BtnMsg;

	public delegate void BackEvent();
	public BackEvent m_BackFunc;

	/// <summary>
	/// Duration in seconds of each of the four big-sprite phases; m_TreasureSpeed is the duration
	/// of m_NewAward's rise.
	/// </summary>
	public float m_BigTreasureSpeed = 0.3f;
	public float m_TreasureSpeed = 0.5f;

	// Use this for initialization
	void Start () {
		StartCoroutine(GetNewAwardEffect());
	}
	
	System.Collections.IEnumerator GetNewAwardEffect()
	{
		// Polls once per frame, so the animation begins only after no DialogWnd instance exists.
		while(DialogWnd.g_Instance != null)
			yield return null;
		// Each phase records its own start time, and its progress is elapsed time divided by the
		// phase duration: 0.15 s into a 0.3 s phase lerps halfway.
		float Start = Time.time;
		m_BigTreasure.spriteName = "0152";
		m_BigTreasure.gameObject.transform.localPosition = new Vector3(0f,800f,0f);
		// m_NewAward stays hidden at 0.01 scale and the button stays disabled until the reveal
		// ends.
		m_NewAward.SetActive(false);
		m_NewAward.transform.localPosition = new Vector3(0f,0f,0f);
		m_NewAward.transform.localScale = new Vector3(0.01f,0.01f,1f);
		m_BtnMsg.enabled = false;
		while(Time.time - Start < m_BigTreasureSpeed)
		{
			m_BigTreasure.gameObject.transform.localPosition = Vector3.Lerp(new Vector3(25f,800f,-1f),new Vector3(25f,-143f,-1f),(Time.time - Start) / m_BigTreasureSpeed);
			yield return null;
		}
		// The last frame's progress stays below 1, so each phase snaps to its exact end value
		// after the loop.
		m_BigTreasure.gameObject.transform.localPosition = new Vector3(25f,-143f,-1f);

		Start = Time.time;
		// Scale runs 270x221 to 380x155 to 215x320 and back to 270x221, each lerp starting where
		// the previous one ended.
		while(Time.time - Start < m_BigTreasureSpeed)
		{
			m_BigTreasure.gameObject.transform.localScale = Vector3.Lerp(new Vector3(270f,221f,1f),new Vector3(380f,155f,1f),(Time.time - Start) / m_BigTreasureSpeed);
			yield return null;
		}
		m_BigTreasure.gameObject.transform.localScale = new Vector3(380f,155f,1f);

		Start = Time.time;
		while(Time.time - Start < m_BigTreasureSpeed)
		{
			m_BigTreasure.gameObject.transform.localScale = Vector3.Lerp(new Vector3(380f,155f,1f),new Vector3(215f,320f,1f),(Time.time - Start) / m_BigTreasureSpeed);
			yield return null;
		}
		m_BigTreasure.gameObject.transform.localScale = new Vector3(215f,320f,1f);

		Start = Time.time;
		while(Time.time - Start < m_BigTreasureSpeed)
		{
			m_BigTreasure.gameObject.transform.localScale = Vector3.Lerp(new Vector3(215f,320f,1f),new Vector3(270f,221f,1f),(Time.time - Start) / m_BigTreasureSpeed);
			yield return null;
		}
		m_BigTreasure.gameObject.transform.localScale = new Vector3(270f,221f,1f);
		m_BigTreasure.spriteName = "0152_2";
		m_BigTreasure.MakePixelPerfect();
		NGUITools.PlaySound(GData.dataLoadManager.LoadAsAudioClip("Data/snd910"));
		ParticleEmitter par2 = ((GameObject)(GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0163/par0163"))) ).GetComponent<ParticleEmitter>();
		var parAnime = par2.gameObject.GetComponent<ParticleAnimator>();
		// Autodestruct is set so the burst removes itself; the burst takes this object's layer and
		// sits at z -10 under it.
		parAnime.autodestruct = true;
		par2.gameObject.AddComponent<ParticleScaler>();
		par2.transform.parent = gameObject.transform;
		par2.gameObject.layer = gameObject.layer;
		par2.transform.localPosition = new Vector3(0,0,-10);

		m_NewAward.SetActive(true);

		Start = Time.time;
		while(Time.time - Start < m_TreasureSpeed)
		{
			m_NewAward.transform.localPosition = Vector3.Lerp(new Vector3(0f,0f,0f),new Vector3(0f,250f,0f),(Time.time - Start) / m_TreasureSpeed);
			m_NewAward.transform.localScale = Vector3.Lerp(new Vector3(0.01f,0.01f,1f),new Vector3(1.5f,1.5f,1.5f),(Time.time - Start) / m_TreasureSpeed);
			yield return null;
		}
		m_NewAward.transform.localPosition = new Vector3(0f,250f,0f);
		m_NewAward.transform.localScale = new Vector3(1.5f,1.5f,1.5f);

		ParticleEmitter par = ((GameObject)(GameObject.Instantiate(GData.dataLoadManager.LoadObject("Data/par0110/par0110"))) ).GetComponent<ParticleEmitter>();
		par.gameObject.AddComponent<ParticleScaler>();
		// Parented to m_NewAward so this effect follows it.
		par.transform.parent = m_NewAward.transform;
		par.gameObject.layer = m_NewAward.layer;
		par.transform.localPosition = new Vector3(0,0,-1);
		par.transform.localScale = new Vector3(1f,1f,1f);
		m_BtnMsg.enabled = true;
	}

	void Back()
	{
		// With no callback assigned, Back does nothing.
		if(m_BackFunc != null)
			m_BackFunc();
	}
}
