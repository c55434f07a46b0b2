/*
 * Drives one goal row in the interface: ChangeColor, ChangeText and ToggleCheckMark each update
 * one part of the row when called. Nothing is read back from the row.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GoalPrefab : MonoBehaviour
{
    [Serializable]
    public class ColorEvent
    {
        public UnityEvent<Color> Event;
        public Color Color = Color.white;
    }

    public Image CheckMark;
    public Image BorderImage;
    public RectTransform CheckBox;
    public TextMeshProUGUI Text;
    public List<Image> Images;

    public void ChangeColor(Color color)
    {
        // Tints every Image in the list at once, so any image left out of Images keeps its old
        // color.
        Images.ForEach(i => i.color = color);
    }

    public void ChangeText(string text)
    {
        Text.text = text;
    }

    public void ToggleCheckMark(bool complete)
    {
        CheckMark.gameObject.SetActive(complete);
    }
}
