/*
 * Mirrors the camera interference level in the HUD. Update reads CameraInterference's intensity
 * every frame, but only while interference is enabled; otherwise the HUD keeps its last state.
 * RefreshUIBrouillage hides the warning objects at 0, shows the signal percent and a lit gauge
 * between 0 and 1, and shows the signal-lost state at 1 or above.
 */
using System.Collections.Generic;
using MimeRia.Camera;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_Brouillage : MonoBehaviour
{
    public CameraInterference CameraInterf;
    public TMP_Text PercentNoise;

    public GameObject SignalLost;
    public GameObject LoosingSignal;

    public Color TextColor;
    public float textIntensity;

    [Header("jauge")]
    public GameObject JaugeBg;
    [Header("jauge")]
    public GameObject SignalDirection;
    public Color On;
    public Color Off;
    public List<Image> JaugeBars;
    public Image FirstBarre;
    private float _intensity;
    public float deltaBorder = 150;
    public RectTransform SiganlDirecTrans;

    private void Start()
    {
        CameraInterf = CameraInterference.Access;
        RefreshUIBrouillage(0.00f);
    }

    private void Update()
    {
        if (!CameraInterf.EnableInterference) return;
        float intensity = CameraInterf._interferenceIntensity;
        _intensity = intensity;
        RefreshUIBrouillage(intensity);
    }
    private void RefreshUIBrouillage(float intensity)
    {
        if (intensity == 0)
        {
            if (LoosingSignal.activeInHierarchy) LoosingSignal.SetActive(false);
            if (SignalLost.activeInHierarchy) SignalLost.SetActive(false);
            if (SignalDirection.activeInHierarchy) SignalDirection.SetActive(false);
        }
        else
        {
            // Signal strength is 1 minus intensity. For example, intensity 0.254 gives 74.6, which
            // rounds to "75%".
            if (intensity < 1)
            {
                if (!LoosingSignal.activeInHierarchy) LoosingSignal.SetActive(true);
                if (!SignalDirection.activeInHierarchy) SignalDirection.SetActive(true);
                if (SignalLost.activeInHierarchy) SignalLost.SetActive(false);

                PercentNoise.text = Mathf.Round((1 - intensity) * 100).ToString() + "%";

                for (int i = 0; i < JaugeBars.Count; i++)
                {
                    // Bar i is lit while i/Count is below the signal. With 20 bars and intensity
                    // 0.25 the signal is 0.75, so bars 0 to 14 light up. The other branches leave
                    // the bar colors unchanged.
                    JaugeBars[i].color = (((float)i / (float)JaugeBars.Count) < (1 - intensity)) ? On : Off;
                }
            }
            else
            {
                if (!LoosingSignal.activeInHierarchy) LoosingSignal.SetActive(true);
                if (!SignalLost.activeInHierarchy) SignalLost.SetActive(true);
                if (!SignalDirection.activeInHierarchy) SignalDirection.SetActive(true);

                PercentNoise.text = "0%";
            }
        }
    }

    public void CreateAllBar()
    {
        var firstTrans = this.FirstBarre.transform;
        // Makes 33 copies of FirstBarre (i = 2 to 34), each offset 4*i along x from it under the
        // same parent. The copies are not added to JaugeBars.
        for (int i = 2; i < 35; i++)
        {
            Instantiate<Image>(FirstBarre, firstTrans.position + new Vector3(4 * i, 0, 0), firstTrans.rotation, firstTrans.parent).name = "bar n° " + i.ToString();
        }
    }
}
