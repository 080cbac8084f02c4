/*
 * On use, spawns a black explosion at the owner's centre, calls Turn on the owner's GhostPawn buff
 * and resets the weapon rotation direction. OnPawnBorn gives the pawn that buff for 3600 s, with
 * m_IsOut at 0 and m_FarPos at the pawn's centre. OnEnter needs that buff present.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Skill/GhostPawnTurn", fileName = "FtgSkill_GhostPawnTurn")]
public class garterexSkill_GhostPawnTurn : garterexSkill
{
	protected override void OnEnter()
	{
		a3EffectPool.Spawn("ExplosionBigBlack", (Vector2)this.Owner.GetCenter(), Quaternion.identity);
		(this.Owner.GetBuff(BuffType.GhostPawn) as garterexBuff_GhostPawn).Turn();
		this.Owner.ResetWeaponRotateDir();
	}

	public override void OnPawnBorn()
	{
		this.Owner.AddBuff(BuffType.GhostPawn, 3600f, new garterexBuff_GhostPawn.CreateDataStruct
		{
			m_IsOut = 0,
			m_FarPos = (Vector2)this.Owner.GetCenter()
		});
	}
}
