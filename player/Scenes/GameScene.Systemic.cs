// The "Game" scene's systemic elements beside the volcano and the chimney (GameScene.World.cs):
// the lava lake, the lava trench with its rivers, the sulphur lake with the small satellite wreck
// in its bed and a sulphur well, a rock that an earthquake splits, a fault that opens a hole in the
// terrain, the day and night environment effects and the camera interference overlay.
using System.Collections.Generic;
using MimeRia.Camera;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.VFX;

namespace Player
{
    public static partial class GameScene
    {
        /// <summary>The systemic elements, under /Managers/SistemicManager/Hazards (made by BuildHeat).</summary>
        public static void BuildSystemic()
        {
            Transform hazards = Managers.Find("SistemicManager/Hazards");
            BuildLavaLake(hazards);
            BuildLavaTrench(hazards);
            BuildSulphur(hazards);
            BuildDestructibleRock(hazards);
            BuildHole(hazards);
            BuildTerrainCycle();
            BuildInterferenceOverlay();
        }

        /// <summary>
        /// The lava lake (a caldera): its lava surface starts sunk 5 units below its raised height; it
        /// cools by a whole heat map unit (-200 to 1500 °C) in 1000 s, so a new game's lake, kept molten
        /// by the morning's warming, sets about 3 hours into the first day.
        /// </summary>
        private static void BuildLavaLake(Transform hazards)
        {
            LavaLacController lake = Interactable<LavaLacController>("LavaLake", hazards, new Vector3(120, 0, 120));
            lake.Name = SISTEMIC.CALDEIRA;
            lake.SecondToCool = 1000;
            lake.LavaMesh.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("HDRP/Lit"));
            BoxCollider surface = lake.LavaMesh.AddComponent<BoxCollider>();
            surface.size = new Vector3(20, 1, 20);
            lake.LavaMesh.transform.localPosition = new Vector3(0, -5, 0);
        }

