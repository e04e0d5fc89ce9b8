using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using Characters;
using Circus.Tutorials;
using System;

/// <summary>
/// The manager for the circus show
/// </summary>
public class CircusShowManager : MonoBehaviour
{
	/// <summary>
	/// The Tent expansion level dependent on the player level
	/// </summary>
	public Dictionary<int, int> CircusTentModelConfig = new Dictionary<int, int>();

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
	public static void SkipShowCooldown(int priceForSkip)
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
			NetworkRequests.CircusShowSkipCooldown();
		}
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
	/// The start show call back.
	/// </summary>
	public static void StartShowCallback()
	{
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
		foreach (var keyValuePair in Instance.CircusTentModelConfig)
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
			BuildingCircus.Instance.ExpansionLevel = Instance.CircusTentModelConfig[level];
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
}
