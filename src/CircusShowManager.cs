using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using Characters;
using Circus.Tutorials;
using System;
using JsonWorkaround;

/// <summary>
/// The manager for the circus show
/// </summary>
public class CircusShowManager : MonoBehaviour
{
	/// <summary>
	/// The Tent expansion level dependent on the player level, from the game's configuration; kept
	/// over the scene loads of a friend visit, which do not fetch it again
	/// </summary>
	public static readonly Dictionary<int, int> CircusTentModelConfig = new Dictionary<int, int>();

	/// <summary>
	/// The selected protagonists for the show
	/// </summary>
	public List<CircusCharacterModel> SelectedCharsForShow = new List<CircusCharacterModel>();

	/// <summary>
	/// Add a new character to the list of protagonists that will perform the show
	/// </summary>
	/// <param name="character">Character.</param>
	public static void AddCharacterToShow(CircusCharacterModel character)
	{
		// Calculate the remaining training time
		var cooldownTime = character.TrainingStarttime + character.TrainingTimer - Time.realtimeSinceStartup;
		
		// Only show characters that are not in the selected charsfor show list and that are not training and still have a remaining cooldown time
		if (cooldownTime <= 0f 
			&& character.ModelTrainingState == CircusCharacterModel.TrainingState.NotTraining 
			&& character.Cooldown <= 0f 
			&& Instance.SelectedCharsForShow.Count < 4 
			&& !Instance.SelectedCharsForShow.Contains(character)) 
		{
			// The selection is capped at four because only one to four spawn layouts exist for the
			// cutscene.
			Instance.SelectedCharsForShow.Add(character);
				
			// Rewards shown in the show menu depend on the current selection, so they are
			// refreshed after every change.
			GUICircusShowNew.UpdateRewards();

			if (TutorialManager.InTutorial)
			{
				// During the tutorial, picking a performer counts as clicking the step target and
				// advances the tutorial.
				TutorialManager.ClickedOnStepTarget();
			}
		}
	}

	/// <summary>
	/// Initialize the list view of all protagonists for the show menu
	/// </summary>
	public static void Initialize()
	{
		GameManager.OpenCircusShowMenu();
	}

	/// <summary>
	/// Determines if a new show is ready to start as a object method
	/// </summary>
	/// <returns><c>true</c> if ready to start; otherwise, <c>false</c>.</returns>
	public static bool ReadyToStart()
	{
		// Check for the show playing and the show start cooldown time
		if(ShowIsPlaying || Instance.ShowCooldownTimer > 0f)
			return false;

		// Cache all protagoonists that are not in training and dont still have a remaining cooldown time
		var cachedCharactersForShow = CircusCharacterManager.AllModels.FindAll(obj => obj.Cooldown <= 0 && obj.ModelTrainingState == CircusCharacterModel.TrainingState.NotTraining);
		// Sorting does not change the result, since any remaining entry makes the show ready; an
		// empty list returns false.
		cachedCharactersForShow = cachedCharactersForShow.OrderBy(obj => obj.Building.Data.Type).ThenBy(obj => obj.Level).ToList();
		
		// Go through the cached list of characters and return true if we find a not training one
		foreach (var character in cachedCharactersForShow)
		{
			if(character.ModelTrainingState == CircusCharacterModel.TrainingState.NotTraining)
			{
				return true;
			}
		}
		
		// Otherwise return false
		return false;
	}

	/// <summary>
	/// Remove a selected protagonist from the list of protagonists that will perform the show
	/// </summary>
	/// <param name="character">Character.</param>
	public static void RemoveActorFromShow(CircusCharacterModel character)
	{
		if(Instance.SelectedCharsForShow.Contains(character))
		{
			// Removal only happens for a selected character, so the reward refresh below is
			// skipped for unknown ones.
			Instance.SelectedCharsForShow.Remove(character);
			
			GUICircusShowNew.UpdateRewards();
		}
	}

	/// <summary>
	/// Skip the show cutscene and end the show
	/// </summary>
	public static void SkipCutScene()
	{
		// The flag must be set before ending so the running cutscene coroutine stops waiting and
		// skips its remaining steps.
		Instance.skipShowCutScene = true;
		// EndShowCutscene marks the rewards as granted, so the coroutine will not end the show a
		// second time when it finishes.
		Instance.EndShowCutscene();
	}

	/// <summary>
	/// Skips the show countdown
	/// </summary>
	/// <param name="startShowAfterSkip">Start the show with the selected protagonists once the server has skipped the countdown.</param>
	public static void SkipShowCooldown(int priceForSkip, bool startShowAfterSkip = false)
	{
		// With too few coins, all popups close and the missing-currency dialog opens; no skip
		// request is sent.
		if(priceForSkip > GameManager.Player.Coins)
		{
			GameManager.ForceCloseAllPopups();
			GameManager.GetGUIElement<GUINotEnoughCurrency>().Open();
		}
		else
		{
			Instance.startShowAfterCooldownSkip = startShowAfterSkip;
			NetworkRequests.CircusShowSkipCooldown();
		}
	}

