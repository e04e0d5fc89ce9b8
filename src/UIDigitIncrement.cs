/*
 * Animated number display: ChangeValue queues target values with durations, and a coroutine counts
 * the label (and optional bar) from one target to the next while showing the signed difference.
 * The head of the queue is the running animation; each finished run removes it and starts the
 * next. When the object is inactive, or on disable, the value is applied at once instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class UIDigitIncrement : MonoBehaviour {
    [SerializeField]
    protected UILabel labelDigit;
    [SerializeField]
    protected UISimpleBar simpleBar;
    [SerializeField]
    protected UILabel labelDigitChange;
    [SerializeField]
    protected UITweener tweenPlayed;
    protected IEnumerator activeCoroutine;
    private int currentValue;
    protected List<IncrementElement> incrementElements = new List<IncrementElement>();

	/// <summary>
	/// Setting the value also pushes it into the bar, so ActualValue and the bar stay in step.
	/// </summary>
	public int ActualValue {
		get { return this.currentValue; }
		set {
			if (this.simpleBar != null)
				this.simpleBar.CurrentValue = (float)value;
			this.currentValue = value;
		}
	}

    protected struct IncrementElement {
        public int NewValue;
        public float Seconds;
    }

    virtual protected void Awake() {
        // -1 marks "no value yet", so the first ChangeValue with any other number animates.
        this.ActualValue = -1;
        if (this.labelDigitChange != null)
            this.labelDigitChange.gameObject.SetActive(false);
    }

    protected void OnDisable() {
        // ActualValue already holds the target of the running animation, so disabling snaps to it
        // and drops any targets queued after it.
        this.ChangeValueImmediately(this.ActualValue);
    }

    protected void OnEnable() {
        this.incrementElements.Clear();
        if (this.labelDigit != null)
            this.labelDigit.text = this.ActualValue.ToString();
    }

    virtual public void ChangeValueImmediately(int newValue) {
        if (this.activeCoroutine != null)
            StopCoroutine(this.activeCoroutine);
        this.incrementElements.Clear();
        this.ActualValue = newValue;
        if (this.labelDigit != null)
            this.labelDigit.text = newValue.ToString();
        if (this.simpleBar != null)
            this.simpleBar.CurrentValue = newValue;
    }

    virtual public void ChangeValue(int newValue, float seconds) {
        // Coroutines cannot run on an inactive object, so the change is applied immediately.
        if (!this.isActiveAndEnabled || !gameObject.activeSelf) {
            this.ChangeValueImmediately(newValue);
            return;
        }
        // A target equal to the last queued one, or to the current value when the queue is empty,
        // is ignored. Only the first element starts a coroutine; later ones are picked up when the
        // running one ends.
        if ((this.incrementElements.Count == 0 && newValue != this.ActualValue) || (this.incrementElements.Count > 0 && newValue != this.incrementElements[this.incrementElements.Count - 1].NewValue)) {
            IncrementElement element;
            element.NewValue = newValue;
            seconds = (seconds >= 0) ? seconds : 0;
            element.Seconds = seconds;
            this.incrementElements.Add(element);
            if (this.incrementElements.Count == 1) {
                this.activeCoroutine = this.ChangeValueCoroutine(newValue, seconds);
                StartCoroutine(this.activeCoroutine);
            }
        }
    }

    virtual protected IEnumerator ChangeValueCoroutine(int newValue, float seconds) {
        int difference = newValue - this.ActualValue;
        // For example, 10 to 30 over 2 s gives 10 per second and a "+20" change label. With 0
        // seconds the rate is infinite or NaN, but the loop below never runs, so the final value
        // is set directly.
        float valueChangePerSecond = (float)difference / (float)seconds;
        double tmpValue = this.ActualValue;
        float timer = 0;
        // ActualValue jumps to the target at once; only the displayed tmpValue moves gradually.
        this.ActualValue = newValue;
        this.tweenPlayed.Toggle();
        if (this.labelDigitChange != null) {
            this.labelDigitChange.gameObject.SetActive(true);
            this.labelDigitChange.text = difference >= 0 ? "+" + difference : difference.ToString();
        }
        while (timer < seconds) {
            tmpValue += valueChangePerSecond * Time.deltaTime;
            timer += Time.deltaTime;
            if (this.labelDigit != null)
                this.labelDigit.text = Mathf.RoundToInt((float)tmpValue).ToString();
            if (this.simpleBar != null)
                this.simpleBar.CurrentValue = (float)tmpValue;
            yield return null;
        }
        // Frame steps can overshoot, so the exact target is written at the end.
        if (this.labelDigit != null)
            this.labelDigit.text = newValue.ToString();
        if (this.simpleBar != null)
            this.simpleBar.CurrentValue = newValue;
        if (this.labelDigitChange != null)
            this.labelDigitChange.gameObject.SetActive(false);
        // Guarded because ChangeValueImmediately may have cleared the queue.
        if (this.incrementElements.Count > 0)
            this.incrementElements.RemoveAt(0);
        if (this.incrementElements.Count > 0) {
            this.activeCoroutine = this.ChangeValueCoroutine(this.incrementElements[0].NewValue, this.incrementElements[0].Seconds);
            StartCoroutine(this.activeCoroutine);
        }
    }
}
