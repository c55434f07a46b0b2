/*
 * Checks that a fresh session opens on the main menu, using the interpreter's scene command.
 */
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheProgramOpensOnTheMainMenu()
        {
            using Session session = new Session();
            Assert.Equal("Main menu", session.Run("scene").Trim());
        }
    }
}
