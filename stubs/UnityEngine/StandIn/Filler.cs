// Stand-in for Unity's scene data: fills a new component's serialized fields as a scene would (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine.StandIn
{
    internal static class Filler
    {
        private const int MaxDepth = 4;
        private static readonly Assembly stubs = typeof(Object).Assembly;
        private static readonly List<Type> chain = new List<Type>();
        private static readonly Dictionary<Type, JObject> componentData = new Dictionary<Type, JObject>();
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Resources/Components/&lt;Type&gt;.json (or the given entry) first, then every serialized field still null.</summary>
        internal static void Fill(Component c, JObject data)
        {
            Type t = c.GetType();
            if (t.Assembly == stubs || chain.Count >= MaxDepth) return;
            chain.Add(t);
            try
            {
                var json = data ?? ComponentData(t);
                if (json != null) AddComponents(c.gameObject, json);
                if (json != null) Populate(c, json, c.gameObject);
                FillObject(c, c.gameObject);
            }
            catch (Exception e) { Debug.LogException(e); }
            finally { chain.RemoveAt(chain.Count - 1); }
        }

        private static JObject ComponentData(Type t)
        {
            if (!componentData.TryGetValue(t, out var o))
            {
                var file = Resources.FindFile("Components/" + t.Name, ".json");
                o = file == null ? null : JObject.Parse(File.ReadAllText(file));
                componentData[t] = o;
            }
            return o;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0 || f.Name.Contains("<")) return false;
            if (f.IsDefined(typeof(HideInInspector), true)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t.Assembly != stubs; t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if (IsSerialized(f)) yield return f;
        }

        private static FieldInfo FindField(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                var f = t.GetField(name, Fields);
                if (f != null && !f.IsStatic) return f;
            }
            return null;
        }

        private static bool IsSceneRef(Type t) { return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t); }

        private static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        /// <summary>Plain values by the serializer; scene references become child objects, one per entry.</summary>
        private static void Populate(object target, JObject json, GameObject host)
        {
            foreach (var prop in json.Properties())
            {
                if (prop.Name.StartsWith("$")) continue;
                var f = FindField(target.GetType(), prop.Name);
                if (f == null) { Debug.LogWarning("Components data: " + target.GetType().Name + " has no field " + prop.Name); continue; }
                Type ft = f.FieldType, elem = ElementType(ft);
                if (elem != null && IsSceneRef(elem) && prop.Value is JArray arr)
                {
                    var items = Array.CreateInstance(elem, arr.Count);
                    for (int i = 0; i < arr.Count; i++) items.SetValue(SceneRef(elem, f.Name + "[" + i + "]", host, arr[i] as JObject), i);
                    if (ft.IsArray) f.SetValue(target, items);
                    else { var list = (IList)Activator.CreateInstance(ft); foreach (var x in items) list.Add(x); f.SetValue(target, list); }
                }
                else if (IsSceneRef(ft) && prop.Value is JObject one) f.SetValue(target, SceneRef(ft, f.Name, host, one));
                else f.SetValue(target, Json.ToObject(prop.Value, ft));
            }
        }

        private static object SceneRef(Type type, string name, GameObject host, JObject entry)
        {
            // "$type" picks the concrete component for a field of a base type (ShopArticleList.ArticlePrefab...).
            // On a GameObject or Transform field, "$type" and "$components" add game components to the new object.
            if (entry != null && entry["$type"] != null)
            {
                var named = Json.FindType((string)entry["$type"]);
                if (named != null && type.IsAssignableFrom(named)) type = named;
                else if (named != null && (type == typeof(GameObject) || typeof(Transform).IsAssignableFrom(type)))
                    entry["$components"] = new JArray((string)entry["$type"]);
            }
            bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            var go = prefab ? GameObject.CreatePlaceholder(name) : GameObject.CreateChild(name, host.transform);
            if (type == typeof(GameObject) || typeof(Transform).IsAssignableFrom(type))
            {
                if (entry != null) AddComponents(go, entry);
                return type == typeof(GameObject) ? (object)go : go.transform;
            }
            if (type.IsAbstract) { Debug.LogError("Components data: cannot make an abstract " + type.Name + " for " + name); return null; }
            return Engine.AddComponent(go, type, true, entry ?? new JObject());
        }

        /// <summary>"$components": names of game components to add to the object, each filled from its own data.</summary>
        private static void AddComponents(GameObject go, JObject json)
        {
            if (!(json["$components"] is JArray names)) return;
            foreach (var n in names)
            {
                var ct = Json.FindType((string)n);
                if (ct == null || !typeof(Component).IsAssignableFrom(ct)) { Debug.LogWarning("Components data: no component " + n); continue; }
                if (go.GetComponents(ct).Length == 0) Engine.AddComponent(go, ct, true, null);
            }
        }

        private static void FillObject(object target, GameObject host)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.FieldType.IsValueType || f.GetValue(target) != null) continue;
                object v = Make(f.FieldType, f.Name, host, target);
                if (v != null) f.SetValue(target, v);
            }
        }

        private static bool IsOutside(Type t)
        {
            var n = t.Assembly.GetName().Name;
            return (t.Namespace != null && t.Namespace.StartsWith("System")) || n.StartsWith("System") || n.StartsWith("Microsoft")
                || n.StartsWith("Newtonsoft") || n == "mscorlib" || n == "netstandard" || n.StartsWith("RestSharp") || n.StartsWith("Google");
        }

        private static bool InChain(Type t) { return chain.Exists(ct => t.IsAssignableFrom(ct)); }

        private static object Make(Type ft, string name, GameObject host, object owner)
        {
            bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            if (ft == typeof(string)) return "";
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ElementType(ft) != null) return Activator.CreateInstance(ft);
            if (ft.IsInterface || ft.IsAbstract) return null;
            if (typeof(UnityEventBase).IsAssignableFrom(ft)) return Activator.CreateInstance(ft);
            if (ft == typeof(GameObject)) return prefab ? GameObject.CreatePlaceholder(name) : GameObject.CreateChild(name, host.transform);
            if (typeof(Component).IsAssignableFrom(ft))
            {
                if (ft.Assembly == stubs)
                {
                    if (ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) return null;
                    var g = prefab ? GameObject.CreatePlaceholder(name) : GameObject.CreateChild(name, host.transform);
                    return typeof(Transform).IsAssignableFrom(ft) ? g.transform : Engine.AddComponent(g, ft, true, null);
                }
                if (!prefab)
                {
                    Object single = null;
                    int n = 0;
                    foreach (var o in Engine.FindAll(ft, false)) { single = o; if (++n > 1) break; }
                    if (n == 1 && !ReferenceEquals(single, owner)) return single;
                }
                if (InChain(ft) || chain.Count >= MaxDepth) return null;
                var go = prefab ? GameObject.CreatePlaceholder(name) : GameObject.CreateChild(name, host.transform);
                return Engine.AddComponent(go, ft, true, null);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(ft))
                return Resources.Load(ft.Name, ft) ?? ScriptableObject.CreateInstance(ft);
            if (typeof(Object).IsAssignableFrom(ft)) return Resources.Blank(ft, name);
            if (!ft.IsClass || (ft.Attributes & TypeAttributes.Serializable) == 0 || typeof(Delegate).IsAssignableFrom(ft) || IsOutside(ft)) return null;
            if (InChain(ft) || chain.Count >= MaxDepth || ft.GetConstructor(Fields, null, Type.EmptyTypes, null) == null) return null;
            var plain = Activator.CreateInstance(ft, true);
            chain.Add(ft);
            try { FillObject(plain, host); }
            finally { chain.RemoveAt(chain.Count - 1); }
            return plain;
        }
    }
}
