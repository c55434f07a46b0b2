/*
 * Base class for environmental heat sources that react to earthquakes. Each element registers
 * itself with SistemicManager, reads its tuning from balancing keys built from its Name, and
 * reports heat through GetCenterHeat. Refresh moves CurrentTemperature toward TargetTemperature
 * and counts the activity timer down. OnSeism may start an activity by raising the target and
 * setting the timer, and when the timer expires the target drops back to 0. Hovering the mouse
 * shows a two-stage tooltip with the name and temperature.
 */
using System.Collections.Generic;
using EasyButtons;
using UnityEngine;

public class SistemicElement : MonoBehaviorGenerated
{
    public SISTEMIC Name;
    public float GlobalTemperature => CurrentTemperature.Value + Singleton<HeatManager>.Access.GlobalTemperature;
    /// <summary>
    /// -1 marks ActivityTimer as inactive; any other value, zero included, counts as active.
    /// </summary>
    public bool IsActif => ActivityTimer.Value != -1;
    public CustomFloat CurrentTemperature;
    public CustomFloat TargetTemperature;
    public CustomFloat ActivityTimer;
    private Coroutine _tooltipLevel1, _tooltipLevel2;
    /// <summary>
    /// Subclasses override this to return several points; the base returns a single point at the
    /// element's position.
    /// </summary>
    public virtual List<System.Tuple<Vector2, int, float>> GetCenterHeat
    {
        get
        {
            List<System.Tuple<Vector2, int, float>> list = new List<System.Tuple<Vector2, int, float>>();
            // The position is flattened to x and z and paired with the range and this element's
            // own temperature, not GlobalTemperature.
            list.Add(new System.Tuple<Vector2, int, float>(new Vector2(transform.position.x, transform.position.z), Range, CurrentTemperature.Value));
            return list;
        }
    }

    /// <summary>
    /// For Name X the key is SYSTEMIC_X_LENGTH; the four properties below follow the same pattern
    /// with their own suffix.
    /// </summary>
    public float ActivationLength => EquilibrageManager.Value<int>($"SYSTEMIC_{Name.ToString()}_LENGTH");
    public int Range => EquilibrageManager.Value<int>($"SYSTEMIC_{Name.ToString()}_RANGE");
    public float TemperatureWhenActif => EquilibrageManager.Value<float>($"SYSTEMIC_{Name.ToString()}_TEMPERATURE");
    public float ActivationLevel => EquilibrageManager.Value<float>($"SYSTEMIC_{Name.ToString()}_MAGNITUDE_START");
    public float Dissipation => EquilibrageManager.Value<float>($"SYSTEMIC_{Name.ToString()}_DISSIPATION");


    public virtual void OnTriggerEnter(Collider other) { }
    public virtual void OnTriggerExit(Collider other) { }

    public virtual void OnTriggerStay(Collider other) { }

