// The "Game" scene's world events and hazards: the sky of the day cycle, the heat map and the
// systemic elements (volcano, chimney) that earthquakes wake, the seismograph on the HUD, the
// electromagnetic storm's area and bolts, the loot crates' spots, the cave and the satellite wrecks,
// the hub's walls that quakes breach, the seams and the hub's drilling well, the starting crate.
using System.Collections.Generic;
using MimeRia.Camera;
using MimeRia.Engine;
using MimeRia.Loot;
using MimeRia.StormEM;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.VFX;

namespace Player
{
    public static partial class GameScene
    {
        public static VolcanoController Volcano;

        /// <summary>The world's hazards and events, after the managers and the HUD exist.</summary>
        public static void BuildWorld()
        {
            BuildSky();
            BuildHeat();
            BuildSeismograph();
            BuildStorm();
            BuildLoot();
            BuildTerrainEvents();
            BuildCrossing();
            BuildRockfall();
            BuildQualityOfLife();
            BuildWalls();
            BuildSeams();
            BuildStartingCrate();
        }

        /// <summary>
        /// The crate beside the survival pods that a new game fills with the starting resources
        /// (RESSOURCE_X_INITIAL_QUANTITY): a unique loot, which UniqueLootManager checks on a load.
        /// </summary>
        public static void BuildStartingCrate()
        {
            ControllerLoot crate = Interactable<ControllerLoot>("StartingCrate", World, new Vector3(24, 0, 16));
            crate.PlayerInitialLoot = true;
            crate.Model = ControllerLoot.MODELOOT.RESSOURCE;
            Make.Set(crate, "InspectLoot", Loc("Action", "INSPECT"));
            Managers.GetComponentInChildren<UniqueLootManager>().UniqueLoots.Add(crate);
        }

        /// <summary>
        /// The hub's drilling slot (ForageSlot, after the machines' slots) and the rare-earth drilling
        /// well (PuitForrage) that a new game finds in it: the well lowers the slot's collar to the
        /// terrain when installed.
        /// </summary>
        public static void BuildDrillingWell()
        {
            PuitForrage well = Make.Object<PuitForrage>("RareEarthDrill");
            well.Kind = INTERACTABLE.RARE_EARTH_DRILL;
            well.Ressource = RESSOURCES.RARE_EARTH;
            well.SlotNature = MimeRia.Slot.SlotKind.forage;
            well.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
            well._entrance = Make.Object("__Entrance Position__", well.transform).transform;
            well._entrance.localPosition = new Vector3(0, 0, 1.5f);
            foreach (UPGRADE type in new[] { UPGRADE.STOCKAGE_QUANTITY, UPGRADE.CYCLE_SPEED, UPGRADE.AUTOMATIC_RECOLT })
            {
                well.Upgrades.Add(new Upgrade { Type = type, Progression = new CustomFloat(-1), UpgradeIndexRequirement = new List<int>(), RefController = well });
            }
            ProductorTooltip(well);
            Blanks(well, true);
            Make.Prefab(well);

            MimeRia.Slot.ForageSlot slot = Make.Object<MimeRia.Slot.ForageSlot>("SlotForage", Hub.transform);
            slot.transform.localPosition = new Vector3(0, 0, -8);
            slot.SlotNature = MimeRia.Slot.SlotKind.forage;
            slot.Collier = Make.Object("Collier", slot.transform).transform;
            slot.Collier.localPosition = new Vector3(0, 2, 0);
            slot.TerrainMask = LayerMask.GetMask("Terrain");
            slot.NewGameInstalledPrefab = well.gameObject;
            Hub.SlotsRoom.Add(slot);
        }

