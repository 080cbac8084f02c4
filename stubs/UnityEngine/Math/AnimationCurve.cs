// Stand-in for UnityEngine's AnimationCurve and Keyframe (written from the game's callers): Hermite between keys, clamped outside.
using System;

namespace UnityEngine {
/// <summary>
/// Unity's Keyframe also carries in and out weights and a weighted mode. This stub keeps none of
/// them, so every span between keys is evaluated as a plain cubic Hermite curve.
/// </summary>
public struct Keyframe {
    public float time, value, inTangent, outTangent;
    public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
    public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
}

[Serializable]
public class AnimationCurve {
    Keyframe[] m_Keys = new Keyframe[0];
    public AnimationCurve() {}
    public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

    public Keyframe[] keys {
        get => (Keyframe[])m_Keys.Clone();
        set { m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone(); Array.Sort(m_Keys, (p, q) => p.time.CompareTo(q.time)); }
    }
    public int length => m_Keys.Length;

    public float Evaluate(float time) {
        var k = m_Keys;
        if (k.Length == 0) return 0f;
        if (time <= k[0].time) return k[0].value;
        if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
        int i = 1;
        while (k[i].time < time) i++;
        Keyframe a = k[i - 1], b = k[i];
        float dt = b.time - a.time;
        if (dt <= 0f) return b.value;
        if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
        float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
        float h00 = 2f * t3 - 3f * t2 + 1f, h10 = t3 - 2f * t2 + t, h01 = -2f * t3 + 3f * t2, h11 = t3 - t2;
        return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
    }
}
}
