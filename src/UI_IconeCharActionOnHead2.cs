/*
 * Shows a world-space action icon that follows a character's head. It fills a gauge from the
 * action's progress and turns to match the main camera every frame.
 */
using MimeRia.Character;
using UnityEngine;
using UnityEngine.UI;

public class UI_IconeCharActionOnHead2 : MonoBehaviour
{
    private Quaternion originalRotation;
    private RectTransform rectTransf;
    public CharAction RefAction;
    public Image Jauge;
    public Image symbol;
    public Transform CharacterHead;
    public float JaugeAmount;
    public float Offset;

    public void Initialize(CharAction actionData, Transform characterHead)
    {
        RefAction = actionData;
        CharacterHead = characterHead;
        symbol.sprite = RefAction.Symbol;
        // Initialize must run before the first Update, because Update moves the object through
        // rectTransf.
        rectTransf = GetComponent<RectTransform>();
    }

    private void Start()
    {
        originalRotation = transform.rotation;
    }

    private void Update()
    {
        JaugeAmount = RefAction.JaugeParameter();
        // JaugeParameter is treated as a 0–100 value. For example, 45 becomes a fill of 0.45.
        Jauge.fillAmount = JaugeAmount * 0.01f;
        rectTransf.position = CharacterHead.position;
        // The camera's rotation is applied on top of the rotation the icon had at Start, so the
        // icon faces the view from any camera angle.
        transform.rotation = Camera.main.transform.rotation * originalRotation;
    }
}
