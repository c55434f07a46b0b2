/*
 * Draws one room choice in the construction list and runs the OnClicked callback given in
 * Initialize when clicked, with a click sound. A disabled room shows a gray symbol and text
 * instead of white, but it can still be clicked. Hover highlights the button; on exit the
 * highlight stays only if the parent UI_ConstructionRoomController's SelectedButton is this
 * button.
 */
using DG.Tweening;
using EasyButtons;
using FMODUnity;
using MimeRia.Room;

using TMPro;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;


using Random = UnityEngine.Random;
public class UI_ButtonSalleController : UI_HelpBubble
{
    [SerializeField] private Image Background, Symbol;
    [SerializeField] private TMP_Text Text;
    [SerializeField] private Color CloseBlack, Yellow, Transparent;

    public UnityAction OnClicked;
    public ModelRoom RefModule;
    private bool _disabled = false;

    /// <summary>
    /// The parent is looked up on every read, so the button must sit under a
    /// UI_ConstructionRoomController; otherwise GetComponentInParent returns null and this throws.
    /// </summary>
    private bool ButtonSelected
    {
        get { return GetComponentInParent<UI_ConstructionRoomController>().SelectedButton == this; }
    }

    public bool IsDisabled()
    {
        return _disabled;
    }

    public void Initialize(ModelRoom refModule, Sprite symbol, string name, UnityAction onClicked, bool disable = false)
    {
        _disabled = disable;
        RefModule = refModule;
        Symbol.sprite = symbol;
        Text.text = name;
        OnClicked = onClicked;
        if (disable)
        {
            Symbol.color = Color.gray;
            Text.color = Color.gray;
        }
    }

    [Button]
    public void HighLigth(bool value)
    {
        Background.color = value ? Yellow : Transparent;
        // Highlighted buttons always use CloseBlack; only the unhighlighted colour differs, white
        // when enabled and gray when disabled.
        if (_disabled == false)
        {
            Symbol.color = value ? CloseBlack : Color.white;
            Text.color = value ? CloseBlack : Color.white;
        }
        else
        {
            Symbol.color = value ? CloseBlack : Color.gray;
            Text.color = value ? CloseBlack : Color.gray;
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnClick");
        OnClicked?.Invoke();
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnHover");
        HighLigth(true);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        HighLigth(ButtonSelected);
    }
}
