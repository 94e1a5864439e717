// Stand-in for Unity's UnityEngine.SceneManagement (scenes are the host's table of root components) (engine not available here).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        private readonly string _name;
        private readonly int _index;

        internal Scene(string name, int index) { _name = name; _index = index; }

        // As in Unity, the name is the scene file's name without its folder ("Scenes/main" → "main").
        public string name { get { return _name == null ? null : _name.Substring(_name.LastIndexOf('/') + 1); } }
        internal string fullName { get { return _name; } }
        public int buildIndex { get { return _index; } }
        public string path { get { return _name == null ? null : "Assets/" + _name + ".unity"; } }
        public bool isLoaded { get { return _name != null && Engine.ActiveSceneName == _name; } }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public bool IsValid() { return _name != null; }

        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            if (isLoaded) foreach (var go in Engine.roots) if (!go.dontDestroy && !go.destroyed) list.Add(go);
            return list.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a._name == b._name && a._index == b._index; }
        public static bool operator !=(Scene a, Scene b) { return !(a == b); }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return (_name ?? "").GetHashCode(); }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount { get { return 1; } }
        public static int sceneCountInBuildSettings { get { return Engine.SceneCount; } }

        public static Scene GetActiveScene() { return Engine.ActiveScene; }
        /// <summary>
        /// The index is ignored and the active scene always comes back. Unity gives the loaded
        /// scene at that index.
        /// </summary>
        public static Scene GetSceneAt(int index) { return Engine.ActiveScene; }

        public static void LoadScene(string sceneName) { Engine.QueueLoad(sceneName, -1, true); }
        public static void LoadScene(int sceneBuildIndex) { Engine.QueueLoad(null, sceneBuildIndex, true); }
        /// <summary>
        /// The mode is ignored, so an Additive load replaces the scene just as a Single load does,
        /// unlike in Unity. sceneLoaded likewise always reports Single.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.QueueLoad(sceneName, -1, false); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Engine.QueueLoad(null, sceneBuildIndex, false); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return LoadSceneAsync(sceneName); }

        internal static void RaiseLoaded(Scene old, Scene scene)
        {
            if (sceneUnloaded != null && old.IsValid()) Each(sceneUnloaded, old);
            if (activeSceneChanged != null) Each(activeSceneChanged, old, scene);
            if (sceneLoaded != null) Each(sceneLoaded, scene, LoadSceneMode.Single);
        }

        private static void Each(Delegate d, params object[] args)
        {
            foreach (var h in d.GetInvocationList())
            {
                try { h.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }
    }
}
