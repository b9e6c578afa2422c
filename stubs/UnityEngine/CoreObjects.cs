// Stand-in for Unity's object model (Object, Component, Behaviour, MonoBehaviour, GameObject): a scene of objects
// with Unity's null semantics for destroyed objects and the lifecycle calls run by CoreLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Mimics Unity's object model on plain C# objects: ids come from a static counter, equality
    /// treats destroyed objects as null, and cloning, destruction, lifecycle calls, coroutines,
    /// timers and method lookup are handed to CoreClone and CoreLoop.
    /// </summary>
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal string m_Name = "";
        internal bool m_Destroyed;

        public string name
        {
            get => this is Component c && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name;
            set { if (this is Component c && c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
        }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => id;

        // A destroyed object compares equal to null, as in Unity.
        public static implicit operator bool(Object o) => o != null;
        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || b.m_Destroyed;
            if (b is null) return a.m_Destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && m_Destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static Object Instantiate(Object original) => CoreClone.Instantiate(original, null, false, null);
        public static Object Instantiate(Object original, Transform parent) => CoreClone.Instantiate(original, parent, false, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => CoreClone.Instantiate(original, parent, instantiateInWorldSpace, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => CoreClone.Instantiate(original, null, true, (position, rotation));
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => CoreClone.Instantiate(original, parent, true, (position, rotation));
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t) { if (obj != null) CoreLoop.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (obj != null) CoreLoop.DestroyNow(obj); }
        /// <summary>
        /// allowDestroyingAssets is ignored in this stub; Unity refuses to destroy an asset unless
        /// it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => DestroyImmediate(obj);
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which keeps the target alive across scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        // Active objects of the scene (components on active objects), as Unity's FindObjectsOfType.
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var root in CoreLoop.roots.ToArray())
                if (root.activeInHierarchy)
                {
                    if (type.IsInstanceOfType(root)) found.Add(root);
                    found.AddRange(root.GetComponentsInChildren(type, false));
                }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.tag == t;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type t) => gameObject.GetComponent(t);
        public Component GetComponent(string type) => gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T c) => gameObject.TryGetComponent(out c);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public Component[] GetComponents(Type t) => gameObject.GetComponents(t);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type t, bool includeInactive = false) => gameObject.GetComponentInChildren(t, includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => gameObject.GetComponentsInChildren(t, includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObject.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.SendMessage(methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, null, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.SendMessageUpwards(methodName, value, options);
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.BroadcastMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour m && gameObject != null && gameObject.activeInHierarchy)
                {
                    if (value) CoreLoop.Wake(m); else CoreLoop.Disable(m);
                }
            }
        }
        public bool isActiveAndEnabled => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnableCalled, started;
        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine) => CoreLoop.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = CoreLoop.FindMethod(GetType(), methodName, value == null ? 0 : 1, value);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return CoreLoop.StartCoroutine(this, (IEnumerator)m.Invoke(this, value == null ? null : new[] { value }), methodName);
        }
        public void StopCoroutine(IEnumerator routine) => CoreLoop.StopCoroutines(this, c => c.root == routine);
        public void StopCoroutine(Coroutine routine) => CoreLoop.StopCoroutines(this, c => c == routine);
        public void StopCoroutine(string methodName) => CoreLoop.StopCoroutines(this, c => c.method == methodName);
        public void StopAllCoroutines() => CoreLoop.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => CoreLoop.AddTimer(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => CoreLoop.AddTimer(this, methodName, time, repeatRate);
        public void CancelInvoke() => CoreLoop.timers.RemoveAll(t => t.owner == (object)this);
        public void CancelInvoke(string methodName) => CoreLoop.timers.RemoveAll(t => t.owner == (object)this && t.method == methodName);
        public bool IsInvoking() => CoreLoop.timers.Any(t => t.owner == (object)this);
        public bool IsInvoking(string methodName) => CoreLoop.timers.Any(t => t.owner == (object)this && t.method == methodName);
        public static void print(object message) => Debug.Log(message);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true, isAsset;
        public Transform transform { get; internal set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            m_Name = name;
            isAsset = CoreLoop.loadingAsset;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.m_GameObject = this;
            this.components.Add(transform);
            if (!isAsset) CoreLoop.roots.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored in this stub; Unity reports an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted in this stub, unlike Unity, whose tag setter throws for a tag not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string t) => tag == t;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => !isAsset && ActiveChain;
        internal bool ActiveChain => m_Active && (transform.parentTransform == null || transform.parentTransform.gameObject.ActiveChain);
        public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            if (m_Active == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            m_Active = value;
            CoreLoop.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            if (t == typeof(Transform)) return transform;
            if (t == typeof(RectTransform)) return transform is RectTransform r ? r : Transform.MakeRect(this);
            foreach (RequireComponent req in t.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(t, true);
            c.m_GameObject = this;
            components.Add(c);
            if (c is MonoBehaviour m && !isAsset)
            {
                CoreLoop.behaviours.Add(m);
                if (activeInHierarchy) CoreLoop.Wake(m);
            }
            return c;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
        public Component GetComponent(Type t) { foreach (var c in components) if (t.IsInstanceOfType(c)) return c; return null; }
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);
        public bool TryGetComponent<T>(out T c) { c = GetComponent<T>(); return c != null; }
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public Component[] GetComponents(Type t) => components.Where(t.IsInstanceOfType).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        // Depth-first over this object and its children; inactive objects only with includeInactive.
        internal IEnumerable<GameObject> Subtree(bool includeInactive)
        {
            if (!includeInactive && !ActiveChain) yield break;
            yield return this;
            foreach (var child in transform.children.ToArray())
                foreach (var g in child.gameObject.Subtree(includeInactive)) yield return g;
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type t, bool includeInactive = false) => GetComponentsInChildren(t, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Subtree(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => Subtree(includeInactive).SelectMany(g => g.GetComponents(t)).ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }

        IEnumerable<GameObject> Ancestry(bool includeInactive)
        {
            for (var t = transform; t != null; t = t.parentTransform)
                if (includeInactive || t.gameObject.ActiveChain) yield return t.gameObject;
        }
        public T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => Ancestry(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();

        // Active objects only; a name with '/' is a path from a root object.
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            string path = name.TrimStart('/');
            string[] parts = path.Split(new[] { '/' }, 2);
            foreach (var root in CoreLoop.roots.ToArray())
            {
                if (!root.activeInHierarchy) continue;
                if (name.Contains("/"))
                {
                    if (root.name != parts[0]) continue;
                    var t = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                else
                {
                    var g = root.Subtree(false).FirstOrDefault(x => x.name == name);
                    if (g != null) return g;
                }
            }
            return null;
        }
        /// <summary>
        /// A tag that is not defined just finds nothing in this stub, unlike Unity, which throws
        /// for it.
        /// </summary>
        public static GameObject FindWithTag(string tag) => CoreLoop.roots.ToArray().SelectMany(r => r.Subtree(false)).FirstOrDefault(g => g.tag == tag);
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => CoreLoop.roots.ToArray().SelectMany(r => r.Subtree(false)).Where(g => g.tag == tag).ToArray();

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Send(new[] { this }, methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Send(Ancestry(false), methodName, value, options);
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Send(Subtree(false), methodName, value, options);

        static void Send(IEnumerable<GameObject> targets, string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var g in targets.ToArray())
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    var t = mb.GetType();
                    var m = value == null ? CoreLoop.FindMethod(t, methodName, 0) ?? CoreLoop.FindMethod(t, methodName, 1) : CoreLoop.FindMethod(t, methodName, 1, value) ?? CoreLoop.FindMethod(t, methodName, 0);
                    if (m == null) continue;
                    received = true;
                    CoreLoop.Call(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
                }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum Space { World, Self }
    [Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
}
