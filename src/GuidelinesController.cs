/*
 * Shows one-time tutorial panels, only while CurrentDifficultyLvl is 1. On a new game a coroutine
 * waits 3 seconds and opens an intro panel, whose button starts a chained walk-through: camera
 * video, then selection video, then action video, each button opening the next. After a further 7
 * seconds an AI dialogue line plays, whether or not tutorial mode is on. The other tutorials are
 * one-shot video panels, triggered by the loot, notification and ghost-validation events
 * subscribed in OnEnable or by calling their public Trigger methods. Each one-shot panel sets its
 * CustomBool flag before it opens, so it shows once. Every panel goes through PannelManager with a
 * list that pairs each button action with a localized label.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using MELRONIA;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.UI;
using UnityEngine.Video;

public class GuidelinesController : Singleton<GuidelinesController>
{
    #region Configuration
    /// <summary>
    /// Label of the single button on each one-shot tutorial panel and on the chained walk-through
    /// panels.
    /// </summary>
    [SerializeField] LocalizedString ValidationBtn;
    /// <summary>
    /// Passed as the last argument of every NewVideoEvent call in this class.
    /// </summary>
    [SerializeField] LocalizedString Tutorial;

    /// <summary>
    /// The intro panel uses a still artwork rather than a video, and its title and description are
    /// translated before they are handed to PannelManager.
    /// </summary>
    [Space(10)]
    [Header("INTRO EVENT")]
    [SerializeField] Sprite IntroArtwork;
    [SerializeField] LocalizedString TitleIntro;
    [SerializeField] LocalizedString DescriptionIntro;
    /// <summary>
    /// Label of the intro panel's button, whose action starts NavigationTutorial.
    /// </summary>
    [SerializeField] LocalizedString Suite;

    /// <summary>
    /// Each numbered block below holds the video, title and description for one tutorial. Blocks 1
    /// to 3 feed the chained walk-through, and the rest feed one-shot triggers.
    /// </summary>
    [Space(10)]
    [Header("1 - CAMERA TUTORIAL")]
    [SerializeField] VideoClip CameraVideo;
    [SerializeField] LocalizedString CameraTitle;
    [SerializeField] LocalizedString CameraDes;

    [Space(10)]
    [Header("2 - Selection TUTORIAL")]
    [SerializeField] VideoClip SelectionVideo;
    [SerializeField] LocalizedString SelectionTitle;
    [SerializeField] LocalizedString SelectiondDes;

    [Space(10)]
    [Header("3 - ACTION TUTORIAL")]
    [SerializeField] VideoClip ActionVideo;
    [SerializeField] LocalizedString ActionTitle;
    [SerializeField] LocalizedString ActionDes;

    [Space(10)]
    [Header("4 - Ressource TUTORIAL")]
    [SerializeField] VideoClip RessourceVideo;
    [SerializeField] LocalizedString RessourceTitle;
    [SerializeField] LocalizedString RessourceDes;

    [Space(10)]
    [Header("5 - LoadOxygen TUTORIAL")]
    [SerializeField] VideoClip LoadOxygenVideo;
    [SerializeField] LocalizedString LoadOxygenTitle;
    [SerializeField] LocalizedString LoadOxygenDes;

    [Space(10)]
    [Header("6 - EVA TUTORIAL")]
    [SerializeField] VideoClip EVAVideo;
    [SerializeField] LocalizedString EVATitle;
    [SerializeField] LocalizedString EVADes;

    [Space(10)]
    [Header("7 - MANGER TUTORIAL")]
    [SerializeField] VideoClip MangerVideo;
    [SerializeField] LocalizedString MangerTitle;
    [SerializeField] LocalizedString MangerDes;

    [Space(10)]
    [Header("8 - CONSTRUIRE TUTORIAL")]
    [SerializeField] VideoClip ConstruireVideo;
    [SerializeField] LocalizedString ConstruireTitle;
    [SerializeField] LocalizedString ConstruireDes;

    [Space(10)]
    [Header("9 - SPEED TUTORIAL")]
    [SerializeField] VideoClip SpeedVideo;
    [SerializeField] LocalizedString SpeedTitle;
    [SerializeField] LocalizedString SpeedDes;

    [Space(10)]
    [Header("10 - UPGRADE TUTORIAL")]
    [SerializeField] VideoClip UpgradeVideo;
    [SerializeField] LocalizedString UpgradeTitle;
    [SerializeField] LocalizedString UpgradeDes;

    [Space(10)]
    [Header("11 - FAILLES TUTORIAL")]
    [SerializeField] VideoClip FailleVideo;
    [SerializeField] LocalizedString FailleTitle;
    [SerializeField] LocalizedString FailleDes;

    [Space(10)]
    [Header("12 - LOOT BEACON")]
    [SerializeField] VideoClip BeaconVideo;
    [SerializeField] LocalizedString BeaconTitle;
    [SerializeField] LocalizedString BeaconDes;


    [Space(10)]
    [Header("13 - LOOT EXPLOSIF")]
    [SerializeField] VideoClip ExplosifVideo;
    [SerializeField] LocalizedString ExplosifTitle;
    [SerializeField] LocalizedString ExplosifDes;


    [Space(10)]
    [Header("14 - LOOT ROBOTIC ARM")]
    [SerializeField] VideoClip RoboticArmVideo;
    [SerializeField] LocalizedString RoboticArmTitle;
    [SerializeField] LocalizedString RoboticArmDes;


    [Space(10)]
    [Header("15 - LOOT ZIPLINE")]
    [SerializeField] VideoClip ZiplineVideo;
    [SerializeField] LocalizedString ZiplineTitle;
    [SerializeField] LocalizedString ZiplineDes;

    #endregion

    #region Tutorial Param 

    /// <summary>
    /// Read anew on every access, so a difficulty change applies to the next trigger. Every trigger
    /// and every walk-through step returns early when this is false.
    /// </summary>
    private bool TutorielOn { get { return Singleton<DataManager>.Access.CurrentDifficultyLvl == 1; } }
    public CustomBool IntroEventPlayed = new CustomBool();
    public CustomBool CameraTutorialPlayed = new CustomBool();
    public CustomBool SelectionTutorialPlayed = new CustomBool();
    public CustomBool ActionTutorialPlayed = new CustomBool();

    /// <summary>
    /// Each ...TutorialPlayed flag from here down is checked and then set by exactly one Trigger
    /// method, and that method returns early once its flag is true.
    /// </summary>
    public CustomBool RessourceTutorialPlayed = new CustomBool();
    public CustomBool LoadOxygenTutorialPlayed = new CustomBool();
    public CustomBool EVATutorialPlayed = new CustomBool();
    public CustomBool EatTutorialPlayed = new CustomBool();
    public CustomBool BuildingTutorialPlayed = new CustomBool();
    public CustomBool SpeedTutorialPlayed = new CustomBool();
    public CustomBool UpgradeTutorialPlayed = new CustomBool();
    public CustomBool BreachTutorialPlayed = new CustomBool();
    CustomBool beaconLooted = new CustomBool();
    public CustomBool BeaconTutorialPlayed = new CustomBool();
    public CustomBool DynamitTutorialPlayed = new CustomBool();
    public CustomBool RoboticArmTutorialPlayed = new CustomBool();
    public CustomBool ZiplineTutorialPlayed = new CustomBool();




    #endregion

    #region Initialization  
    bool GhostHaveBeenValided = false;
    /// <summary>
    /// Only a new game starts the coroutine. A loaded game gets neither the intro panel nor the AI
    /// dialogue line from here.
    /// </summary>
    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        if (newGame)
        {
            StartCoroutine(WaitFMODInitialize());
        }
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        // The first loot opened triggers the resource tutorial, any new notification triggers the
        // breach tutorial, and the constructor's ghost validation triggers the speed tutorial.
        // Each handler ignores later raises once its flag is set.
        Singleton<MimeRia.Loot.LootManager>.Access.OnLootOpen += TriggerTutoRessource;
        Singleton<NotificationManager>.Access.OnNewNotification += TriggerTutoFaille;
        Singleton<GlobalRef>.Access.Constructor.OnNewGhostValidation += TriggerTutoSpeed;
        Singleton<MimeRia.Loot.LootManager>.Access.OnLootOpenWithData += OnLootOpen;

    }
    protected override void OnDisable()
    {
        base.OnDisable();
        // Removes the same four handlers added in OnEnable, so that a disabled controller no
        // longer receives these events.
        Singleton<MimeRia.Loot.LootManager>.Access.OnLootOpen -= TriggerTutoRessource;
        Singleton<NotificationManager>.Access.OnNewNotification -= TriggerTutoFaille;
        Singleton<GlobalRef>.Access.Constructor.OnNewGhostValidation -= TriggerTutoSpeed;
        Singleton<MimeRia.Loot.LootManager>.Access.OnLootOpenWithData -= OnLootOpen;
    }
    #endregion
    public void OnLootOpen(MimeRia.Loot.ControllerLoot loot)
    {

    }
    /// <summary>
    /// Pattern shared by every trigger below: return if tutorial mode is off or the flag is already
    /// set, set the flag, then open a video panel with one button that closes the front panel.
    /// Because the flag is set before the panel opens, a repeated event while the panel is up
    /// cannot open a second one.
    /// </summary>
    [EasyButtons.Button]
    public void TriggerTutoRessource()
    {
        if (!TutorielOn || RessourceTutorialPlayed.Value) return;
        RessourceTutorialPlayed.Value = true;
        // Each UnityActionString pairs a button action with its localized label. This list holds a
        // single entry.
        List<PannelManager.UnityActionString> events = new List<PannelManager.UnityActionString>();

        events.Add(new PannelManager.UnityActionString(() =>
        {
            PannelManager.Access.CloseCurrentFrontPannel();
        },
                                                       ValidationBtn));

        PannelManager.Access.NewVideoEvent(RessourceVideo, RessourceTitle, RessourceDes, events, Tutorial);
    }

    [EasyButtons.Button]
    public void TriggerTutoFaille()
    {
        if (!TutorielOn || BreachTutorialPlayed.Value) return;
        BreachTutorialPlayed.Value = true;
        List<PannelManager.UnityActionString> events = new List<PannelManager.UnityActionString>();

        events.Add(new PannelManager.UnityActionString(() =>
        {
            PannelManager.Access.CloseCurrentFrontPannel();
        },
                                                       ValidationBtn));

        PannelManager.Access.NewVideoEvent(FailleVideo, FailleTitle, FailleDes, events, Tutorial);
    }
    [EasyButtons.Button]
    public void TriggerTutoSpeed()
    {
        if (!TutorielOn || SpeedTutorialPlayed.Value) return;

        SpeedTutorialPlayed.Value = true;
        List<PannelManager.UnityActionString> events = new List<PannelManager.UnityActionString>();

        events.Add(new PannelManager.UnityActionString(() =>
        {
            PannelManager.Access.CloseCurrentFrontPannel();
        },
                                                       ValidationBtn));

        PannelManager.Access.NewVideoEvent(SpeedVideo, SpeedTitle, SpeedDes, events, Tutorial);
    }

    /// <summary>
    /// This trigger and the ones below are not subscribed to any event in this class. They show
    /// only when called directly or from the inspector button that EasyButtons adds.
    /// </summary>
    [EasyButtons.Button]
    public void TriggerTutoOxygenLoader()
    {
        if (!TutorielOn || LoadOxygenTutorialPlayed.Value) return;

        LoadOxygenTutorialPlayed.Value = true;
        List<PannelManager.UnityActionString> events = new List<PannelManager.UnityActionString>();

        events.Add(new PannelManager.UnityActionString(() =>
        {
            PannelManager.Access.CloseCurrentFrontPannel();
        },
                                                       ValidationBtn));

        PannelManager.Access.NewVideoEvent(LoadOxygenVideo, LoadOxygenTitle, LoadOxygenDes, events, Tutorial);
    }

    [EasyButtons.Button]
    public void TriggerTutoEVA()
    {
        if (!TutorielOn || EVATutorialPlayed.Value) return;

        EVATutorialPlayed.Value = true;
        List<PannelManager.UnityActionString> events = new List<PannelManager.UnityActionString>();

        events.Add(new PannelManager.UnityActionString(() =>
        {
            PannelManager.Access.CloseCurrentFrontPannel();
        },
                                                       ValidationBtn));

        PannelManager.Access.NewVideoEvent(EVAVideo, EVATitle, EVADes, events, Tutorial);
    }

    [EasyButtons.Button]
    public void TriggerTutoManger()
    {
        if (!TutorielOn || EatTutorialPlayed.Value) return;

        EatTutorialPlayed.Value = true;
        List<PannelManager.UnityActionString> events = new List<PannelManager.UnityActionString>();

        events.Add(new PannelManager.UnityActionString(() =>
        {
            PannelManager.Access.CloseCurrentFrontPannel();
        },
                                                       ValidationBtn));

        PannelManager.Access.NewVideoEvent(MangerVideo, MangerTitle, MangerDes, events, Tutorial);
    }

    [EasyButtons.Button]
    public void TriggerTutoConstruction()
    {
        if (!TutorielOn || BuildingTutorialPlayed.Value) return;

        BuildingTutorialPlayed.Value = true;
        List<PannelManager.UnityActionString> events = new List<PannelManager.UnityActionString>();

        events.Add(new PannelManager.UnityActionString(() =>
        {
            PannelManager.Access.CloseCurrentFrontPannel();
        },
                                                       ValidationBtn));

        PannelManager.Access.NewVideoEvent(ConstruireVideo, ConstruireTitle, ConstruireDes, events, Tutorial);
    }

    [EasyButtons.Button]
    public void TriggerTutoMachineUpgrade()
    {
        if (!TutorielOn || UpgradeTutorialPlayed.Value) return;

        UpgradeTutorialPlayed.Value = true;
        List<PannelManager.UnityActionString> events = new List<PannelManager.UnityActionString>();

        events.Add(new PannelManager.UnityActionString(() =>
        {
            PannelManager.Access.CloseCurrentFrontPannel();
        },
                                                       ValidationBtn));

        PannelManager.Access.NewVideoEvent(UpgradeVideo, UpgradeTitle, UpgradeDes, events, Tutorial);
    }

    /// <summary>
    /// Same one-shot pattern as the others. After opening the panel it also sets beaconLooted,
    /// which no other method writes.
    /// </summary>
    [EasyButtons.Button]
    public void TriggerTutoBeacon()
    {
        if (!TutorielOn || BeaconTutorialPlayed.Value) return;

        BeaconTutorialPlayed.Value = true;
        List<PannelManager.UnityActionString> events = new List<PannelManager.UnityActionString>();

        events.Add(new PannelManager.UnityActionString(() =>
        {
            PannelManager.Access.CloseCurrentFrontPannel();
        },
                                                       ValidationBtn));

        PannelManager.Access.NewVideoEvent(BeaconVideo, BeaconTitle, BeaconDes, events, Tutorial);
        beaconLooted.Value = true;
    }

    [EasyButtons.Button]
    public void TriggerTutoExplosif()
    {
        if (!TutorielOn || DynamitTutorialPlayed.Value) return;

        DynamitTutorialPlayed.Value = true;
        List<PannelManager.UnityActionString> events = new List<PannelManager.UnityActionString>();

        events.Add(new PannelManager.UnityActionString(() =>
        {
            PannelManager.Access.CloseCurrentFrontPannel();
        },
                                                       ValidationBtn));

        PannelManager.Access.NewVideoEvent(ExplosifVideo, ExplosifTitle, ExplosifDes, events, Tutorial);
    }

    [EasyButtons.Button]
    public void TriggerTutoRoboticArm()
    {
        if (!TutorielOn || RoboticArmTutorialPlayed.Value) return;

        RoboticArmTutorialPlayed.Value = true;
        List<PannelManager.UnityActionString> events = new List<PannelManager.UnityActionString>();

        events.Add(new PannelManager.UnityActionString(() =>
        {
            PannelManager.Access.CloseCurrentFrontPannel();
        },
                                                       ValidationBtn));

        PannelManager.Access.NewVideoEvent(RoboticArmVideo, RoboticArmTitle, RoboticArmDes, events, Tutorial);
    }

    [EasyButtons.Button]
    public void TriggerTutoTyrolienne()
    {
        if (!TutorielOn || ZiplineTutorialPlayed.Value) return;

        ZiplineTutorialPlayed.Value = true;
        List<PannelManager.UnityActionString> events = new List<PannelManager.UnityActionString>();

        events.Add(new PannelManager.UnityActionString(() =>
        {
            PannelManager.Access.CloseCurrentFrontPannel();
        },
                                                       ValidationBtn));

        PannelManager.Access.NewVideoEvent(ZiplineVideo, ZiplineTitle, ZiplineDes, events, Tutorial);
    }

    /// <summary>
    /// The 3-second wait runs only in tutorial mode, while the 7-second wait always runs. The AI
    /// line therefore plays 10 seconds after a new game in tutorial mode and 7 seconds after one
    /// otherwise.
    /// </summary>
    IEnumerator WaitFMODInitialize()
    {
        if (TutorielOn)
        {
            yield return new WaitForSeconds(3);

            List<PannelManager.UnityActionString> events = new List<PannelManager.UnityActionString>();

            events.Add(new PannelManager.UnityActionString(() =>
            {
                NavigationTutorial();
            },
                                                           Suite));

            // Unlike the video panels, NewEvent receives already translated strings. Its button
            // runs NavigationTutorial instead of closing the panel.
            PannelManager.Access.NewEvent(IntroArtwork, TitleIntro.Translate(), DescriptionIntro.Translate(this), events);
        }

        yield return new WaitForSeconds(7);

        // Reached whether or not the intro panel was shown.
        Dialogues.Access.PlayAI(AI_KEYS.EVENT_BOX_GUIDELINES_INTRO);
    }

    #region Navigation Tutorial


    /// <summary>
    /// First step of the walk-through. These steps have no Played flag, so each call replays them.
    /// The camera and selection buttons open the next panel without calling
    /// CloseCurrentFrontPannel; only the action step's button closes one.
    /// </summary>
    public void NavigationTutorial()
    {
        if (!TutorielOn) return;
        List<PannelManager.UnityActionString> events = new List<PannelManager.UnityActionString>();

        events.Add(new PannelManager.UnityActionString(() =>
        {
            SelectionTutorial();
        },
                                                       ValidationBtn));

        PannelManager.Access.NewVideoEvent(CameraVideo, CameraTitle, CameraDes, events, Tutorial);
    }
    public void SelectionTutorial()
    {
        // Each step re-checks tutorial mode, so a difficulty change partway through stops the
        // chain at the next step.
        if (!TutorielOn) return;

        List<PannelManager.UnityActionString> events = new List<PannelManager.UnityActionString>();

        events.Add(new PannelManager.UnityActionString(() =>
        {
            ActionTutorial();
        },
                                                       ValidationBtn));

        PannelManager.Access.NewVideoEvent(SelectionVideo, SelectionTitle, SelectiondDes, events, Tutorial);
    }

    public void ActionTutorial()
    {
        if (!TutorielOn) return;

        List<PannelManager.UnityActionString> events = new List<PannelManager.UnityActionString>();

        events.Add(new PannelManager.UnityActionString(() =>
        {
            // Closes with false, unlike the parameterless call in the one-shot panels. It then
            // schedules SetGameSpeed(1) through InstructionWithDelay with a delay of 30.
            PannelManager.Access.CloseCurrentFrontPannel(false);

            this.InstructionWithDelay(30, () =>
            {
                MimeRia.Clock.ClockController.Access.SetGameSpeed(1);
            });
        },
                                                       ValidationBtn));

        PannelManager.Access.NewVideoEvent(ActionVideo, ActionTitle, ActionDes, events, Tutorial);
    }
    #endregion
}
