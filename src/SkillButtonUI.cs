/*
 * Shows one skill's icon and number on a button.
 */
using TMPro;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.UI;

public class SkillButtonUI : MonoBehaviour
{
    public Image image;
    public TextMeshProUGUI text;
    
    public void Initialize(SKILL skill, int skillNumber)
    {
        text.text = skillNumber.ToString();
        // The color depends only on the skill number, not on the skill itself. Text and icon share
        // the same color.
        text.color = CharacterSkills.GetCharacterSkillColor(skillNumber, false);
        image.color = CharacterSkills.GetCharacterSkillColor(skillNumber, false);
        image.sprite = IconeManager.IconeSkill(skill);
    }

    public void ChangeColor(Color color)
    {
        text.color = color;
        image.color = color;
    }
}
