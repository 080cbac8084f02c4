/*
 * Each frame, and whenever the inspector edits a value, pushes the serialized center, scale and
 * alpha onto the Mask transform and its child sprite. The sprite is tinted black at that alpha and
 * hidden when alpha is zero.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class CameraFocusMask : MonoBehaviour
{
    public Vector2 CenterInWorld;
    public Transform Mask;

    [Range(0, 1)]
    public float Alpha = .6f;
    public Vector2 Scale = new Vector2(7, 7);

    private SpriteRenderer _spriteRenderer;


    void Awake()
    {
        _spriteRenderer = Mask.GetComponentInChildren<SpriteRenderer>();
    }

    void Update()
    {
        RefreshState();
    }

    void OnValidate()
    {
        if (Mask)
        {
            _spriteRenderer = Mask.GetComponentInChildren<SpriteRenderer>();
            RefreshState();
        }
    }


    void RefreshState()
    {
        if (_spriteRenderer != null)
        {
            if (Alpha <= 0f)
                _spriteRenderer.enabled = false;
            else
                _spriteRenderer.enabled = true;

            _spriteRenderer.color = new Color(0f, 0f, 0f, Alpha);
        }

        // Z is fixed at 10 whatever depth the Mask had; only x and y follow CenterInWorld.
        Mask.position = new Vector3(CenterInWorld.x, CenterInWorld.y, 10f);

        Mask.localScale = new Vector3(Scale.x, Scale.y, 1f);
    }
}
