using UnityEngine;

/// Spins its transform about the z axis while enabled, in game time (stops with the General time scale).
public class Rotate : MonoBehaviour
{
    /// Degrees per second.
    public float Speed = -720f;

    private void Update()
    {
        transform.Rotate(0f, 0f, Speed * TimeScaleTree.GeneralDeltaTime);
    }
}
