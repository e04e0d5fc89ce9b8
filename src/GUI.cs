/*
 * Popup and HUD windows for friend visits, the sync wait, the welcome back message, the wholesale
 * customer and the wildlife quest pets. Each derives from GUIBase, fills its labels from
 * TranslationManager by replacing %%VARIABLE%% style placeholders with runtime values, and hands
 * button actions to static managers such as VisitFriendManager, WholesaleCustomerManager and
 * WildlifeQuestManager. The four wildlife windows load a pet prefab from Resources, park it far
 * below the scene and switch on its own camera so the model appears in a UITexture. Each of those
 * windows keeps its model in a static field and destroys it on reopen and on Close. Keeping a pet
 * from the finish window opens the name window, which then either completes the quest with the
 * entered name or renames an existing pet, depending on which Initialize overload opened it.
 */
using UnityEngine;
using Characters.Animals;
using Characters.Artists;

public class GUIVisitFriendCompleted : GUIBase
{
    [SerializeField] private AudioClip successSound;

    [SerializeField] private UILabel labelDescription;

    /// <summary>
    /// Opens before playing the clip and setting the text, so the label is filled on a visible
    /// window.
    /// </summary>
    public void Initialize(string playerName)
    {
        Open();

        AudioManager.PlaySound(this.successSound);

        labelDescription.text = TranslationManager.GetTranslation("popup_visitFriendCompleted_desc").Replace("%%VARIABLE%%", playerName);
    }
}

/// <summary>
/// HUD for a friend visit, showing the friend's level, name and avatar, plus a pin counter that
/// follows VisitFriendManager.
/// </summary>
public class GUIVisitFriendHUD : GUIBase
{
    [SerializeField] private UISprite spriteAvatar;

    [SerializeField] private UILabel labelLevel;
    [SerializeField] private UILabel labelName;

    [SerializeField] private UILabel labelMoleAmount;


    public void Initialize(RelationsManager.RelatedPlayer player)
    {
        Open();

        this.labelLevel.text = player.Level.ToString();
        this.labelName.text = player.Name;

        // A player ID of 0 gets the fixed wizard avatar and returns early, so the numeric avatar
        // name is never built for it.
        if (player.ID == 0) {
            this.spriteAvatar.spriteName = "avatar_wizard";
            return;
        }

        // The avatar number is padded to two digits: Avatar 7 gives "avatar_07", Avatar 12 gives
        // "avatar_12".
        this.spriteAvatar.spriteName = "avatar_" + player.Avatar.ToString("00");
    }

    public void OnClickRemain()
    {
		VisitFriendManager.CameraToNextAnimal();
    }

    /// <summary>
    /// Rewrites the pin count every frame, so the label follows PinsRemaining as pins are used up;
    /// the level and name set in Initialize stay fixed.
    /// </summary>
    void Update()
    {
        this.labelMoleAmount.text = VisitFriendManager.PinsRemaining.ToString();
    }
}

public class GUIVisitFriendNothingToDo : GUIBase
{
    [SerializeField] private UILabel labelDescription;

    public void Initialize(string playerName)
    {
        Open();

        labelDescription.text = TranslationManager.GetTranslation("popup_visitFriendNothingToDo_desc").Replace("%%VARIABLE%%", playerName);
    }
}

public class GUIVisitFriendStart : GUIBase
{
    [SerializeField]
    private UILabel labelDescription;
    [SerializeField]
    private UILabel labelAmount;

    public void Initialize(string playerName)
    {
        Open();

        this.labelDescription.text = TranslationManager.GetTranslation("popup_visitFriendStart_desc").Replace("%%VARIABLE%%", playerName);
        // The pin amount is read once here and is not refreshed while this popup stays open.
        this.labelAmount.text = VisitFriendManager.PinsRemaining.ToString();
    }
}

/// <summary>
/// Counts down about six seconds on the physics clock, then returns the player to their own farm
/// exactly once.
/// </summary>
public class GUIWaitForSync : GUIBase
{
    [SerializeField]
    private UILabel labelCounter;

    private bool reloadTriggered;
    private float counter;

    /// <summary>
    /// Resets the counter, the scene timer and the trigger flag before Open, so a reused window
    /// starts a fresh countdown.
    /// </summary>
    public void Initialize()
    {
        this.counter = 6;
        GameManager.TimeSinceSceneLoad = 0;
        this.reloadTriggered = false;

        Open();
    }

