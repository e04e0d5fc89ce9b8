namespace MATSDK
{
    /// <summary>
    /// This enum defines the placement of a banner in the game. Valid values are BOTTOM_CENTER and TOP_CENTER.
    /// </summary>
    public enum MATBannerPosition
    {
        BOTTOM_CENTER,
        TOP_CENTER
    }

    /// <summary>
    /// This enum defines the gender of a user.
    /// </summary>
    public enum MATAdGender
    {
        /// <summary>
        /// UNKNOWN is first, so it is 0 and the default of an unset value.
        /// </summary>
        UNKNOWN,
        MALE,
        FEMALE
    }
}
