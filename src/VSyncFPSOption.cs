/*
 * Shows the frame-rate control only while vertical sync is off, following changes from the
 * VSyncOption toggle.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class VSyncFPSOption : MonoBehaviour
{
    public VSyncOption vsync;
    public GameObject fps;

    void Start()
    {
        fps.SetActive(!Singleton<JsonManager>.Access.tmpSettingsData.video.vSync);
        // Pushes the stored state into the toggle so the toggle and the fps visibility agree at
        // start.
        vsync.ChangeValue(Singleton<JsonManager>.Access.tmpSettingsData.video.vSync);
    }

    void OnEnable()
    {
        vsync.OnValueChanged += UpdateFPS;
    }

    private void OnDisable()
    {
        vsync.OnValueChanged -= UpdateFPS;
    }

    void UpdateFPS(bool value)
    {
        // The nearest layout group from the parent upward is switched off while fps changes
        // visibility. It is re-enabled at end of frame, after the canvases are rebuilt.
        transform.parent.GetComponentInParent<VerticalLayoutGroup>().enabled = false;
        fps.SetActive(!value);
        StartCoroutine(ForceUpdateLayout());
    }

    IEnumerator ForceUpdateLayout()
    {
        yield return new WaitForEndOfFrame();
        Canvas.ForceUpdateCanvases();

        transform.parent.GetComponentInParent<VerticalLayoutGroup>().enabled = true;
    }
}