    /// <summary>
    /// Runs per fixed step, so the countdown follows game time; a scaled timeScale stretches or
    /// shrinks it.
    /// </summary>
    public void FixedUpdate()
    {
        this.counter -= Time.fixedDeltaTime;

        if (this.counter > 0)
        {
            // The shown number is the floor of the remaining seconds, e.g. 5.98 shows "5" and 0.4
            // shows "0".
            labelCounter.text = TranslationManager.GetTranslation("popup_waitForSync_count").Replace("%%VARIABLE%%", Mathf.FloorToInt(this.counter).ToString());
        }
        else
        {
			labelCounter.text = TranslationManager.GetTranslation("popup_waitForSync_count").Replace("%%VARIABLE%%", "0");
            // FixedUpdate keeps running after the counter passes zero, so the flag stops
            // GoBackToOwnFarm from being called on every later step.
            if (!this.reloadTriggered)
            {
                this.reloadTriggered = true;
                GameManager.GoBackToOwnFarm();
            }
        }
    }
}
public class GUIWelcomeBack : GUIBase
{
    [SerializeField]
    private UILabel labelHeader;
    [SerializeField]
    private UILabel labelDesc;

    /// <summary>
    /// Set by the caller before Initialize; Initialize consumes it and resets it to false, so the
    /// bonus text appears only once.
    /// </summary>
    public bool WithReturnBonus { get; set; }
    public int ReturnBonusValue { get; set; }

    public void Initialize(bool wasGameStart)
    {
        this.labelHeader.text = TranslationManager.GetTranslation("popup_welcomeBackHead");

        if (WithReturnBonus)
        {
            // A bonus value of 0 or less puts an empty string in place of the number; 250 puts
            // "250".
            this.labelDesc.text = TranslationManager.GetTranslation("popup_welcomeBackPresent").Replace("%%VARIABLE%%", ReturnBonusValue > 0 ? ReturnBonusValue.ToString() : string.Empty);
            WithReturnBonus = false;
        }
        else
        {
            this.labelDesc.text = TranslationManager.GetTranslation("popup_welcomeBackDesc");
        }

		// At game start the popup is queued on the GameStart stack with
		// GameManager.GameInitialized instead of opening right away; at any other time it opens
		// immediately.
		if (wasGameStart) {
			GameManager.GetPopupStack(GameManager.PopupStacks.GameStart).Add(this, GameManager.GameInitialized);
		} else {
			Open();
		}
    }

    /// <summary>
    /// Advances the GameStart stack before closing so the next queued popup can show; this also
    /// runs when the window was opened directly.
    /// </summary>
    public override void Close()
    {
        GameManager.GetPopupStack(GameManager.PopupStacks.GameStart).Next();
        base.Close();
    }
}

/// <summary>
/// Window for a wholesale customer request, showing either the items wanted with what the player
/// holds (active) or a preview of the next request with its countdown (inactive).
/// </summary>
public class GUIWholesaleCustomer : GUIBase
{
    [SerializeField]
    private GameObject bubbleA;
    [SerializeField]
    private GameObject bubbleB;
    [SerializeField]
    private GameObject bubbleC;

    [SerializeField]
    private UILabel labelTimeRemaining;
    [SerializeField]
    private UILabel labelTimeRemainingDescription;
    [SerializeField]
    private UILabel labelTimeRemainingJobReady;
    [SerializeField]
    private UILabel labelTimeRemainingJobReadyDescription;
    [SerializeField]
    private UILabel labelDescription;
    [SerializeField]
    private UILabel labelMoneyReward;
    [SerializeField]
    private UIButton buttonDeliver;
    [SerializeField]
    private UIButton buttonDismiss;
    [SerializeField]
    private UIButton buttonSkipCooldown;
    [SerializeField]
    private UIButton _btnExtendTime;

    [SerializeField]
    private System.Collections.Generic.List<GUIItemCost> itemList = new System.Collections.Generic.List<GUIItemCost>();
    [SerializeField]
    private System.Collections.Generic.List<GUIItemCount> itemPreviewList = new System.Collections.Generic.List<GUIItemCount>();

    /// <summary>
    /// A StartTime of zero or less counts as active; then EndTime is shown as the time left,
    /// otherwise StartTime is shown as the wait until the customer arrives.
    /// </summary>
    private static bool isActive
    {
        get { return WholesaleCustomerManager.StartTime <= 0; }
    }

