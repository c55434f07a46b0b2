/*
 * Tracks a character's gauges, each a value from 0 to 100 with tiers, per-tier buff values, caps
 * and optional auto-decrease, and turns them into game effects. Each CharJauge reads its tier and
 * buff numbers from EquilibrageManager keys built from its name. Every frame, Update refreshes
 * each gauge's tier before draining the auto-decreasing ones, so buff lookups follow the current
 * value. Every change goes through AddJaugeValue, which bounds the value by the lowest cap and
 * records a UI preview. Roll, started by Initialization, repeats every three seconds and draws
 * random mental-health events from tier buff values, and the class casts itself to ControllerChar
 * in several places.
 */
using EasyButtons;
using MELRONIA;
using System;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Camera;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.VFX;
using UnityEngine.Localization;
using DG.Tweening;
using UnityEngine.UI;

namespace MimeRia.Character
{

    [Serializable]
    public class CharacterJauge : ControllerInteractable
    {

        /// <summary>
        /// One gauge holds its current value, a list of tiers read as descending thresholds, buff
        /// lists indexed by the same tier number, and a set of named caps.
        /// </summary>
        [Serializable]
        public class CharJauge
        {
            [Space(20)]
            public JAUGE Name;
            public CustomFloat Jauge;
            /// <summary>
            /// Index into PalierJauge and into every buffJauge list, updated by RefreshJaugePalier.
            /// </summary>
            public int CurrentPalierNb;
            public List<JaugePalier> PalierJauge;
            public List<BuffJauge> buffJauge;
            public bool AutoDecrease;
            
            public string JaugeName => Singleton<LocalizationManager>.Access.GetLocalizedText("Ressource", "JAUGE_" + Name);
            /// <summary>
            /// Number of seconds a full drain of 100 takes at a bonus of 1; see
            /// GetDecreaseJaugePerSec.
            /// </summary>
            public int LengthPerDif =>  Singleton<EquilibrageManager>.Access.GetValue<int>("JAUGE_" + this.Name.ToString() + "_LENGTH");
            public int InitialValue => Singleton<EquilibrageManager>.Access.GetValue<int>("JAUGE_" + this.Name.ToString() + "_INITIAL_VALUE");
            /// <summary>
            /// Multipliers keyed by source; their product scales the drain rate.
            /// </summary>
            public Dictionary<string, float> AutoDecreaseBonus = new();
            public UnityAction<float> OnCapageChanged;
            /// <summary>
            /// Caps keyed by id; the effective cap is the smallest of them, or 100 when there are
            /// none.
            /// </summary>
            public Dictionary<string, float> _capage = new();

            public CharJauge(JAUGE name)
            {
                // The preview starts at zero gain, which lets the first AddJaugeValue call set it.
                JaugePreview = () => new SJaugePreview(0, 1);
                Name = name;
                // Starts at the balancing value read under the JAUGE_<Name>_INITIAL_VALUE key.
                Jauge.Value = this.InitialValue;
                AutoDecreaseBonus = new();
                _capage = new();
            }
            
            /// <summary>
            /// Reloads tier thresholds and buff values from balancing data. When the PALIER key
            /// exists, tier i takes the i-th number of that list. Buff list i takes the values
            /// under key BUFF(i+1), read for BUFF1, BUFF2 and so on until the first missing key, so
            /// the number of keys is expected to match buffJauge.
            /// </summary>
            public void RefreshValues()
            {
                List<float> newJaugeValue = EquilibrageManager.KeyExist("JAUGE_" + this.Name.ToString() + "_PALIER") ? Singleton<EquilibrageManager>.Access.GetValues<float>("JAUGE_" + this.Name.ToString() + "_PALIER") : null;
                if (newJaugeValue != null)
                    for (int i = 0; i < this.PalierJauge.Count; i++)
                    {
                        this.PalierJauge[i].Value = newJaugeValue[i];
                    }
                    
                List<List<float>> newBuffValue = new List<List<float>>();
                for (int i = 1; EquilibrageManager.KeyExist("JAUGE_" + this.Name.ToString() + "_BUFF" + i.ToString()); i++)
                {
                    newBuffValue.Add((Singleton<EquilibrageManager>.Access.GetValues<float>("JAUGE_" + this.Name.ToString() + "_BUFF" + i.ToString())));
                }
                for (int i = 0; i < this.buffJauge.Count; i++)
                {
                    for (int j = 0; j < buffJauge[i].Jauge.Count; j++)
                    {
                        this.buffJauge[i].Jauge[j].Value = newBuffValue[i][j];
                    }
                }
                
            }

