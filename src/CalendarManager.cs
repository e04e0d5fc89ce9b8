/*
 * Keeps the current advent calendar in static state and downloads its background and foreground
 * pictures. It opens the calendar GUI and sends door taps either to a gift request or to a paid
 * opening. Awake must set Instance, and Initialize must store a calendar, before the other static
 * members are used, because they read both. A coroutine downloads the textures and caches them in
 * static properties, so later opens skip the download. A click-block timer, counted down every
 * fixed step, lets GUI code ignore taps for a while after a reward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds all information about the calendar.
/// </summary>
public class CalendarManager : MonoBehaviour {

    /// <summary>
    /// Set for the whole run of the texture coroutine. OpenCalendar checks it so that two downloads
    /// never start at once.
    /// </summary>
    private static bool loadingTextures;
    public static CalendarData ActualCalendar { get; private set; }
    public static Texture2D BackgroundPicture { get; private set; }
    /// <summary>
    /// Only the sign of the timer matters. It keeps falling below zero after it runs out, and that
    /// does no harm.
    /// </summary>
    public static bool ClicksBlocked { get { return Instance.blockClicksTimer > 0f; } }
    public static Texture2D ForegroundPicture { get; private set; }
    public static CalendarManager Instance { get; set; }
    public GameObject CalendarButtonPrefab { get { return calendarButtonPrefab; } }

    private float blockClicksTimer;
    [SerializeField]
    private GameObject calendarButtonPrefab;

    /// <summary>
    /// Replaces the remaining time rather than adding to it. A call of 2 seconds during a 5-second
    /// block shortens the block to 2 seconds.
    /// </summary>
    public static void BlockClicks(float seconds) {
        Instance.blockClicksTimer = seconds;
    }

    public static void FinishReward(int doorIndex, int money, int coins, int experience, List<ProductionManager.Item> items, bool containsStructure) {
        // Blocks taps for 5 seconds while the collected-present overlay shows the reward.
        BlockClicks(5f);
        GameManager.GetGUIElement<GUICalendar>().ShowPresentCollectedOverlay(doorIndex, money, coins, experience, items, containsStructure);
    }
    
    public static void GetReward(CalendarDoorData data) {
        // Today's door asks the server for the gift, and an earlier door offers the paid opening.
        // A door with a higher ID than CurrentDoorID falls through both branches and does nothing.
        if(data.ID == ActualCalendar.CurrentDoorID) {
            NetworkRequests.GetTodaysCalendarGift(ActualCalendar.ID);
        }
        else if(data.ID < ActualCalendar.CurrentDoorID) {
            ((GUIAdventCalendarPremiumOpen)GameManager.GetGUIElement(typeof(GUIAdventCalendarPremiumOpen))).Initialize(data);
        }
    }

    public static void GetRewardForPremium(CalendarDoorData data) {
        // If the player lacks coins, all popups close and the not-enough-currency GUI opens;
        // nothing is spent.
        if(GameManager.Player.Coins < ActualCalendar.PremiumOpenCost) {
            GameManager.ForceCloseAllPopups();
            GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
        }
        else {
            // Coins are taken from the local player before the purchase request is sent.
            GameManager.Player.Coins -= ActualCalendar.PremiumOpenCost;
            NetworkRequests.BuyOldCalendarGift(ActualCalendar.ID, data.ID);
        }
    }

    public static void Initialize(CalendarData calendar) {
        // Players below level 6 return here, before the button is enabled and before
        // ActualCalendar is stored.
        if(GameManager.Player.Level < 6)
            return;
        GUIAdventCalendarButton.EnableButton();
        ActualCalendar = calendar;
        // Starts the download with openCalendar false, so the pictures are cached in advance but
        // the GUI does not open.
        Instance.StartCoroutine(Instance.LoadTexturesCoroutine(false));
    }

    /// <summary>
    /// Does nothing while a load is already running, so a tap during loading opens nothing later; a
    /// finished load clears the flag and allows the next call.
    /// </summary>
    public static void OpenCalendar()
    {
        if (!loadingTextures)
            Instance.StartCoroutine(Instance.LoadTexturesCoroutine());
    }

    void Awake() {
        Instance = this;
    }
    
    void FixedUpdate() {
        // Example: after BlockClicks(5) with a fixed step of 0.02 seconds, clicks stay blocked for
        // 250 fixed updates.
        blockClicksTimer -= Time.fixedDeltaTime;
    }

    IEnumerator LoadTexturesCoroutine(bool openCalendar = true) {
        loadingTextures = true;
        // Each picture is downloaded only while its property is null. A failed download leaves the
        // property null, so the next run tries it again.
        if(BackgroundPicture == null) {
            var wwwBackground = new WWW(NetworkManager.CDN_URL + ActualCalendar.BackgroundPicturePath);
            yield return wwwBackground;

            Texture2D background = wwwBackground.texture;
            if(string.IsNullOrEmpty(wwwBackground.error) && background != null) {
                BackgroundPicture = background;
            }
           
        }

        if(ForegroundPicture == null) {
            var wwwForeground = new WWW(NetworkManager.CDN_URL + ActualCalendar.ForegroundPicturePath);
            yield return wwwForeground;

            Texture2D foreground = wwwForeground.texture;
            if(string.IsNullOrEmpty(wwwForeground.error) && foreground != null) {
                ForegroundPicture = foreground;
            }
        }

        // The GUI opens even when a download failed, so it may show with one or both pictures
        // still null.
        if(openCalendar)
            GameManager.GetGUIElement(typeof(GUICalendar)).Open();

        // The flag is cleared only when the coroutine reaches its end.
        loadingTextures = false;
    }

    /// <summary>
    /// All data that is required for the advent calendar, except of the backgrounds which has to be loaded later.
    /// </summary>
    public class CalendarData {
        public string BackgroundPicturePath { get; set; }
        /// <summary>
        /// GetReward compares door IDs against this value to tell today's door from earlier ones.
        /// </summary>
        public int CurrentDoorID { get; set; }
        public List<CalendarDoorData> Doors { get; set; }
        public string ForegroundPicturePath { get; set; }
        public int ID { get; set; }
        public int Lines { get; set; }
        /// <summary>
        /// Coin price that GetRewardForPremium checks and subtracts.
        /// </summary>
        public int PremiumOpenCost { get; set; }
        public int Rows { get; set; }
        public float TimeRemaining { get; set; }
    }

    /// <summary>
    /// One door of the calendar. Its ID is compared with CalendarData.CurrentDoorID to decide how a
    /// tap on it is handled.
    /// </summary>
    public class CalendarDoorData {
        public int Day { get; set; }
        public int ID { get; set; }
        public bool IsOpen { get; set; }
        public string Month { get; set; }
        public Vector2 Position { get; set; }
        public int Size { get; set; }
    }
}
