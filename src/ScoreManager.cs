/*
 * Computes a run's score from four capped parts: survivors, distinct installed construction,
 * resources gathered, and exploration. Their sum is scaled by a difficulty multiplier and capped
 * at 50000. Per-unit points and two of the caps are tuning values looked up by key, and the other
 * caps are literals. While the component is enabled, handlers registered on each listed resource's
 * Amount accumulate gains into Data. Initialization creates Data fresh or loads it, and Save
 * writes it. A separate method turns a string into URL-encoded Base64 AES ciphertext.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using EasyButtons;
using MimeRia.Character;
using MimeRia.Room;
using MimeRia.Slot;
using UnityEngine;
using System;
using System.IO;
using System.Web;
using MimeRia.Engine;
using MimeRia.Loot;

public class ScoreManager : Singleton<ScoreManager>
{
    [Serializable]
    public class ScoreManagerData {
        /// <summary>
        /// Holds the running total of positive amount changes, summed over all listed primary
        /// resources (and secondary ones for the next field); decreases never lower these totals.
        /// </summary>
        public float RessourcePrimAdded;
        public float RessourceSndAdded;

        public ScoreManagerData() {
            RessourcePrimAdded = 0;
            RessourceSndAdded = 0;
        }
    }

    public ScoreManagerData Data;
    public Grotte RefGrotte;
    public List<RESSOURCES> RessourcesPrim;
    public List<RESSOURCES> RessourcesSnd;
    public RESSOURCES ShuttlePiece;
    
    EquilibrageValueFloat PtnPerCharAlive = new EquilibrageValueFloat("SCORE_CHAR_ALIVE_POINT");
    EquilibrageValueFloat PtnPerModule = new EquilibrageValueFloat("SCORE_INSTALLED_MODULE_POINT");
    EquilibrageValueFloat PtnPerEngine = new EquilibrageValueFloat("SCORE_INSTALLED_ENGINE_POINT");
    EquilibrageValueFloat PtnPerUpgrade = new EquilibrageValueFloat("SCORE_INSTALLED_UPGRADE_POINT");
    EquilibrageValueFloat PtnPerExplorationEvent = new EquilibrageValueFloat("SCORE_EXPLORED_EVENT_POINT");
    EquilibrageValueFloat PtnPerLootFound = new EquilibrageValueFloat("SCORE_COLLECT_LOOT_POINT");
    EquilibrageValueFloat PtnPerShuttlePiece = new EquilibrageValueFloat("SCORE_COLLECT_SHUTTLE_PIECE_POINT");
    EquilibrageValueFloat MaxPtnRessourcePrimaire = new EquilibrageValueFloat("SCORE_RESSOURCE_PRIMAIRE_MAX_POINT");
    EquilibrageValueFloat MaxPtnRessourceSecondaire = new EquilibrageValueFloat("SCORE_RESSOURCE_PRIMAIRE_MAX_POINT");
    EquilibrageValueFloat PtnPerRessourcePrimaire = new EquilibrageValueFloat("SCORE_UNIT_RESSOURCE_PRIMAIRE_POINT");
    EquilibrageValueFloat PtnPerRessourceSecondaire = new EquilibrageValueFloat("SCORE_UNIT_RESSOURCE_SECONDAIRE_POINT");
    public EquilibrageValueFloat DifficultyMultiplicator = new EquilibrageValueFloat("SCORE_DIFFICULTY_MULTIPLICATOR");
    
    

    /// <summary>
    /// The count is 0 when nobody is alive; for example, 4 alive at 500 points each gives 2000,
    /// under the 6000 cap.
    /// </summary>
    public float SurvieScore => Mathf.Min(6000f,(Singleton<CharacterManager>.Access.IsThereCharAlive() ? Singleton<CharacterManager>.Access.GetAllCharAlive().Count() : 0) * PtnPerCharAlive.Value);
    /// <summary>
    /// The baseline of one module type and two engine types is subtracted first. For example, 3
    /// room types at 300 points and 4 engine types at 200 points give min(2008, 600) + min(2992,
    /// 400), plus the upgrade term.
    /// </summary>
    public float ConstructionScore => Mathf.Min(2008f, (NbModuleType() - 1) * PtnPerModule.Value) + Mathf.Min(2992f, (NbEngineType() - 2) * PtnPerEngine.Value) + Mathf.Min(2000f, NbUpgradeType() * PtnPerUpgrade.Value);
    public float RessourceScore => Mathf.Min(MaxPtnRessourcePrimaire.Value, Data.RessourcePrimAdded * PtnPerRessourcePrimaire.Value) + Mathf.Min(MaxPtnRessourceSecondaire.Value, Data.RessourceSndAdded * PtnPerRessourceSecondaire.Value);
    public float ExplorationScore => Mathf.Min(6000f, NbShuttlePieceFounded() * PtnPerShuttlePiece.Value) + Mathf.Min(2955f, Singleton<LootManager>.Access.NbLootedLoot * PtnPerLootFound.Value) + GrottePtn();
    /// <summary>
    /// For example, a multiplier of 1.5 on parts summing to 20000 gives 30000, while parts summing
    /// to 40000 give 60000, which is capped to 50000.
    /// </summary>
    public float GeneralScore => Mathf.Min(50000f,DifficultyMultiplicator.Value * (SurvieScore + ConstructionScore + RessourceScore + ExplorationScore));

    public float GrottePtn()
    {
        // The grotte adds one event's worth of points only once it is no longer active, capped at
        // 1045.
        return Mathf.Min(1045f, (RefGrotte.IsActive.Value ? 0 : 1) * PtnPerExplorationEvent.Value);
    }

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        if(newGame)
        {
            Data = new ScoreManagerData();
        }
        else
        {
            // Restores the accumulated resource totals from the save; a new game starts both at
            // zero.
            LoadSerializedField(ref Data);
        }
    }

    public override void Save(DataManager dataManager)
    {
        base.Save(dataManager);
        SaveSerializedField(Data);
    }

    [Button]
    public float NbShuttlePieceFounded()
    {
        return Singleton<RessourceManager>.Access.RessourceValue(ShuttlePiece);
    }

    [Button]
    public int NbModuleType()
    {
        // Distinct on RoomData, so two installed rooms of the same type count once.
        return Singleton<StationManager>.Access.InstalledRooms.Select(s => s.RoomData).Distinct().Count();
    }

    [Button]
    public int NbEngineType()
    {
        // Empty slots are skipped, and engines are deduplicated by InteractableName across every
        // slot of every installed room.
        return Singleton<StationManager>.Access.InstalledRooms
            .SelectMany(s => s.SlotsRoom).Where(s => s.InstalledEngine != null)
            .Select(s => s.InstalledEngine.InteractableName).Distinct().Count();
    }
    [Button]
    public int NbUpgradeType()
    {
        // Collects installed upgrades from every engine, with duplicates removed by the upgrade
        // type's own equality.
        return Singleton<StationManager>.Access.InstalledRooms
            .SelectMany(s => s.SlotsRoom).Where(s => s.InstalledEngine != null)
            .SelectMany(s => s.InstalledEngine.Upgrades).Where(s => s.Installed).Select(s => s).Distinct().Count();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        foreach (var VARIABLE in RessourcesPrim)
        {
            // OnDisable unregisters the same methods, so disabling and re-enabling does not leave
            // duplicate handlers that would count gains twice.
            Singleton<RessourceManager>.Access.RessourceByType(VARIABLE).Amount.RegisterEvent(RefreshPrimRessource);
        }

        foreach (var VARIABLE in RessourcesSnd)
        {
            Singleton<RessourceManager>.Access.RessourceByType(VARIABLE).Amount.RegisterEvent(RefreshSndRessource);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        foreach (var VARIABLE in RessourcesPrim)
        {
            Singleton<RessourceManager>.Access.RessourceByType(VARIABLE).Amount.UnRegisterEvent(RefreshPrimRessource);
        }
        
        foreach (var VARIABLE in RessourcesSnd)
        {
            Singleton<RessourceManager>.Access.RessourceByType(VARIABLE).Amount.UnRegisterEvent(RefreshSndRessource);
        }
    }

    public void RefreshPrimRessource(float newValue, float oldValue)
    {
        // Only growth counts: going from 10 to 25 adds 15, while going from 25 to 20 adds 0.
        Data.RessourcePrimAdded += Mathf.Max(0f, newValue - oldValue);
    }
    
    public void RefreshSndRessource(float newValue, float oldValue)
    {
        Data.RessourceSndAdded += Mathf.Max(0f, newValue - oldValue);
    }

    [Button]
    public string EncryptString(string text)
    {
        Aes aes = Aes.Create();
        aes.Mode = CipherMode.CBC;

        string key = "ENCRYPTION_KEY_PLACEHOLDER";

        // The SHA-256 digest is 32 bytes, so the cipher runs with a 256-bit key.
        byte[] keyArray = SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(key));
        // 16 bytes matches the AES block size that CBC mode needs for its IV.
        byte[] iv = new byte[16];

        aes.Key = keyArray;
        aes.IV = iv;

        var msEncrypt = new MemoryStream();
        var encryptor = aes.CreateEncryptor();

        var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);
        // ASCII encoding turns any non-ASCII character into '?' before encryption.
        var toEncrypt = Encoding.ASCII.GetBytes(text);
        csEncrypt.Write(toEncrypt, 0, toEncrypt.Length);
        // Writes the final padded block; without it the ciphertext in msEncrypt would be missing
        // its tail.
        csEncrypt.FlushFinalBlock();

        var encryptArray = msEncrypt.ToArray();
        msEncrypt.Close();
        csEncrypt.Close();
        // Base64 output can contain '+', '/' and '=', which UrlEncode escapes so the result can
        // sit in a URL.
        return HttpUtility.UrlEncode(Convert.ToBase64String(encryptArray, 0, encryptArray.Length));
    }
}
