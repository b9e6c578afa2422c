// Stand-in for ShareSDK for Unity (cn.sharesdk.unity3d): ShareSDK component, ShareContent, PlatformType,
// ContentType, ResponseState, MiniJSON. Plain stand-in: no real sharing. ShareContent records the platform and
// content and answers through shareHandler on the next frame with HostNextState (Success unless the host sets
// another state; Fail carries "stack" and "msg"). Host-facing: ShareSDK.Shared, ShareSDK.HostNextState.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType { Unknown = 0, SinaWeibo = 1, QZone = 6, WeChat = 22, WeChatMoments = 23, QQ = 24, Laiwang = 52, Laiwangmoments = 53 }
    public enum ContentType { Auto = 0, Text = 1, Image = 2, Webpage = 4, Music = 5, Video = 6, App = 7, File = 8, Emoji = 9 }
    public enum ResponseState { Begin = 0, Success = 1, Fail = 2, Cancel = 3 }

    public class ShareContent
    {
        public readonly Hashtable Params = new Hashtable();
        public readonly Dictionary<PlatformType, ShareContent> Customized = new Dictionary<PlatformType, ShareContent>();
        public void SetText(string v) => Params["text"] = v;
        public void SetTitle(string v) => Params["title"] = v;
        public void SetTitleUrl(string v) => Params["titleUrl"] = v;
        public void SetImageUrl(string v) => Params["imageUrl"] = v;
        public void SetImagePath(string v) => Params["imagePath"] = v;
        public void SetSite(string v) => Params["site"] = v;
        public void SetSiteUrl(string v) => Params["siteUrl"] = v;
        public void SetVideoPath(string v) => Params["videoPath"] = v;
        public void SetSourceFilePath(string v) => Params["sourceFilePath"] = v;
        public void SetSourceFileExtension(string v) => Params["sourceFileExtension"] = v;
        public void SetShareType(int v) => Params["type"] = v;
        public void SetShareContentCustomize(PlatformType platform, ShareContent content) => Customized[platform] = content;
    }

    public class ShareSDK : MonoBehaviour
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);
        public EventHandler authHandler, shareHandler, showUserHandler;

        public static List<KeyValuePair<PlatformType, ShareContent>> Shared = new List<KeyValuePair<PlatformType, ShareContent>>();
        public static ResponseState HostNextState = ResponseState.Success;

        static int lastReqID;
        readonly List<(int frame, int id, PlatformType platform, ResponseState state)> answers = new List<(int, int, PlatformType, ResponseState)>();

        public int ShareContent(PlatformType platform, ShareContent content)
        {
            int id = ++lastReqID;
            Shared.Add(new KeyValuePair<PlatformType, ShareContent>(platform, content));
            // The state to report is taken from HostNextState now, so changing it later does not
            // alter an answer already queued. Real ShareSDK gets its result from the native
            // sharing UI, and nothing is shown here.
            answers.Add((Time.frameCount, id, platform, HostNextState));
            return id;
        }

        void Update()
        {
            foreach (var a in answers.ToArray())
            {
                if (a.frame >= Time.frameCount) continue;
                answers.Remove(a);
                var data = new Hashtable();
                if (a.state == ResponseState.Fail) { data["stack"] = ""; data["msg"] = "分享失败"; }
                shareHandler?.Invoke(a.id, a.state, a.platform, data);
            }
        }
    }

    public static class MiniJSON
    {
        public static string jsonEncode(object json)
        {
            var sb = new StringBuilder();
            Encode(json, sb);
            return sb.ToString();
        }

        static void Encode(object v, StringBuilder sb)
        {
            switch (v)
            {
                case null: sb.Append("null"); break;
                case string s:
                    sb.Append('"');
                    foreach (char c in s)
                        if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                        else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                    sb.Append('"');
                    break;
                case bool b: sb.Append(b ? "true" : "false"); break;
                case IDictionary d:
                    sb.Append('{');
                    bool first = true;
                    foreach (DictionaryEntry e in d)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        Encode(e.Key.ToString(), sb);
                        sb.Append(':');
                        Encode(e.Value, sb);
                    }
                    sb.Append('}');
                    break;
                case IEnumerable l:
                    sb.Append('[');
                    bool f = true;
                    foreach (var o in l) { if (!f) sb.Append(','); f = false; Encode(o, sb); }
                    sb.Append(']');
                    break;
                default: sb.Append(System.Convert.ToString(v, CultureInfo.InvariantCulture)); break;
            }
        }
    }
}
