// Stand-in for BestHTTP: HTTPRequest sends a real request through HttpClient (URL through EngineHost.MapUrl; a URL
// that is not local after mapping is refused at once with State Error). Fields go as a urlencoded form. The callback
// runs on the main thread in a later frame (queued, drained from EngineHost.BeforeFrame); requests in flight are
// counted with EngineHost.RequestStarted/RequestEnded. BestHTTP.JSON.Json decodes to Dictionary<string,object>,
// List<object>, double, string, bool and null.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch, Merge, Options }
    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public string Message { get; internal set; }
        public byte[] Data { get; internal set; }
        public string DataAsText => Data == null ? null : Encoding.UTF8.GetString(Data);
        public bool IsSuccess => (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304;
    }

    public class HTTPRequest
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        static readonly ConcurrentQueue<Action> finished = new ConcurrentQueue<Action>();

        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public Uri Uri { get; }
        public HTTPMethods MethodType { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public HTTPRequestStates State { get; internal set; } = HTTPRequestStates.Initial;
        public HTTPResponse Response { get; internal set; }
        public Exception Exception { get; internal set; }

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri; MethodType = methodType; Callback = callback;
        }

        public void SetHeader(string name, string value) => headers[name] = value;
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));

        public HTTPRequest Send()
        {
            EngineHost.BeforeFrame -= Drain;    // the host's Reset may clear its hooks: hook again each time
            EngineHost.BeforeFrame += Drain;
            State = HTTPRequestStates.Processing;
            string url = EngineHost.MapUrl(Uri.ToString());
            // Only this stub refuses a URL that is not local after mapping, ending the request
            // with State Error and a null response. BestHTTP itself sends to any host.
            if (!EngineHost.IsLocalUrl(url))
            {
                Finish(null, new InvalidOperationException("refused: " + url + " is not a local address"));
                return this;
            }
            var msg = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), url);
            if (fields.Count > 0) msg.Content = new FormUrlEncodedContent(fields);
            foreach (var h in headers)
                if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                {
                    msg.Content.Headers.Remove(h.Key);
                    msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            EngineHost.RequestStarted();
            Task.Run(async () =>
            {
                try
                {
                    using var resp = await client.SendAsync(msg);
                    var r = new HTTPResponse { StatusCode = (int)resp.StatusCode, Message = resp.ReasonPhrase, Data = await resp.Content.ReadAsByteArrayAsync() };
                    Finish(r, null);
                }
                catch (Exception e) { Finish(null, e); }
                finally { EngineHost.RequestEnded(); }
            });
            return this;
        }

        void Finish(HTTPResponse resp, Exception error) => finished.Enqueue(() =>
        {
            Response = resp;
            Exception = error;
            State = error == null ? HTTPRequestStates.Finished
                : error is TaskCanceledException ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
            if (error != null) Debug.LogWarning("HTTPRequest " + Uri + ": " + error.Message);
            Callback?.Invoke(this, resp);
        });

        static void Drain()
        {
            while (finished.TryDequeue(out var a)) a();
        }
    }
}

namespace BestHTTP.JSON
{
    public static class Json
    {
        // Returns null when the text is not valid JSON.
        public static object Decode(string json)
        {
            bool ok = true;
            return Decode(json, ref ok);
        }

        public static object Decode(string json, ref bool success)
        {
            if (json == null) { success = false; return null; }
            int i = 0;
            try
            {
                object v = Value(json, ref i);
                Ws(json, ref i);
                success = i == json.Length;
                return success ? v : null;
            }
            catch (Exception) { success = false; return null; }
        }

        static void Ws(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

        static object Value(string s, ref int i)
        {
            Ws(s, ref i);
            char c = s[i];
            if (c == '{')
            {
                var d = new Dictionary<string, object>();
                i++; Ws(s, ref i);
                if (s[i] == '}') { i++; return d; }
                while (true)
                {
                    Ws(s, ref i);
                    string k = Str(s, ref i);
                    Ws(s, ref i);
                    if (s[i++] != ':') throw new FormatException();
                    d[k] = Value(s, ref i);
                    Ws(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    if (s[i++] == '}') return d;
                    throw new FormatException();
                }
            }
            if (c == '[')
            {
                var l = new List<object>();
                i++; Ws(s, ref i);
                if (s[i] == ']') { i++; return l; }
                while (true)
                {
                    l.Add(Value(s, ref i));
                    Ws(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    if (s[i++] == ']') return l;
                    throw new FormatException();
                }
            }
            if (c == '"') return Str(s, ref i);
            if (Word(s, ref i, "true")) return true;
            if (Word(s, ref i, "false")) return false;
            if (Word(s, ref i, "null")) return null;
            int start = i;
            while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
            return double.Parse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        static bool Word(string s, ref int i, string w)
        {
            if (string.CompareOrdinal(s, i, w, 0, w.Length) != 0) return false;
            i += w.Length;
            return true;
        }

        static string Str(string s, ref int i)
        {
            if (s[i++] != '"') throw new FormatException();
            var sb = new StringBuilder();
            while (true)
            {
                char c = s[i++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                c = s[i++];
                switch (c)
                {
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u': sb.Append((char)Convert.ToInt32(s.Substring(i, 4), 16)); i += 4; break;
                    default: sb.Append(c); break;
                }
            }
        }
    }
}
