// Stand-in for the cjson module tolua opens, on KeraLua: encode/decode done in C# with Newtonsoft.
// A table whose keys are exactly 1..n (n > 0) becomes a JSON array, any other table an object (keys
// as text). JSON null is decoded as cjson.null (a NULL light userdata), which encodes back to null.
using System;
using System.Globalization;
using System.IO;
using KeraLua;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LuaInterface
{
    internal static class LuaCJson
    {
        private const int MaxDepth = 1000;

        private static readonly KeraLua.LuaFunction s_Encode = Encode;
        private static readonly KeraLua.LuaFunction s_Decode = Decode;

        /// <summary>
        /// Puts the module in package.loaded.cjson.
        /// </summary>
        internal static void Open(LuaState state)
        {
            Lua l = state.m_L;
            // Only encode, decode and null are defined here, whereas lua-cjson also offers
            // configuration functions such as encode_sparse_array and encode_max_depth.
            if (l.LoadString(@"
                local encode, decode, null = ...
                local cjson = { null = null }
                function cjson.encode(value)
                    local ok, r = encode(value)
                    if not ok then error(r, 2) end
                    return r
                end
                function cjson.decode(text)
                    local ok, r = decode(text)
                    if not ok then error(r, 2) end
                    return r
                end
                package.loaded.cjson = cjson", "=cjson") != LuaStatus.OK)
            {
                throw new LuaException(l.ToString(-1, false));
            }
            l.PushCFunction(s_Encode);
            l.PushCFunction(s_Decode);
            l.PushLightUserData(IntPtr.Zero);
            state.PCall(3, 0);
        }

        // Both return ok, result-or-message: no exception may reach native code.
        private static int Encode(IntPtr p)
        {
            Lua l = Lua.FromIntPtr(p);
            try
            {
                string text = ToJson(l, 1, 0).ToString(Formatting.None);
                l.PushBoolean(true);
                l.PushString(text);
            }
            catch (Exception e)
            {
                l.SetTop(1);
                l.PushBoolean(false);
                l.PushString("cjson.encode: " + e.Message);
            }
            return 2;
        }

        private static int Decode(IntPtr p)
        {
            Lua l = Lua.FromIntPtr(p);
            try
            {
                var reader = new JsonTextReader(new StringReader(l.ToString(1, false) ?? string.Empty));
                reader.DateParseHandling = DateParseHandling.None;
                JToken token = JToken.ReadFrom(reader);
                l.PushBoolean(true);
                PushJson(l, token);
            }
            catch (Exception e)
            {
                l.SetTop(1);
                l.PushBoolean(false);
                l.PushString("cjson.decode: " + e.Message);
            }
            return 2;
        }

        private static JToken ToJson(Lua l, int index, int depth)
        {
            if (depth > MaxDepth || !l.CheckStack(3))
            {
                throw new InvalidOperationException("nesting too deep (a table that holds itself?)");
            }
            switch (l.Type(index))
            {
                case LuaType.Nil:
                    return JValue.CreateNull();
                case LuaType.Boolean:
                    return new JValue(l.ToBoolean(index));
                case LuaType.Number:
                    return l.IsInteger(index) ? new JValue(l.ToInteger(index)) : new JValue(l.ToNumber(index));
                case LuaType.String:
                    return new JValue(l.ToString(index, false));
                case LuaType.LightUserData when l.ToUserData(index) == IntPtr.Zero:
                    return JValue.CreateNull();
                case LuaType.Table:
                    return TableToJson(l, l.AbsIndex(index), depth);
                default:
                    throw new InvalidOperationException("cannot encode a " + l.TypeName(index));
            }
        }

        private static JToken TableToJson(Lua l, int index, int depth)
        {
            long length = l.RawLen(index);
            long count = 0;
            l.PushNil();
            while (l.Next(index))
            {
                count++;
                l.Pop(1);
            }
            // A table with a hole, such as {1, nil, 3}, fails this test and is encoded as an
            // object with text keys, whereas lua-cjson writes such a moderately sparse array as an
            // array with null in the hole.
            if (length > 0 && count == length)
            {
                var array = new JArray();
                for (long i = 1; i <= length; i++)
                {
                    l.RawGetInteger(index, i);
                    array.Add(ToJson(l, -1, depth + 1));
                    l.Pop(1);
                }
                return array;
            }
            var obj = new JObject();
            l.PushNil();
            while (l.Next(index))
            {
                string key;
                if (l.Type(-2) == LuaType.String)
                {
                    key = l.ToString(-2, false);
                }
                else if (l.Type(-2) == LuaType.Number)
                {
                    key = l.IsInteger(-2) ? l.ToInteger(-2).ToString() : l.ToNumber(-2).ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    throw new InvalidOperationException("cannot encode a " + l.TypeName(-2) + " key");
                }
                obj[key] = ToJson(l, -1, depth + 1);
                l.Pop(1);
            }
            return obj;
        }

        private static void PushJson(Lua l, JToken token)
        {
            if (!l.CheckStack(2))
            {
                throw new InvalidOperationException("nesting too deep");
            }
            switch (token.Type)
            {
                case JTokenType.Object:
                    l.NewTable();
                    foreach (var property in (JObject)token)
                    {
                        PushJson(l, property.Value);
                        l.SetField(-2, property.Key);
                    }
                    break;
                case JTokenType.Array:
                    l.NewTable();
                    var array = (JArray)token;
                    for (int i = 0; i < array.Count; i++)
                    {
                        PushJson(l, array[i]);
                        l.RawSetInteger(-2, i + 1);
                    }
                    break;
                case JTokenType.Integer:
                    object value = ((JValue)token).Value;
                    if (value is long n)
                    {
                        l.PushInteger(n);
                    }
                    else
                    {
                        l.PushNumber(Convert.ToDouble(value));
                    }
                    break;
                case JTokenType.Float:
                    l.PushNumber((double)token);
                    break;
                case JTokenType.Boolean:
                    l.PushBoolean((bool)token);
                    break;
                case JTokenType.Null:
                    l.PushLightUserData(IntPtr.Zero);
                    break;
                default:
                    l.PushString(token.ToString());
                    break;
            }
        }
    }
}
