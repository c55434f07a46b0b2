/*
 * Runs one interactive rebind of a single binding and lets the player apply or cancel it.
 * KeyController calls Init right after instantiating the panel, so the action, binding index and
 * callback are set before Start wires the buttons, loads localized texts and starts listening for
 * a key. The captured path is kept in newPath, and if another binding already uses it, a confirm
 * panel offers to swap the keys.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class KeyPanelController : MonoBehaviour
{
    public BouttonEventBox applyButton;
    public BouttonEventBox keyButton;
    public BouttonEventBox cancelButton;

    private int _actionKeyIndex;
    private TextMeshProUGUI keyText;
    private bool endCheck;
    private string beginingString;
    
    
    private InputActionAsset _inputs;

    InputActionRebindingExtensions.RebindingOperation m_Rebind;
    public InputAction currentInputAction;
    public int bindingIndex;
    
    private System.Action<string> _onValidatePanel;

    string existText;
    string waitingText;

    string newPath;
    void Start()
    {

        keyText = keyButton.GetComponentInChildren<TextMeshProUGUI>();
        beginingString = keyText.text;
        applyButton.OnClickEvent.AddListener(OnClickApplyButton);
        cancelButton.OnClickEvent.AddListener(OnClickCancelButton);
        keyButton.OnClickEvent.AddListener(OnClickKeyButton);

        existText = Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "CONTROLS_PANEL_EXIST");
        waitingText = Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "CONTROLS_PANEL_WAITING");

        keyText.text = waitingText;
        OnClickKeyButton();
    }

    public void Init(System.Action<string> onValidatePanel, InputActionAsset inputs, InputAction cInput, int cIndexBinding)
    {
        _onValidatePanel = onValidatePanel;
        currentInputAction = cInput;
        bindingIndex = cIndexBinding;
        _inputs = inputs;

    }


    /// <summary>
    /// While waiting, apply and key buttons are disabled; the key button returns on completion,
    /// apply only once a binding is applied. The action stays disabled until the rebind completes
    /// or is cancelled.
    /// </summary>
    void OnClickKeyButton()
    {
        applyButton.Disabled(true);
        keyButton.Disabled(true);

        currentInputAction.Disable();
        keyText.text = waitingText;

        // Mouse controls are ignored and Escape cancels, so Escape itself cannot be bound here.
        m_Rebind = currentInputAction.PerformInteractiveRebinding(bindingIndex)
                    .WithControlsExcluding("<Mouse>")
                    .WithCancelingThrough("<Keyboard>/escape")
                    .OnComplete(r =>
                    {
                        currentInputAction.Enable();
                        m_Rebind.Dispose();
                        keyButton.Disabled(false);
                        UpdateDisplayText();
                    })
                        .OnCancel(
                        r =>
                        {
                            currentInputAction.Enable();
                            m_Rebind.Dispose();
                        })
                    .OnApplyBinding((op, path) =>
                    {
                        // Supplying OnApplyBinding replaces the default apply step, so nothing is
                        // bound until this handler calls ApplyBindingOverride.
                        newPath = path;
                        InputControl lastControl = InputSystem.FindControl(newPath);
                        // Scans every binding of every map for one whose effective path equals the
                        // new path; if several match, the last scanned wins, and its index is
                        // found on its own action through the control the path resolves to.
                        int lastBindingIndex = -1;
                        InputAction lastInputAction = null;
                        _inputs.actionMaps.ToList().ForEach(m =>
                        {
                            m.actions.ToList().ForEach(a =>
                            {
                                a.bindings.ToList().ForEach(b =>
                                {
                                    if (b.effectivePath == path)
                                    {
                                        lastInputAction = m.FindAction(b.action);
                                        lastBindingIndex = lastInputAction.GetBindingIndexForControl(lastControl);
                                    }
                                });
                            });
                        });

                        if(lastInputAction != null && lastBindingIndex != -1)
                        {
                            // On a clash nothing is applied yet: only if the player confirms does
                            // the other binding take this binding's current path and this one take
                            // the new path, swapping the keys before the panel applies and closes.
                            // Refusing leaves no override and apply disabled.
                            Singleton<SettingPannelController>.Access.ConfirmOptions(Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "CONFIRM_PANEL_WARNING_TITLE"), Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "CONFIRM_PANEL_WARNING_DESC"), delegate (bool callback)
                            {
                                if (callback)
                                {
                                    if (lastInputAction != null && lastBindingIndex != -1)
                                    {
                                        lastInputAction.ApplyBindingOverride(lastBindingIndex, currentInputAction.bindings[bindingIndex].effectivePath);
                                    }
                                    currentInputAction.ApplyBindingOverride(bindingIndex, newPath);
                                    applyButton.Disabled(false);
                                    OnClickApplyButton();
                                }
                            });
                            return;
                        }
                        // Without a clash the path is applied at once and apply enabled, but
                        // nothing is saved until OnClickApplyButton.
                        currentInputAction.ApplyBindingOverride(bindingIndex, newPath);
                        applyButton.Disabled(false);

                    })
                    .Start();
    }

    /// <summary>
    /// Needs a path already captured in newPath.
    /// </summary>
    void UpdateDisplayText()
    {
        keyText.text = InputSystem.FindControl(newPath).displayName;
    }

    void OnClickApplyButton()
    {

        // KeyController stores the path and saves the overrides, then the open group is rebuilt so
        // other rows show a swapped key.
        _onValidatePanel(newPath);
        Singleton<SettingPannelController>.Access.UpdateCurrentPanel();
        Destroy(gameObject);
    }

    void OnClickCancelButton()
    {
        if (m_Rebind.started)
        {
            m_Rebind.Cancel();
        }
        // A key taken but not applied is given back, so the next apply does not save it.
        _inputs.LoadBindingOverridesFromJson(Singleton<JsonManager>.Access.ReadFile(Singleton<JsonManager>.Access.settingsControlsFileName));
        Destroy(gameObject);
    }
}
