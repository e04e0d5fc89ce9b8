/*
 * Drives the ringmaster character. A static Instance, set in Awake, plays gestures through its
 * Animator, and once the game is initialised each fixed step keeps the pins above the character in
 * step with the circus show state. A cooldown pin shows the remaining show cooldown, while a ready
 * pin and a not-ready pin replace each other when CircusShowManager.ReadyToStart changes. Clicking
 * the character or any pin leads to OnClickPin, and idleRandomTimer schedules the next random
 * gesture.
 */
using Circus.Dialogs;
using Circus.Tutorials;
using UnityEngine;

public class Ringmaster : MonoBehaviour
{
    /// <summary>
    /// When true, OnClickPin does nothing except show the blocked-action dialog during a tutorial.
    /// </summary>
    public bool ClicksDisabled { get; set; }

    public static Ringmaster Instance { get; set; }

    public bool StrictIdle { get; set; }

    private UIObjectInfoDisplay circusShowNotReadyPin;
    private UIObjectInfoDisplay circusShowReadyPin;
    /// <summary>
    /// Time.time at which FixedUpdate plays the next random gesture; it stays 0, and nothing is
    /// scheduled, until Idle or a gesture sets it.
    /// </summary>
    private float idleRandomTimer;
    private UIObjectInfoDisplay timerPin;

    public void EnableClicks(bool enabled = true)
    {
        ClicksDisabled = !enabled;
    }

    public void BowDown()
    {
        // From IdleArms the gesture state is entered directly; from any other state a combined
        // transition state is used.
        if (GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("IdleArms"))
        {
            GetComponent<Animator>().CrossFade("BowDown", 0.2f);
        }
        else
        {
            GetComponent<Animator>().CrossFade("ToIdleArmsAndBowDown", 0.2f);
        }
        // Every gesture reschedules the next random one for 4 to 14 seconds later.
        idleRandomTimer = Time.time + Random.Range(4f, 14f);
    }

    public void Cheer()
    {
        GetComponent<Animator>().CrossFade("CheerStart", 0.2f);
        idleRandomTimer = Time.time + Random.Range(4f, 14f);
    }

    public void ComeCloser()
    {
        if (GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("IdleArms"))
        {
            GetComponent<Animator>().CrossFade("ComeCloser", 0.2f);
        }
        else
        {
            GetComponent<Animator>().CrossFade("ToIdleArmsAndComeCloser", 0.2f);
        }
        idleRandomTimer = Time.time + Random.Range(4f, 14f);
    }

    public void Hide()
    {
        // TotallyDisabled is the flag that UpdatePins checks, so these pins stay hidden in its
        // later visibility passes.
        if (circusShowReadyPin != null)
        {
            circusShowReadyPin.TotallyDisabled = true;
            circusShowReadyPin.gameObject.SetActive(false);
        }

        if (circusShowNotReadyPin != null)
        {
            circusShowNotReadyPin.TotallyDisabled = true;
            circusShowNotReadyPin.gameObject.SetActive(false);
        }

        if (timerPin != null)
        {
            timerPin.TotallyDisabled = true;
            timerPin.gameObject.SetActive(false);
        }

        // Deactivating the character also stops FixedUpdate, so pin updates and random gestures
        // pause until Show runs.
        gameObject.SetActive(false);
    }

    public void Idle()
    {
        GetComponent<Animator>().CrossFade("IdleStanding", 0.2f);
        idleRandomTimer = Time.time + Random.Range(4f, 14f);
    }

    public void Show()
    {
        if (circusShowReadyPin != null)
        {
            // Clears the flag set by Hide, so UpdatePins may show these pins again.
            circusShowReadyPin.TotallyDisabled = false;
            circusShowReadyPin.gameObject.SetActive(true);
        }

        if (circusShowNotReadyPin != null)
        {
            circusShowNotReadyPin.TotallyDisabled = false;
            circusShowNotReadyPin.gameObject.SetActive(true);
        }

        if (timerPin != null)
        {
            timerPin.TotallyDisabled = false;
            timerPin.gameObject.SetActive(true);
        }

        gameObject.SetActive(true);
    }

    public void Start()
    {
        // While a friend is being visited, the ringmaster removes itself before it creates any
        // pin.
        if (GameManager.ActualVisitedFriendID != null)
        {
            Destroy(gameObject);
            return;
        }

        // The timer pin hangs from the child named TimerPinTransform, and clicking it runs the
        // same OnClickPin as the other pins.
        timerPin = ObjectInfoDisplayManager.CreateWorkingDisplay(transform.Find("TimerPinTransform"), 0);
        timerPin.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Bottom;
        timerPin.NailToTransformObject = true;
        timerPin.ChangeButtonEvent(new EventDelegate(OnClickPin));
        // Idle arms the gesture timer, which must be non-zero before FixedUpdate acts on it.
        Idle();
    }

    public void Wave()
    {
        if (GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("IdleArms"))
        {
            GetComponent<Animator>().CrossFade("Waving", 0.2f);
        }
        else
        {
            GetComponent<Animator>().CrossFade("ToIdleArmsAndWaving", 0.2f);
        }
        idleRandomTimer = Time.time + Random.Range(4f, 14f);
    }

    private void Awake()
    {
        // The most recently awoken instance becomes Instance.
        Instance = this;
    }

