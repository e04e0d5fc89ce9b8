/*
 * Screen-space info pin that tracks a target Transform. CreateNewInfoDisplay instantiates it under
 * the UI camera and places it, and Update re-places it when the camera moves, a move animation
 * runs or the target moves. It can also run a move offset over time (SetMoveAction), count down a
 * label timer and fire a callback (ChangeTimer), and play one sound when first visible during a
 * move. It destroys itself through a tween, and its depth comes from the distance to the camera
 * controller, so nearer pins draw on top.
 */
using System;
using UnityEngine;
public class UIObjectInfoDisplay : MonoBehaviour {
    public UILabel InfoDisplayLabel;
    public UISprite InfoDisplaySprite;
    public UIButton InfoDisplayButton;
    public UITweener DestructionTween;
    public bool OnlyMoveWhileUserInput;
    public bool FromTransformIsUIElement;
    public bool AccurateOffscreenVector;
    public bool TotallyDisabled;
    public bool PlayClockSound;
    public bool PlayReadySound;
    public bool PlayFinishedSound;
    public bool PlayLoupeSound;
    public bool PlayScissorsSound;
    public bool NailToTransformObject;
    [SerializeField]
    private ChildWidget[] _childWidgets;
    private Transform TransformObject;
    private Vector2 ScreenPositionChange;
    // Timer attributes
    private float Timer;
    private string Text;
    // Move attributes
    private Vector3 MoveChange;
    private Vector3 PositionChange;
    private Vector3 MoveChangePerSecond;
    private float MoveTimer;
    private bool soundEffectPlayed = false;
    private bool DestroyAfterMove;
    private Vector3 lastTransformPosition;
    // Timer ended
    private EventDelegate onTimerEndedEvent;
    private int mPinPrio;
    private DateTime? _startTime;
    private Rect _screenRect;
    protected UIWidget Widget;

    [Serializable]
    private struct ChildWidget {
        [SerializeField]
        public UIWidget Widget;
        [SerializeField]
        public int DepthOffset;
    }

    public static UIObjectInfoDisplay CreateNewInfoDisplay(UIObjectInfoDisplay infoDisplayPrefab, Transform transformObject, bool fromTransformIsUIElement = false, Vector2 screenPositionChange = new Vector2(), int prio = 0) {
        // Spawned far off at (-1000, 0, -1000) so it is not seen in a wrong spot before
        // PlaceInfoDisplay runs.
        UIObjectInfoDisplay infoDisplay = Instantiate(infoDisplayPrefab.gameObject, new Vector3(-1000, 0, -1000), Quaternion.identity).GetComponent<UIObjectInfoDisplay>();
        infoDisplay.TransformObject = transformObject;
        infoDisplay.ScreenPositionChange = screenPositionChange;
        infoDisplay.FromTransformIsUIElement = fromTransformIsUIElement;
        infoDisplay.PositionChange = new Vector3();
        // -1 means no timer value and no move running; Update checks for MoveTimer >= 0.
        infoDisplay.Timer = -1;
        infoDisplay.MoveTimer = -1;
        infoDisplay.mPinPrio = prio;

        infoDisplay.transform.parent = ObjectInfoDisplayManager.UIcameraTransform;
        infoDisplay.transform.localScale = Vector3.one;

        infoDisplay.PlaceInfoDisplay();

        return infoDisplay;
    }

