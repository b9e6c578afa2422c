// Stand-in for Unity's Resources: loads assets from the resources folder the host sets (EngineHost.Reset):
// .txt/.bytes/.json a TextAsset, .png/.jpg a Texture2D, .prefab a prefab asset (JSON, see CorePrefab). Each asset is cached.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static string root = "Resources";
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExt = { ".txt", ".bytes", ".json" }, imageExt = { ".png", ".jpg", ".jpeg" };
        internal static void Reset(string folder) { root = folder; cache.Clear(); }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance ?? typeof(Object);
            var file = Find(path, type);
            if (file == null) return null;
            if (!cache.TryGetValue(file, out var asset))
                cache[file] = asset = Read(file);
            if (typeof(Component).IsAssignableFrom(type)) return (asset as GameObject)?.GetComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        // path.* under the root (names compared ignoring case), the file kind chosen by the asked type.
        static string Find(string path, Type type)
        {
            path = path.Replace('\\', '/').Trim('/');
            var dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(path);
            bool prefab = typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type), text = typeof(TextAsset) == type, image = typeof(Texture).IsAssignableFrom(type);
            bool any = !prefab && !text && !image;
            return Directory.GetFiles(dir)
                .Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                .Where(f =>
                {
                    string ext = Path.GetExtension(f).ToLowerInvariant();
                    return (ext == ".prefab" && (prefab || any)) || (textExt.Contains(ext) && (text || any)) || (imageExt.Contains(ext) && (image || any));
                })
                .OrderBy(f => Path.GetFileNameWithoutExtension(f) == name ? 0 : 1).FirstOrDefault();
        }

        static Object Read(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(file);
            if (ext == ".prefab") return CorePrefab.Load(File.ReadAllText(file), name);
            if (imageExt.Contains(ext))
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(File.ReadAllBytes(file));
                tex.name = name;
                return tex;
            }
            return new TextAsset(File.ReadAllBytes(file)) { name = name };
        }

        /// <summary>
        /// Does nothing here, so the asset stays in the cache; Unity unloads the asset's data from
        /// memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        /// <summary>
        /// Unloads nothing and leaves the cache as it is; Unity frees the assets no longer
        /// referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}
