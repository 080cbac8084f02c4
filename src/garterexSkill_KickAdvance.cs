/*
 * Each use creates a KickJiaoAdvance prop at the owner's centre with zero rotation and no create
 * data; OnPawnBorn does nothing.
 */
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
		this.Owner.CreateProp(PropType.KickJiaoAdvance, this.Owner.GetCenter(), 0f, null);
	}
}