        /// <summary>
        /// SeamManager's seams that a new game spawns: a carbon seam (SeamController) and a sulphur
        /// well (SulfureWell, with its activity as a systemic element), each on one of its spots.
        /// </summary>
        public static void BuildSeams()
        {
            SeamManager seams = Blanks(Make.Object<SeamManager>("SeamManager", Managers));
            SeamController carbon = Make.Prefab(Interactable<SeamController>("CarbonSeam", null, Vector3.zero));
            carbon.Ressource = RESSOURCES.CARBON;
            carbon.Quantity = new CustomFloat(0);

            SulfureWell sulphur = Interactable<SulfureWell>("SulphurSeam", null, Vector3.zero);
            sulphur.Ressource = RESSOURCES.SULPHUR_DIOXIDE;
            sulphur.Quantity = new CustomFloat(0);
            SulfureWellSistemic activity = Blanks(sulphur.gameObject.AddComponent<SulfureWellSistemic>(), true);
            activity.Name = SISTEMIC.SULFURE_WELLS;
            activity.Smoke = Make.Object<VisualEffect>("Smoke", sulphur.transform);
            Make.Prefab(sulphur);

            Transform spots = Make.Object("SeamSpots", World).transform;
            Vector3[] places = { new Vector3(12, 0, 18), new Vector3(-12, 0, 18) };
            SeamController[] prefabs = { carbon, sulphur };
            for (int i = 0; i < prefabs.Length; i++)
            {
                Transform spot = Make.Object("Spot" + i, spots).transform;
                spot.position = places[i];
                seams.Instances.Add(new InstanceManager<SeamController, SeamManager>.Element { Prefab = prefabs[i].gameObject, PossiblePositions = new List<Transform> { spot }, NumberOfInstances = 1 });
            }
        }

        /// <summary>
        /// The hub's walls (WallController, found by the room on its start): one on each side,
        /// halfway up, with its three breach models hidden and its repair spot inside the room;
        /// the name by which WallManager finds the seismic suppressors that a quake sets going.
        /// </summary>
        public static void BuildWalls()
        {
            MimeRia.Seism.WallManager walls = Managers.GetComponentInChildren<MimeRia.Seism.WallManager>();
            walls.BreachHeight = 1.5f;
            walls.protector_Name = new UnityEngine.Localization.LocalizedString("InteractableName", "SEISMIC_SUPPRESSOR");
            Vector3[] sides = { new Vector3(-8, 1.5f, 0), new Vector3(8, 1.5f, 0) };
            for (int i = 0; i < sides.Length; i++)
            {
                MimeRia.Room.WallController wall = Interactable<MimeRia.Room.WallController>("Wall" + i, Hub.transform, sides[i]);
                wall.Kind = INTERACTABLE.WALL;
                Transform entrance = Make.Object("__Entrance Position__", wall.transform).transform;
                entrance.position = new Vector3(sides[i].x * 0.8f, 0, 0);
                wall.BreachSmall.SetActive(false);
                wall.BreachMedium.SetActive(false);
                wall.BreachHuge.SetActive(false);
            }
        }

        /// <summary>A terrain event of that kind and variant (-1: none), with one entrance beside it.</summary>
        public static T TerrainEvent<T>(string name, Transform parent, Vector3 position, EVENT kind, int index) where T : TerrainEventController
        {
            T e = Interactable<T>(name, parent, position);
            e.EventKind = kind;
            e.EventIndex = new CustomInt(index) { InitialValue = index };
            Transform entrance = Make.Object("Entrance", e.transform).transform;
            entrance.position = position + new Vector3(0, 0, -3);
            e.EventEntrances.Add(entrance);
            return e;
        }

