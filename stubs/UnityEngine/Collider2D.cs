// Stand-in for Unity's UnityEngine.Collider2D (engine not available here).
namespace UnityEngine
{
    /// <summary>A 2D shape on its object; Physics2D tests shapes by their world bounds (circles by distance).</summary>
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }
        public bool usedByEffector { get; set; }

        public Rigidbody2D attachedRigidbody { get { return gameObject == null ? null : gameObject.GetComponentInParent<Rigidbody2D>(); } }

        /// <summary>World axis-aligned bounds of the shape.</summary>
        public abstract Bounds bounds { get; }

        /// <summary>Whether the world point lies inside the shape.</summary>
        public abstract bool OverlapPoint(Vector2 point);

        public bool IsTouching(Collider2D collider) { return Physics2D.Touching(this, collider); }

        /// <summary>On for physics: enabled, on an active object, and its body (if any) simulated.</summary>
        internal bool Live
        {
            get
            {
                if (this == null || !enabled || !gameObject.activeInHierarchy) return false;
                Rigidbody2D body = attachedRigidbody;
                return body == null || body.simulated;
            }
        }

        /// <summary>The world AABB of a local box (center, size) placed by a transform.</summary>
        internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 h = size * 0.5f;
            Vector3 p = t.TransformPoint(center + new Vector3(-h.x, -h.y, 0f));
            var b = new Bounds(p, Vector3.zero);
            b.Encapsulate(t.TransformPoint(center + new Vector3(h.x, -h.y, 0f)));
            b.Encapsulate(t.TransformPoint(center + new Vector3(-h.x, h.y, 0f)));
            b.Encapsulate(t.TransformPoint(center + new Vector3(h.x, h.y, 0f)));
            return b;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public float edgeRadius { get; set; }

        public override Bounds bounds { get { return WorldBox(transform, offset, size); } }

        /// <summary>
        /// Unlike Unity, this test ignores edgeRadius, so a box with rounded edges is treated as
        /// its plain size.
        /// </summary>
        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            Vector2 d = (Vector2)local - offset;
            return Mathf.Abs(d.x) <= size.x / 2f && Mathf.Abs(d.y) <= size.y / 2f;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal Vector2 WorldCenter { get { return transform.TransformPoint(offset); } }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            }
        }

        public override Bounds bounds
        {
            get
            {
                float r = WorldRadius;
                Vector3 c = WorldCenter;
                c.z = transform.position.z;
                return new Bounds(c, new Vector3(2f * r, 2f * r, 0f));
            }
        }

        public override bool OverlapPoint(Vector2 point) { return (point - WorldCenter).sqrMagnitude <= WorldRadius * WorldRadius; }
    }

    public class PolygonCollider2D : Collider2D
    {
        private Vector2[] _points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        public Vector2[] points { get { return (Vector2[])_points.Clone(); } set { _points = value ?? new Vector2[0]; } }
        /// <summary>
        /// Only one path is kept here: pathCount is fixed at 1, and GetPath and SetPath ignore
        /// their index, while Unity keeps a separate path for each index.
        /// </summary>
        public int pathCount { get { return 1; } }
        public Vector2[] GetPath(int index) { return points; }
        public void SetPath(int index, Vector2[] points) { this.points = points; }

        public override Bounds bounds
        {
            get
            {
                if (_points.Length == 0) return new Bounds(transform.position, Vector3.zero);
                var b = new Bounds(transform.TransformPoint(_points[0] + offset), Vector3.zero);
                foreach (Vector2 p in _points) b.Encapsulate(transform.TransformPoint(p + offset));
                return b;
            }
        }

        public override bool OverlapPoint(Vector2 point)
        {
            Vector2 q = (Vector2)transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z)) - offset;
            bool inside = false;
            for (int i = 0, j = _points.Length - 1; i < _points.Length; j = i++)
            {
                Vector2 a = _points[i], b = _points[j];
                if ((a.y > q.y) != (b.y > q.y) && q.x < (b.x - a.x) * (q.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }
    }

    public sealed class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D() { }
        public PhysicsMaterial2D(string name) { this.name = name; }

        public float bounciness { get; set; }
        public float friction { get; set; } = 0.4f;
    }
}
