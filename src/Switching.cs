/*
 * Captures what the active game cameras currently show into one shared texture and displays it on
 * a sprite in the main panel. It then animates the sprite's Bend over 0.6 real-time seconds and
 * destroys itself. CreateSwitching instantiates the prefab, whose Awake does the capture, and
 * optionally starts Co.
 */
using UnityEngine;
using System.Collections;

public class Switching : MonoBehaviour {
	public UISprite m_Sprite;
	/// <summary>
	/// CreateSwitching returns early while this refers to a live overlay, so only one exists at a
	/// time.
	/// </summary>
	public static Switching		g_Instance;
	protected static RenderTexture	m_RT;
	public static void CreateSwitching() {
		CreateSwitching(true);
	}
	public static void CreateSwitching(bool startco) {
		if(g_Instance != null)
			return;
		// Awake runs inside Instantiate, so the capture is taken before parenting or Co.
		g_Instance = (Instantiate(GData.dataLoadManager.LoadObject("THSGUIEx/Common/Switching")) as GameObject).GetComponent<Switching>();
		g_Instance.transform.parent = GData.m_MainPanel.transform;
		
		if(startco)
			g_Instance.StartCoroutine(g_Instance.Co());
	}
	void Awake () {
		// A private material lets the capture be bound as _MainTex without affecting other
		// sprites; OnDestroy frees it.
		m_Sprite.material = new Material(Shader.Find("Unlit/Transparent Colored"));
		m_Sprite.outerUV = GData.m_CameraBackground.camera.rect;
		m_Sprite.Radius = 0.1f;
		m_Sprite.type = UISprite.Type.Simple;
		GetComponent<UIPanel>().Refresh();
		
		if(m_RT == null) {
			m_RT = new RenderTexture(2048, 2048, 0, RenderTextureFormat.RGB565);
			m_RT.Create();
		}
		
		// Cameras draw into the texture one after another in this order, later ones over earlier
		// ones. Each target is reset to null so the camera returns to the screen.
		m_RT.DiscardContents();
		RenderTexture.active = m_RT;
		
		if(GData.m_CameraClear.gameObject.activeInHierarchy && GData.m_CameraClear.enabled) {
			GData.m_CameraClear.targetTexture = m_RT;
			// Nothing keeps the clear camera from wiping the target; Co restores Skybox a frame
			// later.
			GData.m_CameraClear.clearFlags = CameraClearFlags.Nothing;
			GData.m_CameraClear.Render();
			GData.m_CameraClear.targetTexture = null;
		}
		if(GData.m_CameraBackground.gameObject.activeInHierarchy && GData.m_CameraBackground.camera.enabled) {
			GData.m_CameraBackground.camera.targetTexture = m_RT;
			GData.m_CameraBackground.camera.Render();
			GData.m_CameraBackground.camera.targetTexture = null;
		}
		
		if(GData.m_CameraMain.gameObject.activeInHierarchy && GData.m_CameraMain.camera.enabled) {
			GData.m_CameraMain.camera.targetTexture = m_RT;
			GData.m_CameraMain.camera.Render();
			GData.m_CameraMain.camera.targetTexture = null;
		}
		
		if(GData.m_CameraList.gameObject.activeInHierarchy && GData.m_CameraList.camera.enabled) {
			GData.m_CameraList.camera.targetTexture = m_RT;
			GData.m_CameraList.camera.Render();
			GData.m_CameraList.camera.targetTexture = null;
		}
		if(GData.m_CameraBattle.gameObject.activeInHierarchy && GData.m_CameraBattle.camera.enabled) {
			GData.m_CameraBattle.camera.targetTexture = m_RT;
			GData.m_CameraBattle.camera.Render();
			GData.m_CameraBattle.camera.targetTexture = null;
		}
		if(GData.m_CameraForeground.gameObject.activeInHierarchy && GData.m_CameraForeground.camera.enabled) {
			GData.m_CameraForeground.camera.targetTexture = m_RT;
			GData.m_CameraForeground.camera.Render();
			GData.m_CameraForeground.camera.targetTexture = null;
		}
		if(GData.m_CameraTalk.gameObject.activeInHierarchy && GData.m_CameraTalk.camera.enabled) {
			GData.m_CameraTalk.camera.targetTexture = m_RT;
			GData.m_CameraTalk.camera.Render();
			GData.m_CameraTalk.camera.targetTexture = null;
		}
		
		RenderTexture.active = null;
		
		m_Sprite.material.SetTexture("_MainTex", m_RT);
	}
	
	void OnDestroy() {
		if(m_Sprite.material != null) {
			Destroy(m_Sprite.material);
		}
	}
	public IEnumerator Co() {
		yield return null;
		GData.m_CameraClear.clearFlags = CameraClearFlags.Skybox;
		m_Sprite.type = UISprite.Type.Book;
		float time = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - time < 0.6f) {
			// Bend y falls from 1 to 0 and z rises from 0 to 1; at 0.3 s both are 0.5.
			m_Sprite.Bend = new Vector3(-1.0f, 1-(Time.realtimeSinceStartup - time) / 0.6f, (Time.realtimeSinceStartup - time) / 0.6f);
			yield return null;
		}
		Destroy(this.gameObject);
	}
}
