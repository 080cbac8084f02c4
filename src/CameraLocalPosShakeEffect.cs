/*
 * Jitters the object's local position each frame by a random x/y offset, skipped while the moment
 * time scale is zero or below.
 */
using System;
using UnityEngine;
using UnityEngine.PlayerLoop;
using Random = UnityEngine.Random;

public class CameraLocalPosShakeEffect : MonoBehaviour
{
    public float ShakeStrength = .6f;

    [Range(0, 1)]
    public float ShakeBlendFactor01;

    private Camera _camera;


    void Awake()
    {
        _camera = GetComponent<Camera>();
    }

    void Update()
    {
        if (TimeScaleTree.MomentScale <= 0f)
        {
            return;
        }

        var shake = Vector3.zero;
        shake.x += Random.Range(-ShakeStrength, ShakeStrength);
        shake.y += Random.Range(-ShakeStrength, ShakeStrength);

        // Factor 0 keeps the object at the local origin; with strength 0.6 and factor 0.5, each
        // axis lands within ±0.3.
        transform.localPosition = Vector3.Lerp(Vector3.zero, shake, ShakeBlendFactor01);
    }
}
