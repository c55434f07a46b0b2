/*
 * Builds one upgrade entry per upgrade of an engine under Content, tracks which entry is selected,
 * and arms the install button for that entry. Initialize first clears earlier entries. It then
 * gives every entry the shared OnClickUpgradeAction, so a click on any entry calls back into
 * OnClickUpgrade here. Clicking the selected entry again deselects it. Clicking another entry
 * refreshes every entry's highlight, shows the install time, and shows the button only for an
 * uninstalled upgrade that the engine allows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using MimeRia.Engine;
using MimeRia.Character;
using EasyButtons;

public class ConstructionEngineUpgradesManager : MonoBehaviour
{
	[SerializeField] public UI_Menu_BTN_Controller InstallButton;
	[SerializeField] public GameObject RessourcePrefab;
	/// <summary>
	/// Resource entries spawned for the current selection; they are destroyed when the selection
	/// changes and in Clear.
	/// </summary>
	private List<GameObject> Ressources = new List<GameObject>();

	[SerializeField] public TMP_Text TimeText;
	[SerializeField] public TMP_Text Title;
	[SerializeField] public Image Symbol;
	[SerializeField] public Transform Content;
	[SerializeField] public GameObject UpgradePrefab;
	private List<GameObject> upgrades = new List<GameObject>();

	public ConstructionEngineInstallUpgrade CurrentUpgrade;
	public UnityAction<ConstructionEngineInstallUpgrade> OnClickUpgradeAction;

	private ConstructionEngineManager ConstructionEnginePanel;
	private ControllerEngine Engine;
	public void Initialize(ConstructionEngineManager constructionEnginePanel, ControllerEngine engine)
	{
		Engine = engine;
		ConstructionEnginePanel = constructionEnginePanel;
		// Clear runs first so entries built for a previous engine are destroyed and the install
		// button loses its old listener.
		Clear();
		// Nulling the delegate before adding keeps repeated Initialize calls from subscribing
		// OnClickUpgrade more than once.
		OnClickUpgradeAction = null;
		OnClickUpgradeAction += OnClickUpgrade;

		Title.text = engine.InteractableName;
		Symbol.sprite = engine.EngineSymbol;

		engine.Upgrades.ForEach(e =>
		{
			GameObject obj = Instantiate(UpgradePrefab, Content);
			obj.GetComponent<ConstructionEngineInstallUpgrade>().Initialize(constructionEnginePanel, e, engine, OnClickUpgradeAction);
			upgrades.Add(obj);
		});
	}

	public void Clear()
	{
		upgrades.ForEach(u => Destroy(u));
		upgrades.Clear();

		Ressources.ForEach(u => Destroy(u));
		Ressources.Clear();

		InstallButton.gameObject.SetActive(false);
		InstallButton.OnClick.RemoveAllListeners();
	}

	public void OnClickUpgrade(ConstructionEngineInstallUpgrade engine)
	{
		// The button is hidden and stripped on every click, so a listener from an earlier
		// selection can never pay for a different upgrade.
		InstallButton.gameObject.SetActive(false);
		InstallButton.OnClick.RemoveAllListeners();

		// Clicking the entry that is already selected toggles the selection off.
		if (engine == CurrentUpgrade)
		{
			CurrentUpgrade = null;
			ClearSelection();
			return;
		}

		Ressources.ForEach(u => Destroy(u));
		Ressources.Clear();

		CurrentUpgrade = engine;

		upgrades.ForEach(e =>
		{
			e.GetComponent<ConstructionEngineInstallUpgrade>().Refresh(e.GetComponent<ConstructionEngineInstallUpgrade>() == CurrentUpgrade);
		});

		TimeText.text = engine.UpgradeEngine.InstallLength.ToString() + "s";

		// Shown only when the upgrade is not yet installed and the engine reports it as
		// constructible.
		InstallButton.gameObject.SetActive(!engine.UpgradeEngine.Installed && Engine.UpgradeAvailableToConstruct(engine.UpgradeEngine));
		InstallButton.OnClick.AddListener(() =>
		{
			RessourceManager.Pay(engine.UpgradeEngine.InstallCost);
			// Progression is reset to 0 before the terminal switches to state index 1, so the
			// installation starts from zero.
			engine.UpgradeEngine.Progression.Value = 0;
			ConstructionEnginePanel.Terminal.SetStateByIndex(CharacterManager.Access.GetSelectedCharacter(), 1, true, false, -1, false).Invoke();
			PannelManager.Access.CloseCurrentPannel();
		});
    }

	public void ClearSelection()
    {
		InstallButton.gameObject.SetActive(false);
		InstallButton.OnClick.RemoveAllListeners();

		CurrentUpgrade = null;

		upgrades.ForEach(e =>
		{
			if (e.GetComponent<ConstructionEngineUpgrades>())
            {
				e.GetComponent<ConstructionEngineUpgrades>().Refresh(false);
			}
		});
	}

	public void OnDestroy()
	{
		OnClickUpgradeAction -= OnClickUpgrade;
	}
}
