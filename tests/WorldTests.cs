using System;
using System.Linq;
using MimeRia.Seism;
using MimeRia.StormEM;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace Game.Tests
{
    public class WorldTests
    {
        /// <summary>
        /// A new game at the second difficulty (no tutorial boxes), past the survivors' wake-up,
        /// the clock running and the first survivor selected.
        /// </summary>
        public static Session Playing()
        {
            Session s = GameStart.NewGame(2);
            // The same rolls in every run, whichever tests ran before (orders can be refused, skills are rolled).
            UnityEngine.Random.InitState(1);
            s.Run("frames 360\nclick /Canvas/HUD/Clock/Speed1\nframes 2\nkey Selectchar1");
            return s;
        }

        /// <summary>The player's order: a right click on the object at that point, then its action menu's first button.</summary>
        public static string Order(Vector3 at, int button = 0)
        {
            string path = "/Canvas/ActionMenu(Clone)/ActionButton(Clone)" + (button > 0 ? "#" + (button + 1) : "");
            return FormattableString.Invariant($"point {at.x} {at.y} {at.z}\nkey Rightclick\nframes 5\nclick {path}\n");
        }

        private static string BoxTitle() => ((TMPro.TMP_Text)Player.Make.Get(Object.FindObjectOfType<UI_PannelEvent>(), "Title")).text;

        [Fact]
        public void ExploringACaveRollsItsSkillAndAppliesTheOutcomeLater()
        {
            using Session s = Playing();
            Grotte cave = Object.FindObjectOfType<Grotte>();
            string output = s.RunLogged(Order(cave.transform.position) + "frames 1500");
            Assert.Equal("A cave", BoxTitle());
            output += s.RunLogged("click /Canvas/Pannels/EventBox(Clone)/Choices/Choice(Clone)\nframes 20");
            Assert.Contains(BoxTitle(), new[] { "Success", "Failure" });
            output += s.RunLogged("click /Canvas/Pannels/EventBox(Clone)/Choices/Choice(Clone)\nframes 20");
            Assert.True(cave.IsActive.Value);
            output += s.RunLogged("frames 1800");
            Assert.False(cave.IsActive.Value);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TakingASatellitesFlightComputerCarefullyGivesIt()
        {
            using Session s = Playing();
            SatelliteController satellite = Object.FindObjectOfType<SatelliteController>();
            string output = s.RunLogged(Order(satellite.transform.position) + "frames 900");
            Assert.Equal("Satellite wreck", BoxTitle());
            output += s.RunLogged("click /Canvas/Pannels/EventBox(Clone)/Choices/Choice(Clone)\nframes 2400");
            Assert.Equal("Flight computer recovered", BoxTitle());
            Assert.Equal(1, Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.FLIGHT_COMPUTER));
            Assert.False(satellite.IsActive.Value);
            Assert.DoesNotContain("[error]", output);
        }
        [Fact]
        public void AnEarthquakeAlertsShakesAndWakesTheVolcano()
        {
            using Session s = GameStart.NewGame(2);
            SeismManager seism = Singleton<SeismManager>.Access;
            string output = GameStart.StartLog + s.RunLogged("frames 250\ncall SeismManager.NewSeism 8 3\nframes 120");
            Assert.True(seism.GameSimulation.Count > 10);
            Assert.True(seism.AlertNextSeism);
            Assert.NotNull(seism.RefNotification);
            output += s.RunLogged("frames 300");
            Assert.False(seism.AlertNextSeism);
            Assert.True(Singleton<SistemicManager>.Access.RefVolcan.TargetTemperature.Value > 0);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void HoveringAHazardShowsItsNameAndTemperature()
        {
            using Session s = GameStart.NewGame(2);
            string output = GameStart.StartLog + s.RunLogged("frames 250\nhover /World/Hazards/Chimney\nframes 60");
            string bubble = string.Join(" ", Singleton<InfoBulleV2>.Access.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text));
            Assert.Contains("Chimney", bubble);
            Assert.Contains("°C", bubble);
            output += s.RunLogged("unhover /World/Hazards/Chimney\nframes 2");
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AFullStormGaugeStrikesAndEmptiesAgain()
        {
            using Session s = GameStart.NewGame(2);
            StormEmManger storm = Singleton<StormEmManger>.Access;
            string output = GameStart.StartLog + s.RunLogged("frames 250\ncall StormEmManger.NewStorm\nframes 30");
            Assert.NotNull(Player.Make.Get(storm, "_refNotification") as NotificationController);
            output += s.RunLogged("frames 600");
            Assert.Equal(10, storm.GetComponentsInChildren<LightningController>().Length);
            Assert.True(storm.StormLoading.Value < 0.1f);
            Assert.DoesNotContain("[error]", output);
        }
    }
}
