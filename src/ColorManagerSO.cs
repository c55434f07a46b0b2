/*
 * Holds a project asset of colours assigned in the Inspector, which other code reads for alert
 * gauges, button states, upgrade cards, characters, action directory items, phantom room previews
 * and skill ratings. It is created through the ScriptableObj/color manager menu entry. It has no
 * logic, and the Header attributes only group the fields in the Inspector.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObj/color manager")]
public class ColorManagerSO : ScriptableObject
{
    [Header("jauges alerte")]
    
    public Color AlertLvl0;
    public Color AlertLvl1;
    public Color AlertLvl2;

    [Header("Boutton")]

    public Color BtnGreyedColor;
    public Color BtnInactiveColor;
    public Color BtnActiveColor;
    public Color BtnHoverColor;

    [Header("Upgrades")]

    public Color UpgradeBrokenBack;
    public Color UpgradeBrokenFront;
    public Color UpgradeInstalledBack;
    public Color UpgradeInstalledFront;
    public Color UpgradeNormalBack;
    public Color UpgradeNormalFront;

    [Header("CharColor")]

    public List<Color> CharColor;

    [Header("Action directory colors")]

    public Color BgdColor;
    public Color BlueColor;
    public Color YellowColorr;
    public Color NotAvailableColor;

    [Header("Phantom room")]
    public Color PhantomNormalColor;
    public Color PhantomHoverColor;
    public Color PhantomValidationColor;
    public Color PhantomInvalidColor;
    public Color PhantomInvalidHoverColor;

    [Header("UI Color Skill")]
    public Color SkillRed;
    public Color SkillOrange;
    public Color SkillCarrot;
    public Color SkillYellow;
    public Color SkillLime;
    public Color SkillGreen;
    public Color SkillRedDark;
    public Color SkillOrangeDark;
    public Color SkillCarrotDark;
    public Color SkillYellowDark;
    public Color SkillLimeDark;
    public Color SkillGreenDark;
}
