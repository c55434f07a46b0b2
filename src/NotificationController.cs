/*
 * A single HUD notification that animates in, can count down, and asks its parent
 * NotificationManager to remove it. Initialize sets the callbacks, icon and colour style, and
 * builds one DOTween sequence: slide and fade in, two quick blinks, then an optional widening text
 * panel. Update polls the destroy condition every frame. For timed notifications, Update also
 * advances a 0–1 progress value that drives the counter and gauge. At the end it fires the end
 * callback and removes the notification. A length of -1 means untimed.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NotificationController : UI_HelpBubble
{
    //References to the objects
    public AnimationCurve AnimationCurve;
    public Transform RightObject;
    [SerializeField] private Image RefOutline;
    [SerializeField] private Outline RefOutline2;
    [SerializeField] private Image Symbol;
    [SerializeField] private Image Jauge;
    [SerializeField] private Image LittleBg;
    [SerializeField] private Image BigBg;
    [SerializeField] private TMP_Text Compteur;
    [SerializeField] private TMP_Text Text;
    [SerializeField] private RectTransform ExtentionText;


    public Color YellowLeftBorder;
    public Color YellowLeftBackground;
    public Color YellowRightBorder;
    public Color YellowRightBackground;

    public Color RedLeftBorder;
    public Color RedLeftBackground;
    public Color RedRightBorder;
    public Color RedRightBackground;

    public Color GreenLeftBorder;
    public Color GreenLeftBackground;
    public Color GreenRightBorder;
    public Color GreenRightBackground;

    private float _length;
    private float _currentTime;
    private UnityAction _onNotifEnd;
    private UnityAction _onClick;
    /// <summary>
    /// Polled every frame; when none is given it defaults to always false.
    /// </summary>
    private Func<bool> ConditionToDestroy;

    public void RefreshNotifText(string text)
    {
        // For timed notifications Update rewrites Compteur every frame, so this text only persists
        // when length is -1.
        Compteur.text = text;
    }
    
    public void Initialize(float length, Sprite symbol, UnityAction onNotifEnd = null, UnityAction onNotifClick = null
        ,string compteur = "", string text = ""
            , int colorStyle = 0, bool displayLittleBg = true, float progression = 0, Func<bool> conditionToDestroy = null)
    {
        _length = length;
        _onNotifEnd = onNotifEnd;
        _onClick = () =>
        {
            onNotifClick?.Invoke();
        };
        Symbol.sprite = symbol;
        // Progress is normalized: progression is seconds already elapsed. For example, length 10
        // and progression 4 give 0.4, so the counter starts at 6 and the gauge at 0.6.
        _currentTime = progression / length;

        if (displayLittleBg == false)
        {
            LittleBg.enabled = false;
        }

        // A length of -1 marks an untimed notification, which has its gauge image turned off.
        Jauge.enabled = _length == -1 ? false : true;
        Jauge.fillAmount =  _length == -1 ? 100 : 0;

        // SetUpdate(true) runs the sequence on unscaled time, so it still plays when
        // Time.timeScale is 0.
        Sequence seq = DOTween.Sequence().SetAutoKill().SetUpdate(true);
        
        // The slide and the fade-ins are joined, so they all run together over 1 s.
        seq.Append(RightObject.DOLocalMoveY(0, 1)).SetEase(AnimationCurve)
            .Join(RefOutline.DOFade(1, 1))
            .Join(LittleBg.DOFade(1, 1))
            .Join(Jauge.DOFade(1, 1))
            .Join(Symbol.DOFade(1, 1))
            .Join(Compteur.DOFade(1, 1));

        // Two blink cycles, each a 0.05 s hide and a 0.05 s show using zero-length fades, adding
        // 0.2 s after the entrance.
        for (int i = 0; i < 2; i++)
        {
            seq.AppendInterval(0.05f) //wait 0.05s
                .Append(RefOutline.DOFade(0, 0)) //hide
                .Join(LittleBg.DOFade(0, 0))
                .Join(Jauge.DOFade(0, 0))
                .Join(Symbol.DOFade(0, 0))
                .Join(Compteur.DOFade(0, 0))
                .AppendInterval(0.05f) //wait 0.05s
                .Append(RefOutline.DOFade(1, 0)) //show
                .Join(LittleBg.DOFade(1, 0))
                .Join(Jauge.DOFade(1, 0))
                .Join(Symbol.DOFade(1, 0))
                .Join(Compteur.DOFade(1, 0));
        }
        
        // An empty text hides the panel. Otherwise, after the blinks the panel's width resets to 0
        // and grows to 190 over 0.4 s, then the text fades in over 0.1 s.
        if(text == "")
        {
            ExtentionText.gameObject.SetActive(false);
        }
        else
        {
            seq.AppendCallback(() =>
                {
                    ExtentionText.gameObject.SetActive(true);
                    ExtentionText.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);
                    Text.alpha = 0;
                }).Append(
                    ExtentionText.DOSizeDelta(new Vector2(190, ExtentionText.sizeDelta.y), 0.4f))
                .Append(Text.DOFade(1, 0.1f)); //Animation du panel sur quelle largeur faire apparaitre le texte
        }
        
        
        seq.Play();
        
        
        Text.text = text;
        if (compteur != "")
        {
            Compteur.text = compteur;
        }

        // With no counter text and no timer, nothing would show in the small background, so it is
        // hidden.
        if (compteur == "" && length == -1)
        {
            LittleBg.gameObject.SetActive(false);
        }
        
        ConditionToDestroy = conditionToDestroy ?? (() => false);

        // 0 is yellow, 1 red, 2 green; any other value keeps the prefab's colours. Right-side
        // colours go to the outline image, small background and gauge; left-side colours go to the
        // Outline effect and big background.
        switch (colorStyle)
        {
            case 0: //yellow
                RefOutline.color = YellowRightBorder;
                LittleBg.color = YellowRightBorder;
                Jauge.color = YellowRightBackground;
                RefOutline2.effectColor = YellowLeftBorder;
                BigBg.color = YellowLeftBackground;
                break;
            case 1: //red
                RefOutline.color = RedRightBorder;
                LittleBg.color = RedRightBorder;
                Jauge.color = RedRightBackground;
                RefOutline2.effectColor = RedLeftBorder;
                BigBg.color = RedLeftBackground;
                break;
            case 2: //green
                RefOutline.color = GreenRightBorder;
                LittleBg.color = GreenRightBorder;
                Jauge.color = GreenRightBackground;
                RefOutline2.effectColor = GreenLeftBorder;
                BigBg.color = GreenLeftBackground;
                break;
        }
    }

    void Update()
    {
        // Checked before the timer, so untimed notifications can also be dismissed by their
        // condition.
        if(ConditionToDestroy()) GetComponentInParent<NotificationManager>().DestroyNotification(this);
        if (_length == -1)
            return;

        // Uses scaled deltaTime, so the countdown pauses at timeScale 0 even though the entrance
        // animation does not. With length 10, progress 0.4 displays "6".
        _currentTime += Time.deltaTime / _length;
        Compteur.text = (_length * (1 - _currentTime)).ToString("F0");
        if (_currentTime >= 1)
        {
            // Clamped so the value stays at 1 before the end callback fires and the notification
            // is removed.
            _currentTime = 1;
            _onNotifEnd?.Invoke();
            GetComponentInParent<NotificationManager>().DestroyNotification(this);
            return;
        }

        Jauge.fillAmount = 1 - _currentTime;
    }

    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Base handling runs first, then the click callback given to Initialize.
        base.OnPointerClick(eventData);
        _onClick?.Invoke();
    }
}
