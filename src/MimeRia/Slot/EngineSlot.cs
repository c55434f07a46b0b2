using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using MimeRia.Engine;
using MimeRia.Room;

namespace MimeRia.Slot
{
    /// <summary>
    /// A place that holds one engine. Progress is -1 while the slot is empty, 0 to 100 while the
    /// engine chosen by PrefabToInstallIndex is being installed, and exactly 100 once it is
    /// installed. Both values are saved, and the engine is rebuilt from them on load.
    /// </summary>
    public class EngineSlot : DataMonoBehavior
    {
        public CustomFloat Progress = new CustomFloat(-1);
        public CustomInt PrefabToInstallIndex = new CustomInt(-1);

        /// <summary>
        /// Engine placed in this slot when a new game starts (none when null).
        /// </summary>
        public GameObject NewGameInstalledPrefab;

        private ControllerEngine _engine;

        /// <summary>
        /// The engine of this slot: inactive while it is being installed, active once installed,
        /// null when the slot is empty.
        /// </summary>
        public ControllerEngine InstalledEngine => _engine;
        public bool InstallationDone => Progress.Value == 100 && _engine != null;
        public string InstalledEngineName => _engine != null ? _engine.InteractableName : "";

        /// <summary>
        /// The engines that this slot can take: those of its room's model.
        /// </summary>
        protected List<GameObject> EnginePrefabs
        {
            get
            {
                RoomController room = GetComponentInParent<RoomController>();
                return room != null && room.RoomData != null ? room.RoomData.RoomEnginePref : new List<GameObject>();
            }
        }

        /// <summary>
        /// A negative index stands for the new-game engine, which need not be in the room's list.
        /// </summary>
        public GameObject PrefabToInstall => PrefabToInstallIndex.Value >= 0 ? EnginePrefabs[PrefabToInstallIndex.Value] : NewGameInstalledPrefab;

        public void SetPrefabToInstall(GameObject prefab) => PrefabToInstallIndex.Value = EnginePrefabs.IndexOf(prefab);

        public override void Initialization(bool newGame, DataManager dataManager)
        {
            base.Initialization(newGame, dataManager);
            if (newGame)
            {
                PrefabToInstallIndex.Value = NewGameInstalledPrefab != null ? EnginePrefabs.IndexOf(NewGameInstalledPrefab) : -1;
                Progress.SetWithoutEvent(NewGameInstalledPrefab != null ? 100 : -1);
            }
            if (Progress.Value != -1 && PrefabToInstall != null)
            {
                CreateEngine();
                if (Progress.Value == 100) InstallEngine(newGame);
            }
            Progress.RegisterEvent(OnProgressChanged);
        }

        /// <summary>
        /// Leaving -1 creates the chosen engine (still inactive); going back to -1 removes an
        /// engine that was not installed yet.
        /// </summary>
        private void OnProgressChanged(float newValue, float oldValue)
        {
            if (oldValue == -1 && newValue != -1 && _engine == null && PrefabToInstall != null)
                CreateEngine();
            else if (newValue == -1 && _engine != null && !_engine.gameObject.activeSelf)
            {
                Destroy(_engine.gameObject);
                _engine = null;
            }
        }

        private void CreateEngine()
        {
            GameObject prefab = PrefabToInstall;
            // Created inactive so that it neither shows nor registers in the save until installed.
            bool prefabActive = prefab.activeSelf;
            prefab.SetActive(false);
            GameObject engine = Instantiate(prefab, transform);
            prefab.SetActive(prefabActive);
            engine.transform.localPosition = Vector3.zero;
            engine.transform.localRotation = Quaternion.identity;
            _engine = engine.GetComponent<ControllerEngine>();
        }

        /// <summary>
        /// Adds installation progress, stopping at exactly 100.
        /// </summary>
        public void InstallationTick(float value)
        {
            Progress.Value = Mathf.Min(Progress.Value + value, 100);
        }

        /// <summary>
        /// Called once the progress reached 100: the engine appears and starts working.
        /// </summary>
        public void StartEngineInstallation()
        {
            if (_engine == null && PrefabToInstall != null) CreateEngine();
            InstallEngine(true);
        }

        private void InstallEngine(bool withAnimation)
        {
            _engine.gameObject.SetActive(true);
            _engine.AlignAndInstall(transform.rotation, _engine.Entrance, GetComponentInParent<RoomController>());
            if (withAnimation && _engine.ScaleWhenInstall)
            {
                Transform engineTransform = _engine.transform;
                engineTransform.localScale = _engine.StartScale;
                Vector3 start = _engine.StartScale, end = _engine.EndScale;
                DG.Tweening.DOTween.To(() => 0f, t => engineTransform.localScale = Vector3.Lerp(start, end, t), 1f, 1f).Play();
            }
            if (_engine.refreshNavMesh) Singleton<PathfindingManager>.Access.RefreshBothRoofAndInside();
        }

        /// <summary>
        /// Called when an upgrade of the installed engine is finished; onInstalled shows it.
        /// </summary>
        public void AddUpgrade(UnityAction onInstalled)
        {
            onInstalled?.Invoke();
            if (_engine.refreshNavMesh) Singleton<PathfindingManager>.Access.RefreshBothRoofAndInside();
        }
    }
}
