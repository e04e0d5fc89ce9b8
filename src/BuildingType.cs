/// <summary>
/// Building type IDs (BuildingManager.BuildingData.Type) the client treats specially, as the
/// server numbers them.
/// </summary>
public static class BuildingType
{
    // The single buildings the scene holds; the farm's data set them up in place.
    public const int Circus = 50;
    public const int CashBox = 51;
    public const int TradingPost = 52;
    public const int Trader = 53;
    public const int WholesaleCustomer = 54;

    public const int TreeCherry = 45;
    public const int TreeApple = 46;
    public const int TreeLemon = 47;
    public const int TreeOrange = 48;
}
