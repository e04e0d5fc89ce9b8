/*
 * Runs the circus scene: it logs the player in, sends the startup network requests, waits for them
 * through NetworkManager, and then finishes loading by wiring up payment events, tutorials and
 * popup stacks. Static state such as Player, ActualVisitedFriendID and the current GameState
 * outlives scene reloads. Visiting a friend, returning home and switching accounts all work by
 * changing that state and reloading the active scene; Start then logs in or calls Initialize
 * depending on whether Player is set. InputManager events are routed into Click, Press, Hold, Move
 * and Release, which raycast against layer masks to select, highlight, hold or drag buildings. The
 * Open*Menu methods and CloseCurrentWindow keep exactly one window mode in GameState and also
 * toggle HUD tweens, click blocking and info displays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alvario.Crypto;
using Alvario.Modules.Core;
using Alvario.Modules.CrossPromotion;
using Alvario.Modules.Payment;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Each channel is converted from the 0–255 range to Unity's 0–1 range, so the red channel is
	/// 181/255 ≈ 0.71.
	/// </summary>
	public static readonly Color CircusRed = new Color(181f / 255f, 42f / 255f, 51f / 255f);

	// User ID for Testuser (for Backend)
	public static string TestuserID;

	// Timestamp of the login (unix timestamp) 
	public static Int32 ServerLoginTime = 0;

	/// <summary>
	/// FinishedLoading sets this back to zero and Update adds Time.deltaTime every frame, so it
	/// counts seconds since loading finished.
	/// </summary>
	public static float TimeSinceSceneLoad = 0f;

	/// <summary>
	/// FinishedLoading sets this true at its end. ReturnToCircus and both ChangeAccount methods
	/// clear it before reloading. CloseOpenWindow, the sound helpers and the Escape shortcut all
	/// check it first.
	/// </summary>
	public static bool GameInitialized = false;

	//PlayerData
	[Serializable]
	public class PlayerData
	{
		/// <summary>
		/// The plain fields are assigned directly; only the visitor count and Level have setters
		/// with side effects.
		/// </summary>
		public string Name;
		public int ID;
		public int Money;
		/// <summary>
		/// Changed through SetCoins, which animates with the Diamonds display type, while Money
		/// goes through AddMoney/SetMoney with the Money type.
		/// </summary>
		public int Coins;
		public int Experience;
		public int ExperienceCurrentLevel;
		public int ExperienceNextLevel;
		public int Avatar;
		public bool HasFirstPayment;

		private int _visitors;
		/// <summary>
		/// The setter raises OnIncreaseVisitors with the gain and the new total only when the value
		/// grows and someone is subscribed. Going from 40 to 55 invokes (15, 55); equal or lower
		/// values are stored silently.
		/// </summary>
		public int CircusVisitorCount
		{
			get
			{
				return _visitors;
			}
			set
			{
				// The gain is computed from the old _visitors value, so the event has to be raised
				// before the field is overwritten.
				if (value > _visitors && OnIncreaseVisitors!= null)
				{
					OnIncreaseVisitors.Invoke(value - _visitors, value);
				}
				_visitors = value;
			}
		}

		/// <summary>
		/// -1 marks "never assigned", which lets the Level setter tell the first assignment during
		/// loading apart from a real level-up.
		/// </summary>
		private int playerLevel = -1;
		/// <summary>
		/// On the player's own circus, a rising level picks the highest tent-config key at or below
		/// the new level and decides whether to swap the tent model now or to flag an upgrade
		/// animation.
		/// </summary>
		public int Level
		{
			get
			{
				return playerLevel;
			}
			set
			{
				if (!ActualVisitedFriendID.HasValue && value > playerLevel)
				{
					bool isLevelUp = false;
					int upgradeLevel = 0;
					// Finds the largest threshold not above value. With keys {5, 10, 20} and value
					// 12 it picks 10; with value 3 upgradeLevel stays 0 and no upgrade is
					// detected.
					foreach (int level in CircusShowManager.CircusTentModelConfig.Keys)
					{
						if (level <= value && level > upgradeLevel)
						{
							upgradeLevel = level;
						}
					}

					// It counts as a level-up only when the tent model configured for that
					// threshold is above the circus building's current ExpansionLevel.
					if (upgradeLevel > 0 && CircusShowManager.CircusTentModelConfig[upgradeLevel] > BuildingCircus.Instance.ExpansionLevel)
					{
						isLevelUp = true;
					}

					// On the first assignment (playerLevel still -1), or when there is no pending
					// upgrade, the tent model is applied immediately; otherwise only a PlayerPrefs
					// flag is set so an upgrade animation can be shown.
					if (playerLevel == -1 || !isLevelUp)
					{
						CircusShowManager.UpdateCircusTentModel(value);
					}
					else if (isLevelUp)
					{
						PlayerPrefs.SetInt("ShowUpgradeTentAnimation", 1);
					}
				}
				// The value is stored in every case, including decreases and friend visits, where
				// the tent logic above is skipped.
				playerLevel = value;
			}
		}
	}

	/// <summary>
	/// Shared signature for stat-increase events: the amount gained and the resulting total.
	/// </summary>
	public delegate void IncreaseStats(int increase, int newVal);

	/// <summary>
	/// Static, so subscribers stay attached across scene reloads until they remove themselves.
	/// </summary>
	public static event IncreaseStats OnIncreaseVisitors;
	
	/// <summary>
	/// When this is not empty, Login uses it instead of any stored credentials, and LoginCallback
	/// then skips saving the returned SSID.
	/// </summary>
	public string OverridePlayerID;

	/// <summary>
	/// Static so the loaded player survives SceneManager.LoadScene; Start treats null as "log in"
	/// and non-null as "initialize directly".
	/// </summary>
	public static PlayerData Player;

	/// <summary>
	/// Null while on the player's own circus and the friend's player ID during a visit.
	/// VisitFriendFarmRequest sets it and ReturnToCircus clears it, both before reloading the
	/// scene, so Initialize and FinishedLoading pick the matching branch.
	/// </summary>
	public static int? ActualVisitedFriendID { get; private set; }

	/// <summary>
	/// Start point for flying reward displays. BuildingClick sets it and CloseCurrentWindow clears
	/// it; reward helpers fall back to CameraFrontObject when it is null.
	/// </summary>
	public static Transform LastSelectedTransform { get; set; }

	/// <summary>
	/// One value per window mode. Overview means no window is open, and CloseCurrentWindow always
	/// returns to it.
	/// </summary>
	public enum GameState
	{
		Overview,
		Shop,
		Relations,
		Build,
		Production,
		Trading,
		WholesaleCustomer,
		Obstacle,
		Storage,
		Search,
		Message,
		Extension,
		StoryQuest,
		Task,
		SkipTaskCooldown,
		Profile,
		Tree,
		Error,
		Booth,
		Trader,
		CircusShow,
		Animal,
		Artist,
        AcceptBuilding
	}
	/// <summary>
	/// Static and not reset by a scene reload, so VisitFriendFarmRequest and ReturnToCircus set it
	/// back to Overview explicitly.
	/// </summary>
	private static GameState gameState = GameState.Overview;
	public static GameState ActualGameState
	{
		get
		{
			return gameState;
		}
	}
	private Building selectedBuilding;
	/// <summary>
	/// Static access to the instance field, so it only works after Awake has assigned instance in
	/// the current scene.
	/// </summary>
	public static Building SelectedBuilding
	{
		get
		{
			return instance.selectedBuilding;
		}
		set
		{
			instance.selectedBuilding = value;
		}
	}

	/// <summary>
	/// Handed to the payment module in RegisterModules and to the cross-promotion module in
	/// FinishedLoading.
	/// </summary>
	public int GameId = 101;
     
	/// <summary>
	/// Guard for UpdateCircus so that a second resume does not resend the request batch before
	/// OnRefreshGameStateFinished clears it.
	/// </summary>
	private bool serverUpdateInProgress = false;
	/// <summary>
	/// Tracks whether Move is subscribed to InputManager.Move, so SetMoveActive never adds it twice
	/// or removes it when it is absent.
	/// </summary>
	private bool moveActive = false;
	/// <summary>
	/// True from a Move that hit the selected building until the next Release. While it is set,
	/// Move drags along the floor and camera control is off.
	/// </summary>
	private bool isDragging = false;
	/// <summary>
	/// Objects tinted and moved to the HighlightedBuilding layer by Press; Release restores them
	/// and empties the list.
	/// </summary>
	private List<GameObject> highlightedObjects = new List<GameObject>();

	/// <summary>
	/// True from StartLoading until FinishedLoading.
	/// </summary>
	public static bool IsInLoadingScreen { get; private set; }

	/// <summary>
	/// Countdown in seconds to the next periodic status update. It first fires after 360 s; Update
	/// then resets it to 300.
	/// </summary>
	private float userUpdateTimer = 360;

	private float updateStaticStructuresTimer;

	public static string ClientVersion
	{
		get
		{
			return "1.21";
		}
	}


	/// <summary>
	/// Loop condition for both payment polling coroutines; they keep calling
	/// NetworkRequests.HandlePayment while it stays true.
	/// </summary>
	public bool GameServerUpdateInProgress = false;
	/// <summary>
	/// Handle of the long polling coroutine, so CheckForNewPayments can stop a previous run before
	/// starting another.
	/// </summary>
	public Coroutine GameServerUpdateCoRoutine;

	/// <summary>
	/// Set in Awake of each scene instance; every static accessor below dereferences it.
	/// </summary>
	public static GameManager instance;

	/// <summary>
	/// Remembers the previous pause state so OnApplicationPause reacts only to transitions between
	/// paused and resumed.
	/// </summary>
	bool applicationInactive = false;

	public static string PaymentURL;

	/// <summary>
	/// Searched by exact type in GetGUIElement. Initialize closes every entry, and
	/// ForceCloseAllPopups and IsAnyWindowOpen iterate it.
	/// </summary>
	public List<GUIBase> GUIElements;

	public GameObject HUDTopContainer;
	public GameObject HUDLeftContainer;
	public GameObject HUDRightContainer;
	public GUIPlayerData GUIElementPlayerData;
	public static string ServerVersion
	{
		get
		{
			return "0.61.0";
		}
	}

	/// <summary>
	/// Layer mask for the general click raycast; each layer adds bit 1 &lt;&lt; index.
	/// SetClickLayer narrows it to one layer and ResetClickLayers restores the three defaults set
	/// in Awake.
	/// </summary>
	private int _ClickMask = 0;

    /// <summary>
    /// Static callback invoked near the end of FinishedLoading, after GameInitialized is set.
    /// </summary>
    public static EventDelegate.Callback OnFinishedLoading;

	private IPaymentModule _paymentModule;

	/// <summary>
	/// Lazily asks ModuleManager for the module and caches it on the current instance. Since
	/// instance changes with each scene load, the lookup runs once per scene.
	/// </summary>
	public static IPaymentModule Payment
	{
		get
		{
			if (instance._paymentModule == null)
			{
				instance._paymentModule = ModuleManager.GetModule<IPaymentModule>();
			}
			return instance._paymentModule;
		}
	}

	public static Transform CameraFrontObject
	{
		get
		{
			return instance.cameraFrontObject;
		}
	}

	public static bool LeftHUDHidden { get; set; }

	[SerializeField]
	private Alvario.Modules.CrossPromotion.CrossPromotionModule crossPromoModule;

	[SerializeField]
	private Transform cameraFrontObject;

	[SerializeField]
	private ParticleSystem _waterfallDust;
	[SerializeField]
	private ParticleSystem _waterfallSplash;
	
	void Awake()
	{
		// Has to run before any static accessor is used; Awake runs again on every reload of the
		// scene and replaces the previous instance.
		instance = this;

		LeftHUDHidden = false;
        
		// Clears registrations left over from a previous load, so RegisterModules in Start
		// registers the modules fresh.
		ModuleManager.UnregisterAllModules();

		// Audio stays paused through loading; FinishedLoading unpauses it.
		AudioListener.pause = true;

		// Builds the default click mask from the three layers. If their indices were 8, 9 and 10,
		// the mask would be 0x700.
		_ClickMask = (1 << LayerMask.NameToLayer("Building") | 1 << LayerMask.NameToLayer("HighlightedBuilding") | 1 << LayerMask.NameToLayer("Interactable"));
	}

	public static string TemporaryName;
	public static string TemporaryPassword;

	/// <summary>
	/// Called from FinishedLoading. It flags weak devices by platform and then switches costly
	/// effects according to that flag and the player's graphics setting.
	/// </summary>
	public static void SetupLowEndDevices()
	{
		if(Application.platform.Equals(RuntimePlatform.Android))
		{
			// Zero means Unity could not report the value, so zero is ignored. An Android device
			// with 2 cores, or with 1024 MB of memory, is flagged.
			if(SystemInfo.processorCount > 0 && SystemInfo.processorCount < 4)
			{
				LowEndDevice = true;
			}
			if(SystemInfo.systemMemorySize > 0 && SystemInfo.systemMemorySize < 1200)
			{
				LowEndDevice = true;
			}
		}
		else if(Application.platform.Equals(RuntimePlatform.IPhonePlayer))
		{
			// iOS devices are judged on memory alone, with a 900 MB threshold.
			if(SystemInfo.systemMemorySize > 0 && SystemInfo.systemMemorySize < 900)
			{
				LowEndDevice = true;
			}
		}


		// LowEndDevice is only ever set to true here, so once flagged it stays flagged for the
		// session. Low graphics also applies whenever the player turned high graphics off.
		bool lowGraphicsMode = LowEndDevice || !StatsManager.PlayerSettings.HighGraphics;

		// The Windows editor keeps -1, the platform default; every other platform is capped at 30
		// fps.
		Application.targetFrameRate =  Application.platform == RuntimePlatform.WindowsEditor ? -1 : 30;
		VisitorManager.SetVisitorQuality(!lowGraphicsMode);

		instance._waterfallDust.gameObject.SetActive(!lowGraphicsMode);
		instance._waterfallSplash.gameObject.SetActive(!lowGraphicsMode);


		// FindObjectsOfTypeAll also returns inactive objects, so reflections that were switched
		// off before can be switched back on.
		var surfaceReflections = Resources.FindObjectsOfTypeAll<SurfaceReflection>();
		foreach (var se in surfaceReflections)
		{
			se.gameObject.SetActive(!lowGraphicsMode);
			se.enabled = !lowGraphicsMode;
		}
	}

	public enum PopupStacks
	{
		Main,
		GameStart
	}
	/// <summary>
	/// Rebuilt in every Start with one GuiPopupStack component per enum value, added to this
	/// GameObject; FinishedLoading runs them all.
	/// </summary>
	private static Dictionary<PopupStacks,GuiPopupStack> _popupStack;

	/// <summary>
	/// Only valid after Start has filled the dictionary; an unknown key throws
	/// KeyNotFoundException.
	/// </summary>
	public static GuiPopupStack GetPopupStack(PopupStacks stack)
	{
		return _popupStack[stack];
	}

	/// <summary>
	/// Order matters: HUD containers are found by name if not set in the inspector, modules are
	/// registered, the loading screen opens, popup stacks are created, and only then is login or
	/// Initialize started.
	/// </summary>
	void Start()
	{
        if (HUDLeftContainer == null)
		{
			HUDLeftContainer = GameObject.Find("HUD_Left_Container");
		}
		if (HUDRightContainer == null)
		{
			HUDRightContainer = GameObject.Find("HUD_Right_Container");
		}
		if (HUDTopContainer == null)
		{
			HUDTopContainer = GameObject.Find("HUD_Top_Container");
		}

		// Runs before Login and Initialize so that Payment and the cross-promotion module exist
		// when later code looks them up.
		RegisterModules();
		
		StartLoading();
		_popupStack = new Dictionary<PopupStacks, GuiPopupStack>();
		foreach (PopupStacks stack in Enum.GetValues(typeof(PopupStacks)))
		{
			_popupStack.Add(stack, instance.gameObject.AddComponent<GuiPopupStack>());
		}
		// Player is null on a fresh start and after ChangeAccount, so the game logs in. After a
		// friend visit or a return home it is still set, so login is skipped.
		if (Player == null)
		{
			// Always points at the live server before logging in.
			NetworkManager.IsDevServer = false;			
			
			Login ();
		}
		else
		{
			Initialize();
		}

		// Frame rate is left at the platform default until FinishedLoading calls
		// SetupLowEndDevices, which caps it at 30 outside the Windows editor.
		Application.targetFrameRate = -1;
	}

	/// <summary>
	/// Reuses a PaymentModule already in the scene (kept alive by DontDestroyOnLoad from an earlier
	/// load) or creates a persistent one.
	/// </summary>
	private void RegisterModules()
	{
		IPaymentModule paymentModule = FindObjectOfType<PaymentModule>();
		if (paymentModule == null)
		{
			GameObject paymentGo = new GameObject() { name = "PaymentModule" };
			paymentModule = paymentGo.AddComponent<PaymentModule>();
			DontDestroyOnLoad(paymentGo);
		}
		ModuleManager.RegisterModule<ICrossPromotionModule>(crossPromoModule);
		ModuleManager.RegisterModule<IPaymentModule>(paymentModule);

		paymentModule.SetGameId(GameId);
		paymentModule.SetServerId(1);
		paymentModule.SetPaymentType(NetworkManager.IsDevServer);
		// Environment.GetEnvironmentVariable returns null when the variable is not set.
		paymentModule.SetPaymentUrl(Environment.GetEnvironmentVariable("CIRCUS_PAYMENT_URL"));
		// A Player.ID of 0 means the player is not known yet; FinishedLoading sets the ID once
		// loading completes.
		if (Player != null && Player.ID != 0)
		{
			paymentModule.SetPlayerId(Player.ID);
		}
	}

	/// <summary>
	/// Subscribed in FinishedLoading. It starts short payment polling and shows the loading window
	/// until the backend credits the purchase.
	/// </summary>
	private void PaymentModuleOnPaymentSuccessfully()
	{
		Debug.Log("Correct payment triggered");

		StartCoroutine(UpdateFromGameServer());
		GetGUIElement<GUIPaymentLoading>().Open();
	}

	public static void OpenPaymentWindow()
	{
		// Payments are refused at a friend's circus. The popup's Yes button calls ReturnToCircus
		// by its name as a string, so renaming that method would not be caught by the compiler.
		if (ActualVisitedFriendID.HasValue)
		{
			PopupManager.ChangePopupNumber(1);
			PopupManager.NewPopup(TranslationManager.GetTranslation("noPaymentAtFriend"), new PopupManager.PopupButton(TranslationManager.GetTranslation("Yes"), instance, "ReturnToCircus"), new PopupManager.PopupButton(TranslationManager.GetTranslation("No"), null, string.Empty));
			PopupManager.ChangePopupNumber(0);
			return;
		}

		// When the module is ready, the window opens at once. Otherwise the loading window is
		// shown, handlers are attached (removed first, so they are never doubled), and
		// initialization starts.
		if (Payment.IsInitialized)
		{
			PaymentInitializedShowGui();
		}
		else
		{
			GetGUIElement<GUIPaymentLoading>().Open();
			Payment.OnPaymentInitialized -= PaymentInitializedShowGui;
			Payment.OnPaymentInitialized += PaymentInitializedShowGui;
			Payment.OnError -= instance.PaymentModuleOnError;
			Payment.OnError += instance.PaymentModuleOnError;
			Payment.Initialize();
		}
	}

	/// <summary>
	/// Removes itself so the payment window opens only once per initialization request.
	/// </summary>
	private static void PaymentInitializedShowGui()
	{
		GetGUIElement<GUIPaymentLoading>().Close();
		Payment.OnPaymentInitialized -= PaymentInitializedShowGui;
		var paymentGUI = GetGUIElement<GUIPayment>();
		// If initialization did not succeed, the window still opens but without payment items.
		if (!Payment.IsInitialized)
		{
			paymentGUI.Open();
		}
		else
		{
			paymentGUI.Initialize(Payment.GetPaymentItems());
			paymentGUI.Open();
		}
	}


	/// <summary>
	/// Reports the purchase to tracking and re-sends the player ID whenever a real ID (&gt; 0) is
	/// known.
	/// </summary>
	private void PaymentModuleOnPurchase(Product product)
	{
		MobileAppTrackingManager.TriggerEventPayment(product);
		if (Player != null && Player.ID > 0)
		{
			Payment.SetPlayerId(Player.ID);
		}
	}

	/// <summary>
	/// The loading window is closed first. For a missing payment config it is reopened while the
	/// config is requested again.
	/// </summary>
	public void PaymentModuleOnError(string msg)
	{
		GetGUIElement<GUIPaymentLoading>().Close();
		if (string.Equals(msg, "No payment config!"))
		{
			GetGUIElement<GUIPaymentLoading>().Open();
			NetworkRequests.GetPaymentConfig();
		}
		else
		{
			// Builds a translation key from the message; for example "Store not available" becomes
			// "payment_errorStore_not_available".
			msg = msg.Replace(' ', '_');

			PopupManager.NewPopup(TranslationManager.GetTranslation("payment_error" + msg), TranslationManager.GetTranslation("payment_popupButton"));
		}
	}


	/// <summary>
	/// Short poll after a successful purchase: a 2 s wait, then up to 15 polls 5 s apart (about 77
	/// s). If the flag is still set afterwards, a payment error is shown and logged.
	/// </summary>
	IEnumerator UpdateFromGameServer()
	{
		GameServerUpdateInProgress = true;
		int count = 0;
		yield return new WaitForSeconds(2.0f);
		while (GameServerUpdateInProgress && count< 15)
		{
			count++;
			yield return new WaitForSeconds(5.0f);
			NetworkRequests.HandlePayment();
		}

		if (GameServerUpdateInProgress)
		{
			GetGUIElement<GUIError>().Initialize(GUIError.ErrorType.PaymentError);
			NetworkRequests.LogError("Payment was not succesful! Backend did not credit the purchase!");
		}
	}

	/// <summary>
	/// Stops any running long poll first, so at most one of these coroutines runs at a time.
	/// </summary>
	public static void CheckForNewPayments()
	{
		if (instance.GameServerUpdateCoRoutine != null)
		{
			instance.StopCoroutine(instance.GameServerUpdateCoRoutine);
		}
		instance.GameServerUpdateCoRoutine = instance.StartCoroutine(instance.CheckForNewPaymentsCoroutine());
	}

	/// <summary>
	/// Long poll: after 2 s, up to 360 polls 5 s apart, about 30 minutes, ending early once
	/// GameServerUpdateInProgress becomes false.
	/// </summary>
	IEnumerator CheckForNewPaymentsCoroutine()
	{
		GameServerUpdateInProgress = true;
		int count = 0;
		yield return new WaitForSeconds(2.0f);
		while (GameServerUpdateInProgress && count < 360)
		{
			count++;
			yield return new WaitForSeconds(5.0f);
			NetworkRequests.HandlePayment();
		}
	}

	/// <summary>
	/// If a migration flag and an SSID are both stored, the flag is consumed and the game logs in
	/// by SSID; otherwise the hosting page is asked through ExternalCall to start its login.
	/// </summary>
	public static void PortalLogin()
	{
		if(PlayerPrefs.HasKey("AccountMigrated") && PlayerPrefs.HasKey("SSID"))
		{
			PlayerPrefs.DeleteKey("AccountMigrated");
			NetworkRequests.Login(PlayerPrefs.GetString("SSID"));
		}
		else
		{
			Application.ExternalCall("InitiatePortalLogin");
		}
	}

	public void PortalLoginCallback(string param)
	{
	}

	/// <summary>
	/// Translations are requested first. Credentials are then tried in this order: override ID,
	/// stored username and password, stored SSID, and finally the device's unique identifier.
	/// </summary>
	public static void Login()
	{
		NetworkRequests.GetTranslation(Application.systemLanguage.ToString());
		
		if (instance.OverridePlayerID != string.Empty)
		{
			NetworkRequests.Login(instance.OverridePlayerID);
		}
		else if (PlayerPrefs.HasKey("username") && PlayerPrefs.HasKey("userpassword"))
		{
			NetworkRequests.Login(PlayerPrefs.GetString("username"), PlayerPrefs.GetString("userpassword"));
		}
		else if(PlayerPrefs.HasKey("SSID"))
		{
			NetworkRequests.Login(PlayerPrefs.GetString("SSID"));
		}
		else
		{
			NetworkRequests.Login(SystemInfo.deviceUniqueIdentifier);
		}
	}

	/// <summary>
	/// An empty ssid means login failed, so the change-account window and a failure popup are
	/// shown. Otherwise the SSID is saved when it is the same device and no override is active, and
	/// game and shop data are requested before Initialize.
	/// </summary>
	public static void LoginCallback(string ssid, bool differentDevice)
	{
		TestuserID = ssid;
		if (ssid != string.Empty)
		{
			if (!differentDevice)
			{
				if (PlayerPrefs.GetString("SSID") != ssid && instance.OverridePlayerID == string.Empty)
				{
					PlayerPrefs.SetString("SSID", ssid);
					PlayerPrefs.Save();
				}
			}
			NetworkRequests.InitializeGame();
			NetworkRequests.GetShopInventory();
			Initialize();
		}
		else
		{
			GetGUIElement(typeof(GUIChangeAccount)).Open();
			PopupManager.NewPopup(TranslationManager.GetTranslation("popup_changeAccount_failure"), TranslationManager.GetTranslation("Okay"));
		}
	}

	/// <summary>
	/// Queues the startup requests for either the own circus or a friend visit, registers
	/// FinishedLoading to run once all pending requests complete, and resets the GUI and input for
	/// the new scene.
	/// </summary>
	public static void Initialize()
	{
		if (!ActualVisitedFriendID.HasValue)
		{

			NetworkRequests.InitializeFarm();
			NetworkRequests.RefreshGameState();
			NetworkRequests.GetGifts();
			NetworkRequests.GetTipSettings();
			NetworkRequests.PortalGetPayURL();
			NetworkRequests.GetUserStatusUpdate(true);
			NetworkRequests.GetNewPaymentOffers(true);
			NetworkRequests.GetCurrentStructurePack();
			NetworkRequests.GetDolphinShow();
			NetworkRequests.GetUserStatsWithoutOpeningWindow();
			NetworkRequests.GetCircusShowOverview();
            NetworkRequests.GetCircusCustomers();
            NetworkRequests.GetConfettiCustomers();
            NetworkRequests.GetCashDeskStatus(false);
			NetworkRequests.TraderGetTradings();
			NetworkRequests.GetTreasureCost();
			NetworkRequests.GetCurrentCalendars();
			NetworkRequests.GetAvailableSiloBoosters(false);
		}
		else
		{
			NetworkRequests.GetUserProfile();
			NetworkRequests.VisitFriend(ActualVisitedFriendID.Value);

			CircusNotificationManager.Instance.OnFriendVisit();
		}
		// FinishedLoading is referenced by its name as a string, so renaming it would silently
		// break the end of loading.
		NetworkManager.AddWaitForRequests(new EventDelegate(instance, "FinishedLoading"));

		// Closing every registered GUI element gives a clean start; the player data panel is then
		// reopened only on the own circus.
		for (int n = 0; n < instance.GUIElements.Count; n++)
		{
			instance.GUIElements[n].Close();
		}
		if (!ActualVisitedFriendID.HasValue)
		{
			instance.GUIElementPlayerData.Open();
		}
		else
		{
			instance.GUIElementPlayerData.Close();
		}

		CameraController.SetActive(true);
		instance.SetClickActive(true);
		// Release is subscribed here rather than in SetClickActive, so it stays active while world
		// clicks are blocked by an open window.
		InputManager.Release += instance.Release;

		AudioManager.AmbientAudioSources = instance.ambientAudioSources;
		UIDebug.Log("\nYou are now in \"slow internet connection mode\"!");
	}

	/// <summary>
	/// This function is used for return circus too and = visit friend with own farm id
	/// </summary>
	/// <param name="playerID"></param>
	public static void VisitFriendFarmRequest(int playerID)
	{
		// The friend ID and Overview are set before the reload because static state survives it;
		// Start then finds Player set and calls Initialize, which takes the friend branch.
		CloseOpenWindow();
		instance.loadingScreen.Restart();

		gameState = GameState.Overview;
		ActualVisitedFriendID = playerID;

		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		// Records the visit time in the "G" general date/time format.
		PlayerPrefs.SetString(RelationsManager.LastVisitTimeStampKey, DateTime.Now.ToString("G"));
	}

	private void ReturnToCircus()
	{
		if (Player == null)
		{
			return;
		}
		// save tutorial not completed to pref so no violation of last tutorial popup
		if (PlayerPrefs.GetInt("FriendTutorial_" + Player.ID) == 2)
		{
			PlayerPrefs.SetInt("FriendTutorial_" + Player.ID, 3);
			PlayerPrefs.Save();
		}
		CloseOpenWindow();
		instance.loadingScreen.Restart();

		gameState = GameState.Overview;
		ActualVisitedFriendID = null;
		// Clearing GameInitialized keeps CloseOpenWindow, the sounds and the Escape shortcut idle
		// until the reloaded scene finishes loading.
		GameInitialized = false;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	public static void GoBackToOwnFarm()
	{
		instance.ReturnToCircus();
	}

	/// <summary>
	/// hides game, shows loadingscreen :)
	/// </summary>
	private void StartLoading()
	{
		// The loading screen is shown before any request is sent; FinishedLoading hides it again.
		loadingScreen.Open();
		IsInLoadingScreen = true;
	}

	/// <summary>
	/// Everything is downloaded.
	/// </summary>
	private void FinishedLoading()
	{
		// Reapplies the payment type from NetworkManager.IsDevServer as it stands after login.
		Payment.SetPaymentType(NetworkManager.IsDevServer);

		MobileAppTrackingManager.Initialize();

        // Manager hooks that need the loaded data run before IsInLoadingScreen is cleared.
        BuildingManager.ExecuteLateStart();
        TradingManager.OnFinishedLoading();
        WholesaleCustomerManager.OnFinishedLoading();
		IsInLoadingScreen = false;


		// Unpauses the audio paused in Awake.
		AudioListener.pause = false;
		SetupLowEndDevices();

		ModuleManager.OnFinishLoading();
		loadingScreen.FinishLoading();

		// A friend visit hands its UI over to VisitFriendManager; the own circus sets
		// cross-promotion IDs, opens the action bar and starts the intro or the current tutorial.
		if (ActualVisitedFriendID.HasValue)
		{
			VisitFriendManager.Initialize();
        }
		else
		{
			ModuleManager.GetModule<ICrossPromotionModule>().SetGameID(GameId);
			ModuleManager.GetModule<ICrossPromotionModule>().SetUserID(Player.ID);

			//we don't want this window to open, while visiting a friend. it is opened by VisitFriendManager
			GetGUIElement(typeof(GUIActionBar)).Open();
            
			// Zero experience at level 1 marks the very first session. It shows an intro dialog,
			// hides the HUDs and world clicks, and waits for one click before starting the
			// tutorial.
			if (Player.Experience == 0 && Player.Level == 1)
			{
                VisitorManager.HideAllVisitor(true);
				Circus.Dialogs.DialogManager.ShowDialog(new Circus.Dialogs.Dialog()
				{
					TransKeyMain = "c_start",
					DialogMode = Circus.Dialogs.Dialog.InteractionMode.TapToContinue,
					DialogType = Circus.Dialogs.Dialog.DialogTypes.SmallLeft
				}, true);
				HideHUDs(true, true, true);
				SetClickActive(false);
				GetGUIElement<GUIActionBar>().Close();
				// Removing before adding keeps exactly one subscription, even if loading finishes
				// more than once on the same instance.
				InputManager.Click -= ClickToStartTutorial;
				InputManager.Click += ClickToStartTutorial;
			}
			else
			{
				Circus.Tutorials.TutorialManager.StartCurrentTutorial();
			}

            CircusNotificationManager.Instance.CancelAllNotifications();
		}

		CircusNotificationManager.Instance.OnFinishedLoading();

        RelationsManager.OnFinishedLoading();

		NoticeManager.Load(false);
		// Set before the callbacks below, so handlers already see the game as initialized.
		GameInitialized = true;

		TimeSinceSceneLoad = 0.0f;
		if (OnFinishedLoading!= null)
		{
			OnFinishedLoading.Invoke();
		}

		// The same remove-then-add pattern keeps one handler per event; OnDestroy detaches them
		// when the scene reloads.
		Payment.OnPurchase -= PaymentModuleOnPurchase;
		Payment.OnPurchase += PaymentModuleOnPurchase;
		Payment.OnPaymentSuccessfully -= PaymentModuleOnPaymentSuccessfully;
		Payment.OnPaymentSuccessfully += PaymentModuleOnPaymentSuccessfully;
		Payment.OnUserCancled -= PaymentModuleOnUserCancled;
		Payment.OnUserCancled += PaymentModuleOnUserCancled;
		// A zero ID throws after the payment handlers and OnFinishedLoading have run, so
		// SetPlayerId, OnGameFinishedLoading and the popup stacks are then skipped.
		if (Player.ID == 0)
		{
			throw new Exception("Player ID is zero!!");
		}
		Payment.SetPlayerId(Player.ID);

		if (OnGameFinishedLoading != null)
		{
			OnGameFinishedLoading();
		}

		// Popup stacks run last, so queued popups appear only once everything else is set up.
		foreach (var popupStack in _popupStack.Values)
		{
			if (popupStack != null)
			{
				popupStack.Run();
			}
		}
	}

    /// <summary>
    /// One-shot handler for the first-session intro: it unsubscribes itself, restores the HUDs,
    /// clicks and action bar, then starts the tutorial.
    /// </summary>
    private void ClickToStartTutorial(Vector3 pos)
	{
		InputManager.Click -= ClickToStartTutorial;
		ShowHUDs();
		SetClickActive(true);
		GetGUIElement<GUIActionBar>().Open();
		Circus.Tutorials.TutorialManager.StartCurrentTutorial();
	}

    /// <summary>
    /// Raised at the end of FinishedLoading, after the payment module has the player ID and before
    /// the popup stacks run.
    /// </summary>
    public event Action OnGameFinishedLoading;

    private void PaymentModuleOnUserCancled()
	{
		GetGUIElement<GUIPaymentLoading>().Close();
	}

	/// <summary>
	/// The password is hashed with CryptoHelper.CreateMD5 before it is sent, the same hashing
	/// ChangeAccount(name, password) uses.
	/// </summary>
	public static void ChangePasswordRequest(string newPassword)
	{
		NetworkRequests.ChangePassword(CryptoHelper.CreateMD5(newPassword));
	}

	/// <summary>
	/// On success the stored password is replaced only when username/password login is in use.
	/// </summary>
	public static void ChangePasswordCallback(bool success, string newPassword)
	{
		if (success)
		{
			PopupManager.NewPopup(TranslationManager.GetTranslation("popup_changePW_success"), TranslationManager.GetTranslation("Okay"));
			if (PlayerPrefs.HasKey("username"))
			{
				PlayerPrefs.SetString("userpassword", newPassword);
			}
		}
		else
		{
			PopupManager.NewPopup(TranslationManager.GetTranslation("popup_changePW_failure"), TranslationManager.GetTranslation("Okay"));
		}
	}
	/// <summary>
	/// Clearing Player makes Start log in again after the reload, using whatever credentials
	/// PlayerPrefs still hold; both volumes are reset to full.
	/// </summary>
	public static void ChangeAccount()
	{
		Player = null;
		var prevKey = PlayerPrefs.GetString("SSID");
		AudioManager.ChangeMusicVolume(1.0f);
		AudioManager.ChangeSoundVolume(1.0f);
		PlayerPrefs.Save();
		GetGUIElement(typeof(GUIChangeAccount)).Close();
		CloseOpenWindow();
		GameInitialized = false;
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	/// <summary>
	/// Stores the name and the hashed password so that Login after the reload takes the
	/// username/password path.
	/// </summary>
	public static void ChangeAccount(string name, string password)
	{
		Player = null;
		AudioManager.ChangeMusicVolume(1.0f);
		AudioManager.ChangeSoundVolume(1.0f);
		PlayerPrefs.SetString("username", name);
		PlayerPrefs.SetString("userpassword", CryptoHelper.CreateMD5(password));
		PlayerPrefs.Save();
		GetGUIElement(typeof(GUIChangeAccount)).Close();
		CloseOpenWindow();
		GameInitialized = false;

		// Clears the temporary name and password entry buffers.
		TemporaryName = TemporaryPassword = string.Empty;
		
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	public static void MigrateAccount(string ssid)
	{
	}

	/// <summary>
	/// When the name differs from the last recorded device account and no friend is being visited,
	/// local per-account data is wiped and the new name is recorded.
	/// </summary>
	public static void SetDeviceAccountName(string name)
	{

		if (!string.Equals(PlayerPrefs.GetString("deviceAccountName", string.Empty), name))
		{
			if (!ActualVisitedFriendID.HasValue)
			{
				ShopManager.DeleteAllUnlockedItemData();

				// Uses the current Player.ID, so Player has to be loaded before this is called.
				PlayerPrefs.DeleteKey("FriendTutorial_" + Player.ID);

				Circus.Cutscenes.CutsceneManager.DeletePrefs();

				Characters.Balloons.BalloonManager.DeleteData();

				PlayerPrefs.SetString("deviceAccountName", name);
			}
		}

		// Without a credential login the name is tracked as deviceAccountName; with one, the
		// stored username is updated instead.
		if (!PlayerPrefs.HasKey("username") && !PlayerPrefs.HasKey("userpassword"))
		{
			if (PlayerPrefs.GetString("deviceAccountName", string.Empty) != name)
			{
				PlayerPrefs.SetString("deviceAccountName", name);
			}
		}
		else if (PlayerPrefs.GetString("username", string.Empty) != name)
		{
			PlayerPrefs.SetString("username", name);
		}
	}

	/// <summary>
	/// Replaces the whole mask with one layer, e.g. layer 12 gives 4096. Click still ORs the
	/// SelectedBuilding layer in.
	/// </summary>
	public static void SetClickLayer(int layer)
	{
		instance._ClickMask = (1 << layer);
	}

	public static void ResetClickLayers()
	{
		instance._ClickMask = (1 << LayerMask.NameToLayer("Building") | 1 << LayerMask.NameToLayer("HighlightedBuilding") | 1 << LayerMask.NameToLayer("Interactable"));
	}

	/// <summary>
	/// Removing before adding means repeated enabling never stacks duplicate handlers; disabling
	/// removes both.
	/// </summary>
	private void SetClickActive(bool state)
	{
		if (state)
		{
			InputManager.Click -= Click;
			InputManager.Press -= Press;
			InputManager.Click += Click;
			InputManager.Press += Press;
		}
		else
		{
			InputManager.Click -= Click;
			InputManager.Press -= Press;
		}
	}

	/// <summary>
	/// Uses moveActive so Move is added or removed only on a real state change.
	/// </summary>
	private void SetMoveActive(bool state)
	{
		if (state && !moveActive)
		{
			InputManager.Move += Move;
		}
		else if (!state && moveActive)
		{
			InputManager.Move -= Move;
		}
		moveActive = state;
	}

	/// <summary>
	/// Runs in two passes. During a friend visit only moles on the Building layer react. On the own
	/// circus, ambient animals come first, then everything hit through _ClickMask.
	/// </summary>
	void Click(Vector3 pos)
	{
		if (!CameraController.IsOverUIElement() && !CameraController.IsInAction)
		{
			if (ActualVisitedFriendID.HasValue)
			{
				// RaycastAll returns hits in no guaranteed order; the first hit carrying a mole
				// component gets the action.
				RaycastHit[] hits = Physics.RaycastAll(CameraController.TheCamera.ScreenPointToRay(pos), Mathf.Infinity, 1 << LayerMask.NameToLayer("Building"));
				if (hits != null)
				{
					foreach(var hit in hits)
					{
						if (hit.collider.GetComponent<AmbientAnimalMole>() != null)
						{
                            hit.collider.GetComponent<AmbientAnimalMole>().Action();
							break;
						}
					}
				}               
			}
		}
		if (!CameraController.IsOverUIElement() && !CameraController.IsInAction)
		{
			if (!ActualVisitedFriendID.HasValue)
			{
				RaycastHit hit;

                // Animals are checked first with their own layer, so clicking an animal in front
                // of a building reaches only the animal.
                if (Physics.Raycast(CameraController.TheCamera.ScreenPointToRay(pos), out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Animal")))
                {
                    if (hit.collider.GetComponent<AmbientAnimal>() != null)
                    {
                        hit.collider.GetComponent<AmbientAnimal>().Action();
                        return;
                    }
                }

				// This OR stays in _ClickMask after this click, until SetClickLayer or
				// ResetClickLayers replaces the mask.
				_ClickMask |= 1 << LayerMask.NameToLayer("SelectedBuilding");

				if (Physics.Raycast(CameraController.TheCamera.ScreenPointToRay(pos), out hit, Mathf.Infinity, _ClickMask))
				{
					// Every InputTrigger on the hit collider receives OnClick before the
					// building-specific handling below.
					var triggers = hit.collider.GetComponents<InputTrigger>();
					if (triggers != null && triggers.Length > 0)
					{
						foreach (var trigger in triggers)
						{
							trigger.OnClick();
						}
					}

					// In build or accept mode a click can only select a movable building for
					// moving; booths show a cannot-move dialog and other hits are ignored.
					if (ActualGameState == GameState.Build || ActualGameState == GameState.AcceptBuilding)
					{
						// Clicking the building that is already selected returns early, so its
						// selection and placement are not reset.
						if (selectedBuilding != null && hit.collider.transform == selectedBuilding.transform)
						{
							return;
						}

						Building tmpbuilding = hit.collider.GetComponent<Building>();
						// Buildings in a tutorial cannot be picked up.
						if (tmpbuilding is BuildingMoveable && !tmpbuilding.InTutorial)
						{
							BuildModeSelect(tmpbuilding as BuildingMoveable);
						}
						else if (tmpbuilding is BuildingBooth)
						{
							var dialog = new Circus.Dialogs.Dialog()
							{
								DialogType = Circus.Dialogs.Dialog.DialogTypes.SmallRight,
								TransKeyMain = "dialog_cannotmove_booth",
								DialogMode = Circus.Dialogs.Dialog.InteractionMode.TapToContinue
							};

							Circus.Dialogs.DialogManager.ShowDialog(dialog, false);
						}
					}
					else
					{
						// Outside build mode, the first matching component in this order handles
						// the click.
						Building building = hit.collider.GetComponent<Building>();
						if (building != null)
						{
							building.ClickAction();
						}
						else if (hit.collider.GetComponent<Extension>() != null)
						{
							ExtensionClick(hit.collider.GetComponent<Extension>());
						}
						else if (hit.collider.GetComponent<TruckDisplay>() != null)
						{
							hit.collider.GetComponent<TruckDisplay>().OnClick();
						}
						else if (hit.collider.GetComponent<AmbientAnimal>() != null)
						{
							hit.collider.GetComponent<AmbientAnimal>().Action();
						}
						else if (hit.collider.GetComponent<Characters.Animals.AnimalView>() != null)
						{
							hit.collider.GetComponent<Characters.Animals.AnimalView>().OnClick();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Resets the hold timer, subscribes Hold once, remembers a movable building under the pointer,
	/// and highlights the pressed building.
	/// </summary>
	private void Press(Vector3 pos)
	{
		holdTimer = 0.0f;
		InputManager.Hold -= Hold;
		InputManager.Hold += Hold;

		_buildingUnderMouse = null;

		// Highlighting happens only in Overview, on the own circus, and when the pointer is not
		// over UI and the camera is idle.
		if (gameState == GameState.Overview && !CameraController.IsOverUIElement() && !CameraController.IsInAction)
		{
			if (!ActualVisitedFriendID.HasValue)
			{
				int layer = (1 << LayerMask.NameToLayer("Building") | 1 << LayerMask.NameToLayer("HighlightedBuilding"));
                RaycastHit hit;
				if (Physics.Raycast(CameraController.TheCamera.ScreenPointToRay(pos), out hit, Mathf.Infinity, layer))
				{
					_buildingUnderMouse = hit.collider.gameObject.GetComponent<BuildingMoveable>();

					// Objects already in the list are skipped, so repeated presses do not add them
					// twice.
					if (!highlightedObjects.Contains(hit.collider.gameObject))
					{
						highlightedObjects.Add(hit.collider.gameObject);
						ChangeLayerOfChildren(hit.collider.transform, "HighlightedBuilding");
						Renderer[] renderer = hit.collider.gameObject.GetComponentsInChildren<Renderer>();
						foreach (Renderer currentRenderer in renderer)
						{
							foreach (Material material in currentRenderer.materials)
							{
								// Renderer.materials returns per-renderer material instances, so
								// the tint affects only this building.
								material.SetColor("_MultColor", ColorHighlighted);
							}
						}
					}
				}
            }
        }
        
	}
    /// <summary>
    /// Static timer shared by Press, Hold and Release.
    /// </summary>
    private static float holdTimer = 0.0f;

	[SerializeField] 
	private UIRaiseIndicator _indicatorPrefab;
	/// <summary>
	/// Only one hold indicator exists at a time.
	/// </summary>
	private static UIRaiseIndicator _indicator;
	/// <summary>
	/// Set by Press only when the hit has a BuildingMoveable component, so the indicator appears
	/// only for those.
	/// </summary>
	private static Building _buildingUnderMouse;

	/// <summary>
	/// Hold timeline: after 0.2 s the indicator appears and its progress runs from 0 to 1 over the
	/// next 0.8 s; at 1 s the hold action fires.
	/// </summary>
	private static void Hold(Vector3 pos)
	{	
		holdTimer += Time.deltaTime;
		if (holdTimer > 0.2f && _indicator == null && _buildingUnderMouse != null)
		{
			_indicator = NGUITools.AddChild(ObjectInfoDisplayManager.Container,instance._indicatorPrefab.gameObject).GetComponent<UIRaiseIndicator>();
			UIPanel parentPanel = ObjectInfoDisplayManager.Container.GetComponent<UIPanel>();

			// The pointer becomes a screen fraction scaled to the panel, raised 50 units and
			// shifted by half the panel to a centered origin. A centered pointer on a 1280×720
			// panel lands at (0, 50).
			Vector2 fractionPosition = new Vector2(pos.x / Screen.width, pos.y / Screen.height);
			_indicator.transform.localPosition = new Vector3(fractionPosition.x * parentPanel.width, fractionPosition.y * parentPanel.height + 50, 0) 
				- new Vector3(0.5f * parentPanel.width, 0.5f * parentPanel.height, 0);

			_indicator.Show();
		}
		
		if (_indicator != null)
		{
			// For example, holding for 0.6 s gives (0.6 − 0.2) / 0.8 = 0.5.
			_indicator.Indicate((holdTimer - 0.2f) / 0.8f);
		}

		if (holdTimer < 1.0f)
		{
			return;
		}
		// Past 1 s but over UI, with the camera busy, during a visit or in build mode, it returns
		// without resetting the timer, so the check repeats every frame.
		if (CameraController.IsOverUIElement() || CameraController.IsInAction || ActualVisitedFriendID.HasValue || ActualGameState == GameState.Build)
		{
			return;
		}
		int layer = (1 << LayerMask.NameToLayer("Building") | 1 << LayerMask.NameToLayer("HighlightedBuilding"));
        RaycastHit hit;
		// If the ray misses, the timer is still reset and Hold unsubscribed below, and the
		// indicator stays until Release.
		if (Physics.Raycast(CameraController.TheCamera.ScreenPointToRay(pos), out hit, Mathf.Infinity, layer))
		{
			if (_indicator != null)
			{
				Destroy(_indicator.gameObject);
			}
			_indicator = null;
		
			var building = hit.collider.GetComponent<BuildingMoveable>();
			if (building != null)
			{
				building.OnHold();
			}
			var inputTrigger = hit.collider.GetComponent<InputTrigger>();
			if (inputTrigger != null)
			{
				inputTrigger.OnHold();
			}
        }
        // Resetting the timer and unsubscribing makes a hold fire at most once per press.
        holdTimer = 0.0f;
		InputManager.Hold -= Hold;
	}

	/// <summary>
	/// Only subscribed in build and accept modes. The first hit on the selected building starts a
	/// drag; later moves snap it onto the floor grid.
	/// </summary>
	private void Move(Vector3 pos)
	{
		if (!CameraController.IsInAction && !CameraController.IsOverUIElement())
		{
			RaycastHit hit;

			if (!isDragging)
			{
				int selectedLayer = 1 << LayerMask.NameToLayer("SelectedBuilding");
				
				// A drag starts only when the pointer is on the SelectedBuilding layer and the hit
				// is the currently selected building.
				if (Physics.Raycast(CameraController.TheCamera.ScreenPointToRay(pos), out hit, Mathf.Infinity, selectedLayer))
				{
					if (hit.collider.GetComponent<Building>() == SelectedBuilding)
					{
						isDragging = true;
						CameraController.SetActive(false);
					}
				}
			}
			else
			{
				int layerMask = 1 << LayerMask.NameToLayer("Floor");

				if (Physics.Raycast(CameraController.TheCamera.ScreenPointToRay(pos), out hit, Mathf.Infinity, layerMask))
				{
					// FloorToInt snaps to whole grid cells; a floor hit at (3.7, 0, -1.2) becomes
					// (3, -2).
					BuildingManager.Translate(new Vector2(Mathf.FloorToInt(hit.point.x), Mathf.FloorToInt(hit.point.z)));
				}
			}
		}
	}

	/// <summary>
	/// Ends any hold, removes the indicator, drops a drag in place, and undoes every highlight made
	/// by Press.
	/// </summary>
	private void Release(Vector3 pos)
	{
		holdTimer = 0;
		InputManager.Hold -= Hold;

		if (_indicator != null)
		{
			Destroy(_indicator.gameObject);
		}
		_indicator = null;
		_buildingUnderMouse = null;
		if (isDragging)
		{
			isDragging = false;
			CameraController.SetActive(true);
			// Place is called once, when the drag ends.
			BuildingManager.Place();
		}

		if (highlightedObjects != null && highlightedObjects.Count > 0)
		{
			foreach (GameObject go in highlightedObjects)
			{
				if (go == null)
				{
					continue;
				}
				// Objects now on the SelectedBuilding layer keep it, so an active selection
				// highlight is not undone.
				if (go.layer != LayerMask.NameToLayer("SelectedBuilding"))
				{
					ChangeLayerOfChildren(go.transform, "Building");
				}

				Renderer[] renderer = go.GetComponentsInChildren<Renderer>();
				foreach (Renderer currentRenderer in renderer)
				{
					if (currentRenderer == null)
					{
						continue;
					}
					foreach (Material material in currentRenderer.materials)
					{
						if (material == null)
						{
							continue;
						}
						// Sets _MultColor back to black, the value that marks an unhighlighted
						// building here.
						material.SetColor("_MultColor", Color.black);
					}
				}
			}
			highlightedObjects.Clear();
		}
	}


	/// <summary>
	/// Replaces the whole player record and refreshes the HUD.
	/// </summary>
	public static void UpdatePlayerData(PlayerData playerData)
	{
		Player = playerData;
		instance.GUIElementPlayerData.UpdateDisplay(false, 3.0f);
	}

	public static void UpdateSpecialOffersDisplay()
	{
		instance.GUIElementPlayerData.UpdateSpecialOffersDisplay();
	}

	/// <summary>
	/// Adds the delta; the flying display appears only for a positive amount with an origin.
	/// </summary>
	public static void AddExperience(int amount, Transform particleOrigin)
	{
		Player.Experience += amount;
		if (particleOrigin != null && amount > 0)
		{
			ObjectInfoDisplayManager.CreateFlyingDisplay(
				particleOrigin, amount, "Level",
				ObjectInfoDisplayManager.FlyingDisplayType.Exp,
				new Vector2(30, 30));
		}
		instance.GUIElementPlayerData.UpdateDisplay(false, 3.0f);
	}

	/// <summary>
	/// Takes server values: the delta is added, the animation starts from the building with that ID
	/// or from LastSelectedTransform/CameraFrontObject, and then level and level bounds are
	/// applied.
	/// </summary>
	public static void AddExperience(int amount, int playerLevel, int expCurrentLevel, int expNextLevel, int? buildingID)
	{
		Player.Experience += amount;
		Transform origin;
		if (buildingID != null && buildingID > 0)
		{
			// Find returns null when no building has that ID; then no animation is shown.
			Building originBuilding = BuildingManager.Buildings.Find(obj => obj.Data.ID == buildingID);
			origin = originBuilding != null ? originBuilding.transform : null;
		}
		else
		{
			origin = LastSelectedTransform ?? CameraFrontObject;
		}
		if (origin != null && amount > 0)
		{
			AudioManager.PlaySound(AudioManager.Instance.SoundXPAdded);
			ObjectInfoDisplayManager.CreateFlyingDisplay(
				origin, amount, "Level",
				ObjectInfoDisplayManager.FlyingDisplayType.Exp,
				new Vector2(30, 30));
		}
		// Going through the Level setter can update the tent model or flag an upgrade animation.
		Player.Level = playerLevel;
		Player.ExperienceCurrentLevel = expCurrentLevel;
		Player.ExperienceNextLevel = expNextLevel;
		instance.GUIElementPlayerData.UpdateDisplay(false, 3.0f);
	}

	/// <summary>
	/// Keeps the current level and level bounds and only replaces the experience total.
	/// </summary>
	public static void SetExperience(int amount, int? buildingID)
	{
		SetExperience(amount, Player.Level, Player.ExperienceCurrentLevel, Player.ExperienceNextLevel, buildingID);
	}

	/// <summary>
	/// Converts an absolute total into a delta: stored 100 and new 130 add 30; a lower total gives
	/// a negative delta and no animation.
	/// </summary>
	public static void SetExperience(int amount, int playerLevel, int expCurrentLevel, int expNextLevel, int? buildingID)
	{
		AddExperience(amount - Player.Experience, playerLevel, expCurrentLevel, expNextLevel, buildingID);
	}

	/// <summary>
	/// This overload animates from the last selection or the camera with the "upxp" sprite and
	/// plays the XP sound.
	/// </summary>
	public static void AddExperience(int amount)
	{
		Player.Experience += amount;
		instance.GUIElementPlayerData.UpdateDisplay(false, 3.0f);
		if (amount > 0)
		{
			AudioManager.PlaySound(AudioManager.Instance.SoundXPAdded);
			ObjectInfoDisplayManager.CreateFlyingDisplay(LastSelectedTransform ?? CameraFrontObject, amount, "upxp", 
				ObjectInfoDisplayManager.FlyingDisplayType.Exp,
				new Vector2(30, 30));
		}
	}

	/// <summary>
	/// Purely visual: Player is not changed. Non-positive amounts are ignored, and the display
	/// flies to the confetti fountain.
	/// </summary>
	public static void AddConfetti(int amount, Transform startTransform)
	{
		if (amount <= 0)
		{
			return;
		}

		AudioManager.PlaySound(AudioManager.Instance.SoundConfettiAdded);

		ObjectInfoDisplayManager.CreateFlyingConfetti(amount, BuildingConfettiFountain.Instance.transform,
			new Vector2(32, 32), startTransform);
	}

	/// <summary>
	/// The display starts at particleStart, then LastSelectedTransform, then CameraFrontObject,
	/// whichever is first non-null.
	/// </summary>
	public static void AddMoney(int amount, Transform particleStart)
	{
		Player.Money += amount;
		instance.GUIElementPlayerData.UpdateDisplay(false, 3.0f);
		if (amount > 0)
		{
			AudioManager.PlaySound(AudioManager.Instance.SoundMoneyAdded);
			AudioManager.PlaySound(AudioManager.Instance.SoundCounterMoneyIncreased);

			ObjectInfoDisplayManager.CreateFlyingDisplay(particleStart ?? LastSelectedTransform ?? CameraFrontObject, amount, "upcoin", ObjectInfoDisplayManager.FlyingDisplayType.Money,
				new Vector2(30, 30));
		}
	}

	/// <summary>
	/// Going from 500 to 650 animates +150; going from 650 to 500 updates silently.
	/// </summary>
	public static void SetMoney(int amount)
	{
		int intAmount = amount - Player.Money;
		Player.Money = amount;
		instance.GUIElementPlayerData.UpdateDisplay(false, 3.0f);
		if (intAmount > 0)
		{
			AudioManager.PlaySound(AudioManager.Instance.SoundMoneyAdded);
			AudioManager.PlaySound(AudioManager.Instance.SoundCounterMoneyIncreased);

			ObjectInfoDisplayManager.CreateFlyingDisplay(LastSelectedTransform ?? CameraFrontObject, intAmount, "upcoin", ObjectInfoDisplayManager.FlyingDisplayType.Money,
				new Vector2(30, 30));
		}
	}

	/// <summary>
	/// Same delta logic as SetMoney, with the diamond sprite and a larger 50×50 display.
	/// </summary>
	public static void SetCoins(int amount)
	{
		int intAmount = amount - Player.Coins;
		Player.Coins = amount;
		instance.GUIElementPlayerData.UpdateDisplay(false, 3.0f);
		if (intAmount > 0)
		{
			AudioManager.PlaySound(AudioManager.Instance.SoundCoinsAdded);

			ObjectInfoDisplayManager.CreateFlyingDisplay(LastSelectedTransform ?? CameraFrontObject, intAmount, "Diamant", ObjectInfoDisplayManager.FlyingDisplayType.Diamonds,
				new Vector2(50, 50));
		}
	}

	/// <summary>
	/// Assigning CircusVisitorCount also raises OnIncreaseVisitors on an increase. Without
	/// animation the HUD refresh gets 1 instead of 3.
	/// </summary>
	public static void SetVisitor(int amount, bool showAnimation = true)
	{
		int intAmount = amount - Player.CircusVisitorCount;
		Player.CircusVisitorCount = amount;
		instance.GUIElementPlayerData.UpdateDisplay(
			false,
			showAnimation ? 3 : 1
		);
		if (showAnimation && intAmount > 0)
		{
			ObjectInfoDisplayManager.CreateFlyingDisplay(CameraFrontObject, intAmount, "icon_visitor", ObjectInfoDisplayManager.FlyingDisplayType.Visitor,
				new Vector2(50, 50));
		}
	}

    /// <summary>
    /// Like SetVisitor, but the display starts at the given transform.
    /// </summary>
    public static void SetVisitor(int amount, Transform fromTransform)
	{
		int intAmount = amount - Player.CircusVisitorCount;
		Player.CircusVisitorCount = amount;
		instance.GUIElementPlayerData.UpdateDisplay(false, 3.0f);
		if (intAmount > 0)
		{
			ObjectInfoDisplayManager.CreateFlyingDisplay(fromTransform, intAmount, "icon_visitor", ObjectInfoDisplayManager.FlyingDisplayType.Visitor,
				new Vector2(50, 50));
		}
    }

	/// <summary>
	/// Dispatches on the building's runtime type and the first matching branch wins, so branch
	/// order decides for shared subclasses. overPin means the tap hit the building's pin, which
	/// usually collects instead of opening a menu.
	/// </summary>
	public static void BuildingClick(Building building, bool overPin)
	{
		LastSelectedTransform = building.transform;
		if (building is BuildingField || building is BuildingProduction)
		{
			instance.selectedBuilding = building;
			if (!overPin)
			{
				ProductionManager.InitializeRingMenu();
			}
			else
			{
				// The collect path clears the selection right away because no menu stays open.
				ProductionManager.CollectItemRequest(building.Data.ID.Value);
				instance.selectedBuilding = null;
			}
		}
		else if (building is BuildingCircus)
		{
			GetGUIElement<GUICircusOverview>().Initialize();
		}
		else if (building is BuildingCharacter)
		{
			if (overPin)
			{
				VisitorManager.instance.ActivatePin((BuildingCharacter)building);
			}
		}
		else if (building is BuildingBoothTeaser)
		{
			GetGUIElement<GUITeaserPopup>().Initialize(GUITeaserPopup.TeaserType.Booth, ((BuildingBoothTeaser) building).BoothBuildingID);
		}
		else if (building is DolphinTeaser)
		{
			DolphinShowManager.Instance.OnClickTeaser();
		}
		else if (building is BuildingTrader)
		{
            // Below the unlock level only a teaser is shown and the not-yet-available pin is
            // hidden.
            if (Player.Level < TradingManager.LevelTraderTrailerUsable)
			{
				GetGUIElement<GUITeaserPopup>().Initialize(GUITeaserPopup.TeaserType.Trader);
				BuildingTrader.Instance.HideNotYetAvailablePin();
			}
			else
			{
				instance.selectedBuilding = building;
				// A finished pin collects the goods, a timer pin asks for the skip price, and
				// otherwise the trader menu opens.
				if (((BuildingTrader)building).FinishedPinActive())
				{
					TradingManager.ReceiveItemsRequest();
					instance.selectedBuilding = null;
				}
				else if (((BuildingTrader)building).TimerPinActive())
				{
					TradingManager.GetSkipWaitingTimePriceRequest();
					instance.selectedBuilding = null;
				}
				else
				{
					TradingManager.InitializeTraderMenu();					
				}
			}
		}
		else if(building is BuildingTradingPost)
		{
			// Batched requests are sent before deciding between the wholesale overview and the
			// trading menu.
			NetworkRequests.SendBatchedRequests();
			if (!overPin && WholesaleCustomerManager.ReadyForDelivery())
			{
				WholesaleCustomerManager.OpenOverviewWindow();
			}
			else
			{
				TradingManager.InitializeMenu(true);
			}
		}
		else if (building is BuildingWholesaleCustomer)
		{
			WholesaleCustomerManager.OpenOverviewWindow();
		}
		else if (building is BuildingObstacle || building is BuildingRuin)
		{
			instance.selectedBuilding = building;
			ObstacleManager.InitializeMenuRequest();
		}
		else if (building is BuildingTree)
		{
			if (!overPin)
			{
				instance.selectedBuilding = building;
				OpenTreeMenu();
			}
			else
			{
				// The selection is set only around the parameterless collect request and then
				// cleared.
				instance.selectedBuilding = building;
				DecorationManager.CollectDecorationItemRequest();
				instance.selectedBuilding = null;
			}
		}
		else if (building is BuildingDecoration)
		{
			instance.selectedBuilding = building;
			if (!overPin)
			{
				if (building.Data.ID != null)
				{
					DecorationManager.OpenDecorationInfo((int)building.Data.ID);
				}
			}
			else
			{
				if (building.Data.ID != null)
				{
					DecorationManager.CollectDecorationItemRequest((int)building.Data.ID);
				}
			}
			instance.selectedBuilding = null;
		}
		else if (building is BuildingStorage)
		{
			instance.selectedBuilding = building;
			ProductionManager.InitializeStockMenu(((BuildingStorage)building).IsSilo);
		}
		else if (building is BuildingBooth)
		{
			instance.selectedBuilding = building;
			if (!overPin)
			{
				ProductionManager.InitializeBoothMenu();
			}
			else
			{
				foreach (var production in ProductionManager.Productions)
				{
					// Collects the first finished production (Duration ≤ 0) of this booth; at most
					// one per click.
					if (production.BuildingID == SelectedBuilding.Data.ID && production.Duration <= 0)
					{
						NetworkRequests.CollectBoothItem(production.BuildingID);
						break;
					}
				}
			}
		}
		else if (building is BuildingMain)
		{
			ProfileManager.Initialize(ProfileManager.ProfileTab.Stats);
		}
		else if (building is BuildingGift)
		{
			SpecialOfferManager.OpenGift(((BuildingGift)building).GiftID);
		}
		else if(building is BuildingTrailer || building is BuildingStable)
		{
			instance.selectedBuilding = building;
		}
		else if (building is BuildingConfettiFountain)
		{
			GetGUIElement<GUIConfettiFountain>().Initialize();
		}
		// Every building click resets the notice timer.
		NoticeManager.Instance.UpdateTimer = 0.0f;
	}

	/// <summary>
	/// Only unowned extensions react; owned ones ignore clicks.
	/// </summary>
	public static void ExtensionClick(Extension extension)
	{
		if (!extension.Data.Owned)
		{
			ExtensionManager.InitializeExtensionMenuRequest(extension);
		}
	}

	#region BuildMode

	/// <summary>
	/// The previous selection is cancelled before the new one is selected, so only one building is
	/// in move mode.
	/// </summary>
	public static void BuildModeSelect(BuildingMoveable building)
	{
		BuildingManager.Cancel();
		instance.selectedBuilding = building;
		BuildingManager.Select();
		((GUIBuild)GetGUIElement(typeof(GUIBuild))).EnableButtons();
	}

	public static void BuildModeRotate()
	{
		BuildingManager.Rotate();
	}

	/// <summary>
	/// After deletion the selection is cleared and the build buttons are disabled.
	/// </summary>
	public static void BuildModeDestroy()
	{
		BuildingManager.Delete();
		instance.selectedBuilding = null;
		((GUIBuild)GetGUIElement(typeof(GUIBuild))).DisableButtons();
	}

	public static void BuildModeCancel()
	{
		BuildingManager.Cancel();
	}

	#endregion BuildMode

	#region Open Windows

	/// <summary>
	/// Typical window opener: close the current window unless it is already this one, block world
	/// clicks, hide the action bar and side HUDs (top stays), open the window, and set the state
	/// last.
	/// </summary>
	public static void OpenShop()
	{
		if (gameState != GameState.Shop)
		{
			CloseOpenWindow();
		}
		instance.SetClickActive(false);
		GetGUIElement(typeof(GUIActionBar)).Close();
		HideHUDs(false, true, true);
		GetGUIElement(typeof(GUIBottom)).Open();
		GetGUIElement(typeof(GUIShop)).Open();
		gameState = GameState.Shop;
	}

	public static void OpenRelationsMenu()
	{
		if (gameState != GameState.Relations)
		{
			CloseOpenWindow();
		}
		instance.SetClickActive(false);
		GetGUIElement(typeof(GUIActionBar)).Close();
		HideHUDs(false, true, true);
		GetGUIElement(typeof(GUIVisitFriendBar)).Close();
		GetGUIElement(typeof(GUIBottom)).Open();
		GetGUIElement(typeof(GUIRelations)).Open();
		gameState = GameState.Relations;
	}

	/// <summary>
	/// Build mode keeps world clicks on and subscribes Move, so taps select buildings and drags
	/// move them; the buttons stay disabled until something is selected.
	/// </summary>
	public static void OpenBuildMenu()
	{
		if (gameState != GameState.Build)
		{
			CloseOpenWindow();
		}
		instance.SetMoveActive(true);
		GetGUIElement(typeof(GUIActionBar)).Close();
		HideHUDs(false, true, true);
		GetGUIElement(typeof(GUIBuild)).Open();
		((GUIBuild)GetGUIElement(typeof(GUIBuild))).DisableButtons();
		ExtensionManager.SetBuildMode(true);
		
		gameState = GameState.Build;
		ObjectInfoDisplayManager.DeactivateAllDisplays();
	}

	public static void OpenProductionMenu()
	{
		if (gameState != GameState.Production)
		{
			CloseOpenWindow();
		}
		instance.SetClickActive(false);
		GetGUIElement(typeof(GUIActionBar)).Close();
		HideHUDs(false, true, true);
		GetGUIElement(typeof(GUIRingMenu)).Open();
		gameState = GameState.Production;
		HighlightAndZoomToSelectedBuilding(true);
		ObjectInfoDisplayManager.DeactivateAllDisplays();
	}

	/// <summary>
	/// Hides all three HUDs and replays the GUIClickBlock tween from its start on every open.
	/// </summary>
	public static void OpenTradingMenu()
	{
		if (gameState != GameState.Trading)
		{
			CloseOpenWindow();
		}
		instance.SetClickActive(false);
		GetGUIElement(typeof(GUIActionBar)).Close();
		HideHUDs(true, true, true);
		GetGUIElement(typeof(GUICustomer)).Open();
		instance.GUIClickBlock.gameObject.SetActive(true);
		instance.GUIClickBlock.ResetToBeginning();
		instance.GUIClickBlock.PlayForward();
		gameState = GameState.Trading;
	}

	public static void OpenWholesaleCustomerMenu()
	{
		if (gameState != GameState.WholesaleCustomer)
		{
			CloseOpenWindow();
		}
		instance.SetClickActive(false);
		GetGUIElement(typeof(GUIActionBar)).Close();
		HideHUDs(true, true, true);
		GetGUIElement(typeof(GUIWholesaleCustomer)).Open();
		instance.GUIClickBlock.gameObject.SetActive(true);
		instance.GUIClickBlock.ResetToBeginning();
		instance.GUIClickBlock.PlayForward();
		gameState = GameState.WholesaleCustomer;
	}

	public static void OpenObstacleMenu()
	{
		if (gameState != GameState.Obstacle)
		{
			CloseOpenWindow();
		}
		instance.SetClickActive(false);
		GetGUIElement(typeof(GUIActionBar)).Close();
		HideHUDs(false, true, true);
		instance.GUIClickBlock.gameObject.SetActive(true);
		instance.GUIClickBlock.ResetToBeginning();
		instance.GUIClickBlock.PlayForward();
		gameState = GameState.Obstacle;
	}

	/// <summary>
	/// Closes unconditionally, so reopening the storage menu runs the storage teardown first.
	/// </summary>
	public static void OpenStorageMenu()
	{
		CloseOpenWindow();
		instance.SetClickActive(false);
		GetGUIElement(typeof(GUIActionBar)).Close();
		HideHUDs(true, true, true);
		GetGUIElement(typeof(GUIStorageMenu)).Open();
		instance.GUIClickBlock.gameObject.SetActive(true);
		instance.GUIClickBlock.ResetToBeginning();
		instance.GUIClickBlock.PlayForward();
		gameState = GameState.Storage;
	}

	public static void OpenTraderMenu()
	{
		CloseOpenWindow();
		instance.SetClickActive(false);
		GetGUIElement(typeof(GUIActionBar)).Close();
		HideHUDs(true, true, true);
		GetGUIElement(typeof(GUITraderMenu)).Open();
		instance.GUIClickBlock.gameObject.SetActive(true);
		instance.GUIClickBlock.ResetToBeginning();
		instance.GUIClickBlock.PlayForward();
		gameState = GameState.Trader;
	}

	/// <summary>
	/// The state is set before the window opens and before the highlight and zoom.
	/// </summary>
	public static void OpenBoothMenu()
	{
		if (gameState != GameState.Booth)
		{
			CloseOpenWindow();
		}
		gameState = GameState.Booth;
		instance.SetClickActive(false);
		GetGUIElement(typeof(GUIActionBar)).Close();
		HideHUDs(false, true, true);
		GetGUIElement(typeof(GUIBoothMenu)).Open();
		HighlightAndZoomToSelectedBuilding(true);
		ObjectInfoDisplayManager.DeactivateAllDisplays();
    }
    
	/// <summary>
	/// Leaves the action bar and HUDs as they are.
	/// </summary>
	public static void OpenSearchMenu()
	{
		if (gameState != GameState.Search)
		{
			CloseOpenWindow();
		}
		instance.SetClickActive(false);
		GetGUIElement(typeof(GUISearchMenu)).Open();
		instance.GUIClickBlock.gameObject.SetActive(true);
		instance.GUIClickBlock.ResetToBeginning();
		instance.GUIClickBlock.PlayForward();
		gameState = GameState.Search;
	}

	public static void OpenMessageMenu()
	{
		if (gameState != GameState.Message)
		{
			CloseOpenWindow();
		}
		instance.SetClickActive(false);
		GetGUIElement(typeof(GUIActionBar)).Close();
		HideHUDs(true, true, true);
		GetGUIElement(typeof(GUIMessageMenu)).Open();
		instance.GUIClickBlock.gameObject.SetActive(true);
		instance.GUIClickBlock.ResetToBeginning();
		instance.GUIClickBlock.PlayForward();
		gameState = GameState.Message;
	}

	public static void OpenExtensionMenu()
	{
		if (gameState != GameState.Extension)
		{
			CloseOpenWindow();
		}
		instance.SetClickActive(false);
		GetGUIElement(typeof(GUIActionBar)).Close();
		HideHUDs(false, true, true);
		GetGUIElement(typeof(GUIExtensionMenu)).Open();
		instance.GUIClickBlock.gameObject.SetActive(true);
		instance.GUIClickBlock.ResetToBeginning();
		instance.GUIClickBlock.PlayForward();
		gameState = GameState.Extension;
	}

	public static void OpenStoryQuestMenu()
	{
		if (gameState != GameState.StoryQuest)
		{
			CloseOpenWindow();
		}
		instance.SetClickActive(false);
		GetGUIElement(typeof(GUIActionBar)).Close();
		HideHUDs(true, true, true);
		GetGUIElement(typeof(GUIStoryQuest)).Open();
		gameState = GameState.StoryQuest;
	}

	/// <summary>
	/// Uses ForceCloseAllPopups, which also closes every other active GUI element except the player
	/// data panel.
	/// </summary>
	public static void OpenCircusShowMenu()
	{
		if (gameState != GameState.CircusShow)
		{
			ForceCloseAllPopups();
		}
		instance.SetClickActive(false);
		GetGUIElement(typeof(GUIActionBar)).Close();
		GetGUIElement(typeof(GUICircusShowNew)).Open();
		HideHUDs(true, true, true);
		instance.GUIClickBlock.gameObject.SetActive(true);
		instance.GUIClickBlock.ResetToBeginning();
		instance.GUIClickBlock.PlayForward();
		gameState = GameState.CircusShow;
	}

	/// <summary>
	/// Only the right HUD hides for the task menu.
	/// </summary>
	public static void OpenTaskMenu()
	{
		if (gameState != GameState.Task)
		{
			CloseOpenWindow();
		}
		instance.SetClickActive(false);
		GetGUIElement(typeof(GUIActionBar)).Close();
		HideHUDs(false, false, true);
		GetGUIElement(typeof(GUITaskMenu)).Open();
		gameState = GameState.Task;
	}

	public static void OpenSkipTaskCooldownMenu()
	{
		if (gameState != GameState.SkipTaskCooldown)
		{
			CloseOpenWindow();
		}
		instance.SetClickActive(false);
		GetGUIElement(typeof(GUIActionBar)).Close();
		HideHUDs(false, true, true);
		GetGUIElement(typeof(GUISkipTaskCooldown)).Open();
		instance.GUIClickBlock.gameObject.SetActive(true);
		instance.GUIClickBlock.ResetToBeginning();
		instance.GUIClickBlock.PlayForward();
		gameState = GameState.SkipTaskCooldown;
	}

	public static void OpenProfileMenu()
	{
		if (gameState != GameState.Profile)
		{
			CloseOpenWindow();
		}
		instance.SetClickActive(false);
		GetGUIElement(typeof(GUIActionBar)).Close();
		HideHUDs(true, true, true);
		GetGUIElement(typeof(GUIProfileMenu)).Open();
		instance.GUIClickBlock.gameObject.SetActive(true);
		instance.GUIClickBlock.ResetToBeginning();
		instance.GUIClickBlock.PlayForward();
		gameState = GameState.Profile;
	}

	/// <summary>
	/// Highlights and zooms to the selected tree; CloseCurrentWindow undoes both.
	/// </summary>
	public static void OpenTreeMenu()
	{
		if (gameState != GameState.Tree)
		{
			CloseOpenWindow();
		}
		instance.SetClickActive(false);
		GetGUIElement(typeof(GUIActionBar)).Close();
		HideHUDs(false, true, true);
		GetGUIElement(typeof(GUITreeMenu)).Open();
		gameState = GameState.Tree;
		HighlightAndZoomToSelectedBuilding(true);
		ObjectInfoDisplayManager.DeactivateAllDisplays();
	}

	public static void OpenErrorMenu()
	{
		if (gameState != GameState.Error)
		{
			CloseOpenWindow();
		}
		instance.SetClickActive(false);
		GetGUIElement(typeof(GUIActionBar)).Close();
		HideHUDs(false, true, true);
		GetGUIElement(typeof(GUIError)).Open();
		gameState = GameState.Error;
	}
	
	public static void OpenArtistMenu()
	{
        if (gameState != GameState.Artist)
		{
			CloseOpenWindow();
		}
		instance.SetClickActive(false);
		GetGUIElement<GUIActionBar>().Close();
		HideHUDs(false, true, true);
		GetGUIElement<Characters.Artists.GUIArtistsWindow>().Open();
		gameState = GameState.Artist;
	}

	public static void OpenAnimalMenu()
	{
		if (gameState != GameState.Animal)
		{
			CloseOpenWindow();
		}
		instance.SetClickActive(false);
		GetGUIElement<GUIActionBar>().Close();
		HideHUDs(false, true, true);
		GetGUIElement<Characters.Animals.GUIAnimalWindow>().Open();
		gameState = GameState.Animal;
	}

	#endregion Open Windows

	/// <summary>
	/// World clicks are off while the blocker is visible. Transparent mode uses 5% alpha, so the
	/// scene stays visible but cannot be clicked.
	/// </summary>
	public static void ShowWaitForNetworkScreen(bool setActive, bool transparent = false)
	{
		instance.SetClickActive(!setActive);
		if (setActive)
		{
			instance.clickBlockWaitForNetworkRequest.alpha = transparent ? 0.05f : 1f;
		}
		instance.clickBlockWaitForNetworkRequest.gameObject.SetActive(setActive);
	}

	/// <summary>
	/// Info displays are reactivated only after the game has finished loading.
	/// </summary>
	public static void CloseOpenWindow()
	{
		instance.CloseCurrentWindow();
		if (!GameInitialized)
		{
			return;
		}
		ObjectInfoDisplayManager.ActivateAllDisplays();
		ObjectInfoDisplayManager.UpdateAllDisplays();
	}

	/// <summary>
	/// Runs the teardown for the current state, then the common reset to Overview. Highlight and
	/// zoom are reset before selectedBuilding is cleared, because the reset reads that field.
	/// </summary>
	public void CloseCurrentWindow()
	{
		switch (gameState)
		{
			case GameState.Shop:
				GetGUIElement(typeof(GUIShop)).Close();
				GetGUIElement(typeof(GUIBottom)).Close();
				break;
			case GameState.Relations:
				GetGUIElement(typeof(GUIRelations)).Close();
				GetGUIElement(typeof(GUIBottom)).Close();
				break;
			case GameState.Build:
			// Accept mode shares the build-mode teardown.
			case GameState.AcceptBuilding:
				SetMoveActive(false);
				BuildModeCancel();
				GetGUIElement(typeof(GUIBuild)).Close();
				ExtensionManager.SetBuildMode(false);
				selectedBuilding = null;
				ObjectInfoDisplayManager.ActivateAllDisplays();
				ObjectInfoDisplayManager.UpdateAllDisplays();
				break;
			case GameState.Production:
				GetGUIElement(typeof(GUIRingMenu)).Close();
				ResetHighlightAndZoomFromSelectedBuilding();
				selectedBuilding = null;
				ObjectInfoDisplayManager.ActivateAllDisplays();
				ObjectInfoDisplayManager.UpdateAllDisplays();
				break;
			case GameState.Trading:
				GetGUIElement(typeof(GUICustomer)).Close();
				break;
			case GameState.WholesaleCustomer:
				GetGUIElement(typeof(GUIWholesaleCustomer)).Close();
				break;
			case GameState.Obstacle:
				selectedBuilding = null;
				break;
			case GameState.Storage:
				GetGUIElement(typeof(GUIStorageMenu)).Close();
				selectedBuilding = null;
				break;
			case GameState.Trader:
				GetGUIElement(typeof(GUITraderMenu)).Close();
				selectedBuilding = null;
				break;
			case GameState.CircusShow:
				GetGUIElement(typeof(GUICircusShowNew)).Close();
				GetGUIElement<GUICircusOverview>().Close();
				selectedBuilding = null;
				break;
			case GameState.Booth:
				GetGUIElement(typeof(GUIBoothMenu)).Close();
				ResetHighlightAndZoomFromSelectedBuilding();
				selectedBuilding = null;
				ObjectInfoDisplayManager.ActivateAllDisplays();
				ObjectInfoDisplayManager.UpdateAllDisplays();
				break;
			case GameState.Search:
				GetGUIElement(typeof(GUISearchMenu)).Close();
				break;
			case GameState.Message:
				GetGUIElement(typeof(GUIMessageMenu)).Close();
				break;
			case GameState.Extension:
				GetGUIElement(typeof(GUIExtensionMenu)).Close();
				break;
			case GameState.Task:
				GetGUIElement(typeof(GUITaskMenu)).Close();
				break;
			case GameState.StoryQuest:
				GetGUIElement(typeof(GUIStoryQuest)).Close();
				StoryQuestManager.CloseWindow();
				break;
			case GameState.SkipTaskCooldown:
				GetGUIElement(typeof(GUISkipTaskCooldown)).Close();
				break;
			case GameState.Profile:
				GetGUIElement(typeof(GUIProfileMenu)).Close();
				break;
			case GameState.Tree:
				GetGUIElement(typeof(GUITreeMenu)).Close();
				ResetHighlightAndZoomFromSelectedBuilding();
				selectedBuilding = null;
				ObjectInfoDisplayManager.ActivateAllDisplays();
				ObjectInfoDisplayManager.UpdateAllDisplays();
				break;
			case GameState.Error:
				GetGUIElement(typeof(GUIError)).Close();
				break;
			case GameState.Animal:
				GetGUIElement<Characters.Animals.GUIAnimalWindow>().Close();
				ObjectInfoDisplayManager.ActivateAllDisplays();
				ObjectInfoDisplayManager.UpdateAllDisplays();
				break;
			case GameState.Artist:
				GetGUIElement<Characters.Artists.GUIArtistsWindow>().Close();
				ObjectInfoDisplayManager.ActivateAllDisplays();
				ObjectInfoDisplayManager.UpdateAllDisplays();
				break;
		}
		// Common reset for every state, including Overview: clicks back on, click block hidden,
		// last selection cleared, the home or friend bar reopened, HUDs shown.
		SetClickActive(true);
		GUIClickBlock.gameObject.SetActive(false);
		gameState = GameState.Overview;
		LastSelectedTransform = null;
		if (!ActualVisitedFriendID.HasValue)
		{
			GetGUIElement(typeof(GUIActionBar)).Open();
		}
		else
		{
			GetGUIElement(typeof(GUIVisitFriendBar)).Open();
		}
		ShowHUDs();
	}


	/// <summary>
	/// Closes the current window, then every other active GUI element except the player data panel.
	/// </summary>
	public static void ForceCloseAllPopups()
	{
		CloseOpenWindow();
		foreach (GUIBase element in instance.GUIElements)
		{
			if (element is GUIPlayerData)
			{
				continue;
			}
			if (element != null && element.gameObject.activeSelf)
			{
				try
				{
					// SendMessage lets each window run its own close handling. DontRequireReceiver
					// skips windows without the method, and exceptions are swallowed so one window
					// cannot stop the loop.
					element.SendMessage("OnClickClose", null, SendMessageOptions.DontRequireReceiver);
				}
				catch { }
				element.Close();
			}
		}
		ShowHUDs();
		GetGUIElement<GUIActionBar>().Open();
	}

	/// <summary>
	/// Matches the exact runtime type, not subclasses, and returns null when no element matches.
	/// </summary>
	public static GUIBase GetGUIElement(Type type)
	{
		return instance.GUIElements.Find(obj => obj.GetType() == type);
	}

	public static T GetGUIElement<T>() where T : GUIBase
	{
		var type = typeof(T);
		// The cast cannot fail because the type matched exactly; the result is null when nothing
		// matches.
		return (T) instance.GUIElements.Find(obj => obj.GetType() == type);
	}

	/// <summary>
	/// Turning on shows only one of the two blockers; turning off always hides both.
	/// </summary>
	public static void SetClickBlock(bool state, bool transparentBlockEverything = false)
	{
		if (state)
		{
			if (transparentBlockEverything)
			{
				instance.GUIClickBlockTransp1000.gameObject.SetActive(true);
			}
			else
			{
				instance.GUIClickBlock.gameObject.SetActive(true);
			}
		}
		else
		{
			instance.GUIClickBlockTransp1000.gameObject.SetActive(false);
			instance.GUIClickBlock.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The side HUDs hide unless told otherwise, as for most windows.
	/// </summary>
	public static void HideHUDs(bool hideTopHUD, bool hideLeftHUD = true, bool hideRightHUD = true)
	{
		// A forward tween slides a HUD out. Hiding the left HUD also hides the notice window and
		// sets LeftHUDHidden.
		if (hideTopHUD)
		{
			instance.HUDTopContainer.GetComponent<TweenPosition>().PlayForward();
		}
		if (hideLeftHUD)
		{
			instance.HUDLeftContainer.GetComponent<TweenPosition>().PlayForward();
			NoticeManager.HideNoticeWindow(true);
			LeftHUDHidden = true;
		}
		if (hideRightHUD)
		{
			instance.HUDRightContainer.GetComponent<TweenPosition>().PlayForward();
		}
	}

	/// <summary>
	/// Reverses all three tweens and shows the notice window again, whatever was hidden before.
	/// </summary>
	public static void ShowHUDs()
	{
		instance.HUDTopContainer.GetComponent<TweenPosition>().PlayReverse();
		instance.HUDLeftContainer.GetComponent<TweenPosition>().PlayReverse();
		instance.HUDRightContainer.GetComponent<TweenPosition>().PlayReverse();
		NoticeManager.HideNoticeWindow(false);
		LeftHUDHidden = false;
	}

	[SerializeField]
	private List<AudioSource> ambientAudioSources;
	[SerializeField]
	private AudioClip soundButtonClick;
	[SerializeField]
	private GUILoading loadingScreen;
	[SerializeField]
	private UISprite clickBlockWaitForNetworkRequest;

	/// <summary>
	/// A window counts as open when its element is active and its GameObject name starts with
	/// "Window".
	/// </summary>
	public static bool IsAnyWindowOpen
	{
		get
		{
			foreach (var element in instance.GUIElements)
			{
				if (element != null && element.gameObject.activeSelf)
				{
					if (element.name.StartsWith("Window"))
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	public GameObject Director;

	public GameObject AdventCalendarPrefab;

	public UITweener GUIClickBlock;
	public GameObject GUIClickBlockTransp1000;

	public static void InstantiateItemDisplay(string spriteName, int amount, Transform building)
	{
		// The screen offset is random in [-40, 40) on both axes.
		UIObjectInfoDisplay display = UIObjectInfoDisplay.CreateNewInfoDisplay(instance.ItemDisplay, building, false, new Vector2(-40 + Random.value * 80, -40 + Random.value * 80));
		display.ChangeText(amount.ToString());
		display.ChangeSprite(spriteName, null);
		// The display drifts up 3–4.5 units with a sideways spread of ±0.5 units over 4 seconds.
		display.SetMoveAction(new Vector3(-0.5f + Random.value * 1.0f, 3 + Random.value * 1.5f, -0.5f + Random.value * 1.0f), 4.0f, true);
	}

	public UIObjectInfoDisplay ItemDisplay;

	public float CameraMoveToBuildingSpeed;

	public Color ColorHighlighted;

	/// <summary>
	/// Moves the selected building to the SelectedBuilding layer, starts its loop tween, and
	/// centers the camera on it at height 5.25 with a type-specific tilt, then orbits around it.
	/// </summary>
	public static void HighlightAndZoomToSelectedBuilding(bool storePosition = true)
	{
		if (instance.selectedBuilding != null)
		{
			ChangeLayerOfChildren(instance.selectedBuilding.transform, "SelectedBuilding");
			instance.selectedBuilding.PlayLoopTween();

			// Production buildings and trees get a steeper -6 tilt; every other building gets
			// -1.5.
			float newRotationX = SelectedBuilding is BuildingProduction || SelectedBuilding is BuildingTree ? -6 : -1.5f;
			// The position is stored only when the camera is idle, so a pose in the middle of an
			// animation is never saved as the return point.
			if(!CameraController.IsInAction && storePosition)
				CameraController.StorePosition();
			CameraController.CameraTransform.eulerAngles = new Vector3(0, CameraController.CameraTransform.eulerAngles.y, CameraController.CameraTransform.eulerAngles.z);
			Vector2 pos = new Vector2(instance.selectedBuilding.transform.position.x, instance.selectedBuilding.transform.position.z);
			Quaternion rot = Quaternion.Euler(newRotationX, CameraController.CameraTransform.eulerAngles.y, CameraController.CameraTransform.eulerAngles.z);
			CameraController.CenterOnPoint(pos, instance.CameraMoveToBuildingSpeed, 5.25f, rot);
			CameraController.RotateAround(3.0f, instance.selectedBuilding.transform.position);
		}
	}

	/// <summary>
	/// Resets layer and tween when something is selected, and always moves the camera back to its
	/// stored position.
	/// </summary>
	public static void ResetHighlightAndZoomFromSelectedBuilding()
	{
		if (instance.selectedBuilding != null)
		{
			ChangeLayerOfChildren(instance.selectedBuilding.transform, "Building");
			instance.selectedBuilding.StopLoopTween();
		}

		CameraController.MoveToStoredPosition(instance.CameraMoveToBuildingSpeed);
	}

	/// <summary>
	/// Switches from one building's menu to another. With an existing selection, the old building
	/// is unhighlighted and the camera animates over; otherwise the normal highlight runs. Either
	/// way ClickAction(false) follows.
	/// </summary>
	public static void ActivateBuildingFromWithinAnotherBuilding(Building building)
	{
		if (building != null)
		{
			if (SelectedBuilding != null)
			{
				ChangeLayerOfChildren(SelectedBuilding.transform, "Building");
				SelectedBuilding.StopLoopTween();
				SelectedBuilding = building;
				MoveToNextBuilding(building);
			}
			else
			{
				SelectedBuilding = building;
				// The Building argument converts to bool through UnityEngine.Object's implicit
				// conversion, so storePosition is true here because building is not null.
				HighlightAndZoomToSelectedBuilding(building);
			}
			building.ClickAction(false);
		}
	}

	/// <summary>
	/// Highlights the new building and animates the camera to it from its current pose instead of
	/// jumping.
	/// </summary>
	public static void MoveToNextBuilding(Building building)
	{
		if (building != null)
		{
			ChangeLayerOfChildren(building.transform, "SelectedBuilding");
			building.PlayLoopTween();

			float newRotationX = building is BuildingProduction || building is BuildingTree ? -6 : -1.5f;
			Vector3 oldPosition = CameraController.CameraTransform.position;
			Quaternion oldRotation = CameraController.CameraTransform.rotation;
			Vector2 pos = new Vector2(building.transform.position.x, building.transform.position.z);
			Quaternion rot = Quaternion.Euler(newRotationX, CameraController.CameraTransform.eulerAngles.y, CameraController.CameraTransform.eulerAngles.z);
			CameraController.CameraTransform.eulerAngles = new Vector3(0, CameraController.CameraTransform.eulerAngles.y, CameraController.CameraTransform.eulerAngles.z);
			// CenterOnPoint is used here for the target point it returns.
			Vector3 point = CameraController.CenterOnPoint(pos, instance.CameraMoveToBuildingSpeed, 5.25f, rot);
			// The saved pose is put back so MoveToPoint animates from where the camera was.
			CameraController.CameraTransform.position = oldPosition;
			CameraController.CameraTransform.rotation = oldRotation;
			CameraController.MoveToPoint(point, rot, instance.CameraMoveToBuildingSpeed, true);
			CameraController.RotateAround(3.0f, building.transform.position);
		}
	}


	public static void MoveCameraToBuilding(Building building, float yDistance = 5.25f, bool centerOnPin = false)
	{
		Vector2 pos;
		// Looks for a child named "PINTransform"; it is used only when centerOnPin is true and the
		// child exists.
		var pin = building.gameObject.transform.Find("PINTransform");
		if (centerOnPin && pin != null)
		{
			pos = new Vector2(pin.position.x, pin.position.z);
		}
		else
		{
			pos = new Vector2(building.transform.position.x, building.transform.position.z);
		}
		Quaternion rot = CameraController.CameraTransform.rotation;
		Vector3 point = CameraController.CenterOnPoint(pos, instance.CameraMoveToBuildingSpeed, yDistance, rot);
		CameraController.MoveToPoint(point, rot, instance.CameraMoveToBuildingSpeed, true);
	}

	/// <summary>
	/// Walks the hierarchy depth-first and sets the layer on the transform and all its descendants.
	/// </summary>
	public static void ChangeLayerOfChildren(Transform trans, string layerName)
	{
		trans.gameObject.layer = LayerMask.NameToLayer(layerName);
		foreach (Transform positionTransform in trans)
		{
			ChangeLayerOfChildren(positionTransform, layerName);
		}
	}

	/// <summary>
	/// Opens the game's store listing with Application.OpenURL.
	/// </summary>
	public static void OpenGameStorePage()
	{        
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.alvario.myfreecircus");
	}

	public static void PlayButtonSound()
	{
		// Silent until the game has finished loading; clicks play at 0.25 volume.
		if (GameInitialized)
		{
			AudioManager.PlaySound(instance.soundButtonClick, 0.25f);
		}
	}

	public static void PlayPopupSound()
	{
		// Skipped while the same popup sound is still playing, so sounds never overlap.
		if (GameInitialized && !AudioManager.IsSoundPlaying(AudioManager.Instance.SoundPopup.name))
		{
			AudioManager.PlaySound(AudioManager.Instance.SoundPopup);
		}
	}

	/// <summary>
	/// Opens a confirmation popup under popup number 1, then switches back to 0. Plain English text
	/// is used when translations are not loaded yet, and the Yes button calls DeleteAccount by its
	/// name.
	/// </summary>
	public void DeleteAccountRequest()
	{
		PopupManager.ChangePopupNumber(1);
		if (TranslationManager.IsInitialized)
		{
			PopupManager.NewPopup(TranslationManager.GetTranslation("popup_deleteAccount"),
				new PopupManager.PopupButton(TranslationManager.GetTranslation("btn_yes"), this, "DeleteAccount"),
				new PopupManager.PopupButton(TranslationManager.GetTranslation("btn_no"), null, string.Empty));
		}
		else
		{
			PopupManager.NewPopup("Delete and completely reset this account?",
				new PopupManager.PopupButton("Yes", this, "DeleteAccount"),
				new PopupManager.PopupButton("No", null, string.Empty));
		}
		PopupManager.ChangePopupNumber(0);
	}

	public void DeleteAccount()
	{
	}

	public void QuitApplication()
	{
		Application.Quit();
	}

	/// <summary>
	/// Advances the scene timer, runs the periodic status update, and handles the Escape key.
	/// </summary>
	void Update()
	{
		TimeSinceSceneLoad += Time.deltaTime;

		userUpdateTimer -= Time.deltaTime;
		if (userUpdateTimer <= 0)
		{
			// Skipped during friend visits or while the sync window is visible. The timer stays at
			// or below zero, so the check repeats next frame.
			if (!ActualVisitedFriendID.HasValue && !GetGUIElement<GUIWaitForSync>().gameObject.activeSelf)
			{
				userUpdateTimer = 300;

				// Unused assets are unloaded on every periodic cycle.
				Resources.UnloadUnusedAssets();

				NetworkRequests.GetUserStatusUpdate();
			}
		}

		// On Android, Unity reports the back button as KeyCode.Escape. The shortcut closes
		// everything and asks whether to quit, except during tutorials or blocked input.
		if (GameInitialized && Input.GetKeyDown(KeyCode.Escape) && !InputManager.BlockInput && !Circus.Tutorials.TutorialManager.InTutorial)
		{
			ForceCloseAllPopups();
			PopupManager.ChangePopupNumber(1);
			PopupManager.NewPopup(TranslationManager.GetTranslation("popup_closeApp"), new PopupManager.PopupButton(TranslationManager.GetTranslation("Yes"), this, "QuitApplication"), new PopupManager.PopupButton(TranslationManager.GetTranslation("No"), null, string.Empty));
			PopupManager.ChangePopupNumber(0);
		}
	}


	void OnApplicationPause(bool pauseStatus)
	{
		// Notices are saved when the app is paused after loading.
		if (GameInitialized && pauseStatus)
		{
			NoticeManager.Save();
		}

		// Runs only when resuming after a recorded pause, on the own circus.
		if (Player != null && !pauseStatus && applicationInactive)
		{
			if (!ActualVisitedFriendID.HasValue)
			{
				// Makes sure the key exists before it is parsed.
				if (!PlayerPrefs.HasKey("LastTimeOpen_" + Player.ID))
				{
					PlayerPrefs.SetString("LastTimeOpen_" + Player.ID, DateTime.Now.ToShortDateString());
				}
				DateTime oldTime = DateTime.Parse(PlayerPrefs.GetString("LastTimeOpen_" + Player.ID));
				TimeSpan timeDiff = DateTime.Now - oldTime;

				//when returning from pause reset connection timer!(otherwirse closing popup appears!)
				NetworkManager.ServerTimeoutTimer = 0f;
				// Sends the refresh batch once; the serverUpdateInProgress guard drops repeats.
				UpdateCircus ();
			}
		}
		else if (pauseStatus && !applicationInactive)
		{
			// On entering pause, batched requests are flushed and the time is stored.
			NetworkRequests.SendBatchedRequests();
			string time = DateTime.Now.ToShortTimeString();
			if (Player != null)
			{
				PlayerPrefs.SetString("LastTimeOpen_" + Player.ID, time);
			}
		}
		// Remembered for the next call, so only transitions take the branches above.
		applicationInactive = pauseStatus;

        if (pauseStatus)
        {
            return;
        }

    }

    #region GetServerUpdates

    /// <summary>
    /// Clears the UpdateCircus guard so the next resume can send another batch.
    /// </summary>
    public static void OnRefreshGameStateFinished()
    {
        instance.serverUpdateInProgress = false;
    }


	/// <summary>
	/// Sends the refresh request batch. Further calls return at once until
	/// OnRefreshGameStateFinished clears the flag.
	/// </summary>
	public static void UpdateCircus()
	{
		if (instance.serverUpdateInProgress)
		{
			return;
		}
		instance.serverUpdateInProgress = true;

		NetworkRequests.GetUserStatusUpdate();
        NetworkRequests.GetPaymentOffers();
		NetworkRequests.GetNewPaymentOffers(false);
		NetworkRequests.GetCurrentStructurePack();
		NetworkRequests.GetCircusShowOverview();
        NetworkRequests.GetCircusCustomers();
        NetworkRequests.GetConfettiCustomers();
        NetworkRequests.GetCashDeskStatus(true);
		NetworkRequests.TraderGetTradings();
		NetworkRequests.RefreshGameState();
		NetworkRequests.GetAvailableSiloBoosters(false);

    }

    #endregion

    /// <summary>
    /// Removes input and payment handlers so the old instance is not called after the scene
    /// reloads.
    /// </summary>
    private void OnDestroy()
	{
		SetClickActive(false);
		SetMoveActive(false);
		if (Payment != null)
		{
			Payment.OnError -= PaymentModuleOnError;
			Payment.OnPurchase -= PaymentModuleOnPurchase;
			Payment.OnPaymentInitialized -= PaymentInitializedShowGui;
			Payment.OnUserCancled -= PaymentModuleOnUserCancled;
			Payment.OnPaymentSuccessfully -= PaymentModuleOnPaymentSuccessfully;
		}
	}

	/// <summary>
	/// Opens the accept mode for a newly placed building. Colliders of all other buildings are
	/// disabled so only the new one can be hit.
	/// </summary>
	public static void AcceptBuildingMode(Building newBuilding)
	{
		CloseOpenWindow();
        BuildingManager.Buildings.ForEach(b =>
        {
            Collider coll = b.GetComponent<Collider>();
            if (coll != null && b != newBuilding)
            {
                coll.enabled = false;
            }
        });
		instance.SetMoveActive(true);
		GetGUIElement(typeof(GUIActionBar)).Close();
		HideHUDs(false, true, true);
        GetGUIElement<GUIBuild>().OpenAccept();
        ((GUIBuild)GetGUIElement(typeof(GUIBuild))).DisableButtons();
		ExtensionManager.SetBuildMode(true);

		gameState = GameState.AcceptBuilding;
		ObjectInfoDisplayManager.DeactivateAllDisplays();

        // Cancels any earlier build selection before selecting the new building.
        BuildingManager.Cancel();
		instance.selectedBuilding = newBuilding;

        // Let it be selectable only if we don't use the static position and not in tutorial!
        if (!newBuilding.UseStaticPosition && !newBuilding.InTutorial) 
        {
            BuildingManager.Select();
        }

        ((GUIBuild)GetGUIElement(typeof(GUIBuild))).EnableAcceptButtons();
	}


    /// <summary>
    /// Set only by SetupLowEndDevices and never cleared there.
    /// </summary>
    public static bool LowEndDevice = false;


    /// <summary>
    /// Starts a coroutine on the instance that waits the given number of seconds and then calls
    /// Application.Quit.
    /// </summary>
    public static void KillGame(float secondsUntilKill)
    {
		instance.StartCoroutine(KillDaGame(secondsUntilKill));
    }

    private static IEnumerator KillDaGame(float secondsUntilKill)
    {
	  	yield return new WaitForSeconds(secondsUntilKill);
	  	Application.Quit();
    }
}
