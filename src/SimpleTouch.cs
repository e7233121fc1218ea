/*
 * Turns left mouse button presses and releases into Lua events. Update invokes touch_down_Event
 * and touch_up_Event on the frames the button goes down or up. These UnityEvents are set in the
 * Inspector and can point at On_KeyDown and On_KeyUp, which read the mouse position and notify
 * listeners under KEY_DOWN or KEY_UP through a LuaEventEmitter. Lua code subscribes with
 * AddListener, and the emitter is cleared when the component is destroyed.
 */
using UnityEngine;
using UnityEngine.Events;
using LuaInterface;

public class SimpleTouch : MonoBehaviour  {
    //待处理Touch事件Unity端不做实际处理单纯传递到Lua端这两个Key在Lua端创建逻辑监听之一
    public const string KEY_DOWN = "KEY_SIMPLE_DOWN";
    public const string KEY_UP = "KEY_SIMPLE_UP";
	//待处理Touch事件之二
    public UnityEvent touch_up_Event;
    public UnityEvent touch_down_Event;
	//Event对象
    LuaEventEmitter<LuaListenerItem> emitter = new LuaEventEmitter<LuaListenerItem>();
	// Use this for initialization
	void Start () 
    {
        // Creates empty events when the Inspector left them unassigned, so Update can invoke them
        // without a null check.
        if (touch_up_Event == null)
        {
            touch_up_Event = new UnityEvent();
        }
        if (touch_down_Event == null)
        {
            touch_down_Event = new UnityEvent();
        }
	}

    //按下和抬起事件，事件源写在Inspector面板上，支持检视面板直接指向具体的Lua事件调用
    public void On_KeyDown()
    {
        // Listeners receive the screen-space mouse position as the X and Y entries of the args
        // dictionary.
        DynamicDictionary args = new DynamicDictionary();
        Vector3 position = Input.mousePosition;
        args.set("X", position.x);
        args.set("Y", position.y);
        Notify(KEY_DOWN, args);
    }

    //按下和抬起事件，事件源写在Inspector面板上，支持检视面板直接指向具体的Lua事件调用
    public void On_KeyUp()
    {
        DynamicDictionary args = new DynamicDictionary();
        Vector3 position = Input.mousePosition;
        args.set("X", position.x);
        args.set("Y", position.y);
        Notify(KEY_UP, args);
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Down and up are checked separately, so both events can fire in the same frame.
            touch_down_Event.Invoke();
        }

        if (Input.GetMouseButtonUp(0))
        {
            touch_up_Event.Invoke();
        }
    }

	/// <summary>
	/// Lua订阅事件
	/// </summary>
	/// <param name="key">事件关键字</param>
	/// <param name="luaFunc">Lua方法</param>
	/// <param name="luaTable">Lua数据表</param>
	public void AddListener(string key, LuaFunction luaFunc, LuaTable luaTable)
	{
		emitter.AddListener(key, luaFunc, luaTable);
	}

	/// <summary>
	/// Lua退出事件订阅
	/// </summary>
	/// <param name="key">事件关键字</param>
	/// <param name="luaFunc">Lua方法</param>
	/// <param name="luaTable">Lua数据表</param>
	public void RemoveListener(string key, LuaFunction luaFunc, LuaTable luaTable)
	{
		emitter.RemoveListener(key, luaFunc, luaTable);
	}

	/// <summary>
	/// 清除某一数据表下的所有数据
	/// </summary>
	/// <param name="luaTable">数据表对象</param>
	public void RemoveAllListeners(LuaTable luaTable)
	{
		emitter.RemoveAllListeners(luaTable);
	}

	/// <summary>
	/// 清理当前事件分发器内的所有Lua事件
	/// </summary>
	public void Clear()
	{
		emitter.Clear();
	}

	/// <summary>
	/// 由Lua发起，将一个事件消息发送到Unity
	/// </summary>
	/// <param name="key">消息关键字</param>
	/// <param name="args">消息参数包，动态数据类型</param>
	public void Notify(string key, DynamicDictionary args)
	{
		emitter.Notify(key, args);
	}

	void OnDestroy()
	{
		// Drops every Lua listener when the component is destroyed.
		Clear();
	}
	
}
