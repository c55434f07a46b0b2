/*
 * Drives a six-wheeled rover toward a clicked point and manages the characters seated in it. When
 * the character in the first seat is selected and the player left-clicks, the EachFrame coroutine
 * runs a small state machine. It samples the mouse onto the NavMesh and draws the agent's path
 * through a VisualEffect. On a confirming left click it drives, feeding the agent's desired
 * direction and eight lidar raycasts into Steer, Accelerate and Navigate each frame. The
 * NavMeshAgent only plans the path: WheelColliders move the body, while brakes and a kinematic
 * Rigidbody hold it still. Seat occupancy lives in UsedSeats, which the boarding actions fill and
 * FixedUpdate reads to pin riders to their seats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MimeRia;
using MimeRia.Camera;
using MimeRia.Character;
using MimeRia.Engine;
using MimeRia.Room;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityEngine.VFX;

/// <summary>
/// Seats[0] is treated throughout as the driver's seat: only its occupant can start a drive, and it
/// is excluded when picking passenger seats.
/// </summary>
[ExecuteInEditMode]
public class RoverMovement : ControllerEngine
{
    [Header("__Wheel Transforms")]
    public Transform WheelFrontLTransform;
    public Transform WheelMiddleLTransform;
    public Transform WheelRearLTransform;

    public Transform WheelFrontRTransform;
    public Transform WheelMiddleRTransform;
    public Transform WheelRearRTransform;

     [Header("__Lidar Transforms")]
    public Transform LidarFront;
    public Transform LidarFrontLeft;
    public Transform LidarFrontRight;
    public Transform LidarMiddleLeft;
    public Transform LidarMiddleRight;
    public Transform LidarRear;
    public Transform LidarRearLeft;
    public Transform LidarRearRight;

    [SerializeField]
    private float MotorForce=5;
    [SerializeField]
    private float WheelsMaxSteerAngle=50;
    [SerializeField]
    private float StartReverseAngle=50;
    [SerializeField]
    private float EndReverseAngle=50;

    [SerializeField]
    private float stiffNessValue=3f;
    [SerializeField]
    private float StopingDistance=10f;
    [SerializeField]
    private float MinStopingDistance=10f;

    public bool ManualDriving = false;
    public bool ActivateBreaks = false;
    [SerializeField]
    private float multyWHeelsHelpSpeed=10;
    public bool Transmission6x6=false;

    private float _ForwardAgentInput;
    private bool _Reverse=false;
    public NavMeshAgent Agent { get; private set; }

    //Lidar
    private bool _HitLidarFront;
    private bool _HitLidarFrontLeft;
    private bool _HitLidarFrontRight;
    private bool _HitLidarMiddleLeft;
    private bool _HitLidarMiddleRight;
    private bool _HitLidarRear;
    private bool _HitLidarRearLeft;
    private bool _HitLidarRearRight;

    private Rigidbody _RoverRigidBody;

    [SerializeField]
    private float raycastDistance = 5f;

    /// <summary>
    /// Runtime boosts that OffRoadHelp ramps while the rover is stuck and resets otherwise;
    /// Navigate and EachFrame also change AddedForce.
    /// </summary>
    public float AddedForce=0f;
    public float AddedStiffness=0f;
    public float AddedRaycastDistance=0f;
     [Header("__Wheel Colliders")]
    public WheelCollider WheelFrontLCollider = new WheelCollider();
    public WheelCollider WheelMiddleLCollider = new WheelCollider();
    public WheelCollider WheelRearLCollider = new WheelCollider();

    public WheelCollider WheelFrontRCollider = new WheelCollider();
    public WheelCollider WheelMiddleRCollider = new WheelCollider();
    public WheelCollider WheelRearRCollider = new WheelCollider();

    public bool BrokeWheel_fl=false;
    public bool BrokeWheel_fr=false;
    public bool BrokeWheel_ml=false;
    public bool BrokeWheel_mr=false;
    public bool BrokeWheel_rl=false;
    public bool BrokeWheel_rr=false;

    //VFX
              private VisualEffect VFX;
    public VisualEffect PathPrefab;
    public List<Vector3> VFXPoints;

    private Color VFXColor;

    //Movement
    public LayerMask mask;
    public enum STATES{STANDBY, PLACING_TARGET_POINT, DRIVING, ARRIVED, CANCELLED}
    public Coroutine TodoEachFrame;
    public bool Arrived { get; private set; }
    private Vector3 target;

    public List<Transform> EntryPoints= new List<Transform>();
    public List<Transform> Seats= new List<Transform>();
    /// <summary>
    /// Maps each seated character to the seat transform it occupies; a character appears at most
    /// once, since it is the key.
    /// </summary>
    public Dictionary<ControllerChar, Transform> UsedSeats = new Dictionary<ControllerChar, Transform>();

    public Sprite Seated;
    public Sprite Driving;

    RoomController habitacle;
    STATES state;

    public float GizmoSphereRadius = 0.5f;
    /// <summary>
    /// The rover starts braked: ActivateBreaks is set before Accelerate, so Accelerate applies only
    /// brake torque to all six wheels and no motor torque. The agent stays disabled until a drive
    /// begins in EachFrame.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        Agent=GetComponentInChildren<NavMeshAgent>();
        SetWheelsStiffness(stiffNessValue);
        _RoverRigidBody=GetComponent<Rigidbody>();
        state=STATES.STANDBY;

        CameraInterference.Access.AddBalise(transform);
        Agent.enabled=false;
        InputManager.Access.OnLeftClick += OnLeftClick;
        _RoverRigidBody.isKinematic=false;

        ActivateBreaks=true;
        Accelerate();

        // Assumes a RoomController exists on this object or a parent; it becomes the room of every
        // character who boards.
        habitacle = GetComponentInParent<RoomController>();
        habitacle.Oxygen.Value = 100;
        habitacle.name = "Habitacle_rover";
    }

    protected override void OnDestroy()
    {
        // Unsubscribes the handler added in Start so the input manager does not keep calling a
        // destroyed rover.
        InputManager.Access.OnLeftClick -= OnLeftClick;
        base.OnDestroy();
    }
    /// <summary>
    /// Runs once per frame from OnLeftClick until it stops itself. The mode it uses comes from the
    /// state field, which OnLeftClick, Navigate and the right-click check below all set.
    /// </summary>
    IEnumerator EachFrame()
    {
        Agent.enabled = true;
        // One path effect is made per run; every exit branch destroys it, and OnLeftClick destroys
        // it again before restarting.
        VFX = Instantiate(PathPrefab.gameObject, DrawingPathManager.Access.transform).GetComponent<VisualEffect>();
        while (true)
        {
            // Reset every frame, so the path shows green only on frames where a destination was
            // accepted.
            VFXColor=Color.red;
            bool Leftclick= InputManager.Access.InputControls.Game.Leftclick.triggered;

            // A right click overrides whatever state the loop was in, including DRIVING.
            state=InputManager.Access.InputControls.Game.Rightclick.triggered?STATES.CANCELLED:state;
            switch (state)
            {
                case STATES.PLACING_TARGET_POINT:
                    var Placing_result=GetTagretPoint();
                    if(Placing_result.Item1)
                    {
                        target=Placing_result.Item2;
                        var DestinatationSetOnTarget=Agent.SetDestination(Placing_result.Item2);
                        VFXColor=DestinatationSetOnTarget?Color.green:VFXColor;
                        // The non-short-circuit & evaluates both sides; the drive starts only when
                        // the destination was accepted and the left button fired on this same
                        // frame.
                        if(DestinatationSetOnTarget&Leftclick)
                        {
                            AddedForce=0;
                            state=STATES.DRIVING;
                            Arrived=false;
                        }
                    }
                    RefreshVFX(VFX,Agent.path.corners.ToList(),VFXColor);
                    break;
                case STATES.DRIVING:
                    // The agent is kept at the front axle so its path and desiredVelocity are
                    // computed from where the rover actually is.
                    SetAgentPosition(Agent);
                    SetWheelsStiffness(stiffNessValue+AddedStiffness);
                    Lidar();
                    Steer();
                    Accelerate();
                    OffRoadHelp();
                    Navigate();
                    // Redrawn each driving frame, so the line follows the agent's replanned
                    // corners.
                    RefreshVFX(VFX,Agent.path.corners.ToList(),VFXColor);
                    break;
                case STATES.ARRIVED:
                    // Navigate already set Arrived, so the Navigate call below only keeps the
                    // brakes on and turns the body kinematic once speed is under 2.
                    ActivateBreaks=true;
                    Accelerate();
                    Navigate();
                    Destroy(VFX);
                    Agent.enabled = false;
                    // The coroutine stops itself here; the remaining lines still run and it halts
                    // at its next yield.
                    StopCoroutine(TodoEachFrame);
                    AddedForce = -MotorForce;
                    yield return new WaitForSeconds(1);
                    break;
                case STATES.CANCELLED:
                    Agent.enabled = false;
                    Arrived=true;
                    Navigate();
                    Destroy(VFX);
                    StopCoroutine(TodoEachFrame);
                    // A cancelled drive freezes the body at once, whatever its speed.
                    _RoverRigidBody.isKinematic=true;
                    break;
                default:
                    Destroy(VFX);
                    StopCoroutine(TodoEachFrame);
                    break;
            }
            yield return null;

        }
    }

    private int NbPassager()
    {
        return UsedSeats.Count;
    }

    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
    {
        List<ActionButton> buttons = new List<ActionButton>();
        // Offers "Piloter" (index 0) when the driver seat is free and otherwise "Devenir pilote"
        // (index 1), which boards as a passenger and then swaps. A seated non-driver may swap with
        // the pilot or take a free driver seat, while the driver only gets "Sortir".
        UiTransform = transform;
        // A character not seated while a seat is free gets boarding options, a seated one the
        // seated options; one not seated with every seat taken gets none.
        if (!UsedSeats.ContainsKey(character) && NbPassager() < Seats.Count)
        {
            if (!UsedSeats.ContainsValue(Seats[0]))
                buttons.Add(new("Piloter ", character, actionTarget, () => true, SetActionState: SetStateByIndex(character, 0, isDelayable: true)));
            else
                buttons.Add(new(" Devenir pilote", character, actionTarget, () => true, SetActionState: SetStateByIndex(character, 1, isDelayable: true)));

            // Only offered while a passenger seat is free: the driver's seat is not a passenger's.
            if (Seats.Skip(1).Any(s => !UsedSeats.ContainsValue(s)))
                buttons.Add(new("Devenir passager", character, actionTarget, () => true, SetActionState: SetStateByIndex(character, 2, isDelayable: true)));
        }
        else if (UsedSeats.ContainsKey(character))
        {
            buttons.Add(new("Sortir ", character, actionTarget, () => true, SetActionState: () => LeaveRover(character)));
            if (UsedSeats[character] != Seats[0])
            {
                if (UsedSeats.ContainsValue(Seats[0]))
                    buttons.Add(new(" Remplacer le pilote", character, actionTarget, () => true, SetActionState: () => { SwapWithPilot(character); }));
                else
                    buttons.Add(new(" Passer pilote", character, actionTarget, () => true, SetActionState: () => EnterRover(character, 0)));
            }
        }
        return buttons;
    }
    Transform FindClosestPosFromAnother(List<Transform> allPos, Vector3 characterPos)
    {
        // Aggregate keeps the nearer of each pair; on a tie the later transform wins. An empty
        // list makes Aggregate throw, so EntryPoints must not be empty.
        return allPos.Aggregate(delegate (Transform p1, Transform p2) { return (Vector3.Distance(p1.position, characterPos) < Vector3.Distance(p2.position, characterPos)) ? p1 : p2; });
    }
    public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
    {
        // The condition and preview lambdas index UsedSeats directly, so they assume the character
        // is already seated when they are run. Sitting reserves nothing: the rover seats several.
        var baseAction = new CharAction(character, this, autoExitAction: () => UsedSeats[character] != Seats[0], ActionCanExit: () => UsedSeats.ContainsKey(character), CanEnterAction: null, AutoReservation: false, symbol: null, canBeInjuried: true, skill: SKILL.NONE, action: ACTION.NONE)
            .Do(a => a.EnterTrigger += () => a.Symbol = ((bool)a.BlackBox["driving"]) ? Driving : Seated)
            .Do(a=>a.TriggerEachFrame+=()=>{
                character.AddJaugeValue(JAUGE.OXYGEN,character.GetDecreaseJaugePerSec(JAUGE.OXYGEN) ); 
            });
        // Each option returns the same three steps: walk to the nearest entry point, run the
        // boarding trigger, then stay in the seated base action flagged as driving or not. Any
        // other index returns an empty list.
        switch (index)
        {
            case 0:
                var shuffle0 = UnityEngine.Random.Range(0, EntryPoints.Count);
                return new()
                {
                    character.MoveToSomeWhere(character, FindClosestPosFromAnother(EntryPoints, character.transform.position).position, 0.8f, false, 2),
                    TriggerAction(character, 3, () => EnterRover(character, 0), Driving, SKILL.NONE, ACTION.NONE),
                    baseAction.Do(a=>a.BlackBox["driving"]=true)
                };
            case 1:
                var shuffle1 = UnityEngine.Random.Range(0, EntryPoints.Count);
                // Boards into a free passenger seat, then swaps, so the current pilot ends up in
                // the seat this character just took.
                return new()
                {
                    character.MoveToSomeWhere(character, FindClosestPosFromAnother(EntryPoints, character.transform.position).position, 0.8f, false, 2),
                    TriggerAction(character, 3, () => {EnterRover(character, -1); SwapWithPilot(character);}, Seated, SKILL.NONE, ACTION.NONE),
                    baseAction.Do(a=>a.BlackBox["driving"]=false)
                };
            case 2:
                var shuffle = UnityEngine.Random.Range(0, EntryPoints.Count);
                return new()
                {
                    character.MoveToSomeWhere(character, FindClosestPosFromAnother(EntryPoints, character.transform.position).position, 0.8f, false, 2),
                    TriggerAction(character, 3, () => EnterRover(character, -1), Seated, SKILL.NONE, ACTION.NONE),
                    baseAction.Do(a=>a.BlackBox["driving"]=false)
                };
        }
        return new();
    }
    void EnterRover(ControllerChar character, int seatId = -1)
    {
        // With seatId -1 the first free seat after the driver's is chosen; if all are taken Find
        // yields null, so callers check for a free seat first, as AvailableButton does.
        var passager = seatId != -1
            ? Seats[seatId]
            : Seats.ToList().GetRange(1, Seats.Count - 1).Find((a) => !UsedSeats.ContainsValue(a));
        // A character already seated is moved to the new seat rather than added twice.
        if (!UsedSeats.ContainsKey(character))
            UsedSeats.Add(character, passager);
        else
            UsedSeats[character] = passager;


        character.RefRoom = habitacle;
        // The character's own NavMeshAgent is turned off so it does not pull the character away
        // from the seat FixedUpdate pins it to.
        character.CharAgent.enabled = false;

        character.InsideStation.Revert();

        character.transform.position = UsedSeats[character].position;
        character.AnimController.CrossFadeOnAnimation(UsedSeats[character] == Seats[0] ? "Driving" : "Seated", 0.15f);
    }


    void SwapWithPilot(ControllerChar character)
    {
        // First throws if no one holds Seats[0], so this must only run while the driver seat is
        // taken.
        var BedriverChar = UsedSeats.Where(p => p.Value == Seats[0]).First().Key;

        // The old pilot takes the caller's seat before the caller takes the driver seat; in the
        // other order the caller's old seat would be lost.
        UsedSeats[BedriverChar] = UsedSeats[character];
        UsedSeats[character] = Seats[0];

        character.AnimController.CrossFadeOnAnimation("Driving", 0.15f);
        // Both characters' driving flags are flipped to match their new seats.
        character.CurrentAction.BlackBox["driving"]=true;

        BedriverChar.AnimController.CrossFadeOnAnimation("Seated", 0.15f);
        BedriverChar.CurrentAction.BlackBox["driving"]=false;
    }


    void LeaveRover(ControllerChar character)
    {
        character.RaycastRoom();

        UsedSeats.Remove(character);
        // The character is placed at the entry point nearest its seat, since its position is still
        // the seat's when this runs.
        var shuffle = UnityEngine.Random.Range(0, EntryPoints.Count);

        character.transform.position = FindClosestPosFromAnother(EntryPoints, character.transform.position).position;
        character.AnimController.CrossFadeOnAnimation("Idle", 0.15f);

        // Navigation is restored only after the character has been moved off the rover.
        character.CharAgent.enabled = true;
        character.InsideStation.Set(false);
    }

    private void FixedUpdate()
    {
       UpdateWheelPoses();
       // Riders are re-pinned every physics step so they move with the rover; a copy is iterated
       // because dead riders are removed from UsedSeats inside the loop.
       foreach (var seat in UsedSeats.ToList())
       {
           seat.Key.transform.position = seat.Value.position;
           // The seat's up axis becomes the rider's facing, so seats are oriented with up pointing
           // where the rider should look.
           seat.Key.transform.forward = seat.Value.up;

           if(!seat.Key.CharacterIsAlive.Value)
                UsedSeats.Remove(seat.Key);

       }
    }
    private void OnLeftClick(RaycastHit ray,bool mouseOnUI)
    {
        // Only a left click by the selected character sitting in the driver seat, off the UI,
        // starts or restarts target placement.
        if(UsedSeats.ContainsKey(CharacterManager.Access.GetSelectedCharacter())&&UsedSeats[CharacterManager.Access.GetSelectedCharacter()]==Seats[0] &&!mouseOnUI)
        {
            Destroy(VFX);
            // A drive already running is stopped, so clicking again while driving goes back to
            // placing a new target.
            if(TodoEachFrame!=null)
                StopCoroutine(TodoEachFrame);
            state=STATES.PLACING_TARGET_POINT;
            TodoEachFrame = StartCoroutine(EachFrame());
        }
    }
    Tuple<bool,Vector3> GetTagretPoint()
    {
        var Result=SampleMousePosition();
        return new Tuple<bool, Vector3>(Result.Item1,Result.Item2);
    }
    Tuple<bool,Vector3> SampleMousePosition()
    {
        RaycastHit hit;
        // Casts up to 500 units against mask; if nothing is hit, hit keeps default values and the
        // result below is false.
        var MouseOnTerrain= Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 500, mask);
        
        // The terrain point must lie within 0.4 units of the NavMesh to count. The raw hit point
        // is returned, not the NavMesh-snapped one.
        var IsOnNavMesh=NavMesh.SamplePosition(hit.point, out NavMeshHit hitnv, 0.4f,NavMesh.AllAreas);
        return new Tuple<bool, Vector3>(MouseOnTerrain&&IsOnNavMesh,hit.point);
    }
    //Navigation
    void Steer()
    {
        // Signed yaw from the rover's flat forward to the agent's flat desired velocity; positive
        // means the path lies to the right.
        float SteerAngle=( Vector3.SignedAngle(Vector3.ProjectOnPlane(transform.forward,Vector3.up), Vector3.ProjectOnPlane(Agent.desiredVelocity,Vector3.up), Vector3.up));
        float AbsAngle= Mathf.Abs(SteerAngle);
        if(!_Reverse)
        {
            // With both thresholds at 50, reverse starts above 50 degrees and ends at or below 50.
            _Reverse=AbsAngle>StartReverseAngle;
        }
        if(_Reverse)
        {
            _Reverse=AbsAngle>EndReverseAngle;
        }
       
        if(_Reverse)
        {
            float distance=Vector3.Distance(transform.position, Agent.steeringTarget);
            // When the target is far behind but within 20 units, the rover backs toward it: an
            // error of 150 becomes 150-180 = -30 and is negated to 30.
            if(Mathf.Abs(SteerAngle)>WheelsMaxSteerAngle && distance<20)
            {
                SteerAngle=-(SteerAngle+(SteerAngle>0?-180:180));
            }else
            {
                SteerAngle=-SteerAngle;
                // AbsAngle is never negative, so the clamp gives a value in
                // 0..WheelsMaxSteerAngle; reversing ends once that drops under half of
                // StartReverseAngle.
                if(Mathf.Clamp(AbsAngle,-WheelsMaxSteerAngle,WheelsMaxSteerAngle)<(StartReverseAngle/2))
                {
                    _Reverse=false;   
                }
            }
        }
        // Lidar rules run after the heading logic and override it: a front hit backs straight up,
        // and a rear hit, checked later, wins when both fire.
        if(_HitLidarFront)
        {
            _Reverse=true;
            SteerAngle=0;
        }
        if(_HitLidarRear)
        {
            _Reverse=false;
            SteerAngle=0;
        }
        if(!_Reverse) // Forward
        {
            // An obstacle on one front side only steers hard to the other side: front-left gives
            // +max, a right turn.
            if(_HitLidarFrontLeft && !_HitLidarFrontRight)
            {
                SteerAngle=WheelsMaxSteerAngle;
            }
            else if(_HitLidarFrontRight && !_HitLidarFrontLeft)
            {
                SteerAngle=-WheelsMaxSteerAngle;
            }

        }else // reverse
        {
            // In reverse, a hit on a left side shifts the angle 180 toward zero and a hit on a
            // right side mirrors it the way the reversing branch above does; both can apply in
            // turn.
            if((_HitLidarRearLeft||_HitLidarMiddleLeft))
            {
                SteerAngle+=(SteerAngle>0?-180:180);
            }
            if((_HitLidarRearRight||_HitLidarMiddleRight))
            {
                SteerAngle=-(SteerAngle+(SteerAngle>0?-180:180));
            }
        }

        if(_HitLidarRear&&_HitLidarRearLeft&&_HitLidarRearRight)
        {
            _Reverse=false;
            SteerAngle = 0;
        }
        // Boxed in on all three front rays wins over the rear check just above, since it runs
        // last.
        if(_HitLidarFront&&_HitLidarFrontLeft&&_HitLidarFrontRight)
        {
            _Reverse=true;
            SteerAngle = 0;
        }
        // The angle is clamped, then eased from the current front-left angle by Time.deltaTime; at
        // 60 fps about 1.7% of the gap closes per frame.
        SteerAngle =Mathf.LerpAngle(WheelFrontLCollider.steerAngle, Mathf.Clamp(SteerAngle,-WheelsMaxSteerAngle,WheelsMaxSteerAngle), Time.deltaTime);
        WheelFrontLCollider.steerAngle = SteerAngle;
        WheelFrontRCollider.steerAngle = SteerAngle;

    }

    void Accelerate()
    {
        float afbAngle=Mathf.Abs( Vector3.SignedAngle(Vector3.ProjectOnPlane(transform.forward,Vector3.up), Vector3.ProjectOnPlane(Agent.desiredVelocity,Vector3.up), Vector3.up));
        // Direction is -1 while reversing, otherwise +1, and multiplies every motor torque below.
        _ForwardAgentInput = _Reverse? -1:1;//Reverse priority

        Transmission6x6=_RoverRigidBody.velocity.magnitude<multyWHeelsHelpSpeed;
        var SimulateTournesurPlace=Transmission6x6 && !ActivateBreaks;
         // Front torque depends on the middle-left wheel touching ground; with MotorForce 5 and no
         // AddedForce each powered wheel gets ±5.
         WheelFrontLCollider.motorTorque = WheelMiddleLCollider.isGrounded&&!ActivateBreaks?_ForwardAgentInput * (MotorForce+AddedForce):0;
         WheelFrontRCollider.motorTorque = WheelMiddleLCollider.isGrounded&&!ActivateBreaks?_ForwardAgentInput * (MotorForce+AddedForce):0;

         // Middle and rear wheels push only at low speed and without brakes; each checks its own
         // contact.
         WheelMiddleLCollider.motorTorque = WheelMiddleLCollider.isGrounded &&(SimulateTournesurPlace)? _ForwardAgentInput * (MotorForce+AddedForce):0;
         WheelMiddleRCollider.motorTorque = WheelMiddleRCollider.isGrounded & (SimulateTournesurPlace)? _ForwardAgentInput * (MotorForce+AddedForce):0;

         WheelRearLCollider.motorTorque = WheelRearLCollider.isGrounded&(SimulateTournesurPlace)?_ForwardAgentInput * (MotorForce+AddedForce):0;
         WheelRearRCollider.motorTorque = WheelRearRCollider.isGrounded&(SimulateTournesurPlace)?_ForwardAgentInput * (MotorForce+AddedForce):0;




        // Braking is all-or-nothing: with MotorForce 5 every wheel gets 500 brake torque,
        // otherwise 0.
        WheelFrontLCollider.brakeTorque=(ActivateBreaks?1:0) * MotorForce*100;
        WheelFrontRCollider.brakeTorque=(ActivateBreaks?1:0) * MotorForce*100;

        WheelMiddleLCollider.brakeTorque=(ActivateBreaks?1:0) * MotorForce*100;
        WheelMiddleRCollider.brakeTorque=(ActivateBreaks?1:0) * MotorForce*100;

        WheelRearLCollider.brakeTorque=(ActivateBreaks?1:0) * MotorForce*100;
        WheelRearRCollider.brakeTorque=(ActivateBreaks?1:0) * MotorForce*100;

    }

    /// <summary>
    /// Assumes the agent's path has at least one corner, since the last one is indexed directly.
    /// Distance is straight-line to that corner, not along the path.
    /// </summary>
    void Navigate()
    {
        if(!Arrived)
        {
        ActivateBreaks=false;
        _RoverRigidBody.isKinematic=false;
        Vector3 point1=transform.position;
        Vector3 [] AllCorners=Agent.path.corners;
        Vector3 point2=AllCorners[AllCorners.Length-1]; 
        float DistanceToEnd=Vector3.Distance(point1,point2);
        // At 5 m/s the braking radius is 20 units, so the faster the rover goes, the earlier it
        // brakes.
        StopingDistance=_RoverRigidBody.velocity.magnitude*4;
        if(DistanceToEnd<StopingDistance)
        {
            ActivateBreaks=true;
            // Reduces the boost by the remainder of 20 divided by MotorForce: 0 at the default of
            // 5, 2 with MotorForce 6.
            AddedForce= AddedForce-((20%MotorForce));
        }
        if(DistanceToEnd<MinStopingDistance) // ArrivedBreak
        {
            ActivateBreaks=true;
            AddedForce=0;
            Arrived=true;
            state=STATES.ARRIVED;
        }
        }else
        {
            ActivateBreaks=true;
        }
        // The body is frozen only when braking and nearly stopped, so a braked rover still coasts
        // to under 2 before locking.
        _RoverRigidBody.isKinematic=ActivateBreaks&&_RoverRigidBody.velocity.magnitude<2;

    }

    //LIDAR
    void Lidar()
    {
        RaycastHit hit;
        // The shrink from OffRoadHelp can bring this to 0; the two middle rays below ignore it and
        // always use the base distance.
        float TotalRaycastDistance=raycastDistance+AddedRaycastDistance;
        _HitLidarFront= Physics.Raycast(LidarFront.position, LidarFront.TransformDirection(Vector3.forward), out hit, TotalRaycastDistance);
        DrawDebugRay(_HitLidarFront, LidarFront, hit);
        _HitLidarFrontLeft = Physics.Raycast(LidarFrontLeft.position, LidarFrontLeft.TransformDirection(Vector3.forward), out hit, TotalRaycastDistance);
        DrawDebugRay(_HitLidarFrontLeft, LidarFrontLeft, hit);
        _HitLidarFrontRight = Physics.Raycast(LidarFrontRight.position, LidarFrontRight.TransformDirection(Vector3.forward), out hit, TotalRaycastDistance);
        DrawDebugRay(_HitLidarFrontRight, LidarFrontRight, hit);
        _HitLidarMiddleLeft = Physics.Raycast(LidarMiddleLeft.position, LidarMiddleLeft.TransformDirection(Vector3.forward), out hit, raycastDistance);
        DrawDebugRay(_HitLidarMiddleLeft, LidarMiddleLeft, hit);
        _HitLidarMiddleRight = Physics.Raycast(LidarMiddleRight.position, LidarMiddleRight.TransformDirection(Vector3.forward), out hit, raycastDistance);
        DrawDebugRay(_HitLidarMiddleRight, LidarMiddleRight, hit);
        _HitLidarRear = Physics.Raycast(LidarRear.position, LidarRear.TransformDirection(Vector3.forward), out hit, TotalRaycastDistance);
        DrawDebugRay(_HitLidarRear, LidarRear, hit);
        _HitLidarRearLeft = Physics.Raycast(LidarRearLeft.position, LidarRearLeft.TransformDirection(Vector3.forward), out hit, TotalRaycastDistance);
        DrawDebugRay(_HitLidarRearLeft, LidarRearLeft, hit);
        _HitLidarRearRight = Physics.Raycast(LidarRearRight.position, LidarRearRight.TransformDirection(Vector3.forward), out hit, TotalRaycastDistance);
        DrawDebugRay(_HitLidarRearRight, LidarRearRight, hit);
    }
    void OffRoadHelp()
    {
        // The agent's facing differing from the rover's by more than 5 degrees while slower than 4
        // counts as stuck.
        if(Vector3.Angle(Agent.transform.forward,_RoverRigidBody.transform.forward) >5)
        {
            if(_RoverRigidBody.velocity.magnitude<4)
            {
                // Each stuck frame adds 10 to force, 0.001 to stiffness (wrapping back near 0
                // after about 1200 frames), and shortens the forward and rear rays by 0.01 down to
                // -raycastDistance.
                AddedForce+=10;
                AddedStiffness=(AddedStiffness+0.001f)%1.2f;
                AddedRaycastDistance=AddedRaycastDistance>-raycastDistance? AddedRaycastDistance-0.01f :-raycastDistance;
            }else{AddedForce=0;AddedStiffness=0;AddedRaycastDistance =0;}
            
        }else{AddedForce=0;AddedStiffness=0;AddedRaycastDistance=0;}
        // Starting from 0 at +10 per frame, this passes 15000 after about 1500 stuck frames; it
        // then toggles direction every frame until the boost resets, and Steer re-derives _Reverse
        // on the next frame.
        if(AddedForce>15000)
        {
            _Reverse=!_Reverse;
        }
    }
    //Simple api methods

    void DrawDebugRay(bool hadHit, Transform lidar, RaycastHit hit)
    {
        if (hadHit)
        {
            Debug.DrawRay(lidar.position, lidar.TransformDirection(Vector3.forward) * hit.distance, Color.red);
        }
        else
        {
            // Missed rays are drawn at the boosted length even for the middle lidars, which are
            // cast at the base length.
            Debug.DrawRay(lidar.position, lidar.TransformDirection(Vector3.forward) * (raycastDistance+AddedRaycastDistance), Color.yellow);
        }
    }
    void SetWheelsStiffness(float stiffNessValue)
    {
         // Create a wheel friction curve with the desired stiffness values
        WheelFrictionCurve friction = new WheelFrictionCurve();
        friction.extremumSlip = 0.01f; // Controls the slip at which the maximum force is applied
        friction.extremumValue = 1; // Controls the maximum force applied by the wheel
        friction.asymptoteSlip = 0.04f; // Controls the slip at which the force starts to level off
        friction.asymptoteValue = 0.6f; // Controls the force applied at the asymptote
        friction.stiffness = stiffNessValue; // Controls the stiffness of the wheel

        // Apply the friction curve to all wheels
        foreach (WheelCollider collider in GetComponentsInChildren<WheelCollider>())
        {
            collider.forwardFriction = friction;
            collider.sidewaysFriction = friction;
        }
    }

    void UpdateWheelPoses()
    {
        UpdateWheelPose(WheelFrontLCollider, WheelFrontLTransform);
        UpdateWheelPose(WheelFrontRCollider, WheelFrontRTransform);
        UpdateWheelPose(WheelMiddleLCollider, WheelMiddleLTransform);
        UpdateWheelPose(WheelMiddleRCollider, WheelMiddleRTransform);
        UpdateWheelPose(WheelRearLCollider, WheelRearLTransform);
        UpdateWheelPose(WheelRearRCollider, WheelRearRTransform);
    }

    void UpdateWheelPose(WheelCollider collider, Transform transform)
    {
        // Disabled colliders are skipped, so a broken wheel's mesh is left to its own Rigidbody.
        if (collider.enabled)
        {
        Vector3 _pos = transform.position;
        Quaternion _quat = transform.rotation;
        // GetWorldPose overwrites both outputs, so the initial values read above are not used.
        collider.GetWorldPose(out _pos, out _quat);
        transform.position = _pos;
        transform.rotation = _quat;
        }
        
    }

    void BreakWheel(WheelCollider wheelCollider,Transform wheelTransform,bool IsBroken)
    {
      if(IsBroken)
        {
            // Only acts on a state change: an already broken wheel is not thrown again, and a
            // whole one is not reset again.
            if(wheelCollider.enabled)
            {
                wheelCollider.enabled=false;
                wheelTransform.gameObject.GetComponent<MeshCollider>().enabled=true;
                wheelTransform.gameObject.GetComponent<Rigidbody>().isKinematic=false;

                wheelTransform.parent=null;
                // The loose wheel keeps the rover's velocity plus one unit along the rover's right
                // axis; transform here is the rover's, since the parameter is wheelTransform.
                wheelTransform.gameObject.GetComponent<Rigidbody>().velocity=gameObject.GetComponent<Rigidbody>().velocity+transform.right;
                wheelTransform.Rotate(new Vector3(0, 10, 0));
                wheelCollider.GetComponentInChildren<MeshCollider>().enabled=false;
                
                
            }
        }
        else
        {
            if(!wheelCollider.enabled)
            {
                wheelCollider.enabled=true;
                wheelTransform.gameObject.GetComponent<MeshCollider>().enabled=false;
                wheelTransform.gameObject.GetComponent<Rigidbody>().isKinematic=true;
                wheelCollider.GetComponentInChildren<MeshCollider>().enabled=true;
            }
        }
    }
    void SetAgentPosition(NavMeshAgent agent)
    {
        // The midpoint of the two front wheel colliders becomes the agent's position, and with it
        // the start of the path.
        agent.transform.position=(WheelFrontLCollider.transform.position+WheelFrontRCollider.transform.position)/2;
    }
    void RefreshVFX(VisualEffect effect, List<Vector3> points, Color color)
    {
        if (points.Count > 0 && effect != null)
        {
            // Each path corner becomes one float texel (x, y+1, z); the +1 lifts the drawn path
            // above the ground. A new texture is made on every call and replaces the last one.
            Texture2D _posTexture = new Texture2D(points.Count(), 1, TextureFormat.RGBAFloat, false);
            List<Color> posColor = new List<Color>();
            foreach (Vector3 point in points)
            {
                posColor.Add(new Color(point.x, point.y+1, point.z));
            }
            _posTexture.name = gameObject.name+ "_PositionMap";
            _posTexture.filterMode = FilterMode.Point;
            _posTexture.wrapMode = TextureWrapMode.Repeat;
            _posTexture.SetPixels(posColor.ToArray());
            _posTexture.Apply();
            Texture oldTex = effect.GetTexture("PositionMap");
            effect.SetTexture("PositionMap", _posTexture);
            // Only a texture made earlier by this method for this object is destroyed, since it
            // shares the name; a texture set elsewhere is kept.
            if (oldTex != null && oldTex != _posTexture && oldTex.name == _posTexture.name)
                Destroy(oldTex);
            // Tells the effect how many texels of the new texture hold path points.
            effect.SetInt("PositionCount", points.Count());
            effect.SetFloat("Set size", 0.05f);
            effect.SetVector4("Multiply color",(Vector4)(color*19.4f*255));
        }
    }

}
