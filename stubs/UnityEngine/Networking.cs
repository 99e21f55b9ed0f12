// Stand-in for the Unity engine: UnityWebRequest and WWW, doing real HTTP requests with HttpClient (and reading file:// URLs and plain paths from disk).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>One request over HttpClient; its result is handed to the frame loop at the start of the next frame after it ends.</summary>
    internal static class HttpCore
    {
        internal sealed class Result
        {
            public long code;
            public byte[] data = new byte[0];
            public string statusLine;
            public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public string error;
            public bool networkError;
        }

        static readonly HttpClient Client = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = Trusted })
            { Timeout = Timeout.InfiniteTimeSpan };

        static bool Trusted(HttpRequestMessage message, X509Certificate2 certificate, X509Chain chain, SslPolicyErrors errors) =>
            EngineLoop.Trusts(certificate, errors);

        internal static void Send(string method, string url, byte[] body, string contentType, Dictionary<string, string> headers, int timeoutSeconds,
            CancellationToken cancel, Action<Result> done)
        {
            Task.Run(async () =>
            {
                Result r;
                try
                {
                    r = await Run(method, url, body, contentType, headers, timeoutSeconds, cancel);
                }
                catch (Exception e)
                {
                    r = new Result { networkError = true, error = cancel.IsCancellationRequested ? "Request aborted" : ErrorText(e) };
                }
                EngineLoop.Post(() => done(r));
            });
        }

        static string ErrorText(Exception e)
        {
            if (e is TaskCanceledException || e is OperationCanceledException) return "Request timeout";
            if (e is HttpRequestException) return "Cannot connect to destination host";
            return e.Message;
        }

        static async Task<Result> Run(string method, string url, byte[] body, string contentType, Dictionary<string, string> headers, int timeoutSeconds,
            CancellationToken cancel)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || uri.IsFile)
            {
                string path = uri != null && uri.IsFile ? uri.LocalPath : url;
                if (!File.Exists(path)) return new Result { networkError = true, error = "Cannot connect to destination host" };
                return new Result { code = 200, data = File.ReadAllBytes(path) };
            }
            if (Application.internetReachability == NetworkReachability.NotReachable) throw new HttpRequestException("no network");
            using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancel))
            using (var message = new HttpRequestMessage(new HttpMethod(method), uri))
            {
                if (timeoutSeconds > 0) timeout.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
                if (body != null)
                {
                    message.Content = new ByteArrayContent(body);
                    if (!string.IsNullOrEmpty(contentType)) message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                if (headers != null)
                    foreach (var h in headers)
                        if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                        {
                            message.Content.Headers.Remove(h.Key);
                            message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                using (HttpResponseMessage response = await Client.SendAsync(message, timeout.Token))
                {
                    var r = new Result { code = (long)response.StatusCode, data = await response.Content.ReadAsByteArrayAsync() };
                    r.statusLine = "HTTP/" + response.Version.ToString(2) + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (var h in response.Headers) r.headers[h.Key] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers) r.headers[h.Key] = string.Join(", ", h.Value);
                    if (r.code >= 400) r.error = r.statusLine;
                    return r;
                }
            }
        }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] received;

        public byte[] data => received;
        public string text => received == null ? null : Encoding.UTF8.GetString(received);
        public bool isDone { get; internal set; }

        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] payload;

        public byte[] data => payload;
        public string contentType { get; set; }

        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { payload = data; }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        HttpCore.Result result;
        UnityWebRequestAsyncOperation operation;

        public UnityWebRequest() { }

        public UnityWebRequest(string url) { this.url = url; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Post(string uri, string postData)
        {
            var r = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(),
                new UploadHandlerRaw(Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData ?? "").Replace("%20", "+"))) { contentType = "application/x-www-form-urlencoded" });
            return r;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), null);
            if (formData != null)
            {
                byte[] data = formData.data;
                if (data.Length > 0) r.uploadHandler = new UploadHandlerRaw(data) { contentType = formData.headers["Content-Type"] };
            }
            return r;
        }

        public static string EscapeURL(string s) => WWW.EscapeURL(s);

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public int timeout { get; set; }

        public bool isDone => result != null;
        public bool isNetworkError => result != null && result.networkError;
        public bool isHttpError => result != null && !result.networkError && result.code >= 400;
        public bool isError => isNetworkError;
        public string error => result?.error;
        public long responseCode => result?.code ?? -1;
        /// <summary>
        /// The count stays 0 until the whole response has arrived, because the body is read in one
        /// piece; Unity counts bytes as they come in.
        /// </summary>
        public ulong downloadedBytes => (ulong)(result?.data?.Length ?? 0);
        /// <summary>
        /// While the request runs this stays 0 and becomes 1 only when the full result arrives,
        /// unlike Unity, which reports partial progress while the body downloads.
        /// </summary>
        public float downloadProgress => isDone ? 1f : operation == null ? -1f : 0f;

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;

        public string GetResponseHeader(string name) => result != null && result.headers.TryGetValue(name, out string v) ? v : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be modified");
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            HttpCore.Send(method, url, uploadHandler?.data, uploadHandler?.contentType, requestHeaders, timeout, cancel.Token, r =>
            {
                result = r;
                if (downloadHandler != null)
                {
                    downloadHandler.received = r.data;
                    downloadHandler.isDone = true;
                }
                operation.Complete();
            });
            return operation;
        }

        public AsyncOperation Send() => SendWebRequest();

        public void Abort() => cancel.Cancel();

        public void Dispose()
        {
            if (operation != null && result == null) cancel.Cancel();
        }
    }
}

namespace UnityEngine
{
    /// <summary>A form with no fields (the code adds none): an empty url-encoded body.</summary>
    public class WWWForm
    {
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };

        public byte[] data => new byte[0];
    }

    /// <summary>The old web request: GET, or POST when it has a body; the "STATUS" response header holds the status line.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly System.Threading.CancellationTokenSource cancel = new System.Threading.CancellationTokenSource();
        Networking.HttpCore.Result result;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            string contentType = postData != null ? "application/x-www-form-urlencoded" : null;
            var sent = new Dictionary<string, string>();
            if (headers != null)
                foreach (var h in headers)
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                    else sent[h.Key] = h.Value;
            Networking.HttpCore.Send(postData != null ? "POST" : "GET", url, postData, contentType, sent, 0, cancel.Token, r => result = r);
        }

        public string url { get; }
        public bool isDone => result != null;
        public float progress => isDone ? 1f : 0f;
        public string error => result?.error;
        public byte[] bytes => result?.data ?? new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);

        public Dictionary<string, string> responseHeaders
        {
            get
            {
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (result == null) return headers;
                foreach (var h in result.headers) headers[h.Key] = h.Value;
                if (result.statusLine != null) headers["STATUS"] = result.statusLine;
                return headers;
            }
        }

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        public override bool keepWaiting => !isDone;

        public void Dispose()
        {
            if (result == null) cancel.Cancel();
        }

        public static string EscapeURL(string s) => s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+");
    }
}
