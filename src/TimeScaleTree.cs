/*
 * Exposes three time channels, General, Moment and Pause, through static accessors on the scene's
 * single instance. Each channel is a TimeScaleTreeNode with its own scale. The delta-time and
 * time-since-load getters return 0 when no instance exists. The scale properties and WaitFor use
 * the instance directly and throw without one. WaitFor runs a coroutine on this object that waits
 * for a span of scaled time on the chosen channel.
 */
using System;
using System.Collections;
using UnityEngine;

public class TimeScaleTree : MonoBehaviour
{
    private static TimeScaleTree mInstance;

    public TimeScaleTreeNode General;
    public TimeScaleTreeNode Moment;
    public TimeScaleTreeNode Pause;
    
    public enum ScaleType{General, Moment, Pause}

    public const float ForwardOnceIntervalTime = 1/60f;
    public static TimeScaleTree Instance => mInstance;

    private void Awake() => mInstance = this;
    
    /// <summary>
    /// Running means the General scale is strictly positive; a scale of 0 counts as stopped.
    /// </summary>
    public static bool IsGeneralRunning() => mInstance.General.Scale01 > 0;
    public static float GeneralScale { get => mInstance.General.Scale01; set => mInstance.General.Scale01 = value; }
    public static float MomentScale { get => mInstance.Moment.Scale01; set => mInstance.Moment.Scale01 = value; }
    public static float PauseScale { get => mInstance.Pause.Scale01; set => mInstance.Pause.Scale01 = value; }


    public static float GeneralDeltaTime => mInstance ? mInstance.General.DeltaTime : 0;
    public static float MomentDeltaTime => mInstance ? mInstance.Moment.DeltaTime : 0;
    public static float PauseDeltaTime => mInstance ? mInstance.Pause.DeltaTime : 0;
    
    public static float GeneralFixedDeltaTime => mInstance ? mInstance.General.FixedDeltaTime : 0;
    public static float MomentFixedDeltaTime => mInstance ? mInstance.Moment.FixedDeltaTime : 0;
    public static float PauseFixedDeltaTime => mInstance ? mInstance.Pause.FixedDeltaTime : 0;

    public static float GeneralTimeSinceLoad => mInstance ? mInstance.General.TimeSinceLoad : 0;
    public static float MomentTimeSinceLoad => mInstance ? mInstance.Moment.TimeSinceLoad : 0;
    public static float PauseTimeSinceLoad => mInstance ? mInstance.Pause.TimeSinceLoad : 0;
    

    public static Coroutine WaitFor(float time, ScaleType type) => mInstance.StartCoroutine(WaitRoutine(time, type));
    private static IEnumerator WaitRoutine(float time, ScaleType type)
    {
        // Scaled delta is added each frame until the total reaches time. For example, time 0.1
        // with General at 0.5 and 60 fps adds about 0.0083 per frame and ends after about 12
        // frames. A time of 0 or less ends at once, and a channel held at 0 keeps the wait going
        // indefinitely.
        float t = 0;
        while(t < time)
        {
            switch(type)
            {
                case ScaleType.General: t += GeneralDeltaTime; break;
                case ScaleType.Moment: t += MomentDeltaTime; break;
                case ScaleType.Pause: t += PauseDeltaTime; break;
                default: throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
            yield return null;
        }
    }
}
