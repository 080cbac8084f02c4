/*
 * Each frame sets the speed of every child Animator, found once in Awake, to the General scale if
 * RealOrMoment is true, else the Moment scale.
 */
using UnityEngine;

public class TimeScaleAnimator : MonoBehaviour
{
    public bool RealOrMoment = true;
    
    private Animator[] mAnimatorArr;
    private void Awake() => mAnimatorArr = GetComponentsInChildren<Animator>();


    private void Update()
    {
        float scale = RealOrMoment?TimeScaleTree.GeneralScale:TimeScaleTree.MomentScale;
        for(int i = 0; i < mAnimatorArr.Length; i++)
            mAnimatorArr[i].speed = scale;
    }
}
