/*
 * A help bubble that swaps its colours on hover, from a white icon on anthracite to a black icon
 * on lemon yellow. On click it opens a Discord channel in the browser.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_Open_Bug_report_board : UI_HelpBubble
{
    public Image Sprite;
    public Image Background;

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        Sprite.color = Color.black;
        Background.color = EquilibrageManager.GetColor(COLOR.JAUNE_CITRON);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        Sprite.color = Color.white;
        Background.color = EquilibrageManager.GetColor(COLOR.ANTHRACITE);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // The base click handling runs before the URL is opened.
        base.OnPointerClick(eventData);
        Application.OpenURL("https://discord.com/channels/000000000000000000/000000000000000000");
    }

    


}
