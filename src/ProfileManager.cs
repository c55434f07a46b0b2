/*
 * Keeps a dictionary of player settings, with string keys and boxed values, and stores it as a
 * binary file under the save path. On Start it either loads that file and then fills in missing
 * defaults, or begins empty, adds the defaults and writes the file at once. OnDestroy writes it
 * again. The static first-game accessors read and write through the singleton instance, so they
 * depend on Start having already put the key in place. Loading goes through a nested binder that
 * limits which type names the file may name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EasyButtons;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;

public class ProfileManager : Singleton<ProfileManager>
{
    /// <summary>
    /// Valeurs du joueur pour des options de sauvegarde/chargement
    /// </summary>
    public Dictionary<string, object> PlayerProfile = new Dictionary<string, object>();

    /// <summary>
    /// Gère l'ajout de valeurs
    /// </summary>
    public void AddDefaultValues()
    {
        // Adds the key only when it is absent, so a stored false is kept, and a file saved without
        // the key still gets it.
        if (!PlayerProfile.ContainsKey("FirstGame"))
            PlayerProfile["FirstGame"] = true;
    }

    private string ProfilePath => DataManager.GetSavePath() + "Profile.pioneersmeta2";

    /// <summary>
    /// Renvoie toujours le level 1.
    /// </summary>
    public static int GetDifficultyInlockLvl => 1;

    /// <summary>
    /// Throws if the key is missing or holds something other than a bool; the key is only
    /// guaranteed after Start has run.
    /// </summary>
    public static bool IsFirstGame => (bool)Access.PlayerProfile["FirstGame"];

    public static void SetFirstGame()
    {
        Access.PlayerProfile["FirstGame"] = false;
    }

    protected override void Start()
    {
        base.Start();
        // Defaults are applied after Load in this branch so that loaded values take precedence
        // over them.
        if (File.Exists(ProfilePath))
        {
            PlayerProfile.Clear();
            Load();
            AddDefaultValues();
            return;
        }
        PlayerProfile.Clear();
        AddDefaultValues();
        // Writing the new profile now means the next Start takes the loading branch.
        Save();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Save();
    }


    [Button]
    public void Save()
    {
        BinaryFormatter bf = new BinaryFormatter();
        // File.Create truncates any existing file, so each save replaces the whole profile.
        FileStream file = File.Create(ProfilePath);
        bf.Serialize(file, PlayerProfile);
        file.Close();
    }

    [Button]
    public void Load()
    {
        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new ProfileBinder();
        FileStream file = File.Open(ProfilePath, FileMode.Open);
        // Assigns a new dictionary rather than merging into the old one; a SerializationException
        // from the binder propagates out of Load.
        PlayerProfile = (Dictionary<string, object>) bf.Deserialize(file);
        file.Close();
    }

    /// <summary>
    /// N'autorise que les types attendus dans le fichier de profil
    /// </summary>
    private sealed class ProfileBinder : SerializationBinder
    {
        private static readonly HashSet<string> AllowedTypes = new HashSet<string>
        {
            "System.Object", "System.Boolean", "System.Int32", "System.Int64",
            "System.Single", "System.Double", "System.String"
        };

        /// <summary>
        /// Returning null lets the formatter resolve the type itself from the given names; throwing
        /// stops the whole deserialization.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // A generic collection type passes only when each of its type arguments also passes.
            if (typeName != null && ((typeName.StartsWith("System.Collections.Generic.") && ArgumentsAllowed(typeName)) || AllowedTypes.Contains(typeName)))
                return null;
            throw new SerializationException("Type non autorisé : " + typeName);
        }

        private static bool ArgumentsAllowed(string typeName)
        {
            // For example, "System.Collections.Generic.Dictionary`2[[System.String,
            // mscorlib],[System.Object, mscorlib]]" splits on '[' into the head, "",
            // "System.String, mscorlib]," and "System.Object, mscorlib]]". The head is skipped,
            // the empty part is ignored, and the names cut at the first ',' or ']' are
            // System.String and System.Object, so the result is true.
            foreach (string part in typeName.Split('[').Skip(1))
            {
                int end = part.IndexOfAny(new[] { ',', ']' });
                string name = (end < 0 ? part : part.Substring(0, end)).Trim();
                if (name.Length == 0)
                    continue;
                if (!AllowedTypes.Contains(name) && !name.StartsWith("System.Collections.Generic."))
                    return false;
            }
            return true;
        }
    }
}
