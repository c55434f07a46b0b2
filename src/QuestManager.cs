/*
 * Defines the quest data model and builds it at runtime. A quest holds missions, a mission holds
 * goals, and each goal's availability, completion, progress and target are delegates evaluated
 * lazily on every read. Initialization builds the single Escape2200 quest, then overrides specific
 * delegates and chains each goal's availability to its mission's. Cross-goal conditions from
 * IsCompleted look goals up through UniqueGoal in Quests, so they only resolve after the quest has
 * been added there. Lookups by name return the first match, and several of them dereference a
 * result that is null when the name is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EasyButtons;
using UnityEngine;
using UnityEngine.Events;
using static QuestManager;
using static QuestManager.Goal;

public enum QUEST
{
    Escape2200
};

public enum MISSION
{
    COCKPIT,
    ENGINE,
    SHIPS_HOLD,
    EMBARK_PLAYERS
}

public enum GOAL
{
    LOOT_HYPERDRIVE_ENGINE,
    LOOT_FLIGHT_COMPUTER,
    LOOT_THERMIC_SYSTEM,
    LOOT_ELECTRONIC_SYSTEM,
    STOCK_REPARATION_MAT,
    STOCK_ELECTRONIC_PART,
    REPAIR_COCKPIT,
    REPAIR_ENGINE,
    REPAIR_SHIPS_HOLD,
    STOCK_BUILDING_MATERIAL,
    EMBARK_SURVIVORS,
    STOCK_RATION,
    KILL_INSECT,
    KILL_CREATURE,
    FOUND_HOME_BASE
}

public class QuestManager : Singleton<QuestManager>
{
    [Serializable]
    public class Goal
    {
        public enum STYLE
        {
            Percentage,
            Fraction,
            Oneshot
        }

        public GOAL Name;
        public STYLE Style;
        public Func<bool> Available;
        public Func<bool> Completed;
        public Func<float> Progress;
        public Func<int> Counter;

        /// <summary>
        /// Delegates left null fall back to balancing-data lookups keyed by the goal name, e.g.
        /// GOAL.STOCK_RATION reads the target from "GOAL_STOCK_RATION_QUANTITY".
        /// </summary>
        public Goal(GOAL name, STYLE style = STYLE.Fraction, Func<float> progress = null, Func<bool> available = null, Func<bool> completed = null)
        {
            this.Name = name;
            this.Style = style;
            this.Completed = () => false;
            this.Available = available ?? (() => true);

            // The default lambda reads Progress and Counter only when called, so it works even
            // though they are assigned on the following lines.
            this.Completed = completed ?? (() => this.Progress() >= this.Counter());
            this.Progress = progress ?? (() => Singleton<RessourceManager>.Access.RessourceValue(Singleton<EquilibrageManager>.Access.GetValue<RESSOURCES>("GOAL_" + this.Name.ToString() + "_RESSOURCES")));
            this.Counter = () => Singleton<EquilibrageManager>.Access.GetValue<int>("GOAL_" + this.Name.ToString() + "_QUANTITY");
        }
        public Color GetColor()
        {
            // Completion takes priority: green once complete, otherwise white if available and
            // grey if not.
            if (!this.Completed()) return this.Available() ? Color.white : Color.grey;
            else return Color.green;
        }

        public bool IsComplete => this.Completed();
        public void ForceGoalValidation()
        {
            // Replaces the completion test permanently; no method here restores it.
            Completed = () => true;
        }

        public int Count => Counter();
        public string Text => LocalizationManager.Translate("Quests", "GOAL_" + this.Name.ToString() + "_DESC");
        /// <summary>
        /// Runs the action on this goal and returns it, allowing a setup call inline on a lookup
        /// result.
        /// </summary>
        public Goal Do(Action<Goal> action)
        {
            action(this);
            return this;
        }
    }

    [Serializable]
    public class Mission
    {
        public MISSION Name;
        public List<Goal> Goals;
        public Func<bool> Available;

        public Mission(MISSION name, List<Goal> goals, Func<bool> available = null)
        {
            this.Goals = goals;
            this.Name = name;
            this.Available = available ?? (() => true);
        }

        public string Title => LocalizationManager.Translate("Quests", "MISSION_" + this.Name.ToString() + "_TITLE");
        /// <summary>
        /// A mission with no goals counts as complete.
        /// </summary>
        public bool IsComplete => this.Goals.All(g => g.IsComplete);
        public string Text => LocalizationManager.Translate("Quests", "MISSION_" + this.Name.ToString() + "_DESC");
        public Goal GetGoal(GOAL goalName) => Goals.FirstOrDefault(g => g.Name == goalName);

        /// <summary>
        /// Returns the first incomplete goal in list order, or null once all are complete.
        /// </summary>
        public Goal GetCurrentGoal() => Goals.FirstOrDefault(g => !g.IsComplete);
    }

    [Serializable]
    public class Quest
    {
        public QUEST Name;
        public Sprite Artwork;
        public List<Mission> Mission;

        public Quest(QUEST name, Sprite artwork, List<Mission> mission)
        {
            this.Name = name;
            this.Mission = mission;
            this.Artwork = artwork;
        }

        public string Title => LocalizationManager.Translate("Quests", "QUEST_" + this.Name.ToString() + "_TITLE");
        public string TitleDesc => LocalizationManager.Translate("Quests", "QUEST_" + this.Name.ToString() + "_TITLE_DESC");
        public string MissionDesc => LocalizationManager.Translate("Quests", "QUEST_" + this.Name.ToString() + "_MISSION_DESC");

        public bool IsComplete => this.Mission.TrueForAll(g => g.IsComplete);
        public Mission GetMission(MISSION name) => Mission.FirstOrDefault(m => m.Name == name);
        /// <summary>
        /// Find returns null when no mission holds the goal, and the call on that result then
        /// throws.
        /// </summary>
        public Goal GetGoal(GOAL name) => this.Mission.Find(m => m.Goals.Exists(g => g.Name == name)).GetGoal(name);
    }

    public Sprite EscapeArtwork;
    public List<Quest> Quests;
    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);

        // Each repair mission pairs a stock goal and a loot goal with a repair goal whose progress
        // comes from its ship section; the repair goal becomes available only after the other two
        // are complete. Loot goals complete once the resource count exceeds zero.
        var quest = new Quest(QUEST.Escape2200, EscapeArtwork, new List<Mission>()
        {
            new Mission(MISSION.COCKPIT, new List<Goal>()
            {
                new Goal(GOAL.STOCK_REPARATION_MAT, STYLE.Fraction),
                new Goal(GOAL.LOOT_FLIGHT_COMPUTER, STYLE.Oneshot, completed: () => Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.FLIGHT_COMPUTER) > 0),
                new Goal(GOAL.REPAIR_COCKPIT, STYLE.Percentage, () => Singleton<GlobalRef>.Access.Navette.FrontProgress.Value, IsCompleted(new List<GOAL> { GOAL.STOCK_REPARATION_MAT, GOAL.LOOT_FLIGHT_COMPUTER }))
            }),
            new Mission(MISSION.ENGINE, new List<Goal>()
            {
                new Goal(GOAL.STOCK_ELECTRONIC_PART, STYLE.Fraction),
                new Goal(GOAL.LOOT_THERMIC_SYSTEM, STYLE.Oneshot, completed: () => Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.THERMIC_SYSTEM) > 0),
                new Goal(GOAL.REPAIR_ENGINE, STYLE.Percentage, () => Singleton<GlobalRef>.Access.Navette.MiddleProgress.Value, IsCompleted(new List<GOAL> { GOAL.STOCK_ELECTRONIC_PART, GOAL.LOOT_THERMIC_SYSTEM }))
            }),
            new Mission(MISSION.SHIPS_HOLD, new List<Goal>()
            {
                new Goal(GOAL.STOCK_BUILDING_MATERIAL, STYLE.Fraction),
                new Goal(GOAL.LOOT_HYPERDRIVE_ENGINE, STYLE.Oneshot, completed: () => Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.HYPERDRIVE_ENGINE) > 0),
                new Goal(GOAL.REPAIR_SHIPS_HOLD, STYLE.Percentage, () => Singleton<GlobalRef>.Access.Navette.BackProgress.Value, IsCompleted(new List<GOAL> { GOAL.STOCK_BUILDING_MATERIAL, GOAL.LOOT_HYPERDRIVE_ENGINE }))
            }),
            new Mission(MISSION.EMBARK_PLAYERS, new List<Goal>()
            {
                new Goal(GOAL.STOCK_RATION, STYLE.Fraction, () => Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.RATION)),
                new Goal(GOAL.EMBARK_SURVIVORS, STYLE.Fraction, () => Singleton<GlobalRef>.Access.Navette.NumberCharBoarding, IsCompleted(new List<GOAL> { GOAL.STOCK_RATION}))
            }, IsCompleted(new List<GOAL> { }, new List<MISSION>{ MISSION.COCKPIT, MISSION.SHIPS_HOLD, MISSION.ENGINE }))
        });
        // Stock goals also count as complete once their ship section shows any progress, so they
        // stay complete after repair has started, even if stock drops below the target.
        quest.GetGoal(GOAL.STOCK_REPARATION_MAT).Do(a => a.Completed = () => Singleton<GlobalRef>.Access.Navette.FrontProgress.Value > 0 || a.Progress() >= a.Count);
        quest.GetGoal(GOAL.STOCK_BUILDING_MATERIAL).Do(a => a.Completed = () => Singleton<GlobalRef>.Access.Navette.BackProgress.Value > 0 || a.Progress() >= a.Count);
        quest.GetGoal(GOAL.STOCK_ELECTRONIC_PART).Do(a => a.Completed = () => Singleton<GlobalRef>.Access.Navette.MiddleProgress.Value > 0 || a.Progress() >= a.Count);
        quest.GetGoal(GOAL.STOCK_RATION).Do(a => a.Completed = () => Singleton<GlobalRef>.Access.Navette.RationStocked.Value > 0 || a.Progress() >= a.Count);
        // Survivor boarding completes once boarded characters reach the living count; e.g. 3 alive
        // and 3 boarded gives 3 >= 3.
        quest.GetGoal(GOAL.EMBARK_SURVIVORS).Counter = () => Singleton<MimeRia.Character.CharacterManager>.Access.CharAliveNumber;
        quest.Mission.ForEach(m => {
            m.Goals.ForEach(g => {
                // The previous delegate is copied to a local first; a lambda reading g.Available
                // directly would call itself forever.
                var current = g.Available;
                g.Available = () => current() && m.Available();
            });
        });
        this.Quests.Add(quest);
    }

    public Quest GetQuest(QUEST name) => Quests.FirstOrDefault(q => q.Name == name);
    /// <summary>
    /// Throws when no quest contains the mission, because Find returns null.
    /// </summary>
    public Mission GetMission(MISSION name) => Quests.Find(q => q.Mission.Exists(m => m.Name == name)).GetMission(name);

    [Button]
    public void ValidateGoal(QUEST quest, MISSION mission, GOAL goal)
    {
        this.GetGoal(quest, mission, goal).ForceGoalValidation();
    }

    public bool IsGoalValidate(QUEST quest, MISSION mission, GOAL goal) => this.GetGoal(quest, mission, goal).IsComplete;
    /// <summary>
    /// Each step of the chain dereferences the previous lookup, so an unknown quest or mission
    /// throws instead of returning null.
    /// </summary>
    public Goal GetGoal(QUEST quest, MISSION mission, GOAL goal) => this.GetQuest(quest).GetMission(mission).GetGoal(goal);

    public Func<bool> IsCompleted(List<GOAL> goals, List<MISSION> missions = null)
    {
        if (missions == null) missions = new List<MISSION>();

        // Goals are resolved by name on every call, not at creation. Empty lists pass vacuously,
        // so EMBARK_PLAYERS passes no goals and depends only on the three mission checks.
        return () => goals.Select(g => UniqueGoal(g)).ToList().TrueForAll(g => g.IsComplete) && missions.TrueForAll(m => GetMission(m).IsComplete);
    }

    public override void Save(DataManager dataManager)
    {
        base.Save(dataManager);
    }

    /// <summary>
    /// Searches every quest, mission and goal in order and returns the first goal with the name, or
    /// null if none matches.
    /// </summary>
    public Goal UniqueGoal(GOAL goal)
    {
        foreach (var quest in this.Quests)
            foreach (var mission in quest.Mission)
                foreach (var _goal in mission.Goals)
                    if (_goal.Name == goal) return _goal;
        return null;
    }
}
