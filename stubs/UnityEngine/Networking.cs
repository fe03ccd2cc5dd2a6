// Stand-in for the Unity engine: UnityEngine.Networking.UnityWebRequest doing real HTTP with HttpClient. The setting
// GAME_HOST_MAP ("host=host2:port,...") sends a host named in the code to another one (plain http), e.g. on loopback.
// With no network (Application.internetReachability, GAME_NETWORK=off) a request completes in a later frame as a connection error.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Imitates UnityWebRequest over one shared HttpClient. SendWebRequest maps the host, copies
    /// the headers and the body, and reads the response body. It then sets the error flags and the
    /// downloaded bytes through the operation's Complete callback, or at once as a network error
    /// when reachability reports none.
    /// </summary>
    public class UploadHandler
    {
        internal byte[] m_data;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_data = data; }
    }

    public class DownloadHandler
    {
        internal byte[] m_data;
        public string text => m_data == null ? "" : System.Text.Encoding.UTF8.GetString(m_data);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();

        public string url, method;
        public int timeout;
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        public void SetRequestHeader(string name, string value) => m_headers[name] = value;

        /// <summary>The URL with its host replaced as GAME_HOST_MAP says (then over plain http).</summary>
        internal static string MapHost(string url)
        {
            var uri = new Uri(url);
            foreach (string entry in (Environment.GetEnvironmentVariable("GAME_HOST_MAP") ?? "").Split(',', ';'))
            {
                string[] kv = entry.Split('=');
                if (kv.Length == 2 && string.Equals(kv[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))
                    return "http://" + kv[1].Trim() + uri.PathAndQuery;
            }
            return url;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                op.Complete(() => isNetworkError = true);
                return op;
            }
            var request = new HttpRequestMessage(new HttpMethod(method), MapHost(url));
            foreach (var h in m_headers.Where(h => !h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
            if (uploadHandler?.m_data != null)
            {
                request.Content = new ByteArrayContent(uploadHandler.m_data);
                string type = m_headers.TryGetValue("Content-Type", out string t) ? t : "application/octet-stream";
                request.Content.Headers.TryAddWithoutValidation("Content-Type", type);
            }
            var cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            s_client.SendAsync(request, cts.Token).ContinueWith(async t =>
            {
                bool net = t.IsFaulted || t.IsCanceled, http = !net && !t.Result.IsSuccessStatusCode; byte[] body = null;
                if (!net) try { body = await t.Result.Content.ReadAsByteArrayAsync(); } catch (Exception) { net = true; }
                op.Complete(() =>
                {
                    isNetworkError = net; isHttpError = http;
                    if (downloadHandler != null) downloadHandler.m_data = body;
                });
            }, TaskScheduler.Default);
            return op;
        }

        /// <summary>Releases the request's handlers.</summary>
        public void Dispose()
        {
            uploadHandler = null;
            downloadHandler = null;
        }
    }
}
