/*
 * Draws a horizontal bar from up to four sprite layers and resizes, recolors and places them every
 * frame, in the editor too. Value01 sets the foreground fill, and a midground follows it after
 * MidGroundDelay at a fixed rate to show recent loss. SqueezeEffect, UpdateBlink and Reset01 are
 * called from outside for one-off effects.
 */
using System;
using DG.Tweening;
using UnityEngine;

[ExecuteInEditMode]
public class garterexSpriteBar : MonoBehaviour
{
    #region Inspector

    [Range(0f, 1f)]
    public float Value01 = 1.0f;

    public float MidGroundDelay = 0f;

    /// <summary>
    /// Time after which the midground may start moving toward _midValue01To; each new target pushes
    /// it MidGroundDelay into the future.
    /// </summary>
    private float _showMidUntil;
    private float _midValue01 = 1.0f;
    private float _midValue01To = 1.0f;
    
    public Vector2 Size = new Vector2(5.0f, 1.0f);

    public bool BackgroundAlert = false;
    public Color32 BackgroundAlertColor = new Color32(128, 0, 0, 64);
    public Color BackgroundDefaultColor = new Color32(0, 0, 0, 64);

    public bool ForegroundDisable = false;
    public float ForegroundVerticalOverflow = 1f;
    public Color32 ForegroundDisableColor = new Color32(0, 0, 0, 128);
    public Color ForegroundDefaultColor = new Color32(0, 62, 73, 187);

    public ParticleSystem BlinkEffect;
    public ParticleSystem CostEffect;

    public SpriteRenderer Foreground;
    public SpriteRenderer Midground;
    public SpriteRenderer Background;
    public SpriteRenderer Outline;

    #endregion
    
    private Rigidbody2D _rigidbody;
    public Rigidbody2D Rigidbody => _rigidbody;
    
    private BoxCollider2D _boxCollider;
    
