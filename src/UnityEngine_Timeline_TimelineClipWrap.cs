/*
 * Exposes Unity Timeline's TimelineClip to Lua through ToLua. Register builds a Lua class whose
 * methods and fields call the static callbacks in this file. Each callback receives the Lua state
 * as L, with the clip at stack index 1 and any argument at index 2. It calls the matching
 * TimelineClip member, pushes at most one result and returns how many values it pushed. Instance
 * methods validate argument count and types first, while field accessors fetch the clip without a
 * type check. Every callback catches exceptions and returns LuaDLL.toluaL_exception's result
 * instead of letting them escape.
 */
using System;
using LuaInterface;
using UnityEngine;
using UnityEngine.Timeline;
using System.Collections.Generic;

/// <summary>
/// Holds no state: every member is static, and the callbacks are reachable from Lua only after
/// Register has been run on a LuaState, because nothing else here references them.
/// </summary>
public class UnityEngine_Timeline_TimelineClipWrap
{
	/// <summary>
	/// The MonoPInvokeCallback attribute marks the method as a callback that native Lua code calls
	/// through a LuaCSFunction delegate, which ahead-of-time compiled platforms require of such
	/// callbacks. EvaluateMixOut reads a time from Lua, asks the clip for its mix-out value at that
	/// time and pushes that value back as a Lua number.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EvaluateMixOut(IntPtr L)
	{
		try
		{
			// Exactly two stack values are required: the clip and the time. A colon call such as
			// clip:EvaluateMixOut(1.5) supplies both. A dot call such as clip.EvaluateMixOut(1.5)
			// supplies only one, so it fails here before the clip is touched.
			ToLua.CheckArgsCount(L, 2);
			// Unlike the field getters further down, this raises an error when index 1 is nil or
			// is not a TimelineClip, so the member call below always has a usable object.
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)ToLua.CheckObject<UnityEngine.Timeline.TimelineClip>(L, 1);
			// Standard luaL_checknumber raises a Lua error when index 2 is neither a number nor a
			// string convertible to one, so "2.5" is accepted and true is rejected.
			double t = (double)LuaDLL.luaL_checknumber(L, 2);
			// The float result is widened to double when it is pushed. A float 0.1 therefore
			// reaches Lua as 0.100000001490116…, not as an exact 0.1.
			float o = obj.EvaluateMixOut(t);
			LuaDLL.lua_pushnumber(L, o);
			// The return value tells Lua how many values this call left on the stack as results:
			// here the single mix value.
			return 1;
		}
		catch (Exception e)
		{
			// Converts the caught .NET exception into the Lua-side error through ToLua rather than
			// letting it cross back into native code.
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// EvaluateMixIn follows the same steps as EvaluateMixOut, including the float-to-double
	/// widening of the pushed result, but asks the clip for its mix-in value instead.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EvaluateMixIn(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)ToLua.CheckObject<UnityEngine.Timeline.TimelineClip>(L, 1);
			double t = (double)LuaDLL.luaL_checknumber(L, 2);
			float o = obj.EvaluateMixIn(t);
			LuaDLL.lua_pushnumber(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// ToLocalTime converts a time passed from Lua with the clip's own ToLocalTime. The result is
	/// already a double, so it reaches Lua without any widening.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ToLocalTime(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)ToLua.CheckObject<UnityEngine.Timeline.TimelineClip>(L, 1);
			double t = (double)LuaDLL.luaL_checknumber(L, 2);
			double o = obj.ToLocalTime(t);
			LuaDLL.lua_pushnumber(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// ToLocalTimeUnbound validates its arguments as ToLocalTime does and pushes the double that
	/// the clip's ToLocalTimeUnbound returns for the given time.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ToLocalTimeUnbound(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)ToLua.CheckObject<UnityEngine.Timeline.TimelineClip>(L, 1);
			double t = (double)LuaDLL.luaL_checknumber(L, 2);
			double o = obj.ToLocalTimeUnbound(t);
			LuaDLL.lua_pushnumber(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// IsExtrapolatedTime, and the two checks after it, push a Lua boolean instead of a number. A
	/// call such as clip:IsExtrapolatedTime(-1) yields true or false, never nil, unless the call
	/// fails.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsExtrapolatedTime(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)ToLua.CheckObject<UnityEngine.Timeline.TimelineClip>(L, 1);
			double t = (double)LuaDLL.luaL_checknumber(L, 2);
			bool o = obj.IsExtrapolatedTime(t);
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// IsPreExtrapolatedTime uses the same two-argument check and forwards the time to the clip
	/// method of the same name.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsPreExtrapolatedTime(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)ToLua.CheckObject<UnityEngine.Timeline.TimelineClip>(L, 1);
			double t = (double)LuaDLL.luaL_checknumber(L, 2);
			bool o = obj.IsPreExtrapolatedTime(t);
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// IsPostExtrapolatedTime mirrors IsPreExtrapolatedTime and forwards the time to the clip's
	/// post-extrapolation check.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsPostExtrapolatedTime(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)ToLua.CheckObject<UnityEngine.Timeline.TimelineClip>(L, 1);
			double t = (double)LuaDLL.luaL_checknumber(L, 2);
			bool o = obj.IsPostExtrapolatedTime(t);
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// A static constant exposed as a read-only field, so no clip is read from the stack. Indexing
	/// it from Lua pushes the ClipCaps value through ToLua.Push, the same way get_clipCaps pushes
	/// an instance's caps.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_kDefaultClipCaps(IntPtr L)
	{
		try
		{
			ToLua.Push(L, UnityEngine.Timeline.TimelineClip.kDefaultClipCaps);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_kDefaultClipDurationInSeconds(IntPtr L)
	{
		try
		{
			// The constant is cast to double explicitly before being pushed as a Lua number.
			LuaDLL.lua_pushnumber(L, (double)UnityEngine.Timeline.TimelineClip.kDefaultClipDurationInSeconds);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Exposes the minimum time-scale constant as a read-only Lua number. set_timeScale applies no
	/// range of its own to the value it is given.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_kTimeScaleMin(IntPtr L)
	{
		try
		{
			LuaDLL.lua_pushnumber(L, UnityEngine.Timeline.TimelineClip.kTimeScaleMin);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Exposes the maximum time-scale constant in the same way as the minimum.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_kTimeScaleMax(IntPtr L)
	{
		try
		{
			LuaDLL.lua_pushnumber(L, UnityEngine.Timeline.TimelineClip.kTimeScaleMax);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// The shape shared by every instance getter. o is declared outside the try block so that the
	/// catch block can pass the fetched object, null or not, to toluaL_exception along with a
	/// message naming the field.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_hasPreExtrapolation(IntPtr L)
	{
		object o = null;

		try
		{
			// ToObject performs no type check. A nil at index 1 yields null, and the property read
			// below then throws NullReferenceException. A value of another type makes the cast on
			// the next line throw InvalidCastException. Both exceptions end in the catch block.
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			bool ret = obj.hasPreExtrapolation;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			// The message describes indexing a nil value and is passed together with o, which
			// stays null when index 1 held nil.
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index hasPreExtrapolation on a nil value");
		}
	}

	/// <summary>
	/// hasPostExtrapolation is read-only from Lua: Register pairs this getter with a null setter.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_hasPostExtrapolation(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			bool ret = obj.hasPostExtrapolation;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index hasPostExtrapolation on a nil value");
		}
	}

	/// <summary>
	/// timeScale is a double and is pushed unchanged. Its setter, set_timeScale, is registered
	/// alongside it.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_timeScale(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double ret = obj.timeScale;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index timeScale on a nil value");
		}
	}

	/// <summary>
	/// start is readable and writable from Lua. This getter and set_start both use the unchecked
	/// ToObject fetch.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_start(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double ret = obj.start;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index start on a nil value");
		}
	}

	/// <summary>
	/// duration pairs with set_duration. Reading it after an assignment returns whatever the clip
	/// stores, not necessarily the value that was passed in.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_duration(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double ret = obj.duration;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index duration on a nil value");
		}
	}

	/// <summary>
	/// end has no setter in Register, so an assignment to clip.end from Lua is not routed to any
	/// callback in this file.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_end(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double ret = obj.end;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index end on a nil value");
		}
	}

	/// <summary>
	/// clipIn is pushed as a double and has a matching setter, set_clipIn.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_clipIn(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double ret = obj.clipIn;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index clipIn on a nil value");
		}
	}

