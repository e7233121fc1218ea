/*
 * Exposes the PurchaseFailureReason enum to Lua. Each named member becomes a read-only variable
 * whose getter pushes that constant, and IntToEnum turns a Lua number into a value of the enum.
 * After the enum is closed, Register also installs CheckType and Push as the TypeTraits and
 * StackTraits hooks for this enum. Generic ToLua code that checks or pushes a
 * PurchaseFailureReason therefore goes through these two methods.
 */
using System;
using LuaInterface;

public class UnityEngine_Purchasing_PurchaseFailureReasonWrap
{
    public static void Register(LuaState L)
    {
        L.BeginEnum(typeof(UnityEngine.Purchasing.PurchaseFailureReason));
        L.RegVar("PurchasingUnavailable", get_PurchasingUnavailable, null);
        L.RegVar("ExistingPurchasePending", get_ExistingPurchasePending, null);
        L.RegVar("ProductUnavailable", get_ProductUnavailable, null);
        L.RegVar("SignatureInvalid", get_SignatureInvalid, null);
        L.RegVar("UserCancelled", get_UserCancelled, null);
        L.RegVar("PaymentDeclined", get_PaymentDeclined, null);
        L.RegVar("DuplicateTransaction", get_DuplicateTransaction, null);
        L.RegVar("Unknown", get_Unknown, null);
        L.RegFunction("IntToEnum", IntToEnum);
        L.EndEnum();
        // Both hooks are static fields per enum type, so running Register again only reassigns the
        // same two delegates.
        TypeTraits<UnityEngine.Purchasing.PurchaseFailureReason>.Check = CheckType;
        StackTraits<UnityEngine.Purchasing.PurchaseFailureReason>.Push = Push;
    }

    static void Push(IntPtr L, UnityEngine.Purchasing.PurchaseFailureReason arg)
    {
        ToLua.Push(L, arg);
    }

    /// <summary>
    /// Tests stack slot pos with TypeChecker.CheckEnumType against this enum's type and returns its
    /// result unchanged.
    /// </summary>
    static Boolean CheckType(IntPtr L, int pos)
    {
        return TypeChecker.CheckEnumType(typeof(UnityEngine.Purchasing.PurchaseFailureReason), L, pos);
    }

    /// <summary>
    /// Each member getter ignores the stack contents and pushes one constant, returning 1 as the
    /// result count.
    /// </summary>
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_PurchasingUnavailable(IntPtr L)
    {
        ToLua.Push(L, UnityEngine.Purchasing.PurchaseFailureReason.PurchasingUnavailable);
        return 1;
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_ExistingPurchasePending(IntPtr L)
    {
        ToLua.Push(L, UnityEngine.Purchasing.PurchaseFailureReason.ExistingPurchasePending);
        return 1;
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_ProductUnavailable(IntPtr L)
    {
        ToLua.Push(L, UnityEngine.Purchasing.PurchaseFailureReason.ProductUnavailable);
        return 1;
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_SignatureInvalid(IntPtr L)
    {
        ToLua.Push(L, UnityEngine.Purchasing.PurchaseFailureReason.SignatureInvalid);
        return 1;
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_UserCancelled(IntPtr L)
    {
        ToLua.Push(L, UnityEngine.Purchasing.PurchaseFailureReason.UserCancelled);
        return 1;
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_PaymentDeclined(IntPtr L)
    {
        ToLua.Push(L, UnityEngine.Purchasing.PurchaseFailureReason.PaymentDeclined);
        return 1;
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_DuplicateTransaction(IntPtr L)
    {
        ToLua.Push(L, UnityEngine.Purchasing.PurchaseFailureReason.DuplicateTransaction);
        return 1;
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_Unknown(IntPtr L)
    {
        ToLua.Push(L, UnityEngine.Purchasing.PurchaseFailureReason.Unknown);
        return 1;
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int IntToEnum(IntPtr L)
    {
        // lua_tonumber yields a double, and the int cast truncates toward zero, so 3.7 becomes 3.
        // Under the Lua API a value that is not a number yields 0.
        int arg0 = (int)LuaDLL.lua_tonumber(L, 1);
        // A C# enum cast accepts any int, so a number that matches no named member still yields a
        // PurchaseFailureReason holding that raw value.
        UnityEngine.Purchasing.PurchaseFailureReason o = (UnityEngine.Purchasing.PurchaseFailureReason)arg0;
        ToLua.Push(L, o);
        return 1;
    }
}
