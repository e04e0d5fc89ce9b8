/*
 * Keeps client-side timers and cycle counts for decoration buildings, including tree and
 * refillable variants, in a static list keyed by building ID. Server callbacks write values
 * through the Add methods, which find or create the entry. Update counts every Duration down each
 * frame and switches the building to its production state once a timer passes -1. Collect, refill
 * and instant-finish requests check local state first and then call NetworkRequests, whose
 * callbacks update the entry and the GUI. Awake must run first, since it creates the list and sets
 * the instance used for sounds.
 */
using UnityEngine;
using System.Collections.Generic;

public class DecorationManager : MonoBehaviour
{
    private static DecorationManager instance;

    public static List<Decoration> Decorations { get; private set; }

    public static List<DecorationType> DecorationTypes { get; private set; }

    [SerializeField]
    private AudioClip collectDecorationSound;

    [SerializeField]
    private AudioClip instantFinishSound;

    public static void InitializeDecorationTypes(List<DecorationType> decorationTypes)
    {
        DecorationTypes = decorationTypes;
    }

    /// <summary>
    /// Returns silently before Awake has created the list. A new entry treats negative cycle
    /// arguments as 0. CyclesMax is set only on creation, Cycles is kept when cycles is negative,
    /// and a non-positive duration is stored as 0.
    /// </summary>
    public static void AddDecoration(int buildingId, double duration, int cycles = -1, int cyclesMax = -1)
    {
        if (Decorations == null)
            return;

        Decoration decoration = Decorations.Find(obj => obj.BuildingID == buildingId);
        if (decoration == null)
        {
            decoration = new Decoration()
            {
                BuildingID = buildingId,
                Cycles = cycles >= 0 ? cycles : 0,
                CyclesMax = cyclesMax >= 0 ? cyclesMax : 0
            };
            Decorations.Add(decoration);
        }

        if (decoration != null)
        {
            decoration.Cycles = cycles >= 0 ? cycles : decoration.Cycles;
            decoration.Duration = duration > 0 ? duration : 0;
        }
    }

    public static void AddRefillableDecoration(int buildingId, double duration, int cycles, int cyclesMax)
    {
        if (Decorations == null)
            return;

        // Cycles and Duration are overwritten on every call, CyclesMax only when the entry is
        // created.
        RefillableDecoration refillableDecoration = (RefillableDecoration)Decorations.Find(obj => obj.BuildingID == buildingId);
        if (refillableDecoration == null)
        {
            refillableDecoration = new RefillableDecoration()
            {
                BuildingID = buildingId,
                CyclesMax = cyclesMax
            };
            Decorations.Add(refillableDecoration);
        }

        if (refillableDecoration != null)
        {
            refillableDecoration.Cycles = cycles;
            refillableDecoration.Duration = duration > 0 ? duration : 0;
        }
    }

    public static void AddTreeDecoration(int buildingId, double duration, double started, int cyclesRemaining)
    {
        if (Decorations == null || BuildingManager.Buildings == null)
            return;

        TreeDecoration treeDecoration = (TreeDecoration)Decorations.Find(obj => obj.BuildingID == buildingId);
        if (treeDecoration == null)
        {
            treeDecoration = new TreeDecoration();
            treeDecoration.BuildingID = buildingId;

            // The building lookup chooses the fruit item. Without matching building data the new
            // entry is not added to the list, though its values below are still set.
            BuildingManager.BuildingData data = BuildingManager.Buildings.Find(obj => obj.Data.ID.Value == buildingId) != null ? BuildingManager.Buildings.Find(obj => obj.Data.ID.Value == buildingId).Data : null;
            if (data != null)
            {
                // Types other than the four trees leave ItemID at 0.
                switch (data.Type)
                {
                    case BuildingType.TreeApple:
                        treeDecoration.ItemID = 12;
                        break;

                    case BuildingType.TreeCherry:
                        treeDecoration.ItemID = 10;
                        break;

                    case BuildingType.TreeLemon:
                        treeDecoration.ItemID = 13;
                        break;

                    case BuildingType.TreeOrange:
                        treeDecoration.ItemID = 14;
                        break;
                }

                Decorations.Add(treeDecoration);
            }
        }

        if (treeDecoration != null)
        {
            treeDecoration.Started = started;
            treeDecoration.CyclesRemaining = cyclesRemaining;
            treeDecoration.Duration = duration > 0 ? duration : 0;
        }
    }

    public static void CollectDecorationItemRequest(int buildingID)
    {
        CollectDecorationItemRequest(Decorations.Find(obj => obj.BuildingID == buildingID));
    }

