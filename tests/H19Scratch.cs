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
            var sw = System.Diagnostics.Stopwatch.StartNew(); int m = UnityEngine.LayerMask.GetMask("Terrain");
            for (int i = 0; i < 100000; i++) UnityEngine.Physics.Raycast(new UnityEngine.Vector3(i % 300, 500, 0), UnityEngine.Vector3.down, out UnityEngine.RaycastHit h, 1000f, 0);
            o.WriteLine("mask0 " + sw.ElapsedMilliseconds); sw.Restart();
            for (int i = 0; i < 100000; i++) UnityEngine.Physics.Raycast(new UnityEngine.Vector3(i % 300, 500, 0), UnityEngine.Vector3.down, out UnityEngine.RaycastHit h, 1000f, m);
            o.WriteLine("terrain " + sw.ElapsedMilliseconds + " all " + ((System.Collections.IList)typeof(UnityEngine.Collider).GetField("All", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Count); sw.Restart();
        }
    }
}
