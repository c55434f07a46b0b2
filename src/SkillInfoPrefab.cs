/*
 * Shows one skill as a row of point images plus bonus/malus markers. Initialize resets the row,
 * marks the points the bonus adds or removes, and starts a fill animation. After that, Update
 * mirrors the skill's level and experience every frame and partly fills the next point. The point
 * and marker lists are indexed by level up to five, so each needs at least five entries.
 */
using System.Collections.Generic;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SkillInfoPrefab : MonoBehaviour
{
    public List<Image> skillsPoint;
    public List<Image> skillsMalus;
    public int Level = 0;
    public float Experience = 0f;
    public float MaxExperience = 0f;
    public TooltipUISkill tooltip;
    private CharDesignData.InitialCompetence skill;

    private void KillCoroutines()
    {
        StopAllCoroutines();
    }
    public void Initialize(CharDesignData.InitialCompetence skill, int bonus, UnityAction onchangePortrait)
    {
        onchangePortrait += KillCoroutines;

        // Clearing fills and hiding markers first keeps a reused row from showing the previous
        // skill's state.
        skillsPoint.ForEach(s => s.fillAmount = 0f);
        skillsMalus.ForEach(s => s.gameObject.SetActive(false));

        this.skill = skill;
        this.tooltip.bonus = bonus;

        if (bonus < 0)
        {
            // Marks the points the malus removes below the initial level, floored at index 0; e.g.
            // level 3 with bonus -2 marks indices 1 and 2.
            for (int i = (skill.InitialLevel + bonus >= 0) ? skill.InitialLevel + bonus : 0; i < skill.InitialLevel; i++)
            {
                skillsMalus[i].GetComponent<Image>().color = UtilityClass.HexColor(233f, 45f, 8f, 255f);
                skillsMalus[i].gameObject.SetActive(true);
            }
        }
        else if (bonus > 0)
        {
            // Marks the points the bonus adds above the level, capped at index 4; e.g. level 4
            // with bonus 3 marks only index 4.
            for (int i = skill.InitialLevel; i < ((skill.InitialLevel + bonus <= 5) ? skill.InitialLevel + bonus : 5); i++)
            {
                skillsMalus[i].GetComponent<Image>().color = UtilityClass.HexColor(0f, 255f, 0f, 255f);
                skillsMalus[i].gameObject.SetActive(true);
            }
        }

        StartCoroutine(FillAnimation());
    }

    System.Collections.IEnumerator FillAnimation()
    {
        // Fills the earned points one after another, because each waits for the previous point's
        // animation to finish.
        for (int i = 0; i < this.skill.InitialLevel; i++)
            yield return StartCoroutine(Animation(skillsPoint[i]));
    }

    System.Collections.IEnumerator Animation(Image skillsPoint)
    {
        // Sets the fill to 0, 0.5 and 1, one step per frame, then stops when i reaches 1.5.
        for (float i = 0f; i <= 1f; i += 0.5f)
        {
            skillsPoint.fillAmount = i;
            yield return new WaitForEndOfFrame();
        }
    }

    private void Update()
    {
        if (skill == null)
            return;

        this.Level = skill.InitialLevel;
        this.Experience = (float)System.Math.Round(skill.Experience);
        this.MaxExperience = skill.MaxExperience;

        if (skill.InitialLevel < 5)
            skillsPoint[skill.InitialLevel].fillAmount = (skill.Experience != 0) ? skill.Experience / skill.MaxExperience : 0f;
    }
}
