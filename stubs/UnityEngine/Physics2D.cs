// Stand-in for the Unity engine (UnityEngine): plain 2D physics. Bodies fall and move, a dynamic body's solid
// circles are pushed out of other solid shapes, contacts and trigger overlaps send the Enter/Exit messages, and
// rays find solid shapes (queries skip triggers, as with "Queries Hit Triggers" off in the project settings).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int bits) => new LayerMask { value = bits };
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1, mass = 1;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        internal Vector2 force;
        public void AddForce(Vector2 f) { force += f; }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal Rigidbody2D body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D rb) return rb;
                return null;
            }
        }
        internal bool live => enabled && gameObject.activeInHierarchy;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal Vector2 center => transform.TransformPoint(offset);
        internal float worldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];
        internal Vector2[] world => points.Select(p => transform.TransformPoint(p + offset)).ToArray();
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public GameObject gameObject => collider.body != null ? collider.body.gameObject : collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        const float Skin = 0.01f;
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static List<Collider2D> Colliders() => GameObject.Active<Collider2D>().Where(c => c.enabled).ToList();

        internal static void Step(float dt)
        {
            List<Collider2D> colliders = Colliders();
            Dictionary<Collider2D, Rigidbody2D> bodyOf = colliders.ToDictionary(c => c, c => c.body);
            var bodies = bodyOf.Values.Where(b => b != null).Distinct().ToList();
            foreach (Rigidbody2D rb in bodies)
            {
                if (rb.bodyType == RigidbodyType2D.Dynamic)
                    rb.velocity += gravity * (rb.gravityScale * dt) + rb.force * (dt / rb.mass);
                rb.force = Vector2.zero;
                if (rb.bodyType != RigidbodyType2D.Static)
                    rb.transform.position = (Vector3)((Vector2)rb.transform.position + rb.velocity * dt) + new Vector3(0, 0, rb.transform.position.z);
            }

            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (Rigidbody2D rb in bodies.Where(b => b.bodyType == RigidbodyType2D.Dynamic))
            {
                var own = colliders.Where(c => bodyOf[c] == rb).ToList();
                for (int pass = 0; pass < 4; pass++)
                    foreach (CircleCollider2D circle in own.OfType<CircleCollider2D>().Where(c => !c.isTrigger))
                        foreach (Collider2D other in colliders)
                        {
                            if (other.isTrigger || bodyOf[other] == rb || !Penetration(circle, other, out Vector2 normal, out float depth)) continue;
                            rb.transform.position += (Vector3)(normal * depth);
                            float into = Vector2.Dot(rb.velocity, normal);
                            if (into < 0) rb.velocity -= normal * into;
                        }
                foreach (Collider2D mine in own)
                    foreach (Collider2D other in colliders)
                        if (bodyOf[other] != rb && Touches(mine, other, mine.isTrigger || other.isTrigger ? 0 : Skin))
                            now.Add(Order(mine, other));
            }

            // Triggers are told first, so a trigger met in the same step as a contact is already known at the contact.
            foreach (var pair in now.Where(p => !touching.Contains(p)).OrderBy(p => p.Item1.isTrigger || p.Item2.isTrigger ? 0 : 1).ToList()) Tell(pair, "Enter");
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList()) Tell(pair, "Exit");
            touching = now;
        }

        static (Collider2D, Collider2D) Order(Collider2D a, Collider2D b) => a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);

        static void Tell((Collider2D a, Collider2D b) pair, string phase)
        {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            // OnCollisionExit2D is never sent here, whereas Unity sends it when a contact ends;
            // only trigger pairs get an Exit message.
            if (!trigger && phase == "Exit") return;
            foreach (var (self, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
            {
                if (self.destroyed || !self.gameObject.activeInHierarchy) continue;
                object arg = trigger ? (object)other : new Collision2D { collider = other, otherCollider = self };
                foreach (MonoBehaviour mb in self.gameObject.components.OfType<MonoBehaviour>().ToList())
                    Engine.Send(mb, (trigger ? "OnTrigger" : "OnCollision") + phase + "2D", arg);
            }
        }

        static bool Touches(Collider2D a, Collider2D b, float skin)
        {
            if (!a.live || !b.live) return false;
            if (a is CircleCollider2D ca) return Penetration(ca, b, out _, out float depth, skin);
            if (b is CircleCollider2D cb) return Penetration(cb, a, out _, out float depth2, skin);
            return PolygonsOverlap(((PolygonCollider2D)a).world, ((PolygonCollider2D)b).world);
        }

        /// <summary>How far, and along which normal, a circle must move to leave another shape.</summary>
        static bool Penetration(CircleCollider2D circle, Collider2D other, out Vector2 normal, out float depth, float skin = 0)
        {
            normal = Vector2.zero;
            depth = 0;
            if (!circle.live || !other.live) return false;
            Vector2 c = circle.center;
            float r = circle.worldRadius + skin;
            if (other is CircleCollider2D oc)
            {
                Vector2 d = c - oc.center;
                float dist = d.magnitude, reach = r + oc.worldRadius;
                if (dist >= reach) return false;
                normal = dist > 1e-6f ? d / dist : Vector2.up;
                depth = reach - dist;
                return true;
            }
            Vector2[] poly = ((PolygonCollider2D)other).world;
            if (poly.Length < 3) return false;
            bool inside = Inside(poly, c);
            float best = float.MaxValue;
            Vector2 closest = c;
            for (int i = 0; i < poly.Length; i++)
            {
                Vector2 p = ClosestOnSegment(poly[i], poly[(i + 1) % poly.Length], c);
                float dist = (c - p).magnitude;
                if (dist < best) { best = dist; closest = p; }
            }
            if (!inside && best >= r) return false;
            if (best > 1e-6f) normal = (c - closest) / best * (inside ? -1 : 1);
            else normal = (c - Centroid(poly)).normalized;
            depth = inside ? r + best : r - best;
            return true;
        }

        static Vector2 Centroid(Vector2[] poly) => poly.Aggregate(Vector2.zero, (s, p) => s + p) / poly.Length;

        static Vector2 ClosestOnSegment(Vector2 a, Vector2 b, Vector2 p)
        {
            Vector2 ab = b - a;
            float len = Vector2.Dot(ab, ab);
            float t = len < 1e-9f ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, ab) / len);
            return a + ab * t;
        }

        static bool Inside(Vector2[] poly, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                if ((poly[i].y > p.y) != (poly[j].y > p.y) &&
                    p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                    inside = !inside;
            return inside;
        }

        static bool PolygonsOverlap(Vector2[] a, Vector2[] b)
        {
            foreach (Vector2[] shape in new[] { a, b })
                for (int i = 0; i < shape.Length; i++)
                {
                    Vector2 edge = shape[(i + 1) % shape.Length] - shape[i];
                    var axis = new Vector2(-edge.y, edge.x);
                    float aMin = a.Min(p => Vector2.Dot(p, axis)), aMax = a.Max(p => Vector2.Dot(p, axis));
                    float bMin = b.Min(p => Vector2.Dot(p, axis)), bMax = b.Max(p => Vector2.Dot(p, axis));
                    if (aMax < bMin || bMax < aMin) return false;
                }
            return a.Length > 0 && b.Length > 0;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            var hit = new RaycastHit2D { distance = float.MaxValue };
            foreach (Collider2D c in Colliders())
            {
                if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = c is CircleCollider2D circle ? RayCircle(origin, dir, circle.center, circle.worldRadius) : RayPolygon(origin, dir, ((PolygonCollider2D)c).world);
                if (t <= distance && t < hit.distance) hit = new RaycastHit2D { collider = c, distance = t, point = origin + dir * t };
            }
            return hit.collider != null ? hit : default(RaycastHit2D);
        }

        static float RayCircle(Vector2 o, Vector2 d, Vector2 c, float r)
        {
            Vector2 m = o - c;
            float b = Vector2.Dot(m, d), q = Vector2.Dot(m, m) - r * r;
            if (q <= 0) return 0;
            float disc = b * b - q;
            if (b > 0 || disc < 0) return float.MaxValue;
            return -b - (float)Math.Sqrt(disc);
        }

        static float RayPolygon(Vector2 o, Vector2 d, Vector2[] poly)
        {
            if (poly.Length < 3) return float.MaxValue;
            if (Inside(poly, o)) return 0;
            float best = float.MaxValue;
            for (int i = 0; i < poly.Length; i++)
            {
                Vector2 a = poly[i], e = poly[(i + 1) % poly.Length] - a;
                float den = d.x * e.y - d.y * e.x;
                if (Math.Abs(den) < 1e-9f) continue;
                Vector2 ao = a - o;
                float t = (ao.x * e.y - ao.y * e.x) / den, s = (ao.x * d.y - ao.y * d.x) / den;
                if (t >= 0 && s >= 0 && s <= 1) best = Math.Min(best, t);
            }
            return best;
        }
    }
}
