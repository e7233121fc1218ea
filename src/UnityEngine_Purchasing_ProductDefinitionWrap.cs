/*
 * Exposes UnityEngine.Purchasing.ProductDefinition to Lua through ToLua. Register binds a New
 * constructor, Equals, GetHashCode, a tostring hook and six read-only properties, each to a static
 * callback below. Every callback takes the raw Lua state pointer and reads its arguments from the
 * Lua stack. It then calls the matching C# member, pushes one result and returns 1, the number of
 * results under the Lua C-function convention. Exceptions raised inside a callback are caught and
 * handed to LuaDLL.toluaL_exception instead of escaping into native code. Lua sees these names
 * only once Register has run, since all registrations sit between BeginClass and EndClass.
 */
using System;
using LuaInterface;

public class UnityEngine_Purchasing_ProductDefinitionWrap
{
    public static void Register(LuaState L)
    {
        // The base type given is System.Object, and every RegFunction and RegVar call until
        // EndClass adds a member to this class.
        L.BeginClass(typeof(UnityEngine.Purchasing.ProductDefinition), typeof(System.Object));
        L.RegFunction("Equals", Equals);
        L.RegFunction("GetHashCode", GetHashCode);
        L.RegFunction("New", _CreateUnityEngine_Purchasing_ProductDefinition);
        L.RegFunction("__tostring", ToLua.op_ToString);
        // Each property is registered with a getter and a null setter, so Lua can read these
        // values but this binding gives it no way to assign them.
        L.RegVar("id", get_id, null);
        L.RegVar("storeSpecificId", get_storeSpecificId, null);
        L.RegVar("type", get_type, null);
        L.RegVar("enabled", get_enabled, null);
        L.RegVar("payouts", get_payouts, null);
        L.RegVar("payout", get_payout, null);
        L.EndClass();
    }

