/*
 * Progress bar: setting CurrentValue or MaxValue stores a range-limited value plus its rounded
 * text. It then resizes Bar along one axis relative to the size Bar had on Awake and writes
 * "current / max" into Text.
 */
using UnityEngine;

public class UISimpleBar : MonoBehaviour {
    public UISprite Bar;
    public Vector2 SizeMax { get; private set; }
    public UILabel Text;
    public bool ShowMaxValue = true;
    public bool Horizontal = true;
    [SerializeField]
    private float currentValue;
    [SerializeField]
    private float maxValue;
    [SerializeField]
    private bool changeColor;
    [SerializeField]
    private Color colorNormal;
    [SerializeField]
    private Color colorValueReached;

    public float CurrentValue {
        get { return this.currentValue; }
        set {
            // Values above the maximum clamp to it, and others become absolute, so -3 becomes 3.
            // The text uses the raw value, so with max 10 a value of 12 shows "12" with a full
            // bar.
            this.currentValue = (value <= this.maxValue) ? Mathf.Abs(value) : this.maxValue;
            this.currentValueText = Mathf.Round(value).ToString();
            this.UpdateGraphics();
        }
    }
    private string currentValueText;

    public float MaxValue {
        get { return this.maxValue; }
        set {
            // Zero becomes 1 so the bar ratio never divides by zero; negatives become positive.
            this.maxValue = (Mathf.Abs(value) <= 0f) ? 1f : Mathf.Abs(value);
            this.maxValueText = Mathf.Round(value).ToString();
            this.UpdateGraphics();
        }
    }
    private string maxValueText;

    void Awake() {
        // Bar's initial size is taken as the full size, so Bar must be assigned by now.
        this.SizeMax = new Vector2(Bar.width, Bar.height);
        // Re-applies the serialized values through the setters so that clamping and texts are set
        // up.
        this.CurrentValue = currentValue;
        this.MaxValue = maxValue;
        this.UpdateGraphics();
    }

    private void UpdateGraphics() {
        if (this.Bar != null) {
            if (this.Horizontal) {
                this.Bar.width = Mathf.RoundToInt(this.currentValue / this.maxValue * this.SizeMax.x);
                // A result outside 0 to full size collapses the bar to zero.
                if (this.Bar.width < 0 || this.Bar.width > this.SizeMax.x) this.Bar.width = 0;
            } else {
                this.Bar.height = Mathf.RoundToInt(this.currentValue / this.maxValue * this.SizeMax.y);
                if (this.Bar.height < 0 || this.Bar.height > this.SizeMax.y) this.Bar.height = 0;
            }
            
            if (this.changeColor) this.Bar.color = (this.currentValue >= this.maxValue) ? this.colorValueReached : this.colorNormal;
            
        }
        if (this.Text != null) {
            this.Text.text = this.currentValueText;
            if (ShowMaxValue) this.Text.text += " / " + this.maxValueText;
        }
    }

}
