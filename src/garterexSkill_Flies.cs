/*
 * Creates a Flies prop, or FliesBig if the owner has the FliesAdvance buff, half a unit above the
 * owner's position with zero rotation and no create data, and plays a sound.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Skill/Flies", fileName = "FtgSkill_Flies")]
public class garterexSkill_Flies : garterexSkill
{
	protected override void OnEnter()
	{
		bool isAdvanced = this.Owner.HasBuff(BuffType.FliesAdvance);
		this.Owner.CreateProp((isAdvanced ? PropType.FliesBig : PropType.Flies) , (Vector2)this.Owner.Transform.position + Vector2.up * 0.5f, 0f, null);
		garterexAudio.Play("Play_ChongBeiLou_1", this.Owner.gameObject);
	}
}
