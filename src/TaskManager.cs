/*
 * Tracks the player's active tasks and the characters tied to them, and keeps the on-screen task
 * elements, the task menu and the skip-cooldown menu in step with them. Finish, cancel and skip
 * each send a request, and their callbacks pass the server's new list to SetNewTasks with a flag
 * saying which action happened. SetNewTasks gives each task a repeatable variation and binds it to
 * the task element at the same index. It then drops matching entries from the old list and passes
 * the old tasks that remain to RemoveTaskCharacter before replacing the list. Update counts down
 * each task's StartTime every frame and rebinds its element when the cooldown ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TaskManager : MonoBehaviour
{
    #region Classes

    public class Task
    {
        public int CharacterID;
        public int CurrentAmount;
        public int GoalAmount;
        public int ID;
        public bool IsTutorial;
        public int RewardAmount;
        public int RewardID;
        public int TargetID;
        public TaskType Type;
        public int Variation;
        public float StartTime;
    }

    public enum TaskType
    {
        Produce,
        DecorationWork,
        DecorationBuild,
        Build,
        BuildBuilding,
        BuildTree,
        BuildField,
        BuildStable,
        Obstacles,
        Extensions,
        Upgrades,
        Customer,
        Friends,
        Harvest,
        ChangeName,
        Renovate,
        Serve,
        ArtistFood,
        GiveToy,
        StartShow,
        AnimalFood,
        AnimalToy,
        ArtistToy
    }

    #endregion

    #region Variables

    [SerializeField]
    private AudioClip skipCooldownSound;

    [SerializeField]
    private AudioClip taskCanceledSound;

    [SerializeField]
    private AudioClip taskFinishedSound;

    [SerializeField]
    private AudioClip taskReadySound;

    [SerializeField]
    private List<GUITaskElement> interfaceTaskElements = new List<GUITaskElement>();

    /// <summary>
    /// Set in Awake; the static members that need the serialized clips and elements read them
    /// through this.
    /// </summary>
    private static TaskManager instance { get; set; }

    public static List<Task> Tasks { get; private set; }

    public static List<BuildingCharacter> Characters { get; private set; }

    public static Task ActualChosenTask { get; private set; }

    public static AudioClip TaskReadySound
    {
        get { return instance.taskReadySound; }
    }

    public static AudioClip TaskFinishedSound
    {
        get { return instance.taskFinishedSound; }
    }

    #endregion

    #region Functions

    public static void SetNewTasks(List<Task> tasks, bool alreadyInFarm, bool canceledTask, bool skippedTask)
    {
        // While a friend is being visited nothing changes, so the player's own task list stays as
        // it was.
        if (GameManager.ActualVisitedFriendID.HasValue)
        {
            return;
        }

        for (int i = 0; i < tasks.Count; i++)
        {
            Task task = tasks[i];
            // Seeding with the task ID makes Variation come out the same every time the same task
            // arrives. This also resets the shared UnityEngine.Random state for any later caller.
            UnityEngine.Random.seed = task.ID;

            // The integer Range excludes its upper bound, so characters 0 to 3 get a variation
            // from 0 to 2 and characters 4 and 5 one from 0 to 3. Other character IDs keep the
            // Variation they arrived with.
            switch (task.CharacterID)
            {
                case 0:
                    task.Variation = UnityEngine.Random.Range(0, 3);
                    break;

                case 1:
                    task.Variation = UnityEngine.Random.Range(0, 3);
                    break;

                case 2:
                    task.Variation = UnityEngine.Random.Range(0, 3);
                    break;

                case 3:
                    task.Variation = UnityEngine.Random.Range(0, 3);
                    break;

                case 4:
                    task.Variation = UnityEngine.Random.Range(0, 4);
                    break;

                case 5:
                    task.Variation = UnityEngine.Random.Range(0, 4);
                    break;
            }

            // The i-th incoming task is shown on the i-th interface element, so there must be at
            // least as many elements as tasks.
            instance.interfaceTaskElements[i].Initialize(task);

            // Walks backwards so RemoveAt does not shift entries not yet checked. Afterwards the
            // old list holds only tasks the server no longer sends.
            for (int p = Tasks.Count - 1; p >= 0; p--)
            {
                if (Tasks[p].ID == task.ID)
                {
                    Tasks.RemoveAt(p);
                }
            }

            // Tasks still in cooldown, or matched by a character, skip the menu opening below.
            if (task.StartTime > 0 || Characters.Exists((BuildingCharacter obj) => obj.CharacterID == task.ID))
            {
                continue;
            }

            // Only a skip-cooldown result opens the task menu for a ready task and plays the skip
            // sound.
            if (!skippedTask)
            {
                continue;
            }

            InitializeMenuRequest(task);
            AudioManager.PlaySound(instance.skipCooldownSound, 1.0f);
        }

        for (int i = 0; i < Tasks.Count; i++)
        {
            Task task = Tasks[i];
            RemoveTaskCharacter(task.ID, canceledTask);
        }

        // Swaps in the list the callback received, which becomes the live list that Update and the
        // lookups use.
        Tasks = tasks;

        // Every character is switched to the task action state once the new list is in place.
        for (int i = 0; i < Characters.Count; i++)
        {
            BuildingCharacter character = Characters[i];
            character.ChangeState(Building.BuildingActionState.Task);
        }
    }

    public static void InitializeMenuRequest(int taskID)
    {
        // Find gives null for an unknown ID, and that null is passed on to the menu.
        Task task = Tasks.Find((Task obj) => obj.ID == taskID);
        InitializeMenuRequest(task);
    }

    /// <summary>
    /// Opens the task menu if it is not already the active state, remembers the chosen task, fills
    /// the menu and highlights the matching element.
    /// </summary>
    public static void InitializeMenuRequest(Task task)
    {
        if (GameManager.ActualGameState != GameManager.GameState.Task)
        {
            GameManager.OpenTaskMenu();
        }

        ActualChosenTask = task;
        ((GUITaskMenu)GameManager.GetGUIElement(typeof(GUITaskMenu))).Initialize(task);
        UpdateInterfaceTaskElements();
    }

    /// <summary>
    /// First half of a two-step flow: the task is stored now, and the callback, given the cost,
    /// opens the menu for it.
    /// </summary>
    public static void InitializeSkipCooldownMenuRequest(Task task)
    {
        ActualChosenTask = task;
        NetworkRequests.GetTaskTimerCost(task.ID);
    }

    public static void InitializeSkipCooldownMenuCallback(int cost)
    {
        GameManager.OpenSkipTaskCooldownMenu();
        ((GUISkipTaskCooldown)GameManager.GetGUIElement(typeof(GUISkipTaskCooldown))).Initialize(ActualChosenTask, cost);
        UpdateInterfaceTaskElements();
    }

    public static void FinishTaskRequest(Task task)
    {
        NetworkRequests.FinishTask(task.ID);
    }

    public static void FinishTaskCallback(List<Task> tasks)
    {
        SetNewTasks(tasks, false, false, false);
    }

    public static void CancelTaskRequest(Task task)
    {
        NetworkRequests.CancelTaskRequest(task.ID);
    }

    public static void CancelTaskCallback(List<Task> tasks)
    {
        SetNewTasks(tasks, false, true, false);
    }

    public static void SkipTaskCooldownRequest(Task task)
    {
        NetworkRequests.SkipTaskTimer(task.ID);
    }

    public static void SkipTaskCooldownCallback(List<Task> tasks)
    {
        SetNewTasks(tasks, false, false, true);
    }

    public static void CloseTaskWindow()
    {
        instance.interfaceTaskElements.ForEach((GUITaskElement obj) => obj.ChangeState(false));
    }

    /// <summary>
    /// Highlights only the element whose bound task has the chosen task's ID; with no task chosen,
    /// every element is switched off.
    /// </summary>
    public static void UpdateInterfaceTaskElements()
    {
        foreach (GUITaskElement taskElement in instance.interfaceTaskElements)
        {
            taskElement.ChangeState(ActualChosenTask != null && taskElement.Data.ID == ActualChosenTask.ID);
        }
    }

    /// <summary>
    /// The canceledTask flag picks the cancel or the finish sound, then every entry with this ID is
    /// removed from the list.
    /// </summary>
    private static void RemoveTaskCharacter(int taskID, bool canceledTask)
    {
        if (canceledTask)
        {
            AudioManager.PlaySound(instance.taskCanceledSound, 1.0f);
        }
        else
        {
            AudioManager.PlaySound(instance.taskFinishedSound, 1.0f);
        }

        for (int j = Tasks.Count - 1; j >= 0; j--)
        {
            if (Tasks[j].ID == taskID)
            {
                Tasks.RemoveAt(j);
            }
        }
    }

    private void Awake()
    {
        Tasks = new List<Task>();
        Characters = new List<BuildingCharacter>();
        instance = this;
    }

    /// <summary>
    /// Counts StartTime down in seconds of frame time and rebinds the element at the same index
    /// once it reaches zero or below. For example, 0.5 with 0.3-second frames becomes 0.2, then
    /// -0.1, and the rebind happens on that second frame only, since StartTime is then no longer
    /// above zero.
    /// </summary>
    private void Update()
    {
        for (int i = 0; i < Tasks.Count; i++)
        {
            if (Tasks[i].StartTime > 0)
            {
                Tasks[i].StartTime -= Time.deltaTime;

                if (Tasks[i].StartTime <= 0)
                {
                    interfaceTaskElements[i].Initialize(Tasks[i]);
                }
            }
        }
    }

    #endregion
}
