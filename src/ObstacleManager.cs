/*
 * Tracks timed obstacle and ruin work per building and routes player actions on the selected
 * building to server requests or GUI windows. Static lists hold obstacle type data and active
 * events. Awake sets the singleton and an empty event list, so the static members that use either
 * need this component awake first. Update counts each event's Duration down in seconds and
 * refreshes that building's state at each whole-second change and at zero. InitializeMenuRequest,
 * InstantFinishObstacle and DestroyObstacle read GameManager.SelectedBuilding and branch on
 * whether it is a BuildingObstacle or a BuildingRuin.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObstacleManager : MonoBehaviour {
    //	Singleton
    private static ObstacleManager instance;

    [SerializeField] private List<AudioClip> choppingSounds;
    [SerializeField] private AudioClip destructionSound;

    /// <summary>
    /// Type data is matched by ID against a building's Data.Type and stays null until SetTypeValues
    /// runs.
    /// </summary>
    public static List<ObstacleType> ObstacleTypes { get; private set; }
    public static List<ObstacleEvent> ObstacleEvents { get; private set; }

    private void Awake() {
        instance = this;

        ObstacleEvents = new List<ObstacleEvent>();
    }

    public static void SetTypeValues(List<ObstacleType> obstacleTypes) {
        ObstacleTypes = obstacleTypes;
    }

    public static void SetEventValues(List<ObstacleEvent> obstacleEvents) {
        // Empties the previous list object before the property switches to the given list.
        ObstacleEvents.Clear();
        ObstacleEvents = obstacleEvents;

        // After the swap, each obstacle and ruin building in BuildingManager is put into
        // Production state.
        BuildingManager.Buildings.FindAll(obj => obj is BuildingObstacle || obj is BuildingRuin)
            .ForEach(building => building.ChangeState(Building.BuildingActionState.Production));
    }

    public static void SetEventValues(ObstacleEvent obstacleEvent) {
        // Replaces rather than appends: any event with the same BuildingID is dropped first, so
        // this path leaves one event per building.
        ObstacleEvents.RemoveAll(obj => obj.BuildingID == obstacleEvent.BuildingID);
        ObstacleEvents.Add(obstacleEvent);
    }

    public static void AddEvent(ObstacleEvent obstacleEvent) {
        // Needs the singleton set and at least one chopping clip. Unlike the single-event
        // SetEventValues, it does not drop an existing event for the same building.
        instance.PlayChoppingSounds();
        ObstacleEvents.Add(obstacleEvent);
    }

    public static void RemoveEvent(int buildingID) {
        ObstacleEvents.RemoveAll(obj => obj.BuildingID == buildingID);
    }

    public static void InitializeMenuRequest() {
        // With an event, Duration <= 0 asks the server to finish it, Duration above 5 asks for the
        // instant-finish cost, and a Duration between 0 and 5 does nothing. With no event, it
        // opens the start window for an obstacle or the renovation window for a ruin.
        var obstacleEvent = ObstacleEvents.Find(obj => obj.BuildingID == GameManager.SelectedBuilding.Data.ID.Value);

        if (obstacleEvent != null) {
            if (obstacleEvent.Duration <= 0) {
                if (GameManager.SelectedBuilding is BuildingObstacle) {
                    NetworkRequests.FinishObstacle(GameManager.SelectedBuilding.Data.ID.Value);
                } else if (GameManager.SelectedBuilding is BuildingRuin) {
                    NetworkRequests.FinishRuinRenovation(GameManager.SelectedBuilding.Data.ID.Value);
                }
            } else if (obstacleEvent.Duration > 5f) {
                if (GameManager.SelectedBuilding is BuildingObstacle) {
                    NetworkRequests.GetInstantFinishCostForObstacle(GameManager.SelectedBuilding.Data.ID.Value);
                } else if (GameManager.SelectedBuilding is BuildingRuin) {
                    NetworkRequests.GetInstantFinishCostForRuin(GameManager.SelectedBuilding.Data.ID.Value);
                }
            }
        } else {
            if (GameManager.SelectedBuilding is BuildingObstacle) {
                var type = ObstacleTypes.Find(obj => obj.ID == GameManager.SelectedBuilding.Data.Type);

                ((GUIObstacles) GameManager.GetGUIElement(typeof(GUIObstacles))).Initialize(type);
            } else if (GameManager.SelectedBuilding is BuildingRuin) {
                var ruinType = ObstacleTypes.Find(obj => obj.ID == GameManager.SelectedBuilding.Data.Type);
                // The ruin type's NewID is looked up as a shop BuildingID, and that entry's
                // RequiredLevel is passed to the renovation window.
                var ruinBuildingType = ShopManager.ShopEntries.Find(obj => obj.BuildingID == ruinType.NewID);

                ((GUIRenovateRuin) GameManager.GetGUIElement(typeof(GUIRenovateRuin))).Initialize(ruinType, GameManager.SelectedBuilding.Data,
                    ruinBuildingType.RequiredLevel);
            }
        }
    }

    public static void InitializeInstantFinishWindow(int priceCoins, bool isRuin, int obstacleBuildingID) {
        ((GUIFinishObstacle) GameManager.GetGUIElement(typeof(GUIFinishObstacle))).Initialize(priceCoins, isRuin, obstacleBuildingID);
    }

    public static void InstantFinishObstacle() {
        var obstacleEvent = ObstacleEvents.Find(obj => obj.BuildingID == GameManager.SelectedBuilding.Data.ID.Value);

        // Sends the instant-finish request only while more than one second is left. An event must
        // exist for the selected building.
        if (obstacleEvent.Duration > 1) {
            if (GameManager.SelectedBuilding is BuildingObstacle) {
                NetworkRequests.InstantFinishObstacle(obstacleEvent.BuildingID);
            } else if (GameManager.SelectedBuilding is BuildingRuin) {
                NetworkRequests.InstantFinishRuin(obstacleEvent.BuildingID);
            }
        }
    }

    public static void RemoveObstacleInDisplay(int buildingID) {
        AudioManager.PlaySound(instance.destructionSound);
        // Removes the first event for this building, then hands the building itself to
        // BuildingManager for removal.
        ObstacleEvents.Remove(ObstacleEvents.Find(obj => obj.BuildingID == buildingID));
        BuildingManager.RemoveBuildingInDisplay(
            BuildingManager.Buildings.Find(obj => obj.Data.ID == buildingID), true);
    }

    public static void DestroyObstacle() {
        if (GameManager.SelectedBuilding != null) {
            if (GameManager.SelectedBuilding is BuildingObstacle) {
                NetworkRequests.DestroyObstacle(GameManager.SelectedBuilding.Data.ID.Value);
            } else if (GameManager.SelectedBuilding is BuildingRuin) {
                // For ruins this starts renovation instead of destroying. The shop entry is looked
                // up by the building's Data.Type and supplies the level gate, and if no entry
                // matches, nothing happens.
                var ruinBuilding = ShopManager.ShopEntries.Find(obj => obj.BuildingID == GameManager.SelectedBuilding.Data.Type);

                if (ruinBuilding != null) {
                    if (GameManager.Player.Level >= ruinBuilding.RequiredLevel) {
                        NetworkRequests.StartRuinRenovation(GameManager.SelectedBuilding.Data.ID.Value);
                    } else {
                        // For example, with RequiredLevel 12 the translated warning has
                        // %%VARIABLE%% replaced by "12".
                        PopupManager.NewPopup(
                            TranslationManager.GetTranslation("popup_renovateRuin_warningLevel")
                                .Replace("%%VARIABLE%%", ruinBuilding.RequiredLevel.ToString()),
                            TranslationManager.GetTranslation("Okay"));
                    }
                }
            }
        }
    }

    private void PlayChoppingSounds() {
        // Plays three randomly picked clips. Random.Range with int bounds excludes the upper
        // bound, so indices stay in range, but the list needs at least one clip. The second
        // argument is 0, then 0.1 to 0.3, then 0.3 to 0.5, because Random.value lies in [0, 1].
        AudioManager.PlaySound(choppingSounds[UnityEngine.Random.Range(0, choppingSounds.Count)], 0f);
        AudioManager.PlaySound(choppingSounds[UnityEngine.Random.Range(0, choppingSounds.Count)],
            0.1f + UnityEngine.Random.value * 0.2f);
        AudioManager.PlaySound(choppingSounds[UnityEngine.Random.Range(0, choppingSounds.Count)],
            0.3f + UnityEngine.Random.value * 0.2f);
    }

    private void Update() {
        if (ObstacleEvents != null) {
            foreach (var obstacleEvent in ObstacleEvents) {
                if (obstacleEvent.Duration > 0) {
                    // Compares whole seconds before and after this frame's step. For example,
                    // Duration 5.02 with deltaTime 0.03 gives 5 against 4, so the state refresh
                    // below runs once per second boundary, not every frame.
                    var secondChanged = (int) obstacleEvent.Duration != (int) (obstacleEvent.Duration - Time.deltaTime);

                    obstacleEvent.Duration -= Time.deltaTime;

                    if (obstacleEvent.Duration <= 0 || secondChanged) {
                        // On reaching zero, the instant-finish window is closed only if it is open
                        // for this same building.
                        if (obstacleEvent.Duration <= 0 &&
                            GameManager.GetGUIElement<GUIFinishObstacle>().gameObject.activeSelf &&
                            obstacleEvent.BuildingID == GameManager.GetGUIElement<GUIFinishObstacle>()
                                .ObstacleBuildingID) {
                            GameManager.GetGUIElement<GUIFinishObstacle>().Close();
                        }
                        
                        // Expects a building with this ID to exist in BuildingManager.Buildings.
                        BuildingManager.Buildings.Find(obj => obj.Data.ID.Value == obstacleEvent.BuildingID)
                            .ChangeState(Building.BuildingActionState.Production);
                    }
                }
            }
        }
    }

    public class ObstacleType {
        /// <summary>
        /// Matched against a building's Data.Type.
        /// </summary>
        public int ID;
        public int CoinCost;
        public int MoneyCost;
        public List<ProductionManager.Item> Items;
        /// <summary>
        /// For ruins, the shop BuildingID of the building the renovation produces.
        /// </summary>
        public int NewID;
    }

    [Serializable]
    public class ObstacleEvent {
        public int BuildingID;
        /// <summary>
        /// Remaining time in seconds; Update lowers it by Time.deltaTime while it is positive.
        /// </summary>
        public float Duration;

        public ObstacleEvent(int buildingID) {
            BuildingID = buildingID;
        }
    }
}
