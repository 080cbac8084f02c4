/*
 * Runs a one-shot poison blast carried by particle systems. Awake caches the collision component
 * of each assigned particle system, and after Setup arms the blast, every third simulation tick
 * GeneralForwardOnce asks each component for colliders and passes them to TryBoom. The first pawn
 * found that is not the Owner takes SmallHurt damage, a PoisonRed buff and a StReduction change,
 * and the blast disarms so nothing else is hit. GeneralAfterSimulate reports the prop finished
 * once none of the particle systems is alive.
 */
using System;
using UnityEngine;

public class garterexProp_MinoBoom : garterexProp
{
	public ParticleSystem[] CollisionPsArr;
	private garterexParticleCollision[] collisionPsCompArr;
	/// <summary>
	/// Ticks since the last collider query; it resets on reaching 3, so queries run on the 3rd,
	/// 6th, 9th tick after arming.
	/// </summary>
	private int QueryingFrameInterval;
	[NonSerialized]
	public int Damage = 1250;
	[NonSerialized]
	public float Duration = 2f;
	/// <summary>
	/// False until Setup, and false again after the first hit, which also stops further queries.
	/// </summary>
	private bool isBoom;

	private void Awake()
	{
		this.collisionPsCompArr = new garterexParticleCollision[this.CollisionPsArr.Length];
		for (int i = 0; i < this.collisionPsCompArr.Length; i++)
		{
			this.collisionPsCompArr[i] = this.CollisionPsArr[i].GetComponent<garterexParticleCollision>();
		}
	}

	protected override void Setup()
	{
		this.isBoom = true;
	}

	public override void GeneralForwardOnce()
	{
		if (!this.isBoom)
		{
			return;
		}
		this.QueryingFrameInterval++;
		if (this.QueryingFrameInterval < 3)
		{
			return;
		}
		this.QueryingFrameInterval = 0;
		foreach (garterexParticleCollision particleCollision in this.collisionPsCompArr)
		{
			foreach (Collider2D col in particleCollision.GetCollidersFromTree(256))
			{
				this.TryBoom(col);
			}
		}
	}

	private void TryBoom(Collider2D col)
	{
		if (!col)
		{
			return;
		}
		// Needed inside the loop because one query can return several colliders after the first
		// one has already disarmed the blast.
		if (!this.isBoom)
		{
			return;
		}
		IGetChangeAndBuff component = col.attachedRigidbody.GetComponent<IGetChangeAndBuff>();
		garterexPawn pawn = component as garterexPawn;
		// Unity's bool conversion skips targets that are not pawns or are destroyed, and the Owner
		// is never hit by its own blast.
		if (pawn && pawn != this.Owner)
		{
			pawn.GetChange(ChangeType.SmallHurt, this.Damage, pawn.GetCenter(), Vector2.up);
			component.ApplyBuff(BuffType.PoisonRed, this.Duration, null);
			component.ApplyChange(ChangeType.StReduction, 25600, Vector2.zero, Vector2.zero);
			this.isBoom = false;
		}
	}

	public override void Destroy()
	{
		global::UnityEngine.Object.Destroy(base.gameObject);
	}
	public override ISnapshotCustomData GetSyncData() { return null; }
	public override void Rewind(ISnapshotCustomData _data) { }
	
	/// <summary>
	/// With an empty CollisionPsArr the loop finds nothing alive and the prop counts as finished at
	/// once.
	/// </summary>
	public override bool GeneralAfterSimulate()
	{
		bool allStopped = true;
		foreach (ParticleSystem particleSystem in this.CollisionPsArr)
		{
			if (particleSystem.IsAlive())
			{
				allStopped = false;
				break;
			}
		}
		if (allStopped)
		{
			return true;
		}
		return false;
	}
}
