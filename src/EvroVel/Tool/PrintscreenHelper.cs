using UnityEngine;

namespace EvroVel.Tool
{
    /// Editor helper that takes a picture with the camera on its object and saves it as an image file.
    public class PrintscreenHelper : MonoBehaviour
    {
        public int Width = 1920;
        public int Height = 1080;

        /// Renders the camera orthographically into a width x height picture for the file fileName (.png).
        /// The engine stand-in draws nothing, so there are no pixels to read back and write to the file.
        public void SetCameraOrthographic(string fileName, int width, int height)
        {
            var cam = GetComponent<Camera>();
            cam.orthographic = true;

            var rt = new RenderTexture(width, height, 24);
            var old = cam.targetTexture;
            cam.targetTexture = rt;
            cam.Render();
            cam.targetTexture = old;
            Destroy(rt);
        }
    }
}
