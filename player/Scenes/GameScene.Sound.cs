// The "Game" scene's sound (the dialogue tables are set with Dialogues in GameScene.cs): the
// crew's footsteps, the range-culled 3D source runtime, the zone mix
// (Logic) and its station ambience, the floor-change clicks (MELRONIA.UI), the listener that follows
// the camera focus, the danger level readout, and the play log (GameDesignRecorder).
using MELRONIA;
using MimeRia.Seism;
using UnityEngine;

namespace Player
{
    public static partial class GameScene
    {
        public static void BuildSound()
        {
            // The crew's models play their footsteps from their walk animations' events.
            foreach (DataManager.GameCharDataSave data in Singleton<DataManager>.Access.CharData)
            {
                if (data.CharSO.GraphicPrefab.GetComponent<FootStepsSystem>() == null)
                {
                    data.CharSO.GraphicPrefab.AddComponent<FootStepsSystem>();
                }
            }
            Make.Object<AudioSourceRuntime>("AudioSourceRuntime", Managers);
            Make.Object<Logic>("Logic", Managers);
            Make.Object<MELRONIA.UI>("SoundUI", Managers);
            Make.Object<AS_InteriorExterior>("StationAmbience", World).enventPath = "event:/Environments/Station";

            ListenerController listener = Make.Object<ListenerController>("Listener", World);
            Make.Object("CameraCollider", listener.transform).SetActive(false);

            Make.Text("DangerLevel", Canvas.transform).gameObject.AddComponent<DebugTensionLevel>();

            GameDesignRecorder recorder = Make.Object<GameDesignRecorder>("GameDesignRecorder", Managers);
            recorder.BreachManager = Managers.GetComponentInChildren<WallManager>();
        }
    }
}
