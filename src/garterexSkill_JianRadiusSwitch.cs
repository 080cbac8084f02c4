/*
 * Gives the pawn a Jian buff for 3600 s at birth; each use casts that buff and calls SwitchRadius,
 * so the buff must still be present.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Skill/JianRadiusSwitch", fileName = "FtgSkill_JianRadiusSwitch")]
public class garterexSkill_JianRadiusSwitch : garterexSkill
{
	protected override void OnEnter()
	{
		((garterexBuff_Jian)this.Owner.GetBuff(BuffType.Jian)).SwitchRadius();
	}

	public override void OnPawnBorn()
	{
		this.Owner.AddBuff(BuffType.Jian, 3600f, null);
	}
}
