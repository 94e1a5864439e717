// Stand-in for Unity's UnityEngine.Material, Shader and MaterialPropertyBlock (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Shader.Find makes and caches a shader for any name, where Unity gives null for one it cannot
    /// find. A material's HasProperty is true only for names set on it, not for those its shader
    /// declares.
    /// </summary>
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();

        public Shader() { }

        public static Shader Find(string name)
        {
            lock (Shaders)
            {
                Shader s;
                if (!Shaders.TryGetValue(name, out s)) Shaders[name] = s = new Shader { name = name };
                return s;
            }
        }

        public static int PropertyToID(string name)
        {
            lock (Ids)
            {
                int id;
                if (!Ids.TryGetValue(name, out id)) Ids[name] = id = Ids.Count + 1;
                return id;
            }
        }
    }

    /// <summary>Keeps the property values set on it; nothing is drawn.</summary>
    public class Material : Object
    {
        internal Dictionary<string, object> values = new Dictionary<string, object>();

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            values = new Dictionary<string, object>(source.values);
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public bool HasProperty(string name) { return values.ContainsKey(name); }
        public void SetFloat(string name, float value) { values[name] = value; }
        public float GetFloat(string name) { object v; return values.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public void SetColor(string name, Color value) { values[name] = value; }
        public Color GetColor(string name) { object v; return values.TryGetValue(name, out v) && v is Color ? (Color)v : Color.white; }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public bool isEmpty { get { return values.Count == 0; } }
        public void Clear() { values.Clear(); }
        public void SetFloat(string name, float value) { values[name] = value; }
        public float GetFloat(string name) { object v; return values.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        public void SetColor(string name, Color value) { values[name] = value; }
        public Color GetColor(string name) { object v; return values.TryGetValue(name, out v) && v is Color ? (Color)v : default(Color); }
    }
}