    /// <summary>
    /// Lua-side New chooses a ProductDefinition constructor from the argument count, 2 to 5, and
    /// for 5 also from the type of the fifth argument. With 2 arguments it takes a string and a
    /// ProductType. With 3 a second string comes before the ProductType, with 4 a boolean follows
    /// it, and with 5 a payout value follows that.
    /// </summary>
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int _CreateUnityEngine_Purchasing_ProductDefinition(IntPtr L)
    {
        try
        {
            // At entry a callback's stack holds only its own arguments, so lua_gettop gives how
            // many were passed; New("a", t) gives 2 and takes the first branch.
            int count = LuaDLL.lua_gettop(L);

            if (count == 2)
            {
                System.String arg0 = ToLua.CheckString(L, 1);
                // The CheckObject overload used here verifies the slot against the ProductType
                // type but returns object, hence the cast back to the enum.
                UnityEngine.Purchasing.ProductType arg1 = (UnityEngine.Purchasing.ProductType)ToLua.CheckObject(L, 2, typeof(UnityEngine.Purchasing.ProductType));
                UnityEngine.Purchasing.ProductDefinition obj = new UnityEngine.Purchasing.ProductDefinition(arg0, arg1);
                ToLua.PushObject(L, obj);
                return 1;
            }
            else if (count == 3)
            {
                System.String arg0 = ToLua.CheckString(L, 1);
                System.String arg1 = ToLua.CheckString(L, 2);
                UnityEngine.Purchasing.ProductType arg2 = (UnityEngine.Purchasing.ProductType)ToLua.CheckObject(L, 3, typeof(UnityEngine.Purchasing.ProductType));
                UnityEngine.Purchasing.ProductDefinition obj = new UnityEngine.Purchasing.ProductDefinition(arg0, arg1, arg2);
                ToLua.PushObject(L, obj);
                return 1;
            }
            else if (count == 4)
            {
                System.String arg0 = ToLua.CheckString(L, 1);
                System.String arg1 = ToLua.CheckString(L, 2);
                UnityEngine.Purchasing.ProductType arg2 = (UnityEngine.Purchasing.ProductType)ToLua.CheckObject(L, 3, typeof(UnityEngine.Purchasing.ProductType));
                // luaL_checkboolean requires slot 4 to be a boolean and raises an error for other
                // values, which ends the call before the constructor runs.
                System.Boolean arg3 = LuaDLL.luaL_checkboolean(L, 4);
                UnityEngine.Purchasing.ProductDefinition obj = new UnityEngine.Purchasing.ProductDefinition(arg0, arg1, arg2, arg3);
                ToLua.PushObject(L, obj);
                return 1;
            }
            else if (count == 5 && TypeChecker.CheckTypes<System.Collections.Generic.IEnumerable<UnityEngine.Purchasing.PayoutDefinition>>(L, 5))
            {
                // Reached only when slot 5 passed the IEnumerable<PayoutDefinition> check, which
                // is tried before the single PayoutDefinition check, so a value passing both picks
                // this overload.
                System.String arg0 = ToLua.CheckString(L, 1);
                System.String arg1 = ToLua.CheckString(L, 2);
                UnityEngine.Purchasing.ProductType arg2 = (UnityEngine.Purchasing.ProductType)ToLua.CheckObject(L, 3, typeof(UnityEngine.Purchasing.ProductType));
                System.Boolean arg3 = LuaDLL.luaL_checkboolean(L, 4);
                // A plain ToObject is enough here because the branch condition has already checked
                // the type of slot 5.
                System.Collections.Generic.IEnumerable<UnityEngine.Purchasing.PayoutDefinition> arg4 = (System.Collections.Generic.IEnumerable<UnityEngine.Purchasing.PayoutDefinition>)ToLua.ToObject(L, 5);
                UnityEngine.Purchasing.ProductDefinition obj = new UnityEngine.Purchasing.ProductDefinition(arg0, arg1, arg2, arg3, arg4);
                ToLua.PushObject(L, obj);
                return 1;
            }
            else if (count == 5 && TypeChecker.CheckTypes<UnityEngine.Purchasing.PayoutDefinition>(L, 5))
            {
                // Single-payout overload, reached only when slot 5 failed the enumerable check but
                // passed the PayoutDefinition one.
                System.String arg0 = ToLua.CheckString(L, 1);
                System.String arg1 = ToLua.CheckString(L, 2);
                UnityEngine.Purchasing.ProductType arg2 = (UnityEngine.Purchasing.ProductType)ToLua.CheckObject(L, 3, typeof(UnityEngine.Purchasing.ProductType));
                System.Boolean arg3 = LuaDLL.luaL_checkboolean(L, 4);
                UnityEngine.Purchasing.PayoutDefinition arg4 = (UnityEngine.Purchasing.PayoutDefinition)ToLua.ToObject(L, 5);
                UnityEngine.Purchasing.ProductDefinition obj = new UnityEngine.Purchasing.ProductDefinition(arg0, arg1, arg2, arg3, arg4);
                ToLua.PushObject(L, obj);
                return 1;
            }
            else
            {
                // Any other count, such as 1 or 6, or a fifth argument of neither payout type,
                // lands here and raises a Lua error naming New.
                return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: UnityEngine.Purchasing.ProductDefinition.New");
            }
        }
        catch (Exception e)
        {
            // Failed argument checks and exceptions from the constructor end up here, and the
            // callback returns whatever toluaL_exception returns.
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    /// <summary>
    /// Argument 1 must be a ProductDefinition, while argument 2 may be any Lua value and is
    /// converted by ToVarObject before comparison.
    /// </summary>
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int Equals(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 2);
            UnityEngine.Purchasing.ProductDefinition obj = (UnityEngine.Purchasing.ProductDefinition)ToLua.CheckObject<UnityEngine.Purchasing.ProductDefinition>(L, 1);
            System.Object arg0 = ToLua.ToVarObject(L, 2);
            // When argument 1 is nil the result is true only if argument 2 is nil as well, so
            // (nil, nil) gives true and (nil, x) gives false without calling a method on null.
            var ret = obj != null ? obj.Equals(arg0) : arg0 == null;
            LuaDLL.lua_pushboolean(L, ret);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int GetHashCode(IntPtr L)
    {
        try
        {
            // Exactly one argument is accepted; any other count makes CheckArgsCount fail, and the
            // catch reports it.
            ToLua.CheckArgsCount(L, 1);
            UnityEngine.Purchasing.ProductDefinition obj = (UnityEngine.Purchasing.ProductDefinition)ToLua.CheckObject<UnityEngine.Purchasing.ProductDefinition>(L, 1);
            // If argument 1 was nil, obj is null and this call throws, which the catch below
            // reports.
            System.Int32 o = obj.GetHashCode();
            LuaDLL.lua_pushinteger(L, o);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    /// <summary>
    /// Same shape as every getter in this file: o is declared outside the try so the catch can pass
    /// the raw object with a nil-index message. With nil as argument 1, o is null and the cast
    /// still succeeds, so reading id throws and that message is produced.
    /// </summary>
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_id(IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            UnityEngine.Purchasing.ProductDefinition obj = (UnityEngine.Purchasing.ProductDefinition)o;
            System.String ret = obj.id;
            // lua_pushstring receives the C# string as it is; no conversion happens in this
            // callback.
            LuaDLL.lua_pushstring(L, ret);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o, "attempt to index id on a nil value");
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_storeSpecificId(IntPtr L)
    {
        object o = null;

        try
        {
            // Same pattern as get_id, reading storeSpecificId instead.
            o = ToLua.ToObject(L, 1);
            UnityEngine.Purchasing.ProductDefinition obj = (UnityEngine.Purchasing.ProductDefinition)o;
            System.String ret = obj.storeSpecificId;
            LuaDLL.lua_pushstring(L, ret);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o, "attempt to index storeSpecificId on a nil value");
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_type(IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            UnityEngine.Purchasing.ProductDefinition obj = (UnityEngine.Purchasing.ProductDefinition)o;
            UnityEngine.Purchasing.ProductType ret = obj.type;
            // ProductType is an enum, so it goes through ToLua.Push rather than PushObject.
            ToLua.Push(L, ret);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o, "attempt to index type on a nil value");
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_enabled(IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            UnityEngine.Purchasing.ProductDefinition obj = (UnityEngine.Purchasing.ProductDefinition)o;
            System.Boolean ret = obj.enabled;
            // The C# bool maps directly to a Lua boolean.
            LuaDLL.lua_pushboolean(L, ret);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o, "attempt to index enabled on a nil value");
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_payouts(IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            UnityEngine.Purchasing.ProductDefinition obj = (UnityEngine.Purchasing.ProductDefinition)o;
            System.Collections.Generic.IEnumerable<UnityEngine.Purchasing.PayoutDefinition> ret = obj.payouts;
            // The sequence is pushed with PushObject as a single object and is not walked element
            // by element here.
            ToLua.PushObject(L, ret);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o, "attempt to index payouts on a nil value");
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_payout(IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            UnityEngine.Purchasing.ProductDefinition obj = (UnityEngine.Purchasing.ProductDefinition)o;
            UnityEngine.Purchasing.PayoutDefinition ret = obj.payout;
            // A single PayoutDefinition is pushed with PushObject, the same way the payouts
            // sequence is pushed.
            ToLua.PushObject(L, ret);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o, "attempt to index payout on a nil value");
        }
    }
}
