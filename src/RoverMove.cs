/*
 * Drives a NavMesh rover. RefreshPath computes a route and hands it to the agent. UpdateRover then
 * fits the cabin to the terrain, measures speed from frame-to-frame displacement, spins the
 * wheels, and steers and pushes the body forward itself. Steering clamps the angle toward the
 * agent's desired velocity. Movement replaces the agent's velocity with motion along the rover's
 * own forward axis.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using MimeRia;
using MimeRia.Character;
using MimeRia.Engine;
using UnityEngine.Events;
using TMPro;

public class RoverMove : ControllerEngine
{
    [SerializeField] private Vector3 wheelRotationSpeed = new Vector3(120, 0, 0);
    [SerializeField]
    private float wheelDirectionSpeed = 2f;
    [SerializeField] private float roverSpeed = 0.3f;
    [SerializeField]
    private NavMeshAgent agent;
    [SerializeField]
    private Transform cabin;
    public float cabinOffset = 0.1f, frontWheelOffset = 1.2f;
    [Tooltip("Vitesse à laquelle la cabine s'oriente par rapport au terrain")]
    [SerializeField]
    private float cabinTilt = 1.5f;
    [Tooltip("Autoriser la cabine a s'orienter sur les côtés")]
    [SerializeField]
    private bool cabinTiltSide = true;
    [SerializeField]
    private Transform[] wheels;
    [SerializeField] private Transform[] slopRefs;
    [SerializeField] private Transform refHeight;
    private Transform transmissionL, transmissionR;
    private NavMeshPath currentPath;
    private RaycastHit hit;
    
    public float currentSpeed;
    private Vector3 lastPosition;

    private Vector3 slopeDirectionFront, slopeDirectionSide;
    private Quaternion desiredRotation;

    public Transform StartTargetPosition;

    protected override void Start()
    {
        base.Start();
    }

    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
    {
        List<ActionButton> Cases = new List<ActionButton>();

        // Offers a single action button; its action only writes a debug log.
        Cases.Add(new ActionButton("WORK IN PROGRESS", character, actionTarget, () => false, null, () =>
        {
            Debug.Log("test2");
        }));


        return Cases;
    }



    void Update()
    {
    }

    public void RefreshPath(Vector3 destination)
    {
        // The path object is created once and reused on later calls.
        if (currentPath == null) currentPath = new NavMeshPath();
        // If no path can be calculated, the agent keeps its previous path and stopped state.
        if (!agent.CalculatePath(destination, currentPath)) return;
        agent.path = currentPath;
        agent.isStopped = false;
    }

    void UpdateRover()
    {
        //Pilotage du rover
        CabinOrientation();

        if (!agent.hasPath) return; //Si il n'y a pas de chemin on arrête la fonction
        // This is displacement per call scaled by 100, not per second; moving 0.004 units since
        // the last call gives 0.4.
        currentSpeed = ((transform.position - lastPosition).magnitude) * 100;

        lastPosition = transform.position;

        //Rotation des roues
        WheelRotation();

        //Rotation du rover
        RoverRotation();
    }

    void CabinOrientation()
    {
        float globalX = 0, globalY = 0, globalZ = 0, globalPosition = 0;
        
        desiredRotation = Quaternion.identity;
        
        // The sums below are divided by this fixed 3, not by slopRefs.Length, so they are plain
        // means only with three slope references.
        int amountRef = 3;
        foreach (Transform slopRef in slopRefs)
        {
            
            // The ray starts 5 units above each reference point and looks up to 50 units straight
            // down.
            if (Physics.Raycast(slopRef.position+Vector3.up*5, -Vector3.up*10, out hit, 50))
            {
                // The double cross product projects transform.forward onto the ground plane,
                // because (n×f)×n = f − n(f·n) for a unit normal. The same is done for
                // transform.right on the next line.
                slopeDirectionFront = Vector3.Cross(Vector3.Cross(hit.normal, transform.forward), hit.normal).normalized;
                slopeDirectionSide = Vector3.Cross(Vector3.Cross(hit.normal, transform.right), hit.normal).normalized;
                
                // Pitch is the signed angle from forward to its ground projection about the right
                // axis; on flat ground it is 0.
                globalX += Vector3.SignedAngle(transform.forward, slopeDirectionFront, transform.right);
                globalZ += cabinTiltSide ? Vector3.SignedAngle(transform.right, slopeDirectionSide, transform.forward) : 0;
                // The rover's own yaw is summed once per reference, so averaging keeps the current
                // heading.
                globalY += transform.rotation.eulerAngles.y;
                globalPosition += hit.point.y;
            }
            else
            {
                Debug.LogError("Le rover ne peut pas raycast le sol");
                // A missed raycast returns before anything is applied, so the cabin and wheels
                // hold their last pose that frame.
                return;
            }
        }
        
        desiredRotation = Quaternion.Euler(globalX/amountRef, globalY/amountRef, globalZ/amountRef);
        // Height eases toward the mean ground height plus cabinOffset. At deltaTime 0.02 and
        // cabinTilt 1.5, it closes 3% of the gap per frame.
        cabin.position = Vector3.Lerp(cabin.position, new Vector3(cabin.position.x, globalPosition/amountRef+cabinOffset, cabin.position.z), Time.deltaTime * cabinTilt);
        cabin.rotation = Quaternion.Slerp(cabin.rotation, desiredRotation, Time.deltaTime * cabinTilt);

        foreach (Transform wheel in wheels)
        {
            // Each wheel's parent eases toward the same terrain rotation as the cabin.
            wheel.parent.transform.rotation = Quaternion.Lerp(wheel.parent.transform.rotation, desiredRotation, Time.deltaTime * cabinTilt);
        }
    }

    void RoverRotation()
    {
        float maxTurnAngle = 30f;
        Vector3 desiredDirection = agent.desiredVelocity.normalized;

        float turnAngle = Vector3.SignedAngle(transform.forward, desiredDirection, transform.up);
        // Steering is limited to ±30°; a desired direction 50° to the right steers at 30°.
        turnAngle = Mathf.Clamp(turnAngle, -maxTurnAngle, maxTurnAngle);
        
        transmissionL.rotation = Quaternion.Lerp(transmissionL.rotation, transmissionL.rotation * Quaternion.Euler(0f, turnAngle, 0f), Time.deltaTime * wheelDirectionSpeed);
        transmissionR.rotation = Quaternion.Lerp(transmissionR.rotation, transmissionR.rotation * Quaternion.Euler(0f, turnAngle, 0f), Time.deltaTime * wheelDirectionSpeed);

        // Inside the stopping distance, only the transmissions keep steering; the body no longer
        // turns or moves.
        if (agent.remainingDistance < agent.stoppingDistance) return;
        
        // The turn per frame is turnAngle × angularSpeed × deltaTime; for example, 10° × 2 × 0.02
        // s turns 0.4°.
        transform.Rotate(Vector3.up, turnAngle * agent.angularSpeed * Time.deltaTime);
        
        // Zeroing the agent's velocity and moving along transform.forward makes the rover drive
        // where it faces, following the path only through its turning.
        agent.velocity = Vector3.zero;
        agent.Move(transform.forward * Time.deltaTime * agent.speed);
    }

    void WheelRotation()
    {
        // currentSpeed is a magnitude, so only zero skips the spin.
        if (currentSpeed <= 0) return;
        
        for (int i = 0; i < wheels.Length; i++)
        {
            // Spin scales with measured speed, and the −1 reverses the direction given by
            // wheelRotationSpeed.
            wheels[i].Rotate(wheelRotationSpeed * currentSpeed * Time.deltaTime * -1);
        }
    }


}
