// Stand-in for Unity's UnityEngine.Renderer (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keeps drawing state only (material, sorting, property block).</summary>
    public class Renderer : Component
    {
        private readonly object _self = new object();
        private readonly Dictionary<string, object> _block = new Dictionary<string, object>();
        private Material _sharedMaterial;
        private Material _material;
        private object _materialOwner;   // not carried to a copy made by Instantiate

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// Here this only checks enabled and active. In Unity, isVisible means some camera is
        /// rendering the object.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

        public Material sharedMaterial
        {
            get { return _sharedMaterial; }
            set { _sharedMaterial = value; _material = null; }
        }

        /// <summary>This renderer's own copy of the shared material, made on first use as in Unity.</summary>
        public Material material
        {
            get
            {
                if (_material == null || !ReferenceEquals(_materialOwner, _self))
                {
                    _material = _sharedMaterial != null ? new Material(_sharedMaterial) : new Material();
                    _material.name = (_sharedMaterial != null ? _sharedMaterial.name : "Default") + " (Instance)";
                    _sharedMaterial = _material;
                    _materialOwner = _self;
                }
                return _material;
            }
            set { _material = value; _sharedMaterial = value; _materialOwner = _self; }
        }

        /// <summary>
        /// This is a zero-size box at the transform's position. Unity's bounds enclose the drawn
        /// mesh or sprite in world space.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.values.Clear();
            foreach (var kv in _block) properties.values[kv.Key] = kv.Value;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            _block.Clear();
            if (properties != null) foreach (var kv in properties.values) _block[kv.Key] = kv.Value;
        }
    }
}
