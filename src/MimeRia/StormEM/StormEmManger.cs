/*
 * Builds a storm up over in-game hours and then plays it out. Each hour tick from the clock
 * reaches onNewHour, which adds to StormLoading, fades in the two aurora meshes once loading
 * passes 0.75 and drives the static particle effect from 0.95 on. When loading reaches 1, it plays
 * the AI alert, posts a notification, sets game speed to 1 and starts two coroutines. StormVisual
 * spreads lightning strikes over StormDuration, then resets the loading. StormEffect strikes
 * unsheltered outdoor characters and applies a mental health change to every living character.
 * _stormIsON is set by StormVisual and stops any more loading until the storm is over.
 */
using System.Collections;
using System.Collections.Generic;
using MimeRia.Character;
using MimeRia.Clock;
using MimeRia.Room;
using MELRONIA;
using TMPro;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.Localization;
using DG.Tweening;
using EasyButtons;
using UnityEngine.VFX;

namespace MimeRia.StormEM {
    public class StormEmManger : Singleton<StormEmManger> {
        //==============
        // PARAMETRES

        //GAME DESING
        [Header("GAME DESIGN")]
        [SerializeField] private int PeriodStormHours;
        /// <summary>
        /// Total number of random strikes StormVisual spawns during one storm; with 0 its strike
        /// loop never runs.
        /// </summary>
        [SerializeField] private int numberStrike;
        /// <summary>
        /// Seconds over which StormVisual spreads the strikes; it is also part of how long the
        /// notification lasts.
        /// </summary>
        [SerializeField] private float StormDuration;
        /// <summary>
        /// Seconds of delay before strikes and character effects begin, which leaves room for the
        /// AI alert that plays at the start of the storm.
        /// </summary>
        [SerializeField] private float AlertIALength;
        //REFERENCES
        [Header("REFERENCES")]
        [SerializeField] private BoxCollider Area;
        /// <summary>
        /// One prefab is picked at random for each strike, so the list must not be empty or the
        /// indexing fails.
        /// </summary>
        [SerializeField] List<GameObject> LightningPrefabs;
        [SerializeField] private VisualEffect BoubouleStaticVFX;
        [SerializeField] private MeshRenderer Aurore;
        [SerializeField] private MeshRenderer Aurore2;
        /// <summary>
        /// Peak shader alpha for each aurora, reached as loading nears 1.
        /// </summary>
        public float MaxAlphaAurora;
        public float MaxAlphaAurora2;

        //STORM NOTIFICATION
        [Header("STORM NOTIFICATION")]
        [SerializeField] private Sprite StormArtwork;
        [SerializeField] private Sprite NotificationSymbol;
        [SerializeField] LocalizedString StormTitle;
        [SerializeField] LocalizedString StormDescription;
        [SerializeField] LocalizedString StormBtnValidation;
        /// <summary>
        /// Set when the notification is created and read later by its own close delegate to destroy
        /// it.
        /// </summary>
        NotificationController _refNotification;


        //REAL TIME DATA
        [Header("REAL TIME DATA")]
        [SerializeField] public CustomFloat StormLoading;
        /// <summary>
        /// True from the start of StormVisual until its end; while true, onNewHour ignores hour
        /// ticks.
        /// </summary>
        [SerializeField] CustomBool _stormIsON;
        /// <summary>
        /// Layers that count as a roof in IsCharacterShelted.
        /// </summary>
        public LayerMask LayerShelted;

        //=============

        [Button]
        public void SetParticleEffectCapacity(float value) {
            // Writes straight to the VFX graph's exposed SpawnRate property.
            BoubouleStaticVFX.SetFloat("SpawnRate", value);
        }

        [Button]
        public void TriggerStorm() {
            // Starts only the strikes and the reset; no notification, no character effects.
            StartCoroutine(StormVisual(true));
        }

        [Button]
        public void NewStorm() {
            // Fills the loading, so the next positive hour tick starts a full storm.
            StormLoading.Value = 1;
        }

        //---
        public override void Save(DataManager dataManager) {
            base.Save(dataManager);
        }


        public override void Initialization(bool newGame, DataManager dataManager) {
            base.Initialization(newGame, dataManager);

            // A new game starts with empty loading and no storm; otherwise the values are left as
            // they are.
            if (newGame) {
                StormLoading.Value = 0;
                _stormIsON.Value = false;
            }
        }