	/// <summary>
	/// The name crosses to Lua as a string through lua_pushstring.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_displayName(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			string ret = obj.displayName;
			LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index displayName on a nil value");
		}
	}

	/// <summary>
	/// clipAssetDuration is a read-only double taken from the clip.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_clipAssetDuration(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double ret = obj.clipAssetDuration;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index clipAssetDuration on a nil value");
		}
	}

	/// <summary>
	/// AnimationClip values go through ToLua.PushSealed, whereas Object-typed values such as asset
	/// and parentTrack go through ToLua.Push.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_curves(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			UnityEngine.AnimationClip ret = obj.curves;
			ToLua.PushSealed(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index curves on a nil value");
		}
	}

	/// <summary>
	/// The asset is pushed as UnityEngine.Object through ToLua.Push. set_asset accepts only values
	/// that pass CheckObject for that type.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_asset(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			UnityEngine.Object ret = obj.asset;
			ToLua.Push(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index asset on a nil value");
		}
	}

	/// <summary>
	/// parentTrack is pushed as a TrackAsset, and set_parentTrack accepts a TrackAsset checked at
	/// index 2.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_parentTrack(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			UnityEngine.Timeline.TrackAsset ret = obj.parentTrack;
			ToLua.Push(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index parentTrack on a nil value");
		}
	}

	/// <summary>
	/// easeInDuration and easeOutDuration are doubles with setters. Register also pairs them with
	/// their set_ callbacks.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_easeInDuration(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double ret = obj.easeInDuration;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index easeInDuration on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_easeOutDuration(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double ret = obj.easeOutDuration;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index easeOutDuration on a nil value");
		}
	}

	/// <summary>
	/// eastOutTime is read-only and is exposed to Lua under exactly this name, both here and in
	/// Register.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_eastOutTime(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double ret = obj.eastOutTime;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index eastOutTime on a nil value");
		}
	}

	/// <summary>
	/// blendInDuration and blendOutDuration are doubles, each with a getter and a setter.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_blendInDuration(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double ret = obj.blendInDuration;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index blendInDuration on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_blendOutDuration(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double ret = obj.blendOutDuration;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index blendOutDuration on a nil value");
		}
	}

	/// <summary>
	/// The BlendCurveMode enum value goes through ToLua.Push rather than lua_pushnumber. The
	/// matching setter reads it back with a type-checked CheckObject.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_blendInCurveMode(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			UnityEngine.Timeline.TimelineClip.BlendCurveMode ret = obj.blendInCurveMode;
			ToLua.Push(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index blendInCurveMode on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_blendOutCurveMode(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			UnityEngine.Timeline.TimelineClip.BlendCurveMode ret = obj.blendOutCurveMode;
			ToLua.Push(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index blendOutCurveMode on a nil value");
		}
	}

	/// <summary>
	/// hasBlendIn and hasBlendOut are read-only booleans.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_hasBlendIn(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			bool ret = obj.hasBlendIn;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index hasBlendIn on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_hasBlendOut(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			bool ret = obj.hasBlendOut;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index hasBlendOut on a nil value");
		}
	}

	/// <summary>
	/// AnimationCurve values are pushed with PushSealed. set_mixInCurve reads them back through
	/// CheckObject with typeof(AnimationCurve).
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mixInCurve(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			UnityEngine.AnimationCurve ret = obj.mixInCurve;
			ToLua.PushSealed(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index mixInCurve on a nil value");
		}
	}

	/// <summary>
	/// mixInPercentage is a float widened to double when pushed, like the results of EvaluateMixIn
	/// and EvaluateMixOut. It has no setter.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mixInPercentage(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			float ret = obj.mixInPercentage;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index mixInPercentage on a nil value");
		}
	}

	/// <summary>
	/// mixInDuration, like mixOutTime, mixOutDuration and mixOutPercentage below, is read-only from
	/// Lua.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mixInDuration(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double ret = obj.mixInDuration;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index mixInDuration on a nil value");
		}
	}

	/// <summary>
	/// mixOutCurve has a setter; the other mix-out values that follow do not.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mixOutCurve(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			UnityEngine.AnimationCurve ret = obj.mixOutCurve;
			ToLua.PushSealed(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index mixOutCurve on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mixOutTime(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double ret = obj.mixOutTime;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index mixOutTime on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mixOutDuration(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double ret = obj.mixOutDuration;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index mixOutDuration on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mixOutPercentage(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			float ret = obj.mixOutPercentage;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index mixOutPercentage on a nil value");
		}
	}

	/// <summary>
	/// recordable is a read-only boolean.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_recordable(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			bool ret = obj.recordable;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index recordable on a nil value");
		}
	}

	/// <summary>
	/// The List&lt;string&gt; is passed to ToLua.PushSealed, and Lua receives whatever that call
	/// produces for it. No setter is registered.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_exposedParameters(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			List<string> ret = obj.exposedParameters;
			ToLua.PushSealed(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index exposedParameters on a nil value");
		}
	}

	/// <summary>
	/// clipCaps is pushed as an enum through ToLua.Push, matching the static kDefaultClipCaps
	/// getter.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_clipCaps(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			UnityEngine.Timeline.ClipCaps ret = obj.clipCaps;
			ToLua.Push(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index clipCaps on a nil value");
		}
	}

	/// <summary>
	/// animationClip, like curves, is an AnimationClip pushed through PushSealed and is read-only.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_animationClip(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			UnityEngine.AnimationClip ret = obj.animationClip;
			ToLua.PushSealed(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index animationClip on a nil value");
		}
	}

	/// <summary>
	/// The post- and pre-extrapolation modes are enums pushed through ToLua.Push. Neither has a
	/// setter in Register.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_postExtrapolationMode(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			UnityEngine.Timeline.TimelineClip.ClipExtrapolation ret = obj.postExtrapolationMode;
			ToLua.Push(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index postExtrapolationMode on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_preExtrapolationMode(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			UnityEngine.Timeline.TimelineClip.ClipExtrapolation ret = obj.preExtrapolationMode;
			ToLua.Push(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index preExtrapolationMode on a nil value");
		}
	}

	/// <summary>
	/// extrapolatedStart and extrapolatedDuration are read-only doubles.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_extrapolatedStart(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double ret = obj.extrapolatedStart;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index extrapolatedStart on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_extrapolatedDuration(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double ret = obj.extrapolatedDuration;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index extrapolatedDuration on a nil value");
		}
	}

	/// <summary>
	/// The shape shared by every setter. An assignment such as clip.timeScale = 2 calls this with
	/// the clip at index 1 and 2 at index 2, and it returns 0 because an assignment leaves no
	/// results on the stack.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_timeScale(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			// The argument is checked only after the clip is fetched. If index 1 was nil, a valid
			// number still passes here, and the assignment below then throws
			// NullReferenceException.
			double arg0 = (double)LuaDLL.luaL_checknumber(L, 2);
			obj.timeScale = arg0;
			return 0;
		}
		catch (Exception e)
		{
			// Setters reuse the "attempt to index … on a nil value" message, so a failed
			// assignment reports the same text as a failed read of the same field.
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index timeScale on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_start(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double arg0 = (double)LuaDLL.luaL_checknumber(L, 2);
			obj.start = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index start on a nil value");
		}
	}

	/// <summary>
	/// The value is written without any range check in this wrapper. For example, clip.duration =
	/// -1 is forwarded as -1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_duration(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double arg0 = (double)LuaDLL.luaL_checknumber(L, 2);
			obj.duration = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index duration on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_clipIn(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double arg0 = (double)LuaDLL.luaL_checknumber(L, 2);
			obj.clipIn = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index clipIn on a nil value");
		}
	}

	/// <summary>
	/// ToLua.CheckString at index 2 raises an error when the value there cannot serve as a string.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_displayName(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			string arg0 = ToLua.CheckString(L, 2);
			obj.displayName = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index displayName on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_asset(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			// The generic CheckObject restricts index 2 to a UnityEngine.Object before the value
			// is stored on the clip.
			UnityEngine.Object arg0 = (UnityEngine.Object)ToLua.CheckObject<UnityEngine.Object>(L, 2);
			obj.asset = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index asset on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_parentTrack(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			// Index 2 must pass CheckObject for TrackAsset before it is assigned as the parent
			// track.
			UnityEngine.Timeline.TrackAsset arg0 = (UnityEngine.Timeline.TrackAsset)ToLua.CheckObject<UnityEngine.Timeline.TrackAsset>(L, 2);
			obj.parentTrack = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index parentTrack on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_easeInDuration(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double arg0 = (double)LuaDLL.luaL_checknumber(L, 2);
			obj.easeInDuration = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index easeInDuration on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_easeOutDuration(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double arg0 = (double)LuaDLL.luaL_checknumber(L, 2);
			obj.easeOutDuration = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index easeOutDuration on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_blendInDuration(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double arg0 = (double)LuaDLL.luaL_checknumber(L, 2);
			obj.blendInDuration = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index blendInDuration on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_blendOutDuration(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			double arg0 = (double)LuaDLL.luaL_checknumber(L, 2);
			obj.blendOutDuration = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index blendOutDuration on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_blendInCurveMode(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			// The non-generic CheckObject overload takes the enum's Type and returns object, so
			// the cast unboxes it to BlendCurveMode.
			UnityEngine.Timeline.TimelineClip.BlendCurveMode arg0 = (UnityEngine.Timeline.TimelineClip.BlendCurveMode)ToLua.CheckObject(L, 2, typeof(UnityEngine.Timeline.TimelineClip.BlendCurveMode));
			obj.blendInCurveMode = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index blendInCurveMode on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_blendOutCurveMode(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			// The same enum check is used for the blend-out curve mode.
			UnityEngine.Timeline.TimelineClip.BlendCurveMode arg0 = (UnityEngine.Timeline.TimelineClip.BlendCurveMode)ToLua.CheckObject(L, 2, typeof(UnityEngine.Timeline.TimelineClip.BlendCurveMode));
			obj.blendOutCurveMode = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index blendOutCurveMode on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mixInCurve(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			// The curve at index 2 must pass CheckObject for AnimationCurve, and the cast then
			// gives the property its declared type.
			AnimationCurve arg0 = (AnimationCurve)ToLua.CheckObject(L, 2, typeof(AnimationCurve));
			obj.mixInCurve = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index mixInCurve on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mixOutCurve(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			UnityEngine.Timeline.TimelineClip obj = (UnityEngine.Timeline.TimelineClip)o;
			AnimationCurve arg0 = (AnimationCurve)ToLua.CheckObject(L, 2, typeof(AnimationCurve));
			obj.mixOutCurve = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index mixOutCurve on a nil value");
		}
	}

	/// <summary>
	/// Binds every callback above to a name on the Lua class for TimelineClip. Lua sees exactly the
	/// names listed here, so a callback missing from this list cannot be reached.
	/// </summary>
	public static void Register(LuaState L)
	{
		// Opens the class with System.Object as its base. Each RegFunction and RegVar call that
		// follows attaches to this class until EndClass.
		L.BeginClass(typeof(UnityEngine.Timeline.TimelineClip), typeof(System.Object));
		L.RegFunction("EvaluateMixOut", EvaluateMixOut);
		L.RegFunction("EvaluateMixIn", EvaluateMixIn);
		L.RegFunction("ToLocalTime", ToLocalTime);
		L.RegFunction("ToLocalTimeUnbound", ToLocalTimeUnbound);
		L.RegFunction("IsExtrapolatedTime", IsExtrapolatedTime);
		L.RegFunction("IsPreExtrapolatedTime", IsPreExtrapolatedTime);
		L.RegFunction("IsPostExtrapolatedTime", IsPostExtrapolatedTime);
		// __tostring is routed to ToLua's shared op_ToString rather than to a callback in this
		// file, so tostring(clip) gets its text from that helper.
		L.RegFunction("__tostring", ToLua.op_ToString);
		// A null setter makes the field read-only from Lua. This applies to the four static
		// constants and to every instance field below that lacks a set_ callback.
		L.RegVar("kDefaultClipCaps", get_kDefaultClipCaps, null);
		L.RegVar("kDefaultClipDurationInSeconds", get_kDefaultClipDurationInSeconds, null);
		L.RegVar("kTimeScaleMin", get_kTimeScaleMin, null);
		L.RegVar("kTimeScaleMax", get_kTimeScaleMax, null);
		L.RegVar("hasPreExtrapolation", get_hasPreExtrapolation, null);
		L.RegVar("hasPostExtrapolation", get_hasPostExtrapolation, null);
		// A getter and a setter are registered together. Reads call get_timeScale, and assignments
		// call set_timeScale.
		L.RegVar("timeScale", get_timeScale, set_timeScale);
		L.RegVar("start", get_start, set_start);
		L.RegVar("duration", get_duration, set_duration);
		L.RegVar("end", get_end, null);
		L.RegVar("clipIn", get_clipIn, set_clipIn);
		L.RegVar("displayName", get_displayName, set_displayName);
		L.RegVar("clipAssetDuration", get_clipAssetDuration, null);
		L.RegVar("curves", get_curves, null);
		L.RegVar("asset", get_asset, set_asset);
		L.RegVar("parentTrack", get_parentTrack, set_parentTrack);
		L.RegVar("easeInDuration", get_easeInDuration, set_easeInDuration);
		L.RegVar("easeOutDuration", get_easeOutDuration, set_easeOutDuration);
		L.RegVar("eastOutTime", get_eastOutTime, null);
		L.RegVar("blendInDuration", get_blendInDuration, set_blendInDuration);
		L.RegVar("blendOutDuration", get_blendOutDuration, set_blendOutDuration);
		L.RegVar("blendInCurveMode", get_blendInCurveMode, set_blendInCurveMode);
		L.RegVar("blendOutCurveMode", get_blendOutCurveMode, set_blendOutCurveMode);
		L.RegVar("hasBlendIn", get_hasBlendIn, null);
		L.RegVar("hasBlendOut", get_hasBlendOut, null);
		L.RegVar("mixInCurve", get_mixInCurve, set_mixInCurve);
		L.RegVar("mixInPercentage", get_mixInPercentage, null);
		L.RegVar("mixInDuration", get_mixInDuration, null);
		L.RegVar("mixOutCurve", get_mixOutCurve, set_mixOutCurve);
		L.RegVar("mixOutTime", get_mixOutTime, null);
		L.RegVar("mixOutDuration", get_mixOutDuration, null);
		L.RegVar("mixOutPercentage", get_mixOutPercentage, null);
		L.RegVar("recordable", get_recordable, null);
		L.RegVar("exposedParameters", get_exposedParameters, null);
		L.RegVar("clipCaps", get_clipCaps, null);
		L.RegVar("animationClip", get_animationClip, null);
		L.RegVar("postExtrapolationMode", get_postExtrapolationMode, null);
		L.RegVar("preExtrapolationMode", get_preExtrapolationMode, null);
		L.RegVar("extrapolatedStart", get_extrapolatedStart, null);
		L.RegVar("extrapolatedDuration", get_extrapolatedDuration, null);
		// Closes the class opened by BeginClass. Registrations placed after this line would no
		// longer attach to TimelineClip.
		L.EndClass();
	}
}
