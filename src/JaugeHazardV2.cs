/*
 * Runs a chat-driven revenge countdown for stream mode. Viewers vote for hazard types, and subs
 * and bits fill a gauge; when the countdown ends, the gauge's whole levels decide how many of the
 * hazards held by the first CommandDiplay slots fire. Start removes the object unless
 * TwitchManager exists with TwitchModeOn, then sets a 10-minute first countdown and a gauge of one
 * level. Each vote, sub or revenge refreshes both the vote ranking shown in the slots and the
 * gauge fill spread across them. TriggerRevenge then spends gauge levels and clears Votes.
 */
using DG.Tweening;
using EasyButtons;
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;

public class JaugeHazardV2 : Singleton<JaugeHazardV2>
{
    /// <summary>
    /// Ordered display slots: slot i shows the i-th most voted hazard and the fill of gauge level
    /// i+1, and its count caps how many hazards one revenge can fire.
    /// </summary>
    public List<EventController> CommandDiplay;

    [Space(10)]
    [Header("cooldown")]
    public float _cooldown;
    /// <summary>
    /// _cooldown counts seconds since the last revenge and _nextCooldown is the target; the
    /// countdown text shows their difference.
    /// </summary>
    public float _nextCooldown;
    public TMP_Text CoolDown;

    [Space(10)]
    [Header("Revenge")]
    public TMP_Text RevengePercent;
    public TMP_Text Level;
    /// <summary>
    /// Gauge measured in levels, where 1.0 is one full slot; the text shows it times 100 as a
    /// percent, so 2.4 reads "240%".
    /// </summary>
    public float _revengeJauge;
    /// <summary>
    /// Sub power needed to fill one level, copied once in Start; a later change to
    /// TwitchManager.SubGoals is not read by this class.
    /// </summary>
    public float _subGoalPerJauge;

    [Space(10)]
    [Header("Sub Text")]
    public TMP_Text SubMessage;
    public LocalizedString MadeJaugeProgress;

    [Space(10)]
    [Header("MSG Chat revenge activated")]
    public GameObject PrefabMessage;

    public LocalizedString BotPromoMessage;

    /// <summary>
    /// Minute ticks counted by TriggerMinuteSound, which stops itself at ten.
    /// </summary>
    int counterSoundRepeating;

    private void Start()
    {
        _playerControls = InputManager.Access.InputControls;
        if ((TwitchManager.Access == null) || (TwitchManager.Access != null && !TwitchManager.Access.TwitchModeOn))
        {
            // Destroy waits for the end of the frame; disabled, the Update of this frame does not
            // fire a revenge with the countdown still at 0.
            enabled = false;
            Destroy(gameObject);
            return;
        }

        _subGoalPerJauge = TwitchManager.Access.SubGoals;
        _cooldown = 0;
        _nextCooldown = 10 * 60; // 10 minutes
        // Starting at one level means a revenge with no subs still fires the hazard of the first
        // slot.
        _revengeJauge = 1;
        RefreshDiplayRevenges();
        SubMessage.text = "";

        counterSoundRepeating = 0;
        // TriggerMinuteSound first runs at once and then every 60 s until it cancels itself;
        // SpamTwitchChannel first runs after 60 s and then every 600 s while the object lives.
        InvokeRepeating("TriggerMinuteSound", 0f, 60f);
        InvokeRepeating("SpamTwitchChannel", 60, 10 * 60);
    }
    private void Update()
    {
        _cooldown += Time.deltaTime;
        // With _nextCooldown at 600, the revenge fires once 600 s of scaled delta time have built
        // up; the next wait is drawn between 180 and 300 s.
        if (_cooldown >= _nextCooldown)
        {
            _cooldown = 0;
            _nextCooldown = Random.Range(3f, 5f) * 60;
            TriggerRevenge();
        }
        // Runs after any reset, so the text already shows the new countdown on the frame a revenge
        // fires.
        RefreshCoolDown();
    }

    #region Fonction Global (Vote , RefreshJauge, TriggerStuff...)
    /// <summary>
    /// Keyed by username, so a viewer's later vote replaces the earlier one and each viewer counts
    /// once.
    /// </summary>
    public Dictionary<string, EventController.HazardEvent> Votes = new Dictionary<string, EventController.HazardEvent>();
    [Button]
    public void NewVote(string voteTag, string username)
    {
        if (username == "") { return; }

        EventController.HazardEvent hazardEvent;
        // The tag is lowercased before parsing because the match is case-sensitive; chat "!Blind"
        // arrives as "Blind" and matches blind. A tag that fails to parse leaves Votes unchanged.
        if (System.Enum.TryParse(voteTag.ToLower(), out hazardEvent))
        {
            Votes[username] = hazardEvent;
            RefreshVoteDisplay();
            RefreshDiplayRevenges();
        }
    }

