using System.Linq;
using MimeRia.Room;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MachineTests
    {
        [Fact]
        public void Scratch()
        {
            using Session s = GameStart.NewGame();
            string output = GameStart.StartLog + s.RunLogged("frames 600");
            var drill = Object.FindObjectOfType<ControllerProductor>();
            var rm = RessourceManager.Access;
            output += "\nDRILL " + drill.RessourceAmount.Value + " stock " + drill.Stock() + " carbon " + rm.RessourceValue(RESSOURCES.CARBON) + " cap " + rm.RessourceByType(RESSOURCES.CARBON).Stockage.Value + " installed " + string.Join(",", StationManager.Access.AllInstalledEngine.Select(e => e.Kind)) + "\n";
            System.IO.File.WriteAllText("/tmp/h14/out.txt", output);
        }
    }
}
