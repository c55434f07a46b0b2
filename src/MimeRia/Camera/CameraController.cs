/*
 * Drives an orbiting camera each frame from player input. It moves a focus point (SphCam in
 * CameraData) across the map and keeps it inside the playable colliders. It sets the focus height
 * from stations, roofs or averaged terrain, and places the camera on a sphere around it from the
 * Phi and Theta angles and the smoothed zoom distance. Angles, zoom and position are all damped
 * toward targets with unscaled time, so the camera keeps moving while timeScale is 0. Coroutines
 * either glide the focus to a point or add a noise shake offset.
 */
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MimeRia;
using MimeRia.Camera;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.VFX;

namespace MimeRia.Camera
{
    public class CameraController : Singleton<CameraController>
    {
        /// <summary>
        /// Target angles in degrees that Update raises from mouse or key input and that
        /// CameraData's Phi and Theta are damped toward; Theta's target is clamped between _maxTilt
        /// and ThetaMaxAngle, Phi's is not clamped.
        /// </summary>
        public float _targetPhi { get; private set; }
        public float _targetTheta { get; private set; }
        /// <summary>
        /// Fractional zoom level damped toward the integer ZoomLevel; this is what CameraDistance
        /// receives, so distance glides between zoom steps instead of jumping.
        /// </summary>
        public float _smoothZoom { get; private set; }
        public VisualEffect QuakeDust;

        public LayerMask StationLayer;
        public LayerMask RoofLayer;
        public LayerMask TerrainLayer;
        public LayerMask CollisionLayer;
        public LayerMask HorsMapLayer;

        public float MinCamTerrainDtc;

        /// <summary>
        /// Divided by the current camera distance to derive AngleTiltDeg, the lowest elevation the
        /// camera position may take.
        /// </summary>
        [SerializeField] private float _hauteurMinimaleStation;
        [HeaderAttribute("réglage des lerps")]
        [SerializeField] private float _lerpTranslationXZ;
        [SerializeField] private float _lerpZoom;
        [SerializeField] private float _lerpRotation;
        [SerializeField] private float _lerpPowerCenterPlayer;

        /// <summary>
        /// Lower bound for the target elevation, in degrees; elevations below AngleTiltDeg do not
        /// lower the camera further but lift its look-at point instead.
        /// </summary>
        [SerializeField] private float _maxTilt = -70;
        [SerializeField] private float _lerpTranslationY;
        /// <summary>
        /// Colliders the focus is pulled back into when no HorsMapLayer surface lies below it; at
        /// least one is needed then, as Aggregate without a seed throws on an empty list.
        /// </summary>
        public List<Collider> CameraPlayableArea;

        [Space(15)]
        [Header("Caméra shake")]
        public Vector3 AmountCamShake = new Vector3(.3f, .3f, 0);
        public float SpeedCamShake = 5f;
        public float fadeInOutPartOfDuration = 0.5f;
        public AnimationCurve CurveIn = AnimationCurve.EaseInOut(0, 0, 1, 1);
        public AnimationCurve CurveOut = AnimationCurve.EaseInOut(0, 1, 1, 0);
        /// <summary>
        /// Offset written by ShakeRoutine and added to both the camera position and its look-at
        /// point.
        /// </summary>
        [SerializeField] private Vector3 CameraShake = new Vector3(0, 0, 0);

        public Transform TargetToCenter;
        public float CameraAccelerationOnShift;
        public float OffsetCollisionPower = 3f;

        [SpaceAttribute(10)]
        [HeaderAttribute("raycast terrain")]
        public bool moyennage;
        public float lengthMoyennage;
        public Vector3 GizmoCapsuleCollide;
        public float radiusSphCast = 3;

        private CameraData ModelCam;

        private bool _activeRotationCam;

        private Vector2 _mouseDelta;

