namespace Circus.Popups.Buttons
{
    /// <summary>
    /// Look of a button in the generic premium popup. The value is the index into
    /// GUIGenericPremiumPopup.ButtonPrefabs, so that array follows this order.
    /// </summary>
    public enum ButtonType
    {
        Normal,
        Premium,
        Cancel
    }
}
