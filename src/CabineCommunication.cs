/*
 * Gives a cabin a social boost: a character may start it once per cooldown, and while the talk
 * animation idles, its mental-health gauge rises by an amount read from a balancing value.
 * AvailableButton reads CharUseTiming to build the button and its cooldown tooltip.
 * PossibleActionByIndex builds the action, whose enter trigger writes that dictionary. Save and
 * Initialization persist the dictionary, so cooldowns survive a reload.
 */
using MimeRia;
using MimeRia.Character;
using System.Collections.Generic;
using System;

public class CabineCommunication : ControllerBooster
{
    #region LOCAL_METHODS
    private EquilibrageValueFloat boostPower = new EquilibrageValueFloat("ACTION_CABIN_COMMUNICATION_BOOST_POWER");
    private EquilibrageValueFloat boostPeriod = new EquilibrageValueFloat("ACTION_CABIN_COMMUNICATION_BOOST_PERIOD");
    /// <summary>
    /// Maps a character's full name to the SecondEllapsed value at the moment it last entered the
    /// action; a name that is absent means the character has never used it, so the action is
    /// available.
    /// </summary>
    private Dictionary<string, float> CharUseTiming = new Dictionary<string, float>();
    public string LocaCoolDown, LocalCharName;
    #endregion

    #region SAVE
    public override void Save(DataManager dataManager)
    {
        base.Save(dataManager);
        this.SaveProperty(CharUseTiming, nameof(CharUseTiming));
    }
    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        if (!newGame)
        {
            CharUseTiming = this.LoadProperty<Dictionary<string, float>>(nameof(CharUseTiming));
        }
    }
    #endregion

    #region ACTION
    public System.Func<string> GetCoolDown(ControllerChar character)
    {
        return new System.Func<string>(() =>
        {
            // Remaining seconds = period - (now - last use), rounded by F0: with period 300, use
            // at 1000 and now 1120, this gives "180". The indexer needs the name to be present,
            // which holds because this tooltip is only attached when a use is recorded.
            LocaCoolDown = (boostPeriod.Value - ( UI_PreAlphaFPSDisclamer.Access.SecondEllapsed.Value - CharUseTiming[character.CharacterFullName] )).ToString("F0");
            return LocalizationManager.SmartTranslate("Action", "FAMILY_COMMUNICATION_TOOLTIPS", this);
        });
    }
    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
    {
        var response = new List<ActionButton>();

        if (CharUseTiming.ContainsKey(character.CharacterFullName))
        {
            float temps = UI_PreAlphaFPSDisclamer.Access.SecondEllapsed.Value - CharUseTiming[character.CharacterFullName];
            LocaCoolDown = (boostPeriod.Value - temps ).ToString("F0");
            LocalCharName = CharacterManager.Access.GetSelectedCharacter().CharacterFullName;
        }
            

        // The action is available when never used or when strictly more than boostPeriod seconds
        // have passed; at exactly 300 of 300 it is still blocked. The bool is captured once, so
        // the button's condition and tooltip reflect the moment this list is built.
        bool actionAvailable = !CharUseTiming.ContainsKey(character.CharacterFullName) || UI_PreAlphaFPSDisclamer.Access.SecondEllapsed.Value - CharUseTiming[character.CharacterFullName] > boostPeriod.Value;
        if (!IsReserved.Value)
            response.Add(new ActionButton(
                UtilityClass.Translate(Action_BoostName),
                character,
                actionTarget,
                () => BoostAvailable(character) && actionAvailable,
                actionAvailable ? (System.Func<string>)null : GetCoolDown(character),
                SetStateByIndex(character, 0, overrideFacilitator: true, returnToDefault: true),
                symbol: IconeManager.Icone(ICON.ICON_ACTION_SOCIAL)));

        return response;
    }
    /// <summary>
    /// Only index 0, the index the button passes to SetStateByIndex, yields an action; any other
    /// index gets an empty list.
    /// </summary>
    public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
    {
        // The action ends after Length() seconds or when mental health is full. Each idle frame
        // adds boostPower * deltaTime / Length(), so a full run adds about boostPower: 20 over 10
        // s at 0.02 s frames is 0.04 per frame. Entering stamps CharUseTiming, which starts the
        // cooldown. TotalMentalHealth is reset on enter, summed each frame and logged on exit.
        if (index == 0)
            return ActionAnimationEnterExit(character, "anim_discuter_proche_start", "anim_discuter_proche_exit", "anim_discuter_proche_idle", () => character.CurrentAction.Timer > this.Length() || character.IsJaugeFull(JAUGE.MENTAL_HEALTH))
                .Do((a) => { a.Symbol = IconeManager.Icone(ICON.ICON_ACTION_SOCIAL); })
.Do((a) => a.JaugeParameter = () => character.GetJaugeValue(this.Jauge).Value).
Do((a) => a.EnterTrigger += delegate { CharUseTiming[character.CharacterFullName] = UI_PreAlphaFPSDisclamer.Access.SecondEllapsed.Value; }).
                Do((a) => a.TriggerEachFrame += delegate { if (character.AnimController.CheckAnimatorState("anim_discuter_proche_idle")) character.AddJaugeValue(JAUGE.MENTAL_HEALTH, boostPower.Value * UnityEngine.Time.deltaTime / this.Length()); }).
                Do((a) => a.JaugeParameter = () => a.Timer * 100 / this.Length()).
WithoutAnimationLayerPose()
.Do((a) => a.EnterTrigger += delegate { a.SetBB("TotalMentalHealth", 0f); }).
                Do((a) => a.TriggerEachFrame += delegate { a.IncreamentBBFloat("TotalMentalHealth", boostPower.Value * UnityEngine.Time.deltaTime / this.Length()); }).
                Do((a) => a.ExitTrigger += delegate { character.AddLogMentalHealth(a.GetBB<float>("TotalMentalHealth"), "ACTION_TALK_FAMILY"); }).
                Do((a) => a.ExitTrigger += delegate { character.GetJauge(JAUGE.MENTAL_HEALTH).JaugePreview = () => new MimeRia.Character.CharacterJauge.CharJauge.SJaugePreview(0); }).
                Do((a) => a.EnterTrigger += delegate
                {
                    character.GetJauge(JAUGE.MENTAL_HEALTH).JaugePreview = () =>
                    {
                        // The preview is capped at the gauge capacity: current 70, boost 40 and
                        // capacity 100 give a preview of 100. The exit trigger resets it to a zero
                        // preview.
                        if (character.GetJaugeValue(JAUGE.MENTAL_HEALTH).Value + boostPower.Value > character.CurrentJaugeCapage(JAUGE.MENTAL_HEALTH))
                            return new MimeRia.Character.CharacterJauge.CharJauge.SJaugePreview(character.CurrentJaugeCapage(JAUGE.MENTAL_HEALTH), 1);
                        return new MimeRia.Character.CharacterJauge.CharJauge.SJaugePreview(character.GetJaugeValue(JAUGE.MENTAL_HEALTH).Value + boostPower.Value, 1);
                    };
                }).
                AddMoveToAndAlignToWithoutPose();

        // Other indices have no action.
        return new List<CharAction>();
    }
    #endregion
}
