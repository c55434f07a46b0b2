/*
 * Works out a character's skill levels and applies them to action lengths, chance rolls and
 * display colours. A level is the design's initial level plus an accumulated modification, clamped
 * to the range 0 to 5. Initialization copies stats from the assigned design data. For a loaded
 * game it then overwrites each competence's experience, level and maximum experience from three
 * lists that Save writes in competence order.
 */
using EasyButtons;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MimeRia.Character
{

    [Serializable]
    public class CharacterSkills : CharacterBuff
    {
        /// <summary>
        /// Signed changes per skill, added on top of the initial level; a missing skill counts as
        /// 0.
        /// </summary>
        public Dictionary<SKILL, int> SkillModification = new Dictionary<SKILL, int>();

        [Space(20)]
        [Header("--- SKILLS ---")]
        public CharDesignData RefCharDesign;
        public CharDesignData.InteractStats CharacterStats;



        /// <summary>
        /// Adds to any existing change rather than replacing it; e.g. +1 then -2 leaves -1.
        /// </summary>
        [Button]
        public void ModifySkills(SKILL skill, int number)
        {
            if (this.SkillModification.ContainsKey(skill))
                this.SkillModification[skill] += number;

            else
                this.SkillModification[skill] = number;
        }

        public void SetRefCharDesign(CharDesignData refChar)
        {
            this.RefCharDesign = refChar;
        }

        public int GetCharacterSkillModification(SKILL skill)
        {
            if (!this.SkillModification.ContainsKey(skill))
                return 0;

            return this.SkillModification[skill];
        }

        /// <summary>
        /// Example: an initial level of 4 plus a modification of 3 gives 7, which is clamped to 5.
        /// NONE always gives 0.
        /// </summary>
        [Button]
        public int GetCharacterSkill(SKILL skill)
        {
            if (skill == SKILL.NONE) return 0;
            int value = (this.SkillModification.ContainsKey(skill) ? this.SkillModification[skill] : 0) 
                        + this.CharacterStats.Competence.Find(s => s.Competence == skill).InitialLevel;
            if (value < 0) value = 0;
            if (value > 5) value = 5;
            return value;
        }

        /// <summary>
        /// Levels 0 to 5 map to colours from red to green, and any other number gives white.
        /// </summary>
        public static Color GetCharacterSkillColor(int skill, bool isDark)
        {
            ColorManagerSO colorManager = Singleton<GlobalRef>.Access.ColorManager;
            switch (skill)
            {
                case 0:
                    return isDark ? colorManager.SkillRedDark : colorManager.SkillRed;
                case 1:
                    return isDark ? colorManager.SkillOrangeDark : colorManager.SkillOrange;
                case 2:
                    return isDark ? colorManager.SkillCarrotDark : colorManager.SkillCarrot;
                case 3:
                    return isDark ? colorManager.SkillYellowDark : colorManager.SkillYellow;
                case 4:
                    return isDark ? colorManager.SkillLimeDark : colorManager.SkillLime;
                case 5:
                    return isDark ? colorManager.SkillGreenDark : colorManager.SkillGreen;
            }
            return Color.white;
        }

        public CharDesignData.InitialCompetence GetCharacterInitialCompetence(SKILL skill)
        {
            return this.CharacterStats.Competence.Find(s => s.Competence == skill);
        }

        public string GetSkillTranslatedName(SKILL skill)
        {
            return Singleton<LocalizationManager>.Access.GetLocalizedText("MainUI", "PANEL_SKILLS_" + skill);
        }

        /// <summary>
        /// Pow(0, level) is 1 only at level 0, so level 0 gives five times the base length.
        /// Otherwise the length is 5 * base / (level * skillImpact); e.g. level 5 with an impact of
        /// 2 gives half the base.
        /// </summary>
        public float ModifiedActionLength(float baseLength, SKILL skill, float skillImpact = 2f)
        {
            int level = (this.GetCharacterSkill(skill));
            return baseLength * 5 / (Mathf.Pow(0, level) + level * skillImpact);
        }

        /// <summary>
        /// The chance rises linearly with the level: base 0.1, bonus 0.05 and level 3 give 0.25. A
        /// chance of 1 or more always succeeds.
        /// </summary>
        public bool RollEvent(float baseProba, float bonusPerskillPoint, SKILL skill)
        {
            float proba = baseProba + bonusPerskillPoint * this.GetCharacterSkill(skill);
            return UnityEngine.Random.Range(0f, 1f) <= proba;
        }
        public override void Initialization(bool newGame, DataManager dataManager)
        {
            base.Initialization(newGame, dataManager);
            // Stats are rebuilt from the design first, so the saved values below overwrite the
            // design's.
            this.CharacterStats = new CharDesignData.InteractStats(this.RefCharDesign.Stats);

            if (!newGame)
            {
                if (this.SaveKeyExit("_experience"))
                {
                    List<float> exp = this.LoadProperty<List<float>>("_experience");
                    List<int> lvl = this.LoadProperty<List<int>>("_initialLevel");
                    List<float> maxExp = this.LoadProperty<List<float>>("MaxExperience");
                    // Lists are matched to competences by position, which relies on the order Save
                    // used.
                    for (int i = 0; i < exp.Count; i++)
                    {
                        this.CharacterStats.Competence[i]._experience = exp[i];
                        this.CharacterStats.Competence[i]._initialLevel = lvl[i];
                        this.CharacterStats.Competence[i].MaxExperience = maxExp[i];
                    }
                }
            }
        }

     

        public override void Save(DataManager dataManager)
        {
            base.Save(dataManager);
            // The three lists are written in competence order and read back by position in
            // Initialization.
            this.SaveProperty(this.CharacterStats.Competence.Select(comp => comp._experience).ToList(), "_experience");
            this.SaveProperty(this.CharacterStats.Competence.Select(comp => comp._initialLevel).ToList(), "_initialLevel");
            this.SaveProperty(this.CharacterStats.Competence.Select(comp => comp.MaxExperience).ToList(), "MaxExperience");



        }
    }
}
