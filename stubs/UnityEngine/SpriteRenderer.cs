// Stand-in for Unity's UnityEngine.SpriteRenderer (engine not available here).
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }

        /// <summary>The sprite's rectangle placed by the transform (world axis-aligned box); empty at the position without a sprite.</summary>
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = sprite.bounds;
                return Collider2D.WorldBox(transform, local.center, local.size);
            }
        }
    }
}
