// Stand-in for tolua's LuaBinder, LuaCoroutine and Debugger (LuaInterface) on KeraLua. The generated
// bindings are not in this code, so binding registers no C# type.
using UnityEngine;

namespace LuaInterface
{
    public static class LuaBinder
    {
        /// <summary>
        /// Binds nothing: there are no generated bindings. Safe on any thread.
        /// </summary>
        public static void Bind(LuaState L)
        {
        }
    }

    public static class LuaCoroutine
    {
        /// <summary>
        /// Marks the state's binding as finished (LuaClient then raises onInit). Safe on any thread:
        /// it does not touch the Lua state.
        /// </summary>
        public static void Register(LuaState L, MonoBehaviour behaviour)
        {
            L.m_IsRegistered = true;
        }
    }

    public static class Debugger
    {
        public static void Log(string format, params object[] args)
        {
            Debug.Log(string.Format(format, args));
        }
    }
}
