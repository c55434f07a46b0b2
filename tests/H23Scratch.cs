using System.Linq;
using MimeRia.Room;
using MimeRia.Engine;
using MimeRia.Character;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class H23Scratch
    {
        private readonly ITestOutputHelper o;
        public H23Scratch(ITestOutputHelper o) { this.o = o; }

        [Fact]
        public void Explore()
        {
            using Session s = MachineTests.Powered(out string output);
            output += s.RunLogged("call RessourceManager.AddHundrerRessources\nkey Selectchar5\nframes 2");
            ControllerChar c = CharacterManager.Access.GetSelectedCharacter();
            o.WriteLine("mh " + c.GetJaugeValue(JAUGE.MENTAL_HEALTH).Value + " full " + c.IsJaugeFull(JAUGE.MENTAL_HEALTH));
            output += s.RunLogged("call UiManager.OpenActionMenu /World/Station/HUB/SlotFurnace/ReflowFurnace(Clone)\nframes 10");
            output += s.RunLogged("hover /Canvas/ActionMenu(Clone)/ActionButton(Clone)#1\nframes 2");
            o.WriteLine("bubble1: " + string.Join(" ", Singleton<InfoBulleV2>.Access.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text)));
            UI_ActionDirButton b = GameObject.Find("/Canvas/ActionMenu(Clone)").GetComponentsInChildren<UI_ActionDirButton>()[1];
            o.WriteLine("avail " + b.ActionInstruction.Available());
            ControllerTransformator cab = Object.FindObjectOfType<ControllerTransformator>();
            o.WriteLine("possible " + cab.PossibleActionByIndex(c, 0).Count + " reserved " + cab.IsReserved.Value);
            output += s.RunLogged("click /Canvas/ActionMenu(Clone)/ActionButton(Clone)#1\nkey numpad3");
            o.WriteLine("menu " + (GameObject.Find("ActionMenu(Clone)") != null));
            for (int i = 0; i < 12; i++)
            {
                o.WriteLine($"f{i}: states {string.Join(" | ", c.States.Select(st => string.Join(",", st.Actions.Select(a => a.ActionTarget?.name + ":" + a.ActionTargetIndex))))} idx {c.ActionIndex.Value} pos {c.transform.position}");
                output += s.RunLogged("frames 1");
            }
            for (int i = 0; i < 10; i++)
            {
                o.WriteLine($"{i}: re {RessourceManager.Access.RessourceValue(RESSOURCES.RARE_EARTH)} ep {RessourceManager.Access.RessourceValue(RESSOURCES.ELECTRONIC_PART)} jauge {c.CurrentAction?.JaugeParameter?.Invoke()} mh {c.GetJaugeValue(JAUGE.MENTAL_HEALTH).Value} {c.transform.position} action {c.CurrentAction?.ActionTargetIndex} {c.CurrentAction?.ActionTarget} timer {c.CurrentAction?.Timer} anim {c.AnimController.CheckAnimatorState("anim_discuter_proche_idle")} ts {Time.timeScale}");
                output += s.RunLogged("frames 100");
            }
            o.WriteLine(string.Join("\n", output.Split('\n').Where(l => l.Contains("[error]") || l.Contains("xception")).Take(20)));
        }
    }
}
