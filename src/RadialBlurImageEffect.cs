using UnityEngine;

/// <summary>
/// Camera image effect of the battle camera: radial (zoom) blur expanding from a centre (screen UV, 0-1).
/// ExpandFactor is the strength of the expansion; BlendK01 blends from the blurred picture (0) back to the
/// untouched picture (1), so 1 = no blur.
/// Only the state is kept here; the picture itself is not drawn.
/// </summary>
public class RadialBlurImageEffect : MonoBehaviour
{
    public Vector2 ExpandCenter = new Vector2(0.5f, 0.5f);

    public float ExpandFactor = 0.06f;

    /// <summary>
    /// Clamped only in the inspector. The default of 1 means no blur until something lowers it.
    /// </summary>
    [Range(0, 1)]
    public float BlendK01 = 1f;
}
