/*
 * Drives the main menu scene. On start it reapplies the stored graphics and sound settings,
 * selects the locale that matches the saved language, hands the continue and load buttons to
 * DataManager and reloads the save list. The menu canvas stays hidden until localization has
 * finished initializing. Button handlers then either load another scene, open an external page, or
 * store new-game state on DataManager before loading the loading screen. A new game goes straight
 * to the loading screen in Twitch mode; otherwise the difficulty panel is shown first.
 */
using System.Collections;
using System.Linq;
using System.Xml.Linq;
using EasyButtons;
using FMODUnity;
using MELRONIA;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.VFX;
using MimeRia.Character;
using TMPro;

public class MainMenuManager : Singleton<MainMenuManager>
{
    [SerializeField] GameObject GameObjectSetting;
    [SerializeField] GameObject continueButton;
    [SerializeField] GameObject loadButton;
    [SerializeField] Transform ParentPannel;
    [SerializeField] UI_Difficulty_pannel DifficultyPannel;
    [SerializeField] private TMP_Text Title;
    [SerializeField] private TMP_Text Welcome;
    [SerializeField] private TMP_Text msgsVersion;
    [SerializeField] private TMP_Text ButtonNewVersionTxt;
    [SerializeField] private TMP_Text MsgMarketing;
    [SerializeField] GameObject ButtonNewVersion;

    [SerializeField] GameObject ButtonKKBB;
    [SerializeField] GameObject ButtonDiscord;

    [SerializeField] GameObject ButtonSteam;

    public GameObject MenuCanva;


    [SerializeField] private SettingPannelController settingPannel;
    /// <summary>
    /// Loads the loading screen only when ProfileManager reports a first game; otherwise it does
    /// nothing.
    /// </summary>
    public void LaunchGameIfNewGame()
    {
        if (ProfileManager.IsFirstGame)
            SceneManager.LoadScene("LoadingScreen");
    }

    protected override void Start()
    {
        base.Start();
        // Clears any tutorial-skip flag left on DataManager, so the tutorial stays enabled until
        // SkipTutoriel(true) is called.
        SkipTutoriel(false);
        Cursor.lockState = CursorLockMode.Confined;
        // Restores normal time flow in case the previous scene changed the time scale, since
        // anything driven by scaled time would otherwise stay slowed or frozen in the menu.
        Time.timeScale = 1f;
        Singleton<SettingsManager>.Access.UpdateResolution();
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

        Options.InitSoundsSettings();

        // Locales are matched by upper-casing the culture name and comparing it with the language
        // enum's name, so culture "fr" matches Language.FR, but a culture "fr-FR" becomes "FR-FR"
        // and does not. If nothing matches, FirstOrDefault yields null, and that null is what gets
        // assigned as the selected locale.
        Locale tmp =
        LocalizationSettings.AvailableLocales.Locales.Where(l =>
        l.Identifier.CultureInfo.Name.ToUpper() == Singleton<JsonManager>.Access.settingsData.game.language.ToString()).FirstOrDefault();

        LocalizationSettings.SelectedLocale = tmp;
        Singleton<DataManager>.Access.continueButton = continueButton;
        Singleton<DataManager>.Access.loadButton = loadButton;
        Singleton<DataManager>.Access.ReloadSave();
        // The canvas is hidden here and shown again by MenuLanch, so no menu text appears before
        // localization is ready.
        MenuCanva.SetActive(false);
        StartCoroutine(MenuLanch());
    }
    private IEnumerator MenuLanch()
    {
        // Waits for the localization system's initialization operation to complete before the
        // canvas is shown and the title is filled.
        yield return LocalizationSettings.InitializationOperation;
        MenuCanva.SetActive(true);
        RefreshMenuFromXML();
    }

    public void RefreshMenuFromXML()
    {
        // Only builds the title from DataManager.version; for example, version "0.4" gives
        // "mimeria demo build V0.4". No XML is read here.
        Title.text = $"mimeria demo build V{Singleton<DataManager>.Access.version}";
    }

    public void NewGame()
    {
        // In Twitch mode the difficulty is fixed at level 0, the difficulty panel is skipped, and
        // any save name to load is cleared before the loading screen opens.
        if (Singleton<TwitchManager>.Access.TwitchModeOn)
        {
            Singleton<DataManager>.Access.CurrentDifficultyLvl = 0;
            Singleton<DataManager>.Access.IsNewGame = true;
            Singleton<DataManager>.Access.SaveToLoad = "";
            SceneManager.LoadScene("LoadingScreen");
        }
        else
            DifficultyPannel.gameObject.SetActive(true);
    }

    public void OpenCredits()
    {
        SceneManager.LoadScene("Credits");
    }

    public void Exit()
    {
        Application.Quit();
    }

    public void OpenDiscord()
    {
        Application.OpenURL("https://discord.gg/placeholder-invite");
    }

    public void OpenSteam()
    {
        Application.OpenURL("https://store.steampowered.com/app/STEAM_APP_ID/");
    }

    public void OpenWebSiteDrarilia()
    {
        Application.OpenURL("http://game-site.example/");
    }

    public void OpenReportBug()
    {
        Application.OpenURL("https://discord.gg/placeholder-bug-report");
    }

    public void OpenTwitchDoc()
    {
        // Only EN and FR open a page; any other language leaves this click without effect.
        switch (Singleton<JsonManager>.Access.settingsData.game.language)
        {
            case SettingsData.Language.EN:
                Application.OpenURL("http://game-site.example/share/twitch-en.html");
                break;
            case SettingsData.Language.FR:
                Application.OpenURL("http://game-site.example/share/twitch-fr.html");
                break;
            default:
                break;
        }
    }

    public void SkipTutoriel(bool value)
    {
        Singleton<DataManager>.Access.TutorielSkipped = value;
    }

    /// <summary>
    /// Editor-button helper. It downloads the XML synchronously on every call and picks the
    /// language: the current setting when languageTag is empty, otherwise languageTag. It then
    /// returns the text of the first element named tag under any element named after that language.
    /// First throws when no such element exists.
    /// </summary>
    [Button]
    public string GetXMLBalise(string tag, string languageTag = "")
    {
        XElement menuFromversion = XElement.Load("http://game-site.example/mainMenu/mainMenu.xml");
        var lang = languageTag == "" ? Singleton<JsonManager>.Access.settingsData.game.language.ToString() : languageTag;
        return menuFromversion.Descendants(lang).Descendants(tag).First().Value;
    }

    public bool CheckURL(string url)
    {
        return System.Uri.TryCreate(url, System.UriKind.Absolute, out System.Uri uriResult) && (uriResult.Scheme == System.Uri.UriSchemeHttp || uriResult.Scheme == System.Uri.UriSchemeHttps);
    }
}
