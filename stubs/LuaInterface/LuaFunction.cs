// Stand-in for tolua's LuaInterface.LuaFunction (and its LuaBaseRef base) on KeraLua: a Lua value
// held in the registry, called from C# with arguments marshalled by LuaState.Push.
using System;
using KeraLua;

namespace LuaInterface
{
    /// <summary>
    /// A reference to a Lua value. Dispose releases it; a reference outliving its state does nothing.
    /// </summary>
    public abstract class LuaBaseRef : IDisposable
    {
        internal LuaState m_State;
        internal int m_Ref;

        internal LuaBaseRef(LuaState state, int reference)
        {
            m_State = state;
            m_Ref = reference;
        }

        // Pushes the value on the main stack and returns that stack.
        internal Lua PushSelf()
        {
            Lua l = m_State.m_L;
            if (l == null || m_Ref == 0)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            l.RawGetInteger(LuaRegistry.Index, m_Ref);
            return l;
        }

        /// <summary>
        /// Two live references are equal when they hold the same Lua value (the same table or
        /// function passed to C# twice gives two references).
        /// </summary>
        public override bool Equals(object obj)
        {
            LuaBaseRef other = obj as LuaBaseRef;
            if (other == null || other.m_State != m_State || m_Ref == 0 || other.m_Ref == 0 || m_State.m_L == null)
            {
                return ReferenceEquals(this, obj);
            }
            Lua l = PushSelf();
            other.PushSelf();
            bool same = l.RawEqual(-1, -2);
            l.Pop(2);
            return same;
        }

        public override int GetHashCode()
        {
            if (m_Ref == 0 || m_State.m_L == null)
            {
                return 0;
            }
            Lua l = PushSelf();
            int hash = l.ToPointer(-1).GetHashCode();
            l.Pop(1);
            return hash;
        }

        public void Dispose()
        {
            if (m_Ref != 0 && m_State.m_L != null)
            {
                m_State.m_L.Unref(LuaRegistry.Index, m_Ref);
            }
            m_Ref = 0;
        }
    }

    /// <summary>
    /// Results are dropped. Lua errors are thrown as LuaException.
    /// </summary>
    public class LuaFunction : LuaBaseRef
    {
        internal LuaFunction(LuaState state, int reference)
            : base(state, reference)
        {
        }

        public void Call()
        {
            PushSelf();
            m_State.PCall(0, 0);
        }

        public void Call<T1>(T1 arg1)
        {
            Lua l = PushSelf();
            m_State.Push(l, arg1);
            m_State.PCall(1, 0);
        }

        public void Call<T1, T2>(T1 arg1, T2 arg2)
        {
            Lua l = PushSelf();
            m_State.Push(l, arg1);
            m_State.Push(l, arg2);
            m_State.PCall(2, 0);
        }

        public void Call<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3)
        {
            Lua l = PushSelf();
            m_State.Push(l, arg1);
            m_State.Push(l, arg2);
            m_State.Push(l, arg3);
            m_State.PCall(3, 0);
        }
    }
}
