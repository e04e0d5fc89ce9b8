/*
 * Controls the cash box building's collect pin. ShowPin either schedules the pin for later or
 * shows it at once when the desk holds money, and FixedUpdate fires the scheduled case. Awake
 * publishes the most recently awakened cash box through the static Instance so other code can
 * reach it. While a friend's ID is being visited, no pin is created or removed.
 */
using System.Diagnostics.CodeAnalysis;


using UnityEngine;

public class BuildingCashBox : Building
{
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static BuildingCashBox Instance;

    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Animator Animator;

    private float nextPinTimer = 0f;

    public AudioClip CollectSound;

    /// <summary>
    /// Shows counter for cash box.
    /// </summary>
    public void ShowPin(float nextPinInSeconds)
    {
        if (nextPinInSeconds > 0)
        {
            // A positive delay is stored as an absolute deadline. For example, Time.time 100 with
            // a delay of 30 gives 130, and FixedUpdate shows the pin once that time has passed.
            this.nextPinTimer = Time.time + nextPinInSeconds;
        }
        else
        {
            // With a delay of zero or less, the pin appears only if the desk amount is known and
            // above zero.
            if (UpgradeManager.CashDeskCurrentAmount != null && UpgradeManager.CashDeskCurrentAmount.Value > 0)
            {
                this.SetFinishedDisplay(true);
            }
        }
    }

    /// <summary>
    /// Hide cash box counter.
	/// </summary>
    public void HidePin()
    {
        this.SetFinishedDisplay(false);
    }

    /// <summary>
    /// Initialize cashbox here
    /// </summary>
    public override void Initialize(BuildingManager.BuildingData buildingData)
    {
        this.IsEnabled = true;
        this.data = buildingData;
    }

    /// <summary>
    /// Method to set finish diplay.
    /// </summary>
    /// <param name="setActive">activiert</param>
    protected override void SetFinishedDisplay(bool setActive)
    {
        if (GameManager.ActualVisitedFriendID != null)
        {
            return;
        }
        if (setActive == true)
        {
            // An existing display is reused so repeated calls do not stack pins. Its button calls
            // this building's Action method by name.
            if (this.finishedDisplay == null)
            {
                this.finishedDisplay = ObjectInfoDisplayManager.CreateGetMoneyDisplay(this.transform, 0);
                this.finishedDisplay.ChangeButtonEvent(new EventDelegate(this, "Action"));
                this.finishedDisplay.SetMoveAction(new Vector3(0f, 1.25f, 0f), 1f, false);
            }
        }
        else if (this.finishedDisplay != null)
        {
            ObjectInfoDisplayManager.DestroyDisplay(this.finishedDisplay);
        }
    }
    
    private void Awake()
    {
        IsEnabled = true;
        Instance = this;
    }

    private void FixedUpdate()
    {
        // A value of zero means nothing is scheduled. Resetting it after firing makes each ShowPin
        // delay fire the pin once.
        if (nextPinTimer > 0 && nextPinTimer < Time.time)
        {
            this.ShowPin(0f);
            nextPinTimer = 0;
        }
    }
}
