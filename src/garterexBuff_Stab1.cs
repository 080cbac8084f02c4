/*
 * Performs the stab. On awake the weapon sprite is hidden and a stab-head effect is attached to
 * the weapon. Each step drives the pawn along the weapon's right axis and checks a circle around
 * the weapon collider. The first valid body found takes big hurt, is pushed along the same axis
 * and gets a short IgnoreWeaponBigHurt buff, and the step returns true. With no hit it returns
 * false. Destroy shows the weapon again, stops motion and clears DisableBigHurt.
 */
using UnityEngine;

[ConflictSolution(garterexBuff.ConflictSolution.DiscardSelf)]
public class garterexBuff_Stab1 : garterexBuff
{
    private const int StabDamage = 4250;
    private const float StabRadius = 1.0f; //攻击范围半径
    private const float WeaponStabVelocity = 14; //武器速度
    private const float HitTargetVelocity = 15; //命中速度

    private a3EffectObject _effectObject;
    private garterexPawn _pawn;

    protected override void OnAwakeBuff()
    {
        _pawn = (garterexPawn)Owner;

        _pawn.Presentation.HideWeapon(true);

        var t = _pawn.Weapon.transform;
        _effectObject = a3EffectPool.Spawn("StabHead", _pawn.Weapon.WeaponCollider.bounds.center, Quaternion.LookRotation(t.right), t);

        // Stays set for the whole buff and is cleared in OnDestroyBuff.
        _pawn.Weapon.DisableBigHurt = true;
    }

    protected override void OnGetCustomData(ISnapshotCustomData snapshotCustomData)
    {
    }

    protected override bool OnForwardOnce()
    {
        return Stab();
    }

    protected override void OnDestroyBuff()
    {
        _pawn.Presentation.HideWeapon(false);

        // Unity's bool check on an object also skips an effect that has already been destroyed,
        // not only null.
        if (_effectObject)
        {
            _effectObject.Stop(0.05f);
        }

        _pawn.Rigidbody.velocity = Vector3.zero;
        _pawn.WeaponRigidbody.angularVelocity = 0;
        _pawn.Weapon.DisableBigHurt = false;
    }

    private bool Stab()
    {
        // Velocity is set rather than added on every step, so the pawn moves at a steady 14 along
        // the weapon's right. Angular velocity is zeroed so the aim does not turn during the stab.
        _pawn.Rigidbody.velocity = _pawn.Weapon.transform.right * WeaponStabVelocity;
        _pawn.Weapon.Rigidbody.angularVelocity = 0;

        var center = _pawn.Weapon.WeaponCollider.bounds.center;
        var cols = Physics2D.OverlapCircleAll(center, StabRadius, 256);

        //视野直射线
        var up = _pawn.Weapon.transform.up;
        var right = _pawn.Weapon.transform.right;
        // These lines mark the probe circle's cross, drawn for 2 seconds in the editor view.
        Debug.DrawLine(center + up * StabRadius, center - up * StabRadius, Color.yellow, 2f);
        Debug.DrawLine(center + right * StabRadius, center - right * StabRadius, Color.yellow, 2f);

        for (int i = 0; i < cols.Length; i++)
        {
            var targetRig = cols[i].attachedRigidbody;

            // Skips kinematic bodies and the pawn's own body and weapon, so the stab never counts
            // itself.
            if (targetRig.isKinematic ||
                targetRig == _pawn.Rigidbody ||
                targetRig == _pawn.Weapon.Rigidbody)
                continue;

            var target = cols[i].attachedRigidbody.GetComponent<IGetChangeAndBuff>();
            if (target == null)
                continue;

            target.Rigidbody.velocity = _pawn.Weapon.transform.right * HitTargetVelocity;
            target.ApplyChange(ChangeType.GeneralBigHurt, StabDamage, target.GetPosition(), _pawn.LastVelocity);
            // The charge sound started by Stab0 is cut only when the stab hits.
            garterexAudio.Stop("Play_ZhaoLaoDing_2",_pawn.gameObject);

            //避免同一个人被双段杀
            target.ApplyBuff(BuffType.IgnoreWeaponBigHurt, 0.2f);
            //命中震动
            _pawn.Weapon.TriggerVibration?.Invoke(1);
            //跳出循环
            return true;
        }
        // False when the circle holds no body that passes the checks.
        return false;
    }
}
