// The "Game" scene's machines: the hub's engine slots with the machines that a new game finds
// installed there (producer, storage, transformer, boosters, medical bay, space culture,
// electrolyser, item exchanger, craft table), each machine a prefab that the slot instantiates,
// with its upgrades as the prefab lists them and its hover tooltip; the panels the workshop
// machines open.
using System.Collections.Generic;
using MimeRia.Engine;
using MimeRia.Room;
using MimeRia.Slot;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class GameScene
    {
        /// <summary>The hub's room model: its name and the machines its slots can take.</summary>
        public static ModelRoom HubModel;

        /// <summary>The machines placed in the hub's slots; runs after BuildStation.</summary>
        public static void BuildMachines()
        {
            HubRoomModel();
            ControllerProductor drill = Machine<ControllerProductor>("CarbonDrill", INTERACTABLE.CARBON_DRILL,
                UPGRADE.STOCKAGE_QUANTITY, UPGRADE.CYCLE_SPEED, UPGRADE.AUTOMATIC_RECOLT);
            drill.Ressource = RESSOURCES.CARBON;
            ControllerStockage dumpster = Machine<ControllerStockage>("CarbonDumpster", INTERACTABLE.CARBON_DUMBSTER, UPGRADE.EXTRA_QUANTITY);
            dumpster.Type = RESSOURCES.CARBON;
            ControllerTransformator furnace = Machine<ControllerTransformator>("ReflowFurnace", INTERACTABLE.REFLOW_FURNACE,
                UPGRADE.TRANSFO_LENGTH_REDUCTION, UPGRADE.TRANSFO_RESSOURCE_COST, UPGRADE.INJECTOR);
            furnace.Upgrades[2].UnlockActionNb = 2;
            CabineCommunication cabin = EngineTooltip(Machine<CabineCommunication>("CabinCommunication", INTERACTABLE.CABIN_COMMUNICATION));
            cabin.Jauge = JAUGE.MENTAL_HEALTH;
            cabin.Action_BoostName = new UnityEngine.Localization.LocalizedString("Action", "FAMILY_COMMUNICATION");
            TooltipsProductor drillTip = ProductorTooltip(drill);
            // The drill's head has its own collider, which hands its hover to the drill's tooltip.
            Make.Object<BoxCollider>("Head", drill.transform).gameObject.AddComponent<ColliderTriggerToolTips>()._ref = drillTip;
            TooltTipsStorage dumpsterTip = dumpster.gameObject.AddComponent<TooltTipsStorage>();
            dumpsterTip.UnitWordStorage = Loc("Tooltips", "STORAGE_UNIT");
            dumpsterTip.TimeBeforeFullStorage = Loc("Tooltips", "STORAGE_FULL_IN");
            dumpsterTip.BonusStorage = Loc("Tooltips", "STORAGE_BONUS");
            dumpsterTip.StationStorage = Loc("Tooltips", "STORAGE_STATION");
            furnace.gameObject.AddComponent<ToolTipsTransformateur>();

            Slot(Hub, "SlotDrill", new Vector3(-8, 0, 8), drill);
            Slot(Hub, "SlotDumpster", new Vector3(-8, 0, -8), dumpster);
            Slot(Hub, "SlotFurnace", new Vector3(6, 0, 7), furnace);
            Slot(Hub, "SlotCabin", new Vector3(8, 0, -8), cabin);
            Slot(Hub, "SlotFree", new Vector3(0, 0, 8));
            BuildCrewMachines();
            BuildWorkshopMachines();
        }

        /// <summary>
        /// The item exchanger and the craft table, with the panels they open: PannelManager.Exchange
        /// (the character's equipment beside the station's storage) and PannelManager.ArmoryPanel.
        /// </summary>
        public static void BuildWorkshopMachines()
        {
            EchangeurController exchanger = Machine<EchangeurController>("ItemExchanger", INTERACTABLE.ITEM_EXCHANGER);
            CraftTableController craft = Machine<CraftTableController>("CraftTable", INTERACTABLE.CRAFT_TABLE);
            EngineTooltip(exchanger);
            EngineTooltip(craft);
            Slot(Hub, "SlotExchanger", new Vector3(3, 0, -6), exchanger);
            Slot(Hub, "SlotCraftTable", new Vector3(6, 0, -3), craft);

            GameObject exchange = Make.Ui("Exchange", null);
            EquipmentPanel(exchange.transform);
            StoragePanel(exchange.transform);
            Pannels.Exchange = Make.Prefab(exchange.transform).gameObject;

            ArmoryPanelManager armory = Make.Ui<ArmoryPanelManager>("Armory", null);
            armory.CharacterEquipment = EquipmentPanel(armory.transform);
            armory.StationStorage = StoragePanel(armory.transform);
            armory.Craftable = ArmoryCategory("Craftable", armory.transform);
            armory.Uncraftable = ArmoryCategory("Uncraftable", armory.transform);
            armory.Prerequisite = ArmoryCategory("Prerequisite", armory.transform);
            armory.ItemDescription = ArmoryDescription(armory.transform);
            Pannels.ArmoryPanel = Make.Prefab(armory).gameObject;
        }

        /// <summary>The hover tooltip of a machine without one of its own kind: its name, upgrades and description.</summary>
        private static T EngineTooltip<T>(T engine) where T : ControllerEngine
        {
            ToolTipsEngine tip = engine.gameObject.AddComponent<ToolTipsEngine>();
            tip.ShowLevel2Name = true;
            tip.ShowLevel2Upgrade = true;
            tip.ShowLevel2Description = true;
            return engine;
        }

        /// <summary>A producer's hover tooltip (TooltipsProductor): its production, its stock and the time until it is full.</summary>
        private static TooltipsProductor ProductorTooltip(ControllerProductor productor)
        {
            TooltipsProductor tip = productor.gameObject.AddComponent<TooltipsProductor>();
            tip.UnitWordProduction = Loc("Tooltips", "PRODUCTOR_PRODUCTION");
            tip.UnitWordStorage = Loc("Tooltips", "PRODUCTOR_STORAGE");
            tip.StateProductor3 = Loc("Tooltips", "PRODUCTOR_FULL_IN");
            return tip;
        }

        /// <summary>A localized text as the inspector holds it: its table and key.</summary>
        private static UnityEngine.Localization.LocalizedString Loc(string table, string key)
        {
            return new UnityEngine.Localization.LocalizedString(table, key);
        }

        /// <summary>A character's equipment (CharacterEquipmentManager) that its panel fills for the character it is given.</summary>
        private static CharacterEquipmentManager EquipmentPanel(Transform parent)
        {
            CharacterEquipmentManager equipment = CharacterEquipment("Equipment", parent);
            equipment.DisableButtons = false;
            return equipment;
        }

        /// <summary>The station's storage grid (StationStorageManager and its InventoryStorage of item cells).</summary>
        private static StationStorageManager StoragePanel(Transform parent)
        {
            StationStorageManager storage = Make.Ui<StationStorageManager>("Storage", parent);
            storage.Inventory = Make.Ui<InventoryStorage>("Grid", storage.transform);
            storage.Inventory.Content = Make.Ui("Content", storage.Inventory.transform).transform;
            storage.Inventory.ItemPrefab = Make.Prefab(ItemCell(null, ITEM_SLOT.ANY)).gameObject;
            return storage;
        }

        /// <summary>One tab of the armory (its header, arrow and list of item entries).</summary>
        private static ArmoryCategoryPrefab ArmoryCategory(string name, Transform parent)
        {
            ArmoryCategoryPrefab tab = Make.Ui<ArmoryCategoryPrefab>(name, parent);
            tab.Title = Make.Text("Title", tab.transform, name);
            tab.Background = tab.gameObject.AddComponent<Image>();
            tab.ScrollView = Make.Ui<ScrollRect>("ScrollView", tab.transform);
            tab.Arrow = (RectTransform)Make.Ui<Image>("Arrow", tab.transform).transform;
            tab.Content = Make.Ui("Content", tab.ScrollView.transform).transform;
            ArmoryItemPrefab entry = Make.Ui<ArmoryItemPrefab>("Item", null);
            entry.Sprite = Make.Ui<Image>("Icon", entry.transform);
            entry.Title = (TextMeshProUGUI)Make.Text("Name", entry.transform);
            tab.ArmoryItemPrefab = Make.Prefab(entry).gameObject;
            return tab;
        }

        /// <summary>The armory's item page: name, type, time, costs and machines needed, the batch count and start/stop.</summary>
        private static ArmoryItemDescription ArmoryDescription(Transform parent)
        {
            ArmoryItemDescription page = Make.Ui<ArmoryItemDescription>("Description", parent);
            page.ItemDescription = Make.Text("Text", page.transform);
            page.TitleText = (TextMeshProUGUI)Make.Text("Title", page.transform);
            page.TypeText = (TextMeshProUGUI)Make.Text("Type", page.transform);
            page.TypeIcon = Make.Ui<Image>("TypeIcon", page.transform);
            page.ItemIcon = Make.Ui<Image>("ItemIcon", page.transform);
            page.TimeText = (TextMeshProUGUI)Make.Text("Time", page.transform);
            page.CountText = (TextMeshProUGUI)Make.Text("Count", page.transform);
            page.MaterialTransform = Make.Ui("Materials", page.transform).transform;
            page.RequiredMachineTransform = Make.Ui("Machines", Make.Ui("Required", page.transform).transform).transform;
            page.BuffTransform = Make.Ui("Buffs", page.transform).transform;
            page.RequiredIcon = Make.Ui<Image>("RequiredIcon", page.transform);
            page.MaterialPrefab = Make.Prefab(Row("Material")).gameObject;
            page.MachinePrfab = Make.Prefab(Row("Machine")).gameObject;
            page.BuffPrefab = Make.Prefab(Row("Buff")).gameObject;
            page.AddButton = Make.Button("Add", page.transform);
            page.RemoveButton = Make.Button("Remove", page.transform);
            page.StartButton = Make.Button("Start", page.transform);
            page.StopButton = Make.Button("Stop", page.transform);
            page.AutoEquip = Make.Ui<Toggle>("AutoEquip", page.transform);
            page.gameObject.SetActive(false);
            return page;
        }

        /// <summary>A row of the item page: an icon and its text.</summary>
        private static Image Row(string name)
        {
            Image icon = Make.Ui<Image>(name, null);
            Make.Text("Text", icon.transform);
            return icon;
        }

        /// <summary>
        /// The hub's crew machines: the refectory with its chairs, the sport machine, the medical bed
        /// beside its orthopaedic table, the space-culture module (a fruit producer) and the electrolyser.
        /// </summary>
        public static void BuildCrewMachines()
        {
            RefectoryController refectory = Machine<RefectoryController>("Refectory", INTERACTABLE.REFECTORY, UPGRADE.COST_REDUCTION, UPGRADE.SPEED_RECOVERY);
            refectory.Jauge = JAUGE.HUNGER;
            refectory.Action_BoostName = new UnityEngine.Localization.LocalizedString("Action", "EAT_REFECTORY");
            for (int i = 0; i < 2; i++)
            {
                RefectoryChair chair = Make.Object<RefectoryChair>("Chair" + i, refectory.transform);
                chair.transform.localPosition = new Vector3(i * 2 - 1, 0, -1.2f);
                chair.ChairAnimator = chair.gameObject.AddComponent<Animator>();
                chair.ChairEntrance = Make.Object("ChairEntrance", chair.transform).transform;
                chair.ChairEntrance.localPosition = new Vector3(0, 0, -0.8f);
                refectory.ChairEntrance.Add(chair);
            }

            SportEngineController sport = Machine<SportEngineController>("SportEngine", INTERACTABLE.SPORT_ENGINE, UPGRADE.MUSCU_BENCH);
            sport.EntranceBancMuscu.localPosition = new Vector3(1.5f, 0, -1.5f);

            MedicalBed bed = Machine<MedicalBed>("MedicalBed", INTERACTABLE.MEDICAL_BED);
            bed.EntranceSoin.localPosition = new Vector3(1.5f, 0, 0);
            OrtopedieTable table = Machine<OrtopedieTable>("OrthopaedicTable", INTERACTABLE.ORTHOPAEDIC_TABLE);

            SpatioCulture farm = Machine<SpatioCulture>("SpatioCulture", INTERACTABLE.FRUIT_FARM,
                UPGRADE.INCREASE_BLOC, UPGRADE.INCREASE_BLOC, UPGRADE.STOCKAGE_QUANTITY, UPGRADE.CYCLE_SPEED);
            farm.Ressource = RESSOURCES.FRUIT;
            // The second extra block comes after the first.
            farm.Upgrades[1].UpgradeIndexRequirement.Add(0);
            farm.EndBlockPos.AddRange(new[] { 0f, 1f, 2f });
            for (int i = 0; i < 3; i++)
            {
                farm.MidBlock.Add(Make.Object("MidBlock" + i, farm.transform).transform);
                farm.LampesUV.Add(Make.Object("LampUV" + i, farm.transform).transform);
            }

            foreach (ControllerEngine engine in new ControllerEngine[] { refectory, sport, bed, table })
            {
                EngineTooltip(engine);
            }
            ProductorTooltip(farm);
            Slot(Hub, "SlotRefectory", new Vector3(-6, 0, 3), refectory);
            Slot(Hub, "SlotSport", new Vector3(6, 0, 3), sport);
            Slot(Hub, "SlotMedical", new Vector3(-6, 0, -3), bed);
            Slot(Hub, "SlotOrthopaedic", new Vector3(-3, 0, -6), table);
            Slot(Hub, "SlotFarm", new Vector3(3, 0, 6), farm);

            // The electrolyser (oxygen regulator) that fills the station's rooms while the reactor runs.
            ControllerRegulator electrolyser = EngineTooltip(Machine<ControllerRegulator>("Electrolyser", INTERACTABLE.ELECTROLYSER));
            Slot(Hub, "SlotElectrolyser", new Vector3(-3, 0, 6), electrolyser);
        }

        /// <summary>The hub's model (made once): its name and the machines its slots can take.</summary>
        public static ModelRoom HubRoomModel()
        {
            if (HubModel == null)
            {
                HubModel = ScriptableObject.CreateInstance<ModelRoom>();
                HubModel.name = "HUB";
                HubModel.RoomEnginePref = new List<GameObject>();
                HubModel.PrefabBySize = new List<ModelRoom.PossibleRoom>();
                HubModel.RoomNameLOC = new UnityEngine.Localization.LocalizedString("Engine", "ROOM_HUB_NAME");
                HubModel.RoomDescriptionLOC = new UnityEngine.Localization.LocalizedString("Engine", "ROOM_HUB_DES");
                HubModel.Symbol = (Sprite)Blank(typeof(Sprite), null, "Symbol");
                Hub.RoomData = HubModel;
            }
            return HubModel;
        }

        /// <summary>
        /// A machine prefab (kept inactive outside the scene) of that kind, with a collider to be
        /// clicked, an entrance in front of it and its upgrades not installed; the hub's model lists it,
        /// and so does the station's catalogue of interactables (StationManager.Interactables).
        /// </summary>
        public static T Machine<T>(string name, INTERACTABLE kind, params UPGRADE[] upgrades) where T : ControllerEngine
        {
            T engine = Make.Object<T>(name);
            engine.Kind = kind;
            engine.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
            engine._entrance = Make.Object("__Entrance Position__", engine.transform).transform;
            engine._entrance.localPosition = new Vector3(0, 0, -1.5f);
            foreach (UPGRADE type in upgrades)
            {
                engine.Upgrades.Add(new Upgrade { Type = type, Progression = new CustomFloat(-1), UpgradeIndexRequirement = new List<int>(), RefController = engine });
            }
            Blanks(engine, true);
            Make.Prefab(engine);
            HubRoomModel().RoomEnginePref.Add(engine.gameObject);
            Station.Interactables.Add(engine.gameObject);
            return engine;
        }

        /// <summary>An engine slot of the room, free or holding the machine that a new game finds there.</summary>
        public static RoomSlot Slot(RoomController room, string name, Vector3 localPosition, ControllerEngine newGame = null, SlotKind nature = SlotKind.A)
        {
            RoomSlot slot = Make.Object<RoomSlot>(name, room.transform);
            slot.transform.localPosition = localPosition;
            slot.SlotNature = nature;
            slot.NewGameInstalledPrefab = newGame != null ? newGame.gameObject : null;
            room.SlotsRoom.Add(slot);
            return slot;
        }
    }
}
