/*
 * Checks the station's machines in play, from production and storage to actions, crafting,
 * tooltips and upgrades. Playing and Powered build a game past its start sequence, and Powered
 * also calls the generator's SetPower, since most machines here need power. Each test sends
 * Session command scripts (keys, clicks, hovers, drags, "call" of game methods, frame counts) and
 * then asserts on component values. Values are read before the script and compared after it. Every
 * test ends by checking that the accumulated output holds no "[error]" line.
 */
using System.Linq;
using MimeRia.Character;
using MimeRia.Room;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests share no state: each builds its own Session, and the using declaration disposes of it
    /// when the test ends.
    /// </summary>
    public class MachineTests
    {
        /// <summary>A new game without the tutorial (difficulty 2), once its start sequence has played (the clock runs).</summary>
        public static Session Playing(out string output)
        {
            // Difficulty 2, unlike the default 1 of GameStart.NewGame.
            Session s = GameStart.NewGame(2);
            // The output starts with what the game printed while loading the scene, so errors
            // raised at load also fail the "[error]" checks.
            output = GameStart.StartLog + s.RunLogged("frames 450");
            return s;
        }

        /// <summary>A playing game whose reactor has been restarted (the reactor's inspector button SetPower): machines work only with power.</summary>
        public static Session Powered(out string output)
        {
            Session s = Playing(out output);
            // Power is switched on without running any frames, so callers must advance frames
            // before machines react.
            output += s.RunLogged("call ControllerGenerator.SetPower true");
            return s;
        }

        [Fact]
        public void AProducerFillsItsStockEachSecond()
        {
            using Session s = Playing(out string output);
            // Drill is a const declared further down the class, which C# allows.
            ControllerProductor drill = GameObject.Find(Drill).GetComponent<ControllerProductor>();
            float before = drill.RessourceAmount.Value;

            // 300 frames give the 10 s of game time on which the range below rests.
            output += s.RunLogged("frames 300");

            // INT_CARBON_DRILL_POWER is 2 a minute: 10 s of game time add about a third.
            Assert.InRange(drill.RessourceAmount.Value - before, 0.3f, 0.37f);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void AStorageMachineAddsItsCapacity()
        {
            using Session s = GameStart.NewGame();
            // Five frames are enough for the station's storage to be summed.
            string output = s.RunLogged("frames 5");
            // RESSOURCE_CARBON_INITIAL_STOCK 60 and INT_CARBON_DUMBSTER_STORAGE 40.
            Assert.Equal(100, RessourceManager.Access.RessourceByType(RESSOURCES.CARBON).Stockage.Value);
            // The extra 40 kg must come from an installed carbon dumpster, so its presence among
            // the installed engines is checked too.
            Assert.Contains(StationManager.Access.AllInstalledEngine, e => e.Kind == INTERACTABLE.CARBON_DUMBSTER);
            Assert.DoesNotContain("[error]", output);
        }
    

        /// <summary>
        /// The unindexed path selects the first ActionButton(Clone). The "#n" suffix, as in "#2",
        /// picks another one of the same name.
        /// </summary>
        private const string Menu = "/Canvas/ActionMenu(Clone)/ActionButton(Clone)";
        private const string Drill = "/World/Station/HUB/SlotDrill/CarbonDrill(Clone)";
        private const string Farm = "/World/Station/HUB/SlotFarm/SpatioCulture(Clone)";

        /// <summary>Selects the character of that key (Selectchar1..3).</summary>
        private static ControllerChar Select(Session s, string key, ref string output)
        {
            // Shared by most tests below: a key selects a crewman, and two frames let the
            // selection register.
            output += s.RunLogged("key " + key + "\nframes 2");
            return CharacterManager.Access.GetSelectedCharacter();
        }

        /// <summary>
        /// The drill has produced during the start frames, and the station's carbon is still 0, so
        /// any carbon after the harvest came from the drill.
        /// </summary>
        [Fact]
        public void HarvestMovesTheProducersStockIntoTheStation()
        {
            using Session s = Powered(out string output);
            ControllerProductor drill = GameObject.Find(Drill).GetComponent<ControllerProductor>();
            float stock = drill.RessourceAmount.Value;
            Assert.True(stock > 0.2f);
            Assert.Equal(0, RessourceManager.Access.RessourceValue(RESSOURCES.CARBON));

            // numpad3 switches to x3 speed so that the walk and the harvest fit in 200 frames.
            output += s.RunLogged("key Selectchar1\ncall UiManager.OpenActionMenu /World/Station/HUB/SlotDrill/CarbonDrill(Clone)\nframes 10\nclick " + Menu + "\nkey numpad3\nframes 200");

            // What the drill held (and produced meanwhile) is now in the station's carbon.
            Assert.True(RessourceManager.Access.RessourceValue(RESSOURCES.CARBON) >= stock);
            // The drill keeps producing while the harvest runs, which is why the station check is
            // "at least" and this one only "less than".
            Assert.True(drill.RessourceAmount.Value < stock);

            // The space culture's harvest (RECOLT_FRUIT_FARM) moves its stock into the fruit.
            ControllerProductor farm = GameObject.Find(Farm).GetComponent<ControllerProductor>();
            float fruit = RessourceManager.Access.RessourceValue(RESSOURCES.FRUIT);
            stock = farm.RessourceAmount.Value;
            // No speed key is pressed here: the x3 set above still applies.
            output += s.RunLogged("call UiManager.OpenActionMenu " + Farm + "\nframes 10\nclick " + Menu + "\nframes 200");
            // The farm's stock is moved on top of the fruit already held, so the fruit must grow
            // by at least that stock.
            Assert.True(RessourceManager.Access.RessourceValue(RESSOURCES.FRUIT) >= fruit + stock);
            Assert.True(farm.RessourceAmount.Value < stock);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void ARecipePaysItsInputsAndYieldsItsOutputsEachCycleAndALockedRecipeWaitsForItsUpgrade()
        {
            using Session s = Powered(out string output);
            RessourceManager ressources = RessourceManager.Access;
            // Ten carbon are added so that the 4 kg recipe can be paid.
            output += s.RunLogged("call RessourceManager.AddRessource CARBON 10\nkey Selectchar1\ncall UiManager.OpenActionMenu /World/Station/HUB/SlotFurnace/ReflowFurnace(Clone)\nframes 10");
            // "Make electronic parts" (recipe 2) waits for the INJECTOR upgrade: its click does nothing.
            output += s.RunLogged("click " + Menu + "#1\nframes 2\nhover " + Menu + "#2\nframes 2");
            // The action menu is still open after the click on #1, which shows that click was
            // refused.
            Assert.NotNull(GameObject.Find("ActionMenu(Clone)"));
            // The recipe tooltip: 4 kg of carbon give 1 kg of carbon fiber in 30 s, made 150 s by Jack's CRAFTING 0.
            string bubble = string.Join(" ", Singleton<InfoBulleV2>.Access.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text));
            Assert.Contains("4kg", bubble);
            Assert.Contains("150 s", bubble);
            // Both values are read after the refused click and before the real one, so only the
            // cycle below can change them.
            float carbon = ressources.RessourceValue(RESSOURCES.CARBON), fiber = ressources.RessourceValue(RESSOURCES.CARBON_FIBER);

            // The walk, then one cycle at x3.
            output += s.RunLogged("click " + Menu + "#2\nkey numpad3\nframes 1650");

            // Exact equality: in 1650 frames at x3, exactly one cycle was paid and yielded.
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

            // 400 frames at x3 give the stretch of talk that the comment below reckons.
            output += s.RunLogged("call UiManager.OpenActionMenu /World/Station/HUB/SlotCabin/CabinCommunication(Clone)\nframes 10\nclick " + Menu + "\nkey numpad3\nframes 400");

            // ACTION_CABIN_COMMUNICATION_BOOST_POWER 20 over its 60 s; at x3, some 30 s of talk.
            Assert.True(character.GetJaugeValue(JAUGE.MENTAL_HEALTH).Value > before + 5);
            // BOOST_PERIOD 600 s: the call is greyed out, a click on it does nothing.
            output += s.RunLogged("call UiManager.OpenActionMenu /World/Station/HUB/SlotCabin/CabinCommunication(Clone)\nframes 10\nclick " + Menu + "\nframes 10");
            // The menu would close on an accepted order; here it stays open because the call is
            // still on cooldown.
            Assert.NotNull(GameObject.Find("ActionMenu(Clone)"));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheSportMachineRaisesMentalHealthAndTiresTheRunner()
        {
            using Session s = Powered(out string output);
            ControllerChar character = Select(s, "Selectchar1", ref output);
            float mental = character.GetJaugeValue(JAUGE.MENTAL_HEALTH).Value;

            output += s.RunLogged("call UiManager.OpenActionMenu /World/Station/HUB/SlotSport/SportEngine(Clone)\nframes 10\nclick " + Menu + "\nkey numpad3\nframes 400");

            // ACTION_SPORT_ENGINE_SPORT_POWER 6 a minute; SPORT_EFFECT 2 more tiredness drain while running.
            Assert.Equal("SportEngine(Clone)", character.CurrentAction.ActionTarget.name);
            Assert.True(character.GetJaugeValue(JAUGE.MENTAL_HEALTH).Value > mental + 1);
            // The sport action adds a tiredness drain bonus under the key "action sport malus",
            // with a value of 2 while running.
            Assert.Equal(2, character.GetJauge(JAUGE.TIREDNESS).AutoDecreaseBonus["action sport malus"]);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void LyingOnTheMedicalBedRestoresTiredness()
        {
            using Session s = Powered(out string output);
            ControllerChar character = Select(s, "Selectchar1", ref output);
            character.AddJaugeValue(JAUGE.TIREDNESS, -60);
            float tiredness = character.GetJaugeValue(JAUGE.TIREDNESS).Value;

            // Mental health is set to 90 first; CycleAndStorage below notes that low morale stops
            // a task at random. Only 2 frames run, so the crewman is still walking.
            output += s.RunLogged("call CharacterManager.SetJauge Jack MENTAL_HEALTH 90\ncall UiManager.OpenActionMenu /World/Station/HUB/SlotMedical/MedicalBed(Clone)\nframes 10\nclick " + Menu + "\nframes 2");
            // On his way the bed is still free: an order elsewhere would leave it free.
            MedicalBed bed = GameObject.Find("/World/Station/HUB/SlotMedical/MedicalBed(Clone)").GetComponent<MedicalBed>();
            // The bed records no pioneer while he is on his way. It becomes his only once he lies
            // down.
            Assert.Null(bed.CurrentPioneer);
            output += s.RunLogged("key numpad3\nframes 500");

            // ACTION_MEDICAL_BED_BOOST_LENGTH 120: the bed gives 100 points in 120 s.
            Assert.Same(character, bed.CurrentPioneer);
            Assert.True(character.CharHasBuff(BUFFNAME.RECOVERY));
            // The gain of more than 10 points allows for the gauge's own drain during the frames.
            Assert.True(character.GetJaugeValue(JAUGE.TIREDNESS).Value > tiredness + 10);
            Assert.DoesNotContain("[error]", output);
        }
    
        [Fact]
        public void TheElectrolyserFillsTheHubWithOxygenOnlyWhileTheReactorRuns()
        {
            using Session s = Playing(out string output);
            RoomController hub = GameObject.Find("/World/Station/HUB").GetComponent<RoomController>();
            // Without power the hub holds no oxygen at all, so the 12 below comes only from the
            // electrolyser.
            Assert.Equal(0, hub.Oxygen.Value);

            output += s.RunLogged("call ControllerGenerator.SetPower true\nframes 150");

            // INT_ELECTROLYSER_POWER 2 a second, shared by the rooms below 100: six ticks in 5 s (the first at once).
            Assert.Equal(12, hub.Oxygen.Value);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheRefectoryFillsHungerFromAChairAndPaysItsRation()
        {
            using Session s = Powered(out string output);
            ControllerChar character = Select(s, "Selectchar1", ref output);
            // Up the lift into the hub while the electrolyser fills it, then out of the suit (as the EVA
            // module's swap leaves it): one eats without it.
            output += s.RunLogged("call UiManager.OpenActionMenu /World/Station/HUB/Elevator\nframes 10\nclick " + Menu + "\nkey numpad3\nframes 400");
            // Set directly, as the EVA module's swap would leave it.
            character.HasEvaSuite.Value = false;
            // Hunger is lowered by 50, leaving room for the meal's gain to show.
            character.AddJaugeValue(JAUGE.HUNGER, -50);
            // Five rations are added so that the meal can be paid.
            output += s.RunLogged("call RessourceManager.AddRessource RATION 5");
            float hunger = character.GetJaugeValue(JAUGE.HUNGER).Value, rations = RessourceManager.Access.RessourceValue(RESSOURCES.RATION);

            output += s.RunLogged("call UiManager.OpenActionMenu /World/Station/HUB/SlotRefectory/Refectory(Clone)\nframes 10\nclick " + Menu + "\nframes 60");
            RefectoryChair chair = GameObject.Find("/World/Station/HUB/SlotRefectory/Refectory(Clone)/Chair1").GetComponent<RefectoryChair>();
            // The chair is reserved on the walk to it, before the meal starts.
            Assert.True(chair.Reserved);
            output += s.RunLogged("frames 250");
            // ACTION_REFECTORY_BOOST_POWER 100 over its 30 s: some 3 points a second, one ration a meal.
            Assert.True(character.GetJaugeValue(JAUGE.HUNGER).Value > hunger + 30);
            // Between 0.3 and 1 ration is taken by the end of the 250 frames, so a meal is paid
            // out partly rather than as one whole ration at once.
            Assert.InRange(RessourceManager.Access.RessourceValue(RESSOURCES.RATION), rations - 1, rations - 0.3f);

            // With every seat taken, an order to eat queues nothing.
            output += s.RunLogged("call UiManager.OpenActionMenu /World/Station/HUB/SlotRefectory/Refectory(Clone)\nframes 10");
            // Every chair is reserved by hand after the menu opens and before its button is
            // clicked.
            foreach (RefectoryChair seat in Object.FindObjectsOfType<RefectoryChair>()) seat.Reserved = true;
            output += s.RunLogged("click " + Menu + "\nframes 30");
            // The refused order added no empty state to the crewman's queue.
            Assert.All(character.States, st => Assert.NotEmpty(st.Actions));
            Assert.DoesNotContain("[error]", output);
        }
    
        [Fact]
        public void TheExchangerOpensTheExchangePanelWhereADragStoresAnItemInTheStation()
        {
            using Session s = Powered(out string output);
            ControllerChar character = Select(s, "Selectchar1", ref output);
            // The count is read before the drag, then compared with what the station receives.
            int medikits = character.Inventory.NumberItem(ITEM.MEDIKIT);

            output += s.RunLogged("call UiManager.OpenActionMenu /World/Station/HUB/SlotExchanger/ItemExchanger(Clone)\nframes 10\nclick " + Menu + "\nkey numpad3\nframes 300");
            const string Panel = "/Canvas/Pannels/Exchange(Clone)";
            Assert.NotNull(GameObject.Find(Panel));
            // The drag goes from the first consumable slot of the crewman's equipment to an item
            // cell of the station grid.
            output += s.RunLogged("drag " + Panel + "/Equipment/IVA/Consumable1/Item " + Panel + "/Storage/Grid/Content/Item(Clone)\nframes 5");

            // The character's medical kits are now in the station's storage.
            Assert.Equal(0, character.Inventory.NumberItem(ITEM.MEDIKIT));
            // The count the crewman held, with none left on him, is now in the station, which
            // means the drag moved the whole stack.
            Assert.Equal(medikits, StationManager.Access.Inventory.NumberItem(ITEM.MEDIKIT));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheCraftTablePaysABatchWhichItsCancelRefundsAndTheWorkResumesAfterAnotherOrder()
        {
            using Session s = Powered(out string output);
            ControllerChar character = Select(s, "Selectchar1", ref output);
            const string Table = "/World/Station/HUB/SlotCraftTable/CraftTable(Clone)", Panel = "/Canvas/Pannels/Armory(Clone)";
            CraftTableController table = GameObject.Find(Table).GetComponent<CraftTableController>();
            // AddHundrerRessources is called first so that a batch of two can be paid.
            output += s.RunLogged("call RessourceManager.AddHundrerRessources\ncall UiManager.OpenActionMenu " + Table + "\nframes 10\nclick " + Menu + "\nframes 10");
            // The first craftable item; its page, a batch of two, started.
            output += s.RunLogged("click " + Panel + "/Craftable/ScrollView/Content/Item(Clone)\nframes 2\nclick " + Panel + "/Description/Add\nframes 2");
            // The panel's described item is read through Player.Make.Get on its "Item" member,
            // with ITEM.NONE if it is not an Item. A new Item of that kind gives access to its
            // craft costs and length.
            Item item = new Item(Player.Make.Get(GameObject.Find(Panel + "/Description").GetComponent<ArmoryItemDescription>(), "Item") is Item i ? i.EnumName : ITEM.NONE, 1);
            RessourceManager ressources = RessourceManager.Access;
            // One value per recipe resource, in recipe order, so that each index lines up with
            // item.Craftable.Resources.
            float[] before = item.Craftable.Resources.Select(r => ressources.RessourceValue(r.Resource)).ToArray();
            output += s.RunLogged("click " + Panel + "/Description/Start\nkey numpad3\nframes 200");

            Assert.Null(GameObject.Find(Panel));
            Assert.True(table.IsCrafting.Value);
            Assert.Equal(2, table.NbItemToCraft.Value);
            // The batch is paid in full at the start: for example, a cost of 3 with 10 in stock
            // leaves 10 - 2 × 3 = 4.
            Assert.Equal(item.Craftable.Resources.Select((r, n) => before[n] - 2 * r.Cost), item.Craftable.Resources.Select(r => ressources.RessourceValue(r.Resource)));
            // The remaining time has dropped below the craft length, so the work has begun.
            Assert.True(table.ItemLengthTime.Value < item.Craftable.CraftLength);

            // Called away, the work waits; the table's menu then offers to resume it or to cancel it.
            output += s.RunLogged("point 0 0 -1\nkey Rightclick\nframes 2");
            float left = table.ItemLengthTime.Value;
            output += s.RunLogged("frames 60");
            // Sixty frames without a worker leave the remaining time exactly as it was.
            Assert.Equal(left, table.ItemLengthTime.Value);
            // The first menu button resumes the work, and 150 frames later the remaining time has
            // dropped again.
            output += s.RunLogged("call UiManager.OpenActionMenu " + Table + "\nframes 10\nclick " + Menu + "\nframes 150");
            Assert.True(table.ItemLengthTime.Value < left);
            // The second menu button cancels the batch.
            output += s.RunLogged("call UiManager.OpenActionMenu " + Table + "\nframes 10\nclick " + Menu + "#2\nframes 5");

            Assert.False(table.IsCrafting.Value);
            // The cancel refunds the whole batch: every resource is back at its value from before
            // the start.
            Assert.Equal(before, item.Craftable.Resources.Select(r => ressources.RessourceValue(r.Resource)));

            // With the station full, a medical kit double-clicked in the armory stays with the character.
            character.Inventory.AddItem(ITEM.MEDIKIT, 1);
            int kits = character.Inventory.NumberItem(ITEM.MEDIKIT);
            // As many headlamps as the storage has slots, added to fill the station's storage.
            StationManager.Access.Inventory.AddItem(ITEM.HEADLAMP, StationManager.Access.Inventory.Slots.Count);
            output += s.RunLogged("call UiManager.OpenActionMenu " + Table + "\nframes 10\nclick " + Menu + "\nframes 10");
            // The inventory UI element that shows this crewman's medical kit, among every
            // InventoryItem in the scene.
            InventoryItem kit = Object.FindObjectsOfType<InventoryItem>().First(it => it.Inventory == character.Inventory && it.CurrentSlot.CurrentItem.EnumName == ITEM.MEDIKIT);
            // The double-click is sent by calling the handler directly with clickCount 2, not
            // through the session's click command.
            kit.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { clickCount = 2 });
            // With the station full, the double-click moved nothing, so the crewman's count is
            // unchanged.
            Assert.Equal(kits, character.Inventory.NumberItem(ITEM.MEDIKIT));
            Assert.DoesNotContain("[error]", output);
        }
    
        [Fact]
        public void HoveringAMachineShowsItsTooltipWithItsFigures()
        {
            using Session s = Playing(out string output);
            // Joins every text in the tooltip, so one Contains check can find a figure wherever it
            // is shown.
            string Bubble() => string.Join(" ", Singleton<InfoBulleV2>.Access.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text));

            output += s.RunLogged("hover " + Drill + "\nframes 40");
            // INT_CARBON_DRILL_POWER 2 a minute into its stock of INT_CARBON_DRILL_STORAGE 20.
            Assert.Contains("+2kg/min", Bubble());
            // Only the capacity part is matched, since the held amount changes as the drill
            // produces.
            Assert.Contains("kg/20.00kg", Bubble());
            // The drill's head hands its hover on to the drill's tooltip.
            output += s.RunLogged("unhover " + Drill + "\nframes 2\nhover " + Drill + "/Head\nframes 40");
            Assert.Contains("+2kg/min", Bubble());
            output += s.RunLogged("unhover " + Drill + "/Head\nhover /World/Station/HUB/SlotDumpster/CarbonDumpster(Clone)\nframes 40");
            // INT_CARBON_DUMBSTER_STORAGE 40 on top of the station's 60.
            Assert.Contains("+40.00kg", Bubble());
            // The station's total is 60 + 40 = 100.
            Assert.Contains("100.00kg", Bubble());
            Assert.DoesNotContain("[error]", output);
        }
    
        [Fact]
        public void AnExtraBlockBoughtForTheSpaceCultureIsBuiltAtTheTerminalAndShowsOnTheModule()
        {
            using Session s = Powered(out string output);
            const string Panel = "/Canvas/Pannels/EngineConstruction(Clone)";
            SpatioCulture farm = GameObject.Find("/World/Station/HUB/SlotFarm/SpatioCulture(Clone)").GetComponent<SpatioCulture>();
            // The second mid block is hidden before the upgrade is built.
            Assert.False(farm.MidBlock[1].gameObject.activeSelf);
            output += s.RunLogged("key Selectchar1\ncall CharacterManager.SetJauge Jack MENTAL_HEALTH 90\ncall RessourceManager.AddHundrerRessources\ncall PannelManager.OpenCreationEngineUI /World/Station/HUB/Terminal\nframes 10");
            // Entry #9 of the installed list is the space culture, and its first upgrade is the
            // extra block.
            output += s.RunLogged("click " + Panel + "/InstalledMachines/Content/InstalledMachine(Clone)#9/Select\nframes 2\nclick " + Panel + "/Upgrades/Content/Upgrade(Clone)/Select\nframes 2\nclick " + Panel + "/Upgrades/InstallButton\nframes 5");
            // The install click only queues the work; progress stays at 0 until the crewman works
            // on it.
            Assert.Equal(0, farm.Upgrades[0].Progression.Value);

            // UPG_FRUIT_FARM_INCREASE_BLOC_INSTALLATION_LENGTH 45 s, made 225 s by Jack's INFORMATIC 1:
            // the walk at x3, then the work at the clock's x10 (its inspector button).
            output += s.RunLogged("key numpad3\nframes 200\ncall ClockController.SetGameSpeed 10\nframes 700");

            Assert.True(farm.Upgrades[0].Installed);
            // The end block has moved along x to make room for the added block.
            Assert.Equal(1, farm.EndBlock.localPosition.x);
            Assert.True(farm.MidBlock[1].gameObject.activeSelf);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void CycleAndStorageUpgradesBuiltOnTheDrillRaiseItsProductionAndItsStock()
        {
            using Session s = Powered(out string output);
            const string Panel = "/Canvas/Pannels/EngineConstruction(Clone)";
            ControllerProductor drill = GameObject.Find(Drill).GetComponent<ControllerProductor>();
            output += s.RunLogged("key Selectchar1\ncall CharacterManager.SetJauge Jack MENTAL_HEALTH 90\ncall RessourceManager.AddHundrerRessources\ncall PannelManager.OpenCreationEngineUI /World/Station/HUB/Terminal\nframes 10");
            // Upgrade #2 in the list is drill.Upgrades[1], the cycle-speed upgrade.
            output += s.RunLogged("click " + Panel + "/InstalledMachines/Content/InstalledMachine(Clone)/Select\nframes 2\nclick " + Panel + "/Upgrades/Content/Upgrade(Clone)#2/Select\nframes 2\nclick " + Panel + "/Upgrades/InstallButton\nframes 5");
            Assert.Equal(0, drill.Upgrades[1].Progression.Value);

            // UPG_CARBON_DRILL_CYCLE_SPEED_INSTALLATION_LENGTH 45 s, longer by Jack's DRILLING: the walk at x3, the work at x10.
            output += s.RunLogged("key numpad3\nframes 200\ncall ClockController.SetGameSpeed 10\nframes 700");

            // INT_CARBON_DRILL_POWER 2 a minute, UPG_CARBON_DRILL_CYCLE_SPEED_BONUS 25%.
            Assert.True(drill.Upgrades[1].Installed);
            // 2 kg a minute with a 25% bonus gives 2 × 1.25 = 2.5, checked to three decimals.
            Assert.Equal(2.5f, drill.ProductionPerMinute(), 3);

            // Then its storage upgrade (INT_CARBON_DRILL_STORAGE 20, UPG_CARBON_DRILL_STOCKAGE_QUANTITY_BONUS 50%),
            // by a crewman in good spirits: low morale stops a task at random.
            MimeRia.Character.CharacterManager.Access.GetSelectedCharacter().AddJaugeMentalHealth(60, "TEST");
            // The unindexed Upgrade(Clone) is the first in the list, drill.Upgrades[0], the
            // storage upgrade.
            output += s.RunLogged("call PannelManager.OpenCreationEngineUI /World/Station/HUB/Terminal\nframes 10\nclick " + Panel + "/InstalledMachines/Content/InstalledMachine(Clone)/Select\nframes 2\nclick " + Panel + "/Upgrades/Content/Upgrade(Clone)/Select\nframes 2\nclick " + Panel + "/Upgrades/InstallButton\nframes 5");
            // No new speed call is made; the clock's x10 from the earlier call still applies.
            output += s.RunLogged("frames 900");
            Assert.True(drill.Upgrades[0].Installed);
            // A storage of 20 with a 50% bonus gives 20 × 1.5 = 30.
            Assert.Equal(30f, drill.Stock(), 3);
            Assert.DoesNotContain("[error]", output);
        }
    }
}
