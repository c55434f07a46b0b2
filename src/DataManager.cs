/*
 * Keeps game state in string-keyed dictionaries and writes it to numbered binary save files in the
 * Saves folder, each paired with a meta file holding name, date, play time and version. ReloadSave
 * scans the folder into name-sorted lists of meta and save files, which the other methods index in
 * parallel. SaveInFile settles on a name and checks it against every meta file, then either asks
 * before overwriting, overwrites directly, or writes a new numbered slot through FinalSave. Every
 * DataMonoBehavior in DataClass gets Save(this) before a write, and the list is emptied when
 * scenes load or unload. Loading reads both dictionaries back through a binder that limits which
 * types may be built, then switches to the loading screen.
 */
using System;
using System.Collections.Generic;
using EasyButtons;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using TMPro;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class DataManager : Singleton<DataManager>
{
    /// <summary>
    /// Game data written to a .pioneers file. SaveInFile clears it before the DataClass objects
    /// save into it, and LoadWithReloading replaces it with what a save file holds.
    /// </summary>
    public Dictionary<string, object> GenericDictionnary { get; set; } = new Dictionary<string, object>();
    /// <summary>
    /// Receives SaveName, SaveDate, SaveTime and SaveVersion for the .pioneersmeta file. SaveExist,
    /// SaveInFile and GetLastPlayedSaveFile also overwrite it with each meta file they read while
    /// scanning.
    /// </summary>
    public Dictionary<string, object> MetaDictionnary { get; set; } = new Dictionary<string, object>();
    public List<GameCharDataSave> CharData;
    public int CurrentDifficultyLvl;

    public bool IsNewGame;
    public bool TutorielSkipped;
    /// <summary>
    /// Name of the save last written or loaded. SaveInFile compares it with the requested name when
    /// that name is taken and saving is forced.
    /// </summary>
    public string SaveToLoad;

    public string version;

    public enum SaveError
    {
        SUCCESS,
        ERROR_SAME_NAME,
        ERROR_MISSING_SAVE,
        ERROR_MISSING_META,
    }

    #region save data
    [Serializable]
    public class GameCharDataSave
    {
        public CharDesignData CharSO;
        public bool SelectedForGame;
    }
    #endregion

    /// <summary>
    /// Filled by ReloadSave. FinalSave and the overwrite path of SaveInFile assume that fileMeta[i]
    /// and fileSave[i] belong to the same save.
    /// </summary>
    public List<FileInfo> fileInfo;
    public List<FileInfo> fileMeta;
    public List<FileInfo> fileSave;
    DirectoryInfo directoryInfo;

    public GameObject continueButton;
    public GameObject loadButton;

    public GameObject confirmPanelPrefab;

    #region generic data storage
    public List<DataMonoBehavior> DataClass; // a alimenter avec des données persistantes.

    [Button]
    public ControllerInteractable FindInteractableByID(string id)
    {
        // IsSubclassOf skips an entry whose type is exactly ControllerInteractable. The first
        // derived entry with a matching PersistanceID is returned, or null when none matches.
        return (DataClass.FindAll((s) => s.GetType().IsSubclassOf(typeof(ControllerInteractable))).Find((s) => (s as ControllerInteractable).PersistanceID == id) as ControllerInteractable);
    }

    #endregion
    /// <summary>
    /// The meta extension is the save extension plus "meta", so appending "meta" to a save file
    /// name gives its meta file: "Save2.pioneers" becomes "Save2.pioneersmeta".
    /// </summary>
    const string saveExtMetaName = ".pioneersmeta";
    const string saveExtName = ".pioneers";

    public override void Awake()
    {
        base.Awake();
        fileInfo = new List<FileInfo>();
        fileMeta = new List<FileInfo>();
        fileSave = new List<FileInfo>();

        if (!IsNewGame && fileMeta.Count > 0)
            GenericDictionnary = LoadFromFile(GetLastPlayedSaveFile());

        // add an action executed when a scene was fully loaded.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            // Objects from the previous scene are dropped so that later saves only call Save on
            // objects added after the scene change.
            DataClass.Clear();
        };
    }

    protected override void Start()
    {   
        base.Start();

        // check folder _Saves_
        if (!Directory.Exists(GetSavePath()))
            Directory.CreateDirectory(GetSavePath());
        // ReloadSave reads directoryInfo, so it only works once this line has run.
        directoryInfo = new DirectoryInfo(GetSavePath());
        ReloadSave();
    }

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        // add an action executed when a scene was fully unloaded.
        SceneManager.sceneUnloaded += (scene) =>
        {
            DataClass.Clear();
        };
    }

    /// <summary>
    /// Update save file variables
    /// </summary>
    /// <returns>false : new save and Continue button desactivated</returns>
    public bool ReloadSave()
    {
        // Sorted by name, so that fileMeta[i] and fileSave[i] are the same save on every system.
        fileInfo = directoryInfo.GetFiles().OrderBy(f => f.Name, StringComparer.Ordinal).ToList();
        // FileInfo.Extension includes the dot, so "Save3.pioneersmeta" goes to fileMeta and
        // "Save3.pioneers" to fileSave.
        fileMeta = fileInfo.Where(s => s.Extension == saveExtMetaName).ToList();
        fileSave = fileInfo.Where(s => s.Extension == saveExtName).ToList();

        // The folder also holds the profile file, so only save files count.
        if (fileSave.Count is 0) // check if we have any saves
        {
            // we set continue false since no saves exist
            if (continueButton != null)
                continueButton.SetActive(false);
            if(loadButton != null)
                loadButton.SetActive(false);

            return false;
        }

        return true;
    }

    public string GetLastPlayedSaveFile()
    {
        Dictionary<DateTime, string> dicoDateTime = new Dictionary<DateTime, string>();

        for (int i = 0; i < fileMeta.Count; i++)
        {
            MetaDictionnary = LoadFromFile(fileMeta[i].Name);
            // "Save3.pioneersmeta" maps to "Save3.pioneers". Two metas with the same date keep the
            // later name. The date string was written with the "G" format, so it parses back under
            // the same culture.
            dicoDateTime[DateTime.Parse((string)MetaDictionnary["SaveDate"])] = fileMeta[i].Name.Replace("meta", "");
        }

        // Picks the save whose date lies nearest to now in either direction. With no meta files
        // First throws InvalidOperationException.
        return dicoDateTime.OrderBy(t => Math.Abs((t.Key - DateTime.Now).Ticks)).First().Value;
    }

    #region Saving
    #region save with permition
    /// <summary>
    /// Final part of save creation
    /// </summary>
    void FinalSave(string fileName, int saveCount)
    {
        //save variables
        foreach (var i in DataClass)
        {
            i.Save(this);
        }

        SaveToLoad = fileName; // change the save to load for new value

        MetaDictionnary["SaveName"] = fileName;
        MetaDictionnary["SaveDate"] = DateTime.Now.ToString("G");
        MetaDictionnary["SaveTime"] = UI_PreAlphaFPSDisclamer.Access.GameTimeHourMinute();
        MetaDictionnary["SaveVersion"] = version;


        BinaryFormatter bf = new BinaryFormatter();

        // Writes over the existing pair of files at saveCount, so the save keeps its slot number.
        FileStream file = File.Create(GetSavePath() + fileSave[saveCount].Name);
        try
        {
            bf.Serialize(file, GenericDictionnary);
        }
        catch (SerializationException e)
        {
            // The error is only logged. The meta file is still written below, and any exception
            // from that second Serialize is not caught here.
            Debug.LogError("Error when Serialize GenericDictionnary : \n" + e.Message + e.StackTrace);
        }

        file.Close();

        file = File.Create(GetSavePath() + fileMeta[saveCount].Name);
        bf.Serialize(file, MetaDictionnary);
        file.Close();
    }

    /// <summary>
    /// Final part of save creation
    /// </summary>
    void FinalSave(string fileName)
    {
        // Refreshes fileMeta so that GetHighestSave sees every slot already on disk.
        ReloadSave();

        //save variables
        foreach (var i in DataClass)
        {
            i.Save(this);
        }

        MetaDictionnary["SaveName"] = fileName;
        MetaDictionnary["SaveDate"] = DateTime.Now.ToString("G");
        MetaDictionnary["SaveTime"] = UI_PreAlphaFPSDisclamer.Access.GameTimeHourMinute();
        MetaDictionnary["SaveVersion"] = version;

        int saveCount = 0;
        // With metas Save0 and Save2 on disk, GetHighestSave returns 3, so the new files are
        // Save3.pioneers and Save3.pioneersmeta. With no metas the slot is 0.
        if (fileMeta.Count > 0)
            saveCount = GetHighestSave();

        BinaryFormatter bf = new BinaryFormatter();

        FileStream file = File.Create(GetSavePath() + "Save" + saveCount + saveExtName);
        try
        {
            bf.Serialize(file, GenericDictionnary);
        }
        catch (SerializationException e)
        {
            Debug.LogError("Error when Serialize GenericDictionnary : \n" + e.Message + e.StackTrace);
        }

        file.Close();

        file = File.Create(GetSavePath() + "Save" + saveCount + saveExtMetaName);
        bf.Serialize(file, MetaDictionnary);
        file.Close();

        SaveToLoad = fileName;
    }

    int GetHighestSave()
    {
        int nb = 0;
        fileMeta.ForEach((f) =>
        {
            // "Save7.pioneersmeta" gives "Save7", then 7. A meta file not named "Save" plus a
            // number makes int.Parse throw FormatException.
            int fileNumber = int.Parse(Path.GetFileNameWithoutExtension(f.Name).Replace("Save", ""));
            if (nb < fileNumber)
            {
                nb = fileNumber;
            }
        });

        return nb + 1;
    }
    #endregion

    public bool SaveExist(string fileName)
    {
        if (ReloadSave())
        {
            for (int i = 0; i < fileMeta.Count; i++)
            {
                // Each meta read replaces MetaDictionnary. The scan stops at the first SaveName
                // equal to fileName.
                MetaDictionnary = LoadFromFile(fileMeta[i].Name);
                if ((string)MetaDictionnary["SaveName"] == fileName)
                {
                    return (true);
                }
            }
        }
        return false;
    }

    [Button]
    public void SaveInFile(string fileName, UnityAction cb, bool forceSave = false)
    {
        // Both dictionaries start empty, so the file holds only what the DataClass objects put
        // back in during FinalSave.
        GenericDictionnary.Clear();
        MetaDictionnary.Clear();

        string currentFile = string.Empty;
        if (fileName == "")
            fileName = "MimeRia";

        // Finds the first free numbered suffix. If "MimeRia1" and "MimeRia2" exist, count ends at
        // 3.
        int count = 1;
        while (SaveExist(fileName + count))
        {
            count++;
        }

        // Only the default name gets the counter, as in "MimeRia3". A name the player typed is
        // kept as it is.
        if (fileName == "MimeRia")
            fileName += count;

        if (ReloadSave())
        {
            int index = -1;
            //Check if the file already exist
            for (int i = 0; i < fileMeta.Count; i++)
            {
                MetaDictionnary = LoadFromFile(fileMeta[i].Name);
                // If several metas carry this name, the last one in sorted order sets currentFile
                // and index.
                if ((string)MetaDictionnary["SaveName"] == fileName)
                {
                    currentFile = fileSave[i].Name;
                    index = i;
                }
            }

            if (index != -1) // file name already exist
            {
                if (forceSave)
                {
                    // Overwriting the current save deletes its pair of files, then writes under
                    // the next free slot number.
                    if (fileName == SaveToLoad)
                    {
                        File.Delete(GetSavePath() + currentFile);
                        File.Delete(GetSavePath() + currentFile + "meta");
                        FinalSave(fileName);
                    }
                    else if (fileMeta.Count() > 0)
                    {
                        // Drops the last character and appends the number of meta files: "Base1"
                        // with three metas becomes "Base3".
                        fileName = fileName.Remove(fileName.Length - 1);
                        FinalSave(fileName + fileMeta.Count().ToString());
                    }

                    ReloadSave();
                    cb();
                    return;
                }

                // Without forceSave the player confirms first, and nothing is written until the
                // callback runs.
                var popup = Instantiate(confirmPanelPrefab, UiManager.Access.transform);
                popup.GetComponent<ConfirmPanelController>().Init(LocalizationManager.Access.GetLocalizedText("MainUI", "SAVE_PANEL_CONFIRM_OVERWRITE_TITLE"), LocalizationManager.Access.GetLocalizedText("MainUI", "SAVE_PANEL_CONFIRM_OVERWRITE_DESC"), (callback) =>
                {
                    if (callback)
                    {
                        File.Delete(GetSavePath() + currentFile);
                        File.Delete(GetSavePath() + currentFile + "meta");
                        // Reuses the slot at index, so the deleted file names are written again.
                        FinalSave(fileName, index);

                        ReloadSave();
                        cb();
                    }

                    // The popup is destroyed whether or not the player confirmed, but cb runs only
                    // after a confirmed save.
                    Destroy(popup);
                },
                firstButtonName: LocalizationManager.Access.GetLocalizedText("MainUI", "LOAD_PANEL_CONFIRM"),
                secondButtonName: LocalizationManager.Access.GetLocalizedText("Setting menu", "CONTROLS_CANCEL"));
            }
            else // no file with that name already
            {
                FinalSave(fileName);
                ReloadSave();
                cb();
            }
        }
        else // no save yet
        {
            FinalSave(fileName);
            ReloadSave();
            cb();
        }
    }
    #endregion

    #region loading
    public Dictionary<string, object> LoadFromFile(string fileName)
    {
        Dictionary<string, object> myNewDico = new Dictionary<string, object>();

        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new SaveBinder();
        // File.Open with FileMode.Open throws FileNotFoundException when the name is not in the
        // Saves folder.
        FileStream file = File.Open(GetSavePath() + fileName, FileMode.Open);

        myNewDico.Clear();
        // The binder is consulted for each type in the stream, so a disallowed type stops the
        // whole load with a SerializationException.
        Dictionary<string, object> newDico = (Dictionary<string, object>)bf.Deserialize(file);
        file.Close();

        return newDico;
    }

    [Button]
    public void LoadWithReloading(string filename)
    {
        IsNewGame = false;

        GenericDictionnary = LoadFromFile(filename);

        // filename is a save file name such as "Save2.pioneers", so appending "meta" gives its
        // paired meta file.
        MetaDictionnary = LoadFromFile(filename + "meta");
        SaveToLoad = (string)MetaDictionnary["SaveName"];


        DataClass.Clear();
        // DataClass is emptied before the scene change so that objects of the old scene take no
        // part in later saves.
        SceneManager.LoadScene("LoadingScreen");
    }
    #endregion

    public static string GetSavePath()
    {
        // The trailing slash lets callers append a bare file name.
        return Application.persistentDataPath + "/Saves/";
    }

    /// <summary>
    /// Only lets a save file build the kinds of values that the game saves: numbers, texts, the
    /// game's own types and the collections that hold them.
    /// </summary>
    private sealed class SaveBinder : SerializationBinder
    {
        /// <summary>
        /// Matched against generic type definitions. A Dictionary is serialized along with its
        /// comparer, which is why the comparer definitions are listed.
        /// </summary>
        private static readonly HashSet<string> AllowedGenerics = new HashSet<string>
        {
            "System.Nullable`1", "System.Collections.Generic.List`1", "System.Collections.Generic.Dictionary`2",
            "System.Collections.Generic.KeyValuePair`2", "System.Collections.Generic.GenericEqualityComparer`1",
            "System.Collections.Generic.EnumEqualityComparer`1", "System.Collections.Generic.ObjectEqualityComparer`1",
            "System.Tuple`2", "System.Tuple`3", "System.Tuple`4"
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Type.GetType returns null for a name it cannot resolve, and that case is rejected
            // the same way as a disallowed type.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type != null && Allowed(type))
                return type;
            throw new SerializationException("Type not allowed in a save: " + typeName);
        }

        private static bool Allowed(Type type)
        {
            // Arrays follow their element type: int[] passes because int is primitive.
            if (type.IsArray)
                return Allowed(type.GetElementType());
            if (type.IsGenericType)
                return AllowedGenerics.Contains(type.GetGenericTypeDefinition().FullName) && type.GetGenericArguments().All(Allowed);
            // decimal and DateTime are neither primitive nor listed, so they fail unless they sit
            // in DataManager's own assembly, which they do not.
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(object) || type.Assembly == typeof(DataManager).Assembly;
        }
    }
}
