/*
 * Spawns and tracks circus visitors in four static lists: server customers with item needs,
 * confetti customers, and decorative visitors entering or leaving. FixedUpdate runs deadline
 * timers: customer and confetti fetches every 120 s when no friend is being visited, pin refreshes
 * every 5 s, and decorative spawns every 5 to 14 s up to six per direction. Server data returns
 * through AddCharacterWithNeed and AddConfettiCharacter, and the pin callbacks pay out and send
 * the visitor away. On each scene load Reset destroys every visitor and rearms the timers.
 */
using System.Linq;
using System.Collections.Generic;
using Circus.Dialogs;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public class VisitorManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; every static method reaches instance state through it.
    /// </summary>
    public static VisitorManager instance;

    public static List<BuildingCharacter> activeCharacter = new List<BuildingCharacter>();
    public static List<BuildingCharacter> activeConfettiCharacter = new List<BuildingCharacter>();

    public static List<BuildingCharacter> activeCircusVisitorEntering = new List<BuildingCharacter>();
    public static List<BuildingCharacter> activeCircusVisitorLeaving = new List<BuildingCharacter>();
    /// <summary>
    /// Children of WaitingWaypointsRootGameobject, not including the root itself.
    /// </summary>
    public static List<Transform> PathRandomPoints;

    public List<GameObject> characterPrefabs;
    public List<Transform> EnteringCircusWaypoints;
    public List<Transform> LeavingCircusWaypoints;
    public Transform WaitingWaypointsRootGameobject;

    /// <summary>
    /// Allows one easter-egg texture variant on a decorative visitor; ClickEasterEgg clears it.
    /// </summary>
    public bool SpawnGirlWithRedShirt;
    /// <summary>
    /// While true, FixedUpdate still fetches from the server but skips pin refreshes and decorative
    /// spawns.
    /// </summary>
    private bool allHidden;
    private readonly bool canSpawnDummies = true;
    public static bool Initialized = false;
    /// <summary>
    /// Upper limit for each of the entering and leaving decorative lists.
    /// </summary>
    private int maxCountDummyVisitor = 6;
    /// <summary>
    /// Each timer holds a Time.time deadline; -1 makes it due on the next FixedUpdate.
    /// </summary>
    private float updateCircusVisitorLeavingTimer = -1;
    private float updateFetchConfettiVisitorTimer = -1;
    private float updateFetchVisitorTimer = -1;
    private float updateItemAvailabilityTimer = -1;
    private float updateNewCircusVisitorTimer = -1;

    [SerializeField]
    private AudioClip serveCustomerSound;

    /// <summary>
    /// One-shot: the first call while the flag is set clears it, notifies the server and returns
    /// true; later calls return false.
    /// </summary>
    public static bool ClickEasterEgg()
    {
        if (instance.SpawnGirlWithRedShirt)
        {
            instance.SpawnGirlWithRedShirt = false;
            NetworkRequests.ClickEasterEgg();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Applies a served-customer result. Unknown or disabled characters are ignored, and zero
    /// amounts are skipped. Resetting the availability timer to 0 refreshes all pins on the next
    /// FixedUpdate.
    /// </summary>
    public static void ActivatePinCallback(int characterID, int money, int coins)
    {
        var character = activeCharacter.Find(obj => obj.CharacterID == characterID);

        if (character == null || !character.IsEnabled)
            return;

        if (money != 0)
            GameManager.SetMoney(money);
        if (coins != 0)
            GameManager.SetCoins(coins);

        character.WalkAway();
        instance.updateItemAvailabilityTimer = 0;
        TradingManager.UpdateCustomerDeliveryCheck();
        AudioManager.PlaySound(instance.serveCustomerSound);
    }

    public static void ActivateConfettiPinCallback(int characterID, int confettiGain)
    {
        var character = activeConfettiCharacter.Find(obj => obj.CharacterID == characterID);

        if (character == null || !character.IsEnabled)
            return;

        GameManager.AddConfetti(confettiGain, character.transform);
        character.WalkAway();
        AudioManager.PlaySound(AudioManager.Instance.SoundConfettiAdded);
    }

    public static void AddCharacterWithNeed(ProductionManager.Item itemNeed, ProductionManager.Item toppingItemNeed, int characterID, int characterModelID)
    {
        // Ignores a model ID past the prefab list (Count < characterModelID + 1), a null prefab,
        // or a CharacterID that is already active.
        if (instance.characterPrefabs == null || instance.characterPrefabs.Count < characterModelID + 1
            || instance.characterPrefabs[characterModelID] == null
            || activeCharacter.Find(obj => obj.CharacterID == characterID))
            return;
        var character = Instantiate(instance.characterPrefabs[characterModelID],
                                                instance.EnteringCircusWaypoints[0].position,
                                                Quaternion.Euler(0, 180, 0));

        var visitor = character.GetComponent<BuildingCharacter>();

        // Seeding with characterID makes the texture variant the same every time this character is
        // spawned.
        UnityEngine.Random.seed = characterID;
        var modelVariant = UnityEngine.Random.Range(0, visitor.Textures.Count);
        // Variant 3 of model 4 is the easter-egg look granted in AddSimpleCircusVisitor; here it
        // is mapped to variant 0.
        if (characterModelID == 4 && modelVariant == 3)
            modelVariant = 0;
        // Visitors spawned before Initialized or during a tutorial start already in the circus
        // (alreadyInCircus).
        visitor.Initialize(characterID, itemNeed, toppingItemNeed, !Initialized || Circus.Tutorials.TutorialManager.InTutorial, textureIndex: modelVariant);

        activeCharacter.Add(visitor);
    }

    public static void AddConfettiCharacter(int characterID, int characterModelID)
    {
        // Same guards as AddCharacterWithNeed, checked against the confetti list.
        if (instance.characterPrefabs == null || instance.characterPrefabs.Count < characterModelID + 1
            || instance.characterPrefabs[characterModelID] == null
            || activeConfettiCharacter.Find(obj => obj.CharacterID == characterID))
            return;
        var character = Instantiate(instance.characterPrefabs[characterModelID],
                                                instance.EnteringCircusWaypoints[0].position,
                                                Quaternion.Euler(0, 180, 0));

        var visitor = character.GetComponent<BuildingCharacter>();

        UnityEngine.Random.seed = characterID;
        var modelVariant = UnityEngine.Random.Range(0, visitor.Textures.Count);
        if (characterModelID == 4 && modelVariant == 3)
            modelVariant = 0;
        visitor.InitializeConfettiCharacter(characterID, modelVariant, !Initialized);

        activeConfettiCharacter.Add(visitor);
    }

    /// <summary>
    /// Builds a weighted pool: 25 picks from models 0/3, 50 from 1/2 and 100 from 4/5. It shuffles
    /// the pool and takes one entry, so models 4 or 5 come out with odds of 100 in 175.
    /// </summary>
    public static void AddSimpleCircusVisitor(bool visitorIsLeaving)
    {
        UnityEngine.Random.seed = UnityEngine.Random.Range(0, DateTime.Now.Millisecond);
        List<int> modelID = new List<int>{0, 3};
        List<int> modelIDPoor = new List<int> {1, 2};
        List<int> modelIDWithChild = new List<int> { 4,5 };
        int foreigner = 25;
        int poor = 50;
        int normal = 100;

        List<int> finalModels = new List<int>();

        for(int i = 0; i < foreigner; i++)
            finalModels.Add(modelID[UnityEngine.Random.Range(0, modelID.Count)]);

        for (int i = 0; i < poor; i++)
            finalModels.Add(modelIDPoor[UnityEngine.Random.Range(0, modelID.Count)]);

        for (int i = 0; i < normal; i++)
            finalModels.Add(modelIDWithChild[UnityEngine.Random.Range(0, modelID.Count)]);

        finalModels = finalModels.OrderBy(x => UnityEngine.Random.value).ToList();

        int prefabIndex = finalModels[UnityEngine.Random.Range(0, finalModels.Count)];

        var character = Instantiate(instance.characterPrefabs[prefabIndex],
            visitorIsLeaving ? instance.LeavingCircusWaypoints[0].position : instance.EnteringCircusWaypoints[0].position,
            Quaternion.Euler(0, 180, 0));

        var visitor = character.GetComponent<BuildingCharacter>();

        visitor.GivesEasterEggReward = false;

        // Random ID, used both as the character ID and as the seed for its texture variant.
        int ChildAndParentID = new System.Random().Next(999999);
        UnityEngine.Random.seed = ChildAndParentID;

        var modelVariant = UnityEngine.Random.Range(0, visitor.Textures.Count);
        // The easter-egg variant is kept, and the visitor marked to give the reward, only while
        // the flag is set and no friend is being visited; otherwise it falls back to variant 0.
        if (prefabIndex == 4 && modelVariant == 3)
        {
            if (!instance.SpawnGirlWithRedShirt || GameManager.ActualVisitedFriendID != null)
            {
                modelVariant = 0;
            }
            else if (instance.SpawnGirlWithRedShirt)
            {
                visitor.GivesEasterEggReward = true;
            }
        }
        visitor.Initialize(ChildAndParentID, null, null, false, !visitorIsLeaving, visitorIsLeaving, textureIndex: modelVariant);

        if (!visitorIsLeaving)
            activeCircusVisitorEntering.Add(visitor);
        else
            activeCircusVisitorLeaving.Add(visitor);
    }

    /// <summary>
    /// Hides or shows every visitor in all four lists and sets allHidden, which pauses pin
    /// refreshes and decorative spawns.
    /// </summary>
    public static void HideAllVisitor(bool hide)
    {
        if (hide)
        {
            foreach (BuildingCharacter visitor in activeCharacter)
                if (visitor != null)
                    visitor.Hide(true);

            foreach (BuildingCharacter visitor in activeConfettiCharacter)
                if (visitor != null)
                    visitor.Hide(true);

            foreach (BuildingCharacter visitor in activeCircusVisitorEntering)
                if (visitor != null)
                    visitor.Hide(true);

            foreach (BuildingCharacter visitor in activeCircusVisitorLeaving)
                if (visitor != null)
                    visitor.Hide(true);

            instance.allHidden = true;
        }
        if (!hide)
        {
            foreach (BuildingCharacter visitor in activeCharacter)
                if (visitor != null)
                    visitor.Hide(false);

            foreach (BuildingCharacter visitor in activeConfettiCharacter)
                if (visitor != null)
                    visitor.Hide(false);

            foreach (BuildingCharacter visitor in activeCircusVisitorEntering)
                if (visitor != null)
                    visitor.Hide(false);

            foreach (BuildingCharacter visitor in activeCircusVisitorLeaving)
                if (visitor != null)
                    visitor.Hide(false);

            instance.allHidden = false;
        }
    }

    public static void InstantServeRequest(BuildingCharacter visitor, int diamondCost)
    {
        // The request is sent only when the cost is at most the player's Coins; otherwise the
        // not-enough-currency window opens.
        if (diamondCost <= GameManager.Player.Coins)
            NetworkRequests.ServeCircusCustomersWithPremium(visitor.CharacterID);
        else
            GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
    }

    public static void OpenInstantServePopup(int visitorID, int diamondCost)
    {
        // Does nothing for an unknown or disabled visitor.
        var visitor = activeCharacter.Find(obj => obj.CharacterID == visitorID);
        if (visitor == null || !visitor.IsEnabled)
            return;
        var window = (GUIServeImmediately)GameManager.GetGUIElement(typeof(GUIServeImmediately));
        window.Initialize(visitor, diamondCost);
    }

    /// <summary>
    /// Sets an absolute deadline, e.g. Time.time 30 with 120 seconds gives a fetch at 150.
    /// </summary>
    public static void SetupFetchVisitorTimer(int seconds) { instance.updateFetchVisitorTimer = Time.time + seconds; }

    public static void SetupFetchConfettiVisitorTimer(int seconds)
    {
        instance.updateFetchConfettiVisitorTimer = Time.time + seconds;
    }

    public static void SetVisitorQuality(bool highQuality)
    {
        for (int i = activeCharacter.Count - 1; i >= 0; i--)
            activeCharacter[i].ShadowQuality = highQuality;
        for (int i = activeConfettiCharacter.Count - 1; i >= 0; i--)
            activeConfettiCharacter[i].ShadowQuality = highQuality;
        for (int i = activeCircusVisitorEntering.Count - 1; i >= 0; i--)
            activeCircusVisitorEntering[i].ShadowQuality = highQuality;
        for (int i = activeCircusVisitorLeaving.Count - 1; i >= 0; i--)
            activeCircusVisitorLeaving[i].ShadowQuality = highQuality;
    }

    /// <summary>
    /// A deadline of 0 makes the pin refresh due on the next FixedUpdate.
    /// </summary>
    public static void UpdateItemAvailability() { instance.updateItemAvailabilityTimer = 0; }

    /// <summary>
    /// Only sends the request; the result is applied later through ActivatePinCallback or
    /// ActivateConfettiPinCallback.
    /// </summary>
    public void ActivatePin(BuildingCharacter character)
    {
        if (activeCharacter.Contains(character))
            NetworkRequests.ServeCircusCustomers(character.CharacterID);
        else if (activeConfettiCharacter.Contains(character))
        {
            NetworkRequests.ClickConfettiVisitor(character.CharacterID);
        }
    }

    public void SetVisitorsActive(bool active) { HideAllVisitor(!active); }

    /// <summary>
    /// Affects confetti visitors only and leaves allHidden unchanged.
    /// </summary>
    public void SetConfettiVisitorActive(bool active)
    {
        if (!active)
            foreach (BuildingCharacter visitor in activeConfettiCharacter)
                if (visitor != null)
                    visitor.Hide(true);

        if (active)
            foreach (BuildingCharacter visitor in activeConfettiCharacter)
                if (visitor != null)
                    visitor.Hide(false);
    }

    private void Awake()
    {
        // Removing first keeps this instance from registering Reset twice if Awake runs again.
        SceneManager.sceneLoaded -= Reset;
        SceneManager.sceneLoaded += Reset;
        instance = this;

        // GetComponentsInChildren includes the root transform, so the root is filtered out.
        PathRandomPoints = new List<Transform>(WaitingWaypointsRootGameobject.GetComponentsInChildren<Transform>()).FindAll(obj => obj != (WaitingWaypointsRootGameobject.transform));
    }

    private void FixedUpdate()
    {
        if (!GameManager.GameInitialized)
            return;

        // While a friend is being visited the timer is not rearmed, so the fetch happens on the
        // first tick after the visit ends.
        if (updateFetchVisitorTimer < Time.time)
            if (GameManager.ActualVisitedFriendID == null)
            {
                SetupFetchVisitorTimer(120);
                NetworkRequests.GetCircusCustomers();
            }

        if (updateFetchConfettiVisitorTimer < Time.time)
            if (GameManager.ActualVisitedFriendID == null)
            {
                SetupFetchConfettiVisitorTimer(120);
                NetworkRequests.GetConfettiCustomers();
            }

        // Fetching continues while visitors are hidden; the updates below do not.
        if (allHidden)
            return;

        if (updateItemAvailabilityTimer < Time.time)
        {
            foreach (BuildingCharacter visitor in activeCharacter)
                if (visitor != null)
                    if (visitor.IsEnabled)
                        visitor.ShowPin(visitor.IsItemAvailable(), visitor.IsToppingAvailable());
            // Pins are refreshed again 5 s later, or sooner when UpdateItemAvailability or
            // ActivatePinCallback reset the timer.
            updateItemAvailabilityTimer = Time.time + 5;
        }

        if (updateNewCircusVisitorTimer < Time.time)
            if (activeCircusVisitorEntering.Count < maxCountDummyVisitor)
                if (canSpawnDummies)
                {
                    AddSimpleCircusVisitor(false);
                    // The integer Range overload excludes its maximum, so the next spawn comes 5
                    // to 14 seconds later.
                    updateNewCircusVisitorTimer = Time.time +
                                                  UnityEngine.Random.Range(5, 15);                }

        if (updateCircusVisitorLeavingTimer < Time.time)
            if (activeCircusVisitorLeaving.Count < maxCountDummyVisitor)
                if (canSpawnDummies)
                {
                    AddSimpleCircusVisitor(true);
                    updateCircusVisitorLeavingTimer = Time.time +
                                                      UnityEngine.Random.Range(5, 15);                }
    }

    /// <summary>
    /// Runs on every scene load. It clears Initialized so that customers spawned afterwards start
    /// already in the circus, and destroys and empties all four lists.
    /// </summary>
    private void Reset(Scene scene, LoadSceneMode mode)
    {
        Initialized = false;
        foreach (BuildingCharacter visitor in activeCharacter)
            if (visitor != null)
                Destroy(visitor.gameObject);

        activeCharacter.Clear();

        foreach (BuildingCharacter visitor in activeConfettiCharacter)
            if (visitor != null)
                Destroy(visitor.gameObject);

        activeConfettiCharacter.Clear();

        foreach (BuildingCharacter visitor in activeCircusVisitorEntering)
            if (visitor != null)
                Destroy(visitor.gameObject);

        activeCircusVisitorEntering.Clear();

        foreach (BuildingCharacter visitor in activeCircusVisitorLeaving)
            if (visitor != null)
                Destroy(visitor.gameObject);

        activeCircusVisitorLeaving.Clear();

        updateCircusVisitorLeavingTimer = -1;
        // Unlike the other timers, which become due at once, the customer fetch is pushed 120 s
        // ahead; the confetti fetch timer is left unchanged.
        SetupFetchVisitorTimer(120);
        updateItemAvailabilityTimer = -1;
        updateNewCircusVisitorTimer = -1;
    }
}
