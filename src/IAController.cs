/*
 * Runs the in-game AI tutorial guide. Unlocking a TUTO key either plays it at once or queues it in
 * WaitList. Playing a key shows its video panel when a matching clip exists, and types its
 * voiceline with a DOTween sequence. When that sequence completes or is killed, first plays fire
 * chained unlocks, and the EndOfTutoriel coroutine waits out the video, closes the panels and
 * pulls the next queued key. IsIAReady, _endOfTutorielPending and WaitList together decide whether
 * a new tutorial may start. Unlocked keys persist through Save and Initialization and feed a
 * replay menu of buttons.
 */
using DG.Tweening;
using EasyButtons;
using MELRONIA;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using MimeRia.StormEM;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class IAController : Singleton<IAController>
{
    public enum TUTO
    {
        CAMERA, MOVING, RESSOURCES, JUMP, ABILITIES, STATION, LOOT, INVENTORY, SAS, GENERATOR,
        VALIDATION, SUIT, BUILD, EAT,
        TRANSFORMATION, ENGINE, EVA1, EVA2, MINING, QUEUE,
        PROTOCOLES
    }

    public List<VideoClip> VideosTutos;

    public List<TUTO> UnlockedTutoriels;
    public List<TUTO> WaitList;
    public GameObject VideoPannel;
    public GameObject VideoPannelExtend;
    public GameObject SelectionMenu;
    public TMP_Text Voiceline;
    public TMP_Text ExtendTitle;
    /// <summary>
    /// The voiceline typing sequence; IsIAReady reads the AI as idle when it is null or not
    /// playing.
    /// </summary>
    private Sequence _sequence;

    public bool IsIAReady
    {
        get
        {
            return _sequence == null || !_sequence.IsPlaying();
        }
    }

    private Tween _videoPannelTween;
    private Tween _videoPannelExtendTween;
    /// <summary>
    /// True from the moment EndOfTutoriel starts until its video wait ends; while it is set, Unlock
    /// queues keys instead of playing them.
    /// </summary>
    private bool _endOfTutorielPending;
    private Tween _selectionMenuTween;

    public GameObject ContentPannelListUnlockedTutoriels;
    public GameObject prefabButtonTuto;


    public VideoPlayer RefVideo;
    public VideoPlayer RefVideoExtended;

    public AudioSource SourceAudio;

    [Button]
    public void Unlock(TUTO key)
    {
        // A key that is already queued or unlocked is ignored, so repeated triggers do nothing.
        if (WaitList.Any((elem) => elem == key) || UnlockedTutoriels.Any((elem) => elem == key)) return;
        // The key joins UnlockedTutoriels even when it is only queued, so it can appear in the
        // replay menu before it has played. It plays now only if nothing is queued ahead of it, no
        // voiceline is typing and no end-of-tutorial wait is running.
        UnlockedTutoriels.Add(key);
        if (WaitList.Count() == 0 && IsIAReady && !_endOfTutorielPending) PlayTutoriel(key, true);
        else WaitList.Add(key);
    }

    /// <summary>
    /// Uses the same duplicate check as Unlock but never plays or queues the key, so OnEnter and
    /// EventCallBack never run for it.
    /// </summary>
    public void UnlockWithoutTrigger(TUTO key)
    {
        if (WaitList.Any((elem) => elem == key) || UnlockedTutoriels.Any((elem) => elem == key)) return;
        UnlockedTutoriels.Add(key);
    }

    public bool IsUnlock(TUTO key)
    {
        return WaitList.Any((elem) => elem == key) || UnlockedTutoriels.Any((elem) => elem == key);
    }

    #region Singleton Logic

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);

        // The lists are rebuilt and the panels closed on every initialization. Only
        // UnlockedTutoriels is restored on load, so WaitList always starts empty.
        UnlockedTutoriels = new List<TUTO>();
        WaitList = new List<TUTO>();
        CloseTutorial();
        if (newGame)
        {
            // Skipping silently unlocks all 21 keys without playing any. Otherwise the chain
            // starts with CAMERA five seconds in, and EventCallBack continues it.
            if (dataManager.TutorielSkipped)
            {
                (System.Enum.GetValues(typeof(TUTO)) as TUTO[]).ToList().ForEach(t => UnlockedTutoriels.Add(t));
            }
            else
            {
                this.InstructionWithDelay(5f, () => Unlock(TUTO.CAMERA), true);
            }
        }
        else
        {
            UnlockedTutoriels = LoadListEnum<TUTO>("UnlockedTutoriels");
        }
    }

    public override void Save(DataManager dataManager)
    {
        base.Save(dataManager);
        SaveListEnum(UnlockedTutoriels, "UnlockedTutoriels");
    }

    #endregion



    [Button]
    public void PlayTutoriel(TUTO key, bool firstTimePlayed = false)
    {
        // Stopping by name works only because DisplayVoiceline also starts the coroutine by name.
        // Clearing the flag lets Unlock play keys directly again.
        StopCoroutine(nameof(EndOfTutoriel));
        _endOfTutorielPending = false;
        // OnEnter effects run only on a first play, never on replays from the menu.
        if (firstTimePlayed)
        {
            OnEnter(key);
        }



        // Ambient keys, and keys without a clip named like VIDEOTUTO_EVA1 for EVA1, get only the
        // voiceline. Other keys open the small panel, close the extended panel and the menu, and
        // load the same clip into both players.
        if (!IsAmbient(key) && VideosTutos.Exists(v => v.name == $"VIDEOTUTO_{key}"))
        {
            UtilityClass.OpenUIwithCrossFade(VideoPannel, ref _videoPannelTween,
                true, 0.25f);
            UtilityClass.OpenUIwithCrossFade(VideoPannelExtend, ref _videoPannelExtendTween,
                false, 0.25f);
            UtilityClass.OpenUIwithCrossFade(SelectionMenu, ref _selectionMenuTween,
                false, 0.25f);

            ExtendTitle.text = LocalizationManager.Translate("TUTORIEL", $"{key}_TITLE");
            RefVideo.clip = VideosTutos.Find(v => v.name == $"VIDEOTUTO_{key}");
            RefVideoExtended.clip = VideosTutos.Find(v => v.name == $"VIDEOTUTO_{key}");
        }

        // firstTimePlayed is passed on as the callback flag, so the chained unlocks in
        // EventCallBack happen only once per key.
        DisplayVoiceline(LocalizationManager.Translate("TUTORIEL", $"{key}_VOICELINE"), key, firstTimePlayed);
    }

    [Button]
    public void DisplayVoiceline(string voiceline, TUTO key, bool callback)
    {
        // The previous sequence is killed first, so two typewriter tweens never write into
        // Voiceline at the same time.
        Voiceline.text = "";
        if (_sequence != null)
        {
            _sequence.Kill();
            _sequence = null;
        }

        // The text grows at 15 characters per second, so a 90-character line takes 6 s.
        // SetUpdate(true) keeps it running while Time.timeScale is 0. Completion auto-kills the
        // sequence, and any kill, including one from CloseTutorial, runs the kill callback. That
        // callback fires EventCallBack when requested and starts EndOfTutoriel by name.
        _sequence = DOTween.Sequence()
            .SetUpdate(true)
            .SetAutoKill(true)
            .OnKill(() => _sequence = null)
            .Append(DOTween.To(() => Voiceline.text, s => Voiceline.text = s, voiceline, voiceline.Length / 15f))
            .OnKill(() => { 
                if(callback) EventCallBack(key); 
                StartCoroutine(nameof(EndOfTutoriel));
            })
            .Play();

        // The matching spoken line is requested from Dialogues under an id such as TUTO_CAMERA.
        Dialogues.Access.Play(VL_SPEAKER.AI, $"TUTO_{key}");
    }

    public IEnumerator EndOfTutoriel()
    {
        _endOfTutorielPending = true;
        // Waits while the small player is playing and is under 99% of its length (a 20 s clip
        // releases at 19.8 s), or while the extended player is playing. When neither is playing,
        // the loop exits at once.
        while ((RefVideo.isPlaying && RefVideo.time < RefVideo.length * 0.99f) || RefVideoExtended.isPlaying)
            yield return null;

        _endOfTutorielPending = false;
        // Closing first and then draining the queue plays the next waiting key, if any, as a first
        // play.
        CloseTutorial();
        EmptyWaitList();

    }

    private void EmptyWaitList()
    {
        // The queue is first-in first-out and drains only when the AI is idle. The head is played
        // as a first play and then removed.
        if (WaitList.Count == 0 || !IsIAReady) return;
        PlayTutoriel(WaitList[0], true);
        WaitList.RemoveAt(0);
    }

    public void CloseTutorial()
    {
        // Stops the typing, clears the text and hides every panel, which in turn may start the
        // next queued key.
        if (_sequence != null && _sequence.IsPlaying())
        {
            _sequence.Kill();
            _sequence = null;
        }
        Voiceline.text = "";
        ClosePannels();
    }

    public void OpenUnlockedTutorielList()
    {
        // Old buttons are destroyed and rebuilt from UnlockedTutoriels every time. Ambient keys
        // are left out because they have no video to replay.
        foreach (Transform child in ContentPannelListUnlockedTutoriels.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (var tuto in UnlockedTutoriels.Where(tuto => !IsAmbient(tuto)))
        {
            // Each listener captures its own tuto because foreach declares a fresh variable per
            // iteration. The button's first text field gets the localized {key}_TITLE.
            Instantiate(prefabButtonTuto, ContentPannelListUnlockedTutoriels.transform)
                .GetComponent<UI_Menu_BTN_Controller>()
                .Do(btn => btn.OnClick.AddListener(() => OnTutorielButtonClick(tuto)))
                .Do(btn => btn.Text[0].Object.text = LocalizationManager.Translate("TUTORIEL", $"{tuto}_TITLE"));
        }

    }

    public void OnTutorielButtonClick(TUTO key)
    {
        CloseTutorial();
        // Replays with firstTimePlayed false, so there is no OnEnter and no chained unlock. The
        // 0.26 s wait is just over the 0.25 s panel fade.
        this.InstructionWithDelay(0.26f, () => PlayTutoriel(key), false);
    }

    [Button]
    public void Extend(bool value)
    {
        // Shows exactly one of the two video panels: the extended one when value is true, the
        // small one otherwise.
        UtilityClass.OpenUIwithCrossFade(VideoPannel, ref _videoPannelTween,
            !value, 0.25f);
        UtilityClass.OpenUIwithCrossFade(VideoPannelExtend, ref _videoPannelExtendTween,
            value, 0.25f);
    }

    [Button]
    public void SwitchExtend()
    {
        // Switches to extended when the small panel is active, and back to small otherwise.
        Extend(VideoPannel.activeInHierarchy);
    }

    public void ClosePannels()
    {
        UtilityClass.OpenUIwithCrossFade(VideoPannel, ref _videoPannelTween,
                false, 0.25f);
        UtilityClass.OpenUIwithCrossFade(VideoPannelExtend, ref _videoPannelExtendTween,
            false, 0.25f);
        UtilityClass.OpenUIwithCrossFade(SelectionMenu, ref _selectionMenuTween,
            false, 0.25f);
        // Also drains the wait list, so closing the panels can start the next queued tutorial at
        // once if the AI is idle.
        if (_sequence != null && _sequence.IsPlaying())
        {
            _sequence.Kill();
            _sequence = null;
        }

        EmptyWaitList();
    }

    public void ClickOnIASymbol()
    {
        // Toggles the selection menu, always hides both video panels, and rebuilds the button list
        // only when the menu opens.
        bool value = !SelectionMenu.activeInHierarchy;
        UtilityClass.OpenUIwithCrossFade(VideoPannel, ref _videoPannelTween,
               false, 0.25f);
        UtilityClass.OpenUIwithCrossFade(VideoPannelExtend, ref _videoPannelExtendTween,
            false, 0.25f);
        UtilityClass.OpenUIwithCrossFade(SelectionMenu, ref _selectionMenuTween,
            value, 0.25f);
        if (value) OpenUnlockedTutorielList();
    }

    #region CallBacks


    public void EventCallBack(TUTO tutoriel)
    {
        // Runs when a first-play voiceline completes or is killed. Most cases unlock the next key
        // of a chain after a delay; for example, CAMERA unlocks MOVING 5 s later and
        // TRANSFORMATION unlocks ENGINE after 60 s.
        switch (tutoriel)
        {
            case TUTO.CAMERA:
                this.InstructionWithDelay(5f, () => Unlock(TUTO.MOVING), true);
                break;
            case TUTO.STATION:
                // STATION chains nothing and instead sets the storm loading value to 0.6.
                StormEmManger.Access.StormLoading.Value = 0.6f;
                break;
            case TUTO.TRANSFORMATION:
                this.InstructionWithDelay(60f, () => Unlock(TUTO.ENGINE), true);
                break;
            case TUTO.VALIDATION:
                this.InstructionWithDelay(2f, () => Unlock(TUTO.BUILD), true);
                break;
            case TUTO.EVA1:
                this.InstructionWithDelay(2f, () => Unlock(TUTO.EVA2), true);
                break;
            case TUTO.MINING:
                this.InstructionWithDelay(5f, () => Unlock(TUTO.QUEUE), true);
                break;
            case TUTO.QUEUE:
                this.InstructionWithDelay(5f, () => Unlock(TUTO.PROTOCOLES), true);
                break;

            default:
                break;
        }
    }

    public void OnEnter(TUTO tutoriel)
    {
        // Starts UI blinking as the tutorial begins on a first play: four resources for
        // RESSOURCES, skills for ABILITIES and protocols for PROTOCOLES.
        switch (tutoriel)
        {
            case TUTO.RESSOURCES:
                UiManager.Access.StartBlinkRessources(new List<RESSOURCES>() { RESSOURCES.RATION, RESSOURCES.CARBON_FIBER, RESSOURCES.ELECTRONIC_PART, RESSOURCES.CARBON_NANOTUBE }, 3);
                break;
            case TUTO.ABILITIES:
                UiManager.Access.StartBlinkSkills(3);
                break;
            case TUTO.PROTOCOLES:
                UiManager.Access.StartBlinkProtocol(3);
                break;
            default:
                break;
        }
    }

    #endregion

    public bool IsAmbient(TUTO tutoriel)
    {
        // Ambient keys get a voiceline but no video panel and no replay button. They are still
        // unlocked and queued like any other key.
        switch (tutoriel)
        {
            case TUTO.INVENTORY:
            case TUTO.VALIDATION:
            case TUTO.EVA2:
            case TUTO.PROTOCOLES:
                return true;
            default:
                return false;
        }
    }


}
