// The stand-in engine's frame loop. Not a Unity API: it is what the host (example, tests) calls
// to run frames. One frame (Step):
//   1. Time and Input advance (keys and buttons the host pressed since the last frame are "down").
//   2. Work queued for the main thread (U3D Dispatcher) runs.
//   3. Start runs on the behaviours added since the last frame (before their first Update).
//   4. Update runs on every enabled behaviour of an active object.
//   5. Coroutines resume; tweens advance; touch events are raised from the mouse.
//   6. The frame's input edges are cleared and pending Destroy calls are applied.
// Messages are found by name, private or not, in the class or any base class. An exception
// thrown by a message or a coroutine is logged and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using U3D.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> m_Objects = new List<GameObject>();

        private static List<MonoBehaviour> m_Behaviours = new List<MonoBehaviour>();
        private static List<MonoBehaviour> m_Starting = new List<MonoBehaviour>();
        private static List<Coroutine> m_Coroutines = new List<Coroutine>();
        private static List<Object> m_PendingDestroy = new List<Object>();
        private static Dictionary<(Type, string), MethodInfo> m_Messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Runs one frame.
        /// </summary>
        public static void Step()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            Dispatcher.Pump();

            foreach (MonoBehaviour behaviour in m_Starting.ToArray())
            {
                if (behaviour.m_Destroyed)
                {
                    m_Starting.Remove(behaviour);
                }
                else if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    m_Starting.Remove(behaviour);
                    behaviour.m_Started = true;
                    if (SendMessage(behaviour, "Start") is IEnumerator routine)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                }
            }

            foreach (MonoBehaviour behaviour in m_Behaviours.ToArray())
            {
                if (behaviour.m_Started && !behaviour.m_Destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    SendMessage(behaviour, "Update");
                }
            }

            foreach (Coroutine coroutine in m_Coroutines.ToArray())
            {
                Advance(coroutine);
            }
            m_Coroutines.RemoveAll(c => c.m_Done);

            global::LeanTween.Update();
            HedgehogTeam.EasyTouch.EasyTouch.Raise();
            Input.EndFrame();
            ApplyDestroy();
        }

        /// <summary>
        /// Steps frames (about 1 ms apart, so worker threads progress) until done() or the
        /// timeout. Returns done().
        /// </summary>
        public static bool RunUntil(Func<bool> done, float timeoutSeconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done())
            {
                if (clock.Elapsed.TotalSeconds >= timeoutSeconds)
                {
                    return done();
                }
                Step();
                Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>
        /// Steps frames forever at about Application.targetFrameRate (60 when unset).
        /// </summary>
        public static void Run()
        {
            Stopwatch clock = Stopwatch.StartNew();
            double next = 0;
            while (true)
            {
                Step();
                int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
                next += 1.0 / rate;
                double wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
                else
                {
                    next = clock.Elapsed.TotalSeconds;
                }
            }
        }

        /// <summary>
        /// For tests: destroys every object now (OnDisable/OnDestroy are sent), drops coroutines,
        /// tweens and queued main-thread work, and resets Input and the frame count. Application
        /// settings stay as set.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in m_Objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            ApplyDestroy();
            m_Objects.Clear();
            m_Behaviours.Clear();
            m_Starting.Clear();
            m_Coroutines.Clear();
            Dispatcher.Clear();
            global::LeanTween.Clear();
            Input.Reset();
            Time.Reset();
        }

        internal static void Register(GameObject go)
        {
            m_Objects.Add(go);
        }

        internal static void AddBehaviour(MonoBehaviour behaviour)
        {
            m_Behaviours.Add(behaviour);
            m_Starting.Add(behaviour);
            SendMessage(behaviour, "Awake");
            if (!behaviour.m_Destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
            {
                SendMessage(behaviour, "OnEnable");
            }
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (!m_PendingDestroy.Contains(obj))
            {
                m_PendingDestroy.Add(obj);
            }
        }

        /// <summary>
        /// Calls the parameterless method of that name on a MonoBehaviour and returns its result;
        /// null when there is no such method or it threw.
        /// </summary>
        internal static object SendMessage(Component component, string message)
        {
            if (!(component is MonoBehaviour))
            {
                return null;
            }
            MethodInfo method = FindMessage(component.GetType(), message);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
            return null;
        }

        internal static void StartCoroutine(Coroutine coroutine)
        {
            m_Coroutines.Add(coroutine);
            Resume(coroutine);
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            MethodInfo method;
            if (m_Messages.TryGetValue((type, message), out method))
            {
                return method;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                method = t.GetMethod(message, flags, null, Type.EmptyTypes, null);
            }
            m_Messages[(type, message)] = method;
            return method;
        }

        private static void Advance(Coroutine coroutine)
        {
            if (coroutine.m_Done)
            {
                return;
            }
            if (coroutine.m_WaitFor != null)
            {
                if (!coroutine.m_WaitFor.m_Done)
                {
                    return;
                }
                coroutine.m_WaitFor = null;
            }
            if (Time.frameCount < coroutine.m_ResumeFrame || Time.realtimeSinceStartup < coroutine.m_ResumeTime)
            {
                return;
            }
            Resume(coroutine);
        }

        // Moves the innermost enumerator on until something makes the coroutine wait.
        private static void Resume(Coroutine coroutine)
        {
            while (!coroutine.m_Done)
            {
                IEnumerator top = coroutine.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    coroutine.Finish();
                    return;
                }
                if (coroutine.m_Done)
                {
                    return;
                }
                if (!more)
                {
                    coroutine.m_Stack.Pop();
                    if (coroutine.m_Stack.Count == 0)
                    {
                        coroutine.Finish();
                        ResumeWaiters(coroutine);
                        return;
                    }
                    continue;
                }

                object current = top.Current;
                coroutine.m_ResumeFrame = Time.frameCount + 1;
                coroutine.m_ResumeTime = 0;
                if (current is WaitForSeconds wait)
                {
                    coroutine.m_ResumeTime = Time.realtimeSinceStartup + wait.m_Seconds;
                    return;
                }
                if (current is Coroutine other)
                {
                    if (!other.m_Done)
                    {
                        coroutine.m_WaitFor = other;
                        return;
                    }
                    continue;
                }
                if (current is IEnumerator nested)
                {
                    coroutine.m_Stack.Push(nested);
                    continue;
                }
                return;
            }
        }

        // As in Unity, a coroutine waiting for another one goes on as soon as that one ends.
        private static void ResumeWaiters(Coroutine finished)
        {
            foreach (Coroutine coroutine in m_Coroutines.ToArray())
            {
                if (coroutine.m_WaitFor == finished)
                {
                    coroutine.m_WaitFor = null;
                    Resume(coroutine);
                }
            }
        }

        private static void ApplyDestroy()
        {
            while (m_PendingDestroy.Count > 0)
            {
                Object[] batch = m_PendingDestroy.ToArray();
                m_PendingDestroy.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                go.Collect(tree);
                List<bool> active = tree.ConvertAll(g => g.activeInHierarchy);
                for (int i = 0; i < tree.Count; i++)
                {
                    foreach (Component component in tree[i].m_Components.ToArray())
                    {
                        if (!(component is Transform))
                        {
                            DestroyComponent(component, active[i]);
                        }
                    }
                }
                go.transform.SetParent(null);
                foreach (GameObject g in tree)
                {
                    g.transform.m_Destroyed = true;
                    g.m_Destroyed = true;
                    m_Objects.Remove(g);
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying a Transform is not allowed; destroy its GameObject.");
            }
            else if (obj is Component component)
            {
                DestroyComponent(component, component.gameObject.activeInHierarchy);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyComponent(Component component, bool active)
        {
            if (component.m_Destroyed)
            {
                return;
            }
            if (component is MonoBehaviour behaviour)
            {
                if (active && behaviour.enabled)
                {
                    SendMessage(behaviour, "OnDisable");
                }
                SendMessage(behaviour, "OnDestroy");
                behaviour.StopAllCoroutines();
                m_Behaviours.Remove(behaviour);
                m_Starting.Remove(behaviour);
            }
            component.m_Destroyed = true;
            component.gameObject.m_Components.Remove(component);
        }
    }
}
