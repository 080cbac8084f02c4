using UnityEngine;

[CreateAssetMenu(menuName = "Skill/JianRadiusSwitch", fileName = "FtgSkill_JianRadiusSwitch")]
public class garterexSkill_JianRadiusSwitch : garterexSkill
{
	protected override void OnEnter()
	{
		((garterexBuff_Jian)this.Owner.GetBuff(BuffType.Jian)).Switch();
	}

	public override void OnPawnBorn()
	{
		this.Owner.LaunchBuff(BuffType.Jian, 3600f, null);
	}
}
