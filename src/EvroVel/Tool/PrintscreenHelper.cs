using System.IO;
using UnityEngine;

namespace EvroVel.Tool
{
    /// <summary>
    /// Editor helper that takes a picture with the camera on its object and saves it as an image file.
    /// </summary>
    public class PrintscreenHelper : MonoBehaviour
    {
        public int Width = 1920;
        public int Height = 1080;

        /// <summary>
        /// Renders the camera orthographically into a width x height picture and saves it as the PNG file fileName.
        /// </summary>
        public void SetCameraOrthographic(string fileName, int width, int height)
        {
            var cam = GetComponent<Camera>();
            cam.orthographic = true;

            var rt = new RenderTexture(width, height, 24);
            var old = cam.targetTexture;
            cam.targetTexture = rt;
            cam.Render();

            var shot = new Texture2D(width, height, TextureFormat.RGB24, false);
            var oldActive = RenderTexture.active;
            RenderTexture.active = rt;
            shot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            RenderTexture.active = oldActive;
            cam.targetTexture = old;
            Destroy(rt);

            File.WriteAllBytes(fileName, shot.EncodeToPNG());
            Destroy(shot);
        }
    }
}
