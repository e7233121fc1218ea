using System;
using System.Collections.Generic;

/// <summary>
/// The argument bag handed to Lua: named values of any type.
/// </summary>
public class DynamicDictionary : Dictionary<string, object>
{
    public void set(string key, object value)
    {
        this[key] = value;
    }

    public void ForEach(Action<string, object> action)
    {
        foreach (KeyValuePair<string, object> pair in this)
        {
            action(pair.Key, pair.Value);
        }
    }
}

/// <summary>
/// Rows handed to Lua, one DynamicDictionary a row.
/// </summary>
public class DynamicList : List<DynamicDictionary>
{
}
