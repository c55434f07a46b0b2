using System.Linq;
using MimeRia.Character;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CrewDebug
    {
        [Fact]
        public void Dump()
        {
            using Session s = GameStart.NewGame();
            string output = s.RunLogged("frames 90\nshow /Canvas");
            var ch = CharacterManager.Access.GetAllChar()[0];
            var ring = ch.SelectionCircle;
            string d = "ring " + (ring == null ? "null" : ring.name + " parent " + ring.transform.parent.name + " ref " + (ring._refCharacter == ch) + " circle " + ring.SelectionCircle.activeSelf + " circleParent " + ring.SelectionCircle.transform.parent.GetInstanceID() + " ringId " + ring.transform.GetInstanceID() + " disable " + Player.Make.Get(ring, "_isDisable")) + " index " + CharacterManager.Access.IndexCharSelected.Value + " states " + ch.States.Count + " target " + ch.CurrentAction.ActionTargetIndex + " " + ch.CurrentAction.ActionTarget + " anim " + ch.AnimatorRef.GetCurrentAnimatorStateInfo(0).normalizedTime + " idle " + ch.AnimController.IsIdle + " timer " + ch.CurrentAction.Timer + "\n";
            System.IO.File.WriteAllText("/tmp/h15/debug.txt", d + output);
        }
    }
}
