// Stand-in for the NavMesh components' NavMeshSurface (in UnityEngine.AI, where the game's using
// line finds it): the component that bakes a NavMesh from the colliders under it. The stand-in
// NavMesh treats every point as walkable, so an update keeps the same data and completes at once.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public class NavMeshSurface : MonoBehaviour
    {
        public NavMeshData navMeshData { get; set; }

        public List<NavMeshBuildSource> CollectSources()
        {
            List<NavMeshBuildSource> sources = new List<NavMeshBuildSource>();
            foreach (Collider collider in GetComponentsInChildren<Collider>())
            {
                sources.Add(new NavMeshBuildSource { component = collider });
            }
            return sources;
        }

        public NavMeshBuildSettings GetBuildSettings()
        {
            return new NavMeshBuildSettings();
        }

        public AsyncOperation UpdateNavMesh(NavMeshData data)
        {
            return NavMeshBuilder.UpdateNavMeshDataAsync(data, GetBuildSettings(), CollectSources(), new Bounds(transform.position, Vector3.zero));
        }
    }
}
