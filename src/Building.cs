/*
 * Defines the shared behaviour of placed buildings: grid placement from BuildingData, the
 * construction phase, the floating info displays ("pins") and the select tweens. Initialize stores
 * the data, places the object and either starts a construction zone or enables the building. While
 * under construction, a click either finishes it or asks BuildingManager for an instant-finish
 * amount. ShowEndConstruction swaps in a display whose button calls EndConstruction, and
 * EndConstruction reveals the model and removes the site. Every display change goes through
 * UpdatePins, so the EnablePins flag also applies to displays created later.
 */
using System.Collections;
using System.Collections.Generic;
using Circus.Tutorials;
using UnityEngine;
using UnityEngine.Events;

public abstract class Building : MonoBehaviour
{
    /// <summary>
    /// Set by the construction timer callback and reset each time SetupConstructionZone runs.
    /// </summary>
    public bool ConstructionTimerExpired;
    public TweenPosition EndConstructionTween;
    public TweenScale EndConstructTweenScale;

    public UIObjectInfoDisplay finishedDisplay;

    [Header("[ All the other Stuff ]")] [SerializeField]
    private float colliderHeight;

    public bool NoLayerChange;

    public UnityEvent OnClicked = new UnityEvent();

    [Header("[ Optional static World Pos./Rot. ]")]
    public bool UseStaticPosition;

    public Vector3 StaticWorldPosition = Vector3.zero;
    public float StaticYAxeEuler;

    /// <summary>
    /// The renderers hidden by SetupConstructionZone; EndConstruction turns them back on.
    /// </summary>
    protected List<Renderer> BuildingMeshRenderers;

    protected UIObjectInfoDisplay ConstructionDisplay;
    protected GameObject constructionZone;
    protected BuildingManager.BuildingData data;
    protected UIObjectInfoDisplay EndConstructionDisplay;

    [SerializeField]
    private bool NoSoundWobble;

    private bool structureInitialized;
    /// <summary>
    /// Seconds between replays in PlayLoopTweenCoroutine.
    /// </summary>
    protected float loopTweenTimer = 3f;

    /// <summary>
    /// Holds the running loop coroutine so that PlayLoopTween starts at most one and StopLoopTween
    /// can stop it.
    /// </summary>
    private IEnumerator loopTweenCoroutine;

    [SerializeField] private UITweener tweenSelect;
    private bool _enablePins = true;

    private int expansionLevel = 1;

    [SerializeField] private List<GameObject> expansionLevelModel = new List<GameObject>();

    /// <summary>
    /// Picks the first display that exists, in this order: finished, construction,
    /// end-of-construction.
    /// </summary>
    public virtual UIObjectInfoDisplay ActualDisplay
    {
        get
        {
            return finishedDisplay != null ? finishedDisplay
                : ConstructionDisplay != null ? ConstructionDisplay
                : EndConstructionDisplay;
        }
    }

    public EventDelegate ClickEvent { get; set; }

    public BuildingManager.BuildingData Data
    {
        get { return data; }
    }

    /// <summary>
    /// Setting the value pushes it to the current display at once through UpdatePins.
    /// </summary>
    public virtual bool EnablePins
    {
        get { return _enablePins; }
        set
        {
            _enablePins = value;
            UpdatePins();
        }
    }

    /// <summary>
    /// Values above 3 are clamped to 3. Values of zero or less are stored without touching any
    /// model. Models change only when the list has that many slots and the slot is not null; then
    /// only the model at index value-1 stays active. Example: going from 1 to 2 with three models
    /// shows model 1 and hides models 0 and 2.
    /// </summary>
    public int ExpansionLevel
    {
        get { return expansionLevel; }
        set
        {
            if (value > 3)
                value = 3;
            if (value > 0 && expansionLevelModel.Count >= value)
                if (expansionLevelModel[value - 1] != null)
                    for (var i = 0; i < expansionLevelModel.Count; i++)
                        if (expansionLevelModel[i] != null)
                        {
                            expansionLevelModel[i].SetActive(i == value - 1);

                            // Level-up effects run only when all these hold: the game is
                            // initialized, no friend is being visited, the model was already set
                            // once, and the level rises. The particle prefab must also exist and
                            // the PlayerPrefs key must be absent.
                            if (GameManager.GameInitialized && i == value - 1)
                                if (!GameManager.ActualVisitedFriendID.HasValue)
                                    if (structureInitialized && value > expansionLevel)
                                        if (ProductionManager.StructureLevelUpParticle != null)
                                            if (!PlayerPrefs.HasKey("ShowUpgradeTentAnimation"))
                                            {
                                                var obj =
                                                    Instantiate(ProductionManager.StructureLevelUpParticle) as
                                                    GameObject;

                                                obj.transform.position = transform.position;

                                                // The spawned particle object is removed after 5
                                                // seconds.
                                                Destroy(obj, 5);

                                                PlayTween();

                                                BuildingManager.PlayLevelUpSound();
                                            }

                            // Marks the first successful model set, so the first assignment from
                            // Initialize never plays level-up effects.
                            if (i == value - 1)
                                structureInitialized = true;
                        }

            expansionLevel = value;
        }
    }

