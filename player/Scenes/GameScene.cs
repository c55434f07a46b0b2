// The "Game" scene, built in code as the scene file would hold it. Split by area:
// GameScene.cs (the managers and GlobalRef), GameScene.Hud.cs (the canvas, HUD and the prefabs the
// code instantiates), GameScene.Station.cs (the hub, its rooms and terminal, the shuttle),
// GameScene.Crew.cs (the character prefab and the survival pods), GameScene.PauseMenu.cs.
// Later areas add their own GameScene.X.cs and call or extend these builders.
using MimeRia.Camera;
using MimeRia.Character;
using MimeRia.Clock;
using MimeRia.Loot;
using MimeRia.Room;
using MimeRia.Seism;
using MimeRia.StormEM;
using System.Linq;
using UnityEngine;

namespace Player
{
    public static partial class GameScene
    {
        /// <summary>The scene's root objects, reachable by the later builders while the scene builds.</summary>
        public static Transform Managers, World;
        public static Canvas Canvas;
        public static GlobalRef Global;

        public static void Build()
        {
            // Each load of the scene builds its own objects: nothing made by an earlier build is reused.
            HubModel = null;
            Managers = Make.Object("Managers").transform;
            World = Make.Object("World").transform;
            BuildGlobalRef();
            BuildCanvas();
            BuildManagers();
            // Objects wake and start in the order they were made: the survival pods wake the crew
            // in their Start before the camera (CameraObserver) follows it, and the camera's
            // CameraData is up before the rooms (RoomView) read it.
            BuildCrew();
            BuildCamera();
            BuildStation();
            BuildHud();
            BuildActionMenu();
            BuildControls();
            BuildRover();
            BuildTools();
            BuildCrewJobs();
            BuildPauseMenu();
            BuildSound();
            BuildStream();
            BuildWorld();
            BuildQuest();
            BuildMachines();
            BuildEva();
            BuildDrillingWell();
            BuildConstruction();
            BuildSystemic();
            BuildAlarms();
            BuildShuttle();
            BuildIcons();
        }

        /// <summary>The names of the icons the game looks up (IconeManager): one art placeholder each.</summary>
        public static System.Collections.Generic.IEnumerable<string> IconNames()
        {
            System.Collections.Generic.IEnumerable<string> Names<E>(string prefix) => System.Enum.GetNames(typeof(E)).Select(n => prefix + n);
            return Names<ICON>("").Concat(Names<RESSOURCES>("ICON_RESSOURCE_")).Concat(Names<BUFFNAME>("ICON_BUFF_"))
                .Concat(Names<ZONE>("ICON_DANGER_")).Concat(Names<ITEM>("ICON_ITEM_")).Concat(Names<SKILL>("ICON_SKILL_"))
                .Concat(Names<INTERACTABLE>("ICON_ENGINE_"));
        }

        /// <summary>GlobalRef comes first: the other managers read it from their first message on.</summary>
        public static void BuildGlobalRef()
        {
            Global = Make.Object<GlobalRef>("GlobalRef", Managers);
            Global.ColorManager = ScriptableObject.CreateInstance<ColorManagerSO>();
            Global.LayerToValue = LayerMask.GetMask("Default");
        }

        /// <summary>The main camera with CameraController and CameraData.</summary>
        public static void BuildCamera()
        {
            GameObject cam = Make.Object("Main Camera", World);
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            cam.transform.position = new Vector3(0, 30, -30);
            CameraData data = cam.AddComponent<CameraData>();
            data.NumberOfZoom = 5;
            data.ZoomMinDistance = 10;
            data.ZoomMaxDistance = 80;
            data.ThetaMaxAngle = 80;
            data.RotationSensibilité = 1;
            data.TranslationKeySensi = 1;
            data.AccelerationDeZoom = 1;
            data.AccelerationRotationCameraWithKeys = 1;
            data.BorderPercentLarger = 2;
            CameraController controller = cam.AddComponent<CameraController>();
            Make.Set(controller, "_lerpTranslationXZ", 5f);
            Make.Set(controller, "_lerpZoom", 5f);
            Make.Set(controller, "_lerpRotation", 5f);
            Make.Set(controller, "_lerpPowerCenterPlayer", 5f);
            Make.Set(controller, "_lerpTranslationY", 5f);
            Global.CamController = controller;
        }

        /// <summary>
        /// Every manager of the scene, each on its own object under /Managers. DataManager,
        /// EquilibrageManager, InputManager, LocalizationManager, JsonManager, SettingsManager,
        /// ProfileManager and TwitchManager live on from the main menu.
        /// </summary>
        public static void BuildManagers()
        {
            ClockController clock = Make.Object<ClockController>("ClockController", Managers);
            Make.Set(clock, "_hourPerDay", 24);
            Make.Set(clock, "_irlMinutePerDay", 20);
            Global.RaycastManager = Make.Object<ClickRaycastManager>("ClickRaycastManager", Managers);
            RessourceManager ressources = Make.Object<RessourceManager>("RessourceManager", Managers);
            foreach (RESSOURCES type in System.Enum.GetValues(typeof(RESSOURCES)))
            {
                ressources.RessourceList.Add(new Ressource(type) { Amount = new CustomFloat(0), Stockage = new CustomFloat(0) });
            }
            Make.Object<CharacterManager>("CharacterManager", Managers);
            Make.Object<QuestManager>("QuestManager", Managers);
            Make.Object<GoalManager>("GoalManager", Managers);
            Make.Object<ScoreManager>("ScoreManager", Managers);
            Make.Object<SistemicManager>("SistemicManager", Managers);
            Make.Object<SeismManager>("SeismManager", Managers);
            Make.Object<WallManager>("WallManager", Managers);
            Make.Object<StormEmManger>("StormEmManger", Managers);
            Managers.Find("SistemicManager").gameObject.AddComponent<HeatManager>();
            Make.Object<LootManager>("LootManager", Managers);
            Make.Object<UniqueLootManager>("UniqueLootManager", Managers);
            Make.Object<IAController>("IAController", Managers);
            Make.Object<GuidelinesController>("GuidelinesController", Managers);
            Make.Object<TyrolienneManager>("TyrolienneManager", Managers);
            Make.Object<BeaconManager>("BeaconManager", Managers);
            Make.Object<QualityOfLifeManager>("QualityOfLifeManager", Managers);
            Make.Object<PathfindingManager>("PathfindingManager", Managers);
            Make.Object<ItemManager>("ItemManager", Managers);
            IconeManager icons = Make.Object<IconeManager>("IconeManager", Managers);
            Make.Set(icons, "Icones", IconNames().Select(n => Resources.Load<Sprite>("Icons/" + n)).ToList());
            Make.Object<SkyboxManager>("SkyboxManager", Managers);
            Make.Object<CameraInterference>("CameraInterference", Managers);
            Make.Object<DrawingPathManager>("DrawingPathManager", Managers);
            Make.Object<MELRONIA.Dialogues>("Dialogues", Managers);
            Make.Object<Music>("Music", Managers);
            MELRONIA.Dialogues dialogues = Managers.Find("Dialogues").GetComponent<MELRONIA.Dialogues>();
            dialogues.FileAI = Resources.Load<TextAsset>("Dialogues/AI");
            dialogues.FileCharacters = Resources.Load<TextAsset>("Dialogues/Characters");
            foreach (MonoBehaviour manager in Managers.GetComponentsInChildren<MonoBehaviour>(true))
            {
                Blanks(manager);
            }
        }
    }
}
