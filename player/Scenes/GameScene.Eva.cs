// The "Game" scene's suit and life-support systems of the hub: the airlock (ControllerSAS) in the
// hub's west wall between the hub and the terrain, with its door animator's states; the EVA module
// (ControllerModuleEVA, its tooltip TooltipsEVA) where a character leaves or takes the suit; the O2
// recharge station (StationRechargeO2) with its two hoses; a bunk (ControllerCouchette); a door
// (ControllerDoor) with its animator.
using MimeRia.Engine;
using UnityEngine;

namespace Player
{
    public static partial class GameScene
    {
        /// <summary>The hub's suit and life-support systems; runs after BuildMachines.</summary>
        public static void BuildEva()
        {
            BuildAirlock();

            ControllerModuleEVA module = Machine<ControllerModuleEVA>("EvaModule", INTERACTABLE.EVA_SUIT, UPGRADE.EXTEND_O2, UPGRADE.AUTO_RELOAD);
            // The cabin: the spot inside where the walk in stops (within the stop box), the top glass
            // (its third material is the glass), the suit's parts.
            module.EntranceInside.localPosition = Vector3.zero;
            module.VitreDessus.sharedMaterials = new[] { new Material(Shader.Find("HDRP/Lit")), new Material(Shader.Find("HDRP/Lit")), new Material(Shader.Find("HDRP/Lit")) };
            module.EvaPart.Add(Make.Object("Suit", module.transform));
            // The cabin doors' sounds, named as the lift's doors name theirs.
            module.audioSourceOpenDoor.eventPath = "event:/Station/EVA/DoorOpen";
            module.audioSourceCloseDoor.eventPath = "event:/Station/EVA/DoorClose";
            TooltipsEVA moduleTip = module.gameObject.AddComponent<TooltipsEVA>();
            moduleTip.ShowLevel2Name = true;
            moduleTip.ShowLevel2Upgrade = true;
            moduleTip.ShowLevel2Description = true;
            Slot(Hub, "SlotEvaModule", new Vector3(-6, 0, -6), module);

            StationRechargeO2 o2 = EngineTooltip(Machine<StationRechargeO2>("O2Station", INTERACTABLE.O2_LOADING_STATION, UPGRADE.SPEED_RECOVERY));
            o2.Jauge = JAUGE.OXYGEN;
            o2.Action_BoostName = Loc("Action", "RELOAD_O2");
            Slot(Hub, "SlotO2Station", new Vector3(-6, 0, 5.5f), o2);

            ControllerCouchette bunk = EngineTooltip(Machine<ControllerCouchette>("Bunk", INTERACTABLE.BUNK, UPGRADE.SPEED_RECOVERY));
            bunk.Jauge = JAUGE.TIREDNESS;
            bunk.Action_BoostName = Loc("Action", "SLEEP_BUNK");
            Slot(Hub, "SlotBunk", new Vector3(2, 0, -2), bunk);

            BuildDoor();
        }

        /// <summary>
        /// The door in the hub's east wall (ControllerDoor): its repair spots and wall switches on
        /// either side, and its animator, which goes from closed to opening while openDoorBool holds
        /// and back when it drops.
        /// </summary>
        public static ControllerDoor BuildDoor()
        {
            ControllerDoor door = Make.Object<ControllerDoor>("Door", Hub.transform);
            door.transform.localPosition = new Vector3(8.5f, 0, 6.5f);
            door.Kind = INTERACTABLE.DOOR;
            // The door stands whole: only a repaired door lets characters register.
            door.Reparation.InitialValue = 100;
            door.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.5f, 2, 2);
            foreach ((string name, float x) in new[] { ("Front", -1f), ("Back", 1f) })
            {
                Make.Object("__repairSpot" + name + "__", door.transform).transform.localPosition = new Vector3(x, 0, 0);
                Make.Object("interrupteurPorte" + name, door.transform).AddComponent<Animator>();
            }
            Blanks(door, true);
            door.AnimatorRef.AddTransition("", "closeDoors");
            door.AnimatorRef.AddTransition("closeDoors", "openDoors", "openDoorBool", true);
            door.AnimatorRef.AddTransition("openDoors", "closeDoors", "openDoorBool", false);
            return door;
        }

        /// <summary>
        /// The airlock in the hub's west wall: its inner entrance on the hub's floor, its outer one on
        /// the terrain (the room found below it on the station and terrain layers), its body that
        /// the right-click reaches, the door animator's states (each move goes on to its idle), its
        /// two mode labels and the depressurisation effects.
        /// </summary>
        public static ControllerSAS BuildAirlock()
        {
            ControllerSAS sas = Make.Object<ControllerSAS>("Airlock", Hub.transform);
            sas.transform.localPosition = new Vector3(-8, 0, 0);
            // The doorway: a trigger on the layer that a walking character's path is cast against
            // (the character leaving it takes the room of the nearer entrance), on a kinematic body.
            sas.gameObject.layer = LayerMask.NameToLayer("Station inside");
            BoxCollider doorway = sas.gameObject.AddComponent<BoxCollider>();
            doorway.size = new Vector3(1, 2, 2);
            doorway.isTrigger = true;
            sas.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            // Its body, on the layer that the right-click reaches (its action menu).
            Make.Object<BoxCollider>("Body", sas.transform).size = doorway.size;
            sas.DoorAutomaticBehaviour = new CustomBool(true) { InitialValue = true };
            sas.EntranceInside = Make.Object("EntranceInside", sas.transform).transform;
            sas.EntranceInside.localPosition = new Vector3(1.5f, 0, 0);
            sas.EntranceOutside = Make.Object("EntranceOutside", sas.transform).transform;
            sas.EntranceOutside.localPosition = new Vector3(-1.5f, 0, 0);
            Make.Set(sas, "StationMask", (LayerMask)LayerMask.GetMask(StationLayer, "Terrain"));
            Make.Set(sas, "ForceOpenning", Loc("Action", "SAS_FORCE_OPENING"));
            Make.Set(sas, "AutomaticBehaviour", Loc("Action", "SAS_AUTOMATIC"));
            Blanks(sas, true);
            sas._entrance = sas.EntranceInside;
            sas.AnimatorRef.AddTransition("open doors", "open doors idle");
            sas.AnimatorRef.AddTransition("close doors", "close doors idle");
            return sas;
        }
    }
}
