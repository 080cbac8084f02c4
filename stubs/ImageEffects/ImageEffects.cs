// Stand-in for Unity Standard Assets image effects (Fisheye, ScreenOverlay): draw nothing, keep the state the code sets.
namespace UnityStandardAssets.ImageEffects
{
    public class Fisheye : UnityEngine.MonoBehaviour { public float strengthX = 0.05f; public float strengthY = 0.05f; }
    public class ScreenOverlay : UnityEngine.MonoBehaviour { public float intensity = 1f; }
}
