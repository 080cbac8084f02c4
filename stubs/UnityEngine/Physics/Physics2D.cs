// Stand-in for Unity's 2D physics world: Physics2D (Simulate, gravity, the collision matrix, the queries the game makes) and
// the collision message types (Collision2D, ContactPoint2D, RaycastHit2D, ContactFilter2D).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; } // from collider (the other one) towards otherCollider (the receiver's)
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
    }

    public class Collision2D
    {
        // collider/rigidbody: the incoming (other) object's; otherCollider/otherRigidbody: the receiving object's.
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public Rigidbody2D otherRigidbody { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; } // the other body's velocity less the receiver's
        public ContactPoint2D[] contacts { get; internal set; } = new ContactPoint2D[0];
        public int contactCount { get { return contacts.Length; } }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public int GetContacts(ContactPoint2D[] results)
        {
            int n = Math.Min(results.Length, contacts.Length);
            Array.Copy(contacts, results, n);
            return n;
        }
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public int layerMask;
        public void SetLayerMask(int mask) { layerMask = mask; useLayerMask = true; }
    }

    // One step: forces and gravity into velocities, joints share velocities, bodies move; then the overlapping pairs are
    // found, solid ones push apart (velocity along the normal with Unity's default friction 0.4, no bounce; positions by
    // the depth, mass-weighted), joints pull their anchors together, and the Enter/Stay/Exit messages go out. Contacts
    // change linear velocities only (no turning); a pair interacts only when one of its bodies is dynamic.
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public static bool autoSimulation = true;
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        const float Friction = 0.4f, Slop = 0.005f;
        const int PositionIterations = 4;

        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<HingeJoint2D> joints = new List<HingeJoint2D>();
        static readonly int[] layerMasks = Enumerable.Repeat(-1, 32).ToArray(); // bit j of [i]: layers i and j collide
        static readonly HashSet<(Collider2D, Collider2D)> ignoredPairs = new HashSet<(Collider2D, Collider2D)>(new PairComparer());
        static Dictionary<(Collider2D, Collider2D), Contact> touching = new Dictionary<(Collider2D, Collider2D), Contact>(new PairComparer());
        static bool simulating;

        // Pairs by reference (destroyed colliders all compare equal to null, so Unity equality would mix them up).
        sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
        {
            public bool Equals((Collider2D, Collider2D) x, (Collider2D, Collider2D) y) { return ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2); }
            public int GetHashCode((Collider2D, Collider2D) p) { return RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2); }
        }

        sealed class Contact
        {
            public Collider2D a, b;
            public Rigidbody2D ra, rb;
            public Vector2 normal, point, relativeVelocity; // normal from a towards b; relativeVelocity: b's less a's
            public bool trigger;
            public (Collider2D, Collider2D) Key { get { return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a); } }
        }

        // The colliders in the world now (instances only: prefab assets and destroyed ones are dropped from the lists).
        internal static List<Collider2D> Live()
        {
            colliders.RemoveAll(c => c.destroyed || c.gameObject.isAsset);
            return colliders.Where(c => c.InWorld).ToList();
        }

        public static bool Simulate(float step)
        {
            if (simulating || step <= 0f) return false;
            simulating = true;
            try
            {
                bodies.RemoveAll(b => b.destroyed || b.gameObject.isAsset);
                joints.RemoveAll(j => j.destroyed || j.gameObject.isAsset);
                var moving = bodies.Where(b => b.InWorld).ToList();
                var hinges = joints.Where(j => j.Active).ToList();
                foreach (var b in moving) b.Integrate(step);
                foreach (var j in hinges) j.Solve(false);
                foreach (var b in moving) b.Move(step);
                var contacts = FindContacts(hinges);
                var solid = contacts.Where(c => !c.trigger).ToList();
                foreach (var c in solid) Push(c, false);
                foreach (var j in hinges) j.Solve(false);
                for (int i = 0; i < PositionIterations; i++)
                {
                    foreach (var c in solid) Push(c, true);
                    foreach (var j in hinges) j.Solve(true);
                }
                Report(contacts);
            }
            finally { simulating = false; }
            return true;
        }

        static List<Contact> FindContacts(List<HingeJoint2D> hinges)
        {
            var live = Live();
            var shapes = live.Select(c => c.WorldShape()).ToList();
            var boxes = shapes.Select(s => s.Bounds(0f)).ToList();
            var owners = live.Select(c => c.attachedRigidbody).ToList();
            var joined = new HashSet<(Rigidbody2D, Rigidbody2D)>(hinges.Where(j => j.connectedBody != null).SelectMany(j => new[] { (j.Body, j.connectedBody), (j.connectedBody, j.Body) }));
            var found = new List<Contact>();
            for (int i = 0; i < live.Count; i++)
                for (int k = i + 1; k < live.Count; k++)
                {
                    Rigidbody2D ra = owners[i], rb = owners[k];
                    if (ReferenceEquals(ra, rb) || !Dynamic(ra) && !Dynamic(rb) || !Near(boxes[i], boxes[k])) continue;
                    if (ignoredPairs.Contains((live[i], live[k])) || GetIgnoreLayerCollision(live[i].gameObject.layer, live[k].gameObject.layer)) continue;
                    if (ra != null && rb != null && joined.Contains((ra, rb))) continue;
                    if (!Shape.Overlap(shapes[i], shapes[k], out Vector2 normal, out _)) continue;
                    Vector2 point = Shape.ContactPoint(shapes[i], shapes[k], normal);
                    found.Add(new Contact
                    {
                        a = live[i], b = live[k], ra = ra, rb = rb, normal = normal, point = point,
                        relativeVelocity = Velocity(rb) - Velocity(ra), trigger = live[i].isTrigger || live[k].isTrigger,
                    });
                }
            return found;
        }

        static bool Near(Bounds x, Bounds y)
        {
            return Math.Abs(x.center.x - y.center.x) <= x.extents.x + y.extents.x && Math.Abs(x.center.y - y.center.y) <= x.extents.y + y.extents.y;
        }
        static bool Dynamic(Rigidbody2D body) { return body != null && body.bodyType == RigidbodyType2D.Dynamic; }
        static Vector2 Velocity(Rigidbody2D body) { return body != null ? body.velocity : Vector2.zero; }
        static float InverseMass(Rigidbody2D body) { return body != null ? body.InverseMass : 0f; }

        // Velocities: stop the approach at the contact point (the turning of a body counts in its point's speed) and
        // rub with friction. Positions: move apart by the depth less a small slop, so that a resting contact stays touching.
        static void Push(Contact c, bool positions)
        {
            float ia = InverseMass(c.ra), ib = InverseMass(c.rb), sum = ia + ib;
            if (sum == 0f) return;
            Vector2 impulse;
            if (positions)
            {
                if (!Shape.Overlap(c.a.WorldShape(), c.b.WorldShape(), out Vector2 normal, out float depth) || depth <= Slop) return;
                impulse = normal * ((depth - Slop) / sum);
                if (ia > 0f) c.ra.position -= impulse * ia;
                if (ib > 0f) c.rb.position += impulse * ib;
                return;
            }
            Vector2 relative = (c.rb != null ? c.rb.PointVelocity(c.point) : Vector2.zero) - (c.ra != null ? c.ra.PointVelocity(c.point) : Vector2.zero);
            float approach = Vector2.Dot(relative, c.normal);
            if (approach >= 0f) return;
            float push = -approach / sum;
            impulse = c.normal * push;
            Vector2 slide = relative - c.normal * approach;
            float speed = slide.magnitude;
            if (speed > 1e-6f) impulse -= slide / speed * Math.Min(Friction * push, speed / sum);
            if (ia > 0f) c.ra.velocity -= impulse * ia;
            if (ib > 0f) c.rb.velocity += impulse * ib;
        }

        // Enter for new pairs, Stay for pairs that were touching the step before, Exit for pairs no longer touching.
        static void Report(List<Contact> contacts)
        {
            var now = new Dictionary<(Collider2D, Collider2D), Contact>(new PairComparer());
            foreach (var c in contacts) now[c.Key] = c;
            var before = touching;
            touching = now;
            foreach (var c in contacts) Send(c, before.ContainsKey(c.Key) ? "Stay" : "Enter");
            foreach (var pair in before) if (!now.ContainsKey(pair.Key)) Send(pair.Value, "Exit");
        }

        static void Send(Contact c, string phase)
        {
            string message = (c.trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            Deliver(c.a, message, c.trigger ? c.b : (object)Collision(c.b, c.rb, c.a, c.ra, -c.normal, c.point, -c.relativeVelocity, phase));
            Deliver(c.b, message, c.trigger ? c.a : (object)Collision(c.a, c.ra, c.b, c.rb, c.normal, c.point, c.relativeVelocity, phase));
        }

        // What the receiver of `self` gets: the other's collider and body, the normal pointing towards the receiver.
        static Collision2D Collision(Collider2D other, Rigidbody2D otherBody, Collider2D self, Rigidbody2D selfBody, Vector2 normal, Vector2 point, Vector2 relativeVelocity, string phase)
        {
            var contacts = phase == "Exit" ? new ContactPoint2D[0]
                : new[] { new ContactPoint2D { point = point, normal = normal, collider = other, otherCollider = self } };
            return new Collision2D { collider = other, rigidbody = otherBody, otherCollider = self, otherRigidbody = selfBody, relativeVelocity = relativeVelocity, contacts = contacts };
        }

        // To every script of the collider's object and, for a collider on a child, of its body's object (as Unity does,
        // disabled scripts included).
        static void Deliver(Collider2D self, string message, object arg)
        {
            if (self.destroyed || !self.gameObject.activeInHierarchy) return;
            var body = self.attachedRigidbody;
            foreach (var mb in self.GetComponents<MonoBehaviour>()) Engine.Send(mb, message, arg);
            if (body != null && body.gameObject != self.gameObject)
                foreach (var mb in body.GetComponents<MonoBehaviour>()) Engine.Send(mb, message, arg);
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ignore) { ignoredPairs.Add((collider1, collider2)); ignoredPairs.Add((collider2, collider1)); }
            else { ignoredPairs.Remove((collider1, collider2)); ignoredPairs.Remove((collider2, collider1)); }
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { layerMasks[layer1] &= ~(1 << layer2); layerMasks[layer2] &= ~(1 << layer1); }
            else { layerMasks[layer1] |= 1 << layer2; layerMasks[layer2] |= 1 << layer1; }
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (layerMasks[layer1] & (1 << layer2)) == 0; }

        // ---- queries (triggers included, as with Unity's queriesHitTriggers default) ----
        static bool InMask(Collider2D c, int layerMask) { return (layerMask & (1 << c.gameObject.layer)) != 0; }

        static List<Collider2D> Overlapping(Vector2 point, float radius, int layerMask)
        {
            var circle = new Shape(radius, point);
            return Live().Where(c => InMask(c, layerMask) && Shape.Overlap(circle, c.WorldShape(), out _, out _)).ToList();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Overlapping(point, radius, layerMask).ToArray();
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            return Fill(Overlapping(point, radius, layerMask), results);
        }

        // Hits along the way, nearest first; a cast that starts inside a collider hits it at distance 0.
        static List<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Live())
                if (InMask(c, layerMask) && c.WorldShape().Ray(origin, dir, radius, distance, out float d, out Vector2 normal))
                    hits.Add(new RaycastHit2D { collider = c, distance = d, normal = normal, point = origin + dir * d - normal * radius });
            return hits.OrderBy(h => h.distance).ToList();
        }

        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results,
            float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Fill(Cast(origin, radius, direction, distance, layerMask), results);
        }

        public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask = DefaultRaycastLayers)
        {
            return Fill(Cast(start, 0f, end - start, (end - start).magnitude, layerMask), results);
        }

        static int Fill<T>(List<T> found, T[] results)
        {
            int n = Math.Min(found.Count, results.Length);
            found.CopyTo(0, results, 0, n);
            return n;
        }
    }
}
