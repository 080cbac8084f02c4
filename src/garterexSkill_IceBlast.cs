/*
 * Fires an IceBlast prop at speed 20, then triggers the QBounce animation and a sound. While the
 * Swim buff is present, the shot goes along the weapon's right from half a unit ahead of the pawn
 * centre and calls the buff's Shot. Otherwise it leaves the mouth mostly upward.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Skill/IceBlast", fileName = "FtgSkill_IceBlast")]
public class garterexSkill_IceBlast : garterexSkill
{
	protected override void OnEnter()
	{
		Vector2 lastVelocity = this.Owner.LastVelocity;
		Vector2 shotDir;
		Vector2 position;
		garterexBuff_Swim swim = this.Owner.GetBuff(BuffType.Swim) as garterexBuff_Swim;
		if (swim != null)
		{
			shotDir = this.Owner.Weapon.transform.right;
			position = (Vector2)this.Owner.GetCenter() + shotDir * 0.5f;
			swim.Shot();
		}
		else
		{
			// The tilt grows with horizontal velocity: at x = 8 the direction is (0.2, 1)
			// normalized to about (0.196, 0.981), giving a start velocity near (3.9, 19.6); at x =
			// 40 it is 45 degrees.
			shotDir = Vector2.up + 0.025f * lastVelocity.x * Vector2.right;
			shotDir.Normalize();
			position = this.Owner.Mouth.position;
		}
		garterexProp_IceBlast.CreateDataStruct createData = new garterexProp_IceBlast.CreateDataStruct
		{
			StartVelocity = shotDir * 20f
		};
		this.Owner.CreateProp(PropType.IceBlast, position, 0f, createData);
		this.Owner.Presentation.Animator.SetTrigger("QBounce");
		garterexAudio.Play("Play_DongYu_1", this.Owner.gameObject);
	}

	public override void OnPawnBorn()
	{
	}
}
