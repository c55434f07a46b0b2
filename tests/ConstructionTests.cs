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

        [Fact]
        public void ARoomChosenAndValidatedIsPaidAndTheRobotStartsBuildingIt()
        {
            using Session s = MachineTests.Playing(out string output);
            RessourceManager ressources = RessourceManager.Access;
            // The terminal's OPEN_BUILDING_UI button runs OpenUIConstruction.
            output += s.RunLogged("key Selectchar1\ncall RessourceManager.AddHundrerRessources\ncall ControllerConstructor.OpenUIConstruction\nframes 10\nclick " + ModulePanel + "/Modules\nclick " + ModulePanel + "/TwoSizes/Small\nframes 5");
            Assert.Equal(2, Object.FindObjectsOfType<RoomController>().Count(r => r.name == "LittleRoom(Clone)"));
            float carbon = ressources.RessourceValue(RESSOURCES.CARBON), fiber = ressources.RessourceValue(RESSOURCES.CARBON_FIBER);

            output += s.RunLogged("hover /World/Station/LittleRoom(Clone)\nclick /World/Station/LittleRoom(Clone)\nframes 5");

            Assert.Equal(carbon - 15, ressources.RessourceValue(RESSOURCES.CARBON));
            Assert.Equal(fiber - 3, ressources.RessourceValue(RESSOURCES.CARBON_FIBER));
            Assert.Equal(0, GlobalRef.Access.Constructor.InstallProgression.Value);
            Assert.DoesNotContain(Object.FindObjectsOfType<RoomController>(), r => r.name == "LittleRoom(Clone)");

            // The selected character walks to the terminal; the robot goes out and builds.
            output += s.RunLogged("frames 500");
            ConstructionRobot robot = GlobalRef.Access.Calranex;
            Assert.Equal(ConstructionRobot.CalranexInstruction.CalranexInstruc.construction, robot.CalranexInstructions.Last().Instruction);
            Assert.InRange(GlobalRef.Access.Constructor.InstallProgression.Value, 0.5f, 99f);
            Assert.Single(Object.FindObjectsOfType<RoomController>(), r => r.name == "LittleRoom(Clone)");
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
        public void RelaunchReactorFromTheActionMenuRestoresPower()
        {
            using Session s = MachineTests.Playing(out string output);
            ControllerGenerator reactor = StationManager.Access.RefReactor;
            Assert.False(reactor.Power.Value);
            // What a right click on the reactor does: its action menu, with RELAUNCH_REACTOR.
            output += s.RunLogged("key Selectchar1\ncall UiManager.OpenActionMenu /World/Station/HUB/Reactor\nframes 10\nclick /Canvas/ActionMenu(Clone)/ActionButton(Clone)\nkey numpad3\nframes 3100");
            // ACTION_BLOCK_TERMINAL_RESTART_REACTOR_LENGTH 60 s, made 300 s by the character's skill and speed; at x3.
            Assert.True(reactor.Power.Value);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void CancellingARoomBuildRefundsItsCostInFull()
        {
            using Session s = MachineTests.Powered(out string output);
            RessourceManager ressources = RessourceManager.Access;
            output += s.RunLogged("key Selectchar1\ncall RessourceManager.AddHundrerRessources\ncall ControllerConstructor.OpenUIConstruction\nframes 10\nclick " + ModulePanel + "/Modules\nclick " + ModulePanel + "/TwoSizes/Small\nframes 5");
            float carbon = ressources.RessourceValue(RESSOURCES.CARBON), fiber = ressources.RessourceValue(RESSOURCES.CARBON_FIBER);
            output += s.RunLogged("hover /World/Station/LittleRoom(Clone)\nclick /World/Station/LittleRoom(Clone)\nframes 5");
            Assert.Equal(carbon - 15, ressources.RessourceValue(RESSOURCES.CARBON));

            // The constructor's action menu while a build is pending: ACTION_CANCEL, then RESUME.
            output += s.RunLogged("call UiManager.OpenActionMenu /World/Station/HUB/Constructor\nframes 10\nclick /Canvas/ActionMenu(Clone)/ActionButton(Clone)#1\nframes 5");

            Assert.Equal(carbon, ressources.RessourceValue(RESSOURCES.CARBON));
            Assert.Equal(fiber, ressources.RessourceValue(RESSOURCES.CARBON_FIBER));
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
            ConstructionRobot robot = GlobalRef.Access.Calranex;
            // What the storm does to the robot (its inspector button BreakCalranex).
            output += s.RunLogged("call ConstructionRobot.BreakCalranex true\nframes 5");
            Assert.True(robot.IsBreaked);
            output += s.RunLogged("key Selectchar1\ncall UiManager.OpenActionMenu /World/Station/HUB/ConstructionRobot\nframes 10");
            Assert.Contains("Label: ", s.Run("show /Canvas/ActionMenu(Clone)"));

            // ACTION_CALRANEX_REPARATION_LENGTH 60 s, made 300 s by Jack's REPARATION 1; at x3, under a fifth of it.
            output += s.RunLogged("click /Canvas/ActionMenu(Clone)/ActionButton(Clone)\nkey numpad3\nframes 500");

            MimeRia.Character.ControllerChar character = MimeRia.Character.CharacterManager.Access.GetSelectedCharacter();
            Assert.Same(robot, character.CurrentAction.ActionTarget);
            Assert.InRange(character.CurrentAction.Timer, 10f, 299f);
            Assert.True(robot.IsBreaked);
            Assert.DoesNotContain("[error]", output);
        }
    }
}
