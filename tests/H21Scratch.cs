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
            string output = GameStart.StartLog + s.RunLogged("frames 340\nshow /Canvas");
            System.IO.File.WriteAllText("/tmp/h21/dbg.txt", output);
        }
    }
}
