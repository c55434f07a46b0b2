/*
 * Keeps a UI icon pinned over a world target. Each frame it moves to the target position plus
 * Offset, copies the camera's rotation, refreshes an optional fill gauge and checks an optional
 * removal condition. Initialize must run before the first Update, because Update reads the target
 * and camera set there. A camera-move event shows the first child only when the camera is near,
 * and pointer events highlight the icon, pass hover to the target's tooltip and invoke the click
 * action.
 */
using MimeRia.Camera;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;


public class UI_IconeWorld : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{

    public Image Symbol;
    public Image Background;
    public Image Outline;

    private RectTransform rectTransf;
    private Transform TargetTransform;
    public Vector3 Offset;

    private UnityAction OnClick;

    /// <summary>
    /// Supplies the gauge fill, which Image.fillAmount clamps to the range 0 to 1.
    /// </summary>
    private System.Func<float> Jauge;
    private System.Func<bool> DestroyCondition;

    public Color BackgroundColor;
    public Color OutlineColor;
    public Color SymbolColor;

    public Color BackgroundColorHL;
    public Color OutlineColorHL;
    public Color SymbolColorHL;

    private Transform _refCamera;
    /// <summary>
    /// Receives this icon when DestroyCondition holds; removing the icon is left to this callback.
    /// </summary>
    UnityAction<UI_IconeWorld> OnDelete;

    private ToolTipsInteractableV3 _tooltip;

    public bool ActionIcon;

    public void ChangeBackgroundColor(Color color)
    {
        Background.color = color;
    }

    public Color GetBackgroundColor()
    {
        return Background.color;
    }

    public void Initialize(Transform targetTransform, Sprite symbol, Vector3 offset, UnityEngine.Localization.LocalizedString tooltips = null, System.Func<float> jauge = null, System.Func<bool> destroyCondition = null, UnityAction<UI_IconeWorld> onDestroy = null, UnityAction onClick = null, Image.FillMethod fillMethod = Image.FillMethod.Vertical, bool actionIcon = false)
    {
        OnDelete = onDestroy;
        DestroyCondition = destroyCondition;
        TargetTransform = targetTransform;
        Offset = offset;
        rectTransf = GetComponent<RectTransform>();
        // Placed now rather than waiting for the first Update.
        rectTransf.position = TargetTransform.position + offset;
        if(symbol != null) Symbol.sprite = symbol;
        OnClick = onClick;
        _refCamera = CameraController.Access.transform;
        // Starts with the normal, unhighlighted colors.
        Highlight(false);

        // A gauge turns the background into a filled image using fillMethod and fills it at once
        // to the current value.
        if (jauge != null)
        {
            Jauge = jauge;
            Background.type = Image.Type.Filled;
            Background.fillMethod = fillMethod;
            Background.fillAmount = Jauge();
        }
        // The tooltip is taken from the target and may be null.
        _tooltip = targetTransform.GetComponent<ToolTipsInteractableV3>();
        ActionIcon = actionIcon;
    }

    public void RefreshSymbol(Sprite symbol)
    {
        Symbol.sprite = symbol;
    }

    void Update()
    {
        this.rectTransf.position = TargetTransform.position + Offset;
        this.transform.rotation = _refCamera.rotation;

        if (Jauge != null)
            Background.fillAmount = Jauge();

        // OnDelete is invoked on every frame the condition stays true, until this object stops
        // updating.
        if (DestroyCondition != null && DestroyCondition())
            OnDelete?.Invoke(this);
    }

    private void Start()
    {
        // Paired with the unregister in OnDestroy, so a destroyed icon is no longer called on
        // camera moves.
        MimeRia.Camera.CameraData.Access.SphCam.RegisterEvent(OnCameraMoove);
    }

    private void OnDestroy()
    {
        MimeRia.Camera.CameraData.Access.SphCam.UnRegisterEvent(OnCameraMoove);
    }

    public void OnCameraMoove(Vector3 newValue, Vector3 oldValue)
    {
        // Shows the first child only while the XZ distance from the icon plus Offset to the new
        // camera value is under 50. A distance of 30 shows it; 60 hides it.
        transform.GetChild(0).gameObject.SetActive(UtilityClass.XZdistance(transform.position + Offset, newValue) < 50);
    }

    public void Highlight(bool value)
    {
        Symbol.color = value ? SymbolColorHL : SymbolColor;
        Background.color = value ? BackgroundColorHL : BackgroundColor;
        Outline.color = value ? OutlineColorHL : OutlineColor;
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        OnClick?.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Icons with neither a tooltip nor a click action stay unhighlighted on hover.
        if (_tooltip == null && OnClick == null) return;
        _tooltip?.OnIconePointerEnter();
        Highlight(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (_tooltip == null && OnClick == null) return;
        _tooltip?.OnIconePointerOut();
        Highlight(false);
    }

    #region Extend Methodes

    /// <summary>
    /// Runs an action on this icon and returns the icon, so setup calls can be chained.
    /// </summary>
    public UI_IconeWorld Do(System.Action<UI_IconeWorld> action)
    {
        action(this);
        return this;
    }

    #endregion
}
