// The "Game" scene's construction: the hub's room box and junctions, the rooms that can be built
// (prefabs and models on StationManager, each with its floor and walls), the construction robot's
// parts, the room-building panel (UI_ConstructionRoomController), the machine panel of the room
// terminal (ConstructionEngineManager) and the machine names GoalManager listens for, as the scene
// file and its prefabs would hold them.
using System.Collections.Generic;
using MimeRia.Engine;
using MimeRia.Room;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace Player
{
    public static partial class GameScene
    {
        /// <summary>The layer of the station's rooms (GlobalRef.Station), where junctions look for their neighbours.</summary>
        public const string StationLayer = "Station";

        /// <summary>The hub's box and junctions, the buildable rooms, the robot and both panels; runs after BuildHud and BuildMachines.</summary>
        public static void BuildConstruction()
        {
            Global.Station = LayerMask.GetMask(StationLayer);
            Global.RoomSearchingLayer |= LayerMask.GetMask(StationLayer);
            Global.RoomPhantomMat = new Material(Shader.Find("HDRP/Lit"));
            Global.RoomPhantomInvalidMat = new Material(Shader.Find("HDRP/Lit"));
            RoomBox(Hub, 16);
            foreach (float orientation in new[] { 0f, 180f })
            {
                Junction(Hub, orientation, ConstructibleRoom.RoomJonction.JonctionKind.B);
            }
            Hub.gameObject.AddComponent<RoomView>();

            GameObject little = RoomPrefab("LittleRoom", BlocKind.UtilitarySmall, ACTION.INSTALL_LITTLE_ROOM, 8, 4);
            GameObject big = RoomPrefab("BigRoom", BlocKind.UtilitaryBig, ACTION.INSTALL_BIG_ROOM, 12, 6);
            GameObject corridor = RoomPrefab("Corridor", BlocKind.Corridor, ACTION.INSTALL_CORRIDOR, 4, 0);
            Station.RoomPrefabs.AddRange(new[] { little, big, corridor });
            ModelRoom workshop = RoomModel("Workshop", little, big);
            ModelRoom passage = RoomModel("Corridor", corridor);
            Station.RoomDatas.AddRange(new[] { HubRoomModel(), workshop, passage });

            ControllerConstructor constructor = Station.RefConstructor;
            constructor.SlotNewRoom = Station.transform;
            ConstructionRobot robot = Global.Calranex;
            robot.refConstructor = constructor;
            robot.CamController = Global.CamController;
            robot.Speed = 1;
            robot.frequencePchhhhBras = 2;
            robot.pchhhhBras.Add(Make.Object("Puff", robot.transform).AddComponent<UnityEngine.VFX.VisualEffect>());
            robot.gameObject.AddComponent<Animator>();
            robot.gameObject.AddComponent<MaggieViewer>();
            robot.RoofAnimator.AddTransition("OpenRoof", "OpenRoofIdle");
            robot.RoofAnimator.AddTransition("CloseRoof", "CloseRoofIdle");
            robot.RepearCalranex = new LocalizedString("Action", "REPAIR_CALRANEX");

            Pannels.PrefabModuleUI = ModulePanel(new List<ModelRoom> { workshop }, new List<ModelRoom> { passage });
            Pannels.PrefabRoomUI = EnginePanel();
            Make.Set(Hub.RefTerminal, "OpenRoomTerminal", new LocalizedString("Action", "OPEN_ENGINE_UI"));

            // GoalManager hears of a new machine by its translated name.
            GoalManager goals = Managers.GetComponentInChildren<GoalManager>();
            Make.Set(goals, "LOC_PuitCarbon", new LocalizedString("InteractableName", "CARBON_DRILL"));
            Make.Set(goals, "LOC_PuitTerresRares", new LocalizedString("InteractableName", "RARE_EARTH_DRILL"));
            Make.Set(goals, "LOC_FouRefusion", new LocalizedString("InteractableName", "REFLOW_FURNACE"));
        }

        /// <summary>
        /// The room terminal's machine panel prefab: three tabs of machines (buildable, lacking
        /// resources, lacking prerequisites), the chosen machine's details with its install button,
        /// the installed machines with their upgrades, and the upgrade panel with its install button.
        /// </summary>
        private static GameObject EnginePanel()
        {
            ConstructionEngineManager panel = Make.Ui<ConstructionEngineManager>("EngineConstruction", null);
            Transform root = panel.transform;
            // In the middle of the screen, as the scene lays it out (its buttons are clicked there, away from the camera's border panning).
            root.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            Make.Button("Close", root, panel.ClosePanel);
            GameObject cost = Prefab(CostEntry("Cost"));
            GameObject item = Prefab(UiPart<ConstructionEngineItem>("Machine", null, i =>
            {
                i.Ressource = cost;
                i.NumberEngine = Make.Ui("NumberEngine", i.transform);
                Make.Text("Count", i.NumberEngine.transform);
                i.NumberEngine.SetActive(false);
            }));
            panel.Craftable = Category("Buildable", root, item);
            panel.Uncraftable = Category("LackingResources", root, item);
            panel.Prerequisite = Category("LackingPrerequisites", root, item);

            ConstructionEngineInstallManager install = Make.Ui<ConstructionEngineInstallManager>("Install", root);
            install.InstallButton = Make.Button("InstallButton", install.transform, install.OnClickInstall).gameObject;
            install.UpgradeSymbolPrefab = Prefab(CostEntry("UpgradeSymbol"));
            Blanks(install, true).gameObject.SetActive(false);
            panel.InstallManager = install;

            GameObject upgradeRow = Prefab(UiPart<ConstructionEngineInstallUpgrade>("Upgrade", null, u =>
            {
                u.Ressource = cost;
                u.tooltip = UiPart<ToolTipsUISimple>("Tooltip", u.transform);
                Make.Button("Select", u.transform, u.OnPointerClick);
            }));
            ConstructionEngineUpgradesManager upgrades = UiPart<ConstructionEngineUpgradesManager>("Upgrades", root, m =>
            {
                m.InstallButton = Make.Ui<UI_Menu_BTN_Controller>("InstallButton", m.transform);
                m.RessourcePrefab = cost;
                m.UpgradePrefab = upgradeRow;
            });
            upgrades.gameObject.SetActive(false);
            panel.UpgradeManager = upgrades;

            GameObject installed = Prefab(UiPart<ConstructionEngineUpgrades>("InstalledMachine", null, e =>
            {
                e.UpgradePrefab = Prefab(CostEntry("UpgradeSymbol"));
                Make.Button("Select", e.transform, e.OnPointerClick);
                e.LocalizationButton = Make.Button("Locate", e.transform, e.OnClickLocalizationButton).gameObject;
                Make.Ui<Image>("Separator", e.transform);
            }));
            panel.UpgradePanel = UiPart<ConstructionEnginesUpgradesPanel>("InstalledMachines", root, p => p.ConstructionEngineUpgradesPrefab = installed);
            return Prefab(Blanks(panel, true).gameObject);
        }

        /// <summary>A machine tab: its header (a click opens or closes it) and the list of machine rows.</summary>
        private static ConstructionEngineCategory Category(string name, Transform parent, GameObject item)
        {
            return UiPart<ConstructionEngineCategory>(name, parent, c =>
            {
                c.ConstructionEngineItemPrefab = item;
                Make.Button("Header", c.transform, c.OnPointerClick);
                c.Arrow = (RectTransform)Make.Ui<Image>("Arrow", c.transform).transform;
                c.ScrollView = Make.Ui<ScrollRect>("ScrollView", c.transform);
            });
        }

        /// <summary>A cost or upgrade entry: icon, amount and its simple tooltip.</summary>
        private static GameObject CostEntry(string name)
        {
            GameObject entry = Make.Ui(name, null);
            entry.AddComponent<Image>();
            Make.Text("Amount", entry.transform);
            entry.AddComponent<ToolTipsUISimple>();
            return entry;
        }

        /// <summary>A UI component under parent: set up, then its other art and parts as blank children.</summary>
        private static T UiPart<T>(string name, Transform parent, System.Action<T> setUp = null) where T : Component
        {
            T c = Make.Ui<T>(name, parent);
            setUp?.Invoke(c);
            return Blanks(c, true);
        }

        private static GameObject Prefab(GameObject go)
        {
            return Make.Prefab(go.transform).gameObject;
        }

        private static GameObject Prefab(Component c)
        {
            return Prefab(c.gameObject);
        }

        /// <summary>The room's box (RoomCollider), on the station's layer, 2 high, size wide and deep.</summary>
        private static void RoomBox(ConstructibleRoom room, float size)
        {
            BoxCollider box = room.GetComponent<BoxCollider>() ?? room.gameObject.AddComponent<BoxCollider>();
            box.size = new Vector3(size, 2, size);
            box.center = new Vector3(0, 1, 0);
            room.RoomCollider = box;
            room.gameObject.layer = LayerMask.NameToLayer(StationLayer);
        }

        /// <summary>
        /// A junction of that kind on the room's side at that orientation, with its door and wall
        /// placeholders. Rooms have B junctions and connectors Bopp ones, which plug only into each
        /// other (ControllerConstructor.JonctionCompatibility): rooms join through connectors.
        /// </summary>
        private static void Junction(ConstructibleRoom room, float orientation, ConstructibleRoom.RoomJonction.JonctionKind kind)
        {
            room.Jonctions.Add(new ConstructibleRoom.RoomJonction
            {
                Type = kind,
                Orientations = orientation,
                RefRoom = room,
                ActiveWhenAvailable = Make.Object("Door" + orientation, room.transform),
                InactiveWhenAvailable = Make.Object("Wall" + orientation, room.transform),
            });
        }

        /// <summary>A buildable room prefab: its box, a junction on each side, its view, floor, two walls (front and back), engine slots and their terminal.</summary>
        private static GameObject RoomPrefab(string name, BlocKind kind, ACTION install, float size, int slots)
        {
            RoomController room = Make.Object<RoomController>(name);
            room.Kind = kind;
            room.InstallAction = install;
            RoomBox(room, size);
            ConstructibleRoom.RoomJonction.JonctionKind junction = kind == BlocKind.Corridor
                ? ConstructibleRoom.RoomJonction.JonctionKind.Bopp
                : ConstructibleRoom.RoomJonction.JonctionKind.B;
            Junction(room, 0, junction);
            Junction(room, 180, junction);
            room.gameObject.AddComponent<RoomView>();
            Floor(room, StationLayer, new Vector3(size, 1, size), -0.55f);
            foreach (float side in new[] { -size / 2, size / 2 })
            {
                WallController wall = Interactable<WallController>(side < 0 ? "WallBack" : "WallFront", room.transform, new Vector3(0, 1.5f, side));
                wall.Kind = INTERACTABLE.WALL;
                Make.Object("__Entrance Position__", wall.transform).transform.position = new Vector3(0, 0, side * 0.8f);
                wall.BreachSmall.SetActive(false);
                wall.BreachMedium.SetActive(false);
                wall.BreachHuge.SetActive(false);
            }
            for (int i = 0; i < slots; i++)
            {
                Slot(room, "Slot" + i, new Vector3(-size / 4 + (i % 2) * size / 2, 0, -size / 4 + (i / 2) * size / 4));
            }
            if (slots > 0)
            {
                // The room terminal, whose Machines button fills these slots, in the column between them.
                ControllerTerminal terminal = Interactable<ControllerTerminal>("Terminal", room.transform, new Vector3(0, 0, size / 4));
                Make.Set(terminal, "OpenRoomTerminal", new LocalizedString("Action", "OPEN_ENGINE_UI"));
            }
            Make.Prefab(room);
            return room.gameObject;
        }

        /// <summary>A room model: its name, symbol and size variants (no decoration).</summary>
        private static ModelRoom RoomModel(string name, params GameObject[] sizes)
        {
            ModelRoom model = ScriptableObject.CreateInstance<ModelRoom>();
            model.name = name;
            model.RoomEnginePref = new List<GameObject>(HubRoomModel().RoomEnginePref);
            model.PrefabBySize = new List<ModelRoom.PossibleRoom>();
            foreach (GameObject prefab in sizes)
            {
                model.PrefabBySize.Add(new ModelRoom.PossibleRoom { Prefab = prefab });
            }
            model.RoomNameLOC = new LocalizedString("Engine", "ROOM_" + name.ToUpperInvariant() + "_NAME");
            model.RoomDescriptionLOC = new LocalizedString("Engine", "ROOM_" + name.ToUpperInvariant() + "_DES");
            model.Symbol = (Sprite)Blank(typeof(Sprite), null, "Symbol");
            model.BlocSymbol = model.Symbol;
            return model;
        }

        /// <summary>
        /// The room-building panel prefab: the Modules and Connectors tabs, the list of room types,
        /// the selected type's name, description and size rows, and its install buttons (one group
        /// for one size, one for two).
        /// </summary>
        private static GameObject ModulePanel(List<ModelRoom> modules, List<ModelRoom> connectors)
        {
            UI_ConstructionRoomController panel = Make.Ui<UI_ConstructionRoomController>("ModuleConstruction", null);
            Transform root = panel.transform;
            Make.Set(panel, "Modules", modules);
            Make.Set(panel, "Connectors", connectors);
            Make.Button("Modules", root, panel.InitializeModules);
            Make.Button("Connectors", root, panel.InitializeConnectors);
            Make.Button("Close", root, panel.ClosePannel);
            panel.MasterRoomButton = Make.Ui("Types", root).transform;
            panel.prefabRoomButton = RoomTypeButton();
            panel.workInProgress = Make.Ui("WorkInProgress", root);
            Make.Set(panel, "SelectedRoomName", Make.Text("Name", root));
            Make.Set(panel, "SelectedRoomDes", Make.Text("Description", root));
            Make.Set(panel, "SelectedRoomSymbol", Make.Ui<Image>("Symbol", root));
            Make.Set(panel, "ParentOptionRoom", Make.Ui("Sizes", root).transform);
            panel.ParentSymbolCost = Make.Ui("Costs", root).transform;

            GameObject option = Make.Ui("Size", null);
            Make.Text("Label", option.transform);
            Make.Text("Slots", option.transform);
            Make.Text("Time", option.transform);
            Make.Set(panel, "PrefabOption", Make.Prefab(option.transform).gameObject);
            GameObject symbolCost = Make.Ui("Cost", null);
            Make.Ui<Image>("Icon", symbolCost.transform).gameObject.AddComponent<UI_HelpBubble>();
            panel.SymbolCostPrefab = Make.Prefab(symbolCost.transform).gameObject;
            GameObject textCost = Make.Ui("Amount", null);
            Make.Text("Text", textCost.transform);
            panel.TextCostPrefab = Make.Prefab(textCost.transform).gameObject;

            GameObject one = Make.Ui("OneSize", root);
            InstallButton("Install", one.transform);
            GameObject two = Make.Ui("TwoSizes", root);
            InstallButton("Small", two.transform);
            InstallButton("Large", two.transform);
            Make.Set(panel, "MasterOneButton", one);
            Make.Set(panel, "MasterTwoButton", two);
            Make.Set(panel, "Small", new LocalizedString("MainUI", "ROOM_SIZE_SMALL"));
            Make.Set(panel, "Medium", new LocalizedString("MainUI", "ROOM_SIZE_MEDIUM"));
            Make.Set(panel, "Large", new LocalizedString("MainUI", "ROOM_SIZE_LARGE"));
            return Make.Prefab(panel).gameObject;
        }

        /// <summary>The prefab of a room-type button of the panel's list.</summary>
        private static GameObject RoomTypeButton()
        {
            UI_ButtonSalleController button = Make.Ui<UI_ButtonSalleController>("RoomType", null);
            Make.Set(button, "Background", button.gameObject.AddComponent<Image>());
            Make.Set(button, "Symbol", Make.Ui<Image>("Symbol", button.transform));
            Make.Set(button, "Text", Make.Text("Text", button.transform));
            return Make.Prefab(button).gameObject;
        }

        /// <summary>A size's install button: its background, outline and texts.</summary>
        private static void InstallButton(string name, Transform parent)
        {
            UI_BlockInstallButtonController button = Make.Ui<UI_BlockInstallButtonController>(name, parent);
            Make.Set(button, "Background", button.gameObject.AddComponent<Image>());
            Make.Set(button, "Outline", button.gameObject.AddComponent<Outline>());
            Make.Set(button, "Text", new List<TMP_Text> { Make.Text("Text", button.transform) });
        }
    }
}
