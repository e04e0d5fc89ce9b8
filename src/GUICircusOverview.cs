/*
 * Circus overview window. Initialize opens it, shows the arena, requests the shop inventory after
 * a second, hooks the press and release handlers and shows the slots and controls; InitializeShow
 * opens it without them. UpdateData fills the slots with owned and not-owned characters of one
 * type, and horizontal swipes on the canvas rotate the arena.
 */
using System.Collections;
using System.Linq;
using Characters;
using Characters.Animals;
using Circus.Dialogs;
using Circus.Tutorials;
using UnityEngine;

public class GUICircusOverview : GUIBase {

    [SerializeField]
    private UnityEngine.GameObject _controls;

    [SerializeField]
    private System.Collections.Generic.List<CircusOverviewSlot> actorSlots;

    [SerializeField]
    private UnityEngine.GameObject canvas;

    private CircusCharacterModel currentSelectedActor;

    private Vector3 touchBeginPosition;

    public override void Close() {
        InputManager.Press -= OnTouchBegin;
        InputManager.Release -= OnTouchRelease;

        BuildingArena.Hide();
        BuildingArena.Instance.Dispose();
        base.Close();
    }

    public void Initialize() {
        Open();
        BuildingArena.Instance.SetupOverview();
        StartCoroutine(RefreshShop());
        // Each handler is removed before being added, so repeated calls leave one subscription.
        InputManager.Press -= OnTouchBegin;
        InputManager.Press += OnTouchBegin;
        InputManager.Release -= OnTouchRelease;
        InputManager.Release += OnTouchRelease;

        foreach (var item in this.actorSlots) {
            item.gameObject.SetActive(true);
        }

        this._controls.SetActive(true);
    }

    public void InitializeShow(){
        Open();
        foreach (var item in this.actorSlots) {
            item.gameObject.SetActive(false);
        }
        this._controls.SetActive(false);
    }

    public void OnClickCicusShows() {
        // While the ringmaster's clicks are disabled nothing opens; inside a tutorial the
        // blocked-action dialog appears.
        if (Ringmaster.Instance.ClicksDisabled)
        {
	        if (TutorialManager.InTutorial)
	        {
		        DialogManager.ShowBlockedUserActionDialog(true);
	        }
	        return;
        }
        OnClickClose();
        CircusShowManager.Initialize();
    }

    public void OnClickClose() {
        Close();
        GameManager.CloseOpenWindow();
        
        CircusShowManager.SkipCutScene();
    }
    public void OnClickGoToSecondTab()
    {
	    GameManager.GetGUIElement<GUICircusOverviewSecondTab>().Initialize();
    }
	
    public void OnClickInfo() {
        OnClickClose();
        GameManager.GetGUIElement<GUIInfo>().Open();
    }

    public void OnClickLeft() {
        BuildingArena.RotateRight();
    }

    public void OnClickRight() {
        BuildingArena.RotateLeft();
    }

    public override void Open() {
        base.Open();
        BuildingArena.Show();
    }
    
    /// <summary>
    /// A null argument reuses the last selection; with none stored nothing changes. With 5 slots
    /// and 2 owned characters, slots 0 and 1 show them sorted by level. Slots 2 to 4 show the
    /// selected character as not owned, with counts 0, 1 and 2, and each gets the previous slot's
    /// result.
    /// </summary>
    public void UpdateData(CircusCharacterModel selectedActor = null)
    {
	    if (selectedActor == null)
	    {
			if (this.currentSelectedActor != null)
			{
				selectedActor = this.currentSelectedActor;
			}
			else
			{
				return;
			}
	    }
	
		this.currentSelectedActor = selectedActor;

	    var actorsOfThisTypeIndexCounter = 0;
	    var actorsOfCurrentBuilding = CircusCharacterManager.AllModels.FindAll(m => m.StructureType == selectedActor.StructureType).OrderBy(o => o.Level).ToList();

		for (int i = 0; i < actorsOfCurrentBuilding.Count; i++)
		{
			this.actorSlots[i].Initialize(actorsOfCurrentBuilding[i], true, i, i, true);
			actorsOfThisTypeIndexCounter = i+1;
			// The loop stops once every slot holds an owned character, which leaves no not-owned
			// slots.
			if (actorsOfThisTypeIndexCounter >= this.actorSlots.Count)
			{
				break;
			}
		}

		var actorsOfThisTypeIndex = actorsOfThisTypeIndexCounter;
		var notOwnedCount = 0;
		var tabTwoNotification = false;
		for (int i = actorsOfThisTypeIndex; i < this.actorSlots.Count; i++)
		{
			tabTwoNotification = this.actorSlots[i].Initialize(selectedActor, false, actorsOfThisTypeIndexCounter, notOwnedCount++, tabTwoNotification);
            actorsOfThisTypeIndexCounter++;
		}
    }

    private void OnTouchBegin(Vector3 pos)
    {
		// Swipes are ignored while visiting a friend.
		if (GameManager.ActualVisitedFriendID != null)
		{
			return;
		}
	    if (base.gameObject.activeSelf && CameraController.IsOverUIElement() && CameraController.UIElementUnderTouchOfMouse != null)
	    {
		    // we may continue
	    }
	    else
	    {
		    return;
	    }
			
	    // Only presses on the canvas start a swipe; Vector3.zero marks that no swipe is running.
	    if (CameraController.UIElementUnderTouchOfMouse == this.canvas)
	    {
		    touchBeginPosition = Input.mousePosition;
	    }
	    else
	    {
		    touchBeginPosition = Vector3.zero;
	    }
    }

    private void OnTouchRelease(Vector3 pos)
    {
		if (GameManager.ActualVisitedFriendID != null)
		{
			return;
		}
		
	    if (!base.gameObject.activeSelf || BuildingArena.Instance == null)
	    {
		    return;
	    }
			
	    if (touchBeginPosition != Vector3.zero)
	    {
		    // A move of more than 10 pixels rotates; for example, a press at x 200 and release at
		    // 215 rotates right, and a release at 205 does nothing.
		    if (Input.mousePosition.x > (touchBeginPosition.x + 10))
		    {
			    BuildingArena.RotateRight();
		    }
		    else if (Input.mousePosition.x < (touchBeginPosition.x - 10))
		    {
			    BuildingArena.RotateLeft();
		    }
	    }
			
	    touchBeginPosition = Vector3.zero;
    }
	
	IEnumerator RefreshShop()
    {
		yield return new WaitForSeconds(1);
		NetworkRequests.GetShopInventory();
    }
}
