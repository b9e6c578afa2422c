// Stand-in for Unity's player loop: the scene's objects, the lifecycle calls (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy) found by reflection, coroutines, Invoke timers and queued destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class CoreLoop
    {
        internal sealed class Timer { public MonoBehaviour owner; public string method; public double due; public float repeat; }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Timer> timers = new List<Timer>();
        static readonly List<(Object obj, double due)> destroyQueue = new List<(Object, double)>();
        internal static bool loadingAsset;      // objects made now belong to a prefab asset, outside the scene
        internal static double now;             // simulated seconds (Time.time as a double)
        static bool inFrame;                    // Time.frameCount is the running frame's number (it counts from 1)
        const double Eps = 1e-6;

        // ---- methods found by reflection (private ones and base classes' too), cached per type
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> magic = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int paramCount, object arg = null)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.Name != name) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == paramCount && (paramCount == 0 || (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))))
                        return m;
                }
            return null;
        }

        static object CallMagic(MonoBehaviour mb, string name)
        {
            var key = (mb.GetType(), name);
            if (!magic.TryGetValue(key, out var m)) magic[key] = m = FindMethod(mb.GetType(), name, 0);
            return m == null ? null : Call(mb, m, null);
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Report(e.InnerException, target, m.Name); return null; }
        }

        internal static void Report(Exception e, object where, string what)
        {
            // Each caught exception is always written to standard error and also passed to
            // Debug.LogException, which prints only in verbose mode. Unity logs an uncaught script
            // exception once.
            Console.Error.WriteLine("Exception in " + (where is Object o ? o.GetType().Name + " (" + o.name + ")" : where?.ToString()) + "." + what + ": " + e);
            Debug.LogException(e);
        }

        // ---- activation
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (!wasActive && isActive) Activate(go);
            else if (wasActive && !isActive) Deactivate(go);
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour m) Wake(m);
            foreach (var child in go.transform.children.ToArray()) if (child.gameObject.m_Active) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour m) { Disable(m); StopCoroutines(m, _ => true); }
            foreach (var child in go.transform.children.ToArray()) if (child.gameObject.m_Active) Deactivate(child.gameObject);
        }

        // Awake once when the object is first active, OnEnable each time the component becomes active and enabled.
        internal static void Wake(MonoBehaviour m)
        {
            if (m.m_Destroyed || !m.gameObject.activeInHierarchy) return;
            if (!m.awoken) { m.awoken = true; CallMagic(m, "Awake"); }
            if (m.m_Enabled && !m.onEnableCalled && !m.m_Destroyed && m.gameObject.activeInHierarchy) { m.onEnableCalled = true; CallMagic(m, "OnEnable"); }
        }

        internal static void Disable(MonoBehaviour m)
        {
            if (m.onEnableCalled) { m.onEnableCalled = false; CallMagic(m, "OnDisable"); }
        }

        // ---- destroy
        internal static void QueueDestroy(Object obj, float delay) => destroyQueue.Add((obj, now + delay));

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy) Deactivate(go);
                    var all = go.Subtree(true).ToList();
                    foreach (var m in all.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                        if (m.awoken && !m.m_Destroyed) CallMagic(m, "OnDestroy");
                    go.transform.Detach();
                    foreach (var g in all) { g.m_Destroyed = true; foreach (var c in g.components) Forget(c); }
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not allowed (" + t.name + ")");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb) { Disable(mb); if (mb.awoken) CallMagic(mb, "OnDestroy"); }
                    c.gameObject.components.Remove(c);
                    Forget(c);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour m) { StopCoroutines(m, _ => true); timers.RemoveAll(t => t.owner == (object)m); }
        }

        // ---- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, root = routine, method = method };
            co.stack.Push(routine);
            routines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (var co in routines.ToArray())
                if (co.owner == (object)mb && !co.done && which(co)) { co.done = true; routines.Remove(co); }
        }

        // Runs the coroutine to its next yield and sets what it waits for.
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e, co.owner, "coroutine"); more = false; co.stack.Clear(); }
                if (co.done) return;
                if (!more)
                {
                    if (co.stack.Count > 0) co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                co.until = null; co.endOfFrame = false; co.frame = Time.frameCount + 1;
                switch (y)
                {
                    case IEnumerator nested: co.stack.Push(nested); continue;   // also CustomYieldInstruction (WWW): MoveNext is keepWaiting
                    case WaitForSeconds w: double at = now + w.seconds; co.until = () => now >= at - Eps; break;
                    // Unity resumes these after rendering the frame; here they resume after
                    // LateUpdate. If yielded while no frame is running, the coroutine waits for
                    // the next frame's end.
                    case WaitForEndOfFrame _: co.endOfFrame = true; co.frame = inFrame ? Time.frameCount : Time.frameCount + 1; break;
                    case AsyncOperation op: co.until = () => op.isDone; break;
                    case Coroutine c: if (c.done) break; co.until = () => c.done; c.waiters.Add(co); break;
                    case null: break;
                    default: co.until = Poll(y); break;
                }
                return;
            }
        }

        // A coroutine waiting for this one goes on at once when it ends.
        static void Finish(Coroutine co)
        {
            co.done = true;
            routines.Remove(co);
            foreach (var w in co.waiters.ToArray()) if (!w.done && w.until != null) { w.until = null; Advance(w); }
            co.waiters.Clear();
        }

        // Any other yielded object with an isDone (AsyncOperation) or keepWaiting property is waited on.
        static Func<bool> Poll(object y)
        {
            var props = y.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => p.PropertyType == typeof(bool)).ToList();
            var isDone = props.FirstOrDefault(p => p.Name == "isDone");
            if (isDone != null) return () => (bool)isDone.GetValue(y);
            var keep = props.FirstOrDefault(p => p.Name == "keepWaiting");
            if (keep != null) return () => !(bool)keep.GetValue(y);
            return null;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in routines.ToArray())
            {
                if (co.done || co.endOfFrame != endOfFrame || Time.frameCount < co.frame) continue;
                if (co.owner.m_Destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; routines.Remove(co); continue; }
                bool ready;
                try { ready = co.until == null || co.until(); }
                catch (Exception e) { Report(e, co.owner, "coroutine wait"); ready = true; }
                if (ready) Advance(co);
            }
        }

        // ---- Invoke timers
        internal static void AddTimer(MonoBehaviour mb, string method, float delay, float repeat)
        {
            if (FindMethod(mb.GetType(), method, 0) == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + method + " couldn't be called."); return; }
            timers.Add(new Timer { owner = mb, method = method, due = now + delay, repeat = repeat });
        }

        static void RunTimers()
        {
            foreach (var t in timers.ToArray())
            {
                if (!timers.Contains(t) || now < t.due - Eps) continue;
                if (t.repeat > 0) t.due += t.repeat; else timers.Remove(t);
                Call(t.owner, FindMethod(t.owner.GetType(), t.method, 0), null);
            }
        }

        // ---- one frame
        static void ForEachRunning(string method)
        {
            foreach (var m in behaviours.ToArray())
                if (m.started && !m.m_Destroyed && m.isActiveAndEnabled) CallMagic(m, method);
        }

        internal static void Frame(Action beforeFrame)
        {
            Time.frameCount++;
            inFrame = true;
            try { beforeFrame?.Invoke(); } catch (Exception e) { Report(e, "EngineHost", "BeforeFrame"); }
            Input.BeginFrame();
            foreach (var m in behaviours.ToArray())
                if (!m.started && !m.m_Destroyed && m.isActiveAndEnabled)
                {
                    m.started = true;
                    if (CallMagic(m, "Start") is IEnumerator e) StartCoroutine(m, e, "Start");
                }
            // Only Start, Update and LateUpdate are called each frame. Unlike Unity, there is no
            // FixedUpdate at fixedDeltaTime steps, no OnGUI, no OnApplicationPause and no physics
            // messages.
            ForEachRunning("Update");
            RunCoroutines(false);
            RunTimers();
            ForEachRunning("LateUpdate");
            RunCoroutines(true);
            for (int pass = 0; pass < 100; pass++)
            {
                var due = destroyQueue.Where(d => d.due <= now + Eps).ToList();
                if (due.Count == 0) break;
                destroyQueue.RemoveAll(d => d.due <= now + Eps);
                foreach (var d in due) DestroyNow(d.obj);
            }
            behaviours.RemoveAll(m => m.m_Destroyed);
            inFrame = false;
        }

        // Fresh world: every object goes without callbacks.
        internal static void Clear()
        {
            // Unity calls OnDisable and OnDestroy when a scene unloads. Here the objects are only
            // flagged as destroyed, and queued destroys, timers and coroutines are dropped.
            foreach (var root in roots.ToArray())
                foreach (var g in root.Subtree(true)) { g.m_Destroyed = true; foreach (var c in g.components) c.m_Destroyed = true; }
            roots.Clear(); behaviours.Clear(); routines.Clear(); timers.Clear(); destroyQueue.Clear();
            loadingAsset = false; now = 0;
        }
    }
}