        private Vector2 _rotationWithKeys;
        private Vector2 _mousePosition;
        private Vector2 _xzSpeed;
        private Vector2 _borderSpeed;
        private float _accellerationCamera;
        private float _uDeltaTime;
        private float _zoomCamBonusSpeed;
        private CustomVec3 SphCam { get => ModelCam.SphCam; }
        private CustomFloat Theta { get => ModelCam.Theta; }
        private CustomInt ZoomLevel { get => ModelCam.ZoomLevel; }


        private float _skyTiltVertical;

        /// <summary>
        /// Degrees-to-radians factor, π/180.
        /// </summary>
        float Deg2rad { get => 0.0174532924f; }

        private float _heightSphCam;
        /// <summary>
        /// Sine of the minimal station height over the current camera distance, scaled by 57.29578
        /// (180/π); a larger zoom distance gives a smaller angle.
        /// </summary>
        private float AngleTiltDeg { get => Mathf.Sin(_hauteurMinimaleStation / ModelCam.CameraDistance(_smoothZoom)) * 57.29578f; }

        private float phi;
        private float theta;
        private Vector3 _nextSphCam;
        private PlayerControls _playerControls;
        public LayerMask teste;
        public float OffsetCollision;

        public float LargeurInOut = 7;
        public override void Awake()
        {
            base.Awake();
            // CameraData must sit on the same GameObject; every angle, focus and zoom value below
            // is read from and written to it.
            ModelCam = GetComponent<CameraData>();
        }

        protected override void Start()
        {
            base.Start();
            // Copying the current zoom and angles as targets keeps the first frames from damping
            // toward zero.
            _smoothZoom = ZoomLevel.Get();
            _playerControls = Singleton<InputManager>.Access.InputControls;
            _targetTheta = ModelCam.Theta.Value;
            _targetPhi = ModelCam.Phi.Value;
        }

