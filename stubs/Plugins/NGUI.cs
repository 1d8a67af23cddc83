// Stands in for the NGUI user interface library (widgets, panels, buttons, tweens, helpers).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of everything drawn by NGUI. Nothing is drawn: it keeps colour, pivot and material.</summary>
public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	protected Color mColor = Color.white;
	protected Pivot mPivot = Pivot.Center;
	protected Material mMat;

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; mColor = c; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public virtual Material material { get { return mMat; } set { mMat = value; } }

	/// <summary>Size of the widget in units of its local scale (1x1 for plain widgets).</summary>
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	/// <summary>Snaps the widget onto whole pixels (its art size is unknown here, so the scale stays).</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		transform.localPosition = pos;
	}
}

/// <summary>Text widget.</summary>
public class UILabel : UIWidget
{
	string mText = string.Empty;

	/// <summary>Extra spacing between characters (x) and lines (y).</summary>
	public Vector2 m_Gap = Vector2.zero;

	public string text { get { return mText; } set { mText = value ?? string.Empty; } }

	/// <summary>Printed size in font units: the longest line (one unit per character) by the number of lines.</summary>
	public override Vector2 relativeSize
	{
		get
		{
			if (mText.Length == 0) return Vector2.one;
			string[] lines = mText.Split('\n');
			int longest = 0;
			foreach (string line in lines) longest = Math.Max(longest, line.Length);
			return new Vector2(longest * (1f + m_Gap.x), lines.Length + (lines.Length - 1) * m_Gap.y);
		}
	}
}

/// <summary>Sprite widget: a named sprite of an atlas.</summary>
public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Book }
	public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }

	UIAtlas mAtlas;
	string mSpriteName = string.Empty;
	float mFillAmount = 1f;

	public Type type = Type.Simple;
	public FillDirection fillDirection = FillDirection.Radial360;
	public bool invert;
	/// <summary>Page-turn effect (Type.Book): screen rectangle, corner radius and bend.</summary>
	public Rect outerUV = new Rect(0f, 0f, 1f, 1f);
	public float Radius;
	public Vector3 Bend;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? string.Empty; } }
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }

	/// <summary>The material set on the sprite, else its atlas's.</summary>
	public override Material material
	{
		get { return mMat != null ? mMat : (mAtlas != null ? mAtlas.spriteMaterial : null); }
		set { mMat = value; }
	}
}

/// <summary>Widget that shows a whole texture.</summary>
public class UITexture : UIWidget
{
	Texture mTexture;
	Shader mShader;

	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
	public Shader shader { get { return mShader; } set { mShader = value; } }
}

/// <summary>A sprite sheet: material plus the named sprites on it.</summary>
public class UIAtlas : MonoBehaviour
{
	[Serializable]
	public class Sprite
	{
		public string name = "Unity Bug";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
	}

	public Material spriteMaterial;
	public List<Sprite> spriteList = new List<Sprite>();

	public Texture texture { get { return spriteMaterial != null ? spriteMaterial.mainTexture : null; } }

	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (Sprite s in spriteList)
			if (s.name == name) return s;
		return null;
	}
}

/// <summary>Bitmap font; a reference font forwards to its replacement.</summary>
public class UIFont : MonoBehaviour
{
	public UIFont replacement;
}

/// <summary>Root of a group of widgets; clips them to clipRange (centre x, y, width, height; 0 size = no clipping).</summary>
public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange = Vector4.zero;
	public float alpha = 1f;
	/// <summary>Set by screens that hide widgets scrolled out of the clip area.</summary>
	public bool CheckVisibility;

	public void Refresh() { }

	/// <summary>The panel that the transform is drawn by: the nearest one on it or above it.</summary>
	public static UIPanel Find(Transform trans)
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			UIPanel panel = t.GetComponent<UIPanel>();
			if (panel != null) return panel;
		}
		return null;
	}

	/// <summary>Whether the widget overlaps the clip area.</summary>
	public bool IsVisible(UIWidget w)
	{
		if (w == null) return false;
		if (clipRange.z <= 0f || clipRange.w <= 0f) return true;
		Vector3 pos = NGUIMath.PositionIn(transform, w.transform);
		Vector3 size = NGUIMath.ScaleIn(transform, w.transform);
		return Math.Abs(pos.x - clipRange.x) <= (clipRange.z + Math.Abs(size.x)) * 0.5f
			&& Math.Abs(pos.y - clipRange.y) <= (clipRange.w + Math.Abs(size.y)) * 0.5f;
	}
}

