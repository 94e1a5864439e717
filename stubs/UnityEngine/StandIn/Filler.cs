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
        private const int MaxDepth = 6;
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
                // A component's own data file may also give its object children (an entry's are made in SceneRef).
                if (data == null && json != null) AddChildren(c.gameObject, json);
                if (json != null) AddComponents(c.gameObject, json);
                if (json != null) Populate(c, json, c.gameObject);
                if (json != null) Place(c.gameObject, json);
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
            // A field marked HideInInspector counts as not serialized here, unlike Unity, which
            // still serializes it and only hides it from the Inspector. FillObject therefore never
            // gives such a field a default, though a data entry naming it still sets it through
            // FindField.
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

        /// <summary>"$tag", "$localPosition" ([x, y, z]) and "$active" (false: saved inactive) of the object, as the scene set them.</summary>
        private static void Place(GameObject go, JObject json)
        {
            if (json["$tag"] != null) go.tag = (string)json["$tag"];
            if (json["$active"] != null) go.SetActive((bool)json["$active"]);
            if (json["$localPosition"] is JArray p)
                go.transform.localPosition = new Vector3((float)p[0], (float)p[1], p.Count > 2 ? (float)p[2] : 0f);
        }

        /// <summary>"$find": the object of the one loaded component of that type (an interface too), as a scene links another root.</summary>
        private static object Found(Type type, string typeName)
        {
            var t = Json.FindType(typeName);
            if (t == null) { Debug.LogWarning("Components data: no type " + typeName); return null; }
            foreach (var o in Engine.FindAll(t, true))
            {
                var c = (Component)o;
                if (type == typeof(GameObject)) return c.gameObject;
                if (typeof(Transform).IsAssignableFrom(type)) return c.transform;
                return type.IsInstanceOfType(c) ? c : c.GetComponent(type);
            }
            return null;
        }

        /// <summary>
        /// "$path": an object already made, by names from the object holding the field, ".." for a parent
        /// (two fields of a scene pointing at one object: ShopMenuCusto.List is the menu's PanelArticles).
        /// </summary>
        private static object AtPath(Type type, GameObject host, string path)
        {
            Transform t = host.transform;
            foreach (var part in path.Split('/'))
            {
                if (t == null) break;
                if (part == "..") { t = t.parent; continue; }
                Transform next = null;
                foreach (Transform c in t) if (c.gameObject.name == part) { next = c; break; }
                t = next;
            }
            if (t == null) { Debug.LogWarning("Components data: no object at " + path + " from " + host.name); return null; }
            if (type == typeof(GameObject)) return t.gameObject;
            return typeof(Transform).IsAssignableFrom(type) ? (object)t : t.GetComponent(type);
        }

        private static object SceneRef(Type type, string name, GameObject host, JObject entry)
        {
            if (entry != null && entry["$find"] != null) return Found(type, (string)entry["$find"]);
            if (entry != null && entry["$path"] != null) return AtPath(type, host, (string)entry["$path"]);
            // "$type" picks the concrete component for a field of a base type (ShopArticleList.ArticlePrefab...).
            // On a GameObject or Transform field, "$type" and "$components" add game components to the new object.
            if (entry != null && entry["$type"] != null)
            {
                var named = Json.FindType((string)entry["$type"]);
                if (named != null && type.IsAssignableFrom(named)) type = named;
                else if (named != null && (type == typeof(GameObject) || typeof(Transform).IsAssignableFrom(type)))
                    entry["$components"] = new JArray((string)entry["$type"]);
            }
            // "$prefab": true makes a prefab placeholder where the field's name does not say Prefab (a pool's PooledObject).
            bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || (entry != null && (bool?)entry["$prefab"] == true);
            var go = prefab ? GameObject.CreatePlaceholder(name) : GameObject.CreateChild(name, host.transform);
            // "$parent": the object goes under an earlier made child of the host (a panel's texts under that panel).
            if (!prefab && entry != null && entry["$parent"] != null) go.transform.SetParent(host.transform.Find((string)entry["$parent"]), false);
            // "$exact": true: the prefab holds only what its entry lists; GetComponent on it and its copies adds nothing.
            if (entry != null && (bool?)entry["$exact"] == true) go.autoAdd = false;
            if (entry != null) AddChildren(go, entry);
            if (type == typeof(GameObject) || typeof(Transform).IsAssignableFrom(type))
            {
                if (entry != null) { AddComponents(go, entry); Place(go, entry); }
                return type == typeof(GameObject) ? (object)go : go.transform;
            }
            if (type.IsAbstract) { Debug.LogError("Components data: cannot make an abstract " + type.Name + " for " + name); return null; }
            var made = Engine.AddComponent(go, type, true, entry ?? new JObject());
            // An engine component's entry may add components beside it (a ScrollRect by a CanvasGroup...).
            if (entry != null && type.Assembly == stubs) { AddComponents(go, entry); Place(go, entry); }
            return made;
        }

        /// <summary>"$children": child objects of the new object, each {"$name": name, "$components": [...], "$children": [...]}.</summary>
        private static void AddChildren(GameObject go, JObject json)
        {
            if (!(json["$children"] is JArray children)) return;
            for (int i = 0; i < children.Count; i++)
            {
                var entry = children[i] as JObject ?? new JObject();
                var child = GameObject.CreateChild((string)entry["$name"] ?? go.name + "[" + i + "]", go.transform);
                AddChildren(child, entry);
                AddComponents(child, entry);
            }
        }

        /// <summary>
        /// "$components": components to add to the object, each a name (filled from its own data) or an
        /// object {"$type": name, field or property: value...} giving that component's own values.
        /// </summary>
        private static void AddComponents(GameObject go, JObject json)
        {
            if (!(json["$components"] is JArray names)) return;
            foreach (var n in names)
            {
                var values = n as JObject;
                var typeName = values != null ? (string)values["$type"] : (string)n;
                var ct = typeName == null ? null : Json.FindType(typeName) ?? Json.FindType("UnityEngine." + typeName);
                if (ct == null || !typeof(Component).IsAssignableFrom(ct)) { Debug.LogWarning("Components data: no component " + typeName); continue; }
                var existing = go.GetComponents(ct);
                if (existing.Length == 0) { Engine.AddComponent(go, ct, true, ct.Assembly == stubs ? null : values); existing = go.GetComponents(ct); }
                else if (values != null && ct.Assembly != stubs) Populate(existing[0], values, go);
                if (values != null && ct.Assembly == stubs && existing.Length > 0)
                    Json.Serializer.Populate(values.CreateReader(), existing[0]);
            }
        }

        private static void FillObject(object target, GameObject host)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.FieldType.IsValueType || f.GetValue(target) != null) continue;
                // In Unity, an Object reference field that the scene left unassigned stays null.
                // Here Make gives such a field an object instead: a new child or placeholder, the
                // lone loaded component of that type, a loaded or new ScriptableObject, or a blank
                // asset.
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
            // Unity serializes no multi-dimensional array.
            if (ft.IsArray) return ft.GetArrayRank() == 1 ? Array.CreateInstance(ft.GetElementType(), 0) : null;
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
