/*
 * Implements a throw-and-recall skill. The first use hides the owner's weapon renderer and
 * collider and creates a Fuzi prop moving along the weapon's right at StartSpeed, and
 * OnPropCreated caches that prop. A later use while the prop exists calls its OnPauseEvent and
 * sets OnOver to OnFuziReturned, which shows the weapon again with grow and slide-in tweens. Use
 * is blocked while the prop is in its Return state.
 */
using System;
using DG.Tweening;
using UnityEngine;

[CreateAssetMenu(menuName = "Skill/Fuzi", fileName = "FtgSkill_Fuzi")]
public class garterexSkill_Fuzi : garterexSkill
{
	public garterexProp_Fuzi Fuzi
	{
		get
		{
			return this._fuziCache;
		}
	}

	protected override void OnEnter()
	{
		garterexWeapon weapon = this.Owner.Weapon;
		// Unity's bool check treats a destroyed prop as absent, so the next use throws a new one.
		if (this._fuziCache)
		{
			// Repeats the IsAble rule for calls to Activate that skip Check.
			if (this._fuziCache.CurrentState == garterexProp_Fuzi.State.Return)
			{
				return;
			}
			this._fuziCache.OnPauseEvent();
			this._fuziCache.OnOver = new Action(this.OnFuziReturned);
			return;
		}
		else
		{
			this.Owner.Weapon.WeaponRenderer.gameObject.SetActive(false);
			this.Owner.Weapon.WeaponCollider.gameObject.SetActive(false);
			this.Owner.Weapon.EndOfVFX();
			// Spawns 0.2 units back from the weapon collider along the weapon's right.
			Vector2 fuziPos = weapon.WeaponCollider.transform.position - weapon.transform.right * 0.2f;
			Quaternion rotation = this.Owner.Weapon.transform.rotation;
			Vector2 fuziVelocity = weapon.transform.right * this.StartSpeed;
			garterexProp_Fuzi.CreateDataStruct createDataStruct = default(garterexProp_Fuzi.CreateDataStruct);
			createDataStruct.Velocity = fuziVelocity;
			this.Owner.CreateProp(PropType.Fuzi, fuziPos, rotation.eulerAngles.z, createDataStruct);
			return;
		}
	}

	protected override bool IsAble()
	{
		return !this._fuziCache || this._fuziCache.CurrentState != garterexProp_Fuzi.State.Return;
	}

	public override void OnPropCreated(garterexProp prop)
	{
		// Only Fuzi props are cached; other prop types pass through unchanged.
		if (prop.PropTypeId == (int)PropType.Fuzi)
		{
			this._fuziCache = (garterexProp_Fuzi)prop;
		}
	}

	[NonSerialized]
	public float StartSpeed = 12.5f;
	
	private void OnFuziReturned()
	{
		// Cleared first so the callback stays registered only for this recall.
		this._fuziCache.OnOver = null;
		this.Owner.Weapon.WeaponRenderer.gameObject.SetActive(true);
		this.Owner.Weapon.WeaponCollider.gameObject.SetActive(true);
		// From() plays the tweens backwards: the collider scales up from zero and slides in from
		// 0.5 units relative to its local x, over 0.2 s on fixed updates.
		TimeScaleDOTween.DOScale(TimeScaleTree.ScaleType.General, this.Owner.Weapon.WeaponCollider.transform, Vector3.zero, 0.2f).From().SetUpdate(UpdateType.Fixed);
		TimeScaleDOTween.DOLocalMoveX(TimeScaleTree.ScaleType.General, this.Owner.Weapon.WeaponCollider.transform, 0.5f, 0.2f, false).From(true).SetUpdate(UpdateType.Fixed);
		garterexAudio.Play("Play_DaKui_FZFlyBack", this.Owner.gameObject);
	}

	private garterexProp_Fuzi _fuziCache;
}
