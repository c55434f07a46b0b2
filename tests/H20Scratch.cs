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
            string output = GameStart.StartLog;
            var c = Singleton<MimeRia.Character.CharacterManager>.Access.GetSelectedCharacter();
            output += "\nSLOTS " + string.Join(",", c.Inventory.Slots.Select(sl => sl.Type + ":" + sl.CurrentItem.EnumName)) + "\n";
            var qol = Object.FindObjectOfType<QualityOfLifeController>();
            output += s.RunLogged(WorldTests.Order(qol.transform.position).Replace("\nclick", "\nshow /Canvas/ActionMenu(Clone)\nclick") + "frames 600\nshow /Canvas/Pannels");
            output += "\nCHAR " + c.transform.position + " states " + c.States.Count + "\n";
            System.IO.File.WriteAllText("/tmp/h20/out.txt", output);
        }
    }
}
