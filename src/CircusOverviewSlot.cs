/*
 * Drives one slot of the circus overview. Initialize takes a character model and whether the
 * player owns it, shows either the owned view (level, happiness, training state) or the not-owned
 * view (shop price or level hint), and returns whether this slot found its shop entry buyable. The
 * arguments are kept in fields, so FixedUpdate can count down a running training and call
 * Initialize again with them when it ends. Clicks close the overview and then move the camera,
 * open the shop entry, open the skip-cooldown popup, or start training once the camera stops.
 */
using System.Collections;
using Characters;
using Characters.Animals;
using Characters.Artists;
using UnityEngine;

public class CircusOverviewSlot : MonoBehaviour
{
	[SerializeField] private GameObject actorDoesNotExistsBadge;
	[SerializeField] private GameObject backgroundShopPrice;
	[SerializeField] private UIProgressBar barHappiness;
	[SerializeField] private GameObject buttonTrain;
	[SerializeField] private GameObject containerActorDoesNotExists;
	[SerializeField] private GameObject containerActorExists;
    /// <summary>
    /// These hold the arguments of the last Initialize call, which FixedUpdate and the click
    /// handlers reuse.
    /// </summary>
    CircusCharacterModel currentActor;
    bool currentActorExists;
    int currentSlotID;
	[SerializeField] private UISprite iconShopPrice;
	[SerializeField] private UILabel labelHappiness;
	[SerializeField] private UILabel labelLevel;
	[SerializeField] private UILabel labelNextLevelMissing;
	[SerializeField] private UILabel labelShopPrice;
	[SerializeField] private UILabel labelTrainCost;
	[SerializeField] private UILabel labelTrainCounter;
	[SerializeField] private UILabel labelTrainTimer;
	[SerializeField] private UISimpleBar progressBar;
	[SerializeField] private UISprite spriteActorDoesNotExists;
	[SerializeField] private UISprite spriteActorExists;
	[SerializeField] private GameObject spriteCanTrain;
	[SerializeField] private GameObject spriteTrainTimer;
	[SerializeField] private UISprite spriteButtonTrainBarbell;
	[SerializeField] private UISprite spriteButtonTrainCoin;
	[SerializeField] private UISprite spriteButtonTrainSleep;
	/// <summary>
	/// Seconds until the running training ends. Initialize resets it to -1 and only the in-progress
	/// branch sets it, so FixedUpdate does nothing in any other state.
	/// </summary>
	private float trainTimeLeft;
	private int countEntryOfItsKind;
	private bool lastShopEntryWasAvailable;
	
