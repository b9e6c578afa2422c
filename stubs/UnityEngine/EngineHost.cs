// Stand-in for the Unity player: the host API that resets the world, runs frames and maps URLs (used by stubs/Player,
// the tests and the plug-in stand-ins).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<(string from, string to)> hostMap = new List<(string, string)>();
        static readonly object gate = new object();
        static int pending;

        public static event Action BeforeFrame;
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static bool QuitRequested { get; internal set; }
        public static int PendingRequests => pending;
        public static void RequestStarted() { lock (gate) pending++; }
        public static void RequestEnded() { lock (gate) { pending--; Monitor.PulseAll(gate); } }

        // Fresh world in runFolder (Data/ and persistent/ under it); resources from resourcesFolder (default: Resources beside the program).
        public static void Reset(string runFolder, string resourcesFolder = null)
        {
            CoreLoop.Clear();
            BeforeFrame = null;
            Application.ClearLogHandlers();
            runFolder = Path.GetFullPath(runFolder);
            Application.dataPath = Directory.CreateDirectory(Path.Combine(runFolder, "Data")).FullName.Replace('\\', '/');
            Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(runFolder, "persistent")).FullName.Replace('\\', '/');
            Application.platform = RuntimePlatform.WindowsEditor;
            PlayerPrefs.Load(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"));
            Resources.Reset(resourcesFolder ?? Path.Combine(AppContext.BaseDirectory, "Resources"));
            using (var md5 = System.Security.Cryptography.MD5.Create())
                SystemInfo.deviceId = BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(runFolder))).Replace("-", "").ToLowerInvariant();
            hostMap.Clear();
            foreach (var pair in (Environment.GetEnvironmentVariable("STANDIN_HOSTS") ?? "").Split(';'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) MapHost(pair.Substring(0, eq).Trim(), pair.Substring(eq + 1).Trim());
            }
            Input.Clear();
            Screen.orientation = ScreenOrientation.Portrait;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Time.timeScale = 1;
            Time.time = Time.unscaledTime = Time.realtimeSinceStartup = 0;
            Time.frameCount = 0;
            OpenedUrls.Clear();
            QuitRequested = false;
        }

        public static void MapHost(string from, string to) => hostMap.Add((from.TrimEnd('/'), to.TrimEnd('/')));

        // The longest matching prefix is rewritten.
        public static string MapUrl(string url)
        {
            if (url == null) return null;
            foreach (var (from, to) in hostMap.OrderByDescending(m => m.from.Length))
                if (url.StartsWith(from, StringComparison.OrdinalIgnoreCase) && (url.Length == from.Length || "/?#".IndexOf(url[from.Length]) >= 0))
                    return to + url.Substring(from.Length);
            return url;
        }

        public static bool IsLocalUrl(string url)
        {
            if (!Uri.TryCreate(MapUrl(url), UriKind.Absolute, out var uri)) return false;
            if (uri.IsFile) return true;
            string host = uri.Host.Trim('[', ']');
            return host == "localhost" || host == "::1" || host.StartsWith("127.");
        }

        // One frame: see CoreLoop.Frame for the order; while a request is in flight it waits for it up to 1/30 s of wall time.
        public static void Step()
        {
            var wall = Stopwatch.StartNew();
            CoreLoop.Frame(BeforeFrame);
            lock (gate)
                while (pending > 0)
                {
                    int left = (int)(1000 * Time.FrameTime - wall.ElapsedMilliseconds);
                    if (left <= 0) break;
                    Monitor.Wait(gate, left);
                }
            CoreLoop.now += Time.deltaTime;
            Time.time = (float)CoreLoop.now;
            Time.unscaledTime += Time.FrameTime;
            Time.realtimeSinceStartup += Time.FrameTime;
        }

        public static void RunFor(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / Time.FrameTime - 1e-3);
            for (int i = 0; i < frames; i++) Step();
        }

        public static bool RunUntil(Func<bool> condition, double wallSeconds = 20)
        {
            var wall = Stopwatch.StartNew();
            while (!condition())
            {
                if (wall.Elapsed.TotalSeconds > wallSeconds) return false;
                Step();
            }
            return true;
        }

        public static GameObject[] RootObjects() => CoreLoop.roots.Where(g => !g.m_Destroyed).ToArray();

        // Fills the fields left null on every component of go and its children, as a placeholder prefab's are filled.
        public static void FillFields(GameObject go) => CorePrefab.FillAll(go);

        // A prefab asset (outside the scene) from prefab JSON, as Resources.Load gives for a .prefab file.
        public static GameObject LoadPrefabJson(string json) => CorePrefab.Load(json, null);
    }
}
