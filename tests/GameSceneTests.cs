using System.Linq;
using MimeRia.Character;
using MimeRia.Clock;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class GameSceneTests
    {
        private readonly ITestOutputHelper log;

        public GameSceneTests(ITestOutputHelper log)
        {
            this.log = log;
        }

        [Fact]
        public void ANewGameRunsTwoMinutes()
        {
            using Session s = GameStart.NewGame();
            string output = GameStart.StartLog + s.RunLogged("frames 3600");
            log.WriteLine(output);
            Assert.DoesNotContain("[error]", output);
        }
    }
}
