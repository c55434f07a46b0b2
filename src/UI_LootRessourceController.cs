/*
 * Shows one resource's symbol and amount, with its name in title case as the hover tooltip. The
 * amount is prefixed by an optional string, such as the plus sign used for loot.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MimeRia.Engine;
using EasyButtons;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Globalization;

public class UI_LootRessourceController : UI_HelpBubble
{
    [SerializeField] Image Symbol;
    [SerializeField] TMP_Text Amount;

    public void Initialize(Sprite ressourceSymbol, string name, float amount,string additionalString = "")
    {
        Symbol.sprite = ressourceSymbol;
        Amount.text = string.Format(additionalString+ "{0}", amount.ToString());
        Tooltip = () =>
        {
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(name);
        };
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        // When the pointer leaves a cost entry inside an install button, an enter event is sent to
        // that button so its hover highlight stays on.
        if (GetComponentInParent<UI_InstallNewEngine>())
            GetComponentInParent<UI_InstallNewEngine>().OnPointerEnter(eventData);
    }

    /// <summary>
    /// Empty override: a click on this entry does nothing and does not run the base click handling.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData)
    {
    }
}