    [Button]
    public void NewSub(float power, string suberName)
    {
        // With SubGoals 5, a power of 1 adds 0.2 level, and the message below shows "20%", this
        // sub's share of one level rather than the gauge total.
        _revengeJauge += power / _subGoalPerJauge;
        RuntimeManager.PlayOneShot("event:/Twitch/UI/SubPogress");

        SubMessage.text = $"{suberName} {UtilityClass.Translate(MadeJaugeProgress).ToUpper()} {(power * 100 / _subGoalPerJauge):f0}%";
        if (TwitchManager.Access != null)
        {
            TwitchManager.Access.SendMessageToChannel($"{suberName} {UtilityClass.Translate(MadeJaugeProgress).ToLower()} {(power * 100 / _subGoalPerJauge):f0}%");
        }
        RefreshDiplayRevenges();
    }
    [Button]
    public void NewBits(string userName, float amount)
    {
        // 300 bits count as one sub power: 150 bits with SubGoals 5 give 0.5 / 5 = 0.1 level,
        // shown as 10%.
        NewSub(amount / 300, userName);
    }
    [Button]
    public void SpamTwitchChannel()
    {
        // Only reached through the InvokeRepeating set up in Start, which runs only after
        // TwitchManager.Access was found.
        TwitchManager.Access.SendMessageToChannel(UtilityClass.Translate(BotPromoMessage));
    }

    void RefreshVoteDisplay()
    {
        // Entry i holds the vote count for the i-th value returned by GetValues; the cast of an
        // index back to HazardEvent below relies on the members' values being 0, 1, 2… with no
        // gaps.
        List<int> VoteValue = new List<int>();
        //Get each value for every type of event
        foreach (EventController.HazardEvent Hazard in System.Enum.GetValues(typeof(EventController.HazardEvent)))
        {
            VoteValue.Add(Votes.Where(s => s.Value == Hazard).Count());
        }
        //Assign display
        foreach (EventController Event in CommandDiplay)
        {
            // Each slot takes the current highest count; IndexOf returns the lowest index on a
            // tie, and -1 marks it used. Counts [0,3,1,3] give slots indices 1, 3, 2, 0.
            int _value = VoteValue.Max();
            int _index = VoteValue.IndexOf(_value);
            VoteValue[_index] = -1;
            Event.RefreshVote(_value, (EventController.HazardEvent)(_index));
        }
    }
    void TriggerRevenge()
    {
        RuntimeManager.PlayOneShot("event:/Twitch/UI/IncommingEvent");

        // A gauge of 2.4 fires 2 hazards, those of slots 0 and 1, and the loop never goes past the
        // number of slots.
        int EventToTrigger = Mathf.FloorToInt(_revengeJauge);
        //Trigger each revenge
        for (int i = 0; i < Mathf.Min(EventToTrigger, CommandDiplay.Count); i++)
        {
            TriggerEvent(CommandDiplay[i].HazardEvt);
        }
        // Keeps one level and spends the rest, at most 5: 2.4 becomes 1.4 and 7.3 becomes 2.3, so
        // a gauge at or above 1 stays at or above 1.
        _revengeJauge -= (EventToTrigger - 1 >= 5 ? 5 : EventToTrigger - 1);
        // The slots' hazards were read above before the votes are cleared and the ranking is
        // redrawn from zero counts.
        Votes.Clear();
        RefreshVoteDisplay();
        RefreshDiplayRevenges();
        //Display message on chat UI
        Instantiate(PrefabMessage, transform.parent.parent);
    }
    void RefreshCoolDown()
    {
        // 250.2 s remaining gives minutes 4 and seconds 10.2, shown as "04:10".
        float RemainingTime = _nextCooldown - _cooldown;
        float minutes = Mathf.Floor(RemainingTime / 60);
        float seconds = RemainingTime % 60;
        CoolDown.text = $"{minutes:00}:{seconds:00}";
    }
    void RefreshDiplayRevenges()
    {
        RevengePercent.text = $"{_revengeJauge * 100:f0}%";
        int _revengeLvl = Mathf.FloorToInt(_revengeJauge);
        Level.text = $"LVL {_revengeLvl}";

        // Hands out one full level per slot and the remainder to the next: 2.4 over four slots
        // gives 1, 1, 0.4, 0. An exact 1.0 left over goes through the second branch, so it still
        // fills a slot completely.
        float jaugeProgress = _revengeJauge;
        for (int i = 0; i < CommandDiplay.Count; i++)
        {
            if (jaugeProgress > 1)
            {
                CommandDiplay[i].RefreshJauge(1);
                jaugeProgress -= 1;
            }
            else if (jaugeProgress > 0)
            {
                CommandDiplay[i].RefreshJauge(jaugeProgress);
                jaugeProgress = 0;
            }
            else
            {
                CommandDiplay[i].RefreshJauge(0);
            }
        }
    }

