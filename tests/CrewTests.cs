/*
 * Drives the crew's behaviour end to end through a Session that plays the player's input as a
 * newline-separated script (key, point, click, hover, drag, frames, call, show), then checks the
 * characters and the UI objects that script leaves behind. Every test starts from Playing,
 * directly or through WakingRyan and then TwoAwake, which stack further scripts on top of it.
 * First and Second look the character up in the list on every access instead of keeping it, so
 * after a save and load they return whatever the list then holds. Each test ends by requiring that
 * the logged output contains no "[error]".
 */
using System.Linq;
using MimeRia.Character;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The crew's jobs, each driven from a new game by the player's commands.</summary>
    public class CrewTests
    {
        /// <summary>
        /// The selected character's portrait card in the HUD; the assertions reach its name,
        /// gauges, buffs, talk bubble and critical-state text through child paths under it.
        /// </summary>
        private const string Portrait = "/Canvas/HUD/UI_CharManager/Planchette(Clone)";

        /// <summary>
        /// Index 0 of the full character list, alive or not; the tests treat it as Jack, the name
        /// their "call" commands pass.
        /// </summary>
        private static ControllerChar First => CharacterManager.Access.GetAllChar()[0];

        /// <summary>
        /// A new game without the tutorial, past its opening: the HUD back, the crash-landing box
        /// and the camera tip that follows it closed, the clock running.
        /// </summary>
        private static Session Playing()
        {
            Session s = GameStart.NewGame(skipTutorial: true);
            // The waits between steps give each panel time to appear before the next click names
            // its path, and the last click sets the clock to Speed1 before any test starts
            // counting frames.
            s.Run("frames 360\nclick /Canvas/Pannels/EventBox(Clone)/Choices/Choice(Clone)\nframes 10\nkey CloseCurrentPannel\nframes 10\nclick /Canvas/HUD/Clock/Speed1\nframes 2");
            return s;
        }

        [Fact]
        public void SelectingACharacterShowsItsRingGaugesBuffsAndSkills()
        {
            using Session s = Playing();
            // The closing "show /Canvas/Pannels" writes the panel tree into the logged output,
            // which is where the FullName check below reads the character's full name.
            string output = s.RunLogged("key Selectchar1\nclick " + Portrait + "\nframes 2\ncall UI_IconeCharSelection.OpenCharacterPanel\nframes 10\nshow /Canvas/Pannels");

            Assert.True(First.SelectionCircle.SelectionCircle.activeSelf);
            Assert.Equal(First.CharName, GameObject.Find(Portrait + "/NameBackground/Name").GetComponent<TMP_Text>().text);
            // The hunger gauge shows 80% at the start of a new game.
            Assert.Equal("80%", GameObject.Find(Portrait + "/Jauges/HUNGER/Value").GetComponent<TMP_Text>().text);
            Assert.Contains(First.CharBuff, b => b.Name == BUFFNAME.OXYGEN_TANK);
            Assert.NotNull(GameObject.Find(Portrait + "/Buffs/Buff(Clone)"));
            Assert.Contains("FullName: " + First.CharacterFullName, output);
            int athletics = First.GetCharacterSkill(SKILL.ATHLETICISM);
            // Each skill row holds Point images, and a point is full when its fillAmount is
            // exactly 1; a skill of 3 therefore shows three full points, so the count of full
            // points must equal the skill value.
            Image[] points = GameObject.Find("/Canvas/Pannels/CrewQuarters(Clone)/Stats/Skills/ATHLETICISM").GetComponentsInChildren<Image>().Where(i => i.name.StartsWith("Point")).ToArray();
            Assert.Equal(athletics, points.Count(p => p.fillAmount == 1f));

            // Hovering the oxygen tank's icon shows its name and its timer.
            output += s.RunLogged("hover " + Portrait + "/Buffs/Buff(Clone)\nframes 10");
            // "show" dumps the tooltip's text, and the pattern accepts a timer written as, for
            // example, ": 12 min 5 s".
            string bubble = s.Run("show /Canvas/InfoBulle");
            Assert.Contains(": Oxygen tank", bubble);
            Assert.Matches(@": \d+ min \d+ s", bubble);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void RightClickOnTheGroundWalksTheCharacterThere()
        {
            using Session s = Playing();
            s.Run("key Selectchar1\nframes 10");
            Vector3 start = First.transform.position;
            // "point" sets the cursor's world position and the right click orders a walk there;
            // two frames later a single target circle marks the spot and the walk animation is
            // running.
            string output = s.RunLogged("point 26 0 20\nkey Rightclick\nframes 2");
            Assert.Single(Object.FindObjectsOfType<TargetCircleController>());
            Assert.True(First.AnimController.IsCharMoving);
            output += s.RunLogged("frames 600");
            // The target is compared at the starting height, so only the horizontal distance
            // counts; 600 frames have to bring him within 1 unit of (26, 20) and back to idle.
            Assert.True(Vector3.Distance(new Vector3(26, start.y, 20), First.transform.position) < 1f, "at " + First.transform.position);
            Assert.True(First.AnimController.IsIdle);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void NeedsDrainAndAnEmptyTankStartsSuffocating()
        {
            using Session s = Playing();
            float hunger = First.JaugeValue(JAUGE.HUNGER);
            float tank = First.EvaOxygen.Value;
            // Over 300 frames both hunger and the EVA tank drop, and the oxygen gauge reads the
            // same value as the tank.
            string output = s.RunLogged("frames 300");
            Assert.True(First.JaugeValue(JAUGE.HUNGER) < hunger);
            Assert.True(First.EvaOxygen.Value < tank);
            Assert.Equal(First.EvaOxygen.Value, First.JaugeValue(JAUGE.OXYGEN));

            // With the tank set to 3, 30 frames are enough for the SUFFOCATING buff to appear.
            output += s.RunLogged("call CharacterManager.SetOxygen Jack 3\nframes 30");
            Assert.True(First.CharBuff.Exists(b => b.Name == BUFFNAME.SUFFOCATING));
            // Two buff icons: the oxygen tank icon shown at the start plus the suffocation; the
            // critical-state text is counted as shown once its alpha is above 0.5.
            Assert.Equal(2, GameObject.Find(Portrait + "/Buffs").transform.childCount);
            Assert.True(GameObject.Find(Portrait + "/CriticalState").GetComponent<TMP_Text>().color.a > 0.5f);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ACharacterWhoSuffocatesDiesAndTheLastDeathEndsTheGame()
        {
            using Session s = Playing();
            ControllerChar jack = First;
            // Five frames in, the current panel is closed and Speed1 clicked again, so the 960
            // frames that follow run at normal speed until he dies.
            string output = s.RunLogged("call CharacterManager.SetOxygen Jack 3\nframes 5\nkey CloseCurrentPannel\nframes 10\nclick /Canvas/HUD/Clock/Speed1\nframes 960");
            Assert.False(jack.CharacterIsAlive.Value);
            // Jack was the only living character, so his death leaves nobody alive, takes away the
            // portrait and brings up the end panel.
            Assert.Empty(CharacterManager.Access.GetAllCharAlive());
            Assert.Null(GameObject.Find(Portrait));
            Assert.NotNull(Object.FindObjectOfType<EndPannel>());
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AnElectricShockLowersTheSkillsUntilItsTimerRunsOut()
        {
            using Session s = Playing();
            int athletics = First.GetCharacterSkill(SKILL.ATHLETICISM);
            // As in the suffocation test, Speed1 is clicked again partway through so the second
            // batch of 60 frames runs at normal speed.
            string output = s.RunLogged("call CharacterManager.AddBuff Jack ELECTRIC_SHOCK\nframes 60\nclick /Canvas/HUD/Clock/Speed1\nframes 60");
            // The shock takes one point off ATHLETICISM for as long as it lasts.
            Assert.Equal(athletics - 1, First.GetCharacterSkill(SKILL.ATHLETICISM));
            // JaugeAmount is the share of the buff's time still left; after 120 frames it must lie
            // between 0.9 and 0.999, which means it has started to fall but is nowhere near empty.
            float left = First.GetBuff(BUFFNAME.ELECTRIC_SHOCK).JaugeAmount();
            Assert.InRange(left, 0.9f, 0.999f);
            Image[] timers = GameObject.Find(Portrait + "/Buffs").GetComponentsInChildren<Image>().Where(i => i.name == "Timer").ToArray();
            // One of the buff icons' Timer images has to be filled to that same share, within
            // 0.001.
            Assert.Contains(timers, t => System.Math.Abs(t.fillAmount - left) < 0.001f);
            // At Speed3, 2400 frames let the shock run out, and the skill returns to its value
            // from before the shock.
            output += s.RunLogged("click /Canvas/HUD/Clock/Speed3\nframes 2400");
            Assert.DoesNotContain(First.CharBuff, b => b.Name == BUFFNAME.ELECTRIC_SHOCK);
            Assert.Equal(athletics, First.GetCharacterSkill(SKILL.ATHLETICISM));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheEquipmentTabShowsTheCharactersItemsAndADragMovesOne()
        {
            using Session s = Playing();
            const string Slots = "/Canvas/Pannels/CrewQuarters(Clone)/Equipment/Slots";
            // The third Tab(Clone) opens the equipment tab (the biography test clicks the second);
            // one headlamp and a stack of two medikits are added before the panel opens.
            string output = s.RunLogged("call CharacterManager.AddEquipment Jack HEADLAMP 1\ncall CharacterManager.AddEquipment Jack MEDIKIT 2\nkey Selectchar1\ncall UI_IconeCharSelection.OpenCharacterPanel\nframes 10\nclick /Canvas/Pannels/CrewQuarters(Clone)/Tabs/Tab(Clone)#3\nframes 5");
            Assert.Equal("Headlamp", GameObject.Find(Slots + "/EVA/Module1/Name").GetComponent<TMP_Text>().text);
            // The equipped headlamp also shows up as a model under the character's Head transform.
            Assert.NotNull(First.GetComponentInChildren<CharEquipmentManager>().Head.Find("HEADLAMP(Clone)"));
            Assert.Equal("Medical kit", GameObject.Find(Slots + "/IVA/Consumable1/Name").GetComponent<TMP_Text>().text);

            // Dragging the item from Consumable1 to Consumable3 empties inventory slot 3 and fills
            // slot 5, so those two cells correspond to Slots[3] and Slots[5].
            output += s.RunLogged("drag " + Slots + "/IVA/Consumable1/Item " + Slots + "/IVA/Consumable3/Item\nframes 5");
            Assert.True(First.Inventory.Slots[3].IsEmpty);
            Assert.Equal(ITEM.MEDIKIT, First.Inventory.Slots[5].CurrentItem.EnumName);
            // The moved cell shows the stack's count as "2/3".
            Assert.Equal("2/3", GameObject.Find(Slots + "/IVA/Consumable3/Item/Count/Text").GetComponent<TMP_Text>().text);
            // Dropped back on its own cell, the stack stays whole.
            output += s.RunLogged("drag " + Slots + "/IVA/Consumable3/Item " + Slots + "/IVA/Consumable3/Item\nframes 5");
            // Dropping a stack back on its own cell must neither split it nor lose part of it: two
            // medikits remain.
            Assert.Equal(2, First.Inventory.NumberItem(ITEM.MEDIKIT));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheBiographyTabTellsWhoTheCharacterIs()
        {
            using Session s = Playing();
            string output = s.RunLogged("key Selectchar1\ncall UI_IconeCharSelection.OpenCharacterPanel\nframes 10\nclick /Canvas/Pannels/CrewQuarters(Clone)/Tabs/Tab(Clone)#2\nframes 5");
            // Both checks read the "Label: value" text that the "show" dump writes for each field.
            string bio = s.Run("show /Canvas/Pannels/CrewQuarters(Clone)/Bio");
            Assert.Contains("CountryText: United States", bio);
            Assert.Contains("BioStoryTitle: The commander", bio);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AnOrderIsAnsweredAloudInTheSpeechBubble()
        {
            using Session s = Playing();
            string output = s.RunLogged("key Selectchar1\nframes 10\npoint 26 0 20\nkey Rightclick\nframes 20");
            // The spoken reply appears in the portrait's Talk bubble, which counts as visible once
            // its CanvasGroup alpha is above 0.3.
            Assert.Equal("On my way.", GameObject.Find(Portrait + "/Talk/Text").GetComponent<TMP_Text>().text);
            Assert.True(GameObject.Find(Portrait + "/Talk").GetComponent<CanvasGroup>().alpha > 0.3f);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void RightClickOnTheCharacterItselfOffersItsOwnActionsAndDropsABeacon()
        {
            using Session s = Playing();
            Vector3 at = First.transform.position;
            // The world position is built by plain string concatenation of the floats. Mental
            // health is set to 90 to keep him from refusing, and the right click at his own
            // position, 0.3 up, opens his own action menu.
            string output = s.RunLogged("call CharacterManager.AddEquipment Jack RADIO_BEACON 1\ncall CharacterManager.SetJauge Jack MENTAL_HEALTH 90\nkey Selectchar1\nframes 10\npoint " + at.x + " 0.3 " + at.z + "\nkey Rightclick\nframes 10");
            string menu = s.Run("show /Canvas/ActionMenu(Clone)");
            Assert.Contains("Label: Sleep on the floor", menu);
            Assert.Contains("Label: Eat a ration", menu);
            // The third button drops the radio beacon; 150 frames later the beacon lies within 1.5
            // units of him and the item is gone from his inventory.
            output += s.RunLogged("click /Canvas/ActionMenu(Clone)/ActionButton(Clone)#3\nframes 150");
            BeaconController beacon = Object.FindObjectOfType<BeaconController>();
            Assert.True(Vector3.Distance(First.transform.position, beacon.transform.position) < 1.5f);
            Assert.False(First.Inventory.HaveItem(ITEM.RADIO_BEACON));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ADepressedCharacterSometimesRefusesAnOrder()
        {
            using Session s = Playing();
            // At mental health 20 the refusal comes only on some orders, so the loop below keeps
            // ordering until it comes.
            string output = s.RunLogged("call CharacterManager.SetJauge Jack MENTAL_HEALTH 20\nkey Selectchar1\nkey tab\nframes 90");
            TMP_Text said = GameObject.Find(Portrait + "/Talk/Text").GetComponent<TMP_Text>();
            // Up to 40 orders, each a right click at (-4, 0.3, 0) followed by the menu's first
            // button; the loop stops early as soon as the bubble shows the refusal line.
            for (int order = 0; order < 40 && said.text != "No. Not now."; order++)
            {
                output += s.RunLogged("point -4 0.3 0\nkey Rightclick\nframes 2\nclick /Canvas/ActionMenu(Clone)/ActionButton(Clone)\nframes 2");
            }
            Assert.Equal("No. Not now.", said.text);
            // Inactive notifications are included too, so the refusal notice is found even when it
            // has already faded out.
            string notices = string.Join(" ", GameObject.Find("/Canvas/Notifications").GetComponentsInChildren<TMP_Text>(true).Select(t => t.text));
            Assert.Contains(First.CharacterFullName + " refuses to work.", notices);
            Assert.DoesNotContain("[error]", output);
        }
    

        /// <summary>
        /// A new game where Jack wakes the second survivor (Ryan) as the player does: inspect the
        /// other pod, close the tutorial box that follows, then order the wake-up.
        /// </summary>
        private static Session WakingRyan()
        {
            // Leaves the wake-up ordered but not yet carried out; callers spend the frames it
            // needs.
            Session s = Playing();
            // Ryan's climb-out is rolled against his own spirits (a 5 % refusal): the seed keeps him obeying.
            Random.InitState(1);
            // Selectchar1 on Jack, already selected, centres the camera on him: the pod is pointed at once it stops.
            s.Run("key Selectchar1\nframes 60\npoint 28 0.3 8\nkey Rightclick\nframes 2\nclick /Canvas/ActionMenu(Clone)/ActionButton(Clone)\nframes 420\n" +
                "click /Canvas/Pannels/EventBox(Clone)/Choices/Choice(Clone)\nframes 5\nclick /Canvas/HUD/Clock/Speed1\n" +
                "point 28 0.3 8\nkey Rightclick\nframes 2\nclick /Canvas/ActionMenu(Clone)/ActionButton(Clone)");
            return s;
        }

        /// <summary>Ryan awake and out of his pod; Jack is in good spirits, so he follows every order.</summary>
        internal static Session TwoAwake()
        {
            Session s = WakingRyan();
            // 200 frames let Ryan climb out before Jack's spirits are raised.
            s.Run("frames 200\ncall CharacterManager.SetJauge Jack MENTAL_HEALTH 90");
            return s;
        }

        /// <summary>
        /// Index 1 of the character list, which the tests treat as Ryan, the second survivor.
        /// </summary>
        private static ControllerChar Second => CharacterManager.Access.GetAllChar()[1];

        /// <summary>Jack's action menu on Ryan (right-click on him), then that button.</summary>
        private static string OnRyan(string button)
        {
            // Ryan's position is read when the script is built, so the script only hits him if it
            // runs before he walks off.
            Vector3 at = Second.transform.position;
            return "point " + at.x + " 0.3 " + at.z + "\nkey Rightclick\nframes 2\nclick /Canvas/ActionMenu(Clone)/" + button;
        }

        [Fact]
        public void AWokenSurvivorClimbsOutOfHisPodWhileHisWakerStaysWhereHeStands()
        {
            using Session s = WakingRyan();
            // Jack's 3 s of work, then a second before Ryan climbs out.
            string output = s.RunLogged("frames 135");
            // After 135 frames Ryan is on action target 0 and Jack on some other one; Jack stays
            // more than 1 unit away from the pod's spot where the new character appears.
            Assert.Equal(0, Second.CurrentAction.ActionTargetIndex);
            Assert.NotEqual(0, First.CurrentAction.ActionTargetIndex);
            Assert.True(Vector3.Distance(First.transform.position, GameScene.Pods.SecondSurvivalPOD.NewCharEmplacement.position) > 1);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TalkingWithATeammateRaisesBothTheirMentalHealth()
        {
            using Session s = TwoAwake();
            // Both near full: the talk fills them (ACTION_CHARACTER_TALK_POWER 10 a minute) and ends.
            s.Run("call CharacterManager.SetJauge Jack MENTAL_HEALTH 97\ncall CharacterManager.SetJauge Ryan MENTAL_HEALTH 97");
            // The second button starts the talk; 150 frames in, Jack is on action target 8 and
            // Ryan on 9, and both gauges have risen above 97.
            string output = s.RunLogged(OnRyan("ActionButton(Clone)#2") + "\nframes 150");
            Assert.Equal(8, First.CurrentAction.ActionTargetIndex);
            Assert.Equal(9, Second.CurrentAction.ActionTargetIndex);
            Assert.True(First.JaugeValue(JAUGE.MENTAL_HEALTH) > 97);
            Assert.True(Second.JaugeValue(JAUGE.MENTAL_HEALTH) > 97);

            // The talk ends: Jack idles again, and both take a new order.
            output += s.RunLogged("key numpad3\nframes 200");
            Assert.True(First.IsJaugeFull(JAUGE.MENTAL_HEALTH) && Second.IsJaugeFull(JAUGE.MENTAL_HEALTH));
            Assert.Equal(-1, First.CurrentAction.ActionTargetIndex);
            Vector3 jackAt = First.transform.position, ryanAt = Second.transform.position;
            // Each right click orders the character selected at that moment: the first goes to
            // Jack, then Selectchar2 switches to Ryan before the second; both must move more than
            // 1 unit.
            output += s.RunLogged("point 26 0 20\nkey Rightclick\nkey Selectchar2\npoint 20 0 20\nkey Rightclick\nframes 30");
            Assert.True(Vector3.Distance(jackAt, First.transform.position) > 1f);
            Assert.True(Vector3.Distance(ryanAt, Second.transform.position) > 1f);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void SharingOxygenEvensTheTwoTanks()
        {
            using Session s = TwoAwake();
            // With Ryan's tank at 20, the first button shares oxygen. After 240 frames the two
            // tanks must be within 1 of each other and Ryan's between 30 and 60; tanks of 80 and
            // 20, for example, would even out at about 50.
            string output = s.RunLogged("call CharacterManager.SetOxygen Ryan 20\n" + OnRyan("ActionButton(Clone)") + "\nframes 240");
            Assert.InRange(Second.EvaOxygen.Value, 30f, 60f);
            Assert.InRange(First.EvaOxygen.Value - Second.EvaOxygen.Value, -1f, 1f);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AnExchangeWithATeammateMovesAnItemToHim()
        {
            using Session s = TwoAwake();
            const string Panel = "/Canvas/Pannels/ExchangeCharacter(Clone)/";
            // The third button opens the exchange panel, with Jack's items on the Giver side and
            // Ryan's on the Receiver side.
            string output = s.RunLogged("call CharacterManager.AddEquipment Jack MEDIKIT 2\n" + OnRyan("ActionButton(Clone)#3") + "\nframes 30");
            Assert.Equal("Medical kit", GameObject.Find(Panel + "Giver/IVA/Consumable1/Name").GetComponent<TMP_Text>().text);
            // Dragging the cell moves the whole stack of two medikits to Ryan's matching cell.
            output += s.RunLogged("drag " + Panel + "Giver/IVA/Consumable1/Item " + Panel + "Receiver/IVA/Consumable1/Item\nframes 5");
            Assert.False(First.Inventory.HaveItem(ITEM.MEDIKIT));
            Assert.Equal(2, Second.Inventory.NumberItem(ITEM.MEDIKIT));
            Assert.Equal("Medical kit", GameObject.Find(Panel + "Receiver/IVA/Consumable1/Name").GetComponent<TMP_Text>().text);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AnExhaustedTeammateIsWokenUp()
        {
            using Session s = TwoAwake();
            // With tiredness at 5 and EXHAUSTED on Ryan, the first button on him is the wake-up;
            // 360 frames later Jack has shouted and the buff is gone.
            string output = s.RunLogged("call CharacterManager.SetJauge Ryan TIREDNESS 5\ncall CharacterManager.AddBuff Ryan EXHAUSTED\nframes 30\n" + OnRyan("ActionButton(Clone)") + "\nframes 360");
            Assert.Equal("Wake up!", GameObject.Find(Portrait + "/Talk/Text").GetComponent<TMP_Text>().text);
            Assert.DoesNotContain(Second.CharBuff, b => b.Name == BUFFNAME.EXHAUSTED);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ASuffocatingSurvivorFallsWhoeverIsSelectedAndHisDeathKeepsTheSelectionThroughALoad()
        {
            using Session s = TwoAwake();
            ControllerChar jack = First;
            // Ryan is selected while Jack's tank is emptied; only Jack goes to action target 4,
            // which shows that suffocation acts on the character whose tank is empty, whoever is
            // selected.
            string output = s.RunLogged("key Selectchar2\ncall CharacterManager.SetOxygen Jack 0\nkey numpad3\nframes 60");
            Assert.Equal(4, jack.CurrentAction.ActionTargetIndex);
            Assert.NotEqual(4, Second.CurrentAction.ActionTargetIndex);
            // Jack, first in the list, dies while Ryan is selected: the selection stays on Ryan.
            output += s.RunLogged("frames 560");
            Assert.False(jack.CharacterIsAlive.Value);
            Assert.Same(Second, CharacterManager.Access.GetSelectedCharacter());
            // Ryan's mental health before the load; a second penalty for Jack's death after the
            // load would take it at least 10 lower.
            float spirits = Second.JaugeValue(JAUGE.MENTAL_HEALTH);
            output += s.RunLogged(ConstructionTests.SaveAndLoad);
            Assert.False(First.CharacterIsAlive.Value);
            Assert.Same(Second, CharacterManager.Access.GetSelectedCharacter());
            // The dead survivor's buffs stay still after the load: his death's penalty is not taken twice.
            Assert.True(Second.JaugeValue(JAUGE.MENTAL_HEALTH) > spirits - 10);
            // The first living survivor's key announces him, not the dead one before him in the list.
            ControllerChar announced = null;
            // Subscribed only after the load, so only the Selectchar1 press below can set
            // announced.
            CharacterManager.Access.OnNewCharacterSelection += (c, same) => announced = c;
            output += s.RunLogged("key Selectchar1\nframes 2");
            Assert.Same(Second, announced);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ABurnedCharacterStabilizesHimselfWithHisMedikit()
        {
            using Session s = Playing();
            Vector3 at = First.transform.position;
            // Mental health 90 keeps him from refusing; the burn is added, then a right click at
            // his own position opens his own menu.
            string output = s.RunLogged("call CharacterManager.AddEquipment Jack MEDIKIT 1\ncall CharacterManager.SetJauge Jack MENTAL_HEALTH 90\ncall CharacterManager.AddBuff Jack BIG_BURN\nframes 5\nkey Selectchar1\nframes 10\npoint " + at.x + " 0.3 " + at.z + "\nkey Rightclick\nframes 10");
            // The seventh button uses the medikit on himself, which turns BIG_BURN into
            // BIG_BURN_STABILIZED.
            output += s.RunLogged("click /Canvas/ActionMenu(Clone)/ActionButton(Clone)#7\nframes 200");
            Assert.Contains(First.CharBuff, b => b.Name == BUFFNAME.BIG_BURN_STABILIZED);
            Assert.DoesNotContain(First.CharBuff, b => b.Name == BUFFNAME.BIG_BURN);
            Assert.False(First.Inventory.HaveItem(ITEM.MEDIKIT));
            // A stabilized lightning strike, whose strike is gone, loads back too.
            output += s.RunLogged("call CharacterManager.AddBuff Jack LIGHTNING_STRIKE\ncall CharacterManager.AddBuff Jack LIGHTNING_STRIKE_STABILIZED\nframes 2\nkey Escape\nframes 10\n" + ConstructionTests.SaveAndLoad);
            Assert.Contains(First.CharBuff, b => b.Name == BUFFNAME.LIGHTNING_STRIKE_STABILIZED);
            Assert.Contains(First.CharBuff, b => b.Name == BUFFNAME.BIG_BURN_STABILIZED);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ABurnedTeammateIsStabilizedWithAMedikit()
        {
            using Session s = TwoAwake();
            // The fourth button on Ryan uses Jack's medikit on him; afterwards Jack is sent away
            // with a right click at (26, 20) before the checks run.
            string output = s.RunLogged("call CharacterManager.AddEquipment Jack MEDIKIT 1\ncall CharacterManager.AddBuff Ryan BIG_BURN\nframes 5\n" + OnRyan("ActionButton(Clone)#4") + "\nframes 150\npoint 26 0 20\nkey Rightclick\nframes 5");
            Assert.Contains(Second.CharBuff, b => b.Name == BUFFNAME.BIG_BURN_STABILIZED);
            Assert.False(First.Inventory.HaveItem(ITEM.MEDIKIT));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void OrdersQueuedWithTheModifierShowOnTheOverlayWhereAClickCancelsOrReopensAStep()
        {
            using Session s = Playing();
            // A plain right click gives the first walk, and each right click made with
            // ActiveProgrammableAction queues one more, at (22, 24) and then (16, 24); the result
            // is three states, each with its path point on the overlay.
            string output = s.RunLogged("key Selectchar1\nframes 30\npoint 26 0 20\nkey Rightclick\npoint 22 0 24\nkey ActiveProgrammableAction\nkey ActiveProgrammableAction Rightclick\npoint 16 0 24\nkey ActiveProgrammableAction\nkey ActiveProgrammableAction Rightclick\nkey ActiveProgrammableAction");
            Assert.Equal(3, First.States.Count);
            Assert.Equal(3, Object.FindObjectsOfType<PathFindingPointControll>().Length);
            // A left click with the modifier on the point at (22, 24) cancels that step, which
            // leaves two states, the last of them still going to (16, 24).
            output += s.RunLogged("point 22 0.3 24\nkey ActiveProgrammableAction\nkey ActiveProgrammableAction Leftclick\nkey ActiveProgrammableAction");
            Assert.True(Vector3.Distance(new Vector3(16, 0, 24), First.States.Last().Actions[0].Destination) < 0.1f);
            Assert.Equal(2, First.States.Count);
            // The cancelled walk's point goes with it.
            Assert.DoesNotContain(First.MoveToDestination, d => Vector3.Distance(new Vector3(22, 0, 24), d) < 0.1f);
            // A right click with the modifier on the remaining point reopens that step's action
            // menu, whose entries include sleeping on the floor.
            output += s.RunLogged("point 16 0.3 24\nkey ActiveProgrammableAction\nkey ActiveProgrammableAction Rightclick");
            string menu = s.Run("show /Canvas/ActionMenu(Clone)");
            Assert.Contains("Label: Sleep on the floor", menu);
            output += s.RunLogged("frames 2");
            // Two frames later no path points are left on the overlay.
            Assert.Empty(Object.FindObjectsOfType<PathFindingPointControll>());
            // Madness forces the walks out: the queued one's point goes too.
            output += s.RunLogged("call CharacterManager.SetJauge Jack MENTAL_HEALTH 0\nframes 90");
            Assert.Contains(First.CharBuff, b => b.Name == BUFFNAME.MADNESS);
            Assert.DoesNotContain(First.MoveToDestination, d => Vector3.Distance(new Vector3(16, 0, 24), d) < 0.1f);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AMaddenedTeammateIsAppeased()
        {
            using Session s = TwoAwake();
            // At mental health 0, 90 frames are enough for Ryan to go mad.
            string output = s.RunLogged("call CharacterManager.SetJauge Ryan MENTAL_HEALTH 0\nframes 90");
            // A "show" is put in front of OnRyan's click, so the menu is captured as it opened,
            // before its first button, the appeasement, is pressed.
            string menu = s.Run(OnRyan("ActionButton(Clone)").Replace("\nclick", "\nshow /Canvas/ActionMenu(Clone)\nclick"));
            output += s.RunLogged("frames 150");
            Assert.Contains("Label: Appease", menu);
            // 150 frames later the madness is gone and Ryan's mental health is above 1.
            Assert.DoesNotContain(Second.CharBuff, b => b.Name == BUFFNAME.MADNESS);
            Assert.True(Second.JaugeValue(JAUGE.MENTAL_HEALTH) > 1f);
            Assert.DoesNotContain("[error]", output);
        }
    }
}
