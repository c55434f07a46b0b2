/*
 * Shows one installed engine in the upgrades list with its name and symbol, a row of installed
 * upgrade icons with tooltips, and blank entries for upgrades not yet installed. Initialize clears
 * earlier rows first, so the same object can be initialized again. Hovering highlights both the
 * row and the engine in the world, a click goes to the callback from Initialize, and the
 * localization button centers the camera on the engine's entrance and closes the panel.
 */
using System.Collections.Generic;
using System.Linq;
using EasyButtons;
using MimeRia.Camera;
using MimeRia.Engine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#pragma warning disable 649
public class ConstructionEngineUpgrades : MonoBehaviour
{
    public Image Background;
    public Color Base;
    public Color Hover;
    public GameObject BottBar;
    public Image RightBar;
    public Image Border;
    public Image Symbol;
    public GameObject UpgradePrefab;
    public TMPro.TMP_Text Title;
    public Transform Content;
    public GameObject LocalizationButton;

    private List<GameObject> upgrades = new List<GameObject>();

    public ControllerEngine Engine;
    
    private ConstructionEngineManager ConstructionEnginePanel;
    
    public UnityAction<ConstructionEngineUpgrades> OnClick;

    public void Initialize(ConstructionEngineManager constructionEnginePanel, ControllerEngine engine, UnityAction<ConstructionEngineUpgrades> onClick)
    {
        Clear();

        OnClick = onClick;
        Engine = engine;
        ConstructionEnginePanel = constructionEnginePanel;

        LocalizationButton.SetActive(true);

        Title.gameObject.SetActive(true);
        Title.text = engine.InteractableName;
        Symbol.sprite = engine.EngineSymbol;
        Symbol.color = Color.white;
        Border.color = Color.white;

        // The right bar is shown only when the engine has at least one upgrade.
        if (engine.Upgrades.Count > 0)
        {
            RightBar.gameObject.SetActive(true);
        }

        // Installed upgrades are placed first, then the others, each group in the engine's list
        // order.
        List<Upgrade> Installed = engine.Upgrades.Where(u => u.Installed).ToList();
        List<Upgrade> NotInstalled = engine.Upgrades.Where(u => !u.Installed).ToList();

        for (int i = 0; i < Installed.Count; i++)
        {
            GameObject upgradeObject = Instantiate(UpgradePrefab, Content);

            ToolTipsUISimple tooltip = upgradeObject.GetComponent<ToolTipsUISimple>();
            tooltip.useIcon = true;
            tooltip.useText = true;
            tooltip.useDescription = true;
            tooltip.iconSprite = Installed[i].Symbol;
            tooltip.textValues.text = Installed[i].Name;
            tooltip.descriptionValues.text = Installed[i].Description;

            upgradeObject.GetComponentsInChildren<Image>().ForEach(j => j.color = Color.white);
            upgradeObject.GetComponentsInChildren<Image>()[0].sprite = Installed[i].Symbol;
            
            // Index 1 of the images, inactive ones included, is switched on for all but the last
            // installed icon; e.g. three installed upgrades show it after the first two only.
            if (i < Installed.Count - 1)
            {
                upgradeObject.GetComponentsInChildren<Image>(true)[1].gameObject.SetActive(true);
            }

            upgrades.Add(upgradeObject);
        }

        for (int i = 0; i < NotInstalled.Count; i++)
        {
            // Upgrades that are not installed get a plain prefab copy with no tooltip or icon, and
            // are still tracked so Clear destroys them.
            GameObject upgradeObject = Instantiate(UpgradePrefab, Content);
            upgrades.Add(upgradeObject);
        }
    }

    public void OnClickLocalizationButton()
    {
        CameraController.Access.CenterCamera(Engine.Entrance.position, true);
        PannelManager.Access.CloseCurrentPannel();
    }

    public void OnPointerEnter()
    {
        Refresh(true, true);
        if (Engine != null)
        {
            // Requires the engine to carry a HighLightInteractable component.
            Engine.GetComponent<HighLightInteractable>().ActiveHightLight(true);
        }
    }

    public void OnPointerExit()
    {
        // On exit the row keeps the Base color only while it is the panel's current upgrade.
        Refresh(ConstructionEnginePanel != null && ConstructionEnginePanel.UpgradePanel.CurrentUpgrade == this);
        if (Engine != null)
        {
            Engine.GetComponent<HighLightInteractable>().ActiveHightLight(false);
        }
    }

    public void OnPointerClick()
    {
        OnClick?.Invoke(this);
    }


    public void Refresh(bool active, bool hover = false)
    {
        Background.color = active ? hover ? Hover : Base : UtilityClass.HexColor(0f, 0f, 0f, 0f);
    }

    public void Clear()
    {
        // Destroys every row this object created and empties the list so the next Initialize
        // starts fresh.
        upgrades.ForEach(u => Destroy(u));
        upgrades.Clear();
    }
}
