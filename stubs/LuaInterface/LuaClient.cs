// Stand-in for tolua's LuaInterface LuaClient on KeraLua: the MonoBehaviour that owns the main
// LuaState, sets it up in Awake and runs Main.lua's Main().
using System;
using UnityEngine;

namespace LuaInterface
{
    /// <summary>
    /// onInit is raised once, from Update on the main thread, after Init has called Bind and the
    /// binding (LuaCoroutine.Register, which may run on another thread) has finished.
    /// </summary>
    public class LuaClient : MonoBehaviour
    {
        protected static LuaClient Instance;

        protected LuaState luaState;

        public event Action onInit;

        private bool m_InitRaised;
        private bool m_Looping;

        public static LuaState GetMainState()
        {
            return Instance != null ? Instance.luaState : null;
        }

        protected void Awake()
        {
            Instance = this;
            Init();
        }

        protected virtual void Init()
        {
            InitLoader();
            luaState = new LuaState();
            OpenLibs();
            luaState.LuaSetTop(0);
            Bind();
            LoadLuaFiles();
        }

        /// <summary>
        /// The loader becomes LuaFileUtils.Instance when constructed.
        /// </summary>
        protected virtual LuaFileUtils InitLoader()
        {
            return new LuaFileUtils();
        }

        protected virtual void LoadLuaFiles()
        {
            OnLoadFinished();
        }

        protected virtual void Bind()
        {
            LuaBinder.Bind(luaState);
            LuaCoroutine.Register(luaState, this);
        }

        protected virtual void OnLoadFinished()
        {
            luaState.Start();
            StartLooper();
            StartMain();
        }

        /// <summary>
        /// The standard libraries are already open in the state.
        /// </summary>
        protected virtual void OpenLibs()
        {
        }

        /// <summary>
        /// Makes require("cjson") give encode/decode, with cjson.null for JSON null.
        /// </summary>
        protected void OpenCJson()
        {
            LuaCJson.Open(luaState);
        }

        protected void OpenZbsDebugger(string ip)
        {
            Debug.Log("[LuaClient] No Lua debugger here; nothing connects to " + ip);
        }

        /// <summary>
        /// From now on each frame calls the Lua global Update(deltaTime) when there is one.
        /// </summary>
        protected void StartLooper()
        {
            m_Looping = true;
        }

        /// <summary>
        /// Runs Main.lua through LuaFileUtils.Instance, then its global Main().
        /// </summary>
        protected void StartMain()
        {
            try
            {
                luaState.DoFile("Main.lua");
                using (LuaFunction main = luaState.GetFunction("Main"))
                {
                    main?.Call();
                }
            }
            catch (LuaException e)
            {
                Debug.LogError("[LuaClient] StartMain: " + e.Message);
            }
        }

        protected virtual void Update()
        {
            if (!m_InitRaised && luaState != null && luaState.m_IsRegistered)
            {
                m_InitRaised = true;
                onInit?.Invoke();
            }
            if (m_Looping && luaState != null)
            {
                try
                {
                    using (LuaFunction update = luaState.GetFunction("Update"))
                    {
                        update?.Call(Time.deltaTime);
                    }
                }
                catch (LuaException e)
                {
                    Debug.LogError("[LuaClient] Update: " + e.Message);
                }
            }
        }

        protected virtual void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
            luaState?.Dispose();
            luaState = null;
        }
    }
}
