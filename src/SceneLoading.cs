/*
 * Runs the loading screen. It shows a random localized tooltip, then loads in the background the
 * intro scene for a new game or the game scene otherwise. Activation of the loaded scene waits
 * until loading reaches 90% and the player presses any key.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Localization;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class SceneLoading : MonoBehaviour
{
    public TMP_Text Tooltip;
    public TMP_Text PressToContinue;
    public List<LocalizedString> TooltipsBDD;
    private void Start()
    {
        // The integer Random.Range excludes its maximum, so the index stays inside the list; an
        // empty TooltipsBDD makes the index lookup throw.
        Tooltip.text = UtilityClass.Translate(TooltipsBDD[Random.Range(0, TooltipsBDD.Count)]);
        PressToContinue.gameObject.SetActive(false);
        StartCoroutine(LoadAsynchOperation());
    }

    private IEnumerator LoadAsynchOperation()
    {
        // Waits one frame so the tooltip screen is drawn before loading begins.
        yield return null;
        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(Singleton<DataManager>.Access.IsNewGame ? "Intro" :
"Game");
        asyncOperation.allowSceneActivation = false;
        while (!asyncOperation.isDone)
        {
            // While allowSceneActivation is false, Unity holds progress at 0.9, and isDone only
            // turns true after activation is allowed, so 0.9 means "ready, waiting for the key".
            if (asyncOperation.progress >= 0.9f)
            {
                PressToContinue.gameObject.SetActive(true);
                if (Input.anyKeyDown)
                {
                    asyncOperation.allowSceneActivation = true;
                }
            }
            yield return null;
        }
    }
}
