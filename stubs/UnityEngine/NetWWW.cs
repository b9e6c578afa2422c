// Stand-in for Unity's WWW and WWWForm: GET, POST of a form or bytes over the engine's HTTP transfer; coroutines wait on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, byte[] value, string fileName, string mime)> fields = new List<(string, byte[], string, string)>();
        bool containsFiles;
        readonly string boundary = "standin" + Guid.NewGuid().ToString("N").Substring(0, 24);

        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
        public void AddField(string fieldName, string value, Encoding e) => fields.Add((fieldName, e.GetBytes(value ?? ""), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            containsFiles = true;
            fields.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = containsFiles ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded"
        };

        /// <summary>urlencoded body, or multipart/form-data once binary data is added.</summary>
        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                if (!containsFiles)
                {
                    // Each value is decoded back to text as UTF-8 before URL-encoding, so a value
                    // added with another Encoding does not keep its bytes, unlike Unity, which
                    // URL-encodes the stored bytes.
                    for (int i = 0; i < fields.Count; i++)
                        W((i > 0 ? "&" : "") + WebUtility.UrlEncode(fields[i].name) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(fields[i].value)));
                    return ms.ToArray();
                }
                foreach (var f in fields)
                {
                    W("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"");
                    W(f.fileName != null ? "; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mime + "\r\n\r\n" : "\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n");
                    ms.Write(f.value, 0, f.value.Length);
                    W("\r\n");
                }
                W("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly HttpTransfer transfer;
        public string url { get; }

        public WWW(string url) { this.url = url; transfer = new HttpTransfer(url, "GET", null, null); }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" }) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            transfer = new HttpTransfer(url, postData == null ? "GET" : "POST", postData, headers);
        }

        public override bool keepWaiting => !transfer.isDone;
        public bool isDone => transfer.isDone;
        public float progress => transfer.progress;
        public float uploadProgress => transfer.uploadProgress;
        public string error => transfer.isDone ? transfer.error : null;
        public byte[] bytes => transfer.isDone ? transfer.data : new byte[0];
        public int bytesDownloaded => bytes.Length;
        public string text => NetText.Decode(bytes);

        /// <summary>A new texture from the downloaded image (8x8 blank when it is none).</summary>
        public Texture2D texture { get { var t = new Texture2D(2, 2); if (!t.LoadImage(bytes)) t.Resize(8, 8); return t; } }
        public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(bytes);

        /// <summary>No Unity bundle can be read here; a downloaded placeholder prefab (JSON) stands in for one.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                string t = text.TrimStart();
                if (!t.StartsWith("{")) return null;
                try { return new AssetBundle { mainAsset = EngineHost.LoadPrefabJson(t) }; }
                catch (Exception) { return null; }
            }
        }

        public void Dispose() => transfer.Abort();
    }

    internal static class NetText
    {
        public static string Decode(byte[] b) =>
            b == null ? "" : b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? Encoding.UTF8.GetString(b, 3, b.Length - 3) : Encoding.UTF8.GetString(b);
    }
}
