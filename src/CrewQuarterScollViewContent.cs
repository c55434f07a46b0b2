/*
 * Acts as a single clickable tab in the crew quarter panel and drives its own highlight colours.
 * Initialize sets its title and links it to the panel and its ContentInfos. A click makes this tab
 * the panel's SelectedContent and refreshes the content, then recolours both the old and the new
 * tab. Colours are pushed to listeners through the PointerEnter and PointerExit event lists. A
 * selected tab keeps its enter colours after the pointer leaves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;

public class CrewQuarterScollViewContent : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
	/// <summary>
	/// One colour-change callback with the colour it is given. This lets any target, such as an
	/// image or text, subscribe in the inspector.
	/// </summary>
	[Serializable]
	public class ColorEvent
	{
		public UnityEvent<Color> Event;
		public Color Color = Color.white;
	}

	public TextMeshProUGUI TitleText;

	public List<ColorEvent> PointerEnter;

    public List<ColorEvent> PointerExit;

    CrewQuarterPanel.ContentInfos Content;
    CrewQuarterPanel Panel;

    public void Initialize(CrewQuarterPanel panel, CrewQuarterPanel.ContentInfos content)
    {
        TitleText.text = UtilityClass.Translate(content.Title);
        Content = content;
        Panel = panel;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        GameObject previous = Panel.SelectedContent;
        Panel.SelectedContent = gameObject;
        Panel.RefreshContent();
        // The previous tab is recoloured so that it drops back to its exit colours, now that it is
        // no longer selected.
        if (previous != null && previous != gameObject)
        {
            CrewQuarterScollViewContent previousTab = previous.GetComponent<CrewQuarterScollViewContent>();
            if (previousTab != null)
                previousTab.UpdateHighlight();
        }
        UpdateHighlight();
    }

    /// <summary>
    /// Enter colours are always applied first, and exit colours then override them only for a tab
    /// that is not selected. The result is the highlighted look for the selected tab and the normal
    /// look for the others, whatever the pointer state.
    /// </summary>
    public void UpdateHighlight()
    {
        PointerEnter.ForEach(x =>
        {
            x.Event.Invoke(x.Color);
        });
        if (Panel.SelectedContent != gameObject)
        {
            PointerExit.ForEach(x =>
            {
                x.Event.Invoke(x.Color);
            });
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        PointerEnter.ForEach(x =>
        {
            x.Event.Invoke(x.Color);
        });
    }
    public void OnPointerExit(PointerEventData eventData)
    {
       // The selected tab ignores pointer exit, so it stays highlighted.
       if (Panel.SelectedContent != gameObject)
        {
            PointerExit.ForEach(x =>
            {
                x.Event.Invoke(x.Color);
            });
        }
    }
}
