/*
 * Drives the seismic activity panel. It keeps a one-second history of Richter values, shown as
 * columns of GeneralPoints, and reacts to SeismManager alert and quake events with a looping
 * background color animation and a looping FMOD alarm. Start subscribes the handlers, creates both
 * sound instances and starts the sampling timer. Every handler that starts a new background
 * animation first calls CleanSequence, so at most one loop drives Background at a time. OnDestroy
 * releases the sound instances.
 */
using DG.Tweening;
using FMOD.Studio;
using FMODUnity;
using System;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Seism;
using UnityEngine;
using UnityEngine.UI;
using static MimeRia.Seism.SeismManager;

public class SeismUIManager : MonoBehaviour
{
    public TMPro.TMP_Text ValueText;
    public TMPro.TMP_Text TranslatedText1;
    public TMPro.TMP_Text TranslatedText2;
    public List<GeneralPoints> Points;
    public Image Background;
    public Color Red;
    public Color Orange;
    public Color Yellow;

    /// <summary>
    /// Newest sample first. It never holds more entries than there are point columns.
    /// </summary>
    private List<float> Values = new();
    private Sequence backgroundAlert;

    EventInstance loopAlert;
    EventInstance loopASeism;
    void Start()
    {
        // UpdatePoints runs every second, with its first call one second after Start.
        InvokeRepeating("UpdatePoints", 1, 1);
        // After this, Points[0] is the last column assigned in the inspector. It is the column
        // that shows the newest value.
        Points.Reverse();
        // The translated label is split on spaces into two text fields, so the translation needs
        // at least two words.
        var splitseism = LocalizationManager.Translate("MainUI", "SEISM_CURRENT_ACTIVITY").Split(" ").ToList();
        TranslatedText1.text = splitseism[0];
        TranslatedText2.text = splitseism[1];

        loopAlert = RuntimeManager.CreateInstance("event:/UI/V2/AlarmDanger");
        loopAlert.setVolume(0.4f);
        loopASeism = RuntimeManager.CreateInstance("event:/UI/V2/AlarmSism");
        loopASeism.setVolume(0.6f);

        SeismManager.Access.OnAlertStart += () =>
        {
            CleanSequence();
            // Pulses yellow to orange, then reverses (Yoyo) forever. The callback starts the
            // danger alarm loop inside the animation.
            backgroundAlert = DOTween.Sequence()
                .AppendInterval(0)
                .Append(Background.DOColor(Yellow, 0.1f))
                .Append(Background.DOColor(Orange, 0.4f))
                .AppendCallback(() => loopAlert.start())
                .SetLoops(-1, LoopType.Yoyo)
                .Play();
        };

        SeismManager.Access.OnAlertEnd += () =>
        {
            // Only the sound stops here. The background keeps pulsing until a quake starts or ends
            // and clears it.
            loopAlert.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        };
        SeismManager.Access.OnSeismStart += () =>
        {
            CleanSequence();
            // Faster and redder than the alert pulse: 0.1 s to orange, then 0.2 s to red, looping
            // back and forth.
            backgroundAlert = DOTween.Sequence()
                .AppendInterval(0)
                .Append(Background.DOColor(Orange, 0.1f))
                .Append(Background.DOColor(Red, 0.2f))
                .AppendCallback(() => loopASeism.start())
                .SetLoops(-1, LoopType.Yoyo)
                .Play();
        };
        SeismManager.Access.OnSeismEnd += () =>
        {
            CleanSequence();
            // After a quake the background settles on the alert yellow instead of returning to its
            // original color.
            Background.DOColor(Yellow, 0.5f).Play();
            loopASeism.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        };
    }

    public void CleanSequence()
    {
        // Only a playing sequence is killed. The reference is cleared in every case, so the next
        // handler always starts from a fresh sequence.
        if (backgroundAlert != null && backgroundAlert.IsPlaying())
        {
            backgroundAlert.Kill();
        }
        backgroundAlert = null;
    }

    private void OnDestroy()
    {
        loopASeism.release();
        loopASeism.clearHandle();
        loopAlert.release();
        loopAlert.clearHandle();
    }

    private void OnApplicationQuit()
    {
        loopASeism.release();
        loopASeism.clearHandle();
        loopAlert.release();
        loopAlert.clearHandle();
    }

    /// <summary>
    /// Shifts the history by one. When the list is full, the oldest value (the last one) is
    /// dropped, and the current RichterValue is inserted at index 0. With 10 columns, the 11th call
    /// drops sample 1, so each column shows a value one second older than the column before it.
    /// </summary>
    public void UpdatePoints()
    {
        if (Values.Count == Points.Count)
        {
            Values.RemoveAt(Values.Count - 1);
        }
        Values.Insert(0, SismographManager.Access.RichterValue.Value);
        for (var i = 0; i < Values.Count; i++)
        {
            Points[i].UpdatePoints(Values[i]);
        }
        // The numeric readout shows the newest value with one decimal, taken from the first column
        // after it has been updated.
        ValueText.text = Points[0].Value.ToString("0.0");
    }
}
