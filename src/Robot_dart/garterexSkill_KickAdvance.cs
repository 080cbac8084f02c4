using UnityEngine;

[CreateAssetMenu(menuName = "Skill/KickAdvance", fileName = "FtgSkill_KickAdvance")]
public class garterexSkill_KickAdvance : garterexSkill
{
	protected override void OnEnter()
	{
		this.Create();
	}

	public override void OnPawnBorn()
	{
	}

	private void Create()
	{
		this.Owner.GenerateProp(PropType.KickJiaoAdvance, this.Owner.GetDamageSourcePosition(), 0f, null);
	}
}
