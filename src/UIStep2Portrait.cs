/*
 * Displays one party slot. RefreshPortrait with a character shows its portrait, full name, role,
 * and its two highest starting skills with icons and localized names. Called with no argument, it
 * clears Data and shows the localized random-survivor placeholder instead. UIStep2 reads Data to
 * tell filled slots from empty ones.
 */
using MimeRia.Character;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using TMPro;

public class UIStep2Portrait : MonoBehaviour
{
    public Image Portrait;
    public CharDesignData Data;
    public TMP_Text Skill1Text;
    public TMP_Text Skill2Text;
    public Image Skill1;
    public Image Skill2;
    public Transform Skill;
    public Transform Random;
    public TMP_Text Name;
    public TMP_Text Title;
    public void RefreshPortrait(CharDesignData data = null)
    {
        // Data is set before anything else; a null value marks the slot as empty for UIStep2.
        Data = data;
        if (data != null)
        {
            Portrait.sprite = data.CharacterSpritePortrait;
            Name.text = data.Stats.FirstName + " " + data.Stats.Name;
            Title.text = data.Stats.GetRoleString();
            List<SKILL> skill = GetBestSkill(data);
            Skill1.sprite = IconeManager.IconeSkill(skill[0]);
            // The localization key is built from the skill enum's name prefixed with
            // "PANEL_SKILLS_".
            Skill1Text.text = LocalizationManager.Access.GetLocalizedText("MainUI", $"PANEL_SKILLS_{skill[0]}");
            Skill2.sprite = IconeManager.IconeSkill(skill[1]);
            Skill2Text.text = LocalizationManager.Access.GetLocalizedText("MainUI", $"PANEL_SKILLS_{skill[1]}");

        }
        else
        {
            Name.text = LocalizationManager.Access.GetLocalizedText("MainUI", "RANDOM");
            Title.text = LocalizationManager.Access.GetLocalizedText("MainUI", "SURVIVOR");
        }

        Portrait.gameObject.SetActive(data != null);
        Skill.gameObject.SetActive(data != null);
        Random.gameObject.SetActive(data == null);
    }

    private List<SKILL> GetBestSkill(CharDesignData data)
    {
        List<CharDesignData.InitialCompetence> initialCompetences = new List<CharDesignData.InitialCompetence>(data.Stats.Competence);
        // Sorts by InitialLevel, highest first, and keeps the first two, so levels 3, 5 and 4
        // yield the skills at 5 and 4. Ties keep their original order because OrderByDescending is
        // stable. A character with fewer than two competences makes the indexing throw.
        initialCompetences = initialCompetences.OrderByDescending(i => i.InitialLevel).ToList();
        var ret = new List<SKILL>();
        ret.Add(initialCompetences[0].Competence);
        ret.Add(initialCompetences[1].Competence);
        return ret;
    }
}
