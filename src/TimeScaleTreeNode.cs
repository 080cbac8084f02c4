/*
 * One time channel: Scale01 multiplies Unity's frame and fixed delta times, and each Update adds
 * the scaled frame delta to a running total since load.
 */
using UnityEngine;

public class TimeScaleTreeNode : MonoBehaviour
{
    [Range(0, 1)]
    public float Scale01 = 1;
    private float timeSinceLoad;

    private void Update() => timeSinceLoad += Scale01 * Time.deltaTime;

    public float DeltaTime => Scale01 * Time.deltaTime;
    public float FixedDeltaTime =>  Scale01 * Time.fixedDeltaTime;
    public float TimeSinceLoad =>  timeSinceLoad;
}
