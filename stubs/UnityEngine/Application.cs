// Stand-in for Unity's Application, Debug, Time, PlayerPrefs, SystemInfo and Screen: state kept in memory and a run folder the host sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, Unknown = 42 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>
        /// Unlike Unity, where platform is read-only and reflects the actual runtime, here it can
        /// be set and defaults to WindowsEditor. isEditor and isMobilePlatform follow it, so
        /// setting Android makes isEditor false even when this runs on a desktop.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;
        public static string dataPath { get; internal set; } = "Data";
        public static string persistentDataPath { get; internal set; } = "persistent";
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        public static string temporaryCachePath => persistentDataPath + "/cache";
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isEditor => platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor;
        /// <summary>
        /// isPlaying is always true, and version, identifier, productName and systemLanguage are
        /// fixed values. Unity reads these from the player settings and the device.
        /// </summary>
        public static bool isPlaying => true;
        public static string version => "1.0";
        public static string identifier => "com.standin.arcatalogue";
        public static string productName => "ARCatalogue";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage => SystemLanguage.ChineseSimplified;
        /// <summary>
        /// OpenURL prints and records the URL instead of handing it to the system. Quit only raises
        /// a flag for the host, even with an editor platform, where Unity ignores Quit.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); EngineHost.OpenedUrls.Add(url); }
        public static void Quit() => EngineHost.QuitRequested = true;
        internal static void RaiseLog(string condition, string stack, LogType type) => logMessageReceived?.Invoke(condition, stack, type);
        internal static void ClearLogHandlers() => logMessageReceived = null;
    }

    public static class Debug
    {
        static readonly bool verbose = Environment.GetEnvironmentVariable("STANDIN_VERBOSE") == "1";
        static void Write(object message, LogType type, string stack = "")
        {
            string text = message == null ? "Null" : message.ToString();
            // Unlike Unity, which always writes to its log, the text reaches the console only when
            // STANDIN_VERBOSE is 1. logMessageReceived handlers get it either way, and the context
            // argument of every overload is ignored.
            if (verbose) Console.WriteLine("[" + type + "] " + text);
            Application.RaiseLog(text, stack, type);
        }
        public static void Log(object message) => Write(message, LogType.Log);
        public static void Log(object message, Object context) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogWarning(object message, Object context) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogError(object message, Object context) => Write(message, LogType.Error);
        public static void LogException(Exception e) => Write(e.GetType().Name + ": " + e.Message, LogType.Exception, e.StackTrace ?? "");
        public static void LogException(Exception e, Object context) => LogException(e);
        public static void LogFormat(string format, params object[] args) => Write(string.Format(format, args), LogType.Log);
        public static void LogWarningFormat(string format, params object[] args) => Write(string.Format(format, args), LogType.Warning);
        public static void LogErrorFormat(string format, params object[] args) => Write(string.Format(format, args), LogType.Error);
        public static void Assert(bool condition, object message = null) { if (!condition) Write(message ?? "Assertion failed", LogType.Assert); }
        /// <summary>
        /// DrawLine, DrawRay and Break do nothing here.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float duration = 0) { }
        public static void DrawRay(Vector3 a, Vector3 dir, Color c = default, float duration = 0) { }
        public static void Break() { }
        public static bool isDebugBuild => true;
    }

    // Simulated clock: EngineHost.Step advances it by 1/30 s a frame.
    public static class Time
    {
        public const float FrameTime = 1f / 30f;
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime => FrameTime * timeScale;
        public static float unscaledDeltaTime => FrameTime;
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeSinceLevelLoad => time;
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    // PlayerPrefs in persistentDataPath/PlayerPrefs.json, written at each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> prefs = new Dictionary<string, JsonElement>();
        static string file;
        internal static void Load(string path)
        {
            file = path; prefs = new Dictionary<string, JsonElement>();
            if (File.Exists(path)) prefs = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) ?? prefs;
        }
        static void Set(string key, object v) { prefs[key] = JsonSerializer.SerializeToElement(v); Save(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Number ? (e.TryGetInt32(out int i) ? i : (int)e.GetDouble()) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => prefs.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : defaultValue;
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static void DeleteKey(string key) { prefs.Remove(key); Save(); }
        public static void DeleteAll() { prefs.Clear(); Save(); }
        public static void Save() { if (file != null) File.WriteAllText(file, JsonSerializer.Serialize(prefs)); }
    }

    public static class SystemInfo
    {
        internal static string deviceId = "0";
        public static string deviceUniqueIdentifier => deviceId;
        public static string deviceModel => "StandIn Phone";
        public static string deviceName => "StandIn";
        public static string operatingSystem => "StandIn OS";
        public static int systemMemorySize => 4096;
        public static bool supportsGyroscope => true;
        public static bool supportsAccelerometer => true;
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width { get; set; } = 750;
        public static int height { get; set; } = 1334;
        /// <summary>
        /// dpi is fixed, and width, height and SetResolution only store values. In Unity, width and
        /// height are read-only and report the real window or device.
        /// </summary>
        public static float dpi => 326;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool fullScreen { get; set; } = true;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }
}