    public void OnClickRingmaster()
    {
        // Ignores clicks while the character is inactive, the pointer is over UI, the game is not
        // initialised or a friend is being visited.
        if (gameObject == null || !gameObject.activeSelf || CameraController.IsOverUIElement()
           || !GameManager.GameInitialized || GameManager.ActualVisitedFriendID != null)
        {
            return;
        }

        OnClickPin();
    }

    private void FixedUpdate()
    {
        if (!GameManager.GameInitialized)
        {
            return;
        }

        UpdatePins();

        // When the timer has passed, StrictIdle only pushes the next check 4 to 14 seconds ahead;
        // otherwise a random gesture plays and resets the timer.
        if (idleRandomTimer > 0 && idleRandomTimer < Time.time)
        {
            if (StrictIdle)
            {
                idleRandomTimer = Time.time + Random.Range(4f, 14f);
            }
            else
            {
                // The integer overload of Random.Range excludes its upper bound, so this picks 1
                // or 2, and both values have a case.
                switch (Random.Range(1, 3))
                {
                    case 1:
                        Wave();
                        break;
                    case 2:
                        ComeCloser();
                        break;
                }
            }
        }
    }

    private void OnClickPin()
    {
        if (ClicksDisabled)
        {
            if (TutorialManager.InTutorial)
            {
                DialogManager.ShowBlockedUserActionDialog(true);
            }
            return;
        }

        // The second InputTrigger on this object, when present, has its click event fired before
        // the show manager is initialised.
        var inputs = GetComponents<InputTrigger>();
        if (inputs.Length > 1)
        {
            inputs[1].OnClickTrigger.Invoke();
        }

        CircusShowManager.Initialize();
    }

    private void UpdatePins()
    {
        if (timerPin != null)
        {
            // The timer pin is visible only while cooldown remains; for example, 125.7 seconds is
            // floored to 125 before it is formatted as hours, minutes and seconds.
            if (CircusShowManager.Instance.ShowCooldownTimer <= 0f)
            {
                timerPin.gameObject.SetActive(false);
            }
            else
            {
                timerPin.gameObject.SetActive(true);
                timerPin.ChangeText(TimeAddon.ConvertSecondsToTimeString(
                    Mathf.FloorToInt(CircusShowManager.Instance.ShowCooldownTimer > 0f
                        ? CircusShowManager.Instance.ShowCooldownTimer
                        : 0f),
                    TimeAddon.TimeFormatOptions.HoursMinutesSeconds, false));
            }
        }

        // Only the pin that matches the current ReadyToStart state is created; the other one is
        // destroyed when the state switches.
        if (CircusShowManager.ReadyToStart())
        {
            if (circusShowReadyPin == null)
            {
                if (circusShowNotReadyPin != null)
                {
                    ObjectInfoDisplayManager.DestroyDisplay(circusShowNotReadyPin);
                }
                // Both show pins anchor to the child PINTransform, pivot at the bottom and share
                // the same move action, which is limited to user input.
                circusShowReadyPin = ObjectInfoDisplayManager.CreateTaskFinishedDisplay(transform.Find("PINTransform"), 0);
                circusShowReadyPin.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Bottom;
                circusShowReadyPin.NailToTransformObject = true;
                circusShowReadyPin.SetMoveAction(new Vector3(0f, 1.25f, 0f), 1f, false);
                circusShowReadyPin.OnlyMoveWhileUserInput = true;
                circusShowReadyPin.ChangeButtonEvent(new EventDelegate(OnClickPin));
            }
        }
        else
        {
            if (circusShowNotReadyPin == null)
            {
                if (circusShowReadyPin != null)
                {
                    ObjectInfoDisplayManager.DestroyDisplay(circusShowReadyPin);
                }
                circusShowNotReadyPin = ObjectInfoDisplayManager.CreateClickShowDisplay(transform.Find("PINTransform"), 0);
                circusShowNotReadyPin.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Bottom;
                circusShowNotReadyPin.NailToTransformObject = true;
                circusShowNotReadyPin.SetMoveAction(new Vector3(0f, 1.25f, 0f), 1f, false);
                circusShowNotReadyPin.OnlyMoveWhileUserInput = true;
                circusShowNotReadyPin.ChangeButtonEvent(new EventDelegate(OnClickPin));
            }
        }

        if ((circusShowReadyPin != null))
        {
            // Each pin is hidden while all displays are hidden, while it is flagged
            // TotallyDisabled, or while a show is playing.
            if (ObjectInfoDisplayManager.AllHidden || circusShowReadyPin.TotallyDisabled || CircusShowManager.ShowIsPlaying)
            {

                circusShowReadyPin.gameObject.SetActive(false);
            }
            else
            {
                circusShowReadyPin.gameObject.SetActive(true);
            }
        }

        if ((timerPin != null))
        {
            // Unlike the other pins, the timer pin is shown again only when cooldown remains, so
            // an expired timer stays hidden.
            if (ObjectInfoDisplayManager.AllHidden || timerPin.TotallyDisabled || CircusShowManager.ShowIsPlaying)
            {
                timerPin.gameObject.SetActive(false);
            }
            else if (CircusShowManager.Instance.ShowCooldownTimer > 0f)
            {
                timerPin.gameObject.SetActive(true);
            }
        }

        if ((circusShowNotReadyPin != null))
        {
            if (ObjectInfoDisplayManager.AllHidden || circusShowNotReadyPin.TotallyDisabled || CircusShowManager.ShowIsPlaying)
            {
                circusShowNotReadyPin.gameObject.SetActive(false);
            }
            else
            {
                circusShowNotReadyPin.gameObject.SetActive(true);
            }
        }
    }
}
