/*
 * Runs a grouped tutorial task list. Each task's position in Config is its index, which
 * TaskListener maps to a game event field and TaskValidateTrigger maps to an optional tutorial
 * trigger. Every config gets a PhantomTask whose TaskDone its event sets from Initialization on,
 * so completions are recorded even while the task's group is not shown. SpawnGroup shows the items
 * of one group and subscribes ValidateTask; once every required shown item is complete,
 * CheckSwitchGroup spawns the next group.
 */
using System;
using System.Collections.Generic;
using EasyButtons;
using MELRONIA;
using MimeRia.Character;
using MimeRia.Engine;
using MimeRia.Loot;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;

public class UI_TaskListManager : Singleton<UI_TaskListManager> 
{
    /// <summary>
    /// Serializable so tasks can be set up in the inspector. Group decides which SpawnGroup call
    /// shows the task, and RefEvent holds the handler subscribed while the task is displayed.
    /// </summary>
    [System.Serializable]
    public class TaskListConfig
    {
        public int Group;
        public int SubGroup;
        public LocalizedString Description;
        public bool optionnal;

        public UtilityClass.VoidEvent RefEvent = null;
        public AI_KEYS audioKey;
    }

    public class PhantomTask
    {
        public TaskListConfig RefConfig;
        public CustomBool TaskDone = new CustomBool(false);

        public PhantomTask(TaskListConfig refConfig)
        {
            RefConfig = refConfig;
        }
    }

    public List<TaskListConfig> Config;

    private List<UI_ItemTaskListController> InstanciedTaskList = new();
    private List<PhantomTask> PhantomTasks = new();

    [SerializeField] private GameObject PrefabTask;
    [SerializeField] private Transform MasterTask;

