/*
 * A UI_HelpBubble that each frame moves to the screen position of a character's head and fills its
 * gauge image with the action's JaugeParameter divided by 100. Initialize must run first, because
 * Update reads both the action and the head transform it sets.
 */
using QFSW.QC;
using TMPro;
using MimeRia.Camera;
using UnityEngine;
using UnityEngine.UI;

namespace MimeRia.Character
{
    public class UI_IconeCharActionOnHead : UI_HelpBubble
    {
        
    public CharAction RefAction;
    public Image Jauge;
    public Image symbol;
    public Image raycast;
    public Transform CharacterHead;
    public float JaugeAmount;
    public void Initialize(CharAction actionData, Transform characterHead)
    {
        RefAction = actionData;
        CharacterHead = characterHead;
        symbol.sprite = RefAction.Symbol;
    }
    private void Update()
    {
        JaugeAmount = RefAction.JaugeParameter();
        Jauge.fillAmount = JaugeAmount / 100;
        transform.position = UnityEngine.Camera.main.WorldToScreenPoint(CharacterHead.position);
    }

    private void RefreshScale()
    {
        float value = Singleton<CameraData>.Access.ZoomRatio;
    }
    }

}