    public bool Initialize(CircusCharacterModel actor, bool actorExists, int slotID, int entryOfItsKindCount, bool lastEntryWasAvailableInShop)
    {
	    bool tabTwoNotification = false;
	    lastShopEntryWasAvailable = lastEntryWasAvailableInShop;
	    countEntryOfItsKind = entryOfItsKindCount;
        currentActor = actor;
        currentActorExists = actorExists;
        currentSlotID = slotID;
        // The train button starts hidden on every call; only the cooldown branch and the
        // ready-to-train branch turn it back on.
        buttonTrain.SetActive(false);
        

        containerActorExists.SetActive(actorExists);
        containerActorDoesNotExists.SetActive(!actorExists);

		// Both views use the same icon, built from the structure type; a StructureType of 5 gives
		// Icon_b_5.
		string actorStructureType = "Icon_b_" + actor.StructureType;
		spriteActorDoesNotExists.spriteName = actorStructureType;
		spriteActorExists.spriteName = actorStructureType;

        if (!actorExists)
        {
	        backgroundShopPrice.SetActive(false);
	        actorDoesNotExistsBadge.SetActive(true);
			labelNextLevelMissing.text = TranslationManager.GetTranslation("circusOverview_soon");

			// The shop entry is matched by its BuildingID. With no match the slot keeps the soon
			// text and the badge.
			ShopManager.ShopEntry shopEntry = ShopManager.ShopEntries.Find(se=>se.BuildingID == actor.StructureType);
	        if (shopEntry!=null)
	        {
		        // Only the first not-owned slot of a kind (count 0) may offer a purchase. Later
		        // slots at most show the required level, and only when the slot before them was
		        // available.
		        if (countEntryOfItsKind == 0)
		        {
			        // The entry counts as buyable when both counts are set and CurrentCount is
			        // below MaxCount; then the price replaces the badge and the method returns
			        // true.
			        if (shopEntry.CurrentCount != null && (shopEntry.MaxCount != null && (shopEntry.CurrentCount != null && shopEntry.MaxCount != null && (bool) (shopEntry.CurrentCount < shopEntry.MaxCount))))
			        {
				        tabTwoNotification = true;
				        actorDoesNotExistsBadge.SetActive(false);
				        labelNextLevelMissing.text = TranslationManager.GetTranslation("circusOverview_available");
				        backgroundShopPrice.SetActive(countEntryOfItsKind == 0 && ((shopEntry.CostMoney > 0) || (shopEntry.CostCoins > 0)));
				        // Money cost wins over coin cost: CostMoney 0 and CostCoins 50 show 50
				        // with the Diamant icon. With both at 0 it would show ?, but the price
				        // background was just hidden in that case.
				        labelShopPrice.text = ((shopEntry.CostMoney > 0) ? shopEntry.CostMoney.ToString() : ((shopEntry.CostCoins > 0) ? shopEntry.CostCoins.ToString() : "?"));
				        iconShopPrice.spriteName = (shopEntry.CostMoney > 0) ? "upcoin" : (shopEntry.CostCoins > 0) ? "Diamant" : string.Empty;
			        }
			        else
			        {
				        if (shopEntry.NextLevel.Value > 0)
 				        {
					        // The level replaces {0} in the translated hint; a level of 0 or less
					        // keeps the soon text.
					        labelNextLevelMissing.text = TranslationManager.GetTranslation("hint_requiredLevel").Replace("{0}", shopEntry.NextLevel.Value.ToString());
				        }
			        }
		        }
		        else
		        {
			        if (lastEntryWasAvailableInShop)
			        {
				        if (shopEntry.NextLevel.Value > 0)
 				        {
					        labelNextLevelMissing.text = TranslationManager.GetTranslation("hint_requiredLevel").Replace("{0}", shopEntry.NextLevel.Value.ToString());
				        }
			        }
		        }
	        }

        }
        else
        {
            labelLevel.text = actor.Level.ToString();
            // Happiness is a percentage: 75 shows 75% and sets the bar to 0.75.
            labelHappiness.text = actor.Happiness + "%";
            barHappiness.value = actor.Happiness / 100f;
            spriteButtonTrainBarbell.gameObject.SetActive(true);
            spriteButtonTrainCoin.gameObject.SetActive(true);
            spriteButtonTrainSleep.gameObject.SetActive(false);
            trainTimeLeft = -1f;

            // Exactly one of four states is shown, tested in order: cooldown running, ready to
            // train, training in progress (timer and start time both above 0), or progress towards
            // the next training.
            if (actor.CanTrain && actor.TrainingTimer == 0 && actor.Cooldown > 0)
            {
                spriteButtonTrainBarbell.gameObject.SetActive(false);
                spriteButtonTrainCoin.gameObject.SetActive(false);
                labelTrainCost.gameObject.SetActive(false);
                spriteButtonTrainSleep.gameObject.SetActive(true);
                buttonTrain.SetActive(true);
            }
            else if (actor.CanTrain && actor.TrainingTimer == 0 && actor.Cooldown <= 0)
            {
                spriteTrainTimer.SetActive(false);
                spriteCanTrain.SetActive(true);
				labelTrainCounter.gameObject.SetActive(false);
                labelTrainTimer.gameObject.SetActive(false);
                labelTrainCost.gameObject.SetActive(true);
                labelTrainCost.text = actor.TrainingCosts.ToString();
                progressBar.CurrentValue = 1;
                // In the ready state the button is hidden when the model's training state is
                // already Ready.
                buttonTrain.SetActive(!(actor.ModelTrainingState == CircusCharacterModel.TrainingState.Ready));
            }
            else if (actor.CanTrain && actor.TrainingTimer > 0 && actor.TrainingStarttime > 0)
            {
                spriteTrainTimer.SetActive(true);
                spriteCanTrain.SetActive(false);
				labelTrainCounter.gameObject.SetActive(false);
                labelTrainTimer.gameObject.SetActive(true);
                labelTrainCost.gameObject.SetActive(true);
                progressBar.CurrentValue = 1;

                // The remaining time is start time plus duration minus realtimeSinceStartup, so
                // the start time must be on that clock. For example, start 100, timer 60 and now
                // 130 leave 30 seconds.
                trainTimeLeft = (actor.TrainingStarttime + actor.TrainingTimer) - Time.realtimeSinceStartup;
                // Negative remainders are clamped to 0 and floored to whole seconds before
                // formatting.
                labelTrainTimer.text = TimeAddon.ConvertSecondsToTimeString((int) System.Math.Floor(trainTimeLeft > 0f ? trainTimeLeft : 0f), TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
            }
            else
            {
                spriteTrainTimer.SetActive(false);
                spriteCanTrain.SetActive(false);
				labelTrainCounter.gameObject.SetActive(true);
                labelTrainTimer.gameObject.SetActive(false);
				// The bar shows the ratio of collected to required training value, and {x} in the
				// label becomes the actions still needed.
				progressBar.CurrentValue = actor.TrainingValue / actor.TrainingValueRequired;
				labelTrainCounter.text = TranslationManager.GetTranslation("c_char_trainingBar").Replace("{x}", actor.ActionsNeededForTraining.ToString());
			}

           
        }

	    // UpdateData in GUICircusOverview passes this result to the next slot as
	    // lastEntryWasAvailableInShop.
	    return tabTwoNotification;
    }

    public void OnClick()
    {
		MoveCameraToActor(false);
    }

    /// <summary>
    /// During a cooldown this shows the character and opens the skip-cooldown popup instead of
    /// training.
    /// </summary>
    public void OnClickTrain()
    {
	    GameManager.GetGUIElement<GUICircusOverview>().Close();
	    if (currentActor.Cooldown > 0)
	    {
		    AnimalManager.Instance.MoveCameraToActor(currentActor, true, force: true);
		    GameManager.GetGUIElement<GUICharacterSkipCooldown>().Initialize(currentActor, GUICharacterSkipCooldown.Mode.TriggeredWithinCharacterPopup);
		    return;
	    }
	    Building activateBuilding = BuildingManager.GetBuilding(currentActor.Id);
	    // Training waits for the camera: the listener is added before centering, so the end of
	    // this tracking calls OnCameraMoved.
	    CameraController.OnTrackingEnd.AddListener(OnCameraMoved);
	    CameraController.CenterOnPoint(activateBuilding.Data.Coords, 2f);
    }

    void OnCameraMoved()
    {
	    // Removing the listener first means each click starts training once, not again on every
	    // later tracking end.
	    CameraController.OnTrackingEnd.RemoveListener(OnCameraMoved);
	    CircusCharacterManager.TrainModel(currentActor);
    }
    /// <summary>
    /// Centers the camera on the building, waits a second, stores the camera position and selects
    /// the building. It then optionally runs its click action and, after another second, presses
    /// training in whichever animal or artist window is open.
    /// </summary>
    IEnumerator ActivateBuilding(Building building, bool triggerAction, bool forceTriggerTraining = false)
    {
        CameraController.CenterOnPoint(new Vector2(building.transform.position.x, building.transform.position.z), 1f, 6f);
        yield return new WaitForSeconds(1f);
        CameraController.StorePosition();
        GameManager.SelectedBuilding = building;
        if (triggerAction)
        {
            building.ClickAction();
        }
        if (forceTriggerTraining)
        {
            yield return new WaitForSeconds(1f);
            if (GameManager.GetGUIElement<GUIAnimalWindow>().gameObject.activeSelf)
            {
                GameManager.GetGUIElement<GUIAnimalWindow>().OnClickTraining();
            }
            else if (GameManager.GetGUIElement<GUIArtistsWindow>().gameObject.activeSelf)
            {
                GameManager.GetGUIElement<GUIArtistsWindow>().OnClickTraining();
            }
        }
    }

    void FixedUpdate()
    {
		// Runs only while a countdown is active. At 0 the model's timer is zeroed, so the refresh
		// through Initialize falls into a branch without a timer.
		if (trainTimeLeft > 0)
		{
			trainTimeLeft = (currentActor.TrainingStarttime + currentActor.TrainingTimer) - Time.realtimeSinceStartup;
			labelTrainTimer.text = TimeAddon.ConvertSecondsToTimeString((int)System.Math.Floor(trainTimeLeft > 0 ? trainTimeLeft : 0f), TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
			if (trainTimeLeft <= 0f)
			{
				currentActor.TrainingTimer = 0f;
				Initialize(currentActor, true, currentSlotID, countEntryOfItsKind, lastShopEntryWasAvailable);
			}
		}
    }

    /// <summary>
    /// An owned character with a building gets the camera moved to it. Otherwise the matching shop
    /// entry opens; with no entry nothing happens and the overview stays open.
    /// </summary>
    private void MoveCameraToActor(bool forceTriggerAction = false, bool forceTriggerTraining = false)
    {
	    if (currentActor.Building != null && currentActorExists)
	    {
		    bool isMoveInAndStandingAnimations = true;
		    // A character that can train skips the move-in and standing animations unless
		    // forceTriggerAction is set; a plain click never sets it.
		    if (currentActor.CanTrain)
		    {
			    isMoveInAndStandingAnimations = false;
		    }
		    GameManager.GetGUIElement<GUICircusOverview>().Close();
		    ArtistManager.Instance.MoveCameraToActor(currentActor, isMoveInAndStandingAnimations || forceTriggerAction, forceTriggerTraining, force: true);
	    }
	    else
	    {
		    ShopManager.ShopEntry shopEntry = ShopManager.ShopEntries.Find(obj => obj.BuildingID == currentActor.StructureType);
		    if (shopEntry != null)
		    {
			    GameManager.GetGUIElement<GUICircusOverview>().Close();
			    ShopManager.Initialize(shopEntry);
		    }
	    }
    }
}
