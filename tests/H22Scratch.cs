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
            string output = s.RunLogged("call CharacterManager.AddEquipment Jack HEADLAMP 1\ncall CharacterManager.AddEquipment Jack MEDIKIT 2\nkey Selectchar1\ncall UI_IconeCharSelection.OpenCharacterPanel\nframes 10\nclick /Canvas/Pannels/CrewQuarters(Clone)/Tabs/Tab(Clone)#3\nframes 5\nshow /Canvas/Pannels/CrewQuarters(Clone)/Equipment");
            o.WriteLine(output);
            var c = CharacterManager.Access.GetAllChar()[0];
            o.WriteLine(string.Join(",", c.Inventory.Slots.ConvertAll(x => x.Type + ":" + x.CurrentItem.EnumName)));
            s.Dispose();
        }
    }
}
