// Stands in for UnityEngine.MonoBehaviour, coroutines and yield instructions (stepped by PlayerLoop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Ready has no case for WaitForFixedUpdate, so a routine that yields it resumes like yield
    /// null, in the update phase of a later frame, unlike Unity, which resumes it after the next
    /// FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    // A running coroutine; also the yield that waits for it to finish.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal object m_Wait;           // what the routine last yielded
        internal float m_ResumeAt;        // for WaitForSeconds
        internal int m_YieldFrame;        // frame of the last yield (yield null resumes on a later frame)
        internal bool m_Done;
        internal Coroutine m_Parent;      // a coroutine waiting for this one

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner; m_Routine = routine; m_MethodName = methodName;
        }

        // Runs the routine to its next yield.
        internal void Step()
        {
            if (m_Done) return;
            bool more;
            try { more = m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || m_Done) { Finish(); return; }
            object y = m_Routine.Current;
            m_YieldFrame = Time.frameCount;
            if (y is IEnumerator)
            {
                Coroutine child = m_Owner.StartCoroutineInternal((IEnumerator)y, null);
                if (child == null || child.m_Done) { m_Wait = null; m_YieldFrame = -1; Step(); return; }
                child.m_Parent = this;
                y = child;
            }
            else if (y is Coroutine)
            {
                Coroutine c = (Coroutine)y;
                if (c.m_Done) { m_Wait = null; m_YieldFrame = -1; Step(); return; }
                c.m_Parent = this;
            }
            else if (y is WaitForSeconds) m_ResumeAt = Time.time + ((WaitForSeconds)y).m_Seconds;
            m_Wait = y;
        }

        internal void Finish()
        {
            if (m_Done && m_Routine == null) return;
            m_Done = true;
            m_Routine = null;
            PlayerLoop.s_Coroutines.Remove(this);
            Coroutine p = m_Parent;
            m_Parent = null;
            if (p != null && !p.m_Done && p.m_Wait == this) { p.m_Wait = null; p.Step(); }
        }

        internal void Stop()
        {
            m_Done = true;
            m_Routine = null;
            m_Parent = null;
            PlayerLoop.s_Coroutines.Remove(this);
        }

        // Whether the routine may go on in the update (endOfFrame false) or end-of-frame phase.
        internal bool Ready(bool endOfFrame)
        {
            if (m_Done || m_Wait is Coroutine) return false;
            if (m_Wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (m_Wait is WaitForSeconds) return Time.time >= m_ResumeAt;
            if (m_Wait is WWW) { ((WWW)m_Wait).WaitDone(); return true; }
            if (m_Wait is AsyncOperation) return ((AsyncOperation)m_Wait).isDone;
            return Time.frameCount > m_YieldFrame;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_EnableCalled, m_Started;

        /// <summary>
        /// useGUILayout starts false in this stub, unlike Unity, where it defaults to true.
        /// </summary>
        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutineInternal(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = GameObject.FindMethod(GetType(), methodName, value);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (!m_GameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!"); return null; }
            IEnumerator e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
            return StartCoroutineInternal(e, methodName);
        }
        internal Coroutine StartCoroutineInternal(IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (m_Destroyed || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (m_GameObject != null ? m_GameObject.name : "") + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine, methodName);
            PlayerLoop.s_Coroutines.Add(c);
            c.Step();
            return c;
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in PlayerLoop.s_Coroutines.ToArray())
                if (c.m_Owner == this && c.m_MethodName == methodName) c.Stop();
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in PlayerLoop.s_Coroutines.ToArray())
                if (c.m_Owner == this && c.m_Routine == routine) c.Stop();
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this) routine.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in PlayerLoop.s_Coroutines.ToArray())
                if (c.m_Owner == this) c.Stop();
        }

        public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { PlayerLoop.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { PlayerLoop.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return PlayerLoop.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return PlayerLoop.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
