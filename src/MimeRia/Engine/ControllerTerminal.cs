/*
 * Room terminal that lets a character start, resume or cancel engine installations and engine
 * upgrades. AvailableButton lists the buttons for the room's current pending work. Its Resume
 * buttons pass a TerrainState index that PossibleActionByIndex turns into character actions, which
 * advance progress each frame until the pending slot or upgrade completes. SwitchTerminal opens
 * the terminal animation while a character works and closes it on cancel, except on corridor
 * terminals, which stay open. IsReserved blocks further buttons once an engine installation
 * reaches completion.
 */
using System.Collections.Generic;
using UnityEngine;
using EasyButtons;
using MimeRia.Character;
using MimeRia.Room;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.AI;
using MimeRia.Slot;

namespace MimeRia.Engine
{
    public class ControllerTerminal : ControllerEngine
    {
        /// <summary>
        /// Corridor terminals start open and ignore SwitchTerminal.
        /// </summary>
        public bool terminalCorridor;

        [SerializeField] private LocalizedString OpenRoomTerminal;

        /// <summary>
        /// Looked up from the parent hierarchy on every access.
        /// </summary>
        public RoomController GetRoom => GetComponentInParent<RoomController>();

        public override void Initialization(bool newGame, DataManager dataManager)
        {
            base.Initialization(newGame,dataManager);
            // The reservation is cleared on every initialization, whether the game is new or not.
            IsReserved.Value = false;
            AnimatorRef.CrossFade((terminalCorridor ? "OpenTerminal" : "CloseTerminal"), 0);
        }

