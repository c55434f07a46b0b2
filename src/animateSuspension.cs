/*
 * Each frame, each of the six suspension arm transforms is pinned to its anchor and turned toward
 * its wheel collider's pose, shifted up along the collider by its suspension distance, so the
 * visible arms follow the simulated wheels. The front wheels pass a sign of 1 and the middle and
 * rear wheels pass -1, which reverses the direction each arm faces.
 */
using UnityEngine;

public class animateSuspension : MonoBehaviour
{
    #region VARIABLES
    [Header("__Wheel Colliders")]
    public WheelCollider WheelFrontLCollider = new WheelCollider();
    public WheelCollider WheelMiddleLCollider = new WheelCollider();
    public WheelCollider WheelRearLCollider = new WheelCollider();
    public WheelCollider WheelFrontRCollider = new WheelCollider();
    public WheelCollider WheelMiddleRCollider = new WheelCollider();
    public WheelCollider WheelRearRCollider = new WheelCollider();

    [Header("__Anchor Transforms")]
    public Transform AnchorlFrontLTransform;
    public Transform AnchorMiddleLTransform;
    public Transform AnchorRearLTransform;
    public Transform AnchorFrontRTransform;
    public Transform AnchorMiddleRTransform;
    public Transform AnchorRearRTransform;

    [Header("__Axis Transforms")]
    public Transform AxisFrontLTransform;
    public Transform AxisMiddleLTransform;
    public Transform AxisRearLTransform;
    public Transform AxisFrontRTransform;
    public Transform AxisMiddleRTransform;
    public Transform AxisRearRTransform;
    #endregion VARIABLES
    #region UNITY_FUNCTIONS
    void Start()
    {
       
    }
    void Update()
    {
        fixPosition(WheelFrontLCollider, AnchorlFrontLTransform, AxisFrontLTransform, 1);
        fixPosition(WheelFrontRCollider, AnchorFrontRTransform, AxisFrontRTransform, 1);
        fixPosition(WheelRearLCollider, AnchorRearLTransform, AxisRearLTransform, -1);
        fixPosition(WheelMiddleLCollider, AnchorMiddleLTransform, AxisMiddleLTransform, -1);
        fixPosition(WheelMiddleRCollider, AnchorMiddleRTransform, AxisMiddleRTransform, -1);
        fixPosition(WheelRearRCollider, AnchorRearRTransform, AxisRearRTransform, -1);
    }
    #endregion UNITY_FUNCTIONS
    #region PERSONNAL_FUNCTIONS
    void fixPosition(WheelCollider _wheel, Transform _anchor, Transform _axis, int signe)
    {
        // Disabled colliders are skipped, which leaves the arm at its last pose.
        if (_wheel.enabled)
        {

            Vector3 _position;
            Quaternion _rotation;
            _wheel.GetWorldPose(out _position, out _rotation);
            // The axis moves to the anchor first, so it pivots from the anchor's position.
            _axis.position = _anchor.position;
            _position = _position + ((_wheel.suspensionDistance) * _wheel.transform.up);
            Vector3 _axisdirection = (_position - _anchor.position);
            // Removing the component along the wheel's right axis keeps the arm turning only in
            // the wheel's up-forward plane; for example, (1, 2, 3) with right (1, 0, 0) becomes
            // (0, 2, 3).
            _axisdirection = Vector3.ProjectOnPlane(_axisdirection, _wheel.transform.right);
            Debug.DrawLine(_axis.position, _axis.position + _axisdirection, Color.white);
            // A sign of -1 points the arm's forward away from the wheel target.
            _axis.forward = signe * _axisdirection.normalized;
        }
    }
    #endregion PERSONNAL_FUNCTIONS
}
