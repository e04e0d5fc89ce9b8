/*
 * Integer stepper: two buttons step Value by one, a label shows it, and each change refreshes the
 * buttons and fires OnChange. Initialize clamps the value into [minValue, maxValue], and Start
 * wires the buttons and then re-runs Initialize on the current Value.
 */
using UnityEngine;
public class UIChangeValue : MonoBehaviour {
    [SerializeField]
    private UIButton buttonLess;
    [SerializeField]
    private UIButton buttonMore;
    [SerializeField]
    private UILabel labelValue;
    [SerializeField]
    private int minValue;
    [SerializeField]
    private int maxValue;
    public int Value;
    public EventDelegate OnChange;
    public void Initialize() { Initialize(minValue, maxValue, Value); }
    public void Initialize(int minValue, int maxValue) { Initialize(minValue, maxValue, Value); }
    /// <summary>
    /// Out-of-range values are clamped. For example, min 1, max 5 and actual 7 give 5, and
    /// UpdateDisplay then disables the "more" button.
    /// </summary>
    public void Initialize(int minValue, int maxValue, int actualValue) {
        this.minValue = minValue;
        this.maxValue = maxValue;
        if (actualValue < minValue) {
            Value = minValue;
        } else if (actualValue > maxValue) {
            Value = maxValue;
        } else {
            Value = actualValue;
        }
        this.UpdateDisplay();
    }
    void Start() {
        // A UIButtonPressed reports through onPress rather than onClick, so the handler is
        // attached there.
        if (this.buttonLess is UIButtonPressed) {
            ((UIButtonPressed)buttonLess).onPress.Add(new EventDelegate(this, "OnClickLess"));
        } else {
            buttonLess.onClick.Add(new EventDelegate(this, "OnClickLess"));
        }
        if (this.buttonMore is UIButtonPressed) {
            ((UIButtonPressed)buttonMore).onPress.Add(new EventDelegate(this, "OnClickMore"));
        } else {
            buttonMore.onClick.Add(new EventDelegate(this, "OnClickMore"));
        }
        Initialize(minValue, maxValue);
    }
    /// <summary>
    /// There is no bounds check here; the value stays in range only because UpdateDisplay disables
    /// the button at each limit.
    /// </summary>
    private void OnClickLess() {
        Value--;
        UpdateDisplay();
    }
    private void OnClickMore() {
        Value++;
        UpdateDisplay();
    }
    private void UpdateDisplay() {
        labelValue.text = Value.ToString();
        buttonMore.isEnabled = (Value < maxValue);
        buttonLess.isEnabled = (Value > minValue);
        // OnChange fires only when a target is bound; otherwise notification is skipped.
        if (OnChange.isValid) {
            OnChange.Execute();
        }
    }
}