    public override void Open()
    {
        // Without a requested item list the window does not open at all.
        if (WholesaleCustomerManager.RequestedItems == null) { return; }
        
        base.Open();

        // The camera moves to the customer only while the ship is idle.
        if (Ship.instance.shipState == Ship.ShipState.Idle) { CameraController.MoveToPoint(WholesaleCustomerManager.Instance.CameraPosition, new Quaternion(0, 0, 0, 1), 1f); }

        this.labelMoneyReward.text = WholesaleCustomerManager.RewardValue.ToString();
        labelTimeRemaining.text = labelTimeRemainingJobReady.text = TimeAddon.ConvertSecondsToTimeString(isActive ? (int)WholesaleCustomerManager.EndTime : (int)WholesaleCustomerManager.StartTime, TimeAddon.TimeFormatOptions.HoursMinutesSeconds, false);
        labelDescription.text = isActive ? TranslationManager.GetTranslation("wholesale_activeDesc") : TranslationManager.GetTranslation("wholesale_inactiveDesc");
        labelTimeRemainingDescription.text = labelTimeRemainingJobReadyDescription.text = isActive ? TranslationManager.GetTranslation("wholesale_activeTimeRemainingDesc") : TranslationManager.GetTranslation("wholesale_inactiveTimeRemainingDesc");

        // Starts true and is ANDed with each row's result, so one unmet item disables delivery.
        bool canDeliver = true;
        
        for (int i = 0; i < itemList.Count; i++)
        {
            if (isActive && i < WholesaleCustomerManager.RequestedItems.Count)
            {
                // Takes the amount from the main item list and, only when that is 0, sums the
                // matching entries of every booth inventory instead; e.g. 0 in storage and booths
                // holding 3 and 2 give 5.
                int amountInShippingStorage = ProductionManager.Items.Find(obj => obj.ID == WholesaleCustomerManager.RequestedItems[i].ID).Amount;

                if (amountInShippingStorage == 0)
                {
                    foreach (ProductionManager.Booth booth in ProductionManager.BoothSetup.Values)
                    {
                        if (booth != null && booth.Inventory != null && booth.Inventory.Find(obj => obj.ID == WholesaleCustomerManager.RequestedItems[i].ID) != null)
                        {
                            amountInShippingStorage += booth.Inventory.Find(obj => obj.ID == WholesaleCustomerManager.RequestedItems[i].ID).Amount;
                        }
                    }
                }

                itemList[i].gameObject.SetActive(true);
                // GUIItemCost.Initialize returns whether the owned amount meets the requested one,
                // and that result feeds canDeliver.
                canDeliver &= itemList[i].Initialize("Icon_" + WholesaleCustomerManager.RequestedItems[i].ID, amountInShippingStorage, WholesaleCustomerManager.RequestedItems[i].Amount, string.Empty);
                // When delivering would use up the last agriculture item, the row is redrawn with
                // one less owned and delivery is blocked; e.g. owning 4 of 4 then shows 3 of 4.
                if (ProductionManager.IsLastAgricultureItem(WholesaleCustomerManager.RequestedItems[i].ID, WholesaleCustomerManager.RequestedItems[i].Amount))
                {
                    itemList[i].Initialize("Icon_" + WholesaleCustomerManager.RequestedItems[i].ID, amountInShippingStorage - 1, WholesaleCustomerManager.RequestedItems[i].Amount, string.Empty);
                    canDeliver = false;
                }
                // Each row carries a GUIJumpToBuilding component that must be present, given the
                // requested item.
                itemList[i].GetComponent<GUIJumpToBuilding>().Initialize(WholesaleCustomerManager.RequestedItems[i]);
            }
            else
            {
                itemList[i].gameObject.SetActive(false);
            }
        }

        // Preview rows appear only while inactive and show each requested item with a count of 1
        // and its name.
        for (int i = 0; i < itemPreviewList.Count; i++)
        {
            if (!isActive && i < WholesaleCustomerManager.RequestedItems.Count)
            {
                itemPreviewList[i].gameObject.SetActive(true);
                itemPreviewList[i].Initialize("Icon_" + WholesaleCustomerManager.RequestedItems[i].ID, null, 1, ProductionManager.GetItemName(WholesaleCustomerManager.RequestedItems[i].ID));
            }
            else
            {
                itemPreviewList[i].gameObject.SetActive(false);
            }
        }

        this.buttonDeliver.gameObject.SetActive(isActive);

        // Only update active state, when item list is enabled
        if (isActive)
        {
            this.buttonDeliver.isEnabled = canDeliver;
        }
        
        // Dismiss and extend appear only for an active request, skip cooldown only while waiting.
        this.buttonDismiss.gameObject.SetActive(isActive);
        this._btnExtendTime.gameObject.SetActive(isActive);
        this.buttonSkipCooldown.gameObject.SetActive(!isActive);

        // Bubble A is shown while waiting, B and C while a request is active.
        if (isActive)
        {
            bubbleA.SetActive(false);
            bubbleB.SetActive(true);
            bubbleC.SetActive(true);
        }
        else
        {
            bubbleA.SetActive(true);
            bubbleB.SetActive(false);
            bubbleC.SetActive(false);
        }
    }
    
