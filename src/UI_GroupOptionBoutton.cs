/*
 * A menu tab button that, when clicked, marks itself selected among the buttons under MasterOption
 * and rebuilds the settings panel's content. UpdateOptionGroup fires the click events, clears the
 * panel's current option objects, then instantiates each SettingOptions prefab under Content and
 * records the copy in the panel's InstanciedOption list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_GroupOptionBoutton : UI_PannelOptionButton
{
    public List<GameObject> SettingOptions;
    public Transform MasterOption;
    public Transform Content;

    private SettingPannelController _refOptionPannel;
    public UnityEvent OnClickEvent;

    private void Awake()
    {
        // Found up the parent chain; UpdateOptionGroup needs it, so the button must sit under a
        // SettingPannelController.
        _refOptionPannel = this.GetComponentInParent<SettingPannelController>();
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        UpdateSelected();
        UpdateOptionGroup();
    }

    public void UpdateSelected()
    {
        MasterOption
            .GetComponentsInChildren<UI_GroupOptionBoutton>()
            .ToList()
            .ForEach(g => 
            {
                if (g != this)
                {
                    // The other buttons are deselected and recoloured white; this one only gets
                    // its flag set.
                    g.selected = false;
                    g.UpdateColorWhite();
                }
                else
                    g.selected = true;
            });
    }

    public void UpdateOptionGroup()
    {
        this.OnClick?.Invoke();
        this.OnClickEvent?.Invoke();
        _refOptionPannel.ClearInstancedOptions();
        SettingOptions.ForEach(option =>
        {
            GameObject go = Instantiate(option, Content);
            _refOptionPannel.InstanciedOption.Add(go);
        });
    }
}
