using System.Linq;
using MimeRia.Character;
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

        /// <summary>A playing game whose reactor has been restarted (the reactor's inspector button SetPower): machines work only with power.</summary>
        public static Session Powered(out string output)
        {
            Session s = Playing(out output);
            output += s.RunLogged("call ControllerGenerator.SetPower true");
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
    

        private const string Menu = "/Canvas/ActionMenu(Clone)/ActionButton(Clone)";

        [Fact]
        public void HarvestMovesTheProducersStockIntoTheStation()
        {
            using Session s = Powered(out string output);
            ControllerProductor drill = Object.FindObjectOfType<ControllerProductor>();
            float stock = drill.RessourceAmount.Value;
            Assert.True(stock > 0.2f);
            Assert.Equal(0, RessourceManager.Access.RessourceValue(RESSOURCES.CARBON));

            output += s.RunLogged("key Selectchar1\ncall UiManager.OpenActionMenu /World/Station/HUB/SlotDrill/CarbonDrill(Clone)\nframes 10\nclick " + Menu + "\nkey numpad3\nframes 200");

            // What the drill held (and produced meanwhile) is now in the station's carbon.
            Assert.True(RessourceManager.Access.RessourceValue(RESSOURCES.CARBON) >= stock);
            Assert.True(drill.RessourceAmount.Value < stock);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ARecipePaysItsInputsAndYieldsItsOutputsEachCycleAndALockedRecipeWaitsForItsUpgrade()
        {
            using Session s = Powered(out string output);
            RessourceManager ressources = RessourceManager.Access;
            output += s.RunLogged("call RessourceManager.AddRessource CARBON 10\nkey Selectchar1\ncall UiManager.OpenActionMenu /World/Station/HUB/SlotFurnace/ReflowFurnace(Clone)\nframes 10");
            // "Make electronic parts" (recipe 2) waits for the INJECTOR upgrade: its click does nothing.
            output += s.RunLogged("click " + Menu + "#1\nframes 2\nhover " + Menu + "#2\nframes 2");
            Assert.NotNull(GameObject.Find("ActionMenu(Clone)"));
            // The recipe tooltip: 4 kg of carbon give 1 kg of carbon fiber in 30 s, made 150 s by Jack's CRAFTING 0.
            string bubble = string.Join(" ", Singleton<InfoBulleV2>.Access.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text));
            Assert.Contains("4kg", bubble);
            Assert.Contains("150 s", bubble);
            float carbon = ressources.RessourceValue(RESSOURCES.CARBON), fiber = ressources.RessourceValue(RESSOURCES.CARBON_FIBER);

            // The walk, then one cycle at x3.
            output += s.RunLogged("click " + Menu + "#2\nkey numpad3\nframes 1650");

            Assert.Equal(carbon - 4, ressources.RessourceValue(RESSOURCES.CARBON));
            Assert.Equal(fiber + 1, ressources.RessourceValue(RESSOURCES.CARBON_FIBER));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheFamilyCallRaisesMentalHealthThenWaitsForItsCooldown()
        {
            using Session s = Powered(out string output);
            output += s.RunLogged("key Selectchar1\nframes 2");
            ControllerChar character = CharacterManager.Access.GetSelectedCharacter();
            float before = character.GetJaugeValue(JAUGE.MENTAL_HEALTH).Value;

            output += s.RunLogged("call UiManager.OpenActionMenu /World/Station/HUB/SlotCabin/CabinCommunication(Clone)\nframes 10\nclick " + Menu + "\nkey numpad3\nframes 400");

            // ACTION_CABIN_COMMUNICATION_BOOST_POWER 20 over its 60 s; at x3, some 30 s of talk.
            Assert.True(character.GetJaugeValue(JAUGE.MENTAL_HEALTH).Value > before + 5);
            // BOOST_PERIOD 600 s: the call is greyed out, a click on it does nothing.
            output += s.RunLogged("call UiManager.OpenActionMenu /World/Station/HUB/SlotCabin/CabinCommunication(Clone)\nframes 10\nclick " + Menu + "\nframes 10");
            Assert.NotNull(GameObject.Find("ActionMenu(Clone)"));
            Assert.DoesNotContain("[error]", output);
        }
    }
}