    public bool InTutorial { get; set; }

    public bool IsEnabled { get; set; }

    public bool UnderConstruction { get; protected set; }

    /// <summary>
    /// Returns true only if every integer cell in [pos, pos+size) lies inside the half-open
    /// [StartPos, EndPos) of some owned extension. Each coordinate is truncated separately.
    /// Example: pos (2,3) and size (2,2) check cells (2,3), (2,4), (3,3) and (3,4). A zero size
    /// checks no cells and returns true.
    /// </summary>
    public static bool IsInArea(Vector2 pos, Vector2 size)
    {
        var extensions = ExtensionManager.Extensions.FindAll(obj => obj.Data.Owned);

        for (var x = (int) pos.x; x < (int) pos.x + (int) size.x; x++)
            for (var y = (int) pos.y; y < (int) pos.y + (int) size.y; y++)
                if (!extensions.Exists(obj =>
                    x >= obj.Data.StartPos.x && x < obj.Data.EndPos.x && y >= obj.Data.StartPos.y &&
                    y < obj.Data.EndPos.y))
                    return false;

        return true;
    }

    public virtual void DestroyAllPins()
    {
        if (finishedDisplay)
            ObjectInfoDisplayManager.DestroyDisplay(finishedDisplay);
    }

    public virtual void Action()
    {
        ClickAction(true);
    }

    public virtual void ClickAction(bool overPin = false)
    {
        // In the tutorial and when disabled, the method returns before OnClicked is invoked.
        if (InTutorial)
        {
            TutorialManager.ClickedBlockedBuilding();
            return;
        }
        else
        {
            if (IsEnabled == false)
                return;

            if (UnderConstruction)
            {
                if (data == null)
                    return;

                // Both values are compared on the Time.realtimeSinceStartup clock. Example: a
                // start of 100 and a time of 30 end the construction at 130 or later.
                if (Time.realtimeSinceStartup >= data.ConstructionStartTime + data.ConstructionTime)
                    EndConstruction();
                else
                    BuildingManager.GetInstantFinishAmount(this);
            }
            else
            {
                GameManager.BuildingClick(this, overPin);

                if (ClickEvent != null)
                    if (ClickEvent.isValid)
                        ClickEvent.Execute();
            }
        }

        if (OnClicked != null)
        {
            // Listeners fire once and are then cleared, so each subscription covers a single
            // click.
            OnClicked.Invoke();
            OnClicked.RemoveAllListeners();
        }
    }

    public virtual void ChangeState(BuildingActionState buildingState)
    {
    }

    /// <summary>
    /// Clears UnderConstruction before anything else, so repeated calls such as a second button
    /// press return early.
    /// </summary>
    public virtual void EndConstruction()
    {
        if (!IsEnabled)
            return;

        if (!UnderConstruction)
            return;

        UnderConstruction = false;

        if (data != null)
            NetworkRequests.FinishConstruction((int) data.ID);

        if (BuildingMeshRenderers != null)
            foreach (var childRenderer in BuildingMeshRenderers)
                if (childRenderer != null)
                    childRenderer.enabled = true;

        if (EndConstructionTween != null)
        {
            EndConstructionTween.enabled = true;
            var go = GetBuildinGameObject();

            // Keeps the tween's configured heights but takes x and z from the model's current
            // local position. The model is then snapped to the start point so the drop plays from
            // there.
            EndConstructionTween.from = new Vector3(go.transform.localPosition.x, EndConstructionTween.from.y,
                go.transform.localPosition.z);
            EndConstructionTween.to = new Vector3(go.transform.localPosition.x, EndConstructionTween.to.y,
                go.transform.localPosition.z);

            go.transform.localPosition = EndConstructionTween.from;
        }

        if (EndConstructTweenScale != null)
        {
            EndConstructTweenScale.enabled = true;
        }

        if (EndConstructionDisplay != null)
            ObjectInfoDisplayManager.DestroyDisplay(EndConstructionDisplay);

        // Without a construction zone the method stops here, so BuildingManager.EndConstruction is
        // only started when a site object exists.
        if (constructionZone == null)
            return;

        var animator = constructionZone.GetComponent<Animator>();
        if (animator == null)
            throw new System.Exception("Forgot to asign an animator to the prefab!");

        animator.Play("Disappear");

        // The one-second delay gives the Disappear animation time to play before the site is
        // removed.
        Destroy(constructionZone, 1f);

        StartCoroutine(BuildingManager.EndConstruction(this));
    }

