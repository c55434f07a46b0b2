/*
 * Lets the player place and then perform a climb. Initialize starts FirstPoint, which picks a
 * start on the navmesh near the character and, on a left click, chains into SecondPoint.
 * SecondPoint previews a path that ComputePath crawls over ClimbMask surfaces toward the mouse. On
 * a valid click it either walks the character, when the navmesh links both ends, or may trim Path,
 * sets Monte and calls SetStateByIndex with 19. Climbing starts when the action from
 * ClimbingAction is entered; it steers the character along the shared Path with its agent off, may
 * make it fall with injuries on off-navmesh stretches, and clears _climbCoroutine on either exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using MimeRia;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.AI;

public class ClimbCharControllerV2 : MonoBehaviour
{
    public LayerMask ClimbMask;

    /// <summary>
    /// Written by SecondPoint and read by Climbing; ComputePath puts the start first and the end
    /// last, so it holds at least two points.
    /// </summary>
    public List<(Vector3 position, Vector3 normal, bool isOnNavMesh)> Path;

    /// <summary>
    /// Per-second rates for the smoothing below; Lerp and Slerp clamp t at 1, so a rate times
    /// deltaTime of 1 or more snaps in one frame.
    /// </summary>
    public float LerpSpeedRotation, LerpSpeedPosition;

    public float NewtonFall;

    ControllerChar _refCharacter = null;

    bool _climbCoroutine = false;

    /// <summary>
    /// True when the end is higher than the start; picks the up or down animation and the segment
    /// order in Climbing.
    /// </summary>
    public CustomBool Monte;

    void Start()
    {
        _refCharacter = GetComponent<ControllerChar>();
    }

    public void Initialize()
    {
        StartCoroutine(FirstPoint());
    }

    public Vector3 FirstPointClimbing()
    {
        // Returns the point before the first off-navmesh one, clamped to index 0, and First throws
        // when every point is on the navmesh. Flags true, true, false give index 2 - 1 = 1.
        return Path[Mathf.Max(0, Path.IndexOf(Path.First(p => !p.isOnNavMesh)) - 1)].position;
    }


    public IEnumerator FirstPoint()
    {
        (Vector3 position, bool isOnNavMesh) climbStart = default;
        DisplayInfobulle("CLIMB_PLACE_FIRST", () => climbStart.isOnNavMesh ? Color.green : Color.red);


        while (!Singleton<InputManager>.Access.InputControls.Game.Leftclick.triggered &&
                !Singleton<InputManager>.Access.InputControls.Game.Rightclick.triggered)
        {
            // Measures from the last queued action's destination when states exist and
            // ProgramationOverlay is set, else from the current position.
            Vector3 lastPos = _refCharacter.States.Count() > 0 && Singleton<InputManager>.Access.ProgramationOverlay.Value ? _refCharacter.States.Last().Actions.First().Destination : transform.position;
            (Vector3 position, bool isOnNavMesh) mousePosition = SampleMousePosition();
            // A start is valid only on the navmesh, passing CheckPathValid and under 10 units from
            // lastPos.
            climbStart = (mousePosition.position, mousePosition.isOnNavMesh && _refCharacter.AnimController.CheckPathValid(mousePosition.position) && Vector3.Distance(lastPos, mousePosition.position) < 10);
            Singleton<DrawingPathManager>.Access.RefreshParabola(new() { lastPos, climbStart.position }, climbStart.isOnNavMesh ? Color.green : Color.red);
            yield return null;
        }
        DrawingPathManager.RemovePath();
        Singleton<InfoBulleV2>.Access.ToggleBubble(false);
        // Only a left click on a valid point goes on; anything else ends placement.
        if (climbStart.isOnNavMesh)
            if (Singleton<InputManager>.Access.InputControls.Game.Leftclick.triggered)
                StartCoroutine(SecondPoint(climbStart.position));
    }

    public IEnumerator SecondPoint(Vector3 start)
    {
        // Skips the frame of the click that ended FirstPoint, whose triggered flag would otherwise
        // end this loop at once.
        yield return null;
        (Vector3 position, bool isOnNavMesh) mousePosition = SampleMousePosition();
        DisplayInfobulle("CLIMB_PLACE_LAST", () => Path is not null ? Color.green : Color.red);
        while (!Singleton<InputManager>.Access.InputControls.Game.Leftclick.triggered &&
                !Singleton<InputManager>.Access.InputControls.Game.Rightclick.triggered)
        {
            mousePosition = SampleMousePosition();
            Path = ComputePath(start, mousePosition.position);
            Singleton<DrawingPathManager>.Access.RefreshParabola(Path.Select(p => p.position).ToList(), mousePosition.isOnNavMesh ? Color.green : Color.red);
            yield return null;
        }
        Singleton<InfoBulleV2>.Access.ToggleBubble(false);
        DrawingPathManager.RemovePath();
        // A right click or an end off the navmesh cancels, as the first point does.
        if (Singleton<InputManager>.Access.InputControls.Game.Rightclick.triggered || !mousePosition.isOnNavMesh)
            yield break;

        NavMeshPath tmpPath = new();

        // With every point on the navmesh and a navmesh path between the ends, the character just
        // walks there and no climb starts.
        if (!Path.Exists(p => !p.isOnNavMesh) && NavMesh.CalculatePath(Path.First().position, Path.Last().position, -1, tmpPath))
        {
            _refCharacter.SetMoveTo(_refCharacter, Path.Last().position, true);
            yield break;
        }

        if (Path.Exists(p => !p.isOnNavMesh))
        {
            // Index 0 is on the navmesh, so i is at least 0; if the navmesh reaches Path[i], the i
            // points before it are dropped and the climb starts there.
            int i = Path.IndexOf(Path.First(p => !p.isOnNavMesh)) - 1;
            if (NavMesh.CalculatePath(Path.First().position, Path[i].position, -1, tmpPath))
            {
                Path.RemoveRange(0, i);
            }
        }

        Monte.Value = (Path.Last().position.y - Path[0].position.y > 0);
        _refCharacter.SetStateByIndex(_refCharacter, 19).Invoke();
    }

    public CharAction ClimbingAction()
    {
        // The predicate reads _climbCoroutine, which Climbing sets at its start and clears at both
        // exits.
        return _refCharacter.CoroutineAction(_refCharacter, () => _climbCoroutine, ACTION.NONE).Do(e => e.EnterTrigger += () => StartCoroutine(Climbing()));
    }
    IEnumerator Climbing()
    {
        _climbCoroutine = true;
        // Off during the climb so the agent does not override the direct transform writes; both
        // exits re-enable it.
        _refCharacter.CharAgent.enabled = false;
        _refCharacter.AnimController.CrossFadeOnAnimation(Monte.Value ? "climbing_up" : "climbing_down", 2.0f);
        yield return null;
        while (Vector3.Distance(_refCharacter.transform.position, Path.Last().position) > 1)
        {
            var closest = Path.Aggregate(((p1, p2) => Vector3.Distance(_refCharacter.transform.position, p1.position) < Vector3.Distance(_refCharacter.transform.position, p2.position) ? p1 : p2));
            // Capped at Count - 2 so a target point follows; with 5 points and the nearest at
            // index 4, closestIndex is 3 and targetIndex 4.
            var closestIndex = Mathf.Min(Path.Count() - 2, Path.IndexOf(closest));
            var targetIndex = Mathf.Min(Path.Count() - 1, closestIndex + 1);

            DebugPath(closestIndex, targetIndex);

            var ScriptableData = Singleton<EquilibrageManager>.Access.GetValues<float>(BalancingKey.ACTION_CHARACTER_CLIMB_SKILL_IMPACT.ToString(), '~');
            // Rolled only during a climbing animation with the nearest point off the navmesh. With
            // the three '~'-separated balancing values a, b, c, the percent chance per frame is (a
            // + b - athleticism) * deltaTime / c; a = 1, b = 5, athleticism 2, c = 1 at deltaTime
            // 0.02 give 0.08%.
            if ((_refCharacter.AnimController.CheckAnimatorState("climbing_up") || _refCharacter.AnimController.CheckAnimatorState("climbing_down")) && !Path[closestIndex].isOnNavMesh && UnityEngine.Random.Range(0f, 100f) < ((ScriptableData[0] + (ScriptableData[1] - _refCharacter.GetCharacterSkill(SKILL.ATHLETICISM))) * Time.deltaTime) / ScriptableData[2])
            {
                Rigidbody body = GetComponentsInChildren<Transform>().ToList().Find(k => k.gameObject.name.Contains("Hips")).GetComponent<Rigidbody>();
                Vector3 diff = Path[closestIndex].position - Path[targetIndex].position;
                // diff is flipped so its y is never positive, adding a downward part to the push
                // off the surface.
                Vector3 force = Path[closestIndex].normal + (diff.y > 0 ? -diff : diff);
                GetComponentsInChildren<Rigidbody>().Where(r => r.gameObject != gameObject).ForEach(r => r.AddForce(force * NewtonFall));

                while (body.velocity.magnitude > 0.05f)
                    yield return null;

                _refCharacter.GetComponent<CharacterViewer>().DisableRagdoll();

                // Lands on the navmesh within 15 units of the hips, or at the hips when none is
                // found.
                _refCharacter.transform.position = NavMesh.SamplePosition(body.position, out var hit, 15.0f, NavMesh.AllAreas) ? hit.position : body.position;
                yield return new WaitForFixedUpdate();
                (float proba, float val) firstMalus = EquilibrageManager.TwoValues<float, float>(BalancingKey.ACTION_CHARACTER_CLIMB_PROBA_MALUS_1).ToValueTuple();
                (float proba, float val) secondMalus = EquilibrageManager.TwoValues<float, float>(BalancingKey.ACTION_CHARACTER_CLIMB_PROBA_MALUS_2).ToValueTuple();
                // Each chance is proba * (val - athleticism) percent; fracture is checked first
                // and wins when both rolls succeed.
                bool sprainBuff = UnityEngine.Random.Range(0f, 100f) < firstMalus.proba * (firstMalus.val - _refCharacter.GetCharacterSkill(SKILL.ATHLETICISM));

                if (UnityEngine.Random.Range(0f, 100f) < secondMalus.proba * (secondMalus.val - _refCharacter.GetCharacterSkill(SKILL.ATHLETICISM)))
                    _refCharacter.AddNewBuff(BUFFNAME.FRACTURE, _refCharacter, false, false);
                else if (sprainBuff)
                    _refCharacter.AddNewBuff(BUFFNAME.SPRAIN, _refCharacter, false, false);

                _climbCoroutine = false;
                _refCharacter.CharAgent.enabled = true;
                _refCharacter.ForceExitAllActions();
                _refCharacter.AnimController.CrossFadeOnAnimation("climbing_fall_get_up", 0);
                // Layer 0 drops to 0 weight and tweens back to 1 over 2 s while getting up; the
                // coroutine ends once Idle is reached.
                _refCharacter.AnimatorRef.SetLayerWeight(0, 0);

                DOTween.To(() => _refCharacter.AnimatorRef.GetLayerWeight(0), s => _refCharacter.AnimatorRef.SetLayerWeight(0, s), 1.0f, 2.0f);
                while (!_refCharacter.AnimController.CheckAnimatorState("Idle"))
                    yield return null;
                yield break;
            }
            else
            {
                // Going up runs from closest to target, going down the reverse; facing against the
                // target normal turns the character toward the surface.
                AlignCharacterToCurve(Path[Monte.Value ? closestIndex : targetIndex].position, Path[Monte.Value ? targetIndex : closestIndex].position, -Path[targetIndex].normal);
                yield return null;
            }
        }

        _refCharacter.AnimController.CrossFadeOnAnimation("Idle", 2.0f);
        while (!_refCharacter.AnimController.CheckAnimatorState("Idle"))
        {
            // With no navmesh within 0.4 units, the last path point is used as the target.
            Vector3 endTarget = NavMesh.SamplePosition(Path.Last().position, out var hit, 0.4f, NavMesh.AllAreas) ? hit.position : Path.Last().position;

            _refCharacter.transform.rotation = Quaternion.Slerp(_refCharacter.transform.rotation, Quaternion.LookRotation(Vector3.Cross(Vector3.up, Path.Last().position - Path[Path.Count - 2].position), Vector3.up), 1.5f * LerpSpeedRotation * Time.deltaTime);
            _refCharacter.transform.position = Vector3.Lerp(_refCharacter.transform.position, endTarget, LerpSpeedPosition * Time.deltaTime);
            yield return null;
        }
        _climbCoroutine = false;
        _refCharacter.CharAgent.enabled = true;
    }

    private void AlignCharacterToCurve(Vector3 point1, Vector3 point2, Vector3 forward, float factor = 1)
    {
        // The up axis follows point1 to point2 and forward the given direction; factor scales only
        // the rotation rate.
        _refCharacter.transform.rotation = Quaternion.Slerp(_refCharacter.transform.rotation, Quaternion.LookRotation(forward, point2 - point1), LerpSpeedRotation * Time.deltaTime * factor);
        // Eases toward the position's projection on the line through both points.
        Vector3 projectedPoint = Vector3.Project(_refCharacter.transform.position - point1, point2 - point1) + point1;
        _refCharacter.transform.position = Vector3.Lerp(_refCharacter.transform.position, projectedPoint, LerpSpeedPosition * Time.deltaTime);
    }

    public void DebugPath(int closest, int target)
    {
        DebugDrawer.DrawSphere(transform.parent, Path[closest].position, Color.red, 0.2f, 1);
        DebugDrawer.DrawSphere(transform.parent, Path[target].position, Color.yellow, 0.2f, 1);

        DebugDrawer.DrawLine(transform.parent, Path[closest].position, Path[closest].position + Path[closest].normal, Color.red, 1, 0.05f);
        DebugDrawer.DrawLine(transform.parent, Path[target].position, Path[target].position + Path[target].normal, Color.yellow, 1, 0.05f);

        Vector3 projectedPoint = Vector3.Project(_refCharacter.transform.position - Path[closest].position, Path[target].position - Path[closest].position) + Path[closest].position;
        DebugDrawer.DrawSphere(transform.parent, projectedPoint, Color.black, 0.3f, 1);
    }

    private void DisplayInfobulle(string key, Func<Color> color)
    {
        var infoBulle = Singleton<InfoBulleV2>.Access;
        {
            infoBulle.ClearInfobulle();
            infoBulle.referenceObject = transform;
            infoBulle.AddNewLine(Color.white, false, false, true, true, false);
            // The color lambdas capture climbStart and Path, so any later call sees their current
            // values.
            infoBulle.AddCstShortText(() => LocalizationManager.SmartTranslate("Action", key, this),
                InfoBulleV2.FontType.TitiliumRegular,
                color,
                true,
                true,
                false,
                false,
                false, 22);
            infoBulle.ToggleBubble(true);
        };
    }

    (Vector3 position, bool isOnNavMesh) SampleMousePosition()
    {
        // On a miss res stays default, so the origin is returned with false; a hit also needs
        // navmesh within 0.4 units.
        bool isOnNavMesh = Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit res, 500, ClimbMask) && NavMesh.SamplePosition(res.point, out var navHit, 0.4f, NavMesh.AllAreas);
        return (res.point, isOnNavMesh);
    }

    List<(Vector3 position, Vector3 normal, bool isOnNavMesh)> ComputePath(Vector3 start, Vector3 end)
    {
        float gap = 0.5f;
        List<(Vector3 position, Vector3 normal, bool isOnNavMesh)> path = new() { (start, Vector3.up, true) };
        Vector3 currentPos = start + Vector3.up * gap;
        Vector3 currentDir = end - start;
        // Vertical plane through start and end: CurrentNormal is horizontal and perpendicular to
        // end - start.
        Plane plane = new Plane(CurrentNormal(), start);

        Vector3 CurrentNormal() => Vector3.Cross(Vector3.up, end - start).normalized;
        {
            int i = 0;
            // Each step sphere casts 1 unit along currentDir; a miss turns it 10 degrees in the
            // plane until the surface is met again.
            for (int j = 0; j < 3000; j++)
            {
                if (Physics.SphereCast(currentPos, 0.05f, currentDir, out var hit, 1f, ClimbMask))
                {
                    Vector3 oldPoint = currentPos;
                    // Points sit 0.5 units off the surface, flattened into the plane, and rise 0.3
                    // units if they moved under 0.3.
                    currentPos = hit.point + hit.normal * gap;
                    currentPos = plane.ClosestPointOnPlane(currentPos);
                    if (Vector3.Distance(currentPos, oldPoint) < 0.3)
                        currentPos += Vector3.up * 0.3f;
                    currentDir = Vector3.ProjectOnPlane(hit.normal, CurrentNormal());
                    bool isOnNavMesh = NavMesh.SamplePosition(currentPos, out var navHit, 0.5f, NavMesh.AllAreas);
                    path.Add((currentPos, hit.normal, isOnNavMesh));
                    i++;

                    // The walk also stops after 91 hit points or 3000 casts; the end is then
                    // appended, flagged on the navmesh without a check.
                    if (Vector3.Distance(end, currentPos) < 2)
                        break;
                }
                else
                    currentDir = Quaternion.AngleAxis(10, CurrentNormal()) * currentDir;
                if (i > 90)
                    break;
            }
        }

        path.Add((end, Vector3.up, true));
        return path;
    }
}
