using UnityEngine;

/// <summary>
/// Spins its transform about the z axis while enabled, in game time (stops with the General time scale).
/// </summary>
public class Rotate : MonoBehaviour
{
    /// <summary>
    /// Degrees per second.
    /// </summary>
    public float Speed = -720f;

    private void Update()
    {
        // Scaled by the General delta time, so pausing that scale stops the spin. -720 means two
        // full turns per second.
        transform.Rotate(0f, 0f, Speed * TimeScaleTree.GeneralDeltaTime);
    }
}
