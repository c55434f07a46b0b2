/*
 * Schedules earthquakes, warns the player before each one and plays it out. GameSimulation is a
 * list ordered by start time, and only its head entry is ever examined. Update advances the
 * SecondEllapse clock every frame. It raises the alert once the clock enters the head's alert
 * window, and triggers the quake once the clock passes the head's Start; the triggered entry is
 * then removed. Effects that happen during the quake are handed to WallManager, CameraController,
 * SistemicManager and characters, mostly through delayed calls. The schedule is built at new-game
 * time and is saved and loaded with the game.
 */
using DG.Tweening;
using FMODUnity;
using MELRONIA;
using System;
using System.Collections.Generic;
using MimeRia.Camera;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.VFX;

namespace MimeRia.Seism
{
    [Serializable]
    public class SeismData
    {
        public SeismData(float start, float magnitude, bool isFake, float alertLength = 0)
        {
            Start = start; Magnitude = magnitude; IsFake = isFake;
            // An alertLength of 0 means "not given", so a zero-length alert cannot be requested; a
            // length is drawn from the balancing data instead.
            AlertLength = alertLength == 0 ? EquilibrageManager.RandomInt(BalancingKey.THREAT_SISMIC_ALERT_LENGTH) : alertLength; // default value
        }

        public float Start;
        public float Magnitude;
        public bool IsFake;
        public float AlertLength;
    }

    public class SeismManager : Singleton<SeismManager>
    {
        [SerializeField]
        public LocalizedString SeismName;
        [SerializeField]
        public Sprite NotifSymbol;
        [SerializeField]
        public LocalizedString protector_Name;

        /// <summary>
        /// True once the clock has reached the head's alert window. For example, with Start 600 and
        /// AlertLength 60 it becomes true after 540 seconds, and it stays true until that entry is
        /// removed.
        /// </summary>
        public bool AlertNextSeism { get => GameSimulation.Count > 0 && SecondEllapse.Value > GameSimulation[0].Start - GameSimulation[0].AlertLength; }

        [Space(20), SerializeField]
        public Sprite Artwork;
        [SerializeField]
        public LocalizedString Title;
        [SerializeField]
        public LocalizedString Description;
        [SerializeField]
        public LocalizedString ButtonValidate;
        [Space(10)]
        [SerializeField]
        public List<SeismData> GameSimulation;
        [SerializeField]                        
        public CustomFloat SecondEllapse;

        [EasyButtons.Button]
        public void NewSeism(int magnitude, float lengthAlert)
        {
            // Inserted at index 0 so it becomes the next quake. Its Start minus its AlertLength
            // equals now + 3, so its alert begins about three seconds after the button is pressed.
            GameSimulation.Insert(0, new SeismData(SecondEllapse.Value + lengthAlert + 3, magnitude, false, lengthAlert));
        }

        [EasyButtons.Button]
        public void Playtest27()
        {
            // Replaces the whole schedule with three quakes at +180, +600 and +1200 seconds from
            // the current clock, with magnitudes 5, 7 and 12. Their alert lengths are drawn at
            // random.
            GameSimulation.Clear();
            GameSimulation.Add(new SeismData(SecondEllapse.Value + 180, 5, false));
            GameSimulation.Add(new SeismData(SecondEllapse.Value + 600, 7, false));
            GameSimulation.Add(new SeismData(SecondEllapse.Value + 1200, 12, false));
        }

        public override void Initialization(bool newGame, DataManager dataManager)
        {
            base.Initialization(newGame,dataManager);

            if(newGame)
            {
                // A new game builds a fresh schedule whose times count from zero, so the clock is
                // reset here to match. A loaded game restores the saved list instead.
                this.InstructionWithDelay(3, () => { CameraController.Access.QuakeDust.Play(); });
                GenerateGameSimulation();

                SecondEllapse.Value = 0;
            }
            else
            {
                this.LoadSerializedField(ref GameSimulation);
            }
        }

        public override void Save(DataManager dataManager)
        {
            base.Save(dataManager);

            this.SaveSerializedField(GameSimulation);
        }

        [SerializeField]
        public NotificationController RefNotification;

        [SerializeField]
        public VisualEffect VfxSmoke;

        public Action OnAlertStart;
        public Action OnAlertEnd;

