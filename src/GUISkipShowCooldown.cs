using UnityEngine;

/// <summary>
/// Dialog offering to pay to end the countdown until the next circus show.
/// </summary>
public class GUISkipShowCooldown : GUIBase
{
    [SerializeField] private GameObject buyButton;
    [SerializeField] private UILabel labelPrice;
    private int priceForSkip;
    private bool startShowAfterSkip;

    /// <summary>
    /// Called once the price is known; the buy button stays hidden until then.
    /// </summary>
    public void EnableButton(int price)
    {
        buyButton.SetActive(true);
        priceForSkip = price;
        labelPrice.text = price.ToString();
    }

    /// <summary>
    /// Opens the dialog and asks the server for the price.
    /// </summary>
    /// <param name="startShowAfterSkip">True when opened from the start button: the show starts
    /// once the countdown is skipped.</param>
    public void Initialize(bool startShowAfterSkip = true)
    {
        this.startShowAfterSkip = startShowAfterSkip;
        // Hidden until the price request replies through EnableButton.
        buyButton.SetActive(false);
        NetworkRequests.CircusShowGetSkipCooldownPrice();
        Open();
    }

    public void OnClickBuy()
    {
        CircusShowManager.SkipShowCooldown(priceForSkip, startShowAfterSkip);
        Close();
    }

    public void OnClickClose()
    {
        Close();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // The window closes when the app resumes, because the countdown may have run out meanwhile.
        if (pauseStatus == false)
        {
            Close();
        }
    }
}
