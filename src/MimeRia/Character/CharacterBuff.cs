/*
 * Tracks the status effects (buffs and maluses) on a character: it builds each one from its name,
 * applies and removes it, saves and reloads it, and derives task speed and injury protection from
 * it. The public AddNewBuff picks a recipe in a switch and builds a Buff by chaining builder
 * calls. Each builder call appends a delegate to OnAdd, OnRemove or OnRefresh. The private
 * overload then rolls protection, stores the Buff in CharBuff, runs OnAdd unless an active
 * painkiller suspends it, raises ListBuffChanged and may post a notification. Each time OnRefresh
 * is invoked with elapsed seconds, it advances the buff's Timer, and once AutoRemoveCondition
 * holds it fires OnAutoRemove and removes the buff by name through its owner. Save writes names
 * and timers as two parallel lists, and Initialization rebuilds the buffs from them in the same
 * order.
 */
using EasyButtons;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Localization.SmartFormat;
using MimeRia.Camera;

namespace MimeRia.Character
{
    /// <summary>
    /// Buff management layered on the character action class. Several calls pass `this as
    /// ControllerChar` as the affected character, which is null unless the runtime object is a
    /// ControllerChar.
    /// </summary>
    [Serializable]
    public class CharacterBuff : CharacterAction
    {
        public string loc_Length;

        /// <summary>
        /// Active buffs in insertion order. Save depends on this order to pair each name with its
        /// timer. The public AddNewBuff refuses a name that is already present, so through that
        /// path each BUFFNAME appears at most once. The name lookups use Find, which returns the
        /// first match.
        /// </summary>
        [Space(20), Header("--- BUFFS ---")] public List<Buff> CharBuff;

        #region Properties
        /// <summary>
        /// Update toutes les actions qui ralise l'espace pour mettre  jour la vitesse SAUF SPRINT
        /// Voir ActionMove pour le sprint
        /// </summary>
        public float CharTaskSpeed => TaskSpeedModificator.Values.Aggregate(1f, (x, y) => x * y) * (1f + GetJauge(JAUGE.HUNGER).BuffPalier(1).Value / 100);
        /// <summary>
        /// Raised with true after a buff is stored and its OnAdd has run. Raised with false after a
        /// buff leaves the list but before its OnRemove runs. It is not raised when protection
        /// blocks an add.
        /// </summary>
        public System.Action<Buff, bool> ListBuffChanged;
        #endregion

        #region Buff methods
        /// <summary>
        /// Renvoie un Buff correspondant au nom spcifi, peut renvoyer null si le personnage n'a pas ce Buff
        /// </summary>
        public Buff GetBuff(BUFFNAME name)
        {
            // Returns null when the name is absent, so callers such as the
            // LIGHTNING_STRIKE_STABILIZED recipe guard the result with ?. before reading it.
            return CharBuff.Find(s => s.Name == name);
        }

        /// <summary>
        /// Serves as the duplicate guard of the public AddNewBuff. Recovery and the painkiller
        /// check also use it to test whether a modifier buff is present.
        /// </summary>
        public bool CharHasBuff(BUFFNAME name)
        {
            return CharBuff.Exists(s => s.Name == name);
        }

        public float GetBuffProtection(BUFFNAME name)
        {
            // Sums, across all active buffs, the percent each one grants against this name, and
            // gives 0 when none do. For example, two buffs granting 30 and 25 against FRACTURE
            // give 55. The private AddNewBuff compares that sum with a roll in 0–100, so the add
            // is then blocked about 55% of the time, and a sum above 100 blocks every roll.
            return CharBuff.FindAll(b => b.BuffProtection.ContainsKey(name)).ToList().Select(b => b.BuffProtection[name]).DefaultIfEmpty(0f).Sum();
        }

        /// <summary>
        /// True when at least one active buff was built with isCritical, which the SUFFOCATING,
        /// BIG_BURN, LIGHTNING_STRIKE and DEATH recipes set.
        /// </summary>
        public bool HasCriticalBUff => CharBuff.Exists(b => b.IsCritical);

        /// <summary>
        /// True when any active buff has a BUFF_&lt;name&gt;_AUTO_HEAL balancing key. The same key
        /// decides whether Recovery speeds that buff up.
        /// </summary>
        public bool HasMedicalSpeedHealBUff => CharBuff.Exists(b => b.MedicalSpeedHeal);

        /// <summary>
        /// The EasyButtons attribute exposes this in the inspector. It runs the normal add path
        /// with this object as the affected character, so the duplicate check and the protection
        /// roll still apply.
        /// </summary>
        [Button]
        public void DebogAddBuff(BUFFNAME name)
        {
            AddNewBuff(name, this as ControllerChar);
        }

        /// <summary>
        /// Translation dispo avec le mme nom cl que celle dans le csv
        /// </summary>
        public string TranslateB(string key)
        {
            // Looks the key up in the "Buff" localization table. The recipes use it for log lines
            // and contextual states.
            return LocalizationManager.Translate("Buff", key);
        }

        /// <summary>
        /// Translation dispo avec le mme nom cl que celle dans le csv
        /// </summary>
        public string TranslateB(BUFFNAME key)
        {
            // Uses the enum member's name as the key in the "Buff" table.
            return LocalizationManager.Translate("Buff", key.ToString());
        }

        /// <summary>
        /// Pairs a buff name with a percent chance per minute. The static methods build the list of
        /// possible maluses for an action or transformation from balancing keys and the character's
        /// skill level.
        /// </summary>
        [Serializable]
        public class BuffProba
        {
            public BUFFNAME Buff;
            /// <summary>
            /// Percent chance per minute. Entries built by the static methods are always above 0,
            /// because non-positive results are dropped.
            /// </summary>
            public float ProbaPercentPerMinute;

            /// <summary>
            /// Generate (or not) Buffs with probability based on a competence
            /// </summary>
            /// <param name="character">Character instance</param>
            /// <param name="skill">Character skill to compute</param>
            /// <param name="engineKind">input "BASE" if it is the base engine, else "CUSTOM"</param>
            /// <param name="actionKind">input "IDLE" or "REPAIR" or "INTERACT"</param>
            /// <returns></returns>
            public static List<BuffProba> Compute(ControllerChar character, SKILL skill, string engineKind, string actionKind)
            {
                // Holds zero, one or two entries, one for each of the two optional malus slots.
                List<BuffProba> proba = new List<BuffProba>();
                //La gestion des 2 buffs possibles est pas super opti mais tant pis osef
                for (int i = 1; i < 3; i++)
                {
                    // Slots 1 and 2 are each optional. A missing PROBA key skips the slot, and
                    // then its MALUS key is never read.
                    if (EquilibrageManager.KeyExist($"ACTION_{engineKind}_{actionKind}_PROBA_MALUS_{i}"))
                    {
                        // The value holds two numbers joined by '~': the percent per skill point
                        // below the cap, then the cap itself. Convert.ChangeType parses them with
                        // the current culture, so the decimal separator follows that culture.
                        var sp = EquilibrageManager.Value<string>($"ACTION_{engineKind}_{actionKind}_PROBA_MALUS_{i}").Split("~");
                        float probaPerCompet = (float)Convert.ChangeType(sp[0], typeof(float));
                        float probaMaxEquilibrage = (float)Convert.ChangeType(sp[1], typeof(float));
                        BUFFNAME buff = EquilibrageManager.Value<BUFFNAME>($"ACTION_{engineKind}_{actionKind}_MALUS_{i}");
                        int charCompet = character.GetCharacterSkill(skill);
                        // Chance grows with the distance between the cap and the skill level. For
                        // example, "2~10" with skill 4 gives 2 × (10 − 4) = 12 percent per minute.
                        // A skill of 10 or more gives 0 or less, and the entry is skipped.
                        float percent = probaPerCompet * (probaMaxEquilibrage - charCompet);
                        if (percent > 0f) proba.Add(new BuffProba(buff, percent));
                    }
                }
                
                // An empty list means that neither slot is configured or that the skill is high
                // enough to cancel both.
                return proba;
            }