/// <summary>Helpers for positions of a transform relative to an ancestor (no rotation, as in the UI).</summary>
public static class NGUIMath
{
	/// <summary>Position of t in the space of ancestor root.</summary>
	public static Vector3 PositionIn(Transform root, Transform t)
	{
		Vector3 pos = Vector3.zero;
		for (; t != null && t != root; t = t.parent)
			pos = Vector3.Scale(pos, t.localScale) + t.localPosition;
		return pos;
	}

	/// <summary>Scale of t in the space of ancestor root.</summary>
	public static Vector3 ScaleIn(Transform root, Transform t)
	{
		Vector3 scale = Vector3.one;
		for (; t != null && t != root; t = t.parent)
			scale = Vector3.Scale(scale, t.localScale);
		return scale;
	}
}

/// <summary>Text entry box. What is typed shows in its label; the default text shows while it is empty.</summary>
public class UIInput : MonoBehaviour
{
	public UILabel label;
	string mText = string.Empty;
	string mDefaultText;

	void Init()
	{
		if (label == null) label = GetComponentInChildren<UILabel>();
		if (mDefaultText == null) mDefaultText = label != null ? label.text : string.Empty;
	}

	void Awake() { Init(); UpdateLabel(); }

	public string text
	{
		get { return mText; }
		set { Init(); mText = value ?? string.Empty; UpdateLabel(); }
	}

	public string defaultText
	{
		get { Init(); return mDefaultText; }
		set { Init(); mDefaultText = value ?? string.Empty; UpdateLabel(); }
	}

	void UpdateLabel()
	{
		if (label != null) label.text = mText.Length > 0 ? mText : mDefaultText;
	}
}

/// <summary>Plays the atlas sprites whose names start with namePrefix, in name order; a one-shot disables itself at its end.</summary>
[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public bool loop = true;
	string mPrefix = string.Empty;

	UISprite mSprite;
	List<string> mNames = new List<string>();
	int mFirst, mLast = -1, mIndex;
	float mDelta;
	bool mFinished;

	public string namePrefix { get { return mPrefix; } set { mPrefix = value ?? string.Empty; RebuildSpriteList(); } }

	/// <summary>Number of sprites with the prefix.</summary>
	public int frames { get { if (mSprite == null) RebuildSpriteList(); return mNames.Count; } }

	/// <summary>Plays only frames first..last (inclusive); a first outside the frames lifts the cut.</summary>
	public void Cut(int first, int last)
	{
		if (mSprite == null) RebuildSpriteList();
		if (first < 0 || first >= mNames.Count) { mFirst = 0; mLast = mNames.Count - 1; }
		else { mFirst = first; mLast = Mathf.Clamp(last, first, mNames.Count - 1); }
		mIndex = mFirst;
		mDelta = 0f;
		mFinished = false;
		Show();
	}

	void Start() { RebuildSpriteList(); }

	void OnEnable()
	{
		if (mFinished) { mFinished = false; mIndex = mFirst; mDelta = 0f; Show(); }
	}

	void Update()
	{
		if (mNames.Count == 0 || framesPerSecond <= 0) return;
		mDelta += Time.deltaTime;
		float rate = 1f / framesPerSecond;
		while (mDelta >= rate)
		{
			mDelta -= rate;
			if (mIndex >= mLast)
			{
				if (!loop) { mFinished = true; enabled = false; return; }
				mIndex = mFirst;
			}
			else mIndex++;
			Show();
		}
	}

	void Show()
	{
		if (mSprite != null && mIndex >= 0 && mIndex < mNames.Count) mSprite.spriteName = mNames[mIndex];
	}

	void RebuildSpriteList()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		mNames.Clear();
		if (mSprite != null && mSprite.atlas != null)
		{
			foreach (UIAtlas.Sprite s in mSprite.atlas.spriteList)
				if (string.IsNullOrEmpty(mPrefix) || s.name.StartsWith(mPrefix, StringComparison.Ordinal)) mNames.Add(s.name);
			mNames.Sort(StringComparer.Ordinal);
		}
		mFirst = 0;
		mLast = mNames.Count - 1;
		mIndex = 0;
		mDelta = 0f;
		mFinished = false;
		Show();
	}
}

