/*
 * One row in the load list: it shows a save's name, play time, date and version, and loads or
 * deletes that save after a confirmation popup. Init must run first, since it stores the file name
 * and the load panel and wires both buttons. A confirmed load reloads DataManager's save list,
 * loads the file and hides the load panel. A confirmed delete removes the save file and its meta
 * file and hides the row.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadPrefab : MonoBehaviour
{
    public TextMeshProUGUI _saveNameDesc;
    public TextMeshProUGUI _timePlayedDesc;
    public TextMeshProUGUI _lastPlayedDesc;
    public TextMeshProUGUI _versionDesc;
    public Button mainButton;
    public Button deleteButton;
    private string _fileName;
    private GameObject Load;

    private void OnClickLoad()
    {
        // The popup is placed on the sixth ancestor of the row, so the row must sit at least that
        // deep in the hierarchy.
        GameObject popup = Instantiate(Singleton<DataManager>.Access.confirmPanelPrefab, transform.parent.parent.parent.parent.parent.parent);
        popup.GetComponent<ConfirmPanelController>().Init(Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "LOAD_PANEL_CONFIRM_LOAD_NAME"), Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "LOAD_PANEL_CONFIRM_LOAD_DESC"),
            callback =>
            {
                // Versions are compared through the displayed text, so a row that shows "?" always
                // takes the warning path unless DataManager.version is itself "?".
                if (_versionDesc.text != Singleton<DataManager>.Access.version)
                {
                    // The first popup is destroyed and the same captured variable is reassigned.
                    // The inner callback therefore destroys the second popup.
                    Destroy(popup);
                    popup = Instantiate(Singleton<DataManager>.Access.confirmPanelPrefab, transform.parent.parent.parent.parent.parent.parent);
                    popup.GetComponent<ConfirmPanelController>().Init(Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "LOAD_PANEL_CONFIRM_LOAD_NAME"), Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "LOAD_PANEL_CONFIRM_LOAD_VERSION_DESC"),
                        a =>
                        {
                            Singleton<DataManager>.Access.ReloadSave();
                            Singleton<DataManager>.Access.LoadWithReloading(_fileName);
                            Load.SetActive(false);
                            Destroy(popup);
                        }, false, false, Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "LOAD_PANEL_CONFIRM"), Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "CONTROLS_CANCEL"));
                    return;
                }
                Singleton<DataManager>.Access.ReloadSave();
                Singleton<DataManager>.Access.LoadWithReloading(_fileName);
                Load.SetActive(false);
                Destroy(popup);

            }, false, false, Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "LOAD_PANEL_CONFIRM"), Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "CONTROLS_CANCEL"));
    }

    /// <summary>
    /// Each call adds another click listener, so Init is expected once per row, right after
    /// LoadManager creates it.
    /// </summary>
    public void Init(GameObject load, string fileName, string saveName, string timePlayed, string lastPlayed, string version)
    {
        Load = load;
        _saveNameDesc.text = saveName;
        _timePlayedDesc.text = timePlayed;
        _lastPlayedDesc.text = lastPlayed;
        _versionDesc.text = version;
        _fileName = fileName;
        mainButton.onClick.AddListener(OnClickLoad);
        deleteButton.onClick.AddListener(OnClickDelete);
    }

    private void OnClickDelete()
    {
        GameObject popup = Instantiate(Singleton<DataManager>.Access.confirmPanelPrefab, transform.parent.parent.parent.parent.parent.parent);
        popup.GetComponent<ConfirmPanelController>().Init(Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "LOAD_PANEL_DELETE_LOAD_NAME"), Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "LOAD_PANEL_DELETE_LOAD_DESC"),
            callback =>
            {
                // The meta file is the save name with "meta" appended; for example, "slot1" pairs
                // with "slot1meta".
                File.Delete(DataManager.GetSavePath() + _fileName);
                File.Delete(DataManager.GetSavePath() + _fileName + "meta");
                // The row is only hidden; LoadManager destroys it when the list is disabled.
                gameObject.SetActive(false);
                Destroy(popup);
            }, false, false, Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "LOAD_PANEL_CONFIRM"), Singleton<LocalizationManager>.Access.GetLocalizedText("Setting menu", "CONTROLS_CANCEL"));
    }
    
}
