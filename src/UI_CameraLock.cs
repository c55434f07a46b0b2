/*
 * A toggle for the camera lock stored in CameraData. A click inverts CameraLocked. The image is
 * tinted lemon yellow while the camera is locked or the pointer is over it, and white otherwise.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using MimeRia.Camera;
public class UI_CameraLock : UI_ButtonSpriteSwitch
{
    Image Sprite;

    private void Start()
    {
        Sprite = GetComponent<Image>();
        // Start sets the tint to the lock state already stored, before any hover.
        Sprite.color = ButtonActivated ? EquilibrageManager.GetColor(COLOR.JAUNE_CITRON) : Color.white;
    }

    public override bool ButtonActivated => Singleton<CameraData>.Access.CameraLocked.Value;

    public override System.Action OnClick => () => Singleton<CameraData>.Access.CameraLocked.Revert();

    
    
    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        Sprite.color = EquilibrageManager.GetColor(COLOR.JAUNE_CITRON);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        // On exit, the tint goes back to the lock state instead of white, the same as in Start.
        Sprite.color = ButtonActivated ? EquilibrageManager.GetColor(COLOR.JAUNE_CITRON) : Color.white;
    }

    private void OnEnable()
    {
        // While enabled, a lock change from any source calls RefreshButton from the base class.
        Singleton<CameraData>.Access.CameraLocked.RegisterEvent(OnNewLock);
    }

    private void OnDisable()
    {
        Singleton<CameraData>.Access.CameraLocked.UnRegisterEvent(OnNewLock);
    }

    public void OnNewLock(bool value, bool oldValue)
    {
        RefreshButton();
    }

}