        private void Update()
        {

            _uDeltaTime = Time.unscaledDeltaTime;
            _zoomCamBonusSpeed = 1 + (ZoomLevel.Get() - 1) * ModelCam.AccelerationDeZoom / ModelCam.NumberOfZoom;
            // While input is ignored the method returns before any damping or placement, so the
            // camera and any shake offset stay where they are.
            if (Singleton<InputManager>.Access.IgnoreInput) { return; }
            //RECUPERATION
            _xzSpeed = _playerControls.Game.CameraTranslation.ReadValue<Vector2>();
            // Read as a float; only a value of exactly 1 counts as pressed, the same rule as the
            // acceleration read below.
            _activeRotationCam = _playerControls.Game.CamerarotationEnable.ReadValue<float>() == 1;
            _mouseDelta = _playerControls.Game.CameraMousedelta.ReadValue<Vector2>();
            _rotationWithKeys = _playerControls.Game.RotationWithKey.ReadValue<Vector2>();
            _mousePosition = _playerControls.Game.MousePosition.ReadValue<Vector2>();
            _accellerationCamera = _playerControls.Game.Cameraacceleration.ReadValue<float>() == 1 ? CameraAccelerationOnShift : 1f;


            //INPUTS
            if (_xzSpeed != Vector2.zero)
            {
                // Any manual translation cancels a running centering glide and stops following
                // TargetToCenter.
                StopCenterCoroutine();
                ModelCam.CameraLocked.Value = false;
            }
            _smoothZoom = UtilityClass.Damp(_smoothZoom, ZoomLevel.Get(), _lerpZoom, Time.unscaledDeltaTime);



            //BORDER DISPLACEMENT
            Singleton<InputManager>.Access.SetCamCursor(InputManager.CameraCursor.Normal);
            if (ModelCam.BorderDisplacement && !_activeRotationCam)
            {
                _borderSpeed = Vector2.zero;
                // Only one edge applies per frame, checked right, left, top, bottom, so in a
                // corner horizontal movement wins. BorderPercentLarger acts as a screen fraction
                // here: at 1920 px wide and 0.05, the right band starts at x = 1824.
                if (_mousePosition.x >= Screen.width * (1 - ModelCam.BorderPercentLarger) && _mousePosition.x <= Screen.width)
                {
                    _borderSpeed.x += 1; Singleton<InputManager>.Access.SetCamCursor(InputManager.CameraCursor.BorderRight);
                }
                else if (_mousePosition.x <= Screen.width * (ModelCam.BorderPercentLarger) && _mousePosition.x >= 0)
                {
                    _borderSpeed.x -= 1; Singleton<InputManager>.Access.SetCamCursor(InputManager.CameraCursor.BorderLeft);
                }

                else if (_mousePosition.y >= Screen.height * (1 - ModelCam.BorderPercentLarger) && _mousePosition.y <= Screen.height)
                {
                    _borderSpeed.y += 1; Singleton<InputManager>.Access.SetCamCursor(InputManager.CameraCursor.BorderTop);
                }
                else if (_mousePosition.y <= Screen.height * (ModelCam.BorderPercentLarger) && _mousePosition.y >= 0)
                {
                    _borderSpeed.y -= 1; Singleton<InputManager>.Access.SetCamCursor(InputManager.CameraCursor.BorderBottom);
                }
                if (_borderSpeed != Vector2.zero)
                {
                    StopCenterCoroutine();
                    _xzSpeed += _borderSpeed;
                }
            }

            //CFONVERSION EN VITESSE
            _xzSpeed *= ModelCam.TranslationKeySensi * _accellerationCamera;
            _xzSpeed += _xzSpeed * ModelCam.ZoomLevel.Value * ModelCam.AccelerationDeZoom;


            //ROTATION
            if (_activeRotationCam)
            {
                Singleton<InputManager>.Access.SetCamCursor(InputManager.CameraCursor.CamRotate);
                _targetTheta += _mouseDelta.y * ModelCam.RotationSensibilité;
                _targetPhi += _mouseDelta.x * ModelCam.RotationSensibilité;
            }
            if (_rotationWithKeys.x != 0)
            {
                _targetPhi += _rotationWithKeys.x * ModelCam.AccelerationRotationCameraWithKeys;
            }
            if (_rotationWithKeys.y != 0)
            {
                _targetTheta += _rotationWithKeys.y * ModelCam.AccelerationRotationCameraWithKeys;
            }

            if (_targetTheta > ModelCam.ThetaMaxAngle)
            {
                _targetTheta = ModelCam.ThetaMaxAngle;
            }
            if (_targetTheta < _maxTilt)
            {
                _targetTheta = _maxTilt;
            }

            ModelCam.Phi.Value = UtilityClass.Damp(ModelCam.Phi.Value, _targetPhi, _lerpRotation, _uDeltaTime);
            Theta.Value = UtilityClass.Damp(Theta.Value, _targetTheta, _lerpRotation, _uDeltaTime);

            //PARJT DE RONDEUR DE LA tERRE
            _skyTiltVertical = Theta.Value < AngleTiltDeg ? (Mathf.Tan((-Theta.Value + AngleTiltDeg) * Deg2rad)) * ModelCam.CameraDistance(_smoothZoom) : 0;

            //focuspos
            _heightSphCam = FocusHeight();
            // Locked mode follows TargetToCenter's X and Z. Otherwise the speed is rotated by the
            // camera's yaw so input is relative to where it faces: at yaw 0, x adds to X and y
            // adds to Z.
            if (ModelCam.CameraLocked.Value && TargetToCenter != null)
            {
                Vector3 TargetPos = TargetToCenter.position;
                _nextSphCam = new Vector3(TargetPos.x, _heightSphCam, TargetPos.z);
            }
            else
            {
                _nextSphCam = new Vector3(
                    SphCam.Value.x + (_xzSpeed.x * Mathf.Cos(-transform.eulerAngles.y * Deg2rad)) - (_xzSpeed.y * Mathf.Sin(-transform.eulerAngles.y * Deg2rad)),
                    _heightSphCam,
                    SphCam.Value.z + (_xzSpeed.x * Mathf.Sin(-transform.eulerAngles.y * Deg2rad)) + (_xzSpeed.y * Mathf.Cos(-transform.eulerAngles.y * Deg2rad))
                    );
            }

            // A ray from 150 above the proposed focus looks for HorsMapLayer; when none is hit,
            // the focus is snapped horizontally to the nearest point on the CameraPlayableArea
            // colliders, keeping its computed height.
            if (!Physics.Raycast(_nextSphCam + new Vector3(0.5f, 150, 0f), Vector3.down, out RaycastHit hit, 1000, HorsMapLayer))
            {
                // Times the snap and logs it; TimeSpan.Milliseconds is only the milliseconds
                // component of the span.
                System.DateTime dateStart1 = System.DateTime.Now;

                List<Vector3> closestPoints = new List<Vector3>();
                foreach (Collider cola in CameraPlayableArea)
                {
                    closestPoints.Add(cola.ClosestPoint(_nextSphCam));
                }

                // Keeps whichever per-collider closest point lies nearest the proposed focus.
                Vector3 closestPoint = closestPoints.Aggregate((x1, x2) => Vector3.Distance(x1, _nextSphCam) < Vector3.Distance(x2, _nextSphCam) ? x1 : x2);

                _nextSphCam = new Vector3(closestPoint.x, _nextSphCam.y, closestPoint.z);

                System.DateTime dateEnd1 = System.DateTime.Now;
                System.TimeSpan difference1 = dateEnd1.Subtract(dateStart1); // Calculating the difference in milliseconds
                Debug.Log("Duration in milliseconds: " + difference1.Milliseconds.ToString() + "");
            }

            // The focus glides toward the proposed point with separate rates for the horizontal
            // and vertical parts.
            SphCam.Value = UtilityClass.DampVec3inhoY(
                SphCam.Value,
                _nextSphCam,
                _lerpTranslationXZ,
                _lerpTranslationY,
                Time.unscaledDeltaTime);

            Vector3 sphCamPos = CameraPositionFromFocus(SphCam.Value);

            // Lifts the camera above obstacles. If a radius-3 sphere cast from 150 above hits
            // CollisionLayer within 150, four more casts offset 0.5 on X and Z are averaged with
            // it. The offset is that mean height minus the camera height, never below 0: camera at
            // y 20 and mean hit at 26 give 6.
            float offset = 0;
            if (Physics.SphereCast(sphCamPos + new Vector3(0, 150, 0), 3, Vector3.down, out RaycastHit hitCenter, 150, CollisionLayer))
            {
                Physics.SphereCast(sphCamPos + new Vector3(.5f, 150, 0), radiusSphCast, Vector3.down, out RaycastHit hitrigh, 1000, CollisionLayer);
                Physics.SphereCast(sphCamPos + new Vector3(-.5f, 150, 0), radiusSphCast, Vector3.down, out RaycastHit hitLeft, 1000, CollisionLayer);
                Physics.SphereCast(sphCamPos + new Vector3(0f, 150, .5f), radiusSphCast, Vector3.down, out RaycastHit hitUp, 1000, CollisionLayer);
                Physics.SphereCast(sphCamPos + new Vector3(0f, 150, -.5f), radiusSphCast, Vector3.down, out RaycastHit hitBot, 1000, CollisionLayer);
                offset = -sphCamPos.y + ((hitCenter.point.y + hitrigh.point.y + hitLeft.point.y + hitUp.point.y + hitBot.point.y) / 5);
                if (offset < 0) { offset = 0; }
            }


            // Eases toward the offset by unscaledDeltaTime × OffsetCollisionPower of the gap per
            // frame: 0.016 × 3 closes about 5%.
            OffsetCollision = Mathf.Lerp(OffsetCollision, offset, Time.unscaledDeltaTime * OffsetCollisionPower);

            // The camera is placed from the lifted focus but looks at the unlifted focus plus sky
            // tilt, so a lift also angles the view further down.
            transform.position = CameraPositionFromFocus(SphCam.Value + new Vector3(0, OffsetCollision, 0)) + CameraShake;
            transform.LookAt(SphCam.Value + new Vector3(0, _skyTiltVertical, 0) + CameraShake);

        }
        #region METHODS
        /// <summary>
        /// Accepts only steps of +1 or -1 and keeps ZoomLevel within 1..NumberOfZoom; any other
        /// input, or a step past a bound, does nothing.
        /// </summary>
        public void CameraZoom(int zoom)
        {
            if (zoom != 1 && zoom != -1) { return; }
            if (zoom == -1 && ZoomLevel.Get() <= 1) { return; }
            if (zoom == 1 && ZoomLevel.Get() >= ModelCam.NumberOfZoom) { return; }
            ZoomLevel.Value += zoom;
        }
        /// <summary>
        /// Glides the focus to position's X and Z, optionally setting DisplayInsideBtn and
        /// unlocking follow first; a running glide is stopped so only one runs.
        /// </summary>
        public void CenterCamera(Vector3 position, bool removeCharCenter = false, bool overrideDisplayInside = false, bool displayInside = false)
        {
            if (overrideDisplayInside)
            {
                ModelCam.DisplayInsideBtn.Value = displayInside;
            }
            if (removeCharCenter)
            {
                ModelCam.CameraLocked.Value = false;
            }
            StopCenterCoroutine();
            StartCoroutine(MooveCameraSomeWhere(position));
        }

