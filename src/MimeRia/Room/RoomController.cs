/*
 * A room that holds engine slots and walls and runs the engine placement flow.
 * EnableEnginePhantoms stores the chosen prefab and callback and shows placement on matching free
 * slots. OnSelectionEmplacement then pays, hides the phantoms and starts the chosen slot at
 * progress 0. Installing the room also registers its vision markers with CameraInterference and
 * installs the engines that come with it.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using MimeRia.Engine;
using MimeRia.Camera;
using MimeRia.Slot;

namespace MimeRia.Room
{
    public class RoomController : ConstructibleRoom
    {
        public ControllerTerminal RefTerminal => GetComponentInChildren<ControllerTerminal>();
        public List<WallController> Walls;
        [SerializeField]
        protected List<Transform> BalisesVision;
        public float Size = 1;
        public List<ControllerEngine> EngineInstalledWithRoom;
        public CustomFloat Oxygen = new CustomFloat(0);

        public List<RoomSlot> SlotsRoom;

        /// <summary>
        /// A slot counts as pending while its Progress is neither −1 nor 100;
        /// OnSelectionEmplacement starts it at 0.
        /// </summary>
        public RoomSlot PendingEngineRoom => SlotsRoom.Find(x => x.Progress.Value != -1 && x.Progress.Value != 100);
        public RoomSlot PendingUpgradeEngineRoom => SlotsRoom.Find(x => x.Progress.Value == 100 && x.InstalledEngine.IsUpgradeInConstruction);

        public List<ControllerEngine> AllInstalledEngine => SlotsRoom.FindAll(s => s.InstallationDone).Select(s => s.InstalledEngine).ToList();
        public List<Light> Lights;
        public List<Light> LightsShutDown;
        public override void Initialization(bool newGame, DataManager dataManager)
        {
            Walls = GetComponentsInChildren<WallController>().ToList();
            base.Initialization(newGame, dataManager);
            // The object named "HUB" installs itself with no model. The override below then skips
            // the base install and only registers markers and engines.
            if (gameObject.name == ("HUB")) InstallRoom(null);
        }
        public override void Save(DataManager dataManager)
        {
            base.Save(dataManager);
        }

        public override void InstallRoom(ModelRoom modelRoom)
        {
            if (modelRoom != null) base.InstallRoom(modelRoom);
            if (BalisesVision.Count > 0) CameraInterference.Access.AddBalise(BalisesVision);
            foreach (var engine in EngineInstalledWithRoom) engine.InstallEngine();
        }
        private UnityAction _startInstallCallBack;
        private GameObject _prefabToInstall;
        public void EnableEnginePhantoms(bool value, GameObject phantomPrefab, UnityAction actionCallBack)
        {
            // Only free slots whose nature matches the prefab's ControllerEngine are touched. The
            // prefab and callback are stored even when value is false.
            foreach (var r in SlotsRoom.FindAll(s => s.SlotAvailable && s.SlotNature == phantomPrefab.GetComponent<ControllerEngine>().SlotNature))
            {
                r.ActivatePlacement(value, phantomPrefab);
            }
            _prefabToInstall = phantomPrefab;
            _startInstallCallBack = actionCallBack;
        }

        public void DisableEnginePhantom()
        {
            foreach (var r in SlotsRoom.FindAll(s => s.SlotAvailable))
            {
                r.ActivatePlacement(false, null);
            }
        }

        public void OnSelectionEmplacement(Slot.EngineSlot slot)
        {
            // Relies on EnableEnginePhantoms having run first to set _prefabToInstall and the
            // callback. With too few resources nothing changes and the phantoms stay shown.
            if (RessourceManager.EnoughRessource(_prefabToInstall.GetComponent<ControllerEngine>().InstallCost))
            {
                _prefabToInstall.GetComponent<ControllerEngine>().PayInstallation();
                DisableEnginePhantom();
                slot.SetPrefabToInstall(_prefabToInstall);
                slot.Progress.Value = 0;
                _startInstallCallBack.Invoke();
            }
        }
    }
}
