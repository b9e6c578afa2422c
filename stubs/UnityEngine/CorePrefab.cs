// Stand-in for Unity's prefab assets: builds a GameObject hierarchy from prefab JSON (name, active, components
// by type name with their fields, children) and fills the fields a prefab leaves out with placeholders standing
// in for the missing art.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class CorePrefab
    {
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        // A prefab asset: outside the scene, no Awake/OnEnable until instantiated.
        internal static GameObject Load(string json, string assetName)
        {
            using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            bool saved = CoreLoop.loadingAsset;
            CoreLoop.loadingAsset = true;
            try
            {
                var given = new List<(Component c, JsonElement fields)>();
                var root = Build(doc.RootElement, null, given, assetName);
                var explicitFields = new HashSet<(Component, string)>();
                foreach (var (c, fields) in given)
                    foreach (var p in fields.EnumerateObject())
                    {
                        explicitFields.Add((c, p.Name));
                        SetMember(c, p.Name, p.Value, root);
                    }
                FillAll(root, explicitFields);
                return root;
            }
            catch (Exception e) when (!e.Message.StartsWith("prefab "))
            {
                throw new InvalidOperationException("prefab " + assetName + ": " + e.Message, e);
            }
            finally { CoreLoop.loadingAsset = saved; }
        }

        static GameObject Build(JsonElement e, GameObject parent, List<(Component, JsonElement)> given, string assetName)
        {
            // Under a RectTransform (UI) an object has one too, as the editor makes them.
            string name = e.TryGetProperty("name", out var n) ? n.GetString() : assetName ?? "GameObject";
            var go = parent != null && parent.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            if (e.TryGetProperty("active", out var a)) go.m_Active = a.GetBoolean();
            if (e.TryGetProperty("components", out var comps))
                foreach (var p in comps.EnumerateObject())
                {
                    var type = FindType(p.Name) ?? throw new InvalidOperationException("unknown component type " + p.Name);
                    var c = go.GetComponent(type) ?? go.AddComponent(type);
                    if (p.Value.ValueKind == JsonValueKind.Object) given.Add((c, p.Value));
                }
            if (e.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateArray()) Build(child, go, given, null);
            return go;
        }

        // A component type by simple or full name: the scripts first, then the plug-ins, the engine and any other assembly.
        static Type FindType(string name)
        {
            if (typeCache.TryGetValue(name, out var t)) return t;
            foreach (var an in new[] { "Assembly-CSharp", "Plugins" })
                try { AppDomain.CurrentDomain.Load(an); } catch (Exception) { }
            var order = new[] { "Assembly-CSharp", "Plugins", "UnityEngine" };
            int Rank(Assembly a) { int i = Array.IndexOf(order, a.GetName().Name); return i < 0 ? order.Length : i; }
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().OrderBy(Rank))
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(x => x != null).ToArray(); }
                t = types.FirstOrDefault(x => typeof(Component).IsAssignableFrom(x) && (x.Name == name || x.FullName == name || x.FullName.Replace('+', '.') == name));
                if (t != null) break;
            }
            return typeCache[name] = t;
        }

        // ---- values
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static void SetMember(object target, string name, JsonElement v, GameObject root)
        {
            var type = target.GetType();
            var f = CoreClone.SerializedFields(type).FirstOrDefault(x => x.Name == name);
            if (f != null) { f.SetValue(target, Convert(v, f.FieldType, root, f.GetValue(target))); return; }
            var p = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            if (p == null) throw new InvalidOperationException("no field " + name + " on " + type.Name);
            var value = Convert(v, p.PropertyType, root, p.CanRead ? p.GetValue(target) : null);
            if (p.CanWrite) p.SetValue(target, value);
        }

        static object Convert(JsonElement v, Type t, GameObject root, object existing = null)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.Number ? v.GetDouble() != 0 : v.GetBoolean();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            if (typeof(UnityEventBase).IsAssignableFrom(t) && v.ValueKind == JsonValueKind.Array)
            {
                var ev = (UnityEventBase)(existing ?? Activator.CreateInstance(t, true));
                foreach (var call in v.EnumerateArray())
                    ev.AddPersistentCall(Reference(call.GetProperty("target").GetString(), typeof(GameObject), root),
                        call.GetProperty("method").GetString(), call.TryGetProperty("arg", out var arg) ? Loose(arg, root) : null);
                return ev;
            }
            if (v.ValueKind == JsonValueKind.Array && !t.IsArray && !(typeof(IList).IsAssignableFrom(t)))
            {
                var f = v.EnumerateArray().Select(x => x.GetSingle()).ToArray();
                float At(int i, float d = 0) => i < f.Length ? f[i] : d;
                if (t == typeof(Vector2)) return new Vector2(At(0), At(1));
                if (t == typeof(Vector3)) return new Vector3(At(0), At(1), At(2));
                if (t == typeof(Vector4)) return new Vector4(At(0), At(1), At(2), At(3));
                if (t == typeof(Color)) return new Color(At(0), At(1), At(2), At(3, 1));
                if (t == typeof(Color32)) return (Color32)new Color(At(0), At(1), At(2), At(3, 1));
                if (t == typeof(Rect)) return new Rect(At(0), At(1), At(2), At(3));
                if (t == typeof(Quaternion)) return f.Length == 4 ? new Quaternion(f[0], f[1], f[2], f[3]) : Quaternion.Euler(At(0), At(1), At(2));
            }
            if (typeof(Object).IsAssignableFrom(t)) return Reference(v.GetString(), t, root);
            if (t.IsArray)
            {
                var items = v.EnumerateArray().Select(x => Convert(x, t.GetElementType(), root)).ToArray();
                var arr = Array.CreateInstance(t.GetElementType(), items.Length);
                Array.Copy(items, arr, items.Length);
                return arr;
            }
            if (typeof(IList).IsAssignableFrom(t) && t.IsGenericType)
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var x in v.EnumerateArray()) list.Add(Convert(x, t.GetGenericArguments()[0], root));
                return list;
            }
            if (v.ValueKind == JsonValueKind.Object)
            {
                var obj = existing ?? Activator.CreateInstance(t, true);
                foreach (var p in v.EnumerateObject()) SetMember(obj, p.Name, p.Value, root);
                return obj;
            }
            throw new InvalidOperationException("cannot read " + v.GetRawText() + " as " + t.Name);
        }

        // "@path" (the GameObject under the prefab root, "@." the root, or its component of type t) or "prefab:NAME".
        static Object Reference(string s, Type t, GameObject root)
        {
            GameObject go;
            if (s.StartsWith("prefab:")) go = Resources.Load<GameObject>(s.Substring(7)) ?? throw new InvalidOperationException("no prefab " + s);
            else if (s.StartsWith("@")) go = (s == "@." ? root.transform : root.transform.Find(s.Substring(1)))?.gameObject ?? throw new InvalidOperationException("no object at " + s);
            else throw new InvalidOperationException("a reference is \"@path\" or \"prefab:NAME\", not " + s);
            if (t == typeof(GameObject) || t == typeof(Object)) return go;
            return go.GetComponent(t) ?? go.AddComponent(t);
        }

        // A UnityEvent call's argument: "@path" a GameObject, other JSON as number, string or bool.
        static object Loose(JsonElement v, GameObject root)
        {
            switch (v.ValueKind)
            {
                case JsonValueKind.String: var s = v.GetString(); return s.StartsWith("@") || s.StartsWith("prefab:") ? Reference(s, typeof(GameObject), root) : s;
                case JsonValueKind.Number: return v.TryGetInt32(out int i) ? i : (object)v.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        // ---- placeholders for fields left out
        internal static void FillAll(GameObject go, HashSet<(Component, string)> explicitFields = null)
        {
            foreach (var g in go.Subtree(true).ToList())
                foreach (var c in g.components.ToList()) Fill(c, explicitFields, 0);
        }

        // Only the scripts' and plug-ins' components: the engine's own fields stay as they are.
        static void Fill(Component c, HashSet<(Component, string)> explicitFields, int depth)
        {
            if (c.GetType().Assembly == typeof(Object).Assembly || depth > 8) return;
            foreach (var f in CoreClone.SerializedFields(c.GetType()))
            {
                if (f.IsInitOnly || f.Name.StartsWith("<") || (explicitFields != null && explicitFields.Contains((c, f.Name)))) continue;
                var cur = f.GetValue(c);
                if (cur is Object o ? o != null : cur != null) continue;
                var v = Placeholder(c.gameObject, f.Name, f.FieldType, explicitFields, depth);
                if (v != null) f.SetValue(c, v);
            }
        }

        static object Placeholder(GameObject go, string name, Type t, HashSet<(Component, string)> explicitFields, int depth)
        {
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (!typeof(Object).IsAssignableFrom(t) || t == typeof(Object) || t.IsAbstract || t.IsInterface) return null;
            // Unity would leave an unset reference null after loading. In this stub a GameObject,
            // Transform or RectTransform field instead points at the nearest child named like the
            // field, and that child is created if none exists.
            if (t == typeof(GameObject) || t == typeof(Transform) || t == typeof(RectTransform))
            {
                var child = (Child(go, name) ?? NewChild(go, name)).gameObject;
                return t == typeof(GameObject) ? child : (object)child.AddComponent(t);
            }
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
                var named = Child(go, name);
                if (named != null && named.GetComponent(t) is Component have) return have;
                if (named == null)
                {
                    var holder = go.GetComponentsInParent<Component>(true).FirstOrDefault(t.IsInstanceOfType);
                    if (holder != null) return holder;
                }
                var target = named?.gameObject ?? NewChild(go, name).gameObject;
                var added = target.AddComponent(t);
                foreach (var c in target.components.ToList()) Fill(c, explicitFields, depth + 1);
                return added;
            }
            // Sprites, textures, materials, clips and other assets: blank instances.
            return t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : null;
        }

        // The nearest descendant named like the field: exact name first, then ignoring case.
        static Transform Child(GameObject go, string name)
        {
            foreach (var cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                var queue = new Queue<Transform>(go.transform.children);
                while (queue.Count > 0)
                {
                    var t = queue.Dequeue();
                    if (string.Equals(t.name, name, cmp)) return t;
                    foreach (var c in t.children) queue.Enqueue(c);
                }
            }
            return null;
        }

        static Transform NewChild(GameObject go, string name)
        {
            bool saved = CoreLoop.loadingAsset;
            CoreLoop.loadingAsset = go.isAsset;
            try
            {
                var child = go.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
                child.transform.SetParent(go.transform, false);
                return child.transform;
            }
            finally { CoreLoop.loadingAsset = saved; }
        }
    }
}
