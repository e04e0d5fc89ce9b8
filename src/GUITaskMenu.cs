/*
 * Shows one task in a popup: Initialize fills the heading, reward, progress bar, buttons, icon,
 * description and jump-to target from a TaskManager.Task, and spawns a 3D character model as a
 * preview. The model is held in a static field shared by every instance of this class, so
 * Initialize and each close path destroy the current model before a new one is made or the window
 * goes away. The finish and cancel buttons pass the stored task to TaskManager and then close
 * through GameManager, while Close also tells TaskManager that the task window has closed.
 * Initialize must run before any click handler, because the handlers read the task it stores.
 */
using System;
using UnityEngine;

public class GUITaskMenu : GUIBase
{
    [SerializeField]
    private UITexture characterRenderTexture;
    [SerializeField]
    private UISprite spriteCharacter;

    [SerializeField]
    private UISprite spriteIcon;

    [SerializeField]
    private UILabel labelHead;

    [SerializeField]
    private UILabel labelDescription;

    [SerializeField]
    private GUIItemCount reward;

    [SerializeField]
    private UIButton buttonFinishTask;

    [SerializeField]
    private UIButton buttonCancelTask;

    [SerializeField]
    private UILabel labelHelp;

    [SerializeField]
    private UISimpleBar barTaskProgress;

    [SerializeField]
    private GUIJumpToBuilding jumpToBuildingScript;

    [SerializeField]
    private UIAtlas atlasIcons;

    [SerializeField]
    private UIAtlas atlasOther;

    /// <summary>
    /// One preview model for the whole class; being static, it outlives a single opening and stays
    /// in the scene until DestroyInstantiatedCharacterModel removes it.
    /// </summary>
    [SerializeField]
    private static GameObject instantiatedCharacterModel;

    /// <summary>
    /// Task passed to the last Initialize call; OnClickFinish and OnClickCancel send it back to
    /// TaskManager.
    /// </summary>
    private TaskManager.Task data;

