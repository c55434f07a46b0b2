/*
 * Owns three NavMesh surfaces, for terrain, station interior and roof, and rebuilds them at
 * initialization and on demand. Full rebuilds call UpdateNavMesh directly. Local terrain rebuilds
 * are queued as actions in BufferRefreshTerrain and drained one per tick by BufferRes, so a burst
 * of requests is spread over time. Station and roof rebuilds briefly force
 * CameraData.DisplayInside to true or false and then restore it. The station rebuild also switches
 * engine highlights off until its update completes.
 */
using EasyButtons;
using System;
using System.Collections;
using System.Collections.Generic;
using MimeRia.Camera;
using MimeRia.Character;
using MimeRia.Engine;
using UnityEngine.AI;
using UnityEngine;

public class PathfindingManager : Singleton<PathfindingManager>
{
    #region Local references

    [SerializeField] private NavMeshSurface SurfaceTerrain;
    [SerializeField] private NavMeshSurface SurfaceStation;
    [SerializeField] private NavMeshSurface SurfaceToit;

    #endregion

    #region Fields

    public List<HighLightInteractable> HighlightedEngine = new List<HighLightInteractable>();

    public List<Action> BufferRefreshTerrain = new List<Action>();

    NavMeshBuildSettings SurfaceTerrainSettings;

    #endregion

    #region Basics methods

    [Button]
    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);

        // NavMeshBuildSettings is a struct, so this is a copy that local updates change without
        // touching the surface's own settings.
        SurfaceTerrainSettings = SurfaceTerrain.GetBuildSettings();

        RefreshBothRoofAndInside();

        // A loaded game rebuilds the station again after 1 and 3 seconds on top of the immediate
        // rebuild; the terrain gets one full rebuild after 1 second in every case.
        if (!newGame) this.InstructionWithDelay(1f, () => { RefreshStation(); });
        if (!newGame) this.InstructionWithDelay(3f, () => { RefreshStation(); });
        this.InstructionWithDelay(1f, () => { RefreshTerrain(); });

        // Two timers drain the same queue. One repeats every 0.5 s after 3 s; the other uses
        // min(0.5, 3 / queued count), e.g. 0.25 s with 12 entries. On an empty queue, 3f / 0 is
        // float infinity, so the interval is 0.5 s.
        InvokeRepeating("BufferRes", 3f, .5f);
        this.InstructionWithDelayRepeating(() => MathF.Min(0.5f, 3f / BufferRefreshTerrain.Count), () => { BufferRes(); });
    }


    /// <summary>
    /// Runs the oldest queued refresh and removes it; an empty queue does nothing.
    /// </summary>
    public void BufferRes()
    {
        if (BufferRefreshTerrain.Count > 0)
        {
            BufferRefreshTerrain[0].Invoke();
            BufferRefreshTerrain.RemoveAt(0);
        }
    }

    #endregion


    #region Main Methods

    [Button]
    public void RefreshStation()
    {

        bool oldBool = CameraData.Access.DisplayInside.Value;
        CameraData.Access.DisplayInside.Value = true;


        // Entries whose highlight or game object has been destroyed are purged before iterating,
        // here and again in the completion callback.
        HighlightedEngine.RemoveAll(s => s == null);
        HighlightedEngine.RemoveAll(s => s.gameObject == null);
        foreach (var highlight in HighlightedEngine)
        {
            highlight.ActiveHightLight(false, true);
        }

        // Highlights come back only when the asynchronous update reports completion.
        SurfaceStation.UpdateNavMesh(SurfaceStation.navMeshData).completed += (a) =>
        {
            HighlightedEngine.RemoveAll(s => s == null);
            HighlightedEngine.RemoveAll(s => s.gameObject == null);
            foreach (var highlight in HighlightedEngine)
            {
                highlight.ActiveHightLight(true, true);
            }
        };

        // The previous flag is put back in the same call, right after the update has been started.
        CameraData.Access.DisplayInside.Value = oldBool;

    }

    [Button]
    public void RefreshRoof()
    {
        bool oldBool = CameraData.Access.DisplayInside.Value;
        CameraData.Access.DisplayInside.Value = false;

        SurfaceToit.UpdateNavMesh(SurfaceToit.navMeshData);

        CameraData.Access.DisplayInside.Value = oldBool;
    }

    [Button]
    public void RefreshBothRoofAndInside()
    {
        RefreshRoof();
        RefreshStation();
    }

    [Button]
    public void RefreshTerrain()
    {
        SurfaceTerrain.UpdateNavMesh(SurfaceTerrain.navMeshData);
    }

    [Button]
    public void RefreshTerrain(Vector3 center, float range)
    {
        // Only queues the work; the coroutine starts when BufferRes reaches this entry.
        BufferRefreshTerrain.Add(() =>
        {
            StartCoroutine(UpdateNavMeshAsyncCoroutine(center, range));
        });
    }
    
    /// <summary>
    /// Coroutine which calls NavMeshBuilder.UpdateNavMeshDataAsync
    /// </summary>
    /// <param name="center">Center of the area to update</param>
    /// <param name="range">Size of the area to update</param>
    public IEnumerator UpdateNavMeshAsyncCoroutine(Vector3 center, float range)
    {
        
        // Tiles outside the update bounds are kept, so only the given area is rebuilt.
        SurfaceTerrainSettings.preserveTilesOutsideBounds = true;
        // range is the full edge of the box, so a range of 60 covers 30 units on each side of
        // center.
        AsyncOperation op = NavMeshBuilder.UpdateNavMeshDataAsync(
            SurfaceTerrain.navMeshData, SurfaceTerrainSettings, SurfaceTerrain.CollectSources(),
            new Bounds(center, new Vector3(range, range, range)));

        // Yields one frame at a time until the asynchronous build reports done.
        do
        {
            yield return null;
        } while (!op.isDone);
    }

    #endregion

    #region Event methods

    #endregion
}