            /// <summary>
            /// Generate (or not) Buffs with probability based on a competence
            /// </summary>
            /// <param name="character">Character instance</param>
            /// <param name="skill">Character skill to compute</param>
            /// <param name="engineKind">input "BASE" if it is the base engine, else "CUSTOM"</param>
            /// <param name="transfoNumber">number of the transformation</param>
            /// <returns></returns>
            public static List<BuffProba> ComputeForTransformations(ControllerChar character, SKILL skill, string engineKind, string transfoNumber)
            {
                // Same calculation as Compute, but the keys are built from the transformation
                // number instead of the action kind, as
                // TRANSFO_<engine>_<number>_PROBA_MALUS_<slot>.
                List<BuffProba> proba = new List<BuffProba>();
                //La gestion des 2 buffs possibles est pas super opti mais tant pis osef
                for (int i = 1; i < 3; i++)
                {
                    if (EquilibrageManager.KeyExist($"TRANSFO_{engineKind}_{transfoNumber}_PROBA_MALUS_{i}"))
                    {
                        var sp = EquilibrageManager.Value<string>($"TRANSFO_{engineKind}_{transfoNumber}_PROBA_MALUS_{i}").Split("~");
                        float probaPerCompet = (float)Convert.ChangeType(sp[0], typeof(float));
                        float probaMaxEquilibrage = (float)Convert.ChangeType(sp[1], typeof(float));
                        BUFFNAME buff = EquilibrageManager.Value<BUFFNAME>($"TRANSFO_{engineKind}_{transfoNumber}_MALUS_{i}");
                        int charCompet = character.GetCharacterSkill(skill);
                        // For example, "1.5~8" with skill 2 gives 1.5 × 6 = 9 percent per minute,
                        // and skill 8 gives 0, which is dropped.
                        float percent = probaPerCompet * (probaMaxEquilibrage - charCompet);
                        if (percent > 0f) proba.Add(new BuffProba(buff, percent));
                    }
                }
                return proba;
            }

            /// <summary>
            /// Stores the pair as given, with no range check. Only the static builders filter out
            /// non-positive percents.
            /// </summary>
            public BuffProba(BUFFNAME buff, float probaPercentPerMinute)
            {
                Buff = buff;
                ProbaPercentPerMinute = probaPercentPerMinute;
            }
        }

        /// <summary>
        /// The threshold below which CheckBuffToAdd lets EXHAUSTED (tiredness) and SUFFOCATING
        /// (oxygen) start. The auto-removal side uses separate keys.
        /// </summary>
        private EquilibrageValueFloat JaugeTolerenceBeforeFatalMalus = new EquilibrageValueFloat("JAUGE_TOLERENCE_FATAL_MALUS_PERCENT");


        /// <summary>
        /// La classe Buff permet de dfinir une modification affectant un personnage
        /// Cela peut impacter une jauge, un personnage lui mme, lui apporter un bonus..
        /// </summary>
        [Serializable]
        public class Buff
        {
            /// <summary>
            /// Identity of the buff. Removal, protection lookups, balancing keys
            /// (BUFF_&lt;Name&gt;_...) and the keys of the capage, decrease and task-speed
            /// dictionaries all use it.
            /// </summary>
            public BUFFNAME Name;
            /// <summary>
            /// Owner of the buff. The refresh wrapper removes the buff through it, and the builder
            /// helpers apply their skill, gauge and speed changes to it.
            /// </summary>
            public ControllerChar RefChar;
            /// <summary>
            /// Picks the color of every AddLog line: green for a bonus, red for a malus.
            /// </summary>
            public bool Bonus;
            /// <summary>
            /// Read by HasCriticalBUff on the owning character.
            /// </summary>
            public bool IsCritical;
            /// <summary>
            /// Per-buff scratch store for recipe closures, such as zone gauges, tier indexes, head
            /// icons and saved timers. Values are boxed, so each reader must cast back to exactly
            /// the stored type: float for "jauge" and "time", int for "indexBuff". A key has to be
            /// written before its first read.
            /// </summary>
            public Dictionary<string, object> BlackBox = new Dictionary<string, object>();
            /// <summary>
            /// Display lines built by AddLog, already wrapped in color tags.
            /// </summary>
            public List<string> Logs = new List<string>();
            /// <summary>
            /// Multicast delegate. Builder calls append with +=, so effects run in the order they
            /// were chained. The private AddNewBuff runs it once on add, and the painkiller recipe
            /// can run it again when a painkiller ends.
            /// </summary>
            public Action OnAdd;
            /// <summary>
            /// Undoes what OnAdd applied. RemoveBuffByName runs it after the buff has left
            /// CharBuff, and the painkiller recipe also runs it while keeping the buff.
            /// </summary>
            public Action OnRemove;
            /// <summary>
            /// Runs only when AutoRemoveCondition triggers removal, just before RemoveBuffByName.
            /// An explicit removal by name never runs it. The stabilized recipes use it to bring
            /// the original injury back.
            /// </summary>
            public Action OnAutoRemove;
            public Action AddBuffEffect;
            public Action RemoveBuffEffect;
            /// <summary>
            /// Action excut  chaque frame, params (Buff, float) - buff/timeElapsed
            /// </summary>
            public Action<Buff, float> OnRefresh;
            /// <summary>
            /// Percent chance, per buff name, that this buff blocks that other buff from being
            /// added. GetBuffProtection adds up these values over all active buffs.
            /// </summary>
            public Dictionary<BUFFNAME, float> BuffProtection = new Dictionary<BUFFNAME, float>();
            /// <summary>
            /// Checked after each refresh. The constructor defaults it to never true, and TimedBuff
            /// or the zone recipes replace it later.
            /// </summary>
            public Func<bool> AutoRemoveCondition;

            /// <summary>
            /// La jauge affiche une quantit de 0 a 1 en pourcentage, comme les jauges physiologiques
            /// Depuis InterfaceSpaciale, on rcupre les elements  afficher en chargeant ( et non dupliquant ) le prefab Buffs
            /// </summary>
            public Func<float> JaugeAmount;
            /// <summary>
            /// Optional status text. Only the OXYGEN_TANK recipe sets it, switching on whether the
            /// character is idle.
            /// </summary>
            public Func<string> ContextualState;
            /// <summary>
            /// Hidden buffs such as OXYGEN_IDLE still run their effects and refresh.
            /// </summary>
            public bool Visible;

            /// <summary>
            /// Ce chrono correspond a la longueur de temps du buff, par exemple le buff OXYGENE affiche la longueur de vie d'une unit d'oxygene
            /// </summary>
            public float Timer;
            /// <summary>
            /// Seconds left for display. It is null unless TimedBuff, FixedTimer or a recipe
            /// assigns it.
            /// </summary>
            public Func<float> RemainingLength;

            /// <summary>
            /// Interactable required to heal this buff, NONE if there is no prerequisite
            /// </summary>
            public INTERACTABLE HealPrerequist =>
                EquilibrageManager.KeyExist($"BUFF_{Name.ToString()}_PREREQUISITE")
                    ? EquilibrageManager.Value<INTERACTABLE>($"BUFF_{Name.ToString()}_PREREQUISITE")
                    : INTERACTABLE.NONE;

            /// <summary>
            /// Every buffs have a recover effect but some buffs can be healed by medkit
            /// </summary>
            public bool MedicalSpeedHeal =>
                EquilibrageManager.KeyExist($"BUFF_{Name.ToString()}_AUTO_HEAL");

            /// <summary>
            /// Timer speed multiplier. It returns the BUFF_RECOVERY_POWER balancing value when this
            /// buff has an AUTO_HEAL key and the owner carries RECOVERY, and 1 otherwise. For
            /// example, with power 2 a 60 s TimedBuff runs out after 30 s of real time.
            /// </summary>
            private float Recovery()
            {
                return (MedicalSpeedHeal 
                    && RefChar.CharHasBuff(BUFFNAME.RECOVERY)) 
                    ? EquilibrageManager.Value<float>(BalancingKey.BUFF_RECOVERY_POWER) 
                    : 1f;
            }

            /// <summary>
            /// Length en secondes de la jauge, permet l'affichage en minutes & secondes, presque obligatoire pour les buffs qui n'ont pas de jauge
            /// </summary>
            public float Length;
            /// <summary>
            /// Resolved on each call from the name, so the icon always follows the current Name.
            /// </summary>
            public Func<Sprite> Icon;

