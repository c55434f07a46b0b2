using System;
using System.IO;
using System.Linq;
using MimeRia.Character;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class H18Scratch
    {
        [Fact]
        public void Dump()
        {
            using Session s = GameStart.NewGame();
            string o = GameStart.StartLog + "\n=====\n";
            for (int i = 0; i < 120; i++)
            {
                o += s.RunLogged("frames 1");
                foreach (ControllerChar c in UnityEngine.Object.FindObjectsOfType<ControllerChar>())
                {
                    o += "\nF" + i + " CHAR " + c.name + " pos " + c.transform.position + " room " + (c.RefRoom == null ? "null" : c.RefRoom.name) + " states " + string.Join(",", c.States.Select(st => st.Actions.Count)) + " idx " + c.ActionIndex.Value;
                }
            }
            File.WriteAllText("/tmp/h18/dump.txt", o);
        }
    }
}
