/*
 * Screen-space button that tracks a world target and scales with the camera zoom. It can also run
 * a looping pulse animation. While no pulse exists, Update sets the scale directly from
 * CameraData.ZoomRatio. While a pulse exists, the tween owns the scale, and zoom changes rebuild
 * the tween so its peak follows the new zoom. The zoom listener is added in OnEnable and removed
 * in OnDestroy.
 */
using DG.Tweening;
using EasyButtons;
using MimeRia.Camera;
using UnityEngine.Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UI_IconeController : UICustomButtonV2
{
    public Transform TargetTransform;
    public float yOffset;
    private Tween _tweenAnimation;
    /// <summary>
    /// Stored so that OnZoomChange can rebuild the pulse at the same speed.
    /// </summary>
    private float _speedAnimation;

    public void Update()
    {
        // yOffset is added in world units above the target before projection, so the gap on screen
        // shrinks as the camera moves away.
        transform.position = Camera.main.WorldToScreenPoint(TargetTransform.transform.position + new Vector3(0, yOffset, 0));
        if (_tweenAnimation == null)
        {
            // Icons shrink as the zoom ratio rises. A ZoomRatio of 0.5 gives a scale of 1 − 0.35 =
            // 0.65.
            var scale = 1f - CameraData.Access.ZoomRatio * 0.7f;
            transform.localScale = new Vector3(scale, scale, scale);
        }
    }

    private void OnEnable()
    {
        CameraData.Access.ZoomLevel.RegisterEvent(OnZoomChange);
    }

    private void OnDestroy()
    {
        CameraData.Access.ZoomLevel.UnRegisterEvent(OnZoomChange);
    }

    public void OnZoomChange(int newZoom, int oldZoom)
    {
        if (_tweenAnimation != null)
        {
            // Only a pulse that is running is rebuilt. A static icon already gets its new scale in
            // the next Update.
            NewAnimation(_speedAnimation);
        }
    }

    public void Initialize(Transform targetTransform, ButtonState state = ButtonState.Normal, UnityAction onClick = null, float offset = 0, LocalizedString tooltips = null, Sprite symbol = null)
    {
        TargetTransform = targetTransform;
        State = state;
        // The callback is added to the existing OnClick listeners, so calling Initialize twice
        // registers it twice.
        if (onClick != null) OnClick.AddListener(onClick);
        yOffset = offset;
        LOC_ToolTip = tooltips;
        if (symbol != null) Symbol.sprite = symbol;
        // Positions and scales the icon at once, before its first frame.
        Update();
    }

    /// <summary>
    /// Spawns and configures a new icon under the shared SceneIconeMaster, not this one. The new
    /// icon is placed on screen at its own first Update.
    /// </summary>
    public UI_IconeController CreateNewIcon(GameObject prefab, Transform targetTransform, ButtonState state = ButtonState.Normal, UnityAction onClick = null, float offset = 0, LocalizedString tooltips = null, Sprite symbol = null)
    {
        var icone = Instantiate(prefab, UiManager.Access.SceneIconeMaster.transform).GetComponent<UI_IconeController>();
        icone.TargetTransform = targetTransform;
        icone.State = state;
        if (onClick != null) icone.OnClick.AddListener(onClick);
        icone.yOffset = offset;
        icone.LOC_ToolTip = tooltips;
        if (symbol != null) icone.Symbol.sprite = symbol;
        return icone;
    }

    public void ChangeBackgroundColor(Color color)
    {
        Background.color = color;
    }

    public void DestroyIcon()
    {
        Destroy(gameObject);
    }

    [Button]
    public void NewAnimation(float speed)
    {
        _speedAnimation = speed;
        if (_tweenAnimation != null)
            _tweenAnimation.Kill();
        // The pulse peaks 0.1 above the static zoom scale. With ZoomRatio 0.5, the icon grows to
        // 0.75 and returns, forever. It runs on unscaled time.
        _tweenAnimation = transform.GetComponent<RectTransform>().DOScale(Vector3.one * (1.1f - CameraData.Access.ZoomRatio * 0.7f), speed).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).SetUpdate(true); ;
        _tweenAnimation.Play();
    }

    [Button]
    public void StopAnimation()
    {
        // Clearing the reference returns scale control to Update.
        _tweenAnimation.Kill();
        _tweenAnimation = null;
    }
}