            /// <summary>
            /// Only the required flags are set here. Callbacks are optional, and the constructor's
            /// own refresh handler is always installed first.
            /// </summary>
            public Buff(BUFFNAME name, ControllerChar refChar, bool bonus, bool isCritical = false, bool visible = true, Action onAdd = null, Action onRemove = null, Action<Buff, float> onRefresh = null, Func<bool> autoRemoveCondition = null, Func<float> jaugeAmount = null)
            {
                Name = name;
                RefChar = refChar;
                Bonus = bonus;
                IsCritical = isCritical;
                Visible = visible;
                Timer = 0f;
                OnAdd += onAdd;
                OnRemove += onRemove;
                // This handler runs first in OnRefresh, so callbacks added later by
                // RefreshCallBack see the Timer already advanced. Those later handlers still run
                // on the tick where this one removed the buff.
                OnRefresh += (b, delta) =>
                {
                    // Scaled by Recovery, so RECOVERY makes an auto-healable buff expire sooner.
                    // For example, a delta of 0.5 s with power 2 adds 1 s to the Timer.
                    Timer += delta * Recovery(); 
                    onRefresh?.Invoke(this, delta);
                    // Reads the field at call time, so a condition assigned after construction
                    // still applies, for example by TimedBuff or by the zone recipes.
                    if (AutoRemoveCondition())
                    {
                        OnAutoRemove?.Invoke();
                        // Removes the buff by name through the owner, so it removes the first
                        // CharBuff entry with that name.
                        RefChar.RemoveBuffByName(Name); 
                    }
                               
                };
                // Assigned after the refresh closure is built, which works because the closure
                // looks up the field lazily. With no condition given, the buff stays until
                // something removes it by name.
                AutoRemoveCondition = autoRemoveCondition ?? (() => false);
                // Used when no gauge function is given. Timed and zone recipes replace it with a
                // 0–1 fraction.
                JaugeAmount = jaugeAmount ?? (() => -1f);
                Icon = () => IconeManager.IconeBuff(Name);
            }

            /// <summary>
            /// Method to play with instance and modify functions field
            /// </summary>
            public Buff Do(Action<Buff> action)
            {
                // Runs the configuration immediately, at build time, not when the buff is added.
                // Side effects placed here, such as removing BIG_BURN in the stabilized recipe,
                // happen even if the protection roll later blocks the add.
                action(this);
                return this;
            }

            /// <summary>
            /// Method to directly add an action when the method OnRefresh is called
            /// </summary>
            public Buff RefreshCallBack(Action<Buff, float> onRefresh)
            {
                // Appended after the constructor's handler, so it sees the updated Timer and
                // receives the same (buff, delta) arguments.
                OnRefresh += onRefresh;
                return this;
            }

            /// <summary>
            /// Set a buff with length timer that report to no Oxygen buff (oxyTank one for example)
            /// </summary>
            public Buff TimedBuff(float lengthSeconds)
            {
                // Gauge goes from 1 down to 0. For example, with length 120 and Timer 30 the gauge
                // is 0.75, and the buff is removed once the Timer reaches 120. This replaces any
                // AutoRemoveCondition passed to the constructor.
                JaugeAmount = () => 1f - Timer / lengthSeconds;
                AutoRemoveCondition = () => Timer >= lengthSeconds;
                Length = lengthSeconds;
                // Divided by Recovery, so the displayed time matches the faster clock. For
                // example, (120 − 30) / 2 = 45 s when RECOVERY applies with power 2.
                RemainingLength = () => (lengthSeconds - Timer) / Recovery();
                return this;
            }

            /// <summary>
            /// Set a buff with skill modificator on add and on remove
            /// </summary>
            public Buff SkillModificator(SKILL skill, int number)
            {
                // The same amount is added on add and subtracted on remove, so paired calls leave
                // the skill unchanged. Calling this repeatedly stacks more handlers, as the shock
                // recipes do once for each skill.
                OnAdd += () => 
                    {
                        RefChar.ModifySkills(skill, number);
                    };
                OnRemove += () => 
                    { 
                        RefChar.ModifySkills(skill, -number); 
                    };
                return this;
            }

            /// <summary>
            /// Set a buff with a Jauge capage range on add and on remove
            /// </summary>
            public Buff Capage(JAUGE jauge, float value)
            {
                // The cap is registered under the buff's name, so removal drops only this buff's
                // cap and leaves caps from other buffs in place.
                OnAdd += () => { RefChar.GetJauge(jauge).AddCapage(Name.ToString(), value); };
                OnRemove += () => { RefChar.GetJauge(jauge).RemoveCapage(Name.ToString()); };
                return this;
            }

            /// <summary>
            /// Set a buff with a decrease rate in a Jauge
            /// </summary>
            public Buff DecreaseFactorJauge(JAUGE jauge, float value)
            {
                // Keyed by buff name, so adding again overwrites instead of stacking, and removal
                // drops only this entry.
                OnAdd += () => { RefChar.GetJauge(jauge).AutoDecreaseBonus[Name.ToString()] = value; };
                OnRemove += () => { RefChar.GetJauge(jauge).AutoDecreaseBonus.Remove(Name.ToString()); };
                return this;
            }

            /// <summary>
            /// Set a buff that modifier a Jauge value
            /// </summary>
            public Buff JaugeProtection(JAUGE jauge)
            {
                return this;
            }

            /// <summary>
            /// A buff with a complete end, meaning there is always a timer to display length but wont report to noOxyTank
            /// </summary>
            public Buff FixedTimer(float length)
            {
                // Unlike TimedBuff, this sets no removal condition and ignores Recovery. When the
                // time runs out the buff stays until its own condition or a callback acts. For
                // example, with length 30 and Timer 10 it shows 20 s left and a gauge of about
                // 0.67.
                Length = length;
                RemainingLength = () => length - Timer;
                JaugeAmount = () => 1f - Timer / length;
                return this;
            }

            /// <summary>
            /// Set a buff with a ChangeTaskSpeed rate in a Jauge
            /// </summary>
            public Buff ChangeTaskSpeed(float value)
            {
                // The value becomes one factor of CharTaskSpeed while the buff is active, keyed by
                // buff name.
                OnAdd += () => { RefChar.TaskSpeedModificator[Name.ToString()] = value; };
                OnRemove += () => { RefChar.TaskSpeedModificator.Remove(Name.ToString()); };
                return this;
            }

            public Buff AddLog(float value, string message, bool addPercent = false, bool moins = false, bool plus = false)
            {
                // Rounds to an integer, and moins takes precedence over plus for the sign. For
                // example, a malus with value 30, addPercent and moins gives a red "-30%" followed
                // by the message.
                int r = Mathf.RoundToInt(value);
                string s = $"<color=#{(Bonus ? "00FF00" : "E92D08")}>{(moins ? "-" : plus ? "+" : "")}{r}{(addPercent ? "%" : "")}</color> {message}";
                Logs.Add(s);
                return this;
            }

            public Buff AddBuffProtection(BUFFNAME buff, float percent)
            {
                // Assigning again for the same target overwrites the percent instead of adding to
                // it.
                BuffProtection[buff] = percent;
                return this;
            }
        }

        /// <summary>
        /// Liste les buffs actuellement actifs
        /// </summary>
        public override void Save(DataManager dataManager)
        {
            // Names and timers go into two lists taken from CharBuff in the same order.
            // Initialization pairs them back by index, so the two must stay aligned.
            base.Save(dataManager);
            dataManager.GenericDictionnary[PersistanceID + "_CharBuffs"] = CharBuff.Select(s => s.Name).ToList().ListEnumToListString();
            dataManager.GenericDictionnary[PersistanceID + "_CharBuffs_Progress"] = CharBuff.Select(s => s.Timer).ToList();
        }
        public override void Initialization(bool newGame, DataManager dataManager)
        {
            base.Initialization(newGame, dataManager);
            // A new game starts with no buffs. Only a loaded game reads the saved lists.
            if (!newGame)
            {
                List<BUFFNAME> buffs = ((List<string>)dataManager.GenericDictionnary[PersistanceID + "_CharBuffs"]).ListStringToListEnum<BUFFNAME>();
                List<float> timers = ((List<float>)dataManager.GenericDictionnary[PersistanceID + "_CharBuffs_Progress"]);
                // Filters timers by index before buffs is changed, so each index still points at
                // the matching name. For example, buffs [A, MATE_MORAL, B] with timers [5, 9, 7]
                // become [A, B] with [5, 7]. Swapping these two lines would misalign the pairs.
                timers = timers.Where((t, idx) => buffs[idx] != BUFFNAME.MATE_MORAL).ToList();
                buffs.RemoveAll(buff => buff == BUFFNAME.MATE_MORAL);
                for (int i = 0; i < buffs.Count; i++)
                {
                    // Loading suppresses the notification. The protection roll still runs, and
                    // OnAdd runs with Timer at 0, before the saved value is restored.
                    Buff loadedBuff = AddNewBuff(buffs[i], this as ControllerChar, loading: true);
                    // The private overload returns the buff even when protection blocked it, and
                    // the public one returns null for duplicates or unknown names. Checking
                    // Contains ensures that only a buff actually stored gets its saved timer.
                    if (loadedBuff != null && CharBuff.Contains(loadedBuff)) loadedBuff.Timer = Convert.ToSingle(timers[i]);
                }
            }
        }

