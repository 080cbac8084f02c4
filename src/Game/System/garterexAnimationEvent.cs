using UnityEngine;

public class garterexAnimationEvent : MonoBehaviour
{
    public void PlaySquatSound()
    {
        garterexAudio.PlaySound("Play_Sound_Skill2_squat");
    }
}
