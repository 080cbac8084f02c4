/*
 * Moves a dart along the direction it faced at Setup, accelerating from StartSpeed by Acc per
 * fixed step until it reaches MaxSpeed. Anything on the GetChangeAndBuff layer that it triggers
 * takes SmallHurt damage. The dart counts as finished once it leaves the square from -15 to 15 on
 * both axes, and its position is then clamped back onto that edge. GetSyncData and Rewind save and
 * restore position, z angle and speed, while currentDir keeps the value set in Setup.
 */
using System;
using P2p;
using UnityEngine;

public class garterexProp_TongQianDart : garterexProp
{
	[NonSerialized]
	public int Damage = 750;
	[NonSerialized] 
	public float MaxSpeed = 15f;
	[NonSerialized] 
	public float StartSpeed = 1f;
	[NonSerialized] 
	public float Acc = 30f;

	private Rigidbody2D r;

	private bool isUseless;

	/// <summary>
	/// Fixed at Setup from transform.right; velocity is always this direction times currentSpeed.
	/// </summary>
	private Vector2 currentDir;

	private float currentSpeed;

	private void Awake()
	{
		this.r = base.GetComponent<Rigidbody2D>();
	}

	protected override void Setup()
	{
		this.currentDir = base.transform.right;
		this.currentSpeed = this.StartSpeed;
		a3EffectPool.Spawn("ExplosionTongQian", Owner.Weapon.WeaponRenderer.bounds.center, Quaternion.identity);
		garterexAudio.Play("Play_BuHu_2", base.gameObject);
	}

	public override void GeneralForwardOnce()
	{
		this.currentSpeed += this.Acc * Time.fixedDeltaTime;
		// The lower bound is the value itself, so this only caps at MaxSpeed. With a 0.02 s fixed
		// step, speed goes 1.6, 2.2, 2.8 and so on, reaching 15 after 24 ticks.
		this.currentSpeed = Mathf.Clamp(this.currentSpeed, this.currentSpeed, this.MaxSpeed);
		this.r.velocity = this.currentDir * this.currentSpeed;
	}

	public override void Destroy()
	{
		// Object.Destroy takes effect after the current update, so the rigidbody and particles are
		// stopped first to keep the dart from acting meanwhile.
		this.r.simulated = false;
		ParticleSystem[] componentsInChildren = base.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particleSystem in componentsInChildren)
		{
			particleSystem.Stop();
		}
		global::UnityEngine.Object.Destroy(base.gameObject);
	}
	
	public override ISnapshotCustomData GetSyncData()
	{
		// Clamping writes back to the transform, so a snapshot never records a position outside
		// the ±15 square.
		this.ClampPos();
		SyncDataStruct result = default(SyncDataStruct);
		Transform transform = base.transform;
		result.pos = transform.position;
		result.angleZ = transform.eulerAngles.z;
		result.currentSpeed = this.currentSpeed;
		return result;
	}

	public override void Rewind(ISnapshotCustomData _data)
	{
		SyncDataStruct syncDataStruct = (SyncDataStruct)_data;
		Transform transform = base.transform;
		transform.position = syncDataStruct.pos;
		transform.eulerAngles = new Vector3(0f, 0f, syncDataStruct.angleZ);
		this.currentSpeed = syncDataStruct.currentSpeed;
	}

	public override bool GeneralAfterSimulate()
	{
		// Any coordinate beyond 15 in either direction ends the dart, for example x = 15.2 clamps
		// to 15 and returns true.
		if (base.transform.position.y > 15f || base.transform.position.y < -15f || base.transform.position.x < -15f || base.transform.position.x > 15f)
		{
			this.ClampPos();
			this.isUseless = true;
		}
		return this.isUseless;
	}

	private void ClampPos()
	{
		Vector3 position = base.transform.position;
		position.x = Mathf.Clamp(position.x, -15f, 15f);
		position.y = Mathf.Clamp(position.y, -15f, 15f);
		base.transform.position = position;
	}

	private void OnTriggerEnter2D(Collider2D col)
	{
		Collider2D collider = col;
		int layer = collider.gameObject.layer;
		this.HandleTriggerHit(layer, collider);
	}

	private void HandleTriggerHit(int HitLayer, Collider2D Collider)
	{
		if (HitLayer == SRLayers.GetChangeAndBuff)
		{
			IGetChangeAndBuff component = Collider.attachedRigidbody.GetComponent<IGetChangeAndBuff>();
			// A Damage of zero or less makes hits harmless; the hit direction points from the
			// target toward the dart.
			if (this.Damage > 0)
			{
				component.ApplyChange(ChangeType.SmallHurt, this.Damage, component.GetPosition(), base.transform.position - component.Transform.position);
			}
		}
	}

	/// <summary>
	/// Field order in ReadFrom must match WriteTo: position, then angle, then speed.
	/// </summary>
	public struct SyncDataStruct : ISnapshotCustomData
	{
		public Vector2 pos;
		public float angleZ;
		public float currentSpeed;
		public void ReadFrom(BytePacket pkt)
		{
			this.pos = pkt.ReadVector2();
			this.angleZ = pkt.ReadFloat();
			this.currentSpeed = pkt.ReadFloat();
		}

		public void WriteTo(BytePacket pkt)
		{
			pkt.WriteVector2(this.pos);
			pkt.Write(this.angleZ);
			pkt.Write(this.currentSpeed);
		}
	}
}
