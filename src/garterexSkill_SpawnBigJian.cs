/*
 * Asks the owner's Jian buff to post its big ball; the owner must have that buff.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "FtgSkill_SpawnBigJian", menuName = "Skill/SpawnBigJian")]
public class garterexSkill_SpawnBigJian : garterexSkill
{
    protected override void OnEnter()
    {
        var buff=(garterexBuff_Jian)Owner.GetBuff(BuffType.Jian);
        buff.PostBigBall();
    }
}
