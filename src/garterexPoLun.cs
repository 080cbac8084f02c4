/*
 * Animates a spinning wheel from Ratio02 each frame: rotation speed, shadow opacity and the scale
 * of SpinPart all follow it, and a negative ratio only logs an error.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

#region Enumerates

#endregion

#region AutoCodeGen

#endregion

public class garterexPoLun : MonoBehaviour
{
    public Transform Wheel;
    public Collider2D AbilityTrigger;
    public SpriteRenderer Shadow;
    public Transform SpinPart;
    private Color _color;
    private float _angleSpeed;
    public float Ratio02;
    public float MinSpeed = 60.0f;
    public float MaxSpeed = 960.0f;

    void Update()
    {
        // Mathf.Lerp clamps its factor to 0–1, so speed peaks at MaxSpeed from Ratio02 1 on; at
        // 0.5 the defaults give 510 degrees per second of general time.
        _angleSpeed = Mathf.Lerp(MinSpeed, MaxSpeed, Ratio02);
        Wheel.Rotate(0.0f, 0.0f, _angleSpeed * TimeScaleTree.GeneralDeltaTime);
        // Alpha is a quarter of the ratio, e.g. 0.5 at ratio 2.
        _color = new Color(0.0f, 0.0f, 0.0f, Ratio02 * 0.25f);
        Shadow.color = _color;
        // Scale grows from 0.6 to 2.4 over ratios 0 to 1 and from 2.4 to 5.4 over 1 to 2, e.g. 1.5
        // gives 3.9; past 2 the clamp holds it at 5.4.
        if (Ratio02 >= 0.0f && Ratio02 < 1.0f)
        {
            SpinPart.localScale = Vector3.one * Mathf.Lerp(0.6f, 2.4f, Ratio02);
        }
        else if (Ratio02 >= 1.0f)
        {
            SpinPart.localScale = Vector3.one * Mathf.Lerp(2.4f, 5.4f, (Ratio02 - 1.0f));
        }
        else
        {
            Debug.LogError("impossible! ");
        }
    }
}