        protected override void Start() {
            base.Start();

            // Hides both auroras at startup, so they show only once onNewHour raises their alpha.
            Aurore.material.SetFloat("_Alpha", 0);
            Aurore2.material.SetFloat("_Alpha", 0);
        }

        void OnApplicationQuit() {
            Aurore.material.SetFloat("_Alpha", 0);
            Aurore2.material.SetFloat("_Alpha", 0);
        }

        //======================

        void OnEnable() {
            // Paired with OnDisable, so a disabled manager gets no hour ticks and leaves no stale
            // handler on the clock.
            Singleton<ClockController>.Access.Hour.RegisterEvent(onNewHour);
        }

        void OnDisable() {
            Singleton<ClockController>.Access.Hour.UnRegisterEvent(onNewHour);
        }


        /// <summary>
        /// Called with the new and the previous hour each time the clock's hour changes.
        /// </summary>
        public void onNewHour(float newHour, float oldHour) {
            if (_stormIsON.Value == true)
                return;

            // A negative difference skips accumulation entirely for that tick.
            float hourInc = (newHour - oldHour);
            if (hourInc < 0) {
                StopCoroutine(StormVisual(true));
                StopCoroutine(StormEffect());
                return;
            }

            // PeriodStormHours is the number of game hours from empty to full; with 48, each
            // one-hour tick adds 1/48, about 0.0208.
            StormLoading.Value += (hourInc / PeriodStormHours);

            // Linear fade over the last quarter: at loading 0.875 the alpha is (0.125 / 0.25) ×
            // max, so half of the maximum.
            if (StormLoading.Value > 0.75f && StormLoading.Value < 1f) {
                Aurore.material.SetFloat("_Alpha", (StormLoading.Value - 0.75f) / 0.25f * MaxAlphaAurora);
                Aurore2.material.SetFloat("_Alpha", (StormLoading.Value - 0.75f) / 0.25f * MaxAlphaAurora2);
            }


            //gestion effet particule
            if (StormLoading.Value < _startParticleEffet && BoubouleStaticVFX.gameObject.activeInHierarchy) {
                // Below 0.95 the static effect stays hidden, which also hides it after StormVisual
                // resets the loading to 0.
                BoubouleStaticVFX.gameObject.SetActive(false);
            }
            else if (StormLoading.Value >= _startParticleEffet && IsVfxAnimationActive == false) {
                    if (!BoubouleStaticVFX.gameObject.activeInHierarchy)
                        BoubouleStaticVFX.gameObject.SetActive(true);


                    // Each pulse fires only if loading lands in a window 0.0005 wide at or just
                    // above its mark, so a tick that jumps past the window plays no pulse for that
                    // stage.
                    if (StormLoading.Value - 0.95f < 0.0005f && StormLoading.Value - 0.95f >= 0f) {
                        IsVfxAnimationActive = true;


                        // Raises Intensity to 0.3 over 2 s, holds 2 s, drops to 0 over 1 s, then
                        // clears the flag.
                        DOTween.Sequence().SetAutoKill()
                            .Append(
                                DOTween.To(() => BoubouleStaticVFX.GetFloat("Intensity"),
                                    x => BoubouleStaticVFX.SetFloat("Intensity", x), 0.3f, 2)).AppendInterval(2)
                            .Append(
                                DOTween.To(() => BoubouleStaticVFX.GetFloat("Intensity"),
                                    x => BoubouleStaticVFX.SetFloat("Intensity", x), 0, 1))
                            .Play().OnComplete(() => { IsVfxAnimationActive = false; });
                    }
                    else if (StormLoading.Value - 0.96f < 0.0005f && StormLoading.Value - 0.96f >= 0f) {
                        // Stronger pulse: up to 0.5 over 3 s, hold 3 s, back to 0 over 1 s.
                        IsVfxAnimationActive = true;
                        DOTween.Sequence().SetAutoKill()
                            .Append(
                                DOTween.To(() => BoubouleStaticVFX.GetFloat("Intensity"),
                                    x => BoubouleStaticVFX.SetFloat("Intensity", x), 0.5f, 3)).AppendInterval(3)
                            .Append(
                                DOTween.To(() => BoubouleStaticVFX.GetFloat("Intensity"),
                                    x => BoubouleStaticVFX.SetFloat("Intensity", x), 0, 1))
                            .Play().OnComplete(() => { IsVfxAnimationActive = false; });
                    }
                    else if (StormLoading.Value - 0.97f < 0.0005f && StormLoading.Value - 0.97f >= 0f) {
                        // Up to 0.7 over 4 s, hold 4 s, back to 0 over 1 s.
                        IsVfxAnimationActive = true;
                        DOTween.Sequence().SetAutoKill()
                            .Append(
                                DOTween.To(() => BoubouleStaticVFX.GetFloat("Intensity"),
                                    x => BoubouleStaticVFX.SetFloat("Intensity", x), 0.7f, 4)).AppendInterval(4)
                            .Append(
                                DOTween.To(() => BoubouleStaticVFX.GetFloat("Intensity"),
                                    x => BoubouleStaticVFX.SetFloat("Intensity", x), 0, 1))
                            .Play().OnComplete(() => { IsVfxAnimationActive = false; });
                    }
                    else if (StormLoading.Value - 0.98f < 0.0005f && StormLoading.Value - 0.98f >= 0f) {
                        // Last pulse before the storm: waits 3 s, rises to full intensity over 5
                        // s, holds 5 s, drops over 1 s.
                        IsVfxAnimationActive = true;

                        DOTween.Sequence().SetAutoKill().AppendInterval(3)
                            .Append(
                                DOTween.To(() => BoubouleStaticVFX.GetFloat("Intensity"),
                                    x => BoubouleStaticVFX.SetFloat("Intensity", x), 1, 5))
                            .AppendInterval(5)
                            .Append(
                                DOTween.To(() => BoubouleStaticVFX.GetFloat("Intensity"),
                                    x => BoubouleStaticVFX.SetFloat("Intensity", x), 0, 1))
                            .Play().OnComplete(() => { IsVfxAnimationActive = false; });
                    }
                }

            // Reached only while no storm runs, because the early return at the top skips every
            // tick during a storm.
            if (StormLoading.Value >= 1.0f) {
                Singleton<Dialogues>.Access.PlayAI(AI_KEYS.HUD_NOTIFICATION_ELECTROMAGNETIC_ALERT);

                NewStormNotification();
                Singleton<ClockController>.Access.SetGameSpeed(1f);
                StartCoroutine(StormVisual(true));
                StartCoroutine(StormEffect());
            }
        }