    public void OnClickExtend()
    {
        WholesaleCustomerManager.ClickExtendCustomerTime();
    }

    public void OnClickDeliver()
    {
        WholesaleCustomerManager.ServeCustomerRequest();
    }

    /// <summary>
    /// The popup number is set to 1 around NewPopup and back to 0 afterwards. The Yes button is
    /// bound by method name, so renaming OnClickDismissConfirmation breaks the confirmation.
    /// </summary>
    public void OnClickDismiss()
    {
        PopupManager.ChangePopupNumber(1);
        PopupManager.NewPopup(TranslationManager.GetTranslation("wholesale_dismissConfirmation"),
            new PopupManager.PopupButton(TranslationManager.GetTranslation("No")), new PopupManager.PopupButton(TranslationManager.GetTranslation("Yes"), this, "OnClickDismissConfirmation"));

        PopupManager.ChangePopupNumber(0);
    }

    public void OnClickDismissConfirmation()
    {
        WholesaleCustomerManager.DismissCustomerRequest();
    }

    public void OnClickSkipCooldown()
    {
        WholesaleCustomerManager.OpenSkipCustomerCooldownWindowRequest();
    }

    public void OnClickClose()
    {
        GameManager.CloseOpenWindow();
    }

    public void OnClickCustomerMenu()
    {
        TradingManager.InitializeMenu(true);
    }

    public override void Close()
    {
        // Returns the camera to its stored position before closing.
        CameraController.MoveToStoredPosition(1);
        base.Close();
    }

    /// <summary>
    /// Only the time labels update per frame; item rows, buttons and bubbles stay as Open set them
    /// until it runs again.
    /// </summary>
    void Update()
    {
        labelTimeRemaining.text = labelTimeRemainingJobReady.text = TimeAddon.ConvertSecondsToTimeString(isActive ? (int)WholesaleCustomerManager.EndTime : (int)WholesaleCustomerManager.StartTime, TimeAddon.TimeFormatOptions.HoursMinutesSeconds, false);
    }
}
public class GUIWildlifeQuestInfo : GUIBase
{
    [SerializeField]
    private UITexture animalRenderTexture;

    [SerializeField]
    private UILabel labelHead;
    [SerializeField]
    private UILabel labelDesc;
    [SerializeField]
    private UISprite spriteAnimal;

    /// <summary>
    /// Static, so every instance of this class shares one model slot.
    /// </summary>
    [SerializeField]
    private static GameObject instantiatedAnimalModel;

    public override void Open()
    {
        base.Open();

        // Keys are built from the lowercased quest type, e.g. type Cat gives
        // "wildlifeQuestInfo_head_cat".
        this.labelHead.text = TranslationManager.GetTranslation("wildlifeQuestInfo_head_" + WildlifeQuestManager.ActualWildlifeQuest.Type.ToString().ToLower());
        this.labelDesc.text = TranslationManager.GetTranslation("wildlifeQuestInfo_desc_" + WildlifeQuestManager.ActualWildlifeQuest.Type.ToString().ToLower());

        // The fallback sprite is one name for Cat and another for every other type.
        this.spriteAnimal.spriteName = WildlifeQuestManager.ActualWildlifeQuest.Type == WildlifeQuestManager.WildlifeQuestType.Cat ? "katze" : "hund";
        Initialize3DModel(WildlifeQuestManager.ActualWildlifeQuest.Type.ToString());
    }

