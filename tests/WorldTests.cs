/*
 * Plays the map's events through scripted player input. Playing() gives a seeded game at
 * difficulty 2 with the first survivor selected. Order() builds the script that centres the camera
 * on a point, right-clicks there and clicks a button of the action menu. BoxTitle() reads the open
 * event box's title. Tests order survivors to caves, walls, crates, wells, seams and ziplines,
 * then check scores, resources, buffs, positions and inventories. Others call quakes, storms and
 * breaches from the inspector and check alerts, sounds, temperatures and states. SystemicTests and
 * ToolsTests also use Playing, Order and Temperature.
 */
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
            // After the 360 frames the clock's Speed1 button is clicked, then the first survivor
            // is selected with a key.
            s.Run("frames 360\nclick /Canvas/HUD/Clock/Speed1\nframes 2\nkey Selectchar1\nframes 10");
            return s;
        }

        /// <summary>
        /// The player's order: the camera brought over the object at that point, a right click on it,
        /// then its action menu's first button.
        /// </summary>
        public static string Order(Vector3 at, int button = 0)
        {
            // Button 0 gives the bare path to the first button; any higher index appends "#" and
            // the index plus one, e.g. button 3 gives "#4".
            string path = "/Canvas/ActionMenu(Clone)/ActionButton(Clone)" + (button > 0 ? "#" + (button + 1) : "");
            // The invariant culture writes the coordinates with '.', so their decimals don't mix
            // with the commas that CenterCamera's argument puts between x, y and z; the trailing
            // newline lets callers append more commands.
            return FormattableString.Invariant($"call CameraController.CenterCamera {at.x},{at.y},{at.z}\nframes 60\npoint {at.x} {at.y} {at.z}\nkey Rightclick\nframes 5\nclick {path}\n");
        }

        /// <summary>
        /// Reads the Title text, by member name, of the first UI_PannelEvent found in the scene.
        /// </summary>
        public static string BoxTitle() => ((TMPro.TMP_Text)Player.Make.Get(Object.FindObjectOfType<UI_PannelEvent>(), "Title")).text;

        /// <summary>
        /// Explores a cave: the first box, then the skill roll's result, then the outcome applied
        /// only once the cave stops being active.
        /// </summary>
        [Fact]
        public void ExploringACaveRollsItsSkillAndAppliesTheOutcomeLater()
        {
            using Session s = Playing();
            Grotte cave = Object.FindObjectOfType<Grotte>();
            // The walk and the search take 500 frames at x3 before the cave's box opens.
            string output = s.RunLogged(Order(cave.transform.position) + "key numpad3\nframes 500");
            Assert.Equal("A cave", BoxTitle());
            output += s.RunLogged("click /Canvas/Pannels/EventBox(Clone)/Choices/Choice(Clone)\nframes 20");
            // The seed set in Playing fixes the roll, but either title is accepted.
            Assert.Contains(BoxTitle(), new[] { "Success", "Failure" });
            output += s.RunLogged("click /Canvas/Pannels/EventBox(Clone)/Choices/Choice(Clone)\nframes 20");
            Assert.True(cave.IsActive.Value);
            // Once both boxes are closed the cave is still active and has scored nothing yet; the
            // points come only after 600 more frames at x3.
            Assert.Equal(0f, Singleton<ScoreManager>.Access.GrottePtn());
            output += s.RunLogged("key numpad3\nframes 600");
            Assert.False(cave.IsActive.Value);
            // The explored cave scores its SCORE_EXPLORED_EVENT_POINT.
            Assert.Equal(150f, Singleton<ScoreManager>.Access.GrottePtn());
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ClimbingARockyWallCrossesIt()
        {
            using Session s = Playing();
            // The wall is found before the order so its two entrance points can be compared with
            // the survivor's position.
            EventTerrainFranchissement wall = Object.FindObjectOfType<EventTerrainFranchissement>();
            MimeRia.Character.ControllerChar character = MimeRia.Character.CharacterManager.Access.GetSelectedCharacter();
            string output = s.RunLogged(Order(wall.transform.position) + "frames 1200");
            Assert.Equal("A rocky wall", BoxTitle());
            // The survivor waits within 1 unit of the first entrance while the box is open, and
            // stands within 1 unit of the second after the choice.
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
            // Of all resource crates, OrderBy x followed by Last picks the one furthest along x.
            MimeRia.Loot.ControllerLoot crate = Object.FindObjectsOfType<MimeRia.Loot.ControllerLoot>().Where(l => l.Model == MimeRia.Loot.ControllerLoot.MODELOOT.RESSOURCE).OrderBy(l => l.transform.position.x).Last();
            // The crate's resources are read before the order, while the crate still exists.
            System.Collections.Generic.Dictionary<RESSOURCES, float> content = crate.Ressources;
            string output = s.RunLogged(Order(crate.transform.position) + "frames 1200");
            Assert.True(crate == null);
            // Each listed resource's stock must equal exactly what the crate held.
            Assert.All(content, r => Assert.Equal(r.Value, Singleton<RessourceManager>.Access.RessourceValue(r.Key)));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AQualityOfLifeFindComfortsItsSurvivor()
        {
            using Session s = Playing();
            // The find is destroyed once its choice is taken, and at least one survivor, not
            // necessarily the selected one, carries the QUALITY_OF_LIFE buff.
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
            HeatManager heat = Singleton<HeatManager>.Access;
            Vector3 volcano = GameObject.Find("/Managers/SistemicManager/Hazards/Volcano").transform.position;
            // The volcano's heat is sampled after 250 frames, before any quake, as the baseline
            // for the final check.
            string output = GameStart.StartLog + s.RunLogged("frames 250");
            float cold = heat.GetHeat(volcano);
            output += s.RunLogged("call SeismManager.NewSeism 8 3\nframes 120");
            // The quake's simulated steps already number more than 10 while its alert is on, 120
            // frames after NewSeism.
            Assert.True(seism.GameSimulation.Count > 10);
            Assert.True(seism.AlertNextSeism);
            Assert.NotNull(seism.RefNotification);
            // The hub's seismic suppressor plays its quake animation from the alert until the quake is over.
            Animator suppressor = Object.FindObjectOfType<MimeRia.Engine.ControllerProtector>().AnimatorRef;
            Assert.True(suppressor.GetCurrentAnimatorStateInfo(0).IsName("anim seism"));
            // The HUD's seismograph blinks and sounds the alarm.
            Assert.Contains("event:/UI/V2/AlarmDanger", FMODUnity.RuntimeManager.Played);
            output += s.RunLogged("frames 300");
            // 300 frames later the alert is over, the quake's alarm has played and the
            // suppressor's animator is back in its "defaut" state.
            Assert.False(seism.AlertNextSeism);
            Assert.Contains("event:/UI/V2/AlarmSism", FMODUnity.RuntimeManager.Played);
            Assert.True(suppressor.GetCurrentAnimatorStateInfo(0).IsName("defaut"));
            Assert.True(Singleton<SistemicManager>.Access.RefVolcan.TargetTemperature.Value > 0);
            // The volcano heats up the map around it, beyond the day's warming.
            Assert.True(heat.GetHeat(volcano) > Mathf.Max(cold, heat.GlobalTemperature) + 0.03f, cold + " " + heat.GetHeat(volcano) + " " + heat.GlobalTemperature);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AnEarthquakeKnocksDownAndInjuresAStandingSurvivorWithoutMagneticBoots()
        {
            // Runs the same quake twice, without and then with the boots, each time in a fresh
            // session that the using statement disposes at the end of the iteration.
            foreach (bool boots in new[] { false, true })
            {
                using Session s = Playing();
                MimeRia.Character.ControllerChar jack = MimeRia.Character.CharacterManager.Access.GetSelectedCharacter();
                if (boots)
                {
                    jack.Inventory.AddItem(ITEM.MAGNETIC_BOOTS, 1);
                }
                // This seed rolls a fall (THREAT_SISMIC_CHAR_FALL_POWER 0.3) and its second injury, a fracture.
                UnityEngine.Random.InitState(18);
                string output = s.RunLogged("call SeismManager.NewSeism 8 3\nframes 420");
                // Without the boots both the fall's mental health entry and the fracture must
                // appear; with them neither may.
                Assert.Equal(!boots, jack.MentalHealthLog.Contains("-5|SEISM_CHAR_FALL"));
                Assert.Equal(!boots, jack.CharHasBuff(BUFFNAME.FRACTURE));
                Assert.DoesNotContain("[error]", output);
            }
        }

        /// <summary>The temperature that the hazard's tooltip shows.</summary>
        internal static string Temperature(string bubble) => bubble.Split(' ').Single(t => t.EndsWith("°C"));

        [Fact]
        public void HoveringTheChimneyAndTheVolcanoShowsTheirOwnTemperatures()
        {
            using Session s = GameStart.NewGame(2);
            // At noon (the day's heat on the whole map), the chimney's inspector button wakes it alone; 20 s at x3.
            string output = GameStart.StartLog + s.RunLogged("frames 250\ncall ClockController.SetHour 12\nkey numpad3\ncall ChimneyController.OnSeism 6 6\nframes 200\nhover /Managers/SistemicManager/Hazards/Chimney\nframes 5");
            // Temperature uses Single on the tooltip's words, so each tooltip must hold exactly
            // one °C token, or the check throws.
            string chimney = string.Join(" ", Singleton<InfoBulleV2>.Access.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text));
            output += s.RunLogged("unhover /Managers/SistemicManager/Hazards/Chimney\nhover /Managers/SistemicManager/Hazards/Volcano\nframes 5");
            string volcano = string.Join(" ", Singleton<InfoBulleV2>.Access.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text));
            Assert.Contains("Chimney", chimney);
            Assert.Contains("Volcano", volcano);
            // The two hazards must show different temperatures, and neither may show -200°C.
            Assert.NotEqual(Temperature(chimney), Temperature(volcano));
            Assert.NotEqual("-200°C", Temperature(chimney));
            Assert.NotEqual("-200°C", Temperature(volcano));
            // Leaving the hover keeps the volcano's own warm-up running: woken, it heats up.
            output += s.RunLogged("unhover /Managers/SistemicManager/Hazards/Volcano\ncall VolcanoController.OnSeism 8 8\nframes 30");
            // Read 30 frames after the volcano's own OnSeism, called once its hover has ended.
            Assert.True(Singleton<SistemicManager>.Access.RefVolcan.CurrentTemperature.Value > 0);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheWokenVolcanoTurnsTheSulphurLakeToGasAndUncoversTheSmallSatelliteWreck()
        {
            using Session s = Playing();
            SulfureLacController lake = Object.FindObjectOfType<SulfureLacController>();
            ShellSatelliteController wreck = Object.FindObjectOfType<ShellSatelliteController>();
            // At x3, Jack walks to the lake while the quake's volcano heats its north side past the gas threshold.
            string output = s.RunLogged("key numpad3\ncall SeismManager.NewSeism 8 3\n" + Order(lake.transform.position + new Vector3(0, 0, -25)) + "frames 900");
            // State 2 is the state the lake must reach during the walk.
            Assert.Equal(2, lake.State.Value);
            output += s.RunLogged(Order(wreck.transform.position) + "frames 150");
            Assert.Equal("Small satellite wreck", BoxTitle());
            // Salvage it: 30 s of work for EVENT_SATELIT_SMALL_OUTPUT_BASE 3 (Jack has no ELECTRONIC skill) of an electronic part, a battery or metal.
            output += s.RunLogged("click /Canvas/Pannels/EventBox(Clone)/Choices/Choice(Clone)\nframes 320");
            Assert.Equal("Satellite salvaged", BoxTitle());
            // The salvage draws among three resources, so only their total is checked: 3 in all,
            // whichever were drawn.
            Assert.Equal(3, new[] { RESSOURCES.ELECTRONIC_PART, RESSOURCES.BATTERY, RESSOURCES.METAL }.Sum(r => Singleton<RessourceManager>.Access.RessourceValue(r)));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AFullStormGaugeStrikesAndEmptiesAgain()
        {
            using Session s = GameStart.NewGame(2);
            StormEmManger storm = Singleton<StormEmManger>.Access;
            string output = GameStart.StartLog + s.RunLogged("frames 250\ncall StormEmManger.NewStorm\nframes 30");
            // The storm's pending notification is read by member name 30 frames after NewStorm.
            Assert.NotNull(Player.Make.Get(storm, "_refNotification") as NotificationController);
            // Its notification opens the storm's box; again in French, chosen in the pause menu's settings.
            const string Box = "/Canvas/Pannels/EventBox(Clone)", Pause = "/Canvas/OptionPannel(Clone)/";
            // Opens the pause menu, steps the language setting right once, goes back, confirms
            // with Apply and resumes, then waits 10 frames.
            const string French = "\nkey Escape\nframes 2\nclick " + Pause + "Buttons/Settings\nclick " + Pause + "SettingsPanel/Body/ScrollView/Viewport/Content/Language(Clone)/Right\n"
                + "click " + Pause + "SettingsPanel/Back\nclick " + Pause + "ConfirmPanel(Clone)/Apply\nclick " + Pause + "Buttons/Resume\nframes 10\n";
            output += s.RunLogged("click /Canvas/Notifications/Notification(Clone)\nframes 5");
            // Carriage returns are stripped so the "\n      Label" checks below match on any line
            // ending.
            string english = s.Run("show " + Box).Replace("\r", "");
            // Closing the English box and calling up the notification again after the switch shows
            // the same box in French.
            output += s.RunLogged("click " + Box + "/Choices/Choice(Clone)\nframes 10" + French + "click /Canvas/Notifications/Notification(Clone)\nframes 5");
            string french = s.Run("show " + Box).Replace("\r", "");
            output += s.RunLogged("click " + Box + "/Choices/Choice(Clone)\nframes 10");
            Assert.Contains("Title: Electromagnetic storm", english);
            Assert.Contains("Description: An electromagnetic storm is coming.", english);
            Assert.Contains("Choice(Clone)\n      Label: Understood", english);
            Assert.Contains("Title: Tempête électromagnétique", french);
            Assert.Contains("Description: Une tempête électromagnétique approche.", french);
            Assert.Contains("Choice(Clone)\n      Label: Compris", french);
            output += s.RunLogged("frames 600");
            // Ten bolts over the area, one more on each survivor outside (the pods stand on the terrain).
            int outside = MimeRia.Character.CharacterManager.Access.GetAllCharAlive().Count;
            // Counts the LightningController objects under the storm: 10 plus one for each living
            // survivor.
            Assert.Equal(10 + outside, storm.GetComponentsInChildren<LightningController>().Length);
            Assert.All(MimeRia.Character.CharacterManager.Access.GetAllCharAlive(), c => Assert.Contains(c.CharBuff, b => b.Name == BUFFNAME.LIGHTNING_STRIKE));
            // After striking, the storm's gauge has dropped back below 0.1.
            Assert.True(storm.StormLoading.Value < 0.1f);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ABreachLeaksTheHubsOxygenUntilItIsRepaired()
        {
            using Session s = Playing();
            MimeRia.Room.WallController wall = Object.FindObjectOfType<MimeRia.Room.WallController>();
            // The breach is made through the wall's own RemoveLife, with 30 frames for the oxygen
            // to start leaking.
            string output = s.RunLogged("call WallController.RemoveLife 5\nframes 30");
            // Magnitude 5 takes 2 of the wall's 10 life (SYSTEMIC_WALL_DAMAGE_POWER 1~3), 1 with the hub's seismic suppressor: a small breach.
            Assert.Equal(MimeRia.Room.WallController.WALLSTATE.WHOLE, wall.WallState);
            Assert.True(wall.BreachSmall.activeSelf);
            Assert.True(wall.RefRoom.Oxygen.Value < 100);
            // The WallManager counts this one breach, while the wall's state stays WHOLE.
            Assert.Equal(1, Singleton<MimeRia.Seism.WallManager>.Access.BreachNumber);
            // The breach's danger icon opens the wall's action menu: repair.
            output += s.RunLogged("call RessourceManager.AddRessource CARBON_FIBER 10\nclick /Canvas/UIWorldManager/DangerIcon(Clone)\nframes 5\nclick /Canvas/ActionMenu(Clone)/ActionButton(Clone)\nkey numpad3\nframes 1500");
            Assert.True(wall.IsIntact);
            Assert.False(wall.BreachSmall.activeSelf);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void DrillingASulphurWellFillsTheSulphurStock()
        {
            using Session s = Playing();
            SulfureWell well = Object.FindObjectOfType<SulfureWell>();
            // The well's quantity is read before drilling, to compare with what reached the stock.
            float quantity = well.Quantity.Value;
            string output = s.RunLogged("call CharacterManager.AddEquipment Jack MANUAL_DRILL 1\n" + Order(well.transform.position) + "key numpad3\nframes 600");
            float drilled = Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.SULPHUR_DIOXIDE);
            // The failure message prints the drilled amount and the whole output.
            Assert.True(drilled > 1, drilled + " " + output);
            // The well loses exactly the whole SULPHUR_DIOXIDE stock, to 2 decimals, so everything
            // drilled went to the stock.
            Assert.Equal(quantity - drilled, well.Quantity.Value, 2);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheStartingCrateHoldsTheStartingResources()
        {
            using Session s = Playing();
            // The crate is found by its path under /World, since other crates use the same
            // component.
            MimeRia.Loot.ControllerLoot crate = GameObject.Find("/World/StartingCrate").GetComponent<MimeRia.Loot.ControllerLoot>();
            string output = s.RunLogged(Order(crate.transform.position) + "frames 900");
            Assert.True(crate == null);
            // RESSOURCE_CARBON_INITIAL_QUANTITY and RESSOURCE_RARE_EARTH_INITIAL_QUANTITY at difficulty 2.
            Assert.Equal(30, Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.CARBON));
            Assert.Equal(20, Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.RARE_EARTH));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AnUnsearchedStartingCrateKeepsItsResourcesThroughASaveAndALoad()
        {
            using Session s = Playing();
            // The pause menu's Save, then the load that the main menu's Continue starts (a key on the loading screen).
            string output = s.RunLogged("key Escape\nframes 10\nkey Escape\nframes 2\nclick /Canvas/OptionPannel(Clone)/Buttons/Save\nframes 2\n"
                + "call DataManager.LoadWithReloading Save0.pioneers\nframes 10\nkey Space\nframes 30");
            // The session's scene command prints the active scene's name, trimmed before the
            // comparison.
            Assert.Equal("Game", s.Run("scene").Trim());
            // UniqueLootManager's load check keeps it, and the crate reads its resources back.
            MimeRia.Loot.ControllerLoot crate = GameObject.Find("/World/StartingCrate").GetComponent<MimeRia.Loot.ControllerLoot>();
            // The crate, looked up again in the loaded scene, still holds its 30 carbon.
            Assert.Equal(30, crate.Ressources[RESSOURCES.CARBON]);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ExplosivesClearARockfall()
        {
            using Session s = Playing();
            MimeRia.TerrainEvent.EbouliController rockfall = Object.FindObjectOfType<MimeRia.TerrainEvent.EbouliController>();
            // The rockfall is a machine (ControllerEngine): its actions wait for the reactor's power.
            string output = s.RunLogged("call ControllerGenerator.SetPower true\ncall CharacterManager.AddEquipment Jack EXPLOSIVE 1\n" + Order(rockfall.transform.position) + "key numpad3\nframes 900");
            Assert.Equal(100, rockfall.ExcavationProgression.Value);
            Assert.False(rockfall.Graphic.gameObject.activeSelf);
            Assert.False(rockfall.GetComponent<Collider>().enabled);
            // Cleared means excavation at 100, the graphic hidden, the collider off and the
            // explosion component enabled.
            Assert.True(rockfall.Explosion.enabled);
            // The explosive is used up by the clearing.
            Assert.False(MimeRia.Character.CharacterManager.Access.GetSelectedCharacter().Inventory.HaveItem(ITEM.EXPLOSIVE));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ADrillingWellReachesTheTerrainAndIsHarvestedByHand()
        {
            using Session s = MachineTests.Powered(out string output);
            const string Well = "/World/Station/HUB/SlotForage/RareEarthDrill(Clone)";
            MimeRia.Slot.ForageSlot slot = GameObject.Find("/World/Station/HUB/SlotForage").GetComponent<MimeRia.Slot.ForageSlot>();
            // The collar went down from 2 to the terrain's top (y -0.1).
            Assert.Equal(-0.1f, slot.Collier.localPosition.y, 2);
            MimeRia.Engine.PuitForrage well = GameObject.Find(Well).GetComponent<MimeRia.Engine.PuitForrage>();
            // The well's stock must be above 0 before the harvest for the final comparison to mean
            // anything.
            float stock = well.RessourceAmount.Value;
            Assert.True(stock > 0);
            // UiManager.OpenActionMenu opens the drill's menu by path, since the drill sits inside
            // the hub; its first button harvests.
            output += s.RunLogged("key Selectchar1\ncall UiManager.OpenActionMenu " + Well + "\nframes 10\nclick /Canvas/ActionMenu(Clone)/ActionButton(Clone)\nkey numpad3\nframes 300");
            // The check is >= because the stock may hold more rare earth than the well's amount
            // seen before.
            Assert.True(Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.RARE_EARTH) >= stock);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AZiplineInstalledOnARockyWallStaysThere()
        {
            using Session s = Playing();
            EventTerrainFranchissement wall = Object.FindObjectOfType<EventTerrainFranchissement>();
            string output = s.RunLogged("call CharacterManager.AddEquipment Jack ZIPLINE 1\n" + Order(wall.transform.position) + "key numpad3\nframes 450");
            // The "#2" suffix clicks the event box's second choice, the zipline one.
            output += s.RunLogged("click /Canvas/Pannels/EventBox(Clone)/Choices/Choice(Clone)#2\nframes 20");
            Assert.Equal("Zipline installed", BoxTitle());
            // The wall's zipline object is read by member name and must be active, with the
            // installed flag set and the zipline gone from Jack's inventory.
            Assert.True(((GameObject)Player.Make.Get(wall, "zipline")).activeSelf);
            Assert.True(wall.TyrolienneInstalled.Value);
            Assert.False(MimeRia.Character.CharacterManager.Access.GetSelectedCharacter().Inventory.HaveItem(ITEM.ZIPLINE));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ASurvivorSetsUpAZiplineAnotherRidesItToItsEndAndItIsTakenDown()
        {
            using Session s = CrewTests.TwoAwake();
            // The first two survivors in the manager's list are taken as Jack and Ryan.
            MimeRia.Character.ControllerChar jack = MimeRia.Character.CharacterManager.Access.GetAllChar()[0];
            MimeRia.Character.ControllerChar ryan = MimeRia.Character.CharacterManager.Access.GetAllChar()[1];
            s.Run("key Selectchar1\nframes 60");
            // Jack's own action (a right click on him), then a click for each post, 18 apart.
            string output = s.RunLogged("call CharacterManager.AddEquipment Jack ZIPLINE 1\n" + Order(jack.transform.position + new Vector3(0, 0.3f, 0), 3)
                + "frames 2\npoint 22 0 12\nframes 5\nkey Leftclick\nframes 2\npoint 22 0 30\nframes 5\nkey Leftclick\nkey numpad3\nframes 400");
            System.Collections.Generic.List<TyrolienneController> posts = TyrolienneManager.Access._instanciedZipLine;
            Assert.Equal(2, posts.Count);
            // The two posts are linked, the first pointing to the second, and the second stands
            // within 0.1 of its click.
            Assert.Equal(posts[1], posts[0].otherPost);
            Assert.True(Vector3.Distance(new Vector3(22, 0, 30), posts[1].transform.position) < 0.1f);
            Assert.False(jack.Inventory.HaveItem(ITEM.ZIPLINE));

            // Ryan orders the first post's second action, which must bring him within 1 unit of
            // the far post on the ground plane.
            output += s.RunLogged("key Selectchar2\nframes 30\n" + Order(new Vector3(22, 0.3f, 12), 1) + "frames 200");
            Assert.True(Vector2.Distance(new Vector2(ryan.transform.position.x, ryan.transform.position.z), new Vector2(22, 30)) < 1, "Ryan at " + ryan.transform.position);

            // Jack's first action on the first post takes the line down: no post is left, and the
            // zipline returns to his inventory.
            output += s.RunLogged("key Selectchar1\nframes 30\n" + Order(new Vector3(22, 0.3f, 12)) + "frames 150");
            Assert.Empty(posts);
            Assert.Empty(Object.FindObjectsOfType<TyrolienneController>());
            Assert.True(jack.Inventory.HaveItem(ITEM.ZIPLINE));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AZiplineSavedWhileItsFirstPostIsBeingPlacedLoadsWithoutIt()
        {
            using Session s = CrewTests.TwoAwake();
            MimeRia.Character.ControllerChar jack = MimeRia.Character.CharacterManager.Access.GetAllChar()[0];
            s.Run("key Selectchar1\nframes 60");
            // The first post is placed but the second click never comes, so the save happens while
            // a single post exists.
            string output = s.RunLogged("call CharacterManager.AddEquipment Jack ZIPLINE 1\n" + Order(jack.transform.position + new Vector3(0, 0.3f, 0), 3) + "frames 2\npoint 22 0 12\nframes 5");
            Assert.Single(TyrolienneManager.Access._instanciedZipLine);
            output += s.RunLogged(ConstructionTests.SaveAndLoad);
            Assert.Equal("Game", s.Run("scene").Trim());
            // After the load no post exists at all.
            Assert.Empty(TyrolienneManager.Access._instanciedZipLine);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void DrillingACarbonSeamInASuitMovesItsCarbonIntoTheStation()
        {
            using Session s = Playing();
            // Picks the first carbon seam found; Jack must already wear his EVA suit before
            // drilling.
            SeamController seam = Object.FindObjectsOfType<SeamController>().First(c => c.Ressource == RESSOURCES.CARBON);
            float quantity = seam.Quantity.Value;
            Assert.True(MimeRia.Character.CharacterManager.Access.GetSelectedCharacter().HasEvaSuite.Value);
            string output = s.RunLogged("call CharacterManager.AddEquipment Jack MANUAL_DRILL 1\n" + Order(seam.transform.position) + "key numpad3\nframes 450");
            float drilled = Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.CARBON);
            Assert.True(drilled > 1);
            // The seam loses exactly the carbon that reached the station's stock, to 2 decimals.
            Assert.Equal(quantity - drilled, seam.Quantity.Value, 2);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void FarFromEveryRelayTheCameraLosesItsSignal()
        {
            using Session s = Playing();
            UI_Brouillage gauge = Object.FindObjectOfType<UI_Brouillage>();
            UnityEngine.UI.RawImage glitch = Object.FindObjectOfType<CameraInterferenceController>().GetComponent<UnityEngine.UI.RawImage>();
            // The mouse rests on the camera's focus (the screen's centre), away from the scrolling borders.
            Vector3 focus = MimeRia.Camera.CameraData.Access.SphCam.Value;
            string output = s.RunLogged(FormattableString.Invariant($"point {focus.x} {focus.y} {focus.z}\n") + "call CameraController.CenterCamera 120,0,120\nframes 150");
            // About 131 m from the nearest relay (the rover): (131 - 50) / (150 - 50) of the signal lost.
            Assert.True(gauge.LoosingSignal.activeSelf);
            Assert.True(glitch.enabled);
            // With (131 - 50) / (150 - 50) = 0.81, the gauge's text reads 19%, the remainder of 1
            // - 0.81.
            Assert.Equal("19%", gauge.PercentNoise.text);
            // Back over the origin the signal returns: the warning and the glitch image are both
            // off again.
            output += s.RunLogged("call CameraController.CenterCamera 0,0,0\nframes 150");
            Assert.False(gauge.LoosingSignal.activeSelf);
            Assert.False(glitch.enabled);
            Assert.DoesNotContain("[error]", output);
        }
    }
}
