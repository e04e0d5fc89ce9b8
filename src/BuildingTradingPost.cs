/*
 * Single trading post held in Instance. It shows a money display while a truck with money has
 * arrived, and every second in FixedUpdate it loops a tween while any truck has arrived.
 * ShowBoardAndTruck and HideBoardAndTruck switch the post, butterflies and trucks on or off
 * together.
 */
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using BuildingData = BuildingManager.BuildingData;

public class BuildingTradingPost : Building
{
	public static BuildingTradingPost Instance;

	public GameObject Butterflies;
	/// <summary>
	/// Seconds until the next truck check; reset to 1 after each check.
	/// </summary>
	private float updateTimer = 1f;

	private void Start()
	{
		Instance = this;
		// Sets the loop tween interval for this building.
		loopTweenTimer = 12f;
	}

	public override void ClickAction(bool overPin)
	{
		CameraController.StorePosition();
		base.ClickAction(overPin);
	}

    public override void ChangeState(Building.BuildingActionState buildingState)
    {
        // While hidden, state changes are ignored; ShowBoardAndTruck sends them again after
        // showing.
        if (!Instance.gameObject.activeSelf)
            return;

		if (buildingState == Building.BuildingActionState.Truck)
		{
			// Money is ready only for a truck that has arrived and carries money above zero.
			bool hasProduction = TradingManager.Trucks.Exists(obj => obj.Money > 0 && obj.TransitDuration <= 0f);
			SetFinishedDisplay(hasProduction);
		}
    }

	private void FixedUpdate()
	{
        if (!GameManager.GameInitialized)
            return;

		if (updateTimer > 0f)
		{
			updateTimer -= Time.fixedDeltaTime;

			if (updateTimer <= 0f)
			{
				// Any arrived truck starts the loop tween, even one with no money.
				bool hasProduction = TradingManager.Trucks.Exists(obj => obj.TransitDuration <= 0f);

				if (hasProduction)
					PlayLoopTween();
				else
					StopLoopTween();

				updateTimer = 1f;
			}
		}
	}

	public void ShowBoardAndTruck()
	{
		Instance.gameObject.SetActive(true);
		Instance.Butterflies.SetActive(true);
        Instance.IsEnabled = true;
        if(Instance.ActualDisplay != null)
			Instance.ActualDisplay.TotallyDisabled = false;

		TradingManager.Trucks.ForEach(t => t.Object.gameObject.SetActive(true));

		// Both states are sent again so the displays catch up with changes made while hidden.
		ChangeState(Building.BuildingActionState.Production);
		ChangeState(Building.BuildingActionState.Truck);
	}

	public void HideBoardAndTruck()
	{
		Instance.gameObject.SetActive(false);
		Instance.Butterflies.SetActive(false);
        Instance.IsEnabled = false;
        if (Instance.ActualDisplay != null)
			Instance.ActualDisplay.TotallyDisabled = true;
		TradingManager.Trucks.ForEach(t => t.Object.gameObject.SetActive(false));
	}

	protected override void SetFinishedDisplay(bool setActive)
	{
		if (setActive)
		{
			if (finishedDisplay == null)
			{
				finishedDisplay = ObjectInfoDisplayManager.CreateGetMoneyDisplay(transform, 0);
				finishedDisplay.ChangeButtonEvent(new EventDelegate(this, "Action"));
				finishedDisplay.SetMoveAction(new Vector3(0, 1.25f, 0));
			}
		}
		else
		{
			if (finishedDisplay != null)
			{
				// Collecting gives a tween just as the money display goes away.
				PlayTween();
				ObjectInfoDisplayManager.DestroyDisplay(finishedDisplay);
			}
		}
	}
}
