using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvroVel.Tool
{
    /// <summary>
    /// The maker's toolkit helpers: linear remaps, 2D rotations, raycast helpers, coroutine helpers.
    /// (BigMarch.Tool.Utility is this same helper under another name.)
    /// </summary>
    public static class Utility
    {
        #region Remap

        /// <summary>
        /// Maps value from [from1, to1] onto [from2, to2], not clamped.
        /// </summary>
        public static float Remap(float value, float from1, float to1, float from2, float to2)
        {
            return from2 + (value - from1) / (to1 - from1) * (to2 - from2);
        }

        /// <summary>
        /// Same as Remap.
        /// </summary>
        public static float Mapping(float value, float from1, float to1, float from2, float to2)
        {
            return Remap(value, from1, to1, from2, to2);
        }

        /// <summary>
        /// Same as Remap (the value first: also usable as an extension).
        /// </summary>
        public static float ValueMapping(this float value, float from1, float to1, float from2, float to2)
        {
            return Remap(value, from1, to1, from2, to2);
        }

        /// <summary>
        /// Same as Remap (the value first: also usable as an extension).
        /// </summary>
        public static float GetMapped(this float value, float from1, float to1, float from2, float to2)
        {
            return Remap(value, from1, to1, from2, to2);
        }

        /// <summary>
        /// Remap with the result kept inside [from2, to2].
        /// </summary>
        public static float GetMappedClamped(this float value, float from1, float to1, float from2, float to2)
        {
            return Lerp(value, from1, to1, from2, to2);
        }

        /// <summary>
        /// The point of the line through (x0, y0) and (x1, y1) at x, not clamped.
        /// </summary>
        public static float MapFromLine(float x, float x0, float x1, float y0, float y1)
        {
            return Remap(x, x0, x1, y0, y1);
        }

        /// <summary>
        /// Lerp from a to b by where value lies in [from, to], clamped to [a, b].
        /// </summary>
        public static float Lerp(float value, float from, float to, float a, float b)
        {
            float t = Mathf.Clamp01((value - from) / (to - from));
            return Mathf.Lerp(a, b, t);
        }

        /// <summary>
        /// Lerp from a to b by where value lies in [from, to], not clamped.
        /// </summary>
        public static float LerpUnclamped(float value, float from, float to, float a, float b)
        {
            return Remap(value, from, to, a, b);
        }

        /// <summary>
        /// The 0-1 position of value in [from, to], carried onto [a, b] (clamped).
        /// </summary>
        public static float Get01With(float value, float from, float to, float a, float b)
        {
            return Lerp(value, from, to, a, b);
        }

        #endregion

        #region Rotation

        /// <summary>
        /// Rotation about the z axis that turns the right axis (x) onto the given 2D direction.
        /// </summary>
        public static Quaternion getQuatByVector2(Vector2 direction)
        {
            return Quaternion.Euler(0f, 0f, (float)Math.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
        }

        /// <summary>
        /// Same as getQuatByVector2.
        /// </summary>
        public static Quaternion GetRotation(Vector2 direction)
        {
            return getQuatByVector2(direction);
        }

        /// <summary>
        /// Rotation about the z axis (the up axis of the view plane) that points the right axis along direction.
        /// </summary>
        public static Quaternion GetQuaternionFromUp(Vector3 direction)
        {
            return getQuatByVector2(direction);
        }

        /// <summary>
        /// The point at angle (radians) on the ellipse of the given radii around the origin.
        /// </summary>
        public static void setXYbyAngle(out float x, out float y, Vector2 radius, float angle)
        {
            x = radius.x * Mathf.Cos(angle);
            y = radius.y * Mathf.Sin(angle);
        }

        /// <summary>
        /// A rotation local to the transform, turned into world space.
        /// </summary>
        public static Quaternion TransformRotation(this Transform transform, Quaternion localRotation)
        {
            return transform.rotation * localRotation;
        }

        /// <summary>
        /// A world rotation, turned into the transform's local space.
        /// </summary>
        public static Quaternion InverseTransformRotation(this Transform transform, Quaternion rotation)
        {
            return Quaternion.Inverse(transform.rotation) * rotation;
        }

        #endregion

        #region Raycast

        private static readonly RaycastHit2D[] s_Hits = new RaycastHit2D[32];

        /// <summary>
        /// Casts a ray of the given length from every point along direction and returns each rigidbody hit once.
        /// debugDuration: how long the rays stay drawn in the scene view.
        /// </summary>
        public static List<Rigidbody2D> GetRayCastHitRbs(List<Vector2> points, Vector2 direction, float distance, int layerMask, float debugDuration)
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

        /// <summary>
        /// Draws a circle in the scene view for the given duration.
        /// </summary>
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

        /// <summary>
        /// Waits until the condition holds, then runs the given routine to its end.
        /// </summary>
        public static IEnumerator WaitUntilWith(Func<bool> condition, IEnumerator then)
        {
            while (!condition())
                yield return null;
            yield return then;
        }

        #endregion

        #region Text

        private static readonly string[] s_CnsDigits = { "零", "一", "二", "三", "四", "五", "六", "七", "八", "九" };

        /// <summary>
        /// Writes a tier count (0-99) in Chinese numerals (3 -> 三, 12 -> 十二, 25 -> 二十五).
        /// </summary>
        public static string IntToStringCns(int value)
        {
            if (value < 10)
                return s_CnsDigits[value];
            return (value >= 20 ? s_CnsDigits[value / 10] : "") + "十" + (value % 10 > 0 ? s_CnsDigits[value % 10] : "");
        }

        #endregion
    }
}
