/*
 * Starts a Lua client that loads scripts through SimpleLuaLoader and spreads setup over several
 * frames with coroutines. _Init builds a SimpleLuaState, opens libraries including cjson and binds
 * types, by default on a background thread that sets IsBindFinished when done. The rest waits for
 * an outside call to OnLuaFilesLoaded, which then starts the state, the looper and main.
 */
using System.Threading;
using System.Collections;
using System.Diagnostics;
using LuaInterface;
using UnityEngine;

/// <summary>
/// 用于App启动运行时，Assets目录不能Load Lua文件的情况
/// </summary>
public class SimpleLuaClient : LuaClient
{
    private Thread m_BindThread;
    /// <summary>
    /// Written by the bind thread, so it turns true only after binding and coroutine registration
    /// return.
    /// </summary>
    private bool m_IsBindFinished = false;
    private bool m_AsyncBind = true;

    public SimpleLuaClient()
    {

    }

    public bool IsBindFinished
    {
        get { return m_IsBindFinished; }
    }

    protected override LuaFileUtils InitLoader()
    {
        return new SimpleLuaLoader();
    }

    protected override void LoadLuaFiles()
    {
    }

    protected override void Init()
    {
        StartCoroutine(_Init());
        
    }

    IEnumerator _Init()
    {
        InitLoader();

        yield return null;

        luaState = new SimpleLuaState();

        SimpleLuaState luaState_ = luaState as SimpleLuaState;

        // Calls SimpleLuaState.Init once per frame while its m_Counter_Init is below 4.
        while(luaState_.m_Counter_Init < 4)
        {
            luaState_.Init();
            yield return null;
        }

        OpenLibs();
        // Empties the Lua stack before binding.
        luaState.LuaSetTop(0);
        Bind();
        LoadLuaFiles();
    }

    protected override void Bind()
    {
        if (m_AsyncBind)
        {
            m_IsBindFinished = false;
            m_BindThread = new Thread(BindThread);
            m_BindThread.Start();
        }
        else
        {
            m_IsBindFinished = false;
            base.Bind();
            m_IsBindFinished = true;
        }
    }

    protected override void OnLoadFinished()
    {
        StartCoroutine(_OnLoadFinished());
    }

    IEnumerator _OnLoadFinished()
    {
        yield return null;

        luaState.Start();

        yield return null;
        StartLooper();

        StartMain();
    }

    protected override void OpenLibs()
    {
        base.OpenLibs();

        OpenCJson();
    }

    public void OnLuaFilesLoaded()
    {
        if(GameSettings.EnableLuaDebug)
        {
            OpenZbsDebugger("localhost");
        }
        OnLoadFinished();
    }

    #region

    void BindThread()
    {
        Stopwatch sw = new Stopwatch();
        sw.Start();
        LuaBinder.Bind(luaState);
        sw.Stop();

        LuaCoroutine.Register(luaState, this);

        m_IsBindFinished = true;

        // Milliseconds divided by 1000f, so 1500 ms logs as 1.5.
        UnityEngine.Debug.Log(string.Format("[SimpleLuaClient] BindThread: Register lua type cost time: {0}", sw.ElapsedMilliseconds / 1000f));
    }
    #endregion
}
