// Stand-in for the U3D threading library's main-thread Dispatcher: a queue of actions that any
// thread may fill and that the engine loop (Engine.Step) runs on the main thread.
using System;
using System.Collections.Concurrent;

namespace U3D.Threading
{
    public static class Dispatcher
    {
        private static ConcurrentQueue<Action> m_Queue = new ConcurrentQueue<Action>();

        /// <summary>
        /// Nothing to set up: the engine loop pumps the queue on the main thread.
        /// </summary>
        public static void Initialize()
        {
        }

        internal static void InvokeAsync(Action action)
        {
            m_Queue.Enqueue(action);
        }

        // Runs what was queued before this call; actions queued meanwhile wait for the next frame.
        internal static void Pump()
        {
            for (int count = m_Queue.Count; count > 0 && m_Queue.TryDequeue(out Action action); count--)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                }
            }
        }

        internal static void Clear()
        {
            m_Queue = new ConcurrentQueue<Action>();
        }
    }
}

// src imports this namespace, so it must exist, and a namespace exists only through a type.
// It must not define Debug (that would clash with UnityEngine.Debug).
namespace U3D.Diagnostics
{
    internal static class NamespaceAnchor
    {
    }
}