    public static void CollectDecorationItemRequest(Decoration decoration)
    {
        if (decoration != null)
        {
            // Nothing is sent while the timer is still running. A ready refillable with Cycles at
            // CyclesMax opens its info window instead of being worked.
            if (decoration.Duration <= 0)
            {
                if (decoration is TreeDecoration)
                {
                    NetworkRequests.HarvestBush(decoration.BuildingID);
                }
                else if (decoration is RefillableDecoration)
                {
                    RefillableDecoration refillableDecoration = (RefillableDecoration)decoration;
                    if (refillableDecoration.Cycles < refillableDecoration.CyclesMax)
                    {
                        NetworkRequests.WorkRefillableDecoration(decoration.BuildingID);
                    }
                    else
                    {
                        OpenDecorationInfo(decoration);
                    }
                }
                else
                {
                    NetworkRequests.WorkDecoration(decoration.BuildingID);
                }
            }
        }
        else
        {
            Debug.LogError("Decoration is null");
        }
    }

    public static void CollectDecorationItemRequest()
    {
        if (GameManager.SelectedBuilding == null)
            return;

        // The selected building's ID must match an entry; a miss passes null on, which only logs
        // an error.
        Decoration decoration = Decorations.Find(obj => obj.BuildingID == GameManager.SelectedBuilding.Data.ID);
        CollectDecorationItemRequest(decoration);
    }

    public static void CollectDecorationItemCallback(int buildingID, double newTime, int cycle, List<ProductionManager.Item> items = null)
    {
        Decoration decoration = Decorations.Find(obj => obj.BuildingID == buildingID);

        TreeDecoration treeDecoration = decoration as TreeDecoration;
        RefillableDecoration refillableDecoration = decoration as RefillableDecoration;

        if (treeDecoration != null)
        {
            // Trees restart with Started 0 and one fewer remaining cycle, and the tree menu
            // reopens only while the game is in the tree state.
            AddTreeDecoration(buildingID, newTime, 0, treeDecoration.CyclesRemaining - 1);

            if (GameManager.ActualGameState == GameManager.GameState.Tree)
                GameManager.GetGUIElement(typeof(GUITreeMenu)).Open();
        }
        else if (refillableDecoration != null)
        {
            AddRefillableDecoration(buildingID, newTime, cycle, refillableDecoration.CyclesMax);
        }
        else
        {
            // Plain decorations keep their CyclesMax; newTime is narrowed to float on the way.
            AddDecoration(buildingID, (float)newTime, cycle, decoration.CyclesMax);
        }

        Building building = BuildingManager.Buildings.Find(obj => obj.Data.ID.Value == buildingID);
        // Items are added to the building, and the sound plays, only when the server returned at
        // least one item.
        if (items != null && items.Count > 0)
        {
            AudioManager.PlaySound(instance.collectDecorationSound, 1f, false);
            items.ForEach(obj => ProductionManager.AddItemAmount(obj.ID, obj.Amount, building));
        }

        // State change runs whether or not items came back.
        building.ChangeState(Building.BuildingActionState.Production);
    }

    public static void RefillDecorationRequest(Decoration decoration)
    {
        if (decoration != null)
        {
            Building building = BuildingManager.Buildings.Find(obj => obj.Data.ID != null && obj.Data.ID.Value == decoration.BuildingID);
            if (building != null && building.Data != null)
            {
                DecorationType decorationType = DecorationTypes.Find(obj => obj.ID == building.Data.Type);
                if (decorationType != null)
                {
                    // A refill needs enough money for the type's RefillMoneyCost; otherwise the
                    // coin conversion shop opens.
                    if (decorationType.RefillMoneyCost <= GameManager.Player.Money)
                    {
                        NetworkRequests.RefillDecoration(decoration.BuildingID);
                    }
                    else
                    {
                        CoinConvertManager.InitializeRequest();
                    }
                }
                else
                {
                    Debug.LogError("DecorationType is null");
                }
            }
            else
            {
                Debug.LogError("Building is null");
            }
        }
        else
        {
            Debug.LogError("Decoration is null");
        }
    }

    /// <summary>
    /// Stores the server's refreshed cycles, reopens the info window and switches the building back
    /// to production.
    /// </summary>
    public static void RefillDecorationCallback(int buildingID, double duration, int cycles, int cyclesMax)
    {
        AddRefillableDecoration(buildingID, duration, cycles, cyclesMax);
        OpenDecorationInfo(buildingID);

        Building building = BuildingManager.Buildings.Find(obj => obj.Data.ID != null && obj.Data.ID == buildingID);
        if (building != null)
        {
            building.ChangeState(Building.BuildingActionState.Production);
        }
        else
        {
            Debug.LogError("Building is null");
        }
    }

    public static void OpenDecorationInfo(int buildingID)
    {
        OpenDecorationInfo(Decorations.Find(obj => obj.BuildingID == buildingID));
    }

