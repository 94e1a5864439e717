// Stand-in for Unity's UnityEngine.Physics2D, RaycastHit2D, Collision2D and ContactPoint2D (engine not available here).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
        public Vector2 centroid { get { return point; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float separation { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Rigidbody2D otherRigidbody { get { return otherCollider != null ? otherCollider.attachedRigidbody : null; } }
    }

    /// <summary>What one object learns of a contact: collider is the other object's collider.</summary>
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; } = new ContactPoint2D[0];
        /// <summary>
        /// This is always true in this stub, whereas in Unity it is false for a contact that has
        /// been disabled, for example by a PlatformEffector2D.
        /// </summary>
        public bool enabled { get { return true; } }
        public int contactCount { get { return contacts.Length; } }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Rigidbody2D otherRigidbody { get { return otherCollider != null ? otherCollider.attachedRigidbody : null; } }
        public ContactPoint2D GetContact(int index) { return contacts[index]; }
    }

    /// <summary>
    /// Plain 2D physics: bodies move by velocity and gravity; colliders overlap by bounds (circles by
    /// distance); trigger and collision messages on enter, stay and exit; a dynamic body is pushed out
    /// of what it hits, its velocity into it zeroed or reflected by bounciness.
    /// </summary>
    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;

        private static readonly HashSet<long> ignoredLayers = new HashSet<long>();
        private static readonly HashSet<Pair> ignoredPairs = new HashSet<Pair>();
        private static Dictionary<Pair, Contact> contacts = new Dictionary<Pair, Contact>();

        /// <summary>
        /// A step here is always 1/30 s of game time scaled by timeScale, whereas Unity steps by
        /// Time.fixedDeltaTime, which is 0.02 s by default.
        /// </summary>
        internal static float StepTime { get { return 1f / 30f * Time.timeScale; } }

        // Shapes this close count as touching (Unity's default contact offset), so a resting body stays in contact.
        private const float Skin = 0.01f;

        private struct Pair : IEquatable<Pair>
        {
            public readonly Collider2D A, B;
            public Pair(Collider2D a, Collider2D b)
            {
                bool swap = RuntimeHelpers.GetHashCode(a) > RuntimeHelpers.GetHashCode(b);
                A = swap ? b : a;
                B = swap ? a : b;
            }
            public bool Equals(Pair o) { return ReferenceEquals(A, o.A) && ReferenceEquals(B, o.B); }
            public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }
            public override int GetHashCode() { return RuntimeHelpers.GetHashCode(A) * 31 + RuntimeHelpers.GetHashCode(B); }
        }

        private class Contact
        {
            public bool trigger;
            public Vector2 normal;   // from A toward B
            public Vector2 point;
            public float depth;
            public Vector2 relativeVelocity;  // B's velocity relative to A
        }

        // ---- settings ----

        public static void IgnoreCollision(Collider2D a, Collider2D b) { IgnoreCollision(a, b, true); }
        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore)
        {
            if (ignore) ignoredPairs.Add(new Pair(a, b)); else ignoredPairs.Remove(new Pair(a, b));
        }
        public static bool GetIgnoreCollision(Collider2D a, Collider2D b) { return ignoredPairs.Contains(new Pair(a, b)); }

        private static long LayerKey(int a, int b) { return a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a; }
        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (ignore) ignoredLayers.Add(LayerKey(layer1, layer2)); else ignoredLayers.Remove(LayerKey(layer1, layer2));
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return ignoredLayers.Contains(LayerKey(layer1, layer2)); }

        // ---- queries ----

        /// <summary>Live colliders of active objects in mask, triggers only when queriesHitTriggers.</summary>
        private static List<Collider2D> Colliders(int layerMask)
        {
            var list = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
                if (c.Live && (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger))
                    list.Add(c);
            // Nearest the camera (smallest z) first, as a point test would see them.
            list.Sort((a, b) => a.transform.position.z.CompareTo(b.transform.position.z));
            return list;
        }

        public static Collider2D OverlapPoint(Vector2 point) { return OverlapPoint(point, DefaultRaycastLayers); }
        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            foreach (var c in Colliders(layerMask)) if (c.OverlapPoint(point)) return c;
            return null;
        }

        public static Collider2D[] OverlapPointAll(Vector2 point) { return OverlapPointAll(point, DefaultRaycastLayers); }
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask)
        {
            return Colliders(layerMask).FindAll(c => c.OverlapPoint(point)).ToArray();
        }

        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB) { return OverlapArea(pointA, pointB, DefaultRaycastLayers); }
        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask)
        {
            var all = OverlapAreaAll(pointA, pointB, layerMask);
            return all.Length > 0 ? all[0] : null;
        }

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB) { return OverlapAreaAll(pointA, pointB, DefaultRaycastLayers); }
        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask)
        {
            var area = new Bounds();
            area.SetMinMax(Vector2.Min(pointA, pointB), Vector2.Max(pointA, pointB));
            // Every collider is tested by its world bounds, so a rotated box or a polygon counts
            // as its enclosing axis-aligned box, whereas Unity tests the collider's actual shape.
            return Colliders(layerMask).FindAll(c => Overlap2D(area, c.bounds)).ToArray();
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius) { return OverlapCircle(point, radius, DefaultRaycastLayers); }
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            var all = OverlapCircleAll(point, radius, layerMask);
            return all.Length > 0 ? all[0] : null;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) { return OverlapCircleAll(point, radius, DefaultRaycastLayers); }
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Colliders(layerMask).FindAll(c => CircleHits(point, radius, c)).ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, Mathf.Infinity, DefaultRaycastLayers); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var all = RaycastAll(origin, direction, distance, layerMask);
            return all.Length > 0 ? all[0] : new RaycastHit2D();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) { return RaycastAll(origin, direction, Mathf.Infinity, DefaultRaycastLayers); }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) { return RaycastAll(origin, direction, distance, DefaultRaycastLayers); }

        /// <summary>Hits sorted by distance. A zero direction tests the origin point only, as in Unity.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 dir = direction.normalized;
            foreach (var c in Colliders(layerMask))
            {
                float t;
                Vector2 normal;
                if (dir == Vector2.zero)
                {
                    if (!c.OverlapPoint(origin)) continue;
                    t = 0f;
                    normal = Vector2.zero;
                }
                else if (!RayHits(origin, dir, c, out t, out normal) || t > distance) continue;
                hits.Add(new RaycastHit2D
                {
                    collider = c, point = origin + dir * t, normal = normal, distance = t,
                    fraction = float.IsInfinity(distance) || distance <= 0f ? 0f : t / distance
                });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        private static bool Overlap2D(Bounds a, Bounds b)
        {
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
        }

        private static bool CircleHits(Vector2 center, float radius, Collider2D c)
        {
            var circle = c as CircleCollider2D;
            if (circle != null) return (circle.WorldCenter - center).magnitude <= circle.WorldRadius + radius;
            // Non-circle colliders are reduced to their axis-aligned bounds in this stub, whereas
            // Unity uses the collider's real outline.
            Bounds b = c.bounds;
            Vector2 closest = new Vector2(Mathf.Clamp(center.x, b.min.x, b.max.x), Mathf.Clamp(center.y, b.min.y, b.max.y));
            return (closest - center).sqrMagnitude <= radius * radius;
        }

        /// <summary>Ray against a circle, else against the collider's world bounds (slab test). t = 0 when starting inside.</summary>
        private static bool RayHits(Vector2 o, Vector2 d, Collider2D c, out float t, out Vector2 normal)
        {
            t = 0f;
            normal = -d;
            var circle = c as CircleCollider2D;
            if (circle != null)
            {
                Vector2 m = o - circle.WorldCenter;
                float r = circle.WorldRadius;
                float cc = Vector2.Dot(m, m) - r * r;
                if (cc <= 0f) return true;
                float bb = Vector2.Dot(m, d);
                float disc = bb * bb - cc;
                if (bb > 0f || disc < 0f) return false;
                t = -bb - Mathf.Sqrt(disc);
                normal = (m + d * t).normalized;
                return true;
            }
            Bounds box = c.bounds;
            if (c.OverlapPoint(o)) return true;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector2 n = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = o[axis], da = d[axis], lo = box.min[axis], hi = box.max[axis];
                if (Mathf.Abs(da) < 1e-8f)
                {
                    if (oa < lo || oa > hi) return false;
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
                if (near > tmin)
                {
                    tmin = near;
                    n = Vector2.zero;
                    n[axis] = da > 0f ? -1f : 1f;
                }
                tmax = Math.Min(tmax, far);
                if (tmin > tmax) return false;
            }
            if (tmax < 0f) return false;
            t = Math.Max(0f, tmin);
            normal = n;
            return true;
        }

        internal static bool Touching(Collider2D a, Collider2D b)
        {
            Contact c;
            return contacts.TryGetValue(new Pair(a, b), out c);
        }

        // ---- the step ----

        /// <summary>One physics step of 1/30 s of game time: motion, then contacts and their messages.</summary>
        internal static void Step()
        {
            float dt = StepTime;
            if (dt <= 0f) return;

            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>()) body.Integrate(gravity, dt);

            var colliders = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>()) if (c.Live) colliders.Add(c);
            int n = colliders.Count;
            var bodies = new Rigidbody2D[n];
            var boxes = new Bounds[n];
            for (int i = 0; i < n; i++)
            {
                bodies[i] = colliders[i].attachedRigidbody;
                boxes[i] = colliders[i].bounds;
            }

            var now = new Dictionary<Pair, Contact>();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    Rigidbody2D ri = bodies[i], rj = bodies[j];
                    if (ri == null && rj == null) continue;
                    if (ReferenceEquals(ri, rj)) continue;
                    Bounds bi = boxes[i], bj = boxes[j];
                    if (bi.min.x > bj.max.x + Skin || bj.min.x > bi.max.x + Skin || bi.min.y > bj.max.y + Skin || bj.min.y > bi.max.y + Skin) continue;
                    Collider2D ci = colliders[i], cj = colliders[j];
                    bool trigger = ci.isTrigger || cj.isTrigger;
                    if (!trigger && !((ri != null && ri.Dynamic) || (rj != null && rj.Dynamic))) continue;
                    var pair = new Pair(ci, cj);
                    if (ignoredPairs.Contains(pair) || ignoredLayers.Contains(LayerKey(ci.gameObject.layer, cj.gameObject.layer))) continue;
                    bool swap = !ReferenceEquals(pair.A, ci);
                    Collider2D a = pair.A, b = pair.B;
                    Rigidbody2D ra = swap ? rj : ri, rb = swap ? ri : rj;
                    var contact = Test(a, swap ? bj : bi, b, swap ? bi : bj);
                    if (contact == null) continue;
                    contact.trigger = trigger;
                    contact.relativeVelocity = (rb != null ? rb.velocity : Vector2.zero) - (ra != null ? ra.velocity : Vector2.zero);
                    if (!trigger) Resolve(a, ra, b, rb, contact);
                    now[pair] = contact;
                }
            }

            var before = contacts;
            contacts = now;
            foreach (var kv in now)
            {
                Contact old;
                bool stay = before.TryGetValue(kv.Key, out old) && old.trigger == kv.Value.trigger;
                Notify(kv.Key, kv.Value, stay ? "Stay2D" : "Enter2D");
            }
            foreach (var kv in before)
                if (!now.ContainsKey(kv.Key)) Notify(kv.Key, kv.Value, "Exit2D");
        }

        /// <summary>Overlap of two shapes: normal from a toward b, depth of penetration, a contact point; null when apart.</summary>
        private static Contact Test(Collider2D a, Bounds boundsA, Collider2D b, Bounds boundsB)
        {
            var ca = a as CircleCollider2D;
            var cb = b as CircleCollider2D;
            if (ca != null && cb != null)
            {
                Vector2 d = cb.WorldCenter - ca.WorldCenter;
                float dist = d.magnitude, r = ca.WorldRadius + cb.WorldRadius;
                if (dist >= r + Skin) return null;
                Vector2 n = dist > 1e-6f ? d / dist : Vector2.up;
                return new Contact { normal = n, depth = r - dist, point = ca.WorldCenter + n * ca.WorldRadius };
            }
            if (ca != null || cb != null)
            {
                CircleCollider2D circle = ca ?? cb;
                Bounds box = ca != null ? boundsB : boundsA;
                Vector2 center = circle.WorldCenter;
                float r = circle.WorldRadius;
                Vector2 closest = new Vector2(Mathf.Clamp(center.x, box.min.x, box.max.x), Mathf.Clamp(center.y, box.min.y, box.max.y));
                Vector2 d = center - closest;   // from box toward circle
                float dist = d.magnitude;
                Contact c;
                if (dist > 1e-6f)
                {
                    if (dist >= r + Skin) return null;
                    c = new Contact { normal = d / dist, depth = r - dist, point = closest };
                }
                else
                {
                    c = BoxBox(box, new Bounds(center, new Vector3(2f * r, 2f * r, 0f)));
                    if (c == null) return null;
                }
                // c.normal points from the box toward the circle; turn it to go from a toward b.
                if (ca != null) c.normal = -c.normal;
                return c;
            }
            // Two non-circle colliders meet as axis-aligned boxes, so rotation and polygon
            // outlines play no part, whereas Unity's solver uses the actual oriented shapes.
            return BoxBox(boundsA, boundsB);
        }

        private static Contact BoxBox(Bounds a, Bounds b)
        {
            float ox = Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x);
            float oy = Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y);
            if (ox <= -Skin || oy <= -Skin) return null;
            Vector2 point = new Vector2((Math.Min(a.max.x, b.max.x) + Math.Max(a.min.x, b.min.x)) / 2f,
                                        (Math.Min(a.max.y, b.max.y) + Math.Max(a.min.y, b.min.y)) / 2f);
            if (ox < oy)
                return new Contact { normal = new Vector2(b.center.x >= a.center.x ? 1f : -1f, 0f), depth = ox, point = point };
            return new Contact { normal = new Vector2(0f, b.center.y >= a.center.y ? 1f : -1f), depth = oy, point = point };
        }

        /// <summary>Pushes the dynamic body (or both, half each) apart and removes or reflects the velocity into the contact.</summary>
        private static void Resolve(Collider2D a, Rigidbody2D ra, Collider2D b, Rigidbody2D rb, Contact c)
        {
            bool da = ra != null && ra.Dynamic, db = rb != null && rb.Dynamic;
            if (!da && !db) return;
            float bounce = Math.Max(Bounciness(a, ra), Bounciness(b, rb));
            float share = da && db ? 0.5f : 1f;
            if (da) Push(ra, -c.normal, c.depth * share, bounce);
            if (db) Push(rb, c.normal, c.depth * share, bounce);
        }

        private static void Push(Rigidbody2D body, Vector2 outward, float depth, float bounce)
        {
            if (depth > 0f) body.transform.position += (Vector3)(outward * depth);
            // Only the part of the velocity along the contact normal changes, and no friction acts
            // along the surface, whereas Unity applies the friction of the PhysicsMaterial2D.
            float into = Vector2.Dot(body.velocity, outward);
            if (into < 0f) body.velocity -= (1f + bounce) * into * outward;
        }

        private static float Bounciness(Collider2D c, Rigidbody2D body)
        {
            if (c.sharedMaterial != null) return c.sharedMaterial.bounciness;
            if (body != null && body.sharedMaterial != null) return body.sharedMaterial.bounciness;
            return 0f;
        }

        /// <summary>OnTrigger*2D(other) or OnCollision*2D(Collision2D) to both sides (collider's object, and its body's object when apart).</summary>
        private static void Notify(Pair pair, Contact c, string phase)
        {
            if (c.trigger)
            {
                Send(pair.A, "OnTrigger" + phase, pair.B);
                Send(pair.B, "OnTrigger" + phase, pair.A);
                return;
            }
            Send(pair.A, "OnCollision" + phase, MakeCollision(pair.A, pair.B, c.point, -c.normal, c.relativeVelocity, -c.depth));
            Send(pair.B, "OnCollision" + phase, MakeCollision(pair.B, pair.A, c.point, c.normal, -c.relativeVelocity, -c.depth));
        }

        private static Collision2D MakeCollision(Collider2D self, Collider2D other, Vector2 point, Vector2 normal, Vector2 relative, float separation)
        {
            var contact = new ContactPoint2D { point = point, normal = normal, separation = separation, relativeVelocity = relative, collider = other, otherCollider = self };
            // Every collision reports exactly one contact point in this stub, whereas Unity can
            // report two, as for two boxes lying face to face.
            return new Collision2D { collider = other, otherCollider = self, relativeVelocity = relative, contacts = new[] { contact } };
        }

        private static void Send(Collider2D self, string method, object arg)
        {
            if (ReferenceEquals(self.gameObject, null)) return;
            Messages.Send(self.gameObject, method, arg);
            Rigidbody2D body = self == null ? null : self.attachedRigidbody;
            if (body != null && !ReferenceEquals(body.gameObject, self.gameObject)) Messages.Send(body.gameObject, method, arg);
        }
    }
}