    /// <summary>
    /// Destroys any earlier model, then loads "Animals/Wildlife/&lt;type&gt;"; a found prefab
    /// replaces the sprite with the render texture, a missing one falls back to the sprite.
    /// </summary>
    private void Initialize3DModel(string petType)
    {
        DestroyInstantiatedCharacterModel();

        Object loadedObject = Resources.Load("Animals/Wildlife/" + petType);

        if (loadedObject != null)
        {
            spriteAnimal.gameObject.SetActive(false);
            animalRenderTexture.gameObject.SetActive(true);

            GUIWildlifeQuestInfo.instantiatedAnimalModel = GameObject.Instantiate((GameObject)loadedObject);

            // The prefab must carry AmbientAnimalPet. With a camera, the model is moved to y -2000
            // away from the scene, its model is put on the 3DCharacter layer, and its behaviour is
            // stopped while its camera is switched on.
            if (GUIWildlifeQuestInfo.instantiatedAnimalModel.GetComponent<AmbientAnimalPet>().CharacterCamera != null)
            {
                GUIWildlifeQuestInfo.instantiatedAnimalModel.transform.position = new Vector3(0, -2000, 0);
                GUIWildlifeQuestInfo.instantiatedAnimalModel.GetComponent<AmbientAnimalPet>().CharacterModel.layer = LayerMask.NameToLayer("3DCharacter");

                GUIWildlifeQuestInfo.instantiatedAnimalModel.GetComponent<AmbientAnimalPet>().enabled = false;
                GUIWildlifeQuestInfo.instantiatedAnimalModel.GetComponent<AmbientAnimalPet>().CharacterCamera.gameObject.SetActive(true);
            }
        }
        else
        {
            animalRenderTexture.gameObject.SetActive(false);
            spriteAnimal.gameObject.SetActive(true);
        }
    }

    public override void Close()
    {
        DestroyInstantiatedCharacterModel();
        base.Close();
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame; Unity's null check then treats the destroyed
    /// object as null, so later calls do nothing.
    /// </summary>
    private void DestroyInstantiatedCharacterModel()
    {
        if (GUIWildlifeQuestInfo.instantiatedAnimalModel != null)
        {
            GameObject.Destroy(GUIWildlifeQuestInfo.instantiatedAnimalModel);
        }
    }
}
public class GUIWildlifeQuestPetFinish : GUIBase
{
    [SerializeField]
    private UITexture animalRenderTexture;

    [SerializeField]
    private UILabel labelHead;
    [SerializeField]
    private UILabel labelDesc;
    [SerializeField]
    private UILabel labelRewardAmount;
    [SerializeField]
    private UISprite spriteReward;
    [SerializeField]
    private UILabel labelKeepCost;

    [SerializeField]
    private static GameObject instantiatedAnimalModel;

    public override void Open()
    {
        base.Open();

        WildlifeQuestManager.WildlifeQuest questData = WildlifeQuestManager.ActualWildlifeQuest;

        this.labelHead.text = TranslationManager.GetTranslation("wildlifeQuestPetFinish_head_" + questData.Type.ToString().ToLower());
        this.labelDesc.text = TranslationManager.GetTranslation("wildlifeQuestPetFinish_desc_" + questData.Type.ToString().ToLower());

        // Shows money when RewardMoney is above 0, otherwise experience; e.g. RewardMoney 0 and
        // RewardExp 50 show the Level sprite with 50.
        if (questData.RewardMoney > 0)
        {
            this.spriteReward.spriteName = "upcoin";
            this.labelRewardAmount.text = questData.RewardMoney.ToString();
        }
        else
        {
            this.spriteReward.spriteName = "Level";
            this.labelRewardAmount.text = questData.RewardExp.ToString();
        }

        this.labelKeepCost.text = questData.PetKeepCost.ToString();

        Initialize3DModel(questData.Type.ToString());
    }

    /// <summary>
    /// Too few coins for PetKeepCost opens the currency window and leaves this one open; otherwise
    /// the parameterless name window overload is used, which finishes the quest with the entered
    /// name.
    /// </summary>
    public void OnClickKeepAnimal()
    {
        if (GameManager.Player.Coins < WildlifeQuestManager.ActualWildlifeQuest.PetKeepCost)
        {
            (GameManager.GetGUIElement(typeof(GUINotEnoughCurrency))).Open();
            return;
        }

        ((GUIWildlifeQuestPetName)GameManager.GetGUIElement(typeof(GUIWildlifeQuestPetName))).Initialize();
        Close();
    }

