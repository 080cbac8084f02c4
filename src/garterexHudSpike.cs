/*
 * Makes one spike pop up when triggered and shrink back a moment later. SetShown(true) records a
 * jittered start time. Update hides the spike once 0.6 s have passed since then and moves the
 * scale toward its original size or zero. Both renderers are turned off while the scale is exactly
 * zero.
 */
using UnityEngine;

public class garterexHudSpike : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;

    private a3InkSpriterMkIIIRenderer inkRenderer;

    private float shownTime;

    private const float ShowDuration = 0.6f;

    private Vector3 currentScale;

    private Vector3 originalScale;

    /// <summary>
    /// Starts shown with currentScale at zero and shownTime at 0. If general time is already past
    /// 0.6 s, the first Update hides it again.
    /// </summary>
    private bool isShown = true;

    private void Awake()
    {
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        inkRenderer = GetComponentInChildren<a3InkSpriterMkIIIRenderer>();
    }

    private void Start()
    {
        originalScale = transform.localScale;
    }

    private void Update()
    {
        if (isShown)
        {
            if (TimeScaleTree.GeneralTimeSinceLoad > shownTime + ShowDuration)
            {
                SetShown(false);
            }
        }
        // MoveTowards covers 5 units of vector length per second, so an original scale of (1,1,1),
        // about 1.73 long, takes about 0.35 s.
        currentScale = Vector3.MoveTowards(currentScale, isShown ? originalScale : Vector3.zero, 5 * TimeScaleTree.GeneralDeltaTime);
        transform.localScale = currentScale;
        if (currentScale == Vector3.zero)
        {
            spriteRenderer.enabled = false;
            inkRenderer.enabled = false;
        }
        else
        {
            spriteRenderer.enabled = true;
            inkRenderer.enabled = true;
        }
    }

    public void SetShown(bool shown)
    {
        isShown = shown;
        if (shown)
        {
            // The ±0.12 s jitter staggers hide times between neighbours. Repeated calls while a
            // pawn stays near keep pushing the deadline forward.
            shownTime = TimeScaleTree.GeneralTimeSinceLoad + Random.Range(-0.12f, 0.12f);
        }
    }
}
