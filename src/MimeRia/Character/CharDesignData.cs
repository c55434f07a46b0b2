/*
 * Holds the design data for one playable character: prefabs for the normal and suited variants, UI
 * sprites, a voice enum, and an InteractStats record of identity fields and a per-skill competence
 * list. InitialCompetence tracks one skill's level and experience, and raises the level when the
 * stored experience reaches a threshold that grows with the square of the level. The InteractStats
 * copy constructor clones each competence, so a runtime copy can gain experience without changing
 * the asset. The text getters build MainUI localization keys from enum values or the first name
 * and return the translated string.
 */
using EasyButtons;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;

namespace MimeRia.Character
{
    [CreateAssetMenu(menuName = "ScriptableObj/StaticData/Player")]
    public class CharDesignData : ScriptableObject
    {
        public GameObject GraphicPrefab, GraphicPrefabRagdoll, EvaPrefab, EvaPrefabRagdoll;

        public enum PlayerClass { Officer, Support };

        public enum PlayerSpeciality { Leadership, Logistics, Telecom, Medics, Crafting };

        public enum PlayerRank { Colonel, Captain, None };

        public enum PlayerRole
        {
            MissionCommander,
            ScientificDirector,
            Exogeologist,
            Biologist,
            Astrophysicist,
            EnergyEngineer,
            ElectronicEngineer,
            HousingEngineer,
            Gunsmith,
            QuaterMaster,
            BoardDoctor,
            Pilot,
            Capcom,
            RobotHelper,
            Armorer
        }

        public enum PlayerGender { Male, Female };

        public MELRONIA.VL_SPEAKER CharVoiceEnum;

        /// <summary>
        /// One skill's progression. The level is held in _initialLevel and runs from 0 to MaxLevel
        /// (5). Each change of level recomputes MaxExperience, the amount needed to reach the next
        /// level.
        /// </summary>
        [System.Serializable]
        public class InitialCompetence
        {
            public SKILL Competence;
            public int _initialLevel=0;
            public const int MaxLevel = 5;
            public float _experience;
            public UnityEngine.Events.UnityAction OnLevelUp;
            /// <summary>
            /// Setting the level also sets the threshold to (level+1)² × 100: 100 at level 0, 400
            /// at level 1 and 2500 at level 4. Assigning _initialLevel directly skips this.
            /// </summary>
            public int InitialLevel
            {
                get { return _initialLevel; }
                set
                {
                    _initialLevel = value;
                    MaxExperience = (_initialLevel+1) *(_initialLevel+1) * 100;
                }
            }
            public float MaxExperience;
            /// <summary>
            /// Assigning to Experience adds the value to the stored amount instead of replacing it,
            /// and AddExperience relies on this.
            /// </summary>
            public float Experience
            {
                get
                {
                    return _experience;
                }
                set
                {
                    if (InitialLevel == MaxLevel)
                        return;

                    // Crossing the threshold carries the surplus over and gains one level per
                    // assignment. For example, at level 0 with 80 stored, adding 50 leaves 30 and
                    // raises the threshold to 400. A surplus above the new threshold stays stored
                    // until a later assignment crosses it.
                    if (_experience+value >= MaxExperience)
                    {
                        _experience = _experience + value - MaxExperience;
                        AddLevel();

                        // Reaching MaxLevel zeroes both counters, and later assignments return at
                        // the check above.
                        if (InitialLevel == MaxLevel)
                        {
                            _experience = 0;
                            MaxExperience = 0;
                        }
                    }
                    else
                    {
                        _experience+=value;
                    }
                }
            }

            /// <summary>
            /// InitialLevel is set before MaxExperience is copied, so the copied threshold replaces
            /// the recomputed one. Experience then goes through the adding setter starting from 0
            /// and ends at the source's value, or stays 0 when the level is already MaxLevel.
            /// OnLevelUp subscribers are not copied.
            /// </summary>
            public InitialCompetence(InitialCompetence c)
            {
                InitialLevel = c.InitialLevel;
                Competence = c.Competence;
                MaxExperience = c.MaxExperience;
                Experience = c.Experience;
            }

