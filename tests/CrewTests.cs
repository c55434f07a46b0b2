using System.Linq;
using MimeRia.Character;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The crew's jobs (issue 10), each driven from a new game by the player's commands.</summary>
    public class CrewTests
    {
        private const string Portrait = "/Canvas/HUD/UI_CharManager/Planchette(Clone)";

        private static ControllerChar First => CharacterManager.Access.GetAllChar()[0];

        [Fact]
        public void SelectingACharacterShowsItsRingGaugesBuffsAndSkills()
        {
            using Session s = GameStart.NewGame();
            string output = s.RunLogged("frames 360\nkey Selectchar1\nclick " + Portrait + "\nframes 2\ncall UI_IconeCharSelection.OpenCharacterPanel\nframes 10\nshow /Canvas/Pannels");
            System.IO.File.WriteAllText("/tmp/h15/select.txt", output);

            Assert.True(First.SelectionCircle.SelectionCircle.activeSelf);
            Assert.Equal(First.CharName, GameObject.Find(Portrait + "/NameBackground/Name").GetComponent<TMP_Text>().text);
            Assert.Equal("80%", GameObject.Find(Portrait + "/Jauges/HUNGER/Value").GetComponent<TMP_Text>().text);
            Assert.Contains(First.CharBuff, b => b.Name == BUFFNAME.OXYGEN_TANK);
            Assert.NotNull(GameObject.Find(Portrait + "/Buffs/Buff(Clone)"));
            Assert.Contains("FullName: " + First.CharacterFullName, output);
            int athletics = First.GetCharacterSkill(SKILL.ATHLETICISM);
            Image[] points = GameObject.Find("/Canvas/Pannels/CrewQuarters(Clone)/Stats/Skills/ATHLETICISM").GetComponentsInChildren<Image>().Where(i => i.name.StartsWith("Point")).ToArray();
            Assert.Equal(athletics, points.Count(p => p.fillAmount == 1f));
            Assert.DoesNotContain("[error]", output);
        }
    }
}
