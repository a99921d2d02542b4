// Stand-in for Unity's 2D physics: colliders with world shapes and overlap queries, Physics2D queries, trigger enter/exit messages, and Rigidbody2D moved by its velocity (no collisions, no gravity).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class PhysicsMaterial2D : Object
    {
        public float friction { get; set; } = 0.4f;
        public float bounciness { get; set; }
    }

    /// <summary>Which colliders a query reports: triggers only when useTriggers.</summary>
    public struct ContactFilter2D
    {
        public bool useTriggers;

        internal bool Accepts(Collider2D c) => useTriggers || !c.isTrigger;
    }

    /// <summary>
    /// A collider's shape in world space: a circle, or one or more closed paths (polygons, possibly
    /// concave; points inside an even number of paths are outside, so inner paths are holes).
    /// </summary>
    internal sealed class WorldShape2D
    {
        public bool isCircle;
        public Vector2 centre;
        public float radius;
        public List<Vector2[]> paths = new List<Vector2[]>();

        public static WorldShape2D Circle(Vector2 centre, float radius) =>
            new WorldShape2D { isCircle = true, centre = centre, radius = radius };

        public static WorldShape2D Polygons(List<Vector2[]> paths) => new WorldShape2D { paths = paths };

        public void GetMinMax(out Vector2 min, out Vector2 max)
        {
            if (isCircle)
            {
                min = new Vector2(centre.x - radius, centre.y - radius);
                max = new Vector2(centre.x + radius, centre.y + radius);
                return;
            }
            bool any = false;
            min = max = Vector2.zero;
            foreach (Vector2[] path in paths)
                foreach (Vector2 p in path)
                {
                    if (!any) { min = max = p; any = true; continue; }
                    if (p.x < min.x) min.x = p.x;
                    if (p.y < min.y) min.y = p.y;
                    if (p.x > max.x) max.x = p.x;
                    if (p.y > max.y) max.y = p.y;
                }
        }

        /// <summary>Inside or on the edge.</summary>
        public bool Contains(Vector2 p)
        {
            if (isCircle) return Dist2(p, centre) <= radius * radius;
            bool inside = false;
            foreach (Vector2[] path in paths)
            {
                int n = path.Length;
                for (int i = 0, j = n - 1; i < n; j = i++)
                {
                    Vector2 a = path[j], b = path[i];
                    if (DistToSegment2(p, a, b) <= 1e-12f) return true;
                    if ((a.y > p.y) != (b.y > p.y))
                    {
                        float xCross = a.x + (p.y - a.y) / (b.y - a.y) * (b.x - a.x);
                        if (p.x < xCross) inside = !inside;
                    }
                }
            }
            return inside;
        }

        /// <summary>The point itself when inside, else the nearest point of the outline.</summary>
        public Vector2 ClosestPoint(Vector2 p)
        {
            if (Contains(p)) return p;
            if (isCircle)
            {
                Vector2 d = p - centre;
                float len = (float)Math.Sqrt(d.x * d.x + d.y * d.y);
                return len > 0f ? centre + d * (radius / len) : centre;
            }
            Vector2 best = p;
            float bestD = float.MaxValue;
            foreach (Vector2[] path in paths)
            {
                int n = path.Length;
                for (int i = 0, j = n - 1; i < n; j = i++)
                {
                    Vector2 q = ClosestOnSegment(p, path[j], path[i]);
                    float d = Dist2(p, q);
                    if (d < bestD) { bestD = d; best = q; }
                }
            }
            return best;
        }

        /// <summary>True when the shapes overlap or touch.</summary>
        public static bool Overlap(WorldShape2D a, WorldShape2D b)
        {
            if (a.isCircle && b.isCircle)
            {
                float r = a.radius + b.radius;
                return Dist2(a.centre, b.centre) <= r * r;
            }
            if (a.isCircle) return CirclePolygons(a, b);
            if (b.isCircle) return CirclePolygons(b, a);

            // Polygons (convex or not): an edge crossing, or one shape holding a vertex of the other.
            foreach (Vector2[] pa in a.paths)
                for (int i = 0, j = pa.Length - 1; i < pa.Length; j = i++)
                    foreach (Vector2[] pb in b.paths)
                        for (int k = 0, l = pb.Length - 1; k < pb.Length; l = k++)
                            if (SegmentsIntersect(pa[j], pa[i], pb[l], pb[k])) return true;
            foreach (Vector2[] pa in a.paths)
                if (pa.Length > 0 && b.Contains(pa[0])) return true;
            foreach (Vector2[] pb in b.paths)
                if (pb.Length > 0 && a.Contains(pb[0])) return true;
            return false;
        }

        private static bool CirclePolygons(WorldShape2D circle, WorldShape2D poly)
        {
            if (poly.Contains(circle.centre)) return true;
            float r2 = circle.radius * circle.radius;
            foreach (Vector2[] path in poly.paths)
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                    if (DistToSegment2(circle.centre, path[j], path[i]) <= r2) return true;
            return false;
        }

        private static float Dist2(Vector2 a, Vector2 b)
        {
            float dx = a.x - b.x, dy = a.y - b.y;
            return dx * dx + dy * dy;
        }

        private static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float len2 = ab.x * ab.x + ab.y * ab.y;
            if (len2 <= 0f) return a;
            float t = ((p.x - a.x) * ab.x + (p.y - a.y) * ab.y) / len2;
            if (t < 0f) t = 0f; else if (t > 1f) t = 1f;
            return a + ab * t;
        }

        private static float DistToSegment2(Vector2 p, Vector2 a, Vector2 b) => Dist2(p, ClosestOnSegment(p, a, b));

        private static float Cross(Vector2 o, Vector2 a, Vector2 b) => (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);

        private static bool OnSegment(Vector2 p, Vector2 a, Vector2 b) =>
            Math.Min(a.x, b.x) <= p.x && p.x <= Math.Max(a.x, b.x) && Math.Min(a.y, b.y) <= p.y && p.y <= Math.Max(a.y, b.y);

        private static bool SegmentsIntersect(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2)
        {
            float d1 = Cross(q1, q2, p1), d2 = Cross(q1, q2, p2), d3 = Cross(p1, p2, q1), d4 = Cross(p1, p2, q2);
            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0))) return true;
            if (d1 == 0 && OnSegment(p1, q1, q2)) return true;
            if (d2 == 0 && OnSegment(p2, q1, q2)) return true;
            if (d3 == 0 && OnSegment(q1, p1, p2)) return true;
            if (d4 == 0 && OnSegment(q2, p1, p2)) return true;
            return false;
        }
    }

    /// <summary>Base of the 2D colliders; each subclass knows its world shape through the transform.</summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }

        /// <summary>The Rigidbody2D on this object or the nearest parent, or null.</summary>
        public Rigidbody2D attachedRigidbody => gameObject.GetComponentInParent<Rigidbody2D>();

        internal virtual WorldShape2D GetWorldShape() => WorldShape2D.Polygons(new List<Vector2[]>());

        internal Vector2 World(Vector2 local)
        {
            Vector3 w = transform.TransformPoint(new Vector3(local.x, local.y, 0f));
            return new Vector2(w.x, w.y);
        }

        /// <summary>Live in the physics world: enabled, on an active GameObject, not destroyed.</summary>
        internal bool IsLive => this != null && enabled && gameObject.activeInHierarchy;

        /// <summary>The world AABB of the shape (z: the transform's z, no depth); empty when the collider is disabled or its object inactive.</summary>
        public Bounds bounds
        {
            get
            {
                if (!IsLive) return new Bounds();
                GetWorldShape().GetMinMax(out Vector2 mn, out Vector2 mx);
                float z = transform.position.z;
                var b = new Bounds();
                b.SetMinMax(new Vector3(mn.x, mn.y, z), new Vector3(mx.x, mx.y, z));
                return b;
            }
        }

        public bool OverlapPoint(Vector2 point) => enabled && GetWorldShape().Contains(point);

        /// <summary>The point itself when it is inside the collider, otherwise the nearest point on its outline.</summary>
        public Vector2 ClosestPoint(Vector2 position) => GetWorldShape().ClosestPoint(position);

        /// <summary>Fills results with the other live colliders overlapping this one (creation order) and returns how many were written.</summary>
        public int Overlap(ContactFilter2D contactFilter, Collider2D[] results)
        {
            if (results == null) return 0;
            int n = 0;
            foreach (Collider2D other in Overlapping(contactFilter))
            {
                if (n >= results.Length) break;
                results[n++] = other;
            }
            return n;
        }

        public int Overlap(ContactFilter2D contactFilter, List<Collider2D> results)
        {
            if (results == null) return 0;
            results.Clear();
            results.AddRange(Overlapping(contactFilter));
            return results.Count;
        }

        private List<Collider2D> Overlapping(ContactFilter2D filter)
        {
            var found = new List<Collider2D>();
            if (!IsLive) return found;
            WorldShape2D mine = GetWorldShape();
            foreach (Collider2D other in EngineLoop.FindAll<Collider2D>())
            {
                if (ReferenceEquals(other, this) || !other.IsLive || !filter.Accepts(other)) continue;
                if (WorldShape2D.Overlap(mine, other.GetWorldShape())) found.Add(other);
            }
            return found;
        }

        internal float MaxAbsScaleXY()
        {
            Vector3 s = transform.lossyScale;
            return Math.Max(Math.Abs(s.x), Math.Abs(s.y));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override WorldShape2D GetWorldShape()
        {
            Vector2 h = size * 0.5f, o = offset;
            var corners = new[]
            {
                World(new Vector2(o.x - h.x, o.y - h.y)),
                World(new Vector2(o.x + h.x, o.y - h.y)),
                World(new Vector2(o.x + h.x, o.y + h.y)),
                World(new Vector2(o.x - h.x, o.y + h.y)),
            };
            return WorldShape2D.Polygons(new List<Vector2[]> { corners });
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        /// <summary>Centre through the transform; radius scaled by the larger of |lossyScale.x|, |lossyScale.y|.</summary>
        internal override WorldShape2D GetWorldShape() => WorldShape2D.Circle(World(offset), radius * MaxAbsScaleXY());
    }

    /// <summary>One or more closed paths (default: one unit square path around the origin).</summary>
    public class PolygonCollider2D : Collider2D
    {
        private List<Vector2[]> m_Paths = new List<Vector2[]>
        {
            new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) }
        };

        internal override WorldShape2D GetWorldShape()
        {
            var world = new List<Vector2[]>();
            foreach (Vector2[] path in m_Paths)
            {
                if (path == null || path.Length == 0) continue;
                var w = new Vector2[path.Length];
                for (int i = 0; i < path.Length; i++) w[i] = World(path[i] + offset);
                world.Add(w);
            }
            return WorldShape2D.Polygons(world);
        }
    }

    /// <summary>Queries over the live colliders (enabled, on active GameObjects), in creation order.</summary>
    public static class Physics2D
    {
        public const int AllLayers = -1;

        private static IEnumerable<Collider2D> Live(int layerMask)
        {
            foreach (Collider2D c in EngineLoop.FindAll<Collider2D>())
            {
                if (!c.IsLive) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                yield return c;
            }
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = AllLayers)
        {
            WorldShape2D circle = WorldShape2D.Circle(point, radius);
            var found = new List<Collider2D>();
            foreach (Collider2D c in Live(layerMask))
                if (WorldShape2D.Overlap(circle, c.GetWorldShape())) found.Add(c);
            return found.ToArray();
        }

        // Pairs of colliders overlapping at the last trigger check (at least one a trigger).
        internal static readonly HashSet<(Collider2D, Collider2D)> s_TriggerPairs = new HashSet<(Collider2D, Collider2D)>(new PairComparer());

        private sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
        {
            public bool Equals((Collider2D, Collider2D) p, (Collider2D, Collider2D) q) =>
                (ReferenceEquals(p.Item1, q.Item1) && ReferenceEquals(p.Item2, q.Item2)) ||
                (ReferenceEquals(p.Item1, q.Item2) && ReferenceEquals(p.Item2, q.Item1));

            public int GetHashCode((Collider2D, Collider2D) p) =>
                RuntimeHelpers.GetHashCode(p.Item1) ^ RuntimeHelpers.GetHashCode(p.Item2);
        }
    }

    /// <summary>
    /// Moved by its velocity each fixed step (then damped); forces change the velocity. No gravity
    /// is applied (nothing in the project relies on it and there is no ground to land on) and there
    /// is no collision response.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity { get; set; }
        /// <summary>Degrees per second around z.</summary>
        public float angularVelocity { get; set; }
        public float linearDamping { get; set; }
        public float angularDamping { get; set; } = 0.05f;
        public float gravityScale { get; set; } = 1f;
        public bool freezeRotation { get; set; }

        /// <summary>Force: velocity += force * fixedDeltaTime. Impulse: velocity += force (unit mass).</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            float k = mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime;
            linearVelocity += force * k;
        }

        /// <summary>Like AddForce, taking the rotational inertia as the mass (plain stand-in); result in degrees per second.</summary>
        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (freezeRotation) return;
            float k = mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime;
            angularVelocity += torque * k * Mathf.Rad2Deg;
        }

        internal void Step(float dt)
        {
            Transform t = transform;
            Vector3 p = t.position;
            if (linearVelocity.x != 0f || linearVelocity.y != 0f)
            {
                t.position = new Vector3(p.x + linearVelocity.x * dt, p.y + linearVelocity.y * dt, p.z);
            }
            if (!freezeRotation && angularVelocity != 0f)
                t.rotation = Quaternion.Euler(0f, 0f, angularVelocity * dt) * t.rotation;

            if (linearDamping > 0f) linearVelocity *= 1f / (1f + dt * linearDamping);
            if (angularDamping > 0f) angularVelocity *= 1f / (1f + dt * angularDamping);
        }
    }

    public static partial class EngineLoop
    {
        static partial void StepPhysics(float fixedDeltaTime)
        {
            foreach (Rigidbody2D rb in FindAll<Rigidbody2D>())
                if (rb != null) rb.Step(fixedDeltaTime);
        }

        /// <summary>
        /// Compares this frame's overlapping pairs (enabled colliders on active objects, at least one
        /// a trigger, not on the same GameObject or Rigidbody2D) with the last check's and sends
        /// OnTriggerEnter2D / OnTriggerExit2D to both GameObjects (each gets the other's collider).
        /// A pair that ends because a collider was destroyed, disabled or deactivated sends the exit
        /// to the sides still on an active GameObject.
        /// </summary>
        static partial void CheckTriggers()
        {
            var live = new List<Collider2D>();
            foreach (Collider2D c in FindAll<Collider2D>())
                if (c.IsLive) live.Add(c);

            var shapes = new WorldShape2D[live.Count];
            for (int i = 0; i < live.Count; i++) shapes[i] = live[i].GetWorldShape();

            var now = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
            {
                Collider2D a = live[i];
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D b = live[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (ReferenceEquals(a.gameObject, b.gameObject)) continue;
                    Rigidbody2D ra = a.attachedRigidbody;
                    if (ra != null && ReferenceEquals(ra, b.attachedRigidbody)) continue;
                    if (WorldShape2D.Overlap(shapes[i], shapes[j])) now.Add((a, b));
                }
            }

            var pairs = Physics2D.s_TriggerPairs;
            var nowSet = new HashSet<(Collider2D, Collider2D)>(now, pairs.Comparer);

            var ended = new List<(Collider2D, Collider2D)>();
            foreach (var p in pairs)
                if (!nowSet.Contains(p)) ended.Add(p);
            var started = new List<(Collider2D, Collider2D)>();
            foreach (var p in now)
                if (!pairs.Contains(p)) started.Add(p);

            pairs.Clear();
            foreach (var p in now) pairs.Add(p);

            foreach (var (a, b) in ended)
            {
                SendTrigger(a, "OnTriggerExit2D", b);
                SendTrigger(b, "OnTriggerExit2D", a);
            }
            foreach (var (a, b) in started)
            {
                SendTrigger(a, "OnTriggerEnter2D", b);
                SendTrigger(b, "OnTriggerEnter2D", a);
            }
        }

        private static void SendTrigger(Collider2D receiver, string message, Collider2D other)
        {
            if (receiver == null) return;
            GameObject go = receiver.gameObject;
            if (go == null || !go.activeInHierarchy) return;
            try
            {
                go.SendMessage(message, other);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static partial void ResetPhysics()
        {
            Physics2D.s_TriggerPairs.Clear();
        }
    }
}
