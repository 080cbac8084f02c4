using UnityEngine;

[CreateAssetMenu(menuName = "Skill/GhostPawnTurn", fileName = "FtgSkill_GhostPawnTurn")]
public class garterexSkill_GhostPawnTurn : garterexSkill
{
	protected override void OnEnter()
	{
		a3EffectPool.Load("ExplosionBigBlack", (Vector2)this.Owner.GetDamageSourcePosition(), Quaternion.identity);
		(this.Owner.GetBuff(BuffType.GhostPawn) as garterexBuff_GhostPawn).Turn();
		this.Owner.DropProp();
	}

	public override void OnPawnBorn()
	{
		this.Owner.LaunchBuff(BuffType.GhostPawn, 3600f, new garterexBuff_GhostPawn.CreateDataStruct
		{
			XDir = 0,
			Pos = (Vector2)this.Owner.GetDamageSourcePosition()
		});
	}
}
