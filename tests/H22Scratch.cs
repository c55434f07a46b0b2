using MimeRia.Character;
using Xunit;
using Xunit.Abstractions;
namespace Game.Tests
{
    public class H22Scratch
    {
        private readonly ITestOutputHelper o;
        public H22Scratch(ITestOutputHelper o) { this.o = o; }
        [Fact]
        public void Probe()
        {
            Session s = GameStart.NewGame(skipTutorial: true);
            s.Run("frames 360\nclick /Canvas/Pannels/EventBox(Clone)/Choices/Choice(Clone)\nframes 10\nkey CloseCurrentPannel\nframes 10\nclick /Canvas/HUD/Clock/Speed1\nframes 2");
            var all = CharacterManager.Access.GetAllChar();
            foreach (var c in all) o.WriteLine(c.name + " " + c.CharacterFullName + " " + c.transform.position);
            var p = all[0].transform.position;
            string output = s.RunLogged("call CharacterManager.AddEquipment Jack RADIO_BEACON 1\nkey Selectchar1\npoint " + p.x + " " + (p.y + 0.3f) + " " + p.z + "\nkey Rightclick\nframes 10\nshow /Canvas/ActionMenu(Clone)");
            o.WriteLine(output);
            s.Dispose();
        }
    }
}
