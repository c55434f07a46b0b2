using MimeRia.Room;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The HUD's menus, each driven from a new game by the player's commands.</summary>
    public class HudTests
    {
        [Fact]
        public void RightClickOnTheReactorOpensItsActionMenuAndItsButtonSendsTheCharacterToRestartIt()
        {
            using Session s = GameStart.NewGame(2);
            string output = s.RunLogged("frames 340\nkey Selectchar1\nkey tab\nframes 90\npoint -4 0.3 0\nkey Rightclick\nframes 10");
            string menu = s.Run("show /Canvas/ActionMenu(Clone)");
            System.IO.File.WriteAllText("/tmp/h21/menu.txt", output + menu);
            Assert.Contains("Label: Restart the reactor", menu);
            output += s.RunLogged("click /Canvas/ActionMenu(Clone)/ActionButton(Clone)\nframes 900");
            System.IO.File.WriteAllText("/tmp/h21/menu.txt", output + menu);
            Assert.Null(GameObject.Find("ActionMenu(Clone)"));
            Assert.True(StationManager.Access.RefReactor.Power.Value);
            Assert.DoesNotContain("[error]", output);
        }
    }
}
