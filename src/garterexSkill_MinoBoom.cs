/*
 * Drops a MinoBoom prop at the owner's position and knocks the owner along its own up axis at
 * RecoilSpeed.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "FtgSkill_MinoBoom", menuName = "Skill/MinoBoom")]
public class garterexSkill_MinoBoom : garterexSkill
{
    [NonSerialized]
    public float StartSpeed = 5;
    public float RecoilSpeed = 7.5f;

    protected override void OnEnter()
    {
        Vector2 dropVelocity = -(Vector2)Owner.transform.up * StartSpeed;
        Vector2 dropPos = Owner.transform.position;
        
        Owner.CreateProp(PropType.MinoBoom,
            dropPos, 0f, null);
        // Only the direction of dropVelocity is used, so the recoil is up * RecoilSpeed for any
        // nonzero StartSpeed.
        Owner.Rigidbody.velocity = -dropVelocity.normalized*RecoilSpeed;
        garterexAudio.Play("Play_DuZi_2", Owner.gameObject);
    }
}
