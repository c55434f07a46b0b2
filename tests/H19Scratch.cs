using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class H19Scratch
    {
        private readonly ITestOutputHelper o;
        public H19Scratch(ITestOutputHelper o) { this.o = o; }

        [Fact]
        public void Scratch()
        {
            using Session s = GameStart.NewGame();
            o.WriteLine(GameStart.StartLog); o.WriteLine(s.RunLogged(System.IO.File.ReadAllText("/tmp/h19-cmds.txt"))); var pm = UnityEngine.Object.FindObjectOfType<PathfindingManager>(); o.WriteLine("invoking " + pm.IsInvoking("BufferRes") + " " + pm.BufferRefreshTerrain.Count + " surf " + (Player.Make.Get(pm, "SurfaceTerrain") != null));
        }
    }
}
