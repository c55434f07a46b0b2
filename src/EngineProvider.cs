/*
 * Holds, as an asset, one localized string per engine kind. Bind makes each entry's CustomString
 * follow its LocalizedString, and FetchLocalization looks an entry up by kind.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization;

[System.Serializable]
public class IconEngineEntry
{
    public KIND_ENGINE engineType;
    public Sprite sprite;
}

[CreateAssetMenu(menuName = "ScriptableObj/EngineProvider")]
public class EngineProvider : ScriptableObject
{
    [SerializeField] private List<EngineCategoryLocalization> Localisations;

    /// <summary>
    /// Each call adds another handler per entry, so binding twice updates each string twice.
    /// </summary>
    public void Bind()
    {
        foreach (var engineLoca in Localisations)
        {
            engineLoca.localization.StringChanged += delegate(string x)
            {
                engineLoca.customString.Value = x;
            };
        }
    }

    public CustomString FetchLocalization(KIND_ENGINE engineType)
    {
        // With several entries of one kind, the first in list order is returned; with none, null.
        var fetchResult = Localisations.Where(x => x.engineType == engineType).ToList();
        if(fetchResult.Count() == 0)
            return null;
        else
        {
            return fetchResult[0].customString;
        }
    }
}

[System.Serializable]
public class EngineCategoryLocalization
{
    public KIND_ENGINE engineType;
    public LocalizedString localization;
    public CustomString customString;
}
