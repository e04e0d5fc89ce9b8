/*
 * Runs a dolphin show feature from unlock to reward collection and keeps it in step with the
 * server. Reaching a visitor threshold requests the show. Server data then enters through
 * OnInitialize and SetupShow, which set the unlock and renovation flags, the current show and the
 * two goods to deliver before Setup builds the teaser, building and construction site. Player
 * actions mostly send network requests, and the replies come back through the On… and Offer…
 * methods, which update the same shared fields. Starting a show runs a coroutine that spawns
 * visitors, and collecting each of them ends in a request for the next show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class DolphinShowManager : MonoBehaviour
{
    /// <summary>
    /// Visitor total at or above which GameManagerOnIncreaseVisitors requests the show from the
    /// server and opens the teaser alert.
    /// </summary>
    public static int MinimumVisitorForStart = 50;

    #region Variables

    // Flipper
    public DolphinShow CurrentShow;
    /// <summary>
    /// Set in Awake to the manager that woke most recently; the static property and several methods
    /// reach state through it, so Awake must run first.
    /// </summary>
    public static DolphinShowManager Instance;
    /// <summary>
    /// Delivered count of good A that ReadyForStart compares with ItemNeededA.Amount. DeliverItems
    /// adds to it, while SetupShow, OnDelivered and DeliverItemsForPremium overwrite it.
    /// </summary>
    public int ItemNeededADeliverCount;
    /// <summary>
    /// These goods and amounts hold only until SetupShow replaces them with the first two entries
    /// of the server's items array.
    /// </summary>
    public ProductionManager.Item ItemNeededA = new ProductionManager.Item {ID = 4, Amount = 76};
    public ProductionManager.Item ItemNeededB = new ProductionManager.Item {ID = 106, Amount = 23};
    public int ItemNeededBDeliverCount = 6;
    public bool ShowIsPlaying;
    public bool Unlocked;
    /// <summary>
    /// Created once by SetupBuilding from _flipperPrefab; PlayShowSequence, ShowSequence and
    /// AfterShow use it without a null check, so SetupBuilding must have created it first.
    /// </summary>
    private Dolphin _flipper;
    [SerializeField] private Dolphin _flipperPrefab;
    /// <summary>
    /// Seconds offered by the last extend-price reply; OnExtendTime adds them to the show timeout
    /// once the server confirms.
    /// </summary>
    private float _timeIncrease;
    [SerializeField] private UIButtonSkip buttonSkip;
    /// <summary>
    /// Visitors of the current show: ShowSequence clears and refills it, SetupShow adds respawned
    /// collectors, and CollectRewardPart removes them, starting the after-show camera move when it
    /// empties.
    /// </summary>
    private readonly List<BuildingCharacter> showVisitors = new List<BuildingCharacter>();

    /// <summary>
    /// When set, OnClickTeaser opens the generic teaser popup instead of the building flow.
    /// </summary>
    public bool DeactivateThisFeatureCompletely;

    // Renovation
    public List<ProductionManager.Item> RenovationItemCosts = new List<ProductionManager.Item>();

    public int RenovationMoney = 50;

    [SerializeField] private GameObject deSpawnEffectPrefab;

    /// <summary>
    /// Set by SkipShow from the skip button; ShowSequence checks it before each act and jumps to
    /// the closing part once it is true.
    /// </summary>
    [SerializeField] private bool skipShow;

    [SerializeField] private GameObject spawnEffectPrefab;

    public bool RenovationStarted;

    #region Sounds

    [SerializeField] public List<AudioClip> SoundSpawnVisitor = new List<AudioClip>();
    [SerializeField] public AudioClip SoundDeSpawnVisitor;
    [SerializeField] public AudioClip SoundShowEnded;
    [SerializeField] public AudioClip SoundShowStarted;

    #endregion

    #endregion

    #region properties

    /// <summary>
    /// True only while the show is unlocked and renovated, both goods are not yet complete, and a
    /// current unfinished show exists. It reads Instance, so Awake must have run.
    /// </summary>
    public static bool IsShowUnlockedAndCollectingItems
    {
        get
        {
            return Instance.Unlocked && Instance.RenovationEnded && Instance.RenovationFinished &&
                   !Instance.ReadyForStart && Instance.CurrentShow != null && !Instance.CurrentShow.ShowStatus.Finished;
        }
    }

    /// <summary>
    /// Both goods must reach their amounts; with A at 76 of 76 but B at 6 of 23 it is still false.
    /// </summary>
    public bool ReadyForStart
    {
        get { return ItemNeededADeliverCount >= ItemNeededA.Amount && ItemNeededBDeliverCount >= ItemNeededB.Amount; }
    }

    #endregion

    #region Actions

    /// <summary>
    /// Adds to the local counts before any server reply; OnDelivered later overwrites them with the
    /// server's totals. Zero amounts fly nothing but are still sent, and dolphin act 2 plays before
    /// the dolphin returns to idle.
    /// </summary>
    public void DeliverItems(int itemACount, int itemBCount)
    {
        ItemNeededADeliverCount += itemACount;
        ItemNeededBDeliverCount += itemBCount;

        if (itemACount > 0)
            ProductionManager.FlyItemsToBuilding(ItemNeededA.ID, itemACount, BuildingDolphinShow.Instance,
                BuildingDolphinShow.Instance.InterfacePositionInfoDisplay);

        if (itemBCount > 0)
            ProductionManager.FlyItemsToBuilding(ItemNeededB.ID, itemBCount, BuildingDolphinShow.Instance,
                BuildingDolphinShow.Instance.InterfacePositionInfoDisplay);

        PlayShowSequence(2, true);

        NetworkRequests.DeliverItems(new ProductionManager.Item { Amount = itemACount, ID = ItemNeededA.ID },
            new ProductionManager.Item { Amount = itemBCount, ID = ItemNeededB.ID });
    }

    /// <summary>
    /// Only asks for the price; the reply arrives through OnGetExtendPrice.
    /// </summary>
    public void ClickExtendTime()
    {
        NetworkRequests.GetDolphinShowExtendTimePrice();
    }

    /// <summary>
    /// Runs the teaser, building and renovation setup in that order, all three reading the flags
    /// that OnInitialize has just set.
    /// </summary>
    public void Setup()
    {
        Instance.SetupTeaser();
        Instance.SetupBuilding();
        Instance.SetupRenovation();
    }

    /// <summary>
    /// Marks the show finished with nothing rewarded, so OnClickBuilding ignores clicks until all
    /// visitors are collected, then hides the pins and timer and runs the show on Instance.
    /// </summary>
    public void StartShow()
    {
        CurrentShow.ShowStatus.Rewarded = 0;
        CurrentShow.ShowStatus.Finished = true;

        BuildingDolphinShow.Instance.HideTimer();
        BuildingDolphinShow.Instance.HideReadyPin();
        BuildingDolphinShow.Instance.HideFinishedPin();

        Instance.StartCoroutine(Instance.ShowSequence());
    }

    #endregion

    #region GameCycle

    /// <summary>
    /// Resets the flags before server data arrives; removing the handler before adding it keeps
    /// this instance subscribed at most once.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        Unlocked = false;
        RenovationStarted = false;
        RenovationFinished = false;

        GameManager.OnIncreaseVisitors -= GameManagerOnIncreaseVisitors;
        GameManager.OnIncreaseVisitors += GameManagerOnIncreaseVisitors;
    }

    /// <summary>
    /// Fires once: when the new total reaches MinimumVisitorForStart after game initialization it
    /// requests the show, opens the alert and unsubscribes; e.g. 49 does nothing, 50 triggers. Once
    /// the show is unlocked it returns at once.
    /// </summary>
    private void GameManagerOnIncreaseVisitors(int increase, int newVal)
    {
        if (this.Unlocked)
        {
            return;
        }

        if (newVal >= MinimumVisitorForStart && GameManager.GameInitialized)
        {
            NetworkRequests.GetDolphinShow();
            GameManager.GetGUIElement<GUITeaserDolphinShow>().InitializeAlert();

            GameManager.OnIncreaseVisitors -= GameManagerOnIncreaseVisitors;
        }
    }

    #endregion

    #region Renovation

    public int RenovationTime { get; set; }

    /// <summary>
    /// Counts as ended only if renovation started, its remaining time is zero or less, and the
    /// server marked it done.
    /// </summary>
    public bool RenovationEnded
    {
        get { return RenovationStarted && RenovationTime <= 0 && RenovationFinished; }
    }

    public bool RenovationFinished { get; set; }
    public int RenovationPremiumCosts { get; set; }

    #endregion

    #region PlayerLogic

    /// <summary>
    /// Stops idling and reactivates the dolphin before playing, since the show coroutines
    /// deactivate it between stages.
    /// </summary>
    private void PlayShowSequence(int sequenceId, bool idleAfterwards = false)
    {
        _flipper.StopIdle();
        _flipper.gameObject.SetActive(true);
        _flipper.PlaySequence(sequenceId, idleAfterwards);
    }

    /// <summary>
    /// Hides the UI, removes old visitors, blocks clicks and moves the camera, then spawns a
    /// visitor at each waypoint and plays a run of dolphin acts with cheering. It ends by giving
    /// every visitor a collect pin and restoring the UI. Every act is guarded by skipShow, so
    /// skipping jumps straight to the ending.
    /// </summary>
    private IEnumerator ShowSequence()
    {
        ShowIsPlaying = true;

        GameManager.GetGUIElement(typeof(GUIActionBar)).Close();
        GameManager.HideHUDs(true, true, true);

        // Walks backward and rechecks the index, destroying each old visitor a second later; the
        // list itself is cleared at once so new visitors can be added.
        for (int i = showVisitors.Count - 1; i >= 0; i--)
        {
            if (i < showVisitors.Count && showVisitors[i] != null)
            {
                BuildingCharacter visitor = showVisitors[i];

                if (visitor.CollectPIN != null)
                    ObjectInfoDisplayManager.DestroyDisplay(visitor.CollectPIN);

                Destroy(visitor.gameObject, 1f);
            }
        }

        showVisitors.Clear();

        skipShow = false;
        buttonSkip.Show(new EventDelegate(SkipShow));

        GameManager.SetClickBlock(true, true);
        // Looked up by name so its click handlers can be cleared when the show ends.
        GameObject clickBlocker = GameObject.Find("ClickBlocker Transparent 1000");

        CameraController.MoveToPoint(new Vector3(3.6f, 9, -17), new Quaternion(0, 0, 0, 1), 1);
        _flipper.gameObject.SetActive(false);

        yield return new WaitForSeconds(1);

        // Visitors
        BuildingDolphinShow.Instance.visitorWayPoints = BuildingDolphinShow.Instance.visitorWayPoints
            .OrderBy(x => Random.value).ToList();

        foreach (Transform spawnPoint in BuildingDolphinShow.Instance.visitorWayPoints)
        {
            SpawnVisitor(spawnPoint.transform.position);

            var spawnEffect =
                Instantiate(spawnEffectPrefab, spawnPoint.transform.position, new Quaternion(0, 0, 0, 0));

            Destroy(spawnEffect, 5);

            // Range with an int maximum excludes it, so the index fits a non-empty list; for an
            // empty list Range returns 0 and the bound check skips the sound.
            int index = UnityEngine.Random.Range(0, SoundSpawnVisitor.Count);

            if (index < SoundSpawnVisitor.Count && SoundSpawnVisitor[index] != null)
                AudioManager.PlaySound(SoundSpawnVisitor[index], 1.0f, false);

            yield return new WaitForSeconds(0.2f);
        }

        yield return new WaitForSeconds(1f);

        CameraController.MoveToPoint(new Vector3(-5.97f, 8.5f, -8.55f), Quaternion.Euler(0, 75, 0), 2);

        // Skipping during an act still lets that act's current wait finish; only the acts after it
        // are dropped.
        if (!skipShow)
        {
            PlayShowSequence(1);
            yield return new WaitForSeconds(3f);

            foreach (BuildingCharacter visitor in showVisitors)
                visitor.CheerAnimation();

            yield return new WaitForSeconds(5.5f);
        }

        if (!skipShow)
        {
            PlayShowSequence(2);
            yield return new WaitForSeconds(3f);
        }

        if (!skipShow)
        {
            PlayShowSequence(3);
            yield return new WaitForSeconds(1.5f);
            foreach (BuildingCharacter visitor in showVisitors)
            {
                // Range(0, 2) yields 0 or 1, so each visitor cheers with about even chance.
                if (UnityEngine.Random.Range(0, 2) == 1)
                    visitor.CheerAnimation();
            }

            yield return new WaitForSeconds(1.5f);
        }

        if (!skipShow)
        {
            PlayShowSequence(4);
            yield return new WaitForSeconds(2.7f);
            foreach (BuildingCharacter visitor in showVisitors)
                visitor.CheerAnimation();

            yield return new WaitForSeconds(4.2f);
        }

        if (!skipShow)
        {
            PlayShowSequence(3);
            yield return new WaitForSeconds(3);
        }

        if (!skipShow)
        {
            PlayShowSequence(2);
            yield return new WaitForSeconds(3);
        }

        if (!skipShow)
        {
            PlayShowSequence(5);
            yield return new WaitForSeconds(2.2f);

            foreach (BuildingCharacter visitor in showVisitors)
                visitor.CheerAnimation();

            yield return new WaitForSeconds(5.1f);
        }

        if (!skipShow)
        {
            PlayShowSequence(2);
            yield return new WaitForSeconds(1.5f);
        }

        // The closing part runs whether the show was played through or skipped.
        buttonSkip.Hide();

        CameraController.MoveToPoint(new Vector3(3.6f, 6.4f, -11), new Quaternion(0, 0, 0, 1), 1);

        yield return new WaitForSeconds(1);

        AudioManager.PlaySound(SoundShowEnded, 1f, false);

        foreach (BuildingCharacter visitor in showVisitors)
        {
            visitor.CheerAnimation();
            // CollectRewardPart later destroys these pins one visitor at a time.
            visitor.ShowDolphinShowCollectPIN();
        }

        yield return new WaitForSeconds(1);
        _flipper.gameObject.SetActive(false);

        GameManager.GetGUIElement(typeof(GUIActionBar)).Open();
        GameManager.ShowHUDs();

        // Clears handlers attached to the found click blocker before the click block is lifted.
        if (clickBlocker != null && clickBlocker.GetComponent<UIButton>() != null)
            clickBlocker.GetComponent<UIButton>().onClick.Clear();

        GameManager.SetClickBlock(false, false);

        ShowIsPlaying = false;
    }

    private void SkipShow()
    {
        skipShow = true;

        buttonSkip.Hide();
    }

    /// <summary>
    /// Spawns one visitor at the position facing 180 degrees around Y, adds it to showVisitors and
    /// returns it.
    /// </summary>
    private BuildingCharacter SpawnVisitor(Vector3 spawnPosition)
    {
        // Reseeds Unity's shared generator on every call, which also affects Random calls made
        // elsewhere afterwards.
        UnityEngine.Random.seed = UnityEngine.Random.Range(0, DateTime.Now.Millisecond);

        List<int> commonIndex = new List<int> { 0, 3 };
        List<int> rareIndex = new List<int> { 1, 2 };
        List<int> epicIndex = new List<int> { 4, 5 };

        const int commonVisitorRate = 25;
        const int rareVisitorRate = 50;
        const int epicVisitorRate = 100;

        // Builds a weighted pool of 175 prefab indices: 25 from {0,3}, 50 from {1,2}, 100 from
        // {4,5}. A pick thus lands in {4,5} with chance 100/175, about 57%, in {1,2} about 29%,
        // and in {0,3} about 14%.
        List<int> indices = new List<int>();

        for (int i = 0; i < commonVisitorRate; i++)
            indices.Add(commonIndex[UnityEngine.Random.Range(0, commonIndex.Count)]);

        for (int i = 0; i < rareVisitorRate; i++)
            indices.Add(rareIndex[UnityEngine.Random.Range(0, rareIndex.Count)]);

        for (int i = 0; i < epicVisitorRate; i++)
            indices.Add(epicIndex[UnityEngine.Random.Range(0, epicIndex.Count)]);

        // Shuffling before a uniform random pick leaves those odds unchanged.
        indices = indices.OrderBy(x => Random.value).ToList();
        int luckyVal = indices[UnityEngine.Random.Range(0, indices.Count)];

        GameObject clone =
            Instantiate(
                VisitorManager.instance.characterPrefabs[luckyVal], spawnPosition,
                Quaternion.Euler(0, 180, 0));

        var visitor = clone.GetComponent<BuildingCharacter>();

        // The first argument is the visitor's index in showVisitors at spawn time, so visitors get
        // 0, 1, 2 in spawn order; the last picks a random texture.
        visitor.Initialize(showVisitors.Count, null, null, true, false, false,
            UnityEngine.Random.Range(0, visitor.Textures.Count));

        // Reapplies the spawn position after Initialize and stops the visitor before it is
        // tracked.
        visitor.transform.position = spawnPosition;

        visitor.Stop();
        showVisitors.Add(visitor);

        return visitor;
    }

    #endregion

    #region Setup

    /// <summary>
    /// With the feature deactivated the generic teaser popup opens; otherwise the click goes
    /// through the building flow.
    /// </summary>
    public void OnClickTeaser()
    {
        if (Instance.DeactivateThisFeatureCompletely)
            GameManager.GetGUIElement<GUITeaserPopup>().Initialize(GUITeaserPopup.TeaserType.DolphinShow);
        else
            OnClickBuilding();
    }

    /// <summary>
    /// Counts the show timeout down each fixed step except while visiting a friend; nothing clamps
    /// it at zero.
    /// </summary>
    private void FixedUpdate()
    {
        if (CurrentShow == null || GameManager.ActualVisitedFriendID.HasValue)
            return;

        CurrentShow.ShowStatus.Timeout -= Time.fixedDeltaTime;
    }

    /// <summary>
    /// Parses the server's dolphinStatus and then runs Setup; nothing happens while visiting a
    /// friend or when the key is missing. A missing unlocked key leaves the show locked.
    /// </summary>
    public void OnInitialize(JsonWorkaround.JsonObject data)
    {
        if (!data.ContainsKey("dolphinStatus") || GameManager.ActualVisitedFriendID.HasValue)
            return;

        var dolphinStatus = data.GetObject("dolphinStatus");

        if (dolphinStatus.ContainsKey("unlocked"))
            Unlocked = dolphinStatus.GetBool("unlocked").Value;
        else
            Unlocked = false;

        if (dolphinStatus.ContainsKey("renovation"))
        {
            RenovationStarted = dolphinStatus.GetBool("renovation").Value;

            if (RenovationStarted)
            {
                RenovationTime = dolphinStatus.GetInt("renovationEnd").Value;

                // Show data is applied only once renovationEnd is zero or less; a positive value
                // leaves CurrentShow as it was.
                if (RenovationTime <= 0 && dolphinStatus.ContainsKey("showData"))
                    Instance.SetupShow(dolphinStatus.GetObject("showData"));

                RenovationFinished = dolphinStatus.GetInt("renovation_done").Value == 1;
            }
        }

        Setup();
    }

    /// <summary>
    /// Reads the rewards, items and status sections. The first two items become goods A and B with
    /// their needs and delivered counts, so items must hold at least two entries. CurrentShow is
    /// replaced only when all three sections are present.
    /// </summary>
    public void SetupShow(JsonWorkaround.JsonObject show)
    {
        if (show == null)
            return;

        JsonWorkaround.JsonObject reward = null;
        JsonWorkaround.JsonArray items = null;
        JsonWorkaround.JsonObject status = null;

        List<DolphinShow.Item> dolphinShowItems = new List<DolphinShow.Item>();

        if (show.ContainsKey("rewards"))
            reward = show.GetObject("rewards");

        if (show.ContainsKey("items"))
        {
            items = show.GetArray("items");

            foreach (JsonWorkaround.JsonObject jsonItem in items)
            {
                var item = new DolphinShow.Item
                {
                    ItemId = jsonItem.GetInt("itemID").Value,
                    Have = jsonItem.GetInt("have").Value,
                    Need = jsonItem.GetInt("need").Value
                };

                dolphinShowItems.Add(item);
            }

            ItemNeededA = new ProductionManager.Item {ID = dolphinShowItems[0].ItemId, Amount = dolphinShowItems[0].Need};
            ItemNeededB = new ProductionManager.Item {ID = dolphinShowItems[1].ItemId, Amount = dolphinShowItems[1].Need};
            ItemNeededADeliverCount = dolphinShowItems[0].Have;
            ItemNeededBDeliverCount = dolphinShowItems[1].Have;
        }

        if (show.ContainsKey("status"))
            status = show.GetObject("status");

        if (reward != null && status != null && items != null)
        {
            CurrentShow = new DolphinShow(new DolphinShow.Reward {Money = reward.GetInt("money").Value, Points = reward.GetInt("points").Value}, new DolphinShow.Status
            {
                Finished = status.GetInt("finished").Value == 1,
                Timeout = status.GetDouble("timeout").Value,
                Rewarded = status.GetInt("rewarded").Value
            }, dolphinShowItems.ToArray());
        }

        // A finished show with fewer than 8 rewards respawns the missing collectors; e.g. Rewarded
        // 3 spawns 5 visitors at the first 5 waypoints, each with a pin, so at least that many
        // waypoints are needed. An unfinished show gets the ready pin instead.
        if (CurrentShow.ShowStatus.Rewarded < 8 && CurrentShow.ShowStatus.Finished)
        {
            for (int j = 0; j < 8 - CurrentShow.ShowStatus.Rewarded; j++)
            {
                SpawnVisitor(BuildingDolphinShow.Instance.visitorWayPoints[j].position).ShowDolphinShowCollectPIN();
            }
        }
        else if (!CurrentShow.ShowStatus.Finished)
        {
            BuildingDolphinShow.Instance.ShowReadyPin();
        }
        else
        {
            BuildingDolphinShow.Instance.HideReadyPin();
        }
    }

    /// <summary>
    /// Sets the building's look: Finished after renovation, Unfinished when only unlocked,
    /// otherwise Teaser. The rest needs a current show and is skipped during visits.
    /// </summary>
    private void SetupBuilding()
    {
        BuildingDolphinShow.Instance.SetBuildingRenovated(RenovationFinished
            ? BuildingDolphinShow.BuildingStatus.Finished
            : (Unlocked ? BuildingDolphinShow.BuildingStatus.Unfinished : BuildingDolphinShow.BuildingStatus.Teaser));

        if (CurrentShow == null || GameManager.ActualVisitedFriendID.HasValue)
            return;

        // The dolphin is created once and reused; later setups only send it back to idle at the
        // same spot.
        if (_flipper == null)
            _flipper = Instantiate(_flipperPrefab, new Vector3(3.74f, -1, -7.27f), Quaternion.Euler(0, 0, 0));

        _flipper.Idle(new Vector3(3.74f, -1, -7.27f), 0.8f);

        // A finished show with 8 or more rewards is on cooldown, so the building shows the
        // remaining timeout. Otherwise the timer is hidden, and an unfinished show gets the action
        // timer with its timeout.
        if (CurrentShow.ShowStatus.Finished && CurrentShow.ShowStatus.Rewarded >= 8)
        {
            BuildingDolphinShow.Instance.SetCooldonwTimer(CurrentShow.ShowStatus.Timeout);
        }
        else
        {
            BuildingDolphinShow.Instance.HideTimer();

            if (!CurrentShow.ShowStatus.Finished)
                BuildingDolphinShow.Instance.SetActionTimer(CurrentShow.ShowStatus.Timeout);
        }
    }

    /// <summary>
    /// Shows the teaser, then hides it again once an unlocked show's renovation has ended or while
    /// visiting a friend. Throws if the scene has no DolphinTeaser.
    /// </summary>
    void SetupTeaser()
    {
        DolphinTeaser teaser = FindObjectOfType<DolphinTeaser>();

        if (teaser == null)
            throw new Exception("Forgot to place dolphin show teaser!");

        teaser.Show();

        if ((Unlocked && RenovationEnded) || GameManager.ActualVisitedFriendID.HasValue) //from visit
            teaser.Hide();
    }

    /// <summary>
    /// Routes a building click by stage: teaser while locked, renovation costs before renovation
    /// starts, nothing while collectors remain, the cooldown-skip price after a fully rewarded
    /// show, and GUIDolphinShow for a running show.
    /// </summary>
    public void OnClickBuilding()
    {
        if (!Unlocked)
        {
            GameManager.GetGUIElement<GUITeaserDolphinShow>().InitializeTeaser();
            return;
        }

        if (!RenovationStarted)
        {
            GetRenovationCosts();
            return;
        }

        // && binds tighter than ||, so this returns when there is no show, or when it is finished
        // with fewer than 8 rewards.
        if (CurrentShow == null || CurrentShow.ShowStatus.Rewarded < 8 && CurrentShow.ShowStatus.Finished)
            return;

        if (CurrentShow.ShowStatus.Finished)
            NetworkRequests.GetSkipDolphinShowTimerCoinPrice();
        else
            GameManager.GetGUIElement<GUIDolphinShow>().Initialize();
    }

    #endregion

    #region ExtendTime

    /// <summary>
    /// Reply to ClickExtendTime; keeps the offered seconds for OnExtendTime.
    /// </summary>
    public void OnGetExtendPrice(int price, int time)
    {
        GameManager.GetGUIElement<GUIDolphinShowExtendTime>().Initialize(price, time);
        _timeIncrease = time;
    }

    public void ExtendTime()
    {
        NetworkRequests.ExtendDolphinShowTime();
    }

    /// <summary>
    /// Confirmation of ExtendTime: adds the stored seconds to the timeout and reopens
    /// GUIDolphinShow.
    /// </summary>
    public void OnExtendTime()
    {
        CurrentShow.ShowStatus.Timeout += _timeIncrease;
        GameManager.GetGUIElement<GUIDolphinShow>().Initialize();
    }

    #endregion

    #region Actions

    /// <summary>
    /// Only requests the server's price for filling this good.
    /// </summary>
    public void FillItemCompletly(ProductionManager.Item item)
    {
        NetworkRequests.GetFillForCoinsPrice(item.ID);
    }

    /// <summary>
    /// Removes one collecting visitor: its pin goes, it cheers, an effect and two sounds play, it
    /// is destroyed, and one reward collection is reported. When the last one is gone the camera
    /// centers on the building, and AfterShow runs once tracking ends.
    /// </summary>
    public void CollectRewardPart(BuildingCharacter visitor)
    {
        ObjectInfoDisplayManager.DestroyDisplay(visitor.CollectPIN);

        visitor.CheerAnimation();

        var clone =
            Instantiate(Instance.deSpawnEffectPrefab, visitor.transform.position + new Vector3(0, 0.4f, -0.2f),
                new Quaternion(0, 0, 0, 0));

        AudioManager.PlaySound(
            Instance.SoundSpawnVisitor[UnityEngine.Random.Range(0, Instance.SoundSpawnVisitor.Count)], 1.0f,
            false);
        AudioManager.PlaySound(Instance.SoundDeSpawnVisitor, 1.0f, false);
        Destroy(visitor.gameObject);
        Destroy(clone, 5);

        NetworkRequests.CollectDolphinShowReward();
        showVisitors.Remove(visitor);

        if (showVisitors.Count == 0)
        {
            // Removing before adding keeps a single listener if this runs more than once.
            CameraController.OnTrackingEnd.RemoveListener(OnCameraTrackingEnd);
            CameraController.OnTrackingEnd.AddListener(OnCameraTrackingEnd);
            CameraController.CenterOnPoint(BuildingDolphinShow.Instance.transform.position.xz());
        }
    }

    private void OnCameraTrackingEnd()
    {
        StartCoroutine(AfterShow());
    }

    /// <summary>
    /// Disables the building, plays act 2, waits 3 seconds, returns the camera to its stored
    /// position and requests the next show.
    /// </summary>
    private IEnumerator AfterShow()
    {
        BuildingDolphinShow.Instance.IsEnabled = false;
        _flipper.gameObject.SetActive(true);

        PlayShowSequence(2);
        yield return new WaitForSeconds(3);
        CameraController.MoveToStoredPosition(0.5f);
        BuildingDolphinShow.Instance.IsEnabled = false;
        NetworkRequests.GetDolphinShow();
    }

    /// <summary>
    /// Reply after skipping the cooldown: plays the building's scale tween and reapplies the
    /// returned status through OnInitialize.
    /// </summary>
    public void OnSkipCooldown(JsonWorkaround.JsonObject data)
    {
        BuildingDolphinShow.Instance.GetComponent<TweenScale>().PlayForward();
        OnInitialize(data);
    }

    /// <summary>
    /// Expects exactly two ints, item id then amount; a null array or another length does nothing.
    /// The matching good is set to fully delivered locally and flown to the building, while an
    /// unknown id only sends the request.
    /// </summary>
    public void DeliverItemsForPremium(params object[] parameter)
    {
        if (parameter == null)
            return;

        if (parameter.Length != 2)
            return;

        int itemId = (int) parameter[0];
        int amount = (int) parameter[1];

        if (itemId == ItemNeededA.ID)
        {
            ItemNeededADeliverCount = ItemNeededA.Amount;
            ProductionManager.FlyItemsToBuilding(ItemNeededA.ID, amount, BuildingDolphinShow.Instance,
                BuildingDolphinShow.Instance.InterfacePositionInfoDisplay);
        }
        else if (itemId == ItemNeededB.ID)
        {
            ItemNeededBDeliverCount = ItemNeededB.Amount;
            ProductionManager.FlyItemsToBuilding(ItemNeededB.ID, amount, BuildingDolphinShow.Instance,
                BuildingDolphinShow.Instance.InterfacePositionInfoDisplay);
        }

        NetworkRequests.DeliverShowItemForCoins(itemId);
    }

    #endregion

    #region Renovation

    /// <summary>
    /// Only an unlocked renovation that has started but not ended sets the building up under
    /// construction, with RenovationTime as construction time and size 1 by 1 at its own x and z.
    /// The world position is saved before Initialize and restored after it.
    /// </summary>
    private void SetupRenovation()
    {
        if (!Unlocked)
            return;

        if (RenovationStarted)
        {
            if (!RenovationEnded)
            {
                Vector3 buildingPos = BuildingDolphinShow.Instance.transform.position;

                BuildingDolphinShow.Instance.Initialize(
                    new BuildingManager.BuildingData
                    {
                        ConstructionTime = RenovationTime,
                        UnderConstruction = true,
                        Size = new Vector2(1, 1),
                        Coords = new Vector2(BuildingDolphinShow.Instance.transform.position.x,
                            BuildingDolphinShow.Instance.transform.position.z)
                    }, FindObjectOfType<DolphinTeaser>());

                BuildingDolphinShow.Instance.transform.position = buildingPos;
            }
        }
    }

    /// <summary>
    /// Sets the flag before the server answers; OnBoughtRenovation sets it again and builds the
    /// construction site.
    /// </summary>
    public void BuyRenovation()
    {
        RenovationStarted = true;
        NetworkRequests.BuyDolphinShowRenovation(false);
    }

    private void GetRenovationCosts()
    {
        NetworkRequests.GetDolphinShowRenovationCosts();
    }

    public void BuyRenovationWithPremium()
    {
        NetworkRequests.BuyDolphinShowRenovation(true);
    }

    public void OnBoughtRenovation()
    {
        RenovationStarted = true;
        Instance.SetupRenovation();
    }

    public void ShowSkipRenovation()
    {
        NetworkRequests.GetSkipRenovationPrice();
    }

    public void OnSkipRenovationTime()
    {
        NetworkRequests.SkipDolphinRenovationTime();
    }

    /// <summary>
    /// Must be run with StartCoroutine to have any effect. A delay whose absolute value is at most
    /// 0.01 skips the wait, so the finish request goes out at once.
    /// </summary>
    public IEnumerator FinishRenovation(float waitSecondsToFinish = 0)
    {
        if (Math.Abs(waitSecondsToFinish) > 0.01f)
            yield return new WaitForSeconds(waitSecondsToFinish);

        NetworkRequests.FinishDolphinRenovation();
    }

    #endregion

    #region Server replies

    /// <summary>
    /// Price of the latest popup; CanPayOfferedPrice checks against it, so a newer offer replaces
    /// the older one's price.
    /// </summary>
    private int _offeredPremiumPrice;
    /// <summary>
    /// Good and amount kept by OfferFillForPremium until the player answers yes.
    /// </summary>
    private int _premiumFillItemId;
    private int _premiumFillAmount;

    /// <summary>
    /// Takes the server's count of a delivered good. Once both goods are in, the finished pin
    /// offers to start the show.
    /// </summary>
    public void OnDelivered(int itemId, int have)
    {
        if (itemId == ItemNeededA.ID)
            ItemNeededADeliverCount = have;
        else if (itemId == ItemNeededB.ID)
            ItemNeededBDeliverCount = have;

        // The finished pin appears only for an existing unfinished show once both counts reach
        // their amounts.
        if (CurrentShow != null && !CurrentShow.ShowStatus.Finished && ReadyForStart)
            BuildingDolphinShow.Instance.ShowFinishedPin();
    }

    /// <summary>
    /// Asks whether to fill a good for diamonds; amount is what flies to the tank when the player
    /// agrees.
    /// </summary>
    public void OfferFillForPremium(int itemId, int amount, int price)
    {
        _premiumFillItemId = itemId;
        _premiumFillAmount = amount;
        OfferForPremium("popup_dolphinShowFillForPremium", price, "DeliverOfferedItemsForPremium");
    }

    public void OfferSkipRenovation(int price)
    {
        OfferForPremium("popup_dolphinShowSkipRenovation", price, "SkipRenovationForPremium");
    }

    public void OfferSkipCooldown(int price)
    {
        OfferForPremium("popup_dolphinShowSkipCooldown", price, "SkipCooldownForPremium");
    }

    /// <summary>
    /// The tank could not be renovated with items and money; offers the renovation for diamonds.
    /// </summary>
    public void OfferRenovationForPremium(int price)
    {
        // Kept in RenovationPremiumCosts as well as in the offered price.
        RenovationPremiumCosts = price;
        OfferForPremium("popup_dolphinShowRenovateForPremium", price, "RenovateForPremium");
    }

    /// <summary>
    /// A yes/no popup whose text names the diamond price (%%VARIABLE%%); yes calls the named
    /// method of this manager.
    /// </summary>
    private void OfferForPremium(string translationKey, int price, string methodName)
    {
        // The price is stored before the popup opens so the yes handler can check it.
        _offeredPremiumPrice = price;
        PopupManager.NewPopup(TranslationManager.GetTranslation(translationKey).Replace("%%VARIABLE%%", price.ToString()),
            new PopupManager.PopupButton(TranslationManager.GetTranslation("Yes"), this, methodName),
            new PopupManager.PopupButton(TranslationManager.GetTranslation("No")));
    }

    /// <summary>
    /// The offered price is checked against the player's diamonds before anything is sent.
    /// </summary>
    private bool CanPayOfferedPrice()
    {
        // Compares with the player's Coins; when short it opens the not-enough-currency window and
        // nothing is sent.
        if (GameManager.Player.Coins >= _offeredPremiumPrice)
            return true;

        GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
        return false;
    }

    /// <summary>
    /// This and each yes handler below act only after the price check passes.
    /// </summary>
    public void DeliverOfferedItemsForPremium()
    {
        if (CanPayOfferedPrice())
            DeliverItemsForPremium(_premiumFillItemId, _premiumFillAmount);
    }

    public void SkipRenovationForPremium()
    {
        if (CanPayOfferedPrice())
            OnSkipRenovationTime();
    }

    public void SkipCooldownForPremium()
    {
        if (CanPayOfferedPrice())
            NetworkRequests.SkipDolphinShowCooldown();
    }

    /// <summary>
    /// Sets RenovationStarted before the premium purchase request is sent.
    /// </summary>
    public void RenovateForPremium()
    {
        if (CanPayOfferedPrice())
        {
            RenovationStarted = true;
            BuyRenovationWithPremium();
        }
    }

    #endregion

    /// <summary>
    /// Server show data: the goods to deliver, the reward, and the status that drives pins, timers
    /// and collection.
    /// </summary>
    public class DolphinShow
    {
        public Item[] ShowItems;
        public Reward ShowReward;
        public Status ShowStatus;

        public DolphinShow(Reward reward, Status status, params Item[] showItems)
        {
            ShowStatus = status;
            ShowReward = reward;
            ShowItems = showItems;
        }

        #region ShowStruct

        public struct Item
        {
            public int ItemId;
            public int Have;
            public int Need;
        }

        public struct Reward
        {
            public int Money;
            public int Points;
        }

        /// <summary>
        /// Finished turns true when the show is played; Timeout is seconds left, counted down by
        /// FixedUpdate; Rewarded counts collected visitors, and 8 ends the collecting stage.
        /// </summary>
        public struct Status
        {
            public bool Finished;
            public double Timeout;
            public int Rewarded;
        }

        #endregion
    }
}
