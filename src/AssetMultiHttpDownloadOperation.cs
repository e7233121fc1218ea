/*
 * Downloads a list of files with limited concurrency, one AssetHttpDownloadOperation per file.
 * AddFile registers names and sizes beforehand. Start builds the URL, temporary path and install
 * path for each file, counts already installed files toward progress, and queues the rest as
 * pending. Each Update polls the running downloads, moves them to the finished or failed list,
 * starts pending downloads to fill free slots, and sets m_Error when the batch fails. RequestStop
 * only sets a flag; the next Update passes the stop on to the running downloads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AssetMultiHttpDownloadOperation : AssetLoadOperation
{
    // 临时文件路径：*.tmp
    protected string m_TemporaryPath = null;
    protected string m_TemporarySuffix = null;

    // 安装文件路径：*.*
    protected string m_InstallPath = null;
    protected string m_InstallSuffix = null;

    // 下载文件前缀
    protected string m_DownloadUrl = null;

    // 强制覆盖原生AB包
    protected bool m_IsOverride = false;

    // 一旦失败就结束操作
    protected bool m_IsEarlyStop = false;

    // 最大并发数
    protected int m_MaxIntercurrentCount = 5;
    protected bool m_IsDebug = true;

    protected string m_Error = null;

    /// <summary>
    /// Sum of the AddFile sizes of files already installed at Start, counted as downloaded so that
    /// progress includes them.
    /// </summary>
    private long m_LastDownloadSize = 0;
    protected long m_TotalFileSize = 0;

    // 请求停止
    private bool m_ShouldStop = false;

    public AssetMultiHttpDownloadOperation(
        string temporaryPath,
        string temporarySuffix,
        string installPath,
        string installSuffix,
        string url = "",
        bool isOverride = false,
        bool isEarlyStop = false)
    {
        m_TemporaryPath = temporaryPath;
        m_TemporarySuffix = temporarySuffix;
        m_InstallPath = installPath;
        m_InstallSuffix = installSuffix;
        m_DownloadUrl = url;
        m_IsOverride = isOverride;
        m_IsEarlyStop = isEarlyStop;
        m_ShouldStop = false;
    }

    public string Error
    {
        get { return m_Error; }
    }

    public int MaxIntercurrentCount
    {
        get { return m_MaxIntercurrentCount; }
        set { m_MaxIntercurrentCount = value; }
    }

    public bool Debug
    {
        set { m_IsDebug = value; }
    }

    /// <summary>
    /// Adds the bytes of finished and running downloads to the preinstalled total; failed and
    /// pending downloads are not counted. For example, two finished files of 100 bytes, one running
    /// at 40 and 500 preinstalled give 740.
    /// </summary>
    public long DownloadSize
    {
        get
        {
            long totalDownloadSize = 0;

            foreach (AssetHttpDownloadOperation opt in m_FinishedList)
            {
                totalDownloadSize += opt.DownloadSize;
            }
            foreach (AssetHttpDownloadOperation opt in m_DownloadingList)
            {
                totalDownloadSize += opt.DownloadSize;
            }

            totalDownloadSize += m_LastDownloadSize;

            return totalDownloadSize;
        }
    }

    public long TotalFileSize
    {
        get { return m_TotalFileSize; }
    }

    LinkedList<AssetHttpDownloadOperation> m_PendingList = new LinkedList<AssetHttpDownloadOperation>();
    LinkedList<AssetHttpDownloadOperation> m_DownloadingList = new LinkedList<AssetHttpDownloadOperation>();
    LinkedList<AssetHttpDownloadOperation> m_FinishedList = new LinkedList<AssetHttpDownloadOperation>();
    LinkedList<AssetHttpDownloadOperation> m_FailedList = new LinkedList<AssetHttpDownloadOperation>();

    public struct FileItem
    {
        public string fileName;
        public int fileSize;
    }
    List<FileItem> m_FileList = new List<FileItem>();

    public void AddFile(FileItem fileItem)
    {
        // Every added file counts toward the total, installed or not, so DownloadSize over
        // TotalFileSize starts at the installed share.
        m_TotalFileSize += fileItem.fileSize;
        m_FileList.Add(fileItem);
    }

    public void Start()
    {
        foreach (FileItem item in m_FileList)
        {
            // The file name is appended to the URL prefix with no separator in between.
            string downloadUrl = m_DownloadUrl + item.fileName;
            string tmpFilePath = m_TemporaryPath + "/" + item.fileName + m_TemporarySuffix;
            string installFilePath = m_InstallPath + "/" + item.fileName + m_InstallSuffix;

            // A name that resolves outside its folder, for example one containing "../", is
            // skipped with an error, and the remaining files are still queued.
            if (!IsUnderFolder(m_TemporaryPath, tmpFilePath) || !IsUnderFolder(m_InstallPath, installFilePath))
            {
                m_Error = "Invalid file name: " + item.fileName;
                continue;
            }

            if (File.Exists(installFilePath))
            {
                m_LastDownloadSize += item.fileSize;
            }
            else
            {
                // A timeout of -1 leaves the request and stream timeouts at their defaults.
                var httpDownloader = new AssetHttpDownloadOperation(downloadUrl, tmpFilePath, installFilePath, m_IsOverride, -1);
                m_PendingList.AddLast(httpDownloader);
            }
        }
    }

    /// <summary>
    /// Resolves both paths to absolute form and requires the path to start with the folder plus a
    /// trailing separator, so a sibling such as "data2" does not count as inside "data". Any path
    /// exception gives false.
    /// </summary>
    private static bool IsUnderFolder(string folder, string path)
    {
        try
        {
            string root = Path.GetFullPath(folder + "/");
            return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            return false;
        }
    }

    public override bool Update()
    {
        // The stop check comes first. While stopped, every call asks the running downloads to stop
        // again and returns false.
        if (m_ShouldStop)
        {
            _RequestStop();
            m_Error = "Stop";
            return false;
        }

        LinkedListNode<AssetHttpDownloadOperation> it = null;

        int count = 0;

        // 遍历正常下载的载入对象
        it = m_DownloadingList.First;
        while (it != null)
        {
            ++count;
            LinkedListNode<AssetHttpDownloadOperation> listNode = it;
            it = it.Next;
            AssetHttpDownloadOperation opt = listNode.Value;
            if (opt != null)
            {
                // The child's return value is ignored; its state is read through Error and IsDone
                // instead.
                opt.Update();
                if (!string.IsNullOrEmpty(opt.Error))
                {
                    if (m_IsDebug){
                        UnityEngine.Debug.Log("[AssetMultiHttpDownloadOperation] Update: Error when load " + opt.DownloadUrl + " - " + opt.Error);
                    }
                    
                    listNode.List.Remove(listNode);
                    m_FailedList.AddLast(listNode);
                }
                else if (opt.IsDone())
                {
                    listNode.List.Remove(listNode);
                    m_FinishedList.AddLast(listNode);
                }
            }
        }

        // 尝试维持并发数量，使得并发数量尽可能维持在最高
        count = m_DownloadingList.Count;
        // The count is taken again after the removals, so slots freed in this call are refilled at
        // once.
        it = m_PendingList.First;
        while (count < m_MaxIntercurrentCount && it != null)
        {
            ++count;
            LinkedListNode<AssetHttpDownloadOperation> listNode = it;
            it = it.Next;
            AssetHttpDownloadOperation ao = listNode.Value;
            if (ao != null)
            {
                ao.Start();
                listNode.List.Remove(listNode);
                m_DownloadingList.AddLast(listNode);
            }
        }

        // 一旦失败就直接返回
        if (m_IsEarlyStop && m_FailedList.Count > 0)
        {
            // In early-stop mode the first failure ends the batch, and running downloads are asked
            // to stop. Pending downloads were never started, so they need no signal.
            _RequestStop();

            m_Error = "Failed download";
            return false;
        }

        // 全部结束后，只要有失败的文件就算失败
        if (m_DownloadingList.Count <= 0 && m_PendingList.Count <= 0 && m_FailedList.Count > 0)
        {
            // Without early stop, failures are reported only after every download has settled.
            m_Error = "Failed download";
        }

        // Returns false once nothing is running or pending, even if some files failed, so callers
        // must check Error.
        return !(m_DownloadingList.Count <= 0 && m_PendingList.Count <= 0);
    }

    public override bool IsDone()
    {
        return (m_ShouldStop) || (m_IsEarlyStop && m_FailedList.Count > 0) || (m_DownloadingList.Count <= 0 && m_PendingList.Count <= 0);
    }

    public void RequestStop()
    {
        m_ShouldStop = true;
    }

    /// <summary>
    /// Only downloads in the running list receive the stop request, and each one stops at its next
    /// read.
    /// </summary>
    private void _RequestStop()
    {
        LinkedListNode<AssetHttpDownloadOperation> it = null;
        it = m_DownloadingList.First;
        while (it != null)
        {
            LinkedListNode<AssetHttpDownloadOperation> listNode = it;
            it = it.Next;
            AssetHttpDownloadOperation ao = listNode.Value;
            if (ao != null)
            {
                ao.RequestStop();
            }
        }
    }
}
