/*
 * Runs a survival capsule whose Inspected and Awake flags decide which single button
 * AvailableButton offers. Each button runs an action list from PossibleActionByIndex: 1 inspects,
 * 2 wakes the survivor and 3 refills oxygen. Index 0 is the wake-up sequence that WakeUpChar runs
 * on the character it spawns. The survivor is saved as its index among DataManager.CharData
 * entries, so loading relies on that list keeping its order.
 */
using EasyButtons;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.Events;

public class CapsuleO2Controller : ControllerInteractable
{
    public CustomBool Inspected;

    public CustomBool Awake;
    public Transform NewCharEmplacement;
    
    public int CharIndex;
    public CharDesignData CharacterToWakeUp;

    public string loc_char_name;

    /// <summary>
    /// Opens the capsule and spawns the survivor at NewCharEmplacement, hidden on each prefab swap
    /// of its viewer until the six-second step shows it and unsubscribes. Action 0 starts on it
    /// after one second.
    /// </summary>
    [Button]
    public void WakeUpChar(bool unlockTutoriel = true)
    {
        AnimatorRef.CrossFadeInFixedTime("anim_open_O2_capsule", 0);

        ControllerChar newCharacter = Singleton<CharacterManager>.Access.AddCharacter(CharacterToWakeUp, NewCharEmplacement.position, NewCharEmplacement.rotation);
        newCharacter.RefCharView.OnNewPrefab += HideCharacter;
        
        this.InstructionWithDelay(1, ()=> { SetStateByIndex(newCharacter, 0, false).Invoke(); });
        this.InstructionWithDelayXtimes(1, 3, () => { Inspected.Value = true; Awake.Value = true; });
        this.InstructionWithDelay(6, () => { newCharacter.RefCharView.RenderCharacter(true); newCharacter.RefCharView.OnNewPrefab -= HideCharacter; });
    }