    public static void OpenDecorationInfo(Decoration decoration)
    {
        if (decoration != null)
        {
            if (decoration is TreeDecoration)
            {
                GameManager.OpenTreeMenu();
            }
            else
            {
                // Selects the building before opening the window. decorationType is passed even
                // when no type matches, and is then null.
                Building building = BuildingManager.Buildings.Find(obj => obj.Data.ID != null && obj.Data.ID == decoration.BuildingID);
                if (building != null)
                {
                    GameManager.SelectedBuilding = building;
                    DecorationType decorationType = DecorationTypes.Find(obj => obj.ID == building.Data.Type);
                    ((GUIDecoration)GameManager.GetGUIElement(typeof(GUIDecoration))).Initialize(decoration, decorationType, building);
                }
                else
                {
                    Debug.LogError("Building is null");
                }
            }
        }
        else
        {
            Debug.LogError("Decoration is null");
        }
    }

    /// <summary>
    /// Returns the first building whose decoration can be collected. Trees only need their
    /// timer to have run out, while the others also need Cycles below CyclesMax.
    /// </summary>
    public static Building IsAnyDecorationReadyToCollect()
    {
        foreach (Decoration decoration in Decorations)
        {
            if (decoration is TreeDecoration)
            {
                if (decoration.Duration <= 0)
                {
                    return BuildingManager.Buildings.Find(obj => obj.Data.ID != null && obj.Data.ID == decoration.BuildingID);
                }
            }
            else
            {
                if (decoration.Duration <= 0 && decoration.Cycles < decoration.CyclesMax)
                {
                    return BuildingManager.Buildings.Find(obj => obj.Data.ID != null && obj.Data.ID == decoration.BuildingID);
                }
            }
        }

        return null;
    }

    public static void GetInstantFinishProductionCostRequest(TreeDecoration treeDecoration)
    {
        NetworkRequests.GetInstantFinishCostForTree(treeDecoration.BuildingID);
    }

    public static void GetInstantFinishProductionCostCallback(int premium, int productionID)
    {
        // productionID is looked up as a building ID in the decoration list.
        TreeDecoration treeDecoration = (TreeDecoration)Decorations.Find(obj => obj.BuildingID == productionID);
        ((GUIFinishImmediately)GameManager.GetGUIElement(typeof(GUIFinishImmediately))).Initialize(premium, treeDecoration);
    }

    public static void InstantFinishProductionRequest(int diamondCost, TreeDecoration treeDecoration)
    {
        if (diamondCost <= GameManager.Player.Coins)
        {
            // The request goes out only when more than one second remains; otherwise nothing
            // happens and no window opens.
            if (treeDecoration.Duration > 1)
            {
                NetworkRequests.InstantFinishTree(treeDecoration.BuildingID);
            }
        }
        else
        {
            GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
        }
    }

    public static void InstantFinishProductionCallback(int buildingID)
    {
        // Sets the remaining time to 3 seconds and keeps the cycles, so the entry becomes
        // collectable once Update has counted it down to 0.
        AddDecoration(buildingID, 3, -1, -1);
        AudioManager.PlaySound(instance.instantFinishSound, 1f, false);
    }

    private void Awake()
    {
        instance = this;
        // The list exists from here on, and the Add methods and Update depend on it.
        Decorations = new List<Decoration>();
    }

    private void Update()
    {
        foreach (Decoration decoration in Decorations)
        {
            CheckForDecorationDuration(decoration);
        }
    }

    private static void CheckForDecorationDuration(Decoration decoration)
    {
        // Timers count down past 0 to -1. At 0 the decoration is collectable, and crossing -1
        // changes the building state once, since later frames fail this check. A duration of 0.5
        // is ready after about 0.5 s and changes state after about 1.5 s.
        if (decoration.Duration > -1)
        {
            decoration.Duration -= Time.deltaTime;

            // A tree's Started grows by the same step, so it tracks the time since the cycle
            // began.
            if (decoration is TreeDecoration)
            {
                ((TreeDecoration)decoration).Started += Time.deltaTime;
            }

            if (decoration.Duration <= -1)
            {
                Building building = BuildingManager.Buildings.Find(obj => obj.Data.ID != null && obj.Data.ID == decoration.BuildingID);
                if (building != null)
                {
                    building.ChangeState(Building.BuildingActionState.Production);
                }
            }
        }
    }

    /// <summary>
    /// Duration holds the seconds left, counted down by Update. Cycles against CyclesMax limits how
    /// often non-tree decorations can be worked.
    /// </summary>
    public class Decoration
    {
        public int BuildingID;
        public double Duration;
        public int Cycles;
        public int CyclesMax;
    }

    public class RefillableDecoration : Decoration
    {
    }

    /// <summary>
    /// ItemID is the fruit item set from the tree type; CyclesRemaining drops by one per harvest
    /// callback.
    /// </summary>
    public class TreeDecoration : Decoration
    {
        public double Started;
        public int CyclesRemaining;
        public int ItemID;
    }

    /// <summary>
    /// ID is compared with the building data's Type when a decoration's type is looked up.
    /// </summary>
    public class DecorationType
    {
        public int ID;
        public int Exp;
        public int Cooldown;
        public int Amount;
        public int Confetti;
        public List<DropChance> DropChances;
        public int RefillMoneyCost;
    }

    public class DropChance
    {
        public int ItemID;
        public int Chance;
    }
}