            /// <summary>
            /// Setting an existing id replaces its cap, and listeners receive the new smallest cap,
            /// which may be higher or lower than before.
            /// </summary>
            public void AddCapage(string id, float value)
            {
                if(this._capage == null) this._capage = new Dictionary<string, float>();
                this._capage[id] = value;
                OnCapageChanged?.Invoke(this.CurrentJaugeCapage());
            }

            public void RemoveCapage(string id)
            {
                this._capage.Remove(id);
                OnCapageChanged?.Invoke(this.CurrentJaugeCapage());
            }

            /// <summary>
            /// Example: caps {a: 80, b: 60} give 60, and no caps give 100.
            /// </summary>
            public float CurrentJaugeCapage()
            {
                if(this._capage == null) this._capage = new Dictionary<string, float>();
                return this._capage.Count() == 0 ? 100 : this._capage.Keys.ToList().Min(k => this._capage[k]);
            }
            
            /// <summary>
            /// The gauge counts as full within 0.1 of the cap, or at 99.9 and above whatever the
            /// cap is.
            /// </summary>
            public bool IsFull => this.Jauge.Value >= (this.CurrentJaugeCapage() - 0.1f) || this.Jauge.Value >= 99.9f;
            
            /// <summary>
            /// Product of all bonuses, e.g. 1.5 and 0.5 give 0.75; 1 when there are none.
            /// </summary>
            public float AutoDecreaseBonusToApply => this.AutoDecreaseBonus.Count() > 0 ? this.AutoDecreaseBonus.Values.Aggregate(1f, (x, y) => x * y) : 1f;
            
            private Func<SJaugePreview> _jaugePreview;
            /// <summary>
            /// Readers get a wrapper rather than the stored function: it resolves the preview
            /// against the current value and clips it to the cap. Example: value 40, relative gain
            /// 30 and cap 60 give min(70, 60) = 60. Relative gains of zero or less are clipped but
            /// not added to the value.
            /// </summary>
            public Func<SJaugePreview> JaugePreview
            {
                get
                {
                    if (this._jaugePreview == null) return () => new SJaugePreview(0, 1);
                    return () =>
                    {
                        // A relative gain is turned into the value the gauge goes up to.
                        SJaugePreview preview = this._jaugePreview();
                        float gain = preview.PreviewType == JaugePreviewType.Relative && preview.GainJauge > 0 ? this.Jauge.Value + preview.GainJauge : preview.GainJauge;
                        return new SJaugePreview(Mathf.Min(gain, this.CurrentJaugeCapage()), preview.NumberArrow);
                    };
                }
                set => _jaugePreview = value;
            }
            
            /// <summary>
            /// Transform: the gain is the value the gauge goes to. Relative: the gain is added to
            /// the current value.
            /// </summary>
            public enum JaugePreviewType
            {
                Transform,
                Relative
            }

            /// <summary>
            /// Gain shown in the UI plus an arrow count. PreviewType stays Transform unless the
            /// constructor taking a type sets it.
            /// </summary>
            public class SJaugePreview
            {
                public float GainJauge;
                public int NumberArrow;

                public SJaugePreview(float gainJauge = 0f, int numberArrow = 1)
                {
                    GainJauge = gainJauge;
                    NumberArrow = numberArrow;
                }

                public JaugePreviewType PreviewType;

                public SJaugePreview(float gainJauge, JaugePreviewType previewType) : this(gainJauge)
                {
                    PreviewType = previewType;
                }

                /// <summary>
                /// The gauge goes up to percentage (more) or down to it from full (less, a
                /// negative gain).
                /// </summary>
                public SJaugePreview(float percentage, DELTA_PREVIEW deltaPreview) : this(deltaPreview == DELTA_PREVIEW.less ? percentage - 100f : percentage)
                {
                }
            }
            
