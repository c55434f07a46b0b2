using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class H20Scratch
    {
        private readonly ITestOutputHelper o;
        public H20Scratch(ITestOutputHelper o) { this.o = o; }

        [Fact]
        public void Scratch()
        {
            using Session s = WorldTests.Playing();
            string output = "";
            foreach (var c in Singleton<MimeRia.Character.CharacterManager>.Access.GetAllChar())
            {
                var j = c.GetJauge(JAUGE.MENTAL_HEALTH);
                output += c.CharacterStats.Name + " mh " + j.Jauge.Value + " palier " + j.CurrentPalierNb + " refuse " + j.BuffPalier(0).Value + "\n";
            }
            System.IO.File.WriteAllText("/tmp/h20/out.txt", output);
        }
    }
}
