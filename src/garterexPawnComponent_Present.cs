/*
 * Drives the pawn's visible feedback from its battle state each frame: effect particles, the
 * overwork overlay, the hurt flash, facing, animator parameters, face layers, body material and
 * weapon shiver. Init must run before CreateEffects, because CreateEffects reads the pawn's
 * transform and body bounds to place its effects. FixedUpdate turns the rigidbody's velocity
 * change into an acceleration. Update uses that acceleration to drive the run animation. Update
 * null-checks each effect field, so it also works before CreateEffects has run.
 */
using System;
using UnityEngine;

public class garterexPawnComponent_Present : MonoBehaviour
{
	/// <summary>
	/// These effects are spawned once, parented to the pawn and left stopped with AutoDestroy off,
	/// so that Update can switch them on and off repeatedly.
	/// </summary>
	private a3EffectObject sweatEffect;
	private garterexNanShou nanShou;
	private a3EffectObject ultFireEffect;
	private a3EffectObject hurtEffect;
	/// <summary>
	/// This is the GeneralTimeSinceLoad value after which Update switches the hurt effect off.
	/// </summary>
	private float hurtEffectEndTime;
	private garterexPawn pawn;
	private static readonly int Down = Animator.StringToHash("Down");
	private static readonly int RunSpeed = Animator.StringToHash("RunSpeed");
	private static readonly int NormalMultiplier = Animator.StringToHash("NormalMultiplier");
	/// <summary>
	/// When false, Update drives RunSpeed to 0 instead of deriving it from acceleration.
	/// </summary>
	public bool ShowRunAnimation;

	private Vector2 lastVelocity;

	/// <summary>
	/// This is the horizontal and vertical velocity change per fixed step divided by
	/// GeneralFixedDeltaTime; the run animation only reads x.
	/// </summary>
	private Vector2 acceleration;

	public void Init(garterexPawn owner)
	{
		this.pawn = owner;
		this.ShowRunAnimation = true;
	}

	public void OnStart()
	{
	}

	public void CreateEffects()
	{
		Transform parent = this.pawn.transform;
		// UltFire sits half the body height above the pawn origin (extents.y), while Sweat and
		// NanShou sit a full body height above it (size.y).
		this.ultFireEffect = a3EffectPool.Spawn("UltFire", parent.position + this.pawn.Presentation.BodyRenderer.bounds.extents.y * Vector3.up, Quaternion.identity, parent);
		this.ultFireEffect.AutoDestroy = false;
		this.ultFireEffect.ParticleSystem.Stop(true);
		this.sweatEffect = a3EffectPool.Spawn("Sweat", parent.position + this.pawn.Presentation.BodyRenderer.bounds.size.y * Vector3.up, Quaternion.identity, parent);
		this.sweatEffect.AutoDestroy = false;
		this.sweatEffect.ParticleSystem.Stop(true);
		a3EffectObject nanShouEffect = a3EffectPool.Spawn("NanShou", parent.position + this.pawn.Presentation.BodyRenderer.bounds.size.y * Vector3.up, Quaternion.identity, parent);
		this.nanShou = nanShouEffect.GetComponentInChildren<garterexNanShou>();
		// NanShou starts fully transparent, and Update later raises or lowers its alpha target.
		this.nanShou.UpdateAlphaAll(0f);
		this.hurtEffect = a3EffectPool.Spawn("HurtEffectLoop", Vector3.zero, Quaternion.identity, parent);
		this.hurtEffect.AutoDestroy = false;
		this.hurtEffect.ParticleSystem.Stop(true);
	}

	public void Destroy()
	{
		a3EffectObject[] componentsInChildren = this.pawn.GetComponentsInChildren<a3EffectObject>(true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			Debug.LogError(componentsInChildren[i].gameObject.name + " De spawned");
			componentsInChildren[i].Clear();
		}
	}

	public void Die()
	{
		this.pawn.Weapon.SetShiverRatio(false);
		this.pawn.Presentation.Die();
	}

