// Stand-in for UnityEngine's renderers: they keep the state the code sets and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public class Renderer : Component {
    public bool enabled { get; set; } = true;
    public int sortingOrder { get; set; }
    public Material sharedMaterial { get; set; }

    // The first read of .material gives this renderer its own copy of the shared material (as Unity does).
    // A clone made by Instantiate starts without an owner mark, so it makes its own copy on first read.
    Material _own; [NonSerialized] Renderer _ownFor;
    public Material material {
        get {
            if (_own == null || _ownFor != this) {
                _own = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
                _ownFor = this; sharedMaterial = _own;
            }
            return _own;
        }
        set { sharedMaterial = value; _own = value; _ownFor = this; }
    }

    // Values set through a MaterialPropertyBlock: the renderer keeps its own copy of the block's values.
    Dictionary<int, float> _blockFloats = new Dictionary<int, float>();
    Dictionary<int, Vector4> _blockVectors = new Dictionary<int, Vector4>();
    public void SetPropertyBlock(MaterialPropertyBlock properties) {
        _blockFloats = new Dictionary<int, float>(properties.floats); _blockVectors = new Dictionary<int, Vector4>(properties.vectors);
    }
    public void GetPropertyBlock(MaterialPropertyBlock dest) {
        dest.floats = new Dictionary<int, float>(_blockFloats); dest.vectors = new Dictionary<int, Vector4>(_blockVectors);
    }

    // The local box that bounds is computed from: empty for a plain renderer.
    internal virtual Vector2 LocalSize => new Vector2(0f, 0f);

    // World-space box: the LocalSize box centred on the transform, carried through its rotation and scale.
    public Bounds bounds {
        get {
            Vector2 s = LocalSize; float hx = s.x * 0.5f, hy = s.y * 0.5f;
            float minX = float.MaxValue, minY = float.MaxValue, minZ = float.MaxValue;
            float maxX = float.MinValue, maxY = float.MinValue, maxZ = float.MinValue;
            for (int i = 0; i < 4; i++) {
                Vector3 p = transform.TransformPoint(new Vector3((i & 1) == 0 ? -hx : hx, (i & 2) == 0 ? -hy : hy, 0f));
                if (p.x < minX) minX = p.x; if (p.y < minY) minY = p.y; if (p.z < minZ) minZ = p.z;
                if (p.x > maxX) maxX = p.x; if (p.y > maxY) maxY = p.y; if (p.z > maxZ) maxZ = p.z;
            }
            return new Bounds(new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, (minZ + maxZ) * 0.5f),
                              new Vector3(maxX - minX, maxY - minY, maxZ - minZ));
        }
    }
}

public class SpriteRenderer : Renderer {
    public Sprite sprite { get; set; }
    public Color color { get; set; } = Color.white;
    public bool flipX { get; set; }
    // The drawn size in local units; (1, 1) until something sets it (the art itself is not loaded).
    public Vector2 size { get; set; } = new Vector2(1f, 1f);
    internal override Vector2 LocalSize => size;
}

public class MeshRenderer : Renderer {}
public class LineRenderer : Renderer {}
public class SpriteMask : Renderer {}
public class ParticleSystemRenderer : Renderer { public Material trailMaterial { get; set; } }

}