	/// <summary>
	/// The skip show cooldown call back: the countdown is over, so the show can start at once.
	/// </summary>
	/// <param name="data">The server reply; its "cooldown" (seconds) replaces the countdown if sent, otherwise the countdown is 0. The other overview keys are applied as well.</param>
	public static void SkipShowCooldownCallback(JsonObject data)
	{
		Instance.ShowCooldownTimer = 0f;
		UpdateShowOverview(data);

		// FixedUpdate only does this when the countdown runs out by itself.
		if(NoticeManager.GetCooldown(NoticeManager.Notice.Showtime) < 120f)
		{
			NoticeManager.SetCooldown(NoticeManager.Notice.Showtime, 0f);
		}
		NoticeManager.Instance.UpdateTimer = 0f;

		var skipCooldownWindow = GameManager.GetGUIElement<GUISkipShowCooldown>();
		if(skipCooldownWindow != null && skipCooldownWindow.IsOpen)
			skipCooldownWindow.Close();

		// The skip was bought from the start button: the show menu starts the show as if the
		// button had been pressed without a countdown.
		if(Instance.startShowAfterCooldownSkip && Instance.ShowCooldownTimer <= 0f
			&& GUICircusShowNew.Instance != null && GUICircusShowNew.Instance.IsOpen
			&& Instance.SelectedCharsForShow.Count > 0)
		{
			GUICircusShowNew.Instance.OnClickStartShow();
		}
		Instance.startShowAfterCooldownSkip = false;
	}

	/// <summary>
	/// Start the circus show using all selected Protagonists to play
	/// </summary>
	public static void StartShow()
	{
		// Ids keep the selection order, which is the same order used to place performers in the
		// cutscene.
		var characterIds = new int[Instance.SelectedCharsForShow.Count];
		for(int i = 0; i < Instance.SelectedCharsForShow.Count; i++)
		{
			characterIds[i] = Instance.SelectedCharsForShow[i].Id;
		}

		NetworkRequests.StartCircusShow(characterIds);
	}

	/// <summary>
	/// Start the show of the round with the given id: the protagonists the show asks for are
	/// picked from the player's own and perform it.
	/// </summary>
	/// <param name="circusShowID">The show's ID in ActualCircusShows.</param>
	public static void StartShow(int circusShowID)
	{
		var circusShow = ActualCircusShows.Find(obj => obj.ID == circusShowID);
		if(circusShow == null)
			return;

		SelectProtagonistsForShow(circusShow);
		Instance.startedCircusShowID = circusShowID;
		StartShow();
	}

	/// <summary>
	/// Start the show of the round with the given id for premium: it starts even though
	/// protagonists are missing; the owned ones perform it.
	/// </summary>
	/// <param name="circusShowID">The show's ID in ActualCircusShows.</param>
	public static void StartShowForPremium(int circusShowID)
	{
		var circusShow = ActualCircusShows.Find(obj => obj.ID == circusShowID);
		if(circusShow == null)
			return;

		SelectProtagonistsForShow(circusShow);
		Instance.startedCircusShowID = circusShowID;

		var characterIds = new int[Instance.SelectedCharsForShow.Count];
		for(int i = 0; i < Instance.SelectedCharsForShow.Count; i++)
		{
			characterIds[i] = Instance.SelectedCharsForShow[i].Id;
		}

		CircusShowNetworkRequests.StartCircusShowForCoins(circusShowID, characterIds);
	}

	/// <summary>
	/// Replaces the selection with the protagonists a show of the round asks for: for each element
	/// the highest-level owned ones of its building type that reach the needed level, as many as
	/// the element needs, four at most (the cutscene has four spawn layouts).
	/// </summary>
	private static void SelectProtagonistsForShow(CircusShow circusShow)
	{
		Instance.SelectedCharsForShow.Clear();

		foreach(var element in circusShow.Elements)
		{
			if(element == null || element.BuildingID <= 0)
				continue;

			var protagonists = CircusCharacterManager.AllModels.FindAll(obj => obj.Building != null
				&& obj.Building.Data.Type == element.BuildingID
				&& obj.Level >= element.LevelNeeded
				&& !Instance.SelectedCharsForShow.Contains(obj))
				.OrderByDescending(obj => obj.Level).Take(element.AmountNeeded).ToList();

			// The element points at the building of its first protagonist, so the camera can move
			// there.
			element.BuildingReference = protagonists.Count > 0 ? protagonists[0].Building : null;

			foreach(var protagonist in protagonists)
			{
				if(Instance.SelectedCharsForShow.Count < 4)
					Instance.SelectedCharsForShow.Add(protagonist);
			}
		}
	}

	/// <summary>
	/// The start show call back with the server reply: the overview keys it holds (the next show
	/// cooldown, the protagonists' records) are applied before the show starts.
	/// </summary>
	public static void StartShowCallback(JsonObject data)
	{
		UpdateShowOverview(data);
		StartShowCallback();
	}

	/// <summary>
	/// The call back of a show started for premium: the player's coins are set from "coins", then
	/// the show starts like any other. A refusal ("warning") starts nothing.
	/// </summary>
	public static void StartShowForPremiumCallback(IJsonResult response)
	{
		var data = response.ToObject();
		if(data == null)
			return;

		if(data.ContainsKey("coins"))
			GameManager.SetCoins(data.GetInt("coins").Value);

		if(data.ContainsKey("warning"))
		{
			ShowRefusal(data.GetString("warning"));
			StartShowRefused(data);
			return;
		}

		StartShowCallback(data);
	}

