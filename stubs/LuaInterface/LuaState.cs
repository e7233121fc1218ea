// Stand-in for tolua's LuaInterface.LuaState on KeraLua (native Lua 5.4): one Lua state, the
// require searcher that reads through LuaFileUtils.Instance, and the C# <-> Lua value marshalling.
//
// Values pushed to Lua: null -> nil, string, bool, integers, floats, LuaFunction/LuaTable (their own
// value), any other object -> a userdata handle. The same object always comes back as the same handle,
// and a handle read back in C# is the same object. A handle holding a delegate can be called from Lua.
// A handle reads from Lua: a dictionary by string key, a list by 1-based index (# its length), any
// other object its public fields and properties by name; what it lacks reads as nil. Nothing is written.
// Values read from Lua: nil -> null, bool, number -> double, string, table -> LuaTable, function ->
// LuaFunction, handle -> its object, anything else -> null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;

namespace LuaInterface
{
    /// <summary>
    /// Errors raised by Lua code. The message holds the Lua message followed by its traceback.
    /// </summary>
    public class LuaException : Exception
    {
        public LuaException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Opened at once by LuaState(), or in four steps by a subclass passing open=false and then
    /// calling OpenState, OpenStandardLibs, InitObjectHandles and InitSearcher in that order.
    /// Use it from the main thread only.
    /// </summary>
    public class LuaState : IDisposable
    {
        private const string HandleMeta = "LuaInterface.Handle";
        private const string HandleCache = "LuaInterface.HandleCache";

        internal Lua m_L;
        // Set by LuaCoroutine.Register, possibly from a worker thread; LuaClient raises onInit on it.
        internal volatile bool m_IsRegistered;

        private Dictionary<int, object> m_Objects = new Dictionary<int, object>();
        private Dictionary<object, int> m_Ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        private int m_NextId;

        // Kept in fields so the collector never frees a delegate native code still points at.
        private KeraLua.LuaFunction m_Traceback;
        private KeraLua.LuaFunction m_Log;
        private KeraLua.LuaFunction m_Read;
        private KeraLua.LuaFunction m_Invoke;
        private KeraLua.LuaFunction m_Index;
        private KeraLua.LuaFunction m_Length;
        private KeraLua.LuaFunction m_Gc;
        private KeraLua.LuaFunction m_ToString;

        public LuaState(bool open = true)
        {
            if (open)
            {
                OpenState();
                OpenStandardLibs();
                InitObjectHandles();
                InitSearcher();
            }
        }

        /// <summary>
        /// Step 1: creates the native state (strings as UTF-8), with no library open yet.
        /// </summary>
        protected void OpenState()
        {
            m_L = new Lua(false);
            m_L.Encoding = Encoding.UTF8;
            m_Traceback = Traceback;
        }

