/*
 * Each frame publishes the General channel's scaled time since load to the global shader float
 * _CustomTime, so shaders animate in step with that channel.
 */
using UnityEngine;

public class TimeScaleShaderCustomTime : MonoBehaviour
{
    private static readonly int globalShaderPro_CustomTime = Shader.PropertyToID("_CustomTime");

    private void Update() => Shader.SetGlobalFloat(globalShaderPro_CustomTime, TimeScaleTree.GeneralTimeSinceLoad);
}
