using System.Linq;
using MimeRia.Character;
using MimeRia.Engine;
using MimeRia.Room;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EvaTests
    {
        private const string Menu = "/Canvas/ActionMenu(Clone)/ActionButton(Clone)";
        private const string Airlock = "/World/Station/HUB/Airlock";

        /// <summary>Selects Jack (Selectchar1).</summary>
        private static ControllerChar Select(Session s, ref string output)
        {
            output += s.RunLogged("key Selectchar1\nframes 2");
            return CharacterManager.Access.GetSelectedCharacter();
        }

        [Fact]
        public void TheEvaModuleTakesTheSuitOffAndKeepsItsOxygen()
        {
            using Session s = MachineTests.Powered(out string output);
            ControllerChar character = Select(s, ref output);
            const string Module = "/World/Station/HUB/SlotEvaModule/EvaModule(Clone)";
            ControllerModuleEVA module = GameObject.Find(Module).GetComponent<ControllerModuleEVA>();
            Assert.True(character.HasEvaSuite.Value);
            Assert.False(module.HasEva.Value);
            float oxygen = character.EvaOxygen.Value;
            // Its tooltip tells of the suit storage.
            output += s.RunLogged("hover " + Module + "\nframes 40");
            Assert.Contains("EVA suit storage", string.Join(" ", Singleton<InfoBulleV2>.Access.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text)));

            output += s.RunLogged("unhover " + Module + "\ncall UiManager.OpenActionMenu " + Module + "\nframes 10\nclick " + Menu + "\nkey numpad3\nframes 300");

            Assert.False(character.HasEvaSuite.Value);
            Assert.True(module.HasEva.Value);
            Assert.True(GameObject.Find(Module + "/Suit").activeSelf);
            Assert.InRange(module.OxygenLevel.Value, oxygen - 5, oxygen);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheO2StationRefillsTheSuitsOxygen()
        {
            using Session s = MachineTests.Powered(out string output);
            ControllerChar character = Select(s, ref output);
            const string Station = "/World/Station/HUB/SlotO2Station/O2Station(Clone)";
            character.EvaOxygen.Value = 30;

            output += s.RunLogged("call UiManager.OpenActionMenu " + Station + "\nframes 10\nclick " + Menu + "\nkey numpad3\nframes 300");

            // ACTION_O2_LOADING_STATION_BOOST_LENGTH 20: the suit is full again in some 14 s.
            Assert.InRange(character.EvaOxygen.Value, 99, 100);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void SleepingInTheBunkRestoresTiredness()
        {
            using Session s = MachineTests.Powered(out string output);
            ControllerChar character = Select(s, ref output);
            const string Bunk = "/World/Station/HUB/SlotBunk/Bunk(Clone)";
            character.AddJaugeValue(JAUGE.TIREDNESS, -60);
            float tiredness = character.GetJaugeValue(JAUGE.TIREDNESS).Value;

            output += s.RunLogged("call UiManager.OpenActionMenu " + Bunk + "\nframes 10\nclick " + Menu + "\nkey numpad3\nframes 400");

            // ACTION_BUNK_BOOST_LENGTH 120: sleep gives 100 points in 120 s, less the gauge's own drain.
            Assert.Equal("Bunk(Clone)", character.CurrentAction.ActionTarget.name);
            Assert.True(character.GetJaugeValue(JAUGE.TIREDNESS).Value > tiredness + 10);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheAirlockOpensAheadOfAWalkerAndClosesBehindHim()
        {
            using Session s = MachineTests.Powered(out string output);
            ControllerChar character = Select(s, ref output);
            ControllerSAS sas = GameObject.Find(Airlock).GetComponent<ControllerSAS>();
            // Powered, the airlock is on automatic: closed.
            Assert.True(sas.IsClose);

            // Sent out west across the hub: Jack waits before the airlock while it opens, passes, and
            // it closes behind him.
            bool waited = false;
            output += s.RunLogged("frames 60\npoint -16 0 -3.4\nkey Rightclick\nframes 300");
            for (int i = 0; i < 15; i++)
            {
                output += s.RunLogged("frames 10");
                waited |= character.AnimController.PauseInWalking && sas.IsOpen;
            }
            Assert.True(waited);
            Assert.True(character.transform.position.x < -12);
            output += s.RunLogged("frames 150");
            Assert.True(sas.IsClose);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheAirlocksMenuForcesItOpenItClosesWhenPowerComesBackAndItsMenuKeepsItOpenLettingTheHubsOxygenOut()
        {
            using Session s = MachineTests.Playing(out string output);
            ControllerSAS sas = GameObject.Find(Airlock).GetComponent<ControllerSAS>();
            RoomController hub = GameObject.Find("/World/Station/HUB").GetComponent<RoomController>();
            RoomController terrain = GameObject.Find("/World/Terrain").GetComponent<RoomController>();
            // The inside shown and the camera over the airlock (at -8, 0, 0), a right-click on it.
            const string RightClick = "point -8 0 0\nkey Rightclick\nframes 5";
            Select(s, ref output);
            output += s.RunLogged("key tab\ncall CameraController.CenterCamera -8,0,0\nframes 60\n" + RightClick);

            // Without power, the closed airlock can be forced: it stays open.
            Assert.Contains("Label: Force the door", s.Run("show /Canvas/ActionMenu(Clone)"));
            output += s.RunLogged("click " + Menu + "\nkey numpad3\nframes 300");
            Assert.False(sas.DoorAutomaticBehaviour.Value);
            Assert.True(sas.IsOpen);

            // The reactor's restart sets it back to automatic: it closes.
            output += s.RunLogged("call ControllerGenerator.SetPower true\nframes 60");
            Assert.True(sas.DoorAutomaticBehaviour.Value);
            Assert.True(sas.IsClose);

            // With power, the menu keeps it open: the oxygen that the powered hub makes flows to the
            // poorer side until both rooms hold the same. Then the menu switches it back to automatic.
            output += s.RunLogged(RightClick);
            Assert.Contains("Label: Keep the airlock open", s.Run("show /Canvas/ActionMenu(Clone)"));
            output += s.RunLogged("click " + Menu + "\nframes 150");
            Assert.False(sas.DoorAutomaticBehaviour.Value);
            Assert.True(sas.IsOpen);
            Assert.True(terrain.Oxygen.Value > 10);
            Assert.InRange(hub.Oxygen.Value - terrain.Oxygen.Value, -1, 1);
            output += s.RunLogged(RightClick);
            Assert.Contains("Label: Airlock on automatic", s.Run("show /Canvas/ActionMenu(Clone)"));
            output += s.RunLogged("click " + Menu + "\nframes 50");
            Assert.True(sas.DoorAutomaticBehaviour.Value);
            Assert.True(sas.IsClose);

            // A power loss leaves it on manual: it opens and stays open.
            output += s.RunLogged("call ControllerGenerator.SetPower false\nframes 60");
            Assert.False(sas.DoorAutomaticBehaviour.Value);
            Assert.True(sas.IsOpen);
            Assert.DoesNotContain("[error]", output);
        }
    }
}
