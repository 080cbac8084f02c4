using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvroVel.Tool
{
    /// The maker's toolkit helpers: linear remaps, 2D rotations, raycast helpers, coroutine helpers.
    /// (BigMarch.Tool.Utility is this same helper under another name.)
    public static class Utility
    {
        #region Remap

        /// Maps value from [from1, to1] onto [from2, to2], not clamped.
        public static float Remap(float value, float from1, float to1, float from2, float to2)
        {
            return from2 + (value - from1) / (to1 - from1) * (to2 - from2);
        }

        /// Same as Remap.
        public static float Mapping(float value, float from1, float to1, float from2, float to2)
        {
            return Remap(value, from1, to1, from2, to2);
        }

        /// Same as Remap (the value first: also usable as an extension).
        public static float ValueMapping(this float value, float from1, float to1, float from2, float to2)
        {
            return Remap(value, from1, to1, from2, to2);
        }

        /// Same as Remap (the value first: also usable as an extension).
        public static float GetMapped(this float value, float from1, float to1, float from2, float to2)
        {
            return Remap(value, from1, to1, from2, to2);
        }

        /// Remap with the result kept inside [from2, to2].
        public static float GetMappedClamped(this float value, float from1, float to1, float from2, float to2)
        {
            return Lerp(value, from1, to1, from2, to2);
        }

        /// The point of the line through (x0, y0) and (x1, y1) at x, not clamped.
        public static float MapFromLine(float x, float x0, float x1, float y0, float y1)
        {
            return Remap(x, x0, x1, y0, y1);
        }

        /// Lerp from a to b by where value lies in [from, to], clamped to [a, b].
        public static float Lerp(float value, float from, float to, float a, float b)
        {
            float t = Mathf.Clamp01((value - from) / (to - from));
            return Mathf.Lerp(a, b, t);
        }

        /// Lerp from a to b by where value lies in [from, to], not clamped.
        public static float LerpUnclamped(float value, float from, float to, float a, float b)
        {
            return Remap(value, from, to, a, b);
        }

        /// The 0-1 position of value in [from, to], carried onto [a, b] (clamped).
        public static float Get01With(float value, float from, float to, float a, float b)
        {
            return Lerp(value, from, to, a, b);
        }

        #endregion

        #region Rotation

        /// Rotation about the z axis that turns the right axis (x) onto the given 2D direction.
        public static Quaternion getQuatByVector2(Vector2 direction)
        {
            return Quaternion.Euler(0f, 0f, (float)Math.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
        }

        /// Same as getQuatByVector2.
        public static Quaternion GetRotation(Vector2 direction)
        {
            return getQuatByVector2(direction);
        }

        /// Rotation about the z axis (the up axis of the view plane) that points the right axis along direction.
        public static Quaternion GetQuaternionFromUp(Vector3 direction)
        {
            return getQuatByVector2(direction);
        }

        /// The point at angle (radians) on the ellipse of the given radii around the origin.
        public static void setXYbyAngle(out float x, out float y, Vector2 radius, float angle)
        {
            x = radius.x * Mathf.Cos(angle);
            y = radius.y * Mathf.Sin(angle);
        }

        /// A rotation local to the transform, turned into world space.
        public static Quaternion TransformRotation(this Transform transform, Quaternion localRotation)
        {
            return transform.rotation * localRotation;
        }

        /// A world rotation, turned into the transform's local space.
        public static Quaternion InverseTransformRotation(this Transform transform, Quaternion rotation)
        {
            return Quaternion.Inverse(transform.rotation) * rotation;
        }

        #endregion

        #region Raycast

        private static readonly RaycastHit2D[] s_Hits = new RaycastHit2D[32];

        /// Casts a ray of the given length from every point along direction and returns each rigidbody hit once.
        /// debugDuration: how long the rays stay drawn in the scene view.
        public static List<Rigidbody2D> RaycastVector2(List<Vector2> points, Vector2 direction, float distance, int layerMask, float debugDuration)
        {
            var result = new List<Rigidbody2D>();
            foreach (var point in points)
            {
                Vector2 end = point + direction.normalized * distance;
                Debug.DrawLine(point, end, Color.red, debugDuration);
                int count = Physics2D.LinecastNonAlloc(point, end, s_Hits, layerMask);
                for (int i = 0; i < count; i++)
                {
                    var rb = s_Hits[i].rigidbody;
                    if (rb != null && !result.Contains(rb))
                        result.Add(rb);
                }
            }
            return result;
        }

        /// Same as RaycastVector2.
        public static List<Rigidbody2D> GetRayCastHitRbs(List<Vector2> points, Vector2 direction, float distance, int layerMask, float debugDuration)
        {
            return RaycastVector2(points, direction, distance, layerMask, debugDuration);
        }

        /// Draws a circle in the scene view for the given duration.
        public static void DrawCircle(Vector2 center, float radius, Color color, float duration)
        {
            const int Segments = 32;
            Vector2 last = center + Vector2.right * radius;
            for (int i = 1; i <= Segments; i++)
            {
                float angle = i * 2f * Mathf.PI / Segments;
                Vector2 next = center + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
                Debug.DrawLine(last, next, color, duration);
                last = next;
            }
        }

        #endregion

        #region Coroutine

        /// Waits until the condition holds, then runs the given routine to its end.
        public static IEnumerator WaitUntilWith(Func<bool> condition, IEnumerator then)
        {
            while (!condition())
                yield return null;
            yield return then;
        }

        #endregion

        #region Text

        private static readonly string[] s_CnsDigits = { "零", "一", "二", "三", "四", "五", "六", "七", "八", "九" };
        private static readonly string[] s_CnsUnits = { "", "十", "百", "千" };

        /// Writes a number in Chinese numerals (3 -> 三, 12 -> 十二, 105 -> 一百零五).
        public static string IntToStringCns(int value)
        {
            if (value < 0)
                return "负" + IntToStringCns(-value);
            if (value == 0)
                return s_CnsDigits[0];
            if (value >= 10000)
            {
                int high = value / 10000;
                int low = value % 10000;
                string res = IntToStringCns(high) + "万";
                if (low == 0)
                    return res;
                return res + (low < 1000 ? s_CnsDigits[0] : "") + IntToStringCns(low);
            }

            var sb = new System.Text.StringBuilder();
            bool pendingZero = false;
            for (int unit = 3; unit >= 0; unit--)
            {
                int div = (int)Math.Pow(10, unit);
                int digit = value / div % 10;
                if (digit == 0)
                {
                    if (sb.Length > 0)
                        pendingZero = true;
                    continue;
                }
                if (pendingZero)
                {
                    sb.Append(s_CnsDigits[0]);
                    pendingZero = false;
                }
                // 10-19 are written 十, 十一 ... without a leading 一
                if (!(unit == 1 && digit == 1 && sb.Length == 0))
                    sb.Append(s_CnsDigits[digit]);
                sb.Append(s_CnsUnits[unit]);
            }
            return sb.ToString();
        }

        #endregion
    }
}
