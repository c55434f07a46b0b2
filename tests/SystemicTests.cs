/*
 * Runs the map's systemic hazards in a game at difficulty 2, either a fresh one or one already
 * playing, through the session's command scripts. It then reads the hazards' components and the
 * hover tooltip. The cases are the lava lake turning from liquid by day to solid at night, a
 * quake's effects on the lava river, the fault, the sulphur wells and the lake, the terrain's day
 * and night effects, a split rock and a dropped beacon. Each test gathers the output of every run,
 * with the start log when the test starts the new game itself, and ends by checking that none of
 * it holds "[error]".
 */
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace Game.Tests
{
    public class SystemicTests
    {
        /// <summary>
        /// Checks the lake's liquid state after 900 frames, then sets the hour to 20 and checks
        /// that the lake has turned solid and walkable.
        /// </summary>
        [Fact]
        public void TheLavaLakeRisesLiquidInANewGameAndSetsAfterNightfall()
        {
            using Session s = GameStart.NewGame(2);
            LavaLacController lake = Object.FindObjectOfType<LavaLacController>();
            // Prepending GameStart.StartLog means an error logged while the new game started also
            // fails the final check.
            string output = GameStart.StartLog + s.RunLogged("frames 900\nhover /Managers/SistemicManager/Hazards/LavaLake\nframes 60");
            // In the liquid state the mesh sits at local height 0 with its collider off, the
            // opposite of the solid check further down.
            Assert.Equal(0, lake.LavaMesh.transform.localPosition.y, 2);
            Assert.False(lake.LavaMesh.GetComponent<Collider>().enabled);
            Assert.Equal(-10, lake.LavaMesh.GetComponent<MeshRenderer>().material.GetFloat("_rive"));
            // Joins every TMP text of the tooltip with spaces, so one Contains finds the name and
            // the state, and Temperature can split out the single °C token.
            string bubble = string.Join(" ", Singleton<InfoBulleV2>.Access.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text));
            Assert.Contains("Caldera", bubble);
            Assert.Contains("Liquid", bubble);
            // Trims the degree sign and the C off that token and parses the number; the range only
            // asks for one readable temperature between -200 and 1500.
            Assert.InRange(float.Parse(WorldTests.Temperature(bubble).TrimEnd('°', 'C')), -200, 1500);
            // Without the day's heat it cools below SYSTEMIC_CALDEIRA_TEMP_SOLID within 20 s at x3, and can be walked on.
            output += s.RunLogged("unhover /Managers/SistemicManager/Hazards/LavaLake\ncall ClockController.SetHour 20\nkey numpad3\nframes 200\nhover /Managers/SistemicManager/Hazards/LavaLake\nframes 5");
            // Read again after the new hover, so the texts show the lake after its 200 frames at
            // x3 past the hour of 20.
            bubble = string.Join(" ", Singleton<InfoBulleV2>.Access.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text));
            Assert.Contains("Solid", bubble);
            // The solid state turns the collider back on, the reverse of the liquid check above.
            Assert.True(lake.LavaMesh.GetComponent<Collider>().enabled);
            Assert.DoesNotContain("[error]", output);
        }

        /// <summary>
        /// Starts a quake at a fixed seed, then checks the trench 300 frames later and its rivers
        /// 1300 frames after that.
        /// </summary>
        [Fact]
        public void AnEarthquakeOpensTheFirstLavaRiver()
        {
            using Session s = GameStart.NewGame(2);
            LavaRiverController trench = Object.FindObjectOfType<LavaRiverController>();
            // The seism's rolls are the same in every run, whatever the new game drew before.
            UnityEngine.Random.InitState(2);
            // The game runs 250 frames before NewSeism is called; numpad3 then runs the following
            // 300 frames at x3.
            string output = GameStart.StartLog + s.RunLogged("frames 250\ncall SeismManager.NewSeism 8 3\nkey numpad3\nframes 300");
            // By then the trench already sits at its active temperature, and the first river's
            // _DissolveAmount has risen above 0.
            Assert.Equal(trench.TemperatureWhenActif, trench.CurrentTemperature.Value);
            Assert.True(trench.Rivers[0].GetComponent<MeshRenderer>().material.GetFloat("_DissolveAmount") > 0);
            output += s.RunLogged("frames 1300");
            // After the longer wait, only the first river is active and the second stays closed.
            Assert.True(trench.Rivers[0].IsActive.Value);
            Assert.False(trench.Rivers[1].IsActive.Value);
            Assert.DoesNotContain("[error]", output);
        }

        /// <summary>
        /// Splits the rock, checks that it merged into one block, then orders Jack to clear it with
        /// a single explosive.
        /// </summary>
        [Fact]
        public void ASplitRockSettlesIntoOneBlockThatExplosivesClear()
        {
            using Session s = WorldTests.Playing();
            DestructibleAssetController rock = Object.FindObjectOfType<DestructibleAssetController>();
            // After Split true and 300 frames at x3, IsIntact has turned false and Fusionned true
            // together.
            string output = s.RunLogged("call DestructibleAssetController.Split true\nkey numpad3\nframes 300");
            Assert.False(rock.IsIntact);
            Assert.True(rock.Fusionned.Value);
            // Order's script ends with a newline, so the speed key and the frames can follow it in
            // the same run.
            output += s.RunLogged("call CharacterManager.AddEquipment Jack EXPLOSIVE 1\n" + WorldTests.Order(rock.transform.position) + "key numpad3\nframes 800");
            // Cleared means an excavation of exactly 100 and the DestructibleAsset's object
            // switched off.
            Assert.Equal(100, rock.ExcavationProgression.Value);
            Assert.False(rock.DestructibleAsset.gameObject.activeSelf);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AnEarthquakeOpensTheFaultInTheTerrain()
        {
            using Session s = GameStart.NewGame(2);
            HoleController hole = Object.FindObjectOfType<HoleController>();
            MeshFilter ground = GameObject.Find("FaultGround").GetComponent<MeshFilter>();
            string output = GameStart.StartLog + s.RunLogged("frames 250\ncall SeismManager.NewSeism 8 3\nframes 420");
            Assert.True(hole.Activated.Value);
            Assert.True(hole.transform.GetChild(0).gameObject.activeSelf);
            // The triangles array holds three indices per triangle, so the opened fault leaves 120
            // triangles, 8 fewer than 128.
            Assert.Equal(128 - 8, ground.mesh.triangles.Length / 3);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AnEarthquakeWakesTheSulphurWellsSmokeAndTheLakeStaysSolid()
        {
            using Session s = GameStart.NewGame(2);
            SulfureWellSistemic well = Object.FindObjectOfType<SulfureWellSistemic>();
            SulfureLacController lake = Object.FindObjectOfType<SulfureLacController>();
            // Here NewSeism gets 9 3, and the 420 frames run without the speed key.
            string output = GameStart.StartLog + s.RunLogged("frames 250\ncall SeismManager.NewSeism 9 3\nframes 420");
            Assert.True(well.IsActif);
            // The smoke's settings are read from its _properties dictionary by name;
            // ACIDE_SPAWNRATE there must be 55.
            Assert.Equal(55, ((System.Collections.Generic.Dictionary<string, object>)Player.Make.Get(well.Smoke, "_properties"))["ACIDE_SPAWNRATE"]);
            Assert.Equal(0, lake.State.Value);
            // State 0 and the walkable terrain layer show that the quake left the lake solid,
            // which the tooltip then confirms.
            Assert.Equal(LayerMask.NameToLayer("Terrain_walkableTrue_cameraTrue"), lake.SulfureGO.layer);
            output += s.RunLogged("hover /Managers/SistemicManager/Hazards/SulphurLake\nframes 60");
            string bubble = string.Join(" ", Singleton<InfoBulleV2>.Access.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text));
            Assert.Contains("Sulphur lake", bubble);
            Assert.Contains("Solid", bubble);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheTerrainSwitchesToItsNightEffectsAtDusk()
        {
            using Session s = GameStart.NewGame(2);
            ToggleVFXTerrainCycle cycle = Object.FindObjectOfType<ToggleVFXTerrainCycle>();
            // After SetHour 14.1 and 30 frames the night environment object is already on; the day
            // object is checked only 950 frames later.
            string output = GameStart.StartLog + s.RunLogged("frames 250\ncall ClockController.SetHour 14.1\nframes 30");
            Assert.True(cycle.EnvNight.activeSelf);
            output += s.RunLogged("frames 950");
            Assert.False(cycle.EnvDay.activeSelf);
            // Once the switch is over, the first night effect spawns at rate 1 and the first day
            // effect at 0.
            Assert.Equal(1, cycle.nightEffect[0].GetFloat("Spawn rate"));
            Assert.Equal(0, cycle.dayEffect[0].GetFloat("Spawn rate"));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void PickingUpADroppedBeaconPutsItBackInTheInventory()
        {
            using Session s = WorldTests.Playing();
            // Drops a beacon at (10, 0, -12); the 2 frames let it exist before FindObjectOfType
            // looks for it.
            string output = s.RunLogged("call BeaconManager.NewBeacon 10,0,-12\nframes 2");
            BeaconController beacon = Object.FindObjectOfType<BeaconController>();
            MimeRia.Character.ControllerChar jack = MimeRia.Character.CharacterManager.Access.GetSelectedCharacter();
            output += s.RunLogged(WorldTests.Order(beacon.transform.position) + "frames 900");
            // Unity's overloaded == makes a destroyed object compare equal to null, so this checks
            // that the pickup removed the beacon from the world.
            Assert.True(beacon == null);
            Assert.True(jack.Inventory.HaveItem(ITEM.RADIO_BEACON));
            Assert.DoesNotContain("[error]", output);
        }
    }
}