        /// <summary>The cave (GrottesController picks its variant; ScoreManager counts it) and the three satellite wrecks with a flight computer each.</summary>
        public static void BuildTerrainEvents()
        {
            Transform events = Make.Object("TerrainEvents", World).transform;
            GrottesController caves = Make.Object<GrottesController>("Caves", events);
            Grotte cave = TerrainEvent<Grotte>("Cave", caves.transform, new Vector3(-60, 0, 50), EVENT.ROCK_CAVITY, -1);
            Managers.GetComponentInChildren<ScoreManager>().RefGrotte = cave;

            for (int i = 0; i < 3; i++)
            {
                SatelliteController satellite = TerrainEvent<SatelliteController>("Satellite" + i, events, new Vector3(20 + 40 * i, 0, -20), EVENT.SATELIT_BIG, -1);
                satellite.Initial = EventBox("SATELIT_BIG_INITIAL", "TAKE", "TEAR_OUT", "LEAVE");
                satellite.Success = EventBox("SATELIT_BIG_SUCCESS", "RETURN");
                satellite.Fail = EventBox("SATELIT_BIG_FAIL", "RETURN");
            }
        }

        /// <summary>
        /// A rocky wall to climb (EventTerrainFranchissement): an entrance on each side, the
        /// bottom where a failed climb drops the character, and the zipline that installing one shows.
        /// </summary>
        public static void BuildCrossing()
        {
            Transform events = World.Find("TerrainEvents");
            EventTerrainFranchissement wall = TerrainEvent<EventTerrainFranchissement>("RockyWall", events, new Vector3(-20, 0, -30), EVENT.ROCKY_WALL, -1);
            Transform far = Make.Object("EntranceFar", wall.transform).transform;
            far.position = new Vector3(-20, 0, -40);
            wall.EventEntrances.Add(far);
            wall.RockWallBotEntrance.position = new Vector3(-26, 0, -33);
            ((GameObject)Make.Get(wall, "zipline")).SetActive(false);
            Make.Set(wall, "PenalityTime", 5f);
            wall.Initial = EventBox("ROCKY_WALL_INITIAL", "JUMP", "ZIPLINE", "LEAVE");
            wall.Initial.Buttons[1].Tooltips = new UnityEngine.Localization.LocalizedString("Guidelines", "ROCKY_WALL_INITIAL_ZIPLINE_TOOLTIP");
            wall.ZiplineEvent = EventBox("ROCKY_WALL_ZIPLINE", "RETURN");
            wall.SuccessClimb = EventBox("ROCKY_WALL_SUCCESS", "RETURN");
            wall.FailClimb = EventBox("ROCKY_WALL_FAIL", "RETURN");
        }

        /// <summary>A rockfall (EbouliController) blocking a passage, with an entrance on each side.</summary>
        public static void BuildRockfall()
        {
            MimeRia.TerrainEvent.EbouliController rockfall = Interactable<MimeRia.TerrainEvent.EbouliController>("Rockfall", World.Find("TerrainEvents"), new Vector3(-40, 0, 0));
            rockfall.Kind = INTERACTABLE.NONE;
            for (int i = 0; i < 2; i++)
            {
                Transform entrance = Make.Object("Entrance" + i, rockfall.transform).transform;
                entrance.position = rockfall.transform.position + new Vector3(i == 0 ? 4 : -4, 0, 0);
                rockfall.EbouliEntrances.Add(entrance);
            }
            rockfall.Explosion.enabled = false;
        }

        /// <summary>QualityOfLifeManager's find (one spot) and its event, which comforts the first survivor.</summary>
        public static void BuildQualityOfLife()
        {
            QualityOfLifeManager manager = Managers.GetComponentInChildren<QualityOfLifeManager>();
            QualityOfLifeController find = Make.Prefab(Interactable<QualityOfLifeController>("QualityOfLifeFind", null, Vector3.zero));
            Transform spot = Make.Object("QualityOfLifeSpot", World).transform;
            spot.position = new Vector3(-8, 0, 24);
            manager.Instances.Add(new QualityOfLifeManager.Element { Prefab = find.gameObject, PossiblePositions = new List<Transform> { spot }, NumberOfInstances = 1 });
            EventData box = EventBox("QUALITY_OF_LIFE_PHOTO", "TAKE");
            manager.Events.Add(new QualityOfLifeManager.EventDataWithChar
            {
                Title = box.Title,
                Description = box.Description,
                Buttons = box.Buttons,
                Artwork = box.Artwork,
                associedCharacter = Singleton<DataManager>.Access.CharData[0].CharSO,
                Available = new CustomBool(true) { InitialValue = true },
            });
        }

