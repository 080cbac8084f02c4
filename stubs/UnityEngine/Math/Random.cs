// Stand-in for UnityEngine's Random (written from the game's callers): a seedable xorshift128 generator.
using System;

namespace UnityEngine {
public static class Random {
    static uint s0, s1, s2, s3;
    static Random() { InitState(0); } // fixed default seed so runs repeat

    public static void InitState(int seed) {
        s0 = (uint)seed; s1 = s0 * 1812433253u + 1u; s2 = s1 * 1812433253u + 1u; s3 = s2 * 1812433253u + 1u;
    }

    static uint Next() {
        uint t = s0 ^ (s0 << 11);
        s0 = s1; s1 = s2; s2 = s3;
        s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
        return s3;
    }

    // Uniform in [0, 1], both ends included.
    public static float value => (Next() & 0x7FFFFFu) / 8388607f;

    // Inclusive of both ends.
    public static float Range(float min, float max) => min + (max - min) * value;

    // Max exclusive; when max < min the range is (max, min].
    public static int Range(int min, int max) {
        if (min == max) return min;
        if (max > min) return min + (int)(Next() % (uint)(max - min));
        return min - (int)(Next() % (uint)(min - max));
    }

    public static Vector2 insideUnitCircle {
        get {
            float ang = value * 2f * Mathf.PI, r = (float)Math.Sqrt(value);
            return new Vector2((float)Math.Cos(ang) * r, (float)Math.Sin(ang) * r);
        }
    }

    public static Vector3 onUnitSphere {
        get {
            float z = Range(-1f, 1f), ang = value * 2f * Mathf.PI, r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
            return new Vector3((float)Math.Cos(ang) * r, (float)Math.Sin(ang) * r, z);
        }
    }
}
}
