/*
 * Acts as a help bubble whose click hides the initial text and shows the slider that HazardJauge
 * reads as the sub goal.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;

public class TwitchSetSubController : UI_HelpBubble
{
    public GameObject InitialText;
    public GameObject Slider;
    public bool _setInstruction;
    void Start()
    {
        _setInstruction = false;

    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        
        // The base help-bubble click handling runs before the swap.
        base.OnPointerClick(eventData);
        
        if (!_setInstruction)
        {
            InitialText.SetActive(false);
            Slider.SetActive(true);
            _setInstruction = false;
        }
    }
}
