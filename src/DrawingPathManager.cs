/*
 * Draws each living character's queued movement while the programming overlay is on. Each
 * character gets one VFX path, fed a position texture built from the agent's current path plus
 * navmesh routes between successive state destinations. A waypoint marker is also spawned at each
 * state destination. Overlay changes drive building and teardown, and Update refreshes every path
 * each frame. Markers call back into CancelState and OpenActionMenu, which find the owning
 * PathData by searching the PointControl lists. A separate effect, CustomVFX, is created on demand
 * and draws any point list given to RefreshParabola.
 */
using EasyButtons;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.VFX;

public class DrawingPathManager : Singleton<DrawingPathManager>
{
    #region Variable

    public GameObject PathPrefab;
    public GameObject PointPassagePrefab;

    [SerializeField]
    public List<PathData> _pathData;

    public Vector3 Offset;
    /// <summary>
    /// This standalone path effect is independent of _pathData; NewPath creates it and RemovePath
    /// destroys it.
    /// </summary>
    VisualEffect CustomVFX;
    #endregion

    #region Life
    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        // The handler is paired with the UnRegisterEvent call in OnDestroy.
        InputManager.Access.ProgramationOverlay.RegisterEvent(ActivePathDrawer);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        InputManager.Access.ProgramationOverlay.UnRegisterEvent(ActivePathDrawer);
    }
    private void Update()
    {
        // Any integer modulo 1 is 0, so the refresh runs every frame.
        if (Time.frameCount % 1 == 0)
            RefreshPathData();
    }
    #endregion
    public void CancelState(PathFindingPointControll point)
    {
        // The marker's index in PointControl is used as the index of the state to remove. This
        // relies on RefreshPathData appending markers in state order.
        PathData pd = _pathData.Find(s => s.PointControl.Contains(point));
        pd.Character.RemoveState(pd.PointControl.IndexOf(point));
    }

    public void OpenActionMenu(PathFindingPointControll point, ControllerChar character)
    {
        PathData pd = _pathData.Find(s => s.PointControl.Contains(point));
        // Both arguments are delegates for the menu to evaluate. One returns the last marker
        // position of the given character's path, and the other is true while the overlay is off.
        UiManager.Access.OpenActionMenu(
            pd.Character,
            () => _pathData.Find(pd => pd.Character == character).PointControl.Last().transform.position,
            () => !InputManager.Access.ProgramationOverlay.Value);
    }

    public Vector3 GetLastPointControlPosition(ControllerChar character)
    {
        if (_pathData.Count > 0)
        {
            PathData pd = _pathData.Find(s => s.Character == character);
            if (pd != null)
                return pd.PointControl.Last().transform.position;
        }
        // Falls back to Vector3.zero when the list is empty or the character has no PathData.
        return Vector3.zero;
    }
    public void ActivePathDrawer(bool value, bool oldValue)
    {
        if (value)
        {
            ActivatePathTracer();
        }
        else
        {
            // Markers are destroyed first, while the PathData entries that list them still exist.
            // KillAllPath then clears those entries.
            KillAllPassagePoint();
            KillAllPath();
        }
    }

    public void ReBuildPathData()
    {
        // Rebuilds only while the overlay is on, so nothing is spawned while it is hidden.
        if (!InputManager.Access.ProgramationOverlay.Value)
            return;
        KillAllPassagePoint();
        KillAllPath();
        ActivatePathTracer();
    }

    private void ActivatePathTracer()
    {
        // Adds one PathData with an empty marker list for each living character. Entries are
        // appended, so callers clear the list beforehand.
        foreach (var char_ in CharacterManager.Access.GetAllCharAlive())
        {
            VisualEffect vfx = Instantiate(PathPrefab, transform).GetComponent<VisualEffect>();
            _pathData.Add(new PathData(vfx, char_, new List<PathFindingPointControll>(), new List<float>()));
        }
        RefreshPathData();
    }

    private void RefreshPathData()
    {
        for (int i = 0; i < _pathData.Count; i++)
        {
            // Starts from the corners of the route the agent is walking now.
            List<Vector3> presentPathContain = new(_pathData[i].Character.AnimController.Agent.path.corners.ToList());

            // Adds the route between the first actions of each consecutive pair of states; j
            // starts at 1 so that j-1 is the previous state.
            for (int j = 1; j < _pathData[i].Character.States.Count; j++)
            {

                var nm = new NavMeshPath();
                NavMesh.CalculatePath(_pathData[i].Character.States[j - 1].Actions[0].Destination, _pathData[i].Character.States[j].Actions[0].Destination, NavMesh.AllAreas, nm);

                // A "GhostPoints" blackboard entry takes the place of the computed route and is
                // appended as-is, cast to List<Vector3>.
                if (_pathData[i].Character.States[j].Actions[0].BlackBox.TryGetValue("GhostPoints", out var blackBoxResult))
                {
                    presentPathContain.AddRange((List<Vector3>)blackBoxResult);
                }
                else
                {
                    // An incomplete route stops the line at this state. The marker loop below
                    // still covers every state.
                    if (nm.status != NavMeshPathStatus.PathComplete)
                        break;
                    List<Vector3> subList = nm.corners.ToList();
                    // The first corner is the segment's start, the previous destination, so
                    // dropping it avoids a repeated point at each join.
                    if (subList.Count > 0)
                        subList.RemoveAt(0);
                    presentPathContain.AddRange(subList);
                }
            }


            // Spawns a marker only where no existing marker lies within 0.1 units, so repeated
            // refreshes don't duplicate them.
            for (int j = 0; j < _pathData[i].Character.States.Count; j++)
            {
                Vector3 nextPoint = _pathData[i].Character.States[j].Actions[0].Destination;

                if (!_pathData[i].PointControl.Exists(s => Vector3.Distance(s.transform.position, nextPoint) < 0.1))
                {
                    // The first marker faces away from the character and later ones face away from
                    // the marker added last.
                    var rotation = Quaternion.LookRotation(nextPoint - (j == 0 ? _pathData[i].Character.transform.position : _pathData[i].PointControl.Last().transform.position), Vector3.up);
                    PathFindingPointControll pf = Instantiate(PointPassagePrefab, nextPoint, rotation, transform).GetComponent<PathFindingPointControll>();
                    _pathData[i].PointControl.Add(pf);
                    pf.RandomAnimation();
                    pf._refControllerChar = _pathData[i].Character;
                }
            }
            if (presentPathContain.Count > 0)
            {
                // Positions are shifted by Offset and reversed, so the texture starts at the final
                // point.
                presentPathContain = presentPathContain.Select(s => s + Offset).Reverse().ToList();

                // Each point becomes one float texel in an N×1 texture, with x, y and z in r, g
                // and b and alpha at 1. Point filtering keeps the values unblended.
                Texture2D tex = new(presentPathContain.Count(), 1, TextureFormat.RGBAFloat, false);
                List<Color> positionColors = new();
                foreach (var pixel in presentPathContain)
                {
                    positionColors.Add(new Color(pixel.x, pixel.y, pixel.z));
                }
                tex.name = gameObject.name + "_PositionMap";
                tex.filterMode = FilterMode.Point;
                tex.wrapMode = TextureWrapMode.Repeat;
                tex.SetPixels(positionColors.ToArray());
                tex.Apply();
                Texture oldTex = _pathData[i].VFX.GetTexture("PositionMap");
                _pathData[i].VFX.SetTexture("PositionMap", tex);
                // Only a texture carrying this manager's name is destroyed. Without this, every
                // refresh would leave the previous texture behind.
                if (oldTex != null && oldTex != tex && oldTex.name == tex.name)
                    Destroy(oldTex);
                // PositionCount tells the effect how many texels are valid.
                _pathData[i].VFX.SetInt("PositionCount", presentPathContain.Count());
            }
        }

    }

    private void KillAllPath()
    {
        // Only the VFX objects are destroyed here; markers are handled by KillAllPassagePoint.
        _pathData.ForEach(s => Destroy(s.VFX.gameObject));
        _pathData.Clear();
    }

    private void KillAllPassagePoint()
    {
        for (int i = 0; i < _pathData.Count; i++)
        {
            for (int j = 0; j < _pathData[i].PointControl.Count; j++)
            {
                Destroy(_pathData[i].PointControl[j].gameObject);
            }
            _pathData[i].PointControl.Clear();
        }
    }

    public static void NewPath()
    {
        // This overwrites the field without destroying any existing instance.
        Access.CustomVFX = Instantiate(Access.PathPrefab, Access.transform).GetComponent<VisualEffect>();
    }

    public static void RemovePath()
    {
        if (Access.CustomVFX != null)
            Destroy(Access.CustomVFX.gameObject);
        Access.CustomVFX = null;
    }

    public void RefreshParabola(List<Vector3> points, Color color)
    {
        // Uses a reference check rather than Unity's overloaded ==. RemovePath nulls the field, so
        // the next call here creates a new effect.
        if (CustomVFX is null)
            NewPath();
        if (points.Count > 0)
        {
            // Uses the same encoding as RefreshPathData, but without Offset or reversal.
            Texture2D tex = new(points.Count(), 1, TextureFormat.RGBAFloat, false);
            List<Color> positionColors = new();
            foreach (var pixel in points)
            {
                positionColors.Add(new Color(pixel.x, pixel.y, pixel.z));
            }
            tex.name = gameObject.name + "_PositionMap";
            tex.filterMode = FilterMode.Point;
            tex.wrapMode = TextureWrapMode.Repeat;
            tex.SetPixels(positionColors.ToArray());
            tex.Apply();
            Texture oldTex = CustomVFX.GetTexture("PositionMap");
            CustomVFX.SetTexture("PositionMap", tex);
            if (oldTex != null && oldTex != tex && oldTex.name == tex.name)
                Destroy(oldTex);
            CustomVFX.SetInt("PositionCount", points.Count());
            CustomVFX.SetFloat("Set size", 0.05f);
            CustomVFX.SetVector4("Multiply color", color * 19.4f * 255f);
        }
    }

    /// <summary>
    /// Holds one character's record: its path effect, the character, its markers in creation order,
    /// and a float list passed in at construction.
    /// </summary>
    [System.Serializable]
    public class PathData
    {
        public VisualEffect VFX;
        public ControllerChar Character;
        public List<PathFindingPointControll> PointControl = new();
        public List<float> AnimationTimePointControl = new();
        public PathData(VisualEffect vfx, ControllerChar character, List<PathFindingPointControll> pointControl, List<float> animationTimePointControl)
        {
            VFX = vfx;
            Character = character;
            PointControl = pointControl;
            AnimationTimePointControl = animationTimePointControl;

        }
    }
}
