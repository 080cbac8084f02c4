/*
 * Holds a pawn's numeric state (HP, shield, MP, stamina St, ult and a 0–100 counter) and advances
 * it once per step in OnMomentForward. That step works out whether the weapon is being actively
 * swung, regenerates MP, applies the stamina change from CalculateSt, moves the
 * Normal/Overworked/Down stamina state machine, recomputes the MP tier and decays combo
 * protection. The Update methods are clamped mutators that all do nothing while
 * garterexPawn.IgnorePropertyChange is set. RewindAliveProperty overwrites the values from a
 * snapshot and re-derives the MP tier.
 */
using System.Linq;
using EvroVel.Tool;
using P2p;
using UnityEngine;

public class garterexPawnComponent_Numerical : MonoBehaviour
{
    public int MaxHp = 10000;
    public int MaxUlt = 10000;
    public int MaxSt = 10000;

    public bool IsWorking;
    public bool IsRecoveringSt;
    public bool PauseMpRecovery;
    public bool InfiniteMp;
    public bool InfiniteSt;
    public bool NoDown;
    public bool StRecoverStop;
    public int[] MpTiers;

    public int CurrentHp;
    public float CurrentHp01 => 1f * CurrentHp / MaxHp;
    public int CurrentShield;

    public float ComboProtection01;
    public float CurrentShield01 => 1f * CurrentShield / MaxHp;
    public int CurrentMp;
    private int _currentMpTier = -1;
    public int CurrentMpTier => _currentMpTier;
    private float _currentMpMargin01;
    public float CurrentMpMargin01 => _currentMpMargin01;

    /// <summary>
    /// MP fills tier by tier. The tier is the last index whose cumulative cost fits in CurrentMp,
    /// and the margin is the leftover divided by the next tier's cost. With MpTiers {100,200},
    /// CurrentMp 250 gives tier 0 with 150 left, so margin 150/200 = 0.75. At 300 it gives tier 1
    /// and margin 0, because no next tier exists.
    /// </summary>
    private void RefreshCurrentMpTier()
    {
        var currentMp = (float)CurrentMp;
        _currentMpTier = -1;
        for (int i = 0; i < MpTiers.Length; i++)
        {
            if (currentMp - MpTiers[i] >= 0)
            {
                currentMp -= MpTiers[i];
                _currentMpTier = i;
            }
            else
            {
                break;
            }
        }

        _currentMpMargin01 = 0;
        var index = _currentMpTier + 1;
        if (MpTiers.Length != index)
        {
            _currentMpMargin01 = currentMp / MpTiers[index];
        }
    }

    public int CurrentSt;
    public int CurrentUlt;
    public float CurrentUlt01 => 1f * CurrentUlt / MaxUlt;
    public int CurrentTongQian;
    public float CurrentSt01 => Mathf.Clamp01(1f * CurrentSt / MaxSt);
    /// <summary>
    /// Grows from 0 to 1 as St falls below the Overworked threshold. With MaxSt 10000 the threshold
    /// is 2000, so St 500 gives 1 - 0.25 = 0.75.
    /// </summary>
    public float StOverworkedRatio => 1 - Mathf.Clamp01(CurrentSt / (StOverworkedThreshold * MaxSt));

    public int CurrentUltEffectTier => _currentUltEffectTier;
    public float CurrentUltEffectMargin01 => _currentUltEffectMargin01;
    public bool EnableUltEffect => _enableUltEffect;
    public void RefreshUltEffectTierAndMargin(bool enable, int tier, float margin01)
    {
        _enableUltEffect = enable;
        _currentUltEffectTier = tier;
        _currentUltEffectMargin01 = margin01;
    }

    public garterexPawn.StState CurrentStState;

    private float _currentUltEffectMargin01;
    private bool _enableUltEffect;
    private int _currentUltEffectTier = -1;
    private float _leaveTime;

    private garterexPawn _pawn;

    public void HackAwake(garterexPawn pawn)
    {
        _pawn = pawn;
    }

    public void Setup()
    {
    }

    public void TestRefreshMpTier()
    {
        RefreshCurrentMpTier();
    }