            /// <summary>
            /// Starts with the NONE skill at level 0, a threshold of 100 and no experience.
            /// </summary>
            public InitialCompetence()
            {
                Competence = SKILL.NONE;
                InitialLevel = 0;
                MaxExperience = (InitialLevel + 1) * (InitialLevel + 1) * 100;
                Experience = 0;
            }

            /// <summary>
            /// Inspector button. It adds exp through the Experience setter, so it can trigger a
            /// level up.
            /// </summary>
            [Button]
            public void AddExperience(float exp)
            {
                Experience = exp;
            }

            /// <summary>
            /// Raises the level by one and notifies OnLevelUp; at MaxLevel it does nothing.
            /// </summary>
            [Button]
            public void AddLevel()
            {
                if (InitialLevel < MaxLevel)
                {
                    InitialLevel++;
                    OnLevelUp?.Invoke();
                }
            }
        }
        public enum Country {USA, Canada, Germany, SouthAfrica, Sweden, Finland}
        /// <summary>
        /// Identity and skill data of a character; runtime code copies it through the copy
        /// constructor.
        /// </summary>
        [System.Serializable]
        public class InteractStats
        {          
            public string ID;

            public PlayerClass Class;

            public PlayerSpeciality Speciality;

            public PlayerRank Rank;


            public PlayerRole Role;

            public PlayerGender Gender;

            public string Name;

            public string FirstName;

            public Country Country;

            /// <summary>
            /// The key is COUNTRY_ plus the upper-cased enum name, so SouthAfrica gives
            /// COUNTRY_SOUTHAFRICA in the MainUI table.
            /// </summary>
            public string GetCountryText()
            {
                return Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "COUNTRY_"+Country.ToString().ToUpper());
            }

            public int Age;

            public string Height;

            public string Weight;

            public object DialogueManager { get; internal set; }

            public List<InitialCompetence> Competence=new List<InitialCompetence>();

            /// <summary>
            /// Value and string fields are assigned and the DialogueManager reference is shared.
            /// Each competence is cloned into a new list, so experience gained on the copy leaves
            /// the source untouched.
            /// </summary>
            public InteractStats(InteractStats r)
            {
                ID = r.ID;
                Speciality = r.Speciality;
                Class = r.Class;
                Role = r.Role;
                Rank = r.Rank;
                Gender = r.Gender;
                Name = r.Name;
                FirstName = r.FirstName;
                Country = r.Country;
                Age = r.Age;
                Height = r.Height;
                Weight = r.Weight;
                DialogueManager = r.DialogueManager;
                Competence = new List<InitialCompetence>();
                r.Competence.ForEach(c =>
                {
                    Competence.Add(new InitialCompetence(c));
                });
            }

            /// <summary>
            /// Each of these getters maps its enum value to a MainUI key and translates it; a value
            /// without a case returns null.
            /// </summary>
            public string GetRankString()
            {
                switch (Rank)
                {
                    case PlayerRank.Colonel:
                        return UtilityClass.Translate(new LocalizedString("MainUI", "CHARACTER_COLONEL_RANK"));
                    case PlayerRank.Captain:
                        return UtilityClass.Translate(new LocalizedString("MainUI", "CHARACTER_CAPTAIN_RANK"));
                    case PlayerRank.None:
                        return UtilityClass.Translate(new LocalizedString("MainUI", "CHARACTER_NONE_RANK"));
                }
                return null;
            }

            public string GetSpecialityString()
            {
                switch (Speciality)
                {
                    case PlayerSpeciality.Leadership:
                        return UtilityClass.Translate(new LocalizedString("MainUI", "CHARACTER_LEADERSHIP_SPECIALITY"));
                    case PlayerSpeciality.Logistics:
                        return UtilityClass.Translate(new LocalizedString("MainUI", "CHARACTER_LOGISTICS_SPECIALITY"));
                    case PlayerSpeciality.Telecom:
                        return UtilityClass.Translate(new LocalizedString("MainUI", "CHARACTER_TELECOM_SPECIALITY"));
                    case PlayerSpeciality.Medics:
                        return UtilityClass.Translate(new LocalizedString("MainUI", "CHARACTER_MEDICS_SPECIALITY"));
                    case PlayerSpeciality.Crafting:
                        return UtilityClass.Translate(new LocalizedString("MainUI", "CHARACTER_CRAFTING_SPECIALITY"));
                }
                return null;
            }

