/*
 * Tests of the rover's HUD buttons, driving and seats, plus the heat map export and the
 * checklist's debug button. Each test builds a Session, feeds it typed commands through Run or
 * RunLogged, then reads game state through GameScene, singletons and scene objects. Started waits
 * past the start fade so that clicks and clock-driven moves take effect. Crew orders go through
 * WorldTests.Order, and the seat tests start from MachineTests.Powered or CrewTests.TwoAwake.
 * Disposing the session with using resets the host and deletes its data folder.
 */
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RoverAndToolsTests
    {
        /// <summary>A new game once its start fade is over: the clock runs and the HUD is shown (about 11 s).</summary>
        private static Session Started()
        {
            // The caller owns the returned session and must dispose it; every test here does so
            // with using.
            Session s = GameStart.NewGame(2);
            s.Run("frames 340");
            return s;
        }

        [Fact]
        public void TheHudButtonsSwitchTheRoverBrakesAndTransmission()
        {
            using Session s = Started();
            RoverMovement rover = GameScene.Rover;
            // Both flags are read before the clicks, so the test holds whatever their starting
            // values are.
            bool brakes = rover.ActivateBreaks;
            bool transmission = rover.Transmission6x6;
            // The commands run one a line in order, so each button is clicked exactly once.
            s.Run("click /Canvas/HUD/RoverButtons/Brakes\nclick /Canvas/HUD/RoverButtons/Transmission6x6");
            Assert.NotEqual(brakes, rover.ActivateBreaks);
            Assert.NotEqual(transmission, rover.Transmission6x6);
        }

        [Fact]
        public void ThePilotPlacesATargetAndTheRoverDrivesThereWithItsCrew()
        {
            using Session s = Started();
            RoverMovement rover = GameScene.Rover;
            // The start position is kept so the z check below measures how far the rover actually
            // moved.
            Vector3 start = rover.transform.position;
            // The driver boards with the rover's "Piloter" button (its action menu's first), then
            // the pilot's left click on the ground places the target.
            string output = s.RunLogged("call ControllerGenerator.SetPower true\nkey Selectchar1\nframes 10\n" + WorldTests.Order(rover.transform.position + Vector3.up) + "key numpad3\nframes 300\n" +
                "point 30 0 45\nkey Leftclick\nframes 300");
            // The target is placed at z 45, and the rover must report arrival and have moved more
            // than 8 units along z.
            Assert.True(rover.Arrived);
            Assert.True(rover.transform.position.z > start.z + 8);
            // Single throws unless exactly one character is seated, and that character must sit
            // within 1 cm of the driver's seat 0.
            Assert.True(Vector3.Distance(rover.Seats[0].position, rover.UsedSeats.Keys.Single().transform.position) < 0.01f);
            // RunLogged returns what the commands printed, so any logged error fails the test.
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheHeatMapExportButtonWritesAPng()
        {
            using Session s = Started();
            // The PNG lands under Application.dataPath, and any old copy is deleted first so a
            // leftover file cannot pass the test.
            string file = System.IO.Path.Combine(Application.dataPath, "Script/2_Core Feature/Sistemic system/HeatMapH17.png");
            System.IO.File.Delete(file);
            s.Run("call HeatManager.SaveToPng H17");
            byte[] png = System.IO.File.ReadAllBytes(file);
            // The file is deleted again once read so that the test leaves nothing behind.
            System.IO.File.Delete(file);
            // These are the first four bytes of the PNG file signature, which shows the export
            // wrote an image and not just any file.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4).ToArray());
        }

        [Fact]
        public void TheChecklistsDebugButtonValidatesATaskAndMovesToTheNextGroup()
        {
            using Session s = GameStart.NewGame(2);
            // StartLog is prepended so that errors printed while the game was created also count,
            // since this test waits only 5 frames and not for Started.
            string output = GameStart.StartLog + s.RunLogged("frames 5\ncall UI_TaskListManager.DebugValidateTask 0\nframes 2");
            // Validating task 0 moves the list from group 0 to group 1.
            Assert.Equal(1, Singleton<UI_TaskListManager>.Access.CurrentGroup.Value);
            // The new group is expected to show three task items.
            Assert.Equal(3, Object.FindObjectsOfType<UI_ItemTaskListController>().Length);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void APassengerBoardsFromTheMenuTakesTheFreeDriversSeatAndLeaves()
        {
            using Session s = MachineTests.Powered(out string output);
            RoverMovement rover = GameScene.Rover;
            MimeRia.Character.ControllerChar jack = Singleton<MimeRia.Character.CharacterManager>.Access.GetAllChar()[0];
            Vector3 roof = rover.transform.position + Vector3.up;
            // Outside, the second button is "Devenir passager"; seated with the driver's seat free,
            // the buttons are "Sortir" and "Passer pilote".
            output += s.RunLogged("key Selectchar1\nframes 60\n" + WorldTests.Order(roof, 1) + "frames 300");
            // Picking the second button from outside puts Jack in passenger seat 1.
            Assert.Equal(rover.Seats[1], rover.UsedSeats[jack]);
            output += s.RunLogged(WorldTests.Order(roof, 1) + "frames 5");
            // The same order from the seat picks "Passer pilote", which moves Jack to the free
            // driver's seat 0.
            Assert.Equal(rover.Seats[0], rover.UsedSeats[jack]);
            // With no button index the first button, "Sortir", is chosen; the seat map must then
            // be empty and Jack must stand exactly on one of the entry points.
            output += s.RunLogged(WorldTests.Order(roof) + "frames 5");
            Assert.Empty(rover.UsedSeats);
            Assert.Contains(jack.transform.position, rover.EntryPoints.Select(e => e.position));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ASecondCharacterBecomingPilotSwapsSeatsWithTheDriver()
        {
            using Session s = CrewTests.TwoAwake();
            RoverMovement rover = GameScene.Rover;
            MimeRia.Character.ControllerChar[] crew = Singleton<MimeRia.Character.CharacterManager>.Access.GetAllChar().ToArray();
            Vector3 roof = rover.transform.position + Vector3.up;
            // Jack takes the wheel ("Piloter "); Ryan then gets " Devenir pilote", which seats him and swaps.
            string output = s.RunLogged("call ControllerGenerator.SetPower true\n" + WorldTests.Order(roof) + "key numpad3\nframes 300");
            // Assert.Same checks that it is the same seat Transform, not just an equal position.
            Assert.Same(rover.Seats[0], rover.UsedSeats[crew[0]]);
            // Selectchar2 switches control to the second character before the same order on the
            // roof.
            output += s.RunLogged("key Selectchar2\nframes 10\n" + WorldTests.Order(roof) + "frames 400");
            Assert.Same(rover.Seats[0], rover.UsedSeats[crew[1]]);
            // After the swap the first driver is found in seat 1, so neither character is left out
            // of the rover.
            Assert.Same(rover.Seats[1], rover.UsedSeats[crew[0]]);
            Assert.DoesNotContain("[error]", output);
        }
    }
}