    public void OnMomentForward()
    {
        var rotateJoystick = _pawn.PendingWeaponJoystick;
        var w = _pawn.Weapon;
        
        if (!_pawn.IsBattleAlive)
        {
            IsWorking = false;
            CurrentStState = garterexPawn.StState.Normal;
            return;
        }

        // Matches the conditions under which the physical component steers the weapon actively,
        // and also requires a weapon; CalculateSt reads this flag to decide whether stamina
        // drains.
        IsWorking = w && _pawn.ReceiveInput && rotateJoystick.sqrMagnitude > 0.01f && _pawn.WeaponRotateDir != 0 && CurrentStState != garterexPawn.StState.Down;
        if (!PauseMpRecovery)
        {
            UpdateMp(MpRecoveryFrameCount);
        }

        // St is updated before RefreshStState so the state reflects this step's value;
        // IsRecoveringSt is false once St is already full.
        var st = CalculateSt();
        IsRecoveringSt = st > 0 && CurrentSt < MaxSt;
        CurrentSt = Mathf.Clamp(CurrentSt + st, 0, MaxSt);
        RefreshStState();
        
        RefreshCurrentMpTier();
        
        // Protection falls by 1/150 per step, so a full 1 decays to 0 in 150 steps.
        ComboProtection01 -= ComboProtectionDelta01;
        ComboProtection01 = Mathf.Max(ComboProtection01, 0);
    }

    public void RewindAliveProperty(PawnAliveSnapshot snapshot)
    {
        // A pawn that is not battle-alive keeps its current values.
        if (!_pawn.IsBattleAlive)
        {
            return;
        }
        CurrentHp = snapshot.HP;
        CurrentShield = snapshot.Shield;
        CurrentSt = snapshot.ST;
        CurrentUlt = snapshot.ULT;
        CurrentMp = snapshot.MP;
        CurrentTongQian = snapshot.TongQian;
        RefreshCurrentMpTier();
        CurrentStState = snapshot.StState;
        IsWorking = snapshot.IsWorking;
    }

    /// <summary>
    /// Returns this step's St delta. While swinging, the cost is 25 within 15° of the stick
    /// direction and 30 otherwise, cut to a third by integer division in TenosynovitisMode (8 or
    /// 10), and the swing time is recorded. Otherwise recovery is MaxSt/120 per step while Down, or
    /// MaxSt/60 once 0.5 s have passed since the last swing; with MaxSt 10000 these come to 83 and
    /// 166. Costs become 0 with InfiniteSt.
    /// </summary>
    private int CalculateSt()
    {
        var dir = _pawn.PendingWeaponJoystick;
        var w = _pawn.Weapon;
        int value;
        if (IsWorking)
        {
            // The stick angle is mapped into 0–360 so DeltaAngle can compare it with the rigidbody
            // rotation.
            var cos = Vector2.Angle(Vector2.right, dir);
            if (dir.y < 0)
            {
                cos = 360f - cos;
            }
            var r = -Mathf.DeltaAngle(cos, w.Rigidbody.rotation);
            if (Mathf.Abs(r) < 15)
            {
                value = -WorkingStCostPerFrameConstant;
            }
            else
            {
                value = -WorkingStCostPerFrameProgressiveConstant;
            }

            if (garterexGame.Instance.TenosynovitisMode)
                value /= 3;

            _leaveTime = TimeScaleTree.GeneralTimeSinceLoad;
        }
        else if (StRecoverStop)
        {
            value = 0;
        }
        else if (CurrentStState == garterexPawn.StState.Down)
        {
            value = (int)(StRecoverDownPerFrameConstant * MaxSt);
        }
        else if (TimeScaleTree.GeneralTimeSinceLoad - _leaveTime > TimeUntilStRecoverInSecond)
        {
            value = (int)(StRecoverNormalPerFrameConstant * MaxSt);
        }
        else
        {
            value = 0;
        }

        if (value < 0 && InfiniteSt)
        {
            value = 0;
        }

        return value;
    }

    /// <summary>
    /// Normal and Overworked swap around 20% of MaxSt, and neither switch fires at exactly the
    /// threshold. Down is left only once St is full again, and nothing in this method enters Down.
    /// </summary>
    private void RefreshStState()
    {
        if (CurrentStState == garterexPawn.StState.Normal)
        {
            if (CurrentSt < MaxSt * StOverworkedThreshold)
            {
                CurrentStState = garterexPawn.StState.Overworked;
            }
        }
        else if (CurrentStState == garterexPawn.StState.Overworked)
        {
            if (CurrentSt > MaxSt * StOverworkedThreshold)
            {
                CurrentStState = garterexPawn.StState.Normal;
            }
        }
        else if (CurrentStState == garterexPawn.StState.Down)
        {
            if (CurrentSt >= MaxSt)
            {
                CurrentStState = garterexPawn.StState.Normal;
            }
        }
    }

    public void UpdateMp(int upDelta)
    {
        if (garterexPawn.IgnorePropertyChange)
        {
            return;
        }
        
        if (upDelta < 0 && InfiniteMp)
        {
            return;
        }

        // The cap is the sum of all tiers, enough to fill every tier.
        var mp = Mathf.Clamp(CurrentMp + upDelta, 0, MpTiers.Sum());
        CurrentMp = mp;
    }

