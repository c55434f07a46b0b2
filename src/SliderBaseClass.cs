/*
 * Ties a child Slider to a subclass value: slider changes go through SetConnectedValue, and on
 * Awake the slider starts at GetConnectedValue.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class SliderBaseClass : MonoBehaviour
{

    protected Slider _refSlider;


    public abstract float GetConnectedValue();

    public abstract void SetConnectedValue(float value);


    void Awake()
    {
        _refSlider = GetComponentInChildren<Slider>();
        _refSlider.onValueChanged.AddListener(delegate { SetConnectedValue(_refSlider.value); });
        _refSlider.value = GetConnectedValue();
    }

}
