/*
 * Holds the stream-mode switch, sub goal and chat connection. When a scene named "Game" loads with
 * the mode on, it waits a second, plays a disclaimer line and opens an intro panel with game speed
 * 0; the panel's button closes it and restores speed 1. RefreshClient replaces any chat client and
 * routes "!" messages, subs and bits to JaugeHazardV2, which checks TwitchModeOn at its own Start.
 * Outgoing messages go through the current client and are dropped while none exists.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using EasyButtons;
using MimeRia.Clock;
using MELRONIA;
using StreamChat;

public class TwitchManager : Singleton<TwitchManager>
{
    /// <summary>
    /// Read by JaugeHazardV2 at its Start; when it is false there, the gauge destroys itself.
    /// </summary>
    public bool TwitchModeOn;

    [SerializeField] Sprite ConceptArtTwitch;
    [SerializeField] LocalizedString TwitchIntroTitle;
    [SerializeField] LocalizedString TwitchIntroDescription;
    [SerializeField] LocalizedString TwitchIntroBtn;

    public string streamerId = "DEMO_STREAMER";
    /// <summary>
    /// Sub power per gauge level, copied by JaugeHazardV2 when it starts.
    /// </summary>
    public int SubGoals = 5;

    private bool _launched;
    private ChatClient client;

    public void RefreshSubGoal(float subGoals)
    {
        // Mathf.RoundToInt rounds halves to even, so 4.5 becomes 4 and 5.5 becomes 6.
        SubGoals = Mathf.RoundToInt(subGoals);
    }


    /// <summary>
    /// The SceneManager events are static, so they are unsubscribed here to stop them from calling
    /// this destroyed manager.
    /// </summary>
    private void OnDestroy()
    {
        StopAllCoroutines();
        client?.Disconnect();
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.activeSceneChanged -= ChangedActiveScene;
    }
    private void Start()
    {
        // Keeps the game, chat handling and timers running while the window is unfocused.
        Application.runInBackground = true;

        SceneManager.sceneLoaded += OnSceneLoaded;

        SceneManager.activeSceneChanged += ChangedActiveScene;
    }


    void Update()
    {

    }

    #region Manage
    void ChangedActiveScene(Scene current, Scene next)
    {

    }
    void OnSceneLoaded(Scene s, LoadSceneMode mode)
    {
        if (s.name != "Game") { return; }
        _launched = true;

        if (TwitchModeOn)
        {
            StartCoroutine(WaitFMODInitialize());
        }
    }
    IEnumerator WaitFMODInitialize()
    {
        // The one-second wait uses scaled time; the disclaimer and panel follow it.
        yield return new WaitForSeconds(1);
        Dialogues.Access.PlayAI(AI_KEYS.TWITCH_CHAT_REVENGE_DISCLAIMER);
        List<PannelManager.UnityActionString> events = new List<PannelManager.UnityActionString>();
        events.Add(new PannelManager.UnityActionString(() =>
            {
                PannelManager.Access.CloseCurrentFrontPannel(true);
                ClockController.Access.SetGameSpeed(1);
            },
            TwitchIntroBtn

            ));

        PannelManager.Access.NewEvent(ConceptArtTwitch, TwitchIntroTitle, TwitchIntroDescription, events, true, true);
        // Pauses only after the panel is open; the button action above sets the speed back to 1.
        ClockController.Access.SetGameSpeed(0);
    }
    #endregion Manage

    #region Server Actions
    public void RefreshClient(string clientId, string validationMesssage)
    {
        // Joins the entered channel: viewers' "!tag" lines vote, subs and bits fill the gauge.
        client?.Disconnect();
        client = new ChatClient();
        // The leading "!" is stripped, so "!blind" becomes NewVote("blind", user). Each handler
        // checks for a JaugeHazardV2, since it removes itself when stream mode is off.
        client.MessageReceived = (user, text) => { if (text.StartsWith("!") && JaugeHazardV2.Access != null) JaugeHazardV2.Access.NewVote(text.Substring(1), user); };
        client.Subscribed = (user, plan) => { if (JaugeHazardV2.Access != null) JaugeHazardV2.Access.NewSub(GetSubPower(plan), user); };
        client.BitsReceived = (user, bits) => { if (JaugeHazardV2.Access != null) JaugeHazardV2.Access.NewBits(user, bits); };
        client.JoinChannel(clientId);
        SendMessageToChannel(validationMesssage);
    }

    /// <summary>
    /// Must be started with StartCoroutine; it sends the message after a 2 s scaled-time wait.
    /// </summary>
    public IEnumerator SendMessageCoroutine(string message)
    {
        yield return new WaitForSeconds(2);
        Debug.Log(message);
        client?.SendMessage(message);
    }
    [Button]
    public void SendMessageToChannel(string message)
    {
        Debug.Log(message);
        client?.SendMessage(message);
    }
    [Button]
    public void SendMessageToChannelNoProtection(string message)
    {
        Debug.Log(message);
        client?.SendMessage(message);
    }

    #endregion

    int GetSubPower(int plan)
    {
        // Maps a plan to sub power: plans 1 and 2 give 1, plan 3 gives 2, plan 4 gives 5 and any
        // other value gives 1. With SubGoals 5, a plan 4 sub fills one whole level.
        switch (plan)
        {
            case 1:
                return 1;
            case 2:
                return 1;
            case 3:
                return 2;
            case 4:
                return 5;
            default:
                return 1;
        }
    }


}