            /// <summary>
            /// Buff lists run parallel to the tiers and the entry at the current tier number is
            /// used, so each list needs an entry for every tier the gauge can reach.
            /// </summary>
            public JaugePalier BuffPalier(int buffNumber) => this.buffJauge[buffNumber].Jauge[this.CurrentPalierNb];
            public List<JaugePalier> CurrentBuffsJauges => this.buffJauge.Select(s => s.Jauge[this.CurrentPalierNb]).ToList();

            public JaugePalier CurrentPalier => this.PalierJauge[this.CurrentPalierNb];

            /// <summary>
            /// Tier i holds values in the band (threshold i+1, threshold i]. Example: thresholds
            /// 100, 60, 20, 0 and value 45 give tier 1. A value outside every band, such as exactly
            /// 0 with a last threshold of 0, leaves the previous tier in place.
            /// </summary>
            public void RefreshJaugePalier()
            {
                for (int i = 0; i < this.PalierJauge.Count - 1; i++)
                {
                    if (this.Jauge.Value <= this.PalierJauge[i].Value && this.Jauge.Value > this.PalierJauge[i + 1].Value)
                    {
                        this.CurrentPalierNb = i;
                    }
                }

            }

            [Serializable]
            public class JaugePalier
            {
                public float Value;
                public LocalizedString Text;
                public Color Color;

                public JaugePalier()
                {
                    this.Value = 0;
                    this.Text = null;
                    this.Color = Color.white;
                }

                public JaugePalier(int value, LocalizedString text, Color color)
                {
                    this.Value = value;
                    this.Text = text;
                    this.Color = color;
                }
            }

            [Serializable]
            public class BuffJauge
            {
                public List<JaugePalier> Jauge;

                public BuffJauge()
                {
                    this.Jauge = new List<JaugePalier>();
                }
                /// <summary>
                /// Copies the list itself, so later additions to the source list are not seen,
                /// while the tier objects are shared.
                /// </summary>
                public BuffJauge(List<JaugePalier> jauge)
                {
                    this.Jauge = new List<JaugePalier>(jauge);
                }
            }
        }

        /// <summary>
        /// Searched by Name with Find; the accessors below expect an entry for every gauge they are
        /// called with.
        /// </summary>
        [Space(20)]
        [Header(" --- JAUGES ---")]
        public List<CharJauge> CharJauges;
        
        /// <summary>
        /// Each entry has the form "amount|tableEntry"; the log is saved and loaded under the
        /// MentalHealthLog key.
        /// </summary>
        public List<string> MentalHealthLog = new List<string>();

        /// <summary>
        /// Raised with the gauge and the amount after each mental-health log entry.
        /// </summary>
        public Action<JAUGE, float> OnJaugeModification;
        

        /// <summary>
        /// Records a mental-health change and notifies listeners without altering the gauge.
        /// </summary>
        public void AddLogMentalHealth(float amount, string tableEntry)
        {
            MentalHealthLog.Add($"{amount.ToString()}|{tableEntry}");
            OnJaugeModification?.Invoke(JAUGE.MENTAL_HEALTH, amount);
        }
        
        /// <summary>
        /// Negative changes are halved for a character with the QUALITY_OF_LIFE buff, e.g. -50
        /// becomes -25, and the halved amount is the one applied, logged and broadcast.
        /// </summary>
        public void AddJaugeMentalHealth(float amount, string tableEntry, bool isNewGame = false)
        {
            if (amount < 0 && (this as ControllerChar).CharHasBuff(BUFFNAME.QUALITY_OF_LIFE))
                amount /= 2;
            
            this.AddJaugeValue(JAUGE.MENTAL_HEALTH, amount, isNewGame);
            
            MentalHealthLog.Add($"{amount.ToString()}|{tableEntry}");
            OnJaugeModification?.Invoke(JAUGE.MENTAL_HEALTH, amount);
        }

        public CharJauge GetJauge(JAUGE name)
        {
            // Find yields null when no gauge has that name.
            return this.CharJauges.Find(s => s.Name == name);
        }

        public CustomFloat GetJaugeValue(JAUGE name)
        {
            return this.CharJauges.Find(s => s.Name == name).Jauge;
        }

        public float JaugeValue(JAUGE name)
        {
            return this.CharJauges.Find(s => s.Name == name).Jauge.Value;
        }

