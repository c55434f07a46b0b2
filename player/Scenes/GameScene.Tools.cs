// The "Game" scene's editor tools, left on the scene's objects as a designer leaves them for the
// inspector's buttons (the player's `call` command plays the inspector): the heightmap baker over
// the terrain, a group of rocks with the collider and light-layer tools, a crate with the glow
// effect, the material converter, a marker whose colour a UnityEvent sets, and the debug helpers
// (local navmesh refresh, test meteor, line drawer, the camera-interference gauge on the HUD).
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.VFX;

namespace Player
{
    public static partial class GameScene
    {
        /// <summary>Where the tools sit: away from the station, the crew and the world's events.</summary>
        private static readonly Vector3 ToolsPlace = new Vector3(-150, 0, -150);

        /// <summary>
        /// The editor tools and their output folder: the project's Script folder under
        /// Application.dataPath, where the heat map export (HeatManager.SaveToPng) and the
        /// heightmap bakes write.
        /// </summary>
        public static void BuildTools()
        {
            Directory.CreateDirectory(Path.Combine(Application.dataPath, "Script/2_Core Feature/Sistemic system/Heightmap creator"));
            Transform tools = Make.Object("Tools", World).transform;
            tools.position = ToolsPlace;

            HeightMapCreator heights = Make.Object<HeightMapCreator>("HeightMapCreator", World);
            heights.SampleMask = LayerMask.GetMask("Terrain");
            heights.RefTerrain = new TerrainData();

            BuildRocks(tools);
            BuildGlowCrate(tools);
            BuildMaterialTools(tools);

            Make.Object<PathFindingDebug>("PathFindingDebug", tools).transform.position = ToolsPlace;
            VFXMeteorEnv meteor = Make.Object<VFXMeteorEnv>("MeteorEnv", tools);
            meteor.transform.position = ToolsPlace + new Vector3(0, 20, 0);
            meteor.Effect = new VisualEffectAsset();
            meteor.segment = 12;
            Make.Object<DebugDrawer>("DebugDrawer", tools);

            UI_Brouillage gauge = Blanks(Make.Ui<UI_Brouillage>("Brouillage", Hud.transform), true);
            gauge.JaugeBars.Add(gauge.FirstBarre);
            gauge.On = Color.white;
            gauge.Off = Color.gray;
        }

        /// <summary>
        /// Rocks with renderers (one of lava, whose collider the navigation tool swaps for an
        /// obstacle) under the collider tools and the light-layer tool.
        /// </summary>
        private static void BuildRocks(Transform tools)
        {
            GameObject rocks = Make.Object("Rocks", tools);
            rocks.transform.position = ToolsPlace;
            Material rock = new Material(Shader.Find("HDRP/Lit")) { name = "Rock" };
            Material lava = new Material(Shader.Find("HDRP/Lit")) { name = "Lava" };
            rocks.AddComponent<MeshRenderer>().sharedMaterial = rock;
            Rock(rocks.transform, "Rock0", rock, new Vector3(5, 0, 0)).AddComponent<BoxCollider>();
            Rock(rocks.transform, "Rock1", rock, new Vector3(-5, 0, 0));
            Rock(rocks.transform, "LavaPool", lava, new Vector3(0, 0, 5)).AddComponent<MeshCollider>();

            // The navigation tool is internal to the game's assembly: added by its type's name.
            Component nav = rocks.AddComponent(typeof(HeightMapCreator).Assembly.GetType("AddNavColliders"));
            Make.Set(nav, "m_material", lava);
            Make.Set(nav, "m_PhysicMaterial", new PhysicMaterial { name = "RockGrip" });
            rocks.AddComponent<Tool.AddMeshColliderRecursivly>();
            rocks.AddComponent<ToolLighting>();
        }

        private static GameObject Rock(Transform parent, string name, Material material, Vector3 offset)
        {
            GameObject rock = Make.Object(name, parent);
            rock.transform.position = ToolsPlace + offset;
            rock.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            rock.AddComponent<MeshRenderer>().sharedMaterial = material;
            return rock;
        }

        /// <summary>A crate of two meshes (one of two submeshes) under the glow effect tool.</summary>
        private static void BuildGlowCrate(Transform tools)
        {
            Effect_GlowInteractable glow = Make.Object<Effect_GlowInteractable>("GlowCrate", tools);
            glow.glowMat = new Material(Shader.Find("HDRP/Lit")) { name = "Glow" };
            Make.Object<MeshRenderer>("Body", glow.transform).sharedMaterials = new[] { new Material(Shader.Find("HDRP/Lit")), new Material(Shader.Find("HDRP/Lit")) };
            Make.Object<MeshRenderer>("Lid", glow.transform).sharedMaterial = new Material(Shader.Find("HDRP/Lit"));
        }

        /// <summary>
        /// The material converter over two props of an older shader, and a marker whose circle
        /// colour SetMaterialColor sets.
        /// </summary>
        private static void BuildMaterialTools(Transform tools)
        {
            ShaderManager converter = Make.Object<ShaderManager>("ShaderManager", tools);
            foreach (string prop in new[] { "Prop0", "Prop1" })
            {
                Material old = new Material(Shader.Find("HDRP/Lit")) { name = prop };
                old.SetColor("_BaseColor", prop == "Prop0" ? Color.red : Color.green);
                old.SetTexture("_BaseColorMap", new Texture2D(4, 4));
                old.SetFloat("_Metallic", 0.5f);
                old.SetFloat("_Smoothness", 0.25f);
                old.SetFloat("_NormalScale", 1f);
                old.mainTextureScale = new Vector2(2, 2);
                Make.Object<MeshRenderer>(prop, converter.transform).sharedMaterial = old;
            }
            converter.objectTarget = converter.transform.GetChild(0).gameObject;
            converter.materialToApply = new Material(Shader.Find("HDRP/Lit")) { name = "Converted" };

            SetMaterialColor marker = Make.Object<SetMaterialColor>("Marker", tools);
            Make.Set(marker, "_renderer", Make.Object<MeshRenderer>("Circle", marker.transform));
            ((Renderer)Make.Get(marker, "_renderer")).sharedMaterial = new Material(Shader.Find("HDRP/Lit"));
        }
    }
}
