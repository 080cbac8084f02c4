/*
 * Drives a kick hit area that follows the owner's center for Duration seconds and turns to face
 * the rival. It steps its animator by hand each physics tick. Each enemy it touches is hit once
 * with heavy damage and pushed away by a FixSpeed buff. No sync data is produced, so Rewind has
 * nothing to restore.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class garterexProp_KickJiaoAdvance : garterexProp {
    [NonSerialized] public float Duration = 2f;

    [NonSerialized] public int Damage = 3000;

    [NonSerialized] public float HitBackDuration = 0.333f;

    [NonSerialized] public float HitBackSpeed = 18f;

    public Transform Tiptoe;

    /// <summary>
    /// This list records targets already hit, so each target takes damage once per kick.
    /// </summary>
    private readonly List<IGetChangeAndBuff> hitTargets = new List<IGetChangeAndBuff>();

    private Animator animator;

    private float elapsed;

    private void Awake() {
        animator = GetComponentInChildren<Animator>();
        // The animator is disabled so it advances only through the manual Update in FixedUpdate,
        // using the scaled General fixed delta.
        animator.enabled = false;
    }

    private void FixedUpdate() {
        transform.position = Owner.GetCenter();
        animator.Update(TimeScaleTree.GeneralFixedDeltaTime);
    }

    protected override void Setup() {
        var left = !Owner.LeftOrRight;
        // The rival is looked up on the team opposite to the owner's side.
        var rival = p2pNetEntityManager.GetActivePawnByTeam(!Owner.LeftOrRight);
        if ((bool)rival) {
            left = Mathf.Sign((rival.GetCenter() - Owner.GetCenter()).x) < 0f;
        }
        else {
            // With no active rival, the prop uses the weapon's facing.
            left = Owner.Weapon.FaceLeftOrRight;
        }

        transform.rotation = Quaternion.Euler(0f, left ? 180 : 0, 0f);
        garterexAudio.Play("Play_Jiao_1", Owner.gameObject);
    }

    public override void GeneralForwardOnce() { }

    public override void Destroy() {
        Destroy(gameObject);
    }

    public override ISnapshotCustomData GetSyncData() {
        return null;
    }

    public override void Rewind(ISnapshotCustomData data) { }

    public override bool GeneralAfterSimulate() {
        // This timer uses the unscaled fixed delta. For example, at a 0.02 s step the 2 s Duration
        // ends on the 100th call.
        elapsed += Time.fixedDeltaTime;
        if (elapsed >= Duration) {
            return true;
        }

        return false;
    }

    private void OnTriggerEnter2D(Collider2D other) {
        var hit = other;
        var layer = hit.gameObject.layer;
        Debug.Log(hit.name);
        HandleHit(layer, hit);
    }

    private void HandleHit(int layer, Collider2D hit) {
        if (layer == SRLayers.GetChangeAndBuff) {
            var target = hit.attachedRigidbody.GetComponent<IGetChangeAndBuff>();
            // Teammates and targets that were already hit are skipped.
            if (target.Team != Owner.Team && !hitTargets.Contains(target)) {
                target.ApplyChange(ChangeType.RealBigHurt, Damage, target.GetPosition(),
                    Tiptoe.transform.position - (Vector3)target.GetPosition());
                var fixSpeedData = new garterexBuff_FixSpeed.CreateDataStruct {
                    m_FixVelocity = Tiptoe.transform.right * HitBackSpeed
                };
                target.ApplyBuff(BuffType.FixSpeed, HitBackDuration, fixSpeedData);
                // The effect is parented to the target's transform so it moves with the target.
                a3EffectPool.Spawn("ExplosionJiao", target.GetPosition(), Quaternion.identity, target.Transform);
                hitTargets.Add(target);
            }
        }
    }
}