        /// <summary>The lava trench (LavaRiverController) with two rivers, each a line of heat points.</summary>
        private static void BuildLavaTrench(Transform hazards)
        {
            LavaRiverController trench = Interactable<LavaRiverController>("LavaTrench", hazards, new Vector3(-120, 0, -120));
            trench.Name = SISTEMIC.LAVA_TRENCH;
            trench.SecondToCool = 50;
            for (int i = 0; i < 2; i++)
            {
                LavaRiver river = Make.Object<LavaRiver>("River" + i, trench.transform);
                river.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("HDRP/Lit"));
                river.LavaEnd = 1;
                river.DataLine = Make.Object<LineRenderer>("Line", river.transform);
                river.DataLine.positionCount = 2;
                river.DataLine.SetPosition(0, trench.transform.position + new Vector3(0, 0, 20 * i));
                river.DataLine.SetPosition(1, trench.transform.position + new Vector3(0, 0, 20 * i + 20));
                trench.Rivers.Add(river);
            }
        }

        /// <summary>
        /// The sulphur lake (SulfureLacController, starting solid, its surface a 30 x 30 mesh collider)
        /// at the volcano's foot, the small satellite wreck (ShellSatelliteController) in its bed that
        /// can be searched once the lake has turned to gas, and a sulphur well's activity
        /// (SulfureWellSistemic) with its acid smoke.
        /// </summary>
        private static void BuildSulphur(Transform hazards)
        {
            SulfureLacController lake = Interactable<SulfureLacController>("SulphurLake", hazards, new Vector3(-200, 0, 120));
            lake.Name = SISTEMIC.SULFURE;
            lake.SulfureGO.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("HDRP/Lit"));
            lake.SulfureGO.AddComponent<MeshCollider>();
            lake.SulfureGO.transform.localScale = new Vector3(30, 1, 30);

            ShellSatelliteController wreck = TerrainEvent<ShellSatelliteController>("SmallSatellite", World.Find("TerrainEvents"), lake.transform.position + new Vector3(-5, 0, -5), EVENT.SATELIT_SMALL, -1);
            wreck.refLac = lake;
            Make.Set(wreck, "resourcesFilter", new List<RESSOURCES> { RESSOURCES.ELECTRONIC_PART, RESSOURCES.BATTERY, RESSOURCES.METAL });
            wreck.Initial = EventBox("SATELIT_SMALL_INITIAL", "TAKE", "LEAVE");
            wreck.Success = EventBox("SATELIT_SMALL_SUCCESS", "RETURN");

            SulfureWellSistemic well = Interactable<SulfureWellSistemic>("SulphurWell", hazards, new Vector3(0, 0, 30));
            well.Name = SISTEMIC.SULFURE_WELLS;
            well.Smoke = Make.Object<VisualEffect>("Smoke", well.transform);
        }

        /// <summary>
        /// A rock (DestructibleAssetController) with its hover highlight: its whole model, and the pieces an earthquake
        /// splits it into (each a DestructiblePiece with a body) under the combined mesh.
        /// </summary>
        private static void BuildDestructibleRock(Transform hazards)
        {
            DestructibleAssetController rock = Interactable<DestructibleAssetController>("Rock", hazards, new Vector3(40, 0, 60));
            rock.Kind = INTERACTABLE.NONE;
            rock.gameObject.AddComponent<MimeRia.Engine.HighLightInteractable>();
            rock.AssetLod = Make.Object<MeshRenderer>("Model", rock.transform).transform;
            GameObject pieces = Make.Object("Pieces", rock.transform);
            pieces.AddComponent<MeshRenderer>();
            rock.CombinedMesh = pieces.AddComponent<MeshFilter>();
            rock.DestructibleAsset = pieces.transform;
            for (int i = 0; i < 3; i++)
            {
                DestructiblePiece piece = Make.Object<DestructiblePiece>("Piece" + i, pieces.transform);
                piece.transform.localPosition = new Vector3(i - 1, 1 + i, 0);
                piece.gameObject.AddComponent<MeshRenderer>();
                piece.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh();
                piece.gameObject.AddComponent<BoxCollider>();
                piece.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            }
            rock.VFXexplosion.SetActive(false);
        }

        /// <summary>
        /// A fault (HoleController): a flat terrain mesh (8 x 8 squares of 5 units) and the hole's
        /// shape over its middle, with the hole's walls and camera collider shown once it opens.
        /// </summary>
        private static void BuildHole(Transform hazards)
        {
            int terrainLayer = LayerMask.NameToLayer("Default");
            GameObject ground = Make.Object("FaultGround", hazards);
            ground.transform.position = new Vector3(140, 0, -140);
            ground.AddComponent<MeshRenderer>();
            ground.AddComponent<MeshFilter>().sharedMesh = Grid(8, 5);
            BoxCollider groundBox = ground.AddComponent<BoxCollider>();
            groundBox.center = new Vector3(20, -0.1f, 20);
            groundBox.size = new Vector3(40, 0.2f, 40);
            ground.layer = terrainLayer;

            HoleController hole = Make.Object<HoleController>("Fault", hazards);
            hole.transform.position = new Vector3(160, 0, -120);
            Make.Object("Walls", hole.transform).SetActive(false);
            Make.Object("CameraCollider", hole.transform).SetActive(false);
            GameObject shape = Make.Object("Shape", hole.transform);
            shape.layer = LayerMask.NameToLayer("Water");
            shape.AddComponent<MeshRenderer>().enabled = false;
            hole.holeFilter = shape.AddComponent<MeshFilter>();
            hole.holeFilter.sharedMesh = Grid(1, 12);
            shape.transform.localPosition = new Vector3(-6, -1, -6);
            BoxCollider shapeBox = shape.AddComponent<BoxCollider>();
            shapeBox.center = new Vector3(6, 0, 6);
            shapeBox.size = new Vector3(12, 0.2f, 12);
            hole.TerrainMask = 1 << terrainLayer;
            hole.HoleMask = 1 << shape.layer;
        }

        /// <summary>A flat mesh of n x n squares of that size, from its origin along x and z.</summary>
        private static Mesh Grid(int n, float size)
        {
            List<Vector3> vertices = new List<Vector3>();
            List<int> triangles = new List<int>();
            for (int z = 0; z <= n; z++)
            {
                for (int x = 0; x <= n; x++)
                {
                    vertices.Add(new Vector3(x * size, 0, z * size));
                }
            }
            for (int z = 0; z < n; z++)
            {
                for (int x = 0; x < n; x++)
                {
                    int i = z * (n + 1) + x;
                    triangles.AddRange(new[] { i, i + n + 1, i + 1, i + 1, i + n + 1, i + n + 2 });
                }
            }
            Mesh mesh = new Mesh();
            mesh.vertices = vertices.ToArray();
            mesh.triangles = triangles.ToArray();
            return mesh;
        }

        /// <summary>The terrain's day and night environments and their effects (ToggleVFXTerrainCycle).</summary>
        private static void BuildTerrainCycle()
        {
            ToggleVFXTerrainCycle cycle = Make.Object<ToggleVFXTerrainCycle>("TerrainCycle", World);
            cycle.EnvDay = Make.Object("EnvDay", cycle.transform);
            cycle.EnvNight = Make.Object("EnvNight", cycle.transform);
            cycle.dayEffect.Add(Make.Object<VisualEffect>("Dust", cycle.EnvDay.transform));
            cycle.nightEffect.Add(Make.Object<VisualEffect>("Fireflies", cycle.EnvNight.transform));
            cycle.EnvNight.SetActive(false);
        }

        /// <summary>
        /// The interference overlay (CameraInterferenceController) over the HUD, fed by CameraInterference,
        /// which the scene turns on: the signal fades from 50 m to 150 m away from the nearest relay.
        /// </summary>
        private static void BuildInterferenceOverlay()
        {
            CameraInterferenceController overlay = Make.Ui<CameraInterferenceController>("InterferenceOverlay", Canvas.transform);
            RawImage image = overlay.gameObject.AddComponent<RawImage>();
            image.material = new Material(Shader.Find("HDRP/Lit"));
            Make.Set(overlay, "_img", image);
            CameraInterference interference = Managers.GetComponentInChildren<CameraInterference>();
            Make.Set(overlay, "_viewCamera", interference);
            interference.ImgGlitch = image;
            interference.BeginDistance = 50;
            interference.EndDistance = 150;
            interference.EnableInterference = true;
        }
    }
}