        /// <summary>
        /// Supprime un buff
        /// </summary>
        [Button]
        public void RemoveBuffByName(BUFFNAME name)
        {
            // Only the first buff with this name is removed. An absent name does nothing and
            // raises no event.
            Buff toRemove = CharBuff.Find(s => s.Name == name);
            if (toRemove == null) return;
            // Taken out of the list before OnRemove runs, so CharHasBuff(name) is already false
            // inside OnRemove and inside ListBuffChanged handlers.
            CharBuff.Remove(toRemove);
            ListBuffChanged?.Invoke(toRemove, false);
            // A suspended buff had its effects undone when the painkiller arrived, so OnRemove is
            // skipped here to avoid undoing them twice.
            if (!SuspendedByPainkiller(toRemove)) toRemove.OnRemove?.Invoke();
        }

        /// <summary>
        /// True when the buff's effects are currently suspended by an active PAINKILLER.
        /// </summary>
        private bool SuspendedByPainkiller(Buff buff)
        {
            // True for any other buff whose name has a BUFF_<name>_PAINKILLER key while a
            // PAINKILLER is in CharBuff. A painkiller never suspends itself.
            return buff.Name != BUFFNAME.PAINKILLER && CharHasBuff(BUFFNAME.PAINKILLER) && EquilibrageManager.KeyExist($"BUFF_{buff.Name.ToString()}_PAINKILLER");
        }

        /// <summary>
        /// Shared end of every recipe: roll, store, apply, notify. It returns the same Buff
        /// instance whether or not it was stored.
        /// </summary>
        private Buff AddNewBuff(Buff buff, bool autoTriggerNotif = true, bool loading = false)
        {
            // Rolls 0–100 against the summed protection. For example, protection 30 blocks when
            // the roll is under 30, and then the buff is returned without being stored, applied or
            // announced.
            if (GetBuffProtection(buff.Name) > UnityEngine.Random.Range(0f, 100f)) return buff;
            CharBuff.Add(buff);
            // A suspended buff is still stored and shown, but its effects wait until the
            // painkiller's OnRemove runs OnAdd.
            if (!SuspendedByPainkiller(buff)) buff.OnAdd?.Invoke();
            ListBuffChanged?.Invoke(buff, true);
            // Posts a notification only when the recipe asks for it and the game is not loading.
            // The notification shows the buff icon and centers the camera on the owner when
            // clicked.
            if (autoTriggerNotif && !loading) Singleton<NotificationManager>.Access.NewNotification(10f, buff.Icon(), null, () => { Singleton<CameraController>.Access.CenterCamera(buff.RefChar.transform.position); }, "", Smart.Format(LocalizationManager.Translate("InteractableDescription", "NOTIF_INJURIE_GENERIC"), this));
            return buff;
        }

