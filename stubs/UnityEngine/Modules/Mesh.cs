// Stand-in for Unity's UnityEngine.Mesh, MeshFilter and CombineInstance: a mesh is real vertex,
// triangle, normal and uv arrays; bounds, normals and combining are computed from them. As in the
// engine, the array properties hand out copies.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector3[] _normals = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private int[] _triangles = new int[0];

        public Mesh()
        {
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set
            {
                _vertices = (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public int[] triangles
        {
            get { return (int[])_triangles.Clone(); }
            // These indices are stored without being checked against the vertex count, and the
            // bounds stay as they were. Unity rejects indices that point past the vertices with an
            // error, and it recalculates the bounds when triangles are assigned.
            set { _triangles = (int[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])_uv.Clone(); }
            set { _uv = (Vector2[])value.Clone(); }
        }

        public int vertexCount
        {
            get { return _vertices.Length; }
        }

        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Bounds b = new Bounds(_vertices[0], Vector3.zero);
            foreach (Vector3 v in _vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        // Each vertex normal is the normalized sum of the face normals of its triangles.
        public void RecalculateNormals()
        {
            Vector3[] sums = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                int a = _triangles[i];
                int b = _triangles[i + 1];
                int c = _triangles[i + 2];
                Vector3 face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
                sums[a] += face;
                sums[b] += face;
                sums[c] += face;
            }
            for (int i = 0; i < sums.Length; i++)
            {
                sums[i] = sums[i].normalized;
            }
            _normals = sums;
        }

        // The data already lives where it is used; there is no GPU copy.
        // Tangents and UV metrics only serve the renderer.
        public void RecalculateTangents()
        {
        }

        public void RecalculateUVDistributionMetrics()
        {
        }

        /// <summary>
        /// The argument is ignored here, and every array stays readable. In Unity, passing true
        /// frees the mesh's CPU-side data, so its vertices and triangles can no longer be read.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable)
        {
        }

        // Appends every instance's mesh, moved by its transform, into this one.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes)
        {
            // mergeSubMeshes is ignored: every instance is appended to the one triangle list.
            // Unity, given false, keeps each instance as its own submesh.
            List<Vector3> vertices = new List<Vector3>();
            List<Vector3> normals = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<int> triangles = new List<int>();
            foreach (CombineInstance instance in combine)
            {
                Mesh mesh = instance.mesh;
                if (mesh == null)
                {
                    continue;
                }
                int start = vertices.Count;
                for (int i = 0; i < mesh._vertices.Length; i++)
                {
                    vertices.Add(instance.transform.MultiplyPoint3x4(mesh._vertices[i]));
                    normals.Add(i < mesh._normals.Length ? instance.transform.MultiplyVector(mesh._normals[i]).normalized : Vector3.zero);
                    uv.Add(i < mesh._uv.Length ? mesh._uv[i] : Vector2.zero);
                }
                foreach (int t in mesh._triangles)
                {
                    triangles.Add(start + t);
                }
            }
            _vertices = vertices.ToArray();
            _normals = normals.ToArray();
            _uv = uv.ToArray();
            _triangles = triangles.ToArray();
            RecalculateBounds();
        }

        internal Mesh Copy()
        {
            return new Mesh
            {
                name = name + " Instance",
                _vertices = (Vector3[])_vertices.Clone(),
                _normals = (Vector3[])_normals.Clone(),
                _uv = (Vector2[])_uv.Clone(),
                _triangles = (int[])_triangles.Clone(),
                bounds = bounds
            };
        }
    }

    public class MeshFilter : Component
    {
        private Mesh _shared;
        private bool _owned;

        public Mesh sharedMesh
        {
            get { return _shared; }
            set
            {
                _shared = value;
                _owned = false;
            }
        }

        // The filter's own copy of the shared mesh, made on first use, as in the engine.
        public Mesh mesh
        {
            get
            {
                if (_shared != null && !_owned)
                {
                    _shared = _shared.Copy();
                    _owned = true;
                }
                return _shared;
            }
            set
            {
                _shared = value;
                _owned = true;
            }
        }
    }
}
