// Stand-in for Unity's UnityEngine.Object: the base of everything the engine owns. A destroyed
// object compares equal to null and converts to false, as in Unity.
namespace UnityEngine
{
    public class Object
    {
        private string m_Name;

        internal bool m_Destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// Takes effect at the end of the current frame (Engine.Step).
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Engine.ScheduleDestroy(obj);
            }
        }

        /// <summary>
        /// There are no scenes to load, so every object already outlives them.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static implicit operator bool(Object obj)
        {
            return !IsNull(obj);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return this == other as Object;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        private static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.m_Destroyed;
        }
    }
}
