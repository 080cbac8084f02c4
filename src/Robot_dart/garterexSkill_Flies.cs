using UnityEngine;

[CreateAssetMenu(menuName = "Skill/Flies", fileName = "FtgSkill_Flies")]
public class garterexSkill_Flies : garterexSkill
{
	protected override void OnEnter()
	{
		bool flag = this.Owner.IsBuffActive(BuffType.FliesAdvance);
		this.Owner.GenerateProp((flag ? PropType.FliesAdvance : PropType.Flies) , (Vector2)this.Owner.Transform.position + Vector2.up * 0.5f, 0f, null);
		garterexAudio.PlayAndNoteOwner("Play_ChongBeiLou_1", this.Owner.gameObject);
	}
}
