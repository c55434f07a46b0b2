/*
 * Animates a station-management button between a compact and an expanded look when the pointer
 * enters or leaves it, and forwards clicks to its callbacks. Every pointer event goes through
 * HighLight, which replaces the running DOTween sequence with a new one. That way only one resize
 * and recolor animation acts on the button at a time. Start builds the collapsed state, so the
 * button begins at its small size with the label hidden.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class ButtonsStationManagementAnim : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public Image Background;
    public Image Border;
    public Image Icon;
    public TMP_Text Text;
    UnityAction OnClick;
    public UnityEvent OnClickEvent;

    public Color Black;
    public Color Yellow;
    public Color Gray;

    /// <summary>
    /// The current highlight animation. Its OnKill callback sets this to null, so a non-null value
    /// means a sequence that has not been killed yet.
    /// </summary>
    Sequence sequence;

    protected void Start()
    {
        sequence = DOTween.Sequence();
        HighLight(false);
    }

    public void Disabled(bool value)
    {
        // The disabled shade is a fixed mid grey. Passing false restores the Black color from the
        // inspector, and text and icon are white either way.
        Background.color = value ? new Color(0.34f, 0.34f, 0.34f) : Black;
        Text.color = Color.white;
        Icon.color = Color.white;
    }

    public void HighLight(bool value)
    {
        // The running sequence is killed before a new one is built, so an enter and an exit that
        // arrive quickly never tween the same properties in opposite directions.
        if (sequence != null && sequence.IsPlaying())
        {
            sequence.Kill();
            sequence = null;
        }

        // Expanding takes 0.3 s and widens the rect to 170x64, turning the background and border
        // yellow and the icon black. Collapsing takes 0.15 s and returns the rect to 64x64 with
        // black, grey and white. SetUpdate(true) keeps the tween running while the game is paused.
        sequence = DOTween.Sequence()
            .SetUpdate(true)
            .SetAutoKill(true)
            .OnKill(() => sequence = null)
            .Append(GetComponent<RectTransform>().DOSizeDelta(new Vector2(value ? 170 : 64, 64), value ? 0.3f : 0.15f))
            .Join(Background.DOBlendableColor(value ? Yellow : Black, value ? 0.3f : 0.15f))
            .Join(Border.DOBlendableColor(value ? Yellow : Gray, value ? 0.3f : 0.15f))
            .Join(Icon.DOBlendableColor(value ? Black : Color.white, value ? 0.3f : 0.15f));
        // The label fades in only after the resize has finished. When collapsing, Prepend makes
        // the text fade out before the button shrinks, so the text never hangs outside the
        // narrowing rect.
        if (value)
            sequence
            .Append(Text.DOFade(1, 0.1f))
            .Play();
        else
            sequence.Prepend(Text.DOFade(0, 0.1f))
                .Play();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        HighLight(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        HighLight(false);
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        OnClick?.Invoke();
        OnClickEvent?.Invoke();
        // The button collapses after a click, so it doesn't stay expanded while the pointer is
        // still over it.
        HighLight(false);
    }
}
