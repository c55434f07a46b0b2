using System.Linq;
using MimeRia.Character;
using MimeRia.Room;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class H21Scratch
    {
        [Fact]
        public void Debug()
        {
            using Session s = GameStart.NewGame(2);
            string output = s.RunLogged("frames 340\nkey Selectchar1\nkey tab\nframes 90\npoint -4 0.3 0\nkey Rightclick\nframes 10");
            output += s.RunLogged("click /Canvas/ActionMenu(Clone)/ActionButton(Clone)\nframes 2");
            ControllerChar c = CharacterManager.Access.GetSelectedCharacter();
            for (int i = 0; i < 30; i++)
            {
                output += $"\n### {c.transform.position} action {c.CurrentAction?.GetType().Name} {c.CurrentAction?.ActionTargetIndex} moving {c.AnimController.IsCharMoving} power {StationManager.Access.RefReactor.Power.Value}\n";
                output += s.RunLogged("frames 90");
            }
            System.IO.File.WriteAllText("/tmp/h21/dbg.txt", output);
        }
    }
}