        /// <summary>
        /// Step 2: opens the standard libraries; print goes to Debug.Log.
        /// </summary>
        protected void OpenStandardLibs()
        {
            m_L.OpenLibs();
            m_Log = Log;
            RunPrelude(@"
                local log = ...
                print = function(...)
                    local n = select('#', ...)
                    local t = { ... }
                    for i = 1, n do t[i] = tostring(t[i]) end
                    log(table.concat(t, '\t', 1, n))
                end", 0, m_Log);
        }

        /// <summary>
        /// Step 3: the metatable and the weak cache behind the userdata handles of C# objects.
        /// </summary>
        protected void InitObjectHandles()
        {
            m_Invoke = Invoke;
            m_Index = Index;
            m_Length = Length;
            m_Gc = CollectHandle;
            m_ToString = HandleToString;
            m_L.NewMetaTable(HandleMeta);
            m_L.PushCFunction(m_Gc);
            m_L.SetField(-2, "__gc");
            m_L.PushCFunction(m_ToString);
            m_L.SetField(-2, "__tostring");
            foreach (var (name, function) in new[] { ("__call", m_Invoke), ("__index", m_Index), ("__len", m_Length) })
            {
                RunPrelude(@"
                    local f = ...
                    return function(...)
                        local ok, r = f(...)
                        if not ok then error(r, 2) end
                        return r
                    end", 1, function);
                m_L.SetField(-2, name);
            }
            m_L.Pop(1);
            m_L.NewTable();
            m_L.NewTable();
            m_L.PushString("v");
            m_L.SetField(-2, "__mode");
            m_L.SetMetaTable(-2);
            m_L.SetField((int)LuaRegistry.Index, HandleCache);
        }

        /// <summary>
        /// Step 4: require finds "a.b" as "a/b.lua" through LuaFileUtils.Instance, before the
        /// standard file searchers.
        /// </summary>
        protected void InitSearcher()
        {
            m_Read = Read;
            RunPrelude(@"
                local read = ...
                table.insert(package.searchers, 2, function(name)
                    local file = name:gsub('%.', '/') .. '.lua'
                    local code = read(file)
                    if not code then return 'no file ' .. file .. ' through LuaFileUtils' end
                    return assert(load(code, '@' .. file)), file
                end)", 0, m_Read);
        }

        public void LuaSetTop(int newTop)
        {
            m_L.SetTop(newTop);
        }

        /// <summary>
        /// Checks that every opening step has run.
        /// </summary>
        public void Start()
        {
            m_L.GetField(LuaRegistry.Index, HandleMeta);
            bool ready = m_L.Type(-1) == LuaType.Table && m_Read != null;
            m_L.Pop(1);
            if (!ready)
            {
                throw new LuaException("LuaState.Start: the state is not fully opened");
            }
        }

        /// <summary>
        /// Runs a full collection and returns the memory Lua still uses, in KB.
        /// </summary>
        public int Collect()
        {
            m_L.GarbageCollector(LuaGC.Collect, 0);
            return m_L.GarbageCollector(LuaGC.Count, 0);
        }

        public void DoString(string chunk)
        {
            Check(m_L.LoadString(chunk, "LuaState.DoString"));
            PCall(0, 0);
        }

        /// <summary>
        /// Runs a file read through LuaFileUtils.Instance.ReadFile.
        /// </summary>
        public void DoFile(string fileName)
        {
            byte[] code = LuaFileUtils.Instance.ReadFile(fileName);
            if (code == null)
            {
                throw new LuaException("LuaState.DoFile: cannot find " + fileName);
            }
            Check(m_L.LoadBuffer(code, "@" + fileName));
            PCall(0, 0);
        }

        /// <summary>
        /// The global function of that name, or null. Dispose it when done.
        /// </summary>
        public LuaFunction GetFunction(string name)
        {
            return GetGlobal(name, LuaType.Function) as LuaFunction;
        }

        /// <summary>
        /// The global table of that name, or null. Dispose it when done.
        /// </summary>
        public LuaTable GetTable(string name)
        {
            return GetGlobal(name, LuaType.Table) as LuaTable;
        }

        public void Dispose()
        {
            if (m_L != null)
            {
                m_L.Close();
                m_L = null;
                m_Objects.Clear();
                m_Ids.Clear();
            }
        }

        private object GetGlobal(string name, LuaType type)
        {
            m_L.GetGlobal(name);
            object value = m_L.Type(-1) == type ? ToObject(m_L, -1) : null;
            m_L.Pop(1);
            return value;
        }

        /// <summary>
        /// Calls the function lying below its nargs arguments on the stack, with a traceback for
        /// errors. The results stay on the stack.
        /// </summary>
        internal void PCall(int nargs, int nresults)
        {
            int errIndex = m_L.GetTop() - nargs;
            m_L.PushCFunction(m_Traceback);
            m_L.Insert(errIndex);
            LuaStatus status = m_L.PCall(nargs, nresults, errIndex);
            if (status != LuaStatus.OK)
            {
                string message = m_L.ToString(-1, false);
                m_L.SetTop(errIndex - 1);
                throw new LuaException(message);
            }
            m_L.Remove(errIndex);
        }

        private void Check(LuaStatus status)
        {
            if (status != LuaStatus.OK)
            {
                string message = m_L.ToString(-1, false);
                m_L.Pop(1);
                throw new LuaException(message);
            }
        }

        // Runs a chunk of set-up code given C# functions; its results stay on the stack.
        private void RunPrelude(string code, int nresults, params KeraLua.LuaFunction[] functions)
        {
            Check(m_L.LoadString(code, "=LuaState"));
            foreach (var function in functions)
            {
                m_L.PushCFunction(function);
            }
            PCall(functions.Length, nresults);
        }

        internal void Push(Lua l, object value)
        {
            switch (value)
            {
                case null:
                    l.PushNil();
                    break;
                case string s:
                    l.PushString(s);
                    break;
                case bool b:
                    l.PushBoolean(b);
                    break;
                case int or long or short or byte or sbyte or ushort or uint:
                    l.PushInteger(Convert.ToInt64(value));
                    break;
                case float or double or decimal or ulong:
                    l.PushNumber(Convert.ToDouble(value));
                    break;
                case LuaBaseRef r:
                    l.RawGetInteger(LuaRegistry.Index, r.m_Ref);
                    break;
                default:
                    PushHandle(l, value);
                    break;
            }
        }

        private void PushHandle(Lua l, object value)
        {
            int id;
            l.GetField(LuaRegistry.Index, HandleCache);
            if (m_Ids.TryGetValue(value, out id))
            {
                if (l.RawGetInteger(-1, id) != LuaType.Nil)
                {
                    l.Remove(-2);
                    return;
                }
                l.Pop(1);
            }
            id = ++m_NextId;
            Marshal.WriteInt32(l.NewUserData(sizeof(int)), id);
            l.SetMetaTable(HandleMeta);
            l.PushCopy(-1);
            l.RawSetInteger(-3, id);
            l.Remove(-2);
            m_Objects[id] = value;
            m_Ids[value] = id;
        }

        internal object ToObject(Lua l, int index)
        {
            switch (l.Type(index))
            {
                case LuaType.Boolean:
                    return l.ToBoolean(index);
                case LuaType.Number:
                    return l.ToNumber(index);
                case LuaType.String:
                    return l.ToString(index, false);
                case LuaType.Table:
                    l.PushCopy(index);
                    return new LuaTable(this, l.Ref(LuaRegistry.Index));
                case LuaType.Function:
                    l.PushCopy(index);
                    return new LuaFunction(this, l.Ref(LuaRegistry.Index));
                case LuaType.UserData:
                    IntPtr block = l.TestUserData(index, HandleMeta);
                    object value;
                    if (block != IntPtr.Zero && m_Objects.TryGetValue(Marshal.ReadInt32(block), out value))
                    {
                        return value;
                    }
                    return null;
                default:
                    return null;
            }
        }

        // C# functions called from Lua: none may let an exception reach native code.
        private int Traceback(IntPtr p)
        {
            Lua l = Lua.FromIntPtr(p);
            string message = l.ToString(1, false) ?? "(error object is a " + l.TypeName(1) + " value)";
            l.Traceback(l, message, 1);
            return 1;
        }

        private int Log(IntPtr p)
        {
            UnityEngine.Debug.Log(Lua.FromIntPtr(p).ToString(1, false));
            return 0;
        }

        private int Read(IntPtr p)
        {
            Lua l = Lua.FromIntPtr(p);
            byte[] code = null;
            try
            {
                code = LuaFileUtils.Instance?.ReadFile(l.ToString(1, false));
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("[LuaState] " + e.Message);
            }
            if (code == null)
            {
                l.PushNil();
            }
            else
            {
                l.PushBuffer(code);
            }
            return 1;
        }

        // The metamethods below return ok, result-or-message; their Lua wrappers raise the message.
        private int Guarded(IntPtr p, Func<Lua, object> body)
        {
            Lua l = Lua.FromIntPtr(p);
            try
            {
                object result = body(l);
                l.PushBoolean(true);
                Push(l, result);
            }
            catch (Exception e)
            {
                l.PushBoolean(false);
                l.PushString((e.InnerException ?? e).Message);
            }
            return 2;
        }

        // Called as __call(handle, args...).
        private int Invoke(IntPtr p)
        {
            return Guarded(p, l =>
            {
                Delegate d = ToObject(l, 1) as Delegate;
                if (d == null)
                {
                    throw new InvalidOperationException("attempt to call a C# object that is not a delegate");
                }
                var parameters = d.GetType().GetMethod("Invoke").GetParameters();
                object[] args = new object[parameters.Length];
                for (int i = 0; i < args.Length; i++)
                {
                    object arg = ToObject(l, i + 2);
                    Type type = parameters[i].ParameterType;
                    args[i] = arg == null || type.IsInstanceOfType(arg) ? arg : Convert.ChangeType(arg, type);
                }
                return d.DynamicInvoke(args);
            });
        }

        // Called as __index(handle, key).
        private int Index(IntPtr p)
        {
            return Guarded(p, l =>
            {
                object target = ToObject(l, 1);
                object key = ToObject(l, 2);
                if (target is IDictionary dictionary)
                {
                    return key is string && dictionary.Contains(key) ? dictionary[key] : null;
                }
                if (target is IList list)
                {
                    return key is double n && n == Math.Floor(n) && n >= 1 && n <= list.Count ? list[(int)n - 1] : null;
                }
                string name = key as string;
                var field = name == null ? null : target.GetType().GetField(name);
                var property = name == null || field != null ? null : target.GetType().GetProperty(name);
                return field != null ? field.GetValue(target) : property?.GetIndexParameters().Length == 0 ? property.GetValue(target) : null;
            });
        }

        // Called as __len(handle).
        private int Length(IntPtr p)
        {
            return Guarded(p, l =>
            {
                ICollection collection = ToObject(l, 1) as ICollection;
                if (collection == null)
                {
                    throw new InvalidOperationException("attempt to get length of a C# object that is not a collection");
                }
                return collection.Count;
            });
        }

        private int CollectHandle(IntPtr p)
        {
            int id = Marshal.ReadInt32(Lua.FromIntPtr(p).ToUserData(1));
            object value;
            int current;
            if (m_Objects.Remove(id, out value) && m_Ids.TryGetValue(value, out current) && current == id)
            {
                m_Ids.Remove(value);
            }
            return 0;
        }

        private int HandleToString(IntPtr p)
        {
            Lua l = Lua.FromIntPtr(p);
            object value;
            string text;
            m_Objects.TryGetValue(Marshal.ReadInt32(l.ToUserData(1)), out value);
            try
            {
                text = value == null ? "null" : value.ToString();
            }
            catch (Exception e)
            {
                text = e.Message;
            }
            l.PushString(text);
            return 1;
        }
    }
}
