/*
 * Looks up a key in a string dictionary and returns null when the key is absent.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalisationManager_RD : MonoBehaviour
{
    Dictionary<string, string> Localization;

    void LoadDictionnary()
    {
    }

    public string Translate(string key)
    {
        return Localization.GetValueOrDefault(key);
    }
}