        public string JaugeName(JAUGE name)
        {
            return LocalizationManager.Translate("Ressource", "JAUGE_" + name);
        }

        /// <summary>
        /// Adds the value within the bounds 0 and the current cap. The preview is replaced only
        /// while its gain reads 0 and not during new-game setup, so once one addition gives a
        /// nonzero preview, later additions, including the per-frame drains, leave it alone.
        /// </summary>
        public void AddJaugeValue(JAUGE name, float value, bool isNewGame = false)
        {
            var jauge = CharJauges.Find(s => s.Name == name);
            jauge.Jauge.AddWithBorn(value, 0, jauge.CurrentJaugeCapage());
            if(jauge.JaugePreview().GainJauge == 0f && !isNewGame) 
                jauge.JaugePreview = () => new CharJauge.SJaugePreview(value);
        }

        public bool IsJaugeFull(JAUGE jauge)
        {
            return this.GetJauge(jauge).IsFull;
        }

        public float CurrentJaugeCapage(JAUGE jauge)
        {
            return this.GetJauge(jauge).CurrentJaugeCapage();
        }

        /// <summary>
        /// A full gauge of 100 drains in LengthPerDif seconds, scaled by the bonus product; e.g. a
        /// length of 200 and a bonus of 1.5 give 100 * 1.5 / 200 = 0.75 per second.
        /// </summary>
        public float GetDecreaseJaugePerSec(JAUGE name)
        {
            return 100f * this.CharJauges.Find(s => s.Name == name).AutoDecreaseBonusToApply / this.GetJauge(name).LengthPerDif;
        }

        public void DecreaseJauge(JAUGE name, float tickTime)
        {
            this.AddJaugeValue(name, -this.GetDecreaseJaugePerSec(name) * tickTime);
        }

        /// <summary>
        /// Tiredness buff list 0 holds a percentage: a value of 20 at the current tier gives a
        /// multiplier of 1.2.
        /// </summary>
        public float MouvementSpeedMultiplicator => 1 + this.GetJauge(JAUGE.TIREDNESS).BuffPalier(0).Value / 100f;
        
        /// <summary>
        /// Every gauge starts with no decrease bonuses, so the drain multiplier begins at 1.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            foreach (CharJauge jauge in this.CharJauges)
            {
                jauge.AutoDecreaseBonus = new Dictionary<string, float>();
            }
        }
        
        public override void Initialization(bool newGame, DataManager dataManager)
        {
            base.Initialization(newGame, dataManager);
            // Balancing tier and buff numbers are loaded before InitializeCustomVarInListClass
            // runs on the gauges.
            this.CharJauges.ForEach(c => c.RefreshValues());
            this.InitializeCustomVarInListClass(newGame, ref this.CharJauges);
            // Roll starts one second after setup and repeats every three seconds. It is found by
            // its method name, so renaming Roll stops it.
            InvokeRepeating("Roll", 1, 3f);

            // A new game opens with a -50 mental-health change, and passing newGame keeps it out
            // of the preview.
            if (newGame) this.AddJaugeMentalHealth(-50, "CRASH_SPACESHIP", newGame);

            if (!newGame)
            {
                // Replaces the empty log with the one Save wrote under the same key.
                MentalHealthLog = this.LoadProperty<List<string>>("MentalHealthLog");
            }
        }

        public override void Save(DataManager dataManager)
        {
            base.Save(dataManager);
            this.SaveCustomVarInListClass(this.CharJauges);
            this.SaveProperty(this.MentalHealthLog, "MentalHealthLog");
        }

