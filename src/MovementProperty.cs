/*
 * Tracks a body's velocity from successive positions at a fixed 60 Hz step, keeping the last
 * position, the velocity and its magnitude.
 */
using System;
using UnityEngine;

[Serializable]
public class MovementProperty
{
    public Vector2 LastVelocity => _lastVelocity;

    public float LastVelocityMagnitude => _lastVelocityMagnitude;

    private Vector2 _cachedPos;
    private Vector2 _lastVelocity;

    private float _lastVelocityMagnitude;

    /// <summary>
    /// 记录上一个速度（逻辑坐标系）
    /// </summary>
    /// <param name="cachedPos"></param>
    public void RecaptureVelocity(Vector2 cachedPos)
    {
        // While the general time scale is not running, nothing is updated, including the cached
        // position, so the next running frame measures from the last stored position.
        if (!TimeScaleTree.IsGeneralRunning())
        {
            return;
        }

        // The position delta is divided by 1/60, i.e. multiplied by 60: moving 0.5 units in x
        // gives (30, 0), while 3 units gives (180, 0), clamped next to (128, 0).
        var velocity = (cachedPos - _cachedPos) / (1f / 60f);

        _lastVelocity = Vector2.ClampMagnitude(velocity, 128); // 小力不能太大，否则因为物理引擎检测机制产生碰撞检测问题
        _lastVelocityMagnitude = _lastVelocity.magnitude;

        _cachedPos = cachedPos;
    }

    /// <summary>
    /// 记录上一个速度（逻辑坐标系）
    /// </summary>
    /// <param name="cachedPos"></param>
    public void ReevaluateVelocity(Vector2 cachedPos)
    {
        _cachedPos = cachedPos;

        _lastVelocity = Vector2.zero;
        _lastVelocityMagnitude = 0f;
    }

    /// <summary>
    /// 记录上一个速度（逻辑坐标系）.记录速度，跳过计算
    /// </summary>
    /// <param name="velocity"></param>
    /// <param name="cachedPos"></param>
    public void RecordVelocity(Vector2 velocity, Vector2 cachedPos)
    {
        _lastVelocity = velocity;
        _lastVelocityMagnitude = _lastVelocity.magnitude;

        _cachedPos = cachedPos;
    }
}
