using UnityEngine;

/// <summary>
/// Camera image effect of the battle camera: enlarges the picture around a centre (screen UV, 0-1).
/// ZoomInFactor 1 = the picture as it is; below 1 = zoomed in (0.6 = 60% of the view fills the screen).
/// Only the state is kept here; the picture itself is not drawn.
/// </summary>
public class ZoomInImageEffect : MonoBehaviour
{
    /// <summary>
    /// The default of 1 leaves the picture unchanged; 0.5 would show half the view.
    /// </summary>
    public float ZoomInFactor = 1f;

    public Vector2 ZoomInCenter = new Vector2(0.5f, 0.5f);
}
