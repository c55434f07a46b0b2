// The "Game" scene's escape shuttle: the wreck's three sections (their broken and repaired models,
// entrances and the boarding warp) and the three shuttle parts lying in the world (placed in the scene:
// ShuttlePieceManager's random spawn has no caller and would shift the game's random draws).
using MimeRia.Engine;
using UnityEngine;
using UnityEngine.Localization;

namespace Player
{
    public static partial class GameScene
    {
        /// <summary>The wreck's anchors beside it, its repaired models hidden; the three shuttle parts.</summary>
        public static void BuildShuttle()
        {
            ControllerNavette navette = Global.Navette;
            navette.FrontEntrance.localPosition = new Vector3(-6, 0, 4);
            navette.MidEntrance.localPosition = new Vector3(-6, 0, 0);
            navette.BackEntrance.localPosition = new Vector3(-6, 0, -4);
            navette.EmbarcationWarp.localPosition = new Vector3(0, 2, 0);
            navette.FrontRepaired.SetActive(false);
            navette.MiddleRepaired.SetActive(false);
            navette.BackRepaired.SetActive(false);

            Vector3[] spots = { new Vector3(20, 0, 30), new Vector3(-20, 0, 30), new Vector3(30, 0, -20) };
            RESSOURCES[] loots = { RESSOURCES.FLIGHT_COMPUTER, RESSOURCES.THERMIC_SYSTEM, RESSOURCES.HYPERDRIVE_ENGINE };
            for (int i = 0; i < loots.Length; i++)
            {
                ControllerShuttlePiece piece = Interactable<ControllerShuttlePiece>("ShuttlePiece_" + loots[i], World, spots[i]);
                piece.Loot = loots[i];
                Make.Object<MeshRenderer>("Model", piece.transform);
                piece.gameObject.AddComponent<HighLightInteractable>();
                Make.Set(piece, "Title", new LocalizedString("Guidelines", "SHUTTLE_PIECE_" + loots[i] + "_TITLE"));
                Make.Set(piece, "Description", new LocalizedString("Guidelines", "SHUTTLE_PIECE_" + loots[i] + "_DESC"));
                Make.Set(piece, "ButtonValidate", new LocalizedString("Guidelines", "SHUTTLE_PIECE_OK"));
            }
        }
    }
}