        [EasyButtons.Button]
        public void ShakeCamera(float length, float magnitude)
        {
            // Maps magnitude to amplitude 0.2 plus 0.1 per unit above 4, capped at 1.2 with no
            // lower cap: magnitude 6 gives 0.4, 14 or more gives 1.2. The routine runs on
            // CameraData, so StopCenterCoroutine, which stops only this component's coroutines,
            // leaves it going.
            float mul = 0.2f + (magnitude - 4) * 0.1f; if (mul > 1.2f) { mul = 1.2f; }
            AmountCamShake = new Vector3(mul, mul, 0);
            ModelCam.StartCoroutine(ShakeRoutine(length));
        }
        private IEnumerator ShakeRoutine(float length)
        {
            // Counts down in unscaled time; while timeScale is 0 neither the countdown nor the
            // offset changes, but the loop keeps yielding.
            float time = length;
            while (time > 0)
            {
                if (Time.timeScale != 0)
                {
                    time -= Time.unscaledDeltaTime;
                    // Each frame the offset is pulled 0.02 toward zero before Perlin noise centred
                    // on 0 (about ±0.5) is added along the camera's right and up, so it wanders
                    // but stays bounded.
                    CameraShake = Vector3.MoveTowards(CameraShake, Vector3.zero, 0.02f);

                    // With f = fadeInOutPartOfDuration, the first f/2 of the duration is weighted
                    // by CurveIn, the last f/2 by CurveOut, the middle at full amplitude. With
                    // length 2 and f 0.5: fade in while time > 1.5, full until 0.5, then fade out.
                    // The curves are sampled at the elapsed fraction, so here CurveIn sees 0 to
                    // 0.25 and CurveOut 0.75 to 1.
                    if (time > length - (length * fadeInOutPartOfDuration / 2))
                    {
                        CameraShake +=
                            (Mathf.PerlinNoise(time * SpeedCamShake, time * SpeedCamShake * 2) - 0.5f) * AmountCamShake.x * CurveIn.Evaluate(1 - (time / length)) * transform.right +
                            (Mathf.PerlinNoise((time * SpeedCamShake * 2), time * SpeedCamShake) - 0.5f) * AmountCamShake.y * CurveIn.Evaluate(1 - (time / length)) * transform.up;
                    }
                    else if (time > length * fadeInOutPartOfDuration / 2)
                    {
                        CameraShake +=
                           (Mathf.PerlinNoise(time * SpeedCamShake, time * SpeedCamShake * 2) - 0.5f) * AmountCamShake.x * transform.right +
                           (Mathf.PerlinNoise((time * SpeedCamShake * 2), time * SpeedCamShake) - 0.5f) * AmountCamShake.y * transform.up;
                    }
                    else if (time > 0)
                    {
                        CameraShake +=
                          (Mathf.PerlinNoise(time * SpeedCamShake, time * SpeedCamShake * 2) - 0.5f) * AmountCamShake.x * CurveOut.Evaluate(1 - (time / length)) * transform.right +
                          (Mathf.PerlinNoise((time * SpeedCamShake * 2), time * SpeedCamShake) - 0.5f) * AmountCamShake.y * CurveOut.Evaluate(1 - (time / length)) * transform.up;
                        // During the fade-out the offset is pulled a further 0.2 toward zero each
                        // frame.
                        CameraShake = Vector3.MoveTowards(CameraShake, Vector3.zero, 0.2f);
                    }
                }
                yield return null;
            }
            // After the countdown, any leftover offset returns to zero at 0.05 per frame.
            while (CameraShake != Vector3.zero)
            {
                CameraShake = Vector3.MoveTowards(CameraShake, Vector3.zero, 0.05f);
                yield return null;
            }
        }
        /// <summary>
        /// Spherical placement: Phi is the horizontal angle and Theta the elevation, clamped to at
        /// least AngleTiltDeg. Theta 90° puts the camera CameraDistance(_smoothZoom) straight above
        /// focus; Theta 0 and Phi 0 put it that far along +X. Also overwrites the phi and theta
        /// fields.
        /// </summary>
        private Vector3 CameraPositionFromFocus(Vector3 focus)
        {
            phi = ModelCam.Phi.Get() * Deg2rad;

            theta = Theta.Get() < AngleTiltDeg ? AngleTiltDeg : Theta.Get();
            theta *= Deg2rad;
            return focus + ModelCam.CameraDistance(_smoothZoom) * new Vector3(Mathf.Cos(phi) * Mathf.Cos(theta), Mathf.Sin(theta), Mathf.Sin(phi) * Mathf.Cos(theta));
        }
        #endregion

