using UnityEngine;

/// <summary>
/// Camera image effect of the battle camera: desaturates the picture while enabled.
/// Saturate 1 = full colour, 0 = grey.
/// Only the state is kept here; the picture itself is not drawn.
/// </summary>
public class GrayscaleImageEffect : MonoBehaviour
{
    /// <summary>
    /// Range only limits the Inspector slider; values set from code are not clamped.
    /// </summary>
    [Range(0, 1)]
    public float Saturate = 1f;
}
