/*
 * Fills the install panel for one engine. Initialize shows the engine's name, description, symbol
 * and install length in seconds, and creates one upgrade icon with a tooltip per upgrade under
 * Content. OnClickInstall passes the engine's GameObject and the result of the terminal's
 * SetStateByIndex for the selected character to the room's EnableEnginePhantoms, then closes the
 * panel. Clear destroys the icons; Initialize runs it first, so repeated calls don't stack icons.
 */
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using MimeRia;
using MimeRia.Character;
using MimeRia.Engine;
using UnityEngine.Events;
using UnityEngine;
using TMPro;
using UnityEngine.UI;


public class ConstructionEngineInstallManager : MonoBehaviour
{
    public TMP_Text Title, InstallTime, Desc;
    public Image Symbol;
    public Transform Content;
    public GameObject InstallButton;
    ControllerEngine Engine;
    List<GameObject> upgrades = new List<GameObject>();
    public GameObject UpgradeSymbolPrefab;
    private ConstructionEngineManager ConstructionEnginePanel;

    public void Initialize(ConstructionEngineManager constructionEnginePanel, ControllerEngine engine, bool canBuild)
    {
        ConstructionEnginePanel = constructionEnginePanel;
        InstallButton.SetActive(canBuild);
        Clear();
        Engine = engine;
        Title.text = engine.InteractableName;
        Desc.text = engine.InteractableDescription;
        Symbol.sprite = engine.EngineSymbol;
        InstallTime.text = engine.InstallLength.ToString()+"s";

        engine.Upgrades.ForEach(u => {
            
            GameObject g = Instantiate(UpgradeSymbolPrefab,Content);
            // Upgrades that have no RefController are bound to this engine; ones already bound
            // keep their controller.
            if (u.RefController == null)
                u.RefController = engine;
            g.GetComponent<Image>().sprite = u.Symbol;
            g.GetComponent<ToolTipsUISimple>().iconSprite = u.Symbol;
            g.GetComponent<ToolTipsUISimple>().textValues.text = u.Name;
            g.GetComponent<ToolTipsUISimple>().descriptionValues.text = u.Description;
            upgrades.Add(g);
        });
    }

    public void OnClickInstall()
    {
        // SetStateByIndex is evaluated as an argument, so it runs before EnableEnginePhantoms;
        // Initialize must run first, or Engine and ConstructionEnginePanel are unset.
        ConstructionEnginePanel.Terminal.GetRoom.EnableEnginePhantoms(true, Engine.gameObject,
            ConstructionEnginePanel.Terminal.SetStateByIndex(CharacterManager.Access.GetSelectedCharacter(), 0, true, false, -1, false, true));
        PannelManager.Access.CloseCurrentPannel();
    }

    public void Clear()
    {
        upgrades.ForEach(u=>Destroy(u));
        upgrades.Clear();
    }
}
