// Stand-in for the UniWebView plug-in (UniWebView, UniWebViewMessage). Plain stand-in: no real web view; Load records
// the URL, Show records that it is shown. Host-facing: Url, Shown, LoadedUrls (every URL loaded), and
// HostNavigate(url): a link whose scheme was added with AddUrlScheme (or "uniwebview") raises OnMessageReceived,
// any other link is loaded.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void MessageReceivedDelegate(UniWebView webView, UniWebViewMessage message);
    public event MessageReceivedDelegate OnMessageReceived;

    public static bool AllowAutoPlay { get; private set; }
    public static readonly List<string> LoadedUrls = new List<string>();
    readonly List<string> schemes = new List<string> { "uniwebview" };

    public RectTransform ReferenceRectTransform { get; set; }
    public string Url { get; private set; }
    public bool Shown { get; private set; }

    public static void SetAllowAutoPlay(bool flag) => AllowAutoPlay = flag;
    public void AddUrlScheme(string scheme) { if (!schemes.Contains(scheme)) schemes.Add(scheme); }

    public void Load(string url, bool skipEncoding = false, string readAccessURL = null)
    {
        Url = url;
        LoadedUrls.Add(url);
    }

    public bool Show(bool fade = false)
    {
        Shown = true;
        return true;
    }

    public void HostNavigate(string url)
    {
        var m = new UniWebViewMessage(url);
        if (schemes.Contains(m.Scheme)) OnMessageReceived?.Invoke(this, m);
        else Load(url);
    }
}

public struct UniWebViewMessage
{
    public string RawMessage { get; }
    public string Scheme { get; }
    public string Path { get; }
    public Dictionary<string, string> Args { get; }

    // "scheme://path?key=value&key2=value2"
    public UniWebViewMessage(string rawMessage)
    {
        RawMessage = rawMessage;
        Args = new Dictionary<string, string>();
        int s = rawMessage.IndexOf("://", StringComparison.Ordinal);
        Scheme = s < 0 ? "" : rawMessage.Substring(0, s);
        string rest = s < 0 ? rawMessage : rawMessage.Substring(s + 3);
        int q = rest.IndexOf('?');
        Path = Uri.UnescapeDataString(q < 0 ? rest : rest.Substring(0, q));
        if (q < 0) return;
        foreach (var pair in rest.Substring(q + 1).Split('&'))
        {
            if (pair.Length == 0) continue;
            int e = pair.IndexOf('=');
            string k = Uri.UnescapeDataString(e < 0 ? pair : pair.Substring(0, e));
            Args[k] = e < 0 ? "" : Uri.UnescapeDataString(pair.Substring(e + 1));
        }
    }
}