	/// <summary>
	/// The server refused to start a show: none starts, the round show that waited for the start
	/// stays as it is, and the overview keys of the reply are applied.
	/// </summary>
	public static void StartShowRefused(JsonObject data)
	{
		Instance.startedCircusShowID = -1;
		UpdateShowOverview(data);
	}

	/// <summary>
	/// Tells the player why the server refused a show request: missing coins with the show's
	/// own warning window, anything else in a popup.
	/// </summary>
	private static void ShowRefusal(string warning)
	{
		if(warning == "notEnoughCoins")
		{
			GameManager.GetGUIElement<GUICircusShowWarning>().Initialize((int)ShowWarningCodes.NoDiamonds);
		}
		else
		{
			PopupManager.NewPopup(TranslationManager.GetTranslation("warning_" + warning), TranslationManager.GetTranslation("Okay"));
		}
	}

	/// <summary>
	/// The start show call back.
	/// </summary>
	public static void StartShowCallback()
	{
		// A show of the round counts as started (unlocked) once the server has accepted it.
		if(Instance.startedCircusShowID >= 0)
		{
			var startedShow = ActualCircusShows.Find(obj => obj.ID == Instance.startedCircusShowID);
			if(startedShow != null)
				startedShow.Unlocked = true;
			Instance.startedCircusShowID = -1;
		}

		// Runs once the server has accepted the show start; the menu closes before the cutscene
		// takes over the screen.
		GameManager.CloseOpenWindow();
		GameManager.GetGUIElement<GUICircusOverview>().InitializeShow();

		Instance.StartCoroutine(Instance.StartShowCutscene());
		
		// A zero timer makes the notice manager refresh its timers after the show starts.
		NoticeManager.Instance.UpdateTimer = 0f;
	}

	/// <summary>
	/// Update the circus tent model
	/// </summary>
	/// <param name="playerLevel">Player level.</param>
	public static void UpdateCircusTentModel(int playerLevel)
	{
		// Picks the highest configured level that does not exceed the player level. With keys 1,
		// 10 and 20 and player level 15, level becomes 10.
		var level = 0;
		
		// Go through the tent upgrde levels
		foreach (var keyValuePair in CircusTentModelConfig)
		{
			if (keyValuePair.Key <= playerLevel && keyValuePair.Key > level)
			{
				level = keyValuePair.Key;
			}
		}
		
		// Change the tent based on the player level if the level exists
		if (level > 0)
		{
			// Below the lowest configured key the tent keeps its current expansion level.
			BuildingCircus.Instance.ExpansionLevel = CircusTentModelConfig[level];
		}
		
		if(PlayerPrefs.HasKey("ShowUpgradeTentAnimation")) 
		{
			PlayerPrefs.DeleteKey("ShowUpgradeTentAnimation");
		}
	}

	/// <summary>
	/// The Manager's instance
	/// </summary>
	/// <value>The instance.</value>
	public static CircusShowManager Instance {get;set;}
	
	/// <summary>
	/// If the show is actually playing this bool will be set to true
	/// </summary>
	/// <value><c>true</c> if show is playing; otherwise, <c>false</c>.</value>
	public static bool ShowIsPlaying {get;private set;}

	/// <summary>
	/// The warnings GUICircusShowWarning can show
	/// </summary>
	public enum ShowWarningCodes
	{
		NoDiamonds = 1
	}

	/// <summary>
	/// The shows of the current round, as the server sent them
	/// </summary>
	public static List<CircusShow> ActualCircusShows = new List<CircusShow>();

	/// <summary>
	/// Seconds until the current round ends and new shows come; negative once it has ended
	/// </summary>
	public static double TimeLeft
	{
		get { return roundEndTime - Time.realtimeSinceStartup; }
	}

	/// <summary>
	/// The whole hours left in the current round, e.g. 2 for 2.5 hours
	/// </summary>
	public static int HoursLeft
	{
		get { return TimeLeft > 0.0 ? (int)Math.Floor(TimeLeft / 3600.0) : 0; }
	}

	/// <summary>
	/// The premium prices to get new shows at once, to extend the round and to switch a show
	/// </summary>
	public static int RequestNewShowsPrice {get;private set;}
	public static int ShowExtraTimePrice {get;private set;}
	public static int ShowSwitchPrice {get;private set;}

	/// <summary>
	/// The state of the current round: finished, and its rewards collected
	/// </summary>
	public static bool CurrentRoundFinished {get;private set;}
	public static bool CurrentRoundRewarded {get;private set;}

	/// <summary>
	/// The reward for starting every show of the round: a structure (building ID), premium or money
	/// </summary>
	public static int CurrentRoundStructureReward {get;private set;}
	public static int CurrentRoundPremiumReward {get;private set;}
	public static int CurrentRoundMoneyReward {get;private set;}

	/// <summary>
	/// The realtime at which the current round ends
	/// </summary>
	private static float roundEndTime;