/// <summary>One touch or the mouse, as the UI camera tracks it.</summary>
public class MouseOrTouch
{
	public Vector2 pos;
	public Vector2 delta;
	public Vector2 totalDelta;
}

/// <summary>The camera that sends NGUI's events (OnClick, OnPress, OnDrag...) to the objects touched.</summary>
public class UICamera : MonoBehaviour
{
	/// <summary>The touch being handled while an event is sent (set by whoever drives the input).</summary>
	public static MouseOrTouch currentTouch;
}

/// <summary>Scrolls the content of the panel on the same object.</summary>
public class UIDraggablePanel : MonoBehaviour
{
	UIPanel mPanel;

	/// <summary>Brings the content back to its start (top left).</summary>
	public void ResetPosition() { SetDragAmount(0f, 0f, false); }

	/// <summary>Moves the view over the content: 0 = left/top, 1 = right/bottom.</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		if (mPanel == null) mPanel = GetComponent<UIPanel>();
		if (mPanel == null) return;
		Vector4 clip = mPanel.clipRange;
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			Vector3 p = NGUIMath.PositionIn(transform, w.transform);
			Vector3 s = NGUIMath.ScaleIn(transform, w.transform) * 0.5f;
			s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), 0f);
			if (!any) { min = p - s; max = p + s; any = true; }
			else { min = Vector3.Min(min, p - s); max = Vector3.Max(max, p + s); }
		}
		if (!any) return;
		float hw = clip.z > 0f ? clip.z * 0.5f : 0f, hh = clip.w > 0f ? clip.w * 0.5f : 0f;
		float left = min.x + hw, right = Math.Max(left, max.x - hw);
		float top = max.y - hh, bottom = Math.Min(top, min.y + hh);
		float cx = Mathf.Lerp(left, right, x), cy = Mathf.Lerp(top, bottom, y);
		Vector3 offset = new Vector3(cx - clip.x, cy - clip.y, 0f);
		transform.localPosition -= offset;
		mPanel.clipRange = new Vector4(cx, cy, clip.z, clip.w);
	}
}

/// <summary>Lets a widget's drags scroll its draggable panel.</summary>
public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}

/// <summary>Lays its children out in cells, in name order when sorted.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;
	/// <summary>Order children by name (the game names list rows so that they sort).</summary>
	public bool sorted = true;
	public bool hideInactive = true;

	void Start() { Reposition(); }

	void Update()
	{
		if (repositionNow) { repositionNow = false; Reposition(); }
	}

	public void Reposition()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (t != null && (!hideInactive || t.gameObject.activeSelf)) list.Add(t);
		}
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));

		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			float depth = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, depth)
				: new Vector3(cellWidth * y, -cellHeight * x, depth);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

/// <summary>On a click sends functionName to target (its own object when unset), with this object as the argument.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnPress, OnRelease, OnDoubleClick }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }
	void OnDoubleClick() { if (enabled && trigger == Trigger.OnDoubleClick) Send(); }
	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		GameObject go = target != null ? target : gameObject;
		go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>A button; it takes touches while its collider is enabled.</summary>
public class UIButton : MonoBehaviour
{
	public bool isEnabled
	{
		get { Collider c = collider; return c != null ? c.enabled : enabled; }
		set { Collider c = collider; if (c != null) c.enabled = value; else enabled = value; }
	}
}

/// <summary>Plays a sound when the button is clicked.</summary>
public class UIButtonSound : MonoBehaviour
{
	public AudioClip audioClip;
	public float volume = 1f;

	void OnClick() { if (enabled && audioClip != null) NGUITools.PlaySound(audioClip, volume); }
}

