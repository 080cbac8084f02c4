/*
 * Sets the owner's velocity for a jump, spawning a ground effect and playing a sound.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Skill/Jump", fileName = "FtgSkill_Jump")]
public class garterexSkill_Jump : garterexSkill
{
	public float Strength = 8f;
	
	[NonSerialized]
	public float InheritVelocityX = 0.8f;

	protected override void OnEnter()
	{
		a3EffectPool.Spawn("GetGround", this.Owner.transform.position, Quaternion.LookRotation(Vector3.up));
		garterexAudio.Play("Play_ZhaoLaoDing_1", this.Owner.gameObject);
		float jumpSpeedY;
		// Falling gives exactly Strength; rising adds 10% of the current upward speed. With
		// Strength 8, vy = 5 gives 8.5 and vy = -3 gives 8.
		if (this.Owner.Rigidbody.velocity.y < 0f)
		{
			jumpSpeedY = this.Strength;
		}
		else
		{
			jumpSpeedY = this.Strength + this.Owner.Rigidbody.velocity.y * 0.1f;
		}
		// Horizontal speed keeps 80%, so vx = 10 becomes 8.
		this.Owner.Rigidbody.velocity = new Vector2(this.Owner.Rigidbody.velocity.x * this.InheritVelocityX, jumpSpeedY);
	}
}