    [Button]
    public void TriggerEvent(EventController.HazardEvent hazardEvt)
    {
        switch (hazardEvt)
        {
            case EventController.HazardEvent.blind:
                StartCoroutine(OnBlind());
                break;
            case EventController.HazardEvent.confused:
                StartCoroutine(InvisibleMouse());
                break;
            case EventController.HazardEvent.exhaust:
                // Halves the hunger and tiredness gauge values of each character that
                // GetAllCharAlive returns.
                foreach (MimeRia.Character.ControllerChar hero in MimeRia.Character.CharacterManager.Access.GetAllCharAlive())
                {
                    hero.GetJauge(JAUGE.HUNGER).Jauge.Value = hero.GetJauge(JAUGE.HUNGER).Jauge.Value / 2;
                    hero.GetJauge(JAUGE.TIREDNESS).Jauge.Value = hero.GetJauge(JAUGE.TIREDNESS).Jauge.Value / 2;
                }
                break;
            case EventController.HazardEvent.shortage:
                // Halves the amount of each resource in the inspector-assigned Ressources list.
                foreach (Ressource R in Ressources)
                {
                    R.Amount.Value = R.Amount.Value / 2;
                }
                break;
            case EventController.HazardEvent.sismic:
                // A quake as the world's own: magnitude and alert length from the balancing data.
                MimeRia.Seism.SeismManager.Access.NewSeism((int)EquilibrageManager.Value<float>(BalancingKey.THREAT_SISMIC_MAGNITUDE_INITIAL_VALUE) + EquilibrageManager.RandomInt(BalancingKey.THREAT_SISMIC_MAGNITUDE_RANDOM_INTERVAL_VALUE),
                    EquilibrageManager.RandomInt(BalancingKey.THREAT_SISMIC_ALERT_LENGTH));
                break;
            case EventController.HazardEvent.lootbox:
                break;
        }
    }
    #endregion Fonction Global (Vote , RefreshJauge, TriggerStuff...)

    #region UI Blind
    [Header("UI Blind")]
    public List<GameObject> UIToDisable;

    PlayerControls _playerControls;

    /// <summary>
    /// Hides each object in UIToDisable, then shows them again after 90 s; WaitForSeconds counts
    /// scaled time, so the wait stretches with Time.timeScale.
    /// </summary>
    IEnumerator OnBlind()
    {
        foreach (GameObject obj in UIToDisable)
        {
            obj.SetActive(false);
        }
        yield return new WaitForSeconds(90);
        foreach (GameObject obj in UIToDisable)
        {
            obj.SetActive(true);
        }
    }
    #endregion UI Blind

    #region Éventualités

    #region Shortage

    [Header("Shortage")]
    public List<Ressource> Ressources;
    #endregion Shortage

    #region invisibleMouse
    [Button]
    public void DebugInvertMouse()
    {
        StartCoroutine(InvisibleMouse());
    }

    /// <summary>
    /// Hides the cursor for 45 s of scaled time, setting it on every frame, so code that shows the
    /// cursor during that time is overridden on the next frame.
    /// </summary>
    IEnumerator InvisibleMouse()
    {

        float counter = 0;
        while (counter < 45)
        {
            counter += Time.deltaTime;
            Cursor.visible = false;
            yield return null;

        }
        Cursor.visible = true;
    }

    #endregion invisibleMouse
    #endregion Éventualités

    /// <summary>
    /// Ticks land at 0, 60, 120 s and so on. The sixth tick, at 300 s, is 5 minutes before the
    /// first 600 s revenge, and the tenth tick, at 540 s, ends the ticking, so the clicks cover
    /// only the first countdown.
    /// </summary>
    void TriggerMinuteSound()
    {
        Debug.Log ("trigger sound every minute");
        RuntimeManager.PlayOneShot("event:/Twitch/UI/ClickMinute");
        counterSoundRepeating++;
        // play AI dialog when 5 min left in revenge timer
        if (counterSoundRepeating == 6)
        {
            Singleton<MELRONIA.Dialogues>.Access.PlayAI(MELRONIA.AI_KEYS.TWITCH_5MIN_LEFT);
        }

        // stop event
        if (counterSoundRepeating >= 10)
        {
            CancelInvoke("TriggerMinuteSound");
        }
    }

    [Button]
    public void DebugCursor(bool value)
    {
        Cursor.visible = value;
    }
}
