// Stand-in for Unity's renderers (UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer,
// LineRenderer, UnityEngine.Rendering.ShadowCastingMode): they keep their materials and settings;
// nothing is drawn. As in the engine, reading `material(s)` gives the renderer its own copies of
// the shared materials.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _shared = new Material[0];
        private readonly HashSet<Material> _own = new HashSet<Material>();

        public bool enabled { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public uint renderingLayerMask { get; set; } = 1;

        public Material sharedMaterial
        {
            get { return _shared.Length > 0 ? _shared[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_shared.Clone(); }
            set
            {
                _shared = value == null ? new Material[0] : (Material[])value.Clone();
            }
        }

        public Material material
        {
            get
            {
                if (_shared.Length == 0)
                {
                    _shared = new[] { new Material(Shader.Find("Standard")) { name = "Default-Material" } };
                }
                return materials[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < _shared.Length; i++)
                {
                    Material m = _shared[i];
                    if (m != null && !_own.Contains(m))
                    {
                        _shared[i] = new Material(m) { name = m.name + " (Instance)" };
                        _own.Add(_shared[i]);
                    }
                }
                return (Material[])_shared.Clone();
            }
            set { sharedMaterials = value; }
        }

        // The world box around the mesh of the object's MeshFilter (or the skinned mesh).
        public Bounds bounds
        {
            get
            {
                Mesh mesh = this is SkinnedMeshRenderer skinned ? skinned.sharedMesh : GetComponent<MeshFilter>()?.sharedMesh;
                if (mesh == null || mesh.vertexCount == 0)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Vector3[] vertices = mesh.vertices;
                // Every vertex is transformed before it is enclosed, so the box can be tighter for
                // a rotated object than Unity's, which transforms the mesh's local box; for a
                // skinned mesh, Unity also follows the current pose rather than the shared mesh's
                // vertices.
                Bounds world = new Bounds(transform.TransformPoint(vertices[0]), Vector3.zero);
                foreach (Vector3 v in vertices)
                {
                    world.Encapsulate(transform.TransformPoint(v));
                }
                return world;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        private readonly Dictionary<int, float> _blendShapes = new Dictionary<int, float>();

        public Mesh sharedMesh { get; set; }

        public float GetBlendShapeWeight(int index)
        {
            return _blendShapes.TryGetValue(index, out float w) ? w : 0f;
        }

        public void SetBlendShapeWeight(int index, float value)
        {
            _blendShapes[index] = value;
        }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get { return _positions.Length; }
            set { System.Array.Resize(ref _positions, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            _positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return _positions[index];
        }
    }
}
