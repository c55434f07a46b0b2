// Sound (MELRONIA and the FMOD stand-in's record of what starts, stops and with which parameters):
// the banks, the music, the range-culled sources, footsteps, doors, the zone mix, the listener, the
// dialogue lines, the danger level readout, and the play log.
using FMODUnity;
using Xunit;

namespace Game.Tests
{
    public class SoundTests
    {
        [Fact]
        public void TheMenuLoadsTheBanksOfTheVoiceLanguage()
        {
            using Session s = new Session();
            s.Run("frames 2");
            Assert.True(RuntimeManager.HasBankLoaded("SFX"));
            Assert.True(RuntimeManager.HasBankLoaded("Music"));
            Assert.True(RuntimeManager.HasBankLoaded("Dialogues AI_EN"));
            Assert.True(RuntimeManager.HasBankLoaded("Dialogues Characters_NATIVE"));
        }
    }
}
