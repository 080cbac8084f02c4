/*
 * Bounces this RectTransform around a 1280 by 720 area centered on its anchor at Speed units per
 * second. OnEnable picks a random direction each time the object is shown. Update checks all four
 * edges, each inset by half the rect's size. On crossing one, it flips that axis, adds up to
 * ±RandomStrength to the other axis, renormalizes, and clamps the position back inside.
 */
using UnityEngine;

public class garterexRestartingText : MonoBehaviour
{
    public float Speed = 450;
    public float RandomStrength = 0.2f;
    
    Vector2 currentDir;
    RectTransform myRT;

    void Awake()
    {
        // The cast requires this object to have a RectTransform.
        myRT = (RectTransform) transform;
    }

    void Start()
    {
        
    }

    private void OnEnable()
    {
        // Assigning the 3D point to a Vector2 drops z, so the direction can be shorter than 1.
        currentDir = Random.onUnitSphere.normalized;
    }

    void Update()
    {
        // For a rect 200 wide, the left bounce happens at x = -640 + 100 = -540.
        if (myRT.anchoredPosition.x < -640 + myRT.sizeDelta.x * 0.5f)
        {
            currentDir.x *= -1;
            currentDir.y += Random.Range(-1f, 1f)*RandomStrength;
            currentDir.Normalize();
            SetXClamped(myRT, -640 + myRT.sizeDelta.x * 0.5f);
        }

        if (myRT.anchoredPosition.x > 640 - myRT.sizeDelta.x * 0.5f)
        {
            currentDir.x *= -1;
            currentDir.y += Random.Range(-1f, 1f) * RandomStrength;
            currentDir.Normalize();
            SetXClamped(myRT, 640 - myRT.sizeDelta.x * 0.5f);
        }

        if (myRT.anchoredPosition.y < -360 + myRT.sizeDelta.y * 0.5f)
        {
            currentDir.x += Random.Range(-1f, 1f) * RandomStrength;
            currentDir.y *= -1;
            currentDir.Normalize();
            SetYClamped(myRT, -360 + myRT.sizeDelta.y * 0.5f);
        }

        if (myRT.anchoredPosition.y > 360 - myRT.sizeDelta.y * 0.5f)
        {
            currentDir.x += Random.Range(-1f, 1f) * RandomStrength;
            currentDir.y *= -1;
            currentDir.Normalize();
            SetYClamped(myRT, 360 - myRT.sizeDelta.y * 0.5f);
        }

        // Normalized here because the OnEnable direction may be shorter than 1, which keeps the
        // speed at Speed.
        myRT.anchoredPosition += Speed * Time.deltaTime * currentDir.normalized;
    }

    static void SetXClamped(RectTransform rt, float x)
    {
        var pos = rt.anchoredPosition;
        pos.x = x;
        rt.anchoredPosition = pos;
    }

    static void SetYClamped(RectTransform rt, float y)
    {
        var pos = rt.anchoredPosition;
        pos.y = y;
        rt.anchoredPosition = pos;
    }
}
