/*
 * Shows one character action as an icon with a fill gauge. Update reads the action's 0–100
 * JaugeParameter every frame, scales it to 0–1 for the fill, and hides the content when there is
 * no sprite.
 */
using TMPro;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.UI;

public class UI_IconeCharAction : MonoBehaviour
{

    public Transform Content;
    public CharAction RefAction;
    public Image Jauge, symbol;
    public Sprite defaultSymbol;
    public float JaugeAmount;

    public void Initialize(CharAction actionData, bool value)
    {
        RefAction = actionData;
        symbol.sprite = value ? RefAction.Symbol : defaultSymbol;
        // Calling Update here makes the first frame already show the right state.
        Update();
    }
    
    private void Update()
    {
        Content.gameObject.SetActive(symbol.sprite != null);
        if (RefAction != null && RefAction.JaugeParameter != null) {
            JaugeAmount = RefAction.JaugeParameter();
            Jauge.fillAmount = JaugeAmount * .01f;
        }
    }
}