	public void PlayHurtEffect(Vector2 position, Vector2 direction)
	{
		// Every hit moves the single looping hurt effect to the new point and direction instead of
		// spawning another one.
		this.hurtEffect.Follow_UsingLocalValue(position, Quaternion.LookRotation(direction), this.pawn.transform);
		this.hurtEffect.Switch(true, new Action(this.OnHurtEffectStart));
		// Each hit pushes the end time to 0.2 s from now, so hits closer than 0.2 s apart keep the
		// effect running continuously.
		this.hurtEffectEndTime = TimeScaleTree.GeneralTimeSinceLoad + 0.2f;
	}

	private void OnHurtEffectStart()
	{
		garterexAudio.Play("Play_Hit_Continuous", base.gameObject);
	}

	private void OnHurtEffectStop()
	{
		garterexAudio.Stop("Play_Hit_Continuous", base.gameObject, false);
	}

	private void FixedUpdate()
	{
		if (this.pawn.IsBattleAlive)
		{
			// While general time is paused, the block is skipped and lastVelocity is kept, so the
			// time spent paused does not show up as an acceleration spike on resume.
			if (TimeScaleTree.GeneralDeltaTime > 0f)
			{
				Vector2 velocity = this.pawn.Rigidbody.velocity;
				Vector2 vector = velocity - this.lastVelocity;
				// For example, if velocity.x goes from 2 to 2.1 with a fixed step of 0.02,
				// acceleration.x is 0.1 / 0.02 = 5.
				this.acceleration = vector / TimeScaleTree.GeneralFixedDeltaTime;
				this.lastVelocity = velocity;
				return;
			}
		}
		else
		{
			// Clearing both values means the pawn starts from zero again if it returns to battle.
			this.acceleration = Vector2.zero;
			this.lastVelocity = Vector2.zero;
		}
	}

