/*
 * A speed button that sets ClockController's game speed to its own buttonSpeed when clicked. It
 * shows its activated sprite while the current speed equals that value. It listens to GameSpeed
 * while enabled, so every speed button refreshes its sprite when any one of them changes the
 * speed.
 */
using EasyButtons;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.SmartFormat;

public class UI_ButtonSpeed : UI_ButtonSpriteSwap2
{
    public float buttonSpeed;
    private void Start()
    {
        RefreshButtonSprite();
    }
    public override bool ButtonActivated => Singleton<MimeRia.Clock.ClockController>.Access.GameSpeed.Value == buttonSpeed;

    private void OnEnable()
    {
        // Registration is paired with the removal in OnDisable, so a disabled button gets no speed
        // callbacks.
        Singleton<MimeRia.Clock.ClockController>.Access.GameSpeed.RegisterEvent(OnNewSpeed);
    }

    private void OnDisable()
    {
        Singleton<MimeRia.Clock.ClockController>.Access.GameSpeed.UnRegisterEvent(OnNewSpeed);
    }

    public void OnNewSpeed(float newSpeed, float oldSpeed)
    {
        RefreshButtonSprite();
    }


    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // The speed is set before the base handler runs.
        Singleton<MimeRia.Clock.ClockController>.Access.SetGameSpeed(buttonSpeed);
        base.OnPointerClick(eventData);
    }

    public void RefreshButtonSprite()
    {
        foreach (SpriteCollection col in ImageToSwap)
        {
            col.TargetImage.sprite = ButtonActivated ? col.Actived : col.Normal;
        }


    }

    [Button]
    public void Test()
    {
        // SmartFormat's choose maps buttonSpeed 0, 1, 2 and 3 to pause, x1, x2 and x4.
        Debug.Log(Smart.Format("Régler la vitesse du jeux en {buttonSpeed:choose(0|1|2|3):pause|x1|x2|x4}", this));
    }
}
