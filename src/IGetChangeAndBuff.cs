/*
 * Common contract for objects that take value changes and buffs; it exposes team, position,
 * transform, physics bodies and last velocity, and receives changes with knockback and timed buffs
 * that can carry optional snapshot data.
 */
using UnityEngine;

/// <summary>抽离一些固定接口【Interface】</summary>
public interface IGetChangeAndBuff
{
    garterexPlayer.TeamType Team { get; }
    Vector2 GetPosition();

    Transform Transform { get; }
    Rigidbody2D Rigidbody { get; }
    Rigidbody2D WeaponRigidbody { get; }
    Vector2 LastVelocity { get; }
    float LastVelocityMagnitude { get; }

    void ApplyChange(ChangeType changeType, int value, Vector2 knockbackPower, Vector2 knockbackDirection);

    void ApplyBuff(BuffType buffType, float effectTimeElapsed, ISnapshotCustomData customData = null);

    void OnBuffChanged(int addOrRemove);
}
