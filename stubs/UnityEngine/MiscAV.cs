// Stand-in for Unity's audio, animation, colliders, asset bundles, IMGUI and Android Java calls: plain state that records
// what is played (no sound, no motion, no Java); Android calls print "AndroidJava: ..." and do nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1;
        public int samples => (int)(length * frequency);
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 1;
    }

    /// <summary>Plays nothing; playCount and lastPlayed record what would have sounded.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop, mute, playOnAwake = true;
        public int playCount { get; private set; }
        public AudioClip lastPlayed { get; private set; }
        float endTime = -1;
        public bool isPlaying => endTime >= 0 && (loop || Time.time < endTime);
        public float time { get; set; }
        public void Play() { playCount++; lastPlayed = clip; endTime = clip == null ? -1 : Time.time + clip.length; }
        /// <summary>
        /// The delay is ignored and the clip starts at once, as in PlayDelayed below, while Unity
        /// waits before sounding.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void PlayOneShot(AudioClip c, float volumeScale = 1) { playCount++; lastPlayed = c; }
        public void Stop() => endTime = -1;
        /// <summary>
        /// Pause is the same as Stop here and UnPause does nothing, so playback does not resume as
        /// it does in Unity.
        /// </summary>
        public void Pause() => endTime = -1;
        public void UnPause() { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
        public static bool pause { get; set; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
    }

    public sealed class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float length => clip != null ? clip.length : 0;
        public float speed { get; set; } = 1;
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public float weight { get; set; }
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    /// <summary>Legacy animation: one state a clip; Play/CrossFade record the playing state, which ends after its clip's length unless it loops.</summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        [SerializeField] AnimationClip m_Animation;
        [SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
        [SerializeField] WrapMode m_WrapMode;
        [SerializeField] bool m_PlayAutomatically = true;
        List<AnimationState> states;
        AnimationState playing;
        float endTime;

        List<AnimationState> States => states ??= m_Animations.Where(c => c != null)
            .Select(c => new AnimationState { clip = c, name = c.name, wrapMode = c.wrapMode }).ToList();
        public AnimationClip clip { get => m_Animation; set => m_Animation = value; }
        public WrapMode wrapMode { get => m_WrapMode; set => m_WrapMode = value; }
        public bool playAutomatically { get => m_PlayAutomatically; set => m_PlayAutomatically = value; }
        public AnimationState this[string name] => States.FirstOrDefault(s => s.name == name);
        public int GetClipCount() => States.Count;
        public IEnumerator GetEnumerator() => States.ToList().GetEnumerator();
        public void AddClip(AnimationClip c, string newName) { States.RemoveAll(s => s.name == newName); States.Add(new AnimationState { clip = c, name = newName }); }

        public bool isPlaying => playing != null && (playing.wrapMode == WrapMode.Loop || m_WrapMode == WrapMode.Loop || Time.time < endTime);
        public bool IsPlaying(string name) => isPlaying && playing.name == name;
        public bool Play() => Play(m_Animation != null ? m_Animation.name : States.FirstOrDefault()?.name);
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            var s = animation == null ? null : this[animation];
            if (s == null) return false;
            if (playing != null) playing.enabled = false;
            playing = s; s.enabled = true; s.time = 0; s.weight = 1;
            endTime = Time.time + s.length / Math.Max(0.0001f, Math.Abs(s.speed));
            return true;
        }
        /// <summary>
        /// Switches at once with no fade, and the fade length and play mode are ignored, while
        /// Unity blends over fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) => Play(animation, mode);
        public void Stop() { if (playing != null) playing.enabled = false; playing = null; }
        public void Stop(string name) { if (playing?.name == name) Stop(); }
    }

    /// <summary>Records the parameters and the state last played; nothing animates.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed { get; set; } = 1;
        public bool applyRootMotion { get; set; }
        public string playedState { get; private set; }
        /// <summary>
        /// Only the state name is kept; layer and normalizedTime are ignored.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => playedState = stateName;
        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters.Remove(name);
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1, 1, 1);
    }

    /// <summary>No Unity bundle is read here; WWW.assetBundle makes one whose main asset is a downloaded placeholder prefab.</summary>
    public class AssetBundle : Object
    {
        public Object mainAsset { get; set; }
        public void Unload(bool unloadAllLoadedObjects) { if (unloadAllLoadedObjects && mainAsset != null) DestroyImmediate(mainAsset); }
        /// <summary>
        /// The name is ignored: every call returns the main asset, where Unity looks the asset up
        /// by name.
        /// </summary>
        public Object LoadAsset(string name) => mainAsset;
        public T LoadAsset<T>(string name) where T : Object => mainAsset as T;
    }

    public sealed class GUILayoutOption { }

    /// <summary>Immediate-mode GUI draws nothing here.</summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static void Label(Rect position, string text) { }
        /// <summary>
        /// Always false, so no click is ever reported, unlike Unity, which returns true when the
        /// button is clicked; GUILayout.Button below does the same.
        /// </summary>
        public static bool Button(Rect position, string text) => false;
        public static void Box(Rect position, string text) { }
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
    }

    public class AndroidJavaObject : IDisposable
    {
        protected readonly string javaName;
        public AndroidJavaObject(string className, params object[] args) { javaName = className; Print("new " + className, args); }
        internal AndroidJavaObject(string name, bool quiet) => javaName = name;
        protected static void Print(string what, object[] args) =>
            Debug.Log("AndroidJava: " + what + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a?.ToString() ?? "null")) + ")");
        /// <summary>
        /// A call typed to return AndroidJavaObject gets a new, silent one named after the method
        /// or field; any other type gets its default (null, 0 or false), not a value from Java.
        /// </summary>
        static T Default<T>(string name) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name, true) : default;
        public void Call(string methodName, params object[] args) => Print(javaName + "." + methodName, args);
        public T Call<T>(string methodName, params object[] args) { Print(javaName + "." + methodName, args); return Default<T>(methodName); }
        public void CallStatic(string methodName, params object[] args) => Print(javaName + "." + methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) { Print(javaName + "." + methodName, args); return Default<T>(methodName); }
        public T Get<T>(string fieldName) => Default<T>(fieldName);
        public T GetStatic<T>(string fieldName) { Print(javaName + "." + fieldName, null); return Default<T>(fieldName); }
        public void Set<T>(string fieldName, T val) { }
        public void SetStatic<T>(string fieldName, T val) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) => Print("class " + className, null);
    }

    public class AndroidJavaProxy
    {
        public readonly string javaInterface;
        public AndroidJavaProxy(string javaInterface) => this.javaInterface = javaInterface;
    }
}