            public string GetClassString()
            {
                switch (Class)
                {
                    case PlayerClass.Officer:
                        return UtilityClass.Translate(new LocalizedString("MainUI", "CHARACTER_OFFICER_CLASS"));
                    case PlayerClass.Support:
                        return UtilityClass.Translate(new LocalizedString("MainUI", "CHARACTER_SUPPORT_CLASS"));
                }
                return null;
            }

            public string GetRoleString()
            {
                // Roles that return null here, and any value without a case, have no display text.
                switch (Role)
                {
                    case PlayerRole.MissionCommander:
                        return UtilityClass.Translate(new LocalizedString("MainUI", "CHARACTER_ROLE_MISSIONCOMMANDER_M"));
                    case PlayerRole.ScientificDirector:
                        return null;
                    case PlayerRole.Exogeologist:
                        return null;
                    case PlayerRole.Biologist:
                        return null;
                    case PlayerRole.Astrophysicist:
                        return null;
                    case PlayerRole.EnergyEngineer:
                        return null;
                    case PlayerRole.ElectronicEngineer:
                        return null;
                    case PlayerRole.HousingEngineer:
                        return null;
                    case PlayerRole.Gunsmith:
                        return null;
                    case PlayerRole.QuaterMaster:
                        return UtilityClass.Translate(new LocalizedString("MainUI", "CHARACTER_ROLE_QUATERMASTER_F"));
                    case PlayerRole.BoardDoctor:
                        return UtilityClass.Translate(new LocalizedString("MainUI", "CHARACTER_ROLE_DOCTOR_M"));
                    case PlayerRole.Pilot:
                        return UtilityClass.Translate(new LocalizedString("MainUI", "CHARACTER_ROLE_PILOT"));
                    case PlayerRole.Capcom:
                        return UtilityClass.Translate(new LocalizedString("MainUI", "CHARACTER_ROLE_CAPCOM"));
                    case PlayerRole.RobotHelper:
                        return null;
                    case PlayerRole.Armorer:
                        return UtilityClass.Translate(new LocalizedString("MainUI", "CHARACTER_ROLE_ARMORER"));
                }
                return null;
            }
        }

        /// <summary>
        /// Stats.FirstName must be non-null. The four text getters below upper-case it into a key,
        /// so a first name Abc gives CHARACTER_ABC_BACKGROUND.
        /// </summary>
        public InteractStats Stats;

        public Sprite CharacterSpriteUI, CharSpriteWithEva, CharacterSpritePortrait, CharacterSpriteBioSpritePortrait, FlagBioSprite, IVASpriteEquipment, EVASpriteEquipment;

        public string GetBackgroundText() { return Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "CHARACTER_" + Stats.FirstName.ToUpper() + "_BACKGROUND");}

        public string GetFlightTimeText() { return Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "CHARACTER_" + Stats.FirstName.ToUpper() + "_FLIGHTTIME"); }

        public string GetStoryText() { return Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "CHARACTER_" + Stats.FirstName.ToUpper() + "_STORY"); }

        public string GetStoryTitleText() { return Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "CHARACTER_" + Stats.FirstName.ToUpper() + "_STORY_TITLE"); }


        /// <summary>
        /// Inspector button that fills Stats.Competence with one default level-0 entry for each
        /// SKILL value not yet present, skipping NONE. Existing entries and their levels are kept,
        /// so running it a second time adds nothing.
        /// </summary>
        [Button]
        public void CreateCompetenceList(bool AreYouSure)
        {
            var all = Enum.GetValues(typeof(SKILL));
            foreach (SKILL s in all)
            {
                if (Stats.Competence.TrueForAll(c => c.Competence != s) && s != SKILL.NONE)
                    Stats.Competence.Add(new InitialCompetence() { Competence = (SKILL)s });
            }
        }
    }
}
