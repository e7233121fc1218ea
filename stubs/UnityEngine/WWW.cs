// Stand-in for Unity's UnityEngine.WWW: loads a file:// URL (or a plain path) from disk, or an
// http(s) URL with HttpClient, on a background task. Yieldable in a coroutine until done.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IEnumerator, IDisposable
    {
        private static readonly HttpClient s_Client = new HttpClient();

        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private byte[] m_Bytes = new byte[0];
        private string m_Error;
        private long m_Received;
        private long m_Length = -1;
        private volatile bool m_IsDone;

        public WWW(string url)
        {
            Task.Run(() => Load(url));
        }

        /// <summary>
        /// Null on success. A failed load is also done, with empty text and bytes.
        /// </summary>
        public string error
        {
            get { return m_IsDone ? m_Error : null; }
        }

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public byte[] bytes
        {
            get { return m_IsDone ? m_Bytes : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        /// <summary>
        /// Received bytes over Content-Length while downloading; 1 once done.
        /// </summary>
        public float progress
        {
            get
            {
                if (m_IsDone)
                {
                    return 1.0f;
                }
                long length = Interlocked.Read(ref m_Length);
                return length > 0 ? (float)Interlocked.Read(ref m_Received) / length : 0.0f;
            }
        }

        public void Dispose()
        {
            m_Cancel.Cancel();
        }

        private async Task Load(string url)
        {
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    m_Bytes = await Download(url);
                }
                else
                {
                    m_Bytes = await File.ReadAllBytesAsync(url.StartsWith("file://") ? url.Substring(7) : url, m_Cancel.Token);
                }
            }
            catch (Exception ex)
            {
                m_Bytes = new byte[0];
                m_Error = ex.Message;
            }
            // As in the engine, a request's state changes between frames, never during one.
            U3D.Threading.Dispatcher.InvokeAsync(() => m_IsDone = true);
        }

        private async Task<byte[]> Download(string url)
        {
            using (var response = await s_Client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, m_Cancel.Token))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase));
                }
                Interlocked.Exchange(ref m_Length, response.Content.Headers.ContentLength ?? -1);
                var data = new MemoryStream();
                var stream = await response.Content.ReadAsStreamAsync(m_Cancel.Token);
                var buffer = new byte[16384];
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, m_Cancel.Token)) > 0)
                {
                    data.Write(buffer, 0, read);
                    Interlocked.Add(ref m_Received, read);
                }
                return data.ToArray();
            }
        }

        // Coroutine support: the engine calls MoveNext each frame until it returns false.
        object IEnumerator.Current
        {
            get { return null; }
        }

        bool IEnumerator.MoveNext()
        {
            return !m_IsDone;
        }

        void IEnumerator.Reset()
        {
        }
    }
}