    /// <summary>
    /// Static, so the -= in WakeUpChar removes the same handler that was added; it only switches
    /// rendering off.
    /// </summary>
    private static void HideCharacter(CharacterViewer viewer)
    {
        viewer.RenderCharacter(false);
    }

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        // A new game clears both flags and skips loading, leaving CharacterToWakeUp untouched.
        if (newGame)
        {
            Awake.Value = false;
            Inspected.Value = false;
            return;
        }
        // Save writes -1 when IndexOf finds no match, including a null survivor. Any other value
        // indexes the CharSO list, e.g. a saved 1 with CharSO [A, B, C] restores B.
        if(LoadProperty<int>("CharacterToWakeUp") != -1)
            CharacterToWakeUp = dataManager.CharData.Select(d => d.CharSO).ToList()[LoadProperty<int>("CharacterToWakeUp")];
    }

    public override void Save(DataManager dataManager)
    {
        base.Save(dataManager);
        SaveProperty<int>(dataManager.CharData.Select(d => d.CharSO).ToList().IndexOf(CharacterToWakeUp), "CharacterToWakeUp");
    }
    /// <summary>
    /// Gives INSPECT until the capsule is inspected, then WAKE_UP_SURVIVOR while a survivor sleeps,
    /// or RELOAD_O2 when the capsule is empty. An inspected capsule whose survivor is awake gets an
    /// empty list.
    /// </summary>
    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
    {
        List<ActionButton> buttons = new List<ActionButton>();
        
        if (!Inspected.Value)
        {
            buttons.Add(new ActionButton(LocalizationManager.Translate("Action", "INSPECT"), character, this, null, null, () => { SetStateByIndex(character, 1, true).Invoke(); }, SKILL.NONE, IconeManager.Icone(ICON.ICON_ACTION_SEARCH)));
            return buttons;
        }
        else if(CharacterToWakeUp != null && !Awake.Value)
        {
            buttons.Add(new ActionButton(LocalizationManager.Translate("Action", "WAKE_UP_SURVIVOR", this), character, this, null, null, () => { SetStateByIndex(character, 2, true).Invoke(); }, SKILL.NONE, IconeManager.Icone(ICON.ICON_ACTION_USE)));
            // Runs every time the wake-up button is built, not just once.
            Singleton<IAController>.Access.Unlock(IAController.TUTO.ABILITIES);
            return buttons;
        }
        else if(CharacterToWakeUp == null)
        {
            buttons.Add(new ActionButton(LocalizationManager.Translate("Action", "RELOAD_O2"), character, this, null, null, () => { SetStateByIndex(character, 3, true).Invoke(); }, SKILL.NONE, null));
            return buttons;
        }

        return buttons;
    }

    public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
    {
        switch (index)
        {
            // Wake-up sequence: the agent is disabled while the character is placed at
            // NewCharEmplacement again and again, and oxygen is held at 100 every frame.
            case 0:
                return new CharAction(character, this, null, null, null, null, null, null, "", interuptable: true, symbol: IconeManager.Icone(ICON.ICON_ACTION_USE)).Do(a =>
                    {
                        a.EnterTrigger += () =>
                        {
                            character.CharAgent.enabled = false;
                            character.AnimController.CrossFadeOnAnimation("wake_up_capsule", 0);
                            this.InstructionWithDelayXtimes(1, 6, () => { character.transform.position = NewCharEmplacement.position; character.transform.rotation = NewCharEmplacement.rotation; });
                        };
                        a.ExitTrigger += () =>
                        {
                            // With no characters counted, the first alive one is selected; the
                            // agent is re-enabled either way.
                            if (Singleton<CharacterManager>.Access.GetAllChar().Count == 0) Singleton<CharacterManager>.Access.SelectFirstAliveChar();
                            character.CharAgent.enabled = true;
                        };
                        // Manual exit needs the wake_up_capsule state to have ended and more than
                        // one second to have passed; AutoExitAction ends the action as soon as
                        // that state is left.
                        a.ActionCanExit = () => !character.AnimController.CheckAnimatorState("wake_up_capsule") && a.Timer > 1;
                        a.AutoExitAction = () => !character.AnimController.CheckAnimatorState("wake_up_capsule");
                        a.TriggerEachFrame += () => { character.EvaOxygen.Value = 100; };
                    }).WithoutSelectionCircle().ToList();
            
            case 1:
                return TriggerAction(character, 3, () => 
                {
                    Inspected.Value = true;
                    // An empty capsule has no survivor to name or announce.
                    if (CharacterToWakeUp == null)
                        return;
                    // Filled before the notification text is translated with this capsule passed
                    // in; clicking the notification centres the camera on the capsule.
                    loc_char_name = CharacterToWakeUp.Stats.FirstName + " " + CharacterToWakeUp.Stats.Name;
                    Singleton<NotificationManager>.Access.NewNotification(10f, IconeManager.Icone(ICON.ACTION_AMELIORERMACHINE),
                        null,
                        () => { Singleton<MimeRia.Camera.CameraController>.Access.CenterCamera(this.transform.transform.position, false); },
                        "",
                        LocalizationManager.Translate("Guidelines", "SURVIVOR_FOUND_NOTIFICATION", this));
                }, IconeManager.Icone(ICON.ICON_ACTION_SEARCH)).AddMoveTo();

            case 2:
                return TriggerAction(character, 3, () =>
                {
                    // Guards against a capsule woken since this action was queued, which would
                    // otherwise spawn a second survivor.
                    if (Awake.Value)
                        return;

                    WakeUpChar();
                    // Set here because WakeUpChar sets the flag only through delayed steps, so the
                    // wake-up button disappears at once.
                    Awake.Value = true;
                }, IconeManager.Icone(ICON.ICON_ACTION_USE)).AddMoveTo();

            // Oxygen refill: walk to the capsule, align to it, then fill while the capsule
            // animation plays.
            case 3:
                CharAction moveTo = MoveToThisInteractable(character, -1).EachFrame((a) => { //each frame
                    // Within 5 units, the capsule's opening animation starts if it is not already
                    // playing.
                    if (Vector3.Distance(transform.position, character.transform.position) < 5) {
                        if (AnimatorRef.GetCurrentAnimatorStateInfo(0).IsName("anim_open_O2_capsule") == false)
                            AnimatorRef.CrossFadeInFixedTime("anim_open_O2_capsule", 0f);
                    }
                });
                CharAction align = AlignToThisInteractable(character, 0.5f).Do(a =>
                {
                    a.EnterTrigger += () => character.CharAgent.enabled = false;
                });
                // Captured when the list is built, so the fill rate is fixed by the oxygen missing
                // at that moment.
                float initialOxygenValue = character.EvaOxygen.Value;
                return new List<CharAction>{
                    moveTo,
                    align,
                    new CharAction(character, this, null,
                        () => { 
                            // Grants the balancing value for mental health and re-enables the
                            // agent that the align step turned off.
                            character.AddJaugeMentalHealth(Singleton<EquilibrageManager>.Access.GetValue<float>("TRIGGER_RELOAD_O2_ON_CAPSULE_MENTAL_HEALTH"), "GET_OXYGEN_FROM_CASPUSE", false);
                            character.CharAgent.enabled = true; 
                        },
                        ()=> { 
                            // Fills only between 30% and 80% of the current animator state, at
                            // (100 - initial) / 2.5 per second clamped to 0..100. Starting at 40,
                            // that is 24 per second, so the full deficit needs 2.5 s inside that
                            // window.
                            if (character.AnimatorRef.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.3f) 
                            { 
                                if(character.AnimatorRef.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.8f) 
                                    character.EvaOxygen.AddWithBorn((100- initialOxygenValue) * Time.deltaTime / 2.5f, 0, 100); 
                            } 
                        }, interuptable:true).Do(a => {
                            // The oxygen gauge previews a rise to 100% from entry (next Do) and a
                            // fall to 0% on exit.
                            a.ExitTrigger += () =>
                            {
                                character.GetJauge(JAUGE.OXYGEN).JaugePreview = () => { return new CharacterJauge.CharJauge.SJaugePreview(percentage: 0, deltaPreview: DELTA_PREVIEW.less); };
                            };
                            
                        }).Do(a => {
                            a.EnterTrigger += () =>
                            {
                                character.GetJauge(JAUGE.OXYGEN).JaugePreview = () => { return new CharacterJauge.CharJauge.SJaugePreview(percentage: 100, deltaPreview: DELTA_PREVIEW.more); };
                            };
                            
                        }).EnterCrossFade("open_capsule", 0.15f).ExitWhenIdle(0.2f)
                    };
        }
        // Unknown indexes return null rather than an empty list.
        return null;
    }

}
