/*
 * End-to-end tests of the shuttle in a running game, built on WorldTests.Playing and crew orders
 * sent through WorldTests.Order. The first test repairs the front section: the first order is
 * refused, then the flight computer is picked up, resources are added and the repair runs to 100.
 * The second test sets all three sections to repaired, adds rations, sends every living character
 * aboard and expects the victory panel.
 */
using System.Linq;
using MimeRia.Character;
using MimeRia.Engine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ShuttleTests
    {
        [Fact]
        public void RepairingTheShuttleFrontNeedsItsPartAndResourcesAndTakesTime()
        {
            using Session s = WorldTests.Playing();
            // The shuttle controller is reached through the GlobalRef singleton.
            ControllerNavette navette = Singleton<GlobalRef>.Access.Navette;
            // Without the flight computer and the carbon fibre, the order is refused.
            string output = s.RunLogged(WorldTests.Order(navette.transform.position) + "frames 60");
            // Without the part and the resources, the refused order leaves progress at 0.
            Assert.Equal(0, navette.FrontProgress.Value);
            // Single throws unless exactly one shuttle piece carries the flight computer as its
            // loot.
            ControllerShuttlePiece part = Object.FindObjectsOfType<ControllerShuttlePiece>().Single(p => p.Loot == RESSOURCES.FLIGHT_COMPUTER);
            // Sending the crew to the piece opens an event box once it is reached.
            output += s.RunLogged(WorldTests.Order(part.transform.position) + "frames 900");
            Assert.Equal("A flight computer", WorldTests.BoxTitle());
            // Choosing the box's option closes it, and the cheat call then adds resources.
            output += s.RunLogged("click /Canvas/Pannels/EventBox(Clone)/Choices/Choice(Clone)\nframes 5\ncall RessourceManager.AddHundrerRessources");
            // Fibre is read after the cheat, so the cost below is measured from this amount.
            float fiber = Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.CARBON_FIBER);
            output += s.RunLogged(WorldTests.Order(navette.transform.position) + "frames 600");
            // After 600 frames the repair has started but is still below 50 %.
            Assert.InRange(navette.FrontProgress.Value, 0.1f, 50);
            // The 20 fibre is paid when the repair starts.
            Assert.Equal(fiber - 20, Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.CARBON_FIBER));
            // The clock is set to Speed3 and 3300 frames run so that the repair can finish.
            output += s.RunLogged("click /Canvas/HUD/Clock/Speed3\nframes 3300");
            Assert.Equal(100, navette.FrontProgress.Value);
            Assert.True(navette.FrontRepaired.activeSelf);
            Assert.False(navette.FrontBreaked.activeSelf);
            Assert.True(Singleton<QuestManager>.Access.UniqueGoal(GOAL.REPAIR_COCKPIT).IsComplete);
            // The fibre count is unchanged since the start, so the repair charged it only once.
            Assert.Equal(fiber - 20, Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.CARBON_FIBER));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void BoardingEverySurvivorAfterTheThreeRepairsEndsTheGameInVictory()
        {
            using Session s = WorldTests.Playing();
            ControllerNavette navette = Singleton<GlobalRef>.Access.Navette;
            // Boarding opens with the embark goal: the three sections repaired and the rations stocked.
            Assert.False(Singleton<QuestManager>.Access.UniqueGoal(GOAL.EMBARK_SURVIVORS).Available());
            // The three sections as their repairs leave them (the repair itself: the test above).
            navette.FrontProgress.Value = navette.MiddleProgress.Value = navette.BackProgress.Value = 100;
            // The cheat call also stocks the rations that the embark goal needs.
            string output = s.RunLogged("call RessourceManager.AddHundrerRessources");
            float rations = Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.RATION);
            Assert.True(Singleton<QuestManager>.Access.UniqueGoal(GOAL.EMBARK_SURVIVORS).Available());
            // Characters are selected with 1-based keys up to the living count, and each one is
            // sent to the shuttle.
            for (int i = 1; i <= CharacterManager.Access.CharAliveNumber; i++)
            {
                output += s.RunLogged($"key Selectchar{i}\nframes 10\n" + WorldTests.Order(navette.transform.position));
            }
            output += s.RunLogged("frames 900");
            // Every living character must have boarded.
            Assert.Equal(CharacterManager.Access.CharAliveNumber, navette.NumberCharBoarding);
            // Boarding takes the shuttle's RationCost exactly once.
            Assert.Equal(rations - navette.RationCost, Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.RATION));
            Assert.Equal("Mission accomplished", Object.FindObjectOfType<EndPannel>().TitleText.text);
            Assert.DoesNotContain("[error]", output);
        }
    }
}
