/*
 * Module that turns TV remote and keyboard key presses into named Lua events. Update does nothing
 * unless GameMain reports a TV build. Otherwise, each frame it checks the menu key, the four
 * arrows, Escape as back and several confirm keys, then notifies listeners registered through
 * AddListener with a null argument dictionary. Instance resolves the module through AppFacade, and
 * OnDestroy clears all listeners.
 */
using UnityEngine;
using UnityEngine.Events;
using LuaInterface;

public class TvUtil : Zenlarel.Module, ILuaEventEmitter
{
    /// <summary>
    /// These strings are the keys Lua passes to AddListener to receive the matching key press.
    /// </summary>
    public const string EVENT_TV_MENU = "tv_menu";
    public const string EVENT_TV_UP = "tv_up";
    public const string EVENT_TV_LEFT = "tv_left";
    public const string EVENT_TV_DOWN = "tv_down";
    public const string EVENT_TV_RIGHT = "tv_right";
    public const string EVENT_TV_BACK = "tv_back";
    public const string EVENT_TV_OK = "tv_ok";

    //Event对象
    LuaEventEmitter<LuaListenerItem> emitter = new LuaEventEmitter<LuaListenerItem>();

    public static TvUtil Instance
    {
        get
        {
            return AppFacade.Instance.GetModule<TvUtil>();
        }
    }

    void Awake()
    {
    }

    // Update is called once per frame
    void Update () {
        if (!GameMain.Instance.tvVersion)
        {
            return;
        }
        // GetKeyDown is true only on the frame a key goes down, so holding a key emits a single
        // event. Different keys pressed in the same frame each emit their own event, in the order
        // checked below.
        bool isMenu = Input.GetKeyDown(KeyCode.Menu);
        if (isMenu)
        {
            Notify(EVENT_TV_MENU, null);
        }
        bool isUp = Input.GetKeyDown(KeyCode.UpArrow);
        if (isUp)
        {
            Notify(EVENT_TV_UP, null);
        }

        bool isDown = Input.GetKeyDown(KeyCode.DownArrow);
        if (isDown)
        {
            Notify(EVENT_TV_DOWN, null);
        }

        bool isLeft = Input.GetKeyDown(KeyCode.LeftArrow);
        if (isLeft)
        {
            Notify(EVENT_TV_LEFT, null);
        }

        bool isRight = Input.GetKeyDown(KeyCode.RightArrow);
        if (isRight)
        {
            Notify(EVENT_TV_RIGHT, null);
        }

        bool isBack = Input.GetKeyDown(KeyCode.Escape);
        if (isBack)
        {
            Notify(EVENT_TV_BACK, null);
        }

        // Any of these four keys sends the single OK event. Pressing several of them in one frame
        // still sends it only once.
        bool isTouchPad = Input.GetKeyDown(KeyCode.JoystickButton0);
        bool isKP_Enter = Input.GetKeyDown(KeyCode.KeypadEnter);
        bool isLineFeed = Input.GetKeyDown((KeyCode)10);

        bool isEntry = Input.GetKeyDown(KeyCode.Return);
        if (isTouchPad || isKP_Enter || isLineFeed || isEntry)
        {
            Notify(EVENT_TV_OK, null);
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
        // Update also calls this for each detected key, passing args as null.
        emitter.Notify(key, args);
    }

	void OnDestroy()
	{
		Clear();
	}
}
