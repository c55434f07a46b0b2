/*
 * Collapses and expands a group of resource entries with DOTween: the open state lives in IsOpen,
 * and OpenSubRessources kills any sequence that is still playing before it builds a new one.
 * Initialization forces the group closed on a new game and otherwise keeps the saved state. It
 * applies that state at once and again after a delay. A click flips the flag and replays the
 * animation.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;
using UnityEngine.Localization;
using UnityEngine.UI;

public class UI_ChildAnimationRessource : DataMonoBehavior
{
    public RectTransform RessourcesParent;
    public RectTransform Arrow;
    
    public System.Collections.Generic.List<CanvasGroup> Ressources; 

    private Sequence _sequence;

    public CustomBool IsOpen;
    /// <summary>
    /// The parent's starting y, captured in Initialization: the open state slides back to it and
    /// the closed state slides to y 0.
    /// </summary>
    private float initialPos = 0f;
    public override void Initialization(bool newGame, DataManager dataManager)
    {
        _sequence = DOTween.Sequence()
            .SetAutoKill(true)
            .SetUpdate(true)
            .OnKill(() =>
            {
                _sequence = null;
            });

        initialPos = RessourcesParent.localPosition.y;
        base.Initialization(newGame, dataManager);
        
        if (newGame)
        {
            IsOpen.Value = false;
        }
        
        OpenSubRessources(IsOpen.Value);
        
        this.InstructionWithDelay(1, ()=>OpenSubRessources(IsOpen.Value));
    }
    
    public void OnClickButton()
    {
        IsOpen.Revert(); 
        OpenSubRessources(IsOpen.Value);
    }
    
    public void OpenSubRessources(bool value)
    {
        // The arrow turns to -90 degrees when the group is open and to 90 degrees when it is
        // closed.
        Arrow.localEulerAngles = new Vector3(0,0,value ? -90f : 90f);
        
        if(_sequence != null && _sequence.IsPlaying()){
            _sequence.Kill(false);
            _sequence = null;
        }
        
        _sequence = DOTween.Sequence()
            .SetAutoKill(true)
            .SetUpdate(true)
            .Append(RessourcesParent.DOAnchorPosY(value ? initialPos : 0, 0.05f * Ressources.Count))
            .OnKill(() =>
            {
                _sequence = null;
            });
        
        // Opening appends each fade after the slide, so entries appear one after another in list
        // order. Closing prepends each fade, so they run in reverse list order, all of them before
        // the slide.
        if (value)
        {
            Ressources.ForEach((r) =>
            {
                _sequence.Append(r.DOFade(1, 0.1f));
            });
        }
        else
        { 
            Ressources.ForEach((r) =>
            {
                _sequence.Prepend(r.DOFade(0, 0.1f));
            });
        }

        _sequence.Play();
    }
}
