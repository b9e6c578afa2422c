// Stand-in for the transfer under Unity's WWW and UnityWebRequest: real HTTP through one HttpClient on a background
// task, file:// read from disk; the host map rewrites each URL first and only local destinations are reached.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal sealed class HttpTransfer
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false, AllowAutoRedirect = true }) { Timeout = Timeout.InfiniteTimeSpan };

        volatile bool done;
        public bool isDone => done;
        public float progress;
        public float uploadProgress;
        public byte[] data = new byte[0];
        public string error;
        public long responseCode;
        public Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();

        /// <summary>Starts the transfer; body null means GET unless method says otherwise. timeout in seconds, 0 = none.</summary>
        public HttpTransfer(string url, string method, byte[] body, IDictionary<string, string> headers, int timeout = 0)
        {
            string mapped = EngineHost.MapUrl(url ?? "");
            if (mapped.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = Uri.UnescapeDataString(mapped.Substring(7));
                if (path.StartsWith("/") && path.Length > 2 && path[2] == ':') path = path.Substring(1);
                try { data = File.ReadAllBytes(path); responseCode = 200; }
                catch (Exception) { error = "Couldn't open file " + path; }
                Finish();
                return;
            }
            if (!Uri.TryCreate(mapped, UriKind.Absolute, out var uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
            {
                error = "<url> malformed"; Finish(); return;
            }
            // A well-formed address that is not local fails with Unity's unknown-host message, and
            // no connection is attempted.
            if (!EngineHost.IsLocalUrl(mapped))
            {
                error = "Cannot resolve destination host"; Finish(); return;
            }
            var req = new HttpRequestMessage(new HttpMethod(method ?? (body == null ? "GET" : "POST")), uri);
            if (body != null) req.Content = new ByteArrayContent(body);
            if (headers != null)
                foreach (var h in headers)
                    if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                    {
                        req.Content.Headers.Remove(h.Key);
                        req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            EngineHost.RequestStarted();
            Task.Run(() => Run(req));
        }

        async Task Run(HttpRequestMessage req)
        {
            try
            {
                using (var resp = await client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    uploadProgress = 1;
                    responseCode = (long)resp.StatusCode;
                    foreach (var h in resp.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (var h in resp.Content.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    long? total = resp.Content.Headers.ContentLength;
                    var ms = new MemoryStream();
                    using (var s = await resp.Content.ReadAsStreamAsync(cancel.Token))
                    {
                        var buf = new byte[65536];
                        int n;
                        while ((n = await s.ReadAsync(buf, 0, buf.Length, cancel.Token)) > 0)
                        {
                            ms.Write(buf, 0, n);
                            if (total > 0) progress = Math.Min(0.99f, (float)ms.Length / total.Value);
                        }
                    }
                    data = ms.ToArray();
                    if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                }
            }
            catch (OperationCanceledException) { error = aborted ? "Request aborted" : "Request timeout"; }
            catch (Exception) { error = "Cannot connect to destination host"; }
            finally { Finish(); EngineHost.RequestEnded(); }
        }

        bool aborted;
        public void Abort() { if (!done) { aborted = true; cancel.Cancel(); } }

        void Finish() { progress = 1; uploadProgress = 1; done = true; }
    }
}
