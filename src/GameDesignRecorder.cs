/*
 * Records, frame by frame, how long each living character spends on each action, and writes those
 * totals as a text report when the component is destroyed. Update adds Time.deltaTime to a
 * dictionary keyed by a sentence built from the character's name and the action. WriteReportLog
 * groups entries by living character, matching each character's name inside the keys, and prints
 * every entry in seconds and as a percentage of TotalTime. CharManager is only set in Start, which
 * Unity runs before the first Update.
 */
using MimeRia.Seism;
using UnityEngine;
using MimeRia.Character;
using System.IO;
using System.Timers;
using System.Collections.Generic;
using System.Linq;
using System;

public class GameDesignRecorder : MonoBehaviour
{
    Dictionary<string, float> actionTimeChar = new();
    Dictionary<string, float> roomChar = new();
    readonly private List<string> breachOccurence = new();
    public WallManager BreachManager;
    private CharacterManager CharManager;
    private string Path => Application.dataPath + "/../GameAnalytics.txt";
    /// <summary>
    /// Sums the entries whose key contains the first living character's name, so every percentage
    /// in the report is relative to that one character. For example, 30 s moving plus 10 s
    /// repairing gives 40, and another character's 20 s entry then prints as 50.00%. Returns 0 when
    /// nobody is alive.
    /// </summary>
    private float TotalTime => CharManager.GetAllCharAlive().Count == 0 ? 0 : actionTimeChar.Where(s => s.Key.Contains(CharManager.GetAllCharAlive()[0].CharacterStats.Name)).Sum(s => s.Value);

    void Start()
    {
        CharManager = Singleton<CharacterManager>.Access;
    }

    private void OnEnable() {
        
    }
    private void OnDisable() {
        
    }

    private void OnNewBreach()
    {
        
    }

    void OnDestroy()
    {
        WriteReportLog();
    }

    void Update()
    {
        var chars = CharManager.GetAllCharAlive();
        for (int i = 0; i < chars.Count; i++)
        {
            ControllerChar character = chars[i];
            string charName = character.CharacterStats.Name;
            string action = "";
            // Uses the move label when the character has no states or its current action has no
            // target.
            if (character.NumberOfStates == 0 || character.CurrentAction.ActionTarget == null)
            {
                action = character.RefCharDesign.Stats.Name + " a réalisé l'action se déplacer";
            }
            else
            {
                action = character.RefCharDesign.Stats.Name + " a réalisé l'action " + character.CurrentAction.ActionTarget.name;
            }
            // A new label starts at zero before this frame's delta is added; entries are never
            // removed.
            if (!actionTimeChar.ContainsKey(action))
            {
                actionTimeChar.Add(action, 0);
            }
            actionTimeChar[action] += Time.deltaTime;
        }
    }

    void WriteReportLog()
    {
        float totalTime = TotalTime;
        // The writer opens the file in overwrite mode, so each run replaces the previous report.
        using (StreamWriter writer = new(Path))
        {
            var chars = CharManager.GetAllCharAlive();
            foreach (ControllerChar character in chars)
            {
                foreach (KeyValuePair<string, float> entry in actionTimeChar)
                {
                    if (entry.Key.Contains(character.CharacterStats.Name))
                    {
                        writer.WriteLine($"{entry.Key} pendant {entry.Value} secondes ({(entry.Value * 100 / totalTime):F2}%)");
                    }
                }

                writer.WriteLine("");
                foreach (KeyValuePair<string, float> entry in roomChar)
                {
                    if (entry.Key.Contains(character.CharacterStats.Name))
                    {
                        writer.WriteLine($"{entry.Key} pendant {entry.Value} secondes ({(entry.Value * 100 / totalTime):F2}%)");
                    }
                }
                writer.WriteLine("");
                writer.WriteLine("------");
                writer.WriteLine("");
            }
            writer.WriteLine("");
            writer.WriteLine("------");
            writer.WriteLine("");
            writer.WriteLine("");
            for (int i = 0; i < breachOccurence.Count; i++)
            {
                string time = breachOccurence[i];
                writer.WriteLine($"la brèche n°{i} est apparue au temps {time}");
            }

        }
    }
}
