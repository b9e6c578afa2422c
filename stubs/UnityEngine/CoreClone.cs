// Stand-in for Unity's Instantiate: clones a hierarchy with its serialized fields (public and [SerializeField]; for the
// engine's and plug-ins' own types also auto-property state), references into the source hierarchy pointing at the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class CoreClone
    {
        static readonly HashSet<Type> coreBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(object) };
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsStandIn(Type t) => t.Assembly == typeof(Object).Assembly || t.Assembly.GetName().Name == "Plugins";

        // The fields Unity would serialize: public or [SerializeField], not static, readonly or [NonSerialized]; for stand-in
        // types also the backing fields of auto-properties (their state lives there).
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !coreBases.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    bool backing = f.Name.StartsWith("<") && IsStandIn(t);
                    // Any public field is taken whatever its type. So a public Dictionary, which
                    // Unity does not serialize, reaches the clone as the same shared instance
                    // instead of the clone keeping its own initializer value as in Unity.
                    if (backing || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))))) list.Add(f);
                }
            return fieldCache[type] = list.ToArray();
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, (Vector3 pos, Quaternion rot)? at)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                // An asset such as a ScriptableObject is copied shallowly here, so reference
                // fields like lists stay shared with the original. Unity's Instantiate gives the
                // copy its own serialized data.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            GameObject root;
            bool saved = CoreLoop.loadingAsset;
            CoreLoop.loadingAsset = true;       // built outside the scene, then put in at once
            try { root = CloneObject(src, null, map, pairs); }
            finally { CoreLoop.loadingAsset = saved; }
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            root.name = src.name + "(Clone)";
            foreach (var g in root.Subtree(true))
            {
                g.isAsset = false;
                CoreLoop.behaviours.AddRange(g.components.OfType<MonoBehaviour>());
            }
            var t = root.transform;
            if (parent != null) { t.parentTransform = parent; parent.children.Add(t); }
            else CoreLoop.roots.Add(root);
            if (at is (Vector3 p, Quaternion r)) { t.position = p; t.rotation = r; }
            else if (worldSpace) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
            CoreLoop.Activate(root);
            return (Object)map[original];
        }

        static GameObject CloneObject(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name) { m_Active = src.m_Active, layer = src.layer, tag = src.tag };
            if (src.transform is RectTransform rt) Transform.MakeRect(g).CopyRect(rt);
            g.transform.CopyLocal(src.transform);
            if (parent != null) { g.transform.parentTransform = parent; parent.children.Add(g.transform); }
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (var c in src.components.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = g;
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                g.components.Add(nc);
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (var child in src.transform.children) CloneObject(child.gameObject, g.transform, map, pairs);
            return g;
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map, int depth = 0)
        {
            foreach (var f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }

        // Unity objects remapped into the clone, lists and arrays copied, [Serializable] plain classes deep-copied,
        // UnityEvents copied with their persistent calls remapped; other class instances shared.
        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case UnityEventBase ev: return ev.CopyWithRemap(o => map.TryGetValue(o, out var x) ? (Object)x : o);
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return arr;
            }
            var t = v.GetType();
            if (t.IsValueType || depth > 10) return v;
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in list) nl.Add(CopyValue(e, map, depth));
                return nl;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
            {
                var copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            return v;
        }
    }
}
