using System.Linq;
using MimeRia.Engine;
using MimeRia.Room;
using MimeRia.Slot;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ConstructionTests
    {
        private const string ModulePanel = "/Canvas/Pannels/ModuleConstruction(Clone)";
        private const string EnginePanel = "/Canvas/Pannels/EngineConstruction(Clone)";
        // The pause menu's Save, End mission, then the main menu's Load of that save.
        internal const string SaveAndLoad = "key Escape\nframes 2\nclick " + Pause + "Buttons/Save\nframes 2\nclick " + Pause + "Buttons/EndMission\nframes 3\nclick /Canvas/Menu/Buttons/Load\n" +
            "click /Canvas/Menu/LoadPanel/Scroll/Viewport/Content/Save(Clone)/Load\nclick /Canvas/ConfirmPanel(Clone)/Apply\nframes 5\nkey Space\nframes 70";
        private const string InstalledMachine = EnginePanel + "/InstalledMachines/Content/InstalledMachine(Clone)";
        private const string Pause = "/Canvas/OptionPannel(Clone)/";
        private const string WithResources = "key Selectchar1\ncall RessourceManager.AddHundrerRessources";
        // The terminal's OPEN_BUILDING_UI, the Connectors tab, the corridor (the hub takes connectors only), then a click on its first ghost.
        private const string ChooseCorridor = WithResources + "\ncall ControllerConstructor.OpenUIConstruction\nframes 10\nclick " + ModulePanel + "/Connectors\nclick " + ModulePanel + "/OneSize/Install\nframes 5";
        private const string BuildCorridor = ChooseCorridor + "\nhover /World/Station/Corridor(Clone)\nclick /World/Station/Corridor(Clone)";
        // Then the Modules tab and the small workshop, whose ghost stands at the corridor's free end.
        private const string BuildWorkshop = "call ControllerConstructor.OpenUIConstruction\nframes 10\nclick " + ModulePanel + "/Modules\nclick " + ModulePanel + "/TwoSizes/Small\nframes 5\nhover /World/Station/LittleRoom(Clone)\nclick /World/Station/LittleRoom(Clone)";
        // The room terminal's machine panel (its OPEN_ENGINE_UI button).
        private const string OpenPanel = "call PannelManager.OpenCreationEngineUI /World/Station/HUB/Terminal\nframes 10";
        // The first buildable machine (the carbon drill), its install button, then a click on the hub's free slot.
        private const string InstallMachine = WithResources + "\n" + OpenPanel + "\nclick " + EnginePanel + "/Buildable/Content/Machine(Clone)\nclick " + EnginePanel + "/Install/InstallButton\nframes 10\nhover /World/Station/HUB/SlotFree\npoint 0 0 8\nkey Leftclick";
        // In the open panel: the carbon dumpster's row, its first upgrade (EXTRA_QUANTITY) and the install button.
        private const string BuyDumpsterUpgrade = OpenPanel + "\nclick " + InstalledMachine + "#2/Select\nframes 2\nclick " + EnginePanel + "/Upgrades/Content/Upgrade(Clone)/Select\nframes 2\nclick " + EnginePanel + "/Upgrades/InstallButton\nframes 5";

        [Fact]
        public void ARoomChosenAndValidatedIsPaidAndTheRobotStartsBuildingIt()
        {
            using Session s = MachineTests.Playing(out string output);
            RessourceManager ressources = RessourceManager.Access;
            // The terminal's OPEN_BUILDING_UI button runs OpenUIConstruction.
            output += s.RunLogged(ChooseCorridor);
            // A ghost at each of the hub's two junctions.
            Assert.Equal(2, Object.FindObjectsOfType<RoomController>().Count(r => r.name == "Corridor(Clone)"));
            float carbon = ressources.RessourceValue(RESSOURCES.CARBON);

            output += s.RunLogged("hover /World/Station/Corridor(Clone)\nclick /World/Station/Corridor(Clone)\nframes 5");

            // ACTION_BLOCK_TERMINAL_INSTALL_CORRIDOR_COSTS 10 carbon.
            Assert.Equal(carbon - 10, ressources.RessourceValue(RESSOURCES.CARBON));
            Assert.Equal(0, GlobalRef.Access.Constructor.InstallProgression.Value);
            Assert.DoesNotContain(Object.FindObjectsOfType<RoomController>(), r => r.name == "Corridor(Clone)");

            // The selected character walks to the terminal; the robot goes out and builds. The roof
            // stays open while its arm turns at home, and closes behind it once it is out.
            ConstructionRobot robot = GlobalRef.Access.Calranex;
            for (int i = 0; i < 500 && (robot.CalranexInstructions.Count == 0 || robot.CalranexInstructions[0].Instruction != ConstructionRobot.CalranexInstruction.CalranexInstruc.rotation); i++)
            {
                output += s.RunLogged("frames 1");
            }
            output += s.RunLogged("frames 2");
            Assert.True(robot.RoofAnimator.GetCurrentAnimatorStateInfo(0).IsName("OpenRoofIdle"));
            output += s.RunLogged("frames 500");
            Assert.True(robot.RoofAnimator.GetCurrentAnimatorStateInfo(0).IsName("CloseRoofIdle"));
            Assert.Equal(ConstructionRobot.CalranexInstruction.CalranexInstruc.construction, robot.CalranexInstructions.Last().Instruction);
            Assert.InRange(GlobalRef.Access.Constructor.InstallProgression.Value, 0.5f, 99f);
            Assert.Single(Object.FindObjectsOfType<RoomController>(), r => r.name == "Corridor(Clone)");
            Assert.DoesNotContain("[error]", output);
        }

        /// <summary>
        /// A corridor on the hub, then a small workshop at its end, each built to the end: Jack, in
        /// good spirits (low morale stops a task at random), walks at x3 and works at the clock's x10
        /// (its inspector button). ACTION_BLOCK_TERMINAL_INSTALL_CORRIDOR_LENGTH 45 s and the little
        /// room's 60 s are made 225 s and 300 s by his REPARATION 1.
        /// </summary>
        private static RoomController BuiltWorkshop(Session s, ref string output)
        {
            output += s.RunLogged("call CharacterManager.SetJauge Jack MENTAL_HEALTH 90\n" + BuildCorridor + "\nkey numpad3\nframes 150\ncall ClockController.SetGameSpeed 10\nframes 750");
            output += s.RunLogged(BuildWorkshop + "\nframes 100\ncall ClockController.SetGameSpeed 10\nframes 720");
            return StationManager.Access.InstalledRooms.Last();
        }

        [Fact]
        public void ARoomBuiltToTheEndIsJoinedThroughAConnectorAQuakeBreachesItAndASaveKeepsIt()
        {
            using Session s = MachineTests.Powered(out string output);
            RoomController room = BuiltWorkshop(s, ref output);

            Assert.Equal(new[] { "HUB", "Corridor(Clone)", "LittleRoom(Clone)" }, StationManager.Access.InstalledRooms.Select(r => r.name));
            Assert.Equal("Workshop", room.RoomData.name);
            Assert.Equal(-1, GlobalRef.Access.Constructor.InstallProgression.Value);
            // Only the rooms themselves are left: the ghosts and the robot's preview are gone.
            Assert.Single(Object.FindObjectsOfType<RoomController>(), r => r.name == "LittleRoom(Clone)");
            RoomController corridor = StationManager.Access.InstalledRooms[1];
            Assert.Contains(GlobalRef.Access.HubRef.Jonctions, j => j.ConnectedRoom() == corridor);
            Assert.Contains(room.Jonctions, j => j.ConnectedRoom() == corridor);
            Assert.Equal(2, room.Walls.Count);
            Assert.All(room.Walls, w => Assert.True(w.IsIntact));

            // Quakes (their inspector button NewSeism) until one breaches the workshop: its wall looks
            // for the suppressors of the corridor it is joined to.
            for (int i = 0; i < 8 && room.Walls.All(w => w.IsIntact); i++)
            {
                output += s.RunLogged("call SeismManager.NewSeism 9 1\nframes 200");
            }
            Assert.Contains(room.Walls, w => !w.IsIntact);

            // A save and load keep them: rebuilt from the save, joined and installed again.
            output += s.RunLogged(SaveAndLoad);
            Assert.False(Singleton<DataManager>.Access.IsNewGame);
            Assert.Equal(new[] { "HUB", "Corridor(Clone)", "LittleRoom(Clone)" }, StationManager.Access.InstalledRooms.Select(r => r.name));
            room = StationManager.Access.InstalledRooms.Last();
            Assert.Equal("Workshop", room.RoomData.name);
            Assert.Contains(room.Jonctions, j => j.ConnectedRoom() == StationManager.Access.InstalledRooms[1]);
            Assert.Equal(-1, GlobalRef.Access.Constructor.InstallProgression.Value);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AMachineIsInstalledInANewWorkshopsSlotFromItsTerminal()
        {
            using Session s = MachineTests.Powered(out string output);
            RoomController room = BuiltWorkshop(s, ref output);
            RoomSlot slot = room.SlotsRoom[0];
            Vector3 terminal = room.RefTerminal.transform.position, at = slot.transform.position;
            float carbon = RessourceManager.Access.RessourceValue(RESSOURCES.CARBON);

            // A right click on the workshop's terminal: its Machines button, the first buildable
            // machine (the carbon drill) and its install button, then a click on the workshop's slot.
            output += s.RunLogged(System.FormattableString.Invariant($"key Selectchar1\nframes 30\npoint {terminal.x} 0.3 {terminal.z}\nkey Rightclick\nframes 10\n") +
                "click /Canvas/ActionMenu(Clone)/ActionButton(Clone)\nframes 10\nclick " + EnginePanel + "/Buildable/Content/Machine(Clone)\nclick " + EnginePanel + "/Install/InstallButton\nframes 10\n" +
                System.FormattableString.Invariant($"hover /World/Station/LittleRoom(Clone)/Slot0\npoint {at.x} 0 {at.z}\nkey Leftclick\nframes 3"));
            Assert.Equal(carbon - 8, RessourceManager.Access.RessourceValue(RESSOURCES.CARBON));
            Assert.Same(slot, room.PendingEngineRoom);

            // Jack walks to that terminal and installs the drill there.
            output += s.RunLogged("key numpad3\nframes 300");
            Assert.Same(room.RefTerminal, MimeRia.Character.CharacterManager.Access.GetSelectedCharacter().CurrentAction.ActionTarget);
            Assert.True(slot.Progress.Value > 0);
            // Until its install is done, the drill in the slot is inactive: not shown, no menu.
            Assert.False(slot.GetComponentInChildren<ControllerProductor>(true).gameObject.activeSelf);

            // The lift, off the line where rooms join the hub, takes Jack up, then down to the terrain outside every room.
            MimeRia.Character.ControllerChar jack = MimeRia.Character.CharacterManager.Access.GetSelectedCharacter();
            AscenssorController lift = Object.FindObjectOfType<AscenssorController>();
            output += s.RunLogged(WorldTests.Order(lift.transform.position) + "frames 300");
            Assert.True(jack.InsideStation.Value);
            output += s.RunLogged(WorldTests.Order(lift.transform.position) + "frames 200");
            Assert.False(jack.InsideStation.Value);
            Assert.True(Vector3.Distance(jack.transform.position, lift.WaitingTerrain.position) < 1, jack.transform.position.ToString());
            Assert.DoesNotContain(StationManager.Access.InstalledRooms, r => r.RoomCollider.bounds.Contains(jack.transform.position + Vector3.up));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AnInterruptedRoomBuildResumesFromTheConstructor()
        {
            using Session s = MachineTests.Powered(out string output);
            CustomFloat progress = GlobalRef.Access.Constructor.InstallProgression;
            output += s.RunLogged(BuildCorridor + "\nkey numpad3\nframes 400");
            Assert.True(progress.Value > 0);

            // Another order (a move) interrupts the character: the build stands still.
            output += s.RunLogged("point 26 0 20\nkey Rightclick\nframes 30");
            float stopped = progress.Value;
            output += s.RunLogged("frames 60");
            Assert.Equal(stopped, progress.Value);

            // The constructor's action menu while a build is pending: ACTION_CANCEL, then RESUME.
            output += s.RunLogged("call UiManager.OpenActionMenu /World/Station/HUB/Constructor\nframes 10\nclick /Canvas/ActionMenu(Clone)/ActionButton(Clone)#2\nframes 400");

            Assert.True(progress.Value > stopped);
            Assert.Equal(ConstructionRobot.CalranexInstruction.CalranexInstruc.construction, GlobalRef.Access.Calranex.CalranexInstructions[0].Instruction);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ChoosingAMachineAndASlotPaysAndStartsItsInstallation()
        {
            using Session s = GameStart.NewGame();
            RessourceManager ressources = RessourceManager.Access;
            // The room terminal's button runs PannelManager.OpenCreationEngineUI on it.
            string output = s.RunLogged("call RessourceManager.AddHundrerRessources\ncall PannelManager.OpenCreationEngineUI /World/Station/HUB/Terminal\nframes 10\nclick " + EnginePanel + "/Buildable/Content/Machine(Clone)\nclick " + EnginePanel + "/Install/InstallButton\nframes 10");
            RoomSlot slot = GameObject.Find("/World/Station/HUB/SlotFree").GetComponent<RoomSlot>();
            Assert.Equal(1, slot.transform.childCount);
            float carbon = ressources.RessourceValue(RESSOURCES.CARBON);

            output += s.RunLogged("hover /World/Station/HUB/SlotFree\npoint 0 0 8\nkey Leftclick\nframes 3");

            Assert.Equal(carbon - 8, ressources.RessourceValue(RESSOURCES.CARBON));
            Assert.Equal(0, slot.Progress.Value);
            Assert.Same(slot, GlobalRef.Access.HubRef.PendingEngineRoom);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AMachineInstalledToTheEndWorksGoalManagerHearsOfItAndASaveKeepsIt()
        {
            using Session s = MachineTests.Playing(out string output);
            int heard = 0;
            GoalManager.Access.NewPuitCarbon += () => heard++;
            // The first buildable machine is the carbon drill; ACTION_CARBON_DRILL_INSTALLATION_LENGTH 60 s, made 300 s by Jack's INFORMATIC 1; at x3.
            output += s.RunLogged(InstallMachine + "\nkey numpad3\nframes 3200");

            RoomSlot slot = GameObject.Find("/World/Station/HUB/SlotFree").GetComponent<RoomSlot>();
            Assert.True(slot.InstallationDone);
            ControllerProductor drill = Assert.IsType<ControllerProductor>(slot.InstalledEngine);
            Assert.True(drill.gameObject.activeInHierarchy);
            Assert.Contains(drill, StationManager.Access.AllInstalledEngine);
            Assert.Equal(1, heard);
            // The new drill works: its stock fills.
            float stock = drill.RessourceAmount.Value;
            output += s.RunLogged("frames 100");
            Assert.True(drill.RessourceAmount.Value > stock);

            // A save and load keep it.
            output += s.RunLogged(SaveAndLoad);
            Assert.False(Singleton<DataManager>.Access.IsNewGame);
            slot = GameObject.Find("/World/Station/HUB/SlotFree").GetComponent<RoomSlot>();
            Assert.True(slot.InstallationDone);
            Assert.IsType<ControllerProductor>(slot.InstalledEngine);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheInstalledMachinesLocateAMachineAndBuyItsUpgradeWhichCancelRefunds()
        {
            using Session s = MachineTests.Powered(out string output);
            ControllerStockage dumpster = Object.FindObjectOfType<ControllerStockage>();
            // The installed machines in slot order: the carbon drill, then the carbon dumpster.
            output += s.RunLogged(WithResources + "\n" + OpenPanel + "\nclick " + InstalledMachine + "#2/Locate\nframes 90");
            Assert.Null(GameObject.Find(EnginePanel));
            Vector3 centre = Object.FindObjectOfType<MimeRia.Camera.CameraData>().SphCam.Get();
            Assert.Equal(dumpster.Entrance.position.x, centre.x, 0.5f);
            Assert.Equal(dumpster.Entrance.position.z, centre.z, 0.5f);

            float fiber = RessourceManager.Access.RessourceValue(RESSOURCES.CARBON_FIBER);
            output += s.RunLogged(BuyDumpsterUpgrade);
            // UPG_CARBON_DUMBSTER_EXTRA_QUANTITY_COSTS 4 carbon fiber and 2 electronic parts; the selected character goes to the terminal.
            Assert.Equal(fiber - 4, RessourceManager.Access.RessourceValue(RESSOURCES.CARBON_FIBER));
            Assert.Equal(0, dumpster.Upgrades[0].Progression.Value);
            Assert.Null(GameObject.Find(EnginePanel));
            Assert.Same(dumpster.GetComponentInParent<RoomSlot>(), GlobalRef.Access.HubRef.PendingUpgradeEngineRoom);

            // The room terminal's action menu while an upgrade is pending: ACTION_CANCEL, then RESUME.
            output += s.RunLogged("call UiManager.OpenActionMenu /World/Station/HUB/Terminal\nframes 10\nclick /Canvas/ActionMenu(Clone)/ActionButton(Clone)#1\nframes 5");

            Assert.Equal(fiber, RessourceManager.Access.RessourceValue(RESSOURCES.CARBON_FIBER));
            Assert.Equal(-1, dumpster.Upgrades[0].Progression.Value);
            Assert.Null(GlobalRef.Access.HubRef.PendingUpgradeEngineRoom);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void CancellingARoomBuildRefundsItsCostInFull()
        {
            using Session s = MachineTests.Powered(out string output);
            RessourceManager ressources = RessourceManager.Access;
            output += s.RunLogged(ChooseCorridor);
            float carbon = ressources.RessourceValue(RESSOURCES.CARBON);
            output += s.RunLogged("hover /World/Station/Corridor(Clone)\nclick /World/Station/Corridor(Clone)\nframes 5");
            Assert.Equal(carbon - 10, ressources.RessourceValue(RESSOURCES.CARBON));

            // The constructor's action menu while a build is pending: ACTION_CANCEL, then RESUME.
            output += s.RunLogged("call UiManager.OpenActionMenu /World/Station/HUB/Constructor\nframes 10\nclick /Canvas/ActionMenu(Clone)/ActionButton(Clone)#1\nframes 5");

            Assert.Equal(carbon, ressources.RessourceValue(RESSOURCES.CARBON));
            Assert.Equal(-1, GlobalRef.Access.Constructor.InstallProgression.Value);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void CancellingAMachineInstallationRefundsItAndFreesTheSlot()
        {
            using Session s = MachineTests.Powered(out string output);
            RessourceManager ressources = RessourceManager.Access;
            output += s.RunLogged("key Selectchar1\ncall RessourceManager.AddHundrerRessources\ncall PannelManager.OpenCreationEngineUI /World/Station/HUB/Terminal\nframes 10\nclick " + EnginePanel + "/Buildable/Content/Machine(Clone)\nclick " + EnginePanel + "/Install/InstallButton\nframes 10");
            float carbon = ressources.RessourceValue(RESSOURCES.CARBON);
            output += s.RunLogged("hover /World/Station/HUB/SlotFree\npoint 0 0 8\nkey Leftclick\nframes 3");
            Assert.Equal(carbon - 8, ressources.RessourceValue(RESSOURCES.CARBON));

            // The room terminal's action menu while an installation is pending: ACTION_CANCEL, then RESUME.
            output += s.RunLogged("call UiManager.OpenActionMenu /World/Station/HUB/Terminal\nframes 10\nclick /Canvas/ActionMenu(Clone)/ActionButton(Clone)#1\nframes 5");

            Assert.Equal(carbon, ressources.RessourceValue(RESSOURCES.CARBON));
            Assert.Null(GlobalRef.Access.HubRef.PendingEngineRoom);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ABrokenRobotOffersItsRepairAndTheCharacterRepairsIt()
        {
            using Session s = MachineTests.Powered(out string output);
            // The robot out building a corridor.
            output += s.RunLogged(BuildCorridor + "\nkey numpad3\nframes 200");
            // What the storm does to the robot (its inspector button BreakCalranex): it drives to the build's start and breaks down there.
            output += s.RunLogged("call ConstructionRobot.BreakCalranex true\nframes 60");
            Assert.Equal(ConstructionRobot.CalranexInstruction.CalranexInstruc.breaked, GlobalRef.Access.Calranex.CalranexInstructions[0].Instruction);

            // A save and load keep it broken, with its danger icon.
            output += s.RunLogged(SaveAndLoad);
            ConstructionRobot robot = GlobalRef.Access.Calranex;
            Assert.True(robot.IsBreaked);
            Assert.Contains("DangerIcon(Clone)", s.Run("show /Canvas/UIWorldManager"));
            // A high mental health keeps him from refusing the order.
            output += s.RunLogged("key Selectchar1\ncall CharacterManager.SetJauge Jack MENTAL_HEALTH 90\ncall UiManager.OpenActionMenu /World/Station/HUB/ConstructionRobot\nframes 10");
            Assert.Contains("Label: ", s.Run("show /Canvas/ActionMenu(Clone)"));

            // ACTION_CALRANEX_REPARATION_LENGTH 60 s, made 300 s by Jack's REPARATION 1; at x3, under a fifth of it.
            output += s.RunLogged("click /Canvas/ActionMenu(Clone)/ActionButton(Clone)\nkey numpad3\nframes 500");

            MimeRia.Character.ControllerChar character = MimeRia.Character.CharacterManager.Access.GetSelectedCharacter();
            Assert.Same(robot, character.CurrentAction.ActionTarget);
            Assert.InRange(character.CurrentAction.Timer, 10f, 299f);
            Assert.True(robot.IsBreaked);
            // The rest at the clock's top speed (its inspector button SetGameSpeed).
            output += s.RunLogged("call ClockController.SetGameSpeed 10\nframes 900");
            Assert.False(robot.IsBreaked);
            Assert.Equal(ConstructionRobot.CalranexInstruction.CalranexInstruc.construction, robot.CalranexInstructions[0].Instruction);
            Assert.DoesNotContain("[error]", output);
        }
    }
}