        /// <summary>
        /// Returns null when the name is already active or has no recipe. Otherwise it returns the
        /// private overload's result, which may be a Buff that protection kept out of CharBuff.
        /// Closures mix `character` with members of `this` (RefRoom, CharBuff, SetStateByIndex), so
        /// the two are expected to be the same object, and every call in this file passes them that
        /// way.
        /// </summary>
        public Buff AddNewBuff(BUFFNAME name, ControllerChar character, bool loading = false, bool TriggerNotif = false)
        {
            if (CharHasBuff(name)) return null;
            switch (name)
            {
                #region Atmosphere
                case BUFFNAME.OXYGEN_TANK:
                    // Drains the EVA tank while outside, or inside a room whose oxygen is below 5.
                    // The buff is removed when the suit is gone or the room has more than 5 again,
                    // which is the opposite of the start test in CheckBuffToAdd.
                    return AddNewBuff(new Buff(BUFFNAME.OXYGEN_TANK, character, false,
                        //OnRefresh
                        onRefresh: (b, deltaTime) =>
                        {
                            // Uses the oxygen gauge's decrease rate per second times the elapsed
                            // time. AddWithBorn is given 0 and 100 as its bounds.
                            if (!character.InsideStation.Value || character.RefRoom.Oxygen.Value < 5f)
                                character.EvaOxygen.AddWithBorn(-character.GetDecreaseJaugePerSec(JAUGE.OXYGEN) * deltaTime, 0f, 100f);
                        },
                        autoRemoveCondition: () => !character.HasEvaSuite.Value || character.HasEvaSuite.Value && character.InsideStation.Value && RefRoom.Oxygen.Value > 5f,
                        jaugeAmount: () => character.GetJaugeValue(JAUGE.OXYGEN).Value / 100f)
                        .Do(b => b.RemainingLength = () =>
                        { return character.EvaOxygen.Value / GetDecreaseJaugePerSec(JAUGE.OXYGEN); })
                        .Do(b => b.ContextualState = () =>
                        { return character.AnimController.IsIdle ? TranslateB("OXYGEN_TANK_IDLE_STATE") : TranslateB("OXYGEN_TANK_MVT_STATE"); })
                        , false, loading);
                // Hidden bonus that lowers the oxygen decrease factor while the character stands
                // still in a suit. It ends as soon as the character moves, loses the suit, or is
                // inside a room with more than 5 oxygen.
                case BUFFNAME.OXYGEN_IDLE:
                    return AddNewBuff(new Buff(BUFFNAME.OXYGEN_IDLE, character, true, visible: false, 
                         autoRemoveCondition: () => !character.AnimController.IsIdle || !character.HasEvaSuite.Value || character.InsideStation.Value && RefRoom.Oxygen.Value > 5f)
                             .DecreaseFactorJauge(JAUGE.OXYGEN, EquilibrageManager.Value<float>(BalancingKey.BUFF_OXYGEN_IDLE_POWER)), false, loading);
                // Critical and announced. It knocks the suffocating character down on add, and it
                // is removed once oxygen rises above the threshold. FixedTimer only shows the
                // countdown and never removes it.
                case BUFFNAME.SUFFOCATING:
                    return AddNewBuff(new Buff(BUFFNAME.SUFFOCATING, character, false, true,
                        onAdd: () =>
                        {
                            // The suffocating character itself falls, not the selected one.
                            character.SetStateByIndex(character, 4, false).Invoke();
                        }, autoRemoveCondition: () => character.CurrentOxygen() > EquilibrageManager.Value<float>(BalancingKey.BUFF_SUFFOCATING_TRESHOLD)).FixedTimer(EquilibrageManager.Value<float>(BalancingKey.BUFF_SUFFOCATING_LENGTH))
                        .RefreshCallBack((b, delta) =>
                        {
                            // Compares after the Timer has advanced for this tick. Once the
                            // elapsed time strictly exceeds the length, the character dies on
                            // every tick that this stays true.
                            if (b.Timer > EquilibrageManager.Value<float>(BalancingKey.BUFF_SUFFOCATING_LENGTH)) character.KillCharacter();
                        }), true, loading);
                // Pushes the action at index 15 on add, and lets it exit only once EXHAUSTED is
                // gone. Animation layer weights are cleared on add and again on every refresh. The
                // buff is removed when tiredness rises above BUFF_EXHAUSTED_AUTO_REMOVE.
                case BUFFNAME.EXHAUSTED:
                    return AddNewBuff(new Buff(BUFFNAME.EXHAUSTED, character, false, false,
                        onAdd: () =>
                        {
                            // The first possible action is taken and made exitable only while the
                            // buff is absent. AddState receives it with the value 100.
                            character.AddState(character.PossibleActionByIndex(character, 15)[0].Do(a => a.ActionCanExit = () => !character.CharHasBuff(BUFFNAME.EXHAUSTED)).ToList(),100);
                            character.AnimController.RemoveLayersWeights();
                        },
                        autoRemoveCondition: () => character.GetJaugeValue(JAUGE.TIREDNESS).Value > EquilibrageManager.Value<float>("BUFF_EXHAUSTED_AUTO_REMOVE"),
                        jaugeAmount: () => character.GetJaugeValue(JAUGE.TIREDNESS).Value).Do(buff => buff.OnRefresh += (Buff b, float time) => { character.AnimController.RemoveLayersWeights(); })
                        , false, loading);
                #endregion
                #region Moral
                // On add, forces every current action to exit and puts the maddened character into
                // the non-cancellable state at index 6. It ends when the mental health gauge value
                // exceeds 1, while CheckBuffToAdd only starts it below 0.10, which leaves a gap
                // between the two thresholds.
                case BUFFNAME.MADNESS:
                    return AddNewBuff(new Buff(BUFFNAME.MADNESS, character, false, false, 
                        onAdd: () => 
                        { 
                            // The maddened character itself takes the pose (not the selected one), without the refusal roll.
                            character.ForceExitAllActions(); SetStateByIndex(character, 6, false, canBeCancelled: false).Invoke(); 
                        }, 
                        autoRemoveCondition: () => character.GetJauge(JAUGE.MENTAL_HEALTH).Jauge.Value > 1f)
                    .RefreshCallBack((b, delta) => {
                        // Forces an exit only when the current action both targets someone other
                        // than the character and is not index 6. The pose request below is made on
                        // every tick regardless.
                        if (character.CurrentAction.ActionTarget != character && character.CurrentAction.ActionTargetIndex != 6)
                        {
                            character.ForceExitAllActions();
                        }
                        SetStateByIndex(character, 6, false, canBeCancelled: false).Invoke(); })
                    , false, loading);
                // Active while another living character shares the room within 15 units. When none
                // remains, the buff removes itself. Initialization drops it from saved games
                // instead of restoring it.
                case BUFFNAME.MATE_MORAL:
                    return AddNewBuff(new Buff(BUFFNAME.MATE_MORAL, character, true, false, 
                        autoRemoveCondition: () => !Singleton<CharacterManager>.Access.GetAllCharAlive().Exists(c => c != character && c.RefRoom == character.RefRoom && Vector3.Distance(character.transform.position, c.transform.position) < 15 && c != character))
                    .RefreshCallBack((b, delta) => {
                        // Converts the per-minute rate in BlackBox to the elapsed time. For
                        // example, 6 per minute over a 0.5 s tick adds 0.05. The recipe never
                        // stores "moralPerMinute", so whoever receives the returned Buff must
                        // store it as a boxed float before the first refresh.
                        character.AddJaugeValue(JAUGE.MENTAL_HEALTH, delta * (float)b.BlackBox["moralPerMinute"] / 60f, false);

                    }), false, loading);
                // Marker buff with no timer, effect or removal condition. It stays until removed
                // by name.
                case BUFFNAME.QUALITY_OF_LIFE:
                    return AddNewBuff(new Buff(BUFFNAME.QUALITY_OF_LIFE, character, true)
                        , false, loading);
                // Timed bonus that adds the same IN_SHAPE power as protection against both
                // FRACTURE and SPRAIN. GetBuffProtection sums it with any other protections.
                case BUFFNAME.IN_SHAPE:
                    return AddNewBuff(new Buff(BUFFNAME.IN_SHAPE, character, true)
                        .TimedBuff(EquilibrageManager.Value<float>(BalancingKey.BUFF_IN_SHAPE_LENGTH))
                        .AddBuffProtection(BUFFNAME.FRACTURE, EquilibrageManager.Value<float>(BalancingKey.BUFF_IN_SHAPE_POWER))
                        .AddBuffProtection(BUFFNAME.SPRAIN, EquilibrageManager.Value<float>(BalancingKey.BUFF_IN_SHAPE_POWER))
                        , false, loading);
                #endregion
                #region Injury
                // Timed. On add it calls OnRemove on every other active buff that has a PAINKILLER
                // key, undoing their effects without removing them. On remove it calls OnAdd on
                // the same set to restore them. SuspendedByPainkiller keeps adds and removals of
                // those buffs in step while it lasts.
                case BUFFNAME.PAINKILLER:
                    return AddNewBuff(new Buff(BUFFNAME.PAINKILLER, character, true)
                        .TimedBuff(EquilibrageManager.Value<float>(BalancingKey.BUFF_PAINKILLER_LENGTH))
                        .Do(b => b.OnAdd += delegate ()
                        {
                            CharBuff.Where(b => b.Name != BUFFNAME.PAINKILLER && EquilibrageManager.KeyExist($"BUFF_{b.Name.ToString()}_PAINKILLER")).ToList().ForEach(b =>
                            {
                                b.OnRemove();
                            });
                        })
                        .Do(b => b.OnRemove += delegate ()
                        {
                            CharBuff.Where(b => b.Name != BUFFNAME.PAINKILLER && EquilibrageManager.KeyExist($"BUFF_{b.Name.ToString()}_PAINKILLER")).ToList().ForEach(b =>
                            {
                                b.OnAdd();
                            });
                        }), false);
                // Timed bonus that changes the tiredness decrease factor and adds a task speed
                // factor. Both entries are keyed DOPING and disappear when it ends.
                case BUFFNAME.DOPING:
                    return AddNewBuff(new Buff(BUFFNAME.DOPING, character, true)
                        .TimedBuff(EquilibrageManager.Value<float>(BalancingKey.BUFF_DOPING_LENGTH))
                        .DecreaseFactorJauge(JAUGE.TIREDNESS, EquilibrageManager.Value<float>(BalancingKey.BUFF_DOPING_MALUS1))
                        .ChangeTaskSpeed(EquilibrageManager.Value<float>(BalancingKey.BUFF_DOPING_POWER))
            , false);
                // Timed and announced. It caps tiredness at MALUS1. The log shows the lost share,
                // so a MALUS1 of 70 is displayed as "-30%".
                case BUFFNAME.SMALL_BURN:
                    return AddNewBuff(new Buff(BUFFNAME.SMALL_BURN, character, false)
                        .TimedBuff(EquilibrageManager.Value<float>(BalancingKey.BUFF_SMALL_BURN_LENGTH))
                        .Capage(JAUGE.TIREDNESS, EquilibrageManager.Value<float>(BalancingKey.BUFF_SMALL_BURN_MALUS1))
                        .AddLog(100f - EquilibrageManager.Value<float>(BalancingKey.BUFF_SMALL_BURN_MALUS1), TranslateB("LOG_CAPAGE_TIREDNESS"), true, true)
                        , true, loading);
                // Marker with no own effect. Its presence makes Recovery speed up every buff that
                // has an AUTO_HEAL key.
                case BUFFNAME.RECOVERY:
                    return AddNewBuff(new Buff(BUFFNAME.RECOVERY, character, true)
                        , false);
                // Critical, with no timer and no removal condition. On every refresh it rolls
                // Random(0–100) × delta / 60 against MALUS2 and kills the character on a higher
                // roll. For example, with a delta of 0.02 s the scaled roll never exceeds about
                // 0.033. It notifies only when TriggerNotif is set.
                case BUFFNAME.BIG_BURN:
                    return AddNewBuff(new Buff(BUFFNAME.BIG_BURN, character, false, true,
                        onRefresh: (b, deltaTime) =>
                        {
                            if (UnityEngine.Random.Range(0f, 100f) * deltaTime / 60f > EquilibrageManager.Value<float>(BalancingKey.BUFF_BIG_BURN_MALUS2))
                            {
                                Singleton<NotificationManager>.Access.NewNotification(30f, IconeManager.IconeBuff(BUFFNAME.BIG_BURN), null, null, "", Smart.Format(TranslateB("NOTIFICATION_DIE_BIG_BURN"), character), 1);
                                character.KillCharacter();
                            }
                        })
                        .Capage(JAUGE.TIREDNESS, EquilibrageManager.Value<float>(BalancingKey.BUFF_BIG_BURN_MALUS1))
                        .AddLog(100f - EquilibrageManager.Value<float>(BalancingKey.BUFF_BIG_BURN_MALUS1), TranslateB("LOG_CAPAGE_TIREDNESS"), true, true)
                        , TriggerNotif, loading);
                // Replaces BIG_BURN by removing it while this is being built, before the
                // protection roll. When ITEM_MEDIKIT_POWER seconds run out, OnAutoRemove re-adds
                // BIG_BURN, which is absent by then, and posts a return notification. Meanwhile it
                // applies its own tiredness cap.
                case BUFFNAME.BIG_BURN_STABILIZED:
                    return AddNewBuff(new Buff(BUFFNAME.BIG_BURN_STABILIZED, character, false)
                        .Do(b => { RemoveBuffByName(BUFFNAME.BIG_BURN); })
                        .Do(b => b.OnAutoRemove += () => { character.AddNewBuff(BUFFNAME.BIG_BURN, character); Singleton<NotificationManager>.Access.NewNotification(10f, IconeManager.IconeBuff(BUFFNAME.BIG_BURN), null, () => { Singleton<CameraController>.Access.CenterCamera(character.transform.position); }, "", Smart.Format(LocalizationManager.Translate("InteractableDescription", "NOTIF_INJURIE_RETURN_GENERIC"), this)); })
                        .TimedBuff(EquilibrageManager.Value<float>(BalancingKey.ITEM_MEDIKIT_POWER))
                        .Capage(JAUGE.TIREDNESS, EquilibrageManager.Value<float>(BalancingKey.BUFF_BIG_BURN_STABILIZED_MALUS1)) //Capage at the time of the medikit, not after the medikit
                        .AddLog(100f - EquilibrageManager.Value<float>(BalancingKey.BUFF_BIG_BURN_STABILIZED_MALUS1), $"{LocalizationManager.Translate("Buff", "LOG_CAPAGE_TIREDNESS")}", true, true)
                        , false, loading);
                // Timed and announced. It adds MALUS1 to ATHLETICISM for its duration, sets a
                // tiredness decrease factor from MALUS2, and logs both effects.
                case BUFFNAME.SPRAIN:
                    return AddNewBuff(new Buff(BUFFNAME.SPRAIN, character, false)
                        .TimedBuff(EquilibrageManager.Value<float>(BalancingKey.BUFF_SPRAIN_LENGTH))
                        .SkillModificator(SKILL.ATHLETICISM, EquilibrageManager.Value<int>(BalancingKey.BUFF_SPRAIN_MALUS1))
                        .DecreaseFactorJauge(JAUGE.TIREDNESS, EquilibrageManager.Value<float>(BalancingKey.BUFF_SPRAIN_MALUS2))
                        .AddLog(EquilibrageManager.Value<float>(BalancingKey.BUFF_SPRAIN_MALUS1), TranslateB("LOG_REDUCTION_ATHELTISM"))
                        .AddLog(-(1 - EquilibrageManager.Value<float>(BalancingKey.BUFF_SPRAIN_MALUS2)) * 100f, TranslateB("LOG_SPEED_TIREDNESS_DECREASE"), true, plus: true)
                        , true, loading);
                // No timer or condition, so it lasts until removed by name. The character's speed
                // is refreshed on both add and remove so that the athleticism change shows in
                // movement.
                case BUFFNAME.FRACTURE:
                    return AddNewBuff(new Buff(BUFFNAME.FRACTURE, character, false)
                        .SkillModificator(SKILL.ATHLETICISM, EquilibrageManager.Value<int>(BalancingKey.BUFF_FRACTURE_MALUS1))
                        .Do(b => b.OnAdd += () => { character.AnimController.RefreshCharSpeed(); })
                        .Do(b => b.OnRemove += () => { character.AnimController.RefreshCharSpeed(); })
                        .AddLog(EquilibrageManager.Value<float>(BalancingKey.BUFF_FRACTURE_MALUS1), TranslateB("LOG_REDUCTION_ATHELTISM"))
                    , true, loading);
                #endregion
                #region Shock
                // Timed and announced. The loop calls SkillModificator once per SKILL value, so
                // each skill gets its own pair of add and remove handlers with the same malus.
                case BUFFNAME.ELECTRIC_SHOCK:
                    Buff electric_shock = new Buff(BUFFNAME.ELECTRIC_SHOCK, character, false)
                        .TimedBuff(EquilibrageManager.Value<float>(BalancingKey.BUFF_ELECTRIC_SHOCK_LENGTH))
                        .AddLog(EquilibrageManager.Value<float>(BalancingKey.BUFF_ELECTRIC_SHOCK_MALUS1), LocalizationManager.Translate("Buff", "LOG_REDUCTION_ALL_COMPETENCE"));
                    foreach (SKILL skill in (SKILL[])Enum.GetValues(typeof(SKILL)))
                    {
                        electric_shock.SkillModificator(skill, EquilibrageManager.Value<int>("BUFF_ELECTRIC_SHOCK_MALUS1"));
                    }
                    return AddNewBuff(electric_shock, true, loading);
                // Critical and timed. It has the same per-tick death roll as BIG_BURN, using
                // MALUS2, and a malus on every skill. It notifies because autoTriggerNotif
                // defaults to true.
                case BUFFNAME.LIGHTNING_STRIKE:
                    Buff lightning_strike = new Buff(BUFFNAME.LIGHTNING_STRIKE, character, false, true,
                        onRefresh: (b, deltaTime) =>
                        {
                            if (UnityEngine.Random.Range(0f, 100f) * deltaTime / 60f > EquilibrageManager.Value<float>(BalancingKey.BUFF_LIGHTNING_STRIKE_MALUS2))
                            {
                                Singleton<NotificationManager>.Access.NewNotification(30f, IconeManager.IconeBuff(BUFFNAME.LIGHTNING_STRIKE), null, null, "", Smart.Format(TranslateB("NOTIFICATION_DIE_LIGHTNING_STRIKE"), character), 1);
                                character.KillCharacter();
                            }
                        })
                        .TimedBuff(EquilibrageManager.Value<float>(BalancingKey.BUFF_LIGHTNING_STRIKE_LENGTH))
                        .AddLog(EquilibrageManager.Value<float>(BalancingKey.BUFF_LIGHTNING_STRIKE_MALUS1), LocalizationManager.Translate("Buff", "LOG_REDUCTION_ALL_COMPETENCE"));
                    foreach (SKILL skill in (SKILL[])Enum.GetValues(typeof(SKILL)))
                    {
                        lightning_strike.SkillModificator(skill, EquilibrageManager.Value<int>("BUFF_LIGHTNING_STRIKE_MALUS1"));
                    }
                    return AddNewBuff(lightning_strike, loading: loading);
                // Saves how long LIGHTNING_STRIKE has run, or 0 if it is absent, then removes it
                // at build time. When ITEM_MEDIKIT_POWER seconds pass, the strike returns with
                // only the time left. For example, a length of 600, 100 s elapsed and medikit
                // power 200 give 300 s.
                case BUFFNAME.LIGHTNING_STRIKE_STABILIZED:
                    return AddNewBuff(new Buff(BUFFNAME.LIGHTNING_STRIKE_STABILIZED, character, false)
                        .Do(b => { })
                        .Do(b =>
                        {
                            // Read before RemoveBuffByName, which would otherwise make GetBuff
                            // return null and lose the elapsed time.
                            b.BlackBox.Add("time", GetBuff(BUFFNAME.LIGHTNING_STRIKE)?.Timer ?? 0f);
                            RemoveBuffByName(BUFFNAME.LIGHTNING_STRIKE);
                            b.OnAutoRemove += () =>
                            {
                                // The strike is re-added through the normal path and then
                                // re-timed. TimedBuff replaces its length, gauge, remaining time
                                // and removal condition on the instance already stored.
                                character.AddNewBuff(BUFFNAME.LIGHTNING_STRIKE, character)
                                    .TimedBuff(EquilibrageManager.Value<float>(BalancingKey.BUFF_LIGHTNING_STRIKE_LENGTH) - (float)b.BlackBox["time"] - EquilibrageManager.Value<float>(BalancingKey.ITEM_MEDIKIT_POWER));
                                Singleton<NotificationManager>.Access.NewNotification(10f, IconeManager.IconeBuff(BUFFNAME.LIGHTNING_STRIKE), null, () => { Singleton<CameraController>.Access.CenterCamera(character.transform.position); }, "", Smart.Format(LocalizationManager.Translate("InteractableDescription", "NOTIF_INJURIE_RETURN_GENERIC"), this));
                            };
                        })
                        .TimedBuff(EquilibrageManager.Value<float>(BalancingKey.ITEM_MEDIKIT_POWER))
                        , false, loading);
                // Kills the character in OnAdd, so death happens as soon as the buff is stored.
                // Protection can still block it first.
                case BUFFNAME.DEATH:
                    return AddNewBuff(new Buff(BUFFNAME.DEATH, character, false, true)
                        .Do(b => b.OnAdd += delegate () { character.KillCharacter(); })
                        , autoTriggerNotif: true
                        );
                #endregion
                #region Atmospheric Areas
                // Danger zone in stages. On add the gauge starts at 0.01 at stage 1. While the
                // flag is true, the gauge fills at 1 / ZONE_SULFUR_<stage>_LENGTH per second. At 1
                // it grants that stage's buff, resets, and moves to the next stage. Outside, the
                // gauge drains at the same rate. The buff ends when the gauge reaches 0 or after
                // stage 2 completes.
                case BUFFNAME.OFF_SULFURE_LAC:
                    return AddNewBuff(new Buff(BUFFNAME.OFF_SULFURE_LAC, character, false)
                        .Do(b =>
                        {
                            b.OnAdd += () =>
                            {
                                b.BlackBox["jauge"] = 0.01f;
                                b.BlackBox["insideSulfure"] = true;
                                b.BlackBox["indexBuff"] = 1;
                                b.BlackBox["headUI"] = b.RefChar.HeadUI.NewDangerIcon(() => (float)b.BlackBox["jauge"], IconeManager.Icone(ICON.ICON_DANGER_SULFUR));
                                (b.BlackBox["headUI"] as UI_IconeWorld).ChangeBackgroundColor(EquilibrageManager.GetColor(COLOR.ROUGE_FLUO));
                            };
                            b.OnRemove += () =>
                            {
                                // Stage 1 shows the sulfur danger icon, and later stages show the
                                // death icon, so removal has to match whichever icon is currently
                                // attached.
                                if ((int)b.BlackBox["indexBuff"] == 1)
                                    b.RefChar.HeadUI.RemoveHeadUIbySymbolName(IconeManager.Icone(ICON.ICON_DANGER_SULFUR).name);
                                else
                                    b.RefChar.HeadUI.RemoveHeadUIbySymbolName(IconeManager.Icone(ICON.ICON_BUFF_DEATH).name);
                            };
                            // Stage 3 means both stage buffs have been granted, so the zone buff
                            // removes itself.
                            b.AutoRemoveCondition = () => (float)b.BlackBox["jauge"] <= 0f || (int)b.BlackBox["indexBuff"] == 3;
                            b.OnRefresh += (Buff buff, float tickTime) =>
                            {
                                if ((bool)b.BlackBox["insideSulfure"])
                                {
                                    // Stops filling after stage 2. The auto-removal check that
                                    // runs after this handler then removes the buff.
                                    if ((int)b.BlackBox["indexBuff"] > 2) return;
                                    // For example, with a stage length of 20 s the gauge goes from
                                    // 0.01 to 1 in about 19.8 s of exposure.
                                    b.BlackBox["jauge"] = (float)b.BlackBox["jauge"] + (tickTime / EquilibrageManager.Value<float>("ZONE_SULFUR_" + b.BlackBox["indexBuff"] + "_LENGTH"));
                                    if ((float)b.BlackBox["jauge"] >= 1f)
                                    {
                                        // Adds the buff configured for the current stage. The
                                        // public overload returns null if the character already
                                        // has it.
                                        b.RefChar.AddNewBuff(EquilibrageManager.Value<BUFFNAME>("ZONE_SULFUR_" + b.BlackBox["indexBuff"] + "_BUFF"), b.RefChar);
                                        switch ((int)b.BlackBox["indexBuff"])
                                        {
                                            // Stage 1 done: swaps the sulfur icon for a death icon
                                            // and restarts the gauge just above 0, so the drain
                                            // condition does not remove the buff right away.
                                            case 1:
                                                b.RefChar.HeadUI.RemoveHeadUIbySymbolName(IconeManager.Icone(ICON.ICON_DANGER_SULFUR).name);
                                                b.BlackBox["jauge"] = 0.01f;
                                                b.BlackBox["headUI"] = b.RefChar.HeadUI.NewDangerIcon(() => (float)b.BlackBox["jauge"], IconeManager.Icone(ICON.ICON_BUFF_DEATH));
                                                (b.BlackBox["headUI"] as UI_IconeWorld).ChangeBackgroundColor(EquilibrageManager.GetColor(COLOR.ROUGE_FLUO));
                                                break;
                                            // Stage 2 done: removes the death icon. The stage
                                            // index then becomes 3, which ends the buff.
                                            case 2:
                                                b.RefChar.HeadUI.RemoveHeadUIbySymbolName(IconeManager.Icone(ICON.ICON_BUFF_DEATH).name);
                                                b.BlackBox["jauge"] = 0.01f;
                                                break;
                                        }
                                        // Incremented after the switch, so the switch sees the
                                        // stage that has just completed.
                                        b.BlackBox["indexBuff"] = (int)b.BlackBox["indexBuff"] + 1;
                                    }
                                }
                                else
                                {
                                    (b.BlackBox["headUI"] as UI_IconeWorld).ChangeBackgroundColor(EquilibrageManager.GetColor(COLOR.BLUE_SAFE));
                                    // Drains at the current stage's rate. Once the gauge reaches
                                    // 0, the buff removes itself on the same tick.
                                    b.BlackBox["jauge"] = (float)b.BlackBox["jauge"] - (tickTime / EquilibrageManager.Value<float>("ZONE_SULFUR_" + b.BlackBox["indexBuff"] + "_LENGTH"));
                                }
                            };
                        }), false, false)
                        ;
                // Same staged mechanism as the sulfur zone, but with lava keys, a lava icon and a
                // plain red background. Its outside branch drains without recoloring the icon.
                case BUFFNAME.OFF_LAVA_LAC:
                    return AddNewBuff(new Buff(BUFFNAME.OFF_LAVA_LAC, character, false)
                        .Do(b =>
                        {
                            b.OnAdd += () =>
                            {
                                b.BlackBox["jauge"] = 0.01f;
                                b.BlackBox["insideLava"] = true;
                                b.BlackBox["indexBuff"] = 1;
                                b.BlackBox["headUI"] = b.RefChar.HeadUI.NewDangerIcon(() => (float)b.BlackBox["jauge"], IconeManager.Icone(ICON.ICON_DANGER_LAVA));
                                (b.BlackBox["headUI"] as UI_IconeWorld).ChangeBackgroundColor(Color.red);
                            };
                            b.OnRemove += () =>
                            {
                                if ((int)b.BlackBox["indexBuff"] == 1)
                                    b.RefChar.HeadUI.RemoveHeadUIbySymbolName(IconeManager.Icone(ICON.ICON_DANGER_LAVA).name);
                                else
                                    b.RefChar.HeadUI.RemoveHeadUIbySymbolName(IconeManager.Icone(ICON.ICON_BUFF_DEATH).name);
                            };
                            b.AutoRemoveCondition = () => (float)b.BlackBox["jauge"] <= 0f || (int)b.BlackBox["indexBuff"] == 3;
                            b.OnRefresh += (Buff buff, float tickTime) =>
                            {
                                if ((bool)b.BlackBox["insideLava"])
                                {
                                    // Stage 3 is reached after both lava stage buffs, so filling
                                    // stops and the buff removes itself.
                                    if ((int)b.BlackBox["indexBuff"] > 2) return;
                                    b.BlackBox["jauge"] = (float)b.BlackBox["jauge"] + (tickTime / EquilibrageManager.Value<float>("ZONE_LAVA_" + b.BlackBox["indexBuff"] + "_LENGTH"));
                                    if ((float)b.BlackBox["jauge"] >= 1f)
                                    {
                                        // Grants the buff configured for the completed lava stage.
                                        // A buff already owned returns null and is not stacked.
                                        b.RefChar.AddNewBuff(EquilibrageManager.Value<BUFFNAME>("ZONE_LAVA_" + b.BlackBox["indexBuff"] + "_BUFF"), b.RefChar);
                                        switch ((int)b.BlackBox["indexBuff"])
                                        {
                                            case 1:
                                                b.RefChar.HeadUI.RemoveHeadUIbySymbolName(IconeManager.Icone(ICON.ICON_DANGER_LAVA).name);
                                                b.BlackBox["jauge"] = 0.01f;
                                                b.BlackBox["headUI"] = b.RefChar.HeadUI.NewDangerIcon(() => (float)b.BlackBox["jauge"], IconeManager.Icone(ICON.ICON_BUFF_DEATH));
                                                (b.BlackBox["headUI"] as UI_IconeWorld).ChangeBackgroundColor(Color.red);
                                                break;
                                            case 2:
                                                b.RefChar.HeadUI.RemoveHeadUIbySymbolName(IconeManager.Icone(ICON.ICON_BUFF_DEATH).name);
                                                b.BlackBox["jauge"] = 0.01f;
                                                break;
                                        }
                                        b.BlackBox["indexBuff"] = (int)b.BlackBox["indexBuff"] + 1;
                                    }
                                }
                                else
                                {
                                    // Drains at the current stage's rate. A gauge at or below 0
                                    // ends the buff on the same tick.
                                    b.BlackBox["jauge"] = (float)b.BlackBox["jauge"] - (tickTime / EquilibrageManager.Value<float>("ZONE_LAVA_" + b.BlackBox["indexBuff"] + "_LENGTH"));
                                }
                            };
                        }), false, false);
                // Heat exposure. The gauge fills while HeatValue is above 0.5 and drains
                // otherwise. Having a COOLING_EVA item or an empty gauge ends the buff. The stage
                // is taken from the heat buffs the character already owns, so exposure continues
                // from the last stage reached.
                case BUFFNAME.INSIDE_HEAT_AREA:
                    return AddNewBuff(new Buff(BUFFNAME.INSIDE_HEAT_AREA, character, false)
                        .Do(b => { 
                            b.OnAdd += () =>
                            {
                                b.BlackBox["jauge"] = 0.01f;
                                b.BlackBox["indexBuff"] = 1;
                                // Stages are skipped by ownership. Having the stage 1 buff starts
                                // at stage 2, and having the stage 2 buff starts at stage 3,
                                // whether or not the stage 1 buff is present.
                                if (character.CharHasBuff(EquilibrageManager.Value<BUFFNAME>($"ZONE_HEAT_1_BUFF")))
                                    b.BlackBox["indexBuff"] = 2;
                                if (character.CharHasBuff(EquilibrageManager.Value<BUFFNAME>($"ZONE_HEAT_2_BUFF")))
                                    b.BlackBox["indexBuff"] = 3;
                                // The head icon shows the buff that this stage will grant, not a
                                // generic danger icon.
                                b.BlackBox["headUI"] = b.RefChar.HeadUI.NewDangerIcon(() => (float)b.BlackBox["jauge"], IconeManager.IconeBuff(EquilibrageManager.Value<BUFFNAME>($"ZONE_HEAT_{b.BlackBox["indexBuff"]}_BUFF")))
                                    .Do((UI_IconeWorld icon) => {
                                    icon.ChangeBackgroundColor(EquilibrageManager.GetColor(COLOR.ROUGE_FLUO));
                                    });
                            }; 
                            // Removes exactly the icon instance stored in BlackBox, since OnAdd
                            // replaces it on each stage change.
                            b.OnRemove += () => { b.RefChar.HeadUI.RemoveHeadUI(b.BlackBox["headUI"] as UI_IconeWorld); }; 
                            b.AutoRemoveCondition = () => (float)b.BlackBox["jauge"] <= 0f || Inventory.HaveItem(ITEM.COOLING_EVA);
                            b.OnRefresh += (Buff buff, float tickTime) =>
                            {
                                if (character.HeatValue > 0.5f)
                                {
                                    (b.BlackBox["headUI"] as UI_IconeWorld).ChangeBackgroundColor(EquilibrageManager.GetColor(COLOR.ROUGE_FLUO));
                                    // For example, with a stage length of 40 s and a 0.5 s tick,
                                    // the gauge rises by 0.0125.
                                    b.BlackBox["jauge"] = (float)b.BlackBox["jauge"] + (tickTime / EquilibrageManager.Value<float>("ZONE_HEAT_" + b.BlackBox["indexBuff"] + "_LENGTH"));
                                    if ((float)b.BlackBox["jauge"] >= 1f)
                                    {
                                        b.RefChar.AddNewBuff(EquilibrageManager.Value<BUFFNAME>("ZONE_HEAT_" + b.BlackBox["indexBuff"] + "_BUFF"), b.RefChar);
                                        b.RefChar.HeadUI.RemoveHeadUI(b.BlackBox["headUI"] as UI_IconeWorld);
                                        // Calling OnAdd again resets the gauge to 0.01, recomputes
                                        // the stage from the buff just granted, and creates a new
                                        // icon for the next stage.
                                        b.OnAdd();
                                    }
                                }
                                else
                                {
                                    (b.BlackBox["headUI"] as UI_IconeWorld).ChangeBackgroundColor(EquilibrageManager.GetColor(COLOR.BLUE_SAFE));
                                    // Always drains at the stage 1 length, whatever the current
                                    // stage is.
                                    b.BlackBox["jauge"] = (float)b.BlackBox["jauge"] - (tickTime / EquilibrageManager.Value<float>("ZONE_HEAT_1_LENGTH"));
                                }
                            };
                        })
                    .Do(b => b.JaugeAmount = () => (float)b.BlackBox["jauge"])
                    .Do(b => b.RemainingLength = () => EquilibrageManager.Value<float>("ZONE_HEAT_" + b.BlackBox["indexBuff"] + "_LENGTH") * b.JaugeAmount()), false, false);
                #endregion
                // Names without a recipe add nothing. Returning null here is indistinguishable
                // from the duplicate case.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Check if a character with given buff can apply the effect, false if need to wait or return to normal.
        /// </summary>
        public bool CheckBuffToAdd(BUFFNAME name, ControllerChar character)
        {
            // Entry test for buffs that start from the character's situation. Any name not listed
            // returns false.
            switch (name)
            {
                case BUFFNAME.OXYGEN_TANK:
                    // Inside the station it requires room oxygen of 5 or less, while the recipe's
                    // removal condition requires more than 5. The two tests are exact opposites,
                    // so a newly started tank buff is not removed on its first check. RefRoom is
                    // read from this object, not from the character argument.
                    return character.HasEvaSuite.Value && !character.InsideStation.Value 
                        || character.HasEvaSuite.Value && character.InsideStation.Value && RefRoom.Oxygen.Value <= 5f;
                case BUFFNAME.EXHAUSTED:
                    // Starts below the shared tolerance threshold. The recipe removes it above a
                    // separate BUFF_EXHAUSTED_AUTO_REMOVE value.
                    return character.GetJaugeValue(JAUGE.TIREDNESS).Value < JaugeTolerenceBeforeFatalMalus.Value;
                case BUFFNAME.SUFFOCATING:
                    // Compares current oxygen with the same tolerance. The recipe ends the buff
                    // above BUFF_SUFFOCATING_TRESHOLD.
                    return character.CurrentOxygen() < JaugeTolerenceBeforeFatalMalus.Value;
                case BUFFNAME.OXYGEN_IDLE:
                    // Same suit and oxygen conditions as OXYGEN_TANK, and the character must also
                    // be idle.
                    return character.HasEvaSuite.Value && !character.InsideStation.Value && character.AnimController.IsIdle
                        || character.HasEvaSuite.Value && character.InsideStation.Value && RefRoom.Oxygen.Value <= 5f && character.AnimController.IsIdle;
                case BUFFNAME.MADNESS:
                    // Starts below 0.10 on the mental health gauge, but the recipe only removes it
                    // above 1.
                    return character.GetJauge(JAUGE.MENTAL_HEALTH).Jauge.Value < 0.10f;
                case BUFFNAME.INSIDE_HEAT_AREA:
                    // All three must hold: standing on terrain, heat above 0.5, and no cooling
                    // item. The cooling item also ends an active heat buff.
                    return character.CharOnTerrain && character.HeatValue > 0.5f && !Inventory.HaveItem(ITEM.COOLING_EVA);
            }
            return false;
        }

        /// <summary>
        /// Check if there is a state in states that permit to apply median.
        /// </summary>
        public bool MedKitUsable()
        {
            // Returns true at the first active buff that has a BUFF_<name>_MEDIKIT key. An empty
            // CharBuff gives false.
            foreach (Buff b in CharBuff)
            {
                if (EquilibrageManager.KeyExist($"BUFF_{b.Name.ToString()}_MEDIKIT")) return true;
            }
            return false;
        }

        #endregion
        #region Jauges variations
        /// <summary>
        /// Permet d'utiliser les changements de vitesse sur les actions ayant l'espace bras en parcourant le dictionnaire
        /// Attention, cette mthode ne concerne pas le sprint
        /// /!\ Diffrent de nouveauDecor.TaskSpeedModificator.
        /// </summary>
        public Dictionary<string, float> TaskSpeedModificator = new Dictionary<string, float>();
        #endregion
    }
}
