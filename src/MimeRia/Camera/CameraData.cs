/*
 * Holds the camera's shared state: live values the controller writes (focus, angles, zoom,
 * inside-station factor, lock and display flags) and design tuning it reads. Each frame it derives
 * DisplayInside, true only when CameraInsideStation is nonzero and DisplayInsideBtn is set,
 * writing it only when it differs.
 */
using UnityEngine;

namespace MimeRia.Camera
{
    public class CameraData : Singleton<CameraData>
    {
        [CenteredHeader("REAL TIME DATA")]
        public CustomVec3 SphCam;
        public CustomFloat Phi;
        public CustomFloat Theta;
        public CustomInt ZoomLevel;
        public CustomFloat CameraInsideStation;
        public CustomBool CameraLocked;
        public CustomBool DisplayInsideBtn;
        public CustomBool DisplayInside;

        public Vector3 ClosestVisualRelay;


        [CenteredHeader("GAME DESIGN")]

        public float TranslationKeySensi;
        public float AccelerationDeZoom;
        public float BorderPercentLarger;
        public bool BorderDisplacement;

        [Space(30)]
        public int NumberOfZoom;
        public float ZoomMinDistance;
        public float ZoomMaxDistance;
        public float ThetaMaxAngle;
        [Space(30)]
        public float RotationSensibilité;
        public float AccelerationRotationCameraWithKeys;

        #region Methods
        public float BorderRatioLarger { get => BorderPercentLarger / 100; }
        public float ZoomRatio { get => (float)ZoomLevel.Value / (float)NumberOfZoom; }
        /// <summary>
        /// Linear in zoom level, with level 1 at ZoomMinDistance: from 10 to 50 over 4 levels,
        /// level 3 gives 10 + 10 × 2 = 30 and level 4 gives 40.
        /// </summary>
        public float CameraDistance(float zoomLevel) { return ZoomMinDistance + ((ZoomMaxDistance - ZoomMinDistance) / NumberOfZoom) * (zoomLevel - 1); }

        private void Update()
        {
            RefreshDisplayStation();

        }
        #endregion
        public void RefreshDisplayStation() {
            bool b = (CameraInsideStation.Value == 0 || DisplayInsideBtn.Value == false) ? false : true;
            if (DisplayInside.Value != b)
            {
                DisplayInside.Value = b;
            }
        }
    }
}