	public void Update()
	{
		if (this.sweatEffect)
		{
			if (this.pawn.IsBattleAlive)
			{
				// Sweat and NanShou use the same condition: Overworked state, a positive
				// overworked ratio, and IsWorking.
				bool showSweat = this.pawn.CurrentStState == garterexPawn.StState.Overworked && this.pawn.StOverworkedRatio > 0f && this.pawn.IsWorking;
				this.sweatEffect.Switch(showSweat, null);
			}
			else
			{
				this.sweatEffect.Switch(false, null);
			}
		}
		if (this.nanShou)
		{
			if (this.pawn.IsBattleAlive)
			{
				bool showNanShou = this.pawn.CurrentStState == garterexPawn.StState.Overworked && this.pawn.StOverworkedRatio > 0f && this.pawn.IsWorking;
				this.nanShou.SetAlphaTarget(showNanShou ? 1f : 0f);
			}
			else
			{
				this.nanShou.SetAlphaTarget(0f);
			}
		}
		if (this.ultFireEffect)
		{
			if (this.pawn.IsBattleAlive)
			{
				// The fire shows only when Skill1 is set and the current ult exactly equals
				// MaxUlt.
				bool showUltFire = this.pawn.Skill1 && this.pawn.IsBattleAlive && this.pawn.CurrentUlt == this.pawn.NumericalComp.MaxUlt;
				this.ultFireEffect.Switch(showUltFire, null);
			}
			else
			{
				this.ultFireEffect.Switch(false, null);
			}
		}
		// Once the end time has passed, this Switch(false) call runs on every frame until the next
		// PlayHurtEffect.
		if (this.hurtEffect && TimeScaleTree.GeneralTimeSinceLoad > this.hurtEffectEndTime)
		{
			this.hurtEffect.Switch(false, new Action(this.OnHurtEffectStop));
		}
		// Facing, run speed and the layer-0 face are frozen during slow motion (scale below 1),
		// while Down, when there is no rival, and outside battle.
		if (this.pawn.IsBattleAlive && this.pawn.CurrentStState != garterexPawn.StState.Down && this.pawn.RivalPawn && TimeScaleTree.GeneralScale >= 1f)
		{
			Vector3 vector = this.pawn.RivalPawn.Presentation.HeadRenderer.transform.position - this.pawn.transform.position;
			// The pawn is flipped whenever the rival's head lies to its left along x.
			this.pawn.Presentation.RotatePawn(vector.x < 0f, false);
			if (this.ShowRunAnimation)
			{
				// The sign is positive when the pawn accelerates toward the rival and negative
				// when it accelerates away from it.
				float runDirection = vector.x * this.acceleration.x;
				float targetRunSpeed = Mathf.Abs(this.acceleration.x) / 3f;
				float runSpeed = this.pawn.Presentation.Animator.GetFloat(RunSpeed);
				// The speed eases at 2.5 per second toward |accel.x| / 3. For example, accel.x = 6
				// toward the rival gives a target of 2, which is reached from 0 in 0.8 s.
				runSpeed = Mathf.MoveTowards(runSpeed, targetRunSpeed * Mathf.Sign(runDirection), 2.5f * TimeScaleTree.GeneralDeltaTime);
				this.pawn.Presentation.Animator.SetFloat(RunSpeed, runSpeed);
			}
			else
			{
				this.pawn.Presentation.Animator.SetFloat(RunSpeed, 0f);
			}
			if (this.pawn.IsWorking)
			{
				this.pawn.Presentation.FacePresentation.SetFaceLayer0(a3FacePresentation.PawnFaceTypeLayer0.Angry, -1f);
			}
			else
			{
				this.pawn.Presentation.FacePresentation.SetFaceLayer0(a3FacePresentation.PawnFaceTypeLayer0.Fine, -1f);
			}
		}
		if (this.pawn.IsBattleAlive)
		{
			if (this.pawn.CurrentStState == garterexPawn.StState.Normal && this.pawn.NumericalComp.IsRecoveringSt)
			{
				// The Normal animation plays three times faster while St is recovering.
				this.pawn.Presentation.Animator.SetFloat(NormalMultiplier, 3f);
			}
			else
			{
				this.pawn.Presentation.Animator.SetFloat(NormalMultiplier, 1f);
			}
		}
		// Each St state sets the Down bool, the body material, the weapon shiver and the layer-1
		// face together, so that all four stay consistent when the state changes.
		if (this.pawn.IsBattleAlive && this.pawn.Weapon)
		{
			if (this.pawn.CurrentStState == garterexPawn.StState.Normal)
			{
				this.pawn.Presentation.Animator.SetBool(Down, false);
				this.pawn.Presentation.SetCharacterMat(0f, false, this.pawn.IsWorking);
				this.pawn.Weapon.SetShiverRatio(false);
				this.pawn.Presentation.FacePresentation.SetFaceLayer1(a3FacePresentation.PawnFaceTypeLayer1.None, -1f);
				return;
			}
			if (this.pawn.CurrentStState == garterexPawn.StState.Overworked)
			{
				this.pawn.Presentation.FacePresentation.SetFaceLayer1(a3FacePresentation.PawnFaceTypeLayer1.Sad, -1f);
				this.pawn.Presentation.Animator.SetBool(Down, false);
				float overworkedRatio = this.pawn.StOverworkedRatio;
				// The overworked ratio drives the material, and the working flag turns on both of
				// its extra options.
				this.pawn.Presentation.SetCharacterMat(overworkedRatio, this.pawn.IsWorking, this.pawn.IsWorking);
				this.pawn.Weapon.SetShiverRatio(this.pawn.IsWorking);
				return;
			}
			if (this.pawn.CurrentStState == garterexPawn.StState.Down)
			{
				this.pawn.Presentation.FacePresentation.SetFaceLayer1(a3FacePresentation.PawnFaceTypeLayer1.Bland, -1f);
				this.pawn.Presentation.Animator.SetBool(Down, true);
				this.pawn.Presentation.SetCharacterMat(0f, false, false);
				this.Weapon.SetShiverRatio(false);
				return;
			}
		}
		else
		{
			// A pawn that is neither alive nor dead in battle keeps whatever presentation it last
			// had.
			if (this.pawn.IsBattleDead)
			{
				this.pawn.Presentation.FacePresentation.SetFaceLayer1(a3FacePresentation.PawnFaceTypeLayer1.Bland, -1f);
				this.pawn.Presentation.Animator.SetBool(Down, false);
				this.pawn.Presentation.SetCharacterMat(0f, false, false);
				this.Weapon.SetShiverRatio(false);
			}
		}
	}

	private a3PawnPresentation Presentation
	{
		get
		{
			return this.pawn.Presentation;
		}
	}

	private garterexWeapon Weapon
	{
		get
		{
			return this.pawn.Weapon;
		}
	}
}
