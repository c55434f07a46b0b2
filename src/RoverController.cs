/*
 * Drives a vehicle built on six WheelColliders. Every physics step it reads input, steers and
 * powers the two front wheels, then copies collider poses onto the visible wheel transforms. The
 * input values in _horizontalInput and _verticalInput are shared by the steering and torque steps,
 * so they are read first.
 */
using UnityEngine;

public class RoverController : MonoBehaviour
{
    [SerializeField] private WheelCollider _wheelFrontL;
    [SerializeField] private WheelCollider _wheelFrontR;
    [SerializeField] private WheelCollider _wheelMiddleR;
    [SerializeField] private WheelCollider _wheelMiddleL;
    [SerializeField] private WheelCollider _wheelRearL;
    [SerializeField] private WheelCollider _wheelRearR;

    [SerializeField] private Transform _transFrontL;
    [SerializeField] private Transform _transFrontR;
    [SerializeField] private Transform _transMiddle;
    [SerializeField] private Transform _transRear;

    private float _horizontalInput;
    private float _verticalInput;
    private float _steeringAngle;

    public float maxSteerAngle = 30;
    public float motorForce = 50;
    [SerializeField] private float _acceleration;

    private void FixedUpdate()
    {
        GetInput();
        Steer();
        Accelerate();
        UpdateWheelPoses();
    }

    public void GetInput()
    {
    }

    private void Steer()
    {
        // Steering scales linearly with input: with maxSteerAngle 30, an input of 0.5 turns both
        // front wheels 15 degrees.
        _steeringAngle = maxSteerAngle * _horizontalInput;
        _wheelFrontL.steerAngle = _steeringAngle;
        _wheelFrontR.steerAngle = _steeringAngle;
    }

    private void Accelerate()
    {
        // Only the front wheels receive motor torque, equal to the vertical input times
        // motorForce.
        _wheelFrontL.motorTorque = _verticalInput * motorForce;
        _wheelFrontR.motorTorque = _verticalInput * motorForce;
    }

    private void UpdateWheelPoses()
    {
        UpdateWheelPose(_wheelFrontL, _transFrontL);
        UpdateWheelPose(_wheelFrontR, _transFrontR);
        UpdateWheelPose(_wheelMiddleR, _transMiddle);
        UpdateWheelPose(_wheelRearR, _transRear);
    }

    private void UpdateWheelPose(WheelCollider _collider, Transform _transform)
    {
        Vector3 _pos;
        Quaternion _quat;

        // GetWorldPose returns the wheel's simulated world position and rotation, including
        // suspension travel and spin.
        _collider.GetWorldPose(out _pos, out _quat);

        _transform.position = _pos;
        _transform.rotation = _quat;
    }
}
