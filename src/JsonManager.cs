/*
 * Keeps the player's settings in JSON files under Application.persistentDataPath and applies the
 * saved language. Awake fills settingsData from config.json, writing machine-detected defaults
 * first if the file is missing; Start then snapshots it into tmpSettingsData and waits for
 * localization before selecting the locale.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Serialization;


public class JsonManager : Singleton<JsonManager>
{
    #region Class property

    public string settingsFileName = "config.json";
    public string settingsControlsFileName = "config_controls.json";

    public SettingsData settingsData;
    public SettingsData tmpSettingsData;
    public SettingsData defaultSettingsData;

    #endregion

    #region Constructor or Init function

    public override void Awake()
    {
        base.Awake();
        settingsData = new SettingsData();
        defaultSettingsData = new SettingsData();
        defaultSettingsData.Init();
        
        ReadFile(settingsFileName, defaultSettingsData, out settingsData);
    }


    void Start()
    {
        StartCoroutine(InitializeLanguage());
        // A separate copy that can be edited and compared with settingsData through Compare.
        tmpSettingsData = new SettingsData(settingsData);
    }

    #endregion

    #region Public utility function

    public void ReadFile<T>(string fileName, T defaultData, out T data)
    {
        var path = Application.persistentDataPath + "/" + fileName;
        data = default;

        if (File.Exists(path))
        {
            var jsonString = File.ReadAllText(path);
            data = JsonUtility.FromJson<T>(jsonString);
        }
        else
        {
            // With no file, the defaults are written and the method recurses once, so the second
            // call finds the file and deserializes it.
            WriteFile(fileName, defaultData);
            ReadFile(fileName, defaultData, out data);
        }
    }

    public string ReadFile(string fileName)
    {
        var path = Application.persistentDataPath + "/" + fileName;

        // A missing file yields an empty string, not null.
        var fileData = string.Empty;

        if (File.Exists(path))
        {
            fileData = File.ReadAllText(path);
        }

        return fileData;
    }

    public void WriteFile<T>(string fileName, T data)
    {
        var path = Application.persistentDataPath + "/" + fileName;

        string jsonString = string.Empty;

        // Strings are written verbatim; any other value goes through JsonUtility, pretty-printed.
        if (data is string)
        {
            jsonString = data.ToString();
        }
        else
        {
            jsonString = JsonUtility.ToJson(data, true);
        }

        File.WriteAllText(path, jsonString);
    }

    #endregion
    private IEnumerator InitializeLanguage()
    {
        yield return LocalizationSettings.InitializationOperation;
        // (int)language indexes the available locales, so EN = 0 selects the first one in that
        // list.
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[(int)settingsData.game.language];
    }
}
