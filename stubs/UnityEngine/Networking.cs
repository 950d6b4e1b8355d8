/*
 * Stand-in for the engine's web requests: a real HTTP GET (HttpClient, 10 s timeout). The setting
 * WEB_REQUEST_BASE_URL, when set, replaces scheme, host and port of every request (path and query kept).
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    // Done when the request has finished (answered, failed or timed out).
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly Task _request;

        internal UnityWebRequestAsyncOperation(Task request)
        {
            _request = request;
        }

        public override bool isDone => _request.IsCompleted;
    }

    public class UnityWebRequest
    {
        /// <summary>
        /// Requests time out after 10 seconds here, while UnityWebRequest by default has a timeout
        /// of 0, which means none.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        private readonly string _url;

        private UnityWebRequest(string url)
        {
            _url = url;
        }

        public bool isNetworkError { get; private set; }

        public bool isHttpError { get; private set; }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            return new UnityWebRequestAsyncOperation(Send());
        }

        private async Task Send()
        {
            try
            {
                using (HttpResponseMessage response = await _client.GetAsync(Redirect(_url)))
                {
                    isHttpError = (int)response.StatusCode >= 400;
                    downloadHandler.text = await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception)
            {
                isNetworkError = true;
            }
        }

        private static string Redirect(string url)
        {
            string baseUrl = Environment.GetEnvironmentVariable("WEB_REQUEST_BASE_URL");
            if (string.IsNullOrEmpty(baseUrl))
            {
                return url;
            }
            Uri target = new Uri(baseUrl);
            return new UriBuilder(url) { Scheme = target.Scheme, Host = target.Host, Port = target.Port }.Uri.AbsoluteUri;
        }
    }
}
