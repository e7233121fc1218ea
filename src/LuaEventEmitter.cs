using System.Collections.Generic;
using LuaInterface;

/// <summary>
/// What a Lua-facing event source offers to scripts.
/// </summary>
public interface ILuaEventEmitter
{
    void AddListener(string key, LuaFunction luaFunc, LuaTable luaTable);

    void RemoveListener(string key, LuaFunction luaFunc, LuaTable luaTable);

    void RemoveAllListeners(LuaTable luaTable);

    void Clear();

    void Notify(string key, DynamicDictionary args);
}

/// <summary>
/// A Lua listener: the function is called as luaFunc(luaTable, key, args).
/// </summary>
public class LuaListenerItem
{
    public string key;
    public LuaFunction luaFunc;
    public LuaTable luaTable;

    public bool Matches(string key, LuaFunction luaFunc, LuaTable luaTable)
    {
        return this.key == key && Equals(this.luaFunc, luaFunc) && Equals(this.luaTable, luaTable);
    }
}

/// <summary>
/// Lua listeners by key. A listener is the triple key, function and table; adding the same
/// triple twice keeps one.
/// </summary>
public class LuaEventEmitter<T> where T : LuaListenerItem, new()
{
    private List<T> m_Listeners = new List<T>();

    public void AddListener(string key, LuaFunction luaFunc, LuaTable luaTable)
    {
        if (m_Listeners.Exists(item => item.Matches(key, luaFunc, luaTable)))
        {
            return;
        }
        T listener = new T();
        listener.key = key;
        listener.luaFunc = luaFunc;
        listener.luaTable = luaTable;
        m_Listeners.Add(listener);
    }

    public void RemoveListener(string key, LuaFunction luaFunc, LuaTable luaTable)
    {
        m_Listeners.RemoveAll(item => item.Matches(key, luaFunc, luaTable));
    }

    public void RemoveAllListeners(LuaTable luaTable)
    {
        m_Listeners.RemoveAll(item => Equals(item.luaTable, luaTable));
    }

    public void Clear()
    {
        m_Listeners.Clear();
    }

    /// <summary>
    /// Calls the listeners of key in the order they were added. A listener may add or remove
    /// listeners while it runs.
    /// </summary>
    public void Notify(string key, DynamicDictionary args)
    {
        foreach (T listener in m_Listeners.ToArray())
        {
            if (listener.key == key)
            {
                listener.luaFunc.Call(listener.luaTable, key, args);
            }
        }
    }
}
