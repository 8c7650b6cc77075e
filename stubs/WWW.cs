// A stand-in for Unity's WWW: a real HTTP GET of its url, through HttpClient.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient s_client = new HttpClient();
        readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        readonly Task<string> m_request;

        public WWW(string url)
        {
            this.url = url;
            m_request = s_client.GetStringAsync(url, m_cancel.Token);
        }

        public string url { get; private set; }
        public bool isDone { get { return m_request.IsCompleted; } }
        public string text { get { return m_request.IsCompletedSuccessfully ? m_request.Result : string.Empty; } }

        // null while the request runs and after it succeeded
        public string error
        {
            get
            {
                if (!m_request.IsCompleted || m_request.IsCompletedSuccessfully) { return null; }
                return m_request.IsCanceled ? "Request canceled" : m_request.Exception.GetBaseException().Message;
            }
        }

        public void Dispose() { m_cancel.Cancel(); }

        /// <summary>
        /// Spaces become %20 here; Unity's EscapeURL gives +.
        /// </summary>
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }
    }
}
