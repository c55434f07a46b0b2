// Stream mode: the main menu's Twitch toggle and channel join the chat service's stand-in; in the
// "Game" scene the viewers' votes, subs and bits (the player's chat, sub and bits commands) fill
// the hazard gauge (JaugeHazardV2) and its revenge fires the most-voted hazards.
using System.Linq;
using MimeRia.Character;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class StreamTests
    {
        private const string StreamOn =
            "click /Canvas/Menu/Buttons/TwitchToggle\n" +
            "set /Canvas/Menu/Buttons/TwitchToggle/On/Channel mychannel";

        /// <summary>Starts a stream-mode game: new game, past the loading screen, the intro skipped.</summary>
        private static void StartStreamGame(Session s)
        {
            s.Run(StreamOn + "\nclick /Canvas/Menu/Buttons/NewGame\nframes 30\nkey Space\nframes 30");
            for (int i = 0; i < 300 && SceneManager.GetActiveScene().name != "Game"; i++)
            {
                s.Run("key CloseCurrentPannel");
            }
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void EnteringTheChannelJoinsItsChat()
        {
            using Session s = Session.Consented();
            string output = s.RunLogged(StreamOn);
            Assert.True(Singleton<TwitchManager>.Access.TwitchModeOn);
            Assert.Contains("[chat] #mychannel: --- CONNECTED ---", output);
        }

        [Fact]
        public void TheGameOpensWithTheStreamIntroAndItsVoiceLine()
        {
            using Session s = Session.Consented();
            StartStreamGame(s);
            string output = s.Run("frames 300\nshow /Canvas/Pannels");
            Assert.Contains("Title: Stream mode", output);
            Assert.Contains("event:/Vocals/AI", FMODUnity.RuntimeManager.Played);
        }

        [Fact]
        public void ViewersVotesSubsAndBitsFillTheGaugeAndTheRevengeFiresTheMostVoted()
        {
            using Session s = Session.Consented();
            StartStreamGame(s);
            string output = s.RunLogged("frames 300\nclick /Canvas/Pannels/EventBox(Clone)/Choices/Choice(Clone)\nframes 120\nchat alice !blind\nchat bob !BLIND\nchat carol !exhaust\nchat dan hello\nsub erin 4\nbits fred 300\nshow /Canvas/Stream");
            Assert.Contains("Text: !blind (2)", output);
            Assert.Contains("Text: !exhaust (1)", output);
            Assert.Contains("RevengePercent: 220%", output);
            Assert.Contains("[chat] #mychannel: erin made the revenge gauge progress by 100%", output);
            Assert.Contains("[chat] #mychannel: fred made the revenge gauge progress by 20%", output);
            ControllerChar hero = CharacterManager.Access.GetAllCharAlive().First();
            float hunger = hero.GetJauge(JAUGE.HUNGER).Jauge.Value;

            // The countdown's end (10 minutes of play, here at speed x3) fires the revenge: two
            // whole points of gauge fire the two most-voted hazards.
            Assert.True(GameScene.Hud.activeSelf);
            s.Run("key numpad3");
            for (int frame = 0; frame < 7000 && JaugeHazardV2.Access.Votes.Count > 0; frame++)
            {
                hunger = hero.GetJauge(JAUGE.HUNGER).Jauge.Value;
                s.Run("frames 1");
            }
            Assert.False(GameScene.Hud.activeSelf);
            Assert.Equal(hunger / 2, hero.GetJauge(JAUGE.HUNGER).Jauge.Value, 2);
            Assert.Empty(JaugeHazardV2.Access.Votes);
            Assert.Equal(1.2f, JaugeHazardV2.Access._revengeJauge, 3);
            Assert.Contains("event:/Twitch/UI/IncommingEvent", FMODUnity.RuntimeManager.Played);
        }

        [Fact]
        public void TheQuakeHazardShakesTheWorldAfterItsAlert()
        {
            using Session s = Session.Consented();
            StartStreamGame(s);
            // The hazard that a most-voted !sismic fires (the inspector's button of the revenge's TriggerEvent).
            string output = s.RunLogged("frames 300\nclick /Canvas/Pannels/EventBox(Clone)/Choices/Choice(Clone)\nframes 120\nkey GameSpeed3\n"
                + "call JaugeHazardV2.TriggerEvent sismic\nframes 30");
            Assert.NotNull(MimeRia.Seism.SeismManager.Access.RefNotification);
            Assert.DoesNotContain("event:/UI/ScreenShake", FMODUnity.RuntimeManager.Played);
            // The quake follows the balancing's alert (20 to 40 s) by 3 s.
            output += s.RunLogged("frames 420");
            Assert.Contains("event:/UI/ScreenShake", FMODUnity.RuntimeManager.Played);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void WithoutStreamModeTheGaugeLeavesWithoutARevenge()
        {
            using Session s = GameStart.NewGame();
            s.Run("frames 5");
            Assert.True(JaugeHazardV2.Access == null);
            Assert.DoesNotContain("event:/Twitch/UI/IncommingEvent", FMODUnity.RuntimeManager.Played);
        }
    }
}
