// Stand-in for Unity's UnityEngine.Transform and RectTransform: only the hierarchy (parent,
// children, Find by path) and the RectTransform's size; nothing is laid out or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        private Transform m_Parent;

        internal List<Transform> m_Children = new List<Transform>();

        public Transform parent
        {
            get { return m_Parent; }
        }

        public void SetParent(Transform newParent)
        {
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = newParent;
            if (newParent != null)
            {
                newParent.m_Children.Add(this);
            }
        }

        /// <summary>
        /// Finds a child by name, or a descendant by a path of names such as "a/b". Inactive
        /// children are found too.
        /// </summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.m_Children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        // Puts this transform in the place of old: same parent slot, same children.
        internal void TakeOver(Transform old)
        {
            m_Parent = old.m_Parent;
            if (m_Parent != null)
            {
                m_Parent.m_Children[m_Parent.m_Children.IndexOf(old)] = this;
            }
            m_Children = old.m_Children;
            old.m_Children = new List<Transform>();
            foreach (Transform child in m_Children)
            {
                child.m_Parent = this;
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }
}