/// <summary>Scales the target while the button is pressed.</summary>
public class UIButtonScale : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	Vector3 mScale;
	bool mStarted, mPressed;

	void Init() { if (!mStarted) { mStarted = true; if (tweenTarget == null) tweenTarget = transform; mScale = tweenTarget.localScale; } }

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		Init();
		mPressed = isPressed;
		tweenTarget.localScale = isPressed ? Vector3.Scale(mScale, pressed) : mScale;
	}

	void OnDisable() { if (mStarted && mPressed) { mPressed = false; tweenTarget.localScale = mScale; } }
}

/// <summary>Offsets the target while the button is pressed.</summary>
public class UIButtonOffset : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 pressed = new Vector3(2f, -2f, 0f);
	Vector3 mPos;
	bool mStarted, mPressed;

	void Init() { if (!mStarted) { mStarted = true; if (tweenTarget == null) tweenTarget = transform; mPos = tweenTarget.localPosition; } }

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		Init();
		mPressed = isPressed;
		tweenTarget.localPosition = isPressed ? mPos + pressed : mPos;
	}

	void OnDisable() { if (mStarted && mPressed) { mPressed = false; tweenTarget.localPosition = mPos; } }
}

/// <summary>Turns NGUI's events on an object into delegate calls.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	public VoidDelegate onClick;

	void OnClick() { if (onClick != null) onClick(gameObject); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

/// <summary>Base of the tweens: while enabled it moves from 'from' to 'to' over duration seconds, then disables itself.</summary>
public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	float mFactor;

	/// <summary>Amount done, 0..1.</summary>
	public float tweenFactor { get { return mFactor; } }

	void Update()
	{
		mFactor += duration > 0f ? Time.deltaTime / duration : 1f;
		if (mFactor >= 1f)
		{
			mFactor = 1f;
			OnUpdate(1f);
			enabled = false;
			return;
		}
		OnUpdate(mFactor);
	}

	/// <summary>Starts over from the beginning the next time it runs.</summary>
	public void Reset() { mFactor = 0f; }

	protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	protected override void OnUpdate(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	protected override void OnUpdate(float f) { transform.localScale = Vector3.Lerp(from, to, f); }
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;
	protected override void OnUpdate(float f) { transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, f)); }
}

/// <summary>Tweens the colour of the widget on the same object.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	protected override void OnUpdate(float f)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = Color.Lerp(from, to, f);
	}
}

/// <summary>NGUI's helper functions.</summary>
public static class NGUITools
{
	static AudioSource[] s_Sources;

	/// <summary>Sounds play on the first AudioSource and music on the second of the AudioListener's object.</summary>
	static AudioSource GetSource(int index)
	{
		if (s_Sources == null || s_Sources[0] == null || s_Sources[1] == null)
		{
			AudioListener listener = UnityEngine.Object.FindObjectOfType(typeof(AudioListener)) as AudioListener;
			GameObject go = listener != null ? listener.gameObject : new GameObject("NGUITools Audio");
			List<AudioSource> list = new List<AudioSource>(go.GetComponents<AudioSource>());
			while (list.Count < 2) list.Add(go.AddComponent<AudioSource>());
			s_Sources = new AudioSource[] { list[0], list[1] };
		}
		return s_Sources[index];
	}

	public static AudioSource PlaySound(AudioClip clip) { return PlaySound(clip, 1f); }

	public static AudioSource PlaySound(AudioClip clip, float volume)
	{
		if (clip == null) return null;
		AudioSource source = GetSource(0);
		source.PlayOneShot(clip, volume);
		return source;
	}

	/// <summary>Plays the clip as looping background music, replacing the current one; null stops the music.</summary>
	public static AudioSource PlayMusic(AudioClip clip)
	{
		AudioSource source = GetSource(1);
		source.Stop();
		source.clip = clip;
		source.loop = true;
		if (clip != null) source.Play();
		return source;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	/// <summary>Sets the layer of the object and all its children.</summary>
	public static void SetLayer(GameObject go, int layer)
	{
		if (go == null) return;
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++) SetLayer(t.GetChild(i).gameObject, layer);
	}

	/// <summary>The nearest T on the object or its parents.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>Instantiates the prefab under parent (local position zero, identity, scale one, parent's layer), active.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		if (go != null) go.SetActive(true);
		return go;
	}
}
