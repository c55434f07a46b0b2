/*
 * Fills the load-game list from the save files each time the panel is enabled, and empties it when
 * the panel is disabled. OnEnable reloads save data from DataManager, reads each save's metadata,
 * orders saves newest first, and spawns one LoadPrefab row per save. LoadLastPlayed asks for
 * confirmation and then loads the most recent save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LoadManager : MonoBehaviour
{
    public GameObject loadPrefab;
    public List<GameObject> listLoadPrefab;
    private DataManager dm;
    public Transform spawnTransform;
    
    private void Awake()
    {
        dm = Singleton<DataManager>.Access;
    }

    public void LoadLastPlayed()
    {
        GameObject popup = Instantiate(Singleton<DataManager>.Access.confirmPanelPrefab, transform.parent);
        popup.GetComponent<ConfirmPanelController>().Init(Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "LOAD_PANEL_CONFIRM_LOAD_NAME"), Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "LOAD_PANEL_CONFIRM_LOAD_DESC"),
            callback =>
            {
                // On confirm, loads the save DataManager reports as last played, then removes the
                // popup.
                Singleton<DataManager>.Access.LoadWithReloading(Singleton<DataManager>.Access.GetLastPlayedSaveFile());
                Destroy(popup);
            }, false, false, Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "LOAD_PANEL_CONFIRM"), Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "CONTROLS_CANCEL"));

    }

    private void OnEnable()
    {
        // Reloads first so the file lists reflect saves made or deleted since the last opening.
        Singleton<DataManager>.Access.ReloadSave();
        // With no save files, no rows are created.
        if (dm.fileInfo.Count == 0)
            return;
        //list of files
        var tuples = dm.fileMeta.Select((f, i) => new Tuple<string, Dictionary<string, object>>(dm.fileSave[i].Name, dm.LoadFromFile(f.Name))).ToList();
        // Trie les éléments en fonction de la date (la plus récente en premier)
        tuples.Sort((tuple1, tuple2) => DateTime.Parse((string)tuple2.Item2["SaveDate"]).CompareTo(DateTime.Parse((string)tuple1.Item2["SaveDate"])));
        // The name from fileSave and the metadata from fileMeta are paired by index, so both lists
        // must be in the same order. DateTime.Parse reads SaveDate using the current culture.
        tuples.ForEach(val =>
        {
            var load = Instantiate(loadPrefab, spawnTransform);
            // A save whose metadata has no SaveVersion shows "?", which the row then treats as a
            // version mismatch.
            load.GetComponent<LoadPrefab>().Init(gameObject, val.Item1, (string)val.Item2["SaveName"], (string)val.Item2["SaveTime"], (string)val.Item2["SaveDate"],
            val.Item2.ContainsKey("SaveVersion") ? (string)val.Item2["SaveVersion"] : "?");
            // Rows are tracked here so OnDisable can destroy them, and reopening never duplicates
            // entries.
            listLoadPrefab.Add(load);
        });

    }

    private void OnDisable()
    {
        listLoadPrefab.ForEach(x => Destroy(x));
        listLoadPrefab.Clear();
    }
    
}
