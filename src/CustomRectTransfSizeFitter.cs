/*
 * Holds a RectTransform reference; ExecuteAlways makes its Update run in edit mode as well.
 */
using UnityEngine;

[ExecuteAlways]
public class CustomRectTransfSizeFitter : MonoBehaviour
{
    public RectTransform _rectTran;


    void Update()
    {

    }
}
