/*
 * Forwards EasyTouch touch start, down and up gestures to Lua callbacks stored by
 * RegisterTouchEvent. Subscription follows the component's lifetime: OnEnable attaches the three
 * handlers, and OnDisable or OnDestroy detach them, so a disabled component forwards nothing. Each
 * handler calls its Lua function only when a LuaManager instance exists and that callback has been
 * set.
 */
using LuaInterface;
using UnityEngine;
using HedgehogTeam.EasyTouch;
using Zenlarel.Modules;

public class ScreenTouch : QuickBase
{
    private LuaFunction beginFunc;
    private LuaFunction movedFunc;
    private LuaFunction endedFunc;

    private void OnEnable()
    {
        Subscribe();
    }

    private void OnDisable()
    {
        Unsubscribe();
    }

    private void OnDestroy()
    {
        Unsubscribe();
    }

	//注册Touch事件
	public void RegisterTouchEvent(LuaFunction event_begin, LuaFunction event_moved, LuaFunction event_ended)
	{
		// A null argument keeps the callback stored earlier, so a caller can replace one phase
		// without touching the others. No path here sets a stored callback back to null.
		if(event_begin != null)
		{
			beginFunc = event_begin;
		}
		if (event_moved != null)
		{
			movedFunc = event_moved;
		}
		if (event_ended != null)
		{
			endedFunc = event_ended;
		}
	}

	//订阅Touch事件
	private void Subscribe()
	{
		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_TouchDown += On_TouchDown;
		EasyTouch.On_TouchUp += On_TouchUp;
	}

	//反订阅Touch事件
	private void Unsubscribe()
	{
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_TouchDown -= On_TouchDown;
		EasyTouch.On_TouchUp -= On_TouchUp;
    }

	//点击事件包装，将点击事件传入到Lua端
    public void On_TouchStart(Gesture gesture)
    {
		LuaManager mgr = LuaManager.Instance;
		if (mgr != null)
		{
			// The EasyTouch gesture object is passed to Lua unchanged, as the only argument.
			if (beginFunc != null)
			{
				beginFunc.Call(gesture);
			}
		}
    }

	//点击事件包装，将点击事件传入到Lua端
	public void On_TouchDown(Gesture gesture)
	{
		LuaManager mgr = LuaManager.Instance;
		if (mgr != null)
		{
			if (movedFunc != null)
			{
				movedFunc.Call(gesture);
			}
		}
	}

	//点击事件包装，将点击事件传入到Lua端
	public void On_TouchUp(Gesture gesture)
	{
		LuaManager mgr = LuaManager.Instance;
		if (mgr != null)
		{
			if (endedFunc != null)
			{
				endedFunc.Call(gesture);
			}
		}
	}
}
