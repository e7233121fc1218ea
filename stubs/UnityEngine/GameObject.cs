// Stand-in for Unity's UnityEngine.GameObject: a named, activatable bag of components with a
// Transform (or a RectTransform that took its place).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();

        private Transform m_Transform;
        private bool m_ActiveSelf = true;

        /// <summary>
        /// This is the only constructor here, whereas Unity's GameObject also has GameObject() and
        /// GameObject(name, params Type[] components).
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            m_Transform = (Transform)CreateComponent(typeof(Transform));
            Engine.Register(this);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                return m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy);
            }
        }

        /// <summary>
        /// Finds an active object by name. "/name" looks among root objects only; "a/b" walks
        /// down to the child b of an object a.
        /// </summary>
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            if (rooted)
            {
                name = name.Substring(1);
            }
            int slash = name.IndexOf('/');
            string first = slash < 0 ? name : name.Substring(0, slash);
            foreach (GameObject go in Engine.m_Objects)
            {
                if (go.name != first || !go.activeInHierarchy || (rooted && go.transform.parent != null))
                {
                    continue;
                }
                if (slash < 0)
                {
                    return go;
                }
                Transform child = go.transform.Find(name.Substring(slash + 1));
                if (child != null && child.gameObject.activeInHierarchy)
                {
                    return child.gameObject;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in m_Components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Awake runs now, then OnEnable if the object is active; Start waits for the next frame.
        /// A RectTransform replaces the object's Transform, keeping parent and children.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return ReplaceTransform(componentType);
            }
            Component component = CreateComponent(componentType);
            if (component is MonoBehaviour behaviour)
            {
                Engine.AddBehaviour(behaviour);
            }
            return component;
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            List<GameObject> tree = new List<GameObject>();
            Collect(tree);
            List<bool> before = tree.ConvertAll(go => go.activeInHierarchy);
            m_ActiveSelf = value;
            for (int i = 0; i < tree.Count; i++)
            {
                if (before[i] != tree[i].activeInHierarchy)
                {
                    tree[i].SendActivation(!before[i]);
                }
            }
        }

        // This object and all its descendants, parents first.
        internal void Collect(List<GameObject> tree)
        {
            tree.Add(this);
            foreach (Transform child in m_Transform.m_Children)
            {
                child.gameObject.Collect(tree);
            }
        }

        private void SendActivation(bool active)
        {
            foreach (Component component in m_Components.ToArray())
            {
                if (component is MonoBehaviour behaviour && behaviour.enabled && !behaviour.m_Destroyed)
                {
                    if (!active)
                    {
                        // Unity stops the coroutines of an object that goes inactive.
                        behaviour.StopAllCoroutines();
                    }
                    Engine.SendMessage(behaviour, active ? "OnEnable" : "OnDisable");
                }
            }
        }

        private Component CreateComponent(Type componentType)
        {
            GameObject previous = Component.m_Constructing;
            Component.m_Constructing = this;
            try
            {
                Component component = (Component)Activator.CreateInstance(componentType, true);
                component.m_GameObject = this;
                m_Components.Add(component);
                return component;
            }
            finally
            {
                Component.m_Constructing = previous;
            }
        }

        private Component ReplaceTransform(Type transformType)
        {
            if (transformType.IsInstanceOfType(m_Transform))
            {
                return m_Transform;
            }
            Transform old = m_Transform;
            m_Components.Remove(old);
            Transform replacement = (Transform)CreateComponent(transformType);
            replacement.TakeOver(old);
            m_Transform = replacement;
            old.m_Destroyed = true;
            return replacement;
        }
    }
}
