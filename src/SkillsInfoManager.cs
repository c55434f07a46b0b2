/*
 * Holds inspector-assigned references to eight SkillInfoPrefab rows, one per skill field; it adds
 * no behavior, and each row updates itself through its own methods.
 */
using DG.Tweening;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.UI;

public class SkillsInfoManager : MonoBehaviour
{
    public SkillInfoPrefab repairSkill;
    public SkillInfoPrefab drillingSkill;
    public SkillInfoPrefab electronicsSkill;
    public SkillInfoPrefab computerScienceSkill;
    public SkillInfoPrefab agronomySkill;
    public SkillInfoPrefab athleticsSkill;
    public SkillInfoPrefab medecineSkill;
    public SkillInfoPrefab craftingSkill;
}
