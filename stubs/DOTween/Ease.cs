// Stand-in for DOTween: the ease curves (t in 0..1 to eased 0..1; Unset means the default OutQuad).
using System;

namespace DG.Tweening
{
    internal static class EaseManager
    {
        /// <summary>
        /// Back's overshoot and the elastic period are fixed here, so every tween uses the same
        /// values. DOTween lets SetEase pass its own overshoot, or amplitude and period, for each
        /// tween.
        /// </summary>
        const float Back = 1.70158f, Pi = (float)Math.PI;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Pi / 2f);
                case Ease.OutSine: return (float)Math.Sin(t * Pi / 2f);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Pi * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.Unset: case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = t - 1f; return u * u * u + 1f; }
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * (t - 1f) * (t - 1f) * (t - 1f);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: { float u = t - 1f; return 1f - u * u * u * u; }
                case Ease.InOutQuart: { if (t < 0.5f) return 8f * t * t * t * t; float u = t - 1f; return 1f - 8f * u * u * u * u; }
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: { float u = t - 1f; return u * u * u * u * u + 1f; }
                case Ease.InOutQuint: { if (t < 0.5f) return 16f * t * t * t * t * t; float u = t - 1f; return 1f + 16f * u * u * u * u * u; }
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t <= 0f) return 0f; if (t >= 1f) return 1f;
                    return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case Ease.OutCirc: return (float)Math.Sqrt(Math.Max(0f, 1f - (t - 1f) * (t - 1f)));
                case Ease.InOutCirc:
                    return t < 0.5f ? 0.5f * (1f - (float)Math.Sqrt(Math.Max(0f, 1f - 4f * t * t)))
                                    : 0.5f * ((float)Math.Sqrt(Math.Max(0f, 1f - (2f * t - 2f) * (2f * t - 2f))) + 1f);
                case Ease.InElastic: return 1f - Elastic(1f - t);
                case Ease.OutElastic: return Elastic(t);
                case Ease.InOutElastic: return t < 0.5f ? 0.5f * (1f - Elastic(1f - 2f * t)) : 0.5f + 0.5f * Elastic(2f * t - 1f);
                case Ease.InBack: return t * t * ((Back + 1f) * t - Back);
                case Ease.OutBack: { float u = t - 1f; return u * u * ((Back + 1f) * u + Back) + 1f; }
                case Ease.InOutBack:
                {
                    const float s = Back * 1.525f; float u = t * 2f;
                    if (u < 1f) return 0.5f * (u * u * ((s + 1f) * u - s));
                    u -= 2f; return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
                }
                case Ease.InBounce: return 1f - Bounce(1f - t);
                case Ease.OutBounce: return Bounce(t);
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1f - Bounce(1f - 2f * t)) : 0.5f + 0.5f * Bounce(2f * t - 1f);
                case Ease.Flash: return Flash(t);
                case Ease.InFlash: return Flash(t * t);
                case Ease.OutFlash: return Flash(-t * (t - 2f));
                case Ease.InOutFlash: return Flash(t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t);
                default: return t;
            }
        }

        static float Elastic(float t)
        {
            if (t <= 0f) return 0f; if (t >= 1f) return 1f;
            const float p = 0.3f;
            return (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - p / 4f) * (2f * Pi) / p) + 1f;
        }

        static float Bounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
        }

        // Flash: the value blinks between start and end (up, down, up: three strokes) and settles on the end.
        static float Flash(float t)
        {
            const int strokes = 3;
            if (t >= 1f) return 1f; if (t <= 0f) return 0f;
            float x = t * strokes; int i = (int)x; float u = x - i;
            return (i & 1) == 0 ? u : 1f - u;
        }
    }
}
