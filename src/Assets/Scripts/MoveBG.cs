/*
 * Drifts the object right at fspeed and up at half that speed each frame, and snaps it back to
 * local (0, 0, 100) once local x reaches 100 or y reaches 50.
 */
using UnityEngine;

public class MoveBG : MonoBehaviour {
	public float fspeed = 10.0f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		if(this.transform.localPosition.x<100.0f)
		{
			if(this.transform.localPosition.y<50.0f)
			{
				this.transform.Translate(Vector3.up*0.5f*fspeed*Time.deltaTime);
				this.transform.Translate(Vector3.right*fspeed*Time.deltaTime);
			}
			else
			{
				this.transform.localPosition = new Vector3(0,0,100.0f);
			}
		}
		else
		{
			this.transform.localPosition = new Vector3(0,0,100.0f);
		}
	}
}
