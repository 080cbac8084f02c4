/*
 * Draws an arrow as three rays, either as scene-view gizmos or as debug lines: a shaft from
 * position along dir, and two barbs of length sideLength leaving the tip at position + dir. The
 * four overloads differ only in the drawing API and whether a color is passed. The Gizmos overload
 * that takes a color sets Gizmos.color, which stays set for later gizmo calls.
 */
using UnityEngine;

/// <summary>
/// 绘制箭头
/// </summary>
public static class DrawArrow
{
    /**
	* Gizmos.DrawRay(Vector3 from, Vector3 direction);
	* from - 射线起点
	* direction - 射线方向长度
	* 此处方向的长度影响着射线的长度
	*/

    public static void GizmosDraw(Vector3 position, Vector3 dir, float sideLength = 0.25f, float degree = 20f)
    {
        Gizmos.DrawRay(position, dir);

        // LookRotation(dir) maps forward onto dir; yawing forward by 180 ± degree about that
        // frame's up axis points the barbs back along the shaft, so degree 20 gives barbs 20° each
        // side of the reversed direction, 40° apart.
        Vector3 right = Quaternion.LookRotation(dir) * Quaternion.Euler(0, 180 + degree, 0) * new Vector3(0, 0, 1);

        Vector3 left = Quaternion.LookRotation(dir) * Quaternion.Euler(0, 180 - degree, 0) * new Vector3(0, 0, 1);

        Gizmos.DrawRay(position + dir, right * sideLength);

        Gizmos.DrawRay(position + dir, left * sideLength);
    }

    public static void GizmosDraw(Vector3 position, Vector3 dir, Color c, float sideLength = 0.25f, float degree = 20f)
    {
        Gizmos.color = c;
        Gizmos.DrawRay(position, dir);

        Vector3 right = Quaternion.LookRotation(dir) * Quaternion.Euler(0, 180 + degree, 0) * new Vector3(0, 0, 1);

        Vector3 left = Quaternion.LookRotation(dir) * Quaternion.Euler(0, 180 - degree, 0) * new Vector3(0, 0, 1);

        Gizmos.DrawRay(position + dir, right * sideLength);

        Gizmos.DrawRay(position + dir, left * sideLength);
    }


    public static void DebugDraw(Vector3 position, Vector3 dir, float sideLength = 0.25f, float degree = 20f)
    {
        Debug.DrawRay(position, dir);

        Vector3 right = Quaternion.LookRotation(dir) * Quaternion.Euler(0, 180 + degree, 0) * new Vector3(0, 0, 1);

        Vector3 left = Quaternion.LookRotation(dir) * Quaternion.Euler(0, 180 - degree, 0) * new Vector3(0, 0, 1);

        Debug.DrawRay(position + dir, right * sideLength);

        Debug.DrawRay(position + dir, left * sideLength);
    }

    public static void DebugDraw(Vector3 position, Vector3 dir, Color c, float sideLength = 0.25f, float degree = 20f)
    {
        Debug.DrawRay(position, dir, c);

        Vector3 right = Quaternion.LookRotation(dir) * Quaternion.Euler(0, 180 + degree, 0) * new Vector3(0, 0, 1);

        Vector3 left = Quaternion.LookRotation(dir) * Quaternion.Euler(0, 180 - degree, 0) * new Vector3(0, 0, 1);

        Debug.DrawRay(position + dir, right * sideLength, c);

        Debug.DrawRay(position + dir, left * sideLength, c);
    }
}
