/*
 * Shows an action icon and progress gauge in screen space, placed each frame over the projected
 * position of a character's head.
 */
using MimeRia.Character;
using UnityEngine;
using UnityEngine.UI;

public class UI_IconeCharActionOnHead3 : MonoBehaviour
{
    private Quaternion originalRotation;
    private RectTransform rectTransf;
    public CharAction RefAction;
    public Image Jauge;
    public Image symbol;
    public Transform CharacterHead;
    public float JaugeAmount;
    public float Offset;
    public float size;
    public MeshRenderer CubeRef;


    public void Initialize(CharAction actionData, Transform characterHead)
    {
        RefAction = actionData;
        CharacterHead = characterHead;
        symbol.sprite = RefAction.Symbol;
        rectTransf = GetComponent<RectTransform>();
        // Calling Update right away places the icon and fills the gauge before its first frame, so
        // it never flashes at the prefab's own position.
        Update();
    }

    private void Start()
    {
        originalRotation = transform.rotation;
    }

    private void Update()
    {
        JaugeAmount = RefAction.JaugeParameter();
        // A progress value of 100 fills the gauge completely.
        Jauge.fillAmount = JaugeAmount * 0.01f;
        // WorldToScreenPoint projects the head into pixel coordinates, so the icon needs a
        // screen-space canvas.
        transform.position = Camera.main.WorldToScreenPoint(CharacterHead.position);
    }
}
