/*
 * Shows one toggle per notice type from NoticeManager and writes each toggle change straight back
 * through NoticeManager.SetState. Open loads the stored states with NoticeManager.Load(true),
 * copies them into the toggles, and keeps CurrentlyOpening set for half a second while that
 * happens. Close saves through NoticeManager.Save only if Open ran since the last close, which
 * windowOpen tracks. OnClickRecommendedSettings sets a fixed mix of toggles and turns the
 * all-disabled notice off.
 */
using UnityEngine;

using Object = UnityEngine.Object;

public class GUIProfileNotices : GUIBase
{
    [SerializeField]
    private UIToggle toggleAllOnOff;
    [SerializeField]
    private UIToggle toggleCustomer;
    [SerializeField]
    private UIToggle toggleDecorations;
    [SerializeField]
    private UIToggle toggleDolphinShow;
    [SerializeField]
    private UIToggle toggleFieldEmpty;
    [SerializeField]
    private UIToggle toggleFieldReady;
    [SerializeField]
    private UIToggle toggleNoProduction;
    [SerializeField]
    private UIToggle toggleNotices;
    [SerializeField]
    private UIToggle toggleProductionReady;
    [SerializeField]
    private UIToggle toggleShowtime;
    [SerializeField]
    private UIToggle toggleWholesaleCustomer;
    /// <summary>
    /// True between Open and Close, so Close saves once per opening and a Close without a prior
    /// Open saves nothing.
    /// </summary>
    private bool windowOpen = false;

    /// <summary>
    /// Set by Open and cleared half a second later by Initialize through Invoke.
    /// </summary>
    public static bool CurrentlyOpening { get; set; }

	public override void Close()
    {
        base.Close();

        if (windowOpen)
        {
            NoticeManager.Save();
        }
        windowOpen = false;
    }

    /// <summary>
    /// Only the toggle values are set here; the states reach NoticeManager through the toggle
    /// handlers if the toggles fire them on change. AllDisabled is set to false only when it is
    /// currently true.
    /// </summary>
    public void OnClickRecommendedSettings()
    {
        NetworkRequests.SaveStat("Tips_set_to_Recommended_Settings", 1);

        toggleCustomer.value = true;
        toggleDecorations.value = false;
        toggleDolphinShow.value = true;
        toggleFieldEmpty.value = false;
        toggleFieldReady.value = false;
        toggleNoProduction.value = false;
        toggleNotices.value = false;
        toggleProductionReady.value = false;
        toggleShowtime.value = true;
        toggleWholesaleCustomer.value = true;

        if (NoticeManager.GetState(NoticeManager.Notice.AllDisabled))
        {
            NoticeManager.SetState(NoticeManager.Notice.AllDisabled, false, false, true);
        }
    }

    public void OnToggleAllOnOff()
    {
        // Every handler below has this form: one notice, the toggle's current value, and the fixed
        // flags false and true.
        NoticeManager.SetState(NoticeManager.Notice.AllDisabled, toggleAllOnOff.value, false, true);
    }

    public void OnToggleCustomer()
    {
        NoticeManager.SetState(NoticeManager.Notice.Customer, toggleCustomer.value, false, true);
    }

    public void OnToggleDecoration()
    {
        NoticeManager.SetState(NoticeManager.Notice.Decorations, toggleDecorations.value, false, true);
    }

    public void OnToggleDolphinShow()
    {
        NoticeManager.SetState(NoticeManager.Notice.Dolphin_Show, toggleDolphinShow.value, false, true);
    }

    public void OnToggleFieldEmpty()
    {
        NoticeManager.SetState(NoticeManager.Notice.Field_Empty, toggleFieldEmpty.value, false, true);
    }

    public void OnToggleFieldReady()
    {
        NoticeManager.SetState(NoticeManager.Notice.Field_Ready, toggleFieldReady.value, false, true);
    }

    public void OnToggleNoProduction()
    {
        NoticeManager.SetState(NoticeManager.Notice.No_Production, toggleNoProduction.value, false, true);
    }

    public void OnToggleNotices()
    {
        NoticeManager.SetState(NoticeManager.Notice.NoticesSetupHint, toggleNotices.value, false, true);
    }

    public void OnToggleProductionReady()
    {
        NoticeManager.SetState(NoticeManager.Notice.Production_Ready, toggleProductionReady.value, false, true);
    }

    public void OnToggleShowtime()
    {
        NoticeManager.SetState(NoticeManager.Notice.Showtime, toggleShowtime.value, false, true);
    }

    public void OnToggleWholesaleCustomer()
    {
        NoticeManager.SetState(NoticeManager.Notice.Wholesale_Customer, toggleWholesaleCustomer.value, false, true);
    }

	public override void Open()
    {
        base.Open();
        windowOpen = true;
        CurrentlyOpening = true;
        // Loading comes before the toggles are read, so they are filled from freshly loaded
        // states.
        NoticeManager.Load(true);

        toggleAllOnOff.value = NoticeManager.GetState(NoticeManager.Notice.AllDisabled);
        toggleCustomer.value = NoticeManager.GetState(NoticeManager.Notice.Customer);
        toggleDecorations.value = NoticeManager.GetState(NoticeManager.Notice.Decorations);
        toggleDolphinShow.value = NoticeManager.GetState(NoticeManager.Notice.Dolphin_Show);
        toggleFieldEmpty.value = NoticeManager.GetState(NoticeManager.Notice.Field_Empty);
        toggleFieldReady.value = NoticeManager.GetState(NoticeManager.Notice.Field_Ready);
        toggleNoProduction.value = NoticeManager.GetState(NoticeManager.Notice.No_Production);
        toggleNotices.value = NoticeManager.GetState(NoticeManager.Notice.NoticesSetupHint);
        toggleProductionReady.value = NoticeManager.GetState(NoticeManager.Notice.Production_Ready);
        toggleShowtime.value = NoticeManager.GetState(NoticeManager.Notice.Showtime);
        toggleWholesaleCustomer.value = NoticeManager.GetState(NoticeManager.Notice.Wholesale_Customer);
        // Invoke finds Initialize by its name string after 0.5 seconds, so renaming that method
        // would leave CurrentlyOpening stuck at true.
        Invoke("Initialize", 0.5f);
    }

    private void Initialize()
    {
        CurrentlyOpening = false;
    }
}
