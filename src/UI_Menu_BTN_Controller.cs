/*
 * Drives a UI button's look and events from pointer input: each listed image and text is recolored
 * between its normal, hover and click colors as the pointer enters, presses, releases and leaves.
 * Awake resets every graphic to its normal color and attaches FMOD hover and click sounds to the
 * enter and click events. When ActiveSelection is set, each press toggles IsSelected and raises
 * the matching selected or unselected event before OnClick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using TMPro;


public class UI_Menu_BTN_Controller : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public List<MenuButton<Image>> Background; // used for color management, use first for the parent, next for childs
    public List<MenuButton<TMP_Text>> Text; // used for color management, use first for the parent, next for childs

    public bool ActiveSelection;
    public bool IsSelected;

    public UnityEvent OnClick;
    public UnityEvent OnEnter;
    public UnityEvent OnExit;
    public UnityEvent<UI_Menu_BTN_Controller> OnSelected;
    public UnityEvent<UI_Menu_BTN_Controller> OnUnSelected;


    /// <summary>
    /// Pairs one graphic with the three colors it takes in each pointer state.
    /// </summary>
    [Serializable]
    public class MenuButton<T>
    {
        public T Object;
        public Color Normal;
        public Color Hover;
        public Color Click;
    }

    /// <summary>
    /// Open per-button storage that other code can read and write freely.
    /// </summary>
    public Dictionary<string, object> BlackBox = new Dictionary<string, object>();

    #region Allow to assign other action
    /// <summary>
    /// Runs the action on this button and returns it, so calls can be chained.
    /// </summary>
    public UI_Menu_BTN_Controller Do(Action<UI_Menu_BTN_Controller> action)
    {
        action(this); return this;
    }
    #endregion

    public virtual void Awake()
    {
        Background.ForEach((b) => b.Object.color = b.Normal);
        Text.ForEach((b) => b.Object.color = b.Normal);

        OnEnter.AddListener(() => FMODUnity.RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnHover"));
        OnClick.AddListener(() => FMODUnity.RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnClick"));
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        Background.ForEach((b) => b.Object.color = b.Hover);
        Text.ForEach((b) => b.Object.color = b.Hover);

        OnEnter?.Invoke();

    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        Background.ForEach((b) => b.Object.color = b.Click);
        Text.ForEach((b) => b.Object.color = b.Click);
        // Selection events fire before OnClick, so click listeners already see the updated
        // IsSelected.
        if (ActiveSelection)
        {
            IsSelected = !IsSelected;
            if (IsSelected)
            {
                OnSelected?.Invoke(this);
            }
            else
            {
                OnUnSelected?.Invoke(this);
            }
        }
        OnClick?.Invoke();
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        // Release counts as over the button only when the object under the pointer has the same
        // name as the object pressed; then the hover color is restored, otherwise the normal one.
        if (eventData.pointerEnter == null || eventData.pointerEnter.name != eventData.pointerPress.name)
        {
            Background.ForEach((b) => b.Object.color = b.Normal);
            Text.ForEach((b) => b.Object.color = b.Normal);

        }
        else
        {
            Background.ForEach((b) => b.Object.color = b.Hover);
            Text.ForEach((b) => b.Object.color = b.Hover);
        }
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        Background.ForEach((b) => b.Object.color = b.Normal);
        Text.ForEach((b) => b.Object.color = b.Normal);

        OnExit?.Invoke();
    }
}
