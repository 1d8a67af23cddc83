/*
 * Runs a scripted tutorial as a full-screen overlay that works through a list of tutorial records
 * one at a time. CreateTutorialWnd builds the window and hands it the list. Start and NextStep
 * call UpdateData, which picks a coroutine by the current record's type; that coroutine draws
 * marks, comment bubbles, a finger or an arrow, and fills the four input delegates. The overlay's
 * BoxCollider receives hover, press, click and drag and forwards them through those delegates.
 * FinishStep either calls NextStep or sends the record's post-message name to this object, so a
 * handler below can drive game screens, build local battles or edit player data before it calls
 * NextStep. Every per-step object goes into m_Garbages for ClearGarbages, and moving past the last
 * record destroys the window, whose OnDestroy restores the cameras.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.GameData;
using Oblefen.Tasks;
using TELRELIN;
using TELRELIN.Network;
using TELRELIN.NetworkTasks;
using TELRELIN.Tasks.Base;
using System.Linq;
using Object = UnityEngine.Object;

public partial class TutorialWnd : MonoBehaviour 
{
	/// <summary>
	/// Template widgets that are cloned with Instantiate for each step. CreateMark and
	/// CreateComment parent the clones under this window and track them in m_Garbages.
	/// </summary>
	public UISprite m_CachedBackground;
	public UISprite m_CachedMark;
	public UISprite m_CachedBlackMark;
	public UISprite m_CachedComment;
	public UISprite m_CachedFinger;
	public UISprite m_CachedShadow;
	public UISprite m_CachedArrow;

	public UILabel m_CachedNormalText;
	public UILabel m_CachedAssignText;
	public UILabel m_CachedSummaryText;
	/// <summary>
	/// Template for the animated character beside each comment bubble; CreateComment swaps its
	/// atlas and name prefix according to m_cServant.
	/// </summary>
	public UISpriteAnimation m_CachedAdventurer;

	/// <summary>
	/// Every object created for the current step: widgets, finger, arrow and material copies.
	/// ClearGarbages destroys them at the start of each UpdateData, in several handlers and in
	/// OnDestroy.
	/// </summary>
	private List<Object> m_Garbages = new List<Object >();

	/// <summary>
	/// Records run in order. It must be set before Start reads it, and CreateTutorialWnd sets it
	/// straight after Instantiate.
	/// </summary>
	private List<_TUTORIALDATA_> m_Tutorials;
	/// <summary>
	/// Position of the current record in m_Tutorials. Only Start resets it and only NextStep
	/// advances it, and FinishStep reads the record at this index to find its post message.
	/// </summary>
	private int m_Index;
	/// <summary>
	/// Heroes picked as PVP defence and attack leaders by the two leader-click handlers, later
	/// written into the PVP team arrays by SendPVP.
	/// </summary>
	private DB_HERO_DATA m_PVPLeader;
	private DB_HERO_DATA m_PVPAtkLeader;

	/// <summary>
	/// Per-step handlers called by OnHover, OnPress, OnClick and OnDrag. ResetCollider nulls all
	/// four, and while they are null the full-size overlay collider takes input without acting on
	/// it.
	/// </summary>
	private HoverFunc m_HoverFunc;
	private PressFunc m_PressFunc;
	private ClickFunc m_ClickFunc;
	private DragFunc m_DragFunc;
	private delegate void HoverFunc( bool isOver );
	private delegate void PressFunc( bool isPressed );
	private delegate void ClickFunc();
	private delegate void DragFunc( Vector2 delta );
	
	/// <summary>
	/// Window made by the latest CreateTutorialWnd call; nothing in this class sets it back to
	/// null.
	/// </summary>
	public static TutorialWnd g_Instance = null;
	/// <summary>
	/// Expands the id into its record list through _TUTORIALDATA_.Range and opens the window with
	/// that list.
	/// </summary>
	public static void CreateTutorialWnd(uint id)
	{
		CreateTutorialWnd(_TUTORIALDATA_.Range(id));
	}

	/// <summary>
	/// Instantiates the prefab, parents it under the main panel and assigns the list before
	/// SetActive, so the list is in place when Start runs.
	/// </summary>
	public static void CreateTutorialWnd(List<_TUTORIALDATA_> list)
	{
		g_Instance = ((GameObject)Instantiate(GData.dataLoadManager.LoadObject("THSGUIEx/CreateCharacterWnd/TutorialWnd"))).GetComponent<TutorialWnd>();
		g_Instance.transform.parent = GData.m_MainPanel.transform;
		g_Instance.m_Tutorials = list;
		g_Instance.gameObject.SetActive(true);
	}

	/// <summary>
	/// Replaces each mark template's material with a private copy before changing its shader, so
	/// the shared material is left alone. Copying _MainTex into _AlphaTex lets the new shader read
	/// the same texture as alpha. Clones made later by CreateMark start from these copies, and
	/// OnDestroy destroys them.
	/// </summary>
	void Awake()
	{
		m_CachedMark.material = new Material(m_CachedMark.material);
		m_CachedMark.material.shader = Shader.Find("TELRELIN/Single");
		m_CachedMark.material.SetTexture("_AlphaTex", m_CachedMark.material.GetTexture("_MainTex"));

		m_CachedBlackMark.material = new Material(m_CachedBlackMark.material);
		m_CachedBlackMark.material.shader = Shader.Find("TELRELIN/SpreadSingle");
		m_CachedBlackMark.material.SetTexture("_AlphaTex", m_CachedBlackMark.material.GetTexture("_MainTex"));
	}

	/// <summary>
	/// Begins at the first record; Start runs after CreateTutorialWnd has set m_Tutorials.
	/// </summary>
	void Start()
	{
		m_Index = 0;
		UpdateData();
	}

	/// <summary>
	/// Runs each time a step begins: ResetCollider clears the previous handlers, ClearGarbages
	/// removes the previous visuals, and then one coroutine is started for the record's type. A
	/// type that matches none of the six cases starts nothing and installs no handler, so the
	/// overlay blocks input without reacting.
	/// </summary>
	void UpdateData()
	{
		ResetCollider();
		ClearGarbages();
		switch (m_Tutorials[m_Index].cType)
		{
		case _TUTORIALDATA_.Type.NORMAL_SUMMARY:
			StartCoroutine(UpdateDataSummary(m_Tutorials[m_Index]));
			break;
		case _TUTORIALDATA_.Type.NORMAL_DIALOG:
			StartCoroutine(UpdateDataDialog(m_Tutorials[m_Index]));
			break;
		case _TUTORIALDATA_.Type.NORMAL_DELAY:
			StartCoroutine(UpdateDataDelay(m_Tutorials[m_Index]));
			break;
		case _TUTORIALDATA_.Type.NORMAL_RANDOM_CLICK:
			StartCoroutine(UpdateDataRandomClick(m_Tutorials[m_Index]));
			break;
		case _TUTORIALDATA_.Type.NORMAL_ASSIGN_CLICK:
			StartCoroutine(UpdateDataAssignClick(m_Tutorials[m_Index]));
			break;
		case _TUTORIALDATA_.Type.NORMAL_ASSIGN_DRAG:
			StartCoroutine(UpdateDataAssignDrag(m_Tutorials[m_Index]));
			break;
		}
	}

	/// <summary>
	/// Full-screen story page. pParams[0] holds an atlas path, a sprite name and an optional "rgb"
	/// or "alpha" flag; pParams[1] holds x and y, plus an optional scale and line gap; pParams[2]
	/// holds the text, split into pages by the "[FFFFFF][-]" marker. Clicks reveal one page at a
	/// time, and the click after the last page finishes the step.
	/// </summary>
	IEnumerator UpdateDataSummary(_TUTORIALDATA_ tutorialData)
	{
		SetCamera(false, false);
		// The Switching transition plays only when this page does not continue a summary with the
		// same background and layout. Two summaries in a row with equal pParams[0] and pParams[1]
		// change text without a transition.
		if (m_Index == 0 || m_Tutorials[m_Index - 1].cType != _TUTORIALDATA_.Type.NORMAL_SUMMARY || m_Tutorials[m_Index - 1].pParams[0] != tutorialData.pParams[0] || m_Tutorials[m_Index - 1].pParams[1] != tutorialData.pParams[1])
		{
			Switching.CreateSwitching();
		}

		// Any of these characters separates tokens and empty tokens are dropped, so "path; name
		// rgb" gives three tokens.
		string[] subs = tutorialData.pParams[0].Split(new char[]{';', ' ', '(', ')', '\t', '\n', '\r'}, StringSplitOptions.RemoveEmptyEntries);
		if (subs.Length >= 2)
		{
			UISprite background = Instantiate(m_CachedBackground) as UISprite;
			background.atlas = GData.dataLoadManager.LoadObject(subs[0]).GetComponent<UIAtlas>();
			background.spriteName = subs[1];
			background.transform.parent = transform;
			background.MakePixelPerfect();
			m_Garbages.Add(background.gameObject);

			// The "rgb" flag clears the alpha texture, and "alpha" shows the alpha texture as the
			// main one. Either way the material is copied first so the template is untouched, and
			// the copy is tracked for cleanup.
			if (subs.Length >= 3 && subs[2] == "rgb")
			{
				background.material = new Material(background.material);
				background.material.SetTexture("_AlphaTex", null);
				m_Garbages.Add(background.material);
			}
			else if (subs.Length >= 3 && subs[2] == "alpha")
			{
				background.material = new Material(background.material);
				background.material.SetTexture("_MainTex", background.material.GetTexture("_AlphaTex"));
				background.material.SetTexture("_AlphaTex", null);
				m_Garbages.Add(background.material);
			}
		}

		// Two labels are placed at the same spot. text holds the pages already shown and textfade
		// holds the page fading in.
		UILabel text = Instantiate(m_CachedSummaryText) as UILabel;
		text.transform.parent = transform;
		m_Garbages.Add(text.gameObject);

		UILabel textfade = Instantiate(m_CachedSummaryText) as UILabel;
		textfade.transform.parent = transform;
		m_Garbages.Add(textfade.gameObject);
		
		// Reuses the separators above. A value of "0 120 1.2 8" gives position (0, 120), scale 1.2
		// on x and y, and a line gap of 8.
		subs = tutorialData.pParams[1].Split(new char[]{';', ' ', '(', ')', '\t', '\n', '\r'}, StringSplitOptions.RemoveEmptyEntries);
		if (subs.Length >= 2)
		{
			text.transform.localPosition = new Vector3(float.Parse(subs[0]), float.Parse(subs[1]), text.transform.localPosition.z);
			textfade.transform.localPosition = new Vector3(float.Parse(subs[0]), float.Parse(subs[1]), textfade.transform.localPosition.z);
		}

		if (subs.Length >= 3)
		{
			text.transform.localScale = new Vector3(float.Parse(subs[2]), float.Parse(subs[2]), 1.0f);
			textfade.transform.localScale = new Vector3(float.Parse(subs[2]), float.Parse(subs[2]), 1.0f);
		}

		if (subs.Length >= 4)
		{
			text.m_Gap = new Vector2(text.m_Gap.x, float.Parse(subs[3]));
			textfade.m_Gap = new Vector2(textfade.m_Gap.x, float.Parse(subs[3]));
		}

		// With no marker, the whole string is one page. pParams[2] needs at least one non-empty
		// segment, because with zero segments summaries[0] is out of range.
		string[] summaries = tutorialData.pParams[2].Split(new string[]{"[FFFFFF][-]"}, StringSplitOptions.RemoveEmptyEntries);
		if (summaries.Length <= 1)
		{
			m_ClickFunc = FinishStep;
			text.text = summaries[0];
			textfade.text = string.Empty;
			m_ClickFunc = FinishStep;
			yield break;
		}

		m_ClickFunc = FinishStep;
		// Only newline characters are mirrored between the two labels, so both keep the same line
		// count. With pages "A\n", "B\n" and "C" at i = 1, text becomes "A\n\n" and textfade
		// becomes "\nB\n".
		for (int i = 0 ; i < summaries.Length ; ++i)
		{
			text.text = string.Empty;
			textfade.text = string.Empty;
			for (int j = 0 ; j < i ; ++j)
			{
				text.text += summaries[j];
				foreach (char c in summaries[j])
				{
					if (c == '\n')
					{
						textfade.text += c;
					}
				}
			}

			textfade.text += summaries[i];
			foreach (char c in summaries[i])
			{
				if (c == '\n')
				{
					text.text += c;
				}
			}
			for (int j = i + 1 ; j < summaries.Length ; ++j)
			{
				foreach (char c in summaries[j])
				{
					if (c == '\n')
					{
						text.text += c;
						textfade.text += c;
					}
				}
			}

			// Fades the new page in over 0.3 s. A click during the fade sets now to
			// float.MinValue, so the loop condition fails on the next frame and alpha jumps to 1.
			float now = Time.time;
			m_ClickFunc = delegate {
				now = float.MinValue;
			};
			while (Time.time < now + 0.3f)
			{
				textfade.alpha = (Time.time - now) / 0.3f;
				yield return null;
			}
			textfade.alpha = 1.0f;
			
			// On the last page the next click finishes the step. Earlier pages wait for one click,
			// which starts the next iteration and the next fade.
			if (i >= summaries.Length - 1)
			{
				m_ClickFunc = FinishStep;
				yield break;
			}
			else
			{
				bool next = false;
				m_ClickFunc = delegate {
					next = true;
				};
				while (!next)
				{
					yield return null;
				}
			}
		}
	}

	/// <summary>
	/// Chooses pParams[0] when m_cServant is 1 and pParams[1] when it is 2; any other value yields
	/// no ids and an empty dialog list. Each id is parsed with uint.Parse and expanded through
	/// _DIALOGDATA_.Range.
	/// </summary>
	IEnumerator UpdateDataDialog(_TUTORIALDATA_ tutorialData)
	{
		SetCamera(false, false);
		string[] subs = new string[0];
		if (GData.PlayerParams.m_cServant == (byte)1)
		{
			subs = tutorialData.pParams[0].Split(new char[]{';', ' ', '(', ')', '\t', '\n', '\r'}, StringSplitOptions.RemoveEmptyEntries);
		}
		else if (GData.PlayerParams.m_cServant == (byte)2)
		{
			subs = tutorialData.pParams[1].Split(new char[]{';', ' ', '(', ')', '\t', '\n', '\r'}, StringSplitOptions.RemoveEmptyEntries);
		}

		List<_DIALOGDATA_> list = new List<_DIALOGDATA_>();
		foreach (string sub in subs)
		{
			list.AddRange(_DIALOGDATA_.Range(uint.Parse(sub)));
		}

		Switching.CreateSwitching();
		DialogWnd.CreateDialogWnd(list, false);
		// Each click advances the dialog. The second check is not an else, so a click that arrives
		// once the dialog window is gone finishes the step.
		m_ClickFunc = delegate {
			if (DialogWnd.g_Instance != null)
			{
				DialogWnd.g_Instance.SendMessage("NextDialog");
			}
			if (DialogWnd.g_Instance == null) 
			{
				FinishStep();
			}
		};
		yield break;
	}

	/// <summary>
	/// pParams[0] is a whole number of milliseconds, so "1500" waits 1.5 s. The one-argument
	/// SetCamera only disables the cameras and leaves their active state as it is.
	/// </summary>
	IEnumerator UpdateDataDelay(_TUTORIALDATA_ tutorialData)
	{
		SetCamera(false);
		yield return new WaitForSeconds(int.Parse(tutorialData.pParams[0]) / 1000.0f);
		FinishStep();
	}

	/// <summary>
	/// Any click anywhere on the full-size overlay finishes this step. The mark (x y w h from
	/// pParams[0]) and the comment (x y from pParams[1], text from pParams[2]) are only shown when
	/// enough numbers are given.
	/// </summary>
	IEnumerator UpdateDataRandomClick(_TUTORIALDATA_ tutorialData)
	{
		SetCamera(false);
		m_ClickFunc = FinishStep;
		string[] subs = tutorialData.pParams[0].Split(new char[]{';', ' ', '(', ')', '\t', '\n', '\r'}, StringSplitOptions.RemoveEmptyEntries);
		if (subs.Length >= 4)
		{
			CreateMark(float.Parse(subs[0]), float.Parse(subs[1]), float.Parse(subs[2]), float.Parse(subs[3]));
		}

		subs = tutorialData.pParams[1].Split(new char[]{';', ' ', '(', ')', '\t', '\n', '\r'}, StringSplitOptions.RemoveEmptyEntries);
		if (subs.Length >= 2)
		{
			CreateComment(float.Parse(subs[0]), float.Parse(subs[1]), tutorialData.pParams[2]);
		}

		yield break;
	}

	/// <summary>
	/// Highlights one named button and lets clicks through to it. Waiting a frame first gives the
	/// screen time to build. The step then polls each frame until a TutorialMsg named pParams[0]
	/// exists, until its world x is at least -360, and until its position matches the previous
	/// frame, so a sliding button has come to rest before the overlay is fitted to it.
	/// </summary>
	IEnumerator UpdateDataAssignClick(_TUTORIALDATA_ tutorialData)
	{
		SetCamera(false);
		yield return null;
		TutorialMsg button = null;
		while ((button = FindMsg(tutorialData.pParams[0])) == null)
		{
			yield return null;
		}
		while (button.transform.position.x < -360f)
		{
			yield return null;
		}
		Vector3 pos = button.transform.position;
		while (true)
		{
			yield return null;
			if (button.transform.position == pos)
			{
				break;
			}
			else
			{
				pos = button.transform.position;
			}
		}

		// Hover and press on the overlay are passed straight to the button, so it shows its normal
		// pressed and hover states.
		m_HoverFunc = delegate (bool isOver) {
			button.gameObject.SendMessage("OnHover", isOver, SendMessageOptions.DontRequireReceiver);
		};
		m_PressFunc = delegate (bool isPressed) {
			button.gameObject.SendMessage("OnPress", isPressed, SendMessageOptions.DontRequireReceiver);
		};
		// With no post message the click goes to the button and FinishStep advances. With a post
		// message the click is not forwarded, and the named handler receives the button as its
		// parameter and sends OnClick itself.
		m_ClickFunc = delegate {
			if (tutorialData.pPostMsg == string.Empty)
			{
				button.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
			FinishStep(button);
		};

		(collider as BoxCollider).center = button.transform.position + button.GetComponent<BoxCollider>().center;
		(collider as BoxCollider).size = Vector3.Scale(button.transform.lossyScale, (button.collider as BoxCollider).size);
		// The overlay collider now covers the button, and the mark is 15 units larger in each
		// direction than the collider: a 100 by 40 button gets a 115 by 55 mark around the same
		// center.
		UISprite mark = CreateMark((collider as BoxCollider).center.x, (collider as BoxCollider).center.y, (collider as BoxCollider).size.x + 15f, (collider as BoxCollider).size.y + 15f);

		UISprite comment = null;
		// Comment placement: a mark that spans y = 400 puts the bubble at y = 300; otherwise the
		// bubble sits 200 units past the mark's edge on the side toward the screen center. For a
		// mark at y = 150 with height 60, the bubble goes to 150 - 30 - 200 = -80.
		if (tutorialData.pParams[2] != string.Empty)
		{
			if (mark == null)
			{
				comment = CreateComment(0f, 0f, tutorialData.pParams[2]);
			}
			else if (mark.transform.localPosition.y + mark.transform.localScale.y / 2f > 400f && mark.transform.localPosition.y - mark.transform.localScale.y / 2f < 400f)
			{
				comment = CreateComment(0f, 300f, tutorialData.pParams[2]);
			}
			else if (mark.transform.localPosition.y > 0f)
			{
				comment = CreateComment(0f, mark.transform.localPosition.y - mark.transform.localScale.y / 2f - 200f, tutorialData.pParams[2]);
			}
			else
			{
				comment = CreateComment(0f, mark.transform.localPosition.y + mark.transform.localScale.y / 2f + 200f, tutorialData.pParams[2]);
			}
		}

		// The finger's x is the midpoint of the two middle values among the bubble's and the
		// mark's left and right edges, which lands between the two spans. A bubble from -200 to
		// 200 and a mark from 100 to 300 sort to -200, 100, 200, 300, giving x = 150.
		UISprite finger = Instantiate(m_CachedFinger) as UISprite;
		finger.transform.parent = transform;
		if (comment != null)
		{
			List<float> list = new List<float>();
			list.Add(comment.transform.localPosition.x + comment.transform.localScale.x / 2);
			list.Add(comment.transform.localPosition.x - comment.transform.localScale.x / 2);
			list.Add(mark.transform.localPosition.x + mark.transform.localScale.x / 2);
			list.Add(mark.transform.localPosition.x - mark.transform.localScale.x / 2);
			list.Sort();
			finger.transform.localPosition = Vector3.right * (list[1] + list[2]) / 2;
		}
		else
		{
			finger.transform.localPosition = Vector3.right * mark.transform.localPosition.x;
		}

		// The finger sits against the mark's edge that faces the screen center, and below-center
		// marks flip it vertically so it still points at the mark.
		if (mark.transform.localPosition.y > 0)
		{
			finger.transform.localPosition += Vector3.up * (mark.transform.localPosition.y - mark.transform.localScale.y / 2 - finger.transform.localScale.y / 2);
		}
		else
		{
			finger.transform.localPosition += Vector3.up * (mark.transform.localPosition.y + mark.transform.localScale.y / 2 + finger.transform.localScale.y / 2);
		}
		if (mark.transform.localPosition.y <= 0)
		{
			finger.transform.localScale = Vector3.Scale(finger.transform.localScale, new Vector3(1f, -1f, 1f));
		}
		m_Garbages.Add(finger.gameObject);

		// Bobs the finger toward the mark every 0.5 s by up to 20 units, and the sign of its y
		// scale sets the direction. The loop ends when ClearGarbages destroys the finger or
		// NextStep stops the coroutine.
		float now = Time.time;
		pos = finger.transform.localPosition;
		while (finger != null)
		{
			finger.transform.localPosition = pos + Vector3.up * Mathf.Abs(Mathf.Sin((Time.time - now) / 0.5f * Mathf.PI)) * 20.0f * Mathf.Sign(finger.transform.localScale.y);
			yield return null;
		}
	}

	/// <summary>
	/// Guides a drag on a named control. Unlike the click step it searches only once, and a missing
	/// control finishes the step at once. Hover, click and drag pass through to the control. A
	/// release only counts after a press has been seen (canRelease), and that release finishes the
	/// step with the control as the parameter.
	/// </summary>
	IEnumerator UpdateDataAssignDrag(_TUTORIALDATA_ tutorialData)
	{
		SetCamera(true, false);
		TutorialMsg button = FindMsg(tutorialData.pParams[0]);
		if (button == null)
		{
			FinishStep();
			yield break;
		}

		UISprite arrow = null;
		float arrowTime = Time.time;
		bool canRelease = false;
		m_HoverFunc = delegate (bool isOver) {
			button.gameObject.SendMessage("OnHover", isOver, SendMessageOptions.DontRequireReceiver);
		};
		m_ClickFunc = delegate {
			button.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		};
		m_DragFunc = delegate (Vector2 delta) {
			button.gameObject.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		};
		m_PressFunc = delegate (bool isPressed) {
			if (!canRelease && !isPressed)
			{
				return;
			}
			canRelease = true;
			// The arrow hides while the player holds the press and reappears on release. Resetting
			// arrowTime restarts its path from the first point.
			if (arrow != null)
			{
				arrow.gameObject.SetActive(!isPressed);
			}
			arrowTime = Time.time;
			// When a post message is set, a release is not forwarded. The named handler, such as
			// the CheckEliminateRune methods, decides whether to send OnPress(false).
			if (isPressed || tutorialData.pPostMsg == string.Empty)
			{
				button.gameObject.SendMessage("OnPress", isPressed, SendMessageOptions.DontRequireReceiver);
			}
			if (!isPressed)
			{
				FinishStep(button);
			}
		};

		// Hands the overlay collider to the control's GetProjectedCollider; the collider's center
		// afterwards becomes the arrow's first point.
		button.GetProjectedCollider(collider as BoxCollider);
		string[] subs = tutorialData.pParams[1].Split(new char[]{';', ' ', '(', ')', '\t', '\n', '\r'}, StringSplitOptions.RemoveEmptyEntries);
		UISprite mark = null;
		// pParams[1] holds four numbers for the mark rectangle, followed by x y pairs for arrow
		// waypoints.
		if (subs.Length >= 4)
		{
			mark = CreateMark(float.Parse(subs[0]), float.Parse(subs[1]), float.Parse(subs[2]), float.Parse(subs[3]));
		}

		if (tutorialData.pParams[2] != string.Empty)
		{
			if (mark == null)
			{
				CreateComment(0f, 0f, tutorialData.pParams[2]);
			}
			else if (mark.transform.localPosition.y > 0f)
			{
				CreateComment(0f, mark.transform.localPosition.y - mark.transform.localScale.y / 2f - 200f, tutorialData.pParams[2]);
			}
			else
			{
				CreateComment(0f, mark.transform.localPosition.y + mark.transform.localScale.y / 2f + 200f, tutorialData.pParams[2]);
			}
		}

		Vector3[] arrowPos = null;
		// An arrow needs at least one waypoint pair. Eight numbers give (8 - 4) / 2 + 1 = 3
		// points: the collider center, then (s4, s5) and (s6, s7). A leftover odd number is
		// ignored.
		if (subs.Length >= 6)
		{
			arrow = Instantiate(m_CachedArrow) as UISprite;
			arrow.transform.parent = transform;
			m_Garbages.Add(arrow.gameObject);

			arrowPos = new Vector3[(subs.Length - 4) / 2 + 1];
			arrowPos[0] = (collider as BoxCollider).center;
			for (int i = 1 ; i < arrowPos.Length ; ++i)
			{
				arrowPos[i] = new Vector3(float.Parse(subs[i * 2 + 2]), float.Parse(subs[i * 2 + 3]), arrow.transform.localPosition.z);
			}
		}
		
		// Each 0.5 s cycle moves along one segment: it holds at the start for 0.1 s, then eases in
		// cubically over 0.4 s. With three points at 1.3 s, index = 2 % 2 = 0 and delta = 0.3, so
		// the lerp factor is (0.2 / 0.4)^3 = 0.125. With no arrow the loop never runs.
		while (arrow != null)
		{
			int index = (int)((Time.time - arrowTime) / 0.5f) % (arrowPos.Length - 1);
			float delta = (Time.time - arrowTime) % 0.5f;
			if (delta < 0.1f)
			{
				arrow.transform.localPosition = arrowPos[index];
			}
			else
			{
				arrow.transform.localPosition = Vector3.Lerp(arrowPos[index], arrowPos[index + 1], Mathf.Pow((delta - 0.1f) / 0.4f, 3.0f));
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Places the highlight at z = -60 with the given size, plus a dark frame 10 units further
	/// along z and 10 units larger in width and height. Both are tracked for cleanup, and the
	/// highlight is returned so callers can place comments and the finger around it.
	/// </summary>
	UISprite CreateMark(float x, float y, float w, float h)
	{
		UISprite mark = Instantiate(m_CachedMark) as UISprite;
		mark.transform.parent = transform;
		mark.transform.localPosition = new Vector3(x, y, -60f);
		mark.transform.localScale = new Vector3(w, h, 1f);
		m_Garbages.Add(mark.gameObject);

		UISprite blackMark = Instantiate(m_CachedBlackMark) as UISprite;
		blackMark.transform.parent = transform;
		blackMark.transform.localPosition = mark.transform.localPosition + new Vector3(0f, 0f, 10f);
		blackMark.transform.localScale = mark.transform.localScale + new Vector3(10f, 10f, 0f);
		m_Garbages.Add(blackMark.gameObject);

		return mark;
	}

	/// <summary>
	/// Builds the comment bubble at (x, y): the text label sits 60 units left of center, and the
	/// bubble is the label's scaled size plus 180 by 60. A label of scale 24 with relativeSize (10,
	/// 2) gets a 420 by 108 bubble. The character sits 90 units in from the bubble's right edge and
	/// 30 up from its bottom, with a shadow one unit behind it. Returns the bubble for layout.
	/// </summary>
	UISprite CreateComment(float x, float y, string p)
	{
		UILabel commentText = Instantiate(m_CachedNormalText) as UILabel;
		commentText.text = p;
		commentText.transform.parent = transform;
		commentText.pivot = UIWidget.Pivot.Center;
		commentText.transform.localPosition = new Vector3(x - 60f, y, -72f);
		commentText.pivot = UIWidget.Pivot.Left;
		m_Garbages.Add(commentText.gameObject);

		UISprite comment = Instantiate(m_CachedComment) as UISprite;
		comment.transform.parent = transform;
		comment.transform.localPosition = new Vector3(x, y, -71f);
		comment.transform.localScale = new Vector3(commentText.transform.localScale.x * commentText.relativeSize.x + 180f, commentText.transform.localScale.y * commentText.relativeSize.y + 60f, 1f);
		m_Garbages.Add(comment.gameObject);

		UISpriteAnimation adventurer = Instantiate(m_CachedAdventurer) as UISpriteAnimation;
		adventurer.transform.parent = transform;
		adventurer.transform.localPosition = new Vector3(x + comment.transform.localScale.x / 2f - 90f, y - comment.transform.localScale.y / 2f + 30, -72f);
		// A servant value of 1 picks the first atlas and prefix; any other value picks the second.
		if (GData.PlayerParams.m_cServant == 1)
		{
			adventurer.GetComponent<UISprite>().atlas = GData.dataLoadManager.LoadObject("Data/mon1018/mon1018").GetComponent<UIAtlas>();
			adventurer.namePrefix = "1018fight";
		}
		else
		{
			adventurer.GetComponent<UISprite>().atlas = GData.dataLoadManager.LoadObject("Data/mon1019/mon1019").GetComponent<UIAtlas>();
			adventurer.namePrefix = "1019fight";
		}
		m_Garbages.Add(adventurer.gameObject);

		UISprite shadow = Instantiate(m_CachedShadow) as UISprite;
		shadow.transform.parent = transform;
		shadow.transform.localPosition = adventurer.transform.localPosition + new Vector3(0f, 0f, 1f);
		m_Garbages.Add(shadow.gameObject);

		return comment;
	}

	/// <summary>
	/// Returns the first TutorialMsg under the main panel whose m_pName equals name, or null. This
	/// GetComponentsInChildren overload skips inactive objects, so a hidden target counts as not
	/// found.
	/// </summary>
	TutorialMsg FindMsg(string name)
	{
		foreach (TutorialMsg msg in GData.m_MainPanel.GetComponentsInChildren<TutorialMsg>())
		{
			if (msg.m_pName == name)
			{
				return msg;
			}
		}
		return null;
	}

	/// <summary>
	/// Puts the overlay back to a 2048 by 2048 collider at the origin, enabled, with no handlers,
	/// so all input is blocked while a step sets up or a handler waits.
	/// </summary>
	void ResetCollider()
	{
		(collider as BoxCollider).center = Vector3.zero;
		(collider as BoxCollider).size = new Vector3(2048f, 2048f, 0f);
		collider.enabled = true;
		m_HoverFunc = null;
		m_PressFunc = null;
		m_ClickFunc = null;
		m_DragFunc = null;
	}

	/// <summary>
	/// Sets whether the main cameras and, during battle, the rune camera are active, then sets
	/// their enabled flag. MainScreenControll.g_Instance must exist.
	/// </summary>
	void SetCamera(bool active, bool enable)
	{
		GData.m_CameraBackground.gameObject.SetActive(active);
		GData.m_CameraMain.gameObject.SetActive(active);
		GData.m_CameraList.gameObject.SetActive(active);
		GData.m_CameraBattle.gameObject.SetActive(active);
		GData.m_CameraForeground.gameObject.SetActive(active);
		if (MainScreenControll.g_Instance.m_BattleWnd != null)
		{
			MainScreenControll.g_Instance.m_BattleWnd.m_RuneCamera.gameObject.SetActive(active);
		}
		SetCamera(enable);
	}

	/// <summary>
	/// Changes only the enabled flag of the same cameras and leaves their active state as it is.
	/// </summary>
	void SetCamera(bool enable)
	{
		GData.m_CameraBackground.enabled = enable;
		GData.m_CameraMain.enabled = enable;
		GData.m_CameraList.enabled = enable;
		GData.m_CameraBattle.enabled = enable;
		GData.m_CameraForeground.enabled = enable;
		if (MainScreenControll.g_Instance.m_BattleWnd != null)
		{
			MainScreenControll.g_Instance.m_BattleWnd.m_RuneCamera.enabled = enable;
		}
	}
	
	/// <summary>
	/// Destroys every tracked object and empties the list, so the next call does not touch them
	/// again.
	/// </summary>
	void ClearGarbages()
	{
		foreach (Object garbage in m_Garbages)
		{
			Destroy(garbage);
		}
		m_Garbages.Clear();
	}

	/// <summary>
	/// Removes the step's objects and the material copies made in Awake, makes every camera active
	/// and enabled again, and unloads assets that are no longer referenced.
	/// </summary>
	void OnDestroy()
	{
		ClearGarbages();
		Destroy(m_CachedMark.material);
		Destroy(m_CachedBlackMark.material);
		SetCamera(true, true);
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// The four input callbacks for the overlay collider pass the event to the current step's
	/// delegate, or ignore it when none is set.
	/// </summary>
	void OnHover(bool isOver)
	{
		if (m_HoverFunc != null)
		{
			m_HoverFunc(isOver);
		}
	}

	void OnPress(bool isPressed)
	{
		if (m_PressFunc != null)
		{
			m_PressFunc(isPressed);
		}
	}

	void OnClick()
	{
		if (m_ClickFunc != null)
		{
			m_ClickFunc();
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (m_DragFunc != null)
		{
			m_DragFunc(delta);
		}
	}

	/// <summary>
	/// Used when there is no target object. Handlers that cast their parameter with "as
	/// TutorialMsg" get null from this overload.
	/// </summary>
	void FinishStep()
	{
		FinishStep(new object());
	}
	
	/// <summary>
	/// With a post message, the name goes to this GameObject through SendMessage, and the handler
	/// with that name must call NextStep itself. Until it does, the step's handlers stay in place,
	/// so the next input can call FinishStep again. This is why handlers that return early without
	/// advancing can be retried.
	/// </summary>
	void FinishStep(object param)
	{
		if (m_Tutorials[m_Index].pPostMsg != string.Empty)
		{
			SendMessage(m_Tutorials[m_Index].pPostMsg, param);
		}
		else
		{
			NextStep();
		}
	}

	/// <summary>
	/// Stopping all coroutines ends the current step's loops, such as the finger or arrow animation
	/// and the summary fades, before the next step starts. Going past the last record destroys the
	/// window.
	/// </summary>
	void NextStep()
	{
		StopAllCoroutines();
		if (++m_Index < m_Tutorials.Count)
		{
			UpdateData();
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Builds a five-hero local battle for point 100 with seed 0 and passes it to MainTask as if it
	/// came from the server. The first hero id is 1100 + m_cType - 1, so type 2 gives 1101. For
	/// type 3 it becomes 1102 or 1103 if the player owns one of those.
	/// </summary>
	void CreateTutorialBattle()
	{
		M2C_CreateTutorialBattle send = new M2C_CreateTutorialBattle();
		send.point = 100;
		send.seed = 0;
		
		uint generalID = 1100u + GData.PlayerParams.m_cType - 1u;
		if (GData.PlayerParams.m_cType == (byte)3)
		{
			foreach (DB_HERO_DATA hero in GData.PlayerParams.m_Heros.Values)
			{
				if (hero.heroID == 1102 || hero.heroID == 1103)
				{
					generalID = hero.heroID;
					break;
				}
			}
		}
		send.heros = new DB_HERO_DATA[]
		{
			DB_HERO_DATA.CreateHero(generalID, 4, 0),
			DB_HERO_DATA.CreateHero((uint)(GData.PlayerParams.m_cServant == (byte)1 ? 1018 : 1019), 1, 0),
			DB_HERO_DATA.CreateHero(3000, 1, 0),
			DB_HERO_DATA.CreateHero(3001, 1, 0),
			DB_HERO_DATA.CreateHero((uint)(GData.PlayerParams.m_cServant == 1 ? 1019 : 1018), 6, 0),
		};
		// Types cycle through 1 to 3 from the player's type: for type 1 the slots get 1, 1, 2, 2,
		// 3, and for type 3 they get 3, 3, 1, 1, 2.
		send.heros[0].type = GData.PlayerParams.m_cType;
		send.heros[1].type = GData.PlayerParams.m_cType;
		send.heros[2].type = (byte)(GData.PlayerParams.m_cType % 3 + 1);
		send.heros[3].type = (byte)(GData.PlayerParams.m_cType % 3 + 1);
		send.heros[4].type = (byte)((GData.PlayerParams.m_cType + 1) % 3 + 1);
		send.heros[0].element = 3;
		send.heros[1].element = 1;
		send.heros[2].element = 5;
		send.heros[3].element = 2;
		send.heros[4].element = 4;
		send.heros[0].peculiarity = 0;
		send.heros[1].peculiarity = 0;
		send.heros[2].peculiarity = 0;
		send.heros[3].peculiarity = 0;
		send.heros[4].peculiarity = 0;
		send.heros[2].puzzle_skill = 561;
		send.heros[0].skill = 401;
		send.heros[1].skill = 601;
		send.heros[2].skill = 401;
		send.heros[3].skill = 601;
		// The last hero's skill depends on the player's type: 1 and 2 each have their own value,
		// and any other type gets the third.
		send.heros[4].skill = (uint)(GData.PlayerParams.m_cType == 1 ? 771 : GData.PlayerParams.m_cType == 2 ? 781 : 791);

		// The cameras are made active but not enabled before the battle is created, and the step
		// advances at once without waiting for the battle.
		SetCamera(true, false);
		MainTask mainTask = GData.GetTask(TaskType.MainTask) as MainTask;
		mainTask.M2C_CreateBattle(send);
		
		NextStep();
	}
	
	/// <summary>
	/// Advances once the Switching transition has been destroyed.
	/// </summary>
	IEnumerator WaitSwitching()
	{
		while (Switching.g_Instance != null)
		{
			yield return null;
		}
		NextStep();
	}

	/// <summary>
	/// Blocks input with the full overlay and waits until no rune is eliminating, changing or
	/// flying, no caster is active, and the battle window has no warning or running effect. Then
	/// every rune icon goes back to white. The battle window must exist.
	/// </summary>
	IEnumerator WaitBattleEffect()
	{
		ResetCollider();
		while (SkillOrderSet.Eliminating || SkillOrderSet.Changing || SkillOrderSet.RuneFlying || AdventurerControll.Casting || MainScreenControll.g_Instance.m_BattleWnd.m_Warning != null || MainScreenControll.g_Instance.m_BattleWnd.HasEffect())
		{
			yield return null;
		}
		for (int i = 0 ; i < SkillOrderSet.g_Runes.Length ; ++i)
		{
			SkillOrderSet.g_Runes[i].m_Icon.color = Color.white;
		}
		NextStep();
	}
	
	/// <summary>
	/// Used as the post message of a drag step; param is the dragged control. The release counts
	/// only if the rune order equals the mask with bits 6, 7 and 8 set (448) and RaycastLastRune
	/// succeeds. Then the battle camera is enabled just long enough to deliver the held-back
	/// OnPress(false), restored, and the step advances. Otherwise the link is reset and the drag
	/// step stays active for another try.
	/// </summary>
	void CheckEliminateRune111000000(object param)
	{
		if (SkillOrderSet.GetCurrentRuneOrder() == (1 << 6) + (1 << 7) + (1 << 8) && SkillOrderSet.RaycastLastRune())
		{
			bool cameraEnabled = GData.m_CameraBattle.enabled;
			GData.m_CameraBattle.enabled = true;
			(param as TutorialMsg).gameObject.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			GData.m_CameraBattle.enabled = cameraEnabled;
			NextStep();
		}
		else
		{
			SkillOrderSet.ResetLinkRune();
		}
	}
	
	/// <summary>
	/// Same as the handler above, with the mask of bits 0, 3 and 6 (1 + 8 + 64 = 73).
	/// </summary>
	void CheckEliminateRune001001001(object param)
	{
		if (SkillOrderSet.GetCurrentRuneOrder() == (1 << 0) + (1 << 3) + (1 << 6) && SkillOrderSet.RaycastLastRune())
		{
			bool cameraEnabled = GData.m_CameraBattle.enabled;
			GData.m_CameraBattle.enabled = true;
			(param as TutorialMsg).gameObject.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			GData.m_CameraBattle.enabled = cameraEnabled;
			NextStep();
		}
		else
		{
			SkillOrderSet.ResetLinkRune();
		}
	}
	
	/// <summary>
	/// Same check with bits 1, 4, 7 and 8 (2 + 16 + 128 + 256 = 402).
	/// </summary>
	void CheckEliminateRune110010010(object param)
	{
		if (SkillOrderSet.GetCurrentRuneOrder() == (1 << 1) + (1 << 4) + (1 << 7) + (1 << 8) && SkillOrderSet.RaycastLastRune())
		{
			bool cameraEnabled = GData.m_CameraBattle.enabled;
			GData.m_CameraBattle.enabled = true;
			(param as TutorialMsg).gameObject.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			GData.m_CameraBattle.enabled = cameraEnabled;
			NextStep();
		}
		else
		{
			SkillOrderSet.ResetLinkRune();
		}
	}
	
	/// <summary>
	/// Same check with all nine bits 0 to 8 set (511).
	/// </summary>
	void CheckEliminateRune111111111(object param)
	{
		if (SkillOrderSet.GetCurrentRuneOrder() == (1 << 0) + (1 << 1) + (1 << 2) + (1 << 3) + (1 << 4) + (1 << 5) + (1 << 6) + (1 << 7) + (1 << 8) && SkillOrderSet.RaycastLastRune())
		{
			bool cameraEnabled = GData.m_CameraBattle.enabled;
			GData.m_CameraBattle.enabled = true;
			(param as TutorialMsg).gameObject.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			GData.m_CameraBattle.enabled = cameraEnabled;
			NextStep();
		}
		else
		{
			SkillOrderSet.ResetLinkRune();
		}
	}
	
	/// <summary>
	/// Sends OnCast to the step's target control, then advances.
	/// </summary>
	void CastMagic(object param)
	{
		(param as TutorialMsg).gameObject.SendMessage("OnCast", SendMessageOptions.DontRequireReceiver);
		NextStep();
	}

	/// <summary>
	/// Shows the bonus link for the first battle hero's type and the type after it in the 1 to 3
	/// cycle (type 3 gives 3 and 1), and advances once it has stopped running.
	/// </summary>
	IEnumerator BonusLink()
	{
		uint type = (uint)MainScreenControll.g_Instance.m_BattleWnd.m_CreateBattle.heros[0].type;
		MainScreenControll.g_Instance.m_BattleWnd.m_BonusLink.gameObject.SetActive(true);
		MainScreenControll.g_Instance.m_BattleWnd.m_BonusLink.SetData(new uint[] { type, type % 3 + 1 });
		while (MainScreenControll.g_Instance.m_BattleWnd.m_BonusLink.Running)
		{
			yield return null;
		}

		NextStep();
	}

	/// <summary>
	/// Pauses the first adventurer's EffectLimit and stops the player from cancelling it; WaitWin
	/// resumes it.
	/// </summary>
	void KeepLimit()
	{
		var effect = MainScreenControll.g_Instance.m_BattleWnd.m_Adventurers[0].GetComponent<EffectLimit>();
		effect.m_CanCancelLimit = false;
		effect.Pause();
		NextStep();
	}
	
	/// <summary>
	/// Hands control to the battle: the visuals are cleared, the overlay collider is disabled so
	/// input reaches the battle, the battle and rune cameras are enabled and the limit effect
	/// resumes. The step advances once the battle AI reports a winner.
	/// </summary>
	IEnumerator WaitWin()
	{
		ClearGarbages();
		collider.enabled = false;
		GData.m_CameraBattle.enabled = true;
		MainScreenControll.g_Instance.m_BattleWnd.m_RuneCamera.enabled = true;
		var effect = MainScreenControll.g_Instance.m_BattleWnd.m_Adventurers[0].GetComponent<EffectLimit>();
		effect.Resume();
		while (MainScreenControll.g_Instance.m_BattleWnd.m_BattleAI.GetWinnder() == BattleAI.Winner.None)
		{
			yield return null;
		}
		NextStep();
	}
	
	/// <summary>
	/// Does nothing while a battle window exists and its finish collider is disabled, leaving the
	/// step to be retried. Otherwise it sends a local battle result for point 100 using money and
	/// exp from the point table. Team slots 3 and 4 become the drop list when they are not zero: if
	/// only slot 4 is set, the list is just that id. Then the hero window loads and the step
	/// advances.
	/// </summary>
	void Win()
	{
		if (MainScreenControll.g_Instance.m_BattleWnd != null && !MainScreenControll.g_Instance.m_BattleWnd.m_FinishCollider.collider.enabled)
		{
			return;
		}

		_POINTDATA_ pointdata = _POINTDATA_.GetData(100);
		M2C_BattleResult mBattleResult = new M2C_BattleResult();
		mBattleResult.point = pointdata.id;
		mBattleResult.money = pointdata.nMoney;
		mBattleResult.exp = pointdata.nExp;
		mBattleResult.Friend = null;
		long team3 = GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 3)];
		long team4 = GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 4)];
		if (team3 != 0 && team4 != 0)
		{
			mBattleResult.drop_heros = new long[]{ team3, team4 };
		}
		else if (team3 != 0)
		{
			mBattleResult.drop_heros = new long[]{ team3 };
		}
		else if (team4 != 0)
		{
			mBattleResult.drop_heros = new long[]{ team4 };
		}
		else
		{
			mBattleResult.drop_heros = new long[0];
		}
		mBattleResult.drop_items = new long[0];
		mBattleResult.uPec = new uint[0];
		mBattleResult.resources = GData.PlayerParams.GetResources();
		mBattleResult.map = null;
		mBattleResult.point_record = null;
		MainTask mainTask = GData.GetTask(TaskType.MainTask) as MainTask;
		mainTask.M2C_BattleResult(mBattleResult);

		MainScreenControll.g_Instance.LoadNextWnd("HeroWnd");
		NextStep();
	}

	/// <summary>
	/// Runs on each input to step the calculation window. The step advances when the window is gone
	/// or its step is 6 or more. Nothing happens while the level-up popup is still scaling or at
	/// step 5, and steps below 6 get a simulated press.
	/// </summary>
	void Calculation()
	{
		if (CalculationWnd.g_Instance == null)
		{
			NextStep();
		}
		else if (CalculationWnd.g_Instance.m_LeveUp.gameObject.activeInHierarchy && CalculationWnd.g_Instance.m_LeveUp.transform.localScale != Vector3.one)
		{
			return;
		}
		else if (CalculationWnd.g_Instance.m_nStep == 5)
		{
			return;
		}
		else if (CalculationWnd.g_Instance.m_nStep < 6)
		{
			CalculationWnd.g_Instance.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			NextStep();
		}
	}

	/// <summary>
	/// Tells the calculation window to end, removes the overlay and its collider, and advances once
	/// no dialog window remains.
	/// </summary>
	IEnumerator CalculationEnd()
	{
		if (CalculationWnd.g_Instance != null)
		{
			CalculationWnd.g_Instance.SendMessage("End", SendMessageOptions.DontRequireReceiver);
		}
		ResetCollider();
		ClearGarbages();
		collider.enabled = false;
		while (DialogWnd.g_Instance != null)
		{
			yield return null;
		}
		NextStep();
	}

	/// <summary>
	/// Before opening the organize screen, removes the first hero flagged by IsTutorialDraw and
	/// empties team slots 3 and 4. The slots are restored once the scene reaches ORGANIZE. If the
	/// hero window is missing the coroutine ends without advancing and can be retried.
	/// </summary>
	IEnumerator Organize(object param)
	{
		if (MainScreenControll.g_Instance.m_HeroWndControl == null)
		{
			yield break;
		}
		for (int i = 0 ; i < GData.PlayerParams.m_Heros.Count ; ++i)
		{
			if (GData.PlayerParams.m_Heros.Values[i].IsTutorialDraw())
			{
				GData.PlayerParams.m_Heros.Remove(GData.PlayerParams.m_Heros.Values[i].uniqID);
				break;
			}
		}
		long team3 = GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 3)];
		long team4 = GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 4)];
		GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 3)] = 0;
		GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 4)] = 0;

		ResetCollider();
		ClearGarbages();
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		while (MainScreenControll.g_Instance.m_HeroWndControl.m_NowScene != HeroWndControl.Scene.ORGANIZE)
		{
			yield return null;
		}

		GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 3)] = team3;
		GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 4)] = team4;
		NextStep();
	}

	/// <summary>
	/// Takes the heroes in team slots 3 and 4 off the team and clicks through to hero selection.
	/// Once the SELECT scene is shown, the list entry for the slot-3 hero is tagged
	/// "OrganizeHeroClick" and its own press handler removed, so a later assign step can target it.
	/// Both heroes then return to their slots.
	/// </summary>
	IEnumerator Organize_Hero3Click(object param)
	{
		if (MainScreenControll.g_Instance.m_HeroWndControl == null || MainScreenControll.g_Instance.m_HeroWndControl.m_HeroOrganizeControl == null)
		{
			yield break;
		}
		DB_HERO_DATA hero3 = null;
		DB_HERO_DATA hero4 = null;
		if (GData.PlayerParams.m_Heros.TryGetValue(GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 3)], out hero3))
		{
			hero3.SetTeamPos(0, 0);
		}
		if (GData.PlayerParams.m_Heros.TryGetValue(GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 4)], out hero4))
		{
			hero4.SetTeamPos(0, 0);
		}
		GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 3)] = 0;
		GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 4)] = 0;

		ResetCollider();
		ClearGarbages();
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		while (MainScreenControll.g_Instance.m_HeroWndControl.m_HeroOrganizeControl.m_NowScene != HeroOrganizeControl.Scene.SELECT)
		{
			yield return null;
		}

		if (hero3 != null)
		{
			HeroSet[] heroSets = MainScreenControll.g_Instance.m_HeroWndControl.m_HeroOrganizeControl.m_SelectHeroCommonList.gameObject.GetComponentsInChildren<HeroSet>();
			for (int i = 0 ; i < heroSets.Length ; ++i)
			{
				if (heroSets[i].m_HeroData != hero3)
				{
					continue;
				}
				heroSets[i].gameObject.AddComponent<TutorialMsg>().m_pName = "OrganizeHeroClick";
				heroSets[i].m_PressFunc = null;
				break;
			}
		
			hero3.SetTeamPos(0, 3);
			GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 3)] = hero3.uniqID;
		}
		if (hero4 != null)
		{
			hero4.SetTeamPos(0, 4);
			GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 4)] = hero4.uniqID;
		}

		NextStep();
	}

	/// <summary>
	/// Keeps team slot 4 empty while SelectHeroRespons returns to MAINMENU, then restores it.
	/// </summary>
	IEnumerator SelectHeroBack3()
	{
		if (MainScreenControll.g_Instance.m_HeroWndControl == null)
		{
			yield break;
		}
		if (MainScreenControll.g_Instance.m_HeroWndControl.m_HeroOrganizeControl == null)
		{
			yield break;
		}
		
		ResetCollider();
		ClearGarbages();

		long team4 = GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 4)];
		GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 4)] = 0;

		MainScreenControll.g_Instance.m_HeroWndControl.m_HeroOrganizeControl.SelectHeroRespons();
		while (MainScreenControll.g_Instance.m_HeroWndControl.m_HeroOrganizeControl.m_NowScene != HeroOrganizeControl.Scene.MAINMENU)
		{
			yield return null;
		}

		GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 4)] = team4;

		NextStep();
	}

	/// <summary>
	/// Same as Organize_Hero3Click, but only for the hero in team slot 4.
	/// </summary>
	IEnumerator Organize_Hero4Click(object param)
	{
		if (MainScreenControll.g_Instance.m_HeroWndControl == null || MainScreenControll.g_Instance.m_HeroWndControl.m_HeroOrganizeControl == null)
		{
			yield break;
		}
		DB_HERO_DATA hero4 = null;
		if (GData.PlayerParams.m_Heros.TryGetValue(GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 4)], out hero4))
		{
			hero4.SetTeamPos(0, 0);
		}
		GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 4)] = 0;
		
		ResetCollider();
		ClearGarbages();
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		while (MainScreenControll.g_Instance.m_HeroWndControl.m_HeroOrganizeControl.m_NowScene != HeroOrganizeControl.Scene.SELECT)
		{
			yield return null;
		}

		if (hero4 != null)
		{
			HeroSet[] heroSets = MainScreenControll.g_Instance.m_HeroWndControl.m_HeroOrganizeControl.m_SelectHeroCommonList.gameObject.GetComponentsInChildren<HeroSet>();
			for (int i = 0 ; i < heroSets.Length ; ++i)
			{
				if (heroSets[i].m_HeroData != hero4)
				{
					continue;
				}
				heroSets[i].gameObject.AddComponent<TutorialMsg>().m_pName = "OrganizeHeroClick";
				heroSets[i].m_PressFunc = null;
				break;
			}
			
			hero4.SetTeamPos(0, 4);
			GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 4)] = hero4.uniqID;
		}

		NextStep();
	}

	/// <summary>
	/// Confirms the selection and advances once the organize screen is back at MAINMENU.
	/// </summary>
	IEnumerator SelectHeroBack4()
	{
		if (MainScreenControll.g_Instance.m_HeroWndControl == null)
		{
			yield break;
		}
		if (MainScreenControll.g_Instance.m_HeroWndControl.m_HeroOrganizeControl == null)
		{
			yield break;
		}
		
		ResetCollider();
		ClearGarbages();
		
		MainScreenControll.g_Instance.m_HeroWndControl.m_HeroOrganizeControl.SelectHeroRespons();
		while (MainScreenControll.g_Instance.m_HeroWndControl.m_HeroOrganizeControl.m_NowScene != HeroOrganizeControl.Scene.MAINMENU)
		{
			yield return null;
		}
		
		NextStep();
	}

	/// <summary>
	/// Starts a transition unless one is already running, clears the visuals, makes the cameras
	/// active but disabled, and advances when the transition is gone.
	/// </summary>
	IEnumerator CreateSwitching()
	{
		if (Switching.g_Instance == null)
		{
			Switching.CreateSwitching();
		}
		ClearGarbages();
		SetCamera(true, false);
		while (Switching.g_Instance != null)
		{
			yield return null;
		}
		NextStep();
	}

	/// <summary>
	/// Removes the player's map entry 101 if present before clicking, then advances when the
	/// vestiges window reaches MAINSTORY. VestigesMap2 later puts that entry back.
	/// </summary>
	IEnumerator MainStory(object param)
	{
		if (MainScreenControll.g_Instance.m_VestigesWndControll == null)
		{
			yield break;
		}

		ResetCollider();
		ClearGarbages();
		uint point = 0;
		if (GData.PlayerParams.m_Map.TryGetValue(101, out point))
		{
			GData.PlayerParams.m_Map.Remove(101);
		}
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		while (MainScreenControll.g_Instance.m_VestigesWndControll.m_NowScene != VestigesWndControll.Scene.MAINSTORY)
		{
			yield return null;
		}
		NextStep();
	}

	/// <summary>
	/// Unlike MainStory, this clicks before checking that the map controller exists. After the
	/// POINT scene appears, the first PointSet's button, found including inactive objects, is
	/// tagged "VestigesPoint" for a later assign step.
	/// </summary>
	IEnumerator VestigesMap1(object param)
	{
		ResetCollider();
		ClearGarbages();
		uint point = 0;
		if (GData.PlayerParams.m_Map.TryGetValue(101, out point))
		{
			GData.PlayerParams.m_Map.Remove(101);
		}
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		if (MainScreenControll.g_Instance.m_VestigesWndControll == null || MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll == null)
		{
			yield break;
		}
		while (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_NowScene != VestigesMapControll.Scene.POINT)
		{
			yield return null;
		}

		PointSet[] pointsets = MainScreenControll.g_Instance.m_VestigesWndControll.GetComponentsInChildren<PointSet>(true);
		if (pointsets.Length > 0)
		{
			TutorialMsg msg = pointsets[0].m_ButtonMessage.gameObject.AddComponent<TutorialMsg>();
			msg.m_pName = "VestigesPoint";
		}
		NextStep();
	}

	/// <summary>
	/// Same as MainStory, but for map entry 10001 and the ISLAND scene.
	/// </summary>
	IEnumerator Island(object param)
	{
		if (MainScreenControll.g_Instance.m_VestigesWndControll == null)
		{
			yield break;
		}

		ResetCollider();
		ClearGarbages();
		uint point = 0;
		if (GData.PlayerParams.m_Map.TryGetValue(10001, out point))
		{
			GData.PlayerParams.m_Map.Remove(10001);
		}
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		while (MainScreenControll.g_Instance.m_VestigesWndControll.m_NowScene != VestigesWndControll.Scene.ISLAND)
		{
			yield return null;
		}
		NextStep();
	}
	
	/// <summary>
	/// Same as VestigesMap1, but for map entry 10001 and the map controller reached through the
	/// island control.
	/// </summary>
	IEnumerator VestigesMapIsland(object param)
	{
		ResetCollider();
		ClearGarbages();
		uint point = 0;
		if (GData.PlayerParams.m_Map.TryGetValue(10001, out point))
		{
			GData.PlayerParams.m_Map.Remove(10001);
		}
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		if (MainScreenControll.g_Instance.m_VestigesWndControll == null || MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesIslandControl.m_VestigesMapControll == null)
		{
			yield break;
		}
		while (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesIslandControl.m_VestigesMapControll.m_NowScene != VestigesMapControll.Scene.POINT)
		{
			yield return null;
		}

		PointSet[] pointsets = MainScreenControll.g_Instance.m_VestigesWndControll.GetComponentsInChildren<PointSet>(true);
		if (pointsets.Length > 0)
		{
			TutorialMsg msg = pointsets[0].m_ButtonMessage.gameObject.AddComponent<TutorialMsg>();
			msg.m_pName = "VestigesPoint";
		}
		NextStep();
	}

	/// <summary>
	/// Clicks the tagged point and advances when its point controller reaches SELECT_MATE; it ends
	/// without advancing if any controller in the chain is missing.
	/// </summary>
	IEnumerator VestigesPoint(object param)
	{
		ResetCollider();
		ClearGarbages();
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		if (MainScreenControll.g_Instance.m_VestigesWndControll == null || MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll == null || MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll == null)
		{
			yield break;
		}

		while (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll.m_NowScene != VestigesPointControll.Scene.SELECT_MATE)
		{
			yield return null;
		}
		NextStep();
	}

	/// <summary>
	/// Same as VestigesPoint, but for the point controller reached through the island control.
	/// </summary>
	IEnumerator VestigesPointIsland(object param)
	{
		ResetCollider();
		ClearGarbages();
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		if (MainScreenControll.g_Instance.m_VestigesWndControll == null || MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesIslandControl.m_VestigesMapControll == null || MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesIslandControl.m_VestigesMapControll.m_VestigesPointControll == null)
		{
			yield break;
		}
		
		while (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesIslandControl.m_VestigesMapControll.m_VestigesPointControll.m_NowScene != VestigesPointControll.Scene.SELECT_MATE)
		{
			yield return null;
		}
		NextStep();
	}

	/// <summary>
	/// Clicks through to mate selection and advances when it reaches SELECT_TEAM.
	/// </summary>
	IEnumerator Mate(object param)
	{
		ResetCollider();
		ClearGarbages();
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		if (MainScreenControll.g_Instance.m_VestigesWndControll == null || MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll == null)
		{
			yield break;
		}
		if (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll == null || MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll.m_MateSelectControl == null)
		{
			yield break;
		}
		while (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll.m_MateSelectControl.m_NowScene != MateSelectControl.Scene.SELECT_TEAM)
		{
			yield return null;
		}
		NextStep();
	}
	
	/// <summary>
	/// Same as Mate, but through the island control's map and point controllers.
	/// </summary>
	IEnumerator MateIsland(object param)
	{
		ResetCollider();
		ClearGarbages();
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		if (MainScreenControll.g_Instance.m_VestigesWndControll == null || MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesIslandControl.m_VestigesMapControll == null)
		{
			yield break;
		}
		if (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesIslandControl.m_VestigesMapControll.m_VestigesPointControll == null || MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesIslandControl.m_VestigesMapControll.m_VestigesPointControll.m_MateSelectControl == null)
		{
			yield break;
		}
		while (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesIslandControl.m_VestigesMapControll.m_VestigesPointControll.m_MateSelectControl.m_NowScene != MateSelectControl.Scene.SELECT_TEAM)
		{
			yield return null;
		}
		NextStep();
	}

	/// <summary>
	/// Builds a local battle for point 101 with a random seed from every hero with a team-0
	/// position, plus the chosen mate hero when the whole controller chain to it exists. Cameras
	/// are fully on, the overlay collider is off and the exit menu is hidden. The step advances
	/// once there is a winner and no effect is playing.
	/// </summary>
	IEnumerator CreateTutorialBattle2()
	{
		M2C_CreateTutorialBattle2 send = new M2C_CreateTutorialBattle2();
		send.point = 101;
		send.seed = TELRELIN.Utility.GetRandomInt();

		List<DB_HERO_DATA> list = new List<DB_HERO_DATA>();
		foreach (DB_HERO_DATA hero in GData.PlayerParams.m_Heros.Values)
		{
			if (hero.GetTeamPos(0) != 0)
			{
				list.Add(hero);
			}
		}
		if (MainScreenControll.g_Instance.m_VestigesWndControll != null && MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll != null && MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll != null && MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll.m_MateSelectControl != null && MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll.m_MateSelectControl.m_TeamSelectControl != null && MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll.m_MateSelectControl.m_TeamSelectControl.m_MateHero != null)
		{
			list.Add(MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll.m_MateSelectControl.m_TeamSelectControl.m_MateHero);
		}
		send.heros = list.ToArray();

		ResetCollider();
		ClearGarbages();
		collider.enabled = false;
		SetCamera(true, true);
		MainTask mainTask = GData.GetTask(TaskType.MainTask) as MainTask;
		mainTask.M2C_CreateBattle(send);
		MainScreenControll.g_Instance.m_BattleWnd.m_MenuExit.SetActive(false);

		while (MainScreenControll.g_Instance.m_BattleWnd.m_BattleAI.GetWinnder() == BattleAI.Winner.None || MainScreenControll.g_Instance.m_BattleWnd.HasEffect())
		{
			yield return null;
		}
		NextStep();
	}
	
	/// <summary>
	/// Skipped, like Win, while the finish collider is disabled. Otherwise it adds the first two AI
	/// drops to the player's heroes with uniqIDs 1 and 2; CombineHero later uses these ids as food.
	/// Point 101's money and exp are added locally and the level is recalculated, then the result
	/// is sent to MainTask. The step advances once no dialog window remains.
	/// </summary>
	IEnumerator Win2()
	{
		if (MainScreenControll.g_Instance.m_BattleWnd != null && !MainScreenControll.g_Instance.m_BattleWnd.m_FinishCollider.collider.enabled)
		{
			yield break;
		}

		ResetCollider();
		ClearGarbages();
		collider.enabled = false;

		List<long> drops = new List<long>();
		for (int i = 0 ; i < 2 ; ++i)
		{
			DB_HERO_DATA drop = DB_HERO_DATA.CreateHero(MainScreenControll.g_Instance.m_BattleWnd.m_BattleAI.m_Drops[i].herodata.id, MainScreenControll.g_Instance.m_BattleWnd.m_BattleAI.m_Drops[i].rank, 0);
			drop.uniqID = 1 + i;
			GData.PlayerParams.m_Heros.Add(drop.uniqID, drop);
			drops.Add(drop.uniqID);
		}

		_POINTDATA_ pointdata = _POINTDATA_.GetData(101);
		GData.PlayerParams.m_lMoney += pointdata.nMoney;
		GData.PlayerParams.m_lExp += pointdata.nExp;
		GData.PlayerParams.m_cLevel = _EXPDATA_.g_PlayerExp.FindLevel(GData.PlayerParams.m_lExp);
		M2C_BattleResult mBattleResult = new M2C_BattleResult();
		mBattleResult.point = pointdata.id;
		mBattleResult.money = pointdata.nMoney;
		mBattleResult.exp = pointdata.nExp;
		mBattleResult.Friend = null;
		mBattleResult.drop_heros = drops.ToArray();
		mBattleResult.drop_items = new long[0];
		mBattleResult.uPec = new uint[0];
		mBattleResult.resources = GData.PlayerParams.GetResources();
		mBattleResult.map = new uint[]{ 101 };
		mBattleResult.point_record = null;
		MainTask mainTask = GData.GetTask(TaskType.MainTask) as MainTask;
		mainTask.M2C_BattleResult(mBattleResult);
		
		while (DialogWnd.g_Instance != null)
		{
			yield return null;
		}
		
		NextStep();
	}

	/// <summary>
	/// Clicks the hero button and waits until the hero window exists and the transparent mark is
	/// gone.
	/// </summary>
	IEnumerator HeroBtn(object param)
	{
		ResetCollider();
		ClearGarbages();
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		while (MainScreenControll.g_Instance.m_HeroWndControl == null || MainScreenControll.g_Instance.TransparentMark.activeSelf)
		{
			yield return null;
		}
		NextStep();
	}
	
	/// <summary>
	/// Opens combine, waits for MAINHERO, and tags the list entry of the hero at team position 1 as
	/// "CombineHeroClick".
	/// </summary>
	IEnumerator Combine(object param)
	{
		if (MainScreenControll.g_Instance.m_HeroWndControl == null)
		{
			yield break;
		}

		ResetCollider();
		ClearGarbages();
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		while (MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl == null || MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.m_NowScene != HeroCombineControl.Scene.MAINHERO)
		{
			yield return null;
		}

		foreach (HeroSet heroset in MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.gameObject.GetComponentsInChildren<HeroSet>())
		{
			if (heroset.m_HeroData == null || heroset.m_HeroData.GetTeamPos(0) != 1)
			{
				continue;
			}
			heroset.gameObject.AddComponent<TutorialMsg>().m_pName = "CombineHeroClick";
			heroset.m_PressFunc = null;
			break;
		}
		NextStep();
	}
	
	/// <summary>
	/// Same as Combine, but tags the entry "CombineHeroClick2". It also adds ten local heroes with
	/// ids 3000 to 3009 and uniqIDs 11 to 20 that share that hero's magic data; IntoFood2 tags them
	/// and CombineHero2 uses them as food.
	/// </summary>
	IEnumerator Combine2(object param)
	{
		if (MainScreenControll.g_Instance.m_HeroWndControl == null)
		{
			yield break;
		}

		ResetCollider();
		ClearGarbages();
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		while (MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl == null || MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.m_NowScene != HeroCombineControl.Scene.MAINHERO)
		{
			yield return null;
		}

		foreach (HeroSet heroset in MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.gameObject.GetComponentsInChildren<HeroSet>())
		{
			if (heroset.m_HeroData == null || heroset.m_HeroData.GetTeamPos(0) != 1)
			{
				continue;
			}
			heroset.gameObject.AddComponent<TutorialMsg>().m_pName = "CombineHeroClick2";
			heroset.m_PressFunc = null;

			_MAGICDATA_ magicData = heroset.m_HeroData.MagicData;
			for (int i = 0 ; i < 10 ; ++i)
			{
				DB_HERO_DATA drop = DB_HERO_DATA.CreateHero(uint.Parse("3000") + (uint)i, 1, 0);
				drop.uniqID = 11 + i;
				drop.MagicData = magicData;
				GData.PlayerParams.m_Heros.Add(drop.uniqID, drop);
			}

			break;
		}
		NextStep();
	}
	
	/// <summary>
	/// Treats the team leader in slot 1 as the selected hero: IntoCombine is sent only if the
	/// leader is found, but m_NowSelectHero is set either way, to null on a miss. The tagged entry
	/// becomes m_NowHeroSet, and the step advances at COMBINE.
	/// </summary>
	IEnumerator CombineHeroClick(object param)
	{
		if (MainScreenControll.g_Instance.m_HeroWndControl == null || MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl == null)
		{
			yield break;
		}
		
		ResetCollider();
		ClearGarbages();
		DB_HERO_DATA leader;
		if (GData.PlayerParams.m_Heros.TryGetValue(GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 1)], out leader))
		{
			MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.gameObject.SendMessage("IntoCombine", leader, SendMessageOptions.DontRequireReceiver);
		}
		MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.m_NowSelectHero = leader;
		MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.m_NowHeroSet = (param as TutorialMsg).GetComponent<HeroSet>();
		while (MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.m_NowScene != HeroCombineControl.Scene.COMBINE)
		{
			yield return null;
		}
		NextStep();
	}
	
	/// <summary>
	/// Same as CombineHeroClick; only the tag used to reach it differs.
	/// </summary>
	IEnumerator CombineHeroClick2(object param)
	{
		if (MainScreenControll.g_Instance.m_HeroWndControl == null || MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl == null)
		{
			yield break;
		}

		ResetCollider();
		ClearGarbages();
		DB_HERO_DATA leader;
		if (GData.PlayerParams.m_Heros.TryGetValue(GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 1)], out leader))
		{
			MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.gameObject.SendMessage("IntoCombine", leader, SendMessageOptions.DontRequireReceiver);
		}
		MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.m_NowSelectHero = leader;
		MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.m_NowHeroSet = (param as TutorialMsg).GetComponent<HeroSet>();
		while (MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.m_NowScene != HeroCombineControl.Scene.COMBINE)
		{
			yield return null;
		}
		NextStep();
	}

	/// <summary>
	/// After FOODHERO appears, tags the entries for uniqIDs 1 and 2 as "FoodHeroClick1" and
	/// "FoodHeroClick2". The press handler is cleared on every entry that has hero data, not only
	/// on the tagged ones.
	/// </summary>
	IEnumerator IntoFood(object param)
	{
		ResetCollider();
		ClearGarbages();
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		while (MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.m_NowScene != HeroCombineControl.Scene.FOODHERO)
		{
			yield return null;
		}

		foreach (HeroSet heroset in MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.gameObject.GetComponentsInChildren<HeroSet>())
		{
			if (heroset.m_HeroData == null)
			{
				continue;
			}
			if (heroset.m_HeroData.uniqID == 1)
			{
				heroset.gameObject.AddComponent<TutorialMsg>().m_pName = "FoodHeroClick1";
			}
			else if (heroset.m_HeroData.uniqID == 2)
			{
				heroset.gameObject.AddComponent<TutorialMsg>().m_pName = "FoodHeroClick2";
			}
			heroset.m_PressFunc = null;
		}
		NextStep();
	}
	
	/// <summary>
	/// Same as IntoFood, for uniqIDs 11 to 20: id 14 becomes "FoodHeroClick14".
	/// </summary>
	IEnumerator IntoFood2(object param)
	{
		ResetCollider();
		ClearGarbages();
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		while (MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.m_NowScene != HeroCombineControl.Scene.FOODHERO)
		{
			yield return null;
		}
		
		foreach (HeroSet heroset in MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.gameObject.GetComponentsInChildren<HeroSet>())
		{
			if (heroset.m_HeroData == null)
			{
				continue;
			}
			if (heroset.m_HeroData.uniqID == 11)
			{
				heroset.gameObject.AddComponent<TutorialMsg>().m_pName = "FoodHeroClick11";
			}
			else if (heroset.m_HeroData.uniqID == 12)
			{
				heroset.gameObject.AddComponent<TutorialMsg>().m_pName = "FoodHeroClick12";
			}
			else if (heroset.m_HeroData.uniqID == 13)
			{
				heroset.gameObject.AddComponent<TutorialMsg>().m_pName = "FoodHeroClick13";
			}
			else if (heroset.m_HeroData.uniqID == 14)
			{
				heroset.gameObject.AddComponent<TutorialMsg>().m_pName = "FoodHeroClick14";
			}
			else if (heroset.m_HeroData.uniqID == 15)
			{
				heroset.gameObject.AddComponent<TutorialMsg>().m_pName = "FoodHeroClick15";
			}
			else if (heroset.m_HeroData.uniqID == 16)
			{
				heroset.gameObject.AddComponent<TutorialMsg>().m_pName = "FoodHeroClick16";
			}
			else if (heroset.m_HeroData.uniqID == 17)
			{
				heroset.gameObject.AddComponent<TutorialMsg>().m_pName = "FoodHeroClick17";
			}
			else if (heroset.m_HeroData.uniqID == 18)
			{
				heroset.gameObject.AddComponent<TutorialMsg>().m_pName = "FoodHeroClick18";
			}
			else if (heroset.m_HeroData.uniqID == 19)
			{
				heroset.gameObject.AddComponent<TutorialMsg>().m_pName = "FoodHeroClick19";
			}
			else if (heroset.m_HeroData.uniqID == 20)
			{
				heroset.gameObject.AddComponent<TutorialMsg>().m_pName = "FoodHeroClick20";
			}
			heroset.m_PressFunc = null;
		}
		NextStep();
	}

	/// <summary>
	/// Clears defence slot 0 so the selection list treats it as free. After SELECT, the first entry
	/// with an empty mark text becomes m_PVPLeader, is tagged "OrganizeHeroClick", goes into slot 0
	/// and is flagged with SetPVP(true). If no entry matches, m_PVPLeader keeps its earlier value.
	/// </summary>
	IEnumerator PVPTeam_LeaderClick(object param)
	{
		if (MainScreenControll.g_Instance.m_VestigesWndControll == null || MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll == null || MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl == null || MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPDefControl == null)
		{
			yield break;
		}
		if (GData.PlayerParams.m_PVP.DefTeamIDs.Length > 0)
		{
			GData.PlayerParams.m_PVP.DefTeamIDs[0] = 0;
		}
		
		ResetCollider();
		ClearGarbages();
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		while (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPDefControl.m_NowScene != PVPDefControl.Scene.SELECT)
		{
			yield return null;
		}
		
		HeroSet[] heroSets = MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPDefControl.m_SelectHeroCommonList.m_Grid.gameObject.GetComponentsInChildren<HeroSet>();
		for (int i = 0; i < heroSets.Length; ++i)
		{
			if (heroSets[i].m_MarkMsg.text != string.Empty)
			{
				continue;
			}
			m_PVPLeader = heroSets[i].m_HeroData;
			heroSets[i].gameObject.AddComponent<TutorialMsg>().m_pName = "OrganizeHeroClick";
			heroSets[i].m_PressFunc = null;
			break;
		}
		if (m_PVPLeader != null)
		{
			if (GData.PlayerParams.m_PVP.DefTeamIDs.Length > 0)
			{
				GData.PlayerParams.m_PVP.DefTeamIDs[0] = m_PVPLeader.uniqID;
			}
			m_PVPLeader.SetPVP(true);
		}
		NextStep();
	}

	/// <summary>
	/// Same as PVPTeam_LeaderClick, for the attack team through the rival control; the result goes
	/// to m_PVPAtkLeader and AtkTeamIDs.
	/// </summary>
	IEnumerator PVPTeamAtkLeaderClick(object param)
	{
		if (MainScreenControll.g_Instance.m_VestigesWndControll == null || MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll == null || MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl == null || MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPRivalControl == null || MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPRivalControl.m_PVPDefControl == null)
		{
			yield break;
		}
		if (GData.PlayerParams.m_PVP.AtkTeamIDs.Length > 0)
		{
			GData.PlayerParams.m_PVP.AtkTeamIDs[0] = 0;
		}
		
		ResetCollider();
		ClearGarbages();
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		while (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPRivalControl.m_PVPDefControl.m_NowScene != PVPDefControl.Scene.SELECT)
		{
			yield return null;
		}
		
		HeroSet[] heroSets = MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPRivalControl.m_PVPDefControl.m_SelectHeroCommonList.m_Grid.gameObject.GetComponentsInChildren<HeroSet>();
		for (int i = 0; i < heroSets.Length; ++i)
		{
			if (heroSets[i].m_MarkMsg.text != string.Empty)
			{
				continue;
			}
			m_PVPAtkLeader = heroSets[i].m_HeroData;
			heroSets[i].gameObject.AddComponent<TutorialMsg>().m_pName = "OrganizeHeroClick";
			heroSets[i].m_PressFunc = null;
			break;
		}
		if (m_PVPAtkLeader != null)
		{
			if (GData.PlayerParams.m_PVP.AtkTeamIDs.Length > 0)
			{
				GData.PlayerParams.m_PVP.AtkTeamIDs[0] = m_PVPAtkLeader.uniqID;
			}
			m_PVPAtkLeader.SetPVP(true);
		}
		NextStep();
	}

	/// <summary>
	/// Confirms the defence leader choice and advances when the defence screen returns to MAINMENU.
	/// </summary>
	IEnumerator SelectTeamLeaderBack()
	{
		if (MainScreenControll.g_Instance.m_VestigesWndControll == null)
		{
			yield break;
		}
		if (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll == null)
		{
			yield break;
		}
		if (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl == null)
		{
			yield break;
		}
		if (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPDefControl == null)
		{
			yield break;
		}
		
		ResetCollider();
		ClearGarbages();
		
		MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPDefControl.SelectHeroRespons();
		while (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPDefControl.m_NowScene != PVPDefControl.Scene.MAINMENU)
		{
			yield return null;
		}
		
		NextStep();
	}

	/// <summary>
	/// Same as SelectTeamLeaderBack, for the defence control reached through the rival control.
	/// </summary>
	IEnumerator SelectTeamLeaderBack2()
	{
		if (MainScreenControll.g_Instance.m_VestigesWndControll == null)
		{
			yield break;
		}
		if (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll == null)
		{
			yield break;
		}
		if (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl == null)
		{
			yield break;
		}
		if (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPRivalControl == null)
		{
			yield break;
		}
		if (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPRivalControl.m_PVPDefControl == null)
		{
			yield break;
		}
		
		ResetCollider();
		ClearGarbages();
		
		MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPRivalControl.m_PVPDefControl.SelectHeroRespons();
		while (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPRivalControl.m_PVPDefControl.m_NowScene != PVPDefControl.Scene.MAINMENU)
		{
			yield return null;
		}
		
		NextStep();
	}
	/// <summary>
	/// Waits for the PVP scene and replaces the rival list with one local rival: four rank-1
	/// heroes, ids 1000 to 1003, named "Test", at the player's level with score 1000.
	/// BattleResponse opens the rival list, and after BATTLE the first rival entry is tagged
	/// "Rival".
	/// </summary>
	IEnumerator GoToBattle(object param)
	{
		while (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_NowScene != VestigesMapControll.Scene.PVP)
		{
			yield return null;
		}


		DB_PVP_DATA Rival = new DB_PVP_DATA();

		Rival.DefTeams = new DB_HERO_DATA[4];
		Rival.DefTeams[0] = DB_HERO_DATA.CreateHero((uint)1000, 1, 0);
		Rival.DefTeams[1] = DB_HERO_DATA.CreateHero((uint)1001, 1, 0);
		Rival.DefTeams[2] = DB_HERO_DATA.CreateHero((uint)1002, 1, 0);
		Rival.DefTeams[3] = DB_HERO_DATA.CreateHero((uint)1003, 1, 0);
		Rival.Name = "Test";
		Rival.Level = GData.PlayerParams.m_cLevel;
		Rival.Score = 1000;

		GData.PlayerParams.m_PVPRivals.Clear();
		GData.PlayerParams.m_PVPRivals.Add(Rival);
		MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.gameObject.SendMessage("BattleResponse", SendMessageOptions.DontRequireReceiver);

		while (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_NowScene != PVPWndControl.Scene.BATTLE)
		{
			yield return null;
		}

		PVPRivalSet[] Sets = MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPRivalControl.m_RivalGrid.gameObject.GetComponentsInChildren<PVPRivalSet>();
		if ( Sets.Length > 0 )
		{
			Sets[0].gameObject.AddComponent<TutorialMsg>().m_pName = "Rival";
		}

		NextStep();
	}

	/// <summary>
	/// Backs out of the rival's team screen, closes the tip it opens, backs out again, and advances
	/// when the PVP window reaches MAIN.
	/// </summary>
	IEnumerator BackToPVPMain(object param)
	{

		MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPRivalControl.m_PVPDefControl.TouchBack();
		while (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPRivalControl.m_NowScene != PVPRivalControl.Scene.TIP)
		{
			yield return null;
		}
		MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPRivalControl.TipClose();
		MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_PVPRivalControl.TouchBack();
		while (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_PVPWndControl.m_NowScene != PVPWndControl.Scene.MAIN)
		{
			yield return null;
		}

		NextStep();
	}

	/// <summary>
	/// The preview exp is twice the combine exp of hero 4000, the same amount CombineHero later
	/// adds to the leader.
	/// </summary>
	IEnumerator FoodEnter(object param)
	{
		ResetCollider();
		ClearGarbages();
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		while (MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.m_NowScene != HeroCombineControl.Scene.COMBINE)
		{
			yield return null;
		}

		MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.m_GetExp = 2 * DB_HERO_DATA.GetCombineExp(_HERODATA_.GetData(4000), 1, 1, false);
		NextStep();
	}

	/// <summary>
	/// The preview is ten times the combine exp of hero 3000, the same amount CombineHero2 adds.
	/// </summary>
	IEnumerator FoodEnter2(object param)
	{
		ResetCollider();
		ClearGarbages();
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		while (MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.m_NowScene != HeroCombineControl.Scene.COMBINE)
		{
			yield return null;
		}
		
		MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.m_GetExp = 10 * DB_HERO_DATA.GetCombineExp(_HERODATA_.GetData(3000), 1, 1, false);
		NextStep();
	}

	/// <summary>
	/// Local combine that consumes uniqIDs 1 and 2. The leader found in team slot 1 is changed in
	/// place: its exp goes up and its level is recalculated. The step advances once the exp
	/// animation stops.
	/// </summary>
	IEnumerator CombineHero()
	{
		ResetCollider();
		ClearGarbages();

		M2C_CombineHero send = new M2C_CombineHero();
		send.Foods = new long[] { 1, 2 };
		send.Money = GData.PlayerParams.m_lMoney;
		GData.PlayerParams.m_Heros.TryGetValue(GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 1)], out send.Eater);
		send.Eater.exp += 2 * DB_HERO_DATA.GetCombineExp(_HERODATA_.GetData(4000), 1, 1, false);
		send.Eater.level = _EXPDATA_.g_HeroExp.FindLevel(send.Eater.exp);

		MainTask mainTask = GData.GetTask(TaskType.MainTask) as MainTask;
		mainTask.M2C_CombineHero(send);
		while (MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.m_ExpRunning)
		{
			yield return null;
		}
		NextStep();
	}

	IEnumerator CombineHero2()
	{
		ResetCollider();
		ClearGarbages();

		List<long> foods = new List<long>();
		for (int i = 0 ; i < 10 ; ++i)
		{
			foods.Add(11 + i);
		}
		
		// Eats the ten local food heroes with uniqIDs 11 to 20.
		DB_HERO_DATA Eater = null;
		GData.PlayerParams.m_Heros.TryGetValue(GData.PlayerParams.m_Team[M2C_Team.IndexOf(0, 1)], out Eater);
		((ProtocolBase)Eater).Pack();
		Eater = DB_HERO_DATA.Load(((ProtocolBase)Eater).Data); //复制一份防止预测有误将实际下次到来的休闲也强化了
		Eater.exp += 10 * DB_HERO_DATA.GetCombineExp(_HERODATA_.GetData(3000), 1, 1, false);
		Eater.level = _EXPDATA_.g_HeroExp.FindLevel(Eater.exp);
		// Moves the copy to the next level in its magic group; when the table has no such level,
		// the null result leaves magic and skill unchanged.
		_MAGICDATA_ magicData = _MAGICDATA_.GetMagicGroupLevel(Eater.MagicData.uGroup, (byte)(Eater.MagicData.cLevel + 1));
		if (magicData != null)
		{
			Eater.MagicData = magicData;
			Eater.skill = magicData.id;
		}

		M2C_CombineHero send = new M2C_CombineHero();
		send.Foods = foods.ToArray();
		send.Money = GData.PlayerParams.m_lMoney;
		send.Eater = Eater;
		
		MainTask mainTask = GData.GetTask(TaskType.MainTask) as MainTask;
		mainTask.M2C_CombineHero(send);
		while (MainScreenControll.g_Instance.m_HeroWndControl.m_HeroCombineControl.m_ExpRunning)
		{
			yield return null;
		}

		NextStep();
	}
	
	/// <summary>
	/// Sets map entry 101 to 101, adding it if absent, so the point now counts as cleared. Before
	/// tagging the first point it waits until that point's local x is no longer negative.
	/// </summary>
	IEnumerator VestigesMap2(object param)
	{
		ResetCollider();
		ClearGarbages();
		uint point = 0;
		if (GData.PlayerParams.m_Map.TryGetValue(101, out point))
		{
			GData.PlayerParams.m_Map[101] = 101;
		}
		else
		{
			GData.PlayerParams.m_Map.Add(101, 101);
		}
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		if (MainScreenControll.g_Instance.m_VestigesWndControll == null || MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll == null)
		{
			yield break;
		}
		while (MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_NowScene != VestigesMapControll.Scene.POINT)
		{
			yield return null;
		}

		PointSet[] pointsets = MainScreenControll.g_Instance.m_VestigesWndControll.GetComponentsInChildren<PointSet>(true);
		if (pointsets.Length >= 1)
		{
			while (pointsets[0].transform.localPosition.x < 0)
			{
				yield return null;
			}
			TutorialMsg msg = pointsets[0].m_ButtonMessage.gameObject.AddComponent<TutorialMsg>();
			msg.m_pName = "VestigesPoint";
		}
		NextStep();
	}
	
	/// <summary>
	/// Same as CreateTutorialBattle2 for point 10001. It uses the mate hero from the regular map
	/// path or, failing that, from the island path.
	/// </summary>
	IEnumerator CreateTutorialBattle3()
	{
		M2C_CreateTutorialBattle3 send = new M2C_CreateTutorialBattle3();
		send.point = 10001;
		send.seed = TELRELIN.Utility.GetRandomInt();
		
		List<DB_HERO_DATA> list = new List<DB_HERO_DATA>();
		foreach (DB_HERO_DATA hero in GData.PlayerParams.m_Heros.Values)
		{
			if (hero.GetTeamPos(0) != 0)
			{
				list.Add(hero);
			}
		}
		if (MainScreenControll.g_Instance.m_VestigesWndControll != null && MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll != null && MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll != null && MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll.m_MateSelectControl != null && MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll.m_MateSelectControl.m_TeamSelectControl != null && MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll.m_MateSelectControl.m_TeamSelectControl.m_MateHero != null)
		{
			list.Add(MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesMapControll.m_VestigesPointControll.m_MateSelectControl.m_TeamSelectControl.m_MateHero);
		}
		else if (MainScreenControll.g_Instance.m_VestigesWndControll != null && MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesIslandControl && MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesIslandControl.m_VestigesMapControll != null && MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesIslandControl.m_VestigesMapControll.m_VestigesPointControll != null && MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesIslandControl.m_VestigesMapControll.m_VestigesPointControll.m_MateSelectControl != null && MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesIslandControl.m_VestigesMapControll.m_VestigesPointControll.m_MateSelectControl.m_TeamSelectControl != null && MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesIslandControl.m_VestigesMapControll.m_VestigesPointControll.m_MateSelectControl.m_TeamSelectControl.m_MateHero != null)
		{
			list.Add(MainScreenControll.g_Instance.m_VestigesWndControll.m_VestigesIslandControl.m_VestigesMapControll.m_VestigesPointControll.m_MateSelectControl.m_TeamSelectControl.m_MateHero);
		}
		send.heros = list.ToArray();
		
		ResetCollider();
		ClearGarbages();
		collider.enabled = false;
		SetCamera(true, true);
		MainTask mainTask = GData.GetTask(TaskType.MainTask) as MainTask;
		mainTask.M2C_CreateBattle(send);
		MainScreenControll.g_Instance.m_BattleWnd.m_MenuExit.SetActive(false);
		
		while (MainScreenControll.g_Instance.m_BattleWnd.m_BattleAI.GetWinnder() == BattleAI.Winner.None || MainScreenControll.g_Instance.m_BattleWnd.HasEffect())
		{
			yield return null;
		}
		NextStep();
	}
	
	/// <summary>
	/// Like Win2 but for point 10001: no hero drops, and the map list is 10001.
	/// </summary>
	IEnumerator Win3()
	{
		if (MainScreenControll.g_Instance.m_BattleWnd != null && !MainScreenControll.g_Instance.m_BattleWnd.m_FinishCollider.collider.enabled)
		{
			yield break;
		}
		
		ResetCollider();
		ClearGarbages();
		collider.enabled = false;

		_POINTDATA_ pointdata = _POINTDATA_.GetData(10001);
		GData.PlayerParams.m_lMoney += pointdata.nMoney;
		GData.PlayerParams.m_lExp += pointdata.nExp;
		GData.PlayerParams.m_cLevel = _EXPDATA_.g_PlayerExp.FindLevel(GData.PlayerParams.m_lExp);
		M2C_BattleResult mBattleResult = new M2C_BattleResult();
		mBattleResult.point = pointdata.id;
		mBattleResult.money = pointdata.nMoney;
		mBattleResult.exp = pointdata.nExp;
		mBattleResult.Friend = null;
		mBattleResult.drop_heros = new long[0];
		mBattleResult.drop_items = new long[0];
		mBattleResult.uPec = new uint[0];
		mBattleResult.resources = GData.PlayerParams.GetResources();
		mBattleResult.map = new uint[] { 10001 };
		mBattleResult.point_record = null;
		MainTask mainTask = GData.GetTask(TaskType.MainTask) as MainTask;
		mainTask.M2C_BattleResult(mBattleResult);
		
		while (DialogWnd.g_Instance != null)
		{
			yield return null;
		}
		
		NextStep();
	}

	/// <summary>
	/// Asks the server for a draw and advances once the draw animation controller exists.
	/// </summary>
	IEnumerator OneDraw()
	{
		if (MainScreenControll.g_Instance.m_DrawWndControl == null || MainScreenControll.g_Instance.m_DrawWndControl.m_DrawPageControl == null)
		{
			yield break;
		}
		NetworkTask.PostPacket(new C2M_TutorialDraw());
		while (MainScreenControll.g_Instance.m_DrawWndControl.m_DrawPageControl.m_DrawAnimeControl == null)
		{
			yield return null;
		}
		NextStep();
	}

	/// <summary>
	/// Disables the overlay collider while the draw animation plays, waits for the DETAIL scene
	/// with the open-point control hidden, then re-enables the collider.
	/// </summary>
	IEnumerator CallBOOM(object param)
	{
		if (MainScreenControll.g_Instance.m_DrawWndControl == null || MainScreenControll.g_Instance.m_DrawWndControl.m_DrawPageControl == null || MainScreenControll.g_Instance.m_DrawWndControl.m_DrawPageControl.m_DrawAnimeControl == null)
		{
			yield break;
		}

		ResetCollider();
		ClearGarbages();
		collider.enabled = false;
		(param as TutorialMsg).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		while (MainScreenControll.g_Instance.m_DrawWndControl.m_DrawPageControl.m_DrawAnimeControl.m_NowScene != DrawAnimeControl.Scene.DETAIL || MainScreenControll.g_Instance.m_DrawWndControl.m_DrawPageControl.m_DrawAnimeControl.m_OpenPointControl.gameObject.activeInHierarchy)
		{
			yield return null;
		}
		collider.enabled = true;
		NextStep();
	}
	
	/// <summary>
	/// Closes the draw window if it exists, loads the vestiges window and advances.
	/// </summary>
	void DrawAnimBack()
	{
		if (MainScreenControll.g_Instance.m_DrawWndControl != null)
		{
			Destroy(MainScreenControll.g_Instance.m_DrawWndControl.gameObject);
		}
		MainScreenControll.g_Instance.LoadNextWnd("VestigesWnd");
		NextStep();
	}

	/// <summary>
	/// Names the input window so InputInviteCodeOK can find it through CommonAskWnd.Get. The step
	/// waits until the eFLAG_TUTORIAL_2 bit is set in m_uFlag, then removes the window and
	/// advances.
	/// </summary>
	IEnumerator InputInviteCode()
	{
		var wnd = CommonInputWnd.CreateCommonInputWnd(_STRINGDATA_.GetData(1041).pString, _STRINGDATA_.GetData(1039).pString, InputInviteCodeOK, InputInviteCodeCancel);
		wnd.name = "InputInviteCode";
		while ((GData.PlayerParams.m_uFlag & (uint)M2G_Login.EnumFlag.eFLAG_TUTORIAL_2) == 0)
		{
			yield return null;
		}
		Destroy(wnd.gameObject);
		NextStep();
	}

	/// <summary>
	/// Finishes the tutorial on the server with no invite code and advances without asking.
	/// </summary>
	void InputInviteCodeEx()
	{
		NetworkTask.PostPacket(new C2M_FinishTutorial{pInvite = string.Empty});
		NextStep();
	}
	
	/// <summary>
	/// Text that still equals string 1039 brings up a notice and sends nothing; any other text is
	/// posted as the invite. Every path returns false.
	/// </summary>
	bool InputInviteCodeOK()
	{
		var wnd = CommonAskWnd.Get("InputInviteCode") as CommonInputWnd;
		if (wnd == null)
		{
			return false;
		}
		if (wnd.m_ContentLabel.text == _STRINGDATA_.GetData(1039).pString)
		{
			CommonAskWnd.CreateCommonAskWnd(" ", _STRINGDATA_.GetData(1039).pString, null, null);
			return false;
		}
		NetworkTask.PostPacket(new C2M_FinishTutorial{pInvite = wnd.m_ContentLabel.text});
		return false;
	}


	/// <summary>
	/// Asks for confirmation; only the yes callback sends the finish request with an empty invite.
	/// </summary>
	bool InputInviteCodeCancel()
	{
		CommonAskWnd.CreateCommonYesNoWndWithNoTitle(_STRINGDATA_.GetData(1058).pString, () => {
			NetworkTask.PostPacket(new C2M_FinishTutorial{pInvite = string.Empty});
			return true;
		}, null);
		return false;
	}

	/// <summary>
	/// Sets the tutorial bit on the server through the network task and in the local flags at once,
	/// so local checks see it right away. The next four handlers repeat this with their own bits.
	/// </summary>
	void FinishVestiges()
	{
		C2M_ModifyFlag cmFlag = new C2M_ModifyFlag();
		cmFlag.add = (uint)M2G_Login.EnumFlag.eFLAG_TUTORIAL_3;
		cmFlag.del = (uint)0;
		GData.PostMessage(TaskType.NetworkTask, (int)ETask_Tag.TASK_TAG_MODIFYFLAG, cmFlag);
		GData.PlayerParams.m_uFlag |= (uint)M2G_Login.EnumFlag.eFLAG_TUTORIAL_3;
		NextStep();
	}


	void FinishHero()
	{
		C2M_ModifyFlag cmFlag = new C2M_ModifyFlag();
		cmFlag.add = (uint)M2G_Login.EnumFlag.eFLAG_TUTORIAL_4;
		cmFlag.del = (uint)0;
		GData.PostMessage(TaskType.NetworkTask, (int)ETask_Tag.TASK_TAG_MODIFYFLAG, cmFlag);
		GData.PlayerParams.m_uFlag |= (uint)M2G_Login.EnumFlag.eFLAG_TUTORIAL_4;
		NextStep();
	}

	/// <summary>
	/// Also stores the "MyCardTutorial" preference when g_bMyCard is set and either MyCardIsOpen
	/// returns true or g_bGooglePlay is false.
	/// </summary>
	void FinishShop()
	{
		C2M_ModifyFlag cmFlag = new C2M_ModifyFlag();
		cmFlag.add = (uint)M2G_Login.EnumFlag.eFLAG_TUTORIAL_5;
		cmFlag.del = (uint)0;
		GData.PostMessage(TaskType.NetworkTask, (int)ETask_Tag.TASK_TAG_MODIFYFLAG, cmFlag);
		GData.PlayerParams.m_uFlag |= (uint)M2G_Login.EnumFlag.eFLAG_TUTORIAL_5;
		if (GData.g_bMyCard && GData.PlayerParams.MyCardIsOpen())
		{
			PlayerPrefs.SetInt("MyCardTutorial", 1);
		}
		else if (GData.g_bMyCard && !GData.g_bGooglePlay)
		{
			PlayerPrefs.SetInt("MyCardTutorial", 1);
		}
		NextStep();
	}

	void FinsihFriend()
	{
		C2M_ModifyFlag cmFlag = new C2M_ModifyFlag();
		cmFlag.add = (uint)M2G_Login.EnumFlag.eFLAG_TUTORIAL_6;
		cmFlag.del = (uint)0;
		GData.PostMessage(TaskType.NetworkTask, (int)ETask_Tag.TASK_TAG_MODIFYFLAG, cmFlag);
		GData.PlayerParams.m_uFlag |= (uint)M2G_Login.EnumFlag.eFLAG_TUTORIAL_6;
		NextStep();
	}

	void FinsihSet()
	{
		C2M_ModifyFlag cmFlag = new C2M_ModifyFlag();
		cmFlag.add = (uint)M2G_Login.EnumFlag.eFLAG_TUTORIAL_7;
		cmFlag.del = (uint)0;
		GData.PostMessage(TaskType.NetworkTask, (int)ETask_Tag.TASK_TAG_MODIFYFLAG, cmFlag);
		GData.PlayerParams.m_uFlag |= (uint)M2G_Login.EnumFlag.eFLAG_TUTORIAL_7;
		NextStep();
	}

	/// <summary>
	/// Adds a 1280 by 1280 child collider whose UIButtonMessage calls SendPVP on this object on
	/// each click. The step advances once the eFLAG_TUTORIAL_8 bit is set. The child lives under
	/// this window rather than in m_Garbages, so it stays until the window is destroyed.
	/// </summary>
	IEnumerator FinsihPVP()
	{
		GameObject Mark = new GameObject();
		Mark.transform.parent = this.transform;
		Mark.transform.localPosition = Vector3.zero;
		BoxCollider Boxcollider = Mark.AddComponent<BoxCollider>();
		Boxcollider.size = new Vector3(1280, 1280, 0);
		Boxcollider.center = this.gameObject.transform.localPosition + new Vector3(0, 0, -20);
		UIButtonMessage ButtonMsg = Mark.AddComponent<UIButtonMessage>();
		ButtonMsg.target = this.gameObject;
		ButtonMsg.functionName = "SendPVP";

		while ((GData.PlayerParams.m_uFlag & (uint)M2G_Login.EnumFlag.eFLAG_TUTORIAL_8) == 0)
		{
			yield return null;
		}

		NextStep();

	}

	/// <summary>
	/// Fills in the player's PVP record before posting it: name, invite id and a score of 1000.
	/// Each chosen leader gets a fresh four-slot array with the leader in slot 0 and zeros after
	/// it. It runs on every click of the FinsihPVP collider.
	/// </summary>
	void SendPVP()
	{
		Debug.Log("SendPVP");
		C2M_PVPFinish send = new C2M_PVPFinish();

		GData.PlayerParams.m_PVP.Name = GData.PlayerParams.m_pName;
		GData.PlayerParams.m_PVP.InviteID = GData.PlayerParams.m_pInviteId;
		GData.PlayerParams.m_PVP.Score = 1000;

		if (m_PVPLeader != null)
		{
			GData.PlayerParams.m_PVP.DefTeamIDs = new long[4];
			GData.PlayerParams.m_PVP.DefTeamIDs[0] = m_PVPLeader.uniqID;
		}
		if (m_PVPAtkLeader != null)
		{
			GData.PlayerParams.m_PVP.AtkTeamIDs = new long[4];
			GData.PlayerParams.m_PVP.AtkTeamIDs[0] = m_PVPAtkLeader.uniqID;
		}

		send.PVP = GData.PlayerParams.m_PVP;

		NetworkTask.PostPacket(send);
	}

	/// <summary>
	/// Stores the "MyCardTutorial" preference and advances.
	/// </summary>
	void FinishMyCard()
	{
		PlayerPrefs.SetInt("MyCardTutorial", 1);
		NextStep();
	}
}