	/// <summary>
	/// Set while the round rewards are being collected, so the reward reply opens the well-done popup
	/// </summary>
	private static bool roundRewardsRequested;

	/// <summary>
	/// Offers the start button for every locked show of the round, ready or not (for testing in the
	/// editor)
	/// </summary>
	public bool FakeStart;

	/// <summary>
	/// Set while new shows have been asked for; the overview bringing them opens the new-shows popup
	/// </summary>
	public bool NewShowsRequested {get;set;}

	/// <summary>
	/// The round show whose start is waiting for the server, -1 for none
	/// </summary>
	private int startedCircusShowID = -1;

	/// <summary>
	/// Set when the cooldown skip was bought from the start button
	/// </summary>
	private bool startShowAfterCooldownSkip;

	/// <summary>
	/// Determines if every show of the round has been started
	/// </summary>
	/// <returns><c>true</c> if all shows are unlocked; otherwise, <c>false</c>.</returns>
	public static bool CheckAllShowsStarted()
	{
		return ActualCircusShows.TrueForAll(obj => obj.Unlocked);
	}

	/// <summary>
	/// Collect the reward for starting every show of the round
	/// </summary>
	public static void CollectRoundRewards()
	{
		roundRewardsRequested = true;
		NetworkRequests.CircusShowCollectReward();
	}

	/// <summary>
	/// The collect rewards call back (the reply to circusshow__getShowRewards, after a show and for
	/// the round). The overview keys it holds are applied; a round collection marks the round as
	/// rewarded and opens the well-done popup.
	/// </summary>
	public static void CollectRoundRewardsCallback(JsonObject data)
	{
		UpdateShowOverview(data);

		if(roundRewardsRequested)
		{
			roundRewardsRequested = false;
			CurrentRoundRewarded = true;
			GameManager.GetGUIElement<GUIShowPopup>().Initialize(GUIShowPopup.ShowPremiumPopupState.CollectedShowRewards);
		}
	}

	/// <summary>
	/// The server had no rewards to give: a round collection that was asked for ends without the
	/// well-done popup, and the overview keys of the reply are applied.
	/// </summary>
	public static void CollectRoundRewardsRefused(JsonObject data)
	{
		roundRewardsRequested = false;
		UpdateShowOverview(data);
	}

	/// <summary>
	/// Get new shows at once for premium instead of waiting for the round to end
	/// </summary>
	public static void RequestNewShowsForPremium()
	{
		if(RequestNewShowsPrice > GameManager.Player.Coins)
		{
			GameManager.ForceCloseAllPopups();
			GameManager.GetGUIElement<GUINotEnoughCurrency>().Open();
		}
		else
		{
			Instance.NewShowsRequested = true;
			CircusShowNetworkRequests.RequestNewShows();
		}
	}

	/// <summary>
	/// Extend the time of the current round for premium
	/// </summary>
	public static void ExtendTimeRequest()
	{
		if(ShowExtraTimePrice > GameManager.Player.Coins)
		{
			GameManager.ForceCloseAllPopups();
			GameManager.GetGUIElement<GUINotEnoughCurrency>().Open();
		}
		else
		{
			CircusShowNetworkRequests.ExtendShowTime();
		}
	}

	/// <summary>
	/// Switch a show of the round for another one for premium
	/// </summary>
	/// <param name="circusShowID">The ID of the show to replace.</param>
	public static void SwitchShowRequest(int circusShowID)
	{
		if(ShowSwitchPrice > GameManager.Player.Coins)
		{
			GameManager.ForceCloseAllPopups();
			GameManager.GetGUIElement<GUINotEnoughCurrency>().Open();
		}
		else
		{
			CircusShowNetworkRequests.SwitchShow(circusShowID);
		}
	}

	/// <summary>
	/// The call back of the premium round requests (new shows, extra time, switched show): the
	/// player's coins are set from "coins" and the round from the overview keys. New shows open the
	/// new-shows popup; otherwise the show window opens again on the changed round. A refusal
	/// (a "warning") is shown and changes nothing.
	/// </summary>
	public static void RoundChangedCallback(IJsonResult response)
	{
		var data = response.ToObject();
		if(data == null)
			return;

		if(data.ContainsKey("coins"))
			GameManager.SetCoins(data.GetInt("coins").Value);

		// A refused request (a "warning") leaves the round as the reply shows it; no new shows
		// are on their way.
		if(data.ContainsKey("warning"))
		{
			Instance.NewShowsRequested = false;
			ShowRefusal(data.GetString("warning"));
			UpdateShowOverview(data);
			return;
		}

		var newShowsRequested = Instance.NewShowsRequested;
		UpdateShowOverview(data);

		if(!newShowsRequested)
			GameManager.GetGUIElement<GUICircusShow>().Open();
	}

