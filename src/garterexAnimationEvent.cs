/*
 * Plays the squat sound on the camera when an animation event calls PlaySquatSound.
 */
using UnityEngine;

public class garterexAnimationEvent : MonoBehaviour
{
    public void PlaySquatSound()
    {
        garterexAudio.PlayOnCamera("Play_Sound_Skill2_squat");
    }
}
