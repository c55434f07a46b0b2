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

        public static string BoxTitle() => ((TMPro.TMP_Text)Player.Make.Get(Object.FindObjectOfType<UI_PannelEvent>(), "Title")).text;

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
        public void ClimbingARockyWallCrossesIt()
        {
            using Session s = Playing();
            EventTerrainFranchissement wall = Object.FindObjectOfType<EventTerrainFranchissement>();
            MimeRia.Character.ControllerChar character = MimeRia.Character.CharacterManager.Access.GetSelectedCharacter();
            string output = s.RunLogged(Order(wall.transform.position) + "frames 1200");
            Assert.Equal("A rocky wall", BoxTitle());
            Assert.True(Vector3.Distance(character.transform.position, wall.EventEntrances[0].position) < 1);
            output += s.RunLogged("click /Canvas/Pannels/EventBox(Clone)/Choices/Choice(Clone)\nframes 20");
            Assert.Equal("Made it", BoxTitle());
            Assert.True(Vector3.Distance(character.transform.position, wall.EventEntrances[1].position) < 1);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void SearchingAResourceCrateAddsItsResources()
        {
            using Session s = Playing();
            MimeRia.Loot.ControllerLoot crate = Object.FindObjectsOfType<MimeRia.Loot.ControllerLoot>().Where(l => l.Model == MimeRia.Loot.ControllerLoot.MODELOOT.RESSOURCE).OrderBy(l => l.transform.position.x).Last();
            System.Collections.Generic.Dictionary<RESSOURCES, float> content = crate.Ressources;
            string output = s.RunLogged(Order(crate.transform.position) + "frames 1200");
            Assert.True(crate == null);
            Assert.All(content, r => Assert.Equal(r.Value, Singleton<RessourceManager>.Access.RessourceValue(r.Key)));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AQualityOfLifeFindComfortsItsSurvivor()
        {
            using Session s = Playing();
            QualityOfLifeController find = Object.FindObjectOfType<QualityOfLifeController>();
            string output = s.RunLogged(Order(find.transform.position) + "frames 600");
            Assert.Equal("A family photo", BoxTitle());
            output += s.RunLogged("click /Canvas/Pannels/EventBox(Clone)/Choices/Choice(Clone)\nframes 5");
            Assert.True(find == null);
            Assert.Contains(MimeRia.Character.CharacterManager.Access.GetAllChar(), c => c.CharBuff.Exists(b => b.Name == BUFFNAME.QUALITY_OF_LIFE));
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
            // Ten bolts over the area, one more on each survivor outside (the pods stand on the terrain).
            int outside = MimeRia.Character.CharacterManager.Access.GetAllCharAlive().Count;
            Assert.Equal(10 + outside, storm.GetComponentsInChildren<LightningController>().Length);
            Assert.All(MimeRia.Character.CharacterManager.Access.GetAllCharAlive(), c => Assert.Contains(c.CharBuff, b => b.Name == BUFFNAME.LIGHTNING_STRIKE));
            Assert.True(storm.StormLoading.Value < 0.1f);
            Assert.DoesNotContain("[error]", output);
        }
    }
}
