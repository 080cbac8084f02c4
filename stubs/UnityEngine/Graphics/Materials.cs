// Stand-in for UnityEngine's materials, shaders, textures and sprites: they keep the values set on them; no pixels.
using System.Collections.Generic;

namespace UnityEngine {

public enum FilterMode { Point, Bilinear, Trilinear }
public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, ARGB64 = 25 }

public class Shader : Object {
    static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

    // Each property name gets a number of its own, handed out in the order names are first seen.
    public static int PropertyToID(string name) {
        lock (ids) {
            if (!ids.TryGetValue(name, out int id)) { id = ids.Count + 1; ids[name] = id; }
            return id;
        }
    }
    // Shader globals only feed drawing, which nothing does here: they are taken and dropped.
    public static void SetGlobalFloat(int id, float value) {}
    public static void SetGlobalFloat(string name, float value) {}
    public static void SetGlobalColor(int id, Color value) {}
    public static void SetGlobalTexture(string name, Texture value) {}
}

public class Material : Object {
    Dictionary<int, float> floats = new Dictionary<int, float>();
    Dictionary<int, Color> colors = new Dictionary<int, Color>();
    Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
    static readonly int colorId = Shader.PropertyToID("_Color"), mainTexId = Shader.PropertyToID("_MainTex");

    Material() {} // a blank placeholder (missing art)
    public Material(Shader shader) { this.shader = shader; }
    public Material(Material source) {
        shader = source.shader; name = source.name;
        floats = new Dictionary<int, float>(source.floats); colors = new Dictionary<int, Color>(source.colors);
        textures = new Dictionary<int, Texture>(source.textures);
    }

    public Shader shader { get; set; }
    public Color color { get => colors.TryGetValue(colorId, out var c) ? c : Color.white; set => SetColor(colorId, value); }
    public Texture mainTexture { get => GetTexture(mainTexId); set => SetTexture(mainTexId, value); }

    public void SetFloat(int nameID, float value) => floats[nameID] = value;
    public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
    public float GetFloat(int nameID) => floats.TryGetValue(nameID, out var v) ? v : 0f;
    public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
    public void SetColor(int nameID, Color value) => colors[nameID] = value;
    public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
    public Color GetColor(int nameID) => colors.TryGetValue(nameID, out var v) ? v : default;
    public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
    public void SetTexture(int nameID, Texture value) => textures[nameID] = value;
    public Texture GetTexture(int nameID) => textures.TryGetValue(nameID, out var v) ? v : null;
}

public class MaterialPropertyBlock {
    internal Dictionary<int, float> floats = new Dictionary<int, float>();
    internal Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
    public void SetFloat(string name, float value) => floats[Shader.PropertyToID(name)] = value;
    public float GetFloat(string name) => floats.TryGetValue(Shader.PropertyToID(name), out var v) ? v : 0f;
    public void SetVector(string name, Vector4 value) => vectors[Shader.PropertyToID(name)] = value;
}

public class Texture : Object {
    public virtual int width { get; set; }
    public virtual int height { get; set; }
    public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
}
public enum TextureFormat { RGB24 = 3 }
// Nothing is drawn, so a texture's pixels stay blank (black); EncodeToPNG (ImageConversion.cs) writes them out.
public class Texture2D : Texture {
    Texture2D() {} // a blank placeholder
    public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = height; }
    public void ReadPixels(Rect source, int destX, int destY) {} // the active render texture holds no pixels: stays blank
}

public class RenderTexture : Texture {
    RenderTexture() {} // a blank placeholder
    public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) {}
    public RenderTexture(int width, int height, int depth, RenderTextureFormat format) {
        this.width = width; this.height = height; this.depth = depth; this.format = format;
    }
    public int depth { get; set; }
    public RenderTextureFormat format { get; set; }
    public bool useMipMap { get; set; }
    public static RenderTexture active { get; set; }
    public void Release() {} // there is no video memory to give back
}

public class Sprite : Object {}

}
