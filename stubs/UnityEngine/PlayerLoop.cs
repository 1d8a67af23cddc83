// Stands in for Unity's player loop and Time: Awake/OnEnable/Start/Update/LateUpdate/FixedUpdate, coroutines, Invoke and Destroy, a frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // The host calls RunFrame()/Run(n) to play frames; each frame advances Time by a fixed step so runs repeat.
    public static class PlayerLoop
    {
        public const float FrameStep = 1f / 30f;

        static readonly List<GameObject> s_Scene = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();

        class InvokeEntry { public MonoBehaviour m_Owner; public string m_Method; public float m_At; public float m_Rate; }

        // Plays one frame: FixedUpdate, Start, Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines, Destroy.
        public static void RunFrame()
        {
            Time.Advance(FrameStep);
            RunStarts();
            // FixedUpdate runs exactly once per frame here, unlike Unity, which runs it zero or
            // more times per frame depending on fixedDeltaTime and the time that has passed.
            foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (Updatable(mb)) CallMagic(mb, "FixedUpdate");
            RunStarts();
            foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (Updatable(mb) && mb.m_Started) CallMagic(mb, "Update");
            RunInvokes();
            StepCoroutines(false);
            foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (Updatable(mb) && mb.m_Started) CallMagic(mb, "LateUpdate");
            StepCoroutines(true);
            RunDestroys();
        }
        public static void Run(int frames) { for (int i = 0; i < frames; i++) RunFrame(); }
        // Plays frames until the condition holds (checked before each frame); false if maxFrames ran out.
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++) { if (condition()) return true; RunFrame(); }
            return condition();
        }

        static bool Updatable(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.m_WasActive;
        }
        static void RunStarts()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Started || !Updatable(mb)) continue;
                    mb.m_Started = true;
                    any = true;
                    object r = CallMagic(mb, "Start");
                    if (r is IEnumerator && Updatable(mb)) mb.StartCoroutine((IEnumerator)r);
                }
                if (!any) return;
            }
        }
        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.m_WasActive) { c.Stop(); continue; }
                if (c.Ready(endOfFrame)) { c.m_Wait = null; c.Step(); }
            }
        }

        // ---- scene objects and activation ----
        internal static void Register(GameObject go) { s_Scene.Add(go); go.m_WasActive = go.activeInHierarchy; }
        internal static void AddToScene(GameObject root) { root.m_InScene = true; s_Scene.Add(root); UpdateActive(root); }
        internal static void Unregister(GameObject go) { s_Scene.Remove(go); }
        internal static List<GameObject> SceneObjects() { return new List<GameObject>(s_Scene); }
        // Every GameObject in the scene, in creation order (the host prints the screen from these).
        public static GameObject[] AllGameObjects() { return s_Scene.ToArray(); }

        // Fires Awake/OnEnable/OnDisable for every object under go whose activeInHierarchy changed.
        internal static void UpdateActive(GameObject go)
        {
            if (go == null || go.m_Destroyed) return;
            if (!go.m_InScene && go.InScene) { go.m_InScene = true; s_Scene.Add(go); }
            bool now = go.activeInHierarchy;
            if (now != go.m_WasActive)
            {
                go.m_WasActive = now;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (now) { if (go.m_WasActive) Activate(c); }
                    else Deactivate(c, true, false);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray()) UpdateActive(child.gameObject);
        }
        internal static void Activate(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.m_Destroyed) return;
            if (!s_Behaviours.Contains(mb)) s_Behaviours.Add(mb);
            if (!mb.m_Awoken) { mb.m_Awoken = true; CallMagic(mb, "Awake"); }
            if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && mb.m_GameObject.m_WasActive) { mb.m_EnableCalled = true; CallMagic(mb, "OnEnable"); }
        }
        internal static void Deactivate(Component c, bool wasActive, bool destroying)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            if (mb.m_EnableCalled) { mb.m_EnableCalled = false; CallMagic(mb, "OnDisable"); }
            foreach (Coroutine co in s_Coroutines.ToArray()) if (co.m_Owner == mb) co.Stop();
            if (destroying)
            {
                if (mb.m_Awoken) CallMagic(mb, "OnDestroy");
                s_Behaviours.Remove(mb);
                CancelInvoke(mb, null);
            }
        }
        internal static void EnableChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null) return;
            if (b.m_Enabled) Activate(mb);
            else if (mb.m_EnableCalled) { mb.m_EnableCalled = false; CallMagic(mb, "OnDisable"); }
        }

        // ---- script calls ----
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Magic = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        static object CallMagic(MonoBehaviour mb, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(mb.GetType(), name);
            MethodInfo m;
            if (!s_Magic.TryGetValue(key, out m))
            {
                for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name && mi.GetParameters().Length == 0 && !mi.IsGenericMethodDefinition) { m = mi; break; }
                s_Magic[key] = m;
            }
            return m == null ? null : Call(mb, m, null);
        }
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
        {
            s_Invokes.Add(new InvokeEntry { m_Owner = mb, m_Method = method, m_At = Time.time + time, m_Rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            s_Invokes.RemoveAll(e => e.m_Owner == mb && (method == null || e.m_Method == method));
        }
        internal static bool IsInvoking(MonoBehaviour mb, string method)
        {
            return s_Invokes.Exists(e => e.m_Owner == mb && (method == null || e.m_Method == method));
        }
        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e) || Time.time < e.m_At) continue;
                if (e.m_Owner.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (e.m_Rate > 0f) e.m_At += e.m_Rate; else s_Invokes.Remove(e);
                MethodInfo m = GameObject.FindMethod(e.m_Owner.GetType(), e.m_Method, null);
                if (m == null || m.GetParameters().Length != 0) { Debug.LogError("Trying to Invoke method: " + e.m_Owner.GetType().Name + "." + e.m_Method + " couldn't be called."); continue; }
                Call(e.m_Owner, m, null);
            }
        }

        // ---- Destroy ----
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }
        static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> d in s_Destroys.ToArray())
            {
                if (d.Value > Time.time) continue;
                s_Destroys.Remove(d);
                if (!d.Key.m_Destroyed) d.Key.DestroyNow();
            }
        }
    }

    public static class Time
    {
        static float s_Time, s_DeltaTime, s_Unscaled, s_UnscaledDelta;
        static int s_FrameCount;
        public static float timeScale = 1f;
        /// <summary>
        /// Defaults to one frame step, about 0.033, and the loop never reads it; Unity defaults to
        /// 0.02 and uses it to pace FixedUpdate.
        /// </summary>
        public static float fixedDeltaTime = PlayerLoop.FrameStep;

        /// <summary>
        /// Every frame moves time forward by the same step the caller passes, unlike Unity, where
        /// deltaTime is the measured length of the previous frame.
        /// </summary>
        internal static void Advance(float step)
        {
            s_FrameCount++;
            s_UnscaledDelta = step;
            s_Unscaled += step;
            s_DeltaTime = step * timeScale;
            s_Time += s_DeltaTime;
        }
        public static float time { get { return s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDelta; } }
        /// <summary>
        /// Returns the raw deltaTime, unlike Unity, which returns a smoothed value.
        /// </summary>
        public static float smoothDeltaTime { get { return s_DeltaTime; } }
        // Unscaled time of the frames played (not the wall clock), so runs repeat.
        public static float realtimeSinceStartup { get { return s_Unscaled; } }
        /// <summary>
        /// Equals time here and never resets; Unity counts this from the last scene load.
        /// </summary>
        public static float timeSinceLevelLoad { get { return s_Time; } }
        public static int frameCount { get { return s_FrameCount; } }
    }
}
