// The host example: what Unity does with the start scene, and the screen printed as text.
using System.Collections.Generic;
using System.Text;
using System.Threading;
using UnityEngine;

public static class StartScene
{
	// Creates the start scene's objects and sets GameMainObject's inspector fields (server type JP, patch NONE).
	public static GameMainObject Build()
	{
		GameObject root = new GameObject("GameMainObject");
		root.SetActive(false);

		GameMainObject main = root.AddComponent<GameMainObject>();
		root.AddComponent<DataLoadManager>();
		main.g_ServerType = GData.SERVERTYPE.JP;
		main.g_PatchType = GData.PatchType.NONE;

		GameObject clear = new GameObject("CameraClear", typeof(Camera), typeof(AudioListener));
		clear.transform.parent = root.transform;
		main.m_CameraClear = clear.GetComponent<Camera>();
		main.m_CameraBackground = AddCamera(root, "CameraBackground");
		// the main camera's rig: its camera and, beside it, the panel it draws (so hiding the camera, as the battle and
		// the tutorial do, stops drawing the panel but does not deactivate it)
		GameObject mainRig = new GameObject("CameraMain");
		mainRig.transform.parent = root.transform;
		main.m_CameraMain = AddCamera(mainRig, "Camera");
		main.m_CameraList = AddCamera(root, "CameraList");
		main.m_CameraBattle = AddCamera(root, "CameraBattle");
		main.m_CameraForeground = AddCamera(root, "CameraForeground");
		main.m_CameraTalk = AddCamera(root, "CameraTalk");
		main.m_CameraPopup = AddCamera(root, "CameraPopup");

		GameObject panel = new GameObject("MainPanel", typeof(UIPanel));
		panel.transform.parent = mainRig.transform;
		main.m_MainPanel = panel.GetComponent<UIPanel>();

		main.m_MyCardSDK = new GameObject("MyCard_SDK_Plugin", typeof(MyCard_SDK_Plugin)).GetComponent<MyCard_SDK_Plugin>();

		root.SetActive(true);
		return main;
	}

	static UICamera AddCamera(GameObject root, string name)
	{
		GameObject go = new GameObject(name, typeof(Camera), typeof(UICamera));
		go.transform.parent = root.transform;
		return go.GetComponent<UICamera>();
	}

	// Plays frames, giving the network and the settings download time to answer.
	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerLoop.RunFrame();
			Thread.Sleep(2);
		}
	}

	// The user's part: "Name" clicks an object (its OnClick, as NGUI does), "Name:Handler" sends the handler
	// to the object as UIButtonMessage does, "Name=text" types into its UIInput, "wait:N" plays N more frames;
	// "Name#N" (in each of them) picks the N-th active object of that name, as one card of a list.
	public static string Step(string step)
	{
		if (step.StartsWith("wait:"))
		{
			Frames(int.Parse(step.Substring(5)));
			return null;
		}
		if (step.StartsWith("press:"))
			return Press(step.Substring(6));
		int eq = step.IndexOf('=');
		int colon = step.LastIndexOf(':');
		string name = eq >= 0 ? step.Substring(0, eq) : (colon >= 0 ? step.Substring(0, colon) : step);
		int hash = name.LastIndexOf('#');
		GameObject go = hash > 0 ? Nth(name.Substring(0, hash), int.Parse(name.Substring(hash + 1))) : GameObject.Find(name);
		if (go == null)
			return "no active object named " + name;
		if (eq >= 0)
		{
			UIInput input = go.GetComponent<UIInput>();
			if (input == null)
				return name + " has no UIInput";
			input.text = step.Substring(eq + 1);
		}
		else if (colon >= 0)
		{
			go.SendMessage(step.Substring(colon + 1), go, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
		return null;
	}

	// A tap as NGUI's UICamera gives it: the touch at the object's point on the nearest UICamera (none while that
	// camera is disabled: the input is locked, nor on an object whose collider is off), OnPress(true), OnPress(false), OnClick.
	static string Press(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null)
			return "no active object named " + name;
		UICamera cam = null;
		for (Transform t = go.transform; t != null && cam == null; t = t.parent)
			cam = t.GetComponentInChildren<UICamera>();
		if (cam == null || !cam.enabled)
			return "no camera takes the touch on " + name;
		if (go.collider != null && !go.collider.enabled)
			return name + " takes no touch now: its collider is off";
		Vector3 p = cam.camera.WorldToScreenPoint(go.transform.position);
		UICamera.currentTouch = new MouseOrTouch() { pos = new Vector2(p.x, p.y) };
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return null;
	}

	// "Name#N": the N-th (from 1) active object of that name in hierarchy order, as the user touches one card of a list.
	static GameObject Nth(string name, int n)
	{
		List<GameObject> found = new List<GameObject>();
		foreach (GameObject go in PlayerLoop.AllGameObjects())
			if (go.activeInHierarchy && go.name == name)
				found.Add(go);
		found.Sort((a, b) => string.CompareOrdinal(Order(a.transform), Order(b.transform)));
		return n >= 1 && n <= found.Count ? found[n - 1] : null;
	}

	static string Order(Transform t)
	{
		return (t.parent == null ? "" : Order(t.parent)) + "/" + t.GetSiblingIndex().ToString("D5");
	}

	// The screen as text: the active labels and sprite names, in hierarchy order.
	public static string Screen()
	{
		StringBuilder sb = new StringBuilder();
		foreach (GameObject go in PlayerLoop.AllGameObjects())
		{
			if (go.transform.parent == null)
				Print(go.transform, sb);
		}
		return sb.ToString();
	}

	static void Print(Transform t, StringBuilder sb)
	{
		if (!t.gameObject.activeInHierarchy)
			return;
		UILabel label = t.GetComponent<UILabel>();
		if (label != null && label.enabled && !string.IsNullOrEmpty(label.text))
			sb.AppendLine("label  " + PathOf(t) + ": " + label.text.Replace("\n", "\\n"));
		UISprite sprite = t.GetComponent<UISprite>();
		if (sprite != null && sprite.enabled && !string.IsNullOrEmpty(sprite.spriteName))
			sb.AppendLine("sprite " + PathOf(t) + ": " + sprite.spriteName);
		for (int i = 0; i < t.childCount; i++)
			Print(t.GetChild(i), sb);
	}

	public static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}
}