    private void OnEnable()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        _boxCollider = GetComponent<BoxCollider2D>();
    }

    void Start()
    {
        
    }
    
    private Tweener _alert;

    void Update()
    {        
        UpdateSize();
        UpdateColor();
    }
    
    public void UpdateColor()
    {
        if (BackgroundAlert)
        {
            if (_alert == null)
            {
                // Created once and looped forever as a yoyo toward the alert color, so keeping
                // BackgroundAlert on across frames does not restart it.
                _alert = TimeScaleDOTween.DOColor(TimeScaleTree.ScaleType.General, Background, BackgroundAlertColor, 0.1f).SetLoops(-1, LoopType.Yoyo);
            }
        }
        else
        {
            if (_alert != null)
            {
                _alert.Kill();
                _alert = null;
            }
            
            Background.color = BackgroundDefaultColor;
        }

        if (ForegroundDisable)
        {
            Foreground.color = ForegroundDisableColor;
        }
        else
        {
            Foreground.color = ForegroundDefaultColor;
        }
    }
    
    public void UpdateSize()
    {
        Foreground.transform.localScale = new Vector3(1, Size.y * ForegroundVerticalOverflow, 1);
        Background.transform.localScale = new Vector3(1, Size.y * ForegroundVerticalOverflow, 1);
        
        if (Outline)
        {
            Outline.transform.localScale = new Vector3(1, Size.y * ForegroundVerticalOverflow, 1) * 1.02f;
        }

        // The fill width scales the full width: Size.x = 5 and Value01 = 0.4 give 2.
        Vector2 foregroundSize = new Vector2(Size.x * Value01, 1);

        if (CostEffect)
        {
            // Compared before Foreground.size is updated, so the cost effect plays only on a frame
            // where the fill shrinks.
            if (Foreground.size.x > foregroundSize.x)
            {
                CostEffect.Play();
                CostEffect.transform.localPosition = Foreground.transform.localPosition - Vector3.right * (foregroundSize.x * 0.5f);
            }
            else
            {
                CostEffect.Stop();
            }
        }
        
        if (Foreground.size != foregroundSize)
        {
            Foreground.size = foregroundSize;
        }
        
        Vector2 backgroundSize = new Vector2(Size.x, 1);
        if (Background.size != backgroundSize)
        {
            Background.size = backgroundSize;
            if (Outline)
            {
                Outline.size = backgroundSize;
            }
        }

        // Each layer is moved left by half its own width; this runs after the sizes are set, so it
        // uses the new widths.
        Foreground.transform.localPosition = new Vector3(-Foreground.size.x * 0.5f, 0, 0);
        Background.transform.localPosition = new Vector3(-Background.size.x * 0.5f, 0, 0);
        if (Outline)
        {
            Outline.transform.localPosition = new Vector3(-Background.size.x * 0.5f, 0, 0);
        }

        if (_boxCollider)
        {
            _boxCollider.size = Size;
            // With offset -Size.x / 2 the collider spans x from -Size.x to 0 in local space.
            _boxCollider.offset = new Vector2(Size.x * -0.5f, 0);
        }
        
        // Changes of 0.01 or less do not count as a new target, so tiny drifts neither restart the
        // delay nor move the midground.
        if (Math.Abs(_midValue01To - Value01) > 0.01f)
        {
            _showMidUntil = TimeScaleTree.GeneralTimeSinceLoad + MidGroundDelay;
            _midValue01To = Value01;
        }

        if (TimeScaleTree.GeneralTimeSinceLoad > _showMidUntil)
        {
            // Moves at 0.8 of the full bar per second of general time: falling from 1 to 0.6 takes
            // 0.5 s once the delay ends.
            _midValue01 = Mathf.MoveTowards(_midValue01, _midValue01To, 0.8f * TimeScaleTree.GeneralDeltaTime);
        }

        if (Midground)
        {
            Vector2 midgroundSize = new Vector2(Size.x * _midValue01, 1);
            if (Midground.size != midgroundSize)
            {
                Midground.size = midgroundSize;
            }

            Midground.transform.localScale = new Vector3(1, Size.y * ForegroundVerticalOverflow, 1);
            Midground.transform.localPosition = new Vector3(-Midground.size.x * 0.5f, 0, 0);
        }
    }

    public void Reset01()
    {
        // Snaps the midground to the current value, skipping the delay and the slide.
        _midValue01 = Value01;
        _midValue01To = Value01;
    }

    private Sequence _squeezeEffect;
    public void SqueezeEffect()
    {
        // A running squeeze is killed and the scale reset first, so quick repeat calls start from
        // scale one instead of a half-stretched one.
        if (_squeezeEffect != null)
        {
            _squeezeEffect.Kill();
            _squeezeEffect = null;
        }
        transform.localScale = Vector3.one;
        _squeezeEffect = TimeScaleDOTween.CreateSequence(TimeScaleTree.ScaleType.General);

        // Stretches to 1.4 by 2.5 over 0.1 s, then eases back to one over 0.2 s.
        Tween tween = TimeScaleDOTween.DOScale(TimeScaleTree.ScaleType.General, transform, new Vector3(1.4f, 2.5F, 1), 0.1f).SetEase(Ease.Linear);
        _squeezeEffect.Append(tween);
        
        tween = TimeScaleDOTween.DOScale(TimeScaleTree.ScaleType.General, transform, Vector3.one, 0.2f).SetEase(Ease.InCubic);
        _squeezeEffect.Append(tween);
    }
    
    public void UpdateBlink(bool blink)
    {
        if (blink)
        {
            if (!BlinkEffect.isPlaying)
            {
                BlinkEffect.Play();
            }
            BlinkEffect.transform.localPosition = Foreground.transform.localPosition;
            // The effect's size and emission follow the fill width: width 2 gives y scale 7.7 and
            // an emission rate multiplier of 200.
            BlinkEffect.transform.localScale = new Vector3(1, Foreground.size.x * 3.85f, 1);
            ParticleSystem.EmissionModule module = BlinkEffect.emission;
            module.rateOverTimeMultiplier = Foreground.size.x * 100;
        }
        else 
        {
            if (BlinkEffect.isPlaying)
            {
                BlinkEffect.Stop();
            }
        }
    }

    public Vector2 GetLeftWing()
    {
        // Point on the foreground's center line at the left of its bounds, with the half-width
        // multiplied by the bar's local x scale.
        return (Vector2)Foreground.bounds.center - Foreground.bounds.extents.x * Vector2.right * transform.localScale.x;
    }
}
