// Stand-in for Unity's 2D colliders (Collider2D, BoxCollider2D, CircleCollider2D, CapsuleCollider2D): simple world shapes
// that overlap-test, give a contact point and normal, and take rays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // A collider's world shape: a convex core of 1 (circle), 2 (capsule) or 4 (box) points, grown by a radius.
    internal sealed class Shape
    {
        public readonly Vector2[] p;
        public readonly float r;
        public Shape(float r, params Vector2[] p) { this.p = p; this.r = r; }

        public Vector2 Center
        {
            get { Vector2 c = Vector2.zero; foreach (var v in p) c += v; return c / p.Length; }
        }

        public Bounds Bounds(float z)
        {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (var v in p) { minX = Math.Min(minX, v.x); minY = Math.Min(minY, v.y); maxX = Math.Max(maxX, v.x); maxY = Math.Max(maxY, v.y); }
            return new Bounds(new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, z), new Vector3(maxX - minX + 2f * r, maxY - minY + 2f * r, 0f));
        }

        void Project(Vector2 axis, out float min, out float max)
        {
            min = float.MaxValue; max = float.MinValue;
            foreach (var v in p) { float d = Vector2.Dot(v, axis); min = Math.Min(min, d); max = Math.Max(max, d); }
            min -= r; max += r;
        }

        IEnumerable<Vector2> EdgeNormals()
        {
            for (int i = 0; p.Length > 1 && i < (p.Length == 2 ? 1 : p.Length); i++)
            {
                Vector2 e = p[(i + 1) % p.Length] - p[i];
                if (e.sqrMagnitude > 1e-12f) yield return new Vector2(e.y, -e.x).normalized;
            }
        }

        // Separating axes: the edge normals of both cores and the directions between their points (the rounded parts).
        // Overlapping: the normal (from a towards b) and depth of the least penetration.
        public static bool Overlap(Shape a, Shape b, out Vector2 normal, out float depth)
        {
            normal = Vector2.up; depth = float.MaxValue;
            var axes = new List<Vector2>(a.EdgeNormals());
            axes.AddRange(b.EdgeNormals());
            foreach (var pa in a.p) foreach (var pb in b.p) if ((pb - pa).sqrMagnitude > 1e-12f) axes.Add((pb - pa).normalized);
            if (axes.Count == 0) { depth = a.r + b.r; return depth > 0f; }
            foreach (var axis in axes)
            {
                a.Project(axis, out float minA, out float maxA);
                b.Project(axis, out float minB, out float maxB);
                float forward = maxA - minB, backward = maxB - minA;
                if (forward <= 0f || backward <= 0f) return false;
                if (Math.Min(forward, backward) < depth) { depth = Math.Min(forward, backward); normal = forward <= backward ? axis : -axis; }
            }
            return true;
        }

        // A point where a (deepest along n) and b (deepest along -n) meet: midway between their fronts along n, and in
        // the middle of where their front features overlap across n.
        public static Vector2 ContactPoint(Shape a, Shape b, Vector2 n)
        {
            var t = new Vector2(-n.y, n.x);
            a.Front(n, out float da, out float a0, out float a1);
            b.Front(-n, out float db, out float b0, out float b1);
            float across = (Math.Max(a0, -b1) + Math.Min(a1, -b0)) * 0.5f; // b's span was measured across -n
            return n * ((da - db) * 0.5f) + t * across;
        }

        // The foremost extent along n (radius included) and the span across n of the core points that reach it.
        void Front(Vector2 n, out float front, out float min, out float max)
        {
            var t = new Vector2(-n.y, n.x);
            front = float.MinValue;
            foreach (var v in p) front = Math.Max(front, Vector2.Dot(v, n));
            min = float.MaxValue; max = float.MinValue;
            foreach (var v in p)
                if (Vector2.Dot(v, n) >= front - 1e-3f) { float s = Vector2.Dot(v, t); min = Math.Min(min, s); max = Math.Max(max, s); }
            front += r;
        }

        // First hit of a ray (unit direction) on the shape grown by extra: starting inside hits at once (normal against the ray).
        public bool Ray(Vector2 origin, Vector2 dir, float extra, float maxDistance, out float distance, out Vector2 normal)
        {
            distance = float.MaxValue; normal = -dir;
            if (Overlap(new Shape(extra, origin), this, out _, out _)) { distance = 0f; return true; }
            float r = this.r + extra;
            Vector2 c = Center;
            for (int i = 0; p.Length > 1 && i < p.Length; i++)
            {
                Vector2 a = p[i], e = p[(i + 1) % p.Length] - a;
                if (e.sqrMagnitude < 1e-12f) continue;
                Vector2 m = new Vector2(e.y, -e.x).normalized;
                if (p.Length > 2 && Vector2.Dot(m, a - c) < 0f) m = -m;
                float facing = Vector2.Dot(dir, m);
                if (facing >= 0f) continue;
                float d = Vector2.Dot(a + m * r - origin, m) / facing;
                float along = Vector2.Dot(origin + dir * d - a, e) / e.sqrMagnitude;
                if (d >= 0f && d < distance && along >= 0f && along <= 1f) { distance = d; normal = m; }
            }
            for (int i = 0; r > 0f && i < p.Length; i++)
            {
                Vector2 f = origin - p[i];
                float bq = Vector2.Dot(f, dir), disc = bq * bq - (f.sqrMagnitude - r * r);
                if (disc < 0f) continue;
                float d = -bq - (float)Math.Sqrt(disc);
                if (d >= 0f && d < distance) { distance = d; normal = (origin + dir * d - p[i]) / r; }
            }
            return distance <= maxDistance;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Collider2D() { Physics2D.colliders.Add(this); }

        // The body this collider belongs to: on its own object or the nearest parent.
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent) { var rb = t.GetComponent<Rigidbody2D>(); if (rb != null) return rb; }
                return null;
            }
        }

        public Bounds bounds { get { return WorldShape().Bounds(transform.position.z); } }

        // A plain Collider2D's bounds: a point at its offset.
        internal virtual Shape WorldShape() { return new Shape(0f, Point(offset)); }
        internal Vector2 Point(Vector2 local) { return transform.TransformPoint(local); }
        internal float Scale { get { Vector3 s = transform.lossyScale; return Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }

        // In the world: a box, circle or capsule (a plain Collider2D is a blank placeholder for missing data), enabled, on
        // an active object, its body (if any) simulated.
        internal bool InWorld
        {
            get
            {
                if (GetType() == typeof(Collider2D) || destroyed || !enabled || !gameObject.activeInHierarchy) return false;
                var body = attachedRigidbody;
                return body == null || body.simulated;
            }
        }

        // The colliders of other bodies overlapping this one, through the filter's layer mask and trigger choice.
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            if (!InWorld) return 0;
            var shape = WorldShape();
            var body = attachedRigidbody;
            int n = 0;
            foreach (var c in Physics2D.Live())
            {
                if (n == results.Length) break;
                if (c == this || (body != null && c.attachedRigidbody == body) || (c.isTrigger && !contactFilter.useTriggers)) continue;
                if (contactFilter.useLayerMask && (contactFilter.layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (Shape.Overlap(shape, c.WorldShape(), out _, out _)) results[n++] = c;
            }
            return n;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
        internal override Shape WorldShape()
        {
            float hx = size.x * 0.5f, hy = size.y * 0.5f;
            return new Shape(0f, Point(offset + new Vector2(-hx, -hy)), Point(offset + new Vector2(hx, -hy)),
                Point(offset + new Vector2(hx, hy)), Point(offset + new Vector2(-hx, hy)));
        }
    }

    // Upright: a segment along local y grown by half the width.
    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1f);
        internal override Shape WorldShape()
        {
            float half = Math.Max(0f, (size.y - size.x) * 0.5f);
            return new Shape(size.x * 0.5f * Scale, Point(offset + new Vector2(0f, -half)), Point(offset + new Vector2(0f, half)));
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Shape WorldShape() { return new Shape(radius * Scale, Point(offset)); }
    }
}
