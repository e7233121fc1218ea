/*
 * Exposes a MediaPlayerUtil component to Lua scripts through static callbacks that read their
 * arguments from the Lua stack and forward them to the C# instance. Register must run on a
 * LuaState before any Lua code touches the class. Each callback then checks the argument count and
 * types, calls the matching method, field or property, and pushes any result back. It returns how
 * many values it pushed. A C# exception inside a callback becomes a Lua error instead of crossing
 * the native boundary, and getters and setters report a nil receiver with an "attempt to index"
 * message.
 */
using LuaInterface;

public class MediaPlayerUtilWrap
{
    public static void Register(LuaInterface.LuaState L)
    {
        // BeginClass opens the class table and names MonoBehaviour as its base, so members not
        // registered here resolve through the base class's own registration. Every RegFunction and
        // RegVar call until EndClass attaches to this class, so these calls must stay between the
        // two.
        L.BeginClass(typeof(MediaPlayerUtil), typeof(UnityEngine.MonoBehaviour));
        L.RegFunction("Play", new LuaInterface.LuaCSFunction(Play));
        L.RegFunction("Seek", new LuaInterface.LuaCSFunction(Seek));
        L.RegFunction("Pause", new LuaInterface.LuaCSFunction(Pause));
        L.RegFunction("PlayAgain", new LuaInterface.LuaCSFunction(PlayAgain));
        L.RegFunction("AddListener", new LuaInterface.LuaCSFunction(AddListener));
        L.RegFunction("AddTimeReachedListenerOnce", new LuaInterface.LuaCSFunction(AddTimeReachedListenerOnce));
        L.RegFunction("RemoveListener", new LuaInterface.LuaCSFunction(RemoveListener));
        L.RegFunction("RemoveAllListeners", new LuaInterface.LuaCSFunction(RemoveAllListeners));
        L.RegFunction("Clear", new LuaInterface.LuaCSFunction(Clear));
        L.RegFunction("Notify", new LuaInterface.LuaCSFunction(Notify));
        // Lua invokes the __eq metamethod for == between two of these objects; routing it to
        // op_Equality makes the result follow Unity's object equality rather than raw userdata
        // identity.
        L.RegFunction("__eq", new LuaInterface.LuaCSFunction(op_Equality));
        // Lets tostring(obj) and print show the C# object's string form instead of a bare userdata
        // address.
        L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(LuaInterface.ToLua.op_ToString));
        // RegVar takes a getter and a setter; passing both makes the member readable and
        // assignable from Lua, while a null in either slot removes that direction.
        L.RegVar("_mediaPlayer", new LuaInterface.LuaCSFunction(get__mediaPlayer), new LuaInterface.LuaCSFunction(set__mediaPlayer));
        L.RegVar("mediaPlayerB", new LuaInterface.LuaCSFunction(get_mediaPlayerB), new LuaInterface.LuaCSFunction(set_mediaPlayerB));
        L.RegVar("mediaDisplay", new LuaInterface.LuaCSFunction(get_mediaDisplay), new LuaInterface.LuaCSFunction(set_mediaDisplay));
        // The six event-name entries have getters only, so Lua can read these static strings but
        // cannot assign them.
        L.RegVar("kEventMetaDataReady", new LuaInterface.LuaCSFunction(get_kEventMetaDataReady), null);
        L.RegVar("kEventReadyToPlay", new LuaInterface.LuaCSFunction(get_kEventReadyToPlay), null);
        L.RegVar("kEventStarted", new LuaInterface.LuaCSFunction(get_kEventStarted), null);
        L.RegVar("kEventFirstFrameReady", new LuaInterface.LuaCSFunction(get_kEventFirstFrameReady), null);
        L.RegVar("kEventFinishedPlaying", new LuaInterface.LuaCSFunction(get_kEventFinishedPlaying), null);
        L.RegVar("kEventTimeReached", new LuaInterface.LuaCSFunction(get_kEventTimeReached), null);
        L.RegVar("PlayingPlayer", new LuaInterface.LuaCSFunction(get_PlayingPlayer), null);
        L.RegVar("LoadingPlayer", new LuaInterface.LuaCSFunction(get_LoadingPlayer), null);
        // Loop has a setter but no getter, so Lua can assign it but cannot read it back through
        // this binding.
        L.RegVar("Loop", null, new LuaInterface.LuaCSFunction(set_Loop));
        L.RegVar("VideoPath", new LuaInterface.LuaCSFunction(get_VideoPath), null);
        L.RegVar("IsPlaying", new LuaInterface.LuaCSFunction(get_IsPlaying), null);
        L.RegVar("Time", new LuaInterface.LuaCSFunction(get_Time), null);
        // LoadingVideoFile and PlaybackRate are the only properties that can be both read and
        // assigned; the other properties are read-only.
        L.RegVar("LoadingVideoFile", new LuaInterface.LuaCSFunction(get_LoadingVideoFile), new LuaInterface.LuaCSFunction(set_LoadingVideoFile));
        L.RegVar("VideoFile", new LuaInterface.LuaCSFunction(get_VideoFile), null);
        L.RegVar("PlaybackRate", new LuaInterface.LuaCSFunction(get_PlaybackRate), new LuaInterface.LuaCSFunction(set_PlaybackRate));
        // Closes the class table opened by BeginClass; registrations after this line would no
        // longer attach to MediaPlayerUtil.
        L.EndClass();
    }

    /// <summary>
    /// The attribute marks the static method as a native callback so AOT platforms can hand it to
    /// the Lua runtime as a C function pointer.
    /// </summary>
    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int Play(System.IntPtr L)
    {
        try
        {
            // Expects four stack slots: the receiver at index 1, as supplied by a colon call
            // obj:Play(a, b, c), plus three arguments. Any other count raises a Lua error before
            // the instance is touched.
            ToLua.CheckArgsCount(L, 4);
            // Raises a Lua error if slot 1 is not a MediaPlayerUtil, so the cast cannot fail
            // silently.
            MediaPlayerUtil obj = (MediaPlayerUtil)ToLua.CheckObject(L, 1, typeof(MediaPlayerUtil));
            System.String arg0 = ToLua.CheckString(L, 2);
            // Both flags are checked as Lua booleans and read from slots 3 and 4 in order.
            System.Boolean arg1 = LuaDLL.luaL_checkboolean(L, 3);
            System.Boolean arg2 = LuaDLL.luaL_checkboolean(L, 4);
            obj.Play(arg0, arg1, arg2);
            // The return value is the number of results left on the Lua stack; Play gives nothing
            // back to Lua.
            return 0;
        }
        catch (System.Exception e)
        {
            // Turns the C# exception into a Lua error raised at the script's call site, so the
            // failure surfaces in Lua rather than unwinding through native frames.
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int Seek(System.IntPtr L)
    {
        try
        {
            // Receiver plus one numeric position, so exactly two slots.
            ToLua.CheckArgsCount(L, 2);
            MediaPlayerUtil obj = (MediaPlayerUtil)ToLua.CheckObject(L, 1, typeof(MediaPlayerUtil));
            // Lua numbers are doubles and are narrowed to float here; for example 123.456789012
            // arrives as roughly 123.45679.
            System.Single arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
            obj.Seek(arg0);
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int Pause(System.IntPtr L)
    {
        try
        {
            // Only the receiver is expected; passing any argument to Pause is an error rather than
            // being ignored.
            ToLua.CheckArgsCount(L, 1);
            MediaPlayerUtil obj = (MediaPlayerUtil)ToLua.CheckObject(L, 1, typeof(MediaPlayerUtil));
            obj.Pause();
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int PlayAgain(System.IntPtr L)
    {
        try
        {
            // Like Pause, PlayAgain accepts only the receiver.
            ToLua.CheckArgsCount(L, 1);
            MediaPlayerUtil obj = (MediaPlayerUtil)ToLua.CheckObject(L, 1, typeof(MediaPlayerUtil));
            obj.PlayAgain();
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int AddListener(System.IntPtr L)
    {
        try
        {
            // Four slots: receiver, event name string, Lua callback function, and a Lua table,
            // each checked in that order before the listener is added.
            ToLua.CheckArgsCount(L, 4);
            MediaPlayerUtil obj = (MediaPlayerUtil)ToLua.CheckObject(L, 1, typeof(MediaPlayerUtil));
            System.String arg0 = ToLua.CheckString(L, 2);
            // The LuaFunction and LuaTable wrappers are handed to the C# instance, which holds
            // them after this call returns.
            LuaInterface.LuaFunction arg1 = ToLua.CheckLuaFunction(L, 3);
            LuaInterface.LuaTable arg2 = ToLua.CheckLuaTable(L, 4);
            obj.AddListener(arg0, arg1, arg2);
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int AddTimeReachedListenerOnce(System.IntPtr L)
    {
        try
        {
            // Five slots: receiver, event name, a time value, callback function and table; the
            // time is read as a number and narrowed to float like Seek's position.
            ToLua.CheckArgsCount(L, 5);
            MediaPlayerUtil obj = (MediaPlayerUtil)ToLua.CheckObject(L, 1, typeof(MediaPlayerUtil));
            System.String arg0 = ToLua.CheckString(L, 2);
            System.Single arg1 = (float)LuaDLL.luaL_checknumber(L, 3);
            LuaInterface.LuaFunction arg2 = ToLua.CheckLuaFunction(L, 4);
            LuaInterface.LuaTable arg3 = ToLua.CheckLuaTable(L, 5);
            obj.AddTimeReachedListenerOnce(arg0, arg1, arg2, arg3);
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int RemoveListener(System.IntPtr L)
    {
        try
        {
            // Takes the same four-slot shape as AddListener: receiver, name, function and table.
            ToLua.CheckArgsCount(L, 4);
            MediaPlayerUtil obj = (MediaPlayerUtil)ToLua.CheckObject(L, 1, typeof(MediaPlayerUtil));
            System.String arg0 = ToLua.CheckString(L, 2);
            LuaInterface.LuaFunction arg1 = ToLua.CheckLuaFunction(L, 3);
            LuaInterface.LuaTable arg2 = ToLua.CheckLuaTable(L, 4);
            obj.RemoveListener(arg0, arg1, arg2);
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int RemoveAllListeners(System.IntPtr L)
    {
        try
        {
            // RemoveAllListeners has two C# overloads, so the overload is picked at run time from
            // the actual stack contents instead of a fixed signature check.
            int count = LuaDLL.lua_gettop(L);

            // The string overload is tried first; obj:RemoveAllListeners("name") takes this branch
            // with count 2.
            if (count == 2 && TypeChecker.CheckTypes(L, 1, typeof(MediaPlayerUtil), typeof(System.String)))
            {
                // ToObject and ToString skip validation here because CheckTypes has already
                // confirmed both slot types.
                MediaPlayerUtil obj = (MediaPlayerUtil)ToLua.ToObject(L, 1);
                System.String arg0 = ToLua.ToString(L, 2);
                obj.RemoveAllListeners(arg0);
                return 0;
            }
            else if (count == 2 && TypeChecker.CheckTypes(L, 1, typeof(MediaPlayerUtil), typeof(LuaInterface.LuaTable)))
            {
                MediaPlayerUtil obj = (MediaPlayerUtil)ToLua.ToObject(L, 1);
                LuaInterface.LuaTable arg0 = ToLua.ToLuaTable(L, 2);
                obj.RemoveAllListeners(arg0);
                return 0;
            }
            // Any other shape, for example obj:RemoveAllListeners() with a count of 1 or a number
            // in slot 2, falls through to this Lua error.
            return LuaDLL.luaL_throw(L, "invalid arguments to method: MediaPlayerUtil.RemoveAllListeners");
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int Clear(System.IntPtr L)
    {
        try
        {
            // Only the receiver is accepted.
            ToLua.CheckArgsCount(L, 1);
            MediaPlayerUtil obj = (MediaPlayerUtil)ToLua.CheckObject(L, 1, typeof(MediaPlayerUtil));
            obj.Clear();
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int Notify(System.IntPtr L)
    {
        try
        {
            // Receiver, notification name and a data object make three slots.
            ToLua.CheckArgsCount(L, 3);
            MediaPlayerUtil obj = (MediaPlayerUtil)ToLua.CheckObject(L, 1, typeof(MediaPlayerUtil));
            System.String arg0 = ToLua.CheckString(L, 2);
            // Slot 3 must hold a C# DynamicDictionary object; CheckObject raises a Lua error for
            // any other value in that slot.
            DynamicDictionary arg1 = (DynamicDictionary)ToLua.CheckObject(L, 3, typeof(DynamicDictionary));
            obj.Notify(arg0, arg1);
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int op_Equality(System.IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 2);
            // No type check is made here; a non-Unity value makes the cast throw
            // InvalidCastException, which the catch turns into a Lua error.
            UnityEngine.Object arg0 = (UnityEngine.Object)ToLua.ToObject(L, 1);
            UnityEngine.Object arg1 = (UnityEngine.Object)ToLua.ToObject(L, 2);
            // Uses UnityEngine.Object's overloaded ==, so a destroyed component compares equal to
            // null even though its C# reference still exists.
            bool o = arg0 == arg1;
            LuaDLL.lua_pushboolean(L, o);
            // One boolean result is pushed, so one is returned.
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int get__mediaPlayer(System.IntPtr L)
    {
        // Declared outside the try so the catch can tell a nil receiver apart from other failures.
        object o = null;

        try
        {
            // ToObject does not validate; with a nil receiver o stays null and the field read
            // below throws NullReferenceException.
            o = ToLua.ToObject(L, 1);
            MediaPlayerUtil obj = (MediaPlayerUtil)o;
            // Reads the field directly and pushes the MediaPlayer component to Lua as userdata.
            RenderHeads.Media.AVProVideo.MediaPlayer ret = obj._mediaPlayer;
            ToLua.Push(L, ret);
            return 1;
        }
        catch (System.Exception e)
        {
            // A null receiver yields the "attempt to index _mediaPlayer on a nil value" message;
            // any other error, such as a wrong receiver type failing the cast, passes the
            // exception's own message.
            return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index _mediaPlayer on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int get_mediaPlayerB(System.IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            MediaPlayerUtil obj = (MediaPlayerUtil)o;
            // Same pattern as the _mediaPlayer getter, reading the mediaPlayerB field instead.
            RenderHeads.Media.AVProVideo.MediaPlayer ret = obj.mediaPlayerB;
            ToLua.Push(L, ret);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index mediaPlayerB on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int get_mediaDisplay(System.IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            MediaPlayerUtil obj = (MediaPlayerUtil)o;
            // The pushed value is the DisplayUGUI component held by the instance.
            RenderHeads.Media.AVProVideo.DisplayUGUI ret = obj.mediaDisplay;
            ToLua.Push(L, ret);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index mediaDisplay on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int get_kEventMetaDataReady(System.IntPtr L)
    {
        try
        {
            // The value is a static member, so the receiver slot is never read and this getter
            // works without an instance.
            LuaDLL.lua_pushstring(L, MediaPlayerUtil.kEventMetaDataReady);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int get_kEventReadyToPlay(System.IntPtr L)
    {
        try
        {
            LuaDLL.lua_pushstring(L, MediaPlayerUtil.kEventReadyToPlay);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int get_kEventStarted(System.IntPtr L)
    {
        try
        {
            LuaDLL.lua_pushstring(L, MediaPlayerUtil.kEventStarted);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int get_kEventFirstFrameReady(System.IntPtr L)
    {
        try
        {
            LuaDLL.lua_pushstring(L, MediaPlayerUtil.kEventFirstFrameReady);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int get_kEventFinishedPlaying(System.IntPtr L)
    {
        try
        {
            LuaDLL.lua_pushstring(L, MediaPlayerUtil.kEventFinishedPlaying);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int get_kEventTimeReached(System.IntPtr L)
    {
        try
        {
            LuaDLL.lua_pushstring(L, MediaPlayerUtil.kEventTimeReached);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int get_PlayingPlayer(System.IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            MediaPlayerUtil obj = (MediaPlayerUtil)o;
            // PlayingPlayer is a read-only property evaluated on every access, so Lua sees its
            // value at the moment of the read.
            RenderHeads.Media.AVProVideo.MediaPlayer ret = obj.PlayingPlayer;
            ToLua.Push(L, ret);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index PlayingPlayer on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int get_LoadingPlayer(System.IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            MediaPlayerUtil obj = (MediaPlayerUtil)o;
            // LoadingPlayer is read the same way as PlayingPlayer and is likewise exposed without
            // a setter.
            RenderHeads.Media.AVProVideo.MediaPlayer ret = obj.LoadingPlayer;
            ToLua.Push(L, ret);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index LoadingPlayer on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int get_VideoPath(System.IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            MediaPlayerUtil obj = (MediaPlayerUtil)o;
            System.String ret = obj.VideoPath;
            // The string is pushed as a Lua string value, so a later change on the C# side is not
            // reflected in it.
            LuaDLL.lua_pushstring(L, ret);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index VideoPath on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int get_IsPlaying(System.IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            MediaPlayerUtil obj = (MediaPlayerUtil)o;
            // Pushed as a real Lua boolean, so scripts can test it directly in an if.
            System.Boolean ret = obj.IsPlaying;
            LuaDLL.lua_pushboolean(L, ret);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index IsPlaying on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int get_Time(System.IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            MediaPlayerUtil obj = (MediaPlayerUtil)o;
            System.Single ret = obj.Time;
            // The float widens to a double without loss when pushed as a Lua number.
            LuaDLL.lua_pushnumber(L, ret);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index Time on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int get_LoadingVideoFile(System.IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            MediaPlayerUtil obj = (MediaPlayerUtil)o;
            // Readable here and assignable through set_LoadingVideoFile further down.
            System.String ret = obj.LoadingVideoFile;
            LuaDLL.lua_pushstring(L, ret);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index LoadingVideoFile on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int get_VideoFile(System.IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            MediaPlayerUtil obj = (MediaPlayerUtil)o;
            // VideoFile has no setter, unlike LoadingVideoFile, so Lua can only read it.
            System.String ret = obj.VideoFile;
            LuaDLL.lua_pushstring(L, ret);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index VideoFile on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int get_PlaybackRate(System.IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            MediaPlayerUtil obj = (MediaPlayerUtil)o;
            // The float rate widens to a Lua double without loss.
            System.Single ret = obj.PlaybackRate;
            LuaDLL.lua_pushnumber(L, ret);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index PlaybackRate on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int set__mediaPlayer(System.IntPtr L)
    {
        object o = null;

        try
        {
            // Setters receive the receiver at index 1 and the assigned value at index 2.
            o = ToLua.ToObject(L, 1);
            MediaPlayerUtil obj = (MediaPlayerUtil)o;
            // CheckUnityObject validates slot 2 against MediaPlayer before the field is
            // overwritten, so a wrong type raises a Lua error and leaves the field unchanged.
            RenderHeads.Media.AVProVideo.MediaPlayer arg0 = (RenderHeads.Media.AVProVideo.MediaPlayer)ToLua.CheckUnityObject(L, 2, typeof(RenderHeads.Media.AVProVideo.MediaPlayer));
            obj._mediaPlayer = arg0;
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index _mediaPlayer on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int set_mediaPlayerB(System.IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            MediaPlayerUtil obj = (MediaPlayerUtil)o;
            // Same validation as the _mediaPlayer setter, storing into mediaPlayerB.
            RenderHeads.Media.AVProVideo.MediaPlayer arg0 = (RenderHeads.Media.AVProVideo.MediaPlayer)ToLua.CheckUnityObject(L, 2, typeof(RenderHeads.Media.AVProVideo.MediaPlayer));
            obj.mediaPlayerB = arg0;
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index mediaPlayerB on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int set_mediaDisplay(System.IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            MediaPlayerUtil obj = (MediaPlayerUtil)o;
            // The value must be a DisplayUGUI component; the field keeps its old value if the
            // check raises.
            RenderHeads.Media.AVProVideo.DisplayUGUI arg0 = (RenderHeads.Media.AVProVideo.DisplayUGUI)ToLua.CheckUnityObject(L, 2, typeof(RenderHeads.Media.AVProVideo.DisplayUGUI));
            obj.mediaDisplay = arg0;
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index mediaDisplay on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int set_Loop(System.IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            MediaPlayerUtil obj = (MediaPlayerUtil)o;
            // The new value is checked as a Lua boolean before it is assigned.
            System.Boolean arg0 = LuaDLL.luaL_checkboolean(L, 2);
            obj.Loop = arg0;
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index Loop on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int set_LoadingVideoFile(System.IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            MediaPlayerUtil obj = (MediaPlayerUtil)o;
            // CheckString requires a string in slot 2 before the property setter runs.
            System.String arg0 = ToLua.CheckString(L, 2);
            obj.LoadingVideoFile = arg0;
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index LoadingVideoFile on a nil value" : e.Message);
        }
    }

    [MonoPInvokeCallbackAttribute( typeof( LuaInterface.LuaCSFunction ) )]
    static int set_PlaybackRate(System.IntPtr L)
    {
        object o = null;

        try
        {
            o = ToLua.ToObject(L, 1);
            MediaPlayerUtil obj = (MediaPlayerUtil)o;
            // The assigned rate is narrowed from a Lua double to float before it reaches the
            // property, as in Seek.
            System.Single arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
            obj.PlaybackRate = arg0;
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index PlaybackRate on a nil value" : e.Message);
        }
    }

}