        [Button]
        void SpawnRandomLightning(bool vertical) {
            // Area's center and size give the bounds on x and z, so any strike point falls inside
            // the box's footprint.
            float minX = Area.center.x - Area.size.x / 2f;
            float maxX = Area.center.x + Area.size.x / 2f;
            float minY = Area.center.z - Area.size.z / 2f;
            float maxY = Area.center.z + Area.size.z / 2f;


            float x = Random.Range(minX, maxX);
            float y = Random.Range(minY, maxY);
            // Random.Range with int bounds excludes the upper bound, so every list index can be
            // picked.
            GameObject lightningInstance =
                Instantiate(LightningPrefabs[Random.Range(0, LightningPrefabs.Count)], transform);
            LightningController controller = lightningInstance.GetComponent<LightningController>();
            controller.Initialize(new Vector3(x, Area.center.z, y), vertical);


            // The sound event gets the same point as the visual strike.
            AS_Events.Thunder(new Vector3(x, Area.center.z, y), vertical);

        }

        [Button]
        void SpawnLightning(float x, float z, bool vertical) {
 

            // Same as SpawnRandomLightning, but at a given x and z, which StormEffect uses to
            // strike a character's position.
            GameObject lightningInstance =
                Instantiate(LightningPrefabs[Random.Range(0, LightningPrefabs.Count)], transform);
            LightningController controller = lightningInstance.GetComponent<LightningController>();
            controller.Initialize(new Vector3(x, Area.center.z, z), vertical);


            AS_Events.Thunder(new Vector3(x, Area.center.z, z), vertical);
        }