	/// <summary>
	/// Applies the show overview (the reply to circusshow__getAvailableInhabitants; the other show
	/// replies hold parts of it). Only the keys sent are applied:
	/// "cooldown" seconds until the next show may start, "happinessBonusFactor", "inhabitants" the
	/// protagonists' records, and the round: "shows", "timeLeft" (seconds), "newShowsPrice",
	/// "extraTimePrice", "switchPrice", "roundFinished", "roundRewarded" and "roundReward" with
	/// "structure", "premium" and "money".
	/// </summary>
	public static void UpdateShowOverview(JsonObject data)
	{
		if(data == null)
			return;

		if(data.ContainsKey("cooldown"))
			Instance.ShowCooldownTimer = data.GetFloat("cooldown").Value;

		if(data.ContainsKey("happinessBonusFactor"))
			Instance.HappinessBonusFactor = data.GetFloat("happinessBonusFactor").Value;

		var inhabitants = data.GetArray("inhabitants");
		if(inhabitants != null)
		{
			foreach(JsonObject inhabitant in inhabitants)
			{
				CircusCharacterManager.UpdateModel(inhabitant, inhabitant.GetInt("uniqueID").Value);
			}
		}

		var shows = data.GetArray("shows");
		if(shows != null)
		{
			// The list is refilled, not replaced, because the show window may hold it.
			ActualCircusShows.Clear();
			foreach(JsonObject show in shows)
			{
				ActualCircusShows.Add(CircusShow.FromJson(show));
			}
		}

		if(data.ContainsKey("timeLeft"))
			roundEndTime = Time.realtimeSinceStartup + data.GetFloat("timeLeft").Value;
		if(data.ContainsKey("newShowsPrice"))
			RequestNewShowsPrice = data.GetInt("newShowsPrice").Value;
		if(data.ContainsKey("extraTimePrice"))
			ShowExtraTimePrice = data.GetInt("extraTimePrice").Value;
		if(data.ContainsKey("switchPrice"))
			ShowSwitchPrice = data.GetInt("switchPrice").Value;
		if(data.ContainsKey("roundFinished"))
			CurrentRoundFinished = data.GetBool("roundFinished").Value;
		if(data.ContainsKey("roundRewarded"))
			CurrentRoundRewarded = data.GetBool("roundRewarded").Value;

		var roundReward = data.GetObject("roundReward");
		if(roundReward != null)
		{
			CurrentRoundStructureReward = roundReward.GetInt("structure") ?? 0;
			CurrentRoundPremiumReward = roundReward.GetInt("premium") ?? 0;
			CurrentRoundMoneyReward = roundReward.GetInt("money") ?? 0;
		}

		// New shows were asked for (the round ran out or they were bought) and have come.
		if(Instance.NewShowsRequested && shows != null && ActualCircusShows.Count > 0)
		{
			Instance.NewShowsRequested = false;
			GameManager.GetGUIElement<GUIShowPopup>().Initialize(GUIShowPopup.ShowPremiumPopupState.NewShowsGenerated);
		}
	}
	

	/// <summary>
	/// Set by EndShowCutscene so the cutscene coroutine does not end the show again after a skip.
	/// </summary>
	private bool showRewardsGranted;
	private bool skipShowCutScene;
	
	/// <summary>
	/// The Show-Start Protagonist positions and Positions for all 4 spawn postions
	/// </summary>
	[Header("[ The Show-Start Protagonist Positions ]")]
	public Vector3 Spawn1ProtagonistSetup;
	/// <summary>
	/// Each list is indexed by the performer's slot, so Spawn2 needs at least two entries, Spawn3
	/// three and Spawn4 four.
	/// </summary>
	public List<Vector3> Spawn2ProtagonistSetup = new List<Vector3>();
	public List<Vector3> Spawn3ProtagonistSetup = new List<Vector3>();
	public List<Vector3> Spawn4ProtagonistSetup = new List<Vector3>();
	
	/// <summary>
	/// The Show-Start Camera position and end rotation position
	/// </summary>
	[Header("[ The Show-Start Camera Position ]")]
	public Vector3 StartShowCameraEndPosition;
	public Vector3 StartShowCameraPosition;
	public Quaternion StartShowCameraRotation;
	
	/// <summary>
	/// The circus tent position and rotate setup for presenting the complete model
	/// </summary>
	[Header("[ The Camera Total to present the Tent ]")]
	public Vector3 TentTotalCameraPosition;
	public Quaternion TentTotalCameraRotation;
	
	/// <summary>
	/// The sound types
	/// </summary>
	[SerializeField] private AudioClip soundShowEnded;
	[SerializeField] private AudioClip soundShowStarted;
	[SerializeField] private AudioClip soundShowStartedCutsceneEnd;
	[SerializeField] private AudioClip soundShowUnlocked;
	[SerializeField] private List<AudioClip> soundSpawnProtagonist = new List<AudioClip>();
	
	/// <summary>
	/// Gets or sets the happiness bonus factor.
	/// </summary>
	public float HappinessBonusFactor {get;set;}

