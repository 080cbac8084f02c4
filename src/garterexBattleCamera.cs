/*
 * Wraps the child camera named MainCamera and its image effects, giving other code setters,
 * getters and tweens for zoom, radial blur, shake, focus mask, grayscale, fisheye and a screen
 * overlay. Awake caches every effect component, so the other methods need it to have run first.
 * Each Tween method kills the earlier tween on the same property, starts a new one through
 * TimeScaleDOTween under the given time scale and stores it, which lets ResetEffects kill all four
 * and restore neutral values. ResetToBounds centres the camera on the battle bounds and fits its
 * vertical extent to them. The fisheye pulse and overlay flash are unstored sequences on the
 * General time scale.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class garterexBattleCamera : MonoBehaviour
{
    private Camera mainCamera;

    private static garterexBattleCamera instance;

    private ZoomInImageEffect zoomInEffect;
    private RadialBlurImageEffect radialBlurEffect;
    private CameraLocalPosShakeEffect shakeEffect;
    private CameraFocusMask focusMask;
    private GrayscaleImageEffect grayscaleEffect;
    private Fisheye fisheye;
    private ScreenOverlay screenOverlay;

    private float halfHeight;
    private Vector2 boundsCenter;

    /// <summary>
    /// Range of the fisheye pulse: it jumps to the minimum, rises to the maximum, then settles back
    /// to cameraDistortion.
    /// </summary>
    const float MinFisheyeStrength = 0.03f;
    const float MaxFisheyeStrength = 0.12f;

    /// <summary>
    /// Working value that the fisheye tweens and SetCameraDistortion write and ApplyFisheyeStrength
    /// copies to the effect.
    /// </summary>
    private float fisheyeStrength = 0.2f;
    /// <summary>
    /// Resting fisheye strength that a pulse returns to; Awake seeds it from the effect's initial
    /// strengthX.
    /// </summary>
    private float cameraDistortion;

    public static garterexBattleCamera Instance { get { return instance; } }

    [Header("Screen")]
    public float MinSize = 6f;
    public float MaxSize = 10f;
    public float CenterLimit = 4.5f;
    public float SpeedModify = 0.7f;
    public float VerticalModify = -2;

    [Header("Shake & Zoom & RadialBlur")]

    public Vector2 ShakeStrengthMinMax = new Vector2(0.4f, 0.8f);
    public Vector2 ZoomInDeltaMinMax = new Vector2(0.02f, 0.04f);
    public Vector2 RadialBlurMinMax = new Vector2(0.06f, 0.12f);

    [Range(0,1)]
    public float ShakeRatio01 = 0.5f;

    public float ShakeDuration = 0.33f;
    public float ZoomDuration = 0.33f;
    public float RadialBlurDuration = 0.66f;

    private void Awake()
    {
        instance = this;

        mainCamera = transform.Find("MainCamera").GetComponent<Camera>();

        zoomInEffect = mainCamera.GetComponent<ZoomInImageEffect>();
        radialBlurEffect = mainCamera.GetComponent<RadialBlurImageEffect>();
        shakeEffect = mainCamera.GetComponent<CameraLocalPosShakeEffect>();
        focusMask = mainCamera.GetComponent<CameraFocusMask>();
        grayscaleEffect = mainCamera.GetComponent<GrayscaleImageEffect>();
        fisheye = mainCamera.GetComponent<Fisheye>();
        screenOverlay = mainCamera.GetComponent<ScreenOverlay>();
        // The overlay stays off except during PlayScreenOverlayFlash.
        screenOverlay.enabled = false;
        cameraDistortion = fisheye.strengthX;
    }

    public void ResetToBounds()
    {
        var system = p2pNetEntityManager.GetWanGod();

        boundsCenter = system.Bounds.CurrentCenter;
        // Orthographic size is half the visible height, so a bounds height of 16 gives size 8 and
        // the full height fits the view.
        halfHeight = system.Bounds.CurrentSize.y / 2;

        // Only x and y follow the bounds; z stays as it was.
        var p = transform.position;
        p.x = boundsCenter.x;
        p.y = boundsCenter.y;
        transform.position = p;

        mainCamera.orthographicSize = halfHeight;

        garterexAudio.SetCameraSize(halfHeight);
    }

    /// <summary>
    /// The camera follows the fight through ResetToBounds, which the battle calls every frame
    /// (WanGod's bounds track both fighters): nothing more to start here.
    /// </summary>
    public void StartFollow()
    {
    }

    public void ResetEffects()
    {
        // Killing first stops a running tween from writing again after the values below are reset.
        if (zoomTweener != null && zoomTweener.IsActive()) zoomTweener.Kill();
        if (focusMaskTweener != null && focusMaskTweener.IsActive()) focusMaskTweener.Kill();
        if (radialBlurTweener != null && radialBlurTweener.IsActive()) radialBlurTweener.Kill();
        if (shakeTweener != null && shakeTweener.IsActive()) shakeTweener.Kill();
        // Neutral values: zoom factor 1, no focus mask, radial blur blend 1, no shake; grayscale,
        // fisheye and overlay are left unchanged.
        zoomInEffect.ZoomInFactor = 1f;
        focusMask.Alpha = 0f;
        radialBlurEffect.BlendK01 = 1f;
        shakeEffect.ShakeBlendFactor01 = 0f;
    }

    public void SetZoomInCenter(Vector2 a)
    {
        zoomInEffect.ZoomInCenter = a;
    }

    public void SetZoomInFactor(float a)
    {
        zoomInEffect.ZoomInFactor = a;
    }

    public float GetZoomInFactor()
    {
        return zoomInEffect.ZoomInFactor;
    }

    public Vector2 GetZoomInCenter()
    {
        return zoomInEffect.ZoomInCenter;
    }

    Tweener zoomTweener;

    public Tweener TweenZoomIn(TimeScaleTree.ScaleType scaleType, float targetValue, float tweenDuration)
    {
        // IsActive is false once a tween has finished or been killed, so only a running tween is
        // killed here; two live tweens would otherwise both write ZoomInFactor.
        if (zoomTweener != null && zoomTweener.IsActive())
        {
            zoomTweener.Kill();
            zoomTweener = null;
        }

        // The tween reads the current factor through the getter when it starts and writes every
        // step through the setter; the tweener is returned so callers can chain or await it.
        var result = TimeScaleDOTween.To(scaleType, GetZoomInFactor, SetZoomInFactor, targetValue, tweenDuration);
        zoomTweener = result;
        return result;
    }

    public void SetRadialBlurCenter(Vector2 a)
    {
        radialBlurEffect.ExpandCenter = a;
    }

    public void SetRadialBlurExpandFactor(float a)
    {
        radialBlurEffect.ExpandFactor = a;
    }

    public void SetRadialBlurBlend(float a)
    {
        radialBlurEffect.BlendK01 = a;
    }

    public float GetRadialBlurBlend()
    {
        return radialBlurEffect.BlendK01;
    }

    Tweener radialBlurTweener;

    public Tweener TweenRadialBlur(TimeScaleTree.ScaleType scaleType, float targetValue, float tweenDuration)
    {
        if (radialBlurTweener != null && radialBlurTweener.IsActive())
        {
            radialBlurTweener.Kill();
            radialBlurTweener = null;
        }
        var result = TimeScaleDOTween.To(scaleType, GetRadialBlurBlend, SetRadialBlurBlend, targetValue, tweenDuration);
        radialBlurTweener = result;
        return result;
    }

    public void SetShakeBlend(float a)
    {
        shakeEffect.ShakeBlendFactor01 = a;
    }

    public float GetShakeBlend()
    {
        return shakeEffect.ShakeBlendFactor01;
    }

    Tweener shakeTweener;

    public Tweener TweenShake(TimeScaleTree.ScaleType scaleType, float targetValue, float tweenDuration)
    {
        if (shakeTweener != null && shakeTweener.IsActive())
        {
            shakeTweener.Kill();
            shakeTweener = null;
        }
        var result = TimeScaleDOTween.To(scaleType, GetShakeBlend, SetShakeBlend, targetValue, tweenDuration);
        shakeTweener = result;
        return result;
    }

    public void SetFocusMaskCenter(Vector2 a)
    {
        focusMask.CenterInWorld = a;
    }

    public void SetFocusMaskScale(Vector2 a)
    {
        focusMask.Scale = a;
    }

    public void SetFocusMaskAlpha(float a)
    {
        focusMask.Alpha = a;
    }

    public float GetFocusMaskAlpha()
    {
        return focusMask.Alpha;
    }

    Tweener focusMaskTweener;

    public Tweener TweenFocusMask(TimeScaleTree.ScaleType scaleType, float targetValue, float tweenDuration)
    {
        if (focusMaskTweener != null && focusMaskTweener.IsActive())
        {
            focusMaskTweener.Kill();
            focusMaskTweener = null;
        }
        // Unlike the other three tweens, the mask alpha is set to a linear ease.
        var result = TimeScaleDOTween.To(scaleType, GetFocusMaskAlpha, SetFocusMaskAlpha, targetValue, tweenDuration).SetEase(Ease.Linear);
        focusMaskTweener = result;
        return result;
    }

    public void SetGrayscale(float blendK01)
    {
        // Zero or below turns the effect off instead of rendering at full saturation; otherwise
        // 0.25 gives Saturate 0.75.
        if (blendK01 <= 0)
            grayscaleEffect.enabled = false;
        else
        {
            grayscaleEffect.enabled = true;
            grayscaleEffect.Saturate = 1 - blendK01;
        }
    }

    public float GetGrayscale()
    {
        // Reads Saturate even while the effect is disabled, and SetGrayscale(0) does not change
        // Saturate, so this then returns the last positive blend.
        return 1 - grayscaleEffect.Saturate;
    }

    public void PlayFisheyePulse()
    {
        // The pulse always starts from the minimum, so whatever strength was shown jumps there
        // first.
        fisheyeStrength = MinFisheyeStrength;
        ApplyFisheyeStrength(fisheyeStrength);

        var tweenerSequence = TimeScaleDOTween.CreateSequence(TimeScaleTree.ScaleType.General);
        var tweener0 = TimeScaleDOTween.To(TimeScaleTree.ScaleType.General, GetFisheyeStrengthIn, SetFisheyeStrengthIn, MaxFisheyeStrength, 0.2f).SetEase(Ease.Linear);
        tweenerSequence.Append(tweener0);
        // Starts once the rise ends, from 0.12, and eases over 0.4 s back to the resting
        // distortion.
        var tweener = TimeScaleDOTween.To(TimeScaleTree.ScaleType.General, GetFisheyeStrengthOut, SetFisheyeStrengthOut, cameraDistortion, 0.4f).SetEase(Ease.Linear);
        tweenerSequence.Append(tweener);
        // The tweens only write the field, so each sequence update pushes it to the effect.
        tweenerSequence.OnUpdate(OnFisheyeTweenUpdate);
    }

    private void ApplyFisheyeStrength(float blendK01)
    {
        // The same strength is used on both axes.
        fisheye.strengthX = blendK01;
        fisheye.strengthY = blendK01;
    }

    /// <summary>
    /// Lens distortion of the main camera (graphics options: Retro 0.8, else 0), through the fisheye effect.
    /// </summary>
    public void SetCameraDistortion(float strength)
    {
        // Storing the resting value makes later pulses settle back to this strength instead of the
        // one read in Awake.
        cameraDistortion = strength;
        fisheyeStrength = strength;
        ApplyFisheyeStrength(fisheyeStrength);
    }

    public void PlayScreenOverlayFlash()
    {
        // Enables the overlay, raises intensity from its current value to 0.7 over 0.12 s, fades
        // it to 0 over 0.9 s, then disables it.
        var tweenerSequence = TimeScaleDOTween.CreateSequence(TimeScaleTree.ScaleType.General);
        tweenerSequence.AppendCallback(EnableScreenOverlay);
        var tweener = TimeScaleDOTween.To(TimeScaleTree.ScaleType.General, GetOverlayIntensityIn, SetOverlayIntensityIn, 0.7f, 0.12f).SetEase(Ease.Linear);
        tweenerSequence.Append(tweener);
        var tweener2 = TimeScaleDOTween.To(TimeScaleTree.ScaleType.General, GetOverlayIntensityOut, SetOverlayIntensityOut, 0, 0.9f).SetEase(Ease.Linear);
        tweenerSequence.Append(tweener2);
        tweenerSequence.AppendCallback(DisableScreenOverlay);
    }

    public Vector3 WorldToViewportPoint(Vector3 position)
    {
        return mainCamera.WorldToViewportPoint(position);
    }

    public Vector3 ViewportToWorldPoint(Vector3 position)
    {
        return mainCamera.ViewportToWorldPoint(position);
    }

    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        return mainCamera.WorldToScreenPoint(position);
    }

    public float GetOrthographicSize()
    {
        return mainCamera.orthographicSize;
    }

    public void SetOrthographicSize(float size)
    {
        mainCamera.orthographicSize = size;
    }

    public void SetTargetTexture(RenderTexture a)
    {
        // Assigns only on a change; null makes the camera render to the screen.
        if (mainCamera.targetTexture != a)
        {
            mainCamera.targetTexture = a;
        }
    }

    /// <summary>
    /// The In and Out getter and setter pairs read and write the same field and differ only in
    /// which sequence step uses them.
    /// </summary>
    private float GetFisheyeStrengthIn()
    {
        return fisheyeStrength;
    }

    private void SetFisheyeStrengthIn(float obj)
    {
        fisheyeStrength = obj;
    }

    private float GetFisheyeStrengthOut()
    {
        return fisheyeStrength;
    }

    private void SetFisheyeStrengthOut(float obj)
    {
        fisheyeStrength = obj;
    }

    private void OnFisheyeTweenUpdate()
    {
        ApplyFisheyeStrength(fisheyeStrength);
    }

    private void EnableScreenOverlay()
    {
        screenOverlay.enabled = true;
    }

    private float GetOverlayIntensityIn()
    {
        return screenOverlay.intensity;
    }

    private void SetOverlayIntensityIn(float obj)
    {
        screenOverlay.intensity = obj;
    }

    private float GetOverlayIntensityOut()
    {
        return screenOverlay.intensity;
    }
    private void SetOverlayIntensityOut(float obj)
    {
        screenOverlay.intensity = obj;
    }

    private void DisableScreenOverlay()
    {
        screenOverlay.enabled = false;
    }
}