    /// <summary>
    /// Returns the model object that the select tween moves; it is also the object the
    /// end-of-construction tween repositions.
    /// </summary>
    public GameObject GetBuildinGameObject()
    {
        return tweenSelect.gameObject;
    }

    public virtual void Initialize(BuildingManager.BuildingData buildingData)
    {
        if (NoLayerChange == false)
            gameObject.layer = LayerMask.NameToLayer("Building");

        //- Set data
        data = buildingData;

        // Runs before structureInitialized is set, so it only activates the stored model level.
        ExpansionLevel = buildingData.ModelLevel;

        //- Set Position
        UpdatePositionIngame();

        //- Check Construction Zone
        if (data.ConstructionTime > 0)
        {
            SetupConstructionZone();
        }
        else if (data.UnderConstruction && (this is BuildingObstacle) == false)
        {
            SetupConstructionZone();
        }
        else
        {
            IsEnabled = true;
            gameObject.SetActive(true);
        }

        //- Add collider
        if (GetComponent<Collider>() != null)
            return;

        var coll = gameObject.AddComponent(typeof(BoxCollider)) as BoxCollider;
        // The footprint maps Size.x to the world x axis and Size.y to z, with the serialized
        // colliderHeight as the height.
        coll.size = new Vector3(data.Size.x, colliderHeight, data.Size.y);
        coll.isTrigger = true;

        UpdatePins();
    }

    public virtual void LateStart()
    {
    }

    public void PlayLoopTween()
    {
        if (tweenSelect && loopTweenCoroutine == null)
        {
            loopTweenCoroutine = PlayLoopTweenCoroutine();
            StartCoroutine(loopTweenCoroutine);
        }
    }

    public void PlayTween()
    {
        if (tweenSelect)
        {
            // Rewinds before playing, so each call replays the tween from its start.
            tweenSelect.ResetToBeginning();
            tweenSelect.PlayForward();
        }
    }

    public virtual void ShowEndConstruction()
    {
        // Closes an open instant-finish window, because the construction is already done.
        var guiFinish = GameManager.GetGUIElement<GUIFinishImmediately>();
        if (guiFinish != null)
            if (guiFinish.gameObject.activeSelf)
                guiFinish.Close();

        if (ConstructionDisplay != null)
            ObjectInfoDisplayManager.DestroyDisplay(ConstructionDisplay);

        ConstructionDisplay = null;

        EndConstructionDisplay = ObjectInfoDisplayManager.CreateTaskFinishedDisplay(transform);
        if (EndConstructionDisplay != null)
        {
            // The button calls EndConstruction by method name on this component.
            EndConstructionDisplay.ChangeButtonEvent(new EventDelegate(this, "EndConstruction"));
            EndConstructionDisplay.SetMoveAction(new Vector3(0, 1.25f, 0), 1f, false);

            UpdatePins();
        }
    }

    public void StopLoopTween()
    {
        if (loopTweenCoroutine != null)
        {
            StopCoroutine(loopTweenCoroutine);
            loopTweenCoroutine = null;
        }
    }

    protected virtual void Awake()
    {
        IsEnabled = true;
    }

    protected void ConstructionTimerEnded()
    {
        ConstructionTimerExpired = true;
    }

    protected virtual void OnDisable()
    {
        // Hides the pin together with the building, because the display object is separate from
        // it.
        if (ActualDisplay != null)
            ActualDisplay.gameObject.SetActive(false);
    }

    protected virtual void OnEnable()
    {
        // Pins that UpdatePins marked as totally disabled stay hidden when the building reappears.
        if (ActualDisplay != null)
            if (ActualDisplay.TotallyDisabled == false)
                ActualDisplay.gameObject.SetActive(true);
    }