        /// <summary>
        /// Sets the storm flag first, so hour ticks stop feeding the loading for the whole storm.
        /// </summary>
        IEnumerator StormVisual(bool vertical) {
            _stormIsON.Value = true;
            yield return new WaitForSeconds(AlertIALength);
            int counterStrike = 0;
            float timer = 0;
            while (counterStrike < numberStrike) {
                // Target count so far minus strikes already spawned; for example, with 20 strikes
                // over 10 s, at 2.5 s the target is 5, and if 3 exist then 2 spawn this frame.
                int numberCurrentFrame = Mathf.RoundToInt(numberStrike * (timer / StormDuration)) - counterStrike;
                for (int i = 0; i < numberCurrentFrame; i++) {
                    SpawnRandomLightning(true);
                    counterStrike++;
                }

                // Waits one frame, then adds its duration to the elapsed time used for the next
                // target.
                yield return null;
                timer += Time.deltaTime;
            }


            // Aurora fades out over 10 s while the loading is reset at once, so the next cycle
            // starts from 0.
            Aurore.material.DOFloat(0, "_Alpha", 10).SetAutoKill(true).Play();
            Aurore2.material.DOFloat(0, "_Alpha", 10).SetAutoKill(true).Play();

            _stormIsON.Value = false;
            StormLoading.Value = 0;
        }


        IEnumerator StormEffect() {
            // Starts 3 s after the strikes begin, so hits on characters come during the storm.
            yield return new WaitForSeconds(AlertIALength + 3);

            foreach (ControllerChar character in Singleton<CharacterManager>.Access.GetAllCharAlive()) {
                // Only characters in the rooms named Terrain or RoomExterior can be struck.
                if (character.RefRoom.gameObject.name == "Terrain" ||
                    character.RefRoom.gameObject.name == "RoomExterior") {
                    if (!IsCharacterShelted(character)) {
                        // A struck character gets the storm bolt malus buff, a strike at their
                        // position and a scream.
                        character.AddNewBuff(EquilibrageManager.Value<BUFFNAME>(BalancingKey.THREAT_STORM_BOLT_MALUS_1), character, false);
                        SpawnLightning(character.transform.position.x, character.transform.position.z, true);
                        Singleton<Dialogues>.Access.PlayCharacter(character, CHAR_KEYS.SCREAM);
                        // Spaces out hits on characters by 1 to 3 s at random; sheltered or indoor
                        // characters add no delay.
                        yield return new WaitForSeconds(Random.Range(1f, 3f));
                    }
                }
                
                // Applied to every living character, indoors or out, with the NEW_STORM tag.
                character.AddJaugeMentalHealth(EquilibrageManager.Value<float>(BalancingKey.TRIGGER_START_STORM_MENTAL_HEALTH), "NEW_STORM");

            }

            // Breaks the Calranex only if more than one room is installed, it is outside and not
            // yet broken, and more than 1200 s have passed on that counter.
            if (Singleton<StationManager>.Access.InstalledRooms.Count > 1 && Singleton<GlobalRef>.Access.Calranex.IsOutside && Singleton<GlobalRef>.Access.Calranex.IsBreaked == false && Singleton<UI_PreAlphaFPSDisclamer>.Access.SecondEllapsed.Value > 1200)
            {
                Singleton<GlobalRef>.Access.Calranex.BreakCalranex(true);
            }
            
        }

        void NewStormNotification() {
            // A single button that closes the front panel, labelled with StormBtnValidation.
            List<PannelManager.UnityActionString> actions = new List<PannelManager.UnityActionString>();
            actions.Add(new PannelManager.UnityActionString(() => {
                Singleton<PannelManager>.Access.CloseCurrentFrontPannel();
            }, StormBtnValidation));
            Debug.Log("New Storm");
          

            // Opens the event panel with the storm artwork, title and description; passed to
            // NewNotification rather than called here.
            void PreStormNotif() {
                Singleton<PannelManager>.Access.NewEvent(StormArtwork, StormTitle.Translate(),
                    StormDescription.Translate(this), actions);
            }

            // The notification lasts the alert delay plus the strike duration, and its callback
            // destroys it through _refNotification.
            _refNotification = Singleton<NotificationManager>.Access.NewNotification(StormDuration + AlertIALength, NotificationSymbol,
                delegate { Singleton<NotificationManager>.Access.DestroyNotification(_refNotification); }, PreStormNotif);
        }

        /// <summary>
        /// Set while an intensity pulse tween runs, cleared by its OnComplete.
        /// </summary>
        bool IsVfxAnimationActive = false;
        /// <summary>
        /// Loading level from which the static particle effect is shown.
        /// </summary>
        float _startParticleEffet = 0.95f;

        /// <summary>
        /// True when a ray cast straight up for 30 units from 1 unit above the character hits any
        /// LayerShelted collider.
        /// </summary>
        public bool IsCharacterShelted(ControllerChar character) {
            return Physics.Raycast(character.transform.position + new Vector3(0, 1, 0), Vector3.up, out _, 30, LayerShelted);
        }
    }
}
