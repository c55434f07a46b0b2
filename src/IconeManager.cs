using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

/// <summary>
/// get logo sprite
/// </summary>
public class IconeManager : Singleton<IconeManager>
{

#pragma warning disable CS0649
    /// <summary>
    /// sprite list
    /// </summary>
    [SerializeField] private List<Sprite> Icones;
#pragma warning restore CS0649

    /// <summary>
    /// get logo with name
    /// </summary>
    /// <param name="name">logo name</param>
    public static Sprite Icone(string name)
    {
        // Only the sprite name is upper-cased, so the argument must already be upper case to
        // match.
        return Access.Icones.Find(s => s.name.ToUpper() == name);
    }

    /// <summary>
    /// get logo with ICON enum
    /// </summary>
    /// <param name="name">ICON enum name</param>
    public static Sprite Icone(ICON name)
    {
        return Access.Icones.Find(s => s.name.ToUpper() == name.ToString());
    }

    /// <summary>
    /// get logo of RESSOURCES
    /// </summary>
    /// <param name="ressource">type of ressource</param>
    public static Sprite IconeRessource(RESSOURCES ressource)
    {
        // Sprite names must follow ICON_RESSOURCE_<enum name> in any case; returns null when no
        // sprite matches.
        return Access.Icones.Find(s => s.name.ToUpper() == "ICON_RESSOURCE_" + ressource.ToString());
    }

    /// <summary>
    /// get logo of buff
    /// </summary>
    /// <param name="buff">type of buff</param>
    public static Sprite IconeBuff(BUFFNAME buff)
    {
        return Access.Icones.Find(s => s.name.ToUpper() == "ICON_BUFF_" + buff.ToString());
    }

    /// <summary>
    /// get logo of danger zone
    /// </summary>
    /// <param name="area">type of zone</param>
    public static Sprite IconeDanger(ZONE area)
    {
        return Access.Icones.Find(s => s.name.ToUpper() == "ICON_DANGER_" + area.ToString());
    }

    /// <summary>
    /// get logo of item
    /// </summary>
    /// <param name="item">type of item</param>
    public static Sprite IconeItem(ITEM item)
    {
        return Access.Icones.Find(s => s.name.ToUpper() == "ICON_ITEM_" + item.ToString());
    }

    /// <summary>
    /// get logo of skill
    /// </summary>
    /// <param name="skill">type of skill</param>
    public static Sprite IconeSkill(SKILL skill)
    {
        return Access.Icones.Find(s => s.name.ToUpper() == "ICON_SKILL_" + skill.ToString());
    }

    /// <summary>
    /// get logo of engine
    /// </summary>
    /// <param name="engine">type of interactable</param>
    public static Sprite IconeEngine(INTERACTABLE engine)
    {
        return Access.Icones.Find(s => s.name.ToUpper() == "ICON_ENGINE_" + engine.ToString());
    }
}