    public virtual void Update() {
        if (this.MoveTimer >= 0) {
            // The sound flags are checked in order and at most one plays, and not if that clip is
            // already playing. The flag is set even when no sound flag is on, so this block runs
            // once per display.
            if (!soundEffectPlayed && this.gameObject.GetComponent<UIWidget>() != null && this.gameObject.GetComponent<UIWidget>().isVisible) {
                if (PlayClockSound) {
                    if (!AudioManager.IsSoundPlaying(ObjectInfoDisplayManager.instance.soundClock.name)) {
                        AudioManager.PlaySound(ObjectInfoDisplayManager.instance.soundClock);
                    }
                } else if (PlayReadySound) {
                    if (!AudioManager.IsSoundPlaying(ObjectInfoDisplayManager.instance.soundReady.name)) {
                        AudioManager.PlaySound(ObjectInfoDisplayManager.instance.soundReady);
                    }
                } else if (PlayFinishedSound) {
                    if (!AudioManager.IsSoundPlaying(ObjectInfoDisplayManager.instance.ExclamationPinSound.name)) {
                        AudioManager.PlaySound(ObjectInfoDisplayManager.instance.ExclamationPinSound);
                    }
                } else if (PlayLoupeSound) {
                    if (!AudioManager.IsSoundPlaying(ObjectInfoDisplayManager.instance.soundLoupe.name)) {
                        AudioManager.PlaySound(ObjectInfoDisplayManager.instance.soundLoupe);
                    }
                } else if (PlayScissorsSound && !AudioManager.IsSoundPlaying(ObjectInfoDisplayManager.instance.soundScissors.name)) {
                    AudioManager.PlaySound(ObjectInfoDisplayManager.instance.soundScissors);
                }
                soundEffectPlayed = true;
            }
            // PositionChange grows linearly and reaches about MoveChange when MoveTimer runs out.
            this.PositionChange += this.MoveChangePerSecond * Time.deltaTime;
            this.MoveTimer -= Time.deltaTime;

            if (MoveTimer <= 0 && this.DestroyAfterMove) {
                Destroy();
            }
        }
        if (TransformObject) {
            // Re-placement happens while the camera is in action or a move runs. Unless
            // OnlyMoveWhileUserInput is set, it also happens when the target has moved more than
            // 0.001 since the last placement.
            if (CameraController.IsInAction || this.MoveTimer >= 0 || (!OnlyMoveWhileUserInput && Vector3.Distance(TransformObject.position, this.lastTransformPosition) > 0.001f)) {
                PlaceInfoDisplay();
            }
        }

        if (_startTime != null) {
            // Remaining seconds are Timer minus whole elapsed seconds; 90 with 30 s elapsed shows
            // Text followed by the string for 60.
            TimeSpan cTimeSpan = DateTime.Now - (DateTime)_startTime;

            this.InfoDisplayLabel.text = this.Text + TimeAddon.ConvertSecondsToTimeString((int)this.Timer - (int)cTimeSpan.TotalSeconds);

            // The callback is nulled after running so it fires once; the label keeps updating
            // afterwards.
            if (this.Timer - cTimeSpan.TotalSeconds <= 0 && this.onTimerEndedEvent != null) {
                this.onTimerEndedEvent.Execute();
                onTimerEndedEvent = null;
            }
        }
    }

    public void PlaceInfoDisplay() {
        // Nothing is placed without both cameras, an active UI camera and a target.
        if (Camera.main == null || UICamera.mainCamera == null || !UICamera.mainCamera.gameObject.activeSelf || gameObject == null || TransformObject == null || transform == null) {
            return;
        }
        this.lastTransformPosition = TransformObject.position;
        if (NailToTransformObject) {
            // With NailToTransformObject the start is offset by -MoveChange, so as PositionChange
            // grows to MoveChange the pin ends on the target.
            this.lastTransformPosition -= MoveChange;
        }

        Vector2 screenPoint = Camera.main.WorldToScreenPoint(this.lastTransformPosition + this.PositionChange);

        if (AccurateOffscreenVector) {
            Vector3 v = Camera.main.WorldToViewportPoint(TransformObject.position);
            // Viewport coordinates between -1 and 2 allow one screen width or height beyond each
            // edge. Points further out are projected with the main camera switched to
            // orthographic, which is then set back to perspective.
            bool isOnScreen = (v.x > -1 && v.x < 2) && (v.y > -1 && v.y < 2);

            if (!isOnScreen) {
                Camera.main.orthographic = true;
                screenPoint = Camera.main.WorldToScreenPoint(this.lastTransformPosition + this.PositionChange);
                Camera.main.orthographic = false;
            }
        }

        if (FromTransformIsUIElement) {
            // A UI target is already in UI world space, so the screen offset is added directly as
            // a world offset.
            transform.position = this.lastTransformPosition + this.PositionChange + new Vector3(ScreenPositionChange.x, ScreenPositionChange.y, 0);
        } else if (NailToTransformObject) {
            transform.position = UICamera.mainCamera.ScreenToWorldPoint(screenPoint + ScreenPositionChange);
            transform.position = new Vector3(transform.position.x, transform.position.y, 0);
        } else {
            // Default mode pushes the pin down 15 pixels per unit the camera sits below ZoomMax;
            // ZoomMax 50 and camera y 40 give 150 pixels.
            transform.position = UICamera.mainCamera.ScreenToWorldPoint(screenPoint + ScreenPositionChange + Vector2.down * 15 *(CameraController.Instance.ZoomMax - CameraController.CameraTransform.position.y));
        }

        // Fix the widget's depth because the screen position changes.
        if (Widget != null) {
            float distSqr = (this.lastTransformPosition.xz() - CameraController.Instance.transform.position.xz()).sqrMagnitude;
            // Depth is minus ten times the squared distance between the xz() values, truncated. A
            // distance of 4.25 gives -42, so nearer targets get a higher depth.
            Widget.depth = -(int)(distSqr * 10);
            if (_childWidgets != null && _childWidgets.Length > 0) {
                foreach (ChildWidget childWidget in _childWidgets) {
                    childWidget.Widget.depth = Widget.depth - childWidget.DepthOffset;
                }
            }
        }
    }

    public void Activate() {
        this.gameObject.SetActive(true);
    }

    public void Deactivate() {
        this.gameObject.SetActive(false);
    }

