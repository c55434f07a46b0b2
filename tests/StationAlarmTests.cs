using System.Linq;
using MimeRia.Engine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StationAlarmTests
    {
        private const string Hub = "/World/Station/HUB";

        private static string Bubble()
        {
            return string.Join(" ", Singleton<InfoBulleV2>.Access.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text));
        }

        [Fact]
        public void TheHubsAlarmBlinksItsLevelAndShowsTheOxygenWhileThePoweredHubRefills()
        {
            using Session s = MachineTests.Playing(out string output);
            AlarmController alarm = GameObject.Find(Hub + "/Alarm").GetComponent<AlarmController>();
            Animator blink = alarm.GetComponent<Animator>();
            FMODUnity.StudioEventEmitter siren = alarm.GetComponent<FMODUnity.StudioEventEmitter>();
            // The crashed hub holds no air; the alarm keeps quiet while the reactor is off.
            Assert.Equal(0, alarm.RefRoom.Oxygen.Value);
            Assert.Null(GameObject.Find("AlarmGauge(Clone)"));

            // Power on: below the suffocation threshold (BUFF_SUFFOCATING_TRESHOLD 20) the alarm blinks at level 2.
            output += s.RunLogged("call ControllerGenerator.SetPower true\nframes 2");
            Assert.Equal(2, alarm.CurrentLevel.Value);
            Assert.True(blink.GetCurrentAnimatorStateInfo(0).IsName("Alarm blink lvl2"));
            Assert.Equal(1, siren.Params[0].Value);
            Assert.NotNull(GameObject.Find("/Canvas/UIWorldManager/AlarmGauge(Clone)"));

            // The electrolyser adds 2 % a second (INT_ELECTROLYSER_POWER): past 20 %, level 1 up to the alert threshold 35.
            output += s.RunLogged("key numpad3\nframes 120\nhover " + Hub + "/Alarm\nframes 40");
            float oxygen = alarm.RefRoom.Oxygen.Value;
            Assert.InRange(oxygen, 20, 35);
            Assert.Equal(1, alarm.CurrentLevel.Value);
            Assert.True(blink.GetCurrentAnimatorStateInfo(0).IsName("Alarm blink lvl1"));
            Assert.Equal(0, siren.Params[0].Value);
            Assert.Contains(oxygen.ToString("F0") + "%", s.Run("show /Canvas/UIWorldManager/AlarmGauge(Clone)"));
            Assert.Contains("Oxygen concentration", Bubble());
            Assert.Contains(oxygen.ToString("F1") + "%", Bubble());
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheReactorsTooltipAndTheHubsLightsFollowItsPower()
        {
            using Session s = MachineTests.Playing(out string output);
            // The hub's lights (switched by the reactor's scene events) stay dark while the reactor is off.
            GameObject lights = GameObject.Find(Hub).transform.Find("HubLights").gameObject;
            output += s.RunLogged("hover " + Hub + "/Reactor\nframes 40");
            Assert.Contains("REACTOR OFF", Bubble());
            Assert.False(lights.activeSelf);

            output += s.RunLogged("unhover " + Hub + "/Reactor\ncall ControllerGenerator.SetPower true\nframes 2");
            Assert.True(lights.activeSelf);
            output += s.RunLogged("hover " + Hub + "/Reactor\nframes 40");
            Assert.Contains("REACTOR ON", Bubble());
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheSeismicSuppressorSparesTheHubsWallsOnePointOfDamage()
        {
            using Session s = MachineTests.Playing(out string output);
            MimeRia.Room.WallController wall = Object.FindObjectOfType<MimeRia.Room.WallController>();
            // Magnitude 5 does 2 (SYSTEMIC_WALL_DAMAGE_POWER 1~3), less the suppressor's 0.3 rounded up.
            output += s.RunLogged("call WallController.RemoveLife 5\nframes 2");
            Assert.Equal(9, wall.Life.Value);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheHubsLadderFindsItsRoofHatchAndOffersTheClimb()
        {
            using Session s = MachineTests.Powered(out string output);
            LadderTrapController hatch = GameObject.Find(Hub + "/LadderHatch").GetComponent<LadderTrapController>();
            // Installed with the hub, the ladder looks up for its hatch 5 s later: the hatch shows its decal and spot.
            Assert.Equal(GameObject.Find(Hub + "/Ladder").GetComponent<LadderController>(), hatch.RefLadder);
            Assert.True(hatch.Decal.activeSelf);
            Assert.True(hatch.Spot.activeSelf);

            output += s.RunLogged("key Selectchar1\ncall UiManager.OpenActionMenu " + Hub + "/Ladder\nframes 10");
            // Jack, still outside the station after the crash, is offered the way down from the roof (the climb itself needs
            // the climbing animations' root motion, which no stand-in animation gives).
            Assert.False(MimeRia.Character.CharacterManager.Access.GetSelectedCharacter().InsideStation.Value);
            Assert.Contains("Label: Climb down the ladder", s.Run("show /Canvas/ActionMenu(Clone)"));
            Assert.DoesNotContain("[error]", output);
        }
    }
}
