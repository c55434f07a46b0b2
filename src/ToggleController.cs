/*
 * On/off toggle with a help bubble: Refresh sets the state, shows Symbol only when on and invokes
 * callback, while a click flips the state and reports it through OnClick.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UtilityClass;

public class ToggleController : UI_HelpBubble
{
    public Image background;
    public Image Symbol;
    public BoolEvent OnClick;
    public UnityEvent callback;

    private bool _state;

    public void Refresh(bool isToggle)
    {
        _state = isToggle;
        Symbol.gameObject.SetActive(isToggle);
        callback?.Invoke();
    }
    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        _state = !_state;
        OnClick(_state);
        callback?.Invoke();
        Refresh(_state);
        // Any click marks the video quality as Custom in the working settings.
        Singleton<JsonManager>.Access.tmpSettingsData.video.quality = SettingsData.Video.QualityOption.Custom;
    }
}
