// Sound (MELRONIA and the FMOD stand-in's record of what starts, stops and with which parameters):
// the banks, the music and ambience, the zone mix and floor clicks, the listener, the range-culled
// sources, doors, footsteps, the dialogue lines, the danger level readout, and the play log.
using System.IO;
using System.Linq;
using FMODUnity;
using MimeRia.Camera;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Checks the game's sound through what FMOD's RuntimeManager records: each test starts a
    /// session, usually a new game, steps it by typed commands and then inspects that record.
    /// Played lists events that were started, Playing those still sounding, Parameters the values
    /// set on one event, and Global reads a parameter held by the studio system. Some tests add
    /// objects inside Host.Build and then step frames so the game's per-frame code picks them up.
    /// The record and scenes are global, so each test relies on the session's reset on dispose and
    /// on tests not running in parallel.
    /// </summary>
    public class SoundTests
    {
        private static float Global(string parameter)
        {
            // The result code of getParameterByName is discarded; only the out value is compared.
            RuntimeManager.StudioSystem.getParameterByName(parameter, out float value);
            return value;
        }

        [Fact]
        public void TheMenuLoadsTheBanksOfTheVoiceLanguage()
        {
            using Session s = new Session();
            // Two frames give the main menu time to load its banks before they are checked.
            s.Run("frames 2");
            Assert.True(RuntimeManager.HasBankLoaded("SFX"));
            Assert.True(RuntimeManager.HasBankLoaded("Music"));
            // The AI voice bank carries the English suffix while the character dialogue bank
            // carries the native one.
            Assert.True(RuntimeManager.HasBankLoaded("Dialogues AI_EN"));
            Assert.True(RuntimeManager.HasBankLoaded("Dialogues Characters_NATIVE"));
        }

        [Fact]
        public void TheGamePlaysItsMusicAndStationAmbienceAndStopsTheMusicWhenLeft()
        {
            using Session s = GameStart.NewGame();
            // The sounds command prints each playing event with its volume, plus the global
            // parameters; the music volume line is matched only up to its value.
            string sounds = s.Run("frames 5\nsounds");
            Assert.Contains("event:/Musics/Game volume=1", sounds);
            Assert.Contains("event:/Environments/Station volume=1", sounds);
            Assert.Contains("parameter:/Options/Music Volume = ", sounds);
            SceneManager.LoadScene("Main menu");
            s.Run("frames 2");
            // Playing holds what sounds now, so this proves the music was stopped on leaving, not
            // merely never restarted.
            Assert.DoesNotContain("event:/Musics/Game", RuntimeManager.Playing);
        }

        [Fact]
        public void GameSpeedAndTheInsideViewSetTheMixAndClick()
        {
            using Session s = GameStart.NewGame();
            // The 300 frames let the game finish starting before keys are pressed; the view switch
            // may click either up or down, so either event passes.
            s.Run("frames 300\nkey GameSpeed3\nkey InOutView");
            Assert.Equal(3f, Global("parameter:/Logic/Game Speed"));
            Assert.True(RuntimeManager.Played.Contains("event:/UI/Mouse/FloorUp") || RuntimeManager.Played.Contains("event:/UI/Mouse/FloorDown"));
            // The camera looks at the hub: the mix turns to the station's.
            Assert.Equal(1f, Global("parameter:/Logic/Zones/Station"));
            Assert.Equal(0f, Global("parameter:/Logic/Zones/Outdoors"));
        }

        [Fact]
        public void TheListenerFollowsTheCameraFocus()
        {
            using Session s = GameStart.NewGame();
            s.Run("frames 300\nkey CameraTranslation\nframes 10");
            // Checking a non-zero focus first keeps the equality below from passing with both
            // still at the origin.
            Assert.NotEqual(Vector3.zero, CameraData.Access.SphCam.Value);
            Assert.Equal(CameraData.Access.SphCam.Value, GameObject.Find("Listener").transform.position);
        }

        [Fact]
        public void ASourceInRangeOfTheCameraFocusPlaysAndStopsOutOfIt()
        {
            using Session s = GameStart.NewGame();
            s.Run("frames 5");
            MELRONIA.AudioSourceBase emitter = null;
            Host.Build(() =>
            {
                emitter = Make.Object<MELRONIA.AudioSourceBase>("Emitter");
                emitter.audioSource = new MELRONIA.AudioSource { eventPath = "event:/Test/Hum" };
                // Placed exactly on the camera focus, the emitter is at distance zero and inside
                // any range.
                emitter.transform.position = CameraData.Access.SphCam.Value;
            });
            s.Run("frames 2");
            Assert.Contains("event:/Test/Hum", RuntimeManager.Playing);
            // A 100-unit shift along x takes the emitter out of range of the focus.
            emitter.transform.position += new Vector3(100, 0, 0);
            s.Run("frames 2");
            Assert.DoesNotContain("event:/Test/Hum", RuntimeManager.Playing);
            // Back in range, then destroyed: its sound stops and its source leaves the list.
            emitter.transform.position = CameraData.Access.SphCam.Value;
            s.Run("frames 2");
            Assert.Contains("event:/Test/Hum", RuntimeManager.Playing);
            Object.Destroy(emitter.gameObject);
            s.Run("frames 2");
            Assert.DoesNotContain("event:/Test/Hum", RuntimeManager.Playing);
            // Destroying the object must also remove its source from the static audioSources list,
            // or the list keeps a dead entry.
            Assert.DoesNotContain(emitter.audioSource, MELRONIA.AudioSource.audioSources);
        }

        [Fact]
        public void ADoorPlaysItsOpeningAndMovesItToItsEndWhenOpened()
        {
            using Session s = GameStart.NewGame();
            s.Run("frames 5");
            Host.Build(() =>
            {
                // The call commands below find this door by its type name and fire its animation
                // events.
                MELRONIA.AudioSourceAnimationEventDoor door = Make.Object<MELRONIA.AudioSourceAnimationEventDoor>("Door");
                door.audioSourceOpenDoor = new MELRONIA.AudioSource { eventPath = "event:/Test/Door Open" };
                door.audioSourceCloseDoor = new MELRONIA.AudioSource { eventPath = "event:/Test/Door Close" };
                door.transform.position = CameraData.Access.SphCam.Value;
            });
            // The door's animation events.
            s.Run("call AudioSourceAnimationEventDoor.Open\ncall AudioSourceAnimationEventDoor.Opened");
            Assert.Contains("event:/Test/Door Open", RuntimeManager.Played);
            // Opened sets StartEnd to 1 on the opening event rather than starting a new event.
            Assert.Equal(1f, RuntimeManager.Parameters("event:/Test/Door Open")["parameter:/Generic/StartEnd"]);
            Assert.DoesNotContain("event:/Test/Door Close", RuntimeManager.Played);
        }

        [Fact]
        public void AStepPlaysTheFootstepOfTheGroundUnderIt()
        {
            using Session s = GameStart.NewGame();
            // Selecting the survivor twice centres the camera on them, within hearing of their steps.
            s.Run("frames 300\nkey Selectchar1\nkey Selectchar1\nframes 60\ncall FootStepsSystem.PlayOneFootStep");
            Assert.Contains("event:/Characters/Foot Steps", RuntimeManager.Played);
            // Outdoors with no floor trigger under them: the base ground.
            Assert.Equal((float)MELRONIA.FOOTSTEPS_TYPE.BASE, RuntimeManager.Parameters("event:/Characters/Foot Steps")["parameter:/Characters/Footsteps/Ground Type"]);
        }

        [Fact]
        public void VoiceLinesPlayInTurnFromTheirTable()
        {
            using Session s = GameStart.NewGame();
            s.Run("frames 5");
            Assert.Equal(MELRONIA.VoiceLine.RETURN_INFO.OK, MELRONIA.Dialogues.Access.PlayAI(MELRONIA.AI_KEYS.HUD_NOTIFICATION_ALERT));
            Assert.Equal(MELRONIA.VoiceLine.RETURN_INFO.OK, MELRONIA.Dialogues.Access.PlayAI(MELRONIA.AI_KEYS.HUD_NOTIFICATION_URGENT));
            // Counted after both lines were asked for, so the second line, still queued, is not
            // yet in the count.
            int before = RuntimeManager.Played.Count(p => p == "event:/Vocals/AI");
            s.Run("frames 5");
            // The second line waits for the first to end, then plays.
            Assert.True(RuntimeManager.Played.Count(p => p == "event:/Vocals/AI") >= before + 1);
            // Once both lines have played none remains queued.
            Assert.DoesNotContain(MELRONIA.Dialogues.VoiceLines, l => l.InPlayList);
        }

        [Fact]
        public void TheDangerReadoutShowsTheDangerLevel()
        {
            using Session s = GameStart.NewGame();
            string output = s.Run("frames 5\nshow /Canvas/DangerLevel");
            // The readout must print the same number as the global parameter, in float's default
            // text form.
            Assert.Contains("DangerLevel: " + Global("parameter:/Logic/DangerLVL"), output);
        }

        [Fact]
        public void LeavingTheGameWritesThePlayLog()
        {
            string log = Path.Combine(Application.dataPath, "..", "GameAnalytics.txt");
            // Deleting any older log first means the text read below comes from this session.
            File.Delete(log);
            using Session s = GameStart.NewGame();
            s.Run("frames 60");
            SceneManager.LoadScene("Main menu");
            s.Run("frames 2");
            // The log is written in French; this phrase appears in each recorded player action.
            Assert.Contains(" a réalisé l'action ", File.ReadAllText(log));
        }
    }
}