    public void OnClickReward()
    {
        // Finishes the quest without keeping the pet.
        WildlifeQuestManager.FinishQuestRequest(false, string.Empty);
        Close();
    }

    public override void Close()
    {
        DestroyInstantiatedCharacterModel();
        base.Close();
    }

    /// <summary>
    /// Unlike the other wildlife windows this one has no sprite fallback; a missing prefab only
    /// hides the render texture.
    /// </summary>
    private void Initialize3DModel(string petType)
    {
        DestroyInstantiatedCharacterModel();

        Object loadedObject = Resources.Load("Animals/Wildlife/" + petType);

        if (loadedObject != null)
        {
            animalRenderTexture.gameObject.SetActive(true);

            GUIWildlifeQuestPetFinish.instantiatedAnimalModel = GameObject.Instantiate((GameObject)loadedObject);

            if (GUIWildlifeQuestPetFinish.instantiatedAnimalModel.GetComponent<AmbientAnimalPet>().CharacterCamera != null)
            {
                GUIWildlifeQuestPetFinish.instantiatedAnimalModel.transform.position = new Vector3(0, -2000, 0);
                GUIWildlifeQuestPetFinish.instantiatedAnimalModel.GetComponent<AmbientAnimalPet>().CharacterModel.layer = LayerMask.NameToLayer("3DCharacter");

                GUIWildlifeQuestPetFinish.instantiatedAnimalModel.GetComponent<AmbientAnimalPet>().enabled = false;
                GUIWildlifeQuestPetFinish.instantiatedAnimalModel.GetComponent<AmbientAnimalPet>().CharacterCamera.gameObject.SetActive(true);
            }
        }
        else
        {
            animalRenderTexture.gameObject.SetActive(false);
        }
    }

    private void DestroyInstantiatedCharacterModel()
    {
        if (GUIWildlifeQuestPetFinish.instantiatedAnimalModel != null)
        {
            GameObject.Destroy(GUIWildlifeQuestPetFinish.instantiatedAnimalModel);
        }
    }
}
public class GUIWildlifeQuestPetInfo : GUIBase
{
    [SerializeField]
    private UITexture animalRenderTexture;

    [SerializeField]
    private UILabel labelHead;
    [SerializeField]
    private UILabel labelDesc;
    [SerializeField]
    private UILabel labelProductionDesc;
    [SerializeField]
    private UILabel labelProduction;
    [SerializeField]
    private UILabel labelRenameDesc;
    [SerializeField]
    private UILabel labelRenameCost;
    [SerializeField]
    private UISprite spriteIcon;

    [SerializeField]
    private static GameObject instantiatedAnimalModel;

    private WildlifeQuestManager.Pet data;

