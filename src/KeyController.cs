/*
 * Shows and edits one binding of an input action. Awake loads the saved overrides into the input
 * asset, finds the action by actionName and shows the display name of binding indexBinding's
 * control. A click opens a KeyPanelController for that binding; when it validates a path, the path
 * is shown, the overrides are written to the controls file and the InputManager is told of the new
 * bind.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.Events;

public class KeyController : MonoBehaviour
{
    public TextMeshProUGUI keyText;
    public TextMeshProUGUI altText;

    public InputActionAsset inputs; 
    public bool hasAltKey;
    public Button keyButton;
    public Button altButton;
    public GameObject keyPanel;

    public string keyName;
    public string altName;

    public int actionsMapsIndex;
    public int actionsIndex;
    public int actionKeyIndex;
    public int actionAltKeyIndex;
    public string actionName;
    public InputAction currentInputAction;
    public int indexBinding;

    private System.Action<string> onValidatePanel;

    void Awake()
    {
        keyButton.onClick.AddListener(OnClickKeyButton);
        altButton.onClick.AddListener(OnClickAltButton);

        onValidatePanel = OnValidatePanel;


        // Overrides are loaded before the lookup so the key shown includes earlier rebinds rather
        // than only the asset's defaults.
        var overrides = Singleton<JsonManager>.Access.ReadFile(Singleton<JsonManager>.Access.settingsControlsFileName);
        inputs.LoadBindingOverridesFromJson(overrides);

        currentInputAction = inputs.FindAction(actionName);
        keyName = currentInputAction.bindings[indexBinding].effectivePath;
        UpdateDisplayText();

    }

    void UpdateDisplayText()
    {
        keyText.text = InputSystem.FindControl(keyName).displayName;
    }

    void OnClickKeyButton()
    {
        // The panel is parented six levels up, so this depends on the row's place in the
        // hierarchy.
        var temp = Instantiate(keyPanel, transform.parent.parent.parent.parent.parent.parent);
        temp.GetComponent<KeyPanelController>().Init(onValidatePanel, inputs, currentInputAction, indexBinding);
    }

    void OnValidatePanel(string text)
    {
        keyName = text;
        UpdateDisplayText();
        // All overrides of the input asset are saved together, so one rebind rewrites the whole
        // controls file.
        Singleton<JsonManager>.Access.WriteFile(Singleton<JsonManager>.Access.settingsControlsFileName, inputs.SaveBindingOverridesAsJson());
        Singleton<InputManager>.Access.OnNewBind();
    }

    void OnClickAltButton()
    {

    }
}
