using System.Linq;
using MimeRia.Character;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CrewDebug
    {
        [Fact]
        public void Dump()
        {
            using Session s = GameStart.NewGame(skipTutorial: true);
            string output = s.RunLogged("frames 360\nclick /Canvas/Pannels/EventBox(Clone)/Choices/Choice(Clone)\nframes 10\nkey CloseCurrentPannel\nframes 10\nclick /Canvas/HUD/Clock/Speed1\nframes 2");
            output += "TS before " + Time.timeScale + "\n";
            output += s.RunLogged("call CharacterManager.SetOxygen Jack 3\nframes 2");
            output += "TS after2 " + Time.timeScale + "\n" + s.RunLogged("show /Canvas/Pannels\nframes 100");
            var ch = CharacterManager.Access.GetAllChar()[0];
            string d = "ts " + Time.timeScale + " buffs " + string.Join(",", ch.CharBuff.Select(b => b.Name + ":" + b.Timer)) + " eva " + ch.EvaOxygen.Value + "\n";
            System.IO.File.WriteAllText("/tmp/h15/debug.txt", d + output);
        }
    }
}
