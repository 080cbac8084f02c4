using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Hurts the owner down to 1 point of shield + HP and spawns a ghost at the weapon edge
/// </summary>
[CreateAssetMenu(fileName = "FtgSkill_SelfInjury", menuName = "Skill/SelfInjury")]
public class garterexSkill_SelfInjury : garterexSkill
{
    protected override void OnEnter()
    {
        int allHp = Owner.CurrentHp + Owner.CurrentShield;
        // With 1 or less in total, nothing happens and no ghost spawns.
        if (allHp <= 1)
        {
            return;
        }

        int damage = 1000;
        // Damage is capped at 1000. A total of 600 takes 599 and leaves 1, while 1500 takes 1000
        // and leaves 500.
        damage = allHp > damage ? damage : allHp - 1;
        Owner.GetChange(ChangeType.SmallHurt, damage, Owner.Weapon.WeaponCollider.bounds.center, Vector2.up);

        Transform t = Owner.Weapon.transform;
        Owner.CreateProp(PropType.Ghost, Owner.Weapon.WeaponCollider.bounds.center, t.eulerAngles.z, null);
    }

    public override void OnPawnBorn()
    {
        Owner.AddBuff(BuffType.GhostCounter, 3600f, null);
    }
}