    public virtual float ProbaActivation(float magnitude)
    {
        System.Tuple<float, float> probaStart = EquilibrageManager.TwoValues<float, float>($"SYSTEMIC_{Name.ToString()}_PROBA_ACTIVATION");
        // The result is linear in the excess magnitude: a start of 0.2, a slope of 0.1, an
        // activation level of 3 and magnitude 5 give 0.2 + 2 × 0.1 = 0.4. Any value above 1 makes
        // activation certain in OnSeism.
        return probaStart.Item1 + ((magnitude - ActivationLevel) * probaStart.Item2);
    }

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        // Registration comes after the base initialization.
        Singleton<SistemicManager>.Access.RegisterSistemicElement(this);
    }



    public virtual void Refresh(float tickTime)
    {
        LerpToTargetTemperature(tickTime);
        RefreshActivityTimer(tickTime);
    }

    protected void LerpToTargetTemperature(float tickTime)
    {
        if (CurrentTemperature.Value != TargetTemperature.Value)
        {
            // The step is 0.01 per unit of tickTime; a gap smaller than one step snaps straight to
            // the target, so the value cannot overshoot and swing back and forth.
            if (Mathf.Abs(CurrentTemperature.Value - TargetTemperature.Value) < 0.01f * tickTime)
            {
                CurrentTemperature.Value = TargetTemperature.Value;
            }
            else
            {
                // Example: current 20, target 0 and tickTime 100 give a step of 1, so 20 becomes
                // 19; once the gap is 0.5 it snaps to 0.
                CurrentTemperature.Value += ((CurrentTemperature.Value < TargetTemperature.Value) ? 0.01f : -0.01f) * tickTime;
            }
        }
    }

    public void RefreshActivityTimer(float tickTime)
    {
        if (ActivityTimer.Value != -1)
        {
            // On expiry the timer resets to -1 and the target to 0, so the temperature then drifts
            // down through LerpToTargetTemperature over later ticks.
            ActivityTimer.Value -= tickTime;
            if (ActivityTimer.Value <= 0)
            {
                ActivityTimer.Value = -1;
                TargetTemperature.Value = 0;
            }
        }
    }
    [Button]
    public virtual void OnSeism(float localMagnitude, float globalMagnitude)
    {
        // Both the threshold and the random draw must pass, and ProbaActivation is only evaluated
        // once the threshold holds.
        if (localMagnitude >= ActivationLevel && UnityEngine.Random.Range(0f, 1f) < ProbaActivation(localMagnitude))
        {
            TargetTemperature.Value = TemperatureWhenActif;
            // Duration scales with magnitude: a length of 10 and magnitude 4 give 40 units of
            // tickTime. The current temperature is left alone and ramps up in Refresh.
            ActivityTimer.Value = ActivationLength * localMagnitude;
        }
    }

    [Button]
    public void ClampPosition()
    {
        // The element's own collider is off during the cast, so the ray from 100 units above lands
        // on whatever lies beneath instead of on the element itself.
        GetComponent<Collider>().enabled = false;
        if (Physics.Raycast(transform.position + new Vector3(0, 100, 0), Vector3.down, out RaycastHit hit))
        {
            transform.position = hit.point;
        }
        GetComponent<Collider>().enabled = true;
    }

    [Button]
    public void ClampAndRoundPosition()
    {
        GetComponent<Collider>().enabled = false;
        // Rounding before the cast picks a whole-unit column, and rounding after snaps the hit
        // point to whole units.
        transform.position = new Vector3(Mathf.Round(transform.position.x), Mathf.Round(transform.position.y), Mathf.Round(transform.position.z));
        if (Physics.Raycast(transform.position + new Vector3(0, 100, 0), Vector3.down, out RaycastHit hit))
        {
            transform.position = hit.point;
        }
        transform.position = new Vector3(Mathf.Round(transform.position.x), Mathf.Round(transform.position.y), Mathf.Round(transform.position.z));
        GetComponent<Collider>().enabled = true;
    }

    public virtual void OnMouseEnter()
    {
        // Hovering over UI widgets in front of the element opens no tooltip.
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            return;

        // Tooltip levels appear after their delays; leaving stops these two pending coroutines
        // alone, so the element's own timers (the volcano's warm-up) go on.
        _tooltipLevel1 = this.InvokeActionWithDelay(() => ActiveLevel1(), InfoBulleV2.TimingLevel1);
        _tooltipLevel2 = this.InvokeActionWithDelay(() => ActiveLevel2(), InfoBulleV2.TimingLevel2);
    }
    public virtual void OnMouseExit()
    {
        // The bubble is hidden first, then both pending delays are stopped so neither stage
        // reopens it after the pointer has left.
        Singleton<InfoBulleV2>.Access.ToggleBubble(false);
        if (_tooltipLevel1 != null) StopCoroutine(_tooltipLevel1);
        if (_tooltipLevel2 != null) StopCoroutine(_tooltipLevel2);
    }
    public virtual void ActiveLevel1()
    {
        InfoBulleV2 info = Singleton<InfoBulleV2>.Access;
        info.ClearInfobulle();
        info.AddNewLine();
        info.AddCstShortText(() => LocalizationManager.Translate("Systemic", Name.ToString()), InfoBulleV2.FontType.GilroyBold, () => Color.white);
        info.AddHorizontalSpace(30, false);
        // Shows the heat at this position converted by PlayerTemperature in whole degrees, red
        // while active and blue otherwise.
        info.AddCstShortText(() => HeatManager.PlayerTemperature(Singleton<HeatManager>.Access.GetHeat(transform.position)).ToString("F0") + "°C", InfoBulleV2.FontType.TitiliumRegular, () => EquilibrageManager.GetColor(IsActif ? COLOR.RED : COLOR.BLUE), true);
        info.ToggleBubble();
    }

    public virtual void ActiveLevel2()
    {
        // The second stage shows the same content as the first here; subclasses can override it.
        ActiveLevel1();
    }
}
