/*
 * Drives one task-list row. Initialize stores the task config and description, shows the
 * translated text, clears TaskComplete and draws the unchecked state. HighLight switches between
 * green with a check mark and white with a square.
 */
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

public class UI_ItemTaskListController : MonoBehaviour
{
    [SerializeField] Image Toggle;
    [SerializeField] TMP_Text Text;
    [SerializeField] Color Green;
    [SerializeField] Sprite Carre;
    [SerializeField] Sprite CheckMark;
    LocalizedString refDescription;

    public UI_TaskListManager.TaskListConfig RefTaskConfig;

    public CustomBool TaskComplete;

    public void Initialize(UI_TaskListManager.TaskListConfig refTaskConfig, LocalizedString description)
    {
        TaskComplete.Value = false;
        refDescription = description;
        RefTaskConfig = refTaskConfig;
        Text.text = description.Translate();
        // HighLight always plays the click sound, so it also plays here during initialization.
        HighLight(false);
    }

    [EasyButtons.Button]
    public void HighLight(bool value)
    {
        Toggle.color = value ? Green : Color.white;
        Toggle.sprite = value ? CheckMark : Carre;
        Text.color = value ? Green : Color.white;
        RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnClick");

    }
}
