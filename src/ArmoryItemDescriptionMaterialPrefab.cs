/*
 * Sets the icon and text of the first Image and TextMeshProUGUI found on this row or its children.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArmoryItemDescriptionMaterialPrefab : MonoBehaviour
{
    public void Initialize(Sprite icon, string txt)
    {
        GetComponentInChildren<Image>().sprite = icon;
        GetComponentInChildren<TMPro.TextMeshProUGUI>().text = txt;
    }
}
