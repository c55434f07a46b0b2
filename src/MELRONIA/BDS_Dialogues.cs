/*
 * Loads voice-line and subtitle tables from two CSV assets, then checks each play request and
 * queues it, and plays queued lines one at a time through FMOD programmer sounds. Play runs each
 * request through a series of checks: the line exists, is not already queued, has no running
 * cooldown, passes its play-rate roll, has finished its delay and is not blocked by priority. It
 * then marks the line InPlayList and calls PlayListLogic, which starts the highest-priority queued
 * line only when nothing is current. FMOD callbacks supply the sound named by the line's Key and,
 * on STOPPED, clear CurrentVoiceLine and start the next queued line, so the queue drains through
 * the callback chain. A CustomUpdate running every second resets finished cooldowns and replays
 * lines whose delay is done. Awake must run before any Play because it builds the static tables
 * and the lazy queries over them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using FMOD.Studio;
using FMODUnity;
using MELRONIA.Utilities;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;

namespace MELRONIA
{
    public class Dialogues : Singleton<Dialogues>
    {
        /// <summary>
        /// Only gates the Debug.Log traces of each Play outcome and of the SOUND_PLAYED and STOPPED
        /// callbacks; errors for missing lines and subtitles are logged either way.
        /// </summary>
        public bool DebugMode;
        public bool Mute;

        /// <summary>
        /// Locale GetSubTitle uses when the caller passes LOCALISATION.UNDEFINED, and the locale
        /// checked when a line is queued.
        /// </summary>
        public LOCALISATION LocaleSubTitles = LOCALISATION.FR;

        /// <summary>
        /// Read in Awake as the AI bank; each used non-ALTERNATE row yields one AI voice line.
        /// </summary>
        public TextAsset FileAI;

        /// <summary>
        /// Read in Awake as the character bank; each used non-ALTERNATE row yields five voice
        /// lines, one per character speaker.
        /// </summary>
        public TextAsset FileCharacters;
        /// <summary>
        /// Static tables filled in Awake; GetVoiceLine and GetSubTitle call Single, so each
        /// speaker/key pair, and each key/locale pair, must occur at most once.
        /// </summary>
        public static List<VoiceLine> VoiceLines;
        public static List<SubTitle> subTitles;

        /// <summary>
        /// Line whose FMOD instance is playing; null means idle, the only state in which
        /// PlayListLogic starts something.
        /// </summary>
        private VoiceLine CurrentVoiceLine;
        /// <summary>
        /// Scratch slot used only inside Play and cleared once the line is queued.
        /// </summary>
        private VoiceLine RequestedVoiceLine;

        /// <summary>
        /// Lazy LINQ queries built in Awake; each enumeration filters again, so they reflect the
        /// current InPlayList, Timer and Delay states.
        /// </summary>
        private IEnumerable<VoiceLine> PlayList;
        private IEnumerable<VoiceLine> PlayListTimerCountDown;
        private IEnumerable<VoiceLine> PlayListDelayCountDown;

        /// <summary>
        /// Keeps a managed reference to the delegate handed to FMOD, so it is not collected while
        /// native code can still call it.
        /// </summary>
        private EVENT_CALLBACK dialogueCallback;

        /// <summary>
        /// Handle to the most recently created instance; preemption and OnDestroy stop this one.
        /// </summary>
        private EventInstance FMODinstance;

        //Pioneers
        #region VOICELINES

        #region IN GAMEPLAY DIALOGUES

        public void ValidationDialogue(ControllerChar character, SKILL skill)
        {
            // Maps the speaker's skill level to a validation key: levels 1 and 2 share a key, as
            // do 3 and 4. Levels outside 0–5 fall back to the level-0 key, so 7 gives
            // VALIDATION_ACTION_0.
            CHAR_KEYS DialogueKey(int skillLevel)
            {
                switch (skillLevel)
                {
                    case 0:
                        return CHAR_KEYS.VALIDATION_ACTION_0;
                    case 1:
                        return CHAR_KEYS.VALIDATION_ACTION_1AND2;
                    case 2:
                        return CHAR_KEYS.VALIDATION_ACTION_1AND2;
                    case 3:
                        return CHAR_KEYS.VALIDATION_ACTION_3AND4;
                    case 4:
                        return CHAR_KEYS.VALIDATION_ACTION_3AND4;
                    case 5:
                        return CHAR_KEYS.VALIDATION_ACTION_5;
                    default:
                        return CHAR_KEYS.VALIDATION_ACTION_0;
                }
            }

            PlayCharacter(character, DialogueKey(character.GetCharacterSkill(skill)));
        }

        public VoiceLine.RETURN_INFO PlayCharacter(ControllerChar speaker, CHAR_KEYS rawKey, Action<string> onPlayEvent = null, Action<string> onEndPlayEvent = null)
        {
            // With no character alive the request is dropped before any lookup and reported as
            // ACTIVE_TIMER_LIMITATION.
            if (CharacterManager.Access.CharAliveNumber == 0) return VoiceLine.RETURN_INFO.ACTIVE_TIMER_LIMITATION;

            bool speakerHasEva = speaker.HasEvaSuite.Value;

            // When a speaker-prefixed subtitle exists, the character shows it through AddTalk
            // whether or not the audio later passes Play's checks.
            string subtitleKey = CheckKeyExist(speaker.GetCharacterVoiceEnum(), rawKey);
            if (subtitleKey != string.Empty) speaker.AddTalk(subtitleKey, "", 10f);

            return Play(speaker.GetCharacterVoiceEnum(), rawKey.ToString(), onPlayEvent, onEndPlayEvent);
        }

        public void PlayExplorationEvent(ControllerChar character)
        {
            // Always voiced by the AI speaker; a RYAN character gives the key
            // EVENT_BOX_EXPLORATION_RYAN.
            Play(VL_SPEAKER.AI, "EVENT_BOX_EXPLORATION_" + character.GetCharacterVoiceEnum());
        }

        private bool CharacterHasEva(VL_SPEAKER speaker)
        {
            // True when at least one living character whose design voice matches the speaker wears
            // an EVA suit; this drives the Radio Mode parameter.
            return CharacterManager.Access.GetAllCharAlive().FindAll(c => c.RefCharDesign.CharVoiceEnum == speaker).Exists(c => c.HasEvaSuite.Value);
        }

        public VoiceLine.RETURN_INFO PlayAI(AI_KEYS rawKey, Action<string> onPlayEvent = null, Action<string> onEndPlayEvent = null)
        {
            return Play(VL_SPEAKER.AI, rawKey.ToString(), onPlayEvent, onEndPlayEvent);
        }

        public VoiceLine.RETURN_INFO PlayCharacter(VL_SPEAKER speaker, CHAR_KEYS rawKey, Action<string> onPlayEvent = null, Action<string> onEndPlayEvent = null)
        {
            return Play(speaker, rawKey.ToString(), onPlayEvent, onEndPlayEvent);
        }
        #endregion

        #endregion

        #region SUBTITLES

        /// <summary>
        /// Returns the TalkSubtitle text for SPEAKER_RAWKEY (for example
        /// HAILEY_VALIDATION_ACTION_5), or string.Empty when the table has no such key.
        /// </summary>
        private string CheckKeyExist(VL_SPEAKER speaker, CHAR_KEYS rawKey)
        {
            return LocalizationManager.KeyExist("TalkSubtitle", speaker + "_" + rawKey) ? Singleton<LocalizationManager>.Access.GetLocalizedText("TalkSubtitle", speaker + "_" + rawKey) : string.Empty;
        }
        #endregion

        private void OnDestroy()
        {
            // Cuts the last created instance immediately instead of letting it fade out.
            FMODinstance.stop(STOP_MODE.IMMEDIATE);
        }

        #region Init

        public override void Awake()
        {
            base.Awake();
            // The tables are recreated on each Awake, and the lazy queries below are built over
            // these new lists after loading.
            VoiceLines = new List<VoiceLine>();
            subTitles = new List<SubTitle>();

            // load csv
            LoadCSVAsset(VL_BANK_TYPE.AI, new CSVReader(FileAI));
            LoadCSVAsset(VL_BANK_TYPE.CHARACTERS, new CSVReader(FileCharacters));

            // FMOD callback
            dialogueCallback = DialogueEventCallback;

            // Queued lines by descending Priority. OrderByDescending is stable, so lines with
            // equal priority keep load order and First() picks the earliest loaded one.
            PlayList = VoiceLines.Where(x => x.InPlayList).OrderByDescending(x => x.Priority);
            // Lines whose cooldown is running; CustomUpdate advances them.
            PlayListTimerCountDown = VoiceLines.Where(x => x.Timer != null && x.Timer.Active());
            // Lines waiting out a delay before they may play.
            PlayListDelayCountDown = VoiceLines.Where(x => x.Delay != null && x.Delay.Active());
        }

        protected override void Start()
        {
            base.Start();
            // CustomUpdate runs at once and then every second, so Timer and Delay advance in
            // one-second steps.
            InvokeRepeating(nameof(CustomUpdate), 0f, 1f);
        }

        private void CustomUpdate()
        {
            // A cooldown that reports DONE is reset; Play refuses the line only while
            // Timer.Active() is true.
            foreach (VoiceLine VL in PlayListTimerCountDown)
                if (VL.Timer.Update() == Timer.RESULT.DONE)
                    VL.Timer.Reset();

            // A delay that reports DONE triggers a replay with the callbacks stored by the refused
            // request. Play then skips the delay check, because Delay.result stays DONE until
            // PrepareToStop resets it.
            foreach (VoiceLine VL in PlayListDelayCountDown)
                if (VL.Delay.Update() == Timer.RESULT.DONE)
                    Play(VL.Speaker, VL.RawKey, VL.OnPlayEvent, VL.OnEndPlayEvent);
        }

        #endregion

        #region Load Data

        private VoiceLine GetVoiceLine(VL_SPEAKER speaker, string rawKey)
        {
            // No match returns null; two lines with the same speaker and raw key would make Single
            // throw.
            var search = VoiceLines.Where(x => (x.RawKey == rawKey) && (x.Speaker == speaker));
            if (!search.Any()) return null;
            return search.Single();
        }

        public string GetSubTitle(string key, LOCALISATION localisation = LOCALISATION.UNDEFINED)
        {
            // UNDEFINED means the component's LocaleSubTitles, so GetSubTitle(key) with
            // LocaleSubTitles = FR searches the French rows.
            LOCALISATION locale = localisation == LOCALISATION.UNDEFINED ? LocaleSubTitles : localisation;

            // Subtitle keys carry a speaker prefix for characters (JONAS_KEY_2) and none for the
            // AI (KEY_2), matching VoiceLine.SetKey.
            var search = subTitles.Where(x => (x.key == key) && x.localisation == locale);
            if (!search.Any())
            {
                Debug.LogError("Sous-Titre non trouvé: " + key + " : " + locale);
                return null;
            }

            return search.Single().text;
        }

        public VoiceLine.RETURN_INFO Play(VL_SPEAKER speaker, string rawKey, Action<string> onPlayEvent = null, Action<string> onEndPlayEvent = null)
        {
            RequestedVoiceLine = GetVoiceLine(speaker, rawKey);

            if (RequestedVoiceLine == null)
            {
                Debug.LogError("VoiceLine non trouvée: " + speaker + " : " + rawKey);
                if (DebugMode) Debug.Log(rawKey + ": "+VoiceLine.RETURN_INFO.NOT_FOUND);
                return VoiceLine.RETURN_INFO.NOT_FOUND;
            }

            // The callbacks are stored before any check, so even a refused request replaces the
            // callbacks that a queued or delayed copy of this line will use.
            RequestedVoiceLine.OnPlayEvent = onPlayEvent;
            RequestedVoiceLine.OnEndPlayEvent = onEndPlayEvent;

            // Dans la playlist ?
            if (RequestedVoiceLine.InPlayList == true)
            {
                if (DebugMode) Debug.Log(rawKey + ": "+VoiceLine.RETURN_INFO.ALREADY_IN_PLAYLIST);
                return VoiceLine.RETURN_INFO.ALREADY_IN_PLAYLIST;
            }
            
            // Timer limitation ?
            if (RequestedVoiceLine.Timer != null && RequestedVoiceLine.Timer.Active())
            {
                if (DebugMode) Debug.Log(rawKey + ": "+VoiceLine.RETURN_INFO.ACTIVE_TIMER_LIMITATION);
                return VoiceLine.RETURN_INFO.ACTIVE_TIMER_LIMITATION;
            }

            // Play Rate limitation ?
            if (RequestedVoiceLine.PlayRateRoll())
            {
                if (DebugMode) Debug.Log(rawKey + ": "+VoiceLine.RETURN_INFO.PLAYRATE_LIMITATION);
                return VoiceLine.RETURN_INFO.PLAYRATE_LIMITATION;
            }
            
            // Delay limitation ?
            if (RequestedVoiceLine.Delay != null && RequestedVoiceLine.Delay.result != Timer.RESULT.DONE)
            {
                // The first refused request starts the delay. Later requests while it runs are
                // refused without restarting it, and CustomUpdate replays the line when the delay
                // is done.
                if (RequestedVoiceLine.Delay.result == Timer.RESULT.INIT) RequestedVoiceLine.Delay.Start();
                if (DebugMode) Debug.Log(rawKey + ": "+VoiceLine.RETURN_INFO.DELAY_LIMITATION);
                return VoiceLine.RETURN_INFO.DELAY_LIMITATION;
            }

            // Pas de play si une voix de prio 0 est en cours mais qu'on request quelquechose de prio 0 (goal/event - quete / annonces de chat - automatique)
            if (CurrentVoiceLine != null && CurrentVoiceLine.Priority >= 0 && RequestedVoiceLine.Priority < 0)
            {
                // A playing line of priority 0 blocks a request of priority -1. A playing line of
                // priority -1 does not block another -1 line, which is queued instead.
                if (DebugMode) Debug.Log(rawKey + ": "+VoiceLine.RETURN_INFO.PRIORITY_LIMITATION);
                return VoiceLine.RETURN_INFO.PRIORITY_LIMITATION;
            }

            // ---- PLAY ----

            // Ecraser avec un prio plus haut -> Stop in playlist
            // Le fmod callback sound stop est déclenché
            // Un bug fait que le callback est appelé deux fois, une fois sur le currentline et une fois sur le non currentline
            if (CurrentVoiceLine != null && RequestedVoiceLine.Priority > CurrentVoiceLine.Priority && RequestedVoiceLine.Priority > 0)
                FMODinstance.stop(STOP_MODE.ALLOWFADEOUT);

            // Sous-titres
            // Clés
            // Add to playlist

            RequestedVoiceLine.InPlayList = true;
            // Key gets the speaker prefix and, for lines with alternatives, the next variant
            // number. The line is queued before PlayListLogic, so when a preempted line's STOPPED
            // callback fires, PlayList.First() returns this higher-priority line.
            RequestedVoiceLine.SetKey();

            // Its only effect here is an error log when the resolved key has no subtitle in
            // LocaleSubTitles.
            GetSubTitle(RequestedVoiceLine.Key, LocaleSubTitles);

            RequestedVoiceLine = null;

            // Play
            PlayListLogic();

            if (DebugMode) Debug.Log(rawKey + ": "+VoiceLine.RETURN_INFO.OK);

            return VoiceLine.RETURN_INFO.OK;
        }

        private void PlayListLogic()
        {
            // Playing -> not called
            if (CurrentVoiceLine != null) return;

            // Play priority
            if (PlayList.Any())
            {
                // The line becomes current but stays InPlayList until its STOPPED callback, so it
                // also heads PlayList while it plays.
                CurrentVoiceLine = PlayList.First();
                CurrentVoiceLine.PrepareToPlay();
                PlayFMOD();
            }
        }

        private void PlayFMOD()
        {
            // A new instance per line; EventPath picks the AI or the character event, and the
            // callback fills its programmer sound from Key.
            FMODinstance = RuntimeManager.CreateInstance(CurrentVoiceLine.EventPath);

            // The key string sits behind a GCHandle passed as user data; the DESTROYED callback
            // frees it, one handle per instance.
            GCHandle objHandle = GCHandle.Alloc(CurrentVoiceLine.Key);
            FMODinstance.setUserData(GCHandle.ToIntPtr(objHandle));
            // All callback types are subscribed; the callback acts on programmer-sound creation
            // and destruction, DESTROYED, SOUND_PLAYED and STOPPED.
            FMODinstance.setCallback(dialogueCallback, EVENT_CALLBACK_TYPE.ALL);

            // FMOD param
            SetFMODParameters();
            // Parameters are set before start. Releasing right after start lets FMOD destroy the
            // instance once it stops, after which DESTROYED fires.
            FMODinstance.start();
            FMODinstance.release();
        }

        private void SetFMODParameters()
        {
            // CHECK EVA
            if (CharacterHasEva(CurrentVoiceLine.Speaker)) FMODinstance.setParameterByName("Radio Mode",1f);
        }
        #endregion

        #region CSV Load

        /// <summary>
        /// Reads one bank; each used row becomes voice lines plus one subtitle per SPEAKER:LANGUAGE
        /// column.
        /// </summary>
        private void LoadCSVAsset(VL_BANK_TYPE bankType, CSVReader csvData)
        {
            // Part of Aternatives
            string currentAternativeRawKey = "";
            // State carried across rows, so ALTERNATE rows number themselves after the last row
            // that declared alternatives.
            int aternativeVoiceLineCount = 1;

            foreach (CSVReader.Row row in csvData.rows)
            {
                // Some codes fill "unused" lines that are for the Voice Actor
                if (row.GetValue<bool>("Unused"))
                    continue;

                // Parameters
                string rawKey = row.GetValue<string>("RawKey");
                int aternatives = 0;
                // KEY:N declares N alternatives: EVENT_CHAT_NEW_PIONEER:4 gives the rawKey
                // EVENT_CHAT_NEW_PIONEER and 4. A non-numeric N leaves 0, because TryParse writes
                // 0 on failure.
                if (rawKey.Split(":").Length == 2)
                {
                    int.TryParse(rawKey.Split(":")[1], out aternatives);
                    rawKey = rawKey.Split(":")[0];
                }
                else aternatives = 0;

                // 0 for Timer or Delay means none; PlayRate is a percentage.
                int priority = row.GetValue<int>("Priority");
                int timer = row.GetValue<int>("Timer");
                int playRate = row.GetValue<int>("PlayRate");
                int delay = row.GetValue<int>("Delay");

                // Add Voice Line
                // ... Check serie
                if (rawKey != "ALTERNATE")
                {
                    if (bankType == VL_BANK_TYPE.AI) VoiceLines.Add(new VoiceLine(VL_SPEAKER.AI, rawKey, priority, aternatives, timer, playRate, delay));
                    else
                    {
                        // Each of the five character speakers gets its own VoiceLine, with its own
                        // Timer, Delay and variant counter.
                        VoiceLines.Add(new VoiceLine(VL_SPEAKER.FOSTER, rawKey, priority, aternatives, timer, playRate, delay));
                        VoiceLines.Add(new VoiceLine(VL_SPEAKER.RYAN,   rawKey, priority, aternatives, timer, playRate, delay));
                        VoiceLines.Add(new VoiceLine(VL_SPEAKER.HAILEY, rawKey, priority, aternatives, timer, playRate, delay));
                        VoiceLines.Add(new VoiceLine(VL_SPEAKER.JONAS,  rawKey, priority, aternatives, timer, playRate, delay));
                        VoiceLines.Add(new VoiceLine(VL_SPEAKER.LEO,    rawKey, priority, aternatives, timer, playRate, delay));
                    }
                }

                // .. Check if is Aternative ?  
                // Example = "EVENT_CHAT_NEW_PIONEER:4" -> EVENT_CHAT_NEW_PIONEER_1 .. EVENT_CHAT_NEW_PIONEER_4
                // Example = "ALTERNATE"  -> KEY_1 .. KEY_X
                if (aternatives > 0)
                {
                    // Trace for EVENT_CHAT_NEW_PIONEER:4 followed by three ALTERNATE rows: the
                    // subtitles go to _1, _2, _3 and _4, while only the first row created voice
                    // lines.
                    currentAternativeRawKey = rawKey;
                    aternativeVoiceLineCount = 1;
                    rawKey = rawKey + "_" + aternativeVoiceLineCount++;
                }
                else if (rawKey == "ALTERNATE") rawKey = currentAternativeRawKey + "_" + aternativeVoiceLineCount++;

                // LOAD SUBTITLES
                // Columns has "SPEAKER : LANGUAGE"

                LOCALISATION localisation = LOCALISATION.UNDEFINED;
                // Defaults only; each subtitle column overwrites both before use.
                VL_SPEAKER speaker = VL_SPEAKER.AI;

                foreach (CSVReader.Row.cell cell in row.cells)
                {
                    // Headers such as RYAN:FR are split into speaker and language with
                    // case-insensitive Enum.Parse, which throws on names missing from the enums.
                    // Headers without exactly one colon, such as RawKey or Priority, are skipped.
                    CSVReader.Row.cell c = cell;
                    // Split cell tags
                    if (c.headerRelation.value.Split(":").Count() == 2)
                    {
                        // Speaker
                        speaker = (VL_SPEAKER) Enum.Parse(typeof (VL_SPEAKER), (c.headerRelation.value.Split(":")[0]), true);

                        // Langage
                        localisation = (LOCALISATION) Enum.Parse(typeof (LOCALISATION), (c.headerRelation.value.Split(":")[1]), true);

                        // Add subtitle
                        if (speaker == VL_SPEAKER.AI) subTitles.Add(new SubTitle(localisation, rawKey, c.GetValue<string>()));
                        else subTitles.Add(new SubTitle(localisation, speaker + "_" + rawKey, c.GetValue<string>()));
                    }
                }
            }
        }
        #endregion

        #region FMOD Callback

        /// <summary>
        /// Marks the method for AOT builds so native FMOD code can call it.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof (EVENT_CALLBACK))]
        FMOD.RESULT DialogueEventCallback(EVENT_CALLBACK_TYPE type, System.IntPtr instancePtr, System.IntPtr parameterPtr)
        {
            // Wraps the native pointer; its user data is the GCHandle set in PlayFMOD.
            var instance = new EventInstance(instancePtr);

            // Retrieve ptr to GCHandle
            instance.getUserData(out System.IntPtr timelineInfoPtr);

            GCHandle timelineHandle = GCHandle.FromIntPtr(timelineInfoPtr);
            
            // The Key of the line that created this instance, which is not necessarily
            // CurrentVoiceLine.
            var key = timelineHandle.Target as string;

            switch (type)
            {
                // PROGRAMMER SOUND CREATED
                case EVENT_CALLBACK_TYPE.CREATE_PROGRAMMER_SOUND:
                    // Called when the event needs its sound: it is loaded from the key
                    // (a file in the streaming assets or an entry of the audio table)
                    FMOD.MODE soundMode = FMOD.MODE.LOOP_NORMAL | FMOD.MODE.CREATECOMPRESSEDSAMPLE | FMOD.MODE.NONBLOCKING;
                    // The properties struct is copied out, edited and written back with
                    // StructureToPtr, which is how FMOD receives the sound.
                    var properties = (PROGRAMMER_SOUND_PROPERTIES) Marshal.PtrToStructure(parameterPtr, typeof (PROGRAMMER_SOUND_PROPERTIES));
                    if (key.Contains("."))
                    {
                        FMOD.Sound externalSound;
                        FMOD.RESULT result = RuntimeManager.CoreSystem.createSound(Application.streamingAssetsPath + "/" + key, soundMode, out externalSound);
                        // On failure the struct is not written back, so the event gets no sound.
                        if (result == FMOD.RESULT.OK)
                        {
                            properties.sound = externalSound.handle;
                            // -1 selects the whole sound rather than a subsound.
                            properties.subsoundIndex = -1;
                            Marshal.StructureToPtr(properties, parameterPtr, false);
                        }
                    }
                    else
                    {
                        SOUND_INFO info;
                        if (RuntimeManager.StudioSystem.getSoundInfo(key, out info) == FMOD.RESULT.OK)
                        {
                            FMOD.Sound sound;
                            if (RuntimeManager.CoreSystem.createSound(info.name_or_data, soundMode | info.mode, ref info.exinfo, out sound) == FMOD.RESULT.OK)
                            {
                                properties.sound = sound.handle;
                                properties.subsoundIndex = info.subsoundindex;
                                Marshal.StructureToPtr(properties, parameterPtr, false);
                            }
                        }
                    }

                    break;

                // PROGRAMMER SOUND DESTROYED
                case EVENT_CALLBACK_TYPE.DESTROY_PROGRAMMER_SOUND:
                    // Called when the sound is no longer needed
                    var soundProps = (PROGRAMMER_SOUND_PROPERTIES) Marshal.PtrToStructure(parameterPtr, typeof (PROGRAMMER_SOUND_PROPERTIES));
                    // Releases the Sound created in the CREATE_PROGRAMMER_SOUND branch.
                    FMOD.Sound s = new FMOD.Sound(soundProps.sound);
                    s.release();
                    break;

                // EVENT DESTROYED
                case EVENT_CALLBACK_TYPE.DESTROYED:
                    // Called when the instance is released
                    timelineHandle.Free();
                    break;
                case EVENT_CALLBACK_TYPE.SOUND_PLAYED:
                    if (DebugMode) Debug.Log("SOUND_PLAYED: " + CurrentVoiceLine.RawKey + " : " + CurrentVoiceLine.Key + " : " + CurrentVoiceLine.Speaker + " : " + CurrentVoiceLine.EventPath + " : " + CurrentVoiceLine.Aternatives + " : " + CurrentVoiceLine.Priority + " : " + CurrentVoiceLine.PlayRate);
                    break;
                case EVENT_CALLBACK_TYPE.STOPPED:
                    if (DebugMode) Debug.Log("SOUND_STOPPED: " + CurrentVoiceLine.RawKey);
                    // Removes the line from the queue, resets its Delay and fires OnEndPlayEvent,
                    // then starts the next queued line, chaining playback.
                    CurrentVoiceLine.PrepareToStop();
                    CurrentVoiceLine = null;
                    PlayListLogic();
                    break;
            }

            return FMOD.RESULT.OK;
        }
        #endregion
    }

    #region Structs

    // Structure du fichier des Sous-Titres
    public struct SubTitle
    {
        public LOCALISATION localisation;
        public string key;
        public string text;

        public SubTitle(LOCALISATION localisation, string key, string text)
        {
            this.localisation = localisation;
            this.key = key;
            this.text = text;
        }
    }

    // Structure du fichier Audio
    [Serializable]
    public class VoiceLine
    {
        /// <summary>
        /// Outcome returned by Play; PlayCharacter also returns ACTIVE_TIMER_LIMITATION when no
        /// character is alive.
        /// </summary>
        public enum RETURN_INFO
        {
            ACTIVE_TIMER_LIMITATION,
            PLAYRATE_LIMITATION,
            DELAY_LIMITATION,
            PRIORITY_LIMITATION,
            ALREADY_PLAYING,
            ALREADY_IN_PLAYLIST,
            NOT_FOUND,
            MUTED,
            OK,
        }

        /// <summary>
        /// Key from the CSV, shared by all speakers of a character row.
        /// </summary>
        public string RawKey;
        /// <summary>
        /// Set by SetKey when the line is queued; FMOD sound and subtitle lookups use it.
        /// </summary>
        public string Key;
        public VL_SPEAKER Speaker;

        public string EventPath;
        /// <summary>
        /// Number of variants; 0 means Key has no numeric suffix.
        /// </summary>
        public int Aternatives;
        public int Priority;
        /// <summary>
        /// Percent chance of passing PlayRateRoll; 100 skips the roll.
        /// </summary>
        public int PlayRate;

        /// <summary>
        /// Timer is a cooldown started on play, and Delay a wait before playing; each is null when
        /// its CSV value is 0.
        /// </summary>
        public Timer Timer;
        public Timer Delay;

        public bool InPlayList;
        public bool IsPlaying;

        public bool RadioMode;

        /// <summary>
        /// Last variant used; 0 before the first SetKey.
        /// </summary>
        public int CurrentAternative;

        public Action<string> OnEndPlayEvent;
        public Action<string> OnPlayEvent;

        public VoiceLine(VL_SPEAKER speaker, string rawKey, int priority, int aternatives, int timer, int playRate, int delay)
        {
            RawKey = rawKey;
            Priority = priority;
            Speaker = speaker;
            PlayRate = playRate;
            // Only zero means no Timer or Delay; any other value, negatives included, creates one.
            Timer = timer != 0 ? new Timer(timer) : null;
            Delay = delay != 0 ? new Timer(delay) : null;
            Aternatives = aternatives;
            EventPath = Speaker == VL_SPEAKER.AI ? "event:/Vocals/AI" : "event:/Vocals/Characters";
        }

        /// <summary>
        /// True means refused: PlayRate 70 refuses when Range(0,100) returns 0–29, which is 30% of
        /// rolls.
        /// </summary>
        public bool PlayRateRoll()
        {
            return PlayRate != 100 && UnityEngine.Random.Range(0, 100) < (100 - PlayRate);
        }

        public void PrepareToPlay()
        {
            IsPlaying = true;

            Timer?.Start();
            // Receives the subtitle text for Key in LocaleSubTitles, or null when none exists.
            OnPlayEvent?.Invoke(Dialogues.Access.GetSubTitle(Key));
        }

        public void PrepareToStop()
        {
            IsPlaying = false;
            InPlayList = false;

            Delay?.Reset();
            OnEndPlayEvent?.Invoke(Dialogues.Access.GetSubTitle(Key));
        }

        public void SetKey()
        {
            // LEO with RawKey KEY gives LEO_KEY; the AI keeps KEY.
            Key = Speaker != VL_SPEAKER.AI ? Speaker + "_" + RawKey : RawKey;

            // Aternatives
            if (Aternatives != 0)
            {
                // Cycles through 1..Aternatives: with 3 variants, successive calls give _1, _2,
                // _3, then the counter reads 3, matches and wraps to _1.
                if (CurrentAternative++ == Aternatives) CurrentAternative = 1;
                Key += "_" + CurrentAternative;
            }
        }
    }
    #endregion
}
