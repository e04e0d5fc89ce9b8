/*
 * Keeps the scene's placed buildings and drives their life cycle. Buildings are created from saved
 * data, either as single buildings already in the scene or from prefabs loaded from Resources. New
 * shop purchases go to the free grid cell nearest to where the camera looks. Build-mode moves,
 * rotates, placements and deletions act on GameManager.SelectedBuilding, and construction timers
 * are checked every frame. The static members all read from the one instance set in Awake, so
 * Awake must run before any of them is used. The instant-finish popup and its confirm handler
 * share state through two static fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using UnityEngine.Serialization;

public class BuildingManager : MonoBehaviour
{
    #region Serializable Classes

    /// <summary>
    /// The saved state of one building. Coords is the grid cell of the footprint's corner:
    /// OnWorldClick copies its x and y straight into the world x and z position.
    /// </summary>
    [Serializable]
    public class BuildingData
    {
        /// <summary>
        /// Nullable, but the server calls and ID lookups cast it to int, so any building that
        /// reaches them must have an ID set.
        /// </summary>
        public int? ID;
        public string Name;
        public Vector2 Coords;
        /// <summary>
        /// Only the parity matters here: even values use Size as it is, and odd values swap its
        /// width and depth.
        /// </summary>
        public int Rotation;
        public int Level;
        public int ModelLevel;
        public int Type;
        public string BaseType;
        public float ConstructionTime;
        /// <summary>
        /// Together with ConstructionTime (in seconds), this gives the finish moment on the
        /// Time.realtimeSinceStartup clock.
        /// </summary>
        public float ConstructionStartTime;
        public bool UnderConstruction;
        public Vector2 Size;
        public bool IsOutside;
        public string SubCategory;
    }

    #endregion

    #region Inspector & public Attributes

    /// <summary>
    /// Assigned in Awake and read by every static accessor below.
    /// </summary>
    public static BuildingManager instance;

    public Transform BuildingParent;
    public List<Color> BuildingColors;
    public List<BuildingBoothTeaser> BoothTeaser = new List<BuildingBoothTeaser>();

    public AudioClip BuildingLevelUpSound;
    public AudioClip NewBuildingSound;
    public AudioClip PlaceBuildingSound;
    public AudioClip MoveBuildingSound;
    public AudioClip BuildingSiteDownSound;

    [SerializeField]
    private AudioClip destructionSound;
    [SerializeField]
    private AudioClip sellBuildingSound;

    /// <summary>
    /// These fields are not serialized. Awake fills them from Resources.
    /// </summary>
    private GameObject buildingSitePrefab3x2;
    private GameObject buildingSitePrefab2x2;

    private GameObject buildingGroundTilePrefab;

    [SerializeField]
    private List<GameObject> buildingArrows;

    [SerializeField]
    private GameObject particleBuildingMove;
    [SerializeField]
    private GameObject particleBuildingBuy;
    [SerializeField]
    private GameObject animationBuildingDestroy;
    [SerializeField]
    [FormerlySerializedAs("_endConstructTweenPosition")]
    public TweenPosition EndConstructTweenPosition;
    [SerializeField]
    [FormerlySerializedAs("_endConstructTweenScale")]
    public TweenScale EndConstructTweenScale;

    public ParticleSystem NewBuildingParticleSystem;

    #endregion

    #region Private Attributes

    /// <summary>
    /// Set by GetInstantFinishAmountCallback and read when the player confirms in
    /// InstantFinishBuilding.
    /// </summary>
    static Building _constructionBuilding;
    static int _constructionCoinPrice;

    /// <summary>
    /// Created in Awake. Update removes each entry once its timer has run out.
    /// </summary>
    static List<Building> BuildingsUnderConstruction;

    #endregion

    #region Private Variables

    private readonly List<Building> _buildings = new List<Building>();

    #endregion

    #region Public Access

    /// <summary>
    /// Returns the manager's own list, so changes made through this property change the manager's
    /// state.
    /// </summary>
    public static List<Building> Buildings { get { return instance._buildings; } }

    public static List<Color> Colors { get { return instance.BuildingColors; } }

    /// <summary>
    /// The grid is fixed at 50 by 50 cells, so GetAllFreePositions tests 2,500 origins on each
    /// call.
    /// </summary>
    public static Vector2 AreaSize { get { return new Vector2(50, 50); } }

    public static GameObject BuildingGroundTilePrefab
    {
        get { return instance.buildingGroundTilePrefab; }
    }

    public static List<GameObject> BuildingArrows
    {
        get { return instance.buildingArrows; }
    }

    public static GameObject BuildingSitePrefab3x2
    {
        get { return instance.buildingSitePrefab3x2; }
    }

    public static GameObject BuildingSitePrefab2x2
    {
        get { return instance.buildingSitePrefab2x2; }
    }

    /// <summary>
    /// Casts without a check, so the selected building must be a BuildingMoveable.
    /// </summary>
    public static void Select()
    {
        ((BuildingMoveable)GameManager.SelectedBuilding).Select();
    }

    public static void Translate(Vector2 pos)
    {

        // Half the rotated footprint, truncated to an int, so that pos ends up near the
        // footprint's centre. Example: Size (3,2) with Rotation 1 gives offX = (int)1.0 = 1 and
        // offY = (int)1.5 = 1, so pos (10,10) becomes cell (9,9).
        var offX = (int)(GameManager.SelectedBuilding.Data.Rotation % 2 == 0 ? GameManager.SelectedBuilding.Data.Size.x * 0.5f : GameManager.SelectedBuilding.Data.Size.y * 0.5f);
        var offY = (int)(GameManager.SelectedBuilding.Data.Rotation % 2 == 0 ? GameManager.SelectedBuilding.Data.Size.y * 0.5f : GameManager.SelectedBuilding.Data.Size.x * 0.5f);

        var mouseCell = pos - new Vector2(offX, offY);
        ((BuildingMoveable)GameManager.SelectedBuilding).Translate(mouseCell);
    }

    public static void Cancel()
    {
        // Checks for the component before casting, so cancelling with nothing or a non-moveable
        // building selected does nothing.
        if (GameManager.SelectedBuilding != null
            && GameManager.SelectedBuilding.GetComponent<BuildingMoveable>() != null)
        {
            ((BuildingMoveable)GameManager.SelectedBuilding).Cancel();
        }
    }

    public static bool Place()
    {
        if (GameManager.SelectedBuilding == null)
        {
            return false;
        }
        var moveable = (BuildingMoveable)GameManager.SelectedBuilding;

        // Uses the footprint as currently rotated, so an odd rotation tests a swapped width and
        // depth.
        var size = moveable.Data.Rotation % 2 == 0 ? moveable.Data.Size : new Vector2(moveable.Data.Size.y, moveable.Data.Size.x);
        // When the position is invalid, nothing is placed and false is returned, with no sound or
        // particles.
        if (BuildingMoveable.IsValidPosition(moveable.Data.Coords, size, moveable))
        {
            Instantiate(instance.particleBuildingMove, moveable.transform.position, Quaternion.identity);
            moveable.Place();
            AudioManager.PlaySound(instance.PlaceBuildingSound, 1, false);
            return true;
        }
        return false;
    }

    public static void Rotate()
    {
        var moveable = GameManager.SelectedBuilding as BuildingMoveable;
        if (moveable == null)
        {
            return;
        }

        // The rotation takes effect first, then Place tests the rotated footprint at the same
        // coords. Place's result is not used here.
        moveable.Rotate();
        Place();
    }

    public static void Delete()
    {
        // Any move in progress is cancelled first. Then the building is deleted and taken off the
        // display with the default destroy animation.
        Cancel();
        if (GameManager.SelectedBuilding != null)
        {
            AudioManager.PlaySound(instance.destructionSound, 1, false);
            AudioManager.PlaySound(instance.sellBuildingSound, 1f, 1, false);
            ((BuildingMoveable)GameManager.SelectedBuilding).Delete();
            RemoveBuildingInDisplay(GameManager.SelectedBuilding);
        }
    }

    #endregion

    #region Public Functions

    public void SetBuildingClickable(int type)
    {
        // Only the first building of that type is affected.
        var building = Buildings.Find(b => b.Data.Type == type);
        if (building == null)
        {
            Debug.Log("Building not found!");
            return;
        }
        building.GetComponent<Collider>().enabled = true;

    }

    public void UnSetBuildingClickable(int type)
    {
        var building = Buildings.Find(b => b.Data.Type == type);
        if (building == null)
        {
            Debug.Log("Building not found!");
            return;
        }
        building.GetComponent<Collider>().enabled = false;
    }

    public static void InstantiateBuildings(List<BuildingData> buildingData)
    {
        foreach (var data in buildingData)
        {
            // Each entry goes through the single-building overload below.
            InstantiateBuildings(data);
        }
    }

    public static void InstantiateBuildings(BuildingData data)
    {
        // Booth teasers for this type are hidden whenever a building of the type exists.
        foreach (var b in instance.BoothTeaser)
        {
            if (b.BoothBuildingID == data.Type)
            {
                b.Hide();
            }
        }

        switch (data.Type)
        {
            // Type 1 is the main building, which already exists in the scene and is only
            // initialized with the data.
            case 1:
                var mainBuilding = BuildingMain.Instance;
                mainBuilding.Initialize(data);
                instance._buildings.Add(mainBuilding);
                break;
            default:
                // The scene's other single buildings are set up in place as well.
                var sceneBuilding = GetSceneBuilding(data.Type);
                if (sceneBuilding != null)
                {
                    sceneBuilding.Initialize(data);
                    instance._buildings.Add(sceneBuilding);
                    break;
                }

                instance.InstantiateBuilding(data);

                // Only prefab-loaded buildings reach this point. This runs after
                // InstantiateBuilding, so the remaining construction time counts from now and not
                // from the saved start time.
                if (data.UnderConstruction && data.ConstructionTime > 0)
                {
                    data.ConstructionStartTime = Time.realtimeSinceStartup;
                }

                break;
        }
    }

    /// <summary>
    /// The single building of a type that the scene holds (circus, cash desk, trading post,
    /// trader, wholesale customer); null for the types loaded from a prefab.
    /// </summary>
    public static Building GetSceneBuilding(int type)
    {
        switch (type)
        {
            case BuildingType.Circus:
                return BuildingCircus.Instance;
            case BuildingType.CashBox:
                return BuildingCashBox.Instance;
            case BuildingType.TradingPost:
                return BuildingTradingPost.Instance;
            case BuildingType.Trader:
                return BuildingTrader.Instance;
            case BuildingType.WholesaleCustomer:
                return BuildingWholesaleCustomer.Instance;
            default:
                return null;
        }
    }

    public static bool PlaceBuildingFromShop(BuildingData data)
    {
        if (data == null)
        {
            return false;
        }

        Vector2? freePos = null;

        // Outside buildings skip the raycast and use the origin. The later branches can still move
        // them to a static position.
        if (data.IsOutside)
        {
            freePos = Vector2.zero;
        }
        else
        {
            // Without a camera the method returns false without showing the no-space popup.
            if (CameraController.TheCamera == null)
            {
                return false;
            }

            RaycastHit hit;
            // Turns the layer index into a bit mask so the ray only hits floor colliders.
            int floorLayer = 1 << LayerMask.NameToLayer("Floor");
            int raycastLayerMask = floorLayer;

            if (Physics.Raycast(CameraController.TheCamera.transform.position, CameraController.TheCamera.transform.forward, out hit, Mathf.Infinity, raycastLayerMask))
            {
                // Picks the free origin closest to where the camera's forward ray meets the floor.
                // If the ray misses, freePos stays null and the no-space path runs.
                freePos = GetNearestFreePosition(new Vector2(hit.point.x, hit.point.z), data.Size);
            }
        }

        if (freePos != null)
        {
            data.Coords = freePos.Value;
            if (ShopManager.ActualShopEntry != null)
            {
                data.Name = ShopManager.ActualShopEntry.Name;
            }
            var building = instance.InstantiateBuilding(data);

            // Constructions longer than 300 seconds refresh the building notifications.
            if (data.ConstructionTime > 300)
            {
                CircusNotificationManager.Instance.UpdateBuildingNotifications();
            }

            // Moveable buildings are selected in build mode, snapped to the chosen cell, placed
            // and given effects. Buildings with a static position are instead sent to the server
            // with their grid data and shown at their fixed world position and angle.
            if (!building.UseStaticPosition && !building.InTutorial)
            {
                GameManager.OpenBuildMenu();
                // Casts the new building, so a non-static building outside the tutorial must be a
                // BuildingMoveable.
                GameManager.BuildModeSelect((BuildingMoveable)building);

                ((BuildingMoveable)GameManager.SelectedBuilding).Translate(data.Coords);
                ((BuildingMoveable)GameManager.SelectedBuilding).Place();

                GameManager.SelectedBuilding.LateStart();

                NetworkRequests.GetFarmOverview();

                var particle = Instantiate(instance.particleBuildingBuy, GameManager.SelectedBuilding.transform.position, Quaternion.identity);
                // The buy particles are parented to the building so they follow it.
                particle.transform.parent = GameManager.SelectedBuilding.transform;
                Instantiate(instance.NewBuildingParticleSystem, particle.transform.position + Vector3.up * .25f, Quaternion.identity);

                CameraController.CenterOnPoint(freePos.Value, 1);
            }
            else
            {
                // Casts the nullable ID, so the data must carry one here.
                NetworkRequests.MoveBuilding((int)data.ID, (int)data.Coords.x, (int)data.Coords.y, data.Rotation);

                building.transform.position = building.StaticWorldPosition;
                building.transform.eulerAngles = new Vector3(0, building.StaticYAxeEuler, 0);
                CameraController.CenterOnPoint(new Vector2(building.StaticWorldPosition.x, building.StaticWorldPosition.z), 1);

                foreach (var b in instance.BoothTeaser)
                {
                    if (b.BoothBuildingID == data.Type)
                    {
                        b.Hide();
                    }
                }
            }


            AudioManager.PlaySound(instance.NewBuildingSound, 1, false);
            return true;
        }

        // Reached only when no free cell was found or the floor raycast missed. The player is told
        // and the server is informed.
        PopupManager.NewPopup(TranslationManager.GetTranslation("popup_noFreePosition"), TranslationManager.GetTranslation("Okay"));

        NetworkRequests.InformServerThatThereIsNoSpaceToPlace();
        return false;
    }

    public static void RemoveBuildingInDisplay(Building building, bool playAnimation = true)
    {
        // The arrows are moved under the main building and hidden before removal, so any arrow
        // that is a child of this building is not carried into the destroy animation.
        foreach (var arrow in BuildingArrows)
        {
            arrow.transform.SetParent(BuildingMain.Instance.transform);
            arrow.SetActive(false);
        }

        instance._buildings.Remove(building);
        // Also drops the building from the construction list, so Update never finishes a removed
        // building.
        BuildingsUnderConstruction.Remove(building);

        if (playAnimation)
        {
            var animation = Instantiate(instance.animationBuildingDestroy, building.transform.position, Quaternion.identity);
            // Parents the building under the animation's first child so the destroy animation
            // moves it.
            building.transform.parent = animation.transform.GetChild(0);
        }

        Destroy(building);
    }

    public static void ChangeBuilding(int buildingID, int newType)
    {
        // Looks up the building by ID and keeps its data object. The same data, with only Type
        // changed, is then used to build the replacement.
        var building = Buildings.Find(obj => obj.Data.ID == buildingID);
        var bd = building.Data;

        RemoveBuildingInDisplay(building);

        bd.Type = newType;
        // Goes through the full load path, so booth teasers and scene singletons for the new type
        // are handled too.
        InstantiateBuildings(bd);

        if (GameManager.ActualGameState != GameManager.GameState.Overview)
        {
            GameManager.CloseOpenWindow();
        }
    }

    public static void ExecuteLateStart()
    {
        // Calls LateStart on every registered building in list order.
        instance._buildings.ForEach(obj => obj.LateStart());
    }

    public static void AddConstruction(Building building)
    {
        BuildingsUnderConstruction.Add(building);
    }

    public static void PlayLevelUpSound()
    {
        AudioManager.PlaySound(instance.BuildingLevelUpSound, 1, false);
    }

    public static bool IsBlockedForAnimals(Vector3 pos)
    {
        //a little hack to exclude buildingPaddock
        if (pos.x > 0 && pos.x < 3 && pos.z > 4 && pos.z < 6)
        {
            return true;
        }

        foreach (var b in Buildings)
        {
            // Fields never block animals.
            if (!(b is BuildingField))
            {
                var results = b.gameObject.GetComponentsInChildren<BoxCollider>();

                foreach (var result in results)
                {
                    // Each box collider is shrunk to 90% of its width and depth and doubled in
                    // height. The test point is placed at the building's own height, so in
                    // practice only x and z decide. Example: bounds of size (4,2,4) are tested as
                    // (3.6,4,3.6).
                    var smallerBounds = new Bounds(result.bounds.center, new Vector3(result.bounds.size.x * 0.9f, result.bounds.size.y * 2, result.bounds.size.z * 0.9f));
                    if (smallerBounds.Contains(new Vector3(pos.x, b.transform.position.y, pos.z)))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public static Building GetBuilding(int uniqueId)
    {
        // Returns the first match, or null if no building has that ID.
        return Buildings.Find(b => b.Data.ID == uniqueId);
    }

    #region Delete

    public static void GetDeleteRefundAmount()
    {
        // Asks the server for the refund. The reply arrives in GetDeleteRefundAmountCallback,
        // which opens the delete window.
        NetworkRequests.GetDestroyBuildingRefundAmount((int)GameManager.SelectedBuilding.Data.ID);
    }

    public static void GetDeleteRefundAmountCallback(int refundMoney, int refundDiamonds)
    {
        var guiDel = (GUIDeleteBuilding)GameManager.GetGUIElement(typeof(GUIDeleteBuilding));
        guiDel.Initialize(refundMoney, refundDiamonds, GUIDeleteBuilding.DeleteType.Building);
    }

    #endregion

    #region Instant Finish

    public static void GetInstantFinishAmount(Building building)
    {
        // Asks the server only if more than 5 seconds remain. Example: start 100 and time 60 end
        // at 160; at 150, 160 > 155 so a request is sent; at 156, 160 > 161 is false and no
        // request is sent.
        if (building.Data.ConstructionStartTime + building.Data.ConstructionTime > Time.realtimeSinceStartup + 5)
        {
            NetworkRequests.GetInstantFinishConstructionCoinAmount((int)building.Data.ID);
        }
    }

    public static void GetInstantFinishAmountCallback(int coinAmount, Building building)
    {
        if (building == null)
        {
            return;
        }
        _constructionCoinPrice = coinAmount;
        _constructionBuilding = building;

        var popup = GameManager.GetGUIElement<GUIFinishImmediately>();
        // The icon name is built from the building type. The confirm action is bound by the method
        // name "InstantFinishBuilding", so renaming that private method breaks the popup.
        popup.Initialize(coinAmount, "Icon_b_" + building.Data.Type, new EventDelegate((MonoBehaviour)instance, "InstantFinishBuilding"), null);
    }

    public void SpawnRevealParticles(Building building)
    {
        Instantiate(instance.particleBuildingMove, building.transform.position, Quaternion.identity);
    }

    /// <summary>
    /// A coroutine, so it must be started with StartCoroutine. It plays the sound, waits one
    /// second, then spawns the reveal particles.
    /// </summary>
    public static IEnumerator EndConstruction(Building building)
    {
        AudioManager.PlaySound(instance.BuildingSiteDownSound, 1, false);
        yield return new WaitForSeconds(1f);
        instance.SpawnRevealParticles(building);

        if (building is BuildingStable || building is BuildingTrailer)
        {
            NetworkRequests.GetUserStatusUpdate();
        }
    }

    private void InstantFinishBuilding()
    {
        // Checks the price stored by the callback against the local coin count before asking the
        // server. The stored state is cleared only when the request is sent, so a player short of
        // coins can confirm again later.
        if (GameManager.Player.Coins >= _constructionCoinPrice)
        {
            NetworkRequests.InstantFinishConstruction((int)_constructionBuilding.Data.ID);
            _constructionBuilding = null;
            _constructionCoinPrice = 0;
        }
        else
        {
            GameManager.GetGUIElement<GUINotEnoughCurrency>().Open();
        }
    }
    #endregion

    #endregion

    #region Private Functions

    private void Awake()
    {
        instance = this;
        BuildingsUnderConstruction = new List<Building>();

        // Removing the handler before adding it keeps a single subscription even if Awake runs
        // more than once.
        InputManager.Click -= OnWorldClick;
        InputManager.Click += OnWorldClick;

        buildingSitePrefab2x2 = Resources.Load<GameObject>("Buildings/building_site2x2");
        buildingSitePrefab3x2 = Resources.Load<GameObject>("Buildings/building_site3x2");

        buildingGroundTilePrefab = Resources.Load<GameObject>("Buildings/GroundTile");
    }

    /// <summary>
    /// Instantiates a building from the given building data.
    /// </summary>
    private Building InstantiateBuilding(BuildingData data)
    {
        // Prefabs are found by the path "Buildings/Building_" plus the type number.
        var building = (GameObject)Resources.Load("Buildings/Building_" + data.Type);

        if (building != null)
        {
            var go = Instantiate(building);
            go.transform.parent = instance.BuildingParent;

            var b = go.GetComponent<Building>();

            // For a building under construction, the inspector's end-of-construction tweens are
            // copied onto its model and disabled, and the building keeps them for when
            // construction ends.
            if (data.UnderConstruction && EndConstructTweenPosition != null)
            {
                var bgo = b.GetBuildinGameObject();
                var tween = EndConstructTweenPosition.CopyComponent(bgo);
                tween.enabled = false;
                b.EndConstructionTween = tween;

                var ttween = EndConstructTweenScale.CopyComponent(bgo);
                ttween.enabled = false;
                b.EndConstructTweenScale = ttween;
            }

            b.Initialize(data);
            instance._buildings.Add(b);
            return b;
        }

        // Without a prefab, a debug popup names the building and null is returned.
        PopupManager.NewPopup("Debug Popup:\nThere is no resource object available for " + data.Name, "Okay");
        return null;
    }

    public static Vector2? GetNearestFreePosition(Vector2 nearToPos, Vector2 buildingSize)
    {
        var allFreePositions = GetAllFreePositions(buildingSize);

        if (allFreePositions == null || allFreePositions.Count == 0)
        {
            return null;
        }

        // A linear scan for the smallest distance. Ties keep the earlier cell in scan order (x
        // first, then y). Null means no free cell at all.
        var nearestFreePosition = allFreePositions[0];

        foreach (var pos in allFreePositions)
        {
            if (Vector2.Distance(pos, nearToPos) < Vector2.Distance(nearestFreePosition, nearToPos))
            {
                nearestFreePosition = pos;
            }
        }
        return nearestFreePosition;
    }

    private static List<Vector2> GetAllFreePositions(Vector2 buildingSize)
    {
        var buildingStartIndexes = new List<Vector2>();

        for (int x = 0; x < AreaSize.x; x++)
        {
            for (int y = 0; y < AreaSize.y; y++)
            {
                var pos = new Vector2(x, y);
                // Every cell is tested as a footprint origin with no building excluded.
                if (BuildingMoveable.IsValidPosition(pos, buildingSize, null))
                {
                    buildingStartIndexes.Add(pos);
                }
            }
        }

        return buildingStartIndexes;
    }

    private void OnWorldClick(Vector3 mousePosition)
    {
        // Clicks count only in build mode with a moveable building selected.
        if (GameManager.ActualGameState != GameManager.GameState.Build || GameManager.SelectedBuilding == null || !(GameManager.SelectedBuilding is BuildingMoveable))
        {
            return;
        }

        RaycastHit hit;

        var ray = CameraController.TheCamera.ScreenPointToRay(mousePosition);

        if (Physics.Raycast(ray, out hit, Mathf.Infinity) && hit.collider.gameObject.layer == LayerMask.NameToLayer("Floor"))
        {
            // isRotated is true for odd rotations, where the footprint's width and depth are swapped.
            var isRotated = GameManager.SelectedBuilding.Data.Rotation % 2 == 0 ? false : true;

            // Offsets run from 0 up to the rotated footprint's width minus one along x, and its
            // depth minus one along z.
            for (int a = 0; a < (isRotated ? GameManager.SelectedBuilding.Data.Size.y : GameManager.SelectedBuilding.Data.Size.x); a++)
            {
                for (int i = 0; i < (isRotated ? GameManager.SelectedBuilding.Data.Size.x : GameManager.SelectedBuilding.Data.Size.y); i++)
                {

                    // The four candidates mirror the offset into each quadrant around the clicked
                    // cell, and the first valid one wins. Example: a hit at (10.7, 4.2) with a=1,
                    // i=0 gives (11,4), (9,4), (9,4) and (11,4).
                    var pos = new Vector2(Mathf.FloorToInt(hit.point.x) + a, Mathf.FloorToInt(hit.point.z) + i);
                    var pos1 = new Vector2(Mathf.FloorToInt(hit.point.x) - a, Mathf.FloorToInt(hit.point.z) + i);
                    var pos2 = new Vector2(Mathf.FloorToInt(hit.point.x) - a, Mathf.FloorToInt(hit.point.z) - i);
                    var pos3 = new Vector2(Mathf.FloorToInt(hit.point.x) + a, Mathf.FloorToInt(hit.point.z) - i);
                    Vector2? validPos = null;

                    if (BuildingMoveable.IsValidPosition(pos, isRotated ? new Vector2(GameManager.SelectedBuilding.Data.Size.y, GameManager.SelectedBuilding.Data.Size.x) : GameManager.SelectedBuilding.Data.Size, GameManager.SelectedBuilding) && !pos.Equals(GameManager.SelectedBuilding.Data.Coords))
                    {
                        validPos = pos;
                    }
                    else if (BuildingMoveable.IsValidPosition(pos1, isRotated ? new Vector2(GameManager.SelectedBuilding.Data.Size.y, GameManager.SelectedBuilding.Data.Size.x) : GameManager.SelectedBuilding.Data.Size, GameManager.SelectedBuilding) && !pos.Equals(GameManager.SelectedBuilding.Data.Coords))
                    {
                        validPos = pos1;
                    }
                    else if (BuildingMoveable.IsValidPosition(pos2, isRotated ? new Vector2(GameManager.SelectedBuilding.Data.Size.y, GameManager.SelectedBuilding.Data.Size.x) : GameManager.SelectedBuilding.Data.Size, GameManager.SelectedBuilding) && !pos.Equals(GameManager.SelectedBuilding.Data.Coords))
                    {
                        validPos = pos2;
                    }
                    else if (BuildingMoveable.IsValidPosition(pos3, isRotated ? new Vector2(GameManager.SelectedBuilding.Data.Size.y, GameManager.SelectedBuilding.Data.Size.x) : GameManager.SelectedBuilding.Data.Size, GameManager.SelectedBuilding) && !pos.Equals(GameManager.SelectedBuilding.Data.Coords))
                    {
                        validPos = pos3;
                    }

                    if (validPos != null)
                    {
                        // The coords and world position are set before Translate and Place run on
                        // the chosen cell. After that the search stops.
                        GameManager.SelectedBuilding.Data.Coords = (Vector2)validPos;
                        GameManager.SelectedBuilding.gameObject.transform.position = new Vector3(((Vector2)validPos).x, GameManager.SelectedBuilding.gameObject.transform.position.y, ((Vector2)validPos).y);

                        ((BuildingMoveable)GameManager.SelectedBuilding).Translate((Vector2)validPos);
                        ((BuildingMoveable)GameManager.SelectedBuilding).Place();

                        return;
                    }
                }
            }
        }
    }

    void Update()
    {
        // Timers are not checked before the game has initialized or while a friend's area is being
        // visited.
        if (!GameManager.GameInitialized || GameManager.ActualVisitedFriendID != null)
        {
            return;
        }

        // Walks the list backwards so that RemoveAt does not skip the next entry.
        for (int i = BuildingsUnderConstruction.Count - 1; i >= 0; i--)
        {
            // A construction ends when real time passes its start plus duration, or when its
            // expired flag was set elsewhere. The flag is reset so it does not fire again.
            if (Time.realtimeSinceStartup > BuildingsUnderConstruction[i].Data.ConstructionStartTime + BuildingsUnderConstruction[i].Data.ConstructionTime || BuildingsUnderConstruction[i].ConstructionTimerExpired)
            {
                BuildingsUnderConstruction[i].ConstructionTimerExpired = false;
                BuildingsUnderConstruction[i].ShowEndConstruction();
                BuildingsUnderConstruction.RemoveAt(i);
            }
        }
    }

    #endregion
}
