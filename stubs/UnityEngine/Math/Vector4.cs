// Stand-in for UnityEngine's Vector4 (written from the game's callers).
using System;
using System.Globalization;

namespace UnityEngine {
public struct Vector4 : IEquatable<Vector4> {
    public const float kEpsilon = 1e-5f;
    public float x, y, z, w;
    public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Vector4 zero => new Vector4(0f, 0f, 0f, 0f);
    public static Vector4 one => new Vector4(1f, 1f, 1f, 1f);

    public float sqrMagnitude => x * x + y * y + z * z + w * w;
    public static Vector4 MoveTowards(Vector4 current, Vector4 target, float maxDelta) {
        Vector4 d = target - current; float sq = d.sqrMagnitude;
        if (sq == 0f || (maxDelta >= 0f && sq <= maxDelta * maxDelta)) return target;
        return current + d / (float)Math.Sqrt(sq) * maxDelta;
    }

    public static Vector4 operator +(Vector4 a, Vector4 b) => new Vector4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
    public static Vector4 operator -(Vector4 a, Vector4 b) => new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
    public static Vector4 operator *(Vector4 a, float d) => new Vector4(a.x * d, a.y * d, a.z * d, a.w * d);
    public static Vector4 operator /(Vector4 a, float d) => new Vector4(a.x / d, a.y / d, a.z / d, a.w / d);
    public static bool operator ==(Vector4 a, Vector4 b) => (a - b).sqrMagnitude < kEpsilon * kEpsilon;
    public static bool operator !=(Vector4 a, Vector4 b) => !(a == b);

    public bool Equals(Vector4 o) => x == o.x && y == o.y && z == o.z && w == o.w;
    public override bool Equals(object o) => o is Vector4 v && Equals(v);
    public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2}, {3:F2})", x, y, z, w);
}
}
