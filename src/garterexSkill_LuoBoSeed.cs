/*
 * Launches seed props from the owner's mouth with half the owner's last horizontal velocity, then
 * triggers the bounce animation and sound. UltVersion switches from one low seed to a fan of four
 * higher ones.
 */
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
            Vector2 seedVelocity = new Vector2(0, 4);
            // The four seeds share upward speed 4 and spread sideways; with v.x = 2 their x speeds
            // are 2, 0, 4 and -2.
            seedVelocity.x = 0.5f * v.x + 1; AddBounce(seedVelocity);
            seedVelocity.x = 0.5f * v.x - 1; AddBounce(seedVelocity);
            seedVelocity.x = 0.5f * v.x + 3; AddBounce(seedVelocity);
            seedVelocity.x = 0.5f * v.x - 3; AddBounce(seedVelocity);
        }
        else
        {
            Vector2 seedVelocity = new Vector2(0.5f * v.x, 2);
            AddBounce(seedVelocity);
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