        public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
        {
            ClampEntranceToClosestNavMesh();
            List<ActionButton> list = new List<ActionButton>();
            // A reserved terminal offers no buttons at all.
            if (IsReserved.Value)
                return list;
            
            //room engine a installer
            if(GetRoom.PendingEngineRoom != null)
            {
                list.Add(new ActionButton(LocalizationManager.Translate("Action", "ACTION_CANCEL"), character, actionTarget, null, null, delegate ()
                {
                    // Cancelling refunds the prefab's install cost and sets both the slot's
                    // progress and its chosen prefab index to -1.
                    RessourceManager.AddRessource(GetRoom.PendingEngineRoom.PrefabToInstall.GetComponent<ControllerEngine>().InstallCost);
                    RoomSlot slot = GetRoom.PendingEngineRoom;
                    slot.Progress.Value = -1;
                    slot.PrefabToInstallIndex.Value = -1;
                }
                , SKILL.NONE, IconeManager.Icone(ICON.ICON_ACTION_CANCEL)));
                // Resume hands over the same action chain that PossibleActionByIndex builds for
                // EngineInstallation.
                list.Add(new ActionButton(LocalizationManager.Translate("Action", "RESUME"), character, actionTarget, null, null, SetStateByIndex(character, (int)TerrainState.EngineInstallation), SKILL.INFORMATIC, IconeManager.Icone(ICON.ICON_ACTION_BUILD)));
                return list;
            }

            if (GetRoom.PendingUpgradeEngineRoom != null)
            {
                list.Add(new ActionButton(LocalizationManager.Translate("Action", "ACTION_CANCEL"), character, actionTarget, null, null, delegate ()
                {
                    // Cancelling an upgrade refunds its cost and sets its progression to -1.
                    RessourceManager.AddRessource(GetRoom.PendingUpgradeEngineRoom.InstalledEngine.GetUpgradeInConstruction.InstallCost);
                    GetRoom.PendingUpgradeEngineRoom.InstalledEngine.GetUpgradeInConstruction.Progression.Value = -1;
                }
                , SKILL.NONE, IconeManager.Icone(ICON.ICON_ACTION_CANCEL)));
                list.Add(new ActionButton(LocalizationManager.Translate("Action", "RESUME"), character, actionTarget, null, null, SetStateByIndex(character, (int)TerrainState.UpgradeInInstallation), SKILL.INFORMATIC, IconeManager.Icone(ICON.ICON_ACTION_BUILD)));
                return list;
            }

            // With no pending work, the only button opens the engine creation panel for this
            // terminal.
            list.Add(new ActionButton(UtilityClass.Translate(OpenRoomTerminal), character, actionTarget, 
                null,null,delegate ()
            {
                Singleton<PannelManager>.Access.OpenCreationEngineUI(this); 
            }
            ,SKILL.INFORMATIC,IconeManager.Icone(ICON.ICON_ACTION_BUILD)));
            return list;
        }
        public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
        {
            switch (index)
            {
                case (int)TerrainState.EngineInstallation:

                    // Resolved once when the action is built; the delegates below reuse this same
                    // reference.
                    ControllerEngine controllerToInstall =  GetRoom.PendingEngineRoom.PrefabToInstall.GetComponent<ControllerEngine>();

                    UnityAction gotheredAction = delegate ()
                    {
                        SwitchTerminal(true);
                        GetComponentInParent<RoomController>().DisableEnginePhantom();
                    };

                    UnityAction cancelAction = delegate ()
                    {
                        SwitchTerminal(false);
                    };

                    // Runs every frame of the action. Progress gains speed × deltaTime × 100 /
                    // length, so speed 1, a 10-second modified length and 0.02 s frames add 0.2
                    // per frame and reach 100 after 500 frames.
                    UnityAction all = delegate ()
                    {
                        RoomSlot pendingSlot = GetRoom.PendingEngineRoom;
                        float length = character.ModifiedActionLength(controllerToInstall.InstallLength, SKILL.INFORMATIC, controllerToInstall.InstallSkillImpact);
                        pendingSlot.InstallationTick(character.CharTaskSpeed * Time.deltaTime * 100 / length);
                        // Completion checks for exactly 100. It then reserves the terminal, starts
                        // the engine install, unlocks the EVA1 tutorial step and raises the
                        // station's new-installation event.
                        if (pendingSlot.Progress.Value == 100)
                        {
                            IsReserved.Value = true;
                            pendingSlot.StartEngineInstallation();
                            Singleton<IAController>.Access.Unlock(IAController.TUTO.EVA1);
                            GetComponentInParent<StationManager>().OnNewEngineInstallation?.Invoke();
                        }

                    };

                // The action ends once the room no longer has a pending engine, and its progress
                // then reads 100.
                return new CharAction(character, this, gotheredAction, cancelAction, all,
                    () => GetRoom.PendingEngineRoom == null, null, null, "Typing", true,
                    IconeManager.Icone(ICON.ICON_ACTION_BUILD),
                    delegate ()
                    {
                        return GetRoom.PendingEngineRoom != null ? GetRoom.PendingEngineRoom.Progress.Value : 100;
                    },
                    true, SKILL.INFORMATIC, ACTION.INSTALLATION).Do(delegate (CharAction a)
                    {
                        // Probability buffs are computed from the character, the informatic skill,
                        // the engine's kind and the installation action.
                        a.ProbaBuff.AddRange(Character.CharacterBuff.BuffProba.Compute(character, SKILL.INFORMATIC, controllerToInstall.Kind.ToString(), ACTION.INSTALLATION.ToString()));
                    }).AddMoveToAndAlignTo();

                case (int)TerrainState.UpgradeInInstallation:

                    // The slot and its upgrade are captured when the action is built, not re-read
                    // each frame.
                    EngineSlot slot = GetRoom.PendingUpgradeEngineRoom;
                    Upgrade upgrade = slot.InstalledEngine.GetUpgradeInConstruction;

                    UnityAction gotheredActionUpgrade = delegate ()
                    {
                        SwitchTerminal(true);
                    };

                    UnityAction cancelActionUpgrade = delegate ()
                    {
                        SwitchTerminal(false);
                    };

                    // Unlike engine installation, this increment ignores CharTaskSpeed: it is
                    // deltaTime × 100 / length. The length comes from the upgrade's InstallLength
                    // but uses the engine's InstallSkillImpact.
                    UnityAction allUpgrade = delegate ()
                    {
                        ControllerEngine controllerEngine_ = slot.InstalledEngine;
                        float length = character.ModifiedActionLength(upgrade.InstallLength, SKILL.INFORMATIC, controllerEngine_.InstallSkillImpact);

                        slot.InstalledEngine.GetUpgradeInConstruction.Progression.Value += Time.deltaTime * 100 / length;

                        // Progress above 99.8 is snapped to 100 before the upgrade is added. The
                        // callback passed to AddUpgrade raises OnInstalled and shows the upgrade's
                        // representation if it has one.
                        if (slot.InstalledEngine.GetUpgradeInConstruction.Progression.Value > 99.8f)
                        {
                            Upgrade _upgrade = slot.InstalledEngine.GetUpgradeInConstruction;
                            _upgrade.Progression.Value = 100;
                            slot.AddUpgrade(() => 
                            {
                                _upgrade.OnInstalled?.Invoke();
                                if (_upgrade.Representation != null)
                                {
                                    _upgrade.Representation.SetActive(true);
                                }
                            });
                            GetComponentInParent<StationManager>().OnNewUpgradeInstallation?.Invoke();
                        }
                    };

                    // The upgrade action is preceded by a move to the terminal and an alignment
                    // using 0.5. Its progress reads 0 once no upgrade is pending.
                    return new List<CharAction>() { MoveToThisInteractable(character), AlignToThisInteractable(character, .5f), new CharAction(character, this, gotheredActionUpgrade, cancelActionUpgrade, allUpgrade,
                            () => GetRoom.PendingUpgradeEngineRoom == null, null, null, "Typing", true,
                            IconeManager.Icone(ICON.ICON_ACTION_BUILD),
                            delegate ()
                            {
                                return GetRoom.PendingUpgradeEngineRoom != null ? slot.InstalledEngine.GetUpgradeInConstruction.Progression.Value : 0f;
                            },
                            true, SKILL.INFORMATIC, ACTION.INSTALLATION) };


            }

            // Any other index yields an empty action list.
            return new List<CharAction>();
        }

        [Button]
        public void SwitchTerminal(bool open)
        {
            if (terminalCorridor) return;
            AnimatorRef.CrossFade(open ? "OpenTerminal" : "CloseTerminal", 0f);
        }
    }
}