    public CustomInt CurrentGroup;

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);

        foreach (var task in Config)
        {
            PhantomTask phantom = new PhantomTask(task);
            PhantomTasks.Add(phantom);

            // The ref return lets += subscribe on the actual event field; this handler is never
            // removed, unlike RefEvent.
            TaskListener(task) += () =>
            {
                phantom.TaskDone.Value = true;
            };
        }

        InitializeCustomVarInListClass(newGame, ref PhantomTasks);

        // Only a new game resets the group to 0; otherwise the value held by CurrentGroup is used.
        if(newGame)
            CurrentGroup.Value = 0;

        SpawnGroup(CurrentGroup.Value);

        InitializeCustomVarInListClass(newGame, ref InstanciedTaskList);
    }

    public override void Save(DataManager dataManager)
    {
        base.Save(dataManager);

        SaveCustomVarInListClass(InstanciedTaskList);
        SaveCustomVarInListClass(PhantomTasks);
    }

    [Button]
    public void KillCurrentTask()
    {
        foreach (var go in InstanciedTaskList)
        {
            TaskListener(go.RefTaskConfig) -= go.RefTaskConfig.RefEvent;
            Destroy(go.gameObject);
        }

        InstanciedTaskList.Clear();
    }

    public void CheckSwitchGroup()
    {
        // This is true while some required item is unfinished; optional ones are ignored. For
        // example, a group with two required tasks and one optional task advances once both
        // required ones are done.
        bool differed = InstanciedTaskList.FindAll((v) => !v.RefTaskConfig.optionnal).Exists((b) => b.TaskComplete.Value == false);

        if (differed == false)
        {
            KillCurrentTask();
            CurrentGroup.Value++;

            SpawnGroup(CurrentGroup.Value);
        }
    }

    public void ValidateTask(TaskListConfig task)
    {

        // Unsubscribing first stops the same event from validating this task again.
        TaskListener(task) -= task.RefEvent;

        UI_ItemTaskListController uI_ItemTask = InstanciedTaskList.Find((s) => s.RefTaskConfig == task); 
        uI_ItemTask.HighLight(true);

        uI_ItemTask.TaskComplete.Value = true;
        // This call may destroy the current items and spawn the next group, so the AI line and
        // tutorial trigger below still run after a group switch.
        CheckSwitchGroup();

        // try to play AI Trigger
        if(task.audioKey != AI_KEYS.NONE)
            Dialogues.Access.PlayAI(task.audioKey);

        // If has trigger, play it
        TaskValidateTrigger(task)?.Invoke();
    }

    public ref UtilityClass.VoidEvent TaskListener(TaskListConfig task)
    {
        // Returns a ref to the event chosen by the task's position in Config, so reordering Config
        // changes which event each task listens to. An index of -1 or above 14 falls back to
        // OnLootOpen.
        switch (Config.IndexOf(task))
        {
            case 0:
                return ref GlobalRef.Access.HubRef.GetComponentInChildren<AscenssorController>().CharGoUpStation;
            case 1:
                return ref LootManager.Access.OnLootOpen;
            case 2: // MONTE L'OXYGENE
                return ref GoalManager.Access.LoadOxygen;
            case 3: // RECUPERER L'EQUIPEMENT EVA
                return ref GoalManager.Access.UnEquipEVA;
            case 4: // PLACER CONNECTIC
                return ref GoalManager.Access.NewConnector;
            case 5: // PLACER FORAGE
                return ref GoalManager.Access.NewForageRoom;
            case 6: // PLACER PUIT
                return ref GoalManager.Access.NewPuitMetauxRare;
            case 7: // PLACER PUIT CARBONITE
                return ref GoalManager.Access.NewPuitCarbon;
            case 8: // PLACER RAFFINERIE
                return ref GoalManager.Access.NewRaffinerie;
            case 9: // PLACER FOUR
                return ref GoalManager.Access.NewFourRefusion;
            case 10: // PLACER NANOTUBEUSE
                return ref GoalManager.Access.NewNanotubeuse;
            case 11: // DEMO WIN
                return ref GoalManager.Access.DemoWin;
            case 12: // LOOT BRAS ROBOTIQUE
                return ref GoalManager.Access.RoboticArmLootPosition;
            case 13: // LOOT TYROLIENNE
                return ref GoalManager.Access.TyrolienneLootPosition;
            case 14: // LOOT DYNAMITE
                return ref GoalManager.Access.DynamiteLootPosition;

            default: return ref LootManager.Access.OnLootOpen;
        }
    }

    public UnityAction TaskValidateTrigger(TaskListConfig task)
    {
        // Only indices 0, 2, 3 and 5 have a follow-up; the rest return null, which ValidateTask
        // skips through ?.Invoke.
        switch (Config.IndexOf(task))
        {
            case 0:
                return () => GuidelinesController.Access.TriggerTutoOxygenLoader();
            case 2:
                return () => GuidelinesController.Access.TriggerTutoEVA();
            case 3:
                return () => GuidelinesController.Access.TriggerTutoManger();
            case 5:
                return () => GuidelinesController.Access.TriggerTutoMachineUpgrade();

            default: return null;
        }
    }

    [Button]
    public void SpawnGroup(float groupNumber)
    {
        KillCurrentTask();

        // Group is an int compared with the float argument, so only whole numbers match any task.
        foreach (var task in Config.FindAll((s) => s.Group == groupNumber))
        {
            UI_ItemTaskListController taskItem = Instantiate(PrefabTask, MasterTask).GetComponent<UI_ItemTaskListController>();

            taskItem.Initialize(task, task.Description);
            InstanciedTaskList.Add(taskItem);

            task.RefEvent = () => ValidateTask(task);
            TaskListener(task) += task.RefEvent;
        }

        // Tasks that their phantom already marks as done are validated at once. The loop walks a
        // copy because ValidateTask can switch groups and clear InstanciedTaskList, and it stops
        // as soon as an item is gone from the list.
        foreach (var task in InstanciedTaskList.ToArray())
        {
            if (!InstanciedTaskList.Contains(task))
                break;

            if (PhantomTasks.Find((s) => s.RefConfig == task.RefTaskConfig).TaskDone.Value == true)
                ValidateTask(task.RefTaskConfig);
        }
    }

    [Button]
    public void DebugValidateTask(int number)
    {
        ValidateTask(Config[number]);
    }

    [Button]
    public void TriggerEvent(int taskNumber)
    {
        // Raises the task's event directly, which marks its phantom done and, if the task is
        // shown, validates it.
        TaskListener(Config[taskNumber]).Invoke();
    }

}
