// Stand-in for Unity's UnityEngine.GameObject (engine not available here).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a GameObject's components in a list whose first entry is always its transform, built
    /// as a RectTransform, and finds components by walking that list and the transform tree.
    /// Objects made as placeholders stay out of the scene. Unlike Unity, which never adds a
    /// component on lookup, a placeholder creates a missing concrete component on the spot when
    /// GetComponent, TryGetComponent or GetComponentInChildren asks for it.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;     // kept out of the scene: never gets life-cycle calls
        internal bool autoAdd;      // prefab placeholder: GetComponent/Find create what is asked
        internal bool dontDestroy;
        internal bool dying;
        private bool _activeSelf = true;
        private Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            Init(name, false);
            if (components != null) foreach (var t in components) AddComponent(t);
        }

        private GameObject(string name, bool prefab) { Init(name, prefab); }

        private void Init(string name, bool prefab)
        {
            this.name = name;
            isPrefab = prefab;
            autoAdd = prefab;
            var saved = Engine.constructingFor;
            Engine.constructingFor = this;
            try { _transform = new RectTransform(); }
            finally { Engine.constructingFor = saved; }
            _transform.gameObject = this;
            components.Add(_transform);
            if (!prefab) Engine.roots.Add(this);
        }

        /// <summary>A prefab placeholder: a blank object out of the scene.</summary>
        internal static GameObject CreatePlaceholder(string name) { return new GameObject(name, true); }

        /// <summary>A blank object out of the scene that is not a placeholder (Instantiate builds copies in it).</summary>
        internal static GameObject CreateDetached(string name) { return new GameObject(name, true) { autoAdd = false }; }

        internal void SetActiveQuiet(bool value) { _activeSelf = value; }

        /// <summary>A new child (out of the scene like its parent when the parent is a placeholder).</summary>
        internal static GameObject CreateChild(string name, Transform parent)
        {
            var go = new GameObject(name, true) { isPrefab = false, autoAdd = parent.gameObject.autoAdd };
            go._transform.AttachTo(parent);
            return go;
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        /// <summary>
        /// Always the active scene here; in Unity it is the scene the object belongs to.
        /// </summary>
        public Scene scene { get { return SceneManager.GetActiveScene(); } }
        public bool activeSelf { get { return _activeSelf; } }

        internal bool ActiveChain { get { return _activeSelf && (_transform.parent == null || _transform.parent.gameObject.ActiveChain); } }
        internal bool InScene { get { var r = _transform.root.gameObject; return !r.isPrefab && !r.destroyed; } }
        public bool activeInHierarchy { get { return !destroyed && ActiveChain && InScene; } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Engine.Refresh(this);
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType, true, null); }

        private Component Find(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        private Component FindOrAdd(Type type)
        {
            var c = Find(type);
            if (c == null && autoAdd && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                c = AddComponent(type);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)FindOrAdd(typeof(T)); }
        public Component GetComponent(Type type) { return FindOrAdd(type); }
        public Component GetComponent(string type)
        {
            foreach (var c in components) if (!c.destroyed && c.GetType().Name == type) return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in components) if (!c.destroyed && c is T t) results.Add(t);
        }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        private void Collect(Type type, bool includeInactive, List<Component> into, bool firstOnly)
        {
            if (!includeInactive && !_activeSelf) return;
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) { into.Add(c); if (firstOnly) return; }
            foreach (var child in _transform.children.ToArray())
            {
                child.gameObject.Collect(type, includeInactive, into, firstOnly);
                if (firstOnly && into.Count > 0) return;
            }
        }

        private bool ParentsActive { get { return _transform.parent == null || _transform.parent.gameObject.ActiveChain; } }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            if (includeInactive || ParentsActive) Collect(type, includeInactive, list, true);
            if (list.Count == 0 && autoAdd) return FindOrAdd(type);
            return list.Count > 0 ? list[0] : null;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<Component>();
            Collect(typeof(T), includeInactive, list, false);
            var result = new T[list.Count];
            for (int i = 0; i < result.Length; i++) result[i] = (T)(object)list[i];
            return result;
        }

        /// <summary>
        /// Checks every ancestor whatever its active state, unlike Unity, which by default skips
        /// inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t.parent)
            {
                var c = t.gameObject.Find(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>()
        {
            var list = new List<T>();
            for (var t = _transform; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, value); }

        public static GameObject Find(string name) { return Engine.FindPath(name); }

        /// <summary>
        /// A tag no object carries gives null here, and an empty array from FindGameObjectsWithTag,
        /// unlike Unity, which throws for a tag that is not defined.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            var all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var go in Engine.AllActiveObjects()) if (go.tag == tag) list.Add(go);
            return list.ToArray();
        }
    }
}
