/*
 * Shows a character's speech bubble. Start hooks NewTalking to the NewTalk event of the parent
 * UI_IconeCharSelection's RefChar and hides the canvas group. Each talk sets both texts and plays
 * a DOTween sequence: a one-second fade in, a hold of length seconds, then a one-second fade out.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class CharTalking : MonoBehaviour
{
    public TMP_Text MainText;
    public TMP_Text Tooltip;
    UI_IconeCharSelection _refMainScript;
    CanvasGroup _canvasGroup;
    private Sequence _sequence;

    void Start()
    {
        _refMainScript = GetComponentInParent<UI_IconeCharSelection>();
        _canvasGroup = GetComponent<CanvasGroup>();

        _refMainScript.RefChar.NewTalk += NewTalking;
        _canvasGroup.alpha = 0;
    }
    public void ActiveTalking(float length)
    {
        // A running sequence is killed and the alpha reset, so a new talk restarts from
        // transparent. SetUpdate(true) keeps the fade running when the game's time scale is
        // changed.
        if (_sequence != null && _sequence.IsPlaying())
        {
            _sequence.Kill();
            _sequence = null;
            _canvasGroup.alpha = 0;
        }
        _sequence = DOTween.Sequence().SetUpdate(true).SetAutoKill().OnKill(() =>
        {
            _sequence = null;
        }
        ).Append(_canvasGroup.DOFade(1, 1)).AppendInterval(length).Append(_canvasGroup.DOFade(0, 1)).Play();
    }

    public void NewTalking(string mainText, string tooltips = "", float length = 10)
    {
        MainText.text = mainText;
        Tooltip.text = tooltips;
        ActiveTalking(length);
    }
}