        /// <summary>An event box's title, description and buttons, from the Guidelines table (KEY_TITLE, KEY_DESC, KEY_button).</summary>
        private static EventData EventBox(string key, params string[] buttons)
        {
            List<ButtonEvent> list = new List<ButtonEvent>();
            foreach (string b in buttons)
            {
                list.Add(new ButtonEvent(new UnityEngine.Localization.LocalizedString("Guidelines", key + "_" + b), null));
            }
            return new EventData(new UnityEngine.Localization.LocalizedString("Guidelines", key + "_TITLE"), new UnityEngine.Localization.LocalizedString("Guidelines", key + "_DESC"), list, (Sprite)Blank(typeof(Sprite), null, key));
        }

        /// <summary>SkyboxManager's sky (a physically based sky in its volume), sun and planet.</summary>
        public static void BuildSky()
        {
            SkyboxManager sky = Managers.GetComponentInChildren<SkyboxManager>();
            sky.postProcessVolume.profile.components.Add(ScriptableObject.CreateInstance<UnityEngine.Rendering.HighDefinition.PhysicallyBasedSky>());
            sky.DirectionnalTheta1 = 30;
            sky.DirectionnalTheta2 = 150;
        }

        /// <summary>HeatManager's compute shader and decal, the volcano and a chimney (SistemicManager's elements, under its Hazards child).</summary>
        public static void BuildHeat()
        {
            HeatManager heat = Managers.GetComponentInChildren<HeatManager>();
            heat.DrawCircleShader = new ComputeShader(DrawCircleKernels.Kernels);
            heat.HeatDecalGobj = Make.Object("HeatDecal", World);
            SistemicManager sistemic = Managers.GetComponentInChildren<SistemicManager>();
            sistemic.DecalTransform = heat.HeatDecalGobj.transform;

            // The elements lie under the manager's third child, where RefreshChemineyList collects them.
            Transform hazards = Make.Object("Hazards", sistemic.transform).transform;
            hazards.SetSiblingIndex(2);
            Volcano = Interactable<VolcanoController>("Volcano", hazards, new Vector3(-200, 0, 150));
            Volcano.Name = SISTEMIC.VOLCANO;
            Volcano.River = Make.Object<MeshRenderer>("River", Volcano.transform);
            Volcano.River.sharedMaterial = new Material(Shader.Find("HDRP/Lit"));
            Volcano.Lac.transform.localPosition = new Vector3(0, -5, 0);
            sistemic.RefVolcan = Volcano;

            ChimneyController chimney = Interactable<ChimneyController>("Chimney", hazards, new Vector3(60, 0, -40));
            chimney.Name = SISTEMIC.CHIMNEY;
            GameObject model = Make.Object("Model0", chimney.transform);
            Make.Object<VisualEffect>("Smoke", model.transform);
            Make.Object<Light>("Light", model.transform).intensity = 2;
            chimney.ModelChimney.Add(model);

            CameraController camera = Global.CamController;
            if (camera.QuakeDust == null)
            {
                camera.QuakeDust = Make.Object<VisualEffect>("QuakeDust", camera.transform);
            }
        }

