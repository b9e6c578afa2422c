// Stand-in for Unity's UnityEngine.Events (UnityEvent with runtime listeners and persistent, inspector-set calls).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        sealed class PersistentCall { public Object target; public string method; public object arg; }
        List<PersistentCall> persistent = new List<PersistentCall>();
        List<Delegate> runtime = new List<Delegate>();

        public int GetPersistentEventCount() => persistent.Count;
        public string GetPersistentMethodName(int index) => persistent[index].method;
        public Object GetPersistentTarget(int index) => persistent[index].target;
        public void RemoveAllListeners() => runtime.Clear();

        /// <summary>Adds a call as the inspector would: methodName on target (a GameObject: its first component having it).</summary>
        public void AddPersistentCall(Object target, string methodName, object argument) =>
            persistent.Add(new PersistentCall { target = target, method = methodName, arg = argument });

        /// <summary>Copy for Instantiate: persistent targets and Object arguments remapped, runtime listeners dropped.</summary>
        public UnityEventBase CopyWithRemap(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.runtime = new List<Delegate>();
            copy.persistent = persistent.Select(p => new PersistentCall
            { target = p.target == null ? null : remap(p.target), method = p.method, arg = p.arg is Object o && o != null ? remap(o) : p.arg }).ToList();
            return copy;
        }

        protected IEnumerable<T> InvokeAll<T>(Type argType, params object[] args) where T : Delegate
        {
            foreach (var p in persistent.ToArray())
                try { InvokePersistent(p, argType, args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            return runtime.ToArray().OfType<T>();
        }
        protected void Add(Delegate d) => runtime.Add(d);
        protected void Remove(Delegate d) => runtime.RemoveAll(x => x.Equals(d));

        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static IEnumerable<MethodInfo> Methods(object o, string name)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(Flags | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1) yield return m;
        }

        static void InvokePersistent(PersistentCall p, Type argType, object[] args)
        {
            if (p.target == null || string.IsNullOrEmpty(p.method)) return;
            object target = p.target;
            if (p.target is GameObject go)
                target = go.GetComponents<Component>().FirstOrDefault(c => Methods(c, p.method).Any());
            if (target == null) { Debug.LogWarning("UnityEvent: 找不到方法 " + p.method); return; }
            var methods = Methods(target, p.method).ToList();
            if (p.arg != null)
                foreach (var m in methods.Where(m => m.GetParameters().Length == 1))
                    if (TryConvert(p.arg, m.GetParameters()[0].ParameterType, out var v)) { m.Invoke(target, new[] { v }); return; }
            if (args.Length == 1)
                foreach (var m in methods.Where(m => m.GetParameters().Length == 1))
                    if (m.GetParameters()[0].ParameterType.IsAssignableFrom(argType)) { m.Invoke(target, args); return; }
            var none = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (none != null) none.Invoke(target, null);
            else Debug.LogWarning("UnityEvent: 方法参数不符 " + p.method);
        }

        static bool TryConvert(object v, Type t, out object result)
        {
            result = v;
            if (t.IsInstanceOfType(v)) return true;
            if (v is GameObject g && typeof(Component).IsAssignableFrom(t)) { result = g.GetComponent(t); return result != null; }
            if (v is Component c && t == typeof(GameObject)) { result = c.gameObject; return true; }
            try
            {
                if (t.IsEnum) { result = v is string s ? Enum.Parse(t, s) : Enum.ToObject(t, v); return true; }
                if (v is IConvertible && (t.IsPrimitive || t == typeof(string))) { result = Convert.ChangeType(v, t); return true; }
            }
            catch (Exception) { }
            return false;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (var d in InvokeAll<UnityAction>(null)) d(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (var d in InvokeAll<UnityAction<T0>>(typeof(T0), arg0)) d(arg0); }
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        /// <summary>
        /// Persistent calls get neither event argument here, only a stored argument or none. Unity
        /// can bind persistent methods that take both event arguments.
        /// </summary>
        public void Invoke(T0 arg0, T1 arg1) { foreach (var d in InvokeAll<UnityAction<T0, T1>>(null, arg0, arg1)) d(arg0, arg1); }
    }

    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (var d in InvokeAll<UnityAction<T0, T1, T2>>(null, arg0, arg1, arg2)) d(arg0, arg1, arg2); }
    }
}
