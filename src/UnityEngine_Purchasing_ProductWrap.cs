/*
 * Exposes UnityEngine.Purchasing.Product to Lua using the same callback shape as the
 * ProductDefinition binding. It registers no New entry, so this binding gives Lua no way to
 * construct a Product. Register binds Equals, GetHashCode, a tostring hook and six properties, all
 * read-only because their setters are null. Each callback reads argument 1, calls the C# member,
 * pushes one value and returns 1. Exceptions in every callback are caught and passed to
 * LuaDLL.toluaL_exception.
 */
using System;
using LuaInterface;

public class UnityEngine_Purchasing_ProductWrap
{
    public static void Register(LuaState L)
    {
        L.BeginClass(typeof(UnityEngine.Purchasing.Product), typeof(System.Object));
        L.RegFunction("Equals", Equals);
        L.RegFunction("GetHashCode", GetHashCode);
        L.RegFunction("__tostring", ToLua.op_ToString);
        // definition hands Lua a ProductDefinition object, so the id, type and payout fields are
        // read through that object, not through Product itself.
        L.RegVar("definition", get_definition, null);
        L.RegVar("metadata", get_metadata, null);
        L.RegVar("availableToPurchase", get_availableToPurchase, null);
        L.RegVar("transactionID", get_transactionID, null);
        L.RegVar("hasReceipt", get_hasReceipt, null);
        L.RegVar("receipt", get_receipt, null);
        L.EndClass();
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int Equals(IntPtr L)
    {
        try
        {
            // Exactly two arguments: argument 1 must be a Product and argument 2 may be any value.
            ToLua.CheckArgsCount(L, 2);
            UnityEngine.Purchasing.Product obj = (UnityEngine.Purchasing.Product)ToLua.CheckObject<UnityEngine.Purchasing.Product>(L, 1);
            System.Object arg0 = ToLua.ToVarObject(L, 2);
            // A nil first argument compares equal only to nil, so (nil, nil) gives true and the
            // method call on a null obj is skipped.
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
            // Any count other than one fails CheckArgsCount and is reported through the catch.
            ToLua.CheckArgsCount(L, 1);
            UnityEngine.Purchasing.Product obj = (UnityEngine.Purchasing.Product)ToLua.CheckObject<UnityEngine.Purchasing.Product>(L, 1);
            System.Int32 o = obj.GetHashCode();
            LuaDLL.lua_pushinteger(L, o);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_definition(IntPtr L)
    {
        // o sits outside the try so the catch can report it. A nil argument 1 becomes a null
        // Product, and reading definition then throws, so the nil-index message is reported.
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            UnityEngine.Purchasing.Product obj = (UnityEngine.Purchasing.Product)o;
            UnityEngine.Purchasing.ProductDefinition ret = obj.definition;
            ToLua.PushObject(L, ret);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o, "attempt to index definition on a nil value");
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_metadata(IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            UnityEngine.Purchasing.Product obj = (UnityEngine.Purchasing.Product)o;
            UnityEngine.Purchasing.ProductMetadata ret = obj.metadata;
            // metadata is pushed as an object, and its members are reached in Lua through whatever
            // binding ProductMetadata has.
            ToLua.PushObject(L, ret);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o, "attempt to index metadata on a nil value");
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_availableToPurchase(IntPtr L)
    {
        object o = null;

        try
        {
            // Same getter pattern as get_definition; the remaining getters differ only in the
            // member read and the push call.
            o = ToLua.ToObject(L, 1);
            UnityEngine.Purchasing.Product obj = (UnityEngine.Purchasing.Product)o;
            System.Boolean ret = obj.availableToPurchase;
            LuaDLL.lua_pushboolean(L, ret);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o, "attempt to index availableToPurchase on a nil value");
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_transactionID(IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            UnityEngine.Purchasing.Product obj = (UnityEngine.Purchasing.Product)o;
            System.String ret = obj.transactionID;
            // String properties use lua_pushstring, while boolean ones use lua_pushboolean.
            LuaDLL.lua_pushstring(L, ret);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o, "attempt to index transactionID on a nil value");
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_hasReceipt(IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            UnityEngine.Purchasing.Product obj = (UnityEngine.Purchasing.Product)o;
            // hasReceipt and receipt are read independently here, and this callback does not check
            // one against the other.
            System.Boolean ret = obj.hasReceipt;
            LuaDLL.lua_pushboolean(L, ret);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o, "attempt to index hasReceipt on a nil value");
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_receipt(IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            UnityEngine.Purchasing.Product obj = (UnityEngine.Purchasing.Product)o;
            System.String ret = obj.receipt;
            LuaDLL.lua_pushstring(L, ret);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o, "attempt to index receipt on a nil value");
        }
    }
}
