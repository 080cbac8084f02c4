/*
 * Serves as the base asset for pawn skills. Setup binds the owner pawn, Check tests cooldown, mana
 * or ult, liveness and the subclass IsAble hook without spending anything, and Cost pays by cost
 * type and restarts the cooldown. Activate runs the subclass OnEnter. ForwardOnceCd lowers the
 * cooldown by one per call.
 */
using System;
using UnityEngine;

public abstract class garterexSkill : ScriptableObject
{
	public garterexSkill.CostType CurrentCostType;

	public int CdFrameTimer
	{
		get
		{
			return this._cdFrameTimer;
		}
		set
		{
			this._cdFrameTimer = value;
		}
	}

	public void Setup(garterexPawn owner)
	{
		this.Owner = owner;
	}

	public bool Check()
	{
		return this.Check(out _, out _, out _, out _);
	}

	/// <summary>
	/// Keep and Ult ignore the cooldown; Keep needs a fixed 500 MP, Once and KeepWithThreshold need
	/// MpTiers[0], and Ult ignores MP but needs CurrentUlt to equal MaxUlt exactly.
	/// </summary>
	private bool Check(out bool IsCdDone, out bool IsMpEnough, out bool IsAlive, out bool IsAbleByPawnCf)
	{
		IsAbleByPawnCf = this.IsAble();
		IsCdDone = (this._cdFrameTimer <= 0);
		if (this.CurrentCostType == garterexSkill.CostType.Ult || this.CurrentCostType == garterexSkill.CostType.Keep)
		{
			IsCdDone = true;
		}
		IsAlive = (this.Owner.CurrentStState != garterexPawn.StState.Down);
		switch (this.CurrentCostType)
		{
		case garterexSkill.CostType.Once:
			IsMpEnough = (this.Owner.CurrentMp >= this.Owner.MpTiers[0]);
			return IsAbleByPawnCf && IsCdDone && IsMpEnough && IsAlive;
		case garterexSkill.CostType.Keep:
			IsMpEnough = (this.Owner.CurrentMp >= 500);
			return IsAbleByPawnCf && IsCdDone && IsMpEnough && IsAlive;
		case garterexSkill.CostType.KeepWithThreshold:
			IsMpEnough = (this.Owner.CurrentMp >= this.Owner.MpTiers[0]);
			return IsAbleByPawnCf && IsCdDone && IsMpEnough && IsAlive;
		case garterexSkill.CostType.Ult:
		{
			IsMpEnough = true;
			bool isUltFull = this.Owner.CurrentUlt == this.Owner.NumericalComp.MaxUlt;
			return IsAbleByPawnCf && isUltFull && IsAlive;
		}
		}
		// Reached only for values outside the four declared cost types.
		throw new ArgumentOutOfRangeException();
	}

	public void Cost()
	{
		switch (this.CurrentCostType)
		{
		case garterexSkill.CostType.Once:
			Debug.Log(string.Concat(new object[]
			{
				"Cost: ",
				this.Owner.CurrentMp,
				" ",
				this.Owner.CurrentMpTier,
				" ",
				this.Owner.MpTiers.Length
			}));
			this.Owner.NumericalComp.ConsumeMp();
			break;
		case garterexSkill.CostType.Keep:
		// Keep types spend nothing here.
		case garterexSkill.CostType.KeepWithThreshold:
			break;
		case garterexSkill.CostType.Ult:
			// Subtracts the full MaxUlt, so Ult skills empty the gauge.
			this.Owner.AddUlt(-this.Owner.NumericalComp.MaxUlt);
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		// Set for every cost type, though Check ignores it for Keep and Ult. Example: with CdFrame
		// 6, six ForwardOnceCd calls bring the timer to 0 and Check passes again.
		this._cdFrameTimer = this.CdFrame;
	}

	public void Activate()
	{
		this.OnEnter();
	}

	protected virtual void OnEnter() { }

	protected virtual bool IsAble()
	{
		return true;
	}

	public virtual void OnPropCreated(garterexProp prop) { }

	public void ForwardOnceCd()
	{
		if (this._cdFrameTimer > 0)
		{
			this._cdFrameTimer--;
		}
	}

	public virtual void OnPawnBorn() { }

	protected garterexPawn Owner;

	public int CdFrame = 6;

	private int _cdFrameTimer;

	public enum CostType
	{
		Once,
		Keep,
		KeepWithThreshold,
		Ult
	}
}