    /// <summary>
    /// Finds the pet by type and ID and the config by type; if either is missing the window does
    /// not open.
    /// </summary>
    public void Initialize(WildlifeQuestManager.WildlifeQuestType petType, int petID)
    {
        this.data = WildlifeQuestManager.ActualPets.Find(obj => (obj.PetType == petType) && (obj.ID == petID));
        WildlifeQuestManager.PetTypeConfig typeConfig = WildlifeQuestManager.PetConfig.Find(obj => (obj.PetType == petType));
        
        if (this.data != null && typeConfig != null)
        {
            this.Open();

            // Counts every pet of this type, and separately those whose SleepTime is above 0.
            int itemsCount = WildlifeQuestManager.ActualPets.FindAll(obj => (obj.PetType == petType)).Count;
            int activePetCount = WildlifeQuestManager.ActualPets.FindAll(obj => (obj.PetType == petType) && (obj.SleepTime > 0)).Count;
            // Turns the money interval from seconds into whole minutes, e.g. 300 gives 5.
            int timeInMinutes = Mathf.RoundToInt(typeConfig.MoneyInterval / 60);

            string petName = TranslationManager.GetTranslation(petType.ToString().ToLower());
            string petNamePlural = TranslationManager.GetTranslation(petType.ToString().ToLower() + "_plural");

            this.labelHead.text = petName + " " + this.data.Name;

            // Cat uses the _f description key and every other type the _m key.
            string desc = TranslationManager.GetTranslation(petType == WildlifeQuestManager.WildlifeQuestType.Cat ? "popup_petInfo_desc_f" : "popup_petInfo_desc_m");
            desc = desc.Replace("%%VARIABLE1%%", petName);
            desc = desc.Replace("%%VARIABLE3%%", timeInMinutes.ToString());
            desc = desc.Replace("%%VARIABLE4%%", typeConfig.MoneyAmount.ToString());

            this.labelDesc.text = desc;

            string prodDesc = TranslationManager.GetTranslation("popup_petInfo_productionDesc");
            prodDesc = prodDesc.Replace("%%VARIABLE2%%", petNamePlural);
            prodDesc = prodDesc.Replace("%%VARIABLE5%%", activePetCount.ToString());
            prodDesc = prodDesc.Replace("%%VARIABLE6%%", itemsCount.ToString());

            this.labelProductionDesc.text = prodDesc;

            // Money per minute from the counted pets; e.g. 3 of them, MoneyAmount 10 and 5 minutes
            // give 6.
            float actualPerMin = ((float)activePetCount * (float)typeConfig.MoneyAmount) / timeInMinutes;
            this.labelProduction.text = TranslationManager.GetTranslation("popup_petInfo_production").Replace("%%VARIABLE%%", actualPerMin.ToString());

            string renameDesc = TranslationManager.GetTranslation("popup_petInfo_renameDesc").Replace("%%VARIABLE1%%", petName);
            renameDesc = renameDesc.Replace("%%VARIABLE2%%", this.data.Name);
            renameDesc = renameDesc.Replace("%%VARIABLE3%%", typeConfig.RenameCost.ToString());

            this.labelRenameDesc.text = renameDesc;
            this.labelRenameCost.text = typeConfig.RenameCost.ToString();

            this.spriteIcon.spriteName = petType == WildlifeQuestManager.WildlifeQuestType.Cat ? "katze" : "hund";

            DestroyInstantiatedCharacterModel();

            // Loads the prefab from the same path scheme, using the stored pet's type.
            Object loadedObject = Resources.Load("Animals/Wildlife/" + this.data.PetType);

            if (loadedObject != null)
            {
                spriteIcon.gameObject.SetActive(false);
                animalRenderTexture.gameObject.SetActive(true);

                GUIWildlifeQuestPetInfo.instantiatedAnimalModel = GameObject.Instantiate((GameObject)loadedObject);

                if (GUIWildlifeQuestPetInfo.instantiatedAnimalModel.GetComponent<AmbientAnimalPet>().CharacterCamera != null)
                {
                    GUIWildlifeQuestPetInfo.instantiatedAnimalModel.transform.position = new Vector3(0, -2000, 0);
                    GUIWildlifeQuestPetInfo.instantiatedAnimalModel.GetComponent<AmbientAnimalPet>().CharacterModel.layer = LayerMask.NameToLayer("3DCharacter");

                    GUIWildlifeQuestPetInfo.instantiatedAnimalModel.GetComponent<AmbientAnimalPet>().enabled = false;
                    GUIWildlifeQuestPetInfo.instantiatedAnimalModel.GetComponent<AmbientAnimalPet>().CharacterCamera.gameObject.SetActive(true);
                }
            }
            else
            {
                animalRenderTexture.gameObject.SetActive(false);
                spriteIcon.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The pet data goes to the name window before Close, because Close sets it to null.
    /// </summary>
    public void OnClickRename()
    {
        ((GUIWildlifeQuestPetName)GameManager.GetGUIElement(typeof(GUIWildlifeQuestPetName))).Initialize(this.data);
        Close();
    }

    public override void Close()
    {
        DestroyInstantiatedCharacterModel();
        data = null;
        base.Close();
    }

    private void DestroyInstantiatedCharacterModel()
    {
        if (GUIWildlifeQuestPetInfo.instantiatedAnimalModel != null)
        {
            GameObject.Destroy(GUIWildlifeQuestPetInfo.instantiatedAnimalModel);
        }
    }
}
public class GUIWildlifeQuestPetName : GUIBase
{
    [SerializeField]
    private UITexture animalRenderTexture;

    [SerializeField]
    private UILabel labelDescription;
    [SerializeField]
    private UISprite spriteAnimal;
    [SerializeField]
    private UIInput inputName;
    [SerializeField]
    private UIButton buttonAccept;

    [SerializeField]
    private static GameObject instantiatedAnimalModel;

    private WildlifeQuestManager.Pet data;

    void Awake()
    {
        // Hooks Validate into the input so every typed character passes through it.
        this.inputName.onValidate += Validate;
    }

    private char Validate(string text, int pos, char ch)
    {
        // Letters (including non ASCII ones), digits, underscore, hyphen and space pass; any other
        // character returns '\0', which rejects it, e.g. '!'.
        return char.IsLetterOrDigit(ch) || ch == '_' || ch == '-' || ch == ' ' ? ch : '\0';
    }

    /// <summary>
    /// Quest finish mode: with no pet set, accept is enabled at once, even for an empty name.
    /// </summary>
    public void Initialize()
    {
        data = null;
        this.Open();
        this.inputName.value = string.Empty;
        this.buttonAccept.isEnabled = true;
        this.labelDescription.text = TranslationManager.GetTranslation("wildlifeQuestPetName_desc_" + WildlifeQuestManager.ActualWildlifeQuest.Type.ToString().ToLower());
        this.spriteAnimal.spriteName = WildlifeQuestManager.ActualWildlifeQuest.Type == WildlifeQuestManager.WildlifeQuestType.Cat ? "katze" : "hund";
        Initialize3DModel(WildlifeQuestManager.ActualWildlifeQuest.Type.ToString());
    }

    /// <summary>
    /// Rename mode: accept stays disabled until OnSubmit sees a usable new name.
    /// </summary>
    public void Initialize(WildlifeQuestManager.Pet pet)
    {
        data = pet;
        this.Open();
        this.inputName.value = string.Empty;
        this.buttonAccept.isEnabled = false;
        this.labelDescription.text = TranslationManager.GetTranslation("wildlifeQuestPetName_desc_" + this.data.PetType.ToString().ToLower());
        this.spriteAnimal.spriteName = this.data.PetType == WildlifeQuestManager.WildlifeQuestType.Cat ? "katze" : "hund";
        Initialize3DModel(this.data.PetType.ToString());
    }
    
    private void Initialize3DModel(string petType)
    {
        DestroyInstantiatedCharacterModel();

        Object loadedObject = Resources.Load("Animals/Wildlife/" + petType);

        if (loadedObject != null)
        {
            spriteAnimal.gameObject.SetActive(false);
            animalRenderTexture.gameObject.SetActive(true);

            GUIWildlifeQuestPetName.instantiatedAnimalModel = GameObject.Instantiate((GameObject)loadedObject);

            if (GUIWildlifeQuestPetName.instantiatedAnimalModel.GetComponent<AmbientAnimalPet>().CharacterCamera != null)
            {
                GUIWildlifeQuestPetName.instantiatedAnimalModel.transform.position = new Vector3(0, -2000, 0);
                GUIWildlifeQuestPetName.instantiatedAnimalModel.GetComponent<AmbientAnimalPet>().CharacterModel.layer = LayerMask.NameToLayer("3DCharacter");

                GUIWildlifeQuestPetName.instantiatedAnimalModel.GetComponent<AmbientAnimalPet>().enabled = false;
                GUIWildlifeQuestPetName.instantiatedAnimalModel.GetComponent<AmbientAnimalPet>().CharacterCamera.gameObject.SetActive(true);
            }
        }
        else
        {
            animalRenderTexture.gameObject.SetActive(false);
            spriteAnimal.gameObject.SetActive(true);
        }
    }

    public void OnClickAccept()
    {
        // A null pet means the quest is being finished while keeping the pet; otherwise the
        // existing pet is renamed.
        if (this.data == null)
        {
            WildlifeQuestManager.FinishQuestRequest(true, this.inputName.value);
        }
        else
        {
            WildlifeQuestManager.RenamePet(this.data.PetType, this.data.ID, this.inputName.value);
        }

        Close();
    }

    /// <summary>
    /// Only rename mode is checked: the name must be non-empty and differ from the current one,
    /// e.g. "Rex" to "Rex" stays disabled, "Max" enables it.
    /// </summary>
    public void OnSubmit()
    {
        if (this.data != null)
        {
            this.buttonAccept.isEnabled = (inputName.value.Length > 0)
                && (inputName.value != data.Name);
        }
    }

    public override void Close()
    {
        DestroyInstantiatedCharacterModel();
        // Clearing the pet makes the next open start from whichever Initialize overload is called.
        data = null;
        base.Close();
    }
    
    private void DestroyInstantiatedCharacterModel()
    {
        if (GUIWildlifeQuestPetName.instantiatedAnimalModel != null)
        {
            GameObject.Destroy(GUIWildlifeQuestPetName.instantiatedAnimalModel);
        }
    }
}
