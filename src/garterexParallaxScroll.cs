/*
 * Moves each background by the camera's movement since the previous frame, scaled per background,
 * which gives a parallax effect.
 */
using UnityEngine;

public class garterexParallaxScroll : MonoBehaviour
{
    public Transform[] Backgrounds;

    public float[] ParallaxScaleX;
    public float[] ParallaxScaleY;

    private Transform cameraTransform;
    private Vector3 lastCameraPosition;

    void Awake()
    {
        cameraTransform = Camera.main.transform;
    }

    void Start()
    {
        lastCameraPosition = cameraTransform.position;
    }

    void Update()
    {
        cameraTransform = Camera.main.transform;
        Vector2 parallax = cameraTransform.position - lastCameraPosition;

        for (var i = 0; i < Backgrounds.Length; i++)
        {
            // ParallaxScaleX and ParallaxScaleY need at least as many entries as Backgrounds. For
            // example, a camera move of 4 with scale 0.25 shifts the background by 1.
            var parallaxX = Backgrounds[i].position.x + parallax.x * ParallaxScaleX[i];
            var parallaxY = Backgrounds[i].position.y + parallax.y * ParallaxScaleY[i];

            var pos = new Vector3(parallaxX, parallaxY, Backgrounds[i].position.z);
            Backgrounds[i].position = pos;
        }

        lastCameraPosition = cameraTransform.position;
    }
}
