/*
 * Every frame, in edit mode too, sizes _rectTran to the text's preferred size with the width
 * capped at MaxWidth; for example, a preferred width of 500 with MaxWidth 300 gives 300.
 */
using TMPro;
using UnityEngine;

[ExecuteAlways]
public class CustomContentSizeFitter : MonoBehaviour
{
    public TMP_Text Text;
    public float MaxWidth;

    public RectTransform _rectTran;


    void Update()
    {
        float width = Text.preferredWidth;

        if (width > MaxWidth)
        {
            width = MaxWidth;
        }

        _rectTran.sizeDelta = new Vector2(width, Text.preferredHeight);

    }
}
