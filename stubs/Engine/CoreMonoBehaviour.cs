// Stand-in for the Unity engine's MonoBehaviour and coroutines: message methods found by name,
// Awake/OnEnable/Start/Update order, and the yield instructions scripts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal string methodName;
        internal bool done;
        internal object waitFor;
        internal float resumeTime;

        internal bool Ready(bool endOfFrame)
        {
            if (waitFor is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (waitFor is WaitForSeconds) return Time.time >= resumeTime;
            if (waitFor is Coroutine c) return c.done;
            return true;
        }

        // Runs until the next yield that waits.
        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                waitFor = current;
                if (current is WaitForSeconds w) resumeTime = Time.time + w.m_Seconds;
                return;
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started;

        internal override Object CloneObject()
        {
            var copy = (MonoBehaviour)base.CloneObject();
            copy.m_Awoken = copy.m_Started = false;
            return copy;
        }

        // Awake once, then OnEnable, when the object becomes active in the scene.
        internal void Activate()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                CallMessage("Awake");
            }
            if (m_Enabled && this && gameObject.activeInHierarchy) CallMessage("OnEnable");
        }

        internal object CallMessage(string method, params object[] args)
        {
            MethodInfo m = Scene.FindMethod(GetType(), method, args.Length);
            if (m == null) return null;
            try { return m.Invoke(this, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo m = Scene.FindMethod(GetType(), methodName, value == null ? 0 : 1)
                ?? Scene.FindMethod(GetType(), methodName, 1);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? new object[0] : new[] { value });
            return StartCoroutine(routine, methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            // A coroutine is started and stepped here even when the owner's object is inactive,
            // whereas Unity logs an error and starts no coroutine on an inactive object.
            var c = new Coroutine { owner = this, methodName = methodName };
            c.stack.Push(routine);
            Scene.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Scene.coroutines) if (c.owner == this && c.methodName == methodName) c.done = true;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Scene.coroutines) if (c.owner == this && c.stack.Contains(routine)) c.done = true;
        }
    }
}
