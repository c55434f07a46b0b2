/*
 * Keeps two GameObject groups and the Twitch manager's mode flag in step with one on/off state.
 * Each click flips the stored flag and passes it to RefreshToggle, which shows one group, hides
 * the other and writes the same value to TwitchModeOn.
 */
using System.Collections.Generic;
using UnityEngine;
using EasyButtons;
using UnityEngine.EventSystems;

public class BouttonTwitchToggle : UI_HelpBubble
{   
    public bool _toggle;

    public List<GameObject> On;
    public List<GameObject> Off;

    void Start()
    {
        // Start resets to off whatever the serialized value was, so the first click turns the mode
        // on.
        _toggle = false;
        RefreshToggle(false);
    }
    [Button]
    public void RefreshToggle(bool active)
    {
        foreach (var obj in On)
        {
            obj.SetActive(active);
        }
        foreach (var obj in Off)
        {
            obj.SetActive(!active);
        }
        Singleton<TwitchManager>.Access.TwitchModeOn = active;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);

        _toggle = !_toggle;

        RefreshToggle(_toggle);
    }

    public void RefreshInputField(string value)
    {
        Singleton<TwitchManager>.Access.RefreshClient(value, "--- CONNECTED ---");
    }

    public void LogTwitchChannel()
    {
        Singleton<TwitchManager>.Access.SendMessageToChannel("---- CONNECTED ----");
    }

}
