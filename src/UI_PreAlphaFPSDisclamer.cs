/*
 * An overlay showing play time, an averaged frame rate and the build version. SecondEllapsed adds
 * scaled time every frame and is reset only for a new game. Initialization also starts a text
 * refresh once per second. The FPS text averages instantaneous rates over blocks of 20 frames.
 */
using UnityEngine;
using TMPro;

public class UI_PreAlphaFPSDisclamer : Singleton<UI_PreAlphaFPSDisclamer>
{
    public TMP_Text Timer;
    public TMP_Text FPS;
    public TMP_Text TextNewVersion;


    public CustomFloat SecondEllapsed;

    int hour;
    int min;
    int sec;
    private float _accu = 0;
    private int _count = 0;
    private int numberFrameAverage = 20;

    [EasyButtons.Button]
    public string GameTimeHourMinute()
    {
        var time = System.TimeSpan.FromSeconds(SecondEllapsed.Value);
        return $"{time.Hours:D2}h:{time.Minutes:D2}m";
    }

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        if (newGame)
        {
            SecondEllapsed.Value = 0;
        }
        // The timer text is refreshed by this repeating call, starting after 1 s, so it can lag
        // Update by up to a second.
        InvokeRepeating("RefreshText", 1, 1);

        RefreshVersion();
    }

    public override void Save(DataManager dataManager)
    {
        base.Save(dataManager);

        Debug.Log(PersistanceID);
    }
    public void RefreshText()
    {
        Timer.text = $"{min} : {sec}";
    }

    private void Update()
    {
        SecondEllapsed.Value += Time.deltaTime;
        // For 125.7 s, min is 2 and sec is 5; minutes do not wrap at 60 and neither value is
        // zero-padded.
        min = Mathf.FloorToInt((SecondEllapsed.Value / 60));
        sec = Mathf.FloorToInt((SecondEllapsed.Value % 60));

        // Each sample is truncated before it is summed, and unscaled time keeps the rate
        // independent of game speed.
        _accu += (int)(1 / Time.unscaledDeltaTime);
        _count++;

        if (_count >= numberFrameAverage)
        {
     
            FPS.text = $"{(int)(_accu / numberFrameAverage)} FPS";
            _count = 0;
            _accu = 0;
        }


    }

    void RefreshVersion()
    {
        TextNewVersion.text = $"TPSD ALPHA {Singleton<DataManager>.Access.version}";
    }
}