    public void SetButtonEnabled(bool state) {
        if (InfoDisplayButton != null && InfoDisplayButton != null) {
            InfoDisplayButton.isEnabled = state;
        }
    }

    public void Destroy() {
        // Animated removal: the collider and the button component are removed so the pin cannot be
        // clicked. The tween then starts from the current position, and this method is registered
        // on its finish.
        if (this.DestructionTween != null && this.gameObject.activeInHierarchy) {
            if (this.gameObject && this.gameObject.GetComponent<BoxCollider>() != null) {
                this.gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            if (this.InfoDisplayButton) {
                Destroy(this.InfoDisplayButton);
            }

            if (this.DestructionTween is TweenPosition) {
                ((TweenPosition)this.DestructionTween).from = this.transform.localPosition;
            }

            EventDelegate del = new EventDelegate(this, "Destroy");
            // The Contains check keeps the callback from being added twice.
            if (!this.DestructionTween.onFinished.Contains(del)) {
                this.DestructionTween.onFinished.Add(del);
            }
            this.DestructionTween.ResetToBeginning();
            this.DestructionTween.PlayForward();
            // Clearing DestructionTween makes the finish callback's second call take the else
            // branch and destroy the GameObject.
            DestructionTween = null;
        } else {
            if (gameObject != null) {
                Destroy(gameObject);
            }
        }
    }

    public void ChangeText(string text) {
        if (this.InfoDisplayLabel != null) {
            // Text is kept as the prefix the timer writes before the remaining time.
            this.Text = text;
            this.InfoDisplayLabel.text = text;
        } else {
            Debug.LogWarning("You want to change the text from an InfoDisplay, but you need to set the InfoDisplayLabel in the object.");
        }
    }

    public void ChangeButtonEvent(EventDelegate buttonEvent) {
        if (InfoDisplayButton != null) {
            // Replaces all existing click handlers with the given one.
            InfoDisplayButton.onClick.Clear();
            InfoDisplayButton.onClick.Add(buttonEvent);
        } else {
            Debug.LogWarning("You want to change an event from an InfoDisplay, but you need to set the InfoDisplayButton in the object.");
        }
    }

    public void ChangeSprite(string spriteName, UIAtlas spriteAtlas = null) {
        if (this.InfoDisplaySprite != null) {
            if (spriteAtlas != null) this.InfoDisplaySprite.atlas = spriteAtlas;
            this.InfoDisplaySprite.spriteName = spriteName;
        } else {
            Debug.LogWarning("You want to change a sprite from an InfoDisplay, but you need to set the InfoDisplaySprite in the object.");
        }
    }

    public void ChangeTimer(int timer, EventDelegate onTimerEnded = null) {
        if (this.InfoDisplayLabel != null) {
            this.Timer = timer;
            // Counting uses DateTime.Now, so it follows the system clock rather than game time.
            this._startTime = DateTime.Now;
            this.onTimerEndedEvent = onTimerEnded;
        } else {
            Debug.LogWarning("You need to set the InfoDisplayLabel in the object, if you want to use a timer.");
        }
    }

    public void SetMoveAction(Vector3 moveChange, float moveTimer = 1f, bool destroyAfterMove = false) {
        if (FromTransformIsUIElement) {
            // UI-element targets move a fifth as far, so (10,0,0) becomes (2,0,0).
            moveChange *= 0.2f;
        }
        this.MoveChange = moveChange;
        // A 2-unit move over 0.5 s is 4 units per second.
        this.MoveChangePerSecond = moveChange / moveTimer;
        this.MoveTimer = moveTimer;
        this.DestroyAfterMove = destroyAfterMove;

        if (destroyAfterMove) {
            if (gameObject.GetComponent<TweenScale>() != null) {
                gameObject.GetComponent<TweenScale>().enabled = true;
                // The scale and alpha tweens span the move plus the destruction tween, so they run
                // into the removal. DestructionTween must be set when these tweens exist.
                gameObject.GetComponent<TweenScale>().duration = this.DestructionTween.duration + moveTimer;
                gameObject.GetComponent<TweenScale>().ResetToBeginning();
                gameObject.GetComponent<TweenScale>().PlayForward();
            }
            if (gameObject.GetComponent<TweenAlpha>() != null) {
                gameObject.GetComponent<TweenAlpha>().enabled = true;
                gameObject.GetComponent<TweenAlpha>().duration = this.DestructionTween.duration + moveTimer;
                gameObject.GetComponent<TweenAlpha>().ResetToBeginning();
                gameObject.GetComponent<TweenAlpha>().PlayForward();
            }
        }
    }

    protected virtual void Awake() {
        // Cached for depth sorting in PlaceInfoDisplay; without a UIWidget no depth is set.
        this.Widget = GetComponent<UIWidget>();
    }

    void Start() {
        this._screenRect = new Rect(-400, -400, Screen.width + 800, Screen.height + 800);
    }
}
