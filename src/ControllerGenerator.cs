/*
 * Drives a reactor engine's visuals and restart action from its Power flag. Initialization first
 * records each listed material's emissive color, then sets power off for a new game and darkens or
 * restores those colors to match Power. Shutdown notifications also toggle the reactor VFX. While
 * power is off, characters are offered one action that moves the referenced constructor to state
 * 1. On destroy the recorded colors are written back to the materials.
 */
using UnityEngine;
using System.Collections.Generic;
using MimeRia.Character;
using MimeRia.Engine;
using DG.Tweening;
using UnityEngine.UI;
using MimeRia.Camera;
using EasyButtons;


public class ControllerGenerator : ControllerEngine
{
    public CustomBool Power;
    public GameObject VFXReactor;
    public MeshRenderer ReactorMesh;
    public List<Material> EmissiveListToShutDown;
    public ControllerConstructor RefConstructor;
    
    /// <summary>
    /// Pairs each material with the emissive color it had at Initialization; SwitchPower,
    /// OnShutDown and OnDestroy restore colors from here.
    /// </summary>
    private List<(Material, Color)> _materials = new List<(Material, Color)>();

    [Button]
    public void SetPower(bool value)
    {
        Power.Value = value;
    }

    [Button]
    public void SwitchPower(bool value)
    {
        foreach (var VARIABLE in _materials)
        {
            // Color.white*0 is an all-zero color, so unpowered materials emit nothing.
            VARIABLE.Item1.SetColor("_EmissiveColor", value ? VARIABLE.Item2 : Color.white*0);
        }
    }

    Color _startTrimColor;
    Color startReactorColor;
    protected virtual void OnDestroy()
    {
        base.OnDestroy();
        foreach (var VARIABLE in _materials)
        {
                VARIABLE.Item1.SetColor("_EmissiveColor", VARIABLE.Item2);
        }
        StopAllCoroutines();
        // Assigning null drops every listener on Power.OnChanged, not just this object's.
        Power.OnChanged = null;
    }

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        foreach (var VARIABLE in EmissiveListToShutDown)
        {
            // Colors are captured before any switching, so the stored value is the lit color
            // rather than black.
            _materials.Add((VARIABLE,VARIABLE.GetColor("_EmissiveColor" )));
        }
        
        base.Initialization(newGame, dataManager);

        if (newGame)
        {
            Power.Value = false;
        }
        SwitchPower(Power.Value);
        // The state is applied again after delays of 1 and 10, on top of the immediate call.
        this.InstructionWithDelay(1, () => SwitchPower(Power.Value));
        this.InstructionWithDelay(10, () => SwitchPower(Power.Value));
    }

    public override void OnShutDown(bool powerValue, bool oldValue = false)
    {
        base.OnShutDown(powerValue, oldValue);
        if (VFXReactor == null)
        {
            // Without a VFX reactor this component removes itself and skips the material update.
            Destroy(this);
            return;
        }
        VFXReactor.SetActive(powerValue);
        foreach (var VARIABLE in _materials)
        {
            VARIABLE.Item1.SetColor("_EmissiveColor", powerValue ? VARIABLE.Item2 : Color.white*0);
        }
        
    }

    public override List<ActionButton> AvailableButton(ControllerChar character,ControllerInteractable actionTarget)
    {
        List<ActionButton> actionAccess = new List<ActionButton>();
        // The relaunch action appears only while Power is false; otherwise the list is empty.
        if (!Power.Value)
        {
            actionAccess.Add(new ActionButton(LocalizationManager.Translate("Action","RELAUNCH_REACTOR"), character,
                actionTarget, null, null, RefConstructor.SetStateByIndex(character, 1), EquilibrageManager.Value<SKILL>(BalancingKey.ACTION_BLOCK_TERMINAL_RESTART_REACTOR_SKILL), IconeManager.Icone(ICON.ICON_ACTION_USE)));
        }
        return actionAccess;
    }
}
