// Stand-in for UnityEngine's Camera and Screen: camera settings are kept, the orthographic point conversions are computed for real.
using System.Linq;

namespace UnityEngine {

public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

public struct Resolution {
    public int width, height, refreshRate;
    public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
}

// The game window. Settings: starts 1280x720 windowed; the display it sits on is 1920x1080 at 60 Hz.
public static class Screen {
    public static int width { get; private set; } = 1280;
    public static int height { get; private set; } = 720;
    public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
    public static Resolution currentResolution { get; set; } = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

    public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate = 0) {
        Screen.width = width; Screen.height = height; fullScreenMode = fullscreenMode;
    }
    public static void SetResolution(int width, int height, bool fullscreen) =>
        SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
}

// Everything is worked out as for an orthographic camera (the game is 2D): the view is 2*orthographicSize units high and
// aspect times that wide, centred on the camera's position and turned with its rotation.
public class Camera : Behaviour {
    public bool orthographic { get; set; } = true;
    public float orthographicSize { get; set; } = 5f;
    public float nearClipPlane { get; set; } = 0.3f;
    public float farClipPlane { get; set; } = 1000f;
    public int cullingMask { get; set; } = -1;
    public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
    public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
    public RenderTexture targetTexture { get; set; }
    public bool allowHDR { get; set; } = true;
    public bool allowMSAA { get; set; } = true;
    public bool allowDynamicResolution { get; set; }
    public bool useOcclusionCulling { get; set; } = true;

    // The first enabled camera on an active object tagged "MainCamera".
    public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

    // The size of what it draws into: its target texture, else the screen.
    public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
    public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
    public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

    public void Render() {} // nothing is drawn

    public Vector3 WorldToViewportPoint(Vector3 position) {
        Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
        float h = 2f * orthographicSize, w = h * aspect;
        return new Vector3(local.x / w + 0.5f, local.y / h + 0.5f, local.z);
    }
    public Vector3 ViewportToWorldPoint(Vector3 position) {
        float h = 2f * orthographicSize, w = h * aspect;
        Vector3 local = new Vector3((position.x - 0.5f) * w, (position.y - 0.5f) * h, position.z);
        return transform.position + transform.rotation * local;
    }
    public Vector3 WorldToScreenPoint(Vector3 position) {
        Vector3 v = WorldToViewportPoint(position);
        return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
    }
}

}
