/*
 * Shows the list of save files in a panel and writes new saves. Each time the panel is enabled, or
 * a save changes, UpdateUI destroys the existing rows and asks DataManager to reload its file
 * lists. It then spawns one SavePrefab per file, newest first, and passes each row the callback so
 * the row can trigger another refresh. OnDisable removes the rows and unhooks UpdateUI from the
 * callback.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using TMPro;
using System.Linq;
using System;
using System.IO;
using UnityEngine.UI;

public class SaveManager : MonoBehaviour
{
    public GameObject savePrefab;
    public List<GameObject> listSavePrefab;
    private DataManager dm;
    public Transform spawnTransform;
    public TMP_InputField inputText;
    public UnityAction callback;


    private void Awake()
    {
        dm = Singleton<DataManager>.Access;
    }

    private void OnEnable()
    {
        // UpdateUI is added here and removed in OnDisable, so the callback holds it once for each
        // period the panel is active.
        callback += UpdateUI;

        UpdateUI();
    }

    private void UpdateUI()
    {
        listSavePrefab.ForEach(x => Destroy(x));
        listSavePrefab.Clear();
        Singleton<DataManager>.Access.ReloadSave();
        if (dm.fileInfo.Count == 0)
        {
            return;
        }
        // Meta files and save files are paired by index, so fileMeta[i] must describe fileSave[i].
        // The row's file name comes from the save list, while the displayed data comes from the
        // matching meta file.
        List<Tuple<string, Dictionary<string, object>>> list = dm.fileMeta.Select((FileInfo f, int i) =>
        {
            return new Tuple<string, Dictionary<string, object>>(dm.fileSave[i].Name, dm.LoadFromFile(f.Name));
        }).ToList();
        // Comparing tuple2 with tuple1 sorts newest first: a save dated yesterday is listed above
        // one from last week. DateTime.Parse throws if a SaveDate cannot be parsed.
        list.Sort((Tuple<string, Dictionary<string, object>> tuple1, Tuple<string, Dictionary<string, object>> tuple2) => DateTime.Parse((string)tuple2.Item2["SaveDate"]).CompareTo(DateTime.Parse((string)tuple1.Item2["SaveDate"])));
        list.ForEach(delegate (Tuple<string, Dictionary<string, object>> val)
        {
            GameObject gameObject = Instantiate(savePrefab, spawnTransform);
            // Meta data without a SaveVersion entry shows "?" as the version.
            gameObject.GetComponent<SavePrefab>().Init(val.Item1, (string)val.Item2["SaveName"], (string)val.Item2["SaveTime"], (string)val.Item2["SaveDate"], val.Item2.ContainsKey("SaveVersion") ? ((string)val.Item2["SaveVersion"]) : "?", callback);
            listSavePrefab.Add(gameObject);
        });
    }

    public void OnClickSave()
    {
        if (inputText.text != null)
        {
            Singleton<DataManager>.Access.SaveInFile(inputText.text, delegate
            {
                UpdateUI();
            }, false);
            // The list is refreshed immediately, and again when SaveInFile invokes its callback.
            UpdateUI();
        }
    }

    private void OnDisable()
    {
        listSavePrefab.ForEach(x => Destroy(x));
        listSavePrefab.Clear();
        callback -= UpdateUI;
    }
}
