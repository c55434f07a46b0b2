/*
 * Runs an interactive climb. Init resets the shared state, reads the start position and starts
 * EachFrame, which polls the mouse every frame. The player first places a start point on a
 * climbable wall, then an end point, and a zigzag of sphere casts turns the pair into a preview
 * chain of hold points. A left click on a valid path switches to CLIMBING, trims the chain in
 * PreCalcs, starts the once-per-second CheckFall roll and stops the polling. TryClimb then drives
 * the character along the holds through animator states, Fall plays a fall or trip and may add
 * injuries, and Exit restores the agent and collider and sends the character to EndPos or to idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Controller for actual climbing once the player starts
/// </summary>
public class ClimbCharController : MonoBehaviour
{
    // ----------------------------------------------------[REFS]

    [Tooltip("Layermask of the climbable walls")]
    public LayerMask mask;
    /// <summary>
    /// Rebuilt by RefreshVFX on every preview frame: InitialPos and StartPos, each raised half a
    /// unit, followed by the hold points.
    /// </summary>
    public List<Vector3> VFXPoints;
    /// <summary>
    /// Reset to red at the start of each EachFrame pass and set to green only when the current
    /// placement is valid; the bubble text reads it through a lambda, so its colour follows without
    /// rebuilding.
    /// </summary>
    private Color VFXColor;
    

    [Header("Base Positions")]
    [Tooltip("The inital position of the pawn when pressing the climb action")]
    public Vector3 InitialPos;
    [Tooltip("The initial positon of the climb")]
    public Vector3 StartPos;
    [Tooltip("The position where the player has clicked")]
    public Vector3 EndPos;
    [Tooltip("position where the player should end up walking")]
    public Vector3 EndWAlkPos;
    public float rayDistance;

    /// <summary>
    /// EachFrame only acts on the two placement states; CLIMBING and FALLING do nothing there, and
    /// STANDBY and CANCELLED both fall into its default branch, which exits.
    /// </summary>
    public enum CLIMB_STATES
    {
        STANDBY,
        PLACING_START_POINT,
        PLACING_END_POINT,
        CLIMBING,
        FALLING,
        CANCELLED
    }

    /// <summary>
    /// Shared by EachFrame, CheckFall, TryClimb, Fall and Exit; CheckFall's loop and Exit's final
    /// branch both depend on its value.
    /// </summary>
    public CLIMB_STATES state;
    public bool _isClimbing;
    /// <summary>
    /// Kept so EachFrame can stop its own coroutine once the climb starts or is cancelled.
    /// </summary>
    public Coroutine TodoEachFrame;
    Rigidbody rigidBody;

    /// <summary>
    /// Loop flag for EachFrame; Init sets it and both the default branch and Exit clear it.
    /// </summary>
    private bool working = true;
    public ControllerChar Character {get; private set; }
    /// <summary>
    /// Athleticism skill plus two; for example, a skill of 3 gives 5.
    /// </summary>
    public int MaxHeight { get; private set; } 
    /// <summary>
    /// Must run before EachFrame, and the component lookups come first because everything after
    /// them reads Character.
    /// </summary>
    public void Init() 
    {
        Character = GetComponent<ControllerChar>();
        rigidBody = GetComponent<Rigidbody>();
        VFXPoints = new List<Vector3>();
        //setup
        rayDistance = 2;
        _isClimbing = false;
        // Clears any holds left from an earlier climb so the first preview does not show them.
        HoldPointsList.Clear();
        working = true;


        MaxHeight = Character.GetCharacterSkill(SKILL.ATHLETICISM) + 2;

        state = CLIMB_STATES.PLACING_START_POINT;
        // Zero is the "not placed yet" value; Exit only walks to EndPos when it is not zero.
        StartPos = EndPos = EndWAlkPos = Vector3.zero;
        DrawingPathManager.NewPath(); 

        // With the programming overlay on, the climb starts from the destination of the first
        // action of the last queued state. This chains the climb after queued moves, and it falls
        // back to the current position when there is no state or that destination is zero.
        if(!Singleton<InputManager>.Access.ProgramationOverlay.Value)
            InitialPos = Character.transform.position;
        else
        {
            InitialPos = Character.States.Count() > 0 ? Character.States.Last().Actions.First().Destination : Vector3.zero;
            InitialPos = InitialPos == Vector3.zero ? Character.transform.position : InitialPos;
        }
        
        // The handle is stored so the coroutine can later stop itself.
        TodoEachFrame = StartCoroutine(EachFrame());
    }

    /// <summary>
    /// The prompt key is picked inside a lambda from the state at display time, so the text changes
    /// from the first to the last placement prompt without rebuilding the bubble.
    /// </summary>
    void DisplayInfobulle()
    {
        InfoBulleV2 Bubble = Singleton<InfoBulleV2>.Access;
        Bubble.ClearInfobulle();
        Bubble.referenceObject = transform;
        Bubble.AddNewLine(Color.white);
        Bubble.AddCstShortText(() => LocalizationManager.SmartTranslate("Action", state == CLIMB_STATES.PLACING_START_POINT ? "CLIMB_PLACE_FIRST" : "CLIMB_PLACE_LAST", this), InfoBulleV2.FontType.GilroyBold, () => VFXColor);
        Bubble.ToggleBubble(true);
    }

    public IEnumerator EachFrame()
    {
        while (working)
        {         
            // Same rule as Init, except that a zero destination here is kept instead of falling
            // back to the transform position.
            InitialPos = Character.States.Count() > 0 && Singleton<InputManager>.Access.ProgramationOverlay.Value? Character.States.Last().Actions.First().Destination : Character.transform.position;
            // Read once per frame so both placement branches react to the same click.
            bool left = Singleton<InputManager>.Access.InputControls.Game.Leftclick.triggered;

            //if right click, cancel everything
            state = Singleton<InputManager>.Access.InputControls.Game.Rightclick.triggered ? CLIMB_STATES.CANCELLED : state;
            // Red by default; each branch only turns it green when its checks pass.
            VFXColor = Color.red;

            // The bubble is rebuilt only after something else has cleared it.
            if(Singleton<InfoBulleV2>.Access.IsInfobulleCleared())
                DisplayInfobulle();
            switch (state)
            {
                case CLIMB_STATES.PLACING_START_POINT:
                    // Ten units is the furthest the start point may be from InitialPos.
                    Tuple<bool, Vector3> tuple = GetStartPoint(InitialPos, 10);

                    //Getting the starting position
                    StartPos = tuple.Item2;

                    if (tuple.Item1)
                        VFXColor = Color.green;

                    // A click is accepted only on a valid sample; clicks on invalid points are
                    // ignored and placement continues.
                    if (tuple.Item1 && left)
                        state = CLIMB_STATES.PLACING_END_POINT;

                    // During start placement the hold list is normally empty, so the preview is
                    // just the segment from InitialPos to StartPos.
                    RefreshVFX(HoldPointsList.Select(a => a.Item2).ToList(), VFXColor);
                    break;

                case CLIMB_STATES.PLACING_END_POINT:
                    // Fifty units is the largest horizontal reach allowed for the end point.
                    Tuple<bool, Vector3> endTuple = PlaceTargetPoint(InitialPos, 50);

                    //getting the target position
                    EndPos = endTuple.Item2;

                    //createing the climbing path
                    Tuple<bool, List<Tuple<bool, Vector3, Vector3>>> pathtuple = PlaceClimbPoints_methode_zigzag(StartPos, EndPos);
                    if(!pathtuple.Item1)
                        pathtuple = PlaceClimbPoints_methode_zigzag(StartPos, EndPos);

                    // The path is stored even when it failed, so the preview shows how far the
                    // casts got.
                    HoldPointsList = pathtuple.Item2;

                    if (endTuple.Item1 && pathtuple.Item1)
                        VFXColor = Color.green;

                    // A click needs both a valid end point and a path that reached it. The state
                    // is set first so CheckFall's loop condition already holds when it starts, and
                    // PreCalcs trims the chain before anything reads it. StopCoroutine on the
                    // running coroutine takes effect at its next yield, so the RefreshVFX below
                    // still runs once.
                    if (endTuple.Item1 && pathtuple.Item1 && left)
                    {
                        state = CLIMB_STATES.CLIMBING;
                        DrawingPathManager.RemovePath();
                        StartCoroutine(CheckFall());
                        PreCalcs();
                        Character.SetStateByIndex(Character, 19, true, false, -1).Invoke();
                        Singleton<InfoBulleV2>.Access.ToggleBubble(false);
                        StopCoroutine(TodoEachFrame);
                    }

                    RefreshVFX(HoldPointsList.Select(a => a.Item2).ToList(), VFXColor);
                    break;

                // Movement during a climb or fall belongs to TryClimb, CheckFall and Fall, so
                // nothing is done here.
                case CLIMB_STATES.CLIMBING:
                    break;

                case CLIMB_STATES.FALLING:
                    break;

                // Reached on CANCELLED or STANDBY. The state is set to STANDBY before Exit, so
                // Exit takes its idle branch and does not walk to EndPos.
                default:
                    state = CLIMB_STATES.STANDBY;
                    working = false;
                    Singleton<InfoBulleV2>.Access.ToggleBubble(false);
                    DrawingPathManager.RemovePath();
                    StopCoroutine(TodoEachFrame);
                    Exit();
                    break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Valid only when the mouse hits a masked surface near the NavMesh, the animation controller
    /// accepts the point, and the point is strictly closer than Maxstartdistance to initialPos. The
    /// sampled point is returned either way.
    /// </summary>
    private Tuple<bool, Vector3> GetStartPoint(Vector3 initialPos, float Maxstartdistance)
    {
        Tuple<bool, Vector3> sample = SampleMousePosition();
        //return true and the mousePos if it hit something with the good layer
        return new Tuple<bool, Vector3>(sample.Item1 && Character.AnimController.CheckPathValid(sample.Item2)
                                        && Vector3.Distance(initialPos, sample.Item2) < Maxstartdistance
                                        , sample.Item2);
    }

    /// <summary>
    /// Casts up to 500 units against the climbable mask and then needs a NavMesh point within 0.4
    /// of the hit. The &amp;&amp; short-circuits, so on a miss the NavMesh is not sampled and the
    /// returned point is the default hit point.
    /// </summary>
    private Tuple<bool, Vector3> SampleMousePosition()
    {
        return new Tuple<bool, Vector3>(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, 500, mask)
            && NavMesh.SamplePosition(hit.point, out NavMeshHit navHit, .4f, NavMesh.AllAreas), hit.point);
    }

    //Get the target for the wall you clic on and are in the Maxdistance
    private Tuple<bool, Vector3> PlaceTargetPoint(Vector3 startPoint, float MaxEndDistance)
    {
        // Only the horizontal distance counts: with the start at the origin, a click 40 units up
        // and 30 across projects to 30, which passes the 50 limit. The sampled point is returned
        // even when too far, so the preview can still follow the mouse.
        Tuple<bool, Vector3> mousePos = SampleMousePosition();

        //return basic if mousepos is false
        if (!mousePos.Item1)
            return mousePos;

        //if our target is too far with the begining we return false, with the the mousepos, otherwise we retrun [bouleen, mousepos]
        return !(Vector3.ProjectOnPlane(mousePos.Item2 - startPoint, Vector3.up).magnitude < MaxEndDistance) || !mousePos.Item1 ?
            new Tuple<bool, Vector3>(false, mousePos.Item2) : mousePos;
    }

    /// <summary>
    /// Signed distance, positive when the point lies on the opposite side from the normal; with a
    /// zero offset, an up normal and the point (0,-2,0), it returns 2.
    /// </summary>
    public static float DistanceFromPlane(Vector3 planeOffset, Vector3 planeNormal, Vector3 point)
    {
        //check the distance between the plane and it's offset 
        return Vector3.Dot(planeOffset - point, planeNormal);
    }

    //making tuple containing the next pathpoint in world space
    /// <summary>
    /// Get the points with the normal of each one
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <returns></returns>
    private Tuple<bool, List<Tuple<bool, Vector3, Vector3>>> PlaceClimbPoints_methode_zigzag(Vector3 start, Vector3 end)
    {
        // Each hold is kept half a unit off the wall along its surface normal, and the first cast
        // starts half a unit above the start.
        float pointOffset = 0.5f;
        //LastPoint
        Vector3 pointer = start + Vector3.up * pointOffset;
        // The first cast aims straight at the end point; later casts change direction.
        Vector3 currentRayVector = end - start;

        // A horizontal normal of the vertical plane through start and end. It is the same on every
        // call because start and end never change inside this method.
        Vector3 CurrentNormal() { return Vector3.Cross(Vector3.up, end - start).normalized; };
        // Every hold is projected onto this plane so the path stays in the vertical slice between
        // start and end and cannot drift sideways.
        Plane limitplane = new Plane(CurrentNormal(), start);

        // Each entry keeps the raw surface hit, the offset hold point and the surface normal.
        List<(Vector3 hit, Vector3 point, Vector3 hitNormal)> listVemctor = new List<(Vector3 hit, Vector3 point, Vector3 hitNormal)>();
        List<Tuple<bool, Vector3, Vector3>> test = new List<Tuple<bool, Vector3, Vector3>>();

        int nbloops = 0;
        // At most 3000 casts of a 0.05-radius sphere one unit long; the hit counter below stops
        // the walk sooner, after 91 hits.
        for (int i = 0; i < 3000; i++)
        {   
            //the ray
            if (Physics.SphereCast(pointer, .05f, currentRayVector, out RaycastHit hit, 1, mask))
            {
                // A hold landing within 0.3 of the previous one is pushed 0.3 up, so the walk
                // keeps climbing instead of stalling in place.
                Vector3 lastPoint = pointer;

                //setting new hitpoint with pointoffset
                pointer = hit.point + hit.normal * pointOffset;
                //projecting point on the limit plane
                pointer = limitplane.ClosestPointOnPlane(pointer);

                //if we are too close from the last point
                if (Vector3.Distance(pointer, lastPoint) < 0.3)
                {
                    //we offset it by 0.3 uppwards
                    pointer += Vector3.up * 0.3f;
                }

                // The next cast follows the wall normal flattened into the plane, so it points
                // away from the surface and usually misses. Each miss then turns it 10 degrees
                // back toward the wall, which gives the zigzag; 36 misses in a row make a full
                // turn.
                currentRayVector = Vector3.ProjectOnPlane(hit.normal, CurrentNormal());
                listVemctor.Add((hit.point, pointer, hit.normal));


                nbloops++;
                // The walk stops once a hold is within two units of the end point.
                if (Vector3.Distance(end, pointer) < 2)
                {
                    break;
                }
            }
            else
            {
                currentRayVector = Quaternion.AngleAxis(10, CurrentNormal()) * currentRayVector;
            }

            if (nbloops > 90)
                break;
        }


        // Each hold is tagged with whether its surface hit lies within 0.3 of the NavMesh, which
        // separates walkable ground from wall; TryClimb and PreCalcs rely on this flag.
        foreach (var v in listVemctor)
        {
            bool test2 = NavMesh.SamplePosition(v.hit, out NavMeshHit hit2, 0.3f, NavMesh.AllAreas);
            test.Add(new Tuple<bool, Vector3, Vector3>(test2, v.point, v.hitNormal));

        }
        // Success means the last hold came within two units of the EndPos field. The end point is
        // then appended with an up normal and a walkable flag, so the chain always finishes on it.
        if (test.Count > 0 && Vector3.Distance(test.Last().Item2, EndPos) < 2)
        {
            test.Add(new Tuple<bool, Vector3, Vector3>(true, end, Vector3.up));
            return new Tuple<bool, List<Tuple<bool, Vector3, Vector3>>>(true, test);
        }


        // On failure the partial chain is returned so the preview can still draw it.
        return new Tuple<bool, List<Tuple<bool, Vector3, Vector3>>>(false, test);          
    }

    /// <summary>
    /// Trims the chain to the walkable hold before the wall, the wall holds and one hold after
    /// them. With flags T,T,T,F,F,T the first wall index is 3, so index is 2; EndWAlkPos becomes
    /// hold 2, and removing two leaves T,F,F,T. The last wall hold is then index 2, so index2 is 4
    /// and nothing more is cut. With every flag true, index is -2 and the tail cut keeps only the
    /// first hold.
    /// </summary>
    void PreCalcs()
    {
        //find the first point that isn't on the navmesh, so either the first, or the one just before this one
        //0.9->1->1.1->X->Y  --> index should be 1
        int index = HoldPointsList.FindIndex(a => !a.Item1) - 1;
        EndWAlkPos = index > 0 ? HoldPointsList[index].Item2 : HoldPointsList[0].Item2;

        //we'll loop though and remove all points after the index, but only if index is somewhere in the middle.
        //if it's 0, there is no climb (so no way to secure)
        //if it's at the end and greated than 1, we can skip this, there is nothing to remove
        if(index > 0 && index < HoldPointsList.Count - 1)
            HoldPointsList.RemoveRange(0, index); 

        //we also want to remove the end of the climb, that isn't on the secure NavMesh anymore.
        int index2 = HoldPointsList.FindLastIndex(a => !a.Item1) + 2;

        // The tail cut keeps the last wall hold plus one hold after it; the rest of the walk is
        // left to Exit's move to EndPos.
        if (index2 < HoldPointsList.Count)
            HoldPointsList.RemoveRange(index2, HoldPointsList.Count - index2);
    }

    /// <summary>
    /// Read only by the debug print in TryClimb.
    /// </summary>
    private bool OnNavMesh(int pose)
    {
        return HoldPointsList[pose].Item1;
    }

    //to refresh the animator climbingup bool depending of next points
    private bool RefreshAnimatorClimbingUp(List<Vector3> points, bool before)
    {
        // With fewer than three points the previous direction is kept. Otherwise the first
        // segment's vertical sign is compared with each later segment. At the first sign change,
        // climbUP is set only when the first segment went down and the two vertical steps differ
        // by more than one, and the return value is just "first went down". For heights 2,1,3 the
        // steps are -1 and +2, so climbUP is true and true is returned; for heights 0,1,0.5 both
        // are false.
        if (points.Count < 3)
            return before;

        Vector3 firstVector = points[1] - points[0];
        int first_sign = Math.Sign(firstVector.y);


        for(int i = 2; i < points.Count; i++)
        {
            Vector3 otherVector = points[i] - points[i - 1];

            //returns sign
            if (first_sign != Math.Sign(otherVector.y))
            {
                Character.AnimController.GetAnimator().SetBool("climbUP", first_sign < 0 && Math.Abs(firstVector.y - otherVector.y) > 1);
                return first_sign < 0;}
        }

        // With no sign change along the window, climbing up means the first segment rose or stayed
        // level.
        Character.AnimController.GetAnimator().SetBool("climbUP", first_sign >= 0);
        return first_sign >= 0;
    }

    /// <summary>
    /// Each entry holds the walkable flag, the hold position and the surface normal. The zigzag
    /// refills it on every end-placement frame, PreCalcs trims it, TryClimb and the gizmos read it,
    /// and Init and Exit clear it.
    /// </summary>
    public List<Tuple<bool, Vector3, Vector3>> HoldPointsList = new List<Tuple<bool, Vector3, Vector3>>();

    public int constante_de_test = 1;

    /// <summary>
    /// Collisions, the NavMesh agent and the collider are switched off so the transform can be set
    /// directly while on the wall; Exit switches them back on.
    /// </summary>
    public IEnumerator TryClimb(List<Tuple<bool, Vector3, Vector3>> passagePoints)
    {
        _isClimbing = true;
        rigidBody.detectCollisions = false;
        Character.SelectionCircle.EnableCircle(false);
        Character.CharAgent.enabled = false;
        Character.GetComponent<Collider>().enabled = false;

        // The first direction is judged from the first three passage points of any kind.
        bool monter = RefreshAnimatorClimbingUp(passagePoints.Select(a => a.Item2).ToList().Skip(0).Take(3).ToList(), false);

        bool needToStepUP = false;
        var lastPoint = HoldPointsList.Last().Item2;
        // With fewer than three passage points no step-up is played. An angle between
        // 80 and 120 degrees at the second-to-last point means the path finishes over a ledge, so
        // a step-up is played.
        float angle = passagePoints.Count >= 3 ? Vector3.Angle(lastPoint - passagePoints[passagePoints.Count - 2].Item2, passagePoints[passagePoints.Count - 3].Item2 - passagePoints[passagePoints.Count - 2].Item2) : 0f;
        if (angle > 80 && angle < 120)
            needToStepUP = true;

        Character.AnimController.GetAnimator().SetBool("NeedToStepUP", needToStepUP);

        Character.AnimController.GetAnimator().SetBool("EndClimbUP", false);
        Character.AnimController.GetAnimator().SetBool("EndClimbDown", false);
        Character.AnimController.GetAnimator().SetBool("EndWalk", false);
        // A character going down first needs to turn around, and this flag selects that animation.
        Character.AnimController.GetAnimator().SetBool("NeedToTurn", !monter);
        Character.AnimController.CrossFadeOnAnimation("start walk", 0f);
        // This loop only rotates toward the first point and never moves the transform itself; it
        // ends once the character gets within 0.7 of that point.
        if (!monter)
        {   
            //walking to the start
            while (Vector3.Distance(Character.transform.position, passagePoints[0].Item2) > .7f)
            {
                Character.transform.forward = Vector3.Lerp(Character.transform.forward, passagePoints[0].Item2 - transform.position, 2f * Time.deltaTime);
                yield return null;
            }
        }

        Character.AnimController.GetAnimator().SetBool("startClimb", true);

        // Starts at one because the character is already at or walking to the first hold; a fall
        // detected by CheckFall breaks out before the next hold.
        for (int pose = 1; pose < HoldPointsList.Count; pose++)
        {
            if (state == CLIMB_STATES.FALLING)
                break;

            // The direction is re-evaluated from a three-point window of wall-only points starting
            // at pose minus one, and the previous value is carried over when the window is short.
            monter = RefreshAnimatorClimbingUp(passagePoints.Where(a => !a.Item1).Select(a => a.Item2).ToList().Skip(pose - 1).Take(3).ToList(), monter);

            // A hold is done once within 0.5 of it, or as soon as the animator reaches Idle.
            while (Vector3.Distance(Character.transform.position, passagePoints[pose].Item2) > .5f && !Character.AnimController.CheckAnimatorState("Idle"))
            {
                // pos is the character projected onto the segment from the previous hold to the
                // current one. With holds at (0,0,0) and (0,2,0) and the character at (0.3,1,0.2),
                // pos is (0,1,0), and the character is pulled 10% toward it each frame.
                Quaternion m = Quaternion.identity;

                //pos is the project point to smooth the climb
                Vector3 pos = Vector3.Project(Character.transform.position - passagePoints[pose > 0 ? pose - 1 : pose].Item2, passagePoints[pose].Item2 - passagePoints[pose > 0 ? pose - 1 : pose].Item2) + passagePoints[pose > 0 ? pose - 1 : pose].Item2;

                // Logs the pose and its walkable flag on every frame of the inner loop.
                print(Character.CharName + " pose :  " + pose.ToString() + " -> on nav : " + OnNavMesh(pose).ToString());

                // While kneeling at the top of an upward climb, the character turns horizontally
                // toward the final point.
                if (Character.AnimController.CheckAnimatorState("kneeling_down") && monter)
                {
                    //rotate to the last pathpoint
                    Character.transform.forward = Vector3.Lerp(Character.transform.forward
                        , Vector3.ProjectOnPlane(passagePoints.Last().Item2 - Character.transform.position,  Vector3.up), Time.deltaTime * 1f);
                }

                if (Character.AnimController.CheckAnimatorState("Turn_180"))//going back round
                {
                    // During the turn-around, the character is nudged toward the next hold at 0.1
                    // units per second.
                    Character.transform.Translate((passagePoints[pose + 1].Item2 - Character.transform.position).normalized * Time.deltaTime * 0.1f, Space.World);
                }

                //climb up
                if (Character.AnimController.CheckAnimatorState("Climbing Up Wall"))
                {
                    // Faces into the wall (the negated surface normal), with its up axis pointing
                    // at the current hold.
                    m = Quaternion.LookRotation(-passagePoints[pose].Item3, passagePoints[pose].Item2 - Character.transform.position);
                    Character.transform.rotation = Quaternion.Slerp(Character.transform.rotation, m, .5f * Time.deltaTime);

                    //if last pose was not on navmesh character step up over the wall
                    if (needToStepUP && Character.transform.position.y + 2f > passagePoints.Last().Item2.y)
                    {
                        // The top sequence starts when a step-up is needed and the final point is
                        // less than two units above the character, or whenever the character is
                        // within one unit of the final point.
                        Character.AnimController.GetAnimator().SetBool("EndClimbUP", true);
                    }


                    if (Vector3.Distance(Character.transform.position, passagePoints.Last().Item2) < 1f)
                    {
                        Character.AnimController.GetAnimator().SetBool("EndClimbUP", true);
                    }
                }

                //climb down
                if (Character.AnimController.CheckAnimatorState("Climbing Down Wall"))
                {
                    // Same facing as climbing up, but with the up axis pointing away from the
                    // hold, so the body hangs head-up while descending.
                    m = Quaternion.LookRotation(-passagePoints[pose].Item3, -(passagePoints[pose].Item2 - Character.transform.position));
                    Character.transform.rotation = Quaternion.Slerp(Character.transform.rotation, m, .5f * Time.deltaTime);

                    // The descent ends only within 0.5 of the final point, a tighter limit than
                    // the one used for climbing up.
                    if (Vector3.Distance(transform.position, passagePoints.Last().Item2) < 0.5f)
                    {
                        Character.AnimController.GetAnimator().SetBool("EndClimbDown", true);
                    }

                }

                // Turns toward the direction from the second-to-last point to the last hold; no
                // projection pull is applied in this state.
                if (Character.AnimController.CheckAnimatorState("Climbing To Top")) 
                {
                    Vector3 top = HoldPointsList.Last().Item2;
                    Vector3 bottom = passagePoints[passagePoints.Count - 2].Item2;


                    Vector3 pl = (top - bottom);

                    m = Quaternion.LookRotation(pl, Vector3.up);
                    Character.transform.rotation = Quaternion.Slerp(Character.transform.rotation, m, .5f * Time.deltaTime);
                }


                else
                {
                    // This else belongs only to the "Climbing To Top" check, so the pull applies
                    // in every other state.
                    Character.transform.position = Vector3.Lerp(Character.transform.position, pos, 0.1f);
                }



                // While in the end walk and still within 0.5 of the NavMesh, the character turns
                // toward the hold until within 0.2 of it, and then the walk is flagged as ended.
                if (Character.AnimController.CheckAnimatorState("End walk"))//end
                {
                    while (Vector3.Distance(Character.transform.position, passagePoints[pose].Item2) > 0.2f && NavMesh.SamplePosition(Character.transform.position, out NavMeshHit hit, .5f, NavMesh.AllAreas))
                    {
                        Character.transform.forward = Vector3.Lerp(Character.transform.forward, passagePoints[pose].Item2 - transform.position, 2f * Time.deltaTime);
                        yield return null;
                    }
                    Character.AnimController.GetAnimator().SetBool("EndWalk", true);
                }



                // Before ending, the character straightens until its tilt is at most 10 degrees,
                // facing EndPos horizontally.
                if (Character.AnimController.CheckAnimatorState("kneeling_down_end"))
                {
                    while (Vector3.Angle(Character.transform.up, Vector3.up) > 10)
                    {
                        Quaternion rot = Quaternion.LookRotation(Vector3.ProjectOnPlane(EndPos - Character.transform.position, Vector3.up), Vector3.up);
                        Character.transform.rotation = Quaternion.Slerp(Character.transform.rotation, rot, .5f * Time.deltaTime);
                        yield return null;
                    }
                    Character.AnimController.GetAnimator().SetBool("EndWalk", true);
                }


                yield return null;
            }
            //additional steps after each loop
            if ((Character.AnimController.CheckAnimatorState("End walk") || Character.AnimController.CheckAnimatorState("crawling")))
            {
                // After a hold is reached in the end walk or crawl, the character keeps turning
                // toward EndPos until within 0.2 of the hold; this loop only rotates.
                while (Vector3.Distance(Character.transform.position, passagePoints[pose].Item2) > 0.2f)
                {
                    Quaternion rot = Quaternion.LookRotation(Vector3.ProjectOnPlane(EndPos - Character.transform.position, Vector3.up), Vector3.up);
                    Character.transform.rotation = Quaternion.Slerp(Character.transform.rotation, rot, .5f * Time.deltaTime);
                    yield return null;
                }
                Character.AnimController.GetAnimator().SetBool("EndWalk", true);
            }
        }
      
        // All end flags are raised whether the loop finished or was broken by a fall, so the
        // animator leaves every climb branch.
        Character.AnimController.GetAnimator().SetBool("EndClimbUP", true);
        Character.AnimController.GetAnimator().SetBool("EndWalk", true);
        Character.AnimController.GetAnimator().SetBool("EndClimbDown", true);

        // Fall returns at once unless CheckFall has switched the state to FALLING.
        yield return Fall();

        //straighten up before leaving the climb
        while (!Character.AnimController.CheckAnimatorState("Idle") && Vector3.Angle(Character.transform.up, Vector3.up) > 10)
        {
            // Straightens toward EndPos only while the character is not Idle and still tilted more
            // than 10 degrees.
            Quaternion upright = Quaternion.LookRotation(Vector3.ProjectOnPlane(EndPos - Character.transform.position, Vector3.up), Vector3.up);
            Character.transform.rotation = Quaternion.Slerp(Character.transform.rotation, upright, .5f * Time.deltaTime);
            yield return null;
        }

        // If no fall happened, the state is still CLIMBING and Exit walks the character on to
        // EndPos; after a fall it goes idle.
        Exit();
    }

    /// <summary>
    /// On the wall, or with a critical buff, the character plays the fall, goes ragdoll, waits for
    /// the hips to settle, is placed back on the NavMesh and rolls for injuries; otherwise it only
    /// trips. Both paths end by standing up.
    /// </summary>
    private IEnumerator Fall()
    {
        if (state != CLIMB_STATES.FALLING)
            yield break;

        // These keep their defaults unless the ragdoll loop samples the hips.
        bool onHisBack = true;
        Vector3 vectforward = Vector3.zero;       

        if (Character.AnimController.CheckAnimatorState("Climbing Up Wall") || Character.AnimController.CheckAnimatorState("Climbing Down Wall")
            || Character.HasCriticalBUff)
        {
            Character.AnimController.GetAnimator().SetBool("IsFalling", true);

            //waiting for teh transistion to end
            while (Character.AnimController.InTransition)
                yield return null;

            //waiting for teh animation to end
            while (Character.AnimController.GetCurrentAnimatorState().normalizedTime < .98f)
                yield return null;
            
            Character.GetComponent<CharacterViewer>().ActiveRagdoll();

            var refBone = Character.AnimatorRef.GetBoneTransform(HumanBodyBones.Hips);
            yield return new WaitForSeconds(1);

            Rigidbody body = GetComponentsInChildren<Transform>().ToList().Find(k => k.gameObject.name.Contains("Hips")).GetComponent<Rigidbody>();

            // The hips' orientation is sampled each frame until they almost stop, so the last
            // values taken decide the stand-up animation and the facing.
            while (body.velocity.magnitude > 0.05)
            {
                onHisBack = refBone.forward.y > 0;
                vectforward = refBone.up;
                yield return null;
            }

            // The character snaps to the NavMesh point within 0.5 of the hips, or stays at the
            // hips position if there is none.
            Character.transform.position = NavMesh.SamplePosition(body.position, out NavMeshHit hit, 0.5f, NavMesh.AllAreas) ? hit.position : body.position;
            yield return new WaitForFixedUpdate();

            Tuple<float, float> firstTuple = EquilibrageManager.TwoValues<float, float>(BalancingKey.ACTION_CHARACTER_CLIMB_PROBA_MALUS_1);
            Tuple<float, float> secondTuple = EquilibrageManager.TwoValues<float, float>(BalancingKey.ACTION_CHARACTER_CLIMB_PROBA_MALUS_2);

            // Each chance is Item1 times (Item2 minus athleticism) percent; for example 5 × (10 −
            // 4) gives 30%. The fracture roll happens only when the sprain check fails or a sprain
            // is already present, and a skill at or above Item2 gives no chance.
            if (UnityEngine.Random.Range(0f, 100f) < firstTuple.Item1 * (firstTuple.Item2 - Character.GetCharacterSkill(SKILL.ATHLETICISM))
                && !Character.CharHasBuff(BUFFNAME.SPRAIN))
                Character.AddNewBuff(BUFFNAME.SPRAIN, Character);
            else if (UnityEngine.Random.Range(0f, 100f) < secondTuple.Item1 * (secondTuple.Item2 - Character.GetCharacterSkill(SKILL.ATHLETICISM)))
                Character.AddNewBuff(BUFFNAME.FRACTURE, Character);
            // Any of these buffs cancels every queued action of the character.
            if (Character.CharHasBuff(BUFFNAME.FRACTURE) || Character.CharHasBuff(BUFFNAME.SPRAIN) || Character.CharHasBuff(BUFFNAME.EXHAUSTED))
                Character.ForceExitAllActions();
        }
        else
        {
            // The trip waits only until the Tripping state is entered, not until it finishes.
            Character.AnimController.CrossFadeOnAnimation("Tripping", 2f);

            while (Character.AnimController.InTransition || !Character.AnimController.CheckAnimatorState("Tripping"))
            {
                yield return null;
            }
        }
         
        // Runs after both branches, so the ragdoll is always switched off before the stand-up.
        Character.GetComponent<CharacterViewer>().DisableRagdoll();
        Character.transform.up = Vector3.up;
        Character.transform.forward = vectforward;

        if (!onHisBack)
        {
            Character.AnimController.CrossFadeOnAnimation("Stand Up Back", 0.1f);
            while (Character.AnimController.GetCurrentAnimatorState().normalizedTime < .98f)
            {
                yield return null;
                Character.transform.up = Vector3.Lerp(Character.transform.up, Vector3.up, Time.deltaTime * 0.01f);
            }
        }
        else
        {
            Character.AnimController.CrossFadeOnAnimation("Stand Up Front", 0.1f);
            while (Character.AnimController.GetCurrentAnimatorState().normalizedTime < .98f)
            {
                yield return null;
                Character.transform.up = Vector3.Lerp(Character.transform.up, Vector3.up, Time.deltaTime * 0.01f);
            }
        }

        // IsFalling is cleared only after a further second, once the stand-up has nearly finished.
        yield return new WaitForSeconds(1);

        Character.AnimController.GetAnimator().SetBool("IsFalling", false);
    }

    private bool TriggerFall()
    {
        //we take a value in the equilibrage to fix a correct amont of skill / difficulty for rock dificulty
        //We remove the skill from the bottom, then we calculate a out of 100 statistic

        var equi = Singleton<EquilibrageManager>.Access.GetValues<float>(BalancingKey.ACTION_CHARACTER_CLIMB_SKILL_IMPACT.ToString(), '~');

        // Reads as (off the NavMesh, on a wall and the roll passes) or a critical buff. The chance
        // is (equi0 + equi1 − athleticism) / equi2 percent; with 10, 5, 1 and a skill of 3 that
        // gives 12%. A critical buff triggers a fall even on walkable ground.
        return !NavMesh.SamplePosition(Character.transform.position, out NavMeshHit hit, 0.5f, NavMesh.AllAreas)
            && ((Character.AnimController.CheckAnimatorState("Climbing Up Wall") || Character.AnimController.CheckAnimatorState("Climbing Down Wall")) && UnityEngine.Random.Range(0f, 100f) < (equi[0] + (equi[1] - Character.GetCharacterSkill(SKILL.ATHLETICISM))) / equi[2])
            || Character.HasCriticalBUff;
    }

    /// <summary>
    /// Rolls once per second and stops as soon as the state leaves CLIMBING, including its own
    /// switch to FALLING.
    /// </summary>
    private IEnumerator CheckFall()
    {
        //we'll let the check fall changing the climb state in falling.
        //as the execution wait too long, we're going to let the execution finish
        while (state == CLIMB_STATES.CLIMBING)
        {
            if (TriggerFall())
                state = CLIMB_STATES.FALLING;

            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Undoes what TryClimb switched off and clears the climb data. The state is reset to STANDBY
    /// last because the move-or-idle branch reads it.
    /// </summary>
    private void Exit()
    {
        Character.CharAgent.enabled = true;
        Character.GetComponent<Collider>().enabled = true;
        rigidBody.detectCollisions = true;
        Character.SelectionCircle.EnableCircle(true);
        working = false;
        _isClimbing = false;
        Character.CurrentAction.SetBB("_isClimbing", false);
        Character.StopAllCoroutines();
        HoldPointsList.Clear();

        Character.gameObject.GetComponentInChildren<ApplyRMToChar>().enabled = true;
        Character.CharAgent.enabled = true;
        Character.GetComponent<Collider>().enabled = true;

        DrawingPathManager.RemovePath();

        // Only a climb that finished without falling or being cancelled walks on to EndPos.
        if (state == CLIMB_STATES.CLIMBING && EndPos != Vector3.zero)
            Character.SetMoveTo(Character, EndPos, true, false);
        else
            Character.SetIdle(Character);

        state = CLIMB_STATES.STANDBY;
    }

    //Refresh the vfx of the parabola with the hitpoints list + vector offset (start and the pos of the player when he clicked)
    private void RefreshVFX(List<Vector3> points, Color color)
    {
        // The list is taken over and added to in place, so the callers pass a fresh ToList copy;
        // the result is InitialPos, StartPos, then the holds.
        VFXPoints = points;
        VFXPoints.Insert(0, StartPos + Vector3.up / 2);
        VFXPoints.Insert(0, InitialPos + Vector3.up / 2);
        Singleton<DrawingPathManager>.Access.RefreshParabola(VFXPoints, color);
    }

    /// <summary>
    /// Editor-only drawing while a climb is active: the start, initial and end spheres, the
    /// start-to-end line, and each hold coloured green when walkable and blue when not, joined in
    /// order.
    /// </summary>
    private void OnDrawGizmos()
    {
        Vector3 proj = EndPos - StartPos;
        Vector3 normal = proj.normalized;
        Vector3 nextVec = Vector3.ProjectOnPlane(proj, Vector3.up);

        if (state != CLIMB_STATES.STANDBY)
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawSphere(StartPos, .1f);

            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(InitialPos, .1f);
            Gizmos.DrawLine(InitialPos, StartPos);

            Gizmos.color = Color.red;
            Gizmos.DrawSphere(EndPos, .1f);

            //Draw axis on plane
            Gizmos.color = Color.blue;
            Gizmos.color = Color.red;
            Gizmos.DrawLine(StartPos, EndPos);

            Gizmos.color = Color.white;

            foreach (var v in HoldPointsList)
            {
                Gizmos.color = v.Item1 ? Color.green : Color.blue;
                Gizmos.DrawSphere(v.Item2, .1f);
            }
            for (int i = 0; i < HoldPointsList.Count - 1; i++)
                Gizmos.DrawLine(HoldPointsList[i].Item2, HoldPointsList[i + 1].Item2);
        }
    }
}
