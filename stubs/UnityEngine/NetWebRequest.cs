// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest with its download/upload handlers, over the engine's HTTP transfer.
using System;
using System.Collections.Generic;
using System.Net;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes;
        public bool isDone => bytes != null;
        public byte[] data => bytes;
        public string text => NetText.Decode(bytes);
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) => this.data = data;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone => webRequest.isDone;
        public override float progress => webRequest.downloadProgress;
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT";
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        HttpTransfer transfer;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) => this.url = url;
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        /// <summary>
        /// These two are only stored here and never reach the transfer, unlike Unity, where they
        /// change how the request is sent.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        public bool useHttpContinue { get; set; } = true;
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            byte[] body = formData.data;
            if (body.Length > 0) r.uploadHandler = new UploadHandlerRaw(body) { contentType = formData.headers["Content-Type"] };
            return r;
        }

        public void SetRequestHeader(string name, string value) => headers[name] = value;
        public string GetRequestHeader(string name) => headers.TryGetValue(name, out var v) ? v : null;
        public string GetResponseHeader(string name) => transfer != null && transfer.isDone && transfer.responseHeaders.TryGetValue(name.ToUpperInvariant(), out var v) ? v : null;
        public Dictionary<string, string> GetResponseHeaders() => transfer != null && transfer.isDone ? transfer.responseHeaders : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns a new operation over the same running transfer instead of
            // throwing, as Unity does when a request is sent again.
            if (transfer == null)
            {
                var h = new Dictionary<string, string>();
                if (uploadHandler?.contentType != null) h["Content-Type"] = uploadHandler.contentType;
                foreach (var kv in headers) h[kv.Key] = kv.Value;
                transfer = new HttpTransfer(url, method, uploadHandler?.data, h, timeout);
            }
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }
        public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        public bool isDone
        {
            get
            {
                if (transfer == null || !transfer.isDone) return false;
                // The handler gets its bytes only when isDone is read, including through the
                // operation, responseCode or error, so downloadHandler.text reads as empty until
                // then.
                if (downloadHandler != null && downloadHandler.bytes == null) downloadHandler.bytes = transfer.data;
                return true;
            }
        }
        public float downloadProgress => transfer == null ? 0 : transfer.isDone ? 1 : transfer.progress;
        public float uploadProgress => transfer == null ? 0 : transfer.uploadProgress;
        public ulong downloadedBytes => isDone ? (ulong)transfer.data.Length : 0;
        public long responseCode => isDone ? transfer.responseCode : 0;
        public string error => isDone ? transfer.error : null;
        public bool isNetworkError => isDone && transfer.error != null && transfer.responseCode < 400;
        public bool isHttpError => isDone && transfer.responseCode >= 400;
        public bool isError => isNetworkError;
        public void Abort() => transfer?.Abort();
        /// <summary>
        /// Only aborts here; the handlers are not disposed, whatever the
        /// disposeDownloadHandlerOnDispose and disposeUploadHandlerOnDispose flags say.
        /// </summary>
        public void Dispose() => Abort();
    }
}
