/*
 * Sets the color property named by _property on the renderer's own material instance.
 */
using UnityEngine;

public class SetMaterialColor : MonoBehaviour
{
    [SerializeField]
    private Renderer _renderer;
    [SerializeField]
    private string _property = "CircleColor";

    public void SetColor(Color color)
    {
        _renderer.material.SetColor(_property, color);
    }
}