        #region couroutine
        private void StopCenterCoroutine()
        {
            // Stops every coroutine started on this component, which ends a centering glide;
            // shakes run on CameraData and are unaffected.
            StopAllCoroutines();
        }
        private IEnumerator MooveCameraSomeWhere(Vector3 position)
        {
            float securityTime = 0;
            // Runs for at least 0.3 s, then until both X and Z are within 0.01 of the target or
            // the camera becomes locked.
            while (((Mathf.Abs(position.x - SphCam.Get().x) > 0.01) || (Mathf.Abs(position.z - SphCam.Get().z) > 0.01)) && !ModelCam.CameraLocked.Value || securityTime < 0.3f)
            {
                securityTime += Time.unscaledDeltaTime;
                // Damps X and Z toward the target while keeping the focus's current Y. This
                // resumes after Update each frame, and the next Update builds its proposed focus
                // from the moved value, so the glide is kept.
                SphCam.Set(UtilityClass.DampVec3(SphCam.Get(), new Vector3(position.x, SphCam.Get().y, position.z), _lerpPowerCenterPlayer, Time.unscaledDeltaTime));
                yield return null;
            }
        }
        #endregion

        /// <summary>
        /// Returns the focus height and sets CameraInsideStation and the FMOD ZoneType parameter.
        /// The station surface is StationLayer when DisplayInsideBtn is true, RoofLayer otherwise;
        /// a direct hit below the focus returns that surface's height with inside value 1.
        /// </summary>
        public float FocusHeight()
        {
            if (Physics.Raycast(SphCam.Value + new Vector3(0, 50, 0), Vector3.down, out RaycastHit hitItn, 100, ModelCam.DisplayInsideBtn.Value ? StationLayer : RoofLayer))
            {
                FMODUnity.RuntimeManager.StudioSystem.setParameterByName("parameter:/Logic/ZoneType", 1);
                ModelCam.CameraInsideStation.Value = 1;
                return hitItn.point.y;
            }
            else //hors station
            {
                FMODUnity.RuntimeManager.StudioSystem.setParameterByName("parameter:/Logic/ZoneType", 0);
                Physics.Raycast(SphCam.Value + new Vector3(0, 500, 0), Vector3.down, out RaycastHit hitTer, 1000, TerrainLayer);

                float altTer = hitTer.point.y;

                float altFac = 1f;
                float altSta = 0;
                // Near a station, a capsule of radius LargeurInOut finds the collider. The
                // horizontal distance from the focus to its closest point, over LargeurInOut and
                // clamped to 0..1, blends the heights. At LargeurInOut 7 and 3.5 away, altFac is
                // 0.5: height midway between terrain and station, inside value 0.5.
                if (Physics.CapsuleCast(SphCam.Value + new Vector3(0, 100, 0), SphCam.Value + new Vector3(0, 200, 0), LargeurInOut, Vector3.down, out RaycastHit hitSta, 400, ModelCam.DisplayInsideBtn.Value ? StationLayer : RoofLayer))
                {
                    Vector3 closestPoint = hitSta.collider.ClosestPoint(SphCam.Value);
                    GizmoCapsuleCollide = closestPoint;

                    altFac = Vector3.Distance(closestPoint, new Vector3(SphCam.Value.x, closestPoint.y, SphCam.Value.z)) / LargeurInOut;
                    altFac = Mathf.Clamp(altFac, 0, 1);
                    altSta = closestPoint.y;
                    ModelCam.CameraInsideStation.Value = 1 - altFac;
                }
                else
                {
                    ModelCam.CameraInsideStation.Value = 0;
                    // Away from stations, eight extra terrain rays at ±lengthMoyennage and ±1.5 ×
                    // lengthMoyennage on X and Z are always cast. Only when moyennage is set is
                    // the height the mean of all nine samples; otherwise the centre sample alone
                    // is used.
                    Physics.Raycast(SphCam.Value + new Vector3(lengthMoyennage, 50, 0), Vector3.down, out RaycastHit hitTer1, 1000, TerrainLayer);
                    Physics.Raycast(SphCam.Value + new Vector3(-lengthMoyennage, 50, 0), Vector3.down, out RaycastHit hitTer2, 1000, TerrainLayer);
                    Physics.Raycast(SphCam.Value + new Vector3(0, 50, lengthMoyennage), Vector3.down, out RaycastHit hitTer3, 1000, TerrainLayer);
                    Physics.Raycast(SphCam.Value + new Vector3(0, 50, -lengthMoyennage), Vector3.down, out RaycastHit hitTer4, 1000, TerrainLayer);

                    Physics.Raycast(SphCam.Value + new Vector3(lengthMoyennage * 1.5f, 50, 0), Vector3.down, out RaycastHit hitTer5, 1000, TerrainLayer);
                    Physics.Raycast(SphCam.Value + new Vector3(-lengthMoyennage * 1.5f, 50, 0), Vector3.down, out RaycastHit hitTer6, 1000, TerrainLayer);
                    Physics.Raycast(SphCam.Value + new Vector3(0, 50, lengthMoyennage * 1.5f), Vector3.down, out RaycastHit hitTer7, 1000, TerrainLayer);
                    Physics.Raycast(SphCam.Value + new Vector3(0, 50, -lengthMoyennage * 1.5f), Vector3.down, out RaycastHit hitTer8, 1000, TerrainLayer);



                    altTer = moyennage ?
                        (altTer + hitTer1.point.y + hitTer2.point.y + hitTer3.point.y + hitTer4.point.y
                        + hitTer5.point.y + hitTer6.point.y + hitTer7.point.y + hitTer8.point.y) / 9
                        : altTer
                        ;


                }


                // With altFac 1 and altSta 0, as when no station is near, this is just the terrain
                // height.
                return (altTer * altFac) + (altSta * (1 - altFac));

            }



        }
        /// <summary>
        /// Marks the last closest station point found by FocusHeight.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(GizmoCapsuleCollide, 0.5f);

        }

    }
}
