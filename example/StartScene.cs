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
		main.m_CameraMain = AddCamera(root, "CameraMain");
		main.m_CameraList = AddCamera(root, "CameraList");
		main.m_CameraBattle = AddCamera(root, "CameraBattle");
		main.m_CameraForeground = AddCamera(root, "CameraForeground");
		main.m_CameraTalk = AddCamera(root, "CameraTalk");
		main.m_CameraPopup = AddCamera(root, "CameraPopup");

		GameObject panel = new GameObject("MainPanel", typeof(UIPanel));
		panel.transform.parent = main.m_CameraMain.transform;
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
	// to the object as UIButtonMessage does, "Name=text" types into its UIInput, "wait:N" plays N more frames.
	public static string Step(string step)
	{
		if (step.StartsWith("wait:"))
		{
			Frames(int.Parse(step.Substring(5)));
			return null;
		}
		int eq = step.IndexOf('=');
		int colon = step.LastIndexOf(':');
		string name = eq >= 0 ? step.Substring(0, eq) : (colon >= 0 ? step.Substring(0, colon) : step);
		GameObject go = GameObject.Find(name);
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
