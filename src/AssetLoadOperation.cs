/*
 * Base class for asset operations that a Unity coroutine can yield. MoveNext keeps returning true
 * until IsDone, so the coroutine waits, while subclasses advance their work in Update.
 * AssetHttpDownloadOperation downloads one file on a background thread into a temporary path. It
 * resumes from an existing temporary file unless override is set, and copies the file to the
 * install path once enough bytes have arrived. Start launches the thread, the thread sets m_IsDone
 * and m_Error, and RequestStop asks the read loop to end early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;

public abstract class AssetLoadOperation : IEnumerator
{
    public abstract bool Update();

    public abstract bool IsDone();

    /// <summary>
    /// Current is always null, so yielding this enumerator only makes the coroutine wait one frame
    /// per MoveNext.
    /// </summary>
    public object Current
    {
        get
        {
            return null;
        }
    }

    public bool MoveNext()
    {
        return !IsDone();
    }

    /// <summary>
    /// Reset does nothing, so an operation cannot be rewound.
    /// </summary>
    public void Reset()
    {
    }
}



public class AssetHttpDownloadOperation : AssetLoadOperation
{
    private const int MAX_PACKET_SIZE = 8192;

    protected string m_DownloadUrl;
    protected string m_TmpFilePath;     // 临时文件路径：*.tmp
    protected string m_InstallFilePath; // 安装文件路径：*.*
    protected volatile string m_Error;
    protected int m_Timeout;
    protected bool m_IsDebug = true;
    protected System.Threading.Thread m_Thread;
    protected long m_DownloadSize;
    protected long m_TotalFileSize;
    protected bool m_IsOverride;
    /// <summary>
    /// These flags are volatile because the download thread and the main thread each write one and
    /// read the other.
    /// </summary>
    private volatile bool m_IsDone;
    private volatile bool m_ShouldStop;

    public AssetHttpDownloadOperation(string url, string tmpFilePath, string installFilePath, bool isOverride = false, int timeout = 5000)
    {
        m_DownloadUrl = url;
        m_TmpFilePath = tmpFilePath;
        m_InstallFilePath = installFilePath;
        m_Timeout = timeout;
        m_IsOverride = isOverride;
    }

    public string Error
    {
        get { return m_Error; }
    }

    public bool Debug
    {
        set { m_IsDebug = value; }
    }

    public long DownloadSize
    {
        get { return m_DownloadSize; }
    }

    public string DownloadUrl
    {
        get { return m_DownloadUrl; }
    }

    public void Start()
    {
        m_ShouldStop = false;
        
        // When the installed file already exists, no thread is started, the operation is done at
        // once, and DownloadSize stays 0.
        if (File.Exists(m_InstallFilePath))
        {
            m_IsDone = true;
        }
        else
        {
            PathUtil.CheckDirectory(m_TmpFilePath);
            PathUtil.CheckDirectory(m_InstallFilePath);

            m_Thread = new System.Threading.Thread(Download);
            m_Thread.Start();
        }
    }

    public override bool Update()
    {
        // Update does no work here; it only reports whether the thread is still running.
        return !m_IsDone;
    }

    public override bool IsDone()
    {
        return m_IsDone;
    }

    private void Download()
    {
        FileStream fs = null;
        Stream s = null;

        try
        {
            // 断点续传
            long offset = 0;
            // Resume: when a temporary file exists, writing continues at its end. For example,
            // 3000 bytes already on disk give an offset of 3000 and a range request from byte
            // 3000.
            if (!m_IsOverride && File.Exists(m_TmpFilePath))
            {
                fs = File.OpenWrite(m_TmpFilePath);
                offset = fs.Length;
                fs.Seek(offset, SeekOrigin.Current);
            }
            else
            {
                fs = new FileStream(m_TmpFilePath, FileMode.Create);
                offset = 0;
            }

            m_DownloadSize = offset;
            // A separate HEAD request gets the total size, which is used after the read loop to
            // decide whether the download succeeded.
            m_TotalFileSize = GetDownLoadFileSize();

            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(m_DownloadUrl);
            if (offset > 0)
            {
                request.AddRange((int)offset);
            }
            // A negative timeout leaves the request defaults in place.
            // AssetMultiHttpDownloadOperation always passes -1.
            if (m_Timeout >= 0)
            {
                request.Timeout = m_Timeout;
            }

            System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();
            // If the server answers a range request with anything but 206 Partial Content, the
            // temporary file is truncated and the byte count reset.
            if (offset > 0 && response.StatusCode != System.Net.HttpStatusCode.PartialContent)
            {
                // 服务器忽略了断点续传，整个文件重新写入
                fs.SetLength(0);
                m_DownloadSize = 0;
            }
            s = response.GetResponseStream();
            if (s.CanTimeout && m_Timeout >= 0)
            {
                s.ReadTimeout = m_Timeout;
            }

            var bytes = new byte[MAX_PACKET_SIZE];
            int readSize = 0;
            // The loop ends at the end of the stream or when RequestStop sets m_ShouldStop. Each
            // chunk is appended to the file and added to m_DownloadSize.
            while (!m_ShouldStop)
            {
                readSize = s.Read(bytes, 0, MAX_PACKET_SIZE);
                if (readSize <= 0) break;

                fs.Write(bytes, 0, readSize);
                m_DownloadSize += readSize;
            }

            s.Close(); s.Dispose(); s = null;
            fs.Close(); fs.Dispose(); fs = null;

            // Success is judged by the byte count alone: 5000 bytes against a Content-Length of
            // 5000 installs the file. When the HEAD response has no length, ContentLength is -1,
            // so any count passes.
            if (m_DownloadSize >= m_TotalFileSize)
            {
                if (File.Exists(m_TmpFilePath))
                {
                    try {
                        File.Copy(m_TmpFilePath, m_InstallFilePath, true);
                        if (File.Exists(m_TmpFilePath))
                        {
                            File.Delete(m_TmpFilePath);
                        }
                    }
                    catch(Exception ex){
                        UnityEngine.Debug.Log(ex.ToString());
                        // The rethrow reaches the outer catch, which records the exception text
                        // and marks the operation done.
                        throw;
                    }
                }
            }
            else if (m_ShouldStop)
            {
                // Reached only when fewer bytes than the total arrived, so the cause is either a
                // stop request or an early end of stream.
                m_Error = "stop";
            }
            else
            {
                m_Error = "unexpected error";
            }
            m_IsDone = true;
        }
        catch (Exception exp)
        {
            // Any exception, whether network, timeout or file I/O, becomes the error text, and the
            // operation is marked done so pollers stop waiting.
            m_Error = exp.ToString();
            m_IsDone = true;
        }
        finally
        {
            // These disposals matter only when an exception left a stream open; on the normal path
            // both are already null.
            if (fs != null)
            {
                fs.Dispose();
                fs = null;
            }
            if (s != null)
            {
                s.Dispose();
                s = null;
            }
        }
    }

    /// <summary>
    /// Only sets the flag. The thread checks it between reads, so a Read that is blocked still has
    /// to return first.
    /// </summary>
    public void RequestStop()
    {
        m_ShouldStop = true;
    }

    // 获取下载文件总大小
    public long GetDownLoadFileSize()
    {
        System.Net.HttpWebRequest request = System.Net.WebRequest.Create(m_DownloadUrl) as System.Net.HttpWebRequest;
        request.Method = "HEAD";
        if (m_Timeout >= 0)
        {
            request.Timeout = m_Timeout;
        }
        using (System.Net.HttpWebResponse response = request.GetResponse() as System.Net.HttpWebResponse)
        {
            return response.ContentLength;
        }
    }
}