	/// <summary>
	/// Gets or sets the show cooldown timer.
	/// </summary>
	/// <value>The show cooldown timer.</value>
	public float ShowCooldownTimer {get;set;}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		// The static methods all reach this component through Instance, so it must be awake before
		// any of them is called.
		Instance = this;
	}

	void FixedUpdate()
	{
		// Counting only starts after the game has initialized, so the cooldown cannot run out
		// during loading.
		if(GameManager.GameInitialized && ShowCooldownTimer > 0f)
		{
			ShowCooldownTimer = ShowCooldownTimer - Time.fixedDeltaTime;
			
			if(ShowCooldownTimer <= 0f)
			{
				// Reset the notification timer if we reach 0
				if(NoticeManager.GetCooldown(NoticeManager.Notice.Showtime) < 120f)
				{
					// The show-time notice is cleared only when its own cooldown is below 120
					// seconds.
					NoticeManager.SetCooldown(NoticeManager.Notice.Showtime, 0f);
				}

				// The skip-cooldown dialog would offer a paid skip with nothing left to skip, so
				// it is closed.
				if(GameManager.GetGUIElement<GUISkipShowCooldown>().gameObject.activeSelf)
					GameManager.GetGUIElement<GUISkipShowCooldown>().Close();
			}
		}
	}
		
	/// <summary>
	/// End the current show
	/// </summary>
	private void EndShowCutscene()
	{	
		// Set the rewards granted bool value
		showRewardsGranted = true;

		// Stop all current sounds
		AudioManager.StopAll2DSounds();
		
		// Bow down the ringmaster
		GameManager.instance.Director.GetComponent<Ringmaster>().BowDown();
		
		// Tell the arena that we finished the show
		BuildingArena.Instance.OnShowEnd();
		
		// Move the camera to its desired positon
		CameraController.MoveToPoint(StartShowCameraEndPosition, StartShowCameraRotation);
		
		// Update all display count informations on the arena
		ObjectInfoDisplayManager.UpdateAllDisplays();

		// Close the circus show menu
		GameManager.GetGUIElement<GUICircusOverview>().Close();

		// Show all characters again
		VisitorManager.HideAllVisitor(false);

		// Play show end sound
		AudioManager.PlaySound(soundShowEnded);

		// Wigle the circus tent
		BuildingCircus.Instance.Animator.Play("wiggle");
		
		// Collect the circus show rewards
		NetworkRequests.CircusShowCollectReward();
		
		// Request the next show cooldown
		NetworkRequests.GetCircusShowOverview();
		
		// Make the ringmaster idle againx
		GameManager.instance.Director.GetComponent<Ringmaster>().StrictIdle = false;
		
		// Set cameraControlls off and on event manager
		GameManager.SetClickBlock(false, false);
		
		// Set the show to false
		ShowIsPlaying = false;
		
		// Activate the displays
		ObjectInfoDisplayManager.ActivateAllDisplays();
		
		// Raise the music level again
		AudioManager.ForceOverallMaxMusicVolume(1f);
		
		// Stop the random confetti spawn
		BuildingCircus.Instance.StopSpawningConfetti();
	}

	/// <summary>
	/// Display the current journey of the selected protagonists
	/// </summary>
	/// <returns>The show cutscene.</returns>
	private IEnumerator StartShowCutscene()
	{		
		// Set the show to true
		ShowIsPlaying = true;

		// Reset the skip bool value
		showRewardsGranted = false;
		// Both flags are reset so a skip or reward from the previous show does not carry over into
		// this one.
		skipShowCutScene = false;
	
		// Lower the music volume
		AudioManager.ForceOverallMaxMusicVolume(0.2f);
		AudioManager.PlaySound(soundShowStarted);
		
		// Deactivate the displays
		ObjectInfoDisplayManager.DeactivateAllDisplays();
	
		// Set the decoration model for the arena
		BuildingArena.Instance.SetupShow();

		// Tell the arena that we started the show
		BuildingArena.Instance.OnShowStart();

		
		// Start the confetti on the big top
		BuildingCircus.Instance.SpawnConfetti();
		
		// Block all clicks
		GameManager.SetClickBlock(true, true);
		
		// The blocker is looked up by name so its button handlers can be cleared once the cutscene
		// ends.
		var clickBlocker = GameObject.Find("ClickBlocker Transparent 1000");
		
		// Play show-started sound
		AudioManager.PlaySound(soundShowUnlocked);
		
		// A short pause before the performers spawn.
		yield return new WaitForSeconds(.1f);
		
		// Add all protagonists on the road
		var activeProtagonists = new List<BuildingCharacter>();
		
		// Spawn Protagonist 1	
		var countShowElements = Instance.SelectedCharsForShow.Count;
		// The slot index also chooses the shadow layer, the avoidance priority and the entry in
		// the spawn list.
		var countCurrentShowElement = 0;
		foreach(var character in Instance.SelectedCharsForShow)
		{
			var animalID = 0;
			var artistID = 0;
			// Building types without a case leave both ids at zero, so no prefab loads and that
			// character is left out of the cutscene.
			switch(character.Building.Data.Type)
			{
				// Animals
				case 12: animalID = 9; break;
				case 13: animalID = 6; break;
				case 14: animalID = 4; break;
				case 15: animalID = 10; break;
				case 16: animalID = 5; break;
				case 17: animalID = 3; break;
				case 18: animalID = 2; break;
				case 19: animalID = 8; break;
				case 20: animalID = 7; break;
				case 21: animalID = 1; break;
				case 31: animalID = 11; break;
				case 32: animalID = 12; break;

				// Artists
				case 35: artistID = 1; break;
				case 34: artistID = 2; break;
				case 39: artistID = 3; break;
				case 37: artistID = 4; break;
				case 33: artistID = 5; break;
				case 38: artistID = 6; break;
				case 40: artistID = 7; break;
				case 36: artistID = 8; break;
				case 114: artistID = 9; break;
			}
			
			// Spawn effect
			var spawnEffectResource = Resources.Load("Particles/SpawnEffect");
			
			UnityEngine.Object protagonistResource = null;
			if(animalID > 0)
			{
				protagonistResource = Resources.Load("Character/Animal_"+animalID);
			}
			if(artistID > 0)
			{
				protagonistResource = Resources.Load("Character/Artist_"+artistID);
			}
			
			if(protagonistResource != null)
			{
			
				// The object is first placed at the single-performer spot, then moved to its slot
				// position below.
				var protagonist = (GameObject)Instantiate(protagonistResource,Spawn1ProtagonistSetup,new Quaternion(0f,0f,0f,0f));
				protagonist.GetComponent<BuildingCharacter>().SetupShadow(false, LayerMask.NameToLayer("CircusShowProtagonist"+countCurrentShowElement), 64);
				protagonist.GetComponent<BuildingCharacter>().CharacterCamera.gameObject.SetActive(false);
				protagonist.GetComponent<BuildingCharacter>().StopMovement();
				
				// Replace the model with the one the player has chosen
				protagonist.GetComponent<BuildingCharacter>().protagonistBuildingType = character.Building.Data.Type;
				
				// Set the avoidance Priority
				protagonist.GetComponent<UnityEngine.AI.NavMeshAgent>().avoidancePriority = countCurrentShowElement;
				
				// Set Layer for whole characterBranch
				protagonist.SetLayerRecursively(LayerMask.NameToLayer("Arena"));
			
				// It stays inactive until its layer and position are set, then it is shown
				// together with the spawn effect.
				protagonist.SetActive(false);
			
				// Set the position based on the amount of chosen protagonists
				if(countShowElements == 1)
				{
					protagonist.transform.position = Spawn1ProtagonistSetup;
				}
				else if(countShowElements == 2)
				{
					protagonist.transform.position = Spawn2ProtagonistSetup[countCurrentShowElement];
				}
				else if(countShowElements == 3)
				{
					protagonist.transform.position = Spawn3ProtagonistSetup[countCurrentShowElement];
				}
				else if(countShowElements == 4)
				{
					protagonist.transform.position = Spawn4ProtagonistSetup[countCurrentShowElement];
				}

			
				protagonist.transform.eulerAngles = new Vector3(0f,180f,0f);
			
				activeProtagonists.Add(protagonist.GetComponent<BuildingCharacter>());
			
				countCurrentShowElement++;
				
				// Play Bum sound
				AudioManager.PlaySound(soundSpawnProtagonist[UnityEngine.Random.Range(0,soundSpawnProtagonist.Count)]);
				
				// Create the spawn Effect
				var spawnEffect = (GameObject)Instantiate(spawnEffectResource,new Vector3(protagonist.transform.position.x,protagonist.transform.position.y + 0.3f ,protagonist.transform.position.z -0.1f),new Quaternion(0f,0f,0f,0f));

				// Set Layer for whole characterBranch
				spawnEffect.SetLayerRecursively(LayerMask.NameToLayer("Arena"));
				
				// Destroy the effect again
				Destroy(spawnEffect,5f);

				protagonist.SetActive(true);
				
				// Wee need to wait a while for them to spawn
				if(!skipShowCutScene)
				{
					// The 0.25 second gap between spawns is dropped once a skip has been
					// requested.
					yield return new WaitForSeconds(.25f);
				}
			}
		}
		

		// Play show end sound
		AudioManager.PlaySound(soundShowEnded);
		
		if(!skipShowCutScene)
		{
			VisitorManager.HideAllVisitor(true);


			
			// Have the protagonists perform with a cross fade
			foreach (var protagonist in activeProtagonists)
			{
				if(skipShowCutScene)
					break;
			
				// Performers start their Special animations 0.1 seconds apart, one after another.
				protagonist.gameObject.GetComponent<Animator>().CrossFade("Special", .1f);

				if(!skipShowCutScene)
				{
					yield return new WaitForSeconds(.1f);
				}
			}
		}
	
		if(!skipShowCutScene)
		{
			foreach (var protagonist in activeProtagonists)
			{
				// Wait for the animation to finish
				while (protagonist.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Special") || protagonist.GetComponent<Animator>().IsInTransition(0))
				{
					if(skipShowCutScene)
						break;
			
					if(!skipShowCutScene)
					{
						yield return new WaitForSeconds(.01f);
					}
				}
			}
		}
	
		if(!skipShowCutScene)
		{
			VisitorManager.HideAllVisitor(true);
			
			// Have the protagonists perform with a cross fade
			foreach (var protagonist in activeProtagonists)
			{
				// The Happy fade starts before the skip check, so the performer currently being
				// handled still starts it during a skip.
				protagonist.gameObject.GetComponent<Animator>().CrossFade("Happy", .1f);
				if(skipShowCutScene)
					break;
			
				// Play a sound from the visitors
				AudioManager.PlaySound(soundShowEnded);
			}
		}

		if(!skipShowCutScene)
		{
			yield return new WaitForSeconds(.2f);
		}
		
		if(!skipShowCutScene)
		{
			foreach (var protagonist in activeProtagonists)
			{
				// Wait for the animation to finish
				while (protagonist.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Happy") || protagonist.GetComponent<Animator>().IsInTransition(0))
				{
					if(skipShowCutScene)
						break;
			
					if(!skipShowCutScene)
					{
						yield return new WaitForSeconds(.1f);
					}
				}
			}
		}
		
		// Destroy all protagonists
		foreach (var protagonist in activeProtagonists)
		{
			// Performers are always destroyed, even after a skip, so none are left in the arena.
			Destroy(protagonist.gameObject);
		}

		// The protagonists have performed; the next show starts with a new selection. This is done
		// here and not in EndShowCutscene, because a skip ends the show while the spawn loop above
		// still walks the list.
		SelectedCharsForShow.Clear();

		// Clear the remaining empty Click Block button
        if (clickBlocker != null && clickBlocker.GetComponent<UIButton>() != null)
        {
			clickBlocker.GetComponent<UIButton>().onClick.Clear();
        }
    
        // Without a skip the show ends here; after a skip EndShowCutscene has already run.
        if (!showRewardsGranted)
        {
            // End the Show-Cutscene
            EndShowCutscene();
        }
			
		// Update all display count informations on the arena
		ObjectInfoDisplayManager.UpdateAllDisplays();
		
		yield return null;
	}

	/// <summary>
	/// One show of the round: the protagonists it needs, its rewards and its state
	/// </summary>
	public class CircusShow
	{
		public int ID;

		/// <summary>
		/// The show has been started in this round
		/// </summary>
		public bool Unlocked;

		/// <summary>
		/// The show may be switched for another one for premium
		/// </summary>
		public bool Switchable;

		public int MinimumLevel;

		/// <summary>
		/// The premium price to start the show with protagonists missing
		/// </summary>
		public int PriceCoins;

		public int RewardVisitors;
		public int RewardCoins;
		public int RewardMoney;
		public int RewardPoints;
		public ProductionManager.Item RewardItem;

		public List<CircusShowElement> Elements = new List<CircusShowElement>();

		/// <summary>
		/// The player has every protagonist the show needs and the level it asks for
		/// </summary>
		public bool ReadyToUnlock
		{
			get
			{
				return GameManager.Player.Level >= MinimumLevel
					&& Elements.TrueForAll(obj => obj == null || obj.BuildingID <= 0 || obj.ProtagonistExistsInAccount);
			}
		}

		/// <summary>
		/// A show from the server's record: "id", "unlocked", "switchable", "minLevel",
		/// "priceCoins", "visitors", "coins", "money", "points", "item" with "id" and "amount",
		/// and "elements", each with "buildingID", "levelNeeded" and "amountNeeded".
		/// </summary>
		public static CircusShow FromJson(JsonObject data)
		{
			var circusShow = new CircusShow
			{
				ID = data.GetInt("id").Value,
				Unlocked = data.GetBool("unlocked") ?? false,
				Switchable = data.GetBool("switchable") ?? false,
				MinimumLevel = data.GetInt("minLevel") ?? 0,
				PriceCoins = data.GetInt("priceCoins") ?? 0,
				RewardVisitors = data.GetInt("visitors") ?? 0,
				RewardCoins = data.GetInt("coins") ?? 0,
				RewardMoney = data.GetInt("money") ?? 0,
				RewardPoints = data.GetInt("points") ?? 0
			};

			var item = data.GetObject("item");
			if (item != null)
			{
				circusShow.RewardItem = new ProductionManager.Item
				{
					ID = item.GetInt("id") ?? 0,
					Amount = item.GetInt("amount") ?? 0
				};
			}

			var elements = data.GetArray("elements");
			if (elements != null)
			{
				foreach (JsonObject element in elements)
				{
					circusShow.Elements.Add(new CircusShowElement
					{
						BuildingID = element.GetInt("buildingID") ?? 0,
						LevelNeeded = element.GetInt("levelNeeded") ?? 0,
						AmountNeeded = element.GetInt("amountNeeded") ?? 1
					});
				}
			}

			return circusShow;
		}
	}

	/// <summary>
	/// One protagonist a show needs: its building type, level and count
	/// </summary>
	public class CircusShowElement
	{
		/// <summary>
		/// The building type of the protagonist; 0 or less for an empty element
		/// </summary>
		public int BuildingID;
		public int LevelNeeded;
		public int AmountNeeded;

		/// <summary>
		/// The building of the protagonist picked for the show, if any
		/// </summary>
		public Building BuildingReference;

		/// <summary>
		/// The player owns a protagonist of this building type with the needed level
		/// </summary>
		public bool ProtagonistExistsInAccount
		{
			get
			{
				return CircusCharacterManager.AllModels != null
					&& CircusCharacterManager.AllModels.Exists(obj => obj.Building != null
						&& obj.Building.Data.Type == BuildingID
						&& obj.Level >= LevelNeeded);
			}
		}
	}

	/// <summary>
	/// A building together with the level of its protagonist
	/// </summary>
	public class BuildingWithLevel
	{
		public Building TheBuilding;
		public int ProtagonistLevel;
	}
}
