// Stands in for the rest of UnityEngine used here: Debug, Application, PlayerPrefs, Screen, Input, rendering, audio, particles, colliders, GUI (values kept, nothing drawn or played).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        // Every message goes here too, so the host or a test can capture the log.
        public static event Action<LogType, string> LogHook;

        static void Write(LogType type, string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(prefix + text);
            Action<LogType, string> hook = LogHook;
            if (hook != null) hook(type, text);
        }
        public static void Log(object message) { Write(LogType.Log, "[Log] ", message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(LogType.Warning, "[Warning] ", message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write(LogType.Error, "[Error] ", message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e) { Write(LogType.Exception, "[Exception] ", e); }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        // Folders live under $UNITY_DATA_DIR (tests set it to isolate), else under the user's temp folder.
        static string Root
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("UNITY_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "unity-game");
                return dir;
            }
        }
        static string Folder(string name)
        {
            string p = Path.Combine(Root, name);
            Directory.CreateDirectory(p);
            return p;
        }
        public static string persistentDataPath { get { return Folder("persistent"); } }
        public static string temporaryCachePath { get { return Folder("cache"); } }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        /// <summary>
        /// Fixed at LinuxPlayer whatever the host runs on, and isEditor and isPlaying below are
        /// fixed too, whereas Unity reports the real platform and state.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Only logs the URL, and Quit below only logs, while Unity opens the URL and quits the
        /// player.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        public static void Quit() { Debug.Log("Application.Quit"); }
    }

    // Kept in persistentDataPath/PlayerPrefs.txt, one "kind<TAB>key<TAB>value" line each (kind i, f or s; value escaped as in C#). Written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string s_File;

        static Dictionary<string, object> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (s_Values != null && s_File == file) return s_Values;
                s_File = file;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(file))
                    foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Unescape(p[1]);
                        if (p[0] == "i") { int v; if (int.TryParse(p[2], out v)) s_Values[key] = v; }
                        else if (p[0] == "f") { float v; if (float.TryParse(p[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v)) s_Values[key] = v; }
                        else if (p[0] == "s") s_Values[key] = Unescape(p[2]);
                    }
                return s_Values;
            }
        }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else b.Append(s[i]);
            }
            return b.ToString();
        }
        static void Set(string key, object value) { Values[key] = value; Save(); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save()
        {
            StringBuilder b = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                string kind = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string val = kv.Value is float ? ((float)kv.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture)
                    : kv.Value is int ? kv.Value.ToString() : Escape((string)kv.Value);
                b.Append(kind).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(val).Append('\n');
            }
            File.WriteAllText(s_File, b.ToString(), new UTF8Encoding(false));
        }
    }

    // A phone's portrait screen.
    public static class Screen
    {
        public static int width { get { return 640; } }
        public static int height { get { return 960; } }
        public static float dpi { get { return 160f; } }
        public static int sleepTimeout { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Home = 278, End = 279, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
        public int tapCount;
    }

    // No device input: a key is down only for the frame after the host calls PressKey.
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static int s_Frame = -1;
        public static bool multiTouchEnabled { get; set; }
        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
        public static void PressKey(KeyCode key) { if (s_Frame != Time.frameCount + 1) s_Down.Clear(); s_Frame = Time.frameCount + 1; s_Down.Add(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Frame == Time.frameCount && s_Down.Contains(key); }
        /// <summary>
        /// Gives the same one-frame press as GetKeyDown here, while Unity keeps GetKey true for
        /// every frame the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return GetKeyDown(key); }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        /// <summary>
        /// Any axis name gives 0 here, even one that is not set up, for which Unity throws
        /// ArgumentException.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }
    }

    // ---- rendering ----
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            // Any name, even one with no shader behind it, yields a cached Shader in this stub,
            // while Unity's Shader.Find returns null for a name it cannot find.
            if (!s_Shaders.TryGetValue(name, out s)) { s = new Shader(); s.name = name; s_Shaders[name] = s; }
            return s;
        }
    }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, Default = 7 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }
    }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        public void Apply() { }
        /// <summary>
        /// Decodes nothing: any non-null array gives true and leaves width and height as they were,
        /// whereas Unity parses PNG or JPG data, resizes the texture and returns false on bad data.
        /// </summary>
        public bool LoadImage(byte[] data) { return data != null; }
    }
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth;
        public RenderTextureFormat format;
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
        }
        public int anisoLevel;
        public bool Create() { return true; }
        public void DiscardContents() { }
        public void Release() { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            foreach (KeyValuePair<string, object> kv in source.m_Props) m_Props[kv.Key] = kv.Value;
        }
        public Material(string contents) { name = ""; }
        internal Material() { }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetTexture(string prop, Texture t) { m_Props[prop] = t; }
        public Texture GetTexture(string prop) { object v; return m_Props.TryGetValue(prop, out v) ? v as Texture : null; }
        public void SetFloat(string prop, float v) { m_Props[prop] = v; }
        public float GetFloat(string prop) { object v; return m_Props.TryGetValue(prop, out v) && v is float ? (float)v : 0f; }
        public void SetColor(string prop, Color c) { m_Props[prop] = c; }
        public Color GetColor(string prop) { object v; return m_Props.TryGetValue(prop, out v) && v is Color ? (Color)v : Color.white; }
        /// <summary>
        /// Always true here, even for a name the shader lacks, unlike Unity, which checks the
        /// shader's properties.
        /// </summary>
        public bool HasProperty(string prop) { return true; }
        internal override Object CloneAsset() { return new Material(this); }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    // Layer names: Unity's built-in ones, then each new name gets the next free layer from 8 on.
    public struct LayerMask
    {
        static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        public int value;
        public static int NameToLayer(string layerName)
        {
            int i = s_Names.IndexOf(layerName);
            if (i < 0 && !string.IsNullOrEmpty(layerName) && s_Names.Count < 32) { s_Names.Add(layerName); i = s_Names.Count - 1; }
            return i;
        }
        public static string LayerToName(int layer) { return layer >= 0 && layer < s_Names.Count ? s_Names[layer] : ""; }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        float m_Aspect = -1f;
        public Rect rect = new Rect(0, 0, 1, 1);
        public float orthographicSize = 1f;
        /// <summary>
        /// These defaults (orthographic, near -10, far 10) differ from a new Unity camera, which
        /// starts in perspective with near 0.3 and far 1000.
        /// </summary>
        public bool orthographic = true;
        public float depth;
        public int cullingMask = -1;
        public float nearClipPlane = -10f, farClipPlane = 10f;
        public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
        public Color backgroundColor = Color.black;
        public RenderTexture targetTexture;

        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : (Screen.width * rect.width) / Math.Max(1f, Screen.height * rect.height); }
            set { m_Aspect = value; }
        }
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>()) if (c.tag == "MainCamera") return c;
                return null;
            }
        }
        public void Render() { }

        // Orthographic mapping of screen pixels to the camera's view.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Maps orthographically even when orthographic is false, so a perspective camera gets
            // the same result here, unlike in Unity.
            float vx = (p.x / Screen.width - rect.x) / rect.width * 2f - 1f;
            float vy = (p.y / Screen.height - rect.y) / rect.height * 2f - 1f;
            Vector3 local = new Vector3(vx * orthographicSize * aspect, vy * orthographicSize, p.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            float vx = (local.x / (orthographicSize * aspect) + 1f) / 2f, vy = (local.y / orthographicSize + 1f) / 2f;
            return new Vector3((rect.x + vx * rect.width) * Screen.width, (rect.y + vy * rect.height) * Screen.height, local.z);
        }
        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
        }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        public bool enabled = true;
        public Material[] materials { get { return m_Materials; } set { m_Materials = value ?? new Material[0]; } }
        public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
        public Material material
        {
            // material and sharedMaterial read one array here, so material hands back the shared
            // instance with no copy, while Unity's material getter gives each renderer its own
            // copy.
            get { if (m_Materials.Length == 0) m_Materials = new Material[] { new Material() }; return m_Materials[0]; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material sharedMaterial { get { return material; } set { material = value; } }
    }

    // ---- particles: values kept, nothing emitted ----
    public class ParticleEmitter : Component
    {
        public bool enabled = true;
        public bool emit = true;
        public float minSize, maxSize, minEnergy, maxEnergy, minEmission, maxEmission;
        public Vector3 worldVelocity, localVelocity, rndVelocity;
        public bool useWorldSpace;
        public int particleCount { get { return 0; } }
        public void Emit() { }
        public void Emit(int count) { }
        public void ClearParticles() { }
    }
    public class ParticleAnimator : Component
    {
        public bool autodestruct;
        public bool doesAnimateColor;
        public Color[] colorAnimation = new Color[5];
        public Vector3 force, rndForce;
        public float sizeGrow, damping = 1f;
    }
    public class ParticleRenderer : Renderer
    {
        public int uvAnimationXTile = 1, uvAnimationYTile = 1;
        public float uvAnimationCycles = 1f;
        public float maxParticleSize = 0.25f;
    }
    public class ParticleSystem : Component
    {
        bool m_Playing = true;
        public bool enableEmission = true;
        public bool loop = true;
        public bool playOnAwake = true;
        public float duration = 5f;
        public float playbackSpeed = 1f;
        public float startDelay, startLifetime = 5f, startSpeed = 5f, startSize = 1f, emissionRate = 10f;
        public Color startColor = Color.white;
        public bool isPlaying { get { return m_Playing; } }
        public bool isStopped { get { return !m_Playing; } }
        public int particleCount { get { return 0; } }
        public void Play() { m_Playing = true; }
        public void Play(bool withChildren) { foreach (ParticleSystem p in Children(withChildren)) p.m_Playing = true; }
        public void Stop() { m_Playing = false; }
        public void Stop(bool withChildren) { foreach (ParticleSystem p in Children(withChildren)) p.m_Playing = false; }
        public void Pause() { m_Playing = false; }
        public void Pause(bool withChildren) { Stop(withChildren); }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public void Simulate(float t) { }
        IEnumerable<ParticleSystem> Children(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this }; }
    }

    // ---- audio: values kept, nothing played ----
    public sealed class AudioClip : Object
    {
        public float length { get { return 0f; } }
        public int samples { get { return 0; } }
    }
    public sealed class AudioSource : Behaviour
    {
        bool m_Playing;
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, mute, playOnAwake = true;
        /// <summary>
        /// A clip that does not loop reports not playing right after Play, and a looping one stays
        /// playing until Stop, whereas Unity stays true until a non-looping clip ends.
        /// </summary>
        public bool isPlaying { get { return m_Playing && clip != null && loop; } }
        public void Play() { m_Playing = true; }
        public void Stop() { m_Playing = false; }
        public void Pause() { m_Playing = false; }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
    }
    public sealed class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    // ---- physics: shapes kept; a box answers a ray ----
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        public override bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            if (!enabled || !gameObject.activeInHierarchy) return false;
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 min = center - size / 2f, max = center + size / 2f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < min[i] || o[i] > max[i]) return false; continue; }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            float hit = tmin >= 0f ? tmin : tmax;
            if (hit < 0f) return false;
            Vector3 wp = transform.TransformPoint(o + d * hit);
            float dist = Vector3.Distance(ray.origin, wp);
            if (dist > distance) return false;
            // normal is left zero here, while Unity fills in the surface normal at the hit.
            hitInfo.point = wp; hitInfo.distance = dist; hitInfo.collider = this;
            return true;
        }
    }
    /// <summary>
    /// Does not override Raycast, so a sphere never reports a hit here, while Unity tests the ray
    /// against the sphere.
    /// </summary>
    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
    }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public sealed class Animation : Behaviour
    {
        public WrapMode wrapMode;
        public bool playAutomatically = true;
        public bool isPlaying { get { return false; } }
        /// <summary>
        /// Nothing plays and every Play gives false, whereas Unity returns true when the animation
        /// can play.
        /// </summary>
        public bool Play() { return false; }
        public bool Play(string animation) { return false; }
        public void Stop() { }
    }

    // ---- immediate-mode GUI: nothing drawn ----
    public static class GUI
    {
        public static Color color = Color.white;
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
        public static void Label(Rect position, string text) { }
        /// <summary>
        /// Never reports a click here, since no input reaches the GUI.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
    }
    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
    }
    public sealed class GUILayoutOption { }
}
