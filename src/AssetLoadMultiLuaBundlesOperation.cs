/*
 * Loads a set of Lua asset bundles while capping how many load at the same time. Start turns each
 * name into a bundle load operation with its search paths and queues it as pending. Each Update
 * call advances every loading operation, moves it to the failed or finished list, and then starts
 * pending operations until the cap is reached. Loaded bundles are collected by name in
 * LoadedAssetBundles and errors by name in m_LoadingErrors. Start must run before the first
 * Update, and Dispose releases the operations in all four lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AssetLoadMultiLuaBundlesOperation : AssetLoadOperation
{
    protected string m_Error;
    /// <summary>
    /// Upper bound on operations in m_LoadingList at once. With the default of 10 and 25 names, the
    /// first Update starts 10, and later calls start more only as slots free up.
    /// </summary>
    private int m_MaxIntercurrentCount;
    private List<string> m_AssetBundleNames;
    protected bool m_IsDebug = true;

    public AssetLoadMultiLuaBundlesOperation(List<string> assetBundleNames, int maxIntercurrentCount = 10)
    {
        m_MaxIntercurrentCount = maxIntercurrentCount;
        m_AssetBundleNames = assetBundleNames;
    }

    public string Error
    {
        get { return m_Error; }
    }

    public bool Debug
    {
        set { m_IsDebug = value; }
    }

    LinkedList<AssetLoadAssetBundleOperation> m_PendingList = new LinkedList<AssetLoadAssetBundleOperation>();
    LinkedList<AssetLoadAssetBundleOperation> m_LoadingList = new LinkedList<AssetLoadAssetBundleOperation>();
    LinkedList<AssetLoadAssetBundleOperation> m_FinishedList = new LinkedList<AssetLoadAssetBundleOperation>();
    LinkedList<AssetLoadAssetBundleOperation> m_FailedList = new LinkedList<AssetLoadAssetBundleOperation>();

    // Save for later error output, same with m_FailedList
    Dictionary<string, string> m_LoadingErrors = new Dictionary<string, string>();

    // Save for later store in cache, same with m_FinishedList
    Dictionary<string, AssetBundle> m_LoadedAssetBundles = new Dictionary<string, AssetBundle>();
    public Dictionary<string, AssetBundle> LoadedAssetBundles
    {
        get { return m_LoadedAssetBundles; }
    }

    public void Start()
    {
        foreach (var assetBundleName in m_AssetBundleNames)
        {
            var o = new AssetLoadAssetBundleOperation(assetBundleName, null, GameSettings.LuaEncryptMode);
            o.AddSearchPath(GameSettings.MainResourcePath, false);
            o.AddSearchPath(GameSettings.ModuleResourcePath, false);

            // Bundles with this name prefix also search GameSettings.ResourcePath, after the main
            // and module paths.
            if (assetBundleName.StartsWith("lua/lua_game_course_"))
            {
                o.AddSearchPath(GameSettings.ResourcePath, false);
            }
            
            m_PendingList.AddLast(o);
        }
    }

    public override bool Update()
    {
        int loadingCount = 0;
        LinkedListNode<AssetLoadAssetBundleOperation> it = null;

        // 遍历正常下载的载入对象
        it = m_LoadingList.First;
        // The iterator moves to Next before the node can be moved, because a removed node is
        // detached from this list and its Next would no longer walk the loading list.
        while (it != null)
        {
            ++loadingCount;
            LinkedListNode<AssetLoadAssetBundleOperation> listNode = it;
            it = it.Next;
            AssetLoadAssetBundleOperation opt = listNode.Value;
            if (opt != null)
            {
                opt.Update();
                if (!string.IsNullOrEmpty(opt.Error))
                {
                    listNode.List.Remove(listNode);
                    m_FailedList.AddLast(listNode);
                    if (m_IsDebug)
                    {
                        UnityEngine.Debug.LogError("[AssetLoadMultiLuaBundlesOperation] Update: " + opt.AssetBundleName + " - " + opt.Error);
                    }
                    m_LoadingErrors.Add(opt.AssetBundleName, opt.Error);
                }
                else if (opt.IsDone())
                {
                    listNode.List.Remove(listNode);
                    m_FinishedList.AddLast(listNode);
                    // Only bundles that finished without an error are recorded here, keyed by
                    // bundle name.
                    m_LoadedAssetBundles.Add(opt.AssetBundleName, opt.AssetBundle);
                }
            }
        }

        // 尝试维持并发数量，使得并发数量尽可能维持在最高
        loadingCount = m_LoadingList.Count;
        // The count is taken again after the removals above, so a slot freed by a load that just
        // finished or failed is refilled in the same call.
        it = m_PendingList.First;
        while (loadingCount < m_MaxIntercurrentCount && it != null)
        {
            ++loadingCount;
            LinkedListNode<AssetLoadAssetBundleOperation> listNode = it;
            it = it.Next;
            AssetLoadAssetBundleOperation ao = listNode.Value;
            if (ao != null)
            {
                // Nodes are moved rather than copied, so each operation sits in exactly one of the
                // four lists at a time.
                ao.Start();
                listNode.List.Remove(listNode);
                m_LoadingList.AddLast(listNode);
            }
        }

        // One failure makes Update return false and IsDone true, even while other loads are still
        // running or pending. Those loads stay in their lists until Dispose.
        if (m_FailedList.Count > 0)
        {
            m_Error = "Failed loading";
            return false;
        }

        // Returns true while any load is running or pending, and false once both lists are empty.
        return !(m_LoadingList.Count <= 0 && m_PendingList.Count <= 0);
    }

    public override bool IsDone()
    {
        return m_FailedList.Count > 0 || (m_LoadingList.Count <= 0 && m_PendingList.Count <= 0);
    }

    public void Dispose()
    {
        foreach (var item in m_PendingList)
        {
            item.Dispose();
        }
        foreach (var item in m_LoadingList)
        {
            item.Dispose();
        }
        foreach (var item in m_FailedList)
        {
            item.Dispose();
        }
        foreach (var item in m_FinishedList)
        {
            item.Dispose();
        }
    }
}
