/*
 * Shows or hides a room's roof and switches its lights and visual effects according to whether the
 * camera shows the inside and whether the reactor has power. Awake caches roof renderers, roof
 * colliders and light occluders. Initialization subscribes RefreshLightAndVFX to both values, and
 * OnDestroy unsubscribes it. RefreshLightAndVFX ignores its arguments and reads both values
 * afresh, so it can serve as the callback for either.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MimeRia.Room
{
    public class RoomView : DataMonoBehavior
    {
        public List<GameObject> RoofParents;
        public List<GameObject> RoofIgnore;
        public List<GameObject> ParentLightToIgnore;
        public List<GameObject> LightOccluderParents;
        public List<UnityEngine.VFX.VisualEffect> VFXAlwaysEnable;
        List<Renderer> RoofsRenderer = new List<Renderer>();
        List<Renderer> LightOccluders = new List<Renderer>();
        List<Collider> RoofColliders;
        int layerRoof = 13;
        int layerIgnoreRaycast = 2;
        [SerializeField]
        bool DisableOccludersOnRoof = true;
        bool removeLights = true;
        List<Light> _lightToIgnore;
        RoomController _refRoomController;

        public GameObject ParentShutDown;
        public void RefreshRoofRendering()
        {
            RefreshLightAndVFX(MimeRia.Camera.CameraData.Access.DisplayInside.Value);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            MimeRia.Camera.CameraData.Access.DisplayInside.UnRegisterEvent(RefreshLightAndVFX);
            StationManager.Access.RefReactor.Power.UnRegisterEvent(RefreshLightAndVFX);
        }
        public override void Awake()
        {
            base.Awake();
            // Roofs are hidden by disabling renderers rather than objects, so every listed parent
            // is made active here.
            foreach (var r in RoofParents) r.SetActive(true);
            RoofColliders = RoofParents.SelectMany(t => t.GetComponentsInChildren<Collider>(true)).ToList();
            LightOccluders.Clear();
            LightOccluders = LightOccluderParents.SelectMany(t => t.GetComponentsInChildren<Renderer>(true)).ToList();
            RoofsRenderer.Clear();
            // Renderers under RoofIgnore are left out of the cache, so they stay visible whatever
            // the camera shows.
            RoofsRenderer.AddRange(RoofParents.SelectMany(t => t.GetComponentsInChildren<Renderer>(true)).Where(s => !RoofIgnore.SelectMany(t => t.GetComponentsInChildren<Renderer>(true)).Contains(s)).ToList());
            // This first refresh already reads CameraData and the reactor power, so both must
            // exist when Awake runs.
            RefreshLightAndVFX(true, false);
        }
        public override void Initialization(bool newGame, DataManager dataManager)
        {
            base.Initialization(newGame, dataManager);
            _refRoomController = GetComponent<RoomController>();
            // Spatioculture lights and effects are never switched off. This has to run before the
            // first refresh below so they are switched back on.
            if (_refRoomController.RoomData != null && _refRoomController.RoomData.name == "Spatioculture") removeLights = false;
            RefreshRoofRendering();
            MimeRia.Camera.CameraData.Access.DisplayInside.RegisterEvent(RefreshLightAndVFX);
            StationManager.Access.RefReactor.Power.RegisterEvent(RefreshLightAndVFX);
        }
        public virtual void RefreshLightAndVFX(bool value = true, bool oldValue = false)
        {
            bool building = MimeRia.Camera.CameraData.Access.DisplayInside.Value;
            bool powerOut = !StationManager.Access.RefReactor.Power.Value;
            List<Light> lightsShutDown = new List<Light>();
            if (ParentShutDown != null) {
                lightsShutDown.AddRange(ParentShutDown.GetComponentsInChildren<Light>());
            }
            // Renderers destroyed since Awake cached them are skipped.
            RoofsRenderer.Where(r => r != null).ToList().ForEach(r =>
            {
                r.enabled = !building;
            });
            // In inside view, roof colliders move to layer 2, Unity's Ignore Raycast layer, so
            // raycasts pass through the hidden roof. Otherwise they go back to layerRoof.
            RoofColliders.ForEach(r => r.gameObject.layer = building ? layerIgnoreRaycast : layerRoof);
            _lightToIgnore = ParentLightToIgnore.SelectMany(g => g.GetComponentsInChildren<Light>()).ToList();
            foreach (var light in lightsShutDown)
            {
                // Lights under ParentShutDown are on only in inside view while the power is out.
                light.enabled = building && powerOut;
            }
            if (removeLights)
            {
                // All other lights and effects are on only in inside view with power. Lights under
                // ParentLightToIgnore and effects listed in VFXAlwaysEnable are never touched.
                foreach (var light in GetComponentsInChildren<Light>().Where(s => !_lightToIgnore.Contains(s) && !lightsShutDown.Contains(s))) light.enabled = building && !powerOut;
                foreach (var fx in GetComponentsInChildren<UnityEngine.VFX.VisualEffect>().Where(v => !VFXAlwaysEnable.Contains(v))) fx.enabled = building && !powerOut;
            }
            else
            {
                // With removeLights false, these lights and effects stay on whatever the view or
                // power.
                foreach (var light in GetComponentsInChildren<Light>().Where(s => !_lightToIgnore.Contains(s) && !lightsShutDown.Contains(s))) light.enabled = true;
                foreach (var fx in GetComponentsInChildren<UnityEngine.VFX.VisualEffect>().Where(v => !VFXAlwaysEnable.Contains(v))) fx.enabled = true;
            }
        }
    }
}
