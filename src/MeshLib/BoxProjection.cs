using UnityEngine;

namespace MeshLib
{
    /// <summary>
    /// Overwrites a mesh's first UV channel by projecting vertex positions along one axis.
    /// </summary>
    public class BoxProjection
    {
        /// <summary>
        /// Project uv in the specified axis, sort of a box projection
        /// </summary>
        /// <param name="mesh">The mesh you’re editing</param>
        /// <param name="projectAxis">The axis you want to project</param>
        /// <param name="textureScale">Scale of the texture project</param>
        /// <param name="uvRot">Rotation of the uv</param>
        public void BoxUvProjection(Mesh mesh, AXIS projectAxis = AXIS.Y, float textureScale = 1, float uvRot = 0)
        {
            //Store vertices and uvs as arrays
            var vertices = mesh.vertices;
            // Both arrays match the vertex count, as mesh.uv requires.
            var normUV01 = new Vector2[vertices.Length];
            var uvs = new Vector2[vertices.Length];

            //Project uvs
            if (projectAxis == AXIS.X)
            {
                for (var i = 0; i < vertices.Length; i++)
                {
                    // Uses local vertex positions divided by textureScale. With scale 2, vertices
                    // 4 units apart end up 2 UV units apart, and a scale of 0 gives infinite UVs.
                    normUV01[i] = new Vector2(vertices[i].z / textureScale, vertices[i].y / textureScale);
                }
            }
            else if (projectAxis == AXIS.Y)
            {
                for (var i = 0; i < vertices.Length; i++)
                {
                    normUV01[i] = new Vector2(vertices[i].x / textureScale, vertices[i].z / textureScale);
                }
            }
            else if (projectAxis == AXIS.Z)
            {
                for (var i = 0; i < vertices.Length; i++)
                {
                    normUV01[i] = new Vector2(vertices[i].x / textureScale, vertices[i].y / textureScale);
                }
            }


            // Rotate UV
            for (var i = 0; i < normUV01.Length; i++)
            {
                // Rotates uvRot degrees about the Z axis around UV (0,0), not the texture centre.
                // Z is dropped when converting back to Vector2.
                uvs[i] = Quaternion.AngleAxis(uvRot, Vector3.forward) * normUV01[i];
            }

            // Assign new UV
            mesh.uv = uvs;
        }
    }
}
