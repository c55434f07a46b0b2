/*
 * Builds the upgrades list for the terminal's room: one initialized row per installed engine, then
 * one blank row per empty slot, and tracks which row is selected. Selecting a row opens the
 * upgrade manager for that engine, hides the install manager and clears category selections in the
 * construction panel; selecting it again closes the upgrade manager. The construction panel passed
 * in must already have its Terminal set.
 */
using System.Collections.Generic;
using System.Linq;
using MimeRia.Engine;
using MimeRia.Slot;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

#pragma warning disable 649
public class ConstructionEnginesUpgradesPanel : MonoBehaviour
{
    public GameObject ConstructionEngineUpgradesPrefab;
    public Transform Content;

    List<GameObject> engines = new List<GameObject>();
    
    public ConstructionEngineUpgrades CurrentUpgrade;

    public UnityAction<ConstructionEngineUpgrades> OnClickUpgradeAction;

    ConstructionEngineManager ConstructionEnginePanel;

    public void Initialize(ConstructionEngineManager constructionEnginePanel)
    {
        // Initialize can run again; old entries are destroyed first. The click handler is removed
        // before it is added, so repeated calls do not stack it.
        Clear();

        OnClickUpgradeAction -= OnClickUpgrade;
        OnClickUpgradeAction += OnClickUpgrade;
        ConstructionEnginePanel = constructionEnginePanel;

        List<ControllerEngine> interactables =
            constructionEnginePanel.Terminal.GetRoom.SlotsRoom.Where(s => s.InstalledEngine != null).Select(s => s.InstalledEngine).ToList();

        // Empty slots only yield a list of nulls, used solely to count placeholder rows.
        List<ControllerEngine> emptyInteractables =
            constructionEnginePanel.Terminal.GetRoom.SlotsRoom.Where(s => s.InstalledEngine == null).Select(s => s.InstalledEngine).ToList();

        for (int i = 0; i < interactables.Count; i++)
        {
            GameObject upgradeObject = Instantiate(ConstructionEngineUpgradesPrefab, Content);
            upgradeObject.GetComponent<ConstructionEngineUpgrades>().Initialize(constructionEnginePanel, interactables[i], OnClickUpgradeAction);

            engines.Add(upgradeObject);
        }

        for (int i = 0; i < emptyInteractables.Count; i++)
        {
            GameObject upgradeObject = Instantiate(ConstructionEngineUpgradesPrefab, Content);
            engines.Add(upgradeObject);
        }

        // Hides the fifth image in the last row's hierarchy, which is the only row when there is
        // one; with no rows nothing is hidden.
        if (engines.Count == 1)
        {
            engines[0].GetComponentsInChildren<Image>()[4].gameObject.SetActive(false);
        }
        else if (engines.Count > 1)
        {
            engines[engines.Count-1].GetComponentsInChildren<Image>()[4].gameObject.SetActive(false);
        }
    }

    public void Clear()
    {
        engines.ForEach(u => Destroy(u));
        engines.Clear();
    }

    public void OnClickUpgrade(ConstructionEngineUpgrades engine)
    {
        // Clicking the selected row again deselects it, hides the upgrade manager and clears it.
        if (engine == CurrentUpgrade)
        {
            CurrentUpgrade = null;
            ConstructionEnginePanel.UpgradeManager.gameObject.SetActive(false);
            ConstructionEnginePanel.UpgradeManager.Clear();
            return;
        }

        CurrentUpgrade = engine;

        // Recolors every row, Base for the chosen one and transparent for the rest.
        engines.ForEach(e => e.GetComponent<ConstructionEngineUpgrades>().Refresh(e.GetComponent<ConstructionEngineUpgrades>() == CurrentUpgrade));
        ConstructionEnginePanel.UpgradeManager.gameObject.SetActive(true);
        // The install manager is cleared and hidden so only the upgrade view stays open, and
        // clearing the category selections stops both lists from showing a selection at once.
        ConstructionEnginePanel.InstallManager.Clear();
        ConstructionEnginePanel.InstallManager.gameObject.SetActive(false);
        ConstructionEnginePanel.UpgradeManager.Initialize(ConstructionEnginePanel, engine.Engine);
        ConstructionEnginePanel.ClearAllSelection();
    }

    public void ClearSelection()
    {
        CurrentUpgrade = null;
        engines.ForEach(e => e.GetComponent<ConstructionEngineUpgrades>().Refresh(false));
    }

    public void OnDestroy()
    {
        // Unhooks the handler that Initialize added.
        OnClickUpgradeAction -= OnClickUpgrade;
    }
}
