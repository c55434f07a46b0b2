/*
 * Runs a subscription gauge in two phases, both driven from Update. First a countdown counts
 * _coolDown up; when it reaches its length for the first time, the sub goal is read from the
 * slider, the goal-setting UI is destroyed, the gauge is shown and _coolDown is frozen at -1.
 * While _coolDown is -1, NewSub adds each contribution as a fraction of the goal, and revenge
 * windows open after random waits. In an open window, each distinct user's NewRevengeCommand feeds
 * a share into NewSub. Progress is shown as an on-screen message and, when a TwitchManager is
 * present, sent to the channel chat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using FMODUnity;
using UnityEngine.Localization;
using MELRONIA;
using MimeRia.Clock;

public class HazardJauge : Singleton<HazardJauge>
{
    [SerializeField] Image Jauge;
    [SerializeField] Slider SubSlider;
    /// <summary>
    /// The audio cues at 300 and 540 seconds fit the default 600: 600-300 leaves five minutes and
    /// 600-540 leaves one.
    /// </summary>
    [SerializeField] private float initialCoolDown = 600f;
    [SerializeField] private float regularCoolDown;
    /// <summary>
    /// This sub goal applies until the first countdown ends and the slider value replaces it.
    /// </summary>
    private int defautNumberSubscription = 5;
    [SerializeField] private float _jaugeAmount; //this is the private var that contains the percentage state of the Hazard Jauge, it's in [SerializeField] for debug reason
    /// <summary>
    /// Holds seconds elapsed in the countdown; -1 is a sentinel meaning the countdown is over and
    /// subs are accepted.
    /// </summary>
    [SerializeField] private float _coolDown; //HazardJauge need to be level up 1 time before start triggering automatically and show menu. After that all is handled automatically
    private float _coolDownLength;
    private float _numberSubPerJauge; // this is the private var that contains the number of sub needed to complete the HazardJauge.

    /// <summary>
    /// Stays true until the first countdown completes; it gates the intro audio cues and the
    /// one-time setup in RefreshCoolDown.
    /// </summary>
    private bool _firstCooldown;


    private PlayerControls _playerControls;


    [CenteredHeader("SET SUB GOAL")]
    [SerializeField] TwitchSetSubController SetSubController;

    [CenteredHeader("RIGHT TEXT")]
    [SerializeField] TMP_Text RightText;
    [SerializeField] LocalizedString START_IN;
    [SerializeField] LocalizedString HAZAROMETER;

    [CenteredHeader("MONEY TIME")]
    [SerializeField] float _cooldownMoneyTime;
    /// <summary>
    /// Holds the random wait, in seconds, before the next revenge window opens.
    /// </summary>
    [SerializeField] float _nextMoneyTime;
    /// <summary>
    /// Is -1 while no revenge window is open, otherwise seconds since the window opened.
    /// </summary>
    [SerializeField] float _timerMoneyTime;
    int counterSoundRepeating;

    /// <summary>
    /// Names already counted in the current revenge window, so each user counts once per window.
    /// </summary>
    List<string> UserTrigger = new List<string>();

    private void Start()
    {
        _playerControls = Singleton<InputManager>.Access.InputControls;
        // Destroy takes effect at the end of the frame, so the rest of Start still runs.
        if (Singleton<TwitchManager>.Access == null || (Singleton<TwitchManager>.Access != null && !Singleton<TwitchManager>.Access.TwitchModeOn))
        {
            Destroy(gameObject);
        }

        _numberSubPerJauge = defautNumberSubscription;
        _coolDown = 0;
        _coolDownLength = initialCoolDown;
        _jaugeAmount = 0f;
        _firstCooldown = true;

        // Deactivating and then reactivating the first child re-runs its OnDisable and OnEnable
        // callbacks.
        transform.GetChild(0).gameObject.SetActive(false);
        transform.GetChild(0).gameObject.SetActive(true);

        CinqMinLeft = false;
        OneMinLeft = false;
        _minuteTriggered = false;
        counterSoundRepeating = 0;
        // Fires at once and then every 60 s until TriggerMinuteSound cancels it.
        InvokeRepeating(nameof(TriggerMinuteSound), 0, 60f);

        _timerMoneyTime = -1f;


    }

    private void Update()
    {
        // if we are not waiting for hazard, refresh the hazard happen progression
        if (_coolDown != -1)
        {
            RefreshCoolDown();
        }

        //if hazard is idle, refresh the hazard event progression
        if(_coolDown == -1)
        {
            // The revenge timer only advances once the countdown has finished.
            RefreshMoneyTime();
        }

        if (_firstCooldown)
        {
            RefreshIntroTriggerAudio();
        }

        //this method use for display text in right on top of HazardJauge
        RefreshRightText();
    }

    bool CinqMinLeft;
    bool OneMinLeft;
    public void RefreshIntroTriggerAudio()
    {
        // _coolDown counts up, so each cue fires at elapsed time; the flags make each cue play
        // once.
        if(!CinqMinLeft && _coolDown >= 300)
        {
            CinqMinLeft = true;
            Dialogues.Access.PlayAI(AI_KEYS.TWITCH_5MIN_LEFT);
        }

        if(!OneMinLeft && _coolDown >= 540)
        {
            OneMinLeft = true;
            Dialogues.Access.PlayAI(AI_KEYS.TWITCH_1MIN_LEFT);

        }
    }

    public void TriggerMinuteSound()
    {
        Debug.Log($"trigger sound every minute");
        RuntimeManager.PlayOneShot("event:/Twitch/UI/ClickMinute", Vector3.zero);
        counterSoundRepeating++;

        // The ninth click plays at 480 s, and the repetition stops there.
        if(counterSoundRepeating >= 9)
        {
            CancelInvoke(nameof(TriggerMinuteSound));
        }

    }

    #region SubscriptionTrigger
    /// <summary>
    /// HazardJauge need to be level up 1 time before start triggering automatically and show menu. After that all is handled automatically
    /// </summary>
    bool _minuteTriggered;
    public void RefreshCoolDown()
    {
        _coolDown += Time.deltaTime;
        // Reaching the length shows the gauge at its current fill, freezes the countdown and
        // schedules the first revenge window.
        if(_coolDown >= _coolDownLength)
        {

            if (_firstCooldown)
            {
                // Because _firstCooldown becomes false, the slider is read only once; destroying
                // the set-up controller removes the way to change the goal.
                _numberSubPerJauge = SubSlider.value;
                Destroy(SetSubController.gameObject);
                Jauge.transform.parent.gameObject.SetActive(true);
                _coolDownLength = regularCoolDown;
                _firstCooldown = false;
                RuntimeManager.PlayOneShot("event:/Twitch/UI/RevengeStart", Vector3.zero);
            }

            RefreshJauge();

            //set to -1 to freeze the cooldown refresh and unlock money time
            _coolDown = -1;

            ResetMoneyTime();


        }
    }



    [EasyButtons.Button]
    public void NewSub(float power, string suberName)
    {
        // Subs are ignored until the countdown has finished.
        if(_coolDown != -1) return;
        // With goal 5 and power 1, the gauge gains 0.2; the value is not clamped at 1.
        _jaugeAmount += power / _numberSubPerJauge;


        // Below full, a progress sound plays; if no window is open, the wait before the next
        // window restarts.
        if(_jaugeAmount < 1)
        {
            RuntimeManager.PlayOneShot("event:/Twitch/UI/SubPogress", Vector3.zero);
            if (_timerMoneyTime == -1)
            {
                ResetMoneyTime();
            }
        }

        RefreshJauge();

        // Passes the contribution as a percentage of the goal, so 0.2 becomes 20.
        TriggerContributor(suberName, (power/_numberSubPerJauge)*100);

    }
    void RefreshJauge()
    {
        Jauge.fillAmount = _jaugeAmount;
    }

    public void RefreshRightText()
    {

        if(_coolDown != -1)
        {
            // Splits the remaining seconds into minutes and seconds, so 125.4 shows as 02:05.
            float time = _coolDownLength - _coolDown;
            float f = Mathf.Floor(time / 60);
            float s = time % 60;
            RightText.text = $"{UtilityClass.Translate(START_IN)} {f:00}:{s:00}";
        }
        else
        {
            // A fill of 0.45 shows as 45%.
            float percent = _jaugeAmount * 100;
            RightText.text = $"{percent:f0}% {UtilityClass.Translate(HAZAROMETER)}";
        }


    }
    #endregion

    #region Trigger Chanel and UI contributor
    [Header("CONTRIBUTOR MSG")]
    public Transform Parent;
    public GameObject TextPrefab;

    GameObject _instanciedText;
    public LocalizedString CataProgressMsg;
    [EasyButtons.Button]
    public void TriggerContributor(string name, float percent)
    {
        // Only one contributor message exists at a time, so the previous one is destroyed first.
        if (_instanciedText != null)
            Destroy(_instanciedText);

        _instanciedText = Instantiate(TextPrefab, Parent);

        string msg = $"{name} {UtilityClass.Translate(CataProgressMsg).ToUpper()} {percent.ToString("F0")}%";
        _instanciedText.GetComponent<TMP_Text>().text = msg;

        if (TwitchManager.Access != null)
        {
            // Chat gets the same text, with the translated part in lower case instead of upper
            // case.
            string weruChatext = $"{name} {UtilityClass.Translate(CataProgressMsg).ToLower()} {percent.ToString("F0")}%";
            TwitchManager.Access.SendMessageToChannel(weruChatext);
        }

    }
    #endregion

    #region EVENT SUB
    void RefreshMoneyTime()
    {
        // timer moneyTime > -1 pour savoir si on le declenche a taper sur une seule entrée.
        // on veut pas de doublons
        // reset quand le cooldown est pour le event

        if(_timerMoneyTime != -1)
        {
            _timerMoneyTime += Time.deltaTime;

            // A window lasts 15 s; after that a closing message is sent and a new random wait
            // starts.
            if(_timerMoneyTime >= 15)
            {
                TwitchManager.Access.SendMessageToChannel("! FIN DE L'EVENT !");
                ResetMoneyTime();
            }

        }
        else
        {
            _cooldownMoneyTime += Time.deltaTime;

            if (_cooldownMoneyTime >= _nextMoneyTime)
            {
                // Opening a window empties the user list and starts its timer at 0, which makes
                // NewRevengeCommand accept commands.
                UserTrigger.Clear();
                _timerMoneyTime = 0f;
                RuntimeManager.PlayOneShot("event:/Twitch/UI/IncommingEvent", Vector3.zero);
                if (TwitchManager.Access != null)
                {
                    ClockController.Access.SetGameSpeed(1);
                    TwitchManager.Access.SendMessageToChannel("! REVENGE EVENT !");
                    TwitchManager.Access.SendMessageToChannel($"vous avez 15s pour taper !revenge.");
                }
            }
        }


    }

    void ResetMoneyTime()
    {
        _cooldownMoneyTime = 0;
        // Gives a wait between 180 and 600 seconds; for example, 4.5 gives 270 s.
        _nextMoneyTime = UnityEngine.Random.Range(3f, 10f) * 60f;
        _timerMoneyTime = -1;
    }

    [EasyButtons.Button]
    public void NewRevengeCommand(int numberLoggedUser, string userName)
    {
        // Commands count only while a window is open and only for names not yet in it.
        if (_timerMoneyTime != -1 && !UserTrigger.Contains(userName) )
        {
            UserTrigger.Add(userName);
            // If every logged user answers, the gauge gains 0.7 in total; with goal 5 and 10
            // users, amount is 0.35, and NewSub adds 0.07.
            float amount = _numberSubPerJauge*0.7f / numberLoggedUser;
            NewSub(amount, userName);
        }

    }
    #endregion
}
