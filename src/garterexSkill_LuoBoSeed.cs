using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "FtgSkill_LuoBoSeed", menuName = "Skill/LuoBoSeed")]
public class garterexSkill_LuoBoSeed : garterexSkill
{
    public bool UltVersion;
    
    protected override void OnEnter()
    {
        Vector2 v = Owner.LastVelocity;
        if (UltVersion)
        {
            Vector2 bv = new Vector2(0, 4);
            bv.x = 0.5f * v.x + 1; AddBounce(bv);
            bv.x = 0.5f * v.x - 1; AddBounce(bv);
            bv.x = 0.5f * v.x + 3; AddBounce(bv);
            bv.x = 0.5f * v.x - 3; AddBounce(bv);
        }
        else
        {
            Vector2 bv = new Vector2(0.5f * v.x, 2);
            AddBounce(bv);
        }
        
        Owner.Presentation.Animator.SetTrigger("QBounce");
        garterexAudio.Play("Play_LuoBo_0", Owner.gameObject);
    }

    public override void OnPawnBorn()
    {
    }

    private void AddBounce(Vector2 velocity)
    {
        garterexProp_LuoBoSeed.CreateDataStruct bounceProp = new garterexProp_LuoBoSeed.CreateDataStruct();
        bounceProp.Velocity = velocity;
        Owner.CreateProp(PropType.LuoBoSeed,
            Owner.Mouth.position,
            0,
            bounceProp);
    }
}