    public void ConsumeMp()
    {
        if (garterexPawn.IgnorePropertyChange)
        {
            return;
        }
        // Spends the cost of the tier found at the last refresh. A tier must be filled, since
        // CurrentMpTier -1 indexes the array out of range and throws.
        UpdateMp(-MpTiers[CurrentMpTier]);
    }

    public void UpdateUlt(int upDelta)
    {
        if (garterexPawn.IgnorePropertyChange)
        {
            return;
        }
        
        // Once UltFinish is set, ult can still drop but can no longer grow.
        if (_pawn.UltFinish && upDelta > 0)
        {
            return;
        }

        var ult = Mathf.Clamp(CurrentUlt + upDelta, 0, MaxUlt);
        CurrentUlt = ult;
    }

    public void UpdateTongQian(int upDelta)
    {
        if (garterexPawn.IgnorePropertyChange)
        {
            return;
        }
        
        var r = Mathf.Clamp(CurrentTongQian + upDelta, 0, 100);
        CurrentTongQian = r;
    }

    /// <summary>
    /// Subtracts the amount from HP, not from the shield, clamped to 0..MaxHp.
    /// </summary>
    public void ReceiveShieldAffected(int thisSubtract)
    {
        if (garterexPawn.IgnorePropertyChange)
        {
            return;
        }
        
        var hp = Mathf.Clamp(CurrentHp - thisSubtract, 0, MaxHp);
        CurrentHp = hp;
    }

    public void UpdateShield(int upDelta)
    {
        if (garterexPawn.IgnorePropertyChange)
        {
            return;
        }
        
        // The shield is capped at the missing HP, so this call keeps HP plus shield within MaxHp;
        // at full HP the shield clamps to 0.
        var shield = Mathf.Clamp(CurrentShield + upDelta, 0, MaxHp - CurrentHp);
        CurrentShield = shield;
    }

    public void ResetShield()
    {
        if (garterexPawn.IgnorePropertyChange)
        {
            return;
        }
        
        CurrentShield = 0;
    }

    /// <summary>
    /// Restores full HP and St and zeroes the rest. For Level 1 or 2 it adds 2250 or 4500 to the
    /// current MaxHp on every call.
    /// </summary>
    public void ResetProp()
    {
        CurrentHp = MaxHp;
        CurrentShield = 0;
        
        ComboProtection01 = 0;
        CurrentMp = 0;
        CurrentUlt = 0;
        CurrentSt = MaxSt;
        CurrentTongQian = 0;
        if (_pawn.Data.Level == 1)
        {
            MaxHp += 2250;
            CurrentHp = MaxHp;
        }
        else if (_pawn.Data.Level == 2)
        {
            MaxHp += 4500;
            CurrentHp = MaxHp;
        }
    }

    public const float Hp2UltIncrease = 10000f / 6000;
    /// <summary>
    /// Remap turns protection 0..1 into a factor of 1..0.5, so full protection halves the value;
    /// the product is truncated to int.
    /// </summary>
    public int DecreaseByComboProtection(int value)
    {
        var k = EvroVel.Tool.Utility.Remap(ComboProtection01, 0, 1, 1, 0.5f);
        return (int)(value * k);
    }

    public void IncreaseByComboProtection(int value)
    {
        var k = value;
        // The gain depends on where value sits between the Velocity2DamagePara z and w bounds,
        // remapped onto 0.6..1; the total is then capped at 1.
        ComboProtection01 += EvroVel.Tool.Utility.Remap(k, garterexPawn.Velocity2DamagePara.z,
            garterexPawn.Velocity2DamagePara.w, 0.6f, 1);
        ComboProtection01 = Mathf.Min(ComboProtection01, 1);
    }

    #region 不可变

    public void Die()
    {
        CurrentHp = 0;
        CurrentShield = 0;
        
        ComboProtection01 = 0;
        CurrentMp = 0;
        CurrentUlt = 0;
        CurrentSt = 0;
        CurrentTongQian = 0;
    }

    #endregion

    public const float StOverworkedThreshold = 0.2f;
    private const int WorkingStCostPerFrameConstant = 25;
    private const int WorkingStCostPerFrameProgressiveConstant = 30;
    private const float StRecoverDownPerFrameConstant = 1 / 120f;
    private const float TimeUntilStRecoverInSecond = 0.5f;
    private const float StRecoverNormalPerFrameConstant = 1 / 60f;
    private const float ComboProtectionDelta01 = 1 / 150f;
    /// <summary>
    /// MP gained per step while recovery is not paused.
    /// </summary>
    private int MpRecoveryFrameCount = 16;
}
