/*
 * Logs the input field's text and sends a numbered test message to the channel on each click; the
 * counter starts at zero in Start, so the first click sends TEST 1.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class ButtonTestTwitch : UI_HelpBubble
{
    [SerializeField] private TMP_InputField InputField;
    [SerializeField] private BouttonTwitchToggle ToggleBtn;

   private int test;

    void Start()
    {
        test = 0;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);

        Debug.Log(InputField.text);
        test++;

        Singleton<TwitchManager>.Access.SendMessageToChannel("--- TEST " + test + " ---");
    }

}
