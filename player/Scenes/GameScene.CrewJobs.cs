// The "Game" scene's crew jobs: the HUD portrait of each character (UI_CharManager's planchette with
// its gauges, buffs, action icon and speech bubble), what the character prefab carries for its orders,
// needs and actions (the animator's exit transitions, the gauges' thresholds, its equipment slots and
// head icons, the beacon it drops and the zipline it sets up), the world icons (UIWorldManager), and
// the crew-quarters panel (stats, bio, equipment).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MimeRia.Character;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class GameScene
    {
        /// <summary>The crew's HUD and panels; runs after BuildCrew and BuildHud.</summary>
        public static void BuildCrewJobs()
        {
            UI_CharManager charManager = Hud.GetComponentInChildren<UI_CharManager>(true);
            charManager.PlanchettePrefab = Planchette().gameObject;
            Pannels.SkillPannel = CrewQuarters().gameObject;
            Pannels.ExchangeCharacter = ExchangeCharacterPanel();
            PathOverlay(Managers.Find("DrawingPathManager").GetComponent<DrawingPathManager>());
            Global.RaycastManager.PrefabValidPath = Marker("ValidPath");
            Global.RaycastManager.PrefabInvalidPath = Marker("InvalidPath");
            ControllerChar character = CharPrefab.GetComponent<ControllerChar>();
            character.CharJauges = Jauges();
            // A new crew member is alive from the start: its HUD portrait checks it as it is made.
            character.CharacterIsAlive.InitialValue = true;
            character.CharacterIsAlive.Value = true;
            // The crew wake up outside, in their EVA suits with a full tank.
            character.HasEvaSuite.InitialValue = true;
            character.HasEvaSuite.Value = true;
            character.EvaOxygen.InitialValue = EquilibrageManager.Value<float>("JAUGE_OXYGEN_INITIAL_VALUE");
            character.EvaOxygen.Value = character.EvaOxygen.InitialValue;
            character.SelectionCircle = SelectionRing(character);
            character.Inventory = CharacterInventory();
            character.HeadUI = HeadIcons(character);
            character.ConfigChar = new ControllerChar.ConfigCharacter
            {
                Action_SleepOnFloor = new UnityEngine.Localization.LocalizedString("Action", "CHAR_SLEEP_ON_FLOOR"),
                Action_EatStanding = new UnityEngine.Localization.LocalizedString("Action", "CHAR_EAT_STANDING"),
                Action_AwakeTeamMate = new UnityEngine.Localization.LocalizedString("Action", "CHAR_AWAKE_TEAMMATE")
            };
            // The radio beacon a character drops outside (its own action), which another can pick up.
            BeaconController beacon = Make.Prefab(Interactable<BeaconController>("Beacon", null, Vector3.zero));
            beacon.actionTooltip = new UnityEngine.Localization.LocalizedString("Action", "BEACON_TOOLTIP");
            Managers.Find("BeaconManager").GetComponent<BeaconManager>().BeaconPrefab = beacon.gameObject;
            Managers.Find("TyrolienneManager").GetComponent<TyrolienneManager>().ZipLinePrefab = ZiplinePost();
            UIWorldManager worldIcons = Canvas.GetComponentInChildren<UIWorldManager>(true);
            worldIcons.PrefabAction = WorldIcon("ActionIcon");
            worldIcons.PrefabDangerScene = WorldIcon("DangerIcon");
            worldIcons.PrefabEventTerrain = WorldIcon("EventIcon");
            Global.ColorManager.CharColor = new List<Color> { Color.cyan, Color.yellow, Color.magenta, Color.green, new Color(1f, 0.5f, 0f) };
            foreach (DataManager.GameCharDataSave data in Singleton<DataManager>.Access.CharData)
            {
                foreach (GameObject model in new[] { data.CharSO.GraphicPrefab, data.CharSO.EvaPrefab })
                {
                    CharacterAnimations(model.GetComponent<Animator>());
                    ModelEquipment(model);
                }
            }
        }

        /// <summary>
        /// A zipline post (TyrolienneController), set up in pairs by a character outside (its own
        /// action): placed on the terrain, its head 3 high holds the cable's end and the collider
        /// ("Zipline") that the cable test of the other post looks for; its entrance is at its foot.
        /// </summary>
        private static GameObject ZiplinePost()
        {
            TyrolienneController post = Interactable<TyrolienneController>("ZiplinePost", null, Vector3.zero);
            post.Kind = INTERACTABLE.ZIPLINE;
            post.mask = LayerMask.GetMask("Terrain");
            Make.Object<MeshRenderer>("Model", post.transform);
            post.head.localPosition = new Vector3(0, 3, 0);
            post.cable.SetParent(post.head, false);
            GameObject top = Make.Object("Zipline", post.head);
            top.AddComponent<BoxCollider>();
            top.AddComponent<MimeRia.Engine.ViewInteractableTriggerCollider>();
            post._uiPosition = post.head;
            post._entrance = post.transform;
            return Make.Prefab(post).gameObject;
        }

        /// <summary>The marker left where the player ordered a move (its animator speeds up when a new one comes).</summary>
        private static GameObject Marker(string name)
        {
            TargetCircleController marker = Make.Object<TargetCircleController>(name);
            marker.gameObject.AddComponent<Animator>();
            return Make.Prefab(marker).gameObject;
        }

        /// <summary>
        /// The planned-path overlay's prefabs: the trail drawn along each character's queued moves
        /// and the marker of each planned step (a clickable runner pose on the step's spot).
        /// </summary>
        private static void PathOverlay(DrawingPathManager paths)
        {
            paths.PathPrefab = Make.Prefab(Make.Object<UnityEngine.VFX.VisualEffect>("Path")).gameObject;
            PathFindingPointControll point = Make.Object<PathFindingPointControll>("PointPassage");
            point.gameObject.AddComponent<BoxCollider>();
            point._refAnimator = point.gameObject.AddComponent<Animator>();
            point._meshRenderer = Make.Object<SkinnedMeshRenderer>("Body", point.transform);
            point.packDorsal = Make.Object<SkinnedMeshRenderer>("PackDorsal", point.transform);
            paths.PointPassagePrefab = Make.Prefab(point).gameObject;
        }

        /// <summary>The ring under the character, shown while it is the selected one.</summary>
        private static SelectionCIrcleController SelectionRing(ControllerChar character)
        {
            SelectionCIrcleController ring = Make.Object<SelectionCIrcleController>("SelectionCircle", character.transform);
            ring._refCharacter = character;
            ring.SelectionCircle = Make.Object("Circle", ring.transform);
            ring.SelectionCircle.AddComponent<MeshRenderer>();
            return ring;
        }

        /// <summary>
        /// The character's vital gauges as the prefab holds them: value, thresholds and buff rows,
        /// sized from the balancing table (which also gives their values), created as the serializer does.
        /// </summary>
        private static List<CharacterJauge.CharJauge> Jauges()
        {
            List<CharacterJauge.CharJauge> jauges = new List<CharacterJauge.CharJauge>();
            foreach (JAUGE type in Enum.GetValues(typeof(JAUGE)))
            {
                string key = "JAUGE_" + type;
                CharacterJauge.CharJauge jauge = (CharacterJauge.CharJauge)RuntimeHelpers.GetUninitializedObject(typeof(CharacterJauge.CharJauge));
                float initial = EquilibrageManager.Value<float>(key + "_INITIAL_VALUE");
                jauge.Name = type;
                jauge.Jauge = new CustomFloat(initial) { InitialValue = initial };
                jauge.AutoDecrease = type == JAUGE.HUNGER || type == JAUGE.TIREDNESS || type == JAUGE.MENTAL_HEALTH;
                jauge.AutoDecreaseBonus = new Dictionary<string, float>();
                jauge._capage = new Dictionary<string, float>();
                int paliers = EquilibrageManager.Values<float>(key + "_PALIER").Count;
                jauge.PalierJauge = Paliers(type, paliers);
                jauge.buffJauge = new List<CharacterJauge.CharJauge.BuffJauge>();
                for (int i = 1; EquilibrageManager.KeyExist(key + "_BUFF" + i); i++)
                {
                    jauge.buffJauge.Add(new CharacterJauge.CharJauge.BuffJauge(Paliers(type, paliers)));
                }
                jauges.Add(jauge);
            }
            return jauges;
        }

        /// <summary>A gauge's thresholds, from full to empty, with their state text and colour.</summary>
        private static List<CharacterJauge.CharJauge.JaugePalier> Paliers(JAUGE type, int count)
        {
            Color[] colors = { Color.green, Color.green, Color.yellow, new Color(1f, 0.5f, 0f), Color.red };
            List<CharacterJauge.CharJauge.JaugePalier> paliers = new List<CharacterJauge.CharJauge.JaugePalier>();
            for (int i = 0; i < count; i++)
            {
                paliers.Add(new CharacterJauge.CharJauge.JaugePalier(0, new UnityEngine.Localization.LocalizedString("MainUI", "JAUGE_PALIER_" + i), colors[Math.Min(i, colors.Length - 1)]));
            }
            return paliers;
        }

        /// <summary>
        /// What the character's animator controller holds that the actions wait on: the entry state,
        /// and the clips that go on to a loop or back to idle when they end.
        /// </summary>
        private static void CharacterAnimations(Animator animator)
        {
            animator.AddTransition("", "Idle");
            animator.AddTransition("wake_up_capsule", "Idle");
            animator.AddTransition("Eat start", "Eat idle");
            animator.AddTransition("sleep in floor start", "Laying sleeping");
            animator.AddTransition("anim_dispressed_start", "anim_dispressed_idle");
            animator.AddTransition("anim_dispressed_end", "Idle");
            animator.AddTransition("oxygenFall_exit", "Idle");
            animator.AddTransition("anim_piqure_bras", "Idle");
            animator.AddTransition("anim_vomite", "Idle");
            animator.AddTransition("anim_refuse_ordre", "Idle");
            animator.AddTransition("anim_discuter_proche_start", "anim_discuter_proche_idle");
            animator.AddTransition("anim_discuter_proche_exit", "Idle");
            animator.AddTransition("eat_refectory_start", "eat_refectory");
            animator.AddTransition("eat_refectory_end", "Idle");
            animator.AddTransition("medic_bed_enter", "medic_bed_idle");
            animator.AddTransition("medic_bed_exit", "Idle");
            animator.AddTransition("sleep_in_bed_start", "sleep_in_bed_idle");
            animator.AddTransition("sleep_in_bed_end", "Idle");
            animator.AddTransition("repair breach enter", "repair breach idle");
            animator.AddTransition("anim_forage_character_entry", "anim_forage_character_loop");
            animator.AddTransition("anim_forage_character_exit", "Idle");
        }

        /// <summary>A character's HUD portrait: name, selection, temperature, gauges, buffs and action icon.</summary>
        private static UI_IconeCharSelection Planchette()
        {
            UI_IconeCharSelection icon = Make.Ui<UI_IconeCharSelection>("Planchette", null);
            Make.Prefab(icon);
            Transform root = icon.transform;
            Image portrait = Make.Ui<Image>("Portrait", root);
            Make.Set(icon, "Portrait", portrait);
            icon.PortraitCharacter = Make.Ui<Image>("Character", portrait.transform);
            icon.PortraitBorder = Make.Ui<Image>("Border", portrait.transform);
            icon.PortraitCharacterColor = Color.red;
            icon.PortraitBorderColor = Color.red;
            icon.BorderSelection = Make.Ui<Image>("Selection", root);
            icon.NameBackgroundSelection = Make.Ui<Image>("NameBackground", root);
            icon.Name = Make.Text("Name", icon.NameBackgroundSelection.transform);
            icon.JaugeDegree = Make.Ui<Image>("Temperature", root);
            icon.DegreeText = Make.Text("Degree", icon.JaugeDegree.transform);
            icon.CriticalState = Make.Text("CriticalState", root);
            icon.CriticalState.color = new Color(1, 1, 1, 0);
            icon.PrefabHeadUI = ActionIcon(root);
            SpeechBubble(root);
            icon.LogBoxPrefab = LogBox();
            icon.animCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

            Transform jauges = Make.Ui("Jauges", root).transform;
            icon.UICharJauges = new List<UI_CharJauge>();
            foreach (JAUGE type in new[] { JAUGE.HUNGER, JAUGE.TIREDNESS, JAUGE.OXYGEN, JAUGE.MENTAL_HEALTH })
            {
                icon.UICharJauges.Add(Jauge(icon, type, jauges));
            }

            icon.BuffContent = Make.Ui("Buffs", root);
            UI_buff_manager buffs = icon.BuffContent.AddComponent<UI_buff_manager>();
            Make.Set(buffs, "Master", icon);
            Make.Set(buffs, "BuffPrefab", BuffIcon());
            buffs.layout = icon.BuffContent.AddComponent<GridLayoutGroup>();
            return icon;
        }

        /// <summary>One vital gauge of the portrait; its first child is the border that blinks in danger.</summary>
        private static UI_CharJauge Jauge(UI_IconeCharSelection icon, JAUGE type, Transform parent)
        {
            UI_CharJauge jauge = Make.Ui<UI_CharJauge>(type.ToString(), parent);
            Make.Ui<Image>("Border", jauge.transform);
            jauge.RefIconeSelection = icon;
            jauge.JaugeType = type;
            jauge.Background = Make.Ui<Image>("Background", jauge.transform);
            jauge.Jauge = Make.Ui<Image>("Fill", jauge.transform);
            jauge.JaugeTo = Make.Ui<Image>("Preview", jauge.transform);
            jauge.JaugeTo.fillAmount = 0;
            jauge.text = (TextMeshProUGUI)Make.Text("Value", jauge.transform);
            jauge.SymbolJauge = Make.Ui<Image>("Symbol", jauge.transform);
            jauge.IconInflation = Make.Ui<Image>("Trend", jauge.transform);
            jauge.InstanciatePointPalierPrefab = Make.Ui("Paliers", jauge.transform).transform;
            jauge.PalierPrefab = Make.Prefab(Make.Ui<Image>("Palier", null)).gameObject;
            jauge.Portrait = (Image)Make.Get(icon, "Portrait");
            jauge.PortraitCharacter = icon.PortraitCharacter;
            jauge.PortraitBorder = icon.PortraitBorder;
            jauge.PortraitCharacterColor = Color.red;
            Blanks(jauge);
            return jauge;
        }

        /// <summary>The portrait's icon of the current action with its progress.</summary>
        private static UI_IconeCharAction ActionIcon(Transform parent)
        {
            UI_IconeCharAction action = Make.Ui<UI_IconeCharAction>("Action", parent);
            action.Content = Make.Ui("Content", action.transform).transform;
            action.Jauge = Make.Ui<Image>("Progress", action.Content);
            action.symbol = Make.Ui<Image>("Symbol", action.Content);
            return action;
        }

        /// <summary>The note that rises from the portrait when a gauge changes: symbol first, text second.</summary>
        private static GameObject LogBox()
        {
            Image box = Make.Ui<Image>("LogBox", null);
            Make.Prefab(box);
            Make.Ui<Image>("Symbol", box.transform);
            Make.Text("Text", box.transform);
            Make.Ui<Image>("outline", box.transform);
            return box.gameObject;
        }

        /// <summary>The icon of one buff with its timer gauge.</summary>
        private static UI_buff_controller BuffIcon()
        {
            UI_buff_controller buff = Make.Ui<UI_buff_controller>("Buff", null);
            Make.Prefab(buff);
            Make.Set(buff, "Jauge", Make.Ui<Image>("Timer", buff.transform));
            Make.Set(buff, "Symbol", Make.Ui<Image>("Symbol", buff.transform));
            Make.Set(buff, "Border", Make.Ui<Image>("Border", buff.transform));
            Make.Set(buff, "BackgroundBuff", Color.green);
            Make.Set(buff, "BackgroundDebuff", Color.red);
            return buff;
        }
    
        /// <summary>The crew-quarters panel (PannelManager.SkillPannel): tabs for stats, bio and equipment.</summary>
        private static CrewQuarterPanel CrewQuarters()
        {
            CrewQuarterPanel panel = Make.Ui<CrewQuarterPanel>("CrewQuarters", null);
            Make.Prefab(panel);
            panel.CloseButton = Make.Button("Close", panel.transform);
            panel.ButtonsParent = Make.Ui("Tabs", panel.transform).transform;
            CrewQuarterScollViewContent tab = Make.Ui<CrewQuarterScollViewContent>("Tab", null);
            Make.Prefab(tab);
            tab.TitleText = (TextMeshProUGUI)Make.Text("Title", tab.transform);
            panel.ScrollViewContentPrefab = tab.gameObject;
            panel.Buttons = new List<CrewQuarterPanel.ContentInfos>
            {
                Tab("CREW_QUARTER_STATS", SkillsContent(panel.transform)),
                Tab("CREW_QUARTER_BIO", BioContent(panel.transform)),
                Tab("INVENTORY_CHARACTER_EQUIPMENT_TITLE", EquipmentContent(panel.transform))
            };
            return panel;
        }

        private static CrewQuarterPanel.ContentInfos Tab(string title, GameObject content)
        {
            content.SetActive(false);
            return new CrewQuarterPanel.ContentInfos
            {
                Title = new UnityEngine.Localization.LocalizedString("MainUI", title),
                Contents = new List<GameObject> { content }
            };
        }

        /// <summary>The stats tab: the crew carousel, the name and rank, and one row of points per skill.</summary>
        private static GameObject SkillsContent(Transform parent)
        {
            NavigationSkillPanelManager stats = Make.Ui<NavigationSkillPanelManager>("Stats", parent);
            stats.leftButton = Make.Button("Left", stats.transform);
            stats.rightButton = Make.Button("Right", stats.transform);
            stats.fullNameText = (TextMeshProUGUI)Make.Text("FullName", stats.transform);
            stats.titleText = (TextMeshProUGUI)Make.Text("Rank", stats.transform);
            stats.content = Make.Ui("Portraits", stats.transform).transform;
            stats.portraitPrefab = Make.Prefab(Make.Ui<Image>("Portrait", null)).gameObject;
            stats.startPos = new List<Transform>();
            for (int i = 0; i < 3; i++)
            {
                stats.startPos.Add(Make.Ui("Slot" + i, stats.transform).transform);
                stats.startPos[i].localPosition = new Vector3(200 * (i - 1), 0, 0);
            }
            SkillsInfoManager skills = Make.Ui<SkillsInfoManager>("Skills", stats.transform);
            stats.skillManager = skills;
            skills.repairSkill = SkillRow(SKILL.REPARATION, skills.transform);
            skills.drillingSkill = SkillRow(SKILL.DRILLING, skills.transform);
            skills.electronicsSkill = SkillRow(SKILL.ELECTRONIC, skills.transform);
            skills.computerScienceSkill = SkillRow(SKILL.INFORMATIC, skills.transform);
            skills.agronomySkill = SkillRow(SKILL.AGRONOMY, skills.transform);
            skills.athleticsSkill = SkillRow(SKILL.ATHLETICISM, skills.transform);
            skills.medecineSkill = SkillRow(SKILL.MEDECINE, skills.transform);
            skills.craftingSkill = SkillRow(SKILL.CRAFTING, skills.transform);
            return stats.gameObject;
        }

        /// <summary>One skill: its name with the tooltip, five level points and five bonus/malus marks.</summary>
        private static SkillInfoPrefab SkillRow(SKILL skill, Transform parent)
        {
            SkillInfoPrefab row = Make.Ui<SkillInfoPrefab>(skill.ToString(), parent);
            row.tooltip = row.gameObject.AddComponent<TooltipUISkill>();
            row.tooltip.textValues.textLocalized = new UnityEngine.Localization.LocalizedString("MainUI", "PANEL_SKILLS_" + skill);
            row.tooltip.descriptionValues.textLocalized = new UnityEngine.Localization.LocalizedString("MainUI", "PANEL_SKILLS_" + skill + "_DES");
            row.skillsPoint = new List<Image>();
            row.skillsMalus = new List<Image>();
            for (int i = 0; i < CharDesignData.InitialCompetence.MaxLevel; i++)
            {
                row.skillsPoint.Add(Make.Ui<Image>("Point" + i, row.transform));
                row.skillsMalus.Add(Make.Ui<Image>("Mark" + i, row.transform));
            }
            return row;
        }

        /// <summary>The bio tab: identity, role and story of the selected crew member.</summary>
        private static GameObject BioContent(Transform parent)
        {
            CrewQuarterBio bio = Make.Ui<CrewQuarterBio>("Bio", parent);
            bio.Portrait = Make.Ui<Image>("Portrait", bio.transform);
            bio.Flag = Make.Ui<Image>("Flag", bio.transform);
            foreach (string field in new[] { "FirstName", "LastName", "AgeText", "RankText", "CountryText", "HeightText", "WeightText", "ClassText", "RoleText", "SpecialityText", "BackgroundText", "FlightTimeText", "CrewIDText", "BioStoryTitle", "BioStoryText" })
            {
                Make.Set(bio, field, (TextMeshProUGUI)Make.Text(field, bio.transform));
            }
            return bio.gameObject;
        }

        /// <summary>A character's equipment: six indoor (IVA) slots then six spacesuit (EVA) slots, in CharacterEquipment's order.</summary>
        private static Inventory CharacterInventory()
        {
            Inventory inventory = new Inventory { Slots = new List<InventorySlot>() };
            foreach (string suit in new[] { "IVA", "EVA" })
            {
                foreach (string kind in new[] { "MODULE", "MODULE", "MAIN", "CONSO", "CONSO", "CONSO" })
                {
                    inventory.Slots.Add(new InventorySlot(inventory.Slots.Count, Enum.Parse<ITEM_SLOT>(suit + "_" + kind)));
                }
            }
            return inventory;
        }

        /// <summary>The bones a model's worn items hang on, and the blank models of those items (CharEquipmentManager).</summary>
        private static void ModelEquipment(GameObject model)
        {
            if (model.GetComponent<CharEquipmentManager>() != null)
            {
                return;
            }
            CharEquipmentManager equipment = model.AddComponent<CharEquipmentManager>();
            foreach (string bone in new[] { "mixamorig:Head", "mixamorig:HeadTop_End", "mixamorig:LeftFoot", "mixamorig:RightFoot", "mixamorig:LeftForeArm", "mixamorig:RightForeArm", "packDorsalJauge",
                "mixamorig:LeftArm", "mixamorig:RightArm", "mixamorig:LeftHand", "mixamorig:RightHand" })
            {
                Make.Object(bone, model.transform);
            }
            foreach (string item in new[] { "HEADLAMP", "WELDING_HELMET", "MAGNETIC_SHOE_LEFT", "MAGNETIC_SHOE_RIGHT", "EXOSQUELETTE_LEFT", "EXOSQUELETTE_RIGHT", "COOLING_EVA" })
            {
                GameObject asset = Make.Object(item);
                Host.Prefab(asset);
                equipment.Prefabs.Add(asset);
            }
        }

        /// <summary>The equipment tab: the crew carousel and the selected member's IVA and EVA slots.</summary>
        private static GameObject EquipmentContent(Transform parent)
        {
            NavigationEquipmentPanel navigation = Make.Ui<NavigationEquipmentPanel>("Equipment", parent);
            navigation.LeftButton = Make.Button("Left", navigation.transform);
            navigation.RightButton = Make.Button("Right", navigation.transform);
            navigation.CurrentPortrait = Make.Ui<Image>("Portrait", navigation.transform);
            navigation.FullName = (TextMeshProUGUI)Make.Text("FullName", navigation.transform);
            navigation.Title = (TextMeshProUGUI)Make.Text("Rank", navigation.transform);

            navigation.EquipmentManager = CharacterEquipment("Slots", navigation.transform);
            return navigation.gameObject;
        }

        /// <summary>One character's equipment (CharacterEquipmentManager): title, close, the IVA/EVA toggles and both suits' slots.</summary>
        private static CharacterEquipmentManager CharacterEquipment(string name, Transform parent)
        {
            CharacterEquipmentManager equipment = Make.Ui<CharacterEquipmentManager>(name, parent);
            equipment.IsSelectedController = false;
            equipment.DisableButtons = true;
            equipment.Title = (TextMeshProUGUI)Make.Text("Title", equipment.transform);
            equipment.ClosePannel = Make.Button("Close", equipment.transform);
            equipment.ButtonOpenCharacterEquipementPanel = Make.Button("Open", equipment.transform).gameObject;
            equipment.IVAToggle = SuitToggle("IVAToggle", equipment.transform);
            equipment.EVAToggle = SuitToggle("EVAToggle", equipment.transform);
            equipment.IVATranform = Make.Ui("IVA", equipment.transform).transform;
            equipment.EVATranform = Make.Ui("EVA", equipment.transform).transform;
            equipment.IVA = SuitSlots("IVA", equipment.IVATranform);
            equipment.EVA = SuitSlots("EVA", equipment.EVATranform);
            return equipment;
        }

        /// <summary>The panel of an exchange between two characters (PannelManager.ExchangeCharacter): the giver's equipment, then the receiver's.</summary>
        private static GameObject ExchangeCharacterPanel()
        {
            RectTransform panel = Make.Ui("ExchangeCharacter", null).GetComponent<RectTransform>();
            Make.Prefab(panel);
            CharacterEquipment("Giver", panel);
            CharacterEquipment("Receiver", panel);
            return panel.gameObject;
        }

        private static ToggleButtonsEquipment SuitToggle(string name, Transform parent)
        {
            ToggleButtonsEquipment toggle = Make.Ui<ToggleButtonsEquipment>(name, parent);
            toggle.Background = toggle.gameObject.AddComponent<Image>();
            toggle.Text = (TextMeshProUGUI)Make.Text("Label", toggle.transform);
            return toggle;
        }

        private static CharacterEquipmentManager.CharacterEquipment SuitSlots(string suit, Transform parent)
        {
            return new CharacterEquipmentManager.CharacterEquipment
            {
                Module1 = EquipmentSlot("Module1", parent, suit + "_MODULE"),
                Module2 = EquipmentSlot("Module2", parent, suit + "_MODULE"),
                MainTool = EquipmentSlot("MainTool", parent, suit + "_MAIN"),
                Consumable1 = EquipmentSlot("Consumable1", parent, suit + "_CONSO"),
                Consumable2 = EquipmentSlot("Consumable2", parent, suit + "_CONSO"),
                Consumable3 = EquipmentSlot("Consumable3", parent, suit + "_CONSO")
            };
        }

        /// <summary>One equipment slot: the item cell, its name and description, the placeholders shown while empty.</summary>
        private static CharacterEquipmentSlot EquipmentSlot(string name, Transform parent, string type)
        {
            CharacterEquipmentSlot slot = Make.Ui<CharacterEquipmentSlot>(name, parent);
            slot.Name = (TextMeshProUGUI)Make.Text("Name", slot.transform);
            slot.Desc = (TextMeshProUGUI)Make.Text("Desc", slot.transform);
            slot.TypeEmpty = Make.Ui("TypeEmpty", slot.transform);
            slot.DescEmpty = Make.Ui("DescEmpty", slot.transform);
            slot.InventoryItem = ItemCell(slot.transform, Enum.Parse<ITEM_SLOT>(type));
            return slot;
        }

        /// <summary>An inventory cell (InventoryItem): icon, count badge, border, drop highlight and the ghost it lifts when dragged.</summary>
        private static InventoryItem ItemCell(Transform parent, ITEM_SLOT type)
        {
            InventoryItem cell = Make.Ui<InventoryItem>("Item", parent);
            cell.IsStorage = type == ITEM_SLOT.ANY;
            cell.Type = type;
            cell.Border = cell.gameObject.AddComponent<Image>();
            cell.Icon = Make.Ui<Image>("Icon", cell.transform);
            cell.DefaultIcon = Make.Ui("DefaultIcon", cell.transform);
            cell.CountBackground = Make.Ui<Image>("Count", cell.transform);
            cell.CountText = (TextMeshProUGUI)Make.Text("Text", cell.CountBackground.transform);
            cell.OnDropColor = Make.Ui<ItemDragColor>("DropColor", cell.transform);
            cell.OnDropColor.Background = cell.OnDropColor.gameObject.AddComponent<Image>();
            cell.OnDropColor.Border = Make.Ui<Image>("Border", cell.OnDropColor.transform);
            cell.OnDropColor.Red = Color.red;
            cell.OnDropColor.Yellow = Color.yellow;
            cell.ItemDrag = Make.Prefab(Make.Ui<Image>("ItemDrag", null)).gameObject;
            return cell;
        }

        /// <summary>The portrait's speech bubble (CharTalking): what the character says, fading in and out.</summary>
        private static void SpeechBubble(Transform parent)
        {
            CharTalking talk = Make.Ui<CharTalking>("Talk", parent);
            talk.gameObject.AddComponent<CanvasGroup>();
            talk.MainText = Make.Text("Text", talk.transform);
            talk.Tooltip = Make.Text("Tooltip", talk.transform);
        }

        /// <summary>The icons above the character's head (its action's progress, dangers), on a point over the model.</summary>
        private static ListenerCharHeadUI HeadIcons(ControllerChar character)
        {
            ListenerCharHeadUI head = Make.Object<ListenerCharHeadUI>("HeadUI", character.transform);
            head.RefChar = character;
            head.HeadIconePosition = Make.Object("HeadIconePosition", head.transform).transform;
            head.HeadIconePosition.localPosition = new Vector3(0, 2.2f, 0);
            return head;
        }

        /// <summary>A world icon (UI_IconeWorld) that follows its target: its content holds the filling background, symbol and outline.</summary>
        private static GameObject WorldIcon(string name)
        {
            UI_IconeWorld icon = Make.Ui<UI_IconeWorld>(name, null);
            Transform content = Make.Ui("Content", icon.transform).transform;
            icon.Background = Make.Ui<Image>("Background", content);
            icon.Symbol = Make.Ui<Image>("Symbol", content);
            icon.Outline = Make.Ui<Image>("Outline", content);
            return Make.Prefab(icon).gameObject;
        }
    }
}
