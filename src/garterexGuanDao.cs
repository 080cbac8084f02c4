/*
 * Controls a weapon's fire and jet particle effects. Awake caches the small and big fire systems
 * with their ink renderers. It also caches every jet particle system with its original start
 * lifetime, start speed and rate over distance. Start turns both fires off at once and scales the
 * jet down to nothing. SetFireSmall and SetFireBig play or stop a fire and fade its renderers.
 * ScaleJetLifeTimeAndRate scales jet lifetime and rate between zero and the cached values.
 */
using EvroVel.Tool;
using UnityEngine;

public class garterexGuanDao : MonoBehaviour
{
    public a3InkSpriterMkIIIRenderer WeaponInkRenderer;

    public ParticleSystem JetPs;
    private garterexParticleCollision _jetCollision;

    private ParticleSystem[] _jetPsGroups;
    /// <summary>
    /// These arrays are indexed like _jetPsGroups. Only the constant part of each curve is stored.
    /// </summary>
    private float[] _jetOriginalStartLifeTimes;
    private float[] _jetOriginalStartSpeed;
    private float[] _jetOriginalRateOverDistance;

    public garterexParticleCollision JetCollision
    {
        get { return _jetCollision; }
    }

    public Collider2D BurningColliderBig;
    public Collider2D BurningColliderSmall;

    public GameObject FireSmall;
    public GameObject FireBig;

    private ParticleSystem _fireSmallPs;
    private a3InkSpriterMkIIIRenderer[] _fireSmallRenderers;

    private ParticleSystem _fireBigPs;
    private a3InkSpriterMkIIIRenderer[] _fireBigRenderers;

    private void Awake()
    {
        _fireSmallPs = FireSmall.GetComponent<ParticleSystem>();
        _fireSmallRenderers = FireSmall.GetComponentsInChildren<a3InkSpriterMkIIIRenderer>();

        _fireBigPs = FireBig.GetComponent<ParticleSystem>();
        _fireBigRenderers = FireBig.GetComponentsInChildren<a3InkSpriterMkIIIRenderer>();

        _jetCollision = JetPs.GetComponent<garterexParticleCollision>();
        // GetComponentsInChildren includes JetPs itself as well as its child systems.
        _jetPsGroups = JetPs.GetComponentsInChildren<ParticleSystem>();
        _jetOriginalStartLifeTimes = new float[_jetPsGroups.Length];
        _jetOriginalStartSpeed = new float[_jetPsGroups.Length];
        _jetOriginalRateOverDistance = new float[_jetPsGroups.Length];
        for (int i = 0; i < _jetPsGroups.Length; i++)
        {
            var ps = _jetPsGroups[i];
            // Particle module structs are handles, so writing through them changes the live
            // system.
            var step = ps.main;
            _jetOriginalStartLifeTimes[i] = step.startLifetime.constant;
            _jetOriginalStartSpeed[i] = step.startSpeed.constant;
            var em = ps.emission;
            _jetOriginalRateOverDistance[i] = em.rateOverDistance.constant;
        }
    }

    private void Start()
    {
        SetFireOff();
        // A factor of 0 remaps lifetime and rate to 0, so the jet emits nothing until it is scaled
        // up.
        ScaleJetLifeTimeAndRate(0);
    }

    private void SetFireOff()
    {
        SetFireSmall(false, true);
        SetFireBig(false, true);
    }

    /// <summary>
    /// With quiet set, renderer alpha is changed at once instead of tweened. SetFireOff uses this
    /// at Start.
    /// </summary>
    public void SetFireSmall(bool value, bool quiet = false)
    {
        float toAlpha;
        float time;
        if (value)
        {
            _fireSmallPs.Play(true);
            toAlpha = 1;
            time = 0.1f;
            // Turning on fades in over 0.1 and sets the weapon renderer's extra multiplier alpha
            // to 0.7. Turning off fades out over 0.2 and resets the multiplier to one.
            WeaponInkRenderer.SetExtraMultiplier(new Vector4(1, 1, 1, 0.7f));
        }
        else
        {
            _fireSmallPs.Stop(true);
            toAlpha = 0;
            time = 0.2f;
            WeaponInkRenderer.SetExtraMultiplier(Vector4.one);
        }

        foreach (var renderer in _fireSmallRenderers)
        {
            if (quiet)
            {
                renderer.SetMultiplierAlpha(toAlpha);
            }
            else
            {
                renderer.TweenIntenstiy(TimeScaleTree.ScaleType.General, toAlpha, time, 0);
            }
        }
    }

    /// <summary>
    /// Works like SetFireSmall but leaves the weapon renderer's multiplier unchanged.
    /// </summary>
    public void SetFireBig(bool value, bool quiet = false)
    {
        float toAlpha;
        float time;
        if (value)
        {
            _fireBigPs.Play(true);
            toAlpha = 1;
            time = 0.1f;
        }
        else
        {
            _fireBigPs.Stop(true);
            toAlpha = 0;
            time = 0.2f;
        }

        foreach (var renderer in _fireBigRenderers)
        {
            if (quiet)
            {
                renderer.SetMultiplierAlpha(toAlpha);
            }
            else
            {
                renderer.TweenIntenstiy(TimeScaleTree.ScaleType.General, toAlpha, time, 0);
            }
        }
    }

    public void ScaleJetLifeTimeAndRate(float factor)
    {
        for (int i = 0; i < _jetPsGroups.Length; i++)
        {
            var ps = _jetPsGroups[i];
            var step = ps.main;
            var em = ps.emission;

            var startLifetime = step.startLifetime;
            // Maps the factor from the 0 to 1 range onto 0 up to the cached value. Start speed is
            // not changed here.
            startLifetime.constant = Utility.Remap(factor, 0, 1, 0, _jetOriginalStartLifeTimes[i]);
            step.startLifetime = startLifetime;

            var rate = em.rateOverDistance;
            rate.constant = Utility.Remap(factor, 0, 1, 0, _jetOriginalRateOverDistance[i]);
            // The modified curve struct must be assigned back to the module for the change to take
            // effect.
            em.rateOverDistance = rate;
        }
    }
}
