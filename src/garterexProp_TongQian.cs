/*
 * Drives a coin prop that Setup launches with the velocity from its CreateDataStruct, playing a
 * sound and two coin effects, one parented to the owner's weapon renderer. Each tick
 * GeneralForwardOnce records movement through MovementProperty, and other contacts use that
 * recorded velocity to compute a damped bounce. Contact with a weapon head collider either sends
 * AddTongQian to the pawn of a weapon whose name contains "_Dice" or calls TriggerChange, then
 * marks the coin useless so GeneralAfterSimulate reports it finished. GetSyncData and Rewind save
 * and restore position and velocity for snapshots.
 */
using System;
using P2p;
using UnityEngine;

public class garterexProp_TongQian : garterexProp
{
	/// <summary>
	/// At zero or below, a weapon-head hit skips both branches but still marks the coin useless.
	/// </summary>
	public int AddTongQian = 1;
	/// <summary>
	/// Lerp weight from the incoming direction (0) toward straight into the surface (1).
	/// </summary>
	[HideInInspector]
	[Range(0f, 1f)]
	public float BounceDirectionDampK01 = 0.3333f;
	/// <summary>
	/// Fraction of the incoming speed kept after a bounce.
	/// </summary>
	[HideInInspector]
	[Range(0f, 1f)]
	public float BounceStrengthDampK01 = 0.5555F;
	private Rigidbody2D r;
	private bool isUseless;
	private MovementProperty mp;
	private Collider2D HitCollider;

	private void Awake()
	{
		this.r = base.GetComponent<Rigidbody2D>();
		this.mp = new MovementProperty();
	}

	private void OnCollisionEnter2D(Collision2D col)
	{
		Collider2D collider = col.collider;
		// Checked before the contact count, so a weapon-head hit counts even when no contact
		// points are reported.
		if (col.collider.gameObject.layer == SRLayers.WeaponHeadCollider)
		{
			this.HitCollider = collider;
			if (this.AddTongQian > 0)
			{
				garterexWeapon componentInParent = this.HitCollider.GetComponentInParent<garterexWeapon>();
				if (componentInParent && componentInParent.name.Contains("_Dice"))
				{
					componentInParent.ConnectPawn.GetChange(ChangeType.TongQianChange, this.AddTongQian, Vector2.zero, Vector2.zero);
				}
				else
				{
					TriggerChange(null);
				}
			}
			this.isUseless = true;
			return;
		}
		if (col.contacts.Length == 0)
		{
			return;
		}
		ContactPoint2D contactPoint2D = col.contacts[0];
		// Example: incoming direction (0.707, -0.707) onto a floor with normal (0, 1) and weight
		// 0.3333 lerps to about (0.471, -0.805), which Reflect turns into (0.471, 0.805), steeper
		// than the plain mirror (0.707, 0.707). The lerp result is not renormalized, so its length
		// (about 0.93 here) also scales the speed.
		Vector3 bounceDir = Vector2.Lerp(this.mp.LastVelocity.normalized, -contactPoint2D.normal, this.BounceDirectionDampK01);
		Vector3 velocity = this.mp.LastVelocityMagnitude * this.BounceStrengthDampK01 * Vector2.Reflect(bounceDir, contactPoint2D.normal);
		this.r.velocity = velocity;
	}

	protected override void Setup()
	{
		CreateDataStruct createDataStruct = (CreateDataStruct)CreateData;
		// CreateData must hold a CreateDataStruct; any other type makes this cast throw.
		this.r.velocity = createDataStruct.LaunchVelocity;
		garterexAudio.Play("Play_BuHu_Coin1", base.gameObject);
		a3EffectPool.Spawn("ExplosionTongQian", base.transform.position, Quaternion.identity);
		a3EffectPool.Spawn("ExplosionTongQian", Owner.Weapon.WeaponRenderer.bounds.center, Quaternion.identity, Owner.Weapon.WeaponRenderer.transform);
	}

	public override void GeneralForwardOnce()
	{
		// Feeds LastVelocity and LastVelocityMagnitude, which the bounce in OnCollisionEnter2D
		// reads.
		this.mp.RecaptureVelocity(base.transform.position);
	}

	public override void Destroy()
	{
		a3EffectPool.Spawn("ExplosionTongQian", base.transform.position, Quaternion.identity);
		global::UnityEngine.Object.Destroy(base.gameObject);
	}

	public override bool GeneralAfterSimulate()
	{
		return this.isUseless;
	}

	/// <summary>
	/// Only plays the destroy effect and sound; the coin stays active until GeneralAfterSimulate
	/// reports it useless.
	/// </summary>
	public override void GetChange(ISnapshotCustomData dataRaw)
	{
		a3EffectPool.Spawn("DestroyTongQianEffect", base.transform.position, Quaternion.identity);
		garterexAudio.Play("Play_BuHu_CoinDestroy", base.gameObject);
	}
	
	public override ISnapshotCustomData GetSyncData()
	{
		return new SyncDataStruct()
		{
			pos = base.transform.position,
			velocity = this.r.velocity,
		};
	}

	public override void Rewind(ISnapshotCustomData _data)
	{
		SyncDataStruct syncDataStruct = (SyncDataStruct)_data;
		base.transform.position = syncDataStruct.pos;
		this.r.velocity = syncDataStruct.velocity;
	}
	
	/// <summary>
	/// ReadFrom and WriteTo must use the same field order so packets round-trip.
	/// </summary>
	public struct CreateDataStruct : ISnapshotCustomData
	{
		public Vector2 LaunchVelocity;
		public void ReadFrom(BytePacket pkt)
		{
			this.LaunchVelocity = pkt.ReadVector2();
		}

		public void WriteTo(BytePacket pkt)
		{
			pkt.WriteVector2(this.LaunchVelocity);
		}
	}

	/// <summary>
	/// Two Vector2 fields, read in the same order they are written.
	/// </summary>
	public struct SyncDataStruct : ISnapshotCustomData
	{
		public Vector2 pos;
		public Vector2 velocity;
		public void ReadFrom(BytePacket pkt)
		{
			this.pos = pkt.ReadVector2();
			this.velocity = pkt.ReadVector2();
		}

		public void WriteTo(BytePacket pkt)
		{
			pkt.WriteVector2(this.pos);
			pkt.WriteVector2(this.velocity);
		}
	}
}
