using EvroVel.Tool;
using UnityEngine;

/// <summary>
/// A chain (beam) stretched between two transforms, shown by SetSress and fading out again in game time.
/// </summary>
public class HealChain : MonoBehaviour
{
    public Transform Follow0;
    public Transform Follow1;

    private float _stress;
    private Renderer[] _renderers;

    private void Awake()
    {
        // Passing true also collects renderers on inactive children.
        _renderers = GetComponentsInChildren<Renderer>(true);
        // This runs before any SetSress call, so the chain starts hidden.
        Refresh();
    }

    /// <summary>
    /// Shows the chain with the given strength (alpha); it runs down to nothing in as many seconds.
    /// </summary>
    public void SetSress(float stress)
    {
        _stress = stress;
        Refresh();
    }

    private void LateUpdate()
    {
        // Counts down in seconds: a stress of 2 stays fully opaque for one second, then fades out
        // over the next.
        if (_stress > 0f)
            _stress = Mathf.Max(0f, _stress - TimeScaleTree.GeneralDeltaTime);
        Refresh();
    }

    private void Refresh()
    {
        // Unity's bool check also treats a destroyed follow target as missing, which hides the
        // chain.
        bool show = _stress > 0f && Follow0 && Follow1;
        foreach (var r in _renderers)
        {
            r.enabled = show;
            var sr = r as SpriteRenderer;
            if (show && sr)
            {
                var c = sr.color;
                // Only sprite renderers fade; other renderers are just switched on and off.
                c.a = Mathf.Clamp01(_stress);
                sr.color = c;
            }
        }
        if (!show)
            return;

        Vector3 p0 = Follow0.position;
        Vector3 p1 = Follow1.position;
        Vector2 dir = p1 - p0;
        // Places the chain at the midpoint, points it from Follow0 to Follow1 and sets x scale to
        // the distance, e.g. ends 3 apart give scale.x 3. The z of the difference is dropped.
        transform.position = (p0 + p1) * 0.5f;
        transform.rotation = Utility.getQuatByVector2(dir);
        var scale = transform.localScale;
        scale.x = dir.magnitude;
        transform.localScale = scale;
    }
}
