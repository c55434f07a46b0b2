/*
 * Builds display strings through Unity Localization. It formats resource-cost and install-time
 * lines and reads entries from string tables by table and key name, with or without Smart.Format.
 * It also reads a LocalizedString synchronously by subscribing to StringChanged, calling
 * RefreshString, then unsubscribing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using DG.Tweening;


using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

using UnityEngine.Localization.SmartFormat;

public class LocalizationManager : Singleton<LocalizationManager>
{
    public LocalizedString RessourceCost;
    public LocalizedString TimeCost;

    public string LocalizedCost(Dictionary<RESSOURCES, float> costs)
    {
        StringBuilder s = new StringBuilder();
        s.Append(InstantTranslate(RessourceCost));
        // With no costs, the literal "aucun" follows the translated label.
        if (costs.Count == 0)
        {
            s.Append("aucun");
            return s.ToString();
        }
        foreach (var cost in costs)
        {
            // Each cost goes on its own line as "amount name", with the name taken from
            // RessourceManager.
            s.Append(string.Format("{0} {1}\n", cost.Value, RessourceManager.Access.RessourceName(cost.Key)));
        }
        return s.ToString();
    }

    public string InstallTime(int installTime)
    {
        return string.Format("{0} {1} s", InstantTranslate(TimeCost), installTime);
    }
    
    public string GetLocalizedText(string tableName, string keyName)
    {
        var table=LocalizationSettings.StringDatabase.GetTable(tableName);
        return table.GetEntryFromReference(keyName).LocalizedValue;
    }

    public static string Translate(string tableName, string keyName)
    {
        var table=LocalizationSettings.StringDatabase.GetTable(tableName);
        return table.GetEntryFromReference(keyName).LocalizedValue;
    }
    
    public static string Translate(string tableName, string keyName, MonoBehaviour formatteur)
    {
        var table=LocalizationSettings.StringDatabase.GetTable(tableName);
        // Gives the same result as SmartTranslate: both Smart.Format the table entry's
        // LocalizedValue with formatteur.
        string translation =  Smart.Format(table.GetEntryFromReference(keyName).LocalizedValue, formatteur);
        return translation;
    }
    
    public static string SmartTranslate(string tableName, string keyName, MonoBehaviour formatteur)
    {
        return Smart.Format(Translate(tableName, keyName), formatteur);
    }

    public static bool KeyExist(string tableName, string keyName)
    {
        var table=LocalizationSettings.StringDatabase.GetTable(tableName);
        var result = table.GetEntry(keyName);
        // A key counts as existing only if the entry is present and its localized string is
        // non-empty.
        return result != null && !string.IsNullOrEmpty(result.GetLocalizedString());
    }

    public static string InstantTranslate(LocalizedString loc, MonoBehaviour formatteur)
    {
        // Stays "" unless StringChanged fires before RefreshString returns, because the handler is
        // the only place it is assigned.
        string translation = "";
        LocalizedString.ChangeHandler handler = s =>
        {
            translation = Smart.Format(s, formatteur);
        };
        loc.StringChanged += handler;
        loc.RefreshString();
        loc.StringChanged -= handler;
        return translation;
    }

    public static string InstantTranslate(LocalizedString loc)
    {
        string translation = "";
        LocalizedString.ChangeHandler handler = s =>
        {
            translation = s;
        };
        loc.StringChanged += handler;
        loc.RefreshString();
        loc.StringChanged -= handler;
        return translation;
    }

    public void GenerateEnum()
    {
        
    }
}