        public Action OnSeismStart;
        public Action OnSeismEnd;
        private void Update()
        {
            SecondEllapse.Value += Time.deltaTime;

            // Because RefNotification is assigned at the end of this block, the block runs only
            // once per alert notification rather than once per frame.
            if(RefNotification == null && AlertNextSeism)
            {
                OnAlertStart?.Invoke();

                List<PannelManager.UnityActionString> actions = new List<PannelManager.UnityActionString>();
                actions.Add(new PannelManager.UnityActionString(() => { PannelManager.Access.CloseCurrentFrontPannel(true); }, ButtonValidate));
                Dialogues.Access.PlayAI(MELRONIA.AI_KEYS.HUD_NOTIFICATION_SEISMIC_ALERT);

                RuntimeManager.StudioSystem.setParameterByName("Earthquake Power", 1.0f);
                RuntimeManager.StudioSystem.setParameterByName("Wind Power", 0.0f);

                WallManager.Access.ActiveProtectorAnim(true);

                WallManager.Access.RefreshDangerLevel();

                // The notification lasts for the head's alert length. It is given two callbacks:
                // one raises OnAlertEnd, and the other opens the event panel whose single button
                // closes the front panel.
                RefNotification = NotificationManager.Access.NewNotification(GameSimulation[0].AlertLength, NotifSymbol, () => { OnAlertEnd?.Invoke(); }, () => { PannelManager.Access.NewEvent(Artwork, Title.Translate(this), Description.Translate(this), actions,true,true); }, "", "", 0);
            }

            // This check is separate from the alert check, so both can fire in the same frame when
            // a quake's alert window has already passed.
            if(GameSimulation.Count > 0 && GameSimulation[0].Start < SecondEllapse.Value)
            {
                OnSeismStart?.Invoke();

                // The magnitude is read before RemoveAt(0) because the delayed lambdas below run
                // later and would otherwise see the next entry.
                float magnitude = GameSimulation[0].Magnitude;

                this.InstructionWithDelay(0, () => { VfxSmoke.Play(); });
                // Shake duration grows linearly with magnitude. For example, with a balancing
                // length of 2 and magnitude 6, the camera shakes for 12 seconds.
                this.InstructionWithDelay(0, () => { CameraController.Access.ShakeCamera(
                    EquilibrageManager.Value<float>(BalancingKey.THREAT_SISMIC_SHAKING_LENGTH) * magnitude, 
                    magnitude);
                RuntimeManager.PlayOneShot("event:/UI/ScreenShake"); });
                this.InstructionWithDelay(10, () => {
                    CameraController.Access.QuakeDust.Play();
                });

                // Wall damage and character falls start at a random delay of 0.3 to 2 seconds
                // after the quake begins.
                this.InstructionWithDelay(UnityEngine.Random.Range(0.3f, 2f), () 
                    => { 
                        WallManager.Access.NewRandomWallBreach(magnitude);
                        RandomCharacterFall();
                    });

                GameSimulation.RemoveAt(0);

                // Fractional magnitudes are rounded up, so 5.5 is passed as 6.
                SistemicManager.Access.TriggerSeism(Mathf.CeilToInt(magnitude));

                // OnSeismEnd fires at two thirds of the shake length; in the example above, that
                // is 8 seconds.
                this.InstructionWithDelay(EquilibrageManager.Value<float>(BalancingKey.THREAT_SISMIC_SHAKING_LENGTH) * magnitude / 1.5f, () => { OnSeismEnd?.Invoke(); });
                // Six seconds after the quake, the audio parameters set by the alert are restored,
                // the protector animation stops, the alert notification is removed and the breach
                // state is refreshed.
                this.InstructionWithDelay(6, () => {
                    RuntimeManager.StudioSystem.setParameterByName("Earthquake Power", 0.0f);
                    RuntimeManager.StudioSystem.setParameterByName("Wind Power", 0.2f);

                    WallManager.Access.ActiveProtectorAnim(false);
                    NotificationManager.Access.DestroyNotification(RefNotification);
                    WallManager.Access.RefreshAll();
                });
            }
        }
                      