    /// <summary>
    /// Creates the display only once while active. Turning it off plays the select tween and
    /// destroys the display.
    /// </summary>
    protected virtual void SetFinishedDisplay(bool setActive)
    {
        if (setActive)
        {
            if (finishedDisplay == null)
            {
                finishedDisplay = ObjectInfoDisplayManager.CreateProductionFinishedDisplay(transform);
                finishedDisplay.ChangeButtonEvent(new EventDelegate(Action));
                finishedDisplay.SetMoveAction(new Vector3(0, 1.25f, 0), 1f, false);

                UpdatePins();
            }
        }
        else
        {
            if (finishedDisplay != null)
            {
                PlayTween();
                ObjectInfoDisplayManager.DestroyDisplay(finishedDisplay);
            }
        }
    }

    protected virtual void SetupConstructionZone()
    {
        BuildingMeshRenderers = new List<Renderer>();
        // Collects renderers from children, including inactive ones, and then adds MeshRenderers
        // from this object and its parents. All of them are hidden until EndConstruction.
        GetComponentsInChildren(true, BuildingMeshRenderers);
        BuildingMeshRenderers.AddRange(GetComponentsInParent<MeshRenderer>());

        foreach (var childRenderer in BuildingMeshRenderers)
            childRenderer.enabled = false;

        BuildingManager.AddConstruction(this);

        IsEnabled = UnderConstruction = true;

        //- Create construction lot
        if (data.Size == new Vector2(2, 2))
            constructionZone = Instantiate(BuildingManager.BuildingSitePrefab2x2, transform.position, transform.rotation);
        else if (data.Size == new Vector2(3, 2))
            constructionZone = Instantiate(BuildingManager.BuildingSitePrefab3x2, transform.position, transform.rotation);

        if (constructionZone != null)
            constructionZone.transform.parent = transform;

        //- Add timer sign
        ConstructionDisplay = ObjectInfoDisplayManager.CreateConstructionDisplay(transform);
        // The timer runs for ConstructionTime truncated to whole seconds and then calls
        // ConstructionTimerEnded.
        ConstructionDisplay.ChangeTimer((int) data.ConstructionTime,
            new EventDelegate(ConstructionTimerEnded));
        ConstructionDisplay.SetMoveAction(new Vector3(0, 1.25f, 0), 1f, false);
        ConstructionDisplay.ChangeButtonEvent(new EventDelegate(Action));

        ConstructionTimerExpired = false;

        UpdatePins();
    }

    protected virtual void UpdatePins()
    {
        if (ActualDisplay == null)
            return;

        // Can only hide the display, never show it; showing again is left to OnEnable, which
        // checks TotallyDisabled.
        ActualDisplay.TotallyDisabled = !_enablePins;
        ActualDisplay.gameObject.SetActive(ActualDisplay.gameObject.activeSelf && _enablePins);
    }

    protected void UpdatePositionIngame()
    {
        if (UseStaticPosition == false)
        {
            // An odd rotation turns the footprint 90 degrees, so the x and y half-sizes swap.
            // Example: Coords (4,6), Size (3,2) and Rotation 1 give offsets 1 and 1.5, a position
            // of (5, y, 7.5) and a yaw of 90. With Rotation 0 the position is (5.5, y, 7). The
            // current height is kept.
            var xOff = data.Rotation % 2 == 0 ? data.Size.x * 0.5f : data.Size.y * 0.5f;
            var yOff = data.Rotation % 2 == 0 ? data.Size.y * 0.5f : data.Size.x * 0.5f;

            transform.position = new Vector3(data.Coords.x + xOff, transform.position.y, data.Coords.y + yOff);

            transform.eulerAngles = new Vector3(0, data.Rotation * 90, 0);
        }
        else
        {
            transform.position = StaticWorldPosition;
            transform.eulerAngles = new Vector3(0, StaticYAxeEuler, 0);
        }
    }

    /// <summary>
    /// Loops until StopLoopTween stops it or the object is disabled, replaying the tween every
    /// loopTweenTimer seconds.
    /// </summary>
    IEnumerator PlayLoopTweenCoroutine()
    {
        while (true)
        {
            PlayTween();

            if (GameManager.GameInitialized && NoSoundWobble == false)
                AudioManager.PlaySound(AudioManager.Instance.SoundWobble);
            yield return new WaitForSeconds(loopTweenTimer);
        }
    }

    public enum BuildingActionState
    {
        Production,
        Shop,
        Extend,
        Task,
        Truck
    }
}
