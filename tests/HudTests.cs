/*
 * Drives two action-menu scenarios from a new difficulty-2 game through Session commands, then
 * reads scene components to check the results. In the first, the reactor's menu sends Jack to
 * restart it, which brings back power and raises his electronics by a level. In the second, with
 * the reactor down, the rover's greyed button explains itself in a tooltip and does nothing when
 * clicked. Each test's collected log must hold no "[error]" line.
 */
using System.Linq;
using MimeRia.Character;
using Player;
using MimeRia.Room;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The HUD's menus, each driven from a new game by the player's commands.</summary>
    public class HudTests
    {
        [Fact]
        public void RightClickOnTheReactorOpensItsActionMenuAndItsButtonSendsTheCharacterToRestartIt()
        {
            using Session s = GameStart.NewGame(2);
            ControllerChar jack = CharacterManager.Access.GetAllChar()[0];
            // The entry is kept by reference, so the same object can be seen going from level 0
            // before the restart to level 1 after it.
            CharDesignData.InitialCompetence electronics = jack.CharacterStats.Competence.Find(c => c.Competence == SKILL.ELECTRONIC);
            Assert.Equal(0, electronics.InitialLevel);
            // A stressed character may refuse an order (a random roll on its mental health): a high one keeps this one obeying.
            string output = s.RunLogged("frames 340\ncall CharacterManager.SetJauge Jack MENTAL_HEALTH 90\nkey Selectchar1\nkey tab\nframes 90\npoint -4 0.3 0\nkey Rightclick\nframes 10");
            string menu = s.Run("show /Canvas/ActionMenu(Clone)");
            Assert.Contains("Label: Restart the reactor", menu);
            output += s.RunLogged("click /Canvas/ActionMenu(Clone)/ActionButton(Clone)\nframes 400");
            Assert.Null(GameObject.Find("ActionMenu(Clone)"));
            ControllerChar character = CharacterManager.Access.GetSelectedCharacter();
            // The action's target is the station manager's RefConstructor, and the next line
            // checks that he stands within 0.1 units of it, so his walk has ended.
            Assert.Equal(StationManager.Access.RefConstructor, character.CurrentAction.ActionTarget);
            Assert.True(Vector3.Distance(StationManager.Access.RefConstructor.transform.position, character.transform.position) < 0.1f);
            Assert.True(character.CurrentAction.Timer > 0);
            // The restart's progress shows over his head; at x3 it ends with the power back and his
            // electronics a level up.
            UI_IconeWorld headIcon = Object.FindObjectOfType<UIWorldManager>().GetComponentInChildren<UI_IconeWorld>();
            Assert.True(headIcon.ActionIcon);
            // A fill strictly between empty and full means the restart has begun but not yet
            // finished.
            Assert.InRange(headIcon.Background.fillAmount, 0.001f, 0.99f);
            output += s.RunLogged("key numpad3");
            string notices = "";
            // The loop runs up to 40 steps of 100 frames at triple speed and stops as soon as the
            // reactor has power. Notice texts, inactive ones included, are gathered at each step,
            // so the skill notice counts even if it is gone by the end.
            for (int i = 0; i < 40 && !StationManager.Access.RefReactor.Power.Value; i++)
            {
                output += s.RunLogged("frames 100");
                notices += string.Join(" ", GameObject.Find("/Canvas/Notifications").GetComponentsInChildren<TMPro.TMP_Text>(true).Select(t => t.text));
            }
            Assert.True(StationManager.Access.RefReactor.Power.Value);
            Assert.Equal(1, electronics.InitialLevel);
            Assert.Contains(jack.CharacterFullName + " has improved a skill: ", notices);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void WithTheReactorDownTheRoverActionsAreGreyedAndTheirBubbleSaysWhy()
        {
            using Session s = GameStart.NewGame(2);
            string output = s.RunLogged("frames 340\nkey Selectchar1\nframes 90\npoint 30 1 25\nkey Rightclick\nframes 10");
            output += s.RunLogged("hover /Canvas/ActionMenu(Clone)/ActionButton(Clone)#1\nframes 2");
            string bubble = string.Join(" ", Singleton<InfoBulleV2>.Access.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text));
            Assert.Contains("The reactor is shut down", bubble);
            // Clicking the greyed button must leave the menu open and seat nobody in the rover.
            output += s.RunLogged("click /Canvas/ActionMenu(Clone)/ActionButton(Clone)#1\nframes 10");
            Assert.NotNull(GameObject.Find("ActionMenu(Clone)"));
            Assert.Empty(GameScene.Rover.UsedSeats);
            Assert.DoesNotContain("[error]", output);
        }
    }
}
