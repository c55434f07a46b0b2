using System.Linq;
using MimeRia.Room;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ConstructionTests
    {
        [Fact]
        public void Scratch()
        {
            using Session s = GameStart.NewGame();
            var rm = RessourceManager.Access;
            string output = GameStart.StartLog + s.RunLogged("frames 5\ncall RessourceManager.AddHundrerRessources\ncall PannelManager.OpenCreationEngineUI /World/Station/HUB/Terminal\nframes 10\nshow /Canvas/Pannels\nshow /Canvas/Pannels/EngineConstruction(Clone)/Buildable");
            var pm = Object.FindObjectOfType<ConstructionEngineManager>();
            output += "CARBON " + rm.RessourceValue(RESSOURCES.CARBON) + " RARE " + rm.RessourceValue(RESSOURCES.RARE_EARTH) + " all " + string.Join(",", pm.BuildableEngines.Select(e => e.Kind)) + " b " + pm.BuildablePrefabs.Count + " u " + pm.UnbuildablePrefabs.Count + " p " + pm.PrerequisitePrefabs.Count + "\n";
            output += s.RunLogged("click /Canvas/Pannels/EngineConstruction(Clone)/Buildable/Content/Machine(Clone)\nframes 3\nshow /Canvas/Pannels/EngineConstruction(Clone)/Install\nclick /Canvas/Pannels/EngineConstruction(Clone)/Install/InstallButton\nframes 10\nhover /World/Station/HUB/SlotFree\npoint 0 0 8\nkey Leftclick\nframes 3");
            output += "CARBON " + rm.RessourceValue(RESSOURCES.CARBON) + " slot " + GameObject.Find("/World/Station/HUB/SlotFree").GetComponent<MimeRia.Slot.RoomSlot>().Progress.Value + "\n";
            System.IO.File.WriteAllText("/tmp/h14/c.txt", output);
        }
    }
}
