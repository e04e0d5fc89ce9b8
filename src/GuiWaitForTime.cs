/*
 * A timed offer window that counts down and whose buy button runs the supplied delegate and then
 * closes. Close clears the delegate, so a click after closing does nothing.
 */
using UnityEngine;

public class GuiWaitForTime : GUIBase
{
    public UISprite SprCharacter;
    public UILabel LblHeader;
    public UILabel LblDescription;
    public UILabel LblCoinPrice;
    public UILabel LblTimeLeft;

    private float _timeLeft;
    private ClickDelegate _onClickDelegate;

    public void Initialize(string headKey, string descKey, float timeLeft, int coins, ClickDelegate onClickDelegate)
    {
        _timeLeft = timeLeft;
        _onClickDelegate = onClickDelegate;
        LblCoinPrice.text = coins.ToString();
        LblHeader.text = TranslationManager.GetTranslation(headKey);
        LblDescription.text = TranslationManager.GetTranslation(descKey);
        Open();
    }

    public override void Close()
    {
        base.Close();
        _onClickDelegate = null;
    }

    public void OnClickBuy()
    {
        if (_onClickDelegate != null) _onClickDelegate.Invoke();
        Close();
    }

    private void FixedUpdate()
    {
        // Each physics step subtracts the fixed timestep and the window closes once time reaches
        // zero. The label gets the truncated (int)_timeLeft, so 4.7 seconds is shown as 4.
        _timeLeft = _timeLeft - Time.fixedDeltaTime;
        if (_timeLeft <= 0) Close();
        LblTimeLeft.text = TimeAddon.ConvertSecondsToTimeString((int)_timeLeft, TimeAddon.TimeFormatOptions.HoursMinutesSeconds, false);
    }
    
    public delegate void ClickDelegate();
}
