/*
 * World-space help bubble that follows a target transform at a fixed offset and faces the main
 * camera. It adds an optional click callback on top of the base bubble's click handling.
 */
using UnityEngine.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using EasyButtons;

public class UI_SceneIconeController : UI_HelpBubble
{
    public Image Symbol;
    private Quaternion originalRotation;
    private RectTransform rectTransf;
    private Transform TargetTransform;
    private Vector3 Offset;
    private UnityAction OnClick;

    public void ChangeOutlineColor(Color color)
    {
        // The outline is taken to be the Image on the first child, so the prefab's child order
        // matters.
        transform.GetChild(0).GetComponent<Image>().color = color;
    }

    public void Initialize(Transform targetTransform, Sprite symbol, Vector3 offset, LocalizedString tooltips = null, UnityAction onClick = null)
    {
        TargetTransform = targetTransform;
        // Update uses rectTransf, so Initialize must be called before the first frame.
        rectTransf = GetComponent<RectTransform>();
        Symbol.sprite = symbol;
        Offset = offset;
        LOC_ToolTip = tooltips;
        OnClick = onClick;
    }

    private void Start()
    {
        originalRotation = transform.rotation;
    }

    private void Update()
    {
        rectTransf.position = TargetTransform.position + Offset;
        // The camera's rotation is applied on top of the rotation from Start, so the bubble always
        // faces the view.
        transform.rotation = Camera.main.transform.rotation * originalRotation;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // The base bubble handles the click first. Then the optional callback from Initialize
        // runs.
        base.OnPointerClick(eventData);
        OnClick?.Invoke();
    }
}
