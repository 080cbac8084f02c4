/*
 * Spawns a lightning prop at the owner's weapon and, when the owner has a LeiHou child weapon
 * prop, a second one at that weapon's head. OnPropCreated makes each new lightning follow the
 * matching collider, using the _childWeapon kept by OnEnter, and plays a sound on the object it
 * follows.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "FtgSkill_Lightning", menuName = "Skill/Lightning")]
public class garterexSkill_Lightning : garterexSkill
{
    private garterexProp_LeiHouChildWeapon _childWeapon;

    protected override void OnEnter()
    {
        Vector2 v = Owner.Weapon.WeaponCollider.bounds.center;
        Owner.CreateProp(PropType.Lightning, v, 0f, null);

        garterexProp_LeiHouChildWeapon childWeapon = null;
        // Uses the first prop whose type id matches; when none does, only the main lightning is
        // made.
        foreach (var p in Owner.PropComp.PropDic)
        {
            if (p.Value.PropTypeId == (int)PropType.LeiHouChildWeapon)
            {
                childWeapon = p.Value as garterexProp_LeiHouChildWeapon;
                break;
            }
        }

        if (childWeapon)
        {
            Vector2 v2 = childWeapon.WeaponHeadCollider.bounds.center;
            Owner.CreateProp(PropType.LightningChild, v2, 0f, null);
            _childWeapon = childWeapon;
        }
    }

    public override void OnPropCreated(garterexProp newProp)
    {
        if (newProp.PropTypeId == (int)PropType.Lightning)
        {
            ((garterexProp_Lightning)newProp).Follow = Owner.Weapon.WeaponCollider;
            garterexAudio.Play("Play_LeiHou_1", Owner.gameObject);
        }

        if (newProp.PropTypeId == (int)PropType.LightningChild)
        {
            ((garterexProp_Lightning)newProp).Follow = _childWeapon.WeaponHeadCollider;
            garterexAudio.Play("Play_LeiHou_1", _childWeapon.gameObject);
        }
    }
}