    public void Initialize(TaskManager.Task task)
    {
        this.data = task;
        // The heading key is built from the task type's name, so a Build task looks up
        // "task_Build".
        this.labelHead.text = TranslationManager.GetTranslation("task_" + task.Type);
        // The old model must go before the static field is overwritten, or it would stay in the
        // scene with nothing left pointing at it.
        this.DestroyInstantiatedCharacterModel();
        this.spriteCharacter.gameObject.SetActive(false);
        // The prefab path comes from the character ID, so ID 3 loads "Character/Character_3"; the
        // cast expects the loaded asset to be a GameObject.
        GUITaskMenu.instantiatedCharacterModel =
            (GameObject) Instantiate(Resources.Load("Character/Character_" + this.data.CharacterID));
        // The copy is parked far below the playing area at y = -1000, and is seen only through its
        // own character camera, which is switched on below.
        GUITaskMenu.instantiatedCharacterModel.transform.position =
            new Vector3(0f, -1000f, 0f);
        GUITaskMenu.instantiatedCharacterModel.GetComponent<BuildingCharacter>().CharacterModel.layer
            = LayerMask.NameToLayer("3DCharacter");
        // Its BuildingCharacter behaviour and NavMeshAgent are turned off so the preview copy does
        // not run its in-scene logic or navigation.
        GUITaskMenu.instantiatedCharacterModel.GetComponent<BuildingCharacter>().enabled
            = false;
        GUITaskMenu.instantiatedCharacterModel.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled
            = false;
        GUITaskMenu.instantiatedCharacterModel.GetComponent<BuildingCharacter>().CharacterCamera.gameObject.
            SetActive(true);
        GUITaskMenu.instantiatedCharacterModel.GetComponent<BuildingCharacter>()
            .CharacterCamera.gameObject.GetComponent<CharacterCameraAnimation>().enabled
            = true;
        // The task's Variation indexes the character's Textures array and picks the skin, so it
        // must lie within that array's range.
        GUITaskMenu.instantiatedCharacterModel.GetComponent<BuildingCharacter>()
            .CharacterMeshRenderer.material.SetTexture("_MainTex",
                GUITaskMenu.instantiatedCharacterModel.GetComponent<BuildingCharacter>()
                    .Textures[task.Variation]);
        // Negative reward IDs stand for currencies: -3 is diamonds ("vip_tickets"), -2 is money
        // and -1 is experience. Any other ID is an item whose icon is "Icon_" plus the ID, so 12
        // gives "Icon_12".
        switch (this.data.RewardID)
        {
            case -3:
                this.reward.Initialize("Diamant", this.data.RewardAmount, 1, "vip_tickets");
                break;
            case -2:
                this.reward.Initialize("upcoin", this.data.RewardAmount, 1, "money");
                break;
            case -1:
                this.reward.Initialize("Level", this.data.RewardAmount, 1, "experience");
                break;
            default:
                this.reward.Initialize("Icon_" + this.data.RewardID, this.data.RewardAmount, 1,
                    ProductionManager.GetItemName(this.data.RewardID));
                break;
        }
        // The bar is capped at the goal. With current 7 and goal 5 it shows 5/5 and only the
        // finish button. With current 3 and goal 5 it shows 3/5, plus the cancel button for normal
        // tasks or the help label instead for tutorial tasks.
        bool hasFinished = task.CurrentAmount >= task.GoalAmount;
        this.barTaskProgress.MaxValue = task.GoalAmount;
        this.barTaskProgress.CurrentValue = hasFinished ? task.GoalAmount : task.CurrentAmount;
        this.buttonFinishTask.gameObject.SetActive(hasFinished);
        this.buttonCancelTask.gameObject.SetActive(!hasFinished && !task.IsTutorial);
        this.labelHelp.gameObject.SetActive(!hasFinished && task.IsTutorial);
        // Clears the target left from the previously shown task, so cases below that set none
        // (GiveToy, or a failed lookup) do not jump to a stale target.
        this.jumpToBuildingScript.Reset();
        // Each type sets the icon's atlas and sprite, a jump target and a description. Most
        // descriptions are the "task_<Type>_desc" translation with "%%VARIABLE%%" replaced.
        switch (this.data.Type)
        {
            // Building tasks show the building icon "Icon_b_" plus TargetID and jump to that
            // building's shop entry. The description names the building, and is empty when no shop
            // entry has that building ID.
            case TaskManager.TaskType.Build:
            case TaskManager.TaskType.BuildBuilding:
            case TaskManager.TaskType.BuildTree:
            case TaskManager.TaskType.BuildField:
            case TaskManager.TaskType.BuildStable:
                this.spriteIcon.atlas = this.atlasIcons;
                this.spriteIcon.spriteName = "Icon_b_" + this.data.TargetID;

                this.jumpToBuildingScript.Initialize(GUIJumpToBuilding.JumpType.ShopBuilding, task.TargetID);
                ShopManager.ShopEntry shopEntry = ShopManager.ShopEntries.Find(obj => obj.BuildingID == this.data.TargetID);
                this.labelDescription.text = shopEntry != null ? TranslationManager.GetTranslation("task_" + task.Type + "_desc").Replace("%%VARIABLE%%", TranslationManager.GetTranslation(shopEntry.Name)) : string.Empty;
                break;
            // The placeholder gets the count and item name, so a goal of 10 yields "10x " followed
            // by the translated item name.
            case TaskManager.TaskType.Produce:
            case TaskManager.TaskType.Harvest:
                this.spriteIcon.atlas = this.atlasIcons;
                this.spriteIcon.spriteName = "Icon_" + this.data.TargetID;

                this.jumpToBuildingScript.Initialize(GUIJumpToBuilding.JumpType.Item, task.TargetID);
                string itemName = TranslationManager.GetTranslation(ProductionManager.GetItemName(this.data.TargetID));
                this.labelDescription.text =
                    TranslationManager.GetTranslation("task_" + task.Type + "_desc")
                        .Replace("%%VARIABLE%%", task.GoalAmount + "x " + itemName);
                break;
            case TaskManager.TaskType.Customer:
                this.spriteIcon.atlas = this.atlasOther;
                this.spriteIcon.spriteName = "Icon_order";

                // Customer tasks jump to the trading post singleton.
                this.jumpToBuildingScript.Initialize(BuildingTradingPost.Instance);
                this.labelDescription.text =
                    TranslationManager.GetTranslation("task_" + task.Type + "_desc")
                        .Replace("%%VARIABLE%%", task.GoalAmount.ToString());
                break;
            case TaskManager.TaskType.Friends:
                this.spriteIcon.atlas = this.atlasOther;
                this.spriteIcon.spriteName = "visit_friend";

                this.jumpToBuildingScript.Initialize(GUIJumpToBuilding.JumpType.FriendList);
                this.labelDescription.text =
                    TranslationManager.GetTranslation("task_" + task.Type + "_desc")
                        .Replace("%%VARIABLE%%", task.GoalAmount.ToString());
                break;
            case TaskManager.TaskType.Obstacles:
                this.spriteIcon.atlas = this.atlasOther;
                this.spriteIcon.spriteName = "remove_obstacles";

                // Jumps to the first obstacle in the building list; if there is none, the jump
                // script keeps its reset state.
                BuildingObstacle obstacle = (BuildingObstacle)BuildingManager.Buildings.Find(obj => obj is BuildingObstacle);
                if (obstacle != null)
                {
                    this.jumpToBuildingScript.Initialize(obstacle);
                }
                this.labelDescription.text =
                    TranslationManager.GetTranslation("task_" + task.Type + "_desc")
                        .Replace("%%VARIABLE%%", task.GoalAmount.ToString());
                break;
            case TaskManager.TaskType.DecorationBuild:
                this.spriteIcon.atlas = this.atlasOther;
                this.spriteIcon.spriteName = "build_deko";

                this.jumpToBuildingScript.Initialize(GUIJumpToBuilding.JumpType.ShopCategory, 7);
                this.labelDescription.text =
                    TranslationManager.GetTranslation("task_" + task.Type + "_desc")
                        .Replace("%%VARIABLE%%", task.GoalAmount.ToString());
                break;
            case TaskManager.TaskType.Extensions:
                this.spriteIcon.atlas = this.atlasOther;
                this.spriteIcon.spriteName = "expand_farm";

                // Picks the first extension that is not owned but borders an owned one; this
                // description has no placeholder to fill.
                Extension extension = ExtensionManager.Extensions.Find(obj => !obj.Data.Owned && obj.Data.HasOwnedNeighbour);
                if (extension != null)
                {
                    this.jumpToBuildingScript.Initialize(GUIJumpToBuilding.JumpType.Extension, extension.Data.ID);
                }
                this.labelDescription.text =
                    TranslationManager.GetTranslation("task_" + task.Type + "_desc");
                break;
            case TaskManager.TaskType.Renovate:
                this.spriteIcon.atlas = this.atlasIcons;
                this.spriteIcon.spriteName = "Icon_b_" + this.data.TargetID;

                // The first building whose type equals TargetID is used as the ruin to jump to.
                BuildingRuin ruin = (BuildingRuin)BuildingManager.Buildings.Find(obj => obj.Data.Type == this.data.TargetID);
                if (ruin != null)
                {
                    this.jumpToBuildingScript.Initialize(ruin);
                }
                ShopManager.ShopEntry ruinEntry = ShopManager.ShopEntries.Find(obj => obj.BuildingID == this.data.TargetID);
                this.labelDescription.text = ruinEntry != null ? TranslationManager.GetTranslation("task_" + task.Type + "_desc").Replace("%%VARIABLE%%", TranslationManager.GetTranslation(ruinEntry.Name)) : string.Empty;
                break;
            case TaskManager.TaskType.Serve:
                this.spriteIcon.atlas = this.atlasIcons;
                this.spriteIcon.spriteName = "icon_visitor";

                // Jumps to the first active visitor, or passes null when there are no visitors.
                this.jumpToBuildingScript.Initialize(VisitorManager.activeCharacter.Count > 0 ? VisitorManager.activeCharacter[0] : null);
                this.labelDescription.text =
                    TranslationManager.GetTranslation("task_" + task.Type + "_desc")
                        .Replace("%%VARIABLE%%", task.GoalAmount.ToString());
                break;
            case TaskManager.TaskType.ArtistFood:
                this.spriteIcon.atlas = this.atlasIcons;
                this.spriteIcon.spriteName = "Icon_b_" + this.data.TargetID;

                // Reuses the shopEntry local declared in the Build case, since every case shares
                // the switch block's scope; the later cases reuse trailer and stable the same way.
                shopEntry = ShopManager.ShopEntries.Find(obj => obj.BuildingID == this.data.TargetID);
                BuildingTrailer trailer = (BuildingTrailer)BuildingManager.Buildings.Find(obj => obj.Data.Type == this.data.TargetID);
                if (trailer != null)
                {
                    this.jumpToBuildingScript.Initialize(trailer);
                }
                this.labelDescription.text = TranslationManager.GetTranslation("task_ArtistFood_desc").Replace("%%VARIABLE%%", TranslationManager.GetTranslation(shopEntry.Name));
                break;
            case TaskManager.TaskType.AnimalFood:
                this.spriteIcon.atlas = this.atlasIcons;
                this.spriteIcon.spriteName = "Icon_b_" + this.data.TargetID;

                shopEntry = ShopManager.ShopEntries.Find(obj => obj.BuildingID == this.data.TargetID);
                // AnimalFood and AnimalToy jump to the first building of the target type, treated
                // as a stable. ArtistFood and ArtistToy do the same with a trailer. All four use
                // fixed translation keys.
                BuildingStable stable = (BuildingStable)BuildingManager.Buildings.Find(obj => obj.Data.Type == this.data.TargetID);
                if (stable != null)
                {
                    this.jumpToBuildingScript.Initialize(stable);
                }
                this.labelDescription.text = TranslationManager.GetTranslation("task_AnimalFood_desc").Replace("%%VARIABLE%%", TranslationManager.GetTranslation(shopEntry.Name));
                break;
            case TaskManager.TaskType.AnimalToy:
                this.spriteIcon.atlas = this.atlasIcons;
                this.spriteIcon.spriteName = "Icon_b_" + this.data.TargetID;

                shopEntry = ShopManager.ShopEntries.Find(obj => obj.BuildingID == this.data.TargetID);
                stable = (BuildingStable)BuildingManager.Buildings.Find(obj => obj.Data.Type == this.data.TargetID);
                if (stable != null)
                {
                    this.jumpToBuildingScript.Initialize(stable);
                }
                this.labelDescription.text = TranslationManager.GetTranslation("task_AnimalToy_desc").Replace("%%VARIABLE%%", TranslationManager.GetTranslation(shopEntry.Name));
                break;
            case TaskManager.TaskType.ArtistToy:
                this.spriteIcon.atlas = this.atlasIcons;
                this.spriteIcon.spriteName = "Icon_b_" + this.data.TargetID;

                shopEntry = ShopManager.ShopEntries.Find(obj => obj.BuildingID == this.data.TargetID);
                trailer = (BuildingTrailer)BuildingManager.Buildings.Find(obj => obj.Data.Type == this.data.TargetID);
                if (trailer != null)
                {
                    this.jumpToBuildingScript.Initialize(trailer);
                }
                this.labelDescription.text = TranslationManager.GetTranslation("task_ArtistToy_desc").Replace("%%VARIABLE%%", TranslationManager.GetTranslation(shopEntry.Name));
                break;
            // GiveToy sets no jump target, so the reset state from above is kept.
            case TaskManager.TaskType.GiveToy:
                this.spriteIcon.atlas = this.atlasOther;
                this.spriteIcon.spriteName = "visit_friend";
                this.labelDescription.text =
                    TranslationManager.GetTranslation("task_" + task.Type + "_desc")
                        .Replace("%%VARIABLE%%", task.GoalAmount.ToString());
                break;
            case TaskManager.TaskType.StartShow:
                this.spriteIcon.atlas = this.atlasIcons;
                this.spriteIcon.spriteName = "icon_visitor";
                // StartShow tasks jump to the circus singleton.
                this.jumpToBuildingScript.Initialize(BuildingCircus.Instance);
                this.labelDescription.text =
                    TranslationManager.GetTranslation("task_" + task.Type + "_desc");
                break;
            default:
                this.spriteIcon.atlas = this.atlasOther;
                this.spriteIcon.spriteName = "visit_friend";

                // Any other type falls back to the main building and an unfilled description.
                this.jumpToBuildingScript.Initialize(BuildingMain.Instance);
                this.labelDescription.text =
                    TranslationManager.GetTranslation("task_" + task.Type + "_desc");
                break;
        }
    }

    private void DestroyInstantiatedCharacterModel()
    {
        // Only destroys the model; the static reference is kept, and Unity's overloaded null check
        // treats it as null once the object is gone.
        if (GUITaskMenu.instantiatedCharacterModel != null)
        {
            Destroy(GUITaskMenu.instantiatedCharacterModel);
        }
    }

    public void OnClickFinish()
    {
        // Sends the finish request for the stored task, then closes the window the same way as the
        // close button.
        TaskManager.FinishTaskRequest(this.data);
        this.OnClickClose();
    }

    public void OnClickCancel()
    {
        // Sends the cancel request for the stored task, then closes the window the same way as the
        // close button.
        TaskManager.CancelTaskRequest(this.data);
        this.OnClickClose();
    }

    public void OnClickClose()
    {
        // Removes the preview first, then lets GameManager close whichever window is open.
        this.DestroyInstantiatedCharacterModel();
        GameManager.CloseOpenWindow();
    }

    public override void Close()
    {
        // Removes the preview and tells TaskManager the window is closing before the base class
        // closes it.
        this.DestroyInstantiatedCharacterModel();
        TaskManager.CloseTaskWindow();
        base.Close();
    }
}