        /// <summary>
        /// SismographManager and the HUD's seismograph (SeismUIManager) with its columns of points;
        /// the texts of the quake alert's event box (SeismManager).
        /// </summary>
        public static void BuildSeismograph()
        {
            MimeRia.Seism.SeismManager seism = Managers.GetComponentInChildren<MimeRia.Seism.SeismManager>();
            seism.Title = new UnityEngine.Localization.LocalizedString("Guidelines", "SEISM_ALERT_TITLE");
            seism.Description = new UnityEngine.Localization.LocalizedString("Guidelines", "SEISM_ALERT_DESC");
            seism.ButtonValidate = new UnityEngine.Localization.LocalizedString("Guidelines", "SEISM_ALERT_OK");
            SismographManager sismograph = Make.Object<SismographManager>("SismographManager", Managers);
            sismograph.randomEveryPixel = 2;
            GameObject panel = Make.Ui("Seismograph", Hud.transform);
            SeismUIManager ui = panel.AddComponent<SeismUIManager>();
            ui.Background = panel.AddComponent<Image>();
            ui.ValueText = Make.Text("Value", panel.transform);
            ui.TranslatedText1 = Make.Text("Text1", panel.transform);
            ui.TranslatedText2 = Make.Text("Text2", panel.transform);
            ui.Red = Color.red;
            ui.Orange = new Color(1, 0.5f, 0);
            ui.Yellow = Color.yellow;
            for (int i = 0; i < 10; i++)
            {
                GeneralPoints column = Make.Ui<GeneralPoints>("Column" + i, panel.transform);
                column.Red = Color.red;
                for (int j = 0; j < 8; j++)
                {
                    column.Points.Add(Make.Ui<Image>("Point" + j, column.transform));
                }
                ui.Points.Add(column);
            }
        }

        /// <summary>The storm's area, its bolt prefab, auroras and the texts of its notification's box on StormEmManger.</summary>
        public static void BuildStorm()
        {
            StormEmManger storm = Managers.GetComponentInChildren<StormEmManger>();
            Make.Set(storm, "StormTitle", new UnityEngine.Localization.LocalizedString("Guidelines", "STORM_ALERT_TITLE"));
            Make.Set(storm, "StormDescription", new UnityEngine.Localization.LocalizedString("Guidelines", "STORM_ALERT_DESC"));
            Make.Set(storm, "StormBtnValidation", new UnityEngine.Localization.LocalizedString("Guidelines", "STORM_ALERT_OK"));
            Make.Set(storm, "PeriodStormHours", 24);
            Make.Set(storm, "numberStrike", 10);
            Make.Set(storm, "StormDuration", 10f);
            Make.Set(storm, "AlertIALength", 5f);
            storm.MaxAlphaAurora = 1;
            storm.MaxAlphaAurora2 = 1;
            storm.LayerShelted = LayerMask.GetMask("Default");
            BoxCollider area = Make.Object<BoxCollider>("StormArea", storm.transform);
            area.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
            area.size = new Vector3(400, 50, 400);
            Make.Set(storm, "Area", area);

            LightningController bolt = Make.Object<LightningController>("Lightning", storm.transform);
            bolt.gameObject.AddComponent<VisualEffect>();
            Blanks(bolt, true);
            for (int i = 0; i < 4; i++)
            {
                bolt.LightingPoints.Add(Make.Object("Point" + i, bolt.transform));
            }
            bolt.Height = 40;
            bolt.deltaV = 2;
            Make.Set(storm, "LightningPrefabs", new List<GameObject> { Make.Prefab(bolt).gameObject });
        }

        /// <summary>LootManager's crate prefab and the spots where a new game spawns the crates.</summary>
        public static void BuildLoot()
        {
            LootManager loot = Managers.GetComponentInChildren<LootManager>();
            ControllerLoot crate = Make.Prefab(Interactable<ControllerLoot>("Loot", null, Vector3.zero));
            Make.Set(crate, "InspectLoot", Loc("Action", "INSPECT"));
            Transform spots = Make.Object("LootSpots", World).transform;
            List<Transform> positions = new List<Transform>();
            for (int i = 0; i < 14; i++)
            {
                float angle = i * Mathf.PI * 2 / 14;
                positions.Add(Make.Object("Spot" + i, spots).transform);
                positions[i].position = new Vector3(Mathf.Cos(angle) * 80, 0, Mathf.Sin(angle) * 80);
            }
            loot.Instances.Add(new LootManager.Element { Prefab = crate.gameObject, ParentPosition = spots.gameObject, PossiblePositions = positions });
        }
    }
}
