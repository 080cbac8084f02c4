/*
 * Fires a Half projectile from the weapon's collider center along the weapon's right axis at speed
 * 5. The ult fires the HalfAll kind; otherwise the Half buff's WhiteOrBlack flag picks white or
 * black.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "FtgSkill_Shoot", menuName = "Skill/Shoot")]
public class garterexSkill_ShootHalf : garterexSkill
{
    public bool IsUlt;

    protected override void OnEnter()
    {
        garterexWeapon weapon = Owner.Weapon;
        
        Vector2 v = weapon.WeaponCollider.bounds.center;
        var half = (garterexBuff_Half) Owner.GetBuff(BuffType.Half);
        
        // construct property
        var constructData = new garterexProp_Half.CreateDataStruct();
        constructData.StartVelocity = weapon.transform.right * 5;
        if (IsUlt)
        {
            Owner.CreateProp(PropType.HalfAll, v, 0, constructData);
        }
        else
        {
            Owner.CreateProp((half.WhiteOrBlack ? PropType.HalfWhite : PropType.HalfBlack), v, 0, constructData);    
        }

        garterexAudio.Play("Play_HeiBaiLian_1",Owner.gameObject);
    }

    public override void OnPawnBorn()
    {
        // OnEnter reads this buff in its non-ult path, so the buff is added when the pawn is born.
        Owner.AddBuff(BuffType.Half, 3600f, null);
    }
}
