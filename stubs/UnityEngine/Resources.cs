// Stand-in for Unity's UnityEngine.Resources and TextAsset: files under <output>/Resources (engine not available here).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { _bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public byte[] bytes { get { return _bytes; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(_bytes); } }
        public long dataSize { get { return _bytes.LongLength; } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        private static Dictionary<string, string> index;

        private static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        /// <summary>The file for a resource path and extension; case-insensitive as in Unity.</summary>
        internal static string FindFile(string path, string extension)
        {
            if (index == null)
            {
                index = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (Directory.Exists(Root))
                    foreach (var f in Directory.GetFiles(Root, "*", SearchOption.AllDirectories))
                        index[Path.GetRelativePath(Root, f).Replace('\\', '/')] = f;
            }
            index.TryGetValue(path.Trim('/') + extension, out var file);
            return file;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = systemTypeInstance.FullName + "|" + path.ToLowerInvariant();
            if (cache.TryGetValue(key, out var hit) && hit) return hit;
            var obj = LoadNew(path, systemTypeInstance);
            if (obj != null) cache[key] = obj;
            return obj;
        }

        private static Object LoadNew(string path, Type type)
        {
            string name = Path.GetFileName(path);
            string json = FindFile(path, ".json");
            string raw = FindFile(path, ".bytes") ?? FindFile(path, ".txt");

            // An image file is a texture (its pixels are not read).
            if ((type == typeof(Object) || type == typeof(Texture) || type == typeof(Texture2D)) && FindFile(path, ".png") != null)
                return Blank(typeof(Texture2D), name);
            if (type == typeof(TextAsset) || (type == typeof(Object) && (raw != null || json != null)))
            {
                var file = raw ?? json;
                return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (json == null || type.IsAbstract) return null;
                var so = ScriptableObject.CreateQuiet(type);
                so.name = name;
                Json.Populate(so, File.ReadAllText(json));
                LifeCycle.CallPlain(so, "Awake");
                LifeCycle.CallPlain(so, "OnEnable");
                return so;
            }
            // A GameObject or untyped Object load that matched nothing above returns a fresh
            // placeholder even when no file exists for the path, so such loads never give null
            // here. Unity returns null for a missing resource.
            if (type == typeof(GameObject) || type == typeof(Object)) return GameObject.CreatePlaceholder(name);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                return GameObject.CreatePlaceholder(name).GetComponent(type);
            }
            if (type.IsAbstract) return null;
            var asset = Blank(type, name);
            if (asset != null && json != null) Json.Populate(asset, File.ReadAllText(json));
            return asset;
        }

        /// <summary>A blank asset (Sprite, Texture2D, AudioClip...).</summary>
        internal static Object Blank(Type type, string name)
        {
            if (type.IsAbstract || type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return null;
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            var dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir))
                {
                    var rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
                    var item = Load<T>(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length));
                    if (item != null) list.Add(item);
                }
            return list.ToArray();
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The asset is loaded before the request is returned, so the request is already
            // finished. Unity's request completes on a later frame.
            var request = new ResourceRequest { asset = Load(path, type) };
            request.Finish();
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Finish();
            return op;
        }

        /// <summary>
        /// This does nothing here, and the cache still holds the object. Unity releases the asset
        /// from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
