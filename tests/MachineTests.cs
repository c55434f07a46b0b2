using System.Linq;
using MimeRia.Room;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MachineTests
    {
        /// <summary>A new game without the tutorial (difficulty 2), once its start sequence has played (the clock runs).</summary>
        public static Session Playing(out string output)
        {
            Session s = GameStart.NewGame(2);
            output = GameStart.StartLog + s.RunLogged("frames 450");
            return s;
        }

        [Fact]
        public void AProducerFillsItsStockEachSecond()
        {
            using Session s = Playing(out string output);
            ControllerProductor drill = Object.FindObjectOfType<ControllerProductor>();
            float before = drill.RessourceAmount.Value;

            output += s.RunLogged("frames 300");

            // INT_CARBON_DRILL_POWER is 2 a minute: 10 s of game time add about a third.
            Assert.InRange(drill.RessourceAmount.Value - before, 0.3f, 0.37f);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AStorageMachineAddsItsCapacity()
        {
            using Session s = GameStart.NewGame();
            string output = s.RunLogged("frames 5");
            // RESSOURCE_CARBON_INITIAL_STOCK 60 and INT_CARBON_DUMBSTER_STORAGE 40.
            Assert.Equal(100, RessourceManager.Access.RessourceByType(RESSOURCES.CARBON).Stockage.Value);
            Assert.Contains(StationManager.Access.AllInstalledEngine, e => e.Kind == INTERACTABLE.CARBON_DUMBSTER);
            Assert.DoesNotContain("[error]", output);
        }
    }
}
