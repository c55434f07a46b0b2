/*
 * Draws one column of intensity dots from a single value, lighting as many dots as the rounded
 * value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GeneralPoints : MonoBehaviour
{
    public GameObject PointPrefab;
    public List<Image> Points;
    public Color Red;
    public float Value;

    public void UpdatePoints(float pointNumber)
    {
        Value = pointNumber;
        var activePoints = Mathf.RoundToInt(pointNumber);
        for (var i = 0; i < Points.Count; i++)
        {
            // Mathf.RoundToInt rounds halves to even. For 4.6, five dots light: indices 0–3 white
            // and index 4 Red. Every dot from index 5 up gets the inactive color.
            Points[i].color = i < activePoints ? (i > 3 ? Red : Color.white) : (Color)UtilityClass.HexColor(0f, 0f, 0f, 0f);
        }
    }
}
