// Stand-in for the U3D threading library's Task: runs an action on a worker thread, at most
// defaultThreadPool.maxThreads at a time, and continues on the main thread through Dispatcher.
using System;
using System.Collections.Generic;
using U3D.Threading;

namespace U3D.Threading.Tasks
{
    public class Task
    {
        private static ThreadPool m_DefaultThreadPool = new ThreadPool();

        private readonly object m_Lock = new object();
        private Action m_Action;
        private volatile bool m_IsCompleted;
        private List<Action> m_Continuations = new List<Action>();

        private Task(Action action)
        {
            m_Action = action;
        }

        public static ThreadPool defaultThreadPool
        {
            get { return m_DefaultThreadPool; }
        }

        public static Task Run(Action action)
        {
            Task task = new Task(action);
            m_DefaultThreadPool.Queue(task);
            return task;
        }

        /// <summary>
        /// Runs action on the main thread once this task has finished. The returned task
        /// completes after action has run.
        /// </summary>
        public Task ContinueInMainThreadWith(Action<Task> action)
        {
            Task continuation = new Task(() => action(this));
            lock (m_Lock)
            {
                if (!m_IsCompleted)
                {
                    m_Continuations.Add(() => Dispatcher.InvokeAsync(continuation.Execute));
                    return continuation;
                }
            }
            Dispatcher.InvokeAsync(continuation.Execute);
            return continuation;
        }

        internal void Execute()
        {
            try
            {
                m_Action();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e);
            }
            Action[] continuations;
            lock (m_Lock)
            {
                m_IsCompleted = true;
                continuations = m_Continuations.ToArray();
                m_Continuations.Clear();
            }
            foreach (Action continuation in continuations)
            {
                continuation();
            }
        }
    }

    /// <summary>
    /// Queues tasks and runs them on at most maxThreads threads of the system pool.
    /// </summary>
    public class ThreadPool
    {
        private readonly object m_Lock = new object();
        private Queue<Task> m_Waiting = new Queue<Task>();
        private int m_Running;

        public int maxThreads { get; set; } = Environment.ProcessorCount * 2;

        internal void Queue(Task task)
        {
            lock (m_Lock)
            {
                m_Waiting.Enqueue(task);
                if (m_Running >= Math.Max(maxThreads, 1))
                {
                    return;
                }
                m_Running++;
            }
            System.Threading.ThreadPool.QueueUserWorkItem(_ => Work());
        }

        private void Work()
        {
            while (true)
            {
                Task task;
                lock (m_Lock)
                {
                    if (m_Waiting.Count == 0)
                    {
                        m_Running--;
                        return;
                    }
                    task = m_Waiting.Dequeue();
                }
                task.Execute();
            }
        }
    }
}
