// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour. Messages (Awake, Start,
// Update, OnEnable, OnDisable, OnDestroy) are sent by Engine to MonoBehaviours only.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        // Set by GameObject while it constructs a component, so the component knows its object
        // even inside its own constructor.
        [ThreadStatic]
        internal static GameObject m_Constructing;

        internal GameObject m_GameObject;

        public Component()
        {
            m_GameObject = m_Constructing;
        }

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject.transform; }
        }

        public override string name
        {
            get { return m_GameObject.name; }
            set { m_GameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (m_GameObject.activeInHierarchy && !m_Destroyed)
                {
                    Engine.SendMessage(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;

        internal List<Coroutine> m_Coroutines = new List<Coroutine>();

        /// <summary>
        /// Runs the routine up to its first yield now; Engine.Step resumes it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            m_Coroutines.Add(coroutine);
            Engine.StartCoroutine(coroutine);
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in m_Coroutines.ToArray())
            {
                coroutine.Finish();
            }
        }
    }
}
