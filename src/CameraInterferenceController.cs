/*
 * Each frame, this copies the view camera's interference intensity onto a UI RawImage. The image
 * is hidden at zero intensity, and otherwise its material's EffectTransparency is set to that
 * intensity.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraInterferenceController : Singleton<CameraInterferenceController>
{
    [SerializeField] private RawImage _img;

    [SerializeField] private MimeRia.Camera.CameraInterference _viewCamera;

    private void Update()
    {
        float intensity = _viewCamera._interferenceIntensity;

        _img.enabled = intensity != 0;

        if (intensity != 0)
        {
            _img.material.SetFloat("EffectTransparency", intensity);
        }
    }
}
