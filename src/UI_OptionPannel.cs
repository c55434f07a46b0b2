/*
 * Pause and options menu. Initialize binds an action to each option button, and must run before
 * any clicks do anything. Each open method swaps the sub-panels by SetActive, so at most one of
 * options, save and load is left visible.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using DG.Tweening;
using EasyButtons;

public class UI_OptionPannel : MonoBehaviour
{
    public UI_PannelOptionButton Setting, EndMission, Resume, RestartMission, loadButton, saveButton, saveAsButton, exitButton;
    public GameObject MainMenu, MasterOptions, OptionPannel, loadPanel, savePanel;

    public void Initialize()
    {
        Setting.Initialize((delegate { OpenOptionPannel(true); }));
        Resume.Initialize((delegate { Singleton<PannelManager>.Access.CloseCurrentFrontPannel(true); }));
        // SaveToLoad is cleared before returning to the main menu, so no save is picked up there.
        EndMission.Initialize((delegate { Singleton<DataManager>.Access.SaveToLoad = ""; UnityEngine.SceneManagement.SceneManager.LoadScene("Main menu"); }));
        RestartMission.Initialize((delegate { ReloadScene(); }));

        loadButton.Initialize((delegate { LoadButtonClick(true); }));
        saveButton.Initialize((delegate { SaveButtonClick(); }));
        saveAsButton.Initialize((delegate { SaveAsButtonClick(true); }));
        exitButton.Initialize(() => QuitGame());
    }

    private void QuitGame()
    {
        Application.Quit();
    }

    public void SaveButtonClick()
    {
        // The completion callback shows a confirmation popup that destroys itself when it is
        // answered.
        Singleton<DataManager>.Access.SaveInFile(Singleton<DataManager>.Access.IsNewGame && Singleton<DataManager>.Access.SaveToLoad == "" ? "" : Singleton<DataManager>.Access.SaveToLoad, (() =>
        {
            GameObject popup = Instantiate(Singleton<DataManager>.Access.confirmPanelPrefab, transform);
            popup.GetComponent<ConfirmPanelController>().Init(
                Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "SAVE_POPUP_TITLE"),
                Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "SAVE_POPUP_DESC"), (UnityAction<bool>)(callback =>
                {
                    Destroy(popup);
                }), false, false, Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "LOAD_PANEL_CONFIRM"));
        }), true);
    }

    /// <summary>
    /// True shows only the save panel, hiding the options and load panels.
    /// </summary>
    public void SaveAsButtonClick(bool value)
    {
        OptionPannel.SetActive(!value);
        savePanel.SetActive(value);
        loadPanel.SetActive(!value);
    }

    /// <summary>
    /// True shows only the load panel, hiding the options and save panels.
    /// </summary>
    public void LoadButtonClick(bool value)
    {
        OptionPannel.SetActive(!value);
        savePanel.SetActive(!value);
        loadPanel.SetActive(value);
    }

    /// <summary>
    /// The EasyButtons attribute also lets this be run from the inspector.
    /// </summary>
    [Button]
    public void OpenOptionPannel(bool value)
    {
        MainMenu.SetActive(!value);
        MasterOptions.SetActive(!value);
        // The load panel is hidden when options open; the save panel is not touched here.
        loadPanel.SetActive(!value);
        OptionPannel.SetActive(value);
    }

    public void ReloadScene()
    {
        // The restart goes through the LoadingScreen scene instead of reloading the current scene
        // directly.
        UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingScreen");
    }
}
