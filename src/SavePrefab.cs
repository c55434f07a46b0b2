/*
 * One row of the save list. Init fills the labels, keeps the file name and the refresh callback,
 * and wires both buttons. The main button saves under the row's displayed name and then runs the
 * callback. The delete button opens a localized confirmation panel; on confirm, that panel deletes
 * the save file and its meta file, then hides the row.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class SavePrefab : MonoBehaviour
{
    public TextMeshProUGUI _saveNameDesc;
    public TextMeshProUGUI _timePlayedDesc;
    public TextMeshProUGUI _lastPlayedDesc;
    public TextMeshProUGUI _versionDesc;
    public Button mainButton;
    public Button deleteButton;
    private string _fileName;
    private UnityAction cb;

    private void OnClickSavePrefab()
    {
        // Saves under the displayed save name, not under _fileName.
        Singleton<DataManager>.Access.SaveInFile(_saveNameDesc.text, () => { cb.Invoke(); }, false);
    }

    public void Init(string fileName, string saveName, string timePlayed, string lastPlayed, string version, UnityAction callback)
    {
        cb = callback;
        _saveNameDesc.text = saveName;
        _timePlayedDesc.text = timePlayed;
        _lastPlayedDesc.text = lastPlayed;
        _versionDesc.text = version;
        _fileName = fileName;
        // Listeners are added here and never removed, so calling Init twice on the same row would
        // make each click run its handler twice.
        mainButton.onClick.AddListener(OnClickSavePrefab);
        deleteButton.onClick.AddListener(OnClickDelete);
    }

    private void OnClickDelete()
    {
        // The popup is parented six levels up the hierarchy, so the row must sit at least six
        // levels deep; changing the prefab nesting moves the popup or makes a parent lookup return
        // null.
        GameObject popup = Instantiate(Singleton<DataManager>.Access.confirmPanelPrefab, transform.parent.parent.parent.parent.parent.parent);
        popup.GetComponent<ConfirmPanelController>().Init(LocalizationManager.Access.GetLocalizedText("MainUI", "LOAD_PANEL_DELETE_LOAD_NAME"), LocalizationManager.Access.GetLocalizedText("MainUI", "LOAD_PANEL_DELETE_LOAD_DESC"), delegate
        {
            // The meta file's name is the save file's name with "meta" appended. The row is only
            // deactivated, not destroyed, and the list's callback is not run here; the next
            // UpdateUI removes the row.
            System.IO.File.Delete(DataManager.GetSavePath() + _fileName);
            System.IO.File.Delete(DataManager.GetSavePath() + _fileName + "meta");
            gameObject.SetActive(value: false);
            Destroy(popup);
        }, false, false, LocalizationManager.Access.GetLocalizedText("MainUI", "LOAD_PANEL_CONFIRM"), LocalizationManager.Access.GetLocalizedText("Setting menu", "CONTROLS_CANCEL"));
    }
}
