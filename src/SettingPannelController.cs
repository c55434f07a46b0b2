/*
 * Drives the settings menu: tracks which of four option groups is current and which scene hosts
 * the menu, and asks questions through instantiated confirm panels. Rows edit JsonManager's
 * tmpSettingsData; BackFromOptions compares it with settingsData and, on a difference, lets the
 * player keep or drop the changes before closing. ResetOptions restores the current group from
 * defaults after confirmation, and UpdateCurrentPanel rebuilds only the visible group.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization.Settings;

public class SettingPannelController : Singleton<SettingPannelController>
{
    public List<GameObject> InstanciedOption;

    [SerializeField] private UI_GroupOptionBoutton gameGroup;
    [SerializeField] private UI_GroupOptionBoutton controlsGroup;
    [SerializeField] private UI_GroupOptionBoutton videoGroup;
    [SerializeField] private UI_GroupOptionBoutton audioGroup;

    public Panel currentPanel;
    public Scene currentScene;

    void Start()
    {
        UpdateCurrentPanel();
    }
    
    /// <summary>
    /// Indexes follow the Panel order: 0 GAME, 1 CONTROLS, 2 VIDEO, 3 AUDIO; nothing is redrawn
    /// here.
    /// </summary>
    public void ChangeCurrentPanel(int currentIndex)
    {
        currentPanel = (Panel)currentIndex;
    }

    public void ClearInstancedOptions()
    {
        foreach (var go in InstanciedOption)
            Destroy(go);

        InstanciedOption.Clear();
    }


    /// <summary>
    /// The panel goes under this object's parent and always gets localized labels for both buttons,
    /// so both show. The callback gets true from confirm and false from leave; without a countdown,
    /// cancel closes the panel without calling back.
    /// </summary>
    public void ConfirmOptions(string panelName, string panelText, UnityAction<bool> callback, bool activeLeaveButton = false, bool activeCountDown = false)
    {
        Instantiate(
            Singleton<DataManager>.Access.confirmPanelPrefab, 
            transform.parent).GetComponent<ConfirmPanelController>().Init(
                panelName, 
                panelText, 
                callback, 
                activeLeaveButton, 
                activeCountDown,
                Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "LOAD_PANEL_CONFIRM"),
                Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "CONTROLS_CANCEL")
        );
    }
    public void BackFromOptions()
    {
        // Compare decides whether the working copy holds unsaved changes; if not, the menu closes
        // without asking.
        if(!Singleton<JsonManager>.Access.settingsData.Compare(Singleton<JsonManager>.Access.tmpSettingsData))
        {
            // The final true shows the leave button, so the player can keep, drop, or cancel,
            // which only closes the prompt and leaves the menu open with changes pending.
            ConfirmOptions(Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "CONFIRM_PANEL_BACK_TITLE"), Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "CONFIRM_PANEL_BACK_DESC"), delegate (bool callback) {
                if (callback)
                {
                    // Keeping: the saved settings become a new SettingsData built from the working
                    // copy, and sound, locale and banks are reapplied before it is written to the
                    // settings file.
                    Singleton<JsonManager>.Access.settingsData = new SettingsData(Singleton<JsonManager>.Access.tmpSettingsData);
                    
                    MELRONIA.Options.InitSoundsSettings();
                    // Picks the locale whose upper-cased culture name equals the language name;
                    // with no match FirstOrDefault yields null.
                    LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales.Where(l => l.Identifier.CultureInfo.Name.ToUpper() == Singleton<JsonManager>.Access.settingsData.game.language.ToString()).FirstOrDefault();
                    Singleton<MELRONIA.BanksManager>.Access?.ActualiseBanks();
                    

                    Singleton<JsonManager>.Access.WriteFile(Singleton<JsonManager>.Access.settingsFileName, Singleton<JsonManager>.Access.settingsData);
                }
                else
                {
                    // Dropping: the working copy is rebuilt from the saved settings, and display
                    // mode and resolution are set back from them.
                    Singleton<JsonManager>.Access.tmpSettingsData = new SettingsData(Singleton<JsonManager>.Access.settingsData);
                    SettingsData.SetDisplayMode(SettingsData.GetFullScreenMode(Singleton<JsonManager>.Access.settingsData.video.fullScreenMode));
                    SettingsData.SetResolution(Singleton<JsonManager>.Access.settingsData.video);
                }

                // In both cases the graphics settings are reapplied and the menu returns to the
                // GAME group before closing.
                Singleton<SettingsManager>.Access.UpdateFPS();
                Singleton<SettingsManager>.Access.UpdateDirectionalShadow();
                Singleton<SettingsManager>.Access.UpdatePunctualShadow();
                Singleton<SettingsManager>.Access.UpdateAreaShadow();
                Singleton<SettingsManager>.Access.UpdateFog();
                Singleton<SettingsManager>.Access.UpdateBloom();
                Singleton<SettingsManager>.Access.UpdateChromaticAberration();
                Singleton<SettingsManager>.Access.UpdateAmbientOcclusion();
                Singleton<SettingsManager>.Access.UpdateSSGI();
                Singleton<SettingsManager>.Access.UpdateMSAA();

                ChangeCurrentPanel(0);
                SetSelected();
                UpdateCurrentPanel();
                
                // In the main menu the whole parent is hidden after a refresh; in game the master
                // options return and only this panel hides.
                if(currentScene == Scene.MainMenu)
                {
                    Singleton<MainMenuManager>.Access.RefreshMenuFromXML();
                    transform.parent.gameObject.SetActive(false);
                    return;
                }
                
                transform.parent.GetComponent<UI_OptionPannel>().MasterOptions.SetActive(true);
                transform.gameObject.SetActive(false);

            }, true);

            return;
        }

        if(currentScene == Scene.Game)
        {
            transform.parent.GetComponent<UI_OptionPannel>().MasterOptions.SetActive(true);
            transform.gameObject.SetActive(false);
        }
        else
        {
            transform.parent.gameObject.SetActive(false);
        }
        ChangeCurrentPanel(0);
        SetSelected();
        UpdateCurrentPanel();
        
    }

    public void ResetOptions()
    {
        // Only a confirmation acts: audio, game and video take the default section into the
        // working copy, controls empties the saved controls file, then the group is rebuilt.
        ConfirmOptions(Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "CONFIRM_PANEL_RESET_TITLE"), Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "CONFIRM_PANEL_RESET_DESC"), delegate (bool callback) {
            if (callback)
            {
                switch (currentPanel)
                {
                    case Panel.AUDIO:
                        Singleton<JsonManager>.Access.tmpSettingsData.audio = Singleton<JsonManager>.Access.defaultSettingsData.audio;
                        MELRONIA.Options.InitSoundsSettings();
                        break;
                    case Panel.CONTROLS:
                        Singleton<JsonManager>.Access.WriteFile(Singleton<JsonManager>.Access.settingsControlsFileName, "");
                        break;
                    case Panel.GAME:
                        Singleton<JsonManager>.Access.tmpSettingsData.game = Singleton<JsonManager>.Access.defaultSettingsData.game;
                        break;
                    case Panel.VIDEO:
                        Singleton<JsonManager>.Access.tmpSettingsData.video = Singleton<JsonManager>.Access.defaultSettingsData.video;
                        break;
                }
                UpdateCurrentPanel();
            }
        });
    }
    
    /// <summary>
    /// Flags only the current group as selected.
    /// </summary>
    public void SetSelected()
    {
        switch (currentPanel)
        {
            case Panel.AUDIO:
                audioGroup.selected = true;
                controlsGroup.selected = false;
                gameGroup.selected = false;
                videoGroup.selected = false;
                break;
            case Panel.CONTROLS:
                audioGroup.selected = false;
                controlsGroup.selected = true;
                gameGroup.selected = false;
                videoGroup.selected = false;
                break;
            case Panel.GAME:
                audioGroup.selected = false;
                controlsGroup.selected = false;
                gameGroup.selected = true;
                videoGroup.selected = false;
                break;
            case Panel.VIDEO:
                audioGroup.selected = false;
                controlsGroup.selected = false;
                gameGroup.selected = false;
                videoGroup.selected = true;
                break;
        }
    }

    public void UpdateCurrentPanel()
    {
        switch (currentPanel)
        {
            case Panel.AUDIO:
                audioGroup.UpdateOptionGroup();
                break;
            case Panel.CONTROLS:
                controlsGroup.UpdateOptionGroup();
                break;
            case Panel.GAME:
                gameGroup.UpdateOptionGroup();
                break;
            case Panel.VIDEO:
                videoGroup.UpdateOptionGroup();
                break;
        }
    }



    public enum Panel
    {
        GAME,
        CONTROLS,
        VIDEO,
        AUDIO,
    }

    public enum Scene
    {
        MainMenu,
        Game,
    }
}
