/*
 * Rolls a number from the owner's RandomComp with bounds 1 and 7, plays two audio events, and
 * passes the roll as GachaNumber to a DiceGacha buff lasting 99 s.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Skill/DiceGacha", fileName = "FtgSkill_DiceGacha")]
public class garterexSkill_DiceGacha : garterexSkill
{
	protected override void OnEnter()
	{
		int value = this.Owner.RandomComp.Range(1, 7);
		garterexAudio.Play("Play_BuHu_1", this.Owner.gameObject);
		garterexAudio.Play("Reset_BuHu_Coin1", this.Owner.gameObject);
		garterexBuff_DiceGacha.CreateDataStruct createDataStruct = new garterexBuff_DiceGacha.CreateDataStruct
		{
			GachaNumber = value
		};
		this.Owner.AddBuff(BuffType.DiceGacha, 99f, createDataStruct);
	}
}
