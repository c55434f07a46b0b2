/*
 * Switches a drag highlight between four looks by setting background and border colours together.
 * Red and yellow come from Inspector fields, while white and none use fixed values through
 * UtilityClass.HexColor, with none passing zero alpha for the background.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemDragColor : MonoBehaviour
{
    public Image Background;
    public Image Border;

    public Color Red;
    public Color RedBorder;

    public Color Yellow;
    public Color YellowBorder;

    public void SetColorRed()
    {
        Background.color = Red;
        Border.color = RedBorder;
    }

    public void SetColorWhite()
    {
        Background.color = (Color)UtilityClass.HexColor(255, 255, 255, 60);
        Border.color = (Color)UtilityClass.HexColor(255, 255, 255, 255);
    }
    public void SetColorYellow()
    {
        Background.color = Yellow;
        Border.color = YellowBorder;
    }

    public void SetColorNone()
    {
        Background.color = (Color)UtilityClass.HexColor(0, 0, 0, 0);
        Border.color = (Color)UtilityClass.HexColor(68, 68, 68, 255);
    }
}
