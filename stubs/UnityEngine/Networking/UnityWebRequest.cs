// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest, DownloadHandler and
// UnityWebRequestAsyncOperation: real HTTP requests with HttpClient on a background task.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        private readonly string m_Url;
        private readonly HttpMethod m_Method;
        private readonly HttpContent m_Content;
        private readonly List<KeyValuePair<string, string>> m_Headers = new List<KeyValuePair<string, string>>();
        private DownloadHandler m_DownloadHandler;
        private UnityWebRequestAsyncOperation m_Operation;
        private string m_Error;
        private bool m_IsNetworkError;
        private long m_ResponseCode;
        private volatile bool m_IsDone;

        private UnityWebRequest(string url, HttpMethod method, HttpContent content, bool download)
        {
            m_Url = url;
            m_Method = method;
            m_Content = content;
            m_DownloadHandler = download ? new DownloadHandler() : null;
            useHttpContinue = true;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, HttpMethod.Get, null, true);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, HttpMethod.Post, formData.CreateContent(), true);
        }

        public static UnityWebRequest Put(string uri, string bodyData)
        {
            var content = new ByteArrayContent(Encoding.UTF8.GetBytes(bodyData));
            content.Headers.TryAddWithoutValidation("Content-Type", "application/octet-stream");
            return new UnityWebRequest(uri, HttpMethod.Put, content, true);
        }

        /// <summary>
        /// Has no download handler, as in the engine: the response body is not kept.
        /// </summary>
        public static UnityWebRequest Delete(string uri)
        {
            return new UnityWebRequest(uri, HttpMethod.Delete, null, false);
        }

        /// <summary>
        /// Sends "Expect: 100-continue" with the request when true (the default).
        /// </summary>
        public bool useHttpContinue { get; set; }

        /// <summary>
        /// Seconds before the request is abandoned with a network error; 0 waits forever.
        /// </summary>
        public int timeout { get; set; }

        public DownloadHandler downloadHandler
        {
            get { return m_DownloadHandler; }
        }

        public bool isDone
        {
            get { return m_IsDone; }
        }

        /// <summary>
        /// Null on success; set on a transport failure or a status of 400 and above.
        /// </summary>
        public string error
        {
            get { return isDone ? m_Error : null; }
        }

        /// <summary>
        /// True only for transport failures (refused, DNS, timeout), not for HTTP error statuses.
        /// </summary>
        public bool isNetworkError
        {
            get { return isDone && m_IsNetworkError; }
        }

        /// <summary>
        /// The HTTP status, 0 until a response has arrived.
        /// </summary>
        public long responseCode
        {
            get { return isDone ? m_ResponseCode : 0; }
        }

        public void SetRequestHeader(string name, string value)
        {
            m_Headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation == null)
            {
                m_Operation = new UnityWebRequestAsyncOperation();
                Task.Run(Run);
            }
            return m_Operation;
        }

        /// <summary>
        /// Older name of SendWebRequest.
        /// </summary>
        public UnityWebRequestAsyncOperation Send()
        {
            return SendWebRequest();
        }

        /// <summary>
        /// Releases the request's body.
        /// </summary>
        public void Dispose()
        {
            if (m_Content != null)
            {
                m_Content.Dispose();
            }
        }

        private async Task Run()
        {
            var message = new HttpRequestMessage(m_Method, m_Url) { Content = m_Content };
            message.Headers.ExpectContinue = useHttpContinue;
            foreach (var header in m_Headers)
            {
                // Content headers (Content-Type, ...) belong to the body.
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && m_Content != null)
                {
                    m_Content.Headers.Remove(header.Key);
                    m_Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            var cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            try
            {
                using (var response = await s_Client.SendAsync(message, cancel.Token))
                {
                    m_ResponseCode = (long)response.StatusCode;
                    byte[] data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                    if (m_DownloadHandler != null)
                    {
                        m_DownloadHandler.m_Data = data;
                    }
                    if (m_ResponseCode >= 400)
                    {
                        m_Error = string.Format("HTTP/1.1 {0} {1}", m_ResponseCode, response.ReasonPhrase);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                m_IsNetworkError = true;
                m_Error = "Request timeout";
            }
            catch (Exception ex)
            {
                m_IsNetworkError = true;
                m_Error = ex.Message;
            }
            m_IsDone = true;
            m_Operation.isDone = true;
        }
    }

    public class DownloadHandler
    {
        internal byte[] m_Data = new byte[0];

        public string text
        {
            get { return Encoding.UTF8.GetString(m_Data); }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }
}
