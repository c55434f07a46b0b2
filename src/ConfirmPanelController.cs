using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
/// <summary>
/// Controller class for Confirm Panel
/// </summary>
public class ConfirmPanelController : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI titleText;

    [SerializeField]
    private TextMeshProUGUI countDownText;

    [SerializeField]
    private TextMeshProUGUI descriptionText;

    [SerializeField]
    private TextMeshProUGUI firstButtonText;

    [SerializeField]
    private TextMeshProUGUI secondButtonText;

    [SerializeField]
    private BouttonEventBox applyButton;

    [SerializeField]
    private BouttonEventBox cancelButton;

    [SerializeField]
    private BouttonEventBox leaveButton;


    /// <summary>
    /// Init the confirm panel
    /// </summary>
    /// <param name="panelName"> The name to display </param>
    /// <param name="panelText"> The Text Description display </param>
    /// <param name="callback"> Callback when the player ack or not the choice</param>
    /// <param name="activeLeaveButton"> If the leave button is active</param>
    /// <param name="activeCountDown"> If the count down is active</param>
    public void Init(string panelName, string panelText, UnityAction<bool> callback, bool activeLeaveButton = false, bool activeCountDown = false, string firstButtonName = "", string secondButtonName = "")
    {
        titleText.text = panelName;
        descriptionText.text = panelText;
        if (firstButtonName != "")
        {
            firstButtonText.text = firstButtonName;
        }

        if(secondButtonName != "")
        {
            secondButtonText.text = secondButtonName;
        }

        leaveButton.gameObject.SetActive(activeLeaveButton);
        // The apply and cancel buttons show only when a label is given, so an empty label hides
        // the button and leaves its default text untouched.
        applyButton.gameObject.SetActive(firstButtonName != "");
        cancelButton.gameObject.SetActive(secondButtonName != "");

        // Listeners are added, never removed, so each Init on the same instance stacks another
        // callback; the panel is meant to be used once and destroyed.
        applyButton.OnClickEvent.AddListener(delegate { OnClickApply(callback); });
        leaveButton.OnClickEvent.AddListener(delegate { OnClickLeave(callback); });

        if (activeCountDown)
        {
            countDownText.gameObject.SetActive(true);
            // With a countdown, cancel reports false to the caller like leave does; without one it
            // only closes the panel and the callback is never called.
            cancelButton.OnClickEvent.AddListener(delegate { OnClickLeave(callback); });
            // Ten seconds; when it runs out the callback gets false, so an unanswered dialog
            // counts as a refusal.
            StartCoroutine(CountDown(countDownText, 10, callback));
            return;
        }
        cancelButton.OnClickEvent.AddListener(OnClickCancel);
        
    }

    /// <summary>
    /// Function called when the Apply Button is clicked
    /// </summary>
    /// <param name="callback"> The callback to confirm or not the choice</param>
    void OnClickApply(UnityAction<bool> callback)
    {
        callback.Invoke(true);
        Destroy(gameObject);

    }

    /// <summary>
    /// Function called when the Cancel Button is clicked
    /// </summary>
    void OnClickCancel()
    {
        Destroy(gameObject);
    }
    
    /// <summary>
    /// Function called when the Leave Button is clicked
    /// </summary>
    /// <param name="callback"> The callback to confirm or not the choice</param>
    void OnClickLeave(UnityAction<bool> callback)
    {
    
        callback.Invoke(false);
        Destroy(gameObject);
    }
    
    /// <summary>
    /// Count Down Coroutine
    /// </summary>
    /// <param name="textBox"></param>
    /// <param name="countDown"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    IEnumerator CountDown(TextMeshProUGUI textBox, float countDown, UnityAction<bool> callback)
    {
        float timeLeft = countDown;
        while (timeLeft > 0)
        {
            yield return new WaitForEndOfFrame();
            // Time.deltaTime follows Time.timeScale, so with the game paused at scale zero the
            // countdown does not advance.
            timeLeft -= Time.deltaTime;
            if (timeLeft > 0)
            {
                // The shown value is truncated, so 9.7 seconds left displays as 9 and the last
                // second displays as 0.
                textBox.text = ((int)timeLeft).ToString();
            }
            else
            {
                textBox.text = "0";
                callback.Invoke(false);
                // Destroying the object stops this coroutine, so the loop does not run again after
                // the callback.
                Destroy(gameObject);
            }
        }
    }
}