        protected virtual void Update()
        {
            
            foreach (CharJauge jauge in this.CharJauges)
            {
                // Tiers are refreshed every frame, before the drain, so buff lookups in this frame
                // and in Roll use the tier of the latest value.
                jauge.RefreshJaugePalier();
                if (jauge.AutoDecrease)
                {
                    this.DecreaseJauge(jauge.Name, Time.deltaTime);
                }
            }

            // A hunger value under 0.05 kills the character, and this check runs every frame.
            if (this.GetJauge(JAUGE.HUNGER).Jauge.Value < 0.05f)
                (this as ControllerChar).KillCharacter();

            ControllerChar character = this as ControllerChar;
            // The oxygen gauge is not drained. While the character is in a room, it mirrors the
            // EVA suit's oxygen when the character has a suit, and the room's oxygen otherwise.
            if (this.RefRoom != null)
            {
               float oxygen = character.HasEvaSuite.Value ? character.EvaOxygen.Value : this.RefRoom.Oxygen.Value;
               if (this.GetJauge(JAUGE.OXYGEN).Jauge.Value != oxygen)
               {
                   this.GetJauge(JAUGE.OXYGEN).Jauge.Value = oxygen;
               }
            }
            
            // The value in hunger buff list 1 is a mental-health change per minute; e.g. -6
            // applies -0.1 per second.
            this.AddJaugeValue(JAUGE.MENTAL_HEALTH, this.GetJauge(JAUGE.HUNGER).BuffPalier(1).Value * Time.deltaTime / 60);
            

        }

        
        /// <summary>
        /// Runs every three seconds, and every check reads the buff value at the gauge's current
        /// tier.
        /// </summary>
        public void Roll()
        {
            ControllerChar character = this as ControllerChar;

            // The draw in the range 0.01 to 100 is compared with the buff value divided by 20, so
            // a value of 200 gives about a 10% chance per roll that the character drops every
            // action.
            if (UnityEngine.Random.Range(0.01f, 100f) <= this.GetJauge(JAUGE.MENTAL_HEALTH).BuffPalier(1).Value / 20f)
            {
                character.ForceExitAllActions();
                Singleton<NotificationManager>.Access.NewNotification(10, IconeManager.Icone(ICON.ICONEVENT_NONONO), null,
                () => Singleton<CameraController>.Access.CenterCamera(character.transform.position), "",
                    LocalizationManager.Translate("Description", "NOTIF_REFUSE_ACTION", character));
            }

            // The same scale applies here: a value of 200 gives about a 10% chance of MADNESS,
            // checked only while the character does not already have it.
            if (!character.CharHasBuff(BUFFNAME.MADNESS) && UnityEngine.Random.Range(0.01f, 100f) <= this.GetJauge(JAUGE.MENTAL_HEALTH).BuffPalier(2).Value / 20f)
            {
                character.AddNewBuff(BUFFNAME.MADNESS, character);
            }


            if (character.GetJauge(JAUGE.MENTAL_HEALTH).BuffPalier(3).Value != 0f)
            {
                // Nearby means another living character in the same room, less than 15 units away
                // and not already holding MATE_MORAL. Each one gets the buff with this character's
                // buff value 3 as moralPerMinute.
                List<ControllerChar> closeChars = Singleton<CharacterManager>.Access.GetAllCharAlive().Where(c => c != character && c.RefRoom == character.RefRoom && Vector3.Distance(character.transform.position, c.transform.position) < 15f && !c.CharHasBuff(BUFFNAME.MATE_MORAL)).ToList();
                closeChars.ForEach(c =>
                {
                    c.AddNewBuff(BUFFNAME.MATE_MORAL, c).Do(b => b.BlackBox["moralPerMinute"] = character.GetJauge(JAUGE.MENTAL_HEALTH).BuffPalier(3).Value)
                                    .Do(b => b.BlackBox["characterName"] = c.CharacterFullName);
                });
            }
            

            // Here the draw is multiplied by 20 instead: a value of 100 needs a draw of 5 or less,
            // about a 5% chance. Only a character that is not idle is stopped.
            if (UnityEngine.Random.Range(0f, 100f) * 20 <= character.GetJauge(JAUGE.MENTAL_HEALTH).BuffPalier(1).Value  && !character.AnimController.IsIdle)
            {
                character.ForceExitAllActions();
                Singleton<Dialogues>.Access.PlayCharacter(character, CHAR_KEYS.MORAL_TASK_STOPPED);
            }

            // Either hunger or tiredness under 20 unlocks the eating tutorial.
            if (this.GetJauge(JAUGE.HUNGER).Jauge.Value < 20 || this.GetJauge(JAUGE.TIREDNESS).Jauge.Value < 20)
                Singleton<IAController>.Access.Unlock(IAController.TUTO.EAT);

        }
    
    }
    
}
