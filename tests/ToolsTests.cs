/*
 * Calls the editor's tools and debug methods with `call` in a running game and checks what each
 * left in the scene: the heightmap PNG and the terrain heights, the collider, layer and material
 * tools, snapping, the shader conversion, the score counters, the path refresh queue, a meteor,
 * the gauge bars, a test cube and the resource cheat. Most tests use a plain new game. The path
 * refresh and the gauge bars use Started(), which also runs 340 frames at difficulty 2. Scene
 * objects are looked up after the call, by name or by type.
 */
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The editor's tools and debug buttons, run through the player's `call` command in a running game.</summary>
    public class ToolsTests
    {
        /// <summary>
        /// The bake writes HeightMap.png into this folder under Application.dataPath; the test
        /// deletes that file first, so a file left by an earlier run cannot pass the PNG check.
        /// </summary>
        private static readonly string HeightMaps = Path.Combine(Application.dataPath, "Script/2_Core Feature/Sistemic system/Heightmap creator");

        /// <summary>A new game (no tutorial box to pause it) once its start fade is over: the clock runs and the HUD is shown.</summary>
        private static Session Started()
        {
            Session s = GameStart.NewGame(2);
            // The caller owns the returned session and disposes it with using.
            s.Run("frames 340");
            return s;
        }

        private static bool IsPng(string file)
        {
            // Reads the whole file and compares its first four bytes with the start of the PNG
            // signature; a shorter file yields fewer bytes and fails SequenceEqual, and
            // File.ReadAllBytes throws if the file is missing.
            return File.ReadAllBytes(file).Take(4).SequenceEqual(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' });
        }

        [Fact]
        public void TheHeightMapBakeWritesThePngOfTheTerrainBelow()
        {
            using Session s = GameStart.NewGame();
            string file = Path.Combine(HeightMaps, "HeightMap.png");
            // File.Delete does nothing when the file is already absent, so the first run passes
            // this line too.
            File.Delete(file);
            string output = s.RunLogged("call HeightMapCreator.GenerateHeightMap");
            Assert.Contains("algo ended", output);
            Assert.True(IsPng(file));
            // The terrain's top (y = -0.1) under the middle; no ground beyond it at the corner.
            HeightMapCreator creator = Object.FindObjectOfType<HeightMapCreator>();
            // Only the red channel is compared, to 3 decimals: the middle pixel lies over the
            // terrain and the corner pixel does not.
            Assert.Equal(0.499f, creator._heightMap.GetPixel(512, 512).r, 3);
            Assert.Equal(0.5f, creator._heightMap.GetPixel(0, 0).r, 3);
        }

        [Fact]
        public void TheTerrainBakeSetsTheTerrainHeights()
        {
            using Session s = GameStart.NewGame();
            s.Run("call HeightMapCreator.GenerateTerrain");
            // The terrain's height array is read by member name from RefTerrain after
            // GenerateTerrain has filled it.
            float[,] heights = (float[,])Make.Get(Object.FindObjectOfType<HeightMapCreator>().RefTerrain, "_heights");
            // Worked value: (50 - 0.1) / 500 = 0.0998 at the middle, and 0.1 at the corner, each
            // compared to 4 decimals.
            Assert.Equal((50 - 0.1f) / 500, heights[512, 512], 4);
            Assert.Equal(0.1f, heights[0, 0], 4);
        }

        [Fact]
        public void TheNavigationToolSwapsTheLavaColliderForAnObstacleAndGivesTheRocksTheirMaterial()
        {
            using Session s = GameStart.NewGame();
            // One call changes both the lava pool and the rocks; the asserts below check each
            // change separately.
            s.Run("call AddNavColliders.addCollidersInGame");
            GameObject lava = GameObject.Find("LavaPool");
            Assert.Equal(LayerMask.NameToLayer("Water"), lava.layer);
            // The pool moves to the Water layer and loses its collider, and a NavMeshObstacle
            // stands in for it.
            Assert.False(lava.GetComponent<Collider>().enabled);
            Assert.NotNull(lava.GetComponent<UnityEngine.AI.NavMeshObstacle>());
            // The RockGrip physic material is set on a box collider (Rock0) and on a mesh collider
            // (Rock1) alike.
            Assert.Equal("RockGrip", GameObject.Find("Rock0").GetComponent<BoxCollider>().material.name);
            Assert.Equal("RockGrip", GameObject.Find("Rock1").GetComponent<MeshCollider>().material.name);
        }

        [Fact]
        public void TheColliderToolsGiveABareRendererAMeshColliderOnce()
        {
            using Session s = GameStart.NewGame();
            // Both tools run in the same script, one after the other, so the second runs over the
            // first one's result.
            s.Run("call AddMeshColliderRecursivly.AddMeshColliderToRenderer\ncall ToolLighting.AddColliderMeshAllChild");
            // Rock1 ends with exactly one collider, a MeshCollider, so the second tool added none
            // beside the first; Rock0 keeps its BoxCollider.
            Assert.Single(GameObject.Find("Rock1").GetComponents<Collider>());
            Assert.IsType<MeshCollider>(GameObject.Find("Rock1").GetComponent<Collider>());
            Assert.IsType<BoxCollider>(GameObject.Find("Rock0").GetComponent<Collider>());
        }

        [Fact]
        public void TheLightingToolSetsAndLogsTheLightLayer()
        {
            using Session s = GameStart.NewGame();
            string output = s.RunLogged("call ToolLighting.AffectLightLayer 4\ncall ToolLighting.GetSelectedLigthLayer");
            // Every MeshRenderer under Rocks must hold 4; the literal is 4u because
            // renderingLayerMask is a uint.
            Assert.All(GameObject.Find("Rocks").GetComponentsInChildren<MeshRenderer>(), r => Assert.Equal(4u, r.renderingLayerMask));
            // The getter logs the layer it reads, so "[log] 4" shows the value set by the first
            // call.
            Assert.Contains("[log] 4", output);
        }

        [Fact]
        public void TheSnapButtonsPutASystemicElementOnTheGround()
        {
            using Session s = GameStart.NewGame();
            Transform volcano = GameScene.Volcano.transform;
            // Moves the volcano off the ground, with fractional x and z, before each snap.
            volcano.position = new Vector3(-200.4f, 20, 150.6f);
            s.Run("call SistemicElement.ClampPosition");
            // ClampPosition only sets the height to the terrain's top at -0.1 and keeps x at
            // -200.4.
            Assert.Equal(-0.1f, volcano.position.y, 4);
            Assert.Equal(-200.4f, volcano.position.x, 4);
            s.Run("call SistemicElement.ClampAndRoundPosition");
            // ClampAndRoundPosition then rounds each axis: -200.4 gives -200, -0.1 gives 0 and
            // 150.6 gives 151.
            Assert.Equal(new Vector3(-200, 0, 151), volcano.position);
            Assert.True(GameScene.Volcano.GetComponent<Collider>().enabled);
        }

        [Fact]
        public void TheGlowButtonPutsTheGlowMaterialInEverySlot()
        {
            using Session s = GameStart.NewGame();
            s.Run("call Effect_GlowInteractable.ApplyEffect");
            // The Body renderer has two material slots, and both must be the Glow material; Lid
            // has one slot.
            Assert.Equal(new[] { "Glow", "Glow" }, GameObject.Find("Body").GetComponent<Renderer>().sharedMaterials.Select(m => m.name));
            Assert.Equal("Glow", GameObject.Find("Lid").GetComponent<Renderer>().sharedMaterial.name);
        }

        [Fact]
        public void TheMarkerTakesTheColourItIsGiven()
        {
            using Session s = GameStart.NewGame();
            s.Run("call SetMaterialColor.SetColor 1,0,0");
            // The argument 1,0,0 compares equal to Color.red, whose alpha is 1.
            Assert.Equal(Color.red, GameObject.Find("Circle").GetComponent<Renderer>().material.GetColor("CircleColor"));
        }

        [Fact]
        public void TheMaterialConverterKeepsEachPropsMaps()
        {
            using Session s = GameStart.NewGame();
            // The inspector's tick box; the conversion runs on the next frame.
            Object.FindObjectOfType<ShaderManager>().testStart = true;
            s.Run("frames 1");
            Material converted = GameObject.Find("Prop1").GetComponent<Renderer>().material;
            // After one frame Prop1's material is a converted copy that keeps the green base
            // colour and a metallic of 0.5, with its mask map off.
            Assert.StartsWith("Converted", converted.name);
            Assert.Equal(Color.green, converted.GetColor("_BaseColor"));
            Assert.Equal(0.5f, converted.GetFloat("_Metallic"));
            Assert.Equal(0f, converted.GetFloat("_UseMaskMap"));
        }

        [Fact]
        public void TheScoreCountersShowTheirCounts()
        {
            using Session s = GameStart.NewGame();
            // Run returns each call's result as "name = value"; NbEngineType's count is printed
            // but not checked.
            string output = s.Run("call ScoreManager.NbModuleType\ncall ScoreManager.NbEngineType\ncall ScoreManager.NbShuttlePieceFounded");
            Assert.Contains("ScoreManager.NbModuleType = 1", output);
            Assert.Contains("ScoreManager.NbShuttlePieceFounded = 0", output);
        }

        [Fact]
        public void TheLocalPathRefreshIsQueuedAndRun()
        {
            using Session s = Started();
            PathfindingManager paths = Object.FindObjectOfType<PathfindingManager>();
            s.Run("call PathFindingDebug.RefreshLocalPath");
            // The call queues exactly one terrain refresh, and the 30 frames of the running game
            // empty the queue.
            Assert.Single(paths.BufferRefreshTerrain);
            string output = s.RunLogged("frames 30");
            Assert.Empty(paths.BufferRefreshTerrain);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ATestMeteorLandsOnTheGround()
        {
            using Session s = GameStart.NewGame();
            string output = s.RunLogged("call VFXMeteorEnv.SpawnMeteor");
            GameObject meteor = GameObject.Find("Meteor");
            // The meteor logs "Touch" on landing and rests at the terrain's top, -0.1, with a VFX
            // asset set.
            Assert.Contains("[log] Touch", output);
            Assert.Equal(-0.1f, meteor.transform.position.y, 3);
            Assert.True(meteor.GetComponent<UnityEngine.VFX.VisualEffect>().visualEffectAsset != null);
        }

        [Fact]
        public void TheGaugeBarsAreClonedFromTheFirst()
        {
            using Session s = Started();
            s.Run("call UI_Brouillage.CreateAllBar");
            Transform gauge = GameObject.Find("Brouillage").transform;
            // A Transform enumerates its direct children only, so 33 counts the bars cloned right
            // under Brouillage.
            Assert.Equal(33, gauge.Cast<Transform>().Count(t => t.name.StartsWith("bar n° ")));
        }

        [Fact]
        public void ATestCubeIsMadeWhereAsked()
        {
            using Session s = GameStart.NewGame();
            // The arguments are a position, a uniform scale and a colour; a scale of 2 gives a
            // localScale of (2, 2, 2).
            s.Run("call DebugUtils.CreateTestCube 1,2,3 2 1,0,0");
            Transform cube = GameObject.Find("Cube").transform;
            Assert.Equal(new Vector3(1, 2, 3), cube.position);
            Assert.Equal(new Vector3(2, 2, 2), cube.localScale);
            // The cube's BoxCollider is switched off, so the cube can't block anything.
            Assert.False(cube.GetComponent<BoxCollider>().enabled);
        }

        [Fact]
        public void TheResourceCheatAddsAHundredOfEach()
        {
            using Session s = GameStart.NewGame();
            // Carbon's stock and amount are read before the cheat runs.
            Ressource carbon = Object.FindObjectOfType<RessourceManager>().RessourceByType(RESSOURCES.CARBON);
            float before = carbon.Amount.Value;
            s.Run("call RessourceManager.AddHundrerRessources");
            // Up to the storage's room.
            Assert.Equal(Mathf.Min(before + 100, carbon.Stockage.Value), carbon.Amount.Value);
            // This also requires that carbon was below its storage before the cheat, or the amount
            // could not rise.
            Assert.True(carbon.Amount.Value > before);
        }
    }
}
