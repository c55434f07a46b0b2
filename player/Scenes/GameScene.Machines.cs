// The "Game" scene's machines: the hub's engine slots with the machines that a new game finds
// installed there (producer, storage, transformer, boosters), each machine a prefab that the slot
// instantiates, with its upgrades as the prefab lists them.
using System.Collections.Generic;
using MimeRia.Engine;
using MimeRia.Room;
using MimeRia.Slot;
using UnityEngine;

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
            CabineCommunication cabin = Machine<CabineCommunication>("CabinCommunication", INTERACTABLE.CABIN_COMMUNICATION);
            cabin.Jauge = JAUGE.MENTAL_HEALTH;
            cabin.Action_BoostName = new UnityEngine.Localization.LocalizedString("Action", "FAMILY_COMMUNICATION");

            Slot(Hub, "SlotDrill", new Vector3(-8, 0, 8), drill);
            Slot(Hub, "SlotDumpster", new Vector3(-8, 0, -8), dumpster);
            Slot(Hub, "SlotFurnace", new Vector3(8, 0, 8), furnace);
            Slot(Hub, "SlotCabin", new Vector3(8, 0, -8), cabin);
            Slot(Hub, "SlotFree", new Vector3(0, 0, 8));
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
        /// clicked, an entrance in front of it and its upgrades not installed; the hub's model lists it.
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
