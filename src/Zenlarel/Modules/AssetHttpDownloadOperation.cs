using UnityEngine;
using System.Threading;
using U3D.Threading.Tasks;
using U3D.Diagnostics;
using System.Net;
using Zenlarel.Utilities;
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Zenlarel.Modules
{
    public class AssetHttpDownloadOperation : Operation
    {
        /// <summary>
        /// Size of the read buffer in bytes; each pass of the read loop handles at most this many
        /// bytes.
        /// </summary>
        const int MAX_PACKET_SIZE = 8192;

        /// <summary>
        /// DONE is the end state for every path. FETCH_LOCAL_DATA is used only when the installed
        /// file exists and data is retained.
        /// </summary>
        private enum State
        {
            INIT = 0,
            DOWNLOAD = 1,
            FETCH_LOCAL_DATA = 2,
            DONE = 4
        }

        /// <summary>
        /// When false, nothing touches the disk: no installed-file check, no temp file and no
        /// install copy. The bytes are kept only if RetainData is set.
        /// </summary>
        private bool m_EnableWriteFile = true;
        protected string m_TmpFilePath;
        protected string m_InstallFilePath;
        protected long  m_TotalFileSize;
        protected string m_Error;

        protected long m_DownloadSize;
        protected string m_DownloadUrl;

        private float m_Progress = 0;

        protected bool m_Overwrite = false;
        protected int m_Timeout = 0;
        private byte[] m_Data = null;
        private bool m_RetainData = false;
        /// <summary>
        /// volatile because RequestStop may write it while the download thread reads it.
        /// </summary>
        private volatile bool m_ShouldStop;

        private WWW m_WWW;
        private State m_State = State.INIT;
        /// <summary>
        /// Attempts allowed for connect, timeout and non-web failures, the first attempt included.
        /// </summary>
        private int m_Tries = 3;

        public AssetHttpDownloadOperation(string url, string tmpFilePath="", string installFilePath="")
        {
            m_DownloadUrl = url;
            m_TmpFilePath = tmpFilePath;
            m_InstallFilePath = installFilePath;
            m_TotalFileSize = 0;
            m_State = State.INIT;
        }

        public override string Error
        {
            get { return m_Error; }
        }

        public long DownloadSize
        {
            get
            {
                return m_DownloadSize;
            }

            // Recomputes progress against the total, e.g. 2500 of 10000 bytes gives 0.25. While
            // the total is unknown (0 or -1), progress reads 0.
            set
            {
                m_DownloadSize = value;
                
                if (m_TotalFileSize > 0)
                {
                    m_Progress = Mathf.Clamp01((float)m_DownloadSize / m_TotalFileSize);
                }
                else
                {
                    m_Progress = 0f;
                }
            }
        }

        public long FileSize
        {
            get
            {
                return m_TotalFileSize;
            }

            set
            {
                m_TotalFileSize = value;
            }
        }

        public string DownloadUrl
        {
            get
            {
                return m_DownloadUrl;
            }
        }

        public override float Progress
        {
            get { return m_Progress; }
        }

        public bool Overwrite
        {
            set { m_Overwrite = value; }
        }

        public int Timeout
        {
            set { m_Timeout = value; }
        }

        public bool RetainData
        {
            set { m_RetainData = value; }
        }

        /// <summary>
        /// Decodes the retained bytes as UTF-8. The result is empty when nothing was retained.
        /// </summary>
        public string text
        {
            get
            {
                if (m_Data != null && m_Data.Length > 0)
                {
                    UTF8Encoding utf8decoder = new UTF8Encoding();
                    return utf8decoder.GetString(m_Data, 0, m_Data.Length);
                }

                return string.Empty;
            }
        }

        public bool EnableWriteFile
        {
            set { m_EnableWriteFile = value; }
        }

        public int Tries
        {
            set { m_Tries = value; }
        }

        /// <summary>
        /// Clears the stop flag and the previous error, so a later Start begins afresh and resumes
        /// any temp file left behind.
        /// </summary>
        public override void Start()
        {
            m_ShouldStop = false;
            m_Error = string.Empty;

            if (m_EnableWriteFile)
            {
                // An existing installed file counts as complete; its size and contents are not
                // checked here.
                if (System.IO.File.Exists(m_InstallFilePath))
                {
                    if (m_RetainData)
                    {
                        m_State = State.FETCH_LOCAL_DATA;
                        string path = PathUtil.WrapWWWPath(m_InstallFilePath);
                        m_WWW = new WWW(path);
                    }
                    else
                    {
                        m_Progress = 1.0f;
                        m_State = State.DONE;
                    }

                    return;
                }
                else
                {
                    PathUtil.CheckDirectory(m_TmpFilePath);
                    PathUtil.CheckDirectory(m_InstallFilePath);
                }
            }

            m_State = State.DOWNLOAD;

            // The transfer runs off the main thread. Update only watches the state and error the
            // worker leaves.
            Task.Run(Download);
        }

        public override bool Update()
        {
            // Only the local WWW read needs work each frame. For a network download, Update just
            // reports whether it is finished.
            if (m_State == State.FETCH_LOCAL_DATA)
            {
                if (!string.IsNullOrEmpty(m_WWW.error))
                {
                    m_Error = m_WWW.error;
                    m_State = State.DONE;
                }
                else if (m_WWW.isDone)
                {
                    m_Data = m_WWW.bytes;
                    m_Progress = 1.0f;
                    m_State = State.DONE;
                }
                else 
                {
                    m_Progress = m_WWW.progress;
                    return true;
                }
            }

            return !IsDone();
        }

        public override bool IsDone()
        {
            return !string.IsNullOrEmpty(m_Error) || m_State == State.DONE;
        }

        /// <summary>
        /// Retries DownloadSingle. Connect failures, socket errors, timeouts and non-web exceptions
        /// are retried until the tries run out; with 3 tries, only the third failure's error is
        /// recorded. Other web errors, such as an HTTP error status, stop at once. An attempt that
        /// returns normally breaks the loop even if it set m_Error. DONE is set whatever the
        /// outcome.
        /// </summary>
        private void Download()
        {
            int tries = m_Tries;
            do
            {
                --tries;

                try
                {
                    DownloadSingle();
                    break;
                }
                catch (WebException ex)
                {
                    // This runtime reports a refused connect as UnknownError with the socket's error
                    // inside.
                    if (ex.Status == WebExceptionStatus.ConnectFailure || ex.GetBaseException() is System.Net.Sockets.SocketException)
                    {
                        if (tries <= 0)
                        {
                            m_Error = ex.ToString();
                        }
                    }
                    else if (ex.Status == WebExceptionStatus.Timeout)
                    {
                        if (tries <= 0)
                        {
                            m_Error = ex.ToString();
                        }
                    }
                    else
                    {
                        m_Error = ex.ToString();
                        break;
                    }
                }
                catch (System.Exception ex)
                {
                    // Non-web exceptions repeat the attempt while tries remain, and are recorded
                    // only once they run out.
                    if (tries <= 0)
                    {
                        m_Error = ex.ToString();
                    }
                }
            } while (tries > 0);

            m_State = State.DONE;
        }

        /// <summary>
        /// Accepts a certificate only when the platform's own checks report no policy errors.
        /// </summary>
        private bool MyRemoteCertificateValidationCallback(System.Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            //如果验证成功
            return sslPolicyErrors == SslPolicyErrors.None;
        }
        /// <summary>
        /// One attempt: opens or recreates the temp file, requests the remaining bytes, streams
        /// them into the file and/or m_Data, and installs the file once the byte count reaches the
        /// total. Exceptions are logged and rethrown for Download to judge. The finally block
        /// releases the stream, file, response and request.
        /// </summary>
        private void DownloadSingle()
        {
            System.IO.FileStream writeFile = null;
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            System.IO.Stream responseStream = null;
            try
            {
                long startBytePosition = 0;
                if (m_EnableWriteFile)
                {
                    // Resumes bytes from an earlier attempt or run, unless Overwrite forces a
                    // fresh file.
                    if (!m_Overwrite && System.IO.File.Exists(m_TmpFilePath))
                    {
                        // Retained data starts with the bytes the temp file already holds.
                        if (m_RetainData)
                        {
                            m_Data = System.IO.File.ReadAllBytes(m_TmpFilePath);
                        }
                        // OpenWrite opens at position 0 without truncating, so the Seek moves to
                        // the end in order to append.
                        writeFile = System.IO.File.OpenWrite(m_TmpFilePath);
                        startBytePosition = writeFile.Length;
                        writeFile.Seek(startBytePosition, System.IO.SeekOrigin.Begin);
                    }
                    else
                    {
                        writeFile = new System.IO.FileStream(m_TmpFilePath, System.IO.FileMode.Create);
                        startBytePosition = 0;
                    }
                }

                // Counts the resumed bytes as already downloaded, so progress continues from them.
                DownloadSize = startBytePosition;

                // The current time as a query value makes each request URL different.
                request = (HttpWebRequest)HttpWebRequest.Create(m_DownloadUrl + "?v=" + System.DateTime.Now);

                // The callback is set on the process-wide ServicePointManager, so later HTTPS
                // requests in the process use it too.
                if (m_DownloadUrl.ToLower().StartsWith("https://")) {
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
                }
                //handle breakpoint of downloading
                if (startBytePosition > 0)
                {
                    // Requests bytes from this offset to the end, e.g. a 3000-byte temp file
                    // requests from offset 3000.
                    request.AddRange((int)startBytePosition);
                }

                if (m_Timeout > 0)
                {
                    request.Timeout = m_Timeout;
                }

                response = (HttpWebResponse)request.GetResponse();
                if (startBytePosition > 0 && response.StatusCode != HttpStatusCode.PartialContent)
                {
                    // The server ignored the range and sends the whole file, so it is written
                    // from the start.
                    writeFile.SetLength(0);
                    startBytePosition = 0;
                    DownloadSize = 0;
                    m_Data = null;
                }
                // ContentLength counts only the remaining bytes, e.g. a 3000-byte temp file plus a
                // 7000-byte response gives a total of 10000. Without a length (chunked) the total
                // stays -1 until the stream has ended.
                m_TotalFileSize = response.ContentLength < 0 ? -1 : response.ContentLength + startBytePosition;

                // With an unknown length (-1), the array starts empty and grows packet by packet
                // below.
                if (m_RetainData && m_Data == null)
                {
                    m_Data = new byte[System.Math.Max(m_TotalFileSize, 0)];
                }

                int bytesSize = 0;

                responseStream = response.GetResponseStream();
                byte[] downloadBuffer = new byte[MAX_PACKET_SIZE];

                // RequestStop ends the loop before the next read. A run stopped before all bytes
                // arrived fails the size check below and records "stop".
                while (!m_ShouldStop)
                {
                    bytesSize = responseStream.Read(downloadBuffer, 0, MAX_PACKET_SIZE);
                    if (bytesSize <= 0)
                    {
                        break;
                    }

                    if (m_RetainData)
                    {
                        if (m_Data.Length < m_DownloadSize + bytesSize)
                        {
                            // Grows the array to exactly the bytes held so far, e.g. the first
                            // 8192-byte packet of an unknown-length body gives an 8192-byte array.
                            System.Array.Resize(ref m_Data, (int)m_DownloadSize + bytesSize);
                        }
                        System.Array.Copy(downloadBuffer, 0, m_Data, m_DownloadSize, bytesSize);
                    }

                    if (writeFile != null)
                    {
                        writeFile.Write(downloadBuffer, 0, bytesSize);
                    }

                    // Set through the property, so progress is updated after each packet.
                    DownloadSize += bytesSize;
                }

                // Closed before File.Copy below reads the temp file.
                if (writeFile != null)
                {
                    writeFile.Flush();
                    writeFile.Close();
                }

                // A body of unknown length that ended on its own takes what was received as its
                // total, so the check below passes.
                if (m_TotalFileSize < 0 && !m_ShouldStop)
                {
                    m_TotalFileSize = DownloadSize;
                }

                // A short body, e.g. 9000 of 10000 bytes, leaves the temp file in place for a
                // later Start to resume.
                if (m_TotalFileSize >= 0 && DownloadSize >= m_TotalFileSize)
                {
                    if (m_EnableWriteFile)
                    {
                        // Overwrites any installed file, then removes the temp file.
                        System.IO.File.Copy(m_TmpFilePath, m_InstallFilePath, true);
                        if (System.IO.File.Exists(m_TmpFilePath))
                        {
                            System.IO.File.Delete(m_TmpFilePath);
                        }
                    }
                }
                else
                {
                    if (m_ShouldStop)
                    {
                        // Set without an exception, so Download does not retry these.
                        m_Error = "stop";
                    }
                    else
                    {
                        m_Error = "unexpected";
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning(m_DownloadUrl + " == " + ex);
                throw;
            }
            finally
            {
                if (responseStream != null)
                {
                    responseStream.Close();
                    responseStream.Dispose();
                    responseStream = null;
                }

                if (writeFile != null)
                {
                    writeFile.Close();
                    writeFile.Dispose();
                    writeFile = null;
                }

                if (response != null)
                {
                    response.Close();
                    response = null;
                }

                if (request != null)
                {
                    request.Abort();
                    request = null;
                }
            }
        }

        /// <summary>
        /// The read loop checks this flag before each packet.
        /// </summary>
        public void RequestStop()
        {
            m_ShouldStop = true;
        }
    }

}