        [EasyButtons.Button]
        public void GenerateGameSimulation()
        {
            GameSimulation.Clear();
            float currentDist = 0;
            // The loop tests the total before each step, so the last quake can be placed beyond
            // 36000 seconds.
            while (currentDist < 36000)
            {
                currentDist += EquilibrageManager.RandomInt(BalancingKey.THREAT_SISMIC_TRIGGER_INTERVAL_VALUE);

                // Magnitude rises by the director coefficient for each entry already in the list,
                // offset by one. For example, with coefficient 0.5, initial value 5 and a random
                // roll of 1, the first quake is -0.5 + 5 + 1 = 5.5 and the second is 6.
                float mag = (((GameSimulation.Count - 1) * EquilibrageManager.Value<float>(BalancingKey.THREAT_SISMIC_DIRECTOR_COEFF_VALUE))
                    + EquilibrageManager.Value<float>(BalancingKey.THREAT_SISMIC_MAGNITUDE_INITIAL_VALUE)
                    + EquilibrageManager.RandomInt(BalancingKey.THREAT_SISMIC_MAGNITUDE_RANDOM_INTERVAL_VALUE));

                // Magnitudes are never allowed below 4.
                if (mag < 4f) { mag = 4; }

                GameSimulation.Add(new SeismData(currentDist, mag, false));

                // The condition mag - 3 >= 4 means only quakes of magnitude 7 or more can be
                // followed by an aftershock, with a 50 % chance. The aftershock is 3 weaker, comes
                // after an extra interval, and also counts toward later magnitudes.
                if (UnityEngine.Random.Range(0, 1f) > 0.5f && mag - 3f >= 4f)
                {
                    currentDist += EquilibrageManager.RandomInt(BalancingKey.THREAT_SISMIC_INTERVAL_AFTERSHOCK_VALUE);
                    GameSimulation.Add(new SeismData(currentDist, mag - 3, false));
                }
            }
        }

        /// <summary>
        /// Each living character who loses the roll and has no magnetic boots may fall. This
        /// applies only to characters whose current action target index is -1 or -265, or who are
        /// climbing.
        /// </summary>
        private void RandomCharacterFall()
        {
            foreach(ControllerChar c in CharacterManager.Access.GetAllCharAlive())
            {
                if (UnityEngine.Random.Range(0, 1f) < EquilibrageManager.Value<float>("THREAT_SISMIC_CHAR_FALL_POWER") )
                {
                    if(c.CurrentAction.ActionTargetIndex == -1 || c.CurrentAction.ActionTargetIndex == -265  || c.ClimbController.state == ClimbCharController.CLIMB_STATES.CLIMBING)
                    {
                        if (!c.Inventory.HaveItem(ITEM.MAGNETIC_BOOTS))
                        {
                            // A climber is simply switched to FALLING. The animation, mental
                            // health change and injury rolls below apply only to characters who
                            // are not climbing.
                            if (c.ClimbController.state == ClimbCharController.CLIMB_STATES.CLIMBING)
                                c.ClimbController.state = ClimbCharController.CLIMB_STATES.FALLING;
                            else
                            {
                                c.AnimController.CrossFadeOnAnimation(c.CurrentAction.ActionTargetIndex == -1 ? "JARED_FallFix" : "JARED_FallMove", 0.25f);
                                c.AddJaugeMentalHealth(EquilibrageManager.Value<float>("TRIGGER_CHAR_FALL_MENTAL_HEALTH"), "SEISM_CHAR_FALL");

                                Tuple<string, string> firstProbaMalus = EquilibrageManager.TwoValues<string, string>(BalancingKey.THREAT_SISMIC_CHAR_FALL_PROBA_MALUS_1);
                                // Each chance is a percentage that decreases with athleticism. For
                                // example, with values "30" and "2" and athleticism 5, the chance
                                // is 30 - 10 = 20 %.
                                float firstFallMalusChance = float.Parse(firstProbaMalus.Item1) - float.Parse(firstProbaMalus.Item2) * c.GetCharacterSkill(SKILL.ATHLETICISM);
                                // get the proba of each case
                                Tuple<string, string> secondProbaMalus = EquilibrageManager.TwoValues<string, string>(BalancingKey.THREAT_SISMIC_CHAR_FALL_PROBA_MALUS_2);
                                float secondFallMalusChance = float.Parse(secondProbaMalus.Item1) - float.Parse(secondProbaMalus.Item2) * c.GetCharacterSkill(SKILL.ATHLETICISM);

                                if (UnityEngine.Random.Range(0f, 100) < firstFallMalusChance)
                                {
                                    c.AddNewBuff(EquilibrageManager.Value<BUFFNAME>(BalancingKey.THREAT_SISMIC_CHAR_FALL_MALUS_1), c, false, false);
                                }
                                else if (UnityEngine.Random.Range(0f, 100) < secondFallMalusChance)
                                {
                                    c.AddNewBuff(EquilibrageManager.Value<BUFFNAME>(BalancingKey.THREAT_SISMIC_CHAR_FALL_MALUS_2), c, false, false);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
