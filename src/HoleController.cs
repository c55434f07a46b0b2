/*
 * Cuts a hole into terrain meshes. It gathers the terrain meshes under the hole mesh's vertices
 * and deletes the terrain triangles that lie wholly over the hole. It then moves raised vertices
 * inside the hole's footprint to the horizontally nearest corner of the hole mesh. XPlanePos holds
 * the hole mesh's world-space triangle corners and must be filled before GetClosest runs, so
 * Activate calls ConstructMeshList, then GetAllVerticesX, and only then edits the meshes. The
 * Activated flag is persisted, so a loaded game with an activated hole runs the cut again after a
 * delay.
 */
using DG.Tweening;
using EasyButtons;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Color = UnityEngine.Color;
using Random = UnityEngine.Random;
using Vector3 = UnityEngine.Vector3;

public class HoleController : DataMonoBehavior
{
    public LayerMask TerrainMask;
    public LayerMask HoleMask;
    public MeshFilter holeFilter;
    public List<MeshFilter> meshes;
    private List<Vector3> XPlanePos = new List<Vector3>();
    public CustomBool Activated;

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);

        SistemicManager.Access.ListHoles.Add(this);
        // A loaded game with the hole already activated runs the cut again. New games and inactive
        // holes only refresh pathfinding.
        if (newGame == false && Activated.Value == true)
        {
            this.InstructionWithDelay(30, () => { Activate(); });
        }
        else
        {
            this.InstructionWithDelay(30, () => { RefreshPathFinding(); });
        }

    }

    public void GetAllVerticesX()
    {
        // The list is cleared so that repeated activations do not pile up corners.
        XPlanePos.Clear();
        Mesh GetMesh = holeFilter.mesh;
        Vector3[] Allvertices = GetMesh.vertices;
        var tris = new List<int>(GetMesh.triangles);
        // Each triangle adds its three corners, so a vertex shared by several triangles appears
        // once per triangle.
        for (int i = tris.Count / 3 - 1; i >= 0; i--)
        {
            XPlanePos.Add(holeFilter.transform.TransformPoint(Allvertices[tris[i * 3 + 0]]));
            XPlanePos.Add(holeFilter.transform.TransformPoint(Allvertices[tris[i * 3 + 1]]));
            XPlanePos.Add(holeFilter.transform.TransformPoint(Allvertices[tris[i * 3 + 2]]));
        }
    }
    /// <summary>
    /// Returns the element closest to start in the XZ plane only, ignoring height. Because the
    /// comparison is strict, a tie goes to the later element. Aggregate without a seed throws on an
    /// empty list, so vertex must hold at least one point.
    /// </summary>
    public Vector3 GetClosest(Vector3 start, List<Vector3> vertex)
    {
        Vector3 closest = vertex.Aggregate((e1, e2) =>
        {
            var a = new Vector2((e1 - start).x, (e1 - start).z);
            var b = new Vector2((e2 - start).x, (e2 - start).z);
            if (a.magnitude < b.magnitude)
                return e1;
            else
                return e2;
        });

        return closest;
    }

    [Button]
    public void Activate()
    {
        holeFilter.GetComponent<MeshRenderer>().enabled = true;
        ConstructMeshList();
        GetAllVerticesX();
        foreach (MeshFilter item in meshes)
        {
            Mesh mesh = item.mesh;
            List<Vector3> vertices = mesh.vertices.ToList();

            List<int> triangles = new List<int>(mesh.triangles);
            // World-space bounds of the hole collider. The tests below replace y with the bounds'
            // centre y, so only the x/z footprint counts.
            Bounds _b = holeFilter.GetComponent<Collider>().bounds;

            for (int i = 0; i < triangles.Count / 3; i++)
            {
                Vector3 vertexAPos = item.transform.TransformPoint(vertices[triangles[i * 3 + 0]]);
                Vector3 vertexBPos = item.transform.TransformPoint(vertices[triangles[i * 3 + 1]]);
                Vector3 vertexCPos = item.transform.TransformPoint(vertices[triangles[i * 3 + 2]]);
                bool a, b, c;

                // A corner counts as over the hole when its x/z position lies inside the footprint
                // and a downward ray from it hits something on HoleMask.
                a = _b.Contains(new Vector3(vertexAPos.x, _b.center.y, vertexAPos.z)) && Physics.Raycast(vertexAPos, Vector3.down, out var ha, Mathf.Infinity, HoleMask);
                b = _b.Contains(new Vector3(vertexBPos.x, _b.center.y, vertexBPos.z)) && Physics.Raycast(vertexBPos, Vector3.down, out var hb, Mathf.Infinity, HoleMask);
                c = _b.Contains(new Vector3(vertexCPos.x, _b.center.y, vertexCPos.z)) && Physics.Raycast(vertexCPos, Vector3.down, out var hc, Mathf.Infinity, HoleMask);

                // The triangle is dropped only when all three corners are over the hole.
                // RemoveRange shifts the next triangle into the same slot, so i goes back one to
                // test that slot again.
                if (a && b && c)
                {
                        triangles.RemoveRange(i * 3, 3);
                        i--;
                }


            }

            // The second pass works on the surviving edge triangles. Corners over the hole that
            // sit more than 1 unit above the bounds' centre are pulled to the nearest hole-mesh
            // corner.
            for (int i = 0; i < triangles.Count / 3; i++)
            {
                Vector3 vertexAPos = item.transform.TransformPoint(vertices[triangles[i * 3 + 0]]);
                Vector3 vertexBPos = item.transform.TransformPoint(vertices[triangles[i * 3 + 1]]);
                Vector3 vertexCPos = item.transform.TransformPoint(vertices[triangles[i * 3 + 2]]);
                bool a, b, c;

                a = vertexAPos.y > _b.center.y + 1 && _b.Contains(new Vector3(vertexAPos.x, _b.center.y, vertexAPos.z)) && Physics.Raycast(vertexAPos, Vector3.down, out var ha, Mathf.Infinity, HoleMask);
                b = vertexBPos.y > _b.center.y + 1 && _b.Contains(new Vector3(vertexBPos.x, _b.center.y, vertexBPos.z)) && Physics.Raycast(vertexBPos, Vector3.down, out var hb, Mathf.Infinity, HoleMask);
                c = vertexCPos.y > _b.center.y + 1 && _b.Contains(new Vector3(vertexCPos.x, _b.center.y, vertexCPos.z)) && Physics.Raycast(vertexCPos, Vector3.down, out var hb1, Mathf.Infinity, HoleMask);

                if (a)
                {
                    // The edit goes into the shared vertex list, so every triangle that uses this
                    // vertex sees the new position. The point is converted back to the terrain
                    // object's local space.
                    vertices[triangles[i * 3 + 0]] = item.transform.InverseTransformPoint(GetClosest(vertexAPos, XPlanePos));
                }

                if (b)
                {
                    vertices[triangles[i * 3 + 1]] = item.transform.InverseTransformPoint(GetClosest(vertexBPos, XPlanePos));
                }

                if (c)
                {
                    vertices[triangles[i * 3 + 2]] = item.transform.InverseTransformPoint(GetClosest(vertexCPos, XPlanePos));
                }
            }

            // The vertex count stays the same, so the shorter triangle list still indexes valid
            // vertices. The vertices of removed triangles simply go unused.
            mesh.vertices = vertices.ToArray();
            mesh.triangles = triangles.ToArray();

            mesh.RecalculateBounds();
            mesh.RecalculateNormals();
            mesh.RecalculateTangents();
            mesh.RecalculateUVDistributionMetrics();
            // Passing false keeps the CPU copy readable, so the mesh can still be read and edited
            // later.
            mesh.UploadMeshData(false);

            item.mesh = mesh;
            item.mesh.UploadMeshData(false);

            // The collider gets the edited mesh so that physics matches the cut.
            if (item.GetComponent<MeshCollider>() != null)
            {
                item.GetComponent<MeshCollider>().sharedMesh = mesh;
            }
        }
        // This is saved so that loading the game runs the cut again.
        Activated.Value = true;
        transform.GetChild(0).gameObject.SetActive(true);
        transform.GetChild(1).gameObject.SetActive(true);
        holeFilter.GetComponent<MeshRenderer>().enabled = false;
        holeFilter.GetComponent<Collider>().enabled = false;
        // Pathfinding is rebuilt within a radius of 200 around the hole to account for the changed
        // terrain.
        PathfindingManager.Access.RefreshTerrain(transform.position, 200);
    }

    [Button]
    public void ConstructMeshList()
    {
        Vector3[] HoleVertices = holeFilter.sharedMesh.vertices;
        meshes.Clear();
        for (int k = 0; k < HoleVertices.Count(); k++)
        {
            // Each ray starts 150 units above a hole vertex and runs 500 units down, so it finds
            // terrain down to 350 units below the vertex. RaycastAll returns every hit, not only
            // the first.
            RaycastHit[] hits = Physics.RaycastAll(transform.TransformPoint(HoleVertices[k]) + new Vector3(0, 150, 0), Vector3.down, 500, TerrainMask);

            foreach (var hit in hits)
            {
                MeshFilter mf = hit.collider.GetComponent<MeshFilter>();
                // Skips this object's own MeshFilter and any mesh already gathered, so each
                // terrain object is edited once.
                if (mf != null && mf != GetComponent<MeshFilter>() && !meshes.Contains(mf))
                {
                    meshes.Add(mf);
                    mf.gameObject.isStatic = false;
                }
            }
        }
    }
    [Button]
    public void RefreshPathFinding()
    {
        PathfindingManager.Access.RefreshTerrain(transform.position, 200);
    }
    [Button]
    void ClampActivateCameraCollider()
    {
        // Lowers the first child's collider to the lowest ground found by four probes. Each probe
        // starts 50 units up at ± the collider's full bounds size in x and z and runs 150 units
        // down. For example, hits at 12, 9 and 15 plus one miss give y = 9. If every probe misses,
        // y becomes position.y + 500.
        Collider c = transform.GetChild(0).GetComponent<Collider>();
        float target = transform.position.y + 500;
        if (Physics.Raycast(transform.position + new Vector3(c.bounds.size.x, 50, c.bounds.size.z), Vector3.down, out var hit, 150))
        {
            target = Mathf.Min(target, hit.point.y);
        }

        if (Physics.Raycast(transform.position + new Vector3(c.bounds.size.x, 50, -c.bounds.size.z), Vector3.down, out var hit2, 150))
        {
            target = Mathf.Min(target, hit2.point.y);
        }
        if (Physics.Raycast(transform.position + new Vector3(-c.bounds.size.x, 50, c.bounds.size.z), Vector3.down, out var hit3, 150))
        {
            target = Mathf.Min(target, hit3.point.y);
        }
        if (Physics.Raycast(transform.position + new Vector3(-c.bounds.size.x, 50, -c.bounds.size.z), Vector3.down, out var hit4, 150))
        {
            target = Mathf.Min(target, hit4.point.y);
        }

        // Only the y coordinate comes from the probes; x and z are kept.
        c.transform.position = new Vector3(c.transform.position.x, target, c.transform.position.z);
        c.enabled = true;
    }

    [Button]
    public void RemoveAllStatic()
    {
        // The list is rebuilt first, so the static flags cleared match the current hole footprint.
        ConstructMeshList();
        foreach (MeshFilter item in meshes)
        {
            item.gameObject.isStatic = false;
        }
    }
}
