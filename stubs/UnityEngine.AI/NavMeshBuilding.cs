// Stand-in for Unity's NavMesh building types in UnityEngine.AI: NavMeshData, NavMeshBuildSettings,
// NavMeshBuildSource, NavMeshBuilder and NavMeshObstacle. The stand-in NavMesh treats every point
// as walkable, so a build has nothing to compute: it completes at once.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public sealed class NavMeshData : Object
    {
    }

    public struct NavMeshBuildSettings
    {
        public bool preserveTilesOutsideBounds { get; set; }
    }

    public struct NavMeshBuildSource
    {
        public Component component { get; set; }
    }

    public static class NavMeshBuilder
    {
        public static AsyncOperation UpdateNavMeshDataAsync(NavMeshData data, NavMeshBuildSettings buildSettings, List<NavMeshBuildSource> sources, Bounds localBounds)
        {
            return AsyncOperation.Done();
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public Vector3 size { get; set; } = Vector3.one;
    }
}
